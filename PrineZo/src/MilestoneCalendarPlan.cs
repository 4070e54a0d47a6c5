using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    /// <summary>Decides how a milestone event is saved, without Google and without SQL.</summary>
    public static class MilestoneCalendarPlan
    {
        /// <summary>
        /// The three outcomes of a room check, from free to blocked.
        /// </summary>
        public enum ConflictDecision
        {
            Proceed,
            AskAboutPending,
            BlockedByApproved
        }

        /// <summary>A room is asked about only when one is chosen. Anywhere else makes none.</summary>
        public static bool NeedsRoomCheck(bool offCampus, int? facilityId)
        {
            return !offCampus && facilityId.HasValue && facilityId.Value > 0;
        }

        /// <summary>An approved room is never taken over. A pending one may wait for
        /// confirmation instead.</summary>
        public static ConflictDecision Decide(IEnumerable<string> statuses)
        {
            // Both flags are gathered over every status before deciding, so one approved row wins
            // over any number of pending ones, whatever their order.
            bool approved = false, pending = false;
            // A null list counts as no conflicts and yields Proceed. Statuses other than Approved
            // and Pending, such as Cancelled, are ignored.
            foreach (string raw in statuses ?? Enumerable.Empty<string>())
            {
                if (string.Equals(raw, "Approved", StringComparison.OrdinalIgnoreCase)) approved = true;
                else if (string.Equals(raw, "Pending", StringComparison.OrdinalIgnoreCase)) pending = true;
            }
            if (approved) return ConflictDecision.BlockedByApproved;
            if (pending) return ConflictDecision.AskAboutPending;
            return ConflictDecision.Proceed;
        }

        /// <summary>
        /// Publishing follows only the milestone's own checkbox. The room reservation's
        /// ShowOnPublicCalendar uses the same value.
        /// </summary>
        public static bool PublishesToPublicWebsite(bool publishToPublicCalendar)
        {
            return publishToPublicCalendar;
        }
    }
}
