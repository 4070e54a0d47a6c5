namespace PrineZo;

/// <summary>
/// One fund name and amount read from an envelope or check.
/// </summary>
public sealed class OfferingOcrFundLine
{
    public string FundName { get; init; } = string.Empty;
    public decimal Amount { get; init; }
}

/// <summary>
/// Suggestions read from a scanned check or envelope; the string and list properties default to
/// empty, never null.
/// </summary>
public sealed class OfferingOcrResult
{
    public bool Read { get; init; }
    /// <summary>
    /// Null when no amount was suggested.
    /// </summary>
    public decimal? SuggestedAmount { get; init; }
    public string RawText { get; init; } = string.Empty;
    public string SuggestedName { get; init; } = string.Empty;
    public IReadOnlyList<string> SuggestedNames { get; init; } = Array.Empty<string>();
    public string SuggestedCheckNumber { get; init; } = string.Empty;
    public IReadOnlyList<OfferingOcrFundLine> SuggestedFunds { get; init; } = Array.Empty<OfferingOcrFundLine>();
    public string Message { get; init; } = string.Empty;
}
