using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace B2Sell.Common
{
    public class P21_EncryptDecrypt
    {
        /// <summary>
        /// AES with the key and IV of Web.config's appSettings, Base64 out: the same text always gives the same value.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            using (Aes objAes = Aes.Create())
            {
                objAes.Key = Convert.FromBase64String(ConfigurationManager.AppSettings["EncryptionKey"]);
                objAes.IV = Convert.FromBase64String(ConfigurationManager.AppSettings["EncryptionIV"]);
                byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform objEncryptor = objAes.CreateEncryptor())
                {
                    return Convert.ToBase64String(objEncryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }
    }
}
