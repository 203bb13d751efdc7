/*
 * Holds the values that describe a firmware image and converts them to and from bytes. For CPU
 * firmware, getInstance reads them from the start of the image. For board firmware,
 * getPlatinenInstance derives a 16-bit XOR checksum and a version number found as ASCII text in
 * the image, and ToArray packs these into the 16-byte header sent ahead of block 0.
 * CalcCheckSumBlock computes the same checksum piece by piece, so a caller can chain it over
 * blocks.
 */
using System;
using System.Text;

using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.FirmwareHandling
{
    class FirmwareHeader
    {

        public const int ANZ_INTVECTORS = 0x6B;   //
        public const int SIZE_PROGVERSION = 22;
        public const int SIZE_VERSIONTEXT = 10; // 0x0A

        /// <summary>
        /// Length of the packed board header that ToArray builds.
        /// </summary>
        public const int SIZE_HEADER = 16;

        public const string KEY_VERSION = ">>Version:";

        public bool IsPlatinenFirmware;

        public uint StackTop;
        public uint ProgStart;
        public uint[] IntVectors = new uint[ANZ_INTVECTORS];
        public uint ProgSize;
        public uint Checksum;

        public byte[] VersionText = new byte[SIZE_VERSIONTEXT];
        public byte[] ProgVersion = new byte[SIZE_PROGVERSION];

        // Reihenfolge vertauscht für Bootloader
        public UInt16 Checksum16;
        public UInt16 ChecksumOben;
        public UInt16 ChecksumUnten;
        public UInt16 Version16;


        public FirmwareHeader(bool bPlatinenFirmware)
        {
            ProgStart = 0;
            IsPlatinenFirmware = bPlatinenFirmware;
        }

        /// <summary>
        /// Layout of the 16 bytes: ProgStart at 0, ProgSize at 4, Checksum16 at 6, Version16 at 8,
        /// ChecksumOben at 10, ChecksumUnten at 12. Bytes 2–3 and 14–15 stay zero. The casts keep
        /// only the low 16 bits of ProgStart and ProgSize.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] header = new byte[SIZE_HEADER];

            Cnv.short2Byte((UInt16)this.ProgStart, header, 0);
            Cnv.short2Byte((UInt16)ProgSize, header, 4);
            Cnv.short2Byte(Checksum16, header, 6);
            Cnv.short2Byte(Version16, header, 8);
            Cnv.short2Byte(ChecksumOben, header, 0x0A);
            Cnv.short2Byte(ChecksumUnten, header, 12);

            return header;
        }
        // ---------------------------------------------
        public static FirmwareHeader getInstance(byte[] data,
            int offset, bool bPlatinenFirmware)
        {
            // Layout read from offset: StackTop at 0, ProgStart at 4, 107 vectors from 8 to 435,
            // ProgSize at 436, Checksum at 440, VersionText at 444 and ProgVersion at 454. data
            // therefore needs 476 bytes from offset.
            FirmwareHeader ret = new FirmwareHeader(bPlatinenFirmware);
            int p = offset;

            ret.StackTop = Cnv.byte2Int(data, p);
            p += 4;

            ret.ProgStart = Cnv.byte2Int(data, p);
            p += 4;

            for (int iVector = 0; iVector < ANZ_INTVECTORS; iVector++)
            {
                ret.IntVectors[iVector] = Cnv.byte2Int(data, p);
                p += 4;
            }
            // 4 Byte Binärformat
            ret.ProgSize = Cnv.byte2Int(data, p);
            p += 4;

            // 4 Byte Binärformat
            ret.Checksum = Cnv.byte2Int(data, p);
            p += 4;

            // VersionText ?
            Array.Copy(data, p, ret.VersionText, 0, SIZE_VERSIONTEXT);
            p += SIZE_VERSIONTEXT;

            // Alle ProgramVersion
            Array.Copy(data, p, ret.ProgVersion, 0, SIZE_PROGVERSION);
            p += SIZE_PROGVERSION;

            return ret;
        }

        // --------------------------------------------------
        public override String ToString()
        {
            string ret = String.Format("Addr:   0x{0:X08}", ProgStart);
            ret += String.Format("\r\nSize:   0x{0:X04}    ({0})", ProgSize);
            ret += String.Format("\r\nCheckSum:   0x{0:X04}", Checksum);
            ret += String.Format("\r\nVersion:   {0}", Encoding.Default.GetString(ProgVersion));
            return ret;
        }
        // ------------------------------------------------
        static internal string headerData2string(byte[] header)
        {
            // Needs more than 12 bytes. Reads three 4-byte values and shows the rest as text.
            // Shorter or null input gives an empty string.
            if (header != null && header.Length > 12)
            {
                int p = 0;
                string ret = String.Format("BaseAddr: 0x{0:X08}\r\n",Cnv.byte2Int(header, p));
                p += 4;
                ret += String.Format("Länge:      {0,8}\r\n", Cnv.byte2Int(header, p));
                p += 4;
                ret += String.Format("CRC:      0x{0:X08}\r\n", Cnv.byte2Int(header, p));
                p += 4;
                ret += String.Format("Version:  [{0}]", Encoding.Default.GetString(header, p, header.Length - p));
                return ret;
            }
            return "";
        }
        //-----------------------------------------------------------
        static internal FirmwareHeader getPlatinenInstance(
            byte[] binData, int offset, uint progSize)
        {
            // ProgStart and StackTop stay 0. The checksum and the version search both cover all of
            // binData.
            FirmwareHeader ret = new FirmwareHeader(true);
            ret.ProgSize = progSize;
            ret.ProgStart = 0;
            ret.StackTop = 0;
            ret.Checksum16 = CalcCheckSumPlatine(binData, binData.Length);
            ret.Version16 = findVersionPlatine(binData, binData.Length);

            return ret;
        }
        // ------------------------------------------------
        static private UInt16 CalcCheckSumPlatine(byte[] binData, int size)
        {
            // XOR of 16-bit little-endian words: bytes 01 02 03 04 give 0x0201 ^ 0x0403 = 0x0602.
            // An odd last byte is left out.
            UInt16 ul, checkSum;

            int i = 0;
            checkSum = 0;
            while (i + 1 < size)
            {
                ul = (UInt16)(binData[i] + 256 * binData[i + 1]);

                checkSum = (UInt16)(checkSum ^ ul);

                i += 2;
            }

            return checkSum;

        }
        // ----------------------------------------------------
        static internal UInt16 CalcCheckSumBlock(UInt16 startValue, byte[] binData, int size)
        {
            // Works like CalcCheckSumPlatine but starts from startValue. Feeding blocks one after
            // another gives the whole-image result as long as every block has an even length.
            UInt16 ul, checkSum;

            int i = 0;
            checkSum = startValue;
            while (i + 1 < size)
            {
                ul = (UInt16)(binData[i] + 256 * binData[i + 1]);

                checkSum = (UInt16)(checkSum ^ ul);

                i += 2;
            }

            return checkSum;

        }
        // -----------------------------------------------
        static private UInt16 findVersionPlatine(byte[] binData, int len)
        {
            //Bestimmung der Version errechnen (Version>>>>>>>xx.xx<<<<) && (Version>>>>>>>xx.xxxx<<<<)

            byte[] bytesKey = System.Text.Encoding.ASCII.GetBytes(KEY_VERSION);
            // Scans for the 10-byte ASCII key, stopping SIZE_HEADER bytes before the end. After a
            // match it expects "<<" 4 bytes past the key, or otherwise 7 bytes past it, which
            // marks the interrupted form. The loop then breaks with i at the key's start.
            int sizeKey = bytesKey.Length;
            int size = binData.Length - SIZE_HEADER;
            int i = 0;
            int j = 0;
            bool found = false;
            bool foundInterrupted = false;
            int foundIndex = -1;
            i = 0;

            while (i < size)
            {

                if (binData[i] == bytesKey[0])
                {
                    j = 1;
                    while (j < sizeKey && (i + j) < size)
                    {
                        if (binData[i + j] != bytesKey[j])
                            break;
                        ++j; //
                    }

                    // The flag is reset for each candidate, so it describes the match that stopped
                    // the loop.
                    foundInterrupted = false;       
                    if (j >= sizeKey)
                    {    // Gef
                        int n = i + sizeKey + 4;
                        if (binData[n] != (byte)'<')
                        {    // interrupted
                            n += 3;
                            foundInterrupted = true;
                        }
                        if (binData[n] == '<' && binData[n + 1] == '<')
                        {
                            found = true;         // Key found
                            break;
                        }

                    }

                }
                i++;
            }


            foundIndex = -1;
            if (found)
                foundIndex = i;

            // 16 bytes are copied for the normal form, 19 for the interrupted form.
            byte[] versionBuf = new byte[bytesKey.Length+6];
            if (foundInterrupted)
                versionBuf = new byte[bytesKey.Length + 9];// Version ist unterbrochen
            if (foundIndex >= 0)
            {
                Array.Copy(binData, foundIndex, versionBuf, 0, versionBuf.Length);
                string szV = System.Text.Encoding.ASCII.GetString(versionBuf);
                Console.WriteLine("FindIndex {0}: {1}", foundIndex, szV);
            }

            byte[] versionBin = new byte[2];
            // Two bytes are decoded from the ASCII hex right after the key, at offset 10, or at
            // offset 13 in the interrupted form.
            if (foundInterrupted)
            {
                Cnv.asciiHex2Hex(versionBuf, 13, versionBin, 0, 2);
            }
            else
                Cnv.asciiHex2Hex(versionBuf, SIZE_VERSIONTEXT, versionBin, 0, 2);
            // Format 06.11
            ushort newVersion = (ushort)(versionBin[1] + (256 * versionBin[0]));

            // The first decoded byte becomes the high byte: 0x06 and 0x11 give 0x0611.
            return newVersion;
        }

    }
}
