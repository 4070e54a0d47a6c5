/*
 * Collects bulletin email recipients, a subject and a note, then builds a PDF through a delegate
 * from the caller and mails it to each address. The recipients live as one address per line in a
 * multiline text box. The add, remove and prefill buttons split that text into a list with
 * BulletinMail.Split, edit the list, and join it back with newlines. Sending checks the list
 * first, then builds the PDF, hands it to MinistryOutboundMail.SendToEach, and on acceptance saves
 * the addresses to the store that filled the box when the dialog opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormBulletinEmail : Form
    {
        // Builds the print PDF and hands back its path; only when they actually want to send it.
        private readonly Func<string> _preparePdf;
        private readonly BulletinRecipientStore _recipients;
        private readonly string _defaultSubject;

        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private TextBox TextAddresses;
        private TextBox TextOne;
        private RockPillButton ButtonAdd;
        private RockPillButton ButtonRemove;
        private RockPillButton ButtonChurch;
        private RockPillButton ButtonMine;
        private Label LabelSubject;
        private TextBox TextSubject;
        private Label LabelNote;
        private TextBox TextNote;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonSend;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        /// <summary>
        /// A null delegate is swapped for one returning null, so Send later stops quietly at the
        /// file check. A null store is swapped for one built from an empty string.
        /// </summary>
        public FormBulletinEmail(Func<string> preparePdf, string defaultSubject, BulletinRecipientStore recipients)
        {
            _preparePdf = preparePdf ?? new Func<string>(() => null);
            _recipients = recipients ?? new BulletinRecipientStore(string.Empty);
            _defaultSubject = defaultSubject ?? string.Empty;

            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Makes Esc act like the Close button, so the dialog result is Cancel.
            CancelButton = ButtonClose;
            TextAddresses.Text = string.Join(Environment.NewLine, _recipients.Load());
            TextSubject.Text = _defaultSubject;
            // Permission is read once here to lock the controls, and ButtonSend_Click checks it
            // again before sending.
            bool canEdit = UserContext.CanUpdate("Bulletin");
            ButtonSend.Enabled = canEdit;
            ButtonAdd.Enabled = canEdit;
            ButtonRemove.Enabled = canEdit;
            ButtonChurch.Enabled = canEdit;
            ButtonMine.Enabled = canEdit;
            TextOne.Enabled = canEdit;
            TextAddresses.ReadOnly = !canEdit;
            TextSubject.ReadOnly = !canEdit;
            TextNote.ReadOnly = !canEdit;
        }

        private void ButtonChurch_Click(object sender, EventArgs e)
        {
            // The message appears only when the prefill gives back something that
            // BulletinMail.IsAddress rejects.
            AddAddress(EmailPrefill.MinistryEmailAddress(), Strings.Get("Bulletin_EmailNoChurch"));
        }

        private void ButtonMine_Click(object sender, EventArgs e)
        {
            AddAddress(EmailPrefill.SignedInPersonEmail(), Strings.Get("Bulletin_EmailNoMine"));
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            string one = (TextOne.Text ?? string.Empty).Trim();
            if (!BulletinMail.IsAddress(one))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Bulletin_EmailBadOne"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The address has already been checked, so no missing-address message is needed. The
            // entry box is cleared only on success, so a rejected address stays in place to be
            // fixed.
            AddAddress(one, string.Empty);
            TextOne.Text = string.Empty;
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            List<string> addresses = BulletinMail.Split(TextAddresses.Text);
            if (addresses.Count == 0)
            {
                return;
            }

            int line = TextAddresses.GetLineFromCharIndex(TextAddresses.SelectionStart);
            if (line < 0 || line >= addresses.Count)
            {
                line = addresses.Count - 1;
            }

            addresses.RemoveAt(line);
            TextAddresses.Text = string.Join(Environment.NewLine, addresses);
        }

        private void ButtonSend_Click(object sender, EventArgs e)
        {
            // Read-only accounts may look at this dialog but not put a mailing out.
            if (!UserContext.CanUpdate("Bulletin"))
            {
                return;
            }

            List<string> addresses = BulletinMail.Split(TextAddresses.Text);
            List<string> bad = BulletinMail.Invalid(TextAddresses.Text);
            // An empty list is reported before any invalid entries, and nothing is sent while any
            // entry fails the check.
            if (addresses.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Bulletin_EmailNeed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (bad.Count > 0)
            {
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_EmailBad"), string.Join(", ", bad)), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string pdf;
            // The PDF is built only after the addresses pass. If building it throws, the error is
            // logged and shown, and the dialog stays open.
            try
            {
                pdf = _preparePdf();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not prepare the bulletin PDF for email.", ex);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_EmailFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A blank path or a missing file ends the send with no message.
            if (string.IsNullOrWhiteSpace(pdf) || !File.Exists(pdf))
            {
                return;
            }

            // A blank subject falls back to the default given to the constructor. The same subject
            // is also passed to BulletinMail.Body.
            string subject = (TextSubject.Text ?? string.Empty).Trim();
            if (subject.Length == 0)
            {
                subject = _defaultSubject;
            }

            MinistryOutboundMail.SendOutcome outcome = MinistryOutboundMail.SendToEach(
                "Bulletin email", addresses, subject, BulletinMail.Body(subject, TextNote.Text),
                new[] { new MinistryOutboundMail.OutgoingFile(pdf, "application", "pdf") });

            // A declined send returns with no message and leaves the dialog open.
            if (outcome.Declined)
            {
                return;
            }

            if (outcome.Accepted)
            {
                // Recipients are saved only after an accepted send, so the next opening prefills
                // the list that was actually mailed.
                _recipients.Save(addresses);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_EmailSent"), addresses.Count), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            // Any other outcome shows its UserText and keeps the dialog open so the user can try
            // again.
            OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_EmailFailed"), outcome.UserText), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.Get("BulletinEmail_HelpTopic"), Strings.Get("BulletinEmail_HelpBody"), "Announcements", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void AddAddress(string address, string missingMessage)
        {
            if (!BulletinMail.IsAddress(address))
            {
                if (missingMessage.Length > 0)
                {
                    OwnedDialog.ShowMessage(this, missingMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;
            }

            List<string> addresses = BulletinMail.Split(TextAddresses.Text);
            if (!addresses.Exists(item => string.Equals(item, address, StringComparison.OrdinalIgnoreCase)))
            {
                addresses.Add(address.Trim());
            }

            TextAddresses.Text = string.Join(Environment.NewLine, addresses);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are built and placed at fixed 96 DPI coordinates,
        /// which AutoScaleMode.Dpi then scales. The header (64), body (472) and bottom bar (72) add
        /// up to the client height of 608.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelIntro = new Label();
            TextAddresses = new TextBox();
            TextOne = new TextBox();
            ButtonAdd = new RockPillButton();
            ButtonRemove = new RockPillButton();
            ButtonChurch = new RockPillButton();
            ButtonMine = new RockPillButton();
            LabelSubject = new Label();
            TextSubject = new TextBox();
            LabelNote = new Label();
            TextNote = new TextBox();
            RockBottomBar = new RockBottomBar();
            ButtonSend = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            Font bodyFont = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Font pillFont = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Font barFont = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);

            // RockHeaderBar
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1000, 64);

            // LabelBrand
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = "LorleVel™";

            // LabelPageTitle
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(360, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(620, 36);
            LabelPageTitle.Text = Strings.Get("BulletinEmail_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // PanelBody
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelIntro);
            PanelBody.Controls.Add(TextAddresses);
            PanelBody.Controls.Add(TextOne);
            PanelBody.Controls.Add(ButtonAdd);
            PanelBody.Controls.Add(ButtonRemove);
            PanelBody.Controls.Add(ButtonChurch);
            PanelBody.Controls.Add(ButtonMine);
            PanelBody.Controls.Add(LabelSubject);
            PanelBody.Controls.Add(TextSubject);
            PanelBody.Controls.Add(LabelNote);
            PanelBody.Controls.Add(TextNote);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1000, 472);

            // LabelIntro
            LabelIntro.Font = bodyFont;
            LabelIntro.ForeColor = RockTheme.Label;
            LabelIntro.Location = new Point(16, 8);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Size = new Size(968, 28);
            LabelIntro.Text = Strings.Get("BulletinEmail_LabelIntro_Text");

            // TextAddresses
            TextAddresses.Font = bodyFont;
            TextAddresses.Location = new Point(16, 44);
            TextAddresses.Multiline = true;
            TextAddresses.Name = "TextAddresses";
            TextAddresses.ScrollBars = ScrollBars.Vertical;
            TextAddresses.Size = new Size(968, 140);

            // TextOne
            TextOne.Font = bodyFont;
            TextOne.Location = new Point(16, 196);
            TextOne.Name = "TextOne";
            TextOne.PlaceholderText = Strings.Get("Bulletin_EmailPlaceholder");
            TextOne.Size = new Size(420, 29);

            // ButtonAdd
            ButtonAdd.CenterText = true;
            ButtonAdd.Font = pillFont;
            ButtonAdd.Location = new Point(448, 190);
            ButtonAdd.Name = "ButtonAdd";
            ButtonAdd.Size = new Size(160, 40);
            ButtonAdd.Text = Strings.Get("Bulletin_ButtonAddAddress_Text");
            ButtonAdd.Click += ButtonAdd_Click;

            // ButtonRemove
            ButtonRemove.CenterText = true;
            ButtonRemove.Font = pillFont;
            ButtonRemove.Location = new Point(620, 190);
            ButtonRemove.Name = "ButtonRemove";
            ButtonRemove.Size = new Size(180, 40);
            ButtonRemove.Text = Strings.Get("Bulletin_ButtonRemoveAddress_Text");
            ButtonRemove.Click += ButtonRemove_Click;

            // ButtonChurch
            ButtonChurch.CenterText = true;
            ButtonChurch.Font = pillFont;
            ButtonChurch.Location = new Point(16, 244);
            ButtonChurch.Name = "ButtonChurch";
            ButtonChurch.Size = new Size(220, 48);
            ButtonChurch.Text = Strings.Get("Bulletin_ButtonChurchEmail_Text");
            ButtonChurch.Click += ButtonChurch_Click;

            // ButtonMine
            ButtonMine.CenterText = true;
            ButtonMine.Font = pillFont;
            ButtonMine.Location = new Point(248, 244);
            ButtonMine.Name = "ButtonMine";
            ButtonMine.Size = new Size(180, 48);
            ButtonMine.Text = Strings.Get("Bulletin_ButtonMyEmail_Text");
            ButtonMine.Click += ButtonMine_Click;

            // LabelSubject
            LabelSubject.Font = bodyFont;
            LabelSubject.ForeColor = RockTheme.Label;
            LabelSubject.Location = new Point(16, 308);
            LabelSubject.Name = "LabelSubject";
            LabelSubject.Size = new Size(140, 32);
            LabelSubject.Text = Strings.Get("Bulletin_LabelSubject_Text");
            LabelSubject.TextAlign = ContentAlignment.MiddleLeft;

            // TextSubject
            TextSubject.Font = bodyFont;
            TextSubject.Location = new Point(160, 310);
            TextSubject.Name = "TextSubject";
            TextSubject.Size = new Size(824, 29);

            // LabelNote
            LabelNote.Font = bodyFont;
            LabelNote.ForeColor = RockTheme.Label;
            LabelNote.Location = new Point(16, 352);
            LabelNote.Name = "LabelNote";
            LabelNote.Size = new Size(140, 32);
            LabelNote.Text = Strings.Get("Bulletin_LabelNote_Text");
            LabelNote.TextAlign = ContentAlignment.MiddleLeft;

            // TextNote
            TextNote.Font = bodyFont;
            TextNote.Location = new Point(160, 354);
            TextNote.Name = "TextNote";
            TextNote.Size = new Size(824, 29);

            // ButtonSend
            ButtonSend.CenterText = true;
            ButtonSend.Font = barFont;
            ButtonSend.IsPrimary = true;
            ButtonSend.Location = new Point(16, 12);
            ButtonSend.Name = "ButtonSend";
            ButtonSend.Size = new Size(180, 48);
            ButtonSend.Text = Strings.Get("Bulletin_ButtonSend_Text");
            ButtonSend.Click += ButtonSend_Click;

            // ButtonHelp
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = barFont;
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(716, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Bulletin_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;

            // ButtonClose
            ButtonClose.CenterText = true;
            ButtonClose.Font = barFont;
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(844, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.Bulletin_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;

            // RockBottomBar
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSend);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 536);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1000, 72);

            // FormBulletinEmail
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1000, 608);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBulletinEmail";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("BulletinEmail_Form_Text");
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            ResumeLayout(false);
        }
    }
}
