namespace PrineZo;

/// <summary>
/// Whether a library item is a moving picture or a still one.
/// </summary>
public static class MediaShape
{
    public static bool IsVideo(MediaItem item)
    {
        if (item == null)
            return false;
        // File name and stored location are checked first; the MIME type is only the fallback.
        if (MediaVideoPrep.IsVideoFile(item.FileName) || MediaVideoPrep.IsVideoFile(item.StorageLocation))
            return true;
        // An item added by web address may have no usable file name; its MIME type still says
        // whether it is a video.
        string mime = item.MimeType ?? string.Empty;
        return mime.StartsWith("video/", StringComparison.OrdinalIgnoreCase);
    }
}
