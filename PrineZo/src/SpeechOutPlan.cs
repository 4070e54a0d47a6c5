namespace PrineZo;

/// <summary>How the announcements are spoken.</summary>
public static class SpeechOutPlan
{
    /// <summary>
    /// Works out how an announcement is spoken, from the saved voice choice, the
    /// key, and the chosen provider. Kept free of Windows and network calls so the
    /// three cases and the one notice per situation can be tested.
    /// </summary>
    /// <remarks>
    /// No saved choice, or the downloaded voice program, speaks through the
    /// downloaded voice. Any choice other than the AI provider speaks through
    /// Windows. The AI provider speaks only when a key is saved and the provider
    /// can speak; otherwise Windows speaks and a notice says why.
    /// </remarks>
    public static Choice Choose(string? savedEngine, bool keyPresent, bool providerSpeaks)
    {
        // An empty choice means the downloaded voice, and its failures may still fall back to
        // Windows.
        if (string.IsNullOrWhiteSpace(savedEngine)
            || VoiceProgramLocation.IsSelectedEngine(savedEngine))
        {
            return new Choice
            {
                UsePiper = true,
                FallBackAfterFailure = true,
            };
        }

        // Every engine that does not normalize to "provider" speaks through Windows with no
        // notice.
        if (DictationEngines.Normalize(savedEngine) != "provider")
        {
            return new Choice();
        }

        if (!keyPresent)
        {
            // A missing key is checked before whether the provider speaks, so a user with no key
            // always sees the key notice.
            return new Choice { Notice = NoKeyNotice };
        }

        if (!providerSpeaks)
        {
            return new Choice { Notice = ProviderGapNotice };
        }

        // Only this path and the downloaded-voice path set FallBackAfterFailure; plain Windows
        // speech has nothing further to fall back to.
        return new Choice
        {
            UseProvider = true,
            FallBackAfterFailure = true,
        };
    }

    public sealed class Choice
    {
        public bool UseProvider { get; init; }

        public bool UsePiper { get; init; }

        /// <summary>
        /// Empty means nothing to tell the user; ExplainOnce ignores blank notices.
        /// </summary>
        public string Notice { get; init; } = string.Empty;

        public bool FallBackAfterFailure { get; init; }
    }

    /// <summary>No key and no provider account to speak with.</summary>
    public const string NoKeyNotice =
        "No API key is saved, so LorleVel™ is using Windows speech for announcements. Add a key on App Settings, AI Services, if you want the selected AI provider to speak. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>The chosen provider does not speak.</summary>
    public const string ProviderGapNotice =
        "The selected AI provider does not speak, so LorleVel™ is using Windows speech for announcements. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>The key was rejected or the call failed.</summary>
    public const string CallFailedNotice =
        "The AI provider could not speak that announcement, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>
    /// Named rather than edited into the announcement, so the caller can say it
    /// once per announcement instead of once per part.
    /// </summary>
    public const string PiperNotReadyNotice =
        "The downloaded voice is not ready on this computer, so LorleVel™ is using Windows speech. Pick a voice on Voice Support, or download the voice program there.";
}
