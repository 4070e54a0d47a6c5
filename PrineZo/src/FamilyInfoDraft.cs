namespace PrineZo
{
    /// <summary>
    /// One family attendance info request, as the e-mail body carries it (see
    /// <see cref="FamilyInfoRules.MailBody"/>). Text fields are never null.
    /// </summary>
    public sealed class FamilyInfoDraft
    {
        public string Kind { get; set; } = string.Empty;
        public int FamilyId { get; set; }
        public int PersonId { get; set; }
        public int RequestId { get; set; }
        public int ChildPersonId { get; set; }
        public int PickupId { get; set; }
        public string First { get; set; } = string.Empty;
        public string Last { get; set; } = string.Empty;
        public string Preferred { get; set; } = string.Empty;

        /// <summary>yyyy-MM-dd, or empty.</summary>
        public string BirthDate { get; set; } = string.Empty;
        public string Allergies { get; set; } = string.Empty;
        public string Medical { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Relationship { get; set; } = string.Empty;
        public string Child { get; set; } = string.Empty;
        public string PickupName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
