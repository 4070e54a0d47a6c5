using System;

namespace PrineZo
{
    /// <summary>One stored copy of the trial mark: the day the trial started and the latest day
    /// the program was seen running (see <see cref="TrialClock.Observe"/>).</summary>
    public readonly struct TrialMark
    {
        public TrialMark(DateTime start, DateTime seen)
        {
            Start = start;
            Seen = seen;
        }

        public DateTime Start { get; }
        public DateTime Seen { get; }
    }
}
