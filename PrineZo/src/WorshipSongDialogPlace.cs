using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo
{
    /// <summary>
    /// Where the pulled-lyrics editor appears: clear of the service ORDER and
    /// the chosen song's PANEL, falling back to a place beside the order, or
    /// the corner of the home area, when neither can give a clear place. Pure
    /// geometry, so the choice between places is testable without a form, a
    /// screen, or the database.
    /// </summary>
    public static class WorshipSongDialogPlace
    {
        /// <summary>The editor's rectangle: the first spot that fits the home
        /// area at full size and is clear of both the order and the panel;
        /// then the first that fits at a smaller size and is clear of the
        /// order; finally beside the order, or the home area's corner.</summary>
        public static Rectangle ClearOf(Rectangle order, Rectangle panel, Rectangle home, Size desired)
        {
            // The desired size is raised to at least 320 by 240 before any spot is tried.
            int width = Math.Max(MinWidth, desired.Width);
            int height = Math.Max(MinHeight, desired.Height);

            var spots = new List<Rectangle>
            {
                // Beside the panel first, so the lyrics editor opens next to
                // the song and the whole order stays visible and clickable.
                new Rectangle(panel.Right + Gap, panel.Top, width, height),
                new Rectangle(panel.Left, panel.Bottom + Gap, width, height),
                // Below and to the right of the order.
                new Rectangle(order.Right + Gap, order.Bottom + Gap, width, height),
                // Left of the order.
                new Rectangle(order.Left - width - Gap, order.Top, width, height),
            };

            foreach (Rectangle spot in spots)
            {
                Rectangle fit;
                // The first pass trims a spot to the home area and keeps it only when at least 320
                // wide and 200 high remain.
                if (!TryFit(spot, home, MinWidth, FitHeight, out fit)) continue;
                if (Clear(fit, order) && Clear(fit, panel)) return fit;
            }

            foreach (Rectangle spot in spots)
            {
                Rectangle fit;
                // The second pass accepts spots down to 200 by 160 and gives up staying clear of
                // the panel, but never of the order.
                if (!TryFit(spot, home, SmallestWidth, SmallestHeight, out fit)) continue;
                if (Clear(fit, order)) return fit;
            }

            // With no usable order rectangle the editor goes to the home area's top-left, clipped
            // to its size; otherwise placement is handed to WorshipPopupPlace.
            return order.Width <= 0 || order.Height <= 0
                ? new Rectangle(home.Left, home.Top, Math.Min(width, Math.Max(0, home.Width)), Math.Min(height, Math.Max(0, home.Height)))
                : WorshipPopupPlace.Beside(order, home, Rectangle.Empty, desired);
        }

        private static bool Clear(Rectangle spot, Rectangle block)
        {
            // An empty rectangle blocks nothing, so a missing panel or order never rules a spot
            // out.
            return block.Width <= 0 || block.Height <= 0 || !spot.IntersectsWith(block);
        }

        // The spot must start inside the home area and, once clipped to it,
        // still meet the minimum size.
        private static bool TryFit(Rectangle raw, Rectangle home, int minWidth, int minHeight, out Rectangle fit)
        {
            fit = Rectangle.Empty;
            // A spot starting left of or above the home area is rejected outright rather than
            // moved, because clipping cuts only the right and bottom edges.
            if (home.Width <= 0 || home.Height <= 0 || raw.X < home.Left || raw.Y < home.Top) return false;
            int usableWidth = Math.Min(raw.Width, home.Right - raw.X);
            int usableHeight = Math.Min(raw.Height, home.Bottom - raw.Y);
            if (usableWidth < minWidth || usableHeight < minHeight) return false;
            fit = new Rectangle(raw.X, raw.Y, usableWidth, usableHeight);
            return true;
        }

        private const int MinWidth = 320;
        private const int MinHeight = 240;
        private const int FitHeight = 200;
        private const int SmallestWidth = 200;
        private const int SmallestHeight = 160;
        private const int Gap = 8;
    }
}
