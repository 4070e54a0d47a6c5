using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace PrineZo
{
    // Makes the copy of a check crop that may be sent to the vision service: everything outside
    // the crop's span is painted white, and words inside it that look like account or routing
    // numbers (five or more digits in a row) are blacked out.
    public static class GrokVisionImageRedaction
    {
        public static GrokCheckSpan SpanForRole(string role) =>
            role == "memo" || role == "memo-wide" || role == "memo-right" ? GrokCheckSpan.FullImage : GrokCheckSpan.Unknown;

        public static GrokCheckSpan SpanAt(IReadOnlyList<GrokCheckSpan> spans, int index) =>
            spans != null && index >= 0 && index < spans.Count ? spans[index] : default;

        public static IReadOnlyList<GrokOcrWord> WordsAt(IReadOnlyList<IReadOnlyList<GrokOcrWord>> words, int index) =>
            words != null && index >= 0 && index < words.Count ? words[index] : null;

        // One word list per crop, in crop order. The local OCR available to this build gives no
        // word positions, so each crop gets an empty list (and only the span masking applies).
        public static Task<IReadOnlyList<IReadOnlyList<GrokOcrWord>>> ReadWordBoxesAsync(
            IReadOnlyList<byte[]> jpegCrops, IReadOnlyList<GrokCheckSpan> spans, int maxBytes)
        {
            var sets = new List<IReadOnlyList<GrokOcrWord>>();
            if (jpegCrops != null)
                foreach (var crop in jpegCrops)
                    sets.Add(Array.Empty<GrokOcrWord>());
            return Task.FromResult<IReadOnlyList<IReadOnlyList<GrokOcrWord>>>(sets);
        }

        // The redacted JPEG; empty when the crop cannot be read or written.
        public static byte[] RedactCopy(byte[] jpeg, GrokCheckSpan span, IReadOnlyList<GrokOcrWord> words)
        {
            if (jpeg == null || jpeg.Length == 0) return Array.Empty<byte>();
            try
            {
                using var input = new MemoryStream(jpeg);
                using var source = Image.FromStream(input);
                using var copy = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
                using (var g = Graphics.FromImage(copy))
                {
                    g.DrawImage(source, 0, 0, source.Width, source.Height);
                    if (span.Known)
                    {
                        var keep = new Rectangle(
                            (int)Math.Floor(span.LeftFraction * copy.Width), (int)Math.Floor(span.TopFraction * copy.Height),
                            (int)Math.Ceiling(span.WidthFraction * copy.Width), (int)Math.Ceiling(span.HeightFraction * copy.Height));
                        using var outside = new Region(new Rectangle(0, 0, copy.Width, copy.Height));
                        outside.Exclude(keep);
                        g.FillRegion(Brushes.White, outside);
                    }
                    if (words != null)
                        foreach (var word in words.Where(w => LooksLikeAccountNumber(w.Text)))
                            g.FillRectangle(Brushes.Black, word.Bounds);
                }
                using var output = new MemoryStream();
                copy.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
            catch (Exception ex) when (ex is ArgumentException || ex is ExternalException || ex is OutOfMemoryException)
            {
                return Array.Empty<byte>();
            }
        }

        private static bool LooksLikeAccountNumber(string text)
        {
            int run = 0;
            foreach (char c in text ?? string.Empty)
            {
                run = char.IsDigit(c) ? run + 1 : 0;
                if (run >= 5) return true;
            }
            return false;
        }
    }
}
