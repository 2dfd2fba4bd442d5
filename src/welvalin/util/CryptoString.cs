/*
 * Encrypts text with AES-CBC under a key that SHA-256 derives once from a constant string. A fresh
 * random IV goes in front of the ciphertext, and the whole is base64-encoded. Decrypt splits that
 * layout apart again.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace welvalin.util
{
    /// <summary>
    /// Reversible encryption of the save files' text (AES, base64).
    /// </summary>
    public static class CryptoString
    {
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("welvalin.util.CryptoString"));

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // EncryptCbc pads with PKCS7 by default, so the ciphertext is always whole 16-byte
                // blocks. For example, 5 bytes of text give 16 bytes of ciphertext, or 32 bytes
                // with the IV, before base64.
                byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                byte[] all = new byte[aes.IV.Length + data.Length];
                aes.IV.CopyTo(all, 0);
                data.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
            }
        }
    }
}
