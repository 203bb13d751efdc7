/*
 * Holds the address, port, enabled flag and host name of a TCP connection. It stores and loads
 * them through Props under fixed keys, and converts them to and from a semicolon-separated history
 * entry.
 */
using System;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.TCP
{
    public class TcpParms
    {
        public string ipAddress;
        public int portNr;
        public bool enabled;        // default false
        public string hostName = "";

        public TcpParms(string ip, int port, string hostName)
        {
            this.ipAddress = ip;
            this.portNr = port;
            this.hostName = hostName;
        }

        public TcpParms(string ip, int port)
        {
            this.ipAddress = ip;
            this.portNr = port;
            this.hostName = "";
        }

        public void saveParms(Props props)
        {
            if (props == null)
            {
                return;
            }
            props.writeString(PR_IPADDR, ipAddress);
            props.writeInt(PR_PORTNR, portNr);
            props.writeBool(PR_ENABLED, enabled);
            props.writeString(PR_HOSTNAME, hostName);
        }

        public void loadParms(Props props)
        {
            if (props == null)
            {
                return;
            }
            ipAddress = props.readString(PR_IPADDR, "127.0.0.1");
            portNr = props.readInt(PR_PORTNR, 4000);
            enabled = props.readBool(PR_ENABLED, false);
            hostName = props.readString(PR_HOSTNAME, "");
        }


        /// <summary>
        /// The format is TCP;address;port;host; enabled is left out, so entries rebuilt by
        /// getInstance have enabled false.
        /// </summary>
        public string toHistory()
        {
            string s;
            s = string.Format("TCP;{0};{1};{2}", this.ipAddress, this.portNr, this.hostName);
            return s;
        }

        public void copyParms(TcpParms dst)
        {
            dst.hostName = hostName;
            dst.enabled = enabled;
            dst.ipAddress = ipAddress;
            dst.portNr = portNr;

        }
        /// <summary>
        /// Copies all four fields, including enabled, into a new instance.
        /// </summary>
        public TcpParms clone()
        {
            TcpParms tp = new TcpParms(this.ipAddress, this.portNr, this.hostName);
            tp.enabled = this.enabled;
            return tp;
        }

        /// <summary>
        /// Compares address, host name and port; enabled is ignored.
        /// </summary>
        public bool isEqual(TcpParms tp)
        {
            if (tp.ipAddress != this.ipAddress) return false;
            if (tp.hostName != this.hostName) return false;
            if (tp.portNr != this.portNr) return false;
            return true;
        }

        public static TcpParms getInstance(string s)
        {
            if (s == null)
            {
                return null;
            }
            string[] parts = s.Split(';');
            // Exactly four fields are required, so a host name containing ';' makes the entry
            // invalid.
            if (parts.Length != 4)
            {
                return null;
            }
            if (parts[0] != "TCP")
            {
                return null;
            }
            string ipaddr = parts[1];
            int i = 0;
            // A non-numeric port leaves i at 0 instead of rejecting the entry.
            int.TryParse(parts[2], out i);
            int port = i;
            string hostName = parts[3];
            TcpParms ts = null;
            try
            {
                ts = new TcpParms(ipaddr, port, hostName);
            }
            catch (Exception)
            {
            }
            return ts;
        }

        private static string PR_IPADDR = "ipaddr";
        private static string PR_PORTNR = "portnr";
        private static string PR_ENABLED = "tcpenabled";
        private static string PR_HOSTNAME = "hostname";
    }
}
