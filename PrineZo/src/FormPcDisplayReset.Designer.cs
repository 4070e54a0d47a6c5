namespace PrineZo
{
	partial class FormPcDisplayReset
	{
		private System.ComponentModel.IContainer components = null;

		private UI.RockBottomBar RockBottomBar;
		private UI.RockPillButton ButtonRemove;
		private UI.RockPillButton ButtonHelp;
		private UI.RockPillButton ButtonClose;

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
			this.RockBottomBar = new UI.RockBottomBar();
			this.ButtonRemove = new UI.RockPillButton();
			this.ButtonHelp = new UI.RockPillButton();
			this.ButtonClose = new UI.RockPillButton();
			this.RockBottomBar.SuspendLayout();
			this.SuspendLayout();
			this.RockBottomBar.BackColor = UI.RockTheme.Header;
			this.RockBottomBar.Controls.Add(this.ButtonRemove);
			this.RockBottomBar.Controls.Add(this.ButtonHelp);
			this.RockBottomBar.Controls.Add(this.ButtonClose);
			this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.RockBottomBar.Location = new System.Drawing.Point(0, 248);
			this.RockBottomBar.Name = "RockBottomBar";
			this.RockBottomBar.Size = new System.Drawing.Size(960, 72);
			this.ButtonRemove.CenterText = true;
			this.ButtonRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
			this.ButtonRemove.IsPrimary = true;
			this.ButtonRemove.Location = new System.Drawing.Point(16, 12);
			this.ButtonRemove.Name = "ButtonRemove";
			this.ButtonRemove.Size = new System.Drawing.Size(360, 48);
			this.ButtonRemove.Text = "Remove this PC's display setup";
			this.ButtonHelp.CenterText = true;
			this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
			this.ButtonHelp.IsDanger = true;
			this.ButtonHelp.Location = new System.Drawing.Point(652, 12);
			this.ButtonHelp.Name = "ButtonHelp";
			this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
			this.ButtonHelp.Text = "Help";
			this.ButtonClose.CenterText = true;
			this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
			this.ButtonClose.IsLight = true;
			this.ButtonClose.Location = new System.Drawing.Point(784, 12);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.Size = new System.Drawing.Size(160, 48);
			this.ButtonClose.Text = "Close";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = UI.RockTheme.Page;
			this.ClientSize = new System.Drawing.Size(960, 320);
			this.Controls.Add(this.RockBottomBar);
			this.Font = new System.Drawing.Font("Segoe UI", 12F);
			this.Name = "FormPcDisplayReset";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Reset this PC";
			this.RockBottomBar.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
