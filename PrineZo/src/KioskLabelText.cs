using System.Windows.Forms;

namespace PrineZo;

/// <summary>Fluent setter for a label's text.</summary>
internal static class KioskLabelText
{
	/// <summary>
	/// Returns the same label so it can be used inside an expression after setting its text.
	/// </summary>
	public static Label Also(this Label label, string text)
	{
		label.Text = text;
		return label;
	}
}
