using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>The outcome of one calendar load: whether it ran, succeeded, and what it found.</summary>
    public sealed class ClerkCalendarLoad
    {
        /// <summary>
        /// notConfigured defaults to false. Events is stored as passed and may be null.
        /// </summary>
        public ClerkCalendarLoad(
            bool attempted,
            bool ok,
            IReadOnlyList<ClerkAgendaRules.CalendarHit> events,
            bool notConfigured = false)
        {
            Attempted = attempted;
            Ok = ok;
            Events = events;
            NotConfigured = notConfigured;
        }

        public bool Attempted { get; }

        public bool Ok { get; }

        public bool NotConfigured { get; }

        public IReadOnlyList<ClerkAgendaRules.CalendarHit> Events { get; }
    }
}
