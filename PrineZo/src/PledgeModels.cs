using System;

namespace PrineZo
{
    /// <summary>A giving drive (pledge campaign) toward one fund, as stored in pledge_campaigns.</summary>
    public sealed class PledgeCampaignModel
    {
        public int CampaignId { get; set; }
        public string Name { get; set; } = string.Empty;
        public int FundId { get; set; }
        public string FundName { get; set; } = string.Empty;
        /// <summary>Null when the drive has no goal.</summary>
        public decimal? GoalAmount { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Published { get; set; }
        public bool ShowProgress { get; set; }
        public int RowVersion { get; set; }
    }

    /// <summary>One person's pledge to a drive: an amount given at a frequency from StartsOn.</summary>
    public sealed class PledgeCommitmentModel
    {
        public int CommitmentId { get; set; }
        public int CampaignId { get; set; }
        public int PersonId { get; set; }
        public string PersonName { get; set; } = string.Empty;
        public decimal Amount { get; set; }
        public string Frequency { get; set; } = string.Empty;
        public DateTime StartsOn { get; set; }
        public string Status { get; set; } = string.Empty;
        public DateTime? CancelledAt { get; set; }
        public int RowVersion { get; set; }
    }

    /// <summary>A pledge line on a giving statement: what was pledged to a drive and what was given toward it.</summary>
    public sealed class PledgeStatementLine
    {
        public string CampaignName { get; set; } = string.Empty;
        public decimal Pledged { get; set; }
        public decimal Given { get; set; }
        public bool Cancelled { get; set; }
    }

    /// <summary>Asks the expenses screen to list one budget account's expenses over a date range.</summary>
    public sealed class BudgetExpenseRequest
    {
        public int AccountId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }
}
