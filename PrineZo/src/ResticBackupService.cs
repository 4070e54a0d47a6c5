/*
 * Runs restic for one church. A backup writes a fresh database dump into a temporary folder, adds
 * the optional website archive and app settings, and sends the result to every configured place.
 * The other operations list, restore, export or forget snapshots in one chosen place. Each public
 * operation that takes a job checks IsAdmin first and reports problems through a ResticWorkResult
 * rather than throwing. Every restic call goes through RunAsync, which builds a ResticInvocation
 * from the job and the place. RestoreAsync runs BackupAsync before it changes anything, and
 * temporary folders are deleted on the way out, except the folder ExportAsync returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Carries everything one operation needs: the church, credentials, paths, the chosen snapshot
    /// and place, and optional delegates. When WriteDump, ApplyDump or Process is non-null, it
    /// replaces the built-in dump, apply or process runner. ApplyWebsite runs only when it is
    /// supplied.
    /// </summary>
    public sealed class ResticJob
    {
        /// <summary>
        /// Each public operation that takes a job returns Fail("admin") unless this is true.
        /// </summary>
        public bool IsAdmin { get; init; }

        public int ChurchId { get; init; }

        public bool Hosted { get; init; }

        /// <summary>
        /// Called with the path of the temporary .sql file to fill. A Saved result lets the backup
        /// continue, and Cancelled ends it as cancelled.
        /// </summary>
        public Func<string, CancellationToken, Task<BackupWorkResult>> WriteDump { get; init; }

        /// <summary>
        /// Receives the first .sql file found under the restore folder. Only Restored or
        /// RestoredHosted counts as success.
        /// </summary>
        public Func<string, CancellationToken, Task<BackupWorkResult>> ApplyDump { get; init; }

        /// <summary>
        /// When null, RunAsync creates a new ResticProcessRunner for each call.
        /// </summary>
        public IResticProcess Process { get; init; }

        public IProgress<BackupProgress> Progress { get; init; }

        /// <summary>
        /// Receives the restore folder. A non-empty returned string is treated as a failure
        /// message, and an empty one as success.
        /// </summary>
        public Func<string, CancellationToken, Task<string>> ApplyWebsite { get; init; }

        public ResticBackupSettings Settings { get; init; } = new ResticBackupSettings();

        /// <summary>
        /// Passed through ResticPlan.TryNormalizeTag before use; a tag it rejects stops backup and
        /// restore with Fail("tag").
        /// </summary>
        public string Tag { get; init; } = string.Empty;

        public string Password { get; init; } = string.Empty;

        /// <summary>
        /// Handed to restic only when the place is a B2 place.
        /// </summary>
        public string B2ApplicationKey { get; init; } = string.Empty;

        public string Executable { get; init; } = string.Empty;

        /// <summary>
        /// Chooses the place by exact, case-sensitive Id for list, restore, export and delete.
        /// Blank means the first configured place, and an Id that matches no place means none.
        /// </summary>
        public string DestinationId { get; init; } = string.Empty;

        /// <summary>
        /// Required by restore, export and delete, which fail with "snapshot" when it is blank.
        /// </summary>
        public string SnapshotId { get; init; } = string.Empty;

        /// <summary>
        /// Empty means the database only, because the website and app checks both require a
        /// non-empty scope. Otherwise ChurchBackupPlan decides which parts are included.
        /// </summary>
        public string Scope { get; init; } = string.Empty;

        public string PartTag { get; init; } = string.Empty;

        /// <summary>
        /// Path of a ready website archive, copied into the backup folder when the scope includes
        /// the website.
        /// </summary>
        public string ExtraFile { get; init; } = string.Empty;

        /// <summary>
        /// Path of an app settings file, copied into the backup folder when the scope includes the
        /// app.
        /// </summary>
        public string SettingsFile { get; init; } = string.Empty;

        /// <summary>
        /// Handed to restic only for SFTP places.
        /// </summary>
        public string SftpPassword { get; init; } = string.Empty;

        /// <summary>
        /// Used only for the place with Id "lan", and only when Settings.NetworkUser is set.
        /// </summary>
        public string NetworkPassword { get; init; } = string.Empty;

        /// <summary>
        /// Read by the built-in dump and apply code when WriteDump or ApplyDump is null.
        /// </summary>
        public string ConnectionString { get; init; } = string.Empty;

        public string HostedApiKey { get; init; } = string.Empty;
    }

    /// <summary>
    /// Copies one church so that month-old, year-old, or deleted copies can
    /// still be found. The saved file is encrypted before any place receives
    /// it.
    /// </summary>
    /// <remarks>
    /// A copy always takes a fresh save first, so last night's handed-in work
    /// is never left out.
    /// </remarks>
    public static class ResticBackupService
    {
        /// <summary>
        /// Validates the job, builds the source, then backs it up to each place in turn. Ok is true
        /// when at least one place succeeded. In that case Detail carries any per-place problems,
        /// and Places lists the Ids that succeeded, separated by commas.
        /// </summary>
        public static async Task<ResticWorkResult> BackupAsync(ResticJob job, CancellationToken cancellationToken)
        {
            if (job is null || !job.IsAdmin) return ResticWorkResult.Fail("admin");
            string tag;
            if (!ResticPlan.TryNormalizeTag(job.Tag, out tag)) return ResticWorkResult.Fail("tag");
            if (string.IsNullOrEmpty(job.Password)) return ResticWorkResult.Fail("password");
            if (string.IsNullOrWhiteSpace(job.Executable)) return ResticWorkResult.Fail("program");

            // An empty list means no place is configured for this church, so the method returns
            // before any folder is created.
            var places = ResticPlan.Destinations(job.Settings, job.ChurchId);
            if (places.Count == 0) return ResticWorkResult.Fail("places");

            // The GUID keeps concurrent runs from sharing a folder. The finally block removes the
            // folder on every path.
            var directory = Path.Combine(Path.GetTempPath(), "lorlevel-restic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var sqlPath = Path.Combine(directory, "lorlevel-database.sql");
            // With Scope "" the church flag is true while the website and app flags are false, so
            // only the database is saved.
            var wantChurch = job.Scope.Length == 0 || ChurchBackupPlan.IncludesChurch(job.Scope);
            var wantWebsite = ChurchBackupPlan.IncludesWebsite(job.Scope) && job.Scope.Length > 0;
            var wantApp = ChurchBackupPlan.IncludesApp(job.Scope) && job.Scope.Length > 0;
            try
            {
                if (wantChurch)
                {
                    job.Progress?.Report(new BackupProgress { Phase = "church", Detail = string.Empty });
                    var dump = job.WriteDump is not null
                        ? await job.WriteDump(sqlPath, cancellationToken).ConfigureAwait(false)
                        : await DatabaseBackupService.WriteDumpFileAsync(job.ConnectionString, sqlPath, job.Progress, cancellationToken).ConfigureAwait(false);
                    // A cancelled dump ends the whole backup as cancelled rather than failed. Any
                    // other kind that is not Saved fails with the dump's own detail, or with
                    // "dump" when it has none.
                    if (dump.Kind == BackupWorkKind.Cancelled) return new ResticWorkResult { Cancelled = true };
                    if (dump.Kind != BackupWorkKind.Saved) return ResticWorkResult.Fail(dump.Detail.Length == 0 ? "dump" : dump.Detail);
                }

                // The source is the save when there is one, otherwise a folder
                // holding whatever else this copy includes.
                var target = wantChurch ? sqlPath : string.Empty;
                // Records whether the website archive was copied in, so that a missing settings
                // file still lets the backup go ahead when the archive is there to save.
                var archive = false;
                // Once the archive is copied, the restic source changes from the single .sql file
                // to the whole folder, which still holds the dump if one was written.
                if (wantWebsite && !string.IsNullOrWhiteSpace(job.ExtraFile) && File.Exists(job.ExtraFile))
                {
                    File.Copy(job.ExtraFile, Path.Combine(directory, "lorlevel-website.zip"), true);
                    archive = true;
                    target = directory;
                }
                else if (wantWebsite && !wantChurch && !wantApp)
                {
                    // The website was the only part asked for, so there is nothing to save.
                    SimpleFileLogger.LogWarning("Database copy: the website archive was not ready, so nothing was saved.", null);
                    return ResticWorkResult.Fail("website");
                }
                else if (wantWebsite)
                {
                    // Other parts remain, so the backup continues without the website.
                    SimpleFileLogger.LogWarning("Database copy: the website archive was not ready, so this copy leaves the website out.", null);
                }

                // As with the archive, a copied settings file makes the whole folder the source.
                if (wantApp && !string.IsNullOrWhiteSpace(job.SettingsFile) && File.Exists(job.SettingsFile))
                {
                    File.Copy(job.SettingsFile, Path.Combine(directory, "lorlevel-app-settings.json"), true);
                    target = directory;
                }
                else if (wantApp && !wantChurch && !archive)
                {
                    // Neither a database nor an archive is being saved, so a missing settings file
                    // leaves nothing at all.
                    SimpleFileLogger.LogWarning("Database copy: App settings were not ready, so nothing was saved.", null);
                    return ResticWorkResult.Fail("app");
                }
                else if (wantApp)
                {
                    // The database or the archive is still saved, so only the settings are left
                    // out.
                    SimpleFileLogger.LogWarning("Database copy: App settings were not ready, so this copy leaves them out.", null);
                }

                // Reached when the scope is non-empty but sets none of the church, website or app
                // flags, which leaves no source.
                if (target.Length == 0) return ResticWorkResult.Fail("empty");

                // Sums the three possible files, counting a missing file as zero. For example, a
                // 40 MB dump with no archive and no settings reports 40 MB.
                var bytes = FileLength(sqlPath)
                    + FileLength(Path.Combine(directory, "lorlevel-website.zip"))
                    + FileLength(Path.Combine(directory, "lorlevel-app-settings.json"));
                // A copy in one place saves it. Only every place having failed
                // is a failure.
                var problems = new List<string>();
                var saved = new List<string>();
                foreach (var place in places)
                {
                    // Checked before each place, so a cancellation stops before the next place
                    // starts. The catch below turns it into a Cancelled result.
                    cancellationToken.ThrowIfCancellationRequested();
                    job.Progress?.Report(new BackupProgress { Phase = "place", Detail = place.Id });
                    // Returns an empty string on success and a message otherwise. The message is
                    // recorded under the place's Caption, while successes are recorded by Id.
                    var failure = await BackupPlaceAsync(job, place, target, tag, cancellationToken).ConfigureAwait(false);
                    if (failure.Length > 0) problems.Add(place.Caption + ": " + failure);
                    else saved.Add(place.Id);
                }

                var got = string.Join(",", saved);
                // Every place failed, so Ok stays false, though Bytes is still reported. With two
                // places, one failure gives Ok true with the failure text in Detail, and two
                // failures end up here.
                if (problems.Count == places.Count)
                {
                    var text = string.Join(" ", problems);
                    ResticFailures.Log("the copy did not finish. " + text, null);
                    return new ResticWorkResult { Detail = text, Bytes = bytes, Places = got };
                }

                if (problems.Count > 0) ResticFailures.Log("some places did not get a copy. " + string.Join(" ", problems), null);
                return new ResticWorkResult { Ok = true, Detail = problems.Count == 0 ? "saved" : string.Join(" ", problems), Bytes = bytes, Places = got };
            }
            catch (OperationCanceledException)
            {
                // An OperationCanceledException from the per-place check or from any awaited call
                // is reported as Cancelled, not as a failure.
                return new ResticWorkResult { Cancelled = true };
            }
            finally
            {
                // Runs on every exit, including the early returns, so the dump is removed. A
                // failed delete is only logged.
                TryDeleteDirectory(directory);
            }
        }

        /// <summary>Reads what is in a place without changing it.</summary>
        public static async Task<ResticWorkResult> ListAsync(ResticJob job, CancellationToken cancellationToken)
        {
            if (job is null || !job.IsAdmin) return ResticWorkResult.Fail("admin");
            var place = FindPlace(job);
            if (place is null) return ResticWorkResult.Fail("places");
            await ConnectNetworkAsync(job, place).ConfigureAwait(false);
            // Lists the snapshots in the chosen place. On failure, standard error becomes the
            // message, or "list" when restic wrote nothing there.
            var result = await RunAsync(job, place, ResticPlan.SnapshotArguments(place.Repository), cancellationToken).ConfigureAwait(false);
            if (!result.Ok)
            {
                var message = result.StandardError.Length == 0 ? "list" : result.StandardError;
                ResticFailures.Log("the copy list was not read. " + message, null);
                return ResticWorkResult.Fail(message);
            }
            // The second argument to ParseSnapshots is passed as null, so snapshots of every tag
            // are returned here.
            return new ResticWorkResult { Ok = true, Snapshots = ResticPlan.ParseSnapshots(result.StandardOutput, null) };
        }

        /// <summary>
        /// Saves the current state to every place, then restores the chosen snapshot from one place
        /// into a temporary folder. It then applies the database, app settings and website
        /// according to Scope. The safety job copies most of this job's fields, but not SnapshotId,
        /// DestinationId, ApplyDump or ApplyWebsite, none of which BackupAsync reads.
        /// </summary>
        public static async Task<ResticWorkResult> RestoreAsync(ResticJob job, CancellationToken cancellationToken)
        {
            if (job is null || !job.IsAdmin) return ResticWorkResult.Fail("admin");
            if (string.IsNullOrWhiteSpace(job.SnapshotId)) return ResticWorkResult.Fail("snapshot");
            string tag;
            if (!ResticPlan.TryNormalizeTag(job.Tag, out tag)) return ResticWorkResult.Fail("tag");

            // Copy the current database first. Restoring is the one action
            // here that can lose work, so there is always a copy to fall back
            // on.
            var safety = await BackupAsync(new ResticJob
            {
                IsAdmin = true,
                ChurchId = job.ChurchId,
                Settings = job.Settings,
                Tag = tag,
                Password = job.Password,
                B2ApplicationKey = job.B2ApplicationKey,
                Executable = job.Executable,
                ConnectionString = job.ConnectionString,
                Hosted = job.Hosted,
                HostedApiKey = job.HostedApiKey,
                Scope = job.Scope,
                PartTag = job.PartTag,
                ExtraFile = job.ExtraFile,
                SettingsFile = job.SettingsFile,
                SftpPassword = job.SftpPassword,
                NetworkPassword = job.NetworkPassword,
                WriteDump = job.WriteDump,
                Process = job.Process,
                Progress = job.Progress,
            }, cancellationToken).ConfigureAwait(false);
            // A cancelled safety backup is returned as it is, and any other failure stops the
            // restore before anything changes. A safety backup that reached even one place counts
            // as Ok.
            if (!safety.Ok) return safety.Cancelled ? safety : ResticWorkResult.Fail(safety.Detail.Length == 0 ? "safety" : safety.Detail);

            var place = FindPlace(job);
            if (place is null) return ResticWorkResult.Fail("places");
            // A separate GUID-named folder, removed in the finally block below.
            var directory = Path.Combine(Path.GetTempPath(), "lorlevel-restic-restore-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Unpacks the chosen snapshot under the folder; nothing is applied yet.
                var result = await RunAsync(job, place, ResticPlan.RestoreArguments(place.Repository, job.SnapshotId, directory), cancellationToken).ConfigureAwait(false);
                if (!result.Ok)
                {
                    var message = result.StandardError.Length == 0 ? "restore" : result.StandardError;
                    ResticFailures.Log("the copy was not put back. " + message, null);
                    return ResticWorkResult.Fail(message);
                }

                var wantChurch = job.Scope.Length == 0 || ChurchBackupPlan.IncludesChurch(job.Scope);
                var wantApp = ChurchBackupPlan.IncludesApp(job.Scope) && job.Scope.Length > 0;
                // Searches every subfolder and takes the first .sql file, because the file may not
                // sit at the folder's root.
                var sqlFile = Directory.EnumerateFiles(directory, "*.sql", SearchOption.AllDirectories)
                    .FirstOrDefault();
                // A database restore whose snapshot holds no dump fails before anything is
                // applied.
                if (wantChurch && string.IsNullOrEmpty(sqlFile))
                {
                    ResticFailures.Log("the copy did not contain a database file.", null);
                    return ResticWorkResult.Fail("sql");
                }

                if (wantChurch && !string.IsNullOrEmpty(sqlFile))
                {
                    var apply = job.ApplyDump is not null
                        ? await job.ApplyDump(sqlFile, cancellationToken).ConfigureAwait(false)
                        : await DatabaseBackupService.ApplyDumpFileAsync(job.ConnectionString, sqlFile, job.Hosted, job.HostedApiKey, job.Progress, cancellationToken).ConfigureAwait(false);
                    if (apply.Kind == BackupWorkKind.Cancelled) return new ResticWorkResult { Cancelled = true };
                    // Any kind other than Restored or RestoredHosted is a failure; its Detail is
                    // used, or the kind's name when Detail is empty.
                    if (apply.Kind != BackupWorkKind.Restored && apply.Kind != BackupWorkKind.RestoredHosted)
                        return ResticWorkResult.Fail(apply.Detail.Length == 0 ? apply.Kind.ToString() : apply.Detail);
                }

                // Holds the note about app settings for the user. When it is set, the final result
                // reports it instead of plain "restored".
                var appNotice = string.Empty;
                if (wantApp)
                {
                    var appFile = Directory.EnumerateFiles(directory, "lorlevel-app-settings.json", SearchOption.AllDirectories).FirstOrDefault();
                    if (string.IsNullOrEmpty(appFile))
                    {
                        appNotice = Strings.Get("ChurchRestore_AppMissing");
                        SimpleFileLogger.LogWarning("Database copy: this backup does not include App settings.", null);
                        // When the database is also being restored, a missing settings file is
                        // reported but does not stop the restore.
                        if (!wantChurch) return ResticWorkResult.Fail("app:" + appNotice);
                    }
                    else
                    {
                        string applied;
                        // The job's restic password is passed along. On failure, the out text
                        // becomes the notice, or a standard ask-again text when the out text is
                        // empty.
                        if (!SettingsBackup.TryApplyProtected(File.ReadAllText(appFile), job.Password, out applied))
                        {
                            appNotice = applied.Length == 0 ? Strings.Get("ChurchRestore_AppAskAgain") : applied;
                            SimpleFileLogger.LogWarning("Database copy: App settings were not put back. " + appNotice, null);
                            if (!wantChurch) return ResticWorkResult.Fail("app:" + appNotice);
                        }
                        else if (!string.Equals(applied, Strings.Get("ChurchRestore_AppRestored"), StringComparison.Ordinal))
                        {
                            // A success that returned something other than the standard restored
                            // text is still passed on to the user as a notice.
                            appNotice = applied.Length == 0 ? Strings.Get("ChurchRestore_AppAskAgain") : applied;
                        }
                    }
                }

                // Runs only when a delegate is supplied and the scope includes the website.
                if (job.ApplyWebsite is not null && ChurchBackupPlan.IncludesWebsite(job.Scope))
                {
                    var failure = await job.ApplyWebsite(directory, cancellationToken).ConfigureAwait(false);
                    if (failure.Length > 0)
                    {
                        SimpleFileLogger.LogWarning("Website copy: the website was not left on the restored copy (" + failure + ").", null);
                        // A website failure is fatal only when the website was the only part
                        // restored. Otherwise the restore counts as done, with the failure in
                        // Detail, and any app notice is dropped.
                        if (!wantChurch && !wantApp) return ResticWorkResult.Fail("website:" + failure);
                        return ResticWorkResult.Done("website:" + failure);
                    }
                }

                if (appNotice.Length > 0)
                {
                    // When the database was restored, its standard message comes first and the app
                    // notice follows it.
                    var database = wantChurch ? Strings.Get("ChurchRestore_Restored") + " " : string.Empty;
                    return ResticWorkResult.Done(database + appNotice);
                }
                return ResticWorkResult.Done("restored");
            }
            catch (OperationCanceledException)
            {
                return new ResticWorkResult { Cancelled = true };
            }
            finally
            {
                TryDeleteDirectory(directory);
            }
        }

        /// <summary>Opens a saved copy without giving it to anyone.</summary>
        /// <remarks>
        /// The read-only counterpart to <see cref="RestoreAsync"/>. The copy is
        /// unpacked into a temporary folder and nothing is put back into the
        /// database.
        /// </remarks>
        public static async Task<ResticWorkResult> ExportAsync(ResticJob job, CancellationToken cancellationToken)
        {
            if (job is null || !job.IsAdmin) return ResticWorkResult.Fail("admin");
            if (string.IsNullOrWhiteSpace(job.SnapshotId)) return ResticWorkResult.Fail("snapshot");
            var place = FindPlace(job);
            if (place is null) return ResticWorkResult.Fail("places");
            // Lets a "lan" place log in to its share before restic reads it.
            await ConnectNetworkAsync(job, place).ConfigureAwait(false);
            var directory = Path.Combine(Path.GetTempPath(), "lorlevel-restic-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var result = await RunAsync(job, place, ResticPlan.RestoreArguments(place.Repository, job.SnapshotId, directory), cancellationToken).ConfigureAwait(false);
                if (!result.Ok)
                {
                    var message = result.StandardError.Length == 0 ? "restore" : result.StandardError;
                    ResticFailures.Log("the copy was not read. " + message, null);
                    // There is no finally block here, so each failure path deletes the folder
                    // itself.
                    TryDeleteDirectory(directory);
                    return ResticWorkResult.Fail(message);
                }
                // The files are left in place on purpose so the caller can
                // open the folder it is given.
                return new ResticWorkResult { Ok = true, Detail = "exported", ExportFolder = directory };
            }
            catch (OperationCanceledException)
            {
                // The folder is removed on cancellation too, because only a successful export
                // hands it to the caller.
                TryDeleteDirectory(directory);
                return new ResticWorkResult { Cancelled = true };
            }
        }

        /// <summary>
        /// The ApplyDump of a restore into a new database: it is made beside the one in use, on
        /// the same server and account, and the copy's database is put into it.
        /// </summary>
        public static async Task<BackupWorkResult> ApplyIntoNewDatabaseAsync(string connectionString, string name, string sqlPath, CancellationToken cancellationToken)
        {
            // Creates the named database over a connection to the given server. Only MySQL errors
            // and privilege errors become a Failed result; any other exception propagates.
            try
            {
                using (var server = TestRun.OpenConnection(connectionString))
                {
                    await server.OpenAsync(cancellationToken).ConfigureAwait(false);
                    await ChurchSqlDump.CreateDatabaseAsync(server, name, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is MySqlConnector.MySqlException || ex is DatabasePrivilegeException)
            {
                return BackupWorkResult.Make(BackupWorkKind.Failed, BackupPrivacy.PublicError(ex), null, null);
            }
            // Keeps every other part of the connection string and changes only the database, so
            // the dump goes into the new one.
            var target = new MySqlConnector.MySqlConnectionStringBuilder(connectionString) { Database = name };
            // Applied as not hosted and with no progress reporter.
            return await DatabaseBackupService.ApplyDumpFileAsync(target.ConnectionString, sqlPath, false, null, null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Connects a network share if needed, probes the repository by listing snapshots,
        /// initialises the repository when ResticPlan.NeedsInit matches the error, then backs up
        /// and prunes. It returns an empty string on success. The sqlPath parameter may be the
        /// whole folder rather than the .sql file.
        /// </summary>
        private static async Task<string> BackupPlaceAsync(ResticJob job, ResticDestination place, string sqlPath, string tag, CancellationToken cancellationToken)
        {
            await ConnectNetworkAsync(job, place).ConfigureAwait(false);
            var check = await RunAsync(job, place, ResticPlan.SnapshotArguments(place.Repository), cancellationToken).ConfigureAwait(false);
            // A failed check that neither needs init nor has a missing executable falls through,
            // and the backup call then reports its own error.
            if (!check.Ok && ResticPlan.NeedsInit(check.StandardError))
            {
                var init = await RunAsync(job, place, ResticPlan.InitArguments(place.Repository), cancellationToken).ConfigureAwait(false);
                if (!init.Ok) return init.StandardError.Length == 0 ? "init" : init.StandardError;
            }
            else if (!check.Ok && check.MissingExecutable)
            {
                // The restic program could not be started, so no further calls are made for this
                // place.
                return "program";
            }

            // PartTag is passed alongside the normalized tag.
            var backup = await RunAsync(job, place, ResticPlan.BackupArguments(place.Repository, sqlPath, tag, job.PartTag), cancellationToken).ConfigureAwait(false);
            if (!backup.Ok) return backup.StandardError.Length == 0 ? "backup" : backup.StandardError;

            // A prune failure makes the place count as failed even though the backup itself
            // succeeded.
            var pruned = await PruneAsync(job, place, cancellationToken).ConfigureAwait(false);
            if (pruned.Length > 0) return pruned;
            return string.Empty;
        }

        /// <summary>Takes one copy out of a place without rewriting the rest.</summary>
        public static async Task<ResticWorkResult> DeleteAsync(ResticJob job, CancellationToken cancellationToken)
        {
            if (job is null || !job.IsAdmin) return ResticWorkResult.Fail("admin");
            if (string.IsNullOrWhiteSpace(job.SnapshotId)) return ResticWorkResult.Fail("snapshot");
            var place = FindPlace(job);
            if (place is null) return ResticWorkResult.Fail("places");
            await ConnectNetworkAsync(job, place).ConfigureAwait(false);
            // Passes a single-element id list to the forget arguments, so no other snapshot is
            // named.
            var result = await RunAsync(job, place, ResticPlan.ForgetIdsArguments(place.Repository, new[] { job.SnapshotId }), cancellationToken).ConfigureAwait(false);
            if (!result.Ok)
            {
                var message = result.StandardError.Length == 0 ? "delete" : result.StandardError;
                ResticFailures.Log("the copy was not deleted. " + message, null);
                return ResticWorkResult.Fail(message);
            }
            return ResticWorkResult.Done("deleted");
        }

        /// <summary>
        /// When KeepTagged is off, the daily, weekly and monthly counts are passed straight to
        /// restic's forget. When it is on, the snapshot list is read and BackupCopyRetention picks
        /// exact ids to forget. The method returns an empty string or an error message.
        /// </summary>
        private static async Task<string> PruneAsync(ResticJob job, ResticDestination place, CancellationToken cancellationToken)
        {
            if (!job.Settings.KeepTagged)
            {
                var result = await RunAsync(job, place, ResticPlan.ForgetArguments(place.Repository, job.Settings.DailyKeep, job.Settings.WeeklyKeep, job.Settings.MonthlyKeep), cancellationToken).ConfigureAwait(false);
                return result.Ok ? string.Empty : result.StandardError.Length == 0 ? "prune" : result.StandardError;
            }

            var list = await RunAsync(job, place, ResticPlan.SnapshotArguments(place.Repository), cancellationToken).ConfigureAwait(false);
            // Failing to read the list does not fail the place: old copies stay, and a warning is
            // logged.
            if (!list.Ok)
            {
                SimpleFileLogger.LogWarning("Database copy: the copy list could not be read, so old copies were left in place.", null);
                return string.Empty;
            }

            var snapshots = ResticPlan.ParseSnapshots(list.StandardOutput, null);
            // When no snapshots are parsed, it falls back to the plain count-based forget.
            if (snapshots.Count == 0)
            {
                var none = await RunAsync(job, place, ResticPlan.ForgetArguments(place.Repository, job.Settings.DailyKeep, job.Settings.WeeklyKeep, job.Settings.MonthlyKeep), cancellationToken).ConfigureAwait(false);
                return none.Ok ? string.Empty : none.StandardError.Length == 0 ? "prune" : none.StandardError;
            }

            var copies = new List<BackupCopyRef>(snapshots.Count);
            foreach (var one in snapshots)
                copies.Add(new BackupCopyRef { Id = one.Id, LocalTime = one.Time.ToLocalTime(), Tag = BackupTags.Display(string.Join(",", one.Tags)) });
            var remove = BackupCopyRetention.ChooseForgetIds(copies, job.Settings.DailyKeep, job.Settings.WeeklyKeep, job.Settings.MonthlyKeep, true);
            // When nothing needs removing, no forget call is made at all.
            if (remove.Count == 0) return string.Empty;

            var forgotten = await RunAsync(job, place, ResticPlan.ForgetIdsArguments(place.Repository, remove), cancellationToken).ConfigureAwait(false);
            return forgotten.Ok ? string.Empty : forgotten.StandardError.Length == 0 ? "prune" : forgotten.StandardError;
        }

        /// <summary>
        /// Runs synchronously even though it returns a Task. It acts only for the "lan" place when
        /// a network user is set. The result of TryConnect is not checked, so an unreachable share
        /// shows up as restic's own error.
        /// </summary>
        private static Task ConnectNetworkAsync(ResticJob job, ResticDestination place)
        {
            if (!string.Equals(place.Id, "lan", StringComparison.Ordinal)
                || job.Settings.NetworkUser.Length == 0) return Task.CompletedTask;
            // Access to a computer on the network needs its login.
            ChurchNetworkShare.TryConnect(job.Settings.LanPath, job.Settings.NetworkUser, job.NetworkPassword);
            return Task.CompletedTask;
        }

        private static Task<ResticProcessResult> RunAsync(ResticJob job, ResticDestination place, IReadOnlyList<string> arguments, CancellationToken cancellationToken)
        {
            // Falls back to a new runner for each call when the job supplies none.
            IResticProcess process = job.Process ?? new ResticProcessRunner();
            return process.RunAsync(new ResticInvocation
            {
                Executable = job.Executable,
                Arguments = arguments,
                Password = job.Password,
                B2KeyId = place.IsB2 ? job.Settings.B2KeyId : string.Empty,
                B2ApplicationKey = place.IsB2 ? job.B2ApplicationKey : string.Empty,
                UseS3 = place.UseS3,
                SshPassword = place.IsSftp ? job.SftpPassword : string.Empty,
            }, cancellationToken);
        }

        /// <summary>The place to use, or the first one there is.</summary>
        private static ResticDestination FindPlace(ResticJob job)
        {
            var places = ResticPlan.Destinations(job.Settings, job.ChurchId);
            if (places.Count == 0) return null;
            // A blank DestinationId takes the first place in the order ResticPlan.Destinations
            // returns.
            if (string.IsNullOrWhiteSpace(job.DestinationId)) return places[0];
            foreach (var place in places)
            {
                if (string.Equals(place.Id, job.DestinationId, StringComparison.Ordinal)) return place;
            }
            // An Id that matches no place gives null, which callers report as "places".
            return null;
        }

        private static long FileLength(string path)
        {
            try
            {
                // Any error counts as zero, so measuring sizes cannot fail a backup.
                return File.Exists(path) ? new FileInfo(path).Length : 0L;
            }
            catch (Exception)
            {
                return 0L;
            }
        }

        /// <summary>
        /// Deletes the folder recursively. Any exception is logged and swallowed, so cleanup cannot
        /// replace the operation's result.
        /// </summary>
        private static void TryDeleteDirectory(string directory)
        {
            try
            {
                if (Directory.Exists(directory)) Directory.Delete(directory, true);
            }
            catch (Exception exception)
            {
                ResticFailures.Log("a temporary database file was not removed.", exception);
            }
        }
    }
}
