using System.Globalization;

namespace PrineZo;

/// <summary>
/// Which sentence a dictation problem shows, as a pure decision.
///
/// The message names the path that applies, and the silence sentence repeats
/// the button the church is holding.
/// </summary>
public static class DictationMessages
{
    /// <summary>The window a dictation reply waits for, in milliseconds.</summary>
    public const int ListenMilliseconds = 20000;

    /// <summary>English fallbacks when the current language gives no string of its own.</summary>
    private const string NoRecognizerEnglish =
        "Windows speech recognition for English (United States) is not available. Open Windows Settings, choose Time & language, then Language & region, and add English (United States) speech. Then press the microphone again.";

    private const string NoMicrophoneEnglish =
        "No microphone is ready. Plug in a microphone, make it the default recording device, and turn on Let desktop apps access your microphone in Windows Settings under Privacy & security, Microphone. Then press the microphone again.";

    private const string CouldNotHearEnglish =
        "The microphone could not hear you. Check the microphone and that Windows speech recognition for English (United States) is installed, then try again.";

    /// <summary>Names the path the failure belongs to.</summary>
    public static string ForException(Exception ex)
    {
        // Matching looks at message words, so a message in another language falls through to the
        // generic sentence.
        var text = ex?.Message ?? string.Empty;
        // Recognizer and language problems are tested first, so a message naming both a language
        // and a device gets the recognizer sentence.
        if (text.IndexOf("recognizer", StringComparison.OrdinalIgnoreCase) >= 0
            || text.IndexOf("language", StringComparison.OrdinalIgnoreCase) >= 0
            || text.IndexOf("installed", StringComparison.OrdinalIgnoreCase) >= 0
            || ex is PlatformNotSupportedException
            || ex is NotSupportedException)
        {
            return NoRecognizerEnglish;
        }
        if (text.IndexOf("audio", StringComparison.OrdinalIgnoreCase) >= 0
            || text.IndexOf("microphone", StringComparison.OrdinalIgnoreCase) >= 0
            || text.IndexOf("device", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return NoMicrophoneEnglish;
        }
        return CouldNotHearEnglish;
    }

    /// <summary>Gives a known English dictation sentence in the current language. The exact English
    /// text keys the lookup, so a string this does not recognize passes through unchanged.</summary>
    public static string Localize(string message)
    {
        // Null comes back as empty, blank text as it was.
        if (string.IsNullOrWhiteSpace(message))
        {
            return message ?? string.Empty;
        }
        // These keys must match the notice constants in DictationPlan character for character, or
        // the notices stay untranslated.
        var key = message switch
        {
            "No API key is saved, so LorleVel™ is using Windows speech. Add a key on App Settings, AI Services, if you want the selected AI provider to hear the microphone. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge." => "Dictation_NoKey",
            "The selected AI provider does not transcribe speech, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge." => "Dictation_ProviderGap",
            "The AI provider could not transcribe that recording, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge." => "Dictation_CallFailed",
            NoRecognizerEnglish => "Dictation_NoRecognizer",
            NoMicrophoneEnglish => "Dictation_NoMicrophone",
            CouldNotHearEnglish => "Dictation_CouldNotHear",
            _ => null,
        };
        return key == null ? message : Text(key, message);
    }

    /// <summary>The wording for a listening hint, {0} the button the church is holding. A
    /// translated sentence with no room for it falls back to the English, so a string editor
    /// cannot throw.</summary>
    public static string NoSpeech(bool timedOut, string button)
    {
        var english = timedOut
            ? "Recording stopped after 20 seconds and no speech was heard. Check the microphone, press {0}, and speak. Press {0} again to stop."
            : "No speech was heard. Check that the microphone is on, press {0}, and speak. Press {0} again to stop.";
        // The translated sentence must keep {0}; a malformed one throws FormatException and the
        // English is used instead.
        var sentence = Text(timedOut ? "Dictation_NoSpeechTimedOut" : "Dictation_NoSpeech", english);
        try
        {
            // A translation lacking {0} does not throw; it is shown without the button name.
            return string.Format(CultureInfo.CurrentCulture, sentence, button);
        }
        catch (FormatException ex)
        {
            SimpleFileLogger.LogWarning("A dictation sentence could not be filled in.", ex);
            return string.Format(CultureInfo.InvariantCulture, english, button);
        }
    }

    /// <summary>The wording for the voice assistant's microphone button. It has no keyboard key, so
    /// its sentence names the button and carries no {0}.</summary>
    public static string NoSpeechMic(bool timedOut)
    {
        return timedOut
            ? Text("Dictation_NoSpeechMicTimedOut", "Recording stopped after 20 seconds and no speech was heard. Check the microphone, tap the microphone button, and speak. Tap it again to stop.")
            : Text("Dictation_NoSpeechMic", "No speech was heard. Check that the microphone is on, tap the microphone button, and speak. Tap it again to stop.");
    }

    private static string Text(string key, string english)
    {
        try
        {
            var resource = Strings.Get(key);
            // A lookup that returns the key itself counts as missing, so the English is shown
            // instead of the key name.
            return string.IsNullOrWhiteSpace(resource) || resource == key ? english : resource;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A dictation sentence could not be read in the current language.", ex);
            return english;
        }
    }
}

/// <summary>
/// What the voice assistant's hearing path brought back.
/// </summary>
public sealed class DictationOutcome
{
    /// <summary>The church pressed the button again before anyone spoke.</summary>
    public bool UserStopped { get; init; }
    /// <summary>The 20-second window ran out with no speech heard.</summary>
    public bool TimedOut { get; init; }
    /// <summary>The hearing path itself could not run.</summary>
    public bool Failed { get; init; }
    /// <summary>The hearing path already explained itself, so the assistant
    /// says nothing of its own.</summary>
    public bool Explained { get; init; }
    /// <summary>The words that were heard, when there are any.</summary>
    public string Text { get; init; } = string.Empty;
}
