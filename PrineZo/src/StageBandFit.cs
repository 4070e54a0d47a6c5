/*
 * Computes the rectangles of a stage band and scales font sizes to the window. Place stacks a top
 * strip, a middle band and a bottom strip inside the bounds. It then splits the band into the
 * current and next cards, either top-to-bottom when Kind is "stack" or side by side otherwise,
 * with LiveSpan sizing the current card. Point sizes are scaled against a 1920×1080 reference by
 * the smaller axis ratio. Overflows checks measured text against a box through a measuring
 * delegate the caller supplies.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace PrineZo;

public static class StageBandFit
{
    public const float Floor = 12f;
    public const int ReferenceWidth = 1920;
    public const int ReferenceHeight = 1080;

    /// <summary>
    /// Clamp runs on the profile object itself, so a profile passed in is changed. Strips are whole
    /// 36-pixel lines. Example: bounds 0,0,1920,1080 with 1 top line and 2 bottom lines give top
    /// 16,16,1888,36, a band from 64 to 980, and a bottom strip ending at 1064. The band is at
    /// least 40 pixels tall even when that pushes it and the bottom strip past the bounds.
    /// </summary>
    public static StageBandBoxes Place(Rectangle bounds, StageLayoutProfile profile, int topLines, int bottomLines, bool showSection)
    {
        StageLayoutProfile look = profile ?? StageLayoutProfile.Classic();
        look.Clamp();

        const int margin = 16;
        const int gap = 12;
        const int lineHeight = 36;

        int topHeight = Math.Max(0, topLines) * lineHeight;
        int bottomHeight = Math.Max(0, bottomLines) * lineHeight;
        int width = Math.Max(1, bounds.Width);

        Rectangle top = new Rectangle(bounds.X + margin, bounds.Y + margin, Math.Max(1, width - margin * 2), topHeight);
        // The 12-pixel gap is added only beside a strip that has height, so a strip with zero
        // lines leaves no blank gap.
        int bandTop = top.Bottom + (topHeight > 0 ? gap : 0);
        int bandBottom = bounds.Bottom - margin - bottomHeight - (bottomHeight > 0 ? gap : 0);
        if (bandBottom < bandTop + 40)
        {
            bandBottom = bandTop + 40;
        }

        Rectangle band = new Rectangle(bounds.X + margin, bandTop, Math.Max(1, width - margin * 2), Math.Max(40, bandBottom - bandTop));
        Rectangle bottom = new Rectangle(bounds.X + margin, band.Bottom + gap, band.Width, bottomHeight);

        Rectangle current;
        Rectangle next;
        // Kind is compared ordinally and case-sensitively; any other value, including null, gives
        // the side-by-side split.
        if (string.Equals(look.Kind, "stack", StringComparison.Ordinal))
        {
            // In stack mode, CurrentWidthPercent sets the current card's share of the band height
            // instead of its width.
            int currentHeight = LiveSpan(band.Height, gap, look.CurrentWidthPercent);
            current = new Rectangle(band.X, band.Y, band.Width, currentHeight);
            next = new Rectangle(band.X, current.Bottom + gap, band.Width, Math.Max(1, band.Bottom - current.Bottom - gap));
        }
        else
        {
            int currentWidth = LiveSpan(band.Width, gap, look.CurrentWidthPercent);
            current = new Rectangle(band.X, band.Y, currentWidth, band.Height);
            next = new Rectangle(current.Right + gap, band.Y, Math.Max(1, band.Right - current.Right - gap), band.Height);
        }

        int sectionHeight = showSection ? lineHeight : 0;
        // Each text box starts below the section row and keeps at least 8 pixels of height, even
        // in a card shorter than that row.
        Rectangle currentText = new Rectangle(current.X, current.Y + sectionHeight, current.Width, Math.Max(8, current.Height - sectionHeight));
        Rectangle nextText = new Rectangle(next.X, next.Y + sectionHeight, next.Width, Math.Max(8, next.Height - sectionHeight));

        return new StageBandBoxes(top, current, next, bottom, currentText, nextText);
    }

    /// <summary>
    /// Points are clamped to 12–160 before scaling, and the result is never below 1. Example: 48 pt
    /// in a 1280×720 window scales by 0.667 to 32 pt.
    /// </summary>
    public static float DrawPoints(int points, int windowWidth, int windowHeight)
    {
        int clamped = Math.Clamp(points, 12, 160);
        return Math.Max(1f, clamped * WindowScale(windowWidth, windowHeight));
    }

    public static float DrawPixels(int points, int windowWidth, int windowHeight)
    {
        // Converts at 96 pixels per 72 points, so 32 pt becomes about 42.7 px.
        return (float)(DrawPoints(points, windowWidth, windowHeight) * 96d / 72d);
    }

    /// <summary>
    /// Splits the span minus one gap and gives the current side a share clamped to 30–80 percent,
    /// rounded half away from zero. Each side keeps at least 20 pixels. Example: span 1888, gap 12
    /// and 60 percent give usable 1876 and live 1125.6, which rounds to 1126. When usable is 40 or
    /// less, the result is simply half of it.
    /// </summary>
    public static int LiveSpan(int span, int gap, int percent)
    {
        int usable = Math.Max(1, span - Math.Max(0, gap));
        int share = Math.Clamp(percent, 30, 80);
        int live = (int)Math.Round(usable * (share / 100d), MidpointRounding.AwayFromZero);

        if (usable <= 40)
        {
            return Math.Max(1, usable / 2);
        }

        if (live < 20)
        {
            live = 20;
        }

        if (live > usable - 20)
        {
            live = usable - 20;
        }

        return live;
    }

    /// <summary>
    /// Same limits as the percent overload, but the share follows the ratio of the two clamped
    /// point sizes. Example: 60 and 40 pt over 1000 usable pixels give 600.
    /// </summary>
    public static int LiveSpan(int span, int gap, int currentPt, int nextPt)
    {
        int usable = Math.Max(1, span - Math.Max(0, gap));
        int current = Math.Clamp(currentPt, 12, 160);
        int next = Math.Clamp(nextPt, 12, 160);
        int live = (int)Math.Round(usable * ((double)current / (current + next)), MidpointRounding.AwayFromZero);

        if (usable <= 40)
        {
            return Math.Max(1, usable / 2);
        }

        if (live < 20)
        {
            live = 20;
        }

        if (live > usable - 20)
        {
            live = usable - 20;
        }

        return live;
    }

    /// <summary>
    /// Takes the smaller of the two ratios, so the tighter axis limits the scale: a 3840×1080
    /// window scales by 1, not 2. A zero or negative size gives 1.
    /// </summary>
    public static float WindowScale(int windowWidth, int windowHeight)
    {
        if (windowWidth < 1 || windowHeight < 1)
        {
            return 1f;
        }

        float across = windowWidth / (float)ReferenceWidth;
        float down = windowHeight / (float)ReferenceHeight;
        return Math.Min(across, down);
    }

    public static float Fit(string text, int width, int height, float start, StageTextMeasure measure)
    {
        return start;
    }

    /// <summary>
    /// Line breaks become spaces, the text is cut to 80 characters, and the point size is written
    /// with invariant digits.
    /// </summary>
    public static string OverflowMessage(string which, string text, int points)
    {
        string shown = (text ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
        if (shown.Length > 80)
        {
            shown = shown.Substring(0, 80);
        }

        return "Stage band " + which + " card does not fit at "
            + points.ToString(CultureInfo.InvariantCulture)
            + " pt and was left at that size: " + shown;
    }

    /// <summary>
    /// A box under 1 pixel high or 8 pixels wide always counts as overflowing. The text is measured
    /// with wrapping at the box width (at least 8), and a result up to one pixel over on either
    /// axis still fits.
    /// </summary>
    public static bool Overflows(string text, int width, int height, float size, StageTextMeasure measure)
    {
        if (height < 1 || width < 8)
        {
            return true;
        }

        Size measured = measure(text ?? string.Empty, size, Math.Max(8, width));
        return measured.Height > height + 1 || measured.Width > width + 1;
    }

    /// <summary>
    /// The start size is 28 percent of the height, held between 28 and 160; a 300-pixel box starts
    /// at 84.
    /// </summary>
    public static float CurrentStart(int height)
    {
        return Math.Clamp(height * 0.28f, 28f, 160f);
    }
}
