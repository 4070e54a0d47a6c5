using System.Globalization;
using System.IO;
using System.Text;

namespace PrineZo;

/// <summary>
/// Matches the planned hymn to the pasted copyright index (advisory only).
///
/// The index is a CSV export whose header row names its <c>entry</c>, <c>type</c> and
/// <c>hymn_number</c> columns. A song is matched first by its title and then by the
/// first line of its verse. A matched entry gives the card its number and the book's
/// own title for that number. When nothing is matched no card is made.
/// </summary>
public sealed class HymnalIndex
{
    /// <summary>
    /// Used whenever the configured template is empty or lacks either placeholder, so a card always
    /// names both the title and the number.
    /// </summary>
    public const string FallbackTemplate = "You can find {title} number {number} in the blue Baptist Hymnal";

    /// <summary>
    /// Keyed by the Normalize form of each entry. The first entry for a key is kept.
    /// </summary>
    private readonly Dictionary<string, HymnalEntry> _byKey;
    /// <summary>
    /// Hymn number to the book's own title, filled only from entries that are titles.
    /// </summary>
    private readonly Dictionary<int, string> _titles;

    private HymnalIndex(Dictionary<string, HymnalEntry> byKey, Dictionary<int, string> titles)
    {
        _byKey = byKey;
        _titles = titles;
    }

    public int Count => _byKey.Count;

    /// <summary>Load and parse the pasted index; a problem is never an exception.</summary>
    public static HymnalIndex Load(string path, out string problem)
    {
        problem = string.Empty;
        // A blank path means no index is configured, so an empty index is returned with no problem
        // reported.
        string value = (path ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return Empty();
        }

        // A missing file and an unreadable file report the same problem, so the user sees one
        // message for both.
        if (!File.Exists(value))
        {
            problem = Strings.Get("Hymnal_Missing");
            return Empty();
        }

        string csv;
        try
        {
            csv = File.ReadAllText(value);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            problem = Strings.Get("Hymnal_Missing");
            SimpleFileLogger.LogWarning("The hymnal index could not be read. " + value + " " + ex.Message);
            return Empty();
        }

        // Parse sets its own problem text, which replaces the empty one set above.
        return Parse(csv, out problem);
    }

    /// <summary>Parse the exported CSV; the header row names its columns.</summary>
    public static HymnalIndex Parse(string csv, out string problem)
    {
        problem = string.Empty;
        // A null text reads as empty, which gives no rows and reports a bad index.
        List<string[]> rows = ParseCsv(csv ?? string.Empty);
        if (rows.Count == 0)
        {
            problem = Strings.Get("Hymnal_Bad");
            return Empty();
        }

        // Header names are matched after trimming and ignoring case. The type column is optional;
        // entry and hymn_number are required.
        int entry = Column(rows[0], "entry");
        int type = Column(rows[0], "type");
        int number = Column(rows[0], "hymn_number");
        if (entry < 0 || number < 0)
        {
            problem = Strings.Get("Hymnal_Bad");
            return Empty();
        }

        // Ordinal comparison is enough because Normalize has already lower-cased and folded the
        // keys.
        Dictionary<string, HymnalEntry> byKey = new(StringComparer.Ordinal);
        Dictionary<int, string> titles = new();
        // Row 0 is the header, so data starts at 1.
        for (int i = 1; i < rows.Count; i++)
        {
            string[] columns = rows[i];
            string printed = Cell(columns, entry).Trim();
            // Rows with no entry text or no usable number are skipped, not reported.
            if (printed.Length == 0 || !TryNumber(Cell(columns, number), out int hymnNumber, out string hymnPrinted))
            {
                continue;
            }

            // With no type column every kind is empty, so IsTitle decides alone whether the entry
            // can title its number.
            string kind = type < 0 ? string.Empty : Cell(columns, type).Trim();
            HymnalEntry hit = new(printed, kind, hymnNumber, hymnPrinted);

            // The first entry wins when two share a normalized key.
            string key = Normalize(printed);
            // A key that normalizes to empty (punctuation only) can never be looked up, so it is
            // not stored.
            if (key.Length > 0 && !byKey.ContainsKey(key))
            {
                byKey[key] = hit;
            }

            // Only an entry that names the hymn itself can title its number, so a
            // verse can never read as the hymn's title.
            if (hit.IsTitle && !titles.ContainsKey(hymnNumber))
            {
                titles[hymnNumber] = printed;
            }
        }

        // A header with no usable rows counts as a bad index, not as an empty one.
        if (byKey.Count == 0)
        {
            problem = Strings.Get("Hymnal_Bad");
            return Empty();
        }

        return new HymnalIndex(byKey, titles);
    }

    /// <summary>
    /// Case, spacing and punctuation folded away before comparing.
    /// Underscores, bullets and dashes count as punctuation so a slide
    /// title like <c>Nothing_But_the_BlooD</c> matches the entry it is built from.
    /// Quotes and apostrophes, straight or curly, opening or closing, are dropped
    /// without leaving a word break.
    /// </summary>
    public static string Normalize(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        // FormKC folds compatibility forms such as full-width letters and ligatures into plain
        // letters before the checks below.
        string folded = text.Normalize(NormalizationForm.FormKC);
        StringBuilder builder = new(folded.Length);
        foreach (char character in folded)
        {
            switch (character)
            {
                // Dropping these characters outright keeps contractions whole: "Don't" becomes
                // "dont", not "don t".
                case '"' or '\'' or '«' or '»' or 'ʼ' or '‘' or '’' or '‛' or '“' or '”':
                    continue;
            }

            // Every other non-letter, non-digit character becomes at most one space, so runs
            // collapse. For example "Nothing_But_the_BlooD" gives "nothing but the blood".
            if (char.IsLetterOrDigit(character))
            {
                builder.Append(char.ToLowerInvariant(character));
            }
            else if (builder.Length > 0 && builder[^1] != ' ')
            {
                builder.Append(' ');
            }
        }

        // Trim removes the single trailing space left when the text ends in punctuation.
        return builder.ToString().Trim();
    }

    /// <summary>
    /// The first verse of the lyric, which is one line per slide.
    /// A section label is not part of the verse.
    /// </summary>
    public static string FirstVerseLine(string? lyrics)
    {
        // CRLF and lone CR are both turned into LF so that one split handles every line-ending
        // style.
        string text = (lyrics ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n');
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            // Blank lines and section labels are passed over, so the first sung line is returned.
            if (line.Length == 0 || WorshipSlideText.TrySection(line, out _))
            {
                continue;
            }

            return line;
        }

        return string.Empty;
    }

    /// <summary>The hymn the song names, matched first by title and then by verse.</summary>
    public HymnalEntry? Match(string? songTitle, string? lyrics)
    {
        // A title match wins even when the verse would match a different entry.
        HymnalEntry? byTitle = Find(songTitle);
        if (byTitle != null)
        {
            return byTitle;
        }

        return Find(FirstVerseLine(lyrics));
    }

    /// <summary>
    /// The card for a matched hymn, from the template in Worship settings.
    /// </summary>
    public string Card(HymnalEntry? hit, string template)
    {
        if (hit == null)
        {
            return string.Empty;
        }

        // The book's own title for the number, which is normally what the
        // congregation calls the hymn and can differ from the copy in a song pack.
        string title = _titles.TryGetValue(hit.Number, out string? booksTitle) && booksTitle.Length > 0
            ? booksTitle : hit.Entry;

        // A template that is blank after trimming falls through to FallbackTemplate.
        string resolved = HymnalCardEditor.TrimLines(template);
        // Ordinal checks, so placeholders must be written exactly as "{title}" and "{number}".
        if (resolved.Length == 0 || !resolved.Contains("{title}", StringComparison.Ordinal)
            || !resolved.Contains("{number}", StringComparison.Ordinal))
        {
            resolved = FallbackTemplate;
        }

        // NumberText is used rather than Number, so the card shows the number as printed.
        return HymnalCardEditor.TrimLines(resolved
            .Replace("{title}", title, StringComparison.Ordinal)
            .Replace("{number}", hit.NumberText, StringComparison.Ordinal));
    }

    private HymnalEntry? Find(string? text)
    {
        string key = Normalize(text);
        // An empty key never looks up, so blank input always gives null.
        return key.Length > 0 && _byKey.TryGetValue(key, out var hit) ? hit : null;
    }

    private static HymnalIndex Empty()
    {
        return new HymnalIndex(new Dictionary<string, HymnalEntry>(StringComparer.Ordinal), new Dictionary<int, string>());
    }

    /// <summary>True when any cell of the row holds text, so blank rows are skipped.</summary>
    private static bool RowHasText(List<string> row)
    {
        foreach (string value in row)
        {
            if (value.Trim().Length > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The printed number and its first value. A printing pair such as
    /// <c>309,310</c> gives its first number.
    /// </summary>
    private static bool TryNumber(string cell, out int number, out string printed)
    {
        // A byte-order mark is stripped because it can lead the first cell of an export.
        printed = (cell ?? string.Empty).Trim().TrimStart('\uFEFF');
        if (int.TryParse(printed, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
            && number > 0)
        {
            return true;
        }

        // A pair such as "309,310" gives 309. Every part must be a positive integer, so "309,"
        // fails.
        string[] values = printed.Split(',');
        int first = 0;
        // A lone value that is not a positive integer is rejected here.
        if (values.Length < 2)
        {
            number = 0;
            return false;
        }

        foreach (string value in values)
        {
            if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int part) || part <= 0)
            {
                number = 0;
                return false;
            }

            if (first == 0)
            {
                first = part;
            }
        }

        number = first;
        return true;
    }

    private static int Column(string[] header, string name)
    {
        for (int i = 0; i < header.Length; i++)
        {
            if (header[i].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }

        return -1;
    }

    private static string Cell(string[] row, int index)
    {
        // A short row or a missing column reads as empty instead of throwing.
        return index >= 0 && index < row.Length ? row[index] : string.Empty;
    }

    /// <summary>A small comma-separated reader with double-quote escaping.</summary>
    private static List<string[]> ParseCsv(string text)
    {
        List<string[]> rows = new();
        StringBuilder cell = new();
        List<string> row = new();
        bool quoted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char character = text[i];
            if (quoted)
            {
                if (character == '"')
                {
                    // Inside quotes a doubled quote is a literal quote. A single quote closes the
                    // quoted part.
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    cell.Append(character);
                }

                continue;
            }

            if (character == '"')
            {
                quoted = true;
            }
            else if (character == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (character == '\n')
            {
                // Drops the CR of a CRLF pair that ends the last cell.
                row.Add(cell.ToString().TrimEnd('\r'));
                cell.Clear();
                // Rows whose cells are all blank are dropped, so blank lines never become data.
                if (RowHasText(row))
                {
                    rows.Add(row.ToArray());
                }

                row.Clear();
            }
            else if (character != '\r')
            {
                cell.Append(character);
            }
        }

        // Keeps a last row that has no trailing newline.
        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            if (RowHasText(row))
            {
                rows.Add(row.ToArray());
            }
        }

        return rows;
    }
}
