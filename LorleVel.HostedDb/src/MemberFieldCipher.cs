/*
 * Encrypts member field values on the client and builds the values used to look them up. Text
 * values become the prefix plus Base64 of a packed nonce, tag and ciphertext, and byte values
 * become four magic bytes plus the same packing. Encrypt and EncryptBytes pass through values that
 * already look like envelopes, while Decrypt and DecryptBytes pass through values that do not, so
 * plain and encrypted rows can be read the same way. Canonical normalizes a value before
 * BlindIndex turns it into a keyed HMAC, so values meant to be equal give equal indexes.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.HostedDb;

/// <summary>
/// Client-side member field encryption. AES-256-GCM with a per-value nonce;
/// lookups use an HMAC blind index beside the encrypted value.
/// </summary>
public static class MemberFieldCipher
{
    /// <summary>
    /// Marks text envelopes; the test is ordinal, so a prefix in different case is treated as plain
    /// text.
    /// </summary>
    public const string TextPrefix = "swenc1:";

    public static bool IsEnvelope(string? stored)
    {
        if (string.IsNullOrEmpty(stored)
            || !stored.StartsWith(TextPrefix, StringComparison.Ordinal))
        {
            return false;
        }
        try
        {
            // An envelope needs at least a 12-byte nonce and a 16-byte tag; an empty plaintext
            // gives exactly 28 bytes, which is 40 Base64 characters. Bad Base64 falls to the catch
            // and counts as plain.
            return Convert.FromBase64String(stored[TextPrefix.Length..]).Length >= 12 + 16;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    public static bool IsBinaryEnvelope(byte[]? stored)
    {
        // Same size rule as the text form after the 4 magic bytes, so the shortest binary envelope
        // is 32 bytes.
        return stored is not null
            && stored.Length >= BinaryMagic.Length + 12 + 16
            && stored.AsSpan(0, BinaryMagic.Length).SequenceEqual(BinaryMagic);
    }

    /// <summary>Produces an envelope for a given nonce.</summary>
    public static string EncryptWithNonce(string? plain, MemberFieldKeys keys, byte[] nonce)
    {
        // The caller supplies the nonce, so the same plain text, keys and nonce always give the
        // same envelope.
        if (nonce is null || nonce.Length != 12)
        {
            throw new MemberFieldException("The member data key nonce must be 12 bytes.");
        }
        // Unlike Encrypt, a null input is encrypted as the empty string instead of being returned
        // as null.
        var bytes = EncryptRaw(Encoding.UTF8.GetBytes(plain ?? string.Empty), keys, nonce);
        return TextPrefix + Convert.ToBase64String(bytes);
    }

    public static string? Encrypt(string? plain, MemberFieldKeys keys)
    {
        if (plain is null)
        {
            return null;
        }
        // Keeps Encrypt idempotent: anything that passes the envelope test is returned as is
        // instead of being wrapped twice.
        if (IsEnvelope(plain))
        {
            return plain;
        }
        var bytes = EncryptRaw(Encoding.UTF8.GetBytes(plain), keys);
        return TextPrefix + Convert.ToBase64String(bytes);
    }

    public static string Decrypt(string? stored, MemberFieldKeys keys)
    {
        // Non-envelope values come back unchanged and null becomes the empty string. IsEnvelope
        // has already checked the Base64, so after this point only a wrong key or altered bytes
        // can fail, as a MemberFieldException.
        if (string.IsNullOrEmpty(stored) || !IsEnvelope(stored))
        {
            return stored ?? string.Empty;
        }
        var raw = Convert.FromBase64String(stored[TextPrefix.Length..]);
        var plain = DecryptRaw(raw, keys);
        return Encoding.UTF8.GetString(plain);
    }

    public static byte[]? EncryptBytes(byte[]? plain, MemberFieldKeys keys)
    {
        if (plain is null)
        {
            return null;
        }
        if (IsBinaryEnvelope(plain))
        {
            return plain;
        }
        // The output is the magic bytes followed by nonce, tag and ciphertext; for a 10-byte input
        // that is 4 + 12 + 16 + 10 = 42 bytes.
        var body = EncryptRaw(plain, keys);
        var result = new byte[BinaryMagic.Length + body.Length];
        Buffer.BlockCopy(BinaryMagic, 0, result, 0, BinaryMagic.Length);
        Buffer.BlockCopy(body, 0, result, BinaryMagic.Length, body.Length);
        return result;
    }

    public static byte[]? DecryptBytes(byte[]? stored, MemberFieldKeys keys)
    {
        if (!IsBinaryEnvelope(stored))
        {
            return stored;
        }
        // IsBinaryEnvelope returned true, so stored is not null here; the magic prefix is stripped
        // before unpacking.
        return DecryptRaw(stored![BinaryMagic.Length..], keys);
    }

    public static string BlindIndex(MemberFieldKeys keys, string column, string? canonical)
    {
        var message = "v1|" + MemberColumnPolicy.Unwrap(column).ToLowerInvariant() + "|" + (canonical ?? string.Empty);
        // HMAC-SHA256 gives 32 bytes, which Base64 turns into 44 characters, the width the
        // migration gives blind index columns.
        return Convert.ToBase64String(HMACSHA256.HashData(keys.Hmac, Encoding.UTF8.GetBytes(message)));
    }

    /// <summary>
    /// The order of checks matters: typed booleans and numbers are handled before any text rule, so
    /// only text reaches the true/false, phone and lowercase rules.
    /// </summary>
    public static string Canonical(string column, object? value)
    {
        if (value is null || value is DBNull)
        {
            return string.Empty;
        }
        if (value is bool boolean)
        {
            return boolean ? "1" : "0";
        }
        if (value is byte or sbyte or short or ushort or int or uint or long or ulong)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
        if (value is decimal exact)
        {
            // The format drops trailing zeros and a bare decimal point, so 1.50m and 1.5m both
            // give 1.5.
            return exact.ToString("0.#############################", CultureInfo.InvariantCulture);
        }
        if (value is double or float)
        {
            // Floats go through decimal, so 2.0 gives 2; Convert.ToDecimal throws for NaN,
            // infinity or values beyond the decimal range.
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture)
                .ToString("0.#############################", CultureInfo.InvariantCulture);
        }
        // Text is trimmed, and the words true and false in any case map to the same 1 and 0 as
        // typed booleans.
        var text = (Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty).Trim();
        if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
        {
            return "1";
        }
        if (text.Equals("false", StringComparison.OrdinalIgnoreCase))
        {
            return "0";
        }
        var key = MemberColumnPolicy.Unwrap(column).ToLowerInvariant();
        // Any column whose unwrapped name contains phone, cell or fax keeps only digits, so (555)
        // 123-4567 and 555.123.4567 both give 5551234567.
        if (key.Contains("phone", StringComparison.Ordinal)
            || key.Contains("cell", StringComparison.Ordinal)
            || key.Contains("fax", StringComparison.Ordinal))
        {
            var digits = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (char.IsDigit(c))
                {
                    digits.Append(c);
                }
            }
            return digits.ToString();
        }
        // All other text is lowercased, so lookups ignore case.
        return text.ToLowerInvariant();
    }

    /// <summary>Plain text form of a value.</summary>
    public static string PlainText(object? value)
    {
        // Unlike Canonical, strings come back untrimmed and in their own case, and no column rule
        // applies; only booleans and numbers are normalized.
        if (value is null || value is DBNull)
        {
            return string.Empty;
        }
        if (value is bool boolean)
        {
            return boolean ? "1" : "0";
        }
        if (value is string text)
        {
            return text;
        }
        if (value is decimal exact)
        {
            return exact.ToString("0.#############################", CultureInfo.InvariantCulture);
        }
        if (value is double or float)
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture)
                .ToString("0.#############################", CultureInfo.InvariantCulture);
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>Recognizes expected member field failures in a message or exception chain.</summary>
    public static bool IsExpected(string? message, Exception? ex)
    {
        // Walks the exception and each inner exception; a MemberFieldException or a message with a
        // known phrase counts, and the separate message is checked last.
        for (var current = ex; current is not null; current = current.InnerException)
        {
            if (current is MemberFieldException || IsExpectedText(current.Message))
            {
                return true;
            }
        }
        return IsExpectedText(message);
    }

    private static bool IsExpectedText(string? message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return false;
        }
        // The first phrase appears in the messages that Require and EncryptWithNonce throw.
        return message.Contains("member data key", StringComparison.OrdinalIgnoreCase)
            || message.Contains("Member field encryption", StringComparison.OrdinalIgnoreCase)
            || message.Contains("recovery key", StringComparison.OrdinalIgnoreCase);
    }

    private static byte[] EncryptRaw(byte[] plain, MemberFieldKeys keys)
    {
        Require(keys);
        // A fresh random 12-byte nonce per call means encrypting the same value twice gives
        // different envelopes, which is why lookups go through the blind index.
        return EncryptRaw(plain, keys, RandomNumberGenerator.GetBytes(12));
    }

    private static byte[] EncryptRaw(byte[] plain, MemberFieldKeys keys, byte[] nonce)
    {
        Require(keys);
        var ciphertext = new byte[plain.Length];
        var tag = new byte[16];
        // The 16-byte tag size matches the tag slot in the packed layout and the split in
        // DecryptRaw.
        using var gcm = new AesGcm(keys.Aes, 16);
        gcm.Encrypt(nonce, plain, ciphertext, tag);
        // Packs nonce, then tag, then ciphertext; DecryptRaw and the envelope checks depend on
        // this order and on the 12 and 16 byte widths.
        var output = new byte[nonce.Length + tag.Length + ciphertext.Length];
        Buffer.BlockCopy(nonce, 0, output, 0, nonce.Length);
        Buffer.BlockCopy(tag, 0, output, nonce.Length, tag.Length);
        Buffer.BlockCopy(ciphertext, 0, output, nonce.Length + tag.Length, ciphertext.Length);
        return output;
    }

    private static byte[] DecryptRaw(byte[] packed, MemberFieldKeys keys)
    {
        Require(keys);
        if (packed.Length < 12 + 16)
        {
            throw new MemberFieldException("A member field could not be decrypted.");
        }
        var nonce = packed[..12];
        var tag = packed[12..28];
        var ciphertext = packed[28..];
        var plain = new byte[ciphertext.Length];
        try
        {
            using var gcm = new AesGcm(keys.Aes, 16);
            // Decrypt checks the tag before writing plain text; a wrong key or any changed byte
            // throws, and the catch turns that into a MemberFieldException that IsExpected
            // recognizes.
            gcm.Decrypt(nonce, ciphertext, tag, plain);
            return plain;
        }
        catch (CryptographicException ex)
        {
            throw new MemberFieldException("A member field could not be decrypted.", ex);
        }
    }

    private static void Require(MemberFieldKeys keys)
    {
        // Both the AES-256 key and the HMAC key must be 32 bytes; a missing or wrong-sized key is
        // reported as the key not being on this PC.
        if (keys is null || keys.Aes.Length != 32 || keys.Hmac.Length != 32)
        {
            throw new MemberFieldException("The member data key is not on this PC.");
        }
    }

    /// <summary>
    /// Four ASCII bytes that start every binary envelope.
    /// </summary>
    private static readonly byte[] BinaryMagic = "SWE1"u8.ToArray();
}
