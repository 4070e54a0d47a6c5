namespace PrineZo;

/// <summary>
/// Base names for slide decks — used for purposes and deck basenames.
/// </summary>
public static class SlideFileName
{
    public const int MinLength = 3;
    public const int MaxLength = 40;

    public static bool IsBaseName(string? name)
    {
        if (string.IsNullOrEmpty(name) || name.Length < MinLength || name.Length > MaxLength)
        {
            return false;
        }
        // A hyphen may appear only inside a name, never at either end.
        if (name[0] == '-' || name[^1] == '-') { return false; }
        foreach (char c in name)
        {
            // Only lowercase ASCII letters, digits and hyphens, so the name is the same on any
            // file system.
            bool ok = (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-';
            if (!ok) { return false; }
        }
        return true;
    }
}
