using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>One recorded gift — one fund (or the whole gift when it never had the
    /// breakdown) per line.</summary>
    public sealed class MemberGivingLine
    {
        public DateTime Date { get; init; }
        public int GiftId { get; init; }
        public int PersonId { get; init; }
        public string Giver { get; init; } = string.Empty;
        public string Fund { get; init; } = string.Empty;
        public decimal Amount { get; init; }
        public string Method { get; init; } = string.Empty;
    }

    public sealed class MemberGivingFundTotal
    {
        public string Fund { get; init; } = string.Empty;
        public decimal Amount { get; init; }
    }

    /// <summary>A member's own giving record — the family's recorded gifts for one year or any
    /// cut of dates. Everything that does not need a database lives here so the tests can pin it
    /// down without one.</summary>
    public static class MemberGivingHistory
    {
        /// <summary>The most people one household may have.</summary>
        public const int MaxPeople = 30;

        /// <summary>Whether the History tab is on. An explicit setting always wins; with none,
        /// it follows giving itself — one that records gifts has a history to show.</summary>
        public static bool Enabled(bool? saved, bool givingInUse) => saved ?? givingInUse;

        /// <summary>
        /// Any one gift channel that is switched on counts as giving in use.
        /// </summary>
        public static bool GivingInUse(bool offeringOn, bool stripeOn, bool tithelyOn) =>
            offeringOn || stripeOn || tithelyOn;

        /// <summary>Yourself first, then your own family — nobody else's. No family, no relation,
        /// empty inputs all leave just you.</summary>
        public static List<int> VisiblePersonIds(int viewerId, int viewerFamilyId,
            IEnumerable<(int PersonId, int FamilyId)> people)
        {
            var ids = new List<int>();
            // A viewer id of zero or less gives an empty list, not a list holding only the viewer.
            if (viewerId <= 0)
                return ids;
            ids.Add(viewerId);
            if (viewerFamilyId <= 0 || people == null)
                return ids;
            foreach (var (personId, familyId) in people)
            {
                // The cap includes the viewer. Later family members beyond 30 are dropped
                // silently, in input order.
                if (ids.Count >= MaxPeople)
                    break;
                // Ids of zero or less and duplicates are skipped. Contains is linear, which is
                // fine at this size.
                if (personId > 0 && familyId == viewerFamilyId && !ids.Contains(personId))
                    ids.Add(personId);
            }
            return ids;
        }

        /// <summary>A calendar year (clamped to 2000–2100), or a custom range trimmed to the day
        /// and swapped when the pair arrives backwards. The third value is the year the period is
        /// filed under: the custom range's closing year.</summary>
        public static (DateTime From, DateTime To, int Year) Range(
            int year, bool custom, DateTime from, DateTime to)
        {
            // Clamping applies even when the range is custom. There the year is ignored and the
            // filing year comes from the range's end date.
            if (year < 2000) year = 2000;
            if (year > 2100) year = 2100;
            if (!custom)
                return (new DateTime(year, 1, 1), new DateTime(year, 12, 31), year);
            var start = from.Date;
            var end = to.Date;
            if (end < start)
                (start, end) = (end, start);
            // Example: from 2024-12-20 to 2025-01-05 is filed under 2025.
            return (start, end, end.Year);
        }

        /// <summary>A giver's own saved address, when it looks like one. A blank request is
        /// accepted; a non-blank one must be that giver's own saved email, ignoring case — else
        /// null, and nothing is sent.</summary>
        public static string SelfAddress(string savedEmail, string requestedEmail)
        {
            var saved = (savedEmail ?? string.Empty).Trim();
            if (!GivingStatementBuilder.LooksLikeEmail(saved))
                return null;
            var typed = (requestedEmail ?? string.Empty).Trim();
            // Blank typing accepts the saved address. Anything else must equal it, ignoring case,
            // so a statement never goes to an address other than the giver's saved one.
            if (typed.Length > 0 && !string.Equals(typed, saved, StringComparison.OrdinalIgnoreCase))
                return null;
            return saved;
        }

        /// <summary>The resource key for a gift's method, read from its type or, when that is
        /// blank, its source. Any method this set does not know gets "".</summary>
        public static string MethodKey(string giftType, string giftSource)
        {
            var type = string.IsNullOrWhiteSpace(giftType)
                ? (giftSource ?? string.Empty).Trim()
                : giftType.Trim();
            // The match is exact and case-sensitive, so "check" is unknown and gets "".
            if (type == "Check")
                return "MemberGiving_MethodCheck";
            if (type == "NamedCash")
                return "MemberGiving_MethodCash";
            if (type == "Stripe")
                return "MemberGiving_MethodStripe";
            if (type == "Tithely")
                return "MemberGiving_MethodTithely";
            return string.Empty;
        }

        public static string MethodLabel(string giftType, string giftSource)
        {
            var key = MethodKey(giftType, giftSource);
            if (key.Length > 0)
                return Strings.Get(key);
            // An unknown method shows its raw type or source text, which may be "".
            var raw = string.IsNullOrWhiteSpace(giftType)
                ? (giftSource ?? string.Empty).Trim()
                : giftType.Trim();
            return raw;
        }

        /// <summary>The view, built from gifts the caller already read: every gift of the
        /// household that belongs on a statement and falls inside the period, one line per fund —
        /// a line without a fund name shows under the fallback name — and totals per fund as the
        /// sum of its lines. Dates are compared trimmed to the day; lines are sorted date, gift,
        /// fund and the totals by fund, both case-insensitive.</summary>
        public static (IReadOnlyList<MemberGivingLine> Lines,
            IReadOnlyList<MemberGivingFundTotal> Totals, decimal GrandTotal) History(
            IEnumerable<OfferingDatabase.OfferingGift> gifts,
            IReadOnlyCollection<int> allowedPersonIds,
            IReadOnlyDictionary<int, string> names,
            DateTime start, DateTime end)
        {
            var lines = new List<MemberGivingLine>();
            // No allowed people means no lines, even when gifts exist. This keeps an empty id list
            // from meaning "everyone".
            if (gifts == null || allowedPersonIds == null || allowedPersonIds.Count == 0)
                return (lines, Array.Empty<MemberGivingFundTotal>(), 0m);
            var allowed = new HashSet<int>(allowedPersonIds);
            var from = start.Date;
            var to = end.Date;
            // The same backwards-pair swap as Range, so callers can pass dates in either order.
            if (to < from)
                (from, to) = (to, from);
            foreach (var gift in gifts)
            {
                if (!GivingStatementBuilder.BelongsOnStatement(gift))
                    continue;
                // Gifts with no person are skipped; they cannot be tied to the household.
                if (gift.PersonId is not int personId || !allowed.Contains(personId))
                    continue;
                if (gift.OfferingDate.Date < from || gift.OfferingDate.Date > to)
                    continue;
                var giver = string.Empty;
                if (names != null)
                    names.TryGetValue(personId, out giver);
                // One line per fund split. The grand total is the sum of the splits, so a gift
                // counts once in total.
                foreach (var fund in OfferingDatabase.FundLines(gift))
                {
                    lines.Add(new MemberGivingLine
                    {
                        Date = gift.OfferingDate.Date,
                        GiftId = gift.GiftId,
                        PersonId = personId,
                        Giver = giver ?? string.Empty,
                        Fund = string.IsNullOrWhiteSpace(fund.FundName)
                            ? Strings.Get("MemberGiving_FundFallback") : fund.FundName.Trim(),
                        Amount = fund.Amount,
                        Method = MethodLabel(gift.GiftType, gift.GiftSource)
                    });
                }
            }
            lines.Sort(CompareLines);
            // The comparer ignores case, so "Missions" and "missions" merge into one total. The
            // first spelling met, in sorted line order, becomes the key shown.
            var totals = new Dictionary<string, decimal>(StringComparer.CurrentCultureIgnoreCase);
            decimal grand = 0m;
            foreach (var line in lines)
            {
                grand += line.Amount;
                totals.TryGetValue(line.Fund, out var sum);
                totals[line.Fund] = sum + line.Amount;
            }
            var funds = new List<MemberGivingFundTotal>();
            foreach (var pair in totals)
                funds.Add(new MemberGivingFundTotal { Fund = pair.Key, Amount = pair.Value });
            funds.Sort((left, right) =>
                string.Compare(left.Fund, right.Fund, StringComparison.CurrentCultureIgnoreCase));
            return (lines, funds, grand);
        }

        private static int CompareLines(MemberGivingLine left, MemberGivingLine right)
        {
            var byDate = left.Date.CompareTo(right.Date);
            if (byDate != 0)
                return byDate;
            var byGift = left.GiftId.CompareTo(right.GiftId);
            if (byGift != 0)
                return byGift;
            return string.Compare(left.Fund, right.Fund, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
