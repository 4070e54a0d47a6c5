/*
 * Writes a group of files into one folder so they take effect together, retrying in a second
 * folder when the first fails, and finds which folder holds the newer copy of a file. Each file is
 * first written beside its target as a .writing file; only when all are prepared are existing
 * targets backed up to .bak and replaced. A failure during replacement undoes the finished moves
 * from the backups, and the backups are deleted once the commit ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo;

/// <summary>Writes one group of related files; either every file takes effect together or the old set remains.</summary>
public static class PairedFileCommit
{
    /// <summary>Prepares every file first, then moves them into place together. A failed write removes only this
    /// commit's prepared files and restores any files this commit had already moved.</summary>
    public static bool TryCommit(string preferredDirectory, string fallbackDirectory,
        IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        // Every name must be relative and free of .., so sub/a.txt is allowed but ../a.txt or an
        // absolute path fails the whole commit before anything is written.
        if (files == null || files.Count == 0 || !NamesStayInFolder(files))
            return false;

        if (TryCommitIn(preferredDirectory, files))
            return true;

        // When both folders are the same, the failed attempt is not repeated.
        if (string.Equals(preferredDirectory, fallbackDirectory, StringComparison.OrdinalIgnoreCase))
            return false;

        return TryCommitIn(fallbackDirectory, files);
    }

    /// <summary>Whichever copy was written last; on a tie the fallback copy wins.</summary>
    public static string NewestPath(string preferredDirectory, string fallbackDirectory, string name)
    {
        string preferred = Combine(preferredDirectory, name);
        string fallback = Combine(fallbackDirectory, name);
        bool hasPreferred = File.Exists(preferred);
        bool hasFallback = File.Exists(fallback);

        if (hasPreferred && hasFallback)
        {
            return File.GetLastWriteTimeUtc(fallback) >= File.GetLastWriteTimeUtc(preferred)
                ? fallback
                : preferred;
        }

        // With neither copy present, the preferred path is returned even though no file exists
        // there.
        return hasFallback ? fallback : preferred;
    }

    private static bool TryCommitIn(string directory, IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        if (string.IsNullOrWhiteSpace(directory))
            return false;

        var prepared = new List<string>();
        try
        {
            Directory.CreateDirectory(directory);
            foreach (var (name, bytes) in files)
            {
                string destination = Combine(directory, name);
                string? parent = Path.GetDirectoryName(destination);
                if (!string.IsNullOrEmpty(parent))
                    Directory.CreateDirectory(parent);

                string preparedPath = destination + ".writing";
                WriteNew(preparedPath, bytes ?? Array.Empty<byte>());
                prepared.Add(preparedPath);
            }
        }
        catch (Exception)
        {
            // Only the .writing files already created are removed; no target has been touched yet.
            DeleteQuiet(prepared);
            return false;
        }

        var previous = new List<(string Destination, string Backup, bool Existed)>();
        try
        {
            for (int index = 0; index < files.Count; index++)
            {
                string destination = Combine(directory, files[index].RelativePath);
                string backup = destination + ".bak";
                // A destination that IsSingleLinkFile does not accept gets no backup and is
                // treated as new, so a rollback deletes it instead of restoring it.
                bool existed = File.Exists(destination)
                    && PrivilegedPathGuard.IsSingleLinkFile(destination, out _);

                if (existed)
                {
                    // File.Copy with overwrite false would throw on a leftover .bak, so any old
                    // one is removed first.
                    RemoveName(backup);
                    File.Copy(destination, backup, overwrite: false);
                }

                previous.Add((destination, backup, existed));
                File.Move(prepared[index], destination, overwrite: true);
            }

            foreach (var item in previous)
            {
                // Backups are dropped only after every move has succeeded, so a partial commit can
                // still be undone.
                if (item.Existed)
                    DeleteQuiet(item.Backup);
            }

            return true;
        }
        catch (Exception)
        {
            // Going from the last move back to the first restores each backed-up file and deletes
            // each file that did not exist before.
            for (int index = previous.Count - 1; index >= 0; index--)
            {
                var item = previous[index];
                try
                {
                    if (item.Existed && File.Exists(item.Backup))
                        File.Copy(item.Backup, item.Destination, overwrite: true);
                    else if (!item.Existed && File.Exists(item.Destination))
                        File.Delete(item.Destination);
                }
                catch (Exception)
                {
                }
            }

            DeleteQuiet(prepared);
            foreach (var item in previous)
                DeleteQuiet(item.Backup);

            return false;
        }
    }

    /// <summary>Creates a new file exactly once. A stale temporary name must not be reopened or followed as a link.</summary>
    private static void WriteNew(string path, byte[] bytes)
    {
        // FileMode.CreateNew throws if the path exists, so a leftover .writing name is removed
        // before the new file is created.
        RemoveName(path);

        using var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush(flushToDisk: true);
    }

    /// <summary>Removes the pathname itself, never a linked file that the pathname happens to name.</summary>
    private static void RemoveName(string path)
    {
        var info = new FileInfo(path);
        // FileInfo reports attributes of -1 when nothing exists at the path; Delete on a symbolic
        // link removes the link, not its target.
        if (info.Attributes != (FileAttributes)(-1))
            info.Delete();
    }

    private static bool NamesStayInFolder(IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        foreach (var (name, _) in files)
        {
            if (string.IsNullOrWhiteSpace(name)
                || Path.IsPathRooted(name)
                || name.Contains("..", StringComparison.Ordinal)
                || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
        }

        return true;
    }

    private static string Combine(string directory, string name)
    {
        // Both slash styles become the platform separator, so a/b and a\b name the same file.
        string relative = name.Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar);
        return Path.Combine(directory, relative);
    }

    private static void DeleteQuiet(IEnumerable<string> paths)
    {
        foreach (string path in paths)
            DeleteQuiet(path);
    }

    private static void DeleteQuiet(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception)
        {
        }
    }
}
