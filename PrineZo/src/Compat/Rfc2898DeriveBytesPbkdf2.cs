/*
 * Derives PBKDF2 bytes with a disposable Rfc2898DeriveBytes instance using the given hash
 * algorithm. The string overload encodes the password as UTF-8 and then calls the byte overload.
 */
using System.Text;

namespace System.Security.Cryptography;

/// <summary>net48 lacks the static Rfc2898DeriveBytes.Pbkdf2.</summary>
internal static class Rfc2898DeriveBytesPbkdf2
{
    extension(Rfc2898DeriveBytes)
    {
        public static byte[] Pbkdf2(byte[] password, byte[] salt, int iterations, HashAlgorithmName hashAlgorithm, int outputLength)
        {
            using var derive = new Rfc2898DeriveBytes(password, salt, iterations, hashAlgorithm);
            // A new instance's GetBytes returns the first outputLength bytes of the derivation.
            return derive.GetBytes(outputLength);
        }

        public static byte[] Pbkdf2(string password, byte[] salt, int iterations, HashAlgorithmName hashAlgorithm, int outputLength)
            => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, hashAlgorithm, outputLength);
    }
}
