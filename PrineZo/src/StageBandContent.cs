/*
 * Builds the strings one stage band draws from a view snapshot, a layout profile and text the
 * caller supplies. From puts an empty snapshot or the Classic profile in place of null arguments
 * and styles both section names once. It then fills each field and turns any field that the
 * profile hides, or that a paint flag switches off, into an empty string rather than null. Body
 * and Shown decide which lyric text appears under a section heading, removing a leading line that
 * only repeats the section name. Clock, both bodies, both chord fields and Countdown have setters,
 * so they can be reassigned after construction; the other properties are init-only.
 */
using System;
using System.Globalization;

namespace PrineZo;

public sealed class StageBandContent
{
    /// <summary>
    /// Null text arguments become empty strings, so every property ends up non-null. paintCurrent
    /// and paintNext blank only the body and chords of their card; the section heading of that card
    /// is controlled by look.ShowSection alone.
    /// </summary>
    public static StageBandContent From(
        StageViewSnapshot snapshot,
        StageLayoutProfile profile,
        string nextBody,
        string nextSection,
        string pedalHint,
        string advancedBy,
        string countdown,
        string nextSong,
        string songBackground,
        bool paintCurrent = true,
        bool paintNext = true)
    {
        StageViewSnapshot view = snapshot ?? new StageViewSnapshot();
        StageLayoutProfile look = profile ?? StageLayoutProfile.Classic();

        // Both cards use the same styling: the name is trimmed and, when SectionCapitals is set,
        // upper-cased. The raw names are still passed to Shown below, because Body has to match
        // the unstyled text inside the lyrics.
        string currentSection = Section(view.CurrentSection, look.SectionCapitals);
        string styledNextSection = Section(nextSection, look.SectionCapitals);

        string slideCount = string.Empty;
        // The count needs the profile switch, a slide on screen, a ready slide list and at least
        // one slide. The index is zero-based, so index 2 of 5 slides reads "3 / 5", with digits in
        // the current culture.
        if (look.ShowSlideCount && view.ShowsSlide && view.CurrentSlidesReady && view.CurrentSlideCount > 0)
        {
            slideCount = string.Concat(
                (view.CurrentSlideIndex + 1).ToString(CultureInfo.CurrentCulture),
                " / ",
                view.CurrentSlideCount.ToString(CultureInfo.CurrentCulture));
        }

        return new StageBandContent
        {
            Title = view.CurrentTitle ?? string.Empty,
            SlideCount = slideCount,
            Clock = look.ShowClock ? view.ClockText ?? string.Empty : string.Empty,
            CurrentSection = look.ShowSection ? currentSection : string.Empty,
            CurrentBody = Shown(view.CurrentLyrics, view.CurrentSection, currentSection, paintCurrent),
            CurrentChords = paintCurrent ? view.CurrentStageChords ?? string.Empty : string.Empty,
            NextSection = look.ShowSection ? styledNextSection : string.Empty,
            NextBody = Shown(nextBody, nextSection, styledNextSection, paintNext),
            NextChords = paintNext ? view.NextStageChords ?? string.Empty : string.Empty,
            PedalHint = pedalHint ?? string.Empty,
            NextSong = look.ShowNextSong ? nextSong ?? string.Empty : string.Empty,
            Countdown = look.ShowCountdown ? countdown ?? string.Empty : string.Empty,
            AdvancedBy = look.ShowAdvancedBy ? advancedBy ?? string.Empty : string.Empty,
            OperatorMessage = look.ShowOperatorMessage ? view.OperatorMessage ?? string.Empty : string.Empty,
            SongBackground = look.ShowSongBackground ? songBackground ?? string.Empty : string.Empty,
            CoverNote = ProjectorNote(view),
        };
    }

    /// <summary>
    /// When both flags are set, the black note wins over the cleared note. With neither flag set,
    /// there is no note.
    /// </summary>
    private static string ProjectorNote(StageViewSnapshot view)
    {
        if (view.ProjectorBlack)
        {
            return Strings.Get("Stage_ProjectorBlackNote");
        }

        if (view.ProjectorCleared)
        {
            return Strings.Get("Stage_ProjectorClearNote");
        }

        return string.Empty;
    }

    /// <summary>
    /// Turns CRLF and lone CR into LF, then drops the section name when it forms the whole first
    /// line. Matching is ordinal and case-sensitive, so the caller must pass the raw section name.
    /// Example: lyrics "Chorus\r\nSing" with section " Chorus " give "Sing". "Chorus line" is
    /// returned whole, because the name must be followed by a line break.
    /// </summary>
    public static string Body(string lyrics, string section)
    {
        string text = (lyrics ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        string name = (section ?? string.Empty).Trim();

        if (name.Length == 0)
        {
            return text;
        }

        if (text.StartsWith(name + "\n", StringComparison.Ordinal))
        {
            return text.Substring(name.Length + 1);
        }

        // Covers lyrics that hold only the name, with surrounding spaces or trailing line breaks;
        // nothing is left to show in that case.
        if (string.Equals(text.Trim(), name, StringComparison.Ordinal))
        {
            return string.Empty;
        }

        return text;
    }

    /// <summary>
    /// When paint is off, the result is empty. When stripping the name leaves nothing, a styled
    /// heading exists, and the lyrics were blank or only the name, the styled heading is returned
    /// as the body. Otherwise the result is the stripped text.
    /// </summary>
    private static string Shown(string lyrics, string section, string styledSection, bool paint)
    {
        if (!paint)
        {
            return string.Empty;
        }

        string body = Body(lyrics, section);
        if (body.Length > 0 || styledSection.Length == 0)
        {
            return body;
        }

        string trimmedLyrics = (lyrics ?? string.Empty).Trim();
        string trimmedSection = (section ?? string.Empty).Trim();
        if (trimmedLyrics.Length == 0 || string.Equals(trimmedLyrics, trimmedSection, StringComparison.Ordinal))
        {
            return styledSection;
        }

        return body;
    }

    /// <summary>
    /// Upper-casing uses the current culture's casing rules, so the same name can come out
    /// differently under different cultures.
    /// </summary>
    private static string Section(string section, bool capitals)
    {
        string name = (section ?? string.Empty).Trim();
        if (name.Length == 0 || !capitals)
        {
            return name;
        }

        return CultureInfo.CurrentCulture.TextInfo.ToUpper(name);
    }

    public string Title { get; init; } = string.Empty;

    public string SlideCount { get; init; } = string.Empty;

    public string Clock { get; set; } = string.Empty;

    public string CurrentSection { get; init; } = string.Empty;

    public string CurrentBody { get; set; } = string.Empty;

    public string CurrentChords { get; set; } = string.Empty;

    public string NextSection { get; init; } = string.Empty;

    public string NextBody { get; set; } = string.Empty;

    public string NextChords { get; set; } = string.Empty;

    public string PedalHint { get; init; } = string.Empty;

    public string NextSong { get; init; } = string.Empty;

    public string Countdown { get; set; } = string.Empty;

    public string AdvancedBy { get; init; } = string.Empty;

    public string OperatorMessage { get; init; } = string.Empty;

    public string SongBackground { get; init; } = string.Empty;

    /// <summary>
    /// Empty unless the projector is blacked out or cleared; the text comes from Strings.Get by
    /// key.
    /// </summary>
    public string CoverNote { get; init; } = string.Empty;
}
