using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;

namespace PrineZo;

/// <summary>
/// The way to call PowerPoint over COM. A call refused because PowerPoint is busy
/// is retried with a growing backoff inside a bounded budget; every other failure
/// propagates at once. Acquisition attaches to a running instance when one answers
/// and starts a new one otherwise.
/// </summary>
public static partial class PowerPointCom
{
    /// <summary>Total time a call may spend retrying while busy.</summary>
    public static readonly TimeSpan RetryBudget = TimeSpan.FromSeconds(15);

    /// <summary>MK_E_UNAVAILABLE: no instance registered in the running-object table, as distinct from busy.</summary>
    private const int MkEUnavailable = unchecked((int)0x800401e3);

    /// <summary>PowerPoint.Application ProgID CLSID.</summary>
    public static readonly Guid ApplicationClsid = new("91493441-5A91-11CF-8700-00AA0060263B");

    /// <summary>Backoff between retries: 200, 400, 800, 1600ms, then 3.2s.</summary>
    public static TimeSpan Backoff(int attempt)
    {
        // A negative attempt is treated as the first one.
        if (attempt < 0)
        {
            attempt = 0;
        }
        // The exponent is capped at 4, so 200·2^4 gives 3200ms at most, and large attempts cannot
        // overflow the shift.
        var shift = Math.Min(attempt, 4);
        return TimeSpan.FromMilliseconds(200 * (1 << shift));
    }

    /// <summary>Retries an operation that returns nothing.</summary>
    public static void Retry(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        Retry<bool>(() =>
        {
            action();
            return true;
        });
    }

    /// <summary>
    /// Retries while the callee reports busy, and only then: every other failure
    /// propagates at once, because retrying a genuine error only delays it.
    ///
    /// <para>The budget bounds the whole unit of work. The same deadline is pushed into
    /// this thread's message filter, so calls refused inside COM stop retrying at the
    /// same moment. Once the deadline has passed, the busy exception is rethrown.</para>
    ///
    /// <para>The injectable clock and wait exist so the bound can be pinned to an exact
    /// figure in a test.</para>
    /// </summary>
    public static T Retry<T>(Func<T> action, TimeSpan? budget = default, Action<TimeSpan>? wait = null, Func<DateTime>? clock = null)
    {
        ArgumentNullException.ThrowIfNull(action);
        // A negative budget is clamped to zero, so the first busy failure is rethrown.
        var limit = budget ?? RetryBudget;
        if (limit < TimeSpan.Zero)
        {
            limit = TimeSpan.Zero;
        }

        wait ??= delay => Thread.Sleep(delay);
        clock ??= () => DateTime.UtcNow;
        // The deadline is fixed once for the whole unit of work; attempts after the first do not
        // extend it.
        var deadline = clock() + limit;

        // The filter gets the same deadline, so waits inside COM and waits here end at the same
        // moment.
        OleMessageFilter.PushDeadline(deadline);
        try
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (Exception exception) when (IsBusy(exception))
                {
                    var now = clock();
                    // The original busy exception is rethrown with its stack, not wrapped.
                    if (now >= deadline)
                    {
                        throw;
                    }

                    var delay = Backoff(attempt);
                    var remaining = deadline - now;
                    // The wait is cut to what remains. Example: attempt 3 wants 1600ms, and with
                    // 500ms left only 500 is waited.
                    if (delay > remaining)
                    {
                        delay = remaining;
                    }

                    if (delay > TimeSpan.Zero)
                    {
                        wait(delay);
                    }
                }
            }
        }
        finally
        {
            // The pop is in finally, so the filter's stack stays balanced when the action throws a
            // non-busy error.
            OleMessageFilter.PopDeadline();
        }
    }

    /// <summary>
    /// Waits until the probe is no longer refused as busy, within the retry budget.
    /// </summary>
    public static void WaitUntilReady(Action probe)
    {
        ArgumentNullException.ThrowIfNull(probe);
        Retry(probe);
    }

    /// <summary>
    /// Decides how to obtain the application from a snapshot of the machine, and
    /// nothing else. No process handle, no COM, no window: the policy is tested by
    /// constructing values rather than by arranging PowerPoint.
    ///
    /// No process means create, any responsive process means attach, and processes
    /// that are all unresponsive are reported as hung.
    /// </summary>
    public static PowerPointAcquirePlan Plan(IReadOnlyList<PowerPointProcessSnapshot>? processes)
    {
        if (processes is null || processes.Count == 0)
        {
            return PowerPointAcquirePlan.Create;
        }

        // One responsive process is enough to try attaching, even if others are hung.
        if (processes.Any(static process => process.IsResponsive))
        {
            return PowerPointAcquirePlan.Attach;
        }

        return PowerPointAcquirePlan.Hung;
    }

    /// <summary>
    /// Reads the machine into snapshots and releases every handle it obtained.
    /// Best-effort by design, because the answer is only ever used to narrow a
    /// decision: a process that exits between enumeration and inspection is
    /// skipped rather than reported.
    /// </summary>
    public static IReadOnlyList<PowerPointProcessSnapshot> SnapshotRunning()
    {
        var snapshots = new List<PowerPointProcessSnapshot>();
        foreach (var process in Process.GetProcessesByName("POWERPNT"))
        {
            try
            {
                // Inspecting a process that has already exited throws, so it is skipped here.
                if (process.HasExited)
                {
                    continue;
                }

                var responding = false;
                try
                {
                    responding = process.Responding;
                }
                catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
                {
                    responding = false;
                }

                var hasWindow = false;
                try
                {
                    hasWindow = process.MainWindowHandle != IntPtr.Zero;
                }
                catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
                {
                    hasWindow = false;
                }

                snapshots.Add(new PowerPointProcessSnapshot(responding, hasWindow));
            }
            catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
            {
                // The process went away while it was being inspected; it is no longer there to be hung.
            }
            finally
            {
                // Every Process object holds a handle, released here whether or not it was
                // inspected.
                process.Dispose();
            }
        }

        return snapshots;
    }

    /// <summary>
    /// Obtains the application: attaches when the plan says a responsive instance is
    /// running, and creates one when attaching is not planned or finds nothing. Each
    /// step is retried while PowerPoint reports busy.
    /// </summary>
    public static Application Acquire(PowerPointAcquirePlan plan)
    {
        Application? application = null;
        if (plan == PowerPointAcquirePlan.Attach)
        {
            // A busy refusal while attaching is retried; a null result falls through to creating a
            // new instance.
            application = Retry(TryAttach);
        }

        application ??= Retry(Create);

        var ready = application;

        // Made visible on every acquisition, not once at creation, and then probed
        // until it answers. Both calls are idempotent, so repeating them is free.
        Retry(() => ready.Visible = Microsoft.Office.Core.MsoTriState.msoTrue);
        // Reading Presentations.Count is a cheap call that succeeds only once PowerPoint answers
        // COM calls.
        WaitUntilReady(() => _ = ready.Presentations.Count);
        return ready;
    }

    /// <summary>
    /// Attaches to a running instance through the running-object table. A miss is
    /// simply null.
    /// </summary>
    public static Application? TryAttach()
    {
        var instance = GetRunningObject();
        // The cast succeeds only when the running object implements the PowerPoint Application
        // interface.
        return instance is null ? null : (Application)instance;
    }

    /// <summary>
    /// Starts a new instance, by ProgID where it resolves and by CLSID where it does
    /// not.
    /// </summary>
    public static Application Create()
    {
        // The fixed CLSID covers a machine where the ProgID does not resolve.
        var type = Type.GetTypeFromProgID("PowerPoint.Application") ?? Type.GetTypeFromCLSID(ApplicationClsid);
        if (type is null)
        {
            // The HRESULT is the standard REGDB_E_CLASSNOTREG, so callers can tell a missing
            // registration apart from a busy one.
            throw new COMException("PowerPoint.Application is not registered.", unchecked((int)0x80040154));
        }

        var instance = Activator.CreateInstance(type)
            ?? throw new COMException("PowerPoint.Application did not start.", unchecked((int)0x80004005));
        return (Application)instance;
    }

    /// <summary>
    /// A last resort for a process that owns no answerable object: kill it rather
    /// than letting it pile up.
    /// </summary>
    public static void CloseStuck()
    {
        foreach (var process in Process.GetProcessesByName("POWERPNT"))
        {
            try
            {
                // Killing a process that has already exited throws, so it is checked first.
                if (process.HasExited == false)
                {
                    process.Kill();
                    // The wait is bounded at two seconds so one slow exit cannot hold up the loop.
                    process.WaitForExit(2000);
                }
            }
            catch (Exception exception) when (exception is InvalidOperationException or System.ComponentModel.Win32Exception)
            {
                // The process could not be closed; the failure is logged and the next one is tried.
                SimpleFileLogger.WriteWarning("PowerPoint is busy while closing a stuck PowerPoint.", exception);
            }
            finally
            {
                process.Dispose();
            }
        }
    }

    /// <summary>
    /// Last-resort open for a deck through the shell. Returns the started process's
    /// main window so the caller can parent it, or zero. A failure is reported as a
    /// warning rather than swallowed.
    /// </summary>
    public static nint TryShellOpen(string filePath)
    {
        // An empty or missing path returns zero without starting anything.
        if (string.IsNullOrWhiteSpace(filePath) || File.Exists(filePath) == false)
        {
            return nint.Zero;
        }

        try
        {
            var info = new ProcessStartInfo(filePath) { UseShellExecute = true };
            var process = Process.Start(info);
            if (process is null)
            {
                return nint.Zero;
            }

            try
            {
                // Gives the started process a moment to show its window.
                process.WaitForInputIdle(1500);
            }
            catch (InvalidOperationException)
            {
                // Raised when the process has no message loop to wait on. The handle below still stands.
            }

            // This can still be zero when the window has not appeared yet.
            return process.MainWindowHandle;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.WriteWarning("PowerPoint is busy. The deck could not be opened from the shell.", exception);
            return nint.Zero;
        }
    }

    /// <summary>
    /// Releases a COM object, ignoring the cases that have no reference to release.
    /// </summary>
    public static void Release(object? com)
    {
        // Non-COM objects and null are ignored, because FinalReleaseComObject throws for them.
        if (com is null || Marshal.IsComObject(com) == false)
        {
            return;
        }

        try
        {
            // This drops every runtime reference to the object, so no other wrapper of the same
            // object may be used afterwards.
            Marshal.FinalReleaseComObject(com);
        }
        catch (Exception exception) when (exception is COMException or InvalidComObjectException)
        {
            // Already released elsewhere; the caller just wanted it gone.
        }
    }

    /// <summary>
    /// Looks up this user's running PowerPoint by the CLSID its ProgID resolves to,
    /// falling back to the known CLSID. Null only when nothing is registered, which
    /// is the one condition that means "create, not wait".
    /// </summary>
    private static object? GetRunningObject()
    {
        var clsid = ApplicationClsid;
        // On failure the known CLSID is used as it stands.
        if (CLSIDFromProgID("PowerPoint.Application", out var fromProgId) == 0)
        {
            clsid = fromProgId;
        }

        var result = GetActiveObject(ref clsid, IntPtr.Zero, out var pUnk);
        // MK_E_UNAVAILABLE is the only result that means create; any other failure is thrown so
        // Retry can judge whether it is busy.
        if (result == MkEUnavailable)
        {
            return null;
        }

        if (result != 0)
        {
            Marshal.ThrowExceptionForHR(result);
        }

        try
        {
            // GetObjectForIUnknown takes its own reference, so the pointer from GetActiveObject is
            // released in finally.
            return Marshal.GetObjectForIUnknown(pUnk);
        }
        finally
        {
            if (pUnk != IntPtr.Zero)
            {
                Marshal.Release(pUnk);
            }
        }
    }

    [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
    private static extern int CLSIDFromProgID(string progId, out Guid clsid);

    [DllImport("oleaut32.dll")]
    private static extern int GetActiveObject(ref Guid rclsid, IntPtr reserved, out IntPtr ppunk);
}

/// <summary>
/// A read-only fact about one PowerPoint process at one moment, reported by the
/// operating system rather than by PowerPoint. It carries no handle and so holds
/// no lock on the process it describes.
///
/// Responding answers "is its message loop making progress", and HasMainWindow
/// whether it owns a main window.
///
/// The record exists so that <see cref="PowerPointCom.Plan"/> can be tested
/// against a fixed argument instead of a live PowerPoint.
/// </summary>
public readonly record struct PowerPointProcessSnapshot(bool Responding, bool HasMainWindow)
{
    /// <summary>True when the process is alive and answering, so a COM attach can be tried.</summary>
    public bool IsResponsive => Responding && HasMainWindow;

    /// <summary>True when the process exists but is not responding or owns no main window.</summary>
    public bool IsHungOrOrphaned => !Responding || !HasMainWindow;
}
