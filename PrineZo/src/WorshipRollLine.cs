namespace PrineZo
{
    /// <summary>
    /// One person on a Sunday's worship roll: a standing member of the roll, or a guest kept for
    /// one Sunday only. How is "member", "guest" or "extra".
    /// </summary>
    public sealed class WorshipRollLine
    {
        public int PersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string FamilyName { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public bool Present { get; set; }
        public bool OneSundayOnly { get; set; }
        public string How { get; set; } = string.Empty;
    }
}
