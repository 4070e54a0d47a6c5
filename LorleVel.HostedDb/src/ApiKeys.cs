/*
 * Creates random 32-byte secrets as URL-safe Base64 strings with a prefix: "swk_" for API keys and
 * "sws_" for signup tokens. Secrets are kept only as hex SHA-256 digests of the pepper, a newline
 * and the secret. Matches hashes the candidate the same way and compares the two digests in fixed
 * time.
 */
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.HostedDb;

public static class ApiKeys
{
    public static string Generate()
    {
        return "swk_" + Base64Url(RandomNumberGenerator.GetBytes(32));
    }

    public static string GenerateSignupToken()
    {
        return "sws_" + Base64Url(RandomNumberGenerator.GetBytes(32));
    }

    public static string Hash(string secret, string pepper)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes((pepper ?? string.Empty) + "\n" + (secret ?? string.Empty))));
    }

    public static bool Matches(string secret, string storedHash, string pepper)
    {
        if (string.IsNullOrWhiteSpace(secret) || string.IsNullOrWhiteSpace(storedHash))
        {
            return false;
        }
        try
        {
            byte[] candidate = Convert.FromHexString(Hash(secret, pepper));
            // Hex parsing ignores letter case. A stored value that is not valid hex throws
            // FormatException, which becomes false below.
            byte[] stored = Convert.FromHexString(storedHash.Trim());
            return candidate.Length == stored.Length && CryptographicOperations.FixedTimeEquals(candidate, stored);
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static string Base64Url(byte[] bytes)
    {
        // 32 bytes encode to 44 Base64 characters ending in one '='. Trimming it and swapping '+'
        // and '/' leaves 43 characters that are safe in URLs.
        return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
