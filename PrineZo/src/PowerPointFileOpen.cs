/*
 * Decide turns a path, the slide-show choice, the PowerPoint executable path and whether the file
 * exists into a Plan, and Open gathers those inputs and then acts on the plan's Outcome. Decide
 * touches no files or processes itself, so its choices can be tested apart from the dialogs. A
 * missing file or program ends in an information message. A shell plan opens the file through its
 * association, and a launch plan starts the executable with the slide-show switch. Any failure to
 * start the process is caught and shown as a warning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Opens a PowerPoint file for editing through its file association, or as a slide show in
/// PowerPoint itself, and says so plainly when the file is no longer there or PowerPoint was
/// not found.
/// </summary>
public static class PowerPointFileOpen
{
    public sealed class Plan
    {
        /// <summary>
        /// Defaults to MissingFile, so a Plan built without an Outcome reads as the file being
        /// absent.
        /// </summary>
        public string Outcome { get; init; } = MissingFile;
        public string Executable { get; init; } = string.Empty;
        public IReadOnlyList<string> Arguments { get; init; } = Array.Empty<string>();
    }

    public const string MissingFile = "missing-file";
    public const string MissingProgram = "missing-program";
    public const string Launch = "launch";
    public const string Shell = "shell";

    public static Plan Decide(string path, bool slideshow, string powerPointExe, bool fileExists)
    {
        string cleanPath = (path ?? string.Empty).Trim();
        // An empty or whitespace path and a file that WorshipFileKind rejects count the same as an
        // absent file, so all three get the missing-file message.
        if (cleanPath.Length == 0 || !WorshipFileKind.IsPowerPointFile(cleanPath) || !fileExists)
            return new Plan { Outcome = MissingFile };
        // Editing needs no PowerPoint path because the shell picks the program, so a missing
        // PowerPoint only matters for slide shows.
        if (!slideshow)
            return new Plan { Outcome = Shell, Arguments = new[] { cleanPath } };
        string programPath = (powerPointExe ?? string.Empty).Trim();
        if (programPath.Length == 0)
            return new Plan { Outcome = MissingProgram };
        return new Plan
        {
            Outcome = Launch,
            Executable = programPath,
            Arguments = new[] { "/S", cleanPath }
        };
    }

    public static void Open(IWin32Window? owner, string path, bool slideshow, string missingFileMessage)
    {
        string target = path ?? string.Empty;
        Plan plan = Decide(target, slideshow, InstalledDesktopPrograms.FindPowerPoint(), File.Exists(target));
        if (plan.Outcome == MissingFile)
        {
            OwnedDialog.ShowMessage(owner, missingFileMessage,
                Strings.Get("PowerPointOpen_MissingFileTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }
        if (plan.Outcome == MissingProgram)
        {
            OwnedDialog.ShowMessage(owner, Strings.Get("PowerPointOpen_MissingProgram"),
                Strings.Get("PowerPointOpen_MissingProgramTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }
        try
        {
            if (plan.Outcome == Shell)
            {
                SimpleFileLogger.LogInfo("PowerPoint edit shell open " + DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + target);
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
                return;
            }
            // With UseShellExecute false the executable runs directly, and ArgumentList quotes
            // each argument, so a path with spaces stays one argument.
            var startInfo = new ProcessStartInfo(plan.Executable) { UseShellExecute = false };
            foreach (string argument in plan.Arguments)
                startInfo.ArgumentList.Add(argument);
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            OwnedDialog.ShowMessage(owner, Strings.Get("PowerPointOpen_CouldNotOpen") + "\r\n\r\n" + ex.Message,
                Strings.Get("PowerPointOpen_CouldNotOpenTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
    }
}
