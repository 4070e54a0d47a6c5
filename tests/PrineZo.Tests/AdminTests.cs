/*
 * Tests the administration side of the program: a restic process runner driven through throwaway
 * shell scripts, folder backups and restic copies run against this machine's MariaDB server and
 * installed restic program, and the pure rules for backup schedules, retention and the schedule
 * store. They also cover bug-report composing, log masking, field-help lookup, the AI writing
 * guards, and temporary sign-in passwords held in scratch databases. The small helpers Script,
 * RootConnection, Sql and Count are shared by the tests. Each database test drops its own named
 * databases both before it starts and in its finally block, so a run that stopped halfway does not
 * break the next one.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace PrineZo.Tests;

// Admin, backup, AI and help: the restic runner the backup copies go through.
public class AdminTests
{
    // --- Restic runner --------------------------------------------------------------------------

    private static string Script(string body)
    {
        // The random name lets parallel runs keep their scripts apart, and the file goes in the
        // temp folder so the finally blocks can delete it.
        var path = Path.Combine(Path.GetTempPath(), "admin-restic-" + System.Guid.NewGuid().ToString("N") + ".sh");
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        // Without the execute bit the runner could not start the script. Waiting for chmod to exit
        // makes sure the bit is set before the caller runs the file.
        System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
        return path;
    }

    // Each await leaves the test's thread: the first use of the program's assembly (its module
    // initializer builds a Windows Forms control) puts a WindowsFormsSynchronizationContext on that
    // thread, and with no message loop there an await that returns to it never resumes.
    [Fact]
    public async Task Restic_runner_passes_arguments_whole_and_the_password_and_bucket_keys_through_the_environment()
    {
        // The script echoes its third and fourth arguments and three environment variables,
        // separated by bars. Arguments one and two are "-r repo", so $3 and $4 show whether the
        // later arguments arrived whole.
        var restic = Script("printf '%s|%s|%s|%s|%s' \"$3\" \"$4\" \"$RESTIC_PASSWORD\" \"$AWS_ACCESS_KEY_ID\" \"$B2_ACCOUNT_ID\"");
        try
        {
            // UseS3 is set here, so the test expects the key id in AWS_ACCESS_KEY_ID and
            // B2_ACCOUNT_ID left empty. That is why the expected output ends with an empty last
            // field.
            var s3 = await new ResticProcessRunner().RunAsync(new ResticInvocation
            {
                Executable = restic,
                Arguments = new[] { "-r", "repo", "backup", "C:\\Church Data\\my \"copy\".sql" },
                Password = "secret",
                B2KeyId = "key-id",
                B2ApplicationKey = "app-key",
                UseS3 = true,
            }, CancellationToken.None).ConfigureAwait(false);
            Assert.True(s3.Ok);
            // The path holds spaces, a backslash and double quotes, yet it must come through as
            // the single argument $4, byte for byte.
            Assert.Equal("backup|C:\\Church Data\\my \"copy\".sql|secret|key-id|", s3.StandardOutput);

            // UseS3 is left at its default here, so the key id moves to B2_ACCOUNT_ID and
            // AWS_ACCESS_KEY_ID is empty. The expected output therefore has an empty fourth field.
            var b2 = await new ResticProcessRunner().RunAsync(new ResticInvocation
            {
                Executable = restic,
                Arguments = new[] { "-r", "repo", "snapshots", "--json" },
                Password = "secret",
                B2KeyId = "key-id",
                B2ApplicationKey = "app-key",
            }, CancellationToken.None).ConfigureAwait(false);
            Assert.Equal("snapshots|--json|secret||key-id", b2.StandardOutput);
        }
        finally
        {
            File.Delete(restic);
        }
    }

    /// <summary>
    /// A program that was never found and a program that ran and failed must give two different
    /// results. Callers can then tell "install restic" apart from "restic said no".
    /// </summary>
    [Fact]
    public async Task Restic_runner_reports_a_missing_program_and_a_failed_run_apart()
    {
        // The random name ensures no file with this path exists, so the runner has to report
        // MissingExecutable rather than a non-zero exit.
        var missing = await new ResticProcessRunner().RunAsync(new ResticInvocation
        {
            Executable = Path.Combine(Path.GetTempPath(), "no-such-restic-" + System.Guid.NewGuid().ToString("N")),
        }, CancellationToken.None).ConfigureAwait(false);
        Assert.False(missing.Ok);
        Assert.True(missing.MissingExecutable);

        var restic = Script("echo 'Fatal: unable to open config file' >&2\nexit 1");
        try
        {
            var failed = await new ResticProcessRunner().RunAsync(new ResticInvocation { Executable = restic }, CancellationToken.None).ConfigureAwait(false);
            Assert.False(failed.Ok);
            Assert.False(failed.MissingExecutable);
            Assert.Equal(1, failed.ExitCode);
            // The script writes the message with a trailing newline, but the expected text has
            // none, so the runner is expected to trim standard error.
            Assert.Equal("Fatal: unable to open config file", failed.StandardError);
        }
        finally
        {
            File.Delete(restic);
        }
    }

    // --- Backup to a folder and restore, against this machine's MariaDB ------------------------

    private static string RootConnection(string database)
    {
        // The ! means the test assumes this machine's database secrets file exists. Without it the
        // test fails here with a null reference.
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        // When no root password is stored, the ordinary connection string is used instead, so the
        // tests also run on a server where that account can create databases.
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
        // An empty database name gives a server-level connection, which the tests use for CREATE
        // and DROP DATABASE.
        return new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = database }.ConnectionString;
    }

    private static void Sql(string connection, string text)
    {
        using var db = new MySqlConnector.MySqlConnection(connection);
        db.Open();
        new MySqlConnector.MySqlCommand(text, db).ExecuteNonQuery();
    }

    private static long Count(string connection, string text)
    {
        using var db = new MySqlConnector.MySqlConnection(connection);
        db.Open();
        // COUNT(*) comes back as a provider-specific integer type, so it is converted rather than
        // cast.
        return System.Convert.ToInt64(new MySqlConnector.MySqlCommand(text, db).ExecuteScalar());
    }

    /// <summary>
    /// The password is checked before anything is created: a wrong one must leave no target
    /// database, and both outcomes must appear in the backup log.
    /// </summary>
    [Fact]
    public void Backup_to_a_folder_is_logged_restores_into_a_new_database_and_a_wrong_password_restores_nothing()
    {
        string server = RootConnection(string.Empty);
        // The three databases are dropped first, so leftovers from an interrupted run cannot make
        // the restore targets exist already.
        Sql(server, "DROP DATABASE IF EXISTS admin_backup_src; DROP DATABASE IF EXISTS admin_backup_back; DROP DATABASE IF EXISTS admin_backup_wrong; CREATE DATABASE admin_backup_src");
        string source = RootConnection("admin_backup_src");
        string folder = Path.Combine(Path.GetTempPath(), "admin-backup-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The log is shared across runs. Only entries from one second before the test started
        // onward are matched, which leaves older entries out and allows for clock rounding.
        var since = System.DateTime.UtcNow.AddSeconds(-1);
        try
        {
            // The doubled quote stores a name that contains an apostrophe, so the round trip also
            // checks quote escaping in the dump.
            Sql(source, "CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(40)); INSERT INTO people VALUES (1, 'Ruth O''Neil'), (2, 'Boaz')");
            string file = Path.Combine(folder, BackupNames.FileName("Grace", System.DateTime.Now));

            // The async service is run on a pool thread and waited on synchronously. Its
            // continuations then never need the test thread's synchronization context, the same
            // problem the note above the first restic test describes.
            var saved = Task.Run(() => DatabaseBackupService.BackupAsync(source, "Grace", file, "pw-1234", null, CancellationToken.None, 1000)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Saved, saved.Kind);
            Assert.True(File.Exists(file));
            // The log entry must name the backup file without its folder, record the backup kind
            // and an ok result, and show a size above zero.
            Assert.Contains(BackupLog.Load(), entry => entry.Utc >= since && entry.Kind == "backup" && entry.Result == "ok" && entry.Detail == Path.GetFileName(file) && entry.Bytes > 0);

            var wrong = Task.Run(() => DatabaseBackupService.RestoreAsync(source, "Grace", file, "not-it", true, "admin_backup_wrong",
                false, null, folder, null, CancellationToken.None)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Failed, wrong.Kind);
            // information_schema is queried on the server connection because the database should
            // not exist. Connecting to it by name would fail.
            Assert.Equal(0, Count(server, "SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = 'admin_backup_wrong'"));
            // For a restore, Location records the target database name, and a failed restore is
            // still logged.
            Assert.Contains(BackupLog.Load(), entry => entry.Utc >= since && entry.Kind == "restore" && entry.Result == "failed" && entry.Location == "admin_backup_wrong");

            var restored = Task.Run(() => DatabaseBackupService.RestoreAsync(source, "Grace", file, "pw-1234", true, "admin_backup_back",
                false, null, folder, null, CancellationToken.None)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Restored, restored.Kind);
            // Finding the apostrophe name in the new database shows the dump kept the escaped
            // quote intact.
            Assert.Equal(1, Count(RootConnection("admin_backup_back"), "SELECT COUNT(*) FROM people WHERE name = 'Ruth O''Neil'"));
            Assert.Equal(2, Count(RootConnection("admin_backup_back"), "SELECT COUNT(*) FROM people"));
        }
        finally
        {
            Sql(server, "DROP DATABASE IF EXISTS admin_backup_src; DROP DATABASE IF EXISTS admin_backup_back; DROP DATABASE IF EXISTS admin_backup_wrong");
            Directory.Delete(folder, true);
        }
    }

    // --- Database copies through the real restic program (apt-get install restic) --------------

    [Fact]
    public async Task Restic_copy_makes_its_local_repository_lists_the_copy_and_puts_the_church_back_after_a_safety_copy()
    {
        // The test asserts that restic is installed instead of skipping when it is missing, so a
        // machine without it reports a failure.
        string restic = ResticLocator.FindInstalled().ExecutablePath;
        Assert.False(string.IsNullOrEmpty(restic), "restic is not installed");
        string server = RootConnection(string.Empty);
        Sql(server, "DROP DATABASE IF EXISTS admin_restic; CREATE DATABASE admin_restic");
        string church = RootConnection("admin_restic");
        string folder = Path.Combine(Path.GetTempPath(), "admin-restic-repo-" + System.Guid.NewGuid().ToString("N"));
        // Every call builds a fresh job with the same local repository folder and database. Only
        // the password and the snapshot id vary, with an empty snapshot meaning none is chosen.
        ResticJob Job(string password, string snapshot = "") => new ResticJob
        {
            IsAdmin = true, ChurchId = 7, Tag = "daily", Password = password, Executable = restic,
            ConnectionString = church, SnapshotId = snapshot,
            Settings = new ResticBackupSettings { UseLocal = true, LocalPath = folder },
        };
        try
        {
            Sql(church, "CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(40)); INSERT INTO people VALUES (1, 'Ruth'), (2, 'Boaz')");

            // The first backup also has to create the repository, since the folder does not exist
            // yet. The Places text names only the local target that is switched on.
            var saved = await ResticBackupService.BackupAsync(Job("pw-restic-1"), CancellationToken.None).ConfigureAwait(false);
            Assert.True(saved.Ok, saved.Detail);
            Assert.Equal("local", saved.Places);
            var listed = await ResticBackupService.ListAsync(Job("pw-restic-1"), CancellationToken.None).ConfigureAwait(false);
            var copy = Assert.Single(listed.Snapshots);
            // A wrong password has to fail the listing, which shows the repository really is
            // encrypted with the first password.
            Assert.False((await ResticBackupService.ListAsync(Job("not-it"), CancellationToken.None).ConfigureAwait(false)).Ok);

            // A row is removed so that the restore can be seen to put it back.
            Sql(church, "DELETE FROM people WHERE id = 2");
            var restored = await ResticBackupService.RestoreAsync(Job("pw-restic-1", copy.Id), CancellationToken.None).ConfigureAwait(false);
            Assert.True(restored.Ok, restored.Detail);
            Assert.Equal(2, Count(church, "SELECT COUNT(*) FROM people"));
            // The list now holds two copies: the original and the safety copy that the restore
            // makes of the current data before overwriting it.
            Assert.Equal(2, (await ResticBackupService.ListAsync(Job("pw-restic-1"), CancellationToken.None).ConfigureAwait(false)).Snapshots.Count);
        }
        finally
        {
            Sql(server, "DROP DATABASE IF EXISTS admin_restic");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    // The Database copies window's path: its saved places, two copies, one exported, put back into
    // a new database and deleted.
    [Fact]
    public async Task Restic_copies_from_saved_places_export_restore_into_a_new_database_and_delete_one()
    {
        // As in the previous test, a missing restic program fails this test rather than skipping
        // it.
        string restic = ResticLocator.FindInstalled().ExecutablePath;
        Assert.False(string.IsNullOrEmpty(restic), "restic is not installed");
        string server = RootConnection(string.Empty);
        Sql(server, "DROP DATABASE IF EXISTS admin_copies; DROP DATABASE IF EXISTS admin_copies_new; CREATE DATABASE admin_copies");
        string church = RootConnection("admin_copies");
        string folder = Path.Combine(Path.GetTempPath(), "admin-copies-repo-" + System.Guid.NewGuid().ToString("N"));
        // The settings go through the store and come back through Read in the job below. The
        // copies therefore run on whatever the store kept, not on a settings object built by the
        // test.
        Assert.True(ResticBackupSettingsStore.TrySave(9071, new ResticBackupSettings { UseLocal = true, LocalPath = folder }));
        // ApplyDump sends the restored SQL into a separate database, so the restore below must
        // leave the church database as it is.
        ResticJob Job(string tag, string snapshot = "") => new ResticJob
        {
            IsAdmin = true, ChurchId = 9071, Tag = tag, Password = "pw-copies", Executable = restic, ConnectionString = church,
            SnapshotId = snapshot, Scope = "church", Settings = ResticBackupSettingsStore.Read(9071),
            ApplyDump = (sql, token) => ResticBackupService.ApplyIntoNewDatabaseAsync(church, "admin_copies_new", sql, token),
        };
        string export = string.Empty;
        try
        {
            Sql(church, "CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(40)); INSERT INTO people VALUES (1, 'Ruth'), (2, 'Boaz')");
            // Two tagged copies are taken, one before and one after a row is deleted, so the two
            // snapshots hold different data.
            Assert.True((await ResticBackupService.BackupAsync(Job("first"), CancellationToken.None).ConfigureAwait(false)).Ok);
            Sql(church, "DELETE FROM people WHERE id = 2");
            Assert.True((await ResticBackupService.BackupAsync(Job("second"), CancellationToken.None).ConfigureAwait(false)).Ok);
            // With an empty tag the listing is expected to return every copy, two at this point.
            var copies = (await ResticBackupService.ListAsync(Job(""), CancellationToken.None).ConfigureAwait(false)).Snapshots;
            Assert.Equal(2, copies.Count);
            var first = Assert.Single(copies, row => row.Tags.Contains("first"));

            var exported = await ResticBackupService.ExportAsync(Job("", first.Id), CancellationToken.None).ConfigureAwait(false);
            export = exported.ExportFolder;
            // The export must contain a single .sql file, and that file still has the row deleted
            // after the first copy. This proves the export came from the chosen snapshot.
            Assert.Contains("'Boaz'", File.ReadAllText(Assert.Single(Directory.GetFiles(export, "*.sql", SearchOption.AllDirectories))));

            // The "before" tag is passed to this restore, which also takes a copy of its own. That
            // copy is why three copies exist before the delete below.
            var restored = await ResticBackupService.RestoreAsync(Job("before", first.Id), CancellationToken.None).ConfigureAwait(false);
            Assert.True(restored.Ok, restored.Detail);
            Assert.Equal(2, Count(RootConnection("admin_copies_new"), "SELECT COUNT(*) FROM people"));
            // The church database still has one row, so the restored data went only into the new
            // database through ApplyDump.
            Assert.Equal(1, Count(church, "SELECT COUNT(*) FROM people"));

            Assert.True((await ResticBackupService.DeleteAsync(Job("", first.Id), CancellationToken.None).ConfigureAwait(false)).Ok);
            var left = (await ResticBackupService.ListAsync(Job(""), CancellationToken.None).ConfigureAwait(false)).Snapshots;
            Assert.DoesNotContain(left, row => row.Id == first.Id);
            // Three copies (first, second, and the one the restore took) minus the deleted first
            // leave exactly two.
            Assert.Equal(2, left.Count);
        }
        finally
        {
            Sql(server, "DROP DATABASE IF EXISTS admin_copies; DROP DATABASE IF EXISTS admin_copies_new");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            if (Directory.Exists(export)) Directory.Delete(export, true);
            // The saved settings file is deleted through NewestExisting, the same lookup the store
            // uses to find the file it wrote.
            File.Delete(PrineZoDataFolder.NewestExisting(ResticBackupSettingsStore.FileName(9071)));
        }
    }

    // --- Backup schedule: when a copy is due, and what the store keeps ----------------------------

    [Fact]
    public void Backup_schedule_runs_a_missed_slot_once_and_never_when_off_folderless_set_to_never_or_on_another_pc()
    {
        // The current time is a Wednesday at 09:00 and is reused below. The daily slot at hour 2
        // has already passed by then.
        var wednesday = new System.DateTime(2026, 12, 16, 9, 0, 0);
        var daily = new BackupSchedule { Enabled = true, Folder = "/backups", Frequency = "Daily", Hour = 2 };
        // A schedule that has never run is due at once.
        Assert.True(BackupScheduleRules.IsDue(daily, wednesday, null, true));
        // The last run was at 02:05 the day before, so today's 02:00 slot has not run yet and one
        // copy is due.
        Assert.True(BackupScheduleRules.IsDue(daily, wednesday, new System.DateTime(2026, 12, 15, 2, 5, 0), true));
        // The last run was at 02:05 today, which is after today's slot start, so nothing is due
        // until tomorrow.
        Assert.False(BackupScheduleRules.IsDue(daily, wednesday, new System.DateTime(2026, 12, 16, 2, 5, 0), true));
        // At 01:00 today's slot has not come yet, so the current slot is yesterday's, and the
        // 02:05 run yesterday already covered it.
        Assert.False(BackupScheduleRules.IsDue(daily, new System.DateTime(2026, 12, 16, 1, 0, 0), new System.DateTime(2026, 12, 15, 2, 5, 0), true));
        // Another PC is the one that should run, so this one never starts the copy, even though
        // the copy is otherwise due.
        Assert.False(BackupScheduleRules.IsDue(daily, wednesday, null, thisPcShouldRun: false));
        Assert.False(BackupScheduleRules.IsDue(new BackupSchedule { Enabled = false, Folder = "/backups" }, wednesday, null, true));
        Assert.False(BackupScheduleRules.IsDue(new BackupSchedule { Enabled = true, Folder = " " }, wednesday, null, true));
        // The frequency is matched without regard to case, since "Daily" above and "never" here
        // are both recognised.
        Assert.False(BackupScheduleRules.IsDue(new BackupSchedule { Enabled = true, Folder = "/backups", Frequency = "never" }, wednesday, null, true));

        // Today's weekly slot has not come yet, so the slot is last week's; a 31st is the 28th.
        Assert.Equal(new System.DateTime(2026, 12, 9, 10, 0, 0),
            BackupScheduleRules.SlotStart(new BackupSchedule { Frequency = "weekly", Weekday = 3, Hour = 10 }, wednesday));
        // With the month day clamped to 28 and the current day the 27th at 09:00, this month's
        // slot is still ahead. The result is the previous month's 28th at 02:00.
        Assert.Equal(new System.DateTime(2026, 11, 28, 2, 0, 0),
            BackupScheduleRules.SlotStart(new BackupSchedule { Frequency = "monthly", MonthDay = 31, Hour = 2 }, new System.DateTime(2026, 12, 27, 9, 0, 0)));
    }

    [Fact]
    public void Backup_retention_keeps_each_days_newest_copy_the_protected_file_and_always_the_newest()
    {
        // The two newest files share a day, with b later than a. The rest go back one day at a
        // time, then about a month, then two.
        var files = new (string Path, System.DateTime LocalTime)[]
        {
            ("a", new System.DateTime(2026, 12, 13, 15, 47, 0)), ("b", new System.DateTime(2026, 12, 13, 16, 2, 0)),
            ("c", new System.DateTime(2026, 12, 12, 2, 0, 0)), ("d", new System.DateTime(2026, 12, 11, 2, 0, 0)),
            ("e", new System.DateTime(2026, 12, 10, 2, 0, 0)), ("f", new System.DateTime(2026, 11, 30, 2, 0, 0)),
            ("g", new System.DateTime(2026, 10, 31, 2, 0, 0)),
        };
        // Keeping two days keeps b, the newest of the newest day, and c. Here a is dropped as the
        // older copy of b's day, and d, e and f are too old. The protected g survives, and the
        // deletes come back oldest first.
        Assert.Equal(new[] { "f", "e", "d", "a" }, BackupRetention.ChooseDeletes(files, 2, 0, 0, alwaysKeepPath: "g"));
        // A negative day count keeps no daily copies, and nothing is protected, yet b survives
        // because the newest file is always kept.
        Assert.Equal(new[] { "g", "f", "e", "d", "c", "a" }, BackupRetention.ChooseDeletes(files, -3, 0, 0, null));
    }

    [Fact]
    public void Backup_schedule_store_keeps_usable_values_and_drops_blank_places()
    {
        const int churchId = 98761;
        try
        {
            // Every value here is out of range or untidy on purpose, so the read-back shows how
            // the store normalises each one.
            var schedule = new BackupSchedule { Enabled = true, Frequency = " Weekly ", Hour = 30, Minute = -5, MonthDay = 31, Folder = "/backups" };
            schedule.Locations.Add(new BackupLocation { Path = "  /mnt/usb  ", Enabled = true });
            schedule.Locations.Add(new BackupLocation { Path = " " });
            Assert.True(BackupScheduleStore.TrySave(churchId, schedule));

            var read = BackupScheduleStore.Read(churchId);
            Assert.True(read.Enabled);
            Assert.Equal("weekly", read.Frequency);
            // The hour is clamped from 30 down to 23, the minute from -5 up to 0, and month day 31
            // becomes 28 so every month has that day.
            Assert.Equal((23, 0, 28), (read.Hour, read.Minute, read.MonthDay));
            // The location path is trimmed, and the whitespace-only location is dropped, so one
            // location is left.
            Assert.Equal("/mnt/usb", Assert.Single(read.Locations).Path);
        }
        finally
        {
            // NewestExisting locates the file the store wrote, so the next run starts without a
            // saved schedule.
            File.Delete(PrineZoDataFolder.NewestExisting(BackupScheduleStore.FileName(churchId)));
        }
    }

    // --- Report a Bug: who gets the report, what it hides, and the copy kept when unsent --------

    [Fact]
    public void Feedback_report_goes_once_to_each_developer_address_hides_secrets_and_is_kept_with_its_pictures_when_unsent()
    {
        // Two developers share an address that differs only in letter case, and the third address
        // has no @.
        var developers = new[]
        {
            new FeedbackDeveloper { Username = "ann", PersonEmail = "Ann@Church.org" },
            new FeedbackDeveloper { Username = "ann2", PersonEmail = "ann@church.org" },
            new FeedbackDeveloper { Username = "bob", PersonEmail = "bob" },
        };
        // The last argument lists strings to hide, and one of them appears in the title.
        var bug = FeedbackReport.Compose(new FeedbackDraft { Title = " Backup fails with key sk-live-9876 ", Steps = "Click Backup now", Expected = "Saved" },
            new FeedbackIdentity { ChurchName = "Grace" }, new FeedbackLabels(), developers, new[] { "sk-live-9876" });
        // The duplicate address collapses to one recipient, spelled as the first developer wrote
        // it. The entry without @ is not sent to.
        Assert.Equal(new[] { "Ann@Church.org" }, bug.Recipients);
        Assert.DoesNotContain("sk-live-9876", bug.Subject + bug.Body);
        Assert.Contains("Click Backup now", bug.Body);
        // The note names the developer who has no usable address, by user name.
        Assert.Equal("bob", FeedbackReport.MissingDeveloperNote(developers));

        // A feature request carrying the one developer with no usable address has no recipients at
        // all.
        var feature = FeedbackReport.Compose(new FeedbackDraft { Kind = FeedbackKind.Feature, Title = "Dark mode", Steps = "not sent" },
            new FeedbackIdentity(), new FeedbackLabels(), new[] { developers[2] }, null);
        Assert.Empty(feature.Recipients);
        // Steps are cleared for feature requests, so the text given for Steps does not reach the
        // body either.
        Assert.Equal(string.Empty, feature.Steps);
        Assert.DoesNotContain("not sent", feature.Body);

        string directory = Path.Combine(Path.GetTempPath(), "admin-feedback-" + System.Guid.NewGuid().ToString("N"));
        string picture = Path.Combine(Path.GetTempPath(), "admin-shot-" + System.Guid.NewGuid().ToString("N") + ".png");
        // Only the file's existence matters here. The bytes are a few arbitrary leading bytes.
        File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });
        try
        {
            // The second picture path does not exist, and it is expected to be skipped rather than
            // to fail the save.
            string folder = FeedbackReport.SaveLocal(directory, feature, new[] { picture, "/no/such/shot.png" });
            Assert.Contains("Dark mode", File.ReadAllText(Path.Combine(folder, "report.txt")));
            // Only the existing picture is copied, and it is numbered from 1 in the saved folder.
            Assert.Equal("screenshot-1.png", Path.GetFileName(Assert.Single(Directory.GetFiles(folder, "screenshot-*"))));
        }
        finally
        {
            File.Delete(picture);
            if (Directory.Exists(directory)) Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void Info_line_in_the_daily_log_hides_a_password_like_the_other_lines()
    {
        string logs = Path.Combine(Path.GetTempPath(), "admin-info-log-" + System.Guid.NewGuid().ToString("N"));
        // The logger is pointed at a fresh temp folder so the test can read the daily file without
        // any earlier content in it.
        SimpleFileLogger.UseFolder(logs);
        try
        {
            string log = SimpleFileLogger.TodayLogPath;
            SimpleFileLogger.LogInfo("Mailbox opened with password=Hunter2026");
            // The line may be written after LogInfo returns, so the test polls up to 50 times at
            // 100 ms, about five seconds, until the text shows up.
            for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains("Mailbox opened")); i++) Thread.Sleep(100);
            string text = File.ReadAllText(log);
            Assert.Contains("Mailbox opened", text);
            // The line was written, but the value after password= must be masked in it.
            Assert.DoesNotContain("Hunter2026", text);
        }
        finally
        {
            SimpleFileLogger.UseFolder(string.Empty);
            if (Directory.Exists(logs)) Directory.Delete(logs, true);
        }
    }

    // --- Field help: the file App Settings reads on Load ------------------------------------------

    [Fact]
    public void Field_help_ships_in_the_program_and_falls_back_to_the_phrase_name_and_no_help()
    {
        // An unknown language falls back to the English phrase, and an unknown phrase comes back
        // as its own key.
        Assert.Equal("What is this?", FieldHelpCatalog.Ui("en", "window"));
        Assert.Equal("Close", FieldHelpCatalog.Ui("xx", "close"));
        Assert.Equal("noSuchPhrase", FieldHelpCatalog.Ui("en", "noSuchPhrase"));
        // A control or key with no help entry gives null, so callers must treat a missing entry as
        // "no help".
        Assert.Null(FieldHelpCatalog.KeyFor(nameof(FormApplicationSettings), "TextBoxNoSuchBox"));
        Assert.Null(FieldHelpCatalog.TextFor("NoSuchKey", "openai"));
    }

    // --- AI writing: what stops before the provider is asked, and a provider that fails ---------

    [Fact]
    public async Task Ai_writing_stops_cleanly_without_a_key_for_prayer_text_and_when_the_provider_fails_or_drops_a_tag()
    {
        // The counter records every time a stub provider is asked. The first checks below must all
        // stop before the provider is reached.
        int asked = 0;
        // The current text holds a {FirstName} tag that a valid answer has to keep.
        var plain = new AiWritingRequest { Instruction = "Invite everyone to the picnic on Saturday", CurrentText = "Hi {FirstName}," };
        System.Func<string, string, Task<AskLorleVelResult>> answer(string text) => (_, _) => { asked++; return Task.FromResult(AskLorleVelResult.Answer(text)); };

        Assert.Equal(AiWritingStop.Off, (await AiWritingHelp.CompleteAsync(plain, answer("x"), writingEnabled: false, keySaved: true)).Stop);
        Assert.Equal(AiWritingStop.NeedKey, (await AiWritingHelp.CompleteAsync(plain, answer("x"), writingEnabled: true, keySaved: false)).Stop);
        var prayer = new AiWritingRequest { Instruction = "Share the prayer request for Sam's surgery" };
        // A request about a prayer need is blocked before the provider is asked.
        Assert.Equal(AiWritingStop.Blocked, (await AiWritingHelp.CompleteAsync(prayer, answer("x"), true, true)).Stop);
        Assert.Equal(0, asked);

        // This stub does not touch the counter, and its failure message has to reach the caller
        // unchanged as the Notice.
        var down = await AiWritingHelp.CompleteAsync(plain, (_, _) => Task.FromResult(AskLorleVelResult.Failed("The AI server did not answer.")), true, true);
        Assert.Equal(AiWritingStop.Failed, down.Stop);
        Assert.Equal("The AI server did not answer.", down.Notice);

        var dropped = await AiWritingHelp.CompleteAsync(plain, answer("Hi friend, join us Saturday!"), true, true);
        // The answer drops {FirstName}, so it is rejected with the Tags stop.
        Assert.Equal(AiWritingStop.Tags, dropped.Stop);
        // The counter went from 0 to 2 on this one request, so a reply that drops a tag is asked
        // for a second time before the helper gives up.
        Assert.Equal(2, asked);

        var kept = await AiWritingHelp.CompleteAsync(plain, answer("Hi {FirstName}, join us Saturday!"), true, true);
        Assert.True(kept.Ok);
        Assert.Equal("Hi {FirstName}, join us Saturday!", kept.Text);
    }

    // --- Manage Users: Email Sign-in Info -----------------------------------------------------------

    [Fact]
    public void Email_sign_in_info_stores_a_temporary_password_that_must_be_changed_and_an_unsent_mail_puts_the_old_one_back()
    {
        // Each test gets a scratch database of its own, dropped in finally, so created users never
        // leak between runs.
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_sign_in_mail");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Helperpeople" }, out _);
                int amy = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Amy", LastName = "Helperpeople" }, out _, forceNew: true);
                var users = new UsersDatabase();
                int userId = users.CreateUser(amy, "amyhelper", "Amy-Helper-2026!", showSuccessMessage: false);
                // The current password state is saved before the temporary password overwrites it,
                // so it can be put back if the mail is not sent.
                UsersDatabase.SignInPasswordStamp previous = users.ReadSignInPasswordStamp(userId);
                // FromNames joins the two names in lower case, which gives the temporary password
                // used at sign-in just below. Expiry is reckoned from now.
                Assert.True(users.SetSignInPassword(userId, Security.SignInPassword.FromNames("Amy", "Helperpeople"), Security.SignInPassword.ExpiresAt(System.DateTime.Now)));
                Security.CurrentUser? temporary = Security.AuthService.Instance.Login("amyhelper", "amyhelperpeople");
                Assert.True(temporary!.MustChangePassword);
                // Restoring the saved state has to remove the temporary password and give back the
                // old one without the change-password demand.
                Assert.True(users.RestoreSignInPasswordStamp(userId, previous));
                Assert.Null(Security.AuthService.Instance.Login("amyhelper", "amyhelperpeople"));
                Assert.False(Security.AuthService.Instance.Login("amyhelper", "Amy-Helper-2026!")!.MustChangePassword);
            }
        }
        finally
        {
            // Sign-ins went through the shared user context, so it is cleared before the database
            // is dropped.
            Security.UserContext.Clear();
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    // The kiosk refuses a temporary password past its expiry, as the program's own sign-in does.
    [Fact]
    public void Kiosk_sign_in_accepts_a_temporary_password_only_until_it_expires()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_kiosk_expiry");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Kioskpeople" }, out _);
                int amy = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Amy", LastName = "Kioskpeople" }, out _, forceNew: true);
                var users = new UsersDatabase();
                int userId = users.CreateUser(amy, "amykiosk", "Amy-Kiosk-2026!", showSuccessMessage: false);

                // The same temporary password is set twice, first valid for one more hour and then
                // expired one hour ago. Only the expiry differs between the two kiosk checks.
                Assert.True(users.SetSignInPassword(userId, "amykioskpeople", System.DateTime.Now.AddHours(1)));
                Assert.True(users.CheckPasswordForKiosk("amykiosk", "amykioskpeople").Ok);
                Assert.True(users.SetSignInPassword(userId, "amykioskpeople", System.DateTime.Now.AddHours(-1)));
                Assert.False(users.CheckPasswordForKiosk("amykiosk", "amykioskpeople").Ok);
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Sign_in_mail_needs_an_email_and_a_name_and_tells_the_user_name_and_how_long_the_password_lasts()
    {
        Assert.False(Security.SignInPassword.HasEmail("  "));
        // Names that are blank or only whitespace give an empty password, so callers must check
        // for an empty result.
        Assert.Equal(string.Empty, Security.SignInPassword.FromNames("", " "));
        // The hyphen and the apostrophe are dropped and the letters lowered before the two names
        // are joined.
        Assert.Equal("jeanlucobrien", Security.SignInPassword.FromNames("Jean-Luc", "O'Brien"));
        Assert.StartsWith("Zed Helperpeople has no e-mail address.", Security.SignInPassword.MissingEmailMessage("Zed Helperpeople"));
        // 72 hours of validity is written in the mail as whole days, 72 / 24 = 3.
        Security.SignInPassword.SignInEmail mail = Security.SignInPassword.Compose("", "amyhelper", null, 72);
        Assert.Contains("Your church has given you a sign-in", mail.Body);
        Assert.Contains("amyhelper", mail.Body);
        Assert.Contains("3 days", mail.Body);
    }

    /// <summary>
    /// The two church names share a prefix, and the backup cleanup must tell the church names apart
    /// rather than match file names by prefix.
    /// </summary>
    [Fact]
    public void Backup_cleanup_for_one_church_leaves_the_backups_of_a_church_whose_name_starts_with_it()
    {
        string folder = Path.Combine(Path.GetTempPath(), "admin-retention-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            var now = new System.DateTime(2026, 10, 11, 2, 0, 0);
            string grace = Path.Combine(folder, BackupNames.FileName("Grace", now));
            string hill = Path.Combine(folder, BackupNames.FileName("Grace-Hill", now.AddDays(-1)));
            foreach (string file in new[] { grace, hill })
                File.WriteAllText(file, "x");
            // The write times are set to match the times in the names, so both file time and name
            // agree on which copy is newer.
            File.SetLastWriteTime(grace, now);
            File.SetLastWriteTime(hill, now.AddDays(-1));

            // Only one day is kept for "Grace". Its only file is the newest and stays, and the
            // other church's older file is out of scope, so it must stay as well.
            DatabaseBackupService.ApplyRetention(folder, "Grace", 1, 0, 0, null);

            Assert.True(File.Exists(grace));
            Assert.True(File.Exists(hill));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A tag named in the instruction, which the answer keeps, must not trigger the tag check.
    /// </summary>
    [Fact]
    public async Task Ai_writing_accepts_an_answer_that_keeps_a_tag_the_instruction_also_names()
    {
        var request = new AiWritingRequest { Instruction = "Make it warmer and keep {FirstName}", CurrentText = "Hi {FirstName}, see you Sunday." };
        var outcome = await AiWritingHelp.CompleteAsync(request, (_, _) => Task.FromResult(AskLorleVelResult.Answer("Hi {FirstName}, we would love to see you Sunday!")), true, true);
        Assert.True(outcome.Ok);
        Assert.Equal("Hi {FirstName}, we would love to see you Sunday!", outcome.Text);
    }

    /// <summary>
    /// Ticking admin and then unticking it before saving must give back the role's own saved screen
    /// levels, not levels left over from admin.
    /// </summary>
    [Fact]
    public void Role_ticked_admin_then_unticked_before_saving_gets_its_own_screen_levels_back()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_role_admin_untick");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                var roles = new RolesDatabase();
                int roleId = roles.CreateRole("Ushers", "", false);
                Assert.True(roleId > 0);
                // Every screen is saved at View, so any other level after the untick would show
                // the admin tick leaking through.
                Assert.True(roles.SaveScreenAccess(roleId, Security.ScreenAccessMap.All(Security.ScreenAccessLevel.View)));

                using var form = new PrineZo.Forms.FormRoleManager();
                // Showing the form raises its Load, which the test relies on to fill the role grid
                // read below.
                form.Show();
                // The grid, the admin box and the helper methods are private, so reflection
                // reaches them under these binding flags.
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var type = typeof(PrineZo.Forms.FormRoleManager);
                var grid = (System.Windows.Forms.DataGridView)type.GetField("dgvRoles", flags)!.GetValue(form)!;
                grid.CurrentCell = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>()
                    .Single(row => System.Convert.ToInt32(row.Cells["RoleId"].Value) == roleId).Cells["Name"];
                // The edit handler is invoked directly with the chosen row as the current cell.
                // This loads the role into the editor just as a button click would.
                type.GetMethod("BtnEditRole_Click", flags)!.Invoke(form, new object[] { form, System.EventArgs.Empty });
                var admin = (System.Windows.Forms.CheckBox)type.GetField("chkIsAdmin", flags)!.GetValue(form)!;
                admin.Checked = true;
                admin.Checked = false;

                var levels = (Dictionary<string, Security.ScreenAccessLevel>)type.GetMethod("CurrentScreenLevels", flags)!.Invoke(form, null)!;
                Assert.All(levels.Values, level => Assert.Equal(Security.ScreenAccessLevel.View, level));
            }
        }
        finally { LocalScratchDatabase.DropDatabase(connection); }
    }
}
