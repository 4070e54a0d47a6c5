/*
 * Lists three sign-in places; App is 0 and the default value.
 */
namespace PrineZo.Security;

public enum SignInPlace
{
    App,
    Website,
    Kiosk
}
