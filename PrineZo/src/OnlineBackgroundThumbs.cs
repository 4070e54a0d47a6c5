using System.Drawing;

namespace PrineZo;

/// <summary>
/// Picks a thumbnail for an online worship background: the asset's own thumb, then the cached thumb,
/// then one made from the downloaded file, with a play icon as the last resort for videos.
/// </summary>
public static class OnlineBackgroundThumbs
{
    /// <summary>
    /// The asset's own thumb is used first, then the cached thumb, then one built from the local
    /// file. Only bytes with a known image signature are accepted.
    /// </summary>
    public static byte[] ForDownload(OnlineBackgroundAsset asset, string localPath, string cacheFolder)
    {
        if (asset != null && IsImage(asset.Thumb))
            return asset.Thumb;
        string folder = string.IsNullOrWhiteSpace(cacheFolder) ? OnlineBackgroundFiles.Folder() : cacheFolder;
        byte[] cached = asset == null ? null : OnlineBackgroundClient.ReadCachedThumb(folder, asset.FileName);
        return IsImage(cached) ? cached : FromFile(localPath);
    }

    public static byte[] FromFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return Array.Empty<byte>();
        if (MediaImagePrep.IsImageFile(path))
            return MediaImagePrep.ThumbnailFromFile(path);
        if (!MediaVideoPrep.IsVideoFile(path))
            return Array.Empty<byte>();
        try
        {
            using Image frame = WorshipVideoFrame.TryGrab(path, 160, 90);
            if (frame != null)
            {
                byte[] thumb = MediaImagePrep.MakeThumbnail(frame, 160);
                if (thumb.Length > 0)
                    return thumb;
            }
        }
        catch (Exception)
        {
        }
        // Reached when no frame could be grabbed or the thumbnail came out empty.
        return MediaVideoPrep.PlayIcon();
    }

    /// <summary>
    /// Checks only the first two bytes of each signature. Fewer than four bytes is never an image.
    /// </summary>
    public static bool IsImage(byte[] bytes)
    {
        if (bytes == null || bytes.Length < 4)
            return false;
        // JPEG, PNG, GIF, BMP
        if (bytes[0] == 0xFF && bytes[1] == 0xD8)
            return true;
        if (bytes[0] == 0x89 && bytes[1] == 0x50)
            return true;
        if (bytes[0] == 0x47 && bytes[1] == 0x49)
            return true;
        return bytes[0] == 0x42 && bytes[1] == 0x4D;
    }
}
