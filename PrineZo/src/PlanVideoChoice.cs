namespace PrineZo;

/// <summary>
/// Decides whether a file chosen for a plan's Video line is actually a video.
/// </summary>
public static class PlanVideoChoice
{
    /// <summary>
    /// True when the file may become a plan's video.
    /// </summary>
    /// <remarks>
    /// An item of kind Video is accepted and any other named kind is refused; when the item
    /// names no kind at all, the file itself decides.
    /// </remarks>
    public static bool Accepts(string kind, string path, string fileName)
    {
        // Kind is compared case-insensitively; any other non-blank kind refuses even a real video
        // file.
        if (string.Equals(kind, "Video", StringComparison.OrdinalIgnoreCase)) return true;
        if (!string.IsNullOrWhiteSpace(kind)) return false;

        // Items saved by an older build name no kind of their own.
        string name = !string.IsNullOrWhiteSpace(path) ? path : (fileName ?? string.Empty);
        // The path wins over the stored name when both are given.
        return WorshipFileKind.FromPath(name) == "video";
    }
}
