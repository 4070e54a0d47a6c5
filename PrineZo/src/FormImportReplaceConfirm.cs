/*
 * Asks the user to type REPLACE before a Replace-mode membership import goes ahead. The caller
 * fills the explanation with SetDetails, shows the dialog, then reads DialogResult: OK only after
 * an exact match, Cancel from the Cancel button.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Plain-language confirmation for a Replace-mode membership import.
    /// </summary>
    public partial class FormImportReplaceConfirm : Form
    {
        /// <summary>
        /// Returns the raw typed text with no trimming.
        /// </summary>
        public string Confirmation => TextBoxConfirmation.Text;
        
        public FormImportReplaceConfirm()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls already exist.
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>Opened for screenshots. Not a real backup.</summary>
        public static void ShowSample(Form owner)
        {
            var dialog = new FormImportReplaceConfirm();
            dialog.SetDetails("Replace removes church membership rows and anniversary rows, then writes them again from this file. People and households stay, because giving, classes, serving, attendance, and other records use them. A person already on file still uses the choice on that row for name, phone, and address.", "members-sample.csv", false);
            ScreenshotSampleWindow.Show(dialog, owner);
        }

        /// <summary>Tell them what happened, what the file will change, and what the saved file is.</summary>
        public void SetDetails(string warning, string path, bool savedFileIsBackup = true)
        {
            // The flag picks the message that wraps the path; a null path shows as empty.
            var savedLine = savedFileIsBackup
                ? string.Format(Strings.ImportReplace_BackupSaved, path ?? string.Empty)
                : string.Format(Strings.ImportReplace_NotBackup, path ?? string.Empty);
            // Builds the warning, a blank line, then the saved-file line and the typing
            // instruction.
            LabelExplain.Text = (warning ?? string.Empty) + Environment.NewLine + Environment.NewLine + savedLine
                + " Type REPLACE to remove that data and import this file. Cancel leaves the church as it is.";
        }
        
        private void ButtonReplace_Click(object sender, EventArgs e)
        {
            // EXACTLY REPLACE, all capitals. Not matched ignoring case.
            if (TextBoxConfirmation.Text != "REPLACE")
            {
                LabelStatus.Text = "Type REPLACE in the confirmation box. The letters must be capitals.";
                // Puts focus back in the box so the user can retype at once.
                ActiveControl = TextBoxConfirmation;
                return;
            }
            
            DialogResult = DialogResult.OK;
            Close();
        }
        
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Gives the caller a Cancel result, so nothing is imported.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
