using PrineZo.UI;

namespace PrineZo
{
    public class FormRestoreConfirm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockHeaderBar HeaderBar;
        private System.Windows.Forms.Label LabelHeader;
        private PrineZo.UI.RockCardPanel CardConfirm;
        private System.Windows.Forms.Label LabelExplain;
        private System.Windows.Forms.Label LabelUsername;
        private System.Windows.Forms.TextBox TextBoxUsername;
        private System.Windows.Forms.Label LabelPassword;
        private System.Windows.Forms.TextBox TextBoxPassword;
        private System.Windows.Forms.Label LabelCode;
        private System.Windows.Forms.TextBox TextBoxCode;
        private System.Windows.Forms.Label LabelConfirmation;
        private System.Windows.Forms.TextBox TextBoxConfirmation;
        private System.Windows.Forms.Label LabelStatus;
        private PrineZo.UI.RockBottomBar BottomBar;
        private PrineZo.UI.RockPillButton ButtonRestore;
        private PrineZo.UI.RockPillButton ButtonCancel;


protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>The restore user name, trimmed.</summary>
        public string Username => TextBoxUsername.Text.Trim();


        /// <summary>The restore password.</summary>
        public string Password => TextBoxPassword.Text;


        /// <summary>The typed destruction confirmation.</summary>
        public string Confirmation => TextBoxConfirmation.Text;


        /// <summary>The confirmation code as typed.</summary>
        public string Code => TextBoxCode.Text;


        /// <summary>Initializes a new instance of the <see cref="FormRestoreConfirm" /> class.</summary>
        public FormRestoreConfirm()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            ActiveControl = TextBoxUsername;
        }

        /// <summary>
        /// Asks for a fresh administrator sign-in and the typed word RESTORE: null when the restore
        /// may go on, empty when the dialog was cancelled, otherwise the reason it may not.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> AskAdministratorAsync(System.Windows.Forms.IWin32Window owner)
        {
            using FormRestoreConfirm confirm = new FormRestoreConfirm();
            if (OwnedDialog.ShowDialogInFront(owner, confirm) != System.Windows.Forms.DialogResult.OK)
            {
                return string.Empty;
            }
            PrineZo.Security.CurrentUser login =
                await PrineZo.Security.AuthService.Instance.LoginAsync(confirm.Username, confirm.Password, confirm.Code, false);
            // All three must hold: a successful sign-in, an administrator account, and the exact word
            // RESTORE, compared case-sensitively.
            if (login != null && login.IsAdmin && string.Equals(confirm.Confirmation, "RESTORE", System.StringComparison.Ordinal))
            {
                return null;
            }
            string failure = PrineZo.Security.AuthService.Instance.LastLoginFailure;
            return string.IsNullOrWhiteSpace(failure) ? Strings.Backup_NotAdmin : failure;
        }

        private void FormRestoreConfirm_Shown(object sender, System.EventArgs e)
        {
            // Start in the user name box rather than on a button.
            ActiveControl = TextBoxUsername;
            TextBoxUsername.Focus();
        }

        private void ButtonRestore_Click(object sender, System.EventArgs e)
        {
            if (!string.Equals(TextBoxConfirmation.Text, "RESTORE", System.StringComparison.Ordinal))
            {
                LabelStatus.Text = "Type RESTORE in the confirmation box. The letters must be capitals.";
                ActiveControl = TextBoxConfirmation;
                return;
            }
            if (TextBoxUsername.Text.Trim().Length == 0 || TextBoxPassword.Text.Length == 0)
            {
                LabelStatus.Text = "Type an administrator user name and password.";
                ActiveControl = TextBoxUsername.Text.Trim().Length == 0 ? TextBoxUsername : TextBoxPassword;
                return;
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelHeader = new System.Windows.Forms.Label();
            this.CardConfirm = new PrineZo.UI.RockCardPanel();
            this.LabelExplain = new System.Windows.Forms.Label();
            this.LabelUsername = new System.Windows.Forms.Label();
            this.TextBoxUsername = new System.Windows.Forms.TextBox();
            this.LabelPassword = new System.Windows.Forms.Label();
            this.TextBoxPassword = new System.Windows.Forms.TextBox();
            this.LabelCode = new System.Windows.Forms.Label();
            this.TextBoxCode = new System.Windows.Forms.TextBox();
            this.LabelConfirmation = new System.Windows.Forms.Label();
            this.TextBoxConfirmation = new System.Windows.Forms.TextBox();
            this.LabelStatus = new System.Windows.Forms.Label();
            this.BottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonRestore = new PrineZo.UI.RockPillButton();
            this.ButtonCancel = new PrineZo.UI.RockPillButton();
            this.HeaderBar.SuspendLayout();
            this.CardConfirm.SuspendLayout();
            this.BottomBar.SuspendLayout();
            this.SuspendLayout();
            // HeaderBar
            this.HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            this.HeaderBar.Controls.Add(this.LabelHeader);
            this.HeaderBar.ForeColor = System.Drawing.Color.White;
            this.HeaderBar.Location = new System.Drawing.Point(0, 0);
            this.HeaderBar.Name = "HeaderBar";
            this.HeaderBar.Size = new System.Drawing.Size(720, 88);
            // LabelHeader
            this.LabelHeader.AutoSize = false;
            this.LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 22F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.LabelHeader.ForeColor = System.Drawing.Color.White;
            this.LabelHeader.Location = new System.Drawing.Point(24, 22);
            this.LabelHeader.Name = "LabelHeader";
            this.LabelHeader.Size = new System.Drawing.Size(672, 44);
            this.LabelHeader.Text = global::PrineZo.Strings.RestoreConfirm_LabelHeader_Text;
            // CardConfirm
            this.CardConfirm.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            this.CardConfirm.Controls.Add(this.LabelExplain);
            this.CardConfirm.Controls.Add(this.LabelUsername);
            this.CardConfirm.Controls.Add(this.TextBoxUsername);
            this.CardConfirm.Controls.Add(this.LabelPassword);
            this.CardConfirm.Controls.Add(this.TextBoxPassword);
            this.CardConfirm.Controls.Add(this.LabelCode);
            this.CardConfirm.Controls.Add(this.TextBoxCode);
            this.CardConfirm.Controls.Add(this.LabelConfirmation);
            this.CardConfirm.Controls.Add(this.TextBoxConfirmation);
            this.CardConfirm.Controls.Add(this.LabelStatus);
            this.CardConfirm.Location = new System.Drawing.Point(16, 100);
            this.CardConfirm.Name = "CardConfirm";
            this.CardConfirm.Size = new System.Drawing.Size(688, 384);
            this.CardConfirm.Title = global::PrineZo.Strings.RestoreConfirm_CardConfirm_Title;
            // LabelExplain
            this.LabelExplain.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelExplain.Location = new System.Drawing.Point(16, 52);
            this.LabelExplain.Name = "LabelExplain";
            this.LabelExplain.Size = new System.Drawing.Size(656, 72);
            this.LabelExplain.Text = global::PrineZo.Strings.RestoreConfirm_LabelExplain_Text;
            // LabelUsername
            this.LabelUsername.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelUsername.Location = new System.Drawing.Point(16, 136);
            this.LabelUsername.Name = "LabelUsername";
            this.LabelUsername.Size = new System.Drawing.Size(180, 28);
            this.LabelUsername.Text = global::PrineZo.Strings.RestoreConfirm_LabelUsername_Text;
            // TextBoxUsername
            this.TextBoxUsername.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextBoxUsername.Location = new System.Drawing.Point(210, 134);
            this.TextBoxUsername.Name = "TextBoxUsername";
            this.TextBoxUsername.Size = new System.Drawing.Size(440, 29);
            // LabelPassword
            this.LabelPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelPassword.Location = new System.Drawing.Point(16, 180);
            this.LabelPassword.Name = "LabelPassword";
            this.LabelPassword.Size = new System.Drawing.Size(180, 28);
            this.LabelPassword.Text = global::PrineZo.Strings.RestoreConfirm_LabelPassword_Text;
            // TextBoxPassword
            this.TextBoxPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextBoxPassword.Location = new System.Drawing.Point(210, 178);
            this.TextBoxPassword.Name = "TextBoxPassword";
            this.TextBoxPassword.Size = new System.Drawing.Size(440, 29);
            this.TextBoxPassword.UseSystemPasswordChar = true;
            // LabelCode
            this.LabelCode.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelCode.Location = new System.Drawing.Point(16, 224);
            this.LabelCode.Name = "LabelCode";
            this.LabelCode.Size = new System.Drawing.Size(180, 28);
            this.LabelCode.Text = global::PrineZo.Strings.RestoreConfirm_LabelCode_Text;
            // TextBoxCode
            this.TextBoxCode.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextBoxCode.Location = new System.Drawing.Point(210, 222);
            this.TextBoxCode.Name = "TextBoxCode";
            this.TextBoxCode.Size = new System.Drawing.Size(440, 29);
            // LabelConfirmation
            this.LabelConfirmation.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelConfirmation.Location = new System.Drawing.Point(16, 268);
            this.LabelConfirmation.Name = "LabelConfirmation";
            this.LabelConfirmation.Size = new System.Drawing.Size(180, 28);
            this.LabelConfirmation.Text = global::PrineZo.Strings.RestoreConfirm_LabelConfirmation_Text;
            // TextBoxConfirmation
            this.TextBoxConfirmation.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextBoxConfirmation.Location = new System.Drawing.Point(210, 266);
            this.TextBoxConfirmation.Name = "TextBoxConfirmation";
            this.TextBoxConfirmation.Size = new System.Drawing.Size(440, 29);
            // LabelStatus
            this.LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelStatus.Location = new System.Drawing.Point(16, 312);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new System.Drawing.Size(656, 56);
            this.LabelStatus.Text = "";
            // BottomBar
            this.BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            this.BottomBar.Controls.Add(this.ButtonRestore);
            this.BottomBar.Controls.Add(this.ButtonCancel);
            this.BottomBar.Location = new System.Drawing.Point(0, 500);
            this.BottomBar.Name = "BottomBar";
            this.BottomBar.Size = new System.Drawing.Size(720, 80);
            // ButtonRestore
            this.ButtonRestore.AutoSize = false;
            this.ButtonRestore.CenterText = true;
            this.ButtonRestore.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonRestore.IsPrimary = true;
            this.ButtonRestore.Location = new System.Drawing.Point(16, 16);
            this.ButtonRestore.Name = "ButtonRestore";
            this.ButtonRestore.Size = new System.Drawing.Size(200, 48);
            this.ButtonRestore.Text = global::PrineZo.Strings.RestoreConfirm_ButtonRestore_Text;
            this.ButtonRestore.Click += new System.EventHandler(this.ButtonRestore_Click);
            // ButtonCancel
            this.ButtonCancel.AutoSize = false;
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonCancel.IsLight = true;
            this.ButtonCancel.Location = new System.Drawing.Point(524, 16);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(180, 48);
            this.ButtonCancel.Text = global::PrineZo.Strings.RestoreConfirm_ButtonCancel_Text;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // FormRestoreConfirm
            this.AcceptButton = this.ButtonRestore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(720, 580);
            this.Controls.Add(this.HeaderBar);
            this.Controls.Add(this.CardConfirm);
            this.Controls.Add(this.BottomBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRestoreConfirm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = global::PrineZo.Strings.RestoreConfirm_Form_Text;
            this.Shown += new System.EventHandler(this.FormRestoreConfirm_Shown);
            this.HeaderBar.ResumeLayout(false);
            this.CardConfirm.ResumeLayout(false);
            this.CardConfirm.PerformLayout();
            this.BottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
