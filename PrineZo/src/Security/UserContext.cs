using System;
using System.Windows.Forms;

namespace PrineZo.Security;

public static class UserContext
{
    public static CurrentUser Current { get; private set; }

    public static void Set(CurrentUser user)
    {
        // A null user is refused, so signing out must go through Clear rather than Set(null).
        Current = user ?? throw new ArgumentNullException(nameof(user));
        // Prefilled email is dropped on every change of person so one person's address never
        // appears for the next.
        EmailPrefill.Forget();
        ScreenAccessRuntime.UseSignedIn(user);
    }

    public static void Clear()
    {
        Current = null;
        EmailPrefill.Forget();

        // Putting the doors back up is what sending someone back to the sign-in screen has to mean;
        // left standing, an Open toggled a moment ago would still let the doors through.
        ScreenAccessRuntime.UseGuest();
    }

    public static bool CanAccess(string moduleKey)
    {
        if (Current == null)
            return false;

        // Administrators pass every check without looking at their permission list.
        if (Current.IsAdmin)
            return true;

        return Current.CanAccess(moduleKey);
    }

    public static bool CanUpdate(string moduleKey)
    {
        if (Current == null)
            return false;

        if (Current.IsAdmin)
            return true;

        return Current.CanUpdate(moduleKey);
    }

    public static bool RequireAccess(string moduleKey)
    {
        // Opening a screen is decided by ScreenAccessRuntime, not by CanAccess above.
        if (ScreenAccessRuntime.MayOpenModule(moduleKey))
            return true;

        // A refusal always shows the denial message before returning false.
        Deny();
        return false;
    }

    // Guards the few openings reachable before anyone has signed in. With someone signed in, or for a key
    // that is not held back until sign-in, the answer is always yes.
    public static bool AllowBeforeSignIn(string key)
    {
        if (Current != null || !ScreenAccessMap.StaysOffUntilSignIn(key))
            return true;

        Deny();
        return false;
    }

    private static void Deny()
    {
        OwnedDialog.ShowMessage(
            "You do not have permission to access this module.",
            "Access Denied",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
    }
}
