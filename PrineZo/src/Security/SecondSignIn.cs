/*
 * Provides the building blocks for the second sign-in step and for first-time sign-in passwords,
 * as static helpers and small init-only data classes. A typed code goes to SecondSignInMatcher,
 * which tries an authenticator code, then an unexpired texted or emailed six-digit code, then the
 * hashes of unused recovery codes. It compares hashes in fixed time. SecondSignInPolicy decides
 * from role, enrollment, grace period, device and place whether a sign-in is allowed, needs setup
 * or needs a code, and SecondSignInReminders mails grace-period reminders in the background.
 * SecondSignInCipher seals text with AES-GCM under the 32-byte key that SecondSignInKey derives,
 * and SignInSecuritySettings clamps each tunable limit into a fixed range before it is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MySqlConnector;

namespace PrineZo.Security;

/// <summary>
/// Result of one sign-in attempt. A UserId of 0 or below means the password did not match, whatever
/// the other fields hold.
/// </summary>
public sealed class SecondSignInAttempt
{
    public CurrentUser? User            { get; init; }
    public SecondSignInAction Action    { get; init; }
    public int UserId                   { get; init; }
    public string Message               { get; init; } = string.Empty;
    public string Username              { get; init; } = string.Empty;
    public bool PasswordMatched         => UserId > 0;
    public bool CodeMissing             { get; init; }
    public bool OfferSetup              { get; init; }
    public int GraceDaysLeft            { get; init; }
}
/// <summary>
/// Output layout is base64 of a 12-byte nonce, then a 16-byte tag, then the ciphertext, and Open
/// splits it back at those offsets. A 5-byte plain text becomes 33 bytes, which is 44 base64
/// characters.
/// </summary>
public static class SecondSignInCipher
{
    public static string Seal(string plain, byte[] key)
    {
        // A fresh random nonce on every call means sealing the same text twice gives different
        // output, and GCM needs a nonce that is never reused under one key.
        byte[] nonce = RandomNumberGenerator.GetBytes(12);
        // A null plain text is sealed as empty, which yields a 28-byte blob holding only nonce and
        // tag.
        byte[] message = Encoding.UTF8.GetBytes(plain ?? string.Empty);
        byte[] sealed0 = new byte[message.Length];
        byte[] mark = new byte[16];

        // Seal does not check the key itself, so a key length that AesGcm rejects throws here
        // instead of returning empty the way Open does.
        using (var aes = new AesGcm(key, 16))
            aes.Encrypt(nonce, message, sealed0, mark);

        byte[] all = new byte[nonce.Length + mark.Length + sealed0.Length];
        Buffer.BlockCopy(nonce, 0, all, 0, nonce.Length);
        Buffer.BlockCopy(mark, 0, all, nonce.Length, mark.Length);
        Buffer.BlockCopy(sealed0, 0, all, nonce.Length + mark.Length, sealed0.Length);
        // Wipes the UTF-8 copy of the plain text once it has been sealed.
        CryptographicOperations.ZeroMemory(message);
        return Convert.ToBase64String(all);
    }

    public static string Open(string? packed, byte[] key)
    {
        // Each failure returns an empty string, so a caller cannot tell a failure from a sealed
        // empty text. The key must be exactly 32 bytes, which is what SecondSignInKey.Derive
        // produces for a non-blank secret.
        if (string.IsNullOrWhiteSpace(packed) || key == null || key.Length != 32)
            return string.Empty;

        byte[] all;
        try { all = Convert.FromBase64String(packed); }
        catch (FormatException) { return string.Empty; }

        // 28 bytes is nonce plus tag. A blob of exactly 28 bytes has empty ciphertext and opens to
        // an empty string.
        if (all.Length < 12 + 16)
            return string.Empty;

        byte[] nonce = all.AsSpan(0, 12).ToArray();
        byte[] mark = all.AsSpan(12, 16).ToArray();
        byte[] sealed0 = all.AsSpan(12 + 16).ToArray();
        byte[] plain = new byte[sealed0.Length];
        try
        {
            using var aes = new AesGcm(key, 16);
            // Decrypt checks the tag first, so a wrong key or any changed byte throws
            // CryptographicException, and the catch below turns that into an empty result.
            aes.Decrypt(nonce, sealed0, mark, plain);
            return Encoding.UTF8.GetString(plain);
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
        finally
        {
            // Runs after the return string has been built, so only the byte copy of the plain text
            // is wiped.
            CryptographicOperations.ZeroMemory(plain);
        }
    }
}
/// <summary>
/// Recovery codes are made from a 32-character alphabet that leaves out I, O, 0 and 1. With 8
/// characters per code, each code carries 40 random bits.
/// </summary>
public static class RecoveryCodes
{
    const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    public const int Count = 8;

    /// <summary>
    /// Makes Count fresh codes and does not check them for duplicates.
    /// </summary>
    public static IReadOnlyList<string> Create()
    {
        var result = new List<string>(Count);
        for (int i = 0; i < Count; i++)
            result.Add(One());
        return result;
    }

    /// <summary>
    /// Normalizes before hashing, so "abcd-efgh", "ABCD EFGH" and "ABCDEFGH" give the same
    /// lowercase 64-character SHA-256 hex. Input that normalizes to nothing gives an empty string,
    /// which the matcher treats as no guess.
    /// </summary>
    public static string Hash(string code)
    {
        string key = Normalize(code);
        if (key.Length == 0)
            return string.Empty;
        byte[] bytes = Encoding.UTF8.GetBytes(key);
        byte[] digest = SHA256.HashData(bytes);
        return Convert.ToHexString(digest).ToLowerInvariant();
    }

    /// <summary>
    /// Upper-cases the input and keeps only ASCII A–Z and 0–9, so hyphens, spaces and any non-ASCII
    /// characters are dropped.
    /// </summary>
    public static string Normalize(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return string.Empty;
        var sb = new StringBuilder(code.Length);
        foreach (char ch in code.Trim().ToUpperInvariant())
            if ((ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9'))
                sb.Append(ch);
        return sb.ToString();
    }

    /// <summary>
    /// GetInt32 draws each character uniformly from the alphabet, and a hyphen goes after the
    /// fourth character, giving the form XXXX-XXXX.
    /// </summary>
    static string One()
    {
        var chars = new char[8];
        for (int i = 0; i < chars.Length; i++)
            chars[i] = Alphabet[RandomNumberGenerator.GetInt32(Alphabet.Length)];
        return new string(chars, 0, 4) + "-" + new string(chars, 4, 4);
    }
}
public static class OneTimeSignInCode
{
    /// <summary>
    /// Draws a uniform number from 0 to 999999 and left-pads it to six digits, so 4217 becomes
    /// "004217".
    /// </summary>
    public static string Create() =>
        RandomNumberGenerator.GetInt32(0, 1_000_000)
            .ToString("D6", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Hashes only the digits, so "123 456" and "123-456" hash the same as "123456". The count of
    /// digits is not checked.
    /// </summary>
    public static string Hash(string? code)
    {
        string digits = Digits(code);
        if (digits.Length == 0)
            return string.Empty;
        byte[] bytes = Encoding.UTF8.GetBytes(digits);
        byte[] digest = SHA256.HashData(bytes);
        return Convert.ToHexString(digest).ToLowerInvariant();
    }

    /// <summary>
    /// Returns false when there is no stored hash, no expiry, or the current time is past the
    /// expiry. The expiry instant itself still counts as valid. A guess with no digits hashes to
    /// empty and fails the length check.
    /// </summary>
    public static bool Matches(string? code, string? storedHash, DateTime? expiresUtc, DateTime utcNow)
    {
        if (string.IsNullOrWhiteSpace(storedHash) || !expiresUtc.HasValue || utcNow > expiresUtc.Value)
            return false;
        string guess = Hash(code);
        if (guess.Length != storedHash.Length)
            return false;
        byte[] a = Encoding.UTF8.GetBytes(guess);
        byte[] b = Encoding.UTF8.GetBytes(storedHash.Trim().ToLowerInvariant());
        // Both sides are lowercase hex, and FixedTimeEquals takes the same time however many
        // leading characters agree.
        return CryptographicOperations.FixedTimeEquals(a, b);
    }

    static string Digits(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return string.Empty;
        var sb = new StringBuilder(code.Length);
        foreach (char ch in code)
            if (ch >= '0' && ch <= '9')
                sb.Append(ch);
        return sb.ToString();
    }
}
/// <summary>
/// Checks in a fixed order and the first hit wins: authenticator, then texted code, then emailed
/// code, then recovery hashes. It returns None when nothing matches.
/// </summary>
public static class SecondSignInMatcher
{
    public static SecondSignInCodeKind Match(
        string? code, string? totpSecret, DateTime utcNow,
        IEnumerable<string>? unusedRecoveryHashes,
        string? textHash, DateTime? textExpiresUtc,
        string? emailHash, DateTime? emailExpiresUtc, bool emailAllowed)
    {
        if (TotpAuthenticator.Verify(totpSecret, code, utcNow))
            return SecondSignInCodeKind.Totp;

        if (OneTimeSignInCode.Matches(code, textHash, textExpiresUtc, utcNow))
            return SecondSignInCodeKind.Text;

        // Emailed codes count only when the caller allows them, for example via
        // SecondSignInPolicy.AllowEmailCode.
        if (emailAllowed && OneTimeSignInCode.Matches(code, emailHash, emailExpiresUtc, utcNow))
            return SecondSignInCodeKind.Email;

        string guess = RecoveryCodes.Hash(code);
        // A null hash list, or a code that normalizes to nothing, skips the recovery check.
        if (guess.Length > 0 && unusedRecoveryHashes != null)
        {
            byte[] a = Encoding.UTF8.GetBytes(guess);
            // Each comparison runs in fixed time, but the loop stops at the first match. Blank
            // stored entries are skipped, and stored values are trimmed and lowercased to line up
            // with RecoveryCodes.Hash.
            foreach (string stored in unusedRecoveryHashes)
            {
                if (string.IsNullOrWhiteSpace(stored))
                    continue;
                byte[] b = Encoding.UTF8.GetBytes(stored.Trim().ToLowerInvariant());
                if (CryptographicOperations.FixedTimeEquals(a, b))
                    return SecondSignInCodeKind.Recovery;
            }
        }
        return SecondSignInCodeKind.None;
    }
}
/// <summary>
/// SaltText and InfoText feed every derived key. Changing either one gives a different key from the
/// same secret, and values sealed under the old key then open to empty.
/// </summary>
public static class SecondSignInKey
{
    public const string SaltText = "LorleVel";
    public const string InfoText = "LorleVel-second-step-v1";

    /// <summary>
    /// 32 random bytes, base64-encoded into 44 characters.
    /// </summary>
    public static string CreateSecret() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

    /// <summary>
    /// HKDF-SHA256 with a fixed salt and info, so the same trimmed secret always yields the same
    /// 32-byte key. A blank secret returns an empty array, which Open rejects.
    /// </summary>
    public static byte[] Derive(string churchSecret)
    {
        string secret = (churchSecret ?? string.Empty).Trim();
        if (secret.Length == 0)
            return Array.Empty<byte>();

        byte[] secretBytes = Encoding.UTF8.GetBytes(secret);
        byte[] salt = Encoding.UTF8.GetBytes(SaltText);
        byte[] info = Encoding.UTF8.GetBytes(InfoText);
        return HKDF.DeriveKey(HashAlgorithmName.SHA256, secretBytes, outputLength: 32, salt: salt, info: info);
    }
}
public static class SecondSignInPolicy
{
    public const string PermissionKey = "SecondSignIn";
    public const int GraceDays = 14;
    public const int FirstReminderDay = 7;
    public const int SecondReminderDay = 12;
    public const int TrustedDeviceDays = 30;
    public const int CodeMinutes = 10;

    public const int ManagersRequired = 2;

    /// <summary>
    /// Admin status wins. Otherwise the check is a case-insensitive substring match, so
    /// "Administrator", "Office Staff" and "Assistant Pastor" all count.
    /// </summary>
    public static bool IsStaffLike(string? roleName, bool isAdmin)
    {
        if (isAdmin)
            return true;
        if (string.IsNullOrWhiteSpace(roleName))
            return false;
        string r = roleName.Trim();
        return r.Contains("admin", StringComparison.OrdinalIgnoreCase)
            || r.Contains("staff", StringComparison.OrdinalIgnoreCase)
            || r.Contains("pastor", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Staff-like roles are ruled out first, so "Staff Member" is not a member role even though it
    /// contains "member".
    /// </summary>
    public static bool IsMemberRole(string? roleName, bool isAdmin)
    {
        if (IsStaffLike(roleName, isAdmin))
            return false;
        if (string.IsNullOrWhiteSpace(roleName))
            return false;
        return roleName.Contains("member", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Requiring the second step by default needs at least ManagersRequired (2) user-management
    /// people. With only one, this is false even for an administrator.
    /// </summary>
    public static bool DefaultRequired(string? roleName, bool isAdmin, int userManagementPeople)
    {
        if (!CanTurnRequirementOn(userManagementPeople))
            return false;
        return IsStaffLike(roleName, isAdmin);
    }

    public static bool CanTurnRequirementOn(int userManagementPeople)
    {
        return userManagementPeople >= ManagersRequired;
    }

    /// <summary>
    /// Emailed codes are offered only to member roles signing in on the website.
    /// </summary>
    public static bool AllowEmailCode(string? roleName, bool isAdmin, SignInPlace place)
    {
        return place == SignInPlace.Website && IsMemberRole(roleName, isAdmin);
    }

    /// <summary>
    /// The text-code button needs Twilio configured and is never shown for website sign-ins.
    /// </summary>
    public static bool ShowTextCodeButton(bool twilioConfigured, SignInPlace place)
    {
        return twilioConfigured && place != SignInPlace.Website;
    }

    /// <summary>
    /// Never shown on a kiosk. When it is unknown whether this is a staff office PC, it is shown.
    /// Otherwise it is shown only on a staff office PC.
    /// </summary>
    public static bool ShowRememberThisPc(bool kioskPc, bool staffOfficePcKnown, bool staffOfficePc)
    {
        if (kioskPc)
            return false;
        if (!staffOfficePcKnown)
            return true;
        return staffOfficePc;
    }

    /// <summary>
    /// A trusted device skips the code only for an enrolled user and not on a kiosk. An enrolled
    /// user otherwise always gets AskForCode, whatever `required` says. An unenrolled, required
    /// user with grace clamped to 0 must set up at once. A grace that has not started allows
    /// sign-in. With 14 days starting Monday 09:00, sign-in is allowed until two weeks later at
    /// 09:00 and needs setup from then on.
    /// </summary>
    public static SecondSignInAction Requirement(
        bool required, bool enrolled,
        DateTime? graceStarted, DateTime now,
        bool trustedDevice, SignInPlace place, int graceDays = GraceDays)
    {
        if (enrolled && trustedDevice && place != SignInPlace.Kiosk)
            return SecondSignInAction.Allow;

        if (!enrolled)
        {
            if (!required)
                return SecondSignInAction.Allow;
            int days = SignInSecuritySettings.ClampGraceDays(graceDays);
            if (days <= 0)
                return SecondSignInAction.MustSetUp;
            if (!graceStarted.HasValue || now < graceStarted.Value.AddDays(days))
                return SecondSignInAction.Allow;
            return SecondSignInAction.MustSetUp;
        }

        return SecondSignInAction.AskForCode;
    }
    /// <summary>
    /// Returns 0 once the clamped grace period is over. With graceDays 10, the day-12 reminder is
    /// therefore never due. The day-12 check comes first, so at 13 elapsed days it returns 12 even
    /// if the day-7 reminder never went out. At 8.5 days with day 7 unsent, it returns 7. The
    /// literal 7 and 12 mirror FirstReminderDay and SecondReminderDay.
    /// </summary>
    public static int DueReminderDay(DateTime graceStarted, DateTime now,
        bool day7Sent, bool day12Sent, int graceDays = GraceDays)
    {
        double elapsed = (now - graceStarted).TotalDays;
        if (elapsed >= SignInSecuritySettings.ClampGraceDays(graceDays))
            return 0; //Over
        if (elapsed >= 12 && !day12Sent)
            return SecondReminderDay;
        if (elapsed >= 7 && elapsed < 12 && !day7Sent)
            return FirstReminderDay;
        return 0;
    }
}
public static class SecondSignInReminders
{
    public static void SendDueInBackground()
    {
        // Fire-and-forget: the task is not awaited, and SendDue logs its own exceptions.
        Task.Run(SendDue);
    }

    public static void SendDue()
    {
        try
        {
            var db = new SecondSignInDatabase();
            // Passes local time, not UTC.
            foreach (SecondSignInReminder due in db.DueReminders(DateTime.Now))
            {
                if (string.IsNullOrWhiteSpace(due.Email))
                    continue;

                // Any day other than SecondReminderDay gets the day-7 subject and body.
                string subject = due.Day == SecondSignInPolicy.SecondReminderDay
                    ? Strings.SecondStep_ReminderSubject12
                    : Strings.SecondStep_ReminderSubject7;
                string body = due.Day == SecondSignInPolicy.SecondReminderDay
                    ? Strings.SecondStep_ReminderBody12
                    : Strings.SecondStep_ReminderBody7;

                // Blocks on the async send. Through SendDueInBackground this runs on a thread-pool
                // thread.
                var outcome = VisitorWelcomeTransport.SendEmailAsync(
                    due.Email, subject, body, track: false).GetAwaiter().GetResult();
                // Marks the reminder sent only when the transport accepted it. A rejected send is
                // left unmarked.
                if (outcome.Accepted)
                    db.MarkReminderSent(due.UserId, due.Day);
            }
        }
        catch (Exception ex)
        {
            // One catch wraps the whole loop, so any exception ends the pass, and reminders after
            // the failing one are not tried in this call.
            SimpleFileLogger.LogError("A second-step reminder was not sent.", ex);
        }
    }
}
public static class SecurityInitializer
{
    /// <summary>
    /// Runs once before we let anyone sign in, so a brand-new church still has an Administrator.
    ///   1. Make sure the Administrator role and the bootstrap Administrator exist.
    ///   2. Make sure the benevolence table has the schema it needs.
    /// </summary>
    public static void SeedAdminIfNeeded()
    {
        var roles = new RolesDatabase();
        roles.EnsureAdminRoleAndBootstrapUser();
        PrineZoDatabase.Instance.EnsureBenevolenceSchema();
    }
}
public static class SharedSignIn
{
    /// <summary>
    /// bcrypt cost 12, which means 2^12 key-expansion rounds.
    /// </summary>
    public const int WorkFactor = 12;

    public const int MinimumLength = 8;

    public static string Hash(string password)
    {
        return BCrypt.Net.BCrypt.HashPassword(password, WorkFactor, false);
    }
    /// <summary>
    /// An empty password or blank hash returns false without calling bcrypt. A hash bcrypt cannot
    /// parse also returns false instead of throwing.
    /// </summary>
    public static bool Verify(string? password, string hash)
    {
        if (string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(hash))
            return false;

        try
        {
            return BCrypt.Net.BCrypt.Verify(password, hash, false, BCrypt.Net.HashType.SHA384);
        }
        catch (BCrypt.Net.SaltParseException)
        {
            return false;
        }
    }

    /// <summary>
    /// Accepts only the 60-character bcrypt form with a $2a$, $2b$ or $2y$ prefix, and reads the
    /// two-digit cost at index 4. "$2a$10$…" has cost 10 and returns false, while cost 12 or more
    /// returns true.
    /// </summary>
    public static bool IsCurrent(string? hash)
    {
        if (string.IsNullOrWhiteSpace(hash) || hash.Length != 60)
            return false;

        if (!hash.StartsWith("$2a$", StringComparison.Ordinal)
            && !hash.StartsWith("$2b$", StringComparison.Ordinal)
            && !hash.StartsWith("$2y$", StringComparison.Ordinal))
            return false;

        if (!int.TryParse(hash.AsSpan(4, 2), out int cost))
            return false;

        return cost >= WorkFactor;
    }

    public static bool TemporaryPasswordExpired(bool mustChange, DateTime? expiresAt, DateTime now) =>
        SignInPassword.IsExpired(mustChange, expiresAt, now);
}
public static class SignInPassword
{
    public const int LifetimeHours = 72;

    /// <summary>
    /// Shows the pattern FromNames produces: first name then last name, folded into one lowercase
    /// word.
    /// </summary>
    public const string Example = "johnsmith";

    /// <summary>
    /// Folds each name separately and joins them, so "Zoë" and "O'Brien-Løvik" give "zoe" +
    /// "obrienlovik".
    /// </summary>
    public static string FromNames(string firstName, string lastName)
    {
        return Fold(firstName) + Fold(lastName);
    }

    public static DateTime ExpiresAt(DateTime now) => ExpiresAt(now, LifetimeHours);

    /// <summary>
    /// The lifetime is clamped first: 0 or below gives 72 hours, 10 gives 24, and 200 gives 168.
    /// </summary>
    public static DateTime ExpiresAt(DateTime now, int lifetimeHours)
        => now.AddHours(SignInSecuritySettings.ClampTempHours(lifetimeHours));

    /// <summary>
    /// Expired only for a password that must be changed and has an expiry. Reaching the expiry
    /// instant already counts as expired.
    /// </summary>
    public static bool IsExpired(bool mustChangePassword, DateTime? expiresAt, DateTime now)
    {
        return mustChangePassword && expiresAt.HasValue && expiresAt.Value <= now;
    }

    public static bool HasEmail(string? email)
    {
        return !string.IsNullOrWhiteSpace(email);
    }

    /// <summary>
    /// Falls back in order: first plus last name, then full name unless it is exactly "Unknown
    /// Person", then user name, then a localized placeholder. With only a first name, the joining
    /// space is trimmed away, so the result is just "Ann".
    /// </summary>
    public static string DisplayName(string? firstName, string? lastName, string? fullName, string? userName)
    {
        string combined = ((firstName ?? string.Empty) + " " + (lastName ?? string.Empty)).Trim();
        if (combined.Length > 0)
            return combined;

        string full = (fullName ?? string.Empty).Trim();
        if (full.Length > 0 && !string.Equals(full, "Unknown Person", StringComparison.Ordinal))
            return full;

        string user = (userName ?? string.Empty).Trim();
        if (user.Length > 0)
            return user;

        return Strings.SignInMail_ThisPerson;
    }

    public static string MissingEmailMessage(string name)
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SignInMail_NoEmail, name ?? string.Empty);
    }

    public static string ConfirmMessage(string name, string email)
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SignInMail_Confirm, name ?? string.Empty, (email ?? string.Empty).Trim());
    }

    public static string NoNameMessage(string name)
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.SignInMail_NoName, name ?? string.Empty);
    }
    public readonly record struct SignInEmail(string Subject, string Body);

    /// <summary>
    /// Switches CurrentUICulture so that the Strings lookups use the recipient's language, and
    /// restores it in the finally block even if formatting throws. Numbers are formatted with
    /// CurrentCulture, which is not switched. A lifetime of 0 clamps to 72 hours and reads as three
    /// days.
    /// </summary>
    public static SignInEmail Compose(string churchName, string userName, System.Globalization.CultureInfo? culture = null, int lifetimeHours = 0)
    {
        var previous = System.Globalization.CultureInfo.CurrentUICulture;
        try
        {
            if (culture != null)
                System.Globalization.CultureInfo.CurrentUICulture = culture;

            string church = string.IsNullOrWhiteSpace(churchName) ? Strings.SignInMail_ChurchFallback : churchName.Trim();
            string username = (userName ?? string.Empty).Trim();
            string lifetime = SignInSecuritySettings.LifetimePhrase(lifetimeHours);

            string body = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.SignInMail_Body,
                church,
                username,
                lifetime);

            return new SignInEmail(Strings.SignInMail_Subject, body);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentUICulture = previous;
        }
    }

    /// <summary>
    /// The first pass decomposes the text, drops combining marks, whitespace, apostrophes and
    /// hyphens, and maps letters that do not decompose. The second pass lowercases, decomposes
    /// again and drops any marks left, then recomposes to FormC. "José" becomes "Jose" plus an
    /// accent mark, and then "jose".
    /// </summary>
    static string Fold(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return string.Empty;

        string decomposed = name.Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(decomposed.Length);
        foreach (char c in decomposed)
        {
            if (char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.NonSpacingMark)
                continue;
            if (char.IsWhiteSpace(c) || IsApostrophe(c) || IsHyphen(c))
                continue;
            sb.Append(PlainLetter(c));
        }

        string lower = sb.ToString().ToLowerInvariant();

        string rejoined = lower.Normalize(NormalizationForm.FormD);
        sb.Clear();
        foreach (char c in rejoined)
        {
            if (char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                sb.Append(c);
        }

        return sb.ToString().Normalize(NormalizationForm.FormC);
    }

    static bool IsApostrophe(char c)
    {
        return c == '\'' || c == '`' || c == '´' || c == 'ʼ' || c == '‘' || c == '’';
    }

    /// <summary>
    /// ASCII hyphen, Unicode hyphen, non-breaking hyphen, figure dash, en dash, em dash and minus
    /// sign.
    /// </summary>
    static bool IsHyphen(char c)
    {
        switch (c)
        {
            case '-':
            case '‐':
            case '‑':
            case '‒':
            case '–':
            case '—':
            case '−':
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Gives plain spellings for letters that FormD does not split into base plus mark. "Straße"
    /// becomes "strasse" and "Łukasz" becomes "lukasz", and dotted İ and dotless ı both become i.
    /// </summary>
    static string PlainLetter(char c)
    {
        switch (c)
        {
            case 'Æ':
            case 'æ':
                return "ae";
            case 'Œ':
            case 'œ':
                return "oe";
            case 'Ł':
            case 'ł':
                return "l";
            case 'Ø':
            case 'ø':
                return "o";
            case 'Đ':
            case 'đ':
            case 'Ð':
            case 'ð':
                return "d";
            case 'Þ':
            case 'þ':
                return "th";
            case 'ß':
            case 'ẞ':
                return "ss";
            case 'İ':
            case 'ı':
                return "i";
            default:
                return c.ToString();
        }
    }
}
public sealed class SignInSecuritySettings
{
    public const int DefaultWrongTries = 5;
    public const int MinWrongTries = 3;
    public const int MaxWrongTries = 10;

    public const int DefaultLockMinutes = 30;
    public const int MinLockMinutes = 5;
    public const int MaxLockMinutes = 120;

    public const int DefaultGraceDays = 14;
    public const int MinGraceDays = 0;
    public const int MaxGraceDays = 60;

    public const int DefaultPasswordLength = 8;
    public const int MinPasswordLengthLimit = 8;
    public const int MaxPasswordLength = 64;

    public const int DefaultTempHours = 72;
    public const int MinTempHours = 24;
    public const int MaxTempHours = 168;

    public const int DefaultRememberDays = 30;
    public const int MinRememberDays = 1;
    public const int MaxRememberDays = 90;

    /// <summary>
    /// One shared instance that holds every default value.
    /// </summary>
    public static SignInSecuritySettings Defaults { get; } = new SignInSecuritySettings();

    public int WrongTries { get; init; } = DefaultWrongTries;

    public int LockMinutes { get; init; } = DefaultLockMinutes;

    public int GraceDays { get; init; } = DefaultGraceDays;

    public int MinPasswordLength { get; init; } = DefaultPasswordLength;

    public int TempPasswordHours { get; init; } = DefaultTempHours;

    public int RememberDays { get; init; } = DefaultRememberDays;

    /// <summary>
    /// Clamps each of the six inputs through its own Clamp method, so a stored out-of-range value
    /// cannot reach the rest of sign-in.
    /// </summary>
    public static SignInSecuritySettings Normalize(
        int wrongTries, int lockMinutes, int graceDays, int minPasswordLength, int tempPasswordHours, int rememberDays)
    {
        return new SignInSecuritySettings
        {
            WrongTries       = ClampWrongTries(wrongTries),
            LockMinutes      = ClampLockMinutes(lockMinutes),
            GraceDays        = ClampGraceDays(graceDays),
            MinPasswordLength = ClampPasswordLength(minPasswordLength),
            TempPasswordHours = ClampTempHours(tempPasswordHours),
            RememberDays      = ClampRememberDays(rememberDays)
        };
    }

    public static int ClampWrongTries(int value) => Clamp(value, MinWrongTries, MaxWrongTries);

    public static int ClampLockMinutes(int value) => Clamp(value, MinLockMinutes, MaxLockMinutes);

    /// <summary>
    /// A grace of 0 is allowed and means setup is required at once.
    /// </summary>
    public static int ClampGraceDays(int value) => Clamp(value, MinGraceDays, MaxGraceDays);

    /// <summary>
    /// Zero or below falls back to the default, not the minimum. The temp-hours and remember-days
    /// methods below do the same, while wrong tries and lock minutes clamp to their minimum:
    /// ClampRememberDays(0) is 30, but ClampLockMinutes(0) is 5.
    /// </summary>
    public static int ClampPasswordLength(int value)
    {
        if (value <= 0)
            return DefaultPasswordLength;
        return Clamp(value, MinPasswordLengthLimit, MaxPasswordLength);
    }

    public static int ClampTempHours(int value)
    {
        if (value <= 0)
            return DefaultTempHours;
        return Clamp(value, MinTempHours, MaxTempHours);
    }

    public static int ClampRememberDays(int value)
    {
        if (value <= 0)
            return DefaultRememberDays;
        return Clamp(value, MinRememberDays, MaxRememberDays);
    }

    /// <summary>
    /// A partial day counts as a full day left. With 14 days, 3.2 elapsed days gives 11 and 13.9
    /// gives 1, and 14 or more gives 0. A grace that has not started, or one starting in the
    /// future, returns the full count.
    /// </summary>
    public static int DaysLeft(DateTime? graceStarted, DateTime now, int graceDays)
    {
        int days = ClampGraceDays(graceDays);
        if (days <= 0)
            return 0;
        if (!graceStarted.HasValue)
            return days;
        double elapsed = (now - graceStarted.Value).TotalDays;
        if (elapsed <= 0)
            return days;
        if (elapsed >= days)
            return 0;
        int used = (int)Math.Floor(elapsed);
        int left = days - used;
        return left < 1 ? 1 : left;
    }

    /// <summary>
    /// Whole days are shown when the clamped hours divide by 24, so 72 reads as 3 days. Otherwise
    /// hours are shown, so 36 reads as 36 hours.
    /// </summary>
    public static string LifetimePhrase(int hours)
    {
        int clamped = ClampTempHours(hours);
        if (clamped % 24 == 0)
        {
            int days = clamped / 24;
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("SignInMail_LifetimeDays"), days);
        }
        return string.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.Get("SignInMail_LifetimeHours"), clamped);
    }

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    static int Clamp(int value, int min, int max)
    {
        if (value < min)
            return min;
        if (value > max)
            return max;
        return value;
    }
}
/// <summary>
/// Init-only, so each value is fixed once the object is built.
/// </summary>
public sealed class SignInSecurityPerson
{
    public int UserId { get; init; }
    public string Name { get; init; } = string.Empty;
    public bool Locked { get; init; }
    public DateTime? LockoutUntilUtc { get; init; }
    public bool NeedsSecondStep { get; init; }
    public int DaysLeft { get; init; }
}
