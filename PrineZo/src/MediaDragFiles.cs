using System.Globalization;

namespace PrineZo;

public static class MediaDragFiles
{
    /// <summary>The file path Windows should receive for a dragged library item.</summary>
    /// <remarks>
    /// Native Windows drop targets need a file path rather than a picker row. Items
    /// stored as files already live at a real path. Other items keep their stored
    /// bytes, so those bytes are written to a file before the drag starts.
    /// </remarks>
    public static string PathFor(MediaItem item, string folder)
    {
        if (item == null)
            return string.Empty;
        if (string.Equals(item.StorageKind, "File", StringComparison.OrdinalIgnoreCase)
            && !string.IsNullOrWhiteSpace(item.StorageLocation)
            && File.Exists(item.StorageLocation))
            return item.StorageLocation;

        // Full image bytes win over the thumbnail; an item with neither cannot be dragged out.
        byte[] bytes = item.ImageData.Length > 0 ? item.ImageData : item.Thumbnail;
        if (bytes.Length == 0 || string.IsNullOrWhiteSpace(folder))
            return string.Empty;

        // Creates the folder on first use; an existing file with the same name is overwritten.
        Directory.CreateDirectory(folder);
        string name = Path.GetFileName(item.FileName);
        if (string.IsNullOrWhiteSpace(name))
            name = item.Id.ToString(CultureInfo.InvariantCulture) + ".jpg";
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }
}
