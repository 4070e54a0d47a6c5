using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Asks the church website's LorleVel plugin for a backup: check that it can make one, start a
    /// job, step it until it is ready, read the archive in pieces and delete the job. Every call
    /// signs in with the WordPress user and app password, over HTTPS only. A failed request comes
    /// back as a reply with status 0 instead of an exception; only the caller's cancel throws.
    /// </summary>
    public static class WebsiteBackupClient
    {
        public const string Route = "/wp-json/lorlevel/v1/backup";

        /// <summary>The oldest plugin that can make a website backup.</summary>
        public static readonly Version MinimumVersion = new Version(1, 1, 7);

        private static readonly TimeSpan CheckTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan StepTimeout = TimeSpan.FromMinutes(3);

        public static Task<WebsiteBackupReply> CheckAsync(string siteUrl, string username, string appPassword, HttpMessageHandler? handler = null, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Get, siteUrl, username, appPassword, Route, null, CheckTimeout, true, handler, cancellationToken);

        /// <summary>Starts a job; include is database, uploads or full.</summary>
        public static Task<WebsiteBackupReply> StartAsync(string siteUrl, string username, string appPassword, string include, HttpMessageHandler? handler = null, CancellationToken cancellationToken = default)
        {
            string body = JsonSerializer.Serialize(new { include = WebsiteBackupRules.NormalizeInclude(include) });
            return SendAsync(HttpMethod.Post, siteUrl, username, appPassword, Route + "/jobs", body, StepTimeout, false, handler, cancellationToken);
        }

        /// <summary>Lets the website do the next piece of the job and says where it stands.</summary>
        public static Task<WebsiteBackupReply> StepAsync(string siteUrl, string username, string appPassword, string jobId, HttpMessageHandler? handler = null, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Post, siteUrl, username, appPassword, JobRoute(jobId) + "/step", "{}", StepTimeout, false, handler, cancellationToken);

        /// <summary>Removes the job and its archive from the website. Never throws.</summary>
        public static async Task<WebsiteBackupReply> DeleteAsync(string siteUrl, string username, string appPassword, string jobId, HttpMessageHandler? handler = null, CancellationToken cancellationToken = default)
        {
            try
            {
                return await SendAsync(HttpMethod.Delete, siteUrl, username, appPassword, JobRoute(jobId), null, CheckTimeout, false, handler, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception error)
            {
                SimpleFileLogger.WriteWarning("Website backup: the job on the website was not deleted. " + error.GetType().Name);
                return new WebsiteBackupReply { Message = error.GetType().Name };
            }
        }

        /// <summary>
        /// Reads up to length bytes of the finished archive from offset on, with an HTTP range
        /// request. Total is the size of the whole archive; an offset at or past the end gives an
        /// empty piece.
        /// </summary>
        public static async Task<WebsiteBackupChunk> DownloadAsync(string siteUrl, string username, string appPassword, string jobId, long offset, int length, HttpMessageHandler? handler = null, CancellationToken cancellationToken = default)
        {
            string root = Root(siteUrl);
            if (root.Length == 0 || !HasLogin(username, appPassword))
            {
                return new WebsiteBackupChunk { Message = "The website address or sign-in is not usable." };
            }
            using (CancellationTokenSource limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            using (HttpClient client = NewClient(handler, username, appPassword))
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, root + JobRoute(jobId) + "/archive"))
            {
                limit.CancelAfter(StepTimeout);
                request.Headers.Range = new RangeHeaderValue(offset, offset + Math.Max(length, 1) - 1);
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, limit.Token).ConfigureAwait(false))
                    {
                        int status = (int)response.StatusCode;
                        ContentRangeHeaderValue? range = response.Content.Headers.ContentRange;
                        if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                        {
                            return new WebsiteBackupChunk { Ok = true, Status = status, Total = range?.Length ?? offset };
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            return new WebsiteBackupChunk { Status = status, Message = response.ReasonPhrase ?? string.Empty };
                        }
                        byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (response.StatusCode != HttpStatusCode.PartialContent)
                        {
                            // The website ignored the range and sent the whole archive: everything
                            // from offset on is handed back at once, so it is not fetched again.
                            long whole = bytes.Length;
                            int start = (int)Math.Min(offset, whole);
                            byte[] rest = new byte[whole - start];
                            Buffer.BlockCopy(bytes, start, rest, 0, rest.Length);
                            return new WebsiteBackupChunk { Ok = true, Status = status, Total = whole, Bytes = rest };
                        }
                        return new WebsiteBackupChunk { Ok = true, Status = status, Total = range?.Length ?? offset + bytes.Length, Bytes = bytes };
                    }
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    return new WebsiteBackupChunk { Message = Strings.WebsiteBackup_TimedOut };
                }
                catch (HttpRequestException error)
                {
                    return new WebsiteBackupChunk { Message = error.GetType().Name };
                }
            }
        }

        /// <summary>
        /// Empty when the website can make a backup; else the backup log code that says why not.
        /// The plugin's version and edition are judged only on a check reply.
        /// </summary>
        public static string ReadinessCode(WebsiteBackupReply? reply)
        {
            if (reply == null) return BackupLog.CodeWebsiteOffline;
            if (reply.TimedOut) return BackupLog.CodeWebsiteTimeout;
            if (reply.Status == 0) return BackupLog.CodeWebsiteOffline;
            if (reply.Status == 401) return BackupLog.CodeWebsiteLogin;
            if (reply.Status == 403) return BackupLog.CodeWebsiteAdmin;
            if (reply.Status == 404) return BackupLog.CodeWebsitePlugin;
            if (!reply.Ok) return BackupLog.CodeWebsiteOffline;
            if (reply.VersionChecked)
            {
                if (string.Equals(reply.Error, "free-plugin", StringComparison.Ordinal)) return BackupLog.CodeWebsiteFreePlugin;
                if (!Version.TryParse(reply.Version, out Version? version) || version < MinimumVersion) return BackupLog.CodeWebsitePlugin;
            }
            return string.Empty;
        }

        /// <summary>The text with the secret (and its form without spaces) hidden.</summary>
        public static string Redact(string? text, string? secret)
        {
            string result = text ?? string.Empty;
            string hidden = secret ?? string.Empty;
            if (hidden.Trim().Length == 0) return result;
            result = result.Replace(hidden, "[hidden]");
            string joined = hidden.Replace(" ", string.Empty);
            if (joined.Length > 0) result = result.Replace(joined, "[hidden]");
            return result;
        }

        private static string JobRoute(string jobId) => Route + "/jobs/" + Uri.EscapeDataString(jobId ?? string.Empty);

        /// <summary>The site without trailing slashes, or empty when it is not an HTTPS address.</summary>
        private static string Root(string siteUrl)
        {
            string root = (siteUrl ?? string.Empty).Trim().TrimEnd('/');
            return Uri.TryCreate(root, UriKind.Absolute, out Uri? parsed) && parsed != null && parsed.Scheme == Uri.UriSchemeHttps ? root : string.Empty;
        }

        private static bool HasLogin(string username, string appPassword)
            => (username ?? string.Empty).Trim().Length > 0 && !string.IsNullOrWhiteSpace(appPassword);

        private static HttpClient NewClient(HttpMessageHandler? handler, string username, string appPassword)
        {
            // A handler the caller passes in stays alive after the client is disposed.
            HttpClient client = handler == null ? new HttpClient() : new HttpClient(handler, disposeHandler: false);
            // Each call has its own limit (a linked token), so the client itself never times out first.
            client.Timeout = Timeout.InfiniteTimeSpan;
            string token = Convert.ToBase64String(Encoding.UTF8.GetBytes((username ?? string.Empty).Trim() + ":" + (appPassword ?? string.Empty)));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", token);
            // The same credentials go out in a second header too, for sites where the standard
            // Authorization header does not get through.
            client.DefaultRequestHeaders.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + token);
            client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        private static async Task<WebsiteBackupReply> SendAsync(HttpMethod method, string siteUrl, string username, string appPassword, string route, string? json, TimeSpan timeout, bool check, HttpMessageHandler? handler, CancellationToken cancellationToken)
        {
            string root = Root(siteUrl);
            if (root.Length == 0 || !HasLogin(username, appPassword))
            {
                return new WebsiteBackupReply { LogDetail = "The website address is not HTTPS or the sign-in is missing." };
            }
            using (CancellationTokenSource limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            using (HttpClient client = NewClient(handler, username, appPassword))
            using (HttpRequestMessage request = new HttpRequestMessage(method, root + route))
            {
                limit.CancelAfter(timeout);
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request, limit.Token).ConfigureAwait(false))
                    {
                        string body = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return Read((int)response.StatusCode, response.IsSuccessStatusCode, body, check);
                    }
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    return new WebsiteBackupReply { TimedOut = true, Message = Strings.WebsiteBackup_TimedOut, LogDetail = "No answer within " + timeout.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " seconds." };
                }
                catch (HttpRequestException error)
                {
                    return new WebsiteBackupReply { Message = error.GetType().Name, LogDetail = error.Message };
                }
            }
        }

        /// <summary>
        /// Reads the plugin's JSON answer: version, edition, job_id, status, phase, bytes, error
        /// and message. A body that is not JSON keeps only the HTTP status.
        /// </summary>
        private static WebsiteBackupReply Read(int status, bool ok, string body, bool check)
        {
            string version = string.Empty, edition = string.Empty, jobId = string.Empty, jobStatus = string.Empty;
            string phase = string.Empty, error = string.Empty, message = string.Empty;
            long bytes = 0;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body))
                {
                    JsonElement root = document.RootElement;
                    if (root.ValueKind == JsonValueKind.Object)
                    {
                        version = Text(root, "version");
                        edition = Text(root, "edition");
                        jobId = Text(root, "job_id");
                        jobStatus = Text(root, "status");
                        phase = Text(root, "phase");
                        error = Text(root, "error");
                        message = Text(root, "message");
                        if (root.TryGetProperty("bytes", out JsonElement size) && size.ValueKind == JsonValueKind.Number && size.TryGetInt64(out long value)) bytes = value;
                        // A WordPress error answer names its reason in "code".
                        if (error.Length == 0 && !ok) error = Text(root, "code");
                    }
                }
            }
            catch (JsonException)
            {
            }
            if (check && ok && string.Equals(edition, "free", StringComparison.OrdinalIgnoreCase)) error = "free-plugin";
            return new WebsiteBackupReply
            {
                Ok = ok,
                Status = status,
                Bytes = bytes,
                Message = message,
                JobId = jobId,
                JobStatus = jobStatus,
                Error = error,
                Version = version,
                VersionChecked = check && ok,
                Phase = phase,
                LogDetail = body ?? string.Empty
            };
        }

        private static string Text(JsonElement root, string name)
        {
            if (!root.TryGetProperty(name, out JsonElement value)) return string.Empty;
            return value.ValueKind == JsonValueKind.String ? value.GetString() ?? string.Empty
                : value.ValueKind == JsonValueKind.Number ? value.GetRawText() : string.Empty;
        }
    }
}
