namespace LorleVel.HostedDb;

/// <summary>
/// The three places a church can go when its 45-day trial is close to
/// ending.
/// </summary>
public static class TrialOfferLinks
{
    /// <summary>Buying the license.</summary>
    public const string License = "https://shop.example";

    /// <summary>Buying a support tier; the same page as the license.</summary>
    public const string SupportTier = "https://shop.example";

    /// <summary>The hosting page.</summary>
    public const string Hosting = "https://hosted.shop.example";
}
