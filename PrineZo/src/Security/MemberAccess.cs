using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo.Security;

/// <summary>Rules for people who use the Member App.</summary>
public static class MemberAccess
{
    public const string MemberRoleName = "Member";

    /// <summary>Named role used by the Member App.</summary>
    public static bool IsMemberRole(string roleName) =>
        string.Equals((roleName ?? string.Empty).Trim(), MemberRoleName, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A Member role held by an admin account does not count; admins keep the full map.
    /// </summary>
    public static bool IsMemberSession(CurrentUser user) =>
        user != null && !user.IsAdmin && IsMemberRole(user.RoleName);

    /// <summary>
    /// Level each screen may have for a Member. Starts from the website defaults when nothing is
    /// stored and caps every screen at the Member ceiling; screens without a ceiling are left out.
    /// </summary>
    public static Dictionary<string, ScreenAccessLevel> Levels(IReadOnlyDictionary<string, ScreenAccessLevel> stored)
    {
        // A null map means nothing was saved, so the website defaults apply; an empty map yields
        // an empty result.
        var source = stored ?? WebsiteDefaults;
        var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in source)
        {
            // Only screens with a Member ceiling are kept, so a stored Send on a screen like
            // Offering is dropped entirely rather than capped.
            if (!Ceiling.TryGetValue(pair.Key, out var cap))
            {
                continue;
            }
            // Keeps the stored level when it is at or under the cap, otherwise the cap: a stored
            // Send on People becomes View.
            result[pair.Key] = ScreenAccessMap.Allows(cap, pair.Value) ? pair.Value : cap;
        }
        return result;
    }

    private static readonly IReadOnlyDictionary<string, ScreenAccessLevel> Ceiling =
        new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase)
        {
            ["People"] = ScreenAccessLevel.View,
            ["Calendar"] = ScreenAccessLevel.View,
            ["Announcements"] = ScreenAccessLevel.View,
            ["SermonNotes"] = ScreenAccessLevel.View,
            ["PrayerRequests"] = ScreenAccessLevel.View
        };

    private static readonly IReadOnlyDictionary<string, ScreenAccessLevel> WebsiteDefaults =
        new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase)
        {
            ["People"] = ScreenAccessLevel.View,
            ["Calendar"] = ScreenAccessLevel.View,
            ["Announcements"] = ScreenAccessLevel.View,
            ["SermonNotes"] = ScreenAccessLevel.View,
            ["PrayerRequests"] = ScreenAccessLevel.View
        };
}
