using System.IO;

namespace PrineZo;

/// <summary>
/// Still frames of a worship video for thumbnails and slide backgrounds. A frame is read through
/// the video thumbnail reader; when the video cannot be read here, the still saved beside it
/// stands in.
/// </summary>
public static class WorshipVideoFrame
{
    /// <summary>How long a caller waits for a visible frame before drawing without one.</summary>
    public static readonly TimeSpan VisibleGrabLimit = TimeSpan.FromSeconds(3);

    // Where a frame is looked for when the first one is black (a fade-in).
    private static readonly TimeSpan[] VisibleAt = { TimeSpan.Zero, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(8) };

    private static DateTime _lastSlowNote = DateTime.MinValue;

    /// <summary>
    /// The size an image of <paramref name="width"/> by <paramref name="height"/> takes with its
    /// longer edge at most <paramref name="maxLong"/> and its shorter at most
    /// <paramref name="maxShort"/> (0 means no limit); never enlarged, at least 1 by 1.
    /// </summary>
    public static Size Fit(int width, int height, int maxLong, int maxShort)
    {
        int w = Math.Max(1, width);
        int h = Math.Max(1, height);
        double scale = 1d;
        int longEdge = Math.Max(w, h);
        int shortEdge = Math.Min(w, h);
        if (maxLong > 0) scale = Math.Min(scale, maxLong / (double)longEdge);
        if (maxShort > 0) scale = Math.Min(scale, maxShort / (double)shortEdge);
        return new Size(Math.Max(1, (int)Math.Round(w * scale)), Math.Max(1, (int)Math.Round(h * scale)));
    }

    /// <summary>True when almost every sampled pixel is near black (a fade or a blank first frame).</summary>
    public static bool IsNearlyBlack(Image image)
    {
        if (image is null || image.Width < 1 || image.Height < 1) return true;
        using var sample = new Bitmap(image, new Size(Math.Min(32, image.Width), Math.Min(18, image.Height)));
        int dark = 0;
        int total = sample.Width * sample.Height;
        for (int y = 0; y < sample.Height; y++)
        {
            for (int x = 0; x < sample.Width; x++)
            {
                Color pixel = sample.GetPixel(x, y);
                if (pixel.R + pixel.G + pixel.B < 48) dark++;
            }
        }
        return dark >= total * 97 / 100;
    }

    /// <summary>The first frame, at most <paramref name="width"/> wide; null when the video cannot be read.</summary>
    public static Image? TryGrab(string path, int width, int height)
    {
        try
        {
            return TryGrabAsync(path, width, height).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A video frame could not be read. " + ex.Message);
            return null;
        }
    }

    public static async Task<Image?> TryGrabAsync(string path, int width, int height)
    {
        string file = (path ?? string.Empty).Trim();
        if (file.Length == 0 || !File.Exists(file)) return null;
        Image? frame = await ReadAsync(file, Math.Max(16, Math.Max(width, height)), TimeSpan.Zero).ConfigureAwait(false);
        return frame ?? StillBeside(file, Math.Max(width, height));
    }

    /// <summary>A frame that shows something, skipping a black opening; the still beside the video when none can be read.</summary>
    public static async Task<Image?> TryGrabVisibleAsync(string path, int size)
    {
        string file = (path ?? string.Empty).Trim();
        if (file.Length == 0 || !File.Exists(file)) return null;
        int edge = Math.Max(16, size);
        Image? last = null;
        foreach (TimeSpan at in VisibleAt)
        {
            Image? frame = await ReadAsync(file, edge, at).ConfigureAwait(false);
            if (frame is null) break;
            if (!IsNearlyBlack(frame))
            {
                last?.Dispose();
                return frame;
            }
            last?.Dispose();
            last = frame;
        }
        if (last is not null) return last;
        return StillBeside(file, edge);
    }

    /// <summary>A frame for a thumbnail, read synchronously; the still beside the video when none can be read.</summary>
    public static Image? TryGrabStill(string path, int size)
    {
        try
        {
            return TryGrabVisibleAsync(path, size).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A video still could not be read. " + ex.Message);
            return null;
        }
    }

    /// <summary>Frees the frame of a grab nobody waits for any more, whenever it finishes.</summary>
    public static void Abandon(Task<Image?> task)
    {
        if (task is null) return;
        task.ContinueWith(done =>
        {
            if (done.Status == TaskStatus.RanToCompletion) done.Result?.Dispose();
            else _ = done.Exception;
        }, TaskScheduler.Default);
    }

    /// <summary>Logs a slow frame read, at most once a minute.</summary>
    public static void NoteSlowRead(string message)
    {
        DateTime now = DateTime.UtcNow;
        if (now - _lastSlowNote < TimeSpan.FromMinutes(1)) return;
        _lastSlowNote = now;
        SimpleFileLogger.LogWarning(message);
    }

    private static async Task<Image?> ReadAsync(string path, int edge, TimeSpan at)
    {
        try
        {
            return await VideoThumbnailReader.ReadAsync(new VideoFrameRequest { Path = path, Width = edge, At = at }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The video reader could not open " + Path.GetFileName(path) + ". " + ex.Message);
            return null;
        }
    }

    private static Image? StillBeside(string path, int edge)
    {
        string still = WorshipThumbStill.Beside(path);
        if (still.Length == 0) return null;
        try
        {
            using var source = Image.FromFile(still);
            Size size = Fit(source.Width, source.Height, Math.Max(16, edge), 0);
            return new Bitmap(source, size);
        }
        catch (Exception ex) when (ex is IOException or ArgumentException or OutOfMemoryException)
        {
            return null;
        }
    }
}
