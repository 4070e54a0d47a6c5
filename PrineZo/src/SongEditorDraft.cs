using System;
using System.Globalization;

namespace PrineZo
{
    /// <summary>The print of what the editor saved or opened with, to tell whether anything changed.</summary>
    public static class SongEditorDraft
    {
        /// <summary>
        /// Every field the editor prints, so one test settles whether anything was typed.
        /// Fields follow stored layout: title, author, ccli, key, notes, lyrics, style, then optional stage chords and flag.
        /// </summary>
        public static string Print(
            string title, string author, string ccli, string key, string notes,
            string lyricsBox, string styleJson, string? stageChords = null, bool? showChords = null)
        {
            // The record separator character is used because fields such as lyrics can hold
            // ordinary punctuation and line breaks.
            const string separator = "\u001E";
            string print = string.Join(separator, new[]
            {
                (title ?? string.Empty).Trim(),
                (author ?? string.Empty).Trim(),
                (ccli ?? string.Empty).Trim(),
                (key ?? string.Empty).Trim(),
                (notes ?? string.Empty).Trim(),
                SongLyricSlides.ForStorage(lyricsBox),
                (styleJson ?? string.Empty).Trim(),
            });
            // The optional fields are only added when given, so prints made without them still
            // compare equal to each other.
            if (stageChords == null && showChords == null)
                return print;

            // Every line ending becomes "\n" so that a change of line endings alone does not count
            // as an edit.
            string chords = (stageChords ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Trim();
            print += separator + chords;
            if (showChords == null)
                return print;

            return print + separator + (showChords.Value ? "1" : "0");
        }

        /// <summary>True when the two prints are the same, null counting as empty.</summary>
        public static bool Same(string saved, string current) => string.Equals(saved ?? string.Empty, current ?? string.Empty, StringComparison.Ordinal);
    }

    /// <summary>
    /// The editor's own copy of a song, so the library row stays as it was until the editor saves.
    /// </summary>
    /// <remarks>
    /// SongId and Removed are kept, so a copy stays linked to the library row it was made from.
    /// </remarks>
    public static class SongEditorSong
    {
        /// <summary>
        /// A copy of the library row, or, when there is no saved row, an empty song that keeps
        /// the plan line's key and CCLI number and shows chords.
        /// </summary>
        public static WorshipSong Open(WorshipSong? library, string? planKey, string? planCcli)
        {
            // Ids of zero or less mean no saved row, so the plan line's key and number seed a new
            // song.
            if (library == null || library.SongId <= 0)
            {
                return new WorshipSong
                {
                    SongKey = planKey ?? string.Empty,
                    CcliNumber = planCcli ?? string.Empty,
                    ShowChords = true,
                };
            }

            // Field by field, so edits to the copy do not reach the library row before saving.
            return new WorshipSong
            {
                SongId = library.SongId,
                Title = library.Title ?? string.Empty,
                Author = library.Author ?? string.Empty,
                CcliNumber = library.CcliNumber ?? string.Empty,
                Copyright = library.Copyright ?? string.Empty,
                SongKey = library.SongKey ?? string.Empty,
                Notes = library.Notes ?? string.Empty,
                Lyrics = library.Lyrics ?? string.Empty,
                StageChords = library.StageChords ?? string.Empty,
                ShowChords = library.ShowChords,
                SlideStyle = library.SlideStyle ?? string.Empty,
                LastUsed = library.LastUsed,
                Removed = library.Removed,
            };
        }

        /// <summary>Keeps the stage chords and their flag on the copy the editor is working from.</summary>
        public static void Store(WorshipSong song, string? stageChords, bool showChords)
        {
            song.StageChords = stageChords ?? string.Empty;
            song.ShowChords = showChords;
        }

        /// <summary>What a ShowChords column reads back as: only false or "0" hides the chords, anything else shows them.</summary>
        public static bool ShowFromStored(object? stored)
        {
            // Null and DBNull read as shown, the same default a new song gets.
            if (stored == null || stored is System.DBNull)
                return true;
            if (stored is bool flag)
                return flag;

            string text = System.Convert.ToString(stored, CultureInfo.InvariantCulture) ?? string.Empty;
            if (text.Length == 0)
                return true;
            if (string.Equals(text, "0", StringComparison.Ordinal)
                || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }
    }
}
