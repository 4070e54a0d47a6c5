namespace PrineZo
{
    // The stored status spellings of a help request (compared ordinally)
    public static class BenevolenceStatus
    {
        public const string Pending = "Pending";
        public const string Approved = "Approved";
        public const string Declined = "Declined";
        public const string NeedsInfo = "NeedsInfo";
        public const string SentBack = "SentBack";

        // A request still waiting on a decision: new, asked for more information, or sent back
        public static bool StillWaiting(string? status)
        {
            return status == Pending || status == NeedsInfo || status == SentBack;
        }
    }
}
