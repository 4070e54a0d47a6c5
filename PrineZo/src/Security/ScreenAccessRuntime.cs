using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo.Security;

/// <summary>
/// The level map actually enforced by the running app.
///
/// Signed-in accounts use their role. Before sign-in the church's Guest role applies, capped at
/// the guest ceiling:
///
///   Visitors       up to EmailPrint
///   Announcements  up to View
///   SermonNotes    up to View
///   Calendar       up to View
///
/// Every other screen is None for guests until someone signs in.
/// </summary>
public static class ScreenAccessRuntime
{
    /// <summary>
    /// Starts on the guest defaults so checks made before any setup never grant more than a guest
    /// may have.
    /// </summary>
    private static Dictionary<string, ScreenAccessLevel> _levels = ScreenAccessMap.GuestDefaults();
    private static bool _admin;
    private static bool _loadedGuest;

    /// <summary>This computer before anyone signs in.</summary>
    public static void UseGuest()
    {
        _admin = false;
        // Cleared first so TryLoadGuest reads the saved Guest rows fresh.
        _loadedGuest = false;
        _levels = ScreenAccessMap.GuestDefaults();
        TryLoadGuest();
    }

    public static void UseSignedIn(CurrentUser user)
    {
        _loadedGuest = false;
        if (user.IsAdmin)
        {
            _admin = true;
            _levels = ScreenAccessMap.All(ScreenAccessLevel.Send);
            return;
        }

        _admin = false;
        var flags = FlagsOf(user);
        Dictionary<string, ScreenAccessLevel>? stored = null;
        if (user.RoleId.HasValue)
        {
            stored = new RolesDatabase().GetScreenAccess(user.RoleId.Value);
        }

        // A role with no saved rows falls back to its old module flags.
        _levels = stored is { Count: > 0 }
            ? stored
            : ScreenAccessMap.Migrate(flags, false);

        // Member accounts are capped at the Member ceiling.
        if (MemberAccess.IsMemberRole(user.RoleName))
        {
            // Overwrites the role map; with no saved rows the website defaults apply instead of
            // the migrated flags.
            _levels = MemberAccess.Levels(stored is { Count: > 0 } ? stored : null);
        }
    }

    /// <summary>
    /// Marks the guest rows to be read again and, when nobody is signed in, reopens the guest map.
    /// </summary>
    public static void ForgetGuest()
    {
        _loadedGuest = false;
        if (UserContext.Current == null)
        {
            UseGuest();
        }
    }

    /// <summary>
    /// Loads the saved Guest rows lazily the first time a level is asked for while nobody is signed
    /// in.
    /// </summary>
    public static ScreenAccessLevel Level(string? screenKey)
    {
        EnsureGuest();
        if (_admin)
        {
            return ScreenAccessLevel.Send;
        }
        if (string.IsNullOrWhiteSpace(screenKey))
        {
            return ScreenAccessLevel.None;
        }
        var raw = _levels.TryGetValue(screenKey, out var level) ? level : ScreenAccessLevel.None;
        // Guest levels are capped again here, so a map left over from a signed-in user cannot leak
        // to a guest.
        return UserContext.Current == null ? ScreenAccessMap.CapGuestLevel(screenKey, raw) : raw;
    }

    public static bool Has(string? screenKey, ScreenAccessLevel required) =>
        ScreenAccessMap.Allows(Level(screenKey), required);

    /// <summary>
    /// Whether someone may open a module's page at all.
    ///
    /// Outside a Member session the old module access is enough; otherwise the module's screen
    /// needs at least View.
    /// </summary>
    public static bool MayOpenModule(string? moduleKey)
    {
        if (!MemberAccess.IsMemberSession(UserContext.Current)
            && UserContext.CanAccess(moduleKey ?? string.Empty))
        {
            return true;
        }
        var screen = ScreenAccessMap.ScreenKeyForModule(moduleKey);
        return screen != null && Has(screen, ScreenAccessLevel.View);
    }

    private static void EnsureGuest()
    {
        if (UserContext.Current != null || _loadedGuest)
        {
            return;
        }
        UseGuest();
    }

    private static void TryLoadGuest()
    {
        // Set before the read so a failing database is not retried on every level check.
        _loadedGuest = true;
        try
        {
            var stored = new RolesDatabase().GetGuestScreenAccess();
            if (stored is { Count: > 0 })
            {
                // An empty or missing Guest row set keeps the defaults already in place.
                _levels = ScreenAccessMap.CapGuest(stored);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Guest screen access could not be read. The safe defaults stay.", ex);
        }
    }

    private static Dictionary<string, bool> FlagsOf(CurrentUser user)
    {
        var result = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        foreach (var item in user.ModuleUpdatePermissions)
        {
            // A duplicate module key keeps its last value.
            result[item.ModuleKey] = item.CanUpdate;
        }
        return result;
    }
}
