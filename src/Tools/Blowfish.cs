/*
 * Runs a Blowfish-type 64-bit block cipher over byte buffers in place. Blowfish_Init mixes the key
 * into the ORIG_P constants to build the P array, then fills the four S boxes from P.
 * BlowfishEncryptBin and BlowfishDecryptBin pack the buffer into little-endian 32-bit words in a
 * static scratch array. Each 8-byte block then goes through sixteen rounds of F, and the words are
 * unpacked back into the same buffer. A context must pass through Blowfish_Init before either
 * call, and both calls share the one scratch array.
 */
using System;

namespace ZK2000_Armflash.Tools
{
    /// <summary>
    /// Key-dependent tables: P holds N + 2 = 18 round subkeys, and S0 to S3 each map a byte to a
    /// 32-bit value for F.
    /// </summary>
    public class BLOWFISH_CTX
    {
        public UInt32[] P = new UInt32[18];
        public UInt32[] S0 = new UInt32[256];
        public UInt32[] S1 = new UInt32[256];
        public UInt32[] S2 = new UInt32[256];
        public UInt32[] S3 = new UInt32[256];
    };

    class Blowfish
    {
        /// <summary>
        /// A shared context whose tables stay zero until it is passed to Blowfish_Init.
        /// </summary>
        public static BLOWFISH_CTX BlowfishCtxMac = new BLOWFISH_CTX();
        public const int MAXKEYBYTES = 56;
        public const int N = 16;
        public static readonly uint[] ORIG_P = { 0x243F6A88, 0x85A308D3,
            0x13198A2E, 0x03707344,0xA4093822, 0x299F31D0,
            0x082EFA98, 0xEC4E6C89,0x452821E6, 0x38D01377,
            0xBE5466CF, 0x34E90C6C,0xC0AC29B7, 0xC97C50DD, 
            0x3F84D5B5, 0xB5470917,0x9216D5D9, 0x8979FB1B};

        public static UInt32 F(BLOWFISH_CTX ctx, UInt32 x)
        {

            byte a, b, c, d;
            UInt32 y;

            d = (byte)(x & 0x00FF);
            x >>= 8;
            c = (byte)(x & 0x00FF);
            x >>= 8;
            b = (byte)(x & 0x00FF);
            x >>= 8;
            a = (byte)(x & 0x00FF);
            // Byte a is the highest of x and d the lowest. The additions wrap modulo 2^32 in the
            // default unchecked context.
            y = ((ctx.S0[a] + ctx.S1[b]) ^ ctx.S2[c]) + ctx.S3[d];

            return y;
        }

        private static void Blowfish_Encrypt(BLOWFISH_CTX ctx, ref UInt32 xl,ref UInt32 xr)
        {


            UInt32 Xl;
            UInt32 Xr;
            UInt32 temp;

            short i;

            Xl = xl;
            Xr = xr;

            // Each round mixes P[i] into the left half, feeds that through F into the right half
            // and swaps the halves. The swap after the loop undoes the last one before P[16] and
            // P[17] are applied.
            for (i = 0; i < N; ++i)
            {
                Xl = Xl ^ ctx.P[i];
                Xr = F(ctx, Xl) ^ Xr;

                temp = Xl;
                Xl = Xr;
                Xr = temp;
            }

            temp = Xl;
            Xl = Xr;
            Xr = temp;

            Xr = Xr ^ ctx.P[N];
            Xl = Xl ^ ctx.P[N + 1];

            xl = Xl;
            xr = Xr;
        }

        private static void Blowfish_Decrypt(BLOWFISH_CTX ctx, ref UInt32 xl, ref UInt32 xr)
        {
            UInt32 temp;
            int i;

            UInt32 Xl;
            UInt32 Xr;

            Xl = xl;
            Xr = xr;

            // Uses P[17] down to P[2], the reverse of Blowfish_Encrypt, and finishes with P[1] and
            // P[0], so it undoes an encryption made with the same context.
            for (i =(N + 1); i > 1; --i)
            {
                Xl = Xl ^ ctx.P[i];
                Xr = F(ctx, Xl) ^ Xr;

                /* Exchange Xl and Xr */
                temp = Xl;
                Xl = Xr;
                Xr = temp;
            }

            /* Exchange Xl and Xr */
            temp = Xl;
            Xl = Xr;
            Xr = temp;

            Xr = Xr ^ ctx.P[1];
            Xl = Xl ^ ctx.P[0];

            xl = Xl;
            xr = Xr;
        }

        public static void Blowfish_Init(BLOWFISH_CTX ctx, byte[] key, int keyLen)
        {
            int i, j, k;
            UInt32 data;

            j = 0;
            for (i = 0; i < N + 2; ++i)
            {

                data = 0x00000000;

                // Key bytes are taken four at a time, high byte first, and the key wraps around. A
                // 3-byte key k0 k1 k2 gives k0 k1 k2 k0 for P[0] and k1 k2 k0 k1 for P[1]. keyLen
                // must not exceed key.Length.
                for (k = 0; k < 4; ++k)
                {
                    data = (data << 8) | key[j];
                    j++;
                    if (j >= keyLen) j = 0;
                }



                ctx.P[i] = ORIG_P[i] ^ data;
            }





            // The S boxes come from P alone. Entry 0 of each box uses P[1] to P[8], and each later
            // entry combines one of P[10] to P[13] with the previous entry of another box.
            ctx.S0[0] = ctx.P[1 + 0] ^ ctx.P[1 + 1];
            ctx.S1[0] = ctx.P[1 + 2] + ctx.P[1 + 3];
            ctx.S2[0] = ctx.P[1 + 4] ^ ctx.P[1 + 5];
            ctx.S3[0] = ctx.P[1 + 6] + ctx.P[1 + 7];


            for (i = 1; i < 256; ++i)
            {

                ctx.S0[i] = ctx.P[2 + 8] + ctx.S1[i - 1];
                ctx.S1[i] = ctx.P[2 + 9] ^ ctx.S2[i - 1];
                ctx.S2[i] = ctx.P[2 + 10] + ctx.S3[i - 1];
                ctx.S3[i] = ctx.P[2 + 11] ^ ctx.S0[i - 1];
            }

        }
        /// <summary>
        /// Scratch words shared by both Bin methods. Its 200 words hold at most 800 bytes, so
        /// lenTele must not exceed that.
        /// </summary>
        static uint[] temp = new uint[200];

        public static void BlowfishDecryptBin(BLOWFISH_CTX ctx, byte[] data, ushort lenTele)
        {
            FillDword(data, temp, lenTele);
            // Each block is two words, and the block count rounds up. For lenTele 10, FillDword
            // fills three words, the loop runs (10 + 7) / 8 = 2 blocks over words 0 to 3, and
            // FillByte writes back only the first 10 bytes.
            for (int e = 0; e < (lenTele + 7) / 8; e++)
            {
                Blowfish_Decrypt(ctx, ref temp[2 * e], ref temp[2 * e + 1]);
            }
            FillByte(temp, data, lenTele);
        }

        public static void BlowfishEncryptBin(BLOWFISH_CTX ctx, byte[] data, ushort lenTele)
        {
            FillDword(data, temp, lenTele);
            for (int e = 0; e < (lenTele + 7) / 8; e++)
            {
                Blowfish_Encrypt(ctx, ref temp[2 * e], ref temp[2 * e + 1]);
            }
            FillByte(temp, data, lenTele);
        }

        static int FillDword(byte[] data, UInt32[] dst, UInt16 byteLength)
        {
            int i = 0;
            // Konvertiere die Daten in eine 32 bit Buffer
            // Die ersten 4 Bytes des Adressvektors sind, 
            // weil es im Little Endian Format vorliegt, Low Word First
            int Bcnt = 0;
            while (Bcnt < byteLength)
            {
                // Bytes go in lowest first, so bytes 01 02 03 04 make the word 0x04030201. N is 16
                // here, which puts the third byte in bits 16 to 23. A final partial group leaves
                // the upper bytes zero.
                dst[i] = (UInt32)data[Bcnt++];
                if (Bcnt < byteLength)
                {
                    dst[i] += ((UInt32)data[Bcnt++] << 8);
                }
                if (Bcnt < byteLength)
                {
                    dst[i] += ((UInt32)data[Bcnt++] << N);
                }
                if (Bcnt < byteLength)
                {
                    dst[i] += ((UInt32)data[Bcnt++] << 24);
                }
                i++;
            }
            return i; // Anz Dwords
        }


        static int FillByte(UInt32[] data, byte[] dst, UInt16 byteLength)
        {
            int i = 0;
            int Bcnt = 0;
            while (Bcnt < byteLength)
            {
                // Reverses FillDword, writing exactly byteLength bytes and returning the number of
                // words read.
                dst[Bcnt++] = (byte)(data[i] & 0xff);
                if (Bcnt < byteLength)
                {
                    dst[Bcnt++] = (byte)((data[i] >> 8) & 0xff);
                }
                if (Bcnt < byteLength)
                {
                    dst[Bcnt++] = (byte)((data[i] >> N) & 0xff);
                }
                if (Bcnt < byteLength)
                {
                    dst[Bcnt++] = (byte)((data[i] >> 24) & 0xff);
                }
                i++;
            }
            return i; // Anz Dwords
        }

    }
}
