/*
 * Holds five yes-or-no follow-up permissions, each tied to a string key, and works them out for a
 * user. Defaults picks a set from the admin flag and from words found in the role name. Resolve
 * then lets stored key-value pairs override those defaults one key at a time. Allows and IsKey
 * compare keys without regard to case.
 */
namespace PrineZo;

/// <summary>
/// Section permissions for the church-visitor follow-up board.
/// </summary>
public sealed class VisitorFollowUpGrants
{
    public const string View = "VisitorFollowUpView";
    public const string Act = "VisitorFollowUpAct";
    public const string CareNotes = "VisitorFollowUpCareNotes";
    public const string Greeters = "VisitorFollowUpGreeters";
    public const string Admins = "VisitorFollowUpAdmins";

    /// <summary>Every key this module defines.</summary>
    public static readonly string[] Keys = { View, Act, CareNotes, Greeters, Admins };

    /// <summary>
    /// Every property is get-only, so callers cannot change these shared instances.
    /// </summary>
    public static VisitorFollowUpGrants None { get; } = new(false, false, false, false, false);
    public static VisitorFollowUpGrants All { get; } = new(true, true, true, true, true);

    /// <summary>
    /// The argument order follows Keys, so greeters sets CanActOnKiosk and admins sets
    /// CanActAsAdministrator.
    /// </summary>
    public VisitorFollowUpGrants(bool view, bool act, bool careNotes, bool greeters, bool admins)
    {
        CanViewList = view;
        CanActOnAll = act;
        CanEditCareNotes = careNotes;
        CanActOnKiosk = greeters;
        CanActAsAdministrator = admins;
    }

    public bool CanViewList { get; }
    public bool CanActOnAll { get; }
    public bool CanEditCareNotes { get; }
    public bool CanActOnKiosk { get; }
    public bool CanActAsAdministrator { get; }

    /// <summary>True for a key this module defines.</summary>
    public static bool IsKey(string? moduleKey) =>
        Keys.Any(key => string.Equals(key, moduleKey, StringComparison.OrdinalIgnoreCase));

    public bool Allows(string? moduleKey)
    {
        if (string.Equals(moduleKey, View, StringComparison.OrdinalIgnoreCase))
        {
            return CanViewList;
        }

        if (string.Equals(moduleKey, Act, StringComparison.OrdinalIgnoreCase))
        {
            return CanActOnAll;
        }

        if (string.Equals(moduleKey, CareNotes, StringComparison.OrdinalIgnoreCase))
        {
            return CanEditCareNotes;
        }

        if (string.Equals(moduleKey, Greeters, StringComparison.OrdinalIgnoreCase))
        {
            return CanActOnKiosk;
        }

        // A null key, or any key outside the five, falls through to here and gives false.
        return string.Equals(moduleKey, Admins, StringComparison.OrdinalIgnoreCase) && CanActAsAdministrator;
    }

    /// <summary>
    /// The values when nothing is stored yet, derived from the role.
    /// </summary>
    public static VisitorFollowUpGrants Defaults(bool isAdmin, string? roleName)
    {
        // Admin is tested first and the match is on a substring, so a role named "Administrator"
        // or "Staff admin" gets All.
        if (isAdmin || Contains(roleName, "admin"))
        {
            return All;
        }

        // Staff and pastor roles get every grant except the administrator one, and a role
        // containing both "staff" and "greeter" lands here.
        if (Contains(roleName, "staff") || Contains(roleName, "pastor"))
        {
            return new VisitorFollowUpGrants(true, true, true, true, false);
        }

        if (Contains(roleName, "greeter"))
        {
            // A greeter role gets only the view grant and the kiosk grant.
            return new VisitorFollowUpGrants(true, false, false, true, false);
        }

        return None;
    }

    /// <summary>
    /// Stored values win; anything a church has not configured falls back to the role.
    /// </summary>
    public static VisitorFollowUpGrants Resolve(
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, bool>>? stored,
        bool isAdmin,
        string? roleName)
    {
        VisitorFollowUpGrants fallback = Defaults(isAdmin, roleName);

        // Each grant is looked up on its own, so a church that stored only the View key keeps the
        // role defaults for the other four.
        bool Value(string key, bool current) => Lookup(stored, key, current);

        return new VisitorFollowUpGrants(
            Value(View, fallback.CanViewList),
            Value(Act, fallback.CanActOnAll),
            Value(CareNotes, fallback.CanEditCareNotes),
            Value(Greeters, fallback.CanActOnKiosk),
            Value(Admins, fallback.CanActAsAdministrator));
    }

    private static bool Lookup(
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, bool>>? stored,
        string key,
        bool fallback)
    {
        if (stored == null)
        {
            return fallback;
        }

        foreach (System.Collections.Generic.KeyValuePair<string, bool> pair in stored)
        {
            // The first pair whose key matches wins, so later duplicates of the same key are
            // ignored.
            if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
            {
                return pair.Value;
            }
        }

        return fallback;
    }

    /// <summary>
    /// A null role name becomes empty and matches no word.
    /// </summary>
    private static bool Contains(string? roleName, string word) =>
        (roleName ?? string.Empty).Contains(word, StringComparison.OrdinalIgnoreCase);
}
