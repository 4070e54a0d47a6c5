// Stand-in for System.Speech (the Windows speech engine, a part of Windows that Mono does not have):
// a machine with no voices and no recogniser installed. Nothing is spoken or heard.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace System.Speech.Synthesis
{
    public sealed class VoiceInfo
    {
        public string Name { get; }
        public CultureInfo Culture { get; }
    }

    public sealed class InstalledVoice
    {
        public bool Enabled { get; set; }
        public VoiceInfo VoiceInfo { get; }
    }

    public class SpeakCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SpeakCompletedEventArgs(bool cancelled) : base(null, cancelled, null) { }
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices() =>
            new ReadOnlyCollection<InstalledVoice>(Array.Empty<InstalledVoice>());

        /// <summary>
        /// Every name throws here, because no voice is ever installed; the real synthesizer throws
        /// only for a name that is not installed or is disabled.
        /// </summary>
        public void SelectVoice(string name) =>
            throw new ArgumentException("No voice named '" + name + "' is installed.", nameof(name));

        /// <summary>
        /// Returns at once with no audio, while the real Speak blocks until the text has been
        /// spoken.
        /// </summary>
        public void Speak(string textToSpeak) { }

        public void SpeakAsync(string textToSpeak) =>
            Task.Run(() => SpeakCompleted?.Invoke(this, new SpeakCompletedEventArgs(false)));

        public void SpeakAsyncCancelAll() { }

        public void SetOutputToWaveStream(Stream audioDestination) { }

        public void SetOutputToNull() { }

        public void Dispose() { }
    }
}

namespace System.Speech.Recognition
{
    public enum RecognizeMode { Single, Multiple }

    public class Grammar { }

    public class DictationGrammar : Grammar { }

    public sealed class RecognitionResult
    {
        public string Text { get; }
    }

    public class RecognizeCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal RecognizeCompletedEventArgs() : base(null, false, null) { }

        public RecognitionResult Result { get; }
        public bool InitialSilenceTimeout { get; }
    }

    public sealed class SpeechRecognitionEngine : IDisposable
    {
        public SpeechRecognitionEngine(CultureInfo culture) =>
            throw new ArgumentException("No recognizer of the required ID found.", nameof(culture));

        public TimeSpan InitialSilenceTimeout { get; set; }
        public TimeSpan EndSilenceTimeout { get; set; }

        public event EventHandler<RecognizeCompletedEventArgs> RecognizeCompleted;

        public void LoadGrammar(Grammar grammar) { }
        public void SetInputToDefaultAudioDevice() { }
        public void SetInputToWaveStream(Stream audioSource) { }
        public void RecognizeAsync(RecognizeMode mode) { }
        public void RecognizeAsyncCancel() { }
        public void Dispose() { }
    }
}
