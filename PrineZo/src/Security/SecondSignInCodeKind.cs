/*
 * Lists five second sign-in code kinds; None is 0 and the default.
 */
namespace PrineZo.Security;

public enum SecondSignInCodeKind
{
    None,
    Totp,
    Recovery,
    Text,
    Email
}
