using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// Whether the website accepted the forms mailbox, and the message to show.
    /// </summary>
    public readonly struct FormsMailboxSyncResult
    {
        public FormsMailboxSyncResult(bool succeeded, string message)
        {
            Succeeded = succeeded;
            Message = message ?? string.Empty;
        }

        public bool Succeeded { get; }
        public string Message { get; }
    }

    /// <summary>
    /// Sends the forms mailbox address, and optionally the notice address,
    /// to the church's WordPress website, and words the outcome.
    /// </summary>
    public static class FormsMailboxSync
    {
        /// <returns>The result, with anything that repeats the password scrubbed out of it.</returns>
        public static FormsMailboxSyncResult Push(string email, string noticeEmail = null)
        {
            string mailbox = (email ?? string.Empty).Trim();
            // An '@' in first position is rejected as well as a missing one.
            if (mailbox.Length == 0 || mailbox.IndexOf('@') <= 0)
                return new FormsMailboxSyncResult(false,
                    "Type the forms mailbox address before sending it to the website.");

            string siteBase = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');

            if (!AbsoluteRequestUrl.TryUse(siteBase, "The forms mailbox was not sent to the website.", out string unusableSite))
                return new FormsMailboxSyncResult(false,
                    siteBase.Length == 0 ? "The WordPress site address is blank. Set it on Edit Church." : unusableSite);

            // Without the church's WordPress credential the website turns the
            // request away.
            var credential = ChurchWordPressCredentialStore.ReadActive();
            // Checked before any request, so a blank credential never reaches the network.
            if (string.IsNullOrWhiteSpace(credential.Username) || string.IsNullOrWhiteSpace(credential.AppPassword))
                return new FormsMailboxSyncResult(false,
                    "The WordPress user name and application password are blank. Set them under Website WordPress Information.");

            string endpoint = siteBase + "/wp-json/lorlevel/v1/settings/forms-mailbox";

            try
            {
                using HttpClient http = new HttpClient();
                // Blocks for at most 30 seconds. A timeout surfaces as "could not be reached".
                http.Timeout = TimeSpan.FromSeconds(30);

                // The app password is not trimmed, unlike the user name, so its spaces are part of
                // the credential.
                string auth = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                    credential.Username.Trim() + ":" + credential.AppPassword));

                // The second header carries the same sign-in for hosts that
                // strip the standard one.
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", auth);
                http.DefaultRequestHeaders.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + auth);
                http.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");

                // Only the two addresses are sent.
                var payload = new Dictionary<string, string> { ["email"] = mailbox };
                string notices = (noticeEmail ?? string.Empty).Trim();
                // An unusable notice address is left out of the payload rather than failing the
                // push.
                if (notices.Length > 0 && notices.IndexOf('@') > 0)
                    payload["noticeEmail"] = notices;

                string body = JsonSerializer.Serialize(payload);

                using StringContent content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
                using HttpResponseMessage response = http.PostAsync(endpoint, content).GetAwaiter().GetResult();

                if (!response.IsSuccessStatusCode)
                {
                    string answer = ReadBody(response);
                    return new FormsMailboxSyncResult(false,
                        DescribeFailure((int)response.StatusCode, answer, credential.AppPassword));
                }

                return new FormsMailboxSyncResult(true, "The website forms mailbox is " + mailbox + ".");
            }
            catch (Exception)
            {
                return new FormsMailboxSyncResult(false,
                    "The website could not be reached.");
            }
        }

        /// <summary>
        /// One sentence for what was kept on this computer and what the
        /// website kept, with the mailbox password scrubbed out.
        /// </summary>
        public static string CombineReport(FormsMailboxPasswordSave local, FormsMailboxSyncResult website,
            string mailboxPassword)
        {
            // A website success with an unchanged local password still reports full success. Only
            // a failed local store splits the message.
            if (website.Succeeded && local != FormsMailboxPasswordSave.StoreFailed)
                return Redact(
                    "Forms mailbox saved on this computer and on the website.",
                    mailboxPassword);

            string first = local switch
            {
                FormsMailboxPasswordSave.Stored => "The forms mailbox password was saved on this computer.",
                FormsMailboxPasswordSave.StoreFailed => "The forms mailbox password could not be saved on this computer.",
                _ => "The forms mailbox already saved on this computer was kept.",
            };
            return Redact(first + " " + (website.Message ?? string.Empty), mailboxPassword);
        }

        /// <summary>
        /// One refusal in words a pastor can act on — and never the
        /// password behind it. The status is named, the website's own reason
        /// is added when it gave one, and the result is scrubbed.
        /// </summary>
        public static string DescribeFailure(int status, string body, string secret)
        {
            string what = status switch
            {
                401 => "401 sign-in rejected",
                403 => "403 not allowed",
                404 => "404 route not found",
                _ => status + " the website refused the forms mailbox",
            };
            string reason = "The website did not save the forms mailbox: " + what + ".";

            string plain = PluginErrorText(body);
            if (plain.Length > 0)
                reason += " " + plain;

            return Redact(reason, secret);
        }

        /// <summary>
        /// The website's answer as one readable line: the message of a JSON
        /// error, or else the text with its markup removed, cut to a width a
        /// status line holds.
        /// </summary>
        public static string PluginErrorText(string body)
        {
            string plain = (body ?? string.Empty).Trim();
            if (plain.Length == 0)
                return string.Empty;

            // Trimmed to 2000 characters before parsing, so a long JSON answer may fail to parse
            // and be read as text.
            if (plain.Length > 2000)
                plain = plain.Substring(0, 2000);

            string message = JsonMessage(plain);
            if (message.Length == 0)
                message = Regex.Replace(plain, @"<[^>]+>", " ");

            message = Regex.Replace(message, @"\s+", " ").Trim();
            if (message.Length > 300)
                message = message.Substring(0, 300).Trim();

            return message;
        }

        private static string ReadBody(HttpResponseMessage response)
        {
            try
            {
                string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult() ?? string.Empty;
                return body.Length > 2000 ? body.Substring(0, 2000) : body;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string JsonMessage(string raw)
        {
            try
            {
                using JsonDocument parsed = JsonDocument.Parse(raw);
                if (parsed.RootElement.ValueKind != JsonValueKind.Object)
                    return string.Empty;

                // The "message" field first, then "error".
                if (parsed.RootElement.TryGetProperty("message", out JsonElement text) && text.ValueKind == JsonValueKind.String)
                    return (text.GetString() ?? string.Empty).Trim();

                if (parsed.RootElement.TryGetProperty("error", out JsonElement slug) && slug.ValueKind == JsonValueKind.String)
                    return (slug.GetString() ?? string.Empty).Trim();
            }
            catch (JsonException)
            {
                // Markup or plain words: fall back to reading it as text.
            }

            return string.Empty;
        }

        private static string Redact(string message, string secret)
        {
            // The password is never echoed onto a status line or a dialog.
            string token = (secret ?? string.Empty).Trim();
            // Here tokens of 4 characters or more are replaced. WithoutSecret uses 8 instead.
            if (token.Length < 4 || message.IndexOf(token, StringComparison.Ordinal) < 0)
                return message;
            return message.Replace(token, "[password]", StringComparison.Ordinal);
        }
    }
}
