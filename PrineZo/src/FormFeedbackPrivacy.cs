/*
 * Shows a modal notice that screenshots can reveal member data, with a box to stop showing it.
 * Confirm is the entry point. For a signed-in user (id above zero), it first asks PrineZoDatabase
 * whether the notice was dismissed and, if so, skips the dialog. Otherwise it shows the notice
 * owned by the caller's form and, on Continue with the box ticked, stores the dismissal. Database
 * errors are logged and never block a screenshot: a failed read shows the notice, and a failed
 * save still returns true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The notice shown before a screenshot is taken or chosen for a feedback report: pictures may
    /// show member data. A user may turn it off for good.
    /// </summary>
    public sealed class FormFeedbackPrivacy : Form
    {
        private readonly Label LabelBody = new Label();
        /// <summary>
        /// Read through DontShowAgain once the dialog has closed; the form itself never saves it.
        /// </summary>
        private readonly CheckBox CheckDontShow = new CheckBox();
        private readonly Button ButtonContinue = new Button();
        private readonly Button ButtonCancel = new Button();

        public FormFeedbackPrivacy()
        {
            Name = "FormFeedbackPrivacy";
            Text = Strings.Feedback_Privacy_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 240);

            LabelBody.Name = "LabelBody";
            LabelBody.Text = Strings.Feedback_Privacy_Body;
            LabelBody.Location = new Point(20, 20);
            LabelBody.Size = new Size(480, 120);

            CheckDontShow.Name = "CheckDontShow";
            CheckDontShow.Text = Strings.Feedback_Privacy_DontShow;
            CheckDontShow.Location = new Point(20, 150);
            CheckDontShow.Size = new Size(480, 28);

            ButtonContinue.Name = "ButtonContinue";
            ButtonContinue.Text = Strings.Feedback_Privacy_Continue;
            ButtonContinue.Location = new Point(260, 192);
            ButtonContinue.Size = new Size(120, 34);
            // OK is the only result Confirm treats as permission to go ahead.
            ButtonContinue.DialogResult = DialogResult.OK;

            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Text = Strings.Feedback_Privacy_Cancel;
            ButtonCancel.Location = new Point(390, 192);
            ButtonCancel.Size = new Size(110, 34);
            ButtonCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(LabelBody);
            Controls.Add(CheckDontShow);
            Controls.Add(ButtonContinue);
            Controls.Add(ButtonCancel);
            AcceptButton = ButtonContinue;
            CancelButton = ButtonCancel;
        }

        /// <summary>True when the person chose to don't show the notice again.</summary>
        public bool DontShowAgain => CheckDontShow.Checked;

        /// <summary>
        /// True when the screenshot may go ahead: the user dismissed the notice before, or
        /// continues now (and may dismiss it for good). Cancel gives false.
        /// </summary>
        public static bool Confirm(Form owner, int userId)
        {
            // Ids of zero or less never read or store a choice, so such a caller sees the notice
            // every time.
            if (userId > 0)
            {
                try
                {
                    // A stored dismissal returns true before any dialog is created.
                    if (PrineZoDatabase.Instance.IsFeedbackPrivacyDismissed(userId)) return true;
                }
                catch (Exception ex)
                {
                    // When the stored choice cannot be read, control falls through and the notice
                    // is shown as if nothing was stored.
                    SimpleFileLogger.LogError("The feedback privacy choice could not be read.", ex);
                }
            }

            using (FormFeedbackPrivacy notice = new FormFeedbackPrivacy())
            {
                // Any result other than OK, including Esc through CancelButton or closing the
                // window, returns false.
                if (OwnedDialog.Show(owner, notice) != DialogResult.OK) return false;
                // The tick only counts when Continue was pressed and there is a user id to store
                // it against.
                if (notice.DontShowAgain && userId > 0)
                {
                    try
                    {
                        PrineZoDatabase.Instance.SetFeedbackPrivacyDismissed(userId, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed save still lets the screenshot go ahead. Since nothing was
                        // stored, the notice appears again next time.
                        SimpleFileLogger.LogError("The feedback privacy choice could not be saved.", ex);
                    }
                }
                return true;
            }
        }

        public static void ShowSample(Form owner)
        {
            // Shows a fresh notice through ScreenshotSampleWindow. Confirm is not involved, so
            // nothing is read or saved.
            ScreenshotSampleWindow.Show(new FormFeedbackPrivacy(), owner);
        }
    }
}
