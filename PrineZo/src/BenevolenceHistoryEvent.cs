using System;

namespace PrineZo
{
    // One step in a help request's story: submitted, decided, sent back or paid
    public sealed class BenevolenceHistoryEvent
    {
        public int EventId { get; set; }
        public int RequestId { get; set; }
        public DateTime OccurredAt { get; set; }
        /// <summary>
        /// One of the BenevolenceEvent types.
        /// </summary>
        public string EventType { get; set; } = string.Empty;
        public string ActorName { get; set; } = string.Empty;
        /// <summary>
        /// Null when the step carried no money.
        /// </summary>
        public decimal? Amount { get; set; }
        public string Note { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
        public string PayMethod { get; set; } = string.Empty;
        public string PayDetail { get; set; } = string.Empty;
    }
}
