using System.Text.RegularExpressions;

namespace PrineZo;

// The CCLI credit block SongSelect puts below the lyrics of many songs: the copyright line,
// the authors, the CCLI song number, and "For use solely with the SongSelect® Terms of Use.
// All rights reserved. www.ccli.com". Left in, those lines become the final lyric slide.
// Separate recognises them as the song's credits and lifts them out. One place decides this.
public static class SongSelectCredits
{
    // What Separate found, already lifted apart. Lyrics is the song alone (exactly what
    // WithoutLyricCredits returns). Copyright, Authors and SongNumber are taken from the lines
    // actually moved, so they are blank when Separate moved nothing. Removed is every line that
    // left, blank-collapsed, in reading order.
    public readonly record struct Lift(string Lyrics, string Copyright, string Authors, string SongNumber, string Removed);

    const int MaxCopyrightCharacters = 500;
    const int MaxAuthorsCharacters = 300;

    // Removes the trailing credit block from each section, and the section's heading when nothing
    // but credits followed it. Returns the text unchanged when there is no credit block.
    // Deterministic and side-effect free.
    public static Lift Separate(string? text)
    {
        var source = text ?? string.Empty;
        if (source.Length == 0) return new Lift(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        // Lines are split on '\n' only, so "\r\n" is folded first and lone '\r' after it; the
        // other order would turn "\r\n" into two breaks.
        var normalized = source.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        var lines = normalized.Split('\n');
        var drop = new bool[lines.Length];
        var index = 0;
        while (index < lines.Length)
        {
            var headed = IsSection(lines[index]);
            var start = headed ? index + 1 : index;
            var end = start;
            while (end < lines.Length && !IsSection(lines[end])) end++;
            // The heading is dropped only when every non-blank line under it was a credit, so a
            // verse ending in credits keeps its heading.
            if (MarkTrailing(lines, start, end, drop) && headed) drop[index] = true;
            index = end;
            // A heading-less run of zero lines means the current line is itself a heading that
            // IsSection rejected at start; stepping one line avoids looping forever on the same
            // index.
            if (!headed && end == start) index++;
        }
        var removed = new List<string>();
        var moved = false;
        for (var i = 0; i < lines.Length; i++)
        {
            if (!drop[i]) continue;
            moved = true;
            var kept = Collapse(lines[i]);
            if (kept.Length > 0) removed.Add(kept);
        }
        // Nothing dropped means the caller gets the original text exactly, with its own line
        // endings and untrimmed, rather than the normalized form.
        if (!moved) return new Lift(source, string.Empty, string.Empty, string.Empty, string.Empty);
        var keptLines = new List<string>(lines.Length);
        for (var i = 0; i < lines.Length; i++) if (!drop[i]) keptLines.Add(lines[i]);
        return new Lift(string.Join('\n', keptLines).Trim(), CopyrightOf(removed), AuthorsOf(removed), SongNumberOf(removed), string.Join('\n', removed));
    }

    public static string WithoutLyricCredits(string? text)
    {
        var lift = Separate(text);
        // Removed holds only non-blank dropped lines, so a lift that dropped nothing but blank
        // lines falls back to the untouched input.
        return lift.Removed.Length > 0 ? lift.Lyrics : (text ?? string.Empty);
    }

    // True when a song is nothing BUT a credit block: blank-collapsed, the whole thing reads as a
    // trailing credit block with no verse ahead of it.
    public static bool IsCreditsOnly(IEnumerable<string?> lines)
    {
        var content = new List<string?>();
        if (lines != null) foreach (var line in lines) if (Collapse(line).Length > 0) content.Add(line);
        // Zero means the credit block starts at the first non-blank line, so no verse precedes it;
        // an empty or null song is never credits-only.
        return content.Count > 0 && TrailingStart(content) == 0;
    }

    /// <summary>
    /// Marks the section's trailing credit lines in drop and reports whether the whole section was
    /// credits, which tells Separate to drop its heading too. Blank lines between credits are never
    /// marked, so they stay in the lyrics.
    /// </summary>
    static bool MarkTrailing(string[] lines, int start, int end, bool[] drop)
    {
        var content = new List<int>();
        for (var i = start; i < end; i++) if (Collapse(lines[i]).Length > 0) content.Add(i);
        if (content.Count == 0) return false;
        var values = new List<string?>(content.Count);
        foreach (var i in content) values.Add(lines[i]);
        var cut = TrailingStart(values);
        if (cut < 0) return false;
        for (var i = cut; i < content.Count; i++) drop[content[i]] = true;
        return cut == 0;
    }

    // Where the trailing credit block begins within a section's non-blank lines, or -1 when there
    // is none. Walking back from the end: a recognized credit line or the CCLI number is strong;
    // an author line is a name list (comma or pipe separated) and only counts as credits when a
    // strong line stands next to it.
    static int TrailingStart(IEnumerable<string?> source)
    {
        var content = new List<string?>();
        foreach (var line in source) if (Collapse(line).Length > 0) content.Add(line);
        if (content.Count == 0) return -1;
        var cut = content.Count;
        var sawStrong = false;
        while (cut > 0)
        {
            var line = content[cut - 1]!;
            if (IsStrong(line))
            {
                sawStrong = true;
                cut--;
                continue;
            }
            if (!IsAuthor(line)) break;
            cut--;
        }
        // A run of author lines alone is never credits, and a last line that is not a credit means
        // no block at all.
        if (!sawStrong || cut == content.Count) return -1;
        for (var i = cut; i < content.Count; i++)
        {
            if (IsStrong(content[i]!)) continue;
            if (!IsAuthor(content[i]!)) return -1;
            var near = (i > cut && IsStrong(content[i - 1]!)) || (i + 1 < content.Count && IsStrong(content[i + 1]!));
            if (!near) return -1;
        }
        return cut;
    }

    static bool IsSection(string? line) => WorshipSlideText.TrySection(line, out _);

    static readonly Regex SongNumberLine = new(
        @"^CCLI\s+Song\s*#\s*(\d{3,9})\b", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    static readonly Regex CopyrightStart = new(
        @"^(©|\(c\)|copyright\b)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    static bool IsStrong(string? line)
    {
        var folded = Fold(line);
        // Lines over 240 characters are treated as lyrics however they begin.
        if (folded.Length == 0 || folded.Length > 240) return false;
        if (SongNumberLine.IsMatch(folded)) return true;
        // Also catches a song-number line whose number has fewer than three or more than nine
        // digits, which SongNumberLine rejects; SongNumberOf then finds no number.
        if (Regex.IsMatch(folded, @"^CCLI\s+Song\s*#", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) return true;
        if (Regex.IsMatch(folded, @"^CCLI\s+License\s*#", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) return true;
        if (CopyrightStart.IsMatch(folded)) return true;
        if (folded.Contains("for use solely with the songselect", StringComparison.OrdinalIgnoreCase)) return true;
        if (folded.Contains("songselect terms of use", StringComparison.OrdinalIgnoreCase)) return true;
        if (folded.Contains("www.ccli.com", StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    // An author line: one or more person names, comma or pipe separated. Single-token words are
    // excluded so an ordinary lyric ("Holy, Holy, Holy") is never mistaken for credits.
    static bool IsAuthor(string? line)
    {
        var folded = Fold(line);
        if (folded.Length == 0 || folded.Length > 80) return false;
        // A strong line or a section heading is never a name list.
        if (IsStrong(folded) || IsSection(folded)) return false;
        // Pipe lists accept one-word names as long as one part has a space or a dot, e.g. "Chris |
        // J. Smith".
        if (folded.Contains('|', StringComparison.Ordinal))
        {
            var parts = folded.Split('|');
            if (parts.Length < 2) return false;
            var sawLong = false;
            foreach (var part in parts)
            {
                if (!IsPersonName(part)) return false;
                if (Collapse(part).Contains(' ', StringComparison.Ordinal) || Collapse(part).Contains('.', StringComparison.Ordinal)) sawLong = true;
            }
            return sawLong;
        }
        var commaParts = folded.Split(',');
        if (commaParts.Length < 2) return false;
        foreach (var part in commaParts)
        {
            if (!IsPersonName(part)) return false;
            var words = Collapse(part).Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
            // Each comma part needs two or three words, so "Holy, Holy, Holy" fails on the word
            // count.
            if (words < 2 || words > 3) return false;
        }
        return true;
    }

    static bool IsPersonName(string part)
    {
        var text = Collapse(part);
        if (text.Length == 0 || text.Length > 60) return false;
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A person name is a few capitalised words or initials.
        if (words.Length == 0 || words.Length > 5) return false;
        foreach (var word in words)
        {
            if (Regex.IsMatch(word, @"^[A-Z]\.?$", RegexOptions.CultureInvariant)) continue;
            // Only ASCII capitals open a name, so names starting with an accented letter are not
            // seen as authors.
            if (Regex.IsMatch(word, @"^[A-Z][A-Za-z'’\-]+\.?$", RegexOptions.CultureInvariant)) continue;
            return false;
        }
        return true;
    }

    static string CopyrightOf(List<string> removed)
    {
        foreach (var line in removed)
        {
            if (CopyrightStart.IsMatch(line)) return Clamp(line, MaxCopyrightCharacters);
        }
        return string.Empty;
    }

    static string AuthorsOf(List<string> removed)
    {
        foreach (var line in removed)
        {
            if (IsAuthor(line)) return Clamp(line, MaxAuthorsCharacters);
        }
        return string.Empty;
    }

    static string SongNumberOf(List<string> removed)
    {
        foreach (var line in removed)
        {
            var match = SongNumberLine.Match(line);
            if (match.Success) return match.Groups[1].Value;
        }
        return string.Empty;
    }

    static string Clamp(string text, int max)
    {
        var single = Collapse(text);
        // Cutting at max can end on a space, hence the second Trim; the result can be shorter than
        // max.
        return single.Length <= max ? single : single[..max].Trim();
    }

    /// <summary>
    /// ® and ™ are removed so "SongSelect® Terms of Use" still matches the plain phrase.
    /// </summary>
    static string Fold(string? line) => Collapse(line).Replace("®", string.Empty, StringComparison.Ordinal).Replace("™", string.Empty, StringComparison.Ordinal).Trim();

    static string Collapse(string? text) => Regex.Replace(text ?? string.Empty, @"\s+", " ").Trim();
}
