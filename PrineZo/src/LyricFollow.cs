/*
 * Follows recognised speech through lyric slides and reports which slide and line are being sung,
 * and when to move on. Slide text is split into lines and normalised into lowercase words, so that
 * speech and lyrics can be compared word by word with tolerance for near spellings and dropped
 * words. Read walks the current slide from the expected line forward, consuming the speech as each
 * line is matched. Reaching the last content line, or hearing only the next slide's opening,
 * yields a reading that advances to the next slide not flagged in skip, or marks the set complete
 * when no such slide is left. Every member is static and keeps no state, so the caller passes back
 * the slide, expected line and spent flag from the previous reading.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Follows recognised speech through the lines of lyric slides and decides
/// when the next slide is reached.
/// </summary>
public static class LyricFollow
{
    /// <summary>
    /// Values written to LyricReading.State: Listening when there is too little speech or nothing
    /// to follow, Following when speech matched, Unsure when it matched nothing, Complete when no
    /// sung slide is left after a finished one.
    /// </summary>
    public const string Listening = "listening";
    public const string Following = "following";
    public const string Unsure = "unsure";
    public const string Complete = "complete";

    /// <summary>
    /// Keeps only the slide index; with no skip list and an expected line of -1, the walk starts at
    /// the slide's first content line.
    /// </summary>
    public static int Choose(IReadOnlyList<string> slides, int current, string heard)
        => Read(slides, null, current, heard).Slide;

    /// <summary>
    /// Same as above but honours skip flags, so flagged slides are passed when choosing the next
    /// one.
    /// </summary>
    public static int Choose(IReadOnlyList<string> slides, IReadOnlyList<bool>? skip,
        int current, string heard)
        => Read(slides, skip, current, heard).Slide;

    /// <summary>
    /// Passing -1 as the expected line makes WalkSlide begin at the first content line, with
    /// lineSpent false.
    /// </summary>
    public static LyricReading Read(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current, string heard)
        => Read(slides, skip, current, heard, -1);

    /// <summary>
    /// Reads the sung slide from its expected line, then only forward.
    /// </summary>
    public static LyricReading Read(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current, string heard,
        int expectLine, bool lineSpent = false)
    {
        if (slides == null || slides.Count == 0)
        {
            return Stay(0, Listening);
        }

        // An out-of-range index is pinned rather than rejected: current 7 with five slides reads
        // slide 4, and -3 reads slide 0.
        var now = Math.Clamp(current, 0, slides.Count - 1);
        var heardWords = Words(heard);
        // One word or none never changes the reading; the slide stays put and the state is
        // Listening.
        if (heardWords.Count < 2)
        {
            return Stay(now, Listening);
        }

        // A slide flagged in skip has no lines to walk; only the next sung slide's opening line
        // can move the reading off it.
        if (Skipped(skip, now))
        {
            return LeaveCard(slides, skip, now, heardWords);
        }

        return WalkSlide(slides, skip, now, heardWords, expectLine, lineSpent);
    }

    /// <summary>
    /// True only on the sung slide's last content line.
    /// </summary>
    public static bool OnLastLine(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current, int expectLine)
    {
        // A negative expected line means no line is known yet, so it cannot be the last.
        if (slides == null || slides.Count == 0 || expectLine < 0)
        {
            return false;
        }

        var now = Math.Clamp(current, 0, slides.Count - 1);
        if (Skipped(skip, now))
        {
            return false;
        }

        var lines = Lines(slides[now]);
        // Blank lines do not count: for the lines "a b", "c d", "" the last content line is 1, so
        // only expectLine 1 returns true.
        return expectLine == LastContent(lines);
    }

    /// <summary>
    /// How many words the sung slide's last content line has.
    /// </summary>
    public static int LastLineWords(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current)
    {
        if (slides == null || slides.Count == 0)
        {
            return 0;
        }

        var now = Math.Clamp(current, 0, slides.Count - 1);
        var lines = Lines(slides[now]);
        var last = LastContent(lines);
        // A slide with no content line reports zero words.
        return last < 0 ? 0 : Words(lines[last]).Count;
    }

    /// <summary>
    /// True when the opening line of the next sung slide is heard.
    /// </summary>
    public static bool HeardNextOpening(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current, string heard)
    {
        if (slides == null || slides.Count == 0)
        {
            return false;
        }

        var now = Math.Clamp(current, 0, slides.Count - 1);
        // The raw speech goes straight to NextOpeningHeard; empty speech can never match because
        // LineHeard needs at least one heard word past its start.
        return NextOpeningHeard(slides, skip, now, Words(heard));
    }

    /// <summary>
    /// Ends the current slide as if its last content line had been heard, and
    /// moves on to the next sung slide when there is one.
    /// </summary>
    public static LyricReading FinishSlide(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int current)
    {
        if (slides == null || slides.Count == 0)
        {
            return Stay(0, Listening);
        }

        var now = Math.Clamp(current, 0, slides.Count - 1);
        var lines = Lines(slides[now]);
        var last = LastContent(lines);
        return ChangeSlide(slides, skip, now, last < 0 ? 0 : last);
    }

    /// <summary>
    /// How many non-adjacent slide words may be absent in a line of this length.
    /// Longer lines tolerate one omission; short lines need an exact sequence.
    /// </summary>
    public static int OmissionsAllowed(int wordCount) => wordCount > 4 ? 1 : 0;

    /// <summary>
    /// True when the newest words still fit the chosen slide: they are one of
    /// its lines, the opening of the next sung slide, or the continuation of a
    /// line the earlier speech left open.
    /// </summary>
    public static bool LatestContinues(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int slide, string latest, string? heard = null)
    {
        // The newest words are compared on their own first; the earlier speech in heard is used
        // only by the last test.
        var latestWords = Words(latest);
        if (latestWords.Count < 2)
        {
            // Fewer than two new words are too few to contradict the slide, so they count as
            // continuing it.
            return true;
        }

        if (slides == null || slides.Count == 0)
        {
            return false;
        }

        var now = Math.Clamp(slide, 0, slides.Count - 1);
        var target = now;
        if (Skipped(skip, now))
        {
            // On a flagged slide the test moves to the next sung slide; none left means the newest
            // words cannot fit.
            target = NextSung(slides.Count, skip, now);
            if (target < 0 || target >= slides.Count)
            {
                return false;
            }
        }

        var lines = Lines(slides[target]);
        foreach (var line in lines)
        {
            var lineWords = Words(line);
            // Each line is tried from the start of the newest words, so any line of the slide, not
            // only the expected one, is accepted.
            if (lineWords.Count > 0 && LineHeard(lineWords, latestWords, 0, out _))
            {
                return true;
            }
        }

        // The newest words may already open the next sung slide.
        if (NextOpeningHeard(slides, skip, target, latestWords))
        {
            return true;
        }

        // Otherwise they may continue a line the earlier speech left open.
        return ExtendsOpenLine(lines, Words(heard), latestWords);
    }

    /// <summary>
    /// Walks the slide words in order through the speech from heardAt, each word found within eight
    /// heard words of the last match. On lines over four words one missing word may be passed if
    /// the word after it is found within that gap. Success needs the line's final word matched and
    /// at least Count minus allowed omissions matched: a six-word line with five matches ending on
    /// its last word passes.
    /// </summary>
    private static bool FinishedEnding(
        List<string> slideWords, List<string> heardWords, int heardAt)
    {
        if (slideWords.Count == 0)
        {
            return false;
        }

        var matched = 0;
        var omitted = 0;
        var cursor = 0;
        var reachedLast = false;
        var omissionsAllowed = OmissionsAllowed(slideWords.Count);
        while (cursor < slideWords.Count)
        {
            var present = Find(heardWords, slideWords[cursor], heardAt);
            if (present >= 0 && present - heardAt <= 8)
            {
                matched++;
                heardAt = present + 1;
                reachedLast = cursor == slideWords.Count - 1;
                cursor++;
                continue;
            }

            // The final word can never be omitted, since no later word would confirm the skip.
            if (omitted >= omissionsAllowed || cursor + 1 >= slideWords.Count)
            {
                break;
            }

            var after = Find(heardWords, slideWords[cursor + 1], heardAt);
            if (after < 0 || after - heardAt > 8)
            {
                break;
            }

            omitted++;
            cursor++;
        }

        return reachedLast &&
            matched >= Math.Max(1, slideWords.Count - omissionsAllowed);
    }

    /// <summary>
    /// How many words of a line must be heard to call it nearly sung: 0 gives 0, 1 gives 1, 3 gives
    /// 2, 6 gives 4.
    /// </summary>
    public static int NearlyDone(int wordCount)
    {
        if (wordCount <= 1)
        {
            return wordCount;
        }

        return wordCount <= 4 ? wordCount - 1 : wordCount - 2;
    }

    /// <summary>
    /// Both "\r\n" and a lone "\r" become "\n" before splitting, so "a\r\nb" and "a\rb" each give
    /// two lines; empty strings between consecutive breaks are kept so line indices match the slide
    /// text.
    /// </summary>
    public static string[] Lines(string? text)
        => (text ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n')
            .Split('\n');

    /// <summary>
    /// Leaves a flagged or blank slide once nearly every word of the next sung slide's opening line
    /// is heard from the start of the speech.
    /// </summary>
    private static LyricReading LeaveCard(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int now, List<string> heardWords)
    {
        var next = NextSung(slides.Count, skip, now);
        if (next < 0 || next >= slides.Count)
        {
            // NextSung returns the slide count when nothing later is sung, so the reading stays on
            // the current slide.
            return Stay(now, Listening);
        }

        // Blank slides are passed over when looking for the opening line.
        var target = next;
        // Later sung slides with no content are stepped over until one has an opening line;
        // running out of slides keeps the reading where it is.
        while (target < slides.Count && FirstContent(Lines(slides[target])) < 0)
        {
            var following = NextSung(slides.Count, skip, target);
            if (following <= target || following >= slides.Count)
            {
                return Stay(now, Listening);
            }

            target = following;
        }

        var lines = Lines(slides[target]);
        var first = FirstContent(lines);
        if (first < 0)
        {
            return Stay(now, Listening);
        }

        var opening = Words(lines[first]);
        var at = 0;
        // The opening is matched from the first heard word, with one omission allowed on lines
        // over four words.
        var matched = Take(opening, heardWords, ref at, OmissionsAllowed(opening.Count));
        // A six-word opening needs four matched words. The reading advances to next, the first
        // sung slide, even when the opening matched belongs to a later one past blank slides; a
        // later Read on that blank slide leaves it the same way.
        if (opening.Count > 0 && matched >= NearlyDone(opening.Count))
        {
            return new LyricReading
            {
                Slide = next,
                Line = -1,
                Certain = false,
                Advance = true,
                State = Following
            };
        }

        // Some opening words heard but too few keep Following; none heard gives Unsure.
        return matched > 0
            ? Stay(now, Following)
            : Stay(now, Unsure);
    }

    /// <summary>
    /// Walks the slide's content lines in order while heardAt tracks how far into the speech the
    /// matches have reached, and card holds the last matched line. Each matched line moves the
    /// cursor to the next content line; matching the last content line ends the slide through
    /// ChangeSlide. Consecutive identical lines need a fresh copy in the speech, and one dropped
    /// line is passed when the line after it is heard.
    /// </summary>
    private static LyricReading WalkSlide(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int now, List<string> heardWords,
        int expectLine, bool lineSpent)
    {
        var lines = Lines(slides[now]);
        var last = LastContent(lines);
        if (last < 0)
        {
            // A slide with no content line is left the same way as a flagged slide.
            return LeaveCard(slides, skip, now, heardWords);
        }

        // An expected line past the end is pinned: expectLine 9 on a slide whose last content line
        // is 3 starts at 3.
        var cursor = expectLine >= 0
            ? Math.Min(expectLine, last)
            : FirstContent(lines);
        if (cursor < 0)
        {
            return Stay(now, Listening);
        }

        // The next slide's opening ends this slide only when none of this slide's lines is heard
        // anywhere in the speech; the slide is then finished at its last line.
        if (!SlideHeard(lines, heardWords) &&
            NextOpeningHeard(slides, skip, now, heardWords))
        {
            return ChangeSlide(slides, skip, now, last);
        }

        var heardAt = 0;
        var card = -1;
        var progressed = 0;
        // The cursor only moves forward, and the counter also caps the loop at the line count plus
        // two passes.
        while (cursor >= 0 && cursor <= last &&
            progressed++ < lines.Length + 2)
        {
            var lineWords = Words(lines[cursor]);
            if (lineWords.Count == 0)
            {
                // The expected line may itself be blank, so blank lines are stepped over here.
                cursor++;
                continue;
            }

            // A line that repeats the one just matched needs a fresh copy in
            // the speech before the walk moves past it.
            var spent = card >= 0 && SameLine(lineWords, Words(lines[card]));
            if (spent)
            {
                if (!NextCopyHeard(lineWords, heardWords, heardAt, out heardAt))
                {
                    // No fresh copy was heard, so the reading stays on the line already matched.
                    return OnLine(now, card, Following);
                }

                card = cursor;
                if (cursor == last)
                {
                    return ChangeSlide(slides, skip, now, cursor);
                }

                var afterSpent = NextContent(lines, cursor);
                if (afterSpent < 0)
                {
                    return OnLine(now, cursor, Following);
                }
                cursor = afterSpent;
                continue;
            }

            var nextLine = NextContent(lines, cursor);

            // A slide can be projected as the same words on consecutive lines.
            var repeatsNext = nextLine >= 0
                 && SameLine(lineWords, Words(lines[nextLine]));
            // Two identical consecutive lines are handled together: one heard copy is matched
            // first, then the speech after it is searched for the second.
            if (repeatsNext && LineHeard(lineWords, heardWords, heardAt, out var sharedEnd))
            {
                // The second copy is taken when it is heard again, or when the
                // expected line was already spent.
                var opening = Words(lines[nextLine]);
                // The caller's lineSpent says the expected line was already sung in earlier
                // speech, so one copy in this speech is enough to take the second line.
                var expectedSpent = cursor == expectLine && lineSpent;
                if (NextCopyHeard(opening, heardWords, sharedEnd, out var openingEnd) || expectedSpent)
                {
                    // The walk resumes after the fresh copy when one was heard, otherwise after
                    // the shared copy.
                    var copyEnd = NextCopyHeard(opening, heardWords, sharedEnd, out openingEnd)
                        ? openingEnd : sharedEnd;
                    card = nextLine;
                    heardAt = copyEnd;
                    if (nextLine == last)
                    {
                        return ChangeSlide(slides, skip, now, nextLine);
                    }

                    var afterOpening = NextContent(lines, nextLine);
                    if (afterOpening < 0)
                    {
                        return OnLine(now, nextLine, Following);
                    }
                    cursor = afterOpening;
                    continue;
                }

                return OnLine(now, cursor, Following, cursor == expectLine);
            }

            if (LineHeard(lineWords, heardWords, heardAt, out var nextEnd))
            {
                card = cursor;
                heardAt = nextEnd;
                if (cursor == last)
                {
                    return ChangeSlide(slides, skip, now, cursor);
                }

                var next = NextContent(lines, cursor);
                if (next < 0)
                {
                    // Any content line other than the last has a following content line, so this
                    // only guards the walk.
                    return ChangeSlide(slides, skip, now, cursor);
                }
                cursor = next;
                continue;
            }

            // A line may be dropped; hearing the following line instead still
            // moves the walk on.
            var overlapAt = NextContent(lines, cursor);
            if (overlapAt >= 0 &&
                LineHeard(Words(lines[overlapAt]), heardWords, heardAt, out var overlapEnd))
            {
                card = overlapAt;
                heardAt = overlapEnd;
                if (overlapAt == last)
                {
                    return ChangeSlide(slides, skip, now, overlapAt);
                }

                var after = NextContent(lines, overlapAt);
                if (after < 0)
                {
                    return OnLine(now, overlapAt, Following);
                }
                cursor = after;
                continue;
            }

            // Neither this line nor the one after it is heard, so the walk stops.
            break;
        }

        // The latest matched line is reported, with lineSpent left false.
        if (card >= 0)
        {
            return OnLine(now, card, Following);
        }

        // Nothing matched this time, so the known expected line is held and the caller's lineSpent
        // passed back unchanged.
        if (expectLine >= 0 && expectLine <= last)
        {
            return OnLine(now, expectLine, Following, lineSpent);
        }

        return Stay(now, Unsure);
    }

    /// <summary>
    /// With a later sung slide the reading advances to it with no line known; otherwise it stays on
    /// this slide at the given line and is Complete.
    /// </summary>
    private static LyricReading ChangeSlide(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int now, int line)
    {
        var next = NextSung(slides.Count, skip, now);
        if (next < 0 || next >= slides.Count || next == now)
        {
            return new LyricReading
            {
                Slide = now,
                Line = line,
                Certain = true,
                Advance = false,
                Complete = true,
                State = Complete
            };
        }

        return new LyricReading
        {
            Slide = next,
            Line = -1,
            Certain = false,
            Advance = true,
            State = Following
        };
    }

    /// <summary>
    /// Tries each content line from the first heard word, so a match anywhere in the speech counts.
    /// </summary>
    private static bool SlideHeard(string[] lines, List<string> heardWords)
    {
        foreach (var line in lines)
        {
            var words = Words(line);
            if (words.Count > 0 && LineHeard(words, heardWords, 0, out _))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first sung slide after now is tested, and only its first content line; if that
    /// slide is blank the result is false, unlike LeaveCard which steps past blank slides.
    /// </summary>
    private static bool NextOpeningHeard(IReadOnlyList<string> slides,
        IReadOnlyList<bool>? skip, int now, List<string> heardWords)
    {
        var next = NextSung(slides.Count, skip, now);
        if (next < 0 || next >= slides.Count)
        {
            return false;
        }

        var lines = Lines(slides[next]);
        var first = FirstContent(lines);
        if (first < 0)
        {
            return false;
        }

        return LineHeard(Words(lines[first]), heardWords, 0, out _);
    }

    /// <summary>
    /// Tests whether another copy of a repeated line is heard in order after
    /// <paramref name="heardAt"/>.
    /// </summary>
    private static bool NextCopyHeard(
        List<string> lineWords, List<string> heardWords, int heardAt,
        out int heardEnd)
    {
        // Uses only the in-order test, not the distinctive-word test, and the match must end past
        // heardAt so a copy already consumed is not counted again.
        heardEnd = Math.Max(0, heardAt);
        if (lineWords.Count == 0 || heardAt >= heardWords.Count)
        {
            return false;
        }

        var distinctive = CountDistinctive(lineWords);
        var required = FollowMatchBar.WordsRequired(lineWords.Count, distinctive);
        var ordered = OrderedHits(lineWords, heardWords, heardAt, out var orderedEnd);
        if (ordered < required || orderedEnd <= heardAt)
        {
            return false;
        }

        heardEnd = orderedEnd;
        return true;
    }

    /// <summary>
    /// A line is heard when enough of its words arrive in order near heardAt,
    /// or enough of its distinctive terms do. On success heardEnd is where the
    /// matched speech ends.
    /// </summary>
    private static bool LineHeard(List<string> lineWords, List<string> heardWords,
        int heardAt, out int heardEnd)
    {
        heardEnd = Math.Max(0, heardAt);
        if (lineWords.Count == 0 || heardAt >= heardWords.Count)
        {
            return false;
        }

        // Both tests are computed, then the required counts decide which one holds.
        var ordered = OrderedHits(lineWords, heardWords, heardAt, out var orderedEnd);
        var distinctive = CountDistinctive(lineWords);
        var distinctiveHits = DistinctiveHits(
            lineWords, heardWords, heardAt, out var distinctiveEnd);

        var required = FollowMatchBar.WordsRequired(lineWords.Count, distinctive);
        // For lines of three words or fewer the distinctive test needs as many hits as the ordered
        // one; longer lines set the bar from the distinctive word count alone.
        var floor = lineWords.Count <= 3
            ? required
            : FollowMatchBar.WordsRequired(distinctive, -1);
        var orderedHeard = ordered >= required;
        var distinctiveHeard = distinctive > 0 && distinctiveHits >= floor;

        if (!orderedHeard && !distinctiveHeard)
        {
            return false;
        }

        heardEnd = heardAt;
        // When both tests pass, the end of the in-order run is preferred as the place the speech
        // resumes.
        if (orderedHeard)
        {
            heardEnd = orderedEnd;
        }
        else if (distinctiveHeard)
        {
            heardEnd = distinctiveEnd;
        }

        return true;
    }

    /// <summary>
    /// The longest in-order run of line words in the speech, starting at one
    /// of the line's first three words and a few heard words after heardAt.
    /// </summary>
    private static int OrderedHits(
        List<string> lineWords, List<string> heardWords, int heardAt, out int heardEnd)
    {
        heardEnd = heardAt;
        var best = 0;
        // The run may begin at the line's first, second or third word, but not past its last word,
        // so a one-word line starts only at word 0.
        var bestSlideAt = Math.Min(2, Math.Max(0, lineWords.Count - 1));
        // Heard starts run from heardAt to four words later. With no heard words searchEnd is -1,
        // no start is tried, and the result is 0. For the line "amazing grace how sweet" and
        // speech "oh amazing grace how", the start at 1 gives a run of 3 ending at 4.
        var searchEnd = Math.Min(heardWords.Count - 1, Math.Max(heardAt, 0) + 4);
        for (var slideAt = 0; slideAt <= bestSlideAt; slideAt++)
        {
            for (var start = Math.Max(0, heardAt); start <= searchEnd; start++)
            {
                var run = 0;
                var s = slideAt;
                var h = start;
                while (s < lineWords.Count && h < heardWords.Count && NearWord(lineWords[s], heardWords[h]))
                {
                    run++;
                    s++;
                    h++;
                }

                // Only a strictly longer run replaces the best, so among equal runs the earliest
                // found sets heardEnd.
                if (run > best)
                {
                    best = run;
                    heardEnd = h;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// How many of the line's distinctive (3+ letters, not a
    /// pronoun/conjunction/preposition) words the speech carries.
    /// </summary>
    private static int DistinctiveHits(
        List<string> lineWords, List<string> heardWords, int heardAt, out int heardEnd)
    {
        heardEnd = heardAt;
        var hits = 0;
        var cursor = Math.Max(0, heardAt);
        foreach (var word in lineWords)
        {
            if (!IsDistinctive(word))
            {
                continue;
            }

            // Each distinctive word is sought within twelve heard words of the cursor; a miss
            // leaves the cursor in place for the next word, and a hit moves it just past the
            // match.
            var end = Math.Min(heardWords.Count, cursor + 12);
            var at = -1;
            for (var index = cursor; index < end; index++)
            {
                if (NearWord(word, heardWords[index]))
                {
                    at = index;
                    break;
                }
            }

            if (at >= 0)
            {
                hits++;
                cursor = at + 1;
                heardEnd = cursor;
            }
        }

        return hits;
    }

    private static int CountDistinctive(List<string> lineWords)
    {
        var count = 0;
        foreach (var word in lineWords)
        {
            if (IsDistinctive(word))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Digits are kept by Words, so "100" counts as distinctive; the four-letter words in the list
    /// are excluded despite their length.
    /// </summary>
    private static bool IsDistinctive(string word) =>
        word.Length >= 3 &&
        word is not ("the" or "and" or "are" or "for" or "but" or "was" or "our"
            or "you" or "with" or "from" or "that" or "this" or "your");

    /// <summary>
    /// Lines match only word for word with equal counts, using SameWord; an empty line never equals
    /// anything.
    /// </summary>
    private static bool SameLine(List<string> left, List<string> right)
    {
        if (left.Count == 0 || left.Count != right.Count)
        {
            return false;
        }

        for (var index = 0; index < left.Count; index++)
        {
            if (!SameWord(left[index], right[index]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A reading on a known line: certain, not advancing.
    /// </summary>
    private static LyricReading OnLine(
        int slide, int line, string state, bool lineSpent = false) => new()
    {
        Slide = slide,
        Line = line,
        Certain = true,
        Advance = false,
        State = state,
        LineSpent = lineSpent
    };

    /// <summary>
    /// A reading with no known line, not certain and not advancing.
    /// </summary>
    private static LyricReading Stay(int slide, string state) => new()
    {
        Slide = slide,
        Line = -1,
        Certain = false,
        Advance = false,
        State = state
    };

    /// <summary>
    /// A line with content has at least one word by Words, so lines of only spaces or punctuation
    /// are blank; -1 when every line is blank.
    /// </summary>
    private static int FirstContent(string[] lines)
    {
        for (var index = 0; index < lines.Length; index++)
        {
            if (Words(lines[index]).Count > 0)
            {
                return index;
            }
        }

        return -1;
    }

    private static int LastContent(string[] lines)
    {
        var last = -1;
        for (var index = 0; index < lines.Length; index++)
        {
            if (Words(lines[index]).Count > 0)
            {
                last = index;
            }
        }

        return last;
    }

    /// <summary>
    /// Searches strictly after index, so the line itself is never returned; -1 when only blank
    /// lines follow.
    /// </summary>
    private static int NextContent(string[] lines, int index)
    {
        for (var ahead = index + 1; ahead < lines.Length; ahead++)
        {
            if (Words(lines[ahead]).Count > 0)
            {
                return ahead;
            }
        }

        return -1;
    }

    /// <summary>
    /// Slides past the end of the skip list count as sung.
    /// </summary>
    private static int NextSung(int count, IReadOnlyList<bool>? skip, int current)
    {
        for (var ahead = current + 1; ahead < count; ahead++)
        {
            if (!Skipped(skip, ahead))
            {
                return ahead;
            }
        }

        // When no later slide is sung, this returns count.
        return count;
    }

    /// <summary>
    /// A null list or an index outside it means the slide is not skipped.
    /// </summary>
    private static bool Skipped(IReadOnlyList<bool>? skip, int index)
        => skip != null && index >= 0 && index < skip.Count && skip[index];

    /// <summary>
    /// Lowercases words and keeps their internal apostrophes. The listed
    /// elided words become their unelided form: "'Tis" and "It is" are the
    /// same speech.
    /// </summary>
    public static List<string> Words(string? text)
    {
        // Splits at every character that is neither a letter, a digit nor an apostrophe. Every
        // apostrophe stays in the word as a straight quote, and comparisons strip them later.
        // "'Tis the Season's-end" gives "it", "is", "the", "season's", "end".
        var result = new List<string>();
        if (string.IsNullOrWhiteSpace(text))
        {
            return result;
        }

        var word = new System.Text.StringBuilder();
        foreach (var letter in text!)
        {
            if (char.IsLetterOrDigit(letter))
            {
                word.Append(char.ToLowerInvariant(letter));
            }
            else if (IsApostrophe(letter))
            {
                word.Append('\'');
            }
            else
            {
                Add(result, word);
            }
        }

        Add(result, word);
        return result;
    }

    /// <summary>
    /// True when the earlier speech left one of the slide's lines partly sung
    /// and the newest words carry on with that line or the one after it.
    /// </summary>
    private static bool ExtendsOpenLine(
        string[] lines, List<string> prior, List<string> latest)
    {
        if (prior.Count == 0 || latest.Count < 2)
        {
            return false;
        }

        var priorAt = 0;
        var last = LastContent(lines);
        for (var index = 0; index < lines.Length; index++)
        {
            var lineWords = Words(lines[index]);
            if (lineWords.Count == 0)
            {
                continue;
            }

            // The line's starting place in the earlier speech is kept so Resumes can match the
            // line again from there.
            var priorBefore = priorAt;
            var next = NextContent(lines, index);
            if (next >= 0 &&
                LooseLine(lineWords, prior, priorBefore, out var priorOpening) &&
                LooseLine(Words(lines[next]), prior, priorOpening, out _))
            {
                // This line and the next were both heard: step past this one.
                priorAt = priorOpening;
                continue;
            }

            // Consumed counts line words passed, omitted ones included, and moves priorAt past the
            // last match.
            var consumed = Consumed(lineWords, prior, ref priorAt);
            if (consumed > 0 && consumed < lineWords.Count)
            {
                if (Extends(lineWords, latest, consumed))
                {
                    return true;
                }

                if (index == last && Resumes(
                        lineWords, prior, latest, consumed, priorBefore))
                {
                    return true;
                }

                // The partly sung line may have been abandoned for the next one, which the newest
                // words may already open.
                if (next >= 0 &&
                    LooseLine(Words(lines[next]), latest, 0, out _))
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// After at most one omission, evaluates every continuation run beginning
    /// near heardAt and returns the larger matched word count.
    /// </summary>
    private static int ResumeMatched(
        List<string> slideWords, List<string> heardWords,
        int prefixMatched, int cursor, int heardAt)
    {
        var omissions = OmissionsAllowed(slideWords.Count);
        if (prefixMatched < 3 || omissions < 1 || cursor <= 0 || cursor >= slideWords.Count)
        {
            return prefixMatched;
        }

        var postAt = cursor + omissions + 1;
        if (postAt >= slideWords.Count)
        {
            return prefixMatched;
        }

        var best = prefixMatched;
        for (var start = heardAt; start < heardWords.Count &&
            start - heardAt <= 8; start++)
        {
            var run = Run(slideWords, heardWords, postAt, start);
            if (run >= 3)
            {
                best = Math.Max(best, prefixMatched + run);
            }
        }

        return best;
    }

    /// <summary>
    /// True when the earlier speech sang at least three words of the line and
    /// the newest words carry at least three further words of its remainder,
    /// past one omitted word.
    /// </summary>
    private static bool Resumes(
        List<string> slideWords, List<string> prior, List<string> latest,
        int cursor, int lineStart)
    {
        // The prefix is matched again from where the line started in the earlier speech, with
        // Take's gap and omission rules.
        var startAt = lineStart;
        var prefix = Take(slideWords, prior, ref startAt, OmissionsAllowed(slideWords.Count));
        if (prefix < 3)
        {
            return false;
        }

        var omissions = OmissionsAllowed(slideWords.Count);
        // For a nine-word line with cursor 3, postAt is 5, so the newest words need words 5, 6 and
        // 7 in a row starting within their first nine words; an eight-word line with cursor 4
        // leaves only two words after postAt and can never pass.
        var postAt = cursor + omissions + 1;
        if (omissions < 1 || postAt >= slideWords.Count)
        {
            return false;
        }

        for (var start = 0; start < latest.Count && start <= 8; start++)
        {
            if (Run(slideWords, latest, postAt, start) >= 3)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts exact word matches from both positions until the first mismatch or the end of either
    /// list.
    /// </summary>
    private static int Run(
        List<string> slideWords, List<string> heardWords, int slideAt, int heardAt)
    {
        var run = 0;
        while (slideAt < slideWords.Count && heardAt < heardWords.Count)
        {
            if (!SameWord(slideWords[slideAt], heardWords[heardAt]))
            {
                break;
            }

            run++;
            slideAt++;
            heardAt++;
        }

        return run;
    }

    /// <summary>
    /// Same gap and omission rules as Take, but it returns the line position reached, omitted words
    /// included, rather than the number matched.
    /// </summary>
    private static int Consumed(List<string> slideWords, List<string> heardWords, ref int heardAt)
    {
        var omissions = 0;
        var cursor = 0;
        var omissionsAllowed = OmissionsAllowed(slideWords.Count);
        while (cursor < slideWords.Count)
        {
            var present = Find(heardWords, slideWords[cursor], heardAt);
            if (present >= 0 && present - heardAt <= 8)
            {
                heardAt = present + 1;
                cursor++;
                continue;
            }

            if (omissions >= omissionsAllowed || cursor + 1 >= slideWords.Count)
            {
                break;
            }

            var after = Find(heardWords, slideWords[cursor + 1], heardAt);
            if (after < 0 || after - heardAt > 8)
            {
                break;
            }

            omissions++;
            cursor++;
        }

        return cursor;
    }

    private static bool Extends(
        List<string> slideWords, List<string> latest, int cursor)
    {
        var omissionsAllowed = OmissionsAllowed(slideWords.Count);
        // Every start in the newest words except the last is tried, against every line start up to
        // cursor.
        for (var latestStart = 0; latestStart < latest.Count - 1; latestStart++)
        {
            for (var slideStart = 0; slideStart <= cursor && slideStart < slideWords.Count; slideStart++)
            {
                var matched = 0;
                var slideAt = slideStart;
                var latestAt = latestStart;
                var omissions = 0;
                while (slideAt < slideWords.Count && latestAt < latest.Count)
                {
                    if (SameWord(slideWords[slideAt], latest[latestAt]))
                    {
                        matched++;
                        slideAt++;
                        latestAt++;
                        continue;
                    }

                    // An omission passes a line word without consuming a newest word; lines of
                    // four words or fewer allow none.
                    if (omissions >= omissionsAllowed)
                    {
                        break;
                    }

                    omissions++;
                    slideAt++;
                }

                // At least two words must match and the walk must pass beyond cursor into the
                // unsung part. For a six-word line with 3 consumed, the newest words matching line
                // words 2 and 3 end at 4 and pass.
                if (matched >= 2 && slideAt > cursor)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts line words matched in exact heard order with no gaps, from heardAt. One heard word
    /// may be passed when the word after it matches, and on long lines one line word may be passed
    /// when the next line word matches the current heard word.
    /// </summary>
    private static int ContiguousPrefix(
        List<string> slideWords, List<string> heardWords, ref int heardAt)
    {
        var contiguous = 0;
        var omissions = 0;
        var cursor = 0;
        var omissionsAllowed = OmissionsAllowed(slideWords.Count);
        while (cursor < slideWords.Count && heardAt < heardWords.Count)
        {
            if (SameWord(slideWords[cursor], heardWords[heardAt]))
            {
                contiguous++;
                heardAt++;
                cursor++;
                continue;
            }

            if (heardAt + 1 < heardWords.Count && SameWord(slideWords[cursor], heardWords[heardAt + 1]))
            {
                // A duplicated or stutter-heard word can precede the real term.
                heardAt++;
                continue;
            }

            if (omissions >= omissionsAllowed || cursor + 1 >= slideWords.Count ||
                !SameWord(slideWords[cursor + 1], heardWords[heardAt]))
            {
                break;
            }

            omissions++;
            cursor++;
        }

        return contiguous;
    }

    /// <summary>
    /// Returns matched words, omitted ones not counted, and moves heardAt just past the last match.
    /// Each match may lie up to eight heard words after the previous one, and on lines over four
    /// words one missing word is passed only if its successor lies within that gap.
    /// </summary>
    private static int Take(
        List<string> slideWords, List<string> heardWords, ref int heardAt, int omissions)
    {
        var matched = 0;
        var omitted = 0;
        var cursor = 0;
        while (cursor < slideWords.Count)
        {
            var present = Find(heardWords, slideWords[cursor], heardAt);
            if (present >= 0 && present - heardAt <= 8)
            {
                matched++;
                heardAt = present + 1;
                cursor++;
                continue;
            }

            if (omitted >= omissions || cursor + 1 >= slideWords.Count)
            {
                break;
            }

            var after = Find(heardWords, slideWords[cursor + 1], heardAt);
            if (after < 0 || after - heardAt > 8)
            {
                break;
            }

            omitted++;
            cursor++;
        }

        return matched;
    }

    /// <summary>
    /// The first heard word at or after start that SameWord accepts, or -1; a negative start
    /// searches from 0.
    /// </summary>
    private static int Find(List<string> heardWords, string word, int start)
    {
        for (var index = Math.Max(0, start); index < heardWords.Count; index++)
        {
            if (SameWord(heardWords[index], word))
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Straight, curly and backtick apostrophes are all treated alike by Words.
    /// </summary>
    private static bool IsApostrophe(char letter)
        => letter is '\'' or '’' or '‘' or '`';

    /// <summary>
    /// A looser in-order test: at least two consecutive line words, starting at
    /// one of the line's first words, heard a few words after heardAt.
    /// </summary>
    private static bool LooseLine(
        List<string> lineWords, List<string> heardWords, int heardAt, out int heardEnd)
    {
        heardEnd = Math.Max(0, heardAt);
        if (lineWords.Count < 2 || heardAt >= heardWords.Count)
        {
            return false;
        }

        // The run may begin at one of the first three line words, but always with at least two
        // words still left in the line.
        var bestSlideAt = Math.Min(2, lineWords.Count - 2);
        var searchEnd = Math.Min(heardWords.Count - 1, Math.Max(0, heardAt) + 4);
        for (var slideAt = 0; slideAt <= bestSlideAt; slideAt++)
        {
            for (var start = Math.Max(0, heardAt); start <= searchEnd; start++)
            {
                // The first run of two or more near words is accepted at once rather than the
                // longest, and heardEnd is placed just after it.
                var run = RunNear(lineWords, heardWords, slideAt, start);
                if (run >= 2)
                {
                    heardEnd = start + run;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Like Run, but words need only be near one another under NearWord.
    /// </summary>
    private static int RunNear(
        List<string> slideWords, List<string> heardWords, int slideAt, int heardAt)
    {
        var run = 0;
        while (slideAt < slideWords.Count && heardAt < heardWords.Count)
        {
            if (!NearWord(slideWords[slideAt], heardWords[heardAt]))
            {
                break;
            }

            run++;
            slideAt++;
            heardAt++;
        }

        return run;
    }

    /// <summary>
    /// True when two words are the same word, or are at least four letters
    /// long, share their first three letters and differ in length by at most two.
    /// </summary>
    private static bool NearWord(string slideWord, string heardWord)
    {
        if (SameWord(slideWord, heardWord))
        {
            return true;
        }

        var slide = Bare(slideWord);
        var heard = Bare(heardWord);
        // Both words must have four or more letters once apostrophes are removed, and start with
        // the same letter.
        if (slide.Length < 4 || heard.Length < 4 || slide[0] != heard[0])
        {
            return false;
        }

        var common = 0;
        for (; common < Math.Min(slide.Length, heard.Length); common++)
        {
            if (slide[common] != heard[common])
            {
                break;
            }
        }

        // At least three shared leading letters and lengths at most two apart.
        return common >= 3 && Math.Abs(slide.Length - heard.Length) <= 2;
    }

    /// <summary>
    /// Exact match first, then match with apostrophes stripped, so "dont" equals "don't".
    /// </summary>
    private static bool SameWord(string slideWord, string heardWord)
    {
        if (string.Equals(slideWord, heardWord, StringComparison.Ordinal))
        {
            return true;
        }

        var slide = Bare(slideWord);
        var heard = Bare(heardWord);

        // A word made only of apostrophes has no letters left; it never
        // matches anything.
        if (slide.Length == 0 || heard.Length == 0)
        {
            return false;
        }

        if (string.Equals(slide, heard, StringComparison.Ordinal))
        {
            return true;
        }

        // One inserted letter is forgiven only when either word carries an
        // apostrophe.
        if (slideWord.IndexOf('\'') < 0 && heardWord.IndexOf('\'') < 0)
        {
            return false;
        }

        // "singin'" and "singing" become "singin" and "singing", one letter apart, so they match.
        return OneLetterApart(slide, heard);
    }

    /// <summary>
    /// The word without its apostrophes.
    /// </summary>
    private static string Bare(string word) =>
        word.IndexOf('\'') < 0 ? word : word.Replace("'", string.Empty, StringComparison.Ordinal);

    /// <summary>
    /// True when one word is the other with exactly one letter inserted.
    /// </summary>
    private static bool OneLetterApart(string left, string right)
    {
        // Only lengths that differ by exactly one can pass; equal lengths return false.
        if (left.Length + 1 == right.Length)
        {
            return OneLetterInserted(left, right);
        }

        return right.Length + 1 == left.Length && OneLetterInserted(right, left);
    }

    /// <summary>Whether a single letter turns the shorter word into the longer.</summary>
    private static bool OneLetterInserted(string shorter, string longer)
    {
        // Walks both words together and may pass over one letter of the longer word. It succeeds
        // when the shorter word is used up and exactly one extra letter was passed, in the middle
        // or at the end: "singin" and "singing" match through six letters and leave one trailing
        // letter.
        var spent = 0;
        var s = 0;
        var l = 0;
        while (s < shorter.Length && l < longer.Length)
        {
            if (shorter[s] == longer[l])
            {
                s++;
                l++;
                continue;
            }

            if (spent == 1)
            {
                return false;
            }

            spent++;
            l++;
        }

        return s == shorter.Length && spent + (longer.Length - l) == 1;
    }

    /// <summary>
    /// The unelided form of a listed elided word, or null.
    /// </summary>
    private static string[]? ExpandElision(string word) => word switch
    {
        "'tis" => ["it", "is"],
        "'twas" => ["it", "was"],
        "'twill" => ["it", "will"],
        "'twould" => ["it", "would"],
        "'gainst" => ["against"],
        "'neath" => ["beneath"],
        "'round" => ["around"],
        _ => null,
    };

    private static void Add(List<string> words, System.Text.StringBuilder word)
    {
        // Consecutive separators leave the builder empty, and nothing is added for them.
        if (word.Length == 0)
        {
            return;
        }

        var written = word.ToString();
        // Clearing the builder lets the next word start fresh.
        word.Clear();

        var elided = ExpandElision(written);
        if (elided is null)
        {
            words.Add(written);
            return;
        }

        words.AddRange(elided);
    }
}

/// <summary>
/// The planned follow result for one chunk of speech.
/// </summary>
public readonly struct FollowChunkPlan
{
    /// <summary>
    /// Slide, Line, Certain, Advance, Complete, State and LineSpent share their names with the
    /// LyricReading members set above, and Heard, Latest and ExpectLine share theirs with
    /// parameters of Read and LatestContinues. As a readonly struct with init-only properties it is
    /// filled only in an initializer, and a default value leaves State, Heard and Latest null.
    /// </summary>
    public int Slide { get; init; }
    public int Line { get; init; }
    public bool Certain { get; init; }
    public bool Advance { get; init; }
    public bool Complete { get; init; }
    public string State { get; init; }
    public string Heard { get; init; }
    public string Latest { get; init; }
    public int ExpectLine { get; init; }
    public bool LineSpent { get; init; }
    public int LastLineMilliseconds { get; init; }
}
