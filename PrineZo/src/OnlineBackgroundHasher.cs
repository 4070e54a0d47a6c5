/*
 * Computes SHA-256 hashes of streams and byte arrays as lowercase hex, compares hashes ignoring
 * case and surrounding whitespace, and computes a progress percentage clamped to 0–100.
 */
namespace PrineZo;

using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>SHA-256 checks for downloaded and cached website backgrounds.</summary>
public static class OnlineBackgroundHasher {
    public static string Sha256Hex(Stream stream) {
        // Hashes the stream from its current position to the end.
        byte[] hash = SHA256.HashData(stream);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static string Sha256Hex(byte[] bytes) {
        // A null array hashes as empty input.
        using var stream = new MemoryStream(bytes ?? Array.Empty<byte>(), writable: false);
        return Sha256Hex(stream);
    }

    public static bool Matches(string actual, string expected) {
        // A blank value on either side never matches, so a missing expected hash fails the check.
        if (string.IsNullOrWhiteSpace(actual) || string.IsNullOrWhiteSpace(expected)) {
            return false;
        }
        return string.Equals(actual.Trim(), expected.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    public static int Percent(long transferred, long expected) {
        if (expected <= 0 || transferred <= 0) {
            return 0;
        }
        if (transferred >= expected) {
            return 100;
        }
        // The multiply is done in long and the result truncates, so 1,999 of 4,000 bytes gives 49.
        return (int)(transferred * 100L / expected);
    }
}
