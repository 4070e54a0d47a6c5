using System.IO;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// What the ProPresenter library folder can and cannot be: blank, missing,
/// not writable, or ready.  Decided once and worded the same everywhere.
/// </summary>
public static class WorshipLibraryFolder
{
    public static WorshipLibraryFolderState Check(string? folder)
    {
        string work = Normalize(folder);
        if (work.Length == 0)
        {
            return WorshipLibraryFolderState.Blank;
        }

        string? probePath = null;
        try
        {
            if (!Directory.Exists(work))
            {
                return WorshipLibraryFolderState.Missing;
            }

            // Directory.Exists does not say whether the folder can be written;
            // writing a small probe file does.
            probePath = Path.Combine(work, ".lorlevel-write-" + Guid.NewGuid().ToString("N"));
            using FileStream probe = new(probePath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            probe.WriteByte(0x6F);
            return WorshipLibraryFolderState.Ready;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or ArgumentException or NotSupportedException)
        {
            // A probe that fails can mean the folder is denied or that it vanished mid-check; the
            // second Exists call tells the two apart.
            SimpleFileLogger.LogWarning("The ProPresenter library folder could not be checked. " + ex.Message);
            // A folder that exists is denied, a folder that does not is gone.
            try
            {
                return Directory.Exists(work) ? WorshipLibraryFolderState.NotWritable : WorshipLibraryFolderState.Missing;
            }
            catch (Exception listEx) when (listEx is IOException or UnauthorizedAccessException
                or ArgumentException or NotSupportedException)
            {
                // If even the existence check throws, the folder is reported as denied rather than
                // missing.
                return WorshipLibraryFolderState.NotWritable;
            }
        }
        finally
        {
            // The finally runs even after an early Ready return, so a probe file is never left in
            // the library.
            if (probePath is not null)
            {
                try
                {
                    if (File.Exists(probePath))
                    {
                        File.Delete(probePath);
                    }
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    SimpleFileLogger.LogWarning("Could not remove the ProPresenter library folder write probe. " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// A folder picked in the dialog, resolved for the saved setting.  When the
    /// pick names a file, its parent folder is used instead.
    /// </summary>
    public static string PickedFolder(string? picked)
    {
        string work = Normalize(picked);
        if (work.Length == 0)
        {
            return string.Empty;
        }

        try
        {
            // A pick that names neither a folder nor a file is returned normalized as it is, so
            // Check can report it as missing.
            if (Directory.Exists(work))
            {
                return work;
            }

            if (File.Exists(work))
            {
                string? parent = Path.GetDirectoryName(work);
                if (!string.IsNullOrEmpty(parent))
                {
                    return Normalize(parent);
                }
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or ArgumentException or NotSupportedException)
        {
            SimpleFileLogger.LogWarning("The chosen library folder could not be read. " + ex.Message);
        }

        return work;
    }

    public static string Message(WorshipLibraryFolderState state) => state switch
    {
        WorshipLibraryFolderState.Blank => Strings.Get("Worship_LibraryFolderBlank"),
        WorshipLibraryFolderState.Missing => Strings.Get("Worship_LibraryFolderMissing"),
        WorshipLibraryFolderState.NotWritable => Strings.Get("Worship_LibraryFolderDenied"),
        _ => Strings.Get("Worship_FolderSaved")
    };

    /// <summary>
    /// The same state as words, naming the path that needs fixing, and the
    /// other Documents folder when one exists nearby.
    /// </summary>
    public static string Message(WorshipLibraryFolderState state, string? path)
    {
        string folder = Normalize(path);
        if (folder.Length == 0)
        {
            // When normalizing yields nothing, the raw trimmed text is kept so the message can
            // still name what was typed.
            folder = (path ?? string.Empty).Trim().Trim('"');
        }

        string text = Message(state);
        if (folder.Length > 0 && state == WorshipLibraryFolderState.Missing)
        {
            text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_LibraryFolderMissingPath"), folder);
        }
        else if (folder.Length > 0 && state == WorshipLibraryFolderState.NotWritable)
        {
            text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_LibraryFolderDeniedPath"), folder);
        }

        // Blank is included, but with an empty folder SiblingDocumentsPath returns empty, so no
        // other folder is suggested.
        if (state is WorshipLibraryFolderState.Missing or WorshipLibraryFolderState.NotWritable or WorshipLibraryFolderState.Blank)
        {
            string? sibling = OtherDocuments(folder);
            if (!string.IsNullOrEmpty(sibling))
            {
                text += " " + string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_LibraryFolderOther"), sibling);
            }
        }

        return text;
    }

    /// <summary>
    /// One shared form for a typed, pasted, or picked folder path: quotes
    /// trimmed, environment variables expanded, rooted paths made full, and
    /// relative text left alone.  An empty input stays empty.
    /// </summary>
    public static string Normalize(string? folder)
    {
        string trimmed = (folder ?? string.Empty).Trim().Trim('"');
        if (trimmed.Length == 0)
        {
            return string.Empty;
        }

        string expanded = Environment.ExpandEnvironmentVariables(trimmed);
        // Relative text is never resolved here, so it does not pick up the process's current
        // directory.
        if (!Path.IsPathRooted(expanded))
        {
            return expanded;
        }

        try
        {
            // If GetFullPath fails, the expanded text is returned so a bad path still reaches
            // Check and gets reported.
            return Path.GetFullPath(expanded);
        }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException
            or PathTooLongException or IOException)
        {
            return expanded;
        }
    }

    /// <summary>
    /// The same folder on the other side of OneDrive: with a OneDrive folder
    /// added before Documents, or removed when it is already there.  Empty
    /// when the path has no Documents part.
    /// </summary>
    public static string SiblingDocumentsPath(string? folder)
    {
        string work = (folder ?? string.Empty).Trim().Trim('"');
        if (work.Length == 0)
        {
            return string.Empty;
        }

        int documents = LastDocuments(work, out char sep);
        if (documents < 0)
        {
            return string.Empty;
        }

        // head is everything before the separator that comes before Documents. For
        // C:\Users\x\OneDrive\Documents\Pro, head is C:\Users\x\OneDrive and rest is
        // \Documents\Pro.
        string head = work[..documents];
        string rest = work[documents..];

        int internalSep = head.LastIndexOf(sep);
        string outer = internalSep >= 0 ? head[..internalSep] : string.Empty;
        string last = internalSep >= 0 ? head[(internalSep + 1)..] : head;

        // StartsWith also matches names like "OneDrive - Org". Dropping that segment gives
        // C:\Users\x\Documents\Pro.
        if (last.StartsWith("OneDrive", StringComparison.OrdinalIgnoreCase))
        {
            return outer.Length == 0 ? rest.TrimStart(sep) : outer + rest;
        }

        // Without OneDrive, C:\Users\x\Documents becomes C:\Users\x\OneDrive\Documents.
        return head + sep + "OneDrive" + rest;
    }

    /// <summary>
    /// The other Documents folder, if the library path has a twin that
    /// exists on this PC.  This never decides which folder gets the slide.
    /// </summary>
    public static string? OtherDocuments(string folder)
    {
        string normalized = Normalize(folder);
        if (normalized.Length == 0)
        {
            normalized = (folder ?? string.Empty).Trim().Trim('"');
        }

        string sibling = SiblingDocumentsPath(normalized);
        // Equal paths are skipped so a folder is never suggested as its own twin.
        if (sibling.Length == 0 || string.Equals(sibling, normalized, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        try
        {
            if (Directory.Exists(sibling))
            {
                return sibling;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or ArgumentException or NotSupportedException)
        {
            SimpleFileLogger.LogWarning("Could not look at the other Documents folder. " + ex.Message);
        }

        return null;
    }

    /// <summary>
    /// The last directory called Documents in the path and the separator it
    /// used, or -1 when the path has none.
    /// </summary>
    private static int LastDocuments(string path, out char sep)
    {
        int backslash = LastMarker(path, '\\');
        int forwardSlash = LastMarker(path, '/');
        // When both separators appear, the later match wins; when neither appears, both are -1 and
        // the result is -1.
        if (backslash >= forwardSlash)
        {
            sep = '\\';
            return backslash;
        }

        sep = '/';
        return forwardSlash;
    }

    private static int LastMarker(string path, char sep)
    {
        // Separators on both sides keep names such as MyDocuments or Documents2 from matching.
        string marker = sep + "Documents" + sep;
        int found = path.LastIndexOf(marker, StringComparison.OrdinalIgnoreCase);
        if (found >= 0)
        {
            return found;
        }

        string endMarker = sep + "Documents";
        return path.EndsWith(endMarker, StringComparison.OrdinalIgnoreCase)
            ? path.Length - endMarker.Length
            : -1;
    }
}
