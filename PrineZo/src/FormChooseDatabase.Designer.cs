using PrineZo.HelpForms;
using PrineZo.UI;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormChooseDatabase
    {
        private IContainer components = null!;

        private RockHeaderBar HeaderBar = null!;
        private Label LabelHeader = null!;
        private RockCardPanel CardChoice = null!;
        private Label LabelBody = null!;
        private Panel PanelOwnServer = null!;
        private Label LabelOwnServer = null!;
        private TextBox TextBoxOwnServer = null!;
        private Label LabelOwnPort = null!;
        private TextBox TextBoxOwnPort = null!;
        private Label LabelOwnDatabase = null!;
        private TextBox TextBoxOwnDatabase = null!;
        private Label LabelOwnUser = null!;
        private TextBox TextBoxOwnUser = null!;
        private Label LabelOwnPassword = null!;
        private TextBox TextBoxOwnPassword = null!;
        private RockPillButton ButtonTestConnection = null!;
        private RockPillButton ButtonUseServer = null!;
        private Label LabelStatus = null!;
        private RockBottomBar BottomBar = null!;
        private RockPillButton ButtonInstall = null!;
        private RockPillButton ButtonServer = null!;
        private RockPillButton ButtonHosted = null!;
        private RockPillButton ButtonExit = null!;
        private RockPillButton ButtonHelp = null!;

        /// <summary>
        /// Ask for confirmation before switching the database. Hidden from the Designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ConfirmBeforeSwitch { get; set; }

        /// <summary>
        /// Offer to move the data on this PC before Hosted by LorleVel™ is used. Hidden from the Designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool OfferHostedMove { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            HeaderBar = new RockHeaderBar();
            LabelHeader = new Label();
            CardChoice = new RockCardPanel();
            LabelBody = new Label();
            PanelOwnServer = new Panel();
            LabelOwnServer = new Label();
            TextBoxOwnServer = new TextBox();
            LabelOwnPort = new Label();
            TextBoxOwnPort = new TextBox();
            LabelOwnDatabase = new Label();
            TextBoxOwnDatabase = new TextBox();
            LabelOwnUser = new Label();
            TextBoxOwnUser = new TextBox();
            LabelOwnPassword = new Label();
            TextBoxOwnPassword = new TextBox();
            ButtonTestConnection = new RockPillButton();
            ButtonUseServer = new RockPillButton();
            LabelStatus = new Label();
            BottomBar = new RockBottomBar();
            ButtonInstall = new RockPillButton();
            ButtonServer = new RockPillButton();
            ButtonHosted = new RockPillButton();
            ButtonExit = new RockPillButton();
            ButtonHelp = new RockPillButton();
            HeaderBar.SuspendLayout();
            CardChoice.SuspendLayout();
            PanelOwnServer.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            //
            // HeaderBar
            //
            HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.ForeColor = System.Drawing.Color.White;
            HeaderBar.Location = new System.Drawing.Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new System.Drawing.Size(1240, 88);
            HeaderBar.TabIndex = 0;
            //
            // LabelHeader
            //
            LabelHeader.AutoSize = false;
            LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 22F, System.Drawing.FontStyle.Bold);
            LabelHeader.ForeColor = System.Drawing.Color.White;
            LabelHeader.Location = new System.Drawing.Point(24, 22);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new System.Drawing.Size(1192, 44);
            LabelHeader.TabIndex = 0;
            LabelHeader.Text = Strings.ChooseDatabase_LabelHeader_Text;
            //
            // CardChoice
            //
            CardChoice.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            CardChoice.Controls.Add(PanelOwnServer);
            CardChoice.Controls.Add(LabelBody);
            CardChoice.Controls.Add(LabelStatus);
            CardChoice.Location = new System.Drawing.Point(16, 100);
            CardChoice.Name = "CardChoice";
            CardChoice.Size = new System.Drawing.Size(1208, 540);
            CardChoice.TabIndex = 1;
            CardChoice.Title = Strings.ChooseDatabase_CardChoice_Title;
            //
            // LabelBody — the disclosure text, shared by every choice until one is pressed
            //
            LabelBody.Location = new System.Drawing.Point(24, 56);
            LabelBody.Name = "LabelBody";
            LabelBody.Size = new System.Drawing.Size(1160, 280);
            LabelBody.TabIndex = 0;
            LabelBody.Text = Strings.ChooseDatabase_LabelBody_Text;
            LabelBody.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            LabelBody.Font = new System.Drawing.Font("Segoe UI", 14F);
            LabelBody.ForeColor = System.Drawing.Color.FromArgb(15, 23, 42);
            //
            // PanelOwnServer — the fields for the church's own server
            //
            PanelOwnServer.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            PanelOwnServer.Controls.Add(LabelOwnServer);
            PanelOwnServer.Controls.Add(TextBoxOwnServer);
            PanelOwnServer.Controls.Add(LabelOwnPort);
            PanelOwnServer.Controls.Add(TextBoxOwnPort);
            PanelOwnServer.Controls.Add(LabelOwnDatabase);
            PanelOwnServer.Controls.Add(TextBoxOwnDatabase);
            PanelOwnServer.Controls.Add(LabelOwnUser);
            PanelOwnServer.Controls.Add(TextBoxOwnUser);
            PanelOwnServer.Controls.Add(LabelOwnPassword);
            PanelOwnServer.Controls.Add(TextBoxOwnPassword);
            PanelOwnServer.Controls.Add(ButtonTestConnection);
            PanelOwnServer.Controls.Add(ButtonUseServer);
            PanelOwnServer.Location = new System.Drawing.Point(16, 52);
            PanelOwnServer.Name = "PanelOwnServer";
            PanelOwnServer.Size = new System.Drawing.Size(1176, 300);
            PanelOwnServer.TabIndex = 2;
            PanelOwnServer.Visible = false;
            //
            // Field labels and boxes
            //
            LabelOwnServer.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelOwnServer.Location = new System.Drawing.Point(8, 8);
            LabelOwnServer.Name = "LabelOwnServer";
            LabelOwnServer.Size = new System.Drawing.Size(160, 28);
            LabelOwnServer.Text = Strings.ChooseDatabase_LabelOwnServer_Text;
            TextBoxOwnServer.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxOwnServer.Location = new System.Drawing.Point(180, 6);
            TextBoxOwnServer.Name = "TextBoxOwnServer";
            TextBoxOwnServer.Size = new System.Drawing.Size(420, 29);

            LabelOwnPort.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelOwnPort.Location = new System.Drawing.Point(620, 8);
            LabelOwnPort.Name = "LabelOwnPort";
            LabelOwnPort.Size = new System.Drawing.Size(70, 28);
            LabelOwnPort.Text = Strings.ChooseDatabase_LabelOwnPort_Text;
            TextBoxOwnPort.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxOwnPort.Location = new System.Drawing.Point(700, 6);
            TextBoxOwnPort.Name = "TextBoxOwnPort";
            TextBoxOwnPort.Size = new System.Drawing.Size(100, 29);
            TextBoxOwnPort.Text = "3306";

            LabelOwnDatabase.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelOwnDatabase.Location = new System.Drawing.Point(8, 52);
            LabelOwnDatabase.Name = "LabelOwnDatabase";
            LabelOwnDatabase.Size = new System.Drawing.Size(160, 28);
            LabelOwnDatabase.Text = Strings.ChooseDatabase_LabelOwnDatabase_Text;
            TextBoxOwnDatabase.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxOwnDatabase.Location = new System.Drawing.Point(180, 50);
            TextBoxOwnDatabase.Name = "TextBoxOwnDatabase";
            TextBoxOwnDatabase.Size = new System.Drawing.Size(420, 29);

            LabelOwnUser.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelOwnUser.Location = new System.Drawing.Point(8, 96);
            LabelOwnUser.Name = "LabelOwnUser";
            LabelOwnUser.Size = new System.Drawing.Size(160, 28);
            LabelOwnUser.Text = Strings.ChooseDatabase_LabelOwnUser_Text;
            TextBoxOwnUser.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxOwnUser.Location = new System.Drawing.Point(180, 94);
            TextBoxOwnUser.Name = "TextBoxOwnUser";
            TextBoxOwnUser.Size = new System.Drawing.Size(420, 29);

            LabelOwnPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelOwnPassword.Location = new System.Drawing.Point(8, 140);
            LabelOwnPassword.Name = "LabelOwnPassword";
            LabelOwnPassword.Size = new System.Drawing.Size(160, 28);
            LabelOwnPassword.Text = Strings.ChooseDatabase_LabelOwnPassword_Text;
            TextBoxOwnPassword.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxOwnPassword.Location = new System.Drawing.Point(180, 138);
            TextBoxOwnPassword.Name = "TextBoxOwnPassword";
            TextBoxOwnPassword.Size = new System.Drawing.Size(420, 29);
            TextBoxOwnPassword.UseSystemPasswordChar = true;
            //
            // The two connection buttons — test only, or test and use
            //
            ButtonTestConnection.AutoSize = false;
            ButtonTestConnection.CenterText = true;
            ButtonTestConnection.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonTestConnection.IsLight = true;
            ButtonTestConnection.Location = new System.Drawing.Point(180, 196);
            ButtonTestConnection.Name = "ButtonTestConnection";
            ButtonTestConnection.Size = new System.Drawing.Size(220, 48);
            ButtonTestConnection.Text = Strings.ChooseDatabase_ButtonTestConnection_Text;
            ButtonTestConnection.Click += ButtonTestConnection_Click;

            ButtonUseServer.AutoSize = false;
            ButtonUseServer.CenterText = true;
            ButtonUseServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonUseServer.IsPrimary = true;
            ButtonUseServer.Location = new System.Drawing.Point(416, 196);
            ButtonUseServer.Name = "ButtonUseServer";
            ButtonUseServer.Size = new System.Drawing.Size(220, 48);
            ButtonUseServer.Text = Strings.ChooseDatabase_ButtonUseServer_Text;
            ButtonUseServer.Click += ButtonUseServer_Click;
            //
            // LabelStatus — what the last press actually did, or needs doing
            //
            LabelStatus.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 14F);
            LabelStatus.ForeColor = System.Drawing.Color.FromArgb(15, 23, 42);
            LabelStatus.Location = new System.Drawing.Point(24, 468);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(1160, 56);
            LabelStatus.TabIndex = 1;
            LabelStatus.Text = Strings.ChooseDatabase_LabelStatus_Text;
            //
            // BottomBar
            //
            BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonHelp);
            BottomBar.Controls.Add(ButtonInstall);
            BottomBar.Controls.Add(ButtonServer);
            BottomBar.Controls.Add(ButtonHosted);
            BottomBar.Controls.Add(ButtonExit);
            BottomBar.Location = new System.Drawing.Point(0, 656);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new System.Drawing.Size(1240, 80);
            BottomBar.TabIndex = 2;
            //
            // ButtonInstall — Primary until another choice is pressed
            //
            ButtonInstall.AutoSize = false;
            ButtonInstall.CenterText = true;
            ButtonInstall.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonInstall.IsPrimary = true;
            ButtonInstall.Location = new System.Drawing.Point(12, 16);
            ButtonInstall.Name = "ButtonInstall";
            ButtonInstall.Size = new System.Drawing.Size(200, 48);
            ButtonInstall.TabIndex = 0;
            ButtonInstall.Text = Strings.ChooseDatabase_ButtonInstall_Text;
            ButtonInstall.Click += ButtonInstall_Click;
            //
            // ButtonServer
            //
            ButtonServer.AutoSize = false;
            ButtonServer.CenterText = true;
            ButtonServer.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonServer.IsLight = true;
            ButtonServer.Location = new System.Drawing.Point(224, 16);
            ButtonServer.Name = "ButtonServer";
            ButtonServer.Size = new System.Drawing.Size(340, 48);
            ButtonServer.TabIndex = 1;
            ButtonServer.Text = Strings.ChooseDatabase_ButtonServer_Text;
            ButtonServer.Click += ButtonServer_Click;
            //
            // ButtonHosted
            //
            ButtonHosted.AutoSize = false;
            ButtonHosted.CenterText = true;
            ButtonHosted.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonHosted.IsLight = true;
            ButtonHosted.Location = new System.Drawing.Point(576, 16);
            ButtonHosted.Name = "ButtonHosted";
            ButtonHosted.Size = new System.Drawing.Size(340, 48);
            ButtonHosted.TabIndex = 2;
            ButtonHosted.Text = Strings.ChooseDatabase_ButtonHosted_Text;
            ButtonHosted.Click += ButtonHosted_Click;
            //
            // ButtonExit — makes no change
            //
            ButtonExit.AutoSize = false;
            ButtonExit.CenterText = true;
            ButtonExit.DialogResult = DialogResult.Cancel;
            ButtonExit.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonExit.IsLight = true;
            ButtonExit.Location = new System.Drawing.Point(1060, 16);
            ButtonExit.Name = "ButtonExit";
            ButtonExit.Size = new System.Drawing.Size(160, 48);
            ButtonExit.TabIndex = 3;
            ButtonExit.Text = Strings.ChooseDatabase_ButtonExit_Text;
            ButtonExit.Click += ButtonExit_Click;
            //
            // ButtonHelp — Help for the choice itself
            //
            ButtonHelp.AccessibleName = Strings.ChooseDatabase_ButtonHelp_AccessibleName;
            ButtonHelp.AutoSize = false;
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = UI.RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(928, 16);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.TabIndex = 4;
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.ChooseDatabase_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // FormChooseDatabase
            //
            AcceptButton = ButtonInstall;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
            CancelButton = ButtonExit;
            ClientSize = new System.Drawing.Size(1240, 736);
            Controls.Add(HeaderBar);
            Controls.Add(CardChoice);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChooseDatabase";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.ChooseDatabase_Form_Text;
            HeaderBar.ResumeLayout(false);
            PanelOwnServer.ResumeLayout(false);
            PanelOwnServer.PerformLayout();
            CardChoice.ResumeLayout(false);
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
