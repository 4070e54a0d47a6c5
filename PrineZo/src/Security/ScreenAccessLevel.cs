/*
 * Lists five screen access levels, numbered 0 (None) to 4 (Send).
 */
namespace PrineZo.Security;

public enum ScreenAccessLevel
{
    None,
    View,
    EmailPrint,
    CreateEdit,
    Send
}
