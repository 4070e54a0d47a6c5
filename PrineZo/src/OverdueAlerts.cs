/*
 * Works out which overdue reminder levels have come due for each queue item, turns them into
 * messages for each recipient, and delivers them by text, email or an in-app inbox. A one-minute
 * timer on the main form drives OverdueAlertRunner; an interlocked flag lets only one pass run at
 * a time. Each pass checks that this machine owns the notifications, runs the alert cycle, and
 * shows the signed-in person's unread inbox when its contents have changed. OverdueAlertRules
 * holds no state: DueLevels adds up the level delays from OverdueSince and skips levels already
 * sent, and PlanMessages folds daily-cadence lines into one summary per recipient.
 * OverdueAlertSender tries text, then email, then the in-app inbox.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using PrineZo.Security;

namespace PrineZo;

/// <summary>One remind-me level: reminders start after the queue has been overdue for the summed days.</summary>
public sealed class OverdueAlertLevel
{
    /// <summary>
    /// Part of both OverdueSentKey and RecipientMapKey; DueLevels drops any level whose LevelId is
    /// zero or less.
    /// </summary>
    public int LevelId { get; set; }

    /// <summary>
    /// DueLevels orders levels by this, then by LevelId, and that order decides which delays are
    /// added together for each level.
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>assigned | pastor | person</summary>
    public string Who { get; set; } = "assigned";

    /// <summary>
    /// Days added on top of all earlier levels, clamped to 0..365 by DueAt; with the default 2 and
    /// 2, the second level comes due 4 days after OverdueSince.
    /// </summary>
    public int DaysAfterPrevious { get; set; } = 2;

    public int PersonId { get; set; }
}

public sealed class OverdueAlertSettings
{
    /// <summary>
    /// When false, DueLevels returns an empty list whatever the items are.
    /// </summary>
    public bool Enabled { get; set; } = true;

    public List<OverdueAlertLevel> Levels { get; set; } = [];

    /// <summary>
    /// Both default levels keep LevelId 0, which DueLevels skips, so they only come due once they
    /// carry a positive id.
    /// </summary>
    public static OverdueAlertSettings CreateDefault()
    {
        return new()
        {
            Enabled = true,
            Levels =
            [
                new() { SortOrder = 1, Who = "assigned", DaysAfterPrevious = 2 },
                new() { SortOrder = 2, Who = "pastor", DaysAfterPrevious = 2 }
            ]
        };
    }
}

public sealed class OverdueAlertPreference
{
    /// <summary>email | text | inapp</summary>
    public string Channel { get; set; } = "email";

    /// <summary>daily | each</summary>
    public string Cadence { get; set; } = "daily";

    /// <summary>
    /// PlanMessages uses this (email, daily) for email-only recipients and for people with no
    /// stored preference.
    /// </summary>
    public static OverdueAlertPreference CreateDefault()
    {
        return new OverdueAlertPreference();
    }
}

/// <summary>One overdue queue item, read once from its source table.</summary>
public sealed class OverdueWorkItem
{
    /// <summary>The source row's own id.</summary>
    public int ItemId { get; set; }

    /// <summary>When the item became overdue.</summary>
    public DateTime OverdueSince { get; set; }

    /// <summary>Who is assigned the item.</summary>
    public int? AssignedPersonId { get; set; }

    /// <summary>"assigned" notifies this person; 0 when nothing is assigned.</summary>
    public int RecordPersonId { get; set; }

    /// <summary>
    /// DueLevels skips items whose QueueKey is blank; it also scopes sent keys and recipient-map
    /// keys and picks the label in QueueLabel.
    /// </summary>
    public string QueueKey { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    /// <summary>Permission that opens the queue.</summary>
    public string PermissionKey { get; set; } = string.Empty;
}

/// <summary>
/// One item paired with one level that DueLevels found due and not yet sent.
/// </summary>
public sealed class OverdueDueLevel
{
    public OverdueDueLevel(OverdueWorkItem item, OverdueAlertLevel level)
    {
        Item = item;
        Level = level;
    }

    public OverdueWorkItem Item { get; }

    public OverdueAlertLevel Level { get; }
}

/// <summary>One remind level already sent for one item.</summary>
public readonly record struct OverdueSentKey(string QueueKey, int ItemId, int LevelId);

public sealed class OverdueAlertRecipient
{
    /// <summary>0 for an email copy: one that never matched a people row.</summary>
    public int PersonId { get; set; }

    /// <summary>
    /// Carried into the message; the rules here do not read it.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Decides RecipientKey when PersonId is 0, and must pass GivingStatementBuilder.LooksLikeEmail
    /// before SendAsync emails it.
    /// </summary>
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// Used only for the text path, and only when the Twilio settings are all filled in.
    /// </summary>
    public string Phone { get; set; } = string.Empty;

    /// <summary>Their preferred_language.</summary>
    public string LanguageCode { get; set; } = string.Empty;

    /// <summary>person:123, or, for an email that never matched someone, email:addr.</summary>
    public string RecipientKey => PersonId > 0
        ? "person:" + PersonId.ToString(CultureInfo.InvariantCulture)
        : "email:" + (Email ?? string.Empty).Trim().ToLowerInvariant();
}

/// <summary>
/// Keeps queue, item and level beside the text, so each line can be traced back to the (queue,
/// item, level) it reports.
/// </summary>
public sealed class OverdueAlertLine
{
    public string QueueKey { get; set; } = string.Empty;

    public int ItemId { get; set; }

    public int LevelId { get; set; }

    /// <summary>One formatted line of the message, already translated.</summary>
    public string Text { get; set; } = string.Empty;
}

public sealed class OverdueAlertMessage
{
    public OverdueAlertRecipient Recipient { get; set; } = new();

    /// <summary>email | text | inapp</summary>
    public string Channel { get; set; } = "email";

    /// <summary>True = several items in one message.</summary>
    public bool IsSummary { get; set; }

    /// <summary>The recipient's language, resolved.</summary>
    public string LanguageCode { get; set; } = string.Empty;

    /// <summary>
    /// Exactly one line for an "each" message; one or more for a daily summary.
    /// </summary>
    public List<OverdueAlertLine> Lines { get; set; } = [];
}

/// <summary>The pure rules: dues, (recipient, item, level) coalescing, and cadence grouping.</summary>
public static class OverdueAlertRules
{
    /// <summary>
    /// Example: -3 becomes 0, 400 becomes 365, 7 stays 7.
    /// </summary>
    public static int ClampDays(int days)
    {
        return days < 0 ? 0 : days > 365 ? 365 : days;
    }

    /// <summary>
    /// Case and spaces are ignored; null, empty or any unknown value such as "sms" becomes "email".
    /// </summary>
    public static string NormalizeChannel(string? channel)
    {
        string candidate = (channel ?? string.Empty).Trim().ToLowerInvariant();
        return candidate is "text" or "inapp" ? candidate : "email";
    }

    /// <summary>
    /// Only "each" (any case) survives; everything else, null included, means "daily".
    /// </summary>
    public static string NormalizeCadence(string? cadence)
    {
        return string.Equals((cadence ?? string.Empty).Trim(), "each", StringComparison.OrdinalIgnoreCase)
            ? "each"
            : "daily";
    }

    /// <summary>
    /// Null or unknown values fall back to "assigned".
    /// </summary>
    public static string NormalizeWho(string? who)
    {
        string candidate = (who ?? string.Empty).Trim().ToLowerInvariant();
        return candidate is "pastor" or "person" ? candidate : "assigned";
    }

    /// <summary>When a level comes due: overdue-since + the summed days of every level up to it.</summary>
    public static DateTime DueAt(DateTime overdueSince, IReadOnlyList<OverdueAlertLevel> levels, int index)
    {
        // Kept as a double because DateTime.AddDays takes a double.
        double totalDays = 0;
        // An index past the end uses every level; an empty list gives -1, so no days are added and
        // the result is overdueSince itself.
        int last = Math.Min(index, levels.Count - 1);
        for (int i = 0; i <= last; i++)
        {
            // Example: delays of 2, -1 and 3 with index 2 add up to 2 + 0 + 3 = 5 days.
            totalDays += ClampDays(levels[i].DaysAfterPrevious);
        }

        return overdueSince.AddDays(totalDays);
    }

    /// <summary>Levels that are due and not yet sent. Only valid rows: a positive source id.</summary>
    public static IReadOnlyList<OverdueDueLevel> DueLevels(
        IReadOnlyList<OverdueWorkItem> items,
        OverdueAlertSettings settings,
        IReadOnlyCollection<OverdueSentKey> sent,
        DateTime now)
    {
        List<OverdueDueLevel> due = [];
        // Disabled settings, or no items at all, give an empty result rather than an error.
        if (settings is null || !settings.Enabled || items is null || items.Count == 0)
        {
            return due;
        }

        // Sorting must happen before DueAt is called, because DueAt adds delays by position in
        // this list.
        List<OverdueAlertLevel> levels = settings.Levels
            .Where(level => level.LevelId > 0)
            .OrderBy(level => level.SortOrder)
            .ThenBy(level => level.LevelId)
            .ToList();

        // A null sent collection is treated as "nothing sent yet".
        HashSet<OverdueSentKey> sentSet = sent is null ? [] : new HashSet<OverdueSentKey>(sent);
        foreach (OverdueWorkItem item in items)
        {
            // Rows with no id, a default OverdueSince or a blank QueueKey are skipped, not
            // reported.
            if (item is null || item.ItemId <= 0 || item.OverdueSince == default || string.IsNullOrWhiteSpace(item.QueueKey))
            {
                continue;
            }

            // Each level is tested on its own, so one pass can return several levels for an item;
            // an item 5 days overdue under 2+2 delays yields both levels if neither was sent.
            for (int index = 0; index < levels.Count; index++)
            {
                OverdueAlertLevel level = levels[index];
                if (sentSet.Contains(new OverdueSentKey(item.QueueKey, item.ItemId, level.LevelId)))
                {
                    continue;
                }

                // The comparison is inclusive: a level due exactly now is returned.
                if (now >= DueAt(item.OverdueSince, levels, index))
                {
                    due.Add(new OverdueDueLevel(item, level));
                }
            }
        }

        return due;
    }

    /// <summary>Who gets which message: one per (recipient, item, level), folded per recipient for the daily cadence.</summary>
    public static IReadOnlyList<OverdueAlertMessage> PlanMessages(
        IReadOnlyList<OverdueDueLevel> due,
        IReadOnlyDictionary<string, IReadOnlyList<OverdueAlertRecipient>> recipients,
        IReadOnlyDictionary<int, OverdueAlertPreference> preferences,
        IReadOnlySet<string> summarizedToday,
        Func<OverdueWorkItem, CultureInfo, string>? lineText = null,
        string? churchDefaultLanguage = null)
    {
        List<OverdueAlertMessage> messages = [];
        if (due is null || due.Count == 0)
        {
            return messages;
        }

        // One summary per RecipientKey, collected across all items and levels of this plan.
        Dictionary<string, OverdueAlertMessage> summaries = new(StringComparer.Ordinal);
        // Stops the same recipient from getting one (item, level) twice, for example when they
        // appear twice in that level's list.
        HashSet<string> added = new(StringComparer.Ordinal);
        foreach (OverdueDueLevel entry in due)
        {
            if (entry?.Item is null || entry.Level is null || entry.Level.LevelId <= 0)
            {
                continue;
            }

            // The recipients dictionary must be keyed in RecipientMapKey's format, or entries are
            // silently skipped.
            string levelKey = RecipientMapKey(entry.Item.QueueKey, entry.Item.ItemId, entry.Level.LevelId);
            if (recipients is null || !recipients.TryGetValue(levelKey, out IReadOnlyList<OverdueAlertRecipient>? people) || people is null)
            {
                continue;
            }

            foreach (OverdueAlertRecipient recipient in people)
            {
                // "email:" is the key of a PersonId-0 recipient with a blank email, which has
                // nowhere to be sent.
                if (recipient is null || recipient.RecipientKey.Length == 0 || recipient.RecipientKey == "email:")
                {
                    continue;
                }

                string coalesceKey = levelKey + "|" + recipient.RecipientKey;
                if (!added.Add(coalesceKey))
                {
                    continue;
                }

                // The recipient's language falls back to the church default; the culture that
                // follows is passed to lineText for formatting.
                string languageCode = OverdueAlertLanguage.Resolve(recipient.LanguageCode, churchDefaultLanguage);
                CultureInfo culture = AppLanguage.CultureFor(languageCode);
                // With no lineText formatter, the item's Title is used as the line.
                string line = lineText is null ? entry.Item.Title : lineText(entry.Item, culture);
                // Stored preferences are looked up only for real people; email-only copies always
                // get the email/daily default.
                OverdueAlertPreference preference = recipient.PersonId > 0
                                                    && preferences is not null
                                                    && preferences.TryGetValue(recipient.PersonId, out OverdueAlertPreference? preferenceValue)
                                                    && preferenceValue is not null
                    ? preferenceValue
                    : OverdueAlertPreference.CreateDefault();
                string channel = OverdueAlertRules.NormalizeChannel(preference.Channel);
                string cadence = OverdueAlertRules.NormalizeCadence(preference.Cadence);
                OverdueAlertLine alertLine = new()
                {
                    QueueKey = entry.Item.QueueKey,
                    ItemId = entry.Item.ItemId,
                    LevelId = entry.Level.LevelId,
                    Text = line ?? string.Empty
                };

                // "each" cadence makes a separate single-line message at once and ignores
                // summarizedToday.
                if (cadence == "each")
                {
                    messages.Add(new OverdueAlertMessage
                    {
                        Recipient = recipient,
                        Channel = channel,
                        IsSummary = false,
                        LanguageCode = languageCode,
                        Lines = [alertLine]
                    });
                    continue;
                }

                // A daily recipient already summarized today gets nothing in this plan; their
                // lines are dropped, not kept back.
                if (summarizedToday is not null && summarizedToday.Contains(recipient.RecipientKey))
                {
                    continue;
                }

                // The first line for a recipient sets the summary's channel and language; later
                // lines for that recipient join the same message.
                if (!summaries.TryGetValue(recipient.RecipientKey, out OverdueAlertMessage? summary))
                {
                    summary = new OverdueAlertMessage
                    {
                        Recipient = recipient,
                        Channel = channel,
                        IsSummary = true,
                        LanguageCode = languageCode,
                        Lines = []
                    };
                    summaries[recipient.RecipientKey] = summary;
                }

                summary.Lines.Add(alertLine);
            }
        }

        // Summaries follow all "each" messages in the result.
        messages.AddRange(summaries.Values);
        return messages;
    }

    /// <summary>
    /// Example: ("visitation", 42, 3) gives "visitation|42|3"; a null queue key gives "|42|3".
    /// </summary>
    public static string RecipientMapKey(string? queueKey, int itemId, int levelId)
    {
        return (queueKey ?? string.Empty) + "|" + itemId.ToString(CultureInfo.InvariantCulture) + "|"
               + levelId.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whole days, rounded down: 2.9 days overdue gives 2; a default start or a future start gives
    /// 0.
    /// </summary>
    public static int DaysOverdue(DateTime overdueSince, DateTime now)
    {
        return overdueSince == default || now < overdueSince
            ? 0
            : (int)Math.Floor((now - overdueSince).TotalDays);
    }

    /// <summary>
    /// Uses the current UI culture of the calling thread.
    /// </summary>
    public static string QueueLabel(string? queueKey)
    {
        return QueueLabel(queueKey, CultureInfo.CurrentUICulture);
    }

    public static string QueueLabel(string? queueKey, CultureInfo? culture)
    {
        CultureInfo use = culture ?? AppLanguage.English;
        // Any queue key not listed here, null included, gets the approval queue label.
        return queueKey switch
        {
            "visitor_followup" => Strings.Get("Overdue_QueueVisitor", use),
            "approval_queue" => Strings.Get("Overdue_QueueApproval", use),
            "prayer_request" => Strings.Get("Overdue_QueuePrayer", use),
            "benevolence" or "benevolence_expense" => Strings.Get("Overdue_QueueBenevolence", use),
            "facility_request" => Strings.Get("Overdue_QueueFacility", use),
            "visitation" => Strings.Get("Overdue_QueueVisitation", use),
            "team_availability" => Strings.Get("Overdue_QueueAvailability", use),
            "follow_up_tasks" => Strings.Get("Overdue_QueueFollowUpTasks", use),
            _ => Strings.Get("Overdue_QueueApproval", use)
        };
    }
}

/// <summary>Timer-driven overdue reminders, one guarded pass at a time.</summary>
public static class OverdueAlertRunner
{
    /// <summary>
    /// Non-null while the runner is started; Start does nothing while it is set.
    /// </summary>
    private static System.Windows.Forms.Timer? _timer;
    /// <summary>
    /// 1 while a pass is in flight, 0 otherwise; changed only through Interlocked.
    /// </summary>
    private static int _running;
    /// <summary>
    /// The inbox contents last shown, joined with newlines, so the same set does not pop up again.
    /// </summary>
    private static string _shownSignature = string.Empty;

    /// <summary>
    /// Starts the minute timer and also runs one pass at once, without waiting a minute.
    /// </summary>
    public static void Start(System.Windows.Forms.Form main)
    {
        if (main is null || _timer is not null)
        {
            return;
        }

        // 60000 ms, so a pass is tried once a minute.
        var timer = new System.Windows.Forms.Timer
        {
            Interval = 60000
        };
        timer.Tick += (_, _) => Tick(main);
        timer.Start();
        _timer = timer;
        Tick(main);
    }

    /// <summary>
    /// Clears the field before stopping the timer, so Start can run again afterwards.
    /// </summary>
    public static void Stop()
    {
        System.Windows.Forms.Timer? timer = _timer;
        _timer = null;
        if (timer is null)
        {
            return;
        }

        timer.Stop();
        timer.Dispose();
    }

    private static void Tick(System.Windows.Forms.Form main)
    {
        // Sets the flag to 1 only if it was 0; if a pass is still running, or the form is gone,
        // this tick is dropped.
        if (main.IsDisposed || System.Threading.Interlocked.CompareExchange(ref _running, 1, 0) != 0)
        {
            return;
        }

        // The flag must be released here, because RunAsync, whose finally block would release it,
        // never starts.
        if (OverdueAlertLanguage.IsPaused)
        {
            System.Threading.Interlocked.Exchange(ref _running, 0);
            OverdueAlertLanguage.LogSuppressed("The minute timer did not start a pass.", null);
            return;
        }

        // The pass runs off the UI thread; RunAsync's finally block releases the flag.
        StartupSteps.RunOffUi("Overdue alerts", () => RunAsync(main));
    }

    private static async System.Threading.Tasks.Task RunAsync(System.Windows.Forms.Form main)
    {
        try
        {
            // Checked again because the pause may have started between the tick and this
            // background pass.
            if (OverdueAlertLanguage.IsPaused)
            {
                OverdueAlertLanguage.LogSuppressed(
                    "The open LorleVel window did not scan or send overdue alerts, and it did not open the in-app inbox.",
                    null);
                return;
            }

            NotificationPrimaryDecision decision =
                PrineZoDatabase.Instance.ReadNotificationPrimary(
                    NotificationMachineIdentity.MachineId,
                    NotificationMachineIdentity.MachineName);
            // Only the machine chosen as notification primary scans and sends; other machines also
            // skip the inbox check below.
            if (!BackupScheduleRules.ThisPcRunsSchedule(decision.Effect))
            {
                return; // another copy of LorleVel owns the church's notifications
            }

            string noticeAddress = FormNoticeAddress.Current();
            string churchName = ChurchTenantService.Instance.ChurchNameOrDefault;
            // Local time is passed in as "now" for the whole cycle.
            await OverdueAlertCycle.RunAsync(DateTime.Now, noticeAddress, churchName).ConfigureAwait(false);

            // The form may have closed while the cycle was awaited.
            if (main.IsDisposed)
            {
                return;
            }

            // Inbox popups need a signed-in person with a positive id.
            int personId = UserContext.Current?.PersonId ?? 0;
            if (personId <= 0)
            {
                return;
            }

            List<string> all = PrineZoDatabase.Instance.ReadUnreadOverdueInbox(personId);
            if (all.Count == 0)
            {
                // Cleared so the same items will show again if they come back later.
                _shownSignature = string.Empty;
                return;
            }

            // Any change in the unread list, in content or order, gives a new signature and opens
            // the window again.
            string signature = string.Join("\n", all);
            if (string.Equals(signature, _shownSignature, StringComparison.Ordinal))
            {
                return; // this set is already on screen: do not re-pop the window the person closed
            }

            _shownSignature = signature;
            // Local copies are captured by the UI callback below.
            List<string> notice = all;
            int signedInPerson = personId;
            // Opening the window is passed to the UI thread, since this code runs in the
            // background.
            StartupSteps.OnUi(main, () => FormOverdueAlertInbox.ShowForPerson(main, signedInPerson, notice));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Overdue alerts could not run.", ex);
        }
        finally
        {
            // Always releases the flag, on success, early return or exception, so the next tick
            // can run.
            System.Threading.Interlocked.Exchange(ref _running, 0);
        }
    }
}

/// <summary>The outcome of one overdue alert send.</summary>
public sealed class OverdueSendResult
{
    /// <summary>
    /// Null channel or detail is stored as an empty string.
    /// </summary>
    public OverdueSendResult(bool accepted, string channel, string detail)
    {
        Accepted = accepted;
        Channel = channel ?? string.Empty;
        Detail = detail ?? string.Empty;
    }

    public bool Accepted { get; }

    /// <summary>The channel actually used: email | text | inapp.</summary>
    public string Channel { get; }

    public string Detail { get; }
}

/// <summary>Email and text delivery. Text falls back to email; email falls back to the in-app inbox.</summary>
public static class OverdueAlertSender
{
    /// <summary>Whether a text can leave this church at all.</summary>
    public static bool TwilioReady =>
        !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAccountSid)
        && !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAuthToken)
        && !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioFromPhoneNumber);

    /// <summary>Send one message. A text that cannot leave falls back to email; an email that cannot leave falls back to the in-app inbox.</summary>
    public static async System.Threading.Tasks.Task<OverdueSendResult> SendAsync(
        OverdueAlertMessage message,
        string churchName,
        DateTime now)
    {
        // While paused, nothing is sent and the result reports failure with an empty channel.
        if (OverdueAlertLanguage.IsPaused)
        {
            OverdueAlertLanguage.LogSuppressed(
                "One overdue alert was not handed to email, text, or the in-app list.",
                null);
            return new OverdueSendResult(false, string.Empty, "Manual screenshot capture or a language refresh is running.");
        }

        // A message with no lines is refused, not sent empty.
        if (message is null || message.Lines is null || message.Lines.Count == 0)
        {
            return new OverdueSendResult(false, string.Empty, "Nothing to send.");
        }

        // Subject, body and text are all built in the message's resolved culture.
        CultureInfo culture = OverdueAlertLanguage.CultureOf(message, null);
        string body = BuildBody(message, now, culture);
        string subject = BuildSubject(message, churchName, culture);
        string chosen = OverdueAlertRules.NormalizeChannel(message.Channel);
        string email = (message.Recipient?.Email ?? string.Empty).Trim();
        string phone = (message.Recipient?.Phone ?? string.Empty).Trim();
        int personId = message.Recipient?.PersonId ?? 0;

        // A text is tried only if chosen, Twilio is configured and a phone is known; if it fails,
        // control falls through to email.
        if (chosen == "text" && TwilioReady && phone.Length > 0)
        {
            if (SendSms(phone, BuildText(message, now, culture), personId))
            {
                return new OverdueSendResult(true, "text", string.Empty);
            }
        }

        // In-app choices skip email; an address that does not look like an email also skips to the
        // inbox step.
        if (chosen != "inapp" && GivingStatementBuilder.LooksLikeEmail(email))
        {
            bool sent = await BrevoEmail.Instance.SendChurchNotificationAsync(
                subject,
                new List<string> { email },
                body).ConfigureAwait(true);
            if (sent)
            {
                // An email that stood in for a text carries a note saying so.
                string note = chosen == "text" ? Strings.Get("Overdue_TextFallback", culture) : string.Empty;
                return new OverdueSendResult(true, "email", note);
            }
        }

        // The inbox fallback needs a PersonId, so email-only copies that fail to send end as
        // failures.
        if (personId > 0 && PrineZoDatabase.Instance.InsertOverdueInbox(personId, body))
        {
            string note = chosen == "inapp" ? string.Empty : Strings.Get("Overdue_InAppFallback", culture);
            return new OverdueSendResult(true, "inapp", note);
        }

        // Reports the channel that was asked for, since none worked.
        return new OverdueSendResult(
            false,
            chosen,
            Strings.Get("Overdue_SendFailed", culture));
    }

    public static string BuildSubject(OverdueAlertMessage message, string churchName)
    {
        return BuildSubject(message, churchName, OverdueAlertLanguage.CultureOf(message, null));
    }

    public static string BuildBody(OverdueAlertMessage message, DateTime now)
    {
        return BuildBody(message, now, OverdueAlertLanguage.CultureOf(message, null));
    }

    private static string BuildSubject(OverdueAlertMessage message, string churchName, CultureInfo culture)
    {
        // The subject resource is used as a format string, with the church name as argument 0.
        return string.Format(culture, Strings.Get("Overdue_MailSubject", culture), churchName ?? string.Empty);
    }

    /// <summary>
    /// Layout: intro line, blank line, one line per message line, blank line, open-queue line; the
    /// result is trimmed at both ends.
    /// </summary>
    public static string BuildBody(OverdueAlertMessage message, DateTime now, CultureInfo culture)
    {
        CultureInfo use = culture ?? AppLanguage.English;
        StringBuilder builder = new();
        builder.AppendLine(Strings.Get("Overdue_MailIntro", use));
        builder.AppendLine();
        if (message?.Lines is not null)
        {
            foreach (OverdueAlertLine line in message.Lines)
            {
                builder.AppendLine(line.Text);
            }
        }

        builder.AppendLine();
        builder.AppendLine(Strings.Get("Overdue_OpenQueue", use));
        return builder.ToString().Trim();
    }

    /// <summary>
    /// Flattens the body onto one line with a lead phrase, and caps it at 300 characters.
    /// </summary>
    private static string BuildText(OverdueAlertMessage message, DateTime now, CultureInfo culture)
    {
        string text = Strings.Get("Overdue_TextLead", culture) + " " +
                      BuildBody(message, now, culture).Replace("\r\n", " ").Replace('\n', ' ');
        if (text.Length <= 300)
        {
            return text;
        }

        // The count shown is the total number of lines in the message.
        string suffix = string.Format(
            culture,
            Strings.Get("Overdue_AndMore", culture),
            message.Lines.Count.ToString(culture));
        // Leaves room for a space and the suffix; with a 20-character suffix, 279 characters of
        // text are kept before trimming.
        int keep = Math.Max(0, 300 - suffix.Length - 1);
        return text[..keep].Trim() + " " + suffix;
    }

    private static bool SendSms(string phone, string body, int personId)
    {
        // Only the Sent flag of the Twilio result is used; the message string is what gets logged
        // on failure.
        return TwilioTextSend.Send(phone, body, personId, "An overdue alert text was not sent.").Sent;
    }
}
