using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.HelpForms;

/// <summary>Sizes the viewer's window title to the strip left for it.</summary>
/// <remarks>
/// <para>
/// A title that does not fit is shortened with an ellipsis, because an unbounded label would simply
/// be clipped by its own borders, mid-character and with no indication anything was missing.
/// </para>
/// <para>
/// Kept static and handle-free so the fitting can be tested without a form or a graphics surface.
/// A strip narrower or lower than eight pixels leaves the title as it is.
/// </para>
/// </remarks>
public static class PdfViewerTitleLayout
{
	/// <summary>Shortens a title so it fits a strip, appending an ellipsis when needed.</summary>
	/// <param name="title">The full title. Null and empty are treated as no title.</param>
	/// <param name="font">The font the title is drawn with.</param>
	/// <param name="width">The available width, in client pixels.</param>
	/// <param name="height">The available height, in client pixels.</param>
	/// <returns>
	/// The title unchanged when it fits, or a prefix of it with an ellipsis appended. An empty title
	/// is returned as-is, and a budget too small to hold even an ellipsis yields one, because an empty
	/// strip reads as a bug while an ellipsis reads as "there is more than this".
	/// </returns>
	public static string Fit(string title, Font font, int width, int height)
	{
		string text = title ?? string.Empty;
		// Strips under eight pixels in either direction are left unfitted, as are a null font and
		// an empty title.
		if (text.Length == 0 || font == null || width < 8 || height < 8)
			return text;

		if (Fits(text, font, width, height))
			return text;

		// Binary search over the prefix length for the longest prefix that still fits.
		int low = 0;
		int high = text.Length;
		// If even a zero-length prefix does not fit, the result is a bare ellipsis.
		string best = "…";
		while (low <= high)
		{
			int length = (low + high) / 2;
			// Trailing whitespace is trimmed so the ellipsis sits against the last visible
			// character.
			string candidate = text.Substring(0, length).TrimEnd() + "…";
			if (Fits(candidate, font, width, height))
			{
				best = candidate;
				low = length + 1;
			}
			else
			{
				high = length - 1;
			}
		}
		return best;
	}

	private static bool Fits(string text, Font font, int width, int height)
	{
		// Wrapped at the strip's width, so a text that does not fit on the strip grows taller.
		Size measured = TextRenderer.MeasureText(
			text,
			font,
			new Size(width, int.MaxValue),
			TextFormatFlags.NoPadding | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
		// Only height is compared because wrapping is confined to the width. A text that does not
		// fit on one line wraps and grows taller than the strip.
		return measured.Height <= height;
	}
}
