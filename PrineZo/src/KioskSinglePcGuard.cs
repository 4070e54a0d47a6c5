using System.Diagnostics;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Keeps a one-computer kiosk running between sessions.
/// </summary>
/// <remarks>
/// A small sibling process watches the kiosk's session token and starts the app again while Kiosk Mode is
/// saved. Clearing Kiosk Mode writes an exit marker and signals the guard to stop, so that exit is not undone.
/// </remarks>
public static class KioskSinglePcGuard
{
    public const string GuardFlag = "--kiosk-guard";
    private const string GuardMutexName = "LorleVel.Kiosk.Guard";
    private const string SessionMutexName = "LorleVel.Kiosk.Single";
    private const string StopName = "LorleVel.Kiosk.Guard.Stop";

    private static Mutex? _session;
    private static bool? _wanted;
    private static Mutex? _guard;

    /// <summary>Whether Kiosk Mode is saved on this computer, ready for Program.Main before WinForms opens.</summary>
    public static bool SavedKioskMode()
    {
        // Reading settings can throw on a damaged user config; that is read as Kiosk Mode off so
        // startup continues.
        try { return Properties.Settings.Default.KioskMode; }
        catch (Exception) { return false; }
    }

    /// <summary>Run the guard process when launched by the host. Returns true after it exits.</summary>
    public static bool RunIfRequested(IReadOnlyList<string> args)
    {
        if (!IsGuard(args))
            return false;
        RunLoop();
        return true;
    }

    public static bool IsGuard(IReadOnlyList<string> args)
    {
        foreach (var a in args)
        {
            if (string.Equals(a, GuardFlag, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Claim the kiosk session token for this process. While it is held, the guard starts no new kiosk.
    /// </summary>
    public static bool ClaimSession()
    {
        // A second claim in the same process keeps the token already held.
        if (_session != null)
            return true;
        var session = new Mutex(false, SessionMutexName);
        try
        {
            // Zero wait: if another process holds the token this one gives up at once instead of
            // blocking.
            if (!session.WaitOne(0))
            {
                session.Dispose();
                return false;
            }
        }
        catch (AbandonedMutexException)
        {
        }
        _session = session;
        return true;
    }

    /// <summary>Reconfigure the guard for the current Kiosk Mode switch.</summary>
    public static void Sync(bool wantGuard)
    {
        if (_wanted == wantGuard)
            return;
        // Turning off a guard that was never on only records the state, without writing an exit
        // marker or signalling a stop.
        if (!wantGuard && _wanted != true)
        {
            _wanted = false;
            return;
        }
        _wanted = wantGuard;
        if (wantGuard)
        {
            // The old exit marker is cleared before the guard starts, or the new guard would stop
            // at its first pass.
            ClearCleanExit();
            ClaimSession();
            StartGuardProcess();
        }
        else
        {
            // The marker is written before the session is released, so the guard sees it before it
            // could restart the app.
            MarkCleanExit();
            ReleaseSession();
        }
    }

    /// <summary>
    /// Stop the guard when an Administrator action clears Kiosk Mode and leaves the app, so the guard
    /// does not bring the kiosk back.
    /// </summary>
    public static void NoteAdministratorExit(bool singlePcKiosk)
    {
        if (!singlePcKiosk)
            return;
        _wanted = false;
        MarkCleanExit();
        ReleaseSession();
    }

    private static void RunLoop()
    {
        if (!ClaimGuard())
            return;
        // The wait doubles as the 1-second poll; a Set on the named event ends the loop at once.
        using var stop = new EventWaitHandle(false, EventResetMode.AutoReset, StopName);
        // A restart waits for the configured delay after the session was last seen gone.
        DateTimeOffset? lastRestart = null;
        while (!stop.WaitOne(1000))
        {
            try
            {
                if (File.Exists(CleanPath()))
                    break;
                if (SessionIsRunning())
                {
                    // While a session is live, the delay starts over.
                    lastRestart = null;
                    continue;
                }
                var now = DateTimeOffset.Now;
                // The first pass with no session starts the delay clock; a restart comes only
                // after KioskRestartPolicy.Delay.
                lastRestart ??= now;
                if (now - lastRestart.Value < KioskRestartPolicy.Delay)
                    continue;
                StartMainProcess();
                // After a start the clock restarts, so a slow or failed launch is retried only
                // after another full delay.
                lastRestart = now;
            }
            catch (Exception ex)
            {
                // A failed pass is logged and the loop goes on, so one error does not end the
                // guard.
                SimpleFileLogger.LogError("The kiosk guard pass failed.", ex);
            }
        }
        // The loop ends only on a stop signal or the exit marker, and the guard token is then
        // released.
        ReleaseGuard();
    }

    private static bool ClaimGuard()
    {
        var guard = new Mutex(false, GuardMutexName);
        try
        {
            // A second guard process exits at once while one already holds the guard token.
            if (!guard.WaitOne(0))
            {
                guard.Dispose();
                return false;
            }
        }
        catch (AbandonedMutexException)
        {
        }
        _guard = guard;
        return true;
    }

    private static void ReleaseGuard()
    {
        try { _guard?.ReleaseMutex(); }
        catch (Exception) { }
        _guard?.Dispose();
        _guard = null;
    }

    private static void ReleaseSession()
    {
        try { _session?.ReleaseMutex(); }
        catch (Exception) { }
        _session?.Dispose();
        _session = null;
    }

    private static bool SessionIsRunning()
    {
        try
        {
            // Successfully taking the token means no session holds it; it is released right away
            // so a new kiosk can claim it.
            using var session = new Mutex(false, SessionMutexName);
            bool free;
            try { free = session.WaitOne(0); }
            catch (AbandonedMutexException) { free = true; }
            if (free)
            {
                session.ReleaseMutex();
                return false;
            }
        }
        catch (AbandonedMutexException)
        {
            // An abandoned token is counted as no session, so the kiosk is restarted.
            return false;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    private static void StartGuardProcess()
    {
        // Start no second guard while one is already running.
        if (SessionIsRunningMutex(GuardMutexName))
            return;
        Start(GuardFlag);
    }

    private static void StartMainProcess()
    {
        Start(string.Empty);
    }

    private static void Start(string arguments)
    {
        // Environment.ProcessPath is tried first; the WinForms path is the fallback when it is
        // null.
        var exe = Environment.ProcessPath ?? Application.ExecutablePath;
        Process.Start(new ProcessStartInfo
        {
            FileName = exe,
            Arguments = arguments,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        });
    }

    /// <summary>Returns true while another process holds the named token.</summary>
    private static bool SessionIsRunningMutex(string name)
    {
        try
        {
            using var guard = new Mutex(false, name);
            bool free;
            try { free = guard.WaitOne(0); }
            catch (AbandonedMutexException) { free = true; }
            if (free)
            {
                guard.ReleaseMutex();
                return false;
            }
        }
        catch (AbandonedMutexException)
        {
            return false;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    private static void MarkCleanExit()
    {
        try
        {
            Directory.CreateDirectory(ThisPcDisplaysStore.DefaultDirectory());
            File.WriteAllText(CleanPath(), "exit");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The kiosk exit marker could not be written.", ex);
        }
        try
        {
            // Opening the named event also creates it, so Set is harmless when no guard is
            // running.
            using var stop = new EventWaitHandle(false, EventResetMode.AutoReset, StopName);
            stop.Set();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The kiosk guard could not be stopped.", ex);
        }
    }

    private static void ClearCleanExit()
    {
        try
        {
            if (File.Exists(CleanPath()))
                File.Delete(CleanPath());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The kiosk exit marker could not be cleared.", ex);
        }
    }

    private static string CleanPath()
    {
        return Path.Combine(ThisPcDisplaysStore.DefaultDirectory(), "kiosk-clean-exit.txt");
    }
}
