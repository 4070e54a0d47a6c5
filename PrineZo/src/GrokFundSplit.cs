namespace PrineZo;

/// <summary>
/// One line of a Grok-read offering statement: this much went to this fund.
/// </summary>
public sealed class GrokFundSplit
{
    /// <summary>
    /// Defaults to empty rather than null when no fund name is set.
    /// </summary>
    public string Fund { get; init; } = string.Empty;
    public decimal Amount { get; init; }
}
