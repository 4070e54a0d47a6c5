namespace PrineZo;

/// <summary>When the Presenter hands the floor to the next stretch.</summary>
public static class PresenterAdvance
{
    /// <summary>True when advancing at zero is on and at most one second is left.</summary>
    public static bool LeaveBeforeZero(int secondsLeft, bool advanceWhenZero)
    {
        // Leaving with one second left hands over before the display reaches zero.
        return advanceWhenZero && secondsLeft <= 1;
    }

    /// <summary>True when the clock should begin with these seconds rather than waiting for the transition to land.</summary>
    public static bool StartClockAfterEntry(int transitionMilliseconds, bool fadeRunning)
    {
        // With no transition, or no fade running, there is nothing to wait for, so the clock
        // starts at once.
        return transitionMilliseconds <= 0 || !fadeRunning;
    }
}

/// <summary>Localiser keys for the line the presenter shows while it is not running a timer.</summary>
public static class PresenterHoldStatus
{
    public const string Empty = "Presenter_StatusEmpty";
    public const string Ready = "Presenter_StatusReady";

    /// <summary>Key for the presenter's localiser.</summary>
    public static string Key(int lineCount)
    {
        // Zero or negative line counts both give the empty status.
        return lineCount > 0 ? Ready : Empty;
    }
}

/// <summary>How much of a lyric line must be heard before it counts as matched,
/// and how long a line is given when nothing else sets its time.</summary>
public static class FollowMatchBar
{
    /// <summary>A line matches when at least this fraction of it has been heard.</summary>
    public const double Fraction = 1.0 / 3.0;

    /// <summary>This many distinctive words is always enough on its own, regardless of the fraction.</summary>
    public const int DistinctiveWords = 2;

    /// <summary>The last line is held this long after its words are matched.</summary>
    public const int LastLineSeconds = 3;

    /// <param name="wordCount">Words on the slide.</param>
    /// <param name="contentWords">Words carrying meaning, or -1 when not known.</param>
    public static int WordsRequired(int wordCount, int contentWords = -1)
    {
        // A zero or negative word count still asks for one word.
        if (wordCount <= 0) return 1;

        // Example: 7 words needs ceiling of 7/3 = 3, capped to 2 below; 2 words needs 1, raised to
        // 2 when both carry meaning.
        int required = (int)System.Math.Ceiling(wordCount * Fraction);
        if (required < 1) required = 1;
        if (required > wordCount) required = wordCount;

        // A long line never asks for more than the distinctive words.
        if (wordCount >= 2 && required > DistinctiveWords) return DistinctiveWords;

        // A short line of two or three words with at least two carrying meaning asks for the distinctive words.
        if (wordCount >= 2 && wordCount <= 3 && contentWords >= 2 && required < DistinctiveWords) return DistinctiveWords;

        return required;
    }

    /// <summary>A line's time when nothing else sets it: half a second a word, rounded up to whole seconds,
    /// never under three seconds.</summary>
    public static int FallbackMilliseconds(int wordCount)
    {
        // Example: 7 words gives (7+1)/2 = 4 seconds; 4 words gives 2, raised to the three-second
        // floor.
        int seconds = System.Math.Max(3, (System.Math.Max(1, wordCount) + 1) / 2);
        return seconds * 1000;
    }
}
