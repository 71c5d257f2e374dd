using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace EvsaZa
{
    /// <summary>
    /// The hardware fingerprint: a 28-byte value of the hash version (byte 0), the flags (byte 1),
    /// 22 bytes of a SHA-256 over the machine's hardware identifiers read through WMI, and a
    /// 4-byte check over the first 24 bytes.
    /// </summary>
    public class WMI
    {
        public const int HashLength = 28;
        private const int CheckOffset = 24;

        private static readonly string[][] identifierQueries =
        {
            new[] { "Win32_Processor", "ProcessorId" },
            new[] { "Win32_BaseBoard", "SerialNumber" },
            new[] { "Win32_BIOS", "SerialNumber" },
        };

        /// <summary>
        /// Fills hash and returns 0; non-zero when the identifiers can't be read (no WMI).
        /// </summary>
        public static int CalcWmiHash(byte[] hash, int version, int flags, string salt)
        {
            if (hash == null || hash.Length < HashLength || version <= 0 || version > 255)
                return 1;

            StringBuilder identifiers = new StringBuilder(version.ToString());
            try
            {
                foreach (string[] query in identifierQueries)
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + query[1] + " FROM " + query[0]))
                    {
                        foreach (ManagementBaseObject item in searcher.Get())
                        {
                            identifiers.Append('|').Append(Convert.ToString(item[query[1]]).Trim());
                        }
                    }
                }
            }
            catch
            {
                return 2;
            }
            identifiers.Append('|').Append(salt);

            byte[] digest;
            using (SHA256 sha = SHA256.Create())
            {
                digest = sha.ComputeHash(Encoding.UTF8.GetBytes(identifiers.ToString()));
            }
            hash[0] = (byte)version;
            hash[1] = (byte)flags;
            Array.Copy(digest, 0, hash, 2, CheckOffset - 2);
            Array.Copy(Check(hash), 0, hash, CheckOffset, HashLength - CheckOffset);
            return 0;
        }

        /// <summary>
        /// False for a damaged or foreign value.
        /// </summary>
        public static bool CheckWmiHash(byte[] hash)
        {
            if (hash == null || hash.Length < HashLength || hash[0] == 0)
                return false;
            byte[] check = Check(hash);
            for (int i = 0; i < check.Length; i++)
            {
                if (hash[CheckOffset + i] != check[i])
                    return false;
            }
            return true;
        }

        public static int GetVersionOfHash(byte[] hash)
        {
            return hash[0];
        }

        public static string HashToHexString(byte[] hash)
        {
            return BitConverter.ToString(hash, 0, HashLength).Replace("-", "");
        }

        /// <summary>
        /// Fills hash from the hex text; what isn't hex leaves the buffer zeroed, so it fails
        /// CheckWmiHash.
        /// </summary>
        public static void HexStringToHash(string hex, byte[] hash)
        {
            Array.Clear(hash, 0, hash.Length);
            hex = hex.Trim();
            if (hex.Length != 2 * HashLength)
                return;
            try
            {
                for (int i = 0; i < HashLength; i++)
                    hash[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            catch (FormatException)
            {
                Array.Clear(hash, 0, hash.Length);
            }
        }

        private static byte[] Check(byte[] hash)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(hash, 0, CheckOffset);
                byte[] check = new byte[HashLength - CheckOffset];
                Array.Copy(digest, check, check.Length);
                return check;
            }
        }
    }
}
