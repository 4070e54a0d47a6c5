using System.IO;

namespace PrineZo;

/// <summary>
/// What file kind a path is in one case-insensitive, culture-neutral rule.
/// Stored rows and add-dialog picks both use this, so a .wav or .MP3 row
/// never falls back to blank info.
/// </summary>
public static class WorshipFileKind
{
    /// <summary>
    /// The LibraryFile.FileKind for a path, or empty when the file is not a
    /// kind Worship Builder knows.
    /// </summary>
    public static string FromPath(string? path)
    {
        // GetExtension keeps the leading dot, and ToLowerInvariant makes ".MP3" map the same way
        // ".mp3" does in every culture.
        string extension = Path.GetExtension(path ?? string.Empty).Trim().ToLowerInvariant();
        return extension switch
        {
            ".png" or ".jpg" or ".gif" or ".tif" or ".bmp" or ".jpeg" or ".webp" or ".tiff" => "image",
            ".mp4" or ".mov" or ".m4v" or ".wmv" or ".mkv" or ".avi" or ".webm" => "video",
            ".ogg" or ".wav" or ".mp3" or ".m4a" or ".wma" or ".aac" => "audio",
            ".pdf" => "pdf",
            ".ppt" or ".pps" or ".pptx" or ".ppsx" => "powerpoint",
            _ => string.Empty
        };
    }

    public static bool IsPdfFile(string? path)
    {
        string trimmed = (path ?? string.Empty).Trim();
        // A trailing separator marks a folder, so something like "x.pdf\" is not treated as a PDF.
        if (trimmed.Length == 0 || trimmed.EndsWith('\\') || trimmed.EndsWith('/'))
        {
            return false;
        }

        return string.Equals(Path.GetExtension(trimmed), ".pdf", StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsPowerPointFile(string? path)
    {
        string trimmed = (path ?? string.Empty).Trim();
        if (trimmed.Length == 0 || trimmed.EndsWith('\\') || trimmed.EndsWith('/'))
        {
            return false;
        }

        string extension = Path.GetExtension(trimmed);
        return extension.Equals(".ppt", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".pps", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".ppsx", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>True when the row kind and the file kind disagree (a bad file on disk).</summary>
    public static bool MismatchedPowerPoint(WorshipPlanItem? item)
    {
        if (item is null || WorshipItemKinds.Normalize(item.Kind) != "powerpoint")
        {
            return false;
        }

        // The file stored in the item's capture data wins; the video reference is used only when
        // that is empty.
        string path = WorshipItemCapture.Get(item.ItemJson, "file").Trim();
        if (path.Length == 0)
        {
            path = (item.Video?.Reference ?? string.Empty).Trim();
        }

        // A powerpoint row with no path is not counted as mismatched.
        return path.Length > 0 && !IsPowerPointFile(path);
    }

    /// <summary>True for the kinds Worship Builder files into ProPresenter Media.</summary>
    public static bool IsFile(string? kind)
    {
        string normalized = WorshipItemKinds.Normalize(kind);
        return normalized is "image" or "video" or "audio" or "pdf" or "powerpoint";
    }
}
