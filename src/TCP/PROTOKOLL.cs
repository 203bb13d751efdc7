/*
 * Holds the byte decoder state for HostProtocol.byteHandler: frame in progress in Data, last
 * complete frame in rData with rLen and ready, abandoned partial frame in Rest.
 */
using System.Text;
using System.Windows.Forms;

namespace ZK2000_Armflash.TCP
{
    public struct PROTOKOLL
    {
        public byte[] Data;			// der Decoder
        public byte[] Rest;			// der Decoder
        public byte[] rData;
        public int dFlag;
        public int dLen, rLen, max;
        public bool ready;
        public long Stamp;
        private int chunk;
        private static readonly int DS_LAUSCHEN = 1;

        /// <summary>
        /// Allocates three 64 KiB buffers and starts listening; a default value has null buffers
        /// and dFlag 0.
        /// </summary>
        public PROTOKOLL(int i)
        {
            Data = new byte[MAX_BUFSIZE];
            Rest = new byte[MAX_BUFSIZE];
            rData = new byte[MAX_BUFSIZE];
            dFlag = DS_LAUSCHEN;
            dLen = 0;
            rLen = 0;
            max = 0;
            chunk = 0;
            Stamp = 0;
            ready = false;
        }

        private static int MAX_BUFSIZE = 65536;
    }
}
