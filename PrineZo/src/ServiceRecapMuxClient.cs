/*
 * Talks to the Mux video API for the recap path: it lists recent assets, reads one asset's tracks,
 * asks for a caption track and downloads a finished text or caption file. The API calls go through
 * SendAsync, which adds Basic authorization from the values Credentials reads, while DownloadAsync
 * fetches a playback URL with no authorization. Each method turns a non-success status or a failed
 * call into a neutral result, such as false, an empty string or a Missing track, and rethrows
 * cancellation so the caller sees it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Mux as the recap path uses it: the recent assets, one asset's tracks, a transcription
    /// request, and the finished caption file.
    /// </summary>
    public sealed class ServiceRecapMuxClient : IServiceRecapMux
    {
        /// <summary>
        /// One client serves every call of every instance, and its 45-second timeout covers
        /// downloads too. In .NET a timeout surfaces as TaskCanceledException, an
        /// OperationCanceledException, so the catch blocks below rethrow it rather than reading it
        /// as a failure.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(45) };

        /// <summary>How far back the asset list reaches.</summary>
        public const int ListLimit = 40;

        /// <inheritdoc />
        public async Task<(bool Ok, string Explanation, IReadOnlyList<ServiceRecapAsset> Assets)> ListRecentAsync(CancellationToken cancellationToken)
        {
            // Without credentials no request is sent, and the caller gets the credentials key.
            if (!Credentials(out string tokenId, out string secret))
                return (false, "Recap_MakeCredentials", Array.Empty<ServiceRecapAsset>());

            // The list runs newest first and holds up to ListLimit assets; the same limit is
            // passed to the parser.
            string url = "https://api.mux.com/video/v1/assets?limit=" + ListLimit.ToString(CultureInfo.InvariantCulture)
                + "&order_by=created_at&order_direction=desc";
            try
            {
                using HttpResponseMessage response = await SendAsync(HttpMethod.Get, url, tokenId, secret, null, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    return (false, "Recap_MakeListFailed", Array.Empty<ServiceRecapAsset>());

                string json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                IReadOnlyList<ServiceRecapAsset> assets = ServiceRecapAssets.FromMuxList(json, ListLimit);
                // An empty list still counts as a success; the Recap_MakeNone key only explains
                // why nothing is listed.
                return (true, assets.Count == 0 ? "Recap_MakeNone" : string.Empty, assets);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown here so the catch-all below cannot turn it into a list
                // failure.
                throw;
            }
            catch (Exception)
            {
                return (false, "Recap_MakeListFailed", Array.Empty<ServiceRecapAsset>());
            }
        }

        /// <inheritdoc />
        public async Task<ServiceRecapTrack> ReadTrackAsync(string assetId, CancellationToken cancellationToken)
        {
            // Missing credentials or a blank id read as a Missing track, as an unreadable reply
            // does, rather than as an error.
            if (!Credentials(out string tokenId, out string secret) || string.IsNullOrWhiteSpace(assetId))
                return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);

            // The id is trimmed and escaped so it stays a single path segment.
            string url = "https://api.mux.com/video/v1/assets/" + Uri.EscapeDataString(assetId.Trim());
            try
            {
                using HttpResponseMessage response = await SendAsync(HttpMethod.Get, url, tokenId, secret, null, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);

                string json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                return ServiceRecapTracks.Read(json);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);
            }
        }

        /// <inheritdoc />
        public async Task<bool> RequestCaptionsAsync(string assetId, string muxLanguageCode, CancellationToken cancellationToken)
        {
            // The request body is built first; an empty body, a blank id or missing credentials
            // return false without sending a request.
            string body = ServiceRecapText.CaptionTrackJson(muxLanguageCode);
            if (body.Length == 0 || string.IsNullOrWhiteSpace(assetId) || !Credentials(out string tokenId, out string secret))
                return false;

            string url = "https://api.mux.com/video/v1/assets/" + Uri.EscapeDataString(assetId.Trim()) + "/tracks";
            try
            {
                using StringContent content = new StringContent(body, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await SendAsync(HttpMethod.Post, url, tokenId, secret, content, cancellationToken).ConfigureAwait(false);
                // Only the status is checked here; the new track is found by later reads of the
                // asset.
                return response.IsSuccessStatusCode;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <inheritdoc />
        /// <remarks>The file from the playback tree is public; it carries no key.</remarks>
        public async Task<string> DownloadAsync(string playbackId, string trackId, string extension, CancellationToken cancellationToken)
        {
            // An empty URL from TranscriptUrl means no download is tried.
            string url = ServiceRecapText.TranscriptUrl(playbackId, trackId, extension);
            if (url.Length == 0)
                return string.Empty;

            try
            {
                using HttpResponseMessage response = await Http.GetAsync(url, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    return string.Empty;

                string text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                return text ?? string.Empty;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The token id is trimmed, while the secret is only checked after trimming and is used as
        /// stored.
        /// </summary>
        private static bool Credentials(out string tokenId, out string secret)
        {
            tokenId = (MelronorIntegrationDefaults.EffectiveMuxTokenID ?? string.Empty).Trim();
            secret = MelronorIntegrationDefaults.EffectiveMuxSecretKey ?? string.Empty;
            return tokenId.Length > 0 && secret.Trim().Length > 0;
        }

        private static async Task<HttpResponseMessage> SendAsync(
            HttpMethod method,
            string url,
            string tokenId,
            string secret,
            HttpContent content,
            CancellationToken cancellationToken)
        {
            using HttpRequestMessage request = new HttpRequestMessage(method, url);
            // Basic authorization is the Base64 of the UTF-8 bytes of tokenId:secret.
            string raw = Convert.ToBase64String(Encoding.UTF8.GetBytes(tokenId + ":" + secret));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", raw);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // This is null for the GET requests and the JSON body for the caption request.
            request.Content = content;
            // The response is handed back undisposed; each caller's using statement disposes it.
            return await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
