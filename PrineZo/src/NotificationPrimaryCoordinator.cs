/*
 * Decides on each PC whether it runs the forms-mailbox listener, by reading and changing a shared
 * lock row through PrineZoDatabase and judging the answer with NotificationPrimaryRules. Start
 * creates a Windows Forms timer that fires every HeartbeatInterval (15 minutes) and runs
 * Heartbeat, while user actions arrive through UserWantsToWatch, UserWantsToStop and
 * OnNotificationsFeatureSaved. Most paths read or change the row and then pass the answer to
 * Finish. Finish turns the listener on or off in the main window, shows a status line in the
 * settings window and saves the local switch. The paths that call BeginWork share the _busy flag,
 * so only one of them runs at a time, and a call that finds the flag set is dropped, not queued.
 * When a check-in cannot read the database, a one-shot timer retries sooner, with a wait that
 * doubles after each failure.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace PrineZo
{
    //.USAGE
    //Runs on each PC. Reads which computer watches the forms mailbox, checks in on a timer and turns the listener on or off.
    // ---
    public static class NotificationPrimaryCoordinator
    {
        //.PARAM datetime TimeSpan First pause after this PC could not read the church database. After each later failed try the pause doubles, up to the normal check-in.
        public static readonly TimeSpan FirstRetryDelay = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Regular check-in timer. It is null until Start creates it, and StopTimer sets it back to
        /// null, so a later Start builds a fresh one.
        /// </summary>
        private static System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Last status handed to Publish. It starts as the Checking status, and RefreshStatusCore
        /// shows it again when another operation holds _busy.
        /// </summary>
        private static NotificationPrimaryStatus _status = NotificationPrimaryRules.CheckingStatus();
        /// <summary>
        /// Busy flag: 0 means idle and 1 means a database operation is running. BeginWork and
        /// EndWork change it only through Interlocked calls.
        /// </summary>
        private static int _busy;
        /// <summary>
        /// Unreadable check-ins in a row. ScheduleQuietRetry increments it, and Heartbeat resets it
        /// to 0 after the first readable read.
        /// </summary>
        private static int _failedCheckIns;
        /// <summary>
        /// Pending one-shot retry, if any. ScheduleQuietRetry swaps in a new timer and disposes the
        /// one it replaces, so at most one retry waits at a time.
        /// </summary>
        private static System.Threading.Timer _retryTimer;

        //.USAGE
        //How long the next quiet retry waits after this many failed tries in a row: 30 seconds first, then doubling, never longer than the normal check-in.
        //.PARAM failures int Failed tries so far. First failure is 1.
        // ---
        //.RETURN datetime TimeSpan How long to wait before the next try.
        public static TimeSpan RetryDelay(int failures)
        {
            // A count of zero or below is treated as the first failure, so the shortest wait is 30
            // seconds.
            if (failures < 1)
            {
                failures = 1;
            }
            // The exponent is capped at 16 so Math.Pow stays finite for very large counts. Worked
            // values: failure 1 gives 30 seconds, 2 gives 60, 3 gives 120, 4 gives 240 and 5 gives
            // 480.
            double seconds = FirstRetryDelay.TotalSeconds * Math.Pow(2, Math.Min(failures - 1, 16));
            // Failure 6 would be 960 seconds, which is cut to the 900-second heartbeat.
            // ScheduleQuietRetry treats a wait that reaches the heartbeat as no retry at all.
            return TimeSpan.FromSeconds(Math.Min(seconds, NotificationPrimaryRules.HeartbeatInterval.TotalSeconds));
        }

        //.USAGE
        //Call once when the main window opens. Checks in now and again on the timer while the app runs.
        //.PARAM main PrineZoMain The open main window.
        // ---
        public static void Start(PrineZoMain main)
        {
            // Without a window there is nothing to run the listener in, so neither the timer nor
            // the first check-in starts.
            if (main == null)
            {
                return;
            }

            // A second Start call reuses the running timer instead of adding another Tick handler.
            if (_timer == null)
            {
                _timer = new System.Windows.Forms.Timer();
                // 15 minutes is 900000 milliseconds, which fits in the int Interval.
                _timer.Interval = (int)NotificationPrimaryRules.HeartbeatInterval.TotalMilliseconds;
                // Tick is raised on the thread that runs the message loop, so the database work is
                // passed to StartupSteps.RunOffUi instead of running in the handler.
                _timer.Tick += (_, _) => StartupSteps.RunOffUi("Notification mailbox check-in", Heartbeat);
                _timer.Start();
            }

            // Passing true means the first check-in at startup offers this PC when nobody holds a
            // live lock and Notifications is on.
            StartupSteps.RunOffUi("Notification mailbox", () => Reconcile(true, main));
        }

        //.USAGE
        //Call before the app exits. Stops the check-in timer so the app can close.
        //.PARAM none - none
        // ---
        public static void StopTimer()
        {
            // The field is cleared before the timer is stopped, so a Start that runs afterwards
            // sees null and builds a new timer.
            var timer = _timer;
            _timer = null;
            if (timer == null)
            {
                return;
            }

            timer.Stop();
            timer.Dispose();
        }

        //.USAGE
        //Reads the forms mailbox computer and shows that line under Notifications without asking the user anything.
        //A background thread reads the database here, so the screen does not wait for it.
        //.PARAM none - none
        // ---
        public static void RefreshStatus()
        {
            StartupSteps.RunOffUi("Notification mailbox status", RefreshStatusCore);
        }

        private static void RefreshStatusCore()
        {
            // Here, as in the other user and timer paths, a PC the cloud settings exclude turns
            // off its listener and shows the cloud status without touching the lock row.
            if (LeaveMailboxToLorleVel())
            {
                return;
            }

            // When another operation is running, the last known status is shown again instead of
            // reading the database a second time.
            if (!BeginWork())
            {
                Publish(_status);
                return;
            }

            try
            {
                // ApplyObserved also writes a heartbeat when this PC holds the lock, so a refresh
                // keeps the holder's row live.
                ApplyObserved();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not refresh the notification PC.", exception);
                // On any failure the listener is switched off, so this PC does not keep watching
                // the mailbox on a lock it could not confirm.
                ApplyListener(false);
                Publish(NotificationPrimaryRules.UnreadableStatus());
            }
            finally
            {
                EndWork();
            }
        }

        //.USAGE
        //Call after the Notifications switch is saved. When the switch turns on from off, asks before taking the forms mailbox.
        //.PARAM wasOn bool Notifications was on before the switch.
        //.PARAM nowOn bool Notifications is on after the switch.
        //.PARAM owner IWin32Window Window to own the question.
        // ---
        public static void OnNotificationsFeatureSaved(bool wasOn, bool nowOn, IWin32Window owner)
        {
            // A question is asked only when Notifications has just been switched on from off. Any
            // other save just re-reads the lock and applies it.
            Reconcile(nowOn && !wasOn, owner);
        }

        //.USAGE
        //User asked this PC to be the notification PC. Takes the lock when the rules allow it.
        //.PARAM owner IWin32Window Window to own any message.
        // ---
        public static void UserWantsToWatch(IWin32Window owner)
        {
            if (LeaveMailboxToLorleVel())
            {
                return;
            }

            if (!BeginWork())
            {
                return;
            }

            try
            {
                string machineId = NotificationMachineIdentity.MachineId;
                string machineName = NotificationMachineIdentity.MachineName;
                // Claim succeeds when the row is empty, already belongs to this PC, or its holder
                // has gone quiet. ChangeNotificationPrimary returns the row that the database now
                // holds.
                NotificationPrimaryDecision decision = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, machineName, NotificationPrimaryIntent.Claim);
                if (decision.Effect == NotificationPrimaryEffect.Unreadable)
                {
                    Ask(owner, NotificationPrimaryRules.UnreadableStatus().Text, "OK");
                    ApplyListener(false);
                    Publish(NotificationPrimaryRules.UnreadableStatus());
                    return;
                }

                // Holds still fails when a live holder blocked the claim or the database returned
                // no row. Finish still runs afterward so the status line and listener match the
                // row.
                if (!NotificationPrimaryRules.Holds(decision.Row, machineId))
                {
                    // The row's age is measured against the database's AsOfUtc. A holder seen less
                    // than 45 minutes before gets the named blocked message, and every other
                    // failure gets the generic retry text.
                    string message = decision.Row != null && !NotificationPrimaryRules.IsStale(decision.Row.LastSeenUtc, decision.AsOfUtc)
                        ? NotificationPrimaryRules.BlockedMessage(decision.Row)
                        : "LorleVel™ could not make this PC the one that watches the forms mailbox. Try the switch again.";
                    Ask(owner, message, "OK");
                }

                Finish(decision, machineId);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not make this PC the notification PC.", exception);
                ApplyListener(false);
                Publish(NotificationPrimaryRules.UnreadableStatus());
            }
            finally
            {
                EndWork();
            }
        }

        //.USAGE
        //User asked this PC to drop the forms mailbox lock. Another PC can take it on its next check-in.
        //.PARAM owner IWin32Window Window to own the question.
        // ---
        public static void UserWantsToStop(IWin32Window owner)
        {
            // Unlike the other user paths, this one does not check the cloud settings first.
            if (!BeginWork())
            {
                return;
            }

            try
            {
                string machineId = NotificationMachineIdentity.MachineId;
                string machineName = NotificationMachineIdentity.MachineName;
                // This is read before the database call, because it decides whether giving up the
                // lock needs a question.
                bool notificationsEnabled = NotificationsAreOn();
                NotificationPrimaryDecision observed = PrineZoDatabase.Instance.ReadNotificationPrimary(machineId, machineName);
                if (observed.Effect == NotificationPrimaryEffect.Unreadable)
                {
                    ApplyListener(false);
                    Publish(NotificationPrimaryRules.UnreadableStatus());
                    return;
                }

                // Nothing needs to be released when another PC, or no PC, holds the row. Finish
                // just shows that row.
                if (!NotificationPrimaryRules.Holds(observed.Row, machineId))
                {
                    Finish(observed, machineId);
                    return;
                }

                // A confirmation is asked for only when Notifications is on and this PC holds the
                // lock. With Notifications off the lock is released without a question.
                if (NotificationPrimaryRules.ReleaseNeedsConfirm(notificationsEnabled, observed.Row, machineId))
                {
                    string answer = Ask(owner, NotificationPrimaryRules.ReleaseMessage, NotificationPrimaryRules.ReleaseAccept, NotificationPrimaryRules.ReleaseDecline);
                    if (!string.Equals(answer, NotificationPrimaryRules.ReleaseAccept, StringComparison.Ordinal))
                    {
                        // When the user keeps watching, a heartbeat refreshes the row. If that
                        // write cannot be read back, the earlier read is shown instead of an
                        // error.
                        var keeping = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, machineName, NotificationPrimaryIntent.Heartbeat);
                        Finish(keeping.Effect == NotificationPrimaryEffect.Unreadable ? observed : keeping, machineId);
                        return;
                    }
                }

                NotificationPrimaryDecision decision = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, machineName, NotificationPrimaryIntent.Release);
                Finish(decision, machineId);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not turn off the notification PC.", exception);
                // A failure here only logs and shows the previous status again. It leaves the
                // listener as it was.
                Publish(_status);
            }
            finally
            {
                EndWork();
            }
        }

        //.USAGE
        //Another LorleVel™ service runs on this church. Stop mailbox work and show that the cloud PC watches the mailbox.
        //.PARAM none - none
        // ---
        public static void ReleaseForCloud()
        {
            // The listener is stopped before the database call, so local mailbox work ends even
            // when the release below throws.
            ApplyListener(false);
            try
            {
                PrineZoDatabase.Instance.ChangeNotificationPrimary(NotificationMachineIdentity.MachineId, NotificationMachineIdentity.MachineName, NotificationPrimaryIntent.Release);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not hand the forms mailbox to LorleVel™.", exception);
            }

            // The return value is ignored. When ThisPcShouldWatch is true this call does nothing,
            // and only the listener stop and release above take effect.
            LeaveMailboxToLorleVel();
        }

        //.USAGE
        //Skips the local watcher when the cloud settings say this PC should not watch the mailbox.
        //.PARAM none - none
        // ---
        //.RETURN datetime bool True when this PC left mailbox work to LorleVel™.
        private static bool LeaveMailboxToLorleVel()
        {
            // Only a false answer from the cloud settings makes this PC step aside. The status is
            // built as Known, with no warning and this PC not watching.
            if (CloudNotificationSettings.ThisPcShouldWatch())
            {
                return false;
            }

            ApplyListener(false);
            Publish(new NotificationPrimaryStatus(Strings.CloudNotifications_Status_On, false, false, true));
            // Saving false keeps the local switch from reporting this PC as the watcher while the
            // cloud settings exclude it.
            RememberLocal(false);
            return true;
        }

        /// <summary>
        /// Shared by Start (promptIfVacant true) and OnNotificationsFeatureSaved. It first applies
        /// the current row, and then may offer this PC the lock and claim it.
        /// </summary>
        private static void Reconcile(bool promptIfVacant, IWin32Window owner)
        {
            if (LeaveMailboxToLorleVel())
            {
                return;
            }

            if (!BeginWork())
            {
                return;
            }

            try
            {
                NotificationPrimaryDecision observed = ApplyObserved();
                // With no prompt wanted, or an unreadable database, the status that ApplyObserved
                // published is final.
                if (!promptIfVacant || observed.Effect == NotificationPrimaryEffect.Unreadable)
                {
                    return;
                }

                string machineId = NotificationMachineIdentity.MachineId;
                // The times are compared with observed.AsOfUtc. Only OfferThisPc goes on to a
                // question: Notifications on, this PC not the holder, and the row empty or last
                // seen 45 or more minutes before.
                NotificationPrimaryStartup startup = NotificationPrimaryRules.ChooseStartup(observed.Row, machineId, observed.AsOfUtc, NotificationsAreOn());
                if (startup != NotificationPrimaryStartup.OfferThisPc)
                {
                    return;
                }

                string answer = Ask(owner, NotificationPrimaryRules.OfferMessage, NotificationPrimaryRules.OfferAccept, NotificationPrimaryRules.OfferDecline);
                // Only the exact OfferAccept label counts as yes. Any other answer, including an
                // empty one, leaves the lock alone.
                if (!string.Equals(answer, NotificationPrimaryRules.OfferAccept, StringComparison.Ordinal))
                {
                    return;
                }

                NotificationPrimaryDecision decision = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, NotificationMachineIdentity.MachineName, NotificationPrimaryIntent.Claim);
                // Another PC may have claimed the row while the question was open. The blocked
                // message is shown only when a row exists to name.
                if (!NotificationPrimaryRules.Holds(decision.Row, machineId) && decision.Row != null)
                {
                    Ask(owner, NotificationPrimaryRules.BlockedMessage(decision.Row), "OK");
                }

                Finish(decision, machineId);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not reconcile the notification PC.", exception);
                ApplyListener(false);
                Publish(NotificationPrimaryRules.UnreadableStatus());
            }
            finally
            {
                EndWork();
            }
        }

        /// <summary>
        /// Regular check-in, run from the timer or a quiet retry. Only the holder writes to the
        /// row, and other PCs just read and show it.
        /// </summary>
        private static void Heartbeat()
        {
            if (LeaveMailboxToLorleVel())
            {
                return;
            }

            if (!BeginWork())
            {
                return;
            }

            try
            {
                string machineId = NotificationMachineIdentity.MachineId;
                NotificationPrimaryDecision observed = PrineZoDatabase.Instance.ReadNotificationPrimary(machineId, NotificationMachineIdentity.MachineName);
                // An unreadable read does not change the listener or the status, and only
                // schedules an earlier retry.
                if (observed.Effect == NotificationPrimaryEffect.Unreadable)
                {
                    ScheduleQuietRetry();
                    return;
                }

                // One readable read ends the failure streak, so the next outage starts again at 30
                // seconds.
                _failedCheckIns = 0;

                // A PC that does not hold the lock turns its listener off and saves false. It
                // writes nothing to the row, so a holder that has gone quiet stays in place until
                // someone claims it.
                if (!NotificationPrimaryRules.Holds(observed.Row, machineId))
                {
                    ApplyListener(false);
                    Publish(NotificationPrimaryRules.Describe(observed.Row, machineId, observed.AsOfUtc, NotificationsAreOn()));
                    RememberLocal(false);
                    return;
                }

                // The heartbeat moves LastSeenUtc forward, which keeps this PC's row from going
                // stale after 45 minutes.
                NotificationPrimaryDecision decision = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, NotificationMachineIdentity.MachineName, NotificationPrimaryIntent.Heartbeat);
                if (decision.Effect == NotificationPrimaryEffect.Unreadable)
                {
                    ScheduleQuietRetry();
                    return;
                }

                Finish(decision, machineId);
            }
            catch (Exception exception)
            {
                // A failure here is only logged. The listener, shown status and failure count stay
                // as they were.
                SimpleFileLogger.LogError("Notification PC check-in failed.", exception);
            }
            finally
            {
                EndWork();
            }
        }

        private static void ScheduleQuietRetry()
        {
            try
            {
                // Worked example: the third unreadable check-in in a row gives failures 3, a wait
                // of 120 seconds, and a warning that names try 3.
                int failures = Interlocked.Increment(ref _failedCheckIns);
                TimeSpan wait = RetryDelay(failures);
                // From the sixth failure on, the wait equals the 900-second heartbeat, so no extra
                // timer is made and the regular tick does the next try.
                if (wait >= NotificationPrimaryRules.HeartbeatInterval)
                {
                    SimpleFileLogger.WriteWarning("Notification PC check-in: the church database is still unreachable after " + failures + " tries. The next try is the normal check-in.");
                    return;
                }

                SimpleFileLogger.WriteWarning("Notification PC check-in: the church database could not be read. Trying again in " + (int)wait.TotalSeconds + " seconds (try " + failures + ").");
                // The due time is wait and the period is infinite, so the timer fires once on a
                // thread-pool thread. It calls Heartbeat directly, and that retry is skipped when
                // _busy is already set.
                System.Threading.Timer short_ = Interlocked.Exchange(ref _retryTimer, new System.Threading.Timer(_ => Heartbeat(), null, wait, Timeout.InfiniteTimeSpan));
                short_?.Dispose();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("Notification PC check-in: the quiet retry could not be scheduled. The normal check-in still runs.", exception);
            }
        }

        /// <summary>
        /// Reads the row, refreshes the heartbeat when this PC holds it, applies the result through
        /// Finish and returns what it applied. Callers must already hold _busy.
        /// </summary>
        private static NotificationPrimaryDecision ApplyObserved()
        {
            string machineId = NotificationMachineIdentity.MachineId;
            string machineName = NotificationMachineIdentity.MachineName;
            NotificationPrimaryDecision observed = PrineZoDatabase.Instance.ReadNotificationPrimary(machineId, machineName);
            if (observed.Effect == NotificationPrimaryEffect.Unreadable)
            {
                ApplyListener(false);
                Publish(NotificationPrimaryRules.UnreadableStatus());
                return observed;
            }

            if (NotificationPrimaryRules.Holds(observed.Row, machineId))
            {
                NotificationPrimaryDecision kept = PrineZoDatabase.Instance.ChangeNotificationPrimary(machineId, machineName, NotificationPrimaryIntent.Heartbeat);
                // When the heartbeat write comes back unreadable, the successful read is applied
                // instead, so one failed write does not switch the listener off.
                if (kept.Effect != NotificationPrimaryEffect.Unreadable)
                {
                    observed = kept;
                }
            }

            Finish(observed, machineId);
            return observed;
        }

        /// <summary>
        /// Single place that turns a database answer into listener state, the status line and the
        /// saved local switch.
        /// </summary>
        private static void Finish(NotificationPrimaryDecision decision, string machineId)
        {
            if (decision.Effect == NotificationPrimaryEffect.Unreadable)
            {
                ApplyListener(false);
                Publish(NotificationPrimaryRules.UnreadableStatus());
                return;
            }

            bool notificationsEnabled = NotificationsAreOn();
            // The listener runs only with Notifications on, this PC holding the row, and the row
            // last seen less than 45 minutes before AsOfUtc.
            bool monitor = NotificationPrimaryRules.ShouldListen(notificationsEnabled, decision.Row, machineId, decision.AsOfUtc);
            ApplyListener(monitor);
            NotificationPrimaryStatus status = NotificationPrimaryRules.Describe(decision.Row, machineId, decision.AsOfUtc, notificationsEnabled);
            Publish(status);
            // Known is false for the Checking and Unreadable statuses, so the local switch changes
            // only on a real answer.
            if (status.Known)
            {
                RememberLocal(status.ThisPcWatches);
            }
        }

        private static bool NotificationsAreOn()
        {
            return ChurchFeatureSetup.IsOn("Notifications");
        }

        private static void ApplyListener(bool monitor)
        {
            // Before the main window exists there is no listener to change, so the call is
            // skipped.
            if (!PrineZoMain.IsInstanceCreated)
            {
                return;
            }

            PrineZoMain main = PrineZoMain.Instance;
            StartupSteps.OnUi(main, () =>
            {
                // IsDisposed is checked inside the callback because the window can close between
                // queuing the call and running it.
                if (!main.IsDisposed)
                {
                    main.ApplyNotificationPrimary(monitor);
                }
            });
        }

        private static void RememberLocal(bool watches)
        {
            try
            {
                // When the saved value already matches, only the in-memory settings are updated
                // and the settings file is not written.
                if (PrineZo.Properties.Settings.Default.NotificationPrimary == watches)
                {
                    FormApplicationSettings.Instance.UserSettings.NotificationPrimary = watches;
                    return;
                }

                PrineZo.Properties.Settings.Default.NotificationPrimary = watches;
                PrineZo.Properties.Settings.Default.Save();
                FormApplicationSettings.Instance.UserSettings.NotificationPrimary = watches;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not save the notification PC switch on this computer.", exception);
            }
        }

        private static void Publish(NotificationPrimaryStatus status)
        {
            // A null status falls back to the Checking text, so _status is never null.
            _status = status ?? NotificationPrimaryRules.CheckingStatus();
            FormApplicationSettings settings = FormApplicationSettings.Instance;
            // The value is copied to a local, so the queued UI call shows what this call published
            // even if _status changes before the call runs.
            NotificationPrimaryStatus shown = _status;
            StartupSteps.OnUi(settings, () =>
            {
                if (!settings.IsDisposed)
                {
                    settings.ShowNotificationWatcher(shown);
                }
            });
        }

        private static bool BeginWork()
        {
            // CompareExchange sets 1 only when the flag was 0. It returns the old value, so
            // exactly one caller gets true until EndWork.
            return Interlocked.CompareExchange(ref _busy, 1, 0) == 0;
        }

        private static void EndWork()
        {
            // EndWork runs in each finally block after BeginWork returned true, so an exception
            // cannot leave the flag stuck at 1.
            Interlocked.Exchange(ref _busy, 0);
        }

        /// <summary>
        /// Shows the mailbox question and returns the value from FormPromptResponse.Show. Callers
        /// compare that value with their accept label. An empty second leaves a single button.
        /// </summary>
        private static string Ask(IWin32Window owner, string message, string accept, string second = "")
        {
            Form form = owner as Form;
            // When the owner is a live form with a handle and the caller runs on another thread,
            // Invoke shows the question on the form's thread and blocks until it is answered.
            if (form != null && !form.IsDisposed && form.IsHandleCreated && form.InvokeRequired)
            {
                return (string)form.Invoke(() => FormPromptResponse.Show("Forms mailbox", message, accept, false, "", second, true, "", false, form, false, false, "", "", "", "", false, false));
            }

            return FormPromptResponse.Show("Forms mailbox", message, accept, false, "", second, true, "", false, form, false, false, "", "", "", "", false, false);
        }
    }
}
