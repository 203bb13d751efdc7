using System.Linq;
using System.Net;
using System.Windows.Forms;
using ControllerStandIn;
using ZK2000_Armflash.MReaderConfig;
using Xunit;

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// Connection, flashing, version and header, compares, network settings and the multireader
    /// over TCP against the stand-in, through the handlers and the steps below their confirmations.
    /// </summary>
    public class TcpTests : FormTest
    {
        const byte ADDR = 1;

        Controller Tsg()
        {
            return Ui.Get<Controller>(f, "tsg8");
        }

        [Fact]
        public void StartConnectsAndStopDisconnects()
        {
            // Connect itself asserts that the status reads Verbunden.
            Connect(10001);
            Assert.Equal(STANDIN_IP, Ui.Get<ToolStripStatusLabel>(f, "status1").Text);
            Assert.Equal("10001", Ui.Get<ToolStripStatusLabel>(f, "status2").Text);
            // The address that was connected is put first in the address list.
            Assert.Equal(STANDIN_IP, f.cbIpTsg8.Items[0]);
            Assert.Equal("Stop", Ui.Text(f, "btnStart"));
            Ui.Click(f, "btnStart", "btnStart_Click");
            Assert.Equal("Start", Ui.Text(f, "btnStart"));
            // Stopping clears the tsg8 field as well as changing the button text.
            Assert.Null(Ui.Get<Controller>(f, "tsg8"));
            Assert.Contains("Disconnect", Memo());
        }

        [Fact]
        public void FlashCpuThenCompareMemoryAndSdCard()
        {
            uint checksum;
            byte[] image = Images.Cpu(out checksum);
            LoadFirmware(image, false);
            Connect(10001);
            Assert.True((bool)Ui.Call(f, "GetSteuerung", ADDR));
            Assert.True((bool)Ui.Call(f, "startFlash", ADDR));
            Assert.Equal(image, Enumerable.Range(0, 8).SelectMany(i => standIn.CpuBlocks[(uint)i]).ToArray());
            Assert.Contains("Flash CPU Sektor 1 OK", Memo());

            Ui.Click(f, "btnVglMemo", "btnVglMemo_Click");
            Assert.Contains("Die Firmwaredatei zum Flashspeicher kopiert", Memo());
            Ui.Click(f, "btnVglSDCard", "btnVglSDCard_Click");
            Assert.Contains("Die Firmwaredatei zur SD-Karte kopiert", Memo());
            Ui.Get<NumericUpDown>(f, "udBlockNo").Value = 5;
            // Block 5 of the loaded firmware is compared with the controller's copy, and the memo
            // gets a line reading gleich.
            Ui.Click(f, "btnReadBlock", "btnReadBlock_Click");
            Assert.Contains("gleich", f.memo.Lines);

            // Changing a single byte of block 5 is enough: the block compare, the memory compare
            // (reported as sector 1 block 1) and the SD-card compare (block 5) all report a
            // difference.
            f.firmware.binList[5].Content[9] ^= 0xFF;
            Ui.Click(f, "btnReadBlock", "btnReadBlock_Click");
            Assert.Contains("ungleich", f.memo.Lines);
            Ui.Click(f, "btnVglMemo", "btnVglMemo_Click");
            Assert.Contains("Read Sektor 1 Block 1 ungleich", Memo());
            Assert.Contains("Die Firmware wurde nicht in den Flashspeicher kopiert", Memo());
            Ui.Click(f, "btnVglSDCard", "btnVglSDCard_Click");
            Assert.Contains("Block 5 ungleich", Memo());
            Assert.Contains("Die Firmware wurde nicht auf die SD-Karte kopiert.", Memo());
        }

        [Fact]
        public void FlashLeerWritesZerosToTheFirstBlock()
        {
            uint checksum;
            LoadFirmware(Images.Cpu(out checksum), false);
            Connect(10001);
            // Flashing empty writes 128 zero bytes to block 0 and writes no block 1.
            Assert.True((bool)Ui.Call(f, "startFlash0", ADDR));
            Assert.Equal(new byte[128], standIn.CpuBlocks[0]);
            Assert.False(standIn.CpuBlocks.ContainsKey(1));
        }

        [Fact]
        public void FlashDoorBoardThenReadItsHeader()
        {
            ushort crc;
            LoadFirmware(Images.Board(out crc), true);
            // Board index 1 is chosen, and the header read below reports it as Platine 1.
            Ui.Get<ComboBox>(f, "cbPlatine").SelectedIndex = 1;
            Connect(10001);
            Assert.True((bool)Ui.Call(f, "startFlash", ADDR));
            Assert.Contains("Flashen erfolgreich  stop = 0", Memo());
            Ui.Click(f, "btnReadHeader", "btnReadHeader_Click");
            // Version 06.12 comes from the image's ">>Version:0612<<" marker, and both CRCs match
            // Images.Board's XOR of 16-bit words, for the current and for the flashed firmware.
            Assert.Contains(string.Format("Platine 1:\r\naktuelle  Firmware: Version 06.12   CRC {0:X04}\r\ngeflashte Firmware: Version 06.12   CRC {0:X04}", crc), Memo());
        }

        [Fact]
        public void VersionListsCpuAndBoardsAndReadHeaderShowsTheCpuImage()
        {
            uint checksum;
            LoadFirmware(Images.Cpu(out checksum), false);
            Connect(10001);
            Ui.Click(f, "btnVersion", "btnVersion_Click");
            Assert.Contains("CPU  01.23: CPU V3 Stand-in", Memo());
            Assert.Contains("Platine 1: Typ D (Tür RS485Leser direkt) Version 01.05", Memo());
            Assert.Contains("Platine 2: Typ W (Tür Wiegand) Version 01.05", Memo());

            Ui.Call(f, "startFlash", ADDR);
            Ui.Click(f, "btnReadHeader", "btnReadHeader_Click");
            // The header shows the image's fields: base 0x400 from offset 4, length 1024 from 436,
            // the checksum from 440 and the version text from 454.
            Assert.Contains(string.Format("BaseAddr: 0x00000400\r\nLänge:          1024\r\nCRC:      0x{0:X08}\r\nVersion:  [{1}]", checksum, Images.CPU_VERSION), Memo());
        }

        [Fact]
        public void VersionInZk3000Layout()
        {
            StandIn zk3000 = new StandIn(IPAddress.Parse(STANDIN_IP), 10002, true);
            zk3000.Start();
            try
            {
                f.cbZK3000.Checked = true;
                Connect(10002);
                Ui.Click(f, "btnVersion", "btnVersion_Click");
                Assert.Contains("CPU  01.23: CPU V3 Stand-in", Memo());
                // In this layout the boards are numbered 3 and 4, where the default layout gives 1
                // and 2.
                Assert.Contains("Platine 3: Typ R (Relaisplatine) Version 01.05", Memo());
                Assert.Contains("Platine 4: Typ W (Tür Wiegand) Version 01.05", Memo());
            }
            finally
            {
                f.cbZK3000.Checked = false;
                zk3000.Stop();
            }
        }

        [Fact]
        public void NetworkSettingsSentAreReadBack()
        {
            Connect(10001);
            Ui.Click(f, "btnReadConfig", "btnReadConfig_Click");
            Assert.Equal(STANDIN_IP, f.erIPAddr.Text);
            Assert.Equal(STANDIN_IP, f.erAktIp.Text);
            // 0 means accepted; the values read back below show the order of the arguments: DHCP
            // 1, address, gateway, mask, port.
            Assert.Equal(0, Tsg().SendNetworkConfig(ADDR, 1, IPAddress.Parse("127.0.0.9"), IPAddress.Parse("127.0.0.254"),
                IPAddress.Parse("255.255.0.0"), 10005));
            Ui.Click(f, "btnReadConfig", "btnReadConfig_Click");
            // The DHCP value 1 sent above is shown as Ja.
            Assert.Equal("Ja", f.cbrDHCP.Text);
            Assert.Equal("127.0.0.9", f.erIPAddr.Text);
            Assert.Equal("255.255.0.0", f.erNetMask.Text);
            Assert.Equal("127.0.0.254", f.erGateway.Text);
            Assert.Equal("10005", f.erTcpPort.Text);
            // Copying puts the values read back into the editable fields; DHCP on becomes index 1.
            Ui.Click(f, "btnCopyConfig", "btnCopyConfig_Click");
            Assert.Equal("127.0.0.9", f.eIPAddr.Text);
            Assert.Equal(1, f.cbDHCP.SelectedIndex);

            // an answer shorter than the 21-byte layout is rejected
            standIn.NetConfig = standIn.NetConfig.Take(10).ToArray();
            Assert.Null(Tsg().ReadNetworkConfig(ADDR));
        }

        [Fact]
        public void ReaderConfigurationSentIsAskedBackEqual()
        {
            string file = ReaderFile.Write(ReaderFile.Valid());
            // Loading through the form writes the configuration text into the memo, which the next
            // lines check against the file loaded directly.
            Ui.Call(f, "LoadReaderConfigFile", file);
            int err = 0;
            ConfigData data = ConfFileConverter.loadFromFile(file, ref err);
            Assert.Contains(data.ToString(), Memo());
            Connect(10001);
            Assert.Equal(0, Tsg().SendReaderConfigData(ADDR, data));
            ConfigData back;
            Assert.Equal(0, Tsg().AskReaderConfigData(ADDR, out back));
            // The two configurations are compared as the byte arrays sent to the reader, not as
            // objects.
            Assert.Equal(data.toByteArrayForReader(0), back.toByteArrayForReader(0));
            Ui.Click(f, "btnAskReaderConfig", "btnAskReaderConfig_Click");
            // The button appends the configuration text as the memo's last line.
            Assert.EndsWith(data.ToString() + "\r\n", Memo());
        }
    }
}
