/*
 * Turns a deck's background music sources into one stereo wav whose length matches the deck's
 * running time. TryRender decodes each source through TryReadMono, which averages channels to mono
 * and calls Resample when the rate differs from SampleRate. It then hands the buffers to Mix with
 * lengths in samples (seconds times SampleRate), and WriteWav writes the result to a temporary
 * file that then replaces the destination. Loop mode keeps only the first non-blank source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// Renders the background music of a one-off deck. Each source is decoded
/// in full to mono, resampled to 44.1k when needed, mixed over the deck's
/// length and written out as a 16-bit 44.1k stereo wav.
/// </summary>
public static class SlideMontageAudio
{
    public const int SampleRate = 44100;
    public const int DefaultFadeSeconds = 2;
    public const string ModeLoop = "loop";
    public const string ModeSequence = "sequence";

    /// <summary>
    /// Each slide uses its own Seconds when positive, else the deck's DefaultSeconds when positive,
    /// else 5; slides of 0 and 3 with a default of 4 give 4 + 3 = 7. A null deck or an empty slide
    /// list yields the minimum of 1.
    /// </summary>
    public static int DeckSeconds(OneOffDeck deck)
    {
        var total = 0;
        if (deck?.Slides != null)
        {
            foreach (var slide in deck.Slides)
            {
                var seconds = slide.Seconds > 0 ? slide.Seconds : deck.DefaultSeconds > 0 ? deck.DefaultSeconds : 5;
                total += Math.Max(1, seconds);
            }
        }

        return Math.Max(1, total);
    }

    /// <summary>
    /// Render every source into <paramref name="destination"/>. Loop mode
    /// repeats the first source over the whole deck; sequence mode plays
    /// the sources in order, crossfading at the joins. Sources that cannot
    /// be read hold the whole render back and are reported in
    /// <paramref name="failedFile"/> - never silently dropped.
    /// </summary>
    public static bool TryRender(IReadOnlyList<string> sources, string mode, int fadeSeconds, int deckSeconds,
        string destination, out string failedFile)
    {
        failedFile = string.Empty;
        var decoded = new List<float[]>();
        if (sources != null)
        {
            foreach (var source in sources)
            {
                if (string.IsNullOrWhiteSpace(source)) continue;
                if (!TryReadMono(source, out var samples))
                {
                    failedFile = source;
                    return false;
                }

                decoded.Add(samples);
                // In loop mode decoding stops after the first non-blank source, so later sources
                // are never opened and cannot fail the render.
                if (IsLoop(mode)) break;
            }
        }

        if (decoded.Count == 0 || string.IsNullOrWhiteSpace(destination))
        {
            // The first listed source is reported here even when it is blank or when the empty
            // destination is the real cause.
            failedFile = sources is { Count: > 0 } ? sources[0] : string.Empty;
            return false;
        }

        var totalSeconds = deckSeconds < 1 ? 1 : deckSeconds;
        // Fades outside 0..30 seconds fall back to 2, so 45 becomes 2, while 0 turns crossfades
        // and the closing fade off.
        var fade = fadeSeconds < 0 || fadeSeconds > 30 ? DefaultFadeSeconds : fadeSeconds;
        var mono = Mix(decoded, totalSeconds * SampleRate, fade * SampleRate, IsLoop(mode));
        // The wav goes to a sibling temp file first, so a write that throws leaves any existing
        // destination untouched; finally removes the temp file on every path.
        var temp = destination + ".tmp.wav";
        try
        {
            var folder = Path.GetDirectoryName(destination);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            WriteWav(temp, mono);
            if (File.Exists(destination)) File.Delete(destination);
            File.Move(temp, destination);
            return true;
        }
        catch (IOException)
        {
            // Only IOException is caught; other exceptions reach the caller after the finally
            // block runs.
            failedFile = destination;
            return false;
        }
        finally
        {
            if (File.Exists(temp)) { try { File.Delete(temp); } catch (IOException) { } }
        }
    }

    /// <summary>
    /// Pure mix: <paramref name="songs"/> mono passages scheduled back to
    /// back with crossfades, over <paramref name="deckSamples"/> samples.
    /// Loop mode replays the first song for the whole length. Adjacent songs
    /// overlap by <paramref name="fadeSamples"/>, and the end of the deck
    /// fades out over the same length.
    /// </summary>
    public static float[] Mix(IReadOnlyList<float[]> songs, int deckSamples, int fadeSamples, bool loopOneSong)
    {
        var used = new List<float[]>();
        if (songs != null)
        {
            foreach (var song in songs)
            {
                if (song == null || song.Length == 0) continue;
                used.Add(song);
                if (loopOneSong) break;
            }
        }

        if (used.Count == 0 || deckSamples < 1) return Array.Empty<float>();

        // The overlap is capped at half the deck, so a 100-sample deck with an 80-sample fade uses
        // 50.
        var overlap = Math.Max(0, Math.Min(fadeSamples, deckSamples / 2));
        var result = new float[deckSamples];
        var pos = 0;
        var index = 0;
        // The iteration cap bounds the loop even when many very short songs barely advance pos.
        for (var iterations = 0; pos < deckSamples && iterations < 100000; iterations++)
        {
            var song = used[index % used.Count];
            var next = used[(index + 1) % used.Count];
            // The fade at a join is capped at half of both the current and the next song, so one
            // song's fade-in and fade-out never overlap.
            var fade = Math.Min(overlap, song.Length / 2);
            fade = Math.Min(fade, next.Length / 2);
            // A song fades out only when it ends before the deck does; one cut off by the deck end
            // plays on until the closing fade.
            var overlaps = song.Length > fade && pos + song.Length < deckSamples;
            for (var i = 0; i < song.Length; i++)
            {
                var at = pos + i;
                if (at >= deckSamples) break;
                var gain = 1f;
                // Every song except the first fades in as (i + 1) / (fade + 1), so a fade of 3
                // gives 0.25, 0.5, 0.75.
                if (pos > 0 && fade > 0 && i < fade) gain = (i + 1f) / (fade + 1f);
                var fromEnd = song.Length - 1 - i;
                if (overlaps && fade > 0 && fromEnd < fade)
                {
                    // With a fade of 3 the last three samples get 0.75, 0.5, 0.25, lining up with
                    // the next song's 0.25, 0.5, 0.75, so each overlapped pair of gains sums to 1.
                    gain *= 1f - (fade - fromEnd) / (fade + 1f);
                }

                result[at] += song[i] * gain;
            }

            var advance = song.Length - (overlaps ? fade : 0);
            if (advance < 1) advance = Math.Max(1, song.Length);
            pos += advance;
            index++;
        }

        // The closing fade reaches exactly 0 on the last sample; a tail of 4 gives 0.75, 0.5,
        // 0.25, 0.
        var tail = Math.Min(overlap, deckSamples);
        for (var i = 0; i < tail; i++)
        {
            var gain = 1f - (i + 1f) / tail;
            result[deckSamples - tail + i] *= gain;
        }

        return result;
    }

    /// <summary>
    /// Any mode other than the exact string "sequence", null included, counts as loop.
    /// </summary>
    private static bool IsLoop(string mode) => !string.Equals(mode, ModeSequence, StringComparison.Ordinal);

    private static bool TryReadMono(string path, out float[] samples)
    {
        samples = Array.Empty<float>();
        try
        {
            using var reader = new AudioFileReader(path);
            var channels = Math.Max(1, reader.WaveFormat.Channels);
            var rate = reader.WaveFormat.SampleRate;
            if (rate < 1) return false;
            var collected = new List<float>();
            var block = new float[channels * 4096];
            int read;
            while ((read = reader.Read(block, 0, block.Length)) > 0)
            {
                // Stepping by whole frames drops a trailing partial frame at the end of a read
                // block.
                for (var i = 0; i + channels <= read; i += channels)
                {
                    var sum = 0f;
                    for (var c = 0; c < channels; c++) sum += block[i + c];
                    collected.Add(sum / channels);
                }
            }

            if (collected.Count == 0) return false;
            samples = rate == SampleRate ? collected.ToArray() : Resample(collected, rate, SampleRate);
            return samples.Length > 0;
        }
        catch (Exception)
        {
            // Any exception while opening or decoding makes the source count as unreadable, the
            // same as empty audio.
            return false;
        }
    }

    private static float[] Resample(List<float> source, int fromRate, int toRate)
    {
        // The product is taken in 64 bits before dividing, so 48000 samples at 48000 Hz become
        // 44100. Endpoints map to endpoints, and each output sample interpolates linearly between
        // two neighbours.
        var length = (int)((long)source.Count * toRate / fromRate);
        if (length < 1) length = 1;
        var result = new float[length];
        for (var i = 0; i < length; i++)
        {
            var position = source.Count == 1 ? 0 : i * (source.Count - 1.0) / Math.Max(1, length - 1);
            var low = (int)position;
            var high = Math.Min(source.Count - 1, low + 1);
            var frac = (float)(position - low);
            result[i] = source[low] * (1f - frac) + source[high] * frac;
        }

        return result;
    }

    private static void WriteWav(string path, float[] mono)
    {
        // Each mono sample is clamped to -1..1 and then written twice, once for the left channel
        // and once for the right.
        using var writer = new WaveFileWriter(path, new WaveFormat(SampleRate, 16, 2));
        foreach (var value in mono)
        {
            var clamped = Math.Clamp(value, -1f, 1f);
            writer.WriteSample(clamped);
            writer.WriteSample(clamped);
        }
    }
}
