/*
 * Models the messages read from the forms mailbox and the notification payload stored with queued
 * rows, and parses that mail. CloudNotificationMail gives each message an identity for duplicate
 * checks and sorts subjects into either a notification or a form kind. It also pulls the
 * requestor, PIN result, groups and text from a notification body into a CloudNoticePayload, and
 * turns ten- or eleven-digit phone numbers into +1 form. The payload round-trips through JSON, and
 * its CloudDispatch field carries the pending, sending and sent states.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorleVel.HostedDb;

/// <summary>One message read from the forms mailbox.</summary>
public sealed class CloudMailboxMessage
{
    public string MessageId { get; set; } = string.Empty;
    public DateTimeOffset Date { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string TextBody { get; set; } = string.Empty;
    public string From { get; set; } = string.Empty;
}

/// <summary>A notification request waiting to be sent, as it waits in the church database.</summary>
public sealed class CloudNoticePayload
{
    /// <summary>
    /// These dispatch states are compared ordinally in the bridge, so their case must match
    /// exactly.
    /// </summary>
    public const string Pending = "pending";
    public const string Sending = "sending";
    public const string Sent = "sent";

    /// <summary>The requestor's PIN matched the expected one.</summary>
    public bool PinOk { get; set; }
    public string Requestor { get; set; } = string.Empty;
    /// <summary>
    /// ParseNotification adds "All" when a message has text but lists no groups.
    /// </summary>
    public List<string> Groups { get; set; } = new List<string>();
    public string MessageText { get; set; } = string.Empty;

    /// <summary>
    /// Who is due to send it. The cloud bridge sends a row itself only when this says "pending".
    /// </summary>
    public string CloudDispatch { get; set; } = string.Empty;

    /// <summary>The payload as JSON.</summary>
    public string ToJson()
    {
        // Serializes with default options, so property names keep their C# casing. The default,
        // case-sensitive read in FromJson matches that casing.
        return JsonSerializer.Serialize(this);
    }

    /// <summary>
    /// Blank, malformed or "null" JSON gives an empty payload, whose empty CloudDispatch and false
    /// PinOk keep it from being sent.
    /// </summary>
    public static CloudNoticePayload FromJson(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return new CloudNoticePayload();
        }
        try
        {
            return JsonSerializer.Deserialize<CloudNoticePayload>(json) ?? new CloudNoticePayload();
        }
        catch (JsonException)
        {
            return new CloudNoticePayload();
        }
    }
}

/// <summary>
/// Reads the mail a notification request and a website form arrive as.
/// </summary>
public static class CloudNotificationMail
{
    public const string NotificationSubject = "[LorleVel Notification]";

    /// <summary>
    /// Uses the trimmed Message-ID when present. Otherwise it joins the UTC date in round-trip "o"
    /// format, a '|' and the trimmed subject.
    /// </summary>
    public static string Identity(string messageId, DateTimeOffset date, string subject)
    {
        var fromId = (messageId ?? string.Empty).Trim();
        if (fromId.Length > 0)
        {
            return fromId;
        }
        return date.UtcDateTime.ToString("o", CultureInfo.InvariantCulture) + "|" + (subject ?? string.Empty).Trim();
    }

    public static string ArrivalLead(string kind)
    {
        // A blank kind reads as "Website form". For example, "Prayer" gives "A Prayer arrived and
        // is waiting in Approval Queue."
        var label = string.IsNullOrWhiteSpace(kind) ? "Website form" : kind.Trim();
        // A sermon waits in the forms inbox, not Approval Queue.
        return string.Equals(label, "Sermon", StringComparison.OrdinalIgnoreCase)
            ? "A sermon arrived and is waiting in the forms inbox."
            : "A " + label + " arrived and is waiting in Approval Queue.";
    }

    public static string ArrivalBlank(string kind)
    {
        return string.Equals((kind ?? string.Empty).Trim(), "Sermon", StringComparison.OrdinalIgnoreCase)
            ? "A form is waiting in the forms inbox."
            : "A form is waiting in Approval Queue.";
    }

    public static bool IsNotification(string subject)
    {
        var value = subject ?? string.Empty;
        // Any subject containing "Notification" matches, which also covers the bracketed tag.
        // OtherKind runs this check first, so such a subject never gets a form kind.
        return value.Contains(NotificationSubject, StringComparison.OrdinalIgnoreCase)
            || value.Contains("Notification", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Prayer, Sermon, Announcement, Visitor, Visitation, Facility or Website; empty otherwise.</summary>
    public static string OtherKind(string subject)
    {
        if (IsNotification(subject))
        {
            // A notification request is never also a form for the queue.
            return string.Empty;
        }
        // The checks run in a fixed order and the first match wins, so a subject naming both
        // "Sermon" and "Announcement" is a Sermon.
        var value = subject ?? string.Empty;
        if (value.Contains("[LorleVel Prayer Request]", StringComparison.OrdinalIgnoreCase)
            || value.Contains("Prayer Request", StringComparison.OrdinalIgnoreCase))
        {
            return "Prayer";
        }
        if (value.Contains("[LorleVel Sermon]", StringComparison.OrdinalIgnoreCase)
            || value.Contains("Sermon", StringComparison.OrdinalIgnoreCase))
        {
            return "Sermon";
        }
        if (value.Contains("Announcement", StringComparison.OrdinalIgnoreCase))
        {
            return "Announcement";
        }
        if (value.Contains("Visitor", StringComparison.OrdinalIgnoreCase))
        {
            return "Visitor";
        }
        if (value.Contains("Visitation", StringComparison.OrdinalIgnoreCase))
        {
            return "Visitation";
        }
        if (value.Contains("Facility", StringComparison.OrdinalIgnoreCase))
        {
            return "Facility";
        }
        if (value.Contains("Website", StringComparison.OrdinalIgnoreCase)
            || value.Contains("Contact", StringComparison.OrdinalIgnoreCase)
            || value.Contains("Information", StringComparison.OrdinalIgnoreCase))
        {
            return "Website";
        }
        return string.Empty;
    }

    /// <summary>
    /// Scans labelled lines. Requestor and PIN come from the next non-blank line after their
    /// labels, groups from the lines after the groups label, and text from the lines after "Message
    /// Text:". A value on the same line as its label is not read.
    /// </summary>
    public static CloudNoticePayload ParseNotification(string body, string expectedPin)
    {
        var payload = new CloudNoticePayload();
        if (string.IsNullOrWhiteSpace(body))
        {
            return payload;
        }
        var lines = body.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i].Trim();
            if (line.Length == 0)
            {
                continue;
            }
            if (line.StartsWith("Requestor:", StringComparison.OrdinalIgnoreCase))
            {
                // When the next non-blank line starts with "Pin:", the requestor stays empty.
                payload.Requestor = NextValue(lines, i, "Pin:");
            }
            else if (line.StartsWith("Pin:", StringComparison.OrdinalIgnoreCase))
            {
                var supplied = NextValue(lines, i, "Groups");
                // PinOk needs a non-empty supplied PIN equal, case-sensitively, to the trimmed
                // expected PIN, so an empty expected PIN never matches.
                payload.PinOk = supplied.Length > 0 && string.Equals(supplied, (expectedPin ?? string.Empty).Trim(), StringComparison.Ordinal);
            }
            else if (line.StartsWith("Groups to send notifications to:", StringComparison.OrdinalIgnoreCase))
            {
                // Reads until a "Message Text:" or "Submitted on" line. Bracketed lines are
                // skipped and comma lists are split; for example, "Youth, Choir" adds Youth and
                // Choir.
                for (var j = i + 1; j < lines.Length; j++)
                {
                    var value = lines[j].Trim();
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    if (value.StartsWith("Message Text:", StringComparison.OrdinalIgnoreCase)
                        || value.StartsWith("Submitted on", StringComparison.Ordinal))
                    {
                        break;
                    }
                    if (value.StartsWith("[", StringComparison.Ordinal) && value.EndsWith("]", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    foreach (var part in value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    {
                        if (part.Length > 0)
                        {
                            payload.Groups.Add(part);
                        }
                    }
                }
            }
            else if (line.StartsWith("Message Text:", StringComparison.OrdinalIgnoreCase))
            {
                var text = new List<string>();
                for (var j = i + 1; j < lines.Length; j++)
                {
                    var value = lines[j].TrimEnd();
                    // Text stops at a "--" line, a "This is a notification" footer or "Submitted
                    // on". Inner lines keep their own spacing, are joined with "\n", and only the
                    // whole text is trimmed.
                    if (value == "--" || value.StartsWith("This is a notification", StringComparison.Ordinal) || value.StartsWith("Submitted on", StringComparison.Ordinal))
                    {
                        break;
                    }
                    // Blank lines before the first text are skipped.
                    if (value.Trim().Length > 0 || text.Count > 0)
                    {
                        text.Add(lines[j]);
                    }
                }
                payload.MessageText = string.Join("\n", text).Trim();
                // The message text ends parsing, so no label after it is read.
                break;
            }
        }
        if (payload.Groups.Count == 0 && payload.MessageText.Length > 0)
        {
            payload.Groups.Add("All");
        }
        return payload;
    }

    /// <summary>
    /// Returns the first non-blank line after the label, trimmed. It returns empty when that line
    /// starts with stopPrefix or when no line follows.
    /// </summary>
    private static string NextValue(string[] lines, int labelIndex, string stopPrefix)
    {
        for (var i = labelIndex + 1; i < lines.Length; i++)
        {
            var value = lines[i].Trim();
            if (value.Length == 0)
            {
                continue;
            }
            if (value.StartsWith(stopPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            return value;
        }
        return string.Empty;
    }

    /// <summary>A +1 number for ten digits, or eleven with a leading 1; empty otherwise.</summary>
    public static string NormalizePhone(string phone)
    {
        if (string.IsNullOrEmpty(phone))
        {
            return string.Empty;
        }
        // Only digits count. For example, "1-555-123-4567" gives "+15551234567", "(555) 123-4567"
        // gives "+15551234567", and any other digit count gives empty.
        var digits = new string(phone.Where(char.IsDigit).ToArray());
        if (digits.Length == 10)
        {
            return "+1" + digits;
        }
        if (digits.Length == 11 && digits.StartsWith('1'))
        {
            return "+" + digits;
        }
        return string.Empty;
    }
}
