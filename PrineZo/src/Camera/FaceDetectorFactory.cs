using Microsoft.ML.OnnxRuntime;

namespace PrineZo.Camera;

/// <summary>
/// Hands out the one face finder LorleVel uses on this computer.
///
/// YuNet, the small neural network that ships in the app, is tried
/// first. When it cannot start here, the face finder built into
/// Windows is tried next.
///
/// The detector is shared by everyone who asks for it.
/// </summary>
public static class FaceDetectorFactory
{
    /// <summary>
    /// One waiter at a time, so two first callers never build two detectors.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    private static IFaceDetector? _shared;
    /// <summary>
    /// Set once neither detector could start; after that no start is tried again.
    /// </summary>
    private static bool _failed;

    /// <summary>
    /// Start a detector the first time anything asks for one, keep it
    /// in memory, and share the same one after that.
    ///
    /// If neither detector can start, you get null, and every later
    /// ask gets the same answer without trying again.
    /// </summary>
    public static async Task<IFaceDetector?> GetAsync()
    {
        // Fast path without the lock once the outcome is known either way.
        if (_shared != null || _failed) return _shared;

        // Two callers can ask at the same time, so check once more
        // inside the lock before starting anything.
        await Gate.WaitAsync().ConfigureAwait(false);
        try
        {
            // Another caller may have finished starting while this one waited for the lock.
            if (_shared != null || _failed) return _shared;

            try
            {
                // Loading reads the model that ships in the app and
                // builds the network, which takes a moment.
                _shared = await Task.Run(() => (IFaceDetector)new YuNetFaceDetector())
                    .ConfigureAwait(false);
                SimpleFileLogger.LogInfo(
                    "Auto framing: YuNet face finder started on this computer.");
                return _shared;
            }
            catch (Exception ex) when (
                ex is DllNotFoundException or TypeInitializationException
                   or BadImageFormatException or InvalidDataException
                   or EntryPointNotFoundException or IOException
                   or UnauthorizedAccessException or OnnxRuntimeException)
            {
                // The neural network cannot start here. Fall back to
                // the face finder Windows already has rather than
                // turning auto framing off.
                SimpleFileLogger.LogWarning(
                    "Auto framing: YuNet could not start (ONNX Runtime may need the Microsoft Visual C++ 2015-2022 runtime). Trying the Windows face finder.",
                    ex);
            }

            try
            {
                // The Windows face finder is only tried on Windows 10 or later; on anything older
                // _shared stays null and this counts as a failure.
                if (OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240, 0))
                {
                    _shared = await WindowsFaceDetector.CreateAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (
                ex is System.Runtime.InteropServices.COMException or UnauthorizedAccessException
                   or NotSupportedException or TypeLoadException)
            {
                SimpleFileLogger.LogWarning(
                    "Auto framing: the Windows face finder could not start.", ex);
            }

            if (_shared == null)
            {
                // Remembered for good, so a computer with no face finder does not pay for a failed
                // start on every frame.
                _failed = true;
                SimpleFileLogger.LogWarning(
                    "Auto framing: no face finder can start on this computer. Manual camera buttons still work.");
            }
            else
            {
                SimpleFileLogger.LogInfo(
                    "Auto framing: Windows face finder started on this computer.");
            }

            return _shared;
        }
        finally
        {
            // Released on every path, including the early returns above.
            Gate.Release();
        }
    }
}
