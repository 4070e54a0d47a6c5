/*
 * Paints a countdown slide: an optional picture background darkened for contrast, then a title, a
 * centered remaining time, a message and a missing-file note in white. Draw allocates a bitmap and
 * hands it to Paint, which callers can also use on their own surface. One decoded picture is kept
 * in static fields, keyed by path and write time, and reused across frames.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>
/// Paints one worship build-up slide: optional background picture and centered countdown.
/// </summary>
public static class WorshipCountdownSlide
{
    /// <summary>
    /// This single-entry cache is shared by every caller. CachedPicture disposes the old image when
    /// the key changes, so callers must not dispose the image it returns.
    /// </summary>
    private static Image _cachedPicture;
    private static string _cachedKey = string.Empty;

    /// <summary>
    /// Sizes below 16 are raised to 16, and the caller owns the returned bitmap.
    /// </summary>
    public static Bitmap Draw(WorshipPreviewModel model, int secondsLeft, int width, int height)
    {
        int w = Math.Max(16, width);
        int h = Math.Max(16, height);
        var bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            Paint(g, new Rectangle(0, 0, w, h), model, secondsLeft);
        }

        return bitmap;
    }

    public static void Paint(Graphics graphics, Rectangle bounds, WorshipPreviewModel model, int secondsLeft, bool textOnly = false)
    {
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

        string path = OnlineBackgroundFiles.PreferLocal(model?.Path);
        // In text-only mode, painted starts true, so no picture is drawn and only the translucent
        // dim layer goes over what is already on the surface.
        bool painted = textOnly;
        // When the main path yields no file, MissingPath is tried as a second source.
        if (path.Length == 0 || !File.Exists(path))
        {
            if (!string.IsNullOrWhiteSpace(model?.MissingPath))
            {
                string retryPath = OnlineBackgroundFiles.PreferLocal(model.MissingPath);
                if (retryPath.Length > 0 && File.Exists(retryPath))
                {
                    path = retryPath;
                }
            }
        }

        if (!textOnly)
        {
            // Video files are never drawn as pictures, so a video path falls back to the plain
            // dark fill.
            if (path.Length > 0 && File.Exists(path) && !WorshipVideoRules.IsVideoFile(path))
            {
                Image image = CachedPicture(path);
                if (image is not null)
                {
                    graphics.DrawImage(image, bounds);
                    painted = true;
                }
            }
        }

        if (!painted)
        {
            using var dark = new SolidBrush(Color.FromArgb(17, 24, 39));
            graphics.FillRectangle(dark, bounds);
        }
        else
        {
            using var dim = new SolidBrush(Color.FromArgb(140, 0, 0, 0));
            graphics.FillRectangle(dim, bounds);
        }

        string title = (model?.Title ?? string.Empty).Trim();
        string message = (model?.Message ?? string.Empty).Trim();
        string missing = (model?.MissingPath ?? string.Empty).Trim();

        using var textBrush = new SolidBrush(Color.White);
        // Font sizes follow the height: at 720 high, the title is about 51, the timer 144 and the
        // message 45, with floors for tiny slides.
        using var titleFont = new Font("Segoe UI Semibold", Math.Max(12f, bounds.Height / 14f));
        using var timerFont = new Font("Segoe UI Semibold", Math.Max(18f, bounds.Height / 5f));
        using var messageFont = new Font("Segoe UI", Math.Max(10f, bounds.Height / 16f));

        float topY = bounds.Top + bounds.Height * 0.12f;
        if (title.Length > 0)
        {
            graphics.DrawString(title, titleFont, textBrush, new RectangleF(bounds.Left + 12, topY, bounds.Width - 24, bounds.Height * 0.2f));
        }

        // Negative seconds show as 0.
        string time = WorshipLength.Format(secondsLeft < 0 ? 0 : secondsLeft);
        SizeF timeSize = graphics.MeasureString(time, timerFont);
        graphics.DrawString(
            time,
            timerFont,
            textBrush,
            bounds.Left + (bounds.Width - timeSize.Width) / 2f,
            bounds.Top + (bounds.Height - timeSize.Height) / 2f);

        if (message.Length > 0)
        {
            graphics.DrawString(
                message,
                messageFont,
                textBrush,
                new RectangleF(bounds.Left + 12, bounds.Bottom - bounds.Height * 0.28f, bounds.Width - 24, bounds.Height * 0.18f));
        }

        bool fileOk = path.Length > 0 && File.Exists(path);
        // The note appears only when a missing path was given and no usable file was found, even
        // in text-only mode.
        if (missing.Length > 0 && !fileOk)
        {
            string note = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_FileNotFound"), Path.GetFileName(missing));
            graphics.DrawString(note, messageFont, textBrush, new RectangleF(bounds.Left + 8, bounds.Bottom - 28, bounds.Width - 16, 24));
        }
    }

    private static Image CachedPicture(string path)
    {
        try
        {
            // Putting the last-write ticks in the key makes an edited file at the same path load
            // again.
            string key = path + "|" + File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture);
            if (_cachedPicture is not null && _cachedKey == key)
            {
                return _cachedPicture;
            }

            using var source = Image.FromFile(path);
            Image old = _cachedPicture;
            // Copying into a new Bitmap lets the source image, and its hold on the file, be
            // disposed at once.
            _cachedPicture = new Bitmap(source);
            _cachedKey = key;
            old?.Dispose();
            return _cachedPicture;
        }
        catch (Exception ex) when (ex is OutOfMemoryException or FileNotFoundException or ArgumentException or IOException)
        {
            return null;
        }
    }
}
