namespace PrineZo.Security;

/// <summary>
/// How long a signed-in person may leave a PC untouched before being signed out,
/// on a kiosk PC and on a staff office PC.
/// </summary>
public static class IdleSignOutPolicy
{
    /// <summary>The shortest limit that can be set, on any kind of PC.</summary>
    public const int KioskMinSeconds = 30;

    /// <summary>The longest limit that can be set on a kiosk, on any role.</summary>
    public const int KioskMaxSeconds = 1800;

    /// <summary>
    /// Office limits are in minutes while kiosk limits are in seconds; 0 is also accepted for
    /// office and means off, see OfficeMinutesError.
    /// </summary>
    public const int OfficeMinMinutes = 5, OfficeMaxMinutes = 480;

    /// <summary>The kiosk time of each role when nothing else has been stored.</summary>
    public const string DefaultRoleTimeouts = "Member=60;Visitor=60;Staff=180;Pastor=180;Admin=300";

    /// The role names that count as staff for the office setting. An Admin whose role
    /// has been renamed is already caught by isAdmin.
    public static readonly string[] StaffRoleNames =
    {
        "Admin", "Staff", "Pastor",
        "Deacon", "Trustee", "Secretary", "Office",
    };

    /// <summary>Does this role count as staff, for the office setting?</summary>
    public static bool IsStaffRole(string roleName, bool isAdmin)
    {
        // An admin counts as staff whatever the role name says, so this check comes before the
        // empty-name test.
        if (isAdmin) return true;
        if (string.IsNullOrWhiteSpace(roleName)) return false;
        foreach (string name in StaffRoleNames)
            if (roleName.Equals(name, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    /// <summary>
    /// The role times from what is stored: "Member=60;Visitor=60;Staff=180".
    /// Entries that cannot be read or lie outside the kiosk range are skipped.
    /// </summary>
    public static Dictionary<string, int> ParseRoles(string stored)
    {
        // Role names match without regard to case, and a later entry for the same name replaces an
        // earlier one.
        var result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        foreach (string part in (stored ?? string.Empty).Split(
                     ';', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = part.IndexOf('=');
            // A part with no '=' or with '=' first has no name and is skipped rather than refused.
            if (equals <= 0) continue;
            string name = part[..equals].Trim();
            if (name.Length == 0) continue;
            if (!int.TryParse(part[(equals + 1)..].Trim(), out int seconds)) continue;
            // Out-of-range times are dropped, so that role falls back to the Member time in
            // SecondsFor.
            if (seconds < KioskMinSeconds || seconds > KioskMaxSeconds) continue;
            result[name] = seconds;
        }
        return result;
    }

    /// <summary>
    /// The times a person gets, one for each of their roles. A role without a time of
    /// its own gets the Member time, and a person without any role gets the Member time too.
    /// <paramref name="isAdmin"/> is added as Admin when missing, because
    /// an Admin whose role has been renamed is still an Admin.
    /// </summary>
    public static IReadOnlyList<int> SecondsFor(IReadOnlyDictionary<string, int> map,
        IEnumerable<string> roleNames, bool isAdmin)
    {
        var result = new List<int>();
        var held = new List<string>();
        // Blank role names are ignored, so a person holding only blank names is treated as having
        // no role.
        if (roleNames != null) held.AddRange(roleNames.Where(name => !string.IsNullOrWhiteSpace(name)));
        if (isAdmin && !held.Any(name => name.Equals("Admin", StringComparison.OrdinalIgnoreCase)))
            held.Add("Admin");
        foreach (string name in held)
        {
            // A role missing from the map takes the Member time; if Member is missing too, that
            // role adds nothing.
            if (map.TryGetValue(name.Trim(), out int seconds)) result.Add(seconds);
            else if (map.TryGetValue("Member", out int member)) result.Add(member);
        }
        // The list can still be empty when the map has no Member entry, and Decide then applies no
        // kiosk sign-out.
        if (result.Count == 0 && map.TryGetValue("Member", out int memberOnly)) result.Add(memberOnly);
        return result;
    }

    /// <summary>
    /// The longest of a person's role times wins, e.g. Member 60 and Staff 180 give 180. Null or
    /// empty gives 0.
    /// </summary>
    public static int Longest(IReadOnlyList<int> seconds)
    {
        int longest = 0;
        if (seconds == null) return 0;
        foreach (int s in seconds) if (s > longest) longest = s;
        return longest;
    }

    /// <summary>
    /// Null when the field is good enough to save, otherwise the message to show.
    /// An empty field is refused.
    /// </summary>
    public static string? RoleTimeoutError(string stored)
    {
        if (string.IsNullOrWhiteSpace(stored))
            return $"Type a time for each role, from {KioskMinSeconds} to {KioskMaxSeconds} seconds.";
        // This check is stricter than ParseRoles: one bad entry refuses the whole field instead of
        // being skipped.
        foreach (string part in stored.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = part.IndexOf('=');
            if (equals <= 0 || !int.TryParse(part[(equals + 1)..].Trim(), out int seconds)
                            || seconds < KioskMinSeconds || seconds > KioskMaxSeconds)
                return $"Each kiosk time must be from {KioskMinSeconds} to {KioskMaxSeconds} seconds.";
        }
        return null;
    }

    /// <summary>Null when good, otherwise the message to show. 0 means off.</summary>
    public static string? OfficeMinutesError(int minutes)
    {
        // Example: 0, 5 and 480 pass; 4 and 481 are refused.
        if (minutes == 0 || (minutes >= OfficeMinMinutes && minutes <= OfficeMaxMinutes))
            return null;
        return $"Office sign-out is Off, or from {OfficeMinMinutes} to {OfficeMaxMinutes} minutes.";
    }

    /// <summary>
    /// Kiosk wins over office when both flags are set; the default result means no idle sign-out at
    /// all.
    /// </summary>
    public static IdleDecision Decide(bool kioskPc, bool staffOfficePc, bool signedIn,
        bool isStaff, IReadOnlyList<int> roleTimeoutSeconds, int officeMinutes,
        int kioskWarningSeconds, int officeWarningSeconds)
    {
        // Nobody signed in means nothing to sign out.
        if (!signedIn) return default;
        if (kioskPc)
        {
            int kiosk = Longest(roleTimeoutSeconds);
            // No usable role time means the kiosk never signs out on idle.
            if (kiosk <= 0) return default;
            return new IdleDecision
            {
                Kind = IdleKind.Kiosk,
                TimeoutSeconds = kiosk,
                WarningSeconds = FitWarning(kioskWarningSeconds, kiosk),
            };
        }
        if (staffOfficePc && isStaff && officeMinutes > 0)
        {
            // Example: 15 minutes gives a 900-second limit.
            int office = officeMinutes * 60;
            return new IdleDecision
            {
                Kind = IdleKind.Office,
                TimeoutSeconds = office,
                WarningSeconds = FitWarning(officeWarningSeconds, office),
            };
        }
        return default;
    }

    /// The warning must end before the time out with time left to notice, and a warning the length of the whole limit is never reached.
    private static int FitWarning(int warning, int timeout)
    {
        // Example: a 60-second limit with a 90-second warning becomes max(5, 6) = 6 seconds; with
        // a 4-second limit the warning becomes 3.
        if (warning < 5) warning = 5;
        if (warning >= timeout) warning = Math.Max(5, timeout / 10);
        if (warning >= timeout) warning = Math.Max(1, timeout - 1);
        return warning;
    }
}
