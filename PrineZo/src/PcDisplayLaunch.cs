/*
 * Reads the command line to tell a watchdog run or a child run for one display role apart from a
 * normal start. Flags and role values are compared case-insensitively.
 */
using System.Collections.Generic;

namespace PrineZo;

public static class PcDisplayLaunch
{
    public const string RoleFlag = "--display-role";
    public const string WatchdogFlag = "--display-watchdog";

    public static bool IsWatchdog(IReadOnlyList<string> args)
    {
        for (var i = 0; i < args.Count; i++)
            if (string.Equals(args[i], WatchdogFlag, System.StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    /// <summary>False for a command line that does not ask a child for a role.</summary>
    public static bool TryGetRole(IReadOnlyList<string> args, out PcDisplayRole role)
    {
        role = PcDisplayRole.Staff;
        // The loop stops one short of the end so that args[i + 1] exists. A --display-role with an
        // unrecognised value is skipped and scanning continues. For example, "--display-role
        // calendar" gives Calendar.
        for (var i = 0; i < args.Count - 1; i++)
        {
            if (!string.Equals(args[i], RoleFlag, System.StringComparison.OrdinalIgnoreCase)) continue;
            if (string.Equals(args[i + 1], "Kiosk", System.StringComparison.OrdinalIgnoreCase))
            {
                role = PcDisplayRole.Kiosk;
                return true;
            }
            if (string.Equals(args[i + 1], "Calendar", System.StringComparison.OrdinalIgnoreCase))
            {
                role = PcDisplayRole.Calendar;
                return true;
            }
            if (string.Equals(args[i + 1], "Presentation", System.StringComparison.OrdinalIgnoreCase))
            {
                role = PcDisplayRole.Presentation;
                return true;
            }
        }
        // The second form, --role=Presentation or --role Presentation, yields only Presentation.
        // "--role Kiosk" returns false and leaves role as Staff.
        for (var i = 0; i < args.Count; i++)
        {
            var text = args[i];
            var value = string.Empty;
            if (text.StartsWith("--role=", System.StringComparison.OrdinalIgnoreCase))
                value = text.Substring("--role=".Length);
            else if (string.Equals(text, "--role", System.StringComparison.OrdinalIgnoreCase) && i + 1 < args.Count)
                value = args[i + 1];
            if (string.Equals(value, "Presentation", System.StringComparison.OrdinalIgnoreCase))
            {
                role = PcDisplayRole.Presentation;
                return true;
            }
        }
        return false;
    }
}
