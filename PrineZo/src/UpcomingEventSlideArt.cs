/*
 * Draws fallback event cards with GDI. Render creates a bitmap and paints one of three gradient
 * backdrops. It then asks UpcomingEventSlideLayout for a band and two text boxes laid out on a
 * 960×540 slide, and scales them up to the bitmap. RenderCard splits one text into a title line
 * and detail lines and returns PNG bytes, while SaveSamples writes three fixed example cards to a
 * directory. The bitmap Render returns belongs to its caller, which here disposes it after saving.
 */
using System;
using System.IO;

// Font and Rectangle names are ambiguous between System.Drawing and WinForms.
// This service is GDI-only; never let either family win implicitly.
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Bitmap = System.Drawing.Bitmap;
using SizeF = System.Drawing.SizeF;
using StringAlignment = System.Drawing.StringAlignment;
using StringFormat = System.Drawing.StringFormat;
using StringFormatFlags = System.Drawing.StringFormatFlags;
using SystemFonts = System.Drawing.SystemFonts;
using Graphics = System.Drawing.Graphics;
using SolidBrush = System.Drawing.SolidBrush;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using StringTrimming = System.Drawing.StringTrimming;

namespace PrineZo;

/// <summary>
/// Deterministic text cards for fallback event slides, drawn with GDI only.
/// </summary>
public static class UpcomingEventSlideArt
{
    /// <summary>
    /// The gradient backdrops a card can be drawn on.
    /// </summary>
    public enum Backdrop
    {
        WarmHall,
        BusyLight,
        Night,
    }

    public static Bitmap Render(string title, string details,
        Backdrop backdrop, int width = 1920, int height = 1080)
    {
        // A width below 320 or a height below 180 is raised to that minimum.
        var bitmap = new Bitmap(Math.Max(320, width), Math.Max(180, height),
            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
        // The backdrop is painted first so the band and the text draw over it.
        DrawBackdrop(graphics, bitmap.Width, bitmap.Height, backdrop);
        // The factor comes from the width alone: 1920 gives 2.0 and 1280 gives about 1.33. The
        // same factor scales heights and font sizes, so vertical placement matches the layout
        // proportionally only on a 16:9 bitmap.
        var scale = bitmap.Width / 960f;
        // Both lines share one band; the layout is computed for a 960×540
        // slide and scaled to the bitmap.
        var placement = UpcomingEventSlideLayout.Place(960f, 540f, title, details);
        var band = Scale(placement.Band, scale);
        // Alpha 173 of 255 lets roughly a third of the backdrop show through the band.
        using var bandBrush = new SolidBrush(Color.FromArgb(173, UpcomingEventSlideLayout.BandColor));
        graphics.FillRectangle(bandBrush, band);
        // Title and details draw in their own boxes from the same placement. The title is bold,
        // and its font size is multiplied by the same factor as the boxes.
        DrawLine(graphics, title, Scale(placement.Title, scale),
            placement.TitleFont * scale, FontStyle.Bold);
        DrawLine(graphics, details, Scale(placement.Detail, scale),
            placement.DetailFont * scale, FontStyle.Regular);
        return bitmap;
    }

    /// <summary>
    /// Render sample PNGs of the three card backdrops into a directory.
    /// </summary>
    public static void SaveSamples(string directory)
    {
        Directory.CreateDirectory(directory);
        Save(directory, "fellowship-supper.png", "Fellowship supper",
            "Wednesday, October 14\n6:00 PM – 7:30 PM", Backdrop.WarmHall);
        Save(directory, "long-title.png", "Church-wide work day and lunch for every family",
            "Saturday, October 24, 9:00 AM – 1:00 PM\nMeet at the church", Backdrop.BusyLight);
        Save(directory, "youth-night.png", "Youth night",
            "Friday, October 16, 6:30 PM", Backdrop.Night);
    }

    /// <summary>
    /// A 1280×720 PNG card for the given text: the first line is the title and
    /// the rest are the details.
    /// </summary>
    /// <returns>the PNG bytes.</returns>
    public static byte[] RenderCard(string? text)
    {
        // The text's first line becomes the title and the remainder becomes the details. A width
        // of 1280 gives a layout scale of 1280/960, about 1.33.
        using var bitmap = Render(FirstLine(text), Rest(text), Backdrop.Night, 1280, 720);
        using var buffer = new MemoryStream();
        // The bitmap and the stream are disposed when the method returns, so only the copied byte
        // array survives.
        bitmap.Save(buffer, System.Drawing.Imaging.ImageFormat.Png);
        return buffer.ToArray();
    }

    static void Save(string directory, string name, string title, string details,
        Backdrop backdrop)
    {
        using var bitmap = Render(title, details, backdrop);
        // Each sample bitmap is disposed right after it is written.
        bitmap.Save(Path.Combine(directory, name), System.Drawing.Imaging.ImageFormat.Png);
    }

    static void DrawBackdrop(Graphics graphics, int width, int height,
        Backdrop backdrop)
    {
        // Each backdrop has a start and end color. Any value other than BusyLight or Night,
        // WarmHall included, takes the last pair.
        var from = backdrop switch
        {
            Backdrop.BusyLight => Color.FromArgb(255, 236, 210),
            Backdrop.Night => Color.FromArgb(18, 28, 58),
            _ => Color.FromArgb(92, 48, 28),
        };
        var to = backdrop switch
        {
            Backdrop.BusyLight => Color.FromArgb(120, 168, 196),
            Backdrop.Night => Color.FromArgb(8, 10, 20),
            _ => Color.FromArgb(214, 146, 62),
        };
        // At 70° the gradient runs mostly downward and slightly across the bitmap.
        using var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(
            new Rectangle(0, 0, width, height), from, to, 70f);
        graphics.FillRectangle(gradient, 0, 0, width, height);
        using var accent = new SolidBrush(backdrop == Backdrop.BusyLight
            ? Color.FromArgb(180, 255, 255, 255)
            : Color.FromArgb(90, 255, 220, 160));
        // The accent ellipse is centered at half the width and 55% of the height (0.28 + 0.44/2
        // and 0.34 + 0.42/2).
        graphics.FillEllipse(accent, width * 0.28f, height * 0.34f,
            width * 0.44f, height * 0.42f);
        using var secondary = new SolidBrush(backdrop == Backdrop.Night
            ? Color.FromArgb(160, 255, 196, 80)
            : Color.FromArgb(140, 20, 60, 90));
        // Two smaller ellipses share the secondary brush and sit low on the left and right, so
        // both have the same tint.
        graphics.FillEllipse(secondary, width * 0.08f, height * 0.55f,
            width * 0.22f, height * 0.28f);
        graphics.FillEllipse(secondary, width * 0.70f, height * 0.50f,
            width * 0.24f, height * 0.30f);
    }

    // Both lines share one tint; size is the emphasis
    static void DrawLine(Graphics graphics, string text, RectangleF box,
        float fontSize, FontStyle style)
    {
        // Blank text, or a box under 4 pixels in either direction, draws nothing.
        if (string.IsNullOrWhiteSpace(text) || box.Width < 4 || box.Height < 4) return;
        // Pixel units make the scaled size map straight to bitmap pixels. Any size below 8 is
        // raised to 8.
        using var font = new Font("Segoe UI", Math.Max(8f, fontSize), style,
            GraphicsUnit.Pixel);
        using var brush = new SolidBrush(UpcomingEventSlideLayout.CaptionColor);
        // Centered horizontally, starting at the top of the box.
        using var format = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Near,
            Trimming = StringTrimming.Word,
        };
        // Text that does not fit the box is cut at a word boundary instead of overflowing it.
        graphics.DrawString(text.Trim(), font, brush, box, format);
    }

    /// <summary>
    /// Multiplies every edge by one factor. At scale 2, a box at 100,50 sized 200×40 becomes a box
    /// at 200,100 sized 400×80.
    /// </summary>
    static RectangleF Scale(UpcomingEventSlideLayout.Box box, float scale) =>
        new(box.Left * scale, box.Top * scale, box.Width * scale, box.Height * scale);

    static string FirstLine(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;
        // The index found after folding CRLF to LF also fits the original text, because no line
        // break comes before it. "Youth night\r\nFriday" gives "Youth night".
        var newlineIndex = text.Replace("\r\n", "\n").IndexOf('\n');
        return newlineIndex >= 0 ? text[..newlineIndex].Trim() : text.Trim();
    }

    static string Rest(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;
        var normalized = text.Replace("\r\n", "\n");
        var newlineIndex = normalized.IndexOf('\n');
        // Returns everything after the first break, trimmed. "Youth night\r\nFriday\r\nHall" gives
        // "Friday\nHall", and single-line text gives an empty string.
        return newlineIndex >= 0 ? normalized[(newlineIndex + 1)..].Trim() : string.Empty;
    }
}
