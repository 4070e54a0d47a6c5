/*
 * Lists four first-admin states; HasUsers is 0, so it is the default.
 */
namespace PrineZo.Security;

public enum FirstAdminState
{
    HasUsers,
    ThisPc,
    OtherPc,
    Unknown
}
