/*
 * Starts a fresh copy of the running executable in test-run or test-walk mode, then ends this
 * process. Arguments builds the switch list, adding the skip-screenshots switch only for a walk
 * and ending with "--replace-after" and this process's id. Restart exits with code 0 only after
 * Process.Start returns without throwing. If no path is found or the start fails, it shows a
 * warning owned by the given form and keeps running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo;

public static class TestModeLaunch
{
    // The arguments for the copy that starts in the test database.
    public static IReadOnlyList<string> Arguments(bool walk, bool skipScreenshots, int processId)
    {
        // For example, Arguments(false, true, 4120) gives the run switch, "--replace-after",
        // "4120". skipScreenshots is ignored unless walk is set.
        var arguments = new List<string> { walk ? TestWalk.Switch : TestRun.Switch };
        if (walk && skipScreenshots)
        {
            arguments.Add(TestWalk.SkipScreenshotsSwitch);
        }
        arguments.Add("--replace-after");
        arguments.Add(processId.ToString(CultureInfo.InvariantCulture));
        return arguments;
    }

    public static void Restart(Form owner, bool walk, bool skipScreenshots)
    {
        var commandLine = Environment.GetCommandLineArgs();
        // ProcessPath can be null, so the first command-line argument is the fallback.
        var path = Environment.ProcessPath ?? string.Empty;
        if (path.Length == 0 && commandLine.Length != 0)
        {
            path = commandLine[0];
        }
        if (path.Length == 0)
        {
            OwnedDialog.ShowMessage(owner, Strings.Get("TestMode_RestartFailed"), Strings.Get("Developer_CardTest_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        try
        {
            var start = new ProcessStartInfo
            {
                FileName = path,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // ArgumentList passes each argument separately, so none needs quoting by hand.
            foreach (var argument in Arguments(walk, skipScreenshots, Environment.ProcessId))
            {
                start.ArgumentList.Add(argument);
            }
            Process.Start(start);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("LorleVel could not restart on the test database.", ex);
            OwnedDialog.ShowMessage(owner, Strings.Get("TestMode_RestartFailed"), Strings.Get("Developer_CardTest_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // This line is reached only when the new process started without an exception.
        Environment.Exit(0);
    }
}
