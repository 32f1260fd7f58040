/*
 * Derives a license key from an email address, compares it with the key the user entered, and
 * reads and writes both values under the current user's registry key. The key is produced by
 * encrypting the email with AES in CBC mode, hashing the Base64 ciphertext with SHA-1 and writing
 * the hex digest in dashed groups.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace DragonflyFileSorter
{
    class Serial
    {
        private static string Encrypt(string email)
        {
            string enc1 = email + "Dragonfly";
            string enc2 = "<LICENSE_PASSWORD>";
            string enc3 = "IV_PLACEHOLDER16";

            // The email is both the plaintext here and, with a fixed suffix, the PBKDF2 salt
            // below, so each email gets its own key.
            byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(email);
            byte[] salt = System.Text.Encoding.ASCII.GetBytes(enc1);

            Rfc2898DeriveBytes p = new Rfc2898DeriveBytes(enc2, salt);
            // 32 bytes gives a 256-bit AES key; the default 128-bit block size needs a 16-byte IV.
            byte[] key = p.GetBytes(32);

            RijndaelManaged mn = new RijndaelManaged();
            mn.Mode = CipherMode.CBC;
            // Zero padding adds no length marker, so the ciphertext length is the UTF-8 length
            // rounded up to a multiple of 16 bytes.
            mn.Padding = PaddingMode.Zeros;

            byte[] enc;

            using (MemoryStream ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, mn.CreateEncryptor(key, Encoding.ASCII.GetBytes(enc3)), CryptoStreamMode.Write))
            {
                cs.Write(clearBytes, 0, clearBytes.Length);
                cs.FlushFinalBlock();
                enc = ms.ToArray();
                cs.Close();
                ms.Close();
            }

            string encryptedEmail = System.Convert.ToBase64String(enc);

            // Unicode encode
            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
            // UnicodeEncoding gives UTF-16 little-endian bytes, so the hash covers two bytes for
            // each Base64 character.
            byte[] hashArray = encoding.GetBytes(encryptedEmail);

            byte[] result;
            using (SHA1Managed sha = new SHA1Managed())
            {
                result = sha.ComputeHash(hashArray);
            }

            // SHA-1 yields 20 bytes, written as 40 lowercase hex digits.
            StringBuilder stringBuilder = new StringBuilder(result.Length * 2);

            for (int i = 0; i < result.Length; i++)
            {
                stringBuilder.Append(result[i].ToString("x2"));
            }

            string serial = stringBuilder.ToString();

            // The 40 digits are cut into eight groups of five joined by seven dashes, giving a
            // 47-character key that uses every digit.
            serial = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", serial.Substring(0, 5), serial.Substring(5, 5), serial.Substring(10, 5), serial.Substring(15, 5), serial.Substring(20, 5), serial.Substring(25, 5), serial.Substring(30, 5), serial.Substring(35, 5));

            return serial;
        }

        public static bool CheckRegistered(string email, string key)
        {
            if (email == null || key == null)
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, so the same key typed in upper case
            // does not match.
            if (key == Encrypt(email))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string GetUsername()
        {
            try
            {
                string username = "";

                // Registry.GetValue returns the default "NULL" when the key exists without an
                // Email value, and null when the key is missing; that null makes ToString throw,
                // and the catch turns it into a null result.
                username = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\DragonflyFileSorter", "Email", "NULL").ToString();

                return username;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetKey()
        {
            try
            {
                string key = "";

                // Same lookup as GetUsername, for the Key value.
                key = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\DragonflyFileSorter", "Key", "NULL").ToString();

                return key;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SaveLicense(string email, string key)
        {
            // SetValue creates the registry key if needed; neither value is checked before it is
            // stored.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\DragonflyFileSorter", "Email", email);
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\DragonflyFileSorter", "Key", key);
        }
    }
}
