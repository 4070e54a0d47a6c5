/*
 * Reads a JSON version report and decides whether it meets the version floor. The checks run in
 * order and the first one that passes wins: an API version whose whole part is at least 1, then an
 * application version string of 7.9 or later, then the first number found in the host description
 * at 7.9 or later. An empty report, malformed JSON or a root that is not an object yields false.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// Decides whether a ProPresenter version report is one the .pro writer
    /// accepts: an API version of 1 or later, or an application version of
    /// 7.9 or later.
    ///
    /// An unparseable version is not accepted.
    /// </summary>
    public static class ProPresenterVersionGate
    {
        public static bool IsTested(string versionJson)
        {
            if (string.IsNullOrWhiteSpace(versionJson)) return false;

            try
            {
                using JsonDocument doc = JsonDocument.Parse(versionJson);
                JsonElement root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object) return false;

                // The API version may be reported as a number (e.g. 7.17) or a string.
                if (TryApiVersion(root, out int api, out _) && api >= 1) return true;
                // Only the first application-version key whose text parses is compared, so an old
                // value there falls through to the host-description check.
                if (TryAppVersion(root, out int major, out int minor) && NewEnough(major, minor)) return true;

                // The host description carries the version inside free text.
                if (TryDescribedVersion(root, out int describedMajor, out int describedMinor) && NewEnough(describedMajor, describedMinor)) return true;
            }
            catch (JsonException)
            {
                // Malformed JSON reads as not accepted rather than throwing to the caller.
                return false;
            }

            return false;
        }

        private static bool TryApiVersion(JsonElement root, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            if (!root.TryGetProperty("api_version", out JsonElement v)) return false;
            if (v.ValueKind == JsonValueKind.Number && v.TryGetDouble(out double d) && d >= 0)
            {
                major = (int)Math.Floor(d);
                // The minor part is one rounded decimal digit, so 7.17 gives major 7 and minor 2
                // (1.7 rounded). 1.5 gives major 1 and minor 5.
                minor = (int)Math.Round((d - major) * 10, MidpointRounding.AwayFromZero);
                return true;
            }
            return v.ValueKind == JsonValueKind.String && SplitVersion(v.GetString()!, out major, out minor);
        }

        private static bool TryDescribedVersion(JsonElement root, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            if (!root.TryGetProperty("host_description", out JsonElement hd)) return false;
            if (hd.ValueKind != JsonValueKind.String) return false;

            // Only the first digit run counts, so "ProPresenter 7.9.1" yields 7 and 9. A text with
            // no dot yields minor 0.
            Match m = Regex.Match(hd.GetString() ?? string.Empty, @"(\d+)(?:\.(\d+))?");
            if (!m.Success) return false;
            // NumberStyles.None rejects signs and surrounding spaces, and an overflowing number
            // fails the parse.
            if (!int.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out major)) return false;
            if (m.Groups[2].Success) int.TryParse(m.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out minor);
            return true;
        }

        private static bool NewEnough(int major, int minor)
        {
            // 8.0 and 7.10 pass because 10 is at least 9. 7.8 fails.
            if (major > 7) return true;
            return major == 7 && minor >= 9;
        }

        /// <summary>
        /// A "major.minor[.patch]" version string, read leniently over a few
        /// field names.
        /// </summary>
        private static bool TryAppVersion(JsonElement root, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            // Keys are tried in this priority order, and the first one that splits wins.
            foreach (string key in new[] { "application_version", "propresenter_version", "version" })
            {
                if (root.TryGetProperty(key, out JsonElement v)
                    && v.ValueKind == JsonValueKind.String
                    && SplitVersion(v.GetString()!, out major, out minor))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool SplitVersion(string text, out int major, out int minor)
        {
            major = 0;
            minor = 0;
            string v = (text ?? string.Empty).Trim();
            if (v.Length == 0) return false;

            // "7.9.1" gives 7 and 9. "7" gives minor 0. "7.x" still succeeds with minor 0 because
            // a failed minor parse is ignored. "v7.9" fails at the major part.
            string[] parts = v.Split('.');
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out major))
                return false;
            if (parts.Length > 1)
                int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor);
            return true;
        }
    }
}
