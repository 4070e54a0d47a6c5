using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One source of truth for a worship song's wording.
    ///
    /// A song row has two name fields — the plan's own title and the linked
    /// library song's title — and they can differ. Every caller that wants
    /// "the song" builds it here, so display and matching use one wording.
    /// </summary>
    public static class WorshipSongText
    {
        /// <summary>
        /// The title of the library song the row is linked to, or empty when the
        /// row resolves to no song.
        /// </summary>
        public static string LinkedTitle(WorshipPlanItem item, IEnumerable<WorshipSong> songs)
        {
            // A row without a positive SongId is treated as unlinked, even when a song with id 0
            // exists.
            if (item == null || item.SongId <= 0 || songs == null) return string.Empty;

            foreach (WorshipSong s in songs)
            {
                if (s != null && s.SongId == item.SongId)
                {
                    // A linked song with a blank title is skipped, and the search goes on to any
                    // later song with the same id.
                    string title = (s.Title ?? string.Empty).Trim();
                    if (title.Length > 0) return title;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The linked library song's title when the row is linked, otherwise
        /// its own title. The one string every lookup should be built from.
        /// </summary>
        public static string MatchTitle(WorshipPlanItem item, IEnumerable<WorshipSong> songs)
        {
            string linked = LinkedTitle(item, songs);
            // This throws on a null item; unlike LinkedTitle, it does not guard against null.
            return linked.Length > 0 ? linked : (item.Title ?? string.Empty).Trim();
        }

        /// <summary>
        /// How to describe a song row to anyone reading it: the plan's own name
        /// with the linked song alongside it when the two differ.
        /// </summary>
        public static string Describe(WorshipPlanItem item, IEnumerable<WorshipSong> songs)
        {
            string own = (item.Title ?? string.Empty).Trim();
            string linked = LinkedTitle(item, songs);
            // Titles that differ only in case count as equal, so no " - " suffix is added for
            // them.
            if (linked.Length == 0 || string.Equals(linked, own, StringComparison.OrdinalIgnoreCase))
                return own.Length > 0 ? own : linked;
            return own.Length > 0 ? own + " - " + linked : linked;
        }
    }
}
