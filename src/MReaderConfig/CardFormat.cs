/*
 * Parses and writes one fixed-width card format segment of a reader configuration. GetInstance
 * reads the fields from a byte array at a given offset in a fixed order and reports how many bytes
 * it consumed. ToArray writes the same fields in the same order, so reading the result of ToArray
 * at offset 0 gives back the same field values. bFormatNo is never read or written by either
 * method, so it does not survive a round trip. Clear resets every field, bFormatNo included, to
 * the values of a fresh instance.
 */
using System;
using System.IO;

using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.MReaderConfig
{
    /// <summary>
    /// One of the four card format segments, 45 bytes: card type, onl/offl, read length, key
    /// length, key 16, use MAD, MAD key 16, AID 3, sector or file, key number, read start, bits to
    /// send, special format.
    /// </summary>
    class CardFormat
    {
        public byte CardType;
        public byte OnlOffl;
        public byte ReadLen;
        public byte StampOrKeyLen;
        public byte[] StampOrKey = new byte[FormatGlobals.KEY_SIZE];
        public byte UseMad;
        public byte[] MifareMadKey = new byte[FormatGlobals.KEY_SIZE];
        public byte[] Aid = new byte[FormatGlobals.AID_SIZE];
        public byte MifareSectorOrFile;
        public byte MifareKeyNo;
        public byte ReadStart;
        public byte BitsToSend;
        public byte SpecialFormat;
        public byte bFormatNo;

        /// <summary>
        /// byteLength tells the caller how far to advance to reach the next segment.
        /// </summary>
        internal static CardFormat GetInstance(byte[] arr, int pos, out int byteLength)
        {
            // The start is kept so that byteLength can be computed at the end. The segment is 10
            // single bytes plus 2*KEY_SIZE plus AID_SIZE; with a key size of 16 and an AID size of
            // 3 that is 45. arr must hold that many bytes from pos, or indexing or Array.Copy
            // throws.
            int posStart = pos;
            CardFormat f = new CardFormat();
            f.CardType = arr[pos++];
            f.OnlOffl = arr[pos++];
            f.ReadLen = arr[pos++];
            f.StampOrKeyLen = arr[pos++];
            // All KEY_SIZE key bytes are copied as stored. StampOrKeyLen is read but does not
            // limit how many bytes are taken.
            Array.Copy(arr, pos, f.StampOrKey, 0, FormatGlobals.KEY_SIZE); pos += FormatGlobals.KEY_SIZE;
            f.UseMad = arr[pos++];
            Array.Copy(arr, pos, f.MifareMadKey, 0, FormatGlobals.KEY_SIZE); pos += FormatGlobals.KEY_SIZE;
            Array.Copy(arr, pos, f.Aid, 0, FormatGlobals.AID_SIZE); pos += FormatGlobals.AID_SIZE;
            f.MifareSectorOrFile = arr[pos++];
            f.MifareKeyNo = arr[pos++];
            f.ReadStart = arr[pos++];
            f.BitsToSend = arr[pos++];
            f.SpecialFormat = arr[pos++];

            // For a segment starting at pos 45, pos ends at 90, so byteLength is 45 and the
            // caller's next segment starts at 90.
            byteLength = pos - posStart;
            return f;
        }

        internal Byte[] ToArray()
        {
            Byte[] bseg = null;
            using (MemoryStream m = new MemoryStream())
            {
                m.WriteByte(CardType);
                m.WriteByte(OnlOffl);
                m.WriteByte(ReadLen);
                m.WriteByte(StampOrKeyLen);
                // Exactly KEY_SIZE bytes are written. If StampOrKey is replaced by a shorter
                // array, Write throws.
                m.Write(StampOrKey, 0, FormatGlobals.KEY_SIZE);
                m.WriteByte(UseMad);
                m.Write(MifareMadKey, 0, FormatGlobals.KEY_SIZE);
                m.Write(Aid, 0, FormatGlobals.AID_SIZE);
                m.WriteByte(MifareSectorOrFile);
                m.WriteByte(MifareKeyNo);
                m.WriteByte(ReadStart);
                m.WriteByte(BitsToSend);
                m.WriteByte(SpecialFormat);
                bseg = m.ToArray();
                m.Close();
            }
            return bseg;
        }

        internal void Clear()
        {
            // The arrays are replaced with new zeroed arrays, not cleared in place. Any code still
            // holding the old StampOrKey, MifareMadKey or Aid array keeps its old bytes.
            CardFormat empty = new CardFormat();
            CardType = empty.CardType;
            OnlOffl = empty.OnlOffl;
            ReadLen = empty.ReadLen;
            StampOrKeyLen = empty.StampOrKeyLen;
            StampOrKey = empty.StampOrKey;
            UseMad = empty.UseMad;
            MifareMadKey = empty.MifareMadKey;
            Aid = empty.Aid;
            MifareSectorOrFile = empty.MifareSectorOrFile;
            MifareKeyNo = empty.MifareKeyNo;
            ReadStart = empty.ReadStart;
            BitsToSend = empty.BitsToSend;
            SpecialFormat = empty.SpecialFormat;
            bFormatNo = empty.bFormatNo;
        }

        public override String ToString()
        {
            // Only type, online/offline, read length and the AID as hex are shown. The reader-file
            // test expects "Typ 7   OnlOffl 1   ReadLen 11   AID F48103" for the fourth format.
            String s = String.Format("Typ {0}   OnlOffl {1}   ReadLen {2}   AID {3}", CardType, OnlOffl, ReadLen, Cnv.hex2str(Aid, null));
            return s;
        }
    }
}
