/*
 * Checks the mailbox addresses a calendar is sent from and to, and turns SMTP replies and
 * exceptions into pass or fail verdicts and readable text. TryMailbox is the base check: MimeKit
 * parsing plus a test that a dot follows the '@'. TryVerifiedFrom and TryRecipient build on it.
 * IsSuccessReply, IsFailureReply and ServerId read reply text, and ProviderAccepted, NoteDelivery
 * and TraceLine combine them into a verdict, a log entry or a trace line. The only shared state is
 * the constant strings and the Blanks separator set.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace PrineZo;

// Checks the addresses a calendar is mailed from and to, and reads what the mail
// server answered.
public static class CalendarMailDelivery
{
    private const string NotSent = "The calendar was not sent.";
    /// <summary>
    /// Text after this marker, up to the next blank, is read as the server's own id for the
    /// message.
    /// </summary>
    private const string ServerIdMarker = "OK id=";
    /// <summary>
    /// Used both to split off a reply's first token and to end a server id.
    /// </summary>
    private static readonly char[] Blanks = { ' ', '\r', '\n', '\t' };

    public static bool TryMailbox(string? raw, out string address, out string error)
    {
        address = string.Empty;
        var text = (raw ?? string.Empty).Trim();
        if (text.Length == 0)
        {
            error = "The address is blank.";
            return false;
        }
        if (!MailboxAddress.TryParse(text, out var mailbox) || mailbox is null)
        {
            error = "\"" + text + "\" is not a valid email address.";
            return false;
        }
        var parsed = (mailbox.Address ?? string.Empty).Trim();
        var at = parsed.LastIndexOf('@');
        if (at <= 0 || parsed.IndexOf('.', at) <= at)
        {
            error = "\"" + text + "\" is not a valid email address.";
            return false;
        }
        address = parsed;
        error = string.Empty;
        return true;
    }

    // The From address must be the mailbox the app signs in with.
    public static bool TryVerifiedFrom(string? ministryEmail, string? smtpUser, out string fromAddress, out string error)
    {
        fromAddress = string.Empty;
        if (!TryMailbox(smtpUser, out var user, out _))
        {
            error = "LorleVel cannot sign in to send the calendar. Set Email under App Settings, Ministry Information, to the mailbox address.";
            return false;
        }
        if (!TryMailbox(ministryEmail, out var ministry, out _))
        {
            error = "The From address is not a valid mailbox, so the calendar was not sent. Set Email under App Settings, Ministry Information.";
            return false;
        }
        if (!string.Equals(ministry, user, StringComparison.OrdinalIgnoreCase))
        {
            error = "The From address " + ministry + " is not the mailbox LorleVel signs in with (" + user + "). The calendar was not sent. Mail from an address the provider has not verified is dropped.";
            return false;
        }
        fromAddress = user;
        error = string.Empty;
        return true;
    }

    public static bool TryRecipient(string? raw, out string address, out string error)
    {
        // The specific parse error is dropped in favour of one message that covers both blank and
        // malformed input.
        if (!TryMailbox(raw, out address, out _))
        {
            address = string.Empty;
            error = "The recipient's email address is blank or not valid, so the message was not sent.";
            return false;
        }
        error = string.Empty;
        return true;
    }

    public static bool ProviderAccepted(string? response, string? messageId, out string detail)
    {
        var reply = (response ?? string.Empty).Trim();
        var id = (messageId ?? string.Empty).Trim();
        // When the server reply is blank, the message id is judged in its place, so success can
        // rest on either string.
        var shown = reply.Length > 0 ? reply : id;
        if (!IsSuccessReply(shown))
        {
            detail = shown.Length == 0 ? "The mail server did not return a success response." : shown;
            return false;
        }
        // The server id is looked for in the reply first and then in the message id; acceptance
        // needs at least one of the message id or a server id.
        var serverId = ServerId(reply);
        if (serverId.Length == 0) serverId = ServerId(id);
        if (id.Length == 0 && serverId.Length == 0)
        {
            detail = "The mail server did not return a message id. " + shown;
            return false;
        }
        detail = serverId.Length > 0 ? "Server id " + serverId + ". " + shown : "Message-Id " + id + ". " + shown;
        return true;
    }

    public static bool IsSuccessReply(string? reply)
    {
        if (string.IsNullOrWhiteSpace(reply)) return false;
        var text = reply.Trim();
        // The text is non-blank after trimming, so the split always yields a first token. "250-OK"
        // gives code 250, which is success; an enhanced code such as "2.0.0" is also success;
        // otherwise only a reply that starts with the id marker counts.
        var first = text.Split(Blanks, StringSplitOptions.RemoveEmptyEntries)[0];
        if (first.Length >= 3 && char.IsDigit(first[0]) && char.IsDigit(first[1]) && char.IsDigit(first[2])
            && int.TryParse(first.Substring(0, 3), out var code))
            return code >= 200 && code < 300;
        if (first.Length >= 3 && first[0] == '2' && first[1] == '.') return true;
        return text.StartsWith(ServerIdMarker, StringComparison.OrdinalIgnoreCase);
    }

    public static string ServerId(string? reply)
    {
        var text = reply ?? string.Empty;
        var index = text.IndexOf(ServerIdMarker, StringComparison.OrdinalIgnoreCase);
        if (index < 0) return string.Empty;
        var id = text.Substring(index + ServerIdMarker.Length).Trim();
        var end = id.IndexOfAny(Blanks);
        if (end >= 0) id = id.Substring(0, end);
        return id.Trim();
    }

    // Logs what the server said about a delivery. Only a clear failure reply counts
    // as not accepted.
    public static bool NoteDelivery(string? kind, string? to, string? reply, out string failure)
    {
        var text = (reply ?? string.Empty).Trim();
        // Only a non-blank reply that is not a success and is a recognised failure is treated as
        // rejected, so a blank or unrecognised reply counts as accepted.
        var accepted = text.Length == 0 || IsSuccessReply(text) || !IsFailureReply(text);
        var serverId = ServerId(text);
        failure = accepted ? string.Empty : text;
        var verdict = accepted ? " accepted." : " was not accepted.";
        var shownId = serverId.Length == 0 ? "(none)" : serverId;
        var shownReply = text.Length == 0 ? "(none)" : text;
        // The line passes through ErrorReport.Redact before it reaches the log.
        SimpleFileLogger.LogInfo(ErrorReport.Redact(
            (kind ?? string.Empty).Trim() + verdict + " To: " + (to ?? string.Empty).Trim()
            + " Server-Id: " + shownId + " Response: " + shownReply, null));
        return accepted;
    }

    public static bool IsFailureReply(string? reply)
    {
        if (string.IsNullOrWhiteSpace(reply)) return false;
        var first = reply.Trim().Split(Blanks, StringSplitOptions.RemoveEmptyEntries)[0];
        // A leading three-digit code from 400 to 599 is a failure, for example "550 mailbox
        // unavailable" gives 550.
        if (first.Length >= 3 && char.IsDigit(first[0]) && char.IsDigit(first[1]) && char.IsDigit(first[2])
            && int.TryParse(first.Substring(0, 3), out var code))
            return code >= 400 && code < 600;
        // Otherwise an enhanced status starting "4." or "5." counts as a failure.
        if (first.Length >= 3 && (first[0] == '4' || first[0] == '5'))
            return first[1] == '.';
        return false;
    }

    /// <summary>
    /// Port 465 gets TLS from the moment of connecting; every other port is expected to upgrade
    /// with STARTTLS.
    /// </summary>
    public static SecureSocketOptions SecurityForPort(int port) =>
        port == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls;

    public static string FailureText(Exception? ex)
    {
        if (ex is null) return NotSent;
        if (ex is SmtpCommandException command)
        {
            // When the server sent no message, the name of the status code stands in for it, while
            // the number always appears in brackets.
            var text = string.IsNullOrWhiteSpace(command.Message) ? command.StatusCode.ToString() : command.Message.Trim();
            return "The mail server refused the calendar (" + ((int)command.StatusCode).ToString() + "). " + text;
        }
        if (ex is MailKit.Security.AuthenticationException)
            return "The mailbox sign-in was refused, so the calendar was not sent. " + ex.Message.Trim();

        var message = (ex.Message ?? string.Empty).Trim();
        // The inner exception's message is appended only when the outer message does not already
        // contain it, so the text is not repeated.
        if (ex.InnerException is not null)
        {
            var inner = (ex.InnerException.Message ?? string.Empty).Trim();
            if (inner.Length > 0 && message.IndexOf(inner, StringComparison.Ordinal) < 0)
                message = message.Length == 0 ? inner : message + " " + inner;
        }
        return message.Length != 0 ? message : NotSent;
    }

    public static string TraceLine(string? to, string? from, string? messageId, string? response, bool accepted)
    {
        var id = string.IsNullOrWhiteSpace(messageId) ? "(none)" : messageId.Trim();
        var reply = string.IsNullOrWhiteSpace(response) ? "(none)" : response.Trim();
        // This follows the same order as ProviderAccepted: the reply is searched first, then the
        // message id.
        var serverId = ServerId(response);
        if (serverId.Length == 0) serverId = ServerId(messageId);
        var verdict = accepted ? "Calendar email accepted." : "Calendar email was not accepted.";
        return verdict + " To: " + (to ?? string.Empty).Trim() + " From: " + (from ?? string.Empty).Trim()
            + " Message-Id: " + id + " Server-Id: " + (serverId.Length == 0 ? "(none)" : serverId)
            + " Response: " + reply;
    }
}
