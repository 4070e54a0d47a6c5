using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormOfferingFunds
    {
        private IContainer components = null;
        private const int ButtonGreen = 0, ButtonAqua = 1, ButtonOrange = 2, ButtonPurple = 3, ButtonRed = 4;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.LabelFundsTitle = new Label();
            this.GridFunds = new DataGridView();
            this.LabelFundName = new Label();
            this.TextBoxFundName = new TextBox();
            this.CheckBoxFundActive = new PrineZo.UI.RockToggle();
            this.ButtonNewFund = new PrineZo.UI.RockPillButton();
            this.ButtonSaveFund = new PrineZo.UI.RockPillButton();
            this.ButtonDeleteFund = new PrineZo.UI.RockPillButton();
            this.ButtonMoveUp = new PrineZo.UI.RockPillButton();
            this.ButtonMoveDown = new PrineZo.UI.RockPillButton();
            this.LabelFundsHint = new Label();
            this.ButtonGivingLink = new PrineZo.UI.RockPillButton();
            this.ButtonFundsHelp = new PrineZo.UI.RockPillButton();
            this.ButtonFundsClose = new PrineZo.UI.RockPillButton();
            ((ISupportInitialize)(this.GridFunds)).BeginInit();
            this.SuspendLayout();
            // LabelFundsTitle
            this.LabelFundsTitle.Font = new Font("Segoe UI", 22F, FontStyle.Bold);
            this.LabelFundsTitle.Location = new Point(16, 12);
            this.LabelFundsTitle.Name = "LabelFundsTitle";
            this.LabelFundsTitle.Visible = false;
            this.LabelFundsTitle.Size = new Size(400, 40);
            this.LabelFundsTitle.Text = Strings.OfferingFunds_LabelFundsTitle_Text;
            // GridFunds
            GridFunds.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            GridFunds.ColumnHeadersHeight = 44;
            GridFunds.EnableHeadersVisualStyles = false;
            this.GridFunds.Location = new Point(16, 12);
            this.GridFunds.Name = "GridFunds";
            GridFunds.BackgroundColor = UI.RockTheme.Page;
            this.GridFunds.Size = new Size(820, 300);
            this.GridFunds.TabIndex = 1;
            this.GridFunds.SelectionChanged += new System.EventHandler(this.GridFunds_SelectionChanged);
            // LabelFundName
            this.LabelFundName.Font = new Font("Segoe UI", 14F);
            this.LabelFundName.Location = new Point(16, 328);
            this.LabelFundName.Name = "LabelFundName";
            this.LabelFundName.Size = new Size(80, 28);
            this.LabelFundName.Text = Strings.OfferingFunds_LabelFundName_Text;
            // TextBoxFundName
            this.TextBoxFundName.Font = new Font("Segoe UI", 16F);
            this.TextBoxFundName.Location = new Point(100, 324);
            this.TextBoxFundName.MaxLength = 100;
            this.TextBoxFundName.Name = "TextBoxFundName";
            this.TextBoxFundName.Size = new Size(420, 36);
            // CheckBoxFundActive
            this.CheckBoxFundActive.Checked = true;
            this.CheckBoxFundActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CheckBoxFundActive.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CheckBoxFundActive.Location = new Point(540, 312);
            this.CheckBoxFundActive.Name = "CheckBoxFundActive";
            this.CheckBoxFundActive.Size = new Size(220, 56);
            this.CheckBoxFundActive.Text = Strings.OfferingFunds_CheckBoxFundActive_Text;
            // ButtonNewFund (Aqua)
            ConfigureFundButton(ButtonNewFund, "New", 16, 424, ButtonAqua);
            this.ButtonNewFund.Click += new System.EventHandler(this.ButtonNewFund_Click);
            // ButtonSaveFund (Green)
            ConfigureFundButton(ButtonSaveFund, "Save", 188, 424, ButtonGreen);
            this.ButtonSaveFund.Click += new System.EventHandler(this.ButtonSaveFund_Click);
            // ButtonDeleteFund (Red)
            ConfigureFundButton(ButtonDeleteFund, "Delete", 360, 424, ButtonRed);
            this.ButtonDeleteFund.IsPrimary = false;
            this.ButtonDeleteFund.IsLight = false;
            this.ButtonDeleteFund.IsDanger = true;
            this.ButtonDeleteFund.ForeColor = UI.RockTheme.Danger;
            this.ButtonDeleteFund.Click += new System.EventHandler(this.ButtonDeleteFund_Click);
            // ButtonMoveUp (Purple)
            ConfigureFundButton(ButtonMoveUp, "Move Up", 532, 424, ButtonPurple);
            this.ButtonMoveUp.Click += new System.EventHandler(this.ButtonMoveUp_Click);
            // ButtonMoveDown (Orange)
            ConfigureFundButton(ButtonMoveDown, "Move Down", 704, 424, ButtonOrange);
            this.ButtonMoveDown.Click += new System.EventHandler(this.ButtonMoveDown_Click);
            // LabelFundsHint
            this.LabelFundsHint.AutoSize = false;
            this.LabelFundsHint.Font = new Font("Segoe UI", 12F);
            this.LabelFundsHint.Location = new Point(16, 484);
            this.LabelFundsHint.Name = "LabelFundsHint";
            this.LabelFundsHint.Size = new Size(820, 48);
            this.LabelFundsHint.Text = Strings.OfferingFunds_LabelFundsHint_Text;
            // ButtonGivingLink
            this.ButtonGivingLink.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonGivingLink.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonGivingLink.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonGivingLink.ForeColor = UI.RockTheme.Header;
            this.ButtonGivingLink.Location = new Point(16, 12);
            this.ButtonGivingLink.Name = "ButtonGivingLink";
            this.ButtonGivingLink.CenterText = true;
            this.ButtonGivingLink.IsLight = true;
            this.ButtonGivingLink.Size = new Size(200, 48);
            this.ButtonGivingLink.Text = Strings.GivingLink_ButtonOpen_Text;
            this.ButtonGivingLink.UseVisualStyleBackColor = false;
            this.ButtonGivingLink.Click += new System.EventHandler(this.ButtonGivingLink_Click);
            // ButtonFundsHelp
            this.ButtonFundsHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonFundsHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonFundsHelp.Location = new Point(528, 12);
            this.ButtonFundsHelp.Name = "ButtonFundsHelp";
            this.ButtonFundsHelp.CenterText = true;
            this.ButtonFundsHelp.IsDanger = true; this.ButtonFundsHelp.ForeColor = UI.RockTheme.Danger;
            this.ButtonFundsHelp.AccessibleName = Strings.OfferingFunds_ButtonFundsHelp_AccessibleName;
            this.ButtonFundsHelp.TabStop = false;
            this.ButtonFundsHelp.Text = Strings.OfferingFunds_ButtonFundsHelp_Text;
            this.ButtonFundsHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonFundsHelp.Size = new Size(120, 48);
            this.ButtonFundsHelp.UseVisualStyleBackColor = false;
            this.ButtonFundsHelp.Click += new System.EventHandler(this.ButtonFundsHelp_Click);
            // ButtonFundsClose
            this.ButtonFundsClose.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonFundsClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonFundsClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonFundsClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonFundsClose.ForeColor = System.Drawing.Color.White;
            this.ButtonFundsClose.Location = new Point(660, 12);
            this.ButtonFundsClose.Name = "ButtonFundsClose";
            this.ButtonFundsClose.CenterText = true;
            this.ButtonFundsClose.IsLight = true;
            this.ButtonFundsClose.ForeColor = UI.RockTheme.Header;
            this.ButtonFundsClose.Size = new Size(200, 48);
            this.ButtonFundsClose.Text = Strings.OfferingFunds_ButtonFundsClose_Text;
            this.ButtonFundsClose.UseVisualStyleBackColor = false;
            // RockHeaderBar
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            RockHeaderBar.BackColor = UI.RockTheme.Header; RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top; RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(876, 64);
            RockHeaderBar.TabIndex = 0;
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.OfferingFunds_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(590, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.OfferingFunds_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            PanelBody.BackColor = UI.RockTheme.Page; PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(876, 578);
            PanelBody.TabIndex = 1;
            RockBottomBar.BackColor = UI.RockTheme.Header; RockBottomBar.Dock = DockStyle.Bottom; RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 642);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonGivingLink);
            RockBottomBar.Controls.Add(ButtonFundsClose);
            RockBottomBar.Controls.Add(ButtonFundsHelp);
            RockBottomBar.Size = new Size(876, 72);
            RockBottomBar.TabIndex = 2;
            // FormOfferingFunds
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = UI.RockTheme.Page;
            this.ClientSize = new Size(876, 714);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.CancelButton = this.ButtonFundsClose;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            PanelBody.Controls.Add(LabelFundsTitle);
            this.PanelBody.Controls.Add(this.GridFunds);
            this.PanelBody.Controls.Add(this.LabelFundName);
            this.PanelBody.Controls.Add(this.TextBoxFundName);
            this.PanelBody.Controls.Add(this.CheckBoxFundActive);
            this.PanelBody.Controls.Add(this.ButtonNewFund);
            this.PanelBody.Controls.Add(this.ButtonSaveFund);
            this.PanelBody.Controls.Add(this.ButtonDeleteFund);
            this.PanelBody.Controls.Add(this.ButtonMoveUp);
            this.PanelBody.Controls.Add(this.ButtonMoveDown);
            this.PanelBody.Controls.Add(this.LabelFundsHint);
            this.Controls.Add(PanelBody);
            this.Controls.Add(RockBottomBar);
            this.Controls.Add(RockHeaderBar);
            this.ActiveControl = this.TextBoxFundName;
            this.Name = "FormOfferingFunds";
            this.Text = Strings.OfferingFunds_Form_Text;
            ((ISupportInitialize)(this.GridFunds)).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void ConfigureFundButton(PrineZo.UI.RockPillButton button, string text, int left, int top, int color)
        {
            button.BackColor = System.Drawing.Color.WhiteSmoke;
            button.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            button.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            button.Location = new Point(left, top);
            button.Size = new Size(160, 48);
            button.Text = text;
            button.CenterText = true;
            button.IsPrimary = color == ButtonGreen;
            button.IsLight = color != ButtonGreen;
            button.ForeColor = color == ButtonGreen ? System.Drawing.Color.White : UI.RockTheme.Header;
            button.UseVisualStyleBackColor = false;
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar; private Label LabelBrand; private Label LabelPageTitle;
        private Panel PanelBody; private PrineZo.UI.RockBottomBar RockBottomBar;
        private Label LabelFundsTitle; private DataGridView GridFunds; private Label LabelFundName; private TextBox TextBoxFundName; private CheckBox CheckBoxFundActive; private PrineZo.UI.RockPillButton ButtonNewFund; private PrineZo.UI.RockPillButton ButtonSaveFund; private PrineZo.UI.RockPillButton ButtonDeleteFund; private PrineZo.UI.RockPillButton ButtonMoveUp; private PrineZo.UI.RockPillButton ButtonMoveDown; private Label LabelFundsHint; private PrineZo.UI.RockPillButton ButtonGivingLink; private PrineZo.UI.RockPillButton ButtonFundsHelp; private PrineZo.UI.RockPillButton ButtonFundsClose;
    }
}
