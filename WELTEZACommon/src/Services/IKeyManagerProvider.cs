/*
 * Defines a contract for a service that takes RSA-encrypted bytes and returns the decrypted bytes.
 */
using System.Security.Cryptography;

namespace ZENRATOR.Services
{
    public interface IKeyManagerProvider
    {
        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="encryptedData">加密数据</param>
        byte[] RSADecrypt(byte[] encryptedData);
    }
}
