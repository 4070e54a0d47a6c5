using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Keeps the ProPresenter feeds running during service without anyone touching
/// the Stage page. It shows the sermon's Scripture on the stage while the
/// speaker segment runs, rotates prayer-wall requests outside it, and drives
/// the church timers from the day's plan.
///
/// Nothing is sent unless the presentation software is ProPresenter, and every
/// change is recorded through SimpleFileLogger. A stage message is only cleared
/// while it still holds the line this service sent itself, so a staff note
/// typed over it is never erased.
/// </summary>
public static class DuringServiceFeedService
{
    /// <summary>
    /// The last timer signature sent; empty means the timers were never driven or have been handed
    /// back, and a repeat signature skips the resend.
    /// </summary>
    static string _timerSignature = "";
    /// <summary>
    /// The exact text this service last put on the stage, compared against what is on screen before
    /// any clear.
    /// </summary>
    static string _stageLine = "";
    /// <summary>
    /// "scripture", "prayer" or empty; which feed owns the stage line, so one feed never clears the
    /// other's.
    /// </summary>
    static string _stageOwner = "";
    static System.Windows.Forms.Timer? _timer;
    /// <summary>
    /// Re-entry guard: the async tick can outlast the ten-second interval, and a second tick must
    /// not interleave with the first.
    /// </summary>
    static bool _busy;
    /// <summary>
    /// Count of prayer reads this run; wrapped by IndexFor because the wall can shrink between
    /// ticks.
    /// </summary>
    static int _prayerIndex;

    /// <summary>Shown in the Prayer Wall Feed card. Empty when idle.</summary>
    public static string StatusText { get; private set; } = "";

    /// <summary>Raised on the UI thread, so a page card can repaint its status.</summary>
    public static event EventHandler? StatusChanged;

    /// <summary>
    /// Starts the ten-second loop. Idempotent, and deliberately not gated on the
    /// switches: the switches decide what each tick does, which lets a toggle
    /// take effect without a restart.
    /// </summary>
    public static void Start()
    {
        // A second call would attach a second timer and double every send.
        if (_timer != null)
            return;
        _timer = new System.Windows.Forms.Timer { Interval = 10_000 };
        // ConfigureAwait(true) keeps the continuation on the UI thread, which StatusChanged relies
        // on.
        _timer.Tick += async (_, _) => await TickAsync().ConfigureAwait(true);
        _timer.Start();
    }

    static async Task TickAsync()
    {
        // Skipped ticks are not queued; the next one picks up the current state.
        if (_busy)
            return;
        _busy = true;
        try
        {
            // Settings are reloaded every tick so a switch change applies on the next tick without
            // a restart.
            var settings = ProPresenterServiceFeatureStore.Load();
            var scriptureWanted = settings.ScriptureFeedEnabled;
            var timersWanted = settings.ServiceTimersEnabled;
            var prayerWanted = settings.PrayerWallEnabled;

            // With no valid host nothing can be cleared, so ownership is dropped locally and the
            // screen is left as it is.
            if (!scriptureWanted && !timersWanted && !prayerWanted
                || !PresentationSoftware.IsProPresenter)
            {
                // Feeds turned off while one was running: hand the timer back,
                // and clear the feed's own line off the screen (never a line a
                // person typed).
                if (_timerSignature.Length > 0 || _stageOwner.Length > 0)
                {
                    if (ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out var idleHost))
                    {
                        using var idle = new ProPresenterClient(
                            idleHost, ProPresenterSettings.Port);
                        if (_timerSignature.Length > 0)
                            await StopTimersAsync(idle);
                        await ClearOwnedStageAsync(idle);
                    }
                    else
                    {
                        // Forget ownership anyway so a later tick with a valid host does not clear
                        // a line that may since have been replaced.
                        _stageOwner = "";
                        _stageLine = "";
                    }
                }
                _timerSignature = "";
                SetStatus("");
                return;
            }

            if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out var host))
            {
                SetStatus(Strings.Get("BoothAlert_StatusHost"));
                return;
            }

            var now = DateTime.Now;
            WorshipPlan? tonight = null;
            try
            {
                // A plan read failure is logged and the tick carries on with no items, which makes
                // every feed treat the time as outside any segment.
                var items = WorshipPlannerDatabase.Instance.PlansForDate(now.Date);
                tonight = ScriptureVerseFeed.ChoosePlan(items, now);
            }
            catch (Exception errorPlan)
            {
                SimpleFileLogger.LogError("The service plan could not be read for ProPresenter.", errorPlan);
            }
            var worshipItems = tonight?.Items;

            var status = "";
            var failed = false;
            using var client = new ProPresenterClient(host, ProPresenterSettings.Port);

            if (scriptureWanted)
            {
                // Scripture runs first so that, during the sermon, the prayer step below sees the
                // stage already owned by scripture and stays off it.
                failed |= !await SendScriptureAsync(client, worshipItems, now);
                if (_stageOwner == "scripture")
                    status = Strings.Get("DuringService_StatusScripture");
            }
            else if (_stageOwner == "scripture")
            {
                await ClearOwnedStageAsync(client);
            }

            if (timersWanted)
            {
                var timerSent = await SendTimersAsync(client, worshipItems, now);
                failed |= !timerSent;
                // "off" and "none" are signatures that drive no running clock, so they do not earn
                // the timers status.
                if (timerSent && _timerSignature.Length > 0
                    && _timerSignature != "off" && _timerSignature != "none" && status.Length == 0)
                    status = Strings.Get("DuringService_StatusTimers");
            }
            else if (_timerSignature.Length > 0)
            {
                await StopTimersAsync(client);
                _timerSignature = "";
            }

            // Prayer never overwrites a scripture line; it only takes the stage once scripture has
            // released it.
            if (prayerWanted && _stageOwner != "scripture")
            {
                var prayerStatus = await SendPrayerAsync(client, worshipItems, now);
                if (prayerStatus == "failed")
                    failed = true;
                else if (status.Length == 0)
                    status = prayerStatus;
            }
            else if (!prayerWanted && _stageOwner == "prayer")
            {
                await ClearOwnedStageAsync(client);
            }

            // A failure is only reported when no feed has a more specific status to show.
            if (failed && status.Length == 0)
                status = Strings.Get("DuringService_StatusFailed");
            SetStatus(status);
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The ProPresenter service feeds could not run.", error);
            SetStatus(Strings.Get("DuringService_StatusFailed"));
        }
        finally
        {
            // Released in finally so an exception cannot leave every later tick skipped.
            _busy = false;
        }
    }

    /// <summary>
    /// Puts the Scripture line from the day's sermon notes on the stage while
    /// the speaker segment is running.
    /// </summary>
    static async Task<bool> SendScriptureAsync(
        ProPresenterClient client, IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        if (!ScriptureVerseFeed.DuringSermon(items, now))
        {
            if (_stageOwner == "scripture")
                await ClearOwnedStageAsync(client);
            return true;
        }

        var line = "";
        try
        {
            if (SermonNotesStore.ForActiveChurch().TryGet(now.Date, out var raw))
                line = ScriptureVerseFeed.StageLine(
                    FormSermonNotes.ParseSermonAnnouncementFields(raw).Scripture ?? "");
        }
        catch (Exception errorRead)
        {
            SimpleFileLogger.LogError("The sermon scripture could not be read.", errorRead);
            return false;
        }

        // Notes without a Scripture line leave whatever is on the stage untouched.
        if (line.Length == 0)
            return true;
        // The same line is not resent every ten seconds, which would also log a send each tick.
        if (string.Equals(_stageOwner, "scripture", StringComparison.Ordinal)
            && string.Equals(_stageLine, line, StringComparison.Ordinal))
            return true;

        try
        {
            await client.ShowStageMessageAsync(line);
            // Ownership is taken only after the send succeeded, so a failed send never leads to
            // clearing someone else's text.
            _stageOwner = "scripture";
            _stageLine = line;
            SimpleFileLogger.LogInfo("Scripture verse feed sent by " + ProPresenterSettings.ActorName() + ".");
            return true;
        }
        catch (Exception errorSend)
        {
            SimpleFileLogger.LogError("The scripture verse feed was not accepted.", errorSend);
            return false;
        }
    }

    static async Task<bool> SendTimersAsync(
        ProPresenterClient client, IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        var command = ServiceTimerPlan.Build(items, now, true, true);
        // Unchanged plan state means ProPresenter already has these timers; nothing is sent.
        if (string.Equals(_timerSignature, command.Signature, StringComparison.Ordinal))
            return true;

        try
        {
            // Read the timers ProPresenter reports, then run each step in turn;
            // the first step that fails stops the rest.
            var before = await client.GetAsync("/v1/timers", CancellationToken.None);
            var refs = ProPresenterTimerApi.Parse(before);
            foreach (var call in ServiceTimerPlan.Calls(command, refs))
            {
                if (!await ExecuteAsync(client, call))
                    return false;
            }
            // Recorded only after every step succeeded, so a partial run is retried in full on the
            // next tick.
            _timerSignature = command.Signature;
            SimpleFileLogger.LogInfo(
                "Service timers set (" + command.Signature + ") by " + ProPresenterSettings.ActorName() + ".");
            return true;
        }
        catch (Exception errorSend)
        {
            SimpleFileLogger.LogError("The service timers were not accepted.", errorSend);
            return false;
        }
    }

    /// <summary>
    /// Stops the church timers by running the steps the timer plan gives for a
    /// disengaged command against the timers ProPresenter reports.
    /// </summary>
    static async Task StopTimersAsync(ProPresenterClient client)
    {
        try
        {
            var before = await client.GetAsync("/v1/timers", CancellationToken.None);
            var refs = ProPresenterTimerApi.Parse(before);
            // Each step's result is ignored here: stopping is best effort and always ends with the
            // signature cleared by the caller.
            foreach (var call in ServiceTimerPlan.Calls(new ServiceTimerCommand { Engage = false }, refs))
                await ExecuteAsync(client, call);
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The service timers could not be stopped.", error);
        }
    }

    static async Task<bool> ExecuteAsync(ProPresenterClient client, ProPresenterTimerCall call)
    {
        if (string.Equals(call.Method, "GET", StringComparison.OrdinalIgnoreCase))
        {
            var got = await client.GetAsync(call.Path, CancellationToken.None);
            // A GET step counts as done when any response comes back.
            return got != null;
        }

        var response = await client.SendForBodyAsync(
            string.Equals(call.Method, "PUT", StringComparison.OrdinalIgnoreCase)
                ? HttpMethod.Put : HttpMethod.Post,
            call.Path, call.Body, CancellationToken.None);
        if (response == null)
            return false;

        var operateId = call.OperateId;
        if (operateId.Length == 0)
            operateId = ProPresenterTimerApi.Parse(response).FirstOrDefault()?.Identifier ?? "";
        // No start wanted means success; a wanted start with no timer id to start means failure.
        if (!call.StartAfter || operateId.Length == 0)
            return !call.StartAfter;
        if (call.ResetBeforeStart)
        {
            // Reset first so the clock starts from its configured value rather than where it last
            // stopped.
            var reset = await client.GetAsync(ProPresenterTimerApi.OperationPath(operateId, "reset"), CancellationToken.None);
            if (reset == null)
                return false;
        }
        var started = await client.GetAsync(ProPresenterTimerApi.OperationPath(operateId, "start"), CancellationToken.None);
        return started != null;
    }

    /// <summary>Puts the next public prayer request on the stage, taking them in turn.</summary>
    /// <returns>The status text to show, or "failed".</returns>
    static async Task<string> SendPrayerAsync(
        ProPresenterClient client, IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        if (!PrayerWallFeed.ShouldRotate(items, now))
        {
            if (_stageOwner == "prayer")
                await ClearOwnedStageAsync(client);
            return "";
        }

        IReadOnlyList<PrayerWallRequest> wall;
        try
        {
            wall = PrayerWallFeed.PublicRequests(
                PrineZoDatabase.Instance.ListPrayerWallCandidates());
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The prayer wall could not read requests.", error);
            return "failed";
        }

        // An empty wall leaves any earlier prayer line on the stage; only the status changes.
        if (wall.Count == 0)
            return Strings.Get("DuringService_StatusPrayerEmpty");

        var index = PrayerWallFeed.IndexFor(wall.Count, _prayerIndex);
        var line = PrayerWallFeed.Line(wall[index]);
        // Advanced before the send, so a failed or empty request is skipped rather than retried
        // forever.
        _prayerIndex = index + 1;
        // The status reads as empty when the chosen row renders no text.
        if (line.Length == 0)
            return Strings.Get("DuringService_StatusPrayerEmpty");

        if (string.Equals(_stageOwner, "prayer", StringComparison.Ordinal)
            && string.Equals(_stageLine, line, StringComparison.Ordinal))
            return Strings.Get("DuringService_StatusPrayer");

        try
        {
            await client.ShowStageMessageAsync(line);
            _stageOwner = "prayer";
            _stageLine = line;
            SimpleFileLogger.LogInfo("Prayer wall sent a request by " + ProPresenterSettings.ActorName() + ".");
            return Strings.Get("DuringService_StatusPrayer");
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The prayer wall was not accepted.", error);
            return "failed";
        }
    }

    /// <summary>
    /// Clears the stage message only while it still holds the line this service
    /// sent. Anything else on the stage counts as someone else's and is left
    /// alone — the feed never erases it.
    /// </summary>
    static async Task ClearOwnedStageAsync(ProPresenterClient? client = null)
    {
        if (_stageOwner.Length == 0)
            return;
        var owner = _stageOwner;
        var line = _stageLine;
        // Ownership is dropped before the network calls, so a failed clear is not retried on every
        // tick.
        _stageOwner = "";
        _stageLine = "";
        if (client == null || line.Length == 0)
            return;
        try
        {
            var current = await client.GetAsync("/v1/stage/message", CancellationToken.None);
            var text = ProPresenterClient.ParseStageMessage(current);
            // If anything else is on screen now, a person replaced the line, and it is left alone.
            if (string.Equals(text, line, StringComparison.Ordinal))
            {
                await client.ClearStageMessageAsync();
                SimpleFileLogger.LogInfo("Cleared the " + owner + " stage message.");
            }
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The stage message could not be cleared.", error);
        }
    }

    static void SetStatus(string text)
    {
        var value = text ?? "";
        // Repeated identical statuses raise no event, so the card does not repaint every tick.
        if (string.Equals(StatusText, value, StringComparison.Ordinal))
            return;
        StatusText = value;
        StatusChanged?.Invoke(null, EventArgs.Empty);
    }
}
