using System;
using System.Security.Cryptography;
using System.Text;

namespace Nimble.AppCore.Helpers
{
    public class CryptorEngine
    {
        public const string key = "<ENCRYPTION_KEY>";

        /// <summary>
        /// Encrypt a string using dual encryption method. Return a encrypted cipher Text
        /// </summary>
        /// <param name="toEncrypt">string to be encrypted</param>
        /// <param name="useHashing">use hashing? send to for extra secirity</param>
        /// <param name="privatekey">privateKey/passphrase to use</param>
        /// <returns></returns>
        public static string Encrypt(string toEncrypt, bool useHashing, string privatekey = key)
        {
            // Null or empty input returns an empty string without encrypting, which matches
            // Decrypt's result for empty input.
            if (string.IsNullOrEmpty(toEncrypt)) return string.Empty;
            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            if (useHashing)
            {
                var hashmd5 = new MD5CryptoServiceProvider();
                // An MD5 hash is always 16 bytes, a key length TripleDES accepts, so any
                // passphrase works on this path.
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(privatekey));
                hashmd5.Clear();
            }
            else
            {
                // Without hashing, the passphrase must encode to exactly 16 or 24 UTF-8 bytes, or
                // setting Key throws.
                keyArray = UTF8Encoding.UTF8.GetBytes(privatekey);
            }

            // Decrypt must use the same mode, padding and key derivation. With ECB there is no IV,
            // so equal input and key always give equal output.
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            // PKCS7 pads to whole 8-byte blocks. A 5-byte input becomes 8 bytes, or 12 Base64
            // characters. An 8-byte input becomes 16 bytes, or 24 characters.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Decrypt a string using dual encryption method. Return the decrypted plain Text
        /// </summary>
        /// <param name="cipherString">string to be decrypted</param>
        /// <param name="useHashing">use hashing? send to for extra secirity</param>
        /// <param name="privatekey">privateKey/passphrase to use</param>
        /// <returns></returns>
        public static string Decrypt(string cipherString, bool useHashing, string privatekey = key)
        {

            // Any failure, such as bad Base64, a wrong key or bad padding, returns an empty
            // string, the same as empty input.
            try
            {
                if (string.IsNullOrEmpty(cipherString)) return string.Empty;
                byte[] keyArray = null;
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);

                // useHashing must match the value passed to Encrypt, or the derived key differs.
                if (useHashing)
                {
                    //if hashing was used get the hash code with regards to your key
                    var hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(privatekey));
                    hashmd5.Clear();
                }
                else
                {
                    //if hashing was not implemented get the byte code of the key
                    keyArray = UTF8Encoding.UTF8.GetBytes(privatekey);
                }

                //set the secret key for the tripleDES algorithm
                var tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                //transform the specified region of bytes array to resultArray
                var cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                //Release resources held by TripleDes Encryptor
                tdes.Clear();
                //Return the decrypted data as a readable string
                return UTF8Encoding.UTF8.GetString(resultArray);

            }
            catch (Exception e)
            {
                return string.Empty;
            }

        }
    }
}
