using System.IO;
using System.Linq;
using System.Text;
using ZK2000_Armflash.Network;
using ZK2000_Armflash.TCP;
using ZK2000_Armflash.Tools;
using Xunit;

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// The codecs the jobs rest on: host-protocol frames, Blowfish, the configuration telegram,
    /// the property file.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Every byte of every read goes through one framer and one PROTOKOLL, so a frame split
        /// across reads has to be joined by the framer's own state; the received rData and rLen are
        /// then parsed into a REC.
        /// </summary>
        static HostProtocol.REC Frame(params byte[][] reads)
        {
            HostProtocol framer = new HostProtocol();
            PROTOKOLL dq = new PROTOKOLL(0);
            int r = 0;
            foreach (byte[] read in reads)
            {
                foreach (byte b in read)
                {
                    r = framer.byteHandler(b, ref dq, 1000);
                }
            }
            // r is overwritten for each byte, so only the status after the last byte is checked,
            // and it must say the frame is complete.
            Assert.Equal(Komm.DS_READY, r);
            return HostProtocol.REC.getInstance(dq.rData, dq.rLen);
        }

        [Fact]
        public void HostProtocolFrames()
        {
            // CRC-16/ARC, low byte first
            Assert.Equal(0xBB3D, HostProtocol.makeCrc(Encoding.ASCII.GetBytes("123456789"), 0, 9));
            // The expected bytes show the layout STX, length, address, 0, command, data: the
            // length byte counts itself through the last data byte, so 6 = length, address, zero,
            // command and two data bytes, with the CRC after them.
            byte[] cmd = HostProtocol.genCmd(5, HostProtocol.CMD_GETIP, new byte[] { 0xAA, 0xBB }, 2);
            Assert.Equal(new byte[] { HostProtocol.STX, 6, 5, 0, HostProtocol.CMD_GETIP, 0xAA, 0xBB }, cmd.Take(7));
            // The CRC runs from index 1 over Length-3 bytes, which skips STX and the two CRC
            // bytes; for this 9-byte frame that is indices 1 to 6.
            ushort crc = HostProtocol.makeCrc(cmd, 1, cmd.Length - 3);
            Assert.Equal(new[] { (byte)crc, (byte)(crc >> 8) }, cmd.Skip(7));
            // genRec takes the command first, yet bytes 2 to 4 of its output must match genCmd's
            // address, zero and command; everything after them is taken from the command itself.
            Assert.Equal(cmd.Skip(2), HostProtocol.REC.genRec(HostProtocol.CMD_GETIP, 5, 0, new byte[] { 0xAA, 0xBB }, 2).Skip(2).Take(3).Concat(cmd.Skip(5)));
            // Two data bytes are asked for from a one-byte array, and genCmd answers null.
            Assert.Null(HostProtocol.genCmd(5, HostProtocol.CMD_GETIP, new byte[1], 2));

            // a frame split across reads is assembled; its data is parsed
            byte[] answer = HostProtocol.REC.genRec(HostProtocol.CMD_ANSWER, 0, 1, new byte[] { 7, 8, 9 }, 3);
            // The answer is cut after its fourth byte and fed as two reads.
            HostProtocol.REC rec = Frame(answer.Take(4).ToArray(), answer.Skip(4).ToArray());
            Assert.Equal(HostProtocol.CMD_ANSWER, rec.Cmd);
            // Data can be longer than the payload, so only the first DataLen bytes are compared.
            Assert.Equal(new byte[] { 7, 8, 9 }, rec.Data.Take(rec.DataLen));

            // the 3-byte poll and the 4-byte short answer with its status at POS_ABS
            Assert.True(Frame(new byte[] { HostProtocol.STX, 2, HostProtocol.ADR_PC }).IsPollPC());
            // The short answer STX, 3, address 1, status 0 parses as CMD_ANSWER with the status as
            // its single data byte.
            rec = Frame(new byte[] { HostProtocol.STX, 3, 1, 0 });
            Assert.Equal(HostProtocol.CMD_ANSWER, rec.Cmd);
            Assert.Equal(1, rec.DataLen);
            Assert.Equal(0, rec.Data[0]);

            // a length running past the bytes received is rejected
            Assert.Null(HostProtocol.REC.getInstance(answer, answer.Length - 3));

            // a ZK3000 board-version answer too short for its board behind the offset is left out
            string board;
            Assert.Equal(0, new HostHandler(null).PlatinenVersion3String(1, new byte[12], 1, out board));
            Assert.Null(board);
        }

        [Fact]
        public void BlowfishRoundTrip()
        {
            // The key is seven bytes long; the encrypt and decrypt calls below use this same
            // static context, so it has to be set up first.
            Blowfish.Blowfish_Init(Blowfish.BlowfishCtxMac, Encoding.Default.GetBytes("TESTKEY"), 7);
            // 72 bytes are nine whole 8-byte Blowfish blocks.
            byte[] plain = Enumerable.Range(0, 72).Select(i => (byte)(i * 5)).ToArray();
            // The data is encrypted in place, so a copy keeps the plain bytes for comparison.
            byte[] data = (byte[])plain.Clone();
            Blowfish.BlowfishEncryptBin(Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
            Assert.NotEqual(plain, data);
            Blowfish.BlowfishDecryptBin(Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
            Assert.Equal(plain, data);
        }

        [Fact]
        public void ConfigTelegramSerializesAndReadsBack()
        {
            byte[] request = MacConfigTele.GetConfigRequestData();
            Assert.Equal(72, request.Length);
            MacConfigTele tele = MacConfigTele.GetInstance(request);
            Assert.Equal(0x20, tele.teleTyp);

            tele.flags = 1;
            tele.ipAddr = new byte[] { 127, 0, 0, 2 };
            tele.iPort = 10001;
            tele.SetName("Tor Nord");
            tele.SetSeialNo("123456789012345");
            tele.SetMacAddr("001A2B3C4D5E");
            MacConfigTele back = MacConfigTele.GetInstance(tele.Serialize());
            // ToString gives the name, two spaces, then the dotted IP address.
            Assert.Equal("Tor Nord  127.0.0.2", back.ToString());
            Assert.Equal(1, back.flags);
            Assert.Equal(10001, back.iPort);
            // A 15-digit serial was set, but only 12 bytes come back, because serNo holds 12.
            Assert.Equal("123456789012", Encoding.Default.GetString(back.serNo));
            // The 12-character hex text is read back as six MAC bytes.
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, back.macAddr);

            // A telegram one byte short of 72 is refused.
            Assert.Null(MacConfigTele.GetInstance(request.Take(71).ToArray()));
            // Flipping a single bit at index 6 is enough for GetInstance to return null.
            request[6] ^= 1;
            Assert.Null(MacConfigTele.GetInstance(request));

            // a telegram read from behind the start of a receive buffer keeps all its data
            byte[] poll = MacTele.Serialize(MacTele.GetInstance(MacTele.TELE_ART_POLL, new byte[] { 1, 2, 3 }, 3));
            // The telegram sits five bytes into the buffer and is read from offset 5.
            MacTele back2 = MacTele.Deserialize(new byte[5].Concat(poll).ToArray(), 5, poll.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, back2.Data.Take(back2.DataLen));
            Assert.Equal(3, back2.DataLen);
        }

        [Fact]
        public void PropertyFileSavesEveryWriteAndReadsEncryptedValuesBack()
        {
            // Deleting the file first means every value read below comes from this test.
            string file = Path.Combine(Path.GetTempPath(), "props.ini");
            File.Delete(file);
            Props p = new Props(file);
            p.writeDouble("Faktor", 1.5);
            p.writeValue("Anzahl", 7);
            // A second instance on the same file sees both writes without any explicit save.
            Props q = new Props(file);
            Assert.Equal(1.5, q.readDouble("Faktor", 0));
            Assert.Equal(7, q.readInt("Anzahl", 0));
            // The key lookup ignores case: FAKTOR finds Faktor.
            Assert.True(q.containsKey("FAKTOR"));

            // one key array serves several values in a row
            byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // Using the same array for both writes and both reads checks that encrypting leaves
            // the key usable for later calls.
            p.writeEncryptedString("Tor1", "Tor Nord", key);
            p.writeEncryptedString("Tor2", "Tor Sued", key);
            Assert.Equal("Tor Nord", p.readEncryptedString("Tor1", null, key));
            Assert.Equal("Tor Sued", p.readEncryptedString("Tor2", null, key));
            Assert.Equal("Tor Ost", Props.decryptString(Props.encryptString("Tor Ost", key), key));
            // a stored value cut short decrypts to nothing, so the default is read
            p.writeString("Tor1", p.readString("Tor1").Substring(0, 34));
            Assert.Equal("leer", p.readEncryptedString("Tor1", "leer", key));
        }
    }
}
