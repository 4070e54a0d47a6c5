using System.Collections.Generic;

namespace PrineZo
{
    // One help request as the log shows it: the request itself, any aid
    // already given out of it, and the story of how it got to that point
    public sealed class BenevolenceLogEntry
    {
        /// <summary>
        /// Zero means no stored request yet; ids are only meaningful once positive.
        /// </summary>
        public int RequestId { get; set; }
        /// <summary>
        /// Stays zero until an approval has produced an aid giving.
        /// </summary>
        public int AidId { get; set; }
        public int RecipientPersonId { get; set; }
        public string RecipientName { get; set; } = string.Empty;
        public string HelpKind { get; set; } = string.Empty;
        public System.DateTime RequestedOn { get; set; }
        public decimal AmountRequested { get; set; }
        /// <summary>
        /// Only counts as given money when the status and pay method together say it was paid out;
        /// see GivenAmount.
        /// </summary>
        public decimal AmountApproved { get; set; }
        /// <summary>
        /// Stored status spellings are compared ordinally elsewhere, so keep this exact casing.
        /// </summary>
        public string Status { get; set; } = "Pending";
        public string ApproverName { get; set; } = string.Empty;
        public string FundName { get; set; } = string.Empty;
        public string PayMethod { get; set; } = string.Empty;
        public string PayDetail { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
        /// <summary>
        /// Read-only reference; callers fill the list rather than replace it.
        /// </summary>
        public List<BenevolenceHistoryEvent> History { get; } = new List<BenevolenceHistoryEvent>();
    }
}
