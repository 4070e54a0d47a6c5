/*
 * Implements three outbound clients for sermon recaps: a backup transcriber that downloads a Mux
 * audio rendition and sends it to OpenAI, Deepgram or AssemblyAI, a writer that asks the active AI
 * provider for recap JSON, and an archive client that posts a recap to a WordPress site.
 * TranscribeAsync checks the provider, picks a byte cap, calls DownloadAudioAsync, which tries
 * renditions in order through ReadCappedAsync, and then dispatches to one provider method whose
 * replies are parsed through TextField or JsonDocument. Most failures come back as a tuple holding
 * an error key, while cancellation requested by the caller's token propagates. The backup and
 * archive clients each keep one static HttpClient shared by all their calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>The backup transcriber. It downloads a finished Mux audio rendition and sends it
    /// only to the selected provider. The audio is capped and never stored locally.</summary>
    public sealed class ServiceRecapBackupClient : IServiceRecapBackup
    {
        /// <summary>
        /// Cap for audio bound for OpenAI is 25 × 1024 × 1024 = 26,214,400 bytes, and Deepgram and
        /// AssemblyAI get 80 MiB = 83,886,080 bytes; both caps are enforced while downloading,
        /// before anything is uploaded.
        /// </summary>
        public const int OpenAiMaxBytes = 25 * 1024 * 1024;
        public const int OtherMaxBytes = 80 * 1024 * 1024;
        /// <summary>
        /// One client serves the rendition downloads and every provider request, and its
        /// four-minute timeout applies to each request sent through it.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(4) };

        /// <summary>
        /// The provider name is trimmed and lowercased, so " OpenAI " selects openai. "whisper"
        /// gets its own error key, and any other unknown name, a blank key or a blank playback id
        /// fails with Recap_MakeBackupFailed before any network call.
        /// </summary>
        public async Task<(bool Ok, string Transcript, string Error)> TranscribeAsync(
            string provider, string apiKey, string playbackId, CancellationToken cancellationToken)
        {
            string name = (provider ?? string.Empty).Trim().ToLowerInvariant();
            if (name == "whisper")
                return (false, string.Empty, "Recap_MakeWhisperMissing");
            if ((name != "openai" && name != "deepgram" && name != "assembly") ||
                string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(playbackId))
                return (false, string.Empty, "Recap_MakeBackupFailed");

            // Example: "deepgram" gets cap 83,886,080, so a 30 MB rendition is accepted, while the
            // same file for "openai" ends as Recap_MakeBackupTooLarge.
            int cap = name == "openai" ? OpenAiMaxBytes : OtherMaxBytes;
            (byte[] bytes, string downloadError) = await DownloadAudioAsync(playbackId.Trim(), cap, cancellationToken)
                .ConfigureAwait(false);
            // A null array means no rendition could be used; the download's own key is passed
            // through so too-large stays distinct from failed.
            if (bytes == null) return (false, string.Empty, downloadError);
            try
            {
                switch (name)
                {
                    case "openai": return await OpenAiAsync(apiKey.Trim(), bytes, cancellationToken).ConfigureAwait(false);
                    case "deepgram": return await DeepgramAsync(apiKey.Trim(), bytes, cancellationToken).ConfigureAwait(false);
                    // The default branch is reached only for "assembly", because the earlier check
                    // rejected every other name.
                    default: return await AssemblyAsync(apiKey.Trim(), bytes, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Cancellation requested through the caller's token is rethrown rather than turned
                // into a failure tuple; a cancellation from the HttpClient timeout falls to the
                // general catch below.
                throw;
            }
            catch (Exception)
            {
                // Any other exception from a provider call, such as a network error or a timeout,
                // becomes the generic failure key.
                return (false, string.Empty, "Recap_MakeBackupFailed");
            }
        }

        /// <summary>
        /// Tries three Mux renditions in order (audio-only, then low and medium MP4) and returns
        /// the first non-empty body within the cap. A network error, I/O error or timeout on one
        /// URL moves on to the next one, but a too-large answer ends the search at once.
        /// </summary>
        private static async Task<(byte[] Bytes, string Error)> DownloadAudioAsync(
            string playbackId, int cap, CancellationToken cancellationToken)
        {
            // The playback id is escaped so characters such as '/' or '?' stay inside the path
            // segment.
            string[] urls = {
                "https://stream.mux.com/" + Uri.EscapeDataString(playbackId) + "/audio.m4a",
                "https://stream.mux.com/" + Uri.EscapeDataString(playbackId) + "/low.mp4",
                "https://stream.mux.com/" + Uri.EscapeDataString(playbackId) + "/medium.mp4"
            };
            // After all three attempts fail, the key from the last attempt is what the caller
            // sees.
            string lastError = "Recap_MakeBackupFailed";
            foreach (string url in urls)
            {
                // Reset for each URL so that an exception caught below leaves null bytes and the
                // generic key, not values from the previous attempt.
                byte[] bytes = null;
                string error = "Recap_MakeBackupFailed";
                try
                {
                    (bytes, error) = await ReadCappedAsync(url, cap, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is System.IO.IOException
                    || (ex is OperationCanceledException && !cancellationToken.IsCancellationRequested))
                {
                    // A network error or the client timeout moves on to the next rendition.
                }
                // The first URL that yields data wins, and the later renditions are never
                // requested.
                if (bytes != null && bytes.Length > 0) return (bytes, string.Empty);
                // Over the cap stops the whole download with TooLarge instead of trying the
                // remaining renditions.
                if (error == "Recap_MakeBackupTooLarge") return (null, error);
                lastError = error;
            }
            return (null, lastError);
        }

        /// <summary>
        /// Streams one URL into memory and enforces the cap twice: once against Content-Length when
        /// the header is present, and again against the running total, so a missing or understated
        /// header still cannot load more than cap bytes.
        /// </summary>
        private static async Task<(byte[] Bytes, string Error)> ReadCappedAsync(
            string url, int cap, CancellationToken cancellationToken)
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so the size checks run
            // before the body is buffered.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            using (HttpResponseMessage response = await Http.SendAsync(request,
                HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
                // A non-success status gives the generic key, which lets DownloadAudioAsync try
                // the next rendition.
                if (!response.IsSuccessStatusCode) return (null, "Recap_MakeBackupFailed");
                if (response.Content.Headers.ContentLength is long length && length > cap)
                    return (null, "Recap_MakeBackupTooLarge");
                using (System.IO.Stream stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
                using (var memory = new System.IO.MemoryStream())
                {
                    var buffer = new byte[81920];
                    int count;
                    while ((count = await stream.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        // The check comes before the write: with cap 26,214,400, holding
                        // 26,200,000 bytes and reading 20,000 more gives 26,220,000 > cap, so it
                        // returns TooLarge without storing the chunk.
                        if (memory.Length + count > cap) return (null, "Recap_MakeBackupTooLarge");
                        memory.Write(buffer, 0, count);
                    }
                    // An empty body counts as failure rather than success, so the caller moves on
                    // to the next URL.
                    return memory.Length == 0
                        ? (null, "Recap_MakeBackupFailed")
                        : (memory.ToArray(), string.Empty);
                }
            }
        }

        /// <summary>
        /// Sends a multipart form with the audio as "file" and the model "whisper-1"; on success
        /// the transcript is the JSON "text" field, read through TextField, which also rejects
        /// blank text.
        /// </summary>
        private static async Task<(bool, string, string)> OpenAiAsync(string apiKey, byte[] audio, CancellationToken cancellationToken)
        {
            using (var form = new MultipartFormDataContent())
            {
                var file = new ByteArrayContent(audio);
                // Labelled audio/mp4 with an .m4a name whichever rendition was downloaded,
                // including the MP4 fallbacks.
                file.Headers.ContentType = new MediaTypeHeaderValue("audio/mp4");
                form.Add(file, "file", "sermon.m4a");
                form.Add(new StringContent("whisper-1"), "model");
                using (var request = new HttpRequestMessage(HttpMethod.Post, "https://api.openai.com/v1/audio/transcriptions"))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
                    request.Content = form;
                    using (HttpResponseMessage response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                    {
                        // The body is read before the status check, but on failure only the
                        // generic key is returned.
                        string json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                        return response.IsSuccessStatusCode ? TextField(json, "text") : (false, string.Empty, "Recap_MakeBackupFailed");
                    }
                }
            }
        }

        /// <summary>
        /// Sends the raw bytes and takes results.channels[0].alternatives[0].transcript. A missing
        /// property, an empty channels array or a non-JSON body throws inside the try and becomes
        /// the generic failure, and an empty alternatives array or a blank transcript also fails.
        /// </summary>
        private static async Task<(bool, string, string)> DeepgramAsync(string apiKey, byte[] audio, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(
                HttpMethod.Post,
                "https://api.deepgram.com/v1/listen?model=nova-2&punctuate=true&smart_format=true"))
            {
                // The "Token" scheme value is added as-is, with no header parsing.
                request.Headers.TryAddWithoutValidation("Authorization", "Token " + apiKey);
                request.Content = new ByteArrayContent(audio);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("audio/mp4");
                using (HttpResponseMessage response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    string json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) return (false, string.Empty, "Recap_MakeBackupFailed");
                    try
                    {
                        using (JsonDocument document = JsonDocument.Parse(json))
                        {
                            JsonElement alternatives = document.RootElement.GetProperty("results").GetProperty("channels")[0]
                                .GetProperty("alternatives");
                            string transcript = alternatives.GetArrayLength() > 0
                                ? alternatives[0].GetProperty("transcript").GetString() ?? string.Empty : string.Empty;
                            return string.IsNullOrWhiteSpace(transcript)
                                ? (false, string.Empty, "Recap_MakeBackupFailed")
                                : (true, transcript.Trim(), string.Empty);
                        }
                    }
                    catch (Exception)
                    {
                        return (false, string.Empty, "Recap_MakeBackupFailed");
                    }
                }
            }
        }

        /// <summary>
        /// Runs in three steps: upload the bytes to get upload_url, start a transcript job with
        /// that URL to get an id, then poll the job until its status is completed or error. Each of
        /// the 12 polls waits 3 seconds first, so a job still unfinished after about 36 seconds
        /// plus request time is reported as failure.
        /// </summary>
        private static async Task<(bool, string, string)> AssemblyAsync(string apiKey, byte[] audio, CancellationToken cancellationToken)
        {
            using (var upload = new HttpRequestMessage(HttpMethod.Post, "https://api.assemblyai.com/v2/upload"))
            {
                // The key goes into Authorization bare, with no scheme, so it is added without
                // validation.
                upload.Headers.TryAddWithoutValidation("Authorization", apiKey);
                upload.Content = new ByteArrayContent(audio);
                upload.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                using (HttpResponseMessage uploaded = await Http.SendAsync(upload, cancellationToken).ConfigureAwait(false))
                {
                    string uploadJson = await uploaded.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    if (!uploaded.IsSuccessStatusCode) return (false, string.Empty, "Recap_MakeBackupFailed");
                    (bool uploadedText, string audioUrl, _) = TextField(uploadJson, "upload_url");
                    if (!uploadedText) return (false, string.Empty, "Recap_MakeBackupFailed");
                    using (var start = new HttpRequestMessage(HttpMethod.Post, "https://api.assemblyai.com/v2/transcript"))
                    {
                        start.Headers.TryAddWithoutValidation("Authorization", apiKey);
                        // JsonSerializer.Serialize quotes and escapes the URL, so the hand-built
                        // body stays valid JSON with a single audio_url string.
                        start.Content = new StringContent("{\"audio_url\":" + JsonSerializer.Serialize(audioUrl)
                            + "}", Encoding.UTF8, "application/json");
                        using (HttpResponseMessage started = await Http.SendAsync(start, cancellationToken).ConfigureAwait(false))
                        {
                            string startJson = await started.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                            if (!started.IsSuccessStatusCode) return (false, string.Empty, "Recap_MakeBackupFailed");
                            (bool startedText, string id, _) = TextField(startJson, "id");
                            if (!startedText) return (false, string.Empty, "Recap_MakeBackupFailed");
                            for (int poll = 0; poll < 12; poll++)
                            {
                                // The wait comes before each check, so the job is never queried
                                // right after starting; cancellation during the wait throws out to
                                // TranscribeAsync, which rethrows it.
                                await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken).ConfigureAwait(false);
                                using (var look = new HttpRequestMessage(HttpMethod.Get, "https://api.assemblyai.com/v2/transcript/"
                                    + Uri.EscapeDataString(id)))
                                {
                                    look.Headers.TryAddWithoutValidation("Authorization", apiKey);
                                    using (HttpResponseMessage status = await Http.SendAsync(look, cancellationToken).ConfigureAwait(false))
                                    {
                                        string statusJson = await status.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                                        if (!status.IsSuccessStatusCode) return (false, string.Empty, "Recap_MakeBackupFailed");
                                        (bool statusText, string state, _) = TextField(statusJson, "status");
                                        // Status is compared case-insensitively; any other status,
                                        // or a body with no status, keeps the loop polling.
                                        if (statusText && state.Equals("completed", StringComparison.OrdinalIgnoreCase))
                                            return TextField(statusJson, "text");
                                        if (statusText && state.Equals("error", StringComparison.OrdinalIgnoreCase))
                                            return (false, string.Empty, "Recap_MakeBackupFailed");
                                    }
                                }
                            }
                            // Reached when the twelfth check still shows neither completed nor
                            // error.
                            return (false, string.Empty, "Recap_MakeBackupFailed");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one top-level string property and returns it trimmed, in the same (ok, text,
        /// error) shape the provider methods return. A missing property, a non-string value, blank
        /// text or invalid JSON gives the generic key. Example: {"text":"  Amen "} with name "text"
        /// returns (true, "Amen", "").
        /// </summary>
        private static (bool, string, string) TextField(string json, string name)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (!document.RootElement.TryGetProperty(name, out JsonElement value) ||
                        value.ValueKind != JsonValueKind.String)
                        return (false, string.Empty, "Recap_MakeBackupFailed");
                    string text = (value.GetString() ?? string.Empty).Trim();
                    return text.Length == 0
                        ? (false, string.Empty, "Recap_MakeBackupFailed")
                        : (true, text, string.Empty);
                }
            }
            catch (JsonException)
            {
                return (false, string.Empty, "Recap_MakeBackupFailed");
            }
        }
    }

    /// <summary>
    /// Produces recap JSON through whichever AI provider AiServices reports as active, using its
    /// stored key and model together with a fixed instruction string; the returned text is passed
    /// on without being parsed.
    /// </summary>
    public sealed class ServiceRecapAiWriter : IServiceRecapWriter
    {
        public async Task<(bool Ok, string Json, string Error)> WriteAsync(string prompt, CancellationToken cancellationToken)
        {
            // Cancellation is checked only here, because the token is not handed to AnswerAsync.
            cancellationToken.ThrowIfCancellationRequested();
            IAiProvider provider = AiServices.Active();
            string key = AiServices.ReadActiveKey();
            // A blank key yields "no-key", which is distinct from the failure key used for an
            // unsupported provider or an empty answer.
            if (string.IsNullOrWhiteSpace(key)) return (false, string.Empty, "no-key");
            if (!provider.Supports(AiCapability.TextChat))
                return (false, string.Empty, "Recap_MakeAiFailed");
            AskLorleVelResult result = await provider.AnswerAsync(
                key, AiServices.ReadActiveModel(), "You write sermon recaps as JSON.", null, prompt ?? string.Empty)
                .ConfigureAwait(false);
            // A result marked Ok but with blank text still counts as failure.
            return result.Ok && !string.IsNullOrWhiteSpace(result.Text)
                ? (true, result.Text, string.Empty)
                : (false, string.Empty, "Recap_MakeAiFailed");
        }
    }

    /// <summary>Calls the receiving website using the tenant's stored WordPress credentials.
    /// A specific website answer distinguishes a missing match from an attempted save failure.</summary>
    public sealed class ServiceRecapArchiveClient : IServiceRecapArchive
    {
        /// <summary>
        /// Shared by all saves, with a 40-second timeout per request.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(40) };

        /// <summary>
        /// Posts the recap's website fields with attach_existing set to "1" to the site's sermons
        /// endpoint and maps the answer: 404 to no-match, 401 or 403 to no-signin, any other
        /// success to saved, and everything else to failed.
        /// </summary>
        public async Task<(bool Saved, string Error)> AttachAsync(ServiceRecapRecord record, CancellationToken cancellationToken)
        {
            // A null record is replaced by an empty one, so the post still goes out with default
            // fields instead of throwing.
            record ??= new ServiceRecapRecord();
            string baseUrl;
            string username;
            string password;
            try
            {
                // Trailing slashes are removed so the endpoint path joins with a single slash.
                baseUrl = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');
                ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
                username = login.Username;
                password = login.AppPassword;
            }
            catch (Exception)
            {
                // Any exception while reading the site URL or the stored login is treated as not
                // signed in.
                return (false, "no-signin");
            }
            // A blank username, a blank password or a base URL that AbsoluteRequestUrl rejects
            // also counts as not signed in, and no request is sent.
            if (username.Trim().Length == 0 || string.IsNullOrWhiteSpace(password) ||
                !AbsoluteRequestUrl.TryUse(baseUrl, "The recap was not saved.", out _))
                return (false, "no-signin");
            Dictionary<string, string> fields = ServiceRecapText.WebsiteFields(record);
            // Set after WebsiteFields so this value replaces any attach_existing entry that method
            // produced.
            fields["attach_existing"] = "1";
            string payload = JsonSerializer.Serialize(fields);
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, baseUrl + "/wp-json/lorlevel/v1/sermons"))
                {
                    // The Basic token is "username:password" in UTF-8, base64-encoded; the
                    // username is trimmed but the password is used exactly as stored.
                    string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(username.Trim() + ":" + password));
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
                    request.Headers.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + token);
                    request.Headers.UserAgent.ParseAdd("LorleVel");
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                    {
                        // 404 is checked before the general status test, so a missing match is
                        // reported apart from a failed save.
                        if (response.StatusCode == HttpStatusCode.NotFound) return (false, "no-match");
                        if (response.StatusCode == HttpStatusCode.Unauthorized ||
                            response.StatusCode == HttpStatusCode.Forbidden) return (false, "no-signin");
                        return response.IsSuccessStatusCode ? (true, string.Empty) : (false, "failed");
                    }
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Caller cancellation propagates, while timeouts and network errors fall through
                // to "failed".
                throw;
            }
            catch (Exception)
            {
                return (false, "failed");
            }
        }
    }
}
