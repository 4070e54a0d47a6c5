using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// The PCM of a spoken text, chunk by chunk, as one playing stream. Playback starts with the first
/// chunk; while more chunks are still coming the player is fed silence, so it keeps running. After
/// <see cref="Complete"/> the stream ends once the queued bytes are read, and <see cref="Drained"/>
/// completes. <see cref="Cancel"/> ends the stream at once.
/// </summary>
public sealed class SpeechPcmQueue : IWaveProvider, IDisposable
{
    private readonly object _gate = new();
    private readonly Queue<byte[]> _chunks = new();
    private readonly TaskCompletionSource<bool> _drained = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private byte[]? _current;
    private int _offset;
    private bool _complete;
    private bool _cancelled;

    public SpeechPcmQueue(WaveFormat format)
    {
        WaveFormat = format ?? throw new ArgumentNullException(nameof(format));
    }

    public WaveFormat WaveFormat { get; }

    /// <summary>Completes when every queued byte has been handed to the player after Complete, or on Cancel.</summary>
    public Task Drained => _drained.Task;

    public void Enqueue(byte[] pcm)
    {
        if (pcm == null || pcm.Length == 0) return;
        lock (_gate)
        {
            if (_complete || _cancelled) return;
            _chunks.Enqueue(pcm);
        }
    }

    /// <summary>No more chunks will come.</summary>
    public void Complete()
    {
        lock (_gate)
        {
            _complete = true;
            if (_current == null && _chunks.Count == 0) _drained.TrySetResult(true);
        }
    }

    public void Cancel()
    {
        lock (_gate)
        {
            _cancelled = true;
            _chunks.Clear();
            _current = null;
        }
        _drained.TrySetResult(true);
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        lock (_gate)
        {
            if (_cancelled) return 0;

            int written = 0;
            while (written < count)
            {
                if (_current == null)
                {
                    if (_chunks.Count == 0) break;
                    _current = _chunks.Dequeue();
                    _offset = 0;
                }

                int take = Math.Min(count - written, _current.Length - _offset);
                Buffer.BlockCopy(_current, _offset, buffer, offset + written, take);
                written += take;
                _offset += take;
                if (_offset >= _current.Length) _current = null;
            }

            if (written < count && _complete == false)
            {
                // More text is still being spoken: silence keeps the player running. The count is
                // kept to whole sample frames.
                int align = Math.Max(1, WaveFormat.BlockAlign);
                int fill = (count - written) / align * align;
                Array.Clear(buffer, offset + written, fill);
                written += fill;
            }

            if (_complete && _current == null && _chunks.Count == 0) _drained.TrySetResult(true);
            return written;
        }
    }

    public void Dispose()
    {
        Cancel();
    }
}
