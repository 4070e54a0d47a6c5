/*
 * Holds the fixed USD prices in cents for each license kind, plus the configured price ids that
 * mark each kind at checkout. CentsFor gives 4900 for RenewalTier1, 9900 for RenewalTier2, and
 * 9900 for New or any other kind.
 */
namespace LorleVel.HostedDb;

public sealed class AppLicensePrices
{
    public const int NewCents = 9900;
    public const int RenewalTier1Cents = 4900;
    public const int RenewalTier2Cents = 9900;

    /// <summary>
    /// An empty id means this kind can only be matched by its product name, because empty ids are
    /// skipped when matching.
    /// </summary>
    public string NewLicensePriceId { get; init; } = string.Empty;

    public string RenewalTier1PriceId { get; init; } = string.Empty;

    public string RenewalTier2PriceId { get; init; } = string.Empty;

    public static int CentsFor(AppLicenseKind kind)
    {
        return kind switch
        {
            AppLicenseKind.RenewalTier1 => RenewalTier1Cents,
            AppLicenseKind.RenewalTier2 => RenewalTier2Cents,
            _ => NewCents,
        };
    }
}

public sealed class AppLicenseOrder
{
    public string SessionId { get; init; } = string.Empty;

    public string EventId { get; init; } = string.Empty;

    public AppLicenseKind Kind { get; init; }

    public string Church { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    public string ContactName { get; init; } = string.Empty;

    public string Language { get; init; } = "en";

    public string SupportNumber { get; init; } = string.Empty;

    public bool Paid { get; init; }
}

/// <summary>
/// Order is null for NotLicense. Reason is empty except for Refused.
/// </summary>
public sealed record AppLicenseRead(AppLicenseReadKind Kind, AppLicenseOrder? Order, string Reason);
