/*
 * Drives whole Mainform windows: settings kept from one window to the next, the list of own
 * addresses, menu entries opening files through xdg-open, console redirection, the results box
 * with its log file, clearing by double click, and tooltips in the help box. Ui.Open shows each
 * window and pumps messages before it is used. The settings test depends on a window saving on
 * close and the next window loading those settings, so the order open, change, close, open
 * matters. The menu test puts a script named xdg-open first on PATH that records each argument it
 * gets, and restores PATH in finally.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZK2000_Armflash.Tests
{
    /// <summary>
    /// Settings, own addresses, menu, console and result boxes, tooltips.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void SettingsSavedOnCloseAreLoadedByTheNextWindow()
        {
            Mainform f = Ui.Open();
            f.udTCPPort.Value = 10123;
            f.udAddr.Value = 3;
            f.WaitSteuerungTimeout = 2500;
            f.cbIpTsg8.Items.Clear();
            f.cbIpTsg8.Items.Add("127.0.0.5");
            f.cbIpTsg8.Items.Add("127.0.0.6");
            // The close handler saves the settings, and the window g opened next reads them.
            Ui.Click(f, "btnClose", "btnClose_Click");

            Mainform g = Ui.Open();
            Assert.Equal(10123, g.udTCPPort.Value);
            Assert.Equal(3, g.udAddr.Value);
            Assert.Equal(2500u, g.WaitSteuerungTimeout);
            // The first saved address becomes the combo box text; the second stays in the list.
            Assert.Equal("127.0.0.5", g.cbIpTsg8.Text);
            Assert.Equal("127.0.0.6", g.cbIpTsg8.Items[1]);
            // a control timeout outside 100..10000 is loaded as 1000; an address taken out of
            // the list stays out
            g.WaitSteuerungTimeout = 50;
            g.cbIpTsg8.Items.RemoveAt(1);
            // A plain Close also saves, which is what window h checks.
            g.Close();
            Mainform h = Ui.Open();
            Assert.Equal(1000u, h.WaitSteuerungTimeout);
            Assert.Single(h.cbIpTsg8.Items);
            h.Close();
        }

        [Fact]
        public void OwnAddressesListTheLoopbackAddress()
        {
            Mainform f = Ui.Open();
            Ui.Click(f, "button1", "button1_Click");
            // Each address is listed with its address family.
            Assert.Contains("127.0.0.1 InterNetwork", f.memo.Text);
            f.Close();
        }

        [Fact]
        public void MenuOpensKommAndProtocolWithTheFileOpener()
        {
            string dir = Path.Combine(Path.GetTempPath(), "opener");
            string record = Path.Combine(dir, "opened.txt");
            Directory.CreateDirectory(dir);
            File.Delete(record);
            // The script appends its first argument to the record file, so each file opened adds
            // one line.
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + record + "\n");
            // The script only runs once it is executable.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The directory goes in front, so this script is found before any other xdg-open; the
            // colon is the Unix PATH separator.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            Mainform f = Ui.Open();
            try
            {
                Ui.Click(f, "kommunikationToolStripMenuItem", "kommunikationToolStripMenuItem_Click");
                Ui.Click(f, "logfileToolStripMenuItem", "logfileToolStripMenuItem_Click");
                int start = Environment.TickCount;
                // The opener runs as its own process, so the record fills later; the loop waits up
                // to 5000 ms for both lines and keeps pumping messages so the form stays
                // responsive.
                while (Environment.TickCount - start < 5000 && (!File.Exists(record) || File.ReadAllLines(record).Length < 2))
                {
                    Ui.Pump(50);
                }
                string opened = File.ReadAllText(record);
                Assert.Contains("komm.txt", opened);
                Assert.Contains(Ui.Get<Tools.Logfile>(f, "log").Name, opened);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                f.Close();
            }
        }

        [Fact]
        public void ConsoleTabResultBoxAndHelpBox()
        {
            Mainform f = Ui.Open();
            // The line is written from another thread; after Join, Pump(100) lets the form take in
            // the pending text before cons is read.
            System.Threading.Thread worker = new System.Threading.Thread(() => Console.WriteLine("vom Worker-Thread"));
            worker.Start();
            worker.Join();
            Ui.Pump(100);
            TextBox cons = Ui.Get<TextBox>(f, "cons");
            Assert.Contains("vom Worker-Thread", cons.Text);

            // the results go to the results box and to protocol.txt
            f.Resultat("Ergebnis {0}", 42);
            Assert.Contains("Ergebnis 42", f.memo.Text);
            Tools.Logfile log = Ui.Get<Tools.Logfile>(f, "log");
            // The log still holds its file open, so it is flushed first and then read with
            // FileShare.ReadWrite.
            log.flush();
            using (FileStream fs = new FileStream(log.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Assert.Contains("Ergebnis 42", new StreamReader(fs, System.Text.Encoding.Default).ReadToEnd());
            }
            // a log opened on an existing file goes on behind its lines
            string earlier = Path.Combine(Path.GetTempPath(), "earlier.txt");
            File.WriteAllText(earlier, "alt\r\n");
            // Opened on a file that already exists, the log keeps "alt" first and writes "neu"
            // after it.
            Tools.Logfile again = Tools.Logfile.getInstance(earlier);
            again.msg("neu");
            again.close();
            Assert.StartsWith("alt", File.ReadAllText(earlier));
            Assert.Contains("neu", File.ReadAllText(earlier));

            // Both handlers are run with a null sender and null arguments and still clear their
            // boxes.
            Ui.Call(f, "memo_MouseDoubleClick", null, null);
            Ui.Call(f, "cons_MouseDoubleClick", null, null);
            Assert.Equal("", f.memo.Text);
            Assert.Equal("", cons.Text);

            // moving the mouse over a button shows its tooltip in the help box
            Button b = Ui.Get<Button>(f, "btnUdpGetConf");
            // OnMouseMove is protected, so it is called by reflection to raise MouseMove on the
            // button without a real pointer.
            typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(b, new object[] { new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0) });
            Assert.Equal(f.hint.GetToolTip(b), f.lHelp.Text);
            Assert.StartsWith("Fragt per UDP-Broadcast", f.lHelp.Text);
            // the designer's tooltips are harvested for translation
            Assert.Equal(f.hint.GetToolTip(b), Tools.Local.loadString("Mainform.btnUdpGetConf.hint"));
            f.Close();
        }
    }
}
