/*
 * Describes a place that holds restic copies, one restic run with its secrets, and the run's
 * outcome, and starts that run as a child process. RunAsync passes the password and the place's
 * keys through environment variables rather than the command line, joins the arguments with
 * CommandLine, reads both output streams while it waits for exit, and kills the process if the
 * token is cancelled. ResticLocator looks for the program in the application folder, then in a
 * restic folder under Program Files, then in each PATH folder, in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>One place a church's copies go, as restic names it.</summary>
    public sealed class ResticDestination
    {
        /// <summary>local, usb, lan, bucket or sftp.</summary>
        public string Id { get; init; } = string.Empty;

        /// <summary>
        /// The name a person sees for the place, such as USB drive.
        /// </summary>
        public string Caption { get; init; } = string.Empty;

        /// <summary>The repository given to restic with -r.</summary>
        public string Repository { get; init; } = string.Empty;

        /// <summary>A bucket place, signed in with the bucket key id and application key.</summary>
        public bool IsB2 { get; init; }

        /// <summary>The bucket is reached through its S3 address.</summary>
        public bool UseS3 { get; init; }

        public bool IsSftp { get; init; }
    }

    /// <summary>One run of restic: the program, its arguments and the secrets it reads from its environment.</summary>
    public sealed class ResticInvocation
    {
        public string Executable { get; init; } = string.Empty;

        public IReadOnlyList<string> Arguments { get; init; } = Array.Empty<string>();

        public string Password { get; init; } = string.Empty;

        public string B2KeyId { get; init; } = string.Empty;

        public string B2ApplicationKey { get; init; } = string.Empty;

        public bool UseS3 { get; init; }

        public string SshPassword { get; init; } = string.Empty;

        /// <summary>The environment restic reads its password and the place's keys from.</summary>
        public IReadOnlyDictionary<string, string> Environment()
        {
            // The restic password is always set, even when it is empty.
            var values = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["RESTIC_PASSWORD"] = Password ?? string.Empty,
            };
            // Keys are added only when at least one of them is present; UseS3 picks the AWS
            // variable names, otherwise the B2 account names are used.
            if (B2KeyId.Length > 0 || B2ApplicationKey.Length > 0)
            {
                if (UseS3)
                {
                    values["AWS_ACCESS_KEY_ID"] = B2KeyId;
                    values["AWS_SECRET_ACCESS_KEY"] = B2ApplicationKey;
                }
                else
                {
                    values["B2_ACCOUNT_ID"] = B2KeyId;
                    values["B2_ACCOUNT_KEY"] = B2ApplicationKey;
                }
            }
            // SSHPASS is set only for a non-empty SSH password.
            if (SshPassword.Length > 0) values["SSHPASS"] = SshPassword;
            return values;
        }
    }

    /// <summary>What one run of restic gave back.</summary>
    public sealed class ResticProcessResult
    {
        public bool Ok { get; init; }

        /// <summary>
        /// -1 when restic could not be started.
        /// </summary>
        public int ExitCode { get; init; }

        public string StandardOutput { get; init; } = string.Empty;

        public string StandardError { get; init; } = string.Empty;

        /// <summary>The restic program was not there to start.</summary>
        public bool MissingExecutable { get; init; }
    }

    /// <summary>Starts the restic program for real.</summary>
    public sealed class ResticProcessRunner : IResticProcess
    {
        public async Task<ResticProcessResult> RunAsync(ResticInvocation invocation, CancellationToken cancellationToken)
        {
            // A null invocation, a blank path or a missing file answers MissingExecutable without
            // trying to start anything.
            if (invocation is null || string.IsNullOrWhiteSpace(invocation.Executable) || !File.Exists(invocation.Executable))
                return new ResticProcessResult { MissingExecutable = true, ExitCode = -1, StandardError = "restic was not found." };

            // No shell and no window are used; both streams are redirected and decoded as UTF-8,
            // and the arguments go through CommandLine.
            var start = new ProcessStartInfo
            {
                FileName = invocation.Executable,
                Arguments = CommandLine(invocation.Arguments),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            // These entries apply to the child process only, replacing any inherited variables of
            // the same names.
            foreach (var pair in invocation.Environment()) start.EnvironmentVariables[pair.Key] = pair.Value;

            using var process = new Process { StartInfo = start };
            try
            {
                // Start returning false and Start throwing Win32Exception are both reported as
                // MissingExecutable, with exit code -1.
                if (!process.Start()) return new ResticProcessResult { MissingExecutable = true, ExitCode = -1, StandardError = "restic did not start." };
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                return new ResticProcessResult { MissingExecutable = true, ExitCode = -1, StandardError = exception.Message };
            }

            // Both streams are drained from the start, so a process that writes a lot cannot block
            // on a full pipe while this method waits for it to exit.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            var exited = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            process.EnableRaisingEvents = true;
            // Exited is hooked before HasExited is checked, so an exit that happened before the
            // hook still completes the wait.
            process.Exited += (_, _) => exited.TrySetResult(true);
            if (process.HasExited) exited.TrySetResult(true);
            // Cancelling kills the process, which then raises Exited. An InvalidOperationException
            // from a process that is already gone is ignored.
            using (cancellationToken.Register(() =>
            {
                try
                {
                    if (!process.HasExited) process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
            }))
            {
                await exited.Task.ConfigureAwait(false);
            }
            // The process has exited by now; WaitForExit lets the process object finish its exit
            // handling before the output and exit code are read.
            process.WaitForExit();
            var stdout = await output.ConfigureAwait(false);
            var stderr = await error.ConfigureAwait(false);
            // A cancelled run throws OperationCanceledException once the process has ended and its
            // output has been read, instead of returning a result.
            cancellationToken.ThrowIfCancellationRequested();
            // Only exit code 0 counts as Ok. Standard error is trimmed, while standard output is
            // kept as it is for JSON parsing.
            return new ResticProcessResult
            {
                Ok = process.ExitCode == 0,
                ExitCode = process.ExitCode,
                StandardOutput = stdout ?? string.Empty,
                StandardError = (stderr ?? string.Empty).Trim(),
            };
        }

        /// <summary>Joins arguments into one command line, quoted as the C runtime splits it again.</summary>
        internal static string CommandLine(IReadOnlyList<string> arguments)
        {
            // Arguments are joined with single spaces. A non-empty argument with no space, tab or
            // quote is written bare, for example snapshots.
            var line = new StringBuilder();
            foreach (var argument in arguments ?? Array.Empty<string>())
            {
                if (line.Length > 0) line.Append(' ');
                var value = argument ?? string.Empty;
                if (value.Length > 0 && value.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                {
                    line.Append(value);
                    continue;
                }
                // Any other argument, including an empty one (which becomes ""), is wrapped in
                // quotes. Backslashes are counted and held back until the next character shows
                // whether they come before a quote.
                line.Append('"');
                var slashes = 0;
                foreach (var c in value)
                {
                    if (c == '\\')
                    {
                        slashes++;
                        continue;
                    }
                    if (c == '"')
                    {
                        // Backslashes before a quote are doubled, and one more backslash escapes
                        // the quote. So a"b becomes "a\"b", and x\" becomes "x\\\"".
                        line.Append('\\', slashes * 2 + 1);
                    }
                    else
                    {
                        // Backslashes before any other character are written as they are, because
                        // the runtime reads them literally there.
                        line.Append('\\', slashes);
                    }
                    slashes = 0;
                    line.Append(c);
                }
                // Trailing backslashes are doubled so they cannot escape the closing quote; C:\my
                // dir\ becomes "C:\my dir\\".
                line.Append('\\', slashes * 2);
                line.Append('"');
            }
            return line.ToString();
        }
    }

    /// <summary>Finds the restic program on this computer.</summary>
    public static class ResticLocator
    {
        public static ResticLocation FindInstalled()
        {
            // The program name ends in .exe only on Windows.
            var name = System.Environment.OSVersion.Platform == PlatformID.Win32NT ? "restic.exe" : "restic";
            var candidates = new List<string>
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name),
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), "restic", name),
            };
            // Each non-blank PATH entry is trimmed and added after the two fixed places.
            foreach (var folder in (System.Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
            {
                if (folder.Trim().Length > 0) candidates.Add(Path.Combine(folder.Trim(), name));
            }
            foreach (var path in candidates)
            {
                // The first candidate that exists wins; Checked lists every candidate either way.
                if (File.Exists(path))
                    return new ResticLocation { ExecutablePath = path, Checked = candidates, LogMessage = "restic found at " + path };
            }
            // The log message names every place that was checked.
            return new ResticLocation { Checked = candidates, LogMessage = "restic was not found (" + string.Join("; ", candidates) + ")." };
        }
    }
}
