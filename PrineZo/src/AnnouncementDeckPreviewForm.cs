/*
 * Works out where each part of the slide preview goes: the struct only holds the rectangles, and
 * Place fills it from the client size and the button widths. Close, Help, Generate and Save run
 * right to left along the top. The slide count and an optional note span the width below them. Two
 * button rows sit near the bottom, and the picture takes the space between at 16:9, centred.
 */
using System;
using System.Drawing;

namespace PrineZo
{
    /// <summary>
    /// Where every piece of the slide preview sits.
    /// </summary>
    public readonly struct AnnouncementDeckPreviewPlacement
    {
        public Rectangle Picture { get; init; }
        public Rectangle Count { get; init; }
        public Rectangle Note { get; init; }
        public Rectangle Previous { get; init; }
        public Rectangle Next { get; init; }
        public Rectangle Delete { get; init; }
        public Rectangle Duplicate { get; init; }
        public Rectangle Insert { get; init; }
        public Rectangle Edit { get; init; }
        public Rectangle Save { get; init; }
        public Rectangle Generate { get; init; }
        public Rectangle Help { get; init; }
        public Rectangle Close { get; init; }
    }

    public static class AnnouncementDeckPreviewLayout
    {
        public const int Margin = 12;
        public const int CountHeight = 36;

        /// <summary>
        /// Lays out the preview: the picture grows at 16:9 into the space it is given, and the buttons size to their text.
        /// </summary>
        public static AnnouncementDeckPreviewPlacement Place(
            int clientWidth, int clientHeight, int noteHeight,
            int previousWidth, int nextWidth, int deleteWidth, int duplicateWidth, int insertWidth, int editWidth,
            int saveWidth, int generateWidth, int helpWidth, int closeWidth)
        {
            // The client size is raised to at least 960 by 640, so nothing below is placed for a
            // smaller area.
            var clientW = Math.Max(960, clientWidth);
            var clientH = Math.Max(640, clientHeight);
            // Each top button's left edge comes from the one to its right, so this chain must run
            // in this order. Every button is 48 high and has a minimum width.
            var close = new Rectangle(clientW - Margin - Math.Max(120, closeWidth), Margin, Math.Max(120, closeWidth), 48);
            var help = new Rectangle(close.Left - Margin - Math.Max(120, helpWidth), Margin, Math.Max(120, helpWidth), 48);
            var generate = new Rectangle(help.Left - Margin - Math.Max(160, generateWidth), Margin, Math.Max(160, generateWidth), 48);
            var save = new Rectangle(generate.Left - Margin - Math.Max(120, saveWidth), Margin, Math.Max(120, saveWidth), 48);
            // Leaves 136 pixels under the lower button row, with that row's bottom at 280 or more.
            // At a height of 640, bottom is 504, editY is 448 and previousY is 392.
            var bottom = Math.Max(280, clientH - 64 - 72);
            var noteH = Math.Max(0, noteHeight);
            var count = new Rectangle(24, Margin, clientW - 48, CountHeight);
            var note = new Rectangle(24, count.Bottom + 4, clientW - 48, noteH);
            var editY = bottom - 8 - 48;
            var previousY = editY - 8 - 48;
            // With a zero-height note, the picture starts just under the count strip.
            var top = (noteH > 0 ? note.Bottom : count.Bottom) + 8;
            var bottomLimit = previousY - 8;
            // At a size of 960 by 640 with no note, top is 56 and the limit is 384. That gives a
            // height of 328 and a width of 583, which fits within 912, and x is 188.
            var areaH = Math.Max(90, bottomLimit - top);
            var areaW = areaH * 16 / 9;
            var maxW = clientW - 48;
            // If the width is too wide, it is capped at the client width minus 48 and the height
            // is worked out from it, so the 16:9 shape stays.
            if (areaW > maxW)
            {
                areaW = maxW;
                areaH = areaW * 9 / 16;
            }
            var pictureX = Math.Max(24, (clientW - areaW) / 2);
            var picture = new Rectangle(pictureX, top, areaW, areaH);
            // Previous and Next sit one row above Delete, Duplicate, Insert and Edit. Each row
            // runs left to right from x 24, with gaps of 12.
            var previousR = new Rectangle(24, previousY, Math.Max(120, previousWidth), 48);
            var nextR = new Rectangle(previousR.Right + Margin, previousY, Math.Max(120, nextWidth), 48);
            var deleteR = new Rectangle(24, editY, Math.Max(120, deleteWidth), 48);
            var duplicateR = new Rectangle(deleteR.Right + Margin, editY, Math.Max(160, duplicateWidth), 48);
            var insertR = new Rectangle(duplicateR.Right + Margin, editY, Math.Max(160, insertWidth), 48);
            var editR = new Rectangle(insertR.Right + Margin, editY, Math.Max(120, editWidth), 48);
            return new AnnouncementDeckPreviewPlacement
            {
                Picture = picture,
                Count = count,
                Note = note,
                Previous = previousR,
                Next = nextR,
                Delete = deleteR,
                Duplicate = duplicateR,
                Insert = insertR,
                Edit = editR,
                Save = save,
                Generate = generate,
                Help = help,
                Close = close
            };
        }
    }
}
