/*
 * Wraps one shared FollowUpTaskService over the database store for the signed-in person. Each call
 * passes the current actor and whether that person may manage tasks, so the service decides
 * visibility and permission. Save adds one more step: after a successful save that gave a task an
 * assignee, it builds an assignment notice in the assignee's language and sends it. Explain turns
 * the service's error codes into resource text for display.
 */
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Follow-up tasks for the signed-in person: permission, saving, complete, snooze,
/// and the quiet assignment notice.
/// </summary>
public static class FollowUpTaskApp
{
    /// <summary>Tests send the notice through this, instead of the phone and the email.</summary>
    public static Action<OverdueAlertMessage>? SendOverride { get; set; }

    /// <summary>Works for an admin; for anyone else only while the feature is turned on for them.</summary>
    public static bool CanManage() => UserContext.CanUpdate(FollowUpTaskAccess.Manage);

    /// <summary>The signed-in person, or a person with no id at all when no one has signed in.</summary>
    public static FollowUpActor Actor()
    {
        // With no one signed in, the actor's person id is 0, and Matches never treats a task as
        // "mine" for id 0, so only AllTasks with manage rights shows anything.
        var user = UserContext.Current;
        return user == null
            ? new FollowUpActor(0, string.Empty)
            : new FollowUpActor(user.PersonId, user.Username);
    }

    public static IReadOnlyList<FollowUpTaskRecord> Visible(FollowUpTaskQuery query, DateTime today)
        => Tasks.Visible(query, Actor(), CanManage(), today);

    public static IReadOnlyList<FollowUpTaskRecord> ForPerson(int personId, int householdId, DateTime today)
        => Tasks.ForPerson(personId, householdId, Actor(), CanManage(), today);

    public static IReadOnlyList<FollowUpTaskEvent> History(int taskId)
        => Tasks.History(taskId, Actor(), CanManage());

    /// <summary>Saving also sends the quiet notice when a save gave a task an assignee.</summary>
    public static FollowUpTaskResult Save(FollowUpTaskDraft draft, DateTime now)
    {
        // The notice runs only after the save, and the save's result is returned unchanged even
        // when notifying fails.
        var result = Tasks.Save(draft, Actor(), CanManage(), now);
        NotifyIfNeeded(result);
        return result;
    }

    public static FollowUpTaskResult Snooze(int taskId, DateTime until, DateTime now)
        => Tasks.Snooze(taskId, until, Actor(), CanManage(), now);

    public static FollowUpTaskResult Complete(int taskId, string outcome, DateTime now)
        => Tasks.Complete(taskId, outcome, Actor(), CanManage(), now);

    public static FollowUpTaskResult Reopen(int taskId, DateTime now)
        => Tasks.Reopen(taskId, Actor(), CanManage(), now);

    /// <summary>
    /// An unknown code, null or an empty string all fall through to the generic save-failed text.
    /// </summary>
    public static string Explain(string error) => (error ?? string.Empty) switch
    {
        "not_allowed" => Strings.Get("FollowUpTasks_NotAllowed"),
        "need_subject" => Strings.Get("FollowUpTasks_NeedSubject"),
        "need_household" => Strings.Get("FollowUpTasks_NeedHousehold"),
        "need_assignee" => Strings.Get("FollowUpTasks_NeedAssignee"),
        "need_type" => Strings.Get("FollowUpTasks_NeedType"),
        "note_long" => Strings.Get("FollowUpTasks_NoteLong"),
        "not_found" => Strings.Get("FollowUpTasks_NotFound"),
        "not_open" => Strings.Get("FollowUpTasks_NotOpen"),
        "not_done" => Strings.Get("FollowUpTasks_NotDone"),
        "snooze_not_future" => Strings.Get("FollowUpTasks_SnoozeFuture"),
        _ => Strings.Get("FollowUpTasks_SaveFailed")
    };

    private static void NotifyIfNeeded(FollowUpTaskResult result)
    {
        // Nothing is sent for a failed save, a save the service did not flag, a missing task, or
        // an assignee id of zero or below.
        if (!result.Ok || !result.NotifyAssignee || result.Task == null || result.Task.AssigneePersonId <= 0)
            return;
        try
        {
            var person = PeopleDatabase.Instance.GetPersonById(result.Task.AssigneePersonId, false);
            // A looked-up person whose id is zero or below ends the notice quietly, with nothing
            // logged.
            if (person.PersonId <= 0) return;
            var preference = PrineZoDatabase.Instance.ReadOverdueAlertPreference(person.PersonId);
            var recipient = new OverdueAlertRecipient
            {
                PersonId = person.PersonId,
                Name = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim(),
                Email = person.Email ?? string.Empty,
                Phone = person.CellPhone ?? string.Empty,
                LanguageCode = PrineZoDatabase.Instance.ReadSavedAlertLanguage(person.PersonId)
            };
            // AssignmentNotice picks the language, preferring the recipient's saved one over the
            // church default.
            var message = FollowUpTaskRules.AssignmentNotice(result.Task, recipient, preference);
            // When SendOverride is set, the message goes only to it and never reaches the phone or
            // email sender.
            if (SendOverride != null)
            {
                SendOverride(message);
                return;
            }
            OverdueAlertSender.SendAsync(message, ChurchTenantService.Instance.ChurchNameOrDefault, DateTime.Now);
        }
        catch (Exception ex)
        {
            // Any failure while looking up, building or sending is only logged, so the task stays
            // saved and Save still reports success.
            SimpleFileLogger.LogError("The follow-up task was saved, and the assignee was not notified.", ex);
        }
    }

    /// <summary>
    /// Every call in this class shares this one service and its database store.
    /// </summary>
    private static readonly FollowUpTaskService Tasks = new FollowUpTaskService(new DatabaseFollowUpTaskStore());
}
