/*
 * Encrypts and decrypts whole byte arrays in memory with RijndaelManaged, taking both the key and
 * the IV from the UTF-8 bytes of the hash key that ExternalDataManager.Instance supplies.
 * EncryptFile and DecryptFile undo each other only when both run with the same hash key. Each
 * method logs any exception and returns null, so callers must check the result for null.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using briraTix.Dalnodex.DataAccess;

using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
    /// <summary>
    /// //funnctions used to Encrypt and decrypt to MEMORY
    /// https://docs.microsoft.com/en-us/dotnet/api/system.security.cryptography.rijndaelmanaged?view=netframework-4.7.2
    /// </summary>
    public static class InMemorySecureFile
    {
        public static byte[] DecryptFile(byte[] input)
        {
            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {
                    string hashKey = ExternalDataManager.Instance.getHashKey();

                    // With the default 128-bit block the IV must be exactly 16 bytes, and the same
                    // bytes also serve as the key, so the hash key has to encode to 16 UTF-8
                    // bytes; any other length makes CreateDecryptor throw and the method returns
                    // null.
                    byte[] key = System.Text.Encoding.UTF8.GetBytes(hashKey);
                    byte[] iv = System.Text.Encoding.UTF8.GetBytes(hashKey);

                    using (ICryptoTransform decryptor = myRijndael.CreateDecryptor(key, iv))
                    {
                        using (MemoryStream msInput = new MemoryStream(input))
                        {
                            using (MemoryStream mstOuput = new MemoryStream())
                            {
                                using (CryptoStream cs = new CryptoStream(msInput, decryptor, CryptoStreamMode.Read))
                                {
                                    int data;
                                    // In Read mode the CryptoStream decrypts and strips the
                                    // padding as bytes are pulled. A wrong key or truncated
                                    // ciphertext throws a CryptographicException on the final
                                    // block, and the catch turns that into null.
                                    while ((data = cs.ReadByte()) != -1)
                                        mstOuput.WriteByte((byte)data);
                                }
                                return mstOuput.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Decryption failed " + exception);
                return null;
            }
        }

        public static byte[] EncryptFile(byte[] input)
        {
            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {
                    string hashKey = ExternalDataManager.Instance.getHashKey();

                    byte[] key = System.Text.Encoding.UTF8.GetBytes(hashKey);
                    byte[] iv = System.Text.Encoding.UTF8.GetBytes(hashKey);

                    using (ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, iv))
                    {
                        using (MemoryStream msInput = new MemoryStream(input))
                        {
                            using (MemoryStream mstOuput = new MemoryStream())
                            {
                                using (CryptoStream cs = new CryptoStream(mstOuput, encryptor, CryptoStreamMode.Write))
                                {
                                    int data;
                                    while ((data = msInput.ReadByte()) != -1)
                                        cs.WriteByte((byte)data);
                                }
                                // ToArray runs after the CryptoStream's using block has disposed
                                // it, which is when the final padded block is written into
                                // mstOuput; reading inside that block would miss the last bytes.
                                // MemoryStream.ToArray still works after the stream is closed.
                                return mstOuput.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Encyption failed " + exception);
                return null;
            }
        }
    }
}
