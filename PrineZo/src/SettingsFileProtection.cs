/*
 * Seals a dictionary of secrets under a password and opens it again. PBKDF2 with SHA-256 turns the
 * password and a random salt into a 32-byte key, AES-GCM encrypts the compact JSON of the secrets,
 * and the result is a JSON envelope of base64 fields. Seal and TryOpen both filter keys through
 * SettingsSecretCatalog.IsSecret, and TryOpen reports any failure as false rather than throwing.
 * Alongside this sit the password length and strength rules, a test for the expected settings-file
 * messages, and the outcomes of opening a file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    // Every credential that can leave the computer lives in a protected
    // document. A settings file opened with the wrong password fails – it
    // is never half read.
    public static class SettingsExportCipher
    {
        /// <summary>
        /// SettingsFile finds, adds and strips the envelope under this key in the settings JSON.
        /// </summary>
        public const string PropertyName = "protectedSecrets";

        // Slow enough to stop guessing, fast enough to feel instant.
        public const int ProductionIterations = 600000;

        /// <summary>
        /// A 32-byte key selects AES-256. TryOpen refuses envelopes whose salt, nonce or tag has
        /// any length other than these.
        /// </summary>
        const int KeyBytes = 32;
        const int SaltBytes = 16;
        const int NonceBytes = 12;
        const int TagBytes = 16;

        /// <summary>
        /// Written into each envelope and compared exactly on open, so a different name is refused.
        /// </summary>
        const string KdfName = "PBKDF2-SHA256";

        public static JObject Seal(IReadOnlyDictionary<string, string> secrets,
            string password, int iterations)
        {
            if (string.IsNullOrEmpty(password)) throw new ArgumentException("A settings file needs a password.", nameof(password));
            if (iterations < 1) throw new ArgumentOutOfRangeException(nameof(iterations));

            var inner = new JObject();
            if (secrets != null)
                foreach (var pair in secrets)
                    if (SettingsSecretCatalog.IsSecret(pair.Key))
                        inner[pair.Key] = pair.Value ?? string.Empty;

            // Compact JSON of the accepted secrets; null values were stored as empty strings.
            var plain = Encoding.UTF8.GetBytes(inner.ToString(Formatting.None));
            // A fresh salt and nonce are drawn on every call, so sealing the same secrets twice
            // gives different envelopes.
            var salt = RandomNumberGenerator.GetBytes(SaltBytes);
            var nonce = RandomNumberGenerator.GetBytes(NonceBytes);
            var key = DeriveKey(password, salt, iterations);

            // GCM output is the same length as its input; the 16-byte tag is separate.
            var cipher = new byte[plain.Length];
            var tag = new byte[TagBytes];

            try
            {
                using (var aes = new AesGcm(key, TagBytes))
                    aes.Encrypt(nonce, plain, cipher, tag);
            }
            finally
            {
                // Key and plaintext bytes are zeroed even when Encrypt throws.
                CryptographicOperations.ZeroMemory(key);
                CryptographicOperations.ZeroMemory(plain);
            }

            // The iteration count travels with the envelope, so an envelope sealed with 1000
            // iterations opens with 1000, not the production count.
            return new JObject
            {
                ["v"] = 1,
                ["kdf"] = KdfName,
                ["iterations"] = iterations,
                ["salt"] = Convert.ToBase64String(salt),
                ["nonce"] = Convert.ToBase64String(nonce),
                ["ciphertext"] = Convert.ToBase64String(cipher),
                ["tag"] = Convert.ToBase64String(tag)
            };
        }

        public static bool TryOpen(JToken envelope, string password,
            out Dictionary<string, string> secrets)
        {
            // Always non-null; it is empty whenever the method returns false.
            secrets = new Dictionary<string, string>(StringComparer.Ordinal);
            if (envelope is not JObject protectedDocument || string.IsNullOrEmpty(password)) return false;

            try
            {
                if (!string.Equals(protectedDocument.Value<string>("kdf"), KdfName, StringComparison.Ordinal))
                    return false;

                // A missing count reads as 0 and is refused.
                var iterations = protectedDocument.Value<int?>("iterations") ?? 0;
                if (iterations < 1) return false;

                // A missing field becomes an empty array, which fails the length check below; a
                // salt of 0 bytes is not 16.
                var salt = Convert.FromBase64String(protectedDocument.Value<string>("salt") ?? string.Empty);
                var nonce = Convert.FromBase64String(protectedDocument.Value<string>("nonce") ?? string.Empty);
                var cipher = Convert.FromBase64String(protectedDocument.Value<string>("ciphertext") ?? string.Empty);
                var tag = Convert.FromBase64String(protectedDocument.Value<string>("tag") ?? string.Empty);

                if (salt.Length != SaltBytes || nonce.Length != NonceBytes || tag.Length != TagBytes)
                    return false;

                var key = DeriveKey(password, salt, iterations);
                var plain = new byte[cipher.Length];

                try
                {
                    // A wrong password and a corrupted file are the same
                    // failure: the tag does not verify.
                    using (var aes = new AesGcm(key, TagBytes))
                        aes.Decrypt(nonce, cipher, tag, plain);
                }
                finally
                {
                    CryptographicOperations.ZeroMemory(key);
                }

                // Decrypt throws when the tag does not verify, and that exception is caught below.
                // Empty plaintext fails here as invalid JSON.
                var inner = JObject.Parse(Encoding.UTF8.GetString(plain));
                CryptographicOperations.ZeroMemory(plain);

                // Keys IsSecret does not accept are dropped, and non-string values are kept as
                // their JSON text.
                foreach (var property in inner.Properties())
                    if (SettingsSecretCatalog.IsSecret(property.Name))
                        secrets[property.Name] = property.Value.Type == JTokenType.String
                            ? property.Value.Value<string>() ?? string.Empty
                            : property.Value.ToString();

                return true;
            }
            catch (Exception)
            {
                // Cleared so that no partial set of secrets reaches the caller on failure.
                secrets.Clear();
                return false;
            }
        }

        /// <summary>
        /// The same password, salt and count always give the same 32 bytes, which is what lets
        /// TryOpen rebuild the key.
        /// </summary>
        static byte[] DeriveKey(string password, byte[] salt, int iterations)
            => Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, KeyBytes);
    }

    // Strength is shown, never enforced. The length rule is the only one
    // that refuses.
    public static class SettingsExportPassword
    {
        public const int MinimumLength = 12;

        /// <summary>
        /// Null counts as empty, so it never meets the minimum.
        /// </summary>
        public static bool MeetsMinimum(string password)
            => (password ?? string.Empty).Length >= MinimumLength;

        /// <summary>
        /// Examples: "aaaaaaaaaaaa" (12 characters, one class) is Fair. "Password1234" (lower,
        /// upper, digit) is Strong. Any 16 characters are Strong, even with one class.
        /// </summary>
        public static SettingsExportPasswordStrength Measure(string password)
        {
            var text = password ?? string.Empty;
            if (text.Length == 0) return SettingsExportPasswordStrength.Empty;
            if (text.Length < MinimumLength) return SettingsExportPasswordStrength.Short;

            var classes = 0;
            var lower = false; var upper = false; var digit = false; var other = false;
            foreach (var ch in text)
            {
                // Each character counts in one class only, tested in this order; a letter that is
                // neither lower nor upper case counts as other.
                if (char.IsLower(ch)) lower = true;
                else if (char.IsUpper(ch)) upper = true;
                else if (char.IsDigit(ch)) digit = true;
                else other = true;
            }
            if (lower) classes++;
            if (upper) classes++;
            if (digit) classes++;
            if (other) classes++;

            if (text.Length >= 16 || classes >= 2) return SettingsExportPasswordStrength.Strong;
            return SettingsExportPasswordStrength.Fair;
        }

        /// <summary>
        /// Empty and any value not listed map to the empty-hint key.
        /// </summary>
        public static string HintKey(SettingsExportPasswordStrength strength) => strength switch
        {
            SettingsExportPasswordStrength.Short => "SettingsFile_StrengthShort",
            SettingsExportPasswordStrength.Fair => "SettingsFile_StrengthFair",
            SettingsExportPasswordStrength.Strong => "SettingsFile_StrengthStrong",
            _ => "SettingsFile_StrengthEmpty"
        };
    }

    // Tells apart the settings file problems a person can fix themselves.
    public static class SettingsFileProblems
    {
        public static bool IsExpected(string message)
        {
            // Matching is by substring, so these outcomes are recognised only while the messages
            // keep these phrases. Three tests ignore case and two compare exactly.
            if (string.IsNullOrEmpty(message)) return false;

            // These are ordinary outcomes a person can fix. They are shown
            // in words; they are not faults to be logged.
            return message.Contains("settings file password did not match", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Could not write the settings file", StringComparison.Ordinal)
                || message.Contains("Could not read the settings file", StringComparison.Ordinal)
                || message.Contains("settings secret could not be stored", StringComparison.OrdinalIgnoreCase)
                || message.Contains("settings secret could not be read", StringComparison.OrdinalIgnoreCase);
        }
    }

    // What opening a settings file yielded.
    public enum SettingsFileKind
    {
        // Readable, or carrying no credentials worth protecting.
        Opened,

        // Protected and no password supplied.
        NeedsPassword,

        // Protected and the password did not open it.
        Rejected,

        // Readable, but it carries credentials in the open.
        LegacyPlaintext,

        // Not a settings file.
        Invalid
    }
}
