/*
 * Turns stored offering gifts into one row per fund line, then renders those rows as a CSV file, a
 * plain-text e-mail body, or fund and donor totals for the PDF builder. A timer calls
 * SendIfDueAsync, which checks the saved accountant settings and, at most once a day within one
 * run, hands off to SendAsync. SendAsync works out the week, reads the gifts, writes the file to
 * the temp folder and mails it. Rows whose status OfferingDatabase.GiftStatusSkipsTotals flags
 * stay in the file but are left out of every sum.
 */
using System.Globalization;
using System.Text;

namespace PrineZo;

public static class GivingAccountantExport
{
    public const DayOfWeek DefaultServiceDay = DayOfWeek.Sunday;
    public const DayOfWeek DefaultExportDay = DayOfWeek.Monday;

    /// <summary>
    /// Only "pdf", in any letter case and ignoring surrounding spaces, picks the PDF label; null,
    /// empty or any other value gets the CSV label.
    /// </summary>
    public static string ButtonLabel(string format, string accountantEmail) =>
        string.Equals((format ?? string.Empty).Trim(), "pdf", StringComparison.OrdinalIgnoreCase)
            ? Strings.StripeGiving_Export_SavePdf_Text
            : Strings.StripeGiving_Export_SaveCsv_Text;

    public static bool LooksLikeEmail(string value)
    {
        value = (value ?? string.Empty).Trim();
        int at = value.IndexOf('@');
        return at > 0 && at < value.Length - 3
            && !value.Contains(' ', StringComparison.Ordinal)
            && value.IndexOf('.', at) > at + 1;
    }

    public static List<GivingExportRow> RowsFrom(IEnumerable<OfferingDatabase.OfferingGift> gifts)
    {
        var rows = new List<GivingExportRow>();
        if (gifts is null) { return rows; }
        foreach (var gift in gifts)
        {
            // Source falls back to the gift type when no source is stored. The reference prefers
            // the Stripe payment id, then the Tithely transaction id, then the check number.
            string source = gift.GiftSource.Length > 0 ? gift.GiftSource : gift.GiftType;
            string reference = gift.StripePaymentIntentId.Length > 0 ? gift.StripePaymentIntentId
                : gift.TithelyTransactionId.Length > 0 ? gift.TithelyTransactionId : gift.CheckNumber;
            var lines = OfferingDatabase.FundLines(gift);
            // A gift with no fund allocations becomes one row with its own fund and amount.
            // Otherwise each allocation becomes a row carrying the gift's date, donor, status and
            // reference, so a split gift repeats its reference across rows.
            if (lines.Count == 0)
            {
                rows.Add(Line(gift, source, gift.FundName, gift.Amount, reference));
                continue;
            }
            foreach (var allocation in lines)
            {
                rows.Add(Line(gift, source, allocation.FundName, allocation.Amount, reference));
            }
        }
        return rows;
    }

    public static string BuildCsv(IReadOnlyList<GivingExportRow> rows)
    {
        var sb = new StringBuilder();
        // The header is written even for null or empty input, so the file always has at least this
        // line.
        sb.AppendLine("Date,Source,Donor,Email,Fund,Amount,Status,Reference");
        if (rows is null) { return sb.ToString(); }
        foreach (var row in rows)
        {
            // Dates and amounts use the invariant culture so the file reads the same on any
            // machine. The amount is never quoted because the 0.00 format has no group separator;
            // 12.5 is written as 12.50.
            sb.Append(Csv(row.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))).Append(',');
            sb.Append(Csv(row.Source)).Append(',');
            sb.Append(Csv(row.Donor)).Append(',');
            sb.Append(Csv(row.Email)).Append(',');
            sb.Append(Csv(row.Fund)).Append(',');
            sb.Append(row.Amount.ToString("0.00", CultureInfo.InvariantCulture)).Append(',');
            // An empty status is written as paid.
            sb.Append(Csv(row.Status.Length > 0 ? row.Status : "paid")).Append(',');
            sb.Append(Csv(row.Reference));
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>
    /// The line count includes every row, even those left out of the total. The total only adds
    /// rows whose status GiftStatusSkipsTotals does not flag, and lines end in CRLF.
    /// </summary>
    public static string EmailBody(DateTime start, DateTime end, IReadOnlyList<GivingExportRow> rows)
    {
        decimal total = 0;
        int lines = rows?.Count ?? 0;
        if (rows is not null)
        {
            foreach (var row in rows)
            {
                if (!OfferingDatabase.GiftStatusSkipsTotals(row.Status)) { total += row.Amount; }
            }
        }
        return "Giving summary " + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            + " through " + end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".\r\n"
            + lines.ToString(CultureInfo.InvariantCulture) + " fund lines. Counted total "
            + total.ToString("0.00", CultureInfo.InvariantCulture) + ".\r\n"
            + "Refunded and disputed gifts are in the file and are not in that total.\r\n\r\n"
            + Strings.StripeGiving_GrossNote;
    }

    /// <summary>
    /// Sums the non-skipped rows by fund and by donor. Keys compare case-insensitively, so
    /// "Building" and "building" merge under whichever spelling came first. An empty fund counts as
    /// "Fund" and an empty donor as "No name", and both lists come back sorted by name, ignoring
    /// case.
    /// </summary>
    public static (List<KeyValuePair<string, decimal>> Funds, List<KeyValuePair<string, decimal>> Donors) Totals(
        IReadOnlyList<GivingExportRow> rows)
    {
        var byFund = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        var byDonor = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        if (rows is not null)
        {
            foreach (var row in rows)
            {
                if (OfferingDatabase.GiftStatusSkipsTotals(row.Status)) { continue; }
                Add(byFund, row.Fund.Length > 0 ? row.Fund : "Fund", row.Amount);
                Add(byDonor, row.Donor.Length > 0 ? row.Donor : "No name", row.Amount);
            }
        }
        return (Sorted(byFund), Sorted(byDonor));
    }

    /// <summary>
    /// Holds the date of the last send attempt in this process. It starts at MinValue and is lost
    /// when the program closes, so the once-a-day limit only holds within one run.
    /// </summary>
    private static DateTime _triedOn = DateTime.MinValue;

    /// <summary>
    /// Called by the office timer: on the export day, once, e-mails the summary to the accountant
    /// when an address is saved and it was not sent today. One try a day while the program runs.
    /// </summary>
    public static async Task SendIfDueAsync(DateTime today)
    {
        StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
        // Any failed check returns quietly: no plausible address, not the export day, already
        // recorded as sent today, or already tried today.
        if (!LooksLikeEmail(settings.AccountantEmail) || today.DayOfWeek != settings.ExportDay
            || settings.LastExportDate?.Date == today.Date || _triedOn == today.Date) { return; }
        // The stamp is set before the await, so a failed send is not retried until the next run. A
        // timer tick that arrives while the mail is in flight also finds today already tried.
        _triedOn = today.Date;
        // ConfigureAwait(true) resumes on the captured context; the outcome's user text goes to
        // the log.
        SimpleFileLogger.LogInfo("Giving summary for the accountant: " + (await SendAsync(settings, today).ConfigureAwait(true)).UserText);
    }

    /// <summary>
    /// E-mails the week ending on the last service day (on or before today) as CSV or PDF, through
    /// the program's mail path, and records the send when the mail is accepted or queued.
    /// </summary>
    public static async Task<MinistryOutboundMail.SendOutcome> SendAsync(StripeGivingSettings settings, DateTime today)
    {
        // End is the most recent service day on or before today, and the +7 keeps the difference
        // non-negative before % 7. With Sunday as the service day, a Wednesday (3) steps back (3 -
        // 0 + 7) % 7 = 3 days to Sunday. A Sunday steps back 0 days and a Saturday steps back 6.
        DateTime end = today.Date.AddDays(-(((int)today.DayOfWeek - (int)settings.ServiceDay + 7) % 7));
        // Start is six days earlier, so the range spans seven calendar days ending on the service
        // day.
        DateTime start = end.AddDays(-6);
        List<GivingExportRow> rows = RowsFrom(OfferingDatabase.Instance.GetGiftsForRange(start, end));
        bool pdf = string.Equals(settings.ExportFormat, "pdf", StringComparison.OrdinalIgnoreCase);
        // The temp file is named after the dates, so sending the same week again writes over the
        // earlier file.
        string path = Path.Combine(Path.GetTempPath(), "giving-summary-" + start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
            + "-" + end.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + (pdf ? ".pdf" : ".csv"));
        // The PDF heading uses the saved ministry name, or an empty name when settings are
        // missing.
        File.WriteAllBytes(path, pdf
            ? GivingAccountantPdf.Build(FormApplicationSettings.Instance?.UserSettings?.MinistryName ?? string.Empty, start, end, rows)
            : Encoding.UTF8.GetBytes(BuildCsv(rows)));
        // The attachment is described as application/pdf or text/csv to match the file written
        // above.
        MinistryOutboundMail.SendOutcome outcome = await MinistryOutboundMail.SendFilesAsync("Giving summary", settings.AccountantEmail,
            "Giving summary " + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " through " + end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            EmailBody(start, end, rows), new[] { new MinistryOutboundMail.OutgoingFile(path, pdf ? "application" : "text", pdf ? "pdf" : "csv") }).ConfigureAwait(true);
        // Only an accepted or queued mail records the send. Otherwise the last export date stays
        // as it was, so a later run on the same export day tries again.
        if (outcome.Accepted || outcome.Queued) { OfferingDatabase.Instance.MarkGivingExportSent(today); }
        return outcome;
    }

    /// <summary>
    /// Null text fields become empty strings here, which lets BuildCsv and Totals read Length on
    /// every field.
    /// </summary>
    private static GivingExportRow Line(OfferingDatabase.OfferingGift gift, string source, string fund, decimal amount, string reference) =>
        new()
        {
            Date = gift.OfferingDate,
            Source = source ?? string.Empty,
            Donor = gift.GiverName ?? string.Empty,
            Email = gift.DonorEmail ?? string.Empty,
            Fund = fund ?? string.Empty,
            Amount = amount,
            Status = gift.GiftStatus ?? string.Empty,
            Reference = reference ?? string.Empty
        };

    private static void Add(Dictionary<string, decimal> totals, string key, decimal amount)
    {
        // A missing key leaves current at zero, so the first amount starts the sum.
        totals.TryGetValue(key, out decimal current);
        totals[key] = current + amount;
    }

    private static List<KeyValuePair<string, decimal>> Sorted(Dictionary<string, decimal> totals) =>
        totals.OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase)
            .Select(pair => new KeyValuePair<string, decimal>(pair.Key, pair.Value))
            .ToList();

    /// <summary>
    /// Quotes a field only when it holds a comma, quote, CR or LF, and doubles any inner quotes.
    /// For example, He said "hi" is written as "He said ""hi""".
    /// </summary>
    private static string Csv(string value)
    {
        string text = value ?? string.Empty;
        if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) { return text; }
        return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
    }
}
