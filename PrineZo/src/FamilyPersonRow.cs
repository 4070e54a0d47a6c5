namespace PrineZo
{
    /// <summary>
    /// One person's names and household, as the family matcher compares them. Missing ids read as
    /// 0 and missing names as empty text.
    /// </summary>
    public sealed class FamilyPersonRow
    {
        public int PersonId { get; init; }
        public int FamilyId { get; init; }
        public string First { get; init; } = string.Empty;
        public string Last { get; init; } = string.Empty;
        public string Preferred { get; init; } = string.Empty;
    }
}
