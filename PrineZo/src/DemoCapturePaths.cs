/*
 * Maps a backup folder shown in screenshots to a neutral drive path: blank paths and paths that
 * name OneDrive, PrineZo, the listed folder names or a user profile other than Public become
 * BackupFolder, and others come back trimmed.
 */
using System;

namespace PrineZo;

public static class DemoCapturePaths
{
    public const string BackupFolder = "D:\\LorleVel Backups";
    public const string ExtraBackupFolder = "D:\\LorleVel Backups";
    public const string UsbBackupFolder = "E:\\LorleVel Backups";

    public static string ForPicture(string path)
    {
        var value = (path ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return BackupFolder;
        }

        if (value.Contains("OneDrive", StringComparison.OrdinalIgnoreCase)
            || value.Contains("PrineZo", StringComparison.OrdinalIgnoreCase)
            || value.Contains(@"\Belmont\", StringComparison.OrdinalIgnoreCase)
            || value.Replace('/', '\\').Contains(@"\Melronor\", StringComparison.OrdinalIgnoreCase)
            || value.Contains(@"\Users\sampleuser", StringComparison.OrdinalIgnoreCase)
            || IsPersonalProfile(value))
        {
            return BackupFolder;
        }

        return value;
    }

    /// <summary>
    /// True when "\Users\" is followed by a profile other than Public; "C:\Users\Public\Docs" gives
    /// false, while "C:\Users\someone\Docs" gives true.
    /// </summary>
    private static bool IsPersonalProfile(string path)
    {
        var index = path.IndexOf(@"\Users\", StringComparison.OrdinalIgnoreCase);
        if (index < 0)
        {
            return false;
        }

        var after = path.Substring(index + @"\Users\".Length);
        return !after.StartsWith("Public\\", StringComparison.OrdinalIgnoreCase)
            && !string.Equals(after, "Public", StringComparison.OrdinalIgnoreCase);
    }
}
