/*
 * Builds recording titles of the form "[church] phrase MM-dd-yyyy" and recognises titles that look
 * machine-made, so a caller can tell whether a title may be replaced. Compose takes its phrase
 * from ServicePhrase and formats the day with the invariant culture. IsAutomatic accepts a blank
 * title, "Untitled", or one of the listed phrases followed by a date in that same format.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>Titles for service recordings, built from the church name, the kind of service and the day.</summary>
public static class MuxRecordingTitle
{
	public const string KeptExistingTitleStatus = "The recording already has a title, so it was left as it is.";
	public const string UpdatedTitleStatus = "The recording title was updated.";
	public const string TitleNotChangedStatus = "The recording title was not changed.";

	/// <summary>
	/// IsAutomatic tries these in order and stops at the first phrase whose trailing text parses as
	/// a date, so overlapping entries such as the two morning phrases both lead to the same answer.
	/// </summary>
	private static readonly string[] AutomaticPhrases =
	{
		"Sunday Morning Worship Service",
		"Morning Worship Service",
		"Evening Revival",
		"Special Service",
		"Revival Service"
	};

	public static string Compose(string? churchName, string? serviceType, DateTime date)
	{
		var church = (churchName ?? string.Empty).Trim();
		var phrase = ServicePhrase(serviceType);
		var day = date.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
		if (church.Length == 0) return phrase + " " + day;
		return church + " " + phrase + " " + day;
	}

	public static string ServicePhrase(string? serviceType)
	{
		var type = serviceType ?? string.Empty;
		// Evening and Revival are checked before Special, so "Special Evening" yields "Evening
		// Revival"; a null, empty or unmatched type falls through to the Sunday phrase.
		if (type.Contains("Evening", StringComparison.OrdinalIgnoreCase) || type.Contains("Revival", StringComparison.OrdinalIgnoreCase))
			return "Evening Revival";
		if (type.Contains("Special", StringComparison.OrdinalIgnoreCase))
			return "Special Service";
		return "Sunday Morning Worship Service";
	}

	/// <summary>
	/// True when the title is blank, "Untitled", or a known service phrase followed by a date.
	/// </summary>
	public static bool IsAutomatic(string? existing)
	{
		var title = (existing ?? string.Empty).Trim();
		if (title.Length == 0) return true;
		if (title.Equals("Untitled", StringComparison.OrdinalIgnoreCase)) return true;
		foreach (var phrase in AutomaticPhrases)
		{
			var index = title.IndexOf(phrase, StringComparison.OrdinalIgnoreCase);
			if (index < 0) continue;
			// Only the text after the phrase is tested, so a church name in front is allowed:
			// "Grace Evening Revival 03-05-2024" leaves "03-05-2024", which parses, while any
			// extra word after the date makes it fail.
			var rest = title.Substring(index + phrase.Length).Trim();
			if (DateTime.TryParseExact(rest, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
				return true;
		}
		return false;
	}
}
