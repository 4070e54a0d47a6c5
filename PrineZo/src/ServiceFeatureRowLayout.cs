using System.Drawing;

namespace PrineZo;

/// <summary>
/// Pure row-stack arithmetic for the service page's feature mount. The stack places rows
/// top-down by each row's own measured height and does no Windows Forms work: every rectangle
/// in, every rectangle out.
/// </summary>
public static class ServiceFeatureRowLayout
{
    /// <summary>The title clearance the first row starts below.</summary>
    public const int TitleClearance = 68;
    /// <summary>The band's horizontal padding.</summary>
    public const int Pad = 20;
    /// <summary>The vertical gap between rows.</summary>
    public const int RowGap = 10;
    /// <summary>The horizontal gap between a toggle and a trailing button.</summary>
    public const int BesideGap = 12;
    /// <summary>The vertical gap before a row's note.</summary>
    public const int NoteGap = 6;
    /// <summary>The gap between a row's toggle and a button stacked beneath it.</summary>
    public const int StackGap = 8;
    /// <summary>The gap before the status readback.</summary>
    public const int StatusGap = 4;
    /// <summary>The narrowest a toggle may be before a trailing button stacks beneath it.</summary>
    public const int MinToggle = 280;

    /// <summary>Scales a 96-DPI design pixel to the working monitor's DPI (never below 96).</summary>
    public static int Scale(int designPixels, int dpi)
    {
        // Below 96 DPI the design size is used unchanged. Example: 20 at 144 DPI gives 30.
        var effective = dpi < 96 ? 96 : dpi;
        // The result is at least 1, so even a zero design size yields a drawable pixel.
        return System.Math.Max(1, (int)System.Math.Round(designPixels * (effective / 96.0)));
    }

    /// <summary>
    /// Places every row of one band and returns the band height, measured from the band's own
    /// top to its bottom padding. A hidden row keeps a zero place so indices stay stable.
    /// </summary>
    public static int Stack(int width, int dpi, System.Collections.Generic.IReadOnlyList<RowSpec> rows, System.Collections.Generic.List<RowPlace> places)
    {
        places.Clear();
        var pad = Scale(Pad, dpi);
        var rowGap = Scale(RowGap, dpi);
        var beside = Scale(BesideGap, dpi);
        var noteGap = Scale(NoteGap, dpi);
        var stackGap = Scale(StackGap, dpi);
        var statusGap = Scale(StatusGap, dpi);
        var minToggle = Scale(MinToggle, dpi);
        var clearance = Scale(TitleClearance, dpi);

        var left = pad;
        // Keeps the right edge at least one pixel past the left even when the width is smaller
        // than twice the padding, so the content width stays positive.
        var right = System.Math.Max(left + 1, width - pad);
        var contentWidth = System.Math.Max(1, right - left);

        foreach (var row in rows)
        {
            if (!row.Visible)
            {
                // Empty rectangles keep each place aligned with its spec index, and the hidden row
                // adds no height or gap.
                places.Add(new RowPlace(Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty));
                continue;
            }

            var toggleHeight = System.Math.Max(1, row.ToggleHeight);
            // A button counts only when flagged and both its sizes are positive; otherwise the row
            // lays out as toggle-only.
            var trailing = row.HasButton && row.ButtonWidth > 0 && row.ButtonHeight > 0;
            // A button that cannot fit beside a toggle at least MinToggle wide stacks BENEATH
            // it instead of squeezing the toggle row.
            var besideFits = trailing && row.ButtonWidth + beside + minToggle <= contentWidth;

            Rectangle toggle;
            var button = Rectangle.Empty;
            int bottom;
            if (besideFits)
            {
                var buttonWidth = row.ButtonWidth;
                var toggleWidth = contentWidth - beside - buttonWidth;
                toggle = new Rectangle(left, clearance, toggleWidth, toggleHeight);
                // Centres a shorter button on the toggle; a taller button keeps the shared top and
                // extends the row instead.
                var buttonTop = clearance + System.Math.Max(0, (toggleHeight - row.ButtonHeight) / 2);
                button = new Rectangle(right - buttonWidth, buttonTop, buttonWidth, row.ButtonHeight);
                bottom = clearance + System.Math.Max(toggleHeight, row.ButtonHeight);
            }
            else
            {
                toggle = new Rectangle(left, clearance, contentWidth, toggleHeight);
                bottom = clearance + toggleHeight;
                if (trailing)
                {
                    bottom += stackGap;
                    // A stacked button is clipped to the content width so it never runs past the
                    // right padding.
                    var buttonWidth = System.Math.Min(row.ButtonWidth, contentWidth);
                    button = new Rectangle(left, bottom, buttonWidth, row.ButtonHeight);
                    bottom += row.ButtonHeight;
                }
            }

            var note = Rectangle.Empty;
            if (row.NoteVisible && row.NoteHeight > 0)
            {
                bottom += noteGap;
                note = new Rectangle(left, bottom, contentWidth, row.NoteHeight);
                bottom += row.NoteHeight;
            }

            var status = Rectangle.Empty;
            if (row.StatusVisible && row.StatusHeight > 0)
            {
                bottom += statusGap;
                status = new Rectangle(left, bottom, contentWidth, row.StatusHeight);
                bottom += row.StatusHeight;
            }

            places.Add(new RowPlace(toggle, button, note, status));
            // The next row starts one gap below this row's lowest part, so a stacked button, note
            // or status pushes every later row down.
            clearance = bottom + rowGap;
        }

        // After the last visible row the cursor already includes a trailing row gap; the bottom
        // padding is added to it. With no visible rows this returns the scaled title clearance
        // plus padding, e.g. 68 + 20 = 88 at 96 DPI.
        return clearance + pad;
    }

    public readonly record struct RowSpec(
        bool Visible,
        int ToggleHeight,
        int ButtonWidth,
        int ButtonHeight,
        bool HasButton,
        int NoteHeight,
        bool NoteVisible,
        int StatusHeight,
        bool StatusVisible);

    public readonly record struct RowPlace(Rectangle Toggle, Rectangle Button, Rectangle Note, Rectangle Status);
}
