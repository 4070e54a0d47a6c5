/*
 * Talks HTTP to a ProPresenter host at a fixed host and port, with static helpers that build paths
 * and JSON bodies and parse replies. There are two families of calls. The typed calls
 * (TestConnection, ListMessages, the message and stage calls) go through SendRawAsync and
 * ReadBodyAsync with an absolute Endpoint URI and the 4-second DefaultTimeout, and they throw
 * ProPresenterRequestException on no answer or a non-2xx status. GetAsync, GetBytesAsync,
 * SendForBodyAsync, ExchangeAsync and PostJsonAsync use paths relative to BaseAddress with a
 * 6-second limit and report failure as null, 0 or a status record. ListenAsync keeps a streaming
 * POST open and wakes the caller as update chunks arrive; the one HttpClient is shared by all
 * calls and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Id is never null, and Name falls back to Id when it is blank, so ToString shows the id for
    /// messages that have no name.
    /// </summary>
    public sealed class ProPresenterMessageInfo
    {
        public ProPresenterMessageInfo(string id, string name)
        {
            Id = id ?? string.Empty;
            Name = string.IsNullOrWhiteSpace(name) ? Id : name;
        }

        public string Id { get; }
        public string Name { get; }

        public override string ToString() => Name;
    }

    public sealed class ProPresenterRequestException : Exception
    {
        public ProPresenterRequestException(string message, Exception? inner = null) : base(message, inner) { }
    }

    public sealed class ProPresenterClient : IProPresenterApi, IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// This JSON array lists the three status feeds that ListenAsync subscribes to; they are
        /// three of the four paths that ReadSlideAsync reads directly.
        /// </summary>
        public const string SlideWatchBody = "[\"status/slide\",\"presentation/slide_index\",\"playlist/active\"]";
        /// <summary>
        /// Only SendRawAsync applies this, as a per-request cancel; it is not the HttpClient-wide
        /// timeout.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(4);
        public const string VersionPath = "/version";
        public const string MessagesPath = "/v1/messages";
        public const string StageMessagePath = "/v1/stage/message";

        /// <summary>
        /// A null naming policy keeps property names unchanged, so the JSON names come from the
        /// JsonPropertyName attributes on TriggerToken and TriggerText.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNamingPolicy = null };

        private readonly HttpClient _http;
        private readonly string _host;
        private readonly int _port;

        public ProPresenterClient(string host, int port, HttpMessageHandler? handler = null, TimeSpan? timeout = null)
        {
            // Any scheme and path are stripped first; a host that is blank or contains a space is
            // rejected here.
            if (!TryNormalizeHost(host, out _host))
            {
                throw new ProPresenterRequestException("ProPresenter host is blank.");
            }

            if (port < 1 || port > 65535)
            {
                throw new ProPresenterRequestException("ProPresenter port is not valid.");
            }

            _port = port;
            // When the caller passes a handler, disposeHandler is false, so disposing this client
            // leaves that handler for the caller to dispose.
            _http = handler == null ? new HttpClient() : new HttpClient(handler, false);
            // BaseAddress ends in "/", so the relative paths from Trim, which have no leading
            // slash, resolve under the root.
            _http.BaseAddress = Endpoint(_host, _port, "/");
            // With no timeout argument, the client-wide timeout is infinite, so ListenAsync's open
            // stream is not cut off; the other calls get their 4- or 6-second caps from linked
            // token sources instead.
            _http.Timeout = timeout ?? System.Threading.Timeout.InfiniteTimeSpan;
        }

        /// <summary>
        /// The id is escaped, so a name-based id "Two Words" becomes
        /// "/v1/message/Two%20Words/trigger".
        /// </summary>
        public static string TriggerPath(string messageId) => "/v1/message/" + Uri.EscapeDataString(messageId ?? string.Empty) + "/trigger";

        public static string ClearPath(string messageId) => "/v1/message/" + Uri.EscapeDataString(messageId ?? string.Empty) + "/clear";

        /// <summary>
        /// A negative index is clamped to 0, so ("abc", -3) gives "/v1/playlist/abc/0/trigger".
        /// </summary>
        public static string PlaylistItemTriggerPath(string playlistId, int index)
            => "/v1/playlist/" + Uri.EscapeDataString(playlistId ?? string.Empty) + "/" + Math.Max(0, index).ToString(CultureInfo.InvariantCulture) + "/trigger";

        public static string PresentationCueTriggerPath(string presentationId, int index)
        {
            string cueIndex = Math.Max(0, index).ToString(CultureInfo.InvariantCulture);
            string id = (presentationId ?? string.Empty).Trim();
            // A null or whitespace id targets the active presentation instead of a named one.
            return id.Length == 0
                ? "/v1/presentation/active/" + cueIndex + "/trigger"
                : "/v1/presentation/" + Uri.EscapeDataString(id) + "/" + cueIndex + "/trigger";
        }

        public static string BuildTriggerBody(string tokenName, string tokenText)
        {
            var payload = new[]
            {
                new TriggerToken
                {
                    Name = tokenName ?? string.Empty,
                    Text = new TriggerText { Text = tokenText ?? string.Empty }
                }
            };
            // This produces a one-element array of the form
            // [{"name":"...","text":{"text":"..."}}], with null arguments written as empty
            // strings.
            return JsonSerializer.Serialize(payload, JsonOptions);
        }

        // [{"id":{"name":"...","uuid":"...","index":n},"enabled":true,...}, ...]
        public static IReadOnlyList<ProPresenterMessageInfo> ParseMessages(string? json)
        {
            var parsed = new List<ProPresenterMessageInfo>();
            // Blank input, a root that is not an array, or any JsonException all give an empty
            // list rather than an error.
            if (string.IsNullOrWhiteSpace(json))
            {
                return parsed;
            }

            try
            {
                using var document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind != JsonValueKind.Array)
                {
                    return parsed;
                }

                foreach (var element in document.RootElement.EnumerateArray())
                {
                    string name = string.Empty;
                    string uuid = string.Empty;
                    if (element.TryGetProperty("id", out var id) && id.ValueKind == JsonValueKind.Object)
                    {
                        if (id.TryGetProperty("name", out var nameElement))
                        {
                            name = nameElement.GetString() ?? string.Empty;
                        }

                        if (id.TryGetProperty("uuid", out var uuidElement))
                        {
                            uuid = uuidElement.GetString() ?? string.Empty;
                        }
                    }

                    // The uuid is preferred; the name is used when the uuid is blank.
                    string tokenId = uuid.Trim().Length > 0 ? uuid.Trim() : name.Trim();
                    // Entries with neither a uuid nor a name are skipped, and a blank name makes
                    // ProPresenterMessageInfo fall back to the id.
                    if (tokenId.Length == 0)
                    {
                        continue;
                    }

                    parsed.Add(new ProPresenterMessageInfo(tokenId, name.Trim()));
                }
            }
            catch (JsonException)
            {
                return new List<ProPresenterMessageInfo>();
            }

            return parsed;
        }

        public static string ParseHostDescription(string? json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }

            try
            {
                using var document = JsonDocument.Parse(json);
                // host_description wins when it is a non-blank string; otherwise "name" is used,
                // which can still come back empty.
                if (document.RootElement.TryGetProperty("host_description", out var name)
                    && name.ValueKind == JsonValueKind.String)
                {
                    string value = (name.GetString() ?? string.Empty).Trim();
                    if (value.Length > 0)
                    {
                        return value;
                    }
                }

                if (document.RootElement.TryGetProperty("name", out var fallback)
                    && fallback.ValueKind == JsonValueKind.String)
                {
                    return (fallback.GetString() ?? string.Empty).Trim();
                }
            }
            catch (JsonException)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        public static bool TryNormalizeHost(string? host, out string normalized)
        {
            normalized = (host ?? string.Empty).Trim();
            if (normalized.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring("http://".Length);
            }
            else if (normalized.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring("https://".Length);
            }

            int slash = normalized.IndexOf('/');
            if (slash >= 0)
            {
                normalized = normalized.Substring(0, slash);
            }

            normalized = normalized.Trim().TrimEnd('/');
            return normalized.Length > 0 && !normalized.Contains(' ');
        }

        public static bool TryNormalizePort(string? text, out int port)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                // A blank field counts as success and means port 1025.
                port = 1025;
                return true;
            }

            // NumberStyles.None rejects signs and group separators, so "+80" and "1,025" fail;
            // surrounding spaces are trimmed before parsing.
            if (!int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                return false;
            }

            // "0" or "70000" parse but return false, and port still holds the parsed value.
            return port >= 1 && port <= 65535;
        }

        public static Uri Endpoint(string host, int port, string path)
        {
            string address = host;
            // A port written in the host string is dropped; the port argument is used instead.
            int bracketEnd = address.LastIndexOf(']');
            // A bracketed IPv6 host such as "[::1]:1025" is cut after the bracket, leaving
            // "[::1]".
            if (address.StartsWith('[') && bracketEnd > 0)
            {
                address = address.Substring(0, bracketEnd + 1);
            }
            else if (address.IndexOf(':') >= 0 && address.IndexOf(':') == address.LastIndexOf(':'))
            {
                address = address.Substring(0, address.IndexOf(':'));
            }

            // A bare IPv6 address such as "fe80::1" is bracketed to "[fe80::1]" so the port suffix
            // that follows can be told apart from the address.
            if (address.Contains(':') && !address.StartsWith('['))
            {
                address = "[" + address + "]";
            }

            return new Uri("http://" + address + ":" + port.ToString(CultureInfo.InvariantCulture) + path);
        }

        public async Task<string> TestConnectionAsync(CancellationToken cancellationToken = default)
        {
            // This throws ProPresenterRequestException on no answer or a non-2xx status; on a 2xx
            // reply it returns a description that may be empty.
            string json = await GetStringAsync(VersionPath, cancellationToken).ConfigureAwait(false);
            return ParseHostDescription(json);
        }

        public async Task<IReadOnlyList<ProPresenterMessageInfo>> ListMessagesAsync(CancellationToken cancellationToken = default)
        {
            string json = await GetStringAsync(MessagesPath, cancellationToken).ConfigureAwait(false);
            return ParseMessages(json);
        }

        // The id is the one from ListMessages (uuid, or name when that is blank).
        public Task ShowMessageAsync(string messageId, string tokenName, string tokenText, CancellationToken cancellationToken = default)
        {
            string body = BuildTriggerBody(tokenName, tokenText);
            return SendAsync(HttpMethod.Post, TriggerPath(messageId), body, cancellationToken);
        }

        // PUT /v1/stage/message takes a bare JSON string.
        public static string BuildStageBody(string? message)
            => JsonSerializer.Serialize(message ?? string.Empty);

        /// <summary>
        /// This reverses BuildStageBody. It returns null for blank input, malformed JSON or a root
        /// that is not a string, while a JSON "" returns an empty string, so "empty message" and
        /// "no message" stay distinct.
        /// </summary>
        public static string? ParseStageMessage(string? json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                using var document = JsonDocument.Parse(json);
                return document.RootElement.ValueKind == JsonValueKind.String
                    ? document.RootElement.GetString() ?? string.Empty
                    : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public Task ShowStageMessageAsync(string? message, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Put, StageMessagePath, BuildStageBody(message), cancellationToken);

        /// <summary>
        /// Sends a DELETE with no body; like the other typed calls, it throws on no answer or a
        /// non-2xx status.
        /// </summary>
        public Task ClearStageMessageAsync(CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Delete, StageMessagePath, null, cancellationToken);

        /// <summary>
        /// Sends a request with no body to ClearPath, and goes through the same throwing path as
        /// ShowMessageAsync.
        /// </summary>
        public Task ClearMessageAsync(string messageId, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Get, ClearPath(messageId), null, cancellationToken);

        public async Task<string?> GetVersionNameAsync(CancellationToken cancellationToken)
        {
            // This reads the same /version path as TestConnectionAsync, but through GetAsync, so
            // an unreachable host gives null instead of an exception.
            string? json = await GetAsync(VersionPath, cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                using var document = JsonDocument.Parse(json);
                // It reads "name" rather than host_description; a blank value is returned as null.
                if (!document.RootElement.TryGetProperty("name", out var version))
                {
                    return null;
                }

                string value = (version.GetString() ?? string.Empty).Trim();
                return value.Length == 0 ? null : value;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public async Task<ProPresenterSlideSnapshot> ReadSlideAsync(CancellationToken cancellationToken)
        {
            // All four GETs start before any await, so they run at the same time. Each one returns
            // null on failure rather than throwing, so WhenAll fails only when the caller's token
            // is cancelled.
            Task<string?> slide = GetAsync("/v1/status/slide", cancellationToken);
            Task<string?> index = GetAsync("/v1/presentation/slide_index", cancellationToken);
            Task<string?> playlist = GetAsync("/v1/playlist/active", cancellationToken);
            Task<string?> presentation = GetAsync("/v1/presentation/active", cancellationToken);
            await Task.WhenAll(slide, index, playlist, presentation).ConfigureAwait(false);
            // Reading .Result does not block here because WhenAll has already finished; any null
            // replies are passed on to the parser as they are.
            return ProPresenterSlideParser.Parse(slide.Result, index.Result, playlist.Result, presentation.Result);
        }

        // Runs until the stream ends or is cancelled; onWake is called once per read
        // that completes at least one update chunk.
        public async Task ListenAsync(Func<CancellationToken, Task> onWake, CancellationToken cancellationToken)
        {
            // This path has no leading slash, so it resolves against BaseAddress.
            using var request = new HttpRequestMessage(HttpMethod.Post, "v1/status/updates");
            request.Content = new StringContent(SlideWatchBody, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await _http.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead,
                cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // Unlike the typed calls, a bad status here throws a plain HttpRequestException.
                throw new HttpRequestException("ProPresenter update stream returned " + ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + ".");
            }

            using Stream stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            using var reader = new StreamReader(stream, Encoding.UTF8);
            // pending is handed back to Take after every read, so text split across two reads
            // reaches the parser as one piece.
            var pending = new StringBuilder();
            var block = new char[4096];
            while (!cancellationToken.IsCancellationRequested)
            {
                int read = await reader.ReadAsync(new Memory<char>(block, 0, block.Length), cancellationToken).ConfigureAwait(false);
                // Zero characters means the host closed the stream, and the method returns
                // normally.
                if (read == 0)
                {
                    return;
                }

                pending.Append(block, 0, read);
                IReadOnlyList<ProPresenterUpdateChunk> chunks = ProPresenterUpdateParser.Take(pending);
                if (chunks.Count > 0)
                {
                    // onWake is awaited before the next read, so a slow handler delays reading. It
                    // receives only the wake-up, not the chunk contents.
                    await onWake(cancellationToken).ConfigureAwait(false);
                }
            }
        }

        // null when ProPresenter did not answer or answered with an error status.
        public async Task<string?> GetAsync(string relativePath, CancellationToken cancellationToken)
        {
            // The 6-second cap is linked to the caller's token, so whichever fires first cancels
            // the request.
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(TimeSpan.FromSeconds(6));
            try
            {
                using var response = await _http.GetAsync(Trim(relativePath), limit.Token).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                return await response.Content.ReadAsStringAsync(limit.Token).ConfigureAwait(false);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                return null;
            }
        }

        /// <summary>
        /// This follows the same failure rules as GetAsync but returns the raw bytes.
        /// </summary>
        public async Task<byte[]?> GetBytesAsync(string relativePath, CancellationToken cancellationToken)
        {
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(TimeSpan.FromSeconds(6));
            try
            {
                using var response = await _http.GetAsync(Trim(relativePath), limit.Token).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return await response.Content.ReadAsByteArrayAsync(limit.Token).ConfigureAwait(false);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                return null;
            }
        }

        // Sends the JSON body and returns the response body, or null on failure.
        public async Task<string?> SendForBodyAsync(HttpMethod method, string relativePath, string? json, CancellationToken cancellationToken)
        {
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(TimeSpan.FromSeconds(6));
            try
            {
                using var request = new HttpRequestMessage(method, Trim(relativePath));
                // Content is always attached, as an empty string when json is null.
                request.Content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
                using var response = await _http.SendAsync(request, limit.Token).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                return await response.Content.ReadAsStringAsync(limit.Token).ConfigureAwait(false);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                return null;
            }
        }

        // One HTTP round trip that keeps the status code and the body instead of
        // collapsing every failure to null.
        public async Task<ProPresenterHttpExchange> ExchangeAsync(HttpMethod method, string relativePath, string? json, CancellationToken cancellationToken)
        {
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(TimeSpan.FromSeconds(6));
            try
            {
                using var request = new HttpRequestMessage(method, Trim(relativePath));
                // A GET never carries a body, and a null json means no content for any method.
                if (json != null && method != HttpMethod.Get)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                using var response = await _http.SendAsync(request, limit.Token).ConfigureAwait(false);
                // The body is read whatever the status, so error replies keep their text.
                string body = await response.Content.ReadAsStringAsync(limit.Token).ConfigureAwait(false);
                return new ProPresenterHttpExchange { Status = (int)response.StatusCode, Body = body ?? string.Empty };
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                // Status 0, with the exception message as the body, marks a request that got no
                // answer.
                return new ProPresenterHttpExchange { Status = 0, Body = ex.Message };
            }
        }

        // Returns the status code only; 0 when there was no answer.
        public async Task<int> PostJsonAsync(string relativePath, string? json, CancellationToken cancellationToken)
        {
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(TimeSpan.FromSeconds(6));
            try
            {
                using var content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
                using var response = await _http.PostAsync(Trim(relativePath), content, limit.Token).ConfigureAwait(false);
                // Any status comes back, including error codes; the response body is not read.
                return (int)response.StatusCode;
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                return 0;
            }
        }

        /// <summary>
        /// Both disposers release the shared HttpClient; a handler supplied by the caller is left
        /// alone because of the false flag in the constructor.
        /// </summary>
        public void Dispose() => _http.Dispose();

        public ValueTask DisposeAsync()
        {
            _http.Dispose();
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Only one leading slash is removed: "/v1/messages" becomes "v1/messages", so it resolves
        /// under BaseAddress.
        /// </summary>
        private static string Trim(string? relativePath)
        {
            string path = relativePath ?? string.Empty;
            return path.StartsWith('/') ? path.Substring(1) : path;
        }

        private async Task<string> GetStringAsync(string path, CancellationToken cancellationToken)
        {
            using HttpResponseMessage response = await SendRawAsync(HttpMethod.Get, path, null, cancellationToken).ConfigureAwait(false);
            return await ReadBodyAsync(response, cancellationToken).ConfigureAwait(false);
        }

        private async Task SendAsync(HttpMethod method, string path, string? json, CancellationToken cancellationToken)
        {
            using HttpResponseMessage response = await SendRawAsync(method, path, json, cancellationToken).ConfigureAwait(false);
            // The body is discarded; the read is there to drain the reply and turn a non-2xx
            // status into an exception.
            await ReadBodyAsync(response, cancellationToken).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string path, string? json, CancellationToken cancellationToken)
        {
            using CancellationTokenSource limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            limit.CancelAfter(DefaultTimeout);
            try
            {
                // Endpoint builds an absolute URI, so BaseAddress plays no part on this path.
                using var request = new HttpRequestMessage(method, Endpoint(_host, _port, path));
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }
                // The response goes to the caller, who disposes it. The 4-second token source is
                // disposed on return, so the body is later read under the caller's token only.
                return await _http.SendAsync(request, limit.Token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
            {
                throw new ProPresenterRequestException("ProPresenter did not answer.", ex);
            }
        }

        private static async Task<string> ReadBodyAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The body is read before the status is checked, so error replies are drained too; for
            // a status such as 404 the text is discarded and "ProPresenter returned 404." is
            // thrown.
            string body = string.Empty;
            try
            {
                body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
            {
                throw new ProPresenterRequestException("ProPresenter did not answer.", ex);
            }

            if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 300)
            {
                return body;
            }

            throw new ProPresenterRequestException("ProPresenter returned " + ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + ".");
        }

        /// <summary>
        /// These two classes shape the JSON that BuildTriggerBody writes.
        /// </summary>
        private sealed class TriggerToken
        {
            [JsonPropertyName("name")]
            public string Name { get; set; } = string.Empty;

            [JsonPropertyName("text")]
            public TriggerText Text { get; set; } = new();
        }

        private sealed class TriggerText
        {
            [JsonPropertyName("text")]
            public string Text { get; set; } = string.Empty;
        }
    }
}
