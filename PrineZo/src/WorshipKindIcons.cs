/*
 * Draws small black line icons for worship item kinds on a 24 by 24 transparent bitmap and caches
 * one per normalized kind. For builds the bitmap, sets antialiasing and a rounded 1.8-pixel pen,
 * and lets Draw pick shapes with a switch. Any kind without its own case gets a ring with a dot.
 * The returned bitmap is the cached instance itself, so callers draw from it and leave it
 * undisposed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineZo
{
    public static class WorshipKindIcons
    {
        /// <summary>
        /// Keyed by the normalized kind, so different spellings that normalize alike share one
        /// icon. The cache is used without a lock.
        /// </summary>
        private static readonly Dictionary<string, Image> Cache = new(StringComparer.Ordinal);

        public static Image For(string kind)
        {
            // Normalizing before both the lookup and Draw keeps each kind's cache key and shape
            // choice in step.
            string normal = WorshipItemKinds.Normalize(kind);
            if (Cache.TryGetValue(normal, out Image? cached)) return cached;
            Bitmap icon = new Bitmap(24, 24);
            using Graphics graphics = Graphics.FromImage(icon);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Color.Transparent);
            using Pen pen = new Pen(Color.Black, 1.8f) { LineJoin = LineJoin.Round };
            Draw(graphics, pen, normal);
            Cache[normal] = icon;
            return icon;
        }

        /// <summary>
        /// Coordinates are pixels on the 24 by 24 grid. Shapes use the pen for outlines and the
        /// brush for solid parts.
        /// </summary>
        private static void Draw(Graphics graphics, Pen pen, string kind)
        {
            using SolidBrush fill = new SolidBrush(Color.Black);
            switch (kind)
            {
                case "song":
                    // Two note heads joined by stems and a beam from (11, 4) to (18, 3).
                    graphics.DrawEllipse(pen, 6, 12, 5, 4);
                    graphics.DrawEllipse(pen, 13, 10, 5, 4);
                    graphics.DrawLine(pen, 11, 14, 11, 4);
                    graphics.DrawLine(pen, 18, 12, 18, 3);
                    graphics.DrawLine(pen, 11, 4, 18, 3);
                    break;
                case "scripture":
                    graphics.DrawRectangle(pen, 4, 4, 16, 16);
                    graphics.DrawLine(pen, 12, 4, 12, 20);
                    break;
                case "powerpoint":
                    graphics.DrawRectangle(pen, 3, 4, 18, 12);
                    graphics.DrawLine(pen, 12, 16, 12, 20);
                    graphics.DrawLine(pen, 8, 20, 16, 20);
                    break;
                case "video":
                    graphics.DrawRectangle(pen, 3, 6, 18, 12);
                    // The filled triangle inside the frame is the play mark.
                    graphics.FillPolygon(fill, new[] { new Point(10, 9), new Point(10, 15), new Point(16, 12) });
                    break;
                case "text":
                    graphics.DrawLine(pen, 4, 7, 20, 7);
                    graphics.DrawLine(pen, 4, 12, 16, 12);
                    graphics.DrawLine(pen, 4, 17, 18, 17);
                    break;
                case "image":
                    graphics.DrawRectangle(pen, 3, 4, 18, 16);
                    graphics.DrawEllipse(pen, 6, 7, 4, 4);
                    graphics.DrawLine(pen, 4, 16, 10, 11);
                    graphics.DrawLine(pen, 10, 11, 20, 17);
                    break;
                case "pdf":
                    graphics.DrawRectangle(pen, 5, 3, 12, 18);
                    graphics.DrawLine(pen, 13, 3, 17, 7);
                    graphics.DrawLine(pen, 13, 3, 13, 7);
                    graphics.DrawLine(pen, 13, 7, 17, 7);
                    break;
                case "audio":
                    graphics.DrawRectangle(pen, 4, 9, 4, 6);
                    graphics.DrawLine(pen, 8, 9, 13, 5);
                    graphics.DrawLine(pen, 8, 15, 13, 19);
                    graphics.DrawLine(pen, 13, 5, 13, 19);
                    // The arc sweeps from -40 to +40 degrees, a wave to the right of the speaker.
                    graphics.DrawArc(pen, 14, 8, 6, 8, -40, 80);
                    break;
                case "webpage":
                    graphics.DrawEllipse(pen, 3, 3, 18, 18);
                    graphics.DrawEllipse(pen, 8, 3, 8, 18);
                    graphics.DrawLine(pen, 3, 12, 21, 12);
                    break;
                case "camera":
                    graphics.DrawRectangle(pen, 3, 7, 18, 12);
                    graphics.DrawEllipse(pen, 9, 10, 6, 6);
                    graphics.DrawLine(pen, 8, 7, 10, 4);
                    graphics.DrawLine(pen, 10, 4, 15, 4);
                    graphics.DrawLine(pen, 15, 4, 16, 7);
                    break;
                case "countdown":
                    graphics.DrawEllipse(pen, 3, 3, 18, 18);
                    graphics.DrawLine(pen, 12, 12, 12, 7);
                    graphics.DrawLine(pen, 12, 12, 16, 14);
                    break;
                case "message":
                    graphics.DrawRectangle(pen, 3, 4, 18, 12);
                    graphics.DrawLine(pen, 8, 16, 8, 20);
                    graphics.DrawLine(pen, 8, 20, 12, 16);
                    break;
                case "header":
                    graphics.DrawLine(pen, 4, 6, 20, 6);
                    graphics.DrawLine(pen, 4, 12, 14, 12);
                    graphics.DrawLine(pen, 4, 17, 16, 17);
                    break;
                case "placeholder":
                    // Dashing changes only this call's pen, which is disposed when For returns.
                    pen.DashStyle = DashStyle.Dash;
                    graphics.DrawRectangle(pen, 4, 4, 16, 16);
                    break;
                case "fade":
                    graphics.DrawRectangle(pen, 4, 5, 16, 14);
                    // The left half is filled and the right half is left open, giving a half-dark
                    // swatch.
                    graphics.FillRectangle(fill, 4, 5, 8, 14);
                    break;
                default:
                    // The fallback ring with a centre dot covers any kind the switch does not
                    // name.
                    graphics.DrawEllipse(pen, 4, 4, 16, 16);
                    graphics.FillEllipse(fill, 10, 10, 4, 4);
                    break;
            }
        }
    }
}
