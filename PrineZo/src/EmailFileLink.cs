using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrineZo.Polls;

namespace PrineZo
{
    /// <summary>
    /// Puts a file too large for an email on the church website for a few days and returns the
    /// link that goes into the email instead.
    /// </summary>
    public static class EmailFileLink
    {
        /// <summary>How long the website keeps an uploaded file.</summary>
        public const int DefaultDays = 14;

        /// <summary>The website address of an uploaded file and the days it stays there.</summary>
        public sealed class Link
        {
            public string Url { get; init; } = string.Empty;
            public int Days { get; init; }
        }

        private static string BaseUrl()
        {
            string root = EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
            return root.Length == 0 ? string.Empty : root + "/wp-json/lorlevel/v1/email-files";
        }

        /// <summary>
        /// Uploads the file. On failure, link is null, failureWords says what went wrong for the log
        /// and failureCode is a short code to show the person.
        /// </summary>
        public static bool TryUpload(string path, out Link link, out string failureWords, out string failureCode)
        {
            link = null;
            failureWords = string.Empty;
            failureCode = string.Empty;

            string url = BaseUrl();
            string key = ChurchSecretStore.ReadActive("announcements-api-key");
            if (url.Length == 0)
            {
                failureWords = "The church website is not set up, so the file could not be linked.";
                failureCode = "no-site";
                return false;
            }
            if (string.IsNullOrWhiteSpace(key))
            {
                failureWords = "The church website key is missing, so the file could not be linked.";
                failureCode = "no-key";
                return false;
            }
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                failureWords = "The file to link was not found: " + path;
                failureCode = "no-file";
                return false;
            }

            try
            {
                // Run off the caller's thread so a UI caller cannot deadlock on the await.
                (int status, string body) = Task.Run(() => PostAsync(url, key, path)).GetAwaiter().GetResult();
                if (status < 200 || status > 299)
                {
                    failureWords = "The church website refused the file upload (HTTP " + status + ").";
                    failureCode = "http-" + status;
                    return false;
                }

                JObject reply = JObject.Parse(body);
                string fileUrl = (string)reply["url"] ?? string.Empty;
                int days = (int?)reply["days"] ?? DefaultDays;
                if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out _))
                {
                    failureWords = "The church website did not return a link for the uploaded file.";
                    failureCode = "no-link";
                    return false;
                }

                link = new Link { Url = fileUrl, Days = days > 0 ? days : DefaultDays };
                return true;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is IOException || ex is Newtonsoft.Json.JsonException)
            {
                failureWords = "The file could not be uploaded to the church website: " + ex.Message;
                failureCode = ex is Newtonsoft.Json.JsonException ? "bad-reply" : "unreachable";
                return false;
            }
        }

        private static async Task<(int Status, string Body)> PostAsync(string url, string apiKey, string path)
        {
            using HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
            using FileStream stream = File.OpenRead(path);
            using MultipartFormDataContent content = new MultipartFormDataContent();
            content.Add(new StreamContent(stream), "file", Path.GetFileName(path));
            content.Add(new StringContent(DefaultDays.ToString(System.Globalization.CultureInfo.InvariantCulture)), "days");
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            request.Headers.TryAddWithoutValidation("X-API-Key", apiKey);
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Mail");
            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return ((int)response.StatusCode, body);
        }
    }
}
