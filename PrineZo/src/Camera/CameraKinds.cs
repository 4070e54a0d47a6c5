namespace PrineZo.Camera;

/// <summary>
/// Recognized camera kinds. Reolink is the only one; the strings remain in userSettings so another kind
/// can be supported later without changing stored names.
/// </summary>
public static class CameraKinds
{
	public const string Reolink = "Reolink";

	/// <summary>Maps a blank stored value to Reolink. Trims the rest.</summary>
	public static string Normalize(string? kind)
		=> string.IsNullOrWhiteSpace(kind) ? Reolink : kind.Trim();
}
