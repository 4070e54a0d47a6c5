/*
 * Watches whether the thread that called Start still runs its message queue. A background thread
 * wakes about once a second and posts a small ping to that thread through a hidden control. It
 * passes send, acknowledgement, sleep and debugger facts to a UiFreezeClock, which decides whether
 * to report a freeze, a recovery or a freeze that persists. Freezes are logged and may be mailed,
 * and recoveries are only logged. A persisting freeze either relaunches the program at once or
 * shows a restart prompt on its own thread, depending on the role.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PrineZo.Forms;

namespace PrineZo
{
    /// <summary>
    /// Notices when this program's screen stops answering, logs a report, and may send one
    /// support report per church and role each day. When the screen stays frozen it restarts
    /// the program or asks whether to restart it.
    /// </summary>
    public static class UiFreezeWatchdog
    {
        /// <summary>
        /// Guards _clock, _anchor, _thread and _role, so the background thread reads a matching set
        /// and Hold and Release reach the clock that Start created.
        /// </summary>
        private static readonly object Gate = new object();

        private static UiFreezeClock _clock;
        /// <summary>
        /// Created on the thread that calls Start, and its handle binds it to that thread, so
        /// BeginInvoke on it runs the ping acknowledgement there.
        /// </summary>
        private static Control _anchor;
        /// <summary>
        /// Assigned only in Start and never cleared, so the setup in Start runs at most once per
        /// process; a later Start after Stop returns early.
        /// </summary>
        private static Thread _thread;

        // Read on the UI thread, so the background thread does not have to ask for them later.
        private static string _role = "Staff";
        private static string _stacks = string.Empty;
        /// <summary>
        /// Refreshed by each ping acknowledgement, so it names the screen that was showing the last
        /// time the watched thread answered.
        /// </summary>
        private static string _screen = "(none)";

        // Holds may nest; the clock is released only when the last hold is released.
        private static int _holdCount;
        /// <summary>
        /// Set to 1 by Stop; the loop reads it atomically before each pass and exits once it is
        /// nonzero.
        /// </summary>
        private static int _stop;
        /// <summary>
        /// Is 1 while a restart prompt is showing; OnStillFrozen claims it with CompareExchange and
        /// ShowPrompt clears it.
        /// </summary>
        private static int _prompting;

        /// <summary>
        /// Ping ids come from Interlocked.Increment, so the first id is 1 and each later one is
        /// larger.
        /// </summary>
        private static long _nextPing;
        /// <summary>
        /// Wall and awake readings from the previous pass, touched only by the background thread;
        /// _haveAwake stays false until the first good reading, so no gap is ever measured against
        /// zero.
        /// </summary>
        private static DateTime _previousWall;
        private static TimeSpan _previousAwake;
        private static bool _haveAwake;

        /// <summary>
        /// Returns time since boot in 100-nanosecond units, not counting time the machine spent
        /// asleep or hibernating.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool QueryUnbiasedInterruptTime(out ulong unbiasedTime);

        public static void Start()
        {
            // Helper processes with these two roles do not run a watchdog of their own.
            string role = UserSettingsWriteGate.ProcessRole;
            if (string.Equals(role, "Watchdog", StringComparison.Ordinal)
                || string.Equals(role, "Guard", StringComparison.Ordinal))
                return;

            lock (Gate)
            {
                if (_thread != null)
                    return;

                try
                {
                    // Reading Handle forces the window handle to exist now, on this thread; if
                    // that fails, the watchdog logs and stays off.
                    _anchor = new Control();
                    IntPtr touch = _anchor.Handle;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.WriteError("The UI freeze watchdog did not start. " + ex.Message, null);
                    _anchor = null;
                    return;
                }

                _role = UiFreezeRole.Current();
                _screen = ScreenOnThisThread();
                _clock = new UiFreezeClock();
                // A Hold taken before Start only raised the counter, so it is applied to the new
                // clock here.
                if (Volatile.Read(ref _holdCount) > 0)
                    _clock.Hold();

                _stop = 0;
                _thread = new Thread(Loop) { IsBackground = true, Name = "LorleVel.UiFreeze" };
                _thread.Start();
            }

            try
            {
                SystemEvents.PowerModeChanged -= OnPower;
                SystemEvents.PowerModeChanged += OnPower;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.WriteError("The UI freeze watchdog could not watch sleep and resume. " + ex.Message, null);
            }

            System.Windows.Forms.Application.ApplicationExit -= OnExit;
            System.Windows.Forms.Application.ApplicationExit += OnExit;
        }

        public static void Stop()
        {
            Interlocked.Exchange(ref _stop, 1);
            try { SystemEvents.PowerModeChanged -= OnPower; } catch (Exception) { }
        }

        public static void Hold()
        {
            // Each call raises the count, and the clock is told as well once it exists.
            Interlocked.Increment(ref _holdCount);
            lock (Gate)
            {
                UiFreezeClock clock = _clock;
                if (clock != null)
                    clock.Hold();
            }
        }

        public static void Release()
        {
            // Extra Release calls would push the count below zero; it is reset to zero, so Release
            // with no Hold goes 0 to -1 to 0 and then releases the clock.
            int remaining = Interlocked.Decrement(ref _holdCount);
            if (remaining < 0)
                Interlocked.Exchange(ref _holdCount, 0);

            // With nested holds the clock stays held; two Holds and then one Release leave a count
            // of 1, so this returns here.
            if (Volatile.Read(ref _holdCount) > 0)
                return;

            lock (Gate)
            {
                UiFreezeClock clock = _clock;
                if (clock != null)
                    clock.Release();
            }
        }

        private static void OnExit(object sender, EventArgs e)
        {
            Stop();
        }

        private static void OnPower(object sender, PowerModeChangedEventArgs e)
        {
            // The clock is read under Gate, and suspend or resume is reported to it outside the
            // lock.
            UiFreezeClock clock;
            lock (Gate)
                clock = _clock;
            if (clock == null)
                return;

            if (e.Mode == PowerModes.Suspend)
                clock.NoteSleep();
            else if (e.Mode == PowerModes.Resume)
                clock.NoteResume(DateTime.UtcNow);
        }

        private static void Loop()
        {
            // CompareExchange with equal values is an atomic read of _stop; a failing pass is
            // logged and the loop goes on after its one-second sleep.
            while (Interlocked.CompareExchange(ref _stop, 0, 0) == 0)
            {
                try
                {
                    Pass();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.WriteError("The UI freeze watchdog pass failed. " + ex.GetType().Name + ": " + ex.Message, null);
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Copies the shared references under Gate and then works without the lock, so the ping,
        /// reports and mail in this pass do not block Hold, Release or power events.
        /// </summary>
        private static void Pass()
        {
            UiFreezeClock clock;
            long id;
            Control anchor;
            string role;

            lock (Gate)
            {
                clock = _clock;
                anchor = _anchor;
                role = _role;
            }

            // There is nothing to watch until Start has made the clock and anchor, or once the
            // anchor is disposed.
            if (clock == null || anchor == null || anchor.IsDisposed)
                return;

            DateTime wall = DateTime.UtcNow;
            clock.SetDebuggerAttached(Debugger.IsAttached);
            if (TryAwake(out TimeSpan awake))
            {
                // Both elapsed spans go to the clock; across a sleep the wall span can be 600 s
                // while the awake span is about 1 s.
                if (_haveAwake)
                    clock.NoteAwakeGap(wall, wall - _previousWall, awake - _previousAwake);

                _previousWall = wall;
                _previousAwake = awake;
                _haveAwake = true;
            }

            if (clock.ShouldPing(wall))
            {
                id = Interlocked.Increment(ref _nextPing);
                // The send is recorded before the post, so it is already known when the
                // acknowledgement runs.
                clock.NotePingSent(wall, id);
                try
                {
                    // The lambda runs on the anchor's thread, where it reports the acknowledgement
                    // and refreshes _screen, because ScreenOnThisThread reads forms.
                    anchor.BeginInvoke(new Action(() =>
                    {
                        clock.NoteAck(DateTime.UtcNow, id);
                        _screen = ScreenOnThisThread();
                    }));
                }
                catch (Exception)
                {
                    // A failed post is reported to the clock, and a disposed anchor also stops the
                    // watchdog.
                    clock.NotePingFailed(id);
                    if (anchor.IsDisposed)
                        Stop();
                }
            }

            // Evaluate is called on every pass, whether or not a ping was sent this time.
            UiFreezeTick tick = clock.Evaluate(DateTime.UtcNow);
            if (tick.Notice == UiFreezeNotice.None)
                return;

            if (tick.Notice == UiFreezeNotice.Frozen)
                OnFrozen(role, tick.Unresponsive);
            else if (tick.Notice == UiFreezeNotice.Recovered)
                OnRecovered(role, tick.Unresponsive);
            else if (tick.Notice == UiFreezeNotice.StillFrozen)
                OnStillFrozen(role);
        }

        private static void OnFrozen(string role, TimeSpan unresponsive)
        {
            // Stacks are captured once per freeze and kept, so the later recovery and restart
            // texts describe the same freeze.
            _stacks = UiFreezeStacks.Capture();

            UiFreezeChurch church = UiFreezeReport.ReadChurch();
            string version = UiFreezeReport.ReadVersion();
            string body = UiFreezeReport.FreezeText(role, version, church.Name, church.Key, _screen, unresponsive, _stacks);

            // The full body goes to the log first, so the log holds a copy even when TrySend skips
            // the mail.
            SimpleFileLogger.WriteError(body, null);
            TrySend(body, church.Key, role);
        }

        private static void OnRecovered(string role, TimeSpan unresponsive)
        {
            UiFreezeChurch church = UiFreezeReport.ReadChurch();
            string body = UiFreezeReport.RecoveredText(
                role,
                UiFreezeReport.ReadVersion(),
                church.Name,
                church.Key,
                _screen,
                unresponsive,
                _stacks);

            // Recovery is only logged; a second mail saying the app recovered would be noise.
            SimpleFileLogger.LogInfo(ErrorReport.Redact(body, null));
        }

        private static void OnStillFrozen(string role)
        {
            // Roles that restart on their own relaunch without asking, and the log entry is
            // written before the exit.
            if (UiFreezeRole.RestartsOnItsOwn(role))
            {
                LogRestart(role, asked: false);
                UiFreezeRestart.RelaunchAndExit();
                return;
            }

            // Only one prompt at a time, shown on its own thread so the frozen screen cannot block it.
            if (Interlocked.CompareExchange(ref _prompting, 1, 0) != 0)
                return;

            var thread = new Thread(ShowPrompt)
            {
                IsBackground = true,
                Name = "LorleVel.UiFreezePrompt"
            };
            // Windows Forms dialogs need a single-threaded apartment; a background thread also
            // does not keep the process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private static void ShowPrompt()
        {
            try
            {
                using (FormUiFreeze prompt = new FormUiFreeze())
                {
                    DialogResult choice = OwnedDialog.ShowAboveFrozenUi(prompt);
                    if (choice == DialogResult.OK)
                    {
                        // The role comes from the _role field that Start stored, not from a
                        // parameter.
                        LogRestart(_role, asked: true);
                        UiFreezeRestart.RelaunchAndExit();
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.WriteError("The UI freeze prompt could not be shown. " + ex.GetType().Name + ": " + ex.Message, null);
            }
            finally
            {
                // Cleared on every outcome, including a choice other than OK and an error, so a
                // later StillFrozen can prompt again.
                Interlocked.Exchange(ref _prompting, 0);
            }
        }

        private static void LogRestart(string role, bool asked)
        {
            UiFreezeChurch church = UiFreezeReport.ReadChurch();
            // The plan is built from the current command line and process id so the log can
            // describe the role arguments.
            UiFreezeRestartPlan plan = UiFreezeRestart.Plan(
                Environment.GetCommandLineArgs(),
                Environment.ProcessId);

            string body = UiFreezeReport.RestartText(
                role,
                UiFreezeReport.ReadVersion(),
                church.Name,
                church.Key,
                UiFreezeRestart.DescribeRoleArguments(plan),
                _stacks,
                asked);

            SimpleFileLogger.WriteError(body, null);
        }

        private static void TrySend(string text, string churchKey, string role)
        {
            DateTime now = DateTime.UtcNow;

            bool reportingOn = true;
            // If the setting cannot be read, reporting counts as on.
            try
            {
                reportingOn = ErrorReport.ReportingIsOn(Properties.Settings.Default.EmailErrorReports);
            }
            catch (Exception)
            {
                reportingOn = true;
            }

            if (!reportingOn)
            {
                SimpleFileLogger.LogInfo("UI freeze support report was not sent. Email error reports is off. The log is the only copy.");
                return;
            }

            // At most one report per church and role each day.
            if (UiFreezeReport.AlreadySentToday(churchKey, role, now))
            {
                SimpleFileLogger.LogInfo("UI freeze support report was not sent. One report was already sent today for this church and this role.");
                return;
            }

            // The UiFreezeException marks the mail as a freeze report rather than rejected input.
            ErrorReportMailer.Send(
                text,
                new UiFreezeException("UI thread stopped responding."),
                false,
                UiFreezeReport.Throttle(churchKey, role));

            SimpleFileLogger.LogInfo("UI freeze support report was queued for this church and this role.");
        }

        // Read this only on the UI thread.
        // Title text is user data; it is logged for help, never used as code.
        private static string ScreenOnThisThread()
        {
            try
            {
                // Prefers the active form if it may be touched; otherwise it takes the last
                // touchable form in OpenForms order.
                Form shown = null;
                Form active = Form.ActiveForm;
                if (LorleVelAppIcon.CanTouch(active))
                {
                    shown = active;
                }
                else
                {
                    foreach (Form candidate in Application.OpenForms)
                        if (LorleVelAppIcon.CanTouch(candidate))
                            shown = candidate;
                }

                if (shown == null)
                    return "(none)";

                string text = shown.Text ?? string.Empty;
                // An untitled form gives just its type name; a form of type FormMain titled
                // Members gives "FormMain Members".
                return text.Length == 0 ? shown.GetType().Name : shown.GetType().Name + " " + text;
            }
            catch (Exception)
            {
                return "(unavailable)";
            }
        }

        // Awake time, not counting time spent asleep. When it cannot be read, the awake gap
        // is skipped for this pass.
        private static bool TryAwake(out TimeSpan elapsed)
        {
            elapsed = TimeSpan.Zero;
            if (!OperatingSystem.IsWindows())
                return false;

            try
            {
                if (!QueryUnbiasedInterruptTime(out ulong hundredNanoseconds))
                    return false;

                // The 100-nanosecond count is the same unit as TimeSpan ticks, so it converts
                // directly.
                elapsed = TimeSpan.FromTicks(unchecked((long)hundredNanoseconds));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
