using System.Buffers.Binary;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace PrineZo;

/// <summary>
/// Validation and preparation for a video added to the media library. A video
/// is kept as a reference to its file or web address rather than as stored
/// bytes, so the reference is validated here before it is written.
///
/// The prepared display image is a generated play symbol, never a frame
/// decoded from the video itself, so this works without a codec dependency.
/// </summary>
public static class MediaVideoPrep
{
    /// <summary>
    /// The one file-picker filter for a video.
    /// </summary>
    public const string FileFilter =
        "Videos|*.mp4;*.m4v;*.mov;*.wmv;*.avi;*.mkv;*.webm";

    /// <summary>
    /// Size and navy background colour of the generated play symbol.
    /// </summary>
    public const int PlayIconWidth = 160;
    public const int PlayIconHeight = 90;
    public const int PlayIconNavyRed = 15;
    public const int PlayIconNavyGreen = 37;
    public const int PlayIconNavyBlue = 71;

    /// <summary>
    /// Extension lookup is case-insensitive, so .MP4 counts the same as .mp4.
    /// </summary>
    private static readonly Dictionary<string, string> MimeByExtension =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".mp4"] = "video/mp4",
            [".m4v"] = "video/mp4",
            [".mov"] = "video/quicktime",
            [".wmv"] = "video/x-ms-wmv",
            [".avi"] = "video/x-msvideo",
            [".mkv"] = "video/x-matroska",
            [".webm"] = "video/webm"
        };

    /// <summary>True when `path` names a video file this app accepts.</summary>
    public static bool IsVideoFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;
        // Only the extension is checked; the file is never opened here.
        return MimeByExtension.ContainsKey(Path.GetExtension(path));
    }

    /// <summary>
    /// Validates a file for the media library without keeping its contents.
    /// Only `path` is stored, so the video must stay where it is.
    /// </summary>
    public static bool TryPrepareFile(string path, out PreparedMediaReference prepared, out string error)
    {
        prepared = new PreparedMediaReference();
        error = "";

        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            error = "That file is not there.";
            return false;
        }

        string safeName = Path.GetFileName(path);
        if (!MimeByExtension.TryGetValue(Path.GetExtension(path), out string mime))
        {
            error = safeName + " is not an MP4, MOV, WMV, AVI, MKV, or WebM video.";
            return false;
        }
        // Paths over 2048 characters are refused so the stored location stays within that limit.
        if (path.Length > 2048)
        {
            error = safeName + " has a path that is too long.";
            return false;
        }

        long size;
        // Getting the length can fail through permissions or a file removed since the existence
        // check.
        try { size = new FileInfo(path).Length; }
        catch (Exception e) { error = safeName + " could not be read. " + e.Message; return false; }
        if (size <= 0)
        {
            error = safeName + " is empty.";
            return false;
        }

        prepared = new PreparedMediaReference
        {
            FileName = TrimName(safeName),
            Title = TitleFromName(safeName),
            MimeType = mime,
            FileSize = size,
            DurationSeconds = ReadFileDurationSeconds(path),
            Thumbnail = PlayIcon(),
            StorageKind = "File",
            StorageLocation = path
        };
        return true;
    }

    /// <summary>
    /// Validates a video that lives at a web address rather than on disk, held the same
    /// way a file is: a reference, not carried bytes. Only http and https addresses are
    /// accepted; the name and MIME type come from the address's last segment.
    /// </summary>
    public static bool TryPrepareUrl(string address, out PreparedMediaReference prepared, out string error)
    {
        prepared = new PreparedMediaReference();
        error = "";

        string text = (address ?? "").Trim();
        if (text.Length == 0 || text.Length > 2048 || !Uri.TryCreate(text, UriKind.Absolute, out Uri uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            error = "Enter a web address that starts with http:// or https://.";
            return false;
        }

        string leaf = uri.Segments.Length > 0 ? uri.Segments[uri.Segments.Length - 1] : "";
        // Segments keep their trailing slash and percent escapes, so both are removed; an address
        // with no path falls back to the host as its name.
        string name = Uri.UnescapeDataString(leaf).Trim('/');
        if (name.Length == 0)
            name = uri.Host;
        string fileName = TrimName(name);
        // An unknown extension leaves mime null, and octet-stream is then stored.
        MimeByExtension.TryGetValue(Path.GetExtension(fileName), out string mime);

        prepared = new PreparedMediaReference
        {
            FileName = fileName,
            Title = TitleFromName(fileName),
            MimeType = string.IsNullOrEmpty(mime) ? "application/octet-stream" : mime,
            FileSize = 0,
            DurationSeconds = null,
            Thumbnail = PlayIcon(),
            StorageKind = "Url",
            StorageLocation = uri.AbsoluteUri
        };
        return true;
    }

    /// <summary>
    /// Encodes the generated play symbol as JPEG bytes for the library's
    /// thumbnail column: navy with a white triangle.
    /// </summary>
    public static byte[] PlayIcon()
    {
        try
        {
            using (Bitmap bitmap = new Bitmap(PlayIconWidth, PlayIconHeight))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // Colour values 15, 37 and 71 give the navy background.
                    graphics.Clear(Color.FromArgb(PlayIconNavyRed, PlayIconNavyGreen, PlayIconNavyBlue));
                    using (SolidBrush white = new SolidBrush(Color.White))
                    {
                        graphics.FillPolygon(white, new[]
                        {
                            new Point(62, 24),
                            new Point(62, 66),
                            new Point(104, 45)
                        });
                    }
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }
        catch (Exception) { return Array.Empty<byte>(); }
    }

    /// <summary>
    /// Declared runtime in whole seconds for a local MP4/MOV file. Other
    /// containers are left unknown.
    /// </summary>
    public static int? ReadFileDurationSeconds(string path)
    {
        string ext = Path.GetExtension(path);
        if (!ext.Equals(".mp4", StringComparison.OrdinalIgnoreCase)
            && !ext.Equals(".m4v", StringComparison.OrdinalIgnoreCase)
            && !ext.Equals(".mov", StringComparison.OrdinalIgnoreCase))
            return null;
        try
        {
            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return ReadMp4DurationSeconds(fs);
        }
        catch (Exception) { return null; }
    }

    /// <summary>Reads the duration from a stream's standard movie header.</summary>
    public static int? ReadMp4DurationSeconds(Stream stream)
    {
        if (stream == null || !stream.CanSeek || stream.Length < 16)
            return null;
        stream.Position = 0;
        return FindMvhd(stream, stream.Length, 0);
    }

    private static int? FindMvhd(Stream stream, long end, int depth)
    {
        // Nesting depth is capped so a crafted or broken file cannot recurse without bound.
        if (depth > 4)
            return null;
        while (stream.Position + 8 <= end)
        {
            long boxStart = stream.Position;
            if (!TryReadHeader(stream, end, out long boxEnd, out string type, out long content))
                return null;
            // mvhd is read wherever it turns up, though only moov is descended into.
            if (type == "mvhd")
                return ReadMvhd(stream, content, boxEnd);
            if (type == "moov")
            {
                stream.Position = content;
                int? movieSeconds = FindMvhd(stream, boxEnd, depth + 1);
                if (movieSeconds != null)
                    return movieSeconds;
            }
            // A box that does not move forward stops the scan, so the loop cannot spin forever.
            if (boxEnd <= boxStart)
                return null;
            stream.Position = boxEnd;
        }
        return null;
    }

    private static bool TryReadHeader(Stream stream, long limit, out long boxEnd, out string type, out long content)
    {
        boxEnd = 0;
        type = "";
        content = 0;
        long start = stream.Position;
        Span<byte> header = stackalloc byte[8];
        if (stream.Read(header) != 8)
            return false;
        uint size = BinaryPrimitives.ReadUInt32BigEndian(header);
        type = Encoding.ASCII.GetString(header.Slice(4, 4));
        long actual = size;
        content = start + 8;
        // Size 1 means a 64-bit size follows the type, making the header 16 bytes.
        if (size == 1)
        {
            Span<byte> large = stackalloc byte[8];
            if (stream.Read(large) != 8)
                return false;
            actual = (long)BinaryPrimitives.ReadUInt64BigEndian(large);
            content = start + 16;
        }
        else if (size == 0)
        {
            // Size 0 means the box runs to the end of its parent.
            actual = limit - start;
        }
        // Rejects sizes smaller than their own header and any box that would run past the limit,
        // without risking overflow in start plus actual.
        if (actual < content - start || start > limit - actual)
            return false;
        boxEnd = start + actual;
        return boxEnd <= limit && boxEnd >= content;
    }

    private static int? ReadMvhd(Stream stream, long content, long boxEnd)
    {
        if (boxEnd - content < 20)
            return null;
        stream.Position = content;
        int version = stream.ReadByte();
        if (version != 0 && version != 1)
            return null;
        int need = version == 1 ? 32 : 20;
        if (boxEnd - content < need)
            return null;
        // The timescale sits after version, flags and creation and modification times, which are
        // 4-byte fields in version 0 and 8-byte fields in version 1.
        stream.Position = content + (version == 1 ? 20 : 12);
        Span<byte> buffer = stackalloc byte[12];
        int length = version == 1 ? 12 : 8;
        if (stream.Read(buffer) < length)
            return null;
        uint unit = BinaryPrimitives.ReadUInt32BigEndian(buffer);
        if (unit == 0)
            return null;
        ulong duration = version == 1
            ? BinaryPrimitives.ReadUInt64BigEndian(buffer.Slice(4, 8))
            : BinaryPrimitives.ReadUInt32BigEndian(buffer.Slice(4, 4));
        // For example 300000 units at a timescale of 600 gives 500 seconds.
        double seconds = (double)duration / unit;
        if (seconds < 0 || seconds > int.MaxValue)
            return null;
        return (int)Math.Round(seconds);
    }

    private static string TitleFromName(string fileName)
    {
        string stem = Path.GetFileNameWithoutExtension(fileName).Trim();
        if (stem.Length == 0)
            stem = "Video";
        // Titles and names are cut to 255 characters, with Video and video as fallbacks for blank
        // input.
        return stem.Length <= 255 ? stem : stem.Substring(0, 255);
    }

    private static string TrimName(string fileName)
    {
        string value = string.IsNullOrWhiteSpace(fileName) ? "video" : fileName.Trim();
        return value.Length <= 255 ? value : value.Substring(0, 255);
    }
}
