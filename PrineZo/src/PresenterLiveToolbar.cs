using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo;

/// <summary>One thing on the shared presenter bar, sized before any pixel is drawn.</summary>
public readonly record struct PresenterToolbarPiece(int Width, bool KeepWithNext, bool Field);

public readonly record struct PresenterToolbarLayout(
    IReadOnlyList<Rectangle> Pieces,
    Rectangle Sign,
    int Bottom);

/// <summary>
/// Flows the pieces left to right, row by row. The sign sits at the right
/// end of the first row, which the pieces leave free.
/// </summary>
public static class PresenterLiveToolbar
{
    public const int Row = 48;
    public const int Gap = 8;
    public const int FieldHeight = 40;

    public static PresenterToolbarLayout Place(
        int originX,
        int originY,
        int inner,
        int signWidth,
        IReadOnlyList<PresenterToolbarPiece> pieces)
    {
        var width = Math.Max(1, inner);
        var signW = Math.Max(0, signWidth);
        if (signW > width)
        {
            signW = width;
        }

        // The first row stops short of the sign; later rows use the whole width.
        var bottomLimit = signW > 0 ? originX + width - signW - Gap : originX + width;
        var sideLimit = originX + width;
        int x = originX;
        int y = originY;
        var placed = new List<Rectangle>(pieces.Count);

        for (var i = 0; i < pieces.Count; i++)
        {
            var piece = pieces[i];
            var stepWidth = Math.Max(1, piece.Width);
            // A piece marked KeepWithNext wraps together with its successor, so the pair starts on
            // the same row. On the last piece the flag is ignored.
            var keepPair = piece.KeepWithNext && i + 1 < pieces.Count;
            var need = stepWidth;
            if (keepPair)
            {
                need += Gap + Math.Max(1, pieces[i + 1].Width);
            }

            var limit = y == originY ? bottomLimit : sideLimit;
            var fits = x + need <= limit;
            var fitsRow = need <= sideLimit - originX;
            // Wraps only when the row already holds something or the need would fit on a fresh
            // row. An item wider than the whole bar at the row start stays put and overflows.
            if (!fits && (x > originX || fitsRow))
            {
                x = originX;
                y += Row + Gap;
            }

            var h = piece.Field ? FieldHeight : Row;
            // Fields are 40 high and centred in the 48 row, so they sit 4 pixels down.
            var dy = piece.Field ? Math.Max(0, (Row - FieldHeight) / 2) : 0;
            placed.Add(new Rectangle(x, y + dy, stepWidth, h));
            x += stepWidth + Gap;
        }

        var sign = signW > 0
            ? new Rectangle(originX + width - signW, originY, signW, Row)
            : Rectangle.Empty;
        // The bottom sits one row plus a gap below the last row's top. With no pieces, that is one
        // row below the origin.
        var bottom = (placed.Count == 0 ? originY : y) + Row + Gap;
        return new PresenterToolbarLayout(placed, sign, bottom);
    }
}
