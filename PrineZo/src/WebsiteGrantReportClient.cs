/*
 * Asks the website's plugin for its grant report over HTTPS and turns the reply into a
 * WebsiteGrantPlan.PluginReport. FetchActive reads the site address and stored login, then calls
 * Fetch, which sends one GET with Basic credentials and hands the body to ParsePlugin. Every
 * failure, whether bad input, an error status or an exception, ends in ParsePlugin(null), the
 * unreached report. Only exceptions are also logged as warnings.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace PrineZo
{
    // Asks the website's LorleVel plugin whether the website database login
    // is missing a permission. Any failure gives an empty report.
    public static class WebsiteGrantReportClient
    {
        /// <summary>
        /// Appended to the site address once its trailing slashes are trimmed, so the two join with
        /// a single slash.
        /// </summary>
        public const string Route = "/wp-json/lorlevel/v1/website-grants";

        public static WebsiteGrantPlan.PluginReport FetchActive()
        {
            try
            {
                string siteUrl = ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty;
                ChurchWordPressCredentialStore.Login login =
                    ChurchWordPressCredentialStore.ReadActive();
                // A null handler makes Fetch create its own.
                return Fetch(siteUrl, login.Username, login.AppPassword, null);
            }
            catch (Exception ex)
            {
                // Errors while reading the site address or the stored login are logged here and
                // give the unreached report.
                SimpleFileLogger.WriteWarning(
                    "LorleVel could not ask the website about database permissions.",
                    ex);
                return WebsiteGrantPlan.ParsePlugin(null);
            }
        }

        public static WebsiteGrantPlan.PluginReport Fetch(
            string siteUrl,
            string username,
            string appPassword,
            HttpMessageHandler handler)
        {
            string baseUrl = (siteUrl ?? string.Empty).Trim().TrimEnd('/');
            string user = (username ?? string.Empty).Trim();
            string pass = appPassword ?? string.Empty;
            // Only an absolute https address passes, so nothing is sent over plain http. A blank
            // user or password also stops here, with no request and no log line. The password is
            // not trimmed.
            if (!baseUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || !Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri parsed) || parsed == null
                || parsed.Scheme != Uri.UriSchemeHttps
                || user.Length == 0
                || string.IsNullOrWhiteSpace(pass))
            {
                return WebsiteGrantPlan.ParsePlugin(null);
            }

            try
            {
                // With a caller's handler, disposeHandler false leaves that handler usable after
                // this client is disposed.
                HttpClient client = handler == null
                    ? new HttpClient()
                    : new HttpClient(handler, disposeHandler: false);
                // A timeout throws and is caught below like any other failure.
                client.Timeout = TimeSpan.FromSeconds(15);
                using (client)
                {
                    // The user:password pair is UTF-8 encoded and base64'd; the same token also
                    // goes in the X-Lorlevel-Authorization header.
                    string token = Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(user + ":" + pass));
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", token);
                    client.DefaultRequestHeaders.TryAddWithoutValidation(
                        "X-Lorlevel-Authorization",
                        "Basic " + token);
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));

                    // Blocks the calling thread until the reply arrives or the timeout hits.
                    using (HttpResponseMessage response =
                        client.GetAsync(baseUrl + Route).ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        // Error statuses are not logged.
                        if (!response.IsSuccessStatusCode)
                        {
                            return WebsiteGrantPlan.ParsePlugin(null);
                        }
                        string json = response.Content
                            .ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        return WebsiteGrantPlan.ParsePlugin(json);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.WriteWarning(
                    "LorleVel could not ask the website about database permissions.",
                    ex);
                return WebsiteGrantPlan.ParsePlugin(null);
            }
        }
    }
}
