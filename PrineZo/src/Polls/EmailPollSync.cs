/*
 * Turns the announcements API setting into the church website's root address, then builds every
 * poll endpoint and vote link on that root, so a blank setting gives an empty string from each
 * builder instead of a partial URL. PublishJson shapes a poll for the publish call, and
 * TryReadVotes turns the votes reply into EmailPollVote records.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo.Polls;

/// <summary>
/// Builds the URLs and JSON for the church website's poll endpoints. Plain JSON shapes, no HTTP.
/// </summary>
public static class EmailPollSync
{
    /// <summary>
    /// For a setting of root + "/wp-json/lorlevel/v1/announcements", the result is root with no
    /// trailing slash; a setting with no "/wp-json" is kept whole, minus trailing slashes.
    /// </summary>
    public static string SiteRoot(string? announcementsApiUrl)
    {
        string site = (announcementsApiUrl ?? string.Empty).Trim();
        if (site.Length == 0) return string.Empty;

        // The setting points at /wp-json/lorlevel/v1/announcements; the site itself is what precedes it.
        int i = site.IndexOf("/wp-json", StringComparison.OrdinalIgnoreCase);
        // i > 0 rather than >= 0, so a value that begins with "/wp-json" is left as it is.
        if (i > 0) site = site[..i];
        // Trailing slashes are removed so the paths appended below never produce "//".
        return site.TrimEnd('/');
    }

    public static string PublishUrl(string? announcementsApiUrl)
    {
        string root = SiteRoot(announcementsApiUrl);
        return root.Length == 0 ? string.Empty : root + "/wp-json/lorlevel/v1/polls";
    }

    public static string VotesUrl(string? announcementsApiUrl, int pollId)
    {
        string root = SiteRoot(announcementsApiUrl);
        // For poll 12 this gives root + "/wp-json/lorlevel/v1/polls/12/votes"; a poll id of zero
        // or below gives empty.
        return root.Length == 0 || pollId <= 0
            ? string.Empty
            : root + "/wp-json/lorlevel/v1/polls/" + pollId.ToString(CultureInfo.InvariantCulture) + "/votes";
    }

    public static string VoteLink(string? announcementsApiUrl, string? token, string optionKey)
    {
        string root = SiteRoot(announcementsApiUrl);
        string signed = (token ?? string.Empty).Trim();
        // Lowercased to match the lowercase option keys that EmailPollRules builds and compares
        // with ordinal equality.
        string key = (optionKey ?? string.Empty).Trim().ToLowerInvariant();
        if (root.Length == 0 || signed.Length == 0 || key.Length == 0) return string.Empty;

        return root + "/?lorlevel_poll=" + Uri.EscapeDataString(signed)
            + "&lorlevel_answer=" + Uri.EscapeDataString(key);
    }

    /// <summary>
    /// A whole multiple-choice answer is one joined value, exactly as the single-choice link
    /// carries one.
    /// </summary>
    public static string SelectionLink(string? announcementsApiUrl, string? token, string? joinedKeys)
    {
        string root = SiteRoot(announcementsApiUrl);
        string signed = (token ?? string.Empty).Trim();
        // Unlike VoteLink, a null or empty joinedKeys still yields a link, carrying an empty
        // answer value.
        if (root.Length == 0 || signed.Length == 0) return string.Empty;

        return root + "/?lorlevel_poll=" + Uri.EscapeDataString(signed)
            + "&lorlevel_answers=" + Uri.EscapeDataString(joinedKeys ?? string.Empty);
    }

    public static string PublishJson(EmailPollDefinition poll)
    {
        var options = new List<object>();
        foreach (EmailPollOption option in poll.Options)
            options.Add(new { key = option.Key, label = option.Label });

        var keepList = new List<int>();
        // Voter ids of zero or below are left out of the payload.
        foreach (int id in poll.VoterIds) if (id > 0) keepList.Add(id);

        // The anonymous type's property names become the JSON field names as written; dates are
        // sent as round-trip UTC text, or as "" when unset.
        var payload = new
        {
            poll_id = poll.PollId,
            question = poll.Question,
            opens_at = poll.OpensAtUtc?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) ?? string.Empty,
            closes_at = poll.ClosesAtUtc?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) ?? string.Empty,
            allow_multiple = poll.AllowMultiple,
            on_member_page = poll.OnMemberPage,
            voters = keepList,
            options,
        };
        return JsonSerializer.Serialize(payload);
    }

    /// <summary>Pull response → plain votes. False when the JSON is not what we expect.</summary>
    public static bool TryReadVotes(string? json, out List<EmailPollVote> votes)
    {
        votes = new List<EmailPollVote>();
        if (string.IsNullOrWhiteSpace(json)) return false;

        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            // A reply without a "votes" array is treated as unreadable.
            if (!doc.RootElement.TryGetProperty("votes", out JsonElement items)
                || items.ValueKind != JsonValueKind.Array) return false;

            foreach (JsonElement item in items.EnumerateArray())
            {
                if (!item.TryGetProperty("person_id", out JsonElement id)) continue;

                // A non-numeric person_id becomes 0, so the check below drops that entry.
                int person = id.ValueKind == JsonValueKind.Number ? id.GetInt32() : 0;
                string option = item.TryGetProperty("option", out JsonElement o)
                    ? (o.GetString() ?? string.Empty) : string.Empty;

                // When answered_at is missing or unparseable, the vote is stamped with the time it
                // was read.
                DateTime answered = DateTime.UtcNow;
                if (item.TryGetProperty("answered_at", out JsonElement a)
                    && DateTime.TryParse(a.GetString(), CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime when))
                    answered = when.ToUniversalTime();

                // Entries without a positive person or a non-empty option are skipped, and reading
                // goes on; the result is still true even if every entry was skipped.
                if (person > 0 && option.Length > 0)
                    votes.Add(new EmailPollVote
                    {
                        PersonId = person,
                        OptionKey = option.Trim().ToLowerInvariant(),
                        AnsweredAtUtc = answered,
                    });
            }
            return true;
        }
        catch (JsonException)
        {
            // Malformed JSON clears any votes already read, so a false result always comes with an
            // empty list.
            votes.Clear();
            return false;
        }
    }
}
