using System;

namespace PrineZo;

/// <summary>
/// The role wording a UI freeze wears in its report.
///
/// The wall calendar and the presentation display are PCs left running unattended,
/// so they restart on their own when their window stops responding, without asking
/// anybody.
///
/// Every other role keeps asking: a staff member may be mid-save, and the freeze report
/// already put the choice in front of the person at the PC.
///
/// No Windows types, so the wording and the swallowing of a read that throws run
/// under plain dotnet test.
/// </summary>
public static class UiFreezeRole
{
    public const string Staff = "Staff";
    public const string Kiosk = "Kiosk";
    public const string WallCalendar = "Wall calendar";
    public const string Presentation = "Presentation";

    /// <summary>The current role, from the startup switches the process was given.</summary>
    public static string Current()
    {
        // The order matters: with several switches, calendar wins over kiosk, and kiosk over
        // presentation.
        if (PcDisplayHost.IsCalendarRole)
        {
            return WallCalendar;
        }

        if (PcDisplayHost.IsKioskRole)
        {
            return Kiosk;
        }

        if (PcDisplayHost.IsPresentationRole)
        {
            return Presentation;
        }

        try
        {
            // The saved kiosk mode counts only when no public role switch was given.
            if (!PcDisplayHost.IsPublicRole && KioskSinglePcGuard.SavedKioskMode())
            {
                return Kiosk;
            }
        }
        catch (Exception)
        {
            // A setting that cannot be read falls back to staff, which asks before restarting.
        }

        return Staff;
    }

    /// <summary>True for the roles that ask before they restart on a frozen UI.</summary>
    public static bool AsksToRestart(string role)
    {
        return !RestartsOnItsOwn(role);
    }

    /// <summary>True for the roles that restart on a frozen UI without asking.</summary>
    public static bool RestartsOnItsOwn(string role)
    {
        // After trimming, the comparison is exact and case-sensitive. A null role, or any other
        // wording, asks before restarting.
        var r = role?.Trim() ?? string.Empty;
        return string.Equals(r, WallCalendar, StringComparison.Ordinal)
               || string.Equals(r, Presentation, StringComparison.Ordinal);
    }
}
