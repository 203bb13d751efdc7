using System;
using System.Security.Cryptography;

namespace ZK2000_Armflash.MReaderConfig
{
    /// <summary>
    /// The keys in a reader file are stored AES-128 encrypted (ECB, no padding) under one fixed
    /// key.
    /// </summary>
    class AesCrypto
    {
        internal static readonly byte[] FILE_KEY = {
            0x3A, 0x91, 0x5C, 0x07, 0xE4, 0x28, 0xB6, 0x1F,
            0x72, 0xD0, 0x4B, 0x93, 0x0E, 0xA5, 0x66, 0xC8 };

        /// <summary>
        /// Decrypts the whole 16-byte blocks of cipher; a shorter tail is left out.
        /// </summary>
        internal static byte[] decrypt(byte[] cipher)
        {
            int len = cipher.Length - (cipher.Length % 16);
            using (Aes aes = Aes.Create())
            {
                aes.Key = FILE_KEY;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(cipher, 0, len);
                }
            }
        }
    }
}
