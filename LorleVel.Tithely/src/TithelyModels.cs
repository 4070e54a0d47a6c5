/*
 * Turns one pull of settled charges into an import plan without touching a database or network,
 * and decides when scheduled syncs may run. Each charge is classified by status: a reversal needs
 * its transaction id to be already known, and a success charge is checked for duplicates, given a
 * fund and matched to a person. The sets of known ids and fingerprints grow as the loop runs, so
 * the order of charges in the list matters. A refund that appears after its own charge in the same
 * pull is honoured, but one that appears before it is skipped. The schedule helpers read every
 * time on the Eastern wall clock.
 */
using System;
using System.Collections.Generic;

namespace LorleVel.Tithely
{
    /// <summary>Summary of one sync run.</summary>
    public sealed class TithelySyncOutcome
    {
        public bool Ok { get; init; }
        public int Imported { get; init; }
        public int Skipped { get; init; }
        public int Unmatched { get; init; }
        public int Reversed { get; init; }
        public int UnknownFunds { get; init; }
        public int ConsecutiveFailures { get; init; }
        public bool NotifyAdmin { get; init; }
        public string Message { get; init; } = string.Empty;
        public DateTime? LastRunUtc { get; init; }
    }

    // ---------------------------------------------------------------------
    // HTTP surface
    // ---------------------------------------------------------------------

    /// <summary>One charges-list call result.</summary>
    public sealed class TithelyFetchResult
    {
        public bool Ok { get; init; }
        /// <summary>
        /// Defaults to an empty array rather than null, so a failed fetch still hands callers a
        /// list they can iterate.
        /// </summary>
        public IReadOnlyList<TithelyCharge> Charges { get; init; } = Array.Empty<TithelyCharge>();
        public string Error { get; init; } = string.Empty;
    }

    // ---------------------------------------------------------------------
    // Scheduled sync
    // ---------------------------------------------------------------------

    public static class TithelySchedule
    {
        /// <summary>Pull window in days — rolling, 32 days.</summary>
        public const int LookbackDays = 32;

        /// <summary>pageSize=100.</summary>
        public const int PageSize = 100;

        // Gift-level status values.
        public const string StatusRecorded = "Recorded";
        public const string StatusRefunded = "Refunded";
        /// <summary>
        /// These are the same texts the planner assigns to a planned reversal's GiftStatus.
        /// </summary>
        public const string StatusVoided = "Voided";

        /// <summary>A sync slot is 02:00-02:10 America/New_York.</summary>
        public static bool IsTimerWindow(DateTimeOffset utcNow)
        {
            // The timer window runs from 02:00:00 to 02:09:59 Eastern. For example, 07:05 UTC in
            // January converts to 02:05 EST and returns true.
            DateTime eastern = EasternTime(utcNow);
            return eastern.Hour == 2 && eastern.Minute < 10;
        }

        public static bool IsFallbackWindow(DateTimeOffset utcNow)
        {
            DateTime eastern = EasternTime(utcNow);
            // The fallback window is the next ten minutes, 02:10:00 to 02:19:59, so it never
            // overlaps the timer window.
            return eastern.Hour == 2 && eastern.Minute >= 10 && eastern.Minute < 20;
        }

        /// <summary>Eastern-date marker: each sync slot runs at most once per day.</summary>
        public static string EasternDate(DateTimeOffset utcNow)
        {
            // The date comes from the Eastern wall clock, not from UTC. At 03:00 UTC the marker is
            // still the previous Eastern day.
            return EasternTime(utcNow).ToString("yyyy-MM-dd");
        }

        /// <summary>Admin Email notice banner "on second consecutive failure."</summary>
        public static bool ShouldNotifyAdmin(int consecutiveFailures, bool noticeAlreadySent)
        {
            // True only when the count is exactly 2. Counts of 1, or of 3 and above, return false
            // even if no notice was sent.
            return consecutiveFailures == 2 && !noticeAlreadySent;
        }

        private static DateTime EasternTime(DateTimeOffset utcNow)
        {
            TimeZoneInfo zone = EasternZone();
            // ConvertTime keeps the instant and applies the zone's offset. .DateTime then drops
            // the offset and leaves the Eastern wall-clock value.
            return TimeZoneInfo.ConvertTime(utcNow, zone).DateTime;
        }

        private static TimeZoneInfo EasternZone()
        {
            // The IANA id is tried first and the Windows id second, because which naming scheme
            // FindSystemTimeZoneById accepts depends on the host's time-zone data. A failed lookup
            // just moves on to the next id.
            foreach (string id in new[] { "America/New_York", "Eastern Standard Time" })
            {
                try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
                catch (TimeZoneNotFoundException) { }
                catch (InvalidTimeZoneException) { }
            }
            // This is the last resort when neither id resolves: a fixed UTC−5 zone with no
            // daylight-saving rules.
            return TimeZoneInfo.CreateCustomTimeZone("Eastern", TimeSpan.FromHours(-5), "Eastern", "Eastern");
        }
    }

    // ---------------------------------------------------------------------
    // Pure planner
    // ---------------------------------------------------------------------

    /// <summary>A refund/void that should zero a previously-imported gift.</summary>
    public sealed class TithelyPlannedReversal
    {
        /// <summary>
        /// This is the normalized transaction id. It is emitted only when the id was already stored
        /// or was imported earlier in the same run.
        /// </summary>
        public string ChargeId { get; init; } = string.Empty;
        public string GiftStatus { get; init; } = string.Empty;   // Refunded / Voided
        /// <summary>
        /// Taken from the charge's refunded amount, falling back to its full amount and then to
        /// zero.
        /// </summary>
        public decimal RefundedAmount { get; init; }
    }

    /// <summary>
    /// The result of one planning pass. When Error is set, every other member keeps its default,
    /// because the drift gate returns a fresh plan and discards the imports and reversals gathered
    /// before it.
    /// </summary>
    public sealed class TithelySyncPlan
    {
        public IReadOnlyList<TithelyPlannedImport> Imports { get; init; } = Array.Empty<TithelyPlannedImport>();
        public IReadOnlyList<TithelyPlannedReversal> Reversals { get; init; } = Array.Empty<TithelyPlannedReversal>();
        public int Skipped { get; init; }
        public int Unmatched { get; init; }
        public int UnknownFunds { get; init; }
        // Drift gate: non-empty when the catalog had no General fund.
        public string Error { get; init; } = string.Empty;
    }

    /// <summary>
    /// Intake planning for one settled-charges pull: idempotent against
    /// existing transaction ids and fingerprints, people matching, fund
    /// bridge and reversals. No database, no network.
    /// </summary>
    public static class TithelySyncPlanner
    {
        /// <summary>Plans one intake run over settled charges.</summary>
        public static TithelySyncPlan Plan(
            IReadOnlyList<TithelyCharge> charges,
            IReadOnlyList<TithelyPersonRef> people,
            IReadOnlyCollection<string> existingTransactionIds,
            IReadOnlyCollection<string> existingFingerprints,
            IReadOnlyList<TithelyFundRef> funds)
        {
            // Null charges and people become empty lists, and null id or fingerprint collections
            // become empty sets. Null funds are absorbed by FindFundId returning null.
            charges ??= Array.Empty<TithelyCharge>();
            people ??= Array.Empty<TithelyPersonRef>();
            // Both sets compare case-insensitively and are added to during the loop. An id
            // imported earlier in this same pull therefore counts as existing for a later
            // duplicate or refund of it.
            var seen = new HashSet<string>(existingTransactionIds ?? Array.Empty<string>(),
                StringComparer.OrdinalIgnoreCase);
            var seenFps = new HashSet<string>(existingFingerprints ?? Array.Empty<string>(),
                StringComparer.OrdinalIgnoreCase);

            var imports = new List<TithelyPlannedImport>();
            var reversals = new List<TithelyPlannedReversal>();
            int skipped = 0;
            int unmatched = 0;
            int unknownFunds = 0;

            // General is looked up once, by an exact case-insensitive name. A catalog entry named
            // "General Fund" does not satisfy this lookup.
            int? generalId = FindFundId(funds, "General");

            foreach (TithelyCharge charge in charges)
            {
                string transactionId = TithelyPeopleMatch.NormalizeTransactionId(charge.ChargeId);

                // Reversals are checked before successes. A reversal needs neither a date nor a
                // positive amount.
                if (IsReversal(charge.Status))
                {
                    // Requires the earlier import; gift-level Status = Refunded/Voided.
                    if (transactionId.Length == 0 || !seen.Contains(transactionId))
                    { skipped++; continue; }
                    // Partial refunds become "Refunded" like full ones. Cancel and void statuses
                    // become "Voided" through IsVoid.
                    reversals.Add(new TithelyPlannedReversal
                    {
                        ChargeId = transactionId,
                        GiftStatus = IsVoid(charge.Status) ? "Voided" : "Refunded",
                        RefundedAmount = charge.RefundedAmount ?? charge.Amount ?? 0m,
                    });
                    continue;
                }

                // A charge is skipped unless its status is a success (an empty status counts), it
                // has a gift date and its amount is above zero. For example, a "pending" status or
                // an amount of 0 is counted as skipped.
                if (!IsSuccess(charge.Status)
                    || charge.GiftDate == null
                    || charge.Amount == null || charge.Amount.Value <= 0m)
                {
                    skipped++;
                    continue;
                }

                // The fingerprint is computed for every importable charge. It only acts as the
                // duplicate key when the transaction id is empty.
                string fingerprint = TithelyPeopleMatch.Fingerprint(
                    charge.GiftDate.Value, charge.Amount.Value, charge.Email, charge.DonorName, charge.FundName);

                // The transaction id is the duplicate key; charges without
                // one fall back to the fingerprint.
                if (transactionId.Length > 0)
                {
                    // HashSet.Add returns false when the id is present, so this one call both
                    // tests and records the id.
                    if (!seen.Add(transactionId)) { skipped++; continue; }
                }
                else if (!seenFps.Add(fingerprint)) { skipped++; continue; }

                bool unknownFund = false;
                int fundId = ResolveFund(funds, charge.FundName, generalId, out unknownFund);
                // fundId is 0 only when both the name and its " fund"-trimmed form miss and the
                // catalog has no active General fund. A run whose charges are all reversals or
                // skips never reaches this check.
                if (fundId <= 0)
                {
                    // No fund to post the gift to — drift gate.
                    return new TithelySyncPlan
                    {
                        Error = "Add a General fund before syncing Tithe.ly gifts.",
                    };
                }

                // A null person does not block the import. The gift is still planned and counted
                // as unmatched.
                int? personId = TithelyPeopleMatch.Match(charge.DonorId, charge.Email, charge.DonorName, people);
                // The giver name falls back from donor name to email, then to a fixed "Online
                // gift" label.
                string giverName = charge.DonorName.Trim();
                if (giverName.Length == 0) giverName = charge.Email.Trim();
                if (giverName.Length == 0) giverName = "Online gift";

                if (personId == null) unmatched++;
                // Unknown-fund gifts are posted to General and counted here, not dropped.
                if (unknownFund) unknownFunds++;

                imports.Add(new TithelyPlannedImport
                {
                    Charge = charge,
                    PersonId = personId,
                    GiverName = giverName,
                    FundId = fundId,
                    UnknownFund = unknownFund,
                    Fingerprint = transactionId.Length == 0 ? fingerprint : string.Empty,
                });
            }

            return new TithelySyncPlan
            {
                Imports = imports,
                Reversals = reversals,
                Skipped = skipped,
                Unmatched = unmatched,
                UnknownFunds = unknownFunds,
            };
        }

        // An empty status counts as a success; unknown statuses are neither
        // success nor reversal and are skipped.
        private static bool IsSuccess(string status)
        {
            string normalized = Normalize(status);
            // A null or whitespace-only status normalizes to empty and counts as success.
            if (normalized.Length == 0) return true;
            return normalized is "charged" or "success" or "succeeded" or "completed" or "successful"
                or "paid" or "complete" or "captured";
        }

        private static bool IsReversal(string status)
        {
            string normalized = Normalize(status);
            // Matching uses the trimmed, lower-cased text, so "REFUNDED " qualifies. Both
            // spellings of cancel are accepted.
            return normalized is "refunded" or "canceled" or "reversed" or "refund" or "voided"
                or "partially_refunded" or "partially refunded" or "partial refund"
                or "void" or "cancelled";
        }

        private static bool IsVoid(string status)
        {
            string normalized = Normalize(status);
            // This is the void subset of the reversal statuses. Every other reversal status is
            // treated as a refund.
            return normalized is "void" or "voided" or "canceled" or "cancelled";
        }

        private static string Normalize(string status)
        {
            return (status ?? string.Empty).Trim().ToLowerInvariant();
        }

        // ------------------------------------------------------------------
        // Fund bridge: maps by name onto the church's own catalog
        // and falls back to General (flagged, never dropped).
        // ------------------------------------------------------------------

        private static int ResolveFund(IReadOnlyList<TithelyFundRef> funds, string givingType,
            int? generalId, out bool unknown)
        {
            // For example, "Building Fund" with no such catalog entry has " Fund" removed and
            // "Building" is looked up. "Youth Camp" misses both lookups, so it falls back to
            // General with unknown set.
            string name = (givingType ?? string.Empty).Trim();
            int? found = FindFundId(funds, name);
            if (found != null)
            {
                unknown = false;
                return found.Value;
            }
            // "Building Fund" is a common source title for "Building".
            if (name.EndsWith(" fund", StringComparison.OrdinalIgnoreCase))
            {
                // The range [..^5] removes the five characters " fund" in whatever case they
                // appear.
                int? trimmed = FindFundId(funds, name[..^5].Trim());
                if (trimmed != null)
                {
                    unknown = false;
                    return trimmed.Value;
                }
            }
            unknown = true;
            // Returns 0 when no General fund exists. The caller treats any value of zero or below
            // as the drift gate.
            return generalId ?? 0;
        }

        private static int? FindFundId(IReadOnlyList<TithelyFundRef>? funds, string name)
        {
            if (funds == null || string.IsNullOrWhiteSpace(name)) return null;
            foreach (TithelyFundRef fund in funds)
            {
                // Inactive funds and non-positive ids are ignored. Among the rest, the first name
                // match in list order wins.
                if (fund.FundId <= 0 || !fund.IsActive) continue;
                if (fund.Name.Trim().Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return fund.FundId;
            }
            return null;
        }
    }
}
