/*
 * Decides where the voice program is looked for and whether a folder holds a usable copy.
 * FoldersBeside builds an ordered, de-duplicated list of candidate folders from four sources: the
 * process folder, the app base folder, an install folder read from the Windows registry, and the
 * per-user download folder. ProbeFolders walks that list and returns the first folder in which
 * FirstMissingEntry finds every entry of RequiredEntries. When no folder is complete, the result
 * carries the missing name and a MissingLog line listing each folder checked, and IsHandledMiss
 * later recognises such lines.
 */
#nullable enable
using System.Linq;
using Microsoft.Win32;

namespace PrineZo;

/// <summary>Registry and folder rules for the optional voice program.</summary>
public static class VoiceProgramLocation
{
    /// <summary>
    /// Uninstall key whose InstallLocation value names the installed app folder; it is read from
    /// both the machine and the user hive.
    /// </summary>
    public const string InstallRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C3A91E47-5D28-4B6F-8E14-2F7A6D0C9B51}_is1";
    public const string FolderName = "piper";
    public const string FileName = "piper.exe";
    public const string EngineId = "piper";

    /// <summary>Entries that must be present beside the executable for the voice program to start.</summary>
    public static readonly string[] RequiredEntries =
    {
        "piper.exe",
        "espeak-ng.dll",
        "piper_phonemize.dll",
        "onnxruntime.dll",
        "onnxruntime_providers_shared.dll",
        "espeak-ng-data"
    };

    /// <summary>Result of a folder check: the executable when every required entry is present.</summary>
    public readonly struct Probe
    {
        /// <summary>
        /// Null names and messages are stored as empty strings, so only ExecutablePath can be null,
        /// and a null ExecutablePath means no complete folder was found.
        /// </summary>
        public Probe(string? executablePath, string missingFileName, string logMessage)
        {
            ExecutablePath = executablePath;
            MissingFileName = missingFileName ?? string.Empty;
            LogMessage = logMessage ?? string.Empty;
        }

        public string? ExecutablePath { get; }
        public string MissingFileName { get; }
        public string LogMessage { get; }

        public static Probe Found(string executablePath)
        {
            return new Probe(executablePath, string.Empty, string.Empty);
        }
    }

    /// <summary>Where the voice program download puts the optional files.</summary>
    public static string UserDownloadFolder()
    {
        // The local application data folder plus PrineZo\Piper; InstallAsync moves a finished
        // download here.
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "PrineZo",
            "Piper");
    }

    /// <summary>The same `piper` folder beside each app executable this copy could be running from.</summary>
    public static IReadOnlyList<string> AppPiperFolders()
    {
        // The download folder is passed as the last argument, which FoldersBeside adds without
        // CombinePiper because it already is the program folder itself.
        return FoldersBeside(
            AppContext.BaseDirectory,
            Environment.ProcessPath,
            InstalledAppDirectory(),
            UserDownloadFolder());
    }

    /// <summary>
    /// Prefers the machine-wide uninstall entry over the per-user one. Outside Windows, or when any
    /// registry read throws, the result is null.
    /// </summary>
    public static string? InstalledAppDirectory()
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }
        try
        {
            string? machine = ReadInstallLocation(RegistryHive.LocalMachine);
            if (!string.IsNullOrWhiteSpace(machine))
            {
                return machine;
            }
            return ReadInstallLocation(RegistryHive.CurrentUser);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Compares the saved engine setting with EngineId, ignoring case and surrounding spaces; null
    /// is treated as empty and never matches.
    /// </summary>
    public static bool IsSelectedEngine(string? savedEngine)
    {
        return string.Equals((savedEngine ?? string.Empty).Trim(), EngineId, StringComparison.OrdinalIgnoreCase);
    }

    public static string ExpectedExecutable()
    {
        IReadOnlyList<string> folders = AppPiperFolders();
        // The first candidate folder is reported as the expected location. When the list is empty
        // because every candidate was blank or could not be resolved, the base directory plus
        // FolderName is used instead.
        string folder = folders.Count > 0
            ? folders[0]
            : Path.Combine(AppContext.BaseDirectory, FolderName);
        return Path.Combine(folder, FileName);
    }

    /// <summary>Probes only the `piper` folders (each with `piper.exe` and support files).</summary>
    public static Probe ProbeAppFolder()
    {
        return ProbeFolders(AppPiperFolders());
    }

    /// <summary>
    /// Ordered folders only. The first complete `piper` folder wins.
    /// Same-folder is checked first, then the app folder, then the installed folder (registry), then the download fallback.
    /// </summary>
    public static IReadOnlyList<string> FoldersBeside(
        string baseDirectory,
        string? processPath,
        string? installedDirectory = null,
        string? downloadedPiperFolder = null)
    {
        // The order of the AddFolder calls below sets the search priority. AddFolder drops blank
        // entries, unresolvable paths and case-insensitive duplicates, so when the process folder
        // equals the base directory only the first copy is kept.
        List<string> folders = new List<string>();
        string? processFolder = null;
        if (!string.IsNullOrWhiteSpace(processPath))
        {
            // GetDirectoryName can throw on a malformed path, and such a path is simply left out.
            try
            {
                processFolder = Path.GetDirectoryName(processPath);
            }
            catch (Exception)
            {
                processFolder = null;
            }
        }
        AddFolder(folders, CombinePiper(processFolder));
        AddFolder(folders, CombinePiper(baseDirectory));
        AddFolder(folders, CombinePiper(installedDirectory));
        AddFolder(folders, downloadedPiperFolder);
        return folders;
    }

    /// <summary>
    /// Given each `[App]/piper` folder in order, returns the first complete engine.
    /// Reports when a folder has `piper.exe` but is missing support files; otherwise the looked-for folders.
    /// </summary>
    public static Probe ProbeFolders(IEnumerable<string>? piperFolders)
    {
        // Every folder whose full path resolved is recorded here, whether or not it held the
        // executable, so the log lists exactly the folders that were examined.
        List<string> checked_ = new List<string>();
        string? partialMissing = null;
        if (piperFolders != null)
        {
            foreach (string appFolder in piperFolders)
            {
                if (string.IsNullOrWhiteSpace(appFolder))
                {
                    continue;
                }
                string full;
                try
                {
                    full = Path.GetFullPath(appFolder);
                }
                catch (Exception)
                {
                    continue;
                }
                checked_.Add(full);
                string exe = Path.Combine(full, FileName);
                // Folders without the executable are passed over quietly; only a folder that has
                // the executable but lacks support files sets partialMissing.
                if (!File.Exists(exe))
                {
                    continue;
                }
                string? missing = FirstMissingEntry(full);
                if (missing == null)
                {
                    return Probe.Found(exe);
                }
                // Only the first partial folder's gap is kept. For example, if folder A lacks
                // onnxruntime.dll and folder B lacks espeak-ng-data, the result names
                // onnxruntime.dll.
                if (partialMissing == null)
                {
                    partialMissing = missing;
                }
            }
        }
        if (partialMissing != null)
        {
            return Missing(partialMissing, checked_);
        }
        // When no folder had the executable, the executable name itself is reported as missing.
        return Missing(FileName, checked_);
    }

    /// <summary>First required entry missing from a `piper` folder, or null when the folder is complete.</summary>
    public static string? FirstMissingEntry(string piperFolder)
    {
        // Entries are checked in array order and the first gap is returned; espeak-ng-data must be
        // a directory, and each other entry must be a file.
        foreach (string entry in RequiredEntries)
        {
            string path = Path.Combine(piperFolder, entry);
            bool present = string.Equals(entry, "espeak-ng-data", StringComparison.Ordinal)
                ? Directory.Exists(path)
                : File.Exists(path);
            if (!present)
            {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// One clear log line listing exactly the folders that were checked.
    /// Mentions the missing file only when one was actually missing.
    /// </summary>
    public static string MissingLog(string missingFileName, IReadOnlyList<string>? looked)
    {
        // A blank name falls back to FileName. With two folders A and B and the file
        // onnxruntime.dll, the result ends "Looked for A\onnxruntime.dll; B\onnxruntime.dll.", and
        // with one folder it ends "was not found at A\onnxruntime.dll.".
        string file = string.IsNullOrWhiteSpace(missingFileName) ? FileName : missingFileName.Trim();
        if (looked == null || looked.Count == 0)
        {
            return "Voice support: " + file + " was not found. No folder was checked.";
        }
        List<string> fullPaths = new List<string>(looked.Count);
        foreach (string folder in looked)
        {
            fullPaths.Add(Path.Combine(folder, file));
        }
        if (fullPaths.Count == 1)
        {
            return "Voice support: " + file + " was not found at " + fullPaths[0] + ".";
        }
        return "Voice support: " + file + " was not found. Looked for " + string.Join("; ", fullPaths) + ".";
    }

    /// <summary>True when this error/log text already carries the focused voice-support message.</summary>
    public static bool IsHandledMiss(string? message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            return false;
        }
        // Two kinds of text are recognised: the installer's message, and lines in the MissingLog
        // shape.
        if (message.Contains("The installer did not include the voice program", StringComparison.Ordinal))
        {
            return true;
        }
        if (message.StartsWith("Voice support: ", StringComparison.Ordinal) && message.Contains(" was not found", StringComparison.Ordinal))
        {
            // A "Voice support: ... was not found" line that also contains "voice '" is not
            // counted as handled.
            return !message.Contains("voice '", StringComparison.Ordinal);
        }
        return false;
    }

    /// <summary>
    /// Reads the 64-bit registry view of the hive, and a missing key or value gives null. The value
    /// is trimmed of spaces, then quotes, then trailing separators, so a stored "C:\App\" in quotes
    /// becomes C:\App. The result is returned only if that folder exists.
    /// </summary>
    private static string? ReadInstallLocation(RegistryHive hive)
    {
        using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
        using RegistryKey? key = baseKey.OpenSubKey(InstallRegistryKey);
        string? location = key?.GetValue("InstallLocation") as string;
        if (string.IsNullOrWhiteSpace(location))
        {
            return null;
        }
        location = location!.Trim().Trim('"').TrimEnd('\\', '/');
        return Directory.Exists(location) ? location : null;
    }

    private static Probe Missing(string missingFileName, List<string> looked)
    {
        return new Probe(null, missingFileName, MissingLog(missingFileName, looked));
    }

    /// <summary>
    /// A blank app folder yields null, which AddFolder then ignores.
    /// </summary>
    private static string? CombinePiper(string? appFolder)
    {
        if (string.IsNullOrWhiteSpace(appFolder))
        {
            return null;
        }
        return Path.Combine(appFolder, FolderName);
    }

    /// <summary>
    /// Converts the folder to a full path before the duplicate check, so relative and absolute
    /// forms of the same folder compare equal, ignoring case.
    /// </summary>
    private static void AddFolder(List<string> folders, string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return;
        }
        string full;
        try
        {
            full = Path.GetFullPath(folder);
        }
        catch (Exception)
        {
            return;
        }
        if (folders.Exists(existing => string.Equals(existing, full, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }
        folders.Add(full);
    }
}
