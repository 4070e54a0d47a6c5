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
            }, CancellationToken.None);
            Assert.True(s3.Ok);
            Assert.Equal("backup|C:\\Church Data\\my \"copy\".sql|secret|key-id|", s3.StandardOutput);

            var b2 = await new ResticProcessRunner().RunAsync(new ResticInvocation
            {
                Executable = restic,
                Arguments = new[] { "-r", "repo", "snapshots", "--json" },
                Password = "secret",
                B2KeyId = "key-id",
                B2ApplicationKey = "app-key",
            }, CancellationToken.None);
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
        }, CancellationToken.None);
        Assert.False(missing.Ok);
        Assert.True(missing.MissingExecutable);

        var restic = Script("echo 'Fatal: unable to open config file' >&2\nexit 1");
        try
        {
            var failed = await new ResticProcessRunner().RunAsync(new ResticInvocation { Executable = restic }, CancellationToken.None);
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
}
