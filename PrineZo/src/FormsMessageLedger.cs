/*
 * Keeps the identities of forms-mailbox messages already acted on as lines in a text file, one
 * file per church and kind, under the shared application data folder. Identity builds the key,
 * WasHandled reads the file into a set and looks the key up, and Remember appends a key only when
 * it is not already there. A single lock serializes these reads and appends within the process. A
 * file that cannot be read counts as empty, so its messages read as not handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Remembers which forms-mailbox messages the watcher has already acted on.
    ///
    /// The ledger is kept on disk, one file per church and kind, so a message
    /// is not acted on a second time, also after a restart.
    /// </summary>
    public static class FormsMessageLedger
    {
        /// <summary>
        /// These three values are the only accepted kinds; any other kind is never written and
        /// always reads as not handled.
        /// </summary>
        public const string Sermon = "sermon";
        public const string Prayer = "prayer";
        public const string Notification = "notification";

        /// <summary>
        /// The message id when there is one, otherwise the UTC date and the
        /// subject.
        /// </summary>
        public static string Identity(string messageId, DateTimeOffset date, string subject)
        {
            string id = (messageId ?? string.Empty).Trim();
            if (id.Length > 0)
                return id;

            // Without a message id the key is the round-trip UTC time plus the trimmed subject, so
            // the same moment written with different offsets gives the same key.
            string stamp = date.UtcDateTime.ToString("o", CultureInfo.InvariantCulture);
            return stamp + "|" + (subject ?? string.Empty).Trim();
        }

        public static bool WasHandled(int churchId, string kind, string identity)
        {
            if (string.IsNullOrWhiteSpace(identity))
                return false;

            // Every check rereads the whole file, since nothing is cached in memory.
            lock (Gate)
                return ReadIds(churchId, kind).Contains(identity.Trim());
        }

        public static void Remember(int churchId, string kind, string identity)
        {
            string normalized = (identity ?? string.Empty).Trim();
            if (normalized.Length == 0 || !IsKind(kind))
                return;

            lock (Gate)
            {
                HashSet<string> ids = ReadIds(churchId, kind);
                // Add returns false for an identity already present, so a repeat leaves the file
                // untouched.
                if (!ids.Add(normalized))
                    return;

                try
                {
                    string path = PathFor(churchId, kind);
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                        Directory.CreateDirectory(folder);
                    File.AppendAllText(path, normalized + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    // A failed write is logged and never stops the caller.
                    SimpleFileLogger.LogError("Could not remember a forms mailbox message.", ex);
                }
            }
        }

        private static bool IsKind(string kind) =>
            kind == Sermon || kind == Prayer || kind == Notification;

        private static string PathFor(int churchId, string kind)
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "LorleVel",
                "forms-mail",
                churchId.ToString(CultureInfo.InvariantCulture));
            return Path.Combine(folder, kind + ".txt");
        }

        private static HashSet<string> ReadIds(int churchId, string kind)
        {
            // Comparison is ordinal, so identities that differ only in letter case are kept apart.
            HashSet<string> ids = new(StringComparer.Ordinal);
            if (!IsKind(kind))
                return ids;

            try
            {
                string path = PathFor(churchId, kind);
                if (!File.Exists(path))
                    return ids;

                foreach (string line in File.ReadAllLines(path))
                {
                    string id = line.Trim();
                    if (id.Length > 0)
                        ids.Add(id);
                }
            }
            catch (Exception) { }

            return ids;
        }

        private static readonly object Gate = new();
    }
}
