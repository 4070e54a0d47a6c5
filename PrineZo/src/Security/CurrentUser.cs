using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrineZo.ViewModels;

namespace PrineZo.Security;

/// <summary>
/// The signed-in person's identity and screen permissions, fixed at sign-in apart from the password
/// flag and the Grok account.
/// </summary>
public sealed class CurrentUser
{
    public int UserId { get; }

    public int PersonId { get; }

    public string Username { get; }

    public int? RoleId { get; }

    public string RoleName { get; }

    public bool IsAdmin { get; }

    // True only for the account kept for whoever supports the application itself.
    public bool IsDeveloper { get; }

    // The one Grok account on the ledger that this person's AI conversations are kept under. Refreshed at sign-in.
    public string GrokAccount { get; private set; }

    // Set when an administrator has handed out a password. Every screen other than the change-password
    // form stays off until it is cleared, so nobody carries a shared temporary password around indefinitely.
    public bool MustChangePassword { get; private set; }

    public IReadOnlyList<UserManagerViewModel.ModulePermissionItem> ModuleUpdatePermissions { get; }

    public CurrentUser(int userId, int personId, string username, int? roleId, string roleName, bool isAdmin,
                       IReadOnlyList<UserManagerViewModel.ModulePermissionItem> moduleUpdatePermissions,
                       bool mustChangePassword = false, bool isDeveloper = false, string grokAccount = null)
    {
        UserId = userId;
        PersonId = personId;
        Username = username;
        RoleId = roleId;
        RoleName = roleName;
        IsAdmin = isAdmin;
        IsDeveloper = isDeveloper;
        GrokAccount = grokAccount?.Trim() ?? string.Empty;
        MustChangePassword = mustChangePassword;
        // Copied into a read-only list so later changes to the caller's list cannot widen what
        // this person may do.
        ModuleUpdatePermissions = moduleUpdatePermissions == null
            ? System.Array.Empty<UserManagerViewModel.ModulePermissionItem>()
            : new ReadOnlyCollection<UserManagerViewModel.ModulePermissionItem>(
                moduleUpdatePermissions.ToList());
    }

    public void ClearMustChangePassword()
    {
        MustChangePassword = false;
    }

    // Kept in step with the account's row so a rename takes effect the next time someone asks the assistant something.
    public void RememberGrokAccount(string account)
    {
        GrokAccount = account?.Trim() ?? string.Empty;
    }

    /// <summary>
    /// Access here means update permission; there is no separate read-only grant.
    /// </summary>
    public bool CanAccess(string moduleKey)
    {
        return CanUpdate(moduleKey);
    }

    public bool CanUpdate(string moduleKey)
    {
        // Case is ignored here, unlike CanUpdateExact, which matches the key exactly.
        var permission = ModuleUpdatePermissions.FirstOrDefault(p =>
            string.Equals(p.ModuleKey, moduleKey, System.StringComparison.OrdinalIgnoreCase));

        return permission?.CanUpdate == true;
    }

    // Looks at the screen that was asked for and nothing beneath it, which is what stops a read-only tab
    // inside a mount from taking anything with it.
    public bool CanUpdateExact(string moduleKey)
    {
        var permission = ModuleUpdatePermissions.FirstOrDefault(p => p.ModuleKey == moduleKey);

        return permission?.CanUpdate == true;
    }
}
