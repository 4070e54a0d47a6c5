using System.Drawing;
using System.Drawing.Imaging;

namespace PrineZo;

/// <summary>
/// What the worship background draws behind a slide: the song's backdrop filling the
/// frame with the slide held in front of it, plus the rules for whether the background
/// video keeps running.
///
/// Pure geometry and decisions, kept out of the window so they can be tested.
/// </summary>
public static class PresenterHandoff
{
    /// <summary>
    /// The frame at fullscreen: <paramref name="backdrop"/> filling it edge to edge,
    /// <paramref name="slide"/> held in the middle at its own shape and never cropped.
    /// A null slide leaves the backdrop on its own; a null backdrop draws the slide alone.
    /// </summary>
    public static Bitmap Compose(Image? backdrop, Image? slide, int width, int height)
    {
        int w = Math.Max(1, width);
        int h = Math.Max(1, height);
        // Premultiplied ARGB is the format GDI+ draws fastest. The caller owns the returned bitmap
        // and must dispose it.
        var composed = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using Graphics graphics = Graphics.FromImage(composed);
        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        var bounds = new Rectangle(0, 0, w, h);

        if (backdrop is not null)
        {
            DrawCover(graphics, backdrop, bounds);
        }

        if (slide is not null)
        {
            DrawContain(graphics, slide, bounds);
        }

        return composed;
    }

    /// <summary>
    /// Fills <paramref name="bounds"/> completely, cropping what overflows — the backdrop
    /// is framing for the line, so its edges give first.
    /// </summary>
    public static void DrawCover(Graphics graphics, Image image, Rectangle bounds)
    {
        if (bounds.Width < 1 || bounds.Height < 1 || image.Width < 1 || image.Height < 1)
        {
            return;
        }

        // The larger of the two ratios makes both sides cover the frame. Example: a 1000×500 image
        // in a 1920×1080 frame scales by 2.16 to 2160×1080, and 120 px is cut from each side.
        float scale = Math.Max(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
        // Rounding up keeps a one-pixel gap from showing at the edges.
        int drawWidth = Math.Max(1, (int)Math.Ceiling(image.Width * scale));
        int drawHeight = Math.Max(1, (int)Math.Ceiling(image.Height * scale));
        // A negative offset centres the image, so the overflow is cropped equally on both sides.
        var at = new Rectangle(
            bounds.X + ((bounds.Width - drawWidth) / 2),
            bounds.Y + ((bounds.Height - drawHeight) / 2),
            drawWidth,
            drawHeight);
        graphics.DrawImage(image, at);
    }

    /// <summary>
    /// Fits <paramref name="image"/> inside <paramref name="bounds"/> whole and centred,
    /// leaving the backdrop to fill what it cannot.
    /// </summary>
    public static void DrawContain(Graphics graphics, Image image, Rectangle bounds)
    {
        if (bounds.Width < 1 || bounds.Height < 1 || image.Width < 1 || image.Height < 1)
        {
            return;
        }

        // The smaller ratio keeps the whole slide visible. Example: 1600×1200 in 1920×1080 scales
        // by 0.9 to 1440×1080, with 240 px of bars each side.
        float scale = Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
        // Truncation here makes sure the slide never spills past the bounds.
        int drawWidth = Math.Max(1, (int)(image.Width * scale));
        int drawHeight = Math.Max(1, (int)(image.Height * scale));
        var at = new Rectangle(
            bounds.X + ((bounds.Width - drawWidth) / 2),
            bounds.Y + ((bounds.Height - drawHeight) / 2),
            drawWidth,
            drawHeight);
        graphics.DrawImage(image, at);
    }

    /// <summary>
    /// The local video file the look uses as its background. Empty when the look
    /// carries no video.
    /// </summary>
    public static string VideoBackground(WorshipSlideLook? look)
    {
        if (look is null)
        {
            return string.Empty;
        }

        return WorshipSlideBackground.IsVideo(look, out _)
            ? WorshipSlideBackground.LocalFile(look)
            : string.Empty;
    }

    /// <summary>
    /// Whether the video already playing is the one the next frame wants, so it should
    /// be left running rather than started again from the beginning.
    /// </summary>
    public static bool KeepRunningVideo(string playing, string next)
    {
        // An empty name on either side never matches, so a missing path always restarts the
        // player.
        if (string.IsNullOrWhiteSpace(playing) || string.IsNullOrWhiteSpace(next))
        {
            return false;
        }

        // Paths are compared without regard to case or surrounding spaces.
        return string.Equals(playing.Trim(), next.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Whether the background player should stay up for this handoff: the look has a
    /// video, the next item is video, audio or web, or it is a countdown with a video.
    /// </summary>
    public static bool PlayerStaysUp(
        string nextMode,
        bool lookVideo,
        bool countdownVideo)
    {
        if (lookVideo)
        {
            return true;
        }

        // The modes are compared exactly, including case.
        if (string.Equals(nextMode, "video", StringComparison.Ordinal)
            || string.Equals(nextMode, "audio", StringComparison.Ordinal)
            || string.Equals(nextMode, "web", StringComparison.Ordinal))
        {
            return true;
        }

        return countdownVideo && string.Equals(nextMode, "countdown", StringComparison.Ordinal);
    }
}
