/*
 * Paints a 1920×1080 PNG with a navy header band and gold rule holding the title and date line,
 * then three equal cards for events, serving and contact, and saves it to the given path. TryWrite
 * returns false rather than throwing for missing content, a path with no folder, or the listed I/O
 * and GDI+ failures. It returns true only if the file exists after saving. MakeFont sizes every
 * font in pixels, so the layout numbers are bitmap pixels.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>Paints the closing slide as a PNG the presentation engine can show, and nothing else.</summary>
public static class ClosingSlideArt
{
    public const int Width = 1920;
    public const int Height = 1080;

    public static bool TryWrite(ClosingSlideContent? content, string destinationPath)
    {
        if (content == null || string.IsNullOrWhiteSpace(destinationPath)) return false;
        var folder = Path.GetDirectoryName(destinationPath);
        // A bare file name has no directory part, so it is refused here instead of being written
        // to the working folder.
        if (string.IsNullOrWhiteSpace(folder)) return false;

        try
        {
            Directory.CreateDirectory(folder);
            using var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            using var graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            graphics.Clear(AnnouncementTheme.Page);

            DrawHeader(graphics, content.Title, content.DateLine);
            DrawColumn(graphics, 48, content.EventsTitle, content.Events);
            DrawColumn(graphics, 672, content.ServingTitle, content.Serving);
            DrawColumn(graphics, 1296, content.ContactTitle, content.Contact);

            bitmap.Save(destinationPath, ImageFormat.Png);
            return File.Exists(destinationPath);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or ExternalException)
        {
            // Only these exception types become false; any other exception still reaches the
            // caller.
            return false;
        }
    }

    static void DrawHeader(Graphics graphics, string title, string dateLine)
    {
        using var band = new SolidBrush(AnnouncementTheme.Navy);
        // The band covers rows 0 to 168 and the gold rule rows 168 to 178. The title box spans 16
        // to 106 and the date box 100 to 152, both inset 48 on each side.
        graphics.FillRectangle(band, 0, 0, Width, 168);
        using var rule = new SolidBrush(AnnouncementTheme.Gold);
        graphics.FillRectangle(rule, 0, 168, Width, 10);

        using var titleFont = MakeFont(56f, FontStyle.Bold);
        using var dateFont = MakeFont(32f, FontStyle.Regular);
        using var ink = new SolidBrush(Color.White);
        // Text too long for its box is cut with an ellipsis instead of running past the band.
        var headerFormat = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter
        };
        graphics.DrawString(title ?? string.Empty, titleFont, ink, new RectangleF(48, 16, Width - 96, 90), headerFormat);
        graphics.DrawString(dateLine ?? string.Empty, dateFont, ink, new RectangleF(48, 100, Width - 96, 52), headerFormat);
    }

    static void DrawColumn(Graphics graphics, int left, string heading, IReadOnlyList<string>? lines)
    {
        // Three 576-wide cards at 48, 672 and 1296 leave 48-pixel gaps and margins (1296 + 576 =
        // 1872, 48 short of 1920). Each card runs from 214 down to 1024.
        var column = new Rectangle(left, 214, 576, 810);
        using (var card = new SolidBrush(AnnouncementTheme.Card))
            graphics.FillRectangle(card, column);
        using (var edge = new Pen(AnnouncementTheme.Gold, 8f))
            graphics.DrawLine(edge, column.Left, column.Top, column.Left, column.Bottom);

        using var headingFont = MakeFont(32f, FontStyle.Bold);
        using var itemFont = MakeFont(26f, FontStyle.Regular);
        using var itemInk = new SolidBrush(AnnouncementTheme.Ink);
        using var headingInk = new SolidBrush(AnnouncementTheme.Navy);
        // The 24-pixel inset clears the 8-pixel gold edge. Subtracting 40 from the width leaves 16
        // pixels of padding on the right.
        var textLeft = column.Left + 24;
        var textWidth = column.Width - 40;

        graphics.DrawString(heading ?? string.Empty, headingFont, headingInk, new RectangleF(textLeft, column.Top + 16, textWidth, 48));

        float y = column.Top + 80;
        foreach (var line in lines ?? Array.Empty<string>())
        {
            // Blank lines are skipped. Once y passes 40 above the card bottom (984), every
            // remaining line is dropped, because y only grows.
            if (string.IsNullOrWhiteSpace(line) || y > column.Bottom - 40) continue;
            var measured = graphics.MeasureString(line, itemFont, textWidth);
            // Each row is at least 56 pixels tall. A line measuring 30 gets 56, and one wrapping
            // to 70 gets 86.
            var lineHeight = Math.Max(56f, measured.Height + 16f);
            graphics.DrawString(line, itemFont, itemInk, new RectangleF(textLeft, y, textWidth, lineHeight));
            y += lineHeight;
        }
    }

    static Font MakeFont(float pixels, FontStyle style)
    {
        // Families are tried in order, and any that throw ArgumentException are skipped.
        // GenericSansSerif is the last resort if every one fails.
        string[] families = { OutputFonts.SlideFace("Calibri"), "Segoe UI", "DejaVu Sans", "Liberation Sans", "Arial" };
        foreach (var family in families)
        {
            try { return new Font(family, pixels, style, GraphicsUnit.Pixel); }
            catch (ArgumentException) { }
        }
        return new Font(FontFamily.GenericSansSerif, pixels, style, GraphicsUnit.Pixel);
    }
}
