/*
 * Declares the slide-source contract that the stage view reads from the projector, and the
 * snapshot that StageView.Build fills once per update. Every snapshot property is init-only, and
 * the string properties default to empty, so a painter can read them without null checks.
 */
namespace PrineZo;

/// <summary>What the projector window knows about its slides, read by the stage display.</summary>
public interface IStageSlideSource
{
    event EventHandler? SlidesChanged;

    int SlideIndex { get; }
    int SlideCount { get; }
    bool SlidesReady { get; }
    IReadOnlyList<string> TextSlides { get; }
    string CurrentSlideWords { get; }
    string CurrentSection { get; }
    /// <summary>
    /// Build reads SectionAt and StageChordsAt by slide index, and reads words from TextSlides
    /// rather than CurrentSlideWords.
    /// </summary>
    string SectionAt(int index);
    string StageChordsAt(int index);
}

/// <summary>One second of the stage display: everything it paints, built by value from the cues.</summary>
public sealed class StageViewSnapshot
{
    /// <summary>
    /// When Build sets this false, the slide index, count and all current word fields stay zero or
    /// empty.
    /// </summary>
    public bool ShowsSlide { get; init; }
    public string CurrentTitle { get; init; } = string.Empty;
    public string CurrentKind { get; init; } = string.Empty;
    public int CurrentSlideIndex { get; init; }
    public int CurrentSlideCount { get; init; }
    public bool CurrentSlidesReady { get; init; }
    public string CurrentLyrics { get; init; } = string.Empty;
    public string CurrentSection { get; init; } = string.Empty;
    public string CurrentStageChords { get; init; } = string.Empty;

    public bool HasNextSlide { get; init; }
    public bool NextSlideSameItem { get; init; }
    public string NextSlideTitle { get; init; } = string.Empty;
    public int NextSlideIndex { get; init; }
    public int NextSlideCount { get; init; }
    /// <summary>
    /// Stays empty when the next slide is in another item or the slides are not ready.
    /// </summary>
    public string NextSlideWords { get; init; } = string.Empty;
    public string NextStageChords { get; init; } = string.Empty;
    public string NextSongTitle { get; init; } = string.Empty;

    public string ClockText { get; init; } = string.Empty;
    public bool HasServiceStart { get; init; }
    public bool ServiceHasStarted { get; init; }
    /// <summary>
    /// Empty when no start is planned or the service has already started.
    /// </summary>
    public string CountdownClock { get; init; } = string.Empty;
    public string OperatorMessage { get; init; } = string.Empty;
    public bool ProjectorBlack { get; init; }
    public bool ProjectorCleared { get; init; }
}
