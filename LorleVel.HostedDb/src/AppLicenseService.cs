/*
 * Turns a Stripe checkout webhook for an app licence into a signed, stored and mailed licence, and
 * also imports and exports the customer register as CSV. HandleCheckoutAsync filters and verifies
 * the event, reads the order, then hands a paid order to IssuePaidAsync. IssuePaidAsync either
 * reuses a record already stored for the same session id, or finds the renewing customer, signs,
 * inserts and passes the record to EmailAndMarkAsync. The store is the shared state: a record
 * whose licence text starts with '<' counts as signed, and its Emailed flag decides whether a
 * repeat only relinks the portal or mails again.
 */
using System.Globalization;
using LorleVel.Licensing;
namespace LorleVel.HostedDb;

///<summary>Takes the sale of a portable Data Studio licence, finds your
/// customer, signs the licence for it, records the sale and mails it.</summary>
public sealed partial class AppLicenseService
{
    private readonly ILicenseCustomerStore _store;
    private readonly IAppLicenseSigner _signer;
    private readonly ILicenseMailer _mail;
    private readonly ILicenseLog _log;
    private readonly AppLicensePrices _prices;
    private readonly string _alertEmail;
    /// <summary>
    /// Defaults to DateTime.UtcNow and is read again at each use, so the purchase date and
    /// CreatedUtc of one record come from separate reads.
    /// </summary>
    private readonly Func<DateTime> _clock;
    private readonly IPortalLicenseLink _portal;
    public AppLicenseService(ILicenseCustomerStore store, IAppLicenseSigner signer,
        ILicenseMailer mail, ILicenseLog log, AppLicensePrices prices, string alertEmail,
        Func<DateTime>? clock = null, IPortalLicenseLink? portalLink = null)
    {
        _store = store;
        _signer = signer;
        _mail = mail;
        _log = log;
        _prices = prices ?? new AppLicensePrices();
        // A blank alert address falls back to a built-in default; any other value is trimmed.
        _alertEmail = string.IsNullOrWhiteSpace(alertEmail) ? "robin@licensing.example" : alertEmail.Trim();
        _clock = clock ?? (() => DateTime.UtcNow);
        // The ?? fallback means _portal is never null, so LinkPortalAsync needs no null check.
        _portal = portalLink ?? new NoPortalLicenseLink();
    }

    public async Task<AppLicenseResult> HandleCheckoutAsync(string payload,
        string signatureHeader, string webhookSecret, CancellationToken cancellationToken)
    {
        // Payloads that are not app licence checkouts return NotOurEvent before any signature
        // check, so they cause no log entry or alert here.
        if (!AppLicenseCheckout.IsAppLicense(payload, _prices))
        {
            return new AppLicenseResult { NotOurEvent = true, Accepted = false,
                Detail = "Not an app license checkout." };
        }
        WebhookDecision decision = StripeWebhooks.Decide(payload, signatureHeader, webhookSecret, _clock());
        if (!decision.Accepted)
        {
            _log.Expected("App license webhook was refused. " + decision.Rejection);
            // Only a refusal whose text mentions "not configured" triggers an operator alert;
            // other signature refusals are just logged as expected. No order is known yet, so the
            // alert passes an empty id and AlertAsync keys it on the step name alone.
            bool alert = decision.Rejection.Contains("not configured", StringComparison.OrdinalIgnoreCase);
            if (alert)
            {
                await AlertAsync(string.Empty, "check signature", decision.Rejection,
                    cancellationToken).ConfigureAwait(false);
            }
            return new AppLicenseResult { Accepted = false, Detail = decision.Rejection,
                Step = "check signature", Alerted = alert };
        }
        AppLicenseRead read = AppLicenseCheckout.Read(payload, _prices);
        if (read.Kind == AppLicenseReadKind.NotLicense)
        {
            // Read repeats the licence filter, so a payload that passed IsAppLicense can still
            // come back as not ours.
            return new AppLicenseResult { NotOurEvent = true, Detail = "Not an app license checkout." };
        }
        // An absent order yields an empty id, used in log text and as the alert key.
        string by = read.Order?.SessionId ?? string.Empty;
        if (read.Kind == AppLicenseReadKind.Refused)
        {
            // An unpaid checkout is logged as expected and returns Accepted = true with no alert;
            // any other refusal is logged as unexpected and alerted under "read checkout", still
            // with Accepted = true.
            if (read.Reason.Contains("not paid", StringComparison.OrdinalIgnoreCase))
            {
                _log.Expected("App license checkout " + by + " is not paid yet.");
                return new AppLicenseResult { Accepted = true, Detail = read.Reason };
            }
            _log.Unexpected("App license checkout " + by + " was refused. " + read.Reason);
            bool alert = await AlertAsync(by, "read checkout", read.Reason, cancellationToken).ConfigureAwait(false);
            return new AppLicenseResult { Accepted = true, Detail = read.Reason,
                Step = "read checkout", Alerted = alert };
        }
        // Any remaining read kind is handled as a paid order.
        return await IssuePaidAsync(read.Order!, cancellationToken).ConfigureAwait(false);
    }

    ///<summary>Emails the stored licence again without signing a new one.</summary>
    public Task<AppLicenseResult> ResendAsync(string supportNumber, string email,
        CancellationToken cancellationToken)
        => SendStoredAsync(supportNumber, email, LicenseMailKind.Copy, false, cancellationToken);

    public Task<AppLicenseResult> ReissueAsync(string supportNumber, string email,
        CancellationToken cancellationToken)
        => SendStoredAsync(supportNumber, email, LicenseMailKind.New, true, cancellationToken);

    /// <summary>
    /// Repeated calls for the same session id reuse the stored record instead of signing again.
    /// </summary>
    private async Task<AppLicenseResult> IssuePaidAsync(AppLicenseOrder order,
        CancellationToken cancellationToken)
    {
        LicenseCustomerRecord? existing = _store.FindByOrder(order.SessionId);
        // If the stored record was already emailed, only the portal link is sent and "Already
        // issued." returns. Otherwise the mail is tried again for the stored licence, so an
        // earlier mail failure gets another attempt on the next event.
        if (existing is not null && existing.LicenseFile.StartsWith('<'))
        {
            // Already signed for this order.
            if (existing.Emailed)
            {
                _log.Expected("App license " + order.SessionId + " was already issued.");
                await LinkPortalAsync(existing, cancellationToken).ConfigureAwait(false);
                return new AppLicenseResult { Accepted = true, Detail = "Already issued." };
            }
            return await EmailAndMarkAsync(existing, LicenseMailKind.New, cancellationToken).ConfigureAwait(false);
        }

        // A support renewal finds the existing customer; a new sale needs
        // its own church and contact.
        LicenseCustomerRecord? previous = null;
        // Any non-default Kind is handled as a renewal. The customer is looked up by support
        // number, then by email, and with no match the order is alerted under "find customer" and
        // returns Accepted = true without signing.
        if (order.Kind != default)
        {
            previous = Find(order.SupportNumber, order.Email);
            if (previous is null)
            {
                _log.Unexpected("App license renewal " + order.SessionId + " No register row matches this renewal.");
                bool alert0 = await AlertAsync(order.SessionId, "find customer", "No register row matches this renewal.", cancellationToken).ConfigureAwait(false);
                return new AppLicenseResult { Accepted = true, Detail = "No register row matches this renewal.",
                    Step = "find customer", Alerted = alert0 };
            }
        }
        else if (order.Church.Length == 0 || !order.Email.Contains('@'))
        {
            // A new sale needs a non-empty church and an email containing '@'; for example, church
            // "" fails whatever the email is.
            _log.Unexpected("App license " + order.SessionId + " The checkout needs a church name and an email address.");
            bool alert1 = await AlertAsync(order.SessionId, "read checkout", "The checkout needs a church name and an email address.", cancellationToken).ConfigureAwait(false);
            return new AppLicenseResult { Accepted = true, Detail = "The checkout needs a church name and an email address.",
                Step = "read checkout", Alerted = alert1 };
        }
        // For a renewal, every customer field comes from the stored record, so a different church
        // or email on the checkout is ignored; oldNumber stays empty for a new sale.
        string church = previous?.Church ?? order.Church;
        string email = previous?.Email ?? order.Email;
        string contact = previous?.ContactName ?? order.ContactName;
        string oldNumber = previous?.SupportNumber ?? string.Empty;
        DateTime today = _clock().Date;
        // A renewal extends from the current end date; a new sale starts from today.
        string supportThrough = previous is null
            ? AppLicenseDates.NewSupportThrough(today)
            : AppLicenseDates.ExtendSupportThrough(today, previous.SupportThrough);
        LicenseRequest request = new LicenseRequest
        {
            Church = church, Email = email, ContactName = contact,
            OrderNumber = order.SessionId, SupportThrough = supportThrough,
            SupportNumber = oldNumber
        };
        IssuedLicense signed;
        // Any exception from Sign is logged, alerted under "sign license" and returned as Accepted
        // = false with nothing stored, so a later event for the same order tries signing again.
        try { signed = _signer.Sign(request); }
        catch (Exception signFailure)
        {
            _log.Unexpected("App license " + order.SessionId + " could not be signed.", signFailure);
            bool alert2 = await AlertAsync(order.SessionId, "sign license", "The license could not be signed.", cancellationToken).ConfigureAwait(false);
            return new AppLicenseResult { Accepted = false, Detail = "The license could not be signed.",
                Step = "sign license", Alerted = alert2 };
        }
        // Church, contact, email, support date and number are taken from the signed licence rather
        // than the request, so the register holds whatever the signer returned. Emailed starts
        // false until the mail succeeds.
        LicenseCustomerRecord record = new LicenseCustomerRecord
        {
            Church = signed.Church,
            ContactName = signed.ContactName,
            Email = signed.Email,
            PurchaseDate = today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            OrderNumber = order.SessionId,
            LicenseId = signed.Id.ToString("D"),
            SupportThrough = signed.SupportThrough,
            SupportNumber = signed.SupportNumber,
            LicenseFile = signed.Xml,
            Language = order.Language,
            Emailed = false,
            CreatedUtc = _clock().ToString("o", CultureInfo.InvariantCulture)
        };
        try
        {
            // A failed insert is handled as another writer having stored the same session id. The
            // record is read back and, if it holds a signed licence, treated like the repeat case
            // above, and the licence signed in this call is discarded. A missing or unsigned
            // record raises InvalidOperationException, which the catch below turns into a "save
            // register" alert with Accepted = false.
            if (!_store.TryInsert(record))
            {
                LicenseCustomerRecord? concurrent = _store.FindByOrder(order.SessionId);
                if (concurrent is not null && concurrent.LicenseFile.StartsWith('<'))
                {
                    if (concurrent.Emailed)
                    {
                        _log.Expected("App license " + order.SessionId + " was already issued.");
                        await LinkPortalAsync(concurrent, cancellationToken).ConfigureAwait(false);
                        return new AppLicenseResult { Accepted = true, Detail = "Already issued." };
                    }
                    return await EmailAndMarkAsync(concurrent, LicenseMailKind.New, cancellationToken).ConfigureAwait(false);
                }
                throw new InvalidOperationException("The license order is already reserved.");
            }
        }
        catch (Exception registerFailure) when (registerFailure is not OperationCanceledException)
        {
            // Cancellation passes through the filter; any other store error, including the
            // exception thrown above, ends here.
            _log.Unexpected("App license " + order.SessionId + " could not be saved.", registerFailure);
            bool alert3 = await AlertAsync(order.SessionId, "save register", "The license register could not be saved.", cancellationToken).ConfigureAwait(false);
            return new AppLicenseResult { Accepted = false, Detail = "The license register could not be saved.",
                Step = "save register", Alerted = alert3 };
        }
        _log.Info("App license " + order.SessionId + " was signed for " + signed.Church +
            ". License id " + signed.Id.ToString("D") + ". Support number " + signed.SupportNumber + ".");
        return await EmailAndMarkAsync(record, LicenseMailKind.New, cancellationToken).ConfigureAwait(false);
    }

    private async Task LinkPortalAsync(LicenseCustomerRecord record, CancellationToken cancellationToken)
        => await _portal.SendAsync(record, cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// The portal link is sent before the mail, whatever the mail's outcome. On a failed send,
    /// Expected only picks the log level: both kinds alert under "send email" and return Accepted =
    /// false with Emailed still false.
    /// </summary>
    private async Task<AppLicenseResult> EmailAndMarkAsync(LicenseCustomerRecord record,
        LicenseMailKind kind, CancellationToken cancellationToken)
    {
        await LinkPortalAsync(record, cancellationToken).ConfigureAwait(false);
        LicenseMailMessage message = LicenseMail.Compose(record.Church, record.Email,
            record.SupportNumber, record.SupportThrough, record.LicenseFile, record.Language, kind);
        LicenseMailSendResult sent = await _mail.SendAsync(message, cancellationToken).ConfigureAwait(false);
        if (!sent.Sent)
        {
            if (sent.Expected) { _log.Expected("License email for " + record.OrderNumber + " was not sent. " + sent.Detail); }
            else { _log.Unexpected("License email for " + record.OrderNumber + " was not sent. " + sent.Detail); }
            bool alert = await AlertAsync(record.OrderNumber, "send email", sent.Detail, cancellationToken).ConfigureAwait(false);
            return new AppLicenseResult { Accepted = false, Detail = sent.Detail, Step = "send email", Alerted = alert };
        }
        // The flag is set on the passed record object itself before Update, so the caller's
        // instance shows Emailed = true even if Update throws.
        record.Emailed = true;
        try { _store.Update(record); }
        catch (Exception storeFailure) when (storeFailure is not OperationCanceledException)
        {
            // The licence went out. Losing the mark only means a later poll of
            // the same event could mail a duplicate; the sale is not at risk.
            _log.Unexpected("License " + record.OrderNumber + " was emailed and the register was not marked.", storeFailure);
        }
        string detail = kind == LicenseMailKind.Copy ? "A copy of the license was sent." : "The license email was sent.";
        _log.Expected("License " + record.OrderNumber + ". " + detail);
        return new AppLicenseResult { Accepted = true, Detail = detail };
    }

    ///<summary>One mail to the operator for one order and one step, sent only
    /// once per order and step. A mail that cannot be sent is logged and not
    /// fatal.</summary>
    private async Task<bool> AlertAsync(string orderId, string step, string detail,
        CancellationToken cancellationToken)
    {
        // The key is the order id, or the step name when the id is blank; for example, a signature
        // configuration refusal notes ("check signature", "check signature"). When the store
        // reports the pair as already noted, no mail goes out and false returns.
        if (!_store.TryNoteAlert(string.IsNullOrWhiteSpace(orderId) ? step : orderId, step))
        {
            _log.Expected("Robin was already mailed about " + orderId + " at step " + step + ".");
            return false;
        }
        LicenseMailMessage message = LicenseMail.Alert(_alertEmail, orderId, step, detail);
        LicenseMailSendResult sent = await _mail.SendAsync(message, cancellationToken).ConfigureAwait(false);
        // A failed alert mail returns false without throwing, so the caller's result still reports
        // the original failure.
        if (!sent.Sent)
        {
            _log.Unexpected("The failure alert for " + orderId + " at step " + step + " was not sent. " + sent.Detail);
            return false;
        }
        _log.Expected("Robin was mailed about order " + orderId + " at step " + step + ".");
        return true;
    }

    private LicenseCustomerRecord? Find(string supportNumber, string email)
    {
        // The support number wins over email. A blank support number, or one with no match, falls
        // back to the latest record for the email, and two blank inputs return null without a
        // store call.
        if (!string.IsNullOrWhiteSpace(supportNumber))
        {
            LicenseCustomerRecord? byNumber = _store.FindLatestBySupportNumber(supportNumber);
            if (byNumber is not null) { return byNumber; }
        }
        return string.IsNullOrWhiteSpace(email) ? null : _store.FindLatestByEmail(email);
    }

    ///<summary>A register cell holds either the signed XML or a file name.
    /// Both forms come back here as the signed XML.</summary>
    private static string ResolveLicense(string cell, Func<string, string>? readFile)
    {
        string value = cell ?? string.Empty;
        // Text whose first non-blank character is '<' is returned untrimmed. Otherwise readFile is
        // tried with the cell as a file name; for example, "lic.xml" with readFile returning ""
        // comes back as "lic.xml" itself.
        if (value.TrimStart().StartsWith('<')) { return value; }
        if (readFile is not null && value.Length > 0)
        {
            string fromFile = readFile(value);
            if (!string.IsNullOrWhiteSpace(fromFile)) { return fromFile; }
        }
        return value;
    }

    ///<summary>Loads a register that already tracks support exactly as DataStudio expects.</summary>
    public int ImportCsv(string csv, Func<string, string>? readFile)
    {
        int imported = 0;
        foreach (LorleVel.Licensing.CustomerRow row in LorleVel.Licensing.CustomerRegisterCsv.Read(csv))
        {
            string license = ResolveLicense(row.LicenseFile, readFile);
            // A row without an order number still needs a unique order id so
            // TryInsert does not collide on the empty string.
            string order = string.IsNullOrWhiteSpace(row.OrderNumber) ? "import-" + row.LicenseId.Trim() : row.OrderNumber.Trim();
            if (order.Length == 0) { continue; }
            // Rows whose order id is already stored are skipped, so importing the same CSV twice
            // adds nothing the second time.
            if (_store.FindByOrder(order) is not null) { continue; }
            // Imported rows get Emailed = true and language "en". A later checkout for the same
            // order id therefore sends no mail when the licence text starts with '<'.
            LicenseCustomerRecord record = new LicenseCustomerRecord
            {
                Church = row.Church,
                ContactName = row.ContactName,
                Email = row.Email,
                PurchaseDate = row.PurchaseDate,
                OrderNumber = order,
                LicenseId = row.LicenseId,
                SupportThrough = row.SupportThrough,
                SupportNumber = row.SupportNumber,
                LicenseFile = license,
                Language = "en",
                Emailed = true,
                CreatedUtc = _clock().ToString("o", CultureInfo.InvariantCulture)
            };
            // Only successful inserts are counted, so the result can be lower than the number of
            // rows read.
            if (_store.TryInsert(record)) { imported++; }
        }
        _log.Expected("License register import stored " + imported.ToString(CultureInfo.InvariantCulture) + " rows.");
        return imported;
    }

    ///<summary>Writes the register for export to DataStudio's import.</summary>
    public string ExportCsv()
    {
        // Every stored record is written; Language, Emailed and CreatedUtc are not copied into the
        // export rows.
        return LorleVel.Licensing.CustomerRegisterCsv.Write(_store.List().Select(row =>
            new LorleVel.Licensing.CustomerRow
            {
                Church = row.Church,
                ContactName = row.ContactName,
                Email = row.Email,
                PurchaseDate = row.PurchaseDate,
                OrderNumber = row.OrderNumber,
                LicenseId = row.LicenseId,
                SupportThrough = row.SupportThrough,
                SupportNumber = row.SupportNumber,
                LicenseFile = row.LicenseFile
            }).ToList());
    }
}
