/*
 * Runs the scheduled database backup while the app is open: a Windows Forms timer calls Tick once
 * a minute, and Tick hands RunAsync to a background runner unless a test run is active or an
 * earlier run is still going. RunAsync reads the active church's schedule and stops if another PC
 * holds the primary role. When the schedule is due, it checks the password, folder and connection,
 * writes the backup, and records the outcome through Remember, which saves it to the schedule
 * store. After that it runs the church's other due backups and then the scheduled website copy.
 */
namespace PrineZo;

using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

/// <summary>Runs the schedule while the app is open: once a minute, quietly start a backup
/// when one is due.</summary>
public static class BackupScheduleRunner
{
    /// <summary>
    /// Non-null means Start has already run; further Start calls do nothing until Stop clears it.
    /// </summary>
    private static Timer? _timer;
    /// <summary>
    /// 0 when idle, 1 while a run is in progress; Tick sets it and only RunAsync's finally block
    /// clears it, so overlapping ticks never start a second run.
    /// </summary>
    private static int _running;

    public static void Start(Form main)
    {
        if (main == null || _timer != null)
        {
            return;
        }
        // 60000 ms is one minute between checks.
        var timer = new Timer { Interval = 60000 };
        timer.Tick += (_, _) => Tick(main);
        timer.Start();
        _timer = timer;
        // Checks once straight away so a backup that is already due does not wait a minute after
        // start-up.
        Tick(main);
    }

    public static void Stop()
    {
        // The field is cleared before the timer is disposed, so a later Start can create a fresh
        // timer.
        var timer = _timer;
        _timer = null;
        if (timer == null)
        {
            return;
        }
        timer.Stop();
        timer.Dispose();
    }

    private static void Tick(Form main)
    {
        if (TestRun.IsActive)
        {
            return;
        }
        // CompareExchange stores 1 only if the value was 0 and returns the old value, so a nonzero
        // result means a run is still going and this tick is skipped.
        if (main.IsDisposed || Interlocked.CompareExchange(ref _running, 1, 0) != 0)
        {
            return;
        }
        StartupSteps.RunOffUi("Backup schedule", () => RunAsync(main));
    }

    private static async Task RunAsync(Form main)
    {
        try
        {
            int churchId = ChurchTenantService.Instance.ActiveTenantId;
            var schedule = BackupScheduleStore.Read(churchId);
            var primary = PrineZoDatabase.Instance.ReadNotificationPrimary(
                NotificationMachineIdentity.MachineId,
                NotificationMachineIdentity.MachineName);
            // This early return also skips the other due backups and the website copy below; the
            // finally block still releases the running flag.
            if (!BackupScheduleRules.ThisPcRunsSchedule(primary.Effect))
            {
                return;
            }
            if (schedule.Enabled)
            {
                // Only a try recorded as "ok" counts as the last success, so after a failed or
                // cancelled try the slot stays unserved and the next tick tries again.
                DateTime? lastSuccess = null;
                DateTime utc;
                if (DateTime.TryParse(
                    schedule.LastRunUtc,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind,
                    out utc)
                    && string.Equals(schedule.LastResult, "ok", StringComparison.Ordinal))
                {
                    // RoundtripKind keeps the UTC kind written by the "o" format in Remember, so
                    // ToLocalTime converts it correctly before comparing with local slot times.
                    lastSuccess = utc.ToLocalTime();
                }
                // The primary-role check has already passed above, so true is passed here.
                if (BackupScheduleRules.IsDue(schedule, DateTime.Now, lastSuccess, true))
                {
                    string password = ChurchSecretStore.ReadActive("backup-password");
                    // Without a stored password nothing is written; the try is logged and saved as
                    // failed.
                    if (password.Length == 0)
                    {
                        BackupLog.Record("backup", schedule.Folder, 0, "failed", "code:nopassword");
                        Remember(churchId, schedule, "failed", string.Empty);
                    }
                    else
                    {
                        BackupLocationCopy.AdoptLegacy(schedule);
                        string target = BackupLocationCopy.ChooseWriteFolder(
                            schedule.Folder,
                            schedule.Locations,
                            BackupLocationCopy.RootIsReady);
                        // An empty result means no folder was ready; the locations are marked
                        // unavailable with the current UTC time and the user is warned.
                        if (target.Length == 0)
                        {
                            string when = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                            var unavailable = BackupLocationCopy.MarkUnavailable(schedule, when);
                            BackupLog.Record("backup", schedule.Folder, 0, "failed", "code:nofolder");
                            Remember(churchId, schedule, "failed", string.Empty);
                            BackupLocationNotice.Warn(main, unavailable);
                        }
                        else
                        {
                            // The chosen folder is created if missing before the output path
                            // inside it is used.
                            Directory.CreateDirectory(target);
                            string output = Path.Combine(
                                target,
                                BackupNames.FileName(
                                    ChurchTenantService.Instance.ChurchNameOrDefault,
                                    DateTime.Now));
                            string connection = ChurchTenantService.Instance.ActiveConnectionString;
                            if (connection.Length == 0)
                            {
                                BackupLog.Record("backup", target, 0, "failed", "code:noconnection");
                                Remember(churchId, schedule, "failed", string.Empty);
                            }
                            else
                            {
                                var result = await DatabaseBackupService
                                    .BackupAsync(
                                        connection,
                                        ChurchTenantService.Instance.ChurchNameOrDefault,
                                        output,
                                        password,
                                        null,
                                        CancellationToken.None,
                                        600000)
                                    .ConfigureAwait(false);
                                // Only a saved backup finishes the copy work, records "ok" with
                                // the file path, and then starts the website backup with the same
                                // password.
                                if (result.Kind == BackupWorkKind.Saved)
                                {
                                    var report = DatabaseBackupService.FinishSuccessfulBackup(
                                        schedule,
                                        output,
                                        ChurchTenantService.Instance.ChurchNameOrDefault);
                                    Remember(churchId, schedule, "ok", output);
                                    if (report.HasProblem)
                                    {
                                        BackupLocationNotice.Warn(main, report.ProblemPaths);
                                    }
                                    WebsiteBackupWork.RunWithDatabase(main, password);
                                }
                                else if (result.Kind == BackupWorkKind.Cancelled)
                                {
                                    Remember(churchId, schedule, "cancelled", string.Empty);
                                }
                                else
                                {
                                    Remember(churchId, schedule, "failed", string.Empty);
                                }
                            }
                        }
                    }
                }
            }
            // This runs whenever this PC has the primary role, even when the schedule above is
            // disabled or not due.
            await ChurchBackupScheduler.RunDueAsync(churchId).ConfigureAwait(false);
            // The scheduled website copy runs after the database backup above.
            await WebsiteBackupWork.RunScheduledAsync(main).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // PublicError removes line breaks, shortens the message and replaces text that may
            // hold credentials.
            SimpleFileLogger.LogError("A scheduled database backup did not finish. " + BackupPrivacy.PublicError(exception));
        }
        finally
        {
            Interlocked.Exchange(ref _running, 0);
        }
    }

    /// <summary>Records a scheduled try so the window and the Log can show it.</summary>
    private static void Remember(int churchId, BackupSchedule schedule, string result, string path)
    {
        // Written in "o" format so RunAsync can parse it back with RoundtripKind; LastFile is kept
        // only for an "ok" result, and TrySave also clamps and normalizes the schedule before
        // writing.
        schedule.LastRunUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        schedule.LastResult = result;
        schedule.LastFile = result == "ok" ? path : string.Empty;
        BackupScheduleStore.TrySave(churchId, schedule);
    }
}
