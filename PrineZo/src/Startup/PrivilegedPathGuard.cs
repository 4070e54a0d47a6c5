using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Path checks for folders and files that an elevated process (an administrator, the update
    /// task running as SYSTEM) writes or reads under a shared root such as ProgramData. A folder
    /// there that is a junction or link could point the write anywhere, so such a path is refused
    /// rather than followed.
    /// </summary>
    public static class PrivilegedPathGuard
    {
        /// <summary>
        /// True when <paramref name="path"/> lies below <paramref name="root"/> and no folder
        /// between them, nor the path itself, is a junction or link. Parts that do not exist yet
        /// are fine. Otherwise <paramref name="offender"/> says which part was refused.
        /// </summary>
        public static bool IsPlainBelow(string root, string path, out string offender)
        {
            offender = string.Empty;
            string fullRoot, fullPath;
            try
            {
                fullRoot = Path.GetFullPath(root ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                fullPath = Path.GetFullPath(path ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                offender = "The path " + path + " could not be read: " + ex.Message;
                return false;
            }

            if (fullRoot.Length == 0
                || !fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(fullPath, fullRoot, StringComparison.OrdinalIgnoreCase))
            {
                offender = fullPath + " is not inside " + fullRoot + ".";
                return false;
            }

            string current = fullRoot;
            string rest = fullPath.Substring(fullRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            foreach (string part in rest.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = Path.Combine(current, part);
                if (!Directory.Exists(current) && !File.Exists(current))
                {
                    // Nothing below a missing part can be a link yet.
                    return true;
                }
                if (IsLink(current))
                {
                    offender = current + " is a junction or link.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the file is an ordinary file (or missing), not a link. Otherwise
        /// <paramref name="why"/> names the problem.
        /// </summary>
        public static bool IsSingleLinkFile(string path, out string why)
        {
            why = string.Empty;
            try
            {
                if (!File.Exists(path))
                {
                    return true;
                }
                if (IsLink(path))
                {
                    why = path + " is a link to another file.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                why = path + " could not be checked: " + ex.Message;
                return false;
            }
        }

        /// <summary>Both checks together: the folders below the root and the file itself.</summary>
        public static bool IsSafeFileBelow(string root, string path, out string why)
        {
            if (!IsPlainBelow(root, Path.GetDirectoryName(path ?? string.Empty) ?? string.Empty, out why))
            {
                return false;
            }
            return IsSingleLinkFile(path, out why);
        }

        /// <summary>
        /// icacls arguments that change the folder's own access list (/L: not the target of a
        /// link) quietly (/Q).
        /// </summary>
        public static string IcaclsNoFollowArguments(string path, string change)
        {
            return "\"" + (path ?? string.Empty).TrimEnd('\\') + "\" " + (change ?? string.Empty).Trim() + " /L /Q";
        }

        private static bool IsLink(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }
    }
}
