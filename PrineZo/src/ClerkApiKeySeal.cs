/*
 * Encrypts and decrypts one customer API key with AES-GCM under a 256-bit key that HKDF-SHA256
 * derives from a secret string, normally the password that PasswordFromConnectionString reads out
 * of a MySQL connection string. Protect returns the prefix followed by base64 of nonce, tag and
 * ciphertext, and Open reverses that. Open returns an empty string when the prefix is missing, the
 * base64 is bad, the blob is too short or authentication fails. LooksLikeKey and LastFour only
 * inspect the trimmed plain key and never touch the sealed form.
 */
using MySqlConnector;
using System;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// Seals one customer API key for storage.
    /// Key = AES-GCM key derived from the church's database password + a fixed salt.
    /// Blob = nonce(12) || tag(16) || ciphertext.
    /// </summary>
    public static class ClerkApiKeySeal
    {
        /// <summary>
        /// Marks a sealed value; Open rejects any stored text without it before trying to decode,
        /// so plain or unrelated values come back empty.
        /// </summary>
        const string Prefix = "swg1:";
        /// <summary>
        /// Salt and info are fixed, so one secret always derives the same key; changing either
        /// bytes makes every value sealed earlier unopenable.
        /// </summary>
        static readonly byte[] Salt = Encoding.UTF8.GetBytes("LorleVel-granola-api-key-v1");
        static readonly byte[] Info = Encoding.UTF8.GetBytes("clerk-granola");

        /// <summary>The church's database password — the secret the seal derives from.</summary>
        public static string PasswordFromConnectionString(string connectionString)
        {
            // Blank input yields an empty string, which Protect and Open both treat as having no
            // secret, so they also return empty.
            if (string.IsNullOrWhiteSpace(connectionString))
                return string.Empty;
            // A connection string the builder cannot parse also yields empty instead of throwing.
            try
            {
                return new MySqlConnectionStringBuilder(connectionString).Password ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool LooksLikeKey(string key)
        {
            string trimmed = (key ?? string.Empty).Trim();
            // The key must be longer than the prefix: "grn_" alone fails and "grn_x" passes.
            return trimmed.StartsWith("grn_", StringComparison.Ordinal) && trimmed.Length > 4;
        }

        /// <summary>Last four characters as typed, for the hint display.</summary>
        public static string LastFour(string key)
        {
            string trimmed = (key ?? string.Empty).Trim();
            // A key shorter than four characters gives an empty hint rather than a partial one;
            // "grn_ab12cd" gives "12cd".
            return trimmed.Length < 4 ? string.Empty : trimmed[^4..];
        }

        public static string Protect(string plain, string secret)
        {
            string text = (plain ?? string.Empty).Trim();
            // Only the trimmed text is sealed, so Open hands back the trimmed form; empty text or
            // a missing secret seals to an empty string.
            if (text.Length == 0 || string.IsNullOrEmpty(secret))
                return string.Empty;

            byte[] key = Derive(secret);
            // A fresh random nonce per call, so sealing the same key twice gives different output;
            // MaxSize is 12 bytes, matching the nonceSize that Open expects.
            byte[] nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
            byte[] plaintext = Encoding.UTF8.GetBytes(text);
            // GCM adds no padding, so the ciphertext is exactly as long as the plaintext.
            byte[] ciphertext = new byte[plaintext.Length];
            byte[] tag = new byte[AesGcm.TagByteSizes.MaxSize];
            using (AesGcm gcm = new AesGcm(key, AesGcm.TagByteSizes.MaxSize))
                gcm.Encrypt(nonce, plaintext, ciphertext, tag);

            // The layout must match Open: bytes 0–11 are the nonce, bytes 12–27 the tag and the
            // rest the ciphertext, so a 40-byte key becomes a 68-byte blob before base64.
            byte[] blob = new byte[nonce.Length + tag.Length + ciphertext.Length];
            Buffer.BlockCopy(nonce, 0, blob, 0, nonce.Length);
            Buffer.BlockCopy(tag, 0, blob, nonce.Length, tag.Length);
            Buffer.BlockCopy(ciphertext, 0, blob, nonce.Length + tag.Length, ciphertext.Length);
            return Prefix + Convert.ToBase64String(blob);
        }

        public static string Open(string stored, string secret)
        {
            if (string.IsNullOrEmpty(stored) || string.IsNullOrEmpty(secret))
                return string.Empty;
            if (!stored.StartsWith(Prefix, StringComparison.Ordinal))
                return string.Empty;
            try
            {
                byte[] blob = Convert.FromBase64String(stored.Substring(Prefix.Length));
                const int nonceSize = 12;
                const int tagSize = 16;
                // A blob needs at least one ciphertext byte after the 28 header bytes; Protect
                // never seals empty text, so a shorter blob cannot be its output.
                if (blob.Length < nonceSize + tagSize + 1)
                    return string.Empty;
                byte[] nonce = blob.AsSpan(0, nonceSize).ToArray();
                byte[] tag = blob.AsSpan(nonceSize, tagSize).ToArray();
                byte[] ciphertext = blob.AsSpan(nonceSize + tagSize).ToArray();
                byte[] plaintext = new byte[ciphertext.Length];

                using AesGcm gcm = new AesGcm(Derive(secret), tagSize);
                // Decrypt throws when the tag does not match, as it does for a wrong secret or
                // altered bytes; the catch turns that, and bad base64, into an empty string.
                gcm.Decrypt(nonce, ciphertext, tag, plaintext);
                return Encoding.UTF8.GetString(plaintext);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        static byte[] Derive(string secret)
        {
            // A 32-byte output gives an AES-256 key.
            return HKDF.DeriveKey(
                HashAlgorithmName.SHA256,
                Encoding.UTF8.GetBytes(secret),
                outputLength: 32,
                salt: Salt,
                info: Info);
        }
    }
}
