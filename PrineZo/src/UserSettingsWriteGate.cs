/*
 * Lets only the Staff process persist the shared settings profile. The role comes from the command
 * line, and every other role has each save cancelled. For Staff, a snapshot taken at load acts as
 * the baseline. The save hook compares current values with it, reloads the stored profile, writes
 * back only the changed keys and re-snapshots, so keys another process saved in the meantime
 * survive. AllowsWrite starts true, so NoteArguments must run before CaptureBaseline for a
 * read-only role to skip the snapshot. Each role also gets its own WebView2 folder, and older
 * root-level entries are moved into the Staff one.
 */
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;
using System.Configuration;

namespace PrineZo;

/// <summary>
/// Keeps shared computer settings owned by Staff. A Watchdog, Calendar, PC Display, or kiosk guard may read the
/// saved profile, but it must not persist changes. A Staff save writes back only the settings it changed.
/// </summary>
public static class UserSettingsWriteGate
{
    public const string StaffRole = "Staff";
    public const string WatchdogRole = "Watchdog";
    public const string GuardRole = "Guard";

    /// <summary>
    /// Serialises the baseline capture against the save merge.
    /// </summary>
    private static readonly object Gate = new();
    private static bool _installed;
    /// <summary>
    /// Above zero only while the merge's own Save is running, which marks the nested SettingsSaving
    /// call.
    /// </summary>
    private static int _depth;
    /// <summary>
    /// Null until CaptureBaseline runs. While null, a Staff save is not cancelled and goes through
    /// as an ordinary full write.
    /// </summary>
    private static Dictionary<string, object?>? _baseline;

    public static bool AllowsWrite { get; private set; } = true;

    public static string ProcessRole { get; private set; } = StaffRole;

    /// <summary>
    /// Record the role that the command line gives this process and hook the settings save.
    /// </summary>
    public static void NoteArguments(IReadOnlyList<string> args)
    {
        ProcessRole = RoleName(args);
        AllowsWrite = string.Equals(ProcessRole, StaffRole, StringComparison.Ordinal);
        Install();
    }

    public static string RoleName(IReadOnlyList<string> args)
    {
        var list = args ?? Array.Empty<string>();
        // Checks run in order: Watchdog, then Guard, then a display role. Arguments with both the
        // watchdog and guard flags therefore give Watchdog, and anything unmatched is Staff.
        if (PcDisplayLaunch.IsWatchdog(list))
            return WatchdogRole;
        if (KioskSinglePcGuard.IsGuard(list))
            return GuardRole;
        return PcDisplayLaunch.TryGetRole(list, out var display)
            ? ThisPcDisplaysConfig.RoleName(display)
            : StaffRole;
    }

    public static bool IsReadOnlyProcess(IReadOnlyList<string> args) =>
        !string.Equals(RoleName(args), StaffRole, StringComparison.Ordinal);

    /// <summary>
    /// The WebView2 data folder for one role, so each role keeps its own browser profile on this computer.
    /// </summary>
    public static string WebView2DataFolder(string localApplicationData, string role)
    {
        // For example, ("C:\L", " Calendar ") gives C:\L\PrineZo\WebView2\Calendar. A blank role
        // maps to Staff.
        var local = string.IsNullOrWhiteSpace(localApplicationData) ? "." : localApplicationData;
        var name = string.IsNullOrWhiteSpace(role) ? StaffRole : role.Trim();
        return Path.Combine(local, "PrineZo", "WebView2", name);
    }

    /// <summary>Remember the shared settings as this window loaded them.</summary>
    public static void CaptureBaseline()
    {
        if (!AllowsWrite)
            return;
        lock (Gate)
        {
            // The first capture wins, and later calls keep the earlier snapshot until a save
            // replaces it.
            if (_baseline is not null)
                return;
            _baseline = UserSettingsMerge.Capture(Properties.Settings.Default);
        }
    }

    private static void Install()
    {
        // Guards against subscribing twice, which would run the merge twice for each save.
        if (_installed)
            return;
        _installed = true;
        Properties.Settings.Default.SettingsSaving += OnSaving;
    }

    private static void OnSaving(object? sender, CancelEventArgs e)
    {
        if (!AllowsWrite)
        {
            e.Cancel = true;
            return;
        }
        // Only the outermost save takes the lock. The nested Save runs on the same thread while
        // the outer call already holds it.
        var owns = _depth == 0;
        var lockTaken = false;
        if (owns)
        {
            // If the wait fails, the save is cancelled with a warning rather than retried.
            lockTaken = Monitor.TryEnter(Gate, TimeSpan.FromSeconds(2));
            if (!lockTaken)
            {
                e.Cancel = true;
                SimpleFileLogger.WriteWarning(
                    "User settings were not saved because another save is still running.");
                return;
            }
        }
        try
        {
            // The nested Save reaches here and returns without setting Cancel, so the merged
            // values are the ones actually written.
            if (_depth > 0)
                return;
            var current = UserSettingsMerge.Capture(Properties.Settings.Default);
            var baseline = _baseline;
            if (baseline is null)
                return;
            var changed = UserSettingsMerge.Changed(baseline, current);
            // The outer save is always cancelled, even when nothing changed. Any real write
            // happens only through the nested Save below.
            e.Cancel = true;
            if (changed.Count == 0)
                return;
            _depth++;
            try
            {
                // Reload picks up what is stored, including other processes' writes, before the
                // changed keys are applied. Example: the baseline holds A=1 and B=1, this window
                // sets A=2, and another process has saved B=3. The result is A=2 and B=3.
                Properties.Settings.Default.Reload();
                foreach (var pair in changed)
                    Properties.Settings.Default[pair.Key] = pair.Value;
                Properties.Settings.Default.Save();
                // Later saves compare against what was just written.
                _baseline = UserSettingsMerge.Capture(Properties.Settings.Default);
            }
            finally
            {
                _depth--;
            }
        }
        catch (Exception ex)
        {
            // A failure in the outer pass cancels its save. Keys already moved by a partial merge
            // stay as they are.
            e.Cancel = true;
            SimpleFileLogger.WriteWarning("User settings could not be saved.", ex);
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(Gate);
        }
    }

    /// <summary>
    /// Move an older shared WebView2 folder to <c>PrineZo\WebView2\Staff</c>. A failed move only logs a warning.
    /// </summary>
    public static void MigrateLegacyWebView2Profile(string localApplicationData)
    {
        try
        {
            MoveLegacyWebView2Entries(WebView2Root(localApplicationData));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning(
                "The previous WebView2 folder could not be moved for Staff.",
                ex);
        }
    }

    internal static string WebView2Root(string localApplicationData)
    {
        var local = string.IsNullOrWhiteSpace(localApplicationData) ? "." : localApplicationData;
        return Path.Combine(local, "PrineZo", "WebView2");
    }

    internal static void MoveLegacyWebView2Entries(string root)
    {
        if (string.IsNullOrWhiteSpace(root) || !Directory.Exists(root))
            return;
        var staff = Path.Combine(root, StaffRole);
        // An existing Staff folder means there is nothing left to move, so the migration runs at
        // most once.
        if (Directory.Exists(staff))
            return;
        var entries = Directory.GetFileSystemEntries(root);
        var move = new List<string>();
        foreach (var entry in entries)
        {
            // Role folders match case-insensitively and stay in place. Every other file or folder
            // moves under Staff.
            if (!IsRoleFolderName(Path.GetFileName(entry)))
                move.Add(entry);
        }
        if (move.Count == 0)
            return;
        Directory.CreateDirectory(staff);
        // An exception stops the loop, leaving earlier entries already moved. The caller only logs
        // it.
        foreach (var entry in move)
        {
            var destination = Path.Combine(staff, Path.GetFileName(entry));
            if (Directory.Exists(entry))
                Directory.Move(entry, destination);
            else
                File.Move(entry, destination);
        }
    }

    private static bool IsRoleFolderName(string name) =>
        string.Equals(name, StaffRole, StringComparison.OrdinalIgnoreCase)
        || string.Equals(name, "Kiosk", StringComparison.OrdinalIgnoreCase)
        || string.Equals(name, "Calendar", StringComparison.OrdinalIgnoreCase)
        || string.Equals(name, WatchdogRole, StringComparison.OrdinalIgnoreCase)
        || string.Equals(name, GuardRole, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Pure comparison used by the read-only user settings save gate.
/// </summary>
public static class UserSettingsMerge
{
    /// <summary>True when two settings values have the same saved meaning.</summary>
    public static bool Same(object? left, object? right)
    {
        // Null equals only null.
        if (left is null || right is null)
            return left is null && right is null;
        // Values of different types compare by their invariant strings, so the int 5 and the
        // string "5" count as the same.
        if (left.GetType() == right.GetType())
            return Equals(left, right);
        var a = Convert.ToString(left, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        var b = Convert.ToString(right, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        return string.Equals(a, b, StringComparison.Ordinal);
    }

    /// <summary>Current settings by property name. A null settings object is empty.</summary>
    internal static Dictionary<string, object?> Capture(Properties.Settings? settings)
    {
        var values = new Dictionary<string, object?>(StringComparer.Ordinal);
        if (settings is null)
            return values;
        // Reads every declared property through the indexer, so the values reflect unsaved edits
        // as well.
        foreach (SettingsProperty property in settings.Properties)
            values[property.Name] = settings[property.Name];
        return values;
    }

    /// <summary>Settings which differ, or which did not exist in the remembered profile.</summary>
    public static Dictionary<string, object?> Changed(
        IReadOnlyDictionary<string, object?>? baseline,
        IReadOnlyDictionary<string, object?>? current)
    {
        var changed = new Dictionary<string, object?>(StringComparer.Ordinal);
        if (current is null)
            return changed;
        foreach (var pair in current)
        {
            object? previous = null;
            // A key missing from the baseline, or a null baseline, counts as changed. Keys present
            // only in the baseline are never reported.
            if (!(baseline is not null && baseline.TryGetValue(pair.Key, out previous))
                || !Same(previous, pair.Value))
            {
                changed[pair.Key] = pair.Value;
            }
        }
        return changed;
    }
}
