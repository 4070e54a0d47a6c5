/*
 * Handles the worship planner's song editing, plan snapshots and sending a service package.
 * SendPresentationFolder fetches a church key over HTTP using the account's bearer key. It then
 * snapshots the form with CurrentPlan, turns the items into numbered package entries and passes
 * folder, manifest and key to PresentationPackageClient. Adding and editing songs open
 * FormWorshipSong modally, copy its service fields back through ApplyOpenedSong and reload the
 * library list. BindGrid is the shared redraw: it repairs titles, renumbers SortOrder from 1,
 * clamps _selected and redraws the order, week board and note boxes. Several handlers show a
 * screenshot dialog instead of doing real work when _sample is set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Speech.Synthesis;
using System.Net.Http;
using System.Drawing;
using System.Security.Cryptography;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using LorleVel.HostedDb;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        /// <summary>
        /// Being async void, it catches every exception itself, because an exception escaping an
        /// async void method is raised on the UI thread's context and would not reach any caller.
        /// </summary>
        private async void SignupPackagesFromPlanner()
        {
            try
            {
                // The tuple's first element is discarded, so only the message key and detail
                // decide what the user sees. The church and email values may be null when their
                // controls are null.
                var (_, messageKey, detail) = await PresentationPackagesSignup.RunAsync(
                    _packageChurch?.Text,
                    _packageEmail?.Text,
                    "https://packages.example",
                    CancellationToken.None).ConfigureAwait(true);

                // With an empty detail the looked-up text is shown as is. Otherwise that text is
                // used as a composite format, with detail as its only argument.
                Notice(detail.Length == 0
                    ? Strings.Get(messageKey)
                    : string.Format(CultureInfo.CurrentCulture, Strings.Get(messageKey), detail));
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                // The filter sends cancellations, including TaskCanceledException, to the timeout
                // message. Any other exception falls through to the general failure below.
                SimpleFileLogger.LogError("Presentation packages signup timed out.", ex);
                Notice(Strings.Get("PresPc_RegisterTimeout"));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Presentation packages signup did not finish.", ex);
                Notice(Strings.Get("PresPc_SignupFailed"));
            }
        }

        private async void SendPresentationNow()
        {
            // The folder path is built from the trimmed output folder, the date part of the
            // service date and the trimmed service name. If any of these differs from when the
            // folder was built, the path will not match.
            string folder = WorshipServiceFolder.PathFor(_output.Text.Trim(), ServiceDay(), _service.Text.Trim());
            // Nothing is sent when the folder is absent; the user gets a notice instead.
            if (!Directory.Exists(folder))
            {
                Notice(Strings.Get("Worship_SendNoFolder"));
                return;
            }

            // ConfigureAwait(true) keeps the continuation on the UI thread, which
            // SendPresentationFolder needs because it writes to _status and other controls.
            await SendPresentationFolder(folder).ConfigureAwait(true);
        }

        /// <summary>
        /// Sends the folder as a package in a fixed sequence: account check, church-key request,
        /// plan snapshot, manifest, upload, then the sent record and status. Each failing step
        /// shows the same send-failed notice except a missing account, which has its own notice.
        /// Any exception, including bad JSON, a missing churchKey property or invalid base64, ends
        /// in the catch at the bottom.
        /// </summary>
        private async Task SendPresentationFolder(string folder)
        {
            // The working status goes up before any network call, so the user sees it while the
            // awaits run.
            _status.Text = Strings.Get("Worship_SendWorking");
            _status.BackColor = Color.FromArgb(255, 210, 63);
            _status.ForeColor = Color.Black;
            _status.BringToFront();

            try
            {
                if (!PresentationPackageAccess.TryGet(out PresentationPackageAccount account))
                {
                    Notice(Strings.Get("PresPc_NotHosted"));
                    return;
                }

                // The 20-second timeout applies only to the key request made on this client. The
                // upload receives the base URL and key directly, not this client.
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                {
                    // The trailing slash matters: without it, relative URI resolution replaces the
                    // base's last path segment. A base ending in a segment such as api would then
                    // lose that segment in front of v1.
                    http.BaseAddress = new Uri(account.ServiceBaseUrl.TrimEnd('/') + "/");
                    http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", account.ApiKey);

                    using (HttpResponseMessage keyResponse = await http.GetAsync("v1/packages/church-key").ConfigureAwait(true))
                    {
                        if (!keyResponse.IsSuccessStatusCode)
                        {
                            Notice(Strings.Get("Worship_SendFailed"));
                            return;
                        }

                        string keyJson = await keyResponse.Content.ReadAsStringAsync().ConfigureAwait(true);
                        using (JsonDocument keyDocument = JsonDocument.Parse(keyJson))
                        {
                            // A null churchKey value becomes an empty string before decoding. A
                            // missing property makes GetProperty throw into the outer catch.
                            byte[] churchKey = Convert.FromBase64String(
                                keyDocument.RootElement.GetProperty("churchKey").GetString() ?? string.Empty);

                            // CurrentPlan first writes the selected row's note and time into
                            // _items, so the snapshot includes text still sitting in the boxes.
                            WorshipPlan plan = CurrentPlan();
                            WorshipPlannerSettings settings = WorshipPlannerSettings.Load(null);
                            var packageItems = new List<ServicePackageItem>();
                            // Package order is a fresh count from 1 in SortOrder order. For
                            // example, rows with SortOrder 3, 1, 2 become packages 1, 2, 3 in the
                            // order 1, 2, 3, so gaps in SortOrder never reach the manifest.
                            int order = 1;

                            foreach (WorshipPlanItem item in plan.Items.OrderBy(row => row.SortOrder))
                            {
                                var packageItem = new ServicePackageItem
                                {
                                    Order = order++,
                                    Kind = item.Kind ?? string.Empty,
                                    Title = item.Title ?? string.Empty,
                                    Route = PresentationProMethod.Canonical(PresentationPcFile.LoadSettings(null).BuildProMethod),
                                    VideoJson = WorshipVideo.ToJson(item.Video),
                                    ItemJson = item.ItemJson ?? string.Empty,
                                    GeneratedDeckId = item.GeneratedDeckId,
                                    DurationSeconds = item.DurationSeconds
                                };

                                // The kind test ignores case, so Video and video both pack the
                                // file into the folder before the upload reads it.
                                if (string.Equals(item.Kind, "video", StringComparison.OrdinalIgnoreCase))
                                {
                                    PackVideoFile(folder, item, settings);
                                }

                                packageItems.Add(packageItem);
                            }

                            // The start time comes from the plan date together with the items'
                            // start times.
                            DateTime start = PresentationManifestBuilder.StartLocal(plan.ServiceDate, plan.Items.Select(item => item.StartTime));
                            // The sender falls back to the Windows user name when there is no
                            // current user context or its user name is null.
                            string sender = UserContext.Current?.Username ?? Environment.UserName;

                            ServicePackageManifest manifest = PresentationManifestBuilder.Create(
                                plan.ServiceDate,
                                plan.ServiceName,
                                start,
                                packageItems,
                                sender,
                                PresentationProMethod.Canonical(PresentationPcFile.LoadSettings(null).BuildProMethod),
                                Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty,
                                DateTime.UtcNow);
                            manifest.PlanId = plan.PlanId;
                            manifest.UploadVideos = settings.UploadVideosWithPackage;
                            // A cap of zero or less means 500 MB. The 1024L factors make the
                            // product a long, so 500 gives 524,288,000 bytes. A cap of 3000 gives
                            // 3,145,728,000, which would overflow an int.
                            manifest.VideoCapBytes = (settings.VideoUploadCapMb > 0 ? settings.VideoUploadCapMb : 500) * 1024L * 1024L;

                            var (packageId, error) = await PresentationPackageClient.UploadAsync(
                                account.ServiceBaseUrl,
                                account.ApiKey,
                                churchKey,
                                folder,
                                manifest,
                                CancellationToken.None).ConfigureAwait(true);

                            // An empty package id is the failure signal. The error text goes only
                            // to the log; the user sees the generic notice.
                            if (packageId.Length == 0)
                            {
                                SimpleFileLogger.LogWarning("The service package was not sent. " + error, null);
                                Notice(Strings.Get("Worship_SendFailed"));
                                return;
                            }

                            // The local send time is recorded for this date and service, shown in
                            // the status line, and then the week board is redrawn.
                            DateTime sentAt = DateTime.Now;
                            PresentationSentLog.Remember(plan.ServiceDate, plan.ServiceName, sentAt);
                            _status.Text = PresentationSentLine.Text(sentAt);
                            _status.BackColor = Color.FromArgb(255, 210, 63);
                            _status.ForeColor = Color.Black;
                            FillWeek();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The service package was not sent.", ex);
                Notice(Strings.Get("Worship_SendFailed"));
            }
        }

        /// <summary>
        /// Puts a short line in the status box and a longer tooltip made of up to three parts,
        /// separated by a blank line. The parts are the trimmed message, the missing-items tip and
        /// the general tip.
        /// </summary>
        private void ShowBuildStatus(WorshipBuildOutcome outcome)
        {
            _status.Text = WorshipBuildNotice.Line(outcome.Message, outcome.Missing.Count);
            string missingTip = WorshipBuildNotice.Tip(outcome.Missing);
            string generalTip = Strings.Get("Worship_BuildResult_ToolTip");

            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(outcome.Message))
            {
                parts.Add(outcome.Message.Trim());
            }
            if (missingTip.Length > 0)
            {
                parts.Add(missingTip);
            }
            // The general tip is left out when it is blank or when the lookup returned the key
            // name itself.
            if (!string.IsNullOrWhiteSpace(generalTip) && generalTip != "Worship_BuildResult_ToolTip")
            {
                parts.Add(generalTip);
            }

            LorleVelToolTips.SetWords(_status, string.Join(Environment.NewLine + Environment.NewLine, parts), true);
        }

        private void OpenSongs()
        {
            if (_sample)
            {
                FormWorshipSongs.ShowForScreenshot(this);
                return;
            }

            // The song list is reloaded after the dialog closes, because the dialog may have
            // changed the library.
            FormWorshipSongs.ShowSongs(this);
            ReloadLibrarySongs();
        }

        /// <summary>
        /// Inserts a new song row at the given position after the editor returns OK.
        /// fromPlannerBoxes pre-fills note, time and duration from the planner boxes.
        /// persistStructure decides whether the new structure is stored through PersistStructure.
        /// </summary>
        private void AddSongAt(int at, bool fromPlannerBoxes, bool persistStructure)
        {
            if (_sample)
            {
                FormWorshipSong.ShowForScreenshot(this);
                return;
            }

            // The position is clamped to the range 0 to _items.Count. For example, -3 becomes 0,
            // and 9 with 5 items becomes 5, which appends.
            int insertAt = Math.Max(0, Math.Min(at, _items.Count));
            // The on-air index and slide are captured before the modal dialog so the position from
            // before the insert can be passed on afterwards.
            int onAirIndex = FormPresenterService.OnAirIndex;
            int onAirSlide = FormPresenterService.OnAirSlide;
            var song = new WorshipSong();
            // The new row starts as a placeholder with an empty slot title and key. Note, time and
            // duration come from the planner boxes only when fromPlannerBoxes is set, otherwise
            // they are empty, null and 0.
            var service = new PlanSongService
            {
                SlotTitle = string.Empty,
                Placeholder = true,
                Note = fromPlannerBoxes ? _note.Text.Trim() : string.Empty,
                StartTime = fromPlannerBoxes ? TypedTime() : null,
                DurationSeconds = fromPlannerBoxes ? ReadDurationBox() : 0,
                SongKey = string.Empty
            };

            using (var editor = new FormWorshipSong(
                song,
                _librarySongs,
                service,
                LoadFieldArrangements,
                OpenSongSelectForEditor,
                LibrarySongCatalog.Read(_items),
                ServiceDay()))
            {
                // Each time the editor is shown, its bounds are recomputed from the order screen
                // and the working area of the screen it opened on.
                editor.Shown += (_, _) => editor.Bounds = WorshipSongDialogPlace.ClearOf(OrderScreen(), OrderScreen(), Screen.FromControl(editor).WorkingArea, editor.Size);
                DialogResult result = OwnedDialog.ShowDialogInFront(ActionForm, editor);
                // Removal from the library is checked before the dialog result, so a removal never
                // inserts a row, whatever button closed the dialog.
                if (editor.RemovedFromLibrary)
                {
                    ReloadLibrarySongs();
                    BindGrid();
                    return;
                }

                // On cancel, the library is reloaded only when the editor reports that it changed.
                if (result != DialogResult.OK)
                {
                    if (editor.LibraryChanged)
                    {
                        ReloadLibrarySongs();
                    }
                    return;
                }

                var item = new WorshipPlanItem { Kind = "song", Title = string.Empty };
                // A new row has no earlier title, so an empty previous title is passed to
                // ApplyOpenedSong.
                ApplyOpenedSong(item, editor, string.Empty, WorshipSlideLook.Parse(song.SlideStyle));
                _insertAt = insertAt;
                PlaceItem(item);
                ReloadLibrarySongs();
                if (persistStructure)
                {
                    // The pre-dialog on-air position is passed through
                    // PresenterPlanEdit.AfterInsert together with the current selection.
                    PersistStructure(PresenterPlanEdit.AfterInsert(onAirIndex, _selected), onAirSlide, false);
                }
            }
        }

        /// <summary>
        /// Copies the editor's note, start time, duration and arrangement onto the row every time.
        /// The song link (id, CcliNumber, key, title) changes only when the editor linked a song
        /// with an id above 0. The background is written only when the edited look differs from the
        /// one captured at opening, so an unchanged look leaves the row's own background alone.
        /// </summary>
        private static void ApplyOpenedSong(WorshipPlanItem item, FormWorshipSong form, string previousTitle, WorshipSlideLook openedBackground)
        {
            item.Note = form.ServiceNote;
            item.StartTime = form.ServiceStart;
            item.DurationSeconds = form.ServiceSeconds;
            item.ArrangementId = form.ServiceArrangement;
            if (form.LinkedSongId > 0)
            {
                item.SongId = form.LinkedSongId;
                item.CcliNumber = form.LinkedCcli;
                item.SongKey = form.ServiceKey;
                item.Title = PlanSongTitle.AfterSongChange(item.Title, previousTitle, form.LinkedTitle);
            }
            if (!WorshipSlideBackground.SameBackground(openedBackground, form.EditedLook))
            {
                WorshipSlideBackground.ApplyEditorBackground(item, form.EditedLook);
            }
        }

        /// <summary>
        /// Opens the song editor for an existing row. An index outside the list does nothing. A row
        /// with no library song is opened as a placeholder.
        /// </summary>
        private void EditSong(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            if (_sample)
            {
                FormWorshipSong.ShowForScreenshot(this);
                return;
            }

            WorshipPlanItem item = _items[index];
            WorshipSong librarySong = LibrarySongFor(item);
            // The library title is kept so ApplyOpenedSong can tell a title the user typed from
            // one copied from the old song.
            string previousTitle = librarySong?.Title ?? string.Empty;
            bool placeholder = librarySong == null;
            WorshipSong song = SongEditorSong.Open(librarySong, item.SongKey, item.CcliNumber);
            var service = new PlanSongService
            {
                SlotTitle = item.Title ?? string.Empty,
                Placeholder = placeholder,
                ArrangementId = item.ArrangementId,
                Note = item.Note ?? string.Empty,
                StartTime = item.StartTime,
                DurationSeconds = item.DurationSeconds,
                SongKey = item.SongKey ?? string.Empty
            };
            // The look is captured before editing so ApplyOpenedSong can compare it with the
            // edited look.
            WorshipSlideLook openedLook = WorshipSlideLook.Parse(song.SlideStyle);

            using (var editor = new FormWorshipSong(
                song,
                _librarySongs,
                service,
                LoadFieldArrangements,
                OpenSongSelectForEditor,
                LibrarySongCatalog.Read(_items),
                ServiceDay()))
            {
                editor.Shown += (_, _) => editor.Bounds = WorshipSongDialogPlace.ClearOf(OrderScreen(), OrderScreen(), Screen.FromControl(editor).WorkingArea, editor.Size);
                DialogResult result = OwnedDialog.ShowDialogInFront(ActionForm, editor);
                // After a library removal the plan row itself is kept. The status names the row's
                // own title, or the old library title when the row's title is blank.
                if (editor.RemovedFromLibrary)
                {
                    ReloadLibrarySongs();
                    BindGrid();
                    string shownTitle = (item.Title ?? string.Empty).Trim();
                    if (shownTitle.Length == 0)
                    {
                        shownTitle = previousTitle;
                    }
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongRemovedKept"), shownTitle);
                    SimpleFileLogger.LogInfo("The plan line keeps the removed song so a past service still has its words. song_id=" + item.SongId.ToString(CultureInfo.InvariantCulture));
                    return;
                }

                if (result != DialogResult.OK)
                {
                    if (editor.LibraryChanged)
                    {
                        ReloadLibrarySongs();
                    }
                    return;
                }

                // RememberList runs before ApplyOpenedSong changes the row.
                RememberList();
                ApplyOpenedSong(item, editor, previousTitle, openedLook);
                ReloadLibrarySongs();
                BindGrid();
                // The second argument is false when the dialog owner is a FormPresenterService,
                // and true for any other owner.
                PersistLine(index, !(ActionForm is FormPresenterService));
                ScheduleLyricFetch();
            }
        }

        /// <summary>
        /// Finds the plan row behind a preview and opens it in the song editor. A PlanIndex that
        /// points at a song row is used directly. Otherwise the first song row matching by SongId,
        /// then CcliNumber, then title (ignoring case) is used. No match does nothing.
        /// </summary>
        internal void EditLyricsForPreview(WorshipPreviewModel model)
        {
            if (IsDisposed || model == null)
            {
                return;
            }

            if (model.PlanIndex >= 0 && model.PlanIndex < _items.Count && WorshipItemKinds.Normalize(_items[model.PlanIndex].Kind) == "song")
            {
                EditSong(model.PlanIndex);
                return;
            }

            int found = -1;
            // The three tests run per row, so the earliest row matching any of them wins. For
            // example, if row 0 has the preview's title and row 3 has its SongId, row 0 is opened.
            for (int i = 0; i < _items.Count; i++)
            {
                WorshipPlanItem item = _items[i];
                if (WorshipItemKinds.Normalize(item.Kind) != "song")
                {
                    continue;
                }
                if (model.SongId > 0 && item.SongId == model.SongId)
                {
                    found = i;
                    break;
                }
                string ccli = (item.CcliNumber ?? string.Empty).Trim();
                if (model.Ccli.Length > 0 && string.Equals(ccli, model.Ccli, StringComparison.Ordinal))
                {
                    found = i;
                    break;
                }
                if (model.Title.Length > 0 && string.Equals(CardTitle(item), model.Title.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    found = i;
                    break;
                }
            }

            if (found >= 0)
            {
                EditSong(found);
            }
        }

        /// <summary>
        /// Clears _keptSongs as well as the library list. The _songs list box is refilled in the
        /// same order as _librarySongs, so list index and library index stay aligned.
        /// </summary>
        private void ReloadLibrarySongs()
        {
            _librarySongs.Clear();
            _keptSongs.Clear();
            _songs.Items.Clear();
            _librarySongs.AddRange(WorshipPlannerDatabase.Instance.ListSongs());
            foreach (WorshipSong song in _librarySongs)
            {
                _songs.Items.Add(SongCaption(song));
            }
        }

        private void OpenCcli()
        {
            if (_sample)
            {
                FormCcliReport.ShowForScreenshot(this);
                return;
            }

            FormCcliReport.ShowReport(this);
        }

        /// <summary>
        /// Checks and stores the library folder. Non-blank text must resolve to an existing folder
        /// and is then replaced by its full path. Blank text goes straight to the Check. The saved
        /// notice appears only when Check returns Ready and SaveLibraryFolder succeeds.
        /// </summary>
        private void SaveFolder()
        {
            if (PresentationFieldsLocked())
            {
                return;
            }

            string fullPath = LibraryFullPath(_library.Text);
            if (_library.Text.Trim().Length > 0)
            {
                if (fullPath.Length == 0 || !Directory.Exists(fullPath))
                {
                    // The message shows the normalized folder name, or the trimmed raw text when
                    // normalizing gives nothing.
                    string shown = WorshipLibraryFolder.Normalize(_library.Text);
                    if (shown.Length == 0)
                    {
                        shown = _library.Text.Trim();
                    }
                    SimpleFileLogger.LogWarning("The ProPresenter library folder does not exist: " + shown, null);
                    Notice(WorshipLibraryFolder.Message(WorshipLibraryFolderState.Missing, shown));
                    return;
                }
                _library.Text = fullPath;
            }

            WorshipLibraryFolderState state = WorshipLibraryFolder.Check(_library.Text);
            if (state != WorshipLibraryFolderState.Ready)
            {
                SimpleFileLogger.LogWarning("The ProPresenter library folder was not saved (" + state.ToString() + ").", null);
                Notice(WorshipLibraryFolder.Message(state));
                return;
            }

            if (!SaveLibraryFolder(true))
            {
                return;
            }

            ShowAutoBuildLabel();
            Notice(Strings.Get("Worship_FolderSaved"));
        }

        /// <summary>
        /// The dialog starts at the current folder text. Cancelling or choosing a blank path leaves
        /// the text and the stored folder unchanged.
        /// </summary>
        private void BrowseEasyLibrary()
        {
            if (PresentationFieldsLocked())
            {
                return;
            }

            using (var dialog = new FolderBrowserDialog
            {
                Description = Strings.Get("Worship_EasyLibraryBrowse"),
                UseDescriptionForTitle = true,
                SelectedPath = _easyLibrary.Text.Trim()
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK || string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    return;
                }

                _easyLibrary.Text = dialog.SelectedPath;
                SaveEasyLibrary();
            }
        }

        /// <summary>
        /// Returns null for a blank folder. Otherwise it returns one of three messages: the song
        /// count for a known format, a missing-file message for the MissingFile reason, or an
        /// unknown-format message for any other result.
        /// </summary>
        private static string EasyLibraryStatus(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                return null;
            }

            EasyWorshipLibraryInspection inspection = EasyWorshipLibrary.Inspect(folder);
            if (inspection.KnownFormat)
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_EasyLibraryOk"), inspection.SongCount);
            }
            if (inspection.Reason == "MissingFile")
            {
                return Strings.Get("Worship_EasyLibraryMissing");
            }
            return Strings.Get("Worship_EasyLibraryUnknown");
        }

        /// <summary>
        /// Saves the plan first, then locates the decks for the plan date from the configured
        /// folders and writes a schedule. The status text for the outcome is shown again as a
        /// notice.
        /// </summary>
        private void BuildEasySchedule()
        {
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_EasyScheduleSample");
                return;
            }
            if (PresentationFieldsLocked())
            {
                return;
            }

            try
            {
                SavePlan();
                string announcements = PowerPointFolder(settings => settings.PathToAnnouncementsPowerPoints);
                string prayer = PowerPointFolder(settings => settings.PathToPrayerRequestsPowerPoints);
                string sermon = PowerPointFolder(settings => settings.PathToSermonPowerPoints);
                string sermonNotes = PowerPointFolder(settings => settings.PathToSermonNotes);
                // The date comes from _plan after SavePlan, while the plan contents come from
                // CurrentPlan and the folders from the form's current settings.
                WorshipDecks decks = WorshipDeckLocator.Find(_plan.ServiceDate, announcements, prayer, sermon, SlideLibraryLayout.DefaultMediaRoot(), sermonNotes, null);
                WorshipPlannerSettings plannerSettings = ReadSettingsFromForm();
                EasyWorshipScheduleResult result = EasyWorshipScheduleBuilder.TryWrite(CurrentPlan(), decks, plannerSettings.EasyWorshipLibraryFolder, plannerSettings.OutputFolder, null);

                if (result.Outcome == EasyWorshipScheduleOutcome.WroteSchedule)
                {
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_EasyScheduleReady"), result.Path);
                }
                else if (result.Outcome == EasyWorshipScheduleOutcome.FormatUnknown)
                {
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_EasyScheduleUnknown"), result.Folder);
                }
                else
                {
                    // Any outcome other than the two named ones is reported with the fallback
                    // message for the result folder.
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_EasyScheduleFallback"), result.Folder);
                }

                Notice(_status.Text);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The EasyWorship schedule was not built.", ex);
                Notice(Strings.Get("Worship_BuildFailed"));
            }
        }

        /// <summary>
        /// Returns a snapshot of the form. RememberNote runs first so the selected row takes the
        /// note and time boxes. Every item is rebuilt as a new object with a deep-copied video, so
        /// later edits to _items rows do not change the snapshot's items.
        /// </summary>
        private WorshipPlan CurrentPlan()
        {
            RememberNote();
            return new WorshipPlan
            {
                PlanId = _plan.PlanId,
                ServiceDate = ServiceDay(),
                ServiceName = _service.Text.Trim(),
                Done = _done.Checked,
                CountCopies = _copies.Checked,
                CountStreaming = _streaming.Checked,
                CountOther = _other.Checked,
                Items = _items.Select(item => new WorshipPlanItem
                {
                    ItemId = item.ItemId,
                    SortOrder = item.SortOrder,
                    Kind = item.Kind,
                    Title = item.Title,
                    Note = item.Note,
                    SongId = item.SongId,
                    PersonId = item.PersonId,
                    Scripture = item.Scripture,
                    SongKey = item.SongKey,
                    ArrangementId = item.ArrangementId,
                    CcliNumber = item.CcliNumber,
                    StartTime = item.StartTime,
                    Video = item.Video?.Copy(true),
                    ItemJson = item.ItemJson,
                    GeneratedDeckId = item.GeneratedDeckId,
                    DurationSeconds = item.DurationSeconds
                }).ToList()
            };
        }

        /// <summary>
        /// Lets PlanSongTitle fix row titles, checking against both library and kept songs. The
        /// change is stored only when some title changed, outside sample mode, for a stored plan id
        /// above 0, and for a non-empty service name.
        /// </summary>
        private void RepairSwappedSongTitles()
        {
            bool repaired = false;
            var allSongs = new List<WorshipSong>(_librarySongs.Count + _keptSongs.Count);
            allSongs.AddRange(_librarySongs);
            allSongs.AddRange(_keptSongs);

            foreach (WorshipPlanItem item in _items)
            {
                WorshipSong song = LibrarySongFor(item);
                string oldTitle = (item.Title ?? string.Empty).Trim();
                if (PlanSongTitle.RepairItem(item, song, allSongs))
                {
                    repaired = true;
                    SimpleFileLogger.LogInfo("Replaced a plan line title left over from another song. song_id=" + (song?.SongId ?? item.SongId).ToString(CultureInfo.InvariantCulture) + " was=\"" + oldTitle + "\" title=\"" + (item.Title ?? string.Empty) + "\"");
                }
            }

            if (!repaired || _sample || _plan.PlanId <= 0)
            {
                return;
            }

            // When the shown state is ready, the stored date and name are the ones last shown
            // rather than whatever is typed now.
            string serviceName = _shownReady ? _shownService : _service.Text.Trim();
            if (serviceName.Length == 0)
            {
                return;
            }

            _plan.ServiceDate = _shownReady ? _shownDate : ServiceDay();
            _plan.ServiceName = serviceName;
            _plan.Done = _done.Checked;
            _plan.CountCopies = _copies.Checked;
            _plan.CountStreaming = _streaming.Checked;
            _plan.CountOther = _other.Checked;
            // A new list holding the same item objects, so the stored plan shares rows with the
            // form.
            _plan.Items = _items.ToList();

            try
            {
                // A false result is logged as skipped because a newer plan is stored, or as a
                // plain failure, depending on newerSaved.
                if (!WorshipPlannerDatabase.Instance.TrySavePlan(_plan, false, out bool newerSaved))
                {
                    SimpleFileLogger.LogWarning(newerSaved
                        ? "A repaired song title was not stored because a newer plan is already saved."
                        : "A repaired song title could not be stored.", null);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A repaired song title could not be stored.", ex);
            }
        }

        /// <summary>
        /// Runs in a fixed order: titles and speaker names are fixed before renumbering, SortOrder
        /// is set to 1, 2, 3 in list order, and the selection is clamped before drawing. Each
        /// drawing step has its own catch, so a failure in one is logged and the rest still run.
        /// </summary>
        private void BindGrid()
        {
            RepairSwappedSongTitles();
            UseFullSpeakerNames();

            int order = 1;
            foreach (WorshipPlanItem item in _items)
            {
                item.SortOrder = order++;
            }

            if (_selected >= _items.Count)
            {
                // An empty list leaves _selected at -1, which SelectedIndex treats as no
                // selection.
                _selected = _items.Count - 1;
            }

            // _rebinding is reset in finally, so it is cleared even when RefreshDecks throws.
            _rebinding = true;
            try
            {
                RefreshDecks();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not refresh the worship decks.", ex);
            }
            finally
            {
                _rebinding = false;
            }

            try
            {
                _order.Bind(CardRows(), _selected, OpenDeck, StartBlank, StartTemplate, CopyLast);
                QueueThumbs();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not draw the order of service.", ex);
            }

            if (_view == "week")
            {
                try
                {
                    FillWeek();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not draw the week board.", ex);
                }
            }

            ShowNote();
            WarnMissing();
            PaintAttention();
        }

        private DateTime ServiceDay()
        {
            return _date.Value.Date;
        }

        private void WarnMissing()
        {
            // The kind test here is exact and case-sensitive. The status is only set, never
            // cleared, by this method.
            if (_items.Any(item => item.Kind == "song" && string.IsNullOrWhiteSpace(item.CcliNumber)))
            {
                _status.Text = Strings.Get("Worship_MissingCcli");
            }
        }

        /// <summary>
        /// Static entry that updates every open planner showing this plan id. An id of 0 or less is
        /// ignored.
        /// </summary>
        public static void ShowAutoDone(int planId, bool copies, bool streaming, bool other, bool missingCcli)
        {
            if (planId <= 0)
            {
                return;
            }

            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is FormWorshipPlanner planner)
                    {
                        planner.ApplyAutoDone(planId, copies, streaming, other, missingCcli);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The worship planner could not show that the service was marked done.", ex);
            }
        }

        private void ApplyAutoDone(int planId, bool copies, bool streaming, bool other, bool missingCcli)
        {
            // Only the planner showing the same plan acts, and never in sample mode or after
            // disposal.
            if (_sample || IsDisposed || _plan.PlanId != planId)
            {
                return;
            }

            // Unsaved state is read before the checkboxes change, because the changes below would
            // otherwise count as edits.
            bool unsaved = HasUnsavedPlan();
            // _loading is raised while the boxes are set and lowered in finally.
            _loading = true;
            try
            {
                _done.Checked = true;
                _copies.Checked = copies;
                _streaming.Checked = streaming;
                _other.Checked = other;
                _plan.Done = true;
                _plan.CountCopies = copies;
                _plan.CountStreaming = streaming;
                _plan.CountOther = other;
            }
            finally
            {
                _loading = false;
            }

            // The shown state is refreshed only when the plan had no unsaved changes before this
            // update.
            if (!unsaved)
            {
                RememberShown();
            }

            _status.Text = Strings.Get(missingCcli ? "Worship_MissingCcli" : "Worship_AutoDone");
        }

        private void ShowNote()
        {
            int index = SelectedIndex();
            if (index < 0)
            {
                return;
            }

            _note.Text = _items[index].Note;
            _time.Text = ServiceOrderClock.Format(_items[index].StartTime);
        }

        /// <summary>
        /// Writes the time box into the selected row. A blank box clears the time. Invalid text
        /// shows the format hint and leaves the row unchanged. Valid text is stored and shown again
        /// in the standard format. Nothing happens while _loading is set.
        /// </summary>
        private void RememberTime()
        {
            int index = SelectedIndex();
            if (index < 0 || _loading)
            {
                return;
            }

            string typed = _time.Text.Trim();
            if (typed.Length == 0)
            {
                _items[index].StartTime = null;
                BindGrid();
                return;
            }

            if (!ServiceOrderClock.TryParse(typed, out TimeSpan time))
            {
                _status.Text = Strings.Get("Worship_TimeFormat");
                return;
            }

            _items[index].StartTime = time;
            _time.Text = ServiceOrderClock.Format(time);
            BindGrid();
        }

        /// <summary>
        /// Returns null when the box does not parse, so a new song row starts without a time.
        /// </summary>
        private TimeSpan? TypedTime()
        {
            if (ServiceOrderClock.TryParse(_time.Text, out TimeSpan time))
            {
                return time;
            }
            return null;
        }

        /// <summary>
        /// Stores the trimmed note and then the time. The time step may call BindGrid, which
        /// redraws the whole view.
        /// </summary>
        private void RememberNote()
        {
            int index = SelectedIndex();
            if (index < 0)
            {
                return;
            }

            _items[index].Note = _note.Text.Trim();
            RememberTime();
        }

        private int SelectedIndex()
        {
            // Maps any out-of-range selection, including -1 and a stale index after removals, to
            // -1.
            if (_selected < 0 || _selected >= _items.Count)
            {
                return -1;
            }
            return _selected;
        }

        private string KindCaption(string kind)
        {
            return WorshipTypeCatalog.NameOf(kind, _types);
        }

        /// <summary>
        /// Caption is the title, a dash, then the last-used date as abbreviated month, day and
        /// four-digit year in the current culture, or the never-used text.
        /// </summary>
        private static string SongCaption(WorshipSong song)
        {
            string lastUsed = song.LastUsed.HasValue
                ? song.LastUsed.Value.ToString("MMM d, yyyy", CultureInfo.CurrentCulture)
                : Strings.Get("Worship_NeverUsed");
            return song.Title + " — " + lastUsed;
        }

        private static string PersonName(PeopleDatabase.Person person)
        {
            return WorshipSpeakerName.Full(person.PreferredName, person.FirstName, person.LastName);
        }

        /// <summary>
        /// Adds seven names in DayOfWeek order, Sunday at index 0 through Saturday at 6.
        /// SelectBuildDay relies on this order by using the enum value as the index.
        /// </summary>
        private void FillBuildDays()
        {
            _buildDay.Items.Clear();
            for (int day = 0; day < 7; day++)
            {
                _buildDay.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)day));
            }
        }

        private void SelectBuildDay(DayOfWeek day)
        {
            int index = (int)day;
            if (index >= 0 && index < _buildDay.Items.Count)
            {
                _buildDay.SelectedIndex = index;
            }
        }

        /// <summary>
        /// With no day chosen the label says Saturday, and with a blank time it uses
        /// WorshipScheduleClock.SaturdayAt.
        /// </summary>
        private void ShowAutoBuildLabel()
        {
            string dayName = _buildDay.SelectedIndex < 0
                ? CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DayOfWeek.Saturday)
                : _buildDay.SelectedItem?.ToString() ?? string.Empty;

            string time = _buildTime.Text.Trim();
            if (time.Length == 0)
            {
                time = ServiceOrderClock.Format(WorshipScheduleClock.SaturdayAt);
            }

            _saturday.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_AutoBuild"), dayName + " " + time);
            // Rows are re-placed only for a fitted window that is not in the middle of arranging
            // its shell.
            if (_fittedWindow && !_arrangingShell)
            {
                PlaceMoreRows();
            }
        }
    }
}
