using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrineZo;

public static class WorshipSlideText
{
    /// <summary>The most lines a card carries unless the caller asks for another limit.</summary>
    public const int DefaultMaxLines = 5;

    public static bool TrySection(string line, out string label)
    {
        // A keeper's own heading is a section marker in every copy of the text, whatever
        // language the rest is in.
        if (SongLyricCards.TryStored(line, out label))
            return true;
        label = string.Empty;
        // Brackets, colons and spaces are stripped first, so "[Chorus 2]:" is matched as "Chorus
        // 2".
        string core = (line ?? string.Empty).Trim().Trim('[', ']', ':', ' ', '\t');
        if (core.Length == 0 || !Header.IsMatch(core)) return false;
        char first = char.ToUpper(core[0], System.Globalization.CultureInfo.CurrentCulture);
        // Only the first letter is raised; "verse 2" becomes the label "Verse 2".
        label = first + core[1..];
        return true;
    }

    /// <summary>
    /// Whole-line match only: an optional number may follow the name, nothing else, so a lyric that
    /// starts with "Chorus" is not taken as a heading.
    /// </summary>
    static readonly Regex Header = new(
        @"^(?<name>pre-chorus|pre chorus|post-chorus|post chorus|pre-coro|pre coro|pré-refrão|pre-refrao|pre-refrão"
        + "|verse|verso|estrofa|estrofe|chorus|coro|refrain|estribillo|refrão|refrao|bridge|puente|ponte|브리지"
        + @"|vamp|channel|instrumental|turnaround|coda|spoken|repeat|hook|misc|tag|etiqueta|태그|intro|인트로|ending|final|엔딩|후렴|절"
        + @"|interlude|interludio|간주|outro|outtro|아웃트로)(?<num>\s+\d+)?$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

    /// <summary>How many lines of this style's text fit in its text box - the planner's own measure.
    /// The box's size is used exactly as saved, and the style's own spacing factor is used too, so typing
    /// line breaks is never the mechanism: narrow the box, step the size up, or add spacing, and the
    /// same words spread over more cards. Fewer fitting lines -> more cards, automatically.</summary>
    public static int LinesThatFit(WorshipSlideLook look, bool scripture)
    {
        // A missing, zero, negative or non-finite size falls back to the automatic size for the
        // kind of text.
        double points = look != null && look.FontPoints > 0 && !double.IsNaN(look.FontPoints)
            && !double.IsInfinity(look.FontPoints)
            ? look.FontPoints : WorshipSlideLook.AutomaticPoints(scripture);
        double spacing = look != null && look.LineSpacing > 0 ? look.LineSpacing : 1.25;
        // Spacing is kept between 0.8 and 3 so a stray value cannot give one giant line or pack
        // lines together.
        spacing = Math.Clamp(spacing, 0.8, 3);
        int boxHeight = WorshipSlidePaint.DesignTextBox(scripture).Height;
        // Sizes are measured on a 1080-pixel-high design, the same frame the design text box uses.
        float pixels = WorshipSlideLook.PixelsForPoints(points, 1080f, 96f);
        // Line height: the font's pixel size times the spacing factor.
        float step = pixels * (float)spacing;
        // A step under one pixel would give a huge line count; one line is returned instead.
        if (step < 1f) return 1;
        // The extra pixel stops rounding from dropping a line that fits exactly; for example a
        // 300-pixel box with 60-pixel steps gives 301/60, so 5 lines.
        int lines = (int)Math.Floor((boxHeight + 1f) / step);
        return Math.Max(1, lines);
    }

    /// <summary>Cards stay readable - no card grows past five lines however large the font or box
    /// gets - and, to the extent the five-line limit allows, as full as they fit.</summary>
    public static int LinesFor(WorshipSlideLook look, bool scripture) =>
        Math.Max(1, Math.Min(DefaultMaxLines, LinesThatFit(look, scripture)));

    public static IReadOnlyList<WorshipSlidePage> SplitLyrics(string? text, int maxLines = DefaultMaxLines,
        int authoredMaxLines = int.MaxValue)
    {
        // A source or chord page's decorations can never become a slide.
        text = SongSelectCredits.WithoutLyricCredits(SongSelectLyrics.WithoutPageLinks(text));
        // An authored divider inside the text wins: those cards are kept, with their own line
        // limit, and section headings are not looked for.
        if (SongLyricSlides.HasInteriorSlideBreak(text))
            return SongLyricSlides.SplitAuthored(text, authoredMaxLines);
        return SplitBlocks(SongSelectLyrics.ExpandPerformanceOrder(text), maxLines, sectionAware: true);
    }

    /// <summary>The song the way the library sees it: its cards, with a keeper's hymn-number cards
    /// added by <see cref="HymnalCards"/>.</summary>
    public static IReadOnlyList<WorshipSlidePage> SplitSong(string? title, string? text,
        int maxLines = DefaultMaxLines)
    {
        // Our slides only: never more lines than a reader can take at a glance, whatever the
        // authored text had to say; a hand break (a divider mark) wins over the wrapping.
        var pages = new List<WorshipSlidePage>(SplitLyrics(text, maxLines, maxLines));
        HymnalCards.Insert(pages, title, text);
        return pages;
    }

    // The size and spacing in force: the card layout rebuilds on every change of either, so the
    // text is gone over at the one size that is showing, exactly as the live view sets it.
    public static IReadOnlyList<WorshipSlidePage> SplitSong(string? title, string? text,
        WorshipSlideLook look)
    {
        // The one split every surface uses - playlist, preview, card tab - so a line the text box
        // cannot hold becomes a card HERE, and nothing downstream ever paints past the box.
        var pages = new List<WorshipSlidePage>(SplitForDisplay(text, look, false));
        HymnalCards.Insert(pages, title, text);
        return pages;
    }

    /// <summary>How many cards one text is broken into - the text is split into cards first, then
    /// every card is fitted to the text box (<see cref="WorshipSlidePaint.FitToBox"/>) at the size
    /// in force. Everything that builds a song's cards - the card tab, the live editor, the preview,
    /// the playlist - calls this, so none of them ever holds a stale card count.</summary>
    public static IReadOnlyList<WorshipSlidePage> SplitForDisplay(string? text,
        WorshipSlideLook look, bool scripture)
    {
        // Scripture and lyrics are split differently first; FitToBox then splits any card still
        // too big for the box.
        var base_ = scripture ? SplitScripture(text) : SplitLyrics(text);
        return WorshipSlidePaint.FitToBox(base_, look, scripture);
    }

    /// <summary>Long passages are chunked too - a scripture slide is a verse, not a chapter
    /// essay.</summary>
    public static IReadOnlyList<WorshipSlidePage> SplitScripture(string? text,
        int maxLines = DefaultMaxLines)
    {
        // A line of more than twelve words is broken into lines of ten words each, so a verse
        // that runs together still reads as lines.
        var entries = new List<string>();
        foreach (string line in Lines(text))
        {
            string[] words = line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            // For example a 25-word line becomes lines of 10, 10 and 5 words.
            if (words.Length <= 12) { entries.Add(line); continue; }
            for (int i = 0; i < words.Length; i += 10)
                entries.Add(string.Join(" ", words.Skip(i).Take(10)));
        }
        return Chunk(string.Empty, entries, Math.Max(1, maxLines));
    }

    public static IReadOnlyList<WorshipSlidePage> SplitScripture(string? text,
        WorshipSlideLook look) => SplitForDisplay(text, look, true);

    static IReadOnlyList<WorshipSlidePage> SplitBlocks(string text, int maxLines, bool sectionAware)
    {
        int limit = Math.Max(1, maxLines);
        var pages = new List<WorshipSlidePage>();
        string section = string.Empty;
        bool lyricFree = false;
        var body = new List<string>();

        foreach (string line in Lines(text))
        {
            if (sectionAware && TrySection(line, out string label))
            {
                // Lines gathered before the first heading get an empty section.
                pages.AddRange(Chunk(section, body, limit, lyricFree));
                body.Clear();
                section = label;
                // A stored heading can stand with no lyrics under it and still gets a card.
                lyricFree = SongLyricCards.IsStoredHeading(line);
            }
            else body.Add(line);
        }
        pages.AddRange(Chunk(section, body, limit, lyricFree));
        return pages;
    }

    static List<WorshipSlidePage> Chunk(string section, List<string> body, int limit,
        bool lyricFree = false)
    {
        var pages = new List<WorshipSlidePage>();
        if (body.Count == 0)
            return lyricFree && section.Length > 0
                ? [new WorshipSlidePage { Section = section, Body = string.Empty, LyricFree = true }]
                : pages;
        // For example 12 lines with a limit of 5 give cards of 5, 5 and 2 lines.
        for (int i = 0; i < body.Count; i += limit)
        {
            var chunk = body.Skip(i).Take(limit).ToList();
            // A chunk made only of credit lines becomes no card.
            if (!SongSelectCredits.IsCreditsOnly(chunk))
                pages.Add(new WorshipSlidePage
                {
                    Section = section,
                    Body = string.Join('\n', chunk)
                });
        }
        return pages;
    }

    static IEnumerable<string> Lines(string? text)
    {
        // CRLF, lone CR and LF all count as line breaks. Blank lines are dropped, so a blank line
        // never starts a new card.
        string value = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        foreach (string part in value.Split('\n'))
        {
            string trimmed = part.Trim();
            if (trimmed.Length > 0) yield return trimmed;
        }
    }
}

/// <summary>What the text box can hold at the size and spacing in force: the rows a card needs,
/// the line height and the box's size. No rows always fits.</summary>
public readonly struct SlideFit
{
    public int Rows { get; init; }
    public float LineHeight { get; init; }
    public int BoxHeight { get; init; }
    public int BoxWidth { get; init; }
    public float Pixels { get; init; }

    /// <summary>
    /// The extra pixel matches the rounding in LinesThatFit, so a card that exactly fills the box
    /// still fits.
    /// </summary>
    public bool Fits => Rows <= 0 || LineHeight * Rows <= BoxHeight + 1f;
}
