/*
 * Finds where email tracking events are collected, builds the open, click and unsubscribe links
 * that point there, and reads and acknowledges waiting events over HTTP. Prepare runs first. It
 * picks the church WordPress site when an address and login exist, otherwise the hosted service,
 * and posts the secret there. Only if that succeeds does it register the Brevo webhook through
 * EmailBrevoWebhook.TryEnsure. The chosen base, church id and bearer key stay in fields that
 * ActionUrl, Pull, Ack and Send read later, and Send returns the reply body only on success.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Collector on the church's WordPress website or, failing that, the hosted service: registers
/// the tracking secret, hooks Brevo's webhook to it, then pulls and acknowledges waiting events.
/// </summary>
public sealed class LiveEmailTrackingCollector : IEmailTrackingCollector
{
    /// <summary>
    /// This stays empty until Prepare chooses a collector; while it is empty, Pull returns nothing
    /// and Ack sends nothing.
    /// </summary>
    private string _base = string.Empty;
    private string _churchId = string.Empty;
    private string _bearer = string.Empty;
    /// <summary>
    /// This is true when the hosted service was chosen, which switches the link layout and swaps
    /// WordPress Basic authentication for Bearer.
    /// </summary>
    private bool _hosted;

    public bool HasPublicEndpoint { get; private set; }

    public bool UseBrevoEvents { get; private set; }

    public void Prepare(string secret)
    {
        // The flags and base are cleared first, so a Prepare that finds no collector leaves no
        // endpoint and no Brevo reporting.
        HasPublicEndpoint = false;
        UseBrevoEvents = false;
        _base = string.Empty;
        _hosted = false;

        try
        {
            if (TryWebsite(out string site))
            {
                _base = site + "/wp-json/lorlevel/v1/email-track";
                // The website wins when both are configured: its secret goes to /register, while
                // the hosted secret goes to /setup. Registration counts only when Send returned a
                // non-empty successful body.
                HasPublicEndpoint = PostSecret(_base + "/register", secret, website: true);
            }
            else if (TryHosted(out string service, out string church, out string bearer))
            {
                _hosted = true;
                _churchId = church;
                _bearer = bearer;
                _base = service + "/v1/email-track";
                HasPublicEndpoint = PostSecret(_base + "/setup", secret, website: false);
            }

            if (!HasPublicEndpoint)
            {
                return;
            }

            string apiKey = MelronorIntegrationDefaults.EffectiveBrevoApiKey;
            if (apiKey.Length == 0)
            {
                return;
            }

            // The secret goes in the k query value. Hosted addresses add the escaped church id as
            // a path segment, such as base/brevo/abc?k=..., while the website form is
            // base/brevo?k=...
            string webhookUrl = _hosted
                ? _base + "/brevo/" + Uri.EscapeDataString(_churchId) + "?k=" + Uri.EscapeDataString(secret)
                : _base + "/brevo?k=" + Uri.EscapeDataString(secret);
            UseBrevoEvents = EmailBrevoWebhook.TryEnsure(apiKey, webhookUrl);
        }
        catch (Exception ex) when (AbsoluteRequestUrl.IsInvalidRequestUri(ex))
        {
            // The church website address is not a real address yet, so there is
            // nowhere to ask for a tracking key. Say how to fix it and go on to send.
            SimpleFileLogger.WriteWarning(
                "Email tracking could not reach the collector. The church website address "
                + "is not set. Enter a full address that starts with https:// on Edit "
                + "Church. Nothing was sent.",
                ex);
            // Both flags are reset because the exception may come after HasPublicEndpoint was
            // already set true.
            HasPublicEndpoint = false;
            UseBrevoEvents = false;
        }
        catch (Exception ex)
        {
            // Other failures are logged as a warning when the network is out and as an error
            // otherwise, as EmailTrackingSync.NoteCollectorMiss decides.
            EmailTrackingSync.NoteCollectorMiss("Email tracking could not reach the collector.", ex);
            HasPublicEndpoint = false;
            UseBrevoEvents = false;
        }
    }

    public string OpenUrl(string token)
    {
        return ActionUrl("open", token);
    }

    public string ClickUrl(string token)
    {
        return ActionUrl("click", token);
    }

    public string UnsubscribeUrl(string token)
    {
        // Unlike open and click links, unsubscribe links add a lang parameter after the token.
        return ActionUrl("unsubscribe", token) + "&lang=" + EmailTrackingServices.LanguageCode();
    }

    public IReadOnlyList<EmailTrackPending> Pull()
    {
        if (_base.Length == 0)
        {
            return Array.Empty<EmailTrackPending>();
        }

        string url = _hosted ? _base + "/events" : _base + "/events";
        // Send throws on a network failure, so a failed pull reaches EmailTrackingSync.PullInto as
        // an exception; a non-success status instead reads as no events.
        string json = Send(HttpMethod.Get, url, string.Empty, website: !_hosted);
        return ReadPending(json);
    }

    public void Ack(IReadOnlyList<string> ids)
    {
        if (_base.Length == 0 || ids == null || ids.Count == 0)
        {
            return;
        }

        string payload = JsonSerializer.Serialize(new { ids });
        Send(HttpMethod.Post, _base + "/ack", payload, website: !_hosted);
    }

    private string ActionUrl(string action, string token)
    {
        // Hosted links put the escaped church id after the action, and a null token becomes an
        // empty t value.
        string url = _hosted
            ? _base + "/" + action + "/" + Uri.EscapeDataString(_churchId)
            : _base + "/" + action;
        return url + "?t=" + Uri.EscapeDataString(token ?? string.Empty);
    }

    private static bool TryWebsite(out string site)
    {
        site = (ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty).Trim().TrimEnd('/');
        if (!AbsoluteRequestUrl.TryUse(site,
                "Email tracking was not sent to the website.", out _))
        {
            return false;
        }

        ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
        // The website is used only when its address passes AbsoluteRequestUrl.TryUse and both the
        // username and application password are non-blank.
        return !string.IsNullOrWhiteSpace(login.Username) && !string.IsNullOrWhiteSpace(login.AppPassword);
    }

    private static bool TryHosted(out string service, out string churchId, out string bearer)
    {
        service = string.Empty;
        churchId = string.Empty;
        bearer = string.Empty;
        // Hosted settings are read only on Windows; elsewhere this always reports no hosted
        // collector.
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        HostedDatabaseSecret secret = HostedDatabaseSettings.Read();
        if (secret == null || string.IsNullOrWhiteSpace(secret.ChurchId) || string.IsNullOrWhiteSpace(secret.ApiKey))
        {
            return false;
        }

        // A null service address falls back to HostedDatabaseSettings.ServiceBaseUrl, and all
        // three values must be non-empty after trimming.
        service = (secret.ServiceBaseUrl ?? HostedDatabaseSettings.ServiceBaseUrl).Trim().TrimEnd('/');
        churchId = secret.ChurchId.Trim();
        bearer = secret.ApiKey.Trim();
        return service.Length > 0 && churchId.Length > 0 && bearer.Length > 0;
    }

    private bool PostSecret(string url, string secret, bool website)
    {
        string payload = JsonSerializer.Serialize(new { secret });
        string json = Send(HttpMethod.Post, url, payload, website);
        return json.Length > 0;
    }

    private string Send(HttpMethod method, string url, string json, bool website)
    {
        if (!AbsoluteRequestUrl.TryUse(url, "Email tracking was not sent to the website.", out _))
        {
            return string.Empty;
        }

        // Each call uses its own client with an 8-second timeout and blocks until the reply body
        // is read.
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
        using var request = new HttpRequestMessage(method, url);
        if (website)
        {
            ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
            // The Basic credential is the base64 of username:password, with only the username
            // trimmed, and the same value is also sent in the X-Lorlevel-Authorization header.
            string basic = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(login.Username.Trim() + ":" + login.AppPassword));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", basic);
            request.Headers.TryAddWithoutValidation("X-Lorlevel-Authorization", "Basic " + basic);
        }
        else if (_bearer.Length > 0)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _bearer);
        }

        if (method != HttpMethod.Get)
        {
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        }

        using HttpResponseMessage response = client.Send(request);
        string body = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        return response.IsSuccessStatusCode ? body : string.Empty;
    }

    private static IReadOnlyList<EmailTrackPending> ReadPending(string json)
    {
        if (json.Length == 0)
        {
            return Array.Empty<EmailTrackPending>();
        }

        try
        {
            // The reply must be an object with an events array. Each item's raw JSON becomes the
            // Body, so the id also travels inside the body.
            using var document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            if (!root.TryGetProperty("events", out JsonElement events)
                || events.ValueKind != JsonValueKind.Array)
            {
                return Array.Empty<EmailTrackPending>();
            }

            var list = new List<EmailTrackPending>();
            foreach (JsonElement item in events.EnumerateArray())
            {
                // An item without an id gets an empty one, which PullInto never acknowledges. A
                // non-string id or a non-object root throws InvalidOperationException, and the
                // whole batch then reads as empty.
                string id = item.TryGetProperty("id", out JsonElement idValue)
                    ? idValue.GetString() ?? string.Empty
                    : string.Empty;
                list.Add(new EmailTrackPending { Id = id, Body = item.GetRawText() });
            }

            return list;
        }
        catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException)
        {
            return Array.Empty<EmailTrackPending>();
        }
    }
}
