using System.Globalization;
using System.Text;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// The rules, kept whole: none of them are about how anything is shown.
///
/// Time is never read here; every rule is handed the day it judges against, which keeps
/// one reading of who is overdue that the day's page, the person page, and the tests all
/// share.
/// </summary>
public static class FollowUpTaskRules
{
    /// <summary>Calendar days. The word "soon" reads the same in every church.</summary>
    public const int DueSoonDays = 7;

    /// <summary>Two paragraphs, not a letter.</summary>
    public const int NoteLimit = 500;

    public static bool IsOpen(FollowUpTaskRecord task)
        => string.Equals(task.Status, "open", StringComparison.OrdinalIgnoreCase);

    /// <summary>A task is set aside until its snooze date, and herds with the ones not yet due.</summary>
    public static bool IsSnoozed(FollowUpTaskRecord task, DateTime today)
        => IsOpen(task) && task.SnoozeUntil.HasValue && task.SnoozeUntil.Value.Date > today.Date;

    /// <summary>Open, not set aside, and with its date already past. A completed task is not late.</summary>
    public static bool IsOverdue(FollowUpTaskRecord task, DateTime today)
        => IsOpen(task) && !IsSnoozed(task, today) && task.DueOn.Date < today.Date;

    /// <summary>Open, not set aside, not already late, and due within the next week including today.</summary>
    public static bool IsDueSoon(FollowUpTaskRecord task, DateTime today)
    {
        // Overdue and due-soon never overlap, so each task falls into at most one of these
        // buckets.
        if (!IsOpen(task) || IsSnoozed(task, today) || IsOverdue(task, today)) return false;
        var due = task.DueOn.Date;
        // With DueSoonDays = 7 and today the 10th, due dates from the 10th to the 17th count,
        // eight days in all.
        return due >= today.Date && due <= today.Date.AddDays(DueSoonDays);
    }

    /// <summary>
    /// When the task became the people's business, for the chip that reads "N waiting". A
    /// task set aside till Friday that was due Monday counts as waiting since Friday.
    /// </summary>
    public static DateTime? OverdueSince(FollowUpTaskRecord task, DateTime today)
    {
        if (!IsOverdue(task, today)) return null;
        var due = task.DueOn.Date;
        // A snooze date before the due date is ignored; the later of the two is when the waiting
        // began.
        return task.SnoozeUntil.HasValue && task.SnoozeUntil.Value.Date > due
            ? task.SnoozeUntil.Value.Date
            : due;
    }

    /// <summary>The overdue tasks as worklist items.</summary>
    public static List<OverdueWorkItem> OverdueItems(
        IEnumerable<FollowUpTaskRecord> tasks, DateTime today)
    {
        var items = new List<OverdueWorkItem>();
        foreach (var task in tasks)
        {
            var since = OverdueSince(task, today);
            if (since == null) continue;
            var title = task.SubjectLabel.Trim();
            var type = TypeLabel(task.TaskType);
            // With no subject label the type alone is the title; otherwise "Label (Type)".
            if (title.Length == 0) title = type;
            else if (type.Length > 0) title = title + " (" + type + ")";
            items.Add(new OverdueWorkItem
            {
                QueueKey = "follow_up_tasks",
                ItemId = task.TaskId,
                AssignedPersonId = task.AssigneePersonId > 0 ? task.AssigneePersonId : (int?)null,
                RecordPersonId = task.SubjectPersonId,
                PermissionKey = FollowUpTaskAccess.Manage,
                Title = title,
                OverdueSince = since.Value
            });
        }
        return items;
    }

    /// <summary>
    /// Whether a task is about this person: about them where the subject is a person, about
    /// their home where the subject is a household.
    /// </summary>
    public static bool AboutPerson(FollowUpTaskRecord task, int personId, int householdId)
        => string.Equals(task.SubjectKind, "household", StringComparison.OrdinalIgnoreCase)
            ? householdId > 0 && task.SubjectHouseholdId == householdId
            : personId > 0 && task.SubjectPersonId == personId;

    /// <summary>
    /// Deciding one task's place in a list: what the page shows is this plus sorting.
    /// A task a person cannot act on while signed in never reaches the list.
    /// </summary>
    public static bool Matches(
        FollowUpTaskRecord task, FollowUpTaskQuery query, FollowUpActor actor,
        bool canManage, DateTime today)
    {
        // An actor with id zero owns nothing, even tasks whose assignee is also zero.
        var mine = task.AssigneePersonId == actor.PersonId && actor.PersonId > 0;
        if (query.AllTasks)
        {
            // Without manage rights, "all tasks" still narrows to the actor's own.
            if (!canManage)
            {
                if (!mine) return false;
            }
            else if (query.AssigneePersonId > 0 && task.AssigneePersonId != query.AssigneePersonId)
            {
                return false;
            }
        }
        else if (!mine)
        {
            return false;
        }

        if (!BucketMatches(task, query.Bucket, today)) return false;
        // An empty type filter lets every type through; a set one compares without case.
        if (!string.IsNullOrWhiteSpace(query.TaskType) &&
            !string.Equals(task.TaskType, query.TaskType, StringComparison.OrdinalIgnoreCase)) return false;
        // Both bounds are inclusive and compared by date only.
        if (query.DueFrom.HasValue && task.DueOn.Date < query.DueFrom.Value.Date) return false;
        if (query.DueTo.HasValue && task.DueOn.Date > query.DueTo.Value.Date) return false;
        return true;
    }

    /// <summary>
    /// The work list's order: what is already owed first, then what is coming, then what is
    /// parked, then what is open further out, then what is done. Within each, the oldest
    /// date first and the record's own number as the tie-breaker.
    /// </summary>
    public static (int, DateTime, int) SortKey(FollowUpTaskRecord task, DateTime today)
    {
        // The checks run in this order because a snoozed task is never overdue or due soon, so
        // each task lands in exactly one group.
        var group = IsOverdue(task, today) ? 0
            : IsDueSoon(task, today) ? 1
            : IsSnoozed(task, today) ? 2
            : IsOpen(task) ? 3 : 4;
        // Sorting by (0, due, id) puts an overdue task due on the 3rd ahead of one due on the 5th,
        // and equal dates fall back to the lower id.
        return (group, task.DueOn.Date, task.TaskId);
    }

    /// <summary>"Call", "Visit", "Welcome", "Care", "Other".</summary>
    public static string TypeLabel(string taskType) => TypeLabel(taskType, CultureInfo.CurrentUICulture);

    private static string TypeLabel(string taskType, CultureInfo culture)
    {
        // A null culture falls back to English.
        var lang = culture ?? AppLanguage.English;
        return (taskType ?? string.Empty).ToLowerInvariant() switch
        {
            FollowUpTaskType.Call => Strings.Get("FollowUpTasks_TypeCall", lang),
            FollowUpTaskType.Visit => Strings.Get("FollowUpTasks_TypeVisit", lang),
            FollowUpTaskType.Welcome => Strings.Get("FollowUpTasks_TypeWelcome", lang),
            FollowUpTaskType.Care => Strings.Get("FollowUpTasks_TypeCare", lang),
            FollowUpTaskType.Other => Strings.Get("FollowUpTasks_TypeOther", lang),
            _ => taskType ?? string.Empty
        };
    }

    /// <summary>The single word a row shows beside the type.</summary>
    public static string StatusLabel(FollowUpTaskRecord task, DateTime today)
    {
        // Every status but "open" reads as done here.
        if (!IsOpen(task)) return Strings.Get("FollowUpTasks_StatusDone");
        if (IsSnoozed(task, today) && task.SnoozeUntil.HasValue)
            return string.Format(CultureInfo.CurrentCulture,
                Strings.Get("FollowUpTasks_StatusSnoozed"),
                task.SnoozeUntil.Value.ToString("d", CultureInfo.CurrentCulture));
        if (IsOverdue(task, today)) return Strings.Get("FollowUpTasks_OverdueBucket");
        return Strings.Get("FollowUpTasks_StatusOpen");
    }

    /// <summary>The history line's verb, for an event kind.</summary>
    public static string EventLabel(string kind) => (kind ?? string.Empty) switch
    {
        "created" => Strings.Get("FollowUpTasks_HistoryCreated"),
        "assigned" => Strings.Get("FollowUpTasks_HistoryAssigned"),
        "reassigned" => Strings.Get("FollowUpTasks_HistoryReassigned"),
        "snoozed" => Strings.Get("FollowUpTasks_HistorySnoozed"),
        "completed" => Strings.Get("FollowUpTasks_HistoryCompleted"),
        "reopened" => Strings.Get("FollowUpTasks_HistoryReopened"),
        "changed" => Strings.Get("FollowUpTasks_HistoryChanged"),
        _ => kind ?? string.Empty
    };

    /// <summary>One history entry as a line: when, who, what, and the changed words.</summary>
    public static string HistoryLine(FollowUpTaskEvent row)
    {
        var when = row.HappenedAt.ToString("g", CultureInfo.CurrentCulture);
        var who = string.IsNullOrWhiteSpace(row.ActorName)
            ? Strings.Get("FollowUpTasks_UnknownActor") : row.ActorName.Trim();
        var what = EventLabel(row.Kind);
        var detail = (row.Detail ?? string.Empty).Trim();
        // An empty detail drops the last separator rather than leaving a trailing dash.
        return detail.Length == 0 ? when + " — " + who + " — " + what
            : when + " — " + who + " — " + what + " — " + detail;
    }

    /// <summary>The list as a spreadsheet reads it: a header and one row per task.</summary>
    public static string ToCsv(IReadOnlyList<FollowUpTaskRecord> tasks, DateTime today)
    {
        var out_ = new StringBuilder();
        out_.Append(Cell(Strings.Get("FollowUpTasks_ColSubject")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_ColType")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_ColDue")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_ColStatus")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_ColAssignee")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_ColNote")))
            .Append(',').Append(Cell(Strings.Get("FollowUpTasks_Outcome")))
            .AppendLine();
        foreach (var task in tasks)
        {
            out_.Append(Cell(task.SubjectLabel))
                .Append(',').Append(Cell(TypeLabel(task.TaskType)))
                .Append(',').Append(Cell(task.DueOn.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)))
                .Append(',').Append(Cell(StatusLabel(task, today)))
                .Append(',').Append(Cell(task.AssigneeName))
                .Append(',').Append(Cell(task.Note))
                .Append(',').Append(Cell(task.OutcomeNote))
                .AppendLine();
        }
        return out_.ToString();
    }

    /// <summary>A title, then a few lines for each task, in the order handed over.</summary>
    public static List<string> PrintLines(IReadOnlyList<FollowUpTaskRecord> tasks, DateTime today)
    {
        var lines = new List<string> { Strings.Get("FollowUpTasks_PrintTitle"), string.Empty };
        foreach (var task in tasks)
        {
            lines.Add(task.SubjectLabel + " — " + TypeLabel(task.TaskType));
            lines.Add(Strings.Get("FollowUpTasks_ColDue") + " "
                + task.DueOn.ToString("d", CultureInfo.CurrentCulture)
                + " — " + StatusLabel(task, today) + " — " + task.AssigneeName);
            if (!string.IsNullOrWhiteSpace(task.Note)) lines.Add(task.Note.Trim());
            if (!string.IsNullOrWhiteSpace(task.OutcomeNote))
                lines.Add(Strings.Get("FollowUpTasks_Outcome") + ": " + task.OutcomeNote.Trim());
            lines.Add(string.Empty);
        }
        // An empty list still prints its title, followed by the empty message.
        if (tasks.Count == 0) lines.Add(Strings.Get("FollowUpTasks_Empty"));
        return lines;
    }

    /// <summary>
    /// The quiet tap on the shoulder when a task is handed to someone: one item, in their
    /// language. The recipient's saved language wins over the church's default; a person who
    /// chose none gets the default.
    /// </summary>
    public static OverdueAlertMessage AssignmentNotice(
        FollowUpTaskRecord task, OverdueAlertRecipient recipient, OverdueAlertPreference? preference)
    {
        var preference_ = preference ?? OverdueAlertPreference.CreateDefault();
        var saved = recipient?.LanguageCode ?? string.Empty;
        // The signed-in person's own app setting is consulted only when the recipient saved no
        // language and is that same person.
        if (string.IsNullOrWhiteSpace(saved) && recipient != null && recipient.PersonId > 0)
        {
            try
            {
                if (recipient.PersonId == (UserContext.Current?.PersonId ?? 0))
                    saved = OverdueAlertLanguage.FirstSaved(saved, null, OverdueAlertLanguage.ReadAppUserSetting());
            }
            catch (Exception ex)
            {
                // Sending in the church's language is what this had before there was a preference.
                SimpleFileLogger.LogWarning(
                    "The signed-in person could not be compared while writing a follow-up assignment notice.", ex);
            }
        }
        // A blank saved language resolves to the church default.
        var language = OverdueAlertLanguage.Resolve(saved, OverdueAlertLanguage.ReadChurchDefault());
        var culture = AppLanguage.CultureFor(language);
        // The text, the type word and the date are all formatted in the recipient's culture, not
        // the sender's.
        var line = string.Format(culture, Strings.Get("FollowUpTasks_AssignedNotice", culture),
            task.SubjectLabel, TypeLabel(task.TaskType, culture),
            task.DueOn.ToString("d", culture));
        return new OverdueAlertMessage
        {
            Recipient = recipient ?? new OverdueAlertRecipient(),
            Channel = OverdueAlertRules.NormalizeChannel(preference_.Channel),
            IsSummary = false,
            LanguageCode = language,
            Lines = new List<OverdueAlertLine>
            {
                new()
                {
                    QueueKey = "follow_up_tasks",
                    ItemId = task.TaskId,
                    Text = line
                }
            }
        };
    }

    private static bool BucketMatches(FollowUpTaskRecord task, string bucket, DateTime today)
        => (bucket ?? "open").Trim().ToLowerInvariant() switch
        {
            "soon" => IsDueSoon(task, today),
            "overdue" => IsOverdue(task, today),
            "done" => !IsOpen(task),
            _ => IsOpen(task)
        };

    private static string Cell(string value)
    {
        var text = value ?? string.Empty;
        // A cell is quoted only when it holds a quote, comma or line break; inner quotes are
        // doubled, so a"b becomes "a""b".
        if (text.Contains('"', StringComparison.Ordinal) || text.Contains(',', StringComparison.Ordinal)
            || text.Contains('\n', StringComparison.Ordinal) || text.Contains('\r', StringComparison.Ordinal))
            return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
        return text;
    }
}
