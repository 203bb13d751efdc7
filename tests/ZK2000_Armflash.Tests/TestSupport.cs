using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ControllerStandIn;
using ZK2000_Armflash.Tools;
using Xunit;

// The tests share ports, armflash.ini and the console: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// Reaches the form's controls, handlers and private steps by reflection.
    /// </summary>
    static class Ui
    {
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, ALL).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, ALL).Invoke(o, args);
        }

        /// <summary>
        /// Runs a click handler with the control of that name as sender.
        /// </summary>
        public static void Click(Mainform f, string control, string handler)
        {
            Call(f, handler, Get<object>(f, control), EventArgs.Empty);
        }

        public static string Text(Mainform f, string control)
        {
            return Get<Control>(f, control).Text;
        }

        public static void SetText(Mainform f, string control, string text)
        {
            Get<Control>(f, control).Text = text;
        }

        public static void Pump(int ms)
        {
            int start = Environment.TickCount;
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (Environment.TickCount - start < ms);
        }

        /// <summary>
        /// Loads an image through the form, the way choosing it in the file dialog does; returns
        /// the file's path.
        /// </summary>
        public static string LoadFirmware(Mainform f, byte[] image, bool board)
        {
            string path = Path.Combine(Path.GetTempPath(), board ? "board.bin" : "cpu.bin");
            File.WriteAllBytes(path, image);
            Get<CheckBox>(f, "cbTunnel").Checked = board;
            Get<OpenFileDialog>(f, "open1").FileName = path;
            Call(f, "LoadFirmwareFile", path);
            Assert.NotNull(f.firmware);
            return path;
        }

        public static Mainform Open()
        {
            Mainform f = new Mainform();
            f.Show();
            Pump(50);
            return f;
        }
    }

    /// <summary>
    /// A shown Mainform beside a fresh controller stand-in on 127.0.0.2:10001.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        internal const string STANDIN_IP = "127.0.0.2";
        internal readonly StandIn standIn;
        internal readonly Mainform f;

        protected FormTest()
        {
            standIn = new StandIn(IPAddress.Parse(STANDIN_IP), 10001, false);
            standIn.Start();
            f = Ui.Open();
            f.WaitSteuerungTimeout = 100;
            f.udTCPPort.Value = 10001;
        }

        public void Dispose()
        {
            f.Close();
            standIn.Stop();
        }

        internal void Connect(int port)
        {
            Ui.SetText(f, "cbIpTsg8", STANDIN_IP);
            f.udTCPPort.Value = port;
            Ui.Click(f, "btnStart", "btnStart_Click");
            Assert.Equal("Verbunden", f.status3.Text);
        }

        internal string Memo()
        {
            return f.memo.Text;
        }

        internal void LoadFirmware(byte[] image, bool board)
        {
            Ui.LoadFirmware(f, image, board);
        }
    }

    static class Images
    {
        public const string CPU_VERSION = "CPU V3 Testfirmware 01";

        /// <summary>
        /// A 1 KiB CPU image: start 0x400 at 4, size at 436, checksum at 440 chosen so that all
        /// 32-bit words XOR to 0, version text at 444, program version at 454.
        /// </summary>
        public static byte[] Cpu(out uint checksum)
        {
            byte[] img = new byte[1024];
            for (int i = 0; i < img.Length; i++)
            {
                img[i] = (byte)(i * 7 + 3);
            }
            Cnv.int2Byte(0x400, img, 4);
            Cnv.int2Byte(1024, img, 436);
            Cnv.int2Byte(0, img, 440);
            Encoding.ASCII.GetBytes("TESTFW0001").CopyTo(img, 444);
            Encoding.ASCII.GetBytes(CPU_VERSION).CopyTo(img, 454);
            checksum = 0;
            for (int i = 0; i < img.Length; i += 4)
            {
                checksum ^= Cnv.byte2Int(img, i);
            }
            Cnv.int2Byte(checksum, img, 440);
            return img;
        }

        /// <summary>
        /// A 200-byte door-board image carrying ">>Version:0612<<"; crc is the XOR of its 16-bit
        /// little-endian words.
        /// </summary>
        public static byte[] Board(out ushort crc)
        {
            byte[] img = new byte[200];
            for (int i = 0; i < img.Length; i++)
            {
                img[i] = (byte)(i * 13 + 1);
            }
            Encoding.ASCII.GetBytes(">>Version:0612<<").CopyTo(img, 20);
            crc = 0;
            for (int i = 0; i < img.Length; i += 2)
            {
                crc ^= Cnv.byte2Short(img, i);
            }
            return img;
        }
    }
}
