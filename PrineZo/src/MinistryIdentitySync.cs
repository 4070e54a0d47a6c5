/*
 * Posts the church's identity (name, address, phone, website, e-mail and logo) as JSON to a
 * WordPress REST route, and reports the outcome as a MinistryIdentitySyncResult. Push checks in
 * order that settings exist, that the site URL is usable and that a login is stored, and failing
 * any of these returns attempted=false without sending a request. Otherwise it sends one
 * Basic-authenticated POST and blocks until the server answers or the request times out.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Attempted false means no request was sent, and an empty Message then marks a silent skip.
    /// </summary>
    public readonly struct MinistryIdentitySyncResult
    {
        public MinistryIdentitySyncResult(bool attempted, bool succeeded, string message)
        {
            Attempted = attempted;
            Succeeded = succeeded;
            Message = message ?? string.Empty;
        }

        public bool Attempted { get; }
        public bool Succeeded { get; }
        public string Message { get; }
    }

    /// <summary>
    /// Sends the name, address, phone, website, e-mail and logo to WordPress so the web
    /// pages match the materials printed here.
    /// </summary>
    public static class MinistryIdentitySync
    {
        public const string Route = "/wp-json/lorlevel/v1/settings/ministry";

        /// <summary>
        /// The current identity as an authenticated HTTP request body. Returns
        /// attempted=false when there is no address or no login yet, so a
        /// WordPress site that was never set up is not reported as an error.
        /// </summary>
        public static MinistryIdentitySyncResult Push(FormApplicationSettings.SettingsData settings)
        {
            if (settings == null) return new MinistryIdentitySyncResult(false, false, string.Empty);

            // Trailing slashes are removed, so appending Route, which starts with '/', gives a
            // single slash.
            string base_ = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');
            if (!AbsoluteRequestUrl.TryUse(base_, Strings.Get("CardDesign_SyncSkip"), out string refusal))
            {
                // An empty site URL is skipped silently, while a URL the check refuses returns its
                // refusal text.
                return new MinistryIdentitySyncResult(false, false, base_.Length == 0 ? string.Empty : refusal);
            }

            ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
            // Both the username and the application password must be present, or the sync is
            // skipped without a message.
            if (string.IsNullOrWhiteSpace(login.Username) || string.IsNullOrWhiteSpace(login.AppPassword))
            {
                return new MinistryIdentitySyncResult(false, false, string.Empty);
            }

            MinistryCardIdentity identity = MinistryCardIdentity.Current();
            var body = new Dictionary<string, object>
            {
                ["name"] = identity.Name,
                ["address"] = string.Join("\n", identity.Address),
                ["phone"] = identity.Phone,
                ["website"] = identity.Website,
                ["email"] = identity.Email,
                ["logoPresent"] = false
            };
            // The logo is sent as base64 only when it has more than 32 bytes, and a shorter or
            // null array leaves logoPresent false.
            if (identity.Logo is { Length: > 32 })
            {
                body["logo"] = Convert.ToBase64String(identity.Logo);
                body["logoPresent"] = true;
            }

            string url = base_ + Route;
            try
            {
                // Each push uses a new client with a 20-second timeout, and a timeout throws and
                // ends in the catch below.
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                string pair = Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(login.Username.Trim() + ":" + login.AppPassword));
                // The login also travels in its own header, in case the server drops Authorization.
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", pair);
                http.DefaultRequestHeaders.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + pair);
                http.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");

                string json = JsonSerializer.Serialize(body);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = http.PostAsync(url, content).GetAwaiter().GetResult();
                // The numeric status code, such as 401, is inserted into the localized failure
                // text.
                if (!response.IsSuccessStatusCode)
                {
                    return new MinistryIdentitySyncResult(true, false,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Strings.Get("CardDesign_SyncFail"), (int)response.StatusCode));
                }
                return new MinistryIdentitySyncResult(true, true, Strings.Get("CardDesign_SyncOk"));
            }
            catch (Exception)
            {
                // Any exception, from network errors to timeouts, is reported as attempted but
                // failed, with one generic message.
                return new MinistryIdentitySyncResult(true, false, Strings.Get("CardDesign_SyncUnreached"));
            }
        }
    }
}
