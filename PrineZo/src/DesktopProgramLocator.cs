using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace PrineZo;

/// <summary>
/// The decision "Is FreeShow or OpenLP already installed on this PC?" behind
/// Checking for Programs.
///
/// Why it exists: asking Windows for the protocol handler freeshow: misses a
/// Microsoft Store install, which registers no protocol. This looks wherever an
/// installer or the user actually puts the program: the Apps list, a known folder,
/// or a program already running.
/// </summary>
public sealed class DesktopUninstallEntry
{
    /// <summary>
    /// Empty strings, never null, so matching and path cleaning need no null checks.
    /// </summary>
    public string DisplayName { get; init; } = string.Empty;
    public string InstallLocation { get; init; } = string.Empty;
    public string DisplayIcon { get; init; } = string.Empty;
}

/// <summary>
/// What the machine looks like, read once and handed to Locate(), so the decision
/// itself never reads the Registry or the file system and can run in a story test.
/// </summary>
public sealed class DesktopProgramProbe
{
    public IReadOnlyList<DesktopUninstallEntry> UninstallEntries { get; init; } = Array.Empty<DesktopUninstallEntry>();

    /// <summary>Paths a known installer folder could hold; checked for existence by a FileExists.</summary>
    public IReadOnlyList<string> CandidatePaths { get; init; } = Array.Empty<string>();

    /// <summary>Executable paths of a copy that is running right now.</summary>
    public IReadOnlyList<string> RunningExecutablePaths { get; init; } = Array.Empty<string>();

    /// <summary>Replaced in story tests; the seed decides which paths exist.</summary>
    public Func<string, bool> FileExists { get; init; }
}

/// <summary>
/// The default instance means not found: IsInstalled false, no path, Evidence "None".
/// </summary>
public sealed class DesktopProgramHit
{
    public bool IsInstalled { get; init; }
    public string ExecutablePath { get; init; }

    /// <summary>Which source said yes: Running, UninstallRegistry, or KnownPath.</summary>
    public string Evidence { get; init; } = "None";
}

public static class DesktopProgramLocator
{
    /// <summary>Uninstall registry keys, installers record how to remove FreeShow or OpenLP here.</summary>
    public static readonly string[] UninstallSubkeys = new[]
    {
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
    };

    /// <summary>Hives read in each registry view.</summary>
    public static readonly RegistryHive[] UninstallHives =
    {
        RegistryHive.CurrentUser,
        RegistryHive.LocalMachine,
    };

    public static readonly RegistryView[] UninstallViews =
    {
        RegistryView.Registry64,
        RegistryView.Registry32,
    };

    public const string FreeShowDownloadPage = "https://freeshow.app";
    public const string OpenLpDownloadPage = "https://openlp.org/#downloads";

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, StringBuilder lpExeName, ref int lpdwSize);

    public static DesktopProgramHit DetectFreeShow()
    {
        // The probe reads the machine once here; Locate itself only consults what the probe holds.
        return Locate("FreeShow", "FreeShow.exe", ProbeThisPc("FreeShow.exe", FreeShowCandidatePaths()));
    }

    public static DesktopProgramHit DetectOpenLp()
    {
        return Locate("OpenLP", "OpenLP.exe", ProbeThisPc("OpenLP.exe", OpenLpCandidatePaths()));
    }

    /// <summary>True when the path found on the PC should replace the remembered one, because the
    /// remembered one no longer exists. A remembered path that is still present is never overwritten,
    /// so a deliberate install elsewhere is not repointed.</summary>
    public static bool ShouldRememberOpenLpPath(string savedPath, string foundPath, Func<string, bool> fileExists = null)
    {
        // Both paths are checked with the same exists function so a test can fake the file system
        // for each.
        var exists = fileExists ?? File.Exists;
        if (string.IsNullOrWhiteSpace(foundPath) || !exists(foundPath))
        {
            return false;
        }
        // A blank or vanished remembered path is replaced; an existing one wins even when a
        // different copy was found.
        return string.IsNullOrWhiteSpace(savedPath) || !exists(savedPath);
    }

    /// <summary>The decision, testable: running copy first, then the Apps list, then known folders.</summary>
    public static DesktopProgramHit Locate(string displayName, string exeName, DesktopProgramProbe probe)
    {
        // A probe built without FileExists falls back to the real file system.
        var exists = probe.FileExists ?? File.Exists;

        // A running copy is the strongest evidence, so it is checked before the Apps list and
        // known folders.
        var running = FirstExisting(probe.RunningExecutablePaths, exeName, exists);
        if (running != null)
        {
            return Hit(running, "Running");
        }

        // Entries are tried in registry order; the first matching entry with an existing
        // executable wins, and non-matching names are skipped.
        foreach (var entry in probe.UninstallEntries)
        {
            if (!NameMatches(entry.DisplayName, displayName))
            {
                continue;
            }
            var found = FirstExisting(PathsFromUninstall(entry, exeName), exeName, exists);
            if (found != null)
            {
                return Hit(found, "UninstallRegistry");
            }
        }

        var known = FirstExisting(probe.CandidatePaths, exeName, exists);
        if (known != null)
        {
            return Hit(known, "KnownPath");
        }

        // Nothing found returns the not-installed default rather than null.
        return new DesktopProgramHit();
    }

    /// <summary>"FreeShow", "FreeShow 1.2", and "FreeShow (64-bit)" all name the same program.</summary>
    public static bool NameMatches(string displayName, string expected)
    {
        var name = (displayName ?? string.Empty).Trim();
        if (name.Length == 0 || string.IsNullOrWhiteSpace(expected))
        {
            return false;
        }
        if (name.Equals(expected, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // A bare prefix match of equal length was already handled above, so reaching here with
        // that length means a mismatch.
        if (!name.StartsWith(expected, StringComparison.OrdinalIgnoreCase) || name.Length == expected.Length)
        {
            return false;
        }
        // "FreeShow" must not match "FreeShowcase": the next character has to separate the words.
        var next = name[expected.Length];
        // A digit counts as a separator so "OpenLP3" still matches "OpenLP".
        return next == ' ' || next == '-' || next == '(' || char.IsDigit(next);
    }

    public static IEnumerable<string> FreeShowCandidatePaths()
    {
        foreach (var path in InstalledDesktopPrograms.FreeShowKnownPaths())
        {
            // Also try the lower-case file name an installer may write.
            yield return path;
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrWhiteSpace(folder))
            {
                yield return Path.Combine(folder, "freeshow.exe");
            }
        }
    }

    public static IEnumerable<string> OpenLpCandidatePaths()
    {
        var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return OpenLpKnownPaths(programFiles, programFilesX86, local);
    }

    /// <summary>Testable form; the real folders are passed in so a story test can supply its own.</summary>
    public static IEnumerable<string> OpenLpKnownPaths(string programFiles, string programFilesX86, string localAppData)
    {
        string first = null;
        // Program Files and Program Files (x86) are the same folder on a 32-bit system; a repeated
        // root is skipped so no path is yielded twice.
        foreach (var root in new[] { programFiles, programFilesX86 })
        {
            if (string.IsNullOrWhiteSpace(root))
            {
                continue;
            }
            if (first != null && string.Equals(first, root, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            first ??= root;
            yield return Path.Combine(root, "OpenLP", "OpenLP.exe");
            yield return Path.Combine(root, "OpenLP", "openlp.exe");
        }

        // Without a local app data folder only the Program Files candidates are offered.
        if (string.IsNullOrWhiteSpace(localAppData))
        {
            yield break;
        }
        yield return Path.Combine(localAppData, "Programs", "OpenLP", "OpenLP.exe");
        yield return Path.Combine(localAppData, "Programs", "OpenLP", "openlp.exe");
        yield return Path.Combine(localAppData, "Programs", "openlp", "OpenLP.exe");
        yield return Path.Combine(localAppData, "Programs", "openlp", "openlp.exe");
    }

    /// <summary>What an Uninstall entry names, as candidate executable paths.</summary>
    public static IEnumerable<string> PathsFromUninstall(DesktopUninstallEntry entry, string exeName)
    {
        var fromIcon = CleanExecutablePath(entry.DisplayIcon);
        // An icon path naming an .exe is preferred over the install folder.
        if (fromIcon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            yield return fromIcon;
        }

        var location = CleanExecutablePath(entry.InstallLocation);
        // Some installers put the executable itself in InstallLocation; that path is used alone
        // instead of being treated as a folder.
        if (location.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            yield return location;
            yield break;
        }
        if (location.Length == 0)
        {
            yield break;
        }

        // Both capitalisations are offered; FirstExisting later drops any path whose file name is
        // not the expected executable.
        yield return Path.Combine(location, exeName);
        if (exeName.Equals("FreeShow.exe", StringComparison.OrdinalIgnoreCase))
        {
            yield return Path.Combine(location, "freeshow.exe");
        }
        else if (exeName.Equals("OpenLP.exe", StringComparison.OrdinalIgnoreCase))
        {
            yield return Path.Combine(location, "openlp.exe");
        }
    }

    /// <summary>DisplayIcon is "C:\Program Files\FreeShow\FreeShow.exe,0" when an icon index is attached.</summary>
    public static string CleanExecutablePath(string raw)
    {
        var text = (raw ?? string.Empty).Trim().Trim('"');
        var comma = text.IndexOf(',');
        // A comma at position 0 is not an icon index, so such text is returned whole.
        if (comma > 0)
        {
            var before = text.Substring(0, comma).Trim().Trim('"');
            // Only a part before the comma ending in .exe is taken, so a folder path containing a
            // comma stays intact.
            if (before.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                return before;
            }
        }
        return text;
    }

    /// <summary>Opens a web page through its registered handler.</summary>
    public static bool TryOpenWebPage(string url, out string error)
    {
        error = string.Empty;
        try
        {
            // UseShellExecute is required for a URL to open in the default browser on .NET;
            // without it Process.Start throws.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }

    private static DesktopProgramProbe ProbeThisPc(string exeName, IEnumerable<string> knownPaths)
    {
        var candidates = new List<string>();
        foreach (var path in knownPaths)
        {
            candidates.Add(path);
        }

        // The App Paths registration is added last, after the known folders.
        var appPath = ReadAppPath(exeName);
        if (!string.IsNullOrWhiteSpace(appPath))
        {
            candidates.Add(appPath);
        }

        return new DesktopProgramProbe
        {
            UninstallEntries = ReadUninstallEntries(),
            CandidatePaths = candidates,
            RunningExecutablePaths = ReadRunningExecutablePaths(exeName),
            FileExists = File.Exists,
        };
    }

    private static IReadOnlyList<DesktopUninstallEntry> ReadUninstallEntries()
    {
        if (!OperatingSystem.IsWindows())
        {
            return Array.Empty<DesktopUninstallEntry>();
        }

        var found = new List<DesktopUninstallEntry>();
        // Both 64- and 32-bit views and both hives are read, so per-user and per-machine installs
        // of either bitness are found; an entry can appear more than once.
        foreach (var view in UninstallViews)
        {
            foreach (var hive in UninstallHives)
            {
                try
                {
                    using var root = RegistryKey.OpenBaseKey(hive, view);
                    foreach (var subkeyPath in UninstallSubkeys)
                    {
                        // The 32-bit view already maps to the WOW6432Node keys.
                        if (view == RegistryView.Registry32 && subkeyPath.Contains("WOW6432Node", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        using var uninstall = root.OpenSubKey(subkeyPath);
                        if (uninstall == null)
                        {
                            continue;
                        }
                        foreach (var name in uninstall.GetSubKeyNames())
                        {
                            using var key = uninstall.OpenSubKey(name);
                            if (key == null)
                            {
                                continue;
                            }
                            found.Add(new DesktopUninstallEntry
                            {
                                DisplayName = key.GetValue("DisplayName") as string ?? string.Empty,
                                InstallLocation = key.GetValue("InstallLocation") as string ?? string.Empty,
                                DisplayIcon = key.GetValue("DisplayIcon") as string ?? string.Empty,
                            });
                        }
                    }
                }
                catch (Exception)
                {
                    // A registry view the current process cannot open is not an answer; the next view may be.
                }
            }
        }
        return found;
    }

    private static IReadOnlyList<string> ReadRunningExecutablePaths(string exeName)
    {
        var name = Path.GetFileNameWithoutExtension(exeName);
        Process[] processes;
        try
        {
            // Process names exclude the extension, so "FreeShow.exe" is looked up as "FreeShow".
            processes = Process.GetProcessesByName(name);
        }
        catch (Exception)
        {
            return Array.Empty<string>();
        }

        var paths = new List<string>();
        foreach (var process in processes)
        {
            try
            {
                var path = ProcessPath(process);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    paths.Add(path);
                }
            }
            finally
            {
                // Each Process holds an OS handle, so it is disposed even when reading its path
                // throws.
                process.Dispose();
            }
        }
        return paths;
    }

    private static string ProcessPath(Process process)
    {
        try
        {
            var path = process.MainModule?.FileName;
            if (!string.IsNullOrWhiteSpace(path))
            {
                return path;
            }
        }
        catch (Exception)
        {
            // MainModule can be refused when the process runs under another account; the API below needs less.
        }

        if (!OperatingSystem.IsWindows())
        {
            return null;
        }
        try
        {
            // A 1024-character buffer; a longer path makes the call fail and the process is
            // skipped.
            var buffer = new StringBuilder(1024);
            var size = buffer.Capacity;
            if (QueryFullProcessImageName(process.Handle, 0, buffer, ref size))
            {
                return buffer.ToString();
            }
        }
        catch (Exception)
        {
            return null;
        }
        return null;
    }

    private static string ReadAppPath(string exeName)
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        var subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exeName;
        foreach (var hive in UninstallHives)
        {
            foreach (var view in UninstallViews)
            {
                try
                {
                    using var root = RegistryKey.OpenBaseKey(hive, view);
                    using var key = root.OpenSubKey(subkey);
                    // GetValue(null) reads the key's default value, which holds the executable
                    // path.
                    var value = key?.GetValue(null) as string;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        return CleanExecutablePath(value);
                    }
                }
                catch (Exception)
                {
                    // Try the next hive and view.
                }
            }
        }
        return null;
    }

    /// <summary>The first path, in preference order, that is the program and exists on this PC.</summary>
    private static string FirstExisting(IEnumerable<string> paths, string exeName, Func<string, bool> exists)
    {
        foreach (var path in paths)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                continue;
            }
            var clean = path.Trim().Trim('"');
            // The file-name check keeps any candidate that names a different program from counting
            // as a hit.
            if (!clean.EndsWith(exeName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            if (exists(clean))
            {
                return clean;
            }
        }
        return null;
    }

    private static DesktopProgramHit Hit(string path, string evidence)
    {
        return new DesktopProgramHit { IsInstalled = true, ExecutablePath = path, Evidence = evidence };
    }
}
