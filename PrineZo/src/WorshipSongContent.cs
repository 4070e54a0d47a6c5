using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// What the song row should SHOW, kept free of Windows Forms so the rules
    /// can be tested. A slide file found for the song wins; otherwise the
    /// lyrics are shown; otherwise the row says no slides are stored and
    /// offers to pull the lyrics in. The EasyWorship library's own lyrics can
    /// stand in when the service's copy is empty.
    /// </summary>
    public static class WorshipSongContent
    {
        /// <summary>The Windows-1252 characters for the bytes 0x80 to 0x9F,
        /// used when an RTF escape names one of them.</summary>
        private const string Windows1252Extra = "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

        /// <summary>The row beside each song: the text to show, whether the
        /// projector already holds it, and which button belongs on that side.</summary>
        /// <param name = "title">The song as the pastor named it.</param>
        /// <param name = "ccli">CCLI number; empty hides the line.</param>
        /// <param name = "songKey">The song's library key.</param>
        /// <param name = "slidePath">A slide file found for the song.</param>
        /// <param name = "rawLyrics">This service's copy of the words; may be empty.</param>
        /// <param name = "exists">The file test; injectable for the tests.</param>
        /// <param name = "songId">PrineZo's own id for the song; lets the
        /// preview open the editor without asking the database.</param>
        /// <param name = "author">The song's author, remembered for the editor.</param>
        /// <param name = "copyright">The song's copyright line.</param>
        public static WorshipPreviewModel Describe(string title, string ccli, string songKey, string slidePath, string rawLyrics, Func<string, bool> exists = null, int songId = 0, string author = null, string copyright = null)
        {
            // The file test defaults to File.Exists, so a caller that passes nothing still checks
            // the disk; tests pass their own lambda to avoid touching it.
            Func<string, bool> box = (exists ?? File.Exists);
            string name = (title ?? string.Empty).Trim();
            string number = (ccli ?? string.Empty).Trim();
            string refAuthor = (author ?? string.Empty).Trim();
            string refCopyright = (copyright ?? string.Empty).Trim();

            // A slide path counts only when it is non-blank and the file is there, so a stale path
            // from an old service falls through to the lyrics rather than offering a missing file.
            string path = (slidePath ?? string.Empty).Trim();
            if (path.Length > 0 && box(path))
            {
                WorshipPreviewModel slide = Slide(name, path);
                return new WorshipPreviewModel { Mode = slide.Mode, Kind = slide.Kind, Title = slide.Title, Path = slide.Path, Ccli = number, SongId = songId, Author = refAuthor, Copyright = refCopyright };
            }

            // FormatLyrics returns empty for null, blank or markup-only input, so this one length
            // test decides between the lyrics row and the "no slides" row.
            string lyrics = FormatLyrics(rawLyrics);
            if (lyrics.Length > 0)
            {
                return new WorshipPreviewModel { Mode = "lyrics", Kind = "song", Title = name, Message = lyrics, Detail = CcliLine(number), Ccli = number, SongId = songId, Author = refAuthor, Copyright = refCopyright };
            }

            // No lyrics and no slide file either: say that, and offer a pull
            // path rather than staring at an empty window.
            string detail = Strings.Get("Worship_NoSongSlides");
            string line = CcliLine(number);
            // The CCLI line joins the message only when a number was given; with no number the
            // message is the stored text alone.
            if (line.Length > 0) detail = detail + "\r\n" + line;
            string key = (songKey ?? string.Empty).Trim();
            // Detail holds the library key here, not the CCLI line, so the import offer knows
            // which song to pull.
            return new WorshipPreviewModel { Mode = "text", Kind = "song", Title = name, Message = detail, Detail = key, Ccli = number, SongId = songId, Author = refAuthor, Copyright = refCopyright, OfferLyricImport = true };
        }

        /// <summary>The wording to SHOW. The library's own copy wins when it has
        /// any; otherwise the imported copy stands in. Tolerates nulls.</summary>
        public static string ChooseLyrics(string libraryRaw, string importedRaw)
        {
            // The imported copy is consulted only when the library copy fails HasUsableLyrics;
            // both failing gives an empty string, never null.
            return HasUsableLyrics(libraryRaw) ? (libraryRaw ?? string.Empty) : HasUsableLyrics(importedRaw) ? (importedRaw ?? string.Empty) : string.Empty;
        }

        /// <summary>True when there is something worth showing: words that are
        /// not empty, not only "Pg. N" page numbers, and not leftover markup.
        /// ONE predicate, so every caller agrees on what counts as lyrics.</summary>
        public static bool HasUsableLyrics(string raw)
        {
            string plain = FormatLyrics(raw);
            // Order matters only for cost: the page-number and leftover checks run on text that is
            // already decoded and trimmed.
            return plain.Length > 0 && !IsPageReferenceOnly(plain) && !LooksLikeRtfLeftover(plain);
        }

        /// <summary>Lyrics as plain text in cards: lines trimmed, one blank line
        /// between blocks, and stored headings and section labels set on a
        /// line of their own after a break.</summary>
        public static string FormatLyrics(string raw)
        {
            string plain = ToPlain(raw);
            // Whitespace-only text is treated like none, so the caller's Length test sees empty.
            if (plain.Trim().Length == 0) return string.Empty;

            StringBuilder clean = new StringBuilder();
            foreach (string part in plain.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            {
                string line = part.Trim();
                if (line.Length == 0)
                {
                    // One break between blocks; none at the start or stacked up.
                    if (NeedsBreak(clean)) clean.AppendLine();
                    continue;
                }

                // A stored heading alone on a line: its own small card. Only
                // this exact shape — a line that merely begins "V1 ..." is a
                // lyric and stays with its card.
                if (SongLyricCards.IsStoredHeading(line))
                {
                    // A blank line before the heading is added only when something came earlier,
                    // so the result never starts with a break.
                    if (NeedsBreak(clean)) clean.AppendLine();
                    clean.AppendLine(SongLyricCards.StoredHeading(SongLyricCards.DisplayLabel(line)));
                    continue;
                }

                // A section header already labelled on its own line ("Verse 1",
                // "Chorus", "Bridge 2") keeps its name and starts a new card.
                string label;
                if (WorshipSlideText.TrySection(line, out label))
                {
                    if (NeedsBreak(clean)) clean.AppendLine();
                    clean.AppendLine(label);
                    continue;
                }

                clean.AppendLine(line);
            }
            // The final Trim removes the trailing newline that AppendLine always leaves.
            return clean.ToString().Trim();
        }

        /// <summary>A slide file for a song, by its configured folder and
        /// the title: the first of .pptx, .ppt and .pdf to exist. Empty when
        /// the folder, the title, or the file is missing.</summary>
        public static string FindNamedSlide(string folder, string title, Func<string, bool> exists = null)
        {
            Func<string, bool> box = exists ?? File.Exists;
            if (string.IsNullOrWhiteSpace(folder) || string.IsNullOrWhiteSpace(title)) return string.Empty;
            string name = title.Trim();
            // Characters not allowed in file names become spaces, so "Amazing Grace?" is looked
            // for as "Amazing Grace .pptx" before trimming; ".pptx" is preferred over ".ppt" and
            // ".pdf" by list order.
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, ' ');
            name = name.Trim();
            // A title made only of invalid characters leaves nothing to look for.
            if (name.Length == 0) return string.Empty;
            foreach (string ext in new[] { ".pptx", ".ppt", ".pdf" })
            {
                string path = Path.Combine(folder, name + ext);
                if (box(path)) return path;
            }
            return string.Empty;
        }

        /// <summary>True for a file a row may offer to open — a slide deck, a
        /// PDF, or a still image.</summary>
        public static bool IsSlideFile(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty);
            return ext.Equals(".ppt", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".pptx", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".pdf", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".png", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".gif", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".webp", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Write pulled slide bytes to a new temp file with their real
        /// extension (shells open by extension); empty for a non-slide name or
        /// empty bytes.</summary>
        public static string WriteTempSlide(string fileName, byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0 || !IsSlideFile(fileName)) return string.Empty;
            string folder = Path.Combine(Path.GetTempPath(), "LorleVelSongSlides");
            Directory.CreateDirectory(folder);
            // A new GUID name per call means two pulls of the same song never overwrite a file a
            // viewer may still hold open; the original extension is kept so the shell picks the
            // right program.
            string path = Path.Combine(folder, "song-" + Guid.NewGuid().ToString("N") + Path.GetExtension(fileName));
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>The lyrics the EasyWorship library holds for the matching
        /// song, or empty when the library is not there, cannot be read, or has
        /// no match. The configured folder is tried first, then the default
        /// folders.</summary>
        public static string LibraryLyrics(string libraryFolder, string title, string ccli)
        {
            string songsDb = EasyWorshipLibraryLocation.FindSongsDb(libraryFolder);
            // The configured folder wins; the default folders are tried, in order, only when it
            // yields no songs.db.
            if (songsDb.Length == 0)
            {
                foreach (string candidate in EasyWorshipLibraryLocation.DefaultFolders())
                {
                    songsDb = EasyWorshipLibraryLocation.FindSongsDb(candidate);
                    if (songsDb.Length > 0) break;
                }
            }
            // FindSongsDb may hand back a path that no longer exists, so the file is tested again
            // before reading.
            if (songsDb.Length == 0 || !File.Exists(songsDb)) return string.Empty;
            try
            {
                bool alone;
                // Whether the match was the only one is not used here; any match supplies its
                // words.
                EasyWorshipLibrarySong found = EasyWorshipLibrary.Match(ReadSongs(songsDb), title, ccli, out alone);
                return found == null ? string.Empty : (found.Words ?? string.Empty);
            }
            catch (Exception ex)
            {
                // A locked or unreadable library is common on the live machine;
                // the row falls back to showing no lyrics.
                SimpleFileLogger.LogWarning("Song lyrics were not read. " + ex.Message);
                return string.Empty;
            }
        }

        // The library may be read again and again for the same file; reading
        // and decoding songs.db is not free, so the result is kept per file.
        private static readonly object LyricGate = new object();
        private static string _lyricKey = string.Empty;
        private static IReadOnlyList<EasyWorshipLibrarySong> _lyricSongs = Array.Empty<EasyWorshipLibrarySong>();

        /// <summary>One decoded view per file PATH and last-write stamp; a
        /// changed file is read again.</summary>
        private static IReadOnlyList<EasyWorshipLibrarySong> ReadSongs(string songsDb)
        {
            // The key joins the path and the UTC write time in ticks, so saving the library
            // changes the key and forces a fresh read.
            string key = songsDb + "|" + File.GetLastWriteTimeUtc(songsDb).Ticks.ToString(CultureInfo.InvariantCulture);
            lock (LyricGate)
            {
                // The lock guards only the two fields; the slow read runs outside it, so two
                // threads that miss at once may both read the file, and the last to finish sets
                // the cache.
                if (String.Equals(_lyricKey, key, StringComparison.Ordinal))
                    return _lyricSongs;
            }
            var songs = EasyWorshipLibrary.ReadSongs(songsDb);
            lock (LyricGate)
            {
                _lyricKey = key;
                _lyricSongs = songs;
            }
            return songs;
        }

        private static WorshipPreviewModel Slide(string title, string path)
        {
            string ext = Path.GetExtension(path);
            // Images map to "picture", PDF to "pdf", and every other extension, .ppt and .pptx
            // included, to "slides".
            string mode = ext.Equals(".pdf", StringComparison.OrdinalIgnoreCase) ? "pdf"
                : ext.Equals(".png", StringComparison.OrdinalIgnoreCase) || ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase) || ext.Equals(".gif", StringComparison.OrdinalIgnoreCase) || ext.Equals(".webp", StringComparison.OrdinalIgnoreCase) ? "picture"
                : "slides";
            return new WorshipPreviewModel { Mode = mode, Kind = "song", Title = title, Path = path };
        }

        private static bool NeedsBreak(StringBuilder clean)
        {
            string text = clean.ToString();
            return text.Length > 0 && !text.EndsWith(Environment.NewLine + Environment.NewLine, StringComparison.Ordinal);
        }

        private static string CcliLine(string number)
        {
            return number.Length == 0 ? string.Empty : "CCLI " + number;
        }

        /// <summary>
        /// Body text only. Lyrics may be stored as RTF; RTF is source, not
        /// content, so it is decoded to text and only the text is shown.
        /// </summary>
        private static string ToPlain(string raw)
        {
            string value = raw ?? string.Empty;
            // Only text whose first non-blank characters are "{\rtf" is parsed as RTF; anything
            // else passes through unchanged, leading spaces included.
            return value.TrimStart().StartsWith("{\\rtf", StringComparison.OrdinalIgnoreCase) ? RtfToText(value) : value;
        }

        /// <summary>
        /// A reader aimed only at pulling words out, not at keeping layout:
        /// the text worth showing, decoded from the escapes (\'e8 and \u8217?)
        /// and with "Pg. N" lines dropped. Malformed input degrades to "show
        /// less", which is the right failure here.
        /// </summary>
        private static string RtfToText(string rtf)
        {
            StringBuilder buffer = new StringBuilder();
            Stack<bool> skipStack = new Stack<bool>();
            Stack<int> ucStack = new Stack<int>();
            bool skip = false;
            int uc = 1;
            int i = 0;
            int n = rtf.Length;

            while (i < n)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    i++;
                    skipStack.Push(skip);
                    ucStack.Push(uc);
                    if (IsSkippedDestination(rtf, i)) skip = true;
                }
                else if (c == '}')
                {
                    i++;
                    // An unmatched "}" leaves the state as it is rather than failing.
                    if (skipStack.Count > 0) skip = skipStack.Pop();
                    if (ucStack.Count > 0) uc = ucStack.Pop();
                }
                else if (c == '\r' || c == '\n')
                {
                    i++;   // raw line breaks in RTF are not content
                }
                else if (c == '\\')
                {
                    i++;
                    if (i >= n) break;
                    char escaped = rtf[i];
                    if (escaped == '\\' || escaped == '{' || escaped == '}')
                    {
                        if (!skip) buffer.Append(escaped);
                        i++;
                    }
                    else if (escaped == '*')
                    {
                        // "\*" marks a destination a reader may ignore; skipping holds until its
                        // group closes.
                        skip = true;
                        i++;
                    }
                    else if (escaped == '\'')
                    {
                        int code;
                        // "\'" needs two hex digits after it; with fewer, or non-hex ones, only
                        // the quote is stepped over and the digits are read as plain text.
                        if (i + 2 < n && TryHex(rtf[i + 1], rtf[i + 2], out code))
                        {
                            if (!skip) buffer.Append(HexChar(code));
                            i = i + 3;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else if (!char.IsLetter(escaped))
                    {
                        if (!skip)
                        {
                            // "\~" is a non-breaking space and "\_" a non-breaking hyphen; other
                            // control symbols add nothing.
                            if (escaped == '~') buffer.Append((char)0xA0);
                            else if (escaped == '_') buffer.Append((char)0x2011);
                        }
                        i++;
                    }
                    else
                    {
                        int nameStart = i;
                        while (i < n && char.IsLetter(rtf[i])) i++;
                        string word = rtf.Substring(nameStart, i - nameStart);
                        bool negative = false;
                        if (i < n && rtf[i] == '-') { negative = true; i++; }
                        int digitStart = i;
                        while (i < n && char.IsDigit(rtf[i])) i++;
                        bool hasNumber = i > digitStart;
                        int number = 0;
                        // NumberStyles.None accepts digits only; a run too long for int fails the
                        // parse and leaves the number at 0.
                        if (hasNumber && int.TryParse(rtf.AsSpan(digitStart, i - digitStart), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                            number = negative ? -number : number;
                        // One space after a control word is its delimiter, not text, so "\par
                        // Amazing" yields "Amazing" with no leading space.
                        if (i < n && rtf[i] == ' ') i++;   // the control word's delimiter

                        if (word.Equals("uc", StringComparison.OrdinalIgnoreCase) && hasNumber)
                        {
                            uc = Math.Max(0, number);
                        }
                        else if (!skip)
                        {
                            if (word.Equals("par", StringComparison.OrdinalIgnoreCase)
                                || word.Equals("pard", StringComparison.OrdinalIgnoreCase)
                                || word.Equals("line", StringComparison.OrdinalIgnoreCase))
                            {
                                buffer.Append('\n');
                            }
                            else if (word.Equals("tab", StringComparison.OrdinalIgnoreCase))
                            {
                                buffer.Append('\t');
                            }
                            else if (word.Equals("u", StringComparison.OrdinalIgnoreCase) && hasNumber)
                            {
                                int code = number < 0 ? number + 65536 : number;
                                if (code >= 0 && code <= 0xFFFF) buffer.Append((char)code);
                                i = SkipUnicodeFallback(rtf, i, uc);
                            }
                            else if (word.Equals("bin", StringComparison.OrdinalIgnoreCase) && hasNumber && number > 0 && i < n)
                            {
                                // binary bytes are not text; stepping over them
                                // as characters puts junk in the song.
                                i = i + Math.Min(number, n - i);
                            }
                        }
                    }
                }
                else
                {
                    if (!skip) buffer.Append(c);
                    i++;
                }
            }

            // The "Pg. N" lines are dropped only from decoded RTF; plain stored text keeps them,
            // and HasUsableLyrics judges them there.
            return DropPageReferenceLines(buffer.ToString());
        }

        /// <summary>
        /// Destinations that carry no song words: font and colour tables,
        /// stylesheets, document info, pictures, objects, fields, headers,
        /// footers, footnotes and shapes. Others stay readable.
        /// </summary>
        private static bool IsSkippedDestination(string rtf, int index)
        {
            int i = index;
            while (i < rtf.Length && (rtf[i] == '\r' || rtf[i] == '\n' || rtf[i] == ' ')) i++;
            if (i >= rtf.Length || rtf[i] != '\\') return false;
            i++;
            // A group opening "{\*" is skipped as a whole.
            if (i < rtf.Length && rtf[i] == '*') return true;
            int nameStart = i;
            while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
            if (i == nameStart) return false;
            string name = rtf.Substring(nameStart, i - nameStart);
            return name.Equals("fonttbl", StringComparison.OrdinalIgnoreCase)
                || name.Equals("colortbl", StringComparison.OrdinalIgnoreCase)
                || name.Equals("stylesheet", StringComparison.OrdinalIgnoreCase)
                || name.Equals("info", StringComparison.OrdinalIgnoreCase)
                || name.Equals("pict", StringComparison.OrdinalIgnoreCase)
                || name.Equals("object", StringComparison.OrdinalIgnoreCase)
                || name.Equals("field", StringComparison.OrdinalIgnoreCase)
                || name.Equals("header", StringComparison.OrdinalIgnoreCase)
                || name.Equals("headerl", StringComparison.OrdinalIgnoreCase)
                || name.Equals("headerr", StringComparison.OrdinalIgnoreCase)
                || name.Equals("headerf", StringComparison.OrdinalIgnoreCase)
                || name.Equals("footer", StringComparison.OrdinalIgnoreCase)
                || name.Equals("footerl", StringComparison.OrdinalIgnoreCase)
                || name.Equals("footerr", StringComparison.OrdinalIgnoreCase)
                || name.Equals("footerf", StringComparison.OrdinalIgnoreCase)
                || name.Equals("footnote", StringComparison.OrdinalIgnoreCase)
                || name.Equals("shp", StringComparison.OrdinalIgnoreCase)
                || name.Equals("shpinst", StringComparison.OrdinalIgnoreCase)
                || name.Equals("nonshppict", StringComparison.OrdinalIgnoreCase)
                || name.Equals("shppict", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>After \uN the reader has to pass over the fallback that
        /// readers without Unicode support print. That fallback may be spent on
        /// "\'e8" pairs, each of which counts as one character, so walk one
        /// escape at a time the way a real reader does.</summary>
        private static int SkipUnicodeFallback(string rtf, int index, int count)
        {
            int i = index;
            int left = count;
            while (left > 0 && i < rtf.Length)
            {
                char c = rtf[i];
                if (c == '{' || c == '}') break;
                if (c == '\\' && i + 1 < rtf.Length && rtf[i + 1] == '\'')
                {
                    // A "\'" without two characters after it ends the walk rather than running
                    // past the end.
                    if (i + 3 >= rtf.Length) break;
                    i = i + 4;
                    left--;
                    continue;
                }
                // Any other control word ends the fallback early, so a short fallback does not
                // swallow real markup.
                if (c == '\\') break;
                i++;
                left--;
            }
            return i;
        }

        private static bool TryHex(char high, char low, out int code)
        {
            code = 0;
            int h = HexValue(high);
            int l = HexValue(low);
            if (h < 0 || l < 0) return false;
            // Two hex digits give one byte: 'e','8' gives 14*16+8 = 232.
            code = (h << 4) + l;
            return true;
        }

        private static int HexValue(char digit)
        {
            if (digit >= '0' && digit <= '9') return digit - '0';
            if (digit >= 'a' && digit <= 'f') return digit - 'a' + 10;
            if (digit >= 'A' && digit <= 'F') return digit - 'A' + 10;
            return -1;
        }

        private static char HexChar(int code)
        {
            // Bytes 0x80 to 0x9F are looked up in the Windows-1252 table; all other bytes are
            // taken as the same code point.
            return code >= 0x80 && code <= 0x9F ? Windows1252Extra[code - 0x80] : (char)code;
        }

        /// <summary>
        /// Matches whole lines such as "Pg. 12", "pg12" or "PG 3", case ignored; the caller trims
        /// the line first.
        /// </summary>
        private static readonly Regex PageReferenceLine = new Regex(@"^Pg\.?\s*\d+$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches fragments such as "*1.5" left by partly decoded markup.
        /// </summary>
        private static readonly Regex StarFragment = new Regex(@"\*\d+\.\d+", RegexOptions.CultureInvariant);

        private static string DropPageReferenceLines(string plain)
        {
            StringBuilder kept = new StringBuilder();
            bool any = false;
            foreach (string raw in plain.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            {
                string line = raw.Trim();
                if (PageReferenceLine.IsMatch(line)) continue;
                if (any) kept.Append('\n');
                // The line is tested trimmed but kept as it was, so indentation inside the lyrics
                // is left alone.
                kept.Append(raw);
                any = true;
            }
            return kept.ToString().Trim();
        }

        /// <summary>True when every non-empty line is a "Pg. N" page number —
        /// something the church uses to FIND a song, not words to show.
        /// Showing a page number as the song is worse than saying no lyrics
        /// are stored.</summary>
        private static bool IsPageReferenceOnly(string plain)
        {
            bool seen = false;
            foreach (string raw in plain.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                seen = true;
                if (!PageReferenceLine.IsMatch(line)) return false;
            }
            // Text with no non-blank line returns false, so empty text is not counted as page
            // numbers only.
            return seen;
        }

        /// <summary>
        /// True when the text still holds rich-text markup: {\rtf blocks,
        /// font, colour or style tables, a "Tahoma;" font entry, or "*N.N"
        /// fragments. None of these belong in the words of a song.
        /// </summary>
        private static bool LooksLikeRtfLeftover(string plain)
        {
            return plain.Contains("{\\rtf", StringComparison.OrdinalIgnoreCase)
                || plain.Contains("\\fonttbl", StringComparison.OrdinalIgnoreCase)
                || plain.Contains("\\colortbl", StringComparison.OrdinalIgnoreCase)
                || plain.Contains("\\stylesheet", StringComparison.OrdinalIgnoreCase)
                || plain.Contains("Tahoma;", StringComparison.Ordinal)
                || StarFragment.IsMatch(plain);
        }
    }
}
