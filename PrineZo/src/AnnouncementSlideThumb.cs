// PrineZo - ANNOUNCEMENT SLIDE THUMBNAIL RENDERER
//
// One place draws what an announcement slide looks like: a title band over a
// photo, or the church-contact slide's header over a framed card, placed by
// the shared UpcomingEventSlideLayout resolver.
namespace PrineZo;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Path = System.IO.Path;

/// <summary>
/// Draws announcement thumbnails in one of two styles. Render sizes the canvas and then hands it to
/// DrawBand for photo slides or to DrawChurch for church-contact slides. ImageFrom turns stored
/// bytes into a photo that these renderers can draw.
/// </summary>
public static class AnnouncementSlideThumb
{
    // 16:9.
    public const int Width = 640;
    public const int Height = 360;

    /// <summary>
    /// Draws one thumbnail. The title box's band is tinted with alpha so the
    /// photo shows through behind the caption, and the photo fills the frame
    /// by cover-cropping.
    /// </summary>
    public static Bitmap Render(string? title, string? detail, Image? photo, bool churchContact, int width = Width, int height = Height)
    {
        // The requested size is clamped to at least 160x90. A height more than 8 units off 16:9 is
        // replaced, so 640x400 gives |5760-6400| = 640 and the height becomes 640*9/16 = 360.
        var w = Math.Max(160, width);
        var h = Math.Max(90, height);
        if (Math.Abs(w * 9 - h * 16) > 8) { h = Math.Max(90, w * 9 / 16); }

        // The caller owns the returned bitmap. It is disposed here only when drawing throws, and
        // the exception is rethrown.
        var bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        try
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                if (churchContact)
                {
                    DrawChurch(graphics, w, h, title, photo);
                }
                else
                {
                    DrawBand(graphics, w, h, title, detail, photo);
                }
                return bitmap;
            }
        }
        catch
        {
            bitmap.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Rebuilds an image from bytes, detached from the source stream. Returns
    /// null for bytes that are not an image.
    /// </summary>
    public static Image? ImageFrom(byte[]? data)
    {
        if (data is null || data.Length == 0) { return null; }
        try
        {
            // Copying into a new Bitmap detaches the pixels from the stream. GDI+ images from
            // FromStream need their stream alive, and this stream closes on return.
            using var stream = new MemoryStream(data, writable: false);
            using var decoded = Image.FromStream(stream, useEmbeddedColorManagement: false, validateImageData: false);
            return new Bitmap(decoded);
        }
        catch (ArgumentException) { return null; }
        catch (OutOfMemoryException) { return null; }
    }

    // --- Title band slide ----------------------------------------------------

    private static void DrawBand(Graphics graphics, int width, int height, string? title, string? detail, Image? photo)
    {
        // The base fill shows wherever no photo covers the frame.
        using var fill = new SolidBrush(UpcomingEventSlideLayout.BandColor);
        graphics.FillRectangle(fill, 0, 0, width, height);
        if (photo is not null) { DrawCover(graphics, photo, new Rectangle(0, 0, width, height)); }

        var placement = UpcomingEventSlideLayout.Place(width, height, title, detail);
        // The band alpha is round(255*0.68) = 173.
        const float bandOpacity = 0.68f;
        var alpha = (int)Math.Round(255 * bandOpacity);
        using var band = new SolidBrush(Color.FromArgb(alpha, UpcomingEventSlideLayout.BandColor));
        graphics.FillRectangle(band, Box(placement.Band));
        DrawLine(graphics, title, Box(placement.Title), placement.TitleFont, FontStyle.Bold);
        DrawLine(graphics, detail, Box(placement.Detail), placement.DetailFont, FontStyle.Regular);
    }

    private static void DrawCover(Graphics graphics, Image photo, Rectangle dest)
    {
        if (photo.Width < 1 || photo.Height < 1 || dest.Width < 1 || dest.Height < 1) { return; }
        // Cover scaling uses the larger ratio, so the photo fills both dimensions. A 1000x1000
        // photo in a 640x360 frame scales by 0.64 to 640x640 and sits at y = -140.
        var scale = Math.Max((float)dest.Width / photo.Width, (float)dest.Height / photo.Height);
        var sw = photo.Width * scale;
        var sh = photo.Height * scale;
        var x = dest.X + (dest.Width - sw) / 2f;
        var y = dest.Y + (dest.Height - sh) / 2f;
        // The clip trims the overflow that cover scaling leaves outside dest. ResetClip then frees
        // later drawing from it.
        graphics.SetClip(dest);
        graphics.DrawImage(photo, x, y, sw, sh);
        graphics.ResetClip();
    }

    private static void DrawLine(Graphics graphics, string? text, RectangleF box, float fontSize, FontStyle style)
    {
        // Blank text, or a box narrower or shorter than 4 units, draws nothing.
        if (string.IsNullOrWhiteSpace(text) || box.Width < 4 || box.Height < 4) { return; }
        // A pixel-unit font follows the layout's sizes directly, with a floor of 8.
        using var font = new Font("Segoe UI", Math.Max(8, fontSize), style, GraphicsUnit.Pixel);
        using var brush = new SolidBrush(UpcomingEventSlideLayout.CaptionColor);
        using var format = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Near,
            Trimming = StringTrimming.EllipsisWord,
        };
        graphics.DrawString(text.Trim(), font, brush, box, format);
    }

    private static RectangleF Box(UpcomingEventSlideLayout.Box box)
        => new RectangleF(box.Left, box.Top, box.Width, box.Height);

    // --- Church contact slide ----------------------------------------------

    /// <summary>
    /// The church contact slide: a navy header across the top holding the
    /// title in bold white, a gold hairline below it, and a gold-bordered card
    /// frame with the photo fitted inside.
    /// </summary>
    private static void DrawChurch(Graphics graphics, int width, int height, string? title, Image? photo)
    {
        // Scales map the 1920x1080 design coordinates onto the canvas. At 640x360 both factors are
        // 1/3, and width uses the horizontal factor while heights use the vertical one.
        var scale = width / 1920f;
        var heightScale = height / 1080f;
        graphics.Clear(AnnouncementTheme.Page);

        var headerHeight = Math.Max(18, (int)Math.Round(UpcomingEventSlideLayout.ContactHeaderHeight * heightScale));
        using (var navy = new SolidBrush(AnnouncementTheme.Navy)) { graphics.FillRectangle(navy, 0, 0, width, headerHeight); }
        // The hairline starts at headerHeight, directly below the header, and is at least 2 pixels
        // tall.
        using (var gold = new SolidBrush(AnnouncementTheme.Gold)) { graphics.FillRectangle(gold, 0, headerHeight, width, Math.Max(2, (int)Math.Round(UpcomingEventSlideLayout.ContactHairlineHeight * heightScale))); }

        using var font = new Font("Segoe UI", Math.Max(10, UpcomingEventSlideLayout.ContactFontSize * heightScale), FontStyle.Bold, GraphicsUnit.Pixel);
        using var white = new SolidBrush(Color.White);
        using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisWord };

        // An inner margin keeps the words off the header's edges.
        graphics.DrawString(title ?? string.Empty, font, white, new RectangleF(8, 0, width - 16, headerHeight), format);

        // The frame's left and width scale horizontally and its top and height vertically. Width
        // and height are each at least 20.
        var frame = new Rectangle(
            (int)Math.Round(UpcomingEventSlideLayout.ContactFrameLeft * scale),
            (int)Math.Round(UpcomingEventSlideLayout.ContactFrameTop * heightScale),
            Math.Max(20, (int)Math.Round(UpcomingEventSlideLayout.ContactFrameWidth * scale)),
            Math.Max(20, (int)Math.Round(UpcomingEventSlideLayout.ContactFrameHeight * heightScale)));

        // Fit: the picture never spills the frame.
        using var cardFill = new SolidBrush(AnnouncementTheme.Card);
        graphics.FillRectangle(cardFill, frame);
        // The border pen is at least 2 pixels wide.
        using var border = new Pen(AnnouncementTheme.Gold, Math.Max(2, UpcomingEventSlideLayout.ContactFrameBorder * heightScale));
        graphics.DrawRectangle(border, frame);
        // Without a photo the empty bordered card is the final result.
        if (photo is null) { return; }

        // A 4-pixel inset keeps the photo inside the gold border.
        var inner = new Rectangle(frame.X + 4, frame.Y + 4, Math.Max(1, frame.Width - 8), Math.Max(1, frame.Height - 8));
        graphics.DrawImage(photo, Fit(photo.Size, inner));
    }

    /// <summary>
    /// Fit uses the smaller ratio, so the whole image shows, centered. A 1000x500 image in 400x300
    /// bounds scales by 0.4 to 400x200, offset 50 down.
    /// </summary>
    private static Rectangle Fit(Size image, Rectangle bounds)
    {
        // A zero-sized image has no ratio and simply takes the full bounds.
        if (image.Width < 1 || image.Height < 1) { return bounds; }
        var scale = Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height);
        var width = Math.Max(1, (int)Math.Round(image.Width * scale));
        var height = Math.Max(1, (int)Math.Round(image.Height * scale));
        return new Rectangle(bounds.X + (bounds.Width - width) / 2, bounds.Y + (bounds.Height - height) / 2, width, height);
    }
}
