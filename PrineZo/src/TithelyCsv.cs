/*
 * Turns giving-export CSV text into typed rows. Parse picks the delimiter from the header line and
 * splits the text into records, keeping quoted fields whole. It matches normalized header names
 * against the alias lists, then maps each later record to a TithelyCsvRow. Missing amount or date
 * columns give a failed TithelyCsvFile, not an exception. Parse keeps every non-blank data row: a
 * row with an unreadable date or amount gets null for it, and a row with a failed status gets
 * StatusAccepted set to false. ReadFile adds file reading and error logging on top of Parse.
 */
using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>Reads a Tithely giving export. Tithely assigns different column names over time,
/// so the reader looks for common header names instead of fixed positions.</summary>
public static class TithelyCsv
{
    /// <summary>
    /// Aliases are written in normalized form: lower case, with words split by single spaces.
    /// FindHeader tries them in this order, so an earlier alias wins over an earlier column. A file
    /// with both "Net" and "Gross Amount" uses Gross Amount.
    /// </summary>
    private static readonly string[] AmountHeaders =
    {
        "amount", "gift amount", "donation amount", "gross amount", "gross", "total amount", "net amount", "net", "amount cents", "amount in cents"
    };

    /// <summary>
    /// Matched the same way as the amount aliases: the first alias present in the file wins,
    /// whatever its column position.
    /// </summary>
    private static readonly string[] DateHeaders =
    {
        "date", "gift date", "donation date", "transaction date", "giving date", "charge date", "created at", "created", "deposit date", "deposited"
    };

    /// <summary>
    /// A full-name column is preferred per row; first and last name columns are joined only when
    /// that row's full name is empty.
    /// </summary>
    private static readonly string[] NameHeaders =
    {
        "name", "donor name", "donor", "giver name", "giver", "full name", "contributor name", "contributor", "billing name"
    };

    private static readonly string[] FirstNameHeaders = { "first name", "firstname", "donor first name", "giver first name", "billing first name" };
    private static readonly string[] LastNameHeaders = { "last name", "lastname", "donor last name", "giver last name", "billing last name" };
    /// <summary>
    /// "e mail" is the form NormalizeHeader gives a header such as "E-Mail".
    /// </summary>
    private static readonly string[] EmailHeaders = { "email", "e mail", "email address", "e mail address", "donor email", "giver email" };
    private static readonly string[] FundHeaders = { "fund", "fund name", "giving type", "designation", "purpose", "campaign", "fund designation" };
    /// <summary>
    /// The generic "charge" and "id" come last, so they are used only when no more specific column
    /// exists.
    /// </summary>
    private static readonly string[] TransactionHeaders = { "transaction id", "charge id", "payment id", "tithely id", "donation id", "charge", "id" };
    private static readonly string[] DonorIdHeaders = { "donor id", "donor account", "account id", "tithely donor id", "user id", "giver id" };
    private static readonly string[] StatusHeaders = { "status", "payment status", "charge status", "state" };

    // Only rows that clearly did not succeed are skipped. An export with no status column still imports.
    private static readonly string[] FailedStatuses =
    {
        "failed", "failure", "refunded", "refund", "void", "voided", "canceled", "cancelled", "declined", "error",
        "pending", "incomplete", "unpaid", "reversed", "chargeback"
    };

    /// <summary>
    /// This text is shown on its own and is also appended to the error Parse returns when required
    /// columns are missing.
    /// </summary>
    public static string DescribeExpectedColumns()
    {
        return "Expected Tithely Giving columns (header names can vary):\r\n" +
               "Amount, Date, donor name or First Name and Last Name, Email,\r\n" +
               "Fund or Giving Type, and Transaction ID or Charge ID when the export has one.\r\n" +
               "Status is optional. Failed, refunded, voided, canceled, declined, and pending rows are skipped.\r\n" +
               "Amounts are dollars unless the amount header says cents.";
    }

    /// <summary>
    /// A blank path fails before the disk is touched. Any exception from reading or parsing is
    /// logged and reported as one generic message.
    /// </summary>
    public static TithelyCsvFile ReadFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return TithelyCsvFile.Failed("Choose a CSV file.");
        try
        {
            // Tithely exports are plain text with a standard header row.
            string content = File.ReadAllText(path, Encoding.UTF8);
            return Parse(content);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Tithely CSV could not be read", ex);
            return TithelyCsvFile.Failed("The CSV file could not be read.");
        }
    }

    /// <summary>
    /// Records are read before headers are matched, so a quoted header containing a newline still
    /// counts as one header row.
    /// </summary>
    public static TithelyCsvFile Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return TithelyCsvFile.Failed("The file is empty.");
        // Only the first line, outside quotes, decides the delimiter.
        char delimiter = DetectDelimiter(text);
        // Fields may contain newlines inside quotes, so whole records are read together.
        List<List<string>> records = ReadRecords(text, delimiter);
        // ReadRecords drops blank records, so a file of only blank lines ends here.
        if (records.Count == 0) return TithelyCsvFile.Failed("The file has no rows.");

        List<string> rawHeaders = records[0];
        var headers = rawHeaders.Select(NormalizeHeader).ToList();
        int amountIndex = FindHeader(headers, AmountHeaders);
        int dateIndex = FindHeader(headers, DateHeaders);
        // The failure lists the trimmed, non-empty raw headers, so the user can see what the file
        // actually had.
        if (amountIndex < 0 || dateIndex < 0)
        {
            string found = string.Join(", ", rawHeaders.Select(static header => header.Trim()).Where(static header => header.Length > 0));
            if (found.Length == 0) found = "(none)";
            return TithelyCsvFile.Failed("This file does not look like a Tithely giving export. Amount and date columns are required.\r\n\r\n" +
                DescribeExpectedColumns() + "\r\n\r\nHeaders in the file: " + found);
        }

        // The cents mode comes from the matched header's name. For example, "Amount (cents)"
        // normalizes to "amount cents", and a value of 1250 becomes 12.50.
        bool cents = headers[amountIndex].Contains("cent", StringComparison.Ordinal);
        int nameIndex = FindHeader(headers, NameHeaders);
        int firstIndex = FindHeader(headers, FirstNameHeaders);
        int lastIndex = FindHeader(headers, LastNameHeaders);
        int emailIndex = FindHeader(headers, EmailHeaders);
        int fundIndex = FindHeader(headers, FundHeaders);
        int transactionIndex = FindHeader(headers, TransactionHeaders);
        int donorIdIndex = FindHeader(headers, DonorIdHeaders);
        int statusIndex = FindHeader(headers, StatusHeaders);

        var rows = new List<TithelyCsvRow>();
        // Starts at 1 to skip the header. LineNumber is r + 1, which counts records. It differs
        // from physical line numbers when blank lines or quoted newlines appear.
        for (int r = 1; r < records.Count; r++)
        {
            List<string> fields = records[r];
            string rawAmount = Field(fields, amountIndex);
            string rawDate = Field(fields, dateIndex);

            string full = Field(fields, nameIndex);
            string first = Field(fields, firstIndex);
            string last = Field(fields, lastIndex);
            string donor = full;
            // With first "Ann" and an empty last name, the trim gives "Ann", not "Ann ".
            if (donor.Length == 0) donor = (first + " " + last).Trim();

            // A file with no status column gives an empty status for every row, and
            // IsSuccessfulStatus accepts empty.
            rows.Add(new TithelyCsvRow
            {
                LineNumber = r + 1,
                RawDate = rawDate,
                RawAmount = rawAmount,
                GiftDate = TryParseGiftDate(rawDate, out DateTime d) ? d : (DateTime?)null,
                Amount = TryParseDollars(rawAmount, cents, out decimal a) ? a : (decimal?)null,
                DonorName = donor,
                Email = Field(fields, emailIndex),
                FundName = Field(fields, fundIndex),
                TransactionId = NormalizeTransactionId(Field(fields, transactionIndex)),
                DonorId = NormalizeTransactionId(Field(fields, donorIdIndex)),
                Status = Field(fields, statusIndex),
                StatusAccepted = IsSuccessfulStatus(Field(fields, statusIndex))
            });
        }

        // An empty Error is what marks the result as a success.
        return new TithelyCsvFile { Error = string.Empty, Headers = rawHeaders, Rows = rows };
    }

    /// <summary>A stable key for matching a manual entry to the same Tithely row imported later.</summary>
    public static string Fingerprint(DateTime date, decimal amount, string email, string name, string fund)
    {
        return LorleVel.Tithely.TithelyPeopleMatch.Fingerprint(date, amount, email, name, fund);
    }

    public static string NormalizeTransactionId(string transactionId)
    {
        return LorleVel.Tithely.TithelyPeopleMatch.NormalizeTransactionId(transactionId);
    }

    /// <summary>
    /// Every path returns only the date part, so any time or zone in the text is dropped.
    /// </summary>
    public static bool TryParseGiftDate(string text, out DateTime date)
    {
        date = default;
        if (string.IsNullOrWhiteSpace(text)) return false;
        text = text.Trim();
        string[] exactFormats =
        {
            "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssZ",
            "M/d/yyyy", "M/d/yy", "MM/dd/yyyy", "M-d-yyyy", "MMMM d, yyyy", "MMM d, yyyy", "d MMM yyyy"
        };
        // The written date of an ISO timestamp is taken first, so a zone or offset never moves it
        // to another day; then exact formats, then invariant parsing, then the PC's culture, so an
        // ambiguous date such as 03/04/2024 reads as month first before local settings apply.
        if ((text.Length >= 10 && DateTime.TryParseExact(text[..10], "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo,
                DateTimeStyles.None, out date))
            || DateTime.TryParseExact(text, exactFormats, DateTimeFormatInfo.InvariantInfo,
                DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out date)
            || DateTime.TryParse(text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowWhiteSpaces, out date)
            || DateTime.TryParse(text, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AllowWhiteSpaces, out date))
        {
            // For example, "2024-03-05T23:30:00-05:00" already matched on its first ten characters
            // and stays March 5.
            date = date.Date;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false for text that does not parse, and for a result of zero, a negative value, or
    /// more than 999,999,999.99. Parse then stores null for the amount. Rounding is to two places,
    /// away from zero, so 12.345 becomes 12.35.
    /// </summary>
    public static bool TryParseDollars(string text, bool cents, out decimal amount)
    {
        amount = 0m;
        if (string.IsNullOrWhiteSpace(text)) return false;
        // Dollar signs and commas are removed before parsing, so commas act only as thousands
        // separators: "$1,234.50" becomes 1234.50.
        string cleaned = text.Trim().Replace("$", string.Empty).Replace(",", string.Empty).Trim();
        if (!decimal.TryParse(cleaned, NumberStyles.Number, CultureInfo.InvariantCulture, out amount)
            && !decimal.TryParse(cleaned, NumberStyles.Number, CultureInfo.CurrentCulture, out amount))
            return false;
        if (cents) amount /= 100m;
        amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        return amount > 0m && amount <= 999999999.99m;
    }

    /// <summary>
    /// The status is normalized and its spaces removed, then compared exactly. "Charge Back"
    /// becomes "chargeback" and fails, while "Partially Refunded" matches nothing and is accepted.
    /// </summary>
    public static bool IsSuccessfulStatus(string status)
    {
        if (string.IsNullOrWhiteSpace(status)) return true;
        string normalized = NormalizeHeader(status).Replace(" ", string.Empty);
        foreach (string failed in FailedStatuses)
        {
            if (normalized == failed) return false;
        }
        return true;
    }

    /// <summary>
    /// Counts delimiters on the first line only, outside quotes. Ties favor the comma, and tabs
    /// must beat both others. For example, "a;b,c" has one of each and picks the comma.
    /// </summary>
    private static char DetectDelimiter(string text)
    {
        int commas = 0;
        int semicolons = 0;
        int tabs = 0;
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"') { quoted = !quoted; continue; }
            if (quoted) continue;
            if (c == '\n' || c == '\r') break;
            if (c == ',') commas++;
            else if (c == ';') semicolons++;
            else if (c == '\t') tabs++;
        }
        if (tabs > commas && tabs > semicolons) return '\t';
        if (semicolons > commas) return ';';
        return ',';
    }

    /// <summary>
    /// A character-by-character state machine. A record ends at a line break outside quotes, and
    /// the delimiter or a line break inside quotes stays part of the field.
    /// </summary>
    private static List<List<string>> ReadRecords(string text, char delimiter)
    {
        var records = new List<List<string>>();
        var current = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"')
                {
                    // A doubled quote inside a quoted field is one literal quote.
                    if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else field.Append(c);
                continue;
            }

            // A quote anywhere in an unquoted field also starts quoted mode, and the quote itself
            // is not kept.
            if (c == '"') { quoted = true; continue; }
            if (c == delimiter)
            {
                current.Add(field.ToString());
                field.Clear();
                continue;
            }
            if (c == '\n' || c == '\r')
            {
                // CRLF is taken as a single break; a lone CR or LF also ends the record.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                current.Add(field.ToString());
                field.Clear();
                // Lines whose cells are all blank, such as ",,," or an empty line, are never kept.
                if (!IsBlank(current)) records.Add(current);
                current = new List<string>();
                continue;
            }
            field.Append(c);
        }

        // Keeps a last record that has no trailing line break.
        if (field.Length > 0 || current.Count > 0)
        {
            current.Add(field.ToString());
            if (!IsBlank(current)) records.Add(current);
        }

        return records;
    }

    private static bool IsBlank(List<string> row)
    {
        foreach (string cell in row)
        {
            if (!string.IsNullOrWhiteSpace(cell)) return false;
        }
        return true;
    }

    /// <summary>
    /// Aliases form the outer loop, so alias order sets the priority. If several columns match the
    /// same alias, the leftmost one is used.
    /// </summary>
    private static int FindHeader(IReadOnlyList<string> headers, string[] aliases)
    {
        foreach (string alias in aliases)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                if (headers[i] == alias) return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// An index of -1 for an absent column, or a short row, gives an empty string instead of an
    /// error.
    /// </summary>
    private static string Field(IReadOnlyList<string> row, int index)
    {
        if (index < 0 || index >= row.Count || row[index] == null) return string.Empty;
        return row[index].Trim();
    }

    /// <summary>
    /// Strips a byte-order mark and lowercases letters and digits. Each run of other characters
    /// becomes one space between words, with none at the ends. For example, "Gift Amount ($)"
    /// becomes "gift amount".
    /// </summary>
    private static string NormalizeHeader(string header)
    {
        if (string.IsNullOrWhiteSpace(header)) return string.Empty;
        var builder = new StringBuilder();
        bool separator = false;
        string trimmed = header.Trim().TrimStart('\uFEFF');
        foreach (char c in trimmed)
        {
            if (char.IsLetterOrDigit(c))
            {
                if (separator && builder.Length > 0) builder.Append(' ');
                separator = false;
                builder.Append(char.ToLowerInvariant(c));
            }
            else separator = true;
        }
        return builder.ToString();
    }
}

/// <summary>
/// Failed leaves Headers and Rows empty, so callers must check Error before using rows.
/// </summary>
public sealed class TithelyCsvFile
{
    public string Error { get; init; } = string.Empty;
    public IReadOnlyList<string> Headers { get; init; } = Array.Empty<string>();
    public IReadOnlyList<TithelyCsvRow> Rows { get; init; } = Array.Empty<TithelyCsvRow>();

    public static TithelyCsvFile Failed(string error) => new TithelyCsvFile { Error = error ?? "The file could not be read." };
}

/// <summary>
/// RawDate and RawAmount keep the original text, because GiftDate and Amount are null when parsing
/// failed.
/// </summary>
public sealed class TithelyCsvRow
{
    public int LineNumber { get; init; }
    public string RawDate { get; init; } = string.Empty;
    public string RawAmount { get; init; } = string.Empty;
    public DateTime? GiftDate { get; init; }
    public decimal? Amount { get; init; }
    public string DonorName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string FundName { get; init; } = string.Empty;
    public string TransactionId { get; init; } = string.Empty;
    public string DonorId { get; init; } = string.Empty;
    public string Status { get; init; } = string.Empty;
    public bool StatusAccepted { get; init; }
}
