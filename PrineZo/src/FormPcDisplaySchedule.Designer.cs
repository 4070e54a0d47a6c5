using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
	partial class FormPcDisplaySchedule
	{
		private System.ComponentModel.IContainer components = null;

		private RockBottomBar RockBottomBar;
		private RockPillButton ButtonSaveSchedule;
		private RockPillButton ButtonHelp;
		private RockPillButton ButtonClose;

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
			this.RockBottomBar = new RockBottomBar();
			this.ButtonSaveSchedule = new RockPillButton();
			this.ButtonHelp = new RockPillButton();
			this.ButtonClose = new RockPillButton();
			this.RockBottomBar.SuspendLayout();
			this.SuspendLayout();
			this.RockBottomBar.BackColor = RockTheme.Header;
			this.RockBottomBar.Controls.Add(this.ButtonSaveSchedule);
			this.RockBottomBar.Controls.Add(this.ButtonHelp);
			this.RockBottomBar.Controls.Add(this.ButtonClose);
			this.RockBottomBar.Dock = DockStyle.Bottom;
			this.RockBottomBar.Location = new Point(0, 648);
			this.RockBottomBar.Name = "RockBottomBar";
			this.RockBottomBar.Size = new Size(960, 72);
			this.ButtonSaveSchedule.CenterText = true;
			this.ButtonSaveSchedule.Font = new Font("Segoe UI Semibold", 12F);
			this.ButtonSaveSchedule.IsPrimary = true;
			this.ButtonSaveSchedule.Location = new Point(16, 12);
			this.ButtonSaveSchedule.Name = "ButtonSaveSchedule";
			this.ButtonSaveSchedule.Size = new Size(280, 48);
			this.ButtonSaveSchedule.Text = "Save schedule";
			this.ButtonHelp.CenterText = true;
			this.ButtonHelp.Font = new Font("Segoe UI Semibold", 12F);
			this.ButtonHelp.IsDanger = true;
			this.ButtonHelp.Location = new Point(652, 12);
			this.ButtonHelp.Name = "ButtonHelp";
			this.ButtonHelp.Size = new Size(120, 48);
			this.ButtonHelp.Text = "Help";
			this.ButtonClose.CenterText = true;
			this.ButtonClose.Font = new Font("Segoe UI Semibold", 12F);
			this.ButtonClose.IsLight = true;
			this.ButtonClose.Location = new Point(784, 12);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.Size = new Size(160, 48);
			this.ButtonClose.Text = "Close";
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = RockTheme.Page;
			this.ClientSize = new Size(960, 720);
			this.Controls.Add(this.RockBottomBar);
			this.Font = new Font("Segoe UI", 12F);
			this.Name = "FormPcDisplaySchedule";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Display schedule";
			this.RockBottomBar.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
