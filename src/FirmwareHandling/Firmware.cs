/*
 * Loads a firmware file as fixed-size blocks, checks it with an XOR checksum and builds the header
 * that describes it. GetInstance sets up the object and calls loadFirmwareFile. That method cuts
 * the file into FirmwareBlock entries whose Addr is their file offset, joins them again for the
 * checksum and for BuildHeader, and keeps a full copy of the file in FirmwareBuffer. Board
 * firmware and CPU firmware differ in the first block's length, the checksum rule and the header
 * type. The getters read the header built during loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

namespace ZK2000_Armflash.FirmwareHandling
{
    class Firmware
    {
        public const int DEF_BLOCKSIZE = 128;
        public const int DEF_PLATINENBLOCKSIZE = 64;

        public const int MAX_BLOCKS = 16384;

        public const uint INV_ADDR = 0xFFFFFFFF;
        public const int SIZE_HEADER = 16;

        public const string KEY_VERSION = ">>Version:";


        public const int SECTOR_SIZE = 512;
        public string FileName { get; set; }
        public int Lines { get; set; }

        public bool IsPlatinenFirmware;
        public int BlockSize = DEF_BLOCKSIZE;
        /// <summary>
        /// Blocks in file order, filled by loadFirmwareFile. Index 0 is the block that sendHeader
        /// packs with the board header.
        /// </summary>
        public List<FirmwareBlock> binList;
        public byte[] FirmwareBuffer;

        public FirmwareHeader header;
        /// <summary>
        /// Progress markers, updated by the flashing loop while blocks are sent.
        /// </summary>
        public int currFlashPosition;
        public uint currFlashAddr;


        public Firmware(int blocksize)
        {
            BlockSize = blocksize;

        }
        // ------------------------------------------------------------
        public static Firmware GetInstance(string name, int blockSize, bool bPlatinenFirmware)
        {
            // Returns null when loadFirmwareFile reports failure, so a caller gets either a loaded
            // object or nothing.
            Firmware ret = new Firmware(blockSize);
            ret.FileName = name;
            ret.IsPlatinenFirmware = bPlatinenFirmware;
            ret.binList = new System.Collections.Generic.List<FirmwareBlock>();
            ret.header = new FirmwareHeader(bPlatinenFirmware);
            ret.currFlashPosition =  0;
            ret.currFlashAddr =  0;
            ret.BlockSize = blockSize;
            bool success = ret.loadFirmwareFile();
            if (success == true) 
                return ret; 

            return null;
        }
        // -----------------------------------
        public bool loadFirmwareFile()
        {
            BinaryReader inp;
            uint len = 0;
            UInt32 checkSum = 0;

            FileInfo fi = new FileInfo(FileName);

            // The buffer is one SECTOR_SIZE larger than the file, and the bytes past the file's
            // end stay zero after the copy at the end.
            FirmwareBuffer = new byte[fi.Length + SECTOR_SIZE];

            bool ret = false;
            // Opened for reading only, shared with readers, and closed by using also when reading
            // or building the header throws.
            using (inp = new BinaryReader(File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
            if (inp != null)
            {

                // Clearing first lets a repeated load start from an empty list.
                binList.Clear();
                ret = true;      // Default Success

                Lines = 0;

                // Achtung: Datei wird immer ab Addr 0 geladen !

                // Header wird auch mit 0 kommen !
                uint FlashAddr = 0;
                // At most MAX_BLOCKS blocks are read. With 128-byte blocks that covers 2 MiB, and
                // later file bytes are left out of binList and the checksum, though FirmwareBuffer
                // still holds them.
                while (Lines < MAX_BLOCKS)
                {
                    int blockSize = BlockSize;
                    // For board firmware the first block is shortened by SIZE_HEADER, so header
                    // plus block 0 fill one block when sent. With BlockSize 64, a 200-byte file
                    // gives blocks of 48, 64, 64 and 24 bytes at addresses 0, 48, 112 and 176.
                    if (IsPlatinenFirmware && Lines == 0)
                        blockSize -= SIZE_HEADER;

                    byte[] buf = new byte[blockSize];
                    // Reading 0 bytes ends the loop. A partial read is kept as a shorter block.
                    int readLen = inp.Read(buf, 0, blockSize); // Read Data from File


                    if (readLen <= 0)
                        break;

                    checkSum = AddCheckSum(checkSum, buf, readLen);
                    len += (uint)readLen;
                    FirmwareBlock block =
                        FirmwareBlock.getInstance(FlashAddr,
                            buf, 0, readLen);

                    if (block != null)
                        binList.Add(block);

                    FlashAddr += (uint)readLen;
                    Lines++;
                }//while

                // The header is built from the blocks just read, so it has to come after the loop.
                BuildHeader(IsPlatinenFirmware, len);

                // Validity rule: a CPU file is accepted only if its 32-bit XOR is 0, a board file
                // only if it is not 0. ret starts true, and either check can clear it.
                checkSum = this.calcChecksum();
                Console.WriteLine("Size: {0}    Checksum {1:X08}  calc {2:X08}",
                   len, header.Checksum, checkSum);
                if (checkSum != 0 && !IsPlatinenFirmware)
                {
                    ret = false;
                    Console.WriteLine("Ungültiges CPU-Firmware-File");
                }
                if (checkSum == 0 && IsPlatinenFirmware)
                {
                    ret = false;
                    Console.WriteLine("Ungültiges Platinen-Firmware-File");
                }
                inp.Close();
            }
            else
                Console.WriteLine("Konnte File [{0}] nicht laden",
                FileName);

            // The file is read a second time, in full, into FirmwareBuffer, regardless of the
            // block limit above.
            byte[] allBytes = File.ReadAllBytes(FileName);
            Array.Copy(allBytes, FirmwareBuffer, allBytes.Length);


            return ret;    // ? Errors
        }// LoadFile
        // --------------------------------------------------------
        private void BuildHeader(bool IsPlatinenFirmware, uint progSize)
        {
            // A CPU header is parsed from the start of the image. A board header is computed from
            // the whole image and progSize, the number of bytes read.
            byte[] headData = getBinData();

            if (IsPlatinenFirmware)
                header = FirmwareHeader.getPlatinenInstance(headData, 0, progSize);
            else
                header = FirmwareHeader.getInstance(headData, 0, IsPlatinenFirmware);

        }
        // --------------------------------------------------------------
        // Addiert die 128 ersten Bytes eines Blockes zur Checksumme
        // Die Header im Upd-File und der Firmware sind billinear gespiegelt !
        private uint AddCheckSum(uint checkSum, byte[] bf, int readLen)
        {
            // Packs each 4 bytes in big-endian order, so 12 34 56 78 becomes 0x12345678, and XORs
            // them into checkSum, stepping by 4 up to readLen.
            uint ret = checkSum;
            for (int i = 0; i < readLen; i = i + 4)
            {
                uint ul = ((uint)((bf[i + 3]))) +
                (uint)(256 * (bf[i + 2])) +
                65536u * bf[i + 1] +
                16777216u * bf[i];

                ret ^= ul;
            }
            return ret;
        }

        // -----------------------------------------------------------
        private uint calcChecksum()
        {
            // Checks the joined block contents, not FirmwareBuffer.
            byte[] binData = getBinData();
            uint checkSum = calcChecksum(binData, binData.Length);

            return checkSum;
        }

        // --------------------------------------------------
        // Daten in ein Binaries buffer umwandeln 
        private byte[] getBinData()
        {
            byte[] buffer = null;



            // Joins the block contents in list order. File bytes beyond the block limit are not
            // included.
            using (MemoryStream ms = new MemoryStream())
            {
                for (int i = 0; i < binList.Count; i++)
                {
                    ms.Write(binList[i].Content, 0, binList[i].Content.Length);
                }
                buffer = ms.ToArray();
                ms.Close();
            }
            return buffer;
        }

        // ----------------------------------------------
        private static UInt32 calcChecksum(byte[] binData, int size)
        {
            // XOR of 32-bit little-endian words: 78 56 34 12 gives 0x12345678. Up to 3 trailing
            // bytes that do not fill a word are left out, and an empty image gives 0.
            UInt32 ul, checkSum = 0;

            int i = 0;
            while (i + 3 < size)
            {
                ul = (uint)((binData[i])) +
                    256u * binData[i + 1] +
                    65536u * binData[i + 2] +
                    16777216u * binData[i + 3];

                checkSum = checkSum ^ ul;

                i += 4;
            }
            return checkSum;
        }

        // -------------------------------------------------------
        private ushort findVersion()
        {
            byte[] binData = getBinData();
            ushort version = findVersion(binData, binData.Length);
            return version;
        }
        // -----------------------------------------------
        private ushort findVersion(byte[] binData, int len)
        {
            //Bestimmung der Version errechnen (Version>>>>>>>xx.xx<<<<) && (Version>>>>>>>xx.xxxx<<<<)

            byte[] bytesKey = System.Text.Encoding.ASCII.GetBytes(KEY_VERSION);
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
                        j++; //
                    }
                    foundInterrupted = false;
                    if (j >= sizeKey)
                    {    // Gef
                        int n = i + sizeKey + 4;
                        if (binData[n] != '<')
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

            byte[] versionBuf = new byte[bytesKey.Length + 6];
            if (foundInterrupted)
                versionBuf = new byte[bytesKey.Length + 9];// Version ist unterbrochen
            if (foundIndex >= 0)
            {
                Array.Copy(binData, foundIndex, versionBuf, 0, versionBuf.Length);
                string szV = System.Text.Encoding.ASCII.GetString(versionBuf);
                Console.WriteLine("FindIndex {0}: {1}", foundIndex, szV);
            }

            byte[] versionBin = new byte[2];
            // Format 06.11
            ushort newVersion = (ushort)(versionBin[1] + 256 * versionBin[0]);

            return newVersion;
        }

        // ----------------------------------------------
        public string getVersion()
        {
            return System.Text.Encoding.Default.GetString(header.ProgVersion);
        }
        // -----------------------------------------------
        public uint getChecksum()
        {
            return header.Checksum;
        }
        // -----------------------------------------
        public uint getStartAddr()
        {
            return header.ProgStart;
        }
        // -----------------------------------------------
        public uint getSize()
        {
            return header.ProgSize;
        }
        // -----------------------------------------------------------
        internal uint GetCheckSumPlatine()
        {
            return (uint)this.header.Checksum16;
        }
        // ----------------------------------------------
        internal string GetVersionPlatine()
        {
            // Shows the high and low byte in hex: Version16 0x0611 gives "06.11".
            String version = String.Format("{0:X02}.{1:X02}", header.Version16/256,
                header.Version16 % 256);
            return version;
        }
        // ------------------------------------------------
        internal byte[] getPlatinenHeader() { return this.header.ToArray(); }
        // -------------------------------------------------
        public class FirmwareBlock
        {
            public uint Addr { get; set; }  // Flash-Adresse

            public byte[] Content;

            public int BlockSize = Firmware.DEF_BLOCKSIZE;


            /// <summary>
            /// A block made this way has no content and holds the address INV_ADDR.
            /// </summary>
            public FirmwareBlock()
            {
                Addr = Firmware.INV_ADDR;

            }
            FirmwareBlock(uint addr, byte[] data)
            {
                Addr = addr;
                Content = data;
            }
            public static FirmwareBlock getInstance(uint addr, byte[] data,
                int offset, int dataLen )
            {
                // Copies the requested slice, so the caller's buffer is not shared. Null data or a
                // length of 0 or less gives null, which loadFirmwareFile skips.
                FirmwareBlock ret = null;

                if (data != null && dataLen > 0)
                {
                    byte[] temp = new byte[dataLen];
                    Array.Copy(data, offset, temp, 0, dataLen);
                    ret = new FirmwareBlock(addr, temp);
                }
                return ret;
            }
        };// Klasse
    }
   
}
