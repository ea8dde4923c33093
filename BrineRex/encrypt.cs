/*
 * Recovers licence text from Base64 ciphertext: PBKDF2 over the password and SALT gives 32 key
 * bytes, and then the next 16 bytes as the IV, for Rijndael. The decrypted bytes are read back as
 * UTF-16 text.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace BrineRex
{
    public partial class BrineRex
    {
        /// <summary>
        /// Reads the licence text: Base64 ciphertext, decrypted with Rijndael whose key and IV are
        /// derived from the password and SALT.
        /// </summary>
        public static class encrypt
        {
            public static string DecryptString(string cipherText, string password)
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Rijndael rijndael = Rijndael.Create())
                using (Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, SALT))
                {
                    rijndael.Key = pdb.GetBytes(32);
                    rijndael.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Leaving this block disposes the CryptoStream, which decrypts and unpads
                        // the final block. A wrong password usually fails there with
                        // CryptographicException, so ms is read only afterwards.
                        using (CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                        }
                        return Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
        }
    }
}
