/*
 * Computes an HMAC-SHA1 over a span by copying it to an array and hashing it with a disposable
 * HMACSHA1.
 */
namespace System.Security.Cryptography;

/// <summary>net48 lacks the static HMACSHA1.HashData.</summary>
internal static class HMACSHA1HashData
{
    extension(HMACSHA1)
    {
        public static byte[] HashData(byte[] key, ReadOnlySpan<byte> source)
        {
            using var hmac = new HMACSHA1(key);
            return hmac.ComputeHash(source.ToArray());
        }
    }
}
