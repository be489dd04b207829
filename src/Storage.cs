using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// The add-in's own files under the user's application data, and the encryption with which
    /// the token request carries the password.
    /// </summary>
    class Storage
    {
        public static string password = "plugin-res-key";

        /// <summary>AES with a key derived from the given one; the random IV leads the Base64 text.</summary>
        public static string Encrypt(string key, string text)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>Writes text to the file name in folder, under the add-in's own folder.</summary>
        public static void Save(string folder, string name, string text)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "frsip_plugin_for_2016") + folder;
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), text);
        }
    }
}
