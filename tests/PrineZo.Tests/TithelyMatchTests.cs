/*
 * Tests for the Tithe.ly import. They check donor-to-person matching and the parsing of charge
 * amounts without a database. A full sync runs twice against a scratch MariaDB schema: the import
 * keys already stored are read first, a plan is built from the charges, and that plan is applied
 * to Offering. The sync test relies on running in that order, so a second run of the same charges
 * imports nothing and a later refund reverses the earlier gift.
 */
using LorleVel.Tithely;
using PrineZo;
using Xunit;

namespace PrineZo.Tests;

// The nightly Tithe.ly import matches each donor to a person: stored donor id, then email, then name.
public class TithelyMatchTests
{
    /// <summary>
    /// Ann has a stored donor id. The two Bobs share a name but have different emails, so a lookup
    /// by name alone finds two people.
    /// </summary>
    private static readonly TithelyPersonRef[] People =
    {
        new TithelyPersonRef { PersonId = 1, FirstName = "Ann", LastName = "Lee", Email = "ann@example.org", TithelyDonorId = "D-9" },
        new TithelyPersonRef { PersonId = 2, FirstName = "Bob", LastName = "Ray", Email = "bob@example.org" },
        new TithelyPersonRef { PersonId = 3, FirstName = "Bob", LastName = "Ray", Email = "robert@example.org" },
    };

    [Fact]
    public void Donor_is_matched_by_id_then_email_then_a_unique_name()
    {
        // The id wins here even though the email and the name match nobody.
        Assert.Equal(1, TithelyPeopleMatch.Match("D-9", "someone@else.org", "Zed", People));
        // The test expects the email match to ignore letter case and the trailing space.
        Assert.Equal(2, TithelyPeopleMatch.Match("", "BOB@example.org ", "", People));
        // A lowercase name still finds Ann, because only one person has that name.
        Assert.Equal(1, TithelyPeopleMatch.Match("", "", "ann lee", People));
        // Two people share the name, so a name alone gives no match.
        Assert.Null(TithelyPeopleMatch.Match("", "", "Bob Ray", People));
    }

    // The sync's own chain after the fetch: stored keys, the plan, then the plan applied to Offering.
    private static TithelySyncOutcome Sync(IReadOnlyList<TithelyCharge> charges)
    {
        OfferingDatabase db = OfferingDatabase.Instance;
        OfferingDatabase.TithelyImportKeys existing = db.GetTithelyImportKeys();
        var funds = db.GetFunds(false).Select(fund => new TithelyFundRef { FundId = fund.FundId, Name = fund.Name, IsActive = fund.IsActive }).ToList();
        return db.ApplyTithelyPlan(TithelySyncPlanner.Plan(charges, People, existing.TransactionIds, existing.Fingerprints, funds), null);
    }

    [Fact]
    public void Nightly_sync_imports_each_charge_once_and_a_refund_reverses_it()
    {
        using (MariaScratch.Use("r4_money_tithely"))
        {
            OfferingDatabase.Instance.EnsureSchema();
            DateTime day = new DateTime(2026, 12, 13);
            var charges = new List<TithelyCharge>
            {
                new TithelyCharge { ChargeId = "ch_1", Status = "charged", Amount = 50m, GiftDate = day, FundName = "Building Fund", DonorId = "D-9", DonorName = "Ann Lee" },
                new TithelyCharge { ChargeId = "ch_2", Status = "charged", Amount = 15m, GiftDate = day, FundName = "Camp", Email = "nobody@example.org", DonorName = "Guest" },
                new TithelyCharge { ChargeId = "ch_3", Status = "pending", Amount = 5m, GiftDate = day },
            };

            // There are three charges but only two are imported, because the "pending" ch_3 is
            // skipped.
            TithelySyncOutcome first = Sync(charges);
            Assert.True(first.Ok, first.Message);
            Assert.Equal(2, first.Imported);
            Assert.Equal(1, first.Unmatched);     // the guest matches nobody
            Assert.Equal(1, first.UnknownFunds);  // "Camp" goes to General, flagged
            // The next night the same charges are already in.
            Assert.Equal(0, Sync(charges).Imported);

            // The refund carries the id of ch_1, which has already been imported, so it reverses
            // that gift instead of adding a new one.
            TithelySyncOutcome refund = Sync(new[] { new TithelyCharge { ChargeId = "ch_1", Status = "refunded", Amount = 50m, GiftDate = day } });
            Assert.Equal(1, refund.Reversed);
            var gifts = OfferingDatabase.Instance.GetGiftsForDate(day);
            // Ordered by transaction id, ch_1 comes before ch_2. So the refunded gift is listed
            // first.
            Assert.Equal(new[] { "Refunded", "Recorded" }, gifts.OrderBy(gift => gift.TithelyTransactionId).Select(gift => gift.GiftStatus));
        }
    }

    [Fact]
    public void Charge_amount_written_with_a_decimal_point_is_read_in_dollars()
    {
        // An amount with a decimal point (50.00) is read as dollars. An integer amount (2700) is
        // read as cents, which gives 27.
        var charges = TithelyChargeParser.ParseList("{\"data\":[{\"charge_id\":\"ch_9\",\"amount\":50.00,\"currency\":\"USD\"},{\"charge_id\":\"ch_10\",\"amount\":2700,\"currency\":\"USD\"}]}", out string error);
        Assert.Equal("", error);
        Assert.Equal(new decimal?[] { 50m, 27m }, charges.Select(charge => charge.Amount));
    }

    [Fact]
    public void Donor_name_ending_in_a_generation_suffix_matches_the_person_stored_without_it()
    {
        // The suffix "Jr" is dropped before comparing, leaving "Ann Lee".
        Assert.Equal(1, TithelyPeopleMatch.Match("", "", "Ann Lee Jr", People));
    }
}
