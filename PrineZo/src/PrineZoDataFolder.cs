using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace PrineZo;

/// <summary>
/// The folder where LorleVel keeps settings every Windows user must share: ProgramData. The user's own folder
/// remains as a write fallback and old-settings reader.
/// </summary>
[SupportedOSPlatform("windows")]
public static class PrineZoDataFolder
{
    /// <summary>
    /// Grants the built-in Users group modify access, inherited by every file and subfolder in the
    /// folder.
    /// </summary>
    private const string UsersModifySid = "*S-1-5-32-545:(OI)(CI)M";

    private static int _linkedFolderWarned;

    private static string CommonRoot =>
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>The machine-wide settings folder under ProgramData.</summary>
    public static string MachineDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "PrineZo");

    /// <summary>Pre-machine-wide storage. Still read if it holds a newer setting; the fallback when ProgramData won't keep a file.</summary>
    public static string UserDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "PrineZo");

    /// <summary>The newer of the two copies of a file. An older layout's settings are still found,
    /// while a change committed to ProgramData wins over anything older the same user left behind.</summary>
    public static string NewestExisting(string relativeName) =>
        PairedFileCommit.NewestPath(MachineDirectory, UserDirectory, relativeName);

    /// <summary>
    /// The one way to save anything. The named files land together in ProgramData when it can, otherwise in the
    /// user's folder; a machine folder reached through a link is never used.
    /// </summary>
    public static bool TryCommit(IReadOnlyList<(string RelativePath, byte[] Bytes)> files)
    {
        // When running as administrator, this grants ordinary users write access first, so their
        // later saves can also land in ProgramData.
        TryShareMachineFolder();

        // A link anywhere from the ProgramData root down sends the whole commit to the user
        // folder, with no machine attempt at all.
        if (!MachineFolderIsPlain(out string offender))
        {
            WarnLinkedFolderOnce(
                "LorleVel saved settings in this Windows user's folder instead of "
                + MachineDirectory + ". " + offender);
            // Passing the user folder as both arguments means there is no second try elsewhere.
            return PairedFileCommit.TryCommit(UserDirectory, UserDirectory, files);
        }

        return PairedFileCommit.TryCommit(MachineDirectory, UserDirectory, files);
    }

    /// <summary>
    /// True when no step from the ProgramData root down to the machine folder is a junction or link.
    /// <paramref name="offender"/> names the first link found.
    /// </summary>
    public static bool MachineFolderIsPlain(out string offender)
    {
        return PrivilegedPathGuard.IsPlainBelow(CommonRoot, MachineDirectory, out offender);
    }

    /// <summary>Saves a text setting as UTF-8.</summary>
    public static bool TryWriteText(string relativeName, string contents)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(contents ?? string.Empty);
        return TryCommit(new[] { (relativeName, bytes) });
    }

    /// <summary>Saves a binary setting.</summary>
    public static bool TryWriteBytes(string relativeName, byte[] contents)
    {
        return TryCommit(new[] { (relativeName, contents ?? Array.Empty<byte>()) });
    }

    /// <summary>
    /// Saves an exact old-layout path. Paths inside a PrineZo data folder become new names; any other path is
    /// written as it stands.
    /// </summary>
    public static bool TryWriteExact(string fullPath, string contents)
    {
        if (TryRelative(fullPath, out string relative))
            return TryWriteText(relative, contents);

        try
        {
            string? parent = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(parent))
                Directory.CreateDirectory(parent);
            File.WriteAllText(fullPath, contents ?? string.Empty);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>Finds where an exact old-layout path's current value really lives.</summary>
    public static string ResolveReadPath(string fullPath)
    {
        if (TryRelative(fullPath, out string relative))
            return NewestExisting(relative);

        return fullPath ?? string.Empty;
    }

    /// <summary>Removes both copies of a setting; a machine copy that cannot be removed is hidden behind a newer
    /// empty user copy.</summary>
    public static bool TrySupersede(string relativeName)
    {
        // Both deletes go through DeleteQuiet, which never deletes through a linked machine
        // folder.
        DeleteQuiet(Path.Combine(UserDirectory, relativeName));
        DeleteQuiet(Path.Combine(MachineDirectory, relativeName));

        bool inMachine = File.Exists(Path.Combine(MachineDirectory, relativeName));
        bool inUser = File.Exists(Path.Combine(UserDirectory, relativeName));
        if (!inMachine && !inUser)
            return true;

        // A copy that remains only in the user folder cannot be hidden, so that case reports
        // false.
        return inMachine
            && PairedFileCommit.TryCommit(UserDirectory, UserDirectory, new[] { (relativeName, Array.Empty<byte>()) });
    }

    /// <summary>Removes the newest copy of a setting, or hides it behind an empty user copy when it cannot be removed.</summary>
    public static bool TryDeleteNewest(string relativeName)
    {
        string newest = NewestExisting(relativeName);
        if (!File.Exists(newest))
            return true;

        DeleteQuiet(newest);

        // If the delete is denied, an empty user copy written now becomes the newest.
        if (!File.Exists(newest))
            return true;

        // An empty user copy written now is newer, so NewestExisting picks it, and readers see an
        // empty value.
        return PairedFileCommit.TryCommit(UserDirectory, UserDirectory, new[] { (relativeName, Array.Empty<byte>()) });
    }

    /// <summary>
    /// Adds the ordinary-user modify grant to the machine folder when the program is running as an
    /// administrator, unless a link lies on the way to that folder.
    /// </summary>
    public static void TryShareMachineFolder()
    {
        try
        {
            if (!IsElevated())
                return;

            Directory.CreateDirectory(MachineDirectory);
            if (!MachineFolderIsPlain(out string offender))
            {
                WarnLinkedFolderOnce(
                    "The access list of " + MachineDirectory + " was not changed. " + offender);
                return;
            }

            var start = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.SystemDirectory, "icacls.exe"),
                Arguments = PrivilegedPathGuard.IcaclsNoFollowArguments(MachineDirectory, "/grant " + UsersModifySid),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };

            using var process = Process.Start(start);
            // Waits at most five seconds; an icacls run that has not finished by then is not
            // awaited further.
            process?.WaitForExit(5000);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Tells a human why the machine folder was not used. Shown at most once per session.
    /// </summary>
    private static void WarnLinkedFolderOnce(string message)
    {
        // Only the first caller in the process gets through; later warnings are dropped, even from
        // other threads.
        if (Interlocked.Exchange(ref _linkedFolderWarned, 1) != 0)
            return;

        try
        {
            Warning(message
                + " A junction or link there could send a write to another folder, so LorleVel did not"
                + " use it. Ask the church's computer helper to delete it; LorleVel creates a plain"
                + " folder again.");
        }
        catch (Exception)
        {
        }
    }

    private static bool IsElevated()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>Maps an absolute path inside either data folder to its folder-relative name, or reports that none applies.</summary>
    private static bool TryRelative(string fullPath, out string relative)
    {
        relative = string.Empty;
        if (string.IsNullOrWhiteSpace(fullPath))
            return false;

        string path = Path.GetFullPath(fullPath);
        if (TrySuffix(path, MachineDirectory, out relative)
            || TrySuffix(path, UserDirectory, out relative))
        {
            return true;
        }

        return false;
    }

    /// <summary>Strips <paramref name="root"/> off <paramref name="fullPath"/>. An exact match is false: nothing names a folder's own path.</summary>
    private static bool TrySuffix(string fullPath, string root, out string relative)
    {
        relative = string.Empty;
        // The trailing separator keeps a sibling such as "PrineZoOld" from matching the
        // "PrineZo" prefix.
        string prefix = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            return false;

        relative = fullPath.Substring(prefix.Length);
        // An exact match leaves an empty relative name and so returns false.
        return relative.Length > 0;
    }

    private static void DeleteQuiet(string path)
    {
        try
        {
            // Deletes inside the machine folder are skipped while a link lies on the way, so the
            // delete cannot reach another folder.
            if (TrySuffix(Path.GetFullPath(path), MachineDirectory, out string relative)
                && !MachineFolderIsPlain(out string offender))
            {
                WarnLinkedFolderOnce(path + " was not deleted. " + offender);
                return;
            }

            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reports one problem to whoever is watching; does nothing until it is set.
    /// </summary>
    public static Action<string> Warning { get; set; } = _ => { };
}
