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
        var path = Path.Combine(Path.GetTempPath(), "admin-restic-" + System.Guid.NewGuid().ToString("N") + ".sh");
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
        return path;
    }

    // Each await leaves the test's thread: the first use of the program's assembly (its module
    // initializer builds a Windows Forms control) puts a WindowsFormsSynchronizationContext on that
    // thread, and with no message loop there an await that returns to it never resumes.
    [Fact]
    public async Task Restic_runner_passes_arguments_whole_and_the_password_and_bucket_keys_through_the_environment()
    {
        var restic = Script("printf '%s|%s|%s|%s|%s' \"$3\" \"$4\" \"$RESTIC_PASSWORD\" \"$AWS_ACCESS_KEY_ID\" \"$B2_ACCOUNT_ID\"");
        try
        {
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
            Assert.Equal("backup|C:\\Church Data\\my \"copy\".sql|secret|key-id|", s3.StandardOutput);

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

    [Fact]
    public async Task Restic_runner_reports_a_missing_program_and_a_failed_run_apart()
    {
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
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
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
        return System.Convert.ToInt64(new MySqlConnector.MySqlCommand(text, db).ExecuteScalar());
    }

    [Fact]
    public void Backup_to_a_folder_restores_into_a_new_database_and_a_wrong_password_restores_nothing()
    {
        string server = RootConnection(string.Empty);
        Sql(server, "DROP DATABASE IF EXISTS admin_backup_src; DROP DATABASE IF EXISTS admin_backup_back; DROP DATABASE IF EXISTS admin_backup_wrong; CREATE DATABASE admin_backup_src");
        string source = RootConnection("admin_backup_src");
        string folder = Path.Combine(Path.GetTempPath(), "admin-backup-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            Sql(source, "CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(40)); INSERT INTO people VALUES (1, 'Ruth O''Neil'), (2, 'Boaz')");
            string file = Path.Combine(folder, BackupNames.FileName("Grace", System.DateTime.Now));

            var saved = Task.Run(() => DatabaseBackupService.BackupAsync(source, "Grace", file, "pw-1234", null, CancellationToken.None, 1000)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Saved, saved.Kind);
            Assert.True(File.Exists(file));

            var wrong = Task.Run(() => DatabaseBackupService.RestoreAsync(source, "Grace", file, "not-it", true, "admin_backup_wrong",
                false, null, folder, null, CancellationToken.None)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Failed, wrong.Kind);
            Assert.Equal(0, Count(server, "SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = 'admin_backup_wrong'"));

            var restored = Task.Run(() => DatabaseBackupService.RestoreAsync(source, "Grace", file, "pw-1234", true, "admin_backup_back",
                false, null, folder, null, CancellationToken.None)).GetAwaiter().GetResult();
            Assert.Equal(BackupWorkKind.Restored, restored.Kind);
            Assert.Equal(1, Count(RootConnection("admin_backup_back"), "SELECT COUNT(*) FROM people WHERE name = 'Ruth O''Neil'"));
            Assert.Equal(2, Count(RootConnection("admin_backup_back"), "SELECT COUNT(*) FROM people"));
        }
        finally
        {
            Sql(server, "DROP DATABASE IF EXISTS admin_backup_src; DROP DATABASE IF EXISTS admin_backup_back; DROP DATABASE IF EXISTS admin_backup_wrong");
            Directory.Delete(folder, true);
        }
    }

    // --- Field help: the file App Settings reads on Load ------------------------------------------

    [Fact]
    public void Field_help_ships_in_the_program_and_falls_back_to_the_phrase_name_and_no_help()
    {
        Assert.Equal("What is this?", FieldHelpCatalog.Ui("en", "window"));
        Assert.Equal("Close", FieldHelpCatalog.Ui("xx", "close"));
        Assert.Equal("noSuchPhrase", FieldHelpCatalog.Ui("en", "noSuchPhrase"));
        Assert.Null(FieldHelpCatalog.KeyFor(nameof(FormApplicationSettings), "TextBoxNoSuchBox"));
        Assert.Null(FieldHelpCatalog.TextFor("NoSuchKey", "openai"));
    }

    // --- AI writing: what stops before the provider is asked, and a provider that fails ---------

    [Fact]
    public async Task Ai_writing_stops_cleanly_without_a_key_for_prayer_text_and_when_the_provider_fails_or_drops_a_tag()
    {
        int asked = 0;
        var plain = new AiWritingRequest { Instruction = "Invite everyone to the picnic on Saturday", CurrentText = "Hi {FirstName}," };
        System.Func<string, string, Task<AskLorleVelResult>> answer(string text) => (_, _) => { asked++; return Task.FromResult(AskLorleVelResult.Answer(text)); };

        Assert.Equal(AiWritingStop.Off, (await AiWritingHelp.CompleteAsync(plain, answer("x"), writingEnabled: false, keySaved: true)).Stop);
        Assert.Equal(AiWritingStop.NeedKey, (await AiWritingHelp.CompleteAsync(plain, answer("x"), writingEnabled: true, keySaved: false)).Stop);
        var prayer = new AiWritingRequest { Instruction = "Share the prayer request for Sam's surgery" };
        Assert.Equal(AiWritingStop.Blocked, (await AiWritingHelp.CompleteAsync(prayer, answer("x"), true, true)).Stop);
        Assert.Equal(0, asked);

        var down = await AiWritingHelp.CompleteAsync(plain, (_, _) => Task.FromResult(AskLorleVelResult.Failed("The AI server did not answer.")), true, true);
        Assert.Equal(AiWritingStop.Failed, down.Stop);
        Assert.Equal("The AI server did not answer.", down.Notice);

        var dropped = await AiWritingHelp.CompleteAsync(plain, answer("Hi friend, join us Saturday!"), true, true);
        Assert.Equal(AiWritingStop.Tags, dropped.Stop);
        Assert.Equal(2, asked);

        var kept = await AiWritingHelp.CompleteAsync(plain, answer("Hi {FirstName}, join us Saturday!"), true, true);
        Assert.True(kept.Ok);
        Assert.Equal("Hi {FirstName}, join us Saturday!", kept.Text);
    }
}
