/*
 * Encrypts and decrypts strings with AES under a 256-bit key that Rfc2898DeriveBytes (PBKDF2,
 * 10000 iterations, fixed salt) derives from the password. EncryptText puts a fresh random IV
 * before the cipher text and hex-encodes both; DecryptText splits them apart again, so both calls
 * need the same password.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FTCrypt
{
    /// <summary>
    /// AES with a key derived from the password. The cipher text is hex (IV first), so it can be
    /// put unescaped into a form body and read back from a response.
    /// </summary>
    public class Encryptor
    {
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("FTCrypt.Encryptor");

        public static string EncryptText(string text, string password)
        {
            using (Aes aes = CreateAes(password))
            {
                // A new IV for each call makes two encryptions of the same text differ;
                // DecryptText reads the IV back from the front.
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    // Aes.Create defaults to CBC with PKCS7 padding, so the cipher is the plain
                    // length rounded up to the next full 16-byte block: 5 bytes give 16 and 16
                    // bytes give 32, which with the IV makes 64 or 96 hex digits.
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return ToHex(aes.IV) + ToHex(cipher);
                }
            }
        }

        /// <summary>
        /// Throws on text that isn't the encryption of something with this password.
        /// </summary>
        public static string DecryptText(string text, string password)
        {
            byte[] data = FromHex(text);
            using (Aes aes = CreateAes(password))
            {
                int ivLength = aes.BlockSize / 8;
                // Text of one block or less (16 bytes, 32 hex digits) can't hold both IV and
                // cipher, since even an empty string encrypts to one padding block.
                if (data.Length <= ivLength)
                    throw new CryptographicException("cipher text too short");
                byte[] iv = new byte[ivLength];
                Array.Copy(data, iv, ivLength);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // A wrong password or altered bytes usually end in a padding error, a
                    // CryptographicException.
                    byte[] plain = decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(string password)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }

        private static string ToHex(byte[] bytes)
        {
            // BitConverter writes upper-case digits, and FromHex accepts either case.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private static byte[] FromHex(string hex)
        {
            // Non-hex digits make Convert.ToByte throw FormatException too.
            if (hex.Length % 2 != 0)
                throw new FormatException("odd hex length");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }
    }
}
