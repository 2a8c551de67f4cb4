using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace LORVETRO.PaymentGateway
{
    // The gateway query-string scheme shared with the pages and programs that call this one:
    // AES-CBC, PKCS7, key = UTF-8 bytes of an appSetting, IV = first 16 bytes of the key, Base64.
    public static class AES
    {
        // AES-256 with AESKey; the result is URL-encoded so that it travels whole in a query string.
        public static string Encrypt(string strPlainText)
        {
            using (Aes aes = Create("AESKey"))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(strPlainText);
                return HttpUtility.UrlEncode(Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length)));
            }
        }

        // AES-256 with AESKey; throws when the text is not such a ciphertext.
        public static string Decrypt(string strCipherText)
        {
            return Decrypt(strCipherText, "AESKey");
        }

        // AES-128 with AESKey16; throws when the text is not such a ciphertext.
        public static string Decrypt16(string strCipherText)
        {
            return Decrypt(strCipherText, "AESKey16");
        }

        private static string Decrypt(string strCipherText, string strKeyName)
        {
            using (Aes aes = Create(strKeyName))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(strCipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create(string strKeyName)
        {
            byte[] key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings[strKeyName]);
            byte[] iv = new byte[16];
            Array.Copy(key, iv, iv.Length);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }
    }
}
