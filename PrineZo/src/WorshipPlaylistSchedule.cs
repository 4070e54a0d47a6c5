/*
 * Runs the automatic worship playlist build from a once-a-minute WinForms timer tied to the main
 * form. Each tick hands RunAsync to a background runner, guarded by an interlocked flag so a slow
 * build is not started twice. RunAsync first does the service-done work, fetches videos on the
 * presentation PC and pulls the newest sermon. If automatic building is on, it then checks whether
 * the timed build window has arrived or that week's decks have changed. When either holds, it
 * builds every non-empty plan for the plan date, mails the missing checklists, and saves the build
 * times to the playlist memory. Start must be called before any tick happens; Stop disposes the
 * timer.
 */
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>Builds the worship playlist for the coming service without anyone asking: at the set build day and time, or when that week's decks
/// are all ready and newer than the last build. The last automatic build is remembered, so relaunching builds at most once.</summary>
public static class WorshipPlaylistSchedule
{
    /// <summary>
    /// Non-null while scheduling is active; Start checks it so a second call does not add a second
    /// timer.
    /// </summary>
    static System.Windows.Forms.Timer? _timer;
    /// <summary>
    /// The main form passed to the service-done runner; Stop clears it.
    /// </summary>
    static System.Windows.Forms.Form? _main;
    /// <summary>
    /// 1 while a build is running and 0 otherwise; it is only changed through Interlocked, so ticks
    /// and the finishing build agree on its value.
    /// </summary>
    static int _running;

    public static void Start(System.Windows.Forms.Form main)
    {
        if (main is null || _timer is not null) return;
        _main = main;
        // Timer.Interval is in milliseconds, so this ticks once a minute. A Forms timer raises
        // Tick on the UI thread, which is why Tick hands the work off.
        System.Windows.Forms.Timer timer = new() { Interval = 60000 };
        timer.Tick += (_, _) => Tick();
        timer.Start();
        _timer = timer;
    }

    public static void Stop()
    {
        System.Windows.Forms.Timer? timer = _timer;
        // The field is cleared before disposal, so a later Start can create a fresh timer.
        _timer = null;
        if (timer is null) return;
        timer.Stop();
        timer.Dispose();
        _main = null;
    }

    static void Tick()
    {
        // Claims the flag only if it was 0, so a tick that arrives while a build is still running
        // returns here. RunAsync's finally block resets the flag.
        if (Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
        StartupSteps.RunOffUi("Worship playlist", RunAsync);
    }

    static async Task RunAsync()
    {
        try
        {
            WorshipServiceDoneRunner.Run(DateTime.Now, _main);

            // Video fetching has its own catch, so a failure there is logged and the sermon pull
            // and playlist build still run.
            try
            {
                if (PresentationPcFile.IsThisPc())
                    await WorshipVideoFetchRunner.RunAsync(DateTime.Now).ConfigureAwait(false);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Worship videos were not fetched.", error);
            }

            WorshipSermonArrival.PullNewest();

            WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
            // With automatic building off, nothing below runs, although the steps above have
            // already run on this tick.
            if (!settings.SaturdayAtSix) return;

            WorshipPlaylistMemory memory = WorshipPlaylistMemory.Load();
            DateTime settingsNow = DateTime.Now;

            // A BuildDay outside 0..6 falls back to Saturday. A build minute that FromMinutes
            // turns into null falls back to SaturdayAt.
            DayOfWeek buildDay = settings.BuildDay is >= 0 and <= 6 ? (DayOfWeek)settings.BuildDay : DayOfWeek.Saturday;
            TimeSpan buildAt = ServiceOrderClock.FromMinutes(settings.BuildMinute) ?? WorshipScheduleClock.SaturdayAt;
            // window depends on how AutomaticDue compares now with LastSaturdayLocal and the build
            // day and time. changed only counts when every deck is ready, and then depends on how
            // DecksReadyDue compares the newest deck write with LastBuildLocal. Either one is
            // enough to build.
            bool window = WorshipScheduleClock.AutomaticDue(settingsNow, memory.LastSaturdayLocal, buildDay, buildAt);
            DateTime sunday = WorshipScheduleClock.PlanDate(settingsNow, buildDay);
            WorshipDecks locatedDecks = Locate(sunday);
            bool changed = locatedDecks.AllReady
                && WorshipScheduleClock.DecksReadyDue(locatedDecks.NewestWriteLocal, memory.LastBuildLocal);
            if (!window && !changed) return;
            WorshipDecks decks = locatedDecks;

            List<WorshipPlan> plans = WorshipPlannerDatabase.Instance.PlansForDate(sunday);
            // Plans with no items are dropped. If none remain, nothing is built and the memory is
            // not touched, so a later tick checks again.
            plans = plans.Where(item => item.Items.Count > 0).ToList();
            if (plans.Count == 0) return;
            bool pro = PresentationSoftware.IsProPresenter;
            string? version = null;
            IWorshipProPresenter? api = null;
            ProPresenterClient? client = null;
            IReadOnlyList<string> library = Array.Empty<string>();
            // For ProPresenter, a connection is tried and its /version body is read. Any failure
            // sets api to null, so BuildAsync gets no API object and the library name list stays
            // empty.
            if (pro)
            {
                try
                {
                    client = new ProPresenterClient(ProPresenterConnectionSettings.Host(), ProPresenterConnectionSettings.Port());
                    api = new WorshipProPresenterClient(client);
                    version = await client.GetAsync("/version", CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception error)
                {
                    SimpleFileLogger.LogError("ProPresenter was not reached for the worship playlist.", error);
                    api = null;
                }

                // Libraries are only read after a non-blank version reply. If reading fails,
                // library stays empty but api is kept for the playlist calls.
                if (api is not null && !string.IsNullOrWhiteSpace(version))
                {
                    try { library = await WorshipPlaylistService.LibraryNamesAsync(api, CancellationToken.None).ConfigureAwait(false); }
                    catch (Exception error)
                    {
                        SimpleFileLogger.LogWarning("ProPresenter libraries were not read. Songs will be listed as missing. " + error.Message);
                    }
                }
                else api = null;
            }

            // LocalApi is the method used when the PC settings cannot be read.
            string proMethod = "LocalApi";
            try { proMethod = PresentationProMethod.Canonical(PresentationPcFile.LoadSettings().BuildProMethod); }
            catch (Exception error) { SimpleFileLogger.LogWarning("Could not read the ProPresenter build method. " + error.Message); }

            // The song list is read once and shared by every plan for the date.
            List<WorshipSong> songs = WorshipPlannerDatabase.Instance.ListSongs();
            try
            {
                foreach (WorshipPlan plan in plans)
                {
                    // All plans share one memory object, so a folder or playlist id stored while
                    // building one plan is seen by the next.
                    WorshipBuildOutcome copy = await WorshipPlaylistService.BuildAsync(plan, decks, pro, version, library, api, settings, memory, CancellationToken.None, songs: songs, proMethod: proMethod).ConfigureAwait(false);
                    WorshipPlaylistService.EmailMissing(plan, copy, WorshipPlannerDatabase.Instance.WorshipAndMediaEmails());
                }
                // The times are saved only after every plan has built without throwing; an
                // exception skips Save, so the next tick tries again. LastSaturdayLocal, which
                // AutomaticDue reads, moves only when the timed window caused the build.
                memory.LastBuildLocal = DateTime.Now;
                if (window) memory.LastSaturdayLocal = DateTime.Now;
                memory.Save();
            }
            finally
            {
                // The client is disposed whether or not the builds succeed.
                client?.Dispose();
            }
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The worship playlist build did not finish.", error);
        }
        finally
        {
            // Releases the flag on every exit, including the early returns, so the next tick can
            // run.
            Interlocked.Exchange(ref _running, 0);
        }
    }

    /// <summary>
    /// Reads the four folder settings, each defaulting to empty. If reading throws, any folders not
    /// yet read stay empty and the locator still runs.
    /// </summary>
    static WorshipDecks Locate(DateTime sunday)
    {
        string announcements = string.Empty, prayer = string.Empty, sermon = string.Empty, sermonNotes = string.Empty;
        try
        {
            announcements = FormApplicationSettings.Instance.UserSettings.PathToAnnouncementsPowerPoints ?? string.Empty;
            prayer = FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints ?? string.Empty;
            sermon = FormApplicationSettings.Instance.UserSettings.PathToSermonPowerPoints ?? string.Empty;
            sermonNotes = FormApplicationSettings.Instance.UserSettings.PathToSermonNotes ?? string.Empty;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("Could not read the PowerPoint folders for the worship playlist.", error);
        }

        return WorshipDeckLocator.Find(sunday, announcements, prayer, sermon, SlideLibraryLayout.DefaultMediaRoot(), sermonNotes);
    }
}
