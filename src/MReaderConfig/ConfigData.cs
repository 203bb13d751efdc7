/*
 * Holds one reader configuration and converts it to and from the flat byte telegram for the
 * reader. Its fields are filled either by ConfFileConverter from a text file or by GetInstance
 * from a byte array. toByteArrayForReader writes the same fields back in the same order, with the
 * four card formats appended at offset 50, and the READERPOS constants list those offsets.
 * ConfigFormat is a separate 26-byte record with matching read and write methods; ConfigData holds
 * one, but its own byte methods neither read nor write it.
 */
using System;
using System.IO;

using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.MReaderConfig
{
    class ConfigData
    {
        //Positions from telegram file to reader discriminators
        private const int READERPOS_VERSION = 0;  //uint8
        /// <summary>
        /// Offsets follow from the field sizes: 1 version byte, 2 baud bytes, five single bytes at
        /// 3 to 7, 16 key bytes from 8, 16 option bytes from 24, offline system at 40, data length
        /// at 41, then 7 card-tech bytes ending at 50.
        /// </summary>
        private const int READERPOS_BAUDRATE = 1;  //uint16
        private const int READERPOS_PROTOCOL = 3;  
        private const int READERPOS_BUSADDR = 4;  
        private const int READERPOS_GID = 5;  
        private const int READERPOS_DID = 6;  
        private const int READERPOS_ENCRYPTION = 7;  
        private const int READERPOS_AESKEY = 8;  //--> size 16
        private const int READERPOS_OPTIONS = 24;  //--> size 16
        private const int READERPOS_OFFSYS = 40;  /*uint8*/
        private const int READERPOS_DATALEN = 41; //uint16
        private const int READERPOS_CARDTECH = 43; //--> 7
        private const int READERPOS_CONFSEGMENTS = 50; //--> 4* formatlen

        /// <summary>
        /// Set by GetInstance; the file loader leaves it at 0.
        /// </summary>
        public byte TeleVersion;  //uint8
        /// <summary>
        /// Holds a BAUDRATE_READER code (1 to 6) when loaded from file, though the telegram
        /// reserves two bytes for it.
        /// </summary>
        public UInt16 BaudRate;  //uint16
        public byte Protocol;  //uint8
        public byte BusAddr; //uint8
        public byte Gid;  //uint8
        public byte Did;  //uint8
        public byte Encryption;  //uint8

        public byte OfflineSystem;  //uint8
        public UInt16 OfflineDataLen;  //uint16
        public byte[] AESKey = new byte[FormatGlobals.SIZE_AESKEY]; //--> 16 bytes
        public byte[] Options = new byte[FormatGlobals.SIZE_OPTIONS];  //--> 16 bytes
        public byte[] CardTech = new byte[FormatGlobals.SIZE_CARDTECH]; //--> 7
        public CardFormat[] CardFormats = new CardFormat[FormatGlobals.MAX_CONF_SEGMENTS]; //--> 4* formatlen
        private byte[] formatCounts = new byte[FormatGlobals.MAX_CONF_SEGMENTS];

        public ConfigFormat configFormat = new ConfigFormat();

        /// <summary>
        /// Gives every slot a CardFormat so that ClearCardFormats and toByteArrayForReader can
        /// dereference each entry.
        /// </summary>
        public ConfigData()
        {
            for (int i = 0; i < CardFormats.Length; i++)
            {
                CardFormats[i] = new CardFormat();
            }
        }

        /// <summary>
        /// Reads fields in telegram order from offset without a length check, so an array shorter
        /// than the layout raises an exception from indexing or Array.Copy. Each card format
        /// reports through cfPosOut how many bytes it consumed, and that count advances pos to the
        /// next format.
        /// </summary>
        public static ConfigData GetInstance(Byte[] arr, int offset)
        {
            ConfigData sp = null;
            sp = new ConfigData();
            int pos = offset;
            sp.TeleVersion = arr[pos++];
            sp.BaudRate = Cnv.byte2Short(arr, pos);pos += 2;
            sp.Protocol = arr[pos++];
            sp.BusAddr = arr[pos++];
            sp.Gid = arr[pos++];
            sp.Did = arr[pos++];
            sp.Encryption = arr[pos++];
            Array.Copy(arr, pos, sp.AESKey, 0, FormatGlobals.SIZE_AESKEY); pos += FormatGlobals.SIZE_AESKEY;
            Array.Copy(arr, pos, sp.Options, 0, FormatGlobals.SIZE_OPTIONS); pos += FormatGlobals.SIZE_OPTIONS;
            sp.OfflineSystem = arr[pos++];
            sp.OfflineDataLen = Cnv.byte2Short(arr, pos); pos += 2;
            Array.Copy(arr, pos, sp.CardTech, 0, FormatGlobals.SIZE_CARDTECH); pos += FormatGlobals.SIZE_CARDTECH;
            int cfPosOut = 0;
            for (int i = 0; i < FormatGlobals.MAX_CONF_SEGMENTS; i++)
            {
                CardFormat cfX = CardFormat.GetInstance(arr, pos, out cfPosOut);
                sp.CardFormats[i] = cfX;
                pos += cfPosOut;
            }
            return sp;
        }

        /// <summary>
        /// Two-byte fields are written low byte first, so BaudRate 4 gives 04 00 and OfflineDataLen
        /// 300 gives 2C 01. AESKey, Options and CardTech must hold at least their SIZE_ constant in
        /// bytes, or MemoryStream.Write throws.
        /// </summary>
        public Byte[] toByteArrayForReader(int parmsType)
        {
            Byte[] bseg = null;
            using (MemoryStream m = new MemoryStream())
            {
                m.WriteByte((byte)(TeleVersion % 256)); 
                m.WriteByte((byte)(BaudRate % 256));
                m.WriteByte((byte)(BaudRate / 256));
                m.WriteByte(Protocol);
                m.WriteByte(BusAddr);
                m.WriteByte(Gid);
                m.WriteByte(Did);
                m.WriteByte(Encryption);
                m.Write(AESKey, 0, FormatGlobals.SIZE_AESKEY);
                m.Write(Options, 0, FormatGlobals.SIZE_OPTIONS);
                m.WriteByte(OfflineSystem);
                m.WriteByte((byte)(OfflineDataLen%256));
                m.WriteByte((byte)(OfflineDataLen / 256));
                m.Write(CardTech, 0, FormatGlobals.SIZE_CARDTECH);
                byte[] cfFormatNo = new byte[FormatGlobals.MAX_CONF_SEGMENTS];
                for(int i=0; i<FormatGlobals.MAX_CONF_SEGMENTS;i++)
                {
                    CardFormat c = CardFormats[i];
                    byte[] seg = c.ToArray();
                    m.Write(seg, 0, seg.Length);
                    cfFormatNo[i]=c.bFormatNo;
                }
                bseg = m.ToArray();
                m.Close();
            }
            return bseg;
        }

        /// <summary>
        /// Clears the existing CardFormat objects in place, relying on the constructor having
        /// filled every slot.
        /// </summary>
        internal void ClearCardFormats()
        {
            for (Int16 i = 0; i < CardFormats.Length; ++i)
            {
                CardFormats[i].Clear();
            }
         }

        /// <summary>
        /// Baud rate and offline system print as enum names when defined and as plain numbers
        /// otherwise; Gid and Did print as characters.
        /// </summary>
        public override String ToString()
        {
            String s = String.Format("Conf: Version {0}\r\n", TeleVersion);
            s += String.Format("  Protocol: {0}      Baud: {1}\r\n", FormatGlobals.ProtocolToString(Protocol), (FormatGlobals.BAUDRATE_READER)BaudRate);
            s += String.Format("  BusAddr:  0x{0:X02}   GidDid: {1}{2}\r\n", BusAddr, (char)Gid, (char)Did);
            s += String.Format("  Options:  {0}\r\n", Cnv.hex2str(Options,null));
            s += String.Format("  CardTech: {0}\r\n", CardTech2String());
            s += String.Format("  System: {0}\r\n", Enum.IsDefined(typeof(FormatGlobals.OFF_SYS),(int)this.OfflineSystem)?((FormatGlobals.OFF_SYS)this.OfflineSystem).ToString():((int)this.OfflineSystem).ToString());
            for (Int16 i = 0; i < CardFormats.Length; ++i)
            {
                s += String.Format("   Format {0}: {1}\r\n",i, CardFormats[i].ToString());
            }
            s += String.Format("  Config: {0}\r\n", configFormat.ToString());
            return s;
        }
        /// <summary>
        /// CardTech holds one byte per technology rather than a bit mask; any nonzero byte adds
        /// that label, in index order 0 to 6.
        /// </summary>
        private String CardTech2String()
        {
            String s = "";
            s += String.Format("{0}",CardTech[0]!=0?"Legic Std ":"");
            s += String.Format("{0}",CardTech[1]!=0?"15693 ":"");
            s += String.Format("{0}",CardTech[2]!=0?"14443A ":"");
            s += String.Format("{0}",CardTech[3]!=0?"14443B ":"");
            s += String.Format("{0}",CardTech[4]!=0?"INSIDE ":"");
            s += String.Format("{0}",CardTech[5]!=0?"FELICA ":"");
            s += String.Format("{0}",CardTech[6]!=0?"NFC ":"");
            return s;
        }
    }

    /// <summary>
    /// Fixed record: status, key length, 16 key bytes, 3 AID bytes, key number and 4 Kundennr
    /// bytes, 26 bytes in all with the current constants.
    /// </summary>
    class ConfigFormat
    {
        public byte[] StampOrKey = new byte[16]; 
        public byte[] MifareAID = new byte[3];
        public byte Status;
        public byte StampOrKeyLen;
        public byte MifareKeyNo;
        public byte[] Kundennr = new byte[FormatGlobals.SIZE_KUNDENNR];

        /// <summary>
        /// Reads the record starting at pos and returns its size through byteLength; there is no
        /// bounds check, so a short array throws.
        /// </summary>
        internal static ConfigFormat GetInstance(byte[] arr, int pos, out int byteLength)
        {
            int posStart = pos;
            byteLength= 0;
            ConfigFormat f = new ConfigFormat();
            f.Status = arr[pos++];
            f.StampOrKeyLen = arr[pos++];
            Array.Copy(arr, pos, f.StampOrKey, 0, FormatGlobals.SIZE_AESKEY); pos += FormatGlobals.SIZE_AESKEY;
            Array.Copy(arr, pos, f.MifareAID, 0, FormatGlobals.AID_SIZE); pos += FormatGlobals.AID_SIZE;
            f.MifareKeyNo = arr[pos++];
            Array.Copy(arr, pos, f.Kundennr, 0, FormatGlobals.SIZE_KUNDENNR); pos += FormatGlobals.SIZE_KUNDENNR;

            byteLength = pos - posStart;
            return f;
        }

        /// <summary>
        /// Writes the fields in the same order GetInstance reads them, so a record survives a write
        /// and read unchanged.
        /// </summary>
        internal Byte[] ToArray()
        {
            Byte[] bseg = null;
            using (MemoryStream m = new MemoryStream())
            {
                m.WriteByte(Status);
                m.WriteByte(StampOrKeyLen);
                m.Write(StampOrKey, 0, FormatGlobals.SIZE_AESKEY);
                m.Write(MifareAID, 0, FormatGlobals.AID_SIZE);
                m.WriteByte(MifareKeyNo);
                m.Write(Kundennr, 0, FormatGlobals.SIZE_KUNDENNR);
                bseg = m.ToArray();
                m.Close();
            }
            return bseg;
        }

        public override String ToString()
        {
            String s = String.Format("Conf AID  {0}   Kundennr. {1}", Cnv.hex2str(MifareAID, null),Cnv.byte2Int(Kundennr,0) );
            return s;
        }
  }
}
