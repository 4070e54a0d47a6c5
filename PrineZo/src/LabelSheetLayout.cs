/*
 * Static geometry helpers for label sheets: parsing a size such as "4x3" into hundredths of an
 * inch, splitting a content rectangle into weighted horizontal bands, choosing a font size for a
 * band and placing a centred square for a QR code.
 */
using System;
using System.Drawing;
using System.Resources;

namespace PrineZo
{
    public static class LabelSheetLayout
    {
        public const string DefaultSize = "4x3";

        public static bool TryParse(string sizeText, out int widthHundredths, out int heightHundredths)
        {
            // The outputs hold 4x3 even when false is returned.
            widthHundredths = 400; heightHundredths = 300;
            if (string.IsNullOrWhiteSpace(sizeText)) { return false; }
            // Quotes and spaces are removed and the text is lower-cased. Example: "100 x 75 mm"
            // becomes "100x75" in millimetres, which gives 394 by 295 hundredths.
            string normalized = sizeText.Trim().Replace("\"", string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            bool metric = normalized.EndsWith("mm", StringComparison.Ordinal);
            if (metric) { normalized = normalized[..^2]; }
            int separator = normalized.IndexOf('x');
            // Splits at the first 'x', which needs text on both sides, so "x3" and "4x" are
            // rejected.
            if (separator <= 0 || separator >= normalized.Length - 1) { return false; }
            // Invariant culture, so a decimal part must use a point.
            if (!float.TryParse(normalized[..separator], System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out float width)) { return false; }
            if (!float.TryParse(normalized[(separator + 1)..], System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out float height)) { return false; }
            if (width <= 0 || height <= 0) { return false; }
            if (metric)
            {
                widthHundredths = (int)Math.Round(width / 25.4f * 100f);
                heightHundredths = (int)Math.Round(height / 25.4f * 100f);
            }
            else
            {
                widthHundredths = (int)Math.Round(width * 100f);
                heightHundredths = (int)Math.Round(height * 100f);
            }
            // A tiny positive size such as "0.004x3" rounds to 0 and returns false, leaving the
            // rounded values in the outputs.
            return widthHundredths > 0 && heightHundredths > 0;
        }

        /// <summary>Splits <paramref name="content"/> into horizontal bands sized by <paramref name="weights"/>; the last band takes the rest.</summary>
        public static Rectangle[] Bands(Rectangle content, params int[] weights)
        {
            // Degenerate input comes back as a single band covering all of content.
            if (weights == null || weights.Length == 0 || content.Width <= 0 || content.Height <= 0) { return new[] { content }; }
            int total = 0;
            // Negative weights count as zero.
            foreach (int weight in weights) { total += Math.Max(weight, 0); }
            if (total <= 0) { return new[] { content }; }

            Rectangle[] bands = new Rectangle[weights.Length];
            int y = content.Y;
            for (int i = 0; i < weights.Length; i++)
            {
                // Example: height 100 with weights 1, 1, 1 gives 33, 33 and 34, because the last
                // band absorbs the floor remainders.
                int height = i == weights.Length - 1
                    ? content.Bottom - y
                    : (int)Math.Floor(content.Height * ((double)Math.Max(weights[i], 0) / total));
                if (height < 0) { height = 0; }
                if (y + height > content.Bottom) { height = content.Bottom - y; }
                bands[i] = new Rectangle(content.X, y, content.Width, height);
                y += height;
            }
            return bands;
        }

        /// <summary>Font size in points that fits a band, no smaller than <paramref name="minimumPoints"/> and at most 42.</summary>
        public static float FontPoints(Rectangle band, float minimumPoints)
        {
            // Treats band pixels as hundredths of an inch: height 50 gives 50 × 0.72 × 0.62 =
            // 22.32 points.
            float points = band.Height * 72f / 100f * 0.62f;
            if (points < minimumPoints) { points = minimumPoints; }
            if (points > 42f) { points = 42f; }
            return points;
        }

        /// <summary>Centred square for a QR code inside <paramref name="band"/>.</summary>
        public static Rectangle QrSquare(Rectangle band)
        {
            int side = Math.Min(band.Width, band.Height);
            if (side <= 0) { return Rectangle.Empty; }
            int size = side;
            // Bands wider than 64 shrink the square to 90% but not below 64. Example: side 100
            // gives 90, and side 70 gives 64.
            if (side > 64)
            {
                size = Math.Max(64, (int)Math.Round(side * 0.9));
                if (size > side) { size = side; }
            }
            // Centring uses integer division, so an odd leftover puts the extra pixel on the right
            // or bottom.
            int x = band.Left + (band.Width - size) / 2;
            int y = band.Top + (band.Height - size) / 2;
            return new Rectangle(x, y, size, size);
        }
    }
}
