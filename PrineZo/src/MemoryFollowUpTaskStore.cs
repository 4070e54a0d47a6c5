/*
 * Keeps tasks and their history in two lists and hands out copies both ways. A caller who edits a
 * returned record, or the record it passed in, does not change what is stored until it calls
 * Update. Task ids are given out in order, starting at 1.
 */
namespace PrineZo;

/// <summary>
/// Tasks held in memory, for tests. Nothing is kept after the program stops.
/// </summary>
public sealed class MemoryFollowUpTaskStore : IFollowUpTaskStore
{
    private readonly List<FollowUpTaskRecord> _tasks = new();
    private readonly List<FollowUpTaskEvent> _history = new();
    /// <summary>
    /// Ids are never reused, and no task ever gets id 0.
    /// </summary>
    private int _nextId = 1;

    public FollowUpTaskRecord? Get(int taskId)
    {
        // An id that is not stored returns null.
        var task = _tasks.FirstOrDefault(task => task.TaskId == taskId);
        return task == null ? null : Copy(task);
    }

    public IReadOnlyList<FollowUpTaskRecord> ListAll() => _tasks.Select(Copy).ToList();

    public int Insert(FollowUpTaskRecord task)
    {
        var copy = Copy(task);
        // Any TaskId on the incoming record is ignored: the first insert gets 1, the second gets
        // 2.
        copy.TaskId = _nextId++;
        _tasks.Add(copy);
        return copy.TaskId;
    }

    public bool Update(FollowUpTaskRecord task)
    {
        // An id that is not stored returns false and adds nothing, so Update never creates a task.
        var at = _tasks.FindIndex(row => row.TaskId == task.TaskId);
        if (at < 0) return false;
        _tasks[at] = Copy(task);
        return true;
    }

    public void AddHistory(FollowUpTaskEvent row)
        => _history.Add(new FollowUpTaskEvent
        {
            TaskId = row.TaskId,
            Kind = row.Kind,
            ActorPersonId = row.ActorPersonId,
            ActorName = row.ActorName,
            Detail = row.Detail,
            HappenedAt = row.HappenedAt
        });

    /// <summary>
    /// OrderBy is stable, so events with the same HappenedAt keep the order they were added in.
    /// </summary>
    public IReadOnlyList<FollowUpTaskEvent> History(int taskId)
        => _history.Where(row => row.TaskId == taskId).OrderBy(row => row.HappenedAt)
            .Select(row => new FollowUpTaskEvent
            {
                TaskId = row.TaskId, Kind = row.Kind, ActorPersonId = row.ActorPersonId,
                ActorName = row.ActorName, Detail = row.Detail, HappenedAt = row.HappenedAt
            }).ToList();

    /// <summary>
    /// Copies each property one by one; a property added to FollowUpTaskRecord but not listed here
    /// comes back as its default.
    /// </summary>
    private static FollowUpTaskRecord Copy(FollowUpTaskRecord source) => new()
    {
        TaskId = source.TaskId,
        SubjectKind = source.SubjectKind,
        SubjectPersonId = source.SubjectPersonId,
        SubjectHouseholdId = source.SubjectHouseholdId,
        SubjectLabel = source.SubjectLabel,
        AssigneePersonId = source.AssigneePersonId,
        AssigneeName = source.AssigneeName,
        TaskType = source.TaskType,
        DueOn = source.DueOn,
        SnoozeUntil = source.SnoozeUntil,
        Status = source.Status,
        Note = source.Note,
        OutcomeNote = source.OutcomeNote,
        CreatedByPersonId = source.CreatedByPersonId,
        CreatedByName = source.CreatedByName,
        CreatedAt = source.CreatedAt,
        CompletedAt = source.CompletedAt,
        CompletedByPersonId = source.CompletedByPersonId,
        CompletedByName = source.CompletedByName
    };
}
