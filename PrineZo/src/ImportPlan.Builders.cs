/*
 * Builds the plan row for one gift. It reads the giver, normalizes the payment method, and checks
 * the amount, date and fund, adding a warning and setting MissingRequired for each failure. An
 * unrecognized method is saved as named cash, and its text is moved into Notes through SetScratch
 * and TakeScratch, which carry one value through the warnings list. Loose cash needs no name, and
 * any gift row may be added without a linked person.
 */
using System.Globalization;

namespace PrineZo;

public sealed partial class ImportPlan
{
    private static ImportRowPlan BuildGiving(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        ReadPerson(cells, column, out string first, out string last, out string email, out string phone, out DateTime? birth, warnings);
        string fund = Cell(cells, column, "Fund");
        string check = Cell(cells, column, "CheckNumber");
        string method = NormalizeMethod(Cell(cells, column, "Method"), check, out string methodNote);
        if (methodNote.Length > 0) warnings.Add(methodNote);
        // Only the unrecognized-method case appends "Method: " plus the cell text to the notes,
        // and only when the notes do not already contain it, ignoring case; for example, method
        // "Other" with blank notes gives "Method: Other".
        if (Cell(cells, column, "Method").Length > 0 && method == "NamedCash" && methodNote.StartsWith("That method", StringComparison.Ordinal))
        {
            string original = Cell(cells, column, "Method").Trim();
            string noted = Cell(cells, column, "Notes");
            if (noted.IndexOf(original, StringComparison.OrdinalIgnoreCase) < 0) noted = noted.Length == 0 ? "Method: " + original : noted + " Method: " + original;
            SetScratch(warnings, noted);
        }
        bool amountOk = TryParseAmount(Cell(cells, column, "Amount"), out decimal amount);
        bool dateOk = ImportDates.TryParse(Cell(cells, column, "GiftDate"), out DateTime when);
        if (!amountOk) warnings.Add("The amount is missing or not a number, so this gift was skipped.");
        if (!dateOk) warnings.Add("The gift date is missing or not a date, so this gift was skipped.");
        if (fund.Length == 0) warnings.Add("A fund is required, so this gift was skipped.");
        bool loose = method == "LooseCash";
        // Loose cash is the one method that needs no name.
        if (!loose && first.Length == 0 && last.Length == 0) warnings.Add("A name is required for this gift, so it was skipped.");
        // TakeScratch removes the marked entry so it never reaches row.Warnings; when there is no
        // scratch note, the Notes cell is used as it is.
        string notes = TakeScratch(warnings);
        if (notes.Length == 0) notes = Cell(cells, column, "Notes");
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = fund,
            Name = Display(first, last),
            Detail = amountOk ? amount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty,
            RequiresPerson = false,
            AllowWithoutPerson = true,
            HasPersonName = first.Length > 0 && last.Length > 0,
            MissingRequired = !amountOk || !dateOk || fund.Length == 0 || (!loose && (first.Length == 0 || last.Length == 0)),
            KeyKind = "giving"
        };
        row.Warnings.AddRange(warnings);
        row.Values["Fund"] = fund;
        row.Values["Amount"] = amountOk ? amount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
        row.Values["GiftDate"] = dateOk ? when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        row.Values["Method"] = method;
        // Check numbers longer than 40 characters are cut to their first 40.
        row.Values["CheckNumber"] = check.Length > 40 ? check[..40] : check;
        row.Values["Notes"] = notes;
        row.Values["FirstName"] = first;
        row.Values["LastName"] = last;
        row.Values["Email"] = email;
        FinishPerson(row, first, last, email, phone, birth, people);
        return row;
    }
}
