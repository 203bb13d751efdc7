/*
 * Tests firmware image loading and reader configuration file parsing, through the main form and
 * through ConfFileConverter. ReaderFile builds a complete reader file as key=value lines. It
 * stores each key as hex of an AES encryption with the same file key, ECB mode and no padding that
 * AesCrypto.decrypt uses, so a correct load must decrypt them back to known byte runs. The
 * firmware tests load generated images, compare the form's read-only fields and the block list,
 * then check that corrupted images give null. Each form test closes its form in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ZK2000_Armflash.FirmwareHandling;
using ZK2000_Armflash.MReaderConfig;
using ZK2000_Armflash.Tools;
using Xunit;

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// A reader file whose keys are stored AES-encrypted as hex, as the reader files carry them.
    /// </summary>
    static class ReaderFile
    {
        /// <summary>
        /// The plaintext is the 16 consecutive bytes first..first+15; for example, Key(0x20)
        /// encrypts 0x20..0x2F. The tests expect the loaded keys to equal these runs.
        /// </summary>
        public static string Key(byte first)
        {
            byte[] plain = Enumerable.Range(first, 16).Select(i => (byte)i).ToArray();
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesCrypto.FILE_KEY;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                // The plaintext is exactly one 16-byte block, so no padding is needed; the result
                // is returned as hex text.
                return Cnv.hex2str(aes.CreateEncryptor().TransformFinalBlock(plain, 0, 16));
            }
        }

        public static Dictionary<string, string> Valid()
        {
            Dictionary<string, string> d = new Dictionary<string, string>
            {
                { "off_sys", "Dorma" }, { "datalen", "512" }, { "options", "0102030405060708090A0B0C0D0E0F10" },
                { "cardtech", "01000100000001" }, { "appkey", Key(0x20) }, { "baud", "96" },
            };
            // Four formats, cf0_ to cf3_, are written. Format i gets card type 4+i, read length
            // 8+i and AID "F4810"+i, so format 3 has type 7, read length 11 and AID F48103, as
            // asserted later.
            for (int i = 0; i < 4; i++)
            {
                string cf = "cf" + i + "_";
                d[cf + "cardtype"] = (4 + i).ToString();
                d[cf + "onloffl"] = "1";
                d[cf + "readlen"] = (8 + i).ToString();
                d[cf + "keylen"] = "6";
                d[cf + "key"] = Key((byte)(0x40 + i));
                d[cf + "madkey"] = Key((byte)(0x80 + i));
                d[cf + "aid"] = "F4810" + i;
            }
            return d;
        }

        public static string Write(Dictionary<string, string> d)
        {
            // Every call overwrites the same temporary path, so each written file replaces the
            // previous one.
            string path = Path.Combine(Path.GetTempPath(), "reader.txt");
            File.WriteAllLines(path, d.Select(kv => kv.Key + "=" + kv.Value));
            return path;
        }
    }

    /// <summary>
    /// A firmware file chosen and a reader file chosen.
    /// </summary>
    public class FileTests
    {
        [Fact]
        public void CpuImageLoadsWithItsHeaderAndAChangedByteMakesItInvalid()
        {
            Mainform f = Ui.Open();
            try
            {
                uint checksum;
                byte[] image = Images.Cpu(out checksum);
                string path = Ui.LoadFirmware(f, image, false);
                Assert.Equal("0x0400 (1024)", Ui.Text(f, "roSize"));
                Assert.Equal(string.Format("{0:X04}", checksum), Ui.Text(f, "roChecksum"));
                Assert.Equal(Images.CPU_VERSION, Ui.Text(f, "roVersion"));
                Assert.Equal("0400", Ui.Text(f, "roStart"));
                // 8 = 1024 / 128, the image size divided by the block size.
                Assert.Equal(8, f.firmware.binList.Count);

                // a file that another program holds open for reading loads as well
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.NotNull(Firmware.GetInstance(path, 128, false));
                }

                // Flipping one bit of byte 100 changes the image so that GetInstance returns null.
                image[100] ^= 1;
                File.WriteAllBytes(path, image);
                Assert.Null(Firmware.GetInstance(path, 128, false));
            }
            finally
            {
                f.Close();
            }
        }

        [Fact]
        public void DoorBoardImageShowsVersionAndCrc()
        {
            Mainform f = Ui.Open();
            try
            {
                ushort crc;
                byte[] image = Images.Board(out crc);
                string path = Ui.LoadFirmware(f, image, true);
                // 200 = 16-byte header + 48 + 64 + 64 + 24, where the last block holds the
                // remainder.
                Assert.Equal("0x00C8 (200)", Ui.Text(f, "roSize"));
                Assert.Equal(string.Format("{0:X04}", crc), Ui.Text(f, "roChecksum"));
                Assert.Equal("06.12", Ui.Text(f, "roVersion"));
                // 48 bytes beside the 16-byte header, then 64-byte blocks
                Assert.Equal(new[] { 48, 64, 64, 24 }, f.firmware.binList.Select(b => b.Content.Length));

                // a board image whose 32-bit words XOR to 0 is refused
                File.WriteAllBytes(path, new byte[200]);
                Assert.Null(Firmware.GetInstance(path, 64, true));
            }
            finally
            {
                f.Close();
            }
        }

        [Fact]
        public void ReaderFileLoadsAndABadFieldGivesItsErrorCode()
        {
            // err starts at -99 so the next assertion proves the loader set ERR_OK rather than
            // leaving err untouched.
            int err = -99;
            ConfigData data = ConfFileConverter.loadFromFile(ReaderFile.Write(ReaderFile.Valid()), ref err);
            Assert.Equal(ConfFileConverter.ERR_OK, err);
            string s = data.ToString();
            Assert.Contains("Baud: B9600", s);
            Assert.Contains("Options:  0102030405060708090A0B0C0D0E0F10", s);
            Assert.Contains("CardTech: Legic Std 14443A NFC", s);
            Assert.Contains("System: Dorma", s);
            Assert.Contains("Format 3: Typ 7   OnlOffl 1   ReadLen 11   AID F48103", s);
            // The decrypted keys equal their plaintext runs. Format 2's MAD key was built from
            // 0x80+2, so it reads 0x82..0x91.
            Assert.Equal(Enumerable.Range(0x20, 16).Select(i => (byte)i), data.AESKey);
            Assert.Equal(Enumerable.Range(0x82, 16).Select(i => (byte)i), data.CardFormats[2].MifareMadKey);

            // Each case changes one field of an otherwise valid file: cardtech to 4 hex digits
            // instead of 14, appkey to 4 instead of 32, cf2_aid to 2 instead of 6, and baud to
            // 100. err is reused across cases, so each expected code shows the loader set err on
            // that failure.
            foreach (var bad in new[] {
                Tuple.Create("cardtech", "0100", ConfFileConverter.ERR_CARDTECH),
                Tuple.Create("appkey", "0011", ConfFileConverter.ERR_APPKEY),
                Tuple.Create("cf2_aid", "F4", ConfFileConverter.ERR_AID),
                Tuple.Create("baud", "100", ConfFileConverter.ERR_BAUD) })
            {
                Dictionary<string, string> d = ReaderFile.Valid();
                d[bad.Item1] = bad.Item2;
                Assert.Null(ConfFileConverter.loadFromFile(ReaderFile.Write(d), ref err));
                Assert.Equal(bad.Item3, err);
            }
            // A path that cannot be opened gives null and ERR_FILENOTOPEN, not an exception.
            Assert.Null(ConfFileConverter.loadFromFile("/nonexistent/reader.txt", ref err));
            Assert.Equal(ConfFileConverter.ERR_FILENOTOPEN, err);
        }
    }
}
