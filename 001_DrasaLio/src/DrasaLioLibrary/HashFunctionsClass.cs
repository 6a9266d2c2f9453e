using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using System.Security.Cryptography;
using System.Text;

namespace DrasaLio.Library
{
    /// <summary>
    /// https://stackoverflow.com/questions/18648084/rfc2898derivebytes-vs-pbkdf2-with-sha-256
    /// Storing a Hashsed Password
    /// Retrieve the Salt, hashalgorithm and hash from the database
    /// Compute the hash based on original and salt bytes using either
    /// the SHA256, SHA384, or SHA512 hash algorithm.
    /// </summary>
    public static class HashFunctions
    {
        public static string ComputeHash(string plainText,
                                       string? hashAlgorithm,
                                       byte[]? saltBytes)
        {
            // If salt is not specified, generate it on the fly.
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                var minSaltSize = 4;
                var maxSaltSize = 8;

                // Generate a random number for the size of the salt.
                saltBytes = new byte[RandomNumberGenerator.GetInt32(minSaltSize, maxSaltSize)];

                // Initialize a random number generator.
                var rng = RandomNumberGenerator.Create();

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            var plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            int i;
            for (i = 0; i < plainTextBytes.Length; i++)
            {
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            }

            // Append salt bytes to the resulting array.
            for (var j = 0; j < saltBytes.Length; j++)
            {
                plainTextWithSaltBytes[plainTextBytes.Length + j] = saltBytes[j];
            }

            // Make sure hashing algorithm name is specified.
            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }
            // Initialize appropriate hashing algorithm class.
            System.Security.Cryptography.HashAlgorithm hash = hashAlgorithm.ToUpper() switch
            {
                "SHA1" => System.Security.Cryptography.SHA1.Create(),
                "SHA256" => System.Security.Cryptography.SHA256.Create(),
                "SHA384" => System.Security.Cryptography.SHA384.Create(),
                "SHA512" => System.Security.Cryptography.SHA512.Create(),
                _ => System.Security.Cryptography.MD5.Create()
            };

            // Compute hash value of our plain text with appended salt.
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                                saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (var j = 0; j < hashBytes.Length; j++)
            {
                hashWithSaltBytes[j] = hashBytes[j];
            }

            // Append salt bytes to the result.
            for (var j = 0; j < saltBytes.Length; j++)
            {
                hashWithSaltBytes[hashBytes.Length + j] = saltBytes[j];
            }

            // Convert result into a base64-encoded string.
            return Convert.ToBase64String(hashWithSaltBytes);
        }


        public static string ComputeHash(string plainText, string hashAlgorithm)
        {
            return ComputeHash(plainText, hashAlgorithm, null);
        }

        public static string ComputeHash(string plainText)
        {
            return ComputeHash(plainText, "MD5", null);
        }

        public static bool VerifyHash(string plainText,
                                      string hashAlgorithm,
                                      string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);

            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }

            var hashHashSize = hashAlgorithm.ToUpper() switch
            {
                "SHA1" => 160,
                "SHA256" => 256,
                "SHA384" => 384,
                "SHA512" => 512,
                _ => 128
            };

            // Make sure that the specified hash value is long enough.
            var hashSizeInBytes = hashHashSize / 8;
            if (hashWithSaltBytes.Length < hashSizeInBytes)
            {
                return false;
            }

            // Allocate array to hold original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (var i = 0; i < saltBytes.Length; i++)
            {
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];
            }

            // Compute a new hash string.
            string expectedHashString = ComputeHash(plainText, hashAlgorithm, saltBytes);

            // If the computed hash matches the specified hash,
            // the plain text value must be correct.
            return (hashValue == expectedHashString);
        }

        public static bool VerifyHash(string plainText, string hashValue)
        {
            return VerifyHash(plainText, "MD5", hashValue);
        }

    }
}
