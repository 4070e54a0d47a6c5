using System;
using System.Globalization;

namespace PrineZo
{
    /// <summary>What is still needed before OBS or FreeShow may point at a live destination.</summary>
    public enum StreamCredentialMissing
    {
        None,
        ServerUrl,
        StreamKey,
        ServerUrlAndStreamKey,
    }

    /// <summary>
    /// Checks that both the server URL and the stream key exist before anything is written.
    /// </summary>
    public static class StreamCredentialCheck
    {
        /// <summary>Names what is missing.</summary>
        public static StreamCredentialMissing Missing(string serverUrl, string streamKey)
        {
            bool serverBlank = string.IsNullOrWhiteSpace(serverUrl);
            bool keyBlank = string.IsNullOrWhiteSpace(streamKey);
            // Both blank is reported as one combined case, not as two separate answers.
            if (serverBlank && keyBlank)
                return StreamCredentialMissing.ServerUrlAndStreamKey;
            // A missing key is checked before a missing server, so only one of them is named when
            // one is blank.
            if (keyBlank)
                return StreamCredentialMissing.StreamKey;
            if (serverBlank)
                return StreamCredentialMissing.ServerUrl;
            return StreamCredentialMissing.None;
        }

        // The first non blank of the saved setting, the secret settings store,
        // then the value on an open form. The last one matters because an
        // operator can type a key and move to another box without Save.
        /// <summary>The key that should be written, or empty when every source is blank.</summary>
        public static string ResolveStreamKey(string plain, string secret, string openForm)
        {
            // The first non blank source wins and comes back trimmed; "  abc " from the setting
            // gives "abc" even when the others are set.
            if (!string.IsNullOrWhiteSpace(plain))
                return plain.Trim();
            if (!string.IsNullOrWhiteSpace(secret))
                return secret.Trim();
            if (!string.IsNullOrWhiteSpace(openForm))
                return openForm.Trim();
            // Every source blank gives an empty string, never null.
            return "";
        }

        /// <summary>User facing blocker. The templates are resource formats, not hard coded English.</summary>
        public static string EmptyMessage(
            StreamCredentialMissing missing,
            string serviceName,
            string appSettings,
            string streamTab,
            string serviceTab,
            string keyFormat,
            string serverFormat,
            string bothFormat)
        {
            string format;
            switch (missing)
            {
                case StreamCredentialMissing.StreamKey:
                    format = keyFormat;
                    break;
                case StreamCredentialMissing.ServerUrl:
                    format = serverFormat;
                    break;
                case StreamCredentialMissing.ServerUrlAndStreamKey:
                    format = bothFormat;
                    break;
                default:
                    // None or any other value has no format, so the method returns empty and no
                    // message is shown.
                    format = "";
                    break;
            }
            if (format.Length == 0)
                return "";
            // Placeholders 0 to 3 are the service name, Application Settings, the stream tab and
            // the service tab, in that order.
            return string.Format(CultureInfo.CurrentCulture, format,
                serviceName, appSettings, streamTab, serviceTab);
        }

        /// <summary>Preferred feedback when a destination name can be shown.</summary>
        public static string ConnectFailedMessage(string serviceName, string appSettings, string streamTab, string format)
        {
            // A null format becomes empty, so the result is an empty string instead of an
            // exception.
            return string.Format(CultureInfo.CurrentCulture, format ?? "",
                serviceName, appSettings, streamTab);
        }
    }
}
