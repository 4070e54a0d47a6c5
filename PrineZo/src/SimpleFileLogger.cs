using System.Diagnostics;
using System.Text;

namespace PrineZo;

/// <summary>
/// Writes error and warning text files under the log folder,
/// and for errors also emails a support report.
/// </summary>
public static class SimpleFileLogger
{
    /// <summary>Serializes writes within this process.</summary>
    static readonly object _lock = new();

    /// <summary>The folder logs go to, once set or resolved.</summary>
    static string _logDirectory;

    /// <summary>True once a folder has been set through <see cref="UseFolder"/>.</summary>
    static bool _folderChosen;

    /// <summary>The folder logs are written to.</summary>
    public static string LogFolder => ResolveLogDirectory();

    /// <summary>
    /// Today's log file in <see cref="LogFolder"/>.
    /// </summary>
    public static string TodayLogPath => Path.Combine(LogFolder, DailyFileName);

    /// <summary>Sets the folder logs are written to. A blank folder clears it, so the folder is resolved again.</summary>
    public static void UseFolder(string folder)
    {
        lock (_lock)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                _folderChosen = false;
                _logDirectory = null;
                return;
            }

            _folderChosen = true;
            _logDirectory = folder;
        }
    }

    static string DailyFileName => $"PrineZo_{DateTime.Now:yyyy-MM-dd}.log";

    /// <summary>
    /// Prefer the shared machine Logs folder so every install of this program writes to one folder. If that path
    /// is a junction or link, or cannot be written, keep logging in this user's Logs folder.
    /// </summary>
    static string ResolveLogDirectory()
    {
        // A folder set through UseFolder wins over the shared and per-user choice.
        if (_folderChosen && !string.IsNullOrEmpty(_logDirectory))
        {
            return _logDirectory;
        }

        // The shared-folder probe runs once; after that every write reuses the answer instead of
        // touching the disk again.
        if (!string.IsNullOrEmpty(_logDirectory))
        {
            // Resolved earlier; keep it.
            return _logDirectory;
        }

        var fallback = Path.Combine(PrineZoDataFolder.UserDirectory, "Logs");
        var primary = Path.Combine(PrineZoDataFolder.MachineDirectory, "Logs");
        var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        // When the shared path passes through a junction or link, it is not written to at all,
        // even if it could be written.
        if (!PrivilegedPathGuard.IsPlainBelow(common, primary, out var bad))
        {
            _logDirectory = fallback;
            NoteLinkedLogFolder(fallback, bad);
            return _logDirectory;
        }

        // A shared folder that exists but refuses a file falls back to this user's folder, so
        // logging still works without rights to the machine folder.
        _logDirectory = CanWrite(primary) ? primary : fallback;
        return _logDirectory;
    }

    /// <summary>The shared folder is where people look first; tell them why this session's logs are not there.</summary>
    static void NoteLinkedLogFolder(string userFolder, string offender)
    {
        try
        {
            Directory.CreateDirectory(userFolder);
            var sb = new StringBuilder();
            // The offending path goes through Redact like any other logged text before it reaches
            // the file.
            sb.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] WARNING: The shared Logs folder was not used. {ErrorReport.Redact(offender, null)} A junction or link there could send this log to another folder. This Windows user's Logs folder is used instead.");
            sb.AppendLine("--------------------------------------------------");
            SharedLogFile.Append(Path.Combine(userFolder, DailyFileName), sb.ToString());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>Whether a file can be created in the folder.</summary>
    static bool CanWrite(string directory)
    {
        try
        {
            Directory.CreateDirectory(directory);
            // The random name keeps two processes probing at once from colliding, and CreateNew
            // fails rather than reuse a file that is already there.
            var probe = Path.Combine(directory, ".write-probe-" + Guid.NewGuid().ToString("N"));
            using (var stream = new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                // Writing one byte checks real write access, not just whether the file can be
                // created.
                stream.WriteByte(0x6f);
            }

            File.Delete(probe);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>Records an error and sends a support report, without waiting for the email.</summary>
    public static void LogError(string message, Exception ex = null)
    {
        Quiet(() => Capture(message, ex, waitForEmail: false));
    }

    /// <summary>Records a crash the same way as an error.</summary>
    public static void LogCrash(string message, Exception ex = null)
    {
        // Crashes take the same route as errors, so the mail filters below apply to them too.
        Quiet(() => Capture(message, ex, waitForEmail: false));
    }

    /// <summary>The last thing a presenter did.</summary>
    public static string LastPresenterAction { get; private set; } = string.Empty;

    /// <summary>Records a presenter action straight to the file. Redactions still apply.</summary>
    public static void NotePresenter(string message)
    {
        var line = message ?? string.Empty;
        LastPresenterAction = line;
        Quiet(() =>
        {
            lock (_lock)
            {
                var entry =
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] INFO: {ErrorReport.Redact(line, null)}{Environment.NewLine}" +
                    $"--------------------------------------------------{Environment.NewLine}";
                // The immediate append is used so the presenter's last action is on disk if the
                // app dies right after.
                SharedLogFile.AppendImmediate(TodayLogPath, entry);
            }
        });
    }

    /// <summary>The final file write before an app exits, then a support report.</summary>
    public static void LogCrashImmediate(string message, Exception ex = null)
    {
        Quiet(() =>
        {
            lock (_lock)
            {
                var sb = new StringBuilder();
                sb.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ERROR: {ErrorReport.Redact(message, null)}");
                AppendException(sb, ex);
                sb.AppendLine("--------------------------------------------------");
                SharedLogFile.AppendImmediate(TodayLogPath, sb.ToString());
            }

            // The file entry is written first, so a failed or hanging email cannot cost the
            // record. Crash entries skip the filters in Capture and are always mailed.
            try { ErrorReportMailer.Send(message, ex, false); } catch (Exception) { }
        });
    }

    /// <summary>Records a warning, including the screen and signed-in person. Warnings do not send a support email.</summary>
    public static void LogWarning(string message, Exception ex = null)
    {
        Quiet(() =>
        {
            // User and screen are looked up here, outside the log lock, and any failure in them is
            // swallowed by Quiet.
            var entry = WarningEntry(message, ex, ErrorReportMailer.SignedInUserName(), ErrorReportMailer.OpenScreen(), DateTime.Now);
            Append(entry);
        });
    }

    /// <summary>One warning block, exactly the text <see cref="LogWarning"/> writes.</summary>
    public static string WarningEntry(string message, Exception ex, string user, string screen, DateTime when)
    {
        var sb = new StringBuilder();
        sb.AppendLine($"[{when:yyyy-MM-dd HH:mm:ss.fff}] WARNING: {ErrorReport.Redact(message, null)}");
        sb.AppendLine("Screen: " + ErrorReport.Redact(screen, null));
        sb.AppendLine("User: " + ErrorReport.Redact(user, null));
        AppendException(sb, ex);
        sb.AppendLine("--------------------------------------------------");
        return sb.ToString();
    }

    /// <summary>Writes an error entry to the file without sending email.</summary>
    public static void WriteError(string message, Exception ex = null)
    {
        Quiet(() => WriteLevel("ERROR", message, ex));
    }

    public static void WriteWarning(string message, Exception ex = null)
    {
        Quiet(() => WriteLevel("WARNING", message, ex));
    }

    static void WriteLevel(string level, string message, Exception ex)
    {
        if (string.Equals(level, "WARNING", StringComparison.Ordinal))
        {
            // Warnings are sent through LogWarning so every warning block has the same Screen and
            // User lines.
            LogWarning(message, ex);
            return;
        }

        lock (_lock)
        {
            var file = TodayLogPath;
            var sb = new StringBuilder();
            sb.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] {level}: {ErrorReport.Redact(message, null)}");
            if (ex != null)
            {
                AppendException(sb, ex);
            }
            sb.AppendLine("--------------------------------------------------");
            SharedLogFile.Append(file, sb.ToString());
        }
    }

    static void AppendException(StringBuilder sb, Exception ex)
    {
        if (ex == null)
        {
            sb.AppendLine("Exception: (none)");
            sb.AppendLine("Message: (none)");
            return;
        }

        sb.AppendLine($"Exception: {ex.GetType().FullName}");
        sb.AppendLine($"Message: {ErrorReport.Redact(ex.Message, null)}");
        if (!string.IsNullOrEmpty(ex.Source))
        {
            sb.AppendLine($"Source: {ex.Source}");
        }

        sb.AppendLine($"StackTrace: {ErrorReport.Redact(ex.StackTrace, null)}");
        // ToString repeats the message and trace but also includes inner exceptions in the
        // framework's own layout. Both are redacted.
        sb.AppendLine(ErrorReport.Redact(ex.ToString(), null));

        var inst = ex.InnerException;
        var i = 1;
        while (inst != null)
        {
            sb.AppendLine($"  Inner #{i}: {inst.GetType().FullName} - {ErrorReport.Redact(inst.Message, null)}");
            sb.AppendLine($"  StackTrace: {ErrorReport.Redact(inst.StackTrace, null)}");
            inst = inst.InnerException;
            i++;
        }
    }

    /// <summary>Writes a fully built entry through the same shared append as the others.</summary>
    static void Append(string entry)
    {
        lock (_lock)
        {
            SharedLogFile.Append(TodayLogPath, entry);
        }
    }

    static void Capture(string message, Exception ex, bool waitForEmail)
    {
        // Missing schema is noted on its own and not reported.
        if (ex != null)
        {
            // Order matters. Schema and unreachable-database cases are taken out before the
            // classifier, so they are never mailed whatever it would say.
            if (SchemaAbsence.NoteMissing(ex, message)
                || SchemaAbsence.NoteCreateDenied(ex, message))
            {
                return;
            }
        }

        if (ex != null && DatabaseUnreachable.Is(ex))
        {
            DatabaseUnreachable.LogWarning(message, ex, null);
            return;
        }

        if (IsExpectedLocally(message, ex))
        {
            WriteWarning(message, ex);
            return;
        }

        WriteError(message, ex);
        // The file entry comes before the email, so the error is recorded even when the mail
        // fails.
        ErrorReportMailer.Send(message, ex, waitForEmail);
    }

    /// <summary>
    /// What is normal here, so it is recorded as a warning but never mailed.
    /// </summary>
    static bool IsExpectedLocally(string message, Exception ex)
    {
        return KeepOffEmail(message, ex);
    }

    /// <summary>
    /// Anything that should be recorded but kept off the email.
    /// </summary>
    static bool KeepOffEmail(string message, Exception ex)
    {
        if (VoiceProgramLocation.IsHandledMiss(message)
            || PowerPointCom.IsExpectedBusy(message, ex)
            || CanvassMapErrors.IsExpected(message, ex))
        {
            return true;
        }

        // Expected website backup failures are a setup state, not a bug.
        if (WebsiteBackupFailures.IsExpected(message))
        {
            return true;
        }

        // Expected Restic answers, not a bug.
        if (ResticFailures.IsExpected(message))
        {
            return true;
        }

        // Whatever the classifier does not count as reportable is kept as a warning, not an error.
        return !ErrorReportClassifier.IsReportable(message, ex);
    }

    /// <summary>Daily flow — does not send email.</summary>
    public static void LogInfo(string message)
    {
        Quiet(() =>
        {
            lock (_lock)
            {
                var file = TodayLogPath;
                var entry =
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] INFO: {ErrorReport.Redact(message, null)}{Environment.NewLine}" +
                    $"--------------------------------------------------{Environment.NewLine}";
                SharedLogFile.Append(file, entry);
            }
        });
    }

    /// <summary>Logging must never be what kills the app that is already having a problem. If it throws it simply does not write.</summary>
    static void Quiet(Action work)
    {
        // Quiet is also what keeps Capture's email failures from reaching the caller.
        try { work(); }
        catch (Exception) { }
    }
}
