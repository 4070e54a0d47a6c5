using System.IO;

namespace PrineZo;

// The recording side of the lyric follow. NAudio hands over whatever slice the
// device produced last, so only the number of bytes that actually arrived
// counts toward an interval.
public sealed class FollowAudioWindow
{
    private MemoryStream _pcm = new();
    private int _sinceEmit;
    private readonly int _intervalBytes;
    private readonly int _windowBytes;

    public FollowAudioWindow(int intervalMilliseconds, int windowMilliseconds)
    {
        // Interval is held to 200..8000 ms and the window is never shorter than one interval.
        int step = Math.Clamp(intervalMilliseconds, 200, 8000);
        int span = Math.Clamp(windowMilliseconds, step, 8000);
        _intervalBytes = Bytes(step);
        _windowBytes = Bytes(span);
    }

    // PCM runs 32000 bytes a second.
    public static int Bytes(int milliseconds) => 32000 * Math.Max(0, milliseconds) / 1000;

    // A slide change begins a new recording, so what was said before this slide
    // cannot be sent with it.
    public void Reset()
    {
        // A new stream rather than clearing the old one, so a window already returned is not
        // affected.
        _pcm = new MemoryStream();
        _sinceEmit = 0;
    }

    // The newest window once a full interval of new audio is buffered, otherwise
    // null.
    public byte[]? Add(byte[]? buffer, int count)
    {
        if (buffer is null || count <= 0 || _intervalBytes <= 0)
        {
            return null;
        }
        // Never reads past the end of the buffer when the count claims more than it holds.
        int add = Math.Min(count, buffer.Length);
        _pcm.Write(buffer, 0, add);
        _sinceEmit += add;
        if (_sinceEmit < _intervalBytes)
        {
            return null;
        }
        // Only one interval is taken off, so surplus bytes count toward the next one instead of
        // being dropped.
        _sinceEmit -= _intervalBytes;
        byte[] all = _pcm.ToArray();
        int size = Math.Min(all.Length, _windowBytes);
        var window = new byte[size];
        // The newest bytes are taken from the end, up to one window.
        Buffer.BlockCopy(all, all.Length - size, window, 0, size);
        if (all.Length > _windowBytes)
        {
            _pcm = new MemoryStream();
            // The stream is trimmed to one window so it never grows past what the next emit can
            // send.
            _pcm.Write(all, all.Length - _windowBytes, _windowBytes);
        }
        return window;
    }
}
