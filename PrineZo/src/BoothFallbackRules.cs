namespace PrineZo;

/// <summary>What to do when the booth goes down.</summary>
public readonly record struct BoothFallbackAction(bool AlertStaff, bool ShowStageMessage);

public static class BoothFallbackRules
{
    /// <summary>
    /// Staff are alerted when either the booth watch or the fallback is on;
    /// the stage message is shown only when the fallback is on.
    /// </summary>
    public static BoothFallbackAction OnDown(bool boothWatchEnabled, bool fallbackEnabled)
    {
        // Example: watch on and fallback off alerts staff but shows no stage message.
        return new BoothFallbackAction(boothWatchEnabled || fallbackEnabled, fallbackEnabled);
    }
}
