using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// When a song on a worship template comes from SongSelect, this decides how the song is hooked to
/// the song on the page, so one CCLI song does not get a second library row.
/// </summary>
public static class SongSelectSongMatch
{
    /// <summary>
    /// A CCLI number is the first run of three to nine digits; shorter runs, such as a verse
    /// number, are not taken as one.
    /// </summary>
    public const int CcliDigitMinimum = 3;
    public const int CcliDigitMaximum = 9;

    /// <summary>
    /// Zero stands for "no song": UsePageSong never switches a line to it.
    /// </summary>
    public const int NoLinkedSong = 0;

    private const int ArticleStripLimit = 3;
    private const string ArticleA = "a";
    private const string ArticleAn = "an";
    private const string ArticleThe = "the";
    private const string WordAnd = "and";

    /// <summary>
    /// This is not anchored, so a title holding both a year and a number yields whichever
    /// qualifying run comes first; ten or more digits in a row yield their first nine.
    /// </summary>
    private static readonly Regex CcliDigits = new(
        @"\d{" + CcliDigitMinimum + @"," + CcliDigitMaximum + @"}",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Two titles name the same song when any of their pieces — the text outside brackets or
    /// any bracketed part — is equal. Separators, punctuation, case and leading articles are
    /// not part of the heading.
    /// </summary>
    public static bool SameSong(string? left, string? right)
    {
        var a = Pieces(left);
        var b = Pieces(right);
        foreach (var first in a)
        {
            foreach (var second in b)
            {
                // Empty pieces never match, so two titles that fold to nothing are not the same
                // song.
                if (first.Length > 0 && string.Equals(first, second, StringComparison.Ordinal)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the title, with bracketed parts left out, names one of the template's song
    /// <paramref name="slots"/>. An empty title is never a placeholder.
    /// </summary>
    public static bool IsPlaceholder(string? title, IEnumerable<string?>? slots)
    {
        // Only the text outside brackets is compared, so "Song (Live)" still counts as the slot
        // "Song".
        var wanted = NormalizePiece(OutsideParentheses(title));
        if (wanted.Length == 0 || slots == null) return false;
        foreach (var slot in slots)
        {
            if (string.Equals(wanted, NormalizePiece(slot), StringComparison.Ordinal)) return true;
        }
        return false;
    }

    /// <summary>Distinct song names across the service outline, in order.</summary>
    public static IReadOnlyList<string> TemplateSongSlots(LibrarySongCatalog? catalog)
    {
        var seen = new List<string>();
        if (catalog == null) return seen;
        foreach (var line in catalog.TemplateLines)
        {
            // Only song lines count; their kind is normalized first, so a differently written kind
            // still reads as a song.
            if (line == null || !string.Equals(WorshipItemKinds.Normalize(line.Kind), "song", StringComparison.Ordinal)) continue;
            var name = (line.Title ?? string.Empty).Trim();
            if (name.Length == 0) continue;
            var duplicate = false;
            foreach (var existing in seen)
            {
                // Duplicates are found ignoring case, and the first spelling seen is the one kept.
                if (string.Equals(existing, name, StringComparison.OrdinalIgnoreCase)) { duplicate = true; break; }
            }
            if (!duplicate) seen.Add(name);
        }
        return seen;
    }
    /// <summary>
    /// True when the page names a song and it is not the one the line already links.
    /// </summary>
    public static bool UsePageSong(int lineSongId, int pageSongId) => pageSongId != NoLinkedSong && lineSongId != pageSongId;

    /// <summary>
    /// The library row that holds this CCLI number under the same title as the page, or null.
    /// </summary>
    public static WorshipSong? SameTitleRow(IEnumerable<WorshipSong>? songs, string? number, string? pageTitle)
    {
        var wanted = (number ?? string.Empty).Trim();
        if (wanted.Length == 0 || string.IsNullOrWhiteSpace(pageTitle) || songs == null) return null;
        foreach (var song in songs)
        {
            if (song == null) continue;
            // The number must match exactly once trimmed; "0123" and "123" are different numbers
            // here.
            if (!string.Equals((song.CcliNumber ?? string.Empty).Trim(), wanted, StringComparison.Ordinal)) continue;
            if (SameSong(song.Title, pageTitle)) return song;
        }
        return null;
    }
    /// <summary>
    /// Which row the page's words belong to: the row with the number and the page's title;
    /// else the first row with the number, unless that row must be left alone, in which case
    /// none; else a new row with the page's title and number, added to the list.
    /// </summary>
    public static WorshipSong? ReservePageSong(IList<WorshipSong>? songs, string? number, string? pageTitle, IEnumerable<string?>? slots)
    {
        if (songs == null) return null;
        var sameTitle = SameTitleRow(songs, number, pageTitle);
        if (sameTitle != null) return sameTitle;
        // The page's title matched no row, so the first row with the number is reused only if it
        // may be overwritten.
        var first = FirstWithNumber(songs, number);
        if (first != null && !LeaveExistingSong(first.Title, pageTitle, WorshipSongContent.HasUsableLyrics(first.Lyrics), !string.IsNullOrWhiteSpace(first.Author), slots))
            return first;
        // A row with the number exists but must be kept: nothing is returned, and no second row is
        // added for that number.
        if (first != null) return null;

        var heading = (pageTitle ?? string.Empty).Trim();
        var ccli = (number ?? string.Empty).Trim();
        // A new row needs both a heading and a number; without them the list is left unchanged.
        if (heading.Length == 0 || ccli.Length == 0) return null;
        var minted = new WorshipSong { Title = heading, CcliNumber = ccli };
        // The new row is added to the caller's list, so a second call with the same number and
        // title finds it instead of adding another.
        songs.Add(minted);
        return minted;
    }

    /// <summary>
    /// The song the editor opens: the first match, unless its title names another song than
    /// the page, in which case the row with the number and the page's title.
    /// </summary>
    public static WorshipSong? EditorSong(IEnumerable<WorshipSong>? songs, WorshipSong? firstMatch, string? number, string? pageTitle)
    {
        var heading = (pageTitle ?? string.Empty).Trim();
        if (firstMatch != null && heading.Length > 0 && !string.IsNullOrWhiteSpace(firstMatch.Title)
            && !SameSong(firstMatch.Title, heading))
            return SameTitleRow(songs, number, heading);
        return firstMatch;
    }

    /// <summary>
    /// Whether to ask before linking: only when both titles are set, the target is not a
    /// placeholder, and the two name different songs.
    /// </summary>
    public static bool AsksBeforeLink(string? targetTitle, string? pageTitle, IEnumerable<string?>? slots)
    {
        var want = (targetTitle ?? string.Empty).Trim();
        var page = (pageTitle ?? string.Empty).Trim();
        if (want.Length == 0 || page.Length == 0) return false;
        // A placeholder target is meant to be filled by the page's song, so there is nothing to
        // ask.
        if (IsPlaceholder(want, slots)) return false;
        return !SameSong(want, page);
    }

    /// <summary>
    /// The library title when there is one, else the row's own title. Empty when neither exists.
    /// </summary>
    public static string TargetTitle(string? libraryTitle, string? rowTitle)
    {
        var library = (libraryTitle ?? string.Empty).Trim();
        if (library.Length > 0) return library;
        return (rowTitle ?? string.Empty).Trim();
    }

    /// <summary>
    /// The title the editor shows: the typed title when the library matched or the page has
    /// no heading; otherwise the page heading when the typed title is empty, a placeholder or
    /// another song; else the typed title.
    /// </summary>
    public static string EditorTitle(string? typedTitle, string? pageTitle, bool libraryMatched, IEnumerable<string?>? slots)
    {
        var typed = (typedTitle ?? string.Empty).Trim();
        var heading = (pageTitle ?? string.Empty).Trim();
        if (libraryMatched || heading.Length == 0) return typed;
        // A placeholder or a different song yields to the page heading, so the editor shows the
        // song actually being fetched.
        if (typed.Length == 0 || IsPlaceholder(typed, slots) || !SameSong(typed, heading)) return heading;
        return typed;
    }

    /// <summary>
    /// Whether the linked song must be left alone and the page's song kept apart: never when
    /// both titles name the same song; always when the linked title is a placeholder; else
    /// when the linked song already has lyrics or authors.
    /// </summary>
    public static bool LeaveExistingSong(string? linkedTitle, string? pageTitle, bool hasLyrics, bool hasAuthors, IEnumerable<string?>? slots)
    {
        // Without both titles there is nothing to tell the songs apart, so the linked song is not
        // kept apart.
        if (string.IsNullOrWhiteSpace(pageTitle)) return false;
        if (string.IsNullOrWhiteSpace(linkedTitle)) return false;
        // Same heading as the page: the linked song takes the page's version, even when it
        // already holds lyrics and authors.
        if (SameSong(linkedTitle, pageTitle)) return false;
        // A placeholder title names a template slot, so it is kept apart even when empty of
        // lyrics.
        if (IsPlaceholder(linkedTitle, slots)) return true;
        return hasLyrics || hasAuthors;
    }

    /// <summary>
    /// Declining the page song always keeps the current link; otherwise the song is either kept
    /// apart or stamped as linked, as LeaveExistingSong decides.
    /// </summary>
    public static SongSelectLinkStep Plan(string? linkedTitle, string? pageTitle, bool hasLyrics, bool hasAuthors, bool chosePageSong, IEnumerable<string?>? slots)
    {
        if (!chosePageSong) return SongSelectLinkStep.KeepCurrent;
        if (LeaveExistingSong(linkedTitle, pageTitle, hasLyrics, hasAuthors, slots)) return SongSelectLinkStep.SeparateSong;
        return SongSelectLinkStep.StampLinked;
    }

    /// <summary>
    /// The CCLI number to fetch: the song's own when it has one, else the row's.
    /// </summary>
    public static string FetchNumber(string? songNumber, string? rowNumber)
    {
        // Both numbers go through Digits, so a number embedded in a heading still counts, and text
        // without a number falls back to the row's.
        var song = Digits(songNumber);
        if (song.Length > 0) return song;
        return Digits(rowNumber);
    }

    /// <summary>
    /// The CCLI number inside a string that may also carry the rest of a song's heading,
    /// or empty when there is none.
    /// </summary>
    public static string Digits(string? value)
    {
        var match = CcliDigits.Match(value ?? string.Empty);
        return match.Success ? match.Value : string.Empty;
    }

    /// <summary>True when <paramref name="value"/> holds a CCLI number at all.</summary>
    public static bool HasNumber(string? value) => Digits(value).Length > 0;

    /// <summary>
    /// Whether the page's song number is the number that was asked for.
    /// </summary>
    public static bool PageNumberMatches(string? expected, string? actual)
    {
        var want = Digits(expected);
        var heard = Digits(actual);
        // Two strings without any number never match, even though both give empty.
        return want.Length > 0 && string.Equals(want, heard, StringComparison.Ordinal);
    }

    /// <summary>
    /// Fetched lyrics may be saved only when the page's number is the one asked for.
    /// </summary>
    public static bool MaySaveFetchedLyrics(string? expected, string? actual)
    {
        return PageNumberMatches(expected, actual);
    }

    /// <summary>
    /// Whether a page read is settled. A read without acceptable words is not. A read whose
    /// number matches, or where no number was expected, is. A read without a number is settled
    /// as is when no page number is required; otherwise only on the last look, and then as a
    /// mismatch. A read with another number is settled as a mismatch, its words dropped.
    /// </summary>
    public static bool SettlePageRead(SongSelectLyricRead? read, string expectedCcli, bool lastLook, bool requirePageNumber)
    {
        if (read == null) return false;
        // A read whose words are not accepted stays open, whatever its number says.
        if (SongSelectLyrics.Accept(read.Text).Length == 0) return false;
        // When no number was expected, any read with acceptable words is settled.
        if (!HasNumber(expectedCcli) || PageNumberMatches(expectedCcli, read.SongNumber)) return true;
        // No number at all: a page that may still be loading. A number that disagrees names
        // another song.
        if (!HasNumber(read.SongNumber))
        {
            if (!requirePageNumber) return true;
            // Before the last look a read without a number is retried, since the page may not have
            // shown it yet.
            if (!lastLook) return false;
        }
        // From here on the read is a mismatch: its words are cleared so they cannot be saved under
        // the wrong song.
        read.Text = string.Empty;
        read.NumberDisagrees = true;
        return true;
    }

    private static WorshipSong? FirstWithNumber(IEnumerable<WorshipSong>? songs, string? number)
    {
        var wanted = (number ?? string.Empty).Trim();
        if (wanted.Length == 0) return null;
        // Null rows are skipped and a null list gives null; this is also the row ReservePageSong
        // reuses.
        foreach (var song in songs ?? Array.Empty<WorshipSong>())
        {
            if (song != null && string.Equals((song.CcliNumber ?? string.Empty).Trim(), wanted, StringComparison.Ordinal))
                return song;
        }
        return null;
    }

    private static string OutsideParentheses(string? title)
    {
        var text = title ?? string.Empty;
        var builder = new StringBuilder();
        var index = 0;
        while (index < text.Length)
        {
            var c = text[index];
            // An unclosed bracket is kept as ordinary text, and so is everything after it.
            if (c != '(') { builder.Append(c); index++; continue; }
            var close = text.IndexOf(')', index + 1);
            if (close < 0) { builder.Append(c); index++; continue; }
            // Nested brackets are not tracked: "(a (b) c)" drops up to the first ')' and keeps "
            // c)".
            index = close + 1;
        }
        return builder.ToString();
    }

    private static List<string> Pieces(string? title)
    {
        var pieces = new List<string>();
        var text = title ?? string.Empty;
        var outer = new StringBuilder();
        var index = 0;
        while (index < text.Length)
        {
            var c = text[index];
            if (c != '(') { outer.Append(c); index++; continue; }
            var close = text.IndexOf(')', index + 1);
            if (close < 0) { outer.Append(c); index++; continue; }
            // Each bracketed part is its own piece, so "Song (Other Name)" matches either "Song"
            // or "Other Name".
            AddPiece(pieces, text.Substring(index + 1, close - index - 1));
            index = close + 1;
        }
        AddPiece(pieces, outer.ToString());
        return pieces;
    }

    private static void AddPiece(List<string> pieces, string? text)
    {
        var piece = NormalizePiece(text);
        if (piece.Length > 0) pieces.Add(piece);
    }

    private static string NormalizePiece(string? text)
    {
        var builder = new StringBuilder();
        var space = false;
        var input = text ?? string.Empty;
        for (var index = 0; index < input.Length; index++)
        {
            var c = input[index];
            // Letters and digits are kept in lowercase; other punctuation, such as apostrophes, is
            // dropped without a break, so "Don't" folds to "dont".
            if (char.IsLetterOrDigit(c)) { builder.Append(char.ToLowerInvariant(c)); space = false; continue; }
            // '&' becomes "and", so "Love & Mercy" and "Love and Mercy" fold to the same "love and
            // mercy".
            if (c == '&') { AppendWord(builder, WordAnd, ref space); continue; }
            // Spaces, hyphens, slashes and dashes all become a single space, so "Here-I Am" folds
            // to "here i am".
            if (c == ' ' || c == '-' || c == '/' || c == '–' || c == '—') { AppendBreak(builder, ref space); continue; }
        }
        return StripArticles(builder.ToString().Trim());
    }

    private static void AppendBreak(StringBuilder builder, ref bool pendingSpace)
    {
        // Never starts with a space or doubles one; a trailing space is trimmed later.
        if (builder.Length <= 0 || pendingSpace) return;
        builder.Append(' ');
        pendingSpace = true;
    }

    private static void AppendWord(StringBuilder builder, string word, ref bool pendingSpace)
    {
        AppendBreak(builder, ref pendingSpace);
        builder.Append(word);
        pendingSpace = false;
        AppendBreak(builder, ref pendingSpace);
    }

    /// <summary>
    /// Drops leading articles ("a", "an", "the"), up to three in a row, so spellings with and
    /// without them compare equal.
    /// </summary>
    private static string StripArticles(string folded)
    {
        var current = folded;
        // Three passes at most: "the a song" becomes "song" after two passes, and the loop ends
        // once nothing changes.
        for (var pass = 0; pass < ArticleStripLimit; pass++)
        {
            var next = DropOneArticle(current);
            if (string.Equals(next, current, StringComparison.Ordinal)) break;
            current = next;
        }
        return current;
    }

    private static string DropOneArticle(string folded)
    {
        string rest;
        if (StartsWithArticle(folded, ArticleA, out rest)
            || StartsWithArticle(folded, ArticleAn, out rest)
            || StartsWithArticle(folded, ArticleThe, out rest))
            return rest;
        return folded;
    }

    private static bool StartsWithArticle(string folded, string article, out string rest)
    {
        rest = string.Empty;
        var prefix = article + " ";
        if (!folded.StartsWith(prefix, StringComparison.Ordinal)) return false;
        rest = folded.Substring(prefix.Length).Trim();
        // A song named after its own article leaves nothing to compare; keeping it beats
        // matching an empty title to every other one.
        return rest.Length > 0;
    }
}
