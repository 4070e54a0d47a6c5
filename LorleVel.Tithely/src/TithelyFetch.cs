/*
 * Holds the inputs and outputs of a fetch: the keys and organization the client sends with each
 * request, and one charge record as TithelyChargeParser produces it.
 */
namespace LorleVel.Tithely;

public sealed class TithelyCredentials
{
    public bool Live { get; init; }
    public string PublicKey { get; init; } = string.Empty;
    public string PrivateKey { get; init; } = string.Empty;
    public string OrganizationId { get; init; } = string.Empty;
    /// <summary>
    /// All three values must hold non-whitespace text. The client checks this before any request
    /// and otherwise fails with a message asking for saved keys. Keys are trimmed when sent, so
    /// surrounding spaces do no harm.
    /// </summary>
    public bool IsComplete => !string.IsNullOrWhiteSpace(PublicKey)
                              && !string.IsNullOrWhiteSpace(PrivateKey)
                              && !string.IsNullOrWhiteSpace(OrganizationId);
}

/// <summary>One gift as Tithe.ly reports it. Money is decimal dollars; dates are UTC calendar days.</summary>
public sealed class TithelyCharge
{
    public string ChargeId { get; init; } = string.Empty;
    /// <summary>Tithe.ly charge status, for example charged or refunded.</summary>
    public string Status { get; init; } = string.Empty;
    /// <summary>
    /// The money fields are null when no listed JSON field held a readable value, which keeps a
    /// missing amount apart from zero.
    /// </summary>
    public decimal? Amount { get; init; }
    public decimal? NetAmount { get; init; }
    public decimal? Fees { get; init; }
    public decimal? RefundedAmount { get; init; }
    public DateTime? GiftDate { get; init; }
    public DateTime? DepositDate { get; init; }
    public string FundName { get; init; } = string.Empty;
    public string DonorId { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string DonorName { get; init; } = string.Empty;
    public string Currency { get; init; } = string.Empty;
    public string OrganizationId { get; init; } = string.Empty;
    public bool RecurringTransaction { get; init; }
    public bool FeesCovered { get; init; }
}
