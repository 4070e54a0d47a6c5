namespace PrineZo;

/// <summary>
/// What a task is about. Five choices are not a list someone edits, so they stay in code; a new
/// one is a change here and in the resource file both.
/// </summary>
public static class FollowUpTaskType
{
    /// <summary>
    /// Stored values are lower case; comparisons elsewhere ignore case, so a stored "Call" still
    /// counts as known.
    /// </summary>
    public const string Call = "call";
    public const string Visit = "visit";
    public const string Welcome = "welcome";
    public const string Care = "care";
    public const string Other = "other";

    /// <summary>
    /// The order here is the order the type choices are offered in.
    /// </summary>
    public static readonly string[] All = { Call, Visit, Welcome, Care, Other };

    /// <summary>
    /// Null or any value outside the five gives false.
    /// </summary>
    public static bool IsKnown(string taskType)
    {
        foreach (var one in All)
            if (string.Equals(one, taskType, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }
}

/// <summary>Who is looking, and the name it would be recorded under.</summary>
public sealed class FollowUpActor
{
    public FollowUpActor(int personId, string name)
    {
        PersonId = personId;
        // A null name is kept as empty so later trimming and display never meet null.
        Name = name ?? string.Empty;
    }

    public int PersonId { get; }
    public string Name { get; }
}

/// <summary>What arrives when a draft is turned into a task. Dates are calendar days, not a time of day.</summary>
public sealed class FollowUpTaskDraft
{
    public int TaskId { get; init; }
    /// <summary>
    /// Any value other than "household" is treated as a person subject by the rules.
    /// </summary>
    public string SubjectKind { get; init; } = "person";
    public int SubjectPersonId { get; init; }
    public int SubjectHouseholdId { get; init; }
    public string SubjectLabel { get; init; } = string.Empty;
    public int AssigneePersonId { get; init; }
    public string AssigneeName { get; init; } = string.Empty;
    public string TaskType { get; init; } = FollowUpTaskType.Call;
    public DateTime DueOn { get; init; }
    public string Note { get; init; } = string.Empty;
}

/// <summary>One task for the rules and the surface. SubjectLabel is a word for the task, not an address.</summary>
public sealed class FollowUpTaskRecord
{
    public int TaskId { get; set; }
    public string SubjectKind { get; set; } = "person";
    public int SubjectPersonId { get; set; }
    public int SubjectHouseholdId { get; set; }
    public string SubjectLabel { get; set; } = string.Empty;
    public int AssigneePersonId { get; set; }
    public string AssigneeName { get; set; } = string.Empty;
    public string TaskType { get; set; } = FollowUpTaskType.Call;
    public DateTime DueOn { get; set; }
    public DateTime? SnoozeUntil { get; set; }
    /// <summary>
    /// Only "open" (any case) counts as open; every other status is treated as done.
    /// </summary>
    public string Status { get; set; } = "open";
    public string Note { get; set; } = string.Empty;
    public string OutcomeNote { get; set; } = string.Empty;
    public int CreatedByPersonId { get; set; }
    public string CreatedByName { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public int CompletedByPersonId { get; set; }
    public string CompletedByName { get; set; } = string.Empty;
}

/// <summary>One line of a task's history.</summary>
public sealed class FollowUpTaskEvent
{
    public int TaskId { get; set; }
    public string Kind { get; set; } = string.Empty;
    public int ActorPersonId { get; set; }
    public string ActorName { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public DateTime HappenedAt { get; set; }
}

/// <summary>What the page asks for. All tasks reaches everyone's work; one name, too.</summary>
public sealed class FollowUpTaskQuery
{
    /// <summary>
    /// An empty or unrecognised bucket behaves as "open".
    /// </summary>
    public string Bucket { get; init; } = "open";
    /// <summary>
    /// Without this, only tasks assigned to the actor are shown, whatever the assignee filter says.
    /// </summary>
    public bool AllTasks { get; init; }
    /// <summary>
    /// Zero or less means no assignee filter; it is honoured only for someone who can manage.
    /// </summary>
    public int AssigneePersonId { get; init; }
    public string TaskType { get; init; } = string.Empty;
    public DateTime? DueFrom { get; init; }
    public DateTime? DueTo { get; init; }
}

public sealed class FollowUpTaskResult
{
    public bool Ok { get; init; }
    public string Error { get; init; } = string.Empty;
    public FollowUpTaskRecord? Task { get; init; }
    /// <summary>True when the save gave the task an assignee, so the assignee can be notified.</summary>
    public bool NotifyAssignee { get; init; }
}
