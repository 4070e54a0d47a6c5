/*
 * Decides two things for a kiosk sign-in: whether the second sign-in step lets the person through,
 * and whether the locked login form may be closed. KioskSecondSignIn.Evaluate asks
 * SecondSignInPolicy.Requirement what the kiosk demands. It calls SecondSignInMatcher only when
 * the answer is neither Allow nor MustSetUp. KioskExitPolicy turns the role flags into one lock
 * flag, which then drives both ShowExit and BlockUserClose.
 */
using System.Windows.Forms;

namespace PrineZo.Security;

/// <summary>
/// One person's stored second sign-in data. Evaluate reads Required, TotpConfirmed, GraceStarted,
/// Secret, RecoveryHashes, TextHash and TextExpiresUtc. It does not read the other members.
/// </summary>
public sealed record SecondSignInState
{
    public int UserId { get; init; }
    public string RoleName { get; init; } = string.Empty;
    public bool IsAdmin { get; init; }
    public bool Required { get; init; }
    public bool TotpConfirmed { get; init; }
    public string Secret { get; init; } = string.Empty;
    public bool SmsEnabled { get; init; }
    public bool EmailEnabled { get; init; }
    public DateTime? GraceStarted { get; init; }
    public bool Day7Sent { get; init; }
    public bool Day12Sent { get; init; }
    public string Email { get; init; } = string.Empty;
    public string Phone { get; init; } = string.Empty;
    public string TextHash { get; init; } = string.Empty;
    public DateTime? TextExpiresUtc { get; init; }
    public string EmailHash { get; init; } = string.Empty;
    public DateTime? EmailExpiresUtc { get; init; }
    public IReadOnlyList<string> RecoveryHashes { get; init; } = Array.Empty<string>();
    public bool KeyMissing { get; init; }
}

public sealed class KioskSecondSignInResult
{
    public bool Allowed { get; init; }
    public bool MustSetUp { get; init; }
    public SecondSignInCodeKind Used { get; init; }
    public string Message { get; init; } = string.Empty;
}

public static class KioskSecondSignIn
{
    public static KioskSecondSignInResult Evaluate(SecondSignInState state, string code,
        DateTime localNow, DateTime utcNow, int graceDays = 14)
    {
        if (state == null)
            return new KioskSecondSignInResult { Message = "LorleVel could not check the second sign-in step." };

        // The place is fixed as Kiosk, so the kiosk rule applies whatever the caller's PC.
        SecondSignInAction action = SecondSignInPolicy.Requirement(
            state.Required, state.TotpConfirmed, state.GraceStarted, localNow, false,
            SignInPlace.Kiosk, graceDays);
        if (action == SecondSignInAction.Allow)
            return new KioskSecondSignInResult { Allowed = true };
        if (action == SecondSignInAction.MustSetUp)
            return new KioskSecondSignInResult
            {
                MustSetUp = true,
                Message = "Set up two-factor sign-in on an office PC, your own PC, or the church website before signing in here, or contact an administrator.",
            };

        // The email hash and its expiry in state are not passed. Null is given in their places.
        SecondSignInCodeKind used = SecondSignInMatcher.Match(
            code, state.Secret, utcNow, state.RecoveryHashes, state.TextHash,
            state.TextExpiresUtc, null, null, false);
        // An empty code and a wrong code both leave Allowed false. Only the message differs.
        if (used == SecondSignInCodeKind.None)
            return new KioskSecondSignInResult
            {
                Message = string.IsNullOrWhiteSpace(code)
                    ? "Type the code from your authenticator app."
                    : "That code was not accepted."
            };
        return new KioskSecondSignInResult { Allowed = true, Used = used };
    }
}

/// <summary>
/// The rule the login form's X follows on a locked kiosk or display PC: while the
/// lock is on, only an administrator may close it.
/// </summary>
public static class KioskExitPolicy
{
    public static bool LockIsOn(bool kioskMode, bool kioskRole, bool calendarRole) =>
        LockIsOn(kioskMode, kioskRole, calendarRole, false);

    /// <summary>
    /// The lock is on when any one of the four flags is true. The three-argument overload passes
    /// false for presentation.
    /// </summary>
    public static bool LockIsOn(bool kioskMode, bool kioskRole, bool calendarRole,
        bool presentationRole) =>
        kioskMode || kioskRole || calendarRole || presentationRole;

    public static bool ShowExit(bool lockIsOn, bool isAdministrator) =>
        !lockIsOn || isAdministrator;

    public static bool BlockUserClose(bool lockIsOn, bool isAdministrator, CloseReason reason) =>
        BlockUserClose(lockIsOn, isAdministrator, (int)reason);

    public static bool BlockUserClose(bool lockIsOn, bool isAdministrator, int closeReason)
    {
        // With the lock off, or for an administrator, nothing is ever blocked.
        if (!lockIsOn || isAdministrator) return false;
        // Only UserClosing and None are blocked. For example, with the lock on and a
        // non-administrator, TaskManagerClosing or WindowsShutDown returns false, so the form
        // still closes.
        return closeReason == (int)CloseReason.UserClosing || closeReason == (int)CloseReason.None;
    }
}
