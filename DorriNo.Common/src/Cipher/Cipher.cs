/*
 * Symmetric string encryption: PBKDF2 turns key, salt and iteration count into a 256-bit Rijndael
 * key and a 16-byte IV; text travels as UTF-8 bytes and ciphertext as Base64. Decrypt recovers the
 * text only with the key, salt and iterations Encrypt used.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorriNo.Common.Cipher
{
    public class Cipher
    {
        public static string Encrypt(string s, byte[] key, byte[] salt, int iterations)
        {
            return Convert.ToBase64String(EncryptOrDecrypt(Encoding.UTF8.GetBytes(s), key, salt, iterations, true));
        }

        public static string Decrypt(string s, byte[] key, byte[] salt, int iterations)
        {
            return new string(Encoding.UTF8.GetChars(EncryptOrDecrypt(Convert.FromBase64String(s), key, salt, iterations, false)));
        }

        private static byte[] EncryptOrDecrypt(byte[] bytes, byte[] key, byte[] salt, int iterations, bool encrypt)
        {
            var result = new byte[0];
            var deriveBytes = new Rfc2898DeriveBytes(key, salt, iterations);
            var rijndael = Rijndael.Create();
            // Key and IV are consecutive outputs of one derivation, so equal inputs always give
            // the same key and IV.
            rijndael.Key = deriveBytes.GetBytes(32);
            rijndael.IV = deriveBytes.GetBytes(16);
            using (var memoryStream = new MemoryStream())
            {
                var transform = encrypt ? rijndael.CreateEncryptor() : rijndael.CreateDecryptor();
                // Disposing the CryptoStream writes the final padded block, so memoryStream is
                // read only after this block.
                using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(bytes, 0, bytes.Length);
                }
                result = memoryStream.ToArray();
            }
            return result;
        }
    }
}
