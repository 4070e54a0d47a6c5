namespace PrineZo
{
    // One aid giving as the log shows it: the helping half of the book, who
    // got what, when, and how the church paid
    public sealed class BenevolenceAidEntry
    {
        public int AidId { get; set; }
        /// <summary>
        /// Links the giving back to the request it came from.
        /// </summary>
        public int RequestId { get; set; }
        public int RecipientPersonId { get; set; }
        public string RecipientName { get; set; } = string.Empty;
        public System.DateTime AidDate { get; set; }
        /// <summary>
        /// The money actually given, as opposed to a request's asked or approved figure.
        /// </summary>
        public decimal Amount { get; set; }
        public string HelpKind { get; set; } = string.Empty;
        public string ApproverName { get; set; } = string.Empty;
        public string FundName { get; set; } = string.Empty;
        /// <summary>
        /// One of the BenevolencePay codes, or empty when not yet recorded.
        /// </summary>
        public string PayMethod { get; set; } = string.Empty;
        public string PayDetail { get; set; } = string.Empty;
    }
}
