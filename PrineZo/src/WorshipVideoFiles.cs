using System.IO;

namespace PrineZo;

/// <summary>Where worship videos are kept on this PC.</summary>
public static class WorshipVideoFiles
{
    /// <summary>
    /// Videos that arrived by download or by mail and are not yet in the media library: a folder
    /// beside the fetched worship videos.
    /// </summary>
    public static string InboxFolder() => Path.Combine(WorshipVideoFetchRunner.Folder, "Inbox");
}
