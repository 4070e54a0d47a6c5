/*
 * Describes every app screen, converts between per-screen access levels and the older on/off
 * module flags the side menu reads, and caps what a signed-out guest may do. Screens is the single
 * table that All, Migrate, Merge, CapGuest, TightenGuestUpgrade and Find walk, so a screen added
 * there appears in each of their results. ModuleScreens is a separate map from old module keys
 * back to screen keys. Migrate turns stored flags into levels and Merge turns levels back into
 * flags; both read each screen's primary module and Driven list. Level comparisons use the enum's
 * numeric order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo.Security;

/// <summary>
/// Links one old module switch to a screen: Merge turns the module on once the screen's level
/// reaches Minimum, and MigrateScreen raises the screen to at least Minimum when that module was
/// on, so the two directions agree for driven modules.
/// </summary>
public readonly struct DrivenModule
{
    public DrivenModule(string moduleKey, ScreenAccessLevel minimum)
    {
        ModuleKey = moduleKey;
        Minimum = minimum;
    }

    /// <summary>Same key the old list used: Members, Announcements, Finance, ...</summary>
    public string ModuleKey { get; }

    /// <summary>Weakest level that still switches this module on.</summary>
    public ScreenAccessLevel Minimum { get; }
}

/// <summary>
/// Fixed description of one screen, built only through the private Screen helper into the Screens
/// table; Key is the case-insensitive key used in every level map.
/// </summary>
public sealed class AppScreen
{
    public AppScreen(
        string key,
        string titleKey,
        ScreenAccessLevel legacyFull,
        string? primaryModuleKey,
        IReadOnlyList<DrivenModule> driven,
        IReadOnlyList<string> extras)
    {
        Key = key;
        TitleKey = titleKey;
        LegacyFull = legacyFull;
        PrimaryModuleKey = primaryModuleKey;
        Driven = driven;
        Extras = extras;
    }

    public string Key { get; }

    public string TitleKey { get; }

    /// <summary>Level an old account gets when its primary module was switched on.</summary>
    public ScreenAccessLevel LegacyFull { get; }

    /// <summary>Old module that migrates to LegacyFull; null when only Driven modules count.</summary>
    public string? PrimaryModuleKey { get; }

    /// <summary>Old boxes this screen switches on once its level is high enough.</summary>
    public IReadOnlyList<DrivenModule> Driven { get; }

    /// <summary>Extra switches grouped under this screen.</summary>
    public IReadOnlyList<string> Extras { get; }
}

/// <summary>
/// Which screens exist, how each one drives the old on/off modules the side menu already reads,
/// and the starting levels that roughly match what the church could do before.
/// </summary>
public static class ScreenAccessMap
{
    /// <summary>
    /// Guest and Church Clerk role names are matched by IsGuestName and IsChurchClerkName after
    /// trimming and ignoring case, which is how the role rules below tell these system roles apart.
    /// </summary>
    public const string GuestName = "Guest (not signed in)";
    public const string GuestDescription = "What someone sees on this computer before they sign in. This role cannot be deleted.";
    public const string ChurchClerkName = "Church Clerk";
    public const string ChurchClerkDescription = "Files official church documents and keeps the checklist. This role cannot be deleted.";

    /// <summary>
    /// Screen keys; most double as old module keys in Driven lists and ModuleScreens, while the
    /// People and Expenses screens drive differently named modules, Members and Finance.
    /// </summary>
    public const string Visitors = "Visitors";
    public const string People = "People";
    public const string Milestones = "Milestones";
    public const string Calendar = "Calendar";
    public const string Announcements = "Announcements";
    public const string PrayerRequests = "PrayerRequests";
    public const string ChildCheckIn = "ChildCheckIn";
    public const string SundaySchool = "SundaySchool";
    public const string WorshipAttendance = "WorshipAttendance";
    public const string Offering = "Offering";
    public const string Expenses = "Expenses";
    public const string Facilities = "Facilities";
    public const string SermonNotes = "SermonNotes";
    public const string LiveStream = "LiveStream";
    public const string MediaLibrary = "MediaLibrary";
    public const string WorshipPlanner = "WorshipPlanner";
    public const string Notifications = "Notifications";
    public const string UserManagement = "UserManagement";
    public const string Benevolence = "Benevolence";
    public const string Budget = "Budget";
    public const string Vbs = "Vbs";
    public const string BackgroundChecks = "BackgroundChecks";
    public const string FollowUpTasks = "FollowUpTasks";
    public const string ClerkDocuments = "ClerkDocuments";

    /// <summary>
    /// A higher enum value satisfies every lower requirement, so the declared order of
    /// ScreenAccessLevel decides what each level permits.
    /// </summary>
    public static bool Allows(ScreenAccessLevel actual, ScreenAccessLevel required) => actual >= required;

    /// <summary>
    /// Level after a toggle: switching on keeps the toggled level, switching off drops one step
    /// (View and below drop to None).
    /// </summary>
    public static ScreenAccessLevel AfterToggle(ScreenAccessLevel toggled, bool on)
    {
        if (on)
        {
            return toggled;
        }
        // Switching off from View or anything below it, None included, lands on None rather than
        // on a lower value.
        if (toggled <= ScreenAccessLevel.View)
        {
            return ScreenAccessLevel.None;
        }
        // Steps down by exactly one enum value, so this relies on the levels above View being
        // numbered consecutively; switching off moves to the level declared just beneath.
        return (ScreenAccessLevel)((int)toggled - 1);
    }

    public static bool IsGuestName(string? name)
    {
        var trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            // Blank names never count as Guest, before either name comparison runs.
            return false;
        }
        if (string.Equals(trimmed, GuestName, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // Also accepts the localized guest name, so a role stored under the translated title is
        // still treated as Guest.
        return string.Equals(trimmed, Strings.Get("ScreenAccess_GuestName"), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Unlike IsGuestName there is no localized check: only the English constant matches, after
    /// trimming and ignoring case.
    /// </summary>
    public static bool IsChurchClerkName(string? name) =>
        string.Equals((name ?? string.Empty).Trim(), ChurchClerkName, StringComparison.OrdinalIgnoreCase);

    /// <summary>System roles stay locked except Guest and Church Clerk, which can be changed.</summary>
    public static bool CanEditRole(bool isSystem, string? name) =>
        !isSystem || IsGuestName(name) || IsChurchClerkName(name);

    /// <summary>System roles and the Guest role cannot be deleted.</summary>
    public static bool CanDeleteRole(bool isSystem, string? name) =>
        !isSystem && !IsGuestName(name);

    /// <summary>What someone sees before signing in on this computer.</summary>
    public static Dictionary<string, ScreenAccessLevel> GuestDefaults()
    {
        // Starting from All(None) gives a row for every screen, so callers such as
        // TightenGuestUpgrade can index any screen key; the four raised rows equal GuestCeiling,
        // so none of them is capped down later.
        var levels = All(ScreenAccessLevel.None);
        levels[Visitors] = ScreenAccessLevel.EmailPrint;
        levels[Announcements] = ScreenAccessLevel.View;
        levels[SermonNotes] = ScreenAccessLevel.View;
        levels[Calendar] = ScreenAccessLevel.View;
        return levels;
    }

    /// <summary>Starting levels for the default Church Clerk system role (church may adjust).</summary>
    public static Dictionary<string, ScreenAccessLevel> ChurchClerkDefaults()
    {
        // Every other screen stays None; only ClerkDocuments and People are raised.
        var levels = All(ScreenAccessLevel.None);
        levels[ClerkDocuments] = ScreenAccessLevel.Send;
        levels[People] = ScreenAccessLevel.CreateEdit;
        return levels;
    }

    /// <summary>Strongest level a guest may take on each screen before sign-in.</summary>
    public static ScreenAccessLevel GuestCeiling(string? screenKey)
    {
        // A null or unknown key falls through to None, and matching ignores case so stored keys in
        // any casing get the same ceiling.
        if (string.Equals(screenKey, Visitors, StringComparison.OrdinalIgnoreCase))
        {
            return ScreenAccessLevel.EmailPrint;
        }
        if (string.Equals(screenKey, Announcements, StringComparison.OrdinalIgnoreCase)
            || string.Equals(screenKey, SermonNotes, StringComparison.OrdinalIgnoreCase)
            || string.Equals(screenKey, Calendar, StringComparison.OrdinalIgnoreCase))
        {
            return ScreenAccessLevel.View;
        }
        return ScreenAccessLevel.None;
    }

    /// <summary>
    /// Caps a guest row to the allowed ceiling. Saved Guest rows are authoritative: a row set
    /// back to None stays off (the default is not restored).
    /// </summary>
    public static ScreenAccessLevel CapGuestLevel(string? screenKey, ScreenAccessLevel stored)
    {
        var ceiling = GuestCeiling(screenKey);
        // Values below None, such as a bad number read from storage, are raised to None before
        // capping. Example: a Calendar row stored above View comes back as View, and a row at None
        // stays None.
        if (stored < ScreenAccessLevel.None)
        {
            stored = ScreenAccessLevel.None;
        }
        return stored <= ceiling ? stored : ceiling;
    }

    public static Dictionary<string, ScreenAccessLevel> CapGuest(IReadOnlyDictionary<string, ScreenAccessLevel>? stored)
    {
        // Walks Screens rather than the stored map, so the result has exactly one row per known
        // screen: unknown stored keys are dropped and missing ones become None, which
        // CapGuestLevel then keeps off.
        var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
        foreach (var screen in Screens)
        {
            var raw = ScreenAccessLevel.None;
            if (stored != null && stored.TryGetValue(screen.Key, out var saved))
            {
                raw = saved;
            }
            result[screen.Key] = CapGuestLevel(screen.Key, raw);
        }
        return result;
    }

    /// <summary>
    /// Tightens stored guest rows after an upgrade. Screens guests may not use become None;
    /// missing or None rows on the other screens take the guest defaults; positive rows are
    /// capped at the guest ceiling.
    /// </summary>
    public static Dictionary<string, ScreenAccessLevel> TightenGuestUpgrade(
        IReadOnlyDictionary<string, ScreenAccessLevel>? stored)
    {
        // Differs from CapGuest on missing or None rows: here they are refilled from
        // GuestDefaults, so a Calendar row saved as None comes back as View, whereas CapGuest
        // would keep it None.
        var tight = GuestDefaults();
        var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
        foreach (var screen in Screens)
        {
            var ceiling = GuestCeiling(screen.Key);
            // Screens with no guest ceiling are forced to None whatever was saved; for example, a
            // stored People row at CreateEdit becomes None.
            if (ceiling == ScreenAccessLevel.None)
            {
                result[screen.Key] = ScreenAccessLevel.None;
                continue;
            }

            var raw = ScreenAccessLevel.None;
            if (stored != null && stored.TryGetValue(screen.Key, out var saved))
            {
                raw = saved;
            }
            if (raw <= ScreenAccessLevel.None)
            {
                result[screen.Key] = tight[screen.Key];
                continue;
            }
            // Positive rows above the ceiling drop to it; rows at or below it are kept as saved.
            result[screen.Key] = raw > ceiling ? ceiling : raw;
        }
        return result;
    }

    /// <summary>
    /// Screens that stay closed to guests until someone signs in: people lists and child check-in.
    /// </summary>
    public static bool StaysOffUntilSignIn(string? key)
    {
        // Blank keys are not treated as closed. Besides the People and ChildCheckIn screen keys,
        // the old module keys Members and Directory also match, so callers may pass either kind of
        // key.
        if (string.IsNullOrWhiteSpace(key))
        {
            return false;
        }

        return key.Equals(People, StringComparison.OrdinalIgnoreCase)
            || key.Equals(ChildCheckIn, StringComparison.OrdinalIgnoreCase)
            || key.Equals("Members", StringComparison.OrdinalIgnoreCase)
            || key.Equals("Directory", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>New-person Contact us only when the guest ceiling allows at least View on Visitors.</summary>
    public static bool GuestOpensContactUs => Allows(GuestCeiling(Visitors), ScreenAccessLevel.View);

    /// <summary>Guests may always open the church website.</summary>
    public static bool GuestOpensChurchWebsite => true;

    /// <summary>
    /// Builds a fresh case-insensitive map with the same level for every entry in Screens; callers
    /// may change the returned dictionary without touching any shared state.
    /// </summary>
    public static Dictionary<string, ScreenAccessLevel> All(ScreenAccessLevel level)
    {
        var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
        foreach (var screen in Screens)
        {
            result[screen.Key] = level;
        }
        return result;
    }

    public static Dictionary<string, ScreenAccessLevel> Migrate(
        IReadOnlyDictionary<string, bool> flags,
        bool isAdmin)
    {
        // Admins get Send on every screen without the flags being read.
        if (isAdmin)
        {
            return All(ScreenAccessLevel.Send);
        }

        var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
        foreach (var screen in Screens)
        {
            // Each screen's level comes only from its own primary and driven module flags; flags
            // for modules no screen names have no effect.
            result[screen.Key] = MigrateScreen(screen, flags);
        }
        return result;
    }

    /// <summary>
    /// Copies the old module flags, then sets each driven module from its screen's level.
    /// </summary>
    public static Dictionary<string, bool> Merge(
        IReadOnlyDictionary<string, bool>? flags,
        IReadOnlyDictionary<string, ScreenAccessLevel>? levels)
    {
        // Old flags are copied first so modules that no screen drives keep their saved value;
        // driven modules are then overwritten from the levels. Each module key appears in only one
        // screen's Driven list, so no screen overwrites another's result.
        var result = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        if (flags != null)
        {
            foreach (var pair in flags)
            {
                result[pair.Key] = pair.Value;
            }
        }

        foreach (var screen in Screens)
        {
            // A screen missing from levels counts as None, which switches off each of its driven
            // modules whose minimum is above None. Example: Budget at a level that reaches View
            // but not CreateEdit sets BudgetView true and BudgetEdit false.
            var level = ScreenAccessLevel.None;
            if (levels != null && levels.TryGetValue(screen.Key, out var raw))
            {
                level = raw;
            }
            foreach (var driven in screen.Driven)
            {
                result[driven.ModuleKey] = Allows(level, driven.Minimum);
            }
        }
        return result;
    }

    public static string? ScreenKeyForModule(string? moduleKey)
    {
        // Blank keys return null; other keys are trimmed before lookup, and unknown module keys
        // also give null.
        if (string.IsNullOrWhiteSpace(moduleKey))
        {
            return null;
        }
        return ModuleScreens.TryGetValue(moduleKey.Trim(), out var screenKey) ? screenKey : null;
    }

    public static AppScreen? Find(string? key)
    {
        // Matches case-insensitively but does not trim, so a key with surrounding spaces is not
        // found, unlike in ScreenKeyForModule.
        if (string.IsNullOrWhiteSpace(key))
        {
            return null;
        }
        foreach (var screen in Screens)
        {
            if (string.Equals(screen.Key, key, StringComparison.OrdinalIgnoreCase))
            {
                return screen;
            }
        }
        return null;
    }

    private static ScreenAccessLevel MigrateScreen(
        AppScreen screen,
        IReadOnlyDictionary<string, bool> flags)
    {
        // The result is the strongest level implied by any switched-on module, never lowered by
        // another. Example: on Benevolence, which has no primary module, a set BenevolenceApprove
        // flag gives Send and a set Benevolence flag alone gives View; on Visitors the primary
        // flag gives LegacyFull Send, and Max keeps whichever of that and the driven CreateEdit is
        // higher.
        var level = ScreenAccessLevel.None;
        if (screen.PrimaryModuleKey != null && On(flags, screen.PrimaryModuleKey))
        {
            level = Max(level, screen.LegacyFull);
        }

        foreach (var driven in screen.Driven)
        {
            if (On(flags, driven.ModuleKey))
            {
                level = Max(level, driven.Minimum);
            }
        }
        return level;
    }

    /// <summary>
    /// A null map, a missing key and a false value all count as off.
    /// </summary>
    private static bool On(IReadOnlyDictionary<string, bool> flags, string key) =>
        flags != null && flags.TryGetValue(key, out var value) && value;

    /// <summary>
    /// On a tie the left value is returned, which is the same level either way.
    /// </summary>
    private static ScreenAccessLevel Max(ScreenAccessLevel left, ScreenAccessLevel right) =>
        left < right ? right : left;

    private static DrivenModule Drive(string moduleKey, ScreenAccessLevel minimum) =>
        new(moduleKey, minimum);

    private static AppScreen Screen(
        string key,
        string titleKey,
        ScreenAccessLevel legacyFull,
        string? primary,
        IReadOnlyList<DrivenModule> driven,
        IReadOnlyList<string> extras) =>
        new(key, titleKey, legacyFull, primary, driven, extras);

    /// <summary>
    /// Maps old module keys to screen keys and holds the same module keys as the Driven lists in
    /// Screens, including the extra modules that share a screen (BenevolenceApprove, BudgetView,
    /// BudgetEdit, VbsManage); a module left out here makes ScreenKeyForModule return null for it.
    /// </summary>
    private static Dictionary<string, string> BuildModuleScreens()
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [Visitors] = Visitors,
            ["Members"] = People,
            [Milestones] = Milestones,
            [Calendar] = Calendar,
            [Announcements] = Announcements,
            [PrayerRequests] = PrayerRequests,
            [ChildCheckIn] = ChildCheckIn,
            [SundaySchool] = SundaySchool,
            [WorshipAttendance] = WorshipAttendance,
            [Offering] = Offering,
            ["Finance"] = Expenses,
            [Facilities] = Facilities,
            [SermonNotes] = SermonNotes,
            [LiveStream] = LiveStream,
            [MediaLibrary] = MediaLibrary,
            [WorshipPlanner] = WorshipPlanner,
            [Notifications] = Notifications,
            [UserManagement] = UserManagement,
            [Benevolence] = Benevolence,
            ["BenevolenceApprove"] = Benevolence,
            ["BudgetView"] = Budget,
            ["BudgetEdit"] = Budget,
            [Vbs] = Vbs,
            ["VbsManage"] = Vbs,
            [BackgroundChecks] = BackgroundChecks,
            [FollowUpTasks] = FollowUpTasks,
            [ClerkDocuments] = ClerkDocuments
        };
        return map;
    }

    /// <summary>
    /// Static fields initialize in textual order, so this map is built before Screens; nothing in
    /// the Screens initializer reads it.
    /// </summary>
    private static readonly Dictionary<string, string> ModuleScreens = BuildModuleScreens();

    /// <summary>Every screen with its title key, old modules and extras.</summary>
    public static readonly IReadOnlyList<AppScreen> Screens = new[]
    {
        Screen(
            "Visitors", "ScreenAccess_Screen_Visitors", ScreenAccessLevel.Send, Visitors,
            new[] { Drive(Visitors, ScreenAccessLevel.CreateEdit) },
            VisitorFollowUpGrants.Keys),
        Screen(
            People, "ScreenAccess_Screen_People", ScreenAccessLevel.Send, "Members",
            new[] { Drive("Members", ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            "Milestones", "ScreenAccess_Screen_Milestones", ScreenAccessLevel.CreateEdit, Milestones,
            new[] { Drive(Milestones, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            "Calendar", "ScreenAccess_Screen_Calendar", ScreenAccessLevel.CreateEdit, Calendar,
            new[] { Drive(Calendar, ScreenAccessLevel.CreateEdit) },
            new[] { "YearPlan", "YearPlanApprove" }),
        Screen(
            Announcements, "ScreenAccess_Screen_Announcements", ScreenAccessLevel.Send, Announcements,
            new[] { Drive(Announcements, ScreenAccessLevel.CreateEdit) },
            new[] { "TeamsEdit", "Bulletin" }),
        Screen(
            PrayerRequests, "ScreenAccess_Screen_Prayer", ScreenAccessLevel.Send, PrayerRequests,
            new[] { Drive(PrayerRequests, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            ChildCheckIn, "ScreenAccess_Screen_Children", ScreenAccessLevel.Send, ChildCheckIn,
            new[] { Drive(ChildCheckIn, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            "SundaySchool", "ScreenAccess_Screen_SundaySchool", ScreenAccessLevel.CreateEdit, SundaySchool,
            new[] { Drive(SundaySchool, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            WorshipAttendance, "ScreenAccess_Screen_WorshipAttendance", ScreenAccessLevel.CreateEdit, WorshipAttendance,
            new[] { Drive(WorshipAttendance, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            Offering, "ScreenAccess_Screen_Offering", ScreenAccessLevel.Send, Offering,
            new[] { Drive(Offering, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            "Expenses", "ScreenAccess_Screen_Expenses", ScreenAccessLevel.Send, "Finance",
            new[] { Drive("Finance", ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            Facilities, "ScreenAccess_Screen_Facilities", ScreenAccessLevel.CreateEdit, Facilities,
            new[] { Drive(Facilities, ScreenAccessLevel.CreateEdit) },
            new[] { "FacilityManage", "FacilityApprove" }),
        Screen(
            "SermonNotes", "ScreenAccess_Screen_Sermon", ScreenAccessLevel.Send, SermonNotes,
            new[] { Drive(SermonNotes, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            LiveStream, "ScreenAccess_Screen_LiveStream", ScreenAccessLevel.Send, LiveStream,
            new[] { Drive(LiveStream, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            MediaLibrary, "ScreenAccess_Screen_Media", ScreenAccessLevel.CreateEdit, MediaLibrary,
            new[] { Drive(MediaLibrary, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            WorshipPlanner, "ScreenAccess_Screen_Worship", ScreenAccessLevel.CreateEdit, WorshipPlanner,
            new[] { Drive(WorshipPlanner, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            Notifications, "ScreenAccess_Screen_Notifications", ScreenAccessLevel.Send, Notifications,
            new[] { Drive(Notifications, ScreenAccessLevel.CreateEdit) },
            new[] { "GroupPolls", "Polls" }),
        Screen(
            UserManagement, "ScreenAccess_Screen_Users", ScreenAccessLevel.CreateEdit, UserManagement,
            new[] { Drive(UserManagement, ScreenAccessLevel.CreateEdit) },
            new[] { "UserSettings", "SecondSignIn" }),
        Screen(
            Benevolence, "ScreenAccess_Screen_Benevolence", ScreenAccessLevel.View, null,
            new[]
            {
                Drive("Benevolence", ScreenAccessLevel.View),
                Drive("BenevolenceApprove", ScreenAccessLevel.Send)
            },
            Array.Empty<string>()),
        Screen(
            "Budget", "ScreenAccess_Screen_Budget", ScreenAccessLevel.View, null,
            new[]
            {
                Drive("BudgetView", ScreenAccessLevel.View),
                Drive("BudgetEdit", ScreenAccessLevel.CreateEdit)
            },
            new[] { "BudgetComment", "BudgetApprove", "BudgetAdopt" }),
        Screen(
            Vbs, "ScreenAccess_Screen_Vbs", ScreenAccessLevel.View, null,
            new[]
            {
                Drive(Vbs, ScreenAccessLevel.View),
                Drive("VbsManage", ScreenAccessLevel.CreateEdit)
            },
            Array.Empty<string>()),
        Screen(
            "BackgroundChecks", "ScreenAccess_Screen_Background", ScreenAccessLevel.CreateEdit, null,
            new[] { Drive(BackgroundChecks, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            "FollowUpTasks", "ScreenAccess_Screen_Tasks", ScreenAccessLevel.CreateEdit, FollowUpTasks,
            new[] { Drive(FollowUpTasks, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>()),
        Screen(
            ClerkDocuments, "ScreenAccess_Screen_ClerkDocuments", ScreenAccessLevel.Send, ClerkDocuments,
            new[] { Drive(ClerkDocuments, ScreenAccessLevel.CreateEdit) },
            Array.Empty<string>())
    };
}
