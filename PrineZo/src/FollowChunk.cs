namespace PrineZo;

// The follow decision for one heard chunk, alone in one place. A caller
// passes what it heard and the speech service's plain text answer (or its
// error) and reads back whether to advance and where the shown line is
// after it. A failed answer leaves every line where it stood but still
// remembers what was heard for the next pass.
public static class FollowChunk
{
    public const string Error = "error";

    // expectLine is the line the caller believes is shown, or -1 when none is
    // known yet. lastLineMilliseconds is how long the speaker had spent on the
    // slide's last line before this chunk.
    public static FollowChunkPlan Apply(bool ok, string text, string? error, IReadOnlyList<string> slides, IReadOnlyList<bool> skip, int slide,
        string heard, int expectLine = -1, int lastLineMilliseconds = 0, bool lineSpent = false)
    {
        // A null heard is treated as nothing heard yet, so Heard in every plan is never null.
        string prior = heard ?? string.Empty;
        if (!ok)
        {
            // A failed answer returns before the chunk is trimmed, so its text never reaches
            // Heard.
            return Failed(slide, prior, expectLine, lineSpent);
        }

        string latest = (text ?? string.Empty).Trim();
        // An empty answer is silence, not a failure: nothing moves and Heard is kept as it was.
        if (latest.Length == 0)
        {
            return new FollowChunkPlan
            {
                Slide = Math.Max(0, slide),
                Line = -1,
                Certain = false,
                Advance = false,
                State = "listening",
                Heard = prior,
                Latest = string.Empty,
                ExpectLine = expectLine,
                LineSpent = lineSpent,
                LastLineMilliseconds = lastLineMilliseconds
            };
        }

        // Add the chunk that just arrived to the time spent on the slide's
        // last line.
        bool onFoot = LyricFollow.OnLastLine(slides, skip, slide, expectLine);
        int footMilliseconds = lastLineMilliseconds;
        if (onFoot && LyricFollow.Words(latest).Count > 0)
        {
            // Each chunk that carries at least one word adds one second to the time on the last
            // line; a silent chunk adds nothing.
            footMilliseconds += 1000;
        }
        int footNeed = FollowMatchBar.FallbackMilliseconds(LyricFollow.LastLineWords(slides, skip, slide));

        // A chunk can leave Latest unrelated to Heard. Do not advance from
        // that isolated fragment.
        if (!LyricFollow.LatestContinues(slides, skip, slide, latest, prior))
        {
            // Left on the last line long enough, stop waiting.
            if (onFoot && footMilliseconds >= footNeed)
            {
                // FinishSlide's reading replaces this chunk's; Heard stays the prior text because
                // the unrelated fragment is never joined to it.
                return FromReading(LyricFollow.FinishSlide(slides, skip, slide), prior, latest, -1, 0, false);
            }
            return new FollowChunkPlan
            {
                Slide = Math.Max(0, slide),
                Line = -1,
                Certain = false,
                Advance = false,
                State = "unsure",
                Heard = prior,
                Latest = latest,
                ExpectLine = expectLine,
                LineSpent = lineSpent,
                LastLineMilliseconds = onFoot ? footMilliseconds : 0
            };
        }

        // Without an expected line the joined chunks are read; with one, the
        // latest chunk alone.
        string joined = prior.Length == 0 ? latest : prior + " " + latest;
        if (joined.Length > 900)
        {
            // Only the newest 900 characters are kept, so Heard cannot grow without bound over a
            // long slide; a 1000 character join keeps its last 900.
            joined = joined[^900..];
        }
        string chunk = expectLine >= 0 ? latest : joined;

        // Pass on whether the current line was already spent.
        LyricReading read = LyricFollow.Read(slides, skip, slide, chunk, expectLine, lineSpent);

        // Left on the slide's last line with nothing heard saying it moved on,
        // stop waiting once the line's own share of time has passed and move
        // to the next slide.
        if (!read.Advance && !read.Complete && onFoot && footMilliseconds >= footNeed)
        {
            read = LyricFollow.FinishSlide(slides, skip, slide);
        }

        // After an advance or completion no line is expected on the next pass; otherwise a reading
        // that found no line keeps the caller's expected line.
        int line = (read.Advance || read.Complete) ? -1 : (read.Line >= 0 ? read.Line : expectLine);
        // The last-line time is carried only while the expected line is still the slide's last, so
        // it starts from zero on a new slide or an earlier line.
        int carried = (read.Advance || read.Complete) ? 0 :
            LyricFollow.OnLastLine(slides, skip, slide, line) ? footMilliseconds : 0;

        // The spent line is carried forward only when the reading neither
        // advanced nor completed.
        bool carry = !read.Advance && !read.Complete && read.LineSpent;
        // Heard becomes the joined text, so the next chunk is checked against everything heard so
        // far.
        return FromReading(read, joined, latest, line, carried, carry);
    }

    private static FollowChunkPlan FromReading(LyricReading read, string heard, string latest, int expectLine, int lastLineMilliseconds, bool lineSpent)
    {
        return new FollowChunkPlan
        {
            Slide = read.Slide,
            Line = read.Advance ? -1 : read.Line,
            Certain = !read.Advance && read.Certain,
            Advance = read.Advance,
            Complete = read.Complete && !read.Advance,
            State = read.State,
            Heard = heard,
            Latest = latest,
            ExpectLine = expectLine,
            LineSpent = lineSpent,
            LastLineMilliseconds = lastLineMilliseconds
        };
    }

    // A failed answer keeps the line and the prior chunk exactly as they are;
    // the caller does not render and simply waits for the next chunk.
    private static FollowChunkPlan Failed(int slide, string prior, int expectLine, bool lineSpent)
    {
        return new FollowChunkPlan
        {
            Slide = Math.Max(0, slide),
            Line = -1,
            Certain = false,
            Advance = false,
            State = Error,
            Heard = prior,
            Latest = string.Empty,
            ExpectLine = expectLine,
            LineSpent = lineSpent
        };
    }
}
