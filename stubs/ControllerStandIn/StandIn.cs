// Stand-in for the controller device, which these machines lack. It speaks the program's own
// codecs (host protocol over TCP, MacTele and Blowfish-encrypted MacConfigTele over UDP) and keeps
// what the program writes to it in plain state, so that reading it back gives the same values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZK2000_Armflash;
using ZK2000_Armflash.FirmwareHandling;
using ZK2000_Armflash.MReaderConfig;
using ZK2000_Armflash.Network;
using ZK2000_Armflash.TCP;
using ZK2000_Armflash.Tools;
using REC = ZK2000_Armflash.TCP.HostProtocol.REC;

namespace ControllerStandIn
{
    class StandIn
    {
        const int CPU_BLOCKSIZE = 128;

        readonly IPAddress ip;
        readonly int port;
        readonly bool zk3000;

        // identity
        public byte FwMajor = 1, FwMinor = 23;
        public string FwText = "CPU V3 Stand-in";
        public readonly byte[] BoardTypes = { (byte)'D', (byte)'M', (byte)'R', (byte)'W' };

        // what the program writes
        public readonly MacConfigTele Config = MacConfigTele.GetInstance(MacConfigTele.GetConfigRequestData());
        public readonly Dictionary<uint, byte[]> CpuBlocks = new Dictionary<uint, byte[]>();
        public readonly Dictionary<uint, byte[]> UdpBlocks = new Dictionary<uint, byte[]>();
        public readonly ushort[] BoardCrc = new ushort[4], BoardVersion = { 0x0105, 0x0105, 0x0105, 0x0105 };
        public readonly ushort[] LoadedCrc = new ushort[4], LoadedVersion = new ushort[4];
        public byte[] NetConfig;
        public byte[] ReaderConfig = new ConfigData().toByteArrayForReader(0);

        TcpListener listener;
        UdpClient udpIn, udpOut;
        volatile bool stop;

        public StandIn(IPAddress ip, int port, bool zk3000)
        {
            this.ip = ip;
            this.port = port;
            this.zk3000 = zk3000;
            Config.SetName("Controller");
            Config.SetSeialNo("000000004711");
            Config.SetMacAddr("001A2B3C4D5E");
            Config.ipAddr = ip.GetAddressBytes();
            Config.subnetMask = new byte[] { 255, 0, 0, 0 };
            Config.gatewayAddr = new byte[] { 127, 0, 0, 1 };
            Config.iPort = (ushort)port;
            NetConfig = new byte[] { 0 }.Concat(Config.ipAddr).Concat(Config.subnetMask).Concat(Config.gatewayAddr)
                .Concat(Cnv.short2Byte((ushort)port)).ToArray();
            Blowfish.Blowfish_Init(Blowfish.BlowfishCtxMac, Encoding.Default.GetBytes("TESTKEY"), 7);
        }

        public static void Main(string[] args)
        {
            IPAddress ip = IPAddress.Parse("127.0.0.2");
            int port = 10001;
            bool zk3000 = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ip") ip = IPAddress.Parse(args[++i]);
                else if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--zk3000") zk3000 = true;
            }
            new StandIn(ip, port, zk3000).Start();
            Console.WriteLine("Controller stand-in on {0}:{1}{2}", ip, port, zk3000 ? " (ZK3000)" : "");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener = new TcpListener(ip, port);
            listener.Start();
            udpIn = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            udpOut = new UdpClient(new IPEndPoint(ip, 0));
            new Thread(TcpLoop) { IsBackground = true }.Start();
            new Thread(UdpLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stop = true;
            listener.Stop();
            udpIn.Close();
            udpOut.Close();
        }

        // ---------------------------------------------------------------- TCP host protocol
        void TcpLoop()
        {
            while (!stop)
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        Serve(client.GetStream());
                    }
                }
                catch (Exception e)
                {
                    if (!stop) Console.WriteLine("Stand-in TCP: {0}", e.Message);
                }
            }
        }

        void Serve(NetworkStream stream)
        {
            HostProtocol framer = new HostProtocol();
            PROTOKOLL dq = new PROTOKOLL(0);
            byte[] buf = new byte[256];
            int n;
            while ((n = stream.Read(buf, 0, buf.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (framer.byteHandler(buf[i], ref dq, Environment.TickCount) != Komm.DS_READY)
                        continue;
                    REC rec = REC.getInstance(dq.rData, dq.rLen);
                    byte[] answer = rec == null ? null : Answer(rec);
                    if (answer != null)
                        stream.Write(answer, 0, answer.Length);
                }
            }
        }

        static byte[] Rec(byte cmd, byte adr, params byte[][] parts)
        {
            byte[] data = parts.SelectMany(p => p).ToArray();
            return REC.genRec(cmd, HostProtocol.ADR_PC, adr, data, data.Length);
        }

        public byte[] Answer(REC rec)
        {
            byte adr = rec.Adr;
            byte[] d = rec.Data.Take(rec.DataLen).ToArray();
            byte[] ok = { 0 };
            switch (rec.Cmd)
            {
            case HostProtocol.CMD_GETSTEUER:
            case HostProtocol.CMD_RELEASESTEUER:
                return new byte[] { HostProtocol.STX, 3, adr, 0 };
            case HostProtocol.CMD_GETVERSION:
                return Rec(HostProtocol.CMD_ANSWER, adr, new byte[] { FwMajor, FwMinor }, Encoding.Default.GetBytes(FwText), new byte[] { 0 });
            case HostProtocol.CMD_VERIFY:
                return Rec(HostProtocol.CMD_ANSWER, adr, zk3000 ? Boards3000() : Boards2000());
            case HostProtocol.CMD_PROG_DATA:
                if (d[0] == 0)
                    CpuBlocks[Cnv.byte2Int(d, 1)] = d.Skip(5).ToArray();
                return Rec(HostProtocol.CMD_ANSWER, adr, ok);
            case HostProtocol.CMD_MEMO_READ:
                return Rec(HostProtocol.CMD_ANSWER, adr, CpuBlock(Cnv.byte2Int(d, 1)));
            case HostProtocol.CMD_PROG_READ:
                return Rec(HostProtocol.CMD_PROG_READ, adr, d.Skip(1).Take(4).ToArray(), CpuBlock(Cnv.byte2Int(d, 1)));
            case HostProtocol.CMD_PROG_HEADER:
                return Rec(HostProtocol.CMD_ANSWER, adr, CpuHeader());
            case HostProtocol.CMD_PROG_PLATINE:
                if (Cnv.byte2Short(d, 1) == 0)
                {   // first block: address 0, then the 16-byte board header
                    LoadedCrc[d[0] % 4] = Cnv.byte2Short(d, 5 + 6);
                    LoadedVersion[d[0] % 4] = Cnv.byte2Short(d, 5 + 8);
                }
                return Rec(HostProtocol.CMD_ANSWER, adr, ok, d.Skip(1).Take(2).ToArray());
            case HostProtocol.CMD_PROG_END:
                BoardCrc[d[0] % 4] = LoadedCrc[d[0] % 4];
                BoardVersion[d[0] % 4] = LoadedVersion[d[0] % 4];
                return Rec(HostProtocol.CMD_ANSWER, adr, new byte[] { 0x01 });
            case HostProtocol.CMD_GETPARMS:
                if (d[0] == HostProtocol.UCMD_MREADERCONFIG)
                    return Rec(HostProtocol.CMD_ANSWER, adr, new byte[] { HostProtocol.UCMD_MREADERCONFIG, 0 }, ReaderConfig);
                return Rec(HostProtocol.CMD_ANSWER, adr, new byte[] { d[0], d[1], 0 }, Cnv.short2Byte(BoardCrc[d[1] % 4]),
                    Cnv.short2Byte(BoardVersion[d[1] % 4]), Cnv.short2Byte(LoadedCrc[d[1] % 4]), Cnv.short2Byte(LoadedVersion[d[1] % 4]));
            case HostProtocol.CMD_SETPARMS:
                ReaderConfig = d.Skip(2).ToArray();
                return Rec(HostProtocol.CMD_ANSWER, adr, ok);
            case HostProtocol.CMD_GETIP:
                return Rec(HostProtocol.CMD_ANSWER, adr, NetConfig, new byte[2], ip.GetAddressBytes());
            case HostProtocol.CMD_SETIP:
                NetConfig = d;
                return Rec(HostProtocol.CMD_ANSWER, adr, ok);
            }
            Console.WriteLine("Stand-in: unbekanntes Kommando 0x{0:X02}", rec.Cmd);
            return null;
        }

        byte[] CpuBlock(uint blockNo)
        {
            byte[] block;
            return CpuBlocks.TryGetValue(blockNo, out block) ? block : new byte[CPU_BLOCKSIZE];
        }

        /// <summary>
        /// Base address, length, checksum (4 bytes each), then the version text, read from the
        /// kept CPU image with the program's FirmwareHeader.
        /// </summary>
        byte[] CpuHeader()
        {
            byte[] image = new byte[Math.Max(1024, CpuBlocks.Count * CPU_BLOCKSIZE)];
            foreach (KeyValuePair<uint, byte[]> b in CpuBlocks)
            {
                if (b.Key * CPU_BLOCKSIZE + b.Value.Length <= image.Length)
                    Array.Copy(b.Value, 0, image, b.Key * CPU_BLOCKSIZE, b.Value.Length);
            }
            FirmwareHeader h = FirmwareHeader.getInstance(image, 0, false);
            return Cnv.int2Byte(h.ProgStart).Concat(Cnv.int2Byte(h.ProgSize)).Concat(Cnv.int2Byte(h.Checksum))
                .Concat(h.ProgVersion).ToArray();
        }

        /// <summary>
        /// ZK2000 layout: the type of board i at 8*i+2, its version at 32+2*i+1 (high byte first).
        /// </summary>
        byte[] Boards2000()
        {
            byte[] data = new byte[41];
            for (int i = 0; i < 4; i++)
            {
                data[8 * i + 2] = BoardTypes[i];
                data[32 + 2 * i + 1] = (byte)(BoardVersion[i] >> 8);
                data[32 + 2 * i + 2] = (byte)BoardVersion[i];
            }
            return data;
        }

        /// <summary>
        /// ZK3000 layout: six bytes per board after the first byte, version at +1 and +2, type at +5.
        /// </summary>
        byte[] Boards3000()
        {
            byte[] data = new byte[1 + 6 * 4];
            for (int i = 0; i < 4; i++)
            {
                data[6 * i + 2] = (byte)(BoardVersion[i] >> 8);
                data[6 * i + 3] = (byte)BoardVersion[i];
                data[6 * i + 6] = BoardTypes[i];
            }
            return data;
        }

        // ---------------------------------------------------------------- UDP
        void UdpLoop()
        {
            while (!stop)
            {
                try
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udpIn.Receive(ref sender);
                    byte[] answer = AnswerUdp(data);
                    if (answer != null)
                        udpOut.Send(answer, answer.Length, sender);
                }
                catch (Exception e)
                {
                    if (!stop) Console.WriteLine("Stand-in UDP: {0}", e.Message);
                }
            }
        }

        public byte[] AnswerUdp(byte[] data)
        {
            MacTele tele = data.Length >= 2 && Cnv.byte2Short(data, 0) == MacTele.ORIGIN_MAC ? MacTele.Deserialize(data, 0, data.Length) : null;
            if (tele != null)
            {
                MacTele answer = null;
                if (tele.TeleArt == MacTele.TELE_ART_POLL)
                {
                    answer = MacTele.GetInstance(MacTele.TELE_ART_POLL, Cnv.short2Byte((ushort)(FwMajor * 100 + FwMinor)), 2);
                }
                else if (tele.TeleArt == MacTele.TELE_ART_BANK0_FW)
                {
                    uint block = Cnv.byte2Int(tele.Data, 0);
                    if ((block & 0x8000) == 0)
                        UdpBlocks[block] = tele.Data.Skip(4).Take(Math.Min(512, tele.DataLen - 4)).ToArray();
                    answer = MacTele.GetInstance(MacTele.TELE_ART_BANK0_FW, Cnv.int2Byte(block), 4);
                    answer.TeleAction |= MacTele.TELE_ACTION_SUCCESS;
                }
                return answer == null ? null : MacTele.Serialize(answer);
            }

            Blowfish.BlowfishDecryptBin(Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
            MacConfigTele req = MacConfigTele.GetInstance(data);
            if (req == null)
                return null;
            if (req.teleTyp == MacConfigTele.TYP_SET_CONFIG && req.macAddr.SequenceEqual(Config.macAddr))
            {
                Config.flags = req.flags;
                Config.ipAddr = req.ipAddr;
                Config.subnetMask = req.subnetMask;
                Config.gatewayAddr = req.gatewayAddr;
                Config.iPort = req.iPort;
                Config.name = req.name;
            }
            else if (req.teleTyp != MacConfigTele.TYP_GET_CONFIG)
            {
                return null;
            }
            Config.teleTyp = req.teleTyp;
            byte[] conf = Config.Serialize();
            Blowfish.BlowfishEncryptBin(Blowfish.BlowfishCtxMac, conf, (ushort)conf.Length);
            return conf;
        }
    }
}
