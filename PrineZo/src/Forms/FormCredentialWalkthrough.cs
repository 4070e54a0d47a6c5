/*
 * Shows a small topmost window that leads the user through a list of account steps one at a time,
 * while the input boxes themselves stay on App Settings. A static field holds the window currently
 * in use. Begin closes any open window and opens a new one holding the step list. ShowSample
 * reuses the open window when it can and fills it with fixed sample text and no steps. Next
 * advances the index and redraws through ShowCurrentStep, and it closes the window after the last
 * step. FormClosed clears the static field and calls ReleaseGuidedSetupFront and RestoreTopMost.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormCredentialWalkthrough : Form
    {
        /// <summary>
        /// The window last opened by Begin or ShowSample. FormClosed clears it only while it still
        /// points at the closing instance, so an older window closing later cannot clear a newer
        /// one.
        /// </summary>
        static FormCredentialWalkthrough _open;

        int _index;
        /// <summary>
        /// An empty list marks sample mode; ButtonNext then closes the window on the first press.
        /// </summary>
        IReadOnlyList<CredentialStep> _steps = System.Array.Empty<CredentialStep>();
        string _servicePageUrl = "";

        public FormCredentialWalkthrough()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        public static void ShowSample()
        {
            // The open window is reused only when Keep accepts it; otherwise a new window is made
            // and the old reference is simply overwritten.
            if (_open != null && CapturePassLanguage.Keep(_open))
            {
                _open.FillSample();
                if (!_open.Visible) _open.Show();
                ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(_open, true);
                _open.BringToFront();
                return;
            }

            var window = new FormCredentialWalkthrough();
            _open = window;
            window.FillSample();
            window.Show();
            ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(window, true);
            window.BringToFront();
        }

        public static void Begin(IReadOnlyList<CredentialStep> steps)
        {
            // An empty list shows nothing and leaves any open window as it is.
            if (steps.Count == 0) return;

            // Closing runs the old window's FormClosed, which clears _open before the new window
            // is stored.
            if (_open != null && !_open.IsDisposed) _open.Close();

            var window = new FormCredentialWalkthrough();
            _open = window;
            window._steps = steps;
            window._index = 0;
            // Placement runs once before Show and again through BeginInvoke, after messages
            // already queued for the window are handled, this time with typingCapture false.
            ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(window, true);
            window.Show();
            window.ShowCurrentStep();
            // BeginInvoke throws InvalidOperationException when the window has no handle; that
            // case is ignored and the window stays as shown.
            try
            {
                window.BeginInvoke(() =>
                {
                    if (!window.IsDisposed)
                        ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(window, typingCapture: false);
                });
            }
            catch (System.InvalidOperationException)
            {
            }
        }

        void FormCredentialWalkthrough_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_open == this) _open = null;
            ChurchGuidedSetup.ReleaseGuidedSetupFront();
            FormApplicationSettings.Instance.RestoreTopMost();
        }

        void ButtonNext_Click(object sender, System.EventArgs e)
        {
            // With three steps, index 2 closes the window and index 0 moves to 1.
            if (_steps.Count == 0 || _index >= _steps.Count - 1)
            {
                Close();
                return;
            }

            _index++;
            ShowCurrentStep();
        }

        void ButtonCloseWalkthrough_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        void ButtonModuleHelp_Click(object sender, System.EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this,
                "Account steps",
                "These steps show where to copy one account value. The cursor is in that box on App Settings. Paste the value, then press Next. Press Save Settings on App Settings when the boxes are filled. Close leaves the features as they were saved. LorleVel™ does not store the value until you save.",
                "Credential walkthrough",
                null,
                null);
        }

        void FillSample()
        {
            _steps = System.Array.Empty<CredentialStep>();
            _index = 0;
            LabelFeature.Text = "Monthly Calendar";
            LabelService.Text = "Google Calendar";
            LabelGroup.Text = "Google Calendar";
            LabelGroup.Visible = false;
            LabelField.Text = "API Key";
            TextBoxSteps.Text = "This sample shows the steps for one account. Nothing is saved, and no site is opened.\r\n\r\n1. In the Google Cloud console, select the church project. Enable the Google Calendar API if it is not already on.\r\n2. Open APIs & Services, then Credentials.\r\n3. Press Create credentials, then API key. Copy the key.\r\n\r\nPaste it into API Key under Google Calendar. Monthly Calendar reads public events with this key.";
            ButtonNext.Text = "Done";
            LinkLabelServicePage.Visible = false;
            LinkLabelServicePage.Text = "";
            _servicePageUrl = "";
        }

        void ShowCurrentStep()
        {
            // Requires a non-empty list and an index in range, which Begin and ButtonNext keep.
            var step = _steps[_index];

            LabelFeature.Text = step.FeatureMenuLabel;
            LabelService.Text = step.ServiceName;
            LabelGroup.Text = step.GroupName;
            // The group line hides when it matches the service name ignoring case, for example
            // "Google Calendar" and "google calendar".
            LabelGroup.Visible = !string.Equals(step.GroupName, step.ServiceName, System.StringComparison.OrdinalIgnoreCase);
            LabelField.Text = step.FieldLabel;
            TextBoxSteps.Text = step.Instructions;

            ButtonNext.Text = _index >= _steps.Count - 1 ? "Done" : "Next";

            // A null URL becomes "", so the Length checks here and in the link handler need no
            // null test.
            _servicePageUrl = step.VendorUrl ?? "";
            LinkLabelServicePage.Visible = _servicePageUrl.Length > 0;
            LinkLabelServicePage.Text = _servicePageUrl.Length > 0 ? "Open the service page" : "";

            // The service page opens by itself on every step that has a URL; if it fails, a
            // warning shows and the step is still displayed.
            if (!string.IsNullOrWhiteSpace(step.VendorUrl))
            {
                try
                {
                    ChurchFeatureSetup.OpenVendorSite(step.VendorUrl);
                }
                catch (System.Exception ex)
                {
                    OwnedDialog.ShowMessage(this, "The site did not open. " + ex.Message, "Account steps", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // All boxes live on App Settings; this window stays in a corner so you can read the steps.
            FormApplicationSettings.Instance.FocusSettingField(step.ControlName);
            // Placement comes after focus moves to the App Settings field so that this window
            // stays on top.
            ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(this, false);
        }

        void LinkLabelServicePage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Sample mode and steps without a URL leave the field empty, so nothing opens.
            if (_servicePageUrl.Length == 0) return;

            try
            {
                ChurchFeatureSetup.OpenVendorSite(_servicePageUrl);
            }
            catch (System.Exception ex)
            {
                OwnedDialog.ShowMessage(this, "The site did not open. " + ex.Message, "Account steps", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
