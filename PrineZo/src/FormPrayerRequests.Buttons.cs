/*
 * Handles the prayer requests form's buttons, filter radios and visibility changes. The handlers
 * reset the editor, fill and check the email destination, confirm and send the PowerPoint and PDF
 * deliverables, reload the list for the checked filter, and delete the selected request.
 * TryDestination gates all three email sends. ButtonShowPrayerRequests_Click picks the loader from
 * whichever radio is checked. ClearPrayerRequestForm resets both the controls and the
 * loaded-record fields that other parts of the form read. The radio handlers do nothing while
 * _suppressListReload is set, so code can change the checked radio without wiping the form.
 */
using PrineZo.Services.Rock.ExtendedApis;
using PrineZo.UI;
using System;
using System.Windows.Forms;

namespace PrineZo
{
    public sealed partial class FormPrayerRequests : Form
    {
        /// <summary>
        /// Empties every editor control and resets the loaded-record state to its defaults:
        /// submitted is DateTime.MinValue, answered is false and active is true.
        /// </summary>
        private void ClearPrayerRequestForm()
        {
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxPrayerRequestorFirstName);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxPrayerRequestorLastName);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxPrayerRequestorEmail);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxPrayerRequestorPhone);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxSummerizedPrayerRequest);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref TextBoxFullPrayerRequest);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref ComboBoxSummaryPrayerRequests);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref LabelPrayerRequestsCount);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref CheckBoxIncludeInPresentationLock);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref CheckBoxViewableByMelronorStaffOnly);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref LabelPrayerRequestId);
            // The id label is explicitly set to an empty string after clearing. Because of this, a
            // delete attempted after a clear fails at int.Parse, shows a message and deletes
            // nothing.
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestId, String.Empty);
            
            // _shown is emptied along with the loaded flags, so the next record loaded starts from
            // this default state.
            _shown.Clear();
            _loadedSubmitted = DateTime.MinValue;
            _loadedAnswered = false;
            _loadedActive = true;

            // The summary combo gets empty text and is shown again together with its select label,
            // so the user can pick another request.
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref ComboBoxSummaryPrayerRequests, "");
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref ComboBoxSummaryPrayerRequests, ThreadSafeControls.AttributeValue.Visible);

            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestSelect, ThreadSafeControls.AttributeValue.Visible);
        }

        /// <summary>
        /// The base handler runs first and ApplyPrayerAuthority runs on both show and hide. The
        /// ministry address is prefilled only when the form becomes visible and the destination box
        /// is still blank.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            ApplyPrayerAuthority();

            if (!Visible)
            {
                return;
            }

            // An address the user already typed or picked is kept and never overwritten by the
            // prefill.
            if (!string.IsNullOrWhiteSpace(TextBoxPrayerEmailTo.Text))
            {
                return;
            }

            try
            {
                string Ministry = EmailPrefill.MinistryEmailAddress();
                // An empty ministry address leaves the box blank instead of writing an empty
                // string into it. Any failure is only logged, and the form still opens with a
                // blank box.
                if (Ministry.Length > 0)
                {
                    TextBoxPrayerEmailTo.Text = Ministry;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Prayer requests could not fill the ministry email.", ex);
            }
        }

        /// <summary>
        /// Unlike the visibility prefill, this replaces whatever is in the destination box. When no
        /// ministry address exists, it tells the user where to set one and leaves the box
        /// unchanged.
        /// </summary>
        private void ButtonPrayerEmailChurch_Click(object sender, EventArgs e)
        {
            string Ministry = EmailPrefill.MinistryEmailAddress();
            if (Ministry.Length == 0)
            {
                PrineZoMain.Instance.PromptForResponse("Church email", "Set Email under App Settings, Ministry Information, before using Church email.", "Continue");
                return;
            }

            TextBoxPrayerEmailTo.Text = Ministry;
        }

        /// <summary>
        /// Replaces the destination with the signed-in person's address. When that address is
        /// empty, it explains how to add one and leaves the box unchanged.
        /// </summary>
        private void ButtonPrayerEmailMine_Click(object sender, EventArgs e)
        {
            string Signed = EmailPrefill.SignedInPersonEmail();
            if (Signed.Length == 0)
            {
                PrineZoMain.Instance.PromptForResponse("My email", "The signed-in person has no email. Add an email on their People record, or type an address.", "Continue");
                return;
            }

            TextBoxPrayerEmailTo.Text = Signed;
        }

        /// <summary>
        /// The destination is validated before the confirmation is shown, so a bad address never
        /// reaches the prompt. The handler is async void, so the send is awaited on the UI event
        /// without blocking the form.
        /// </summary>
        private async void ButtonEmailPrayerRequestsPowerPoint_Click(object sender, EventArgs e)
        {
            string Destination;
            if (!TryDestination(out Destination))
            {
                return;
            }

            // PromptForResponse returns the text of the chosen button, and only an exact "Yes"
            // sends. Any other reply ends the handler quietly.
            string Confirm = PrineZoMain.Instance.PromptForResponse("Email Prayer PowerPoint", "Email the Prayer Requests PowerPoint to " + Destination + "?", "Yes", false, "", "No");
            if (Confirm == "Yes")
            {
                await EmailLatestPrayerRequestsPowerPoint(Destination);
            }
        }

        /// <summary>
        /// Same validate-then-confirm sequence as the PowerPoint button, but it sends only the PDF.
        /// </summary>
        private async void ButtonEmailPrayerRequestsPdf_Click(object sender, EventArgs e)
        {
            string Destination;
            if (!TryDestination(out Destination))
            {
                return;
            }

            string Confirm = PrineZoMain.Instance.PromptForResponse("Email PDF", "Email the Prayer Requests PDF to " + Destination + "?", "Yes", false, "", "No");
            if (Confirm == "Yes")
            {
                await EmailPrayerRequestsPdf(Destination);
            }
        }

        /// <summary>
        /// Same sequence again, here sending the PowerPoint and the PDF together in one call.
        /// </summary>
        private async void ButtonEmailPrayerRequestsBoth_Click(object sender, EventArgs e)
        {
            string Destination;
            if (!TryDestination(out Destination))
            {
                return;
            }

            string Confirm = PrineZoMain.Instance.PromptForResponse("Email PowerPoint & PDF", "Email the Prayer Requests PowerPoint and PDF to " + Destination + "?", "Yes", false, "", "No");
            if (Confirm == "Yes")
            {
                await EmailPrayerRequestsPowerPointAndPdf(Destination);
            }
        }

        // Fills the destination box when it is still blank and refuses a bad address before any deliverable is built.
        private bool TryDestination(out string destination)
        {
            _emailSend.FillIfBlank();
            destination = (TextBoxPrayerEmailTo.Text ?? string.Empty).Trim();

            // When this check fails, destination still holds the trimmed text, but every caller
            // returns at once without using it.
            if (!GivingStatementBuilder.LooksLikeEmail(destination))
            {
                PrineZoMain.Instance.PromptForResponse("Prayer Requests", "Enter an email address. Church email fills the ministry address. My email fills the signed-in person's address.", "Continue");
                return false;
            }

            return true;
        }

        /// <summary>
        /// WinForms raises CheckedChanged on both the radio being unchecked and the one being
        /// checked. Switching from Active to Closed therefore runs two handlers, and each clears
        /// the form and reloads using the currently checked radio. The locked labels are hidden
        /// only by the handler whose radio became checked.
        /// </summary>
        private void RadioButtonPrayerRequestsActive_CheckedChanged(object? sender, EventArgs e)
        {
            if (_suppressListReload) return;
            if (RadioButtonPrayerRequestsActive.Checked)
            {
                LabelPrayerRequestsActiveLocked.Visible = false;
                LabelPrayerRequestsClosedLocked.Visible = false;
                LabelPrayerRequestsAllLocked.Visible = false;
            }
            ClearPrayerRequestForm();
            ButtonShowPrayerRequests_Click(sender, e);
        }

        /// <summary>
        /// Same clear-and-reload as the Active handler, applied when the Closed radio changes.
        /// </summary>
        private void RadioButtonPrayerRequestsClosed_CheckedChanged(object? sender, EventArgs e)
        {
            if (_suppressListReload) return;
            if (RadioButtonPrayerRequestsClosed.Checked)
            {
                LabelPrayerRequestsActiveLocked.Visible = false;
                LabelPrayerRequestsClosedLocked.Visible = false;
                LabelPrayerRequestsAllLocked.Visible = false;
            }
            ClearPrayerRequestForm();
            ButtonShowPrayerRequests_Click(sender, e);
        }

        /// <summary>
        /// Same clear-and-reload as the Active handler, applied when the All radio changes.
        /// </summary>
        private void RadioButtonPrayerRequestsAll_CheckedChanged(object? sender, EventArgs e)
        {
            if (_suppressListReload) return;
            if (RadioButtonPrayerRequestsAll.Checked)
            {
                LabelPrayerRequestsActiveLocked.Visible = false;
                LabelPrayerRequestsClosedLocked.Visible = false;
                LabelPrayerRequestsAllLocked.Visible = false;
            }
            ClearPrayerRequestForm();
            ButtonShowPrayerRequests_Click(sender, e);
        }

        /// <summary>
        /// The confirmation preview uses the summary text and falls back to the full request text
        /// when the summary is blank.
        /// </summary>
        private void ButtonPrayerRequestDelete_Click(object? sender, EventArgs e)
        {
            string RequestPreview = TextBoxSummerizedPrayerRequest.Text;
            if (string.IsNullOrWhiteSpace(RequestPreview))
            {
                RequestPreview = TextBoxFullPrayerRequest.Text;
            }
            string AskDelete = PrineZoMain.Instance.PromptForResponse("Delete Prayer Request", DeleteConfirmText.Ask(RequestPreview, null), "Yes", false, "", "No");
            if (AskDelete != "Yes")
            {
                return;
            }

            // The id comes from the label text. If the label is empty or not a number, the user
            // gets a message and nothing is deleted.
            int Pid = -1;
            try
            {
                Pid = int.Parse(LabelPrayerRequestId.Text);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage(this, "Error getting prayer summary: " + ex.Message, "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // After the delete, the list is reloaded for whichever filter radio is checked, using
            // the same order of checks as the show button.
            PrineZoDatabase.Instance.DeletePrayerRequest(Pid);
            if (RadioButtonPrayerRequestsActive.Checked)
            {
                LoadActivePrayerRequests();
            }
            else if (RadioButtonPrayerRequestsClosed.Checked)
            {
                LoadClosedPrayerRequests();
            }
            else if (RadioButtonPrayerRequestsAll.Checked)
            {
                LoadAllPrayerRequests();
            }
        }

        /// <summary>
        /// Picks the loader from the checked filter radio. When no radio is checked, nothing is
        /// loaded.
        /// </summary>
        private void ButtonShowPrayerRequests_Click(object? sender, EventArgs e)
        {
            if (RadioButtonPrayerRequestsActive.Checked)
            {
                LoadActivePrayerRequests();
            }
            else if (RadioButtonPrayerRequestsClosed.Checked)
            {
                LoadClosedPrayerRequests();
            }
            else if (RadioButtonPrayerRequestsAll.Checked)
            {
                LoadAllPrayerRequests();
            }
        }

        private void ButtonPrayerRequestAnswered_Click(object? sender, EventArgs e)
        {
            MarkPrayerRequestAnswered();
        }

        private void ButtonPrayerRequestReOpen_Click(object? sender, EventArgs e)
        {
            ReOpenPrayerRequest();
        }

        /// <summary>
        /// The designer components container is disposed only when disposing is true, that is, on
        /// an explicit Dispose call. The base form is disposed in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
