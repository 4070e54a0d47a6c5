/*
 * Shows a message about checking touch screens, with a bottom bar of three buttons: one opens
 * tablet PC settings through PcDisplayHost, one opens a general help form, and one closes. Show
 * builds the form around the message and passes it to OwnedDialog.ShowDialogInFront, and its using
 * declaration disposes the form once that call returns.
 */
using PrineZo.UI;
using PrineZo.HelpForms;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo {
    public sealed class FormPcDisplayTouchResult : Form {
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonOpenTablet;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;

        public static void Show(Form? owner, string message) {
            using FormPcDisplayTouchResult form = new(message);
            OwnedDialog.ShowDialogInFront(owner, form);
        }

        public FormPcDisplayTouchResult(string message) {
            // Must run first because it creates the three buttons, so setting their Text before it
            // would dereference null fields; the localized strings below then replace the English
            // defaults it assigns.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            this.Text = Strings.Get("PcDisplays_CheckTouch");
            this.ButtonOpenTablet.Text = Strings.Get("PcDisplays_OpenTablet");
            this.ButtonHelp.Text = Strings.Get("PcDisplays_Help");
            this.ButtonClose.Text = Strings.Get("PcDisplays_Close");
            // The 180-high label starts at y 24 and ends at y 204, above the 72-high bar docked at
            // the bottom of the 320-high client, which starts at y 248.
            this.Controls.Add(new Label {
                Text = message,
                Location = new Point(24, 24),
                Size = new Size(910, 180),
                Font = new Font("Segoe UI", 14F)
            });
            this.ButtonOpenTablet.Click += (_, _) => PcDisplayHost.OpenTabletPcSettings();
            this.ButtonHelp.Click += (_, _) =>
                FormGeneralHelp.Show(this, Strings.Get("PcDisplays_HelpTitle"),
                    Strings.Get("PcDisplays_HelpBody"), "One PC, three displays");
            this.ButtonClose.Click += (_, _) => Close();
        }

        private void InitializeComponent() {
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonOpenTablet = new PrineZo.UI.RockPillButton();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonOpenTablet);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 248);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(960, 72);
            //ButtonOpenTablet
            this.ButtonOpenTablet.CenterText = true;
            this.ButtonOpenTablet.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonOpenTablet.IsPrimary = true;
            this.ButtonOpenTablet.Location = new Point(16, 12);
            this.ButtonOpenTablet.Name = "ButtonOpenTablet";
            this.ButtonOpenTablet.Size = new Size(320, 48);
            this.ButtonOpenTablet.Text = "Open Tablet PC Settings";
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(652, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.Text = "Help";
            //ButtonClose
            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(784, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(160, 48);
            this.ButtonClose.Text = "Close";
            // 
            // FormPcDisplayTouchResult
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(960, 320);
            this.Controls.Add(this.RockBottomBar);
            this.Font = new Font("Segoe UI", 12F);
            this.Name = "FormPcDisplayTouchResult";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Check touch screens";
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
