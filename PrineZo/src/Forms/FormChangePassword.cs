/*
 * A dialog that changes the signed-in user's password. Save runs SavePassword, which checks four
 * things in order: the current password is filled in, it authenticates through AuthService for the
 * context's username, the new and confirm fields match, and the new password meets the minimum
 * length from SignInSecurityDatabase. Each failure shows a prompt through PrineZoMain.Instance and
 * returns false. The only true result follows a successful UpdateUserPassword, after which the
 * click handler closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Lets the signed-in user change their own password; every check must pass before anything is
    /// saved.
    /// </summary>
    public class FormChangePassword : Form
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardPassword;
        private Label label1;
        private TextBox TextBoxCurrentPassword;
        private Label label2;
        private TextBox TextBoxNewPassword;
        private Label label3;
        private TextBox TextBoxNewPasswordConfirm;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonModuleHelp;
        private RockPillButton ButtonPasswordClose;
        private RockPillButton ButtonPasswordSave;

        /// <summary>
        /// Created with the form and used only for the final password update.
        /// </summary>
        private readonly UsersDatabase _usersDb = new UsersDatabase();
        public FormChangePassword()
        {
            // Tooltips and mnemonics are applied after InitializeComponent, because the controls
            // must exist first.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        private void ButtonModuleHelp_Click(object sender, EventArgs e) =>
            FormGeneralHelp.Show(this, Strings.Password_HelpTitle, Strings.Password_HelpBody,
                "Change Password", null, null);

        private async System.Threading.Tasks.Task<bool> SavePassword()
        {
            // Verify the current password before allowing the change.
            if (string.IsNullOrWhiteSpace(TextBoxCurrentPassword.Text))
            {
                // Only this failure moves focus; the later failures leave focus where it was.
                TextBoxCurrentPassword.Focus();
                PrineZoMain.Instance.PromptForResponse(Strings.Login_ErrorTitle, Strings.Password_EnterCurrent, Strings.Password_Continue);
                return false;
            }
            string username = UserContext.Current?.Username ?? string.Empty;
            // An absent user context yields an empty username. The update below uses the ID from
            // this result, not the context.
            var authenticated = await AuthService.Instance.LoginAsync(username, TextBoxCurrentPassword.Text);
            // A null result means the credentials were rejected, so the new-password fields are
            // never looked at.
            if (authenticated == null)
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Login_ErrorTitle, Strings.Password_Invalid, Strings.Password_Continue);
                return false;
            }

            // The current password is verified first, so a wrong current password is reported
            // before any problem with the new one.
            if (TextBoxNewPassword.Text != TextBoxNewPasswordConfirm.Text)
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Login_ErrorTitle, Strings.Password_Mismatch, Strings.Password_Continue);
                return false;
            }

            // The minimum is read again on every save, so a changed setting applies without
            // reopening the dialog.
            int minLen = SignInSecurityDatabase.Load().MinPasswordLength;
            // Length counts characters, so with a minimum of 8 a 7-character password is refused
            // and an 8-character one passes.
            if (TextBoxNewPassword.Text.Length < minLen)
            {
                // minLen is the only format argument passed to the message.
                PrineZoMain.Instance.PromptForResponse(Strings.Login_ErrorTitle,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.UserManager_PasswordTooShort, minLen),
                    Strings.Password_Continue);
                return false;
            }

            // The ID is passed as a string, and the returned bool alone decides which prompt is
            // shown.
            if (_usersDb.UpdateUserPassword(authenticated.UserId.ToString(), TextBoxNewPassword.Text))
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Password_SuccessTitle, Strings.Password_Changed, Strings.Password_Continue);
                return true;
            }
            else
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Login_ErrorTitle, Strings.Password_ChangeFailed, Strings.Password_Continue);
                return false;
            }
        }

        /// <summary>
        /// Closes only on success, so after any failed check the dialog stays open with the typed
        /// values intact.
        /// </summary>
        private async void ButtonPasswordSave_Click(object sender, EventArgs e)
        {
            // SavePassword is awaited so the form stays open until every check and the update have
            // finished.
            if (await SavePassword())
            {
                Close();
            }
        }

        private void ButtonPasswordClose_Click(object sender, EventArgs e)
        {
            // The button's Cancel DialogResult also ends a modal session; this call covers a
            // modeless one.
            Close();
        }

        /// <summary>
        /// Releases designer-held components before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes fit together: a 64-pixel header plus a 304-pixel body plus a 72-pixel bottom bar
        /// fill the 440-pixel client height. The body is added before both bars so the docked
        /// header and bottom bar claim their edges first. The tab order runs current, new, confirm,
        /// then Save, and Help is left out of it.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardPassword = new RockCardPanel();
            label1 = new Label();
            TextBoxCurrentPassword = new TextBox();
            label2 = new Label();
            TextBoxNewPassword = new TextBox();
            label3 = new Label();
            TextBoxNewPasswordConfirm = new TextBox();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonPasswordClose = new RockPillButton();
            ButtonPasswordSave = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardPassword.SuspendLayout();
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
            RockHeaderBar.Size = new Size(760, 64);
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
            LabelBrand.Text = Strings.ChangePassword_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(490, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ChangePassword_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardPassword);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(760, 304);
            PanelBody.TabIndex = 1;
            // 
            // CardPassword
            // 
            CardPassword.BackColor = RockTheme.Card;
            CardPassword.Controls.Add(label1);
            CardPassword.Controls.Add(TextBoxCurrentPassword);
            CardPassword.Controls.Add(label2);
            CardPassword.Controls.Add(TextBoxNewPassword);
            CardPassword.Controls.Add(label3);
            CardPassword.Controls.Add(TextBoxNewPasswordConfirm);
            CardPassword.Dock = DockStyle.Fill;
            CardPassword.Location = new Point(12, 12);
            CardPassword.Name = "CardPassword";
            CardPassword.Size = new Size(736, 280);
            CardPassword.TabIndex = 0;
            // 
            // label1
            // 
            label1.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.ForeColor = RockTheme.Label;
            label1.Location = new Point(20, 28);
            label1.Name = "label1";
            label1.Size = new Size(280, 36);
            label1.TabIndex = 0;
            label1.Text = Strings.ChangePassword_label1_Text;
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxCurrentPassword
            // 
            TextBoxCurrentPassword.BackColor = Color.White;
            TextBoxCurrentPassword.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxCurrentPassword.ForeColor = RockTheme.Label;
            TextBoxCurrentPassword.Location = new Point(310, 24);
            TextBoxCurrentPassword.Name = "TextBoxCurrentPassword";
            TextBoxCurrentPassword.Size = new Size(400, 43);
            TextBoxCurrentPassword.TabIndex = 0;
            TextBoxCurrentPassword.UseSystemPasswordChar = true;
            // 
            // label2
            // 
            label2.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.ForeColor = RockTheme.Label;
            label2.Location = new Point(20, 100);
            label2.Name = "label2";
            label2.Size = new Size(280, 36);
            label2.TabIndex = 2;
            label2.Text = Strings.ChangePassword_label2_Text;
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxNewPassword
            // 
            TextBoxNewPassword.BackColor = Color.White;
            TextBoxNewPassword.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNewPassword.ForeColor = RockTheme.Label;
            TextBoxNewPassword.Location = new Point(310, 96);
            TextBoxNewPassword.Name = "TextBoxNewPassword";
            TextBoxNewPassword.Size = new Size(400, 43);
            TextBoxNewPassword.TabIndex = 1;
            TextBoxNewPassword.UseSystemPasswordChar = true;
            // 
            // label3
            // 
            label3.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.ForeColor = RockTheme.Label;
            label3.Location = new Point(20, 164);
            label3.Name = "label3";
            label3.Size = new Size(280, 64);
            label3.TabIndex = 4;
            label3.Text = Strings.ChangePassword_label3_Text;
            // 
            // TextBoxNewPasswordConfirm
            // 
            TextBoxNewPasswordConfirm.BackColor = Color.White;
            TextBoxNewPasswordConfirm.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNewPasswordConfirm.ForeColor = RockTheme.Label;
            TextBoxNewPasswordConfirm.Location = new Point(310, 172);
            TextBoxNewPasswordConfirm.Name = "TextBoxNewPasswordConfirm";
            TextBoxNewPasswordConfirm.Size = new Size(400, 43);
            TextBoxNewPasswordConfirm.TabIndex = 2;
            TextBoxNewPasswordConfirm.UseSystemPasswordChar = true;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonPasswordClose);
            RockBottomBar.Controls.Add(ButtonPasswordSave);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 368);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonModuleHelp
            // 
            ButtonModuleHelp.AccessibleName = Strings.ChangePassword_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonModuleHelp.ForeColor = RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new Point(464, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new Size(120, 48);
            ButtonModuleHelp.TabIndex = 4;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.ChangePassword_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            // 
            // ButtonPasswordClose
            // 
            ButtonPasswordClose.BackColor = RockTheme.Header;
            ButtonPasswordClose.CenterText = true;
            ButtonPasswordClose.DialogResult = DialogResult.Cancel;
            ButtonPasswordClose.FlatStyle = FlatStyle.Flat;
            ButtonPasswordClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPasswordClose.ForeColor = RockTheme.Header;
            ButtonPasswordClose.IsLight = true;
            ButtonPasswordClose.Location = new Point(588, 12);
            ButtonPasswordClose.Name = "ButtonPasswordClose";
            ButtonPasswordClose.Size = new Size(160, 48);
            ButtonPasswordClose.TabIndex = 4;
            ButtonPasswordClose.Text = Strings.ChangePassword_ButtonPasswordClose_Text;
            ButtonPasswordClose.UseVisualStyleBackColor = false;
            ButtonPasswordClose.Click += ButtonPasswordClose_Click;
            // 
            // ButtonPasswordSave
            // 
            ButtonPasswordSave.BackColor = RockTheme.Header;
            ButtonPasswordSave.CenterText = true;
            ButtonPasswordSave.FlatStyle = FlatStyle.Flat;
            ButtonPasswordSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPasswordSave.ForeColor = Color.White;
            ButtonPasswordSave.IsPrimary = true;
            ButtonPasswordSave.Location = new Point(12, 12);
            ButtonPasswordSave.Name = "ButtonPasswordSave";
            ButtonPasswordSave.Size = new Size(160, 48);
            ButtonPasswordSave.TabIndex = 3;
            ButtonPasswordSave.Text = Strings.ChangePassword_ButtonPasswordSave_Text;
            ButtonPasswordSave.UseVisualStyleBackColor = false;
            ButtonPasswordSave.Click += ButtonPasswordSave_Click;
            // 
            // FormChangePassword
            // 
            AcceptButton = ButtonPasswordSave;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonPasswordClose;
            ClientSize = new Size(760, 440);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxCurrentPassword;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChangePassword";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ChangePassword_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardPassword.ResumeLayout(false);
            CardPassword.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
