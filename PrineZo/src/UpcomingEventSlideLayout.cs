namespace PrineZo;

/// <summary>
/// The shared layout of an upcoming-event slide (a see-through band across the top holding the
/// title and the details) and of the church contact slide, in the slide's own units, so the
/// PowerPoint slide, the slide art and the thumbnails all place text the same way.
/// </summary>
public static class UpcomingEventSlideLayout
{
    /// <summary>The band behind the caption.</summary>
    public static readonly Color BandColor = Color.FromArgb(15, 23, 42);
    /// <summary>The caption ink.</summary>
    public static readonly Color CaptionColor = Color.White;

    // Contact slide, in 1920 by 1080 units.
    public const float ContactHeaderHeight = 160f;
    public const float ContactHairlineHeight = 8f;
    public const float ContactFontSize = 64f;
    public const float ContactFrameLeft = 240f;
    public const float ContactFrameTop = 220f;
    public const float ContactFrameWidth = 1440f;
    public const float ContactFrameHeight = 800f;
    public const float ContactFrameBorder = 6f;

    /// <summary>A rectangle in slide units.</summary>
    public readonly struct Box
    {
        public Box(float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public float Left { get; }
        public float Top { get; }
        public float Width { get; }
        public float Height { get; }
        public float Bottom => Top + Height;
    }

    /// <summary>Where the band, title and details go, and their font sizes in slide units.</summary>
    public sealed class Placement
    {
        public Box Band { get; init; }
        public Box Title { get; init; }
        public Box Detail { get; init; }
        public float TitleFont { get; init; }
        public float DetailFont { get; init; }
    }

    /// <summary>True for a 16:9 slide (within one percent).</summary>
    public static bool IsWidescreen(float width, float height)
    {
        if (width <= 0 || height <= 0) return false;
        return Math.Abs(width / height - 16f / 9f) < 0.01f * (16f / 9f);
    }

    /// <summary>
    /// Lays the caption out at the top of a <paramref name="width"/> by <paramref name="height"/>
    /// slide. The title keeps to two lines, getting smaller when it is long; the details take one
    /// line each of their own lines.
    /// </summary>
    public static Placement Place(float width, float height, string? title, string? detail)
    {
        float w = Math.Max(1f, width);
        float h = Math.Max(1f, height);
        float margin = w * 0.04f;
        float textWidth = Math.Max(1f, w - margin * 2);

        float titleFont = h * 0.075f;
        float minTitle = h * 0.05f;
        int titleLines = Lines(title, textWidth, titleFont);
        while (titleLines > 2 && titleFont > minTitle)
        {
            titleFont = Math.Max(minTitle, titleFont - h * 0.005f);
            titleLines = Lines(title, textWidth, titleFont);
        }
        titleLines = Math.Min(2, Math.Max(1, titleLines));

        float detailFont = h * 0.045f;
        int detailLines = string.IsNullOrWhiteSpace(detail) ? 0 : Math.Min(4, Lines(detail, textWidth, detailFont));

        float top = h * 0.04f;
        var titleBox = new Box(margin, top, textWidth, titleLines * titleFont * 1.3f);
        var detailBox = new Box(margin, titleBox.Bottom + h * 0.01f, textWidth, detailLines * detailFont * 1.3f);
        float bandBottom = (detailLines > 0 ? detailBox.Bottom : titleBox.Bottom) + h * 0.03f;
        var band = new Box(0, 0, w, Math.Min(h, bandBottom));
        return new Placement
        {
            Band = band,
            Title = titleBox,
            Detail = detailBox,
            TitleFont = titleFont,
            DetailFont = detailFont,
        };
    }

    // Lines the text wraps to, taking an average glyph as 0.55 of the font size.
    private static int Lines(string? text, float width, float fontSize)
    {
        if (string.IsNullOrWhiteSpace(text)) return 1;
        int perLine = Math.Max(1, (int)(width / Math.Max(1f, fontSize * 0.55f)));
        int lines = 0;
        foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
        {
            lines += Math.Max(1, (int)Math.Ceiling(line.Trim().Length / (double)perLine));
        }
        return Math.Max(1, lines);
    }
}
