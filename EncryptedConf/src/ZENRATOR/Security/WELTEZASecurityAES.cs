/*
 * Wraps AES with a key and IV derived from a password, and can pass that AES key to another party
 * under an RSA public key. InitAES builds the AES algorithm, and AESEncrypt and AESDecrypt run a
 * CryptoStream over whole buffers with its Key and IV. Because the key and IV depend only on the
 * password, the same password and input always give the same output. For key hand-off,
 * GetAESKeyWithRSAEncryption first calls ImportRSAPublicKey, which must run before Encrypt can use
 * the RSA provider. It then wraps the AES key in RSA blocks.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Collections.Generic;

namespace ZENRATOR.Security
{
    //==========================================
    //Class Name:         WELTEZASecurityAES
    //Class Description:  CSP加解密
    //==========================================
    class WELTEZASecurityAES
    {
        #region 欄位宣告.

        /// <summary>
        /// Null until ImportRSAPublicKey runs; Encrypt dereferences it.
        /// </summary>
        private RSACryptoServiceProvider _clientRSACsp;
        
        //RSA金鑰長度
        private const int _RSA_KEY_LENGTH = 256;

        private string _keyContainerName;

        /// <summary>
        /// Created in InitAES; every AES method reads its Key and IV.
        /// </summary>
        private AesManaged _aesAlg;

        //AES金鑰長度
        private const int _AES_KEY_LENGTH = 32;

        //AES向量長度
        private const int _AES_IV_LENGTH = 32;
        #endregion

        #region 建構子、解構子.

        //==========================================
        //Class Methods:      WELTEZASecurityAES
        //Class Description:  建構子
        //==========================================
        public WELTEZASecurityAES(string pwd)
        {
            InitAES(pwd);
        }
        #endregion

        #region 事件處理程序.

        //==========================================
        //Class Method:       InitAES
        //Class Description:  初始化AES Alg.
        //==========================================
        public void InitAES(string pwd) {
            _keyContainerName = pwd;

            _aesAlg = new AesManaged();
            // PKCS7 always adds padding: a 20-byte input becomes 32 bytes and a 32-byte input
            // becomes 48.
            _aesAlg.Padding = PaddingMode.PKCS7;

            // 256 bits, matching the 32-byte key assigned below.
            _aesAlg.KeySize = _RSA_KEY_LENGTH;

            //MD5 Hash密碼值後密碼長度將會為128bit(16byte)
            byte[] pwdbyte = Encoding.UTF8.GetBytes(pwd);
            byte[] hash = MD5.Create().ComputeHash(pwdbyte);

            List<byte> keyList = new List<byte>();
            keyList.AddRange(hash);
            // Appending the 16-byte hash twice gives 32 bytes, a 256-bit key made of two identical
            // halves.
            keyList.AddRange(hash);

            _aesAlg.Key = keyList.ToArray();
            // The 16-byte hash matches the 128-bit AES block size required for the IV.
            _aesAlg.IV = hash;
        }

        public void ImportRSAPublicKey(byte[] blobPublicKey) {
            CspParameters cspParams = new CspParameters();

            // Default CspParameters let the provider pick its own key container.
            _clientRSACsp = new RSACryptoServiceProvider(cspParams);
            _clientRSACsp.ImportCspBlob(blobPublicKey);
        }

        /// <summary>
        /// Splits the input into blocks of at most 245 bytes and RSA-encrypts each with PKCS#1 v1.5
        /// padding (false). It concatenates the results; for example, 600 bytes become blocks of
        /// 245, 245 and 110.
        /// </summary>
        private byte[] Encrypt(byte[] inputbuffer) {
            byte[] outputbuffer = new byte[0];
            long blocksize = 245;
            long nowposition = 0;
            long nowoutputbufferposition = 0;

            while (nowposition < inputbuffer.Length) {
                //計算是否是最後一個byte block
                if (inputbuffer.Length - nowposition < 245) {
                    blocksize = inputbuffer.Length - nowposition;
                } else {
                    blocksize = 245;
                }

                byte[] tempbuffer = new byte[blocksize];

                //把明文切割成小於245bytes的大小再做加密
                Array.Copy(inputbuffer, nowposition, tempbuffer, 0, blocksize);

                //Encrypt the buffer
                //true參數值代表要用OAEP演算法做加密，OAEP比標準的PKCS#1 V1.5更安全
                byte[] encryptbuffer = _clientRSACsp.Encrypt(tempbuffer, false);

                // Each block is stored in the reverse of the byte order Encrypt returns, so a
                // receiver must reverse it back before RSA decryption.
                Array.Reverse(encryptbuffer);

                //將Encrypt完的明文塞入輸出陣列中
                Array.Resize(ref outputbuffer, encryptbuffer.Length + Convert.ToInt32(nowoutputbufferposition));
                // The output grows by one block per pass, and each ciphertext is appended at the
                // running offset.
                Array.Copy(encryptbuffer, 0, outputbuffer, nowoutputbufferposition, encryptbuffer.Length);

                nowposition = nowposition + blocksize;
                nowoutputbufferposition = nowoutputbufferposition + encryptbuffer.Length;
            }

            return outputbuffer;
        }

        //以 CSP 編匯器申請的RSA公鑰作為對稱 AES 金鑰的傳遞保護
        public bool GetAESKeyWithRSAEncryption(
            byte[] rsaPublicKey,
            out byte[] encryptedKey,
            out byte[] keyIV) {
            this.ImportRSAPublicKey(rsaPublicKey);
            // Only the key is RSA-wrapped; the IV is returned in plain form, and any failure
            // surfaces as an exception instead of false.
            encryptedKey = this.Encrypt(this._aesAlg.Key);
            keyIV = this._aesAlg.IV;

            return true;
        }

        public byte[] AESEncrypt(byte[] inputbuffer)
        {
            byte[] outputbuffer = new byte[0];

            ICryptoTransform encryptor = _aesAlg.CreateEncryptor(_aesAlg.Key, _aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    csEncrypt.Write(inputbuffer, 0, inputbuffer.Length);
                    // FlushFinalBlock writes the padded last block; an empty input still yields 16
                    // bytes.
                    csEncrypt.FlushFinalBlock();
                    // The bytes are taken before the streams are disposed.
                    outputbuffer = msEncrypt.ToArray();
                }
            }

            return outputbuffer;
        }

        public byte[] AESDecrypt(byte[] inputbuffer)
        {
            // Removing the padding never makes the plaintext longer than the ciphertext, so an
            // input-sized buffer is enough.
            byte[] buffer = new byte[inputbuffer.Length];

            ICryptoTransform decryptor = _aesAlg.CreateDecryptor(_aesAlg.Key, _aesAlg.IV);

            using (MemoryStream msDecrypt = new MemoryStream(inputbuffer))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    int length = 0, read;
                    // CryptoStream may return fewer bytes than requested, so the loop keeps
                    // reading until Read returns 0.
                    while ((read = csDecrypt.Read(buffer, length, inputbuffer.Length - length)) > 0)
                        length += read;
                    // Trims to the real length, so a 32-byte ciphertext of 20 bytes of plaintext
                    // yields 20 bytes.
                    byte[] outputbuffer = new byte[length];

                    Array.Copy(buffer, outputbuffer, length);
                    return outputbuffer;
                }
            }
        }
        #endregion
    }
}
