using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// The rules for a schedule's backup folders: which folder a run writes to, which other folders receive a
    /// copy, and how each folder's last result is recorded. Nothing here copies a file; the callers do that.
    /// </summary>
    public static class BackupLocationCopy
    {
        /// <summary>
        /// Folds the older single second folder into the locations list, once. The second folder itself is
        /// left for the saver to clear, so calling this again adds nothing.
        /// </summary>
        public static void AdoptLegacy(BackupSchedule schedule)
        {
            if (schedule == null) return;
            if (schedule.Locations == null) schedule.Locations = new List<BackupLocation>();
            string legacy = (schedule.SecondFolder ?? string.Empty).Trim();
            if (legacy.Length == 0 || SameFolder(legacy, schedule.Folder)) return;
            if (schedule.Locations.Exists(item => item != null && SameFolder(item.Path, legacy))) return;
            schedule.Locations.Add(new BackupLocation { Path = legacy, Enabled = true });
        }

        /// <summary>Whether two paths name the same folder, ignoring a trailing slash and upper and lower case.</summary>
        public static bool SameFolder(string? left, string? right)
        {
            if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right)) return false;
            try
            {
                string a = Path.GetFullPath(left!.Trim()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string b = Path.GetFullPath(right!.Trim()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a folder can take a copy now: the drive or network share it sits on is there. The folder
        /// itself may still be missing, since the copy step creates it.
        /// </summary>
        public static bool RootIsReady(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder)) return false;
            try
            {
                string full = Path.GetFullPath(folder.Trim());
                if (Directory.Exists(full)) return true;
                string? root = Path.GetPathRoot(full);
                return !string.IsNullOrEmpty(root) && Directory.Exists(root);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The folder a run writes to: the first folder when it is ready, otherwise the first ready enabled
        /// location. An empty string means no folder is ready.
        /// </summary>
        public static string ChooseWriteFolder(string first, IEnumerable<BackupLocation> rest, Func<string, bool> ready)
        {
            if (!string.IsNullOrWhiteSpace(first) && ready(first.Trim())) return first.Trim();
            if (rest == null) return string.Empty;
            foreach (BackupLocation location in rest)
            {
                if (location == null || !location.Enabled || string.IsNullOrWhiteSpace(location.Path)) continue;
                string folder = location.Path.Trim();
                if (ready(folder)) return folder;
            }
            return string.Empty;
        }

        /// <summary>
        /// Records that no folder could take a run: every enabled location is marked missing. Returns the
        /// folders that were left out, the main folder first, for the warning.
        /// </summary>
        public static List<string> MarkUnavailable(BackupSchedule schedule, string whenUtc)
        {
            var paths = new List<string>();
            if (schedule == null) return paths;
            if (!string.IsNullOrWhiteSpace(schedule.Folder)) paths.Add(schedule.Folder.Trim());
            if (schedule.Locations == null) return paths;
            foreach (BackupLocation location in schedule.Locations)
            {
                if (location == null || !location.Enabled || string.IsNullOrWhiteSpace(location.Path)) continue;
                Mark(location, "missing", whenUtc);
                paths.Add(location.Path.Trim());
            }
            return paths;
        }

        /// <summary>
        /// Works out who receives a finished backup. Rows naming the folder the backup was saved in already
        /// have it; every other folder (the main one, where the run fell back to a location, and each enabled
        /// location) gets one copy however many rows name it, or is set apart as missing when not ready.
        /// </summary>
        public static BackupDistribution Plan(string savedPath, string mainFolder, IEnumerable<BackupLocation> locations, Func<string, bool> ready)
        {
            var plan = new BackupDistribution();
            string savedFolder = Path.GetDirectoryName(savedPath) ?? string.Empty;
            // An empty main folder means the default one, as it does where the backup is written.
            string main = string.IsNullOrWhiteSpace(mainFolder) ? BackupNames.DefaultFolder() : mainFolder.Trim();
            var targets = new List<BackupLocationTarget>();
            if (SameFolder(savedFolder, main))
            {
                plan.SavedIsManaged = true;
            }
            else
            {
                // The main folder is no list row, so its result is held on a row of its own that is never saved.
                targets.Add(new BackupLocationTarget(new BackupLocation { Path = main, Enabled = true }, main));
            }

            if (locations != null)
            {
                foreach (BackupLocation location in locations)
                {
                    if (location == null || !location.Enabled || string.IsNullOrWhiteSpace(location.Path)) continue;
                    string folder = location.Path.Trim();
                    if (SameFolder(folder, savedFolder))
                    {
                        plan.SavedIsManaged = true;
                        plan.Succeeded.Add(location);
                        continue;
                    }
                    BackupLocationTarget? existing = targets.Find(item => SameFolder(item.Folder, folder));
                    if (existing != null)
                    {
                        existing.Also.Add(location);
                        continue;
                    }
                    targets.Add(new BackupLocationTarget(location, folder));
                }
            }

            foreach (BackupLocationTarget target in targets)
            {
                if (ready(target.Folder)) plan.Copies.Add(target);
                else plan.Missing.Add(target);
            }
            return plan;
        }

        /// <summary>Records one row's result and when it happened.</summary>
        public static void Mark(BackupLocation location, string result, string stampedUtc)
        {
            if (location == null) return;
            location.LastResult = result ?? string.Empty;
            location.LastRunUtc = stampedUtc ?? string.Empty;
        }

        /// <summary>Records a result on a target's first row and on every other row naming the same folder.</summary>
        public static void MarkTarget(BackupLocationTarget target, string result, string stampedUtc)
        {
            if (target == null) return;
            Mark(target.Location, result, stampedUtc);
            foreach (BackupLocation also in target.Also)
            {
                Mark(also, result, stampedUtc);
            }
        }
    }
}
