/*
 * Shows the giving-drives help in a read-only text box and wires the bottom-bar buttons: read
 * aloud, open the manual section, ask LorleVel and close. Show builds the form, may open the
 * virtual keyboard for it, then passes it with the owner to OwnedDialog.Show; the using block
 * disposes the form once that call returns.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// In-app help for giving drives.
    /// </summary>
    public partial class FormGivingDrivesHelp : Form
    {
        /// <summary>Show the help modally over the given window.</summary>
        public static void Show(Form owner)
        {
            using (FormGivingDrivesHelp form = new FormGivingDrivesHelp())
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(form);
                OwnedDialog.Show(owner, form);
            }
        }

        public FormGivingDrivesHelp()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Text is set before the two calls below so they work on the loaded help rather than
            // an empty box.
            RichTextBoxHelp.Text = Strings.Get("GivingDrives_Help");
            HelpManualFigures.Append(RichTextBoxHelp, "Giving drives");
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
        }

        private void ButtonAnnunciateHelp_Click(object sender, EventArgs e)
        {
            HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text, null);
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection("Giving drives");
        }

        private void ButtonCloseHelp_Click(object sender, EventArgs e)
        {
            // Speech is stopped before closing so the voice does not continue after the help
            // window is gone.
            FormVoiceSupport.Instance.StopSpeaking();
            this.Close();
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }
    }
}
