using System.IO;

namespace NAudio.Wave;

/// <summary>
/// NAudio's Mp3FileReader lives in the NAudio package, whose Windows Forms part is not served; this is
/// the same reader over NAudio.Core's Mp3FileReaderBase and NAudio.WinMM's ACM decoder.
/// </summary>
public class Mp3FileReader : Mp3FileReaderBase
{
    public Mp3FileReader(string mp3FileName)
        : base(File.OpenRead(mp3FileName), wf => new AcmMp3FrameDecompressor(wf), true)
    {
    }

    public Mp3FileReader(Stream inputStream)
        : base(inputStream, wf => new AcmMp3FrameDecompressor(wf), false)
    {
    }
}
