/*
 * Coordinates a staff process, kiosk, calendar and presentation role processes, and a background
 * watchdog process that all run from the same executable. Each process claims one named mutex to
 * stay single-instance, and others test liveness by probing that mutex and stop a role by setting
 * its named stop event. Startup calls RememberArguments or lets ExitBecauseAlreadyRunning read the
 * command line, then OnMainFormReady once the main form exists. In the staff process a one-second
 * timer re-reads the saved display setup, builds a launch plan, restarts missing roles through a
 * restart-delay policy, confines the pointer and snaps staff windows off blocked monitors. When
 * the staff window closes with kiosk or calendar configured, a watchdog process keeps those roles
 * alive until staff starts again and signals it to stop.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace PrineZo
{
    public static class PcDisplayHost
    {
        /// <summary>
        /// Set by RememberArguments from the role argument; at most one of the three flags can be
        /// true, and all stay false when no role is recognised, which marks the staff process.
        /// </summary>
        public static bool IsKioskRole { get; private set; }
        public static bool IsCalendarRole { get; private set; }
        public static bool IsPresentationRole { get; private set; }
        public static bool IsPublicRole { get { return IsKioskRole || IsCalendarRole; } }
        /// <summary>
        /// A counter rather than a flag, so overlapping Identify and ProbeTap pauses resume
        /// snapping only after every pause has ended.
        /// </summary>
        public static bool SnapPaused { get { return _snapPaused > 0; } }

        /// <summary>
        /// True means the watchdog loop ran and has ended, so the caller should exit instead of
        /// starting the normal UI; false means the arguments did not ask for the watchdog.
        /// </summary>
        public static bool RunWatchdogIfRequested(System.Collections.Generic.IReadOnlyList<string> args)
        {
            if (!PcDisplayLaunch.IsWatchdog(args)) return false;
            RunWatchdogLoop();
            return true;
        }

        /// <summary>
        /// Marking the arguments as read stops ExitBecauseAlreadyRunning from parsing the command
        /// line again; with no recognised role the flags keep their previous values.
        /// </summary>
        public static void RememberArguments(System.Collections.Generic.IReadOnlyList<string> args)
        {
            _argumentsRead = true;
            PcDisplayRole role;
            if (PcDisplayLaunch.TryGetRole(args, out role))
            {
                IsKioskRole = role == PcDisplayRole.Kiosk;
                IsCalendarRole = role == PcDisplayRole.Calendar;
                IsPresentationRole = role == PcDisplayRole.Presentation;
            }
        }

        /// <summary>
        /// Returns true when this process should exit because its slot is taken. A role process
        /// exits if its role mutex is held; otherwise it keeps the mutex and starts listening for
        /// its stop event. The staff process enforces a single instance only when a valid setup is
        /// saved, so with none or a damaged one several staff instances may run. A second staff
        /// instance signals the first to come forward before exiting.
        /// </summary>
        public static bool ExitBecauseAlreadyRunning()
        {
            if (!_argumentsRead) RememberArguments(Environment.GetCommandLineArgs());
            if (IsPublicRole || IsPresentationRole)
            {
                // One of the three flags is known true here, so presentation is the remaining case
                // once kiosk and calendar are ruled out.
                PcDisplayRole role = IsKioskRole ? PcDisplayRole.Kiosk : IsCalendarRole ? PcDisplayRole.Calendar : PcDisplayRole.Presentation;
                if (!Claim(MutexName(role))) return true;
                ListenForStop(role);
                return false;
            }
            ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (load.Kind != ThisPcDisplaysLoadKind.Ok) return false;
            if (!Claim(StaffMutexName))
            {
                Signal(StaffActivateName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The watcher thread starts only once per process; later calls just replace the form it
        /// brings forward, which it reads from _ui on each signal.
        /// </summary>
        public static void WatchActivate(Form form)
        {
            _ui = form;
            if (_activateThread) return;
            _activateThread = true;
            Thread watcher = new Thread(WaitForActivate) { IsBackground = true, Name = StaffActivateName };
            watcher.Start();
        }

        /// <summary>
        /// Kiosk processes re-place their window and blank overlay every second; calendar and
        /// presentation processes return without a timer. The staff path first stops any background
        /// watchdog because the staff timer now keeps roles alive, applies the plan once with
        /// announcements, shows warnings the watchdog stored, then starts a silent one-second
        /// re-apply.
        /// </summary>
        public static void OnMainFormReady(PrineZoMain main)
        {
            _staffMain = main;
            _ui = main;
            if (IsKioskRole)
            {
                PlaceKiosk(main);
                EnsureBlankOverlay(main);
                StartRoleTimer(delegate { PlaceKiosk(main); EnsureBlankOverlay(main); });
                return;
            }
            if (IsCalendarRole) return;
            if (IsPresentationRole) return;
            StopBackgroundWatchdog();
            ApplyStaff(main, true);
            ShowPendingCrashNotice(main);
            // Guarded so repeated calls do not stack timers; in role processes StartRoleTimer
            // stores its timer in this same field.
            if (_staffTimer == null)
            {
                _staffTimer = new Timer { Interval = 1000 };
                _staffTimer.Tick += delegate { ApplyStaff(main, false); };
                _staffTimer.Start();
            }
        }

        /// <summary>
        /// Role processes skip all of this. Staff stops its timer and pointer clip, starts a
        /// watchdog only when the saved setup has a kiosk or calendar, then releases the staff
        /// mutex so a new staff instance can claim it.
        /// </summary>
        public static void OnStaffClosing()
        {
            if (IsPublicRole || IsPresentationRole) return;
            if (_staffTimer != null) _staffTimer.Stop();
            ReleaseClip();
            ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (load.Kind == ThisPcDisplaysLoadKind.Ok && load.Config != null && (load.Config.HasKiosk || load.Config.HasCalendar))
                StartWatchdogProcess();
            ReleaseMutex();
        }

        /// <summary>
        /// Saving comes first so the ApplyStaff call right after re-reads the new setup from disk;
        /// ApplyStaff gets no main form and falls back to _staffMain, and restarting the timer
        /// undoes the Stop made by ResetThisPc.
        /// </summary>
        public static void ApplySaved(ThisPcDisplaysConfig config, Form owner)
        {
            ThisPcDisplaysStore.Save(ThisPcDisplaysStore.DefaultPath(), config);
            DisplayStartupRegistration.Apply(config.StartAtSignIn);
            if (owner != null) _ui = owner;
            ApplyStaff(null, true);
            if (_staffTimer != null && !IsPublicRole && !IsPresentationRole) _staffTimer.Start();
        }

        /// <summary>
        /// Only kiosk and calendar are signalled to exit, and the watchdog is stopped before the
        /// setup file is deleted; the timer stays stopped until ApplySaved starts it again.
        /// </summary>
        public static void ResetThisPc()
        {
            SignalStop(PcDisplayRole.Kiosk);
            SignalStop(PcDisplayRole.Calendar);
            StopBackgroundWatchdog();
            ThisPcDisplaysStore.Delete(ThisPcDisplaysStore.DefaultPath());
            DisplayStartupRegistration.Apply(false);
            ReleaseClip();
            _plan = null;
            if (_staffTimer != null) _staffTimer.Stop();
        }

        /// <summary>
        /// Shows a numbered window over each live monitor for about four seconds, pumping messages
        /// in a loop so the call blocks until done. Snapping is paused for that time and resumed in
        /// finally, so an exception while creating windows cannot leave it paused.
        /// </summary>
        public static void Identify(Form owner)
        {
            System.Collections.Generic.IReadOnlyList<LiveDisplay> live = ReadLive();
            PauseSnap();
            System.Collections.Generic.List<FormPcDisplayIdentify> forms = new System.Collections.Generic.List<FormPcDisplayIdentify>();
            try
            {
                foreach (LiveDisplay display in live)
                {
                    FormPcDisplayIdentify form = new FormPcDisplayIdentify(display.Number, display.FriendlyName);
                    // A monitor reporting zero width gets an 800x600 window at the origin instead.
                    form.Bounds = display.Bounds.Width > 0 ? display.Bounds : new Rectangle(0, 0, 800, 600);
                    forms.Add(form);
                    OwnedDialog.ShowNoActivate(owner, form);
                }
                DateTime end = DateTime.UtcNow.AddSeconds(4);
                while (DateTime.UtcNow < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            finally
            {
                foreach (FormPcDisplayIdentify form in forms) if (!form.IsDisposed) form.Close();
                ResumeSnap();
            }
        }

        /// <summary>
        /// The settings panel is opened without waiting for it, and the tap probe starts right away
        /// on the expected monitor.
        /// </summary>
        public static PcTouchProbe CheckTouch(Form owner, LiveDisplay expected)
        {
            OpenTabletPcSettings();
            return ProbeTap(owner, expected.Bounds);
        }

        /// <summary>
        /// Opens the control panel page through explorer by its shell GUID; a failure is logged and
        /// not rethrown.
        /// </summary>
        public static void OpenTabletPcSettings()
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "shell:::{80F3F1D5-FECA-45F3-BC32-752C152E456E}",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Tablet PC Settings could not be opened.", ex);
            }
        }

        // Pen and touch presses carry this well-known signature in their extra info; mouse presses do not.
        public static bool LastInputWasTouch()
        {
            if (!OperatingSystem.IsWindows()) return false;
            // The low 8 bits carry per-press details, so they are masked off and only the
            // signature bits are compared.
            long info = GetMessageExtraInfo().ToInt64();
            return (info & 0xFFFFFF00L) == 0xFF515700L;
        }

        /// <summary>
        /// Returns an empty list instead of throwing when monitors cannot be read, so callers plan
        /// as if nothing were connected.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<LiveDisplay> ReadLive()
        {
            try { return WindowsDisplayCatalog.Read(); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The connected monitors could not be read.", ex);
                return new LiveDisplay[0];
            }
        }

        /// <summary>
        /// The plan stored by the staff ApplyStaff; null before the first pass, after ResetThisPc,
        /// and when no usable setup is saved, since PlanNow never stores its plans here.
        /// </summary>
        public static RoleLaunchPlan CurrentPlan { get { return _plan; } }

        /// <summary>
        /// With no usable setup or no kiosk in the plan, the window stays where it is and the
        /// connecting marker is kept.
        /// </summary>
        public static void PlaceKiosk(PrineZoMain main)
        {
            RoleLaunchPlan plan = PlanNow();
            RolePlacement placement = plan == null ? null : System.Linq.Enumerable.FirstOrDefault(plan.Launch, item => item.Role == PcDisplayRole.Kiosk);
            if (placement == null) return;
            main.PlaceOnRoleMonitor(placement.Bounds);
            ClearConnecting(PcDisplayRole.Kiosk);
        }

        /// <summary>
        /// Places the calendar now and then every second on the shared role timer.
        /// </summary>
        public static void PlaceCalendar()
        {
            PlaceCalendarCore();
            StartRoleTimer(PlaceCalendarCore);
        }

        private static void PlaceCalendarCore()
        {
            RoleLaunchPlan plan = PlanNow();
            // Without a display setup (the role started by hand) the calendar the role context
            // opened is left where it is, as PlaceKiosk leaves the kiosk.
            if (plan == null) return;
            RolePlacement placement = System.Linq.Enumerable.FirstOrDefault(plan.Launch, item => item.Role == PcDisplayRole.Calendar);
            // No calendar in the plan closes the calendar window and hides any overlay, while the
            // process itself keeps running.
            if (placement == null)
            {
                if (WallCalendarHost.IsOpen) WallCalendarHost.Close();
                HideBlank();
                return;
            }
            // BlankNow puts the blank overlay on the calendar's bounds in place of the calendar,
            // and the connecting marker is not cleared in that case.
            if (placement.BlankNow)
            {
                if (WallCalendarHost.IsOpen) WallCalendarHost.Close();
                ShowBlank(null, placement.Bounds, PcDisplayRole.Calendar);
                return;
            }
            HideBlank();
            WallCalendarHost.OpenPinned(placement.Bounds);
            ClearConnecting(PcDisplayRole.Calendar);
        }

        /// <summary>
        /// Runs at most once per process, so a second call is ignored even with a different tick.
        /// The timer goes into _staffTimer, and OnStaffClosing and ApplySaved leave it alone in
        /// role processes because of their role checks.
        /// </summary>
        private static void StartRoleTimer(System.Action tick)
        {
            if (_roleTimer) return;
            _roleTimer = true;
            _staffTimer = new Timer { Interval = 1000 };
            _staffTimer.Tick += delegate { tick(); };
            _staffTimer.Start();
        }

        /// <summary>
        /// The marker file's presence is read by KeepRoleAlive when a role is first found missing
        /// and passed to the watchdog policy; PlaceKiosk and PlaceCalendarCore delete it once the
        /// role is placed.
        /// </summary>
        public static void MarkConnecting(PcDisplayRole role)
        {
            try
            {
                Directory.CreateDirectory(ThisPcDisplaysStore.DefaultDirectory());
                File.WriteAllText(ConnectingPath(role), "connecting");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The connecting marker could not be written.", ex);
            }
        }

        public static void ClearConnecting(PcDisplayRole role)
        {
            try
            {
                string path = ConnectingPath(role);
                if (File.Exists(path)) File.Delete(path);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The connecting marker could not be cleared.", ex);
            }
        }

        /// <summary>
        /// A damaged setup is reported on announce passes only and otherwise changes nothing, so
        /// the clip and plan stay as they were. Any other non-Ok result or a null config releases
        /// the clip and clears the plan. Otherwise the planner receives the live monitors and the
        /// running roles; the roles it lists to stop are signalled, the ones it launches are kept
        /// alive, the pointer is confined, and staff windows are snapped.
        /// </summary>
        private static void ApplyStaff(PrineZoMain main, bool announce)
        {
            if (IsPublicRole || IsPresentationRole) return;
            ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (load.Kind == ThisPcDisplaysLoadKind.Damaged)
            {
                if (announce)
                    OwnedDialog.ShowMessage(_ui, Strings.Get(PcDisplayIssues.Key("This PC's display setup file is damaged.")), Strings.Get("PcDisplays_CardTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (load.Kind != ThisPcDisplaysLoadKind.Ok || load.Config == null)
            {
                ReleaseClip();
                _plan = null;
                return;
            }
            System.Collections.Generic.IReadOnlyList<LiveDisplay> live = ReadLive();
            System.Collections.Generic.List<PcDisplayRole> running = new System.Collections.Generic.List<PcDisplayRole>();
            if (RoleIsRunning(PcDisplayRole.Kiosk)) running.Add(PcDisplayRole.Kiosk);
            if (RoleIsRunning(PcDisplayRole.Calendar)) running.Add(PcDisplayRole.Calendar);
            RoleLaunchPlan plan = DisplayRolePlanner.Build(load.Config, live, running, DateTimeOffset.Now);
            _plan = plan;
            foreach (PcDisplayRole role in plan.Stop) SignalStop(role);
            // The form passed in wins over the remembered main form; a disposed one is dropped, so
            // role warnings and notices fall back to _ui.
            PrineZoMain host = main != null ? main : _staffMain;
            if (host != null && host.IsDisposed) host = null;
            foreach (RolePlacement placement in plan.Launch) KeepRoleAlive(placement.Role, host != null ? (Form)host : _ui);
            if (plan.ConfinePointer)
            {
                Point pointer = Cursor.Position;
                // Recomputed on every pass from the current pointer position; a null region
                // releases the clip through ApplyClip.
                Rectangle? area = StaffPointerRegion.Clip(plan.StaffMonitors, plan.BlockedMonitors, pointer);
                ApplyClip(area);
            }
            else ReleaseClip();
            if (host != null)
            {
                SnapStaffWindows(host, plan);
                // The main window is moved only on announce passes, while silent passes just snap.
                // If StaffUsesPrimary is set but PrimaryBounds has zero width, the first staff
                // monitor is used instead.
                if (plan.StaffUsesPrimary && plan.PrimaryBounds.Width > 0) { if (announce) host.PlaceOnRoleMonitor(plan.PrimaryBounds); }
                else if (plan.StaffMonitors.Count > 0 && announce) MoveStaffOnto(host, plan.StaffMonitors[0]);
            }
            if (announce) Announce(plan, host != null ? (Form)host : _ui);
        }

        public static bool IsStaffProcessRunning()
        {
            return RoleIsRunningMutex(StaffMutexName);
        }

        public static bool IsRoleProcessRunning(PcDisplayRole role)
        {
            return RoleIsRunning(role);
        }

        /// <summary>
        /// A running role clears its tracking. The first pass that finds it down records the time
        /// and reports an exit to the policy. A restart waits until the policy delay has passed; a
        /// warning the policy asks for is stored to the notice file and shown at most once per
        /// outage, then the role is started.
        /// </summary>
        private static void KeepRoleAlive(PcDisplayRole role, Form owner)
        {
            if (RoleIsRunning(role))
            {
                MissingSince.Remove(role);
                CrashNotified.Remove(role);
                return;
            }
            DateTimeOffset now = DateTimeOffset.Now;
            if (!MissingSince.ContainsKey(role))
            {
                MissingSince[role] = now;
                bool clean = File.Exists(ConnectingPath(role));
                Policy.NoteExit(role, now, DisplayWatchdogPolicy.CountsAsCrash(true, clean));
            }
            // For example, with a 10-second delay, a role first found missing at 12:00:00 is
            // started on the first one-second pass at or after 12:00:10.
            if (now - MissingSince[role] < Policy.RestartDelay(role, now)) return;
            if (Policy.ShouldNotify(role, now) && CrashNotified.Add(role))
            {
                string sentence = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get(PcDisplayIssues.Key("{0} stopped several times. LorleVel™ will wait before opening it again.")), ThisPcDisplaysConfig.PublicName(role));
                RememberNotice(role, sentence);
                if (owner != null && !owner.IsDisposed)
                    OwnedDialog.ShowMessage(owner, sentence, Strings.Get("PcDisplays_CardTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            StartRoleProcess(role);
            // Dropping the timestamp makes the next miss count as a new exit, with its own delay.
            MissingSince.Remove(role);
        }

        /// <summary>
        /// Each notice is localised through its English pattern. A sentence already shown in this
        /// process is skipped, even on later announce passes, and the rest are joined with blank
        /// lines into one dialog.
        /// </summary>
        private static void Announce(RoleLaunchPlan plan, Form owner)
        {
            if (owner == null || owner.IsDisposed || plan.Notices.Count == 0) return;
            System.Collections.Generic.List<string> sentences = new System.Collections.Generic.List<string>();
            foreach (DisplayNotice notice in plan.Notices)
            {
                string sentence = notice.Format(Strings.Get(PcDisplayIssues.Key(notice.EnglishPattern)));
                if (ShownNotices.Add(sentence)) sentences.Add(sentence);
            }
            if (sentences.Count > 0)
                OwnedDialog.ShowMessage(owner, string.Join(Environment.NewLine + Environment.NewLine, sentences), Strings.Get("PcDisplays_CardTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Runs only while snapping is not paused, at least one monitor is blocked and a staff
        /// monitor exists. It skips forms owned by another thread, hidden forms, the identify and
        /// tap windows and the blank overlay.
        /// </summary>
        private static void SnapStaffWindows(Form staffMain, RoleLaunchPlan plan)
        {
            if (SnapPaused || plan.BlockedMonitors.Count == 0 || plan.StaffMonitors.Count == 0) return;
            foreach (Form form in Application.OpenForms)
            {
                if (form.IsDisposed || !StartupSplash.OwnedByThisThread(form) || !form.Visible || form is FormPcDisplayIdentify || form is FormPcDisplayTap || form == _blank) continue;
                Rectangle? snap = StaffWindowSnap.SnapBack(form.Bounds, plan.StaffMonitors, plan.BlockedMonitors);
                if (!snap.HasValue) continue;
                // A maximized form is set back to Normal first, so the new bounds are applied to a
                // normal window.
                if (form.WindowState == FormWindowState.Maximized) form.WindowState = FormWindowState.Normal;
                form.Bounds = snap.Value;
            }
        }

        /// <summary>
        /// A window that lies fully or partly on the monitor stays put. A window wholly off it
        /// moves 24 pixels in from the monitor's corner and keeps its size; for a monitor at
        /// (1920,0) it goes to (1944,24).
        /// </summary>
        private static void MoveStaffOnto(Form main, Rectangle monitor)
        {
            if (monitor.Contains(main.Bounds)) return;
            if (!monitor.IntersectsWith(main.Bounds))
                main.Location = new Point(monitor.Left + 24, monitor.Top + 24);
        }

        /// <summary>
        /// Builds a fresh plan from disk and the live monitors with no running-role list and does
        /// not store it in _plan; role processes use it because they have no staff plan.
        /// </summary>
        private static RoleLaunchPlan PlanNow()
        {
            ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (load.Kind != ThisPcDisplaysLoadKind.Ok || load.Config == null) return null;
            return DisplayRolePlanner.Build(load.Config, ReadLive(), new PcDisplayRole[0], DateTimeOffset.Now);
        }

        /// <summary>
        /// With no kiosk in the plan the overlay is left as it is; otherwise BlankNow decides
        /// whether it is shown on the kiosk's bounds or hidden.
        /// </summary>
        private static void EnsureBlankOverlay(Form owner)
        {
            RoleLaunchPlan plan = PlanNow();
            RolePlacement placement = plan == null ? null : System.Linq.Enumerable.FirstOrDefault(plan.Launch, item => item.Role == PcDisplayRole.Kiosk);
            if (placement == null) return;
            if (placement.BlankNow) ShowBlank(owner, placement.Bounds, PcDisplayRole.Kiosk);
            else HideBlank();
        }

        /// <summary>
        /// One overlay window is reused and recreated only after disposal, so it keeps the role it
        /// was created with. On first show it is passed to StartupSplash.DismissWhenShown; if
        /// already visible, the splash is closed directly.
        /// </summary>
        private static void ShowBlank(Form owner, Rectangle bounds, PcDisplayRole role)
        {
            if (_blank == null || _blank.IsDisposed) _blank = new FormPcDisplayBlank(role);
            _blank.Bounds = bounds;
            if (!_blank.Visible)
            {
                StartupSplash.DismissWhenShown(_blank, false);
                OwnedDialog.ShowNoActivate(owner, _blank);
            }
            else StartupSplash.Close();
        }

        private static void HideBlank()
        {
            if (_blank != null && !_blank.IsDisposed && _blank.Visible) _blank.Hide();
        }

        /// <summary>
        /// Covers each live monitor with a tap window, or a single window on the expected bounds if
        /// none were read, and pumps messages for up to 45 seconds until a tap arrives or the owner
        /// is disposed. The result is TimedOut with no tap, MouseLike for a press that was not
        /// touch, and WrongMonitor when the tapped window's corner is 40 or more pixels off the
        /// expected one on either axis.
        /// </summary>
        private static PcTouchProbe ProbeTap(Form owner, Rectangle expected)
        {
            System.Collections.Generic.IReadOnlyList<LiveDisplay> live = ReadLive();
            if (live.Count == 0) live = new[] { new LiveDisplay { Bounds = expected, Number = 1, FriendlyName = "" } };
            PauseSnap();
            System.Collections.Generic.List<FormPcDisplayTap> forms = new System.Collections.Generic.List<FormPcDisplayTap>();
            FormPcDisplayTap hit = null;
            try
            {
                foreach (LiveDisplay display in live)
                {
                    FormPcDisplayTap form = new FormPcDisplayTap();
                    Rectangle bounds = display.Bounds.Width > 0 ? display.Bounds : expected;
                    form.Bounds = bounds;
                    // The form is declared inside the loop, so each handler records its own
                    // window; a later tap overwrites hit until the wait loop sees it.
                    form.Tapped += delegate { hit = form; };
                    forms.Add(form);
                    OwnedDialog.ShowNoActivate(owner, form);
                }
                DateTime end = DateTime.UtcNow.AddSeconds(45);
                while (hit == null && DateTime.UtcNow < end && !owner.IsDisposed)
                {
                    Application.DoEvents();
                    Thread.Sleep(30);
                }
            }
            finally
            {
                foreach (FormPcDisplayTap form in forms) if (!form.IsDisposed) form.Close();
                ResumeSnap();
            }
            if (hit == null) return PcTouchProbe.TimedOut;
            if (!hit.WasTouch) return PcTouchProbe.MouseLike;
            Rectangle landed = hit.Bounds;
            // For example, with the expected monitor at (1920,0), a tap on the window at (0,0) is
            // off by 1920 and gives WrongMonitor.
            bool rightMonitor = Math.Abs(landed.Left - expected.Left) < 40 && Math.Abs(landed.Top - expected.Top) < 40;
            if (!rightMonitor) return PcTouchProbe.WrongMonitor;
            return PcTouchProbe.Ok;
        }

        /// <summary>
        /// Returns at once if another watchdog holds the mutex. Otherwise a pass runs about every
        /// second until the stop event is set, which StopBackgroundWatchdog does; a failing pass is
        /// logged and the loop goes on.
        /// </summary>
        private static void RunWatchdogLoop()
        {
            if (!Claim(WatchdogMutexName)) return;
            using (EventWaitHandle stop = new EventWaitHandle(false, EventResetMode.AutoReset, WatchdogStopName))
            {
                while (!stop.WaitOne(1000))
                {
                    try { WatchOnce(); }
                    catch (Exception ex) { SimpleFileLogger.LogError("The display watchdog pass failed.", ex); }
                }
                ReleaseMutex();
            }
        }

        /// <summary>
        /// Only kiosk and calendar are supervised. A role the plan does not launch is stopped if
        /// running, and a wanted one goes through KeepRoleAlive with no owner, so its warnings are
        /// only stored for the staff process to show.
        /// </summary>
        private static void WatchOnce()
        {
            ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (load.Kind != ThisPcDisplaysLoadKind.Ok || load.Config == null) return;
            RoleLaunchPlan plan = DisplayRolePlanner.Build(load.Config, ReadLive(), new PcDisplayRole[0], DateTimeOffset.Now);
            foreach (PcDisplayRole role in new[] { PcDisplayRole.Kiosk, PcDisplayRole.Calendar })
            {
                bool wanted = System.Linq.Enumerable.Any(plan.Launch, item => item.Role == role);
                if (!wanted)
                {
                    if (RoleIsRunning(role)) SignalStop(role);
                    continue;
                }
                KeepRoleAlive(role, null);
            }
        }

        /// <summary>
        /// Starts this same executable with the role argument; the new process then claims that
        /// role's mutex in ExitBecauseAlreadyRunning.
        /// </summary>
        private static void StartRoleProcess(PcDisplayRole role)
        {
            string exe = Environment.ProcessPath ?? Application.ExecutablePath;
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = exe,
                Arguments = "--display-role " + ThisPcDisplaysConfig.RoleName(role),
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            Process.Start(info);
        }

        /// <summary>
        /// Launches only when no watchdog holds its mutex; the new process sees the watchdog
        /// argument in RunWatchdogIfRequested.
        /// </summary>
        private static void StartWatchdogProcess()
        {
            if (RoleIsRunningMutex(WatchdogMutexName)) return;
            string exe = Environment.ProcessPath ?? Application.ExecutablePath;
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = exe,
                Arguments = "--display-watchdog",
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            Process.Start(info);
        }

        private static void StopBackgroundWatchdog() { Signal(WatchdogStopName); }

        private static bool RoleIsRunning(PcDisplayRole role) { return RoleIsRunningMutex(MutexName(role)); }

        /// <summary>
        /// Tries to take the named mutex without waiting: success means no other holder, so it is
        /// released again and false is returned, while a timeout means another holder exists. An
        /// abandoned mutex or any other failure counts as not running, so KeepRoleAlive may restart
        /// the role.
        /// </summary>
        private static bool RoleIsRunningMutex(string name)
        {
            try
            {
                using (Mutex probe = new Mutex(false, name))
                {
                    if (probe.WaitOne(0)) { probe.ReleaseMutex(); return false; }
                }
            }
            catch (AbandonedMutexException) { return false; }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// Takes the named mutex without waiting and keeps it in _ownedMutex; a mutex abandoned by
        /// a holder that died is still acquired, so the slot can be reclaimed.
        /// </summary>
        private static bool Claim(string name)
        {
            Mutex mutex = new Mutex(false, name);
            try
            {
                if (!mutex.WaitOne(0)) { mutex.Dispose(); return false; }
            }
            catch (AbandonedMutexException) { }
            _ownedMutex = mutex;
            return true;
        }

        /// <summary>
        /// ReleaseMutex throws ApplicationException when the calling thread does not own the mutex;
        /// that is ignored so disposal still happens.
        /// </summary>
        private static void ReleaseMutex()
        {
            try { if (_ownedMutex != null) _ownedMutex.ReleaseMutex(); }
            catch (ApplicationException) { }
            if (_ownedMutex != null) _ownedMutex.Dispose();
            _ownedMutex = null;
        }

        /// <summary>
        /// A background thread waits on the role's stop event and, once it is set, asks the message
        /// loop to exit, or ends the process if that throws; being a background thread, it does not
        /// keep the process alive.
        /// </summary>
        private static void ListenForStop(PcDisplayRole role)
        {
            string name = StopName(role);
            Thread listener = new Thread(delegate()
            {
                using (EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, name))
                {
                    handle.WaitOne();
                    try { Application.Exit(); } catch (Exception) { Environment.Exit(0); }
                }
            });
            listener.IsBackground = true;
            listener.Name = name;
            listener.Start();
        }

        /// <summary>
        /// Waits on the activate event for the life of the process and marshals Activate and
        /// BringToFront onto the form's UI thread; a signal that arrives with no usable form is
        /// dropped.
        /// </summary>
        private static void WaitForActivate()
        {
            using (EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, StaffActivateName))
            {
                while (handle.WaitOne())
                {
                    Form form = _ui;
                    if (form == null || form.IsDisposed || !form.IsHandleCreated) continue;
                    try
                    {
                        form.BeginInvoke(new System.Action(delegate
                        {
                            if (form.IsDisposed) return;
                            form.Activate();
                            form.BringToFront();
                        }));
                    }
                    catch (InvalidOperationException) { }
                }
            }
        }

        private static void SignalStop(PcDisplayRole role) { Signal(StopName(role)); }

        /// <summary>
        /// If no process has the event open, it is destroyed when this handle is disposed, so the
        /// signal reaches only a process that is already waiting on it.
        /// </summary>
        private static void Signal(string name)
        {
            try
            {
                using (EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, name)) handle.Set();
            }
            catch (Exception ex) { SimpleFileLogger.LogError("A display signal could not be sent.", ex); }
        }

        /// <summary>
        /// Appends one tab-separated line of role and sentence, so warnings raised in the watchdog,
        /// which has no window, reach the next staff start.
        /// </summary>
        private static void RememberNotice(PcDisplayRole role, string sentence)
        {
            try
            {
                Directory.CreateDirectory(ThisPcDisplaysStore.DefaultDirectory());
                File.AppendAllText(Path.Combine(ThisPcDisplaysStore.DefaultDirectory(), "display-notice.txt"),
                    role.ToString() + "\t" + sentence + Environment.NewLine);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("The display notice could not be stored.", ex); }
        }

        /// <summary>
        /// Reading and then deleting the file shows each stored warning once, all in one dialog
        /// that includes the role names; if either the read or the delete fails, no dialog is
        /// shown.
        /// </summary>
        private static void ShowPendingCrashNotice(Form owner)
        {
            string path = Path.Combine(ThisPcDisplaysStore.DefaultDirectory(), "display-notice.txt");
            if (!File.Exists(path)) return;
            string text;
            try { text = File.ReadAllText(path); File.Delete(path); }
            catch (Exception) { return; }
            if (text.Trim().Length > 0)
                OwnedDialog.ShowMessage(owner, text.Trim(), Strings.Get("PcDisplays_CardTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private static void PauseSnap() { _snapPaused++; }

        /// <summary>
        /// The counter never goes below zero, so a resume without a matching pause is ignored.
        /// </summary>
        private static void ResumeSnap() { if (_snapPaused > 0) _snapPaused--; }

        /// <summary>
        /// A null area releases the clip. Otherwise the rectangle is converted to edges:
        /// (0,0,1920,1080) becomes Left 0, Top 0, Right 1920, Bottom 1080.
        /// </summary>
        private static void ApplyClip(Rectangle? area)
        {
            if (!OperatingSystem.IsWindows()) return;
            if (!area.HasValue) { ReleaseClip(); return; }
            Rect rect = Rect.From(area.Value);
            ClipCursor(ref rect);
        }

        private static void ReleaseClip()
        {
            if (OperatingSystem.IsWindows()) ClipCursor(IntPtr.Zero);
        }

        /// <summary>
        /// The fields follow the order of the Win32 RECT that ClipCursor reads, and C# structs use
        /// sequential layout by default.
        /// </summary>
        private struct Rect
        {
            public int Left;
            public int Top;

            public int Right;

            public int Bottom;

            public static Rect From(Rectangle rectangle)
            {
                return new Rect { Left = rectangle.Left, Top = rectangle.Top, Right = rectangle.Right, Bottom = rectangle.Bottom };
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetMessageExtraInfo();

        [DllImport("user32.dll")]
        private static extern bool ClipCursor(ref Rect rect);

        /// <summary>
        /// A null pointer lifts any cursor confinement.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ClipCursor(IntPtr rect);

        /// <summary>
        /// For a role named X these give "LorleVel.Display.X" for the mutex and
        /// "LorleVel.Display.X.Stop" for the stop event.
        /// </summary>
        private static string MutexName(PcDisplayRole role) { return "LorleVel.Display." + ThisPcDisplaysConfig.RoleName(role); }
        private static string StopName(PcDisplayRole role) { return MutexName(role) + ".Stop"; }
        /// <summary>
        /// One marker file for each role, kept in the setup directory.
        /// </summary>
        private static string ConnectingPath(PcDisplayRole role)
        {
            return Path.Combine(ThisPcDisplaysStore.DefaultDirectory(), "display-connecting-" + ThisPcDisplaysConfig.RoleName(role) + ".txt");
        }

        /// <summary>
        /// Supervision state is kept per process and survives across timer ticks or watchdog
        /// passes, so the staff process and the watchdog each track exits separately.
        /// </summary>
        private static readonly DisplayWatchdogPolicy Policy = new DisplayWatchdogPolicy();
        private static readonly System.Collections.Generic.Dictionary<PcDisplayRole, DateTimeOffset> MissingSince =
            new System.Collections.Generic.Dictionary<PcDisplayRole, DateTimeOffset>();
        /// <summary>
        /// Sentences Announce has already shown in this process, compared ordinally.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> ShownNotices = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
        private static readonly System.Collections.Generic.HashSet<PcDisplayRole> CrashNotified = new System.Collections.Generic.HashSet<PcDisplayRole>();
        private const string StaffMutexName = "LorleVel.Display.Staff";
        private const string WatchdogMutexName = "LorleVel.Display.Watchdog";
        private const string StaffActivateName = "LorleVel.Display.Staff.Activate";
        private const string WatchdogStopName = "LorleVel.Display.Watchdog.Stop";
        /// <summary>
        /// The single mutex this process claimed, whether staff, role or watchdog; it is released
        /// on staff close or when the watchdog stops.
        /// </summary>
        private static Mutex _ownedMutex;
        private static Timer _staffTimer;
        private static Form _ui;
        private static PrineZoMain _staffMain;
        /// <summary>
        /// Set by StartRoleTimer so the role timer is created only once.
        /// </summary>
        private static bool _roleTimer;
        private static RoleLaunchPlan _plan;
        private static int _snapPaused;
        private static Form _blank;
        private static bool _argumentsRead;
        private static bool _activateThread;
    }
}
