namespace PrineZo;

/// <summary>
/// How loud the room is right now, turned into a 0–100 reading for the little bar
/// beside the auto-follow toggle. It only has to <i>move</i> while speech is going
/// in — the transcription does the hearing, this just answers "is anything
/// happening".
/// </summary>
public static class PresenterAudioLevel
{
    /// <summary>Full deflection: the RMS level that reads as 100.</summary>
    public const double FullScale = 8000d;

    /// <summary>0–100 from one chunk of 16-bit little-endian PCM — the RMS of the samples, scaled to full scale and clamped.</summary>
    public static int Percent(byte[]? buffer, int count)
    {
        // Fewer than two bytes cannot hold even one 16-bit sample.
        if (buffer is null || count < 2)
        {
            return 0;
        }

        // A count larger than the buffer is cut back to the buffer, and an odd trailing byte is
        // ignored by the loop.
        int length = Math.Min(count, buffer.Length);
        int samples = length / 2;
        if (samples <= 0)
        {
            return 0;
        }

        double sum = 0;
        for (int i = 0; i + 1 < length; i += 2)
        {
            // Little-endian: low byte first. The cast to short restores the sign, so 0xFF,0xFF
            // reads as -1.
            short sample = (short)(buffer[i] | (buffer[i + 1] << 8));
            sum += (double)sample * sample;
        }

        // Example: samples that all read ±4000 give an RMS of 4000, which is half of FullScale and
        // so reads 50.
        double rms = Math.Sqrt(sum / samples);
        int percent = (int)Math.Round(rms / FullScale * 100, MidpointRounding.AwayFromZero);
        // Anything above FullScale, up to the 16-bit peak of 32768, is pinned at 100.
        return Math.Clamp(percent, 0, 100);
    }
}
