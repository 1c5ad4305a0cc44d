/*
 * Converts a binary message file named on the command line into a plain-text file of its dialogue
 * entries, written next to the input with ".txt" appended. Main reads the whole file and uses the
 * byte at offset 4 to choose the record layout and whether the text is scrambled. It then walks
 * the records in sequence; each record's length field and any skipped marker blocks give both its
 * text start and where the next record begins. Plain text is copied byte for byte, while scrambled
 * text is decoded in four-byte groups through five lookup tables built first. All entries are
 * gathered in one string and written once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace qfg5msg
{
    /// <summary>
    /// Holds only the entry point; every table, offset and buffer lives in Main's locals.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Builds the lookup tables, then runs a single loop over the records and writes the
        /// result. The tables must be filled before the loop, because the scrambled path reads them
        /// for every group.
        /// </summary>
        static void Main(string[] args)
        {
            // With no argument, or an empty first argument, the program prints its usage and exits
            // without reading or writing any file.
            if (args.Length == 0 || args[0].Length == 0)
            {
                Console.WriteLine("Usage: qfg5msg <input file>");
                return;
            }

            //character tables
            var byte2Table = new Dictionary<Int32, char>();
            var byte3Table = new Dictionary<Int32, char>();
            var byte0Table = new Dictionary<Int32, char>();
            var byte1Table = new Dictionary<Int32, char>();
            var tailTable = new Dictionary<Int32, char>();

            // byte2Table decodes the third byte of each full four-byte group. Its keys are byte
            // values whose top bit has already been cleared, so every key is below 0x80.
            // Dictionary.Add throws on a repeated key, so each key may appear only once per table.
            // A byte whose key is absent decodes to '\0' and is left out of the line.
            byte2Table.Add(0x1c, (char)0x0c); byte2Table.Add(0x1f, (char)0x0a); byte2Table.Add(0x00, (char)0x34); byte2Table.Add(0x20, (char)0x74);
            byte2Table.Add(0x30, (char)0x54); byte2Table.Add(0x01, (char)0x36); byte2Table.Add(0x21, (char)0x76); byte2Table.Add(0x31, (char)0x56);
            byte2Table.Add(0x02, (char)0x30); byte2Table.Add(0x22, (char)0x70); byte2Table.Add(0x32, (char)0x50); byte2Table.Add(0x03, (char)0x32);
            byte2Table.Add(0x23, (char)0x72); byte2Table.Add(0x33, (char)0x52); byte2Table.Add(0x04, (char)0x3c); byte2Table.Add(0x24, (char)0x7c);
            byte2Table.Add(0x34, (char)0x7c); byte2Table.Add(0x05, (char)0x3e); byte2Table.Add(0x25, (char)0x7e); byte2Table.Add(0x35, (char)0x7e);
            byte2Table.Add(0x06, (char)0x38); byte2Table.Add(0x26, (char)0x78); byte2Table.Add(0x36, (char)0x58); byte2Table.Add(0x07, (char)0x3a);
            byte2Table.Add(0x27, (char)0x7a); byte2Table.Add(0x37, (char)0x5a); byte2Table.Add(0x08, (char)0x24); byte2Table.Add(0x28, (char)0x64);
            byte2Table.Add(0x38, (char)0x44); byte2Table.Add(0x09, (char)0x26); byte2Table.Add(0x29, (char)0x66); byte2Table.Add(0x39, (char)0x46);
            byte2Table.Add(0x0a, (char)0x20); byte2Table.Add(0x2a, (char)0x60); byte2Table.Add(0x3a, (char)0x40); byte2Table.Add(0x0b, (char)0x22);
            byte2Table.Add(0x2b, (char)0x62); byte2Table.Add(0x3b, (char)0x42); byte2Table.Add(0x0c, (char)0x2c); byte2Table.Add(0x2c, (char)0x6c);
            byte2Table.Add(0x3c, (char)0x4c); byte2Table.Add(0x0d, (char)0x2e); byte2Table.Add(0x2d, (char)0x6e); byte2Table.Add(0x3d, (char)0x4e);
            byte2Table.Add(0x0e, (char)0x28); byte2Table.Add(0x2e, (char)0x68); byte2Table.Add(0x3e, (char)0x48); byte2Table.Add(0x0f, (char)0x2a);
            byte2Table.Add(0x2f, (char)0x6a); byte2Table.Add(0x3f, (char)0x4a);

            // byte3Table decodes the fourth byte of a full group, using the same top-bit-cleared
            // keys; its result is emitted second in the decoded text.
            byte3Table.Add(0x09, (char)0x0c); byte3Table.Add(0x0a, (char)0x0a); byte3Table.Add(0x10, (char)0x3e); byte3Table.Add(0x20, (char)0x5e);
            byte3Table.Add(0x30, (char)0x7e); byte3Table.Add(0x11, (char)0x3c); byte3Table.Add(0x21, (char)0x5c); byte3Table.Add(0x31, (char)0x7c);
            byte3Table.Add(0x12, (char)0x3a); byte3Table.Add(0x22, (char)0x5a); byte3Table.Add(0x32, (char)0x7a); byte3Table.Add(0x13, (char)0x38);
            byte3Table.Add(0x23, (char)0x58); byte3Table.Add(0x33, (char)0x78); byte3Table.Add(0x14, (char)0x36); byte3Table.Add(0x24, (char)0x56);
            byte3Table.Add(0x34, (char)0x76); byte3Table.Add(0x15, (char)0x34); byte3Table.Add(0x25, (char)0x54); byte3Table.Add(0x35, (char)0x74);
            byte3Table.Add(0x16, (char)0x32); byte3Table.Add(0x26, (char)0x52); byte3Table.Add(0x36, (char)0x72); byte3Table.Add(0x46, (char)0x27);
            byte3Table.Add(0x17, (char)0x30); byte3Table.Add(0x27, (char)0x50); byte3Table.Add(0x37, (char)0x70); byte3Table.Add(0x18, (char)0x2e);
            byte3Table.Add(0x28, (char)0x4e); byte3Table.Add(0x38, (char)0x6e); byte3Table.Add(0x19, (char)0x2c); byte3Table.Add(0x29, (char)0x4c);
            byte3Table.Add(0x39, (char)0x6c); byte3Table.Add(0x1a, (char)0x2a); byte3Table.Add(0x2a, (char)0x4a); byte3Table.Add(0x3a, (char)0x6a);
            byte3Table.Add(0x1b, (char)0x28); byte3Table.Add(0x2b, (char)0x48); byte3Table.Add(0x3b, (char)0x68); byte3Table.Add(0x1c, (char)0x26);
            byte3Table.Add(0x2c, (char)0x46); byte3Table.Add(0x3c, (char)0x66); byte3Table.Add(0x1d, (char)0x24); byte3Table.Add(0x2d, (char)0x44);
            byte3Table.Add(0x3d, (char)0x64); byte3Table.Add(0x1e, (char)0x22); byte3Table.Add(0x2e, (char)0x42); byte3Table.Add(0x3e, (char)0x62);
            byte3Table.Add(0x1f, (char)0x20); byte3Table.Add(0x2f, (char)0x40); byte3Table.Add(0x3f, (char)0x60);

            // byte0Table decodes the first byte of a full group; its result comes third in the
            // decoded text, after the results for bytes two and three.
            byte0Table.Add(0x18, (char)0x0a); byte0Table.Add(0x1b, (char)0x0c); byte0Table.Add(0x54, (char)0x27); byte0Table.Add(0x00, (char)0x3a);
            byte0Table.Add(0x20, (char)0x7a); byte0Table.Add(0x30, (char)0x5a); byte0Table.Add(0x01, (char)0x38); byte0Table.Add(0x21, (char)0x78);
            byte0Table.Add(0x31, (char)0x58); byte0Table.Add(0x02, (char)0x3e); byte0Table.Add(0x22, (char)0x7e); byte0Table.Add(0x32, (char)0x5e);
            byte0Table.Add(0x03, (char)0x3c); byte0Table.Add(0x23, (char)0x7c); byte0Table.Add(0x33, (char)0x5c); byte0Table.Add(0x04, (char)0x32);
            byte0Table.Add(0x24, (char)0x72); byte0Table.Add(0x34, (char)0x52); byte0Table.Add(0x05, (char)0x30); byte0Table.Add(0x25, (char)0x70);
            byte0Table.Add(0x35, (char)0x50); byte0Table.Add(0x06, (char)0x36); byte0Table.Add(0x26, (char)0x76); byte0Table.Add(0x36, (char)0x56);
            byte0Table.Add(0x07, (char)0x34); byte0Table.Add(0x27, (char)0x74); byte0Table.Add(0x37, (char)0x54); byte0Table.Add(0x08, (char)0x2a);
            byte0Table.Add(0x28, (char)0x6a); byte0Table.Add(0x38, (char)0x4a); byte0Table.Add(0x09, (char)0x28); byte0Table.Add(0x29, (char)0x68);
            byte0Table.Add(0x39, (char)0x48); byte0Table.Add(0x0a, (char)0x2e); byte0Table.Add(0x2a, (char)0x6e); byte0Table.Add(0x3a, (char)0x4e);
            byte0Table.Add(0x0b, (char)0x2c); byte0Table.Add(0x2b, (char)0x6c); byte0Table.Add(0x3b, (char)0x4c); byte0Table.Add(0x0c, (char)0x22);
            byte0Table.Add(0x2c, (char)0x62); byte0Table.Add(0x3c, (char)0x42); byte0Table.Add(0x0d, (char)0x20); byte0Table.Add(0x2d, (char)0x60);
            byte0Table.Add(0x3d, (char)0x40); byte0Table.Add(0x0e, (char)0x26); byte0Table.Add(0x2e, (char)0x66); byte0Table.Add(0x3e, (char)0x46);
            byte0Table.Add(0x0f, (char)0x24); byte0Table.Add(0x2f, (char)0x64); byte0Table.Add(0x3f, (char)0x44);

            // byte1Table decodes the second byte of a full group and supplies the last of the four
            // characters.
            byte1Table.Add(0x49, (char)0x0a); byte1Table.Add(0x4a, (char)0x0c); byte1Table.Add(0x05, (char)0x27); byte1Table.Add(0x50, (char)0x38);
            byte1Table.Add(0x60, (char)0x58); byte1Table.Add(0x70, (char)0x78); byte1Table.Add(0x51, (char)0x3a); byte1Table.Add(0x61, (char)0x5a);
            byte1Table.Add(0x71, (char)0x7a); byte1Table.Add(0x52, (char)0x3c); byte1Table.Add(0x62, (char)0x5c); byte1Table.Add(0x72, (char)0x7c);
            byte1Table.Add(0x53, (char)0x3e); byte1Table.Add(0x63, (char)0x5e); byte1Table.Add(0x73, (char)0x7e); byte1Table.Add(0x54, (char)0x30);
            byte1Table.Add(0x64, (char)0x50); byte1Table.Add(0x74, (char)0x70); byte1Table.Add(0x55, (char)0x32); byte1Table.Add(0x65, (char)0x52);
            byte1Table.Add(0x75, (char)0x72); byte1Table.Add(0x56, (char)0x34); byte1Table.Add(0x66, (char)0x54); byte1Table.Add(0x76, (char)0x74);
            byte1Table.Add(0x57, (char)0x36); byte1Table.Add(0x67, (char)0x56); byte1Table.Add(0x77, (char)0x76); byte1Table.Add(0x58, (char)0x28);
            byte1Table.Add(0x68, (char)0x48); byte1Table.Add(0x78, (char)0x68); byte1Table.Add(0x59, (char)0x2a); byte1Table.Add(0x69, (char)0x4a);
            byte1Table.Add(0x79, (char)0x6a); byte1Table.Add(0x5a, (char)0x2c); byte1Table.Add(0x6a, (char)0x4c); byte1Table.Add(0x7a, (char)0x6c);
            byte1Table.Add(0x5b, (char)0x2e); byte1Table.Add(0x6b, (char)0x4e); byte1Table.Add(0x7b, (char)0x6e); byte1Table.Add(0x5c, (char)0x20);
            byte1Table.Add(0x6c, (char)0x40); byte1Table.Add(0x7c, (char)0x60); byte1Table.Add(0x5d, (char)0x22); byte1Table.Add(0x6d, (char)0x42);
            byte1Table.Add(0x7d, (char)0x62); byte1Table.Add(0x5e, (char)0x24); byte1Table.Add(0x6e, (char)0x44); byte1Table.Add(0x7e, (char)0x64);
            byte1Table.Add(0x5f, (char)0x26); byte1Table.Add(0x6f, (char)0x46); byte1Table.Add(0x7f, (char)0x66);

            // tailTable serves only the one to three bytes left at the end of a scrambled entry.
            // Unlike the other tables it is indexed by the raw byte, so its keys keep the top bit
            // and lie at or above 0x80.
            tailTable.Add(0xf2, (char)0x0d); tailTable.Add(0xf5, (char)0x0a); tailTable.Add(0x80, (char)0x7f); tailTable.Add(0x90, (char)0x6f);
            tailTable.Add(0xa0, (char)0x5f); tailTable.Add(0xb0, (char)0x4f); tailTable.Add(0xc0, (char)0x3f); tailTable.Add(0xd0, (char)0x2f);
            tailTable.Add(0x81, (char)0x7e); tailTable.Add(0x91, (char)0x6e); tailTable.Add(0xa1, (char)0x5e); tailTable.Add(0xb1, (char)0x4e);
            tailTable.Add(0xc1, (char)0x3e); tailTable.Add(0xd1, (char)0x2e); tailTable.Add(0x82, (char)0x7d); tailTable.Add(0x92, (char)0x6d);
            tailTable.Add(0xa2, (char)0x5d); tailTable.Add(0xb2, (char)0x4d); tailTable.Add(0xc2, (char)0x3d); tailTable.Add(0xd2, (char)0x2d);
            tailTable.Add(0x83, (char)0x7c); tailTable.Add(0x93, (char)0x6c); tailTable.Add(0xa3, (char)0x5c); tailTable.Add(0xb3, (char)0x4c);
            tailTable.Add(0xc3, (char)0x3c); tailTable.Add(0xd3, (char)0x2c); tailTable.Add(0x84, (char)0x7b); tailTable.Add(0x94, (char)0x6b);
            tailTable.Add(0xa4, (char)0x5b); tailTable.Add(0xb4, (char)0x4b); tailTable.Add(0xc4, (char)0x3b); tailTable.Add(0xd4, (char)0x2b);
            tailTable.Add(0x85, (char)0x7a); tailTable.Add(0x95, (char)0x6a); tailTable.Add(0xa5, (char)0x5a); tailTable.Add(0xb5, (char)0x4a);
            tailTable.Add(0xc5, (char)0x3a); tailTable.Add(0xd5, (char)0x2a); tailTable.Add(0x86, (char)0x79); tailTable.Add(0x96, (char)0x69);
            tailTable.Add(0xa6, (char)0x59); tailTable.Add(0xb6, (char)0x49); tailTable.Add(0xc6, (char)0x39); tailTable.Add(0xd6, (char)0x29);
            tailTable.Add(0x87, (char)0x78); tailTable.Add(0x97, (char)0x68); tailTable.Add(0xa7, (char)0x58); tailTable.Add(0xb7, (char)0x48);
            tailTable.Add(0xc7, (char)0x38); tailTable.Add(0xd7, (char)0x28); tailTable.Add(0x88, (char)0x77); tailTable.Add(0x98, (char)0x67);
            tailTable.Add(0xa8, (char)0x57); tailTable.Add(0xb8, (char)0x47); tailTable.Add(0xc8, (char)0x37); tailTable.Add(0xd8, (char)0x27);
            tailTable.Add(0x89, (char)0x76); tailTable.Add(0x99, (char)0x66); tailTable.Add(0xa9, (char)0x56); tailTable.Add(0xb9, (char)0x46);
            tailTable.Add(0xc9, (char)0x36); tailTable.Add(0xd9, (char)0x26); tailTable.Add(0x8a, (char)0x75); tailTable.Add(0x9a, (char)0x65);
            tailTable.Add(0xaa, (char)0x55); tailTable.Add(0xba, (char)0x45); tailTable.Add(0xca, (char)0x35); tailTable.Add(0xda, (char)0x25);
            tailTable.Add(0x8b, (char)0x74); tailTable.Add(0x9b, (char)0x64); tailTable.Add(0xab, (char)0x54); tailTable.Add(0xbb, (char)0x44);
            tailTable.Add(0xcb, (char)0x34); tailTable.Add(0xdb, (char)0x24); tailTable.Add(0x8c, (char)0x73); tailTable.Add(0x9c, (char)0x63);
            tailTable.Add(0xac, (char)0x53); tailTable.Add(0xbc, (char)0x43); tailTable.Add(0xcc, (char)0x33); tailTable.Add(0xdc, (char)0x23);
            tailTable.Add(0x8d, (char)0x72); tailTable.Add(0x9d, (char)0x62); tailTable.Add(0xad, (char)0x52); tailTable.Add(0xbd, (char)0x42);
            tailTable.Add(0xcd, (char)0x32); tailTable.Add(0xdd, (char)0x22); tailTable.Add(0x8e, (char)0x71); tailTable.Add(0x9e, (char)0x61);
            tailTable.Add(0xae, (char)0x51); tailTable.Add(0xbe, (char)0x41); tailTable.Add(0xce, (char)0x31); tailTable.Add(0xde, (char)0x21);
            tailTable.Add(0x8f, (char)0x70); tailTable.Add(0x9f, (char)0x60); tailTable.Add(0xaf, (char)0x50); tailTable.Add(0xbf, (char)0x40);
            tailTable.Add(0xcf, (char)0x30); tailTable.Add(0xdf, (char)0x20);

            // Stays null until the first entry is added; C# string concatenation treats null as
            // empty, so the first += needs no initial value.
            String output = null;
            // The whole file is held in memory, and every offset below indexes into this array.
            byte[] inputFile = File.ReadAllBytes(args[0]);
            // iter starts at the first record and textOffset is the distance from a record's
            // start to its text; both are fixed per game version.
            Int32 iter = 0x10;
            Int32 textOffset = 0x20;
            // Width of each marker block skipped before a record's text.
            const Int32 lineBreakSize = 13;
            // Number of bytes between the end of one record's text and the start of the next
            // record.
            const Int32 paddingSize = 4;
            Int16 lineLength;
            Byte[] lengthBytes;
            Byte[] stringChars;
            Int32 index;
            Boolean scrambled = false;
            String line;
            Int32 gameID;
            Int32 tmp;
            int i, j;
            // highBit is 0 or 1 and is added to a table value, raising the decoded character code
            // by one.
            UInt16 highBit;
            char char1, char2, char3, char4;

            // Values above 3 mean scrambled text with the default offsets. A value of 2 means
            // plain text, with iter starting two bytes earlier and the text four bytes nearer the
            // record start. Any other value means plain text with the default offsets.
            gameID = inputFile[4];
            if (gameID > 3)
            {
                scrambled = true;
            }
            else if (gameID == 2)
            {
                iter = 0xE;
                textOffset = 0x1c;
            }
            do
            {
                // Reset for every record so that one entry's text never carries into the next.
                line = null;
                if (gameID == 2)
                {
                    // In both layouts the two-byte length field lies eight bytes before the
                    // record's nominal text start: 0x14 against 0x1c, and 0x18 against 0x20.
                    lengthBytes = new byte[] { inputFile[iter + 0x14], inputFile[iter + 0x15] };
                }
                else
                {
                    lengthBytes = new byte[] { inputFile[iter + 0x18], inputFile[iter + 0x19] };
                }
                // BitConverter reads the pair in the platform's byte order; on little-endian
                // hardware the bytes 0x0A,0x00 give a length of 10. The value is signed, so the
                // field can express at most 32767.
                lineLength = BitConverter.ToInt16(lengthBytes, 0);

                //find start of string
                index = iter + textOffset;
                if (inputFile[index] == 0x41 && inputFile[index + 1] == 0x30)
                {
                    // Each 0x41,0x30 pair at index begins a 13-byte block that is skipped whole,
                    // so two such blocks move index forward by 26. The length read above counts
                    // only the text after these blocks, because the next-record arithmetic below
                    // starts from the advanced index.
                    while (inputFile[index] == 0x41 && inputFile[index + 1] == 0x30)
                    {
                        index += lineBreakSize;
                    }
                }

                //find end of string and set next iteration point
                if (lineLength == 0)
                {
                    // A zero length still advances past the paddingSize bytes of padding, so the
                    // next record starts four bytes after the skipped markers and no blank entry
                    // is written.
                    iter = index + paddingSize;
                    // continue inside a do-while jumps straight to the loop condition, so the
                    // end-of-file test still applies to the new iter.
                    continue;
                }
                // The next record header begins paddingSize (4) bytes after the text; with index
                // 0x30 and length 10 the next iter is 0x3e.
                iter = index + lineLength + paddingSize;

                //decode dialogue
                //international
                if (!scrambled)
                {
                    // Each byte becomes the char with the same numeric code; the plain path uses
                    // no table.
                    for (i = index; i < index + lineLength; i++)
                    {
                        line += (char)inputFile[i];
                    }
                    // Two line breaks follow every entry, leaving a blank line between entries.
                    // continue skips the shared append at the bottom of the loop, so the entry is
                    // not written twice.
                    output += (line + Environment.NewLine + Environment.NewLine);
                    continue;
                }
                //scrambled
                else
                {
                    // Consumes the text in four-byte groups. When lineLength is not a multiple of
                    // four, the last group is short and takes the tail path.
                    for (i = index; i < index + lineLength; i += 4)
                    {
                        char1 = '\0';
                        char2 = '\0';
                        char3 = '\0';
                        char4 = '\0';
                        // tmp is the number of text bytes left from i. With lineLength 10 it is
                        // 10, then 6, then 2, so the last two bytes are decoded through tailTable.
                        tmp = (index + lineLength) - i;
                        if (tmp > 3)
                        {
                            // Exactly the remaining bytes are copied, so a short final group never
                            // reads past the end of this record's text.
                            stringChars = new byte[] { inputFile[i], inputFile[i + 1], inputFile[i + 2], inputFile[i + 3] };
                        } 
                        else if (tmp == 3)
                        {
                            stringChars = new byte[] { inputFile[i], inputFile[i + 1], inputFile[i + 2] };
                        }
                        else if (tmp == 2)
                        {
                            stringChars = new byte[] { inputFile[i], inputFile[i + 1] };
                        }
                        else
                        {
                            stringChars = new byte[] { inputFile[i] };
                        }

                        //less than 4 chars
                        if (tmp < 4)
                        {
                            // A short group decodes each byte on its own, in file order, into
                            // char1 to char3. char4 stays '\0', and no neighbouring byte's top bit
                            // is consulted.
                            char1 = tailTable.ContainsKey(stringChars[0]) ? tailTable[stringChars[0]] : '\0';
                            if (tmp == 3)
                            {
                                char2 = tailTable.ContainsKey(stringChars[1]) ? tailTable[stringChars[1]] : '\0';
                                char3 = tailTable.ContainsKey(stringChars[2]) ? tailTable[stringChars[2]] : '\0';
                            }
                            else if (tmp == 2)
                            {
                                char2 = tailTable.ContainsKey(stringChars[1]) ? tailTable[stringChars[1]] : '\0';
                            }
                        }
                        //normal string
                        else
                        {
                            // Each position reads the top bit of another byte in the same group,
                            // so all four bytes must be present; that is why this path runs only
                            // when tmp is at least 4. tmp is reused as scratch inside the loop,
                            // which does no harm because the remaining-count test has already been
                            // made.
                            for (j = 0; j < stringChars.Length; j++)
                            {
                                switch (j)
                                {
                                    case 0:
                                        // Byte 0 is looked up with its top bit cleared and raised
                                        // by one when byte 3 has its top bit set. For bytes 0x85
                                        // in position 0 and 0x90 in position 3, the key is 0x05
                                        // and the result is byte0Table[0x05] plus 1.
                                        highBit = (UInt16)((stringChars[3] > 0x7f) ? 1 : 0);
                                        if (stringChars[j] > 0x7f)
                                        {
                                            // Subtracting 0x80 from a value above 0x7f clears its
                                            // top bit, so 0xC4 becomes the key 0x44.
                                            tmp = stringChars[j] - 0x80;
                                            char3 = byte0Table.ContainsKey(tmp) ? (char)(byte0Table[tmp] + highBit) : '\0';
                                        }
                                        else
                                        {
                                            char3 = byte0Table.ContainsKey(stringChars[j]) ? (char)(byte0Table[stringChars[j]] + highBit) : '\0';
                                        }
                                        break;
                                    case 1:
                                        // Byte 1 takes its one-step raise from the top bit of byte
                                        // 0.
                                        highBit = (UInt16)((stringChars[0] > 0x7f) ? 1 : 0);
                                        if (stringChars[j] > 0x7f)
                                        {
                                            tmp = stringChars[j] - 0x80;
                                            char4 = byte1Table.ContainsKey(tmp) ? (char)(byte1Table[tmp] + highBit) : '\0';
                                        }
                                        else
                                        {
                                            char4 = byte1Table.ContainsKey(stringChars[j]) ? (char)(byte1Table[stringChars[j]] + highBit) : '\0';
                                        }
                                        break;
                                    case 2:
                                        // Unlike the other positions, byte 2 is raised by one when
                                        // byte 1's top bit is clear, not when it is set.
                                        highBit = (UInt16)((stringChars[1] < 0x80) ? 1 : 0);
                                        if (stringChars[j] > 0x7f)
                                        {
                                            tmp = stringChars[j] - 0x80;
                                            char1 = byte2Table.ContainsKey(tmp) ? (char)(byte2Table[tmp] + highBit) : '\0';
                                        }
                                        else
                                        {
                                            char1 = byte2Table.ContainsKey(stringChars[j]) ? (char)(byte2Table[stringChars[j]] + highBit) : '\0';
                                        }
                                        break;
                                    case 3:
                                        // Byte 3 takes its raise from byte 2's top bit. This
                                        // completes the chain in which positions 0, 1, 2 and 3
                                        // read positions 3, 0, 1 and 2 respectively.
                                        highBit = (UInt16)((stringChars[2] > 0x7f) ? 1 : 0);
                                        if (stringChars[j] > 0x7f)
                                        {
                                            tmp = stringChars[j] - 0x80;
                                            char2 = byte3Table.ContainsKey(tmp) ? (char)(byte3Table[tmp] + highBit) : '\0';
                                        }
                                        else
                                        {
                                            char2 = byte3Table.ContainsKey(stringChars[j]) ? (char)(byte3Table[stringChars[j]] + highBit) : '\0';
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        //add successful char results to string
                        if (char1 != '\0')
                        {
                            line += char1;
                        }
                        if (char2 != '\0')
                        {
                            line += char2;
                        }
                        if (char3 != '\0')
                        {
                            line += char3;
                        }
                        if (char4 != '\0')
                        {
                            line += char4;
                        }
                    }
                }
                // A scrambled entry whose bytes all failed to decode leaves line null, so it is
                // not written and no empty entry appears.
                if (line != null)
                {
                    output += (line + Environment.NewLine + Environment.NewLine);
                }
            } while (iter + 1 < inputFile.Length);

            // Output goes to the input path with ".txt" appended, and File.WriteAllText replaces
            // any file already there. It writes UTF-8 by default, so byte values above 0x7F copied
            // by the plain path become two-byte sequences.
            File.WriteAllText(args[0] + ".txt", output);
        }
    }
}
