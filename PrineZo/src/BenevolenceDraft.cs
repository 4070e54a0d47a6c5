using System;

namespace PrineZo
{
    // One help request as it is being written, in the app or read back from the
    // website's message, before it is stored
    public sealed class BenevolenceDraft
    {
        /// <summary>
        /// Zero when the request is not linked to a known person.
        /// </summary>
        public int RecipientPersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        /// <summary>
        /// One of the BenevolenceKind codes.
        /// </summary>
        public string Kind { get; set; } = string.Empty;
        public DateTime? NeededOn { get; set; }
        public decimal Amount { get; set; }
        public string Notes { get; set; } = string.Empty;
        public string Fund { get; set; } = string.Empty;
        /// <summary>
        /// BenevolenceRules.SourceStaff or SourceWebsite.
        /// </summary>
        public string Source { get; set; } = string.Empty;
    }
}
