/*
 * Shared enums and size constants for the reader configuration: ConfFileConverter validates file
 * values against the enums, and ConfigData and ConfigFormat size their arrays and telegram fields
 * with the SIZE_ and count constants.
 */
using System;

namespace ZK2000_Armflash.MReaderConfig
{
    class FormatGlobals
    {
        /// <summary>
        /// Returns the PROTOCOL member name for 1 to 3 and the plain number otherwise, so 7 gives
        /// "7".
        /// </summary>
        public static String ProtocolToString(int proto)
        {
            String proto_str = String.Format("{0}",Enum.IsDefined(typeof(PROTOCOL),proto)?((FormatGlobals.PROTOCOL)proto).ToString() : proto.ToString());
            return proto_str;
        }

        #region Enums
        public enum OFF_SYS
        {
            No_Offline_SYSTEM = 0x00,
            Pegasys = 0x01,
            ISEO = 0x02,
            Soaa_2_0 = 0x03,
            Dorma = 0x04,
            AssaAbloy = 0x05,
        };

        public enum PROTOCOL
        {
            PROTOCOL_DEBUS = 1,
            PROTOCOL_VBUS = 2,
            PROTOCOL_DATASEC = 3
        }

        /// <summary>
        /// str2Baud accepts these values and converts each to the BAUDRATE_READER member of the
        /// same name, so B19200 goes from 192 to 5.
        /// </summary>
        public enum BAUDRATE_TSM
        {
            B1200 = 12,
            B2400 = 24,
            B4800 = 48,
            B9600 = 96,
            B19200 = 192,
            B38400 = 384
        }
        public enum BAUDRATE_READER
        {
            B1200 = 1,
            B2400 = 2,
            B4800 = 3,
            B9600 = 4,
            B19200 = 5,
            B38400 = 6
        }
        #endregion
        #region variables

        public const int KEY_SIZE = FormatGlobals.SIZE_AESKEY;
        public const int MADKEY_SIZE = 6;
        public const int AID_SIZE = 3;

        public const int SIZE_APPID = 3;
        public const int SIZE_AESKEY = 16;
        public const int SIZE_OPTIONS = 16;
        public const int SIZE_CARDTECH = 7;
        public const int SIZE_EXTENDEDFORMATDATA = 3;

        /// <summary>
        /// Single-bit masks, one per technology; ConfigData.CardTech stores a separate byte per
        /// technology instead.
        /// </summary>
        public const int CARDTECH_LEGIC_STD = 0x01;
        public const int CARDTECH_15693 = 0x02;
        public const int CARDTECH_14443A = 0x04;
        public const int CARDTECH_14443B = 0x08;
        public const int CARDTECH_INSIDE = 0x10;
        public const int CARDTECH_FELICA = 0x20;
        public const int CARDTECH_NFC = 0x40;

        public enum CARDTYPE
        {
            LEGIC_PRIME = 0x01,
            LEGIC_ADVANT = 0x02,
            MIFARE_CLASSIC = 0x04,
            DESFIRE_EV1 = 0x08,
            DESFIRE_EV2 = 0x10,
            F_125_KHZ = 0x20
        };
        /// <summary>
        /// Number of card formats, giving the file key prefixes cf0_ to cf3_ and the four
        /// CardFormats slots in ConfigData.
        /// </summary>
        public const int MAX_CONF_SEGMENTS = 4;
        public const int SIZE_KUNDENNR = 4;

        #endregion
    };
}
