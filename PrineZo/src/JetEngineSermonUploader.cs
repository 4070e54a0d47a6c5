/*
 * Publishes a sermon record to a WordPress site through its REST API, signing every request with
 * HTTP Basic credentials that the constructor sets once on a shared HttpClient. UploadSermonAsync
 * first sends each attachment file that exists on disk (thumbnail, notes, announcements) through
 * UploadMediaAsync. It turns each returned media id into a URL with GetMediaUrlAsync, then posts
 * one JSON record that carries those URLs and, when a published service recap matches the date,
 * that recap's website fields. Before the post, LorleVelSermonRouteAvailable probes the site to
 * choose between the LorleVel sermon route and the default route. Progress is a 0–100 percentage
 * split evenly over the steps, and each outcome is shown in a prompt and returned as 1 or -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrineZo
{
    /// <summary>
    /// Uploads a sermon to your JetEngine site using Application Password.
    /// </summary>
    public class JetEngineSermonUploader : IDisposable
    {
        /// <summary>
        /// One client is shared by every request the uploader makes and carries the authentication
        /// headers, so it lives until Dispose.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Endpoints are built by appending paths that start with "/", so this root must not end
        /// with a slash.
        /// </summary>
        private readonly string _siteUrl;

        public JetEngineSermonUploader(string siteUrl, string username, string appPassword)
        {
            // Base site URL is kept without a trailing slash.
            _siteUrl = siteUrl.TrimEnd('/');
            _httpClient = new HttpClient();

            // The Application Password becomes an HTTP Basic Authorization header on every request.
            string auth = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes($"{username}:{appPassword}"));
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", auth);
            // The same Basic credential is also sent in a custom header; TryAddWithoutValidation
            // adds it without checking the header format.
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("X-Lorlevel-Authorization", $"Basic {auth}");
            _httpClient.DefaultRequestHeaders.Add("User-Agent", "LorleVelSermonUploader/1.0");
        }

        /// <summary>
        /// Returns 1 when the sermon record is accepted and -1 on any failure, cancellation or
        /// unusable site address. A media upload that fails does not stop the record; its field is
        /// simply sent empty.
        /// </summary>
        public async Task<int> UploadSermonAsync(
            string title,
            DateTime sermonDate,
            string preacher,
            string seriesName,
            string muxEmbedCode,
            string scriptureReferences,
            string? thumbnailPath = null,
            string? notesPdfPath = null,
            string? announcementsPath = null,
            IProgress<double>? progress = null,
            CancellationToken cancellationToken = default)
        {
            string? thumbnailUrl = null;
            string? notesUrl = null;
            string? announcementsUrl = null;
            // One step for the sermon record plus one for each attachment that exists. With a
            // thumbnail and notes present, totalSteps is 3.
            double totalSteps = 1d;

            if (!string.IsNullOrEmpty(thumbnailPath) && File.Exists(thumbnailPath)) totalSteps++;
            if (!string.IsNullOrEmpty(notesPdfPath) && File.Exists(notesPdfPath)) totalSteps++;
            if (!string.IsNullOrEmpty(announcementsPath) && File.Exists(announcementsPath)) totalSteps++;

            // Each step reports its start as currentStep / totalSteps before incrementing. With 3
            // steps the starts are 0%, 33.3% and 66.7%.
            double currentStep = 0;

            // Check that the church website address is usable before any upload is attempted.
            if (!AbsoluteRequestUrl.TryUse(_siteUrl,
                "The sermon was not uploaded.", out string websiteAddressProblem))
            {
                // The problem text is shown and the method stops before any request is made.
                PrineZoMain.Instance.PromptForResponse(
                    "WordPress sign-in", websiteAddressProblem,
                    "Continue", false, "", "", false, "", false);
                return -1;
            }

            try
            {
                // 1. Upload thumbnail if provided
                if (!string.IsNullOrEmpty(thumbnailPath) && File.Exists(thumbnailPath))
                {
                    progress?.Report(currentStep++ / totalSteps * 100);
                    // The inner lambda reads currentStep when it runs, after the increment, so
                    // currentStep - 1 is this step's index. A media progress of 50 on step 0 of 3
                    // maps to (0 + 0.5) / 3 * 100 ≈ 16.7%.
                    int thumbnailId = await UploadMediaAsync(
                        thumbnailPath,
                        $"{title} Thumbnail",
                        new Progress<double>(p => progress?.Report(((currentStep - 1) + (p / 100)) / totalSteps * 100)),
                        cancellationToken);

                    // An id of -1 means the upload was skipped or failed; the URL stays null and
                    // is later sent as an empty string.
                    if (thumbnailId > 0)
                    {
                        thumbnailUrl = await GetMediaUrlAsync(thumbnailId);
                    }
                }

                // 2. Upload notes if provided
                if (!string.IsNullOrEmpty(notesPdfPath) && File.Exists(notesPdfPath))
                {
                    progress?.Report(currentStep++ / totalSteps * 100);
                    int notesId = await UploadMediaAsync(
                        notesPdfPath,
                        $"{title} Notes",
                        new Progress<double>(p => progress?.Report(((currentStep - 1) + (p / 100)) / totalSteps * 100)),
                        cancellationToken);

                    if (notesId > 0)
                    {
                        notesUrl = await GetMediaUrlAsync(notesId);
                    }
                }

                // 3. Upload announcements if provided
                if (!string.IsNullOrEmpty(announcementsPath) && File.Exists(announcementsPath))
                {
                    progress?.Report(currentStep++ / totalSteps * 100);
                    int announcementsId = await UploadMediaAsync(
                        announcementsPath,
                        $"{title} Announcements",
                        new Progress<double>(p => progress?.Report(((currentStep - 1) + (p / 100)) / totalSteps * 100)),
                        cancellationToken);

                    if (announcementsId > 0)
                    {
                        announcementsUrl = await GetMediaUrlAsync(announcementsId);
                    }
                }

                // 4. Create sermon record
                progress?.Report(currentStep++ / totalSteps * 100);

                // Null series, embed code and scripture become empty strings, but title and
                // preacher are trimmed directly, so a null there throws and ends in the general
                // catch.
                var data = new Dictionary<string, string>
                {
                    ["sermon_title"] = title.Trim(),
                    ["sermon_date"] = sermonDate.ToString("yyyy-MM-dd"),
                    ["preacher"] = preacher.Trim(),
                    ["mux_embed_code"] = muxEmbedCode ?? "",
                    ["scripture"] = scriptureReferences ?? "",
                    ["sermon_series"] = seriesName?.Trim() ?? "",
                    ["sermon_thumbnail"] = thumbnailUrl ?? "",
                    ["sermon_notes"] = notesUrl ?? "",
                    ["announcements"] = announcementsUrl ?? ""
                };

                // If a service recap for the same date has been published, its website fields
                // are sent with the sermon record.
                var published = ServiceRecapStore.LatestOpen();
                // The recap matches only when its ServiceDate string equals the sermon date in the
                // same yyyy-MM-dd form, compared ordinally.
                string publishedDate = sermonDate.ToString("yyyy-MM-dd");
                if (published != null
                    && string.Equals(published.Status, "published", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(published.ServiceDate, publishedDate, StringComparison.Ordinal))
                {
                    // Captions are flagged only when the captions setting is on and the recap
                    // language has Mux captions available; the flag is set on the recap before its
                    // fields are read.
                    published.ShowCaptions = ServiceRecapStore.LoadSettings().CaptionsOnVideo
                        && ServiceRecapLanguage.MuxCaptionsAvailable(ServiceRecapStore.LoadSettings().RecapLanguage);
                    foreach (var pair in ServiceRecapText.WebsiteFields(published))
                    {
                        // Blank recap fields are skipped, so they never clear a sermon value with
                        // the same key; a non-blank field replaces it.
                        if (!string.IsNullOrWhiteSpace(pair.Value))
                        {
                            data[pair.Key] = pair.Value;
                        }
                    }
                    // Both flags are sent as the strings "1" or "0", because the record is a
                    // string-to-string map.
                    data["service_recap_captions"] = published.ShowCaptions ? "1" : "0";
                    data["service_recap_published"] = "1";
                }

                var json = JsonConvert.SerializeObject(data);
                // A cancellation during the probe propagates to the cancellation handler below,
                // not to a route choice.
                bool useLorleVelRoute = await LorleVelSermonRouteAvailable(cancellationToken);
                HttpResponseMessage? response = null;

                // At most two POSTs: the LorleVel route first when the probe found it, then the
                // default route. Without the LorleVel route the loop posts once and stops.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    bool tryLorleVel = useLorleVelRoute && attempt == 0;
                    if (attempt == 1 && !useLorleVelRoute)
                    {
                        break;
                    }

                    // The callback maps bytes sent onto the final step, dividing by ContentLength,
                    // or by 1 when the length is unknown. Halfway through the body on step 2 of 3,
                    // it reports (2 + 0.5) / 3 * 100 ≈ 83.3%.
                    using (var contentBody = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
                    using (var stepContent = new FormSaveStreamToJetEngine.ProgressableStreamContent(
                        contentBody, 4096,
                        totalBytes => progress?.Report(((currentStep - 1) + ((double)totalBytes / (contentBody.Headers.ContentLength ?? 1))) / totalSteps * 100)))
                    {
                        // UploadUrl picks the LorleVel route when tryLorleVel is true and the
                        // default route otherwise.
                        response = await _httpClient.PostAsync(
                            SermonWebsiteRoute.UploadUrl(_siteUrl, tryLorleVel),
                            stepContent,
                            cancellationToken);
                    }

                    // Only a 404 from the LorleVel route falls through to the second attempt; any
                    // other outcome, success or error, is final.
                    if (response.IsSuccessStatusCode || response.StatusCode != System.Net.HttpStatusCode.NotFound || !tryLorleVel)
                    {
                        break;
                    }

                    // The 404 response is released and cleared before the default route is tried,
                    // so response reflects only the last attempt.
                    response.Dispose();
                    response = null;
                }

                // A null response here means no attempt kept a response; it is reported as "No
                // response" instead of reading a body.
                if (response == null || !response.IsSuccessStatusCode)
                {
                    string errorContent = response == null
                        ? "The sermon route did not answer."
                        : await response.Content.ReadAsStringAsync(cancellationToken);
                    string statusText = response == null
                        ? "No response"
                        : response.StatusCode.ToString();
                    PrineZoMain.Instance.PromptForResponse("Upload Failed", $"Status: {statusText}\nError: {errorContent}", "OK", false, "", "", false, "", false);
                    return -1;
                }

                // Success forces 100%, whatever the byte callbacks last reported.
                progress?.Report(100);
                PrineZoMain.Instance.PromptForResponse("Success", "Sermon uploaded successfully!", "OK", false, "", "", false, "", false);
                return 1;
            }
            catch (OperationCanceledException)
            {
                PrineZoMain.Instance.PromptForResponse("Cancelled", "Upload was cancelled.", "OK", false, "", "", false, "", false);
                return -1;
            }
            catch (Exception ex) when (AbsoluteRequestUrl.IsInvalidRequestUri(ex))
            {
                const string message = "The church website address is not set. "
                    + "Enter a full address that starts with https:// on Edit Church. Nothing was sent.";
                SimpleFileLogger.WriteWarning("The sermon was not uploaded. " + message, ex);
                PrineZoMain.Instance.PromptForResponse(
                    "WordPress sign-in", message,
                    "OK", false, "", "", false, "", false);
                return -1;
            }
            catch (Exception ex)
            {
                PrineZoMain.Instance.PromptForResponse("Error", $"Upload failed: {ex.Message}", "OK", false, "", "", false, "", false);
                return -1;
            }
        }

        private async Task<bool> LorleVelSermonRouteAvailable(CancellationToken cancellationToken)
        {
            // Probe the discovery document before choosing a POST route.
            try
            {
                // Only a successful response whose catalogue lists the sermon route enables the
                // LorleVel route; network and parse errors return false.
                using var response = await _httpClient.GetAsync(_siteUrl + "/wp-json/lorlevel/v1", cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                string catalogue = await response.Content.ReadAsStringAsync(cancellationToken);
                return SermonWebsiteRoute.IndexListsSermons(catalogue);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than turned into false, so the caller shows its
                // cancelled prompt.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the new media id, or -1 in a test run, for a missing file, or when the upload
        /// fails. Progress here is 0–100 for this one file.
        /// </summary>
        private async Task<int> UploadMediaAsync(string filePath, string title, IProgress<double>? progress = null, CancellationToken ct = default)
        {
            // Reporting 100 on the blocked path lets the caller's step still reach its end.
            if (TestRun.IsActive) { SimpleFileLogger.LogInfo(Strings.Get("TestRun_UploadBlocked")); progress?.Report(100); return -1; }
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                progress?.Report(100);
                return -1;
            }

            try
            {
                // The whole file is read into memory; its length is the denominator for byte
                // progress.
                var fileBytes = await File.ReadAllBytesAsync(filePath, ct);
                var fileName = Path.GetFileName(filePath);

                using var multipartContent = new MultipartFormDataContent();
                var fileContent = new ByteArrayContent(fileBytes);
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(GetMimeType(fileName));
                multipartContent.Add(fileContent, "file", fileName);
                multipartContent.Add(new StringContent(title), "title");

                using var progressContent = new FormSaveStreamToJetEngine.ProgressableStreamContent(
                    multipartContent,
                    8192,
                    totalBytes => {
                        // Example: 4,000 bytes sent of a 16,000-byte file reports 25.
                        double currentProgress = (totalBytes * 100.0) / fileBytes.Length;
                        progress?.Report(currentProgress);
                    });

                var response = await _httpClient.PostAsync($"{_siteUrl}/wp-json/wp/v2/media", progressContent, ct);
                if (!response.IsSuccessStatusCode)
                {
                    var errorContent = await response.Content.ReadAsStringAsync(ct);
                    PrineZoMain.Instance.PromptForResponse("Media Upload Failed", $"Status: {response.StatusCode}\nError: {errorContent}", "OK", false, "", "", false, "", false);
                    // Progress drops back to 0 on failure; the -1 result leaves the caller's field
                    // empty.
                    progress?.Report(0);
                    return -1;
                }

                var jsonResponse = await response.Content.ReadAsStringAsync(ct);
                var mediaData = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonResponse);
                progress?.Report(100);
                // The numeric id from the created media JSON is what GetMediaUrlAsync later looks
                // up.
                return mediaData["id"].Value<int>();
            }
            catch (OperationCanceledException)
            {
                progress?.Report(0);
                // Progress is reset before rethrowing, so UploadSermonAsync handles the
                // cancellation and shows its prompt.
                throw;
            }
            catch (Exception ex)
            {
                PrineZoMain.Instance.PromptForResponse("Media Upload Error", $"Upload failed: {ex.Message}", "OK", false, "", "", false, "", false);
                progress?.Report(0);
                return -1;
            }
        }

        /// <summary>
        /// Returns the media item's source_url, or null when the request fails or the field is
        /// absent. It takes no cancellation token, and its exceptions reach the caller's catch
        /// blocks.
        /// </summary>
        private async Task<string?> GetMediaUrlAsync(int mediaId)
        {
            var response = await _httpClient.GetAsync($"{_siteUrl}/wp-json/wp/v2/media/{mediaId}");
            if (!response.IsSuccessStatusCode)
                return null;

            var json = await response.Content.ReadAsStringAsync();
            var media = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(json);
            return media["source_url"]?.Value<string>();
        }

        /// <summary>
        /// Example: "Notes.PDF" gives ".pdf", which maps to application/pdf. An unknown extension,
        /// or none at all, falls back to application/octet-stream.
        /// </summary>
        private string GetMimeType(string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLower();
            return extension switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".pdf" => "application/pdf",
                _ => "application/octet-stream"
            };
        }

        public void Dispose()
        {
            // After this the shared client cannot send, so the uploader must not be used again.
            _httpClient?.Dispose();
        }
    }
}
