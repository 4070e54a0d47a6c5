/*
 * Asks the user what to do about a Sunday that already has a saved deck, in one of two modes fixed
 * at construction: the existing mode shows the "use this file" and "use prior week" buttons, and
 * the replace mode shows the "next copy" and "replace" buttons. AskExisting and AskReplace each
 * build the form in one mode, show it owned by the caller, read Answer after it closes and dispose
 * it. Every button click goes through Choose, which records the answer, sets DialogResult to OK
 * and closes the form.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The question asked when a Sunday already has a saved announcement deck.
    /// </summary>
    public class FormAnnouncementSundayChoice : Form
    {
        /// <summary>
        /// Set only by Choose; if the window is closed without a button, it keeps the enum's
        /// default value.
        /// </summary>
        public AnnouncementSundayAnswer Answer { get; private set; }
        private System.ComponentModel.IContainer components;
        private Label LabelPrompt;
        private Button ButtonExisting;
        private Button ButtonPrior;
        private Button ButtonNextCopy;
        private Button ButtonReplace;
        /// <summary>
        /// Fixes the mode for the form's lifetime; Choose uses it to refuse answers that belong to
        /// the other mode's buttons.
        /// </summary>
        private readonly bool _replace;

        public FormAnnouncementSundayChoice() : this(false, "Announcements PowerPoint for Nov 15 2026.pptx")
        { }

        public FormAnnouncementSundayChoice(bool replace, string fileName)
        {
            _replace = replace;
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            // A blank or null name becomes empty so the prompt always gets a non-null argument;
            // other names are trimmed, e.g. "  deck.pptx " becomes "deck.pptx".
            string name = string.IsNullOrWhiteSpace(fileName) ? string.Empty : fileName.Trim();
            // Each mode hides the other mode's pair, so only two of the four buttons show, but all
            // four captions are still localized below.
            if (replace)
            {
                Text = Strings.Get("EditAnnouncements_ReplaceTitle");
                // string.Format puts the file name into the localized prompt; a resource that is
                // not a valid format string would throw FormatException here.
                LabelPrompt.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("EditAnnouncements_ReplacePrompt"), name);
                ButtonExisting.Visible = false;
                ButtonPrior.Visible = false;
            }
            else
            {
                Text = Strings.Get("EditAnnouncements_ExistingTitle");
                LabelPrompt.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("EditAnnouncements_ExistingPrompt"), name);
                ButtonNextCopy.Visible = false;
                ButtonReplace.Visible = false;
            }
            ButtonExisting.Text = Strings.Get("EditAnnouncements_UseExisting");
            ButtonPrior.Text = Strings.Get("EditAnnouncements_UsePrior");
            ButtonNextCopy.Text = Strings.Get("EditAnnouncements_ReplaceNo");
            ButtonReplace.Text = Strings.Get("EditAnnouncements_ReplaceYes");
        }

        /// <summary>
        /// Shows the dialog in existing mode, owned by owner; the using block disposes the form
        /// only after Answer has been read.
        /// </summary>
        public static AnnouncementSundayAnswer AskExisting(Form owner, string fileName)
        {
            using (FormAnnouncementSundayChoice choice = new FormAnnouncementSundayChoice(false, fileName))
            {
                OwnedDialog.ShowForOwner(owner, choice);
                return choice.Answer;
            }
        }

        /// <summary>
        /// Same flow as AskExisting, but in replace mode, so only NextCopy, Replace or the unset
        /// default can come back.
        /// </summary>
        public static AnnouncementSundayAnswer AskReplace(Form owner, string fileName)
        {
            using (FormAnnouncementSundayChoice choice = new FormAnnouncementSundayChoice(true, fileName))
            {
                OwnedDialog.ShowForOwner(owner, choice);
                return choice.Answer;
            }
        }

        private void ButtonExisting_Click(object sender, EventArgs e) { Choose(AnnouncementSundayAnswer.Existing); }
        private void ButtonPrior_Click(object sender, EventArgs e) { Choose(AnnouncementSundayAnswer.Prior); }
        private void ButtonNextCopy_Click(object sender, EventArgs e) { Choose(AnnouncementSundayAnswer.NextCopy); }
        private void ButtonReplace_Click(object sender, EventArgs e) { Choose(AnnouncementSundayAnswer.Replace); }

        private void Choose(AnnouncementSundayAnswer answer)
        {
            // These two guards stop a button from answering for the wrong mode; for example,
            // Existing in replace mode is ignored and the form stays open.
            if (_replace && (answer == AnnouncementSundayAnswer.Existing || answer == AnnouncementSundayAnswer.Prior)) return;
            if (!_replace && (answer == AnnouncementSundayAnswer.NextCopy || answer == AnnouncementSundayAnswer.Replace)) return;
            Answer = answer;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.LabelPrompt = new System.Windows.Forms.Label();
            this.ButtonExisting = new System.Windows.Forms.Button();
            this.ButtonPrior = new System.Windows.Forms.Button();
            this.ButtonNextCopy = new System.Windows.Forms.Button();
            this.ButtonReplace = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // LabelPrompt
            //
            this.LabelPrompt.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.LabelPrompt.Location = new System.Drawing.Point(16, 16);
            this.LabelPrompt.Name = "LabelPrompt";
            this.LabelPrompt.Size = new System.Drawing.Size(728, 140);
            this.LabelPrompt.Text = "This Sunday already has an announcements PowerPoint.";
            this.LabelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LabelPrompt.ForeColor = System.Drawing.Color.Black;
            this.LabelPrompt.BackColor = System.Drawing.Color.FromArgb(255, 210, 63);
            //
            // ButtonExisting
            //
            this.ButtonExisting.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.ButtonExisting.Location = new System.Drawing.Point(16, 172);
            this.ButtonExisting.Name = "ButtonExisting";
            this.ButtonExisting.Size = new System.Drawing.Size(350, 48);
            this.ButtonExisting.Text = "Use this Sunday's file";
            this.ButtonExisting.UseVisualStyleBackColor = false;
            this.ButtonExisting.BackColor = System.Drawing.Color.White;
            this.ButtonExisting.ForeColor = System.Drawing.Color.Black;
            this.ButtonExisting.Click += new System.EventHandler(this.ButtonExisting_Click);
            //
            // ButtonPrior
            //
            this.ButtonPrior.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.ButtonPrior.Location = new System.Drawing.Point(394, 172);
            this.ButtonPrior.Name = "ButtonPrior";
            this.ButtonPrior.Size = new System.Drawing.Size(350, 48);
            this.ButtonPrior.Text = "Start from the prior week";
            this.ButtonPrior.UseVisualStyleBackColor = false;
            this.ButtonPrior.BackColor = System.Drawing.Color.White;
            this.ButtonPrior.ForeColor = System.Drawing.Color.Black;
            this.ButtonPrior.Click += new System.EventHandler(this.ButtonPrior_Click);
            //
            // ButtonNextCopy
            //
            this.ButtonNextCopy.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.ButtonNextCopy.Location = new System.Drawing.Point(16, 236);
            this.ButtonNextCopy.Name = "ButtonNextCopy";
            this.ButtonNextCopy.Size = new System.Drawing.Size(350, 48);
            this.ButtonNextCopy.Text = "Save as the next copy";
            this.ButtonNextCopy.UseVisualStyleBackColor = false;
            this.ButtonNextCopy.BackColor = System.Drawing.Color.White;
            this.ButtonNextCopy.ForeColor = System.Drawing.Color.Black;
            this.ButtonNextCopy.Click += new System.EventHandler(this.ButtonNextCopy_Click);
            //
            // ButtonReplace
            //
            this.ButtonReplace.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.ButtonReplace.Location = new System.Drawing.Point(394, 236);
            this.ButtonReplace.Name = "ButtonReplace";
            this.ButtonReplace.Size = new System.Drawing.Size(350, 48);
            this.ButtonReplace.Text = "Replace this file";
            this.ButtonReplace.UseVisualStyleBackColor = false;
            this.ButtonReplace.BackColor = System.Drawing.Color.White;
            this.ButtonReplace.ForeColor = System.Drawing.Color.Black;
            this.ButtonReplace.Click += new System.EventHandler(this.ButtonReplace_Click);
            //
            // FormAnnouncementSundayChoice
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(760, 308);
            this.Controls.Add(this.LabelPrompt);
            this.Controls.Add(this.ButtonExisting);
            this.Controls.Add(this.ButtonPrior);
            this.Controls.Add(this.ButtonNextCopy);
            this.Controls.Add(this.ButtonReplace);
            this.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(780, 390);
            this.Name = "FormAnnouncementSundayChoice";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "This Sunday already has announcements";
            this.ResumeLayout(false);
        }
    }
}
