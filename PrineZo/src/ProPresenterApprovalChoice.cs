namespace PrineZo;

/// <summary>
/// One selectable approval method: the code handed back to the caller and
/// the caption shown in the list.
/// </summary>
internal sealed class ProPresenterApprovalChoice
{
    /// <summary>
    /// Code is returned to the caller; Caption is the only text the list displays, through
    /// ToString.
    /// </summary>
    public ProPresenterApprovalChoice(string code, string caption)
    {
        Code = code;
        Caption = caption;
    }

    public string Code { get; }

    public string Caption { get; }

    public override string ToString() => Caption;
}
