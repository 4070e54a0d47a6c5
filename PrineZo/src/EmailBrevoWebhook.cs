using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Registers Brevo's transactional webhook so its reports reach the collector.
/// </summary>
public static class EmailBrevoWebhook
{
    /// <summary>
    /// Makes sure the channel is registered; true when the channel already reports to the
    /// wanted address or one was just registered.
    /// </summary>
    public static bool TryEnsure(string apiKey, string webhookUrl)
    {
        if (string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(webhookUrl))
        {
            return false;
        }

        try
        {
            using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
            using var list = new HttpRequestMessage(HttpMethod.Get, "https://api.brevo.com/v3/webhooks?type=transactional");
            list.Headers.TryAddWithoutValidation("api-key", apiKey);
            using HttpResponseMessage listed = client.Send(list);
            string existing = listed.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // A plain text search of the list reply. The exact address, secret included, has to
            // appear for the webhook to count as already there, so a new secret adds another
            // webhook.
            if (listed.IsSuccessStatusCode && existing.Contains(webhookUrl, StringComparison.Ordinal))
            {
                return true;
            }

            using var create = new HttpRequestMessage(HttpMethod.Post, "https://api.brevo.com/v3/webhooks");
            create.Headers.TryAddWithoutValidation("api-key", apiKey);
            create.Content = new StringContent(
                EmailBrevoEvents.RegistrationJson(webhookUrl),
                Encoding.UTF8,
                "application/json");
            using HttpResponseMessage created = client.Send(create);
            // Listing failures fall through to creating one. Any error, network included, comes
            // back as false, so tracking then runs without Brevo events.
            return created.IsSuccessStatusCode;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
