using System;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Tells the Speech and Voice screen that the voice choice was changed somewhere else in the program.
    /// A screen that has already loaded has to hear about such a change, not only about a change made
    /// through itself.
    /// </summary>
    public sealed class VoiceEngineChangedEventArgs : EventArgs
    {
        public VoiceEngineChangedEventArgs(VoiceEngineKind kind)
        {
            Kind = kind;
        }

        public VoiceEngineKind Kind { get; }
    }

    /// <summary>
    /// The announcement engines, where a stored value has to be mapped onto the combo's order.
    /// </summary>
    public static class AnnouncementEngines
    {
        public const string Piper = "piper";
        public const string PiperLabel = "Downloaded voices (Piper)";
        public const string DefaultVoice = "en_US-amy-medium";

        /// <summary>An empty value or the Piper engine means Piper; anything else is read as a dictation engine.</summary>
        public static string Normalize(string? saved)
        {
            // A blank value, or one the program recognizes as its selected engine, is Piper.
            if (string.IsNullOrWhiteSpace(saved) || VoiceProgramLocation.IsSelectedEngine(saved)) return Piper;
            return DictationEngines.Normalize(saved);
        }

        /// <summary>
        /// A stored announcement engine that is not set yet, or is Windows, becomes Piper. Anything else
        /// saved is left alone.
        /// </summary>
        public static string MigrateDefault(string? saved)
        {
            string value = (saved ?? string.Empty).Trim();
            // "windows" is matched in any case, and the value is trimmed before the check.
            return value.Length == 0 || string.Equals(value, "windows", StringComparison.OrdinalIgnoreCase)
                ? Piper
                : value;
        }

        public static int ToCombo(string? saved)
        {
            string engine = Normalize(saved);
            // The combo order is 0 Windows, 1 provider, 2 Piper; unknown values show as Windows.
            if (engine == Piper) return 2;
            return engine == "provider" ? 1 : 0;
        }

        public static string FromCombo(int index)
        {
            // Any index outside 1 and 2 saves as "windows".
            return index switch { 1 => "provider", 2 => Piper, _ => "windows" };
        }
    }

    public static class VoiceEngineChoice
    {
        /// <summary>Any screen that is open right now when someone chooses a voice somewhere else.</summary>
        public static event EventHandler<VoiceEngineChangedEventArgs>? Changed;

        /// <summary>
        /// Only an administrator may change a voice.
        /// </summary>
        public static bool CanChange => UserContext.Current?.IsAdmin ?? false;

        public static string ReadDictation() => XaiApiKeyStore.ReadDictationEngine();

        public static string ReadAnnunciation() => XaiApiKeyStore.ReadAnnouncementChoice();

        /// <summary>
        /// The saved Windows voice name. Empty means "the system's own voice".
        /// </summary>
        public static string ReadWindowsVoice() => SpeechOutService.SavedWindowsVoice;

        /// <summary>
        /// Changes which voice the system reader uses. An empty name means the system's own choice.
        /// </summary>
        public static bool SaveWindowsVoice(string? voiceName)
        {
            try
            {
                Properties.Settings.Default.WindowsVoice = (voiceName ?? string.Empty).Trim();
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Voice Support could not save the Windows voice.", ex);
                return false;
            }
            // The Windows voice belongs to speech out, so the change is announced as an
            // announcement change.
            RaiseChanged(VoiceEngineKind.Annunciation);
            return true;
        }

        public static bool SaveDictation(string? engine)
        {
            try { XaiApiKeyStore.SaveDictationEngine(engine); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Voice Support could not save Dictation (speech in).", ex);
                return false;
            }
            // Listeners hear only about a save that succeeded; a failed save raises nothing.
            RaiseChanged(VoiceEngineKind.Dictation);
            return true;
        }

        public static bool SaveAnnunciation(string? engine)
        {
            try { XaiApiKeyStore.SaveAnnouncementEngine(engine); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Voice Support could not save Annunciation (speech out).", ex);
                return false;
            }
            RaiseChanged(VoiceEngineKind.Annunciation);
            return true;
        }

        public static void RaiseChanged(VoiceEngineKind kind)
        {
            EventHandler<VoiceEngineChangedEventArgs>? handler = Changed;
            if (handler is null) return;
            var args = new VoiceEngineChangedEventArgs(kind);
            // Each subscriber is called separately so that one throwing does not stop the others.
            foreach (EventHandler<VoiceEngineChangedEventArgs> subscriber in handler.GetInvocationList())
            {
                // The sender is null because the event is static.
                try { subscriber(null, args); }
                catch (Exception ex)
                {
                    // One screen that has been closed or will not update must not stop the others.
                    SimpleFileLogger.LogWarning("A screen could not show the new speech choice.", ex);
                }
            }
        }

        /// <summary>True when the screen has a live voice to offer.</summary>
        public static bool HasSelectableVoices(string? storedAnnouncementEngine)
        {
            // Only the provider engine has no voice list here; Piper and Windows both do.
            return AnnouncementEngines.Normalize(storedAnnouncementEngine) != "provider";
        }

        public static VoiceBillingNote NoteFor(string? engine, bool keyPresent, bool providerCanDoIt)
        {
            // The engine check comes first, so Piper never reports a missing key.
            if (VoiceProgramLocation.IsSelectedEngine(engine)) return VoiceBillingNote.Piper;
            // Anything that is not the provider reads as a Windows note.
            if (DictationEngines.Normalize(engine) != "provider") return VoiceBillingNote.Windows;
            if (!keyPresent) return VoiceBillingNote.NoKey;
            if (!providerCanDoIt) return VoiceBillingNote.ProviderCannot;
            return VoiceBillingNote.Provider;
        }

        public static string NoteKey(VoiceBillingNote note) => note switch
        {
            VoiceBillingNote.Provider => "VoiceSupport_NoteProvider_Text",
            VoiceBillingNote.NoKey => "VoiceSupport_NoteNoKey_Text",
            VoiceBillingNote.ProviderCannot => "VoiceSupport_NoteProviderCannot_Text",
            VoiceBillingNote.Piper => "VoiceSupport_NotePiper_Text",
            _ => "VoiceSupport_NoteWindows_Text",
        };

        public static VoiceBillingNote DictationNote()
        {
            IAiProvider provider = AiProviderCatalog.Active();
            bool keyPresent = XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0;
            return NoteFor(ReadDictation(), keyPresent, provider.Supports(AiCapability.SpeechToText));
        }

        public static VoiceBillingNote AnnunciationNote()
        {
            IAiProvider provider = AiProviderCatalog.Active();
            bool keyPresent = XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0;
            return NoteFor(ReadAnnunciation(), keyPresent, provider.Supports(AiCapability.TextToSpeech));
        }
    }
}
