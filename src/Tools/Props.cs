/*
 * Keeps string key-value pairs in memory and stores them as one "key=value" line each in a text
 * file. load adds the file's lines to the in-memory collection. The write methods and removeKey
 * store a change and then rewrite the whole file through save, while the set methods change memory
 * only. Read methods parse the stored text and return the caller's default for a null key, a
 * missing entry or text that does not parse. The encrypted variants run values through AES and
 * store the result as text built by Cnv.hex2str; six random IV bytes are interleaved into the
 * cipher text.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ZK2000_Armflash.Tools
{
    /// <summary>
    /// Stores applications properties in a file that uses INI file 
    /// </summary>
    public class Props
    {
        /// <summary>
        /// Length of the IV buffer in bytes; the AES key length comes from the caller's key.
        /// </summary>
        private const int SIZE_AESKEY = 16;
        /// <summary>
        /// NameValueCollection compares keys without regard to case by default, so "Port" and
        /// "port" name the same entry, and Set replaces an existing value.
        /// </summary>
        private NameValueCollection propList;
        internal String propFileName;
        /// <summary>
        /// Set sort to True to get an alphabetical sorted file (default=true).
        /// </summary>
        public bool Sort = true;

        public Props()
        {
            this.propFileName = "";
            propList = new System.Collections.Specialized.NameValueCollection();
        }

        public void setFileName(String fileName)
        {
            this.propFileName = fileName;
        }

        public String GetFileName()
        {
            return this.propFileName;
        }

        /// <summary>
        /// Reads the file at once. If the file cannot be opened, the object starts empty and keeps
        /// the name for later saves.
        /// </summary>
        public Props(String fileName)
        {
            this.propFileName = fileName;
            propList = new System.Collections.Specialized.NameValueCollection();
            this.load();

        }
        /// <summary>
        /// Gets the properties from the specified file
        /// </summary>
        /// <returns>If the file does not exist null is returned</returns>
        public static Props getInstance(String fileName)
        {
            Props p = null;
            if (File.Exists(fileName))
            {
                p = new Props(fileName);
            }
            return p;
        }

        /// <summary>
        /// Adds to the existing entries without clearing them, so a key held in memory but absent
        /// from the file survives; reload clears first.
        /// </summary>
        protected void load()
        {
            System.IO.FileStream inStream = null;
            
            // If the file cannot be opened, the message goes to the console and the collection is
            // left as it was.
            try
            {
                inStream = new System.IO.FileStream(this.propFileName, 
                    System.IO.FileMode.Open, System.IO.FileAccess.Read);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return;
            }
            System.IO.TextReader reader = new System.IO.StreamReader(inStream, System.Text.Encoding.Default);
            String zeile;
            while ((zeile = reader.ReadLine()) != null)
            {
                // The key is the text before the first '=' and the value is everything after it,
                // so "url=a=b" stores key "url" with value "a=b". A line without '=' stores its
                // whole text as a key with a null value, which the read methods treat as missing.
                // A later line with the same key replaces an earlier one.
                String[] a = zeile.Split('=');
                if (a != null)
                {
                    String iKey = a[0];
                    String strValue = null;
                    if (a.Count() > 1)
                    {
                        strValue = zeile.Substring(iKey.Length + 1,
                            zeile.Length - iKey.Length - 1);
                    }
                    propList.Set(iKey, strValue);
                }
            }
            reader.Close();
            inStream.Close();
        }

        public void reload()
        {
            propList.Clear();
            this.load();
        }

        private void save()
        {
            // Keys are gathered so they can be sorted; without Sort they keep the collection's
            // insertion order.
            List<String> entries = new List<String>();
            int i;
            for (i = 0; i < propList.Count; i++)
            {
                entries.Add(propList.GetKey(i));
            }
            if (this.Sort)
            {
                entries.Sort();
            }

            // FileMode.Create truncates an existing file, so the file ends up holding exactly the
            // current collection. An I/O error here passes up to the write method that called
            // save.
            System.IO.FileStream outStream = new System.IO.FileStream(
                propFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);

            System.IO.TextWriter writer = new System.IO.StreamWriter(outStream, System.Text.Encoding.Default);
            for (int j = 0; j < entries.Count; j++)
            {
                String zeile = entries[j] + "=";
                String value = propList.Get(entries[j]);
                // A null value concatenates as an empty string, so it is written as "key=".
                zeile += value;
                writer.WriteLine(zeile);
            }
            writer.Close();
            outStream.Close();
        }

        public void writeInt(String key, Int32 value)
        {
            if (key == null)
            {
                return;
            }
            // Stored and the file rewritten at once; setInt is the variant that only changes
            // memory.
            propList.Set(key, value.ToString());
            this.save();
            
        }

        public void writeLong(String key, Int64 value)
        {
            if (key == null)
            {
                return;
            }
            propList.Set(key, value.ToString());
            this.save();
        }

        /// <summary>
        /// Changes memory only; the value reaches the file with the next write method or removeKey
        /// call.
        /// </summary>
        public void setInt(String key, Int32 value)
        {
            if (key == null)
            {
                return;
            }
            propList.Set(key, value.ToString());

        }

        public Int32 readInt(String key, Int32 defValue)
        {
            if (key == null)
            {
                return defValue;
            }
            String Wert = propList.Get(key);
            if (Wert == null)
            {
                return defValue;
            }
            Int32 z = defValue;
            try
            {
                // Parses with the current culture's number format. Text such as "12abc", or a
                // number beyond Int32 range, fails and yields defValue.
                z = Int32.Parse(Wert);
            }
            catch (Exception)
            {
                return defValue;
            }

            return z;
        }

        public Double readDouble(String key, Double defValue)
        {
            if (key == null)
            {
                return defValue;
            }
            String Wert = propList.Get(key);
            if (Wert == null)
            {
                return defValue;
            }
            // Both separators are turned into the current culture's decimal separator, so a stored
            // "1.5" or "1,5" reads as 1.5 in either kind of culture.
            if ((System.Globalization.NumberFormatInfo.
                CurrentInfo.NumberDecimalSeparator).Equals(","))
            {
                Wert = Wert.Replace('.', ',');
            }
            else
            {
                Wert = Wert.Replace(',', '.');
            }
            Double z = defValue;
            try
            {
                z = Double.Parse(Wert);
            }
            catch (Exception)
            {
                return defValue;
            }
            return z;
        }

        public void writeDouble(String key, Double value)
        {
            // Unlike the other write methods, this one also ignores an empty key.
            if ((key == null) || (key.Length == 0))
            {
                return;
            }
            // ToString uses the current culture, so the text may contain ',' as decimal separator;
            // readDouble converts it back.
            propList.Set(key, value.ToString());
            this.save();
        }

        public Int64 readLong(String key, Int64 defValue)
        {
            if (key == null)
            {
                return defValue;
            }
            String Wert = propList.Get(key);
            if (Wert == null)
            {
                return defValue;
            }
            Int64 z = defValue;
            try
            {
                z = Int64.Parse(Wert);
            }
            catch (Exception)
            {
                return defValue;
            }

            return z;
        }

        public void writeString(String key, String value)
        {
            if (key == null)
            {
                return;
            }
            propList.Set(key, value);
            this.save();
        }

        public void setString(String key, String value)
        {
            if (key == null)
            {
                return;
            }
            propList.Set(key, value);
        }

        public String readString(String key, String defString)
        {
            if (key == null)
            {
                return defString;
            }
            // An entry whose value is null returns defString, the same as a missing one.
            String z = propList.Get(key);
            if (z == null)
            {
                return defString;
            }

            return z;
        }

        public String readString(String key)
        {
            // Returns null for a missing key.
            return this.readString(key, null);
        }

        public void writeBool(String key, bool value)
        {
            if (key == null)
            {
                return;
            }
            propList.Set(key, value.ToString());
            this.save();
        }

        public bool readBool(String key, bool defValue)
        {
            bool z = defValue;
            if (key == null)
            {
                return defValue;
            }
            String Wert = propList.Get(key);
            if (Wert == null)
            {
                return defValue;
            }
            try
            {
                // bool.Parse accepts "True" or "false" in any case. Other text is tried as an
                // integer, where any nonzero number is true, so "1" gives true, "0" false and
                // "yes" defValue.
                z = bool.Parse(Wert);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                try
                {
                    int i = Int32.Parse(Wert);
                    if (i != 0)
                        return true;
                    else
                        return false;
                }
                catch (Exception)
                {
                    return defValue;
                }
            }
            return z;
        }

        public void removeKey(String deletionKey)
        {
            this.removeKey(deletionKey, false);
        }
        /// <param name="removeSubkeys">if true it will delete all subentries
        ///  of the specified directory (recursive)</param>
        public void removeKey(String deletionKey, bool removeSubkeys)
        {
            // Walks backwards so that removing an entry does not shift the indexes still to be
            // visited.
            for (int i = (propList.Count - 1); i >= 0; i--)
            {
                String actualKey = propList.GetKey(i);
                // Matching ignores case. A key is removed only if it equals deletionKey or, when
                // removeSubkeys is true, continues with a '.'. Removing "net" with subkeys takes
                // "net" and "NET.port" but keeps "network".
                if (actualKey.StartsWith(deletionKey, StringComparison.CurrentCultureIgnoreCase))
                {
                    String actualKeyPrefix = actualKey.Substring(deletionKey.Length);
                    if (System.String.IsNullOrEmpty(actualKeyPrefix)
                        || ((actualKeyPrefix.StartsWith(".")) && (removeSubkeys != false)))
                    {
                        propList.Remove(actualKey);
                    }
                }
            }
            // The file is rewritten even when nothing was removed.
            this.save();
        }

        public bool containsKey(String key)
        {
            if (key == null)
            {
                return false;
            }
            // A linear scan that ignores case; a key stored with a null value still counts as
            // present.
            for(int i = 0;i < propList.Count;i++)
            {
                if (propList.GetKey(i).Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decrypts an encypted value using the AES algorithm.
        /// </summary>
        public String readEncryptedString(String key, String defString, byte[] aesKey)
        {
            // The plain bytes are decoded as ASCII. A missing entry, text too short to hold the
            // IV, or a failed decryption gives defString.
            String z = null;
            byte[] valuePlainBytes = this.readEncryptedBytes(key, aesKey);
            if(valuePlainBytes != null)
            {
                z = Encoding.ASCII.GetString(valuePlainBytes);
            }
            else
            {
                z= defString;
            }
            return z;
        }

        /// <summary>
        /// Null or empty input gives null instead of throwing. The result is the cipher text with
        /// the six IV bytes interleaved.
        /// </summary>
        public static byte[] encryptBytes(byte[] value, byte[] aesKey)
        {
            
            if((value == null)||(value.Length == 0))
            {
                return null;
            }
            byte[] encryptedBytes = encrypt(value, value.Length, aesKey);
            return encryptedBytes;
        }

        public static String encryptString(String valueString, byte[] aesKey)
        {

            if ((valueString == null) || (valueString.Length == 0))
            {
                return null;
            }
            // Encoding.ASCII turns characters outside ASCII into '?', so such text does not come
            // back unchanged.
            byte[] valueBytes = Encoding.ASCII.GetBytes(valueString);
            byte[] encryptedBytes = encrypt(valueBytes, valueBytes.Length, aesKey);
            string encryptedStr = Cnv.hex2str(encryptedBytes);
            return encryptedStr;
        }

        public static String decryptString(String encryptedStr, byte[] aesKey)
        {
            byte[] plainBytes = decryptString2Bytes(encryptedStr, aesKey);
            if (plainBytes != null)
            {
                return Encoding.ASCII.GetString(plainBytes);
            }
            else
            {
                return null;
            }
        }

        public static byte[] decryptString2Bytes(String encryptedStr, byte[] aesKey)
        {
            byte[] decryptedBytes = null;

            if (encryptedStr != null)
            {
                byte[] encryptedBytes = Cnv.ascii2Bytes(encryptedStr, 0, (encryptedStr.Length / 2));
                if ((encryptedBytes != null) && (encryptedBytes.Length > 0))
                {
                    // Any exception from decryption, such as one from a wrong key or damaged
                    // padding, becomes a null result here.
                    try
                    {
                        decryptedBytes = decrypt(encryptedBytes, aesKey);
                    }
                    catch (Exception)
                    {
                        decryptedBytes = null;
                    }
                }
            }
            return decryptedBytes;
        }

        public byte[] readEncryptedBytes(String key, byte[] aesKey)
        {
            String encryptedString = this.readString(key);
            return decryptString2Bytes(encryptedString, aesKey);
        }

        public void writeEncryptedBytes(String key, byte[] value, byte[] aesKey)
        {
            // A null or empty value or a null key leaves the stored entry unchanged.
            if ((value == null)|| (value.Length==0)|| (aesKey == null))
            {
                return;
            }
            byte[] encryptedBytes = encrypt(value, value.Length, aesKey);
            this.writeString(key, Cnv.hex2str(encryptedBytes));

        }

        public void writeEncryptedString(String key, String valueString, byte[] aesKey)
        {
            // Null or empty text writes nothing, so the previous stored value remains. aesKey is
            // not checked here, so a null key makes encrypt throw ArgumentNullException.
            if ((valueString == null) || (valueString.Length == 0))
            {
                return;
            }
            byte[] valueBytes = Encoding.ASCII.GetBytes(valueString);
            byte[] encryptedBytes = encrypt(valueBytes, valueBytes.Length, aesKey);
            this.writeString(key,Cnv.hex2str(encryptedBytes));

        }

        internal static byte[] encrypt(byte[] plainData, int dataLen, byte[] Key)
        {
	        return encrypt(plainData, 0, dataLen, Key);
        }

        static byte[] encrypt(byte[] plainData, int offset, int dataLen, byte[] Key)
        {
            // Works on a copy of the slice, so the caller's array is not changed by the
            // encryption.
            byte[] plainText = new byte[dataLen];
            Array.Copy(plainData, offset, plainText, 0, dataLen);


            // Use a random IV; its first six bytes are stored with the cipher text
            byte[] IV = new byte[SIZE_AESKEY];
            byte[] ivRandom = new byte[6];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(ivRandom);
            }
            // Only the first six of the 16 IV bytes are random and the other ten stay zero;
            // decrypt rebuilds the same IV from the six stored bytes.
            Array.Copy(ivRandom, IV, ivRandom.Length);
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            byte[] encrypted = null;
            // Cloning lets the clear below wipe only this copy and leave the caller's key array
            // intact.
            Key = (byte[])Key.Clone();
            // Aes.Create defaults to CBC mode with PKCS7 padding, so the cipher text is the plain
            // text rounded up to the next multiple of 16 bytes. A key that is not 16, 24 or 32
            // bytes long makes the Key setter throw.
            using (Aes AESCipher = Aes.Create())
            {
                AESCipher.Key = Key;
                AESCipher.IV = IV;
                ICryptoTransform cryptoTransform = AESCipher.CreateEncryptor(AESCipher.Key, AESCipher.IV);
                byte[] cipherTextEncrypted = PerformCryptography(cryptoTransform, plainText);
                encrypted = addIv(cipherTextEncrypted, IV);
            }
            // Clear our copy of the key
            Array.Clear(Key, 0, Key.Length);
            return encrypted;
        }

        /// <summary>
        /// Places IV bytes 0 to 5 at odd positions 1 to 11, between the first six cipher bytes, and
        /// appends the remaining cipher bytes after position 11. A 16-byte cipher text becomes 22
        /// bytes. At least six input bytes are needed, which AES output always has.
        /// </summary>
        static byte[] addIv(byte[] plainText, byte[] iv)
        {
            byte[] interLeavedPlainText = new byte[plainText.Length + 6];
            interLeavedPlainText[0] = plainText[0];
            interLeavedPlainText[1] = iv[0];
            interLeavedPlainText[2] = plainText[1];
            interLeavedPlainText[3] = iv[1];
            interLeavedPlainText[4] = plainText[2];
            interLeavedPlainText[5] = iv[2];
            interLeavedPlainText[6] = plainText[3];
            interLeavedPlainText[7] = iv[3];
            interLeavedPlainText[8] = plainText[4];
            interLeavedPlainText[9] = iv[4];
            interLeavedPlainText[10] = plainText[5];
            interLeavedPlainText[11] = iv[5];
            Array.Copy(plainText, 6, interLeavedPlainText, 12, plainText.Length - 6);
            return interLeavedPlainText;
        }

        /// <summary>
        /// The inverse of addIv: it fills iv[0] to iv[5] from positions 1, 3, 5, 7, 9 and 11 and
        /// returns the other bytes in order. Input shorter than 12 bytes makes it throw, which
        /// decrypt turns into null.
        /// </summary>
        static byte[] separateIv(byte[] cipherText, ref byte[] iv)
        {
            byte[] separatedCipherText = new byte[cipherText.Length - 6];
            separatedCipherText[0] = cipherText[0];
            iv[0] = cipherText[1];
            separatedCipherText[1] = cipherText[2];
            iv[1] = cipherText[3];
            separatedCipherText[2] = cipherText[4];
            iv[2] = cipherText[5];
            separatedCipherText[3] = cipherText[6];
            iv[3] = cipherText[7];
            separatedCipherText[4] = cipherText[8];
            iv[4] = cipherText[9];
            separatedCipherText[5] = cipherText[10];
            iv[5] = cipherText[11];
            Array.Copy(cipherText, 12, separatedCipherText, 6, cipherText.Length - 12);
            return separatedCipherText;
        }

        static byte[] decrypt(byte[] cipherText1, byte[] Key )
        {
            byte[] IV = new byte[ SIZE_AESKEY];
            byte[] plainText = null;
            byte[] cipherText = null;
            try
            {
                cipherText = separateIv(cipherText1, ref IV);
            }
            catch (Exception)
            {
                return null;
            }
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }


            Key = (byte[])Key.Clone();
            using (Aes AESCipher = Aes.Create())
            {
                AESCipher.Key = Key;
                AESCipher.IV = IV;
                ICryptoTransform cryptoTransform = AESCipher.CreateDecryptor(AESCipher.Key, AESCipher.IV);
                // A wrong key or damaged data usually fails the padding check and throws here;
                // decryptString2Bytes turns that into null.
                plainText = PerformCryptography(cryptoTransform, cipherText);
            }
            // Clear our copy of the key
            Array.Clear(Key, 0, Key.Length);
            return plainText;
        }

        /// <summary>
        /// Streams all bytes through the transform. FlushFinalBlock adds padding when encrypting,
        /// or checks and removes it when decrypting, and only then is the memory stream read. Its
        /// contents replace the 16-byte array made first.
        /// </summary>
        static byte[] PerformCryptography(ICryptoTransform cryptoTransform, byte[] data)
        {
            byte[] transformedData = new byte[SIZE_AESKEY];
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                        cryptoStream.FlushFinalBlock();
                        transformedData = ms.ToArray();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return transformedData;
        }


        // Write any value that supports ToString().
        public void writeValue<T>(string key, T value)
        {
            // A null value throws when T is a reference type, since ToString is called on it.
            // Numbers are formatted with the current culture.
            if ((key == null) || (key.Length == 0))
            {
                return;
            }
            propList.Set(key, value.ToString());
            this.save();
        }
    }
}
