using System.Speech.Synthesis;
using NAudio.Lame;
using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// Says the announcements, with the AI provider's voice when a key is saved and
/// the provider can speak, and the voice Windows has otherwise.
/// </summary>
public static class SpeechOutService
{
    private static readonly object Gate = new();
    /// <summary>
    /// Holds only the last notice shown, so alternating between two notices shows each one again.
    /// </summary>
    private static string _explained = string.Empty;
    private static SpeechSynthesizer? _windows;
    private static Action? _finished;
    private static bool _hooked;

    /// <summary>What to do right now, from the saved voice choice and the key.</summary>
    public static SpeechOutPlan.Choice Choose()
    {
        var provider = AiProviderCatalog.Active();
        var keyPresent = XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0;
        var providerSpeaks = provider.Supports(AiCapability.TextToSpeech);
        return SpeechOutPlan.Choose(XaiApiKeyStore.ReadStoredAnnouncementEngine(), keyPresent, providerSpeaks);
    }

    /// <summary>
    /// Shows a fallback notice to the user, once per notice text. The announcement
    /// can span headings, so without this flag the same message would beep on
    /// every part of one announcement.
    /// </summary>
    public static void ExplainOnce(string notice)
    {
        if (string.IsNullOrWhiteSpace(notice))
        {
            return;
        }

        lock (Gate)
        {
            // The check and the update share the lock, so two threads with the same notice show it
            // just once.
            if (string.Equals(_explained, notice, StringComparison.Ordinal))
            {
                return;
            }

            _explained = notice;
        }

        try
        {
            // The prompt is shown outside the lock so a modal message cannot block speech threads
            // waiting on Gate.
            PrineZoMain.Instance?.PromptForResponse(
                "Announcements", notice, "Continue", false, "", "", true, "", false);
        }
        catch (Exception cause)
        {
            // A message failed to be shown, and the announcement kept playing.
            SimpleFileLogger.LogError("Announcement voice could not show the fallback message.", cause);
        }
    }

    /// <summary>
    /// The provider's audio for the announcement recordings, or null when the key
    /// is absent, the provider does not speak, or the call fails. The caller
    /// speaks through the chosen playback device and falls back when this is null.
    /// </summary>
    public static async Task<byte[]?> ProviderAudioAsync(string text)
    {
        // Resuming on the captured context keeps the continuation on the UI thread when called
        // from it.
        return (await SpeakProviderAsync(text, CancellationToken.None).ConfigureAwait(true)).Bytes;
    }

    /// <summary>
    /// Provider audio with the reason kept, so the caller can say what went wrong
    /// instead of switching silently. <paramref name="cancel"/> stops the HTTP
    /// request when the speaking is cancelled.
    /// </summary>
    public static async Task<SpokenAudio> SpeakProviderAsync(string text, CancellationToken cancel)
    {
        var provider = AiProviderCatalog.Active();
        // The key is read before checking support, so a provider that cannot speak reports the
        // same failure as a missing key.
        if (XaiApiKeyStore.ReadProviderKey(provider.Id) is not { Length: > 0 } key
            || !provider.Supports(AiCapability.TextToSpeech))
        {
            return SpokenAudio.Failed($"{provider.DisplayName} cannot speak this announcement.");
        }

        // Only xai uses the detailed client that honours cancellation; other providers ignore the
        // token.
        if (provider.Id == "xai")
        {
            return await XaiSpeechClient.SpeakDetailedAsync(key, text, cancel).ConfigureAwait(true);
        }

        var audio = await provider.SpeakAsync(key, text ?? string.Empty).ConfigureAwait(true);
        // An empty array is treated the same as null, so the caller never plays zero bytes.
        return audio is null || audio.Length == 0
            ? SpokenAudio.Failed($"{provider.DisplayName} did not return audio.")
            : SpokenAudio.Ready(audio);
    }

    /// <summary>
    /// Speaks through Windows and calls <paramref name="finished"/> when the words
    /// run out. Cancelling clears the callback, so the usual "the announcement
    /// ended" signal cannot arrive after the user pressed Cancel.
    /// </summary>
    public static void SpeakWindows(string text, Action finished)
    {
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            return;
        }

        var synth = Windows();
        UseMatchingVoice(synth);
        lock (Gate)
        {
            // The callback is swapped and the old speech cancelled under one lock, so a cancelled
            // earlier announcement cannot fire the new callback.
            _finished = finished;
            synth.SpeakAsyncCancelAll();
            synth.SpeakAsync(trimmed);
        }
    }

    /// <summary>Stops Windows speech without the completion signal.</summary>
    public static void CancelWindows()
    {
        lock (Gate)
        {
            // Clearing the callback before cancelling keeps a completion racing with Cancel from
            // calling it.
            _finished = null;
            _windows?.SpeakAsyncCancelAll();
        }
    }

    /// <summary>
    /// WAV converted for the server, which stores MP3. Audio that is not WAV is
    /// returned as it is; null when the bytes cannot be re-encoded.
    /// </summary>
    public static byte[]? AsMp3(byte[]? audio)
    {
        // Fewer than 32 bytes cannot hold a usable WAV header, so such input is treated as no
        // audio.
        if (audio is null || audio.Length < 32)
        {
            return null;
        }

        // Only the first two bytes of "RIFF" are checked; MP3 or other audio passes through
        // unchanged.
        if (audio[0] != (byte)'R' || audio[1] != (byte)'I')
        {
            return audio;
        }

        try
        {
            using var wav = new MemoryStream(audio);
            using var reader = new WaveFileReader(wav);
            // Not disposed in a using, because the writer must be disposed first to flush the
            // final MP3 frames before ToArray.
            var output = new MemoryStream();
            using (var writer = new LameMP3FileWriter(output, reader.WaveFormat, LAMEPreset.ABR_128, null))
            {
                reader.CopyTo(writer);
                writer.Flush();
            }

            return output.ToArray();
        }
        catch (Exception cause)
        {
            SimpleFileLogger.LogError("Announcement audio could not be saved as MP3.", cause);
            return null;
        }
    }

    /// <summary>WAV bytes of Windows speech, so it can use the chosen playback device.</summary>
    public static byte[]? WindowsWav(string text)
    {
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            return null;
        }

        try
        {
            using var synth = new SpeechSynthesizer();
            UseMatchingVoice(synth);
            using var wav = new MemoryStream();
            synth.SetOutputToWaveStream(wav);
            synth.Speak(trimmed);
            // Switching output away releases the stream so the WAV header lengths are complete
            // before it is read.
            synth.SetOutputToNull();
            // 44 bytes is a bare WAV header, so anything that short holds no speech.
            return wav.Length < 44 ? null : wav.ToArray();
        }
        catch (Exception cause)
        {
            SimpleFileLogger.LogError("Windows speech could not create the recording for the chosen playback device.", cause);
            return null;
        }
    }

    /// <summary>Windows speech converted to MP3, for announcement recordings.</summary>
    public static byte[]? WindowsMp3(string text)
    {
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            return null;
        }

        try
        {
            using var synth = new SpeechSynthesizer();
            UseMatchingVoice(synth);
            using var wav = new MemoryStream();
            synth.SetOutputToWaveStream(wav);
            synth.Speak(trimmed);
            synth.SetOutputToNull();
            if (wav.Length < 44)
            {
                return null;
            }

            // The stream is rewound, since speaking left its position at the end.
            wav.Position = 0;
            using var reader = new WaveFileReader(wav);
            var output = new MemoryStream();
            using (var writer = new LameMP3FileWriter(output, reader.WaveFormat, LAMEPreset.ABR_128, null))
            {
                reader.CopyTo(writer);
                writer.Flush();
            }

            return output.ToArray();
        }
        catch (Exception cause)
        {
            SimpleFileLogger.LogError("Windows speech could not create the announcement recording.", cause);
            return null;
        }
    }

    /// <summary>
    /// The voices Windows has installed and enabled, without opening a speaker, for
    /// the dropdown that lets the church pick the voice its announcements use.
    /// </summary>
    public static IReadOnlyList<string> InstalledWindowsVoices()
    {
        // The sorted set drops duplicate names regardless of case and keeps the dropdown in order.
        var names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        try
        {
            using var synth = new SpeechSynthesizer();
            foreach (var voice in synth.GetInstalledVoices())
            {
                if (voice.Enabled && !string.IsNullOrWhiteSpace(voice.VoiceInfo?.Name))
                {
                    names.Add(voice.VoiceInfo.Name);
                }
            }
        }
        catch (Exception cause)
        {
            SimpleFileLogger.LogWarning("Windows speech could not list the installed voices.", cause);
        }

        return names.ToList();
    }

    public static string SavedWindowsVoice => (Properties.Settings.Default.WindowsVoice ?? string.Empty).Trim();

    private static void UseMatchingVoice(SpeechSynthesizer? synth)
    {
        if (synth is null)
        {
            return;
        }

        try
        {
            var saved = SavedWindowsVoice;
            var voices = new List<SpeechVoiceMatch.Voice>();
            foreach (var voice in synth.GetInstalledVoices())
            {
                // An explicit pick wins only while Windows still has it; an
                // uninstalled or disabled voice would make SelectVoice throw.
                if (saved.Length > 0 && voice.Enabled
                    && string.Equals(voice.VoiceInfo.Name, saved, StringComparison.OrdinalIgnoreCase))
                {
                    synth.SelectVoice(voice.VoiceInfo.Name);
                    return;
                }

                voices.Add(new SpeechVoiceMatch.Voice(
                    voice.VoiceInfo.Name, voice.VoiceInfo.Culture?.Name ?? string.Empty, voice.Enabled));
            }

            // With no usable saved pick, the voice follows the app language, for example Spanish
            // picks es-US first.
            var espeakName = SpeechVoiceMatch.Choose(voices, AppLanguage.SpeechLanguageCode);
            if (!string.IsNullOrEmpty(espeakName))
            {
                synth.SelectVoice(espeakName);
            }
        }
        catch (Exception)
        {
            // SelectVoice throws if the Windows speech pack is missing.
        }
    }

    /// <summary>One long-lived synthesizer, because building one is the slow part.</summary>
    private static SpeechSynthesizer Windows()
    {
        lock (Gate)
        {
            // The SpeakCompleted handler is attached once for the life of the process; _hooked
            // stops a second attachment.
            _windows ??= new SpeechSynthesizer();
            if (!_hooked)
            {
                _windows.SpeakCompleted += OnWindowsCompleted;
                _hooked = true;
            }

            return _windows;
        }
    }

    private static void OnWindowsCompleted(object? sender, SpeakCompletedEventArgs e)
    {
        Action? finished;
        lock (Gate)
        {
            // Cancelled speech leaves _finished in place; SpeakWindows or CancelWindows replaces
            // or clears it.
            if (e.Cancelled)
            {
                return;
            }

            finished = _finished;
            _finished = null;
        }

        // The callback runs outside the lock so it may start new speech without deadlocking on
        // Gate.
        finished?.Invoke();
    }
}
