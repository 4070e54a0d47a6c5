/*
 * Keeps a church's offering records in MySQL: funds, one batch per offering date, gifts with
 * per-fund allocation lines, Tithe.ly CSV imports and syncs, Stripe webhook events and recurring
 * schedules, giving links, the statement letterhead, and the first-gift thank-you settings, claims
 * and drafts. A public database method opens the shared connection with ConnectToMySqlDatabase,
 * works on PrineZoDatabase.MelronorConnection, and closes it in a finally block. Private helpers
 * such as ReadFirstGiftSettings or FindOrCreateBatch assume that connection is already open. Gift
 * writes run in a transaction, and each new gift id goes to FirstGiftThankYouApp only after commit
 * and disconnect. MySQL error 1062 (duplicate key) is read as "already there".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MySqlConnector;
using LorleVel.Tithely;

namespace PrineZo
{
	/// <summary>
	/// One shared instance is reached through Instance. Besides that instance and the static
	/// first-gift lock, the class keeps no state between calls; every method reads or writes the
	/// database through the connection and schema helpers of PrineZoDatabase.
	/// </summary>
	public class OfferingDatabase : PrineZoDatabase
	{
		/// <summary>
		/// One row of offering_funds as GetFunds reads it. SortOrder is the 1-based position that
		/// SaveFund and MoveFund maintain. IsActive false means RetireFund kept the fund because
		/// gifts still use it, so it stays readable for old records but drops out of
		/// GetFunds(true).
		/// </summary>
		public struct OfferingFund
		{
			public int FundId { get; set; }
			public string Name { get; set; }
			public int SortOrder { get; set; }
			public bool IsActive { get; set; }

			/// <summary>
			/// Runs for new OfferingFund() but not for default(OfferingFund) or fresh array slots,
			/// whose Name stays null; ToString returns empty text in that case.
			/// </summary>
			public OfferingFund()
			{
				Name = string.Empty;
				IsActive = true;
			}

			public override string ToString()
			{
				return Name ?? string.Empty;
			}
		}

		/// <summary>
		/// One gift as LoadGifts builds it: the gift row, its batch's offering date, and its fund
		/// lines. It is a mutable struct, so code that changes a gift taken out of a list must
		/// store the changed copy back, as the last loop of LoadGifts does.
		/// </summary>
		public struct OfferingGift
		{
			public int GiftId { get; set; }
			public int BatchId { get; set; }
			public DateTime OfferingDate { get; set; }
			public string GiftType { get; set; }

			/// <summary>
			///     The gift's first fund. Kept for code that still thinks of a gift as having one fund.
			/// </summary>
			public int FundId { get; set; }
			/// <summary>
			/// After LoadGifts this holds DescribeFunds of the lines: the bare fund name for a
			/// single line, every name with its amount for a split gift, and empty text when the
			/// gift has no lines at all.
			/// </summary>
			public string FundName { get; set; }
			/// <summary>
			/// Sort order of the first fund line, copied by LoadGifts; it stays 0 when the gift has
			/// no lines.
			/// </summary>
			public int FundSortOrder { get; set; }

			/// <summary>
			///     Every fund on the gift, in the order they were entered. A plain gift has one line
			///     equal to the whole amount; a cash gift can have many.
			/// </summary>
			public List<OfferingAllocation> Allocations { get; set; }
			/// <summary>
			/// Null for loose cash, for online gifts not yet matched to anyone, and after the
			/// person row is deleted, because the foreign key added in EnsureSchema sets it to
			/// NULL.
			/// </summary>
			public int? PersonId { get; set; }
			public string GiverName { get; set; }
			/// <summary>
			/// The whole gift amount. For gifts saved through SaveGift it is the rounded sum of the
			/// fund lines. A Stripe refund event overwrites it, and the first fund line, with the
			/// event's amount.
			/// </summary>
			public decimal Amount { get; set; }
			public string CheckNumber { get; set; }

			/// <summary>The giver's email, when the gift came in online.</summary>
			public string DonorEmail { get; set; }

			/// <summary>Tithe.ly's id for this gift, used to stop a re-import making it twice.</summary>
			public string TithelyTransactionId { get; set; }

			/// <summary>Tithe.ly's id for the giver, used to recognize them for next time.</summary>
			public string TithelyDonorId { get; set; }
			/// <summary>
			/// Where the gift came from. Manual saves store the gift type here, imports and syncs
			/// store Tithely, Stripe gifts store Stripe, and EnsureStripeSchema copies GiftType
			/// into rows that have no source.
			/// </summary>
			public string GiftSource { get; set; }
			/// <summary>
			/// Stripe's payment intent id. A unique index covers it, and InsertStripeGift and
			/// UpdateStripeGiftStatus find gifts by it.
			/// </summary>
			public string StripePaymentIntentId { get; set; }
			/// <summary>
			/// Written by several paths: Recorded for manual and synced gifts, paid for a new
			/// Stripe gift, and a status taken from Stripe or Tithe.ly after a reversal. Only the
			/// four values in GiftStatusSkipsTotals keep a gift out of totals.
			/// </summary>
			public string GiftStatus { get; set; }

			/// <summary>True when this giver had no earlier counted gift when it was recorded.</summary>
			public bool IsFirstGift { get; set; }

			/// <summary>True when the gift carries a fund that is not in this church's fund list.</summary>
			public bool UnknownFund { get; set; }

			/// <summary>The amount a reversal gave back.</summary>
			public decimal? RefundedAmount { get; set; }
			/// <summary>
			/// Row creation time from the column default; the offering date comes from the batch
			/// instead.
			/// </summary>
			public DateTime CreatedAt { get; set; }

			/// <summary>
			/// Gives each string an empty value and a fresh Allocations list so a gift can be
			/// filled field by field; GiftStatus starts as Recorded, the same default the column
			/// has.
			/// </summary>
			public OfferingGift()
			{
				GiftType = string.Empty;
				FundName = string.Empty;
				GiverName = string.Empty;
				CheckNumber = string.Empty;
				DonorEmail = string.Empty;
				TithelyTransactionId = string.Empty;
				TithelyDonorId = string.Empty;
				GiftSource = string.Empty;
				StripePaymentIntentId = string.Empty;
				GiftStatus = GiftStatusRecorded;
				Allocations = new List<OfferingAllocation>();
			}
		}

		/// <summary>
		/// One fund line read back from offering_gift_allocations, joined with the fund's current
		/// name and sort order, so renaming a fund renames it on old gifts as well.
		/// </summary>
		public struct OfferingAllocation
		{
			public int AllocationId { get; set; }
			public int GiftId { get; set; }
			public int FundId { get; set; }
			public string FundName { get; set; }
			public int FundSortOrder { get; set; }
			public decimal Amount { get; set; }

			public OfferingAllocation()
			{
				FundName = string.Empty;
			}
		}

		/// <summary>
		/// A fund line on its way into the database: only fund and amount, because
		/// InsertAllocations numbers SortOrder from the list position and the database assigns
		/// AllocationId.
		/// </summary>
		public struct OfferingAllocationWrite
		{
			public int FundId { get; set; }
			public decimal Amount { get; set; }
		}

		/// <summary>
		/// SQL fragment meaning "this gift counts toward totals", spliced into the prior-gift count
		/// and the catch-up query. It excludes the same four statuses as GiftStatusSkipsTotals and
		/// lets NULL and blank statuses count, so older rows without a status are included.
		/// </summary>
		private const string CountingGiftStatus = "(GiftStatus IS NULL OR GiftStatus = '' OR GiftStatus NOT IN ('Refunded', 'Voided', 'disputed', 'lost_dispute'))";

		/// <summary>
		/// Static, so ConsiderFirstGift and CatchUpFirstGifts are serialized across every caller in
		/// this process; another process running the same code is held back only by the
		/// first_gift_thanks primary key.
		/// </summary>
		private static readonly object FirstGiftGate = new object();

		/// <summary>
		/// Values stored in offering_gifts.GiftType. SaveGift accepts only these three manual
		/// types; the online types are written by the import, sync and Stripe paths.
		/// </summary>
		public const string GiftTypeCheck = "Check";
		public const string GiftTypeNamedCash = "NamedCash";
		public const string GiftTypeLooseCash = "LooseCash";

		public const string GiftTypeTithely = "Tithely";

		/// <summary>An online gift taken through Stripe Checkout.</summary>
		public const string GiftTypeStripe = "Stripe";

		/// <summary>
		/// GiftSource values for online gifts; manual gifts store their gift type as the source
		/// instead.
		/// </summary>
		public const string GiftSourceStripe = "Stripe";
		public const string GiftSourceTithely = "Tithely";

		/// <summary>A gift the staff entered or imported, counted normally.</summary>
		public const string GiftStatusRecorded = "Recorded";

		/// <summary>
		/// Lowercase, as InsertStripeGift writes it for a new Stripe gift. It is not one of the
		/// statuses that skip totals, so a paid gift counts.
		/// </summary>
		public const string GiftStatusPaid = "paid";

		/// <summary>
		/// Refunded and Voided are the two statuses IsReversedGift reports; partially_refunded
		/// still counts in totals.
		/// </summary>
		public const string GiftStatusRefunded = "Refunded";
		public const string GiftStatusPartialRefund = "partially_refunded";

		/// <summary>
		/// Both dispute statuses are left out of totals by GiftStatusSkipsTotals and
		/// CountingGiftStatus, but IsReversedGift does not report them.
		/// </summary>
		public const string GiftStatusDisputed = "disputed";

		public const string GiftStatusLostDispute = "lost_dispute";

		public const string GiftStatusVoided = "Voided";

		/// <summary>
		/// Backing field for Instance, filled on first read.
		/// </summary>
		private static OfferingDatabase _instance;

		/// <summary>
		///     Makes sure the offering tables and every giving feature table exist.
		/// </summary>
		public void EnsureGivingFeatureTables()
		{
			// EnsureSchema opens and closes its own connection, so it runs before this method
			// connects; the three calls in the try block then use the connection opened below.
			EnsureSchema();

			// With no connection nothing more is created here and nothing is logged by this
			// method.
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				// Each of these also runs inside EnsureSchema. Running them again is harmless
				// because the tables use CREATE TABLE IF NOT EXISTS and columns and indexes go
				// through the TryAdd helpers.
				EnsureStripeSchema();
				EnsureFirstGiftSchema();
				EnsureGivingLinkTables();
			}
			catch (Exception exception)
			{
				// A failure in any of the three is logged and the later ones in the list are
				// skipped.
				SimpleFileLogger.LogError("Giving feature tables were not created.", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Makes sure the first-gift thank-you tables exist. Safe to call any number of times.
		/// </summary>
		private void EnsureFirstGiftSchema()
		{
			// The flag goes on the gift itself. A giver's name and address change; the moment the gift
			// arrived does not, and a screen can read it without asking whether this is their first gift.
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", "IsFirstGift", "TINYINT(1) NOT NULL DEFAULT 0");

			// Single-row settings table, always written with SettingId 1. EnabledAfterGiftId is
			// the catch-up boundary SaveFirstGiftSettings sets, and the 200 and 4000 widths are
			// the lengths the save methods clamp subject and body to.
			const string settingsSql = @"
                CREATE TABLE IF NOT EXISTS first_gift_thanks_settings (
                    SettingId INT NOT NULL,
                    Enabled TINYINT(1) NOT NULL DEFAULT 0,
                    EnabledAfterGiftId INT NOT NULL DEFAULT 0,
                    AssigneeMode VARCHAR(20) NOT NULL DEFAULT 'person',
                    AssigneePersonId INT NULL,
                    QueueEmailDraft TINYINT(1) NOT NULL DEFAULT 0,
                    EmailSubject VARCHAR(200) NOT NULL,
                    EmailBody VARCHAR(4000) NOT NULL,
                    UpdatedAt DATETIME NULL,
                    PRIMARY KEY (SettingId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			// One thank-you a person, ever. The primary key is what makes that true: two gifts that
			// arrive at once cannot both claim the same person, because the second insert is refused.
			const string thanksSql = @"
                CREATE TABLE IF NOT EXISTS first_gift_thanks (
                    PersonId INT NOT NULL,
                    GiftId INT NOT NULL,
                    TaskId INT NULL,
                    DraftId INT NULL,
                    ThankedAt DATETIME NOT NULL,
                    PRIMARY KEY (PersonId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			// The drafts table keeps the thank-you fields so the staff can edit the wording before
			// ever wiring an outbound mail path. Nothing sends from here.
			const string draftsSql = @"
                CREATE TABLE IF NOT EXISTS first_gift_email_drafts (
                    DraftId INT NOT NULL AUTO_INCREMENT,
                    GiftId INT NOT NULL,
                    PersonId INT NOT NULL,
                    GiverName VARCHAR(200) NOT NULL,
                    ToEmail VARCHAR(200) NOT NULL,
                    Subject VARCHAR(200) NOT NULL,
                    Body VARCHAR(4000) NOT NULL,
                    Status VARCHAR(20) NOT NULL DEFAULT 'Draft',
                    CreatedAt DATETIME NOT NULL,
                    PRIMARY KEY (DraftId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			// All three statements run on the shared connection, so every caller must have opened
			// it first.
			using (MySqlCommand command = new MySqlCommand(settingsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			using (MySqlCommand command = new MySqlCommand(thanksSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			using (MySqlCommand command = new MySqlCommand(draftsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}
		}

		/// <summary>The saved choice, or the defaults when none can be read.</summary>
		public FirstGiftThanksSettings GetFirstGiftSettings()
		{
			// With no connection the caller still gets usable defaults instead of an error.
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return FirstGiftThanksSettings.Defaults();
			}

			try
			{
				// The tables are made sure of first so a fresh database reads as "no row", which
				// gives the defaults, instead of failing on a missing table.
				EnsureFirstGiftSchema();
				return ReadFirstGiftSettings();
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("First-gift thank-you settings could not be read.", exception);
				return FirstGiftThanksSettings.Defaults();
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Saves the whole settings block. Turning it on starts the catch-up boundary now, not at zero,
		///     so "turn it on" never becomes an open-ended backfill of years of older gifts.
		/// </summary>
		public bool SaveFirstGiftSettings(FirstGiftThanksSettings settings, out string error)
		{
			error = string.Empty;

			// A null block is refused with the same message as a failed save.
			if (settings == null)
			{
				error = Strings.Get("FirstGift_SaveFailed");
				return false;
			}

			// Unknown or blank modes are stored as person; known ones are trimmed and lowercased
			// so the string comparisons in ResolveFirstGiftAssignee and ReadFirstGiftSettings
			// match.
			string mode = FirstGiftAssigneeMode.IsKnown(settings.AssigneeMode) ? settings.AssigneeMode.Trim().ToLowerInvariant() : "person";
			// Only an enabled block in person mode needs a chosen person. A disabled block may be
			// saved without one, and the role-based modes never need one.
			if (settings.Enabled && mode == "person" && settings.AssigneePersonId <= 0)
			{
				error = Strings.Get("FirstGift_NeedPerson");
				return false;
			}

			// Blank wording falls back to the rule defaults, so the NOT NULL subject and body
			// columns always receive text.
			string subject = string.IsNullOrWhiteSpace(settings.EmailSubject) ? FirstGiftThankYouRules.DefaultSubject() : settings.EmailSubject.Trim();
			string body = string.IsNullOrWhiteSpace(settings.EmailBody) ? FirstGiftThankYouRules.DefaultBody() : settings.EmailBody.Trim();

			// Clamp here too, so a paste longer than the screen box can never break the save.
			if (subject.Length > 200)
			{
				subject = subject.Substring(0, 200);
			}

			if (body.Length > 4000)
			{
				body = body.Substring(0, 4000);
			}

			// All validation happens before connecting, so a rejected block costs no database
			// work.
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = Strings.Get("FirstGift_SaveFailed");
				return false;
			}

			try
			{
				EnsureFirstGiftSchema();

				// Only the off-to-on edge resets the boundary. A wording change saved while it stays on
				// must not move it, or gifts already waiting for a look would be skipped.
				FirstGiftThanksSettings before = ReadFirstGiftSettings();
				// Example: stored off with boundary 0, newest gift id 812, now saved on: the
				// boundary becomes 812 and the catch-up looks only at gifts 813 and later. Saving
				// again while on keeps 812, and saving it off also leaves 812 in place.
				int afterGift = before.EnabledAfterGiftId;
				if (settings.Enabled && !before.Enabled)
				{
					afterGift = ReadMaxGiftId();
				}

				// Upsert on SettingId 1: the first save inserts the row, every later save
				// overwrites all columns.
				const string sql = @"
                    INSERT INTO first_gift_thanks_settings
                        (SettingId, Enabled, EnabledAfterGiftId, AssigneeMode, AssigneePersonId, QueueEmailDraft, EmailSubject, EmailBody, UpdatedAt)
                    VALUES
                        (1, @enabled, @after, @mode, @person, @queue, @subject, @body, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE
                        Enabled = VALUES(Enabled),
                        EnabledAfterGiftId = VALUES(EnabledAfterGiftId),
                        AssigneeMode = VALUES(AssigneeMode),
                        AssigneePersonId = VALUES(AssigneePersonId),
                        QueueEmailDraft = VALUES(QueueEmailDraft),
                        EmailSubject = VALUES(EmailSubject),
                        EmailBody = VALUES(EmailBody),
                        UpdatedAt = CURRENT_TIMESTAMP;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@enabled", settings.Enabled ? 1 : 0);
					command.Parameters.AddWithValue("@after", afterGift);
					command.Parameters.AddWithValue("@mode", mode);
					// A person id of 0 or less is stored as NULL, which ReadFirstGiftSettings
					// turns back into 0.
					command.Parameters.AddWithValue("@person", settings.AssigneePersonId > 0 ? (object)settings.AssigneePersonId : DBNull.Value);
					command.Parameters.AddWithValue("@queue", settings.QueueEmailDraft ? 1 : 0);
					command.Parameters.AddWithValue("@subject", subject);
					command.Parameters.AddWithValue("@body", body);
					command.ExecuteNonQuery();
				}

				return true;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("First-gift thank-you settings could not be saved.", exception);
				error = Strings.Get("FirstGift_SaveFailed");
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public List<FirstGiftEmailDraft> ListFirstGiftDrafts()
		{
			// The list is returned whatever happens: empty when the connection fails, and holding
			// the rows read so far when the read throws, with the error only logged.
			List<FirstGiftEmailDraft> rows = new List<FirstGiftEmailDraft>();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return rows;
			}

			try
			{
				EnsureFirstGiftSchema();

				// Only the twenty newest drafts, by descending id.
				const string sql = @"
                    SELECT DraftId, GiftId, PersonId, GiverName, ToEmail, Subject, Body, Status, CreatedAt
                    FROM first_gift_email_drafts
                    ORDER BY DraftId DESC
                    LIMIT 20;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						rows.Add(new FirstGiftEmailDraft
						{
							DraftId = reader.GetInt32("DraftId"),
							GiftId = reader.GetInt32("GiftId"),
							PersonId = reader.GetInt32("PersonId"),
							GiverName = ReadString(reader, "GiverName"),
							ToEmail = ReadString(reader, "ToEmail"),
							Subject = ReadString(reader, "Subject"),
							Body = ReadString(reader, "Body"),
							Status = "Draft",
							CreatedAt = reader.GetDateTime("CreatedAt")
						});
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("First-gift email drafts could not be read.", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return rows;
		}

		/// <summary>Lets the staff edit the wording before any real email path exists.</summary>
		public bool UpdateFirstGiftDraft(int draftId, string subject, string body, out string error)
		{
			error = string.Empty;

			// Draft ids come from AUTO_INCREMENT and start at 1, so 0 or less cannot name a draft.
			if (draftId <= 0)
			{
				error = Strings.Get("FirstGift_NoDraft");
				return false;
			}

			// Null and whitespace-only input become empty here and then the default wording below,
			// the same rule SaveFirstGiftSettings applies.
			subject = (subject ?? string.Empty).Trim();
			body = (body ?? string.Empty).Trim();

			if (subject.Length == 0)
			{
				subject = FirstGiftThankYouRules.DefaultSubject();
			}

			if (body.Length == 0)
			{
				body = FirstGiftThankYouRules.DefaultBody();
			}

			// Clamped to the column widths of first_gift_email_drafts.
			if (subject.Length > 200)
			{
				subject = subject.Substring(0, 200);
			}

			if (body.Length > 4000)
			{
				body = body.Substring(0, 4000);
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = Strings.Get("FirstGift_DraftFailed");
				return false;
			}

			try
			{
				EnsureFirstGiftSchema();

				// Saving new wording also puts the draft's Status back to Draft.
				const string sql = @"
                    UPDATE first_gift_email_drafts
                    SET Subject = @subject, Body = @body, Status = 'Draft'
                    WHERE DraftId = @id;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@subject", subject);
					command.Parameters.AddWithValue("@body", body);
					command.Parameters.AddWithValue("@id", draftId);

					// No row changed is reported to the caller as a missing draft.
					if (command.ExecuteNonQuery() == 0)
					{
						error = Strings.Get("FirstGift_NoDraft");
						return false;
					}

					return true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("A first-gift email draft could not be updated.", exception);
				error = Strings.Get("FirstGift_DraftFailed");
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Counts the gift and, when it is that giver's first, opens one thank-you call. Safe to
		///     call for every counted gift, from every code path: only the one that actually INSERTs
		///     the thank-you row does anything. Never throws, because the gift is already safe by the
		///     time this runs.
		/// </summary>
		public void ConsiderFirstGift(int giftId)
		{
			// Ids of 0 or less cannot be gifts, so they return before taking the lock or
			// connecting.
			if (giftId <= 0)
			{
				return;
			}

			// One gift at a time. The primary key already stops a duplicate row; this also stops two
			// calls from asking who to call at the same instant and both hearing "nobody".
			lock (FirstGiftGate)
			{
				// Each early return inside the try block still passes through finally, so the
				// connection is closed on every path.
				if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
				{
					return;
				}

				try
				{
					EnsureFirstGiftSchema();

					// Settings are read fresh on each call, so turning the feature off stops new
					// claims from the next gift on.
					FirstGiftThanksSettings settings = ReadFirstGiftSettings();
					if (!settings.Enabled)
					{
						return;
					}

					// Null when the gift row is gone or its batch row is missing, because the
					// facts query joins the batch with an inner join.
					FirstGiftFacts facts = ReadFirstGiftFacts(giftId, settings);
					if (facts == null)
					{
						return;
					}

					// The rule sees only the facts gathered above; a false Flag ends the call
					// before anything is written.
					FirstGiftPlan plan = FirstGiftThankYouRules.Decide(facts);
					if (!plan.Flag)
					{
						return;
					}

					// Claim the person BEFORE building anything. Two gifts from the same giver can arrive
					// seconds apart and both see an empty gift history; only one of these inserts wins.
					if (!TryClaimFirstGift(facts.PersonId, giftId))
					{
						return;
					}

					// Both builders run after the claim. If either throws, the catch logs it and
					// the person stays claimed, with the claim row's task and draft links left
					// NULL.
					int draftId = plan.Draft == null ? 0 : InsertFirstGiftDraft(plan.Draft);
					// A plan may carry a draft, a task, both or neither; whichever is absent is
					// recorded as 0.
					int taskId = plan.Task == null ? 0 : FirstGiftThankYouApp.CreateTask(plan.Task);

					// The claim row was inserted with NULL links and is only updated when
					// something was actually created.
					if (taskId > 0 || draftId > 0)
					{
						LinkFirstGiftThanks(facts.PersonId, taskId, draftId);
					}
				}
				catch (Exception exception)
				{
					SimpleFileLogger.LogError("A first-gift thank-you could not be recorded for gift " + giftId + ".", exception);
				}
				finally
				{
					DisconnectFromMySqlDatabase();
				}
			}
		}

		/// <summary>
		///     Walks gifts recorded after the toggle was turned on. Bounded: it never looks before the
		///     gift the toggle started from, however long it has been off.
		/// </summary>
		public void CatchUpFirstGifts()
		{
			// Starts empty so an early exit leaves nothing to walk.
			int[] giftIds = Array.Empty<int>();

			// The list is read under the lock, then the lock and connection are given up before
			// the walk, because ConsiderFirstGift opens its own connection and takes the same lock
			// for each id.
			lock (FirstGiftGate)
			{
				if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
				{
					return;
				}

				try
				{
					EnsureFirstGiftSchema();

					FirstGiftThanksSettings settings = ReadFirstGiftSettings();
					if (!settings.Enabled)
					{
						return;
					}

					// At most 40 ids per call, because of the query's LIMIT; later gifts wait for
					// the next catch-up.
					giftIds = ListUntouchedFirstGifts(settings.EnabledAfterGiftId);
				}
				catch (Exception exception)
				{
					SimpleFileLogger.LogError("First-gift thank-you catch-up could not list gifts.", exception);
					return;
				}
				finally
				{
					DisconnectFromMySqlDatabase();
				}
			}

			// Each id is decided from scratch. If a live save claimed the same person in between,
			// no second claim can be made, because TryClaimFirstGift's insert is refused by the
			// primary key.
			foreach (int giftId in giftIds)
			{
				ConsiderFirstGift(giftId);
			}
		}

		/// <summary>The settings row. One row, found by its key, like every other small settings block here.</summary>
		private FirstGiftThanksSettings ReadFirstGiftSettings()
		{
			const string sql = @"
                SELECT Enabled, EnabledAfterGiftId, AssigneeMode, AssigneePersonId, QueueEmailDraft, EmailSubject, EmailBody
                FROM first_gift_thanks_settings
                WHERE SettingId = 1;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			using (MySqlDataReader reader = command.ExecuteReader())
			{
				// No row means the settings were never saved, so the defaults apply.
				if (!reader.Read())
				{
					return FirstGiftThanksSettings.Defaults();
				}

				// A stored mode that is not known reads back as person, and each mode is returned
				// lowercase.
				string mode = ReadString(reader, "AssigneeMode");
				if (!FirstGiftAssigneeMode.IsKnown(mode))
				{
					mode = "person";
				}

				return new FirstGiftThanksSettings
				{
					Enabled = ReadBool(reader, "Enabled"),
					EnabledAfterGiftId = reader.GetInt32("EnabledAfterGiftId"),
					AssigneeMode = mode.ToLowerInvariant(),
					AssigneePersonId = ReadNullableInt(reader, "AssigneePersonId") ?? 0,
					QueueEmailDraft = ReadBool(reader, "QueueEmailDraft"),
					EmailSubject = ReadString(reader, "EmailSubject"),
					EmailBody = ReadString(reader, "EmailBody")
				};
			}
		}

		private int ReadMaxGiftId()
		{
			// COALESCE gives 0 for an empty gift table, so enabling on a new database sets the
			// boundary at 0 and every later gift falls after it.
			const string sql = "SELECT COALESCE(MAX(GiftId), 0) FROM offering_gifts;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				return Convert.ToInt32(command.ExecuteScalar() ?? 0);
			}
		}

		/// <summary>
		///     Everything FirstGiftThankYouRules.Decide needs for one gift, and nothing more. Read once,
		///     decided on off to the side, so the rules themselves stay pure and unit-testable.
		/// </summary>
		private FirstGiftFacts ReadFirstGiftFacts(int giftId, FirstGiftThanksSettings settings)
		{
			// The batch supplies the offering date. The left join on people keeps the gift when it
			// has no person or the person row is gone; the person columns then read as empty.
			const string giftSql = @"
                SELECT g.GiftId, g.PersonId, g.GiverName, g.DonorEmail, g.Amount, g.GiftStatus, b.OfferingDate,
                       p.FirstName, p.LastName, p.Email
                FROM offering_gifts g
                INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                LEFT JOIN people p ON p.PersonId = g.PersonId
                WHERE g.GiftId = @id;";

			int personId;
			string giverName;
			string donorEmail;
			string personEmail;
			string firstName;
			string lastName;
			decimal amount;
			string giftStatus;
			DateTime offeringDate;

			using (MySqlCommand command = new MySqlCommand(giftSql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@id", giftId);

				using (MySqlDataReader reader = command.ExecuteReader())
				{
					// No such gift: no facts, and ConsiderFirstGift stops.
					if (!reader.Read())
					{
						return null;
					}

					// A NULL PersonId becomes 0. With 0 the two history queries below are skipped,
					// leaving 0 prior gifts and not yet thanked.
					personId = ReadNullableInt(reader, "PersonId") ?? 0;
					giverName = ReadString(reader, "GiverName");
					donorEmail = ReadString(reader, "DonorEmail");
					personEmail = ReadString(reader, "Email");
					firstName = ReadString(reader, "FirstName");
					lastName = ReadString(reader, "LastName");
					amount = reader.GetDecimal("Amount");
					giftStatus = ReadString(reader, "GiftStatus");
					offeringDate = reader.GetDateTime("OfferingDate");
				}
			}

			int priorGifts = 0;
			bool alreadyThanked = false;

			if (personId > 0)
			{
				// GiftId < "this one": the gift that just arrived never counts against itself, and
				// restricting to earlier ids is what makes ties in recorded time impossible.
				const string priorSql = "SELECT COUNT(*) FROM offering_gifts WHERE PersonId = @person AND GiftId < @id AND " + CountingGiftStatus + ";";

				// Counts only gifts that pass CountingGiftStatus, so an earlier refunded, voided
				// or disputed gift does not stop this one from being a first gift.
				using (MySqlCommand command = new MySqlCommand(priorSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@person", personId);
					command.Parameters.AddWithValue("@id", giftId);
					priorGifts = Convert.ToInt32(command.ExecuteScalar() ?? 0);
				}

				// Looks for any claim row for this person, whichever gift made it.
				const string thankedSql = "SELECT COUNT(*) FROM first_gift_thanks WHERE PersonId = @person;";

				using (MySqlCommand command = new MySqlCommand(thankedSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@person", personId);
					alreadyThanked = Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
				}
			}

			(int assigneeId, string assigneeName) = ResolveFirstGiftAssignee(settings);

			// Online rows carry the giver's email in DonorEmail; typed gifts do not.
			string email = donorEmail.Contains('@', StringComparison.Ordinal) ? donorEmail : personEmail;

			// Read once here so a church with no name set yet still gets a draft that reads
			// naturally, and so the decision rule itself never touches the tenant service.
			string churchName = string.Empty;
			// A failure here is only logged, and the facts then carry an empty church name.
			try
			{
				churchName = ChurchTenantService.Instance.ChurchNameOrDefault;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("The church name was not available for a first-gift draft.", exception);
			}

			// Counts comes from this gift's own status. AmountText and DateText use the current
			// culture, so an amount of 25 becomes "$25.00" under en-US, and DueOn is today's local
			// date.
			return new FirstGiftFacts
			{
				Settings = settings,
				GiftId = giftId,
				PersonId = personId,
				GiverName = giverName,
				Counts = !GiftStatusSkipsTotals(giftStatus),
				PriorCountingGifts = priorGifts,
				AlreadyThanked = alreadyThanked,
				AssigneePersonId = assigneeId,
				AssigneeName = assigneeName,
				Email = email,
				FirstName = firstName,
				LastName = lastName,
				AmountText = amount.ToString("C2", CultureInfo.CurrentCulture),
				DateText = offeringDate.ToString("d", CultureInfo.CurrentCulture),
				ChurchName = churchName,
				DueOn = DateTime.Today
			};
		}

		/// <summary>
		///     The chosen person, or the first person on the relevant staff role when no person is
		///     picked. Resolved here, at gift time, and nowhere a list can drift out of step with it.
		/// </summary>
		private (int id, string name) ResolveFirstGiftAssignee(FirstGiftThanksSettings settings)
		{
			// Person mode looks up the chosen person's name; every other mode picks someone by
			// role further down.
			if (string.Equals(settings.AssigneeMode, "person", StringComparison.OrdinalIgnoreCase))
			{
				// No chosen person means no assignee, returned as (0, empty).
				if (settings.AssigneePersonId <= 0)
				{
					return (0, string.Empty);
				}

				const string sql = @"
                    SELECT FirstName, LastName
                    FROM people
                    WHERE PersonId = @id;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", settings.AssigneePersonId);

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						string name = string.Empty;
						if (reader.Read())
						{
							// FullName receives null for a NULL first or last name column.
							name = MemberFieldRead.FullName(reader.IsDBNull(0) ? null : reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1));
						}

						// When the person row is gone or has no name, the name kept on the
						// settings object is used instead.
						if (name.Length == 0)
						{
							name = settings.AssigneeName ?? string.Empty;
						}

						// An assignee is only returned together with a name; with no name the
						// result is (0, empty) even though a person id was set.
						return name.Length == 0 ? (0, string.Empty) : (settings.AssigneePersonId, name);
					}
				}
			}

			// Example: mode "finance" matches an active user whose role name contains "finance" in
			// any letter case; every other mode, including "welcome", matches "welcome".
			string roleMatch = string.Equals(settings.AssigneeMode, "finance", StringComparison.OrdinalIgnoreCase) ? "%finance%" : "%welcome%";

			// The first match by user_id wins. Users flagged inactive and users without a person
			// are skipped, and a NULL is_active counts as active.
			const string byRole = @"
                SELECT u.person_id, p.FirstName, p.LastName
                FROM users u
                INNER JOIN roles r ON r.role_id = u.role_id
                INNER JOIN people p ON p.PersonId = u.person_id
                WHERE IFNULL(u.is_active, 1) = 1
                  AND u.person_id > 0
                  AND LOWER(r.name) LIKE @like
                ORDER BY u.user_id
                LIMIT 1;";

			using (MySqlCommand command = new MySqlCommand(byRole, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@like", roleMatch);

				using (MySqlDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read())
					{
						return (0, string.Empty);
					}

					int id = reader.GetInt32(0);
					string name = MemberFieldRead.FullName(reader.IsDBNull(1) ? null : reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2));
					return name.Length == 0 ? (0, string.Empty) : (id, name);
				}
			}
		}

		/// <summary>
		///     Takes the person's one thank-you. The insert either wins or is refused by the primary key;
		///     no other order of checks could promise "only the first" when two gifts arrive together.
		/// </summary>
		private bool TryClaimFirstGift(int personId, int giftId)
		{
			// The row goes in with NULL task and draft ids; LinkFirstGiftThanks fills them after
			// the plan has been carried out.
			const string sql = @"
                INSERT INTO first_gift_thanks (PersonId, GiftId, TaskId, DraftId, ThankedAt)
                VALUES (@person, @gift, NULL, NULL, CURRENT_TIMESTAMP);";

			try
			{
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@person", personId);
					command.Parameters.AddWithValue("@gift", giftId);
					command.ExecuteNonQuery();
				}
			}
			catch (MySqlException exception) when (exception.Number == 1062)
			{
				// Error 1062 is MySQL's duplicate-key error: the person already has a row, so this
				// gift is not the one thanked. Any other error propagates to the catch in
				// ConsiderFirstGift.
				return false;
			}

			// The flag goes on the gift too, so a screen reads it rather than asking. The person's own
			// row is the authoritative answer to whether there is anything still to do.
			const string flagSql = "UPDATE offering_gifts SET IsFirstGift = 1 WHERE GiftId = @gift;";

			// Runs outside any transaction, after the claim row is already written.
			using (MySqlCommand command = new MySqlCommand(flagSql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@gift", giftId);
				command.ExecuteNonQuery();
			}

			return true;
		}

		private int InsertFirstGiftDraft(FirstGiftEmailDraft draft)
		{
			const string sql = @"
                INSERT INTO first_gift_email_drafts
                    (GiftId, PersonId, GiverName, ToEmail, Subject, Body, Status, CreatedAt)
                VALUES
                    (@gift, @person, @name, @email, @subject, @body, 'Draft', CURRENT_TIMESTAMP);";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@gift", draft.GiftId);
				command.Parameters.AddWithValue("@person", draft.PersonId);
				// GiverName is NOT NULL in the drafts table, so a blank name is stored as a single
				// space.
				command.Parameters.AddWithValue("@name", string.IsNullOrWhiteSpace(draft.GiverName) ? " " : draft.GiverName);
				command.Parameters.AddWithValue("@email", draft.ToEmail);
				command.Parameters.AddWithValue("@subject", draft.Subject);
				command.Parameters.AddWithValue("@body", draft.Body);
				command.ExecuteNonQuery();
				// The new DraftId from AUTO_INCREMENT, narrowed from long to int.
				return (int)command.LastInsertedId;
			}
		}

		private void LinkFirstGiftThanks(int personId, int taskId, int draftId)
		{
			const string sql = @"
                UPDATE first_gift_thanks
                SET TaskId = @task, DraftId = @draft
                WHERE PersonId = @person;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				// Ids of 0 are written as NULL, so a plan that made only a draft leaves TaskId
				// NULL.
				command.Parameters.AddWithValue("@task", taskId > 0 ? (object)taskId : DBNull.Value);
				command.Parameters.AddWithValue("@draft", draftId > 0 ? (object)draftId : DBNull.Value);
				command.Parameters.AddWithValue("@person", personId);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		///     Counting gifts after the toggle from givers with no earlier counting gift and no
		///     thank-you yet, oldest first.
		/// </summary>
		private int[] ListUntouchedFirstGifts(int enabledAfterGiftId)
		{
			// Each id returned belongs to a real person, counts toward totals, has no earlier
			// counting gift from that person and no claim row yet. Two early gifts from one new
			// giver cannot both qualify, since the later one has the earlier one before it.
			const string sql = @"
                SELECT g.GiftId
                FROM offering_gifts g
                WHERE g.GiftId > @after
                  AND g.PersonId IS NOT NULL
                  AND g.PersonId > 0
                  AND " + CountingGiftStatus + @"
                  AND NOT EXISTS (SELECT 1 FROM first_gift_thanks t WHERE t.PersonId = g.PersonId)
                  AND NOT EXISTS (
                      SELECT 1 FROM offering_gifts earlier
                      WHERE earlier.PersonId = g.PersonId
                        AND earlier.GiftId < g.GiftId
                        AND " + CountingGiftStatus + @"
                  )
                ORDER BY g.GiftId
                LIMIT 40;";

			List<int> ids = new List<int>();

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@after", enabledAfterGiftId);

				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						ids.Add(reader.GetInt32("GiftId"));
					}

					return ids.ToArray();
				}
			}
		}

		/// <summary>
		///     Every saved link in one read. Two tables, two values each; small enough to load whole so
		///     the Manage screen never asks the database once per row.
		/// </summary>
		public GivingLinkStore LoadGivingLinks()
		{
			// A store is returned even after a failed connection or read, so the screen always
			// gets an object; values not read stay as GivingLinkStore starts them.
			GivingLinkStore store = new GivingLinkStore();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return store;
			}

			try
			{
				EnsureGivingLinkTables();

				// The single settings row, SettingId 1; if it is absent, the page and church-wide
				// address stay unset.
				const string settingsSql = "SELECT GivingPage, AllFundsExternalUrl FROM giving_link_settings WHERE SettingId = 1;";

				using (MySqlCommand command = new MySqlCommand(settingsSql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						store.GivingPage = ReadString(reader, "GivingPage");
						store.AllFundsExternalUrl = ReadString(reader, "AllFundsExternalUrl");
					}
				}

				const string linksSql = "SELECT FundId, ExternalUrl FROM giving_fund_links;";

				using (MySqlCommand command = new MySqlCommand(linksSql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						int fundId = reader.GetInt32("FundId");
						string url = ReadString(reader, "ExternalUrl");

						// Fund 0 and empty addresses are skipped, so only usable per-fund links
						// reach the map.
						if (fundId > 0 && url.Length > 0)
						{
							store.FundExternalUrls[fundId] = url;
						}
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading giving links", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return store;
		}

		/// <summary>
		///     Saves the web portal address. An empty address is stored as no address.
		/// </summary>
		public bool SaveGivingPage(string givingPage, out string error)
		{
			error = string.Empty;

			// Null is refused, but empty or blank text is accepted and clears the stored address.
			if (givingPage == null)
			{
				error = "The giving page address could not be saved.";
				return false;
			}

			string trimmed = givingPage.Trim();

			// 500 is the column width; longer input is refused rather than cut.
			if (trimmed.Length > 500)
			{
				error = "The giving page address is too long.";
				return false;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				EnsureGivingLinkTables();

				// The upsert touches only GivingPage, so the church-wide donation address on the
				// same row is kept.
				const string sql = @"INSERT INTO giving_link_settings (SettingId, GivingPage)
                      VALUES (1, @page)
                      ON DUPLICATE KEY UPDATE GivingPage = VALUES(GivingPage);";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@page", trimmed.Length == 0 ? DBNull.Value : (object)trimmed);
					command.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving the giving page address", exception);
				error = "The giving page address could not be saved.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Saves one fund's donation address, or the church-wide address when the fund is 0. An
		///     empty address for a fund deletes the row rather than storing an empty string, so "no link"
		///     and "a link to nowhere in particular" can never look different afterwards.
		/// </summary>
		public bool SaveGivingExternalUrl(int fundId, string url, out string error)
		{
			error = string.Empty;

			string trimmed = (url ?? string.Empty).Trim();

			if (trimmed.Length > 500)
			{
				error = "That link is too long.";
				return false;
			}

			// Negative ids are refused; 0 is valid and means the church-wide address.
			if (fundId < 0)
			{
				error = "That fund was not found.";
				return false;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				EnsureGivingLinkTables();

				// Fund 0 writes the settings row: an address is stored there, and empty text
				// stores NULL instead of deleting, since that row also holds GivingPage.
				if (fundId == 0)
				{
					const string sql = @"INSERT INTO giving_link_settings (SettingId, AllFundsExternalUrl)
                          VALUES (1, @url)
                          ON DUPLICATE KEY UPDATE AllFundsExternalUrl = VALUES(AllFundsExternalUrl);";

					using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@url", trimmed.Length == 0 ? DBNull.Value : (object)trimmed);
						command.ExecuteNonQuery();
						return true;
					}
				}

				// Clearing a fund that has no link is not an error; the delete simply removes
				// nothing and the method still reports success.
				if (trimmed.Length == 0)
				{
					const string deleteSql = "DELETE FROM giving_fund_links WHERE FundId = @id;";

					using (MySqlCommand command = new MySqlCommand(deleteSql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@id", fundId);
						command.ExecuteNonQuery();
						return true;
					}
				}

				// Upsert keyed by FundId, so each fund has at most one link.
				const string upsertSql = @"INSERT INTO giving_fund_links (FundId, ExternalUrl)
                      VALUES (@id, @url)
                      ON DUPLICATE KEY UPDATE ExternalUrl = VALUES(ExternalUrl);";

				using (MySqlCommand command = new MySqlCommand(upsertSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", fundId);
					command.Parameters.AddWithValue("@url", trimmed);
					command.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving a giving link", exception);
				error = "That link could not be saved.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		private void EnsureGivingLinkTables()
		{
			// giving_link_settings holds one row keyed 1 with the page and church-wide address;
			// giving_fund_links holds one row per fund.
			const string settingsSql = @"
                CREATE TABLE IF NOT EXISTS giving_link_settings (
                    SettingId INT NOT NULL,
                    GivingPage VARCHAR(500) NULL,
                    AllFundsExternalUrl VARCHAR(500) NULL,
                    PRIMARY KEY (SettingId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(settingsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			const string linksSql = @"
                CREATE TABLE IF NOT EXISTS giving_fund_links (
                    FundId INT NOT NULL,
                    ExternalUrl VARCHAR(500) NOT NULL,
                    PRIMARY KEY (FundId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(linksSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}
		}

		/// <summary>
		/// Created on first read and reused afterwards.
		/// </summary>
		public static OfferingDatabase Instance => _instance ?? (_instance = new OfferingDatabase());

		/// <summary>
		/// Screen label for a gift type: the three manual types are localized, the two online types
		/// are shown by name, and any other value passes through, with null as empty text.
		/// </summary>
		public static string DescribeGiftType(string giftType)
		{
			if (giftType == GiftTypeCheck)
			{
				return Strings.Gen_Pdf_Check;
			}

			if (giftType == GiftTypeNamedCash)
			{
				return Strings.Gen_Pdf_NamedCash;
			}

			if (giftType == GiftTypeLooseCash)
			{
				return Strings.Gen_Pdf_LooseCash;
			}

			if (giftType == GiftTypeTithely)
			{
				return "Tithely";
			}

			if (giftType == GiftTypeStripe)
			{
				return "Stripe";
			}

			return giftType ?? string.Empty;
		}

		/// <summary>
		///     True when a gift's status means it should not be added into a person's totals.
		///     Only these statuses are special. A missing, blank, or unrecognized status is a
		///     normal gift; Tithe.ly rows stored before this feature carry no status and must still count.
		/// </summary>
		public static bool GiftStatusSkipsTotals(string giftStatus)
		{
			// A plain, case-sensitive C# comparison against the four constants. Example:
			// partially_refunded, paid and Recorded all return false, so those gifts count.
			return giftStatus == GiftStatusRefunded || giftStatus == GiftStatusVoided || giftStatus == GiftStatusDisputed || giftStatus == GiftStatusLostDispute;
		}

		/// <summary>
		///     The one word a statement shows for a gift's type. Online covers both Tithe.ly and
		///     Stripe.
		/// </summary>
		public static string StatementTypeLabel(string giftType)
		{
			if (giftType == GiftTypeCheck)
			{
				return Strings.Gen_Pdf_Check;
			}

			if (giftType == GiftTypeNamedCash)
			{
				// Unlike DescribeGiftType, named cash prints as plain cash on a statement.
				return Strings.Gen_Pdf_Cash;
			}

			if (giftType == GiftTypeTithely || giftType == GiftTypeStripe)
			{
				return Strings.Gen_Pdf_Online;
			}

			if (giftType == GiftTypeLooseCash)
			{
				return Strings.Gen_Pdf_LooseCash;
			}

			return giftType ?? string.Empty;
		}

		/// <summary>
		///     The gift's fund lines, or the single "first fund" line when the gift predates the
		///     allocation table and has none. Callers read lines, never the compatibility fields, so an
		///     unmigrated gift still cannot silently drop a fund.
		/// </summary>
		public static IReadOnlyList<OfferingAllocation> FundLines(OfferingGift gift)
		{
			// A gift with lines returns its own list object, not a copy.
			if (gift.Allocations != null && gift.Allocations.Count > 0)
			{
				return gift.Allocations;
			}

			List<OfferingAllocation> one = new List<OfferingAllocation>();
			// Built from the compatibility fields, using the name "Fund" when FundName is empty.
			// After LoadGifts a gift without lines has FundId 0 and empty FundName, so this gives
			// one "Fund" line for the whole amount.
			one.Add(new OfferingAllocation
			{
				GiftId = gift.GiftId,
				FundId = gift.FundId,
				FundName = string.IsNullOrEmpty(gift.FundName) ? "Fund" : gift.FundName,
				FundSortOrder = gift.FundSortOrder,
				Amount = gift.Amount
			});
			return one;
		}

		/// <summary>
		///     "Fund  123.00, Building  50.00" for a split gift; just the fund name for a plain one, so
		///     nothing that already prints a single fund has to change.
		/// </summary>
		public static string DescribeFunds(IReadOnlyList<OfferingAllocation> lines)
		{
			if (lines == null || lines.Count == 0)
			{
				return string.Empty;
			}

			// A single line prints its bare name with no amount.
			if (lines.Count == 1)
			{
				return lines[0].FundName ?? string.Empty;
			}

			List<string> parts = new List<string>();
			foreach (OfferingAllocation line in lines)
			{
				// Example under en-US: General 123 and Building 50 give "General $123.00, Building
				// $50.00"; the currency format follows the current culture.
				parts.Add((line.FundName ?? string.Empty) + " " + line.Amount.ToString("C2", CultureInfo.CurrentCulture));
			}

			return string.Join(", ", parts);
		}

		public void EnsureSchema()
		{
			// Tables come in dependency order: funds and batches before gifts, gifts before the
			// foreign keys that point at batches and people, and allocations after both gifts and
			// funds so its own keys can be added.
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				// Fund names are unique, which is the duplicate SaveFund reports as "already
				// exists".
				const string fundsSql = @"
                    CREATE TABLE IF NOT EXISTS offering_funds (
                        FundId INT NOT NULL AUTO_INCREMENT,
                        Name VARCHAR(100) NOT NULL,
                        SortOrder INT NOT NULL DEFAULT 0,
                        IsActive TINYINT(1) NOT NULL DEFAULT 1,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        UpdatedAt DATETIME NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
                        PRIMARY KEY (FundId),
                        UNIQUE KEY uq_offering_funds_name (Name)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

				using (MySqlCommand command = new MySqlCommand(fundsSql, PrineZoDatabase.MelronorConnection))
				{
					PrineZoDatabase.TryEnsureTable(command);
				}

				// One batch per offering date, enforced by the unique key; GetOrCreateBatch and
				// FindOrCreateBatch rely on it when two writers race to open the same date.
				const string batchesSql = @"
                    CREATE TABLE IF NOT EXISTS offering_batches (
                        BatchId INT NOT NULL AUTO_INCREMENT,
                        OfferingDate DATE NOT NULL,
                        Notes VARCHAR(500) NULL,
                        CreatedByUserId INT NULL,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        PRIMARY KEY (BatchId),
                        UNIQUE KEY uq_offering_batches_date (OfferingDate)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

				using (MySqlCommand command = new MySqlCommand(batchesSql, PrineZoDatabase.MelronorConnection))
				{
					PrineZoDatabase.TryEnsureTable(command);
				}

				// The full column list for a fresh database; older databases receive the later
				// columns from EnsureTithelyColumns and EnsureStripeSchema instead. There is no
				// FundId column here, and existing databases lose theirs in
				// MigrateGiftFundsToAllocations.
				const string giftsSql = @"
                    CREATE TABLE IF NOT EXISTS offering_gifts (
                        GiftId INT NOT NULL AUTO_INCREMENT,
                        BatchId INT NOT NULL,
                        GiftType VARCHAR(20) NOT NULL,
                        PersonId INT NULL,
                        GiverName VARCHAR(200) NULL,
                        Amount DECIMAL(12,2) NOT NULL,
                        CheckImage MEDIUMBLOB NULL,
                        CheckNumber VARCHAR(40) NULL,
                        DonorEmail VARCHAR(200) NULL,
                        TithelyTransactionId VARCHAR(80) NULL,
                        TithelyDonorId VARCHAR(80) NULL,
                        ImportFingerprint CHAR(64) NULL,
                        GiftStatus VARCHAR(20) NOT NULL DEFAULT 'Recorded',
                        UnknownFund TINYINT(1) NOT NULL DEFAULT 0,
                        RefundedAmount DECIMAL(12,2) NULL,
                        Notes VARCHAR(500) NULL,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        CreatedByUserId INT NULL,
                        PRIMARY KEY (GiftId),
                        KEY ix_offering_gifts_batch (BatchId),
                        KEY ix_offering_gifts_person (PersonId)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

				using (MySqlCommand command = new MySqlCommand(giftsSql, PrineZoDatabase.MelronorConnection))
				{
					PrineZoDatabase.TryEnsureTable(command);
				}

				// Deleting a person sets the PersonId of their gifts to NULL instead of blocking
				// the delete.
				EnsureForeignKey("fk_offering_gifts_batch", "ALTER TABLE offering_gifts ADD CONSTRAINT fk_offering_gifts_batch FOREIGN KEY (BatchId) REFERENCES offering_batches (BatchId);");
				EnsureForeignKey("fk_offering_gifts_person", "ALTER TABLE offering_gifts ADD CONSTRAINT fk_offering_gifts_person FOREIGN KEY (PersonId) REFERENCES people (PersonId) ON DELETE SET NULL;");

				EnsureAllocationTable();

				// Runs after the allocation table exists, since it copies into it.
				MigrateGiftFundsToAllocations();
				EnsureTithelyColumns();
				EnsureStripeSchema();
				EnsureFirstGiftSchema();

				// Last, after every table exists; a fund table that already has rows is left
				// alone.
				SeedFundsIfEmpty();
			}
			catch (Exception exception)
			{
				// A failing step skips every later step in this block; the error is only logged,
				// and the catch-up below still runs.
				SimpleFileLogger.LogError("Error creating offering tables", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Outside the block above: the catch-up opens its own connection. It runs here, after the
			// schema exists.
			FirstGiftThankYouApp.CatchUp();
		}

		public List<OfferingFund> GetFunds(bool activeOnly)
		{
			List<OfferingFund> funds = new List<OfferingFund>();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return funds;
			}

			try
			{
				// Ordered by SortOrder then FundId, so funds with equal sort orders still come
				// back in a fixed order.
				string sql = activeOnly
					? "SELECT FundId, Name, SortOrder, IsActive FROM offering_funds WHERE IsActive = 1 ORDER BY SortOrder, FundId;"
					: "SELECT FundId, Name, SortOrder, IsActive FROM offering_funds ORDER BY SortOrder, FundId;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						funds.Add(new OfferingFund
						{
							FundId = reader.GetInt32("FundId"),
							Name = ReadString(reader, "Name"),
							SortOrder = reader.GetInt32("SortOrder"),
							IsActive = ReadBool(reader, "IsActive")
						});
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading offering funds", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return funds;
		}

		public int SaveFund(int fundId, string name, bool isActive, out string error)
		{
			error = string.Empty;
			// Null and blank names become empty and are refused; long names are cut to the
			// 100-character column.
			name = (name ?? string.Empty).Trim();

			if (name.Length == 0)
			{
				error = "Enter a fund name.";
				return 0;
			}

			if (name.Length > 100)
			{
				name = name.Substring(0, 100);
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return 0;
			}

			try
			{
				// A fund id of 0 or less means a new fund.
				if (fundId <= 0)
				{
					// New funds go last: sort orders 1, 2 and 3 give 4, and an empty table gives
					// 1.
					int nextSort = 1;
					using (MySqlCommand sortCommand = new MySqlCommand("SELECT COALESCE(MAX(SortOrder), 0) FROM offering_funds;", PrineZoDatabase.MelronorConnection))
					{
						nextSort = Convert.ToInt32(sortCommand.ExecuteScalar() ?? 0) + 1;
					}

					const string insertSql = @"
                        INSERT INTO offering_funds (Name, SortOrder, IsActive)
                        VALUES (@name, @sortOrder, @isActive);";

					using (MySqlCommand command = new MySqlCommand(insertSql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@name", name);
						command.Parameters.AddWithValue("@sortOrder", nextSort);
						command.Parameters.AddWithValue("@isActive", isActive);
						command.ExecuteNonQuery();
						// The new FundId. A return of 0 always means failure with error set.
						return (int)command.LastInsertedId;
					}
				}

				// Editing keeps the fund's place; only MoveFund changes SortOrder.
				const string updateSql = @"
                    UPDATE offering_funds
                    SET Name = @name, IsActive = @isActive
                    WHERE FundId = @fundId;";

				using (MySqlCommand command = new MySqlCommand(updateSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@name", name);
					command.Parameters.AddWithValue("@isActive", isActive);
					command.Parameters.AddWithValue("@fundId", fundId);

					int affected = command.ExecuteNonQuery();
					if (affected == 0)
					{
						error = "That fund was not found.";
						return 0;
					}
				}

				return fundId;
			}
			catch (MySqlException exception) when (exception.Number == 1062)
			{
				error = "A fund with that name already exists.";
				return 0;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving offering fund", exception);
				error = "The fund could not be saved.";
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Removes a fund that no gift ever used. If the fund is already attached to recorded giving,
		///     it is deactivated instead so the old gift keeps its fund reference.
		/// </summary>
		public bool RetireFund(int fundId, out bool deactivated, out string error)
		{
			deactivated = false;
			error = string.Empty;

			if (fundId <= 0)
			{
				error = "Select a fund first.";
				return false;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				int allocationCount;
				// Only allocation lines count as use of the fund.
				using (MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM offering_gift_allocations WHERE FundId = @fundId;", PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@fundId", fundId);
					allocationCount = Convert.ToInt32(command.ExecuteScalar() ?? 0);
				}

				if (allocationCount > 0)
				{
					// A used fund is hidden from GetFunds(true) but kept, since the foreign key on
					// allocation lines would refuse its deletion.
					const string deactivateSql = "UPDATE offering_funds SET IsActive = 0 WHERE FundId = @fundId;";

					using (MySqlCommand command = new MySqlCommand(deactivateSql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@fundId", fundId);
						int affected = command.ExecuteNonQuery();
						if (affected == 0)
						{
							error = "That fund was not found.";
							return false;
						}

						deactivated = true;
						return true;
					}
				}

				// An unused fund is deleted outright and deactivated stays false.
				const string deleteSql = "DELETE FROM offering_funds WHERE FundId = @fundId;";

				using (MySqlCommand command = new MySqlCommand(deleteSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@fundId", fundId);
					int affected = command.ExecuteNonQuery();
					if (affected == 0)
					{
						error = "That fund was not found.";
						return false;
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error retiring offering fund " + fundId, exception);
				error = "The fund could not be removed.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public bool MoveFund(int fundId, int direction, out string error)
		{
			error = string.Empty;

			// Reads every fund, inactive ones included, through GetFunds, which opens and closes
			// its own connection before this method connects.
			List<OfferingFund> funds = GetFunds(false);
			int index = funds.FindIndex(fund => fund.FundId == fundId);
			// Example: funds A, B, C and B moved with direction -1: index 1, swapIndex 0; removing
			// B and reinserting it at 0 gives B, A, C, written as SortOrder 1, 2, 3. Any integer
			// direction is accepted if it stays in range.
			int swapIndex = index + direction;

			// An unknown fund (index -1) or a move past either end of the list is refused.
			if (index < 0 || swapIndex < 0 || swapIndex >= funds.Count)
			{
				error = "That fund cannot move further.";
				return false;
			}

			OfferingFund moving = funds[index];
			funds.RemoveAt(index);
			funds.Insert(swapIndex, moving);

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					// Every fund is renumbered from 1 inside one transaction, which also closes
					// gaps left by deletions or by SaveFund's max-plus-one.
					for (int i = 0; i < funds.Count; i++)
					{
						using (MySqlCommand command = new MySqlCommand("UPDATE offering_funds SET SortOrder = @sortOrder WHERE FundId = @fundId;", PrineZoDatabase.MelronorConnection, transaction))
						{
							command.Parameters.AddWithValue("@sortOrder", i + 1);
							command.Parameters.AddWithValue("@fundId", funds[i].FundId);
							command.ExecuteNonQuery();
						}
					}

					transaction.Commit();
					return true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error reordering offering funds", exception);
				error = "The fund order could not be saved.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public List<OfferingGift> GetGiftsForDate(DateTime offeringDate)
		{
			// Matches the batch date exactly; the time part of the argument is dropped.
			return LoadGifts("b.OfferingDate = @offeringDate", "g.GiftId", command => command.Parameters.AddWithValue("@offeringDate", offeringDate.Date), "Error loading offering gifts");
		}

		public int SaveGift(DateTime offeringDate, string giftType, int? personId, string giverName, IReadOnlyList<OfferingAllocationWrite> allocations, byte[] checkImage, string checkNumber, int? createdByUserId, out string error)
		{
			error = string.Empty;

			// Only the three manual types are accepted; Tithe.ly and Stripe gifts enter through
			// their own methods.
			if (giftType != GiftTypeCheck && giftType != GiftTypeNamedCash && giftType != GiftTypeLooseCash)
			{
				error = "Unknown gift type.";
				return 0;
			}

			List<OfferingAllocationWrite> lines;
			decimal amount;
			// The gift's Amount is the rounded total of its lines, so the gift and its lines
			// always agree when saved here.
			if (!TryNormalizeAllocations(allocations, out lines, out amount, out error))
			{
				return 0;
			}

			// Loose cash is anonymous: name, person, check number and image are discarded whatever
			// was passed.
			if (giftType == GiftTypeLooseCash)
			{
				giverName = null;
				personId = null;
				checkNumber = null;
				checkImage = null;
			}
			else
			{
				// Checks and named cash need a giver name; names over 200 characters and check
				// numbers over 40 are cut to their columns.
				giverName = TrimToNull(giverName, 200);
				if (giverName == null)
				{
					error = "Enter the giver's name.";
					return 0;
				}

				checkNumber = TrimToNull(checkNumber, 40);
			}

			// Ids of 0 or less mean "none" and are stored as NULL.
			if (personId.HasValue && personId.Value <= 0)
			{
				personId = null;
			}

			if (createdByUserId.HasValue && createdByUserId.Value <= 0)
			{
				createdByUserId = null;
			}

			// GetOrCreateBatch opens and closes its own connection, so it runs before the
			// connection below is opened. A failure returns 0 with its error passed straight
			// through.
			int batchId = GetOrCreateBatch(offeringDate.Date, createdByUserId, out error);
			if (batchId <= 0)
			{
				return 0;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return 0;
			}

			int giftId = 0;

			try
			{
				// The gift row and its fund lines commit together; an exception before Commit
				// leaves neither of them saved.
				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					const string sql = @"
                    INSERT INTO offering_gifts
                        (BatchId, GiftType, GiftSource, PersonId, GiverName, Amount, CheckImage, CheckNumber, CreatedByUserId)
                    VALUES
                        (@batchId, @giftType, @giftSource, @personId, @giverName, @amount, @checkImage, @checkNumber, @createdByUserId);";

					using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
					{
						command.Parameters.AddWithValue("@batchId", batchId);
						command.Parameters.AddWithValue("@giftType", giftType);
						// Manual gifts record their type as their source.
						command.Parameters.AddWithValue("@giftSource", giftType);
						command.Parameters.AddWithValue("@personId", personId ?? (object)DBNull.Value);
						command.Parameters.AddWithValue("@giverName", giverName ?? (object)DBNull.Value);
						command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
						// An empty image is stored as NULL, the same as no image.
						command.Parameters.Add("@checkImage", MySqlDbType.MediumBlob).Value = checkImage != null && checkImage.Length > 0 ? (object)checkImage : DBNull.Value;
						command.Parameters.AddWithValue("@checkNumber", checkNumber ?? (object)DBNull.Value);
						command.Parameters.AddWithValue("@createdByUserId", createdByUserId ?? (object)DBNull.Value);
						command.ExecuteNonQuery();
						giftId = (int)command.LastInsertedId;
					}

					InsertAllocations(transaction, giftId, lines);

					transaction.Commit();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving offering gift", exception);
				error = "The gift could not be saved.";
				// The id is reset so the first-gift step below is skipped and the caller sees 0.
				giftId = 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// After the connection closes and the gift is committed. A notice that fails leaves the
			// gift exactly where it was.
			if (giftId > 0)
			{
				FirstGiftThankYouApp.Consider(giftId);
			}

			return giftId;
		}

		public bool DeleteGift(int giftId, out string error)
		{
			error = string.Empty;

			if (giftId <= 0)
			{
				error = "Select a gift first.";
				return false;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					// Lines are deleted first in the same transaction, in addition to the cascade
					// on the allocation foreign key.
					const string allocationsSql = "DELETE FROM offering_gift_allocations WHERE GiftId = @giftId;";
					using (MySqlCommand command = new MySqlCommand(allocationsSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						command.Parameters.AddWithValue("@giftId", giftId);
						command.ExecuteNonQuery();
					}

					const string giftSql = "DELETE FROM offering_gifts WHERE GiftId = @giftId;";
					int affected;
					using (MySqlCommand command = new MySqlCommand(giftSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						command.Parameters.AddWithValue("@giftId", giftId);
						affected = command.ExecuteNonQuery();
					}

					// When no gift row matched, the rollback also undoes the line delete before
					// the error is returned.
					if (affected == 0)
					{
						transaction.Rollback();
						error = "That gift was not found.";
						return false;
					}

					transaction.Commit();
					return true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error deleting offering gift " + giftId, exception);
				error = "The gift could not be removed.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Loads a whole year of gifts so the statement worker only opens one connection. PDFs need fund
		///     names and person ids for grouping, so reading the tables separately would require extra joins
		///     per gift after the fact.
		/// </summary>
		public List<OfferingGift> GetGiftsForYear(int year)
		{
			// Years outside this range return an empty list without a query.
			if (year < 1900 || year > 9999)
			{
				return new List<OfferingGift>();
			}

			DateTime start = new DateTime(year, 1, 1);
			// Half-open range: year Y reads from the first of January of Y up to, but not
			// including, the first of January of Y + 1.
			return LoadGifts("b.OfferingDate >= @start AND b.OfferingDate < @end", "b.OfferingDate, g.GiftId", command =>
			{
				command.Parameters.AddWithValue("@start", start);
				command.Parameters.AddWithValue("@end", start.AddYears(1));
			}, "Error loading offering gifts for " + year);
		}

		/// <summary>
		///     Loads gifts whose offering date falls inside an inclusive range. An end before the start
		///     reads nothing.
		/// </summary>
		public List<OfferingGift> GetGiftsForDateRange(DateTime start, DateTime end)
		{
			DateTime from = start.Date;
			DateTime to = end.Date;

			if (to < from)
			{
				return new List<OfferingGift>();
			}

			// Both ends are included, so equal start and end read that single day. The log text
			// formats dates in a fixed pattern so it reads the same in every culture.
			return LoadGifts("b.OfferingDate >= @start AND b.OfferingDate <= @end", "b.OfferingDate, g.GiftId", command =>
			{
				command.Parameters.AddWithValue("@start", from);
				command.Parameters.AddWithValue("@end", to);
			}, "Error loading offering gifts from " + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " through " + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}

		/// <summary>
		///     Scanned check and named-cash images for one year, keyed by gift id, for every person or
		///     only the one given.
		/// </summary>
		public Dictionary<int, byte[]> GetCheckImagesForYear(int year, int? onlyPersonId)
		{
			Dictionary<int, byte[]> images = new Dictionary<int, byte[]>();

			if (year < 1900 || year > 9999)
			{
				return images;
			}

			// A person filter of 0 or less means every person.
			if (onlyPersonId.HasValue && onlyPersonId.Value <= 0)
			{
				onlyPersonId = null;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return images;
			}

			try
			{
				DateTime start = new DateTime(year, 1, 1);

				// Only checks and named cash that have a person and a stored image; loose cash
				// never has an image because SaveGift discards it.
				string sql = @"
                    SELECT g.GiftId, g.CheckImage
                    FROM offering_gifts g
                    INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                    WHERE g.GiftType IN (@giftTypeCheck, @giftTypeCash)
                      AND g.PersonId IS NOT NULL
                      AND g.CheckImage IS NOT NULL
                      AND b.OfferingDate >= @start
                      AND b.OfferingDate < @end";

				// The person filter is added as a parameter, never as text.
				if (onlyPersonId.HasValue)
				{
					sql += " AND g.PersonId = @personId";
				}

				sql += ";";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@giftTypeCheck", GiftTypeCheck);
					command.Parameters.AddWithValue("@giftTypeCash", GiftTypeNamedCash);
					command.Parameters.AddWithValue("@start", start);
					command.Parameters.AddWithValue("@end", start.AddYears(1));
					if (onlyPersonId.HasValue)
					{
						command.Parameters.AddWithValue("@personId", onlyPersonId.Value);
					}

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							byte[] image = ReadBytes(reader, "CheckImage");
							// Empty values and values that are not byte arrays come back from
							// ReadBytes as empty and are skipped.
							if (image.Length > 0)
							{
								images[reader.GetInt32("GiftId")] = image;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading offering check images for " + year, exception);
				// On any error the partial map is dropped, so the caller gets either every image
				// for the query or none.
				images.Clear();
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return images;
		}

		/// <summary>
		///     Gifts for a set of people in one range, in one read. The person ids go in as parameters,
		///     never as text.
		/// </summary>
		public List<OfferingGift> GetGiftsForPeople(IReadOnlyCollection<int> personIds, DateTime start, DateTime end)
		{
			List<int> ids = new List<int>();
			if (personIds != null)
			{
				foreach (int id in personIds)
				{
					// Keeps first-seen order, drops duplicates and ids of 0 or less, and stops at
					// 30 ids; for example 5, 0, 5, 9 gives 5, 9.
					if (id > 0 && !ids.Contains(id))
					{
						ids.Add(id);
					}

					if (ids.Count >= 30)
					{
						break;
					}
				}
			}

			if (ids.Count == 0)
			{
				return new List<OfferingGift>();
			}

			// One parameter name per id, @person0, @person1 and so on; only these names enter the
			// SQL text, never the ids.
			string[] names = new string[ids.Count];
			for (int i = 0; i < ids.Count; i++)
			{
				names[i] = "@person" + i.ToString(CultureInfo.InvariantCulture);
			}

			// Both dates are inclusive, and only the date part of each is used.
			string where = "g.PersonId IN (" + string.Join(", ", names) + ") AND b.OfferingDate >= @start AND b.OfferingDate <= @end";

			return LoadGifts(where, "b.OfferingDate, g.GiftId", command =>
			{
				for (int i = 0; i < ids.Count; i++)
				{
					command.Parameters.AddWithValue(names[i], ids[i]);
				}

				command.Parameters.AddWithValue("@start", start.Date);
				command.Parameters.AddWithValue("@end", end.Date);
			}, "Error loading member giving history");
		}

		/// <summary>Whether this church keeps gifts at all, so the screen can say so instead of showing nothing.</summary>
		public bool MemberGivingIsOn()
		{
			// If the feature flag cannot be read it is taken as on and the error is logged.
			bool offeringOn = true;
			try
			{
				offeringOn = ChurchFeatureSetup.IsOn("Offering");
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("The offering feature could not be read for member giving history", exception);
			}

			// Each of these calls opens and closes its own connection; this method holds none
			// itself.
			StripeGivingSettings stripe = GetStripeGivingSettings();
			string organization = GetTithelySyncState().OrganizationId ?? string.Empty;
			// Stripe counts as in use when it is enabled or wanted; Tithe.ly when a non-blank
			// organization id is saved.
			return MemberGivingHistory.GivingInUse(offeringOn, stripe.Enabled || stripe.WantsStripeGiving, organization.Trim().Length > 0);
		}

		/// <summary>Turns the member's giving history on or off and, when given, saves the statement's name and logo with it.</summary>
		public bool SaveMemberHistoryEnabled(bool enabled, GivingLetterhead letterhead, out string error)
		{
			error = string.Empty;

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = Strings.Get("MemberGiving_SaveFailed");
				return false;
			}

			try
			{
				// Adds the MemberHistoryEnabled column and the letterhead table if they are not
				// there yet.
				EnsureMemberGivingStorage();

				// Upsert on the shared Stripe settings row, so the row is created even if Stripe
				// settings were never saved.
				const string sql = "INSERT INTO stripe_giving_settings (SettingId, MemberHistoryEnabled) VALUES (1, @on) ON DUPLICATE KEY UPDATE MemberHistoryEnabled = @on;";
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@on", enabled ? 1 : 0);
					command.ExecuteNonQuery();
				}

				// A null letterhead leaves the stored one unchanged.
				if (letterhead != null)
				{
					WriteLetterhead(letterhead);
				}

				return true;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Member giving history setting could not be saved", exception);
				error = Strings.Get("MemberGiving_SaveFailed");
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     The answer the settings page remembered, or null while a church has never made one. The
		///     screen needs the difference between "off" and "asked, but nobody said", because quietly
		///     turning a church on is exactly what this refuses to do.
		/// </summary>
		public bool? GetMemberHistoryEnabled()
		{
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return null;
			}

			try
			{
				EnsureMemberGivingStorage();

				using (MySqlCommand command = new MySqlCommand("SELECT MemberHistoryEnabled FROM stripe_giving_settings WHERE SettingId = 1;", PrineZoDatabase.MelronorConnection))
				{
					object value = MemberFieldRead.Value(command);
					// No row, or a NULL column, means the church has not answered yet.
					if (value == null || value == DBNull.Value)
					{
						return null;
					}

					// A stored 1 means on; any other number reads as off.
					return Convert.ToInt32(value) == 1;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Member giving history setting could not be read", exception);
				return null;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>Saves the statement letterhead on its own, for the settings page, without turning the history on or off.</summary>
		public void SaveMemberGivingLetterhead(GivingLetterhead letterhead)
		{
			// A null letterhead returns before connecting; a failed save is only logged and not
			// reported to the caller.
			if (letterhead == null || !ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				EnsureMemberGivingStorage();
				WriteLetterhead(letterhead);
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("The giving statement letterhead could not be saved", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Scanned check and named-cash images for a set of people in one year, keyed by gift id.
		/// </summary>
		public Dictionary<int, byte[]> GetCheckImagesForPeople(IReadOnlyCollection<int> personIds, int year)
		{
			Dictionary<int, byte[]> images = new Dictionary<int, byte[]>();

			if (year < 1900 || year > 9999)
			{
				return images;
			}

			// Same id filtering as GetGiftsForPeople: positive, distinct, at most 30, in
			// first-seen order.
			List<int> ids = new List<int>();
			if (personIds != null)
			{
				foreach (int id in personIds)
				{
					if (id > 0 && !ids.Contains(id))
					{
						ids.Add(id);
					}

					if (ids.Count >= 30)
					{
						break;
					}
				}
			}

			// With no usable ids the method returns before connecting.
			if (ids.Count == 0 || !ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return images;
			}

			try
			{
				string[] names = new string[ids.Count];
				for (int i = 0; i < ids.Count; i++)
				{
					names[i] = "@person" + i.ToString(CultureInfo.InvariantCulture);
				}

				DateTime start = new DateTime(year, 1, 1);

				string sql = @"
                    SELECT g.GiftId, g.CheckImage
                    FROM offering_gifts g
                    INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                    WHERE g.GiftType IN (@giftTypeCheck, @giftTypeCash)
                      AND g.PersonId IN (" + string.Join(", ", names) + @")
                      AND g.CheckImage IS NOT NULL
                      AND b.OfferingDate >= @start
                      AND b.OfferingDate < @end;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@giftTypeCheck", GiftTypeCheck);
					command.Parameters.AddWithValue("@giftTypeCash", GiftTypeNamedCash);
					command.Parameters.AddWithValue("@start", start);
					command.Parameters.AddWithValue("@end", start.AddYears(1));
					for (int i = 0; i < ids.Count; i++)
					{
						command.Parameters.AddWithValue(names[i], ids[i]);
					}

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							byte[] image = ReadBytes(reader, "CheckImage");
							if (image.Length > 0)
							{
								images[reader.GetInt32("GiftId")] = image;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading member giving check images for " + year, exception);
				images.Clear();
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return images;
		}

		/// <summary>
		///     The statement letterhead: the church's name, a few address lines, and an optional logo. One
		///     row, given an id by hand.
		/// </summary>
		private void EnsureMemberGivingLetterhead()
		{
			// EnsureStripeSchema calls this name; it does the same work as
			// EnsureMemberGivingStorage.
			EnsureMemberGivingStorage();
		}

		private void EnsureMemberGivingStorage()
		{
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "MemberHistoryEnabled", "TINYINT(1) NULL");

			// The letterhead is one row keyed 1; ChurchName is required and every other column is
			// optional.
			const string letterheadSql = @"
                CREATE TABLE IF NOT EXISTS member_giving_letterhead (
                    SettingId INT NOT NULL,
                    ChurchName VARCHAR(200) NOT NULL,
                    Line1 VARCHAR(200) NULL,
                    Line2 VARCHAR(200) NULL,
                    Line3 VARCHAR(200) NULL,
                    LogoMime VARCHAR(40) NULL,
                    LogoBytes MEDIUMBLOB NULL,
                    UpdatedAt DATETIME NULL,
                    PRIMARY KEY (SettingId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(letterheadSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}
		}

		private void WriteLetterhead(GivingLetterhead letterhead)
		{
			// A blank church name is stored as "Church"; others are trimmed and cut to 200
			// characters.
			string church = string.IsNullOrWhiteSpace(letterhead.ChurchName) ? "Church" : letterhead.ChurchName.Trim();
			if (church.Length > 200)
			{
				church = church.Substring(0, 200);
			}

			// Only the first three lines are kept; absent or blank ones become NULL.
			string line1 = LetterheadLine(letterhead.Lines, 0);
			string line2 = LetterheadLine(letterhead.Lines, 1);
			string line3 = LetterheadLine(letterhead.Lines, 2);

			byte[] logo = letterhead.Logo;
			string mime = string.Empty;

			// Sniff the logo rather than trusting a file name: only the two formats the report can draw.
			if (logo != null && logo.Length > 8)
			{
				if (logo[0] == 0xFF && logo[1] == 0xD8)
				{
					mime = "image/jpeg";
				}
				else if (logo[0] == 0x89 && logo[1] == 0x50)
				{
					mime = "image/png";
				}
				else
				{
					logo = null;
				}
			}
			else
			{
				logo = null;
			}

			// Each save overwrites every column, so saving without a logo removes any logo stored
			// before.
			const string sql = @"INSERT INTO member_giving_letterhead (SettingId, ChurchName, Line1, Line2, Line3, LogoMime, LogoBytes, UpdatedAt) VALUES (1, @name, @line1, @line2, @line3, @mime, @logo, CURRENT_TIMESTAMP) ON DUPLICATE KEY UPDATE ChurchName = @name, Line1 = @line1, Line2 = @line2, Line3 = @line3, LogoMime = @mime, LogoBytes = @logo, UpdatedAt = CURRENT_TIMESTAMP;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@name", church);
				command.Parameters.AddWithValue("@line1", line1.Length == 0 ? DBNull.Value : (object)line1);
				command.Parameters.AddWithValue("@line2", line2.Length == 0 ? DBNull.Value : (object)line2);
				command.Parameters.AddWithValue("@line3", line3.Length == 0 ? DBNull.Value : (object)line3);
				command.Parameters.AddWithValue("@mime", mime.Length == 0 ? DBNull.Value : (object)mime);
				command.Parameters.AddWithValue("@logo", logo != null ? (object)logo : DBNull.Value);
				command.ExecuteNonQuery();
			}
		}

		private static string LetterheadLine(IReadOnlyList<string> lines, int index)
		{
			// A null list or an index outside it gives empty text; values are trimmed and cut to
			// 200 characters.
			if (lines == null || index < 0 || index >= lines.Count)
			{
				return string.Empty;
			}

			string value = (lines[index] ?? string.Empty).Trim();
			return value.Length > 200 ? value.Substring(0, 200) : value;
		}

		public TithelyImportKeys GetTithelyImportKeys()
		{
			// The result holds every stored transaction id and fingerprint in sets that ignore
			// letter case; the sets stay empty if the read fails.
			TithelyImportKeys keys = new TithelyImportKeys();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return keys;
			}

			try
			{
				const string sql = @"
                    SELECT TithelyTransactionId, ImportFingerprint
                    FROM offering_gifts
                    WHERE TithelyTransactionId IS NOT NULL OR ImportFingerprint IS NOT NULL;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						string transactionId = ReadString(reader, "TithelyTransactionId");
						string fingerprint = ReadString(reader, "ImportFingerprint");
						if (transactionId.Length > 0)
						{
							keys.TransactionIds.Add(transactionId);
						}

						if (fingerprint.Length > 0)
						{
							keys.Fingerprints.Add(fingerprint);
						}
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading Tithely import keys", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return keys;
		}

		public TithelyImportResult ImportTithelyGifts(IReadOnlyList<TithelyGiftWrite> gifts, int? createdByUserId)
		{
			TithelyImportResult result = new TithelyImportResult();

			// An empty file is reported as an error, not as a successful import of nothing.
			if (gifts == null || gifts.Count == 0)
			{
				result.Error = "There are no gifts to import.";
				return result;
			}

			if (createdByUserId.HasValue && createdByUserId.Value <= 0)
			{
				createdByUserId = null;
			}

			// Every row is checked before anything is written; one row without a fund or with an
			// amount of 0 or less rejects the whole file.
			foreach (TithelyGiftWrite gift in gifts)
			{
				if (gift.FundId <= 0 || gift.Amount <= 0)
				{
					result.Error = "Each imported gift needs a fund and an amount.";
					return result;
				}
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				result.Error = "The database connection is not available.";
				return result;
			}

			List<int> importedGiftIds = new List<int>();

			try
			{
				// Check the whole file against everything already here before writing anything, so a row
				// in the middle cannot be the one that quietly fails part way through.
				HashSet<string> knownIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				HashSet<string> knownFingerprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				const string existingSql = @"
                    SELECT TithelyTransactionId, ImportFingerprint
                    FROM offering_gifts
                    WHERE TithelyTransactionId IS NOT NULL OR ImportFingerprint IS NOT NULL;";

				using (MySqlCommand command = new MySqlCommand(existingSql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						string transactionId = ReadString(reader, "TithelyTransactionId");
						string fingerprint = ReadString(reader, "ImportFingerprint");
						if (transactionId.Length > 0)
						{
							knownIds.Add(transactionId);
						}

						if (fingerprint.Length > 0)
						{
							knownFingerprints.Add(fingerprint);
						}
					}
				}

				// Every row of the file goes through one transaction; an exception reaching the
				// catch below discards the whole file.
				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					// Batch ids cached per date for this import only.
					Dictionary<DateTime, int> batchIds = new Dictionary<DateTime, int>();

					foreach (TithelyGiftWrite gift in gifts)
					{
						string transactionId = TrimToNull(gift.TransactionId, 80);
						// A row is keyed by its transaction id when it has one; only rows without
						// one fall back to the fingerprint, cut to the 64-character column.
						string fingerprint = transactionId == null ? TrimToNull(gift.Fingerprint, 64) : null;

						// HashSet.Add returns false for an id already stored or already seen
						// earlier in this file, so repeats inside one file are skipped as
						// duplicates too.
						if (transactionId != null && !knownIds.Add(transactionId))
						{
							result.SkippedDuplicate++;
							continue;
						}

						if (transactionId == null && fingerprint != null && !knownFingerprints.Add(fingerprint))
						{
							result.SkippedDuplicate++;
							continue;
						}

						int? personId = gift.PersonId;
						if (personId.HasValue && personId.Value <= 0)
						{
							personId = null;
						}

						int batchId = FindOrCreateBatch(transaction, batchIds, gift.OfferingDate.Date, createdByUserId);
						// Example: 10.005 rounds away from zero to 10.01, and the same rounded
						// value is written to the gift and to its single fund line.
						decimal amount = decimal.Round(gift.Amount, 2, MidpointRounding.AwayFromZero);

						const string giftSql = @"
                        INSERT INTO offering_gifts
                            (BatchId, GiftType, GiftSource, PersonId, GiverName, Amount, DonorEmail,
                             TithelyTransactionId, ImportFingerprint, Notes, CreatedByUserId)
                        VALUES
                            (@batchId, @giftType, @giftSource, @personId, @giverName, @amount, @donorEmail,
                             @transactionId, @fingerprint, @notes, @createdByUserId);";

						int giftId;
						using (MySqlCommand command = new MySqlCommand(giftSql, PrineZoDatabase.MelronorConnection, transaction))
						{
							command.Parameters.AddWithValue("@batchId", batchId);
							command.Parameters.AddWithValue("@giftType", GiftTypeTithely);
							command.Parameters.AddWithValue("@giftSource", "Tithely");
							command.Parameters.AddWithValue("@personId", personId ?? (object)DBNull.Value);
							// A blank giver name is stored as "Online gift".
							command.Parameters.AddWithValue("@giverName", TrimToNull(gift.GiverName, 200) ?? "Online gift");
							command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
							command.Parameters.AddWithValue("@donorEmail", TrimToNull(gift.DonorEmail, 200) ?? (object)DBNull.Value);
							command.Parameters.AddWithValue("@transactionId", transactionId ?? (object)DBNull.Value);
							command.Parameters.AddWithValue("@fingerprint", fingerprint ?? (object)DBNull.Value);
							command.Parameters.AddWithValue("@notes", "Tithely CSV import");
							command.Parameters.AddWithValue("@createdByUserId", createdByUserId ?? (object)DBNull.Value);

							try
							{
								command.ExecuteNonQuery();
								giftId = (int)command.LastInsertedId;
							}
							catch (MySqlException exception) when (exception.Number == 1062)
							{
								// The unique index caught a gift the pre-read missed. That is a duplicate,
								// not an error: count it and move on.
								result.SkippedDuplicate++;
								continue;
							}
						}

						InsertAllocations(transaction, giftId, new List<OfferingAllocationWrite>
						{
							new OfferingAllocationWrite { FundId = gift.FundId, Amount = amount }
						});

						result.Imported++;
						importedGiftIds.Add(giftId);
						// Unmatched counts imported rows without a person; skipped rows are not
						// counted.
						if (personId == null)
						{
							result.Unmatched++;
						}
					}

					transaction.Commit();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error importing Tithely gifts", exception);
				// Every counter is zeroed because nothing from the file was committed.
				result.Imported = 0;
				result.SkippedDuplicate = 0;
				result.Unmatched = 0;
				result.Error = "The Tithely gifts could not be saved. Nothing from this file was imported.";
				return result;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Once the import is committed and this connection is closed.
			foreach (int giftId in importedGiftIds)
			{
				// Each committed gift is handed to the first-gift check in import order, after the
				// connection has closed.
				FirstGiftThankYouApp.Consider(giftId);
			}

			return result;
		}

		// Add the Tithe.ly columns and indexes. Run from EnsureSchema, so nothing here is needed by hand.
		private void EnsureTithelyColumns()
		{
			// Columns are added only through EnsureGiftColumn, which accepts these seven names and
			// no others.
			EnsureGiftColumn("TithelyTransactionId", "VARCHAR(80) NULL");
			EnsureGiftColumn("TithelyDonorId", "VARCHAR(80) NULL");
			EnsureGiftColumn("DonorEmail", "VARCHAR(200) NULL");
			EnsureGiftColumn("ImportFingerprint", "CHAR(64) NULL");
			EnsureGiftColumn("GiftStatus", "VARCHAR(20) NOT NULL DEFAULT 'Recorded'");
			EnsureGiftColumn("UnknownFund", "TINYINT(1) NOT NULL DEFAULT 0");
			EnsureGiftColumn("RefundedAmount", "DECIMAL(12,2) NULL");

			// MySQL allows many NULLs in a unique index, so a manual gift with no Tithe.ly
			// transaction id never collides with a Tithe.ly one.
			EnsureGiftIndex("uq_offering_gifts_tithely", "TithelyTransactionId");
			EnsureGiftIndex("uq_offering_gifts_fingerprint", "ImportFingerprint");

			// Creates the sync-state table and its single row.
			EnsureTithelySyncState();
		}

		private void EnsureGiftColumn(string columnName, string definition)
		{
			// The name must never come from a caller, only from the literal strings passed above.
			if (columnName != "TithelyTransactionId" && columnName != "TithelyDonorId" && columnName != "DonorEmail" && columnName != "ImportFingerprint" && columnName != "GiftStatus" && columnName != "UnknownFund" && columnName != "RefundedAmount")
			{
				// Any other name throws before the column name reaches SQL.
				throw new ArgumentException("Unexpected offering column.", nameof(columnName));
			}

			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", columnName, definition);
		}

		private void EnsureGiftIndex(string indexName, string columnName)
		{
			// The name must never come from a caller, only from the literal strings passed above.
			if (indexName != "uq_offering_gifts_tithely" && indexName != "uq_offering_gifts_fingerprint")
			{
				throw new ArgumentException("Unexpected offering index.", nameof(indexName));
			}

			if (columnName != "TithelyTransactionId" && columnName != "ImportFingerprint")
			{
				throw new ArgumentException("Unexpected offering index column.", nameof(columnName));
			}

			// Index and column names are concatenated into DDL, which cannot take parameters; the
			// checks above limit each to two literal values.
			PrineZoDatabase.TryAddIndex(PrineZoDatabase.MelronorConnection, "offering_gifts", indexName, "ALTER TABLE offering_gifts ADD UNIQUE INDEX " + indexName + " (" + columnName + ")");
		}

		/// <summary>
		///     Finds the offering batch for a date inside the caller's transaction, creating it when the
		///     date has none, and remembers it per date for the rest of the run.
		/// </summary>
		private int FindOrCreateBatch(MySqlTransaction transaction, Dictionary<DateTime, int> cache, DateTime offeringDate, int? createdByUserId)
		{
			// The time part is dropped so every gift on one date shares one cache key and one
			// batch.
			offeringDate = offeringDate.Date;

			if (cache.TryGetValue(offeringDate, out int cached))
			{
				return cached;
			}

			// Runs inside the caller's transaction, so a batch created here goes away again if
			// that transaction is not committed.
			const string selectSql = "SELECT BatchId FROM offering_batches WHERE OfferingDate = @offeringDate LIMIT 1;";

			using (MySqlCommand command = new MySqlCommand(selectSql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@offeringDate", offeringDate);
				object id = command.ExecuteScalar();
				if (id != null && id != DBNull.Value)
				{
					int found = Convert.ToInt32(id);
					cache[offeringDate] = found;
					return found;
				}
			}

			const string insertSql = "INSERT INTO offering_batches (OfferingDate, CreatedByUserId) VALUES (@offeringDate, @createdByUserId);";

			using (MySqlCommand command = new MySqlCommand(insertSql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@offeringDate", offeringDate);
				command.Parameters.AddWithValue("@createdByUserId", createdByUserId ?? (object)DBNull.Value);

				try
				{
					command.ExecuteNonQuery();
					int created = (int)command.LastInsertedId;
					cache[offeringDate] = created;
					return created;
				}
				catch (MySqlException exception) when (exception.Number == 1062)
				{
					// Another gift created this day's batch between the select above and this insert.
					// Reuse it rather than treating the extra row as a failed save.
					using (MySqlCommand reselect = new MySqlCommand(selectSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						reselect.Parameters.AddWithValue("@offeringDate", offeringDate);
						int created = Convert.ToInt32(reselect.ExecuteScalar());
						cache[offeringDate] = created;
						return created;
					}
				}
			}
		}

		private static OfferingGift ReadGift(MySqlDataReader reader)
		{
			// Expects the exact column list LoadGifts selects; fund fields are filled later by
			// LoadGifts from the allocation lines.
			return new OfferingGift
			{
				GiftId = reader.GetInt32("GiftId"),
				BatchId = reader.GetInt32("BatchId"),
				OfferingDate = reader.GetDateTime("OfferingDate"),
				GiftType = ReadString(reader, "GiftType"),
				PersonId = ReadNullableInt(reader, "PersonId"),
				GiverName = ReadString(reader, "GiverName"),
				Amount = reader.GetDecimal(reader.GetOrdinal("Amount")),
				CheckNumber = ReadString(reader, "CheckNumber"),
				DonorEmail = ReadString(reader, "DonorEmail"),
				TithelyTransactionId = ReadString(reader, "TithelyTransactionId"),
				TithelyDonorId = ReadString(reader, "TithelyDonorId"),
				GiftSource = ReadString(reader, "GiftSource"),
				StripePaymentIntentId = ReadString(reader, "StripePaymentIntentId"),
				GiftStatus = ReadString(reader, "GiftStatus"),
				IsFirstGift = ReadBool(reader, "IsFirstGift"),
				UnknownFund = ReadBool(reader, "UnknownFund"),
				RefundedAmount = ReadNullableDecimal(reader, "RefundedAmount"),
				CreatedAt = reader.GetDateTime("CreatedAt"),
				Allocations = new List<OfferingAllocation>()
			};
		}

		/// <summary>
		///     Reads gifts with their fund lines attached. Two reads, not one per gift: the gifts, then
		///     every allocation for the same set, grouped by gift id in memory, so a year of statements
		///     stays one round trip per table.
		/// </summary>
		private List<OfferingGift> LoadGifts(string whereSql, string orderBy, Action<MySqlCommand> bind, string errorContext)
		{
			List<OfferingGift> gifts = new List<OfferingGift>();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return gifts;
			}

			try
			{
				// IsFirstGift is part of the select below, so its column is added first if the
				// database does not have it yet.
				EnsureFirstGiftSchema();

				// whereSql and orderBy are spliced into the SQL text; each caller in this class
				// passes fixed text with @ placeholders and supplies the values through bind.
				string giftsSql = @"
                    SELECT g.GiftId, g.BatchId, b.OfferingDate, g.GiftType, g.PersonId, g.GiverName, g.Amount,
                           g.CheckNumber, g.DonorEmail, g.TithelyTransactionId, g.TithelyDonorId, g.GiftSource,
                           g.StripePaymentIntentId, g.GiftStatus, g.UnknownFund, g.RefundedAmount, g.CreatedAt,
                           g.IsFirstGift
                    FROM offering_gifts g
                    INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                    WHERE " + whereSql + @"
                    ORDER BY " + orderBy + ";";

				// Maps gift id to list index so each line can be attached without searching the
				// list.
				Dictionary<int, int> positions = new Dictionary<int, int>();

				using (MySqlCommand command = new MySqlCommand(giftsSql, PrineZoDatabase.MelronorConnection))
				{
					bind(command);

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							OfferingGift gift = ReadGift(reader);
							positions[gift.GiftId] = gifts.Count;
							gifts.Add(gift);
						}
					}
				}

				// With no gifts the lines query is skipped.
				if (gifts.Count == 0)
				{
					return gifts;
				}

				// The same where clause and the same bind run again over lines joined back to
				// their gifts and batches, so exactly the lines of the gifts read above come back,
				// in entry order.
				string linesSql = @"
                    SELECT a.AllocationId, a.GiftId, a.FundId, f.Name AS FundName, f.SortOrder AS FundSortOrder, a.Amount
                    FROM offering_gift_allocations a
                    INNER JOIN offering_funds f ON f.FundId = a.FundId
                    INNER JOIN offering_gifts g ON g.GiftId = a.GiftId
                    INNER JOIN offering_batches b ON b.BatchId = g.BatchId
                    WHERE " + whereSql + @"
                    ORDER BY a.GiftId, a.SortOrder, a.AllocationId;";

				using (MySqlCommand command = new MySqlCommand(linesSql, PrineZoDatabase.MelronorConnection))
				{
					bind(command);

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							int giftId = reader.GetInt32("GiftId");
							int position;
							// A line whose gift is not in the list, such as one for a gift added
							// between the two reads, is ignored.
							if (!positions.TryGetValue(giftId, out position))
							{
								continue;
							}

							// OfferingGift is a struct, so this is a copy; adding to its
							// Allocations still reaches the list entry because both copies share
							// one list object.
							OfferingGift gift = gifts[position];
							gift.Allocations.Add(new OfferingAllocation
							{
								AllocationId = reader.GetInt32("AllocationId"),
								GiftId = giftId,
								FundId = reader.GetInt32("FundId"),
								FundName = ReadString(reader, "FundName"),
								FundSortOrder = reader.GetInt32("FundSortOrder"),
								Amount = reader.GetDecimal(reader.GetOrdinal("Amount"))
							});
						}
					}
				}

				// The compatibility fields always mirror the first fund line, so code that still reads a
				// single fund agrees with the allocations instead of holding a stale value.
				for (int i = 0; i < gifts.Count; i++)
				{
					OfferingGift gift = gifts[i];
					if (gift.Allocations.Count > 0)
					{
						gift.FundId = gift.Allocations[0].FundId;
						gift.FundSortOrder = gift.Allocations[0].FundSortOrder;
					}

					gift.FundName = DescribeFunds(gift.Allocations);
					// Stored back because FundId, FundSortOrder and FundName were set on a copy.
					gifts[i] = gift;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError(errorContext, exception);
				// On error the caller gets an empty list, never a partial one.
				gifts.Clear();
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return gifts;
		}

		/// <summary>
		///     Validates the fund lines of one gift: at least one, every amount positive, and a positive
		///     total. The total is the sum of the lines, rounded, so the allocations always add up to the
		///     gift amount - there is one owner of that number and it is this sum.
		/// </summary>
		private static bool TryNormalizeAllocations(IReadOnlyList<OfferingAllocationWrite> allocations, out List<OfferingAllocationWrite> lines, out decimal total, out string error)
		{
			lines = new List<OfferingAllocationWrite>();
			total = 0m;
			error = string.Empty;

			if (allocations == null || allocations.Count == 0)
			{
				error = "Enter at least one fund.";
				return false;
			}

			foreach (OfferingAllocationWrite line in allocations)
			{
				if (line.FundId <= 0)
				{
					error = "Choose a fund.";
					return false;
				}

				// Each line is rounded to cents before it is checked: 0.004 rounds to 0.00 and is
				// refused, 0.005 becomes 0.01. The upper bound is the largest value DECIMAL(12,2)
				// holds.
				decimal rounded = decimal.Round(line.Amount, 2, MidpointRounding.AwayFromZero);
				if (rounded <= 0m || rounded > 999999999.99m)
				{
					error = "Enter an amount greater than zero on every fund line.";
					return false;
				}

				total += rounded;
				lines.Add(new OfferingAllocationWrite { FundId = line.FundId, Amount = rounded });
			}

			// The lines are already in cents, so this rounding leaves the sum as it was; the bound
			// check catches lines that are valid alone but too large together, such as two of
			// 600,000,000.00.
			total = decimal.Round(total, 2, MidpointRounding.AwayFromZero);
			if (total <= 0m || total > 999999999.99m)
			{
				error = "Enter an amount greater than zero.";
				return false;
			}

			return true;
		}

		private void InsertAllocations(MySqlTransaction transaction, int giftId, IReadOnlyList<OfferingAllocationWrite> lines)
		{
			// SortOrder is the 1-based list position; LoadGifts and MoveTithelyGiftFund use it to
			// find the first line.
			for (int i = 0; i < lines.Count; i++)
			{
				const string sql = @"
                INSERT INTO offering_gift_allocations (GiftId, FundId, Amount, SortOrder)
                VALUES (@giftId, @fundId, @amount, @sortOrder);";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@giftId", giftId);
					command.Parameters.AddWithValue("@fundId", lines[i].FundId);
					command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = lines[i].Amount;
					command.Parameters.AddWithValue("@sortOrder", i + 1);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		///     The fund-lines table. One row per fund a gift went to, so a cash gift can say, for example,
		///     general 123.00 and building 50.00 and a check still says general 173.00 alone. Cascades
		///     with the gift, so deleting a gift cannot strand allocation rows.
		/// </summary>
		private void EnsureAllocationTable()
		{
			CloseActiveReader(PrineZoDatabase.MelronorConnection);

			const string allocationsSql = @"
                CREATE TABLE IF NOT EXISTS offering_gift_allocations (
                    AllocationId INT NOT NULL AUTO_INCREMENT,
                    GiftId INT NOT NULL,
                    FundId INT NOT NULL,
                    Amount DECIMAL(12,2) NOT NULL,
                    SortOrder INT NOT NULL DEFAULT 1,
                    PRIMARY KEY (AllocationId),
                    KEY ix_offering_gift_allocations_gift (GiftId),
                    KEY ix_offering_gift_allocations_fund (FundId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(allocationsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			// Deleting a gift removes its lines through the cascade. The fund key has no delete
			// rule, so a fund that still has lines cannot be deleted, which is why RetireFund
			// deactivates such funds.
			EnsureAllocationForeignKey("fk_offering_allocations_gift", "ALTER TABLE offering_gift_allocations ADD CONSTRAINT fk_offering_allocations_gift FOREIGN KEY (GiftId) REFERENCES offering_gifts (GiftId) ON DELETE CASCADE;");
			EnsureAllocationForeignKey("fk_offering_allocations_fund", "ALTER TABLE offering_gift_allocations ADD CONSTRAINT fk_offering_allocations_fund FOREIGN KEY (FundId) REFERENCES offering_funds (FundId);");
		}

		/// <summary>
		///     Copies every existing gift's single fund into the allocation table, exactly once per gift,
		///     then removes the old column and its key. The copy is guarded by a NOT EXISTS on (GiftId),
		///     so a half-finished first attempt can be safely repeated; once the column is dropped this
		///     never runs again.
		/// </summary>
		private void MigrateGiftFundsToAllocations()
		{
			// Once the FundId column is gone the migration is finished and this returns at once.
			if (!GiftColumnExists("FundId"))
			{
				return;
			}

			// The SELECT and scalar reads above this leave a connection open; DDL cannot share it.
			CloseActiveReader(PrineZoDatabase.MelronorConnection);

			// Gifts whose FundId is NULL get no line; FundLines shows them as one "Fund" line.
			const string copySql = @"
                INSERT INTO offering_gift_allocations (GiftId, FundId, Amount, SortOrder)
                SELECT g.GiftId, g.FundId, g.Amount, 1
                FROM offering_gifts g
                WHERE g.FundId IS NOT NULL
                  AND NOT EXISTS (
                      SELECT 1 FROM offering_gift_allocations a WHERE a.GiftId = g.GiftId
                  );";

			using (MySqlCommand command = new MySqlCommand(copySql, PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}

			// The foreign key goes before its index, and the index before the column, because
			// MySQL will not drop an index that a foreign key still needs.
			DropGiftForeignKey("fk_offering_gifts_fund");
			DropGiftIndex("ix_offering_gifts_fund");

			// Closed again: the information_schema checks above left a reader open, and MySQL forbids
			// DDL on a connection whose data reader has not been closed.
			CloseActiveReader(PrineZoDatabase.MelronorConnection);

			const string dropColumnSql = "ALTER TABLE offering_gifts DROP COLUMN FundId;";
			using (MySqlCommand command = new MySqlCommand(dropColumnSql, PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}
		}

		private bool GiftColumnExists(string columnName)
		{
			// Schema lookups are limited to the current database through DATABASE().
			const string sql = @"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = 'offering_gifts'
                  AND COLUMN_NAME = @column;";

			int found = PrineZoDatabase.ReadSchemaCount(PrineZoDatabase.MelronorConnection, sql, command => command.Parameters.AddWithValue("@column", columnName));
			return found > 0;
		}

		private void EnsureAllocationForeignKey(string name, string alterSql)
		{
			const string sql = @"
                SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = 'offering_gift_allocations'
                  AND CONSTRAINT_NAME = @name;";

			int found = PrineZoDatabase.ReadSchemaCount(PrineZoDatabase.MelronorConnection, sql, command => command.Parameters.AddWithValue("@name", name));
			if (found > 0)
			{
				return;
			}

			// A failed ALTER is logged, and schema setup goes on without that key.
			try
			{
				CloseActiveReader(PrineZoDatabase.MelronorConnection);
				using (MySqlCommand command = new MySqlCommand(alterSql, PrineZoDatabase.MelronorConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Offering allocation key " + name + " was not added", exception);
			}
		}

		private void DropGiftForeignKey(string name)
		{
			const string sql = @"
                SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = 'offering_gifts'
                  AND CONSTRAINT_NAME = @name
                  AND CONSTRAINT_TYPE = 'FOREIGN KEY';";

			int found = PrineZoDatabase.ReadSchemaCount(PrineZoDatabase.MelronorConnection, sql, command => command.Parameters.AddWithValue("@name", name));
			if (found == 0)
			{
				return;
			}

			CloseActiveReader(PrineZoDatabase.MelronorConnection);
			// The name is concatenated into DDL; the only caller passes a literal.
			using (MySqlCommand command = new MySqlCommand("ALTER TABLE offering_gifts DROP FOREIGN KEY " + name + ";", PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}
		}

		private void DropGiftIndex(string name)
		{
			const string sql = @"
                SELECT COUNT(*) FROM information_schema.STATISTICS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = 'offering_gifts'
                  AND INDEX_NAME = @name;";

			int found = PrineZoDatabase.ReadSchemaCount(PrineZoDatabase.MelronorConnection, sql, command => command.Parameters.AddWithValue("@name", name));
			if (found == 0)
			{
				return;
			}

			CloseActiveReader(PrineZoDatabase.MelronorConnection);
			using (MySqlCommand command = new MySqlCommand("ALTER TABLE offering_gifts DROP INDEX " + name + ";", PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}
		}

		private void EnsureForeignKey(string name, string alterSql)
		{
			const string sql = @"
                SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                WHERE TABLE_SCHEMA = DATABASE()
                  AND TABLE_NAME = 'offering_gifts'
                  AND CONSTRAINT_NAME = @name;";

			// Any constraint with this name on offering_gifts counts as already there.
			int found = PrineZoDatabase.ReadSchemaCount(PrineZoDatabase.MelronorConnection, sql, command => command.Parameters.AddWithValue("@name", name));
			if (found > 0)
			{
				return;
			}

			try
			{
				// Closed first: the scalar read above leaves a reader open, and MySQL refuses any DDL -
				// including the foreign key - on a connection whose data reader is still open.
				CloseActiveReader(PrineZoDatabase.MelronorConnection);
				using (MySqlCommand command = new MySqlCommand(alterSql, PrineZoDatabase.MelronorConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Offering foreign key " + name + " was not added", exception);
			}
		}

		private void SeedFundsIfEmpty()
		{
			const string countSql = "SELECT COUNT(*) FROM offering_funds;";

			int existing;
			using (MySqlCommand command = new MySqlCommand(countSql, PrineZoDatabase.MelronorConnection))
			{
				existing = Convert.ToInt32(command.ExecuteScalar() ?? 0);
			}

			if (existing > 0)
			{
				return;
			}

			// Three default funds with sort orders 1 to 3, committed together. ResolveFund's
			// fallback looks up the name General that is seeded here.
			string[] fundNames = { "General", "Building", "Missions" };
			using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
			{
				for (int i = 0; i < fundNames.Length; i++)
				{
					const string insertSql = @"
                INSERT INTO offering_funds (Name, SortOrder, IsActive)
                VALUES (@name, @sortOrder, 1);";

					using (MySqlCommand command = new MySqlCommand(insertSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						command.Parameters.AddWithValue("@name", fundNames[i]);
						command.Parameters.AddWithValue("@sortOrder", i + 1);
						command.ExecuteNonQuery();
					}
				}

				transaction.Commit();
			}
		}

		private int GetOrCreateBatch(DateTime offeringDate, int? createdByUserId, out string error)
		{
			error = string.Empty;

			// Opens its own connection, which is why SaveGift and ApplyStripeEvent call it before
			// opening theirs.
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return 0;
			}

			try
			{
				// Returns a positive id, or 0 with error set on any failure.
				int existing = FindBatchId(offeringDate);
				if (existing > 0)
				{
					return existing;
				}

				try
				{
					const string insertSql = @"
                    INSERT INTO offering_batches (OfferingDate, CreatedByUserId)
                    VALUES (@offeringDate, @createdByUserId);";

					using (MySqlCommand command = new MySqlCommand(insertSql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@offeringDate", offeringDate.Date);
						command.Parameters.AddWithValue("@createdByUserId", createdByUserId ?? (object)DBNull.Value);
						command.ExecuteNonQuery();
						return (int)command.LastInsertedId;
					}
				}
				catch (MySqlException exception) when (exception.Number == 1062)
				{
					// Another save created the batch for this date between the select above and this insert.
					// Fall back to the existing batch so the gift is not treated as failed.
					int created = FindBatchId(offeringDate);
					if (created > 0)
					{
						return created;
					}

					error = "The offering date could not be opened.";
					return 0;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error opening offering batch", exception);
				error = "The offering date could not be opened.";
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		private int FindBatchId(DateTime offeringDate)
		{
			const string sql = "SELECT BatchId FROM offering_batches WHERE OfferingDate = @offeringDate LIMIT 1;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@offeringDate", offeringDate.Date);
				object id = command.ExecuteScalar();
				// 0 means the date has no batch yet.
				if (id == null || id == DBNull.Value)
				{
					return 0;
				}

				return Convert.ToInt32(id);
			}
		}

		private static string ReadString(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			// NULL reads as empty text, so callers get no null strings from the database.
			return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
		}

		private static byte[] ReadBytes(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			if (reader.IsDBNull(ordinal))
			{
				return Array.Empty<byte>();
			}

			object value = reader.GetValue(ordinal);
			return value is byte[] bytes ? bytes : Array.Empty<byte>();
		}

		private static int? ReadNullableInt(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			return reader.IsDBNull(ordinal) ? (int?)null : reader.GetInt32(ordinal);
		}

		private static bool ReadBool(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			// NULL reads as false.
			return !reader.IsDBNull(ordinal) && reader.GetBoolean(ordinal);
		}

		private static decimal? ReadNullableDecimal(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			return reader.IsDBNull(ordinal) ? (decimal?)null : reader.GetDecimal(ordinal);
		}

		private static string TrimToNull(string value, int maxLength)
		{
			// Example: "  Ann  " gives "Ann"; "   " and null give null, which callers turn into
			// DBNull or a default value.
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}

			string trimmed = value.Trim();
			return trimmed.Length > maxLength ? trimmed.Substring(0, maxLength) : trimmed;
		}

		/// <summary>
		///     True for the two gift statuses that mean the church gave the money back or voided the
		///     gift.
		/// </summary>
		public static bool IsReversedGift(OfferingGift gift)
		{
			// Disputed and lost-dispute gifts are not reported here even though they skip totals.
			return gift.GiftStatus == GiftStatusRefunded || gift.GiftStatus == GiftStatusVoided;
		}

		/// <summary>
		/// One parsed CSV row for ImportTithelyGifts. FundId must be positive and Amount above
		/// zero, or the whole file is refused.
		/// </summary>
		public struct TithelyGiftWrite
		{
			public DateTime OfferingDate { get; set; }
			public int FundId { get; set; }
			public int? PersonId { get; set; }
			public string GiverName { get; set; }
			public string DonorEmail { get; set; }
			public decimal Amount { get; set; }
			public string TransactionId { get; set; }
			public string Fingerprint { get; set; }

			public TithelyGiftWrite()
			{
				GiverName = string.Empty;
				DonorEmail = string.Empty;
				TransactionId = string.Empty;
				Fingerprint = string.Empty;
			}
		}

		/// <summary>
		/// Counters for one import; Error stays empty on success and is set, with the counters
		/// zeroed, when nothing was saved.
		/// </summary>
		public struct TithelyImportResult
		{
			public int Imported { get; set; }
			public int SkippedDuplicate { get; set; }
			public int Unmatched { get; set; }
			public string Error { get; set; }

			public TithelyImportResult()
			{
				Error = string.Empty;
			}
		}

		/// <summary>
		/// Known keys for checking a file before import; both sets ignore letter case, like the
		/// importer's own sets.
		/// </summary>
		public struct TithelyImportKeys
		{
			public HashSet<string> TransactionIds { get; set; }
			public HashSet<string> Fingerprints { get; set; }

			public TithelyImportKeys()
			{
				TransactionIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				Fingerprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// In-memory copy of the single tithely_sync_state row. The import counts are those of the
		/// last successful run, and ConsecutiveFailures counts failed runs since then.
		/// </summary>
		public struct TithelySyncState
		{
			public string OrganizationId { get; set; }
			public bool UseLive { get; set; }
			public bool PracticeSample { get; set; }
			public string DesignatedMachine { get; set; }
			public DateTime? LastRunUtc { get; set; }
			public DateTime? LastSuccessUtc { get; set; }
			public string LastRunEtDate { get; set; }
			public int ImportedCount { get; set; }
			public int SkippedCount { get; set; }
			public int UnmatchedCount { get; set; }
			public int ReversedCount { get; set; }
			public int UnknownFundCount { get; set; }
			public int ConsecutiveFailures { get; set; }
			public bool FailureNoticeSent { get; set; }
			public string LastError { get; set; }

			public TithelySyncState()
			{
				OrganizationId = string.Empty;
				DesignatedMachine = string.Empty;
				LastRunEtDate = string.Empty;
				LastError = string.Empty;
			}
		}

		public TithelySyncState GetTithelySyncState()
		{
			TithelySyncState state = new TithelySyncState();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return state;
			}

			try
			{
				// Creates and seeds the row first, so a fresh database reads the column defaults
				// instead of nothing.
				EnsureTithelySyncState();

				// SELECT * is read by column name, so extra columns do no harm.
				const string sql = "SELECT * FROM tithely_sync_state WHERE StateId = 1;";
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read())
					{
						return state;
					}

					state.OrganizationId = ReadString(reader, "OrganizationId");
					state.UseLive = ReadBool(reader, "UseLive");
					state.PracticeSample = ReadBool(reader, "PracticeSample");
					state.DesignatedMachine = ReadString(reader, "DesignatedMachine");
					state.LastRunUtc = ReadNullableDate(reader, "LastRunUtc");
					state.LastSuccessUtc = ReadNullableDate(reader, "LastSuccessUtc");
					state.LastRunEtDate = ReadString(reader, "LastRunEtDate");
					state.ImportedCount = reader.GetInt32("ImportedCount");
					state.SkippedCount = reader.GetInt32("SkippedCount");
					state.UnmatchedCount = reader.GetInt32("UnmatchedCount");
					state.ReversedCount = reader.GetInt32("ReversedCount");
					state.UnknownFundCount = reader.GetInt32("UnknownFundCount");
					state.ConsecutiveFailures = reader.GetInt32("ConsecutiveFailures");
					state.FailureNoticeSent = ReadBool(reader, "FailureNoticeSent");
					state.LastError = ReadString(reader, "LastError");
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading Tithe.ly sync state", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return state;
		}

		public bool SaveTithelySyncSettings(string organizationId, bool useLive, bool practiceSample, string designatedMachine)
		{
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return false;
			}

			try
			{
				EnsureTithelySyncState();

				// Only an UPDATE is needed, because EnsureTithelySyncState has already inserted
				// row 1.
				const string sql = @"
                    UPDATE tithely_sync_state
                    SET OrganizationId = @org, UseLive = @live, PracticeSample = @sample, DesignatedMachine = @machine
                    WHERE StateId = 1;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					// Blank values are stored as NULL; 80 and 120 are the column widths.
					command.Parameters.AddWithValue("@org", TrimToNull(organizationId, 80) ?? (object)DBNull.Value);
					command.Parameters.AddWithValue("@live", useLive ? 1 : 0);
					command.Parameters.AddWithValue("@sample", practiceSample ? 1 : 0);
					command.Parameters.AddWithValue("@machine", TrimToNull(designatedMachine, 120) ?? (object)DBNull.Value);
					command.ExecuteNonQuery();
				}

				return true;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving Tithe.ly sync settings", exception);
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public TithelySyncState RecordTithelySync(TithelySyncOutcome outcome, string easternDate)
		{
			// Read before connecting, because GetTithelySyncState opens and closes its own
			// connection; its failure count is the base for the increment below.
			TithelySyncState before = GetTithelySyncState();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return before;
			}

			try
			{
				EnsureTithelySyncState();
				DateTime now = DateTime.UtcNow;

				if (outcome.Ok)
				{
					// Success resets the failure count and the notice flag and clears the error,
					// so the next failing run starts again from 1 and can raise a new notice.
					const string sql = @"
                        UPDATE tithely_sync_state
                        SET LastRunUtc = @now, LastSuccessUtc = @now, LastRunEtDate = CASE WHEN @et = '' THEN LastRunEtDate ELSE @et END,
                            ImportedCount = @imported, SkippedCount = @skipped, UnmatchedCount = @unmatched,
                            ReversedCount = @reversed, UnknownFundCount = @unknown,
                            ConsecutiveFailures = 0, FailureNoticeSent = 0, LastError = NULL
                        WHERE StateId = 1;";

					using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@now", now);
						// The CASE in the SQL keeps the stored Eastern date when an empty one is
						// passed.
						command.Parameters.AddWithValue("@et", easternDate ?? string.Empty);
						command.Parameters.AddWithValue("@imported", outcome.Imported);
						command.Parameters.AddWithValue("@skipped", outcome.Skipped);
						command.Parameters.AddWithValue("@unmatched", outcome.Unmatched);
						command.Parameters.AddWithValue("@reversed", outcome.Reversed);
						command.Parameters.AddWithValue("@unknown", outcome.UnknownFunds);
						command.ExecuteNonQuery();
					}
				}
				else
				{
					// Example: two failures stored before, so this run writes 3. The counts of the
					// last success are left as they were.
					int failures = before.ConsecutiveFailures + 1;
					const string sql = @"
                        UPDATE tithely_sync_state
                        SET LastRunUtc = @now, LastRunEtDate = CASE WHEN @et = '' THEN LastRunEtDate ELSE @et END,
                            ConsecutiveFailures = @failures, LastError = @error
                        WHERE StateId = 1;";

					using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
					{
						command.Parameters.AddWithValue("@now", now);
						command.Parameters.AddWithValue("@et", easternDate ?? string.Empty);
						command.Parameters.AddWithValue("@failures", failures);
						// Messages are cut to the 500-character column; a blank one is stored as a
						// fixed text.
						command.Parameters.AddWithValue("@error", TrimToNull(outcome.Message, 500) ?? "Tithe.ly gifts could not be synced.");
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error recording Tithe.ly sync", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// Returns the state as read again after the write, so the caller sees the stored
			// counts.
			return GetTithelySyncState();
		}

		public void MarkTithelyFailureNoticeSent()
		{
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				// Set once per run of failures; the next successful sync sets it back to 0.
				const string sql = "UPDATE tithely_sync_state SET FailureNoticeSent = 1 WHERE StateId = 1;";
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error recording the Tithe.ly failure notice", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Tithe.ly gifts that still need a person: either unmatched, or recognized but carrying a
		///     fund the church does not have. Everything else stays in its normal place.
		/// </summary>
		public List<OfferingGift> GetTithelyReviewGifts()
		{
			// Only gifts still in their recorded state; reversed or disputed ones do not come up
			// for review.
			return LoadGifts(
				"g.GiftType = 'Tithely' AND (g.GiftStatus IS NULL OR g.GiftStatus = '' OR g.GiftStatus = 'Recorded') " + "AND (g.PersonId IS NULL OR g.UnknownFund = 1)",
				"b.OfferingDate, g.GiftId",
				_ => { },
				"Error loading unmatched Tithe.ly gifts"
			);
		}

		/// <summary>
		///     Links a gift to a person, together with every still unassigned gift from the same Tithe.ly
		///     giver. The Tithe.ly donor id is remembered so the same giver is matched on the next upload.
		/// </summary>
		public string AssignTithelyGift(int giftId, int personId)
		{
			if (giftId <= 0 || personId <= 0)
			{
				return "Select a gift and a person first.";
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return "The database connection is not available.";
			}

			try
			{
				string donorId = string.Empty;
				string donorEmail = string.Empty;

				using (MySqlCommand command = new MySqlCommand("SELECT TithelyDonorId, DonorEmail FROM offering_gifts WHERE GiftId = @id;", PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", giftId);

					using (MySqlDataReader reader = command.ExecuteReader())
					{
						// A gift that is gone ends the call here, before anything is changed.
						if (!reader.Read())
						{
							return "That gift is no longer in Offering.";
						}

						donorId = ReadString(reader, "TithelyDonorId");
						donorEmail = ReadString(reader, "DonorEmail");
					}
				}

				// Everything else this same Tithe.ly giver gave, linked in the same step. Matching by
				// donor id when there is one, by email otherwise, so a giver who has been placed
				// once stops showing up in this list again and again.
				const string updateSql = @"
                    UPDATE offering_gifts
                    SET PersonId = @person
                    WHERE GiftType = 'Tithely'
                      AND (PersonId IS NULL OR GiftId = @id)
                      AND (GiftId = @id
                           OR (@donor <> '' AND TithelyDonorId = @donor)
                           OR (@email <> '' AND DonorEmail = @email));";

				// Example: donor id D has gifts 7 and 8 unassigned and 9 already assigned.
				// Assigning gift 7 sets 7 and 8; 9 keeps its person. The <> '' checks stop an
				// empty donor id or email from matching every row with a blank value.
				using (MySqlCommand command = new MySqlCommand(updateSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@person", personId);
					command.Parameters.AddWithValue("@id", giftId);
					command.Parameters.AddWithValue("@donor", donorId);
					command.Parameters.AddWithValue("@email", donorEmail);
					command.ExecuteNonQuery();
				}

				// Closed here so the catch-up and the people database call below can each open
				// their own connection; finally disconnects again afterwards.
				DisconnectFromMySqlDatabase();
				FirstGiftThankYouApp.CatchUp();

				// Separate database, separate connection. The gift is already saved, so a failure here is
				// reported as something left over rather than as a gift that did not take.
				bool remembered = PeopleDatabase.Instance.RememberTithelyDonor(personId, donorId, donorEmail);
				// Empty text means full success; the other message means the gift is linked but
				// the donor id stayed with someone else.
				return remembered ? string.Empty : "The gift is linked to that person. The Tithe.ly donor id was already linked to someone else, so it was left there.";
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error assigning a Tithe.ly gift", exception);
				return "The gift could not be linked. Nothing was deleted.";
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Moves a Tithe.ly gift to a fund this church already has. Only the gift's own first fund
		///     line and only the flag are touched, and only on its own gift, so nothing is deleted and
		///     another gift cannot be rewritten by mistake.
		/// </summary>
		public string MoveTithelyGiftFund(int giftId, int fundId)
		{
			if (giftId <= 0 || fundId <= 0)
			{
				return "Select a gift and a fund first.";
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return "The database connection is not available.";
			}

			try
			{
				const string allocationSql = @"
                    UPDATE offering_gift_allocations
                    SET FundId = @fund
                    WHERE GiftId = @gift
                    ORDER BY SortOrder, AllocationId
                    LIMIT 1;";

				// MySQL allows ORDER BY with LIMIT on a single-table UPDATE, so only the first
				// line by SortOrder then id is moved; other lines of a split gift keep their
				// funds.
				using (MySqlCommand command = new MySqlCommand(allocationSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@fund", fundId);
					command.Parameters.AddWithValue("@gift", giftId);
					command.ExecuteNonQuery();
				}

				// The unknown-fund flag is cleared even when the gift had no line to move.
				const string gateSql = "UPDATE offering_gifts SET UnknownFund = 0 WHERE GiftId = @gift;";
				using (MySqlCommand command = new MySqlCommand(gateSql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@gift", giftId);
					command.ExecuteNonQuery();
				}

				// Empty text means success.
				return string.Empty;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error moving a Tithe.ly gift to a fund", exception);
				return "The fund could not be changed.";
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Applies a fetched, already-normalized, already-matched Tithe.ly charge batch.
		///     Decimal conversion, UTC-to-Eastern date conversion, matching, and fund naming all happen
		///     before this is called; this only writes the result, inside one transaction, reusing the
		///     same unique indexes the CSV importer relies on.
		/// </summary>
		public TithelySyncOutcome ApplyTithelyPlan(TithelySyncPlan plan, int? createdByUserId)
		{
			if (plan == null)
			{
				return new TithelySyncOutcome { Ok = false, Message = "Tithe.ly gifts could not be synced. Offering was not changed." };
			}

			// A plan that already failed is reported as it is, with no database work.
			if (plan.Error.Length > 0)
			{
				return new TithelySyncOutcome { Ok = false, Message = plan.Error };
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return new TithelySyncOutcome { Ok = false, Message = "The database connection is not available." };
			}

			if (createdByUserId.HasValue && createdByUserId.Value <= 0)
			{
				createdByUserId = null;
			}

			// Ids of gifts this run actually created, so they can be handed to the first-gift check once
			// this connection has closed. That check opens its own connection and cannot run inside it.
			List<int> importedGiftIds = new List<int>();

			try
			{
				int imported = 0;
				// Starts from the plan's own skipped count; rows skipped in this loop are added to
				// it.
				int skipped = plan.Skipped;

				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					Dictionary<DateTime, int> batches = new Dictionary<DateTime, int>();

					foreach (TithelyPlannedImport import in plan.Imports)
					{
						// Rows missing a date, an amount or a fund are counted as skipped, not
						// treated as errors.
						if (!import.Charge.GiftDate.HasValue || !import.Charge.Amount.HasValue || import.FundId <= 0)
						{
							skipped++;
							continue;
						}

						// Charge ids are normalized the same way as for matching, and an empty
						// result is stored as NULL so the unique index ignores it.
						string chargeId = TithelyPeopleMatch.NormalizeTransactionId(import.Charge.ChargeId);
						int batchId = FindOrCreateBatch(transaction, batches, import.Charge.GiftDate.Value.Date, createdByUserId);
						decimal amount = decimal.Round(import.Charge.Amount.Value, 2, MidpointRounding.AwayFromZero);

						const string giftSql = @"
                        INSERT INTO offering_gifts
                            (BatchId, GiftType, GiftSource, PersonId, GiverName, Amount, DonorEmail, TithelyTransactionId,
                             TithelyDonorId, ImportFingerprint, GiftStatus, UnknownFund, Notes, CreatedByUserId)
                        VALUES
                            (@batchId, @giftType, @giftSource, @personId, @giver, @amount, @email, @chargeId,
                             @donorId, @fingerprint, 'Recorded', @unknown, 'Tithely sync', @createdByUserId);";

						int giftId;
						using (MySqlCommand command = new MySqlCommand(giftSql, PrineZoDatabase.MelronorConnection, transaction))
						{
							command.Parameters.AddWithValue("@batchId", batchId);
							command.Parameters.AddWithValue("@giftType", GiftTypeTithely);
							command.Parameters.AddWithValue("@giftSource", "Tithely");
							command.Parameters.AddWithValue("@personId", import.PersonId.HasValue && import.PersonId.Value > 0 ? (object)import.PersonId.Value : DBNull.Value);
							command.Parameters.AddWithValue("@giver", TrimToNull(import.GiverName, 200) ?? "Online gift");
							command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
							command.Parameters.AddWithValue("@email", TrimToNull(import.Charge.Email, 200) ?? (object)DBNull.Value);
							command.Parameters.AddWithValue("@chargeId", chargeId.Length == 0 ? (object)DBNull.Value : chargeId);
							command.Parameters.AddWithValue("@donorId", TrimToNull(import.Charge.DonorId, 80) ?? (object)DBNull.Value);
							command.Parameters.AddWithValue("@fingerprint", import.Fingerprint.Length == 0 ? (object)DBNull.Value : import.Fingerprint);
							// A gift with an unfamiliar fund is still imported, with the flag that
							// places it on the review list.
							command.Parameters.AddWithValue("@unknown", import.UnknownFund ? 1 : 0);
							command.Parameters.AddWithValue("@createdByUserId", createdByUserId ?? (object)DBNull.Value);

							try
							{
								command.ExecuteNonQuery();
								giftId = (int)command.LastInsertedId;
							}
							catch (MySqlException exception) when (exception.Number == 1062)
							{
								// The unique index caught a charge the plan's pre-read missed; count it and
								// move on.
								skipped++;
								continue;
							}
						}

						InsertAllocations(transaction, giftId, new List<OfferingAllocationWrite>
						{
							new OfferingAllocationWrite { FundId = import.FundId, Amount = amount }
						});

						imported++;
						importedGiftIds.Add(giftId);
					}

					int reversedUpdated = 0;
					// Reversals run after the imports in the same transaction, so a charge
					// imported and reversed in one plan ends up reversed.
					foreach (TithelyPlannedReversal reversal in plan.Reversals)
					{
						const string reversalSql = @"
                        UPDATE offering_gifts
                        SET GiftStatus = @status,
                            RefundedAmount = @amount,
                            Notes = CASE
                                WHEN Notes IS NULL OR Notes = '' THEN @note
                                WHEN Notes LIKE '%Tithe.ly reversed%' THEN Notes
                                ELSE CONCAT(Notes, ' ', @note)
                            END
                        WHERE TithelyTransactionId = @id
                          AND (GiftStatus IS NULL OR GiftStatus = '' OR GiftStatus = 'Recorded');";

						using (MySqlCommand command = new MySqlCommand(reversalSql, PrineZoDatabase.MelronorConnection, transaction))
						{
							command.Parameters.AddWithValue("@status", reversal.GiftStatus);
							command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = reversal.RefundedAmount;
							command.Parameters.AddWithValue("@note", "Tithe.ly reversed this gift. It was not deleted.");
							command.Parameters.AddWithValue("@id", reversal.ChargeId);
							// Counts only rows actually changed: a charge that is not stored or is
							// already reversed adds 0.
							reversedUpdated += command.ExecuteNonQuery();
						}
					}

					transaction.Commit();

					// Close before the first-gift check, which opens its own connection.
					DisconnectFromMySqlDatabase();

					foreach (int giftId in importedGiftIds)
					{
						FirstGiftThankYouApp.Consider(giftId);
					}

					return new TithelySyncOutcome
					{
						Ok = true,
						Imported = imported,
						Skipped = skipped,
						Unmatched = plan.Unmatched,
						Reversed = reversedUpdated,
						UnknownFunds = plan.UnknownFunds,
						LastRunUtc = DateTime.UtcNow
					};
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error applying a Tithe.ly sync", exception);
				return new TithelySyncOutcome { Ok = false, Message = "Tithe.ly gifts could not be synced. Offering was not changed." };
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		private void EnsureTithelySyncState()
		{
			const string stateSql = @"
                CREATE TABLE IF NOT EXISTS tithely_sync_state (
                    StateId INT NOT NULL,
                    OrganizationId VARCHAR(80) NULL,
                    UseLive TINYINT(1) NOT NULL DEFAULT 0,
                    PracticeSample TINYINT(1) NOT NULL DEFAULT 0,
                    DesignatedMachine VARCHAR(120) NULL,
                    LastRunUtc DATETIME NULL,
                    LastSuccessUtc DATETIME NULL,
                    LastRunEtDate CHAR(10) NULL,
                    ImportedCount INT NOT NULL DEFAULT 0,
                    SkippedCount INT NOT NULL DEFAULT 0,
                    UnmatchedCount INT NOT NULL DEFAULT 0,
                    ReversedCount INT NOT NULL DEFAULT 0,
                    UnknownFundCount INT NOT NULL DEFAULT 0,
                    ConsecutiveFailures INT NOT NULL DEFAULT 0,
                    FailureNoticeSent TINYINT(1) NOT NULL DEFAULT 0,
                    LastError VARCHAR(500) NULL,
                    PRIMARY KEY (StateId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(stateSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			// INSERT IGNORE adds row 1 once; later runs leave it as it is.
			const string seedSql = "INSERT IGNORE INTO tithely_sync_state (StateId) VALUES (1);";
			using (MySqlCommand command = new MySqlCommand(seedSql, PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}
		}

		private static DateTime? ReadNullableDate(MySqlDataReader reader, string column)
		{
			int ordinal = reader.GetOrdinal(column);
			return reader.IsDBNull(ordinal) ? (DateTime?)null : reader.GetDateTime(ordinal);
		}

		// --------------------------------------------------------------------------
		// Stripe giving
		// --------------------------------------------------------------------------

		private void EnsureStripeSchema()
		{
			// Stripe columns on offering_gifts; StripeChargeId is what UpdateStripeGiftStatus
			// falls back on when an event has no known payment intent.
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", "GiftSource", "VARCHAR(20) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", "StripePaymentIntentId", "VARCHAR(80) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", "StripeChargeId", "VARCHAR(80) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "offering_gifts", "GiftStatus", "VARCHAR(24) NULL");

			// MySQL allows many NULLs under a unique index, so gifts that never touched Stripe are
			// unaffected.
			PrineZoDatabase.TryAddIndex(PrineZoDatabase.MelronorConnection, "offering_gifts", "uq_offering_gifts_stripe", "ALTER TABLE offering_gifts ADD UNIQUE INDEX uq_offering_gifts_stripe (StripePaymentIntentId)");

			// Older rows with no source take their gift type as the source; after the first run
			// the WHERE matches nothing. A failure is only logged.
			const string backfillSql = "UPDATE offering_gifts SET GiftSource = GiftType WHERE GiftSource IS NULL OR GiftSource = '';";
			using (MySqlCommand command = new MySqlCommand(backfillSql, PrineZoDatabase.MelronorConnection))
			{
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Exception exception)
				{
					SimpleFileLogger.LogError("Stripe gift source backfill failed", exception);
				}
			}

			// One row keyed 1 shared by the Stripe settings, the member-history choice and the
			// export schedule. ServiceDay and ExportDay hold DayOfWeek numbers, with 0 for Sunday.
			const string settingsSql = @"
                CREATE TABLE IF NOT EXISTS stripe_giving_settings (
                    SettingId INT NOT NULL,
                    Enabled TINYINT(1) NOT NULL DEFAULT 0,
                    WantsStripeGiving TINYINT(1) NOT NULL DEFAULT 0,
                    PromptAnswered TINYINT(1) NOT NULL DEFAULT 0,
                    ConnectedAccountId VARCHAR(40) NULL,
                    AccountantEmail VARCHAR(200) NULL,
                    ExportFormat VARCHAR(8) NOT NULL DEFAULT 'csv',
                    ServiceDay TINYINT NOT NULL DEFAULT 0,
                    ExportDay TINYINT NOT NULL DEFAULT 1,
                    LastExportDate DATE NULL,
                    UpdatedAt DATETIME NULL,
                    PRIMARY KEY (SettingId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(settingsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			// The accountant page, off by default.
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "AccountantPageEnabled", "TINYINT(1) NOT NULL DEFAULT 0");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "AccountantUsername", "VARCHAR(80) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "AccountantPasswordHash", "VARCHAR(200) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "AchEnabled", "TINYINT(1) NOT NULL DEFAULT 0");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "ConnectGrant", "VARCHAR(80) NULL");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "stripe_giving_settings", "MemberHistoryEnabled", "TINYINT(1) NULL");
			// Also adds the member-history column and the letterhead table.
			EnsureMemberGivingLetterhead();

			// One row per Stripe subscription id, unique, written by UpsertRecurring.
			const string recurringSql = @"
                CREATE TABLE IF NOT EXISTS stripe_recurring (
                    RecurringId INT NOT NULL AUTO_INCREMENT,
                    StripeSubscriptionId VARCHAR(80) NOT NULL,
                    PersonId INT NULL,
                    GiverName VARCHAR(200) NULL,
                    DonorEmail VARCHAR(200) NULL,
                    FundId INT NOT NULL,
                    Amount DECIMAL(12,2) NOT NULL,
                    IntervalUnit VARCHAR(10) NOT NULL,
                    Status VARCHAR(20) NOT NULL,
                    CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    PRIMARY KEY (RecurringId),
                    UNIQUE KEY uq_stripe_recurring_sub (StripeSubscriptionId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(recurringSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}

			// Processed webhook event ids; the primary key is what ApplyStripeEvent relies on to
			// refuse a second run of one event.
			const string eventsSql = @"
                CREATE TABLE IF NOT EXISTS stripe_webhook_events (
                    EventId VARCHAR(80) NOT NULL,
                    EventType VARCHAR(80) NOT NULL,
                    ProcessedAt DATETIME NOT NULL,
                    PRIMARY KEY (EventId)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

			using (MySqlCommand command = new MySqlCommand(eventsSql, PrineZoDatabase.MelronorConnection))
			{
				PrineZoDatabase.TryEnsureTable(command);
			}
		}

		/// <summary>
		///     Gifts between two inclusive dates, from every source.
		/// </summary>
		public List<OfferingGift> GetGiftsForRange(DateTime start, DateTime end)
		{
			// Both dates are inclusive; an end before the start simply matches no rows.
			return LoadGifts(
				"b.OfferingDate >= @start AND b.OfferingDate <= @end",
				"b.OfferingDate, g.GiftId",
				command =>
				{
					command.Parameters.AddWithValue("@start", start.Date);
					command.Parameters.AddWithValue("@end", end.Date);
				},
				"Error loading gifts for a date range"
			);
		}

		public StripeGivingSettings GetStripeGivingSettings()
		{
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return StripeGivingSettings.Defaults();
			}

			try
			{
				// No row, no connection or a read error all give the defaults.
				return ReadSettings() ?? StripeGivingSettings.Defaults();
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading Stripe giving settings", exception);
				return StripeGivingSettings.Defaults();
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public bool SaveStripeGivingSettings(StripeGivingSettings settings, out string error)
		{
			error = string.Empty;

			if (settings == null)
			{
				error = "Stripe giving settings were missing.";
				return false;
			}

			string accountId = (settings.ConnectedAccountId ?? string.Empty).Trim();
			// A non-empty account id must pass StripeConnect.IsAccountId; an empty one is allowed
			// and stored as NULL.
			if (accountId.Length > 0 && !StripeConnect.IsAccountId(accountId))
			{
				error = "The Stripe account id must start with acct_.";
				return false;
			}

			// Anything other than "pdf", in any letter case, is stored as "csv".
			string format = string.Equals(settings.ExportFormat, "pdf", StringComparison.OrdinalIgnoreCase) ? "pdf" : "csv";

			string accountantUser = (settings.AccountantUsername ?? string.Empty).Trim();

			// The accountant page cannot be turned on without a username.
			if (settings.AccountantPageEnabled && accountantUser.Length == 0)
			{
				error = "Enter a username for the accountant download page.";
				return false;
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				error = "The database connection is not available.";
				return false;
			}

			try
			{
				// The UPDATE below needs row 1 to exist, so it is inserted first if absent.
				EnsureSettingsRow();

				const string sql = @"
                    UPDATE stripe_giving_settings
                    SET Enabled = @enabled,
                        WantsStripeGiving = @wants,
                        PromptAnswered = @prompt,
                        ConnectedAccountId = @account,
                        AccountantEmail = @email,
                        ExportFormat = @format,
                        ServiceDay = @serviceDay,
                        ExportDay = @exportDay,
                        AccountantPageEnabled = @page,
                        AccountantUsername = @username,
                        AccountantPasswordHash = COALESCE(@passwordHash, AccountantPasswordHash),
                        AchEnabled = @ach,
                        ConnectGrant = COALESCE(@grant, ConnectGrant),
                        UpdatedAt = CURRENT_TIMESTAMP
                    WHERE SettingId = 1;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@enabled", settings.Enabled ? 1 : 0);
					command.Parameters.AddWithValue("@wants", settings.WantsStripeGiving ? 1 : 0);
					command.Parameters.AddWithValue("@prompt", settings.PromptAnswered ? 1 : 0);
					command.Parameters.AddWithValue("@account", accountId.Length == 0 ? (object)DBNull.Value : accountId);
					command.Parameters.AddWithValue("@email", TrimToNull(settings.AccountantEmail, 200) ?? (object)DBNull.Value);
					command.Parameters.AddWithValue("@format", format);
					command.Parameters.AddWithValue("@serviceDay", (int)settings.ServiceDay);
					command.Parameters.AddWithValue("@exportDay", (int)settings.ExportDay);
					command.Parameters.AddWithValue("@page", settings.AccountantPageEnabled ? 1 : 0);
					command.Parameters.AddWithValue("@username", accountantUser.Length == 0 ? (object)DBNull.Value : accountantUser);
					string passwordHash = (settings.AccountantPasswordHash ?? string.Empty).Trim();
					// A blank hash is sent as NULL, and COALESCE then keeps the stored hash, so a
					// save without a new password leaves the old one; the connect grant works the
					// same way.
					command.Parameters.AddWithValue("@passwordHash", passwordHash.Length == 0 ? (object)DBNull.Value : passwordHash);
					command.Parameters.AddWithValue("@ach", settings.AchEnabled ? 1 : 0);
					string grant = (settings.ConnectGrant ?? string.Empty).Trim();
					command.Parameters.AddWithValue("@grant", grant.Length == 0 ? (object)DBNull.Value : grant);
					command.ExecuteNonQuery();
				}

				return true;
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error saving Stripe giving settings", exception);
				error = "Stripe giving settings could not be saved.";
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public void MarkGivingExportSent(DateTime sentOn)
		{
			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				EnsureSettingsRow();

				const string sql = "UPDATE stripe_giving_settings SET LastExportDate = @sent WHERE SettingId = 1;";
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					// Only the date part is stored.
					command.Parameters.AddWithValue("@sent", sentOn.Date);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error recording the giving summary send", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		public List<StripeRecurringGift> ListStripeRecurring()
		{
			List<StripeRecurringGift> rows = new List<StripeRecurringGift>();

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return rows;
			}

			try
			{
				// The left join keeps schedules whose fund is gone, with an empty fund name; rows
				// are sorted by status text, then by id.
				const string sql = @"
                    SELECT r.RecurringId, r.StripeSubscriptionId, r.GiverName, r.DonorEmail, r.FundId,
                           f.Name AS FundName, r.Amount, r.IntervalUnit, r.Status
                    FROM stripe_recurring r
                    LEFT JOIN offering_funds f ON f.FundId = r.FundId
                    ORDER BY r.Status, r.RecurringId;";

				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						rows.Add(new StripeRecurringGift
						{
							RecurringId = reader.GetInt32("RecurringId"),
							SubscriptionId = ReadString(reader, "StripeSubscriptionId"),
							GiverName = ReadString(reader, "GiverName"),
							DonorEmail = ReadString(reader, "DonorEmail"),
							FundId = reader.GetInt32("FundId"),
							FundName = ReadString(reader, "FundName"),
							Amount = reader.GetDecimal("Amount"),
							IntervalUnit = ReadString(reader, "IntervalUnit"),
							Status = ReadString(reader, "Status")
						});
					}
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error loading Stripe recurring gifts", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return rows;
		}

		public void MarkStripeRecurringCanceled(string subscriptionId)
		{
			// A blank id returns before connecting; an unknown id changes nothing.
			if (string.IsNullOrWhiteSpace(subscriptionId) || !ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				return;
			}

			try
			{
				const string sql = "UPDATE stripe_recurring SET Status = 'canceled' WHERE StripeSubscriptionId = @id;";
				using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", subscriptionId.Trim());
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error marking a Stripe schedule canceled", exception);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		///     Records one normalized Stripe event inside a single transaction. The event id is stored
		///     first, and the unique index on it is what stops a run repeated by Stripe from counting
		///     anything twice. Amounts and dates are converted before this point; this only writes.
		/// </summary>
		public StripeApplyResult ApplyStripeEvent(StripeGivingEvent givingEvent)
		{
			StripeApplyResult result = new StripeApplyResult();

			// Events with no id, or marked ignore, get an error result and nothing is stored for
			// them.
			if (givingEvent == null || givingEvent.EventId.Length == 0 || givingEvent.Action == "ignore")
			{
				result.Error = "There is nothing to record.";
				return result;
			}

			// The currency check applies to record actions only, and an empty currency is
			// accepted.
			if (givingEvent.Action == "record" && givingEvent.Currency.Length > 0 && !givingEvent.Currency.Equals("usd", StringComparison.OrdinalIgnoreCase))
			{
				result.Error = "Only usd gifts are recorded.";
				return result;
			}

			DateTime giftDate;
			if (givingEvent.GiftDateUtc != DateTime.MinValue)
			{
				// The UTC time is converted to this machine's local zone and its date kept; 03:00
				// UTC on a Monday is still Sunday evening in a US time zone, so that gift lands in
				// Sunday's batch.
				DateTime local = DateTime.SpecifyKind(givingEvent.GiftDateUtc, DateTimeKind.Utc).ToLocalTime();
				giftDate = local.Date;
			}
			else
			{
				// An event with no date goes to today's local date.
				giftDate = DateTime.Today;
			}

			int batchId = 0;
			// The batch is opened before connecting because GetOrCreateBatch uses its own
			// connection; only record events with an amount and a payment intent need one.
			if (givingEvent.Action == "record" && givingEvent.AmountDollars > 0m && givingEvent.PaymentIntentId.Length > 0)
			{
				string batchError;
				batchId = GetOrCreateBatch(giftDate, null, out batchError);
				if (batchId <= 0)
				{
					result.Error = batchError.Length > 0 ? batchError : "The offering date could not be opened.";
					return result;
				}
			}

			if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
			{
				result.Error = "The database connection is not available.";
				return result;
			}

			try
			{
				// A replayed event returns here with Duplicate and Applied both set, so the caller
				// treats it as done.
				if (EventAlreadyStored(givingEvent.EventId))
				{
					result.Duplicate = true;
					result.Applied = true;
					return result;
				}

				using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
				{
					const string eventSql = "INSERT INTO stripe_webhook_events (EventId, EventType, ProcessedAt) VALUES (@id, @type, CURRENT_TIMESTAMP);";
					using (MySqlCommand command = new MySqlCommand(eventSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						// The event id row comes first in the transaction; if a later step fails,
						// it is not committed either, so a retry of the event is not mistaken for
						// a duplicate.
						command.Parameters.AddWithValue("@id", TrimToNull(givingEvent.EventId, 80));
						// When the event type is blank, the action is stored as the type.
						command.Parameters.AddWithValue("@type", TrimToNull(givingEvent.EventType, 80) ?? givingEvent.Action);

						try
						{
							command.ExecuteNonQuery();
						}
						catch (MySqlException exception) when (exception.Number == 1062)
						{
							// Lost a race with an earlier worker already running for this id.
							result.Duplicate = true;
							result.Applied = true;
							return result;
						}
					}

					if (givingEvent.Action == "record")
					{
						result.GiftId = InsertStripeGift(transaction, givingEvent, batchId, giftDate);
					}
					else
					{
						result.GiftId = UpdateStripeGiftStatus(transaction, givingEvent);
					}

					// A schedule is recorded only for record events that carry a subscription id.
					if (givingEvent.SubscriptionId.Length > 0 && givingEvent.Action == "record")
					{
						UpsertRecurring(transaction, givingEvent);
					}

					transaction.Commit();
					result.Applied = true;
				}
			}
			catch (Exception exception)
			{
				SimpleFileLogger.LogError("Error recording a Stripe gift", exception);
				result.Error = "The Stripe gift could not be saved.";
				result.Applied = false;

				return result;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			// After the connection closes and the gift is committed. A notice that fails leaves the
			// gift exactly where it was.
			if (result.Applied && result.GiftId > 0 && !result.Duplicate)
			{
				// Status updates also return a gift id, so refund and dispute events reach this
				// call as well as new gifts; duplicates do not.
				FirstGiftThankYouApp.Consider(result.GiftId);
			}

			return result;
		}

		private StripeGivingSettings ReadSettings()
		{
			const string sql = "SELECT Enabled, WantsStripeGiving, PromptAnswered, ConnectedAccountId, AccountantEmail, ExportFormat, ServiceDay, ExportDay, LastExportDate, AccountantPageEnabled, AccountantUsername, AccountantPasswordHash, AchEnabled, ConnectGrant FROM stripe_giving_settings WHERE SettingId = 1;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			using (MySqlDataReader reader = command.ExecuteReader())
			{
				if (!reader.Read())
				{
					// Null lets GetStripeGivingSettings fall back to the defaults.
					return null;
				}

				// Numbers outside DayOfWeek read as Sunday for the service day and Monday for the
				// export day.
				int serviceDay = reader.GetInt32("ServiceDay");
				int exportDay = reader.GetInt32("ExportDay");

				return new StripeGivingSettings
				{
					Enabled = ReadBool(reader, "Enabled"),
					WantsStripeGiving = ReadBool(reader, "WantsStripeGiving"),
					PromptAnswered = ReadBool(reader, "PromptAnswered"),
					ConnectedAccountId = ReadString(reader, "ConnectedAccountId"),
					AccountantEmail = ReadString(reader, "AccountantEmail"),
					ExportFormat = ReadString(reader, "ExportFormat"),
					ServiceDay = Enum.IsDefined(typeof(DayOfWeek), serviceDay) ? (DayOfWeek)serviceDay : DayOfWeek.Sunday,
					ExportDay = Enum.IsDefined(typeof(DayOfWeek), exportDay) ? (DayOfWeek)exportDay : DayOfWeek.Monday,
					LastExportDate = reader.IsDBNull(reader.GetOrdinal("LastExportDate")) ? (DateTime?)null : reader.GetDateTime("LastExportDate"),
					AccountantPageEnabled = ReadBool(reader, "AccountantPageEnabled"),
					AccountantUsername = ReadString(reader, "AccountantUsername"),
					AccountantPasswordHash = ReadString(reader, "AccountantPasswordHash"),
					AchEnabled = ReadBool(reader, "AchEnabled"),
					ConnectGrant = ReadString(reader, "ConnectGrant")
				};
			}
		}

		private void EnsureSettingsRow()
		{
			// The no-op update on a duplicate key makes this an insert-if-absent.
			const string sql = "INSERT INTO stripe_giving_settings (SettingId) VALUES (1) ON DUPLICATE KEY UPDATE SettingId = SettingId;";
			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.ExecuteNonQuery();
			}
		}

		private bool EventAlreadyStored(string eventId)
		{
			const string sql = "SELECT COUNT(*) FROM stripe_webhook_events WHERE EventId = @id;";
			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection))
			{
				command.Parameters.AddWithValue("@id", eventId);
				// ExecuteScalar returns the COUNT(*), so any stored row with this id means the
				// event was already recorded.
				return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
			}
		}

		private int InsertStripeGift(MySqlTransaction transaction, StripeGivingEvent givingEvent, int batchId, DateTime giftDate)
		{
			// Returns 0, meaning no gift, when there is no amount, no payment intent or no batch.
			if (givingEvent.AmountDollars <= 0m || givingEvent.PaymentIntentId.Length == 0 || batchId <= 0)
			{
				return 0;
			}

			// A payment intent already stored returns its gift, so a second event for the same
			// payment adds no gift.
			int existing = FindStripeGift(transaction, givingEvent.PaymentIntentId, string.Empty);
			if (existing > 0)
			{
				return existing;
			}

			// Falls back to General, then to the first fund by sort order; 0 only when no fund
			// exists, in which case the gift gets no fund line.
			int fundId = ResolveFund(transaction, givingEvent.FundId);
			int? personId;
			string memberName;
			personId = MatchPersonByEmail(transaction, givingEvent.DonorEmail, out memberName);

			// Name order: the name Stripe sent, then the matched person's name, then "Online
			// gift".
			string giverName = TrimToNull(givingEvent.GiverName, 200) ?? TrimToNull(memberName, 200) ?? "Online gift";

			const string sql = @"
                INSERT INTO offering_gifts
                    (BatchId, GiftType, GiftSource, PersonId, GiverName, Amount, DonorEmail,
                     StripePaymentIntentId, GiftStatus, Notes, CreatedByUserId)
                VALUES
                    (@batchId, @giftType, @giftSource, @personId, @giverName, @amount, @email,
                     @payment, @status, @notes, NULL);";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@batchId", batchId);
				command.Parameters.AddWithValue("@giftType", GiftTypeStripe);
				command.Parameters.AddWithValue("@giftSource", GiftSourceStripe);
				command.Parameters.AddWithValue("@personId", personId ?? (object)DBNull.Value);
				command.Parameters.AddWithValue("@giverName", giverName);
				command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = decimal.Round(givingEvent.AmountDollars, 2, MidpointRounding.AwayFromZero);
				command.Parameters.AddWithValue("@email", TrimToNull(givingEvent.DonorEmail, 200) ?? (object)DBNull.Value);
				command.Parameters.AddWithValue("@payment", TrimToNull(givingEvent.PaymentIntentId, 80));
				command.Parameters.AddWithValue("@status", GiftStatusPaid);
				command.Parameters.AddWithValue("@notes", "Stripe Checkout");

				try
				{
					command.ExecuteNonQuery();
				}
				catch (MySqlException exception) when (exception.Number == 1062)
				{
					// Another writer stored the same payment intent first; that gift's id is
					// returned instead.
					return FindStripeGift(transaction, givingEvent.PaymentIntentId, string.Empty);
				}

				int giftId = (int)command.LastInsertedId;

				// A gift with no fund gets no line, and FundLines shows it as one "Fund" line for
				// the whole amount.
				if (fundId > 0)
				{
					InsertAllocations(transaction, giftId, new List<OfferingAllocationWrite>
					{
						new OfferingAllocationWrite { FundId = fundId, Amount = decimal.Round(givingEvent.AmountDollars, 2, MidpointRounding.AwayFromZero) }
					});
				}

				return giftId;
			}
		}

		private int UpdateStripeGiftStatus(MySqlTransaction transaction, StripeGivingEvent givingEvent)
		{
			// Looks up by payment intent first, then by charge id; an unknown gift makes the event
			// a no-op with GiftId 0.
			int giftId = FindStripeGift(transaction, givingEvent.PaymentIntentId, givingEvent.ChargeId);
			if (giftId <= 0)
			{
				return 0;
			}

			bool refund = givingEvent.Action == "refund";
			// A refund also replaces the gift amount with the event's amount; other status changes
			// keep the amount.
			string sql = refund
				? "UPDATE offering_gifts SET GiftStatus = @status, Amount = @amount, StripeChargeId = COALESCE(StripeChargeId, @charge) WHERE GiftId = @id;"
				: "UPDATE offering_gifts SET GiftStatus = @status, StripeChargeId = COALESCE(StripeChargeId, @charge) WHERE GiftId = @id;";

			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@status", givingEvent.Status);
				command.Parameters.AddWithValue("@id", giftId);
				// COALESCE keeps the first charge id ever stored on the gift.
				command.Parameters.AddWithValue("@charge", TrimToNull(givingEvent.ChargeId, 80) ?? (object)DBNull.Value);

				if (refund)
				{
					command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = decimal.Round(givingEvent.AmountDollars, 2, MidpointRounding.AwayFromZero);
				}

				command.ExecuteNonQuery();

				if (refund)
				{
					// Keep the fund line in step with the gift so the statement still agrees.
					const string linesSql = "UPDATE offering_gift_allocations SET Amount = @amount WHERE GiftId = @id AND AllocationId = (SELECT AllocationId FROM (SELECT MIN(AllocationId) AS AllocationId FROM offering_gift_allocations WHERE GiftId = @id) picked);";
					using (MySqlCommand linesCommand = new MySqlCommand(linesSql, PrineZoDatabase.MelronorConnection, transaction))
					{
						linesCommand.Parameters.AddWithValue("@id", giftId);
						linesCommand.Parameters.Add("@amount", MySqlDbType.Decimal).Value = decimal.Round(givingEvent.AmountDollars, 2, MidpointRounding.AwayFromZero);
						linesCommand.ExecuteNonQuery();
					}
				}

				return giftId;
			}
		}

		private void UpsertRecurring(MySqlTransaction transaction, StripeGivingEvent givingEvent)
		{
			// ResolveFund already falls back to General and then to the first fund, so fundId is 0
			// here only when the fund table is empty.
			int fundId = ResolveFund(transaction, givingEvent.FundId);
			if (fundId <= 0)
			{
				fundId = ResolveFund(transaction, 0);
			}

			// Only week and year pass through; any other value, including blank, is stored as
			// month.
			string interval = givingEvent.IntervalUnit == "week" || givingEvent.IntervalUnit == "year" ? givingEvent.IntervalUnit : "month";

			int? personId;
			string memberName;
			personId = MatchPersonByEmail(transaction, givingEvent.DonorEmail, out memberName);

			string giverName = TrimToNull(givingEvent.GiverName, 200) ?? TrimToNull(memberName, 200) ?? "Online gift";

			const string sql = @"
                INSERT INTO stripe_recurring
                    (StripeSubscriptionId, PersonId, GiverName, DonorEmail, FundId, Amount, IntervalUnit, Status)
                VALUES
                    (@id, @personId, @giver, @email, @fundId, @amount, @interval, 'active')
                ON DUPLICATE KEY UPDATE
                    GiverName = VALUES(GiverName),
                    DonorEmail = VALUES(DonorEmail),
                    FundId = VALUES(FundId),
                    Amount = VALUES(Amount),
                    IntervalUnit = VALUES(IntervalUnit),
                    Status = 'active';";

			// On an existing subscription the row is refreshed and set active again; PersonId is
			// written only on the first insert.
			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@id", TrimToNull(givingEvent.SubscriptionId, 80));
				command.Parameters.AddWithValue("@personId", personId ?? (object)DBNull.Value);
				command.Parameters.AddWithValue("@giver", giverName);
				command.Parameters.AddWithValue("@email", TrimToNull(givingEvent.DonorEmail, 200) ?? (object)DBNull.Value);
				command.Parameters.AddWithValue("@fundId", fundId);
				// An amount of 0 or less is stored as 0.
				command.Parameters.Add("@amount", MySqlDbType.Decimal).Value = decimal.Round(givingEvent.AmountDollars > 0m ? givingEvent.AmountDollars : 0m, 2, MidpointRounding.AwayFromZero);
				command.Parameters.AddWithValue("@interval", interval);
				command.ExecuteNonQuery();
			}
		}

		private int FindStripeGift(MySqlTransaction transaction, string paymentIntentId, string chargeId)
		{
			// The payment intent wins; the charge id is tried only when the intent finds nothing
			// or is empty.
			if (paymentIntentId.Length > 0)
			{
				const string byIntent = "SELECT GiftId FROM offering_gifts WHERE StripePaymentIntentId = @id LIMIT 1;";
				using (MySqlCommand command = new MySqlCommand(byIntent, PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@id", paymentIntentId);
					object found = command.ExecuteScalar();
					if (found != null && found != DBNull.Value)
					{
						return Convert.ToInt32(found, CultureInfo.InvariantCulture);
					}
				}
			}

			if (chargeId.Length > 0)
			{
				const string byCharge = "SELECT GiftId FROM offering_gifts WHERE StripeChargeId = @id LIMIT 1;";
				using (MySqlCommand command = new MySqlCommand(byCharge, PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@id", chargeId);
					object found = command.ExecuteScalar();
					if (found != null && found != DBNull.Value)
					{
						return Convert.ToInt32(found, CultureInfo.InvariantCulture);
					}
				}
			}

			return 0;
		}

		private int ResolveFund(MySqlTransaction transaction, int fundId)
		{
			// Order tried: the requested fund if it exists, else the first fund named General by
			// id, else the first fund by sort order, else 0.
			if (fundId > 0)
			{
				const string byId = "SELECT FundId FROM offering_funds WHERE FundId = @id LIMIT 1;";
				using (MySqlCommand command = new MySqlCommand(byId, PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@id", fundId);
					object found = command.ExecuteScalar();
					if (found != null && found != DBNull.Value)
					{
						return Convert.ToInt32(found, CultureInfo.InvariantCulture);
					}
				}
			}

			const string general = "SELECT FundId FROM offering_funds WHERE Name = 'General' ORDER BY FundId LIMIT 1;";
			using (MySqlCommand command = new MySqlCommand(general, PrineZoDatabase.MelronorConnection, transaction))
			{
				object found = command.ExecuteScalar();
				if (found != null && found != DBNull.Value)
				{
					return Convert.ToInt32(found, CultureInfo.InvariantCulture);
				}
			}

			const string anyActive = "SELECT FundId FROM offering_funds ORDER BY SortOrder, FundId LIMIT 1;";
			using (MySqlCommand command = new MySqlCommand(anyActive, PrineZoDatabase.MelronorConnection, transaction))
			{
				object found = command.ExecuteScalar();
				return found == null || found == DBNull.Value ? 0 : Convert.ToInt32(found, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		///     Person matching rule: exactly one Rock person with the email. Zero or several means the
		///     gift is recorded without a person rather than guessing.
		/// </summary>
		private int? MatchPersonByEmail(MySqlTransaction transaction, string email, out string name)
		{
			name = string.Empty;
			email = (email ?? string.Empty).Trim();

			if (email.Length == 0)
			{
				return null;
			}

			// LIMIT 2 is enough to tell one match from several without reading every row.
			const string sql = "SELECT PersonId, FirstName, LastName FROM people WHERE Email = @email LIMIT 2;";
			using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
			{
				command.Parameters.AddWithValue("@email", email);

				using (MySqlDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read())
					{
						return null;
					}

					int id = reader.GetInt32("PersonId");
					// The name is cleared again below if a second row shows the email is shared.
					name = (ReadString(reader, "FirstName") + " " + ReadString(reader, "LastName")).Trim();

					if (reader.Read())
					{
						name = string.Empty;
						return null;
					}

					return id;
				}
			}
		}
	}
}
