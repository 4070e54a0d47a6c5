using System;

namespace PrineZo.UI;

/// <summary>
/// Decides how tall an owner-drawn list row must be for its text to fit inside
/// the row at the screen's current DPI.
/// </summary>
public static class OwnerDrawRow
{
    /// <summary>
    /// The row height, in pixels, for one or more lines of text in a font of the
    /// given point size at the given DPI: the glyph height per line plus a
    /// DPI-scaled padding of at least 16 pixels, and never less than the minimum.
    /// </summary>
    public static int Height(float fontPoints, int dpi, int lines, int minimum)
    {
        // A DPI under 72 is taken as 96, and the font is held at no less than 8 points.
        if (dpi < 72) dpi = 96;
        if (fontPoints < 8f) fontPoints = 8f;
        if (lines < 1) lines = 1;
        // At 96 DPI a 9-point font gives 12 pixels per line; two lines plus a 16-pixel pad make
        // 40, unless the minimum is higher.
        var glyph = (int)Math.Ceiling(fontPoints * dpi / 72f);
        var pad = Math.Max(16, (int)Math.Ceiling(12f * dpi / 96f));
        var controlHeight = glyph * lines + pad;
        return controlHeight < minimum ? minimum : controlHeight;
    }
}
