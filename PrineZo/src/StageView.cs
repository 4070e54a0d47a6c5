/*
 * Turns presenter cues, the service order and the projector's slide source into a
 * StageViewSnapshot by value. Build reads words, section and chords only when the current cue
 * shows a slide whose slides are ready. It reads the next slide's words only when that slide
 * belongs to the same item. It formats the clock as short time and gives a countdown only before
 * the service start. PlanStart finds that start from the planned item times, and Countdown formats
 * the time left.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>Builds the stage snapshot from the order, the current and next cues and the projector's slides.</summary>
public static class StageView
{
    public static StageViewSnapshot Build(
        IReadOnlyList<PresenterLine> lines,
        PresenterCue? current,
        PresenterCue? next,
        IStageSlideSource? slides,
        DateTime? serviceStart,
        DateTime now,
        string operatorMessage,
        CultureInfo culture)
    {
        culture ??= CultureInfo.CurrentCulture;
        lines ??= Array.Empty<PresenterLine>();
        // A negative ItemIndex means nothing from the order is on the projector.
        bool shows = current is not null && current.ItemIndex >= 0;
        // When a slide source exists, its readiness decides; otherwise the cue's own flag does.
        bool ready = shows && (slides?.SlidesReady ?? current!.SlidesReady);
        // The slide source's count is used only when it is present and ready; otherwise the cue's
        // count is used.
        int count = shows ? (ready && slides is not null ? slides.SlideCount : current!.SlideCount) : 0;
        int index = shows ? current!.SlideIndex : 0;

        bool hasNext = next is not null && next.ItemIndex >= 0;
        // Both cues must be on the same item index; this decides whether the next slide's words
        // and count can come from the current slides.
        bool sameItem = hasNext && shows && next!.ItemIndex == current!.ItemIndex;

        // Equality counts as started, so at the exact start time no countdown is shown.
        bool started = serviceStart.HasValue && now >= serviceStart.Value;
        return new StageViewSnapshot
        {
            ShowsSlide = shows,
            CurrentTitle = current?.Title ?? string.Empty,
            CurrentKind = current?.Kind ?? string.Empty,
            CurrentSlideIndex = index,
            CurrentSlideCount = count,
            CurrentSlidesReady = ready,
            CurrentLyrics = shows && ready ? WordsAt(slides, index) : string.Empty,
            CurrentSection = shows && ready ? Text(slides?.SectionAt(index)) : string.Empty,
            CurrentStageChords = shows && ready ? Text(slides?.StageChordsAt(index)) : string.Empty,
            HasNextSlide = hasNext,
            NextSlideSameItem = sameItem,
            NextSlideTitle = hasNext ? next!.Title : string.Empty,
            NextSlideIndex = hasNext ? next!.SlideIndex : 0,
            NextSlideCount = hasNext ? (sameItem ? count : next!.SlideCount) : 0,
            // Words of the next slide are only known while it is in the item on the projector.
            NextSlideWords = sameItem && ready ? WordsAt(slides, next!.SlideIndex) : string.Empty,
            NextStageChords = sameItem && ready ? Text(slides?.StageChordsAt(next!.SlideIndex)) : string.Empty,
            NextSongTitle = NextSong(lines, shows ? current!.ItemIndex : -1),
            ClockText = now.ToString("t", culture),
            HasServiceStart = serviceStart.HasValue,
            ServiceHasStarted = started,
            CountdownClock = serviceStart.HasValue && !started ? Countdown(serviceStart.Value - now, culture) : string.Empty,
            OperatorMessage = operatorMessage ?? string.Empty,
            ProjectorBlack = current?.Black ?? false,
            ProjectorCleared = current?.Cleared ?? false,
        };
    }

    /// <summary>The service's start: its day at the earliest planned item time, or null when no item has a time.</summary>
    public static DateTime? PlanStart(DateTime serviceDate, IEnumerable<TimeSpan?> startTimes)
    {
        TimeSpan? first = null;
        foreach (var time in startTimes ?? Enumerable.Empty<TimeSpan?>())
        {
            // Null times are ignored and the earliest remaining time wins.
            if (time.HasValue && (!first.HasValue || time.Value < first.Value)) first = time;
        }
        // For example, entries of 10:30, null and 9:15 give the service date at 9:15; the service
        // date's time of day is dropped first.
        return first.HasValue ? serviceDate.Date + first.Value : null;
    }

    /// <summary>Time left as m:ss, or h:mm:ss from an hour up; part seconds count as a whole second.</summary>
    public static string Countdown(TimeSpan left, CultureInfo culture)
    {
        // Part seconds round up and negatives clamp to zero: 59.2 s gives "1:00", -5 s gives
        // "0:00", and 3725 s gives 1 h, 2 m, 5 s, shown as "1:02:05".
        long seconds = Math.Max(0, (long)Math.Ceiling(left.TotalSeconds));
        long hours = seconds / 3600;
        long minutes = seconds % 3600 / 60;
        long rest = seconds % 60;
        return hours > 0
            ? string.Format(culture, "{0}:{1:00}:{2:00}", hours, minutes, rest)
            : string.Format(culture, "{0}:{1:00}", minutes, rest);
    }

    static string WordsAt(IStageSlideSource? slides, int index)
    {
        if (slides is null) return string.Empty;
        var words = slides.TextSlides;
        // A missing list or an out-of-range index yields empty text rather than throwing.
        if (words is null || index < 0 || index >= words.Count) return string.Empty;
        return words[index] ?? string.Empty;
    }

    static string NextSong(IReadOnlyList<PresenterLine> lines, int currentIndex)
    {
        // The search starts after the current item, or at the first line when nothing shows
        // (currentIndex is -1).
        for (int i = Math.Max(0, currentIndex + 1); i < lines.Count; i++)
        {
            var line = lines[i];
            // Header lines are skipped, and "song" is matched case-insensitively on either the
            // line's Kind or its model's Kind.
            if (line is null || line.Header) continue;
            if (string.Equals(line.Kind, "song", StringComparison.OrdinalIgnoreCase)
                || string.Equals(line.Model?.Kind, "song", StringComparison.OrdinalIgnoreCase))
            {
                return line.Title ?? string.Empty;
            }
        }
        return string.Empty;
    }

    static string Text(string? value) => value ?? string.Empty;
}
