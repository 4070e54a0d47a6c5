using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormGivingDrives
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            LabelDrives = new System.Windows.Forms.Label();
            ListBoxCampaigns = new System.Windows.Forms.ListBox();
            ButtonNew = new PrineZo.UI.RockPillButton();
            LabelName = new System.Windows.Forms.Label();
            TextBoxName = new System.Windows.Forms.TextBox();
            LabelFund = new System.Windows.Forms.Label();
            ComboBoxFund = new System.Windows.Forms.ComboBox();
            LabelGoal = new System.Windows.Forms.Label();
            TextBoxGoal = new System.Windows.Forms.TextBox();
            LabelStart = new System.Windows.Forms.Label();
            DateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            LabelEnd = new System.Windows.Forms.Label();
            DateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
            TogglePublished = new PrineZo.UI.RockToggle();
            ToggleProgress = new PrineZo.UI.RockToggle();
            ButtonSave = new PrineZo.UI.RockPillButton();
            LabelTotals = new System.Windows.Forms.Label();
            GridPledges = new System.Windows.Forms.DataGridView();
            LabelAmount = new System.Windows.Forms.Label();
            TextBoxAmount = new System.Windows.Forms.TextBox();
            LabelFrequency = new System.Windows.Forms.Label();
            ComboBoxFrequency = new System.Windows.Forms.ComboBox();
            LabelStartsOn = new System.Windows.Forms.Label();
            DateTimePickerStartsOn = new System.Windows.Forms.DateTimePicker();
            ButtonPledge = new PrineZo.UI.RockPillButton();
            ButtonCancelPledge = new PrineZo.UI.RockPillButton();
            LabelAccess = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)GridPledges).BeginInit();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // ButtonHelp
            // 
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(16, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Get("GivingDrives_ButtonHelp_Text");
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(1064, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.Get("GivingDrives_ButtonClose_Text");
            ButtonClose.Click += ButtonClose_Click;
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1240, 64);
            // 
            // LabelBrand
            // 
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Get("GivingDrives_LabelBrand_Text");
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(970, 36);
            LabelPageTitle.Text = Strings.Get("GivingDrives_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(LabelDrives);
            PanelBody.Controls.Add(ListBoxCampaigns);
            PanelBody.Controls.Add(ButtonNew);
            PanelBody.Controls.Add(LabelName);
            PanelBody.Controls.Add(TextBoxName);
            PanelBody.Controls.Add(LabelFund);
            PanelBody.Controls.Add(ComboBoxFund);
            PanelBody.Controls.Add(LabelGoal);
            PanelBody.Controls.Add(TextBoxGoal);
            PanelBody.Controls.Add(LabelStart);
            PanelBody.Controls.Add(DateTimePickerStart);
            PanelBody.Controls.Add(LabelEnd);
            PanelBody.Controls.Add(DateTimePickerEnd);
            PanelBody.Controls.Add(TogglePublished);
            PanelBody.Controls.Add(ToggleProgress);
            PanelBody.Controls.Add(ButtonSave);
            PanelBody.Controls.Add(LabelTotals);
            PanelBody.Controls.Add(GridPledges);
            PanelBody.Controls.Add(LabelAmount);
            PanelBody.Controls.Add(TextBoxAmount);
            PanelBody.Controls.Add(LabelFrequency);
            PanelBody.Controls.Add(ComboBoxFrequency);
            PanelBody.Controls.Add(LabelStartsOn);
            PanelBody.Controls.Add(DateTimePickerStartsOn);
            PanelBody.Controls.Add(ButtonPledge);
            PanelBody.Controls.Add(ButtonCancelPledge);
            PanelBody.Controls.Add(LabelAccess);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1240, 804);
            // 
            // LabelDrives
            // 
            LabelDrives.Font = new Font("Segoe UI", 14F);
            LabelDrives.Location = new Point(16, 8);
            LabelDrives.Name = "LabelDrives";
            LabelDrives.Size = new Size(280, 28);
            LabelDrives.Text = Strings.Get("GivingDrives_Form_Text");
            // 
            // ListBoxCampaigns
            // 
            ListBoxCampaigns.Font = new Font("Segoe UI", 14F);
            ListBoxCampaigns.IntegralHeight = false;
            ListBoxCampaigns.Location = new Point(16, 40);
            ListBoxCampaigns.Name = "ListBoxCampaigns";
            ListBoxCampaigns.Size = new Size(280, 250);
            ListBoxCampaigns.SelectedIndexChanged += ListBoxCampaigns_SelectedIndexChanged;
            // 
            // ButtonNew
            // 
            ButtonNew.CenterText = true;
            ButtonNew.Font = new Font("Segoe UI Semibold", 15F);
            ButtonNew.IsLight = true;
            ButtonNew.Location = new Point(16, 302);
            ButtonNew.Name = "ButtonNew";
            ButtonNew.Size = new Size(280, 48);
            ButtonNew.Text = Strings.Get("GivingDrives_ButtonNew_Text");
            ButtonNew.Click += ButtonNew_Click;
            // 
            // LabelName
            // 
            LabelName.Font = new Font("Segoe UI", 14F);
            LabelName.Location = new Point(312, 8);
            LabelName.Name = "LabelName";
            LabelName.Size = new Size(390, 28);
            LabelName.Text = Strings.Get("GivingDrives_LabelName_Text");
            // 
            // TextBoxName
            // 
            TextBoxName.Font = new Font("Segoe UI", 14F);
            TextBoxName.Location = new Point(312, 36);
            TextBoxName.Name = "TextBoxName";
            TextBoxName.Size = new Size(390, 32);
            // 
            // LabelFund
            // 
            LabelFund.Font = new Font("Segoe UI", 14F);
            LabelFund.Location = new Point(718, 8);
            LabelFund.Name = "LabelFund";
            LabelFund.Size = new Size(490, 28);
            LabelFund.Text = Strings.Get("GivingDrives_LabelFund_Text");
            //
            // ComboBoxFund
            //
            ComboBoxFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFund.Font = new Font("Segoe UI", 14F);
            ComboBoxFund.Location = new Point(718, 36);
            ComboBoxFund.Name = "ComboBoxFund";
            ComboBoxFund.Size = new Size(490, 33);
            // 
            // LabelGoal
            // 
            LabelGoal.Font = new Font("Segoe UI", 14F);
            LabelGoal.Location = new Point(312, 80);
            LabelGoal.Name = "LabelGoal";
            LabelGoal.Size = new Size(200, 28);
            LabelGoal.Text = Strings.Get("GivingDrives_LabelGoal_Text");
            // 
            // TextBoxGoal
            // 
            TextBoxGoal.Font = new Font("Segoe UI", 14F);
            TextBoxGoal.Location = new Point(312, 108);
            TextBoxGoal.Name = "TextBoxGoal";
            TextBoxGoal.Size = new Size(180, 32);
            // 
            // LabelStart
            // 
            LabelStart.Font = new Font("Segoe UI", 14F);
            LabelStart.Location = new Point(510, 80);
            LabelStart.Name = "LabelStart";
            LabelStart.Size = new Size(180, 28);
            LabelStart.Text = Strings.Get("GivingDrives_LabelStart_Text");
            // 
            // DateTimePickerStart
            //
            DateTimePickerStart.Font = new Font("Segoe UI", 14F);
            DateTimePickerStart.Format = DateTimePickerFormat.Short;
            DateTimePickerStart.Location = new Point(510, 108);
            DateTimePickerStart.Name = "DateTimePickerStart";
            DateTimePickerStart.Size = new Size(180, 32);
            // 
            // LabelEnd
            // 
            LabelEnd.Font = new Font("Segoe UI", 14F);
            LabelEnd.Location = new Point(708, 80);
            LabelEnd.Name = "LabelEnd";
            LabelEnd.Size = new Size(180, 28);
            LabelEnd.Text = Strings.Get("GivingDrives_LabelEnd_Text");
            // 
            // DateTimePickerEnd
            //
            DateTimePickerEnd.Font = new Font("Segoe UI", 14F);
            DateTimePickerEnd.Format = DateTimePickerFormat.Short;
            DateTimePickerEnd.Location = new Point(708, 108);
            DateTimePickerEnd.Name = "DateTimePickerEnd";
            DateTimePickerEnd.Size = new Size(180, 32);
            // 
            // TogglePublished
            // 
            TogglePublished.Font = new Font("Segoe UI Semibold", 16F);
            TogglePublished.Location = new Point(312, 156);
            TogglePublished.Name = "TogglePublished";
            TogglePublished.Size = new Size(420, 48);
            TogglePublished.Text = Strings.Get("GivingDrives_TogglePublished_Text");
            // 
            // ToggleProgress
            // 
            ToggleProgress.Font = new Font("Segoe UI Semibold", 16F);
            ToggleProgress.Location = new Point(750, 156);
            ToggleProgress.Name = "ToggleProgress";
            ToggleProgress.Size = new Size(458, 48);
            ToggleProgress.Text = Strings.Get("GivingDrives_ToggleProgress_Text");
            // 
            // ButtonSave
            // 
            ButtonSave.CenterText = true;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F);
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new Point(312, 216);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(220, 48);
            ButtonSave.Text = Strings.Get("GivingDrives_ButtonSave_Text");
            ButtonSave.Click += ButtonSave_Click;
            // 
            // LabelTotals
            // 
            LabelTotals.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            LabelTotals.Location = new Point(548, 224);
            LabelTotals.Name = "LabelTotals";
            LabelTotals.Size = new Size(660, 36);
            LabelTotals.Text = Strings.Get("GivingDrives_SelectDrive");
            // 
            // GridPledges
            // 
            GridPledges.AllowUserToAddRows = false;
            GridPledges.AllowUserToDeleteRows = false;
            GridPledges.BackgroundColor = PrineZo.UI.RockTheme.Page;
            GridPledges.ColumnHeadersHeight = 44;
            GridPledges.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            GridPledges.Location = new Point(16, 360);
            GridPledges.Name = "GridPledges";
            GridPledges.ReadOnly = true;
            GridPledges.RowHeadersVisible = false;
            GridPledges.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridPledges.Size = new Size(1208, 220);
            GridPledges.MultiSelect = false;
            // 
            // LabelAmount
            // 
            LabelAmount.Font = new Font("Segoe UI", 14F);
            LabelAmount.Location = new Point(560, 592);
            LabelAmount.Name = "LabelAmount";
            LabelAmount.Size = new Size(160, 28);
            LabelAmount.Text = Strings.Get("GivingDrives_LabelAmount_Text");
            // 
            // TextBoxAmount
            // 
            TextBoxAmount.Font = new Font("Segoe UI", 14F);
            TextBoxAmount.Location = new Point(560, 624);
            TextBoxAmount.Name = "TextBoxAmount";
            TextBoxAmount.Size = new Size(160, 32);
            // 
            // LabelFrequency
            // 
            LabelFrequency.Font = new Font("Segoe UI", 14F);
            LabelFrequency.Location = new Point(736, 592);
            LabelFrequency.Name = "LabelFrequency";
            LabelFrequency.Size = new Size(220, 28);
            LabelFrequency.Text = Strings.Get("GivingDrives_LabelFrequency_Text");
            //
            // ComboBoxFrequency
            //
            ComboBoxFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFrequency.Font = new Font("Segoe UI", 14F);
            ComboBoxFrequency.Location = new Point(736, 624);
            ComboBoxFrequency.Name = "ComboBoxFrequency";
            ComboBoxFrequency.Size = new Size(230, 33);
            // 
            // LabelStartsOn
            // 
            LabelStartsOn.Font = new Font("Segoe UI", 14F);
            LabelStartsOn.Location = new Point(984, 592);
            LabelStartsOn.Name = "LabelStartsOn";
            LabelStartsOn.Size = new Size(230, 28);
            LabelStartsOn.Text = Strings.Get("GivingDrives_LabelStartsOn_Text");
            // 
            // DateTimePickerStartsOn
            // 
            DateTimePickerStartsOn.Font = new Font("Segoe UI", 14F);
            DateTimePickerStartsOn.Format = DateTimePickerFormat.Short;
            DateTimePickerStartsOn.Location = new Point(984, 624);
            DateTimePickerStartsOn.Name = "DateTimePickerStartsOn";
            DateTimePickerStartsOn.Size = new Size(230, 32);
            // 
            // ButtonPledge
            // 
            ButtonPledge.CenterText = true;
            ButtonPledge.Font = new Font("Segoe UI Semibold", 15F);
            ButtonPledge.IsPrimary = true;
            ButtonPledge.Location = new Point(560, 672);
            ButtonPledge.Name = "ButtonPledge";
            ButtonPledge.Size = new Size(200, 48);
            ButtonPledge.Text = Strings.Get("GivingDrives_ButtonPledge_Text");
            ButtonPledge.Click += ButtonPledge_Click;
            // 
            // ButtonCancelPledge
            // 
            ButtonCancelPledge.CenterText = true;
            ButtonCancelPledge.Font = new Font("Segoe UI Semibold", 15F);
            ButtonCancelPledge.IsDanger = true;
            ButtonCancelPledge.Location = new Point(776, 672);
            ButtonCancelPledge.Name = "ButtonCancelPledge";
            ButtonCancelPledge.Size = new Size(220, 48);
            ButtonCancelPledge.Text = Strings.Get("GivingDrives_ButtonCancelPledge_Text");
            ButtonCancelPledge.Click += ButtonCancelPledge_Click;
            // 
            // LabelAccess
            // 
            LabelAccess.Font = new Font("Segoe UI", 12F);
            LabelAccess.Location = new Point(16, 736);
            LabelAccess.Name = "LabelAccess";
            LabelAccess.Size = new Size(1200, 48);
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 868);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1240, 72);
            // 
            // FormGivingDrives
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1240, 940);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormGivingDrives";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.Get("GivingDrives_Form_Text");
            // First controls typed: start here rather than on the drive list.
            ActiveControl = TextBoxName;
            ((System.ComponentModel.ISupportInitialize)GridPledges).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelDrives;
        private System.Windows.Forms.ListBox ListBoxCampaigns;
        private PrineZo.UI.RockPillButton ButtonNew;
        private System.Windows.Forms.Label LabelName;
        private System.Windows.Forms.TextBox TextBoxName;
        private System.Windows.Forms.Label LabelFund;
        private System.Windows.Forms.ComboBox ComboBoxFund;
        private System.Windows.Forms.Label LabelGoal;
        private System.Windows.Forms.TextBox TextBoxGoal;
        private System.Windows.Forms.Label LabelStart;
        private System.Windows.Forms.DateTimePicker DateTimePickerStart;
        private System.Windows.Forms.Label LabelEnd;
        private System.Windows.Forms.DateTimePicker DateTimePickerEnd;
        private PrineZo.UI.RockToggle TogglePublished;
        private PrineZo.UI.RockToggle ToggleProgress;
        private PrineZo.UI.RockPillButton ButtonSave;
        private System.Windows.Forms.Label LabelTotals;
        private System.Windows.Forms.DataGridView GridPledges;
        private System.Windows.Forms.Label LabelAmount;
        private System.Windows.Forms.TextBox TextBoxAmount;
        private System.Windows.Forms.Label LabelFrequency;
        private System.Windows.Forms.ComboBox ComboBoxFrequency;
        private System.Windows.Forms.Label LabelStartsOn;
        private System.Windows.Forms.DateTimePicker DateTimePickerStartsOn;
        private PrineZo.UI.RockPillButton ButtonPledge;
        private PrineZo.UI.RockPillButton ButtonCancelPledge;
        private System.Windows.Forms.Label LabelAccess;
    }
}
