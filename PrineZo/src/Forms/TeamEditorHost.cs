/*
 * Embeds an editor form in a host control as a borderless child that is not top-level, hides its
 * header bar and its Close buttons, and keeps it sized to the host's client area. Place does the
 * one-time setup. Fit runs now, on every host resize and once more after queued messages, and each
 * run sets a scroll range on the editor's body panel from its visible controls.
 */
namespace PrineZo.Forms;

using PrineZo.CustomControls;
using System.Windows.Forms;

internal static class TeamEditorHost
{
	public static void Place(Form editor, Control host)
	{
		editor.TopLevel = false;
		editor.FormBorderStyle = FormBorderStyle.None;
		editor.TopMost = false;
		editor.Dock = DockStyle.Fill;
		editor.CancelButton = null;
		HideChrome(editor);
		host.Controls.Add(editor);
		editor.Show();
		host.Resize += (sender, e) => Fit(editor, host);
		Fit(editor, host);
		// BeginInvoke needs a created handle, so the deferred re-fit runs only when the handle
		// already exists.
		if (host.IsHandleCreated)
		{
			host.BeginInvoke(() => Fit(editor, host));
		}
	}

	public static void Fit(Form editor, Control host)
	{
		if (editor.IsDisposed || host.IsDisposed)
		{
			return;
		}

		editor.Dock = DockStyle.None;
		editor.Bounds = host.ClientRectangle;
		editor.Dock = DockStyle.Fill;
		EnableBodyScroll(editor);
		editor.PerformLayout();
		editor.Refresh();
	}

	private static void HideChrome(Form editor)
	{
		foreach (Control child in editor.Controls)
		{
			if (child.Name == "RockHeaderBar")
			{
				child.Visible = false;
			}

			if (child.Name == "RockBottomBar")
			{
				foreach (Control buttonBox in child.Controls)
				{
					if (buttonBox.Name.Contains("Close", StringComparison.Ordinal))
					{
						buttonBox.Visible = false;
					}
				}
			}
		}
	}

	private static void EnableBodyScroll(Form editor)
	{
		foreach (Control child in editor.Controls)
		{
			if (child is Panel panel && panel.Name == "PanelBody")
			{
				int bottomMost = 0;
				int rightMost = 0;
				foreach (Control control in panel.Controls)
				{
					if (!control.Visible)
					{
						continue;
					}

					// Hidden controls do not count toward the scroll range. A 16-pixel margin
					// stays past the lowest and rightmost visible controls, and the scroll width
					// never drops below the panel's own width.
					bottomMost = Math.Max(bottomMost, control.Bottom + 16);
					rightMost = Math.Max(rightMost, control.Right + 16);
				}

				panel.AutoScroll = true;
				panel.AutoScrollMinSize = new System.Drawing.Size(
					Math.Max(rightMost, panel.Width),
					bottomMost);
			}
		}
	}
}
