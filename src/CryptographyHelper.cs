/*
 * Hashes text with MD5 and returns the digest as 32 uppercase hex characters with the dashes
 * removed.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace RaldeZo
{
    class CryptographyHelper
    {
        public string GenerateMD5(string plainText)
        {
            using (MD5CryptoServiceProvider myMd5 = new MD5CryptoServiceProvider())
            {
                byte[] inputBytes;
                // Encoding.Default is the system's default encoding, so the same text can hash
                // differently where that encoding differs.
                inputBytes = Encoding.Default.GetBytes(plainText);
                return BitConverter.ToString(myMd5.ComputeHash(inputBytes)).Replace("-", "");
            }
        }
    }
}
