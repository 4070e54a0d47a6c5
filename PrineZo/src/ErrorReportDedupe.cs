using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    // The same unexpected failure must not email support every time it happens — repeated
    // failures are usually the same few bugs, and a burst of mail per user makes support too
    // noisy to trust. The first occurrence sends; repeats stop for 24 hours.
    //
    // The store lives under CommonApplicationData\PrineZo when that folder is writable,
    // otherwise under LocalApplicationData\PrineZo.
    public static class ErrorReportDedupe
    {
        /// <summary>
        /// The same window is used as the read cutoff, so a row older than this is dropped and that
        /// failure may report again.
        /// </summary>
        public static readonly TimeSpan Window = TimeSpan.FromHours(24);

        /// <summary>
        /// A single lock covers the path fields and every read and write, so a read-then-write in
        /// Remember cannot interleave with another thread in this process.
        /// </summary>
        static readonly object Gate = new object();

        // Path of the shared suppression store. A test sets this to a scratch file; production
        // leaves it null and the default path is used.
        static string _storePath;
        static string _defaultPath;

        public static string StorePath
        {
            get
            {
                lock (Gate)
                {
                    // A path set for tests always wins over the default path.
                    if (!string.IsNullOrWhiteSpace(_storePath)) return _storePath;
                    // Resolved once and cached because resolving it writes a probe file to disk.
                    if (_defaultPath == null) _defaultPath = DefaultPath();
                    return _defaultPath;
                }
            }
        }

        public static void UseStore(string path)
        {
            lock (Gate)
            {
                _storePath = string.IsNullOrWhiteSpace(path) ? null : path;
                // Clearing the override also drops the cached default, so the next read probes the
                // folders again.
                if (string.IsNullOrWhiteSpace(path)) _defaultPath = null;
            }
        }

        // Prefer ProgramData so a user's own profile problem cannot turn the suppression store
        // off. When ProgramData cannot be written, fall back to the per-user store.
        static string DefaultPath()
        {
            var shared = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "PrineZo", "error-report-dedupe.txt");
            var perUser = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PrineZo", "error-report-dedupe.txt");

            var directory = Path.GetDirectoryName(shared);
            // The shared folder must be both creatable and writable; a probe write failing only
            // for this user switches that user to a private store.
            if (directory == null || !CanWrite(directory) || !CanWriteExisting(shared)) return perUser;

            return shared;
        }

        static bool CanWrite(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                // A real write and delete is tried because checking whether a directory exists
                // does not show whether it can be written.
                var probe = Path.Combine(directory, ".write-probe");
                File.WriteAllText(probe, "ok");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // A store file left by another user may be read-only for this user even when the folder
        // accepts new files, so it is opened for writing without changing its contents.
        static bool CanWriteExisting(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) { }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Hash before storing so the file carries no exception text, paths, or anything else
        // that could contain a secret.
        static string Key(string fingerprint)
        {
            // A null fingerprint hashes the same as an empty one, so every null-keyed failure
            // shares one row.
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(fingerprint ?? string.Empty));
            // The key is 64 uppercase hex characters with no spaces, so it never breaks the "key
            // ticks" row format.
            return Convert.ToHexString(bytes);
        }

        public static bool AlreadySent(string fingerprint, DateTime utcNow)
        {
            var key = Key(fingerprint);
            lock (Gate)
            {
                var rows = Read(utcNow);
                // Read has already dropped rows older than the window, so only a report sent
                // within the last 24 hours suppresses.
                return rows.ContainsKey(key);
            }
        }

        public static void Remember(string fingerprint, DateTime utcNow)
        {
            var key = Key(fingerprint);
            lock (Gate)
            {
                var rows = Read(utcNow);
                // Rewriting a key moves its window on to this newest time.
                rows[key] = utcNow.Ticks;
                // Writing back what Read returned also prunes expired and junk rows from the file.
                Write(rows);
            }
        }

        // Manual reset when an install has been fixed and should be allowed to report again.
        public static void Clear()
        {
            lock (Gate)
            {
                try
                {
                    // A failed delete is ignored and the suppression rows remain.
                    if (File.Exists(StorePath)) File.Delete(StorePath);
                }
                catch (Exception)
                {
                }
            }
        }

        // Rows are "<key> <utc ticks>"; anything else is junk and is skipped.
        static Dictionary<string, long> Read(DateTime utcNow)
        {
            var rows = new Dictionary<string, long>(StringComparer.Ordinal);
            if (!File.Exists(StorePath)) return rows;

            string[] lines;
            try
            {
                lines = File.ReadAllLines(StorePath);
            }
            catch (Exception)
            {
                // A file that cannot be read suppresses nothing, so failures keep reporting rather
                // than being silenced.
                return rows;
            }

            var cutoff = utcNow.Subtract(Window).Ticks;
            foreach (var line in lines)
            {
                var space = line.IndexOf(' ');
                // This needs a key before the space and something after it, e.g. "AB12
                // 638000000000000000".
                if (space <= 0 || space >= line.Length - 1) continue;
                var key = line.Substring(0, space).Trim();
                if (!long.TryParse(line.Substring(space + 1).Trim(), out var ticks)) continue;
                if (ticks < cutoff) continue;
                // For a duplicate key the later row wins.
                rows[key] = ticks;
            }
            return rows;
        }

        // Best-effort: a store this process cannot write only means the next failure still
        // reports — it never blocks the report itself.
        static void Write(Dictionary<string, long> rows)
        {
            try
            {
                var directory = Path.GetDirectoryName(StorePath);
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                var lines = new List<string>(rows.Count);
                // Rows are written oldest first.
                foreach (var pair in rows.OrderBy(pair => pair.Value))
                {
                    lines.Add(pair.Key + " " + pair.Value.ToString(CultureInfo.InvariantCulture));
                }
                // Every write replaces the whole file.
                File.WriteAllLines(StorePath, lines);
            }
            catch (Exception)
            {
            }
        }
    }
}
