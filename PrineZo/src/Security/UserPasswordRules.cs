using System.Globalization;

namespace PrineZo.Security;

/// <summary>Decides how a transaction treats the password on the form, once the two questions that depend
/// on the account itself are known.</summary>
public static class UserPasswordRules
{
    public enum Choice
    {
        KeepExisting,
        Replace,
        Required
    }

    public static bool HasStoredPassword(string storedHash) => !string.IsNullOrWhiteSpace(storedHash);

    /// <summary>What to do with whatever sits on the password line.</summary>
    public static Choice Decide(bool existingUser, bool hasStoredPassword, string newPassword)
    {
        // Any non-blank text replaces the password, for new and existing accounts alike.
        if (!string.IsNullOrWhiteSpace(newPassword))
            return Choice.Replace;

        // An existing account already holding a password with this field left blank means to keep the one
        // it has. Anything else has nothing to fall back on and has to supply its own.
        return existingUser && hasStoredPassword ? Choice.KeepExisting : Choice.Required;
    }

    /// <summary>The password to store, or <c>null</c> when the account is to keep what it already has.</summary>
    public static string PasswordToStore(bool existingUser, bool hasStoredPassword, string newPassword)
    {
        // Null tells the caller to leave the stored password untouched.
        return Decide(existingUser, hasStoredPassword, newPassword) == Choice.Replace ? newPassword : null;
    }

    /// <summary>The message the form should put up, or <c>null</c> when the transaction may proceed.</summary>
    public static string Rejection(bool existingUser, bool hasStoredPassword, string newPassword, int minimumLength = 0)
    {
        var choice = Decide(existingUser, hasStoredPassword, newPassword);
        // The message differs for existing and new accounts so each sees why a password is needed.
        if (choice == Choice.Required)
            return existingUser ? Strings.UserManager_PasswordRequiredExisting : Strings.UserManager_PasswordRequiredNew;

        // The site's own minimum. Clamped so an unset or nonsensical value can never admit an empty password,
        // which is exactly what this guard exists to keep out.
        var minimum = SignInSecuritySettings.ClampPasswordLength(minimumLength);
        // Only a replacement is measured; keeping the existing password never trips the length
        // check.
        if (choice == Choice.Replace && !MemberWebsitePassword.IsAcceptable(newPassword, minimum))
            return string.Format(CultureInfo.CurrentCulture, Strings.UserManager_PasswordTooShort, minimum);

        return null;
    }
}
