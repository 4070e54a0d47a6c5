/*
 * Lets a user type one urgent message, push it to ProPresenter and clear it again, writing each
 * attempt that gets past planning to the database through Remember. One window is kept in the
 * static _open field. ShowWindow reuses that window when CapturePassLanguage.Keep accepts it;
 * otherwise it builds a new one, and the new window's FormClosed handler resets the field.
 * ApplySoftwareChoice sets both buttons and the notice from the chosen presentation software, the
 * urgent-alert setting, picture mode and _busy, and it runs again every time _busy changes. Each
 * click gets a plan from StageUrgentAlert, checks the host, then makes one call through a new
 * ProPresenterClient while _busy blocks a second click.
 */
using System;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// One urgent message for someone on stage, shown through ProPresenter
    /// and cleared again. Every attempt is recorded.
    /// </summary>
    public partial class FormUrgentStageAlert : Form
    {
        /// <summary>
        /// The single window for this form, shared through OpenInstance and ShowWindow.
        /// </summary>
        static FormUrgentStageAlert _open;
        /// <summary>
        /// True while a show or clear request is awaiting. It disables both buttons and makes both
        /// click handlers return at once, so requests cannot overlap.
        /// </summary>
        bool _busy;
        /// <summary>
        /// Screenshot mode. ApplySoftwareChoice then treats the surface as ProPresenter and alerts
        /// as enabled, whatever the settings say.
        /// </summary>
        bool _pictureChrome;

        public static FormUrgentStageAlert OpenInstance
        {
            // Returns null both when no window was ever opened and when the last one is disposed,
            // so callers never get a dead form.
            get { return _open == null || _open.IsDisposed ? null : _open; }
        }

        public FormUrgentStageAlert()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // At this point _pictureChrome is still false. ShowWindow sets it and then calls
            // ApplySoftwareChoice again.
            ApplySoftwareChoice();
        }

        /// <summary>The ordinary way in. It checks live stream access first.</summary>
        public static void Open()
        {
            // If RequireAccess fails, no window is created or brought forward.
            if (!UserContext.RequireAccess("LiveStream")) return;
            ShowWindow(false);
        }

        /// <summary>Opens the window for a screenshot, without the access check.</summary>
        public static void OpenForScreenshot()
        {
            ShowWindow(true);
        }

        public void ApplySoftwareChoice()
        {
            StageUrgentAlertSurface surface = _pictureChrome
                ? StageUrgentAlertSurface.ProPresenter
                : StageUrgentAlert.SurfaceFor(PresentationSoftware.Current);
            bool proPresenter = surface == StageUrgentAlertSurface.ProPresenter;
            bool enabled = _pictureChrome || ProPresenterSettings.UrgentAlertsEnabled;
            // Show needs three things: not busy, the ProPresenter surface, and alerts enabled.
            // Clear needs only the first two, so it stays usable with alerts switched off. For
            // example, with ProPresenter chosen, the setting off and nothing running, Show is
            // disabled, Clear is enabled and the notice shows the Off text.
            ButtonShow.Enabled = !_busy && proPresenter && enabled;
            ButtonClear.Enabled = !_busy && proPresenter;
            // The wrong-software notice takes priority over the off notice. When both checks pass,
            // the notice is emptied.
            if (!proPresenter)
            {
                LabelNotice.Text = Strings.UrgentStageAlert_ChooseProPresenter;
                LabelNotice.ForeColor = RockTheme.Label;
                return;
            }
            if (!enabled)
            {
                LabelNotice.Text = Strings.UrgentStageAlert_Off;
                LabelNotice.ForeColor = RockTheme.Label;
                return;
            }
            LabelNotice.Text = string.Empty;
        }

        static void ShowWindow(bool picture)
        {
            Form owner = PrineZoMain.Instance;
            // A disposed main window is treated as no owner at all.
            if (owner != null && owner.IsDisposed) owner = null;
            // On reuse, picture mode and button state are refreshed on the existing window instead
            // of opening a second one.
            if (_open != null && CapturePassLanguage.Keep(_open))
            {
                _open._pictureChrome = picture;
                _open.ApplySoftwareChoice();
                OwnedDialog.ShowOwnedInFront(owner, _open);
                return;
            }
            _open = new FormUrgentStageAlert();
            _open._pictureChrome = picture;
            _open.ApplySoftwareChoice();
            // Only a new window gets this handler. Clearing the field on close makes the next Open
            // build a fresh form.
            _open.FormClosed += (s, e) => _open = null;
            OwnedDialog.ShowOwnedInFront(owner, _open);
        }

        async void ButtonShow_Click(object sender, EventArgs e)
        {
            if (_busy) return;

            StageUrgentAlertSurface choice = StageUrgentAlert.SurfaceFor(PresentationSoftware.Current);
            // The plan weighs the current software, the alert setting, update permission and the
            // typed text. When it is not ready, its StaffNote is shown and nothing is recorded.
            StageUrgentAlertPlan plan = StageUrgentAlert.PlanShow(
                choice,
                ProPresenterSettings.UrgentAlertsEnabled,
                UserContext.CanUpdate("LiveStream"),
                TextBoxAlert.Text);
            if (!plan.Ready)
            {
                LabelStatus.Text = plan.StaffNote;
                return;
            }

            string host;
            // Without a usable host, the attempt is recorded as a failed show and written to the
            // error log, and no client is created.
            if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out host))
            {
                LabelStatus.Text = Strings.ProPresenter_NoHost;
                Remember("show", plan.Text, false, "ProPresenter did not answer.");
                SimpleFileLogger.LogError(
                    "ProPresenter did not answer for an urgent stage alert.", null);
                return;
            }

            // Busy is set and the buttons refreshed before the await, so both buttons are disabled
            // while the request runs.
            _busy = true;
            ApplySoftwareChoice();
            try
            {
                using (ProPresenterClient client = new ProPresenterClient(
                    host, ProPresenterSettings.Port, null, null))
                {
                    // Sends plan.Text, not the raw box text. ConfigureAwait(true) makes the label
                    // update and Remember below run back on the UI thread.
                    await StageUrgentAlert.ShowPreparedAsync(client, plan.Text)
                        .ConfigureAwait(true);
                    LabelStatus.Text = Strings.UrgentStageAlert_Shown;
                    Remember("show", plan.Text, true, string.Empty);
                }
            }
            catch (Exception ex)
            {
                LabelStatus.Text = Strings.UrgentStageAlert_Failed;
                // A failed request stores the full exception text as the detail.
                Remember("show", plan.Text, false, ex.ToString());
            }
            finally
            {
                // Runs on success and on failure, giving the buttons back their normal state.
                _busy = false;
                ApplySoftwareChoice();
            }
        }

        async void ButtonClear_Click(object sender, EventArgs e)
        {
            if (_busy) return;

            StageUrgentAlertSurface choice = StageUrgentAlert.SurfaceFor(PresentationSoftware.Current);
            // Clearing sends no text and does not consult the urgent-alert setting, so only
            // software and permission decide readiness.
            StageUrgentAlertPlan plan = StageUrgentAlert.PlanClear(
                choice, UserContext.CanUpdate("LiveStream"));
            if (!plan.Ready)
            {
                LabelStatus.Text = plan.StaffNote;
                return;
            }

            string host;
            if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out host))
            {
                LabelStatus.Text = Strings.ProPresenter_NoHost;
                Remember("clear", string.Empty, false, "ProPresenter did not answer.");
                SimpleFileLogger.LogError(
                    "ProPresenter did not answer for an urgent stage alert clear.", null);
                return;
            }

            _busy = true;
            ApplySoftwareChoice();
            try
            {
                using (ProPresenterClient client = new ProPresenterClient(
                    host, ProPresenterSettings.Port, null, null))
                {
                    await StageUrgentAlert.ClearPreparedAsync(client).ConfigureAwait(true);
                    LabelStatus.Text = Strings.UrgentStageAlert_Cleared;
                    Remember("clear", string.Empty, true, string.Empty);
                }
            }
            catch (Exception ex)
            {
                LabelStatus.Text = Strings.UrgentStageAlert_Failed;
                Remember("clear", string.Empty, false, ex.ToString());
            }
            finally
            {
                _busy = false;
                ApplySoftwareChoice();
            }
        }

        /// <summary>
        /// Records every finished or failed action. On success the status comes from
        /// FinishedStatus(action) and the detail is dropped. On failure the status is "failed" and
        /// the detail is kept. PersonId falls back to 0 when there is no current user.
        /// </summary>
        static void Remember(string action, string message, bool ok, string detail)
        {
            PrineZoDatabase.Instance.AddStageUrgentAlert(new StageUrgentAlertDraft
            {
                Action = action,
                Message = message,
                Actor = ProPresenterSettings.ActorName(),
                PersonId = PrineZo.Security.UserContext.Current?.PersonId ?? 0,
                Source = "app",
                Status = ok
                    ? StageUrgentAlertLog.FinishedStatus(action)
                    : "failed",
                Detail = ok ? string.Empty : detail
            });
        }

        void ButtonClose_Click(object sender, EventArgs e) => Close();
    }
}
