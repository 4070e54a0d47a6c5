/*
 * Validates giving drives and pledges and works out how far pledges are fulfilled. ApplyStaff
 * looks for a person's active pledge in a drive and returns either an altered copy of it or a new
 * pledge, so the list passed in is left unchanged; the caller saves Commitment only when Code is
 * Ok. PledgedTotal counts due dates from a pledge's start through the drive's end, or through an
 * earlier cancel date. Summarize and StatementLines set those totals beside gift slices that
 * CountsToward matches to the drive's fund and date range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>One person's counted gift to one fund on one date: a fund line of an offering gift.</summary>
    public sealed class PledgeGiftSlice
    {
        public int PersonId { get; set; }
        public int FundId { get; set; }
        /// <summary>
        /// Holds a date with no time of day. CountsToward compares it against the drive's start and
        /// end dates.
        /// </summary>
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>One pledge on the giving drives screen with what it comes to and what was given toward it.</summary>
    public sealed class PledgeFulfillmentRow
    {
        public int CommitmentId { get; set; }
        public int PersonId { get; set; }
        public string PersonName { get; set; } = string.Empty;
        public string Frequency { get; set; } = string.Empty;
        public decimal Amount { get; set; }
        /// <summary>
        /// The whole pledge over the drive, as PledgedTotal works it out. Amount is the sum given
        /// on each due date.
        /// </summary>
        public decimal Pledged { get; set; }
        /// <summary>
        /// Sums all of the person's slices that count toward the drive, including those from before
        /// this pledge's StartsOn. A person with two rows, such as a cancelled pledge and an active
        /// one, shows the same Given on both.
        /// </summary>
        public decimal Given { get; set; }
        public string Status { get; set; } = string.Empty;
    }

    /// <summary>A drive's pledges with the total committed and the total given toward it.</summary>
    public sealed class PledgeCampaignTotals
    {
        public List<PledgeFulfillmentRow> Rows { get; } = new List<PledgeFulfillmentRow>();
        /// <summary>
        /// Only active pledges add to this total; cancelled pledges still appear in Rows.
        /// </summary>
        public decimal Committed { get; set; }
        /// <summary>
        /// Sums every slice toward the drive, including gifts from people who made no pledge.
        /// </summary>
        public decimal Given { get; set; }
    }

    /// <summary>The answer to a pledge request: a PledgeCodes code, and the pledge to save when it is Ok.</summary>
    public sealed class PledgeMemberDecision
    {
        /// <summary>
        /// On failure Code holds the reason and Commitment stays null.
        /// </summary>
        public string Code { get; set; } = PledgeCodes.Ok;
        public PledgeCommitmentModel Commitment { get; set; }
    }

    /// <summary>
    /// Rules for giving drives and pledges. Checks answer with a PledgeCodes string; "Ok" is success.
    /// </summary>
    public static partial class PledgeRules
    {
        /// <summary>
        /// Matched by ordinal comparison, so "weekly" is rejected. Next must handle each repeating
        /// name here; "Once" is handled in PledgedTotal before Next is called.
        /// </summary>
        private static readonly string[] Frequencies = { "Once", "Weekly", "Biweekly", "Monthly", "Semiannual" };

        /// <summary>Blank means no goal (true, null); otherwise a positive amount.</summary>
        public static bool TryParseGoal(string text, out decimal? goal)
        {
            goal = null;
            // Blank input is a valid "no goal". Text such as "0" fails, because TryParseAmount
            // rejects amounts that are not positive.
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (TryParseAmount(text, out decimal amount))
            {
                goal = amount;
                return true;
            }

            return false;
        }

        /// <summary>A positive amount, with or without the currency sign.</summary>
        public static bool TryParseAmount(string text, out decimal amount)
        {
            amount = 0m;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // The "$" is removed before parsing. The current culture is tried first and the
            // invariant culture second, so "$1,250.50" still parses to 1250.50 in a culture whose
            // own currency sign differs.
            string value = text.Replace("$", string.Empty).Trim();
            if (!decimal.TryParse(value, NumberStyles.Currency, CultureInfo.CurrentCulture, out decimal parsed)
                && !decimal.TryParse(value, NumberStyles.Currency, CultureInfo.InvariantCulture, out parsed))
            {
                return false;
            }

            // NumberStyles.Currency accepts parentheses, so "(5)" parses as -5 and is rejected
            // here, as is zero.
            if (parsed <= 0m)
            {
                return false;
            }

            amount = parsed;
            return true;
        }

        /// <summary>
        /// Returns the code of the first failing check, in this order: name, fund, dates, goal.
        /// </summary>
        public static string ValidateCampaign(PledgeCampaignModel campaign)
        {
            if (campaign == null || string.IsNullOrWhiteSpace(campaign.Name))
            {
                return PledgeCodes.NeedName;
            }

            if (campaign.FundId <= 0)
            {
                return PledgeCodes.NeedFund;
            }

            // Only the dates are compared, so a drive that starts and ends on the same day passes.
            if (campaign.EndDate.Date < campaign.StartDate.Date)
            {
                return PledgeCodes.NeedDates;
            }

            if (campaign.GoalAmount.HasValue && campaign.GoalAmount.Value <= 0m)
            {
                return PledgeCodes.NeedGoal;
            }

            return PledgeCodes.Ok;
        }

        public static string ValidatePledge(int personId, decimal amount, string frequency)
        {
            if (personId <= 0)
            {
                return PledgeCodes.NeedPerson;
            }

            if (amount <= 0m)
            {
                return PledgeCodes.NeedAmount;
            }

            // A null frequency becomes empty and fails the check.
            if (!Frequencies.Contains(frequency ?? string.Empty, StringComparer.Ordinal))
            {
                return PledgeCodes.NeedFrequency;
            }

            return PledgeCodes.Ok;
        }

        /// <summary>
        /// A staff member records or cancels a person's pledge to a drive. A person has one active
        /// pledge per drive: a new pledge replaces the amount of the active one; a cancel needs one.
        /// </summary>
        public static PledgeMemberDecision ApplyStaff(PledgeCampaignModel campaign, List<PledgeCommitmentModel> commitments,
            int personId, bool cancel, decimal amount, string frequency, DateTime startsOn, DateTime now)
        {
            // A missing or unsaved campaign is reported as NeedActive.
            if (campaign == null || campaign.CampaignId <= 0)
            {
                return new PledgeMemberDecision { Code = PledgeCodes.NeedActive };
            }

            if (personId <= 0)
            {
                return new PledgeMemberDecision { Code = PledgeCodes.NeedPerson };
            }

            // Takes the first active pledge by this person to this drive. Pledges to other drives
            // in the list are ignored.
            PledgeCommitmentModel active = (commitments ?? new List<PledgeCommitmentModel>()).FirstOrDefault(item =>
                item.CampaignId == campaign.CampaignId && item.PersonId == personId
                && string.Equals(item.Status, PledgeStatus.Active, StringComparison.Ordinal));

            if (cancel)
            {
                if (active == null)
                {
                    return new PledgeMemberDecision { Code = PledgeCodes.NeedActive };
                }

                // The pledge is changed on a copy, so the caller's list stays as it was until the
                // result is saved.
                PledgeCommitmentModel cancelled = Copy(active);
                cancelled.Status = PledgeStatus.Cancelled;
                cancelled.CancelledAt = now;
                return new PledgeMemberDecision { Code = PledgeCodes.Ok, Commitment = cancelled };
            }

            // Amount and frequency are checked only when recording; a cancel skips these checks.
            string validation = ValidatePledge(personId, amount, frequency);
            if (validation != PledgeCodes.Ok)
            {
                return new PledgeMemberDecision { Code = validation };
            }

            // Reusing the active pledge keeps its CommitmentId, PersonName and RowVersion, so
            // saving updates that row. A new pledge has CommitmentId 0.
            PledgeCommitmentModel pledge = active != null ? Copy(active) : new PledgeCommitmentModel { CampaignId = campaign.CampaignId, PersonId = personId };
            pledge.Amount = amount;
            pledge.Frequency = frequency;
            pledge.StartsOn = startsOn.Date;
            pledge.Status = PledgeStatus.Active;
            pledge.CancelledAt = null;
            return new PledgeMemberDecision { Code = PledgeCodes.Ok, Commitment = pledge };
        }

        /// <summary>
        /// What a pledge comes to over the drive: the amount once per due date from its start (not
        /// before the drive's start) through the drive's end, or through the cancel date.
        /// </summary>
        public static decimal PledgedTotal(PledgeCampaignModel campaign, PledgeCommitmentModel commitment)
        {
            // A pledge with an amount of zero or less comes to 0.
            if (campaign == null || commitment == null || commitment.Amount <= 0m)
            {
                return 0m;
            }

            DateTime first = commitment.StartsOn.Date;
            DateTime last = campaign.EndDate.Date;
            // A cancel date can only shorten the range, and only when Status is Cancelled; a
            // cancel after the drive's end leaves the end date in place.
            if (string.Equals(commitment.Status, PledgeStatus.Cancelled, StringComparison.Ordinal) && commitment.CancelledAt.HasValue && commitment.CancelledAt.Value.Date < last)
            {
                last = commitment.CancelledAt.Value.Date;
            }

            // A one-time pledge counts once, whatever its start date.
            if (string.Equals(commitment.Frequency, "Once", StringComparison.Ordinal))
            {
                return commitment.Amount;
            }

            int count = 0;
            DateTime due = first;
            // The count is capped at 10000 to stop the loop.
            for (int step = 1; due <= last && count < 10000; step++)
            {
                // Due dates before the drive starts are stepped past without being counted. For
                // example, a monthly pledge from 15 January in a drive from 1 February to 30 April
                // counts 15 February, 15 March and 15 April. The next date, 15 May, falls after
                // the end, so the total is 3 × Amount.
                if (due >= campaign.StartDate.Date)
                {
                    count++;
                }

                // Each due date is worked out from first, not from the previous date. A monthly
                // pledge from 31 January therefore runs to the last day of February and then to 31
                // March, instead of staying on the 28th.
                due = Next(first, commitment.Frequency, step);
                // Next returns first for a frequency it does not know, so such a pledge counts at
                // most its first due date.
                if (due == first)
                {
                    break;
                }
            }

            return commitment.Amount * count;
        }

        /// <summary>Totals for a drive: each pledge with its given amount; active pledges add to Committed.</summary>
        public static PledgeCampaignTotals Summarize(PledgeCampaignModel campaign, List<PledgeCommitmentModel> commitments, List<PledgeGiftSlice> slices)
        {
            var totals = new PledgeCampaignTotals();
            if (campaign == null)
            {
                return totals;
            }

            // Slices are filtered to the drive once here, and each row then sums the filtered
            // slices for its own person.
            List<PledgeGiftSlice> toDrive = (slices ?? new List<PledgeGiftSlice>()).Where(slice => CountsToward(campaign, slice)).ToList();
            foreach (PledgeCommitmentModel commitment in (commitments ?? new List<PledgeCommitmentModel>()).Where(item => item.CampaignId == campaign.CampaignId))
            {
                var row = new PledgeFulfillmentRow
                {
                    CommitmentId = commitment.CommitmentId,
                    PersonId = commitment.PersonId,
                    PersonName = commitment.PersonName,
                    Frequency = commitment.Frequency,
                    Amount = commitment.Amount,
                    Pledged = PledgedTotal(campaign, commitment),
                    Given = toDrive.Where(slice => slice.PersonId == commitment.PersonId).Sum(slice => slice.Amount),
                    Status = commitment.Status,
                };
                totals.Rows.Add(row);
                // Cancelled pledges get a row but do not add to Committed.
                if (string.Equals(commitment.Status, PledgeStatus.Active, StringComparison.Ordinal))
                {
                    totals.Committed += row.Pledged;
                }
            }

            totals.Given = toDrive.Sum(slice => slice.Amount);
            return totals;
        }

        /// <summary>
        /// A person's pledge lines for a giving statement year: one per pledge to a drive that runs
        /// in that year, with what was given toward the drive in the year's gifts.
        /// </summary>
        public static IEnumerable<PledgeStatementLine> StatementLines(int personId, int year, List<PledgeCampaignModel> campaigns,
            List<PledgeCommitmentModel> commitments, List<PledgeGiftSlice> gifts)
        {
            var lines = new List<PledgeStatementLine>();
            if (personId <= 0 || campaigns == null || commitments == null)
            {
                return lines;
            }

            foreach (PledgeCommitmentModel commitment in commitments.Where(item => item.PersonId == personId))
            {
                PledgeCampaignModel campaign = campaigns.FirstOrDefault(item => item.CampaignId == commitment.CampaignId);
                // A drive is included when the year falls anywhere from its start year to its end
                // year. A drive running from November into February appears on both years'
                // statements.
                if (campaign == null || campaign.StartDate.Year > year || campaign.EndDate.Year < year)
                {
                    continue;
                }

                lines.Add(new PledgeStatementLine
                {
                    CampaignName = campaign.Name,
                    Pledged = PledgedTotal(campaign, commitment),
                    Given = (gifts ?? new List<PledgeGiftSlice>())
                        .Where(slice => slice.PersonId == personId && slice.Date.Year == year && CountsToward(campaign, slice))
                        .Sum(slice => slice.Amount),
                    Cancelled = string.Equals(commitment.Status, PledgeStatus.Cancelled, StringComparison.Ordinal),
                });
            }

            return lines;
        }

        /// <summary>
        /// Both ends of the range are included, and only the dates are compared.
        /// </summary>
        private static bool CountsToward(PledgeCampaignModel campaign, PledgeGiftSlice slice)
        {
            return slice.FundId == campaign.FundId && slice.Date.Date >= campaign.StartDate.Date && slice.Date.Date <= campaign.EndDate.Date;
        }

        /// <summary>
        /// The default return of first tells PledgedTotal that the pledge does not repeat.
        /// </summary>
        private static DateTime Next(DateTime first, string frequency, int step)
        {
            switch (frequency)
            {
                case "Weekly":
                    return first.AddDays(7 * step);
                case "Biweekly":
                    return first.AddDays(14 * step);
                case "Monthly":
                    return first.AddMonths(step);
                case "Semiannual":
                    return first.AddMonths(6 * step);
                default:
                    return first;
            }
        }

        /// <summary>
        /// Copies every property, including CommitmentId and RowVersion, so that changes to the
        /// result never reach the source object.
        /// </summary>
        private static PledgeCommitmentModel Copy(PledgeCommitmentModel source)
        {
            return new PledgeCommitmentModel
            {
                CommitmentId = source.CommitmentId,
                CampaignId = source.CampaignId,
                PersonId = source.PersonId,
                PersonName = source.PersonName,
                Amount = source.Amount,
                Frequency = source.Frequency,
                StartsOn = source.StartsOn,
                Status = source.Status,
                CancelledAt = source.CancelledAt,
                RowVersion = source.RowVersion,
            };
        }
    }
}
