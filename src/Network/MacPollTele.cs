using ZK2000_Armflash.Network;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash
{
    /// <summary>
    /// Poll telegram of a controller: a MacTele of art TELE_ART_POLL, sent and read unencrypted.
    /// The answer carries the firmware version in its first two data bytes, little-endian.
    /// </summary>
    class MacPollTele
    {
        /// <summary>
        /// major*100+minor, e.g. 123 for 01.23.
        /// </summary>
        public ushort TsgVersion;

        public static byte[] GetRequestData()
        {
            MacTele tele = MacTele.GetInstance(MacTele.TELE_ART_POLL, new byte[0], 0);
            return MacTele.Serialize(tele);
        }

        /// <summary>
        /// Null unless data is a poll telegram with at least 2 data bytes.
        /// </summary>
        public static MacPollTele GetInstance(byte[] data)
        {
            MacTele tele = MacTele.Deserialize(data, 0, data.Length);
            if (tele == null || tele.TeleArt != MacTele.TELE_ART_POLL || tele.DataLen < 2)
            {
                return null;
            }
            MacPollTele poll = new MacPollTele();
            poll.TsgVersion = Cnv.byte2Short(tele.Data, 0);
            return poll;
        }
    }
}
