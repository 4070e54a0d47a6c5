namespace PrineZo;

/// <summary>
/// Who may receive a church newsletter, derived from notification groups.
/// A group linked to an existing team uses that team's roster.
/// </summary>
public static class NewsletterAudience
{
	public static IReadOnlyList<int> EmailPersonIds(
		NotificationsDatabase.NotificationGroup group,
		Func<int, bool>? teamExists,
		Func<int, int[]>? rosterIds)
	{
		// An inactive group reaches no one, even when it is linked to a team.
		if (!group.IsActive)
			return Array.Empty<int>();

		// A linked team that is missing, or has no lookup, makes the group fall back to its own
		// registered list rather than returning nothing.
		if (group.LinkedTeamId > 0 && (teamExists?.Invoke(group.LinkedTeamId) ?? false))
		{
			var ids = rosterIds?.Invoke(group.LinkedTeamId);
			// The roster returned for a team that exists is used as it is, and a null roster means
			// no recipients.
			return ids ?? Array.Empty<int>();
		}

		return group.PersonIdsRegisteredForEmails ?? Array.Empty<int>();
	}

	/// <summary>Keeps the first row per email, ignoring case; blank emails are dropped.</summary>
	public static List<NewsletterRecipient> DistinctByEmail(IEnumerable<NewsletterRecipient> people)
	{
		var output = new List<NewsletterRecipient>();
		if (people == null) return output;
		var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		foreach (var person in people)
		{
			var email = (person.Email ?? string.Empty).Trim();
			if (email.Length == 0 || !seen.Add(email)) continue;
			output.Add(new NewsletterRecipient
			{
				PersonId = person.PersonId,
				Email = email,
				FirstName = (person.FirstName ?? string.Empty).Trim(),
				LastName = (person.LastName ?? string.Empty).Trim()
			});
		}
		return output;
	}
}
