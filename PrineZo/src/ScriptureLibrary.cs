using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PrineZo;

/// <summary>
/// The Bible as the program knows it: the 66 books with their chapter and verse counts
/// (<see cref="BibleVerses"/>), and the words of the public-domain translations shipped beside the
/// program in <c>Scripture\&lt;id&gt;.tsv</c> (one verse a line: book, chapter, verse, text, tab
/// separated). Licensed translations are never shipped; their words are pasted in per service.
/// </summary>
public static class ScriptureLibrary
{
    public static IReadOnlyList<string> Books { get; } = new[]
    {
        "Genesis", "Exodus", "Leviticus", "Numbers", "Deuteronomy", "Joshua", "Judges", "Ruth",
        "1 Samuel", "2 Samuel", "1 Kings", "2 Kings", "1 Chronicles", "2 Chronicles", "Ezra",
        "Nehemiah", "Esther", "Job", "Psalms", "Proverbs", "Ecclesiastes", "Song of Songs", "Isaiah",
        "Jeremiah", "Lamentations", "Ezekiel", "Daniel", "Hosea", "Joel", "Amos", "Obadiah", "Jonah",
        "Micah", "Nahum", "Habakkuk", "Zephaniah", "Haggai", "Zechariah", "Malachi",
        "Matthew", "Mark", "Luke", "John", "Acts", "Romans", "1 Corinthians", "2 Corinthians",
        "Galatians", "Ephesians", "Philippians", "Colossians", "1 Thessalonians", "2 Thessalonians",
        "1 Timothy", "2 Timothy", "Titus", "Philemon", "Hebrews", "James", "1 Peter", "2 Peter",
        "1 John", "2 John", "3 John", "Jude", "Revelation"
    };

    static readonly HashSet<string> PublicDomain = new(StringComparer.OrdinalIgnoreCase) { "kjv", "web", "asv" };
    static readonly Dictionary<string, Dictionary<string, string>> Loaded = new(StringComparer.OrdinalIgnoreCase);
    static readonly object Gate = new();

    /// <summary>The folder the shipped translations are read from.</summary>
    internal static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Scripture");

    /// <summary>True for a translation whose words may be shipped and shown without a licence.</summary>
    public static bool IsPublicDomain(string? translation)
        => PublicDomain.Contains((translation ?? string.Empty).Trim());

    /// <summary>Chapters in a book; 0 for a book the library does not know.</summary>
    public static int Chapters(string? book)
        => string.IsNullOrWhiteSpace(book) ? 0 : Math.Max(0, BibleVerses.GetNumberChapters(book!.Trim()));

    /// <summary>Verses in one chapter; 0 for an unknown book or chapter.</summary>
    public static int Verses(string? book, int chapter)
        => string.IsNullOrWhiteSpace(book) ? 0 : Math.Max(0, BibleVerses.GetNumberVerses(book!.Trim(), chapter));

    /// <summary>Verses in the whole book; 0 for an unknown book.</summary>
    public static int BookVerses(string? book)
    {
        int total = 0;
        int chapters = Chapters(book);
        for (int chapter = 1; chapter <= chapters; chapter++) total += Verses(book, chapter);
        return total;
    }

    /// <summary>The words of verses first..last of one chapter, run together; empty when the translation is not shipped here.</summary>
    public static string Words(string? translation, string? book, int chapter, int first, int last)
    {
        var parts = new List<string>();
        foreach (var (_, text) in Read(translation, book, chapter, first, last)) parts.Add(text);
        return string.Join(" ", parts);
    }

    /// <summary>The same verses with their numbers, one verse a line, for reading in the picker.</summary>
    public static string Passage(string? translation, string? book, int chapter, int first, int last)
    {
        var lines = new List<string>();
        foreach (var (verse, text) in Read(translation, book, chapter, first, last))
            lines.Add(verse.ToString(CultureInfo.InvariantCulture) + " " + text);
        return string.Join(Environment.NewLine, lines);
    }

    static IEnumerable<(int Verse, string Text)> Read(string? translation, string? book, int chapter, int first, int last)
    {
        if (!IsPublicDomain(translation) || string.IsNullOrWhiteSpace(book) || chapter <= 0 || first <= 0) yield break;
        var verses = Load(translation!.Trim());
        if (verses.Count == 0) yield break;
        string key = BookKey(book!);
        for (int verse = first; verse <= Math.Max(first, last); verse++)
        {
            if (verses.TryGetValue(key + "|" + chapter.ToString(CultureInfo.InvariantCulture) + "|" + verse.ToString(CultureInfo.InvariantCulture), out var text))
                yield return (verse, text);
        }
    }

    static Dictionary<string, string> Load(string translation)
    {
        lock (Gate)
        {
            if (Loaded.TryGetValue(translation, out var known)) return known;
            var verses = new Dictionary<string, string>(StringComparer.Ordinal);
            string path = Path.Combine(Folder, translation.ToLowerInvariant() + ".tsv");
            try
            {
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadLines(path, Encoding.UTF8))
                    {
                        string[] cells = line.Split('\t');
                        if (cells.Length < 4) continue;
                        if (!int.TryParse(cells[1], NumberStyles.None, CultureInfo.InvariantCulture, out int chapter)) continue;
                        if (!int.TryParse(cells[2], NumberStyles.None, CultureInfo.InvariantCulture, out int verse)) continue;
                        verses[BookKey(cells[0]) + "|" + chapter.ToString(CultureInfo.InvariantCulture) + "|" + verse.ToString(CultureInfo.InvariantCulture)] = cells[3].Trim();
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The " + translation + " scripture text could not be read. " + ex.Message);
            }
            Loaded[translation] = verses;
            return verses;
        }
    }

    internal static string BookKey(string book)
        => new string((book ?? string.Empty).Where(c => !char.IsWhiteSpace(c) && c != '.').ToArray()).ToLowerInvariant();
}

/// <summary>Checks spoken or typed references against the library's books, chapters and verses.</summary>
public static class ScriptureReferenceCheck
{
    /// <summary>
    /// The library's name for a book as typed or heard ("1 cor", "Psalm", "Song of Solomon"); the
    /// text itself, trimmed, when no book matches.
    /// </summary>
    public static string LibraryName(string? book)
    {
        string typed = (book ?? string.Empty).Trim();
        string key = ScriptureLibrary.BookKey(typed);
        if (key.Length == 0) return typed;
        if (key == "songofsolomon" || key == "canticles") return "Song of Songs";
        foreach (string name in ScriptureLibrary.Books)
        {
            if (ScriptureLibrary.BookKey(name) == key) return name;
        }
        // An abbreviation names the one book it begins.
        if (key.Length >= 2)
        {
            var starts = ScriptureLibrary.Books.Where(name => ScriptureLibrary.BookKey(name).StartsWith(key, StringComparison.Ordinal)).ToList();
            if (starts.Count == 1) return starts[0];
        }
        return typed;
    }

    /// <summary>True when the book, the chapter and (unless it is a whole chapter) the verses are in the Bible.</summary>
    public static bool Exists(ScriptureReference reference)
    {
        string book = LibraryName(reference.Book);
        int chapters = ScriptureLibrary.Chapters(book);
        if (chapters <= 0 || reference.Chapter <= 0 || reference.Chapter > chapters) return false;
        if (reference.Verse <= 0) return true;
        int verses = ScriptureLibrary.Verses(book, reference.Chapter);
        int end = reference.VerseEnd > reference.Verse ? reference.VerseEnd : reference.Verse;
        return reference.Verse <= verses && end <= verses;
    }

    /// <summary>The first words of the passage in the church's translation, for a card; empty when they are not shipped.</summary>
    public static string Preview(ScriptureReference reference)
    {
        if (!Exists(reference) || reference.Verse <= 0) return string.Empty;
        string translation = ScriptureTranslationSettings.Read();
        if (!ScriptureLibrary.IsPublicDomain(translation)) translation = ScriptureQuotation.Kjv.Id;
        int end = reference.VerseEnd > reference.Verse ? reference.VerseEnd : reference.Verse;
        string words = ScriptureLibrary.Words(translation, LibraryName(reference.Book), reference.Chapter, reference.Verse, end);
        const int limit = 160;
        return words.Length <= limit ? words : words.Substring(0, limit).TrimEnd() + "…";
    }
}

/// <summary>The translation this church uses unless a service picks another.</summary>
public static class ScriptureTranslationSettings
{
    internal static string? FolderOverride { get; set; }

    static string FilePath()
        => Path.Combine(string.IsNullOrWhiteSpace(FolderOverride) ? LocalDatabaseSettings.DataDirectory : FolderOverride!, "scripture-translation.txt");

    /// <summary>The saved translation id; King James when none was saved or it cannot be read.</summary>
    public static string Read()
    {
        try
        {
            string path = FilePath();
            if (File.Exists(path))
            {
                string id = File.ReadAllText(path).Trim();
                if (id.Length > 0) return ScriptureQuotation.Find(id).Id;
            }
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Could not read the church's scripture translation. " + ex.Message);
        }
        return ScriptureQuotation.Kjv.Id;
    }

    public static void Save(string? translation)
    {
        try
        {
            string path = FilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, ScriptureQuotation.Find(translation).Id);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Could not save the church's scripture translation. " + ex.Message);
        }
    }
}
