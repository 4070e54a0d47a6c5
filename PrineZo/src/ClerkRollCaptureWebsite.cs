/*
 * Sends the roll capture requests to the church website over HTTP: IssueAsync posts a meeting,
 * kiosk and user, PollAsync fetches state using a roll token, and ReleaseAsync deletes the given
 * ids under that token. Each call rebuilds the address from the tenant's announcements API address
 * and re-reads the stored key, so a change to either takes effect on the next call. When their
 * inputs pass, all three go through SendAsync, which returns the response body or an empty string,
 * and ClerkRollCaptureJson turns that body into a result.
 */
using System.Net;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    public sealed class ClerkRollCaptureWebsite : IClerkRollCaptureSite
    {
        /// <summary>
        /// True only when both the derived address and the normalized key are non-empty, the same
        /// two checks that IssueAsync, PollAsync and ReleaseAsync apply before sending anything.
        /// </summary>
        public static bool Configured()
        {
            return ClerkRollCaptureToken.SessionUrl(ChurchTenantService.Instance.AnnouncementsApiUrl).Length > 0
                && Key().Length > 0;
        }

        /// <summary>
        /// Reads the active secret stored under announcements-api-key and passes it through
        /// AnnouncementsKeySync.NormalizeKey; it is read fresh on every call, not cached.
        /// </summary>
        public static string Key()
        {
            return AnnouncementsKeySync.NormalizeKey(ChurchSecretStore.ReadActive("announcements-api-key"));
        }

        public async Task<ClerkRollCaptureIssue?> IssueAsync(int meetingId, int userId)
        {
            string url = ClerkRollCaptureToken.SessionUrl(ChurchTenantService.Instance.AnnouncementsApiUrl);
            string key = Key();
            // Ids of zero or below are refused along with a missing address or key, so no request
            // goes out and the caller gets null.
            if (url.Length == 0 || key.Length == 0 || meetingId <= 0 || userId <= 0)
            {
                return null;
            }
            string json = JsonSerializer.Serialize(new
            {
                meetingId,
                kioskId = PhoneCheckInRules.KioskId(),
                userId,
            });
            // No roll token is passed here, so only the API key header goes with this request.
            string body = await SendAsync(HttpMethod.Post, url, key, json, null).ConfigureAwait(false);
            return ClerkRollCaptureJson.ReadIssue(body);
        }

        public async Task<ClerkRollCapturePoll?> PollAsync(string token)
        {
            string url = ClerkRollCaptureToken.SessionUrl(ChurchTenantService.Instance.AnnouncementsApiUrl);
            string key = Key();
            if (url.Length == 0 || key.Length == 0 || string.IsNullOrWhiteSpace(token))
            {
                return null;
            }
            // The poll address is built from the base address plus this kiosk's id, and the token
            // travels in the X-Roll-Token header, not in a body.
            string link = ClerkRollCaptureToken.PollUrl(url, PhoneCheckInRules.KioskId());
            string body = await SendAsync(HttpMethod.Get, link, key, null, token).ConfigureAwait(false);
            return ClerkRollCaptureJson.ReadPoll(body);
        }

        public async Task<bool> ReleaseAsync(string token, IReadOnlyList<int> ids)
        {
            string url = ClerkRollCaptureToken.SessionUrl(ChurchTenantService.Instance.AnnouncementsApiUrl);
            string key = Key();
            // An empty id list means nothing to release and returns false without a request.
            if (url.Length == 0 || key.Length == 0 || string.IsNullOrWhiteSpace(token) || ids == null || ids.Count == 0)
            {
                return false;
            }
            var idsList = ids;
            string json = JsonSerializer.Serialize(new
            {
                rollToken = token,
                ids = idsList,
            });
            // The delete carries a JSON body with the token and ids; its reply is read with the
            // poll parser, and only a parsed reply whose Ok is true counts as success.
            string body = await SendAsync(HttpMethod.Delete, url, key, json, null).ConfigureAwait(false);
            var answer = ClerkRollCaptureJson.ReadPoll(body);
            return answer != null && answer.Ok;
        }

        private static async Task<string> SendAsync(HttpMethod method, string url, string apiKey, string? json, string? rollToken)
        {
            // Only the part before the first question mark is checked by
            // AbsoluteRequestUrl.TryUse, so a query string added by PollUrl does not affect the
            // check, yet the full address is the one requested; when the check fails nothing is
            // sent.
            string probe = url;
            int question = probe.IndexOf('?', StringComparison.Ordinal);
            if (question >= 0)
            {
                probe = probe.Substring(0, question);
            }

            string ignored;
            if (AbsoluteRequestUrl.TryUse(probe, "Roll capture could not reach the church website.", out ignored) == false)
            {
                return string.Empty;
            }

            try
            {
                // A new client with a 20 second timeout is made per call and disposed with the
                // request; a timeout ends in the general catch below.
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                using var request = new HttpRequestMessage(method, url);
                request.Headers.TryAddWithoutValidation("X-API-Key", apiKey);
                if (string.IsNullOrWhiteSpace(rollToken) == false)
                {
                    request.Headers.TryAddWithoutValidation("X-Roll-Token", rollToken);
                }
                request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-RollCapture");
                request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }
                using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                var code = response.StatusCode;
                // Status 200 and 429 both hand back the body for the JSON readers to interpret;
                // every other status yields an empty string.
                if (code == HttpStatusCode.OK || code == (HttpStatusCode)429)
                {
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                return string.Empty;
            }
            catch (Exception ex) when (AbsoluteRequestUrl.IsInvalidRequestUri(ex))
            {
                // Exceptions that AbsoluteRequestUrl.IsInvalidRequestUri recognizes get this
                // address warning, any other is logged as a general error, and both paths return
                // an empty string instead of throwing.
                SimpleFileLogger.WriteWarning("Roll capture could not reach the church website. The church website address is not set. Enter a full address that starts with https:// on Edit Church. Nothing was sent.", null);
                return string.Empty;
            }
            catch (Exception)
            {
                SimpleFileLogger.LogError("Roll capture could not reach the church website.", null);
                return string.Empty;
            }
        }
    }
}
