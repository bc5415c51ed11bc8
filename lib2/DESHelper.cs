/*
 * Encrypts a string to DES bytes and decrypts such bytes back to a string, with the key and IV
 * taken from the first 8 characters of text arguments. The public overloads turn those characters
 * into UTF-8 bytes for the private stream-based overloads, which catch any failure and return an
 * empty result; Instance is the shared object callers use.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace lib2
{
    public class DESHelper
    {
        public readonly static DESHelper Instance = new DESHelper();
        /// <summary>
        /// key and iv need at least 8 characters, or Substring throws outside the try block;
        /// characters after the eighth are ignored.
        /// </summary>
        public byte[] EncryptDES(string encryptString, string key, string iv)
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            byte[] rgbIV = Encoding.UTF8.GetBytes(iv.Substring(0, 8));
            return EncryptDES(encryptString, rgbKey, rgbIV);
        }

        public string DecryptDES(byte[] inputByteArray, string key, string iv)
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            byte[] rgbIV = Encoding.UTF8.GetBytes(iv.Substring(0, 8));
            return DecryptDES(inputByteArray, rgbKey, rgbIV);
        }

        #region 私有方法

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <param name="rgbKey">加密密钥,要求为8位</param>
        /// <param name="rgbIV">初始化向量,要求为8位</param>
        /// <returns>加密成功返回加密后的字节数组，失败返回空数组</returns>
        private byte[] EncryptDES(string encryptString, byte[] rgbKey, byte[] rgbIV)
        {

            byte[] byteArray = Encoding.UTF8.GetBytes(encryptString);

            try
            {
                var dcsp = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                // The provider's default CBC mode with PKCS7 padding applies, so the output is the
                // UTF-8 length rounded up to a multiple of 8: 5 bytes give 8, and 8 bytes give 16.
                CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(byteArray, 0, byteArray.Length);
                // FlushFinalBlock writes the padded last block, so mStream holds the full
                // ciphertext only after this call.
                cStream.FlushFinalBlock();
                return mStream.ToArray();
            }
            catch
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="inputByteArray">待解密的字节数组</param>
        /// <param name="rgbKey">解密密钥,要求为8位,和加密密钥相同</param>
        /// <param name="rgbIV">初始化向量,要求为8位,和加密时相同</param>
        /// <returns>解密成功返回解密后的字符串，失败返回空串</returns>
        private string DecryptDES(byte[] inputByteArray, byte[] rgbKey, byte[] rgbIV)
        {
            try
            {
                DESCryptoServiceProvider objDESCrypto = new DESCryptoServiceProvider();
                MemoryStream objMemoryStream = new MemoryStream();
                CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDESCrypto.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                objCryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                // Removes the padding here; a wrong key or IV, or an input length that is not a
                // multiple of 8, throws and ends in the empty string.
                objCryptoStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(objMemoryStream.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion 私有方法
    }
}
