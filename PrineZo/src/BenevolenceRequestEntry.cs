using System;

namespace PrineZo
{
    // One stored help request still waiting on a decision, as the approval queue reads it
    public sealed class BenevolenceRequestEntry
    {
        public int RequestId { get; set; }
        public string Summary { get; set; } = string.Empty;
        public int RecipientPersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Kind { get; set; } = string.Empty;
        public DateTime? NeededOn { get; set; }
        public decimal AmountRequested { get; set; }
        public string Notes { get; set; } = string.Empty;
        public string Fund { get; set; } = string.Empty;
        /// <summary>
        /// Stored status spelling, such as "Pending" or "NeedsInfo".
        /// </summary>
        public string Status { get; set; } = "Pending";
        public string DecisionNote { get; set; } = string.Empty;
        public DateTime CreatedAt { get; set; }
    }
}
