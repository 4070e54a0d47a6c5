/*
 * Computes fixed pixel rectangles for the preview window from its client size and the three
 * buttons' measured widths. Small sizes are clamped first, and the thumbnail shrinks to fit the
 * space above the bottom bar.
 */
using System;
using System.Drawing;

namespace PrineZo;

/// <summary>
/// Where the preview window's controls go.
/// </summary>
public readonly struct AnnouncementPreviewPlacement
{
    public Rectangle Generate { get; init; }

    public Rectangle Help { get; init; }

    public Rectangle Close { get; init; }

    public Rectangle List { get; init; }

    public Rectangle Note { get; init; }

    public Rectangle Thumb { get; init; }
}

/// <summary>
/// Lays out the preview window: buttons along the top right, the slide
/// list with its note below it on the left, and a 16:9 thumbnail on the right.
/// </summary>
public static class AnnouncementPreviewLayout
{
    public const int Header = 64;
    public const int Bar = 72;
    public const int Margin = 12;
    public const int ListLeft = 24;
    public const int ListWidth = 512;
    public const int ListTop = 56;
    public const int NoteHeight = 120;
    public const int ThumbWidth = 320;
    public const int ThumbHeight = 180;
    public const int ThumbColumn = 560;

    public static AnnouncementPreviewPlacement Place(int clientWidth, int clientHeight,
        int generateWidth, int helpWidth, int closeWidth)
    {
        // Windows smaller than 720 by 520 are laid out as if they were that size, so controls may
        // extend past a smaller client area.
        int width = Math.Max(720, clientWidth);
        int height = Math.Max(520, clientHeight);
        int closeSize = Math.Max(120, closeWidth);
        int helpSize = Math.Max(96, helpWidth);
        int generateSize = Math.Max(140, generateWidth);

        // The buttons are chained leftward from the right edge. For example, a 1280-wide client
        // with all widths at their minimums gives Close at x 1148, Help at 1040 and Generate at
        // 888.
        Rectangle close = new(width - Margin - closeSize, Margin, closeSize, 48);
        Rectangle help = new(close.Left - Margin - helpSize, Margin, helpSize, 48);
        Rectangle generate = new(help.Left - Margin - generateSize, Margin, generateSize, 48);

        // For a 720-high client, body is 584, the note starts at 456 and the list runs from 56 to
        // 448.
        int body = Math.Max(240, height - Header - Bar);
        int noteTop = body - 8 - NoteHeight;
        int listBottom = Math.Max(136, noteTop - 8);
        Rectangle list = new(ListLeft, ListTop, ListWidth, listBottom - ListTop);
        Rectangle note = new(ListLeft, noteTop, ListWidth, NoteHeight);

        int thumbTop = 296;
        int thumbHeight = ThumbHeight;
        int thumbWidth = ThumbWidth;
        int thumbLimit = body - 8;
        // At the minimum height, body is 384 and the limit is 376. The thumbnail then drops to 90
        // high and 160 wide (90 × 16 / 9).
        if (thumbTop + thumbHeight > thumbLimit)
        {
            thumbHeight = Math.Max(90, thumbLimit - thumbTop);
            thumbWidth = thumbHeight * 16 / 9;
        }
        int column = Math.Max(thumbWidth, width - ThumbColumn - Margin);
        // The thumbnail is centred in the column right of x 560. At a width of 1280 the column is
        // 708, so the thumbnail's left edge is 560 + 194 = 754.
        int thumbLeft = ThumbColumn + Math.Max(0, (column - thumbWidth) / 2);
        Rectangle thumb = new(thumbLeft, thumbTop, thumbWidth, thumbHeight);

        return new AnnouncementPreviewPlacement
        {
            Generate = generate,
            Help = help,
            Close = close,
            List = list,
            Note = note,
            Thumb = thumb,
        };
    }
}
