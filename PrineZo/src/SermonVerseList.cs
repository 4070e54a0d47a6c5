using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo;

/// <summary>
/// The sermon's Scripture list: reads the references written in a sermon's
/// scripture field and in its points, and gives the words that print for each.
///
/// <para>The canonical book is kept when the alias and the number agree
/// (<c>2nd Thessalonians</c>, never <c>1 Thessalonians</c>). A chunk that does not
/// read as a passage is kept as written only when it names something. A passage
/// is used only when <see cref="ScriptureReferenceCheck"/> finds it. A bare number
/// after a reference carries on from the book and chapter read before it.</para>
/// </summary>
public static class SermonVerseList
{
    // ------------------------------------------------------------------
    // Reading the references out of a written scripture field.
    // ------------------------------------------------------------------

    /// The references found in a written scripture field, in the order
    /// the writer wrote them, each one parsed where it can be and kept as written otherwise.
    public static IReadOnlyList<SermonVerseRow> ParseWritten(string? text)
    {
        var rows = new List<SermonVerseRow>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        string? book = null;
        int chapter = 0;
        bool chapterOnly = false;

        ReadField(text ?? string.Empty, ref book, ref chapter, ref chapterOnly, rows, seen);
        return rows;
    }

    // ------------------------------------------------------------------
    // Reading the references out of a sermon body.
    // ------------------------------------------------------------------

    /// The references found in a sermon body's scripture field and in its points.
    /// Named verses in a point are part of the sermon and reach the list as well.
    public static IReadOnlyList<SermonVerseRow> Collect(string? body)
    {
        var outline = SermonNotesOutline.Parse(body);

        var fields = new List<string>();
        if (!string.IsNullOrWhiteSpace(outline.Scripture))
        {
            fields.Add(outline.Scripture);
        }
        foreach (var point in outline.Points)
        {
            if (!string.IsNullOrWhiteSpace(point.Verse))
            {
                fields.Add(point.Verse);
            }
        }

        var rows = new List<SermonVerseRow>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        string? book = null;
        int chapter = 0;
        bool chapterOnly = false;

        // The book, chapter and chapterOnly state is shared across all fields. A point that says
        // only "v 5" continues from the chapter last read in the scripture field or an earlier
        // point. The seen set likewise drops a passage already listed by an earlier field.
        foreach (var field in fields)
        {
            ReadField(field, ref book, ref chapter, ref chapterOnly, rows, seen);
        }

        return rows;
    }

    // ------------------------------------------------------------------
    // The words that print, in the chosen translation.
    // ------------------------------------------------------------------

    /// <summary>
    /// The translated words for one reference.
    ///
    /// <para>For a public-domain translation these are bundled with the product
    /// and read straight from the library.</para>
    ///
    /// <para>For a licensed translation the words cannot be bundled, so they come
    /// from <see cref="SermonVersePaste"/>, the text that was pasted in for that
    /// service date. Until that has been done for a reference this returns nothing.</para>
    /// </summary>
    public static string WordsFor(DateTime serviceDate, ScriptureReference reference,
        string? translation)
    {
        var rule = ScriptureQuotation.Find(translation);
        // Bundled words are used only when the translation is not licensed and the library holds
        // it as public domain. Every other translation depends on pasted text for this service
        // date, keyed by the reference's display form.
        if (!rule.Licensed && ScriptureLibrary.IsPublicDomain(rule.Id))
        {
            return Bundled(reference, rule.Id);
        }

        return SermonVersePaste.TryGet(serviceDate, reference.Display, rule.Id, out var words)
            ? words
            : string.Empty;
    }

    /// <summary>
    /// The Sunday a sermon note belongs to. Today being a Sunday means that
    /// Sunday, which is the service happening now.
    /// </summary>
    public static DateTime NextSunday(DateTime today)
    {
        // Days forward to the next Sunday, or zero when today is Sunday. A Wednesday is day 3, so
        // (0 - 3 + 7) % 7 = 4 and the result is the Sunday four days on. Adding 7 before the
        // modulo keeps the left side non-negative.
        var offset = ((int)DayOfWeek.Sunday - (int)today.DayOfWeek + 7) % 7;
        return today.Date.AddDays(offset);
    }

    /// <summary>
    /// One printed line, the reference and then its words. A line with no
    /// reference is its words alone.
    ///
    /// <para>A reference already tagged with THIS translation keeps that tag rather
    /// than gaining a second one: <c>Philippians 2:6 (NIV) (NIV)</c> is a line nobody prints.</para>
    /// </summary>
    public static string StageLine(string? reference, string? words,
        string? abbreviation = null)
    {
        var left = (reference ?? string.Empty).Trim();
        var right = (words ?? string.Empty).Trim();

        var line = left.Length == 0 ? right
            : right.Length == 0 ? left
            : left + "  " + right;

        var tag = (abbreviation ?? string.Empty).Trim();
        // The tag check ignores case, so "(niv)" already in the line stops a second "(NIV)" being
        // added. An empty line never gets a tag on its own.
        return line.Length == 0 || tag.Length == 0
            || line.IndexOf("(" + tag + ")", StringComparison.OrdinalIgnoreCase) >= 0
            ? line : line + " (" + tag + ")";
    }

    /// The bundled words for a reference; a chapter-only reference takes the whole chapter.
    private static string Bundled(ScriptureReference reference, string translationId)
    {
        var book = ScriptureReferenceCheck.LibraryName(reference.Book);
        // A verse of zero or below marks a chapter-only reference. Reading starts at verse 1 and
        // runs to the chapter's last verse as the library counts it.
        int first = reference.Verse <= 0 ? 1 : reference.Verse;
        int last = reference.VerseEnd > reference.Verse ? reference.VerseEnd : first;
        if (reference.Verse <= 0)
        {
            last = ScriptureLibrary.Verses(book, reference.Chapter);
        }

        // If the library reports no verses for a chapter-only reference, last is 0 and no words
        // are given.
        if (last < first)
        {
            return string.Empty;
        }

        return ScriptureLibrary.Words(translationId, book, reference.Chapter, first, last);
    }

    // ------------------------------------------------------------------
    // Which sermon's list to show.
    // ------------------------------------------------------------------

    /// <summary>
    /// Which sermon body becomes this week's list, as one pure decision.
    /// </summary>
    public static SermonListChoice Choose(DateTime today, bool storedFound,
        DateTime storedDate, string? storedBody,
        bool mailChecked, bool mailFound, string? mailBody)
    {
        var keeps = storedBody ?? string.Empty;
        var nextSunday = NextSunday(today);
        // A stored note with only whitespace counts as no stored note.
        var hasStored = storedFound && !string.IsNullOrWhiteSpace(keeps);

        // The stored sermon is shown when its Sunday falls between today and the
        // coming Sunday, and only when there is something to show.
        if (hasStored && storedDate.Date >= today.Date && storedDate.Date <= nextSunday)
        {
            return new SermonListChoice(storedDate.Date, keeps, true);
        }

        // Mail with a body wins over a stale or out-of-range stored note. It is dated to the
        // coming Sunday, not to any date it might carry.
        if (mailFound && !string.IsNullOrWhiteSpace(mailBody))
        {
            return new SermonListChoice(nextSunday, mailBody.Trim(), true);
        }

        // Mail was asked after the stored note had already gone stale.
        if (mailChecked && hasStored && storedDate.Date < today.Date)
        {
            return new SermonListChoice(nextSunday, keeps, true);
        }

        // No sermon yields an empty body, still dated to the coming Sunday.
        return new SermonListChoice(nextSunday, string.Empty, false);
    }

    /// The outcome of a sermon choice.
    public readonly record struct SermonListChoice(DateTime ServiceDate, string Body,
        bool HasSermon);

    // ------------------------------------------------------------------
    // The canonical bookshelf and its spoken names.
    // ------------------------------------------------------------------

    /// <summary>One spoken name for a book.</summary>
    private readonly record struct BookAlias(string Canonical, string Phrase, int Number);

    // ------------------------------------------------------------------
    // The reading itself, one reference after another.
    // ------------------------------------------------------------------

    /// <summary>Read one pasted field, a reference at a time, in the order written.</summary>
    private static void ReadField(string field, ref string? book, ref int chapter,
        ref bool chapterOnly, List<SermonVerseRow> list, HashSet<string> seen)
    {
        // A list separated by semicolons, commas or new lines is several references
        // read in turn, and the book and chapter carry between them.
        var lower = Fold(field);
        int i = 0;
        while (i < lower.Length)
        {
            i = SkipGap(lower, i);
            if (i >= lower.Length)
            {
                break;
            }

            int start = i;
            // TryConsume works on copies of book, chapter and chapterOnly and writes them back
            // only on success. A failed read therefore leaves the carried book and chapter as they
            // were for the next reference.
            if (TryConsume(lower, ref i, ref book, ref chapter, ref chapterOnly, out var parts))
            {
                foreach (var part in parts)
                {
                    Add(list, seen, new SermonVerseRow { Reference = part, Parsed = true });
                }
                continue;
            }

            // Nothing here ran to a reference. What is there is kept exactly as
            // written rather than being thrown away, so the writer's wording
            // survives, and the reader moves on to the next separator.
            int end = i;
            while (end < lower.Length && lower[end] != ';' && lower[end] != ',' && lower[end] != '\n') end++;
            var chunk = field.Substring(start, Math.Max(0, end - start))
                             .Trim(' ', ',', ';', '\r', '\n', '\t');
            if (LooksLikeReference(chunk))
            {
                Add(list, seen, new SermonVerseRow { Written = chunk, Parsed = false });
            }

            // Reading always moves forward from here. Either end passed at least one character, or
            // it sits at a separator that SkipGap will step over. That keeps the loop from
            // stalling on one spot.
            i = end;
        }
    }

    /// Read one reference that names a passage, or do not read it at all.
    private static bool TryConsume(string text, ref int index, ref string? book, ref int chapter,
        ref bool chapterOnly, out List<ScriptureReference> parts)
    {
        parts = new List<ScriptureReference>();
        int i = index;
        string? currentBook = book;
        int currentChapter = chapter;
        bool currentChapterOnly = chapterOnly;

        // A verse mark with no book before it cannot be read. With a book carried over, it falls
        // through to TryReadPassage using the carried chapter.
        if (StartsWithVerseMark(text, i))
        {
            // "v 5" or "vs.5" with no book is carrying on from the one before.
            if (string.IsNullOrEmpty(currentBook))
            {
                return false;
            }
        }
        else if (TryReadBook(text, i, out var name, out var after))
        {
            currentBook = name;
            i = after;
            // A new book resets the chapter to zero. A bare number right after the book is
            // therefore read as a chapter, not as a verse of the previous book's chapter.
            currentChapter = 0;
            currentChapterOnly = false;
        }
        else if (string.IsNullOrEmpty(currentBook))
        {
            // Without a book there is nothing to continue from.
            return false;
        }

        if (!TryReadPassage(text, i, currentBook, ref currentChapter, ref currentChapterOnly,
                out var next, out parts))
        {
            return false;
        }

        book = currentBook;
        chapter = currentChapter;
        chapterOnly = currentChapterOnly;
        index = next;
        return true;
    }

    /// <summary>The shape after the book name: a verse list, a passage, or a chapter.</summary>
    private static bool TryReadPassage(string text, int index, string? book,
        ref int chapter, ref bool chapterOnly, out int next, out List<ScriptureReference> parts)
    {
        parts = new List<ScriptureReference>();
        next = index;

        int i = SkipSpaces(text, index);
        if (i >= text.Length)
        {
            return false;
        }

        // "v 5" and "vs.5" are verse 5 of the chapter in hand.
        if (StartsWithVerseMark(text, i))
        {
            while (i < text.Length && text[i] == 'v') i++;
            if (i < text.Length && text[i] == 's') i++;
            if (i < text.Length && text[i] == '.') i++;
            i = SkipSpaces(text, i);

            // A verse mark needs a chapter already in hand. "John v 5" with no chapter yet is not
            // read.
            if (chapter <= 0 || !TryInt(text, ref i, out var verse))
            {
                return false;
            }

            int verseEnd = verse;
            int probe = SkipSpaces(text, i);
            if (probe < text.Length && text[probe] == '-')
            {
                int afterDash = SkipSpaces(text, probe + 1);
                if (!TryInt(text, ref afterDash, out verseEnd))
                {
                    return false;
                }
                i = afterDash;
            }

            if (!AddRange(parts, book, chapter, verse, chapter, verseEnd))
            {
                return false;
            }
            chapterOnly = false;
            next = i;
            return parts.Count > 0;
        }

        if (!TryInt(text, ref i, out var a))
        {
            return false;
        }

        int afterFirst = SkipSpaces(text, i);

        // "3:16", "3:16-17" and "3:16-4:2"
        if (afterFirst < text.Length && text[afterFirst] == ':')
        {
            int afterColon = SkipSpaces(text, afterFirst + 1);
            if (!TryInt(text, ref afterColon, out var v))
            {
                return false;
            }

            int endChapter = a;
            int endVerse = v;
            int after = SkipSpaces(text, afterColon);

            if (after < text.Length && text[after] == '-')
            {
                int afterDash = SkipSpaces(text, after + 1);
                if (!TryInt(text, ref afterDash, out var second))
                {
                    return false;
                }

                int afterSecond = SkipSpaces(text, afterDash);
                if (afterSecond < text.Length && text[afterSecond] == ':')
                {
                    int afterSecondColon = SkipSpaces(text, afterSecond + 1);
                    if (!TryInt(text, ref afterSecondColon, out var w))
                    {
                        return false;
                    }
                    // "3:16-4:2" crosses chapters. The chapter carried forward becomes 4, so a
                    // following bare number is a verse of chapter 4.
                    endChapter = second;
                    endVerse = w;
                    afterColon = afterSecondColon;
                }
                else
                {
                    // "John 3:16-17", a range inside the one chapter
                    endVerse = second;
                    afterColon = afterDash;
                }
            }

            if (!AddRange(parts, book, a, v, endChapter, endVerse))
            {
                return false;
            }
            // The chapter carried forward is the chapter the passage ends in.
            chapter = endChapter;
            chapterOnly = false;
            next = afterColon;
            return parts.Count > 0;
        }

        // A bare number with no verse-bearing chapter in hand is a chapter.
        if (chapter <= 0 || chapterOnly)
        {
            // "John 3-18" reads as a run of chapters.
            int last = a;
            int probe = SkipSpaces(text, i);
            if (probe < text.Length && text[probe] == '-')
            {
                int afterDash = SkipSpaces(text, probe + 1);
                if (TryInt(text, ref afterDash, out var second))
                {
                    int after = SkipSpaces(text, afterDash);
                    // A dash followed by a number and then a colon is not a chapter run. In
                    // "3-4:2" only chapter 3 is taken here, and the rest is left for the next
                    // read.
                    if (after >= text.Length || text[after] != ':')
                    {
                        last = second;
                        i = afterDash;
                    }
                }
            }

            // A backward run, or one spanning more than MaxChaptersOnABook, is refused as a whole.
            // No chapter in it is listed.
            if (last < a || last - a > MaxChaptersOnABook)
            {
                return false;
            }

            for (int n = a; n <= last; n++)
            {
                if (!AddChapter(parts, book, n))
                {
                    return false;
                }
            }
            chapter = last;
            chapterOnly = true;
            next = i;
            return parts.Count > 0;
        }

        // A bare number after a chapter in hand is a verse of it, or a verse range: "3-4".
        int lastVerse = a;
        int afterFirstSpace = SkipSpaces(text, i);
        if (afterFirstSpace < text.Length && text[afterFirstSpace] == '-')
        {
            int afterDash = SkipSpaces(text, afterFirstSpace + 1);
            int restart = afterDash;
            if (TryInt(text, ref afterDash, out var b))
            {
                int after = SkipSpaces(text, afterDash);
                // A number followed by a colon after the dash starts a new chapter:verse
                // reference. Here only the dash is consumed, and reading restarts at that number,
                // so "5-4:2" gives verse 5 and then a separate 4:2.
                if (after >= text.Length || text[after] != ':')
                {
                    lastVerse = b;
                    i = afterDash;
                }
                else
                {
                    i = restart;
                }
            }
        }

        if (!AddRange(parts, book, chapter, a, chapter, lastVerse))
        {
            return false;
        }
        chapterOnly = false;
        next = i;
        return parts.Count > 0;
    }

    /// <summary>Add a verse range inside one chapter, or a range that crosses chapters.</summary>
    private static bool AddRange(List<ScriptureReference> parts, string? book, int startChapter,
        int startVerse, int endChapter, int endVerse)
    {
        if (startChapter <= 0 || endChapter < startChapter || startVerse <= 0 || endVerse <= 0)
        {
            return false;
        }

        if (endChapter - startChapter > MaxChaptersOnABook)
        {
            return false;
        }

        // Each chapter of a crossing range becomes its own part. "3:16-4:2" gives 3:16 through the
        // last verse of chapter 3, then 4:1-2. The middle chapters are taken whole.
        for (int chapter = startChapter; chapter <= endChapter; chapter++)
        {
            int first = chapter == startChapter ? startVerse : 1;
            int last = chapter == endChapter ? endVerse : LastVerse(book, chapter);

            // A reversed range inside one chapter is narrowed to its first verse. "3:16-12"
            // becomes 3:16 alone rather than being refused.
            if (last < first)
            {
                last = first;
            }

            var reference = new ScriptureReference(book, chapter, first, last);
            // One impossible chapter makes the whole range fail. Parts already added for earlier
            // chapters stay in the list, but TryReadPassage then returns false, so none of them
            // reach the rows.
            if (!Plausible(reference) || !ScriptureReferenceCheck.Exists(reference))
            {
                return false;
            }

            parts.Add(reference);
        }

        return parts.Count > 0;
    }

    private static bool AddChapter(List<ScriptureReference> parts, string? book, int chapter)
    {
        if (chapter < 1 || chapter > MaxChapter)
        {
            return false;
        }

        var reference = new ScriptureReference(book, chapter, 0, 0);
        if (!ScriptureReferenceCheck.Exists(reference))
        {
            return false;
        }

        parts.Add(reference);
        return true;
    }

    private static int LastVerse(string? book, int chapter)
    {
        int n = ScriptureLibrary.Verses(ScriptureReferenceCheck.LibraryName(book), chapter);
        // When the library knows no verse count for the chapter, 1 is used. The range check and
        // Exists then decide whether the reference is kept.
        return n > 0 ? n : 1;
    }

    /// Whether the numbers of a reference lie within the longest chapter and
    /// verse any book has, and the range runs forward.
    private static bool Plausible(ScriptureReference reference)
    {
        return reference.Chapter >= 1 && reference.Chapter <= MaxChapter
            && reference.Verse >= 1 && reference.Verse <= MaxVerse
            && reference.VerseEnd >= 1 && reference.VerseEnd <= MaxVerse
            && reference.VerseEnd >= reference.Verse;
    }

    // ------------------------------------------------------------------
    // The bookshelf, scanned one alias at a time from a fixed index.
    // ------------------------------------------------------------------

    /// The most chapters one reading may span.
    private const int MaxChaptersOnABook = 20;

    /// The highest chapter in the bookshelf is Psalm 150.
    private const int MaxChapter = 150;

    /// The highest verse number in the bookshelf is 176.
    private const int MaxVerse = 176;

    /// <summary>
    /// The alias table is built once, when the class is first used, and is only read after that.
    /// </summary>
    private static readonly BookAlias[] Aliases = BuildAliases();

    /// <summary>Read a book name and its number by scanning the aliases one at a time.</summary>
    private static bool TryReadBook(string text, int index, out string? canonical, out int next)
    {
        canonical = null;
        next = index;

        int i = SkipSpaces(text, index);

        // The number, written as "1st", "1", "first" or the Roman "i".
        int number = 0;
        int afterNumber = i;
        // The number word is optional. With no number, only aliases with Number 0 can match, so
        // "john" is the Gospel while "1 john" is the letter.
        if (TryPrefix(text, i, out number, out afterNumber))
        {
            i = SkipSpaces(text, afterNumber);
        }
        else
        {
            number = 0;
        }

        int chosenLength = 0;
        int chosenEnd = i;
        string? chosenName = null;

        // Up to three words are tried, so that "song of solomon" can match. TryWords fails as soon
        // as a word is missing or starts with a non-letter, which ends the search early.
        for (int take = 1; take <= 3; take++)
        {
            if (!TryWords(text, i, take, out var phrase, out var phraseEnd))
            {
                break;
            }

            foreach (var alias in Aliases)
            {
                if (alias.Number != number)
                {
                    continue;
                }

                if (!string.Equals(alias.Phrase, phrase, StringComparison.Ordinal))
                {
                    continue;
                }

                // A longer phrase outranks a shorter one: "Song of Solomon 2:4"
                // is read as the three words that name it.
                if (phrase.Length > chosenLength)
                {
                    chosenLength = phrase.Length;
                    chosenName = alias.Canonical;
                    chosenEnd = phraseEnd;
                }
            }
        }

        if (chosenLength == 0)
        {
            // A Roman numeral written flat against the name ("iitim") is tried
            // only once nothing else could start a book in this place.
            return TryGluedRoman(text, index, out canonical, out next);
        }

        canonical = chosenName;
        next = chosenEnd;
        return true;
    }

    /// A Roman numeral written flat against the name, where a space would sit.
    private static bool TryGluedRoman(string text, int index, out string? canonical, out int next)
    {
        canonical = null;
        next = index;

        int i = SkipSpaces(text, index);
        if (i >= text.Length || !char.IsLetter(text[i]))
        {
            return false;
        }

        int end = i;
        while (end < text.Length && char.IsLetter(text[end])) end++;
        string word = text.Substring(i, end - i);

        // The Roman prefix and the phrase it introduces, one at a time, against
        // the same one-alias-at-a-time table the rest of this reads by.
        int[] prefixes = { 3, 2, 1 };
        string[] letters = { "iii", "ii", "i" };

        foreach (var length in prefixes)
        {
            string head = letters[prefixes.ToList().IndexOf(length)];
            // The word must be longer than the numeral. A bare "ii" is therefore never read as a
            // glued book name.
            if (word.Length <= head.Length || !word.StartsWith(head, StringComparison.Ordinal))
            {
                continue;
            }

            string rest = word.Substring(head.Length).TrimEnd('.');
            foreach (var alias in Aliases)
            {
                if (alias.Number != length || !string.Equals(alias.Phrase, rest, StringComparison.Ordinal))
                {
                    continue;
                }

                canonical = alias.Canonical;
                next = end;
                return true;
            }
        }

        return false;
    }

    /// <summary>Read a number word as "1st", "1", "first" or the Roman "i".</summary>
    private static bool TryPrefix(string text, int index, out int number, out int next)
    {
        number = 0;
        next = index;

        if (!TryToken(text, index, out var token, out var after))
        {
            return false;
        }

        number = token switch
        {
            "1st" or "first" or "1" or "i" => 1,
            "2nd" or "second" or "2" or "ii" => 2,
            "3rd" or "third" or "3" or "iii" => 3,
            _ => 0
        };

        if (number == 0)
        {
            return false;
        }

        next = after;
        return true;
    }

    /// <summary>Read <paramref name="count"/> words, folded to one phrase with single spaces.</summary>
    private static bool TryWords(string text, int index, int count, out string phrase, out int next)
    {
        phrase = string.Empty;
        next = index;

        var words = new List<string>();
        int i = index;

        for (int n = 0; n < count; n++)
        {
            i = SkipSpaces(text, i);
            if (!TryToken(text, i, out var word, out var after) || word.Length == 0)
            {
                return false;
            }
            if (!char.IsLetter(word[0]))
            {
                return false;
            }

            words.Add(word.TrimEnd('.'));
            i = after;
        }

        phrase = string.Join(" ", words);
        next = i;
        return phrase.Length > 0;
    }

    /// <summary>Read the next run of letters or the next run of digits.</summary>
    private static bool TryToken(string text, int index, out string token, out int next)
    {
        token = string.Empty;
        next = index;

        int i = index;
        if (i >= text.Length)
        {
            return false;
        }

        int start = i;

        if (char.IsDigit(text[i]))
        {
            while (i < text.Length && char.IsDigit(text[i])) i++;

            // "1st", "2nd", "3rd", "4th"
            if (i < text.Length && (text[i] == 's' || text[i] == 'n' || text[i] == 'r' || text[i] == 't'))
            {
                int end = i;
                while (end < text.Length && char.IsLetter(text[end])) end++;
                string suffix = text.Substring(i, end - i);
                if (suffix == "st" || suffix == "nd" || suffix == "rd" || suffix == "th")
                {
                    i = end;
                }
            }
        }
        else if (char.IsLetter(text[i]))
        {
            // A word may carry a dot ("Jn.", "Cor."), which belongs to the token
            // and is taken off when the phrase is folded.
            while (i < text.Length && (char.IsLetter(text[i]) || text[i] == '.')) i++;
        }
        else
        {
            return false;
        }

        token = text.Substring(start, i - start);
        next = i;
        return token.Length > 0;
    }

    private static bool TryInt(string text, ref int index, out int value)
    {
        value = 0;
        int i = index;
        if (i >= text.Length || !char.IsDigit(text[i]))
        {
            return false;
        }

        int start = i;
        while (i < text.Length && char.IsDigit(text[i])) i++;

        // NumberStyles.None accepts digits only. A run too long for an int fails TryParse, and the
        // reference is not read.
        if (!int.TryParse(text.Substring(start, i - start), NumberStyles.None,
                CultureInfo.InvariantCulture, out value))
        {
            return false;
        }

        index = i;
        return true;
    }

    private static bool StartsWithVerseMark(string text, int index)
    {
        int i = SkipSpaces(text, index);
        if (i >= text.Length || text[i] != 'v')
        {
            return false;
        }

        int letters = 0;
        // At most three v's are counted, and a run of three is refused. "v", "vv" and "vs" mark a
        // verse, but a word like "vvv..." does not.
        while (i < text.Length && text[i] == 'v' && letters < 3) { letters++; i++; }
        if (letters < 1 || letters > 2)
        {
            return false;
        }

        if (i < text.Length && text[i] == 's')
        {
            i++;
        }

        if (i < text.Length && text[i] == '.')
        {
            i++;
        }

        // The mark must be followed by a space, a tab, a digit or the end of the text. Otherwise a
        // book or word starting with "v" would be taken as a verse mark.
        return i >= text.Length || text[i] == '\t' || text[i] == ' ' || char.IsDigit(text[i]);
    }

    /// <summary>
    /// Skip the whitespace, punctuation and the word "and" that run between
    /// references, so "John 3:16; Rom 8:28 and Phil 4:19" is three rows.
    /// </summary>
    private static int SkipGap(string text, int index)
    {
        while (index < text.Length)
        {
            char c = text[index];
            if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == ';' || c == ',' || c == '&')
            {
                index++;
                continue;
            }

            if (index + 4 <= text.Length)
            {
                // The fourth character must be a separator, so a word that merely starts with
                // "and" (such as "andrew") is not taken as the joining word.
                string word = text.Substring(index, 4);
                if (word == "and " || word == "and," || word == "and;")
                {
                    // Only the three letters of "and" are skipped. The space, comma or semicolon
                    // after it is left for the next pass of the loop to step over.
                    index += 3;
                    continue;
                }
            }

            break;
        }

        return index;
    }

    private static int SkipSpaces(string text, int index)
    {
        while (index < text.Length && (text[index] == ' ' || text[index] == '\t'))
        {
            index++;
        }
        return index;
    }

    /// <summary>Whether an unparsed chunk is at least a heading that names something.</summary>
    private static bool LooksLikeReference(string chunk)
    {
        if (chunk.Length == 0)
        {
            return false;
        }

        // A chunk with a number and a name is listed; a sentence of words
        // with no number is not.
        bool hasDigit = false;
        bool hasLetter = false;
        for (int i = 0; i < chunk.Length; i++)
        {
            if (char.IsDigit(chunk[i])) hasDigit = true;
            if (char.IsLetter(chunk[i])) hasLetter = true;
        }

        // A chunk is kept only if it has a digit together with a letter, a colon or a "v". "Hymn
        // 12" is kept, while "see above" and a lone "12" are not.
        return hasDigit && (hasLetter || chunk.Contains(':', StringComparison.Ordinal)
            || chunk.Contains('v', StringComparison.OrdinalIgnoreCase));
    }

    private static void Add(List<SermonVerseRow> list, HashSet<string> seen, SermonVerseRow row)
    {
        // A row with nothing to show is dropped before it can claim a key in seen.
        if (row.Display.Length == 0)
        {
            return;
        }

        // A passage named twice is printed once; the order of the first one is kept.
        if (seen.Add(row.Key))
        {
            list.Add(row);
        }
    }

    /// <summary>
    /// Case-fold and fold the dashes together, character for character, so an
    /// index into the folded text is still an index into the text it came from.
    /// </summary>
    private static string Fold(string text)
    {
        var chars = text.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            char c = chars[i];
            // En and em dashes become hyphens, so "3:16–18" reads like "3:16-18".
            if (c == '\u2013' || c == '\u2014')
            {
                chars[i] = '-';
            }
            else if (c >= 'A' && c <= 'Z')
            {
                // Only ASCII capitals are lowered, so every alias in the table is written in
                // lower-case ASCII to match.
                chars[i] = (char)(c + 32);
            }
        }
        return new string(chars);
    }

    private static BookAlias[] BuildAliases()
    {
        var list = new List<BookAlias>();

        static void Plain(List<BookAlias> all, string canonical, params string[] phrases)
        {
            foreach (var phrase in phrases)
            {
                all.Add(new BookAlias(canonical, phrase, 0));
            }
        }

        static void Numbered(List<BookAlias> all, int number, string canonical, params string[] tails)
        {
            foreach (var tail in tails)
            {
                all.Add(new BookAlias(canonical, tail, number));
            }
        }

        Plain(list, "Genesis", "genesis", "gen");
        Plain(list, "Exodus", "exodus", "exod", "ex");
        Plain(list, "Leviticus", "leviticus", "lev");
        Plain(list, "Numbers", "numbers", "num");
        Plain(list, "Deuteronomy", "deuteronomy", "deut");
        Plain(list, "Joshua", "joshua", "josh");
        Plain(list, "Judges", "judges", "judg");
        Plain(list, "Ruth", "ruth");
        // A numbered book has one alias entry for each number it may take. The number read from
        // the text must equal that entry's number exactly, so a stray "3 samuel" names nothing.
        Numbered(list, 1, "1 Samuel", "samuel", "sam");
        Numbered(list, 2, "2 Samuel", "samuel", "sam");
        Numbered(list, 1, "1 Kings", "kings", "king", "kgs", "ki");
        Numbered(list, 2, "2 Kings", "kings", "king", "kgs", "ki");
        Numbered(list, 1, "1 Chronicles", "chronicles", "chron", "chr");
        Numbered(list, 2, "2 Chronicles", "chronicles", "chron", "chr");
        Plain(list, "Ezra", "ezra");
        Plain(list, "Nehemiah", "nehemiah", "neh");
        Plain(list, "Esther", "esther");
        Plain(list, "Job", "job");
        Plain(list, "Psalm", "psalm", "psalms", "ps");
        Plain(list, "Proverbs", "proverbs", "prov");
        Plain(list, "Ecclesiastes", "ecclesiastes", "eccl");
        Plain(list, "Song of Solomon", "song of solomon", "song of songs");
        Plain(list, "Isaiah", "isaiah", "isa");
        Plain(list, "Jeremiah", "jeremiah", "jer");
        Plain(list, "Lamentations", "lamentations", "lam");
        Plain(list, "Ezekiel", "ezekiel", "ezek");
        Plain(list, "Daniel", "daniel", "dan");
        Plain(list, "Hosea", "hosea", "hos");
        Plain(list, "Joel", "joel");
        Plain(list, "Amos", "amos");
        Plain(list, "Obadiah", "obadiah", "obad");
        Plain(list, "Jonah", "jonah");
        Plain(list, "Micah", "micah", "mic");
        Plain(list, "Nahum", "nahum", "nah");
        Plain(list, "Habakkuk", "habakkuk", "hab");
        Plain(list, "Zephaniah", "zephaniah", "zeph");
        Plain(list, "Haggai", "haggai", "hag");
        Plain(list, "Zechariah", "zechariah", "zech");
        Plain(list, "Malachi", "malachi", "mal");
        Plain(list, "Matthew", "matthew", "matt", "mt");
        Plain(list, "Mark", "mark", "mk");
        Plain(list, "Luke", "luke", "lk");
        Plain(list, "John", "john", "jn");
        Plain(list, "Acts", "acts");
        Plain(list, "Romans", "romans", "rom");
        Numbered(list, 1, "1 Corinthians", "corinthians", "cor", "co");
        Numbered(list, 2, "2 Corinthians", "corinthians", "cor", "co");
        Plain(list, "Galatians", "galatians", "gal");
        Plain(list, "Ephesians", "ephesians", "eph");
        Plain(list, "Philippians", "philippians", "phil");
        Plain(list, "Colossians", "colossians", "col");
        Numbered(list, 1, "1 Thessalonians", "thessalonians", "thess", "thes");
        Numbered(list, 2, "2 Thessalonians", "thessalonians", "thess", "thes");
        Numbered(list, 1, "1 Timothy", "timothy", "tim");
        Numbered(list, 2, "2 Timothy", "timothy", "tim");
        Plain(list, "Titus", "titus");
        Plain(list, "Philemon", "philemon", "phlm");
        Plain(list, "Hebrews", "hebrews", "heb");
        Plain(list, "James", "james", "jas");
        Numbered(list, 1, "1 Peter", "peter", "pet", "pt");
        Numbered(list, 2, "2 Peter", "peter", "pet", "pt");
        // "jn" with no number is John, and with 1 to 3 it is the letter of that number.
        Numbered(list, 1, "1 John", "john", "jn");
        Numbered(list, 2, "2 John", "john", "jn");
        Numbered(list, 3, "3 John", "john", "jn");
        Plain(list, "Jude", "jude");
        Plain(list, "Revelation", "revelation", "rev");

        return list.ToArray();
    }
}
