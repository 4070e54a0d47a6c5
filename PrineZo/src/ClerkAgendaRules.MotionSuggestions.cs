/*
 * Reads motions out of a meeting's summary and transcript using regular expressions, and only when
 * the reader mode resolves to the rules reader. The text is split into sentences. Each sentence
 * that opens a motion is joined with up to two following sentences that do not open one, and that
 * detail is scanned for the seconder, vote method, result, counts and nearest agenda title. The
 * maker is read from the opening sentence alone. Word splitting and mode defaulting come from the
 * shared Words and ReaderOrDefault helpers.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

// Proposes, from a meeting transcript, the motions that were moved, who moved and who
// seconded them, how each was decided, and how the count fell. These are only
// suggestions for the clerk to check.
public static partial class ClerkAgendaRules
{
    public static IReadOnlyList<ClerkMotionSuggestion> ReadSuggestions(string? summary,
        string? transcript, IReadOnlyList<string>? agenda, int mode)
    {
        // Local and online modes yield nothing here; an out-of-range mode is mapped to the rules
        // reader and is read.
        if (ReaderOrDefault(mode) != ReaderRules)
        {
            return Array.Empty<ClerkMotionSuggestion>();
        }

        // The newline between summary and transcript makes SplitSentences always break between the
        // two.
        var text = ((summary ?? string.Empty) + "\n" + (transcript ?? string.Empty)).Trim();
        if (text.Length == 0)
        {
            return Array.Empty<ClerkMotionSuggestion>();
        }

        var sentences = SplitSentences(text);
        var found = new List<ClerkMotionSuggestion>();
        for (var index = 0; index < sentences.Length; index++)
        {
            if (!StartsMotion(sentences[index]))
            {
                continue;
            }

            // The detail that says who and how is often a sentence or two later.
            var gathered = new System.Text.StringBuilder(sentences[index]);
            var take = index + 1;
            // At most two later sentences are gathered, stopping at the next motion so its detail
            // is not credited to this one.
            while (take < sentences.Length && take <= index + 2 &&
                   !StartsMotion(sentences[take]))
            {
                gathered.Append(' ').Append(sentences[take]);
                take++;
            }

            var wording = sentences[index].Trim();
            var detail = gathered.ToString();
            int? yes = null, no = null;
            ReadCounts(detail, ref yes, ref no);
            string referred;
            var result = ReadResult(detail, out referred);
            found.Add(new ClerkMotionSuggestion
            {
                Wording = wording,
                Maker = ReadName(sentences[index], MakerMoved, MovedBy),
                Seconder = ReadName(detail, NameSeconded, SecondedBy),
                Method = ReadMethod(detail),
                Result = result,
                VotesYes = yes,
                VotesNo = no,
                ReferredTo = referred,
                AgendaIndex = ClosestAgenda(wording + " " + detail, agenda),
            });
            // Skips the consumed sentences: with a motion at 3 and sentences 4 and 5 gathered,
            // take is 6, index becomes 5, and the loop increment resumes at 6.
            index = take - 1;
        }

        return found;
    }

    /// <summary>
    /// Each title scores the summed lengths of its words of four or more characters found as
    /// substrings of the lower-cased wording, so "Roof Repair" scores 10 against "repair the roof"
    /// and "roof" also counts inside "roofing". The first title with the highest positive score
    /// wins, and -1 means none scored.
    /// </summary>
    public static int ClosestAgenda(string? wording, IReadOnlyList<string>? titles)
    {
        if (titles is null || titles.Count == 0)
        {
            return -1;
        }

        var text = (wording ?? string.Empty).ToLowerInvariant();
        var best = -1;
        var bestScore = 0;
        for (var i = 0; i < titles.Count; i++)
        {
            var score = 0;
            foreach (var word in Words(titles[i]))
            {
                if (word.Length >= 4 && text.Contains(word, StringComparison.Ordinal))
                {
                    score += word.Length;
                }
            }

            if (score > bestScore)
            {
                bestScore = score;
                best = i;
            }
        }

        return best;
    }

    private static bool StartsMotion(string sentence)
    {
        var text = sentence.ToLowerInvariant();
        // An outcome sentence such as "The motion to adopt passed" would otherwise match "motion
        // to" and start a new suggestion.
        if (Regex.IsMatch(text, @"^the motion\b") &&
            (Regex.IsMatch(text, @"\bfailed\b") || Regex.IsMatch(text, @"\bdefeated\b") ||
             Regex.IsMatch(text, @"\bcarried\b") || Regex.IsMatch(text, @"\bpassed\b") ||
             Regex.IsMatch(text, @"\badopted\b")))
        {
            return false;
        }

        return Regex.IsMatch(text, @"\bmoved\b") || Regex.IsMatch(text, @"\bi move\b") ||
               Regex.IsMatch(text, @"\bmotion\s+(to|that)\b") ||
               Regex.IsMatch(text, @"\ba motion\b");
    }

    private static string[] SplitSentences(string text)
    {
        // Breaks after '.', '!' or '?' followed by whitespace, and at any run of newlines; the
        // lookbehind keeps the punctuation on its sentence.
        var parts = Regex.Split(text, @"(?<=[\.!\?])\s+|\n+");
        var result = new List<string>();
        foreach (var part in parts)
        {
            var piece = part.Trim();
            if (piece.Length > 0)
            {
                result.Add(piece);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Captures one or two words that each start with an upper-case letter, allowing apostrophes,
    /// periods and hyphens; lower-case names are not captured.
    /// </summary>
    private static readonly Regex MakerMoved = new(
        @"\b([\p{Lu}][\p{L}'.-]{0,40}(?:\s+[\p{Lu}][\p{L}'.-]{0,40})?)\s+moved\b",
        RegexOptions.CultureInvariant);
    private static readonly Regex MovedBy = new(
        @"\bmoved\s+by\s+([\p{Lu}][\p{L}'.-]{0,40}(?:\s+[\p{Lu}][\p{L}'.-]{0,40})?)",
        RegexOptions.CultureInvariant);
    private static readonly Regex NameSeconded = new(
        @"\b([\p{Lu}][\p{L}'.-]{0,40}(?:\s+[\p{Lu}][\p{L}'.-]{0,40})?)\s+seconded\b",
        RegexOptions.CultureInvariant);
    private static readonly Regex SecondedBy = new(
        @"\bseconded\s+by\s+([\p{Lu}][\p{L}'.-]{0,40}(?:\s+[\p{Lu}][\p{L}'.-]{0,40})?)",
        RegexOptions.CultureInvariant);

    /// <summary>
    /// The name-before-verb pattern is tried first, the "by" form only when that fails; empty when
    /// neither matches.
    /// </summary>
    private static string ReadName(string text, Regex first, Regex second)
    {
        var match = first.Match(text);
        if (!match.Success)
        {
            match = second.Match(text);
        }

        return match.Success ? match.Groups[1].Value.Trim() : string.Empty;
    }

    /// <summary>
    /// Takes the first "N to M" or "N-M" pair that survives the checks below; yes and no stay null
    /// when none does. "carried 12 to 3" gives 12 and 3.
    /// </summary>
    private static void ReadCounts(string text, ref int? yes, ref int? no)
    {
        foreach (Match match in Regex.Matches(text, @"\b(\d{1,4})\s*(to|-)\s*(\d{1,4})\b",
                     RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
        {
            var left = int.Parse(match.Groups[1].Value,
                System.Globalization.CultureInfo.InvariantCulture);
            var right = int.Parse(match.Groups[3].Value,
                System.Globalization.CultureInfo.InvariantCulture);
            // Two four-digit numbers, as in a span of years, are not read as a count.
            if (left >= 1000 && right >= 1000)
            {
                continue;
            }

            if (match.Groups[2].Value == "-" && IsDateRange(text, match, left, right))
            {
                continue;
            }

            yes = left;
            no = right;
            return;
        }
    }

    /// <summary>
    /// Only hyphenated pairs come here: a hyphen touching either side marks part of a longer date.
    /// </summary>
    private static bool IsDateRange(string text, Match match, int left, int right)
    {
        var after = match.Index + match.Length;
        if (after < text.Length && text[after] == '-')
        {
            return true;
        }

        if (match.Index > 0 && text[match.Index - 1] == '-')
        {
            return true;
        }

        // A month-day shape counts as a date: "4-20" is skipped, while "4-2" and "13-5" are read
        // as counts.
        return left >= 1 && left <= 12 && right > 12 && right <= 31;
    }

    /// <summary>
    /// Checked from ballot down to hands, and the first word found wins. -1 when no method word
    /// appears, which is outside the Vote constants.
    /// </summary>
    private static int ReadMethod(string text)
    {
        var lower = text.ToLowerInvariant();
        if (Regex.IsMatch(lower, @"\bballot\b"))
        {
            return VoteBallot;
        }

        if (Regex.IsMatch(lower, @"\bstanding\b"))
        {
            return VoteStanding;
        }

        if (Regex.IsMatch(lower, @"\bvoice\b"))
        {
            return VoteVoice;
        }

        return Regex.IsMatch(lower, @"\bhands\b") ? VoteShowOfHands : -1;
    }

    /// <summary>
    /// Referral, postponement and tabling outrank carried and failed unless the text says failed
    /// without carried. With no outcome word the result is pending.
    /// </summary>
    private static int ReadResult(string text, out string referred)
    {
        referred = string.Empty;
        var lower = text.ToLowerInvariant();
        var failed = Regex.IsMatch(lower, @"\bfailed\b") ||
                     Regex.IsMatch(lower, @"\bdefeated\b");
        var carried = Regex.IsMatch(lower, @"\bcarried\b") ||
                      Regex.IsMatch(lower, @"\bpassed\b") ||
                      Regex.IsMatch(lower, @"\badopted\b");
        // A motion that only failed is not read as referred, postponed or tabled.
        var failedOnly = failed && !carried;
        // The body is taken from the text after "referred to", skipping "the", up to the first
        // period, comma or semicolon: "referred to the finance committee, carried" gives "finance
        // committee".
        var referMatch = Regex.Match(text, @"\breferred\s+to\s+(?:the\s+)?([^.,;]+)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        if (referMatch.Success && !failedOnly)
        {
            referred = referMatch.Groups[1].Value.Trim();
            return ResultReferred;
        }

        if (Regex.IsMatch(lower, @"\bpostponed\b") && !failedOnly)
        {
            return ResultPostponed;
        }

        if ((Regex.IsMatch(lower, @"\blaid\s+on\s+the\s+table\b") ||
             Regex.IsMatch(lower, @"\btabled\b")) && !failedOnly)
        {
            return ResultTabled;
        }

        if (failed)
        {
            return ResultFailed;
        }

        return carried ? ResultCarried : ResultPending;
    }
}
