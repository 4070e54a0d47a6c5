/*
 * A modal dialog that emails the user manual to one recipient. The constructor fills the language
 * list, attaches the shared UI helpers and pre-fills the sender. Send validates the recipient,
 * reads an optional reply-to from the sender field and locks every input. It then awaits the mail
 * service, shows the outcome in the read-only result box and unlocks the inputs. The _sending flag
 * is shared by Send, Cancel and OnFormClosing, so the dialog stays open and its inputs stay fixed
 * while a request is running.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Help > Email for Help. Sends the user manual to one email address
    /// through the centralized Brevo mail service.
    /// </summary>
    public class FormEmailUserManual : Form
    {
        /// <summary>
        /// Set only after the recipient passes validation and cleared in Send's finally block; a
        /// second Send, Cancel and any close attempt all check it.
        /// </summary>
        private bool _sending;

        /// <summary>
        /// Open the Email Manual form as a dialog owned by the given form.
        /// </summary>
        public static void Show(Form owner)
        {
            // With a null or disposed owner, nothing is shown.
            if (owner == null || owner.IsDisposed)
            {
                return;
            }

            // The using declaration disposes the dialog when this method returns.
            using var dialog = new FormEmailUserManual();
            OwnedDialog.Show(owner, dialog);
        }

        public FormEmailUserManual()
        {
            InitializeComponent();
            FillManualLanguages();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            AiWritingBar.Attach(CardMail, TextBoxMessage, new AiWritingTarget
            {
                SurfaceId = "email-manual",
                LimitToSms = () => false,
                Placement = AiWritingPlacement.SideBySide
            });

            // The sender field starts with the signed-in sender and stays editable.
            TextBoxFrom.Text = HelpManualMail.SignedInSender();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Cancel does nothing during a send; OnFormClosing also blocks closes from any other
            // route.
            if (_sending)
            {
                return;
            }
            Close();
        }

        private void FillManualLanguages()
        {
            ComboManualLanguage.Items.Clear();
            foreach (var choice in UserManualLinks.Choices)
            {
                ComboManualLanguage.Items.Add(choice);
            }

            // If the current language code is not in the list, the returned index becomes the
            // selection as is, and SelectedManualLanguage falls back to the current code.
            ComboManualLanguage.SelectedIndex = UserManualLinks.IndexOf(UserManualLanguage.CurrentCode);
        }

        private string SelectedManualLanguage()
        {
            // If nothing is selected, the current UI language is used instead.
            return ComboManualLanguage.SelectedItem is UserManualLinks.Choice choice
                ? choice.Code
                : UserManualLanguage.CurrentCode;
        }

        private async void ButtonSend_Click(object sender, EventArgs e)
        {
            if (_sending)
            {
                return;
            }

            var to = (TextBoxEmailTo.Text ?? string.Empty).Trim();
            if (!HelpManualMail.IsValidRecipient(to))
            {
                ShowResult("Please enter a valid email address.");
                TextBoxEmailTo.Focus();
                return;
            }

            var from = TextBoxFrom.Text ?? string.Empty;
            var message = TextBoxMessage.Text ?? string.Empty;
            var manualLanguage = SelectedManualLanguage();
            // A blank reply name or email is passed to the service as null below.
            HelpManualMail.TryReadReplyTo(from, out var replyName, out var replyEmail);

            // The inputs are locked before the await, so the values already read cannot drift from
            // the screen and repeat clicks are ignored.
            _sending = true;
            ButtonSend.Enabled = false;
            ButtonCancel.Enabled = false;
            TextBoxEmailTo.Enabled = false;
            TextBoxFrom.Enabled = false;
            ComboManualLanguage.Enabled = false;
            TextBoxMessage.Enabled = false;
            ButtonSend.Text = "Sending…";
            ShowResult("Sending…");

            var errors = new System.Collections.Generic.List<string>();
            try
            {
                // The service adds any failure or queue notes to errors, which decides the message
                // shown next.
                var ok = await BrevoEmail.Instance.SendChurchNotificationAsync(
                    HelpManualMail.Subject,
                    new System.Collections.Generic.List<string> { to },
                    HelpManualMail.BuildBody(message, from, manualLanguage),
                    false, false, null, null,
                    string.IsNullOrWhiteSpace(replyName) ? null : replyName,
                    string.IsNullOrWhiteSpace(replyEmail) ? null : replyEmail,
                    errors);

                // Order of checks: an offline-queue note first, then the success status, then the
                // first error, then a generic message. For example, ok false with no errors shows
                // "The email was not accepted."
                ShowResult(BrevoEmail.WasQueued(errors)
                    ? Strings.Offline_EmailQueued
                    : ok
                        ? HelpManualMail.SentStatus(to)
                        : errors.Count > 0 ? errors[0] : "The email was not accepted.");
            }
            catch (Exception ex)
            {
                // This handler is async void, so exceptions are shown in the result box here
                // instead of escaping.
                ShowResult(string.IsNullOrWhiteSpace(ex.Message)
                    ? "The email was not accepted."
                    : ex.Message);
            }
            finally
            {
                // The flag is cleared even if the form is disposed, so closing is no longer
                // blocked.
                _sending = false;
                if (!IsDisposed)
                {
                    ButtonSend.Text = Strings.EmailUserManual_ButtonSend_Text;
                    ButtonSend.Enabled = true;
                    ButtonCancel.Enabled = true;
                    TextBoxEmailTo.Enabled = true;
                    TextBoxFrom.Enabled = true;
                    ComboManualLanguage.Enabled = true;
                    TextBoxMessage.Enabled = true;
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Block closing while the request is in flight so the controls
            // are always valid when the request finishes.
            if (_sending)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        private void ShowResult(string text)
        {
            // Late results from a finished send are dropped if the form is already gone.
            if (IsDisposed)
            {
                return;
            }
            TextBoxResult.Text = text ?? string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region designer

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardMail;
        private System.Windows.Forms.Label LabelEmailTo;
        private System.Windows.Forms.TextBox TextBoxEmailTo;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.TextBox TextBoxFrom;
        private System.Windows.Forms.Label LabelManualLanguage;
        private System.Windows.Forms.ComboBox ComboManualLanguage;
        private System.Windows.Forms.Label LabelMessage;
        private System.Windows.Forms.TextBox TextBoxMessage;
        private System.Windows.Forms.TextBox TextBoxResult;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private System.Windows.Forms.FlowLayoutPanel FlowLayoutPanelButtons;
        private PrineZo.UI.RockPillButton ButtonSend;
        private PrineZo.UI.RockPillButton ButtonCancel;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Fields stack top to bottom inside the card. The buttons flow right to left, so Send
        /// comes first. Enter maps to Send and Escape to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardMail = new PrineZo.UI.RockCardPanel();
            this.LabelEmailTo = new System.Windows.Forms.Label();
            this.TextBoxEmailTo = new System.Windows.Forms.TextBox();
            this.LabelFrom = new System.Windows.Forms.Label();
            this.TextBoxFrom = new System.Windows.Forms.TextBox();
            this.LabelManualLanguage = new System.Windows.Forms.Label();
            this.ComboManualLanguage = new System.Windows.Forms.ComboBox();
            this.LabelMessage = new System.Windows.Forms.Label();
            this.TextBoxMessage = new System.Windows.Forms.TextBox();
            this.TextBoxResult = new System.Windows.Forms.TextBox();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.FlowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.ButtonSend = new PrineZo.UI.RockPillButton();
            this.ButtonCancel = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardMail.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.FlowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(640, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(180, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.EmailUserManual_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(200, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(420, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.EmailUserManual_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardMail);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
            this.PanelBody.Size = new System.Drawing.Size(640, 476);
            this.PanelBody.TabIndex = 1;
            //
            // CardMail
            //
            this.CardMail.BackColor = RockTheme.Card;
            this.CardMail.Controls.Add(this.TextBoxResult);
            this.CardMail.Controls.Add(this.TextBoxMessage);
            this.CardMail.Controls.Add(this.LabelMessage);
            this.CardMail.Controls.Add(this.ComboManualLanguage);
            this.CardMail.Controls.Add(this.LabelManualLanguage);
            this.CardMail.Controls.Add(this.TextBoxFrom);
            this.CardMail.Controls.Add(this.LabelFrom);
            this.CardMail.Controls.Add(this.TextBoxEmailTo);
            this.CardMail.Controls.Add(this.LabelEmailTo);
            this.CardMail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardMail.Location = new System.Drawing.Point(12, 8);
            this.CardMail.Name = "CardMail";
            this.CardMail.Padding = new System.Windows.Forms.Padding(16, 12, 16, 12);
            this.CardMail.Size = new System.Drawing.Size(616, 460);
            this.CardMail.TabIndex = 0;
            this.CardMail.Title = "";
            //
            // LabelEmailTo
            //
            this.LabelEmailTo.BackColor = RockTheme.Card;
            this.LabelEmailTo.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelEmailTo.ForeColor = RockTheme.Label;
            this.LabelEmailTo.Location = new System.Drawing.Point(16, 12);
            this.LabelEmailTo.Name = "LabelEmailTo";
            this.LabelEmailTo.Size = new System.Drawing.Size(584, 28);
            this.LabelEmailTo.TabIndex = 0;
            this.LabelEmailTo.Text = Strings.EmailUserManual_LabelEmailTo_Text;
            this.LabelEmailTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // TextBoxEmailTo
            //
            this.TextBoxEmailTo.BackColor = System.Drawing.Color.White;
            this.TextBoxEmailTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxEmailTo.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxEmailTo.ForeColor = System.Drawing.Color.Black;
            this.TextBoxEmailTo.Location = new System.Drawing.Point(16, 42);
            this.TextBoxEmailTo.Name = "TextBoxEmailTo";
            this.TextBoxEmailTo.Size = new System.Drawing.Size(584, 32);
            this.TextBoxEmailTo.TabIndex = 1;
            //
            // LabelFrom
            //
            this.LabelFrom.BackColor = RockTheme.Card;
            this.LabelFrom.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFrom.ForeColor = RockTheme.Label;
            this.LabelFrom.Location = new System.Drawing.Point(16, 82);
            this.LabelFrom.Name = "LabelFrom";
            this.LabelFrom.Size = new System.Drawing.Size(584, 28);
            this.LabelFrom.TabIndex = 2;
            this.LabelFrom.Text = Strings.EmailUserManual_LabelFrom_Text;
            this.LabelFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // TextBoxFrom
            //
            this.TextBoxFrom.BackColor = System.Drawing.Color.White;
            this.TextBoxFrom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxFrom.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxFrom.ForeColor = System.Drawing.Color.Black;
            this.TextBoxFrom.Location = new System.Drawing.Point(16, 112);
            this.TextBoxFrom.Name = "TextBoxFrom";
            this.TextBoxFrom.Size = new System.Drawing.Size(584, 32);
            this.TextBoxFrom.TabIndex = 3;
            //
            // LabelManualLanguage
            //
            this.LabelManualLanguage.BackColor = RockTheme.Card;
            this.LabelManualLanguage.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelManualLanguage.ForeColor = RockTheme.Label;
            this.LabelManualLanguage.Location = new System.Drawing.Point(16, 152);
            this.LabelManualLanguage.Name = "LabelManualLanguage";
            this.LabelManualLanguage.Size = new System.Drawing.Size(584, 28);
            this.LabelManualLanguage.TabIndex = 4;
            this.LabelManualLanguage.Text = Strings.EmailUserManual_LabelManualLanguage_Text;
            this.LabelManualLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // ComboManualLanguage
            //
            this.ComboManualLanguage.BackColor = System.Drawing.Color.White;
            this.ComboManualLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboManualLanguage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboManualLanguage.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboManualLanguage.ForeColor = System.Drawing.Color.Black;
            this.ComboManualLanguage.Location = new System.Drawing.Point(16, 182);
            this.ComboManualLanguage.Name = "ComboManualLanguage";
            this.ComboManualLanguage.Size = new System.Drawing.Size(584, 32);
            this.ComboManualLanguage.TabIndex = 5;
            //
            // LabelMessage
            //
            this.LabelMessage.BackColor = RockTheme.Card;
            this.LabelMessage.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelMessage.ForeColor = RockTheme.Label;
            this.LabelMessage.Location = new System.Drawing.Point(16, 222);
            this.LabelMessage.Name = "LabelMessage";
            this.LabelMessage.Size = new System.Drawing.Size(584, 28);
            this.LabelMessage.TabIndex = 6;
            this.LabelMessage.Text = Strings.EmailUserManual_LabelMessage_Text;
            this.LabelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // TextBoxMessage
            //
            this.TextBoxMessage.AcceptsReturn = true;
            this.TextBoxMessage.BackColor = System.Drawing.Color.White;
            this.TextBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxMessage.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxMessage.ForeColor = System.Drawing.Color.Black;
            this.TextBoxMessage.Location = new System.Drawing.Point(16, 252);
            this.TextBoxMessage.Multiline = true;
            this.TextBoxMessage.Name = "TextBoxMessage";
            this.TextBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextBoxMessage.Size = new System.Drawing.Size(584, 110);
            this.TextBoxMessage.TabIndex = 7;
            //
            // TextBoxResult
            //
            this.TextBoxResult.BackColor = RockTheme.Card;
            this.TextBoxResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextBoxResult.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxResult.ForeColor = RockTheme.Label;
            this.TextBoxResult.Location = new System.Drawing.Point(16, 372);
            this.TextBoxResult.Multiline = true;
            this.TextBoxResult.Name = "TextBoxResult";
            this.TextBoxResult.ReadOnly = true;
            this.TextBoxResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextBoxResult.Size = new System.Drawing.Size(584, 72);
            this.TextBoxResult.TabIndex = 8;
            this.TextBoxResult.TabStop = false;
            this.TextBoxResult.Text = "";
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.FlowLayoutPanelButtons);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 540);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(640, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // FlowLayoutPanelButtons
            //
            this.FlowLayoutPanelButtons.BackColor = RockTheme.Header;
            this.FlowLayoutPanelButtons.Controls.Add(this.ButtonSend);
            this.FlowLayoutPanelButtons.Controls.Add(this.ButtonCancel);
            this.FlowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.FlowLayoutPanelButtons.Location = new System.Drawing.Point(0, 0);
            this.FlowLayoutPanelButtons.Name = "FlowLayoutPanelButtons";
            this.FlowLayoutPanelButtons.Padding = new System.Windows.Forms.Padding(12, 12, 12, 12);
            this.FlowLayoutPanelButtons.Size = new System.Drawing.Size(640, 72);
            this.FlowLayoutPanelButtons.TabIndex = 0;
            this.FlowLayoutPanelButtons.WrapContents = false;
            //
            // ButtonSend
            //
            this.ButtonSend.BackColor = RockTheme.Header;
            this.ButtonSend.CenterText = true;
            this.ButtonSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSend.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonSend.ForeColor = System.Drawing.Color.White;
            this.ButtonSend.IsPrimary = true;
            this.ButtonSend.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.ButtonSend.Name = "ButtonSend";
            this.ButtonSend.Size = new System.Drawing.Size(160, 48);
            this.ButtonSend.TabIndex = 0;
            this.ButtonSend.Text = Strings.EmailUserManual_ButtonSend_Text;
            this.ButtonSend.UseVisualStyleBackColor = false;
            this.ButtonSend.Click += new System.EventHandler(this.ButtonSend_Click);
            //
            // ButtonCancel
            //
            this.ButtonCancel.BackColor = RockTheme.Header;
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancel.ForeColor = RockTheme.Header;
            this.ButtonCancel.IsLight = true;
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(160, 48);
            this.ButtonCancel.TabIndex = 1;
            this.ButtonCancel.Text = Strings.EmailUserManual_ButtonCancel_Text;
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            //
            // FormEmailUserManual
            //
            this.AcceptButton = this.ButtonSend;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(640, 612);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEmailUserManual";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.EmailUserManual_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardMail.ResumeLayout(false);
            this.CardMail.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.FlowLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
