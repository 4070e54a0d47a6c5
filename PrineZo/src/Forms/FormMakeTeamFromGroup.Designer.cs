using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo.Forms
{
    partial class FormMakeTeamFromGroup
    {
        private System.ComponentModel.IContainer components = null;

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
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonMakeTeam = new PrineZo.UI.RockPillButton();
            this.ButtonCancel = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.LabelBody = new System.Windows.Forms.Label();
            this.CheckBoxKeep = new PrineZo.UI.RockToggle();
            this.CheckBoxLink = new PrineZo.UI.RockToggle();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(760, 64);
            this.RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.Text = PrineZo.Strings.Teams_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(490, 36);
            this.LabelPageTitle.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Title;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelBody);
            this.PanelBody.Controls.Add(this.CheckBoxKeep);
            this.PanelBody.Controls.Add(this.CheckBoxLink);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(760, 304);
            this.PanelBody.TabIndex = 1;
            // 
            // LabelBody
            // 
            this.LabelBody.Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBody.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelBody.Location = new System.Drawing.Point(24, 16);
            this.LabelBody.Name = "LabelBody";
            this.LabelBody.Size = new System.Drawing.Size(712, 150);
            this.LabelBody.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Body;
            // 
            // CheckBoxKeep
            // 
            this.CheckBoxKeep.Checked = true;
            this.CheckBoxKeep.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CheckBoxKeep.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxKeep.Location = new System.Drawing.Point(24, 164);
            this.CheckBoxKeep.Name = "CheckBoxKeep";
            this.CheckBoxKeep.Size = new System.Drawing.Size(712, 48);
            this.CheckBoxKeep.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Keep;
            // 
            // CheckBoxLink
            // 
            this.CheckBoxLink.Checked = true;
            this.CheckBoxLink.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CheckBoxLink.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxLink.Location = new System.Drawing.Point(24, 228);
            this.CheckBoxLink.Name = "CheckBoxLink";
            this.CheckBoxLink.Size = new System.Drawing.Size(712, 48);
            this.CheckBoxLink.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Link;
            // 
            // ButtonMakeTeam
            // 
            this.ButtonMakeTeam.CenterText = true;
            this.ButtonMakeTeam.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonMakeTeam.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonMakeTeam.IsPrimary = true;
            this.ButtonMakeTeam.Location = new System.Drawing.Point(408, 12);
            this.ButtonMakeTeam.Name = "ButtonMakeTeam";
            this.ButtonMakeTeam.Size = new System.Drawing.Size(160, 48);
            this.ButtonMakeTeam.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Confirm;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancel.IsLight = true;
            this.ButtonCancel.Location = new System.Drawing.Point(584, 12);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(160, 48);
            this.ButtonCancel.Text = PrineZo.Strings.Common_Cancel;
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonMakeTeam);
            this.RockBottomBar.Controls.Add(this.ButtonCancel);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 368);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(760, 72);
            this.RockBottomBar.TabIndex = 2;
            // 
            // FormMakeTeamFromGroup
            // 
            this.AcceptButton = this.ButtonMakeTeam;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(760, 440);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMakeTeamFromGroup";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = PrineZo.Strings.NotificationGroups_MakeTeam_Title;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private RockBottomBar RockBottomBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBody;
        private RockToggle CheckBoxKeep;
        private RockToggle CheckBoxLink;
        private System.Windows.Forms.Panel PanelBody;
        private RockPillButton ButtonMakeTeam;
        private RockPillButton ButtonCancel;
    }
}
