/*
 * Backs up a church's website by asking the site over HTTP to build an archive, polling it step by
 * step until the job reports "ready", and downloading the archive in 1 MiB pieces to a temp file.
 * It then seals the archive into a password-protected .swbak file, verifies it, prunes older
 * backups and copies it to other checked places. RunAsync does this work and returns a
 * BackupWorkResult built by Note, which also logs the outcome, so failures come back as "code:..."
 * details rather than as exceptions. RunWithDatabase and RunScheduledAsync read the church's two
 * jobs and run the database job before the files job. Finish and Remember store each outcome on
 * the schedule, where StatusLine and the due checks read it later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

public static class WebsiteBackupWork
{
    /// <summary>
    /// Caps the number of poll steps. JobLimit is a wall-clock cap set once before the readiness
    /// check, and it bounds both the polling and the download together.
    /// </summary>
    private const int StepLimit = 10000;
    private static readonly TimeSpan JobLimit = TimeSpan.FromMinutes(30);

    /// <summary>
    /// A churchId of 0 means the active tenant. The handler, when given, is passed to every client
    /// call. The password and folder are checked before any network call, and the site and login
    /// are checked next. Every exit, including cancellation, goes through Note, so each run leaves
    /// exactly one "website" log entry.
    /// </summary>
    public static async Task<BackupWorkResult> RunAsync(WebsiteBackupSchedule schedule, string password, IProgress<BackupProgress>? progress, CancellationToken cancellationToken, HttpMessageHandler? handler = null, int churchId = 0)
    {
        schedule ??= new WebsiteBackupSchedule();
        string church = ChurchName();
        int church_id = churchId == 0 ? ChurchTenantService.Instance.ActiveTenantId : churchId;
        BackupSchedule database_schedule = BackupScheduleStore.Read(church_id);
        // EnsurePlaces runs with both schedules before ChooseFolder, so the folder choice sees
        // whatever it sets on the places.
        WebsiteBackupScheduleStore.EnsurePlaces(schedule, database_schedule);
        // The folder is chosen before the password check, so even the no-password failure is
        // logged against that folder. An empty result means no place was ready.
        string write_folder = ChooseFolder(schedule, database_schedule);
        if (string.IsNullOrEmpty(password)) {
            return Note(write_folder, 0, "failed", "code:nopassword");
        }
        if (write_folder.Length == 0) {
            return Note(string.Empty, 0, "failed", "code:nofolder");
        }

        string site = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');
        ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadForChurch(church_id);
        if (site.Length == 0) {
            return Note(write_folder, 0, "failed", "code:websitesite");
        }
        if (login.Username.Length == 0 || string.IsNullOrWhiteSpace(login.AppPassword)) {
            return Note(write_folder, 0, "failed", "code:websitelogin");
        }

        // filesJob picks the file name here, and retention later uses it to decide which existing
        // files count as the same kind of backup.
        bool filesJob = WebsiteBackupRules.IsFilesInclude(schedule.Include);
        string final_path = Path.Combine(write_folder, filesJob
            ? BackupNames.WebsiteFilesFileName(church, DateTime.Now)
            : BackupNames.WebsiteFileName(church, DateTime.Now));
        // A random GUID in "N" form keeps concurrent runs from sharing a temp file. The finally
        // block always deletes this file.
        string temp_done = Path.Combine(Path.GetTempPath(), "lorlevel-website-" + Guid.NewGuid().ToString("N") + ".zip");
        // Stays empty until the site hands back a job. The finally block asks the site to delete
        // the job only when this is set.
        string job_id = string.Empty;
        DateTime limit = DateTime.UtcNow + JobLimit;
        try {
            progress?.Report(new BackupProgress { Phase = "website", Completed = 0, Total = 0, Detail = Strings.WebsiteBackup_Checking });
            WebsiteBackupReply check = await WebsiteBackupClient.CheckAsync(site, login.Username, login.AppPassword, handler, cancellationToken).ConfigureAwait(false);
            // A non-empty readiness code means the site cannot run a backup. The two plugin codes
            // get their own log wording.
            string ready_fail = WebsiteBackupClient.ReadinessCode(check);
            if (ready_fail.Length > 0) {
                string ready_why = ready_fail == "code:websiteplugin"
                    ? "the website plugin is missing or too old, so this backup was skipped"
                    : ready_fail == "code:websitefreeplugin"
                        ? "the website has the free WordPress.org plugin, so this backup was skipped"
                        : "the website is not ready for a backup";
                LogReply(ready_why, check, login.AppPassword);
                return Note(write_folder, 0, "failed", ready_fail);
            }

            progress?.Report(new BackupProgress { Phase = "website", Completed = 0, Total = 0, Detail = PhaseText(check.Phase) });
            WebsiteBackupReply start = await WebsiteBackupClient.StartAsync(site, login.Username, login.AppPassword, schedule.Include, handler, cancellationToken).ConfigureAwait(false);
            // A reply without a job id counts as a failure even when Ok is true, because every
            // later call needs the id.
            if (!start.Ok || start.JobId.Length == 0) {
                LogReply("the website did not start the backup", start, login.AppPassword);
                return Note(write_folder, 0, "failed", CodeFor(start));
            }
            job_id = start.JobId;
            // Starting from the start reply means that if the job is already "ready", the loop
            // body never runs and the download begins at once.
            WebsiteBackupReply said = start;
            // "failed" is checked at the top of each pass, so a failed status with no Error text
            // is still caught on the next iteration.
            for (int step = 0; step < StepLimit && !string.Equals(said.JobStatus, "ready", StringComparison.Ordinal); step++) {
                cancellationToken.ThrowIfCancellationRequested();
                if (DateTime.UtcNow > limit) {
                    LogReply("the website backup took too long", said, login.AppPassword);
                    return Note(write_folder, 0, "failed", "code:websitetimeout");
                }
                if (string.Equals(said.JobStatus, "failed", StringComparison.Ordinal)) {
                    LogReply("the website backup failed", said, login.AppPassword);
                    return Note(write_folder, 0, "failed", CodeFor(said));
                }
                said = await WebsiteBackupClient.StepAsync(site, login.Username, login.AppPassword, job_id, handler, cancellationToken).ConfigureAwait(false);
                progress?.Report(new BackupProgress { Phase = "website", Completed = 0, Total = 0, Detail = PhaseText(said.Phase) });
                if (said.TimedOut) {
                    LogReply("one step took too long", said, login.AppPassword);
                    return Note(write_folder, 0, "failed", "code:websitetimeout");
                }
                if (!string.IsNullOrEmpty(said.Error) && string.Equals(said.JobStatus, "failed", StringComparison.Ordinal)) {
                    LogReply("the website backup failed", said, login.AppPassword);
                    return Note(write_folder, 0, "failed", CodeFor(said));
                }
                // These statuses end the run at once instead of being retried. CodeFor turns 0
                // into offline, 401 into a login failure, 403 into an admin failure and 404 into a
                // plugin failure.
                if (said.Status == 401 || said.Status == 403 || said.Status == 404 || said.Status == 0) {
                    LogReply("the website stopped answering", said, login.AppPassword);
                    return Note(write_folder, 0, "failed", CodeFor(said));
                }
            }
            // Reached only when StepLimit passes ran without the job becoming "ready".
            if (!string.Equals(said.JobStatus, "ready", StringComparison.Ordinal)) {
                LogReply("the website backup did not become ready", said, login.AppPassword);
                return Note(write_folder, 0, "failed", said.TimedOut ? "code:websitetimeout" : "code:websitefile");
            }

            long total = 0;
            using (FileStream temp_stream = new FileStream(temp_done, FileMode.Create, FileAccess.Write, FileShare.None)) {
                // at is the byte offset of the next request. The loop ends on an empty piece or
                // once at reaches the total the site reported.
                for (long at = 0; ; ) {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (DateTime.UtcNow > limit) {
                        LogReply("the download took too long", said, login.AppPassword);
                        return Note(write_folder, 0, "failed", "code:websitetimeout");
                    }
                    // Each request asks for up to 1048576 bytes. For a 2.5 MiB archive the pieces
                    // are 1 MiB, 1 MiB and 0.5 MiB. After the third piece at is 2621440, which is
                    // at least the total, so the loop breaks without needing an empty request.
                    WebsiteBackupChunk piece = await WebsiteBackupClient.DownloadAsync(site, login.Username, login.AppPassword, job_id, at, 1048576, handler, cancellationToken).ConfigureAwait(false);
                    if (!piece.Ok) {
                        SimpleFileLogger.WriteWarning("Website backup: a piece of the archive was not read. Status " + piece.Status.ToString(CultureInfo.InvariantCulture) + ".");
                        // A message equal to the timed-out text means timeout, and status 0 means
                        // offline. Otherwise 403 maps to admin, 404 to plugin, and any other
                        // status to offline.
                        string code = piece.Message == Strings.WebsiteBackup_TimedOut ? "code:websitetimeout" : piece.Status == 0 ? "code:websiteoffline" : CodeForStatus(piece.Status);
                        return Note(write_folder, 0, "failed", code);
                    }
                    total = piece.Total;
                    // An empty piece ends the download, so a total that is too high cannot make
                    // this loop spin forever; if fewer than total bytes came, the run fails.
                    if (piece.Bytes.Length == 0) {
                        if (at < total) {
                            SimpleFileLogger.WriteWarning("Website backup: the archive ended before its reported size.");
                            return Note(write_folder, 0, "failed", "code:websitefile");
                        }
                        break;
                    }
                    await temp_stream.WriteAsync(piece.Bytes, cancellationToken).ConfigureAwait(false);
                    at += piece.Bytes.Length;
                    // Progress uses ints, so both values are clamped to int.MaxValue. Total is
                    // raised to at least 1 when the site reports 0.
                    progress?.Report(new BackupProgress { Phase = "website", Completed = at > int.MaxValue ? int.MaxValue : (int)at, Total = total > int.MaxValue ? int.MaxValue : (int)Math.Max(total, 1), Detail = Strings.WebsiteBackup_Working });
                    if (at >= total) {
                        break;
                    }
                }
            }

            Directory.CreateDirectory(write_folder);
            // Kind is "website" for both the files job and the database job. The file name is what
            // tells them apart.
            BackupManifest manifest = new BackupManifest {
                Church = church,
                CreatedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                AppVersion = DatabaseBackupService.AppVersion(),
                Kind = "website"
            };
            // The finished temp download is read from its start and written into final_path under
            // the backup password.
            using (FileStream input = File.OpenRead(temp_done)) {
                await SwbakFormat.WriteAsync(final_path, password, manifest, input, 600_000, cancellationToken).ConfigureAwait(false);
            }
            progress?.Report(new BackupProgress { Phase = "verify", Completed = 0, Total = 1, Detail = Path.GetFileName(final_path) });
            // The new file is read back with the same password. If the check fails, the file is
            // deleted so no unreadable backup is left behind.
            if (!await SwbakFormat.VerifyAsync(final_path, password, cancellationToken).ConfigureAwait(false)) {
                TryDelete(final_path);
                return Note(write_folder, 0, "failed", "code:verify");
            }

            // The size is taken before retention and copying, so it reflects the file just
            // written.
            long kept = FileLength(final_path);
            List<string> left_out = new List<string>();
            // Errors here are only logged, and the run still counts as saved. If either call
            // throws, left_out stays the empty list, so no places are reported as missed.
            try {
                ApplyWebsiteRetention(write_folder, church, schedule.DailyKeep, schedule.WeeklyKeep, schedule.MonthlyKeep, final_path, filesJob);
                left_out = CopyToPlaces(schedule, final_path, church, write_folder, schedule.DailyKeep, schedule.WeeklyKeep, schedule.MonthlyKeep, filesJob);
            } catch (Exception error) {
                SimpleFileLogger.WriteWarning("Website backup: a copy or an old file was not removed. " + BackupPrivacy.PublicError(error), error);
            }
            // The detail is the bare file name. Finish stores it as LastFile.
            BackupWorkResult ok = Note(write_folder, kept, "ok", Path.GetFileName(final_path) ?? string.Empty);
            ok.ProblemPaths.AddRange(left_out);
            return ok;
        } catch (OperationCanceledException) {
            TryDelete(final_path);
            TryDelete(final_path + ".partial");
            return Note(write_folder, 0, "cancelled", "code:cancelled");
        } catch (Exception error) {
            TryDelete(final_path);
            TryDelete(final_path + ".partial");
            SimpleFileLogger.WriteWarning("Website backup: the backup did not finish.", error);
            return Note(write_folder, 0, "failed", "code:websiteoffline");
        } finally {
            TryDelete(temp_done);
            if (job_id.Length > 0) {
                await WebsiteBackupClient.DeleteAsync(site, login.Username, login.AppPassword, job_id, handler, CancellationToken.None).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// When called off the UI thread, it re-enters itself on the form's thread through Invoke and
    /// waits there. All exceptions are logged and never reach the caller.
    /// </summary>
    public static void RunWithDatabase(Form? owner, string password)
    {
        try {
            if (owner != null && !owner.IsDisposed && owner.InvokeRequired) {
                owner.Invoke(new Action(() => RunWithDatabase(owner, password)));
                return;
            }

            int church_id = ChurchTenantService.Instance.ActiveTenantId;
            WebsiteBackupJobs jobs = WebsiteBackupScheduleStore.ReadJobs(church_id);
            RunOneWithDatabase(owner, password, church_id, jobs.Database);
            RunOneWithDatabase(owner, password, church_id, jobs.Files);
        } catch (Exception error) {
            SimpleFileLogger.WriteWarning("Website backup: the backup did not finish.", error);
        }
    }

    /// <summary>
    /// Only enabled schedules whose normalized frequency is "with-database" run here. With no owner
    /// form, the backup runs synchronously on this thread. With a form, the form runs it, and the
    /// lambda uses the password the form hands back (typed) rather than the one passed in.
    /// </summary>
    private static void RunOneWithDatabase(Form? owner, string password, int churchId, WebsiteBackupSchedule? schedule)
    {
        if (schedule == null || !schedule.Enabled || WebsiteBackupRules.NormalizeFrequency(schedule.Frequency) != "with-database") {
            return;
        }
        if (string.IsNullOrEmpty(password)) {
            BackupLog.Record("website", string.Empty, 0, "failed", "code:nopassword");
            Remember(churchId, schedule, "failed", string.Empty);
            return;
        }

        BackupWorkResult result;
        if (owner == null || owner.IsDisposed) {
            result = RunAsync(schedule, password, null, CancellationToken.None, null, 0).ConfigureAwait(false).GetAwaiter().GetResult();
            Finish(owner, churchId, schedule, result);
            return;
        }
        result = FormBackupProgress.RunWithPassword(owner, password, (typed, progress, token) => RunAsync(schedule, typed, progress, token, null, 0), Strings.WebsiteBackup_Form);
        Finish(owner, churchId, schedule, result);
    }

    /// <summary>
    /// Each job decides for itself whether it is due. An exception ends both jobs and is only
    /// logged.
    /// </summary>
    public static async Task RunScheduledAsync(Form? owner)
    {
        try {
            int church_id = ChurchTenantService.Instance.ActiveTenantId;
            WebsiteBackupJobs jobs = WebsiteBackupScheduleStore.ReadJobs(church_id);
            await RunOneScheduledAsync(owner, church_id, jobs.Database).ConfigureAwait(false);
            await RunOneScheduledAsync(owner, church_id, jobs.Files).ConfigureAwait(false);
        } catch (Exception error) {
            SimpleFileLogger.WriteWarning("Website backup: a scheduled backup did not finish.", error);
        }
    }

    /// <summary>
    /// An "ok" result with an empty LastFile, or any unknown result, falls through to the enable
    /// prompt.
    /// </summary>
    public static string StatusLine(WebsiteBackupSchedule? schedule)
    {
        if (schedule == null || !schedule.Enabled) {
            return Strings.WebsiteBackup_StatusOff;
        }
        if (string.Equals(schedule.LastResult, "ok", StringComparison.Ordinal) && schedule.LastFile.Length > 0) {
            return string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastOk, When(schedule.LastRunUtc), Path.GetFileName(schedule.LastFile));
        }
        if (string.Equals(schedule.LastResult, "failed", StringComparison.Ordinal)) {
            return string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastFailed, When(schedule.LastRunUtc));
        }
        if (string.Equals(schedule.LastResult, "cancelled", StringComparison.Ordinal)) {
            return string.Format(CultureInfo.CurrentCulture, Strings.Backup_LastCancelled, When(schedule.LastRunUtc));
        }
        return Strings.WebsiteBackup_Enable;
    }

    /// <summary>
    /// Details that start with "code:" are turned into text by BackupLog.DetailText. Any other
    /// detail is appended to the generic failure sentence.
    /// </summary>
    public static string Sentence(BackupWorkResult result)
    {
        if (result.Kind == BackupWorkKind.Saved) {
            return Strings.WebsiteBackup_Saved;
        }
        if (result.Kind == BackupWorkKind.Cancelled) {
            return Strings.Backup_Cancelled;
        }
        if (result.Detail.StartsWith("code:", StringComparison.Ordinal)) {
            return BackupLog.DetailText(result.Detail);
        }
        return result.Detail.Length == 0 ? Strings.WebsiteBackup_Failed : Strings.WebsiteBackup_Failed + " " + result.Detail;
    }

    /// <summary>
    /// Collects the checked places with non-blank paths, trimmed and in order. The first is
    /// preferred and the rest are offered to ChooseWriteFolder as alternatives, each tested with
    /// RootIsReady. With no places it falls back to the database folder or the default folder, but
    /// only if that root is ready. Otherwise it returns an empty string, which RunAsync reports as
    /// "code:nofolder".
    /// </summary>
    public static string ChooseFolder(WebsiteBackupSchedule? website, BackupSchedule? database)
    {
        List<BackupLocation> all = new List<BackupLocation>();
        if (website?.Places != null) {
            foreach (WebsiteBackupPlace? place in website.Places) {
                if (place != null && place.Checked && !string.IsNullOrWhiteSpace(place.Path)) {
                    all.Add(new BackupLocation { Path = place.Path.Trim(), Enabled = true });
                }
            }
        }
        if (all.Count == 0) {
            string legacy = database != null && !string.IsNullOrWhiteSpace(database.Folder) ? database.Folder.Trim() : BackupNames.DefaultFolder();
            return BackupLocationCopy.RootIsReady(legacy) ? legacy : string.Empty;
        }
        string first = all[0].Path;
        List<BackupLocation> rest = new List<BackupLocation>();
        for (int i = 1; i < all.Count; i++) {
            rest.Add(all[i]);
        }
        return BackupLocationCopy.ChooseWriteFolder(first, rest, BackupLocationCopy.RootIsReady);
    }

    /// <summary>
    /// Only a saved run warns about places that did not get a copy. Cancelled and failed runs just
    /// record their result.
    /// </summary>
    private static void Finish(Form? owner, int churchId, WebsiteBackupSchedule schedule, BackupWorkResult result)
    {
        if (result.Kind == BackupWorkKind.Saved) {
            Remember(churchId, schedule, "ok", result.Detail);
            if (result.ProblemPaths.Count > 0) {
                BackupLocationNotice.Warn(owner, result.ProblemPaths);
            }
            return;
        }
        if (result.Kind == BackupWorkKind.Cancelled) {
            Remember(churchId, schedule, "cancelled", string.Empty);
            return;
        }
        Remember(churchId, schedule, "failed", string.Empty);
    }

    /// <summary>
    /// The time is stored in round-trip "o" form, which When and RunOneScheduledAsync parse back.
    /// LastFile is cleared unless the result is "ok". The schedule is changed in memory even if
    /// TrySave does not persist it.
    /// </summary>
    private static void Remember(int churchId, WebsiteBackupSchedule schedule, string result, string path)
    {
        schedule.LastRunUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        schedule.LastResult = result;
        schedule.LastFile = result == "ok" ? path : string.Empty;
        WebsiteBackupScheduleStore.TrySave(churchId, schedule);
    }

    /// <summary>
    /// last is set only when the previous run was "ok", so a failed or cancelled run does not count
    /// as the last success for IsDue. TriedThisSlot is also checked, so a job is not run a second
    /// time within the same slot. The password comes from the church's secret store, since no form
    /// asks for one.
    /// </summary>
    private static async Task RunOneScheduledAsync(Form? owner, int churchId, WebsiteBackupSchedule schedule)
    {
        DateTime now = DateTime.Now;
        DateTime? last = null;
        if (DateTime.TryParse(schedule.LastRunUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime parsed) && string.Equals(schedule.LastResult, "ok", StringComparison.Ordinal)) {
            last = parsed.ToLocalTime();
        }
        if (!WebsiteBackupRules.IsDue(schedule, now, last) || WebsiteBackupRules.TriedThisSlot(schedule, now)) {
            return;
        }
        string password = ChurchSecretStore.ReadActive("backup-password");
        if (password.Length == 0) {
            BackupLog.Record("website", string.Empty, 0, "failed", "code:nopassword");
            Remember(churchId, schedule, "failed", string.Empty);
            return;
        }

        BackupWorkResult result = await RunAsync(schedule, password, null, CancellationToken.None, null, 0).ConfigureAwait(false);
        Finish(owner, churchId, schedule, result);
    }

    /// <summary>
    /// Returns the folders that did not get a copy. The write folder is skipped because the file is
    /// already there. A root that is not ready is logged as skipped, and after a successful copy
    /// retention runs in that folder, protecting the copied file.
    /// </summary>
    private static List<string> CopyToPlaces(WebsiteBackupSchedule schedule, string savedPath, string church, string writeFolder, int dailyKeep, int weeklyKeep, int monthlyKeep, bool filesJob)
    {
        List<string> left_out = new List<string>();
        foreach (WebsiteBackupPlace place in schedule.Places) {
            if (place == null || !place.Checked || string.IsNullOrWhiteSpace(place.Path)) {
                continue;
            }
            string folder = place.Path.Trim();
            if (SameFolder(folder, writeFolder)) {
                continue;
            }
            if (!BackupLocationCopy.RootIsReady(folder)) {
                left_out.Add(folder);
                BackupLog.Record("copy", folder, FileLength(savedPath), "skipped", "code:missing");
                continue;
            }
            if (DatabaseBackupService.TryCopyBackup(savedPath, folder)) {
                BackupLog.Record("copy", folder, FileLength(savedPath), "ok", Path.GetFileName(savedPath) ?? string.Empty);
                ApplyWebsiteRetention(folder, church, dailyKeep, weeklyKeep, monthlyKeep, Path.Combine(folder, Path.GetFileName(savedPath) ?? string.Empty), filesJob);
            } else {
                left_out.Add(folder);
            }
        }
        return left_out;
    }

    /// <summary>
    /// Only .swbak files that match this church and job kind are considered, dated by their last
    /// write time. ChooseDeletes is given protectPath so the newest backup is never chosen. Whether
    /// a delete worked is judged by the file still existing, because TryDelete hides errors.
    /// </summary>
    private static void ApplyWebsiteRetention(string folder, string church, int dailyKeep, int weeklyKeep, int monthlyKeep, string protectPath, bool filesJob)
    {
        List<(string Path, DateTime Created)> all = new List<(string Path, DateTime Created)>();
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) {
            return;
        }
        foreach (string file in Directory.EnumerateFiles(folder, "*.swbak")) {
            bool kind = filesJob ? BackupNames.IsWebsiteFilesCandidate(file, church) : BackupNames.IsWebsiteCandidate(file, church);
            if (kind) {
                all.Add((file, File.GetLastWriteTime(file)));
            }
        }
        foreach (string? old in BackupRetention.ChooseDeletes(all, dailyKeep, weeklyKeep, monthlyKeep, protectPath)) {
            long old_bytes = FileLength(old);
            TryDelete(old);
            bool removed = !File.Exists(old);
            BackupLog.Record("prune", folder, old_bytes, removed ? "ok" : "failed", removed ? (Path.GetFileName(old) ?? string.Empty) : "code:prune");
        }
    }

    /// <summary>
    /// Every result string other than "ok" and "cancelled" maps to Failed.
    /// </summary>
    private static BackupWorkResult Note(string folder, long bytes, string result, string detail)
    {
        BackupLog.Record("website", folder, bytes, result, detail);
        BackupWorkKind kind;
        if (string.Equals(result, "ok", StringComparison.Ordinal)) kind = BackupWorkKind.Saved;
        else if (string.Equals(result, "cancelled", StringComparison.Ordinal)) kind = BackupWorkKind.Cancelled;
        else kind = BackupWorkKind.Failed;
        return BackupWorkResult.Make(kind, detail);
    }

    /// <summary>
    /// Unknown or empty phases show the generic working text.
    /// </summary>
    private static string PhaseText(string phase)
    {
        if (string.Equals(phase, "files", StringComparison.Ordinal)) {
            return Strings.WebsiteBackup_PhaseFiles;
        }
        if (string.Equals(phase, "database", StringComparison.Ordinal)) {
            return Strings.WebsiteBackup_PhaseDatabase;
        }
        return Strings.WebsiteBackup_Working;
    }

    /// <summary>
    /// Redacting before truncating matters: cutting first could leave part of the secret at the
    /// 300-character edge, and that part would no longer match for removal.
    /// </summary>
    private static void LogReply(string what, WebsiteBackupReply reply, string secret)
    {
        // Keep the detail that made the website say no. Secrets stay out
        // of the text.
        string detail = WebsiteBackupClient.Redact(reply.LogDetail, secret);
        if (detail.Length > 300) {
            detail = detail.Substring(0, 300);
        }
        SimpleFileLogger.WriteWarning("Website backup: " + what + ". Status " + reply.Status.ToString(CultureInfo.InvariantCulture) + ". Version " + reply.Version + ". Phase " + reply.Phase + ". " + detail);
    }

    /// <summary>
    /// Timeout wins first. A readiness code is used only when there is no job id, so after a job
    /// has started the HTTP status and the Error text decide the code instead.
    /// </summary>
    private static string CodeFor(WebsiteBackupReply reply)
    {
        if (reply.TimedOut) return "code:websitetimeout";
        string ready = WebsiteBackupClient.ReadinessCode(reply);
        if (ready.Length > 0 && reply.JobId.Length == 0) return ready;
        if (reply.Status == 404) return "code:websiteplugin";
        if (reply.Status == 403) return "code:websiteadmin";
        if (reply.Status == 401 || reply.Status == 0) return reply.Status == 0 ? "code:websiteoffline" : "code:websitelogin";
        if (string.Equals(reply.Error, "dump", StringComparison.Ordinal)) return "code:websitedump";
        if (string.Equals(reply.Error, "files", StringComparison.Ordinal)) return "code:websitefile";
        return "code:websitefile";
    }

    /// <summary>
    /// Used for download failures, where only the HTTP status is known.
    /// </summary>
    private static string CodeForStatus(int status) => status switch { 403 => "code:websiteadmin", 404 => "code:websiteplugin", _ => "code:websiteoffline" };

    /// <summary>
    /// "church" is used whenever the tenant name cannot be read. It feeds the file names and the
    /// retention matching.
    /// </summary>
    private static string ChurchName()
    {
        try {
            return ChurchTenantService.Instance.ChurchNameOrDefault;
        } catch (Exception) {
            return "church";
        }
    }

    /// <summary>
    /// Times stored as UTC are shown in local time using the short "g" pattern. Unparseable text
    /// yields an empty string.
    /// </summary>
    private static string When(string utc)
    {
        if (DateTime.TryParse(utc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime parsed)) {
            DateTime local = parsed.Kind == DateTimeKind.Utc ? parsed.ToLocalTime() : parsed;
            return local.ToString("g", CultureInfo.CurrentCulture);
        }
        return string.Empty;
    }

    /// <summary>
    /// Compares full paths with trailing separators removed and ignoring case, so "D:\Backups\" and
    /// "d:\backups" are the same folder. If GetFullPath throws, the raw strings are compared
    /// instead.
    /// </summary>
    private static bool SameFolder(string left, string right)
    {
        try {
            string l = Path.GetFullPath(left ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string r = Path.GetFullPath(right ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(l, r, StringComparison.OrdinalIgnoreCase);
        } catch (Exception) {
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Returns 0 for a missing file or any error, so logging never throws.
    /// </summary>
    private static long FileLength(string path)
    {
        try {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        } catch (Exception) {
            return 0;
        }
    }

    /// <summary>
    /// Errors are swallowed. Callers that need to know whether the delete worked check File.Exists
    /// afterwards.
    /// </summary>
    private static void TryDelete(string path)
    {
        try {
            if (File.Exists(path)) {
                File.Delete(path);
            }
        } catch (Exception) {
        }
    }
}
