using System.Net;
using PrineZo.ViewModels;

namespace PrineZo.Security;

/// <summary>
/// Authenticates a user against the users tables, applies the second
/// sign-in step, and builds a CurrentUser for the session.
/// </summary>
public sealed class AuthService
{
    /// <summary>
    /// Private so Instance is the only one.
    /// </summary>
    private AuthService()
    {
    }

    public static AuthService Instance { get; } = new();

    /// <summary>
    /// Why the last failed sign-in failed, when there is a wording worth showing.
    /// Null for a plain wrong password or username.
    /// </summary>
    public string? LastLoginFailure { get; private set; }

    public async Task<CurrentUser?> LoginAsync(string username, string password)
    {
        // Yield once so the caller gets control back before the work runs.
        await Task.Yield();
        return Login(username, password);
    }

    public async Task<CurrentUser?> LoginAsync(string username, string password, string? code, bool rememberThisPc)
    {
        await Task.Yield();
        return Login(username, password, code, rememberThisPc);
    }

    public CurrentUser? Login(string username, string password) =>
        Login(username, password, null, false);

    /// <summary>
    /// Try to sign in. Returns the signed-in user, or null when the sign-in
    /// was refused or needs a further step.
    /// </summary>
    public CurrentUser? Login(string username, string password, string? code, bool rememberThisPc) =>
        Attempt(username, password, code, rememberThisPc).User;

    /// <summary>
    /// Check the name and password and stop there, with no session opened.
    /// </summary>
    public SecondSignInAttempt CheckPassword(string? username, string? password)
    {
        // Cleared first so a message from an earlier attempt never shows for this one.
        LastLoginFailure = null;
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            return new SecondSignInAttempt { Message = Strings.Password_Invalid };

        var users = new UsersDatabase();
        var found = users.ValidateLogin(username, password, GetLocalIdentifier(), false);
        if (found is null)
        {
            LastLoginFailure = users.LoginFailureMessage;
            return new SecondSignInAttempt
            {
                Message = string.IsNullOrWhiteSpace(LastLoginFailure)
                    ? Strings.Password_Invalid : LastLoginFailure
            };
        }

        return new SecondSignInAttempt
        {
            Action = SecondSignInAction.Allow,
            UserId = found.Value.UserId,
            Username = found.Value.Username
        };
    }

    /// <summary>
    /// Check the name and password, and when a second step is needed check the code too.
    /// A result carries why it was refused, so the window can say so, or asks for
    /// the code or for the second step to be set up.
    /// </summary>
    public SecondSignInAttempt Attempt(string? username, string? password, string? code, bool rememberThisPc)
    {
        LastLoginFailure = null;
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            return new SecondSignInAttempt { Message = Strings.Password_Invalid };

        // Read once so the whole attempt uses one kiosk answer.
        bool kioskMode = KioskModeOn();
        var users = new UsersDatabase();
        string ip = GetLocalIdentifier();

        var user = users.ValidateLogin(username, password, ip, false);

        if (user is null)
        {
            LastLoginFailure = users.LoginFailureMessage;
            return new SecondSignInAttempt
            {
                Message = string.IsNullOrWhiteSpace(LastLoginFailure)
                    ? Strings.Password_Invalid : LastLoginFailure
            };
        }

        // The demo church's database signs in on the password alone.
        bool passwordAccount = DemoChurchSeed.OpenDatabaseIsTheDemoChurch();
        // The demo database skips every second-step rule and never remembers the PC.
        if (passwordAccount)
            return OpenSession(user.Value, ip, rememberThisPc: false);

        var rules = new SecondSignInDatabase();
        var rule = rules.Load(user.Value.UserId);

        // With no rule row, the password is right yet no session is opened.
        if (rule is null)
        {
            // Without the second-step settings the sign-in is refused.
            LastLoginFailure = Strings.Login_SecondStepUnavailable;
            return new SecondSignInAttempt
            {
                UserId = user.Value.UserId,
                Username = user.Value.Username,
                Message = LastLoginFailure
            };
        }

        if (rule.KeyMissing)
        {
            LastLoginFailure = Strings.Get("Login_SecondStepSecretMissing");
            return new SecondSignInAttempt
            {
                UserId = user.Value.UserId,
                Username = user.Value.Username,
                Message = LastLoginFailure
            };
        }

        // A kiosk is never treated as a remembered PC, whatever the database says.
        bool trustedDevice = false;
        if (!kioskMode)
        {
            // The flag in the database is only worth anything when this PC's copy of the secret matches it
            string? secret = TrustedDeviceFile.ReadToken(user.Value.UserId);
            trustedDevice = rules.TrustedDeviceMatches(user.Value.UserId, secret);
        }
        var place = kioskMode ? SignInPlace.Kiosk : SignInPlace.App;
        int graceDays = SignInSecurityDatabase.Load().GraceDays;
        // Local time for the grace period; codes below are checked against UTC.
        var when = DateTime.Now;
        var requirement = SecondSignInPolicy.Requirement(
            rule.Required, rule.TotpConfirmed, rule.GraceStarted, when,
            trustedDevice, place, graceDays);

        int daysLeft = SignInSecuritySettings.DaysLeft(rule.GraceStarted, when, graceDays);

        if (requirement == SecondSignInAction.Allow)
        {
            // The grace period starts on the first sign-in that needs it.
            if (rule.Required && !rule.TotpConfirmed && rule.GraceStarted is null)
                rules.StartGrace(user.Value.UserId);

            // Only a finished setup may remember this PC, and a kiosk never does.
            var opened = OpenSession(user.Value, ip,
                rememberThisPc && rule.TotpConfirmed && !kioskMode);

            // While the grace period runs, offer to set up the second step.
            if (rule.Required && !rule.TotpConfirmed && !kioskMode && daysLeft > 0)
                return new SecondSignInAttempt
                {
                    User = opened.User,
                    Action = SecondSignInAction.Allow,
                    UserId = user.Value.UserId,
                    Username = user.Value.Username,
                    OfferSetup = true,
                    GraceDaysLeft = daysLeft
                };
            return opened;
        }

        if (requirement == SecondSignInAction.MustSetUp)
        {
            // Starting the grace here too means being sent to setup also begins the countdown.
            if (rule.Required && !rule.TotpConfirmed && rule.GraceStarted is null)
                rules.StartGrace(user.Value.UserId);

            string mustSetUp = kioskMode
                ? Strings.Login_KioskMustSetUp : Strings.Login_MustSetUp;
            LastLoginFailure = mustSetUp;
            return new SecondSignInAttempt
            {
                Action = SecondSignInAction.MustSetUp,
                UserId = user.Value.UserId,
                Username = user.Value.Username,
                Message = mustSetUp
            };
        }

        bool emailAllowed = rule.EmailEnabled &&
            SecondSignInPolicy.AllowEmailCode(rule.RoleName, rule.IsAdmin, place);

        var kind = SecondSignInMatcher.Match(
            code, rule.Secret, DateTime.UtcNow, rule.RecoveryHashes,
            rule.TextHash, rule.TextExpiresUtc, rule.EmailHash, rule.EmailExpiresUtc,
            emailAllowed);

        if (kind == SecondSignInCodeKind.None)
        {
            // Only some kinds of code count as a wrong try; the rest just ask for the code again
            // without touching the lockout count.
            bool counts = LoginLockout.CountsAsFailedCode(code);
            if (counts)
            {
                // A non-empty reply is the lockout wording and is shown instead of the plain
                // wrong-code text.
                string failure = users.NoteFailedAttempt(user.Value.UserId);
                string message = string.IsNullOrWhiteSpace(failure)
                    ? Strings.Login_CodeWrong : failure;
                LastLoginFailure = message;
                return new SecondSignInAttempt
                {
                    Action = SecondSignInAction.AskForCode,
                    UserId = user.Value.UserId,
                    Username = user.Value.Username,
                    Message = message,
                    CodeMissing = false
                };
            }
            return new SecondSignInAttempt
            {
                Action = SecondSignInAction.AskForCode,
                UserId = user.Value.UserId,
                Username = user.Value.Username,
                Message = Strings.Login_CodeRequired,
                CodeMissing = true
            };
        }

        // Recovery, text and email codes are each used up so they cannot be used twice; an
        // authenticator code is not consumed here.
        if (kind == SecondSignInCodeKind.Recovery)
            rules.ConsumeRecovery(user.Value.UserId, code!);
        else if (kind == SecondSignInCodeKind.Text)
            rules.ConsumeOneTime(user.Value.UserId, "text");
        else if (kind == SecondSignInCodeKind.Email)
            rules.ConsumeOneTime(user.Value.UserId, "email");

        // A kiosk is shared, so it is never remembered.
        return OpenSession(user.Value, ip, rememberThisPc && !kioskMode);
    }

    /// <summary>
    /// Forget that this PC was remembered for the user.
    /// </summary>
    public void EndRememberedPc(int userId) => new SecondSignInDatabase().ForgetThisPc(userId);

    /// <summary>
    /// Finishes a sign-in that started the second-step setup: the first code was
    /// accepted, so the person is signed in without being asked for a code again.
    /// </summary>
    public CurrentUser? FinishAfterSetup(int userId, bool rememberThisPc)
    {
        // A user gone since the setup began gets no session.
        var user = new UsersDatabase().GetUserById(userId);
        if (user is null)
            return null;

        bool kioskMode = KioskModeOn();
        // No code is checked here; callers reach this only after the setup accepted a first code.
        var opened = OpenSession(user.Value, GetLocalIdentifier(), rememberThisPc && !kioskMode);
        return opened.User;
    }

    /// <summary>
    /// Opens the session once the decision has been made, the same way for every
    /// route through.
    /// </summary>
    private SecondSignInAttempt OpenSession(
        UsersDatabase.User user, string ip, bool rememberThisPc)
    {
        new UsersDatabase().FinishSuccessfulLogin(user.UserId, ip);
        // Remembering is checked once more against the current kiosk and office settings, so a
        // change made during sign-in still counts.
        if (rememberThisPc && SecondSignInPolicy.ShowRememberThisPc(
            KioskModeOn(), true, OfficePcOn()))
            new SecondSignInDatabase().RememberThisPc(user.UserId);

        var built = BuildCurrentUser(user);
        // The session user is set before reminders are sent, so they run for the signed-in person.
        UserContext.Set(built);
        LastLoginFailure = null;
        SecondSignInReminders.SendDueInBackground();
        return new SecondSignInAttempt
        {
            User = built,
            Action = SecondSignInAction.Allow,
            UserId = user.UserId,
            Username = user.Username
        };
    }

    private static CurrentUser BuildCurrentUser(UsersDatabase.User user)
    {
        var rolesDb = new RolesDatabase();
        int? roleId = user.RoleId;
        string roleName = string.Empty;
        bool isAdmin = false;
        IReadOnlyList<UserManagerViewModel.ModulePermissionItem> grantedPermissions = [];

        // A missing role id, or one that no longer exists, leaves no role, no admin and no
        // modules.
        if (roleId is not null)
        {
            var role = rolesDb.GetRoleById(roleId.Value);
            if (role is not null)
            {
                roleName = role.Value.Name;
                isAdmin = role.Value.IsAdmin;
                grantedPermissions = rolesDb.GetModulePermissionsForRole(roleId.Value);
            }
        }

        // Developer access comes from the user's own flag or from any other grant source.
        bool grantedByDatabase = user.IsDeveloper;
        bool grantedDev = DeveloperGrantSources.Grants(user.Username,
            out bool grantedByChurchName, out bool grantedByGrokAccount);
        // Either source is enough; a grant is logged with which sources gave it.
        bool isDeveloper = grantedByDatabase || grantedDev;
        if (isDeveloper)
        {
            DeveloperGrantSources.LogGrant(user.Username,
                grantedByDatabase, grantedByChurchName, grantedByGrokAccount);
        }
        return new CurrentUser(
            userId: user.UserId,
            personId: user.PersonId,
            username: user.Username,
            roleId: roleId,
            roleName: roleName,
            isAdmin: isAdmin,
            moduleUpdatePermissions: grantedPermissions,
            mustChangePassword: user.MustChangePassword,
            isDeveloper: isDeveloper,
            grokAccount: user.GrokAccount);
    }

    // A setting that cannot be read counts as off, so sign-in still works.
    private static bool KioskModeOn()
    {
        try { return Properties.Settings.Default.KioskMode; }
        catch (Exception) { return false; }
    }

    private static bool OfficePcOn()
    {
        try { return Properties.Settings.Default.StaffOfficePc; }
        catch (Exception) { return false; }
    }

    private static string GetLocalIdentifier()
    {
        try
        {
            return Dns.GetHostName();
        }
        catch
        {
            // Stands in for the host name when it cannot be read, so sign-in still records
            // something.
            return "127.0.0.1";
        }
    }
}
