using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The startup splash. It opens before settings and database work and goes
    /// down when the first startup window is about to appear.
    /// </summary>
    public static class StartupSplash
    {
        // Settings are in hand and the first pass over the database begins.
        public const string Starting = "Splash_Starting";

        // The remaining settings import and the start-up log.
        public const string LoadingSettings = "Splash_LoadingSettings";

        /// <summary>
        /// These are resource keys handed to Report, not display text.
        /// </summary>
        public const string ConnectingDatabase = "Splash_ConnectingDatabase";
        public const string PreparingDatabase = "Splash_PreparingDatabase";
        public const string CheckingWebsite = "Splash_CheckingWebsite";

        // The sign-in, kiosk, calendar and presentation windows.
        public const string OpeningSignIn = "Splash_OpeningSignIn";

        public const string OpeningKiosk = "Splash_OpeningKiosk";
        public const string OpeningCalendar = "Splash_OpeningCalendar";
        public const string OpeningPresentation = "Splash_OpeningPresentation";

        /// <summary>
        /// How long closing waits for the splash to go down.
        /// </summary>
        public static readonly TimeSpan CloseWait = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Gate guards _form and _splashThread, which are written and read by both the main thread
        /// and the splash thread.
        /// </summary>
        static readonly object Gate = new();
        /// <summary>
        /// Closed is set on every way out of Run and on every failed close, so waiters are released
        /// even when the form never existed. Only OpenAgain resets it.
        /// </summary>
        static readonly ManualResetEventSlim Closed = new(false);

        static FormStartupSplash? _form;
        static Thread? _splashThread;

        // The status line last reported, shown by a form that stands up late.
        static volatile string _statusKey = Starting;

        // The language last applied, for a form that stands up late.
        static CultureInfo? _uiCulture;
        static CultureInfo? _culture;

        /// <summary>
        /// These are 0/1 flags rather than bools so Interlocked and Volatile can work on them.
        /// </summary>
        static int _started;
        static int _closeRequested;

        /// <summary>True once the splash has been asked to go away.</summary>
        internal static bool CloseWasRequested => Volatile.Read(ref _closeRequested) == 1;

        /// <summary>
        /// True while the splash is up. It turns false as soon as it has been
        /// asked to go, not when it has finished closing, so a notice that
        /// arrives during the close does not post into a form that is on its
        /// way out.
        /// </summary>
        internal static bool IsUp =>
            Volatile.Read(ref _started) == 1 && Volatile.Read(ref _closeRequested) == 0;

        /// <summary>
        /// True when the calling thread owns the form. The splash form belongs
        /// to its own thread. A form that is not the splash and has no handle
        /// yet is still fine.
        /// </summary>
        public static bool OwnedByThisThread(int creatorThreadId, bool isSplash, bool handleCreated, bool invokeRequired)
        {
            if (isSplash)
            {
                // The splash form lives on its own thread, so only the thread that created it may
                // touch it.
                return creatorThreadId == Environment.CurrentManagedThreadId;
            }

            // A form with no handle has no thread affinity yet, so any thread may touch it.
            return !handleCreated || !invokeRequired;
        }

        /// <summary>
        /// True when the calling thread may touch the form, whatever kind of
        /// form it is. See <see cref="OwnedByThisThread(int, bool, bool, bool)"/>.
        /// </summary>
        internal static bool OwnedByThisThread(Form form)
        {
            return LorleVelAppIcon.CanTouch(form);
        }

        /// <summary>
        /// Whether this start shows the splash. A watchdog copy and a
        /// single-PC guard do not.
        /// </summary>
        public static bool ShouldShow(IReadOnlyList<string> args)
        {
            if (args == null)
            {
                // With no arguments there is nothing marking a watchdog or guard copy, so the
                // splash shows.
                return true;
            }

            return !PcDisplayLaunch.IsWatchdog(args) && !KioskSinglePcGuard.IsGuard(args);
        }

        /// <summary>
        /// The display role this copy is starting into. A copy with no role tag
        /// starts as the ministry PC.
        /// </summary>
        public static PcDisplayRole RoleFrom(IReadOnlyList<string> args)
        {
            // With no role tag, or null arguments, the copy is treated as Staff.
            return args != null && PcDisplayLaunch.TryGetRole(args, out PcDisplayRole role) ? role : PcDisplayRole.Staff;
        }

        /// <summary>
        /// Opens the splash on its own thread. Only the first call does
        /// anything. Safe to call from the main thread only.
        /// </summary>
        public static void Open(IReadOnlyList<string> args)
        {
            // Exchange lets exactly one caller through, even when two calls race.
            if (Interlocked.Exchange(ref _started, 1) == 1)
            {
                return;
            }

            PcDisplayRole role = RoleFrom(args);

            Thread thread = new(() => Run(role))
            {
                IsBackground = true,
                Name = "LorleVel.StartupSplash",
            };
            // WinForms needs a single-threaded apartment for the message loop this thread will
            // run.
            thread.SetApartmentState(ApartmentState.STA);

            // The thread is stored before Start so Close and OpenAgain can always find it once it
            // runs.
            lock (Gate)
            {
                _splashThread = thread;
            }

            thread.Start();
        }

        /// <summary>
        /// Opens the splash again after it was asked to close, once the previous
        /// splash thread has finished.
        ///
        /// This is a no-op unless <see cref="Open"/> ran and <see cref="Close"/>
        /// was called inside this process first.
        ///
        /// Safe to call from the main thread only.
        /// </summary>
        internal static void OpenAgain(IReadOnlyList<string> args)
        {
            // Both flags must be set, meaning it opened and was asked to close; otherwise there is
            // nothing to reopen.
            if (Volatile.Read(ref _started) == 0 || Volatile.Read(ref _closeRequested) == 0)
            {
                return;
            }

            Thread? previous;
            lock (Gate)
            {
                previous = _splashThread;
            }

            // This waits at most CloseWait for the old thread. If it is still alive, the method
            // gives up rather than run two splash threads at once.
            if (previous != null && previous.IsAlive && !previous.Join(CloseWait))
            {
                SimpleFileLogger.WriteWarning("The startup splash was still closing, so it stays down for the rest of startup.");
                return;
            }

            // The reset order matters. The fields and close flag are cleared and Closed is reset
            // before _started drops to 0, so the Open below starts from a clean state.
            lock (Gate)
            {
                _form = null;
                _splashThread = null;

                Volatile.Write(ref _closeRequested, 0);
                Closed.Reset();
                Interlocked.Exchange(ref _started, 0);
            }

            Open(args);
        }

        /// <summary>
        /// Names a startup step. Posting to a form that is not up yet, or is
        /// already closing, does nothing.
        /// </summary>
        public static void Report(string key)
        {
            // Blank keys are ignored so they cannot overwrite the last real status.
            if (string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            // The key is stored before posting so a form that Run creates later still starts on
            // it.
            _statusKey = key;
            Post(form => form.SetStatus(key));
        }

        /// <summary>
        /// Replaces the labels with the text for the language applied now.
        /// </summary>
        public static void ApplyLanguage()
        {
            // The cultures are captured on the caller's thread. The splash thread has its own
            // culture, so they are handed over explicitly.
            _uiCulture = System.Globalization.CultureInfo.CurrentUICulture;
            _culture = System.Globalization.CultureInfo.CurrentCulture;

            Post(form => form.UseLanguage(_uiCulture, _culture));
        }

        /// <summary>
        /// Holds the splash up until <paramref name="form"/> has drawn, which
        /// leaves no blank screen between the two. A form that is already
        /// visible takes over at once.
        /// </summary>
        /// <param name="activate">
        /// True to make <paramref name="form"/> take the foreground as the
        /// splash goes down.
        /// </param>
        public static void DismissWhenShown(Form form, bool activate)
        {
            // With nothing to wait for, the splash goes down at once.
            if (form == null || form.IsDisposed)
            {
                Close();
                return;
            }

            // Shown will not fire again for a form that is already visible, so the handoff happens
            // now.
            if (form.Visible)
            {
                HandOff(form, activate);
                return;
            }

            void handOffOnce(object? sender, EventArgs e)
            {
                // The handler unsubscribes first so the handoff runs only once.
                form.Shown -= handOffOnce;
                HandOff(form, activate);
            }

            form.Shown += handOffOnce;
        }

        /// <summary>
        /// Closes the splash and returns once it is down, or after
        /// <see cref="CloseWait"/>. Safe to call from any thread.
        /// A no-op when no splash was opened this run.
        /// </summary>
        public static void Close()
        {
            // If no splash was opened, the method returns without waiting on Closed.
            if (Volatile.Read(ref _started) == 0)
            {
                return;
            }

            // The flag is set before TryBeginClose so Run's own checks catch a close that arrives
            // before the form has a handle.
            Volatile.Write(ref _closeRequested, 1);

            TryBeginClose();

            // Fast path for when the form is already down, or never came up.
            if (Closed.IsSet)
            {
                return;
            }

            // The wait is bounded. On timeout, startup goes on and only a warning is logged.
            if (!Closed.Wait(CloseWait))
            {
                SimpleFileLogger.WriteWarning("The startup splash did not close before the next screen.");
            }
        }

        // Closes the splash and brings the replacement forward. Focus moves
        // only when the caller asks for it.
        static void HandOff(Form form, bool activate)
        {
            // The splash is taken down before focus moves to the next window.
            Close();

            if (!activate || form.IsDisposed)
            {
                return;
            }

            try
            {
                form.Activate();
                form.BringToFront();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("The window after the startup splash could not be focused.",
                    exception);
            }
        }

        static void Run(PcDisplayRole role)
        {
            try
            {
                // Close came in before this thread got to run, so no form is built.
                if (Volatile.Read(ref _closeRequested) == 1)
                {
                    Closed.Set();
                    return;
                }

                Rectangle monitor = ResolveMonitor(role);

                FormStartupSplash form = new(monitor, _statusKey);
                // Every normal close of the form releases waiters.
                form.FormClosed += (_, _) => Closed.Set();

                // The form is published before its handle exists. Post and TryBeginClose skip it
                // until the handle is created.
                lock (Gate)
                {
                    _form = form;
                }

                // Apply a language that was set earlier. Otherwise only the last status is shown.
                if (_uiCulture != null)
                {
                    form.UseLanguage(_uiCulture, _culture);
                }
                else
                {
                    form.SetStatus(_statusKey);
                }

                // This catches a close that landed after the form was published but before it had
                // a handle. TryBeginClose returned early in that case.
                if (Volatile.Read(ref _closeRequested) == 1)
                {
                    form.Dispose();
                    Closed.Set();
                    return;
                }

                // Application.Run blocks until the form closes, and Closed is then set again as a
                // backstop.
                Application.Run(form);
                Closed.Set();
            }
            catch (Exception exception)
            {
                // A splash that fails to draw must not stop startup; the next
                // screen takes over the way it always did.
                Closed.Set();
                SimpleFileLogger.WriteWarning("The startup splash could not be shown.", exception);
            }
        }

        static void TryBeginClose()
        {
            FormStartupSplash? form;
            lock (Gate)
            {
                form = _form;
            }

            if (form == null)
            {
                return;
            }

            try
            {
                // Without a handle there is nothing to post to. The check in Run before
                // Application.Run covers this case.
                if (form.IsDisposed || !form.IsHandleCreated)
                {
                    return;
                }

                // BeginInvoke runs the close on the splash thread, which owns the form.
                form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The form may have gone between posting and running, so waiters are
                        // released here.
                        if (form.IsDisposed || !form.IsHandleCreated)
                        {
                            Closed.Set();
                            return;
                        }

                        form.RequestClose();
                    }
                    catch (Exception exception)
                    {
                        Closed.Set();
                        SimpleFileLogger.WriteWarning("The startup splash could not be closed.", exception);
                    }
                }));
            }
            catch (Exception exception)
            {
                Closed.Set();
                SimpleFileLogger.WriteWarning("The startup splash could not be closed.", exception);
            }
        }

        // Posting is one-way: the callers have nothing to wait for.
        static void Post(Action<FormStartupSplash> action)
        {
            FormStartupSplash? form;
            lock (Gate)
            {
                form = _form;
            }

            // Posting is silently dropped until the form has a handle. Report's stored key fills
            // that gap.
            if (form == null || form.IsDisposed || !form.IsHandleCreated)
            {
                return;
            }

            try
            {
                if (form.InvokeRequired)
                {
                    form.BeginInvoke(new Action(() =>
                    {
                        // The form can close between BeginInvoke and the callback, so it is
                        // checked again.
                        if (!form.IsDisposed && form.IsHandleCreated)
                        {
                            action(form);
                        }
                    }));
                    return;
                }

                action(form);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("The startup splash could not be updated.", exception);
            }
        }

        static Rectangle ResolveMonitor(PcDisplayRole role)
        {
            // The fallback is read first so every failure below can return it.
            Rectangle fallback = SafePrimary();

            try
            {
                ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
                if (load.Kind != ThisPcDisplaysLoadKind.Ok || load.Config == null)
                {
                    // No usable display layout: nothing has chosen a monitor,
                    // so use the primary one.
                    return fallback;
                }

                // An empty role list is passed, and the current time.
                RoleLaunchPlan plan = DisplayRolePlanner.Build(
                    load.Config,
                    PcDisplayHost.ReadLive(),
                    Array.Empty<PcDisplayRole>(),
                    DateTimeOffset.Now);

                return StartupSplashLayout.MonitorFor(role, plan, fallback);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("The startup splash could not find this copy's monitor.", exception);
                return fallback;
            }
        }

        static Rectangle SafePrimary()
        {
            try
            {
                // A null PrimaryScreen becomes Empty and fails the size check below.
                Rectangle primary = Screen.PrimaryScreen?.Bounds ?? Rectangle.Empty;
                if (primary.Width > 0 && primary.Height > 0)
                {
                    return primary;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("The startup splash could not read the primary monitor.", exception);
            }

            // Last resort when no monitor size can be read.
            return new Rectangle(0, 0, 1920, 1080);
        }
    }
}
