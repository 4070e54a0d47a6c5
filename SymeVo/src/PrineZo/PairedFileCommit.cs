using System.Collections.Generic;
using System.IO;

namespace PrineZo;

/// <summary>
/// Commits a set of named files as one unit. Every file is written in full
/// under a temporary name first, then moved over its live name; if any step
/// fails, the files already replaced are restored from their backups.
///
/// A reader should resolve contained paths through <see cref="NewestPath"/>
/// and open the file it was handed.
/// </summary>
public static class PairedFileCommit
{
    /// <summary>
    /// The one path a reader should use for a file in a paired directory: the
    /// newer of the copy in the preferred directory and the copy in the
    /// fallback directory, or whichever of them exists.
    /// </summary>
    public static string NewestPath(string preferredDirectory, string fallbackDirectory, string name)
    {
        var preferred = Combine(preferredDirectory, name);
        var fallback = Combine(fallbackDirectory, name);

        var preferredExists = File.Exists(preferred);
        var fallbackExists = File.Exists(fallback);
        if (preferredExists && fallbackExists)
        {
            var preferredTime = File.GetLastWriteTimeUtc(preferred);
            var fallbackTime = File.GetLastWriteTimeUtc(fallback);
            // Equal write times favour the fallback. When neither copy exists, the preferred path
            // is returned even though no file is there.
            return fallbackTime >= preferredTime ? fallback : preferred;
        }

        if (fallbackExists)
        {
            return fallback;
        }

        return preferred;
    }

    /// <summary>
    /// Writes <paramref name="files"/> as one committed set. Each entry is a
    /// path relative to the directory and the bytes it should hold.
    /// </summary>
    public static bool TryCommit(
        string preferredDirectory,
        string fallbackDirectory,
        IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        // A null or empty set is a failure, not a commit that did nothing.
        if (files is null || files.Count == 0)
        {
            return false;
        }

        // Refuse a name that would leave its directory BEFORE touching either
        // location.
        if (!NamesStayInFolder(files))
        {
            return false;
        }

        if (TryCommitIn(preferredDirectory, files))
        {
            return true;
        }

        // The comparison ignores case, so two spellings of one directory are not tried twice.
        if (string.Equals(preferredDirectory, fallbackDirectory, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // A failed attempt in the preferred directory has already been rolled back before this one
        // starts.
        return TryCommitIn(fallbackDirectory, files);
    }

    private static bool TryCommitIn(string directory, IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        if (string.IsNullOrWhiteSpace(directory))
        {
            return false;
        }

        var stagedPaths = new List<string>();

        try
        {
            Directory.CreateDirectory(directory);

            // Stage every file fully before any live name changes.
            foreach (var entry in files)
            {
                var relativePath = entry.RelativePath;
                var bytes = entry.Bytes;

                var livePath = Combine(directory, relativePath);
                var liveParent = Path.GetDirectoryName(livePath);
                if (!string.IsNullOrEmpty(liveParent))
                {
                    Directory.CreateDirectory(liveParent);
                }

                var staged = livePath + ".writing";
                WriteNew(staged, bytes ?? Array.Empty<byte>());
                stagedPaths.Add(staged);
            }
        }
        catch (Exception)
        {
            // Staging failed before any live name changed, so removing the staged copies restores
            // the previous state.
            DeleteQuiet(stagedPaths);
            return false;
        }

        // Swap the staged set in. Remember enough to undo a half-finished set,
        // so a failure leaves the previous set behind rather than a mixture.
        var committed = new List<(string LivePath, string Backup, bool HadOriginal)>();
        try
        {
            for (var index = 0; index < files.Count; index++)
            {
                var livePath = Combine(directory, files[index].RelativePath);
                var backup = livePath + ".bak";

                // A file is backed up only when PrivilegedPathGuard.IsSingleLinkFile accepts it.
                // Otherwise it counts as absent, and a rollback deletes whatever then sits at that
                // name.
                var hadOriginal = File.Exists(livePath) && PrivilegedPathGuard.IsSingleLinkFile(livePath, out _);
                if (hadOriginal)
                {
                    // Copy with overwrite: false throws on a leftover .bak, so any old backup is
                    // removed first.
                    RemoveName(backup);
                    File.Copy(livePath, backup, overwrite: false);
                }

                // The entry is recorded before the move, so the rollback still covers it if the
                // move throws.
                committed.Add((livePath, backup, hadOriginal));

                // Move replaces an existing target on the same volume, so there
                // is no window in which the live name is missing for a reader.
                File.Move(stagedPaths[index], livePath, overwrite: true);
            }

            // Backups are deleted only after every file in the set has been moved.
            foreach (var item in committed)
            {
                var backup = item.Backup;
                if (item.HadOriginal)
                {
                    DeleteQuiet(backup);
                }
            }

            return true;
        }
        catch (Exception)
        {
            // Undo every name that was swapped, newest first, so the directory
            // ends up holding the set it held before.
            var keptBackups = new HashSet<string>();
            for (var index = committed.Count - 1; index >= 0; index--)
            {
                var item = committed[index];
                var livePath = item.LivePath;
                var backup = item.Backup;
                var hadOriginal = item.HadOriginal;
                try
                {
                    if (hadOriginal && File.Exists(backup))
                    {
                        File.Copy(backup, livePath, overwrite: true);
                    }
                    else if (!hadOriginal && File.Exists(livePath))
                    {
                        File.Delete(livePath);
                    }
                }
                catch (Exception)
                {
                    // A restore that failed keeps its .bak on disk so the earlier contents are not
                    // lost.
                    keptBackups.Add(backup);
                }
            }

            // Staged files that were already moved no longer exist under .writing; only the ones
            // never swapped in remain to be deleted.
            DeleteQuiet(stagedPaths);
            foreach (var item in committed)
            {
                var backup = item.Backup;
                if (!keptBackups.Contains(backup))
                {
                    DeleteQuiet(backup);
                }
            }

            return false;
        }
    }

    private static void WriteNew(string path, byte[] bytes)
    {
        RemoveName(path);
        // CreateNew fails if the name reappears after the delete. Flushing to disk before the move
        // keeps the bytes from trailing the new name.
        using (var output = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
        {
            output.Write(bytes, 0, bytes.Length);
            output.Flush(flushToDisk: true);
        }
    }

    private static void RemoveName(string path)
    {
        var info = new FileInfo(path);
        // Attributes reads as -1 when nothing exists at the path, so this deletes only an entry
        // that is really there.
        if (info.Attributes != (FileAttributes)(-1))
        {
            info.Delete();
        }
    }

    private static bool NamesStayInFolder(IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        foreach (var entry in files)
        {
            var relativePath = entry.RelativePath;
            if (string.IsNullOrWhiteSpace(relativePath) || Path.IsPathRooted(relativePath))
            {
                return false;
            }

            // Any "..", even inside a name such as "a..b", rejects the whole set.
            if (relativePath.Contains("..", StringComparison.Ordinal)
                || relativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
        }

        return true;
    }

    private static string Combine(string directory, string name)
    {
        // Both slash styles are accepted; on Windows "sub/a.json" becomes "sub\a.json".
        var separator = name.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        return Path.Combine(directory, separator);
    }

    private static void DeleteQuiet(IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            DeleteQuiet(path);
        }
    }

    private static void DeleteQuiet(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception)
        {
        }
    }
}
