/*
 * Lowercase string keys for filtering background checks by expiry, from all to undated.
 */
namespace PrineZo;

public static class BackgroundCheckExpiryFilter
{
    public const string All = "all";
    public const string Expired = "expired";
    public const string Expiring = "expiring";
    public const string Dated = "dated";
    public const string Undated = "undated";
}
