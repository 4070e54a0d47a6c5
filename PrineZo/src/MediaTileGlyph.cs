/*
 * Classifies a media library item into a short glyph key and paints a matching white-on-dark icon
 * for that key. Classify checks the item's Kind first, then its file name, storage location and
 * source address, and returns one of the string constants below. Paint and ToolTipKey take that
 * key back, so a value from Classify is what both expect. The private helpers share one way of
 * reading addresses: only absolute http or https URIs count, hosts are lowercased before matching,
 * and extensions come from the URI path rather than the raw string.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineZo;

/// <summary>
/// Draws the type mark of a library item.
/// </summary>
public static class MediaTileGlyph
{
    /// <summary>The icon's face: a near-black painted behind every mark.</summary>
    public static readonly Color Face = Color.FromArgb(15, 23, 42);

    /// <summary>The glyph's own mark: white.</summary>
    public static readonly Color Mark = Color.White;

    /// <summary>
    /// Glyph keys returned by Classify and switched on by Paint and ToolTipKey, so a new key needs
    /// a case in both switches or it falls to their default.
    /// </summary>
    public const string Video = "video";
    public const string Photo = "photo";
    public const string BackgroundVideo = "background-video";
    public const string BackgroundStill = "background-still";
    public const string Logo = "logo";
    public const string Diagram = "diagram";
    public const string Map = "map";
    public const string Slides = "slides";
    public const string Stream = "stream";
    public const string Website = "website";
    public const string Social = "social";
    public const string Print = "print";
    public const string Other = "other";

    /// <summary>Resolves the glyph key, from kind first and from what the file is second.</summary>
    public static string Classify(MediaItem item)
    {
        // A null item gets the generic mark rather than throwing.
        if (item == null)
            return Other;

        // Kind comparisons ignore case, and a Background is split further by whether the item is a
        // video.
        if (string.Equals(item.Kind, "Background", StringComparison.OrdinalIgnoreCase))
            return MediaShape.IsVideo(item) ? BackgroundVideo : BackgroundStill;
        if (string.Equals(item.Kind, "Photo", StringComparison.OrdinalIgnoreCase))
            return Photo;
        if (string.Equals(item.Kind, "Logo", StringComparison.OrdinalIgnoreCase))
            return Logo;
        if (string.Equals(item.Kind, "Diagram", StringComparison.OrdinalIgnoreCase))
            return Diagram;
        if (string.Equals(item.Kind, "Map", StringComparison.OrdinalIgnoreCase))
            return Map;

        // For the remaining kinds the mark is decided by the file or the address.
        string target = First(item.FileName, item.StorageLocation, item.SourceUrl);
        // Slides and Print are tested before the host checks, so a .pptx or .pdf address on a
        // social or streaming host keeps its document mark.
        if (IsSlides(target))
            return Slides;
        if (IsPrint(target))
            return Print;
        // The social test looks only at the source and storage addresses, because a file name has
        // no host.
        if (IsSocial(item.SourceUrl) || IsSocial(item.StorageLocation))
            return Social;
        // Stream comes before Video, so a YouTube address on an item whose Kind is "Video" still
        // gets the stream mark.
        if (IsStream(item))
            return Stream;
        if (string.Equals(item.Kind, "Video", StringComparison.OrdinalIgnoreCase)
            || MediaShape.IsVideo(item))
            return Video;
        // An http or https address that is not a media or document file counts as a website; this
        // sits after the video test, so a page still yields to a video Kind.
        if (IsWebsite(item.SourceUrl) || IsWebsite(item.StorageLocation))
            return Website;
        // Image files get the photo mark here even when their Kind is not Photo; anything left
        // over is Other.
        if (MediaImagePrep.IsImageFile(item.FileName) || MediaImagePrep.IsImageFile(item.StorageLocation))
            return Photo;
        return Other;
    }

    /// <summary>The tooltip key for a glyph.</summary>
    public static string ToolTipKey(string kind)
    {
        // Any key outside the list, including null, gets the Other tooltip; BackgroundStill maps
        // to a key named BackgroundImage.
        return kind switch
        {
            Video => "Media_KindVideo_ToolTip",
            Photo => "Media_KindPhoto_ToolTip",
            BackgroundVideo => "Media_KindBackgroundVideo_ToolTip",
            BackgroundStill => "Media_KindBackgroundImage_ToolTip",
            Logo => "Media_KindLogo_ToolTip",
            Diagram => "Media_KindDiagram_ToolTip",
            Map => "Media_KindMap_ToolTip",
            Slides => "Media_KindSlides_ToolTip",
            Stream => "Media_KindStream_ToolTip",
            Website => "Media_KindWebsite_ToolTip",
            Social => "Media_KindSocial_ToolTip",
            Print => "Media_KindPrint_ToolTip",
            _ => "Media_KindOther_ToolTip"
        };
    }

    /// <summary>
    /// Paints the glyph, sized for <paramref name="bounds"/>.
    /// </summary>
    public static void Paint(Graphics graphics, Rectangle bounds, string kind)
    {
        // Bounds under 8 pixels on either side draw nothing, not even the face.
        if (graphics == null || bounds.Width < 8 || bounds.Height < 8)
            return;

        // The face and the outer border are painted for every key, so an unknown key still shows a
        // framed icon.
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        using (SolidBrush face = new SolidBrush(Face))
            graphics.FillRectangle(face, bounds);
        using Pen mark = new Pen(Mark, 2);

        // The 2-pixel pen is inset by 1 and shrunk by 3 so its stroke stays inside bounds; for a
        // 32x32 tile at 0,0 the frame runs from (1,1) with size 29x29.
        graphics.DrawRectangle(mark, bounds.X + 1, bounds.Y + 1, bounds.Width - 3, bounds.Height - 3);

        // The drawing box sits 5 pixels inside bounds on each side, never smaller than 8; a 32x32
        // tile at 0,0 gives the box (5,5) sized 22x22.
        Rectangle box = new Rectangle(bounds.X + 5, bounds.Y + 5, Math.Max(8, bounds.Width - 10), Math.Max(8, bounds.Height - 10));
        using SolidBrush fill = new SolidBrush(Mark);
        using Pen stroke = new Pen(Mark, 1.6f);

        switch (kind)
        {
            case Video:
                FillPlay(graphics, fill, box);
                break;
            // A framed play triangle, shrunk 3 pixels per side so it clears the frame.
            case BackgroundVideo:
                graphics.DrawRectangle(stroke, box);
                FillPlay(graphics, fill, Rectangle.Inflate(box, -3, -3));
                break;
            // A picture frame with a small sun at top right and a triangular peak rising from the
            // bottom edge to the centre.
            case Photo:
                graphics.DrawRectangle(stroke, box);
                graphics.FillEllipse(fill, box.Right - 7, box.Y + 2, 4, 4);
                graphics.FillPolygon(fill, new[]
                {
                    new Point(box.X + 2, box.Bottom - 2),
                    new Point(box.X + box.Width / 2, box.Y + box.Height / 2),
                    new Point(box.Right - 2, box.Bottom - 2)
                });
                break;
            case BackgroundStill:
                graphics.DrawRectangle(stroke, box);
                graphics.DrawLine(stroke, box.X + 2, box.Y + box.Height / 2, box.Right - 2, box.Y + box.Height / 2);
                graphics.FillEllipse(fill, box.X + 3, box.Y + 3, 4, 4);
                break;
            // A ring with a 5-pixel dot near its centre.
            case Logo:
                graphics.DrawEllipse(stroke, box);
                graphics.FillEllipse(fill, box.X + box.Width / 2 - 2, box.Y + box.Height / 2 - 2, 5, 5);
                break;
            // Diagram and Social draw the same three linked nodes.
            case Diagram:
                DrawNodes(graphics, fill, stroke, box);
                break;
            // A map pin: a round head across the top half and a triangle pointing down to the
            // bottom edge.
            case Map:
                graphics.FillEllipse(fill, box.X + 3, box.Y, box.Width - 6, box.Height / 2);
                graphics.FillPolygon(fill, new[]
                {
                    new Point(box.X + 4, box.Y + box.Height / 3),
                    new Point(box.Right - 4, box.Y + box.Height / 3),
                    new Point(box.X + box.Width / 2, box.Bottom - 1)
                });
                break;
            // Two offset sheets; the front one is first filled with the face colour so the back
            // sheet's lines are hidden where they overlap.
            case Slides:
                Rectangle back = new Rectangle(box.X + 3, box.Y, box.Width - 3, box.Height - 4);
                Rectangle front = new Rectangle(box.X, box.Y + 4, box.Width - 3, box.Height - 4);
                graphics.DrawRectangle(stroke, back);
                using (SolidBrush cover = new SolidBrush(Face))
                    graphics.FillRectangle(cover, front);
                graphics.DrawRectangle(stroke, front);
                break;
            // A play triangle inside a ring, shrunk 4 pixels per side.
            case Stream:
                graphics.DrawEllipse(stroke, box);
                FillPlay(graphics, fill, Rectangle.Inflate(box, -4, -4));
                break;
            // A globe: an outer ring, a narrower ring for the meridian and a horizontal equator
            // line.
            case Website:
                graphics.DrawEllipse(stroke, box);
                graphics.DrawEllipse(stroke, box.X + box.Width / 4, box.Y, box.Width / 2, box.Height);
                graphics.DrawLine(stroke, box.X + 1, box.Y + box.Height / 2, box.Right - 1, box.Y + box.Height / 2);
                break;
            case Social:
                DrawNodes(graphics, fill, stroke, box);
                break;
            // A printer: a body with a short paper tray standing above it.
            case Print:
                graphics.DrawRectangle(stroke, box.X, box.Y + 4, box.Width, box.Height - 5);
                graphics.DrawRectangle(stroke, box.X + 3, box.Y, box.Width - 6, 5);
                break;
            // Other and any unknown key get three small dots on the box's middle row.
            default:
                int dot = box.Y + box.Height / 2 - 2;
                graphics.FillEllipse(fill, box.X + 1, dot, 3, 3);
                graphics.FillEllipse(fill, box.X + box.Width / 2 - 1, dot, 3, 3);
                graphics.FillEllipse(fill, box.Right - 4, dot, 3, 3);
                break;
        }
    }

    /// <summary>
    /// Draws a right-pointing triangle inside box; for a 22x22 box at (5,5) left is 9, top is 8,
    /// width 13 and height 14, giving points (9,8), (9,22) and (22,15).
    /// </summary>
    private static void FillPlay(Graphics graphics, Brush brush, Rectangle box)
    {
        // Boxes under 4 pixels draw nothing; the 4-pixel minimums below keep the triangle visible
        // in small boxes.
        if (box.Width < 4 || box.Height < 4)
            return;
        int left = box.X + box.Width / 5;
        int top = box.Y + box.Height / 6;
        int width = Math.Max(4, box.Width * 3 / 5);
        int height = Math.Max(4, box.Height * 2 / 3);
        graphics.FillPolygon(brush, new[]
        {
            new Point(left, top),
            new Point(left, top + height),
            new Point(left + width, top + height / 2)
        });
    }

    /// <summary>
    /// Draws a 4-pixel node at the middle of the left edge and at the top-right and bottom-right
    /// corners, with lines from the left node to the other two through their centres.
    /// </summary>
    private static void DrawNodes(Graphics graphics, Brush brush, Pen pen, Rectangle box)
    {
        Rectangle left = new Rectangle(box.X, box.Y + box.Height / 2 - 2, 4, 4);
        Rectangle right = new Rectangle(box.Right - 4, box.Y, 4, 4);
        Rectangle lower = new Rectangle(box.Right - 4, box.Bottom - 4, 4, 4);
        graphics.DrawLine(pen, left.X + 2, left.Y + 2, right.X + 2, right.Y + 2);
        graphics.DrawLine(pen, left.X + 2, left.Y + 2, lower.X + 2, lower.Y + 2);
        graphics.FillEllipse(brush, left);
        graphics.FillEllipse(brush, right);
        graphics.FillEllipse(brush, lower);
    }

    /// <summary>
    /// Returns the first value that is not null or blank, or an empty string when every value is.
    /// </summary>
    private static string First(params string[] values)
    {
        foreach (string value in values)
            if (!string.IsNullOrWhiteSpace(value))
                return value;
        return string.Empty;
    }

    private static bool IsSlides(string path)
    {
        string ext = Extension(path);
        return ext == ".ppt" || ext == ".pptx" || ext == ".pps" || ext == ".ppsx"
               || ext == ".odp" || ext == ".key";
    }

    private static bool IsPrint(string path) => Extension(path) == ".pdf";

    /// <summary>
    /// The host is lowercased by TryHost, which is why ordinal matching is enough here.
    /// </summary>
    private static bool IsSocial(string url)
    {
        if (!TryHost(url, out string host))
            return false;
        // The x.com test is exact or by subdomain, so a host such as box.com, which merely ends in
        // x.com, is not taken as social.
        return host.Contains("facebook.", StringComparison.Ordinal)
               || host.Contains("instagram.", StringComparison.Ordinal)
               || host.Contains("tiktok.", StringComparison.Ordinal)
               || host.Contains("twitter.", StringComparison.Ordinal)
               || host.Contains("linkedin.", StringComparison.Ordinal)
               || host.Equals("x.com", StringComparison.Ordinal) || host.EndsWith(".x.com", StringComparison.Ordinal)
               || host.Contains("threads.net", StringComparison.Ordinal);
    }

    private static bool IsStream(MediaItem item)
    {
        // MIME types containing mpegurl or dash name HLS and DASH playlists.
        string mime = item.MimeType ?? string.Empty;
        if (mime.Contains("mpegurl", StringComparison.OrdinalIgnoreCase)
            || mime.Contains("dash", StringComparison.OrdinalIgnoreCase))
            return true;
        string ext = Extension(First(item.FileName, item.StorageLocation, item.SourceUrl));
        if (ext == ".m3u8" || ext == ".m3u")
            return true;
        // The host comes from the source address when it parses, otherwise from the storage
        // location; if neither is an http or https address the item is not a stream.
        if (!TryHost(item.SourceUrl, out string host) && !TryHost(item.StorageLocation, out host))
            return false;
        return host.Contains("youtube.", StringComparison.Ordinal) || host.Equals("youtu.be", StringComparison.Ordinal)
               || host.EndsWith(".youtu.be", StringComparison.Ordinal)
               || host.Contains("vimeo.", StringComparison.Ordinal)
               || host.Contains("twitch.", StringComparison.Ordinal)
               || host.Equals("mux.com", StringComparison.Ordinal) || host.EndsWith(".mux.com", StringComparison.Ordinal);
    }

    private static bool IsWebsite(string url)
    {
        // Only an absolute http or https address can be a site; an address that names a
        // video, image, slide or print file is not one.
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            return false;
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return false;
        string path = uri.AbsolutePath;
        if (MediaVideoPrep.IsVideoFile(path) || MediaImagePrep.IsImageFile(path)
            || IsSlides(path) || IsPrint(path))
            return false;
        return true;
    }

    /// <summary>
    /// Yields the lowercased host of an absolute http or https address, and false for anything
    /// else, including null, file paths and other schemes.
    /// </summary>
    private static bool TryHost(string url, out string host)
    {
        host = string.Empty;
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            return false;
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return false;
        host = uri.Host.ToLowerInvariant();
        return host.Length > 0;
    }

    /// <summary>
    /// For an absolute URI the extension comes from its path, so a query or fragment such as "?v=2"
    /// is not read as part of it; the result is lowercased for the ordinal comparisons callers use.
    /// </summary>
    private static string Extension(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return string.Empty;
        string clean = path;
        if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri))
            clean = uri.AbsolutePath;
        return Path.GetExtension(clean).ToLowerInvariant();
    }
}
