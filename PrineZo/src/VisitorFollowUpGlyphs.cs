/*
 * Builds three small channel images once, when the class is first used. Each static property
 * passes a painting method to Draw. Draw makes a 32 by 32 transparent bitmap with anti-aliasing
 * on, and the method strokes it with round-capped 2.2-wide pens in the shared Ink colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineZo
{
    /// <summary>
    /// One drawing per channel, drawn once per process and shared by every cell.
    /// </summary>
    public static class VisitorFollowUpGlyphs
    {
        /// <summary>
        /// This must stay above the image properties, because static initializers run in
        /// declaration order, so Ink is set before Draw paints with it.
        /// </summary>
        private static readonly Color Ink = Color.FromArgb(15, 37, 71);

        public static Image Call { get; } = Draw(DrawCall);
        public static Image Text { get; } = Draw(DrawText);
        public static Image Email { get; } = Draw(DrawEmail);

        /// <summary>
        /// The Graphics is released when Draw returns, but the bitmap is returned and held by the
        /// property for the life of the process.
        /// </summary>
        private static Image Draw(Action<Graphics> paint)
        {
            var bitmap = new Bitmap(32, 32);
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Clearing to Transparent leaves only the strokes visible, whatever the cell colour
            // behind the image.
            graphics.Clear(Color.Transparent);
            paint(graphics);
            return bitmap;
        }

        private static void DrawCall(Graphics graphics)
        {
            using var pen = new Pen(Ink, 2.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round };
            graphics.DrawArc(pen, 6f, 8f, 14f, 14f, 200f, 140f);
            graphics.DrawLine(pen, 8f, 22f, 13f, 17f);
            graphics.DrawLine(pen, 20f, 14f, 25f, 9f);
            graphics.DrawBezier(pen, 18f, 20f, 22f, 16f, 24f, 18f, 26f, 22f);
        }

        private static void DrawText(Graphics graphics)
        {
            using var pen = new Pen(Ink, 2.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round };
            graphics.DrawArc(pen, 5f, 6f, 22f, 16f, 200f, 320f);
            graphics.DrawLine(pen, 10f, 20f, 8f, 26f);
            graphics.DrawLine(pen, 8f, 26f, 16f, 20f);
        }

        private static void DrawEmail(Graphics graphics)
        {
            using var pen = new Pen(Ink, 2.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };
            graphics.DrawRectangle(pen, 5f, 8f, 22f, 16f);
            graphics.DrawLine(pen, 6f, 9f, 16f, 17f);
            graphics.DrawLine(pen, 26f, 9f, 16f, 17f);
        }
    }
}
