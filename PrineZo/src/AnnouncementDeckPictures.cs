using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Converts a picture to a slide-sized picture and makes text cards for slides that have no picture.
    /// </summary>
    public static class AnnouncementDeckPictures
    {
        public static byte[] Png(Image image)
        {
            using var stream = new MemoryStream();
            // The copy is drawn into a new bitmap before saving, so any image that System.Drawing
            // can open is written as PNG, whatever format it came in.
            using var copy = new Bitmap(image);
            copy.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            return stream.ToArray();
        }

        /// <summary>
        /// Fits a picture to the slide with no background around it. A picture that does not match the slide shape is cut to the slide, so a background is always the same size as every other slide.
        /// </summary>
        public static byte[] Cover(byte[] image, int width, int height)
        {
            using var source = new MemoryStream(image, writable: false);
            using var picture = Image.FromStream(source, useEmbeddedColorManagement: false, validateImageData: false);
            // Sizes below 16 by 9 are raised to that floor, so a zero or negative size still gives
            // a bitmap.
            using var result = new Bitmap(Math.Max(16, width), Math.Max(9, height));
            using var graphics = Graphics.FromImage(result);
            graphics.Clear(Color.Black);
            // The larger of the two ratios is used, so the picture covers the whole slide and the
            // overflow is cut. For example, 1000x1000 on 1280x720 scales by 1.28 to 1280x1280, and
            // 280 rows are lost top and bottom.
            var scale = Math.Max((float)result.Width / Math.Max(1, picture.Width), (float)result.Height / Math.Max(1, picture.Height));
            var drawWidth = picture.Width * scale;
            var drawHeight = picture.Height * scale;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Centering can give negative offsets, and those cut equal amounts from each side.
            graphics.DrawImage(picture, (result.Width - drawWidth) / 2f, (result.Height - drawHeight) / 2f, drawWidth, drawHeight);
            return Png(result);
        }

        public static byte[] TextCard(string text, int width, int height)
        {
            using var result = new Bitmap(Math.Max(16, width), Math.Max(9, height));
            using var graphics = Graphics.FromImage(result);
            graphics.Clear(Color.FromArgb(18, 32, 56));
            // Empty or null text gives a plain card with no words.
            if (!string.IsNullOrEmpty(text ?? string.Empty))
            {
                using var font = new Font("Segoe UI", 28, FontStyle.Bold, GraphicsUnit.Point);
                using var brush = new SolidBrush(Color.White);
                // The 48-pixel inset on every side keeps the words off the edge, and text longer
                // than the box is cut.
                graphics.DrawString(text, font, brush, new RectangleF(48, 48, result.Width - 96, result.Height - 96));
            }
            return Png(result);
        }

        /// <summary>
        /// Reads a chosen picture file for use on a slide.
        /// </summary>
        public static bool TryReadFile(string path, out byte[] picture, out string error)
        {
            picture = Array.Empty<byte>();
            if (!MediaImagePrep.TryPrepare(path ?? string.Empty, out var prepared, out error))
                return false;
            // A successful prepare with no bytes still counts as a failure, so the caller never
            // gets an empty picture.
            if (prepared.ImageData is not { Length: > 0 })
            {
                error = "That picture could not be read.";
                return false;
            }
            picture = prepared.ImageData;
            error = string.Empty;
            return true;
        }
    }
}
