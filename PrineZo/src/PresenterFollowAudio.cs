using System.Runtime.Versioning;
using System.Windows.Forms;
using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// Records the chosen input device as 16-bit 16 kHz mono PCM, reports its level,
/// and hands over the audio in chunks a few seconds at a time so the presenter can
/// follow where the room is.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class PresenterFollowAudio : IDisposable
{
    /// <summary>
    /// Names come back in device-index order, so the list position is the deviceIndex that Start
    /// expects. If enumeration fails, the names collected so far are returned.
    /// </summary>
    public static IReadOnlyList<string> DeviceNames()
    {
        List<string> names = new();
        try
        {
            int count = WaveInEvent.DeviceCount;
            for (int i = 0; i < count; i++)
            {
                names.Add(WaveInEvent.GetCapabilities(i).ProductName);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not list recording devices. " + ex.Message);
        }

        return names;
    }

    private readonly object _gate = new();
    private WaveInEvent? _wave;
    private FollowAudioWindow? _pace;
    private int _generation;

    /// <summary>0–100, for the meter. Fires on the capture thread — the caller marshals.</summary>
    public event Action<int>? Level;

    /// <summary>
    /// Every buffer received, before it is cut into chunks.
    /// </summary>
    public event Action<byte[]>? Samples;

    /// <summary>A whole chunk and the generation it was heard under.</summary>
    public event Action<byte[], int>? Chunk;

    /// <summary>
    /// A single length means a chunk every N ms that covers N ms, so consecutive chunks do not
    /// overlap.
    /// </summary>
    public void Start(int deviceIndex, int chunkMilliseconds = 4000)
        => Start(deviceIndex, chunkMilliseconds, chunkMilliseconds);

    public void Start(int deviceIndex, int intervalMilliseconds, int windowMilliseconds)
        => Start(deviceIndex, intervalMilliseconds, windowMilliseconds, 0);

    public void Start(int deviceIndex, int intervalMilliseconds, int windowMilliseconds, int generation)
    {
        // Any earlier device is closed first, so two recorders never feed the same window.
        Stop();
        lock (_gate)
        {
            _generation = generation;
            // A fresh window starts empty, so audio from an earlier session cannot complete a
            // chunk here.
            _pace = new FollowAudioWindow(intervalMilliseconds, windowMilliseconds);
        }

        _wave = new WaveInEvent
        {
            DeviceNumber = deviceIndex,
            WaveFormat = new WaveFormat(16000, 16, 1),
            BufferMilliseconds = 200
        };
        _wave.DataAvailable += OnData;
        _wave.StartRecording();
    }


    public void Stop()
    {
        WaveInEvent? wave;
        // The field is taken and cleared under the lock. A second Stop, or Dispose after Stop,
        // then finds null and does nothing.
        lock (_gate)
        {
            wave = _wave;
            _wave = null;
        }

        if (wave is null)
        {
            return;
        }

        try
        {
            // Unhooking before StopRecording keeps a late buffer from being fed into a window that
            // is about to be reset.
            wave.DataAvailable -= OnData;
            wave.StopRecording();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not stop the auto-follow input. " + ex.Message);
        }

        // Dispose runs even if stopping threw, so the device handle is never kept.
        wave.Dispose();

        lock (_gate)
        {
            if (_pace is { } arriving)
            {
                arriving.Reset();
            }
        }
    }

    /// <summary>
    /// Lets the partly-built chunk go without closing the input — turning the feature
    /// off mid-chunk must not end up scoring half a second of words against a set
    /// nobody saw light over.
    /// </summary>
    public void DropPartial()
    {
        lock (_gate)
        {
            if (_pace is { } arriving)
            {
                arriving.Reset();
            }
        }
    }

    /// <summary>
    /// Switches to a new generation and clears the partial chunk under the same lock,
    /// so a chunk still being built cannot come out under the new number.
    /// </summary>
    public void Retire(int generation)
    {
        lock (_gate)
        {
            _generation = generation;
            if (_pace is { } arriving)
            {
                arriving.Reset();
            }
        }
    }

    /// <inheritdoc />
    public void Dispose() => Stop();

    private void OnData(object? sender, WaveInEventArgs e)
    {
        if (e.BytesRecorded <= 0)
        {
            return;
        }

        Level?.Invoke(PresenterAudioLevel.Percent(e.Buffer, e.BytesRecorded));
        // The capture buffer is reused for the next read, so Samples subscribers get their own
        // copy.
        byte[] stop = new byte[e.BytesRecorded];
        Buffer.BlockCopy(e.Buffer, 0, stop, 0, e.BytesRecorded);
        Samples?.Invoke(stop);

        byte[]? chunk;
        int generation;
        lock (_gate)
        {
            // The chunk and the generation are read under one lock, so a Retire can never pair an
            // old chunk with a new number.
            chunk = _pace?.Add(e.Buffer, e.BytesRecorded);
            generation = _generation;
        }

        if (chunk is not null)
        {
            // Raised outside the lock, so a slow handler never blocks Retire or Stop.
            Chunk?.Invoke(chunk, generation);
        }
    }
}
