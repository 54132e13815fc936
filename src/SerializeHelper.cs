/*
 * Saves and loads objects with BinaryFormatter, from files or from a byte array. It also encrypts
 * strings with Rijndael, using a key and IV derived from a password.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace RaldeZo {
    public static class SerializeHelper {
        public static void Serialize<T>(T postInfos, string filename) {
            // FileMode.Create overwrites an existing file; every type in the graph must be marked
            // [Serializable] or Serialize throws.
            using (FileStream fs = new FileStream(filename, FileMode.Create)) {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, postInfos);
                fs.Close();
            }
        }

        public static T Deserialize<T>(string filename) {
            T postInfos;

            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream fs = new FileStream(filename, FileMode.Open)) {
                postInfos = (T)bf.Deserialize(fs);
            }

            return postInfos;
        }

        /// <summary>
        /// Used for embedded resources; the cast throws InvalidCastException when the stored object
        /// is not a T.
        /// </summary>
        public static T Deserialize<T>(byte[] file) {
            MemoryStream memoryStream = new MemoryStream(file);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            return (T)binaryFormatter.Deserialize(memoryStream);
        }
    }

    public static class RijndaelEncryption {
        public static string Encrypt(string clearText, string Password) {
            // Text is taken as UTF-16 bytes, so Decrypt must decode with Encoding.Unicode as well.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

            // Key and IV come from the same PasswordDeriveBytes stream: 32 bytes for a 256-bit
            // key, then 16 for the IV. Decrypt must use the same salt and the same call order to
            // get matching values.
            PasswordDeriveBytes pdb =
              new PasswordDeriveBytes(Password, new byte[] {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00});

            return Convert.ToBase64String(Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV) {
            MemoryStream ms = new MemoryStream();

            System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create();

            alg.Key = Key;
            alg.IV = IV;
            // Closing the CryptoStream writes the final padded block; ToArray still works on the
            // closed MemoryStream.
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

            cs.Write(clearData, 0, clearData.Length);
            cs.Close();

            return ms.ToArray();
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV) {
            MemoryStream ms = new MemoryStream();

            System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create();

            alg.Key = Key;
            alg.IV = IV;
            // Decryption runs through a write-mode stream, so the plain bytes collect in ms once
            // the stream is closed.
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();

            return ms.ToArray();
        }

        public static string Decrypt(string cipherText, string Password) {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00});

            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }
    }
}
