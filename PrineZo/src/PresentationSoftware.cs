/*
 * Stores, normalises and migrates the user's presentation program choice in the application
 * settings. Readers go through Canonical, and Current calls EnsureSaved first. So the first read
 * with no valid stored choice may pick one and save it. Remember writes a new choice, starts
 * ObsSceneWatchService and raises Changed. Both writing paths stop unless UserSettingsWriteGate
 * allows writes.
 */
using System.Configuration;

namespace PrineZo;

public static class PresentationSoftware
{
    public const string None = "None";
    public const string OpenLp = "OpenLP";
    public const string ProPresenter = "ProPresenter";
    public const string FreeShow = "FreeShow";
    public const string EasyWorship = "EasyWorship";
    public const string LorleVel = "LorleVel";

    public static readonly string[] Choices =
        { "LorleVel", "FreeShow", "ProPresenter", "EasyWorship", "OpenLP", "None" };

    public static event EventHandler? Changed;

    /// <summary>
    /// Current is already canonical, so ordinal equality with the constants is exact.
    /// </summary>
    public static bool IsOpenLp => string.Equals(Current, OpenLp, StringComparison.Ordinal);
    public static bool UsesOpenLp => IsOpenLp;
    public static bool IsProPresenter => string.Equals(Current, ProPresenter, StringComparison.Ordinal);
    public static bool UsesProPresenter => IsProPresenter;
    /// <summary>
    /// True for every program other than ProPresenter and OpenLP, including FreeShow, EasyWorship
    /// and LorleVel.
    /// </summary>
    public static bool FeaturesOff => !UsesProPresenter && !UsesOpenLp;
    public static bool IsFreeShow => string.Equals(Current, FreeShow, StringComparison.Ordinal);
    public static bool IsEasyWorship => string.Equals(Current, EasyWorship, StringComparison.Ordinal);
    public static bool IsLorleVel =>
        string.Equals(Current, PresentationSoftware.LorleVel, StringComparison.Ordinal);

    public static bool ShowsSetup(string? choice)
    {
        string software = Canonical(choice);
        return software == ProPresenter || software == FreeShow;
    }

    public static string Current
    {
        get
        {
            // Reading Current can save settings, through EnsureSaved, when nothing valid is stored
            // yet.
            EnsureSaved();
            return Canonical(PrineZo.Properties.Settings.Default.PresentationSoftware);
        }
    }

    public static void EnsureSaved()
    {
        string stored = PrineZo.Properties.Settings.Default.PresentationSoftware ?? string.Empty;
        // A valid stored choice, including None, is kept as is.
        if (Canonical(stored).Length > 0) return;
        if (!UserSettingsWriteGate.AllowsWrite) return;
        string openLpPath = PrineZo.Properties.Settings.Default.OpenLpPath ?? string.Empty;
        // OpenLP counts as used only when no path is stored, another version folder holds a
        // user.config, and an install is found. A stored path already makes Migrate return OpenLp.
        // Example: an empty choice with no path, an older config and OpenLP installed gives
        // OpenLp; without the older config it gives FreeShow.
        bool usedOpenLp = string.IsNullOrWhiteSpace(openLpPath)
            && OlderUserConfigExists(CurrentUserConfigPath())
            && InstalledDesktopPrograms.FindOpenLp() != null;
        PrineZo.Properties.Settings.Default.PresentationSoftware = Migrate(stored, openLpPath, usedOpenLp);
        PrineZo.Properties.Settings.Default.Save();
    }

    public static void Save(string? choice)
    {
        Remember(choice);
    }

    public static void Remember(string? choice)
    {
        // With writes blocked, nothing is saved, the watcher isn't started and Changed isn't
        // raised.
        if (!UserSettingsWriteGate.AllowsWrite) return;
        string software = Canonical(choice);
        // An unrecognised choice is stored as None instead of empty.
        PrineZo.Properties.Settings.Default.PresentationSoftware = software.Length == 0 ? None : software;
        PrineZo.Properties.Settings.Default.Save();
        // A failure to start the watch service is swallowed, so the change is still announced.
        try
        {
            ObsSceneWatchService.Instance.Start();
        }
        catch (Exception)
        {
        }
        // Changed fires after the save, so handlers that read Current see the new choice. The
        // sender is null.
        Changed?.Invoke(null, EventArgs.Empty);
    }

    public static bool HasPreviousUserConfig()
    {
        try
        {
            // GetPreviousVersion returns the setting's value from an earlier installed version, or
            // null when there is none. Any exception counts as no previous config.
            return PrineZo.Properties.Settings.Default.GetPreviousVersion("OpenLpPath") != null;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Applies the same rule as Migrate: a valid stored choice wins, a previous install or an
    /// OpenLP path gives OpenLp, and otherwise FreeShow.
    /// </summary>
    public static string Choose(string? stored, bool hadPreviousInstall, string? openLpPath)
    {
        string software = Canonical(stored);
        if (software.Length > 0) return software;
        if (hadPreviousInstall || !string.IsNullOrWhiteSpace(openLpPath)) return OpenLp;
        return FreeShow;
    }

    public static string Migrate(string? stored, string? openLpPath, bool openLpUsedOnExistingInstall)
    {
        string software = Canonical(stored);
        if (software.Length > 0) return software;
        if (!string.IsNullOrWhiteSpace(openLpPath) || openLpUsedOnExistingInstall) return OpenLp;
        return FreeShow;
    }

    /// <summary>
    /// Matching ignores case and surrounding spaces, and also accepts the spaced forms "Easy
    /// Worship" and "LorleVel Presenter". Anything else returns an empty string, which callers
    /// treat as "not chosen".
    /// </summary>
    public static string Canonical(string? stored)
    {
        string value = (stored ?? string.Empty).Trim();
        if (string.Equals(value, OpenLp, StringComparison.OrdinalIgnoreCase)) return OpenLp;
        if (string.Equals(value, ProPresenter, StringComparison.OrdinalIgnoreCase)) return ProPresenter;
        if (string.Equals(value, FreeShow, StringComparison.OrdinalIgnoreCase)) return FreeShow;
        if (string.Equals(value, None, StringComparison.OrdinalIgnoreCase)) return None;
        if (string.Equals(value, EasyWorship, StringComparison.OrdinalIgnoreCase)
            || string.Equals(value, "Easy Worship", StringComparison.OrdinalIgnoreCase))
            return EasyWorship;
        if (string.Equals(value, PresentationSoftware.LorleVel, StringComparison.OrdinalIgnoreCase)
            || string.Equals(value, "LorleVel Presenter", StringComparison.OrdinalIgnoreCase))
            return PresentationSoftware.LorleVel;
        return string.Empty;
    }

    public static bool OlderUserConfigExists(string? currentUserConfigPath)
    {
        if (string.IsNullOrWhiteSpace(currentUserConfigPath)) return false;
        try
        {
            // For a config file path, current is its folder and versions is that folder's parent.
            // Any other folder there with its own user.config counts as older. Any exception
            // returns false.
            DirectoryInfo? current = Directory.GetParent(currentUserConfigPath);
            DirectoryInfo? versions = current?.Parent;
            if (versions == null || !versions.Exists || current == null) return false;
            foreach (DirectoryInfo folder in versions.EnumerateDirectories())
            {
                if (!string.Equals(folder.FullName, current.FullName, StringComparison.OrdinalIgnoreCase)
                    && File.Exists(Path.Combine(folder.FullName, "user.config")))
                    return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
        return false;
    }

    private static string? CurrentUserConfigPath()
    {
        try
        {
            // PerUserRoamingAndLocal gives the path of the local per-user config file, which may
            // not exist yet.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            return config.FilePath;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
