/*
 * Finds earlier gifts that share a check number with a new entry and builds the confirmation text
 * listing them. Find trims the wanted number, gathers matches first from the current list and then
 * from the recent saved list through Take, and sorts them by date and id. The two passes share one
 * set of gift ids, so a gift found in both lists is reported once. PromptText formats that result,
 * or any other list, into a single message that ends with a yes-or-no question.
 */
using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>
/// Warns when a check number already appears in the offering list or a recent saved offering.
/// </summary>
public static class OfferingDuplicateCheck
{
    /// <summary>Saved offerings from this many days back to today are compared with the current list.</summary>
    public const int LookbackDays = 90;

    public static List<OfferingDatabase.OfferingGift> Find(
        string? checkNumber,
        IEnumerable<OfferingDatabase.OfferingGift>? currentList,
        IEnumerable<OfferingDatabase.OfferingGift>? recentSaved)
    {
        // A blank or whitespace-only check number returns an empty list at once, so an entry
        // without a check number is never flagged.
        string wanted = Normalize(checkNumber);
        List<OfferingDatabase.OfferingGift> matches = new();
        if (wanted.Length == 0)
        {
            return matches;
        }

        // This set spans both Take calls, so the current list is read first and its copy of a gift
        // is kept, and the saved copy with the same id is skipped.
        HashSet<int> seenSavedIds = new();
        Take(currentList, wanted, seenSavedIds, matches);
        Take(recentSaved, wanted, seenSavedIds, matches);
        // Dates are compared without their time part, and ties fall back to GiftId so the order is
        // stable.
        matches.Sort(static (left, right) =>
        {
            int byDate = left.OfferingDate.Date.CompareTo(right.OfferingDate.Date);
            return byDate != 0 ? byDate : left.GiftId.CompareTo(right.GiftId);
        });
        return matches;
    }

    public static string PromptText(string checkNumber, IReadOnlyList<OfferingDatabase.OfferingGift>? matches)
    {
        // Trimmed the same way Normalize trims, so the number shown matches the number that was
        // searched.
        string wanted = (checkNumber ?? string.Empty).Trim();
        StringBuilder message = new();
        message.Append("Check # ");
        message.Append(wanted);
        message.AppendLine(" already appears in the offering list.");
        message.AppendLine();

        if (matches is not null)
        {
            foreach (OfferingDatabase.OfferingGift match in matches)
            {
                string name = string.IsNullOrWhiteSpace(match.GiverName) ? "No name" : match.GiverName.Trim();
                // A match with a blank check number shows the wanted number instead.
                string check = string.IsNullOrWhiteSpace(match.CheckNumber) ? wanted : match.CheckNumber.Trim();
                message.Append(match.OfferingDate.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture));
                message.Append(" — ");
                message.Append(name);
                message.Append(" — ");
                message.Append(match.Amount.ToString("C2", CultureInfo.CurrentCulture));
                message.Append(" — Check # ");
                message.AppendLine(check);
            }
        }

        message.AppendLine();
        message.Append("Add this check anyway?");
        return message.ToString().TrimEnd();
    }

    private static void Take(
        IEnumerable<OfferingDatabase.OfferingGift>? gifts,
        string wanted,
        HashSet<int> seenSavedIds,
        List<OfferingDatabase.OfferingGift> matches)
    {
        if (gifts is null)
        {
            return;
        }

        foreach (OfferingDatabase.OfferingGift gift in gifts)
        {
            // Both sides are trimmed and compared ordinally without case, so " 1042 " matches
            // "1042".
            if (!string.Equals(Normalize(gift.CheckNumber), wanted, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Only positive ids are deduplicated; gifts with an id of zero or less are always
            // added, even when repeated.
            if (gift.GiftId > 0 && !seenSavedIds.Add(gift.GiftId))
            {
                continue;
            }

            matches.Add(gift);
        }
    }

    private static string Normalize(string? checkNumber) => (checkNumber ?? string.Empty).Trim();
}
