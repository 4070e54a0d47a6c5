namespace PrineZo;

/// <summary>
/// What the staff member chose when a duplicate person was found.
/// </summary>
public enum DuplicateChoice
{
    /// <summary>
    /// Skip is 0, so default(DuplicateChoice) is Skip.
    /// </summary>
    Skip,
    FillBlanks,
    Overwrite,
    AddNew
}
