/*
 * Decides whether a gift is a giver's first counting gift since the thank-you feature was switched
 * on, and builds the follow-up task and optional prepared email that go with it.
 * FirstGiftThankYouRules.Decide works only on a FirstGiftFacts object filled in beforehand and
 * returns a FirstGiftPlan holding a flag, a reason code, and nullable task and email drafts.
 * FirstGiftThankYouApp is the entry point the rest of the program calls: Consider and CatchUp pass
 * the work to OfferingDatabase and only log failures, and CreateTask saves a task draft through
 * FollowUpTaskService. DatabaseFollowUpTaskStore backs that service by forwarding each call to
 * PrineZoDatabase.
 */
using PrineZo.Security;

namespace PrineZo;

/// <summary>Who receives the first-gift follow-up task.</summary>
public static class FirstGiftAssigneeMode
{
    public const string Person = "person";
    public const string Welcome = "welcome";
    public const string Finance = "finance";

    /// <summary>
    /// Case-insensitive, so "Finance" and "FINANCE" are known; null, empty or any other text is
    /// not.
    /// </summary>
    public static bool IsKnown(string mode) =>
        string.Equals(mode, Person, StringComparison.OrdinalIgnoreCase)
        || string.Equals(mode, Welcome, StringComparison.OrdinalIgnoreCase)
        || string.Equals(mode, Finance, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Person mode never matches a role. Welcome and finance match by substring, so a role named
    /// "Welcome Team" matches welcome, and a null role name matches nothing.
    /// </summary>
    public static bool RoleMatches(string mode, string roleName)
    {
        var role = roleName ?? string.Empty;
        if (string.Equals(mode, Welcome, StringComparison.OrdinalIgnoreCase))
            return role.Contains(Welcome, StringComparison.OrdinalIgnoreCase);
        return string.Equals(mode, Finance, StringComparison.OrdinalIgnoreCase)
            && role.Contains(Finance, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Settings for the first-gift thank-you: a follow-up task, and optionally a prepared email,
/// the first time a giver has a gift that counts after the feature was turned on.
/// </summary>
public sealed class FirstGiftThanksSettings
{
    /// <summary>Off at install.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gifts with this id or a lower one are never thanked.</summary>
    public int EnabledAfterGiftId { get; set; }

    public int AssigneePersonId { get; set; }
    public string AssigneeName { get; set; } = string.Empty;

    /// <summary>person, welcome or finance.</summary>
    public string AssigneeMode { get; set; } = FirstGiftAssigneeMode.Person;

    /// <summary>Off until the church chooses the prepared-email path.</summary>
    public bool QueueEmailDraft { get; set; }

    public string EmailSubject { get; set; } = string.Empty;
    public string EmailBody { get; set; } = string.Empty;

    /// <summary>
    /// The subject and body come from the string table, so the defaults follow the program's
    /// language; the email draft option and the assignee id stay at their off and zero values.
    /// </summary>
    public static FirstGiftThanksSettings Defaults() => new()
    {
        Enabled = false,
        EnabledAfterGiftId = 0,
        AssigneeMode = FirstGiftAssigneeMode.Person,
        EmailSubject = FirstGiftThankYouRules.DefaultSubject(),
        EmailBody = FirstGiftThankYouRules.DefaultBody(),
    };
}

/// <summary>A prepared email the church can send. Never sent here.</summary>
public sealed class FirstGiftEmailDraft
{
    public int DraftId { get; set; }
    public int GiftId { get; set; }
    public int PersonId { get; set; }
    public string GiverName { get; set; } = string.Empty;
    public string ToEmail { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string Status { get; set; } = FirstGiftThankYouRules.DraftStatus;
    public DateTime CreatedAt { get; set; }
}

/// <summary>
/// Everything the decision needs, gathered beforehand. No database, no file, no
/// clock inside the decision.
/// </summary>
public sealed class FirstGiftFacts
{
    /// <summary>
    /// A facts object built without settings therefore reads as switched off.
    /// </summary>
    public FirstGiftThanksSettings Settings { get; init; } = FirstGiftThanksSettings.Defaults();
    public int GiftId { get; init; }
    public int PersonId { get; init; }
    public string GiverName { get; init; } = string.Empty;

    /// <summary>True only for a gift that counts toward totals.</summary>
    public bool Counts { get; init; }

    /// <summary>Counting gifts already on record before this one.</summary>
    public int PriorCountingGifts { get; init; }

    /// <summary>True when this giver already produced a flag.</summary>
    public bool AlreadyThanked { get; init; }

    public int AssigneePersonId { get; init; }
    public string AssigneeName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;

    /// <summary>
    /// When blank, Decide uses the first word of GiverName instead.
    /// </summary>
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    public string AmountText { get; init; } = string.Empty;
    public string DateText { get; init; } = string.Empty;
    public string ChurchName { get; init; } = string.Empty;
    /// <summary>
    /// Only the date part reaches the task.
    /// </summary>
    public DateTime DueOn { get; init; }
}

/// <summary>One decision: whether to flag, and the rows to make if so.</summary>
public sealed class FirstGiftPlan
{
    /// <summary>
    /// True only on the "ok" path; even then Task and Draft can both be null when no assignee or
    /// email applies.
    /// </summary>
    public bool Flag { get; init; }

    /// <summary>Why the gift was or was not flagged.</summary>
    public string Reason { get; init; } = string.Empty;

    public FollowUpTaskDraft? Task { get; init; }
    public FirstGiftEmailDraft? Draft { get; init; }
}

public static class FirstGiftThankYouRules
{
    public const string DraftStatus = "Draft";

    public static string DefaultSubject() => Strings.Get("FirstGift_DefaultSubject");

    public static string DefaultBody() => Strings.Get("FirstGift_DefaultBody");

    /// <summary>The whole rule, kept pure.</summary>
    public static FirstGiftPlan Decide(FirstGiftFacts facts)
    {
        // Checks run in a fixed order and the first failure names the reason: missing, off,
        // before-opt-in, no-person, not-counted, not-first. Example: with EnabledAfterGiftId 120,
        // gift 120 stops at before-opt-in and gift 121 goes on to the next check.
        if (facts is null) return Skip("missing");
        var settings = facts.Settings ?? FirstGiftThanksSettings.Defaults();
        if (!settings.Enabled) return Skip("off");
        if (facts.GiftId <= 0 || facts.GiftId <= settings.EnabledAfterGiftId) return Skip("before-opt-in");
        if (facts.PersonId <= 0) return Skip("no-person");
        if (!facts.Counts) return Skip("not-counted");
        if (facts.AlreadyThanked || facts.PriorCountingGifts > 0) return Skip("not-first");

        // Every merge value is trimmed, and a blank value becomes empty, so a placeholder with no
        // data disappears from the text.
        var first = string.IsNullOrWhiteSpace(facts.FirstName) ? FirstWord(facts.GiverName) : facts.FirstName.Trim();
        var last = (facts.LastName ?? string.Empty).Trim();
        var amount = string.IsNullOrWhiteSpace(facts.AmountText) ? string.Empty : facts.AmountText.Trim();
        var date = string.IsNullOrWhiteSpace(facts.DateText) ? string.Empty : facts.DateText.Trim();
        var church = string.IsNullOrWhiteSpace(facts.ChurchName) ? string.Empty : facts.ChurchName.Trim();

        // A blank saved template falls back to the default text, so clearing the subject or body
        // in settings restores the built-in wording.
        var subjectTemplate = string.IsNullOrWhiteSpace(settings.EmailSubject) ? DefaultSubject() : settings.EmailSubject.Trim();
        var bodyTemplate = string.IsNullOrWhiteSpace(settings.EmailBody) ? DefaultBody() : settings.EmailBody.Trim();
        var subject = Merge(subjectTemplate, first, last, amount, date, church);
        var body = Merge(bodyTemplate, first, last, amount, date, church);

        var giver = (facts.GiverName ?? string.Empty).Trim();
        // The giver label falls back from the giver name to first plus last name, then to the
        // FirstGift_Marker string, so the task never has an empty label.
        if (giver.Length == 0) giver = (first + " " + last).Trim();
        if (giver.Length == 0) giver = Strings.Get("FirstGift_Marker");

        FollowUpTaskDraft? task = null;
        // A task is made only when both an assignee id and a non-blank assignee name are supplied;
        // AssigneeMode itself is not consulted here.
        if (facts.AssigneePersonId > 0 && !string.IsNullOrWhiteSpace(facts.AssigneeName))
        {
            // The note template receives amount as {0} and date as {1}, and the result is cut to
            // 500 characters.
            var note = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("FirstGift_TaskNote"), amount, date);
            if (note.Length > 500) note = note[..500];
            // The task is about the giver as a person, and its TaskType is the welcome constant
            // for every assignee mode.
            task = new FollowUpTaskDraft
            {
                SubjectKind = "person",
                SubjectPersonId = facts.PersonId,
                SubjectLabel = giver,
                AssigneePersonId = facts.AssigneePersonId,
                AssigneeName = facts.AssigneeName.Trim(),
                TaskType = FirstGiftAssigneeMode.Welcome,
                DueOn = facts.DueOn.Date,
                Note = note,
            };
        }

        FirstGiftEmailDraft? draft = null;
        var email = (facts.Email ?? string.Empty).Trim();
        // The draft needs the email option switched on and a non-blank address; address and
        // subject are cut to 200 characters and the body to 4000.
        if (settings.QueueEmailDraft && email.Length > 0)
        {
            draft = new FirstGiftEmailDraft
            {
                GiftId = facts.GiftId,
                PersonId = facts.PersonId,
                GiverName = giver,
                ToEmail = email.Length > 200 ? email[..200] : email,
                Subject = Clamp(subject, 200),
                Body = Clamp(body, 4000),
                Status = DraftStatus,
            };
        }

        return new FirstGiftPlan { Flag = true, Reason = "ok", Task = task, Draft = draft };
    }

    /// <summary>
    /// Replacement is ordinal and case-sensitive, so "Gift of {Amount}" with "$50.00" becomes "Gift
    /// of $50.00" while "{amount}" stays as written; a null template or value becomes empty.
    /// </summary>
    public static string Merge(string template, string firstName, string lastName, string amount, string date, string church)
    {
        var text = template ?? string.Empty;
        return text
            .Replace("{FirstName}", firstName ?? string.Empty, StringComparison.Ordinal)
            .Replace("{LastName}", lastName ?? string.Empty, StringComparison.Ordinal)
            .Replace("{Amount}", amount ?? string.Empty, StringComparison.Ordinal)
            .Replace("{Date}", date ?? string.Empty, StringComparison.Ordinal)
            .Replace("{Church}", church ?? string.Empty, StringComparison.Ordinal);
    }

    private static FirstGiftPlan Skip(string reason) => new() { Flag = false, Reason = reason };

    /// <summary>
    /// Splits only at the first plain space after trimming; a name with no space comes back whole.
    /// </summary>
    private static string FirstWord(string name)
    {
        var trimmed = (name ?? string.Empty).Trim();
        var space = trimmed.IndexOf(' ');
        return space < 0 ? trimmed : trimmed.Substring(0, space);
    }

    /// <summary>
    /// Null becomes empty; e.g. a 4,100-character body with max 4000 keeps its first 4000
    /// characters.
    /// </summary>
    private static string Clamp(string value, int max)
        => string.IsNullOrEmpty(value) || value.Length <= max ? (value ?? string.Empty) : value.Substring(0, max);
}

/// <summary>Wires the rule to the application.</summary>
public static class FirstGiftThankYouApp
{
    /// <summary>
    /// Ids of zero or below are ignored, and any exception is logged, not rethrown.
    /// </summary>
    public static void Consider(int giftId)
    {
        if (giftId <= 0) return;
        try { OfferingDatabase.Instance.ConsiderFirstGift(giftId); }
        catch (Exception ex)
        {
            // The gift is already saved. The thank-you is extra; never fail the offering for it.
            SimpleFileLogger.LogError("A first-gift thank-you could not be started.", ex);
        }
    }

    /// <summary>
    /// Failures are logged and swallowed in the same way as in Consider.
    /// </summary>
    public static void CatchUp()
    {
        try { OfferingDatabase.Instance.CatchUpFirstGifts(); }
        catch (Exception ex) { SimpleFileLogger.LogError("First-gift thank-you catch-up failed.", ex); }
    }

    /// <summary>Create the task through the ordinary Task Manager path. No assignee means nothing is created.</summary>
    public static int CreateTask(FollowUpTaskDraft draft)
    {
        // Returns 0 when there is no draft, no assignee, or the save fails; otherwise it returns
        // the new task's id.
        if (draft is null || draft.AssigneePersonId <= 0) return 0;
        var user = UserContext.Current;
        // With no signed-in user, the actor is id 0 named "LorleVel".
        var actor = new FollowUpActor(user?.PersonId ?? 0, user is null || string.IsNullOrWhiteSpace(user.Username) ? "LorleVel" : user.Username);
        // A fresh service and database-backed store are built on each call; nothing is cached
        // between tasks.
        var service = new FollowUpTaskService(new DatabaseFollowUpTaskStore());
        var result = service.Save(draft, actor, true, DateTime.Now);
        if (!result.Ok || result.Task is null) return 0;
        return result.Task.TaskId;
    }
}

/// <summary>Task Manager's store, backed by the database.</summary>
public sealed class DatabaseFollowUpTaskStore : IFollowUpTaskStore
{
    /// <summary>
    /// Every member forwards straight to PrineZoDatabase.Instance with no extra logic.
    /// </summary>
    public FollowUpTaskRecord? Get(int taskId) => PrineZoDatabase.Instance.ReadFollowUpTask(taskId);

    public IReadOnlyList<FollowUpTaskRecord> ListAll() => PrineZoDatabase.Instance.ListFollowUpTasks();

    public int Insert(FollowUpTaskRecord task) => PrineZoDatabase.Instance.InsertFollowUpTask(task);

    public bool Update(FollowUpTaskRecord task) => PrineZoDatabase.Instance.UpdateFollowUpTask(task);

    public void AddHistory(FollowUpTaskEvent row) => PrineZoDatabase.Instance.InsertFollowUpTaskHistory(row);

    public IReadOnlyList<FollowUpTaskEvent> History(int taskId) => PrineZoDatabase.Instance.ListFollowUpTaskHistory(taskId);
}
