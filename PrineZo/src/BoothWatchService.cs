/*
 * A Windows Forms timer, started once by Start, ticks every ten seconds and runs TickAsync on the
 * UI thread. TickAsync reads the feature switches and stated service times, finds the current
 * service window, and asks ProPresenter for its version name. Each answer goes through Apply,
 * which passes the stored snapshot to BoothWatchRules.Advance and keeps the returned Next, so the
 * watch state carries from tick to tick. RaiseAlert or ClearAlert on the result decides whether
 * the stage fallback, crash alert and staff notice appear; otherwise only the status line changes,
 * through SetStatus and StatusChanged.
 */
using System;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>Checks during the church's service times whether ProPresenter still answers, and raises the booth fallback and the staff alert when it stops.</summary>
public static class BoothWatchService
{
    static System.Windows.Forms.Timer? _timer;
    static Form? _owner;
    /// <summary>
    /// Set while a tick is running so that a tick firing during the awaited version request returns
    /// at once instead of probing a second time.
    /// </summary>
    static bool _busy;

    public static event EventHandler? StatusChanged;

    /// <summary>A plain line for whoever is staffing the booth, rather than a raw exception. Empty until the watch has something to say.</summary>
    public static string StatusText { get; private set; } = string.Empty;

    public static void Start(Form owner)
    {
        // A null owner or a second call does nothing, so at most one timer ever runs.
        if (owner == null || _timer != null) return;
        _owner = owner;
        _timer = new System.Windows.Forms.Timer { Interval = 10_000 };
        // ConfigureAwait(true) resumes on the UI thread, which the tick needs because it opens
        // forms owned by _owner.
        _timer.Tick += async (_, _) => await TickAsync().ConfigureAwait(true);
        _timer.Start();
    }

    /// <summary>
    /// Watch state between observations; only Apply replaces it, so ticks and direct Apply calls
    /// share one sequence.
    /// </summary>
    static BoothWatchSnapshot _state = new();

    /// <summary>Advances the watch by one observation, so the rules can be exercised without a timer.</summary>
    public static BoothWatchResult Apply(string windowKey, bool answered)
    {
        var result = BoothWatchRules.Advance(_state, windowKey, answered);
        _state = result.Next;
        return result;
    }

    static async System.Threading.Tasks.Task TickAsync()
    {
        if (_busy || _owner == null || _owner.IsDisposed) return;
        _busy = true;
        try
        {
            var modes = ProPresenterServiceFeatureStore.Load();
            var watch = modes.BoothWatchEnabled;
            var fallback = modes.BoothFallbackEnabled;
            // With both switches off, or with other presentation software, the status is cleared
            // and ProPresenter is never contacted.
            if ((!watch && !fallback) || !PresentationSoftware.IsProPresenter)
            {
                SetStatus(string.Empty);
                return;
            }

            string stated = string.Empty;
            try { stated = Properties.Settings.Default.MinistryServiceTimes ?? string.Empty; }
            catch (Exception ex) { SimpleFileLogger.LogError("Service times could not be read for the booth watch.", ex); }
            var spans = ServiceTimeWindows.Parse(stated);
            if (spans.Count == 0)
            {
                SetStatus(Strings.Get("BoothAlert_StatusNeedTimes"));
                return;
            }
            // The key is the day plus the window's start in minutes: a 9:30 Sunday service with
            // the 15-minute lead gives "Sunday-555" from 9:15 on. Outside every window it is null.
            var window = ServiceTimeWindows.KeyAt(spans, DateTime.Now);
            if (window == null)
            {
                SetStatus(Strings.Get("BoothAlert_StatusWaiting"));
                return;
            }

            if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out var host))
            {
                SetStatus(Strings.Get("BoothAlert_StatusHost"));
                return;
            }

            var answered = false;
            try
            {
                using var client = new ProPresenterClient(host, ProPresenterSettings.Port);
                var version = await client.GetVersionNameAsync(System.Threading.CancellationToken.None).ConfigureAwait(true);
                // A blank version name counts as no answer, the same as a thrown request.
                answered = !string.IsNullOrWhiteSpace(version);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter did not answer the booth watch.", ex);
                answered = false;
            }

            var result = Apply(window, answered);

            // Worked out on every tick, but used only when the rules raise the alert.
            var down = BoothFallbackRules.OnDown(watch, fallback);

            if (result.RaiseAlert)
            {
                SetStatus(Strings.Get("BoothAlert_StatusDown"));
                SimpleFileLogger.LogError("ProPresenter stopped answering during the service.");
                if (down.ShowStageMessage) FormBoothFallbackStage.ShowDown(_owner);
                if (down.AlertStaff)
                {
                    FormBoothCrashAlert.ShowDown(_owner);
                    BoothStaffNotice.Send(Strings.Get("BoothAlert_StaffSubject"), Strings.Get("BoothAlert_StaffBody"));
                }
            }
            else if (result.ClearAlert)
            {
                SetStatus(Strings.Get("BoothAlert_StatusUp"));
                SimpleFileLogger.LogInfo("ProPresenter answered again. The booth alert was cleared.");
                FormBoothFallbackStage.HideDown();
                FormBoothCrashAlert.ShowRecovered();
                BoothStaffNotice.Send(Strings.Get("BoothAlert_StaffRecoveredSubject"), Strings.Get("BoothAlert_StaffRecoveredBody"));
            }
            else
            {
                // Without a raise or clear, the status shows up when answered, down when
                // result.Next.SeenUp is set, and waiting otherwise.
                SetStatus(answered ? Strings.Get("BoothAlert_StatusUp")
                    : result.Next.SeenUp ? Strings.Get("BoothAlert_StatusDown")
                    : Strings.Get("BoothAlert_StatusWaiting"));
            }
        }
        finally
        {
            // Runs on every early return too, so one failed tick never blocks later ones.
            _busy = false;
        }
    }

    static void SetStatus(string text)
    {
        if (string.Equals(StatusText, text, StringComparison.Ordinal)) return;
        StatusText = text ?? string.Empty;
        StatusChanged?.Invoke(null, EventArgs.Empty);
    }
}
