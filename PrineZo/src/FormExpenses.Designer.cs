using System.ComponentModel;
using PrineZo.HelpForms;

namespace PrineZo
{
    partial class FormExpenses
    {
        #region Generated code

        private IContainer components = null;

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
            RockBottomBar = new UI.RockBottomBar();
            LabelExpensesTitle = new System.Windows.Forms.Label();
            LabelAccess = new System.Windows.Forms.Label();
            ToggleShowRequests = new UI.RockToggle();
            ToggleShowBudget = new UI.RockToggle();
            LabelFrom = new System.Windows.Forms.Label();
            DateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            LabelTo = new System.Windows.Forms.Label();
            DateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            LabelAccount = new System.Windows.Forms.Label();
            ComboAccount = new System.Windows.Forms.ComboBox();
            ButtonNew = new UI.RockPillButton();
            ButtonOpen = new UI.RockPillButton();
            ButtonDelete = new UI.RockPillButton();
            ButtonPrint = new UI.RockPillButton();
            ButtonEmail = new UI.RockPillButton();
            ButtonApprove = new UI.RockPillButton();
            ButtonSendBack = new UI.RockPillButton();
            ButtonReference = new UI.RockPillButton();
            ButtonAccounts = new UI.RockPillButton();
            ButtonExport = new UI.RockPillButton();
            ButtonEnterBenevolence = new UI.RockPillButton();
            ButtonAidLog = new UI.RockPillButton();
            ButtonBenevolenceSettings = new UI.RockPillButton();
            ButtonBenevolenceApproval = new UI.RockPillButton();
            GridRequests = new System.Windows.Forms.DataGridView();
            LabelReference = new System.Windows.Forms.Label();
            ButtonExpensesHelp = new UI.RockPillButton();
            ButtonExpensesClose = new UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(GridRequests)).BeginInit();
            SuspendLayout();
            //
            // LabelExpensesTitle
            //
            LabelExpensesTitle.Font = new System.Drawing.Font("Segoe UI", 28F, System.Drawing.FontStyle.Bold);
            LabelExpensesTitle.Location = new System.Drawing.Point(24, 12);
            LabelExpensesTitle.Name = "LabelExpensesTitle";
            LabelExpensesTitle.Visible = false;  // the header bar carries the title
            LabelExpensesTitle.Size = new System.Drawing.Size(400, 48);
            LabelExpensesTitle.Text = Strings.Expenses_LabelExpensesTitle_Text;
            //
            // LabelAccess
            //
            LabelAccess.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelAccess.Location = new System.Drawing.Point(24, 12);
            LabelAccess.Name = "LabelAccess";
            LabelAccess.Size = new System.Drawing.Size(720, 40);
            //
            // ToggleShowRequests / ToggleShowBudget
            //
            // The view-mode pair. It shows only to anyone holding at least
            // one budget permission.
            //
            ToggleShowRequests.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            ToggleShowRequests.Location = new System.Drawing.Point(760, 8);
            ToggleShowRequests.Name = "ToggleShowRequests";
            ToggleShowRequests.Size = new System.Drawing.Size(200, 48);
            ToggleShowRequests.Text = Strings.Get("Expenses_ToggleShowRequests_Text");
            //
            // ToggleShowBudget
            //
            ToggleShowBudget.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            ToggleShowBudget.Location = new System.Drawing.Point(970, 8);
            ToggleShowBudget.Name = "ToggleShowBudget";
            ToggleShowBudget.Size = new System.Drawing.Size(190, 48);
            ToggleShowBudget.Text = Strings.Get("Expenses_ToggleShowBudget_Text");
            ToggleShowBudget.Visible = false;
            //
            // LabelFrom
            //
            LabelFrom.Font = new System.Drawing.Font("Segoe UI", 16F);
            LabelFrom.Location = new System.Drawing.Point(24, 62);
            LabelFrom.Name = "LabelFrom";
            LabelFrom.Size = new System.Drawing.Size(70, 32);
            LabelFrom.Text = Strings.Expenses_LabelFrom_Text;
            //
            // DateTimePickerFrom
            //
            DateTimePickerFrom.Font = new System.Drawing.Font("Segoe UI", 14F);
            DateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DateTimePickerFrom.Location = new System.Drawing.Point(100, 60);
            DateTimePickerFrom.Name = "DateTimePickerFrom";
            DateTimePickerFrom.Size = new System.Drawing.Size(160, 33);
            DateTimePickerFrom.ValueChanged += DateTimePickerFrom_ValueChanged;
            //
            // LabelTo
            //
            LabelTo.Font = new System.Drawing.Font("Segoe UI", 16F);
            LabelTo.Location = new System.Drawing.Point(276, 62);
            LabelTo.Name = "LabelTo";
            LabelTo.Size = new System.Drawing.Size(40, 32);
            LabelTo.Text = Strings.Expenses_LabelTo_Text;
            //
            // DateTimePickerTo
            //
            DateTimePickerTo.Font = new System.Drawing.Font("Segoe UI", 14F);
            DateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            DateTimePickerTo.Location = new System.Drawing.Point(322, 60);
            DateTimePickerTo.Name = "DateTimePickerTo";
            DateTimePickerTo.Size = new System.Drawing.Size(160, 33);
            DateTimePickerTo.ValueChanged += DateTimePickerTo_ValueChanged;
            //
            // LabelAccount
            //
            LabelAccount.Font = new System.Drawing.Font("Segoe UI", 16F);
            LabelAccount.Location = new System.Drawing.Point(500, 62);
            LabelAccount.Name = "LabelAccount";
            LabelAccount.Size = new System.Drawing.Size(100, 32);
            LabelAccount.Text = Strings.Expenses_LabelAccount_Text;
            //
            // ComboAccount
            //
            ComboAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboAccount.Font = new System.Drawing.Font("Segoe UI", 14F);
            ComboAccount.Location = new System.Drawing.Point(610, 60);
            ComboAccount.Name = "ComboAccount";
            ComboAccount.Size = new System.Drawing.Size(540, 33);
            ComboAccount.SelectedIndexChanged += ComboAccount_SelectedIndexChanged;
            //
            // Button New
            //
            ConfigureActionButton(ButtonNew, "New Request", 24, 120, ButtonGreen);
            ButtonNew.Click += ButtonNew_Click;

            ConfigureActionButton(ButtonOpen, "Open", 250, 120, ButtonAqua);
            ButtonOpen.Click += ButtonOpen_Click;

            ConfigureActionButton(ButtonDelete, "Delete", 476, 120, ButtonOrange);
            ButtonDelete.IsPrimary = false;
            ButtonDelete.IsLight = false;
            ButtonDelete.IsDanger = true;
            ButtonDelete.ForeColor = UI.RockTheme.Danger;
            ButtonDelete.Click += ButtonDelete_Click;

            ConfigureActionButton(ButtonPrint, "Print", 702, 120, ButtonPurple);
            ButtonPrint.Click += ButtonPrint_Click;

            ConfigureActionButton(ButtonEmail, "Email", 928, 120, ButtonRed);
            ButtonEmail.Click += ButtonEmail_Click;

            ConfigureActionButton(ButtonApprove, "Approve", 24, 190, ButtonGreen);
            ButtonApprove.Click += ButtonApprove_Click;

            ConfigureActionButton(ButtonSendBack, "Send Back", 250, 190, ButtonOrange);
            ButtonSendBack.Click += ButtonSendBack_Click;

            ConfigureActionButton(ButtonReference, "Reference", 476, 190, ButtonAqua);
            ButtonReference.Click += ButtonReference_Click;

            ConfigureActionButton(ButtonAccounts, "Accounts", 702, 190, ButtonPurple);
            ButtonAccounts.Click += ButtonAccounts_Click;

            ConfigureActionButton(ButtonExport, "Export CSV", 928, 190, ButtonRed);
            ButtonExport.Click += ButtonExport_Click;

            ButtonEnterBenevolence.CenterText = true;
            ButtonEnterBenevolence.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonEnterBenevolence.ForeColor = UI.RockTheme.Header;
            ButtonEnterBenevolence.IsLight = true;
            ButtonEnterBenevolence.Location = new System.Drawing.Point(24, 258);
            ButtonEnterBenevolence.Name = "ButtonEnterBenevolence";
            ButtonEnterBenevolence.Size = new System.Drawing.Size(360, 48);
            ButtonEnterBenevolence.Text = Strings.Expenses_ButtonEnterBenevolence_Text;
            ButtonEnterBenevolence.Visible = false;
            ButtonEnterBenevolence.Click += ButtonEnterBenevolence_Click;

            ButtonAidLog.CenterText = true;
            ButtonAidLog.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonAidLog.ForeColor = UI.RockTheme.Header;
            ButtonAidLog.IsLight = true;
            ButtonAidLog.Location = new System.Drawing.Point(400, 258);
            ButtonAidLog.Name = "ButtonAidLog";
            ButtonAidLog.Size = new System.Drawing.Size(360, 48);
            ButtonAidLog.Text = Strings.Expenses_ButtonAidLog_Text;
            ButtonAidLog.Visible = false;
            ButtonAidLog.Click += ButtonAidLog_Click;

            ButtonBenevolenceSettings.CenterText = true;
            ButtonBenevolenceSettings.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonBenevolenceSettings.ForeColor = UI.RockTheme.Header;
            ButtonBenevolenceSettings.IsLight = true;
            ButtonBenevolenceSettings.Location = new System.Drawing.Point(776, 258);
            ButtonBenevolenceSettings.Name = "ButtonBenevolenceSettings";
            ButtonBenevolenceSettings.Size = new System.Drawing.Size(380, 48);
            ButtonBenevolenceSettings.Text = Strings.Expenses_ButtonBenevolenceSettings_Text;
            ButtonBenevolenceSettings.Visible = false;
            ButtonBenevolenceSettings.Click += ButtonBenevolenceSettings_Click;

            ButtonBenevolenceApproval.CenterText = true;
            ButtonBenevolenceApproval.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonBenevolenceApproval.ForeColor = UI.RockTheme.Header;
            ButtonBenevolenceApproval.IsLight = true;
            ButtonBenevolenceApproval.Location = new System.Drawing.Point(24, 318);
            ButtonBenevolenceApproval.Name = "ButtonBenevolenceApproval";
            ButtonBenevolenceApproval.Size = new System.Drawing.Size(560, 48);
            ButtonBenevolenceApproval.Text = Strings.Expenses_ButtonBenevolenceApproval_Text;
            ButtonBenevolenceApproval.Visible = false;
            ButtonBenevolenceApproval.Click += ButtonBenevolenceApproval_Click;
            //
            // GridRequests
            //
            GridRequests.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            GridRequests.ColumnHeadersHeight = 44;
            GridRequests.EnableHeadersVisualStyles = false;
            GridRequests.Location = new System.Drawing.Point(24, 378);
            GridRequests.Name = "GridRequests";
            GridRequests.BackgroundColor = UI.RockTheme.Page;
            GridRequests.Size = new System.Drawing.Size(1132, 270);
            GridRequests.TabIndex = 20;
            GridRequests.SelectionChanged += GridRequests_SelectionChanged;
            GridRequests.CellDoubleClick += GridRequests_CellDoubleClick;
            //
            // LabelReference
            //
            LabelReference.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelReference.Location = new System.Drawing.Point(160, 658);
            LabelReference.Name = "LabelReference";
            LabelReference.Size = new System.Drawing.Size(780, 28);
            //
            // Button Help
            //
            ButtonExpensesHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonExpensesHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonExpensesHelp.Location = new System.Drawing.Point(832, 12);
            ButtonExpensesHelp.Name = "ButtonExpensesHelp";
            ButtonExpensesHelp.CenterText = true;
            ButtonExpensesHelp.IsDanger = true;
            ButtonExpensesHelp.ForeColor = UI.RockTheme.Danger;
            ButtonExpensesHelp.AccessibleName = Strings.Expenses_ButtonExpensesHelp_AccessibleName;
            ButtonExpensesHelp.TabStop = false;
            ButtonExpensesHelp.Text = Strings.Expenses_ButtonExpensesHelp_Text;
            ButtonExpensesHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonExpensesHelp.Size = new System.Drawing.Size(120, 48);
            ButtonExpensesHelp.UseVisualStyleBackColor = false;
            ButtonExpensesHelp.Click += ButtonExpensesHelp_Click;
            //
            // Button Close
            //
            ButtonExpensesClose.BackColor = System.Drawing.Color.WhiteSmoke;
            ButtonExpensesClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonExpensesClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonExpensesClose.ForeColor = System.Drawing.Color.White;
            ButtonExpensesClose.Location = new System.Drawing.Point(964, 12);
            ButtonExpensesClose.Name = "ButtonExpensesClose";
            ButtonExpensesClose.CenterText = true;
            ButtonExpensesClose.IsLight = true;
            ButtonExpensesClose.ForeColor = UI.RockTheme.Header;
            ButtonExpensesClose.Size = new System.Drawing.Size(200, 48);
            ButtonExpensesClose.Text = Strings.Expenses_ButtonExpensesClose_Text;
            ButtonExpensesClose.UseVisualStyleBackColor = false;
            ButtonExpensesClose.Click += ButtonExpensesClose_Click;
            //
            // RockHeaderBar - the form's top bar (brand left, title right).
            //
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();

            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();

            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1180, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Expenses_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(910, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Expenses_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new System.Drawing.Size(1180, 748);
            PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 812);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonExpensesClose);
            RockBottomBar.Controls.Add(ButtonExpensesHelp);
            RockBottomBar.Size = new System.Drawing.Size(1180, 72);
            RockBottomBar.TabIndex = 2;
            //
            // FormExpenses
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            ClientSize = new System.Drawing.Size(1180, 884);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            TopMost = true;
            PanelBody.Controls.Add(LabelExpensesTitle);
            PanelBody.Controls.Add(LabelAccess);
            // ToggleShowRequests / ToggleShowBudget sit on the body, right
            // under the title bar.
            PanelBody.Controls.Add(ToggleShowRequests);
            PanelBody.Controls.Add(ToggleShowBudget);
            PanelBody.Controls.Add(LabelFrom);
            PanelBody.Controls.Add(DateTimePickerFrom);
            PanelBody.Controls.Add(LabelTo);
            PanelBody.Controls.Add(DateTimePickerTo);
            PanelBody.Controls.Add(LabelAccount);
            PanelBody.Controls.Add(ComboAccount);
            PanelBody.Controls.Add(ButtonNew);
            PanelBody.Controls.Add(ButtonOpen);
            PanelBody.Controls.Add(ButtonDelete);
            PanelBody.Controls.Add(ButtonPrint);
            PanelBody.Controls.Add(ButtonEmail);
            PanelBody.Controls.Add(ButtonApprove);
            PanelBody.Controls.Add(ButtonSendBack);
            PanelBody.Controls.Add(ButtonReference);
            PanelBody.Controls.Add(ButtonAccounts);
            PanelBody.Controls.Add(ButtonExport);
            PanelBody.Controls.Add(ButtonEnterBenevolence);
            PanelBody.Controls.Add(ButtonAidLog);
            PanelBody.Controls.Add(ButtonBenevolenceSettings);
            PanelBody.Controls.Add(ButtonBenevolenceApproval);
            PanelBody.Controls.Add(GridRequests);
            PanelBody.Controls.Add(LabelReference);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = DateTimePickerFrom;
            Name = "FormExpenses";
            Text = Strings.Expenses_Form_Text;
            ((System.ComponentModel.ISupportInitialize)(GridRequests)).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.PerformLayout();
            ResumeLayout(false);
        }

        private static void ConfigureActionButton(UI.RockPillButton button, string text, int left, int top, int color)
        {
            button.BackColor = System.Drawing.Color.WhiteSmoke;
            button.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            button.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            button.Location = new System.Drawing.Point(left, top);
            button.Size = new System.Drawing.Size(200, 48);
            button.Text = text;
            button.CenterText = true;
            button.IsPrimary = color == ButtonGreen;
            button.IsLight = color != ButtonGreen;
            button.ForeColor = color == ButtonGreen ? System.Drawing.Color.White : UI.RockTheme.Header;
            button.UseVisualStyleBackColor = false;
        }

        private System.Windows.Forms.Label LabelExpensesTitle;
        private System.Windows.Forms.Label LabelAccess;
        private UI.RockToggle ToggleShowRequests;
        private UI.RockToggle ToggleShowBudget;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.DateTimePicker DateTimePickerFrom;
        private System.Windows.Forms.Label LabelTo;
        private System.Windows.Forms.DateTimePicker DateTimePickerTo;
        private System.Windows.Forms.Label LabelAccount;
        private System.Windows.Forms.ComboBox ComboAccount;
        private UI.RockPillButton ButtonNew;
        private UI.RockPillButton ButtonOpen;
        private UI.RockPillButton ButtonDelete;
        private UI.RockPillButton ButtonPrint;
        private UI.RockPillButton ButtonEmail;
        private UI.RockPillButton ButtonApprove;
        private UI.RockPillButton ButtonSendBack;
        private UI.RockPillButton ButtonReference;
        private UI.RockPillButton ButtonAccounts;
        private UI.RockPillButton ButtonExport;
        private UI.RockPillButton ButtonEnterBenevolence;
        private UI.RockPillButton ButtonAidLog;
        private UI.RockPillButton ButtonBenevolenceSettings;
        private UI.RockPillButton ButtonBenevolenceApproval;
        private System.Windows.Forms.DataGridView GridRequests;
        private System.Windows.Forms.Label LabelReference;
        private UI.RockPillButton ButtonExpensesHelp;
        private UI.RockPillButton ButtonExpensesClose;
        private UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private UI.RockBottomBar RockBottomBar;

        #endregion
    }
}
