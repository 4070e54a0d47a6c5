using System.Text;
using System.Text.Json;
using System.Net.Http.Headers;

namespace PrineZo.Polls;

/// <summary>
/// Publishes a poll from this window straight to the church website. It uses the same key
/// announcements use rather than asking the lead to mint or copy a second one.
/// </summary>
public static class EmailPollWebsite
{
    public static async Task<bool> PublishAsync(
        string? announcementsApiUrl, string? announcementsKey, EmailPollDefinition poll)
    {
        string url = EmailPollSync.PublishUrl(announcementsApiUrl);
        string key = (announcementsKey ?? string.Empty).Trim();
        // Nothing is sent for an unsaved poll, one with an id of zero or below.
        if (url.Length == 0 || key.Length == 0 || poll.PollId <= 0) return false;

        // SendAsync returns an empty string on any failure, so the check below also covers network
        // errors.
        string body = await SendAsync(HttpMethod.Post, url, key, EmailPollSync.PublishJson(poll)).ConfigureAwait(false);

        // A success status alone cannot prove the JSON shape, so the reply must name the poll_id.
        return body.Contains("\"poll_id\"", StringComparison.Ordinal);
    }

    public static async Task<List<EmailPollVote>?> PullVotesAsync(
        string? announcementsApiUrl, string? announcementsKey, int pollId)
    {
        string url = EmailPollSync.VotesUrl(announcementsApiUrl, pollId);
        string key = (announcementsKey ?? string.Empty).Trim();
        if (url.Length == 0 || key.Length == 0) return null;

        string body = await SendAsync(HttpMethod.Get, url, key, null).ConfigureAwait(false);
        // Null, not an empty list, means the pull failed, so callers can tell it apart from no
        // votes.
        return EmailPollSync.TryReadVotes(body, out var votes) ? votes : null;
    }

    /// <summary>Records a vote on the website's copy through the person's signed link.</summary>
    public static async Task<bool> CastAsync(
        string? announcementsApiUrl, string? announcementsKey,
        EmailPollDefinition poll, int personId, string? joinedKeys)
    {
        // Signed here with the same announcements key the website checks, so the website records
        // the vote against this person.
        string signed = EmailPollToken.Sign(poll.PollId, personId, announcementsKey);
        string link = EmailPollSync.SelectionLink(announcementsApiUrl, signed, joinedKeys);
        if (link.Length == 0) return false;

        // No API key is sent; the signed link alone identifies the voter.
        string body = await SendAsync(HttpMethod.Get, link, string.Empty, null).ConfigureAwait(false);
        return Accepted(body);
    }

    /// <summary>
    /// The words the site replies with on success. Phrased, not matched by status alone.
    /// </summary>
    private static bool Accepted(string? body)
    {
        // Covers each language the site may reply in; a reply in any other wording counts as
        // failure.
        string[] words =
        {
            "Thanks, you answered", "Your answer was cleared",
            "Gracias, usted respondió", "Su respuesta se borró",
            "Obrigado, você respondeu", "Sua resposta foi apagada",
            "답해 주셔서 감사합니다", "답이 지워졌습니다",
        };
        foreach (string word in words)
            if (body.Contains(word, StringComparison.Ordinal)) return true;
        return false;
    }

    private static async Task<string> SendAsync(HttpMethod method, string url, string apiKey, string? json)
    {
        // A relative or empty URL stops here before any request is made.
        if (!AbsoluteRequestUrl.TryUse(url, "A poll was not synced with the website.", out _))
            return string.Empty;

        try
        {
            using HttpClient client = new() { Timeout = TimeSpan.FromSeconds(20) };
            using HttpRequestMessage request = new(method, url);

            // HttpClient would otherwise send no user agent, and the site turned away
            // empty-user-agent requests.
            request.Headers.TryAddWithoutValidation("X-API-Key", apiKey);
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Polls");
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (json is not null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
            // Any non-success status reads as an empty body, which each caller treats as failure.
            if (!response.IsSuccessStatusCode) return string.Empty;
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (Exception ex) when (AbsoluteRequestUrl.IsInvalidRequestUri(ex))
        {
            SimpleFileLogger.WriteWarning(
                "A poll was not synced with the website. The church website address is not set. "
                + "Enter a full address that starts with https:// on Edit Church. Nothing was sent.", ex);
            return string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("A poll was not synced with the website", ex);
            return string.Empty;
        }
    }
}
