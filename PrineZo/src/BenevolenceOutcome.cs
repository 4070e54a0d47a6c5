namespace PrineZo
{
    // A review decision worked out by BenevolenceRules.Decide before anything is written
    public sealed class BenevolenceOutcome
    {
        /// <summary>
        /// The key of the failing input ("amount", "note", "action"), or empty when the decision stands.
        /// </summary>
        public string Error { get; set; } = string.Empty;
        public bool Ok => Error.Length == 0;
        public string Status { get; set; } = string.Empty;
        public decimal Amount { get; set; }
        public string Note { get; set; } = string.Empty;
        /// <summary>
        /// An approval gives out aid, so it also writes an aid row.
        /// </summary>
        public bool CreatesAid { get; set; }
    }
}
