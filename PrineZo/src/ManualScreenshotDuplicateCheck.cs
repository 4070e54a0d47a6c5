using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace PrineZo;

/// <summary>
/// The facts behind the duplicate guard: a PNG's size, a hash that tells the
/// same file twice, and a small luminance sample that tells "looks almost the
/// same" without a pixel-perfect match.
/// </summary>
public sealed class ManualScreenshotShot
{
    public ManualScreenshotShot(string fileName, string title, string sha256, byte[] sample, int width = 0, int height = 0)
    {
        FileName = fileName;
        Title = title;
        Sha256 = sha256;
        Sample = sample;
        Width = width;
        Height = height;
    }

    public string FileName { get; }

    public string Title { get; }

    public string Sha256 { get; }

    public byte[] Sample { get; }

    public int Width { get; }

    public int Height { get; }
}

public static class ManualScreenshotDuplicateCheck
{
    public const int SampleEdge = 48;

    /// <summary>
    /// Mean brightness gap, 0-255, at or below which two pictures count as the
    /// same screen.
    /// </summary>
    public const int NearMeanDifference = 6;

    /// <summary>
    /// Largest mean gap, 0-255, any 8x8 tile of the sample may show while the
    /// whole stays within <see cref="NearMeanDifference"/>.
    /// </summary>
    public const int NearTileDifference = 24;

    /// <summary>
    /// Window-edge gap, in pixels, above which the checker calls it a resize
    /// rather than a recapture.
    /// </summary>
    public const int SizeTolerance = 8;

    private const int TileEdge = 8;

    public static ManualScreenshotShot FromPng(string path, string fileName, string title)
    {
        byte[] bytes = File.ReadAllBytes(path);
        using var stream = new MemoryStream(bytes);
        using Image decoded = Image.FromStream(stream, useEmbeddedColorManagement: false, validateImageData: false);
        using var bitmap = new Bitmap(decoded.Width, decoded.Height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            // Redrawing onto 32bpp ARGB gives GetPixel one format, whatever the PNG's own format
            // is.
            graphics.DrawImage(decoded, 0, 0, bitmap.Width, bitmap.Height);
        }

        return new ManualScreenshotShot(fileName, title, HashHex(bytes), SampleLuma(bitmap), decoded.Width, decoded.Height);
    }

    public static string HashHex(ReadOnlySpan<byte> data)
    {
        return Convert.ToHexString(SHA256.HashData(data));
    }

    /// <summary>
    /// 48x48 luminance of the decoded pixels by nearest neighbour, rows ordered
    /// top to bottom. Always 2,304 bytes, so any two samples can be compared
    /// regardless of the window's size.
    /// </summary>
    public static byte[] SampleLuma(Bitmap bitmap)
    {
        var sample = new byte[SampleEdge * SampleEdge];
        if (bitmap.Width < 1 || bitmap.Height < 1)
        {
            return sample;
        }

        for (int row = 0; row < SampleEdge; row++)
        {
            // Maps row 0 to the top pixel and row 47 to the bottom one. With height 900, row 24
            // samples y = 24*899/47 = 459.
            int y = bitmap.Height == 1 ? 0 : row * (bitmap.Height - 1) / (SampleEdge - 1);
            for (int col = 0; col < SampleEdge; col++)
            {
                int x = bitmap.Width == 1 ? 0 : col * (bitmap.Width - 1) / (SampleEdge - 1);
                Color pixel = bitmap.GetPixel(x, y);
                // Integer weights 3:6:1 approximate luminance. White gives (765+1530+255)/10 =
                // 255.
                sample[row * SampleEdge + col] = (byte)((pixel.R * 3 + pixel.G * 6 + pixel.B) / 10);
            }
        }

        return sample;
    }

    /// <summary>
    /// Two pictures match when their average brightness moves by no more than
    /// a few shades and, for a full-size sample, no 8x8 tile moves far on its own.
    /// </summary>
    public static bool AreNearIdentical(ReadOnlySpan<byte> left, ReadOnlySpan<byte> right)
    {
        if (left.Length == 0 || left.Length != right.Length)
        {
            return false;
        }

        long total = 0;
        for (int i = 0; i < left.Length; i++)
        {
            total += Math.Abs(left[i] - right[i]);
        }

        // Integer division floors the mean, so a mean of 6.9 still passes at limit 6.
        if (total / left.Length > NearMeanDifference)
        {
            return false;
        }

        // Samples that are not 48x48 are judged on the mean alone, because the tile grid assumes
        // 2,304 bytes.
        if (left.Length != SampleEdge * SampleEdge)
        {
            return true;
        }

        // 6x6 tiles of 64 bytes each. One strongly changed region fails the pair even when the
        // overall mean stays low.
        int tiles = SampleEdge / TileEdge;
        int tileArea = TileEdge * TileEdge;
        for (int tileRow = 0; tileRow < tiles; tileRow++)
        {
            for (int tileCol = 0; tileCol < tiles; tileCol++)
            {
                long tile = 0;
                for (int row = 0; row < TileEdge; row++)
                {
                    for (int col = 0; col < TileEdge; col++)
                    {
                        int i = (tileRow * TileEdge + row) * SampleEdge + tileCol * TileEdge + col;
                        tile += Math.Abs(left[i] - right[i]);
                    }
                }

                if (tile / tileArea > NearTileDifference)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The warning one capture adds, naming both pictures so the person can
    /// fix the pair, or null. An exact hash match outranks the softer readings;
    /// different sizes means the window was resized, which is not a duplicate.
    /// </summary>
    public static string? PairWarning(ManualScreenshotShot earlier, ManualScreenshotShot current)
    {
        string pair = $"{earlier.Title} ({earlier.FileName}) and {current.Title} ({current.FileName})";
        // An empty hash never counts as a match, even against another empty hash.
        if (string.Equals(earlier.Sha256, current.Sha256, StringComparison.OrdinalIgnoreCase)
            && earlier.Sha256.Length > 0)
        {
            return $"{pair} are the same picture.";
        }

        // Only the softer brightness reading is skipped for a resize; the exact hash match is
        // checked earlier.
        if (SizesDiffer(earlier, current))
        {
            return null;
        }

        if (AreNearIdentical(earlier.Sample, current.Sample))
        {
            return $"{pair} look almost the same.";
        }

        return null;
    }

    private static bool SizesDiffer(ManualScreenshotShot earlier, ManualScreenshotShot current)
    {
        // An unknown size, 0 or less, counts as the same size, so the brightness reading still
        // applies.
        if (earlier.Width <= 0 || earlier.Height <= 0 || current.Width <= 0 || current.Height <= 0)
        {
            return false;
        }

        return Math.Abs(earlier.Width - current.Width) > SizeTolerance
            || Math.Abs(earlier.Height - current.Height) > SizeTolerance;
    }
}

/// <summary>
/// Whether the window on screen is really the one a pass asked for before the
/// picture is taken.
/// </summary>
public static class ManualScreenshotForeground
{
    /// <summary>
    /// Null when the window may be captured; otherwise the finding that
    /// refuses it. <paramref name="foregroundKnown"/> says whether the caller
    /// could tell which window is in the foreground; with no answer, only the
    /// open-window and match checks apply.
    /// </summary>
    public static string? Refusal(
        ManualScreenshotEntry entry,
        string? targetType,
        string? targetTitle,
        bool targetVisible,
        bool foregroundIsTarget,
        bool foregroundIsCapturePrompt,
        bool targetTopMost,
        string? foregroundTitle,
        bool foregroundOwnsTarget = false,
        bool foregroundOpenedThis = false,
        bool foregroundKnown = true)
    {
        if (!targetVisible)
        {
            return $"{entry.Title} is not open. This picture was not saved.";
        }

        if (!entry.Matches(targetType, targetTitle))
        {
            return $"The window on screen is not {entry.Title}. This picture was not saved.";
        }

        // Checked only once the target is open and matches. Any one of these five conditions
        // allows the capture.
        if (foregroundIsTarget || foregroundIsCapturePrompt || targetTopMost
            || foregroundOwnsTarget || foregroundOpenedThis)
        {
            return null;
        }

        if (!foregroundKnown)
        {
            return null;
        }

        string foreground = string.IsNullOrWhiteSpace(foregroundTitle) ? "another window" : foregroundTitle!.Trim();
        return $"The foreground window was {foreground}, not {entry.Title}. This picture was not saved.";
    }

    /// <summary>
    /// Whether the foreground window is the main window or a form that one of
    /// the entry's open steps shows.
    /// </summary>
    public static bool OpenedThis(ManualScreenshotEntry entry, string? foregroundTypeName)
    {
        if (string.IsNullOrEmpty(foregroundTypeName))
        {
            return false;
        }

        // The main window always counts as having opened the entry.
        if (string.Equals(foregroundTypeName, "PrineZoMain", StringComparison.Ordinal))
        {
            return true;
        }

        if (entry.HowToOpen == null)
        {
            return false;
        }

        foreach (ManualScreenshotOpenStep step in entry.HowToOpen)
        {
            if (string.Equals(step.FormType, foregroundTypeName, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }
}
