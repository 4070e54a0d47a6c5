using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrineZo
{
    // The review of a waiting request, shared by the aid log and the website approval queue
    public static class BenevolenceDecision
    {
        public static bool CanDecide(string? status)
        {
            return BenevolenceStatus.StillWaiting(status);
        }

        /// <summary>
        /// Decides a request with the typed amount and note. Returns empty when the decision was
        /// saved, else the string key of what to tell the user. A blank amount means the requested
        /// one.
        /// </summary>
        public static string Apply(int requestId, decimal requested, string? amountText, string? note, string action, string? summary)
        {
            decimal proposed = 0m;
            if (!string.IsNullOrWhiteSpace(amountText) && !BenevolenceRules.TryParseAmount(amountText, out proposed))
            {
                return "BenevolenceRequest_NeedAmount";
            }
            BenevolenceOutcome outcome = BenevolenceRules.Decide(action, requested, proposed, note);
            if (!outcome.Ok)
            {
                return outcome.Error == "amount" ? "BenevolenceRequest_NeedAmount"
                    : outcome.Error == "note" ? "BenevolenceAid_NeedNote"
                    : "BenevolenceAid_NotSaved";
            }
            Security.CurrentUser? who = Security.UserContext.Current;
            if (!PrineZoDatabase.Instance.DecideBenevolence(requestId, outcome, who?.UserId ?? 0, who?.Username ?? string.Empty))
            {
                return "BenevolenceAid_NotSaved";
            }
            SimpleFileLogger.LogInfo("Benevolence request " + requestId + " " + outcome.Status + ": " + (summary ?? string.Empty).Trim());
            return string.Empty;
        }

        /// <summary>
        /// The person's earlier help, one line a gift: date, kind, amount and how it was paid.
        /// No rows reads as the no-history line.
        /// </summary>
        public static string FormatEarlierHelp(IEnumerable<BenevolenceAidEntry>? rows)
        {
            var sb = new StringBuilder();
            if (rows != null)
            {
                foreach (BenevolenceAidEntry entry in rows)
                {
                    if (entry == null)
                    {
                        continue;
                    }
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(entry.AidDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture));
                    sb.Append(" — ");
                    sb.Append(BenevolenceKind.Label(entry.HelpKind));
                    sb.Append(" — ");
                    sb.Append(entry.Amount.ToString("C", CultureInfo.GetCultureInfo("en-US")));
                    string pay = BenevolencePay.Label(entry.PayMethod);
                    if (pay.Length > 0)
                    {
                        sb.Append(" — ").Append(pay);
                        if (entry.PayDetail.Length > 0)
                        {
                            sb.Append(' ').Append(entry.PayDetail);
                        }
                    }
                }
            }
            return sb.Length == 0 ? Strings.Get("BenevolenceRequest_NoHistory") : sb.ToString();
        }

        /// <summary>Mails the church's notice address that a request is waiting.</summary>
        public static void NotifyAdministrator(string? summary)
        {
            FormArrivalNotice.TrySend("Benevolence", summary ?? string.Empty);
        }
    }
}
