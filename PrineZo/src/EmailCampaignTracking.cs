/*
 * Records and sends tracked email: EmailSendBatch prepares each recipient's copy, saving recipient
 * and link rows to an IEmailTrackingStore and, in Own mode, embedding signed open, click and
 * unsubscribe URLs built by an IEmailTrackingCollector. EmailCampaignMail sends prepared copies
 * through BrevoEmail.Instance and writes each outcome back through the batch. A resend plan is
 * stored with per-recipient copies; a one-minute UI timer then pulls collector events into the
 * store, picks recipients who never opened or never clicked, and sends their copies through a new
 * batch whose parent is the original send. EmailTrackingServices supplies the store and collector
 * those timed passes use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
namespace PrineZo;
/// <summary>
/// One prepared send. Own mode writes a per-recipient open pixel plus per-recipient wrapped links, each carrying a signed token.
/// Log-Only rewrites nothing.
/// </summary>
public sealed class EmailSendBatch
{
    /// <summary>
    /// Null together with the collector and send record in a passthrough batch; Prepare checks them
    /// before any store call.
    /// </summary>
    readonly IEmailTrackingStore? _store;
    readonly IEmailTrackingCollector? _collector;
    readonly EmailSendRecord? _send;
    /// <summary>
    /// Key passed to EmailTrackToken.Sign for every open, click and unsubscribe token of this
    /// batch.
    /// </summary>
    readonly string _secret;
    readonly bool _appendUnsubscribe;
    /// <summary>
    /// Computed once at construction, so every token signed by one batch carries the same expiry,
    /// 24 months after the batch was built.
    /// </summary>
    readonly long _expiresUnix;
    internal EmailSendBatch(IEmailTrackingStore? store, IEmailTrackingCollector? collector, EmailSendRecord? send, string secret, EmailTrackingMode mode, bool appendUnsubscribe)
    {
        _store = store; _collector = collector; _send = send; _secret = secret;
        Mode = mode; _appendUnsubscribe = appendUnsubscribe;
        // Only a batch built with a send record writes anything; RecordAccepted, RecordFailed and
        // the tracked branch of Prepare all test this flag.
        Persists = send != null;
        _expiresUnix = DateTimeOffset.UtcNow.AddMonths(24).ToUnixTimeSeconds();
    }
    public EmailTrackingMode Mode { get; }
    public bool Persists { get; }
    /// <summary>
    /// Empty for a batch without a send record, so chunk tags built from it in that case would read
    /// "sws-" alone.
    /// </summary>
    public string PublicId => _send?.PublicId ?? string.Empty;
    /// <summary>Returns a batch that records nothing and rewrites nothing.</summary>
    public static EmailSendBatch Passthrough(EmailSendRequest request) => new EmailSendBatch(null, null, null, string.Empty, EmailTrackingMode.LogOnly, false);
    /// <summary>Validates one recipient and builds its tagged, wrapped copy. An invalid or suppressed address is skipped.</summary>
    public EmailPreparedMessage Prepare(EmailRecipientRef recipient, string body, bool isHtml)
    {
        var email = (recipient.Email ?? string.Empty).Trim();
        // IndexOf returns -1 when there is no '@' and 0 when it comes first, so "", "bob" and
        // "@x.org" are skipped while "a@x" passes.
        if (email.IndexOf('@') <= 0) return Skipped(email);
        // Without persistence the copy goes out unchanged: no suppression check, no recipient id,
        // no tags or headers.
        if (!Persists || _store == null || _send == null)
            return new EmailPreparedMessage { Email = email, Body = body ?? string.Empty, IsHtml = isHtml };
        if (_store.IsSuppressed(email)) return Skipped(email);
        // Each call makes a fresh recipient id and row, so preparing the same address twice in one
        // batch yields two recipient rows.
        var recipientId = EmailBodyInstrumenter.NewPublicId();
        _store.SaveRecipient(new EmailRecipientRecord { PublicId = recipientId, SendPublicId = _send.PublicId, PersonId = recipient.PersonId, Email = email, DisplayName = recipient.DisplayName ?? string.Empty, Status = "pending" });
        // Local to this call, so a URL repeated within one body gets a single link id and
        // SaveLink, but every recipient's copy gets its own link ids.
        var links = new Dictionary<string, string>(StringComparer.Ordinal);
        var pixelUrl = string.Empty;
        if (Mode == EmailTrackingMode.Own && _collector != null)
            pixelUrl = _collector.OpenUrl(LorleVel.HostedDb.EmailTrackToken.Sign(_secret, Claims(recipientId, "o", string.Empty, string.Empty)));
        // The unsubscribe line appears only where required, and only when something answers it.
        var unsubscribeOwnUrl = string.Empty;
        // Needs both the batch flag and a collector that reports a public endpoint; otherwise the
        // URL stays empty.
        if (_appendUnsubscribe && _collector != null && _collector.HasPublicEndpoint)
            unsubscribeOwnUrl = _collector.UnsubscribeUrl(LorleVel.HostedDb.EmailTrackToken.Sign(_secret, Claims(recipientId, "u", string.Empty, string.Empty)));
        // Passing null instead of the click callback when the mode is not Own means links are left
        // as they are.
        var rewritten = EmailBodyInstrumenter.Apply(body, isHtml, Mode, pixelUrl,
            Mode == EmailTrackingMode.Own ? (url => {
                if (!links.TryGetValue(url, out var linkId)) { linkId = EmailBodyInstrumenter.NewPublicId(); links[url] = linkId; _store.SaveLink(new EmailLinkRecord { PublicId = linkId, SendPublicId = _send.PublicId, Url = url }); }
                // The click token carries the link id and the original destination URL alongside
                // the send and recipient ids.
                var token = LorleVel.HostedDb.EmailTrackToken.Sign(_secret, Claims(recipientId, "c", linkId, url));
                return _collector != null ? _collector.ClickUrl(token) : string.Empty;
            }) : null,
            unsubscribeOwnUrl, Strings.EmailTracking_UnsubscribeLead, Strings.EmailTracking_UnsubscribeLink,
            _appendUnsubscribe ? Strings.EmailTracking_ReplyToLeave : string.Empty, out var nowHtml);
        // Tags and the custom header both carry the send id and this recipient's id, so the
        // provider message can be tied back to one recipient row.
        return new EmailPreparedMessage
        {
            Email = email,
            RecipientPublicId = recipientId,
            Body = rewritten,
            IsHtml = nowHtml,
            Tags = new[] { "lorlevel", "sws-" + _send.PublicId, "swr-" + recipientId },
            Headers = new Dictionary<string, string>
            {
                ["X-Mailin-custom"] = "sws=" + _send.PublicId + ";swr=" + recipientId
            }
        };
    }
    public void RecordAccepted(EmailPreparedMessage message, string messageId)
    {
        // Skipped messages and copies prepared without persistence carry no recipient id, so they
        // record nothing.
        if (!Persists || _store == null || message.RecipientPublicId.Length == 0) return;
        _store.MarkSent(message.RecipientPublicId, messageId ?? string.Empty, DateTime.UtcNow);
    }
    public void RecordFailed(EmailPreparedMessage message, string detail)
    {
        if (!Persists || _store == null || message.RecipientPublicId.Length == 0) return;
        _store.MarkFailed(message.RecipientPublicId, detail ?? string.Empty, DateTime.UtcNow);
    }
    LorleVel.HostedDb.EmailTrackClaims Claims(string recipientId, string kind, string linkId, string destination)
        => new LorleVel.HostedDb.EmailTrackClaims { SendPublicId = _send!.PublicId, RecipientPublicId = recipientId, Kind = kind, LinkPublicId = linkId, ExpiresUnix = _expiresUnix, Destination = destination };
    static EmailPreparedMessage Skipped(string email) => new EmailPreparedMessage { Skip = true, Email = email };
}
public static class EmailCampaignMail
{
    /// <summary>Sends one prepared message and records exactly one recipient outcome.</summary>
    public static async Task<BrevoSendResult> SendAsync(EmailSendBatch batch, EmailPreparedMessage message, string subject)
    {
        // A skipped message is reported as not accepted and leaves no sent or failed mark in the
        // store.
        if (message.Skip) return new BrevoSendResult { Accepted = false, Detail = string.Empty };
        var result = await BrevoEmail.Instance.SendAsync(subject, new[] { message.Email }, message.Body, message.IsHtml, null, null, null, null, message.Tags, message.Headers).ConfigureAwait(false);
        // Exactly one of MarkSent or MarkFailed follows each real send, using the provider's
        // message id or failure detail.
        if (result.Accepted) batch.RecordAccepted(message, result.MessageId); else batch.RecordFailed(message, result.Detail);
        return result;
    }
    /// <summary>
    /// Sends one body to many recipients. When copies differ, each is sent on its own. When every recipient shares one body,
    /// the set is sent in chunks of up to 300 recipients.
    /// </summary>
    public static async Task<(int Sent, int Failed, int Skipped)> SendSameBodyAsync(EmailSendBatch batch, IReadOnlyList<EmailRecipientRef> recipients, string subject, string body, bool isHtml)
    {
        // Preparation runs first for every recipient, so recipient rows exist before any mail goes
        // out.
        var prepared = new List<EmailPreparedMessage>();
        var skipped = 0;
        foreach (var recipient in recipients)
        {
            var message = batch.Prepare(recipient, body, isHtml);
            if (message.Skip) { skipped++; continue; }
            prepared.Add(message);
        }
        if (prepared.Count == 0) return (0, 0, skipped);
        // Own mode makes every copy unique, so only Log-Only (no rewrite at all) may use the chunked path.
        var allTracked = batch.Mode == EmailTrackingMode.Own || prepared.Any(item => item.IsHtml != prepared[0].IsHtml || !string.Equals(item.Body, prepared[0].Body, StringComparison.Ordinal));
        // A batch that does not persist also sends one by one, since its records would be empty
        // anyway.
        if (allTracked || !batch.Persists)
        {
            var sentCount = 0; var failedCount = 0;
            foreach (var message in prepared) { var outcome = await SendAsync(batch, message, subject).ConfigureAwait(false); if (outcome.Accepted) sentCount++; else failedCount++; }
            return (sentCount, failedCount, skipped);
        }
        var sent = 0; var failed = 0;
        // Chunk tags hold only the send id and no header is set, because one message covers many
        // recipients.
        var tags = new List<string> { "lorlevel", "sws-" + batch.PublicId };
        // Steps by 300: for 650 copies the slices start at 0, 300 and 600 and hold 300, 300 and 50
        // addresses.
        for (var offset = 0; offset < prepared.Count; offset += 300)
        {
            var slice = prepared.Skip(offset).Take(300).ToList();
            var outcome = await BrevoEmail.Instance.SendAsync(subject, slice.Select(item => item.Email).ToList(), slice[0].Body, slice[0].IsHtml, null, null, null, null, tags, null).ConfigureAwait(false);
            foreach (var message in slice)
            {
                // One provider result covers the whole slice, so every recipient in it is marked
                // sent with the same message id or failed with the same detail.
                if (outcome.Accepted) { batch.RecordAccepted(message, outcome.MessageId); sent++; }
                else { batch.RecordFailed(message, outcome.Detail); failed++; }
            }
        }
        return (sent, failed, skipped);
    }
}
/// <summary>Holds the own-tracking store and collector, defaulting to the MySQL store and a live collector.</summary>
public static class EmailTrackingServices
{
    /// <summary>
    /// Created when the class is first used; Use replaces both services at once and Reset rebuilds
    /// these two defaults.
    /// </summary>
    static IEmailTrackingStore _store = new MySqlEmailTrackingStore();
    static IEmailTrackingCollector _collector = new LiveEmailTrackingCollector();
    public static IEmailTrackingStore Store => _store;
    public static IEmailTrackingCollector Collector => _collector;
    public static void Use(IEmailTrackingStore store, IEmailTrackingCollector collector) { _store = store; _collector = collector; }
    public static void Reset() { _store = new MySqlEmailTrackingStore(); _collector = new LiveEmailTrackingCollector(); }
    /// <summary>Maps the current UI culture onto a supported language code, falling back to English.</summary>
    public static string LanguageCode()
    {
        // Only the culture name's prefix is checked: "pt-BR" gives "pt", "fr-FR" gives "en", and
        // the invariant culture's empty name also gives "en".
        var name = CultureInfo.CurrentUICulture.Name;
        if (name.StartsWith("pt", StringComparison.OrdinalIgnoreCase)) return "pt";
        if (name.StartsWith("es", StringComparison.OrdinalIgnoreCase)) return "es";
        if (name.StartsWith("ko", StringComparison.OrdinalIgnoreCase)) return "ko";
        return "en";
    }
}
/// <summary>
/// Decides automatic resends from stored data only. A copy is never sent to a suppressed or bounced address
/// and targets either everyone who never opened or everyone who never clicked.
/// </summary>
public static class EmailResendRules
{
    public const int DefaultDelayDays = 3;
    public const int MinimumDelayDays = 1;
    public const int MaximumDelayDays = 14;
    /// <summary>A click is the stronger action, so "no click" is the audience that usually needs the retry.</summary>
    public const EmailResendAudience DefaultAudience = EmailResendAudience.NoClick;
    /// <summary>
    /// Bounds the delay to 1..14 days: 0 becomes 1, 30 becomes 14, and 5 stays 5.
    /// </summary>
    public static int ClampDelayDays(int days) => days < MinimumDelayDays ? MinimumDelayDays : (days > MaximumDelayDays ? MaximumDelayDays : days);
    /// <summary>A resend may be offered only for these kinds.</summary>
    public static bool Allows(EmailSendKind kind) => kind == EmailSendKind.Newsletter || kind == EmailSendKind.NewsletterAndCalendar || kind == EmailSendKind.Other;
    public static bool IsEligible(EmailRecipientRecord recipient, bool clicked, bool suppressed, EmailResendAudience audience)
    {
        // Only recipients whose status is "sent" or "delivered" and who have no bounce time and
        // are not suppressed qualify; failed or pending rows never get a resend.
        if (suppressed || recipient.BouncedUtc != null || recipient.Status is not ("sent" or "delivered")) return false;
        // NoOpen tests the recipient's own Opened flag, while every other audience tests the
        // supplied click flag.
        return audience == EmailResendAudience.NoOpen ? !recipient.Opened : !clicked;
    }
}
/// <summary>What a create dialog collects, before a send exists to attach it to.</summary>
public sealed class EmailResendPlan
{
    public bool Enabled { get; init; }
    public int DelayDays { get; init; } = EmailResendRules.DefaultDelayDays;
    public EmailResendAudience Audience { get; init; }
    /// <summary>Blank reuses the original subject.</summary>
    public string Subject { get; init; } = string.Empty;
}
/// <summary>One recipient's copy, held until the delay passes.</summary>
public sealed class EmailResendCopy
{
    public string SendPublicId { get; set; } = string.Empty;
    public string RecipientPublicId { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public bool IsHtml { get; set; }
}
/// <summary>Schedules resends and performs those that are due.</summary>
public static class EmailResendScheduler
{
    public static bool TryCommit(IEmailTrackingStore store, string sendPublicId, EmailResendPlan? plan, IReadOnlyList<EmailResendCopy> copies, DateTime utcNow)
    {
        // Any missing or disabled input returns false before the store is touched.
        if (store == null || plan == null || !plan.Enabled || string.IsNullOrEmpty(sendPublicId) || copies == null || copies.Count == 0) return false;
        return store.TryScheduleResend(new EmailResendSchedule
        {
            SendPublicId = sendPublicId,
            DueUtc = utcNow.AddDays(EmailResendRules.ClampDelayDays(plan.DelayDays)),
            Audience = plan.Audience,
            Subject = (plan.Subject ?? string.Empty).Trim(),
            Status = "scheduled",
            CreatedUtc = utcNow
        }, copies);
    }
    public static async Task<int> SendDueAsync(DateTime utcNow, IEmailTrackingStore store, IEmailTrackingCollector collector, Func<EmailSendBatch, EmailPreparedMessage, string, Task<BrevoSendResult>>? send = null)
    {
        // The default delegate is EmailCampaignMail.SendAsync; a caller may supply another sender
        // with the same shape.
        send ??= (batch, message, subject) => EmailCampaignMail.SendAsync(batch, message, subject);
        // Collector events are pulled into the store before eligibility is judged, so recent opens
        // and clicks count; a failed pull is noted and the pass carries on with stored data.
        try { EmailTrackingSync.PullInto(store, collector); } catch (Exception error) { EmailTrackingSync.NoteCollectorMiss("A scheduled resend could not read waiting opens and clicks.", error); }
        var finished = 0;
        foreach (var schedule in store.DueResends(utcNow))
        {
            // Each schedule runs in its own try, so one failure is noted without stopping the
            // rest; the return counts schedules whose SendOneAsync returned true.
            try { if (await SendOneAsync(schedule, store, collector, send).ConfigureAwait(false)) finished++; }
            catch (Exception error) { EmailTrackingSync.NoteCollectorMiss("A scheduled resend did not finish.", error); }
        }
        return finished;
    }
    static async Task<bool> SendOneAsync(EmailResendSchedule schedule, IEmailTrackingStore store, IEmailTrackingCollector collector, Func<EmailSendBatch, EmailPreparedMessage, string, Task<BrevoSendResult>> send)
    {
        var original = store.FindSend(schedule.SendPublicId);
        // A missing original or a kind that may not be resent closes the schedule with no new send
        // id and counts as finished.
        if (original == null || !EmailResendRules.Allows(original.Kind)) { store.FinishResend(schedule.SendPublicId, string.Empty); return true; }
        var copies = store.ResendCopies(schedule.SendPublicId).ToList();
        var bodyByRecipient = new Dictionary<string, EmailResendCopy>(StringComparer.Ordinal);
        // Indexed by recipient id; when two copies share an id the later one wins.
        foreach (var copy in copies) bodyByRecipient[copy.RecipientPublicId] = copy;
        var clicked = new HashSet<string>(store.ClickedRecipientIds(schedule.SendPublicId), StringComparer.Ordinal);
        var eligible = new List<(EmailRecipientRecord Recipient, EmailResendCopy Copy)>();
        foreach (var recipient in store.RecipientsFor(schedule.SendPublicId))
        {
            // Recipients without a stored copy are never resent.
            if (!bodyByRecipient.TryGetValue(recipient.PublicId, out var copy)) continue;
            if (EmailResendRules.IsEligible(recipient, clicked.Contains(recipient.PublicId), store.IsSuppressed(recipient.Email), schedule.Audience)) eligible.Add((recipient, copy));
        }
        // With nobody eligible the schedule is closed and no new send record is created.
        if (eligible.Count == 0) { store.FinishResend(schedule.SendPublicId, string.Empty); return true; }
        var subject = string.IsNullOrWhiteSpace(schedule.Subject) ? original.Subject : schedule.Subject.Trim();
        // The resend is a separate send record whose ParentPublicId points at the original, with
        // the original's kind and external reference.
        var batch = EmailCampaignTracking.Begin(new EmailSendRequest { Kind = original.Kind, Subject = subject, ExternalRef = original.ExternalRef, ParentPublicId = original.PublicId }, store, collector);
        // If the new batch does not persist, the schedule is left unfinished and the pass reports
        // it as not done.
        if (!batch.Persists) return false;
        // The schedule is closed with the new send's id before any copy is sent.
        store.FinishResend(schedule.SendPublicId, batch.PublicId);
        foreach (var (item, copy) in eligible)
        {
            // Prepare runs again for each copy, so suppression is checked anew and each resend
            // gets fresh recipient ids.
            var prepared = batch.Prepare(new EmailRecipientRef { PersonId = item.PersonId, Email = item.Email, DisplayName = item.DisplayName }, copy.Body, copy.IsHtml);
            // Results are not read here; the default delegate records each outcome through the
            // batch.
            if (!prepared.Skip) await send(batch, prepared, subject).ConfigureAwait(false);
        }
        return true;
    }
}
/// <summary>Checks for due resends once a minute while the app is open.</summary>
public static class EmailResendRunner
{
    static System.Windows.Forms.Timer? _timer;
    /// <summary>
    /// Acts as a flag: 1 while a pass is running, 0 otherwise.
    /// </summary>
    static int _running;
    public static void Start(System.Windows.Forms.Form main)
    {
        // Calling Start twice, or with no form, leaves the existing timer in place.
        if (main == null || _timer != null) return;
        var timer = new System.Windows.Forms.Timer { Interval = 60000 };
        timer.Tick += (_, _) => Tick();
        timer.Start();
        _timer = timer;
        // Runs one pass immediately instead of waiting the first 60 seconds.
        Tick();
    }
    public static void Stop()
    {
        // The field is cleared first so a later Start can create a new timer.
        var timer = _timer; _timer = null;
        if (timer == null) return;
        timer.Stop(); timer.Dispose();
    }
    static void Tick()
    {
        // Sets the flag to 1 only if it was 0; a tick that arrives during a running pass is
        // dropped, not queued.
        if (System.Threading.Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
        // The timer ticks on the UI thread; the pass is handed to StartupSteps.RunOffUi.
        StartupSteps.RunOffUi("Email resend", RunAsync);
    }
    static async Task RunAsync()
    {
        try { await EmailResendScheduler.SendDueAsync(DateTime.UtcNow, EmailTrackingServices.Store, EmailTrackingServices.Collector).ConfigureAwait(false); }
        catch (Exception error) { EmailTrackingSync.NoteCollectorMiss("Scheduled email resends did not finish a pass.", error); }
        finally { System.Threading.Interlocked.Exchange(ref _running, 0); }
    }
}
/// <summary>Twenty four months of tracking detail is kept.</summary>
public static class EmailTrackingRetention
{
    public const int Months = 24;
    /// <summary>
    /// Subtracts 24 calendar months from the given time.
    /// </summary>
    public static DateTime CutoffUtc(DateTime nowUtc) => nowUtc.AddMonths(-Months);
}
/// <summary>One tracked send: a campaign, an automatic email, or a manual admin send.</summary>
public sealed class EmailSendRecord
{
    public string PublicId { get; set; } = string.Empty;
    public EmailSendKind Kind { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string ExternalRef { get; set; } = string.Empty;
    /// <summary>
    /// Set to the original send's id when the scheduler creates a resend.
    /// </summary>
    public string ParentPublicId { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
    public EmailTrackingMode Mode { get; set; }
}
/// <summary>One destination discovered while rewriting a send's body.</summary>
public sealed class EmailLinkRecord
{
    /// <summary>
    /// Written into click tokens as the link id, so a click can be matched back to this
    /// destination.
    /// </summary>
    public string PublicId { get; set; } = string.Empty;
    public string SendPublicId { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}
/// <summary>One accepted click joined to who made it.</summary>
public sealed class EmailClickRecord
{
    public string SendPublicId { get; set; } = string.Empty;
    public string RecipientPublicId { get; set; } = string.Empty;
    public string LinkPublicId { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public DateTime ClickedUtc { get; set; }
}
/// <summary>One raw event as accepted by the collector.</summary>
public sealed class EmailOwnEvent
{
    public string Kind { get; set; } = string.Empty;
    public string SendPublicId { get; set; } = string.Empty;
    public string RecipientPublicId { get; set; } = string.Empty;
    public string LinkPublicId { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public DateTime AtUtc { get; set; }
    /// <summary>The key by which a repeated event is recognized as one.</summary>
    public string DedupeKey { get; set; } = string.Empty;
}
/// <summary>One send row as the dialog lists it, with its headline counts already reduced.</summary>
public sealed class EmailSendSummary
{
    public string PublicId { get; init; } = string.Empty;
    public DateTime CreatedUtc { get; init; }
    public EmailSendKind Kind { get; init; }
    public string Subject { get; init; } = string.Empty;
    public int Sent { get; init; }
    public int Delivered { get; init; }
    public int Bounced { get; init; }
    public int Opens { get; init; }
    public int UniqueOpens { get; init; }
    public int Clicks { get; init; }
    /// <summary>The send an automatic resend copies.</summary>
    public string ParentPublicId { get; init; } = string.Empty;
    /// <summary>True for a resend itself.</summary>
    public bool IsResend { get; init; }
    /// <summary>Root plus every resend, so figures cover the whole attempt.</summary>
    public int CombinedSent { get; init; }
    public int CombinedDelivered { get; init; }
    public int CombinedBounced { get; init; }
    public int CombinedOpens { get; init; }
    public int CombinedUniqueOpens { get; init; }
    public int CombinedClicks { get; init; }
}
/// <summary>One link with the clicks it collected, already grouped.</summary>
public sealed class EmailLinkTotal
{
    public string Url { get; init; } = string.Empty;
    public int Clicks { get; init; }
}
/// <summary>One row of a person's email history.</summary>
public sealed class EmailPersonRow
{
    public DateTime WhenUtc { get; init; }
    public EmailSendKind Kind { get; init; }
    public string Subject { get; init; } = string.Empty;
    public bool Opened { get; init; }
    public int OpenCount { get; init; }
    public DateTime? FirstOpenUtc { get; init; }
    public DateTime? LastOpenUtc { get; init; }
    public int ClickCount { get; init; }
    public DateTime? FirstClickUtc { get; init; }
    public DateTime? LastClickUtc { get; init; }
    public string Link { get; init; } = string.Empty;
    /// <summary>True for an automatic resend.</summary>
    public bool IsResend { get; init; }
}
