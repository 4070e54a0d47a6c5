/*
 * Plain data shapes for a clerk's meeting records: agenda templates and their items, the agenda
 * items of a meeting, motions, attached meeting files and preparation settings. The row classes
 * use init-only properties, so an instance's values are fixed once it is built. ClerkMotionEdit
 * repeats every motion field except Sort with setters, so its values can be changed one at a time.
 * Text properties start as empty strings rather than null, and none of the types hold logic of
 * their own.
 */
namespace PrineZo;

/// <summary>
/// Both label properties default to empty, so reading either one yields an empty string rather than
/// null when no value was supplied.
/// </summary>
public sealed class ClerkAgendaTemplateRow
{
    public int TemplateId { get; init; }
    public bool IsSeeded { get; init; }

    public string LabelKey { get; init; } = string.Empty;
    public string CustomLabel { get; init; } = string.Empty;
}

/// <summary>
/// Items refer to their template through TemplateId. Section and Sort are plain integers, and
/// nothing here enforces their range or uniqueness.
/// </summary>
public sealed class ClerkTemplateItemRow
{
    public int ItemId { get; init; }
    public int TemplateId { get; init; }
    public int Section { get; init; }
    public int Sort { get; init; }
    public int ItemType { get; init; }
    public int Standing { get; init; }
    public bool AlwaysShow { get; init; }

    public string LabelKey { get; init; } = string.Empty;
    public string CustomLabel { get; init; } = string.Empty;
}

public sealed class ClerkAgendaItemRow
{
    public int ItemId { get; init; }
    public int MeetingId { get; init; }
    public int Section { get; init; }
    public int Sort { get; init; }
    public int ItemType { get; init; }
    public int Source { get; init; }
    public int Standing { get; init; }
    /// <summary>
    /// These link ids are non-nullable ints, so a link that was never set reads as 0 rather than
    /// null.
    /// </summary>
    public int SourceRefId { get; init; }
    public int DocumentId { get; init; }
    public int CarriedFromMotionId { get; init; }

    public string Title { get; init; } = string.Empty;
    public string LabelKey { get; init; } = string.Empty;
}

public sealed class ClerkMotionRow
{
    public int MotionId { get; init; }
    public int MeetingId { get; init; }
    public int AgendaItemId { get; init; }
    public int ParentMotionId { get; init; }
    public int Sort { get; init; }
    public int MadeByPersonId { get; init; }
    public int SecondedByPersonId { get; init; }
    public bool NoSecond { get; init; }
    public int VoteMethod { get; init; }
    public int Result { get; init; }
    /// <summary>
    /// The vote counts are nullable, which keeps a tally that was never recorded (null) apart from
    /// a recorded count of zero.
    /// </summary>
    public int? VotesYes { get; init; }
    public int? VotesNo { get; init; }
    public int? VotesAbstain { get; init; }
    public int QuorumState { get; init; }
    /// <summary>
    /// Quorum figures follow the same rule: null means not recorded, while 0 is an actual value.
    /// </summary>
    public int? QuorumVotingPresent { get; init; }
    public int? QuorumNeeded { get; init; }
    public int Source { get; init; }
    public bool Confirmed { get; init; }

    public string OriginalText { get; init; } = string.Empty;
    public string FinalText { get; init; } = string.Empty;
    public string MadeByText { get; init; } = string.Empty;
    public string SecondedByText { get; init; } = string.Empty;
    public string Discussion { get; init; } = string.Empty;
    public string ReferredTo { get; init; } = string.Empty;
}

public sealed class ClerkMotionEdit
{
    public int MotionId { get; set; }
    public int MeetingId { get; set; }
    public int AgendaItemId { get; set; }
    public int ParentMotionId { get; set; }

    public int MadeByPersonId { get; set; }
    public int SecondedByPersonId { get; set; }
    public bool NoSecond { get; set; }

    public int VoteMethod { get; set; }
    public int Result { get; set; }
    public int? VotesYes { get; set; }
    public int? VotesNo { get; set; }
    public int? VotesAbstain { get; set; }

    public int QuorumState { get; set; }
    public int? QuorumVotingPresent { get; set; }
    public int? QuorumNeeded { get; set; }

    public int Source { get; set; }

    public string OriginalText { get; set; } = string.Empty;
    public string FinalText { get; set; } = string.Empty;
    public string MadeByText { get; set; } = string.Empty;
    public string SecondedByText { get; set; } = string.Empty;
    public string Discussion { get; set; } = string.Empty;
    public string ReferredTo { get; set; } = string.Empty;

    /// <summary>
    /// This starts as true, whereas ClerkMotionRow.Confirmed is false when an initializer leaves it
    /// out.
    /// </summary>
    public bool Confirmed { get; set; } = true;
}

public sealed class ClerkMeetingFile
{
    public int DocumentId { get; init; }
    public string TypeCode { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string FileName { get; init; } = string.Empty;
    public string GranolaNoteId { get; init; } = string.Empty;
}

/// <summary>
/// Every include flag defaults to true and NoticeDays defaults to 7, so a config built with no
/// initializer enables all options.
/// </summary>
public sealed class ClerkPrepConfig
{
    public bool Minutes { get; init; } = true;
    public bool Agenda { get; init; } = true;
    public bool Reports { get; init; } = true;
    public bool SignIn { get; init; } = true;
    public bool Notice { get; init; } = true;
    public bool Quorum { get; init; } = true;
    public int NoticeDays { get; init; } = 7;
    /// <summary>
    /// Unlike the init-only members above, these two have setters and can change after
    /// construction. Both start at 0.
    /// </summary>
    public int DefaultVoteMethod { get; set; }
    public int MotionReader { get; set; }
}
