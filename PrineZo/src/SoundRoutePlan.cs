namespace PrineZo;

/// <summary>Pure rules for choosing where sounds are heard.</summary>
public static class SoundRoutePlan
{
    /// <summary>App.config key a screen's playback device is stored under.</summary>
    public static string SettingName(SoundScreen screen)
    {
        // Any screen value other than Kiosk or Calendar, including values added later, reads the
        // staff setting.
        return screen switch
        {
            SoundScreen.Kiosk => "SoundDeviceKiosk",
            SoundScreen.Calendar => "SoundDeviceCalendar",
            _ => "SoundDeviceStaff",
        };
    }

    /// <summary>
    /// Which screen is the one that was just used. Kiosk mode can run in any
    /// process, so an open calendar window decides ahead of being in kiosk mode;
    /// otherwise the app's own KioskMode setting decides, so the tablet and the
    /// staff computer share one install without either needing a command line.
    /// </summary>
    public static SoundScreen ScreenFor(bool kioskRole, bool calendarRole,
                                        bool kioskMode, bool calendarWindow)
    {
        // A kiosk or calendar role set for the process wins over everything else; only a process
        // with neither role looks at the window and the KioskMode setting.
        if (kioskRole)
        {
            return SoundScreen.Kiosk;
        }

        if (calendarRole)
        {
            return SoundScreen.Calendar;
        }

        if (calendarWindow)
        {
            return SoundScreen.Calendar;
        }

        return kioskMode ? SoundScreen.Kiosk : SoundScreen.Staff;
    }

    /// <summary>
    /// What a saved setting means right now. A device ID names one machine's
    /// audio card, which may be unplugged or not installed here, so a choice that
    /// no longer exists falls back to the Windows default instead of going quiet.
    /// </summary>
    public static SoundRoute Resolve(string? savedId, IEnumerable<string> activeIds)
    {
        // Null and whitespace count as no choice, so "  " means the Windows default and is never
        // reported as missing.
        var wanted = (savedId ?? string.Empty).Trim();
        if (wanted.Length == 0)
        {
            return new SoundRoute(string.Empty, false);
        }

        foreach (var id in activeIds)
        {
            // Windows endpoint IDs are compared without case, and the ID as Windows lists it is
            // returned, not the saved spelling.
            if (string.Equals(id, wanted, StringComparison.OrdinalIgnoreCase))
            {
                return new SoundRoute(id, false);
            }
        }

        // Missing carries an empty ID, so callers that ignore the flag still land on the default
        // device.
        return new SoundRoute(string.Empty, true);
    }

    /// <summary>
    /// Which menu entry matches. The first entry is the Windows default, so -1
    /// ("not listed") is real information, not a fallback; forcing it to 0 would
    /// select "Windows default" for a device that still saved its ID.
    /// </summary>
    public static int SelectedIndex(string? savedId, IReadOnlyList<string> deviceIds)
    {
        var wanted = (savedId ?? string.Empty).Trim();
        if (wanted.Length == 0)
        {
            return 0;
        }

        for (var index = 0; index < deviceIds.Count; index++)
        {
            if (string.Equals(deviceIds[index], wanted, StringComparison.OrdinalIgnoreCase))
            {
                // Entry 0 of the menu is the Windows default, so device n in the list is menu
                // entry n + 1.
                return index + 1;
            }
        }

        return -1;
    }
}
