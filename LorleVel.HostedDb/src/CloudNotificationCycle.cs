/*
 * Runs one pass of the notification bridge in three stages that share one CloudNotificationPass
 * result: claim the watcher in the church database, turn new forms-mailbox messages into queued
 * rows with an admin notice each, then send pending notification rows whose PIN matched. Each
 * stage has its own try/catch, so a mailbox failure still lets the send stage run, while a failed
 * claim ends the pass early. A row's dispatch state moves pending → sending → sent through
 * TryMarkDispatchAsync, or back to pending when sending fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LorleVel.HostedDb;

/// <summary>What one pass of the bridge did.</summary>
public sealed class CloudNotificationPass
{
    /// <summary>
    /// Counts the form rows queued by this pass, including notification rows whose PIN did not
    /// match.
    /// </summary>
    public int Queued { get; set; }
    /// <summary>
    /// Counts the rows whose channel sends all reported success.
    /// </summary>
    public int Sent { get; set; }
    /// <summary>
    /// Empty when the pass had no failure. Otherwise it holds the last message set, because a
    /// failed send overwrites an earlier mailbox error.
    /// </summary>
    public string Error { get; set; } = string.Empty;
}

/// <summary>The people a notification goes to, by channel.</summary>
public sealed class CloudAudience
{
    /// <summary>
    /// Emails go out as one message to every address, while each Sms and Voice entry gets its own
    /// request in SendAsync.
    /// </summary>
    public List<string> Emails { get; } = new List<string>();
    public List<string> Sms { get; } = new List<string>();
    public List<string> Voice { get; } = new List<string>();
}

/// <summary>A queued notification row that may be due to send.</summary>
public sealed class CloudPendingSend
{
    public int Id { get; set; }
    public string PayloadJson { get; set; } = string.Empty;
}

public static class CloudNotificationCycle
{
    /// <summary>
    /// One pass of the bridge: the forms mailbox is read into the queue, then pending notification
    /// requests with a matching PIN are sent.
    /// </summary>
    public static async Task<CloudNotificationPass> RunAsync(
        CloudProviderSecrets secrets, ICloudMailbox mailbox, ICloudChurchDatabase database,
        ICloudTransport transport, DateTime utcNow, CancellationToken cancellationToken)
    {
        var pass = new CloudNotificationPass();
        // Without sendable secrets and all three services, the pass returns at once with nothing
        // claimed, read or sent.
        if (secrets == null || !secrets.CanSend || mailbox == null || database == null || transport == null)
        {
            pass.Error = "Notification keys are incomplete.";
            return pass;
        }

        try
        {
            // The claim comes first. If it throws, neither the mailbox nor the pending sends are
            // touched in this pass.
            await database.ClaimWatcherAsync(utcNow, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            pass.Error = "The church database could not be reached.";
            return pass;
        }

        try
        {
            var messages = await mailbox.ReadAsync(secrets, cancellationToken).ConfigureAwait(false);
            foreach (var message in messages)
            {
                var identity = CloudNotificationMail.Identity(message.MessageId, message.Date, message.Subject);
                // Messages with no identity, or already queued under theirs, are skipped, so
                // rereading the same mailbox does not queue a message twice.
                if (identity.Length == 0 || await database.AlreadyQueuedAsync(identity, cancellationToken).ConfigureAwait(false))
                {
                    continue;
                }

                if (CloudNotificationMail.IsNotification(message.Subject))
                {
                    var payload = CloudNotificationMail.ParseNotification(message.TextBody, secrets.NotificationPin);
                    // A notification without message text is not queued. A wrong PIN is still
                    // queued, with PinOk false in its JSON, and the send stage passes over it.
                    if (payload.MessageText.Length == 0)
                    {
                        continue;
                    }
                    // The requestor doubles as the summary, with "Notification request" standing
                    // in when it is empty. The payload JSON is stored on the row and read back by
                    // the send stage.
                    await database.QueueFormAsync(
                        "Notification", identity, message.Subject,
                        payload.Requestor.Length == 0 ? "Notification request" : payload.Requestor,
                        payload.MessageText, payload.Requestor, payload.ToJson(), 0, cancellationToken).ConfigureAwait(false);
                    pass.Queued++;
                    await NoticeAsync(secrets, transport, "Notification request", payload.Requestor, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    var kind = CloudNotificationMail.OtherKind(message.Subject);
                    if (kind.Length == 0)
                    {
                        continue;
                    }
                    // For a prayer, a prayer row is written first and its id links the form row;
                    // every other kind passes 0.
                    var prayerId = 0;
                    if (kind == "Prayer")
                    {
                        prayerId = await database.QueuePrayerAsync(
                            string.Empty, string.Empty, message.From, string.Empty,
                            FirstLine(message.TextBody), message.TextBody ?? string.Empty, false, false, cancellationToken).ConfigureAwait(false);
                    }
                    await database.QueueFormAsync(
                        kind, identity, message.Subject, message.Subject,
                        message.TextBody ?? string.Empty, message.From, string.Empty, prayerId, cancellationToken).ConfigureAwait(false);
                    pass.Queued++;
                    await NoticeAsync(secrets, transport, kind, message.Subject, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        catch (Exception)
        {
            // An exception from reading, queueing or the admin notice stops the remaining
            // messages. Rows already queued stay queued, and the send stage still runs.
            pass.Error = "The forms mailbox could not be read.";
        }

        try
        {
            var pending = await database.PendingSendsAsync(cancellationToken).ConfigureAwait(false);
            foreach (var item in pending)
            {
                var payload = CloudNoticePayload.FromJson(item.PayloadJson);
                // Only payloads whose dispatch is exactly "pending" and whose PIN matched are
                // sent. An unreadable payload parses to an empty one and is skipped.
                if (!string.Equals(payload.CloudDispatch, CloudNoticePayload.Pending, StringComparison.Ordinal) || !payload.PinOk)
                {
                    continue;
                }
                // The row is sent only when this pending-to-sending change succeeds; otherwise it
                // is left as it is.
                if (!await database.TryMarkDispatchAsync(item.Id, CloudNoticePayload.Pending, CloudNoticePayload.Sending, cancellationToken).ConfigureAwait(false))
                {
                    continue;
                }
                bool sent;
                try
                {
                    // Any exception from SendAsync counts as a failed send, so the row still
                    // reaches one of the marks below instead of leaving the loop.
                    sent = await SendAsync(secrets, database, transport, payload, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    sent = false;
                }
                // Sent is counted even if the final mark returns false. On failure, the reset to
                // pending uses CancellationToken.None, so a cancelled pass can still move the row
                // out of sending.
                if (sent)
                {
                    await database.TryMarkDispatchAsync(item.Id, CloudNoticePayload.Sending, CloudNoticePayload.Sent, cancellationToken).ConfigureAwait(false);
                    pass.Sent++;
                }
                else
                {
                    // Put it back so the next pass can try again.
                    await database.TryMarkDispatchAsync(item.Id, CloudNoticePayload.Sending, CloudNoticePayload.Pending, CancellationToken.None).ConfigureAwait(false);
                    pass.Error = "A notification could not be sent.";
                }
            }
        }
        catch (Exception)
        {
            // A database failure here keeps an earlier error, such as the mailbox one, instead of
            // replacing it.
            if (pass.Error.Length == 0)
            {
                pass.Error = "The church database could not be reached.";
            }
        }

        return pass;
    }

    /// <summary>
    /// Sends to every channel of the audience for the payload's groups. Each send runs before
    /// "&amp;&amp; ok" is checked, so one failure does not stop later sends, and the result is true
    /// only if all succeeded. An empty audience gives true.
    /// </summary>
    private static async Task<bool> SendAsync(
        CloudProviderSecrets secrets, ICloudChurchDatabase database, ICloudTransport transport,
        CloudNoticePayload payload, CancellationToken cancellationToken)
    {
        var audience = await database.AudienceAsync(payload.Groups, cancellationToken).ConfigureAwait(false);
        var ok = true;
        if (audience.Emails.Count > 0)
        {
            var email = CloudNotificationRequests.Email(secrets, secrets.SenderName.Trim() + " Notification", audience.Emails, payload.MessageText);
            ok = await transport.SendEmailAsync(email, cancellationToken).ConfigureAwait(false) && ok;
        }
        foreach (var number in audience.Sms)
        {
            ok = await transport.SendSmsAsync(CloudNotificationRequests.Sms(secrets, number, payload.MessageText), cancellationToken).ConfigureAwait(false) && ok;
        }
        // Voice numbers are ignored, and do not affect the result, unless VoiceReady is set.
        if (secrets.VoiceReady)
        {
            foreach (var number in audience.Voice)
            {
                ok = await transport.SendVoiceAsync(CloudNotificationRequests.Voice(secrets, number, payload.MessageText), cancellationToken).ConfigureAwait(false) && ok;
            }
        }
        return ok;
    }

    /// <summary>
    /// Without an '@' in AdminEmail no notice is sent. The send result is ignored, but an exception
    /// reaches the mailbox stage's catch and stops that stage.
    /// </summary>
    private static async Task NoticeAsync(
        CloudProviderSecrets secrets, ICloudTransport transport, string kind, string summary, CancellationToken cancellationToken)
    {
        if (!secrets.AdminEmail.Contains('@', StringComparison.Ordinal))
        {
            return;
        }
        // A blank summary falls back to a kind-specific line. For example, kind "Sermon" with an
        // empty subject gives "A form is waiting in the forms inbox."
        var blank = string.IsNullOrWhiteSpace(summary) ? CloudNotificationMail.ArrivalBlank(kind) : summary.Trim();
        var request = CloudNotificationRequests.Email(
            secrets, "LorleVel™ website form: " + kind, new[] { secrets.AdminEmail.Trim() },
            CloudNotificationMail.ArrivalLead(kind) + "\n\n" + blank);
        await transport.SendEmailAsync(request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Yields the prayer's short line: the trimmed first line of the body, cut to 255 characters.
    /// For example, "  Healing\r\nDetails" gives "Healing", because the second Trim removes the
    /// '\r'.
    /// </summary>
    private static string FirstLine(string body)
    {
        var trimmed = (body ?? string.Empty).Trim();
        var break_ = trimmed.IndexOf('\n');
        var line = break_ < 0 ? trimmed : trimmed.Substring(0, break_).Trim();
        return line.Length <= 255 ? line : line.Substring(0, 255);
    }
}
