/*
 * Takes license text, either pasted or read from a file by Browse, and passes it to
 * PrineZoLicense.TrySave when Activate is pressed. On success the form closes with
 * DialogResult.OK. On failure it stays open, with the message in LabelLicenseMessage and in a
 * prompt. Every prompt goes through Tell, which lowers TopMost while the prompt is shown and
 * restores it afterward. ShowSample builds the same form with the action handlers unhooked, for
 * screenshots.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Pastes or loads a signed LorleVel license.
    /// Screenshot sample: FormEnterLicense.ShowSample(owner).
    /// </summary>
    public partial class FormEnterLicense : Form
    {
        public static void ShowSample(Form owner)
        {
            var form = new FormEnterLicense();
            // Only Close keeps its handler, so the sample window can be dismissed but cannot
            // browse, activate or open help.
            form.ButtonBrowse.Click -= form.ButtonBrowse_Click;
            form.ButtonActivate.Click -= form.ButtonActivate_Click;
            form.ButtonModuleHelp.Click -= form.ButtonModuleHelp_Click;
            ScreenshotSampleWindow.Show(form, owner);
        }
        public FormEnterLicense()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }
		//Lets the office choose the .lic file
        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "Choose a LorleVel™ license";
                dialog.Filter = "License files (*.lic)|*.lic|All files (*.*)|*.*";
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // The whole file replaces any pasted text, and the old message is cleared so
                    // it doesn't describe earlier input.
                    TextBoxLicense.Text = File.ReadAllText(dialog.FileName);
                    LabelLicenseMessage.Text = string.Empty;
                }
                catch (Exception error)
                {
                    SimpleFileLogger.LogError("Could not read the license file.", error);
                    LabelLicenseMessage.Text = "That file could not be read.";
                    Tell("License file", "That file could not be read.");
                }
            }
        }
		//Checks the pasted license.
        private void ButtonActivate_Click(object sender, EventArgs e)
        {
            var result = PrineZoLicense.TrySave(TextBoxLicense.Text);
            // The label is set before the branch, so the reason stays visible after the prompt
            // closes, on both success and failure.
            LabelLicenseMessage.Text = result.Message;
            if (!result.Ok)
            {
                Tell("License not accepted", result.Message);
                return;
            }

            Tell("License saved", result.Message);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Tell(string title, string message)
        {
            // The old value is saved so the finally block can put it back even if the prompt
            // throws; it is restored only while the form is not disposed.
            bool wasTopMost = TopMost;
            TopMost = false;
            try
            {
                FormPromptResponse.Show(title, message, "Continue", false, "", "", true, "", false, null, false, false, "", "", "", "", false, false);
            }
            finally
            {
                if (!IsDisposed)
                {
                    TopMost = wasTopMost;
                }
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // ButtonClose is the form's CancelButton, so Escape ends up here too and reports
            // Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this,
                "Enter License",
                "Paste the license text from the email, or press Browse and choose the .lic file. Activate checks the signature and saves it for this computer. Close leaves the license as it was. LorleVel™ stays on the trial until a license is accepted. When the license includes a support number, Activate and About show it.",
                "Enter License", null, null);
        }
    }
}
