namespace PrineZo
{
    /// <summary>
    /// The result of asking what to show for an event line at send time.
    /// </summary>
    public sealed class AnnouncementEventDecision
    {
        /// <summary>Nothing is to be shown.</summary>
        public bool Clear { get; init; }
        /// <summary>The event slide to show, if any.</summary>
        public UpcomingEventSlide Event { get; init; }
        /// <summary>The title that was read. Empty when nothing was read.</summary>
        public string FoundTitle { get; init; } = string.Empty;
        /// <summary>The date that was read. Empty when nothing was read.</summary>
        public string FoundDate { get; init; } = string.Empty;
        /// <summary>The time that was read. Empty when nothing was read.</summary>
        public string FoundTime { get; init; } = string.Empty;
    }
}
