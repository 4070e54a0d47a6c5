/*
 * Builds the shared frame for restricted-document dialogs: a fixed-size, non-resizable dialog
 * form, a top header bar with brand and title labels, and Help and Close pill buttons with
 * localized text and tooltips. Callers create the buttons with their click handlers first, then
 * call Place, which right-aligns them using the buttons' own widths against the fixed Width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
	internal static class RestrictedDocumentChrome
	{
		public const int Width = 1200; public const int Height = 740;
		public static RockHeaderBar Header(string title)
		{
			var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
			header.Controls.Add(new Label { Text = RestrictedDocumentText.Get("Restricted_Brand"), Font = new Font("Segoe UI Semibold", 16), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Location = new Point(20, 16), Size = new Size(240, 32) });
			// The title is right-aligned in a box from x 280 to 1180, which leaves a 20 px margin
			// inside the 1200 px width.
			header.Controls.Add(new Label { Name = "LabelTitle", Text = title, Font = new Font("Segoe UI Semibold", 20), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, TextAlign = ContentAlignment.MiddleRight, Location = new Point(280, 12), Size = new Size(900, 40) });
			return header;
		}
		public static RockPillButton Help(EventHandler click)
		{
			var button = new RockPillButton { Name = "ButtonHelp", Text = RestrictedDocumentText.Get("Restricted_Help"), CenterText = true, IsDanger = true, Font = new Font("Segoe UI Semibold", 15), Size = new Size(110, 48) };
			LorleVelToolTips.Set(button, "Restricted_ButtonHelp_ToolTip", false);
			button.Click += click;
			return button;
		}
		public static RockPillButton Close(EventHandler click)
		{
			var button = new RockPillButton { Name = "ButtonClose", Text = RestrictedDocumentText.Get("Restricted_Close"), CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 15), Size = new Size(150, 48), DialogResult = DialogResult.Cancel };
			LorleVelToolTips.Set(button, "Restricted_ButtonClose_ToolTip", false);
			button.Click += click;
			return button;
		}
		public static void Place(Control help, Control close)
		{
			// Close sits 16 px from the right edge and Help 12 px left of it. For example, Close
			// at width 150 gets Left 1200-16-150=1034, and Help at width 110 gets 1034-12-110=912.
			close.Location = new Point(Width - 16 - close.Width, 12);
			help.Location = new Point(close.Left - 12 - help.Width, 12);
		}
		public static void Apply(Form form, string title)
		{
			form.Text = title;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false; form.MinimizeBox = false; form.ShowIcon = false; form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent; form.ClientSize = new Size(Width, Height);
			form.BackColor = RockTheme.Page; form.Font = new Font("Segoe UI", 12);
			// All pixel positions here are written for 96 DPI. Dpi scaling rescales them on other
			// displays.
			form.AutoScaleMode = AutoScaleMode.Dpi; form.AutoScaleDimensions = new SizeF(96, 96);
		}
	}
}
