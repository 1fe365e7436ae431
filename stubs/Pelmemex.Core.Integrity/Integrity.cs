/*
 * A stand-in for the maker's separate Pelmemex.Core.Integrity library, which is not served. It
 * holds only what IntegrityCryto calls: Checksum, a hash of a byte array keyed by a password
 * (an HMAC over the named hash algorithm, written as lowercase hex), and Cryptography.EncryptFile,
 * password-based AES encryption of a file (key from PBKDF2 with a random salt; the output holds
 * salt, IV and cipher text). Its hashes and files do not match those of the original library.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pelmemex.Core.Integrity
{
    public class Checksum
    {
        /// <summary>Hash algorithm name, such as MD5, SHA1 or SHA256.</summary>
        public string HashName { get; set; } = "MD5";

        /// <summary>Key of the hash; without one the plain hash is computed.</summary>
        public string Password { get; set; }

        public string CalculateHash(byte[] data)
        {
            HashAlgorithm algorithm = string.IsNullOrEmpty(Password)
                ? HashAlgorithm.Create(HashName)
                : HMAC.Create("HMAC" + HashName);
            if (algorithm == null)
                throw new ArgumentException("Unknown hash algorithm: " + HashName);

            using (algorithm)
            {
                if (algorithm is HMAC hmac)
                    hmac.Key = Encoding.UTF8.GetBytes(Password);

                var sb = new StringBuilder();
                foreach (byte b in algorithm.ComputeHash(data))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    public static class Cryptography
    {
        const int SaltSize = 16;
        const int Iterations = 10000;

        public static void EncryptFile(string inputPath, string outputPath, string password)
        {
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (var keyGen = new Rfc2898DeriveBytes(password, salt, Iterations))
            using (var aes = Aes.Create())
            {
                aes.Key = keyGen.GetBytes(32);
                aes.GenerateIV();

                using (var input = File.OpenRead(inputPath))
                using (var output = File.Create(outputPath))
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        input.CopyTo(crypto);
                }
            }
        }
    }
}
