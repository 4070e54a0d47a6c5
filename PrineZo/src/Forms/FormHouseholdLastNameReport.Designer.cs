using System.Windows.Forms;

namespace PrineZo.Forms
{
    partial class FormHouseholdLastNameReport
    {
        private System.ComponentModel.IContainer components;
        private UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private UI.RockCardPanel CardReport;
        private System.Windows.Forms.Label _note;
        private System.Windows.Forms.ListBox _list;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonHelp;
        private UI.RockPillButton _close;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ButtonHelp = new PrineZo.UI.RockPillButton();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardReport = new PrineZo.UI.RockCardPanel();
            _note = new Label();
            _list = new ListBox();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            _close = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardReport.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(760, 64);
            RockHeaderBar.TabIndex = 0;
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.HouseholdLastNameReport_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(500, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.HouseholdLastNameReport_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(CardReport);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new System.Drawing.Size(760, 424);
            PanelBody.TabIndex = 1;
            CardReport.BackColor = UI.RockTheme.Card;
            CardReport.Controls.Add(_note);
            CardReport.Controls.Add(_list);
            CardReport.Dock = DockStyle.Fill;
            CardReport.Location = new System.Drawing.Point(12, 12);
            CardReport.Name = "CardReport";
            CardReport.Size = new System.Drawing.Size(736, 400);
            CardReport.TabIndex = 0;
            _note.AutoSize = false;
            _note.Font = new System.Drawing.Font("Segoe UI", 16F);
            _note.ForeColor = UI.RockTheme.Label;
            _note.Location = new System.Drawing.Point(16, 16);
            _note.Name = "_note";
            _note.Size = new System.Drawing.Size(704, 120);
            _note.TabIndex = 0;
            _note.Text = Strings.HouseholdLastNameReport__note_Text;
            _list.BackColor = System.Drawing.Color.White;
            _list.BorderStyle = BorderStyle.FixedSingle;
            _list.Font = new System.Drawing.Font("Segoe UI", 16F);
            _list.ForeColor = UI.RockTheme.Label;
            _list.IntegralHeight = false;
            _list.Location = new System.Drawing.Point(16, 148);
            _list.Name = "_list";
            _list.Size = new System.Drawing.Size(704, 236);
            _list.TabIndex = 1;
            _list.TabStop = false;
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(_close);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Size = new System.Drawing.Size(760, 72);
            RockBottomBar.TabIndex = 2;
            _close.BackColor = UI.RockTheme.Header;
            _close.CenterText = true;
            _close.DialogResult = DialogResult.Cancel;
            _close.FlatStyle = FlatStyle.Flat;
            _close.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            _close.ForeColor = System.Drawing.Color.White;
            _close.IsPrimary = true;
            _close.Location = new System.Drawing.Point(584, 12);
            _close.Name = "_close";
            _close.Size = new System.Drawing.Size(160, 48);
            _close.TabIndex = 1;
            _close.Text = Strings.HouseholdLastNameReport__close_Text;
            _close.UseVisualStyleBackColor = false;
            _close.Click += ButtonClose_Click;
            AcceptButton = _close;
            ButtonHelp.BackColor = UI.RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(452, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.HouseholdLastNameReport_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            CancelButton = _close;
            ClientSize = new System.Drawing.Size(760, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = _close;
            Font = new System.Drawing.Font("Segoe UI", 12F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormHouseholdLastNameReport";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.HouseholdLastNameReport_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardReport.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
