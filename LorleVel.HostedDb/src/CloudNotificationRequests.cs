/*
 * Builds outgoing notification requests without sending them, drawing every credential from one
 * CloudProviderSecrets. An email becomes a Brevo JSON body paired with the API key. SMS and voice
 * become form-encoded Twilio requests that carry the account SID and auth token for the caller to
 * attach.
 */
using System.Net.Http.Headers;
using System.Text.Json;

namespace LorleVel.HostedDb;

public static class CloudNotificationRequests
{
    public const string BrevoUrl = "https://api.brevo.com/v3/smtp/email";

    public static CloudEmailRequest Email(
        CloudProviderSecrets secrets, string subject, IReadOnlyList<string> recipients, string body)
    {
        // Recipients are capped at 300 and blank or null entries are skipped without counting
        // toward the cap, so 5 blanks followed by 300 addresses still yields 300 recipients.
        var safeRecipients = new List<object>();
        foreach (var piece in recipients)
        {
            if (safeRecipients.Count >= 300) { break; }
            var value = (piece ?? string.Empty).Trim();
            if (value.Length > 0) { safeRecipients.Add(new { email = value }); }
        }
        var json = JsonSerializer.Serialize(new
        {
            sender = new { name = secrets.SenderName, email = secrets.SenderEmail },
            to = safeRecipients,
            subject,
            htmlContent = body ?? string.Empty
        });
        return new CloudEmailRequest { ApiKey = secrets.BrevoApiKey, Json = json };
    }

    /// <summary>
    /// Each form value goes through Uri.EscapeDataString so a '+' in a phone number or an '&amp;'
    /// or '=' in the body cannot break the form fields; a null body becomes empty.
    /// </summary>
    public static CloudTwilioRequest Sms(CloudProviderSecrets secrets, string to, string body)
        => new()
        {
            AccountSid = secrets.TwilioAccountSid,
            AuthToken = secrets.TwilioAuthToken,
            Url = "https://api.twilio.com/2010-04-01/Accounts/" + Uri.EscapeDataString(secrets.TwilioAccountSid) + "/Messages.json",
            Form = "To=" + Uri.EscapeDataString(to) + "&From=" + Uri.EscapeDataString(secrets.TwilioFrom) + "&Body=" + Uri.EscapeDataString(body ?? string.Empty)
        };

    public static CloudTwilioRequest Voice(CloudProviderSecrets secrets, string to, string message)
    {
        // The message and phone number are packed into one JSON object, which is then escaped
        // whole into the single Parameters form field of the Studio flow execution.
        var parameters = JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["message_text"] = message ?? string.Empty,
            ["contact_phone"] = to
        });
        return new CloudTwilioRequest
        {
            AccountSid = secrets.TwilioAccountSid,
            AuthToken = secrets.TwilioAuthToken,
            Url = "https://studio.twilio.com/v2/Flows/" + Uri.EscapeDataString(secrets.TwilioFlowSid) + "/Executions",
            Form = "To=" + Uri.EscapeDataString(to)
                + "&From=" + Uri.EscapeDataString(secrets.TwilioFrom)
                + "&Parameters=" + Uri.EscapeDataString(parameters)
        };
    }
}
