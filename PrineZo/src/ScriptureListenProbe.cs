using System.Runtime.Versioning;
using System.Threading;

namespace PrineZo;

/// <summary>Borrows the live capture hub for a few seconds to double-check the same words.</summary>
[SupportedOSPlatform("windows")]
public static class ScriptureListenProbe
{
    /// <summary>How long the one listening window reads, in seconds.</summary>
    public static readonly TimeSpan ListenFor = TimeSpan.FromSeconds(10);

    /// <summary>The longest time a listening window may take to start.</summary>
    public static readonly TimeSpan OpenLimit = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Listens for ten seconds to the given device and returns the transcribed words,
    /// or empty when no samples were captured in that window.
    /// </summary>
    public static async Task<string> HearAsync(string deviceId, IScriptureTranscriber transcriber, IProgress<int> level, CancellationToken cancellationToken)
    {
        // Filled from the capture callback thread and read after unlisten, so every touch goes
        // through gate.
        var samples = new List<float>();
        var gate = new object();
        // A fresh identity for this probe, so Unlisten removes only this listener and leaves the
        // live hub's others running.
        var owner = new object();
        try
        {
            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var start = Task.Run(() =>
                {
                    ScriptureCaptureHub.Listen(owner, deviceId, (buffer, loud) =>
                    {
                        level?.Report(loud);
                        lock (gate) samples.AddRange(buffer);
                    });
                }, cancellationToken);
                // Waits at most OpenLimit for the device to start; a hung open surfaces as
                // TimeoutException carrying the device id.
                if (!start.Wait(OpenLimit))
                {
                    start.ContinueWith(_ => ScriptureCaptureHub.Unlisten(owner), TaskScheduler.Default);
                    throw new TimeoutException(deviceId);
                }
                // Rethrows any failure from Listen itself once it has finished within the limit.
                start.GetAwaiter().GetResult();
            }, cancellationToken).ConfigureAwait(false);
            await Task.Delay(ListenFor, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            // Runs even on cancel or timeout so the hub never keeps calling back into this probe.
            ScriptureCaptureHub.Unlisten(owner);
        }
        float[] captured;
        lock (gate) captured = samples.ToArray();
        // Nothing captured means nothing to transcribe; the caller gets an empty string rather
        // than a transcriber call.
        if (captured.Length == 0) return string.Empty;
        return await transcriber.TranscribeAsync(captured, cancellationToken).ConfigureAwait(false);
    }
}
