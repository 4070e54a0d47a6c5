namespace PrineZo.Security;

/// <summary>
/// Too many wrong tries in a row and the account's sign-in is closed for a while.
/// The count and the moment the lockout ends are stored against the account.
/// </summary>
public static class LoginLockout
{
    /// <summary>Wrong tries allowed before the lockout sets in, counted against the account.</summary>
    public const int AttemptLimit = 5;

    /// <summary>How long the sign-in page is closed, starting on the fifth wrong try.</summary>
    public const int Minutes = 30;

    /// <summary>A typed code counts as a failed try; an empty one does not.</summary>
    public static bool CountsAsFailedCode(string code) => !string.IsNullOrWhiteSpace(code);

    /// <summary>
    /// A local time is converted to UTC; any other time is taken as UTC already.
    /// </summary>
    public static DateTime AsUtc(DateTime stored) =>
        stored.Kind == DateTimeKind.Local ? stored.ToUniversalTime() : DateTime.SpecifyKind(stored, DateTimeKind.Utc);

    /// <summary>
    /// A null stored value means no lockout has been set.
    /// </summary>
    public static DateTime? FromDatabase(DateTime? stored) => stored is null ? null : AsUtc(stored.Value);

    /// <summary>
    /// Still locked out at <paramref name="utcNow"/>?
    /// </summary>
    public static bool IsActive(DateTime? lockoutUntilUtc, DateTime utcNow) =>
        lockoutUntilUtc is { } until && AsUtc(until) > AsUtc(utcNow);

    /// <summary>
    /// <b>Wrong tries do not restart the clock</b> while a lockout is active.
    /// </summary>
    public static bool ExtendsActiveLock() => false;

    /// <summary>
    /// The lock length is clamped through the settings rules, so a value out of range is never used
    /// as it stands.
    /// </summary>
    public static DateTime UnlockAt(DateTime utcNow) => UnlockAt(utcNow, Minutes);
    public static DateTime UnlockAt(DateTime utcNow, int lockMinutes) =>
        AsUtc(utcNow).AddMinutes(SignInSecuritySettings.ClampLockMinutes(lockMinutes));

    /// <summary>
    /// What a failed sign-in does to the count, and the moment the account is locked until.
    /// The failure that reaches the limit is the one that starts the lockout.
    /// </summary>
    public static Failure RecordFailure(int attempts, DateTime? lockoutUntilUtc, DateTime utcNow) =>
        RecordFailure(attempts, lockoutUntilUtc, utcNow,
            AttemptLimit, Minutes);

    public static Failure RecordFailure(int attempts, DateTime? lockoutUntilUtc, DateTime utcNow,
        int attemptLimit, int lockMinutes)
    {
        // The limit is clamped the same way, so a limit of 0 or below cannot lock on every try.
        int tries = SignInSecuritySettings.ClampWrongTries(attemptLimit);
        DateTime now = AsUtc(utcNow);
        // A try during an active lockout changes nothing and writes nothing, so the unlock time
        // stays where it was.
        if (IsActive(lockoutUntilUtc, now))
            return new Failure { Attempts = attempts, LockoutUntilUtc = AsUtc(lockoutUntilUtc!.Value), Locked = true, Write = false };

        // The count starts again after an expired lockout, or when it already reached the limit.
        bool expired = lockoutUntilUtc is not null || attempts >= tries;
        // Any stored lockout time here has already passed, so the count starts again at 1.
        // Example: 4 earlier tries and no lockout give 5, which reaches the limit and locks for 30
        // minutes.
        int count = (expired ? 0 : attempts) + 1;
        if (count >= tries)
            return new Failure { Attempts = count, LockoutUntilUtc = UnlockAt(now, lockMinutes), Locked = true, Write = true };
        return new Failure { Attempts = count, LockoutUntilUtc = null, Locked = false, Write = true };
    }

    /// <summary>
    /// Formats with the current culture a clock text that has already been prepared.
    /// </summary>
    public static string Sentence(string unlockClock) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Login_LockedUntil, unlockClock);

    /// <summary>
    /// The line under the sign-in box, giving the unlock time in the person's own culture and time zone.
    /// </summary>
    public static string Message(DateTime lockoutUntilUtc) =>
        Message(lockoutUntilUtc, System.Globalization.CultureInfo.CurrentCulture, TimeZoneInfo.Local);

    public static string Message(DateTime lockoutUntilUtc, System.Globalization.CultureInfo culture) =>
        Message(lockoutUntilUtc, culture, TimeZoneInfo.Local);

    public static string Message(DateTime lockoutUntilUtc, System.Globalization.CultureInfo culture,
        TimeZoneInfo zone)
    {
        // The stored time is turned to UTC first, so a local stored value is not shifted twice.
        DateTime local = TimeZoneInfo.ConvertTimeFromUtc(AsUtc(lockoutUntilUtc), zone);
        string clock = local.ToString("t", culture);
        return string.Format(culture, Strings.Login_LockedUntil, clock);
    }

    /// <summary>
    /// Write is false only when a lockout was already active and nothing should be stored.
    /// </summary>
    public readonly struct Failure
    {
        public int Attempts { get; init; }
        public DateTime? LockoutUntilUtc { get; init; }
        public bool Locked { get; init; }
        public bool Write { get; init; }
    }
}
