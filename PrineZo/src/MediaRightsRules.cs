using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>What the rights of an item allow on a given day, and the badge or warning they raise.</summary>
    public static class MediaRightsRules
    {
        public const string ExpiredKey = "Media_RightsExpired";
        public const string NoReleaseKey = "Media_RightsNoRelease";
        public const string UnknownKey = "Media_RightsUnknown";

        /// <summary>True when the licence is known, has not run out and allows <paramref name="use"/>.</summary>
        public static bool ClearedFor(MediaRights rights, string use, DateTime today)
        {
            if (rights == null || !WorshipItemCapture.MayUse(rights)) return false;
            if (IsExpired(rights, today)) return false;
            if (NeedsRelease(rights)) return false;
            string wanted = (use ?? string.Empty).Trim();
            if (wanted.Length == 0) return true;
            return (rights.AllowedUses ?? new List<string>())
                .Any(allowed => string.Equals((allowed ?? string.Empty).Trim(), wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The tile badge for an item: expired, or minors shown without a release; empty when none.</summary>
        public static string BadgeKey(MediaItem item, DateTime today)
        {
            MediaRights rights = item?.Rights;
            if (rights == null) return string.Empty;
            if (IsExpired(rights, today)) return ExpiredKey;
            if (NeedsRelease(rights)) return NoReleaseKey;
            return string.Empty;
        }

        /// <summary>The warning line under the rights editor; empty when the rights raise no question.</summary>
        public static string WarningKey(MediaRights rights, DateTime today)
        {
            if (rights == null) return UnknownKey;
            if (IsExpired(rights, today)) return ExpiredKey;
            if (NeedsRelease(rights)) return NoReleaseKey;
            if (!WorshipItemCapture.MayUse(rights)) return UnknownKey;
            return string.Empty;
        }

        static bool IsExpired(MediaRights rights, DateTime today)
            => rights.Expires.HasValue && rights.Expires.Value.Date < today.Date;

        static bool NeedsRelease(MediaRights rights)
            => rights.MinorShown && !rights.ReleaseOnFile;
    }

    /// <summary>Turns media_rights rows into records and normalises a record before it is written.</summary>
    public static class MediaRightsRead
    {
        /// <summary>The row to use when an item has several: the last one read.</summary>
        public static MediaRights Latest(IReadOnlyList<MediaRights> rows)
        {
            if (rows == null || rows.Count == 0) return null;
            return rows[rows.Count - 1];
        }

        /// <summary>One record from the raw column values; a NULL flag reads as false.</summary>
        public static MediaRights Row(string license, string credit, object people, object minor, object release, string uses, DateTime? expires)
        {
            return new MediaRights
            {
                License = VocabularyLicense(license),
                Credit = (credit ?? string.Empty).Trim(),
                PeopleShown = Flag(people),
                MinorShown = Flag(minor),
                ReleaseOnFile = Flag(release),
                AllowedUses = MediaTagText.Parse(uses).ToList(),
                Expires = expires?.Date,
            };
        }

        /// <summary>The record as it will read back from the database: licence in the vocabulary, text trimmed, date only.</summary>
        public static MediaRights ReadBack(MediaRights rights)
        {
            MediaRights value = rights ?? new MediaRights();
            return new MediaRights
            {
                License = VocabularyLicense(value.License),
                Credit = (value.Credit ?? string.Empty).Trim(),
                PeopleShown = value.PeopleShown,
                MinorShown = value.MinorShown,
                ReleaseOnFile = value.ReleaseOnFile,
                AllowedUses = MediaTagText.Parse(MediaTagText.Join(value.AllowedUses)).ToList(),
                Expires = value.Expires?.Date,
            };
        }

        /// <summary>The licence index to save: the current pick when it is a real entry, else the committed one.</summary>
        public static int LicenseToSave(int selectedIndex, int committedIndex)
        {
            if (selectedIndex >= 0 && selectedIndex < MediaRights.Licenses.Length) return selectedIndex;
            if (committedIndex >= 0 && committedIndex < MediaRights.Licenses.Length) return committedIndex;
            return 0;
        }

        static string VocabularyLicense(string license)
        {
            string value = (license ?? string.Empty).Trim();
            if (value.Equals("Church owned", StringComparison.OrdinalIgnoreCase)) value = "Church-owned";
            foreach (string known in MediaRights.Licenses)
            {
                if (string.Equals(known, value, StringComparison.OrdinalIgnoreCase)) return known;
            }
            return MediaRights.Licenses[0];
        }

        static bool Flag(object value)
        {
            switch (value)
            {
                case null: return false;
                case DBNull _: return false;
                case bool b: return b;
                case string s: return s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
                case IConvertible c:
                    try { return Convert.ToInt64(c, CultureInfo.InvariantCulture) != 0; }
                    catch (FormatException) { return false; }
                    catch (InvalidCastException) { return false; }
                default: return false;
            }
        }
    }
}
