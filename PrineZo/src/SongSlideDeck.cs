namespace PrineZo;

/// <summary>
/// Turns a song into the slides it shows: one per page of lyrics, with lyric-free pages as
/// background-only picture slides.
/// </summary>
public static class SongSlideDeck
{
    /// <summary>The song's slides with their text and background picture resolved.</summary>
    public static IReadOnlyList<OneOffSlide> Slides(string? title, string? lyrics, WorshipSlideLook? look)
    {
        var pages = WorshipSlideText.SplitSong(title, lyrics, look);
        var background = string.Empty;
        // One background picture is shared by every lyric-free page; when the look has none, the
        // slide gets no placement.
        if (WorshipSlideBackground.IsPicture(look, out var picture)) background = picture;
        var slides = new List<OneOffSlide>(pages.Count);
        foreach (var page in pages)
        {
            if (page.LyricFree)
            {
                // A lyric-free page becomes a picture slide without words.
                slides.Add(new OneOffSlide
                {
                    Title = string.Empty,
                    Body = string.Empty,
                    ImageLocation = background,
                    Placement = background.Length > 0 ? "background" : string.Empty,
                    BackgroundOnly = true,
                });
                continue;
            }
            // Lyric slides carry no title of their own; the title only reaches SplitSong.
            slides.Add(new OneOffSlide { Title = string.Empty, Body = page.Body ?? string.Empty });
        }
        return slides;
    }

    /// <summary>What the slides say, for a reader who has to read them out loud.</summary>
    public static string AudienceText(string? title, string? lyrics)
    {
        var spoken = new List<string>();
        // No look is given, so the split ignores any song styling and yields only the words.
        foreach (var slide in Slides(title, lyrics, look: null))
        {
            if (slide.BackgroundOnly) continue;
            // '§' is removed before reading out, so it is not read aloud; slides left empty are
            // skipped.
            var body = (slide.Body ?? string.Empty).Replace("§", string.Empty, StringComparison.Ordinal).Trim();
            if (body.Length > 0) spoken.Add(body);
        }
        // Slides are separated by a blank line.
        return string.Join("\n\n", spoken);
    }
}
