using System.Windows.Forms;
using PrineZo.Forms;

namespace PrineZo.Security;

/// <summary>
/// A church database with no user accounts gets its first administrator before anyone can sign
/// in. Only the PC that claimed the first-run window (see
/// <see cref="RolesDatabase.ReadFirstAdminState"/>) may create it.
/// </summary>
public static class FirstAdministrator
{
    public const int MinimumPasswordLength = 12;

    /// <summary>The user name of the administrator made by the last <see cref="EnsureBeforeSignIn"/>, or empty.</summary>
    public static string CreatedUserName { get; private set; } = string.Empty;

    /// <summary>This computer's name in the first-run claim.</summary>
    public static string ThisPcId()
    {
        return Environment.MachineName.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// True when sign-in may go ahead: the church already has users, or this PC has just made the
    /// first administrator. False when the administrator was not made, or another PC holds the
    /// first-run window.
    /// </summary>
    public static bool EnsureBeforeSignIn(Form? owner)
    {
        CreatedUserName = string.Empty;
        string pcId = ThisPcId();
        FirstAdminState state = new RolesDatabase().ReadFirstAdminState(pcId, out string claimedBy, out DateTime? claimedAt);
        switch (state)
        {
            case FirstAdminState.HasUsers:
                return true;

            case FirstAdminState.ThisPc:
                using (var form = new FormCreateAdminAccount(pcId))
                {
                    SignInSplash.CloseAndWait(2000);
                    StartupSplash.DismissWhenShown(form, true);
                    if (OwnedDialog.ShowDialogInFront(owner, form) != DialogResult.OK || form.CreatedUserName.Length == 0)
                    {
                        SimpleFileLogger.LogInfo("First administrator: the account was not created on " + pcId + ", so sign-in does not open.");
                        return false;
                    }
                    CreatedUserName = form.CreatedUserName;
                    FormLogin.PrepareAfterFirstAdministrator(CreatedUserName);
                    SimpleFileLogger.LogInfo("First administrator '" + CreatedUserName + "' was created on " + pcId + ".");
                    return true;
                }

            case FirstAdminState.OtherPc:
                SimpleFileLogger.LogWarning("First administrator: the first-run window is held by " + claimedBy
                    + (claimedAt.HasValue ? " since " + claimedAt.Value.ToString("u", System.Globalization.CultureInfo.InvariantCulture) : string.Empty) + ".", null);
                SignInSplash.CloseAndWait(2000);
                StartupSplash.Close();
                OwnedDialog.ShowMessage(owner, Strings.Get("FirstAdmin_ErrorOtherPc"), Strings.Get("CreateAdminAccount_Form_Text"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;

            default:
                // The database could not be read. Sign-in opens and shows its own database message.
                SimpleFileLogger.LogWarning("First administrator: the account state could not be read on " + pcId + ".", null);
                return true;
        }
    }

    /// <summary>
    /// The Strings key of the first thing wrong with the form, or null when it may be sent. The
    /// password key takes the minimum length as {0}.
    /// </summary>
    public static string? RejectionKey(string userName, string fullName, string email, string password, string confirm)
    {
        string user = (userName ?? string.Empty).Trim();
        if (user.Length == 0 || user.Any(char.IsWhiteSpace))
            return "FirstAdmin_RejectUserName";
        SplitName(fullName, out string first, out _);
        if (first.Length == 0)
            return "FirstAdmin_RejectFullName";
        if (!LooksLikeEmail(email))
            return "FirstAdmin_RejectEmail";
        if ((password ?? string.Empty).Length < MinimumPasswordLength)
            return "FirstAdmin_RejectPasswordShort";
        if (!string.Equals(password, confirm, StringComparison.Ordinal))
            return "FirstAdmin_RejectPasswordMismatch";
        return null;
    }

    /// <summary>The first word is the first name; the rest, if any, is the last name.</summary>
    public static void SplitName(string fullName, out string firstName, out string lastName)
    {
        string[] parts = (fullName ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        firstName = parts.Length > 0 ? parts[0] : string.Empty;
        lastName = parts.Length > 1 ? string.Join(" ", parts, 1, parts.Length - 1) : string.Empty;
    }

    // One '@' with text before it and a dot inside the domain.
    private static bool LooksLikeEmail(string email)
    {
        string text = (email ?? string.Empty).Trim();
        int at = text.IndexOf('@');
        return text.Length > 0 && !text.Any(char.IsWhiteSpace)
            && at > 0 && at == text.LastIndexOf('@') && text.IndexOf('.', at + 1) > at + 1
            && !text.EndsWith(".", StringComparison.Ordinal);
    }
}
