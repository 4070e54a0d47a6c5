using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    public readonly struct StageUrgentAlertPlan
    {
        /// <summary>
        /// The parameterless constructor keeps a default plan not ready, with empty strings rather
        /// than null text or note.
        /// </summary>
        public StageUrgentAlertPlan()
        {
            Ready = false;
            Text = string.Empty;
            StaffNote = string.Empty;
        }

        public bool Ready { get; init; }
        public string Text { get; init; }
        public string StaffNote { get; init; }
    }

    // One stage display overlay. The rules stay here so tests do not need to
    // click Settings.
    public static class StageUrgentAlert
    {
        // ProPresenter's stage message box is one ordinary line.
        public const int MaxLength = 120;
        /// <summary>
        /// The module key is kept as written.
        /// </summary>
        public const string ModuleKey = "LiveStream";

        // Only ProPresenter has a real message box.
        /// <summary>Reads the current Presentation software choice.</summary>
        public static StageUrgentAlertSurface SurfaceFor(string choice)
        {
            // Canonical is applied first, so choices spelled differently can still match the exact
            // names below.
            string raw = PresentationSoftware.Canonical(choice);
            if (raw == "ProPresenter")
                return StageUrgentAlertSurface.ProPresenter;
            if (raw == "FreeShow")
                return StageUrgentAlertSurface.FreeShow;
            if (raw == "None")
                return StageUrgentAlertSurface.None;
            // Any unrecognised choice becomes Other, which is treated like FreeShow: no switch and
            // no sending.
            return StageUrgentAlertSurface.Other;
        }

        /// <summary>The address field and switch are real only on ProPresenter.</summary>
        public static bool SwitchVisible(StageUrgentAlertSurface surface)
        {
            return surface == StageUrgentAlertSurface.ProPresenter;
        }

        /// <summary>Only ProPresenter has a working switch to change.</summary>
        public static bool SwitchEnabled(StageUrgentAlertSurface surface)
        {
            return surface == StageUrgentAlertSurface.ProPresenter;
        }

        /// <summary>True when None is chosen while the switch is on.</summary>
        public static bool ShouldTurnOff(StageUrgentAlertSurface surface, bool enabled)
        {
            // Only None forces the switch off; FreeShow or Other leave a stored On alone.
            return surface == StageUrgentAlertSurface.None && enabled;
        }

        /// <summary>The help note under the ProPresenter choice; empty for any other.</summary>
        public static string Note(StageUrgentAlertSurface surface)
        {
            if (surface == StageUrgentAlertSurface.ProPresenter)
                return Strings.ProPresenterSetup_LabelUrgentHelp_Text;
            return string.Empty;
        }

        // The switch is remembered the moment its checkbox changes. This does
        // not contact ProPresenter, so changing the switch never sends a message.
        /// <summary>Stores the switch and writes one log line.</summary>
        public static void RememberSwitch(bool enabled)
        {
            // Saving the same value again is skipped, so repeated checkbox events write no setting
            // and no log line.
            if (ProPresenterSettings.UrgentAlertsEnabled == enabled) return;
            ProPresenterSettings.SaveUrgentAlerts(enabled);
            string actor = ProPresenterSettings.ActorName();
            SimpleFileLogger.LogInfo(enabled
                ? "Urgent stage alerts turned on by " + actor + "."
                : "Urgent stage alerts turned off by " + actor + ".");
        }

        // Changing the choice to None turns the switch off. Another choice
        // leaves the stored value alone.
        /// <summary>Clears a stored On when the choice was changed to None.</summary>
        public static void ApplyPresentationChoice(string choice)
        {
            StageUrgentAlertSurface surface = SurfaceFor(choice);
            if (!ShouldTurnOff(surface, ProPresenterSettings.UrgentAlertsEnabled)) return;

            // Only the stored switch is cleared here; nothing is sent to ProPresenter.
            ProPresenterSettings.SaveUrgentAlerts(false);
            SimpleFileLogger.LogInfo("Urgent stage alerts turned off because Presentation software is None. "
                + ProPresenterSettings.ActorName() + ".");
        }

        // A send also requires the switch on. Missing permission is reported
        // first because the disabled checkbox and buttons are only a display
        // convenience; this is the boundary that enforces the role.
        /// <summary>Checks permission, the ProPresenter choice, and the switch.</summary>
        public static StageUrgentAlertPlan PlanShow(StageUrgentAlertSurface surface, bool enabled,
            bool allowed, string text)
        {
            // Text is checked only after permission, surface and switch, so a denied user sees the
            // denial rather than a text problem.
            StageUrgentAlertPlan blocked = Blocked(surface, allowed, true, enabled);
            if (!blocked.Ready) return blocked;
            string alert;
            string problem;
            if (!TryPrepare(text, out alert, out problem))
                return new StageUrgentAlertPlan { StaffNote = problem };
            return new StageUrgentAlertPlan { Ready = true, Text = alert };
        }

        // Clear checks only who may clear and that ProPresenter is selected.
        // Turning the switch off does not trap a message already on stage.
        /// <summary>Checks permission and the ProPresenter choice before Clear.</summary>
        public static StageUrgentAlertPlan PlanClear(StageUrgentAlertSurface surface, bool allowed)
        {
            // requireSwitch is false, so the enabled argument is ignored for Clear.
            return Blocked(surface, allowed, false, true);
        }

        // One ordinary line. Tabs and newlines become ordinary spaces instead
        // of producing a stray control byte that ProPresenter might display.
        /// <summary>Collapses spaces, drops control characters and limits length.</summary>
        public static bool TryPrepare(string text, out string alert, out string problem)
        {
            var one = new StringBuilder();
            string raw = text ?? string.Empty;
            for (int i = 0; i < raw.Length; i++)
            {
                char ch = raw[i];
                // Line breaks and tabs become spaces, so words on separate lines stay apart once
                // the other control characters are dropped.
                if (ch == '\r' || ch == '\n' || ch == '\t') one.Append(' ');
                else if (!char.IsControl(ch)) one.Append(ch);
            }
            alert = one.ToString().Trim();
            // Loops until no double space is left; for example, "a    b" becomes "a  b" and then
            // "a b".
            while (alert.Contains("  ", StringComparison.Ordinal))
                alert = alert.Replace("  ", " ", StringComparison.Ordinal);
            if (alert.Length == 0)
            {
                problem = Strings.UrgentStageAlert_NeedText;
                return false;
            }
            // Length is measured after cleanup, so 130 typed characters that shrink to 118 are
            // accepted.
            if (alert.Length > MaxLength)
            {
                // Too long text is rejected whole, never cut off, and the alert is emptied so no
                // caller can send part of it.
                alert = string.Empty;
                problem = Strings.UrgentStageAlert_TooLong;
                return false;
            }
            problem = string.Empty;
            return true;
        }

        /// <summary>Shows one already prepared ordinary line.</summary>
        public static async Task ShowPreparedAsync(ProPresenterClient client, string alert)
        {
            string actor = ProPresenterSettings.ActorName();
            try
            {
                await client.ShowStageMessageAsync(alert).ConfigureAwait(false);
                SimpleFileLogger.LogInfo("Urgent stage alert shown \"" + alert + "\" by " + actor + ".");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Urgent stage alert was not sent.", ex);
                // Rethrown after logging, so the caller knows the message did not reach the stage.
                throw;
            }
        }

        // Clear is not blocked by the switch value: it removes a message that
        // may already be on stage if someone turns the switch off mid service.
        /// <summary>Clears the stage message already on ProPresenter.</summary>
        public static async Task ClearPreparedAsync(ProPresenterClient client)
        {
            string actor = ProPresenterSettings.ActorName();
            try
            {
                await client.ClearStageMessageAsync().ConfigureAwait(false);
                SimpleFileLogger.LogInfo("Urgent stage alert cleared by " + actor + ".");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Urgent stage alert clear failed.", ex);
                throw;
            }
        }

        // Keep the denial wording shared by show and clear without letting the
        // show switch rule bleed into clear.
        private static StageUrgentAlertPlan Blocked(StageUrgentAlertSurface surface, bool allowed,
            bool requireSwitch, bool enabled)
        {
            // The checks run in this order, so permission is reported before surface, and surface
            // before the switch.
            if (!allowed) return new StageUrgentAlertPlan { StaffNote = Strings.UrgentStageAlert_Denied };
            // Any choice other than ProPresenter has nothing to send to.
            if (surface != StageUrgentAlertSurface.ProPresenter)
                return new StageUrgentAlertPlan { StaffNote = Strings.UrgentStageAlert_ChooseProPresenter };
            if (requireSwitch && !enabled)
                return new StageUrgentAlertPlan { StaffNote = Strings.UrgentStageAlert_Off };
            return new StageUrgentAlertPlan { Ready = true };
        }
    }

    /// <summary>
    /// The fields use empty strings, not null, as defaults so a partly filled draft can be logged
    /// without null checks.
    /// </summary>
    public sealed class StageUrgentAlertDraft
    {
        public int PersonId { get; init; }
        public string Action { get; init; } = string.Empty;
        public string Message { get; init; } = string.Empty;
        public string Actor { get; init; } = string.Empty;
        public string Source { get; init; } = string.Empty;
        public string Status { get; init; } = string.Empty;
        public string Detail { get; init; } = string.Empty;
    }

    /// <summary>
    /// A claimed row taken from the website queue and handed to Deliver.
    /// </summary>
    public sealed class StageUrgentAlertRow
    {
        public int AlertId { get; init; }
        public string Action { get; init; } = string.Empty;
        public string Message { get; init; } = string.Empty;
        public string Actor { get; init; } = string.Empty;
        public string Source { get; init; } = string.Empty;
    }

    // Actions, states and column limits of the urgent alert log.
    public static class StageUrgentAlertLog
    {
        /// <summary>
        /// These strings are compared with ordinal, case sensitive matching, so "Show" is not a
        /// known action.
        /// </summary>
        public const string Show = "show";
        public const string Clear = "clear";
        public const string Pending = "pending";
        public const string Sending = "sending";
        public const string Shown = "shown";
        public const string Cleared = "cleared";
        public const string Failed = "failed";
        public const string App = "app";
        public const string Website = "website";
        public const int MaxActor = 200;
        public const int MaxDetail = 500;

        /// <summary>Remote delivery needs ProPresenter and the switch.</summary>
        public static bool ShouldDeliver(bool proPresenter, bool switchOn)
        {
            return proPresenter && switchOn;
        }

        /// <summary>Only the two published actions are accepted.</summary>
        public static bool IsKnownAction(string action)
        {
            return string.Equals(action, Show, StringComparison.Ordinal)
                || string.Equals(action, Clear, StringComparison.Ordinal);
        }

        /// <summary>Maps Show and Clear to their result states.</summary>
        public static string FinishedStatus(string action)
        {
            if (string.Equals(action, Clear, StringComparison.Ordinal)) return Cleared;
            if (string.Equals(action, Show, StringComparison.Ordinal)) return Shown;
            // Any action other than show or clear is recorded as failed.
            return Failed;
        }

        /// <summary>Keeps actor and failure detail within their columns.</summary>
        public static string Clip(string text, int max)
        {
            string raw = text ?? string.Empty;
            // A max below one always gives empty; text within the limit comes back whole, for
            // example max 500 with 30 characters.
            if (max < 1 || raw.Length <= max) return max < 1 ? string.Empty : raw;
            // Cut by UTF-16 units, so a 600 character exception text keeps its first 500.
            return raw.Substring(0, max);
        }
    }

    // A website delivery row is a claim, then one real ProPresenter attempt
    // against a fresh session. The recent cutoff is not cosmetic: a restarted
    // program must never show an old message on a screen that no person is
    // currently staring at.
    public sealed class StageUrgentAlertPoller
    {
        private System.Threading.Timer _timer;
        private int _ticking;

        /// <summary>
        /// One poller per process, so only one timer delivers website rows.
        /// </summary>
        public static StageUrgentAlertPoller Instance { get; } = new StageUrgentAlertPoller();

        /// <summary>Starts one low frequency local delivery timer.</summary>
        public void Start()
        {
            // Calling Start again does nothing, so a second timer never delivers the same queue in
            // parallel.
            if (_timer != null) return;
            // The first tick comes after 3 seconds, then one every 5 seconds.
            _timer = new System.Threading.Timer(_ => TickSafe(), null,
                TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(5));
        }

        // The five iteration cap avoids a stuck database state keeping one
        // timer thread inside this loop forever. A later tick resumes.
        private void TickSafe()
        {
            // A tick that finds the previous one still running returns at once, so two ticks never
            // claim and send at the same time.
            if (Interlocked.Exchange(ref _ticking, 1) == 1) return;
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    // Checked again before each claim, so switching off or changing the software
                    // stops the loop before the next row.
                    if (!StageUrgentAlertLog.ShouldDeliver(
                        PresentationSoftware.IsProPresenter, ProPresenterSettings.UrgentAlertsEnabled)) return;
                    // Only rows from the last two minutes are claimed, which keeps a restart from
                    // replaying old messages.
                    StageUrgentAlertRow row = PrineZoDatabase.Instance.ClaimNextStageUrgentAlert(DateTime.Now.AddMinutes(-2));
                    if (row == null) return;
                    Deliver(row);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Urgent stage alert from the website was not read.", ex);
            }
            finally
            {
                // Reset in finally, so an exception never leaves later ticks locked out.
                Interlocked.Exchange(ref _ticking, 0);
            }
        }

        private static void Deliver(StageUrgentAlertRow row)
        {
            try
            {
                // Each failure path marks the row finished as failed, so a bad row is never
                // claimed again on the next tick.
                if (!StageUrgentAlertLog.IsKnownAction(row.Action))
                {
                    PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId, StageUrgentAlertLog.Failed,
                        "The alert action was not show or clear.");
                    return;
                }
                // A blank show row must never become an empty overlay. Clear
                // has no text to validate, so it still reaches the client below
                // and removes whatever may already be shown.
                if (row.Action == StageUrgentAlertLog.Show && string.IsNullOrWhiteSpace(row.Message))
                {
                    PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId, StageUrgentAlertLog.Failed,
                        "The urgent alert was blank.");
                    return;
                }
                string alert = string.Empty;
                string problem;
                if (row.Action == StageUrgentAlertLog.Show && !StageUrgentAlert.TryPrepare(row.Message, out alert, out problem))
                {
                    PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId, StageUrgentAlertLog.Failed, problem);
                    return;
                }
                string host;
                // A blank host fails the row here without any attempt to connect.
                if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out host))
                {
                    SimpleFileLogger.LogError("ProPresenter did not answer for urgent stage alert "
                        + row.AlertId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
                    PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId,
                        StageUrgentAlertLog.Failed, "ProPresenter did not answer.");
                    return;
                }
                using (var client = new ProPresenterClient(host, ProPresenterSettings.Port))
                {
                    // Blocking on the result is fine here because this runs on a timer thread, not
                    // the UI thread.
                    if (row.Action == StageUrgentAlertLog.Clear) client.ClearStageMessageAsync().GetAwaiter().GetResult();
                    else client.ShowStageMessageAsync(alert).GetAwaiter().GetResult();
                    // A blank actor falls back to the row's source as the only
                    // name available for the log.
                    string finished = StageUrgentAlertLog.FinishedStatus(row.Action);
                    // The row is marked finished only after ProPresenter accepted the call; a
                    // throw goes to the failed branch below.
                    PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId, finished, string.Empty);
                    string person = string.IsNullOrWhiteSpace(row.Actor) ? row.Source : row.Actor;
                    if (row.Action == StageUrgentAlertLog.Clear)
                        SimpleFileLogger.LogInfo("Urgent stage alert cleared by " + person + " from the " + row.Source + ".");
                    else SimpleFileLogger.LogInfo("Urgent stage alert shown \"" + alert + "\" by "
                        + person + " from the " + row.Source + ".");
                }
            }
            catch (Exception ex)
            {
                // The detail is cut to MaxDetail so a long stack trace fits its column.
                SimpleFileLogger.LogError("Urgent stage alert " + row.AlertId.ToString(System.Globalization.CultureInfo.InvariantCulture) + " was not sent.", ex);
                PrineZoDatabase.Instance.FinishStageUrgentAlert(row.AlertId,
                    StageUrgentAlertLog.Failed, StageUrgentAlertLog.Clip(ex.ToString(), StageUrgentAlertLog.MaxDetail));
            }
        }
    }
}
