using System.Globalization;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Speech-to-text for auto-follow, through the provider the settings name.
/// Keeping the decision and the call here means the same words come out wherever
/// the toggle is flipped.
/// </summary>
public static class PresenterFollowSpeech
{
    /// <summary>
    /// What the app will do if asked, decided before anyone asks — so the pastor finds
    /// out in the control bar, not by watching nothing come back.
    /// </summary>
    public readonly struct Choice
    {
        /// <summary>
        /// True only when the engine is "provider", a key is present, and the provider can
        /// transcribe.
        /// </summary>
        public bool Ready { get; init; }

        /// <summary>The reason, as a string key, when <see cref="Ready"/> is false — or the hint that speech is available, when it is.</summary>
        public string MessageKey { get; init; }

        /// <summary>
        /// When true, Sentence formats the provider's display name into the message.
        /// </summary>
        public bool NamesProvider { get; init; }
    }

    public static Choice Decide(string dictationEngine, bool keyPresent, bool canTranscribe)
    {
        // The checks run in a fixed order. The first missing requirement is the one reported, and
        // the engine is checked before the key.
        if (!string.Equals(DictationEngines.Normalize(dictationEngine), "provider", StringComparison.Ordinal))
        {
            return new Choice { MessageKey = "Presenter_AutoFollowNeedProvider" };
        }

        if (!keyPresent)
        {
            return new Choice { MessageKey = "Presenter_AutoFollowNeedKey", NamesProvider = true };
        }

        if (!canTranscribe)
        {
            return new Choice { MessageKey = "Presenter_AutoFollowProviderCannot", NamesProvider = true };
        }

        return new Choice { Ready = true, MessageKey = "Presenter_AutoFollowUses", NamesProvider = true };
    }

    public static (Choice Choice, IAiProvider Provider, string Key) Current()
    {
        IAiProvider provider = AiProviderCatalog.Active();
        string key = XaiApiKeyStore.ReadProviderKey(provider.Id);
        // An empty key counts as absent.
        Choice choice = Decide(XaiApiKeyStore.ReadDictationEngine(), key.Length > 0, provider.Supports(AiCapability.SpeechToText));
        return (choice, provider, key);
    }

    /// <summary>What to say when asked — the fix, or the thing it waits on, with the provider's name in it.</summary>
    public static string Sentence(Choice choice, string providerName)
    {
        // A default Choice has no key, so it is shown as a cloud failure rather than as a blank
        // string.
        string sentence = Strings.Get(string.IsNullOrEmpty(choice.MessageKey) ? "Presenter_AutoFollowCloudFailed" : choice.MessageKey);
        return choice.NamesProvider ? string.Format(CultureInfo.CurrentCulture, sentence, providerName ?? string.Empty) : sentence;
    }

    public static string CurrentSentence()
    {
        var (choice, provider, _) = Current();
        return Sentence(choice, provider.DisplayName);
    }

    /// <summary>
    /// Whether a buffer is too short or too quiet to be worth sending.
    /// </summary>
    public static bool HeardNothing(byte[]? pcm)
    {
        // 1600 bytes is 800 16-bit samples, which is 50 ms at 16 kHz mono.
        if (pcm is null || pcm.Length < 1600)
        {
            return true;
        }

        // A level that rounds to 0% means RMS under 40, which is treated as silence.
        return PresenterAudioLevel.Percent(pcm, pcm.Length) == 0;
    }

    /// <summary>
    /// Turns a length of speech into words through the provider the settings name,
    /// or false with what the pastor should do about it. The configuration is read
    /// here, not assumed.
    /// </summary>
    public static async Task<(bool Ok, string Heard, string Problem)> TranscribeAsync(byte[] wav)
    {
        var (choice, provider, key) = Current();
        if (!choice.Ready)
        {
            return (false, string.Empty, Sentence(choice, provider.DisplayName));
        }

        // xai goes through its own client, which reports its own problem text; this catch block
        // does not cover it.
        if (string.Equals(provider.Id, "xai", StringComparison.OrdinalIgnoreCase))
        {
            return await XaiSpeechClient.TranscribeReportedAsync(key, wav).ConfigureAwait(false);
        }

        try
        {
            string? heard = await provider.TranscribeAsync(key, wav ?? Array.Empty<byte>()).ConfigureAwait(false);
            // A null reply from the provider counts as a failure. Empty text counts as a success
            // that heard nothing.
            return heard is null
                ? (false, string.Empty, Strings.Get("Presenter_AutoFollowCloudFailed"))
                : (true, heard.Trim(), string.Empty);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Auto-follow speech did not answer.", ex);
            return (false, string.Empty, Strings.Get("Presenter_AutoFollowCloudFailed"));
        }
    }
}
