using System.Net;
using System.Windows.Forms;
using ZK2000_Armflash.Network;
using Xunit;

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// Discovery, poll, configuration sending and firmware flashing over UDP against the stand-in.
    /// </summary>
    public class UdpTests : FormTest
    {
        ListBox List()
        {
            return Ui.Get<ListBox>(f, "lbTSG");
        }

        void Discover()
        {
            Ui.Click(f, "btnUdpGetConf", "btnUdpGetConf_Click");
        }

        void ChooseFirst()
        {
            List().SelectedIndex = 0;
            Ui.Call(f, "lbTSG_MouseClick", null, null);
        }

        /// <summary>
        /// Konfiguration senden after the confirmation, as btnUdpSendConfig_Click does it.
        /// </summary>
        void SendConfig()
        {
            UdpEndpunkt udp = new UdpEndpunkt(f.addresses[0], 9999);
            udp.Open();
            Ui.Call(f, "UdpSendConfig", udp, new IPEndPoint(IPAddress.Broadcast, 10001));
            udp.Close();
        }

        [Fact]
        public void DiscoveryListsTheController()
        {
            Discover();
            Assert.Single(List().Items);
            // An entry is the name, two spaces, then the IP address.
            Assert.Equal("Controller  127.0.0.2", List().Items[0].ToString());
        }

        [Fact]
        public void ClickShowsConfigurationAndFirmwareVersion()
        {
            Discover();
            ChooseFirst();
            Assert.Equal("Controller", Ui.Text(f, "eUdpName"));
            Assert.Equal("127.0.0.2", Ui.Text(f, "eUdpIpAddr"));
            Assert.Equal("255.0.0.0", Ui.Text(f, "eUdpNetmask"));
            Assert.Equal("127.0.0.1", Ui.Text(f, "eUdpGateway"));
            Assert.Equal("10001", Ui.Text(f, "eUdpPort"));
            Assert.Equal("Nein", Ui.Text(f, "cbUdpDHCP"));
            // Only the start of the serial is checked, since the field may hold more characters.
            Assert.StartsWith("000000004711", Ui.Text(f, "eUdpSnr"));
            Assert.Equal("001A2B3C4D5E", Ui.Text(f, "eUdpMacAdd"));
            Assert.Equal("01.23", Ui.Text(f, "eFwVersion"));
        }

        [Fact]
        public void SentNameIsListedByTheNextDiscovery()
        {
            Discover();
            ChooseFirst();
            Ui.SetText(f, "eUdpName", "Tor Nord");
            SendConfig();
            Discover();
            Assert.Equal("Tor Nord  127.0.0.2", List().Items[0].ToString());
        }

        [Fact]
        public void DhcpDisablesTheAddressFieldsAndSendsTheDefaults()
        {
            Discover();
            ChooseFirst();
            ComboBox dhcp = Ui.Get<ComboBox>(f, "cbUdpDHCP");
            // Index 1 turns DHCP on, which disables the address fields.
            dhcp.SelectedIndex = 1;
            Assert.False(Ui.Get<Control>(f, "eUdpIpAddr").Enabled);
            foreach (string field in new[] { "eUdpIpAddr", "eUdpGateway", "eUdpNetmask" })
            {
                Ui.SetText(f, field, "");
            }
            SendConfig();
            // With DHCP chosen, bit 0 of the sent flags is set.
            Assert.Equal(1, standIn.Config.flags & 1);
            Assert.Equal("192.168.100.200", MacConfigTele.GetIpString(standIn.Config.ipAddr));
            Assert.Equal("255.255.255.0", MacConfigTele.GetIpString(standIn.Config.subnetMask));
            Assert.Equal("0.0.0.0", MacConfigTele.GetIpString(standIn.Config.gatewayAddr));
            dhcp.SelectedIndex = 0;
            Assert.True(Ui.Get<Control>(f, "eUdpIpAddr").Enabled);
        }

        [Fact]
        public void FlashUdpSendsBlocksAndShowsTheAnswers()
        {
            uint checksum;
            LoadFirmware(Images.Cpu(out checksum), false);
            // No discovery runs, so the target address and port are typed in directly.
            Ui.SetText(f, "eUdpIpAddr", STANDIN_IP);
            Ui.SetText(f, "eUdpPort", "10001");
            Ui.Call(f, "flashUdp");
            // 1024 bytes plus one empty sector: three 512-byte blocks, then the end telegram
            Assert.Contains("Block 0 OK", Memo());
            Assert.Contains("Block 2 OK", Memo());
            // The end telegram carries block number 3 with bit 0x8000 set, which is 32771.
            Assert.Contains("Block " + (3 | 0x8000) + " OK", Memo());
            Assert.Equal(f.firmware.FirmwareBuffer.Length, standIn.UdpBlocks[0].Length * 3);
        }
    }
}
