/*
 * Turns strings into Base64 DES ciphertext and back, using the UTF-8 bytes of the given key and an
 * IV that both methods share. A round trip succeeds only when both calls get the same key text.
 * Both return null for null or empty input and for any failure, so a null result does not say
 * which happened.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public static class Encrypt
    {
        #region "Variables"
        /// <summary>
        /// Eight bytes, the DES block size; changing it stops decryption of anything already
        /// encrypted.
        /// </summary>
        static readonly byte[] IV = new byte[8] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        #endregion
        #region "Methods"
        public static string Decrypt(string stringToDecrypt, string encryptionKey)
        {
            try
            {
                if (string.IsNullOrEmpty(stringToDecrypt))
                {
                    return null;
                }
                // DES takes an 8-byte key, so the key text must encode to exactly 8 UTF-8 bytes;
                // any other length throws when the decryptor is created and ends as null.
                byte[] key = Encoding.UTF8.GetBytes(encryptionKey);
                var objDesProvider = new DESCryptoServiceProvider();
                // Input that is not valid Base64 throws here and returns null.
                byte[] encryptedBytes = Convert.FromBase64String(stringToDecrypt);
                var ms = new MemoryStream();
                var cs = new CryptoStream(ms, objDesProvider.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                cs.Write(encryptedBytes, 0, encryptedBytes.Length);
                // FlushFinalBlock removes the PKCS7 padding and throws when the padding does not
                // check, as usually happens with a wrong key.
                cs.FlushFinalBlock();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypt the Token
        /// </summary>
        /// <param name="stringToEncrypt"></param>
        /// <param name="encryptionKey"></param>
        /// <returns></returns>
        public static string EncryptQueryString(string stringToEncrypt, string encryptionKey)
        {
            try
            {
                if (string.IsNullOrEmpty(stringToEncrypt))
                {
                    return null;
                }
                byte[] key = Encoding.UTF8.GetBytes(encryptionKey);

                var objDesProvider = new DESCryptoServiceProvider();
                byte[] inputData = Encoding.UTF8.GetBytes(stringToEncrypt);
                var ms = new MemoryStream();
                var cs = new CryptoStream(ms, objDesProvider.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                cs.Write(inputData, 0, inputData.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion "Methods"
    }
}
