using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PrineZo.Tests;

// Giving drives and pledges, and reading offering amounts: the rules each money job rests on.
public class MoneyTests
{
    private static PledgeCampaignModel Drive() => new PledgeCampaignModel
    {
        CampaignId = 7, Name = "Roof", FundId = 5,
        StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 1, 31),
    };

    private static PledgeCommitmentModel Weekly(int personId, decimal amount) => new PledgeCommitmentModel
    {
        CommitmentId = 11, CampaignId = 7, PersonId = personId, Amount = amount,
        Frequency = "Weekly", StartsOn = new DateTime(2026, 1, 4), Status = PledgeStatus.Active,
    };

    // --- Giving statement: pledge lines -------------------------------------------------------------

    [Fact]
    public void Statement_line_counts_the_weekly_pledge_over_the_drive_and_only_gifts_to_its_fund_in_its_dates()
    {
        var gifts = new List<PledgeGiftSlice>
        {
            new PledgeGiftSlice { PersonId = 3, FundId = 5, Date = new DateTime(2026, 1, 11), Amount = 10m },
            new PledgeGiftSlice { PersonId = 3, FundId = 6, Date = new DateTime(2026, 1, 11), Amount = 50m },  // other fund
            new PledgeGiftSlice { PersonId = 3, FundId = 5, Date = new DateTime(2026, 2, 1), Amount = 10m },   // after the drive
            new PledgeGiftSlice { PersonId = 4, FundId = 5, Date = new DateTime(2026, 1, 18), Amount = 10m },  // someone else
        };

        var line = Assert.Single(PledgeRules.StatementLines(3, 2026, new List<PledgeCampaignModel> { Drive() },
            new List<PledgeCommitmentModel> { Weekly(3, 10m) }, gifts));

        Assert.Equal("Roof", line.CampaignName);
        Assert.Equal(40m, line.Pledged);   // Jan 4, 11, 18, 25
        Assert.Equal(10m, line.Given);
        Assert.False(line.Cancelled);
        // A drive outside the statement year gives no line.
        Assert.Empty(PledgeRules.StatementLines(3, 2025, new List<PledgeCampaignModel> { Drive() },
            new List<PledgeCommitmentModel> { Weekly(3, 10m) }, gifts));
    }

    // --- Giving drives screen: recording and cancelling pledges -------------------------------------

    [Fact]
    public void Staff_pledge_replaces_the_active_one_and_a_cancel_needs_one()
    {
        var existing = new List<PledgeCommitmentModel> { Weekly(3, 10m) };
        var now = new DateTime(2026, 1, 15, 9, 0, 0);

        PledgeMemberDecision replace = PledgeRules.ApplyStaff(Drive(), existing, 3, false, 25m, "Monthly", new DateTime(2026, 1, 1), now);
        Assert.Equal(PledgeCodes.Ok, replace.Code);
        Assert.Equal(11, replace.Commitment.CommitmentId);
        Assert.Equal(25m, replace.Commitment.Amount);
        Assert.Equal(10m, existing[0].Amount); // the loaded list is not changed before the save

        PledgeMemberDecision cancel = PledgeRules.ApplyStaff(Drive(), existing, 3, true, 10m, "Weekly", existing[0].StartsOn, now);
        Assert.Equal(PledgeStatus.Cancelled, cancel.Commitment.Status);
        Assert.Equal(now, cancel.Commitment.CancelledAt);

        Assert.Equal(PledgeCodes.NeedActive, PledgeRules.ApplyStaff(Drive(), existing, 4, true, 10m, "Weekly", now, now).Code);
        Assert.Equal(PledgeCodes.NeedFrequency, PledgeRules.ApplyStaff(Drive(), existing, 4, false, 10m, "Daily", now, now).Code);
        Assert.Equal(PledgeCodes.NeedAmount, PledgeRules.ApplyStaff(Drive(), existing, 4, false, 0m, "Weekly", now, now).Code);
        Assert.Null(PledgeRules.ApplyStaff(Drive(), existing, 0, false, 10m, "Weekly", now, now).Commitment);
    }

    [Fact]
    public void Drive_totals_commit_only_active_pledges_and_a_cancelled_one_counts_due_dates_until_its_cancel()
    {
        PledgeCommitmentModel cancelled = Weekly(4, 10m);
        cancelled.CommitmentId = 12;
        cancelled.Status = PledgeStatus.Cancelled;
        cancelled.CancelledAt = new DateTime(2026, 1, 12);
        var slices = new List<PledgeGiftSlice> { new PledgeGiftSlice { PersonId = 4, FundId = 5, Date = new DateTime(2026, 1, 4), Amount = 10m } };

        PledgeCampaignTotals totals = PledgeRules.Summarize(Drive(), new List<PledgeCommitmentModel> { Weekly(3, 10m), cancelled }, slices);

        Assert.Equal(new[] { 40m, 20m }, totals.Rows.Select(row => row.Pledged));
        Assert.Equal(40m, totals.Committed);
        Assert.Equal(10m, totals.Given);
    }

    [Fact]
    public void Drive_checks_name_fund_dates_and_goal_and_a_blank_goal_means_none()
    {
        PledgeCampaignModel drive = Drive();
        Assert.Equal(PledgeCodes.Ok, PledgeRules.ValidateCampaign(drive));
        drive.EndDate = drive.StartDate.AddDays(-1);
        Assert.Equal(PledgeCodes.NeedDates, PledgeRules.ValidateCampaign(drive));
        drive = Drive(); drive.FundId = 0;
        Assert.Equal(PledgeCodes.NeedFund, PledgeRules.ValidateCampaign(drive));
        drive = Drive(); drive.Name = " ";
        Assert.Equal(PledgeCodes.NeedName, PledgeRules.ValidateCampaign(drive));

        Assert.True(PledgeRules.TryParseGoal("  ", out decimal? none));
        Assert.Null(none);
        Assert.True(PledgeRules.TryParseGoal("$1,500", out decimal? goal));
        Assert.Equal(1500m, goal);
        Assert.False(PledgeRules.TryParseGoal("0", out _));
        Assert.False(PledgeRules.TryParseGoal("lots", out _));
    }

    // --- Offering: amounts typed or read from a check -----------------------------------------------

    [Fact]
    public void Offering_amounts_are_positive_dollars_with_at_most_cents()
    {
        Assert.True(OfferingOcr.TryParseAmount("$1,234.56", out decimal amount));
        Assert.Equal(1234.56m, amount);
        Assert.True(OfferingOcr.TryParseAmount(" 25 ", out amount));
        Assert.Equal(25m, amount);
        Assert.False(OfferingOcr.TryParseAmount("0", out _));
        Assert.False(OfferingOcr.TryParseAmount("-5.00", out _));
        Assert.False(OfferingOcr.TryParseAmount("2.505", out _));
        Assert.False(OfferingOcr.TryParseAmount("", out _));
    }

    [Fact]
    public void Recognized_check_text_suggests_the_dollar_figure_before_other_numbers()
    {
        OfferingOcrResult read = OfferingOcr.InterpretRecognizedText("Check 4521  Pay to the order of Grace Church  12.50 memo  $ 125.00");
        Assert.Equal(125.00m, read.SuggestedAmount);
        Assert.Equal(12.50m, OfferingOcr.InterpretRecognizedText("envelope 12.50 building").SuggestedAmount);
        Assert.Null(OfferingOcr.InterpretRecognizedText("check 4521 memo roof").SuggestedAmount);
    }
}
