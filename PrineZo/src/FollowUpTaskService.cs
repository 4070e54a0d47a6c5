/*
 * Reads, filters and changes follow-up tasks held by an injected store. The read paths load every
 * record from the store and filter in memory: task lists use FollowUpTaskRules, and person lists
 * and history use the same right as CanSee. The write paths (Save, Snooze, Complete, Reopen) check
 * their input, change the record, call Insert or Update, and append history events through Add
 * only after the store accepts the change. A failure comes back as a result with Ok false and a
 * short error code, not as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Every rule behind the task list, kept free of the database.
    ///
    /// The screen asks <see cref="Visible"/> with the chosen filters and the
    /// signed-in person; <see cref="Save"/> records a new task or updates an
    /// existing one, and writes its history lines. The current time is always
    /// passed in.
    /// </summary>
    public sealed class FollowUpTaskService
    {
        /// <summary>
        /// The store is the only state the service holds, so each call works on records read fresh
        /// from it.
        /// </summary>
        private readonly IFollowUpTaskStore _store;

        public FollowUpTaskService(IFollowUpTaskStore store)
        {
            _store = store;
        }

        /// <summary>
        /// Loads every task, keeps those that FollowUpTaskRules.Matches accepts for the filters,
        /// actor and permission, then orders them by a SortKey computed against today.
        /// </summary>
        public IReadOnlyList<FollowUpTaskRecord> Visible(
            FollowUpTaskQuery query, FollowUpActor actor, bool canManage, DateTime today)
        {
            return _store.ListAll()
                .Where(task => FollowUpTaskRules.Matches(task, query, actor, canManage, today))
                .OrderBy(task => FollowUpTaskRules.SortKey(task, today))
                .ToList();
        }

        /// <summary>Open and done tasks about one person or household.</summary>
        public IReadOnlyList<FollowUpTaskRecord> ForPerson(
            int personId, int householdId, FollowUpActor actor, bool canManage, DateTime today)
        {
            // Without manage rights only tasks assigned to the actor pass, and an actor whose
            // PersonId is zero or below sees none; this is the same rule as CanSee.
            return _store.ListAll()
                .Where(task => FollowUpTaskRules.AboutPerson(task, personId, householdId))
                .Where(task => canManage || (actor.PersonId > 0 && task.AssigneePersonId == actor.PersonId))
                .OrderBy(task => FollowUpTaskRules.SortKey(task, today))
                .ToList();
        }

        public IReadOnlyList<FollowUpTaskEvent> History(int taskId, FollowUpActor actor, bool canManage)
        {
            var task = _store.Get(taskId);
            // A missing task and a task the actor may not see both give an empty list, so the
            // caller cannot tell the two apart.
            if (task == null || !CanSee(task, actor, canManage))
                return Array.Empty<FollowUpTaskEvent>();
            return _store.History(taskId);
        }

        /// <summary>
        /// Checks run in a fixed order and the first one that fails picks the error code: a draft
        /// with no assignee and an unknown type returns need_assignee. A TaskId of zero or below
        /// creates a task; any other value updates the stored one.
        /// </summary>
        public FollowUpTaskResult Save(FollowUpTaskDraft draft, FollowUpActor actor, bool canManage, DateTime now)
        {
            if (!canManage)
                return Fail("not_allowed");
            if (draft.SubjectPersonId <= 0 || string.IsNullOrWhiteSpace(draft.SubjectLabel))
                return Fail("need_subject");
            // Only "household", in any letter case, makes a household subject; any other value,
            // null included, is saved as a person subject.
            bool householdSubject = string.Equals(
                draft.SubjectKind, "household", StringComparison.OrdinalIgnoreCase);

            if (householdSubject && draft.SubjectHouseholdId <= 0)
                return Fail("need_household");
            if (draft.AssigneePersonId <= 0 || string.IsNullOrWhiteSpace(draft.AssigneeName))
                return Fail("need_assignee");
            if (!FollowUpTaskType.IsKnown(draft.TaskType))
                return Fail("need_type");
            // The note is trimmed before its length is checked, so surrounding spaces do not count
            // toward the 500 characters, and a null note becomes empty.
            string note = (draft.Note ?? string.Empty).Trim();
            if (note.Length > 500)
                return Fail("note_long");

            if (draft.TaskId <= 0)
            {
                // A new task always starts open, with the due date cut to midnight, the type
                // trimmed and lowercased, and a household id kept only for household subjects.
                var record = new FollowUpTaskRecord
                {
                    SubjectKind = householdSubject ? "household" : "person",
                    SubjectPersonId = draft.SubjectPersonId,
                    SubjectHouseholdId = householdSubject ? draft.SubjectHouseholdId : 0,
                    SubjectLabel = draft.SubjectLabel.Trim(),
                    AssigneePersonId = draft.AssigneePersonId,
                    AssigneeName = draft.AssigneeName.Trim(),
                    TaskType = draft.TaskType.Trim().ToLowerInvariant(),
                    DueOn = draft.DueOn.Date,
                    Status = "open",
                    Note = note,
                    CreatedByPersonId = actor.PersonId,
                    CreatedByName = actor.Name,
                    CreatedAt = now,
                };
                int id = _store.Insert(record);
                // An id of zero or below means the insert failed, and no history is written.
                if (id <= 0)
                    return Fail("save_failed");
                // The id is copied onto the record before history is written, so both events and
                // the returned task carry it.
                record.TaskId = id;
                Add(id, "created", actor, now, record.SubjectLabel);
                Add(id, "assigned", actor, now, record.AssigneeName);
                // A manager who assigns a task to themselves is not notified.
                return new FollowUpTaskResult
                {
                    Ok = true,
                    Task = record,
                    NotifyAssignee = record.AssigneePersonId != actor.PersonId,
                };
            }

            var existing = _store.Get(draft.TaskId);
            if (existing == null)
                return Fail("not_found");

            // Reassignment and change are measured against the stored values before they are
            // overwritten below, which is why the old assignee name is captured here.
            bool reassigned = existing.AssigneePersonId != draft.AssigneePersonId;
            string oldName = existing.AssigneeName;
            // The type is compared without regard to case, so a draft "Call" against a stored
            // "call" counts as unchanged. The assignee is left out of this test because
            // reassignment writes its own event.
            bool changed = existing.DueOn.Date != draft.DueOn.Date
                || !string.Equals(existing.TaskType, draft.TaskType, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing.Note, note, StringComparison.Ordinal)
                || !string.Equals(existing.SubjectKind, (householdSubject ? "household" : "person"),
                    StringComparison.OrdinalIgnoreCase)
                || existing.SubjectPersonId != draft.SubjectPersonId
                || !string.Equals(existing.SubjectLabel, draft.SubjectLabel.Trim(), StringComparison.Ordinal);

            existing.SubjectKind = householdSubject ? "household" : "person";
            existing.SubjectPersonId = draft.SubjectPersonId;
            existing.SubjectHouseholdId = householdSubject ? draft.SubjectHouseholdId : 0;
            existing.SubjectLabel = draft.SubjectLabel.Trim();
            existing.AssigneePersonId = draft.AssigneePersonId;
            existing.AssigneeName = draft.AssigneeName.Trim();
            existing.TaskType = draft.TaskType.Trim().ToLowerInvariant();
            existing.DueOn = draft.DueOn.Date;
            existing.Note = note;

            if (!_store.Update(existing))
                return Fail("save_failed");

            // The detail reads as the old name, an arrow, then the new name.
            if (reassigned)
                Add(existing.TaskId, "reassigned", actor, now, oldName + " → " + existing.AssigneeName);
            if (changed)
                Add(existing.TaskId, "changed", actor, now, string.Empty);

            return new FollowUpTaskResult
            {
                Ok = true,
                Task = existing,
                NotifyAssignee = reassigned && existing.AssigneePersonId != actor.PersonId,
            };
        }

        public FollowUpTaskResult Snooze(int taskId, DateTime until, FollowUpActor actor, bool canManage, DateTime now)
        {
            var task = OpenForActor(taskId, actor, canManage, out string error);
            if (task == null)
                return Fail(error);
            // Only the date parts are compared, so an until later on the same day as now is
            // refused; the earliest accepted date is the next day.
            if (until.Date <= now.Date)
                return Fail("snooze_not_future");

            // Only the date is stored, and the history detail formats it as yyyy-MM-dd in the
            // invariant culture, whatever the user's locale.
            task.SnoozeUntil = until.Date;
            if (!_store.Update(task))
                return Fail("save_failed");
            Add(task.TaskId, "snoozed", actor, now,
                until.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            return new FollowUpTaskResult { Ok = true, Task = task };
        }

        public FollowUpTaskResult Complete(int taskId, string outcome, FollowUpActor actor, bool canManage, DateTime now)
        {
            var task = OpenForActor(taskId, actor, canManage, out string error);
            if (task == null)
                return Fail(error);

            // The outcome gets the same handling as Save's note: null becomes empty, and it is
            // trimmed before the 500-character check.
            string note = (outcome ?? string.Empty).Trim();
            if (note.Length > 500)
                return Fail("note_long");

            // Completing clears any snooze and records who completed the task and when.
            task.Status = "done";
            task.OutcomeNote = note;
            task.SnoozeUntil = null;
            task.CompletedAt = now;
            task.CompletedByPersonId = actor.PersonId;
            task.CompletedByName = actor.Name;

            if (!_store.Update(task))
                return Fail("save_failed");
            Add(task.TaskId, "completed", actor, now, note);
            return new FollowUpTaskResult { Ok = true, Task = task };
        }

        /// <summary>
        /// Unlike Snooze and Complete, this accepts only a task that is not open and refuses an
        /// open one with not_done. It clears the completion fields but keeps the OutcomeNote.
        /// </summary>
        public FollowUpTaskResult Reopen(int taskId, FollowUpActor actor, bool canManage, DateTime now)
        {
            var task = _store.Get(taskId);
            if (task == null)
                return Fail("not_found");
            if (!CanAct(task, actor, canManage))
                return Fail("not_allowed");
            if (FollowUpTaskRules.IsOpen(task))
                return Fail("not_done");

            task.Status = "open";
            task.SnoozeUntil = null;
            task.CompletedAt = null;
            task.CompletedByPersonId = 0;
            task.CompletedByName = string.Empty;

            if (!_store.Update(task))
                return Fail("save_failed");
            Add(task.TaskId, "reopened", actor, now, string.Empty);
            return new FollowUpTaskResult { Ok = true, Task = task };
        }

        /// <summary>
        /// The shared guard for Snooze and Complete checks existence, then permission, then open
        /// state, and reports the first failure as not_found, not_allowed or not_open.
        /// </summary>
        private FollowUpTaskRecord OpenForActor(int taskId, FollowUpActor actor, bool canManage, out string error)
        {
            var task = _store.Get(taskId);
            if (task == null)
            {
                error = "not_found";
                return null;
            }
            if (!CanAct(task, actor, canManage))
            {
                error = "not_allowed";
                return null;
            }
            if (!FollowUpTaskRules.IsOpen(task))
            {
                error = "not_open";
                return null;
            }
            error = string.Empty;
            return task;
        }

        /// <summary>
        /// Managers read every task. Members read only their own.
        /// </summary>
        private static bool CanSee(FollowUpTaskRecord task, FollowUpActor actor, bool canManage)
        {
            return canManage
                || (actor.PersonId > 0 && task.AssigneePersonId == actor.PersonId);
        }

        /// <summary>
        /// Acting on a task needs exactly the right to see it: manage rights, or being its
        /// assignee.
        /// </summary>
        private static bool CanAct(FollowUpTaskRecord task, FollowUpActor actor, bool canManage)
        {
            return CanSee(task, actor, canManage);
        }

        /// <summary>
        /// Writes one event stamped with the actor and the time passed in, storing a null detail as
        /// empty text.
        /// </summary>
        private void Add(int taskId, string kind, FollowUpActor actor, DateTime now, string detail)
        {
            _store.AddHistory(new FollowUpTaskEvent
            {
                TaskId = taskId,
                Kind = kind,
                ActorPersonId = actor.PersonId,
                ActorName = actor.Name,
                Detail = detail ?? string.Empty,
                HappenedAt = now,
            });
        }

        private static FollowUpTaskResult Fail(string error)
        {
            // The Task is left unset on failure.
            return new FollowUpTaskResult { Ok = false, Error = error };
        }
    }
}
