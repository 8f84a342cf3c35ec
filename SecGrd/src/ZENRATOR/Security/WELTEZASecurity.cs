/*
 * Creates a random AES key and IV, hands the key to a peer encrypted under the peer's RSA public
 * key, and then encrypts or decrypts payloads with that key. ImportRSAPublicKey must run before
 * Encrypt, which GetAESKeyWithRSAEncryption ensures; Decrypt instead loads the private key from
 * the named key container. RSA data is processed in fixed chunks whose byte order is reversed on
 * both paths.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ZENRATOR.Security
{
    class WELTEZASecurity
    {
        private RSACryptoServiceProvider _clientRSACsp;
        /// <summary>
        /// Used as the 256-byte RSA block size (a 2048-bit modulus) and, in the constructor, as the
        /// AES key size in bits.
        /// </summary>
        private const int _RSA_KEY_LENGTH = 256;
        private string _keyContainerName;

        private AesManaged _aesAlg;
        private const int _AES_KEY_LENGTH = 32;
        private const int _AES_IV_LENGTH = 16;

        /// <summary>
        /// Constructor
        /// </summary>
        public WELTEZASecurity(string keyContainerName)
        {
            _keyContainerName = keyContainerName;
            _aesAlg = new AesManaged();
            // AesManaged reads 256 as bits, so the generated key is 32 bytes; key and IV stay
            // fixed for the life of the instance.
            _aesAlg.KeySize = _RSA_KEY_LENGTH;
        }

        public void ImportRSAPublicKey(byte[] blobPublicKey)
        {
            CspParameters cspParams = new CspParameters();
            _clientRSACsp = new RSACryptoServiceProvider(cspParams);
            _clientRSACsp.ImportCspBlob(blobPublicKey);
        }

        /// <summary>
        /// Splits input into chunks of 245 bytes, the 256-byte block minus 11 bytes of PKCS#1 v1.5
        /// padding. With a 2048-bit key, 600 bytes go as 245, 245 and 110 and produce 3 × 256 = 768
        /// bytes.
        /// </summary>
        private byte[] Encrypt(byte[] intputbuffer)
        {
            byte[] encrypt = new byte[0];

            long EncryptblockSize = _RSA_KEY_LENGTH - 11;
            long i = 0;
            long Encrypted = 0;
            while (i < intputbuffer.Length)
            {
                if ((intputbuffer.Length - i) < EncryptblockSize)
                {
                    EncryptblockSize = intputbuffer.Length - i;
                }
                else
                {
                    EncryptblockSize = 245;
                }

                byte[] tmpInputBuffer = new byte[EncryptblockSize];
                Array.Copy(intputbuffer, i, tmpInputBuffer, 0, EncryptblockSize);

                byte[] tmpEncrypt = _clientRSACsp.Encrypt(tmpInputBuffer, false);
                // Each ciphertext block is byte-reversed; Decrypt reverses before decrypting, so
                // the two must stay paired.
                Array.Reverse(tmpEncrypt);

                Array.Resize(ref encrypt, tmpEncrypt.Length + Convert.ToInt32(Encrypted));
                Array.Copy(tmpEncrypt, 0, encrypt, Encrypted, tmpEncrypt.Length);

                i = i + EncryptblockSize;
                Encrypted = Encrypted + tmpEncrypt.Length;
            }
            return encrypt;
        }

        /// <summary>
        /// Input must be a whole multiple of 256 bytes, since each pass copies a full block and a
        /// short tail makes Array.Copy throw.
        /// </summary>
        private byte[] Decrypt(byte[] intputbuffer)
        {
            byte[] decrypt = new byte[0];

            CspParameters cspParams = new CspParameters();
            cspParams.KeyContainerName = _keyContainerName;

            RSACryptoServiceProvider serverRSACsp = new RSACryptoServiceProvider(cspParams);

            long DecryptblockSize = _RSA_KEY_LENGTH;
            long j = 0;
            long Decrypted = 0;

            while (j < intputbuffer.Length)
            {
                byte[] tmpInputBuffer = new byte[DecryptblockSize];
                Array.Copy(intputbuffer, j, tmpInputBuffer, 0, DecryptblockSize);
                Array.Reverse(tmpInputBuffer);

                byte[] tmpDecrypt = serverRSACsp.Decrypt(tmpInputBuffer, false);

                Array.Resize(ref decrypt, tmpDecrypt.Length + Convert.ToInt32(Decrypted));
                Array.Copy(tmpDecrypt, 0, decrypt, Decrypted, tmpDecrypt.Length);

                j = j + DecryptblockSize;
                Decrypted = Decrypted + tmpDecrypt.Length;
            }
            serverRSACsp.Dispose();
            return decrypt;
        }

        /// <summary>
        /// Always returns true; a 32-byte AES key fits one RSA chunk, while the IV is returned
        /// unencrypted.
        /// </summary>
        public bool GetAESKeyWithRSAEncryption(byte[] rsaPublicKey, out byte[] encryptedKey, out byte[] keyIV)
        {
            this.ImportRSAPublicKey(rsaPublicKey);
            encryptedKey = this.Encrypt(_aesAlg.Key);
            keyIV = _aesAlg.IV;

            return true;
        }

        public byte[] AESEncrypt(byte[] intputbuffer)
        {
            byte[] encrypt = new byte[0];

            var encryptor = _aesAlg.CreateEncryptor(_aesAlg.Key, _aesAlg.IV);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(intputbuffer, 0, intputbuffer.Length);
                    cs.FlushFinalBlock();

                    encrypt = ms.ToArray();
                    return encrypt;
                }
            }
        }

        public byte[] AESDecrypt(byte[] intputbuffer)
        {
            // With PKCS7 padding plaintext never exceeds ciphertext length, so an input-sized
            // buffer suffices before trimming.
            byte[] decrypt = new byte[intputbuffer.Length];

            var decryptor = _aesAlg.CreateDecryptor(_aesAlg.Key, _aesAlg.IV);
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
    }
}
