/*
 * Sends a month's newsletter to the church website's newsletter route, or asks the site to remove
 * it, and turns the outcome into a result the caller can show. SendAsync first checks that a site
 * address and key exist. It then builds either the full newsletter with the post ids already
 * known, or only those ids. The HTTP call goes out with the key header. Reachability, timeout and
 * unreadable-reply failures come back as a result with Ok false and a message rather than as an
 * exception.
 */
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using PrineZo.Polls;

namespace PrineZo.Newsletter;

/// <summary>What the church website did with a newsletter post, and the words to show.</summary>
public sealed class NewsletterPublishResult
{
    /// <summary>
    /// False on every failure path; also true for a removal that had nothing to remove and sent no
    /// request.
    /// </summary>
    public bool Ok { get; init; }
    /// <summary>The blog post the website holds now; 0 when none.</summary>
    public int BlogPostId { get; init; }
    /// <summary>The page post the website holds now; 0 when none.</summary>
    public int PagePostId { get; init; }
    /// <summary>
    /// Set on every return path of SendAsync, so it can be shown as is.
    /// </summary>
    public string Message { get; init; } = string.Empty;
}

/// <summary>
/// Posts a month's newsletter to the church website (a blog post and/or the chosen page) through
/// the website plugin's newsletter route, or takes the earlier posts down again.
/// </summary>
public static class NewsletterWebsitePublisher
{
    /// <summary>
    /// Empty when SiteRoot yields nothing for the announcements address; SendAsync reads that as
    /// the site not being set up.
    /// </summary>
    private static string Url()
    {
        string root = EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
        return root.Length == 0 ? string.Empty : root + "/wp-json/lorlevel/v1/newsletter";
    }

    /// <summary>
    /// Publishing sends the HTML, the PDF when there is one, and the post ids already on the site
    /// so the website updates them instead of posting twice. Removing sends only the post ids.
    /// </summary>
    public static async Task<NewsletterPublishResult> SendAsync(bool remove, MonthlyNewsletterRecord record, string html, byte[] pdf, string author, string category)
    {
        // The site and key are checked before the record, so a null record on an unconfigured site
        // gets the not-set-up message.
        string url = Url();
        string key = ChurchSecretStore.ReadActive("announcements-api-key");
        if (url.Length == 0 || string.IsNullOrWhiteSpace(key))
        {
            return new NewsletterPublishResult { Message = "The church website is not set up, so nothing was posted." };
        }

        if (record == null)
        {
            return new NewsletterPublishResult { Message = "There is no newsletter to post." };
        }

        // With both ids at 0 there is nothing to delete, so this succeeds with no network call; if
        // only one id is set, both are still sent, the other as 0.
        if (remove && record.BlogPostId <= 0 && record.PagePostId <= 0)
        {
            return new NewsletterPublishResult { Ok = true, Message = "This newsletter is not on the church website." };
        }

        // The anonymous types' property names become the JSON field names. A null PDF is sent as
        // an empty string, page_url is blank unless PostToUrl is set, and pdf_name pads the year
        // to four digits and the month to two, so month 3 becomes "03".
        string json = remove
            ? JsonSerializer.Serialize(new { blog_post_id = record.BlogPostId, page_post_id = record.PagePostId })
            : JsonSerializer.Serialize(new
            {
                year = record.Year,
                month = record.Month,
                title = record.Title ?? string.Empty,
                html = html ?? string.Empty,
                pdf = pdf == null ? string.Empty : Convert.ToBase64String(pdf),
                pdf_name = string.Format(CultureInfo.InvariantCulture, "newsletter-{0:D4}-{1:D2}.pdf", record.Year, record.Month),
                author = (author ?? string.Empty).Trim(),
                category = (category ?? string.Empty).Trim(),
                post_to_blog = record.PostToBlog,
                post_to_page = record.PostToUrl,
                page_url = record.PostToUrl ? record.PageUrl ?? string.Empty : string.Empty,
                blog_post_id = record.BlogPostId,
                page_post_id = record.PagePostId,
            });

        // Only these three exception kinds are turned into a result. TaskCanceledException covers
        // the two-minute timeout, and JsonException an unparseable reply. Any other exception
        // reaches the caller.
        try
        {
            using HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
            using HttpRequestMessage request = new HttpRequestMessage(remove ? HttpMethod.Delete : HttpMethod.Post, url)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            // TryAddWithoutValidation does not throw on an unusual header value; it returns false,
            // which is ignored here.
            request.Headers.TryAddWithoutValidation("X-API-Key", key);
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Newsletter");
            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // On a refusal only the status code is logged and shown; the response body is not
            // used.
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning("Newsletter post: the church website answered " + (int)response.StatusCode + ".");
                return new NewsletterPublishResult
                {
                    Message = string.Format(CultureInfo.CurrentCulture, "The church website refused the newsletter (HTTP {0}).", (int)response.StatusCode)
                };
            }

            // A successful removal ignores the reply body, so the result keeps both ids at 0.
            if (remove)
            {
                return new NewsletterPublishResult { Ok = true, Message = "The newsletter was taken off the church website." };
            }

            using JsonDocument reply = JsonDocument.Parse(body);
            // A missing or non-numeric id in the reply gives 0, not an error.
            int blogId = Id(reply.RootElement, "blog_post_id");
            int pageId = Id(reply.RootElement, "page_post_id");
            return new NewsletterPublishResult
            {
                Ok = true,
                BlogPostId = blogId,
                PagePostId = pageId,
                Message = pdf == null
                    ? "The newsletter was posted to the church website without its PDF."
                    : "The newsletter was posted to the church website."
            };
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException)
        {
            SimpleFileLogger.LogWarning("Newsletter post: the church website could not be reached.", ex);
            return new NewsletterPublishResult { Message = "The church website could not be reached, so the newsletter was not posted." };
        }
    }

    /// <summary>
    /// Negative ids become 0. Fractional numbers or ones outside the int range fail TryGetInt32 and
    /// also give 0.
    /// </summary>
    private static int Id(JsonElement root, string name)
    {
        return root.ValueKind == JsonValueKind.Object
            && root.TryGetProperty(name, out JsonElement value)
            && value.ValueKind == JsonValueKind.Number
            && value.TryGetInt32(out int id)
            ? Math.Max(0, id)
            : 0;
    }
}
