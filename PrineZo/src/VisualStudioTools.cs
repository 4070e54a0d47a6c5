using System.Diagnostics;
using System.Runtime.Versioning;

namespace PrineZo;

/// <summary>
/// Ask a local Visual Studio where <c>devenv.exe</c> lives, so the launchers and the jobs runner find it on any
/// computer without a hard-coded, version-specific <c>%ProgramFiles%</c> path. Pure parsing and the <c>vswhere</c>
/// arguments are separate from the process call, so they are unit-testable on non-Windows hosts.
/// </summary>
public static class VisualStudioTools
{
    /// <summary>Arguments that return the product path of the newest Visual Studio install.</summary>
    public const string VswhereDevenvArguments = "-latest -property productPath";

    /// <summary><c>vswhere</c> arguments that return the newest MSBuild executable.</summary>
    public const string VswhereMsBuildArguments = "-latest -requires Microsoft.Component.MSBuild -find MSBuild\\**\\Bin\\MSBuild.exe";

    /// <summary>Where <c>vswhere.exe</c> is installed.</summary>
    public static string VswherePath()
    {
        // GetFolderPath returns an empty string when the folder is unknown, as on a 32-bit or
        // non-Windows host, so the x86 folder is rebuilt as a sibling of Program Files.
        var x86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        if (string.IsNullOrEmpty(x86))
            x86 = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "..",
                "Program Files (x86)");
        return Path.Combine(x86, "Microsoft Visual Studio", "Installer", "vswhere.exe");
    }

    /// <summary>The first line of vswhere output, or null when there is none.</summary>
    public static string? FirstPath(string? output)
    {
        // Null, empty or all-whitespace output means vswhere found no install; callers treat null
        // as "not found".
        if (string.IsNullOrWhiteSpace(output))
            return null;
        // Splitting on '\n' alone leaves a '\r' on Windows output; the Trim below removes it and
        // blank lines are skipped.
        foreach (var raw in output.Split('\n'))
        {
            var line = raw.Trim();
            if (line.Length > 0)
                return line;
        }
        return null;
    }

    /// <summary>
    /// The command-line companion <c>devenv.com</c> that sits beside <c>devenv.exe</c>, or null when the
    /// path has no folder.
    /// </summary>
    public static string? DevenvComBeside(string? devenvExe)
    {
        // Null or blank input yields null rather than a relative "devenv.com".
        if (string.IsNullOrWhiteSpace(devenvExe))
            return null;
        // A bare file name such as "devenv.exe" has an empty folder, which also yields null.
        var folder = Path.GetDirectoryName(devenvExe);
        return string.IsNullOrEmpty(folder)
            ? null
            : Path.Combine(folder, "devenv.com");
    }

    /// <summary>Arguments for <c>devenv.com</c> that rebuild the solution in Debug.</summary>
    public static string RebuildArguments(string solutionPath)
    {
        // The path is quoted so a solution under a folder with spaces stays one argument, e.g.
        // "C:\My Repo\App.sln" /Rebuild "Debug".
        return '"' + solutionPath + "\" /Rebuild \"Debug\"";
    }

    /// <summary>Arguments that rebuild the solution in Debug with MSBuild.</summary>
    public static string MsBuildArguments(string solutionPath)
    {
        return '"' + solutionPath + "\" /t:Rebuild /p:Configuration=Debug";
    }

    /// <summary>
    /// Errors in a build log: the number on the " Error(s)" summary line when there is one, otherwise the
    /// count of error lines.
    /// </summary>
    public static int CountErrors(string? log)
    {
        if (string.IsNullOrWhiteSpace(log))
            return 0;
        // -1 marks "no summary line seen", so a reported "0 Error(s)" still wins over the counted
        // lines.
        var reported = -1;
        var lines = 0;
        foreach (var raw in log.Split('\n'))
        {
            var line = raw.Trim();
            // Only a match after the first character counts, since the number must come before "
            // Error(s)".
            var summary = line.IndexOf(" Error(s)", StringComparison.OrdinalIgnoreCase);
            if (summary > 0)
            {
                // The number is the last word before the marker, e.g. "Build: 2 succeeded, 3
                // Error(s)" gives 3 and "3 Error(s)" alone gives 3.
                var head = line[..summary].Trim();
                var space = head.LastIndexOf(' ');
                var number = space >= 0 ? head[(space + 1)..] : head;
                // A later summary line overwrites an earlier one, so the last parsable summary in
                // the log decides.
                if (int.TryParse(number, out var n))
                    reported = n;
            }
            // Error lines are always counted, but they matter only when no summary line parsed.
            if (line.Contains(": error ", StringComparison.OrdinalIgnoreCase)
                || line.StartsWith("error ", StringComparison.OrdinalIgnoreCase))
            {
                lines++;
            }
        }
        return reported >= 0 ? reported : lines;
    }

    /// <summary>
    /// True when the running directory is the solution folder, lies under its bin folder, or is a
    /// Debug or Release folder.
    /// </summary>
    public static bool RunningFromBuildOutput(string? runningDirectory, string? solutionPath)
    {
        if (string.IsNullOrWhiteSpace(runningDirectory) || string.IsNullOrWhiteSpace(solutionPath))
            return false;
        try
        {
            // Trailing separators are removed so "C:\Sln\" and "C:\Sln" compare equal.
            var running = Path.GetFullPath(runningDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var solution = Path.GetFullPath(Path.GetDirectoryName(solutionPath) ?? solutionPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (running.Equals(solution, StringComparison.OrdinalIgnoreCase))
                return true;
            // The separator after "bin" keeps a sibling such as "binaries" from matching.
            var binFolder = solution + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar;
            if (running.StartsWith(binFolder, StringComparison.OrdinalIgnoreCase))
                return true;
            // Any folder named Debug or Release counts, even outside the solution folder.
            var leaf = Path.GetFileName(running);
            return leaf.Equals("Debug", StringComparison.OrdinalIgnoreCase)
                || leaf.Equals("Release", StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            // Malformed or unsupported paths make GetFullPath throw; they are treated as not build
            // output.
            return false;
        }
    }

    /// <summary>Run vswhere with the given arguments. Returns null when it is missing or prints nothing.</summary>
    [SupportedOSPlatform("windows")]
    public static string? QueryVswhere(string arguments)
    {
        var vswhere = VswherePath();
        if (!File.Exists(vswhere))
            return null;
        try
        {
            var start = new ProcessStartInfo
            {
                FileName = vswhere,
                Arguments = arguments,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            };
            using var process = Process.Start(start);
            if (process is null)
                return null;
            // Output is read to the end before waiting, so a full output pipe cannot block vswhere
            // while this waits.
            var output = process.StandardOutput.ReadToEnd();
            // The wait is capped at 8 seconds; its result is ignored and whatever was printed is
            // parsed.
            process.WaitForExit(8000);
            return FirstPath(output);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
