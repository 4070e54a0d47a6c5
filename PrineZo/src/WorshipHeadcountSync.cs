using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using PrineZo.Polls;

namespace PrineZo;

/// <summary>
/// The Sunday-morning headcount on the church website, through the same LorleVel site API and key
/// the announcements use (<c>/wp-json/lorlevel/v1/worship-count</c>). Every failure reads as
/// "not there" (null or false), so the screens fall back to the count stored here.
/// </summary>
public static class WorshipHeadcountSync
{
    const string Route = "/wp-json/lorlevel/v1/worship-count";

    /// <summary>The count the website holds for a date, or null when it has none or cannot be reached.</summary>
    public static async Task<int?> TryReadAsync(DateTime serviceDate)
    {
        if (!TryTarget(out string url, out string key)) return null;
        string body = await SendAsync(HttpMethod.Get,
            url + "?date=" + serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), key, null).ConfigureAwait(false);
        if (body.Length == 0) return null;
        try
        {
            using JsonDocument document = JsonDocument.Parse(body);
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("count", out JsonElement count))
            {
                string text = count.ValueKind == JsonValueKind.Number ? count.GetRawText()
                    : count.ValueKind == JsonValueKind.String ? count.GetString() ?? string.Empty : string.Empty;
                // The website's figure passes the same rule as a typed one.
                if (WorshipHeadcountRules.TryParse(text, out int parsed)) return parsed;
            }
        }
        catch (JsonException)
        {
        }
        return null;
    }

    /// <summary>Posts a date's count to the website; true when the website took it.</summary>
    public static async Task<bool> TryWriteAsync(DateTime serviceDate, int count)
    {
        if (!TryTarget(out string url, out string key)) return false;
        string json = JsonSerializer.Serialize(new
        {
            date = serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            count
        });
        string body = await SendAsync(HttpMethod.Post, url, key, json).ConfigureAwait(false);
        return body.Length > 0;
    }

    static bool TryTarget(out string url, out string key)
    {
        string root = EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
        key = (ChurchSecretStore.ReadActive("announcements-api-key") ?? string.Empty).Trim();
        url = root.Length == 0 ? string.Empty : root + Route;
        return url.Length > 0 && key.Length > 0;
    }

    static async Task<string> SendAsync(HttpMethod method, string url, string apiKey, string json)
    {
        if (!AbsoluteRequestUrl.TryUse(url, "The worship count was not synced with the website.", out _))
            return string.Empty;
        try
        {
            using HttpClient client = new() { Timeout = TimeSpan.FromSeconds(20) };
            using HttpRequestMessage request = new(method, url);
            request.Headers.TryAddWithoutValidation("X-API-Key", apiKey);
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Headcount");
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (json is not null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) return string.Empty;
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The worship count was not synced with the website.", ex);
            return string.Empty;
        }
    }
}
