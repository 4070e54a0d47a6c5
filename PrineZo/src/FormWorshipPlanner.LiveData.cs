/*
 * Loads the planner's live data and switches between plans by date and service. LoadLive puts the
 * settings into controls while _loading is set, then fills the song, speaker and people lists. It
 * sets the date to the coming Sunday and calls LoadDate. LoadDate rebuilds the service choices for
 * that date and shows the matching plan or a fresh one. LoadService switches to the typed service
 * on the same date. ChangeDate and TryLoadService wrap these with ConfirmSwitch, and when the
 * switch is refused they put back the shown date or service. _loading keeps their own control
 * changes from starting another load.
 */
using Database;

namespace PrineZo
{
    public partial class FormWorshipPlanner
    {
        private void LoadLive()
        {
            WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
            // Put the lines in the order this church asked for. Doing it before LoadDate fills the grid
            // means the first paint already shows the saved order, not a flash of the old one.
            _deckOrder = WorshipPlannerSettings.NormalizeDeckOrder(settings.DeckOrder);
            PlaceDecks();
            _types = WorshipTypeCatalog.Merge(settings.Types);
            // While _loading is set, LoadDate, LoadService, ChangeDate and TryLoadService all
            // return at once, so setting these controls does not start loads. The finally clears
            // the flag even if a setting throws.
            _loading = true;
            try
            {
                _library.Text = settings.LibraryFolder;
                _output.Text = settings.OutputFolder;
                _easyLibrary.Text = settings.EasyWorshipLibraryFolder;
                _saturday.Checked = settings.SaturdayAtSix;
                _notify.Text = settings.SermonNotify;
                _email.Text = settings.PlanEmail;
                if (_uploadVideos != null)
                {
                    _uploadVideos.Checked = settings.UploadVideosWithPackage;
                }
                if (_videoCap != null)
                {
                    // A cap of zero or below shows 500.
                    _videoCap.Text = (settings.VideoUploadCapMb > 0 ? settings.VideoUploadCapMb : 500)
                        .ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                // With no stored build minute, the clock falls back to
                // WorshipScheduleClock.SaturdayAt.
                _buildTime.Text = ServiceOrderClock.Format(ServiceOrderClock.FromMinutes(settings.BuildMinute) ?? WorshipScheduleClock.SaturdayAt);
                // A stored day outside 0 to 6 falls back to 6, which is DayOfWeek.Saturday.
                SelectBuildDay((DayOfWeek)(settings.BuildDay >= 0 && settings.BuildDay <= 6 ? settings.BuildDay : 6));
                ShowAutoBuildLabel();
                LoadShareChoices(settings);
                LoadPackageIdentity();
            }
            finally
            {
                _loading = false;
            }
            // Songs are appended to _librarySongs and to the list in the same order, which keeps
            // AddSong's index lookup valid; neither list is cleared here.
            _librarySongs.AddRange(WorshipPlannerDatabase.Instance.ListSongs());
            foreach (WorshipSong song in _librarySongs)
            {
                _songs.Items.Add(SongCaption(song));
            }
            // An empty search text is passed to fetch people. Each person goes into _speakers and
            // the people list in the same order.
            foreach (PeopleDatabase.Person person in new PeopleDatabase().SearchPeople(string.Empty))
            {
                _speakers.Add(person);
                _people.Items.Add(PersonName(person));
            }
            // Moves to the coming Sunday, or today on a Sunday: on a Wednesday (3), (7 - 3) % 7 =
            // 4 days ahead; on a Sunday, (7 - 0) % 7 = 0.
            _date.Value = DateTime.Today.AddDays((7 - (int)DateTime.Today.DayOfWeek) % 7);
            ShowProButton();
            LoadDate();
        }
        private void LoadDate()
        {
            if (_sample || _loading)
            {
                return;
            }

            _loading = true;
            List<WorshipPlan> open = WorshipPlannerDatabase.Instance.PlansForDate(ServiceDay());
            // The service on screen is kept before the list is cleared, so it stays selected on
            // the new date when that date has a plan for it. Otherwise the date's first plan is
            // used.
            string keepService = _service.Text;
            _service.Items.Clear();
            foreach (string name in ServiceNames())
            {
                _service.Items.Add(name);
            }
            foreach (WorshipPlan plan in open)
            {
                // Plans whose service name is not in ServiceNames are still offered, so every
                // saved plan for the date can be picked.
                if (!_service.Items.Contains(plan.ServiceName))
                {
                    _service.Items.Add(plan.ServiceName);
                }
            }
            WorshipPlan chosen = open.FirstOrDefault(plan => string.Equals(plan.ServiceName, keepService, StringComparison.OrdinalIgnoreCase)) ?? open.FirstOrDefault();
            if (chosen == null)
            {
                // No plan on this date: a new plan with the default service name is shown and
                // nothing is saved.
                _plan = new WorshipPlan { ServiceDate = ServiceDay(), ServiceName = Strings.Get("Worship_DefaultService") };
                _service.Text = _plan.ServiceName;
                ForgetListHistory();
                _items.Clear();
                _done.Checked = false;
                _copies.Checked = false;
                _streaming.Checked = false;
                _other.Checked = false;
            }
            else
            {
                ApplyPlan(chosen);
            }
            // _loading is cleared before the grid and follow-up steps run, so those steps are not
            // skipped by the flag.
            _loading = false;
            BindGrid();
            ApplySermonForDate();
            ShowMissingDecks(true);
            RememberShown();
            ScheduleLyricFetch();
        }
        private void LoadService()
        {
            if (_sample || _loading)
            {
                return;
            }
            // An empty service name loads nothing.
            string service = _service.Text.Trim();
            if (service.Length == 0)
            {
                return;
            }
            DateTime day = ServiceDay();
            WorshipPlan chosen = null;
            try
            {
                chosen = WorshipPlannerDatabase.Instance.PlansForDate(day)
                    .FirstOrDefault(plan => string.Equals(plan.ServiceName, service, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not load the plan for the selected service.", ex);
                return;
            }
            if (chosen == null)
            {
                // No saved plan matches, but the unsaved plan already on screen is this service
                // and date. Its lines are kept and only redrawn, instead of being cleared.
                bool sameSlot = string.Equals(_plan.ServiceName, service, StringComparison.OrdinalIgnoreCase)
                    && _plan.ServiceDate.Date == day;
                if (sameSlot)
                {
                    BindGrid();
                    ApplySermonForDate();
                    ShowMissingDecks(true);
                    ScheduleLyricFetch();
                    return;
                }
                _plan = new WorshipPlan { ServiceDate = day, ServiceName = service };
                ForgetListHistory();
                _items.Clear();
                _done.Checked = false;
                _copies.Checked = false;
                _streaming.Checked = false;
                _other.Checked = false;
            }
            else
            {
                // Both ids must be positive and equal; two unsaved plans with PlanId 0 do not
                // count as the same plan.
                bool samePlan = chosen.PlanId > 0 && chosen.PlanId == _plan.PlanId;
                if (samePlan)
                {
                    // Clicking the plan already on screen should not re-run the re-place pass and wipe the
                    // undo list for no reason.
                    BindGrid();
                    ApplySermonForDate();
                    ShowMissingDecks(true);
                    ScheduleLyricFetch();
                    return;
                }
                ApplyPlan(chosen);
            }
            BindGrid();
            ApplySermonForDate();
            ShowMissingDecks(true);
            RememberShown();
            ScheduleLyricFetch();
        }
        private void ChangeDate()
        {
            // While PlainDateFormat is suspended, date changes are ignored.
            if (PrineZo.UI.PlainDateFormat.Suspended)
            {
                return;
            }
            if (_loading || _askingLeave)
            {
                return;
            }
            if (_shownReady)
            {
                // A date event that leaves the shown date unchanged does nothing.
                if (_date.Value.Date == _shownDate.Date)
                {
                    return;
                }
            }
            if (!ConfirmSwitch())
            {
                // On refusal the shown date is put back under _loading, so this method ignores the
                // change it makes itself.
                _loading = true;
                if (_shownReady)
                {
                    _date.Value = _shownDate;
                }
                _loading = false;
                return;
            }
            // Clears the one-time skip so the next service change asks before leaving.
            _skipLeaveOnce = false;
            LoadDate();
        }
        private void TryLoadService()
        {
            if (_sample || _loading || _askingLeave)
            {
                return;
            }
            // When _skipLeaveOnce is set, one load skips the leave prompt and clears the flag.
            if (_skipLeaveOnce)
            {
                _skipLeaveOnce = false;
                LoadService();
                return;
            }
            string service = _service.Text.Trim();
            // The same service on the same date as the one shown loads without asking, and
            // LoadService then only redraws.
            if (_shownReady && string.Equals(service, _shownService, StringComparison.OrdinalIgnoreCase))
            {
                if (_date.Value.Date == _shownDate.Date)
                {
                    LoadService();
                    return;
                }
            }
            if (!ConfirmSwitch())
            {
                // On refusal the shown service text is put back under _loading, so the change
                // event it raises does not load.
                _loading = true;
                _service.Text = _shownService;
                _loading = false;
                return;
            }
            _skipLeaveOnce = false;
            LoadService();
        }
    }
}
