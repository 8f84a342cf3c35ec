/*
 * Encrypts and decrypts byte arrays with DES in its default mode, using a process-wide key and IV
 * held as strings. Each call builds a fresh provider from the current Key and IV. It pushes the
 * whole input through a CryptoStream that writes into a MemoryStream and returns the collected
 * bytes, or null when the transform raises a CryptographicException. SettingManager calls these
 * methods when its cipher flag is on.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace UtilityLib
{
    public class CipherManager
    {
        #region Static

        /// <summary>
        /// DES takes an 8-byte key and IV, so these strings must encode to exactly 8 ASCII bytes;
        /// otherwise assigning des.Key or des.IV throws outside the try blocks below, and the
        /// exception reaches the caller.
        /// </summary>
        private static string _key = "KEY-HERE";
        private static string _iv = "IV--HERE";

        public static string Key { get { return _key; } set { _key = value; } }

        public static string IV { get { return _iv; } set { _iv = value; } }

        public static byte[] Encrypt(byte[] plaintext)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(Key);
                des.IV = Encoding.ASCII.GetBytes(IV);

                // Create an encryptor to perform the stream transform.
                using (MemoryStream msEncrypt = new MemoryStream())
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    try
                    {
                        csEncrypt.Write(plaintext, 0, plaintext.Length);
                        // Writes the padded last block, without which the output would lack its
                        // tail.
                        csEncrypt.FlushFinalBlock();

                        return msEncrypt.ToArray();
                    }
                    catch (CryptographicException)
                    {
                        return null;
                    }
                }
            }
        }

        public static byte[] Decrypt(byte[] cyphertext)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(Key);
                des.IV = Encoding.ASCII.GetBytes(IV);

                // Create a decrytor to perform the stream transform.
                using (MemoryStream msDecrypt = new MemoryStream())
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    try
                    {
                        csDecrypt.Write(cyphertext, 0, cyphertext.Length);
                        // With a wrong key or damaged input, the padding check here throws, and
                        // that becomes the null result.
                        csDecrypt.FlushFinalBlock();

                        return msDecrypt.ToArray();
                    }
                    catch (CryptographicException)
                    {
                        return null;
                    }
                }
            }
        }

        #endregion
    }
}
