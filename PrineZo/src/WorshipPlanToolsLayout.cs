namespace PrineZo
{
    /// <summary>
    /// Lays out tool boxes left to right in rows that wrap at the panel's width.
    /// </summary>
    public static class WorshipPlanToolsLayout
    {
        // Each box keeps its height and is at most as wide as the panel allows; a box that does not fit
        // starts a new row, and every row is as tall as its tallest box.
        public static Rectangle[] Flow(
            int[] widths,
            int[] heights,
            int panelWidth,
            int top)
        {
            var placed = new List<Rectangle>();
            var count = Math.Min(widths.Length, heights.Length);
            if (count == 0) return placed.ToArray();
            // The right edge sits 8 px inside the panel but never below 48, so a very narrow panel
            // still gets a row to work with.
            var right = Math.Max(48, panelWidth - 8);
            var x = 8;
            var y = top;
            var rowHeight = 0;
            var row = new List<(int, int)>();
            for (var i = 0; i < count; i++)
            {
                // A box is capped to the space between the margins and never narrower than 40 or 1
                // px; a single box wider than the row still gets a row of its own.
                var maxWidth = Math.Max(40, right - 8);
                var width = Math.Max(1, Math.Min(widths[i], maxWidth));
                var height = Math.Max(1, heights[i]);
                // A row is only wrapped once it holds at least one box, so wrapping can never
                // produce an empty row.
                if (row.Count > 0 && x + width > right)
                {
                    y = Flush(placed, row, y, rowHeight, 8, 8);
                    row.Clear();
                    rowHeight = 0;
                    x = 8;
                }
                row.Add((width, height));
                rowHeight = Math.Max(rowHeight, height);
                x += width + 8;
            }
            // The last row is flushed after the loop, since the loop only flushes when a box does
            // not fit.
            Flush(placed, row, y, rowHeight, 8, 8);
            return placed.ToArray();
        }

        // Places one row's boxes from the left margin, each centred vertically in the row, and returns
        // the top of the next row.
        private static int Flush(
            List<Rectangle> placed,
            List<(int, int)> line,
            int y,
            int lineHeight,
            int margin,
            int gap)
        {
            var x = margin;
            foreach (var (width, height) in line)
            {
                // Any extra height is split in half, so a 20 px box in a 31 px row is placed 5 px
                // down.
                var boxTop = y + Math.Max(0, (lineHeight - height) / 2);
                placed.Add(new Rectangle(x, boxTop, width, height));
                x += width + gap;
            }
            return y + lineHeight + gap;
        }
    }
}
