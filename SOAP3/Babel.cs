using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalmeDex
{
    public static class Services
    {
        /// <summary>
        /// Encrypts sData with AES-256; the key is derived from the user's password, salted with sKey.
        /// Returns base64 of the random IV followed by the ciphertext.
        /// </summary>
        public static string Babel(string sData, string sPassword, string sKey)
        {
            byte[] salt = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(sKey));
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(sPassword, salt, 10000))
            using (Aes aes = Aes.Create())
            {
                aes.Key = kdf.GetBytes(32);
                aes.GenerateIV();
                MemoryStream ms = new MemoryStream();
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(sData);
                    cs.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
