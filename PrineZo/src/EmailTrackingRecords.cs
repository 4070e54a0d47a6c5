using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>One person a tracked send goes to, before the copy is prepared.</summary>
public sealed class EmailRecipientRef
{
    public int? PersonId { get; set; }
    public string Email { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
}

/// <summary>What a tracked send is about; the batch is begun from it.</summary>
public sealed class EmailSendRequest
{
    public EmailSendKind Kind { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string ExternalRef { get; set; } = string.Empty;
    /// <summary>The send an automatic resend copies; empty for a first send.</summary>
    public string ParentPublicId { get; set; } = string.Empty;
}

/// <summary>One recipient's copy, tagged and wrapped, ready to hand to Brevo.</summary>
public sealed class EmailPreparedMessage
{
    /// <summary>True when the address is missing, invalid or suppressed; nothing is sent.</summary>
    public bool Skip { get; set; }
    public string Email { get; set; } = string.Empty;
    /// <summary>Empty when nothing was stored for this recipient.</summary>
    public string RecipientPublicId { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public bool IsHtml { get; set; }
    public IReadOnlyList<string> Tags { get; set; } = Array.Empty<string>();
    public IReadOnlyDictionary<string, string>? Headers { get; set; }
}

/// <summary>One recipient row of a tracked send, with its delivery and open state.</summary>
public sealed class EmailRecipientRecord
{
    public string PublicId { get; set; } = string.Empty;
    public string SendPublicId { get; set; } = string.Empty;
    public int? PersonId { get; set; }
    public string Email { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string MessageId { get; set; } = string.Empty;
    /// <summary>pending, sent, delivered, bounced or failed.</summary>
    public string Status { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public DateTime? SentUtc { get; set; }
    public DateTime? DeliveredUtc { get; set; }
    public DateTime? BouncedUtc { get; set; }
    public bool Opened { get; set; }
    public int OpenCount { get; set; }
    public DateTime? FirstOpenUtc { get; set; }
    public DateTime? LastOpenUtc { get; set; }
}

/// <summary>One automatic resend waiting for its delay to pass.</summary>
public sealed class EmailResendSchedule
{
    public string SendPublicId { get; set; } = string.Empty;
    public DateTime DueUtc { get; set; }
    public EmailResendAudience Audience { get; set; }
    /// <summary>Blank reuses the original subject.</summary>
    public string Subject { get; set; } = string.Empty;
    /// <summary>scheduled, cancelled or sent.</summary>
    public string Status { get; set; } = string.Empty;
    /// <summary>The send that carried the resend, once it went out.</summary>
    public string ResendPublicId { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
}

/// <summary>One line of the results export: a recipient of a send, with opens and one link's clicks.</summary>
public sealed class EmailExportRow
{
    public DateTime WhenUtc { get; init; }
    public string Type { get; init; } = string.Empty;
    public string Subject { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public bool Sent { get; init; }
    public bool Delivered { get; init; }
    public bool Bounced { get; init; }
    public bool Opened { get; init; }
    public int OpenCount { get; init; }
    public DateTime? FirstOpenUtc { get; init; }
    public DateTime? LastOpenUtc { get; init; }
    public string Link { get; init; } = string.Empty;
    public int ClickCount { get; init; }
    public DateTime? FirstClickUtc { get; init; }
    public DateTime? LastClickUtc { get; init; }
}

/// <summary>The translated words the CSV export writes: its sixteen headers and yes/no.</summary>
public sealed class EmailCsvWords
{
    public IReadOnlyList<string> Headers { get; init; } = Array.Empty<string>();
    public string Yes { get; init; } = "Yes";
    public string No { get; init; } = "No";
}

/// <summary>What Brevo (or the offline outbox) did with one send call.</summary>
public sealed class BrevoSendResult
{
    /// <summary>Brevo accepted the message and returned a message id.</summary>
    public bool Accepted { get; init; }
    /// <summary>The message was kept in the offline outbox to go out later.</summary>
    public bool Queued { get; init; }
    /// <summary>The call failed because the network could not be reached.</summary>
    public bool NetworkFailure { get; init; }
    public string MessageId { get; init; } = string.Empty;
    public string Detail { get; init; } = string.Empty;
    public string FromEmail { get; init; } = string.Empty;
    public string FromName { get; init; } = string.Empty;
}
