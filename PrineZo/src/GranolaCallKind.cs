namespace PrineZo;

/// <summary>
/// Ok is 0, so an unset kind reads as Ok.
/// </summary>
public enum GranolaCallKind
{
    Ok,
    BadKey,
    Unavailable,
    Incomplete
}
