/*
 * Encrypts or decrypts one file on disk into another with RijndaelManaged, using the UTF-8 bytes
 * of ExternalDataManager's hash key as both key and IV and streaming one byte at a time. Neither
 * method returns a status: exceptions inside the try are only logged, so the caller cannot tell
 * success from failure by the call itself.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using briraTix.Dalnodex.DataAccess;
using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
    /// ORIGINAL funnctions used to Encrypt and decrypt to FILESYSTEM
    /// https://docs.microsoft.com/en-us/dotnet/api/system.security.cryptography.rijndaelmanaged?view=netframework-4.7.2
    public static class SecureFile
    {
        //Encryption .... Saves the file to File System
        public static void EncryptFile(String inputFile, String outputFileName)
        {
            // The hash key is read before the try, so an exception from getHashKey reaches the
            // caller instead of being logged.
            string hashKey = ExternalDataManager.Instance.getHashKey();

            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {
                    byte[] key = System.Text.Encoding.UTF8.GetBytes(hashKey);
                    byte[] iv = System.Text.Encoding.UTF8.GetBytes(hashKey);

                    // The output is opened with FileMode.Create, which truncates any existing
                    // file, before the input file is opened.
                    using (FileStream fsOutput = new FileStream(outputFileName, FileMode.Create))
                    {
                        using (ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, iv))
                        {
                            using (CryptoStream cs = new CryptoStream(fsOutput, encryptor, CryptoStreamMode.Write))
                            {
                                // The CryptoStream is disposed after this input loop ends, and
                                // that disposal writes the final padded block into fsOutput before
                                // the file closes.
                                using (FileStream fsInput = new FileStream(inputFile, FileMode.Open))
                                {
                                    int data;
                                    while ((data = fsInput.ReadByte()) != -1)
                                        cs.WriteByte((byte)data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Encyption failed " + exception);
            }
        }
        public static void DecryptFile(String inputFile, String outputFile)
        {
            string hashKey = ExternalDataManager.Instance.getHashKey();


            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {
                    byte[] key = System.Text.Encoding.UTF8.GetBytes(hashKey);
                    byte[] iv = System.Text.Encoding.UTF8.GetBytes(hashKey);

                    // The input is opened first, then the output created; the Read-mode
                    // CryptoStream removes the padding, and a wrong key throws on the last block
                    // after earlier bytes may already have been written to fsOutput.
                    using (FileStream fsInput = new FileStream(inputFile, FileMode.Open))
                    {
                        using (FileStream fsOutput = new FileStream(outputFile, FileMode.Create))
                        {
                            using (ICryptoTransform decryptor = myRijndael.CreateDecryptor(key, iv))
                            {
                                using (CryptoStream cs = new CryptoStream(fsInput, decryptor, CryptoStreamMode.Read))
                                {
                                    int data;
                                    while ((data = cs.ReadByte()) != -1)
                                        fsOutput.WriteByte((byte)data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Decryption failed " + exception);
            }
        }
    }
}
