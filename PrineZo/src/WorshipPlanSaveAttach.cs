namespace PrineZo
{
    /// <summary>
    /// Write-time policy for the one-plan-per-service rule: what a write does
    /// when it meets a plan that already occupies its service, the locking
    /// read of that service, the pure decision, and the narrow retry
    /// classification the save loop uses.
    /// </summary>
    public static class WorshipPlanSaveAttach
    {
        /// <summary>
        /// MySQL server error numbers: 1062 duplicate entry, 1213 deadlock, 1205 lock wait timeout.
        /// The retry checks compare against these exactly.
        /// </summary>
        public const int DuplicateKeyNumber = 1062;
        public const int DeadlockNumber = 1213;
        public const int LockWaitNumber = 1205;

        /// <summary>
        /// Locking read of the plan that holds a service (date and name).
        /// </summary>
        public const string LockService =
            "SELECT plan_id, revision FROM worship_plans "
            + "WHERE service_date = @day AND service_name = @name FOR UPDATE";

        /// <summary>What a save should do, decided before it writes.</summary>
        public enum Kind
        {
            /// <summary>No plan holds the service: insert a new row.</summary>
            Insert,
            /// <summary>Update the keyed plan in place.</summary>
            Update,
            /// <summary>
            /// The service is occupied and the write must not proceed
            /// silently — the caller asks the user (a conflict).
            /// </summary>
            Conflict
        }

        /// <summary>
        /// Why a <see cref="Kind.Conflict"/> block occurred, so the caller can
        /// report the right message: a newer revision left elsewhere, or the
        /// service being held by a different plan.
        /// </summary>
        public enum Reason
        {
            /// <summary>
            /// None is returned for any non-conflict kind, so a caller can switch on the reason
            /// without checking the kind first.
            /// </summary>
            None,
            NewerRevision,
            ServiceOwned
        }

        /// <summary>
        /// The result of <see cref="Decide"/>: the chosen operation and the
        /// effective plan and revision to write.  For an adoption the effective
        /// revision and the kept plan id come from the existing holder, not the
        /// in-memory plan.
        /// </summary>
        public readonly record struct Choice(Kind Kind, int PlanId, bool AdoptRevision, int Revision);

        /// <summary>
        /// Choose the save action for one write, given what the lock-held probe
        /// found:
        /// <para>
        /// - no holder: insert (revision 0) when no plan id is given, otherwise
        /// update the given plan;
        /// </para>
        /// <para>
        /// - holder with a *different* planId and not forced: a conflict — the
        /// service is owned by that other plan;
        /// </para>
        /// <para>
        /// - otherwise: update the holder.  A write with neither a plan id nor
        /// a revision adopts the holder's revision; any other write is a
        /// conflict when the holder's revision is newer than the expected
        /// baseline and it is not forced.
        /// </para>
        /// </summary>
        public static Choice Decide(
            int planId,
            int localRevision,
            int existingPlanId,
            int existingRevision,
            bool force)
        {
            // A holder id of zero or below means the probe found no row. The in-memory plan then
            // decides between insert and update with its own revision.
            if (existingPlanId <= 0)
            {
                // An insert always carries plan id 0 and revision 0; the database assigns the real
                // id.
                return planId <= 0
                    ? new Choice(Kind.Insert, 0, false, 0)
                    : new Choice(Kind.Update, planId, false, localRevision);
            }

            // A write without a plan id (0 or negative) is never the same owner, even when the
            // holder id is also non-positive.
            bool sameOwner = planId > 0 && planId == existingPlanId;

            // The service is held by a different plan and this write is not the
            // owner; unless forced, surface it as a conflict.
            if (planId > 0 && !sameOwner && !force)
                return new Choice(Kind.Conflict, existingPlanId, false, localRevision);

            // A write with neither plan id nor revision adopts the holder's
            // revision outright.
            int expected = localRevision;
            // Only a write with neither a plan id nor a revision adopts. A write with a revision
            // but no plan id keeps its own revision and is checked against the holder.
            bool adopt = false;
            if (planId <= 0 && localRevision <= 0)
            {
                expected = existingRevision;
                adopt = true;
            }
            // An expected revision of 0 falls back to the holder's revision, so the guard below
            // cannot trip. Example: expected 0, holder 5 gives baseline 5, and the write updates.
            int baseline = expected > 0 ? expected : existingRevision;

            // Revert guard: the holder is at a newer revision than this write
            // expected, and the caller did not force — something else advanced
            // the plan, so updating would clobber work the user did not see.
            // Surface it instead.
            if (!force && existingRevision > baseline)
                return new Choice(Kind.Conflict, existingPlanId, false, expected);

            // With force set, this line is reached even when a different plan holds the service.
            // The update then targets the holder's id, not the caller's.
            return new Choice(Kind.Update, existingPlanId, adopt, expected);
        }

        /// <summary>
        /// Whether an insert/update failure is a duplicate key naming the
        /// service pair — the loser of the service race — so the sequence
        /// should re-probe and retry rather than fail.
        /// </summary>
        public static bool IsServiceDuplicate(int errorNumber, string message)
        {
            // The constraint name is matched in the error text, so a duplicate on any other unique
            // key still fails and is not retried. A null message counts as no match.
            if (errorNumber != DuplicateKeyNumber) return false;
            return (message ?? string.Empty)
                .Contains("worship_plan_service", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A locking read contends with the owner's transaction either by
        /// returning deadlock (1213) or by lock-wait timeout (1205).  Both mean
        /// re-probe and retry.
        /// </summary>
        public static bool IsRetryableLock(int errorNumber)
        {
            // Both codes come from contention on the FOR UPDATE read, so a fresh probe inside a
            // new attempt can succeed.
            return errorNumber == DeadlockNumber || errorNumber == LockWaitNumber;
        }

        /// <summary>
        /// Retry on the lock contentions above, or on a duplicate key naming
        /// the service pair.
        /// </summary>
        public static bool ShouldRetry(int errorNumber, string message)
        {
            return IsRetryableLock(errorNumber)
                   || IsServiceDuplicate(errorNumber, message);
        }

        /// <summary>Why a conflict block happened, to pick the message.</summary>
        public static Reason ReasonOf(int planId, int blockingPlanId, Kind kind)
        {
            if (kind != Kind.Conflict) return Reason.None;
            // A non-positive id on either side reads as a revision conflict, because ownership
            // cannot be shown without two real ids.
            return planId > 0 && blockingPlanId > 0 && planId != blockingPlanId
                ? Reason.ServiceOwned
                : Reason.NewerRevision;
        }
    }
}
