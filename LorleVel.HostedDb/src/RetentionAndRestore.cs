/*
 * Runs a periodic retention pass over hosted church databases and restore jobs, and sends the
 * related emails. RetentionService.ApplyAsync walks every church from the store and asks
 * RetentionPlanner for an action. It then makes the database read-only or drops it and its users,
 * and tries each trial, renewal and lapse notice. Last, it drops old database copies kept after
 * restores whose expiry has passed. The mail helpers share one order: send first, and only on
 * success record the notice and export token and save the church, so a failed send is tried again
 * on a later pass. RestoreStateMachine moves restore jobs through fixed states on copies,
 * SecretBox seals strings with AES-GCM, and a price check validates hosting price fields.
 */
using System.Text;
using System.Security.Cryptography;

namespace LorleVel.HostedDb;

/// <summary>
/// Optional dependencies switch features off. Without mail no notice is sent, and without billing
/// no renewal notice is sent. Without a 32-byte token key, export tokens are never kept encrypted,
/// so each notice mints a new token.
/// </summary>
public sealed class RetentionService
{
    private readonly IChurchStore _churches;
    private readonly IRestoreStore _restores;
    private readonly IChurchDatabaseAdmin _admin;
    /// <summary>
    /// Injected so tests can fix the current time; ApplyAsync reads it once and uses that single
    /// value for every comparison in the pass.
    /// </summary>
    private readonly Func<DateTime> _clock;
    private readonly ITrialNoticeMail? _mail;
    private readonly string _publicBaseUrl;
    /// <summary>
    /// Used only when exactly 32 bytes long; any other length behaves like null here instead of
    /// throwing.
    /// </summary>
    private readonly byte[]? _tokenKey;
    private readonly IHostingRenewalBilling? _hostingBilling;

    public RetentionService(
        IChurchStore churches,
        IRestoreStore restores,
        IChurchDatabaseAdmin admin,
        Func<DateTime>? clock = null,
        ITrialNoticeMail? mail = null,
        string? publicBaseUrl = null,
        byte[]? tokenKey = null,
        IHostingRenewalBilling? hostingBilling = null)
    {
        _churches = churches;
        _restores = restores;
        _admin = admin;
        _clock = clock ?? (() => DateTime.UtcNow);
        _mail = mail;
        // Trailing slashes are trimmed so appending the export path leaves a single slash between
        // the base and "/v1".
        _publicBaseUrl = string.IsNullOrWhiteSpace(publicBaseUrl) ? "https://hosted.example" : publicBaseUrl.TrimEnd('/');
        _tokenKey = tokenKey;
        _hostingBilling = hostingBilling;
    }

    /// <summary>
    /// Returns per-category counts for the pass. Each church is saved on its own after its changes,
    /// so an exception midway leaves earlier churches committed and later ones untouched.
    /// </summary>
    public async Task<RetentionReport> ApplyAsync(CancellationToken cancellationToken)
    {
        var now = _clock();
        var readOnly = 0;
        var deleted = 0;
        var oldCopies = 0;
        var exportEmails = 0;
        var reminderEmails = 0;
        var endingEmails = 0;
        var renewalEmails = 0;
        var lapseEmails = 0;
        foreach (var church in _churches.List())
        {
            // Only ReadOnly and DeleteDatabase act here; for any other action the loop goes
            // straight to the emails.
            var action = RetentionPlanner.Plan(church, now);
            if (action == RetentionAction.ReadOnly)
            {
                await _admin.SetReadOnlyAsync(
                    church.DatabaseName,
                    church.DatabaseUser,
                    church.WebsiteUser,
                    cancellationToken).ConfigureAwait(false);
                // The flag is set only after the admin call returns, so a throw leaves the record
                // unchanged and the action is planned again next pass.
                church.ReadOnlyApplied = true;
                // An unpaid trial that turns read-only is also marked canceled; ??= keeps an
                // earlier lapse date and otherwise takes the trial end.
                if (SubscriptionRules.IsUnpaidTrial(church))
                {
                    church.Status = HostedSubscriptionStatus.Canceled;
                    church.LapsedAtUtc ??= church.TrialEndsAtUtc;
                    church.StatusChangedAtUtc = now;
                }
                _churches.Save(church);
                readOnly += 1;
            }
            else if (action == RetentionAction.DeleteDatabase)
            {
                await _admin.DropDatabaseAsync(church.DatabaseName, cancellationToken).ConfigureAwait(false);
                await _admin.DropUsersAsync(church.DatabaseUser, church.WebsiteUser, cancellationToken).ConfigureAwait(false);
                // Stored secrets and export token fields are cleared once the database and users
                // are gone.
                church.DatabaseDeleted = true;
                church.DatabasePasswordProtected = string.Empty;
                church.WebsitePasswordProtected = string.Empty;
                church.ExportTokenHash = string.Empty;
                church.ExportTokenProtected = string.Empty;
                church.Status = HostedSubscriptionStatus.Deleted;
                church.StatusChangedAtUtc = now;
                if (SubscriptionRules.IsUnpaidTrial(church) || !church.HasPaid)
                {
                    // The lapse date falls back from the existing value to the trial end to now.
                    // Because ??= never overwrites, only a church with no lapse date gets one. For
                    // example, an unpaid church with neither date gets now.
                    var lapsed = church.LapsedAtUtc ?? church.TrialEndsAtUtc ?? now;
                    church.LapsedAtUtc ??= lapsed;
                }
                _churches.Save(church);
                deleted += 1;
            }

            // Emails run after the action in the same iteration, so a church deleted just above is
            // skipped by each helper's DatabaseDeleted check.
            foreach (var daysBefore in HostedTerms.UnpaidTrialEndingNoticeDays)
            {
                if (await SendEndingNoticeAsync(church, now, daysBefore, cancellationToken).ConfigureAwait(false))
                {
                    endingEmails += 1;
                }
            }

            // ExportReady is tried before Reminder; both go through CurrentToken, so with a valid
            // key the second can reuse the token the first just stored.
            if (await SendTrialNoticeAsync(
                    church,
                    now,
                    TrialNoticeKind.ExportReady,
                    cancellationToken).ConfigureAwait(false))
            {
                exportEmails += 1;
            }

            if (await SendTrialNoticeAsync(
                    church,
                    now,
                    TrialNoticeKind.Reminder,
                    cancellationToken).ConfigureAwait(false))
            {
                reminderEmails += 1;
            }

            foreach (var daysBefore in HostedTerms.HostingRenewalNoticeDays)
            {
                if (await SendHostingRenewalAsync(church, now, daysBefore, cancellationToken)
                    .ConfigureAwait(false))
                {
                    renewalEmails += 1;
                }
            }

            foreach (var day in HostedTerms.HostingLapseNoticeDays)
            {
                if (await SendHostingLapseAsync(church, now, day, cancellationToken)
                    .ConfigureAwait(false))
                {
                    lapseEmails += 1;
                }
            }
        }

        foreach (var job in _restores.ListRetaining())
        {
            // Jobs without an expiry, or not yet expired, are skipped. RestoreStateMachine has the
            // same time guard and would otherwise throw from its default case.
            if (job.OldCopyExpiresAtUtc is null || now < job.OldCopyExpiresAtUtc.Value)
            {
                continue;
            }

            // A blank old database name skips the drop, but the job still moves to Completed.
            if (!string.IsNullOrWhiteSpace(job.OldDatabase))
            {
                await _admin.DropDatabaseAsync(job.OldDatabase, cancellationToken).ConfigureAwait(false);
            }

            var removed = RestoreStateMachine.Apply(job, RestoreSignal.RetentionElapsed, now);
            _restores.Save(removed);
            oldCopies += 1;
        }

        return new(readOnly, deleted, oldCopies, exportEmails, reminderEmails, endingEmails, renewalEmails, lapseEmails);
    }

    /// <summary>
    /// Sends the trial-ending notice for one daysBefore threshold at most once; a recorded sent
    /// time for that threshold blocks a repeat.
    /// </summary>
    private async Task<bool> SendEndingNoticeAsync(
        ChurchRecord church,
        DateTime now,
        int daysBefore,
        CancellationToken cancellationToken)
    {
        if (_mail is null || string.IsNullOrWhiteSpace(church.Email) ||
            church.DatabaseDeleted)
        {
            return false;
        }

        if (!SubscriptionRules.ShouldSendTrialEndingNotice(church, now, daysBefore) ||
            church.TrialEndingNoticeSentAt(daysBefore) is not null)
        {
            return false;
        }

        string? token = null;
        string? downloadLink = null;
        DateTime? deletionDate = null;
        // Only churches that still have a hosted database get a download link and deletion date;
        // others get a notice with both null.
        if (SubscriptionRules.HasHostedDatabase(church))
        {
            token = CurrentToken(church, now);
            downloadLink = _publicBaseUrl + "/v1/exports/link/" + token;
            // The null-forgiving access throws InvalidOperationException if TrialEndsAtUtc is null
            // at this point.
            deletionDate = SubscriptionRules.UnpaidTrialDeletionUtc(church.TrialEndsAtUtc!.Value);
        }

        var notice = new TrialEndingNotice(
            daysBefore,
            church.TrialEndsAtUtc!.Value,
            "https://site.example",
            "https://site.example",
            _publicBaseUrl,
            deletionDate,
            downloadLink);
        if (!await _mail.SendEndingAsync(church.Email.Trim(), notice, cancellationToken)
            .ConfigureAwait(false))
        {
            return false;
        }

        // The token is stored only after the mail succeeds, so a failed send leaves the previous
        // token and expiry in place.
        if (token is not null)
        {
            StoreExportToken(church, token, now);
        }

        church.MarkTrialEndingNoticeSent(daysBefore, now);
        _churches.Save(church);
        return true;
    }

    /// <summary>
    /// De-duplicates by billing period. The notice for a threshold is recorded with the period end
    /// it was sent for, so a later period allows the same threshold again.
    /// </summary>
    private async Task<bool> SendHostingRenewalAsync(
        ChurchRecord church,
        DateTime now,
        int daysBefore,
        CancellationToken cancellationToken)
    {
        if (_mail is null || _hostingBilling is null ||
            string.IsNullOrWhiteSpace(church.Email) || church.DatabaseDeleted)
        {
            return false;
        }

        if (!SubscriptionRules.ShouldSendHostingRenewalNotice(church, now, daysBefore))
        {
            return false;
        }

        var periodEnd = church.HostingPeriodEndUtc!.Value;
        if (church.HostingRenewalNoticeFor(daysBefore) == periodEnd)
        {
            return false;
        }

        var quote = await _hostingBilling
            .TryRenewalQuoteAsync(church, cancellationToken)
            .ConfigureAwait(false);
        if (quote is null)
        {
            return false;
        }
        // The church is saved with the cancel flag even though no mail goes out, and the method
        // still reports false.
        if (quote.CancelAtPeriodEnd)
        {
            church.HostingCancelAtPeriodEnd = true;
            _churches.Save(church);
            return false;
        }
        // A quote with no renewal date or currency is treated as unusable and nothing is recorded.
        if (quote.RenewsAtUtc == default || string.IsNullOrWhiteSpace(quote.Currency))
        {
            return false;
        }

        var link = await _hostingBilling
            .CreatePortalUrlAsync(church, cancellationToken)
            .ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(link))
        {
            return false;
        }

        var amount = HostingNoticeText.FormatAmount(quote.AmountMinor, quote.Currency);
        var sent = await _mail.SendPlainAsync(
            church.Email.Trim(),
            HostingNoticeText.RenewalSubject(quote.RenewsAtUtc),
            HostingNoticeText.RenewalBody(quote.RenewsAtUtc, amount, link),
            cancellationToken).ConfigureAwait(false);
        if (!sent)
        {
            return false;
        }

        // The quote showed a renewal, so any earlier cancel flag is cleared before the notice is
        // recorded.
        church.HostingCancelAtPeriodEnd = false;
        church.MarkHostingRenewalNotice(daysBefore, periodEnd);
        _churches.Save(church);
        return true;
    }

    /// <summary>
    /// Days 30, 60 and 83 add a download link when a hosted database exists. Days 0, 14 and 25 need
    /// a portal link and give up if billing is absent or returns a blank link. Other days send with
    /// whatever link exists, possibly null. For example, day 14 without billing returns false.
    /// </summary>
    private async Task<bool> SendHostingLapseAsync(
        ChurchRecord church,
        DateTime now,
        int day,
        CancellationToken cancellationToken)
    {
        if (_mail is null || string.IsNullOrWhiteSpace(church.Email) || church.DatabaseDeleted)
        {
            return false;
        }
        if (!SubscriptionRules.ShouldSendHostingLapseNotice(church, now, day) ||
            church.HostingLapseNoticeSentAt(day) is not null)
        {
            return false;
        }

        var needsDownload = day is 30 or 60 or 83 &&
                            SubscriptionRules.HasHostedDatabase(church);
        var needsPortal = day is 0 or 14 or 25;
        string? link = null;
        if (_hostingBilling is not null)
        {
            link = await _hostingBilling
                .CreatePortalUrlAsync(church, cancellationToken)
                .ConfigureAwait(false);
        }
        if (needsPortal && string.IsNullOrWhiteSpace(link))
        {
            return false;
        }

        string? token = null;
        string? downloadLink = null;
        if (needsDownload)
        {
            // Lapse notices always mint a fresh token rather than calling CurrentToken, so each
            // sent one replaces the stored token.
            token = ExportLinks.CreateToken();
            downloadLink = _publicBaseUrl + "/v1/exports/link/" + token;
        }

        var sent = await _mail.SendPlainAsync(
            church.Email.Trim(),
            HostingNoticeText.LapseSubject(day, church.LapsedAtUtc!.Value),
            HostingNoticeText.LapseBody(day, church.LapsedAtUtc!.Value, link, downloadLink),
            cancellationToken).ConfigureAwait(false);
        if (!sent)
        {
            return false;
        }

        if (token is not null)
        {
            StoreExportToken(church, token, now);
        }
        church.MarkHostingLapseNoticeSent(day, now);
        _churches.Save(church);
        return true;
    }

    /// <summary>
    /// Handles both trial notice kinds. Each kind is sent at most once, tracked by its own
    /// timestamp, and both carry the current export link.
    /// </summary>
    private async Task<bool> SendTrialNoticeAsync(
        ChurchRecord church,
        DateTime now,
        TrialNoticeKind kind,
        CancellationToken cancellationToken)
    {
        if (_mail is null || string.IsNullOrWhiteSpace(church.Email) || church.DatabaseDeleted)
        {
            return false;
        }
        if (kind == TrialNoticeKind.ExportReady)
        {
            if (!SubscriptionRules.IsUnpaidTrialReadOnly(church, now) ||
                church.TrialExportEmailedAtUtc is not null)
            {
                return false;
            }
        }
        else
        {
            if (!SubscriptionRules.ShouldRemindUnpaidTrial(church, now) ||
                church.TrialReminderEmailedAtUtc is not null)
            {
                return false;
            }
        }

        var token = CurrentToken(church, now);
        var link = _publicBaseUrl + "/v1/exports/link/" + token;
        var sent = await _mail.SendAsync(church.Email.Trim(), link, kind, cancellationToken)
            .ConfigureAwait(false);
        if (!sent)
        {
            return false;
        }

        StoreExportToken(church, token, now);
        if (kind == TrialNoticeKind.ExportReady)
        {
            church.TrialExportEmailedAtUtc = now;
        }
        else
        {
            church.TrialReminderEmailedAtUtc = now;
        }
        _churches.Save(church);
        return true;
    }

    /// <summary>
    /// The hash and expiry are always updated, and the encrypted copy only with a valid key. A
    /// token stored at time T is valid until T plus 14 days.
    /// </summary>
    private void StoreExportToken(ChurchRecord church, string token, DateTime now)
    {
        if (_tokenKey is not null && _tokenKey.Length == 32)
        {
            church.ExportTokenProtected = SecretBox.Encrypt(token, _tokenKey);
        }
        church.ExportTokenHash = ExportLinks.Hash(token);
        church.ExportTokenExpiresAtUtc = now.AddDays(14);
    }

    /// <summary>
    /// Reuses the stored token only if the key is valid, the expiry is still ahead, and the
    /// encrypted copy decrypts to a non-empty value. That value's hash must also match the stored
    /// hash, ignoring case. Any exception or mismatch falls through to a new token. This keeps
    /// links in earlier emails working while the token lasts.
    /// </summary>
    private string CurrentToken(ChurchRecord church, DateTime now)
    {
        if (_tokenKey is not null && _tokenKey.Length == 32 &&
            church.ExportTokenExpiresAtUtc is not null &&
            now < church.ExportTokenExpiresAtUtc.Value &&
            !string.IsNullOrWhiteSpace(church.ExportTokenProtected))
        {
            try
            {
                var token = SecretBox.Decrypt(church.ExportTokenProtected, _tokenKey);
                if (token.Length > 0 &&
                    string.Equals(
                        ExportLinks.Hash(token),
                        church.ExportTokenHash,
                        StringComparison.OrdinalIgnoreCase))
                {
                    return token;
                }
            }
            catch (Exception)
            {
            }
        }

        return ExportLinks.CreateToken();
    }
}

/// <summary>
/// The email counts default to zero, so the report can also be built from the first three counts
/// alone.
/// </summary>
public sealed record RetentionReport(
    int ReadOnly,
    int Deleted,
    int OldCopiesRemoved,
    int ExportEmails = 0,
    int ReminderEmails = 0,
    int EndingEmails = 0,
    int RenewalEmails = 0,
    int LapseEmails = 0);

public sealed class RestoreJob
{
    public string Id { get; set; } = string.Empty;
    public string ChurchId { get; set; } = string.Empty;
    public string BackupId { get; set; } = string.Empty;
    public RestoreState State { get; set; }
    public string NewDatabase { get; set; } = string.Empty;
    public string OldDatabase { get; set; } = string.Empty;
    public DateTime? OldCopyExpiresAtUtc { get; set; }
    public bool Switched { get; set; }
    public string Error { get; set; } = string.Empty;
    public DateTime CreatedAtUtc { get; set; }
}

public static class RestoreStateMachine
{
    /// <summary>
    /// Returns a changed copy and never mutates the input. Any state and signal pair not listed
    /// throws InvalidOperationException.
    /// </summary>
    public static RestoreJob Apply(RestoreJob job, RestoreSignal signal, DateTime utcNow)
    {
        ArgumentNullException.ThrowIfNull(job);
        var next = Copy(job);

        switch (job.State, signal)
        {
            case (RestoreState.Requested, RestoreSignal.BeginCopy):
                next.State = RestoreState.Copying;
                return next;
            case (RestoreState.Copying, RestoreSignal.CopySucceeded):
                next.State = RestoreState.Verifying;
                return next;
            case (RestoreState.Verifying, RestoreSignal.VerifySucceeded):
                next.State = RestoreState.Switched;
                next.Switched = true;
                return next;
            case (RestoreState.Switched, RestoreSignal.MarkRetained):
                next.State = RestoreState.RetainingOld;
                // The old database copy is kept for 7 days from the moment the job is marked
                // retained.
                next.OldCopyExpiresAtUtc = utcNow.AddDays(7);
                return next;
            case (RestoreState.RetainingOld, RestoreSignal.RetentionElapsed)
                when job.OldCopyExpiresAtUtc is not null &&
                     utcNow >= job.OldCopyExpiresAtUtc.Value:
                next.State = RestoreState.Completed;
                return next;
            // Fail is accepted from any state before the switch except the two terminal ones. Once
            // Switched is true, Fail falls to the default case and throws.
            case (_, RestoreSignal.Fail) when !job.Switched &&
                                             job.State is not RestoreState.Completed and not RestoreState.Failed:
                next.State = RestoreState.Failed;
                next.Switched = false;
                return next;
            default:
                throw new InvalidOperationException(
                    $"Restore cannot apply {signal} while it is {job.State}.");
        }
    }

    /// <summary>
    /// True only in Verifying, the one state from which a successful verify sets Switched.
    /// </summary>
    public static bool MaySwitch(RestoreState state) => state == RestoreState.Verifying;

    /// <summary>
    /// Copies every property by hand, so a property added to RestoreJob must be added here too or
    /// Apply drops it.
    /// </summary>
    private static RestoreJob Copy(RestoreJob job) => new()
    {
        Id = job.Id,
        ChurchId = job.ChurchId,
        BackupId = job.BackupId,
        State = job.State,
        NewDatabase = job.NewDatabase,
        OldDatabase = job.OldDatabase,
        OldCopyExpiresAtUtc = job.OldCopyExpiresAtUtc,
        Switched = job.Switched,
        Error = job.Error,
        CreatedAtUtc = job.CreatedAtUtc
    };
}

/// <summary>
/// Stored form is base64 of a 12-byte nonce, a 16-byte tag and the ciphertext. Empty input returns
/// empty without checking the key.
/// </summary>
public static class SecretBox
{
    public static string Encrypt(string plain, byte[] key)
    {
        if (string.IsNullOrEmpty(plain)) return string.Empty;
        RequireKey(key);
        // A fresh random nonce per call means encrypting the same text twice gives different
        // output.
        var nonce = RandomNumberGenerator.GetBytes(12);
        var data = Encoding.UTF8.GetBytes(plain);
        var cipher = new byte[data.Length];
        var tag = new byte[16];
        using var gcm = new AesGcm(key, 16);
        gcm.Encrypt(nonce, data, cipher, tag);
        var all = new byte[nonce.Length + tag.Length + cipher.Length];
        Buffer.BlockCopy(nonce, 0, all, 0, nonce.Length);
        Buffer.BlockCopy(tag, 0, all, nonce.Length, tag.Length);
        Buffer.BlockCopy(cipher, 0, all, nonce.Length + tag.Length, cipher.Length);
        return Convert.ToBase64String(all);
    }

    public static string Decrypt(string stored, byte[] key)
    {
        if (string.IsNullOrWhiteSpace(stored)) return string.Empty;
        RequireKey(key);
        var all = Convert.FromBase64String(stored);
        // At least 28 bytes are needed for nonce plus tag. A changed blob or wrong key makes
        // AesGcm.Decrypt throw CryptographicException.
        if (all.Length < 12 + 16) throw new CryptographicException("Protected password is too short.");
        var nonce = all[..12];
        var tag = all[12..28];
        var cipher = all[28..];
        var data = new byte[cipher.Length];
        using var gcm = new AesGcm(key, 16);
        gcm.Decrypt(nonce, cipher, tag, data);
        return Encoding.UTF8.GetString(data);
    }

    private static void RequireKey(byte[] key)
    {
        if (key is null || key.Length != 32)
        {
            throw new ArgumentException("The master key must be 32 bytes.", nameof(key));
        }
    }
}

public static class StripeHostingPriceCheck
{
    /// <summary>
    /// Returns the first failing rule's message, or null when all pass, checking amount, then
    /// currency, then interval. For example, 6000 with "USD" and "Year" passes because both string
    /// comparisons ignore case, while a null amount fails first.
    /// </summary>
    public static string? Problem(long? unitAmount, string? currency, string? interval) =>
        unitAmount != 6000 ? "The hosting price must be 6000 US cents, billed once a year." :
        !string.Equals(currency, "usd", StringComparison.OrdinalIgnoreCase) ? "The hosting price must be USD." :
        !string.Equals(interval, "year", StringComparison.OrdinalIgnoreCase) ? "The hosting price must be billed once a year." :
        null;
}
