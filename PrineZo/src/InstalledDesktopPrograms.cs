using System.Net.Sockets;
using Microsoft.Win32;

namespace PrineZo;

/// <summary>
/// Locates OBS, OpenLP, ProPresenter, and FreeShow on Windows (uninstall registry, App Paths,
/// and common install roots) so Settings can default to the install an organization actually
/// has, and so Live can fail soft to a clear warning when the chosen program is absent, instead
/// of silently doing nothing.
///
/// Detection only ever PRE-FILLS an empty Settings path, and only once (guarded by
/// <c>ExternalProgramsDefaultOffered</c>). It never overwrites a path the user has already
/// saved or typed.
/// </summary>
public static class InstalledDesktopPrograms
{
    /// <summary>
    /// One-time OBS/OpenLP (and Office) check we owe, using only findings already made — callers
    /// run the filesystem/registry probes before saving, so Save never has to wait on them.
    /// </summary>
    public static DesktopSetupPlan Plan(
        bool externalOfferDone,
        string? savedObsPath, string? savedOpenLpPath,
        bool officeWarningDone,
        string? foundObs, string? foundOpenLp,
        bool powerPointInstalled, bool wordInstalled)
    {
        // Once the one-time offer has been made, neither program is asked about again, even if the
        // saved path is later cleared; the Office warnings are tracked separately.
        var offerDue = !externalOfferDone;
        return new DesktopSetupPlan
        {
            AskObs = offerDue && string.IsNullOrWhiteSpace(savedObsPath) && !string.IsNullOrWhiteSpace(foundObs),
            ObsFoundPath = foundObs ?? string.Empty,
            AskOpenLp = offerDue && string.IsNullOrWhiteSpace(savedOpenLpPath) && !string.IsNullOrWhiteSpace(foundOpenLp),
            OpenLpFoundPath = foundOpenLp ?? string.Empty,
            WarnPowerPoint = !officeWarningDone && !powerPointInstalled,
            WarnWord = !officeWarningDone && !wordInstalled,
        };
    }

    public sealed class DesktopSetupPlan
    {
        public bool AskObs { get; init; }
        public string ObsFoundPath { get; init; } = string.Empty;
        public bool AskOpenLp { get; init; }
        public string OpenLpFoundPath { get; init; } = string.Empty;
        public bool WarnPowerPoint { get; init; }
        public bool WarnWord { get; init; }
        /// <summary>
        /// Any pending question or warning means the caller has to persist the "offered" flags, so
        /// a plan with every flag false needs no save.
        /// </summary>
        public bool NeedsSave => AskObs || AskOpenLp || WarnPowerPoint || WarnWord;
    }

    /// <summary>
    /// Keep a real saved/typed path; otherwise adopt the detected install. Returns null when the
    /// saved path is unusable and nothing better was detected, so the caller can warn soft at
    /// Live time instead of defaulting to a hardcoded path that was never checked.
    /// </summary>
    public static string? ResolveSavedOrFound(string? savedPath, string? foundPath)
    {
        // The saved path wins only when the file still exists; a stale saved path falls through to
        // the detected install instead of being kept.
        if (IsExistingFile(savedPath)) return savedPath;
        return IsExistingFile(foundPath) ? foundPath : null;
    }

    /// <summary>
    /// Candidates are tested in order and enumeration stops at the first hit, so put the most
    /// specific locations first; null or blank entries are skipped.
    /// </summary>
    public static string? FirstExistingFile(IEnumerable<string?> candidates)
    {
        foreach (var candidate in candidates)
        {
            if (IsExistingFile(candidate)) return candidate;
        }
        return null;
    }

    public static string? FindObsStudio()
    {
        return FirstExistingFile(ObsCandidates());
    }

    public static string? FindOpenLp()
    {
        // OpenLP and FreeShow detection goes through DesktopProgramLocator, not the candidate
        // lists in this class.
        return DesktopProgramLocator.DetectOpenLp().ExecutablePath;
    }

    public static string? FindProPresenter()
    {
        return FirstExistingFile(ProPresenterCandidates());
    }

    public static string? FindFreeShow()
    {
        return DesktopProgramLocator.DetectFreeShow().ExecutablePath;
    }

    /// <summary>
    /// Paths are yielded without an existence check; each install root is tried in both spellings
    /// of the folder name.
    /// </summary>
    public static IEnumerable<string> FreeShowKnownPaths()
    {
        var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        yield return Path.Combine(local, "Programs", "FreeShow", "FreeShow.exe");
        yield return Path.Combine(local, "Programs", "freeshow", "FreeShow.exe");
        foreach (var root in ProgramFolders())
        {
            yield return Path.Combine(root, "FreeShow", "FreeShow.exe");
            yield return Path.Combine(root, "freeshow", "FreeShow.exe");
        }
    }

    public static bool IsPowerPointInstalled()
    {
        return FindPowerPoint() != null;
    }

    /// <summary>
    /// Return the Office executable only when it exists.
    /// </summary>
    public static string? FindPowerPoint()
    {
        // An App Paths entry can outlive an uninstall, so the registered path only counts when the
        // file is really there.
        var exe = AppPathExecutable("POWERPNT.EXE");
        return IsExistingFile(exe) ? exe : null;
    }

    public static bool IsWordInstalled()
    {
        // Word counts as installed only when its App Paths entry points at a file that exists.
        return IsAppPathRegistered("WINWORD.EXE");
    }

    private static IEnumerable<string?> ObsCandidates()
    {
        foreach (var candidate in UninstallExecutables("OBS Studio", "obs64.exe"))
        {
            yield return candidate;
        }

        // App Paths is the last resort for OBS, after every uninstall entry has been tried.
        yield return AppPathExecutable("obs64.exe");
    }

    private static IEnumerable<string?> ProPresenterCandidates()
    {
        foreach (var candidate in UninstallExecutables("ProPresenter", "ProPresenter.exe"))
        {
            yield return candidate;
        }

        yield return AppPathExecutable("ProPresenter.exe");

        // Probe the plain vendor folder, then the versioned folders under Program Files\Renewed Vision.
        foreach (var root in ProgramFolders())
        {
            var vendor = Path.Combine(root, "Renewed Vision");
            // This candidate is yielded before the directory check, and FirstExistingFile tests
            // its existence later.
            yield return Path.Combine(vendor, "ProPresenter.exe");

            // Enumerating a missing or unreadable folder would throw, so either case skips to the
            // next install root.
            if (!Directory.Exists(vendor)) continue;
            IEnumerable<string> folders;
            try { folders = Directory.EnumerateDirectories(vendor); }
            catch (Exception) { continue; }

            foreach (var folder in folders)
            {
                // Subfolder names are matched by prefix and case-insensitively, so versioned
                // folders such as "ProPresenter 7" are found.
                if (Path.GetFileName(folder).StartsWith("ProPresenter", StringComparison.OrdinalIgnoreCase))
                {
                    yield return Path.Combine(folder, "ProPresenter.exe");
                }
            }
        }
    }

    /// <summary>
    /// On a 32-bit process the two special folders can resolve to the same path; the comparison
    /// keeps it from being probed twice.
    /// </summary>
    private static IEnumerable<string> ProgramFolders()
    {
        var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        if (!string.IsNullOrWhiteSpace(programFiles)) yield return programFiles;
        if (!string.IsNullOrWhiteSpace(programFilesX86) &&
            !string.Equals(programFiles, programFilesX86, StringComparison.OrdinalIgnoreCase))
        {
            yield return programFilesX86;
        }
    }

    /// <summary>
    /// Uninstall entries whose DisplayName starts with the given prefix. Prefers the install's
    /// own directory (InstallLocation); falls back to a DisplayIcon that points at an .exe directly.
    /// </summary>
    private static IEnumerable<string> UninstallExecutables(string displayNamePrefix, string exeName)
    {
        // The Registry API is Windows-only, so on any other platform nothing is yielded.
        if (!OperatingSystem.IsWindows()) yield break;

        // Both registry views are scanned, because 32-bit installers register under WOW6432Node on
        // 64-bit Windows.
        string[] roots =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        foreach (var root in roots)
        {
            RegistryKey? key;
            // If a root key can't be read, that root is skipped instead of the whole scan failing.
            try { key = Registry.LocalMachine.OpenSubKey(root); }
            catch (System.Security.SecurityException) { continue; }
            if (key == null) continue;

            using (key)
            {
                foreach (var name in key.GetSubKeyNames())
                {
                    // A subkey can disappear or turn unreadable between listing and opening; a
                    // null result is skipped.
                    var app = key.OpenSubKey(name);
                    if (app == null) continue;

                    using (app)
                    {
                        // Entries without a DisplayName are treated as an empty name and never
                        // match a prefix.
                        var displayName = app.GetValue("DisplayName") as string ?? string.Empty;
                        if (!displayName.StartsWith(displayNamePrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // Prefer exactly what OBS ships: the x64 binary is in bin\64bit, not
                        // the installer root, so install-root + exe alone would miss it.
                        var location = (app.GetValue("InstallLocation") as string ?? string.Empty).Trim().Trim('"');
                        // Both the root and bin\64bit are yielded; the caller keeps whichever
                        // exists first.
                        if (location.Length > 0)
                        {
                            yield return Path.Combine(location, exeName);
                            yield return Path.Combine(location, "bin", "64bit", exeName);
                        }

                        var icon = (app.GetValue("DisplayIcon") as string ?? string.Empty).Trim().Trim('"');
                        // DisplayIcon is often written as "path,index", e.g. "C:\App\app.exe,0"
                        // becomes "C:\App\app.exe".
                        var comma = icon.IndexOf(',');
                        if (comma >= 0) icon = icon[..comma].Trim();
                        // Only .exe icons are used, because an .ico or .dll icon path says nothing
                        // about where the executable is.
                        if (icon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            yield return icon;
                        }
                    }
                }
            }
        }
    }

    private static string? AppPathExecutable(string exeName)
    {
        if (!OperatingSystem.IsWindows()) return null;

        const string root = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";

        // Default value is the full path to the executable itself.
        foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
        {
            try
            {
                using var key = hive.OpenSubKey(root + exeName);
                if (key?.GetValue(null) is string path && !string.IsNullOrWhiteSpace(path))
                {
                    // A quoted default value is unquoted so that File.Exists can match it.
                    return path.Trim().Trim('"');
                }
            }
            catch (System.Security.SecurityException)
            {
            }
        }

        return null;
    }

    private static bool IsAppPathRegistered(string exeName)
    {
        return IsExistingFile(AppPathExecutable(exeName));
    }

    private static bool IsExistingFile(string? path)
    {
        // Null and blank paths count as missing, so File.Exists never sees them.
        return !string.IsNullOrWhiteSpace(path) && File.Exists(path);
    }
}
