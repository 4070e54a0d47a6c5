using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// One sentence in front of a hymn: its title, so the congregation knows which
    /// hymn is coming, and its number in the book under the settings' own words.
    /// 
    /// Settings names the file and saves it, so this class holds no dialog and does
    /// no picking; Worship only ever asks which card belongs on a given deck.
    /// </summary>
    public static class HymnalCards
    {
        public const string Section = "Hymnal";

        private static readonly object Gate = new object();
        private static HymnalIndex? _index;
        private static DateTime _written;
        private static string _path = string.Empty;
        /// <summary>
        /// Must match the defaults in HymnalCardSettings and HymnalCardEditor until Ensure reads
        /// the real template.
        /// </summary>
        private static string _template = "You can find {title} number {number} in the blue Baptist Hymnal";
        private static string _align = "center";
        private static string _problem = string.Empty;
        private static string _logged = string.Empty;

        public static void Forget()
        {
            lock (Gate)
            {
                // The next read goes back to the file instead of trusting a cache.
                _index = null;
                _path = string.Empty;
                _written = default;
                _problem = string.Empty;
                // Template and the logged path are kept; Ensure rewrites the template on every
                // read anyway.
                _align = "center";
            }
        }

        /// <summary>Gives a hymnal page the alignment the settings chose; other pages keep the song's look.</summary>
        public static WorshipSlideLook PaintLook(WorshipSlideLook? song, string? section)
        {
            if (!string.Equals((section ?? string.Empty).Trim(), Section, StringComparison.OrdinalIgnoreCase))
            {
                // Non-hymnal pages return the song's look unchanged, even when it is null.
                return song!;
            }

            Ensure();
            var look = song ?? WorshipSlideLook.Resolve(null, null, false, false);
            // Read outside the lock; Ensure always writes a canonical value, so empty is only a
            // guard.
            var align = _align.Length == 0 ? "center" : _align;
            // Returns the same look when alignment already matches, to avoid a needless copy.
            if (string.Equals(look.WordAlignCss(), align, StringComparison.Ordinal)) return look;
            return look.WithAlign(align);
        }

        public static string Problem
        {
            get
            {
                Ensure();
                return _problem;
            }
        }

        public static void Insert(List<WorshipSlidePage>? pages, string? songTitle, string? lyrics)
        {
            Ensure();
            // _index and _template are read after the lock is released, so a concurrent Forget can
            // pass null, which the overload treats as no card.
            Insert(pages, _index, _template, songTitle, lyrics);
        }

        /// <summary>Puts the card in front of the pages, unless there is none or it is already first.</summary>
        public static void Insert(List<WorshipSlidePage>? pages, HymnalIndex? index, string template,
            string? songTitle, string? lyrics)
        {
            if (pages == null || index == null || index.Count == 0) return;
            var card = index.Card(index.Match(songTitle, lyrics), template);
            if (card.Length == 0) return;
            // Stops a second card when pages are built twice from the same song.
            if (pages.Count > 0 && string.Equals(pages[0].Body, card, StringComparison.Ordinal)) return;
            pages.Insert(0, new WorshipSlidePage
            {
                Section = Section,
                Body = card
            });
        }

        /// <summary>
        /// Reads the settings and, when the named book changed on disk or is another
        /// file, loads it again. A problem is logged once per file.
        /// </summary>
        private static void Ensure()
        {
            lock (Gate)
            {
                // Settings are re-read from disk on every call, so a save in Settings takes effect
                // on the next page built.
                var settings = HymnalCardSettings.Load();
                var path = (settings.Path ?? string.Empty).Trim();
                _template = settings.Template;
                _align = HymnalCardEditor.CanonicalAlign(settings.Align);
                if (!settings.CardsOn || path.Length == 0)
                {
                    _index = null;
                    _path = string.Empty;
                    _problem = string.Empty;
                    return;
                }

                var written = default(DateTime);
                try
                {
                    // A missing or unreadable file gives the default time, which still matches a
                    // cached index loaded from the same missing file.
                    if (File.Exists(path)) written = File.GetLastWriteTimeUtc(path);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    written = default;
                }

                // Paths compare case-insensitively, as Windows paths do.
                if (_index != null
                    && string.Equals(_path, path, StringComparison.OrdinalIgnoreCase)
                    && _written == written)
                {
                    return;
                }

                _index = HymnalIndex.Load(path, out var problem);
                _path = path;
                _written = written;
                _problem = problem;
                // Logged once per path; a different broken file logs again, and returning to the
                // first file logs it again too.
                if (problem.Length > 0 && !string.Equals(_logged, path, StringComparison.OrdinalIgnoreCase))
                {
                    _logged = path;
                    SimpleFileLogger.LogWarning(problem + " " + path, null);
                }
            }
        }
    }
}
