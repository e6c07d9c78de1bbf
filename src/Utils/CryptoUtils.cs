/*
 * Hashing helpers: SHA-256 digests are returned as lowercase hex and HMAC-SHA256 signatures as
 * Base64. The string overloads default to UTF-8, so the same text hashed under another encoding
 * gives a different result.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;

namespace ELROLIN.Payment.Utils
{
    public class CryptoUtils
    {
        public static string Sha256Hex(string data)
            => Sha256Hex(data, Encoding.UTF8);

        public static string Sha256Hex(string data, Encoding encoding)
            => Sha256Hex(encoding.GetBytes(data));

        /// <summary>
        /// A 32-byte digest becomes 64 lowercase hex characters.
        /// </summary>
        public static string Sha256Hex(byte[] bytes)
        {
            using (SHA256 sha = SHA256.Create())
                return Hex.ByteArrayToHexString(sha.ComputeHash(bytes));
        }

        public static string HmacSHA256(string secret, string signData)
            => HmacSHA256(secret, signData, Encoding.UTF8);

        /// <summary>
        /// The HMAC key is the secret's bytes in the given encoding, and the output is Base64, not
        /// hex like the hash methods.
        /// </summary>
        public static string HmacSHA256(string secret, string signData, Encoding encoding)
        {
            string signResult = string.Empty;
            using (var hmac = new HMACSHA256(encoding.GetBytes(secret)))
            {
                hmac.Initialize();
                var _sign = hmac.ComputeHash(encoding.GetBytes(signData));

                // The Base64 of the raw 32-byte MAC, 44 characters long.
                signResult = Convert.ToBase64String(_sign);
            }

            return signResult;
        }
    }
}
