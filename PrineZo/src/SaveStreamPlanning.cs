namespace PrineZo;

/// <summary>
/// Decides what the background Save Stream fetch still needs, so testing does not require
/// the WinForms service collection.
/// </summary>
public static class SaveStreamPdfFetch
{
    /// <summary>Whether the background fetch should open the mailbox. When both the announcements
    /// PDF and the sermon notes PDF are already on disk the mailbox is skipped. Either file is
    /// still fetched when missing.</summary>
    public static bool NeedsMailbox(bool announcementsPdfFound, bool sermonNotesPdfFound) =>
        !announcementsPdfFound || !sermonNotesPdfFound;
}

/// <summary>
/// Deciding when opening a video should also generate its sermon thumbnail. It runs only when
/// the feature is on and the row has a title to start from.
/// </summary>
public static class SaveStreamThumbnail
{
    /// <summary>
    /// A blank or whitespace title counts as none, so no thumbnail is generated even when images
    /// are enabled.
    /// </summary>
    public static bool ShouldGenerateOnOpen(bool imagesEnabled, string? sermonTitle) =>
        imagesEnabled && !string.IsNullOrWhiteSpace(sermonTitle);
}
