/*
 * Holds fixed pixel rectangles for the child kiosk layout and a check that, at a given scale,
 * every block stays inside a scaled 1489 by 700 area and no two blocks overlap. It also formats
 * typed phone digits into the (555) 123-4567 shape, one call per edit.
 */
using System.Security.Cryptography;

namespace PrineZo;

public static class ChildKioskLayout
{
	/// <summary>
	/// Coordinates are at scale 1. BlocksStayApart scales them itself, so a new block must also be
	/// added to its array to be checked.
	/// </summary>
	public static Rectangle Search { get; } = new(16, 12, 400, 44);
	public static Rectangle Find { get; } = new(428, 12, 140, 44);
	public static Rectangle MyInfo { get; } = new(1000, 12, 240, 44);
	public static Rectangle GivingHistory { get; } = new(584, 12, 400, 44);
	public static Rectangle List { get; } = new(16, 68, 552, 400);
	public static Rectangle Photo { get; } = new(584, 68, 200, 200);
	public static Rectangle Alert { get; } = new(800, 68, 460, 88);
	public static Rectangle ClassRoom { get; } = new(800, 168, 240, 44);
	public static Rectangle PrintClassMap { get; } = new(1048, 164, 200, 48);
	public static Rectangle VisualNote { get; } = new(800, 220, 460, 48);
	public static Rectangle Pickups { get; } = new(584, 280, 676, 188);
	public static Rectangle Qr { get; } = new(1276, 68, 190, 190);
	public static Rectangle CheckIn { get; } = new(16, 484, 200, 56);
	public static Rectangle CheckOut { get; } = new(228, 484, 200, 56);
	public static Rectangle PrintLabel { get; } = new(440, 484, 200, 56);
	public static Rectangle NewCard { get; } = new(652, 484, 240, 56);
	public static Rectangle PhoneButton { get; } = new(948, 556, 320, 48);
	public static Rectangle AddChild { get; } = new(16, 556, 200, 48);
	public static Rectangle EditChild { get; } = new(228, 556, 200, 48);
	public static Rectangle FirstTime { get; } = new(440, 556, 240, 48);
	public static Rectangle Keyboard { get; } = new(692, 556, 240, 48);

	public static bool BlocksStayApart(float scale)
	{
		// Each layout rectangle appears here once. A block left out of this array is neither
		// bounds-checked nor tested for overlap.
		var all = new[] { Search, Find, GivingHistory, MyInfo, List, Photo, Alert,
			ClassRoom, PrintClassMap, VisualNote, Pickups, Qr, CheckIn, CheckOut,
			PrintLabel, NewCard, AddChild, EditChild, FirstTime, Keyboard, PhoneButton };
		var bounds = new Rectangle[all.Length];
		for (int i = 0; i < all.Length; i++)
		{
			// Every block is scaled and tested against the scaled outer limit before any overlap
			// test runs. At scale 1 the Qr block ends at 1276 + 190 = 1466, which is inside 1489.
			bounds[i] = Scale(all[i], scale);
			if (bounds[i].Right > (int)Math.Round(1489 * scale) ||
				bounds[i].Bottom > (int)Math.Round(700 * scale)) return false;
		}
		// Tests each unordered pair once, so 21 blocks give 210 comparisons.
		// Rectangle.IntersectsWith treats blocks that only share an edge as apart.
		for (int i = 0; i < bounds.Length; i++)
			for (int j = i + 1; j < bounds.Length; j++)
				if (bounds[i].IntersectsWith(bounds[j])) return false;
		return true;
	}

	/// <summary>
	/// Rounds X, Y, width and height separately, so a scaled right edge can land one pixel away
	/// from round(original right × scale). Narrow gaps can therefore close at some scales, which
	/// the overlap test catches.
	/// </summary>
	private static Rectangle Scale(Rectangle bounds, float scale)
	{
		return new Rectangle(
			(int)Math.Round(bounds.X * scale),
			(int)Math.Round(bounds.Y * scale),
			(int)Math.Round(bounds.Width * scale),
			(int)Math.Round(bounds.Height * scale));
	}
}

public class FormatPhoneNumber
{
	public string? IncomingPhoneNumber { get; set; }
	public string? FormatedPhoneNumber { get; set; }

	/// <summary>
	/// Keeps only digits, caps them at ten and adds punctuation by length. "555-123-4567 x9" gives
	/// 55512345679, which is cut to 5551234567, then becomes (5551234567, then (555) 1234567, and
	/// finally (555) 123-4567. A partial 5551 gives (555) 1.
	/// </summary>
	public string AsEntered(string incomingPhoneNumber)
	{
		IncomingPhoneNumber = incomingPhoneNumber;
		FormatedPhoneNumber = string.Empty;
		incomingPhoneNumber = new string(incomingPhoneNumber.Where(char.IsDigit).ToArray());
		if (incomingPhoneNumber.Length > 10) incomingPhoneNumber = incomingPhoneNumber.Substring(0, 10);
		if (incomingPhoneNumber.Length > 0) incomingPhoneNumber = "(" + incomingPhoneNumber;
		if (incomingPhoneNumber.Length > 4) incomingPhoneNumber = incomingPhoneNumber.Insert(4, ") ");
		if (incomingPhoneNumber.Length > 9) incomingPhoneNumber = incomingPhoneNumber.Insert(9, "-");
		// Both properties end up holding the formatted text, overwriting the raw value stored on
		// entry.
		IncomingPhoneNumber = incomingPhoneNumber;
		FormatedPhoneNumber = incomingPhoneNumber;
		return IncomingPhoneNumber;
	}
}
