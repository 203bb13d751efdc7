using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZK2000_Armflash.Tools {
    class Cnv {

        /// <summary>
        /// Converts the first len bytes of data starting from the character start to an BCD number. The result will be written to out parameter result.
        /// </summary>
        /// <param name="data">byte array</param>
        /// <param name="start">Index to the first character of the BCD data, which will be read</param>
        /// <param name="len">Length of BCD data which will be read and converted</param>
        /// <param name="result">output, generated BCD-value</param>
        /// <returns>boolean, true if conversion was successfull, false otherwise</returns>
        public static bool bin2bcd(byte[] data, int start, int len, out ulong result) {
            // Each byte must be an ASCII digit '0'..'9'. For example, "123" gives 123. A len of 0
            // returns true with result 0.
            result = 0;
            // Any non-digit returns false, but result keeps the value accumulated up to that
            // point.
            if (data == null || ((data.Length - start) < len))
                return false;
            for (int n = 0; n < len; n++) {
                if (data[start + n] >= 48 && data[start + n] <= 57) {
                    result *= 10;
                    ulong val = (ulong)(data[start + n] - 48);
                    result += val;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This method can be used to convert an Ascii representation of a hex value which is stored in src to an 
        /// complementary array which is stored in dst. 
        /// e.g.: "A019CB4C" will be converted to new byte[]{ 160, 25, 203, 76 } = 0xA0, 0x19, 0xCB, 0x4C.
        /// </summary>
        /// <param name="src">String which contains the ascii representation of the wanted bytes.</param>
        /// <param name="dst">Byte array in which the converted value should be placed.</param>
        /// <param name="offset"></param>
        /// <param name="hexlen"></param>
        public static void str2hexByte(string src, byte[] dst, int offset, int hexlen) {
            for (int n = 0; n < hexlen; n++) {
                // src is always read from index 0, and offset applies only to dst. Two characters
                // are consumed per output byte, so src needs at least 2 * hexlen characters.
                byte hb = (byte)(ascii2byte(src[(2 * n)]) << 4);
                byte lb = ascii2byte(src[(2 * n + 1)]);
                dst[offset + n] = (byte)(hb + lb);
            }
        }

        /// <summary>
        /// Converts an ASCII string (e.g "DEADBEAF") to a byte array.
        /// </summary>
        /// <param name="asciihex"></param>
        /// <param name="start"></param>
        /// <param name="hexlen"></param>
        /// <returns></returns>
        public static byte[] ascii2Bytes(string asciiHex, int start, int hexLength) {

            // The range needs 2 characters per byte starting at start. For example, start 2 and
            // hexLength 3 need at least 8 characters.
            if (start < 0 || hexLength < 1 || asciiHex == null || (start + (2 * hexLength)) > asciiHex.Length)
                return null;

            byte[] ret = new byte[hexLength];
            ascii2Bytes(asciiHex, start, hexLength, ret, 0);
            return ret;
        }


        /// <summary>
        /// Converts an ASCII string (e.g "DEADBEAF") to a byte array.
        /// </summary>
        /// <param name="asciihex"></param>
        /// <param name="start"></param>
        /// <param name="hexlen"></param>
        /// <returns></returns>
        public static bool ascii2Bytes(string asciiHex, int start, int hexLength, byte[] dst, int dstOffset) {

            if (start < 0 || hexLength < 1 || asciiHex == null || (start + (2 * hexLength)) > asciiHex.Length)
                return false;

            if (dst == null || (dstOffset + hexLength) > dst.Length) 
                return false;

            int i = 0;
            // Uppercasing lets lowercase digits 'a'..'f' use the 'A' branch below.
            asciiHex = asciiHex.ToUpper();

            for (; i < hexLength; ) {
                byte value = 0;
                char next = asciiHex[start];

                if (next >= '0' && next <= '9') {
                    value = (byte)(asciiHex[start] - '0');
                }
                else {
                    value = (byte)(asciiHex[start] - 'A' + 10);
                }

                // The first character of each pair is the high nibble. For example, "C4" gives 12
                // * 16 + 4 = 196 (0xC4).
                value *= 16;

                next = asciiHex[start + 1];
                if (next >= '0' && next <= '9') {
                    value += (byte)(asciiHex[start + 1] - '0');
                }
                else {
                    value += (byte)(asciiHex[start + 1] - 'A' + 10);
                }

                dst[dstOffset + i++] = value;
                start += 2;
            }

            return true;
        }


        /// <summary>
        /// Converts a character representing a hexadecimal value to its real hexadecimal value
        /// e.g. 'A' to 0xA.
        /// </summary>
        /// <param name="ascii">character which should be converted.</param>
        /// <returns>converted value.</returns>
        public static byte ascii2byte(char ascii) {
            // Digits map directly, e.g. '7' (55) - 48 = 7. Letters land above 9: 'A' (65) gives 17
            // and 'a' (97) gives 49. Masking with 31 folds both cases to 17, and subtracting 7
            // gives 10.
            int overflowcheck = ascii;
            overflowcheck -= 48;

            // Only digit characters stay at 9 or below, so every other character takes the letter
            // path. The final cast keeps the low 8 bits of whatever results.
            if (overflowcheck > 9) {
                overflowcheck &= 31; //convert to uppercase
                overflowcheck -= 7;
            }
            return (byte)overflowcheck;
        }

        /// <summary>
        /// Converts an byte from an byte array containing asciicode representations of 
        /// hexvalues into its true value. e.g. {0, 'A', 0, 'B'} = 0xAB
        /// </summary>
        /// <param name="ascii">byte array containing the byte to be converted</param>
        /// <param name="offset">index of the first char per byte to be converted</param>
        /// <returns>the converted byte</returns>
        public static byte ascii2byte(byte[] ascii, int offset) {

            byte hibyte = ascii[offset];

            // Byte arithmetic wraps, so characters below '0' become large values and take the
            // letter path.
            hibyte -= 48;

            if (hibyte > 9) {
                // Same folding as the char overload: 'B' (66) or 'b' (98) becomes 18 after
                // subtracting 48, then 18 after the mask, then 11 after subtracting 7.
                hibyte &= 31;
                hibyte -= 7;
            }
            hibyte <<= 4;

            byte lobyte = ascii[1 + offset];

            lobyte -= 48;

            if (lobyte > 9) {
                lobyte &= 31;
                lobyte -= 7;
            }

            byte result = (byte)(hibyte + lobyte);
            return result;
        }

        /// <summary>
        /// Converts an byte-array which contains ASCII code representations of the desired bytes
        /// to an byte-array containing real hex-bytes, e.g. A = 0x0A, B = 0x0B, C = 0x0C, c = 0x0C... 
        /// </summary>
        /// <param name="asciiSrc">byte-array with ascii-code bytes</param>
        /// <param name="hexDst">destination byte-array</param>
        /// <param name="hexLen">number of bytes to convert</param>
        /// <returns></returns>
        public static int asciiHex2Hex(byte[] asciiSrc, byte[] hexDst, int hexLen) {
            return asciiHex2Hex(asciiSrc, 0, hexDst, 0, hexLen);
        }

        /// <summary>
        /// Converts an byte-array which contains ASCII code representations of the desired bytes
        /// to an byte-array containing real hex-bytes, e.g. A = 0x0A, B = 0x0B, C = 0x0C, c = 0x0C... 
        /// </summary>
        /// <param name="asciiSrc">byte-array with ascii-code bytes</param>
        /// <param name="hexDst">destination byte-array</param>
        /// <param name="hexOffset"> destination index in case of subtringing</param>
        /// <param name="hexLen">number of bytes to convert</param>
        /// <returns></returns>
        public static int asciiHex2Hex(byte[] asciiSrc, int asciiOffset, byte[] hexDst, int hexOffset, int hexLen) {

            for (int n = 0; n < hexLen; n++) {
                // Source characters are read in pairs, so asciiSrc needs asciiOffset + 2 * hexLen
                // bytes.
                byte curByte = ascii2byte(asciiSrc, asciiOffset + (2 * n));
                hexDst[hexOffset + n] = curByte;
            }
            // The return value is always hexLen; no per-character check is made.
            return hexLen;
        }


        public static string hex2str(byte[] hex) {
            return hex2str(hex, null);
        }

        /// <summary>
        /// Converts a byte-array as string with a separator character.
        /// e.g A0 4E A1 
        /// Returns the string "A04EA1".
        /// </summary>
        /// <param name="hex">Input byte-array, containing the data</param>
        /// <param name="separator">Character, which is placed after every byte as separator. Use null if no separator is needed.</param>
        /// <returns>resulting string</returns>
        public static string hex2str(byte[] hex, char? separator) {
            // A null array gives an empty string, or just the separator when one is given.
            if (hex == null) {
                if (separator != null) {
                    return "" + separator;
                }
                return "";
            }
            return hex2str(hex, hex.Length, separator);
        }


        /// <summary>
        /// Converts a byte-array as string with a separator character.
        /// e.g A0 4E A1 
        /// Returns the string "A04EA1".
        /// </summary>
        /// <param name="hex">Input byte-array, containing the data</param>
        /// <param name="hexLen">Numver of bytes to convert</param>
        /// <param name="separator">Character, which is placed after every byte as separator. Use null if no separator is needed.</param>
        /// <returns>resulting string</returns>
        public static string hex2str(byte[] hex, int hexLen, char? separator) {
            return hex2str(hex, 0, hexLen, separator);
        }
        /// <summary>
        /// Converts a byte-array as string with a separator character.
        /// e.g A0 4E A1 
        /// Returns the string "A04EA1".
        /// </summary>
        /// <param name="hex">Input byte-array, containing the data</param>
        /// <param name="hexLen">Numver of bytes to convert</param>
        /// <param name="separator">Character, which is placed after every byte as separator. Use null if no separator is needed.</param>
        /// <returns>resulting string</returns>
        public static string hex2str(byte[] hex, int start, int hexLen, char? separator) {
            byte val = 0;
            StringBuilder builder = new StringBuilder();
            int i = 0;
            // The separator is appended after every byte, including the last. For example, {0xA0,
            // 0x4E} with ' ' gives "A0 4E ", and with null gives "A04E". The output is always
            // uppercase.
            for (i = start; i < hexLen + start; i++) {

                // The high nibble plus 48 gives '0'..'9' for 0..9. For 10..15 it gives 58..63, so
                // adding 7 moves these to 'A'..'F'. For example, 0xA0 gives 58 + 7 = 65, which is
                // 'A'.
                val = (byte)(hex[i] & 0xFF);
                val >>= 4;
                val += 48; //b/c of ascii

                //manage a jump b/c we're combining characters and digits
                if (val > 57) val += 7;
                builder.Append((char)val);

                val = (byte)hex[i];
                val &= 0xF;
                val += 48;

                if (val > 57) val += 7;
                builder.Append((char)val);
                if (separator != null)
                    builder.Append(separator);
            }


            String ascii = builder.ToString();
            return ascii;
        }

        /// <summary>
        /// Converts a byte-array as string with a separator character.
        /// e.g A0 4E A1 
        /// Returns the string "A04EA1".
        /// </summary>
        /// <param name="ascii">output, generated string</param>
        /// <param name="hex">Input byte-array, containing the data</param>
        /// <param name="hexLen">Numver of bytes to convert</param>
        /// <param name="separator">Character, which is placed after every byte as separator. Use null if no separator is needed.</param>
        /// <returns>length of the generated string</returns>
        public static int hex2str(ref string ascii, string hex, int hexLen, char? separator) {
            byte val = 0;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hexLen; i++) {
                // Each char is cast to a byte, so only its low 8 bits are formatted.
                val = (byte)(hex[i] & 0xFF);
                val >>= 4;
                val += 48; //b/c of ascii

                //manage a jump b/c we're combining characters and digits
                if (val > 57) val += 7;
                builder.Append((char)val);

                val = (byte)hex[i];
                val &= 0xF;
                val += 48;

                if (val > 57) val += 7;
                builder.Append((char)val);

                if (separator != null)
                    builder.Append(separator);
            }

            ascii = builder.ToString();
            return ascii.Length;
        }


        /// <summary>
        /// Converts a byte-array as string with a separator character.
        /// e.g A0 4E A1 
        /// Returns the string "A04EA1".
        /// </summary>
        /// <param name="ascii">output, generated string</param>
        /// <param name="hex">Input byte-array, containing the data</param>
        /// <param name="hexLen">Numver of bytes to convert</param>
        /// <param name="separator">Character, which is placed after every byte as separator. Use null if no separator is needed.</param>
        /// <returns>length of the generated string</returns>
        public static int hex2str(ref string ascii, byte[] hex, int hexLen, char? separator) {
            byte val = 0;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hexLen; i++) {
                val = (byte)(hex[i] & 0xFF);
                val >>= 4;
                val += 48; //b/c of ascii

                //manage a jump b/c we're combining characters and digits
                if (val > 57) val += 7;
                builder.Append((char)val);

                val = hex[i];
                val &= 0xF;
                val += 48;

                if (val > 57) val += 7;
                builder.Append((char)val);

                if (separator != null)
                    builder.Append(separator);
            }

            ascii = builder.ToString();
            return ascii.Length;
        }

        /// <summary>
        /// Methode um zu einem ToolTip-Element eine Statusleiste hinzufügen.
        /// Die Methode muss dem Construktor des Fenster hinzugefügt werden, damit die Controls initialisiert sind.
        /// </summary>
        /// <param name="hint">Hinweis-Element</param>
        /// <param name="window">Fenster</param>
        /// <param name="display">ToolStripStatusLabel-Element</param>
        public static void setHintDisplay(ToolTip hint, Control window, Control display) {
            foreach (Control c in window.Controls) {
                // Each handler shows the tooltip of the control under the mouse, or an empty
                // string if none is set. Calling this again on the same window adds a second
                // handler to every control.
                c.MouseMove += (sender, e) => { display.Text = hint.GetToolTip((Control)sender); };
                // The recursion reaches nested controls inside panels and group boxes. Only
                // controls that exist at call time are wired.
                setHintDisplay(hint, c, display);
            }
        }
        public static void setHintDisplay(ToolTip hint, Control window, ToolStripStatusLabel display) {
            foreach (Control c in window.Controls) {
                c.MouseMove += (sender, e) => { display.Text = hint.GetToolTip((Control)sender); };
                setHintDisplay(hint, c, display);
            }
        }

        /// <summary>
        /// Mono cannot shell-execute a file that is not a program, so there the file is handed to
        /// the desktop's file opener, xdg-open.
        /// </summary>
        private static void setShellFile(Process p, string file) {
            p.StartInfo.FileName = file;
            if (Environment.OSVersion.Platform == PlatformID.Unix) {
                p.StartInfo.FileName = "xdg-open";
                p.StartInfo.Arguments = "\"" + file + "\"";
            }
        }

        /// <summary>
        /// This method will start an external process. 
        /// </summary>
        /// <param name="process_name"></param>
        /// <returns></returns>
        public static Process Proceed(string fileName) {
            Process p = new Process();
            setShellFile(p, fileName);
            try {
                // Start opens the file through the shell association when FileName is not an
                // executable.
                p.Start();
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                // On failure the message has already been shown, and callers receive null instead
                // of a Process.
                p = null;
            }
            return p;
        }


        /// <summary>
        /// This methode will convert an int value to an byte value  (int:4 bytes -> byte[4], 
        /// LSB first. ex: 0x12 34 56 78 --> new byte[]{0x78, 0x56, 0x34, 0x12}
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] int2Byte(uint value) {
            byte[] ret = new byte[4];
            int2Byte(value, ret, 0);

            return ret;
        }

        /// <summary>
        /// This methode will convert an int value to an byte value  (int:4 bytes -> byte[4]), 
        /// LSB first. ex: 0x12 34 56 78 --> new byte[]{0x78, 0x56, 0x34, 0x12}
        /// </summary>
        /// <param name="value"></param>
        /// <param name="destination"></param>
        /// <param name="offset"></param>
        public static void int2Byte(uint value, byte[] destination, int offset) {
            uint val = value;

            // The least significant byte comes first. For example, 0x12345678 gives {0x78, 0x56,
            // 0x34, 0x12}. destination needs 4 bytes from offset.
            destination[offset + 0] = (byte)(val % 0x100);
            val /= 0x100;

            destination[offset + 1] = (byte)(val % 0x100);
            val /= 0x100;

            destination[offset + 2] = (byte)(val % 0x100);
            val /= 0x100;

            destination[offset + 3] = (byte)(val);

        }


        /// <summary>
        /// Converts a uint16-value into an 2-byte-array where the LSB is first.
        /// e.g: 0x1234 to {0x34, 0x12}
        /// </summary>
        /// <param name="value">input: 16-bit-value</param>
        /// <param name="destination">destination array</param>
        /// <param name="offset">offset on the destination array</param>
        public static void short2Byte(UInt16 value, byte[] destination, int offset) {

            uint val = value;
            // 0x1234 gives {0x34, 0x12}. destination needs 2 bytes from offset.
            destination[offset + 0] = (byte)(val % 0x100);
            val /= 0x100;

            destination[offset + 1] = (byte)(val % 0x100);
        }

        /// <summary>
        /// Converts a uint16-value into an 2-byte-array where the LSB is first.
        /// e.g: 0x1234 to {0x34, 0x12}
        /// </summary>
        /// <param name="value">input: 16-bit-value</param>
        /// <returns>array containing short</returns>
        public static byte[] short2Byte(UInt16 value) {

            byte[] destination = new byte[2];

            short2Byte(value, destination, 0);
            return destination;
        }

        /// <summary>
        /// Converts an array of 4 byteswith an int inside to an int-value.
        /// This methode will convert an byte-Array (byte[4]) to an 4-byte-integer(uint-type)
        ///  LSB first. ex: new byte[]{0x78, 0x56, 0x34, 0x12} --> 0x12345678
        /// </summary>
        /// <param name="src">source data</param>
        /// <param name="offset">start position in the array</param>
        /// <returns>calculated value</returns>
        public static uint byte2Int(byte[] src, int offset) {

            // Fewer than 4 bytes after offset returns 0, which cannot be told apart from a stored
            // zero.
            if ((src.Length - offset) < 4)
                return 0;

            uint ret = (uint)src[offset + 0];
            ret += (uint)(src[offset + 1] * 0x100);
            ret += (uint)(src[offset + 2] * 0x10000);
            // The top byte is multiplied as an int, then cast to uint, so bytes of 0x80 and above
            // still give the full 32-bit value. For example, 0xFF gives 0xFF000000.
            ret += (uint)(src[offset + 3] * 0x1000000);

            return ret;
        }




        /// <summary>
        /// Converts an array of 2 bytes (uint16) to an uint16-value
        /// </summary>
        /// <param name="src">source data</param>
        /// <param name="offset">sart position in src</param>
        /// <returns>converted value</returns>
        public static UInt16 byte2Short(byte[] src, int offset) {


            // No length check is made here. src needs 2 bytes from offset, or indexing throws.
            // {0x34, 0x12} gives 0x1234.
            UInt16 result = (UInt16)(src[offset + 0]);
            result += (UInt16)(0x100 * src[offset + 1]);

            return result;
        }

        /// <summary>
        /// Converts an array of hex-data into an array of printable strings in a format like this:
        /// "00000000 | 00 01 02 03 04 05 06 07  08 09 0A 0B 0C 0D 0E 0F     .............."
        /// </summary>
        /// <param name="arr">input data array</param>
        /// <param name="offset">offset from where on the data should be readen</param>
        /// <param name="length">length of data which should be read</param>
        /// <param name="addr">address printed at the beginning of the first line</param>
        /// <returns></returns>
        public static string[] HexArray2String(byte[] arr, int offset, int length, int addr) {
            // bitWidth 0 shows one byte per cell. The isLsbFirst flag has no effect at that width.
            return getBlockStrings(arr, offset, length, addr, 0, true);
        }

        /// <summary>
        /// Converts an array of hex-data into an array of printable strings in a format like this:
        /// 12345678 90 1A CB 12 30 12 30 37  .....................
        /// 
        /// where each block contains 16 Bytes or when the size is a multiple of the width.
        /// </summary>
        /// <param name="binData"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="addr"></param>
        /// <param name="bitWidth"></param>
        /// <param name="isLsbFirst"></param>
        /// <returns></returns>
        public static string[] getBlockStrings(byte[] binData, int offset, int length, int addr, int bitWidth, bool isLsbFirst) {

            // Lines are always 16 bytes regardless of bitWidth. With wider cells, length should be
            // a multiple of the cell size so the last cell does not read past the range.
            int linewidth = 16;
            List<string> blocklist = new List<string>();
            int consumed = offset;

            while (consumed < offset + length) {
                // Full lines hold 16 bytes and the last line takes the remainder. For example,
                // length 40 gives lines of 16, 16 and 8 bytes with addresses addr, addr+16 and
                // addr+32.
                int datalength = linewidth + consumed < offset + length ? linewidth : offset + length - consumed;
                string oneblock = makeString(addr, binData, consumed, datalength, bitWidth, isLsbFirst);
                if (oneblock != null)
                    blocklist.Add(oneblock);

                consumed += datalength;
                addr += datalength;
            }
            return blocklist.ToArray();
        }


        /// <summary>
        /// makes an adress-based string from an part of an array
        /// e.g.:
        /// 12345678 90 1A CB 12 30 12 30 37          ..x...4
        /// </summary>
        /// <param name="Addr">first adress, should be inserted at the begining of the line</param>
        /// <param name="Content">array containing the data</param>
        /// <param name="pos">start position of the data in the array</param>
        /// <param name="len">how many datasets should be combined in one ascii-line</param>
        /// <returns>converted string</returns>
        private static string makeString(int Addr, byte[] Content, int pos,
                                        int len, int bitWidth, bool isLsbFirst) {

            string result = "";
            result += string.Format("{0:X08} | ", Addr);

            // The step is skipped by i += shift below, so a wider cell covers 2 or 4 bytes per
            // column step. The column separator only appears if i reaches exactly 7.
            for (int i = 0; i < 16; i++) {
                int shift = 0;
                // Columns past len are padded with ".. ", as wide as a one-byte cell, so short
                // lines keep the same hex-column layout.
                string hex = i < len ? formatContent(Content, pos + i, bitWidth, isLsbFirst, out shift) : ".. ";

                result += hex;
                if (i == 7) result += "  ";

                i += shift;
            }

            result += "     "; // spacer
            for (int i = 0; i < 16; i++) {
                string alpha;

                if (i < len) {
                    char ch = (char)Content[pos + i];
                    // Only printable ASCII (32..126) is shown. Every other byte becomes '.'.
                    alpha = (ch >= ' ' && ch < 127 ? ch : '.').ToString();
                }
                else
                    alpha = " ";

                result += alpha;
                if (i == 7) result += "  ";
            }
            return result;
        }

        /// <summary>
        /// formats the content for view in the viewer.
        /// </summary>
        /// <param name="Content">array containing data</param>
        /// <param name="pos">start position of dara in the array</param>
        /// <param name="bitWidth">width of displayed cells</param>
        /// <param name="isLsbFirst">lsb first or not...</param>
        /// <param name="offset">how many bytes are consumed in this turn</param>
        /// <returns></returns>
        private static string formatContent(byte[] Content, int pos, int bitWidth, bool isLsbFirst, out int offset) {
            offset = 0;
            string hex = "";

            // bitWidth 0, 1 and 2 select 1-, 2- and 4-byte cells, and offset reports the extra
            // bytes consumed (0, 1 or 3). Any other width yields an empty string and consumes only
            // one byte.
            if (bitWidth == 0) {
                hex = string.Format("{0:X02} ", Content[pos]);
            }

            else if (bitWidth == 1) {
                offset = 1;
                // With isLsbFirst the bytes are printed in array order. Otherwise they are
                // reversed, so {0x34, 0x12} prints as "1234 ".
                if (isLsbFirst) {
                    hex = string.Format("{0:X02}{1:X02} ", Content[pos], Content[pos + 1]);
                }
                else {
                    hex = string.Format("{0:X02}{1:X02} ", Content[pos + 1], Content[pos]);
                }
            }

            else if (bitWidth == 2) {
                offset = 3;
                if (isLsbFirst) {
                    hex = string.Format("{0:X02}{1:X02}{2:X02}{3:X02} ", Content[pos], Content[pos + 1], Content[pos + 2], Content[pos + 3]);
                }
                else {
                    hex = string.Format("{0:X02}{1:X02}{2:X02}{3:X02} ", Content[pos + 3], Content[pos + 2], Content[pos + 1], Content[pos]);
                }
            }


            return hex;
        }


        /// <summary>
        /// Opens a file, given by Parameter 1
        /// </summary>
        /// <param name="file">path to the file to open</param>
        /// <returns>null, if succeed, the error string.</returns>
        public static string process(string file) {
            Process p = new Process();

            // A null file returns null, the same value as success.
            if (file == null)
                return null;

            setShellFile(p, file);

            try {
                p.Start();
            }
            catch (Exception ex) {
                // The error text is returned, not shown; the caller decides how to report it.
                return ex.Message;
            }
            finally {
                p.Dispose();
            }

            return null;
        }

        /// <summary>
        /// This Methode will compare every byte of two arrays and will return if one is not the same
        /// </summary>
        /// <param name="arr1"></param>
        /// <param name="arr2"></param>
        /// <param name="length"></param>
        /// <returns>false, if at least one byte of the arrays is different, else true.</returns>
        public static bool ArrayCompare(byte[] arr1, int offset1, byte[] arr2, int offset2, int length) {
            // A null array makes the ranges unequal. A length of 0 with valid arrays returns true.
            if (arr1 == null || arr2 == null )
                return false;
            // A range running past either array returns false rather than throwing.
            if (arr1.Length < offset1 + length)
                return false;
            if (arr2.Length < offset2 + length)
                return false;
            
            
            for (int i = 0; i < length; i++) {
                if (arr1[i + offset1] != arr2[i + offset2])
                    return false;
            }

            return true;

        }

        public static bool ArrayCompare(byte[] arr1, byte[] arr2, int length) {
            return ArrayCompare(arr1, 0, arr2, 0, length);
        }


        /// <summary>
        /// Dumps a hex-view of the array. will view only the part in the area specified by block-position and -len
        /// and formats it as a string.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string DumpMemo(byte[] data, int offset, int length) {
            // die anzahl der Elemente pro line
            int linewidth = 16;
            int blocklinenum = 0;

            // position in the array
            int i = offset;

            // resulting string
            string memot = "";

            // The do-while always formats data[offset] before testing the range, so at least one
            // byte is read even when length is 0.
            do {
                //die anzahl der unterblöcke pro Zeile
                for (int j = 0; j < linewidth; j++) {
                    memot += string.Format("{0:X02} ", data[i]);
                    if (++i >= offset + length)
                        break;
                }
                // Lines are joined with "\r\n" and each byte is followed by a space. No line break
                // follows the last line.
                if (i >= offset + length)
                    break;

                memot += "\r\n";
                ++blocklinenum;
            }
            while (true);

            return memot;
        }

        /// <summary>
        /// converts a string with hex-values into a hexarray
        /// from e.g "A500D0010004" to {0xA5, 0x00, 0xD0, 0x01, 0x00, 0x04}
        /// </summary>
        /// <param name="src">source string</param>
        /// <returns>converted array</returns>
        public static byte[] str2hex(string src) {
            // Rounding up means an odd-length string counts its extra character as a full byte.
            int hexlen = (src.Length + 1) / 2;
            return str2hex(src, hexlen);
        }

        /// <summary>
        /// converts a string with hex-values into a hexarray
        /// from e.g "A500D0010004" to {0xA5, 0x00, 0xD0, 0x01, 0x00, 0x04}
        /// </summary>
        /// <param name="src">source string</param>
        /// <returns>converted array</returns>
        public static byte[] str2hex(string src, int hexlen) {
            // An odd-length string gets one leading '0'. For example, "ABC" becomes "0ABC", giving
            // {0x0A, 0xBC}.
            if (src.Length < (hexlen * 2))
                src = string.Format("0{0}", src);

            src = src.ToUpper();
            
            // Hex digits are ASCII, so each character becomes one byte here.
            byte[] a = Encoding.Default.GetBytes(src);
            byte[] b = new byte[a.Length / 2];
            for (int i = 0; i < b.Length; i++) {
                byte val = a[2 * i];
                val -= 48;
                if (val > 9) {
                    val &= 31; //convert to uppercase
                    val -= 7;
                }
                val <<= 4;

                byte val_1 = 0;
                // The low-nibble read is bounded, so a trailing single character would give a byte
                // with low nibble 0.
                if (((2 * i + 1) < a.Length)) {
                    val_1 = a[2 * i + 1];
                    val_1 -= 48;
                    if (val_1 > 9) {
                        val_1 &= 31; //convert to uppercase
                        val_1 -= 7;
                    }
                }

                b[i] = (byte)(val + val_1);
            }
            return b;
        }
    }
}
