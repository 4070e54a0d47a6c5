using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    // How long the trial has left. A pure calculation, so the rule can be tested
    // on its own.
    //
    // The last date seen is what stops a set-back clock undoing the trial. Even
    // turning the computer's date back does not restore a single day, because the
    // stored date that counts is the latest one, not today's.
    public static class TrialClock
    {
        public const int TrialDays = 45;

        // The number of trial days left, given the start date, the latest date
        // the app has seen, and today. Never lower than zero.
        public static int DaysRemaining( DateTime start, DateTime lastSeen, DateTime today, int trialDays = TrialDays )
        {
            // Dates are cut to the day first, so the time of day never counts as part of a used
            // day.
            start = start.Date;
            lastSeen = lastSeen.Date;
            today = today.Date;
            // A start in the future counts as no trial left rather than more than the full trial.
            if ( today < start )
                return 0;
            // The later of today and the last date seen is used, so a set-back clock still counts
            // the days already seen. Example: start 1st, last seen 20th, today 10th gives 19 used,
            // 26 left of 45.
            DateTime reference = today < lastSeen ? lastSeen : today;
            int used = (int)( reference - start ).TotalDays;
            int left = trialDays - used;
            return left < 0 ? 0 : left;
        }

        // Work out the trial from what is stored. The earliest start wins and the
        // latest day seen wins, so a copy that has been removed cannot shorten it.
        public static int Observe( DateTime today, IReadOnlyList<TrialMark> found,
                                   out DateTime start, out DateTime seen )
        {
            today = today.Date;
            if ( found == null || found.Count == 0 )
            {
                // Nothing stored means the trial starts today, giving the full 45 days.
                start = today;
                seen = today;
            }
            else
            {
                start = found.Min( mark => mark.Start.Date );
                seen = found.Max( mark => mark.Seen.Date );
                // Today moves the seen date forward but never back, so the caller can store it
                // again as the new latest date.
                if ( today > seen )
                    seen = today;
            }
            return DaysRemaining( start, seen, today, TrialDays );
        }
    }
}
