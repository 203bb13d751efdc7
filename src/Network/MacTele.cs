/*
 * Builds, encodes and decodes the telegrams exchanged with the host. A telegram has a 12-byte
 * header of five 16-bit fields, then a type byte and an action byte, followed by up to 1388
 * payload bytes. GetInstance fills a new telegram from a payload and sets TeleLen to payload plus
 * header. Serialize turns a telegram into bytes with each 16-bit field low byte first, and
 * Deserialize rebuilds one from a received span. Every constructed telegram, including one made
 * while decoding, takes the next number from a counter shared by all instances.
 */
using System;
using System.IO;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.Network
{
    /// <summary>
    /// Protokollelemente für die Kommunikation mit Host
    /// </summary>
    public class MacTele
    {
        // Header
        public ushort Origin = ORIGIN_MAC;  // Absender
        public ushort TeleNo;               // Telegrammnummer
        public ushort TeleLen;              // Länge der Daten incl. Header
        public ushort TeleVersion;          // Versionsinfo
        public ushort TeleRepeatCount;      // Anzahl wiederholter Initialisierungssignale
        // Data1
        public byte TeleArt;                // Art des Anbuches
        public byte TeleAction;             // Aktion
        /// <summary>
        /// Sized for the largest payload, 1400 - 12 = 1388 bytes, of which only the first DataLen
        /// are sent; Deserialize replaces it with an array of exactly the received payload length.
        /// </summary>
        public byte[] Data = new byte[MAX_HOST_TELE_DATA - HOST_HEADER_SIZE];
        public ushort DataLen;              // Länge der Anbuchdaten

        public static int MAX_HOST_TELE_DATA = 1400;
        public static int HOST_HEADER_SIZE = 12;
        public static byte TELE_NOT_SUPPORTED = 0;
        public static byte TELE_ART_POLL = 1;               // Art des Telegrammes: Status abfragen
        public static byte TELE_ART_BANK0_FW = 5;
        public static byte TELE_ART_BANK1_FW = 6;
        public static byte TELE_ACTION_INSERT = 1;
        public static byte TELE_ACTION_UPDATE = 2;
        public static byte TELE_ACTION_DELETE = 3;
        public static byte TELE_ACTION_CHECK = 4;
        public static byte TELE_ACTION_EVENTS = 5;
        public static byte TELE_ACTION_STATUS = 6;
        public static byte TELE_ACTION_INIT = 7;
        public static byte TELE_ACTION_GET = 8;
        public static byte TELE_ACTION_SUCCESS = 0x80;
        public static ushort TELE_VERSION_GET_INPUTS = 1;
        public static ushort TELE_VERSION_FIRMWARE = 1;
        public static ushort ORIGIN_MAC = 21845;
        public static ushort ORIGIN_LAC = unchecked((ushort)0xAAAA);
        /// <summary>
        /// Shared by all instances and advanced by every constructor call, including the one inside
        /// Deserialize.
        /// </summary>
        private static ushort GlobalTeleNo = 0; // Telegrammnummer

        public MacTele()
        {
            this.DataLen = 0;
            this.TeleArt = TELE_NOT_SUPPORTED;
            this.TeleAction = TELE_ACTION_INSERT;

            // Pre-increment makes the first telegram number 1; in the default unchecked context
            // the ushort wraps from 65535 to 0.
            this.TeleNo = ++GlobalTeleNo;
            // An empty telegram is header only; GetInstance raises this to DataLen + 12.
            this.TeleLen = (ushort)HOST_HEADER_SIZE;            // Länge der Sendedaten
            this.TeleRepeatCount = 0;
            this.TeleVersion = TELE_VERSION_GET_INPUTS;
        }

        /// <summary>
        /// Seriallisieren
        /// </summary>
        /// <param name="macTele">Zu serialisierendes Telegramm</param>
        static public byte[] Serialize(MacTele macTele)
        {
            byte[] ret = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // Each 16-bit field goes out low byte first, so TeleLen 300 becomes 0x2C then
                // 0x01.
                stream.WriteByte((byte)(macTele.Origin % 0x100));
                stream.WriteByte((byte)(macTele.Origin / 0x100));
                stream.WriteByte((byte)(macTele.TeleNo % 0x100));
                stream.WriteByte((byte)(macTele.TeleNo / 0x100));
                stream.WriteByte((byte)(macTele.TeleLen % 0x100));
                stream.WriteByte((byte)(macTele.TeleLen / 0x100));
                stream.WriteByte((byte)(macTele.TeleVersion % 0x100));
                stream.WriteByte((byte)(macTele.TeleVersion / 0x100));
                stream.WriteByte((byte)(macTele.TeleRepeatCount % 0x100));
                stream.WriteByte((byte)(macTele.TeleRepeatCount / 0x100));
                stream.WriteByte(macTele.TeleArt);
                stream.WriteByte(macTele.TeleAction);

                // Only DataLen payload bytes follow the 12 header bytes, so a telegram with
                // DataLen 4 serializes to 16 bytes whatever TeleLen holds.
                stream.Write(macTele.Data, 0, macTele.DataLen);
                ret = stream.ToArray();
            }
            return (ret);
        }

        /// <summary>
        /// Deserialisieren
        /// </summary>
        /// <param name="data">Arrey mit Telegrammdaten</param>
        static public MacTele Deserialize(byte[] data, int offset, int length)
        {
            // Accepts spans of 12 to 1400 bytes, since a shorter one cannot hold the header;
            // anything else yields null.
            if (length < HOST_HEADER_SIZE || length > MAX_HOST_TELE_DATA)
            {
                // Received message of wrong size
                return null;
            }

            // Building the result consumes a telegram number, although every header field is then
            // overwritten from the data.
            MacTele macTele = new MacTele();

            int index = offset;

            // Header fields sit at offset+0, +2, +4, +6 and +8, two bytes each, read through
            // Cnv.byte2Short.
            macTele.Origin = Cnv.byte2Short(data, index);
            index += 2;
            macTele.TeleNo = Cnv.byte2Short(data, index);
            index += 2;
            macTele.TeleLen = Cnv.byte2Short(data, index);
            index += 2;

            macTele.TeleVersion = Cnv.byte2Short(data, index);
            index += 2;
            macTele.TeleRepeatCount = Cnv.byte2Short(data, index);
            index += 2;

            // Type and action bytes are at offset+10 and offset+11, after which index points at
            // the first payload byte.
            macTele.TeleArt = data[index++];
            macTele.TeleAction = data[index++];

            // The telegram runs from offset for length bytes, so the data ends at offset + length.
            macTele.Data = new byte[offset + length - index];
            // Example: offset 4 and length 20 leave index at 16, so 4 + 20 - 16 = 8 payload bytes
            // are copied; a header-only span gives an empty array.
            Array.Copy(data, index, macTele.Data, 0, offset + length - index);
            macTele.DataLen = (ushort)(offset + length - index);

            return macTele;
        }

        /// <summary>
        /// Liefert Telegramm-Klasse für Kommando cmd mit data als Daten
        /// </summary>
        public static MacTele GetInstance(byte cmd, byte[] data, int dataLength)
        {
            return GetInstance(cmd, data, 0, dataLength);
        }

        public static MacTele GetInstance(byte cmd, byte[] data, int offset, int dataLength)
        {
            // The payload limit is 1388 bytes, and a larger request yields null rather than a
            // truncated telegram; TeleAction keeps the constructor's insert value.
            if (dataLength > (MAX_HOST_TELE_DATA - HOST_HEADER_SIZE))
            {
                return null;
            }
            MacTele mtel = new MacTele();
            mtel.TeleArt = cmd;
            // The caller's bytes are copied, so data may be reused after the call.
            Array.Copy(data, offset, mtel.Data, 0, dataLength);
            mtel.DataLen = (ushort)dataLength;
            // Example: 100 payload bytes give TeleLen 112.
            mtel.TeleLen = (ushort)(mtel.DataLen + HOST_HEADER_SIZE);
            return mtel;
        }

        internal string GetFirmwareAnswer()
        {
            // The block number comes from the first four payload bytes through Cnv.byte2Int.
            uint block = Cnv.byte2Int(Data, 0);
            // Bit 0x80 of TeleAction marks success: action 0x85 gives "Block n OK", while 0x05
            // gives "Block n Error".
            string answer = string.Format("Block {0} {1}", block, (TeleAction & TELE_ACTION_SUCCESS) != 0 ? "OK" : "Error");
            return answer;
        }
    }
}
