/*
 * Turns the saved per-PC monitor setup and the displays the system reports into a plain plan of
 * what to launch, what to stop and what to tell the user. Build pairs each saved monitor with a
 * live display through EdidMatcher.Match. Connected Staff screens go into the Staff list,
 * connected Kiosk or Calendar screens go into both the blocked list and the launch list, and each
 * unmatched monitor becomes a notice. It then works out pointer confinement, the stop list and the
 * primary display's bounds. StatusLine turns placements into one sentence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo;

/// <summary>One role's window.</summary>
public sealed class RolePlacement
{
    public PcDisplayRole Role { get; init; }
    public string FriendlyName { get; init; } = "";
    public Rectangle Bounds { get; init; }
    /// <summary>
    /// A snapshot of DisplayScheduleClock.IsBlank for this role at the localNow passed to Build.
    /// </summary>
    public bool BlankNow { get; init; }
}

/// <summary>
/// One translatable message. EnglishPattern is the fallback; Arg0 and Arg1 are the substitutions.
/// </summary>
public sealed class DisplayNotice
{
    public string EnglishPattern { get; init; } = "";
    public string Arg0 { get; init; } = "";
    public string Arg1 { get; init; } = "";
    /// <summary>
    /// English fills the pattern using the invariant culture. Format applies the same two arguments
    /// to a translated pattern under the current culture, so a translation must use the same {0}
    /// and {1} slots.
    /// </summary>
    public string English => string.Format(System.Globalization.CultureInfo.InvariantCulture, EnglishPattern, Arg0, Arg1);
    public string Format(string translatedPattern) => string.Format(System.Globalization.CultureInfo.CurrentCulture, translatedPattern, Arg0, Arg1);
}

/// <summary>Everything one decision pass decides, as plain data.</summary>
public sealed class RoleLaunchPlan
{
    public IReadOnlyList<RolePlacement> Launch { get; init; } = Array.Empty<RolePlacement>();
    public IReadOnlyList<PcDisplayRole> Stop { get; init; } = Array.Empty<PcDisplayRole>();
    public IReadOnlyList<DisplayNotice> Notices { get; init; } = Array.Empty<DisplayNotice>();
    /// <summary>The monitors the Staff desktop stands on.</summary>
    public IReadOnlyList<Rectangle> StaffMonitors { get; init; } = Array.Empty<Rectangle>();
    /// <summary>The monitors the Staff window must not be left sitting on.</summary>
    public IReadOnlyList<Rectangle> BlockedMonitors { get; init; } = Array.Empty<Rectangle>();
    public bool ConfinePointer { get; init; }
    public bool StaffUsesPrimary { get; init; }
    public Rectangle PrimaryBounds { get; init; }
}

public static class DisplayRolePlanner
{
    /// <summary>
    /// Takes what Load returned, what the O/S reports, and what is running, and returns what to launch, what to stop, and which notices to show.
    /// </summary>
    public static RoleLaunchPlan Build(ThisPcDisplaysConfig config, IReadOnlyList<LiveDisplay> live,
                                       IReadOnlyCollection<PcDisplayRole> running, DateTimeOffset localNow)
    {
        var assignments = EdidMatcher.Match(config.Monitors, live);
        var staffMonitors = new List<Rectangle>();
        var blockedMonitors = new List<Rectangle>();
        var launch = new List<RolePlacement>();
        var notices = new List<DisplayNotice>();
        var staffAssigned = 0;
        var staffFound = 0;
        foreach (var item in assignments)
        {
            // An unrecognised role is left out of both counts and both lists.
            if (!ThisPcDisplaysConfig.IsRole(item.Saved.Role, PcDisplayRole.Staff) &&
                !ThisPcDisplaysConfig.IsRole(item.Saved.Role, PcDisplayRole.Kiosk) &&
                !ThisPcDisplaysConfig.IsRole(item.Saved.Role, PcDisplayRole.Calendar))
                continue;
            // Kiosk is tested first and Calendar second, so any role that passed the filter above
            // and is neither becomes Staff.
            var role = ThisPcDisplaysConfig.IsRole(item.Saved.Role, PcDisplayRole.Kiosk)
                ? PcDisplayRole.Kiosk
                : ThisPcDisplaysConfig.IsRole(item.Saved.Role, PcDisplayRole.Calendar)
                    ? PcDisplayRole.Calendar
                    : PcDisplayRole.Staff;
            if (role == PcDisplayRole.Staff)
                staffAssigned++;
            if (item.Live == null)
            {
                // A missing Staff monitor gets its own notice. Its pattern text must stay
                // identical to the one the fallback below removes, because that removal matches by
                // string equality.
                if (role == PcDisplayRole.Staff)
                    notices.Add(new DisplayNotice {
                        EnglishPattern = "A Staff monitor ({0}) is not connected. LorleVel™ is using the Staff monitors that are still connected.",
                        Arg0 = item.Saved.FriendlyName });
                else
                    notices.Add(new DisplayNotice {
                        EnglishPattern = "{0} monitor ({1}) not found.",
                        Arg0 = ThisPcDisplaysConfig.PublicName(role), Arg1 = item.Saved.FriendlyName });
                // A disconnected Kiosk or Calendar is never added to the launch list, so if it is
                // running it lands in the stop list.
                continue;
            }
            if (role == PcDisplayRole.Staff)
            {
                staffFound++;
                staffMonitors.Add(item.Live.Bounds);
            }
            else
            {
                // Every connected Kiosk or Calendar screen is blocked for the Staff window, even
                // while its role is scheduled blank.
                blockedMonitors.Add(item.Live.Bounds);
                launch.Add(new RolePlacement
                {
                    Role = role,
                    Bounds = item.Live.Bounds,
                    FriendlyName = string.IsNullOrWhiteSpace(item.Saved.FriendlyName)
                        ? item.Live.FriendlyName
                        : item.Saved.FriendlyName,
                    BlankNow = DisplayScheduleClock.IsBlank(config.DisplaySchedule, role, localNow)
                });
            }
        }
        // If there is at least one Staff assignment (staffAssigned > 0) but no Staff monitor is connected (staffFound == 0), fall back to the primary.
        if (staffAssigned > 0 && staffFound == 0)
        {
            // Example: two Staff monitors are saved and both are unplugged, so staffAssigned is 2
            // and staffFound is 0. Their two per-monitor notices are removed and replaced by one
            // notice about the primary display, and StaffUsesPrimary comes out true.
            notices.RemoveAll(notice => notice.EnglishPattern ==
                "A Staff monitor ({0}) is not connected. LorleVel™ is using the Staff monitors that are still connected.");
            notices.Add(new DisplayNotice {
                EnglishPattern = "No Staff monitor is connected. LorleVel™ opened on the Windows primary display. The mouse is not kept on a Staff monitor." });
        }
        // The pointer is confined only when the setting is on, at least one extra role is launched
        // and at least one Staff monitor is connected. In the primary-display fallback the pointer
        // stays free.
        var confine = config.KeepMouseOnStaffMonitor && launch.Count > 0
                      && staffMonitors.Count > 0 && staffFound > 0;
        // A role that is up and no longer assigned here gets closed.
        var stop = new List<PcDisplayRole>();
        foreach (var role in running)
        {
            // Staff is never stopped. Any other running role, Presentation included, is stopped
            // unless this pass launches it.
            if (role != PcDisplayRole.Staff && !launch.Exists(item => item.Role == role))
                stop.Add(role);
        }
        // The primary is the first live display flagged Primary, or else the first live display.
        // With no live displays, PrimaryBounds is Rectangle.Empty.
        LiveDisplay? primary = null;
        foreach (var display in live)
        {
            if (display.Primary)
            {
                primary = display;
                break;
            }
        }
        primary ??= live.Count > 0 ? live[0] : null;
        return new RoleLaunchPlan
        {
            Launch = launch,
            Stop = stop,
            Notices = notices,
            StaffMonitors = staffMonitors,
            BlockedMonitors = blockedMonitors,
            ConfinePointer = confine,
            StaffUsesPrimary = staffFound == 0 && staffAssigned > 0,
            PrimaryBounds = primary?.Bounds ?? Rectangle.Empty
        };
    }

    /// <summary>"Kiosk running on ..., Calendar running on ...".</summary>
    public static string StatusLine(IReadOnlyList<RolePlacement> running)
    {
        // Only Kiosk and Calendar entries are rendered, joined by a comma. For example, Kiosk on
        // Left and Calendar on Right gives "Kiosk running on Left, Calendar running on Right". A
        // Staff-only or empty list gives the fixed sentence.
        var parts = new List<string>();
        foreach (var item in running)
        {
            if (item.Role == PcDisplayRole.Kiosk)
                parts.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Kiosk running on {0}", item.FriendlyName));
            else if (item.Role == PcDisplayRole.Calendar)
                parts.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Calendar running on {0}", item.FriendlyName));
        }
        return parts.Count == 0 ? "No extra display is running." : string.Join(", ", parts);
    }
}
