namespace PrineZo;

/// <summary>
/// Closes the presenter's video surfaces after a graphics failure so they open
/// again in software, and reads saved video thumbnails.
/// </summary>
public static class PresenterVideoRecovery
{
    /// <summary>
    /// Raised when every video surface should close and open again.
    /// </summary>
    public static event Action SurfacesDropped;

    /// <summary>Retire the shared WebView2 environment, then tell every surface to close.</summary>
    public static void DropSurfaces(string where)
    {
        // A blank location is logged under a generic name.
        var site = string.IsNullOrWhiteSpace(where) ? "a graphics reset" : where.Trim();
        SimpleFileLogger.LogWarning("Presenter video is closing after " + site +
            " so Live, Output, and Preview open again in software.");

        // The environment is retired before surfaces are told to close, so surfaces that reopen
        // build against a fresh one.
        SharedWebViewEnvironment.Retire();

        // A handler that throws is logged, and DropSurfaces still returns normally.
        try { SurfacesDropped?.Invoke(); }
        catch (Exception ex) { SimpleFileLogger.LogWarning("A presenter video surface could not close. " + ex.Message); }
    }

    /// <summary>
    /// The saved thumbnail for <paramref name="videoPath"/>, straight off disk.
    /// </summary>
    /// <remarks>
    /// Null when nothing is saved or the image will not read.
    /// </remarks>
    public static System.Drawing.Image CachedThumb(string videoPath)
    {
        var path = (videoPath ?? string.Empty).Trim();
        if (path.Length == 0) return null;

        var bytes = OnlineBackgroundClient.ReadCachedThumb(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileName(path));
        if (bytes == null || bytes.Length == 0) return null;

        try
        {
            using var stream = new MemoryStream(bytes);
            using var file = System.Drawing.Image.FromStream(stream);
            // The copy detaches from the stream that is disposed here.
            return new System.Drawing.Bitmap(file);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A cached video thumbnail could not be drawn. " + path + " " + ex.Message);
            return null;
        }
    }
}
