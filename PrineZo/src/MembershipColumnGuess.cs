/*
 * Holds one guess at which membership field a CSV column maps to, with a confidence level, a
 * reason and a sample value; Hint joins the level and reason into one display string.
 */
namespace PrineZo;

public sealed class MembershipColumnGuess
{
    public string Header { get; init; } = string.Empty;
    public MembershipField Field { get; init; }
    public MembershipGuessConfidence Confidence { get; init; }
    public string Reason { get; init; } = string.Empty;
    public string SampleText { get; init; } = string.Empty;

    public string Hint
    {
        get
        {
            string level = Confidence switch
            {
                MembershipGuessConfidence.High => "High",
                MembershipGuessConfidence.Medium => "Medium",
                MembershipGuessConfidence.Low => "Low",
                _ => string.Empty,
            };
            // An unknown confidence gives just Reason, an empty Reason gives just the level, and
            // otherwise both are joined, for example "High - matched header".
            return level.Length == 0 ? Reason : Reason.Length == 0 ? level : level + " - " + Reason;
        }
    }
}
