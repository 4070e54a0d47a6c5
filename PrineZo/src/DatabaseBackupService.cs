using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// The headless work behind the Backups tab: back up the church database, preview, restore, and the shared
    /// rules for where the backups go. Nothing here touches a control, so the same calls run from the tab and
    /// from the scheduled timer. It reports progress on an object it is handed and checks a token between steps.
    ///
    /// The byte-level work lives in ChurchSqlDump, SwbakFormat, BackupRetention and SqlScript. This class joins
    /// them to a database, a folder, and the settings file.
    /// </summary>
    public static class DatabaseBackupService
    {
        /// <summary>The running build's version, or empty where it cannot be read.</summary>
        public static string AppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Writes the church's data to a .swbak file: dumps every table, names the copy, and writes it with the
        /// file's own step. A file only counts once it has been read back and verified; a copy that fails its
        /// own check is deleted so nothing later reads it as real.
        /// </summary>
        public static async Task<BackupWorkResult> BackupAsync(
            string connectionString,
            string church,
            string destinationPath,
            string password,
            IProgress<BackupProgress>? progress,
            CancellationToken cancellationToken,
            int iterations = 600000)
        {
            if (TestRun.IsActive && !TestRun.AllowsOpen(connectionString!))
            {
                return BackupWorkResult.Make(BackupWorkKind.Failed, Strings.Get("TestRun_DatabaseFailed"), null, null);
            }

            // The SQL goes through a uniquely named temp file rather than memory, so a large
            // church's dump is never held whole; the finally block below always removes it, on
            // every outcome.
            string sqlPath = Path.Combine(Path.GetTempPath(), "lorlevel-sql-" + Guid.NewGuid().ToString("N") + ".sql");
            try
            {
                BackupManifest manifest;
                await using (MySqlConnection connection = Open(connectionString))
                using (var sql = new StreamWriter(sqlPath, false, new UTF8Encoding(false)))
                {
                    // The connection and the writer are both closed before the .swbak step reads
                    // the temp file back, so the file is flushed and no longer held open when it
                    // is reopened.
                    manifest = await ChurchSqlDump.WriteAsync(connection, sql, progress, cancellationToken).ConfigureAwait(false);
                }

                // The file names its own church, version, and time, so a copy is identifiable by looking at it.
                manifest.Church = church ?? string.Empty;
                manifest.CreatedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                manifest.AppVersion = AppVersion();

                progress?.Report(new BackupProgress { Phase = "write", Completed = 1, Total = 1, Detail = Path.GetFileName(destinationPath) });

                // The settings file rides along as-is, so a rebuilt install opens with the same later options.
                byte[] settings = SettingsBackup.Capture();
                using (var sql = File.OpenRead(sqlPath))
                {
                    await SwbakFormat.WriteAsync(destinationPath, password, manifest, sql, iterations, cancellationToken, settings).ConfigureAwait(false);
                }

                progress?.Report(new BackupProgress { Phase = "verify", Completed = 0, Total = 1, Detail = Path.GetFileName(destinationPath) });
                // Verification reads the finished file back with the same password; only a true
                // result lets the copy count as Saved.
                bool verified = await SwbakFormat.VerifyAsync(destinationPath, password, cancellationToken).ConfigureAwait(false);
                if (!verified)
                {
                    TryDelete(destinationPath);
                    return NoteBackup(BackupWorkResult.Make(BackupWorkKind.VerifyFailed, Path.GetFileName(destinationPath), null, null), destinationPath);
                }

                return NoteBackup(BackupWorkResult.Make(BackupWorkKind.Saved, destinationPath, manifest, null), destinationPath);
            }
            catch (OperationCanceledException)
            {
                // Cancellation can land mid-write, so both the named file and its ".partial"
                // sibling are removed; a half-written copy must never be left to look like a real
                // backup.
                TryDelete(destinationPath);
                TryDelete(destinationPath + ".partial");
                return NoteBackup(BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null), destinationPath);
            }
            catch (Exception ex)
            {
                TryDelete(destinationPath);
                TryDelete(destinationPath + ".partial");
                // The raw exception is never logged or returned, only BackupPrivacy.PublicError of
                // it, so the log and the tab show the same reduced text.
                SimpleFileLogger.LogError("A database backup did not finish. " + BackupPrivacy.PublicError(ex), null);
                return NoteBackup(BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, null), destinationPath);
            }
            finally
            {
                TryDelete(sqlPath);
            }
        }

        /// <summary>Reads a backup's descriptive note without restoring it. A wrong password gives a failed result.</summary>
        public static BackupWorkResult Preview(string path, string password)
        {
            try
            {
                BackupManifest manifest = SwbakFormat.ReadManifest(path, password);
                return BackupWorkResult.Make(BackupWorkKind.Saved, path, manifest, null);
            }
            catch (Exception ex)
            {
                return BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, null);
            }
        }

        /// <summary>
        /// Restores a backup. By default the restore is plain SQL into the current database after the current
        /// state is itself backed up; a name on the other option builds a wholly separate database instead,
        /// leaving the current one untouched.
        /// A grant the account does not have sends a hosted install to the Service's upload endpoint and points
        /// the installation at the database the Service builds; a local install is told it needs the privilege.
        /// </summary>
        public static async Task<BackupWorkResult> RestoreAsync(
            string connectionString, string church, string path, string password,
            bool intoNewDatabase, string newDatabaseName, bool hosted, string? hostedApiKey,
            string safetyDirectory, IProgress<BackupProgress>? progress, CancellationToken cancellationToken)
        {
            if (TestRun.IsActive && (hosted || !TestRun.AllowsOpen(connectionString!)))
            {
                return BackupWorkResult.Make(BackupWorkKind.Failed, Strings.Get("TestRun_DatabaseFailed"), null, null);
            }

            string sqlPath = Path.Combine(Path.GetTempPath(), "lorlevel-restore-" + Guid.NewGuid().ToString("N") + ".sql");
            string safetyPath = string.Empty;
            byte[] settings = Array.Empty<byte>();
            try
            {
                // Opening checks the password and the file before anything is written or backed
                // up, so a wrong password costs nothing: no safety copy, no temp SQL.
                using (SwbakRead opened = SwbakFormat.Open(path, password))   // throws on a wrong password or a changed file
                {
                    // A file whose manifest says "website" is refused before its SQL is copied
                    // out; the "website" detail is matched by NoteRestore and RestoreSentence to
                    // pick their wording.
                    if (string.Equals(opened.Manifest.Kind, "website", StringComparison.OrdinalIgnoreCase))
                    {
                        return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Failed, "website", null, null),
                            connectionString!, path, intoNewDatabase, newDatabaseName);
                    }
                    // Settings are taken while the file is open, because opened is disposed at the
                    // end of this block and its contents may not be readable afterwards.
                    settings = opened.Settings;
                    using var copy = new FileStream(sqlPath, FileMode.Create, FileAccess.Write, FileShare.None);
                    await opened.Sql.CopyToAsync(copy, cancellationToken).ConfigureAwait(false);
                }

                // Only an in-place restore overwrites live data, so only it first takes a safety
                // copy; a restore into a new database leaves the current one untouched and needs
                // none.
                if (!intoNewDatabase)
                {
                    progress?.Report(new BackupProgress { Phase = "safety", Completed = 0, Total = 1, Detail = string.Empty });
                    Directory.CreateDirectory(safetyDirectory);
                    safetyPath = Path.Combine(safetyDirectory, BackupNames.SafetyFileName(church, DateTime.Now));

                    // The safety copy uses the restore's own password, so the operator can open it
                    // with the password they just typed.
                    BackupWorkResult safety = await BackupAsync(connectionString!, church, safetyPath, password,
                        progress, cancellationToken, 600000).ConfigureAwait(false);
                    // Any safety outcome but Saved stops the restore before a single statement
                    // runs: a restore must never go ahead without a usable copy of what it
                    // replaces.
                    if (safety.Kind != BackupWorkKind.Saved)
                    {
                        return NoteRestore(BackupWorkResult.Make(
                            safety.Kind == BackupWorkKind.Cancelled ? BackupWorkKind.Cancelled : BackupWorkKind.Failed,
                            safety.Detail, null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
                    }
                }

                // The script is read whole into memory here, after the safety copy, so the temp
                // file still exists for the hosted upload below if the direct route is refused.
                string script = await File.ReadAllTextAsync(sqlPath, cancellationToken).ConfigureAwait(false);
                try
                {
                    if (intoNewDatabase)
                    {
                        // The name is checked before any CREATE runs, since it becomes part of SQL
                        // text; a refused name returns detail "name", which NoteRestore records as
                        // code:name.
                        if (!SqlScript.IsSafeDatabaseName(newDatabaseName))
                        {
                            return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Failed, "name", null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
                        }

                        await using (MySqlConnection server = Open(connectionString!))
                        {
                            await ChurchSqlDump.CreateDatabaseAsync(server, newDatabaseName, cancellationToken).ConfigureAwait(false);
                        }

                        // The new database is reached by the same server and account, only with
                        // Database replaced, so the script's statements land there and not in the
                        // current one.
                        var target = new MySqlConnectionStringBuilder(connectionString!) { Database = newDatabaseName };
                        await using MySqlConnection created = Open(target.ConnectionString);
                        progress?.Report(new BackupProgress { Phase = "restore", Completed = 0, Total = 1, Detail = newDatabaseName });
                        await ChurchSqlDump.ExecuteAsync(created, script, progress, cancellationToken).ConfigureAwait(false);
                        SettingsBackup.TryApply(settings);
                        return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Restored, newDatabaseName, null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
                    }

                    await using (MySqlConnection target = Open(connectionString!))
                    {
                        progress?.Report(new BackupProgress { Phase = "restore", Completed = 0, Total = 1, Detail = string.Empty });
                        await ChurchSqlDump.ExecuteAsync(target, script, progress, cancellationToken).ConfigureAwait(false);
                    }

                    // The later options come back too, after the data, so an install rebuilt without a settings
                    // file opens the same way this one did.
                    SettingsBackup.TryApply(settings);
                    return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Restored, safetyPath, null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
                }
                catch (DatabasePrivilegeException) when (hosted && !string.IsNullOrWhiteSpace(hostedApiKey))
                {
                    BackupWorkResult hostedOutcome =
                        await UploadHostedAsync(hostedApiKey!, sqlPath, safetyPath, cancellationToken).ConfigureAwait(false);
                    // Settings are applied only when the Service actually switched databases, so a
                    // failed upload leaves the current options alone.
                    if (hostedOutcome.Kind == BackupWorkKind.RestoredHosted)
                    {
                        SettingsBackup.TryApply(settings);
                    }
                    return NoteRestore(hostedOutcome, connectionString!, path, intoNewDatabase, newDatabaseName);
                }
                catch (DatabasePrivilegeException)
                {
                    return NoteRestore(BackupWorkResult.Make(BackupWorkKind.NeedsPrivilege, safetyPath, null, safetyPath),
                        connectionString!, path, intoNewDatabase, newDatabaseName);
                }
            }
            catch (OperationCanceledException)
            {
                // safetyPath is still returned on cancel or failure, so the operator is told where
                // the copy of the pre-restore state lies if one was written.
                return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Cancelled, safetyPath, null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A database restore did not finish. " + BackupPrivacy.PublicError(ex), null);
                return NoteRestore(BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, safetyPath), connectionString!, path, intoNewDatabase, newDatabaseName);
            }
            finally
            {
                // The decrypted SQL is removed on every path, including early returns, so no plain
                // copy of church data stays in the temp folder.
                TryDelete(sqlPath);
            }
        }

        /// <summary>
        /// Writes the database to a plain SQL file at the given path, creating its folder where needed.
        /// </summary>
        public static async Task<BackupWorkResult> WriteDumpFileAsync(
            string connectionString, string destinationPath, IProgress<BackupProgress>? progress, CancellationToken cancellationToken)
        {
            try
            {
                string? folder = Path.GetDirectoryName(destinationPath);
                // GetDirectoryName gives empty for a bare file name, which means the working
                // folder and needs no creation.
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                await using MySqlConnection connection = Open(connectionString!);
                using (var sql = new StreamWriter(destinationPath, false, new UTF8Encoding(false)))
                {
                    await ChurchSqlDump.WriteAsync(connection, sql, progress, cancellationToken).ConfigureAwait(false);
                }
                return BackupWorkResult.Make(BackupWorkKind.Saved, destinationPath, null, null);
            }
            catch (OperationCanceledException)
            {
                // A partly written plain dump is removed on cancel or failure, so a truncated file
                // is never mistaken for a whole one.
                TryDelete(destinationPath);
                return BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
            }
            catch (Exception ex)
            {
                TryDelete(destinationPath);
                SimpleFileLogger.WriteWarning("Database copy: the database copy was not written. " + BackupPrivacy.PublicError(ex), ex);
                return BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, null);
            }
        }

        /// <summary>
        /// Puts a church's SQL back into the database a connection string points at.
        ///
        /// On a hosted install the direct connection may carry fewer grants than the Service's own; the SQL is
        /// then handed to the Service's upload endpoint instead, so the database still comes back.
        /// </summary>
        public static async Task<BackupWorkResult> ApplyDumpFileAsync(
            string connectionString, string sqlPath, bool hosted, string? hostedApiKey, IProgress<BackupProgress>? progress, CancellationToken cancellationToken)
        {
            try
            {
                // Unlike RestoreAsync, this path takes no safety copy first; the caller owns
                // whatever state the database was in.
                string script = await File.ReadAllTextAsync(sqlPath, cancellationToken).ConfigureAwait(false);
                try
                {
                    await using MySqlConnection connection = Open(connectionString!);
                    progress?.Report(new BackupProgress { Phase = "restore", Completed = 0, Total = 1, Detail = string.Empty });
                    await ChurchSqlDump.ExecuteAsync(connection, script, progress, cancellationToken).ConfigureAwait(false);
                    return BackupWorkResult.Make(BackupWorkKind.Restored, string.Empty, null, null);
                }
                catch (DatabasePrivilegeException) when (hosted && !string.IsNullOrWhiteSpace(hostedApiKey))
                {
                    BackupWorkResult hostedOutcome =
                        await UploadHostedAsync(hostedApiKey!, sqlPath, string.Empty, cancellationToken).ConfigureAwait(false);
                    // Whatever the Service said is returned as is; no settings file travels with a
                    // plain SQL file, so none is applied here.
                    return hostedOutcome;
                }
                catch (DatabasePrivilegeException)
                {
                    return BackupWorkResult.Make(BackupWorkKind.NeedsPrivilege, string.Empty, null, null);
                }
            }
            catch (OperationCanceledException)
            {
                return BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.WriteWarning("Database copy: the database was not put back. " + BackupPrivacy.PublicError(ex), ex);
                return BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, null);
            }
        }

        /// <summary>
        /// Deletes the backups kept beyond the counts. Only files this program could have written for this
        /// church are listed, so a folder's own other files are never touched. <paramref name="protectPath"/> –
        /// the file a backup just finished writing – is handed on so it is never deleted (Q2C).
        /// </summary>
        public static void ApplyRetention(string folder, string church, int dailyKeep, int weeklyKeep, int monthlyKeep, string? protectPath)
        {
            // One spelling per file, or a record written as "<folder>\Church.swbak" and one read back as
            // "<folder>\.\Church.swbak" are not recognised as the same file.
            var candidates = new List<(string path, DateTime modifiedUtc)>();
            foreach ((string path, DateTime modifiedUtc) in ListCandidates(folder, church))
            {
                // Example: "<folder>\.\Church.swbak" normalises to "<folder>\Church.swbak", so it
                // compares equal to protectPath written the plain way.
                candidates.Add((NormalizePath(path), modifiedUtc));
            }

            foreach (string path in BackupRetention.ChooseDeletes(candidates, dailyKeep, weeklyKeep, monthlyKeep, NormalizePath(protectPath)))
            {
                // Sized before it goes, because afterwards there is nothing left to measure.
                long size = FileLength(path);
                // A file that disappeared between listing and now is skipped without a log record,
                // since nothing was pruned.
                if (!FileExists(path)) continue;
                TryDelete(path);
                // Only a copy that is gone counts as gone, and its name is recorded so the record says which.
                bool gone = !FileExists(path);
                // A failed delete records only "code:prune" rather than the file name; a
                // successful one records the name.
                BackupLog.Record("prune", folder ?? string.Empty, size, gone ? "ok" : "failed",
                    gone ? (Path.GetFileName(path) ?? string.Empty) : "code:prune");
            }
        }

        /// <summary>Every .swbak this program could have written for this church, with what to do to it.</summary>
        public static IReadOnlyList<BackupKeptFile> ListKept(string folder, string church, int dailyKeep, int weeklyKeep, int monthlyKeep)
        {
            // ListKept passes no protected path, so it shows the schedule's plain choice, not one
            // shaped by a just-written file.
            return BackupRetention.ChooseKept(ListCandidates(folder, church), dailyKeep, weeklyKeep, monthlyKeep, null);
        }

        /// <summary>
        /// Finishes what a successful local copy left to the second step: a retention pass over the folder the
        /// copy landed in and, where there was somewhere to put one, a copy in each extra location.
        ///
        /// A location that did not take the copy is named in the result rather than treated as done, and its own
        /// state is recorded, so the tab can say a destination has not been kept up to date.
        /// </summary>
        public static BackupCopyReport FinishSuccessfulBackup(BackupSchedule schedule, string savedPath, string church)
        {
            var report = new BackupCopyReport();
            // Nothing is pruned or copied without a schedule and a real saved path; the empty
            // report names no problem locations.
            if (schedule == null || string.IsNullOrWhiteSpace(savedPath)) return report;

            // Older schedules are brought into the locations form before planning, so the plan
            // reads one shape.
            BackupLocationCopy.AdoptLegacy(schedule);
            BackupDistribution distribution = BackupLocationCopy.Plan(savedPath, schedule.Folder, schedule.Locations, BackupLocationCopy.RootIsReady);
            // One stamp is taken for the whole pass, so every location marked in this run shows
            // the same time.
            string stampedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);

            // This program may have written this copy to a folder some other program manages; pruning that
            // folder would delete other people's files (REQ 11.3, 15.8), so it is left alone then.
            if (distribution.SavedIsManaged)
            {
                ApplyRetention(Path.GetDirectoryName(savedPath) ?? string.Empty, church,
                    schedule.DailyKeep, schedule.WeeklyKeep, schedule.MonthlyKeep, savedPath);
            }

            foreach (BackupLocation location in distribution.Succeeded)
            {
                BackupLocationCopy.Mark(location, "ok", stampedUtc);
            }

            foreach (BackupLocationTarget target in distribution.Copies)
            {
                if (TryCopyBackup(savedPath, target.Folder))
                {
                    // The tidy follows the file to every place that keeps its own set of copies.
                    string copied = Path.Combine(target.Folder, Path.GetFileName(savedPath));
                    // copied is protected in that folder's pass, so the copy just made can never
                    // be the one pruned.
                    ApplyRetention(target.Folder, church, schedule.DailyKeep, schedule.WeeklyKeep, schedule.MonthlyKeep, copied);
                    BackupLocationCopy.MarkTarget(target, "ok", stampedUtc);
                    BackupLog.Record("copy", target.Folder, FileLength(savedPath), "ok", Path.GetFileName(savedPath) ?? string.Empty);
                }
                else
                {
                    BackupLocationCopy.MarkTarget(target, "failed", stampedUtc);
                    report.ProblemPaths.Add(target.Folder);
                }
            }

            foreach (BackupLocationTarget target in distribution.Missing)
            {
                BackupLocationCopy.MarkTarget(target, "missing", stampedUtc);
                report.ProblemPaths.Add(target.Folder);
                // A missing location is logged as "skipped" rather than "failed": no copy was
                // tried because the place was not there.
                BackupLog.Record("copy", target.Folder, FileLength(savedPath), "skipped", "code:missing");
            }
            return report;
        }

        /// <summary>The full path of a file, or the path itself when it cannot be written that way.</summary>
        private static string NormalizePath(string? path)
        {
            // GetFullPath throws on a path carrying an invalid character; such a path is kept as it is.
            if (string.IsNullOrWhiteSpace(path))
            {
                // An empty or blank path comes back unchanged (null as empty), so a null
                // protectPath protects nothing.
                return path ?? string.Empty;
            }
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>Copies a successful backup to a second location, so retention can earn its name (REQ 15.8).</summary>
        public static bool TryCopyBackup(string sourcePath, string destinationFolder)
        {
            if (string.IsNullOrWhiteSpace(sourcePath) || string.IsNullOrWhiteSpace(destinationFolder))
            {
                return false;
            }

            if (!File.Exists(sourcePath))
            {
                return false;
            }

            // Copying the file onto itself would truncate it: the OS opens the same file twice.
            if (SameFolder(Path.GetDirectoryName(sourcePath), destinationFolder))
            {
                return false;
            }

            try
            {
                Directory.CreateDirectory(destinationFolder);
                string target = Path.Combine(destinationFolder, Path.GetFileName(sourcePath));
                // An existing file of the same name is overwritten, so a repeated run refreshes
                // the copy rather than failing.
                File.Copy(sourcePath, target, true);
                // The copy keeps the source's write time, because retention in the target folder
                // sorts by write time; without this every copy would look brand new.
                File.SetLastWriteTime(target, File.GetLastWriteTime(sourcePath));
                return true;
            }
            catch (Exception ex)
            {
                string line = BackupPrivacy.PublicError(ex);
                // Each destination's folder is its own path and may be on another drive, so the short reason
                // alone would not say which copy was left behind (REQ 16.1, 16.2).
                SimpleFileLogger.WriteError("Could not copy a backup to another location. " + line);
                BackupLog.Record("copy", destinationFolder, FileLength(sourcePath), "failed", line);
                return false;
            }
        }

        /// <summary>Files in a folder that this program could itself have written. Nothing else is listed.</summary>
        private static List<(string path, DateTime modifiedUtc)> ListCandidates(string? folder, string church)
        {
            var result = new List<(string, DateTime)>();
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return result;
            }

            // Only the top folder is listed, not subfolders, and IsRetentionCandidate narrows it
            // further to this church's own names.
            foreach (string file in Directory.EnumerateFiles(folder, "*.swbak"))
            {
                if (BackupNames.IsRetentionCandidate(file, church))
                {
                    // Local write time is used, matching the time TryCopyBackup carries over to
                    // copies.
                    result.Add((file, File.GetLastWriteTime(file)));
                }
            }
            return result;
        }

        /// <summary>Whether two paths name the same folder, ignoring a trailing slash and upper and lower case.</summary>
        private static bool SameFolder(string? left, string? right)
        {
            if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
            {
                return false;
            }

            try
            {
                string a = Path.GetFullPath(left).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string b = Path.GetFullPath(right).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Hands the SQL to the Service and adopts the database it builds, or names what it said back.</summary>
        private static async Task<BackupWorkResult> UploadHostedAsync(
            string apiKey, string sqlPath, string safetyPath, CancellationToken cancellationToken)
        {
            using FileStream sql = File.OpenRead(sqlPath);
            HostedRestoreInfo? info =
                await HostedServiceClient.RestoreSqlAsync(apiKey, sql, "RESTORE", cancellationToken).ConfigureAwait(false);

            // Switching needs all three: a reply, its Switched flag, and a non-empty name;
            // anything less is a failure carrying the Service's error text or nothing.
            if (info != null && info.Switched && info.NewDatabase.Length > 0)
            {
                // Point at it and drop the pooled connections at once, so the restore shows without a Save, a
                // connection test, or a sign-out.
                HostedDatabaseSettings.UpdateDatabaseName(info.NewDatabase);
                // Pooled connections would still reach the old database; releasing them makes the
                // next query use the new name.
                PrineZoDatabase.ReleaseSharedConnection();
                return BackupWorkResult.Make(BackupWorkKind.RestoredHosted, info.NewDatabase, null, safetyPath);
            }

            string reason = info != null && info.Error.Length > 0 ? info.Error : string.Empty;
            return BackupWorkResult.Make(BackupWorkKind.Failed, reason, null, safetyPath);
        }

        /// <summary>Opens a connection, refusing outright on the fork a test run must not touch.</summary>
        private static MySqlConnection Open(string connectionString)
        {
            // This check runs on every open, so a test run cannot reach the church database even
            // through a path that skipped the earlier checks.
            if (!TestRun.AllowsOpen(connectionString))
            {
                throw new InvalidOperationException("Test run does not open the church database.");
            }

            var builder = new MySqlConnectionStringBuilder(connectionString)
            {
                AllowZeroDateTime = true,
                ConvertZeroDateTime = false,
            };
            MySqlConnection connection = TestRun.OpenConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>Puts a finished backup in the application's own log.</summary>
        private static BackupWorkResult NoteBackup(BackupWorkResult result, string destinationPath)
        {
            string state;
            string detail;
            long size = 0;
            if (result.Kind == BackupWorkKind.Saved)
            {
                // Only a saved copy records a size; every other outcome records zero, since its
                // file was deleted or never written.
                state = "ok"; detail = Path.GetFileName(destinationPath) ?? string.Empty; size = FileLength(destinationPath);
            }
            else if (result.Kind == BackupWorkKind.VerifyFailed)
            {
                state = "failed"; detail = "code:verify";
            }
            else if (result.Kind == BackupWorkKind.Cancelled)
            {
                state = "cancelled"; detail = "code:cancelled";
            }
            else
            {
                state = "failed"; detail = result.Detail;
            }
            // The record names the folder only, while the file name goes in the detail of a saved
            // copy.
            BackupLog.Record("backup", FolderOf(destinationPath), size, state, detail);
            return result;
        }

        private static BackupWorkResult NoteRestore(BackupWorkResult result, string connectionString, string sourcePath, bool intoNewDatabase, string newDatabaseName)
        {
            // The database the wording named: the new one where one was asked for, the one a RestoredHosted
            // result was switched to, otherwise whatever the connection string points at.
            string database = result.Kind == BackupWorkKind.RestoredHosted
                ? result.Detail
                : (intoNewDatabase ? (newDatabaseName ?? string.Empty) : DatabaseName(connectionString));

            string state;
            string detail;
            if (result.Kind == BackupWorkKind.Restored || result.Kind == BackupWorkKind.RestoredHosted)
            {
                state = "ok"; detail = string.Empty;
            }
            else if (result.Kind == BackupWorkKind.Cancelled)
            {
                state = "cancelled"; detail = "code:cancelled";
            }
            else if (result.Kind == BackupWorkKind.NeedsPrivilege)
            {
                state = "failed"; detail = "code:privilege";
            }
            else if (string.Equals(result.Detail, "name", StringComparison.Ordinal))
            {
                state = "failed"; detail = "code:name";
            }
            else if (string.Equals(result.Detail, "website", StringComparison.Ordinal))
            {
                state = "failed"; detail = "code:websitefile";
            }
            else
            {
                state = "failed"; detail = result.Detail;
            }
            // The size recorded is the source .swbak's, not the database's.
            BackupLog.Record("restore", database, FileLength(sourcePath), state, detail);
            return result;
        }

        /// <summary>The folder part of a path, or empty where the path could not be read.</summary>
        private static string FolderOf(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path)) return string.Empty;
                return Path.GetDirectoryName(path) ?? path;
            }
            catch (Exception)
            {
                return path ?? string.Empty;
            }
        }

        /// <summary>The database a connection string names, or empty where it could not be read.</summary>
        private static string DatabaseName(string connectionString)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(connectionString)) return string.Empty;
                return new MySqlConnectionStringBuilder(connectionString).Database ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>How large a file is right now, or zero where it cannot be measured.</summary>
        private static long FileLength(string path)
        {
            // A file that cannot be measured reads as zero rather than stopping the log record.
            try { if (FileExists(path)) return new FileInfo(path).Length; } catch (Exception) { /* nothing to measure */ }
            return 0;
        }

        private static bool FileExists(string path)
        {
            try { return !string.IsNullOrWhiteSpace(path) && File.Exists(path); }
            catch (Exception) { return false; }
        }

        private static void TryDelete(string path)
        {
            try
            {
                // Every failure to delete is swallowed; callers that need to know check FileExists
                // afterwards, as the retention pass does.
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception) { /* nothing else to do */ }
        }
    }

    /// <summary>
    /// The wording the Backups tab and the timer's log share for a schedule and for an outcome, so the two talk
    /// about a copy the same way and a wording change is one edit.
    /// </summary>
    public static class DatabaseBackupText
    {
        /// <summary>One line for the last run a schedule recorded, or the nothing-has-run-yet line.</summary>
        public static string LastLine(BackupSchedule schedule)
        {
            if (schedule == null || schedule.LastRunUtc.Length == 0)
            {
                return Strings.ApplicationSettings_LabelBackupStatus_Text;
            }

            string when = schedule.LastRunUtc;
            // An unparseable stamp is shown as stored rather than dropped, so the line still says
            // when.
            if (DateTime.TryParse(schedule.LastRunUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime stamp))
            {
                when = stamp.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
            }

            string line;
            if (string.Equals(schedule.LastResult, "ok", StringComparison.Ordinal))
            {
                string file = Path.GetFileName(schedule.LastFile);
                line = string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastOk, when, file);
            }
            else if (string.Equals(schedule.LastResult, "cancelled", StringComparison.Ordinal))
            {
                line = string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastCancelled, when);
            }
            else
            {
                line = string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastFailed, when);
            }

            // A location whose last copy did not happen is pointed out here, so neither each caller nor each
            // language states it on its own.
            if (HasLocationProblem(schedule))
            {
                // The location note is added whatever the last result was, so even a successful
                // run shows a location left behind.
                line += " " + Strings.Backup_LocationCard;
            }
            return line;
        }

        /// <summary>Whether a schedule's locations record a copy that did not happen.</summary>
        private static bool HasLocationProblem(BackupSchedule schedule)
        {
            if (schedule.Locations == null) return false;
            foreach (BackupLocation? location in schedule.Locations)
            {
                if (location != null
                    && (string.Equals(location.LastResult, "missing", StringComparison.Ordinal)
                        || string.Equals(location.LastResult, "failed", StringComparison.Ordinal)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The sentence a restore reports, so the tab and the log name what happened the same way.</summary>
        public static string RestoreSentence(BackupWorkResult result)
        {
            // The website check comes first because a website refusal is kind Failed and would
            // otherwise fall into the generic failure wording.
            if (string.Equals(result.Detail, "website", StringComparison.Ordinal))
            {
                return Strings.WebsiteBackup_NotRestored;
            }

            // The safety path is added only where one exists; cancelled and verify-failed wording
            // never mentions it.
            string safety = result.SafetyPath.Length == 0 ? string.Empty
                : " " + string.Format(CultureInfo.CurrentCulture, Strings.Backup_SafetyKept, result.SafetyPath);
            switch (result.Kind)
            {
                case BackupWorkKind.Restored:
                    return Strings.Backup_RestoreDone + safety;
                case BackupWorkKind.RestoredHosted:
                    return Strings.Backup_HostedSwitched + safety;
                case BackupWorkKind.Cancelled:
                    return Strings.Backup_Cancelled;
                case BackupWorkKind.NeedsPrivilege:
                    return Strings.Backup_NeedsPrivilege + safety;
                case BackupWorkKind.VerifyFailed:
                    return Strings.Backup_VerifyFailed;
                default:
                    // Detail is already the public text, so it can be shown; an empty detail gives
                    // the bare failure line.
                    return (result.Detail.Length == 0 ? Strings.Backup_RestoreFailed : Strings.Backup_RestoreFailed + " " + result.Detail) + safety;
            }
        }
    }

    /// <summary>
    /// What the remote-copy tab's provider-account login box wants to say once it closes with text in it:
    /// where the key goes, and which of it is not being remembered.
    /// </summary>
    public static class ResticApplicationKeyPrompt
    {
        /// <summary>The never-revealed marker the placeholder and tooltip already show when a key is on file.</summary>
        public const string SavedPlaceholder = "ResticBackups_B2KeySavedPlaceholder";
        public const string SavedToolTip = "ResticBackups_B2KeySaved_ToolTip";
        public const string EmptyToolTip = "ResticBackups_TextB2AppKey_ToolTip";

        /// <summary>What the box reports when it closes with no key in it and the places were saved.</summary>
        public const string PlacesSaved = "ResticBackups_StatusSavedPlaces";

        /// <summary>What the box reports when it closes with a key in it and both the places and the key were saved.</summary>
        public const string PlacesAndKeySaved = "ResticBackups_StatusSavedPlacesAndKey";

        /// <summary>What the box reports when the places saved but the key could not be set down.</summary>
        public const string KeySaveFailed = "ResticBackups_StatusApplicationKeyFailed";

        /// <summary>Whether a key is already on file: any non-empty text reads as one.</summary>
        public static bool IsStored(string? saved)
        {
            return !string.IsNullOrEmpty(saved);
        }

        /// <summary>The placeholder to show for this moment's state, or the empty string.</summary>
        public static string PlaceholderResource(bool stored)
        {
            return stored ? SavedPlaceholder : string.Empty;
        }

        /// <summary>The tooltip to attach for this moment's state.</summary>
        public static string ToolTipResource(bool stored)
        {
            return stored ? SavedToolTip : EmptyToolTip;
        }

        /// <summary>What to tell the operator about the places the box was closed with.</summary>
        public static string SaveStatusResource(string typed, bool wrote)
        {
            // An empty box means only the places were saved; with text, the result depends on
            // whether the key was written.
            return string.IsNullOrEmpty(typed) ? PlacesSaved
                : (wrote ? PlacesAndKeySaved : KeySaveFailed);
        }

        /// <summary>Whether the box must keep itself open because the places saved but the key could not be set down.</summary>
        public static bool CloseShouldStayOpen(string typed, bool wrote)
        {
            // The box stays open only when a key was typed and not written, so the operator can
            // retry without retyping the places.
            return !string.IsNullOrEmpty(typed) && !wrote;
        }
    }

    /// <summary>
    /// What a copy to a remote place reports: whether it succeeded, what it had to say to a person, and what it
    /// measured. A copy that could not happen names its own reason rather than only not being true (REQ 15.15).
    /// </summary>
    public sealed class ResticWorkResult
    {
        public bool Ok { get; init; }
        public bool Cancelled { get; init; }

        /// <summary>What to show the operator, in either outcome.</summary>
        public string Detail { get; init; } = string.Empty;

        /// <summary>What the piece measured, in bytes.</summary>
        public long Bytes { get; init; }

        /// <summary>The snapshots the provider lists; empty where it could not say.</summary>
        public IReadOnlyList<ResticSnapshotRow> Snapshots { get; init; } = Array.Empty<ResticSnapshotRow>();

        /// <summary>Where a browsed snapshot's files were put back, so the tab can open it; empty otherwise.</summary>
        public string ExportFolder { get; init; } = string.Empty;

        /// <summary>The places a piece reports on; empty where it was not needed.</summary>
        public string Places { get; init; } = string.Empty;

        public static ResticWorkResult Done(string detail)
        {
            return new ResticWorkResult { Ok = true, Detail = detail ?? string.Empty };
        }

        public static ResticWorkResult Fail(string detail)
        {
            // Ok is left false and Cancelled false, so Fail always reads as a failure, not a
            // cancellation.
            return new ResticWorkResult { Detail = detail ?? string.Empty };
        }
    }
}
