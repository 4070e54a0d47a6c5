/*
 * Turns one expense request into plain text, with dates and money formatted in the current
 * culture; a null request gives the empty string.
 */
using System.Globalization;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// The plain-text copy of a reimbursement request that is emailed to the requester: payee,
    /// date, purpose, each account line with its amount and note, receipt file names, status and
    /// the submitted date and time.
    /// </summary>
    public static class ExpenseRequestText
    {
        public static string Build(ExpensesDatabase.ExpenseRequest request)
        {
            if (request == null)
            {
                return string.Empty;
            }

            CultureInfo culture = CultureInfo.CurrentCulture;
            var text = new StringBuilder();
            // The ministry name heads the text only when App Settings holds one that is not blank
            // after trimming.
            string ministry = (Properties.Settings.Default.MinistryName ?? string.Empty).Trim();
            if (ministry.Length > 0)
            {
                text.AppendLine(ministry);
            }

            text.AppendLine("Expense reimbursement request");
            text.AppendLine();
            text.AppendLine("Payee: " + request.PayeeName);
            text.AppendLine("Date of expense: " + request.RequestDate.ToString("d", culture));
            // The request's own Amount is printed here, apart from the account lines below; "C2"
            // gives the culture's currency sign and two decimals.
            text.AppendLine("Amount: " + request.Amount.ToString("C2", culture));
            text.AppendLine("For: " + request.Purpose);
            text.AppendLine();
            text.AppendLine("Accounts:");
            foreach (ExpensesDatabase.ExpenseLine line in request.Lines)
            {
                // A blank note adds nothing; otherwise it follows the amount after a spaced dash,
                // as in "  Supplies: $12.50 - paper" under en-US.
                string note = string.IsNullOrWhiteSpace(line.Note) ? string.Empty : " - " + line.Note.Trim();
                text.AppendLine("  " + line.AccountName + ": " + line.Amount.ToString("C2", culture) + note);
            }

            // The receipts heading and its blank line appear only when there is at least one path,
            // and each path shows as the name ReceiptFileName gives it.
            if (request.ReceiptPaths.Count > 0)
            {
                text.AppendLine();
                text.AppendLine("Receipts:");
                foreach (string path in request.ReceiptPaths)
                {
                    text.AppendLine("  " + ExpensesDatabase.ReceiptFileName(path));
                }
            }

            text.AppendLine();
            text.AppendLine("Status: " + request.Status);
            // Reference is optional and trimmed, while Submitted is always written, in the short
            // date and time pattern.
            if (!string.IsNullOrWhiteSpace(request.Reference))
            {
                text.AppendLine("Reference: " + request.Reference.Trim());
            }

            text.AppendLine("Submitted: " + request.SubmittedAt.ToString("g", culture));
            return text.ToString();
        }
    }
}
