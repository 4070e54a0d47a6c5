/*
 * Splits a sequence of text lines into slide pages that fit a content box, measuring each
 * candidate text with GDI+ or, if GDI+ fails, with a character-width estimate. Paginate shrinks
 * the box with ContentBox, then greedily appends normalized lines to the current page while the
 * joined text still fits at the design size. A line too large for a page of its own at that size
 * goes alone on a page at the largest stepped size that fits, or at the floor size. Measure tries
 * TryDraw first and falls back to Estimate, and a shared static flag remembers a GDI+ failure so
 * later calls skip it. FontFor and LineCount reuse the same measuring path for a single text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Fits words/verses/prayer lists into the content-slide placeholder.
/// Point size is the designed default; each page may shrink down to 18pt.
/// </summary>
public static class ListSlideFit
{
    /// <summary>
    /// Default size in points, also used in place of any non-positive fontSize passed to the public
    /// methods.
    /// </summary>
    public const float DesignFontSize = 40f;
    /// <summary>
    /// Floor for Sizes; when the design size is already below it, the design size becomes the
    /// floor.
    /// </summary>
    public const float MinimumFontSize = 18f;
    /// <summary>
    /// Gap between tried sizes, so a 40pt design tries 40, 38, ... 20 and then 18, twelve sizes in
    /// all.
    /// </summary>
    public const float FontStep = 2f;
    /// <summary>
    /// Points taken off both the width and the height in ContentBox, on top of the margins.
    /// </summary>
    public const float SafetyMargin = 18f;
    /// <summary>
    /// Line height as a multiple of the font size, used by LineCount, by TryDraw's minimum height
    /// and by Estimate.
    /// </summary>
    public const float LineHeightFactor = 1.2f;
    /// <summary>
    /// Used when no font name is given, and by CreateFont for names that are blank or start with
    /// '+'.
    /// </summary>
    public const string FallbackFontName = "Calibri";

    /// <summary>
    /// 0 before any GDI+ measurement, 1 after one succeeds, -1 after a caught failure; once
    /// negative, every later Measure in the process goes straight to Estimate.
    /// </summary>
    private static int _drawing;

    // -------------------------------------------------------------
    // Public box based paginator
    // -------------------------------------------------------------

    public static MeasuredText ContentBox(float boxWidth, float boxHeight, float marginLeft, float marginRight, float marginTop, float marginBottom)
    {
        // Negative margins count as zero. Example: a 720×405 box with 36pt margins on every side
        // gives width 720-72-18 = 630 and height 405-72-18 = 315.
        float width = boxWidth - Math.Max(0f, marginLeft) - Math.Max(0f, marginRight) - SafetyMargin;
        float height = boxHeight - Math.Max(0f, marginTop) - Math.Max(0f, marginBottom) - SafetyMargin;
        // Both sides are floored at DesignFontSize, even when the caller paginates at another
        // size.
        if (height < DesignFontSize) height = DesignFontSize;
        if (width < DesignFontSize) width = DesignFontSize;
        return new MeasuredText(width, height);
    }

    public static IReadOnlyList<ListSlidePage> Paginate(
        IEnumerable<string> lines,
        float boxWidth,
        float boxHeight,
        float fontSize = DesignFontSize,
        string? fontName = null,
        float marginLeft = 0f,
        float marginRight = 0f,
        float marginTop = 0f,
        float marginBottom = 0f,
        Func<string, float, float, bool, string, MeasuredText>? measure = null)
    {
        var pages = new List<ListSlidePage>();
        // A null sequence gives no pages, and because blank lines are skipped, all-blank input
        // gives none as well.
        if (lines is null) return pages;

        float design = fontSize > 0f ? fontSize : DesignFontSize;
        var box = ContentBox(boxWidth, boxHeight, marginLeft, marginRight, marginTop, marginBottom);
        string face = string.IsNullOrWhiteSpace(fontName) ? FallbackFontName : fontName!.Trim();
        // Fits always calls the ruler with bold set to false, so a custom ruler sees only regular
        // text.
        var ruler = measure ?? Measure;

        var current = new List<string>();
        foreach (string raw in lines)
        {
            string line = Normalize(raw);
            if (line.Length == 0) continue;

            if (current.Count == 0)
            {
                // First line of a page: it either opens the page at the design size or, being too
                // large, goes on a page of its own at a smaller size.
                if (Fits(line, box, design, face, ruler))
                    current.Add(line);
                else
                    pages.Add(Alone(line, box, design, face, ruler));
                continue;
            }

            // The candidate is a copy, so current is unchanged if it fails; the whole page is
            // joined with newlines and remeasured each time.
            var trial = new List<string>(current) { line };
            if (Fits(Join(trial), box, design, face, ruler))
            {
                current.Add(line);
                continue;
            }

            // Pages holding several lines always keep the design size; only a line placed alone is
            // ever shrunk.
            pages.Add(Page(current, design));
            current = new List<string>();

            // The rejected line starts the next page, or, if it cannot fit even alone, gets its
            // own page and current stays empty.
            if (Fits(line, box, design, face, ruler))
                current.Add(line);
            else
                pages.Add(Alone(line, box, design, face, ruler));
        }

        if (current.Count > 0)
            pages.Add(Page(current, design));

        return pages;
    }

    // -------------------------------------------------------------
    // Font size helpers
    // -------------------------------------------------------------

    public static float FontFor(
        string? text,
        float boxWidth,
        float boxHeight,
        float fontSize,
        string? fontName,
        float marginLeft,
        float marginRight,
        float marginTop,
        float marginBottom)
    {
        // The whole text is paginated as one entry, so internal newlines stay inside a single page
        // and it shrinks as one block.
        float design = fontSize > 0f ? fontSize : DesignFontSize;
        var pages = Paginate(
            new[] { text ?? string.Empty },
            boxWidth,
            boxHeight,
            design,
            fontName,
            marginLeft,
            marginRight,
            marginTop,
            marginBottom);
        // Blank or null text produces no pages, so the design size comes back unchanged.
        return pages.Count == 0 ? design : pages[0].FontSize;
    }

    /// <summary>Measured height through the same GDI+ path as the paginator.</summary>
    public static float MeasuredHeight(string? text, float width, float fontSize, bool bold, string? fontName)
        => Measure(text, width, fontSize, bold, fontName is null ? FallbackFontName : fontName).Height;

    /// <summary>Lines the text would occupy at the given width and size.</summary>
    public static int LineCount(string? text, float width, float fontSize, bool bold, string? fontName)
    {
        float design = fontSize > 0f ? fontSize : DesignFontSize;
        float height = MeasuredHeight(text, width, design, bold, fontName);
        float line = Math.Max(1f, design * LineHeightFactor);
        // Example: a 96pt height at 40pt with 48pt lines gives 96/48 - 0.01 = 1.99, rounded up to
        // 2; the small subtraction keeps a height a hair above a whole number of lines from
        // counting an extra line. The result is at least 1.
        return Math.Max(1, (int)Math.Ceiling(height / line - 0.01f));
    }

    public static MeasuredText Measure(string? text, float width, float fontSize, bool bold, string? fontName)
    {
        float design = fontSize > 0f ? fontSize : DesignFontSize;
        // The layout width is floored at 1 so GDI+ and Estimate never get a zero or negative
        // width.
        float maxWidth = Math.Max(1f, width);
        if (TryDraw(text, maxWidth, design, bold, fontName, out var measured))
            return measured;
        return Estimate(text, maxWidth, design, bold);
    }

    // -------------------------------------------------------------
    // Internals
    // -------------------------------------------------------------

    private static ListSlidePage Alone(string line,
        MeasuredText box,
        float design,
        string face,
        Func<string, float, float, bool, string, MeasuredText> ruler)
    {
        // Sizes are tried from largest to smallest and the loop stops at the first that fits; if
        // none fits, chosen is left at the floor, the last size yielded, and the line is kept
        // there anyway.
        float chosen = design;
        foreach (float size in Sizes(design))
        {
            chosen = size;
            if (Fits(line, box, size, face, ruler)) break;
        }
        return Page(new[] { line }, chosen);
    }

    private static bool Fits(string text, MeasuredText box, float fontSize, string face, Func<string, float, float, bool, string, MeasuredText> ruler)
    {
        var measured = ruler(text, box.Width, fontSize, false, face);
        // Width may run over by 0.6 of the font size, at least 4pt (24pt at 40pt), while height
        // may run over by only half a point.
        float overflow = Math.Max(4f, fontSize * 0.6f);
        return measured.Height <= box.Height + 0.5f
            && measured.Width <= box.Width + overflow;
    }

    private static IEnumerable<float> Sizes(float design)
    {
        float floor = MinimumFontSize;
        if (design < floor) floor = design;

        // When design equals the floor the loop body never runs, so only the floor is yielded
        // once; for a 41pt design the sizes are 41, 39, ... 19 and then 18.
        for (float size = design; size > floor + 0.01f; size -= FontStep)
            yield return size;

        yield return floor;
    }

    /// <summary>
    /// Copies the lines into a new array, so later changes to the source list do not reach the
    /// page.
    /// </summary>
    private static ListSlidePage Page(IReadOnlyList<string> lines, float fontSize)
        => new()
        {
            Lines = lines.ToArray(),
            FontSize = fontSize,
        };

    private static string Join(IReadOnlyList<string> lines)
        => string.Join("\n", lines);

    private static string Normalize(string? text)
    {
        // CRLF and a lone CR both become LF before trimming, so blank lines inside the text
        // survive while blank edges are removed.
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;
        return text.Replace("\r\n", "\n", StringComparison.Ordinal)
                   .Replace('\r', '\n')
                   .Trim();
    }

    private static bool TryDraw(string? text, float width, float fontSize, bool bold, string? fontName, out MeasuredText measured)
    {
        measured = default;
        if (_drawing < 0) return false;

        // Empty text is measured as a single space so the result still has a line height.
        string textToMeasure = string.IsNullOrEmpty(text) ? " " : text;
        try
        {
            // The 1×1 bitmap exists only to supply a Graphics object; measuring in points keeps
            // results in the same unit as the font sizes.
            using var bitmap = new System.Drawing.Bitmap(1, 1);
            using var graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            using var font = CreateFont(fontName, fontSize, bold);
            // GenericTypographic drops the default padding and MeasureTrailingSpaces counts
            // trailing spaces in the width.
            using var format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic)
            {
                Trimming = System.Drawing.StringTrimming.Word,
                FormatFlags = System.Drawing.StringFormatFlags.MeasureTrailingSpaces,
            };

            // The very tall layout height leaves only the width to force wrapping.
            var size = graphics.MeasureString(textToMeasure, font, new System.Drawing.SizeF(width, 100000f), format);

            float height = size.Height;
            float minimum = fontSize * 0.8f;
            // A height under 0.8 of the size is raised to one full line, e.g. under 32 at 40pt
            // becomes 48.
            if (height < minimum)
                height = fontSize * LineHeightFactor;

            measured = new MeasuredText(Math.Max(0f, size.Width), height);
            _drawing = 1;
            return true;
        }
        catch (Exception ex) when (
            ex is PlatformNotSupportedException
            || ex is ArgumentException
            || ex is InvalidOperationException
            || ex is TypeInitializationException
            || ex is DllNotFoundException
            || ex is EntryPointNotFoundException
            || ex is System.Runtime.InteropServices.ExternalException)
        {
            // Only the listed exception types are caught; any of them switches GDI+ off for every
            // later call, while other exceptions propagate to the caller.
            _drawing = -1;
            return false;
        }
    }

    private static System.Drawing.Font CreateFont(string? fontName, float fontSize, bool bold)
    {
        var style = bold
            ? System.Drawing.FontStyle.Bold
            : System.Drawing.FontStyle.Regular;

        string family = string.IsNullOrWhiteSpace(fontName) || fontName!.StartsWith('+')
            ? FallbackFontName
            : fontName!.Trim();

        try
        {
            return new System.Drawing.Font(family, fontSize, style, System.Drawing.GraphicsUnit.Point);
        }
        catch (ArgumentException)
        {
            return new System.Drawing.Font(
                System.Drawing.FontFamily.GenericSansSerif,
                fontSize,
                style,
                System.Drawing.GraphicsUnit.Point);
        }
    }

    // Last resort only when GDI+ is unavailable.
    private static MeasuredText Estimate(string? text, float width, float fontSize, bool bold)
    {
        float factor = bold ? 0.56f : 0.50f;
        float charWidth = Math.Max(1f, fontSize * factor);
        // Example: regular 40pt text gives 20pt per character, so a 630pt width holds 31
        // characters per line.
        int charsPerLine = Math.Max(1, (int)Math.Floor(width / charWidth));

        string normalized = string.IsNullOrEmpty(text)
            ? string.Empty
            : text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');

        if (normalized.Length == 0)
            return new MeasuredText(0f, fontSize * LineHeightFactor);

        int totalLines = 0;
        float widest = 0f;

        // Each newline-separated chunk wraps on its own, and runs of spaces are dropped by the
        // split.
        foreach (var chunk in normalized.Split('\n'))
        {
            int col = 0;
            bool any = false;

            foreach (var word in chunk.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int len = Math.Max(1, word.Length);
                float wordWidth = len * charWidth;
                if (wordWidth > widest) widest = wordWidth;

                if (!any)
                {
                    totalLines++;
                    col = len;
                    any = true;
                }
                else if (col + 1 + len > charsPerLine)
                {
                    totalLines++;
                    col = len;
                }
                else
                {
                    col += 1 + len;
                }
            }

            // A blank chunk still counts as one line of height.
            if (!any)
            {
                totalLines++;
            }
            else
            {
                // Only the last line of each chunk and each single word feed widest, capped to the
                // layout width.
                float colWidth = Math.Min(width, col * charWidth);
                if (colWidth > widest) widest = colWidth;
            }
        }

        totalLines = Math.Max(1, totalLines);
        // Example: 3 lines at 40pt give 3 × 40 × 1.2 = 144pt.
        float height = totalLines * fontSize * LineHeightFactor;
        return new MeasuredText(widest, height);
    }
}
