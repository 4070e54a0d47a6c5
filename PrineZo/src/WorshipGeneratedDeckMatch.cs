/*
 * Links a plan row to a generated deck definition by trying progressively weaker evidence: the
 * stored deck id, then a source implied by the row's kind or title, then the title against deck
 * names. SourceFor uses the same order to pick the Source string to send. SourceHint maps the
 * speaker, prayer and announcements kinds to the "check-email", "prayer" and "calendar" sources.
 * For generic rows it recognises fixed English titles and localized resource titles. Every
 * comparison trims and ignores case, and in each pass the first matching deck in list order wins.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One best-effort policy for connecting a plan row (kind + stable deck id + title) with
    /// a generated deck definition. The id is tried first; the source and title fallbacks
    /// cover rows saved without it.
    /// </summary>
    public static class WorshipGeneratedDeckMatch
    {
        public static GeneratedDeckDefinition Find(
            string kind, string title, int deckId, IReadOnlyList<GeneratedDeckDefinition> decks)
        {
            string normalized = WorshipItemKinds.Normalize(kind);
            // Any other kind, such as "song", never matches a deck.
            if (normalized != "generated" && normalized != "speaker" && normalized != "prayer"
                && normalized != "announcements")
            {
                return null;
            }
            if (decks == null)
            {
                return null;
            }

            // A positive id wins outright; zero or a negative value skips straight to the
            // fallbacks.
            if (deckId > 0)
            {
                foreach (GeneratedDeckDefinition deck in decks)
                {
                    if (deck != null && deck.DeckId == deckId)
                    {
                        return deck;
                    }
                }
            }

            // For example, kind "speaker" gives the hint "check-email", and the first deck with
            // that Source is returned.
            string source = SourceHint(kind, title);
            if (source.Length > 0)
            {
                foreach (GeneratedDeckDefinition deck in decks)
                {
                    if (deck != null && Same(deck.Source, source))
                    {
                        return deck;
                    }
                }
            }

            // A blank title ends the search here, since both name passes need text.
            string typed = (title ?? string.Empty).Trim();
            if (typed.Length == 0)
            {
                return null;
            }
            foreach (GeneratedDeckDefinition deck in decks)
            {
                if (deck != null && Same(deck.Name, typed))
                {
                    return deck;
                }
            }
            // The loosest pass only considers decks with a standard source. A row titled "Prayer"
            // can match a deck named "Prayer List" whose source is "prayer".
            foreach (GeneratedDeckDefinition deck in decks)
            {
                if (deck != null && Standard(deck.Source) && FirstWord(deck.Name, typed))
                {
                    return deck;
                }
            }
            return null;
        }

        /// <summary>
        /// The Source field to send. A generated row connected by id sends its real source;
        /// otherwise the matched deck's source, else SourceHint.
        /// </summary>
        public static string SourceFor(
            string kind, string title, int deckId, IReadOnlyList<GeneratedDeckDefinition> decks)
        {
            // An id match returns that deck's source as-is, even if it is not one of the three
            // standard sources.
            if (deckId > 0 && decks != null)
            {
                foreach (GeneratedDeckDefinition deck in decks)
                {
                    if (deck != null && deck.DeckId == deckId)
                    {
                        return (deck.Source ?? string.Empty).Trim();
                    }
                }
            }
            // Passing 0 stops Find from repeating the id search. Find's kind filter still applies,
            // so other kinds reach SourceHint.
            GeneratedDeckDefinition matched = Find(kind, title, 0, decks);
            return matched != null ? (matched.Source ?? string.Empty).Trim() : SourceHint(kind, title);
        }

        public static string SourceHint(string kind, string title)
        {
            string normalized = WorshipItemKinds.Normalize(kind);
            if (normalized == "speaker")
            {
                return "check-email";
            }
            if (normalized == "prayer")
            {
                return "prayer";
            }
            if (normalized == "announcements")
            {
                return "calendar";
            }
            if (normalized != "generated")
            {
                return string.Empty;
            }
            string typed = (title ?? string.Empty).Trim();
            if (typed.Length == 0)
            {
                return string.Empty;
            }
            // A generic row titled "Prayer requests" gives "prayer"; an unrecognised title gives
            // an empty string.
            return IsSermon(typed) ? "check-email"
                : IsPrayer(typed) ? "prayer"
                    : IsAnnouncements(typed) ? "calendar" : string.Empty;
        }

        private static bool IsSermon(string title)
        {
            return Any(title, "Sermon", "Sermon Notes", "Worship_TypeSpeaker", "Worship_DeckSermon");
        }

        private static bool IsPrayer(string title)
        {
            return Any(title, "Prayer", "Prayer List", "Prayer time", "Prayer requests",
                "Prayers", "Worship_TypePrayer", "Worship_DeckPrayer");
        }

        private static bool IsAnnouncements(string title)
        {
            return Any(title, "Announcements", "Announcement", "Worship_KindAnnouncements",
                "Worship_DeckAnnouncements");
        }

        private static bool Any(string title, params string[] names)
        {
            foreach (string name in names)
            {
                // Names starting with "Worship_" are resource keys, so a title typed in the
                // current UI language also matches. An empty lookup result is skipped.
                string value = name.StartsWith("Worship_", StringComparison.Ordinal)
                    ? Strings.Get(name) : name;
                if (value.Length > 0 && Same(title, value))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Standard(string source)
        {
            return Same(source, "check-email") || Same(source, "prayer") || Same(source, "calendar");
        }

        private static bool FirstWord(string deckName, string title)
        {
            string name = (deckName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                return false;
            }
            // Only the text before the first space counts: "Sermon Notes" compares as "Sermon".
            int space = name.IndexOf(' ');
            string first = space < 0 ? name : name.Substring(0, space);
            return Same(first, title);
        }

        private static bool Same(string left, string right)
        {
            // Null counts as empty, so two null or blank values are equal.
            return string.Equals((left ?? string.Empty).Trim(), (right ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
