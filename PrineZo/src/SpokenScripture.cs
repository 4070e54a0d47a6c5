using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Finds the Bible references in what a preacher said ("John three sixteen", "Romans chapter
/// eight verse twenty eight", "turn to Psalm 23") or typed ("John 3:16-18"). A bare "verse five"
/// or "chapter four" resolves against the book and chapter heard before, passed in as the
/// context, at a lower confidence.
/// </summary>
public static class SpokenScripture
{
    /// <summary>Book, chapter and verse, marked with a colon or the word verse.</summary>
    public const double MarkedConfidence = 0.9;
    /// <summary>Book, chapter and verse said as bare numbers.</summary>
    public const double SpokenConfidence = 0.8;
    /// <summary>A book and chapter only.</summary>
    public const double ChapterConfidence = 0.7;
    /// <summary>A verse or chapter that leans on the book heard before.</summary>
    public const double ContextConfidence = 0.62;

    private static readonly Dictionary<string, int> Units = new(StringComparer.Ordinal)
    {
        ["zero"] = 0, ["one"] = 1, ["two"] = 2, ["three"] = 3, ["four"] = 4, ["five"] = 5, ["six"] = 6,
        ["seven"] = 7, ["eight"] = 8, ["nine"] = 9, ["ten"] = 10, ["eleven"] = 11, ["twelve"] = 12,
        ["thirteen"] = 13, ["fourteen"] = 14, ["fifteen"] = 15, ["sixteen"] = 16, ["seventeen"] = 17,
        ["eighteen"] = 18, ["nineteen"] = 19,
    };

    private static readonly Dictionary<string, int> Tens = new(StringComparer.Ordinal)
    {
        ["twenty"] = 20, ["thirty"] = 30, ["forty"] = 40, ["fifty"] = 50, ["sixty"] = 60,
        ["seventy"] = 70, ["eighty"] = 80, ["ninety"] = 90,
    };

    private static readonly (string[] Words, string Book)[] BookNames = BuildBookNames();

    public static SpokenScriptureResult Parse(string? text, ScriptureContext context = default)
    {
        // Lowercased, then only digit runs, letter runs, ":" and "-" survive, so "John 3:16-18."
        // becomes john, 3, :, 16, -, 18 and punctuation drops out.
        var tokens = Regex.Matches((text ?? string.Empty).ToLowerInvariant(), @"\d+|[a-z]+|[:\-]")
            .Cast<Match>().Select(match => match.Value).ToList();
        var hits = new List<SpokenScriptureHit>();
        int i = 0;
        while (i < tokens.Count)
        {
            if (TryBook(tokens, i, out var book, out int next))
            {
                int j = next;
                if (At(tokens, j, "chapter")) j++;
                // The chapter must lie in 1..Chapters(book); Math.Max keeps chapter 1 valid when
                // the library reports no chapters.
                if (TryNumber(tokens, ref j, out int chapter) && chapter >= 1 && chapter <= Math.Max(1, ScriptureLibrary.Chapters(book)))
                {
                    // Without a colon or "verse", the next number is still read as a verse, as in
                    // "john three sixteen".
                    bool marked = At(tokens, j, ":") || At(tokens, j, "verse") || At(tokens, j, "verses");
                    int k = marked ? j + 1 : j;
                    if (TryNumber(tokens, ref k, out int verse) && Fits(book, chapter, verse))
                    {
                        int end = ReadEnd(tokens, ref k, book, chapter, verse);
                        hits.Add(Hit(book, chapter, verse, end, marked ? MarkedConfidence : SpokenConfidence, marked ? "marked" : "spoken"));
                        i = k;
                    }
                    else
                    {
                        // Verse and end 0 mean the whole chapter; i = j leaves any unread number
                        // for the next pass.
                        hits.Add(Hit(book, chapter, 0, 0, ChapterConfidence, "chapter"));
                        i = j;
                    }

                    // Every book-and-chapter hit becomes the context that a later bare "verse" or
                    // "chapter" leans on.
                    context = new ScriptureContext(book, chapter);
                    continue;
                }

                // A book name with no valid chapter gives no hit and leaves the context alone.
                i = next;
                continue;
            }

            if ((At(tokens, i, "verse") || At(tokens, i, "verses")) && context.HasChapter)
            {
                int k = i + 1;
                if (TryNumber(tokens, ref k, out int verse) && Fits(context.Book, context.Chapter, verse))
                {
                    int end = ReadEnd(tokens, ref k, context.Book, context.Chapter, verse);
                    hits.Add(Hit(context.Book, context.Chapter, verse, end, ContextConfidence, "context"));
                    i = k;
                    continue;
                }
            }

            if (At(tokens, i, "chapter") && !string.IsNullOrEmpty(context.Book))
            {
                int k = i + 1;
                if (TryNumber(tokens, ref k, out int chapter) && chapter >= 1 && chapter <= Math.Max(1, ScriptureLibrary.Chapters(context.Book)))
                {
                    // The chapter becomes the context even when no verse follows.
                    context = new ScriptureContext(context.Book, chapter);
                    // After a bare "chapter" only "verse" or ":" marks a verse, and a plain number
                    // is not taken as one.
                    bool marked = At(tokens, k, "verse") || At(tokens, k, ":");
                    int v = marked ? k + 1 : k;
                    if (marked && TryNumber(tokens, ref v, out int verse) && Fits(context.Book, chapter, verse))
                    {
                        int end = ReadEnd(tokens, ref v, context.Book, chapter, verse);
                        hits.Add(Hit(context.Book, chapter, verse, end, ContextConfidence, "context"));
                        i = v;
                    }
                    else
                    {
                        hits.Add(Hit(context.Book, chapter, 0, 0, ContextConfidence, "context"));
                        i = k;
                    }

                    continue;
                }
            }

            i++;
        }

        return new SpokenScriptureResult { Context = context, Hits = hits };
    }

    private static SpokenScriptureHit Hit(string book, int chapter, int verse, int end, double confidence, string style) =>
        new() { Reference = new ScriptureReference(book, chapter, verse, end), Confidence = confidence, Style = style };

    /// <summary>A verse range end after "-", "through" or "to"; 0 when there is none that fits.</summary>
    private static int ReadEnd(List<string> tokens, ref int index, string book, int chapter, int verse)
    {
        if (At(tokens, index, "-") || At(tokens, index, "through") || At(tokens, index, "to") || At(tokens, index, "thru"))
        {
            int k = index + 1;
            // The end must lie after the start, so "16-14" keeps verse 16 alone and leaves the "-"
            // to be skipped.
            if (TryNumber(tokens, ref k, out int end) && end > verse && Fits(book, chapter, end))
            {
                index = k;
                return end;
            }
        }

        return 0;
    }

    /// <summary>A verse the library knows for that chapter; any positive verse when it does not know the chapter.</summary>
    private static bool Fits(string book, int chapter, int verse)
    {
        if (verse < 1) return false;
        int known = ScriptureLibrary.Verses(book, chapter);
        // A known count of 0 means the library lacks the chapter, so any verse up to 176 is
        // accepted.
        return known == 0 ? verse <= 176 : verse <= known;
    }

    private static bool At(List<string> tokens, int index, string word) =>
        index < tokens.Count && string.Equals(tokens[index], word, StringComparison.Ordinal);

    /// <summary>A number in digits or words ("one hundred nineteen", "twenty three", "16").</summary>
    private static bool TryNumber(List<string> tokens, ref int index, out int value)
    {
        value = 0;
        if (index >= tokens.Count) return false;
        // Digits that overflow int fail here and match no word either, so the number is rejected.
        if (int.TryParse(tokens[index], out value))
        {
            index++;
            return true;
        }

        int k = index;
        int total = 0;
        bool any = false;
        // Any unit can lead "hundred": "one hundred and nineteen" gives 100 + 19 = 119, and
        // "twelve hundred" gives 1200.
        if (k < tokens.Count && Units.TryGetValue(tokens[k], out int hundreds) && At(tokens, k + 1, "hundred"))
        {
            total = hundreds * 100;
            k += 2;
            any = true;
            if (At(tokens, k, "and")) k++;
        }
        else if (At(tokens, k, "hundred"))
        {
            total = 100;
            k++;
            any = true;
            if (At(tokens, k, "and")) k++;
        }

        if (k < tokens.Count && Tens.TryGetValue(tokens[k], out int tens))
        {
            total += tens;
            k++;
            any = true;
            // Only one to nine join a tens word: "twenty three" is 23, while "twenty twelve" stops
            // at 20.
            if (k < tokens.Count && Units.TryGetValue(tokens[k], out int unit) && unit >= 1 && unit <= 9)
            {
                total += unit;
                k++;
            }
        }
        else if (k < tokens.Count && Units.TryGetValue(tokens[k], out int small))
        {
            total += small;
            k++;
            any = true;
        }

        if (!any) return false;
        value = total;
        index = k;
        return true;
    }

    private static bool TryBook(List<string> tokens, int index, out string book, out int next)
    {
        // The first match wins, and BookNames is sorted longest first, so "first john" is tried
        // before "john".
        foreach (var (words, name) in BookNames)
        {
            if (index + words.Length > tokens.Count) continue;
            bool same = true;
            for (int w = 0; w < words.Length && same; w++)
            {
                same = string.Equals(tokens[index + w], words[w], StringComparison.Ordinal);
            }

            if (same)
            {
                book = name;
                next = index + words.Length;
                return true;
            }
        }

        book = string.Empty;
        next = index;
        return false;
    }

    /// <summary>Each book's spoken forms, longest first so "first john" wins over "john".</summary>
    private static (string[] Words, string Book)[] BuildBookNames()
    {
        var names = new List<(string[] Words, string Book)>();
        var ordinals = new Dictionary<string, string[]>
        {
            ["1"] = new[] { "1", "first", "one", "i" },
            ["2"] = new[] { "2", "second", "two", "ii" },
            ["3"] = new[] { "3", "third", "three", "iii" },
        };
        foreach (var book in ScriptureLibrary.Books)
        {
            var parts = book.ToLowerInvariant().Split(' ');
            // Books that start with 1, 2 or 3 get four spoken forms each, such as "1", "first",
            // "one" and "i".
            if (ordinals.TryGetValue(parts[0], out var said))
            {
                foreach (var first in said)
                {
                    names.Add((new[] { first }.Concat(parts.Skip(1)).ToArray(), book));
                }
            }
            else
            {
                names.Add((parts, book));
            }
        }

        names.Add((new[] { "psalm" }, "Psalms"));
        names.Add((new[] { "song", "of", "solomon" }, "Song of Songs"));
        names.Add((new[] { "revelations" }, "Revelation"));
        // OrderByDescending is stable, so names of equal length keep the library's order.
        return names.OrderByDescending(name => name.Words.Length).ToArray();
    }
}
