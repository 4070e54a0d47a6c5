using System;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The church logo, kept in a folder the tools own, so a path that only exists
    /// on one PC cannot lose it. When a logo arrives as bytes, this writes the file
    /// back into that folder.
    /// </summary>
    public static class MinistryLogoStore
    {
        /// <summary>Per-user, so no administrator rights are needed:
        /// %AppData%\Roaming\LorleVel\Branding.</summary>
        public static string Folder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorleVel", "Branding");

        /// <summary>
        /// Extensions are compared in lower case. Anything else is saved as .png, keeping its bytes
        /// unchanged.
        /// </summary>
        private static readonly string[] Allowed = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        /// <summary>Copies the picked logo into the shared folder and returns that
        /// copy's path. Returns the original path, instead of nothing, when it
        /// cannot be copied, so applying it still works for this session.</summary>
        public static string KeepCopy(string picked)
        {
            try
            {
                // Returns null, empty or missing paths unchanged.
                if (string.IsNullOrWhiteSpace(picked) || !File.Exists(picked)) return picked;

                string extension = Path.GetExtension(picked);
                string target = TargetPath(extension);
                // Picking the stored copy itself would make it copy onto itself, so its path is
                // returned as it is.
                if (string.Equals(Path.GetFullPath(picked), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                {
                    return target;
                }

                Directory.CreateDirectory(Folder);
                // One file per extension, overwritten. A logo with a different extension leaves
                // the old file in place beside it.
                File.Copy(picked, target, overwrite: true);
                return target;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The ministry logo could not be copied to the LorleVel branding folder. The original file is used.", ex);
                return picked;
            }
        }

        /// <summary>Writes a logo carried as base64 into the folder and returns its path.
        /// Empty or oversized data is skipped.</summary>
        public static bool TryRestore(string base64, string extension, out string path)
        {
            path = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(base64 ?? string.Empty);
                // Limit is 10 MiB (10 × 1024 × 1024 = 10,485,760 bytes). Bad base64 throws and is
                // caught below.
                if (bytes.Length == 0 || bytes.Length > 10 * 1024 * 1024)
                {
                    SimpleFileLogger.LogWarning(
                        "Load From File: the carried ministry logo was empty or too large. It was skipped.", null);
                    return false;
                }

                Directory.CreateDirectory(Folder);
                path = TargetPath(extension);
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Load From File: the ministry logo could not be written on this PC.", ex);
                return false;
            }
        }

        public static string TargetPath(string extension)
        {
            string ext = (extension ?? string.Empty).Trim().ToLowerInvariant();
            if (Array.IndexOf(Allowed, ext) < 0) ext = ".png";
            return Path.Combine(Folder, "ministry-logo" + ext);
        }
    }
}
