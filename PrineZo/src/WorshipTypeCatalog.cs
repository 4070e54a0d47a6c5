/*
 * Holds the display name and detail text for each worship item kind. Defaults builds the nine
 * built-in rows from localised strings, Merge overlays a saved list onto a fresh copy of those
 * rows, and NameOf looks up one kind's name through that merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    public sealed class WorshipTypeText
    {
        public string Kind { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Detail { get; set; } = string.Empty;
    }

    public static class WorshipTypeCatalog
    {
        /// <summary>
        /// Builds a new list on each call, so Merge can change these rows without altering anything
        /// shared.
        /// </summary>
        public static List<WorshipTypeText> Defaults()
        {
            return new List<WorshipTypeText>
            {
                Row("song", "Worship_KindSong", "Worship_TypeSong_Detail"),
                Row("scripture", "Worship_KindScripture", "Worship_TypeScripture_Detail"),
                Row("speaker", "Worship_TypeSpeaker", "Worship_TypeSpeaker_Detail"),
                Row("prayer", "Worship_TypePrayer", "Worship_TypePrayer_Detail"),
                Row("offering", "Worship_TypeOffering", "Worship_TypeOffering_Detail"),
                Row("announcements", "Worship_KindAnnouncements", "Worship_TypeAnnouncements_Detail"),
                Row("video", "Worship_KindVideo", "Worship_TypeVideo_Detail"),
                Row("other", "Worship_KindOther", "Worship_TypeOther_Detail"),
                Row("header", "Worship_TypeHeader", "Worship_TypeHeader_Detail")
            };
        }

        public static List<WorshipTypeText> Merge(IEnumerable<WorshipTypeText> saved)
        {
            List<WorshipTypeText> defaults = Defaults();
            // With no saved list, the built-in wording stands.
            if (saved == null) return defaults;

            foreach (WorshipTypeText value in saved)
            {
                string kind = WorshipItemKinds.Normalize(value.Kind);
                // A blank or unknown kind normalises to "other"; such a row must
                // not change the Other type. Only a row that names "other"
                // itself may.
                if (kind == "other" && !string.Equals(value.Kind, "other", StringComparison.OrdinalIgnoreCase))
                    continue;
                WorshipTypeText current = defaults.FirstOrDefault(item => item.Kind == kind);
                // A normalised kind with no default row is skipped, so saved data never adds a
                // type.
                if (current == null) continue;
                // Blank fields keep the built-in text; when two saved rows name one kind, the
                // later one wins.
                if (!string.IsNullOrWhiteSpace(value.Name)) current.Name = value.Name.Trim();
                if (!string.IsNullOrWhiteSpace(value.Detail)) current.Detail = value.Detail.Trim();
            }
            return defaults;
        }

        /// <summary>
        /// Merges again on every call and returns empty when the normalised kind has no row.
        /// </summary>
        public static string NameOf(string kind, IEnumerable<WorshipTypeText> saved)
        {
            string key = WorshipItemKinds.Normalize(kind);
            WorshipTypeText row = Merge(saved).FirstOrDefault(item => item.Kind == key);
            return row == null ? string.Empty : row.Name;
        }

        /// <summary>
        /// Name and detail come from Strings.Get when the row is built; the kind stays the fixed
        /// key that Merge matches on.
        /// </summary>
        private static WorshipTypeText Row(string kind, string nameKey, string detailKey)
        {
            return new WorshipTypeText
            {
                Kind = kind,
                Name = Strings.Get(nameKey),
                Detail = Strings.Get(detailKey)
            };
        }
    }
}
