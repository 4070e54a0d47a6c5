namespace PrineZo;

/// <summary>
/// NoClick is 0 and is the default audience.
/// </summary>
public enum EmailResendAudience
{
    /// <summary>Every recipient we sent to that never clicked anything.</summary>
    NoClick,
    /// <summary>Every recipient that was never reported opened.</summary>
    NoOpen
}
