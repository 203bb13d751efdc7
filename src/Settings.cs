/*
 * Keeps the program's settings in armflash.ini beside the executable, using the key-value store it
 * inherits from Props. One shared instance comes from getInstance. LoadSettings reads the file
 * into the main form's port, address, timeout and IP list controls, and replaces out-of-range
 * values with fixed defaults. SaveSettings writes those control values back. LoadSettings must run
 * first, because the inherited store is empty until load fills it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash
{
    class Settings : Props
    {
        const String K_INIFILE = "armflash.ini";

        const String TCPPort01 = "TCPPort01";
        const String TCPPort02 = "TCPPort02";
        const String TCPPort03 = "TCPPort03";
        const String TCPPort04 = "TCPPort04";
        const String TCPPort05 = "TCPPort05";
        const String TCPPort06 = "TCPPort06";
        const String TCPPort07 = "TCPPort07";
        const String TCPPort08 = "TCPPort08";
        const String TCPPort09 = "TCPPort09";

        const String TCPIP01 = "TCPIP01";
        const String TCPIP02 = "TCPIP02";
        const String TCPIP03 = "TCPIP03";
        const String TCPIP04 = "TCPIP04";
        const String TCPIP05 = "TCPIP05";
        const String TCPIP06 = "TCPIP06";
        const String TCPIP07 = "TCPIP07";
        const String TCPIP08 = "TCPIP08";
        const String TCPIP09 = "TCPIP09";
        const String TsgAddr = "TsgAddr";
        const String SteuerTimeout = "Steuer";
        /// <summary>
        /// The single shared instance, created on the first getInstance call.
        /// </summary>
        private static Settings instance;

        private Settings ()
        {
            // The base Props constructor has already made the empty key list. This only points it
            // at the file in the application's base directory, which load reads and every write
            // rewrites.
            this.propFileName = AppDomain.CurrentDomain.BaseDirectory + K_INIFILE;
        }


        internal static Settings getInstance()
        {
            if (instance == null) instance = new Settings();
            return instance;
        }

        internal void LoadSettings(Mainform main)
        {
            // Fills the inherited key list from the file. If the file cannot be opened, every read
            // below returns its default.
            base.load();

            main.udTCPPort.Value = readInt(TCPPort01, 10001);

            // An address outside the spin box's Minimum to Maximum range falls back to Minimum.
            // For example, a stored 0 with a minimum of 1 becomes 1, so setting Value below does
            // not get an out-of-range stored number.
            int addr = readInt(TsgAddr, 1);
            if ((addr < main.udAddr.Minimum)
                || (addr > main.udAddr.Maximum))
            {
                addr = (ushort)main.udAddr.Minimum;
            }
            main.udAddr.Value = addr;

            // The cast to uint turns a negative stored value into a very large one, so it also
            // fails the 100 to 10000 check: -5 becomes 4294967291 and is replaced by 1000.
            uint tout = (uint)readInt(SteuerTimeout, 1000);
            if ((tout < 100) || (tout > 10000))
            {
                tout = 1000;
            }
            main.WaitSteuerungTimeout = tout;
            loadIpList(main);
        }

        internal void SaveSettings(Mainform main)
        {
            // Each writeInt rewrites the whole file at once, so the file is saved once per key
            // here and again inside saveIpList.
            writeInt(TsgAddr, (int)main.udAddr.Value);

            writeInt(TCPPort01, (int)main.udTCPPort.Value);
            writeInt(SteuerTimeout, (int)main.WaitSteuerungTimeout);

             saveIpList(main);
        }

        void loadIpList(Mainform main)
        {
            // Clearing first keeps a repeated load from doubling the entries.
            main.cbIpTsg8.Items.Clear();

            // Missing or empty keys are skipped without leaving a gap, so if TCPIP02 is empty, the
            // value of TCPIP03 becomes item 1.
            if (readString(TCPIP01, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP01));
            }
            if (readString(TCPIP02, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP02));
            }
            if (readString(TCPIP03, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP03));
            }
            if (readString(TCPIP04, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP04));
            }
            if (readString(TCPIP05, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP05));
            }
            if (readString(TCPIP06, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP06));
            }
            if (readString(TCPIP07, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP07));
            }
            if (readString(TCPIP08, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP08));
            }
                        if (readString(TCPIP09, "").Length > 0)
            {
                main.cbIpTsg8.Items.Add(readString(TCPIP09));
            }
            // The first loaded address is preselected; with no stored addresses nothing is
            // selected.
            if(main.cbIpTsg8.Items.Count > 0)
            {
                main.cbIpTsg8.SelectedIndex = 0;
            }

        }

        void saveIpList(Mainform main)
        {
            int c = 0;
            // Only indexes 0 to 8 have a key, so a list longer than nine items stores its first
            // nine, and the break ends the loop once the list runs out. Each item is cast to
            // String, so the combo box items must be strings.
            for(c=0;((c<10)); c++)
            {
                if(c >= main.cbIpTsg8.Items.Count) break;
                if (c==0)
                {
                    this.writeString(TCPIP01, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 1)
                {
                    this.writeString(TCPIP02, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 2)
                {
                    this.writeString(TCPIP03, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 3)
                {
                    this.writeString(TCPIP04, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 4)
                {
                    this.writeString(TCPIP05, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 5)
                {
                    this.writeString(TCPIP06, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 6)
                {
                    this.writeString(TCPIP07, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 7)
                {
                    this.writeString(TCPIP08, (String)(main.cbIpTsg8.Items[c]));
                }
                if (c == 8)
                {
                    this.writeString(TCPIP09, (String)(main.cbIpTsg8.Items[c]));
                }
            }
            // Keys past the list are removed, so addresses taken out of it do not come back.
            foreach (String key in new String[] { TCPIP01, TCPIP02, TCPIP03, TCPIP04, TCPIP05,
                TCPIP06, TCPIP07, TCPIP08, TCPIP09 }.Skip(main.cbIpTsg8.Items.Count))
            {
                // With subkeys off, removeKey deletes only the key equal to this name, ignoring
                // case, and rewrites the file on each call.
                this.removeKey(key);
            }
            // Saves the project's .NET application settings, a store separate from armflash.ini.
            ZK2000_Armflash.Properties.Settings.Default.Save();

        }
    }
}
