namespace PrineZo
{
    // Event rows recorded against a help request: the relief story that
    // leaves something behind, not a to-do list that disappears.
    public static class BenevolenceEvent
    {
        public const string Submitted = "submitted";
        public const string Approved = "approved";
        public const string Declined = "declined";
        public const string Info = "info";
        public const string SentBack = "sentback";
        public const string Paid = "paid";

        // The event row that reflects a review outcome; empty for any status
        // with no action behind it (taking one up, or an old record)
        public static string ForStatus(string status)
        {
            // Matching is ordinal and case-sensitive, so only these exact stored spellings produce
            // an event; "approved" in lower case yields empty.
            if (string.Equals(status, "Approved", System.StringComparison.Ordinal)) return Approved;
            if (string.Equals(status, "Declined", System.StringComparison.Ordinal)) return Declined;
            if (string.Equals(status, "NeedsInfo", System.StringComparison.Ordinal)) return Info;
            if (string.Equals(status, "SentBack", System.StringComparison.Ordinal)) return SentBack;
            // Callers must treat empty as "write no event row", not as an event type.
            return string.Empty;
        }
    }
}
