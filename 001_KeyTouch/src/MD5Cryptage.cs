using System;
using System.Text;
using System.Security.Cryptography;

namespace Braroren.KeyTouch
{
    public static class MD5Cryptage
    {
        private const int SALT_SIZE = 16;
        private const int HASH_SIZE = 32;
        private const int ITERATIONS = 10000;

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

            byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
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

            if (comparer.Compare(hashOfInput, md5string) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compute a salted PBKDF2 (SHA-256) hash from input string, as "salt:hash" in base 64.
        /// </summary>
        public static string GetSaltedHash(string input)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(input, SALT_SIZE, ITERATIONS, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(pbkdf2.Salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(HASH_SIZE));
            }
        }

        /// <summary>
        /// Verify a terms against a hash given by GetSaltedHash, or against an md5 hash saved before.
        /// </summary>
        public static bool VerifySaltedHash(string input, string hash)
        {
            string[] parts = hash.Split(':');
            if (parts.Length != 2)
            {
                return VerifyMd5Hash(input, hash);
            }
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(input, Convert.FromBase64String(parts[0]), ITERATIONS, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(HASH_SIZE)) == parts[1];
            }
        }
    }
}
