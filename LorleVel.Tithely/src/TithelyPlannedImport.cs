/*
 * Plain records for the people and funds a charge can be matched against, and for the result of
 * pairing one charge with them.
 */
namespace LorleVel.Tithely;

public sealed class TithelyPersonRef
{
    public int PersonId { get; init; }
    public string Email { get; init; } = string.Empty;
    public string TithelyDonorEmail { get; init; } = string.Empty;
    public string TithelyDonorId { get; init; } = string.Empty;
    public string FirstName { get; init; } = string.Empty;
    public string PreferredName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
}

public sealed class TithelyFundRef
{
    public int FundId { get; init; }
    public string Name { get; init; } = string.Empty;
    /// <summary>
    /// A fund counts as active unless the creator sets otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// A single Tithe.ly charge mapped onto a person and a fund.
/// </summary>
public sealed class TithelyPlannedImport
{
    /// <summary>
    /// Nullable, so a planned import may carry no person, while FundId is always a value.
    /// </summary>
    public int? PersonId { get; init; }
    public int FundId { get; init; }
    public bool UnknownFund { get; init; }
    /// <summary>
    /// Defaults to an empty charge rather than null.
    /// </summary>
    public TithelyCharge Charge { get; init; } = new();
    public string GiverName { get; init; } = string.Empty;
    public string Fingerprint { get; init; } = string.Empty;
}
