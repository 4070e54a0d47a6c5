/*
 * Holds the benevolence log's rules. It checks and summarizes new help drafts, parses typed or
 * mailed amounts and dates, and turns a review action into a checked outcome. It also counts the
 * money actually given, filters and exports log rows, and renders each request's event history as
 * readable lines. Everything is static and keeps no state, so any method can be called in any
 * order. Mailed requests go through TryParseMail, which fills a draft with the same amount and
 * date parsers the screen uses and then runs Validate on it. GivenAmount, Filter and ToCsv judge a
 * row by the life stage derived from its stored status and pay method, not by the raw Status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrineZo
{
    public static class BenevolenceRules
    {
        /// <summary>
        /// Source values stored on a draft; SourceLabel only tells SourceWebsite apart, so this
        /// value reads the same as any other non-website source.
        /// </summary>
        public const string SourceStaff = "staff";
        public const string SourceWebsite = "website";
        /// <summary>
        /// Review actions accepted by Decide, which trims and lowercases its input first, so "
        /// Approve " also matches.
        /// </summary>
        public const string ActionApprove = "approve";
        public const string ActionDecline = "decline";
        public const string ActionInfo = "info";

        // Help is for members unless someone deliberately says otherwise
        public const bool MembersOnlyDefault = true;

        /// <summary>
        /// Checks run in a fixed order and the first failure's code is returned, so a draft missing
        /// both a name and an amount reports only "name"; an empty string means the draft passed.
        /// </summary>
        public static string Validate(BenevolenceDraft draft)
        {
            if (draft == null || string.IsNullOrWhiteSpace(draft.Name))
            {
                return "name";
            }
            if (!BenevolenceKind.IsKnown(draft.Kind))
            {
                return "kind";
            }
            if (draft.Amount <= 0)
            {
                return "amount";
            }
            // Help without a date it is needed by is help that never arrives
            if (draft.NeededOn == null)
            {
                return "needed";
            }
            // A contact detail is only demanded when the draft is not linked to a person; any
            // positive RecipientPersonId skips this check.
            if (draft.RecipientPersonId <= 0 && !PersonIdentity.HasDistinguisher(
                    draft.Phone, draft.Email, string.Empty, draft.Notes))
            {
                return "contact";
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds "name — kind label — $amount" with the amount in invariant two-decimal form, so
        /// 75.5 becomes "$75.50"; a null draft still gives a line with an empty name and $0.00, and
        /// the whole is cut at 200 characters.
        /// </summary>
        public static string Summary(BenevolenceDraft draft)
        {
            string name = (draft?.Name ?? string.Empty).Trim();
            string kind = BenevolenceKind.Label(draft?.Kind);
            string amount = (draft?.Amount ?? 0m).ToString("0.00", CultureInfo.InvariantCulture);
            string result = name + " — " + kind + " — $" + amount;
            return result.Length > 200 ? result.Substring(0, 200) : result;
        }

        /// <summary>
        /// Dollar signs and commas are stripped before an invariant parse, so "$1,250.00" reads as
        /// 1250.00; zero or negative values return false but leave the parsed number in amount, and
        /// only unparsable text resets it to zero.
        /// </summary>
        public static bool TryParseAmount(string? text, out decimal amount)
        {
            string cleaned = (text ?? string.Empty).Trim()
                .Replace("$", string.Empty)
                .Replace(",", string.Empty);
            if (!decimal.TryParse(cleaned, NumberStyles.Number,
                CultureInfo.InvariantCulture, out amount))
            {
                amount = 0m;
                return false;
            }
            return amount > 0m;
        }

        public static bool TryParseNeeded(string? text, out DateTime day)
        {
            string value = (text ?? string.Empty).Trim();
            // The ISO form is tried first, so a yyyy-MM-dd value never depends on the month-first
            // reading; anything else is handed to AppLanguage.TryParseMonthFirst.
            if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out day))
            {
                return true;
            }
            return AppLanguage.TryParseMonthFirst(value, out day);
        }

        // A review outcome, validated before any write: approval needs a
        // real amount, and the two asking-back paths need a word of why
        public static BenevolenceOutcome Decide(string action, decimal requested,
            decimal proposed, string? note)
        {
            string cleaned = (note ?? string.Empty).Trim();
            // Anything not recognized after trimming and lowercasing, including an empty action,
            // ends in the "action" error.
            string act = (action ?? string.Empty).Trim().ToLowerInvariant();
            if (act == ActionApprove)
            {
                // A positive proposed amount wins, otherwise the requested amount is used:
                // requested 150 with proposed 0 approves 150, while both at 0 gives the "amount"
                // error. A note is optional for approval.
                decimal money = proposed > 0m ? proposed : requested;
                if (money <= 0m)
                {
                    return new BenevolenceOutcome { Error = "amount" };
                }
                // Only approval sets CreatesAid and Amount; the decline and info outcomes leave
                // both unset.
                return new BenevolenceOutcome
                {
                    Status = "Approved",
                    Amount = money,
                    Note = cleaned,
                    CreatesAid = true,
                };
            }
            if (act == ActionDecline)
            {
                // A decline without a reason is refused with the "note" error rather than
                // recorded.
                if (cleaned.Length == 0)
                {
                    return new BenevolenceOutcome { Error = "note" };
                }
                return new BenevolenceOutcome
                {
                    Status = "Declined",
                    Note = cleaned,
                };
            }
            // The info action stores the status NeedsInfo, which BenevolenceEvent.ForStatus maps
            // back to the info event.
            if (act == ActionInfo)
            {
                if (cleaned.Length == 0)
                {
                    return new BenevolenceOutcome { Error = "note" };
                }
                return new BenevolenceOutcome
                {
                    Status = "NeedsInfo",
                    Note = cleaned,
                };
            }
            return new BenevolenceOutcome { Error = "action" };
        }

        // The amount a row actually gave out: only real money the church
        // sent counts; pledges and asserted needs are figures, not gifts
        public static decimal GivenAmount(BenevolenceLogEntry? row)
        {
            if (row == null)
            {
                return 0m;
            }
            // The row is judged by the life stage derived from its stored status together with its
            // pay method, not by Status alone.
            string life = BenevolenceLife.FromStored(row.Status, row.PayMethod);
            // Even a given stage counts as nothing when AmountApproved is zero or negative.
            if (!BenevolenceLife.IsGiven(life) || row.AmountApproved <= 0m)
            {
                return 0m;
            }
            return row.AmountApproved;
        }

        public static decimal TotalGiven(IEnumerable<BenevolenceLogEntry>? rows)
        {
            decimal total = 0m;
            if (rows == null)
            {
                return total;
            }
            // Null rows contribute 0 through GivenAmount, so only real rows are summed; a null
            // sequence totals 0.
            foreach (BenevolenceLogEntry row in rows)
            {
                total += GivenAmount(row);
            }
            return total;
        }

        public static string TotalGivenLabel(IEnumerable<BenevolenceLogEntry>? rows)
        {
            // The money is always formatted as US dollars, so 1250 becomes "$1,250.00", while the
            // sentence around it follows the current culture.
            string money = TotalGiven(rows).ToString("C", CultureInfo.GetCultureInfo("en-US"));
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("BenevolenceAid_TotalGiven"), money);
        }

        // The in-app list filter, one rule set for the screen and the tests
        public static List<BenevolenceLogEntry> Filter(IEnumerable<BenevolenceLogEntry>? rows,
            string person, string kind, DateTime from, DateTime to, string fund, string status)
        {
            var result = new List<BenevolenceLogEntry>();
            if (rows == null)
            {
                return result;
            }
            // Each empty criterion turns its check off, so a blank person, kind, fund and status
            // keeps every non-null row inside the date range.
            string nameNeedle = (person ?? string.Empty).Trim();
            string kindWanted = (kind ?? string.Empty).Trim().ToLowerInvariant();
            string fundWanted = (fund ?? string.Empty).Trim();
            string statusWanted = (status ?? string.Empty).Trim();
            // Both bounds and each row's date are cut to whole days, which makes the range
            // inclusive: a row requested late on the "to" day is still kept. A reversed range
            // keeps nothing.
            DateTime low = from.Date;
            DateTime high = to.Date;
            foreach (BenevolenceLogEntry row in rows)
            {
                if (row == null)
                {
                    continue;
                }
                DateTime day = row.RequestedOn.Date;
                if (day < low || day > high)
                {
                    continue;
                }
                // Kind and fund must match the whole value, ignoring case, while the person check
                // below only needs the name to contain the text.
                if (kindWanted.Length > 0
                    && !string.Equals(row.HelpKind, kindWanted, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (fundWanted.Length > 0
                    && !string.Equals(row.FundName, fundWanted, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (nameNeedle.Length > 0
                    && row.RecipientName.IndexOf(nameNeedle, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                // Status is compared against the derived life stage rather than the stored Status,
                // so only a life-stage value can match.
                if (statusWanted.Length > 0
                    && !string.Equals(
                        BenevolenceLife.FromStored(row.Status, row.PayMethod), statusWanted,
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                result.Add(row);
            }
            return result;
        }

        // The CSV export, with a plain totals row
        public static string ToCsv(IEnumerable<BenevolenceLogEntry>? rows)
        {
            var sb = new StringBuilder();
            // Ten columns; each data row and the totals row below write exactly ten fields.
            sb.AppendLine("Date,Recipient,Kind,Amount requested,Amount given,Status,Fund,Approved by,How paid,Payment detail");
            // Only the rows actually written are collected, so the totals row sums exactly what
            // the export lists and skipped nulls add nothing.
            var kept = new List<BenevolenceLogEntry>();
            if (rows != null)
            {
                foreach (BenevolenceLogEntry row in rows)
                {
                    if (row == null)
                    {
                        continue;
                    }
                    kept.Add(row);
                    // Dates and amounts use invariant formats, so the file reads the same under
                    // any culture; every field passes through Csv for quoting.
                    sb.Append(Csv(row.RequestedOn.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))).Append(',');
                    sb.Append(Csv(row.RecipientName)).Append(',');
                    sb.Append(Csv(BenevolenceKind.Label(row.HelpKind))).Append(',');
                    sb.Append(Csv(row.AmountRequested.ToString("0.00", CultureInfo.InvariantCulture))).Append(',');
                    // The "Amount given" column uses GivenAmount, so a row whose stage is not a
                    // given one shows 0.00 even when an amount was approved.
                    sb.Append(Csv(GivenAmount(row).ToString("0.00", CultureInfo.InvariantCulture))).Append(',');
                    sb.Append(Csv(BenevolenceLife.Label(BenevolenceLife.FromStored(row.Status, row.PayMethod)))).Append(',');
                    sb.Append(Csv(row.FundName)).Append(',');
                    sb.Append(Csv(row.ApproverName)).Append(',');
                    sb.Append(Csv(BenevolencePay.Label(row.PayMethod))).Append(',');
                    sb.Append(Csv(row.PayDetail));
                    sb.AppendLine();
                }
            }
            // The label fills the first column and four commas leave three empty fields, placing
            // the total under "Amount given"; the five commas after it leave the last five columns
            // empty.
            sb.Append(Csv(Strings.Get("BenevolenceAid_TotalGivenWord")));
            sb.Append(',').Append(',').Append(',').Append(',');
            sb.Append(TotalGiven(kept).ToString("0.00", CultureInfo.InvariantCulture));
            sb.Append(',').Append(',').Append(',').Append(',').Append(',');
            sb.AppendLine();
            return sb.ToString();
        }

        // Where a request came from, spoken the way the screen says it
        public static string SourceLabel(string? source)
        {
            // Only "website", in any case, is told apart; null, empty, "staff" or any other value
            // gets the app label.
            return string.Equals((source ?? string.Empty).Trim(), SourceWebsite,
                StringComparison.OrdinalIgnoreCase)
                ? Strings.Get("BenevolenceAid_SourceWebsite")
                : Strings.Get("BenevolenceAid_SourceApp");
        }

        // The events in the order given, each turned into one plain line; the
        // request's own notes trail at the end when nothing says them
        public static string FormatHistory(IEnumerable<BenevolenceHistoryEvent>? events, string? notes)
        {
            var sb = new StringBuilder();
            if (events != null)
            {
                foreach (BenevolenceHistoryEvent item in events)
                {
                    string line = FormatEvent(item);
                    // Events that render to nothing, such as null items or unknown types without a
                    // note, are skipped entirely.
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    // A newline goes only between lines, so the text has no trailing line break
                    // and an empty history gives an empty string.
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(line);
                }
            }
            string remark = (notes ?? string.Empty).Trim();
            // The request's own notes come last unless a non-submitted event already carries the
            // same text.
            if (remark.Length > 0 && !NoteAlreadyShown(events, remark))
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.Append(string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryNotes"), remark));
            }
            return sb.ToString();
        }

        // One event as one plain line: who did what, on which day
        public static string FormatEvent(BenevolenceHistoryEvent? item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            // The event type is matched after trimming and lowercasing; the date is written
            // month/day/year, without padding, whatever the culture.
            string type = (item.EventType ?? string.Empty).Trim().ToLowerInvariant();
            string when = item.OccurredAt.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
            string actor = (item.ActorName ?? string.Empty).Trim();
            string remark = (item.Note ?? string.Empty).Trim();
            string line;
            switch (type)
            {
                case BenevolenceEvent.Submitted:
                    line = SubmittedLine(when, actor, item.Source, item.Amount);
                    break;
                case BenevolenceEvent.Approved:
                    line = DecisionLine(when, actor, item.Amount);
                    break;
                case BenevolenceEvent.Declined:
                    line = PlainDecision(when, actor, "BenevolenceAid_HistoryDeclined", "BenevolenceAid_HistoryDeclinedNoActor");
                    break;
                case BenevolenceEvent.Info:
                    line = PlainDecision(when, actor, "BenevolenceAid_HistoryInfo", "BenevolenceAid_HistoryInfoNoActor");
                    break;
                case BenevolenceEvent.SentBack:
                    line = PlainDecision(when, actor, "BenevolenceAid_HistorySentBack", "BenevolenceAid_HistorySentBackNoActor");
                    break;
                case BenevolenceEvent.Paid:
                    line = PaidLine(when, actor, item.PayMethod, item.PayDetail);
                    break;
                default:
                    line = string.Empty;
                    break;
            }
            // An unknown event type still shows its note on its own; with no note it returns an
            // empty line for FormatHistory to drop.
            if (line.Length == 0)
            {
                return remark.Length == 0
                    ? string.Empty
                    : string.Format(CultureInfo.CurrentCulture,
                        Strings.Get("BenevolenceAid_HistoryNote"), remark);
            }
            // Submitted events never show their note here, which is why NoteAlreadyShown ignores
            // them and the request notes can trail at the end instead.
            if (remark.Length > 0 && type != BenevolenceEvent.Submitted)
            {
                line = line + " " + string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryNote"), remark);
            }
            return line;
        }

        /// <summary>
        /// A missing amount shows as $0.00, the origin comes from SourceLabel, and the template
        /// without an actor is used when no name was recorded.
        /// </summary>
        private static string SubmittedLine(string when, string actor, string source, decimal? amount)
        {
            string money = (amount ?? 0m).ToString("C", CultureInfo.GetCultureInfo("en-US"));
            string origin = SourceLabel(source);
            if (actor.Length == 0)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistorySubmittedNoActor"), when, origin, money);
            }
            return string.Format(CultureInfo.CurrentCulture,
                Strings.Get("BenevolenceAid_HistorySubmitted"), when, actor, origin, money);
        }

        /// <summary>
        /// Picks one of four templates by whether a positive amount and an actor name are present;
        /// a zero or missing amount is left out rather than shown as $0.00.
        /// </summary>
        private static string DecisionLine(string when, string actor, decimal? amount)
        {
            bool counts = amount.HasValue && amount.Value > 0m;
            string money = counts
                ? amount.Value.ToString("C", CultureInfo.GetCultureInfo("en-US"))
                : string.Empty;
            if (counts && actor.Length > 0)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryApproved"), when, actor, money);
            }
            if (counts)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryApprovedNoActor"), when, money);
            }
            if (actor.Length > 0)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryApprovedNoAmount"), when, actor);
            }
            return string.Format(CultureInfo.CurrentCulture,
                Strings.Get("BenevolenceAid_HistoryApprovedPlain"), when);
        }

        /// <summary>
        /// Shared by the declined, info and sent-back lines, which differ only in their text keys;
        /// the key without an actor gets only the date.
        /// </summary>
        private static string PlainDecision(string when, string actor, string withActorKey, string noActorKey)
        {
            if (actor.Length == 0)
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get(noActorKey), when);
            }
            return string.Format(CultureInfo.CurrentCulture, Strings.Get(withActorKey), when, actor);
        }

        /// <summary>
        /// A method with no known label is shown as its own trimmed text, so an unfamiliar method
        /// still appears; any payment detail follows after a single space.
        /// </summary>
        private static string PaidLine(string when, string actor, string method, string detail)
        {
            string label = BenevolencePay.Label(method);
            if (label.Length == 0)
            {
                label = (method ?? string.Empty).Trim();
            }
            string line = actor.Length == 0
                ? string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryPaidNoActor"), when, label)
                : string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("BenevolenceAid_HistoryPaid"), when, actor, label);
            string tail = (detail ?? string.Empty).Trim();
            return tail.Length == 0 ? line : line + " " + tail;
        }

        // The request's own notes already appear in its event where it holds
        // them; the trailing line is only for a remark nothing else shows
        private static bool NoteAlreadyShown(IEnumerable<BenevolenceHistoryEvent>? events, string notes)
        {
            if (events == null)
            {
                return false;
            }
            foreach (BenevolenceHistoryEvent item in events)
            {
                // Submitted lines leave their note off, so their note does not count as shown.
                if (item == null
                    || (item.EventType ?? string.Empty).Trim().ToLowerInvariant() == BenevolenceEvent.Submitted)
                {
                    continue;
                }
                // The match is exact and case-sensitive after trimming, so notes that differ only
                // in case still get a trailing line.
                if (string.Equals((item.Note ?? string.Empty).Trim(), notes, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        // Reads the branch's message back into a draft; returns whether it is valid
        public static bool TryParseMail(string? body, out BenevolenceDraft draft, out int savedId)
        {
            // Every mailed draft is marked as coming from the website before any line is read;
            // savedId stays 0 when the message carries none.
            draft = new BenevolenceDraft { Source = SourceWebsite };
            savedId = 0;
            var notes = new StringBuilder();
            bool inNotes = false;
            // CRLF endings are normalized so one split on newlines handles both kinds; each
            // nonblank line is read as "key: value", split at its first colon.
            string[] lines = (body ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int colon = line.IndexOf(':');
                // A line with no colon, or one that starts with a colon, gets an empty key, which
                // only matters while notes are being collected.
                string key = colon > 0 ? line.Substring(0, colon).Trim() : string.Empty;
                string value = colon > 0 ? line.Substring(colon + 1).Trim() : string.Empty;
                // While notes are open, lines without a key continue the note, joined by single
                // spaces; a known key closes the note, and an unknown key's whole line is added to
                // it.
                if (inNotes && key.Length == 0)
                {
                    notes.Append(' ').Append(line);
                    continue;
                }
                switch (key.ToLowerInvariant())
                {
                    case "name":
                        inNotes = false;
                        draft.Name = value;
                        break;
                    case "phone":
                        inNotes = false;
                        draft.Phone = value;
                        break;
                    case "email":
                        inNotes = false;
                        draft.Email = value;
                        break;
                    case "kind":
                        inNotes = false;
                        draft.Kind = value.ToLowerInvariant();
                        break;
                    case "needed":
                        inNotes = false;
                        // An unparsable date or amount leaves the draft field as it was and lets
                        // Validate judge the result, rather than rejecting the message here.
                        if (TryParseNeeded(value, out DateTime needed))
                        {
                            draft.NeededOn = needed.Date;
                        }
                        break;
                    case "amount":
                        inNotes = false;
                        if (TryParseAmount(value, out decimal parsed))
                        {
                            draft.Amount = parsed;
                        }
                        break;
                    case "fund":
                        inNotes = false;
                        draft.Fund = value;
                        break;
                    case "personid":
                        // A site returning a phone match passes Rock's person
                        // id along; the request links to the right person
                        inNotes = false;
                        // A non-numeric id is ignored and RecipientPersonId keeps its earlier
                        // value.
                        if (int.TryParse(value, NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out int matchedId))
                        {
                            draft.RecipientPersonId = matchedId;
                        }
                        break;
                    case "savedid":
                        inNotes = false;
                        if (int.TryParse(value, NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out int id))
                        {
                            savedId = id;
                        }
                        break;
                    case "notes":
                        // A repeated Notes key clears what was gathered, so only the last notes
                        // block survives.
                        inNotes = true;
                        notes.Clear();
                        notes.Append(value);
                        break;
                    default:
                        if (inNotes)
                        {
                            notes.Append(' ').Append(line);
                        }
                        break;
                }
            }
            // The draft stays filled even when it is invalid, so callers get the parsed fields
            // along with the false result.
            draft.Notes = notes.ToString().Trim();
            return Validate(draft).Length == 0;
        }

        /// <summary>
        /// Quotes a field only when it holds a comma, a quote or a line break, doubling any quotes
        /// inside: a,"b becomes "a,""b".
        /// </summary>
        private static string Csv(string? value)
        {
            string text = value ?? string.Empty;
            if (text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
