// A plain stand-in of the NAudio.Lame package (not served by any registry). The LAME MP3 encoder (a
// native Windows library in that package) is not available here, so making an MP3 writer fails.
// Only the members this program calls are here.
using System;
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        ABR_8 = 8,
        ABR_128 = 128,
        ABR_320 = 320,
        STANDARD = 1001
    }

    public class ID3TagData
    {
    }

    public class LameMP3FileWriter : Stream
    {
        public LameMP3FileWriter(Stream outStream, WaveFormat format, LAMEPreset quality, ID3TagData id3 = null)
        {
            throw new NotSupportedException("The LAME MP3 encoder is not available on this machine.");
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => 0;
        public override long Position { get => 0; set { } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
