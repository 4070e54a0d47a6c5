/*
 * Produces the type label and shown title for a plan card and its hover preview from a plan item.
 * TypeLabel uses the matched generated deck's name for generated rows and the original kind for
 * placeholders. Otherwise it asks the type catalog, then falls back to built-in resource names.
 * ShownTitle tries a fixed chain of sources and returns the first non-empty one, ending in a
 * localized "untitled" text with the type label.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Shared type labels and shown titles for plan cards and their hover preview.
    /// </summary>
    public static class WorshipItemDisplay
    {
        public static string TypeLabel(WorshipPlanItem item, IEnumerable<WorshipTypeText> types,
            IReadOnlyList<GeneratedDeckDefinition> decks)
        {
            if (item == null)
            {
                return Strings.Get("Worship_KindOther");
            }
            // Normalization runs before comparison, so stored kinds are compared in their
            // normalized form.
            string kind = WorshipItemKinds.Normalize(item.Kind);
            if (kind == "generated")
            {
                GeneratedDeckDefinition deck = WorshipGeneratedDeckMatch.Find(item.Kind, item.Title, item.GeneratedDeckId, decks);
                string name = deck?.Name?.Trim() ?? string.Empty;
                return name.Length > 0 ? name : Strings.Get("Worship_KindGenerated");
            }
            if (kind == "placeholder")
            {
                // A placeholder standing in for another kind shows that kind's name. If the stored
                // kind is unknown, it shows the raw trimmed value.
                string restore = WorshipItemCapture.Get(item.ItemJson, "originalKind").Trim();
                if (restore.Length > 0)
                {
                    string restoreName = NameOf(restore, types);
                    return restoreName.Length > 0 ? restoreName : restore;
                }
            }
            return NameOf(kind, types);
        }

        public static string ShownTitle(WorshipPlanItem item, string typeLabel, string librarySongTitle)
        {
            // A blank type label falls back to the "Other" text for the untitled message.
            string type = string.IsNullOrWhiteSpace(typeLabel) ? Strings.Get("Worship_KindOther") : typeLabel.Trim();
            if (item == null)
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_UntitledItem"), type);
            }
            string title = (item.Title ?? string.Empty).Trim();
            string kind = WorshipItemKinds.Normalize(item.Kind);
            if (kind == "fade")
            {
                return WorshipFadeItem.CardTitle(item);
            }
            if (kind == "song")
            {
                string songTitle = (librarySongTitle ?? string.Empty).Trim();
                // For example, title "Opening" with library song "Amazing Grace" shows "Opening -
                // Amazing Grace", and a blank title shows just the song. A match that only differs
                // by case falls through.
                if (songTitle.Length > 0 && !string.Equals(songTitle, title, StringComparison.OrdinalIgnoreCase))
                {
                    return title.Length == 0 ? songTitle : title + " - " + songTitle;
                }
            }
            if (WorshipFileKind.MismatchedPowerPoint(item))
            {
                return Strings.Get("Worship_NotPowerPointFile");
            }
            if (title.Length > 0)
            {
                // The stored title is returned untrimmed; the trim only decided whether it was
                // blank.
                return item.Title ?? title;
            }
            // Keys are tried in this order and the first non-empty captured value wins.
            foreach (string key in new[] { "name", "heading", "what", "text", "until" })
            {
                string capture = WorshipItemCapture.Get(item.ItemJson, key).Trim();
                if (capture.Length > 0)
                {
                    return capture;
                }
            }
            string description = kind == "placeholder" ? WorshipItemCapture.Get(item.ItemJson, "description").Trim() : string.Empty;
            if (description.Length > 0)
            {
                return description;
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_UntitledItem"), type);
        }

        private static string NameOf(string kind, IEnumerable<WorshipTypeText> types)
        {
            // Catalog names come first, so custom and renamed types show their saved name. Unknown
            // kinds end as the "Other" resource.
            string named = WorshipTypeCatalog.NameOf(kind, types);
            if (named.Length > 0)
            {
                return named;
            }
            string resource = kind switch
            {
                "song" => "Worship_KindSong",
                "scripture" => "Worship_KindScriptureReading",
                "powerpoint" => "Worship_KindPowerPoint",
                "video" => "Worship_KindVideo",
                "text" => "Worship_KindText",
                "image" => "Worship_KindImage",
                "pdf" => "Worship_KindPdf",
                "audio" => "Worship_KindAudio",
                "webpage" => "Worship_KindWeb",
                "camera" => "Worship_KindCamera",
                "countdown" => "Worship_KindCountdown",
                "message" => "Worship_KindMessage",
                "header" => "Worship_TypeHeader",
                "placeholder" => "Worship_KindPlaceholder",
                "moment" => "Worship_KindMoment",
                "fade" => "Worship_KindFade",
                "speaker" => "Worship_TypeSpeaker",
                "prayer" => "Worship_TypePrayer",
                "offering" => "Worship_TypeOffering",
                "announcements" => "Worship_KindAnnouncements",
                "generated" => "Worship_KindGenerated",
                _ => "Worship_KindOther"
            };
            return Strings.Get(resource);
        }
    }
}
