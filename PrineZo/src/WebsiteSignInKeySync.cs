/*
 * Sends the church's second-step secret to its WordPress website and checks whether the website
 * holds the same one. Push and Check each hand a small request to Call, which first checks that
 * the site address is usable and WordPress credentials are set, then builds a short-lived
 * HttpClient with Basic authentication. Check compares the website's fingerprint with Fingerprint
 * computed here. Any refusal goes through Refused, which masks the secret in the message, and any
 * exception becomes a failed Result, so callers always get a Result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Hands the church's second-step secret to its WordPress website, which checks website
    /// sign-in codes with it, and asks the website whether it holds the same secret. The check
    /// compares a SHA-256 fingerprint, so the secret itself only travels when it is sent.
    /// </summary>
    public static class WebsiteSignInKeySync
    {
        /// <summary>
        /// Appended to the site address after trailing slashes are trimmed off, so the joined URL
        /// never has a double slash.
        /// </summary>
        public const string Route = "/wp-json/lorlevel/v1/settings/second-step";

        /// <summary>Whether the website did what was asked, and the message to show.</summary>
        public readonly struct Result
        {
            /// <summary>
            /// A null message becomes empty, so callers can show Message without a null check.
            /// </summary>
            public Result(bool succeeded, string message)
            {
                Succeeded = succeeded;
                Message = message ?? string.Empty;
            }

            public bool Succeeded { get; }
            public string Message { get; }
        }

        /// <summary>Sends the secret to the website.</summary>
        public static Result Push(string secret)
        {
            return Call(secret, http =>
            {
                // The secret is trimmed before it is sent, just as Fingerprint trims it, so the
                // website's fingerprint of what it received can match this PC's.
                string body = JsonSerializer.Serialize(new Dictionary<string, string> { ["secret"] = secret.Trim() });
                using StringContent content = new StringContent(body, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = http.PostAsync(Endpoint(), content).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    return Refused(response, secret);
                return new Result(true, "The website now has this church's sign-in code key.");
            });
        }

        /// <summary>Reads the website's fingerprint of its secret and compares it with this PC's.</summary>
        public static Result Check(string secret)
        {
            return Call(secret, http =>
            {
                using HttpResponseMessage response = http.GetAsync(Endpoint()).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    return Refused(response, secret);
                string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                string theirs = string.Empty;
                try
                {
                    using JsonDocument document = JsonDocument.Parse(answer);
                    // Only a JSON object with a string "fingerprint" counts; any other shape
                    // leaves theirs empty and is reported as no key yet, not as unreadable.
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("fingerprint", out JsonElement print)
                        && print.ValueKind == JsonValueKind.String)
                        theirs = print.GetString() ?? string.Empty;
                }
                catch (JsonException)
                {
                    // Reached only when the body is not valid JSON at all.
                    return new Result(false, "The website's answer could not be read.");
                }
                if (theirs.Length == 0)
                    return new Result(false, "The website has no sign-in code key yet. Send it to the website.");
                // The website's value is trimmed and compared ignoring case, so upper-case hex
                // still matches.
                return string.Equals(theirs.Trim(), Fingerprint(secret), StringComparison.OrdinalIgnoreCase)
                    ? new Result(true, "The website has the same sign-in code key as this PC.")
                    : new Result(false, "The website has a different sign-in code key. Send it to the website again.");
            });
        }

        /// <summary>Lower-case hex SHA-256 of the trimmed secret.</summary>
        public static string Fingerprint(string secret)
        {
            using SHA256 sha = SHA256.Create();
            // Trimming first means " abc " and "abc" give the same fingerprint.
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes((secret ?? string.Empty).Trim()));
            var text = new StringBuilder(hash.Length * 2);
            // Each byte becomes two hex digits, so SHA-256's 32 bytes give a 64-character string.
            foreach (byte b in hash) text.Append(b.ToString("x2"));
            return text.ToString();
        }

        static string Endpoint() =>
            (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/') + Route;

        static Result Call(string secret, Func<HttpClient, Result> work)
        {
            // Both checks run before any request. A blank address gets its own message; any other
            // unusable address uses the message TryUse returns.
            string siteBase = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');
            if (!AbsoluteRequestUrl.TryUse(siteBase, "The sign-in code key was not sent to the website.", out string unusableSite))
                return new Result(false, siteBase.Length == 0 ? "The WordPress site address is blank. Set it on Edit Church." : unusableSite);

            var credential = ChurchWordPressCredentialStore.ReadActive();
            if (string.IsNullOrWhiteSpace(credential.Username) || string.IsNullOrWhiteSpace(credential.AppPassword))
                return new Result(false, "The WordPress user name and application password are blank. Set them under Website WordPress Information.");

            try
            {
                using HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                // The user name is trimmed but the application password is used exactly as stored.
                string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.Username.Trim() + ":" + credential.AppPassword));
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", auth);
                // The same Basic value is also sent in a second header.
                http.DefaultRequestHeaders.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + auth);
                http.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");
                // The work runs inside this try, so its network and timeout exceptions (30
                // seconds) become a failed Result below.
                return work(http);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Website sign-in code key: the website could not be reached.", ex);
                return new Result(false, "The website could not be reached.");
            }
        }

        static Result Refused(HttpResponseMessage response, string secret)
        {
            string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            // The status is shown as its number, for example 403.
            string reason = "The website refused the sign-in code key: " + (int)response.StatusCode + ".";
            string plain = FormsMailboxSync.PluginErrorText(body);
            if (plain.Length > 0) reason += " " + plain;
            string trimmed = (secret ?? string.Empty).Trim();
            // Every copy of the trimmed secret the website echoed back is masked. A blank secret
            // is skipped because Replace throws on an empty search string.
            return new Result(false, trimmed.Length == 0 ? reason : reason.Replace(trimmed, "••••"));
        }
    }
}
