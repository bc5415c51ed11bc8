/*
 * Unpacks a Base64 payload whose first 256 bytes are RSA-encrypted text carrying the DES key and
 * IV; the remaining bytes are DES ciphertext passed to DESHelper.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace lib2
{
    public class RSAHelper
    {
        private static String _key =
            "<RSA_PRIVATE_KEY_XML_PLACEHOLDER>";
        private const int DWKEYSize = 2048;
        private const int Size = DWKEYSize / 8;

        public static string Decrypt(string data)
        {
            var buffer = Convert.FromBase64String(data);
            var bys = buffer.Take(Size).ToArray();
            var encryptDesKey = Encoding.UTF8.GetString(Decrypt(bys, _key));
            // The key is characters 0–7 and the IV is characters 16–23, so the decrypted text
            // needs at least 24 characters.
            var key = encryptDesKey.Substring(0, 8);
            var iv = encryptDesKey.Substring(16, 8);
            var bytes = buffer.Skip(Size).ToArray();
            string result = DESHelper.Instance.DecryptDES(bytes, key, iv);
            return result;
        }

        private static byte[] Decrypt(byte[] b, string key)
        {
            var rsapro = new RSACryptoServiceProvider(DWKEYSize);

            rsapro.FromXmlString(key);

            // false selects PKCS#1 v1.5 padding; errors here and in Base64 decoding are not
            // caught.
            var decryptKey = rsapro.Decrypt(b, false);

            return decryptKey;
        }
    }
}
