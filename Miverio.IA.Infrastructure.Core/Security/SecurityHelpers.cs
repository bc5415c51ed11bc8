/*
 * Hashing and symmetric encryption helpers. Md5 hashes the UTF-8 bytes of the text, treating null
 * as empty, and formats the digest with ByteArrayToHexString, which the file and string MD5
 * helpers also use. AESHelper derives both key and IV from the key string alone, so Encrypt and
 * Decrypt work together only when given the same string. DESCode wraps lib2's DESHelper with fixed
 * key and IV values and carries the ciphertext as Base64 text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using lib2;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>MD5 摘要</summary>
    public static class Md5Helper
    {
        /// <summary>UTF-8 文本的 MD5（32 位小写十六进制）</summary>
        public static string Md5(this string value)
        {
            using (var md5 = MD5.Create())
            {
                return HashCodeHelper.ByteArrayToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }
    }

    public static class HashCodeHelper
    {
        /// <summary>字节数组转为小写十六进制字符串</summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            // Each byte becomes two characters, and x2 pads with a zero, so 0x0A gives "0a". The
            // result is always twice the input length.
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}

namespace Miverio.IA.Infrastructure.Core.Security
{
    /// <summary>
    /// AES（CBC、PKCS7）加解密：由口令 key 导出密钥（SHA256）与初始向量（MD5）。
    /// </summary>
    public static class AESHelper
    {
        public static byte[] Encrypt(string key, byte[] data)
        {
            using (var aes = Create(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                // TransformFinalBlock handles the whole input at once and adds PKCS7 padding, so
                // the output is 1 to 16 bytes longer, a full extra block when the input is already
                // a multiple of 16.
                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public static byte[] Decrypt(string key, byte[] data)
        {
            using (var aes = Create(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static Aes Create(string key)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            var keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            using (var sha = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                // SHA-256 yields 32 bytes, so the cipher runs with a 256-bit key. MD5 yields 16
                // bytes, exactly the AES block size the IV must match.
                aes.Key = sha.ComputeHash(keyBytes);
                aes.IV = md5.ComputeHash(keyBytes);
            }
            return aes;
        }
    }

    /// <summary>
    /// 本程序导出文件（如导图模板）的 DES 加解密，密文为 Base64 文本；基于 lib2 的 DESHelper。
    /// 密钥是本程序自己的，只能解开本程序写出的文件。
    /// </summary>
    public static class DESCode
    {
        private const string Key = "RDtmpl25";
        private const string IV = "RD25tmpl";

        public static string EncryptDES(string text)
        {
            return Convert.ToBase64String(DESHelper.Instance.EncryptDES(text, Key, IV));
        }

        /// <summary>解密失败时为空串</summary>
        public static string DecryptDES(string text)
        {
            // Input that is not valid Base64 throws FormatException here, before DESHelper is
            // reached.
            return DESHelper.Instance.DecryptDES(Convert.FromBase64String(text), Key, IV);
        }
    }
}
