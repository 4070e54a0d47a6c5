/*
 * Connects the worship planner's rows to the presenter service, to background and asset downloads,
 * to ProPresenter media and to the shared copy of the plan in the database. Rows in _items become
 * PresenterLine values through BuildPresenterLine, and PublishPresenter or RefreshPresenter hand
 * them to the presenter. PersistStructure and PersistLine save the plan first and only then
 * publish and queue assets. Timer ticks, file watchers and transfer callbacks may finish on other
 * threads, so their results are marshalled back with BeginInvoke. They are then matched to a row
 * by line key or ItemId and checked against the plan id and revision they captured.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormWorshipPlanner : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the presenter line for one row. If ModelFor throws, the failure is logged, the
        /// shared failed counter goes up, and a plain text model with the localized failure message
        /// takes its place, so one broken row does not stop a whole batch. Header rows get an empty
        /// Detail and Badge, but the badge colours are still filled in.
        /// </summary>
        private PresenterLine BuildPresenterLine(WorshipPlanItem item, ref int failed)
        {
            WorshipPreviewModel model;
            try { model = ModelFor(item); }
            catch (Exception ex)
            {
                failed++;
                SimpleFileLogger.LogError("Could not prepare an item for the presenter.", ex);
                // The fallback keeps the row's normalized kind and card title, so the presenter
                // still lists it in the right place with a readable label.
                model = new WorshipPreviewModel { Mode = "text", Kind = WorshipItemKinds.Normalize(item.Kind), Title = CardTitle(item), Message = Strings.Get("Presenter_SlideFailed") };
            }
            string kind = WorshipItemKinds.Normalize(item.Kind);
            // The header test runs on the normalized kind, so any spelling that Normalize maps to
            // "header" counts.
            bool header = kind == "header";
            string badge; Color badgeBack, badgeFore; bool badgeFixed;
            Badge(item, out badge, out badgeBack, out badgeFore, out badgeFixed);
            return new PresenterLine
            {
                Title = CardTitle(item), Kind = kind, Model = model,
                TypeName = WorshipItemDisplay.TypeLabel(item, _types, _generatedDecks),
                Detail = header ? string.Empty : DetailLine(item),
                Badge = header ? string.Empty : badge, BadgeBack = badgeBack, BadgeFore = badgeFore,
                Clock = ServiceOrderClock.Format(item.StartTime), Header = header,
                ItemId = item.ItemId, PlanId = _plan.PlanId, FollowDelaySeconds = FollowDelayOn(item)
            };
        }

        // The song's own pause before the next slide advances, as the presenter needs it per line.
        private static int? FollowDelayOn(WorshipPlanItem item)
        {
            FollowDelayChoice choice = FollowAdvanceDelay.Read(WorshipItemCapture.Get(item.ItemJson, "followDelay"));
            // A choice that uses the global setting becomes null, meaning no override for this
            // song. For example, a stored choice of (false, 4) gives 4, and (true, 4) gives null.
            return choice.UseGlobal ? (int?)null : choice.Seconds;
        }

        // Save the song's own pause and push it to the presenter straight away.
        internal void SetSongFollowDelay(int index, bool useGlobal, int seconds)
        {
            // An index out of range or a null row is ignored without any message.
            if (index < 0 || index >= _items.Count || _items[index] == null)
            {
                return;
            }
            _items[index].ItemJson = FollowAdvanceDelay.Write(
                _items[index].ItemJson, new FollowDelayChoice(useGlobal, seconds));
            // PersistLine refreshes the presenter only after SavePlan succeeds, except in sample
            // mode, where nothing is saved.
            PersistLine(index);
        }

        /// <summary>
        /// Rebuilds every presenter line and replaces the presenter's whole list, keeping the given
        /// live index, slide and blank state. Null rows are skipped, so only real items are handed
        /// over.
        /// </summary>
        private void PublishPresenter(int liveIndex, int slide, bool blank)
        {
            List<PresenterLine> lines = new List<PresenterLine>();
            int failed = 0;
            foreach (WorshipPlanItem item in _items)
            {
                if (item != null)
                {
                    lines.Add(BuildPresenterLine(item, ref failed));
                }
            }
            // Starting background requests here means that every full republish also checks for
            // missing slide fills. Files that finish downloading later come back through
            // BackgroundArrived.
            FetchPlanBackgrounds();
            // The plan's start time is worked out from the service date together with each row's
            // StartTime.
            FormPresenterService.ReplaceLines(lines, liveIndex, slide, blank,
                StageView.PlanStart(_plan.ServiceDate,
                    _items.Select(item => item.StartTime)));
        }

        /// <summary>
        /// Rebuilds a single line and sends it to the presenter, with pushOnAir passed through. Any
        /// exception is logged and not rethrown, so the save paths that call this carry on. The
        /// failed count is local and is thrown away.
        /// </summary>
        private void RefreshPresenter(int index, bool pushOnAir = true)
        {
            if (index < 0 || index >= _items.Count || _items[index] == null)
            {
                return;
            }
            try
            {
                int failed = 0;
                FormPresenterService.RefreshItem(index, BuildPresenterLine(_items[index], ref failed), pushOnAir);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not refresh a presenter item.", ex);
            }
        }

        /// <summary>
        /// Gathers every background address the plan needs and hands the list to
        /// PlanBackgroundFetch.Request. ShowBackgroundStatus reports progress, and
        /// BackgroundArrived handles each finished file. Sample plans and a disposed form skip this
        /// step.
        /// </summary>
        private void FetchPlanBackgrounds()
        {
            if (_sample || IsDisposed)
            {
                return;
            }
            // The first pass reads the fills named by each library song's slide style. The loop
            // below adds the fills named in each row's preview model.
            var urls = new List<string>(PlanBackgroundFetch.Collect(_items,
                item => LibrarySongFor(item)?.SlideStyle, null));
            foreach (WorshipPlanItem item in _items)
            {
                if (item == null) continue;
                // If one row's model cannot be built, only a warning is logged and the remaining
                // rows are still checked.
                try { urls.AddRange(PlanBackgroundFetch.CollectModels(new[] { ModelFor(item) }, null)); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("A plan line could not be checked for backgrounds. " + ex.Message); }
            }
            PlanBackgroundFetch.Request(this, urls, ShowBackgroundStatus, BackgroundArrived);
        }

        /// <summary>
        /// A null or empty status text hides the note. ArrangeShell runs every time because the
        /// note appearing or disappearing changes the layout.
        /// </summary>
        private void ShowBackgroundStatus(string text)
        {
            if (IsDisposed)
            {
                return;
            }
            _backgroundNote.Text = text ?? string.Empty;
            _backgroundNote.Visible = _backgroundNote.Text.Length > 0;
            ArrangeShell();
        }

        /// <summary>
        /// Handles one downloaded background. The grid is rebound first, and then each row that
        /// asks for a file with the same name is refreshed both in the stage view and in the
        /// presenter.
        /// </summary>
        private void BackgroundArrived(string localPath)
        {
            if (IsDisposed || string.IsNullOrWhiteSpace(localPath))
            {
                return;
            }
            string fileName = Path.GetFileName(localPath);
            BindGrid();
            for (int index = 0; index < _items.Count; index++)
            {
                WorshipPlanItem item = _items[index];
                if (item == null)
                {
                    continue;
                }
                // Every fill this line asks for, including the one its background resolves to.
                var wanted = new List<string>(PlanBackgroundFetch.Collect(new[] { item },
                    line => LibrarySongFor(line)?.SlideStyle, null));
                try { wanted.AddRange(PlanBackgroundFetch.CollectModels(new[] { ModelFor(item) }, null)); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("A plan line could not be checked for backgrounds. " + ex.Message); }
                bool usesFile = false;
                foreach (string url in wanted)
                {
                    // Matching uses only the file name and ignores case. For example, a download
                    // saved as sky.jpg matches any wanted entry whose last segment is Sky.JPG,
                    // whatever folder or host it came from.
                    if (string.Equals(Path.GetFileName(url), fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        usesFile = true;
                        break;
                    }
                }
                if (!usesFile)
                {
                    continue;
                }
                WorshipPreviewModel photo = ModelFor(item);
                // If WithDownloaded returns null, the unchanged model is used.
                photo = PlanBackgroundFetch.WithDownloaded(photo, localPath) ?? photo;
                FormWorshipStage.RefreshIndex(index, photo);
                // The sequence plays the same line from the presenter service, so the newly
                // available fill must be pushed there too rather than only into the planner.
                RefreshPresenter(index);
            }
        }

        /// <summary>
        /// Shows or hides the media tab. Layout is redone only when _body exists and is wider than
        /// 200 pixels.
        /// </summary>
        private void PlaceMediaButton(bool visible)
        {
            _tabMedia.Visible = visible;
            if (_body != null && _body.ClientSize.Width > 200)
            {
                ArrangeShell();
            }
        }

        private static bool ProPresenterMediaLive()
        {
            // Any error while loading the during-service switches is logged and counts as the
            // feeds being off.
            try { return ProPresenterMediaGate.FeedsAreOn(ProPresenterServiceFeatureStore.Load()); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the during-service switches.", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs as async void, so every failure has to be caught and logged here. The version query
        /// runs on the thread pool with its own client, which is disposed once the call returns.
        /// ConfigureAwait(true) brings the rest back to the UI thread, where the form and _proMedia
        /// are touched.
        /// </summary>
        private async void StartProPresenterMedia()
        {
            try
            {
                if (!PresentationSoftware.IsProPresenter)
                {
                    return;
                }
                string host = ProPresenterConnectionSettings.Host(), version;
                int port = ProPresenterConnectionSettings.Port();
                version = await Task.Run(async () =>
                {
                    using (ProPresenterClient client = new ProPresenterClient(host, port))
                    {
                        return await client.GetAsync("/version", System.Threading.CancellationToken.None).ConfigureAwait(false);
                    }
                }).ConfigureAwait(true);
                // The form may have closed while the version request was running. ShouldShow
                // decides from the returned version whether media is offered.
                if (IsDisposed || !ProPresenterMediaGate.ShouldShow(true, version))
                {
                    return;
                }
                PlaceMediaButton(true);
                _proMedia.Connect(host, port);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter media did not connect.", ex);
            }
        }

        // A dragged playlist item becomes an editable timeline line; its note holds the exact
        // cue and PlaylistItemUID so the sequence controller can trigger it without guessing.
        private void AttachProMedia(ProPresenterMediaDrag drag, int index, bool insert)
        {
            string cue = ProPresenterMediaCue.Format(drag.Name, drag.PlaylistName,
                drag.PlaylistId, drag.ItemId);
            // Dropping onto an existing row, rather than inserting, adds the cue to that row's
            // note. A cue is not added again if the note already has one with the same ItemId,
            // compared without case, so repeated drops of the same item do not stack up.
            if (!insert && index >= 0 && index < _items.Count)
            {
                WorshipPlanItem target = _items[index];
                if (ProPresenterMediaCue.Parse(target.Note).All(
                    existing => !string.Equals(existing.ItemId, drag.ItemId, StringComparison.OrdinalIgnoreCase)))
                {
                    // Trailing whitespace is trimmed and the new cue goes on its own line, so each
                    // cue stays separately parseable.
                    target.Note = string.IsNullOrWhiteSpace(target.Note)
                        ? cue : target.Note.TrimEnd() + "\n" + cue;
                }
                _selected = index;
            }
            else
            {
                // Otherwise a new "other" row is made from the drag. If the item has no name, a
                // localized default title is used.
                WorshipPlanItem item = new WorshipPlanItem
                {
                    Kind = "other",
                    Title = string.IsNullOrWhiteSpace(drag.Name) ? Strings.Get("ProMedia_Open") : drag.Name,
                    Note = cue
                };
                // The insert position is clamped to the list. For example, -5 becomes 0, and 99
                // with 10 rows becomes 10, which appends.
                int position = Math.Max(0, Math.Min(index, _items.Count));
                _items.Insert(position, item);
                _selected = position;
            }
            BindGrid();
            _status.Text = Strings.Get("ProMedia_CueSaved");
        }

        /// <summary>
        /// The form that prompts and file opens should be owned by. It falls back to the planner
        /// itself when no actor is set or the actor has been disposed.
        /// </summary>
        private Form ActionForm => _actionForm == null || _actionForm.IsDisposed ? this : _actionForm;

        /// <summary>
        /// Runs a command on behalf of another form. _actionForm is cleared in finally, so even a
        /// throwing command leaves later actions owned by the planner.
        /// </summary>
        internal void HandleOrderCommand(int index, string command, Form actor)
        {
            _actionForm = actor;
            try { HandleOrderCommand(index, command); }
            finally { _actionForm = null; }
        }

        /// <summary>
        /// Saves the plan, then republishes every presenter line and queues assets. If the save
        /// fails, the presenter is left untouched. Sample plans are never saved, but they still
        /// publish.
        /// </summary>
        private void PersistStructure(int liveIndex, int slide, bool blank = false)
        {
            if (_sample)
            {
                PublishPresenter(liveIndex, slide, blank);
                return;
            }
            if (!SavePlan())
            {
                return;
            }
            PublishPresenter(liveIndex, slide, blank);
            QueuePlanAssets();
        }

        /// <summary>
        /// Single-line version of PersistStructure. It saves, then refreshes just that presenter
        /// line and queues assets. Sample plans refresh without saving.
        /// </summary>
        private void PersistLine(int index, bool pushOnAir = true)
        {
            if (_sample)
            {
                RefreshPresenter(index, pushOnAir);
                return;
            }
            if (!SavePlan())
            {
                return;
            }
            RefreshPresenter(index, pushOnAir);
            QueuePlanAssets();
        }

        /// <summary>
        /// The on-air position is read before the insert, because the insert moves later rows.
        /// </summary>
        private void DuplicateAt(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                _status.Text = Strings.Get("Worship_SelectItem");
                return;
            }
            int oldInstance = FormPresenterService.OnAirIndex;
            int oldSlide = FormPresenterService.OnAirSlide;
            WorshipPlanItem copy = CopyItem(_items[index]);
            // ItemId 0 makes the copy a new row. Removing the line key stops the copy from sharing
            // the original's asset identity, which ItemForAsset looks up by key first.
            copy.ItemId = 0;
            copy.ItemJson = PlanAssetIdentity.WithoutLineKey(copy.ItemJson);
            // _insertAt is set to the row after the original before PlaceItem runs.
            _insertAt = index + 1;
            PlaceItem(copy);
            _status.Text = Strings.Get("Worship_Duplicated");
            ShowInline(_selected);
            // An insertion shifts every later presenter instance, so keep the same line live.
            PersistStructure(PresenterPlanEdit.AfterInsert(oldInstance, _selected), oldSlide, false);
        }

        /// <summary>
        /// Opens the row's file in its external program. If no local copy exists yet, a download is
        /// started, but the file is not opened when it finishes. OnAssetReady only reports and
        /// refreshes the row.
        /// </summary>
        private void OpenSharedFile(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            WorshipPlanItem item = _items[index];
            PlanAssetRef asset = PlanAssetIdentity.ReadFile(item.ItemJson);
            string localPath = PlanAssetTransfer.OpenPath(asset, FileOf(item));
            if (localPath.Length == 0)
            {
                _status.Text = Strings.Get("Worship_EditNoFile");
                // A recorded asset is identified by a 64-character SHA-256 hex digest. Without
                // one, there is nothing to download.
                if (asset.Sha256.Length == 64)
                {
                    NoteAsset(Strings.Get("Worship_AssetDownloading"), asset.FileName);
                    int captured = index;
                    PlanAssetTransfer.EnsureLocal(asset,
                        notice => OnAssetReady(captured, notice, false));
                }
                return;
            }
            // The watcher is attached before the file opens, so saves made in the external program
            // are debounced and published again. RememberAssetLine may write a new line key into
            // the row's JSON.
            WatchEditedFile(localPath, RememberAssetLine(item), false);
            if (WorshipItemEdit.OpensInPowerPoint(item.Kind))
            {
                // For PowerPoint kinds, a file that is not a PowerPoint file gets the
                // not-PowerPoint message in the status bar, and the same text is passed to
                // PowerPointFileOpen.
                string missing = WorshipFileKind.IsPowerPointFile(localPath)
                    ? Strings.Get("Worship_EditNoFile") : Strings.Get("Worship_NotPowerPointFile");
                if (!WorshipFileKind.IsPowerPointFile(localPath))
                {
                    _status.Text = missing;
                }
                PowerPointFileOpen.Open(ActionForm, localPath, false, missing);
                return;
            }
            try
            {
                // Any other file opens with the shell's default handler. Failures are logged and
                // shown as no file.
                Process.Start(new ProcessStartInfo(localPath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The worship planner could not open " + localPath, ex);
                _status.Text = Strings.Get("Worship_EditNoFile");
            }
        }

        /// <summary>
        /// Asks what to do when another plan already owns this service. Keeping this plan means
        /// SavePlan(true). Opening the other plan loads it by id and shows it. Returns true only
        /// when the kept save succeeds or the other plan is shown.
        /// </summary>
        private bool AskServiceOwned(int otherPlanId)
        {
            // _askingPlanConflict stops a second prompt from opening while one is showing. It also
            // makes AskSharedConflict and CheckRemotePlan return early.
            if (_askingPlanConflict || _sample || IsDisposed || otherPlanId <= 0)
            {
                return false;
            }
            _askingPlanConflict = true;
            try
            {
                string keep = Strings.Get("Worship_PlanServiceKeep");
                string open = Strings.Get("Worship_PlanServiceOpen");
                string choice = FormPromptResponse.Show(
                    Strings.Get("Worship_PlanServiceOwnedTitle"),
                    Strings.Get("Worship_PlanServiceOwnedMessage"),
                    keep, false, "", open, true, "", false, this, true, false,
                    "Worship_PlanServiceKeep_ToolTip", "Worship_PlanServiceOpen_ToolTip");
                // The answer is compared with the button texts by ordinal comparison. Closing the
                // prompt, or any other answer, returns false.
                if (string.Equals(choice, keep, StringComparison.Ordinal))
                {
                    return SavePlan(true);
                }
                if (!string.Equals(choice, open, StringComparison.Ordinal))
                {
                    return false;
                }
                WorshipPlan opened;
                try { opened = WorshipPlannerDatabase.Instance.PlanById(otherPlanId); }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not open the worship plan that already uses this service.", ex);
                    _status.Text = Strings.Get("Worship_LoadFailed");
                    return false;
                }
                if (opened == null)
                {
                    _status.Text = Strings.Get("Worship_LoadFailed");
                    return false;
                }
                ShowChosenPlan(opened);
                return true;
            }
            finally
            {
                _askingPlanConflict = false;
            }
        }

        /// <summary>
        /// Asks whether to keep local edits or take the newer shared plan. The database revision
        /// read here, on the UI thread, is remembered in _conflictRevision, so the same revision is
        /// never asked about twice.
        /// </summary>
        private bool AskSharedConflict()
        {
            if (_askingPlanConflict || _sample || IsDisposed)
            {
                return false;
            }
            int seenRevision = _plan.PlanId > 0 ? WorshipPlannerDatabase.Instance.RevisionOf(_plan.PlanId) : 0;
            // For example, if the prompt for revision 7 is dismissed, _conflictRevision stays 7,
            // and later ticks that still see 7 do nothing. Revision 8 prompts again. Either real
            // answer resets the value to 0.
            if (seenRevision > 0 && seenRevision == _conflictRevision)
            {
                return false;
            }
            _conflictRevision = seenRevision;
            _askingPlanConflict = true;
            try
            {
                string mine = Strings.Get("Worship_PlanKeepMine");
                string choice = FormPromptResponse.Show(
                    Strings.Get("Worship_PlanConflictTitle"), Strings.Get("Worship_PlanConflictMessage"),
                    mine, false, "", Strings.Get("Worship_PlanTakeTheirs"), true, "", false, this, true, false,
                    "Worship_PlanKeepMine_ToolTip", "Worship_PlanTakeTheirs_ToolTip");
                if (string.Equals(choice, mine, StringComparison.Ordinal))
                {
                    _conflictRevision = 0;
                    return SavePlan(true);
                }
                // The localized text is fetched again here so it can be compared with the answer.
                if (string.Equals(choice, Strings.Get("Worship_PlanTakeTheirs"), StringComparison.Ordinal))
                {
                    _conflictRevision = 0;
                    ReloadSharedPlan();
                    return true;
                }
                return false;
            }
            finally
            {
                _askingPlanConflict = false;
            }
        }

        /// <summary>
        /// Replaces the local plan with the database copy and keeps the same line live by its
        /// ItemId, not by its row number.
        /// </summary>
        private void ReloadSharedPlan()
        {
            if (_plan.PlanId <= 0 || _sample)
            {
                return;
            }
            int oldInstance = FormPresenterService.OnAirIndex;
            int oldSlide = FormPresenterService.OnAirSlide;
            // liveId is 0 when nothing was on air or the index is out of range. Rows with ItemId 0
            // cannot be found again either.
            int liveId = oldInstance >= 0 && oldInstance < _items.Count ? _items[oldInstance].ItemId : 0;
            WorshipPlan current;
            try { current = WorshipPlannerDatabase.Instance.PlanById(_plan.PlanId); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not load the newer worship plan.", ex);
                _status.Text = Strings.Get("Worship_SaveFailed");
                return;
            }
            if (current == null)
            {
                return;
            }
            // ApplyPlan replaces the local state, then the grid is rebound and the plan is marked
            // clean with the reloaded date and name.
            ApplyPlan(current);
            BindGrid();
            MarkClean(current.ServiceDate, current.ServiceName);
            // If the live line no longer exists in the reloaded plan, the presenter is blanked
            // instead of showing whatever now sits at the old row. When nothing was on air
            // (oldInstance is -1), the presenter still gets the reloaded lines with none live.
            int liveIndex = liveId > 0 ? _items.FindIndex(item => item.ItemId == liveId) : -1;
            if (oldInstance >= 0 && liveIndex < 0)
            {
                PublishPresenter(-1, 0, true);
            }
            else
            {
                PublishPresenter(liveIndex, oldSlide, false);
            }
            _status.Text = Strings.Get("Worship_PlanNewer");
        }

        /// <summary>
        /// Polls the shared plan every 20 seconds with a WinForms timer, so CheckRemotePlan starts
        /// on the UI thread. This runs at most once while _sharedWatchStarted is true, and it also
        /// queues assets straight away.
        /// </summary>
        private void StartSharedWatch()
        {
            if (_sharedWatchStarted || _sample || IsDisposed)
            {
                return;
            }
            _sharedWatchStarted = true;
            _planWatch = new System.Windows.Forms.Timer { Interval = 20000 };
            _planWatch.Tick += (sender, args) => CheckRemotePlan();
            _planWatch.Start();
            QueuePlanAssets();
        }

        /// <summary>
        /// Disposes the poll timer, every edited-file watcher and every pending debounce timer.
        /// Watchers have events switched off before disposal. The dictionaries are cleared so the
        /// same paths can be watched again later.
        /// </summary>
        private void StopSharedWatch()
        {
            if (_planWatch != null)
            {
                _planWatch.Stop();
                _planWatch.Dispose();
                _planWatch = null;
            }
            foreach (FileSystemWatcher watcher in _editedFiles.Values)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            _editedFiles.Clear();
            foreach (System.Windows.Forms.Timer timer in _editTimers.Values)
            {
                timer.Stop();
                timer.Dispose();
            }
            _editTimers.Clear();
        }

        /// <summary>
        /// Reads the remote revision on the thread pool. planId and the local revision are captured
        /// now, so the answer can be checked against the plan as it was.
        /// </summary>
        private void CheckRemotePlan()
        {
            if (_sample || _askingPlanConflict || _plan.PlanId <= 0 || IsDisposed)
            {
                return;
            }
            int planId = _plan.PlanId;
            int local = _plan.Revision;
            Task.Run(() => WorshipPlannerDatabase.Instance.RevisionOf(planId)).ContinueWith(task =>
            {
                // A faulted read is ignored, and the next tick tries again.
                if (IsDisposed || task.IsFaulted)
                {
                    return;
                }
                int remote = task.Result;
                // BeginInvoke throws InvalidOperationException when the window handle is gone, so
                // that case is swallowed.
                try { BeginInvoke(new Action(() => ApplyRemoteRevision(planId, local, remote))); }
                catch (InvalidOperationException) { }
            });
        }

        private void ApplyRemoteRevision(int planId, int localSeen, int remote)
        {
            // The result is dropped if the plan was switched or its revision changed while the
            // read was running, for example after a save.
            if (IsDisposed || _plan.PlanId != planId || _plan.Revision != localSeen)
            {
                return;
            }
            // Decide gets the local and remote revisions and whether there are unsaved edits.
            // "reload" reloads quietly, "ask" prompts, and any other answer does nothing.
            string decision = PlanRevisionChoice.Decide(localSeen, remote, HasUnsavedPlan());
            if (decision == "reload")
            {
                ReloadSharedPlan();
            }
            else if (decision == "ask")
            {
                _status.Text = Strings.Get("Worship_PlanNewer");
                AskSharedConflict();
            }
        }

        /// <summary>
        /// Queues the file asset and the background asset for every row, then the series picture.
        /// </summary>
        private void QueuePlanAssets()
        {
            if (_sample || IsDisposed)
            {
                return;
            }
            for (int index = 0; index < _items.Count; index++)
            {
                QueueItemAsset(index, false);
                QueueItemAsset(index, true);
            }
            QueueSeriesPicture();
        }

        private void QueueSeriesPicture()
        {
            if (_sample || IsDisposed)
            {
                return;
            }
            // The picture is read from the plan's series JSON, and SeriesPictureReady decides
            // whether a download is needed.
            SeriesPicture picture = SeriesPicture.Read(_plan.SeriesJson);
            var decision = SeriesPictureReady(picture);
            if (!decision.Download)
            {
                return;
            }
            RequestSeriesDownload(picture);
        }

        /// <summary>
        /// Either fetches a recorded asset or publishes a local file. A row whose asset has a hash
        /// is downloaded if no local copy can be opened. A row without a hash publishes its
        /// existing local file.
        /// </summary>
        private void QueueItemAsset(int index, bool background)
        {
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            WorshipPlanItem item = _items[index];
            PlanAssetRef asset = background
                ? PlanAssetIdentity.ReadBackground(item.ItemJson)
                : PlanAssetIdentity.ReadFile(item.ItemJson);
            string localPath = background ? BackgroundFile(item) : FileOf(item);
            // Only the main file, not the background, falls back to a deck file matched to the
            // row.
            if (!background && (localPath.Length == 0 || !File.Exists(localPath)))
            {
                string matchedDeck = DeckFileForItem(item);
                if (matchedDeck.Length > 0 && File.Exists(matchedDeck))
                {
                    localPath = matchedDeck;
                }
            }
            if (asset.Sha256.Length == 64)
            {
                if (PlanAssetTransfer.OpenPath(asset, localPath).Length > 0)
                {
                    return;
                }
                // A missing recorded copy must not wait for another plan edit to return.
                NoteAsset(Strings.Get("Worship_AssetDownloading"), asset.FileName);
                int captured = index;
                PlanAssetTransfer.EnsureLocal(asset,
                    notice => OnAssetReady(captured, notice, background));
                return;
            }
            if (localPath.Length == 0 || !File.Exists(localPath))
            {
                return;
            }
            // The line key, ItemId, plan id and revision are captured before the upload, so the
            // completion can find the row again and detect changes made since.
            NoteAsset(Strings.Get("Worship_AssetSaving"), Path.GetFileName(localPath));
            string lineKey = RememberAssetLine(item);
            int itemId = item.ItemId;
            int planId = _plan.PlanId;
            int revision = _plan.Revision;
            PlanAssetTransfer.Publish(localPath, revision,
                notice => OnAssetStored(planId, lineKey, itemId, notice, background));
        }

        /// <summary>
        /// Returns the row's asset line key, creating one if needed. A new key is a GUID in "N"
        /// form, which is 32 lowercase hex digits with no hyphens. It is written into the in-memory
        /// JSON and is stored when the plan is next saved.
        /// </summary>
        private string RememberAssetLine(WorshipPlanItem item)
        {
            string lineKey = PlanAssetIdentity.LineKey(item.ItemJson);
            if (lineKey.Length > 0)
            {
                return lineKey;
            }
            lineKey = Guid.NewGuid().ToString("N");
            item.ItemJson = PlanAssetIdentity.WithLineKey(item.ItemJson, lineKey);
            return lineKey;
        }

        /// <summary>
        /// Picks the background in this order: the row's own "background" path if that file exists,
        /// then, for songs only, the background from the library song's slide style if it exists,
        /// and otherwise an empty string.
        /// </summary>
        private string BackgroundFile(WorshipPlanItem item)
        {
            string adapted = WorshipItemCapture.Get(item.ItemJson, "background");
            if (adapted.Length > 0 && File.Exists(adapted))
            {
                return adapted;
            }
            if (WorshipItemKinds.Normalize(item.Kind) != "song")
            {
                return string.Empty;
            }
            string look = LibrarySongFor(item)?.SlideStyle ?? string.Empty;
            string background = WorshipSlideLook.Parse(look).Background;
            return background.Length > 0 && File.Exists(background) ? background : string.Empty;
        }

        /// <summary>
        /// The upload completion may arrive on another thread. It is moved to the UI thread, and a
        /// lost window handle is ignored.
        /// </summary>
        private void OnAssetStored(int planId, string lineKey, int capturedItemId,
            PlanAssetNotice notice, bool background)
        {
            if (IsDisposed)
            {
                return;
            }
            try { BeginInvoke(new Action(() => ApplyStoredAsset(planId, lineKey,
                capturedItemId, notice, background))); }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Applies a finished upload to the row it came from, after several checks: the upload
        /// succeeded, the same plan is still open, no newer publish has been recorded, and the
        /// bytes match the captured hash. Only then is the row patched in the database.
        /// </summary>
        private void ApplyStoredAsset(int planId, string lineKey, int capturedItemId,
            PlanAssetNotice notice, bool background)
        {
            if (IsDisposed)
            {
                return;
            }
            if (!notice.Ready || _plan.PlanId != planId)
            {
                NoteAsset(Strings.Get("Worship_AssetFailed"), notice.FileName);
                return;
            }
            // The current database revision is read again here, so PlanAssetAttach can spot a plan
            // changed elsewhere since the upload started.
            int latest = WorshipPlannerDatabase.Instance.RevisionOf(planId);
            // A snapshot of ItemId and JSON for every row is passed to Decide.
            List<PlanAssetLine> lines = new List<PlanAssetLine>(_items.Count);
            foreach (WorshipPlanItem item in _items)
            {
                lines.Add(new PlanAssetLine { ItemId = item.ItemId, ItemJson = item.ItemJson ?? string.Empty });
            }
            // The completion can arrive after the planner has switched plans. Never edit a
            // different visible plan merely because it has a similar row number.
            WorshipPlanItem localItem = ItemForAsset(lineKey, capturedItemId);
            // If no row matches, null JSON is read, and whatever the reader returns for a missing
            // publish is used.
            int completedSequence = PlanAssetIdentity.ReadPublishSequence(localItem?.ItemJson, background);
            string completedSession = PlanAssetIdentity.ReadPublishSession(localItem?.ItemJson, background);
            if (PlanAssetPublishOrder.Keeps(completedSession, completedSequence,
                notice.Session, notice.Sequence))
            {
                // A newer asset publish is already visible, so this result belongs to an older file.
                return;
            }
            // When a sequenced upload's stored hash differs from the hash the asset was captured
            // with, the result is rejected and nothing is attached.
            if (notice.Sequence > 0 && !string.Equals(notice.Asset.Sha256, notice.Sha256, StringComparison.Ordinal))
            {
                NoteAsset(Strings.Get("Worship_AssetFailed"), notice.FileName);
                SimpleFileLogger.LogWarning("A worship plan upload finished with bytes that are not the captured file. Plan " + planId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            PlanAssetAttachDecision attachment = PlanAssetAttach.Decide(lines, lineKey, capturedItemId, _plan.Revision, latest, notice.Asset, background, notice.Ready);
            // Stamping the publish sequence and session, plus the source ticks and revision for
            // files, lets Keeps recognize older completions that arrive later.
            if (attachment.Kind == PlanAssetAttachKind.Attach && localItem != null && notice.Sequence > 0)
            {
                string stampedJson = attachment.ItemJson;
                if (!background)
                {
                    stampedJson = PlanAssetIdentity.WithSource(
                        stampedJson, notice.SourceTicks, notice.Revision);
                }
                stampedJson = PlanAssetIdentity.WithPublishSequence(
                    stampedJson, notice.Sequence, background, notice.Session);
                attachment = new PlanAssetAttachDecision(attachment.Kind, attachment.ItemId, stampedJson, attachment.ExpectedRevision);
            }
            // The in-memory row takes the decided JSON for every outcome except MissingLine, even
            // when the database patch below fails.
            if (localItem != null && attachment.ItemJson.Length > 0 && attachment.Kind != PlanAssetAttachKind.MissingLine)
            {
                localItem.ItemJson = attachment.ItemJson;
            }
            if (attachment.Kind == PlanAssetAttachKind.Attach)
            {
                int saved; bool conflict;
                // The patch succeeds only if the database is still at the expected revision. On
                // success, _plan.Revision follows the stored revision.
                if (WorshipPlannerDatabase.Instance.TryPatchItem(planId, attachment.ItemId, attachment.ItemJson, attachment.ExpectedRevision, out saved, out conflict))
                {
                    _plan.Revision = saved;
                    NoteAsset(Strings.Get("Worship_AssetReady"), notice.FileName);
                    ShowAssetLine(localItem);
                    return;
                }
                if (conflict)
                {
                    NoteAsset(Strings.Get("Worship_PlanNewer"), notice.FileName);
                    ShowAssetLine(localItem);
                    return;
                }
            }
            else if (attachment.Kind == PlanAssetAttachKind.RemoteConflict)
            {
                NoteAsset(Strings.Get("Worship_PlanNewer"), notice.FileName);
                ShowAssetLine(localItem);
                return;
            }
            // This is reached when an attach fails without a conflict, or when Decide returns any
            // other kind.
            NoteAsset(Strings.Get("Worship_AssetFailed"), notice.FileName);
            ShowAssetLine(localItem);
            SimpleFileLogger.LogWarning("A worship plan file was stored and its line was not updated. Plan " + planId.ToString(System.Globalization.CultureInfo.InvariantCulture) + " line " + (lineKey ?? string.Empty));
        }

        /// <summary>
        /// Finds a row first by line key and then by ItemId. Keys are trimmed and lowercased, then
        /// compared by ordinal comparison with the stored key, which matches the lowercase GUIDs
        /// RememberAssetLine writes. An id of 0 or less only allows a key match.
        /// </summary>
        private WorshipPlanItem ItemForAsset(string lineKey, int capturedItemId)
        {
            if (PlanAssetIdentity.IsLineKey(lineKey))
            {
                string wanted = lineKey.Trim().ToLowerInvariant();
                foreach (WorshipPlanItem item in _items)
                {
                    if (string.Equals(PlanAssetIdentity.LineKey(item.ItemJson), wanted, StringComparison.Ordinal))
                    {
                        return item;
                    }
                }
            }
            if (capturedItemId <= 0)
            {
                return null;
            }
            foreach (WorshipPlanItem item in _items)
            {
                if (item.ItemId == capturedItemId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The row is found by reference. If it has been removed, nothing is refreshed.
        /// </summary>
        private void ShowAssetLine(WorshipPlanItem item)
        {
            if (item == null)
            {
                return;
            }
            BindGrid();
            int index = _items.IndexOf(item);
            if (index >= 0)
            {
                RefreshPresenter(index);
            }
        }

        /// <summary>
        /// Reports a finished download on the UI thread. On success, the grid is rebound and the
        /// presenter line at the row number captured at request time is refreshed.
        /// </summary>
        private void OnAssetReady(int index, PlanAssetNotice notice, bool background)
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                BeginInvoke(new Action(() =>
                {
                    if (!notice.Ready)
                    {
                        NoteAsset(Strings.Get("Worship_AssetDownloadFailed"), notice.FileName);
                        return;
                    }
                    NoteAsset(Strings.Get("Worship_AssetDownloadReady"), notice.FileName);
                    if (index >= 0 && index < _items.Count)
                    {
                        BindGrid();
                        RefreshPresenter(index);
                    }
                }));
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// The format string receives the file name as its single argument. A blank name is
        /// replaced by a localized label.
        /// </summary>
        private void NoteAsset(string format, string fileName)
        {
            string safe = string.IsNullOrWhiteSpace(fileName) ? Strings.Get("Worship_CardEdit") : fileName;
            _status.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, format, safe);
        }

        /// <summary>
        /// Watches one file, with one watcher per full path, for name, size and write changes.
        /// Created is handled as well as Changed, so saves that replace the file are also caught.
        /// The events arrive off the UI thread and go through DebounceEditedFile.
        /// </summary>
        private void WatchEditedFile(string path, string lineKey, bool background)
        {
            if (path.Length == 0 || !File.Exists(path) || _editedFiles.ContainsKey(path))
            {
                return;
            }
            string directory = Path.GetDirectoryName(path);
            string fileName = Path.GetFileName(path);
            if (string.IsNullOrEmpty(directory) || fileName.Length == 0)
            {
                return;
            }
            // The watcher looks at the file's folder with a filter of exactly that file name.
            FileSystemWatcher watcher = new FileSystemWatcher(directory, fileName);
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;
            string capturedKey = lineKey;
            bool capturedBackground = background;
            watcher.Changed += (sender, args) => DebounceEditedFile(path, capturedKey, capturedBackground);
            watcher.Created += (sender, args) => DebounceEditedFile(path, capturedKey, capturedBackground);
            watcher.EnableRaisingEvents = true;
            _editedFiles[path] = watcher;
        }

        /// <summary>
        /// Collects a burst of file events into one publish. Each event restarts a 1.5 second
        /// timer. For example, events at 0, 0.4 and 1.0 seconds lead to a single publish about 2.5
        /// seconds after the first.
        /// </summary>
        private void DebounceEditedFile(string path, string lineKey, bool background)
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                BeginInvoke(new Action(() =>
                {
                    if (_editTimers.TryGetValue(path, out System.Windows.Forms.Timer running))
                    {
                        running.Stop();
                        running.Start();
                        return;
                    }
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 1500 };
                    timer.Tick += (sender, args) =>
                    {
                        // The timer removes and disposes itself before publishing, so the next
                        // edit starts a new debounce.
                        timer.Stop();
                        _editTimers.Remove(path);
                        timer.Dispose();
                        PublishEditedFile(path, lineKey, background);
                    };
                    _editTimers[path] = timer;
                    timer.Start();
                }));
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Publishes an edited file against the current revision. Main files are stamped with that
        /// revision first. The row is found by line key only, and the item id is 0 if no row has
        /// that key.
        /// </summary>
        private void PublishEditedFile(string path, string lineKey, bool background)
        {
            if (IsDisposed || !File.Exists(path))
            {
                return;
            }
            NoteAsset(Strings.Get("Worship_AssetSaving"), Path.GetFileName(path));
            if (!background)
            {
                PlanAssetEditStamp.Write(path, _plan.Revision);
            }
            int planId = _plan.PlanId;
            int baseRevision = _plan.Revision;
            WorshipPlanItem item = ItemForAsset(lineKey, 0);
            int itemId = item == null ? 0 : item.ItemId;
            PlanAssetTransfer.Publish(path, baseRevision,
                notice => OnAssetStored(planId, lineKey, itemId, notice, background));
        }

        /// <summary>
        /// Returns the CopyItem copy with its JSON pointed at local copies that can be opened, for
        /// previews. The file path and Video.Reference change only when the opened path differs
        /// from FileOf. The background changes only when the recorded local background is missing.
        /// </summary>
        private WorshipPlanItem ForPreview(WorshipPlanItem item)
        {
            WorshipPlanItem copy = CopyItem(item);
            string updatedJson = copy.ItemJson ?? string.Empty;
            PlanAssetRef file = PlanAssetIdentity.ReadFile(updatedJson);
            string fileLocal = FileOf(copy);
            string openedFile = PlanAssetTransfer.OpenPath(file, fileLocal);
            if (openedFile.Length > 0 && !string.Equals(openedFile, fileLocal, StringComparison.OrdinalIgnoreCase))
            {
                updatedJson = PutJson(updatedJson, "file", openedFile);
                if (copy.Video != null) { copy.Video.Reference = openedFile; }
            }
            PlanAssetRef look = PlanAssetIdentity.ReadBackground(updatedJson);
            string lookLocal = WorshipItemCapture.Get(updatedJson, "background");
            string openedLook = PlanAssetTransfer.OpenPath(look, lookLocal);
            if (openedLook.Length > 0)
            {
                if (lookLocal.Length == 0 || !File.Exists(lookLocal))
                {
                    updatedJson = PutJson(updatedJson, "background", openedLook);
                }
            }
            copy.ItemJson = updatedJson;
            return copy;
        }
    }
}
