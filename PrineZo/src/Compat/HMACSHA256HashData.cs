/*
 * Computes an HMAC-SHA256 over an array with a disposable HMACSHA256 instance keyed by key.
 */
namespace System.Security.Cryptography;

/// <summary>net48 lacks the static HMACSHA256.HashData.</summary>
internal static class HMACSHA256HashData
{
    extension(HMACSHA256)
    {
        public static byte[] HashData(byte[] key, byte[] source)
        {
            using var hmac = new HMACSHA256(key);
            return hmac.ComputeHash(source);
        }
    }
}
