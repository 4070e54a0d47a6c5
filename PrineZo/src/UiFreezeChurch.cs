using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace PrineZo;

/// <summary>
/// The church a UI freeze belongs to: its display name and the key reports use.
/// Built from plain strings so it runs under plain dotnet test without Windows Forms,
/// the database, or any UI thread; the report is built later, from a
/// watchdog thread, so nothing here may depend on the window being alive.
/// </summary>
public readonly record struct UiFreezeChurch(string Name, string Key);

/// <summary>
/// Reads the church for a freeze report and builds the report text. Reads only what a
/// report needs and writes nothing: a report that cannot look up a church or a version
/// still describes the freeze, so a missing value shows as a named placeholder rather than
/// losing the report.
/// </summary>
public static class UiFreezeReport
{
    /// <summary>
    /// The active church as its name and id. Before sign-in, and on a kiosk that has
    /// no church id, the key falls back to the church name: it is the throttle key,
    /// and an unresolved church still needs the same cap.
    /// </summary>
    public static UiFreezeChurch ReadChurch()
    {
        // The name placeholder "(unknown)" and the key placeholder "unknown" are different
        // strings. The checks below compare against each exactly.
        const string Unknown = "(unknown)";
        var name = Unknown;
        var key = "unknown";
        try
        {
            var id = ChurchTenantService.Instance.ActiveTenantId;
            var display = ChurchTenantService.Instance.DisplayName;
            if (!string.IsNullOrWhiteSpace(display))
            {
                name = display.Trim();
            }

            // An id of zero or below counts as no church. The key then falls back to the name, but
            // only once the name is no longer the placeholder.
            if (id > 0)
            {
                key = id.ToString(CultureInfo.InvariantCulture);
            }
            else if (!string.Equals(name, Unknown, StringComparison.Ordinal))
            {
                key = name;
            }
        }
        catch (Exception)
        {
            // Keep the placeholders: the report is about the freeze, not about us.
        }

        // Settings are read only when the tenant service gave no name, including when it threw.
        if (string.Equals(name, Unknown, StringComparison.Ordinal))
        {
            try
            {
                var ministry = PrineZo.Properties.Settings.Default.MinistryName;
                if (!string.IsNullOrWhiteSpace(ministry))
                {
                    name = ministry.Trim();
                    // A real id already set as the key is kept. Only the placeholder key is
                    // replaced by the ministry name.
                    if (string.Equals(key, "unknown", StringComparison.Ordinal))
                    {
                        key = name;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return new UiFreezeChurch(name, key);
    }

    /// <summary>The running version, from the assembly rather than a README or changelog.</summary>
    public static string ReadVersion()
    {
        try
        {
            // A missing Version becomes an empty string, which then reports as "(unknown)".
            var text = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
            return text.Length == 0 ? "(unknown)" : text;
        }
        catch (Exception)
        {
            return "(unknown)";
        }
    }

    /// <summary>
    /// The key a freeze shares with the same role at the same church: one cap per role,
    /// so several PCs of one role at one church cannot between them flood the
    /// mailbox.
    /// </summary>
    public static string Throttle(string churchKey, string role)
    {
        // Blank inputs fold into shared values, "unknown" and Staff, so every unresolved report
        // shares one cap.
        var church = string.IsNullOrWhiteSpace(churchKey) ? "unknown" : churchKey.Trim();
        var who = string.IsNullOrWhiteSpace(role) ? UiFreezeRole.Staff : role.Trim();
        // Example: "  12 " and "Kiosk" give "UiFreeze|12|Kiosk".
        return "UiFreeze|" + church + "|" + who;
    }

    /// <summary>True when a freeze with the same key already went out today (UTC), so reports never double.</summary>
    public static bool AlreadySentToday(string churchKey, string role, DateTime utc) =>
        ErrorReportDedupe.AlreadySent(Throttle(churchKey, role), utc);

    /// <summary>The "UI is frozen" report.</summary>
    public static string FreezeText(
        string role, string version, string church, string churchKey, string screen,
        TimeSpan unresponsive, string? stacks) =>
        Block(
            "UI thread freeze",
            role, version, church, churchKey,
            "No heartbeat for " + Seconds(unresponsive) + " seconds.",
            screen,
            stacks);

    /// <summary>The "UI answered again" report, which closes the pair so nobody fetches the log in vain.</summary>
    public static string RecoveredText(
        string role, string version, string church, string churchKey, string screen,
        TimeSpan unresponsive, string? stacks) =>
        Block(
            "UI thread recovered",
            role, version, church, churchKey,
            "Unresponsive for " + Seconds(unresponsive) + " seconds.",
            screen,
            stacks);

    /// <summary>
    /// The "restarted" report: the UI stayed frozen and the program was restarted,
    /// either chosen by staff or on its own on an unattended PC.
    /// </summary>
    public static string RestartText(
        string role, string version, string church, string churchKey, string arguments,
        string? stacks, bool asked)
    {
        // The flag only picks the first line of wording. The fields below are the same either way.
        var first = asked
            ? "Restart chosen after the UI stayed frozen"
            : "Wall calendar restarted after the UI stayed frozen";
        var lines = new System.Collections.Generic.List<string>
        {
            first,
            "Role: " + Clean(role),
            "Version: " + Clean(version),
            "Church: " + Clean(church),
            "Church id: " + Clean(churchKey),
            "Arguments: " + (string.IsNullOrWhiteSpace(arguments) ? "(none)" : arguments.Trim())
        };
        // Unlike Block, the restart report has no Screen line and no duration line.
        AppendStacks(lines, stacks);
        return string.Join(Environment.NewLine, lines);
    }

    private static string Block(
        string title,
        string role, string version, string church, string churchKey,
        string duration, string? screen, string? stacks)
    {
        // The line order is fixed: title, role, version, church, church id, screen, duration, then
        // stacks.
        var lines = new System.Collections.Generic.List<string>
        {
            title,
            "Role: " + Clean(role),
            "Version: " + Clean(version),
            "Church: " + Clean(church),
            "Church id: " + Clean(churchKey),
            "Screen: " + (string.IsNullOrWhiteSpace(screen) ? "(none)" : screen!.Trim()),
            duration
        };
        AppendStacks(lines, stacks);
        return string.Join(Environment.NewLine, lines);
    }

    private static void AppendStacks(System.Collections.Generic.List<string> lines, string? stacks)
    {
        // When several threads are traced this block holds each of them under its
        // managed thread id.
        lines.Add("Stacks:");
        lines.Add(string.IsNullOrWhiteSpace(stacks) ? "(none)" : stacks!.Trim());
    }

    /// <summary>
    /// Blank or whitespace values print as "(unknown)", so every labelled line is always present.
    /// </summary>
    private static string Clean(string? value) => string.IsNullOrWhiteSpace(value) ? "(unknown)" : value!.Trim();

    public static string Seconds(TimeSpan duration)
    {
        var seconds = duration.TotalSeconds;
        if (seconds < 0)
        {
            seconds = 0;
        }

        // One decimal in the invariant culture: 15.04 s prints "15.0" under any locale, and
        // negative spans print "0.0".
        return seconds.ToString("0.0", CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// The arguments a replacement process is started with after a UI freeze.
/// </summary>
public readonly record struct UiFreezeRestartPlan(System.Collections.Generic.IReadOnlyList<string> Arguments);

public static class UiFreezeRestart
{
    /// <summary>
    /// The flag a replacement process looks for to wait on the process that asked for
    /// it. Without the wait the new process could open while the frozen one is still
    /// exiting.
    /// </summary>
    public const string ReplaceFlag = "--replace-after";

    /// <summary>
    /// If the command line names a process to replace, wait for it to finish exiting.
    /// </summary>
    public static void WaitIfAsked(System.Collections.Generic.IReadOnlyList<string> args)
    {
        if (!TryPreviousProcessId(args, out var pid))
        {
            return;
        }

        try
        {
            using var previous = System.Diagnostics.Process.GetProcessById(pid);
            // The wait is at most 15 s, so a previous process still exiting after that does not
            // hold up startup any longer.
            previous.WaitForExit(15000);
        }
        catch (ArgumentException)
        {
            // Already gone, or the id belongs to a process that finished in between.
        }
        catch (System.InvalidOperationException)
        {
        }
        catch (Exception)
        {
            // Starting over matters more than waiting politely.
        }
    }

    public static UiFreezeRestartPlan Plan(System.Collections.Generic.IReadOnlyList<string> commandLine, int processId)
    {
        var args = new System.Collections.Generic.List<string>();
        // Skip argv[0]: the program path is started as the file name, and passing it
        // again reads as a startup parameter.
        var source = commandLine ?? Array.Empty<string>();
        // Starting at 1 leaves out argv[0]. A null command line gives an empty plan plus the flag.
        for (var i = 1; i < source.Count; i++)
        {
            if (string.Equals(source[i], ReplaceFlag, StringComparison.OrdinalIgnoreCase))
            {
                // The flag and the id that came with it are ours; carrying an old id
                // from an earlier restart would wait on a process that is long gone.
                i++;
                continue;
            }

            // Empty arguments are dropped rather than passed on as empty entries.
            if (string.IsNullOrEmpty(source[i]))
            {
                continue;
            }

            args.Add(source[i]);
        }

        // The flag always goes last, with this process id. For example, "--calendar" and id 4120
        // give "--calendar --replace-after 4120".
        args.Add(ReplaceFlag);
        args.Add(processId.ToString(CultureInfo.InvariantCulture));
        return new UiFreezeRestartPlan(args);
    }

    /// <summary>The startup parameters the replacement will be given, for the report.</summary>
    public static string DescribeRoleArguments(UiFreezeRestartPlan plan)
    {
        var roles = new System.Collections.Generic.List<string>();
        var source = plan.Arguments ?? Array.Empty<string>();
        // The index starts at 0 because a plan never holds the program path.
        for (var i = 0; i < source.Count; i++)
        {
            if (string.Equals(source[i], ReplaceFlag, StringComparison.OrdinalIgnoreCase))
            {
                i++;
                continue;
            }

            roles.Add(source[i]);
        }

        return roles.Count == 0 ? "(none)" : string.Join(" ", roles);
    }

    /// <summary>
    /// Starts a replacement process that waits for this one, then exits. If the
    /// replacement cannot be started, the failure is logged and this process keeps running.
    /// </summary>
    public static void RelaunchAndExit()
    {
        var args = Environment.GetCommandLineArgs();
        var program = Environment.ProcessPath ?? string.Empty;
        // ProcessPath can be null. argv[0] is the fallback file name.
        if (program.Length == 0 && args.Length > 0)
        {
            program = args[0];
        }

        var plan = Plan(args, Environment.ProcessId);
        try
        {
            // The working directory is the app folder, so relative paths resolve as they do at a
            // normal start.
            var info = new System.Diagnostics.ProcessStartInfo
            {
                FileName = program,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            foreach (var arg in plan.Arguments)
            {
                info.ArgumentList.Add(arg);
            }

            System.Diagnostics.Process.Start(info);
        }
        catch (Exception inner)
        {
            // The report went out before the decision was made, so a failed start
            // is worth one log line of its own and nothing more.
            SimpleFileLogger.WriteError("LorleVel™ could not open again after a UI freeze. " + inner.Message);
            return;
        }

        // Exit happens only after Start returned, so a failed start never leaves the PC with no
        // program running.
        Environment.Exit(0);
    }

    private static bool TryPreviousProcessId(System.Collections.Generic.IReadOnlyList<string> args, out int pid)
    {
        pid = 0;
        if (args is null)
        {
            return false;
        }

        // The Count - 1 bound means a flag given as the last argument, with no id after it, is
        // ignored. The first flag found wins.
        for (var i = 0; i < args.Count - 1; i++)
        {
            if (!string.Equals(args[i], ReplaceFlag, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // A non-numeric id, or one that is zero or below, means no wait.
            return int.TryParse(
                       args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out pid)
                   && pid > 0;
        }

        return false;
    }
}
