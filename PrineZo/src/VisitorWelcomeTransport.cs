using System;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>Send path for welcome steps (email via church Brevo, text via Twilio).</summary>
    public static class VisitorWelcomeTransport
    {
        /// <summary>
        /// Sends a visitor-welcome email. With tracking on (the default) it goes through
        /// <see cref="EmailCampaignMail"/> so the church's unsubscribe list is honoured. When the recipient
        /// sits on the list, nothing is sent and the outcome is marked as opted out.
        /// </summary>
        public static async Task<VisitorWelcomeSendOutcome> SendEmailAsync(
            string to, string subject, string body,
            bool track = true, int? personId = null, string? displayName = null, string? externalRef = null, bool isHtml = false)
        {
            if (string.IsNullOrWhiteSpace(to))
                return new VisitorWelcomeSendOutcome(false, string.Empty, "No email address.");
            string email = to.Trim();
            string renderedBody = body ?? string.Empty;
            // Staff notices skip campaign tracking, so they carry no unsubscribe link and ignore
            // the unsubscribe list.
            if (!track)
            {
                // Staff follow-up notices go straight out, without tracking or the unsubscribe list.
                BrevoSendResult legacy = await BrevoEmail.Instance.SendAsync(subject ?? string.Empty, new System.Collections.Generic.List<string> { email }, renderedBody, isHtml).ConfigureAwait(false);
                return new VisitorWelcomeSendOutcome(legacy.Accepted, legacy.MessageId, legacy.Detail);
            }

            EmailSendBatch batch = EmailCampaignTracking.Begin(new EmailSendRequest
            {
                Kind = EmailSendKind.WelcomeSeries,
                Subject = subject ?? string.Empty,
                ExternalRef = externalRef ?? string.Empty,
            });
            EmailPreparedMessage message = batch.Prepare(
                new EmailRecipientRef { PersonId = personId, Email = email, DisplayName = displayName ?? string.Empty },
                renderedBody, isHtml);
            // A skipped recipient with an "@" is treated as on the unsubscribe list and reported
            // as opted out; without one, as a missing address.
            if (message.Skip)
            {
                bool looksLikeEmail = email.Contains('@');
                string detail = looksLikeEmail ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.EmailTracking_RemovedCount, 1) : "No email address.";
                return new VisitorWelcomeSendOutcome(false, string.Empty, detail, looksLikeEmail, false);
            }

            BrevoSendResult result = await EmailCampaignMail.SendAsync(batch, message, subject ?? string.Empty).ConfigureAwait(false);
            return new VisitorWelcomeSendOutcome(result.Accepted, result.MessageId, result.Detail);
        }

        public static VisitorWelcomeSendOutcome SendSms(string to, string body, int personId = 0)
        {
            if (string.IsNullOrWhiteSpace(to) || string.IsNullOrWhiteSpace(body))
                return new VisitorWelcomeSendOutcome(false, string.Empty, "No phone number.");
            TwilioTextSend.Result result = TwilioTextSend.Send(to, body, personId, "A visitor welcome text did not send.");
            // When Twilio is not set up, only the reason is passed on.
            if (!result.Sent && !result.NotTextable && result.Detail == "Twilio is not set up.")
                return new VisitorWelcomeSendOutcome(false, string.Empty, result.Detail);
            return new VisitorWelcomeSendOutcome(result.Sent, result.ProviderId, result.Detail, result.OptedOut, result.NotTextable);
        }
    }
}
