namespace PrineZo;

/// <summary>
/// Live scripture's speech to text: the 16 kHz mono samples the listen device hears go to xAI's
/// speech-to-text as a WAV, with the church's own key from Accounts, AI Services.
/// </summary>
public sealed class ChurchScriptureTranscriber : IScriptureTranscriber
{
    private const int SampleRate = 16000;

    /// <summary>True when an xAI key is saved, so a speech request can be sent.</summary>
    public bool KeyReady => !string.IsNullOrWhiteSpace(XaiApiKeyStore.ReadKey());

    public async Task<string> TranscribeAsync(float[] samples, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (samples is null || samples.Length == 0)
        {
            return string.Empty;
        }

        var pcm = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            short value = (short)(Math.Max(-1f, Math.Min(1f, samples[i])) * short.MaxValue);
            pcm[i * 2] = (byte)value;
            pcm[i * 2 + 1] = (byte)(value >> 8);
        }

        var (ok, heard, problem) = await XaiSpeechClient.TranscribeReportedAsync(
            XaiApiKeyStore.ReadKey(), WavAudio.Build(pcm, SampleRate, 1, 16)).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();
        if (!ok)
        {
            throw new InvalidOperationException(problem);
        }
        return heard;
    }
}
