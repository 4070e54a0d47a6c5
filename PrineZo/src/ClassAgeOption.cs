namespace PrineZo
{
    /// <summary>
    /// One class as the age suggestion sees it. Age limits are inclusive and null when open;
    /// a grade range (SchoolGrade names) takes the place of ages when set. Room, Teachers and
    /// Meetings are the display lines shown beside a suggestion.
    /// </summary>
    public readonly record struct ClassAgeOption(
        int Id, string Name, int? AgeMin, int? AgeMax, bool Active,
        string Room, string Teachers, string GradeMin, string GradeMax, string Meetings);
}
