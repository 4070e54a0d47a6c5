/*
 * Compares SHA-256 checksums as hex text. Normalize drops spaces and dashes and lower-cases, so
 * "AB-CD…" and "abcd…" read alike. Matches requires both sides to be 64 hex digits after that
 * before an ordinal compare. Compute emits the same lower-case form, so a computed hash compares
 * directly.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace PrineZo;

public static class UpdateHash
{
    public static bool IsHexSha256(string? hex)
    {
        var value = Normalize(hex);
        // A 32-byte digest is 64 hex digits; blank input normalizes to "" and fails here.
        if (value.Length != 64)
            return false;

        foreach (var ch in value)
        {
            var digit = ch is >= '0' and <= '9';
            var lower = ch is >= 'a' and <= 'f';
            var upper = ch is >= 'A' and <= 'F';
            if (!digit && !lower && !upper)
                return false;
        }

        return true;
    }

    public static string Normalize(string? hex)
    {
        if (string.IsNullOrWhiteSpace(hex))
            return "";

        return hex.Trim()
            .Replace(" ", "", StringComparison.Ordinal)
            .Replace("-", "", StringComparison.Ordinal)
            .ToLowerInvariant();
    }

    public static string FileSha256(string path)
    {
        using var stream = File.OpenRead(path);
        return Compute(stream);
    }

    public static string Compute(Stream stream)
    {
        var bytes = SHA256.HashData(stream);
        // Lower-cased so it equals Normalize's output character for character.
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    public static bool Matches(string? expectedHex, string? actualHex)
    {
        if (!IsHexSha256(expectedHex) || !IsHexSha256(actualHex))
            return false;

        return string.Equals(Normalize(expectedHex), Normalize(actualHex), StringComparison.Ordinal);
    }
}
