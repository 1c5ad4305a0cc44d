/*
 * Exercises the qfg5msg program end to end by building message files in memory, writing each to
 * its own temp directory, calling the program's entry point through reflection and comparing the
 * ".txt" file written beside the input. Decode writes a file header holding a version byte,
 * followed by records built by Record, whose header carries the text's 16-bit length. The usage
 * test swaps Console.Out and restores it in finally, even if a run throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace qfg5msg.Tests
{
    // One class, so the usage test's Console redirection never overlaps another test.
    public class ProgramTests
    {
        static readonly string NL = Environment.NewLine;

        static void Run(params string[] args)
        {
            // Wrapping args in an object[] passes the whole array as Main's single parameter
            // instead of spreading its strings across parameters.
            Assembly.Load("qfg5msg").EntryPoint.Invoke(null, new object[] { args });
        }

        // A record: header of headerSize bytes with the 16-bit length at lengthAt, any marker
        // blocks, the text, then four padding bytes.
        static byte[] Record(int headerSize, int lengthAt, byte[] text, byte[] markers = null)
        {
            var header = new byte[headerSize];
            // Casting to short makes GetBytes return exactly two bytes, so only header[lengthAt]
            // and header[lengthAt + 1] are set; "Hello" stores 5 at offset 0x18.
            BitConverter.GetBytes((short)text.Length).CopyTo(header, lengthAt);
            // Marker blocks sit between header and text, so the program must step over them to
            // reach the text.
            return header.Concat(markers ?? new byte[0]).Concat(text).Concat(new byte[4]).ToArray();
        }

        static byte[] Ascii(string text) => text.Select(c => (byte)c).ToArray();

        static byte[] Plain(string text) => Record(0x20, 0x18, Ascii(text));

        static byte[] Scrambled(params byte[] text) => Record(0x20, 0x18, text);

        // Writes a file whose header is firstRecord bytes with byte 4 set to version, runs the
        // program on it and returns the text it wrote.
        static string Decode(byte version, int firstRecord, params byte[][] records)
        {
            var header = new byte[firstRecord];
            // firstRecord is where the first record begins, and every header byte except byte 4
            // stays zero.
            header[4] = version;
            var dir = Directory.CreateTempSubdirectory("qfg5msg").FullName;
            var input = Path.Combine(dir, "file.msg");
            File.WriteAllBytes(input, header.Concat(records.SelectMany(r => r)).ToArray());
            Run(input);
            return File.ReadAllText(input + ".txt");
        }

        [Fact]
        public void MissingOrEmptyArgumentPrintsUsage()
        {
            var original = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Run();
                // An empty argument must also print usage, and the check below confirms no ".txt"
                // was written for the empty name.
                Run("");
            }
            finally
            {
                Console.SetOut(original);
            }
            Assert.Equal("Usage: qfg5msg <input file>" + NL + "Usage: qfg5msg <input file>" + NL, printed.ToString());
            Assert.False(File.Exists(".txt"));
        }

        [Fact]
        public void PlainFileWritesEachRecordFollowedByABlankLine()
        {
            // The expected text omits this 13-byte block starting 0x41 0x30, and Plain("") adds no
            // blank line.
            var marker = new byte[13];
            marker[0] = 0x41;
            marker[1] = 0x30;
            var text = Decode(1, 0x10,
                Plain("Hello"),
                Record(0x20, 0x18, Ascii("World"), marker),
                Plain(""),
                Plain("Bye"));
            Assert.Equal("Hello" + NL + NL + "World" + NL + NL + "Bye" + NL + NL, text);
        }

        [Fact]
        public void VersionTwoFileUsesTheShorterHeader()
        {
            // Version 2 uses the shorter layout: records begin at 0xE, with 0x1C-byte record
            // headers holding the length at 0x14.
            var text = Decode(2, 0xE,
                Record(0x1c, 0x14, Ascii("Two")),
                Record(0x1c, 0x14, Ascii("Ok")));
            Assert.Equal("Two" + NL + NL + "Ok" + NL + NL, text);
        }

        [Fact]
        public void ScrambledFileDecodesGroupsAndTrailingBytes()
        {
            // These record lengths of 6, 8 and 4 bytes cover full groups and trailing bytes, and
            // the one-byte 0x00 record adds no output.
            var text = Decode(4, 0x10,
                Scrambled(0x2b, 0xfa, 0xbe, 0x3d, 0x90, 0xde),
                Scrambled(0x2a, 0x7e, 0xb9, 0xb8, 0xad, 0xf0, 0x0a, 0xbd),
                Scrambled(0x00),
                Scrambled(0x8e, 0x75, 0x3e, 0xb5));
            Assert.Equal("Hello!" + NL + NL + "Good day" + NL + NL + "It's" + NL + NL, text);
        }

        [Fact]
        public void ScrambledFileWithNothingDecodedWritesAnEmptyFile()
        {
            // Records that yield no text produce an empty file, with no blank lines.
            Assert.Equal("", Decode(4, 0x10, Scrambled(0x00), Scrambled(0x00)));
        }
    }
}
