/*
 * Derives a fixed AES key and IV from a passphrase and uses them to encrypt and decrypt whole byte
 * arrays in memory. The constructor hashes a salted form of the passphrase, built by SaltKey, with
 * MD5 for the key, and hashes the plain passphrase for the IV. The same passphrase therefore
 * always reproduces the same pair, which lets AESDecrypt reverse AESEncrypt across instances.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
namespace SecGrd
{
    class AES
    {
        private AesManaged _aesAlg;
        public AES(string key)
        {
            MD5 md5Cipher = MD5.Create();
            _aesAlg = new AesManaged();

            // MD5 yields 16 bytes, so the key is 128-bit, and the 16-byte IV matches the AES block
            // size.
            _aesAlg.Key = md5Cipher.ComputeHash(Encoding.ASCII.GetBytes(SaltKey(key)));
            _aesAlg.IV = md5Cipher.ComputeHash(Encoding.ASCII.GetBytes(key));
        }

        public byte[] AESEncrypt(byte[] intputbuffer)
        {
            byte[] encrypt = new byte[0];

            ICryptoTransform encryptor = _aesAlg.CreateEncryptor(_aesAlg.Key, _aesAlg.IV);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(intputbuffer, 0, intputbuffer.Length);
                    cs.FlushFinalBlock();

                    encrypt = ms.ToArray();
                }
            }
            return encrypt;
        }

        public byte[] AESDecrypt(byte[] intputbuffer)
        {
            // With the default PKCS7 padding the plaintext is never longer than its ciphertext, so
            // an input-sized buffer is enough and the result is trimmed to the bytes actually
            // read.
            byte[] decrypt = new byte[intputbuffer.Length];

            ICryptoTransform decryptor = _aesAlg.CreateDecryptor(_aesAlg.Key, _aesAlg.IV);

            using (MemoryStream ms = new MemoryStream(intputbuffer))
            {
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    int decryptCount = 0, read;
                    while ((read = cs.Read(decrypt, decryptCount, intputbuffer.Length - decryptCount)) > 0)
                        decryptCount += read;
                    byte[] trimedDecrypt = new byte[decryptCount];
                    Array.Copy(decrypt, trimedDecrypt, decryptCount);

                    return trimedDecrypt;
                }
            }
        }

        /// <summary>
        /// Interleaves growing slices of the key with their lengths: "abcdef" becomes "a1bc2def3".
        /// Characters too few to fill the next slice are appended bare, so "abcd" becomes "a1bc2d",
        /// and an empty key gives an empty string.
        /// </summary>
        private string SaltKey(string key)
        {
            string sResult = string.Empty;
            int j = 1;
            int i = 0;
            int strCount = key.Length;

            while (strCount >= i + j)
            {
                sResult += key.Substring(i, j);
                sResult += j.ToString();

                i = i + j;
                j = j + 1;
            }

            if (strCount > i)
            {
                sResult += key.Substring(i, strCount - i);
            }

            return sResult;
        }
    }
}
