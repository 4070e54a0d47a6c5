namespace PrineZo.Security;

/// <summary>
/// Whether a single-PC kiosk starts itself again after it has been closed, and how long it waits.
/// </summary>
public static class KioskRestartPolicy
{
    /// <summary>The wait before the restart, the same as the display watchdog's normal delay.</summary>
    public static TimeSpan Delay => DisplayWatchdogPolicy.NormalDelay;

    /// <summary>
    /// Should the PC restart the app? Only in single-PC kiosk mode, not on a display PC,
    /// and not after an administrator's Exit.
    /// </summary>
    public static bool ShouldRestart(bool singlePcKioskMode, bool displayRole, bool administratorExit) =>
        singlePcKioskMode && !displayRole && !administratorExit;
}
