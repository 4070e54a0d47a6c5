using System;
using System.Collections.Generic;

namespace PrineZo.Polls;

/// <summary>One answer choice of a poll, in its own order.</summary>
public sealed class EmailPollOption
{
    public string Key { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    public int SortOrder { get; init; }
}

/// <summary>What the website needs to know about a poll to take votes.</summary>
public sealed class EmailPollDefinition
{
    public int PollId { get; init; }
    public string Question { get; init; } = string.Empty;
    public EmailPollKind Kind { get; init; }
    public bool IncludeMaybe { get; init; }
    public DateTime? OpensAtUtc { get; init; }
    public DateTime? ClosesAtUtc { get; init; }
    public bool AllowMultiple { get; init; }
    public bool ShareByEmail { get; init; }
    public bool ShareByApp { get; init; }
    public bool OnMemberPage { get; init; }
    public bool RemindBeforeClose { get; init; }
    public IReadOnlyList<EmailPollOption> Options { get; set; } = Array.Empty<EmailPollOption>();
    /// <summary>The people who may vote; empty lets anyone the poll reaches answer.</summary>
    public IReadOnlyList<int> VoterIds { get; set; } = Array.Empty<int>();
}

/// <summary>A stored poll: its definition, audience, status and recipients.</summary>
public sealed class EmailPollRecord
{
    public EmailPollDefinition Definition { get; init; } = new EmailPollDefinition();
    public EmailPollAudienceKind AudienceKind { get; init; }
    public int AudienceId { get; init; }
    public string AudienceLabel { get; init; } = string.Empty;
    public string Status { get; init; } = "Draft";
    public IReadOnlyList<EmailPollPerson> Recipients { get; init; } = Array.Empty<EmailPollPerson>();
}

/// <summary>One poll as the poll list shows it.</summary>
public sealed class EmailPollSummary
{
    public int PollId { get; init; }
    public string Question { get; init; } = string.Empty;
    public string Status { get; init; } = "Draft";
    public DateTime? OpensAtUtc { get; init; }
    public DateTime? ClosesAtUtc { get; init; }
    public DateTime? SentAtUtc { get; init; }
    public EmailPollAudienceKind AudienceKind { get; init; }
    public int AudienceId { get; init; }
}

/// <summary>One person a poll can reach.</summary>
public sealed class EmailPollPerson
{
    public int PersonId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public bool EmailOptIn { get; init; }
}

/// <summary>One person's answer; several keys are joined with '|' when a poll allows more than one.</summary>
public sealed class EmailPollVote
{
    public int PersonId { get; init; }
    public string OptionKey { get; init; } = string.Empty;
    public DateTime AnsweredAtUtc { get; init; }
}
