/*
 * Lists three idle kinds; None is 0 and the default value.
 */
namespace PrineZo.Security;

public enum IdleKind
{
    None,
    Kiosk,
    Office
}
