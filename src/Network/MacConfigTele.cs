/*
 * Builds, parses and edits the plaintext network configuration telegram of a controller. Serialize
 * concatenates the fields in layout order into a 72-byte array. GetInstance first checks the
 * length and the fixed header and identifier text, then reads the fields back from the same
 * offsets. GetConfigRequestData produces a telegram that carries only the header, the identifier
 * and the get type. The setters write text into the fixed-size name and serial fields, NUL-padded,
 * and ToString strips that padding again.
 */
using System;
using System.Net;
using System.Text;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash
{
    /// <summary>
    /// Network configuration telegram of a controller, plain bytes; the caller Blowfish-encrypts
    /// it. Layout, 72 bytes (a multiple of the 8-byte Blowfish block), ushorts little-endian:
    /// hdr 5, kennung 11, teleTyp 1, fill_1 1, flags 2, ipAddr 4, subnetMask 4, gatewayAddr 4,
    /// iPort 2, macAddr 6, serNo 12, name 16, fill_2 4.
    /// </summary>
    class MacConfigTele
    {
        /// <summary>
        /// 5+11+1+1+2+4+4+4+2+6+12+16+4 = 72, which is nine 8-byte blocks.
        /// </summary>
        public const int TELE_SIZE = 72;
        public const byte TYP_GET_CONFIG = 0x20;
        public const byte TYP_SET_CONFIG = 0x21;
        private const string HDR = "@ask@";
        private const string KENNUNG = "IXDALIN-AMC";

        public byte[] hdr = new byte[5];
        public byte[] kennung = new byte[11];
        public byte teleTyp;
        public byte[] fill_1 = new byte[1];
        /// <summary>
        /// Bit 0 = DHCP.
        /// </summary>
        public ushort flags;
        public byte[] ipAddr = new byte[4];
        public byte[] subnetMask = new byte[4];
        public byte[] gatewayAddr = new byte[4];
        public ushort iPort;
        public byte[] macAddr = new byte[6];
        public byte[] serNo = new byte[12];
        public byte[] name = new byte[16];
        public byte[] fill_2 = new byte[4];

        public byte[] Serialize()
        {
            byte[] data = new byte[TELE_SIZE];
            int p = 0;
            foreach (byte[] field in new byte[][] { hdr, kennung, new byte[] { teleTyp }, fill_1, Cnv.short2Byte(flags),
                ipAddr, subnetMask, gatewayAddr, Cnv.short2Byte(iPort), macAddr, serNo, name, fill_2 })
            {
                // Each array must keep its layout length. A longer one, such as a 16-byte IPv6
                // address in ipAddr, overruns the 72-byte buffer and Array.Copy throws. A shorter
                // one shifts every later field.
                Array.Copy(field, 0, data, p, field.Length);
                p += field.Length;
            }
            return data;
        }

        /// <summary>
        /// Null when data is shorter than the layout or hdr and kennung do not match.
        /// </summary>
        public static MacConfigTele GetInstance(byte[] data)
        {
            if (data == null || data.Length < TELE_SIZE)
            {
                return null;
            }
            // Both texts are decoded with Encoding.Default and compared with the constants. Any
            // mismatch in the first 16 bytes rejects the telegram.
            if (Encoding.Default.GetString(data, 0, 5) != HDR || Encoding.Default.GetString(data, 5, 11) != KENNUNG)
            {
                return null;
            }
            MacConfigTele tele = new MacConfigTele();
            // 16 = 5 header bytes + 11 identifier bytes. From there the offsets are: teleTyp 16,
            // fill_1 17, flags 18-19, ip 20-23, mask 24-27, gateway 28-31, port 32-33, MAC 34-39,
            // serNo 40-51, name 52-67, fill_2 68-71.
            int p = 16;
            tele.teleTyp = data[p++];
            tele.fill_1[0] = data[p++];
            tele.flags = Cnv.byte2Short(data, p);
            p += 2;
            foreach (byte[] field in new byte[][] { tele.ipAddr, tele.subnetMask, tele.gatewayAddr })
            {
                Array.Copy(data, p, field, 0, field.Length);
                p += field.Length;
            }
            tele.iPort = Cnv.byte2Short(data, p);
            p += 2;
            foreach (byte[] field in new byte[][] { tele.macAddr, tele.serNo, tele.name, tele.fill_2 })
            {
                Array.Copy(data, p, field, 0, field.Length);
                p += field.Length;
            }
            // hdr and kennung are copied only after the check above, so they can only hold the
            // expected texts. Any bytes past offset 71 are ignored.
            Array.Copy(data, 0, tele.hdr, 0, tele.hdr.Length);
            Array.Copy(data, 5, tele.kennung, 0, tele.kennung.Length);
            return tele;
        }

        /// <summary>
        /// The serialized discovery request.
        /// </summary>
        public static byte[] GetConfigRequestData()
        {
            MacConfigTele tele = new MacConfigTele();
            // Every other field stays zero, so the request carries no address, MAC, serial number
            // or name.
            Array.Copy(Encoding.Default.GetBytes(HDR), tele.hdr, tele.hdr.Length);
            Array.Copy(Encoding.Default.GetBytes(KENNUNG), tele.kennung, tele.kennung.Length);
            tele.teleTyp = TYP_GET_CONFIG;
            return tele.Serialize();
        }

        public static string GetIpString(byte[] ip)
        {
            // Only the first four bytes are used, and ip must have at least four.
            return string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
        }

        public IPAddress GetIpAddr()
        {
            // A 4-byte array yields an IPv4 address.
            return new IPAddress(ipAddr);
        }

        public void SetName(string s)
        {
            SetText(name, s);
        }

        public void SetSeialNo(string s)
        {
            SetText(serNo, s);
        }

        /// <summary>
        /// s holds 12 hex digits without separators; a shorter text leaves the address unchanged.
        /// </summary>
        public void SetMacAddr(string s)
        {
            Cnv.ascii2Bytes(s, 0, macAddr.Length, macAddr, 0);
        }

        /// <summary>
        /// Cut to the field, NUL-padded.
        /// </summary>
        private static void SetText(byte[] field, string s)
        {
            // The field is cleared first so a shorter text leaves no tail of the previous one. For
            // example, "AB" written over "Controller" leaves "AB" followed by 14 NUL bytes in the
            // 16-byte name. A longer text keeps only the first field-length bytes of its encoding.
            Array.Clear(field, 0, field.Length);
            byte[] b = Encoding.Default.GetBytes(s);
            Array.Copy(b, field, Math.Min(b.Length, field.Length));
        }

        public override string ToString()
        {
            // TrimEnd removes the NUL padding that SetText leaves.
            return string.Format("{0}  {1}", Encoding.Default.GetString(name).TrimEnd('\0'), GetIpString(ipAddr));
        }
    }
}
