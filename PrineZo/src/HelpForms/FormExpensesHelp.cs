/*
 * Shows the Expenses guide as a fixed, top-most dialog. Show either gives a fresh instance to the
 * screenshot sample window or opens one as an owned dialog and disposes it afterwards. The
 * constructor builds the controls and then fills the text box, using the "Expenses" key for the
 * translated text and the manual figures. The bottom-bar handlers then work on that text box: one
 * reads its text aloud, one opens the manual section, one asks a question, and one stops speech
 * and closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    // Read-only guide for the Expenses feature: a header bar, the whole guide in one
    // read-only text box on a card, and a bottom bar with the read-aloud, user manual,
    // ask and Close buttons.
    public class FormExpensesHelp : Form
    {
        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardHelp;
        /// <summary>
        /// Holds the guide text, appended figures and the text the read-aloud button speaks; it is
        /// read-only and out of the tab order, so it never takes keyboard focus by tabbing.
        /// </summary>
        private RichTextBox RichTextBoxExpensesHelp;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonExpensesHelpAnnunciate;
        private RockPillButton ButtonExpensesHelpUserManual;
        /// <summary>
        /// Created with Visible = false in InitializeComponent; the constructor then passes it to
        /// HelpAsk.Apply.
        /// </summary>
        private RockPillButton ButtonAskLorleVel;
        private RockPillButton ButtonExpensesHelpClose;

        public static void Show(Form owner)
        {
            // Manual screenshot mode shows this window as a sample.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                // The new instance is not wrapped in using here, so its lifetime is left to
                // ScreenshotSampleWindow.Show; this path also skips the virtual keyboard call.
                ScreenshotSampleWindow.Show(new FormExpensesHelp(), owner);
                // Returning here keeps a capture session from also opening the normal dialog.
                return;
            }

            // The using block disposes the dialog as soon as OwnedDialog.Show returns, so nothing
            // may touch it after that call.
            using (FormExpensesHelp dialog = new FormExpensesHelp())
            {
                // Runs before the dialog is shown, with the dialog as its argument.
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(dialog);
                OwnedDialog.Show(owner, dialog);
            }
        }

        public FormExpensesHelp()
        {
            // Must run first: every call below uses controls that only exist once this has built
            // them.
            InitializeComponent();
            // The tooltip and mnemonic helpers get the form after the controls exist, so they
            // receive the full control tree.
            LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            // Paragraphs are separated by "\r\n\r\n", which the rich text box shows as a blank
            // line between them.
            string guideTextEnglish = "Expenses is where a member files a reimbursement request. " +
                                      "The accountant still writes the checks and keeps the books. " +
                                      "LorleVel™ does not assign a check number.\r\n\r\n" +
                                      "The Expenses button on the main menu stays available so anyone who is " +
                                      "signed in can submit a request. The Finance permission, set in User Admin " +
                                      "the same way as Offering, is what lets the finance team see every request, " +
                                      "approve or send one back, manage accounts, and export the CSV. An " +
                                      "administrator has that access too. Without Finance you only see, print, and " +
                                      "email your own requests. You cannot approve or export.\r\n\r\n" +
                                      "New Request asks for the payee (the member to reimburse), the amount, the " +
                                      "date of the expense, and what it was for. Add an account line for each part, " +
                                      "such as business supplies. Each line has an account, an amount, and a " +
                                      "note. The line amounts must add up to the request total before Save.\r\n\r\n" +
                                      "Add Receipt attaches image or PDF files you already saved. The check " +
                                      "scanner is not driven from this screen. A request can have many receipts. " +
                                      "LorleVel™ stores the file path.\r\n\r\n" +
                                      "A new request is Requested. The submitted date and time are stored then and " +
                                      "do not change if you edit the request later. You can edit or delete a " +
                                      "request while it is still requested. If it is sent back, open it, fix it, and " +
                                      "save to submit it again. An approved request stays. It cannot be edited or " +
                                      "deleted.\r\n\r\n" +
                                      "Print shows a formatted reimbursement report: the payee, the date of the " +
                                      "expense, what it was for, each account line with its amount and note, the " +
                                      "receipt file names, the status, and the submitted date and time. The " +
                                      "submitted date and time are the ones stored when the request was first " +
                                      "saved. When a ministry name is saved under App Settings, it is printed at " +
                                      "the top. Printing uses the same preview and Windows printer dialog as the " +
                                      "other LorleVel™ printouts.\r\n\r\n" +
                                      "Email sends the plain-text copy only when you choose Email, and only to the " +
                                      "email address saved on your person record. The same formatted report is " +
                                      "attached to that email when it can be built. If you have no email on file, " +
                                      "LorleVel™ tells you and does not send anything. The finance team and the " +
                                      "accountant are not emailed.\r\n\r\n" +
                                      "Someone with Finance can approve a requested or sent-back request, or send " +
                                      "a requested one back. Reference stores an optional note from the " +
                                      "accountant later. It is not a check number.\r\n\r\n" +
                                      "Accounts adds, renames, or retires an account. Retire hides it from new " +
                                      "requests. Past requests keep the account name they were saved with, so a " +
                                      "rename or retire does not change history. Accounts are not deleted.\r\n\r\n" +
                                      "The date range and account filter limit the list. Export CSV uses the date " +
                                      "range, not the account filter. Money out is approved requests only, one row " +
                                      "per account line, so a split stays split. Money in is gifts already saved in " +
                                      "Offering for that date range. A gift split across funds stays split, and the " +
                                      "account column is the Offering fund. The name is the giver. For a gift, " +
                                      "reference is the check number when one was saved. For an expense, reference " +
                                      "is the optional accountant reference, and the note includes what it was " +
                                      "for plus the line note. Columns are date, type, name, account, amount, " +
                                      "reference, note, and receipt files.";
            // Text is set before the figures are appended; assigning Text after Append would
            // replace whatever Append put into the box.
            RichTextBoxExpensesHelp.Text = UserManualLanguage.TextFor("Expenses", guideTextEnglish);
            PrineZo.HelpForms.HelpManualFigures.Append(RichTextBoxExpensesHelp, "Expenses");
            // Runs last, so HelpAsk.Apply receives the box with its text and figures already in
            // place.
            PrineZo.HelpForms.HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxExpensesHelp);
        }

        private void ButtonExpensesHelpAnnunciate_Click(object sender, EventArgs e)
        {
            // Passes whatever the box holds now, that is, the translated text plus anything Append
            // added, and not the English string.
            HelpAnnunciator.Toggle(ButtonExpensesHelpAnnunciate, RichTextBoxExpensesHelp.Text, null);
        }

        private void ButtonExpensesHelpClose_Click(object sender, EventArgs e)
        {
            // Speech is stopped before Close so reading does not go on after the window is gone.
            // Escape also reaches this handler, because this button is the CancelButton.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            // Uses the same "Expenses" key as the text lookup and the figures, so all three point
            // at one manual section.
            UserManualPdf.OpenSection("Expenses");
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            // Passes this form as the owner of the ask window.
            FormAskLorleVel.Show(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Frees the designer container before the base form releases its own resources.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are built. PanelBody is added first, so it is
        /// docked last and fills the space the header and bottom bars leave: 560 − 64 − 72 = 424
        /// high. The card is 896 × 408 inside the body's 12/8 padding, and the text box is 864 ×
        /// 376 inside the card's 16 padding. Enter and Escape both map to the Close button, which
        /// also starts with focus.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardHelp = new RockCardPanel();
            RichTextBoxExpensesHelp = new RichTextBox();
            RockBottomBar = new RockBottomBar();
            ButtonExpensesHelpAnnunciate = new RockPillButton();
            ButtonExpensesHelpUserManual = new RockPillButton();
            ButtonAskLorleVel = new RockPillButton();
            ButtonExpensesHelpClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ExpensesHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ExpensesHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12, 8, 12, 8);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;
            //
            // CardHelp
            //
            CardHelp.BackColor = RockTheme.Card;
            CardHelp.Controls.Add(RichTextBoxExpensesHelp);
            CardHelp.Dock = DockStyle.Fill;
            CardHelp.Location = new Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new Padding(16, 16, 16, 16);
            CardHelp.Size = new Size(896, 408);
            CardHelp.TabIndex = 0;
            //
            // RichTextBoxExpensesHelp
            //
            RichTextBoxExpensesHelp.BackColor = Color.White;
            RichTextBoxExpensesHelp.BorderStyle = BorderStyle.None;
            RichTextBoxExpensesHelp.Dock = DockStyle.Fill;
            RichTextBoxExpensesHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RichTextBoxExpensesHelp.ForeColor = RockTheme.Label;
            RichTextBoxExpensesHelp.Location = new Point(16, 16);
            RichTextBoxExpensesHelp.Name = "RichTextBoxExpensesHelp";
            RichTextBoxExpensesHelp.ReadOnly = true;
            RichTextBoxExpensesHelp.Size = new Size(864, 376);
            RichTextBoxExpensesHelp.TabIndex = 0;
            RichTextBoxExpensesHelp.TabStop = false;
            RichTextBoxExpensesHelp.Text = "";
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonExpensesHelpAnnunciate);
            RockBottomBar.Controls.Add(ButtonExpensesHelpUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonExpensesHelpClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonExpensesHelpAnnunciate
            //
            ButtonExpensesHelpAnnunciate.BackColor = RockTheme.Header;
            ButtonExpensesHelpAnnunciate.CenterText = true;
            ButtonExpensesHelpAnnunciate.FlatStyle = FlatStyle.Flat;
            ButtonExpensesHelpAnnunciate.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExpensesHelpAnnunciate.ForeColor = RockTheme.Header;
            ButtonExpensesHelpAnnunciate.IsLight = true;
            ButtonExpensesHelpAnnunciate.Location = new Point(16, 12);
            ButtonExpensesHelpAnnunciate.Name = "ButtonExpensesHelpAnnunciate";
            ButtonExpensesHelpAnnunciate.Size = new Size(220, 48);
            ButtonExpensesHelpAnnunciate.TabIndex = 0;
            ButtonExpensesHelpAnnunciate.Text = Strings.ExpensesHelp_ButtonExpensesHelpAnnunciate_Text;
            ButtonExpensesHelpAnnunciate.UseVisualStyleBackColor = false;
            ButtonExpensesHelpAnnunciate.Click += new EventHandler(ButtonExpensesHelpAnnunciate_Click);
            //
            // ButtonExpensesHelpUserManual
            //
            ButtonExpensesHelpUserManual.BackColor = RockTheme.Header;
            ButtonExpensesHelpUserManual.CenterText = true;
            ButtonExpensesHelpUserManual.FlatStyle = FlatStyle.Flat;
            ButtonExpensesHelpUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExpensesHelpUserManual.ForeColor = RockTheme.Header;
            ButtonExpensesHelpUserManual.IsLight = true;
            ButtonExpensesHelpUserManual.Location = new Point(252, 12);
            ButtonExpensesHelpUserManual.Name = "ButtonExpensesHelpUserManual";
            ButtonExpensesHelpUserManual.Size = new Size(200, 48);
            ButtonExpensesHelpUserManual.TabIndex = 1;
            ButtonExpensesHelpUserManual.Text = Strings.ExpensesHelp_ButtonExpensesHelpUserManual_Text;
            ButtonExpensesHelpUserManual.UseVisualStyleBackColor = false;
            ButtonExpensesHelpUserManual.Click += new EventHandler(ButtonUserManual_Click);
            //
            // ButtonAskLorleVel
            //
            ButtonAskLorleVel.BackColor = RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAskLorleVel.ForeColor = RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = Strings.ExpensesHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += new EventHandler(ButtonAskLorleVel_Click);
            //
            // ButtonExpensesHelpClose
            //
            ButtonExpensesHelpClose.BackColor = RockTheme.Header;
            ButtonExpensesHelpClose.CenterText = true;
            ButtonExpensesHelpClose.DialogResult = DialogResult.Cancel;
            ButtonExpensesHelpClose.FlatStyle = FlatStyle.Flat;
            ButtonExpensesHelpClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExpensesHelpClose.ForeColor = Color.White;
            ButtonExpensesHelpClose.IsPrimary = true;
            ButtonExpensesHelpClose.Location = new Point(744, 12);
            ButtonExpensesHelpClose.Name = "ButtonExpensesHelpClose";
            ButtonExpensesHelpClose.Size = new Size(160, 48);
            ButtonExpensesHelpClose.TabIndex = 2;
            ButtonExpensesHelpClose.Text = Strings.ExpensesHelp_ButtonExpensesHelpClose_Text;
            ButtonExpensesHelpClose.UseVisualStyleBackColor = false;
            ButtonExpensesHelpClose.Click += new EventHandler(ButtonExpensesHelpClose_Click);
            //
            // FormExpensesHelp
            //
            AcceptButton = ButtonExpensesHelpClose;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonExpensesHelpClose;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonExpensesHelpClose;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormExpensesHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.ExpensesHelp_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
