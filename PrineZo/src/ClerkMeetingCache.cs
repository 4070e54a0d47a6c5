using System.Collections.Generic;
using PrineZo.Database;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Meeting data that the meetings screen loads together.
    /// </summary>
    public sealed class ClerkMeetingCache
    {
        /// <summary>
        /// Every list here is filled by a method that returns empty rather than null on failure.
        /// </summary>
        public List<ClerkMeetingRow> Meetings;
        public List<ClerkMeetingTypeRow> Types;
        /// <summary>
        /// Keyed by meeting type id.
        /// </summary>
        public Dictionary<int, string> CalendarWords;
        public List<string> DismissedEventKeys;
        public List<string> CalendarEventKeys;
    }
}
