using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrineZo.Polls;

namespace PrineZo
{
    /// <summary>One photo hand-off made on the church website: the code the phone scans, and the session it polls.</summary>
    public sealed class PhotoRelaySession
    {
        public string Id { get; init; } = string.Empty;
        /// <summary>The website page the phone opens.</summary>
        public string QrUrl { get; init; } = string.Empty;
        /// <summary>Only this computer knows it; it reads the photo back.</summary>
        public string Secret { get; init; } = string.Empty;
    }

    /// <summary>How long a website photo session lives and how often it is asked about.</summary>
    public static class PhotoRelayRules
    {
        public static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan PollEvery = TimeSpan.FromSeconds(2);

        /// <summary>The website's reply state as the window understands it; anything unknown is still waiting.</summary>
        public static PhotoRelayState ParseState(string state) => (state ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            "opened" => PhotoRelayState.Opened,
            "ready" => PhotoRelayState.Ready,
            "expired" => PhotoRelayState.Expired,
            _ => PhotoRelayState.Waiting
        };
    }

    /// <summary>
    /// The church website's route for a phone photo: the phone uploads to the website, and this
    /// computer polls for it. Used when the website is set up; otherwise the page on this
    /// network is used.
    /// </summary>
    public static class PhotoRelayClient
    {
        private static string BaseUrl()
        {
            string root = EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
            return root.Length == 0 ? string.Empty : root + "/wp-json/lorlevel/v1/photo-relay";
        }

        /// <summary>A new session, or null when the website is not set up or refused.</summary>
        public static async Task<PhotoRelaySession> CreateAsync(CancellationToken cancellationToken)
        {
            string url = BaseUrl();
            string key = ChurchSecretStore.ReadActive("announcements-api-key");
            if (url.Length == 0 || string.IsNullOrWhiteSpace(key)) return null;

            string body = await SendAsync(HttpMethod.Post, url, key, "{}", cancellationToken).ConfigureAwait(true);
            if (body.Length == 0) return null;
            JObject reply = TryParse(body);
            if (reply == null) return null;
            string id = (string)reply["id"] ?? string.Empty;
            string qr = (string)reply["url"] ?? string.Empty;
            string secret = (string)reply["secret"] ?? string.Empty;
            if (id.Length == 0 || !Uri.TryCreate(qr, UriKind.Absolute, out _)) return null;
            return new PhotoRelaySession { Id = id, QrUrl = qr, Secret = secret };
        }

        /// <summary>The session's state, with the photo once it is ready.</summary>
        public static async Task<(PhotoRelayState State, byte[] Bytes)> PollAsync(PhotoRelaySession session, CancellationToken cancellationToken)
        {
            string url = BaseUrl();
            string key = ChurchSecretStore.ReadActive("announcements-api-key");
            if (session == null || url.Length == 0) return (PhotoRelayState.Unreachable, null);

            string body = await SendAsync(HttpMethod.Get, url + "/" + Uri.EscapeDataString(session.Id) + "?secret=" + Uri.EscapeDataString(session.Secret), key, null, cancellationToken).ConfigureAwait(true);
            if (body.Length == 0) return (PhotoRelayState.Unreachable, null);
            JObject reply = TryParse(body);
            if (reply == null) return (PhotoRelayState.Unreachable, null);
            PhotoRelayState state = PhotoRelayRules.ParseState((string)reply["state"]);
            if (state != PhotoRelayState.Ready) return (state, null);
            string photo = (string)reply["photo"] ?? string.Empty;
            try
            {
                return (state, photo.Length == 0 ? null : Convert.FromBase64String(photo));
            }
            catch (FormatException)
            {
                return (state, null);
            }
        }

        /// <summary>Ends the session on the website; failures are only logged.</summary>
        public static async Task CancelAsync(PhotoRelaySession session)
        {
            string url = BaseUrl();
            if (session == null || url.Length == 0) return;
            string key = ChurchSecretStore.ReadActive("announcements-api-key");
            await SendAsync(HttpMethod.Delete, url + "/" + Uri.EscapeDataString(session.Id) + "?secret=" + Uri.EscapeDataString(session.Secret), key, null, CancellationToken.None).ConfigureAwait(false);
        }

        private static JObject TryParse(string body)
        {
            try
            {
                return JObject.Parse(body);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        private static async Task<string> SendAsync(HttpMethod method, string url, string apiKey, string json, CancellationToken cancellationToken)
        {
            try
            {
                using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                using HttpRequestMessage request = new HttpRequestMessage(method, url);
                request.Headers.TryAddWithoutValidation("X-API-Key", apiKey ?? string.Empty);
                request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Photos");
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) return string.Empty;
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                SimpleFileLogger.LogWarning("Photo relay: the church website could not be reached.", ex);
                return string.Empty;
            }
        }
    }
}
