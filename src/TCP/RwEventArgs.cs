/*
 * Carries the byte count of one read or write, the running total since Open and, for reads, the
 * received buffer; write events leave data null.
 */
using System;

namespace ZK2000_Armflash.TCP
{
    public class RwEventArgs : EventArgs
    {
        public int transceived;
        public int sum;
        public byte[] data;

        public RwEventArgs(int count, int sum)
        {
            this.transceived = count;
            this.sum = sum;
            this.data = null;
        }

        public RwEventArgs(int count, int sum, byte[] data)
        {
            this.transceived = count;
            this.sum = sum;
            this.data = data;
        }
    }
}
