using NAudio.Wave;

namespace PrineZo;

/// <summary>A microphone that live scripture can listen to: its id (the recording device number) and name.</summary>
public sealed class ScriptureCaptureDevice
{
    public ScriptureCaptureDevice(string id, string name)
    {
        Id = id;
        Name = name;
    }

    public string Id { get; }
    public string Name { get; }

    // The device lists show the name.
    public override string ToString() => Name;
}

/// <summary>Lists the recording devices, giving up after a time so a hung driver cannot hold a page.</summary>
public static class ScriptureCaptureDevices
{
    public static IReadOnlyList<ScriptureCaptureDevice> ListWithin(TimeSpan limit)
    {
        Task<IReadOnlyList<ScriptureCaptureDevice>> listing = Task.Run(List);
        return listing.Wait(limit) ? listing.Result : Array.Empty<ScriptureCaptureDevice>();
    }

    private static IReadOnlyList<ScriptureCaptureDevice> List()
    {
        var devices = new List<ScriptureCaptureDevice>();
        try
        {
            int count = WaveInEvent.DeviceCount;
            for (int i = 0; i < count; i++)
            {
                devices.Add(new ScriptureCaptureDevice(i.ToString(System.Globalization.CultureInfo.InvariantCulture), WaveInEvent.GetCapabilities(i).ProductName));
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not list recording devices for live scripture. " + ex.Message);
        }
        return devices;
    }
}

/// <summary>
/// One open microphone shared by everyone listening for live scripture (the settings page meter,
/// the listen panel, the probe): 16 kHz mono samples and a 0–100 level go to each listener, on the
/// capture thread. The device closes when the last listener leaves.
/// </summary>
public static class ScriptureCaptureHub
{
    private static readonly object Gate = new();
    private static readonly Dictionary<object, Action<float[], int>> Listeners = new();
    private static WaveInEvent? _wave;
    private static string _deviceId = string.Empty;

    /// <summary>The microphone stopped on its own or could not be opened again.</summary>
    public static event Action<Exception>? Failed;

    public static void Listen(object owner, string deviceId, Action<float[], int> samples)
    {
        lock (Gate)
        {
            Listeners[owner] = samples;
            if (_wave != null && string.Equals(_deviceId, deviceId, StringComparison.Ordinal)) return;
            Close();
            if (!int.TryParse(deviceId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int number))
                throw new ArgumentException("Unknown recording device " + deviceId + ".", nameof(deviceId));
            var wave = new WaveInEvent { DeviceNumber = number, WaveFormat = new WaveFormat(16000, 16, 1), BufferMilliseconds = 100 };
            wave.DataAvailable += OnData;
            wave.RecordingStopped += OnStopped;
            wave.StartRecording();
            _wave = wave;
            _deviceId = deviceId;
        }
    }

    public static void Unlisten(object owner)
    {
        lock (Gate)
        {
            Listeners.Remove(owner);
            if (Listeners.Count == 0) Close();
        }
    }

    private static void Close()
    {
        WaveInEvent? wave = _wave;
        _wave = null;
        _deviceId = string.Empty;
        if (wave == null) return;
        wave.DataAvailable -= OnData;
        wave.RecordingStopped -= OnStopped;
        try { wave.StopRecording(); } catch (Exception ex) { SimpleFileLogger.LogWarning("Live scripture device did not stop cleanly. " + ex.Message); }
        wave.Dispose();
    }

    private static void OnData(object? sender, WaveInEventArgs e)
    {
        int count = e.BytesRecorded / 2;
        var buffer = new float[count];
        float peak = 0;
        for (int i = 0; i < count; i++)
        {
            float sample = BitConverter.ToInt16(e.Buffer, i * 2) / 32768f;
            buffer[i] = sample;
            peak = Math.Max(peak, Math.Abs(sample));
        }
        int level = (int)Math.Round(peak * 100);
        Action<float[], int>[] listeners;
        lock (Gate) listeners = Listeners.Values.ToArray();
        foreach (Action<float[], int> listener in listeners) listener(buffer, level);
    }

    private static void OnStopped(object? sender, StoppedEventArgs e)
    {
        if (e.Exception == null) return;
        lock (Gate)
        {
            if (!ReferenceEquals(sender, _wave)) return;
            Close();
        }
        Failed?.Invoke(e.Exception);
    }
}
