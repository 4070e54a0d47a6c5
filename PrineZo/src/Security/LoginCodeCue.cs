namespace PrineZo.Security;

/// <summary>
/// When the login form asks for the second sign-in code.
/// </summary>
public static class LoginCodeCue
{
    /// <summary>How long a matched password is kept while the code is awaited.</summary>
    public const int KeepPasswordMilliseconds = 60_000;

    /// <summary>Long enough for any code sent to a phone, short enough to be nothing else.</summary>
    public const int MaxCodeLength = 16;

    /// <summary>Two-step sign-in is on when it is required or the person has enrolled.</summary>
    public static bool TwoStepEnabled(bool required, bool enrolled) => required || enrolled;

    // A code longer than the limit is refused here.
    public static bool Fits(string? code) => code is null || code.Length <= MaxCodeLength;

    /// <summary>
    /// The code field is highlighted when a password is typed, no code is typed yet,
    /// and two-step sign-in is not known to be off.
    /// </summary>
    public static bool Highlight(bool passwordTyped, bool codeEmpty, bool? twoStepEnabled) =>
        passwordTyped && codeEmpty && twoStepEnabled != false;

    /// <summary>
    /// The field is shown only while a code is awaited, whatever the highlight rule says.
    /// </summary>
    public static bool ShowCodeField(bool awaitingCode) => awaitingCode;

    /// The setup button is offered only after the password matched an account that needs setting up, and never on a kiosk.
    public static bool ShowSetupButton(bool passwordMatchedNeedsSetup, bool kiosk) =>
        passwordMatchedNeedsSetup && !kiosk;

    /// <summary>
    /// Whether the code prompt shows: always after an error or on a retry, always when
    /// two-step sign-in is on, and otherwise as <see cref="Highlight"/> says.
    /// </summary>
    public static bool ShowCodePrompt(bool passwordTyped, bool codeEmpty, bool? twoStepEnabled,
        bool retrying, bool hasError)
    {
        // An error or a retry always shows the prompt, even when two-step sign-in is known to be
        // off.
        if (hasError || retrying) return true;
        if (twoStepEnabled == true) return true;
        // A null setting is treated as possibly on, so the field is highlighted when unknown.
        return Highlight(passwordTyped, codeEmpty, twoStepEnabled);
    }

    /// <summary>
    /// A wrong code is cleared for a second try while the matched password is kept.
    /// </summary>
    public static bool ClearCodeForRetry(bool passwordMatched, SecondSignInAction action, bool codeMissing) =>
        KeepPassword(passwordMatched, action) && !codeMissing;

    /// <summary>
    /// After signing out, the code is asked for again whenever two-step sign-in is on.
    /// </summary>
    public static bool CodeRequiredAfterSignOut(bool twoStepEnabled) => twoStepEnabled;

    /// <summary>
    /// The password is kept when it matched and the code is being asked for.
    /// </summary>
    public static bool KeepPassword(bool passwordMatched, SecondSignInAction action) =>
        passwordMatched && action == SecondSignInAction.AskForCode;

    /// <summary>Enter in the password box moves to the code box when that box is shown and empty.</summary>
    public static bool EnterMovesToCode(bool passwordBox, bool codeEmpty, bool codeVisible) =>
        passwordBox && codeEmpty && codeVisible;
}
