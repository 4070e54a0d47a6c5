/*
 * Turns ChordPro-style song text into a ChordProSong in two passes. The first pass walks the
 * lines: whole-line braced directives fill metadata or open sections, bracket headings open
 * sections, and ReadLine splits other lines into a lyric and an aligned chord row appended to the
 * current SectionBuild. The second pass turns each section into a ChordProSection and a
 * SongLyricBlock, and hands the blocks to SongLyricSections.Compose and SongStageChart.Store.
 * LooksLike is a separate check on whether text appears to be in this format.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo;

public static class ChordPro
{
    public static ChordProSong Parse(string text)
    {
        // Line endings are unified before splitting: CRLF first, then any lone CR, so "\r\n" does
        // not become two breaks. A leading byte-order mark is dropped.
        string source = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        if (source.Length > 0 && source[0] == '\uFEFF')
            source = source.Substring(1);
        string title = string.Empty, artist = string.Empty, key = string.Empty, time = string.Empty, tempo = string.Empty,
               ccli = string.Empty, license = string.Empty, copyright = string.Empty;
        var sections = new List<SectionBuild>();
        SectionBuild? current = null;
        int verseCount = 0;
        foreach (string raw in source.Split('\n'))
        {
            string line = raw.TrimEnd();
            string trimmed = line.Trim();
            if (trimmed.Length == 0)
            {
                // Blank lines are kept only inside a section that already has content, so blank
                // lines before a section's first line are dropped.
                if (current is { Lines.Count: > 0 }) current.Lines.Add(new ChordProLine());
                continue;
            }
            if (trimmed.StartsWith('#')) continue;
            if (TryDirective(trimmed, out string directive, out string value))
            {
                if (IsSectionDirective(directive))
                {
                    // A comment directive opens a section only if WorshipSlideText.TrySection
                    // accepts its text. Otherwise the comment is dropped and the current section
                    // continues.
                    if (IsCommentDirective(directive))
                    {
                        if (WorshipSlideText.TrySection(value, out string labelled))
                        {
                            current = new SectionBuild(labelled);
                            sections.Add(current);
                        }
                        continue;
                    }
                    string name = SectionName(directive, value, ref verseCount);
                    if (name.Length != 0)
                    {
                        current = new SectionBuild(name);
                        sections.Add(current);
                    }
                    continue;
                }
                // End directives do not close the section, so lines after {eoc} keep going into
                // the chorus until another section starts.
                if (IsEndDirective(directive)) continue;
                AssignTag(directive, value, ref title, ref artist, ref key, ref time, ref tempo, ref ccli, ref license, ref copyright);
                continue;
            }
            if (TryBracketSection(trimmed, out string worshipName))
            {
                current = new SectionBuild(worshipName);
                sections.Add(current);
                continue;
            }
            // Lines before any section heading go into one unnamed section, which is created and
            // added the first time such a line appears.
            if (current is null) current = new SectionBuild(string.Empty);
            if (sections.Count == 0) sections.Add(current);
            current.Lines.Add(ReadLine(trimmed));
        }

        var built = new List<ChordProSection>();
        var lyricBlocks = new List<SongLyricBlock>();
        foreach (SectionBuild section in sections)
        {
            bool hasWords = false;
            var words = new List<string>();
            var charts = new List<string>();
            foreach (ChordProLine line in section.Lines)
            {
                if (line.Lyric.Trim().Length > 0) hasWords = true;
                words.Add(line.Lyric);
                charts.Add(line.Chords);
            }
            // A section with no lyric text at all is kept as a chord chart: its lyric rows are
            // discarded and its empty chord rows removed.
            bool lyricFree = !hasWords;
            if (lyricFree)
            {
                words.Clear();
                charts = charts.Where(row => row.Trim().Length > 0).ToList();
            }
            string label = section.Name;
            if (WorshipSlideText.TrySection(label, out string decoded)) label = decoded;
            built.Add(new ChordProSection
            {
                Name = label,
                LyricFree = lyricFree,
                Lines = Pair(lyricFree ? charts.Select(row => new ChordProLine { Chords = row }) : section.Lines)
            });
            lyricBlocks.Add(new SongLyricBlock(label, words, 0, lyricFree, string.Join('\n', charts)));
        }
        return new ChordProSong
        {
            Title = title,
            Artist = artist,
            Key = key,
            Time = time,
            Tempo = tempo,
            Ccli = ccli,
            CcliLicense = license,
            Copyright = copyright,
            Sections = built,
            LyricText = SongLyricSections.Compose(lyricBlocks),
            ChartText = SongStageChart.Store(lyricBlocks)
        };
    }

    public static bool LooksLike(string text)
    {
        string value = text ?? string.Empty;
        // HTML markers rule the text out first, so a web page with ChordPro-like fragments is
        // rejected. After that, any of these directive openings counts as ChordPro, or failing
        // that a bracketed chord start such as "[G".
        if (value.Contains("<html", StringComparison.OrdinalIgnoreCase)
            || value.Contains("<!DOCTYPE", StringComparison.OrdinalIgnoreCase)) return false;
        if (value.Contains("{title", StringComparison.OrdinalIgnoreCase)
            || value.Contains("{key", StringComparison.OrdinalIgnoreCase)
            || value.Contains("{comment", StringComparison.OrdinalIgnoreCase)
            || value.Contains("{c:", StringComparison.OrdinalIgnoreCase)
            || value.Contains("{soc", StringComparison.OrdinalIgnoreCase)
            || value.Contains("{start_of_", StringComparison.OrdinalIgnoreCase)) return true;
        return BracketChord.IsMatch(value);
    }

    private sealed class SectionBuild(string name)
    {
        public string Name { get; } = name;
        public List<ChordProLine> Lines { get; } = new();
    }

    /// <summary>
    /// ToArray copies the sequence, so each ChordProSection holds its own array.
    /// </summary>
    private static IReadOnlyList<ChordProLine> Pair(IEnumerable<ChordProLine> lines) => lines.ToArray();

    private static void AssignTag(string name, string value, ref string title, ref string artist, ref string key,
        ref string time, ref string tempo, ref string ccli, ref string license, ref string copyright)
    {
        // Names arrive lower-cased from TryDirective. Title and artist keep the first value seen,
        // so a later {subtitle} does not replace {artist}, while the other tags keep the last
        // value. Unknown directives are ignored.
        switch (name)
        {
            case "title" or "t": if (title.Length == 0) title = value; break;
            case "artist" or "subtitle" or "st": if (artist.Length == 0) artist = value; break;
            case "key": key = value; break;
            case "time": time = value; break;
            case "tempo": tempo = value; break;
            case "ccli": ccli = value; break;
            case "ccli_license": license = value; break;
            case "copyright": copyright = value; break;
        }
    }

    private static bool IsCommentDirective(string name) =>
        name == "comment" || name == "c" || name == "comment_italic" || name == "ci" || name == "comment_box" || name == "cb";

    private static bool IsSectionDirective(string name) => name switch
    {
        "comment" or "c" or "comment_italic" or "ci" or "comment_box" or "cb" => true,
        "start_of_verse" or "sov" or "start_of_chorus" or "soc" or "start_of_bridge" or "sob" => true,
        _ => false
    };

    private static bool IsEndDirective(string name) =>
        name == "end_of_verse" || name == "eov" || name == "end_of_chorus" || name == "eoc" || name == "end_of_bridge" || name == "eob";

    private static string SectionName(string directive, string value, ref int verseCount)
    {
        // An explicit value wins, so "{soc: Refrain}" gives "Refrain". Only unnamed verses advance
        // the counter, so {sov}, {sov: Intro}, {sov} give "Verse 1", "Intro", "Verse 2".
        if (value.Length > 0) return value;
        if (directive == "start_of_chorus" || directive == "soc") return "Chorus";
        if (directive == "start_of_bridge" || directive == "sob") return "Bridge";
        if (directive == "start_of_verse" || directive == "sov")
        {
            verseCount++;
            return "Verse " + verseCount.ToString(CultureInfo.InvariantCulture);
        }
        return string.Empty;
    }

    private static bool TryDirective(string line, out string name, out string value)
    {
        name = string.Empty;
        value = string.Empty;
        // The directive must fill the whole trimmed line, and the split is at the first colon. So
        // "{title: A: B}" gives name "title" and value "A: B", and a name without a colon gets an
        // empty value.
        if (line.Length < 3 || line[0] != '{' || line[line.Length - 1] != '}') return false;
        string body = line[1..^1].Trim();
        int colon = body.IndexOf(':');
        if (colon < 0)
        {
            name = body.Trim().ToLowerInvariant();
            return name.Length > 0;
        }
        name = body[..colon].Trim().ToLowerInvariant();
        value = body[(colon + 1)..].Trim();
        return name.Length > 0;
    }

    private static bool TryBracketSection(string line, out string name)
    {
        name = string.Empty;
        // Only a line that is exactly one bracket pair qualifies, such as "[Chorus]". "[G]" is
        // refused as a chord so chord-only lines stay lyric lines, and the label must also pass
        // TrySection.
        if (line.Length < 3 || line[0] != '[' || line[line.Length - 1] != ']' || line.IndexOf('[', 1) >= 0) return false;
        string inside = line[1..^1].Trim();
        if (inside.Length == 0 || ChordPitch.IsChordToken(inside)) return false;
        if (!WorshipSlideText.TrySection(inside, out string label)) return false;
        name = label;
        return true;
    }

    private static ChordProLine ReadLine(string line)
    {
        var lyric = new StringBuilder();
        var marks = new List<(int Column, string Chord)>();
        // Each recognised chord is removed from the lyric and recorded at the lyric length at that
        // point. So "[G]Amazing [D]grace" gives the lyric "Amazing grace" with G at 0 and D at 8.
        // Bracketed text that is not a chord, and an unclosed '[', stay in the lyric verbatim.
        for (int index = 0; index < line.Length; index++)
        {
            if (line[index] != '[') { lyric.Append(line[index]); continue; }
            int close = line.IndexOf(']', index + 1);
            if (close < 0) { lyric.Append(line[index]); continue; }
            string token = line[(index + 1)..close].Trim();
            if (ChordPitch.IsChordToken(token)) { marks.Add((lyric.Length, token)); index = close; }
            else { lyric.Append(line.AsSpan(index, close - index + 1)); index = close; }
        }
        string words = lyric.ToString();
        string charts = Place(marks);
        // For a chord-only line the lyric becomes empty and the chord row is trimmed on both
        // sides, losing its leading spaces.
        if (words.Trim().Length == 0) return new ChordProLine { Lyric = string.Empty, Chords = charts.Trim() };
        return new ChordProLine { Lyric = words.TrimEnd(), Chords = charts.TrimEnd() };
    }

    private static string Place(List<(int Column, string Chord)> marks)
    {
        if (marks.Count == 0) return string.Empty;
        var row = new StringBuilder();
        foreach ((int column, string chord) in marks)
        {
            // A chord that would overlap the previous one is pushed to one space after it: marks
            // (0, "Gmaj7") and (2, "D") give "Gmaj7 D".
            int target = column < row.Length ? row.Length + 1 : column;
            while (row.Length < target) row.Append(' ');
            row.Append(chord);
        }
        return row.ToString();
    }

    private static readonly Regex BracketChord = new(@"\[[A-G][#b♯♭]?", RegexOptions.Compiled | RegexOptions.CultureInvariant);
}
