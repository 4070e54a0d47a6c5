/*
 * Checks the program's money rules, first as plain rule tests and then against a scratch MariaDB.
 * The rule tests cover pledge lines, drive totals, amount parsing and check-text reading; they
 * build their own models and call the static rule classes directly. The database tests cover
 * saving and reading back expenses, funds, offering gifts, card payment events, Tithe.ly imports,
 * budgets and accountant settings. Each database test first wraps itself in MariaScratch.Use,
 * which empties a named database and hands the program a connection to it, and calls EnsureSchema
 * before anything else. A few tests drive Windows Forms screens through reflection on private
 * fields and click handlers, draw bitmaps, or run the pdftotext tool on a built PDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using Xunit;

namespace PrineZo.Tests;

// Giving drives and pledges, and reading offering amounts: the rules each money job rests on.
public class MoneyTests
{
    /// <summary>
    /// A fresh drive on each call, so a test can change one field without touching the others.
    /// Campaign 7 on fund 5 is what the commitments and gift slices below refer to.
    /// </summary>
    private static PledgeCampaignModel Drive() => new PledgeCampaignModel
    {
        CampaignId = 7, Name = "Roof", FundId = 5,
        StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 1, 31),
    };

    /// <summary>
    /// Every commitment made here has id 11 and belongs to campaign 7, so a test needing a second,
    /// distinct commitment sets its own id.
    /// </summary>
    private static PledgeCommitmentModel Weekly(int personId, decimal amount) => new PledgeCommitmentModel
    {
        CommitmentId = 11, CampaignId = 7, PersonId = personId, Amount = amount,
        Frequency = "Weekly", StartsOn = new DateTime(2026, 1, 4), Status = PledgeStatus.Active,
    };

    // --- Giving statement: pledge lines -------------------------------------------------------------

    [Fact]
    public void Statement_line_counts_the_weekly_pledge_over_the_drive_and_only_gifts_to_its_fund_in_its_dates()
    {
        // Only the first slice matches person, fund and drive dates. The other three each miss one
        // condition, so Given must come out at 10 rather than 80.
        var gifts = new List<PledgeGiftSlice>
        {
            new PledgeGiftSlice { PersonId = 3, FundId = 5, Date = new DateTime(2026, 1, 11), Amount = 10m },
            new PledgeGiftSlice { PersonId = 3, FundId = 6, Date = new DateTime(2026, 1, 11), Amount = 50m },  // other fund
            new PledgeGiftSlice { PersonId = 3, FundId = 5, Date = new DateTime(2026, 2, 1), Amount = 10m },   // after the drive
            new PledgeGiftSlice { PersonId = 4, FundId = 5, Date = new DateTime(2026, 1, 18), Amount = 10m },  // someone else
        };

        // Assert.Single also proves that one drive with one commitment yields exactly one
        // statement line.
        var line = Assert.Single(PledgeRules.StatementLines(3, 2026, new List<PledgeCampaignModel> { Drive() },
            new List<PledgeCommitmentModel> { Weekly(3, 10m) }, gifts));

        Assert.Equal("Roof", line.CampaignName);
        Assert.Equal(40m, line.Pledged);   // Jan 4, 11, 18, 25
        Assert.Equal(10m, line.Given);
        // A weekly pledge that was never cancelled reports Cancelled as false.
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
        // The clock is passed in rather than read, so the cancel time can be compared exactly.
        var now = new DateTime(2026, 1, 15, 9, 0, 0);

        // Person 3 already has active commitment 11, so a staff entry for that person is expected
        // to reuse id 11 with the new amount, not add a second commitment.
        PledgeMemberDecision replace = PledgeRules.ApplyStaff(Drive(), existing, 3, false, 25m, "Monthly", new DateTime(2026, 1, 1), now);
        Assert.Equal(PledgeCodes.Ok, replace.Code);
        Assert.Equal(11, replace.Commitment.CommitmentId);
        Assert.Equal(25m, replace.Commitment.Amount);
        Assert.Equal(10m, existing[0].Amount); // the loaded list is not changed before the save

        // A cancel is the same call with the cancel flag set. The returned commitment carries the
        // Cancelled status and the passed clock time as its cancel moment.
        PledgeMemberDecision cancel = PledgeRules.ApplyStaff(Drive(), existing, 3, true, 10m, "Weekly", existing[0].StartsOn, now);
        Assert.Equal(PledgeStatus.Cancelled, cancel.Commitment.Status);
        Assert.Equal(now, cancel.Commitment.CancelledAt);

        // Person 4 has no commitment in the list, so a cancel has nothing to act on and is
        // refused.
        Assert.Equal(PledgeCodes.NeedActive, PledgeRules.ApplyStaff(Drive(), existing, 4, true, 10m, "Weekly", now, now).Code);
        // Each of these calls differs from a valid entry in one argument, so each code pins down
        // one check: "Daily" is not an accepted frequency, while "Weekly" and "Monthly" are.
        Assert.Equal(PledgeCodes.NeedFrequency, PledgeRules.ApplyStaff(Drive(), existing, 4, false, 10m, "Daily", now, now).Code);
        Assert.Equal(PledgeCodes.NeedAmount, PledgeRules.ApplyStaff(Drive(), existing, 4, false, 0m, "Weekly", now, now).Code);
        // Person id 0 yields no commitment at all; only the null is checked here, not a code.
        Assert.Null(PledgeRules.ApplyStaff(Drive(), existing, 0, false, 10m, "Weekly", now, now).Commitment);
    }

    [Fact]
    public void Drive_totals_commit_only_active_pledges_and_a_cancelled_one_counts_due_dates_until_its_cancel()
    {
        // A copy of the weekly pledge for person 4, cancelled partway through the drive. Id 12
        // keeps it apart from person 3's commitment 11.
        PledgeCommitmentModel cancelled = Weekly(4, 10m);
        cancelled.CommitmentId = 12;
        cancelled.Status = PledgeStatus.Cancelled;
        cancelled.CancelledAt = new DateTime(2026, 1, 12);
        var slices = new List<PledgeGiftSlice> { new PledgeGiftSlice { PersonId = 4, FundId = 5, Date = new DateTime(2026, 1, 4), Amount = 10m } };

        // Due dates run weekly from the 4th. The active pledge counts four of them (4 × 10 = 40);
        // the cancelled one counts only the 4th and 11th before its cancel on the 12th (2 × 10 =
        // 20). Committed sums only the active row, giving 40, and Given is the single 10 slice.
        PledgeCampaignTotals totals = PledgeRules.Summarize(Drive(), new List<PledgeCommitmentModel> { Weekly(3, 10m), cancelled }, slices);

        // The expected row order is that of the commitments passed in.
        Assert.Equal(new[] { 40m, 20m }, totals.Rows.Select(row => row.Pledged));
        Assert.Equal(40m, totals.Committed);
        Assert.Equal(10m, totals.Given);
    }

    [Fact]
    public void Drive_checks_name_fund_dates_and_goal_and_a_blank_goal_means_none()
    {
        PledgeCampaignModel drive = Drive();
        // Each check starts again from Drive() so that only one field is wrong at a time. An end
        // before the start, fund 0 and a blank name each give their own code.
        Assert.Equal(PledgeCodes.Ok, PledgeRules.ValidateCampaign(drive));
        drive.EndDate = drive.StartDate.AddDays(-1);
        Assert.Equal(PledgeCodes.NeedDates, PledgeRules.ValidateCampaign(drive));
        drive = Drive(); drive.FundId = 0;
        Assert.Equal(PledgeCodes.NeedFund, PledgeRules.ValidateCampaign(drive));
        drive = Drive(); drive.Name = " ";
        Assert.Equal(PledgeCodes.NeedName, PledgeRules.ValidateCampaign(drive));

        // A blank goal parses successfully as null, since a drive may have none. A dollar sign and
        // thousands separator are accepted, while zero and words are refused.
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
        // Amounts may carry a dollar sign, thousands separators and surrounding spaces. Zero,
        // negatives, a third decimal place and empty text are all refused.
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
        // The figure after a dollar sign wins over a bare decimal earlier in the text, so 125.00
        // beats 12.50. Without a dollar figure the bare decimal is taken. Text holding only a
        // whole number, like the check number, suggests nothing.
        OfferingOcrResult read = OfferingOcr.InterpretRecognizedText("Check 4521  Pay to the order of Grace Church  12.50 memo  $ 125.00");
        Assert.Equal(125.00m, read.SuggestedAmount);
        Assert.Equal(12.50m, OfferingOcr.InterpretRecognizedText("envelope 12.50 building").SuggestedAmount);
        Assert.Null(OfferingOcr.InterpretRecognizedText("check 4521 memo roof").SuggestedAmount);
    }

    // --- Expenses: accounts and a request, stored in MariaDB and read back ---------------------------

    [Fact]
    public void Expense_request_is_saved_with_its_lines_and_refused_when_lines_do_not_add_up()
    {
        // A database name of its own per test, so tests on the same server do not see each other's
        // rows.
        using (MariaScratch.Use("r4_money_expenses"))
        {
            ExpensesDatabase db = ExpensesDatabase.Instance;
            // The scratch database starts empty, so EnsureSchema must come before any save.
            db.EnsureSchema();
            // Id 0 asks for a new account. A positive id back means it was stored; a 0 comes with
            // its reason in the out error.
            int supplies = db.SaveAccount(0, "Office Supplies", true, out string error);
            Assert.True(supplies > 0, error);
            int utilities = db.SaveAccount(0, "Utilities", true, out error);
            // A second account of the same name is refused.
            Assert.Equal(0, db.SaveAccount(0, "office supplies", true, out error));
            // The lower-case repeat still clashes, so the name check ignores case, and the refusal
            // carries a non-empty reason.
            Assert.NotEqual(string.Empty, error);

            // Lines of 30 and 10 add up to 40, the amount the first request states.
            var lines = new List<ExpensesDatabase.ExpenseLineWrite>
            {
                new ExpensesDatabase.ExpenseLineWrite { AccountId = supplies, AccountName = "Office Supplies", Amount = 30m },
                new ExpensesDatabase.ExpenseLineWrite { AccountId = utilities, AccountName = "Utilities", Amount = 10m },
            };
            DateTime day = new DateTime(2026, 12, 13);
            // The stated amount matches the lines' sum, so this request is stored and gets a
            // positive id.
            int id = db.SaveRequest(0, 1, "Office Admin", day, 40m, "Printer paper", lines, new List<string>(), 1, out error);
            Assert.True(id > 0, error);

            // Lines that do not make up the amount are refused with a reason.
            Assert.Equal(0, db.SaveRequest(0, 1, "Office Admin", day, 50m, "Toner", lines, new List<string>(), 1, out error));
            Assert.NotEqual(string.Empty, error);

            // Finding only one request in the day's range shows the refused save left no row
            // behind.
            ExpensesDatabase.ExpenseRequest saved = Assert.Single(db.GetRequests(day, day, null, null));
            Assert.Equal(40m, saved.Amount);
            // Lines are sorted before comparing, because their read-back order is not part of the
            // rule.
            Assert.Equal(new[] { 10m, 30m }, saved.Lines.Select(line => line.Amount).OrderBy(amount => amount));
            // Filtering by the utilities account still finds the request, because one of its lines
            // uses that account.
            Assert.Single(db.GetRequests(day, day, utilities, null));
        }
    }

    // --- Offering: a counted gift split over two funds, stored and read back ------------------------

    [Fact]
    public void Offering_gift_is_stored_per_fund_and_a_line_without_an_amount_is_refused()
    {
        using (MariaScratch.Use("r4_money_offering"))
        {
            OfferingDatabase db = OfferingDatabase.Instance;
            db.EnsureSchema();
            int general = db.SaveFund(0, "Youth Camp", true, out string error);
            Assert.True(general > 0, error);
            int roof = db.SaveFund(0, "Roof", true, out error);
            DateTime sunday = new DateTime(2026, 12, 13);

            // A split of 20 and 5 makes a gift of 25, the sum later read back as the gift amount.
            var split = new List<OfferingDatabase.OfferingAllocationWrite>
            {
                new OfferingDatabase.OfferingAllocationWrite { FundId = general, Amount = 20m },
                new OfferingDatabase.OfferingAllocationWrite { FundId = roof, Amount = 5m },
            };
            // A named-cash gift is stored with one allocation row per fund in the split.
            int giftId = db.SaveGift(sunday, OfferingDatabase.GiftTypeNamedCash, null, "Office Admin", split, null, null, 1, out error);
            Assert.True(giftId > 0, error);
            // A single zero-amount line is refused; the result only has to be zero or less.
            var empty = new List<OfferingDatabase.OfferingAllocationWrite> { new OfferingDatabase.OfferingAllocationWrite { FundId = general, Amount = 0m } };
            Assert.True(db.SaveGift(sunday, OfferingDatabase.GiftTypeNamedCash, null, "Ann", empty, null, null, 1, out error) <= 0);

            // Other gifts could share the date, so the saved one is picked out by its id.
            OfferingDatabase.OfferingGift gift = Assert.Single(db.GetGiftsForDate(sunday), g => g.GiftId == giftId);
            Assert.Equal(25m, gift.Amount);
            // FundLines returns the gift's per-fund amounts. They are sorted because their order
            // is not asserted.
            Assert.Equal(new[] { 5m, 20m }, OfferingDatabase.FundLines(gift).Select(line => line.Amount).OrderBy(amount => amount));
        }
    }

    // --- Offering → Manage Funds: New after a saved fund adds a fund -------------------------------

    [Fact]
    public void Manage_funds_adds_two_funds_one_after_another_and_leaves_General_as_it_was()
    {
        using (MariaScratch.Use("r6_money_funds"))
        {
            // The schema starts with General, Building and Missions.
            OfferingDatabase.Instance.EnsureSchema();
            // The form is built after the schema exists, so its first load sees the three starting
            // funds.
            using var form = new FormOfferingFunds();
            // Private fields and click handlers are reached by reflection. Each handler gets the
            // form as sender and empty event args, as a button click would.
            T Part<T>(string name) => (T)typeof(FormOfferingFunds).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(form)!;
            void Click(string handler) => typeof(FormOfferingFunds).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(form, new object[] { form, EventArgs.Empty });
            // Showing the form raises its Load event before any click is simulated.
            form.Show();
            foreach (string name in new[] { "Roof", "Missions Trip" })
            {
                // New must clear the name box even right after a save; that is what makes the
                // second name a new fund rather than a rename of the first.
                Click("ButtonNewFund_Click");
                Assert.Equal(string.Empty, Part<System.Windows.Forms.TextBox>("TextBoxFundName").Text);
                Part<System.Windows.Forms.TextBox>("TextBoxFundName").Text = name;
                Click("ButtonSaveFund_Click");
            }
            form.Close();

            // The starting three stay first and unchanged, and the new funds follow in save order,
            // so neither save overwrote an existing fund.
            Assert.Equal(new[] { "General", "Building", "Missions", "Roof", "Missions Trip" }, OfferingDatabase.Instance.GetFunds(false).Select(fund => fund.Name));
        }
    }

    // --- Stripe webhooks: one gift per event, repeats acknowledged, other currencies refused --------

    [Fact]
    public void Stripe_event_records_one_gift_and_a_repeat_is_a_duplicate()
    {
        using (MariaScratch.Use("r4_money_stripe"))
        {
            OfferingDatabase db = OfferingDatabase.Instance;
            db.EnsureSchema();
            // The card payment tables come from a separate call made after the base schema.
            db.EnsureGivingFeatureTables();
            int general = db.SaveFund(0, "Youth Camp", true, out string error);
            Assert.True(general > 0, error);
            // A succeeded US-dollar payment of 50 to one fund. The "record" action is what turns
            // the event into a gift.
            var paid = new StripeGivingEvent
            {
                EventId = "evt_1", EventType = "payment_intent.succeeded", Action = "record", PaymentIntentId = "pi_1",
                Currency = "usd", AmountDollars = 50m, GiverName = "Ann Lee", FundId = general,
                GiftDateUtc = new DateTime(2026, 12, 13, 15, 0, 0, DateTimeKind.Utc),
            };

            // The same event is applied twice. The second time it is still Applied, so it is
            // acknowledged, but it is flagged Duplicate and adds no gift, as the single match on
            // the payment id confirms.
            StripeApplyResult first = db.ApplyStripeEvent(paid);
            Assert.True(first.Applied, first.Error);
            Assert.False(first.Duplicate);
            StripeApplyResult again = db.ApplyStripeEvent(paid);
            Assert.True(again.Applied);
            Assert.True(again.Duplicate);
            Assert.Single(db.GetGiftsForDateRange(new DateTime(2026, 12, 12), new DateTime(2026, 12, 14)), g => g.StripePaymentIntentId == "pi_1");

            // Same action and fund but a euro currency, which is refused rather than stored.
            var euros = new StripeGivingEvent { EventId = "evt_2", Action = "record", PaymentIntentId = "pi_2", Currency = "eur", AmountDollars = 5m, FundId = general };
            Assert.False(db.ApplyStripeEvent(euros).Applied);
        }
    }

    // --- Tithe.ly keys screen: both keys or neither ---------------------------------------------------

    [Fact]
    public void Tithely_keys_are_refused_when_only_one_is_typed()
    {
        // The second key is only a space and counts as not typed, so the answer is the both-keys
        // message. The async call is waited on synchronously.
        string answer = TithelySyncService.SaveKeysAsync("org-1", "pub_only", " ", false, false, true, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
        Assert.Equal(Strings.Tithely_KeysNeedBoth, answer);
    }

    // --- Giving statements: which gifts a donor's letter lists, and the PDF -------------------------

    [Fact]
    public void Statement_lists_the_donors_gifts_of_the_year_but_not_loose_cash_or_refunds()
    {
        // Local factory in which every gift belongs to person 3 with no allocations, so only date,
        // type, amount and status decide whether it is listed.
        OfferingDatabase.OfferingGift Gift(int id, DateTime day, string type, decimal amount, string status = "Recorded") => new OfferingDatabase.OfferingGift
        {
            GiftId = id, OfferingDate = day, GiftType = type, PersonId = 3, GiverName = "Ann Lee", Amount = amount, GiftStatus = status,
            Allocations = new List<OfferingDatabase.OfferingAllocation>(),
        };
        // Of these five, only the check and the named cash in the statement year qualify. Last
        // year's check, the loose cash and the refunded check are left out, so the statement
        // totals 100 + 20 = 120.
        var gifts = new List<OfferingDatabase.OfferingGift>
        {
            Gift(1, new DateTime(2026, 3, 1), OfferingDatabase.GiftTypeCheck, 100m),
            Gift(2, new DateTime(2026, 4, 5), OfferingDatabase.GiftTypeNamedCash, 20m),
            Gift(3, new DateTime(2025, 12, 28), OfferingDatabase.GiftTypeCheck, 70m),           // last year
            Gift(4, new DateTime(2026, 5, 3), OfferingDatabase.GiftTypeLooseCash, 9m),          // never credited
            Gift(5, new DateTime(2026, 6, 7), OfferingDatabase.GiftTypeCheck, 40m, "Refunded"),
        };
        var people = new Dictionary<int, PeopleDatabase.Person> { [3] = new PeopleDatabase.Person { PersonId = 3, FirstName = "Ann", LastName = "Lee" } };

        // The person list holds only 3, so exactly one statement comes back.
        GivingStatement statement = Assert.Single(GivingStatementBuilder.FromGifts(2026, gifts, people, null, new[] { 3 }, null, includePledges: false));
        Assert.Equal(new[] { 1, 2 }, statement.Gifts.Select(gift => gift.GiftId));
        // A list of nobody gives no statements, not everyone's.
        Assert.Empty(GivingStatementBuilder.FromGifts(2026, gifts, people, null, new[] { 0 }, null, includePledges: false));

        // The result must begin with the %PDF header; its readable text is checked next by
        // extracting it.
        byte[] pdf = GivingStatementReport.BuildStatements(new GivingLetterhead { ChurchName = "Grace Church" }, new[] { statement });
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        // A unique temp name per run, which the finally block deletes even when an assertion
        // fails.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prinezo-statement-" + Guid.NewGuid().ToString("N") + ".pdf");
        System.IO.File.WriteAllBytes(path, pdf);
        try
        {
            // The "-" argument makes pdftotext write to standard output. That output is read to
            // the end before waiting for exit, so a full pipe cannot stall the process.
            var read = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = read.StandardOutput.ReadToEnd();
            read.WaitForExit();
            Assert.Contains("Ann Lee", text);
            // 120.00 is the sum of the two listed gifts.
            Assert.Contains("120.00", text);
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    // --- Tithe.ly: the practice sample, a CSV export, and the budget lines expenses are kept against ---

    [Fact]
    public async System.Threading.Tasks.Task Tithely_practice_sample_syncs_without_keys_and_a_second_sync_brings_nothing_new()
    {
        using (MariaScratch.Use("r5_money_tithely_sample"))
        {
            // The startup schema goes in before the offering schema, and the sync later reads its
            // settings from the offering database.
            ChurchDatabaseBootstrap.ApplyStartupSchema();
            OfferingDatabase.Instance.EnsureSchema();
            // The Keys screen's Test with Sample on and no keys typed.
            Assert.Equal(Strings.Tithely_SampleReady, await TithelySyncService.TestAsync("", "", "", false, true, System.Threading.CancellationToken.None));
            // SyncNowAsync takes no settings of its own, so they are stored before the first sync.
            Assert.True(OfferingDatabase.Instance.SaveTithelySyncSettings("", false, true, ""));

            LorleVel.Tithely.TithelySyncOutcome first = await TithelySyncService.SyncNowAsync(System.Threading.CancellationToken.None);
            Assert.True(first.Ok, first.Message);
            // Three charged gifts come in; the refund of a gift never imported brings nothing.
            Assert.Equal(3, first.Imported);
            // The second run finds every sample gift already imported, so nothing new comes in.
            LorleVel.Tithely.TithelySyncOutcome again = await TithelySyncService.SyncNowAsync(System.Threading.CancellationToken.None);
            Assert.True(again.Ok, again.Message);
            Assert.Equal(0, again.Imported);
            // A successful run leaves the consecutive-failure count at zero.
            Assert.Equal(0, OfferingDatabase.Instance.GetTithelySyncState().ConsecutiveFailures);
        }
    }

    [Fact]
    public void Tithely_csv_import_skips_an_unreadable_amount_and_a_second_import_of_the_file_finds_only_duplicates()
    {
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prinezo-tithely-" + Guid.NewGuid().ToString("N") + ".csv");
        // The header names the columns. The first data row has a readable amount; the second row's
        // "abc" cannot be read.
        System.IO.File.WriteAllText(path,
            "Date,First Name,Last Name,Email,Amount,Fund,Transaction ID,Status\n" +
            "12/6/2026,Ruth,Abernathy,ruth@example.org,$75.00,General,tx_1001,succeeded\n" +
            "12/6/2026,Bad,Row,,abc,General,tx_1003,succeeded\n");
        try
        {
            using (MariaScratch.Use("r5_money_tithely_csv"))
            {
                OfferingDatabase db = OfferingDatabase.Instance;
                db.EnsureSchema();
                int general = db.SaveFund(0, "Youth Camp", true, out string error);
                Assert.True(general > 0, error);

                // Build checks each row against transaction ids and fingerprints already stored
                // (none yet here) and marks it importable, invalid or duplicate.
                TithelyPreview preview = TithelyImportSession.Build(TithelyCsv.ReadFile(path), new List<PeopleDatabase.Person>(), db.GetTithelyImportKeys().TransactionIds, db.GetTithelyImportKeys().Fingerprints);
                Assert.Equal(string.Empty, preview.Error);
                TithelyPreviewRow ruth = Assert.Single(preview.Rows, row => row.Import);
                Assert.Single(preview.Rows, row => row.Invalid);
                Assert.Equal(75m, ruth.Amount);

                var gifts = new List<OfferingDatabase.TithelyGiftWrite>
                {
                    new OfferingDatabase.TithelyGiftWrite
                    {
                        // The preview row's values are copied into the write model. GiftDate is
                        // nullable, and the importable row is expected to carry one.
                        OfferingDate = ruth.GiftDate.Value, FundId = general, PersonId = ruth.PersonId, GiverName = ruth.DonorName,
                        DonorEmail = ruth.Email, Amount = ruth.Amount, TransactionId = ruth.TransactionId, Fingerprint = ruth.Fingerprint,
                    },
                };
                OfferingDatabase.TithelyImportResult result = db.ImportTithelyGifts(gifts, 1);
                Assert.True(string.IsNullOrEmpty(result.Error), result.Error);
                Assert.Equal(1, result.Imported);

                // Keys are read again after the import so the second preview sees the new
                // transaction id.
                OfferingDatabase.TithelyImportKeys keys = db.GetTithelyImportKeys();
                TithelyPreview again = TithelyImportSession.Build(TithelyCsv.ReadFile(path), new List<PeopleDatabase.Person>(), keys.TransactionIds, keys.Fingerprints);
                Assert.DoesNotContain(again.Rows, row => row.Import);
                Assert.Single(again.Rows, row => row.Duplicate);
                // Writing the same gift again is counted as a skipped duplicate rather than stored
                // twice.
                Assert.Equal(1, db.ImportTithelyGifts(gifts, 1).SkippedDuplicate);
            }
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    [Fact]
    public void Budget_line_saved_from_a_stale_copy_is_a_conflict_and_copy_carries_last_year_forward_by_the_percent()
    {
        using (MariaScratch.Use("r5_money_budget"))
        {
            // Accounts are created through the expenses schema, which the budget lines are kept
            // against.
            ExpensesDatabase.Instance.EnsureSchema();
            int supplies = ExpensesDatabase.Instance.SaveAccount(0, "Office Supplies", true, out string error);
            Assert.True(supplies > 0, error);
            BudgetDatabase db = BudgetDatabase.Instance;
            // A positive id means the year's budget exists, and it holds a line for the supplies
            // account.
            Assert.True(db.EnsureBudget(2025, 1, "admin") > 0);
            BudgetLineModel line = db.Load(2025).Lines.Single(l => l.AccountId == supplies);
            // Both saves below present this row version, read before either save.
            int version = line.RowVersion;

            line.BudgetedAmount = 1000m;
            // The first save presents the current version and succeeds, which moves the stored
            // version on.
            Assert.True(db.SaveLine(line, version, 1, "admin").Ok);
            // A second editor still holding the version read before that save.
            line.BudgetedAmount = 900m;
            // The second save still presents the old version, so it is refused as a conflict and
            // hands back the stored line, which is still 1000.
            BudgetActionResult stale = db.SaveLine(line, version, 2, "treasurer");
            Assert.True(stale.Conflict);
            Assert.Equal(1000m, stale.Stored.BudgetedAmount);

            // No budget the year before: nothing to copy.
            Assert.Equal("CopyNone", db.CopyLastYear(2025, 0m, 0, 1, "admin").Code);
            // With a 2025 budget present, 2026 is copied with a 10 percent rise: 1000 × 1.10 =
            // 1100.
            BudgetActionResult copied = db.CopyLastYear(2026, 10m, 0, 1, "admin");
            Assert.True(copied.Ok, copied.Code);
            Assert.Equal(1100m, db.Load(2026).Lines.Single(l => l.AccountId == supplies).BudgetedAmount);
        }
    }

    [Fact]
    public void Accountant_export_gives_a_row_per_fund_line_and_leaves_a_refunded_gift_out_of_the_totals()
    {
        using (MariaScratch.Use("r5_money_accountant"))
        {
            OfferingDatabase db = OfferingDatabase.Instance;
            db.EnsureSchema();
            db.EnsureGivingFeatureTables();
            int general = db.SaveFund(0, "Youth Camp", true, out string error);
            Assert.True(general > 0, error);
            int roof = db.SaveFund(0, "Roof", true, out error);
            DateTime sunday = new DateTime(2026, 12, 13);
            var split = new List<OfferingDatabase.OfferingAllocationWrite>
            {
                new OfferingDatabase.OfferingAllocationWrite { FundId = general, Amount = 60m },
                new OfferingDatabase.OfferingAllocationWrite { FundId = roof, Amount = 40m },
            };
            // A check split 60 and 40 over two funds, with check number 1042.
            Assert.True(db.SaveGift(sunday, OfferingDatabase.GiftTypeCheck, null, "Carl Dunn", split, null, "1042", 1, out error) > 0, error);
            var paid = new StripeGivingEvent
            {
                EventId = "evt_1", EventType = "payment_intent.succeeded", Action = "record", PaymentIntentId = "pi_1",
                Currency = "usd", AmountDollars = 50m, GiverName = "Ann Lee", FundId = general,
                GiftDateUtc = new DateTime(2026, 12, 13, 15, 0, 0, DateTimeKind.Utc),
            };
            Assert.True(db.ApplyStripeEvent(paid).Applied);
            // A refund event for the same payment intent marks that card gift refunded.
            var refund = new StripeGivingEvent { EventId = "evt_2", Action = "refund", PaymentIntentId = "pi_1", AmountDollars = 50m, Status = OfferingDatabase.GiftStatusRefunded };
            Assert.True(db.ApplyStripeEvent(refund).Applied);

            // Three rows are expected. The check gives one row per fund line, both with reference
            // 1042, and the refunded card gift still gives a row, referenced by its payment
            // intent.
            List<GivingExportRow> rows = GivingAccountantExport.RowsFrom(db.GetGiftsForRange(sunday.AddDays(-1), sunday.AddDays(1)));
            Assert.Equal(new[] { "1042", "1042", "pi_1" }, rows.Select(row => row.Reference).OrderBy(reference => reference));
            var totals = GivingAccountantExport.Totals(rows);
            // The totals hold only the check's 60 and 40. The refunded 50 is left out even though
            // it went to the same fund as the 60.
            Assert.Equal(new[] { ("Roof", 40m), ("Youth Camp", 60m) }, totals.Funds.Select(fund => (fund.Key, fund.Value)).OrderBy(fund => fund.Key));
            string csv = GivingAccountantExport.BuildCsv(rows);
            // The CSV row carries an ISO date, gift type, giver, an empty column, fund and an
            // amount with two decimals.
            Assert.Contains("2026-12-13,Check,Carl Dunn,,Roof,40.00", csv);
        }
    }

    // --- Offering check window, Tithe.ly fund map, accountant summary, budget income, cards --------

    [Fact]
    public void Check_text_gives_the_amount_and_the_memo_split_and_a_repeated_check_number_is_found()
    {
        // The memo names two funds whose amounts, 75 and 50, add up to the 125 found.
        OfferingOcrResult read = OfferingOcr.InterpretRecognizedText("Check No. 1042  Pay $125.00\nMemo: 75 General 50 Building");
        Assert.Equal(125m, read.SuggestedAmount);
        // Each memo amount is paired with the known fund name that follows it, and the pairs are
        // expected in memo order.
        List<OfferingOcrFundLine> split = GrokVisionFundSplitOcr.TryReadLocalMemo(read.RawText, new[] { "General", "Building" }, 125m);
        Assert.Equal(new[] { ("General", 75m), ("Building", 50m) }, split.Select(line => (line.FundName, line.Amount)));

        var listed = new List<OfferingDatabase.OfferingGift> { new OfferingDatabase.OfferingGift { GiftId = 4, CheckNumber = "1042", GiverName = "Zed Helperoff" } };
        // The typed number is matched after trimming spaces; a different number finds nothing.
        Assert.Single(OfferingDuplicateCheck.Find(" 1042 ", listed, null));
        Assert.Empty(OfferingDuplicateCheck.Find("1043", listed, null));
    }

    [Fact]
    public void Tithely_fund_map_lists_each_importable_fund_once_in_file_order()
    {
        // Four rows: two spellings of one fund differing only in case, another fund, and a failed
        // payment.
        var file = TithelyCsv.Parse("Date,Name,Email,Amount,Fund,Transaction ID,Status\n" +
            "12/13/2026,Zed Online,z@example.org,30.00,Tithes and Offerings,tx_1,succeeded\n" +
            "12/13/2026,Zed Online,z@example.org,20.00,Building,tx_2,succeeded\n" +
            "12/13/2026,Zed Online,z@example.org,10.00,tithes and offerings,tx_3,succeeded\n" +
            "12/13/2026,Zed Online,z@example.org,5.00,Missions,tx_4,failed\n");
        TithelyPreview preview = TithelyImportSession.Build(file, new List<PeopleDatabase.Person>(), new string[0], new string[0]);
        // The list keeps the first spelling, folds the case-only repeat into it, and leaves out
        // the failed row's fund.
        Assert.Equal(new[] { "Tithes and Offerings", "Building" }, preview.FundSources);
    }

    [Fact]
    public void Tithely_csv_gift_date_is_the_day_written_in_a_timestamp_with_an_offset()
    {
        // The day is taken as written. Converting the +02:00 offset first would give 22:30 UTC on
        // the previous day.
        Assert.True(TithelyCsv.TryParseGiftDate("2026-12-13T00:30:00.000+02:00", out DateTime date));
        Assert.Equal(new DateTime(2026, 12, 13), date);
    }

    [Fact]
    public async System.Threading.Tasks.Task Accountant_summary_fields_are_saved_and_nothing_is_sent_off_the_export_day()
    {
        using (MariaScratch.Use("r5_money_summary"))
        {
            OfferingDatabase db = OfferingDatabase.Instance;
            db.EnsureSchema();
            db.EnsureGivingFeatureTables();
            // Settings are read, changed and saved as a whole; the later read checks that each
            // field survived.
            StripeGivingSettings settings = db.GetStripeGivingSettings();
            settings.AccountantEmail = "books@example.org";
            settings.ExportFormat = "pdf";
            settings.ExportDay = DayOfWeek.Tuesday;
            settings.ServiceDay = DayOfWeek.Saturday;
            Assert.True(db.SaveStripeGivingSettings(settings, out string error), error);
            // Only the date part of the send moment is kept, as the comparison with a midnight
            // value shows.
            db.MarkGivingExportSent(new DateTime(2026, 12, 8, 9, 30, 0));

            StripeGivingSettings stored = db.GetStripeGivingSettings();
            Assert.Equal(("books@example.org", "pdf", DayOfWeek.Tuesday, DayOfWeek.Saturday), (stored.AccountantEmail, stored.ExportFormat, stored.ExportDay, stored.ServiceDay));
            Assert.Equal(new DateTime(2026, 12, 8), stored.LastExportDate);
            // Text without an at sign is not taken as an email address.
            Assert.False(GivingAccountantExport.LooksLikeEmail("books-at-example"));
            // Sunday 13 December is not the Tuesday export day: no send, the last date stays.
            await GivingAccountantExport.SendIfDueAsync(new DateTime(2026, 12, 13));
            Assert.Equal(new DateTime(2026, 12, 8), db.GetStripeGivingSettings().LastExportDate);
        }
    }

    [Fact]
    public void Draft_income_line_is_removed_but_not_from_a_stale_copy_or_a_submitted_budget()
    {
        using (MariaScratch.Use("r5_money_budget_remove"))
        {
            ExpensesDatabase.Instance.EnsureSchema();
            BudgetDatabase db = BudgetDatabase.Instance;
            // Income lines are added to a draft budget, and each removal presents the line's row
            // version.
            int budgetId = db.EnsureBudget(2026, 1, "admin");
            Assert.True(db.AddIncomeLine(budgetId, "General", 500m, 1, "admin").Ok);
            Assert.True(db.AddIncomeLine(budgetId, "Building", 200m, 1, "admin").Ok);
            BudgetLineModel general = db.Load(2026).Lines.Single(l => l.Name == "General");

            // A version one ahead of the stored one is a conflict and removes nothing.
            Assert.True(db.RemoveIncomeLine(general.LineId, general.RowVersion + 1, 1, "admin").Conflict);
            Assert.Equal(BudgetCodes.Removed, db.RemoveIncomeLine(general.LineId, general.RowVersion, 1, "admin").Code);
            Assert.DoesNotContain(db.Load(2026).Lines, l => l.Name == "General");

            BudgetModel budget = db.Load(2026);
            // Submitting takes the budget out of draft, after which removing a line is refused
            // with WrongStatus.
            Assert.True(db.Submit(budget.BudgetId, budget.RowVersion, 1, "admin").Ok);
            BudgetLineModel building = db.Load(2026).Lines.Single(l => l.Name == "Building");
            Assert.Equal("WrongStatus", db.RemoveIncomeLine(building.LineId, building.RowVersion, 1, "admin").Code);
        }
    }

    [Fact]
    public void Cards_of_one_trim_share_sheets_and_a_sheet_count_gives_every_copy_that_fits()
    {
        PrintableCard visitor = PrintableCardCatalog.Create("visitor");
        PrintableCard building = PrintableCardCatalog.Create("offering");
        // Two sheets of a size that fits four a sheet give 2 × 4 = 8 cards.
        Assert.Equal(8, PrintableCardCatalog.CardsForSheets(2, building.Width, building.Height));   // 3 × 5: 4 a sheet
        // Visitor and offering cards share one size, so 3 + 2 = 5 cards at four a sheet need 2
        // sheets. Zero copies need no sheet.
        Assert.Equal(2, PrintableCardCatalog.SheetCount(new[] { (visitor, 3), (building, 2) }));
        Assert.Equal(0, PrintableCardCatalog.SheetCount(new[] { (visitor, 0) }));
    }

    [Fact]
    public void A_card_face_draws_its_title_across_the_card_not_one_letter_a_line_in_its_corner()
    {
        PrintableCard visitor = PrintableCardCatalog.Create("visitor");   // 3 × 5 and no QR link: only text is drawn
        using (System.Drawing.Bitmap face = PrintableCardCatalog.DrawCard(visitor, new MinistryCardIdentity(), 96))
        {
            // Looks for any dark pixel in the right half of the face. A title drawn across the
            // card reaches there, while letters stacked in a corner would not.
            Assert.Contains(Enumerable.Range(face.Width / 2, face.Width / 2), x => Enumerable.Range(0, face.Height).Any(y => face.GetPixel(x, y).R < 128));
        }
    }

    [Fact]
    public void A_check_picture_is_read_into_its_amount_and_check_number_the_way_check_reading_does()
    {
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ocr-check-" + Guid.NewGuid().ToString("N") + ".jpg");
        // A white image with a check number line and a dollar line, drawn in a large font so
        // recognition can read it.
        using (var check = new System.Drawing.Bitmap(1400, 600))
        using (var paint = System.Drawing.Graphics.FromImage(check))
        using (var font = new System.Drawing.Font("DejaVu Sans", 28f))
        using (var png = new System.IO.MemoryStream())
        {
            paint.Clear(System.Drawing.Color.White);
            paint.DrawString("Check No. 2318", font, System.Drawing.Brushes.Black, 60, 60);
            paint.DrawString("Pay to the order of Grace Church   $125.00", font, System.Drawing.Brushes.Black, 60, 250);
            check.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            // TryNormalize turns the PNG bytes into the JPEG that is written out and read back.
            Assert.True(OfferingImages.TryNormalize(png.ToArray(), out byte[] jpeg, out _));
            System.IO.File.WriteAllBytes(path, jpeg);
        }
        // The recognized text goes through the same interpretation as the other check-text tests.
        OfferingOcrResult read = OfferingOcr.InterpretRecognizedText(AnnouncementSlideOcr.ReadFileAsync(path).GetAwaiter().GetResult());
        System.IO.File.Delete(path);
        Assert.Equal(125.00m, read.SuggestedAmount);
        Assert.Equal("2318", read.SuggestedCheckNumber);
    }

    [Fact]
    public void A_check_with_the_name_and_number_side_by_side_offers_the_words_before_the_number_as_a_name()
    {
        // Name and number share one line, so the words before "No." are offered as a suggested
        // name.
        OfferingOcrResult read = OfferingOcr.InterpretRecognizedText("Delphine Scanmore No. 5318\nPay to the order of Grace Church  $40.00");
        Assert.Equal("5318", read.SuggestedCheckNumber);
        Assert.Contains("Delphine Scanmore", read.SuggestedNames);
    }

    [Fact]
    public void The_offering_date_box_shows_the_whole_date_with_its_year_before_the_drop_down_button()
    {
        using var form = new FormOffering();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var box = (System.Windows.Forms.DateTimePicker)typeof(FormOffering).GetField("DateTimePickerOffering", flags)!.GetValue(form)!;
        var access = (System.Windows.Forms.Control)typeof(FormOffering).GetField("LabelOfferingAccess", flags)!.GetValue(form)!;
        // The same date drawn in a box wide enough for anything: where its text ends.
        using var wide = new System.Windows.Forms.DateTimePicker { Font = box.Font, Format = box.Format, Value = box.Value, Width = 900 };
        using var shot = new System.Drawing.Bitmap(wide.Width, wide.Height);
        wide.DrawToBitmap(shot, new System.Drawing.Rectangle(System.Drawing.Point.Empty, wide.Size));
        // The drop-down button is taken to be as wide as a vertical scroll bar.
        int button = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
        // Scans the columns left of the button, skipping a 4-pixel border, for the last column
        // with a dark pixel. That x is where the text ends.
        int textEnd = Enumerable.Range(0, wide.Width - button - 4).Last(x => Enumerable.Range(4, wide.Height - 8).Any(y => shot.GetPixel(x, y).GetBrightness() < 0.3f));
        // The real box must leave at least that many pixels before its own button.
        Assert.True(textEnd < box.Width - button, "the date needs " + textEnd + " px; the box leaves " + (box.Width - button));
        // The date box must also end before the access label begins, so the two do not overlap.
        Assert.True(box.Right <= access.Left);
    }

    [Fact]
    public void Budget_fiscal_year_choice_not_yet_saved_survives_the_refresh_tick()
    {
        using (MariaScratch.Use("r5_money_budget_year"))
        {
            ExpensesDatabase.Instance.EnsureSchema();
            using var workspace = new PrineZo.Forms.BudgetWorkspace();
            // A silent refresh loads the stored budget, in which the fiscal toggle is off.
            workspace.RefreshBudget(silent: true);
            var fiscal = (PrineZo.UI.RockToggle)typeof(PrineZo.Forms.BudgetWorkspace).GetField("ToggleFiscal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(workspace)!;
            Assert.False(fiscal.Checked);

            // The treasurer turns on the fiscal year; the timer refreshes before Save is clicked.
            fiscal.Checked = true;
            workspace.RefreshBudget(silent: true);
            // The refresh must leave the unsaved toggle on, not reset it to the stored value.
            Assert.True(fiscal.Checked);
        }
    }

    [Fact]
    public void Grok_amount_reply_reads_a_thousand_dollar_figure_written_without_commas_whole()
    {
        // Commentary around the figure, as the model sometimes answers.
        Assert.True(GrokVisionAmountOcr.TryParseAmountReply("I read $1250.00 on the courtesy line.", out decimal signed));
        // A figure without commas is taken whole as 1250.00 and the surrounding words are ignored.
        // The second reply writes the comma and the word "dollars".
        Assert.Equal(1250.00m, signed);
        Assert.True(GrokVisionAmountOcr.TryParseAmountReply("The check is for 1,500 dollars.", out decimal counted));
        Assert.Equal(1500m, counted);
    }
}

// A scratch MariaDB database on this machine (root over the local socket), made empty for one test,
// which the program's database classes then use through PrineZoDatabase.UseConnection.
internal static class MariaScratch
{
    /// <summary>
    /// Root over the local Unix socket with TLS off; each use appends its own database name.
    /// </summary>
    private const string Socket = "Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=root;SslMode=None;";

    /// <summary>
    /// Drops and recreates the database, then returns the program's UseConnection handle, which
    /// each test disposes at the end of its using block.
    /// </summary>
    public static IDisposable Use(string database)
    {
        using (var connection = new MySqlConnection(Socket))
        {
            connection.Open();
            // Both statements share one command text on one connection, so the drop runs before
            // the create.
            using (var command = new MySqlCommand("DROP DATABASE IF EXISTS `" + database + "`; CREATE DATABASE `" + database + "` CHARACTER SET utf8mb4;", connection))
            {
                command.ExecuteNonQuery();
            }
        }
        return PrineZoDatabase.UseConnection(Socket + "Database=" + database + ";");
    }
}
