using System;
using System.Security.Cryptography;
using System.Text;

namespace DalraVo.Security
{
    /// <summary>
    /// AES for the data the game saves: the key is the SHA-256 of the shared secret, and the random
    /// IV is kept in front of the cipher text, all in base64.
    /// </summary>
    public static class DalraVoSecurity
    {
        private const int IVSize = 16;

        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(sharedSecret));
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] data = new byte[IVSize + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, IVSize);
                return Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Throws when the text is not base64, is too short, or was not encrypted with this secret.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(sharedSecret));
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(IVSize), data.AsSpan(0, IVSize)));
            }
        }
    }
}
