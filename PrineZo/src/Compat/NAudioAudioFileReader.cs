using System.IO;

namespace NAudio.Wave;

/// <summary>
/// NAudio's AudioFileReader (NAudio package, not served): a WAV or MP3 file read as float samples.
/// </summary>
public class AudioFileReader : ISampleProvider, IDisposable
{
    private readonly WaveStream _reader;
    private readonly ISampleProvider _samples;

    public AudioFileReader(string fileName)
    {
        _reader = string.Equals(Path.GetExtension(fileName), ".mp3", StringComparison.OrdinalIgnoreCase)
            ? new Mp3FileReader(fileName)
            : new WaveFileReader(fileName);
        _samples = _reader.ToSampleProvider();
    }

    public WaveFormat WaveFormat => _samples.WaveFormat;

    public int Read(float[] buffer, int offset, int count) => _samples.Read(buffer, offset, count);

    public void Dispose() => _reader.Dispose();
}
