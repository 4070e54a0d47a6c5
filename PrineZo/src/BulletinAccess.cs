/*
 * The single module key, "Bulletin", under which bulletin access is named.
 */
namespace PrineZo;

public static class BulletinAccess
{
    public const string ModuleKey = "Bulletin";
}
