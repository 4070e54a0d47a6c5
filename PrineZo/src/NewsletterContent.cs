namespace PrineZo;

/// <summary>Pure content selection for manual newsletters.</summary>
public static class NewsletterContent
{
	/// <summary>
	/// The approval rule for prayers that may be shared.
	/// One spelling, in one place, so it cannot drift.
	/// </summary>
	public const string ApprovedForSharingSql =
		"active = 1 AND include_in_powerpoint = 1 AND (staff_only = 0 OR staff_only IS NULL) " +
		"AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0) " +
		"AND (class_private = 0 OR class_private IS NULL) AND (approval_status IS NULL OR approval_status = 'Approved')";

	/// <summary>Non-blank summaries, trimmed, duplicates removed, order kept.</summary>
	public static List<string> PrayerLines(IEnumerable<string> summaries)
	{
		var lines = new List<string>();
		if (summaries == null) return lines;
		var seen = new HashSet<string>(StringComparer.Ordinal);
		foreach (var summary in summaries)
		{
			var text = (summary ?? string.Empty).Trim();
			// Matching is case-sensitive, so two summaries that differ only in case both stay.
			if (text.Length == 0 || !seen.Add(text)) continue;
			lines.Add(text);
		}
		return lines;
	}

	/// <summary>
	/// Upcoming church-calendar events for a newsletter, soonest first.
	/// An event counts when its end, or its day if it has no end, has not passed.
	/// </summary>
	public static List<NewsletterEventLine> UpcomingEvents(
		IEnumerable<EventsDatabase.ChurchEventEditorRow> rows, DateTime now, System.Globalization.CultureInfo? culture, int limit)
	{
		var lines = new List<NewsletterEventLine>();
		// A limit of zero or less returns nothing, with no error.
		if (rows == null || limit < 1) return lines;
		var shownCulture = culture ?? System.Globalization.CultureInfo.CurrentCulture;

		// Upcoming ones first. An event with no start at all sorts last and is still shown by name.
		var upcoming = new List<EventsDatabase.ChurchEventEditorRow>();
		foreach (var row in rows)
			if (IsUpcoming(row, now)) upcoming.Add(row);
		// Events without a start compare as DateTime.MaxValue, and ties fall back to the name in
		// the current culture.
		upcoming.Sort((left, right) =>
		{
			var leftStart = left.StartDateTime ?? DateTime.MaxValue;
			var rightStart = right.StartDateTime ?? DateTime.MaxValue;
			var byStart = leftStart.CompareTo(rightStart);
			return byStart != 0 ? byStart : string.Compare(left.EventName, right.EventName, StringComparison.CurrentCultureIgnoreCase);
		});

		// The limit is applied only after sorting, so the soonest events are the ones kept.
		var shown = Math.Min(limit, upcoming.Count);
		for (var index = 0; index < shown; index++)
		{
			var row = upcoming[index];
			// An event with no start gets an empty time, which EventLines then leaves out of the
			// line.
			var when = row.StartDateTime.HasValue
				? row.StartDateTime.Value.ToString("dddd, MMMM d, yyyy, h:mm tt", shownCulture)
				: string.Empty;
			lines.Add(new NewsletterEventLine((row.EventName ?? string.Empty).Trim(), when, (row.PlaceLine ?? string.Empty).Trim()));
		}
		return lines;
	}

	private static bool IsUpcoming(EventsDatabase.ChurchEventEditorRow row, DateTime now)
	{
		if (row.StartDateTime == null && row.EndDateTime == null) return false;
		// An end time wins over the start: a multi-day event stays upcoming until its end, even
		// after its start has passed.
		if (row.EndDateTime != null) return row.EndDateTime >= now;
		// With only a start, the whole of that day counts, so an event at 9 AM is still listed at
		// 8 PM the same day.
		return row.StartDateTime!.Value.Date >= now.Date;
	}
}
