/*
 * Makes, encodes and checks the six-digit time-based codes. A secret is random bytes written as
 * base32; BuildUri wraps it in an otpauth URI for enrolment, and Verify decodes it, reduces the
 * typed code to digits and compares it with CodeAt for the current 30-second counter and its two
 * neighbours. CodeAt runs HMAC-SHA1 over the counter and truncates the hash to six digits. Only
 * constants are shared, so every method is independent.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo.Security;

/// <summary>The six-digit codes a shared authenticator app shows: the shape, the key, and the maths.</summary>
/// <remarks>
/// Written here so no further package is needed. Verifies against the step either side of the clock so a device
/// a few seconds adrift still lets its owner in, and compares the two codes without stopping early.
/// </remarks>
public static class TotpAuthenticator
{
    private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    public const int StepSeconds = 30;

    public const int Digits = 6;

    /// <summary>A fresh 160-bit key, written the way a person reads it.</summary>
    public static string CreateSecret() => ToBase32(RandomNumberGenerator.GetBytes(20));

    public static string BuildUri(string secret, string account, string? issuer)
    {
        // A blank issuer falls back to a fixed name and a blank account to "user"; the joined
        // label is escaped whole, colon included.
        var service = string.IsNullOrWhiteSpace(issuer) ? "LorleVel" : issuer.Trim();
        var label = string.IsNullOrWhiteSpace(account) ? "user" : account.Trim();
        var escapedLabel = Uri.EscapeDataString($"{service}:{label}");
        var escapedIssuer = Uri.EscapeDataString(service);
        return $"otpauth://totp/{escapedLabel}?secret={secret}&issuer={escapedIssuer}&algorithm=SHA1&digits={Digits}&period={StepSeconds}";
    }

    /// <summary>True when the code matches this step or an adjacent one.</summary>
    public static bool Verify(string secret, string? code, DateTime utcNow)
    {
        byte[] key;
        try { key = FromBase32(secret); }
        catch (FormatException) { return false; }
        // A blank secret decodes to no bytes, and so does a single character, since five bits
        // never make a byte.
        if (key.Length == 0) return false;

        // Separators are dropped, so "123 456" becomes "123456"; anything not exactly six digits
        // after that fails.
        var typed = DigitsOnly(code);
        if (typed.Length != Digits) return false;

        // At unix second 59 the counter is 1, so counters 0, 1 and 2 are tried.
        var counter = unix(utcNow) / StepSeconds;
        for (long step = -1; step <= 1; step++)
        {
            // Near the epoch the previous step would be negative and is skipped.
            if (counter + step < 0) continue;
            if (FixedEquals(typed, CodeAt(key, counter + step))) return true;
        }
        return false;
    }

    /// <summary>The code for a given counter. Exposed so the sum can be checked against its own specification.</summary>
    public static string CodeForUnix(byte[] key, long unixSeconds)
    {
        var counter = unixSeconds / StepSeconds;
        return CodeAt(key, counter);
    }

    public static string ToBase32(byte[] data)
    {
        if (data is null || data.Length == 0) return string.Empty;
        // Twenty bytes give (160 + 4) / 5 = 32 characters.
        var output = new StringBuilder((data.Length * 8 + 4) / 5);
        var buffer = 0;
        var bits = 0;
        foreach (var item in data)
        {
            // Older bits fall off the top of the int; only the lowest unread bits are ever masked
            // out, so this is harmless.
            buffer = (buffer << 8) | item;
            bits += 8;
            while (bits >= 5)
            {
                bits -= 5;
                output.Append(Base32Alphabet[(buffer >> bits) & 31]);
            }
        }
        // Leftover bits are padded with zeros on the right; no '=' padding is written.
        if (bits > 0) output.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
        return output.ToString();
    }

    public static byte[] FromBase32(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return Array.Empty<byte>();
        // Lower case, spaces and trailing '=' are all tolerated.
        var cleaned = text.Trim().TrimEnd('=').Replace(" ", string.Empty, StringComparison.Ordinal).ToUpperInvariant();
        var buffer = 0;
        var bits = 0;
        var output = new System.Collections.Generic.List<byte>(cleaned.Length * 5 / 8);
        foreach (var item in cleaned)
        {
            var value = Base32Alphabet.IndexOf(item);
            if (value < 0) throw new FormatException("The authenticator key has a character base32 does not use.");
            buffer = (buffer << 5) | value;
            bits += 5;
            // Fewer than eight trailing bits are dropped rather than turned into a byte.
            if (bits >= 8)
            {
                bits -= 8;
                output.Add((byte)((buffer >> bits) & 255));
            }
        }
        return output.ToArray();
    }

    private static string CodeAt(byte[] key, long counter)
    {
        // The counter goes in as eight big-endian bytes.
        Span<byte> moving = stackalloc byte[8];
        var c = counter;
        for (var i = 7; i >= 0; i--)
        {
            moving[i] = (byte)(c & 255);
            c >>= 8;
        }
        var hash = HMACSHA1.HashData(key, moving);
        // The low nibble of the last byte picks offset 0 to 15, so offset + 3 stays inside the
        // 20-byte hash; 0x7F clears the sign bit.
        var offset = hash[^1] & 0x0F;
        var number =
            ((hash[offset] & 0x7F) << 24) |
            (hash[offset + 1] << 16) |
            (hash[offset + 2] << 8) |
            hash[offset + 3];
        var divisor = 1;
        for (var i = 0; i < Digits; i++) divisor *= 10;
        var value = number % divisor;
        // Leading zeros are kept, so 42 becomes "000042".
        return value.ToString("D" + Digits.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    private static long unix(DateTime utcNow)
    {
        // Local and Unspecified times are converted first, Unspecified being treated as local.
        var moment = utcNow.Kind == DateTimeKind.Utc ? utcNow : utcNow.ToUniversalTime();
        return new DateTimeOffset(moment).ToUnixTimeSeconds();
    }

    private static string DigitsOnly(string? code)
    {
        if (string.IsNullOrWhiteSpace(code)) return string.Empty;
        var output = new StringBuilder(code.Length);
        foreach (var item in code)
        {
            if (item is >= '0' and <= '9') output.Append(item);
        }
        return output.ToString();
    }

    private static bool FixedEquals(string left, string right)
    {
        var a = Encoding.UTF8.GetBytes(left);
        var b = Encoding.UTF8.GetBytes(right);
        // Every byte is compared, however early the first difference falls.
        return a.Length == b.Length && CryptographicOperations.FixedTimeEquals(a, b);
    }
}
