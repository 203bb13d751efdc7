/*
 * Pairs a MacConfigTele with a firmware version string and keeps such entries in a list.
 */
using System.Collections.Generic;
using System.Net;

namespace ZK2000_Armflash
{
    internal class UdpController
    {
        public string FirmwareVersion = "";
        public MacConfigTele Config;
        
        /// <summary>
        /// Returns null when no Config has been set; otherwise it uses Config's address.
        /// </summary>
        internal IPAddress GetIpAddr()
        {
            if (Config == null)
            {
               return null;
            }

            return Config.GetIpAddr();
        }

        public override string ToString()
        {
            return Config.ToString();
        }
    }

    internal class UdpControllerList
    {
        public List<UdpController> ControllerList = new List<UdpController>();

        /// <summary>
        /// Each call adds a new entry with an empty firmware version, even for a tele already in
        /// the list.
        /// </summary>
        public void AddController(MacConfigTele tele)
        {
            UdpController c = new UdpController();
            c.FirmwareVersion = "";
            c.Config = tele;
            ControllerList.Add(c);
        }


        public void Clear()
        {
            ControllerList.Clear();
        }

        public int Count()
        {
            return ControllerList.Count;
        }

    }
}
