/*
 * Keeps the planner form's saved choices in step with its controls: service names, plan tool
 * settings, Presentation PC fields, the share choice and the missing-deck status line. Most
 * single-field saves go through SavePlanner or SavePresentation, which load the saved settings,
 * apply one edit and write them back, and do nothing while _sample or _loading is set, so filling
 * controls from code never writes anything. RememberService and ForgetService instead build a
 * whole settings object from the controls with ReadSettingsFromForm before saving. ForgetService
 * stores the service list and the on-screen plan in the _undo fields so UndoRemoveService can put
 * both back, and both methods raise _loading while they refill the service list. ShowProButton and
 * ApplyPresentationPcGate decide which build controls are visible and which folder fields can be
 * edited, and the gate runs again whenever PresentationPcFile raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Settings and file choices behind the planner.
    /// </summary>
    public partial class FormWorshipPlanner
    {
        /// <summary>Service names remembered on this PC.</summary>
        private List<string> ServiceNames()
        {
            // In sample mode the saved file is not read; a new default settings object stands in
            // for it.
            WorshipPlannerSettings settings = _sample ? new WorshipPlannerSettings() : WorshipPlannerSettings.Load();
            List<string> names = new List<string>();
            if (settings.Services != null && settings.Services.Count > 0)
            {
                foreach (string item in settings.Services)
                {
                    string name = (item ?? string.Empty).Trim();
                    // Names are trimmed and kept only once, ignoring case, and the first spelling
                    // wins: [" Sunday", "sunday ", ""] gives ["Sunday"].
                    if (name.Length > 0 && !names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    {
                        names.Add(name);
                    }
                }
            }
            // The three fallback names are used whenever the saved list is empty or holds only
            // blanks, so callers always get at least one name.
            if (names.Count == 0)
            {
                // A new PC still has services to start with.
                names.Add(Strings.Get("Worship_DefaultService"));
                names.Add(Strings.Get("Headcount_ServiceEvening"));
                names.Add(Strings.Get("Headcount_ServiceWednesday"));
            }
            return names;
        }

        /// <summary>Add this name to the list if it is new, then make it the one on screen.</summary>
        private void RememberService()
        {
            string name = _service.Text.Trim();
            if (name.Length == 0)
            {
                _status.Text = Strings.Get("Worship_NeedServiceName");
                return;
            }
            // ReadSettingsFromForm starts from the saved file and copies every control over it, so
            // remembering a service also saves the folder, email, clock and share values as they
            // stand on screen.
            WorshipPlannerSettings settings = ReadSettingsFromForm();
            // The comparison ignores case, so typing "sunday" does not add a second entry next to
            // a saved "Sunday".
            if (!settings.Services.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                settings.Services.Add(name);
            }
            // In sample mode only the combo box and status line change.
            if (!_sample)
            {
                settings.Save();
            }
            if (!_service.Items.Contains(name))
            {
                _service.Items.Add(name);
            }
            // Writing the trimmed name back removes any spaces the user typed around it.
            _service.Text = name;
            _status.Text = Strings.Get("Worship_ServicesSaved");
        }

        /// <summary>
        /// Removes one service name. Saved plans stay in the database.
        /// </summary>
        private void ForgetService()
        {
            string name = _service.Text.Trim();
            if (name.Length == 0)
            {
                _status.Text = Strings.Get("Worship_NeedServiceName");
                return;
            }
            // Sample mode returns without a status message.
            if (_sample)
            {
                return;
            }
            // ConfirmSwitch runs before the removal prompt, so its answer can end the removal
            // before anything is asked or saved.
            if (!ConfirmSwitch())
            {
                return;
            }
            string confirm = Strings.Get("Worship_RemoveServiceConfirm");
            // The prompt returns a string that is compared with the confirm button's text, so only
            // that button counts as agreement. Any other returned value keeps the name.
            string choice = FormPromptResponse.Show(
                Strings.Get("Worship_RemoveServiceTitle"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_RemoveServiceMessage"), name),
                confirm,
                false,
                string.Empty,
                Strings.Get("Worship_KeepService"),
                true,
                string.Empty,
                false,
                this,
                true,
                true,
                "Worship_RemoveServiceConfirm_ToolTip",
                "Worship_KeepService_ToolTip",
                string.Empty,
                string.Empty,
                false,
                false);
            if (!string.Equals(choice, confirm, StringComparison.Ordinal))
            {
                // _skipLeaveOnce is cleared on every exit after the prompt: here, in the branch
                // where the name survives, and on the normal path.
                _skipLeaveOnce = false;
                return;
            }
            // The snapshot is taken before the settings change. ServiceNames still reads the list
            // that contains the removed name, so undo can restore the list exactly as it was
            // saved.
            _undoServices = ServiceNames();
            _undoServiceName = name;
            _undoPlan = _plan;
            // Items go through CopyItem, so later edits to _items on screen do not change what
            // undo will restore.
            _undoItems = _items.Select(CopyItem).ToList();
            _undoDone = _done.Checked;
            _undoCopies = _copies.Checked;
            _undoStreaming = _streaming.Checked;
            _undoOther = _other.Checked;
            // _undoReady is set only after every snapshot field is filled, because
            // UndoRemoveService checks it first.
            _undoReady = true;
            WorshipPlannerSettings settings = ReadSettingsFromForm();
            // The default service name is passed to Without. The check after the refill shows
            // whether the name survived, and that case is reported with the ServiceLast message.
            settings.Services = WorshipPlannerSettings.Without(settings.Services, name, Strings.Get("Worship_DefaultService"));
            settings.Save();
            SimpleFileLogger.LogInfo("Removed service name " + name + ". Saved plans were left in place.");
            // SkipToolSave returns true while _loading is set, so tool saves fired by clearing and
            // refilling the combo box are skipped.
            _loading = true;
            FillServiceList(settings.Services);
            // If the name is still in the list, undo is cancelled and the undo button is not
            // shown, because there is nothing to put back.
            if (settings.Services.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                _loading = false;
                _undoReady = false;
                _skipLeaveOnce = false;
                _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ServiceLast"), name);
                return;
            }
            // The first remaining name is selected while _loading is still set, so only the check
            // below decides whether the plan reloads.
            if (_service.Items.Count > 0)
            {
                _service.SelectedIndex = 0;
            }
            _loading = false;
            _skipLeaveOnce = false;
            // LoadService runs only when the box now names a different service than the one shown,
            // compared without regard to case. Otherwise the plan on screen stays.
            if (!string.Equals(_service.Text.Trim(), _shownService, StringComparison.OrdinalIgnoreCase))
            {
                LoadService();
            }
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ServiceRemoved"), name);
            // The undo button is shown only on a real removal; PlaceUndo also redoes the layout.
            PlaceUndo(true);
        }

        /// <summary>Put the service name back if the removal was a mistake.</summary>
        private void UndoRemoveService()
        {
            // _undoServiceName is also checked for emptiness, so a snapshot without a name is
            // never restored.
            if (!_undoReady || _undoServiceName.Length == 0)
            {
                return;
            }
            // In sample mode nothing is saved, but the screen is still restored below.
            if (!_sample)
            {
                WorshipPlannerSettings settings = ReadSettingsFromForm();
                // ToList gives the settings their own list, separate from the stored snapshot
                // list.
                settings.Services = _undoServices.ToList();
                settings.Save();
                SimpleFileLogger.LogInfo("Restored service name " + _undoServiceName + ".");
            }
            _loading = true;
            // _loading stays set until the fields are filled, so the refill and checkbox changes
            // trigger no saves.
            FillServiceList(_undoServices);
            _service.Text = _undoServiceName;
            // _shownService and _shownDate are set by hand, so the restored plan counts as the one
            // on screen without calling LoadService. Plan and items come from the snapshot, not
            // from the database.
            _shownService = _undoServiceName;
            _shownDate = _date.Value.Date;
            // A null snapshot plan leaves the current _plan in place, while the items are still
            // replaced.
            if (_undoPlan != null)
            {
                _plan = _undoPlan;
            }
            _items.Clear();
            // The items are copied again as they go back into the grid list.
            _items.AddRange(_undoItems.Select(CopyItem));
            _done.Checked = _undoDone;
            _copies.Checked = _undoCopies;
            _streaming.Checked = _undoStreaming;
            _other.Checked = _undoOther;
            // _loading is cleared before BindGrid, the sermon fill and the deck check, so those
            // run as they would for a normal load.
            _loading = false;
            BindGrid();
            ApplySermonForDate();
            ShowMissingDecks(true);
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ServiceRestored"), _undoServiceName);
            // Undo works only once; a second click returns at the first guard.
            _undoReady = false;
            PlaceUndo(false);
        }

        /// <summary>Replace the service list with these names.</summary>
        private void FillServiceList(IEnumerable<string> names)
        {
            // Blank and null names are skipped. Duplicates are not removed here, so callers pass
            // lists that are already clean.
            _service.Items.Clear();
            foreach (string item in names)
            {
                string name = (item ?? string.Empty).Trim();
                if (name.Length > 0)
                {
                    _service.Items.Add(name);
                }
            }
        }

        /// <summary>
        /// Does nothing when the undo button was never created; otherwise ArrangeShell lays out the
        /// shell again, because the visible controls changed.
        /// </summary>
        private void PlaceUndo(bool show)
        {
            if (_undoService == null)
            {
                return;
            }
            _undoService.Visible = show;
            ArrangeShell();
        }

        /// <summary>A copy of one item, so removal and undo do not share objects.</summary>
        private static WorshipPlanItem CopyItem(WorshipPlanItem item)
        {
            // Each member is assigned across. Video goes through its own Copy(true) instead of
            // being shared, and a null video stays null.
            return new WorshipPlanItem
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
                Video = item.Video == null ? null : item.Video.Copy(true),
                ItemJson = item.ItemJson,
                GeneratedDeckId = item.GeneratedDeckId,
                DurationSeconds = item.DurationSeconds
            };
        }

        /// <summary>
        /// Checked by SavePlanner, SavePresentation and the clock and folder saves, so the sample
        /// screen and code-driven control changes never write settings.
        /// </summary>
        private bool SkipToolSave()
        {
            return _sample || _loading;
        }

        /// <summary>Read saved plan tools, change one thing, and save it.</summary>
        private void SavePlanner(Action<WorshipPlannerSettings> edit)
        {
            if (SkipToolSave())
            {
                return;
            }
            try
            {
                // Loading from the file instead of using ReadSettingsFromForm means only the field
                // the edit sets changes; every other saved value stays as it was, even if the
                // screen differs.
                WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
                edit(settings);
                settings.Save();
            }
            catch (Exception ex)
            {
                // A failed load or save is only logged; the user sees no message and the control
                // keeps its text.
                SimpleFileLogger.LogError("Plan tools were not saved.", ex);
            }
        }

        /// <summary>
        /// Works like SavePlanner but reads and writes the Presentation PC settings through
        /// PresentationPcFile.
        /// </summary>
        private void SavePresentation(Action<PresentationPcSettings> edit)
        {
            if (SkipToolSave())
            {
                return;
            }
            try
            {
                PresentationPcSettings settings = PresentationPcFile.LoadSettings();
                edit(settings);
                PresentationPcFile.SaveSettings(settings);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Presentation PC choice was not saved.", ex);
            }
        }

        /// <summary>
        /// Either control may be absent; saved null values show as empty boxes. A read failure is
        /// logged and leaves both boxes unchanged.
        /// </summary>
        private void LoadPackageIdentity()
        {
            try
            {
                PresentationPcSettings settings = PresentationPcFile.LoadSettings();
                if (_packageChurch != null)
                {
                    _packageChurch.Text = settings.ChurchName ?? string.Empty;
                }
                if (_packageEmail != null)
                {
                    _packageEmail.Text = settings.ContactEmail ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Presentation church name was not read.", ex);
            }
        }

        private void SavePlanEmail()
        {
            // The email is saved trimmed; an empty box saves an empty string.
            SavePlanner(delegate(WorshipPlannerSettings settings) { settings.PlanEmail = _email.Text.Trim(); });
        }

        private void SaveNotify()
        {
            SavePlanner(delegate(WorshipPlannerSettings settings) { settings.SermonNotify = _notify.Text.Trim(); });
        }

        private void SaveShare()
        {
            // With no selection, or a choice whose Id is zero or below, the saved share is left as
            // it was.
            WorshipShareChoice choice = _share.SelectedItem as WorshipShareChoice;
            if (choice == null || choice.Id <= 0)
            {
                return;
            }
            SavePlanner(delegate(WorshipPlannerSettings settings)
            {
                settings.ShareKind = choice.Kind;
                settings.ShareId = choice.Id;
            });
        }

        private void SavePackageChurch()
        {
            SavePresentation(delegate(PresentationPcSettings settings)
            {
                // If the church box does not exist, the null-conditional chain yields null and an
                // empty name is saved.
                settings.ChurchName = _packageChurch?.Text.Trim() ?? string.Empty;
            });
        }

        private void SavePackageEmail()
        {
            SavePresentation(delegate(PresentationPcSettings settings)
            {
                settings.ContactEmail = _packageEmail?.Text.Trim() ?? string.Empty;
            });
        }

        private void SaveBuildClock()
        {
            // The label updates before the skip check, so it changes in sample mode and while
            // loading too.
            ShowAutoBuildLabel();
            if (SkipToolSave())
            {
                return;
            }
            string text = _buildTime.Text.Trim();
            int minute;
            // An empty box means 18 * 60 = 1080 minutes after midnight, which is 18:00.
            if (text.Length == 0)
            {
                minute = 18 * 60;
            }
            else
            {
                TimeSpan time;
                // Text that cannot be parsed shows a notice and saves nothing, not even the day or
                // the checkbox.
                if (!ServiceOrderClock.TryParse(text, out time))
                {
                    Notice(Strings.Get("Worship_TimeFormat"));
                    return;
                }
                // ToMinutes can return null; in that case the 1080-minute default is saved.
                minute = ServiceOrderClock.ToMinutes(time).GetValueOrDefault(18 * 60);
            }
            // The selected index is stored as a DayOfWeek number, so the list must run Sunday = 0
            // to Saturday = 6. With no selection, Saturday (6) is used.
            int day = _buildDay.SelectedIndex >= 0 ? _buildDay.SelectedIndex : (int)DayOfWeek.Saturday;
            // The values are read into locals first, and the delegate saves those captured values.
            bool saturdayAtSix = _saturday.Checked;
            SavePlanner(delegate(WorshipPlannerSettings settings)
            {
                settings.SaturdayAtSix = saturdayAtSix;
                settings.BuildDay = day;
                settings.BuildMinute = minute;
            });
        }

        /// <summary>
        /// Returns true only when the folder passed every check and was handed to SavePlanner.
        /// Locked fields, skipping and a folder that is not Ready all return false.
        /// </summary>
        private bool SaveLibraryFolder(bool announceBlank = true)
        {
            if (PresentationFieldsLocked())
            {
                return false;
            }
            if (SkipToolSave())
            {
                return false;
            }
            // The box is replaced with the full path only when it is not blank and LibraryFullPath
            // returned something, so a blank box stays blank for the Blank state below.
            string beforeFit = LibraryFullPath(_library.Text);
            if (_library.Text.Trim().Length > 0 && beforeFit.Length > 0)
            {
                _library.Text = beforeFit;
            }
            WorshipLibraryFolderState state = WorshipLibraryFolder.Check(_library.Text);
            if (state != WorshipLibraryFolderState.Ready)
            {
                // A blank folder with announceBlank false fails silently. Every other state that
                // is not Ready is logged and shown to the user.
                if (state != WorshipLibraryFolderState.Blank || announceBlank)
                {
                    // Normalize gives the printable form used in both the log line and the
                    // message.
                    string printable = WorshipLibraryFolder.Normalize(_library.Text);
                    SimpleFileLogger.LogWarning(
                        "The ProPresenter library folder was not saved (" + state + "). " + printable,
                        null);
                    // The Blank message takes no path; the other states include the printable
                    // folder.
                    Notice(state == WorshipLibraryFolderState.Blank
                        ? WorshipLibraryFolder.Message(state)
                        : WorshipLibraryFolder.Message(state, printable));
                }
                return false;
            }
            // The saved value is the trimmed box text, which may be the full path written back
            // above.
            string folder = _library.Text.Trim();
            SavePlanner(delegate(WorshipPlannerSettings settings) { settings.LibraryFolder = folder; });
            return true;
        }

        private void SaveOutputFolder()
        {
            if (SkipToolSave() || PresentationFieldsLocked())
            {
                return;
            }
            // An unreachable folder shows a notice and keeps the old saved value.
            if (!OutputFolderReachable())
            {
                Notice(Strings.Get("Worship_OutputFolderMissing"));
                return;
            }
            string folder = _output.Text.Trim();
            SavePlanner(delegate(WorshipPlannerSettings settings) { settings.OutputFolder = folder; });
        }

        private void SaveEasyLibrary()
        {
            if (SkipToolSave() || PresentationFieldsLocked())
            {
                return;
            }
            string folder = _easyLibrary.Text.Trim();
            // An empty box passes and clears the saved folder. A non-empty folder must be one
            // Inspect recognises; otherwise the status text, or a generic message when that is
            // null, is shown and nothing is saved.
            if (folder.Length > 0 && !EasyWorshipLibrary.Inspect(folder).KnownFormat)
            {
                Notice(EasyLibraryStatus(folder) ?? Strings.Get("Worship_EasyLibraryUnknown"));
                return;
            }
            SavePlanner(delegate(WorshipPlannerSettings settings) { settings.EasyWorshipLibraryFolder = folder; });
        }

        /// <summary>The settings the plan should have now.</summary>
        private WorshipPlannerSettings ReadSettingsFromForm()
        {
            // Starting from the saved file keeps values that have no control here. Each field set
            // below overrides the saved one.
            WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
            settings.LibraryFolder = _library.Text.Trim();
            settings.OutputFolder = _output.Text.Trim();
            settings.EasyWorshipLibraryFolder = _easyLibrary.Text.Trim();
            settings.SaturdayAtSix = _saturday.Checked;
            settings.SermonNotify = _notify.Text.Trim();
            settings.PlanEmail = _email.Text.Trim();
            // The upload checkbox and the cap box may not exist; then their saved values stay.
            if (_uploadVideos != null)
            {
                settings.UploadVideosWithPackage = _uploadVideos.Checked;
            }
            int cap;
            // NumberStyles.None accepts digits only, so "250" sets 250 MB, while "1,000", "-5" and
            // "0" fail the parse or the > 0 check and keep the saved cap.
            if (_videoCap != null && int.TryParse(_videoCap.Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out cap) && cap > 0)
            {
                settings.VideoUploadCapMb = cap;
            }
            settings.BuildDay = _buildDay.SelectedIndex >= 0 ? _buildDay.SelectedIndex : (int)DayOfWeek.Saturday;
            TimeSpan clock;
            // Unparseable build time text falls back to WorshipScheduleClock.SaturdayAt, and a
            // null from ToMinutes falls back to 1080 minutes.
            settings.BuildMinute = (ServiceOrderClock.ToMinutes(
                ServiceOrderClock.TryParse(_buildTime.Text, out clock) ? clock : WorshipScheduleClock.SaturdayAt)).GetValueOrDefault(18 * 60);
            // Services come from the saved list through ServiceNames, not from the combo box, so a
            // name that was typed but never remembered is not included.
            settings.Services = ServiceNames();
            // A new list is built from _deckOrder for the settings.
            settings.DeckOrder = new List<string>(_deckOrder);
            // With no share selected, the saved kind and id stay.
            WorshipShareChoice choice = _share.SelectedItem as WorshipShareChoice;
            if (choice != null)
            {
                settings.ShareKind = choice.Kind;
                settings.ShareId = choice.Id;
            }
            return settings;
        }

        /// <summary>The teams and groups that can run worship.</summary>
        private void LoadShareChoices(WorshipPlannerSettings settings)
        {
            // Both lists are cleared first. The combo is filled only after the try, so any choices
            // gathered before an exception still appear.
            _shareChoices.Clear();
            _share.Items.Clear();
            try
            {
                List<TeamsDatabase.TeamRecord> teams = new TeamsDatabase().ListTeams();
                if (teams != null)
                {
                    foreach (TeamsDatabase.TeamRecord team in teams)
                    {
                        // Teams with an id of zero or below are skipped, and so are groups with
                        // such an id or an empty name.
                        if (team.TeamId <= 0)
                        {
                            continue;
                        }
                        _shareChoices.Add(new WorshipShareChoice
                        {
                            Kind = "team",
                            Id = team.TeamId,
                            Name = Strings.Get("Worship_ShareTeam") + team.Name
                        });
                    }
                }
                // Groups are added after teams, so teams always come first in the list.
                foreach (ValueTuple<int, string> @group in NotificationsDatabase.Instance.ListGroupChoices())
                {
                    if (@group.Item1 <= 0 || @group.Item2.Length == 0)
                    {
                        continue;
                    }
                    _shareChoices.Add(new WorshipShareChoice
                    {
                        Kind = "group",
                        Id = @group.Item1,
                        Name = Strings.Get("Worship_ShareGroup") + @group.Item2
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list teams and groups for the worship plan.", ex);
            }
            foreach (WorshipShareChoice choice in _shareChoices)
            {
                _share.Items.Add(choice);
            }
            // The saved choice is matched by kind, ignoring case, and by id. With no match the
            // combo is left with nothing selected.
            for (int i = 0; i < _shareChoices.Count; i++)
            {
                if (string.Equals(_shareChoices[i].Kind, settings.ShareKind, StringComparison.OrdinalIgnoreCase)
                    && _shareChoices[i].Id == settings.ShareId)
                {
                    _share.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns an empty list when nothing is selected; otherwise the database lists the
        /// addresses for the chosen kind and id.
        /// </summary>
        private List<string> ShareAddresses()
        {
            WorshipShareChoice choice = _share.SelectedItem as WorshipShareChoice;
            return choice == null
                ? new List<string>()
                : WorshipPlannerDatabase.Instance.EmailsForShare(choice.Kind, choice.Id);
        }

        /// <summary>Show ProPresenter or EasyWorship buttons for the chosen presentation software.</summary>
        private void ShowProButton()
        {
            // If reading the software choice fails, all three flags stay false. The code then
            // takes the non-Pro path: the main button stays visible and gets the Easy label and
            // primary style.
            bool pro = false;
            bool easy = false;
            bool lorleVel = false;
            try
            {
                pro = PresentationSoftware.IsProPresenter;
                easy = PresentationSoftware.IsEasyWorship;
                lorleVel = PresentationSoftware.IsLorleVel;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the presentation software choice.", ex);
            }
            _proBuildShown = pro;
            _easyBuildShown = easy;
            _lorleVelShown = lorleVel;
            // The main build button is hidden for LorleVel.
            _buildMain.Visible = !lorleVel;
            Control presentButton = _body.Controls["ButtonPresent"];
            if (presentButton != null)
            {
                UI.LorleVelToolTips.Set(presentButton, "Presenter_Open_ToolTip", true);
            }
            // ShowNamed finds the controls by name in _more; _buildPro and _buildSchedule are
            // fields and are set separately below.
            ShowNamed("ButtonBuildPro", pro);
            ShowNamed("LabelLibrary", pro);
            ShowNamed("TextLibraryFolder", pro);
            ShowNamed("ButtonBrowseLibrary", pro);
            ShowNamed("ButtonSaveFolder", pro);
            ShowNamed("ButtonBuildEasy", easy);
            ShowNamed("ButtonBuildEasySchedule", easy);
            ShowNamed("LabelEasyLibrary", easy);
            ShowNamed("TextEasyLibrary", easy);
            ShowNamed("ButtonEasyLibrary", easy);
            if (_buildPro != null)
            {
                _buildPro.Visible = pro;
            }
            if (_buildSchedule != null)
            {
                _buildSchedule.Visible = easy;
            }
            if (pro)
            {
                // The Pro path uses the upload face from PaintUpload; the other path clears the
                // chrome face and sets primary colours by hand.
                _buildMain.Text = Strings.Get("Worship_BuildPro");
                PaintUpload(_buildMain);
            }
            else
            {
                _buildMain.Text = Strings.Get("Worship_BuildEasy");
                _buildMain.SetChromeFace(null);
                _buildMain.IsPrimary = true;
                _buildMain.IsLight = false;
                _buildMain.ForeColor = Color.White;
            }
            // The gate runs after visibility is set, so enabled state and tooltips match the
            // controls now shown.
            ApplyPresentationPcGate();
        }

        /// <summary>The Presentation PC file changed. This PC fills or leaves the plan-root fields.</summary>
        private void OnPresentationPcChanged(object sender, EventArgs e)
        {
            // A disposed form unsubscribes itself, so later file changes stop reaching it.
            if (IsDisposed)
            {
                PresentationPcFile.Changed -= OnPresentationPcChanged;
                return;
            }
            // The event can be raised off the UI thread. BeginInvoke queues the same call on the
            // form's thread without waiting.
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => OnPresentationPcChanged(sender, e)));
                return;
            }
            ApplyPresentationPcGate();
        }

        /// <summary>Read this PC's Presentation PC setting without letting a bad file hide a screen.</summary>
        private static bool PresentationFieldsLocked()
        {
            // Any failure while reading counts as locked, so the folder fields are disabled
            // instead of being opened on a PC that may not be the Presentation PC.
            try
            {
                return !PresentationPcFile.IsThisPc();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read whether this PC is the Presentation PC.", ex);
                return true;
            }
        }

        /// <summary>Match the plan-root fields to that Presentation PC value.</summary>
        private void ApplyPresentationPcGate()
        {
            // Does nothing before _more is built; Gate and the control loop both need it.
            if (_more == null || IsDisposed)
            {
                return;
            }
            // The locked state is read once, and all the Gate calls below use that one value.
            bool here = !PresentationFieldsLocked();
            Gate("TextOutputFolder", here, "Worship_TextOutputFolder_ToolTip");
            Gate("ButtonBrowseOutput", here, "Worship_BrowseOutput_ToolTip");
            Gate("LabelOutput", here, null);
            Gate("TextEasyLibrary", here, "Worship_TextEasyLibrary_ToolTip");
            Gate("ButtonEasyLibrary", here, "Worship_ButtonEasyLibrary_ToolTip");
            Gate("LabelEasyLibrary", here, null);
            Gate("ButtonBuildEasySchedule", here, "Worship_ButtonBuildEasySchedule_ToolTip");
            Gate("TextLibraryFolder", here, "WorshipPlanner_TextLibraryFolder_ToolTip");
            Gate("ButtonBrowseLibrary", here, "Worship_BrowseLibrary_ToolTip");
            Gate("ButtonSaveFolder", here, "Worship_ButtonSaveFolder_ToolTip");
            Gate("LabelLibrary", here, null);
            // The staff controls are enabled whatever the result of the check.
            foreach (string name in PresentationPcPlanTools.StaffControls)
            {
                Control control = _more.Controls[name];
                if (control != null)
                {
                    control.Enabled = true;
                }
            }
            RefreshLibraryTip();
        }

        /// <summary>The build method currently on screen.</summary>
        private string ProMethodOnScreen()
        {
            // The combo wins when it exists: index 1 means PackagedPro, and any other index,
            // including -1, means LocalApi.
            if (_proMethod != null)
            {
                return _proMethod.SelectedIndex == 1
                    ? "PackagedPro"
                    : "LocalApi";
            }
            try
            {
                // Without the combo, the saved method is passed through Canonical; a read failure
                // falls back to LocalApi.
                return LorleVel.HostedDb.PresentationProMethod.Canonical(PresentationPcFile.LoadSettings().BuildProMethod);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Could not read the ProPresenter build method. " + ex.Message);
                return "LocalApi";
            }
        }

        private void RefreshLibraryTip()
        {
            if (_library == null || _library.IsDisposed)
            {
                return;
            }
            // Do not use a failed machine-name read as permission to enable the Pro folder.
            bool here;
            try
            {
                here = !PresentationFieldsLocked();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Could not refresh the library folder hover text. " + ex.Message);
                here = false;
            }
            // When here is false, TipKey is given the locked case for the library box.
            string key = PresentationPcPlanTools.TipKey(here, "TextLibraryFolder", "WorshipPlanner_TextLibraryFolder_ToolTip");
            string tip = Strings.Get(key);
            // If Normalize returns nothing, the raw trimmed text is used. Any non-empty path is
            // added to the tip on a new line.
            string printable = WorshipLibraryFolder.Normalize(_library.Text);
            if (printable.Length == 0)
            {
                printable = (_library.Text ?? string.Empty).Trim();
            }
            if (printable.Length > 0)
            {
                tip += Environment.NewLine + printable;
            }
            UI.LorleVelToolTips.SetWords(_library, tip, false);
        }

        /// <summary>
        /// Callers must check _more first; ApplyPresentationPcGate does so before calling.
        /// </summary>
        private void Gate(string name, bool here, string normalTip)
        {
            Control control = _more.Controls[name];
            if (control == null)
            {
                return;
            }
            // Labels are always enabled with black text, so they stay readable. Other controls are
            // enabled only when InputEnabled allows it for this PC.
            bool isLabel = control is Label;
            if (!isLabel)
            {
                control.Enabled = PresentationPcPlanTools.InputEnabled(here, name);
            }
            else
            {
                control.Enabled = true;
                control.ForeColor = Color.Black;
            }
            // Text boxes are set to black on white whether enabled or not, so a locked path can
            // still be read.
            TextBox text = control as TextBox;
            if (text != null)
            {
                text.ForeColor = Color.Black;
                text.BackColor = Color.White;
            }
            // On this PC a label's tooltip is cleared. Elsewhere the key from TipKey is applied,
            // and an empty key leaves the tooltip as it was.
            string key = PresentationPcPlanTools.TipKey(here, name, normalTip);
            if (isLabel && here)
            {
                UI.LorleVelToolTips.SetWords(control, string.Empty, true);
            }
            else if (key.Length > 0)
            {
                UI.LorleVelToolTips.Set(control, key, true);
            }
        }

        /// <summary>Show one Pro or EasyWorship button by name.</summary>
        private void ShowNamed(string name, bool show)
        {
            if (_more == null)
            {
                return;
            }
            Control control = _more.Controls[name];
            if (control != null)
            {
                control.Visible = show;
            }
        }

        /// <summary>Fill speaker and scripture when the date already has sermon notes.</summary>
        private void ApplySermonForDate()
        {
            // _applyingSermon stops re-entry while the fields below fire change events. The
            // finally block clears it even when something throws.
            if (_sample || _applyingSermon)
            {
                return;
            }
            _applyingSermon = true;
            try
            {
                string text = string.Empty;
                bool found = false;
                try
                {
                    // If the read fails, found stays false and the date is treated as having no
                    // notes.
                    found = SermonNotesStore.ForActiveChurch().TryGet(ServiceDay(), out text);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not read sermon notes for the worship plan.", ex);
                }
                // Only people added from sermon notes are removed.
                while (_people.Items.Count > _speakers.Count)
                {
                    _people.Items.RemoveAt(_people.Items.Count - 1);
                }
                WorshipSermonFields fields = WorshipSermonFields.Read(found ? text : string.Empty);
                // With no sermon fields, the scripture and the speaker selection are cleared.
                if (!fields.Found)
                {
                    _scripture.Text = string.Empty;
                    _people.SelectedIndex = -1;
                    return;
                }
                // An empty scripture leaves the current text; an empty speaker leaves the
                // selection as it is.
                if (fields.Scripture.Length > 0)
                {
                    _scripture.Text = fields.Scripture;
                }
                if (fields.Speaker.Length == 0)
                {
                    return;
                }
                int selectIndex = -1;
                // Speakers are matched by PersonName, ignoring case, and the first match wins. Its
                // index is valid in _people because both lists start in the same order.
                for (int i = 0; i < _speakers.Count; i++)
                {
                    if (string.Equals(PersonName(_speakers[i]), fields.Speaker, StringComparison.OrdinalIgnoreCase))
                    {
                        selectIndex = i;
                        break;
                    }
                }
                if (selectIndex >= 0)
                {
                    _people.SelectedIndex = selectIndex;
                    return;
                }
                // An unknown speaker is added as plain text and selected; the next call removes it
                // again through the trim above.
                _people.Items.Add(fields.Speaker);
                _people.SelectedIndex = _people.Items.Count - 1;
            }
            finally
            {
                _applyingSermon = false;
            }
        }

        /// <summary>Say which of the three decks are missing.</summary>
        private void ShowMissingDecks(bool setStatus = true)
        {
            // RefreshDecks runs even in sample mode; only the folder checks are skipped.
            RefreshDecks();
            if (_sample)
            {
                return;
            }
            string announcementsFolder = PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToAnnouncementsPowerPoints; });
            string prayerFolder = PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToPrayerRequestsPowerPoints; });
            string sermonFolder = PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToSermonPowerPoints; });
            string notesFolder = PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToSermonNotes; });
            WorshipDecks decks = WorshipDeckLocator.Find(ServiceDay(), announcementsFolder, prayerFolder, sermonFolder, SlideLibraryLayout.DefaultMediaRoot(), notesFolder);
            bool hasNotes = false;
            try
            {
                string notesTmp;
                // Notes are checked separately from the deck search, because the sermon line
                // depends on them.
                hasNotes = SermonNotesStore.ForActiveChurch().TryGet(ServiceDay(), out notesTmp);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read sermon notes for the missing-deck check.", ex);
            }
            List<string> lines = new List<string>();
            // Without notes, the NoNotes line replaces the sermon-deck check. The prayer and
            // announcement decks are checked in every case.
            if (!hasNotes)
            {
                lines.Add(WorshipMissingDeck.NoNotes(ServiceDay()));
            }
            else if (decks.Sermon.Length == 0)
            {
                lines.Add(WorshipMissingDeck.Line("speaker", ServiceDay(), sermonFolder));
            }
            if (decks.Prayer.Length == 0)
            {
                lines.Add(WorshipMissingDeck.Line("prayer", ServiceDay(), prayerFolder));
            }
            if (decks.Announcements.Length == 0)
            {
                lines.Add(WorshipMissingDeck.Line("announcements", ServiceDay(), announcementsFolder));
            }
            // A source file never guarantees the matching email copy exists.
            AddMissingPdf(lines, "speaker", ServiceDay(), decks.Sermon, sermonFolder);
            // PDFs are checked for the speaker and prayer decks only; announcements get no PDF
            // check.
            AddMissingPdf(lines, "prayer", ServiceDay(), decks.Prayer, prayerFolder);
            // With nothing missing, a waiting inbox note takes the status line. Failing that, the
            // status is cleared only if it still shows the text this method set earlier, so other
            // messages stay.
            if (lines.Count == 0)
            {
                if (setStatus && _inboxNote.Length > 0)
                {
                    _status.Text = _inboxNote;
                    _inboxNote = string.Empty;
                    _missingStatus = string.Empty;
                }
                else if (setStatus && _missingStatus.Length > 0 && _status.Text == _missingStatus)
                {
                    _status.Text = string.Empty;
                    _missingStatus = string.Empty;
                }
                else
                {
                    _missingStatus = string.Empty;
                }
            }
            else
            {
                // Each missing line is logged even when setStatus is false. In that case
                // _missingStatus and the status line stay unchanged.
                foreach (string line in lines)
                {
                    SimpleFileLogger.LogWarning(line);
                }
                if (setStatus)
                {
                    // Lines are joined with spaces, and a waiting inbox note goes at the end: "A",
                    // "B" and note "N" give "A B N". The note is then used up.
                    _missingStatus = string.Join(" ", lines.ToArray());
                    if (_inboxNote.Length > 0)
                    {
                        _missingStatus = _missingStatus + " " + _inboxNote;
                        _inboxNote = string.Empty;
                    }
                    _status.Text = _missingStatus;
                }
            }
        }

        private static void AddMissingPdf(List<string> lines, string kind, DateTime day, string powerPoint, string folder)
        {
            // An empty expected path adds nothing; only a named PDF that does not exist on disk
            // adds a line.
            string expected = WorshipDeckPdfs.ExpectedPdf(kind, day, powerPoint, folder);
            if (expected.Length > 0 && !File.Exists(expected))
            {
                lines.Add(WorshipMissingDeck.MissingPdf(kind, day, expected));
            }
        }

        private void CheckEmail()
        {
            // Claims are released first, then the repair runs with forceInbox true.
            WorshipDeckPdfFile.ReleaseClaims();
            OfferDeckRepair(CurrentDecks(), true);
        }

        private WorshipDecks CurrentDecks()
        {
            // Sample mode returns an empty WorshipDecks without searching any folders.
            if (_sample)
            {
                return new WorshipDecks();
            }
            return WorshipDeckLocator.Find(
                ServiceDay(),
                PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToAnnouncementsPowerPoints; }),
                PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToPrayerRequestsPowerPoints; }),
                PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToSermonPowerPoints; }),
                SlideLibraryLayout.DefaultMediaRoot(),
                PowerPointFolder(delegate(FormApplicationSettings.SettingsData settings) { return settings.PathToSermonNotes; })
            );
        }

        private void OfferDeckRepair(WorshipDecks decks, bool forceInbox)
        {
            // In sample mode the sample message shows only for a forced check, and nothing is
            // queued.
            if (_sample)
            {
                if (forceInbox)
                {
                    _status.Text = Strings.Get("Worship_InboxSample");
                }
                return;
            }
            // The sermon and prayer decks are queued before the inbox start. When TryStart returns
            // false, the inbox is not read.
            QueuePdf(decks.Sermon);
            QueuePdf(decks.Prayer);
            if (!WorshipDeckInbox.TryStart(forceInbox))
            {
                return;
            }
            ReadInboxAsync();
        }
    }
}
