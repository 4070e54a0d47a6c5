namespace PrineZo
{
    /// <summary>How many times one person was marked present at worship over a date range.</summary>
    public class WorshipPresentTotal
    {
        public int PersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string FamilyName { get; set; } = string.Empty;
        public int PresentCount { get; set; }
    }
}
