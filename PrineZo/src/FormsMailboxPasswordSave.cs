namespace PrineZo;

/// <summary>
/// Kept is 0, so an unset result reads as Kept.
/// </summary>
public enum FormsMailboxPasswordSave
{
    Kept,
    Stored,
    StoreFailed
}
