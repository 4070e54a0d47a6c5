/*
 * Lists three second sign-in actions; Allow is 0 and the default.
 */
namespace PrineZo.Security;

public enum SecondSignInAction
{
    Allow,
    AskForCode,
    MustSetUp
}
