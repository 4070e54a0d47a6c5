/*
 * Wraps raw PCM sample bytes in a 44-byte RIFF/WAVE header. Build fills in defaults, derives block
 * alignment and byte rate, writes the header fields in little-endian order through two helpers,
 * then copies the samples after the header.
 */
using System.Text;

namespace PrineZo;

/// <summary>Small WAV writer for services that produce raw/PCM audio but still require a WAV upload.</summary>
public static class WavAudio
{
    public static byte[] Build(byte[] pcm, int sampleRate, short channels, short bitsPerSample)
    {
        var data = pcm ?? Array.Empty<byte>();
        // Values of zero or less fall back to 16 kHz, mono, 16-bit.
        if (sampleRate <= 0)
            sampleRate = 16000;
        if (channels <= 0)
            channels = 1;
        if (bitsPerSample <= 0)
            bitsPerSample = 16;

        // For example, 16-bit stereo at 44100 Hz gives blockAlign 2*2=4 and byteRate 176400.
        var blockAlign = channels * (bitsPerSample / 8);
        var byteRate = sampleRate * blockAlign;
        var bytes = new byte[44 + data.Length];

        Encoding.ASCII.GetBytes("RIFF").CopyTo(bytes, 0);
        // The RIFF size is the file length minus its first 8 bytes.
        WriteInt(bytes, 4, 36 + data.Length);
        Encoding.ASCII.GetBytes("WAVE").CopyTo(bytes, 8);
        Encoding.ASCII.GetBytes("fmt ").CopyTo(bytes, 12);
        WriteInt(bytes, 16, 16);
        // Format tag 1 marks uncompressed PCM.
        WriteShort(bytes, 20, 1);
        WriteShort(bytes, 22, channels);
        WriteInt(bytes, 24, sampleRate);
        WriteInt(bytes, 28, byteRate);
        WriteShort(bytes, 32, (short)blockAlign);
        WriteShort(bytes, 34, bitsPerSample);
        Encoding.ASCII.GetBytes("data").CopyTo(bytes, 36);
        WriteInt(bytes, 40, data.Length);
        if (data.Length > 0)
            Buffer.BlockCopy(data, 0, bytes, 44, data.Length);
        return bytes;
    }

    private static void WriteInt(byte[] buffer, int offset, int value)
    {
        // The lowest byte is written first, as WAV's little-endian layout requires.
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    private static void WriteShort(byte[] buffer, int offset, short value)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
    }
}
