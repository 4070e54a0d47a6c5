/*
 * Queues a report about the installed license and sends it to a registry web endpoint.
 * QueueInstalledLicense builds the JSON with BuildJson, saves it to the first writable
 * pending-report file and starts SendPendingInBackground. That send can also be started on its own
 * at start-up. SendPending holds a lock while it walks the pending-file locations: it loads the
 * endpoint and secret from a config file, posts through PostReportAsync, and deletes a file only
 * when IsDelivered accepts the reply. Both file lookups first copy files from an old app-data
 * folder into the new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    public sealed class ChurchRegistryConfig
    {
        /// <summary>
        /// Without a url line in the config file, this built-in address is used. An empty Secret
        /// makes TryParseConfig fail.
        /// </summary>
        public string Url { get; init; } = ChurchRegistryReport.DefaultUrl;
        public string Secret { get; init; } = string.Empty;
    }

    public readonly struct ChurchRegistryPostResult
    {
        public ChurchRegistryPostResult(int statusCode, string body)
        {
            StatusCode = statusCode;
            // A null body is stored as empty, so IsDelivered and RefusalReason can read it without
            // null checks.
            Body = body ?? string.Empty;
        }

        public int StatusCode { get; }
        public string Body { get; }

        public bool Delivered => ChurchRegistryReport.IsDelivered(StatusCode, Body);
    }

    public static class ChurchRegistryReport
    {
        public const string DefaultUrl = "https://registry.example/?rest_route=/church-registry/v1/activation";
        /// <summary>
        /// Each post gives up after four seconds. The resulting exception stops the send loop until
        /// the next run.
        /// </summary>
        public static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Lets only one SendPending run at a time, so two background sends cannot post or delete
        /// the same file together.
        /// </summary>
        private static readonly object Gate = new();

        public static string? BuildJson(
            string churchName,
            bool sharePhone,
            string phone,
            string licenseId,
            string appVersion,
            string? supportNumber = null,
            string? supportThrough = null)
        {
            string id = (licenseId ?? string.Empty).Trim();
            // A missing or over-long license id means no report at all: the caller gets null and
            // queues nothing.
            if (id.Length == 0 || id.Length > 64) return null;
            string name = (churchName ?? string.Empty).Trim();
            // Name, version and phone are trimmed and cut to 200, 80 and 40 characters; a blank
            // name becomes "Church".
            if (name.Length == 0) name = "Church";
            if (name.Length > 200) name = name.Substring(0, 200);
            string version = (appVersion ?? string.Empty).Trim();
            if (version.Length > 80) version = version.Substring(0, 80);

            string? sharedPhone = null;
            // The phone goes into the body only when sharing is allowed and something is left
            // after trimming. share_phone itself is always sent.
            if (sharePhone)
            {
                string p = (phone ?? string.Empty).Trim();
                if (p.Length > 40) p = p.Substring(0, 40);
                if (p.Length > 0) sharedPhone = p;
            }

            var body = new Dictionary<string, object?>
            {
                ["church_name"] = name,
                ["share_phone"] = sharePhone,
                ["license_id"] = id,
                ["app_version"] = version
            };
            if (sharedPhone != null)
                body["phone"] = sharedPhone;
            // support_number is sent only when it normalizes to the SW-dddd-dddd form.
            string number = NormalizeSupportNumber(supportNumber);
            if (number.Length > 0)
                body["support_number"] = number;
            string through = (supportThrough ?? string.Empty).Trim();
            // Only the shape is checked (four characters, dash, two, dash, two); the characters
            // between the dashes are not validated.
            if (through.Length == 10 && through[4] == '-' && through[7] == '-')
                body["support_through"] = through;
            return JsonSerializer.Serialize(body);
        }

        /// <summary>
        /// Keeps ASCII letters and digits in upper case and puts SW in front of a bare eight-digit
        /// number; the result must then be SW plus eight digits. Example: "sw 1234-5678" becomes
        /// "SW12345678" and returns "SW-1234-5678". "12345678" gives the same result, and "SW123"
        /// returns empty.
        /// </summary>
        private static string NormalizeSupportNumber(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            var raw = new StringBuilder();
            foreach (char c in value)
            {
                if (char.IsAsciiLetterOrDigit(c)) raw.Append(char.ToUpperInvariant(c));
            }
            string digits = raw.ToString();
            if (digits.Length == 8 && digits.All(char.IsDigit))
                digits = "SW" + digits;
            if (digits.Length != 10 || !digits.StartsWith("SW", StringComparison.Ordinal))
                return string.Empty;
            for (int i = 2; i < 10; i++)
            {
                if (!char.IsDigit(digits[i])) return string.Empty;
            }
            return "SW-" + digits.Substring(2, 4) + "-" + digits.Substring(6, 4);
        }

        /// <summary>
        /// Reads key=value lines, skipping blank lines, lines starting with '#' and lines with no
        /// key. Values lose surrounding spaces and double quotes, and a later line overrides an
        /// earlier one. Example: secret = "abc" gives abc. An empty url value keeps the default.
        /// Parsing fails without a secret, or when the url is not https or lacks ?rest_route=; on
        /// failure, config holds only defaults.
        /// </summary>
        public static bool TryParseConfig(string? text, out ChurchRegistryConfig config)
        {
            config = new ChurchRegistryConfig();
            string url = DefaultUrl;
            string secret = string.Empty;
            foreach (string raw in (text ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                int idx = line.IndexOf('=');
                if (idx <= 0) continue;
                string key = line.Substring(0, idx).Trim();
                string value = line.Substring(idx + 1).Trim().Trim('"');
                if (key.Equals("url", StringComparison.OrdinalIgnoreCase) && value.Length > 0)
                    url = value;
                else if (key.Equals("secret", StringComparison.OrdinalIgnoreCase))
                    secret = value;
            }
            if (secret.Length == 0) return false;
            if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return false;
            if (!url.Contains("?rest_route=", StringComparison.Ordinal)) return false;
            config = new ChurchRegistryConfig { Url = url, Secret = secret };
            return true;
        }

        public static void QueueInstalledLicense(bool sharePhone, string? phone)
        {
            try
            {
                // No installed license means there is nothing to report.
                if (!PrineZoLicense.TryReadInstalled(out PrineZoInstalledLicense license)) return;
                string? json = BuildJson(
                    license.ChurchName,
                    sharePhone,
                    phone ?? string.Empty,
                    license.LicenseId,
                    AppVersionText(),
                    license.SupportNumber,
                    license.SupportThrough);
                if (json == null) return;
                // WriteQueue returns null only when every location failed. The send starts only
                // after a file is on disk, because sending reads the report from the files.
                if (WriteQueue(json) == null)
                {
                    SimpleFileLogger.LogInfo("Church registry report could not be saved to send later.");
                    return;
                }
                SendPendingInBackground();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Church registry report was not queued.", ex);
            }
        }

        /// <summary>
        /// One quick send, safe to call every time the app starts.
        /// </summary>
        public static void SendPendingInBackground()
        {
            try
            {
                // The task is not awaited. SendPending catches and logs its own errors, so this
                // catch only sees a failure to start the task.
                Task.Run(() => SendPending());
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Church registry report was not sent.", ex);
            }
        }

        public static async Task<ChurchRegistryPostResult> PostReportAsync(
            string url,
            string secret,
            string payloadJson,
            HttpMessageHandler handler,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            // With disposeHandler false, the handler stays with the caller; SendPendingCore
            // creates and disposes it.
            using var client = new HttpClient(handler, disposeHandler: false)
            {
                Timeout = timeout
            };
            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            // The secret is sent twice: in this header and, through WithSecret, as the first
            // property of the body.
            request.Headers.TryAddWithoutValidation("X-LorleVel-Registry-Key", secret);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.UserAgent.ParseAdd("LorleVel-Registry/1");
            request.Content = new StringContent(WithSecret(payloadJson, secret), Encoding.UTF8, "application/json");

            using HttpResponseMessage response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            string body = response.Content == null
                ? string.Empty
                : await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return new ChurchRegistryPostResult((int)response.StatusCode, body);
        }

        /// <summary>
        /// True only when the site says the report was kept. Not just
        /// an HTTP success answer, since some pages still answer when
        /// they did nothing.
        /// </summary>
        public static bool IsDelivered(int statusCode, string body)
        {
            // Example: 200 with {"ok":true} is delivered. 200 with an HTML page, with
            // {"ok":"true"} or with a JSON array is not, and neither is any non-2xx status.
            if (statusCode < 200 || statusCode >= 300) return false;
            if (string.IsNullOrWhiteSpace(body)) return false;
            try
            {
                using JsonDocument document = JsonDocument.Parse(body);
                if (document.RootElement.ValueKind != JsonValueKind.Object) return false;
                if (!document.RootElement.TryGetProperty("ok", out JsonElement ok)) return false;
                return ok.ValueKind == JsonValueKind.True;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static string AppVersionText() =>
            Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;

        private static void SendPending()
        {
            // The lock is held across the whole network call, so a second caller waits rather than
            // running alongside.
            lock (Gate)
            {
                try
                {
                    SendPendingCore();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Church registry report was not sent.", ex);
                }
            }
        }

        private static void SendPendingCore()
        {
            // Files are handled in QueueCandidates order. A useless file is removed, and a
            // delivered one deleted, before moving on. A missing config, a send exception or a
            // refused report stops the loop and leaves the remaining files for the next run.
            foreach (string queue in QueueCandidates())
            {
                if (!File.Exists(queue)) continue;
                string payload;
                try
                {
                    payload = File.ReadAllText(queue);
                }
                catch (Exception readEx)
                {
                    SimpleFileLogger.LogError("Could not read the church registry report.", readEx);
                    continue;
                }
                // A file that is not JSON, or lacks a non-blank license_id or church_name, is
                // deleted so that it is never posted.
                if (BuildJsonIsUseless(payload))
                {
                    TryDelete(queue);
                    SimpleFileLogger.LogInfo("Church registry report file was not a report and was removed.");
                    continue;
                }
                // The config is read only once a real report is found, so an empty queue never
                // needs a config file.
                if (!TryLoadConfig(out ChurchRegistryConfig config))
                {
                    SimpleFileLogger.LogInfo("Church registry report is waiting. Set the secret in registry.config. See Docs/Church-Support-Registry.md.");
                    return;
                }
                ChurchRegistryPostResult result;
                try
                {
                    // Redirects are not followed, so a 3xx reply counts as not delivered and is
                    // logged with its HTTP code.
                    using var handler = new HttpClientHandler { AllowAutoRedirect = false };
                    result = PostReportAsync(config.Url, config.Secret, payload, handler, SendTimeout, CancellationToken.None)
                        .GetAwaiter()
                        .GetResult();
                }
                catch (Exception sendEx)
                {
                    SimpleFileLogger.LogError("Church registry report was not sent. It will be tried again the next time LorleVel™ starts.", sendEx);
                    return;
                }
                if (result.Delivered)
                {
                    TryDelete(queue);
                    SimpleFileLogger.LogInfo("Church registry report sent.");
                    continue;
                }
                SimpleFileLogger.LogInfo("Church registry report was not accepted (" + RefusalReason(result.StatusCode, result.Body) + "). It will be tried again the next time LorleVel™ starts.");
                return;
            }
        }

        /// <summary>
        /// Short note for the log, so we can see what the site said
        /// without filling the file with pages of code.
        /// </summary>
        private static string RefusalReason(int statusCode, string body)
        {
            // Checks run in order: status, empty body, leading '<', then JSON with ok false.
            // Example: 302 gives "HTTP 302", "<html>" gives the web-page text, and {"ok":false}
            // gives the refusal. {"ok":1} or [] falls through to the last line.
            if (statusCode < 200 || statusCode >= 300)
                return "HTTP " + statusCode.ToString(CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(body))
                return "the reply was empty";
            string trimmed = body.TrimStart();
            if (trimmed.StartsWith("<", StringComparison.Ordinal))
                return "the site returned a web page";
            try
            {
                using JsonDocument document = JsonDocument.Parse(body);
                if (document.RootElement.ValueKind == JsonValueKind.Object
                    && document.RootElement.TryGetProperty("ok", out JsonElement ok)
                    && ok.ValueKind == JsonValueKind.False)
                {
                    return "the registry refused the report";
                }
            }
            catch (JsonException)
            {
                return "the reply was not JSON";
            }
            return "the reply did not say ok";
        }

        /// <summary>
        /// True when the text is not JSON, or lacks string license_id and church_name values with
        /// non-blank text; BuildJson always writes both fields.
        /// </summary>
        private static bool BuildJsonIsUseless(string json)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                if (!document.RootElement.TryGetProperty("license_id", out JsonElement id) || id.ValueKind != JsonValueKind.String)
                    return true;
                if (!document.RootElement.TryGetProperty("church_name", out JsonElement name) || name.ValueKind != JsonValueKind.String)
                    return true;
                return string.IsNullOrWhiteSpace(id.GetString()) || string.IsNullOrWhiteSpace(name.GetString());
            }
            catch (JsonException)
            {
                return true;
            }
        }

        /// <summary>
        /// Writes "secret" first and copies every other property, skipping any existing "secret" so
        /// it appears only once. The payload must be a JSON object; text that is not JSON throws
        /// here.
        /// </summary>
        private static string WithSecret(string payloadJson, string secret)
        {
            using JsonDocument document = JsonDocument.Parse(payloadJson);
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();
                writer.WriteString("secret", secret);
                foreach (JsonProperty prop in document.RootElement.EnumerateObject())
                {
                    if (prop.NameEquals("secret")) continue;
                    prop.WriteTo(writer);
                }
                writer.WriteEndObject();
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static bool TryLoadConfig(out ChurchRegistryConfig config)
        {
            config = new ChurchRegistryConfig();
            // The first existing file decides. A bad or unreadable file fails the load, and later
            // locations are not tried.
            foreach (string path in ConfigCandidates())
            {
                if (!File.Exists(path)) continue;
                try
                {
                    return TryParseConfig(File.ReadAllText(path), out config);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not read " + path, ex);
                    return false;
                }
            }
            return false;
        }

        private static string? WriteQueue(string json)
        {
            // Locations are tried in order and the first successful write wins. An existing
            // pending file there is replaced, so each location holds only the newest report.
            foreach (string path in QueueCandidates())
            {
                try
                {
                    string? folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                        Directory.CreateDirectory(folder);
                    File.WriteAllText(path, json);
                    return path;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not write " + path, ex);
                }
            }
            return null;
        }

        private static void TryDelete(string path)
        {
            try
            {
                // A failed delete leaves the file in place, so it is sent again on the next run.
                File.Delete(path);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not remove " + path, ex);
            }
        }

        private static IEnumerable<string> ConfigCandidates()
        {
            // Candidate order is the new folder under common then local app data, then the old
            // folder the same way, then the app's own folder. Because this is an iterator, the
            // copy runs only when enumeration starts.
            MigrateLegacyFile("registry.config");
            foreach (string path in LorleVelPaths("registry.config")) yield return path;
            foreach (string path in LegacyPaths("registry.config")) yield return path;
            if (!string.IsNullOrEmpty(AppContext.BaseDirectory))
                yield return Path.Combine(AppContext.BaseDirectory, "registry.config");
        }

        private static IEnumerable<string> QueueCandidates()
        {
            // Same order, without the app folder. The copy leaves the old file in place, so
            // SendPendingCore can find a report in both folders and handles each copy separately.
            MigrateLegacyFile("registry-pending.json");
            foreach (string path in LorleVelPaths("registry-pending.json")) yield return path;
            foreach (string path in LegacyPaths("registry-pending.json")) yield return path;
        }

        /// <summary>
        /// Copies the file into the new LorleVel folder once, the first
        /// time the app runs after the LorleVel name change. Leaves the
        /// old copy where it was in case something still looks there.
        /// </summary>
        private static void MigrateLegacyFile(string fileName)
        {
            foreach (Environment.SpecialFolder root in new[]
            {
                Environment.SpecialFolder.CommonApplicationData,
                Environment.SpecialFolder.LocalApplicationData
            })
            {
                string target = Path.Combine(Environment.GetFolderPath(root), "LorleVel", fileName);
                string legacy = Path.Combine(Environment.GetFolderPath(root), "PrineZo", fileName);
                // An existing LorleVel file is never overwritten by the legacy one.
                if (File.Exists(target) || !File.Exists(legacy)) continue;
                try
                {
                    string? folder = Path.GetDirectoryName(target);
                    if (!string.IsNullOrEmpty(folder))
                        Directory.CreateDirectory(folder);
                    // With overwrite false, a target file that appears between the check and the
                    // copy makes the copy throw, and that is logged.
                    File.Copy(legacy, target, overwrite: false);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not copy " + fileName + " into the LorleVel folder.", ex);
                }
            }
        }

        private static IEnumerable<string> LorleVelPaths(string fileName)
        {
            // Machine-wide app data comes before the per-user folder, for both reading and
            // writing.
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "LorleVel",
                fileName);
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LorleVel",
                fileName);
        }

        private static IEnumerable<string> LegacyPaths(string fileName)
        {
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "PrineZo",
                fileName);
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PrineZo",
                fileName);
        }
    }
}
