using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// One row the Song field's dropdown can offer. SongId is what gets chosen:
    /// a real song, or the search sentinel. A class rather than a string, so a
    /// song whose title is later edited keeps meaning the same song.
    /// </summary>
    public sealed class WorshipSongChoice
    {
        public int SongId { get; init; }
        public string Label { get; init; } = string.Empty;
        /// <summary>True for the first row, which gets the pastor to CCLI.
        /// It always stays on top.</summary>
        public bool Search { get; init; }
        public override string ToString() { return Label; }
    }

    /// <summary>
    /// The Song field's dropdown as PURE DATA, split out of the dialog so the
    /// rule is testable without a form. The dialog renders these rows.
    /// </summary>
    public static class WorshipSongFilter
    {
        /// <summary>The rows under the typed text: CCLI always first, then the
        /// songs whose title contains it, ignoring case. When nothing matches,
        /// the search row names the typed text.</summary>
        public static IReadOnlyList<WorshipSongChoice> Rows(IEnumerable<WorshipSong> songs, string typed)
        {
            string term = (typed ?? string.Empty).Trim();
            var matching = new List<WorshipSong>();
            if (songs != null)
                foreach (WorshipSong candidate in songs)
                {
                    if (candidate == null) continue;
                    string title = candidate.Title ?? string.Empty;
                    // An empty typed term matches every song, so an empty box lists all of them.
                    if (term.Length == 0 || title.Contains(term, StringComparison.OrdinalIgnoreCase)) matching.Add(candidate);
                }

            // The label names the typed text only when something was typed and nothing matched.
            string searchLabel = matching.Count == 0 && term.Length > 0
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SearchSongSelectFor"), term)
                : Strings.Get("Worship_SearchSongSelect");
            // SongId 0 marks the search row; real songs are assumed to carry other ids.
            var rows = new List<WorshipSongChoice> { new WorshipSongChoice { SongId = 0, Label = searchLabel, Search = true } };
            foreach (WorshipSong s in matching)
                rows.Add(new WorshipSongChoice { SongId = s.SongId, Label = s.Title ?? string.Empty, Search = false });
            return rows;
        }
    }
}
