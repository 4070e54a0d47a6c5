/*
 * Decides and carries out automatic and manual advance through a worship plan's items by firing
 * matching ProPresenter cues. The timer or a state change runs TickAsync, which picks a plan with
 * ChoosePlan, reads cues from ProPresenter, asks Decide for steps and runs them with ApplyAsync.
 * ShowNextAsync follows the same path with DecideNext for one manual step. The rule methods are
 * pure and work on a snapshot of fired keys, while the singleton service owns the shared fired and
 * logged-skip sets under one lock and merges back only the keys ApplyAsync remembered. Pause,
 * staff-start and live-stream flags gate every automatic tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Shared pure decisions for Service-order advance. No WinForms; the events
/// panel and Start Visuals share these rules while owning different actions.
/// </summary>
public static class ServiceOrderAdvanceRules
{
    /// <summary>True only when the switch is on and presentation software can run it.</summary>
    public static bool IsActive(string software, bool enabled)
    {
        // Both conditions are needed, and the canonical name must equal "ProPresenter" exactly, so
        // any other software, including an empty canonical name, yields false even with the switch
        // on.
        return enabled && string.Equals(PresentationSoftware.Canonical(software), "ProPresenter", StringComparison.Ordinal);
    }

    /// <summary>Name, note, and context controls for the active software.</summary>
    public static ServiceOrderChrome ChromeFor(string software)
    {
        string canonical = PresentationSoftware.Canonical(software);
        // Empty, None and FreeShow give both flags off and no text. Any other non-ProPresenter
        // software keeps the first flag on and the second off with a note. Only ProPresenter gets
        // both flags and the setup hint.
        if (canonical.Length == 0 || canonical == "None" || canonical == "FreeShow")
            return new ServiceOrderChrome(false, false, string.Empty);

        if (canonical != "ProPresenter")
            return new ServiceOrderChrome(true, false, Strings.Get("ServiceOrder_OtherSoftwareNote"));

        return new ServiceOrderChrome(true, true, Strings.Get("ProPresenterSetup_LabelServiceOrderHint_Text"));
    }

    /// <summary>v1 only paces ProPresenter; FreeShow can beat the tick but cannot press Next.</summary>
    public static bool ShowsPause(string software)
    {
        return string.Equals(PresentationSoftware.Canonical(software), "ProPresenter", StringComparison.Ordinal);
    }

    /// <summary>Today's plan now, otherwise the next plan, with the existing live-before-scheduled order.</summary>
    public static WorshipPlan ChoosePlan(IEnumerable<WorshipPlan> plans, DateTime now)
    {
        // One pass tracks two candidates: the plan owning the latest item start at or before the
        // current time of day, and the plan owning the earliest start still ahead. Only time of
        // day is compared, so plan dates are not checked here.
        WorshipPlan current = null;
        TimeSpan currentStart = TimeSpan.MinValue;
        WorshipPlan next = null;
        TimeSpan nextStart = TimeSpan.MaxValue;

        if (plans == null) return null;
        foreach (WorshipPlan plan in plans)
        {
            if (plan?.Items == null) continue;
            foreach (WorshipPlanItem item in plan.Items)
            {
                if (item == null || !item.StartTime.HasValue) continue;
                // Example: at 10:30, with plan A items at 9:00 and 10:15 and plan B at 10:45, A
                // becomes current through 10:15 and B becomes next. A is returned, because a
                // started plan wins over an upcoming one.
                if (item.StartTime.Value <= now.TimeOfDay)
                {
                    // The >= lets a later plan in the sequence take over on an equal start time,
                    // while the strict < below keeps the first plan seen on ties for next.
                    if (current == null || item.StartTime.Value >= currentStart)
                    {
                        current = plan;
                        currentStart = item.StartTime.Value;
                    }
                }
                else if (next == null || item.StartTime.Value < nextStart)
                {
                    next = plan;
                    nextStart = item.StartTime.Value;
                }
            }
        }
        // Null when no item in any plan has a start time.
        return current ?? next;
    }

    /// <summary>Visible log line for the switch state.</summary>
    public static string SwitchLine(bool enabled, string actor)
    {
        return "Service-order advance switched " + (enabled ? "on" : "off") + " by " + Actor(actor) + ".";
    }

    /// <summary>Visible log line for Start Visuals pause state.</summary>
    public static string PauseLine(bool paused, string actor)
    {
        return "Service-order advance " + (paused ? "paused" : "resumed") + " by " + Actor(actor) + ".";
    }

    /// <summary>Visible log line for Start Visuals staff state.</summary>
    public static string StaffLine(bool started, string actor)
    {
        return "Service-order advance " + (started ? "started" : "stopped") + " by " + Actor(actor) + ".";
    }

    /// <summary>Visible log line for the non-staff live condition.</summary>
    public static string LiveLine(bool live)
    {
        return live
            ? "Service-order advance is watching because the stream is live."
            : "Service-order advance stopped watching the live stream.";
    }

    /// <summary>Non-propresenter refusal, stated once rather than every poll.</summary>
    public static string RefusalLine(string software)
    {
        string canonical = PresentationSoftware.Canonical(software);
        if (canonical == "ProPresenter") return string.Empty;
        if (canonical.Length == 0) canonical = "None";
        return "Service-order advance refused because Presentation software is " + canonical + ".";
    }

    /// <summary>
    /// Decide either nothing, or skips and at most one trigger. A late row
    /// without a matching cue is skipped; earlier due rows are only skipped.
    /// </summary>
    public static IReadOnlyList<ServiceOrderAdvanceStep> Decide(ServiceOrderAdvanceRequest request)
    {
        // Gates run in a fixed order, so a disabled switch reports Off even when the software is
        // wrong, and only the NotProPresenter result asks for a log line.
        if (request == null || !request.Enabled)
            return One("Off", string.Empty, string.Empty, string.Empty, false, false);

        string refusal = RefusalLine(request.Software);
        if (refusal.Length > 0)
            return One("NotProPresenter", refusal, string.Empty, string.Empty, false, true);
        if (!request.ServiceLive && !request.StaffStarted)
            return One("NotWatching", string.Empty, string.Empty, string.Empty, false, false);
        if (request.Paused)
            return One("Paused", string.Empty, string.Empty, string.Empty, false, false);

        // Fired keys are compared ordinally, matching the keys built by ItemKey.
        HashSet<string> fired = new HashSet<string>(request.Fired ?? Array.Empty<string>(), StringComparer.Ordinal);
        List<WorshipPlanItem> due = new List<WorshipPlanItem>();
        if (request.Items != null)
        {
            // Sorting by start time, then sort order, makes the last due entry the most recently
            // started row, which is the only one that may trigger.
            foreach (WorshipPlanItem item in request.Items
                .OrderBy(row => row.StartTime)
                .ThenBy(row => row.SortOrder))
            {
                if (item == null || !IsDue(item, request.Now, request.ServiceDate)) continue;
                string key = ItemKey(request.ServiceDate, request.PlanId, item);
                // Rows whose key is already fired are left out, so a row stays in due only until
                // its key is remembered.
                if (!fired.Contains(key)) due.Add(item);
            }
        }
        if (due.Count == 0)
        {
            // Separates the case where rows are due but all fired from the case where no rows are
            // due. Neither case asks for a log.
            bool any = request.Items != null && request.Items.Any(item => item != null && IsDue(item, request.Now, request.ServiceDate));
            string code = any ? "AlreadyFired" : "NotDue";
            return One(code, string.Empty, string.Empty, string.Empty, false, false);
        }

        List<ServiceOrderAdvanceStep> steps = new List<ServiceOrderAdvanceStep>();
        WorshipPlanItem newest = due[due.Count - 1];

        // Every due row before the newest is marked fired without triggering. Example: at 10:20
        // with unfired rows at 10:00, 10:15 and 10:30, due holds the 10:00 and 10:15 rows. The
        // 10:00 row is skipped as superseded, 10:15 is the candidate, and 10:30 waits for a later
        // poll.
        for (int i = 0; i < due.Count - 1; i++)
        {
            WorshipPlanItem skipped = due[i];
            string skippedKey = ItemKey(request.ServiceDate, request.PlanId, skipped);
            string skippedTitle = Title(skipped);
            steps.Add(new ServiceOrderAdvanceStep
            {
                Code = "SkippedSuperseded",
                FiredKey = skippedKey,
                RememberFired = true,
                WriteLog = true,
                LogLine = "Service-order advance skipped \"" + skippedTitle + "\" because a later item is already due."
            });
        }

        string newestKey = ItemKey(request.ServiceDate, request.PlanId, newest);
        string newestTitle = Title(newest);
        ServiceOrderCue cue = Match(newest, request.Cues);
        // A missing cue is not remembered, so the row is reconsidered each poll and can still
        // trigger once a matching cue appears, or is skipped as superseded once a later row comes
        // due. The repeated log line is held back by the loggedSkips set that ApplyAsync checks.
        if (cue == null || string.IsNullOrWhiteSpace(cue.TriggerPath))
        {
            steps.Add(new ServiceOrderAdvanceStep
            {
                Code = "SkippedNoCue",
                FiredKey = newestKey,
                RememberFired = false,
                WriteLog = true,
                LogLine = "Service-order advance skipped \"" + newestTitle + "\" because ProPresenter has no matching cue."
            });
            return steps;
        }

        // The trigger is not sent here; ApplyAsync sends TriggerPath and only adds FiredKey after
        // acceptance.
        steps.Add(new ServiceOrderAdvanceStep
        {
            Code = "Advanced",
            FiredKey = newestKey,
            RememberFired = true,
            WriteLog = true,
            TriggerPath = cue.TriggerPath,
            LogLine = "Service-order advance triggered \"" + newestTitle + "\" (" + cue.Name + ") by " + Actor(request.Actor) + "."
        });
        return steps;
    }

    /// <summary>Manual Show next item from the active service day in intended order.</summary>
    public static ServiceOrderAdvanceStep DecideNext(ServiceOrderAdvanceRequest request)
    {
        // A null request gives the same Finished step as an exhausted plan.
        if (request == null)
            return Single("Finished", "Show next service item found no further item on today's plan.", string.Empty, string.Empty, false, true, string.Empty);

        string refusal = RefusalLine(request.Software);
        if (refusal.Length > 0)
            return Single("NotProPresenter", refusal, string.Empty, string.Empty, false, true, string.Empty);

        // Unlike Decide, this ignores the switch, the pause, live and staff flags, and start
        // times; it only needs ProPresenter and walks the list in intended order.
        HashSet<string> fired = new HashSet<string>(request.Fired ?? Array.Empty<string>(), StringComparer.Ordinal);
        // Items are taken by SortOrder, then ItemId, and the first one without a fired key is the
        // only one handled per call.
        foreach (WorshipPlanItem item in (request.Items ?? Array.Empty<WorshipPlanItem>())
            .Where(item => item != null)
            .OrderBy(item => item.SortOrder)
            .ThenBy(item => item.ItemId))
        {
            string key = ItemKey(request.ServiceDate, request.PlanId, item);
            if (fired.Contains(key)) continue;
            string title = Title(item);
            ServiceOrderCue cue = Match(item, request.Cues);
            // Here a missing cue is remembered (the true remember argument), so the next press
            // moves past the row instead of stopping on it again.
            if (cue == null || string.IsNullOrWhiteSpace(cue.TriggerPath))
            {
                return Single("SkippedNoCue",
                    "Show next service item skipped \"" + title + "\" because ProPresenter has no matching cue.",
                    string.Empty, key, true, true, title);
            }
            return Single("Advanced",
                "Show next service item triggered \"" + title + "\" (" + cue.Name + ") by " + Actor(request.Actor) + ".",
                cue.TriggerPath, key, true, true, title);
        }

        return Single("Finished", "Show next service item found no further item on today's plan.", string.Empty, string.Empty, false, true, string.Empty);
    }

    /// <summary>
    /// Perform a decision and mark its fired key only after ProPresenter accepts
    /// the trigger. A refused trigger stays retryable.
    /// </summary>
    public static async Task ApplyAsync(IReadOnlyList<ServiceOrderAdvanceStep> steps,
        Func<string, CancellationToken, Task<string>> get,
        ISet<string> fired,
        ISet<string> loggedSkips,
        Action<string> log,
        CancellationToken cancellationToken)
    {
        // A null log becomes a no-op, so the code below can write unconditionally.
        Action<string> write = log ?? (_ => { });
        // Without a fired or loggedSkips set there is nowhere to record results, so nothing runs,
        // not even triggers.
        if (steps == null || fired == null || loggedSkips == null) return;

        foreach (ServiceOrderAdvanceStep step in steps)
        {
            if (step == null) continue;

            if (step.Code == "Advanced")
            {
                bool accepted = false;
                try
                {
                    // A missing trigger delegate or an empty path leaves accepted false, which is
                    // handled as a refusal below. Any non-null response counts as acceptance.
                    if (get != null && step.TriggerPath.Length > 0)
                        accepted = await get(step.TriggerPath, cancellationToken).ConfigureAwait(false) != null;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is passed up rather than logged as an unreachable host.
                    throw;
                }
                catch (Exception ex)
                {
                    // Only the exception type name is logged. The key is not added, so the step
                    // stays retryable in a later decision. These failure lines are not
                    // deduplicated.
                    write("Service-order advance could not reach ProPresenter. " + ex.GetType().Name);
                    continue;
                }

                if (!accepted)
                {
                    write("Service-order advance was not accepted for \"" + step.TriggerPath + "\".");
                    continue;
                }

                // The advance log line is written only after acceptance and, unlike skip lines, is
                // not checked against loggedSkips.
                if (step.FiredKey.Length > 0) fired.Add(step.FiredKey);
                if (step.WriteLog && step.LogLine.Length > 0) write(step.LogLine);
                continue;
            }

            // For skip steps, the key is added when RememberFired is set. The log line is written
            // only when its exact text is newly added to loggedSkips, so a repeating skip logs
            // once for as long as the caller keeps that set.
            if (step.RememberFired && step.FiredKey.Length > 0) fired.Add(step.FiredKey);
            if (step.WriteLog && step.LogLine.Length > 0 && loggedSkips.Add(step.LogLine))
                write(step.LogLine);
        }
    }

    /// <summary>
    /// Stable row key. With an item id it survives a reorder, so a late row
    /// fires once rather than being skipped and then refired at another seq.
    /// Unsaved items fall back to seq and title.
    /// </summary>
    public static string ItemKey(DateTime serviceDate, int planId, WorshipPlanItem item)
    {
        // Keys start with the ten-character invariant date, which TickAsync relies on when pruning
        // keys from other days. Example: plan 7 with saved item 42 gives the date plus
        // "|plan:7|id:42"; an unsaved item at sort order 3 uses "|order:3|" plus the normalized
        // title instead.
        string day = serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        string identity = item != null && item.ItemId > 0
            ? "id:" + item.ItemId.ToString(CultureInfo.InvariantCulture)
            : "order:" + (item?.SortOrder ?? 0).ToString(CultureInfo.InvariantCulture)
                + "|" + WorshipSongMatch.Normalize(item?.Title);
        return day + "|plan:" + planId.ToString(CultureInfo.InvariantCulture) + "|" + identity;
    }

    private static bool IsDue(WorshipPlanItem item, DateTime now, DateTime serviceDate)
    {
        // A row is due only on the service date itself, and only once the clock reaches its start.
        // Rows of a plan for another day are never due.
        if (!item.StartTime.HasValue || now.Date != serviceDate.Date) return false;
        return now.TimeOfDay >= item.StartTime.Value;
    }

    private static ServiceOrderCue Match(WorshipPlanItem item, IReadOnlyList<ServiceOrderCue> cues)
    {
        if (cues == null || cues.Count == 0) return null;
        // Candidate names form the outer loop, so a title match wins over a scripture or kind
        // match even when that cue comes earlier in the list. Within one name, the first cue with
        // a non-empty path wins.
        foreach (string name in CandidateNames(item))
        {
            foreach (ServiceOrderCue cue in cues)
            {
                if (cue == null || !WorshipSongMatch.Same(name, cue.Name)) continue;
                if (cue.TriggerPath.Length > 0) return cue;
            }
        }
        return null;
    }

    private static IEnumerable<string> CandidateNames(WorshipPlanItem item)
    {
        // Names come in priority order: the title (empty if null), the scripture when present,
        // then one fixed cue name for the announcements, prayer and speaker kinds.
        yield return item.Title ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(item.Scripture)) yield return item.Scripture;

        string kind = WorshipItemKinds.Normalize(item.Kind);
        if (kind == "announcements") yield return "LorleVel Announcements";
        else if (kind == "prayer") yield return "LorleVel Prayer list";
        else if (kind == "speaker") yield return "LorleVel Sermon";
    }

    private static string Title(WorshipPlanItem item)
    {
        string title = (item.Title ?? string.Empty).Trim();
        if (title.Length == 0) title = (item.Scripture ?? string.Empty).Trim();
        // Double quotes become single quotes because the log lines wrap the title in double
        // quotes. With no title or scripture, the word Item is used.
        return title.Length > 0 ? title.Replace("\"", "'", StringComparison.Ordinal) : "Item";
    }

    private static string Actor(string actor)
    {
        // Line breaks are flattened so an actor name cannot split a log entry; blank names read as
        // Staff.
        string value = (actor ?? string.Empty).Trim().Replace("\r", " ", StringComparison.Ordinal).Replace("\n", " ", StringComparison.Ordinal);
        return value.Length > 0 ? value : "Staff";
    }

    /// <summary>
    /// Single carries ItemTitle for DecideNext's caller, while One wraps a title-less step in a
    /// one-element list for Decide.
    /// </summary>
    private static ServiceOrderAdvanceStep Single(string code, string logLine, string triggerPath,
        string firedKey, bool remember, bool writeLog, string itemTitle)
    {
        return new ServiceOrderAdvanceStep
        {
            Code = code,
            LogLine = logLine,
            TriggerPath = triggerPath,
            FiredKey = firedKey,
            RememberFired = remember,
            WriteLog = writeLog,
            ItemTitle = itemTitle
        };
    }

    private static IReadOnlyList<ServiceOrderAdvanceStep> One(string code, string logLine, string triggerPath,
        string firedKey, bool remember, bool writeLog)
    {
        return new[]
        {
            new ServiceOrderAdvanceStep { Code = code, LogLine = logLine, TriggerPath = triggerPath,
                FiredKey = firedKey, RememberFired = remember, WriteLog = writeLog }
        };
    }
}

/// <summary>
/// Process state for presentation and service order. Start Visuals and the
/// events panel may disagree; a poll watches when either says to watch.
/// </summary>
public sealed class ServiceOrderAdvanceService
{
    /// <summary>
    /// One shared instance, so the events panel and Start Visuals act on the same flags and fired
    /// keys.
    /// </summary>
    private static readonly ServiceOrderAdvanceService InstanceValue = new ServiceOrderAdvanceService();
    /// <summary>
    /// _gate guards both sets, which timer ticks and ShowNextAsync reach from different threads.
    /// Callers copy the sets out under the lock and merge results back, never holding the lock
    /// across an await.
    /// </summary>
    private readonly object _gate = new object();
    private readonly HashSet<string> _fired = new HashSet<string>(StringComparer.Ordinal);
    private readonly HashSet<string> _loggedSkips = new HashSet<string>(StringComparer.Ordinal);
    private System.Threading.Timer _timer;
    /// <summary>
    /// The flags are ints so Interlocked.Exchange can return the previous value, letting each
    /// transition log once; 1 means set. _ticking is 1 while a tick runs.
    /// </summary>
    private int _ticking;
    private int _paused;
    private int _staffStarted;
    private int _serviceLive;
    /// <summary>
    /// The last refusal line written, kept so the same refusal is not logged again and again.
    /// </summary>
    private string _refusal = string.Empty;

    public static ServiceOrderAdvanceService Instance => InstanceValue;

    /// <summary>Paint both panels from the tick thread.</summary>
    public event Action Changed;

    /// <summary>True while Start Visuals has paused automatic advance.</summary>
    public bool Paused => Volatile.Read(ref _paused) == 1;

    /// <summary>True while Start Visuals says the active service is running.</summary>
    public bool StaffStarted => Volatile.Read(ref _staffStarted) == 1;

    /// <summary>True while PrineZo believes the configured stream is live.</summary>
    public bool ServiceLive => Volatile.Read(ref _serviceLive) == 1;

    /// <summary>Idempotent; starts the polling timer.</summary>
    public void Start()
    {
        if (_timer != null) return;
        // The first tick comes after 3 seconds, then every 10 seconds. Each tick goes through
        // TickSafe, so overlapping ticks are dropped.
        _timer = new System.Threading.Timer(_ => TickSafe(), null, TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(10));
    }

    /// <summary>Give a just-edited time one bounded chance to act now.</summary>
    public void Poke()
    {
        // Runs a tick now unless one is already running, in which case this call does nothing.
        TickSafe();
    }

    /// <summary>Pause automatic advance.</summary>
    public void Pause()
    {
        // Refuses while the switch is off or the software is not ProPresenter, logging the reason
        // only when it differs from the last refusal.
        if (!MayRun()) { LogRefusal(); return; }
        // Exchange returns the old value, so only a real transition logs; Notify still fires so
        // the panels repaint.
        if (Interlocked.Exchange(ref _paused, 1) == 0)
            SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.PauseLine(true, ProPresenterSettings.ActorName()));
        Notify();
    }

    /// <summary>Resume automatic advance without changing staff or live state.</summary>
    public void Resume()
    {
        if (!MayRun()) { LogRefusal(); return; }
        if (Interlocked.Exchange(ref _paused, 0) == 1)
            SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.PauseLine(false, ProPresenterSettings.ActorName()));
        Notify();
        // Poke lets rows that came due while paused act now rather than at the next timer tick.
        Poke();
    }

    /// <summary>Begin Start Visuals intent; it does not claim a live stream.</summary>
    public void StartByStaff()
    {
        if (!MayRun()) { LogRefusal(); return; }
        // Clearing the remembered refusal means any later refusal gets logged again.
        _refusal = string.Empty;
        if (Interlocked.Exchange(ref _staffStarted, 1) == 0)
            SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.StaffLine(true, ProPresenterSettings.ActorName()));
        Notify();
        Poke();
    }

    /// <summary>Manually fire the next planned item's ProPresenter cue.</summary>
    public async Task<ServiceOrderAdvanceStep> ShowNextAsync()
    {
        // This path does not check the service-order switch; only the software has to be
        // ProPresenter.
        string software = PresentationSoftware.Current;
        if (!string.Equals(PresentationSoftware.Canonical(software), "ProPresenter", StringComparison.Ordinal))
        {
            // A request carrying only the software makes DecideNext return its refusal step.
            ServiceOrderAdvanceStep refused = ServiceOrderAdvanceRules.DecideNext(new ServiceOrderAdvanceRequest { Software = software });
            if (refused.WriteLog && refused.LogLine.Length > 0) SimpleFileLogger.LogInfo(refused.LogLine);
            return refused;
        }

        WorshipPlan plan;
        try
        {
            plan = ServiceOrderAdvanceRules.ChoosePlan(WorshipPlannerDatabase.Instance.PlansForDate(DateTime.Today), DateTime.Now);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Show next service item could not read the service plan.", ex);
            // Failures reading the plan, and later the cues, return an Unreachable step with no
            // log request, after the error itself has been logged.
            return Unreachable();
        }

        if (plan == null)
        {
            // With no plan, an otherwise empty request yields the Finished step.
            ServiceOrderAdvanceStep none = ServiceOrderAdvanceRules.DecideNext(new ServiceOrderAdvanceRequest
            {
                Software = "ProPresenter",
                ServiceDate = DateTime.Today
            });
            if (none.WriteLog && none.LogLine.Length > 0) SimpleFileLogger.LogInfo(none.LogLine);
            return none;
        }

        IReadOnlyList<ServiceOrderCue> cues;
        try
        {
            cues = await ReadCuesAsync(plan).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Show next service item could not reach ProPresenter.", ex);
            return Unreachable();
        }

        HashSet<string> fired;
        // The decision runs on a copy, so the lock is not held during the trigger call.
        lock (_gate) { fired = new HashSet<string>(_fired, StringComparer.Ordinal); }
        ServiceOrderAdvanceStep step = ServiceOrderAdvanceRules.DecideNext(new ServiceOrderAdvanceRequest
        {
            Software = "ProPresenter",
            ServiceDate = plan.ServiceDate,
            PlanId = plan.PlanId,
            Items = plan.Items,
            Cues = cues,
            Fired = fired,
            Actor = ProPresenterSettings.ActorName()
        });

        // Fresh sets mean only keys this call records are merged back. Because skipSeen starts
        // empty, a skip line is always logged on a manual press.
        HashSet<string> remembered = new HashSet<string>(StringComparer.Ordinal);
        HashSet<string> skipSeen = new HashSet<string>(StringComparer.Ordinal);
        await ServiceOrderAdvanceRules.ApplyAsync(new[] { step },
            (path, ct) => TriggerAsync(path, ct),
            remembered,
            skipSeen,
            line => SimpleFileLogger.LogInfo(line),
            CancellationToken.None).ConfigureAwait(false);
        lock (_gate)
        {
            foreach (string key in remembered) _fired.Add(key);
        }
        // An Advanced step whose key was not remembered means ProPresenter refused the trigger or
        // could not be reached, so the caller sees Unreachable.
        return step.Code == "Advanced" && !remembered.Contains(step.FiredKey) ? Unreachable() : step;
    }

    private static ServiceOrderAdvanceStep Unreachable()
    {
        return new ServiceOrderAdvanceStep { Code = "Unreachable", WriteLog = false };
    }

    /// <summary>Stop Start Visuals intent and its housekeeping.</summary>
    public void StopByStaff()
    {
        // There is no MayRun check, so staff can always stop, even after the switch is turned off.
        if (Interlocked.Exchange(ref _staffStarted, 0) == 1)
            SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.StaffLine(false, ProPresenterSettings.ActorName()));
        Notify();
    }

    /// <summary>Mirror the existing stream check: public-ready or publicly live.</summary>
    public void NoteServiceLive(bool live)
    {
        int next = live ? 1 : 0;
        // Repeated reports of the same state return early without logging or repainting; only a
        // change goes on.
        if (Interlocked.Exchange(ref _serviceLive, next) == next) return;
        if (MayRun()) SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.LiveLine(live));
        Notify();
        // Going live gives a prompt tick; going off-air does not.
        if (live) Poke();
    }

    private bool MayRun()
    {
        return ServiceOrderAdvanceRules.IsActive(PresentationSoftware.Current, ProPresenterSettings.ServiceOrderEnabled);
    }

    private void LogRefusal()
    {
        string line = ServiceOrderAdvanceRules.RefusalLine(PresentationSoftware.Current);
        // An empty RefusalLine means the software is ProPresenter, so the refusal must come from
        // the switch.
        if (line.Length == 0) line = "Service-order advance refused because the switch is off.";
        if (string.Equals(line, _refusal, StringComparison.Ordinal)) return;
        _refusal = line;
        SimpleFileLogger.LogInfo(line);
    }

    private void TickSafe()
    {
        // Only the caller that sets _ticking from 0 runs, and others return at once, so ticks
        // never overlap. The task is not awaited; TickAsync catches everything and clears the flag
        // in finally.
        if (Interlocked.Exchange(ref _ticking, 1) == 1) return;
        _ = TickAsync();
    }

    private async Task TickAsync()
    {
        try
        {
            // These are the same gates Decide checks, tested up front so the request below can
            // pass Enabled true and Paused false.
            if (!MayRun() || Paused || (!ServiceLive && !StaffStarted)) return;

            WorshipPlan plan;
            try
            {
                plan = ServiceOrderAdvanceRules.ChoosePlan(WorshipPlannerDatabase.Instance.PlansForDate(DateTime.Today), DateTime.Now);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Service-order advance could not read the service plan.", ex);
                return;
            }
            if (plan == null) return;

            string day = plan.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            lock (_gate)
            {
                // Only keys for this plan's service day are kept, so fired memory resets when the
                // service date changes. Keys shorter than the date prefix are dropped too.
                _fired.RemoveWhere(key => key.Length < 10 || !key.StartsWith(day, StringComparison.Ordinal));
            }

            IReadOnlyList<ServiceOrderCue> cues;
            try
            {
                cues = await ReadCuesAsync(plan).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Service-order advance could not read ProPresenter cues.", ex);
                return;
            }

            HashSet<string> fired;
            // The snapshot is taken under the lock; cue reading and triggering happen outside it.
            lock (_gate) { fired = new HashSet<string>(_fired, StringComparer.Ordinal); }
            IReadOnlyList<ServiceOrderAdvanceStep> steps = ServiceOrderAdvanceRules.Decide(new ServiceOrderAdvanceRequest
            {
                Software = "ProPresenter",
                Enabled = true,
                ServiceLive = ServiceLive,
                StaffStarted = StaffStarted,
                Paused = false,
                Now = DateTime.Now,
                ServiceDate = plan.ServiceDate,
                PlanId = plan.PlanId,
                Items = plan.Items,
                Cues = cues,
                Fired = fired,
                Actor = ProPresenterSettings.ActorName()
            });

            HashSet<string> remembered = new HashSet<string>(StringComparer.Ordinal);
            HashSet<string> skips = new HashSet<string>(StringComparer.Ordinal);
            lock (_gate)
            {
                // Already-logged skip lines are copied in so ApplyAsync does not log them again,
                // and new ones are merged back below.
                foreach (string key in _loggedSkips) skips.Add(key);
            }

            await ServiceOrderAdvanceRules.ApplyAsync(steps,
                (path, ct) => TriggerAsync(path, ct),
                remembered,
                skips,
                line => SimpleFileLogger.LogInfo(line),
                CancellationToken.None).ConfigureAwait(false);

            lock (_gate)
            {
                foreach (string key in remembered) _fired.Add(key);
                foreach (string key in skips) _loggedSkips.Add(key);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Service-order advance did not finish.", ex);
        }
        finally
        {
            Interlocked.Exchange(ref _ticking, 0);
        }
    }

    private static async Task<IReadOnlyList<ServiceOrderCue>> ReadCuesAsync(WorshipPlan plan)
    {
        string host = ProPresenterConnectionSettings.Host();
        int port = ProPresenterConnectionSettings.Port();
        // Each read opens and disposes its own client using the current host and port settings.
        using var client = new ProPresenterClient(host, port);
        // The playlist is found by a name derived from the plan's date and service name. If none
        // matches, only the active presentation is read.
        string playlistName = WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName);
        string playlistsJson = await client.GetAsync("/v1/playlists", CancellationToken.None).ConfigureAwait(false);
        string playlistId = ServiceOrderCueParser.FindPlaylistId(playlistsJson, playlistName);
        string playlistJson = null;
        if (!string.IsNullOrWhiteSpace(playlistId))
            playlistJson = await client.GetAsync(ProPresenterPlaylistWriter.PlaylistPath(playlistId), CancellationToken.None).ConfigureAwait(false);
        string activeJson = await client.GetAsync("/v1/presentation/active", CancellationToken.None).ConfigureAwait(false);
        // Exceptions from any request propagate to the caller, which logs them.
        return ServiceOrderCueParser.Combine(playlistId, playlistJson, activeJson);
    }

    private static async Task<string> TriggerAsync(string path, CancellationToken cancellationToken)
    {
        string host = ProPresenterConnectionSettings.Host();
        int port = ProPresenterConnectionSettings.Port();
        using var client = new ProPresenterClient(host, port);
        // The raw response is returned; ApplyAsync treats any non-null result as an accepted
        // trigger.
        return await client.GetAsync(path, cancellationToken).ConfigureAwait(false);
    }

    private void Notify()
    {
        // Handlers run on the calling thread, which can be the timer's. A handler exception is
        // logged so it does not abort the state change or the tick.
        try { Changed?.Invoke(); }
        catch (Exception ex) { SimpleFileLogger.LogError("Service-order advance status was not painted.", ex); }
    }
}
