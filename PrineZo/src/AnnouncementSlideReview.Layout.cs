using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Forms = System.Windows.Forms;

namespace PrineZo
{
    /// <summary>One already-laid window — the result of measuring it, nothing left to decide.</summary>
    public readonly struct AnnouncementSlideReviewPlacement
    {
        public Rectangle Count { get; init; }

        public Rectangle Picture { get; init; }

        public Rectangle[] Actions { get; init; }

        public Rectangle Help { get; init; }

        public Rectangle Cancel { get; init; }
    }

    public static class AnnouncementSlideReviewLayout
    {
        public const int Header = 64;
        public const int Bar = 72;

        /// <summary>
        /// Lays out the review window: Cancel and Help at the right of the bottom bar, the count
        /// line below the header, a 16:9 picture centered in the space left, and the action
        /// buttons centered above the bar — one row, or two when there are more than three and
        /// they do not fit the width. Actions keep the order they arrive in.
        /// </summary>
        public static AnnouncementSlideReviewPlacement Place(
            int clientWidth,
            int clientHeight,
            int helpWidth,
            int cancelWidth,
            int[] actionWidths,
            int noteHeight = 0)
        {
            // Sizes below 640 by 480 are laid out as if at that minimum, so controls may fall
            // outside a smaller client area.
            var width = Math.Max(640, clientWidth);
            var height = Math.Max(480, clientHeight);
            const int margin = 12;
            var footer = height - Bar;
            var cancelRight = width - margin;
            var actionWidth = Math.Max(120, cancelWidth);
            var helpWidthValue = Math.Max(96, helpWidth);
            // The bottom bar is 72 high; the 48-high buttons sit 12 below its top.
            var cancel = new Rectangle(cancelRight - actionWidth, footer + 12, actionWidth, 48);
            var help = new Rectangle(cancel.Left - margin - helpWidthValue, footer + 12, helpWidthValue, 48);

            // A negative note height is treated as 0.
            var gapExtra = noteHeight < 0 ? 0 : noteHeight;
            // The count line starts at y = Bar, not Header.
            var count = new Rectangle(24, Bar, Math.Max(80, width - 48), 36 + gapExtra);
            var allWidths = actionWidths ?? Array.Empty<int>();
            const int actionHeight = 48;
            const int gap = 12;

            // Measure before placing: two rows only when there are more than three actions and
            // one row would not fit inside the margins.
            var measured = gap;
            // Each width is raised to at least 80 before measuring, matching what PlaceRow draws.
            foreach (var aw in allWidths) { measured += Math.Max(80, aw) + gap; }
            // Three or fewer actions stay on one row even when they overflow the width.
            var twoRows = allWidths.Length > 3 && measured > width - 24;
            var rowCount = twoRows ? 2 : 1;
            // One row puts its top 64 above the footer; two rows 124.
            var topOfLine = footer - 16 - rowCount * actionHeight - (rowCount - 1) * gap;

            // The picture is kept at 16:9 and centered; height limits it before the side margins.
            var pictureTop = count.Bottom + 8;
            // At least 90 pixels are reserved for the picture even if that overlaps the action
            // rows.
            var pictureBottom = Math.Max(pictureTop + 90, topOfLine - 12);
            var maxWidth = Math.Max(160, width - 48);
            var maxHeight = Math.Max(90, pictureBottom - pictureTop);
            var pictureWidth = maxWidth;
            // At 640 wide: max width 592 gives height 333; if only 200 fits, width becomes 356.
            var pictureHeight = (int)Math.Round(pictureWidth * 9.0 / 16.0);
            if (pictureHeight > maxHeight)
            {
                pictureHeight = maxHeight;
                pictureWidth = (int)Math.Round(pictureHeight * 16.0 / 9.0);
            }
            var picture = new Rectangle(Math.Max(0, (width - pictureWidth) / 2), pictureTop, pictureWidth, pictureHeight);

            var actions = new Rectangle[allWidths.Length];
            if (!twoRows)
            {
                PlaceRow(actions, allWidths, 0, allWidths.Length, topOfLine, width, gap, actionHeight);
            }
            else
            {
                // The first row always holds three actions; the rest go to the second row.
                const int firstRow = 3;
                var firstEnd = Math.Min(firstRow, allWidths.Length);
                PlaceRow(actions, allWidths, 0, firstEnd, topOfLine, width, gap, actionHeight);
                PlaceRow(
                    actions,
                    allWidths,
                    firstEnd,
                    allWidths.Length,
                    topOfLine + actionHeight + gap,
                    width,
                    gap,
                    actionHeight);
            }
            return new AnnouncementSlideReviewPlacement
            {
                Count = count,
                Picture = picture,
                Actions = actions,
                Help = help,
                Cancel = cancel,
            };
        }

        private static void PlaceRow(
            Rectangle[] actions,
            int[] widths,
            int start,
            int end,
            int top,
            int clientWidth,
            int gap,
            int height)
        {
            var rowWidth = gap;
            for (var index = start; index < end; index++) { rowWidth += Math.Max(80, widths[index]) + gap; }
            // An overwide row starts at the gap instead of a negative x and runs off the right
            // edge.
            var originX = Math.Max(gap, (clientWidth - (rowWidth - gap)) / 2);
            for (var index = start; index < end; index++)
            {
                var width = Math.Max(80, widths[index]);
                actions[index] = new Rectangle(originX, top, width, height);
                originX += width + gap;
            }
        }
    }
}
