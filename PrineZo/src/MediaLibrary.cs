namespace PrineZo;

/// <summary>
/// Finds the photos and videos in a folder -- the memory stick, the camera
/// roll, an exported folder -- so they can be filed in the library.
/// </summary>
public static class MediaFolderImport
{
    /// <summary>
    /// The image and video files directly in <paramref name="folder"/>, sorted
    /// by name ignoring case.  A missing or unreadable folder gives an empty list.
    /// </summary>
    public static IReadOnlyList<string> ListMediaFiles(string folder)
    {
        // A blank path or missing folder gives the same empty list as a read failure, so callers
        // cannot tell them apart.
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return Array.Empty<string>();
        }
        var files = new List<string>();
        try
        {
            // Only the top level is listed; subfolders are not searched.
            foreach (string path in Directory.EnumerateFiles(folder))
            {
                if (MediaImagePrep.IsImageFile(path) || MediaVideoPrep.IsVideoFile(path))
                {
                    files.Add(path);
                }
            }
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("A media folder could not be read.", e);
            return Array.Empty<string>();
        }
        // Sorted after filtering so the order does not depend on how the file system enumerates.
        files.Sort(StringComparer.OrdinalIgnoreCase);
        return files;
    }

    /// <summary>The root of the first ready removable drive, or null when there is none.</summary>
    public static string FirstRemovableRoot()
    {
        try
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready, such as an empty card reader, are skipped; the first
                // ready one in system order wins.
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    return drive.RootDirectory.FullName;
                }
            }
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("USB drives could not be listed.", e);
        }
        return null;
    }
}

/// <summary>Shift-click selection in the media grid.</summary>
public static class MediaGridSelection
{
    /// <summary>
    /// The visible ids from the anchor to the clicked item, both included, in
    /// grid order.  An anchor that is no longer visible selects just the
    /// clicked item; a clicked item that is not visible selects nothing.
    /// </summary>
    public static List<int> Range(IReadOnlyList<int> visibleIds, int anchorId, int clickedId)
    {
        var range = new List<int>();
        if (visibleIds == null || visibleIds.Count == 0)
        {
            return range;
        }
        // Looked up by id: each id's first position is used, so duplicate ids take their first
        // occurrence.
        int clicked = IndexOf(visibleIds, clickedId);
        if (clicked < 0)
        {
            return range;
        }
        int anchor = IndexOf(visibleIds, anchorId);
        if (anchor < 0)
        {
            // With no visible anchor the range collapses to the clicked item alone.
            anchor = clicked;
        }
        // Min and max let the range run either way, e.g. anchor at 5 and click at 2 gives indexes
        // 2 to 5, returned in grid order.
        int first = Math.Min(anchor, clicked);
        int last = Math.Max(anchor, clicked);
        for (int i = first; i <= last; i++)
        {
            range.Add(visibleIds[i]);
        }
        return range;
    }

    private static int IndexOf(IReadOnlyList<int> ids, int id)
    {
        for (int i = 0; i < ids.Count; i++)
        {
            if (ids[i] == id)
            {
                return i;
            }
        }
        return -1;
    }
}

/// <summary>A picture made ready for the library: its bytes, thumbnail and size.</summary>
public sealed class PreparedMediaImage
{
    public int Width { get; init; }

    public int Height { get; init; }

    public string FileName { get; init; } = "";

    public string Title { get; init; } = "";

    public string MimeType { get; init; } = "";

    public byte[] ImageData { get; init; } = Array.Empty<byte>();

    public byte[] Thumbnail { get; init; } = Array.Empty<byte>();

    /// <summary>A note for the operator about how the picture was prepared.</summary>
    public string Notice { get; init; } = "";
}
