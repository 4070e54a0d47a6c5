namespace PrineZo;

/// <summary>The worship item viewer's footer: the action buttons in one row under the pager, and their colours.</summary>
public static class WorshipViewerChromeLayout
{
    public const int Margin = 12;
    public const int Gap = 12;
    public const int MinButtonWidth = 100;

    /// <summary>The View button's face.</summary>
    public static readonly Color ViewBlue = Color.FromArgb(29, 78, 216);
    /// <summary>The Edit button's face.</summary>
    public static readonly Color EditNavy = Color.FromArgb(15, 37, 71);

    /// <summary>A button wide enough for its caption with room for the pill's rounded ends.</summary>
    public static int ButtonWidth(Font font, string text)
    {
        int measured = TextRenderer.MeasureText(text ?? string.Empty, font ?? Control.DefaultFont).Width;
        return Math.Max(MinButtonWidth, measured + 40);
    }

    /// <summary>The buttons left to right from the margin, <paramref name="row"/> tall at <paramref name="top"/>.</summary>
    public static Rectangle[] Actions(int width, int[] widths, int row, int top)
    {
        var places = new Rectangle[widths?.Length ?? 0];
        int x = Margin;
        for (int i = 0; i < places.Length; i++)
        {
            int w = Math.Max(1, widths[i]);
            places[i] = new Rectangle(x, top, w, Math.Max(1, row));
            x += w + Gap;
        }
        return places;
    }

    /// <summary>The client width the row needs.</summary>
    public static int Needed(int[] widths)
    {
        int count = widths?.Length ?? 0;
        if (count == 0) return Margin * 2;
        return Margin * 2 + widths.Sum(w => Math.Max(1, w)) + Gap * (count - 1);
    }

    /// <summary>The footer height for a row at <paramref name="top"/>, with the bottom margin.</summary>
    public static int PanelHeight(int top, int row) => Math.Max(0, top) + Math.Max(1, row) + Margin;
}
