using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrineZo
{
    // Which settings names are secrets: they never stay in plain text in an exported settings file,
    // they ride in its protected section instead.
    public static class SettingsSecretCatalog
    {
        public static readonly string[] FieldSecrets =
        {
            nameof(FormApplicationSettings.SettingsData.DatabasePassword),
            nameof(FormApplicationSettings.SettingsData.WordPressAppPassword),
            nameof(FormApplicationSettings.SettingsData.ObsWebSocketPassword),
            nameof(FormApplicationSettings.SettingsData.LiveStreamPptMailboxPassword),
            nameof(FormApplicationSettings.SettingsData.CameraPassword),
            nameof(FormApplicationSettings.SettingsData.CameraCertificatePin),
            nameof(FormApplicationSettings.SettingsData.SermonNotesPassword),
            nameof(FormApplicationSettings.SettingsData.PrayerRequestsPassword),
            nameof(FormApplicationSettings.SettingsData.MuxTokenID),
            nameof(FormApplicationSettings.SettingsData.MuxSecretKey),
            nameof(FormApplicationSettings.SettingsData.MuxStreamKey),
            nameof(FormApplicationSettings.SettingsData.YouTubeStreamKey),
            nameof(FormApplicationSettings.SettingsData.FacebookStreamKey),
            nameof(FormApplicationSettings.SettingsData.VimeoStreamKey),
            nameof(FormApplicationSettings.SettingsData.BrevoApiKey),
            nameof(FormApplicationSettings.SettingsData.TwilioAuthToken),
            nameof(FormApplicationSettings.SettingsData.GoogleCalendarApiKey),
            nameof(FormApplicationSettings.SettingsData.XaiApiKey),
        };

        private static readonly string[] SecretEndings = { "Password", "ApiKey", "SecretKey", "AuthToken", "StreamKey", "Secret", "Pin" };

        public static bool IsFieldSecret(string name) =>
            name != null && FieldSecrets.Contains(name, StringComparer.Ordinal);

        // Secrets kept in their own store (the church secret store), carried by SettingsPortableSecrets.
        public static bool IsPortable(string name) => SettingsPortableSecrets.IsName(name);

        // A field secret, a portable secret, or an extra provider key named like one.
        public static bool IsSecret(string name) =>
            !string.IsNullOrEmpty(name)
            && (IsFieldSecret(name) || IsPortable(name)
                || SecretEndings.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase)));

        // The secret values the settings hold, by field name (empty ones left out).
        public static Dictionary<string, string> FromSettings(FormApplicationSettings.SettingsData data)
        {
            var found = new Dictionary<string, string>(StringComparer.Ordinal);
            if (data == null) return found;
            foreach (var name in FieldSecrets)
            {
                var field = typeof(FormApplicationSettings.SettingsData).GetField(name, BindingFlags.Instance | BindingFlags.Public);
                if (field?.GetValue(data) is string value && value.Length > 0) found[name] = value;
            }
            return found;
        }

        // Blanks every secret property of the document in place.
        public static void Blank(JObject document)
        {
            if (document == null) return;
            foreach (var property in document.Properties().ToList())
                if (IsSecret(property.Name) && property.Value.Type != JTokenType.Object && property.Value.Type != JTokenType.Array)
                    property.Value = string.Empty;
        }
    }
}
