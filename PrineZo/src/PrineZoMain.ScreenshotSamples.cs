/*
 * Part of the main form: click handlers that open sample copies of many dialogs, the header note
 * that reports a pending update, some Win32 interop declarations, and the Google Calendar client.
 * Most handlers ask a form type for a prepared sample, or build a new form, and pass it to
 * ScreenshotSampleWindow.Show or the form's own ShowSample, with this form as owner. Some handlers
 * first check ScreenshotCallerIsAdmin and silently do nothing for other users. The update note is
 * created on demand and refreshed whenever UnattendedUpdate raises PendingChanged. The calendar
 * client is built once, cached, and after a failed sign-in it waits briefly before trying again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;

using PrineZo.Kioskification.UI;

using PrineZo.HelpForms;

using PrineZo.Security;

using PrineZo.UI;

using TestBasedWindowsFormsUI.sqlConnectorLib;
using ConnLib = TestBasedWindowsFormsUI.sqlConnectorLib;
using PrineZo.Forms;
using PrineZo.KioskSetup;
using PrineZo.UI.Presentation.Models;
using PrineZo.Cms.Hosted;
using PrineZo.Reporting;
using PrineZo.Forms.Rendering;
using PrineZo.DataAccess;
using PrineZo_Resources;
using PrineZo.Security.UI;

namespace PrineZo
{
    public sealed partial class PrineZoMain : Form
    {
        /// <summary>
        /// Builds the single main form the first time Value is read; in the default Lazy mode only
        /// one thread runs the constructor even if several ask at once.
        /// </summary>
        private static readonly Lazy<PrineZoMain> _lazyInstance = new(() => new PrineZoMain());

        /// <summary>
        /// Typed as object, so it starts as the boxed int 3050 and readers must cast or convert it;
        /// only code in this assembly can replace it.
        /// </summary>
        public static object LocalHttpPort { get; internal set; } = 3050;

        /// <summary>
        /// The Clerk handlers below ask each form type for a sample instance and pass it to
        /// ScreenshotSampleWindow.Show with this form as owner; none of them checks admin rights.
        /// </summary>
        private void ShowClerkDocumentQrForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkDocumentQr.OpenForScreenCheck(), this);
        }

        private void ShowGranolaImportForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormGranolaImport.OpenForScreenCheck(), this);
        }

        private void ShowClerkLinkMeetingsForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkLinkMeetings.OpenForScreenshot(), this);
        }

        private void ShowClerkPreviewForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkPreview.OpenForScreenshot(), this);
        }

        private void ShowClerkEmailForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkEmail.OpenForScreenCheck(), this);
        }

        private void ShowClerkPrintChoiceForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkPrintChoice.OpenForScreenCheck(), this);
        }

        private void ShowClerkDuplicateForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkDuplicate.OpenForScreenCheck(), this);
        }

        private void ShowClerkPurgeForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkPurgeConfirm.OpenForScreenCheck(), this);
        }

        private void ShowClerkSettingsForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(FormClerkDocumentsSettings.OpenForScreenshot(), this);
        }

        /// <summary>
        /// The null-conditional makes this false both when nobody is signed in (Current is null)
        /// and when the current user is not an admin; only an explicit true passes.
        /// </summary>
        private static bool ScreenshotCallerIsAdmin()
        {
            return UserContext.Current?.IsAdmin == true;
        }

        /// <summary>
        /// Not admin-gated, unlike the backup and restore samples below it.
        /// </summary>
        private void ShowChooseScannerForScreenshot_Click(object sender, EventArgs e)
        {
            FormChooseScanner.ShowSample(this);
        }

        private void ShowRestoreConfirmForScreenshot_Click(object sender, EventArgs e)
        {
            // Backup, restore and church-profile samples return without any message when the
            // caller is not an admin, so the click simply has no visible effect.
            if (!ScreenshotCallerIsAdmin()) return;
            ScreenshotSampleWindow.Show(new FormRestoreConfirm(), this);
        }

        private void ShowBackupProgressForScreenshot_Click(object sender, EventArgs e)
        {
            if (!ScreenshotCallerIsAdmin()) return;
            FormBackupProgress.ShowSample(this);
        }

        private void ShowBackupScheduleForScreenshot_Click(object sender, EventArgs e)
        {
            if (!ScreenshotCallerIsAdmin()) return;
            FormBackupSchedule.ShowSample(this);
        }

        private void ShowBackupLogForScreenshot_Click(object sender, EventArgs e)
        {
            if (!ScreenshotCallerIsAdmin()) return;
            FormBackupLog.ShowSample(this);
        }

        private void ShowWebsiteBackupForScreenshot_Click(object sender, EventArgs e)
        {
            if (!ScreenshotCallerIsAdmin()) return;
            FormWebsiteBackup.ShowSample(this);
        }

        private void ShowLocalRestoreForScreenshot_Click(object sender, EventArgs e)
        {
            if (!ScreenshotCallerIsAdmin()) return;
            FormLocalRestore.ShowSample(this);
        }

        /// <summary>
        /// The sign-up, database, license and password samples below carry no admin check.
        /// </summary>
        private void ShowHostedSignupForScreenshot_Click(object sender, EventArgs e)
        {
            FormHostedSignup.ShowSample(this);
        }

        private void ShowChooseDatabaseForScreenshot_Click(object sender, EventArgs e)
        {
            FormChooseDatabase.ShowSample(this);
        }

        private void ShowEnterLicenseForScreenshot_Click(object sender, EventArgs e)
        {
            FormEnterLicense.ShowSample(this);
        }

        private void ShowRequireNewPasswordForScreenshot_Click(object sender, EventArgs e)
        {
            PrineZo.Forms.FormRequireNewPassword.ShowSample(this);
        }

        private void ShowSecondSignInSetupForScreenshot_Click(object sender, EventArgs e)
        {
            PrineZo.Forms.FormSecondSignInSetup.ShowSample(this);
        }

        private void ShowSelectChurchForScreenshot_Click(object sender, EventArgs e)
        {
            // Church profile selection is gated the same way as the backup samples.
            if (!ScreenshotCallerIsAdmin()) return;
            FormSelectChurchProfile.ShowSample(this);
        }

        private void ShowGoogleSignInWaitForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormGoogleSignInWait(), this);
        }

        private void ShowSundaySchoolVisitorForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormSundaySchoolVisitor(), this);
        }

        private void ShowPersonPickerForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new PrineZo.Forms.FormPersonPicker(), this);
        }

        private void ShowContactRequestDetailForScreenshot_Click(object sender, EventArgs e)
        {
            FormContactRequestDetail.ShowSample(this);
        }

        private void ShowExpenseReferenceForScreenshot_Click(object sender, EventArgs e)
        {
            // The constructor needs a reference text, so a fixed sample string is passed in.
            ScreenshotSampleWindow.Show(new FormExpenseReference("Sample reference"), this);
        }

        private void ShowAskLorleVelForScreenshot_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormAskLorleVel.ShowSample(this);
        }

        private void ShowLicensesForScreenshot_Click(object sender, EventArgs e)
        {
            // Uses the licenses form's own Show method rather than ScreenshotSampleWindow.
            HelpForms.FormLicenses.Show(this);
        }

        private void ShowUserManualPdfForScreenshot_Click(object sender, EventArgs e)
        {
            // Falls back to an empty path when the manual PDF is not on disk, so the viewer still
            // opens, only without a document.
            string pdfPath = UserManualPdf.FullPath;
            if (!File.Exists(pdfPath))
            {
                // Show empty viewer.
                pdfPath = string.Empty;
            }
            var pdfViewer = new FormPdfViewer(pdfPath, "User Manual");
            ScreenshotSampleWindow.Show(pdfViewer, this);
        }

        private void ShowEmailUserManualForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormEmailUserManual(), this);
        }

        private void ShowBulletinForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormBulletin(), this);
        }

        /// <summary>
        /// Staff and trustees share one form type; each handler builds a new instance and calls
        /// that form's own selection handler before showing it, so the wanted list is already
        /// selected when the window appears.
        /// </summary>
        private void ShowStaffForScreenshot_Click(object sender, EventArgs e)
        {
            var teams = new FormTeamsSchedules();
            // Forwards this click's sender and args unchanged to the other form's handler.
            teams.SelectStaffForScreenshot_Click(sender, e);
            ScreenshotSampleWindow.Show(teams, this);
        }

        private void ShowTrusteesForScreenshot_Click(object sender, EventArgs e)
        {
            var teams = new FormTeamsSchedules();
            teams.SelectTrusteesForScreenshot_Click(sender, e);
            ScreenshotSampleWindow.Show(teams, this);
        }

        private void ShowTeachersForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormTeacher(), this);
        }

        private void ShowClassRoomForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new FormClassRoom(), this);
        }

        private void ShowVisitationForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new PrineZo.Forms.FormVisitation(), this);
        }

        private void ShowConferenceMinutesForScreenshot_Click(object sender, EventArgs e)
        {
            ScreenshotSampleWindow.Show(new PrineZo.Forms.FormConferenceMinutes(), this);
        }

        private void ShowFeedbackReportForScreenshot_Click(object sender, EventArgs e)
        {
            FormFeedbackReport.ShowSample(this);
        }

        private void ShowFeedbackPrivacyForScreenshot_Click(object sender, EventArgs e)
        {
            FormFeedbackPrivacy.ShowSample(this);
        }

        private void ShowFeedbackCaptureForScreenshot_Click(object sender, EventArgs e)
        {
            FormFeedbackCapture.ShowSample(this);
        }

        /// <summary>
        /// One form serves three samples; the string picks which view opens: "series", "enrolled"
        /// or "log".
        /// </summary>
        private void ShowVisitorWelcomeSeriesForScreenshot_Click(object sender, EventArgs e)
        {
            FormVisitorWelcome.ShowSample(this, "series");
        }

        private void ShowVisitorWelcomeEnrolledForScreenshot_Click(object sender, EventArgs e)
        {
            FormVisitorWelcome.ShowSample(this, "enrolled");
        }

        private void ShowVisitorWelcomeLogForScreenshot_Click(object sender, EventArgs e)
        {
            FormVisitorWelcome.ShowSample(this, "log");
        }

        private void ShowVisitorFollowUpForScreenshot_Click(object sender, EventArgs e)
        {
            FormVisitorFollowUp.ShowSample(this);
        }

        private void ShowFollowUpTasksForScreenshot_Click(object sender, EventArgs e)
        {
            FormFollowUpTasks.ShowSample(this);
        }

        private void ShowFollowUpTaskEditForScreenshot_Click(object sender, EventArgs e)
        {
            FormFollowUpTaskEdit.ShowSample(this);
        }

        /// <summary>
        /// Every ProPresenter sample goes through here, so all of them share the ProPresenter
        /// caption and pass an empty string as the fifth argument; only the body and the two button
        /// texts vary.
        /// </summary>
        private void ShowProPresenterPromptForScreenshot(string body, string yes, string no)
        {
            FormPromptResponse.ShowSample(Strings.ProPresenter_Caption, body, yes, no, string.Empty, this);
        }

        private void ShowProPresenterSaveAnywayForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_SaveAnyway, Strings.Common_Yes, Strings.Common_No);
        }

        /// <summary>
        /// Formats the confirm message with the current culture, filling its placeholder with a
        /// fixed sample value so the prompt shows realistic text.
        /// </summary>
        private void ShowProPresenterConfirmAskForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                string.Format(CultureInfo.CurrentCulture, Strings.ProPresenter_ConfirmAsk, "4821"),
                Strings.Common_Yes, Strings.Common_No);
        }

        private void ShowProPresenterConfirmShowForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                string.Format(CultureInfo.CurrentCulture, Strings.ProPresenter_ConfirmShow, "4821"),
                Strings.Common_Yes, Strings.Common_No);
        }

        private void ShowProPresenterConfirmClearForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_ConfirmClear, Strings.Common_Yes, Strings.Common_No);
        }

        /// <summary>
        /// Single-button prompts pass OK as the yes text and an empty string for the no text.
        /// </summary>
        private void ShowProPresenterSavedForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(Strings.ProPresenter_Saved, Strings.Common_OK, "");
        }

        private void ShowProPresenterNeedSceneForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenterSetup_StatusNeedScene, Strings.Common_OK, "");
        }

        private void ShowProPresenterNeedHostForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(Strings.ProPresenter_NoHost, Strings.Common_OK, "");
        }

        private void ShowProPresenterBadPortForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(Strings.ProPresenter_BadPort, Strings.Common_OK, "");
        }

        private void ShowProPresenterSelectChildForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_SelectChild, Strings.Common_OK, "");
        }

        private void ShowProPresenterCheckInFirstForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_CheckInFirst, Strings.Common_OK, "");
        }

        private void ShowProPresenterNurseryOffForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_NurseryOff, Strings.Common_OK, "");
        }

        private void ShowProPresenterNeedCodeForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_NeedCode, Strings.Common_OK, "");
        }

        private void ShowProPresenterShowFailedForScreenshot_Click(object sender, EventArgs e)
        {
            ShowProPresenterPromptForScreenshot(
                Strings.ProPresenter_ShowFailed, Strings.Common_OK, "");
        }

        /// <summary>
        /// Opens the requests form with no owner, unlike most handlers here.
        /// </summary>
        private void ShowProPresenterRequestsForScreenshot_Click(object sender, EventArgs e)
        {
            FormProPresenterRequests.Open();
        }

        /// <summary>
        /// Also takes no owner; the form opens itself for the sample.
        /// </summary>
        private void ShowUrgentStageAlertForScreenshot_Click(object sender, EventArgs e)
        {
            FormUrgentStageAlert.OpenForScreenshot();
        }

        private void ShowNewsletterForScreenshot_Click(object sender, EventArgs e)
        {
            FormNewsletterCompose.ShowSample(this);
        }

        private void ShowKioskMyInfoForScreenshot_Click(object sender, EventArgs e)
        {
            FormKioskMyInfo.ShowSample(this);
        }

        private void ShowMemberGivingHistoryForScreenshot_Click(object sender, EventArgs e)
        {
            FormMemberGivingHistory.ShowSample(this);
        }

        /// <summary>
        /// The church directory is a shared instance, so it is switched to the member kiosk view
        /// first and, if already on screen, only raised and focused instead of being shown again.
        /// </summary>
        private void ShowKioskChurchDirectoryForScreenshot_Click(object sender, EventArgs e)
        {
            var directory = FormChurchDirectory.Instance;
            directory.ShowMemberKioskForScreenshot();
            if (directory.Visible)
            {
                directory.BringToFront();
                directory.Activate();
                return;
            }

            // Centres over this form only on a fresh show; the early return above skips this for a
            // visible directory.
            directory.StartPosition = FormStartPosition.CenterParent;
            OwnedDialog.Show(this, directory);
        }

        private void ShowStillThereForScreenshot_Click(object sender, EventArgs e)
        {
            FormStillThere.ShowSample(this);
        }

        private void ShowSignupPagesForScreenshot_Click(object sender, EventArgs e)
        {
            FormSignupPages.ShowSample(this);
        }

        private void ShowOverdueAlertsForScreenshot_Click(object sender, EventArgs e)
        {
            FormOverdueAlerts.ShowSample(this);
        }

        private void ShowOverdueInboxForScreenshot_Click(object sender, EventArgs e)
        {
            FormOverdueAlertInbox.ShowSample(this);
        }

        private void ShowMemberPollForScreenshot_Click(object sender, EventArgs e)
        {
            PrineZo.Forms.FormMemberPoll.ShowSample(this);
        }

        private void ShowBenevolenceRequestForScreenshot_Click(object sender, EventArgs e)
        {
            FormBenevolenceRequest.ShowSample(this);
        }

        private void ShowBenevolenceAidLogForScreenshot_Click(object sender, EventArgs e)
        {
            FormBenevolenceAidLog.ShowSample(this);
        }

        private void ShowBenevolenceSettingsForScreenshot_Click(object sender, EventArgs e)
        {
            FormBenevolenceSettings.ShowSample(this);
        }

        private void ShowVbsForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbs.ShowSample(this);
        }

        private void ShowVbsEventForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsEvent.ShowSample(this);
        }

        private void ShowVbsRegistrationsForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsRegistration.ShowSample(this);
        }

        private void ShowVbsRegistrationFormForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsRegistrationEdit.ShowSample(this);
        }

        private void ShowVbsVolunteersForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsVolunteers.ShowSample(this);
        }

        private void ShowVbsScheduleForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsSchedule.ShowSample(this);
        }

        private void ShowVbsCheckInForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsCheckIn.ShowSample(this);
        }

        private void ShowVbsReportsForScreenshot_Click(object sender, EventArgs e)
        {
            FormVbsReports.ShowSample(this);
        }

        private void ShowSignInSecurityForScreenshot_Click(object sender, EventArgs e)
        {
            FormSignInSecurity.ShowSample(this);
        }

        private void ShowPhoneCheckInSettingsForScreenshot_Click(object sender, EventArgs e)
        {
            FormPhoneCheckInSettings.ShowSample(this);
        }

        /// <summary>
        /// Reuses the shared settings instance and switches it to the kiosk page before handing it
        /// to the sample window.
        /// </summary>
        private void ShowKioskSettingsForScreenshot_Click(object sender, EventArgs e)
        {
            var settings = FormApplicationSettings.Instance;
            settings.ShowKioskPage();
            ScreenshotSampleWindow.Show(settings, this);
        }

        private void ShowPcDisplayScheduleForScreenshot_Click(object sender, EventArgs e)
        {
            FormPcDisplaySchedule.ShowSample(this);
        }

        private void ShowPcDisplayIdentifyForScreenshot_Click(object sender, EventArgs e)
        {
            FormPcDisplayIdentify.ShowSample(this);
        }

        private void ShowPcDisplayResetForScreenshot_Click(object sender, EventArgs e)
        {
            FormPcDisplayReset.ShowSample(this);
        }

        /// <summary>
        /// Shows, updates or hides the header note about a pending update; runs both on direct
        /// calls and, through OnUpdatePendingChanged, whenever the pending update changes.
        /// </summary>
        private void RefreshUpdateAvailableNote()
        {
            // The flag makes the subscription happen once, however often this runs; the Disposed
            // handler removes it again, since a static event would otherwise keep a closed form
            // reachable and keep calling into it.
            if (!_updateNoteHooked)
            {
                _updateNoteHooked = true;
                UnattendedUpdate.PendingChanged += OnUpdatePendingChanged;
                Disposed += (_, _) => UnattendedUpdate.PendingChanged -= OnUpdatePendingChanged;
            }

            // The note is wanted only when an update is pending and a staff member is signed in;
            // in every other case an existing label is hidden, and if none was ever created there
            // is nothing to do.
            UpdateManifest? pending = UnattendedUpdate.Pending;
            bool showNote = pending != null && UnattendedUpdate.StaffSignedIn();
            if (!showNote)
            {
                if (_labelUpdateAvailable != null)
                {
                    _labelUpdateAvailable.Visible = false;
                }

                return;
            }

            // EnsureUpdateNote can leave the label null when the header bar or refresh panel is
            // missing, so the label is checked again before use.
            EnsureUpdateNote();
            if (_labelUpdateAvailable == null || pending == null)
            {
                return;
            }

            // The localized template receives the pending version text; the accessible name below
            // copies the final text so screen readers read the same message.
            _labelUpdateAvailable.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("Update_AvailableNote_Text"),
                pending.VersionText);
            _labelUpdateAvailable.AccessibleName = _labelUpdateAvailable.Text;

            // Width is the measured text plus 20 logical pixels of padding, capped at
            // UpdateNoteMaxWidth; at 150% scaling the pad is 30 device pixels, so text measuring
            // 180 gets 210 unless the scaled cap is smaller, and text wider than the cap is cut
            // with an ellipsis.
            int pad = LogicalToDeviceUnits(20);
            int naturalWidth = Math.Min(
                LogicalToDeviceUnits(UpdateNoteMaxWidth),
                TextRenderer.MeasureText(_labelUpdateAvailable.Text, _labelUpdateAvailable.Font).Width + pad);
            _labelUpdateAvailable.Width = naturalWidth;

            _labelUpdateAvailable.Visible = true;
            // Docked neighbours only move after a layout pass, so the header is laid out again
            // once the label's width and visibility have changed.
            RockHeaderBar?.PerformLayout();
            // Runs every time the note is shown, including each refresh caused by PendingChanged.
            UnattendedUpdate.OfferAfterSignIn(this);
        }

        /// <summary>
        /// BeginInvoke queues the refresh on the form's UI thread whichever thread raised the
        /// event; it needs a window handle, so a disposed form or one without a handle yet ignores
        /// the event.
        /// </summary>
        private void OnUpdatePendingChanged(object? sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            BeginInvoke(new Action(RefreshUpdateAvailableNote));
        }

        /// <summary>
        /// Creates the note label at most once and only after both the header bar and the refresh
        /// panel exist; if either is missing it returns and a later refresh tries again.
        /// </summary>
        private void EnsureUpdateNote()
        {
            if (_labelUpdateAvailable != null || RockHeaderBar == null || PanelRefreshHost == null)
            {
                return;
            }

            // Starts hidden with a 200 logical pixel width; RefreshUpdateAvailableNote sets the
            // real width and text, and copies the refresh panel's background so the label blends
            // into the header.
            _labelUpdateAvailable = new Label
            {
                Name = "LabelUpdateAvailable",
                AutoSize = false,
                AutoEllipsis = true,
                BackColor = PanelRefreshHost.BackColor,
                ForeColor = Color.FromArgb(255, 224, 140),
                Font = new Font("Segoe UI Semibold", 10f),
                Dock = DockStyle.Right,
                TextAlign = ContentAlignment.MiddleRight,
                Cursor = Cursors.Default,
                TabStop = false,
                Visible = false,
                Width = LogicalToDeviceUnits(200)
            };
            // The tooltip text comes from a resource key, not a literal string.
            LorleVelToolTips.Set(_labelUpdateAvailable, "Update_AvailableNote_ToolTip");

            // Layout is suspended while the label is added and reordered, then resumed with an
            // immediate layout so the header arranges itself only once.
            RockHeaderBar.SuspendLayout();
            RockHeaderBar.Controls.Add(_labelUpdateAvailable);
            // Puts the label at the child index of the approval-queue host, or of the refresh host
            // when there is none; in WinForms the order of children decides how docked controls
            // stack, so this places the right-docked label next to that host.
            RockHeaderBar.Controls.SetChildIndex(_labelUpdateAvailable, RockHeaderBar.Controls.GetChildIndex(_panelApprovalQueueHost ?? PanelRefreshHost));
            RockHeaderBar.ResumeLayout(true);
        }

        /// <summary>
        /// Holds a control's original font, size, maximum size and location, along with flags for
        /// whether its font or bounds are scaled, whether its maximum size is scaled and whether it
        /// is centred when scaled. Control and Font are required, so an initializer that leaves
        /// them out does not compile.
        /// </summary>
        private sealed class MenuBaseline
        {
            public required Control Control { get; init; }
            public required Font Font { get; init; }
            public System.Drawing.Size Size { get; init; }
            public System.Drawing.Size MaximumSize { get; init; }
            public System.Drawing.Point Location { get; init; }
            public bool ScaleFont { get; init; }
            public bool ScaleBounds { get; init; }
            public bool ScaleMaximum { get; init; }
            public bool CenterWhenScaled { get; init; }
        }

        /// <summary>
        /// The Win32 HWND_TOPMOST value (-1), used as the insert-after handle in SetWindowPos to
        /// place a window above all windows that are not topmost.
        /// </summary>
        private static readonly nint HwndTopMost = new IntPtr(-1);

        /// <summary>
        /// The three results of trying to send a text message: sent, no internet connection, or
        /// failed for another reason.
        /// </summary>
        public enum TextDelivery
        {
            Sent,
            NoInternet,
            Failed
        }

        /// <summary>
        /// Matches the Win32 EnumWindows callback: it receives each top-level window handle plus
        /// the caller's lParam, and returning false stops the enumeration.
        /// </summary>
        private delegate bool EnumWindowsProc(
            nint hWnd,
            nint lParam
        );

        /// <summary>
        /// Returns the cached Calendar client when one exists; otherwise asks for a Google
        /// credential. On failure Calendar is null despite the null-forgiving operator, so callers
        /// must check Error first.
        /// </summary>
        private async Task<(CalendarService Calendar, string? Error)> CreateCalendarServiceAsync(IWin32Window owner)
        {
            if (_calendarService is not null)
            {
                return (_calendarService, null);
            }

            // Within 3 seconds of a failed sign-in, the same error comes back without asking the
            // user again; a failure at t returns the cached error at t+2s and prompts again at
            // t+4s. When the failed result had a null or blank error, there is no cooldown at all.
            if (!string.IsNullOrWhiteSpace(_calendarAuthFailure)
                && (DateTime.UtcNow - _calendarAuthFailedUtc) < TimeSpan.FromSeconds(3))
            {
                return (null!, _calendarAuthFailure);
            }

            // Can involve the user through owner, and is awaited, so other calls can arrive before
            // it finishes.
            var credentialResult = await RequestGoogleCredentialAsync(owner);
            if (credentialResult.Credential is null)
            {
                _calendarAuthFailure = credentialResult.Error;
                _calendarAuthFailedUtc = DateTime.UtcNow;
                return (null!, credentialResult.Error);
            }

            // A successful sign-in clears the remembered failure, so a later drop of the cached
            // client would not hit the cooldown.
            _calendarAuthFailure = null;

            // The client is stored in the field, so every later call returns this same instance
            // without asking again.
            _calendarService = new CalendarService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credentialResult.Credential,
                ApplicationName = "LorleVel"
            });

            return (_calendarService, null);
        }
    }

    /// <summary>
    /// Result of reading a public Google calendar: whether reading was configured, whether it
    /// succeeded, and the events read. The properties are get-only, but the constructor keeps the
    /// list it is given, not a copy.
    /// </summary>
    public sealed class GooglePublicCalendarRead
    {
        public GooglePublicCalendarRead(bool configured, bool ok, List<Event> events)
        {
            Configured = configured;
            Ok = ok;
            Events = events;
        }

        public bool Configured { get; }
        public bool Ok { get; }
        public List<Event> Events { get; }
    }
}
