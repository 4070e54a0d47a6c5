/*
 * Builds and reads the JSON form of SettingsData. Three writers share BuildDocument: Serialize
 * blanks secrets, SerializeProtected moves them into a section sealed by SettingsExportCipher, and
 * SerializeForBackup keeps them in plain text. Open classifies incoming text and, when it is
 * sealed, decrypts it and writes the secrets back into the JSON; ApplyDocument then copies that
 * JSON into a SettingsData, handling integration settings and secrets as trimmed strings.
 * "BackupPassword" is removed by each public writer and reader, so it never travels in a file.
 * ValueToPersist and ValueForFile choose between the stored, in-memory and on-screen values of an
 * integration setting.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrineZo.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Result of Open. Json is the document with the sealed section removed and secrets written
    /// back. Secrets holds the decrypted values, or the non-blank ones found in plain text.
    /// </summary>
    public sealed class SettingsFileOpen
    {
        public SettingsFileKind Kind { get; init; }

        /// <summary>
        /// NeedsPassword, Rejected and Invalid results carry empty Json and Secrets and must not be
        /// applied.
        /// </summary>
        public bool CanApply => Kind == SettingsFileKind.Opened || Kind == SettingsFileKind.LegacyPlaintext;

        public bool Includes(string name) => Secrets.ContainsKey(name);

        public string Json { get; init; } = string.Empty;

        public Dictionary<string, string> Secrets { get; init; } = new Dictionary<string, string>(StringComparer.Ordinal);
    }

    public static class SettingsFile
    {
        /// <summary>
        /// When the feature is off, or the on-screen box is blank, the trimmed stored value is
        /// kept; for example, stored " abc " with the feature off gives "abc". Otherwise the choice
        /// goes to MelronorIntegrationDefaults.ValueToStore with the untrimmed inputs.
        /// </summary>
        public static string ValueToPersist(string stored, string displayed, string builtInValue, bool builtInChurch, bool featureOn)
        {
            var quarantined = (stored ?? string.Empty).Trim();

            if (!featureOn)
                return quarantined;

            var entered = (displayed ?? string.Empty).Trim();

            if (entered.Length == 0)
                return quarantined;

            return MelronorIntegrationDefaults.ValueToStore(stored, displayed, builtInValue, builtInChurch);
        }

        public static string ValueForFile(string stored, string inMemory, string displayed, string builtInValue, bool builtInChurch, bool featureOn)
        {
            var quarantined = (stored ?? string.Empty).Trim();
            var active = (inMemory ?? string.Empty).Trim();
            var entered = (displayed ?? string.Empty).Trim();

            // A non-empty stored value wins over the in-memory one. Example: stored "", in-memory
            // "x", displayed "y". With the feature off the result is "x". With it on,
            // ValueToStore("x", "y", …) decides, and a blank answer falls back to "y".
            var value = quarantined.Length > 0 ? quarantined : active;

            if (!featureOn)
            {
                if (value.Length > 0) return value;

                // Feature is off with no value anywhere, so the text box
                // is carried across.
                return entered;
            }

            if (entered.Length > 0)
            {
                // A built-in default the church has not replaced is not
                // carried.
                var resolved = MelronorIntegrationDefaults.ValueToStore(value, entered, builtInValue, builtInChurch);
                if (!string.IsNullOrWhiteSpace(resolved)) return resolved.Trim();

                return entered;
            }

            // Feature on with an empty box keeps the stored or in-memory value.
            return value;
        }

        public static string Serialize(FormApplicationSettings.SettingsData data,
            IReadOnlyDictionary<string, string>? integrationValues = null)
        {
            var jsonObject = BuildDocument(data, integrationValues);
            // Secrets are blanked, and the sealed section is removed if present, so this file
            // carries no credentials.
            SettingsSecretCatalog.Blank(jsonObject);
            jsonObject.Remove("BackupPassword");
            jsonObject.Remove(SettingsExportCipher.PropertyName);

            return jsonObject.ToString(Formatting.Indented);
        }

        // Every credential seals under one password, the integration
        // settings among them. Their plaintext copies are blanked.
        public static string SerializeProtected(FormApplicationSettings.SettingsData data,
            string password,
            IReadOnlyDictionary<string, string>? integrationValues = null,
            IReadOnlyDictionary<string, string>? extraSecrets = null,
            int iterations = SettingsExportCipher.ProductionIterations)
        {
            // Secrets are gathered from the data and the integration settings before Blank empties
            // their plaintext copies. In the reverse order, the sealed section would hold blanks.
            var jsonObject = BuildDocument(data, integrationValues);

            var secrets = SettingsSecretCatalog.FromSettings(data);
            ApplyIntegrationSecrets(jsonObject, secrets);

            // Extra secrets are added last, so they replace same-named entries. Only keys IsSecret
            // accepts are kept, and null values become empty strings.
            if (extraSecrets != null)
                foreach (var pair in extraSecrets)
                    if (SettingsSecretCatalog.IsSecret(pair.Key))
                        secrets[pair.Key] = pair.Value ?? string.Empty;

            SettingsSecretCatalog.Blank(jsonObject);
            jsonObject.Remove("BackupPassword");
            // Seal throws on an empty password or on fewer than one iteration; the exception
            // reaches the caller.
            jsonObject[SettingsExportCipher.PropertyName] = SettingsExportCipher.Seal(secrets, password, iterations);

            return jsonObject.ToString(Formatting.Indented);
        }

        // A church's own backup of its settings. Unlike a settings file,
        // the secrets are not blanked, and the extra keys given are written
        // too.
        public static string SerializeForBackup(FormApplicationSettings.SettingsData data,
            IReadOnlyDictionary<string, string>? extraSecrets = null)
        {
            var jsonObject = BuildDocument(data, null);

            jsonObject.Remove("BackupPassword");
            jsonObject.Remove(SettingsExportCipher.PropertyName);

            // An extra secret replaces the field of the same name only when it is non-empty, so an
            // empty provider key never blanks a stored one.
            if (extraSecrets != null)
                foreach (var pair in extraSecrets)
                    if (SettingsSecretCatalog.IsSecret(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                        jsonObject[pair.Key] = pair.Value;

            return jsonObject.ToString(Formatting.Indented);
        }

        // Opens a settings file, whichever way it is protected. The result
        // says what happened; the caller decides what to show.
        public static SettingsFileOpen Open(string? json, string? password)
        {
            JObject jsonObject;

            try
            {
                // Blank or whitespace text is parsed as "{}", which gives an Opened result with no
                // secrets.
                jsonObject = JObject.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json);
            }
            catch (Exception)
            {
                return new SettingsFileOpen { Kind = SettingsFileKind.Invalid };
            }

            // Retired properties and the backup password are stripped before the sealed section is
            // looked for, so they never reach Json.
            RetiredEmailSettings.RemoveProperties(jsonObject);
            jsonObject.Remove("BackupPassword");

            var sealed_ = jsonObject[SettingsExportCipher.PropertyName];

            // Only a JSON object counts as sealed; a value of any other type falls through to the
            // plain-text reading below.
            if (sealed_ is { Type: JTokenType.Object })
            {
                if (string.IsNullOrEmpty(password))
                    return new SettingsFileOpen { Kind = SettingsFileKind.NeedsPassword };

                if (!SettingsExportCipher.TryOpen(sealed_, password!, out var secrets))
                    return new SettingsFileOpen { Kind = SettingsFileKind.Rejected };

                // PutSecrets writes the non-portable secrets into the document so that
                // ApplyDocument sees them; portable ones stay only in Secrets.
                PutSecrets(jsonObject, secrets);
                jsonObject.Remove(SettingsExportCipher.PropertyName);

                return new SettingsFileOpen
                {
                    Kind = SettingsFileKind.Opened,
                    Json = jsonObject.ToString(Formatting.Indented),
                    Secrets = secrets
                };
            }

            // A file written by Serialize has blanked secrets and reads as Opened. Any non-blank
            // secret string makes it LegacyPlaintext.
            var plain = ReadPlainSecrets(jsonObject);

            return new SettingsFileOpen
            {
                Kind = plain.Count > 0 ? SettingsFileKind.LegacyPlaintext : SettingsFileKind.Opened,
                Json = jsonObject.ToString(Formatting.Indented),
                Secrets = plain
            };
        }

        public static void ApplyDocument(FormApplicationSettings.SettingsData target, string json,
            bool replaceEmptySecrets = false)
        {
            ArgumentNullException.ThrowIfNull(target);

            // Unlike Open, this throws on text that is not JSON.
            var jsonObject = JObject.Parse(json);
            RetiredEmailSettings.RemoveProperties(jsonObject);
            jsonObject.Remove("BackupPassword");
            jsonObject.Remove(SettingsExportCipher.PropertyName);
            var incoming = jsonObject.ToObject<FormApplicationSettings.SettingsData>() ?? new FormApplicationSettings.SettingsData();

            foreach (var field in typeof(FormApplicationSettings.SettingsData).GetFields(
                         System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                // A field that is absent or null in the JSON leaves the target's current value in
                // place.
                var token = jsonObject[field.Name];

                if (token == null || token.Type == JTokenType.Null)
                    continue;

                if (IsIntegrationSetting(field.Name) || SettingsSecretCatalog.IsFieldSecret(field.Name))
                {
                    // A non-string token is kept as its JSON text, so the number 123 becomes
                    // "123".
                    var value = token.Type == JTokenType.String ? token.Value<string>() ?? string.Empty : token.ToString();

                    // An empty value is applied only when the caller asks
                    // for empty secrets to replace the current ones.
                    if (!string.IsNullOrWhiteSpace(value) || replaceEmptySecrets)
                        field.SetValue(target, value.Trim());

                    continue;
                }

                // Every other field takes the value deserialized once into incoming above.
                field.SetValue(target, field.GetValue(incoming));
            }
        }

        public static bool IsIntegrationSetting(string name)
        {
            // An ordinal, case-sensitive linear scan over the short name list.
            foreach (var known in IntegrationSettingNames)
                if (string.Equals(known, name, StringComparison.Ordinal))
                    return true;

            return false;
        }

        static JObject BuildDocument(FormApplicationSettings.SettingsData data,
            IReadOnlyDictionary<string, string>? integrationValues)
        {
            // A null data gives a document of default values rather than an exception.
            var copy = data ?? new FormApplicationSettings.SettingsData();
            var jsonObject = JObject.FromObject(copy);

            foreach (var integrationSetting in IntegrationSettingNames)
            {
                // A missing or non-string value is read as "". A blank value is filled from
                // integrationValues when that map holds a non-blank entry; for example,
                // MuxPlaybackId "" with {MuxPlaybackId: " m1 "} becomes "m1".
                var current = jsonObject[integrationSetting]?.Type == JTokenType.String
                    ? jsonObject[integrationSetting]!.Value<string>() ?? string.Empty
                    : string.Empty;

                if (string.IsNullOrWhiteSpace(current) && integrationValues != null
                    && integrationValues.TryGetValue(integrationSetting, out var fileValue)
                    && !string.IsNullOrWhiteSpace(fileValue))
                    current = fileValue.Trim();

                // Written back in every case, so each listed name appears in the output as a
                // string.
                jsonObject[integrationSetting] = current;
            }

            return jsonObject;
        }

        // Integration settings that count as secrets ride in the protected
        // section. Their plaintext copies are blanked by
        // SettingsSecretCatalog.Blank.
        static void ApplyIntegrationSecrets(JObject document,
            Dictionary<string, string> secrets)
        {
            foreach (var integrationSetting in IntegrationSettingNames)
            {
                if (!SettingsSecretCatalog.IsFieldSecret(integrationSetting))
                    continue;

                var token = document[integrationSetting];
                var value = token is { Type: JTokenType.String }
                    ? token.Value<string>() ?? string.Empty
                    : string.Empty;

                // An empty value adds nothing and leaves any entry FromSettings put there for the
                // same name.
                if (!string.IsNullOrEmpty(value))
                    secrets[integrationSetting] = value;
            }
        }

        static void PutSecrets(JObject document, IReadOnlyDictionary<string, string> secrets)
        {
            foreach (var pair in secrets)
            {
                // Portable keys are skipped so they stay out of the document. Of the rest, only
                // keys IsSecret accepts are written, with null values becoming "".
                if (SettingsSecretCatalog.IsPortable(pair.Key)) continue;
                if (SettingsSecretCatalog.IsSecret(pair.Key))
                    document[pair.Key] = pair.Value ?? string.Empty;
            }
        }

        static Dictionary<string, string> ReadPlainSecrets(JObject document)
        {
            var found = new Dictionary<string, string>(StringComparer.Ordinal);

            foreach (var property in document.Properties())
            {
                if (!SettingsSecretCatalog.IsSecret(property.Name)) continue;

                if (property.Value.Type == JTokenType.String)
                {
                    var value = property.Value.Value<string>();

                    // Only non-blank string values count, and they are trimmed; a blanked secret
                    // is not reported as found.
                    if (!string.IsNullOrWhiteSpace(value))
                        found[property.Name] = value!.Trim();
                }
            }

            return found;
        }

        /// <summary>
        /// Built with nameof, so renaming a SettingsData field also renames its JSON key, and old
        /// files with the former key then no longer match.
        /// </summary>
        public static readonly string[] IntegrationSettingNames =
        {
            nameof(FormApplicationSettings.SettingsData.MuxPlaybackId),
            nameof(FormApplicationSettings.SettingsData.BrevoApiKey),
            nameof(FormApplicationSettings.SettingsData.TwilioAccountSid),
            nameof(FormApplicationSettings.SettingsData.TwilioAuthToken),
            nameof(FormApplicationSettings.SettingsData.TwilioFromPhoneNumber),
            nameof(FormApplicationSettings.SettingsData.TwilioStudioFlowSid),
            nameof(FormApplicationSettings.SettingsData.GoogleCalendarApiKey)
        };
    }
}
