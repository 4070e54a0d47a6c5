/*
 * Renders a 1920x1080 PNG slide with a navy title bar and gold rule, a framed photo panel on the
 * left filled from a screenshot file, and a column of callout cards on the right. TryWrite creates
 * the destination folder and draws the bar, the photo and then the callouts. It passes on whether
 * the photo was drawn, so the callouts can add connector lines toward it. The caught IO,
 * permission, argument and GDI+ failures return false instead of throwing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace PrineZo;

public static class ChurchContactArt
{
    public const int Width = 1920;
    public const int Height = 1080;

    public static bool TryWrite(string screenshotPath, RecurringSlideContent content, string destinationPath)
    {
        if (content == null || string.IsNullOrWhiteSpace(destinationPath)) return false;
        string folder = Path.GetDirectoryName(destinationPath);
        // A bare file name such as "slide.png" has an empty directory part, so it is rejected
        // rather than written relative to the working directory.
        if (string.IsNullOrWhiteSpace(folder)) return false;
        try
        {
            Directory.CreateDirectory(folder);
            using Bitmap bitmap = new(Width, Height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            // Clearing must come first because every later step paints on top of this background.
            graphics.Clear(AnnouncementTheme.Page);
            DrawBar(graphics, content.Title);
            bool drewPhoto = DrawPhoto(graphics, screenshotPath);
            DrawCallouts(graphics, content.Callouts, drewPhoto);
            bitmap.Save(destinationPath, ImageFormat.Png);
            // Success is confirmed by the file existing after Save, not just by Save returning.
            return File.Exists(destinationPath);
        }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
        catch (ArgumentException) { return false; }
        catch (System.Runtime.InteropServices.ExternalException) { return false; }
    }

    private static void DrawBar(Graphics graphics, string title)
    {
        using SolidBrush navy = new(AnnouncementTheme.Navy);
        graphics.FillRectangle(navy, 0, 0, Width, 140);
        using SolidBrush gold = new(AnnouncementTheme.Gold);
        graphics.FillRectangle(gold, 0, 140, Width, 10);
        using Font font = new(OutputFonts.SlideFace("Calibri"), 54f, FontStyle.Bold, GraphicsUnit.Pixel);
        using SolidBrush white = new(Color.White);
        StringFormat format = new() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        // A blank title draws nothing, and text is centred in a box inset 80 px on each side,
        // inside the 140 px bar.
        graphics.DrawString(string.IsNullOrWhiteSpace(title) ? string.Empty : title, font, white, new RectangleF(80, 20, Width - 160, 100), format);
    }

    private static bool DrawPhoto(Graphics graphics, string screenshotPath)
    {
        Rectangle frame = new(80, 190, 1080, 800);
        using SolidBrush card = new(AnnouncementTheme.Card);
        graphics.FillRectangle(card, frame);
        using Pen border = new(AnnouncementTheme.Gold, 8);
        graphics.DrawRectangle(border, frame);
        // The card and border are drawn even with no usable screenshot, so the panel always
        // appears, and false tells DrawCallouts to omit connectors.
        if (string.IsNullOrWhiteSpace(screenshotPath) || !File.Exists(screenshotPath)) return false;
        try
        {
            using Image image = Image.FromFile(screenshotPath);
            // The 16 px inset keeps the image clear of the 8 px border, giving an inner area of
            // 1048x768 at (96, 206).
            Rectangle inner = new(frame.X + 16, frame.Y + 16, frame.Width - 32, frame.Height - 32);
            graphics.DrawImage(image, Fit(image.Size, inner));
            return true;
        }
        catch (IOException) { return false; }
        catch (ArgumentException) { return false; }
        catch (OutOfMemoryException) { return false; }
    }

    private static void DrawCallouts(Graphics graphics, IReadOnlyList<SlideCallout> callouts, bool drewPhoto)
    {
        if (callouts == null || callouts.Count == 0) return;
        using Font labelFont = new(OutputFonts.SlideFace("Calibri"), 28f, FontStyle.Bold, GraphicsUnit.Pixel);
        using Font valueFont = new(OutputFonts.SlideFace("Calibri"), 36f, FontStyle.Regular, GraphicsUnit.Pixel);
        using SolidBrush ink = new(AnnouncementTheme.Ink);
        using SolidBrush muted = new(AnnouncementTheme.Muted);
        using SolidBrush card = new(AnnouncementTheme.Card);
        using Pen accent = new(AnnouncementTheme.Gold, 6);
        // Cards start at y=240 and step 220 (180 high plus a 40 gap), and skipped callouts do not
        // advance. The fourth card ends exactly at 1080, and a fifth would start at 1120, off the
        // canvas.
        int top = 240;
        foreach (SlideCallout callout in callouts)
        {
            if (callout == null || string.IsNullOrWhiteSpace(callout.Value)) continue;
            Rectangle box = new(1220, top, 620, 180);
            graphics.FillRectangle(card, box);
            graphics.DrawLine(accent, box.Left, box.Top, box.Left, box.Bottom);
            // The connector runs from the photo frame's right edge (80+1080=1160) to the card's
            // left edge at its vertical middle.
            if (drewPhoto) graphics.DrawLine(accent, 1160, box.Top + 90, box.Left, box.Top + 90);
            graphics.DrawString(callout.Label ?? string.Empty, labelFont, muted, new PointF(box.Left + 28, box.Top + 24));
            RectangleF valueBox = new(box.Left + 28, box.Top + 72, box.Width - 48, 80);
            // Drawing into a rectangle wraps long values and clips anything beyond the 572x80
            // area.
            graphics.DrawString(callout.Value, valueFont, ink, valueBox);
            top += 220;
        }
    }

    private static Rectangle Fit(Size image, Rectangle bounds)
    {
        // Zero-sized images would divide by zero, so the image is stretched to the full bounds
        // instead.
        if (image.Width <= 0 || image.Height <= 0) return bounds;
        // The smaller ratio keeps the aspect and may upscale, so a 262x384 image in 1048x768 gets
        // min(4, 2)=2. That gives 524x768 at x=96+(1048-524)/2=358.
        float scale = Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
        int width = Math.Max(1, (int)(image.Width * scale));
        int height = Math.Max(1, (int)(image.Height * scale));
        int x = bounds.X + (bounds.Width - width) / 2;
        int y = bounds.Y + (bounds.Height - height) / 2;
        return new Rectangle(x, y, width, height);
    }
}
