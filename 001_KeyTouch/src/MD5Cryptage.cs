using System;
using System.Text;
using System.Security.Cryptography;

namespace Braroren.KeyTouch
{
    public static class MD5Cryptage
    {
        /// <summary>
        /// Compute MD5 Hash from input string.
        /// </summary>
        /// <param name="input">
        /// Input string.
        /// </param>
        /// <returns>
        /// A <see cref="System.String"/>
        /// </returns>
        public static string GetMd5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();

            // Encoding.Default depends on the runtime and system, so non-ASCII input may give
            // different bytes, and a different hash, on another machine. A null input throws.
            byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Verify a terms against a given md5 hash.
        /// </summary>
        /// <param name="input">
        /// Input for hash.
        /// </param>
        /// <param name="md5string">
        /// Hash to compare.
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/>
        /// </returns>
        public static bool VerifyMd5Hash(string input, string md5string)
        {
            string hashOfInput = GetMd5Hash(input);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // Ignoring case lets md5string use uppercase hex digits.
            if (comparer.Compare(hashOfInput, md5string) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
