using System.Globalization;
using System.Runtime.CompilerServices;
using System.Speech.Recognition;
using NAudio.Utils;
using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// One microphone listen for a dictation button: heard through Windows speech, or recorded and
/// sent to the church's AI provider when that is the saved choice and it can be used
/// (<see cref="DictationPlan"/>). One listen runs at a time; a second tap of the button stops it.
///
/// The outcome is handed back on the thread that started the listen, which may be after the
/// window has closed, so callers check IsDisposed first.
/// </summary>
public static class DictationService
{
    /// <summary>Quiet after speech that ends a provider recording.</summary>
    private const int EndQuietMilliseconds = 1500;

    /// <summary>A sample this loud (of 32767) counts as speech rather than room noise.</summary>
    private const int SpeechLevel = 1200;

    private static readonly object Gate = new();
    private static Listen? _current;

    /// <summary>True from a Tap until its outcome has been handed back.</summary>
    public static bool IsListening
    {
        get { lock (Gate) return _current != null; }
    }

    /// <summary>True when the next listen goes to the AI provider rather than Windows speech.</summary>
    public static bool WillUseProvider() => Plan().UseProvider;

    private static DictationPlan.Choice Plan()
    {
        try
        {
            IAiProvider provider = AiProviderCatalog.Active();
            bool keyPresent = XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0;
            return DictationPlan.Choose(VoiceEngineChoice.ReadDictation(), keyPresent, provider.Supports(AiCapability.SpeechToText));
        }
        catch (Exception ex)
        {
            // An unreadable choice is heard through Windows speech, as a fresh church is.
            SimpleFileLogger.LogWarning("The dictation choice could not be read. Windows speech is used.", ex);
            return new DictationPlan.Choice();
        }
    }

    /// <summary>
    /// Starts listening for <paramref name="owner"/>. <paramref name="done"/> gets the words, or
    /// why there are none. <paramref name="title"/> captions any message shown. A quiet listen
    /// shows no notice about which engine hears it, for callers that say so themselves.
    /// </summary>
    public static void Tap(Control owner, Action<DictationOutcome> done, string title = "Dictation", bool quiet = false)
    {
        var listen = new Listen(owner, done, string.IsNullOrWhiteSpace(title) ? "Dictation" : title.Trim());
        lock (Gate)
        {
            // Only one listen at a time; the tap that finds one running is ignored.
            if (_current != null) return;
            _current = listen;
        }

        DictationPlan.Choice plan = Plan();
        if (!quiet && plan.Notice.Length > 0)
        {
            listen.Explained = true;
            listen.Show(DictationMessages.Localize(plan.Notice));
        }

        try
        {
            if (plan.UseProvider)
                StartRecording(listen, plan.FallBackAfterFailure);
            else
                StartWindowsSpeech(listen, null);
        }
        catch (Exception ex)
        {
            listen.Fail(ex);
        }
    }

    /// <summary>Stops the running listen. A recording stops and is heard; Windows speech is cancelled.</summary>
    public static void Stop()
    {
        Listen? listen;
        lock (Gate) listen = _current;
        listen?.RequestStop();
    }

    /// <summary>The Windows recogniser, kept in its own method so a PC without System.Speech fails the listen, not the caller.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void StartWindowsSpeech(Listen listen, Stream? wav)
    {
        var engine = new SpeechRecognitionEngine(CultureInfo.GetCultureInfo("en-US"));
        try
        {
            engine.LoadGrammar(new DictationGrammar());
            if (wav == null) engine.SetInputToDefaultAudioDevice();
            else engine.SetInputToWaveStream(wav);
            engine.InitialSilenceTimeout = TimeSpan.FromMilliseconds(DictationMessages.ListenMilliseconds);
            engine.EndSilenceTimeout = TimeSpan.FromMilliseconds(EndQuietMilliseconds);
        }
        catch
        {
            engine.Dispose();
            throw;
        }

        engine.RecognizeCompleted += (_, e) =>
        {
            try
            {
                if (e.Error != null)
                {
                    listen.Fail(e.Error);
                }
                else
                {
                    string text = e.Result?.Text ?? string.Empty;
                    listen.Finish(new DictationOutcome
                    {
                        Text = text,
                        UserStopped = text.Length == 0 && (e.Cancelled || listen.StopRequested),
                        TimedOut = text.Length == 0 && e.InitialSilenceTimeout,
                        Explained = listen.Explained
                    });
                }
            }
            finally
            {
                engine.Dispose();
                wav?.Dispose();
            }
        };
        listen.OnStop = () => engine.RecognizeAsyncCancel();
        engine.RecognizeAsync(RecognizeMode.Single);
    }

    /// <summary>
    /// Records up to the 20-second window: it ends on a stop, or once speech has been followed by
    /// a moment of quiet. Silence all the way through is a time-out and is not sent.
    /// </summary>
    private static void StartRecording(Listen listen, bool fallBack)
    {
        var buffer = new MemoryStream();
        var format = new WaveFormat(16000, 16, 1);
        var writer = new WaveFileWriter(new IgnoreDisposeStream(buffer), format);
        var wave = new WaveInEvent { WaveFormat = format, BufferMilliseconds = 100 };
        int recorded = 0, quietSince = -1;
        bool heard = false, ended = false;

        wave.DataAvailable += (_, e) =>
        {
            if (ended) return;
            writer.Write(e.Buffer, 0, e.BytesRecorded);
            recorded += e.BytesRecorded * 1000 / format.AverageBytesPerSecond;

            int peak = 0;
            for (int i = 0; i + 1 < e.BytesRecorded; i += 2)
                peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(e.Buffer, i)));
            if (peak >= SpeechLevel)
            {
                heard = true;
                quietSince = -1;
            }
            else if (heard && quietSince < 0)
            {
                quietSince = recorded;
            }

            if (recorded >= DictationMessages.ListenMilliseconds || (quietSince >= 0 && recorded - quietSince >= EndQuietMilliseconds))
            {
                ended = true;
                wave.StopRecording();
            }
        };

        wave.RecordingStopped += (_, e) =>
        {
            ended = true;
            wave.Dispose();
            writer.Dispose();
            if (e.Exception != null)
            {
                buffer.Dispose();
                listen.Fail(e.Exception);
                return;
            }

            if (!heard)
            {
                buffer.Dispose();
                listen.Finish(new DictationOutcome
                {
                    UserStopped = listen.StopRequested,
                    TimedOut = !listen.StopRequested,
                    Explained = listen.Explained
                });
                return;
            }

            _ = TranscribeAsync(listen, buffer.ToArray(), fallBack);
            buffer.Dispose();
        };

        listen.OnStop = () => wave.StopRecording();
        wave.StartRecording();
    }

    private static async Task TranscribeAsync(Listen listen, byte[] wav, bool fallBack)
    {
        string? text = null;
        try
        {
            IAiProvider provider = AiProviderCatalog.Active();
            text = await provider.TranscribeAsync(XaiApiKeyStore.ReadProviderKey(provider.Id), wav).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The AI provider could not transcribe a dictation recording.", ex);
        }

        if (text != null)
        {
            listen.Finish(new DictationOutcome { Text = text.Trim(), Explained = listen.Explained });
            return;
        }

        if (!fallBack)
        {
            listen.Fail(new InvalidOperationException("The AI provider could not transcribe the recording."));
            return;
        }

        // The finished recording still goes through Windows speech, and the church is told why.
        listen.Explained = true;
        listen.Show(DictationMessages.Localize(DictationPlan.CallFailedNotice));
        try
        {
            StartWindowsSpeech(listen, new MemoryStream(wav));
        }
        catch (Exception ex)
        {
            listen.Fail(ex);
        }
    }

    /// <summary>One listen: where its outcome goes and how it is stopped.</summary>
    private sealed class Listen
    {
        private readonly Control _owner;
        private readonly Action<DictationOutcome> _done;
        private readonly string _title;
        private readonly SynchronizationContext? _context;
        private int _finished;

        public Listen(Control owner, Action<DictationOutcome> done, string title)
        {
            _owner = owner;
            _done = done;
            _title = title;
            // The starting (interface) thread gets the outcome, even after its window has gone.
            _context = SynchronizationContext.Current;
        }

        public volatile bool StopRequested;
        public volatile bool Explained;
        public Action? OnStop;

        public void RequestStop()
        {
            StopRequested = true;
            try
            {
                OnStop?.Invoke();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Dictation could not be stopped cleanly.", ex);
                Finish(new DictationOutcome { UserStopped = true, Explained = Explained });
            }
        }

        /// <summary>The hearing path could not run: the reason is shown here, so callers say nothing.</summary>
        public void Fail(Exception ex)
        {
            SimpleFileLogger.LogWarning("Dictation could not listen.", ex);
            Show(DictationMessages.Localize(DictationMessages.ForException(ex)));
            Finish(new DictationOutcome { Failed = true, Explained = true });
        }

        public void Finish(DictationOutcome outcome)
        {
            // Exactly one outcome per listen, whichever path ends it first.
            if (Interlocked.Exchange(ref _finished, 1) != 0) return;
            lock (Gate)
            {
                if (ReferenceEquals(_current, this)) _current = null;
            }

            Post(() => _done?.Invoke(outcome));
        }

        public void Show(string message)
        {
            Post(() => OwnedDialog.ShowMessage(_owner is { IsDisposed: false } ? _owner : null, message, _title, MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        private void Post(Action action)
        {
            void Run()
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("A dictation result could not be handed back.", ex);
                }
            }

            if (_context != null && SynchronizationContext.Current != _context) _context.Post(_ => Run(), null);
            else Run();
        }
    }
}
