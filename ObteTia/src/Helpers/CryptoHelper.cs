/*
 * Encrypts and decrypts strings with AES using one fixed static key, and moves the ciphertext as
 * Base64. The IV is the static default unless a phrase is passed, in which case the phrase's UTF-8
 * bytes become the IV, so both sides must pass the same phrase. GeneratePhrase builds such a
 * phrase from two GUID strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ObteTia.Helpers
{
    public static class CryptoHelper
    {
        private static byte[] key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER1");
        private static byte[] iv = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");

        public static string EncryptToBase64(string content, string phrase = null)
        {
            var localIV = iv;
            // AES needs a 16-byte IV, so a phrase whose UTF-8 form is not 16 bytes makes the IV
            // assignment throw.
            if (!string.IsNullOrEmpty(phrase))
            {
                localIV = Encoding.UTF8.GetBytes(phrase);
            }

            String encryptedContent = null;
            using (var rijndael = new AesManaged())
            {
                rijndael.Key = key;
                rijndael.IV = localIV;

                var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(content);
                        }
                        // The bytes are read only after the writer is disposed, because disposing
                        // it closes the CryptoStream, which writes the final padded block. ToArray
                        // still works on the closed MemoryStream.
                        var encrypted = msEncrypt.ToArray();
                        encryptedContent = Convert.ToBase64String(encrypted, 0, encrypted.Length);
                    }
                }
            }
            return encryptedContent;
        }

        public static string DecryptFromBase64(string encrypted, string phrase = null)
        {
            var localIV = iv;
            if (!string.IsNullOrEmpty(phrase))
            {
                localIV = Encoding.UTF8.GetBytes(phrase);
            }

            String content = null;
            // Throws FormatException for text that is not valid Base64.
            byte[] cipher = Convert.FromBase64String(encrypted);

            using (var rijndael = new AesManaged())
            {
                rijndael.Key = key;
                rijndael.IV = localIV;

                var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
                using (var msDecrypt = new MemoryStream(cipher))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A wrong key or phrase usually surfaces here as a
                            // CryptographicException caused by bad padding.
                            content = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return content;
        }

        public static string GeneratePhrase(string seedGuid, string userGuid)
        {
            // Eight characters from each GUID give 16 ASCII characters, and so 16 bytes. A string
            // shorter than 8 characters throws.
            return seedGuid.Substring(0, 8) + userGuid.Substring(0, 8);
        }
    }
}
