using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Runs startup work that must not freeze the window. Anything that blocks runs elsewhere and reports back.
/// </summary>
public static class StartupSteps
{
    /// <summary>
    /// Put blocking work on a thread-pool thread, so the window thread never waits for it.
    /// </summary>
    public static void RunOffUi(string step, Action work)
    {
        if (work == null)
        {
            return;
        }

        // Wraps the sync work in a task so both overloads share one path for logging and catching
        // exceptions.
        RunOffUi(step, () =>
        {
            work();
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Run the returned task on the thread pool, without blocking the window thread. Exception handling
    /// lives in <see cref="RunAsync"/>.
    /// </summary>
    public static void RunOffUi(string step, Func<Task> work)
    {
        if (work == null)
        {
            return;
        }

        if (OnWindowThread())
        {
            // Task.Run leaves the window's synchronization context behind, so the work neither
            // runs on that thread nor resumes on it.
            Task.Run(() => RunAsync(step, work));
            return;
        }

        // Already off the window thread, so run it here.
        _ = RunAsync(step, work);
    }

    /// <summary>Run <paramref name="work"/> on the control's window thread, or right here when the control is gone,
    /// has no handle, or no invoke is needed.</summary>
    public static void OnUi(Control control, Action work)
    {
        if (work == null)
        {
            return;
        }

        // Without a live handle BeginInvoke would throw, so the work runs inline on the caller's
        // thread instead.
        if (control != null && !control.IsDisposed && control.IsHandleCreated && control.InvokeRequired)
        {
            control.BeginInvoke(work);
        }
        else
        {
            work();
        }
    }

    /// <summary>
    /// Say what is starting before it starts, and how long it took afterwards. The loading window shows
    /// one phrase while the work runs; the log gets both ends, so a freeze report names what was running
    /// rather than only that something earlier finished.
    /// </summary>
    public static void RunReported(string splashKey, string step, Action work)
    {
        if (work == null)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(splashKey))
        {
            StartupSplash.Report(splashKey);
        }

        var name = string.IsNullOrWhiteSpace(step) ? "Schema step" : step.Trim();
        SimpleFileLogger.LogInfo("Schema step began: " + name + ".");
        var watch = Stopwatch.StartNew();
        try
        {
            work();
        }
        finally
        {
            watch.Stop();
            SimpleFileLogger.LogInfo(
                "Schema step finished: " + name + " (" + watch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms).");
        }
    }

    /// <summary>
    /// Like <see cref="RunReported"/> but without a loading-window phrase; <paramref name="work"/> runs
    /// right here, so the time spent in it is attributable.
    /// </summary>
    public static void Measure(string step, Action work)
    {
        RunReported(string.Empty, step, work);
    }

    /// <summary>
    /// Start work that does not need to finish before startup reports that it is complete. <paramref name="step"/>
    /// names it in the log and says which step failed. Exceptions are caught inside; failures are logged and do not interrupt the main thread.
    /// </summary>
    public static void RunInBackground(string step, Func<Task> work)
    {
        if (work == null)
        {
            return;
        }

        // Always on the pool, even when called from a pool thread, so the caller never runs any of
        // the work itself.
        Task.Run(() => RunAsync(step, work));
    }

    static bool OnWindowThread()
    {
        // Only the WinForms context counts. Another context is treated as off the window thread.
        return SynchronizationContext.Current is WindowsFormsSynchronizationContext;
    }

    static async Task RunAsync(string step, Func<Task> work)
    {
        var name = string.IsNullOrWhiteSpace(step) ? "Background step" : step.Trim();

        // From here until it finishes, every query is a background query and backs off. The flag is async-local, so 
        // it covers the awaits below even when they resume on different threads.
        using var background = DatabaseUnreachable.BackgroundScope();

        try
        {
            SimpleFileLogger.LogInfo("Background step began: " + name + (DatabaseUnreachable.IsDown ? " (church database unreachable; its database work backs off)." : "."));

            var watch = Stopwatch.StartNew();
            await work().ConfigureAwait(false);

            SimpleFileLogger.LogInfo(
                "Background step finished: " + name + " (" + watch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms).");
        }
        catch (Exception ex) when (DatabaseUnreachable.Is(ex))
        {
            DatabaseUnreachable.LogWarning("background step " + name, ex);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Background step failed: " + name + ".", ex);
        }
    }
}
