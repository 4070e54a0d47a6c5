using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public sealed partial class FormSelectChurchProfile
    {
        private IContainer components = null;
        private RockStyleHeader RockStyleHeader;
        private Panel PanelBody;
        private RockCardPanel PanelCard;
        private Label LabelTitle;
        private ListBox ListBoxChurches;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonModuleHelp;
        private RockPillButton ButtonCancel;
        private RockPillButton ButtonChoose;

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
            RockStyleHeader = new RockStyleHeader();
            PanelBody = new Panel();
            PanelCard = new RockCardPanel();
            LabelTitle = new Label();
            ListBoxChurches = new ListBox();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonCancel = new RockPillButton();
            ButtonChoose = new RockPillButton();
            PanelBody.SuspendLayout();
            PanelCard.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockStyleHeader
            // 
            RockStyleHeader.BackColor = RockTheme.Header;
            RockStyleHeader.Dock = DockStyle.Top;
            RockStyleHeader.ForeColor = RockTheme.HeaderText;
            RockStyleHeader.Location = new Point(0, 0);
            RockStyleHeader.Margin = new Padding(0);
            RockStyleHeader.Name = "RockStyleHeader";
            RockStyleHeader.PageTitle = "Create Empty Database";
            RockStyleHeader.Size = new Size(760, 64);
            RockStyleHeader.TabIndex = 0;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(PanelCard);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(760, 304);
            PanelBody.TabIndex = 1;
            // 
            // PanelCard
            // 
            PanelCard.BackColor = RockTheme.Card;
            PanelCard.Controls.Add(LabelTitle);
            PanelCard.Controls.Add(ListBoxChurches);
            PanelCard.Dock = DockStyle.Fill;
            PanelCard.Location = new Point(12, 12);
            PanelCard.Name = "PanelCard";
            PanelCard.Size = new Size(736, 280);
            PanelCard.TabIndex = 0;
            // 
            // LabelTitle
            // 
            LabelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            LabelTitle.BackColor = RockTheme.Card;
            LabelTitle.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTitle.ForeColor = RockTheme.Label;
            LabelTitle.Location = new Point(16, 12);
            LabelTitle.Name = "LabelTitle";
            LabelTitle.Size = new Size(704, 72);
            LabelTitle.TabIndex = 0;
            LabelTitle.Text = Strings.SelectChurchProfile_LabelTitle_Text;
            // 
            // ListBoxChurches
            // 
            ListBoxChurches.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ListBoxChurches.BackColor = Color.White;
            ListBoxChurches.BorderStyle = BorderStyle.FixedSingle;
            ListBoxChurches.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListBoxChurches.ForeColor = RockTheme.Label;
            ListBoxChurches.IntegralHeight = false;
            ListBoxChurches.Location = new Point(16, 96);
            ListBoxChurches.Name = "ListBoxChurches";
            ListBoxChurches.Size = new Size(704, 168);
            ListBoxChurches.TabIndex = 1;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonCancel);
            RockBottomBar.Controls.Add(ButtonChoose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 368);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonModuleHelp
            // 
            ButtonModuleHelp.AccessibleName = Strings.SelectChurchProfile_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonModuleHelp.ForeColor = RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new Point(454, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new Size(120, 48);
            ButtonModuleHelp.TabIndex = 4;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.SelectChurchProfile_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            // 
            // ButtonCancel
            // 
            ButtonCancel.BackColor = RockTheme.Header;
            ButtonCancel.CenterText = true;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.FlatStyle = FlatStyle.Flat;
            ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCancel.ForeColor = RockTheme.Header;
            ButtonCancel.IsLight = true;
            ButtonCancel.Location = new Point(586, 12);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(160, 48);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = Strings.SelectChurchProfile_ButtonCancel_Text;
            ButtonCancel.UseVisualStyleBackColor = false;
            // 
            // ButtonChoose
            // 
            ButtonChoose.BackColor = RockTheme.Header;
            ButtonChoose.CenterText = true;
            ButtonChoose.FlatStyle = FlatStyle.Flat;
            ButtonChoose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonChoose.ForeColor = Color.White;
            ButtonChoose.IsPrimary = true;
            ButtonChoose.Location = new Point(282, 12);
            ButtonChoose.Name = "ButtonChoose";
            ButtonChoose.Size = new Size(160, 48);
            ButtonChoose.TabIndex = 2;
            ButtonChoose.Text = Strings.SelectChurchProfile_ButtonChoose_Text;
            ButtonChoose.UseVisualStyleBackColor = false;
            ButtonChoose.Click += Ok_Click;
            // 
            // FormSelectChurchProfile
            // 
            AcceptButton = ButtonChoose;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCancel;
            ClientSize = new Size(760, 440);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockStyleHeader);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSelectChurchProfile";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.SelectChurchProfile_Form_Text;
            PanelBody.ResumeLayout(false);
            PanelCard.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
