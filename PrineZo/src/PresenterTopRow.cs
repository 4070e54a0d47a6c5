using System;
using System.Drawing;

namespace PrineZo
{
    /// <summary>
    /// Geometry for the presenter composer top row: title plate at left, the projector
    /// label and search to its right, and the transport bars hugged to the window's
    /// top-right corner.
    /// </summary>
    public static class PresenterTopRow
    {
        /// <summary>Horizontal window edge inset for the top row.</summary>
        public const int Pad = 12;

        /// <summary>Space kept between neighbouring controls.</summary>
        public const int Gap = 8;

        /// <summary>
        /// Minimum width of each of the search and stage list slots before the show and
        /// close buttons move below the row.
        /// </summary>
        public const int MinCombo = 96;

        /// <summary>
        /// Produces every top-row rectangle from one input; NextTop is the first free y below the
        /// row, or below the stacked show/close buttons on narrow windows.
        /// </summary>
        public static PresenterTopRowLayout Place(PresenterTopRowInput input)
        {
            int w = Math.Max(1, input.ClientWidth);
            int barsW = Math.Max(1, input.BarsWidth);
            int barsH = Math.Max(1, input.BarsHeight);
            // The row is at least 44 tall so the 44-high show/close items fit; taller bars raise
            // it.
            int rowH = Math.Max(44, barsH);
            int rowTop = Gap;

            int barsLeft = w - Pad - barsW;
            // When the bars are wider than the window allows, they are pinned to the left inset
            // and may overlap the title plate instead of leaving the window.
            if (barsLeft < Pad)
                barsLeft = Pad;
            var bars = new Rectangle(barsLeft, rowTop, barsW, barsH);
            int midRight = bars.Left - Gap;

            // Title plate, projector label, then the search field, the stage label and
            // its list, with the show/close buttons before the transport bars.
            int x = Pad;
            Rectangle titleSlot = Slot(x, rowTop, Math.Max(1, input.TitleWidth), rowH, itemHeight: 36);
            x = titleSlot.Right + Gap;
            Rectangle projectorSlot = Slot(x, rowTop, Math.Max(1, input.ProjectorLabelWidth), rowH, itemHeight: 32);
            x = projectorSlot.Right + Gap;

            int stageW = Math.Max(1, input.StageLabelWidth);
            int showW = Math.Max(1, input.ShowWidth);
            int closeW = Math.Max(0, input.CloseWidth);
            bool showClose = closeW > 0;
            // Width the show/close buttons need on the row, each with its leading gap; a zero
            // close width drops the close button and its gap.
            int trailingGroup = Gap + showW + (showClose ? Gap + closeW : 0);
            int searchLabelW = stageW + Gap;
            int middleSpan = midRight - x - searchLabelW;
            // One line needs room for both the search and stage list slots at MinCombo plus the
            // buttons. Example: middleSpan 300 with a 100 show button and no close gives 300 >=
            // 192 + 108.
            bool oneLine = middleSpan >= MinCombo * 2 + trailingGroup;

            // On one line the buttons' share is taken out; stacked, the two slots split the whole
            // span. A negative span clamps to zero-width slots.
            int availableSearch = Math.Max(0, oneLine ? middleSpan - trailingGroup : middleSpan);
            // Odd widths give the extra pixel to the stage list, e.g. 201 splits as 100 and 101.
            int combo = availableSearch / 2;
            int stageListW = availableSearch - combo;
            Rectangle comboSlot = Slot(x, rowTop, combo, rowH, itemHeight: 32);
            x = comboSlot.Right + Gap;

            Rectangle stageSlot = Slot(x, rowTop, stageW, rowH, itemHeight: 32);
            x = stageSlot.Right + Gap;
            Rectangle stageListSlot = Slot(x, rowTop, stageListW, rowH, itemHeight: 32);

            Rectangle show;
            Rectangle close;
            int nextTop = rowTop + rowH + Gap;
            if (oneLine)
            {
                show = Slot(stageListSlot.Right + Gap, rowTop, showW, rowH, itemHeight: 44);
                close = showClose ? Slot(show.Right + Gap, rowTop, closeW, rowH, itemHeight: 44) : Rectangle.Empty;
            }
            else
            {
                // Narrow windows stack the show/close buttons below the row
                // rather than drawing them over the title plate or transport bars.
                show = new Rectangle(Pad, nextTop, showW, 44);
                close = showClose ? new Rectangle(show.Right + Gap, nextTop, closeW, 44) : Rectangle.Empty;
                nextTop = (showClose ? close.Bottom : show.Bottom) + Gap;
            }

            return new PresenterTopRowLayout(titleSlot, projectorSlot, comboSlot, stageSlot,
                stageListSlot, show, close, bars, nextTop);
        }

        private static Rectangle Slot(int x, int top, int width, int rowHeight, int itemHeight)
        {
            // Centres the item vertically in the row; an item taller than the row is top-aligned
            // rather than pushed upward.
            int y = top + Math.Max(0, (rowHeight - itemHeight) / 2);
            return new Rectangle(x, y, Math.Max(0, width), itemHeight);
        }
    }
}
