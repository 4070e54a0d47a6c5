using System.Drawing;
using System.Windows.Forms;

namespace PrineZo {
    partial class FormClerkLinkMeetings {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ToolTipLink = new System.Windows.Forms.ToolTip(this.components);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.LabelIntro = new System.Windows.Forms.Label();
            this.ListGroups = new System.Windows.Forms.ListBox();
            this.LabelMeeting = new System.Windows.Forms.Label();
            this.ComboMeeting = new System.Windows.Forms.ComboBox();
            this.ButtonLink = new PrineZo.UI.RockPillButton();
            this.LabelKind = new System.Windows.Forms.Label();
            this.ComboKind = new System.Windows.Forms.ComboBox();
            this.ButtonCreate = new PrineZo.UI.RockPillButton();
            this.LabelStatus = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(820, 64);
            this.RockHeaderBar.TabIndex = 0;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.Location = new Point(16, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(788, 40);
            this.LabelPageTitle.Text = Strings.Get("ClerkLink_Form_Text");
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelIntro);
            this.PanelBody.Controls.Add(this.ListGroups);
            this.PanelBody.Controls.Add(this.LabelMeeting);
            this.PanelBody.Controls.Add(this.ComboMeeting);
            this.PanelBody.Controls.Add(this.ButtonLink);
            this.PanelBody.Controls.Add(this.LabelKind);
            this.PanelBody.Controls.Add(this.ComboKind);
            this.PanelBody.Controls.Add(this.ButtonCreate);
            this.PanelBody.Controls.Add(this.LabelStatus);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new Padding(16);
            this.PanelBody.TabIndex = 1;
            this.LabelIntro.Font = new Font("Segoe UI", 12F);
            this.LabelIntro.Location = new Point(16, 12);
            this.LabelIntro.Name = "LabelIntro";
            this.LabelIntro.Size = new Size(788, 48);
            this.ListGroups.Font = new Font("Segoe UI", 13F);
            this.ListGroups.IntegralHeight = false;
            this.ListGroups.Location = new Point(16, 64);
            this.ListGroups.Name = "ListGroups";
            this.ListGroups.Size = new Size(788, 220);
            this.ListGroups.TabIndex = 0;
            this.ToolTipLink.SetToolTip(this.ListGroups, Strings.Get("ClerkLink_List_ToolTip"));
            this.ListGroups.SelectedIndexChanged += new System.EventHandler(this.ListGroups_SelectedIndexChanged);
            this.LabelMeeting.Font = new Font("Segoe UI", 13F);
            this.LabelMeeting.Location = new Point(16, 300);
            this.LabelMeeting.Name = "LabelMeeting";
            this.LabelMeeting.Size = new Size(120, 32);
            this.LabelMeeting.Text = Strings.Get("ClerkLink_LabelMeeting_Text");
            this.ComboMeeting.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboMeeting.Font = new Font("Segoe UI", 13F);
            this.ComboMeeting.Location = new Point(140, 298);
            this.ComboMeeting.Name = "ComboMeeting";
            this.ComboMeeting.Size = new Size(470, 32);
            this.ComboMeeting.TabIndex = 1;
            this.ToolTipLink.SetToolTip(this.ComboMeeting, Strings.Get("ClerkLink_ComboMeeting_ToolTip"));
            this.ButtonLink.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonLink.Location = new Point(624, 292);
            this.ButtonLink.Name = "ButtonLink";
            this.ButtonLink.Size = new Size(180, 44);
            this.ButtonLink.TabIndex = 2;
            this.ButtonLink.Text = Strings.Get("ClerkLink_ButtonLink_Text");
            this.ToolTipLink.SetToolTip(this.ButtonLink, Strings.Get("ClerkLink_ButtonLink_ToolTip"));
            this.ButtonLink.Click += new System.EventHandler(this.ButtonLink_Click);
            this.LabelKind.Font = new Font("Segoe UI", 13F);
            this.LabelKind.Location = new Point(16, 356);
            this.LabelKind.Name = "LabelKind";
            this.LabelKind.Size = new Size(120, 32);
            this.LabelKind.Text = Strings.Get("ClerkLink_LabelKind_Text");
            this.ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboKind.Font = new Font("Segoe UI", 13F);
            this.ComboKind.Location = new Point(140, 354);
            this.ComboKind.Name = "ComboKind";
            this.ComboKind.Size = new Size(470, 32);
            this.ComboKind.TabIndex = 3;
            this.ToolTipLink.SetToolTip(this.ComboKind, Strings.Get("ClerkLink_ComboKind_ToolTip"));
            this.ButtonCreate.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonCreate.Location = new Point(624, 348);
            this.ButtonCreate.Name = "ButtonCreate";
            this.ButtonCreate.Size = new Size(180, 44);
            this.ButtonCreate.TabIndex = 4;
            this.ButtonCreate.Text = Strings.Get("ClerkLink_ButtonCreate_Text");
            this.ToolTipLink.SetToolTip(this.ButtonCreate, Strings.Get("ClerkLink_ButtonCreate_ToolTip"));
            this.ButtonCreate.Click += new System.EventHandler(this.ButtonCreate_Click);
            this.LabelStatus.Font = new Font("Segoe UI", 12F);
            this.LabelStatus.Location = new Point(16, 408);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(788, 40);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(820, 72);
            this.RockBottomBar.TabIndex = 2;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonClose.Location = new Point(624, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(180, 48);
            this.ButtonClose.TabIndex = 0;
            this.ButtonClose.Text = Strings.Get("ClerkLink_ButtonClose_Text");
            this.ToolTipLink.SetToolTip(this.ButtonClose, Strings.Get("ClerkLink_ButtonClose_ToolTip"));
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // FormClerkLinkMeetings
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(820, 600);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormClerkLinkMeetings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.Get("ClerkLink_Form_Text");
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolTip ToolTipLink;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelIntro;
        private System.Windows.Forms.ListBox ListGroups;
        private System.Windows.Forms.Label LabelMeeting;
        private System.Windows.Forms.ComboBox ComboMeeting;
        private PrineZo.UI.RockPillButton ButtonLink;
        private System.Windows.Forms.Label LabelKind;
        private System.Windows.Forms.ComboBox ComboKind;
        private PrineZo.UI.RockPillButton ButtonCreate;
        private System.Windows.Forms.Label LabelStatus;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
