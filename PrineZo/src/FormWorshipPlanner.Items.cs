/*
 * Adds, replaces, moves and removes worship plan items, and finds the slide, deck or lyrics each
 * item previews or opens. Add commands read the palette through FieldText, FieldChecked and
 * FieldCombo, or read the scripture picker or the video controls. They build a WorshipPlanItem and
 * pass it to PlaceItem. PlaceItem either overwrites the item at _replaceIndex or inserts at
 * _insertAt, clears those markers, and rebinds the grid. Move and RemoveAt work out the on-air
 * position from the list as it was, before changing it. Preview and open paths map item kinds, and
 * the sources of generated decks, to the matching sermon, prayer or announcements files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        #region Items

        private void LoadArrangements()
        {
            // Both lists are cleared before the guard, so a sample plan, a load in progress or no
            // valid song selection leaves the arrangement list empty. The key box is not refreshed
            // in that case.
            _arrangementRows.Clear();
            _arrangements.Items.Clear();
            // Sample mode stays offline and does not ask the database for arrangement rows.
            if (_loading || _sample || _songs.SelectedIndex < 0 || _songs.SelectedIndex >= _librarySongs.Count)
            {
                return;
            }
            // _arrangementRows and _arrangements.Items are filled in the same order, one entry per
            // row. SelectedArrangement relies on the two having matching indexes.
            _arrangementRows.AddRange(SongArrangementDatabase.Instance.List(_librarySongs[_songs.SelectedIndex].SongId));
            foreach (SongArrangement row in _arrangementRows)
            {
                // Only the exact name "Default" is shown in the localized form. The key is
                // appended after a space, so a row "Acoustic" in key "G" is listed as "Acoustic
                // G".
                string named = row.Name == "Default" ? Strings.Get("Arrangement_Default") : row.Name;
                _arrangements.Items.Add(row.SongKey.Length == 0 ? named : named + " " + row.SongKey);
            }
            if (_arrangements.Items.Count > 0)
            {
                // Picking the first row means the key box below shows a real key and not an empty
                // value.
                _arrangements.SelectedIndex = 0;
            }
            ShowArrangementKey();
        }

        /// <summary>Shows the selected arrangement's key beside the add controls.</summary>
        private void ShowArrangementKey()
        {
            // The key box is looked up by name on the palette, so a palette without a
            // "TextSongKey" text box makes this do nothing.
            TextBox keyBox = _palette == null ? null : _palette.Controls["TextSongKey"] as TextBox;
            if (keyBox == null)
            {
                return;
            }
            SongArrangement row = SelectedArrangement();
            keyBox.Text = row == null ? string.Empty : row.SongKey;
        }

        /// <summary>The arrangement row behind the displayed selection, or null before any arrangement is picked.</summary>
        private SongArrangement SelectedArrangement()
        {
            // Guards against a list selection that does not line up with a loaded row, for example
            // while the lists are empty.
            if (_arrangements.SelectedIndex < 0 || _arrangements.SelectedIndex >= _arrangementRows.Count)
            {
                return null;
            }
            return _arrangementRows[_arrangements.SelectedIndex];
        }
        /// <summary>
        /// Runs the scripture picker, then builds a scripture item from the chosen reference,
        /// translation, text and credit. A cancelled picker, an invalid reference or a failed
        /// palette read adds nothing.
        /// </summary>
        private void AddScripture()
        {
            using (FormScripturePicker picker = new FormScripturePicker(_items, _scripture.Text))
            {
                if (OwnedDialog.ShowDialogInFront(this, picker) != DialogResult.OK)
                {
                    return;
                }
                // The church-wide translation is saved before the reference is checked, so it is
                // kept even when the item itself is then rejected.
                if (picker.MakeChurchDefault)
                {
                    ScriptureTranslationSettings.Save(picker.ChosenTranslation);
                }
                // The limit warning is only informational: after it is shown, the item is still
                // added.
                if (picker.LimitWarning.Length > 0)
                {
                    OwnedDialog.ShowMessage(this, picker.LimitWarning, Strings.Get("ScripturePicker_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                string reference = picker.ChosenReference;
                if (!ScripturePlanReference.IsValid(reference))
                {
                    _status.Text = Strings.Get("Worship_ScriptureFormat");
                    return;
                }
                WorshipCaptured captured;
                string failure;
                // The same palette capture as other kinds supplies the item's JSON and duration.
                // The scripture quotation is then stored on top of that JSON.
                if (!WorshipItemCapture.TryRead(FieldText, FieldChecked, FieldCombo, "scripture", out captured, out failure))
                {
                    _status.Text = Strings.Get(failure);
                    return;
                }
                int personId = 0;
                // The speaker is attached only when the selection falls inside _speakers.
                // Otherwise the item carries person id 0.
                if (_people.SelectedIndex >= 0 && _people.SelectedIndex < _speakers.Count)
                {
                    personId = _speakers[_people.SelectedIndex].PersonId;
                }
                PlaceItem(new WorshipPlanItem
                {
                    Kind = "scripture",
                    Title = reference,
                    Scripture = reference,
                    PersonId = personId,
                    Note = _note.Text.Trim(),
                    StartTime = TypedTime(),
                    ItemJson = ScriptureQuotation.Store(
                        captured.Json,
                        picker.ChosenTranslation,
                        picker.ChosenBody,
                        picker.ChosenCredit,
                        picker.ChosenVerses),
                    DurationSeconds = captured.DurationSeconds
                });
            }
        }

        /// <summary>
        /// Adds a speaker item for the selected person and reports a prompt when nobody is
        /// selected.
        /// </summary>
        private void AddSpeaker()
        {
            if (_people.SelectedIndex < 0)
            {
                _status.Text = Strings.Get("Worship_ChooseSpeaker");
                return;
            }
            int personId = 0;
            // A selection past the end of _speakers keeps the list's displayed text as the title
            // and person id 0. A selection inside _speakers uses the formatted person name.
            string title = _people.SelectedItem != null ? _people.SelectedItem.ToString() : string.Empty;
            if (_people.SelectedIndex < _speakers.Count)
            {
                personId = _speakers[_people.SelectedIndex].PersonId;
                title = PersonName(_speakers[_people.SelectedIndex]);
            }
            PlaceItem(new WorshipPlanItem
            {
                Kind = "speaker",
                Title = title,
                PersonId = personId,
                Note = _note.Text.Trim(),
                StartTime = TypedTime()
            });
        }

        /// <summary>
        /// Builds an item of the given kind from the palette fields and places it. Returns false,
        /// with the failure key shown in the status line, when the capture fails.
        /// </summary>
        private bool AddKind(string kind, string title)
        {
            WorshipCaptured captured;
            string failure;
            if (!WorshipItemCapture.TryRead(FieldText, FieldChecked, FieldCombo, kind, out captured, out failure))
            {
                _status.Text = Strings.Get(failure);
                return false;
            }
            // When editing in place, the replaced item's songOrder value is written into the new
            // JSON, so an edit from the palette keeps the chosen section order.
            string savedOrder = _replaceIndex >= 0 && _replaceIndex < _items.Count
                ? WorshipItemCapture.Get(_items[_replaceIndex].ItemJson, "songOrder") : string.Empty;
            if (savedOrder.Length > 0)
            {
                captured.Json = SongSectionOrder.Write(captured.Json, SongSectionOrder.ReadList(savedOrder));
            }
            // The replaced item's followDelay is carried over the same way. It is written only
            // when it is not the global setting, so a new item, with an empty previous value,
            // stores no delay of its own.
            string previousDelay = _replaceIndex >= 0 && _replaceIndex < _items.Count
                ? WorshipItemCapture.Get(_items[_replaceIndex].ItemJson, "followDelay") : string.Empty;
            FollowDelayChoice delay = FollowAdvanceDelay.Read(previousDelay);
            if (!delay.UseGlobal)
            {
                captured.Json = FollowAdvanceDelay.Write(captured.Json, delay);
            }
            // A header with no title takes its note as the title, so its card shows something rather than nothing.
            string cardTitle = captured.Title.Length > 0 ? captured.Title : title;
            if (kind == "header" && cardTitle.Length == 0 && _note.Text.Trim().Length > 0)
            {
                cardTitle = _note.Text.Trim();
            }
            PlaceItem(new WorshipPlanItem
            {
                Kind = kind,
                Title = cardTitle,
                Note = _note.Text.Trim(),
                StartTime = TypedTime(),
                ItemJson = captured.Json,
                DurationSeconds = captured.DurationSeconds
            });
            return true;
        }

        /// <summary>
        /// Supplies text values to WorshipItemCapture by control name. A missing palette, a missing
        /// control or another control type gives an empty string.
        /// </summary>
        private string FieldText(string name)
        {
            Control field = _palette == null ? null : _palette.Controls[name];
            TextBox box = field as TextBox;
            if (box != null)
            {
                return box.Text.Trim();
            }
            NumericUpDown time = field as NumericUpDown;
            if (time != null)
            {
                // Invariant culture keeps the decimal point fixed, so 2.5 is read as "2.5" even
                // where the local culture would write "2,5".
                return time.Value.ToString(CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        /// <summary>
        /// False when the palette or the named check box does not exist.
        /// </summary>
        private bool FieldChecked(string name)
        {
            CheckBox box = _palette == null ? null : _palette.Controls[name] as CheckBox;
            return box != null && box.Checked;
        }

        /// <summary>
        /// Returns the selected entry's text trimmed, or empty when nothing is selected or the
        /// combo box is absent.
        /// </summary>
        private string FieldCombo(string name)
        {
            ComboBox box = _palette == null ? null : _palette.Controls[name] as ComboBox;
            if (box == null)
            {
                return string.Empty;
            }
            return (box.SelectedItem == null ? string.Empty : box.SelectedItem.ToString()).Trim();
        }

        /// <summary>
        /// Adds the video described by the add controls, with the status and fallback the video rules decide.
        /// </summary>
        private void AddVideo(string title)
        {
            // A null video means none of live, USB or a usable link was given.
            WorshipVideo video = ReadVideoFromAdd();
            if (video == null)
            {
                _status.Text = Strings.Get("Worship_VideoNeedSource");
                return;
            }
            // A library or UNC choice with a license note becomes a licensed source.
            if (!string.IsNullOrWhiteSpace(video.LicenseNote) &&
                (video.Source == "library" || video.Source == "unc"))
            {
                video.Source = "licensed";
            }
            // The rules decide the status and fallback from the video and three fixed flags.
            WorshipVideo resolved = WorshipVideoRules.DecideStatus(video, false, false, true);
            // A "downloading" result is stored as "missing", and progress starts at 0 for a newly
            // added video.
            video.Status = resolved.Status == "downloading" ? "missing" : resolved.Status;
            video.Fallback = resolved.Fallback;
            video.Percent = 0;
            PlaceItem(new WorshipPlanItem
            {
                Kind = "video",
                Title = title,
                Note = _note.Text.Trim(),
                StartTime = TypedTime(),
                Video = video
            });
        }

        /// <summary>
        /// Reads the video controls in a fixed priority. A checked live box wins over a checked USB
        /// box, and both win over the link, the permission box and the license note.
        /// </summary>
        private WorshipVideo ReadVideoFromAdd()
        {
            if (_videoLive != null && _videoLive.Checked)
            {
                return new WorshipVideo
                {
                    Source = "live",
                    LicenseNote = _videoLicense == null ? string.Empty : _videoLicense.Text.Trim(),
                    Fallback = "Worship_VideoFallbackLive"
                };
            }
            if (_videoUsb != null && _videoUsb.Checked)
            {
                return new WorshipVideo
                {
                    Source = "usb",
                    LicenseNote = _videoLicense == null ? string.Empty : _videoLicense.Text.Trim(),
                    Fallback = "Worship_VideoFallbackUsb"
                };
            }
            // Trim values are read before Describe and attached only when Describe returns a
            // video. A blank or invalid box leaves a trim unset.
            int? trimStart = TrimSeconds(_videoTrimStart);
            int? trimEnd = TrimSeconds(_videoTrimEnd);
            WorshipVideo video = WorshipVideoRules.Describe(_videoLink == null ? null : _videoLink.Text,
                _videoPermission != null && _videoPermission.Checked,
                _videoLicense == null ? null : _videoLicense.Text);
            if (video == null)
            {
                return null;
            }
            video.TrimStartSeconds = trimStart;
            video.TrimEndSeconds = trimEnd;
            // A library choice made from the phone list is recorded as a phone source. Other
            // sources ignore the flag.
            if (_videoFromPhone && video.Source == "library")
            {
                video.Source = "phone";
            }
            return video;
        }

        /// <summary>
        /// Parses a trim box as whole seconds. NumberStyles.None accepts digits only, so "-5",
        /// "+3", "1,000" and values past int's range all yield null, the same as an empty box.
        /// </summary>
        private static int? TrimSeconds(TextBox box)
        {
            string value = box == null ? string.Empty : box.Text.Trim();
            if (value.Length == 0)
            {
                return null;
            }
            int seconds;
            if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
            {
                return null;
            }
            return seconds;
        }

        /// <summary>
        /// Fills the recording drop-down from the hosted video service. It is async void, so every
        /// failure must be caught here; an escaping exception would not reach any caller.
        /// </summary>
        private async void LoadMuxRecordings()
        {
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_VideoSample");
                return;
            }
            if (_videoMux == null)
            {
                return;
            }
            _status.Text = Strings.Get("Worship_VideoMuxWorking");
            try
            {
                (System.Collections.Generic.IReadOnlyList<MuxHelper.AssetResponse> assets, string failure) = await MuxHelper.MuxAssetEmbed.ListForWorshipAsync(default).ConfigureAwait(true);
                _videoMux.Items.Clear();
                foreach (MuxHelper.AssetResponse asset in assets)
                {
                    // Only the first playback id that is not blank is used. An asset with none
                    // cannot be played, so it is left out.
                    string playbackId = asset.PlaybackIds?.Find(item => !string.IsNullOrWhiteSpace(item.Id))?.Id ?? string.Empty;
                    if (playbackId.Length == 0)
                    {
                        continue;
                    }
                    string label = asset.Title;
                    // An untitled asset is listed under its playback id.
                    if (label.Length == 0)
                    {
                        label = playbackId;
                    }
                    _videoMux.Items.Add(new MuxRecordingPick(label, playbackId));
                }
                // The drop-down is hidden when no playable recording came back. The status tells a
                // failed listing (non-empty failure) apart from an empty one.
                _videoMux.Visible = _videoMux.Items.Count > 0;
                _status.Text = _videoMux.Items.Count == 0
                    ? Strings.Get(failure.Length > 0 ? "Worship_VideoMuxMissing" : "Worship_VideoMuxEmpty")
                    : Strings.Get("Worship_VideoMuxReady");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("MUX.com recordings were not listed.", ex);
                _status.Text = Strings.Get("Worship_VideoMuxMissing");
            }
        }

        private void MuxRecordingPicked()
        {
            // Ignores selection changes while _loading is set, and anything that is not a
            // recording entry.
            if (_loading || _videoMux == null || !(_videoMux.SelectedItem is MuxRecordingPick pick) || _videoLink == null)
            {
                return;
            }
            // The link box receives the stream address built from the playback id.
            _videoLink.Text = "https://stream.mux.com/" + pick.PlaybackId;
            if (_videoPermission != null)
            {
                // Checking permission and clearing USB, live and the phone flag makes
                // ReadVideoFromAdd take the link path for this recording.
                _videoPermission.Checked = true;
            }
            if (_videoUsb != null)
            {
                _videoUsb.Checked = false;
            }
            if (_videoLive != null)
            {
                _videoLive.Checked = false;
            }
            _videoFromPhone = false;
        }

        private async System.Threading.Tasks.Task ChooseVideoFromLibrary()
        {
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_VideoSample");
                return;
            }
            // Opens the media library in its full, worship-filtered mode. A null result means
            // nothing was chosen.
            MediaItem item = await MediaLibraryOpen.ChooseAsync(this, (Button)null, new MediaLibraryPick { FullLibrary = true, Worship = true });
            // A chosen item that is not an accepted video is reported, while a cancelled choice
            // returns silently.
            if (item != null && !PlanVideoChoice.Accepts(item.Kind, item.StorageLocation, item.FileName))
            {
                _status.Text = Strings.Get("Worship_NeedVideo");
                return;
            }
            if (item == null)
            {
                return;
            }
            string stored = item.StorageLocation ?? string.Empty;
            if (_videoLink != null)
            {
                // The storage location is preferred. The file name is used only when no location
                // is stored.
                _videoLink.Text = stored.Length > 0 ? stored : item.FileName;
            }
            if (_videoUsb != null)
            {
                _videoUsb.Checked = false;
            }
            if (_videoLive != null)
            {
                _videoLive.Checked = false;
            }
            // The phone flag is set from the item's source, ignoring case. ReadVideoFromAdd later
            // uses it to relabel a library source.
            _videoFromPhone = string.Equals(item.Source, "Phone", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves the upload setting and the size cap, in megabytes. An empty cap box means 500.
        /// Text that is not a positive whole number shows a notice and saves nothing.
        /// </summary>
        private void SaveVideoUpload()
        {
            if (SkipToolSave())
            {
                return;
            }
            int cap = 500;
            string capText = _videoCap == null ? string.Empty : _videoCap.Text.Trim();
            if (capText.Length > 0)
            {
                if (!int.TryParse(capText, NumberStyles.None, CultureInfo.InvariantCulture, out cap) || cap <= 0)
                {
                    Notice(Strings.Get("Worship_VideoCapInvalid"));
                    return;
                }
            }
            if (capText.Length == 0)
            {
                cap = 500;
            }
            // The check box value is read before the save callback runs, so the callback uses the
            // value from the moment of saving.
            bool upload = _uploadVideos != null && _uploadVideos.Checked;
            SavePlanner(settings =>
            {
                settings.UploadVideosWithPackage = upload;
                settings.VideoUploadCapMb = cap;
            });
        }
        /// <summary>
        /// The single point where added or edited items enter _items. It updates selection and
        /// markers, rebinds the grid, reports the change, and schedules a lyric fetch for songs.
        /// </summary>
        private void PlaceItem(WorshipPlanItem item)
        {
            // A valid _replaceIndex means an in-place edit. Any other value falls through to an
            // insert.
            if (_replaceIndex >= 0 && _replaceIndex < _items.Count)
            {
                // RememberList is called before each change to the list, on both paths.
                RememberList();
                item.ItemId = _items[_replaceIndex].ItemId;   // A song keeps its row, so its arrangement connection survives an in-place edit.
                // Keeping the sort order leaves the edited item at its place in the stored order.
                item.SortOrder = _items[_replaceIndex].SortOrder;
                _items[_replaceIndex] = item;
                _selected = _replaceIndex;
                _replaceIndex = -1;
                // Both markers are cleared, so the next add is a plain insert again.
                _insertAt = -1;
                _placed = true;
                BindGrid();
                // During a batch, per-item status messages are suppressed.
                if (!_batchUndo)
                {
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_UpdatedItem"),
                        WorshipTypeCatalog.NameOf(item.Kind, _types), item.Title);
                }
                // Kinds are compared after normalizing, so any spelling that normalizes to "song"
                // gets its lyrics fetched.
                if (string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
                {
                    ScheduleLyricFetch();
                }
                return;
            }
            RememberList();
            // The insert position comes from the chosen spot and the current count.
            int slot = WorshipPlannerSettings.InsertSlot(_insertAt, _items.Count);
            _insertAt = -1;   // Consumed; the next add goes at the end unless a spot is picked again.
            _items.Insert(slot, item);
            _selected = slot;
            _placed = true;
            BindGrid();
            if (!_batchUndo)
            {
                _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_AddedItem"),
                    WorshipTypeCatalog.NameOf(item.Kind, _types), item.Title);
            }
            if (string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
            {
                ScheduleLyricFetch();
            }
        }

        /// <summary>
        /// Swaps the selected item with its neighbour at index + direction. With 0 selected and
        /// direction -1, the target is -1 and nothing moves. The same happens at the last item
        /// moving down.
        /// </summary>
        private void Move(int direction)
        {
            int index = SelectedIndex();
            int target = index + direction;
            if (index < 0 || target < 0 || target >= _items.Count)
            {
                return;
            }
            // The on-air index is worked out from the positions before the swap, then passed on
            // when the structure is saved.
            int next = PresenterPlanEdit.AfterMove(FormPresenterService.OnAirIndex, index, target);
            RememberList();
            WorshipPlanItem moved = _items[index];
            _items[index] = _items[target];
            _items[target] = moved;
            _selected = target;
            BindGrid();
            ShowInline(_selected);
            PersistStructure(next, FormPresenterService.OnAirSlide, false);
        }

        private void RemoveItem()
        {
            RemoveAt(SelectedIndex(), this);
        }

        /// <summary>
        /// Removes one item after confirmation, fixes the selection, saves the plan and republishes
        /// the presenter position. A bad index only shows a prompt to pick an item.
        /// </summary>
        private void RemoveAt(int index, Form promptOwner)
        {
            if (index < 0 || index >= _items.Count)
            {
                _status.Text = Strings.Get("Worship_SelectItem");
                return;
            }
            if (!ConfirmRemove(_items[index], promptOwner ?? this))
            {
                return;
            }
            int before = FormPresenterService.OnAirIndex;
            // The presenter place is computed from the list before removal, using the old index
            // and count.
            PresenterLivePlace place = PresenterPlanEdit.AfterRemove(before, index, _items.Count);
            // Removing the on-air item restarts the presenter at slide 0. Any other removal keeps
            // the current slide.
            int keeps = before == index ? 0 : FormPresenterService.OnAirSlide;
            RememberList();
            _items.RemoveAt(index);
            // The selection follows the list. With five items and the last one (4) selected and
            // removed, it becomes min(4, 3) = 3. With 2 selected and 0 removed, it shifts to 1. An
            // emptied list gives -1.
            if (_selected == index)
            {
                _selected = Math.Min(index, _items.Count - 1);
            }
            else if (_selected > index)
            {
                _selected--;
            }
            BindGrid();
            // No inline view is shown when the list is now empty.
            if (_selected >= 0)
            {
                ShowInline(_selected);
            }
            SavePlan();
            _status.Text = Strings.Get("Worship_ItemRemoved");
            PublishPresenter(place.Index, keeps, place.Blank);
        }

        /// <summary>
        /// Asks whether to remove the item, naming it by title or, if the title is blank, by its
        /// type name. Only the remove button's exact label counts as yes; any other answer keeps
        /// the item.
        /// </summary>
        private bool ConfirmRemove(WorshipPlanItem item, Form owner)
        {
            string itemName = item.Title.Trim();
            if (itemName.Length == 0)
            {
                itemName = WorshipTypeCatalog.NameOf(item.Kind, _types);
            }
            string remove = Strings.Get("Worship_RemoveItemConfirm");
            string choice = FormPromptResponse.Show(Strings.Get("Worship_RemoveItemTitle"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_RemoveItemMessage"), itemName),
                remove,
                false,
                string.Empty,
                Strings.Get("Worship_KeepItem"),
                true,
                string.Empty,
                false,
                owner,
                true,
                true,
                "Worship_RemoveItemConfirm_ToolTip",
                "Worship_KeepItem_ToolTip",
                string.Empty,
                string.Empty,
                false,
                false);
            return string.Equals(choice, remove, StringComparison.Ordinal);
        }

        /// <summary>The buttons on a card run the same order commands.</summary>
        private void CardCommand(int index, string command)
        {
            HandleOrderCommand(index, command);
        }
        #endregion

        #region Popup menu mirroring the main screen

        /// <summary>The Sunday slide PowerPoint for a content type, or an empty string.</summary>
        /// <param name="kind">A workflow type, after normalization.</param>
        private string DeckFileFor(string kind)
        {
            if (kind == "speaker")
            {
                return ShownPowerPoint(_sermonPptx, _sermonDeck);
            }
            if (kind == "prayer")
            {
                return ShownPowerPoint(_prayerPptx, _prayerDeck);
            }
            if (kind == "announcements")
            {
                return ShownPowerPoint(_announcePptx, _announceDeck);
            }
            return string.Empty;
        }

        /// <summary>
        /// A non-empty church path takes priority over the deck that was found. The same holds in
        /// ShownPdf.
        /// </summary>
        private static string ShownPowerPoint(string church, WorshipDeckPresence.Hit shown)
        {
            return church.Length > 0 ? church : shown.PowerPoint;
        }

        private static string ShownPdf(string church, WorshipDeckPresence.Hit shown)
        {
            return church.Length > 0 ? church : shown.Pdf;
        }

        /// <summary>A plan item's own deck file. Predefined decks and generated decks use different sources.</summary>
        private string DeckFileForItem(WorshipPlanItem item)
        {
            // Generated decks are matched by their line source, while other kinds go straight to
            // the kind-based lookup. Check-email maps to the sermon deck, prayer to the prayer
            // deck, and calendar to announcements.
            string kind = WorshipItemKinds.Normalize(item.Kind);
            if (kind == "generated")
            {
                string source = DeckLineSource(item);
                if (string.Equals(source, "check-email", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPowerPoint(_sermonPptx, _sermonDeck);
                }
                if (string.Equals(source, "prayer", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPowerPoint(_prayerPptx, _prayerDeck);
                }
                if (string.Equals(source, "calendar", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPowerPoint(_announcePptx, _announceDeck);
                }
                return string.Empty;
            }
            return DeckFileFor(kind);
        }

        /// <summary>The best deck file to preview for one plan item, or the card falls back to its text.</summary>
        private string DeckPreviewForItem(WorshipPlanItem item)
        {
            // This preview never starts PowerPoint; it only uses files that already exist.
            string saved = PdfForItem(item);
            // First choice is the PDF already rendered for this item.
            if (saved.Length > 0 && File.Exists(saved))
            {
                return saved;
            }
            string pptx = DeckFileForItem(item);
            if (pptx.Length == 0)
            {
                return string.Empty;
            }
            // Next is a PDF beside the deck, so a deck at C:\d\sermon.pptx is previewed from
            // C:\d\sermon.pdf when that file exists.
            string pdf = Path.ChangeExtension(pptx, ".pdf");
            if (pdf.Length > 0 && File.Exists(pdf))
            {
                return pdf;
            }
            // Last is the deck file itself, if present. Otherwise the result is empty and the card
            // shows its text.
            return pptx.Length > 0 && File.Exists(pptx) ? pptx : string.Empty;
        }

        /// <summary>
        /// The rendering job for one plan item, from the Preview button or on its card.
        /// </summary>
        private WorshipPreviewModel ModelFor(WorshipPlanItem item)
        {
            string title = CardTitle(item);
            WorshipPlanItem framed = ForPreview(item);
            WorshipPreviewModel model;
            if (WorshipItemKinds.Normalize(item.Kind) != "song")
            {
                // Items other than songs are described from their deck, or from the cache
                // DeckOrCache supplies for it.
                model = WorshipPreview.Describe(framed, DeckOrCache(item, DeckPreviewForItem(item)), title, null);
            }
            else
            {
                // A song is lyrics: its slide file, then the library text, then the song's own lyrics.
                WorshipSong song = LibrarySongFor(item);
                // Library song data, when found, overrides the item's own title and CCLI number.
                string displayedTitle = (song?.Title ?? title).Trim();
                string ccli = (song?.CcliNumber ?? item.CcliNumber ?? string.Empty).Trim();
                string slide = SongSlide(item, displayedTitle);
                // Library text and song lyrics are looked up only when no slide file exists. With
                // a slide, both stay empty.
                string library = slide.Length == 0 ? WorshipSongContent.LibraryLyrics(_easyLibrary.Text, displayedTitle, ccli) : string.Empty;
                string lyrics = slide.Length == 0 ? WorshipSongContent.ChooseLyrics(library, song?.Lyrics) : string.Empty;
                string order = WorshipItemCapture.Get(item.ItemJson, "songOrder");
                // The saved section order is applied to whichever lyrics were chosen.
                lyrics = SongSectionOrder.Apply(lyrics, order);
                string chart = string.Empty;
                // A stage chart is used only when the library text has no usable lyrics.
                if (!WorshipSongContent.HasUsableLyrics(library))
                {
                    chart = SongStageChart.ApplyOrder(song?.StageChords, song?.Lyrics, order);
                }
                // The key shown comes from the item's key and the library song's key together. The
                // two keys are also kept separately below.
                model = WorshipSongContent.Describe(displayedTitle, ccli, PlanSongLink.EffectiveKey(item.SongKey, song?.SongKey), slide, lyrics, null,
                    song?.SongId ?? item.SongId, song?.Author, song?.Copyright);
                model.StageChords = chart;
                model.DefaultKey = song?.SongKey ?? string.Empty;
                model.ServiceKey = item.SongKey ?? string.Empty;
                WorshipSlideLook defaults = WorshipSlideDefaults.Load(null).Item1;
                // The song's own style is resolved against the saved slide defaults, then the
                // item's JSON overlays its background.
                WorshipSlideLook look = WorshipSlideLook.Resolve(WorshipSlideLook.Parse(song?.SlideStyle), defaults, false, true);
                model.Look = WorshipSlideBackground.Overlay(framed.ItemJson, look, false);
                // A background that names a missing file is replaced by the plan's stored copy when there is one.
                string background = model.Look.Background ?? string.Empty;
                // Any backslash, slash or dot marks the background as a file path. A plain name
                // such as a colour is never checked on disk, while "bg.jpg" that is missing is
                // swapped for the stored copy.
                bool namesFile = background.Contains('\\') || background.Contains('/') || background.Contains('.');
                if (namesFile && !File.Exists(background))
                {
                    string stored = PlanAssetTransfer.OpenPath(PlanAssetIdentity.ReadBackground(item.ItemJson), string.Empty);
                    if (stored.Length > 0)
                    {
                        string backgroundKind = WorshipSlideBackground.KindForFile(model.Look.BackgroundKind, stored);
                        model.Look = model.Look.WithBackground(backgroundKind, stored);
                    }
                }
                if (model.Mode == "lyrics")
                {
                    model.SlideBody = model.Message;   // The slide has no message of its own, so it shows these words.
                }
            }
            // A deck supplies its own slide timings.
            string deck = DeckFileForItem(item);
            // Timing is taken only from a .pptx deck that exists on disk. This applies to songs as
            // well as decks.
            if (deck.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(deck))
            {
                model.TimingPath = deck;
            }
            model.OpenScreen = SourceScreenName(item);
            // PlanIndex is -1 when the item is not in _items.
            model.PlanIndex = _items.IndexOf(item);
            return model;
        }

        /// <summary>True for an item whose slide is a deck opened in its own screen.</summary>
        private bool IsDeckPowerPoint(WorshipPlanItem item)
        {
            return SourceScreenName(item).Length > 0;
        }

        /// <summary>The slide screen an item opens, or an empty string for anything that stays local.</summary>
        private string SourceScreenName(WorshipPlanItem item)
        {
            // The shared screen table is tried first. Generated decks then map by source, and
            // everything else stays local.
            string kind = WorshipItemKinds.Normalize(item.Kind);
            string screen = WorshipDeckOpen.Screen(kind);
            if (screen.Length > 0)
            {
                return screen;
            }
            if (kind != "generated")
            {
                return string.Empty;
            }
            string source = DeckLineSource(item);
            if (source.Equals("check-email", StringComparison.OrdinalIgnoreCase))
            {
                return "SermonNotes";
            }
            if (source.Equals("prayer", StringComparison.OrdinalIgnoreCase))
            {
                return "PrayerRequests";
            }
            return source.Equals("calendar", StringComparison.OrdinalIgnoreCase)
                ? "Announcements" : string.Empty;
        }

        /// <summary>
        /// Opens an item's deck either as a slideshow or for editing. A missing deck is reported
        /// with a message that depends on the source screen.
        /// </summary>
        private void OpenDeckPowerPoint(WorshipPlanItem item, bool slideshow)
        {
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_SampleOpen");
                return;
            }
            string file = DeckFileForItem(item);
            string screen = SourceScreenName(item);
            int planId;
            string lineKey;
            // An empty path gives the general missing-deck message. Otherwise the message names
            // the sermon, prayer or announcements view.
            string failure = file.Length == 0 ? Strings.Get("Worship_DeckFileMissing")
                : Strings.Get(screen == "PrayerRequests" ? "Worship_ViewMissingPrayer"
                    : screen == "Announcements" ? "Worship_ViewMissingAnnouncements" : "Worship_ViewMissingSermon");
            PowerPointFileOpen.Open(ActionForm, file, slideshow, failure);
            // The file is watched and published only when it is opened for editing and exists on
            // disk.
            if (!slideshow && file.Length > 0 && File.Exists(file))
            {
                lineKey = RememberAssetLine(item);
                WatchEditedFile(file, lineKey, false);
                // Item id, plan id, line key and revision are copied now, so the completion
                // callback refers to this plan and item even if the planner changes meanwhile.
                int itemId = item.ItemId;
                planId = _plan.PlanId;
                int revision = _plan.Revision;
                PlanAssetTransfer.Publish(file, revision, notice => OnAssetStored(planId, lineKey, itemId, notice, false));
            }
        }

        /// <summary>The slide file shown for a song item: the library's named slide, then the arrangement's first slide file.</summary>
        private string SongSlide(WorshipPlanItem item, string title)
        {
            // A named slide in the library text is used first. Sample mode, or an item with no
            // arrangement, stops here even when nothing was found.
            string named = WorshipSongContent.FindNamedSlide(_easyLibrary.Text, title, null);
            if (named.Length > 0 || _sample || item.ArrangementId <= 0)
            {
                return named;
            }
            try
            {
                // Otherwise the first arrangement file that is a slide, can be read back, and is
                // written to a temporary path is used.
                foreach (ArrangementFile file in SongArrangementDatabase.Instance.ListFiles(item.ArrangementId))
                {
                    if (!WorshipSongContent.IsSlideFile(file.FileName))
                    {
                        continue;
                    }
                    (string name, string kind, byte[] body)? saved = SongArrangementDatabase.Instance.ReadFile(file.FileId);
                    if (saved == null)
                    {
                        continue;
                    }
                    string path = WorshipSongContent.WriteTempSlide(saved.Value.name, saved.Value.body);
                    if (path.Length > 0)
                    {
                        return path;
                    }
                }
            }
            catch (Exception ex)   // An unreadable chart falls back to the library text rather than stopping Preview.
            {
                SimpleFileLogger.LogWarning("A song chart could not be opened for the preview. " + ex.Message, null);
            }
            return string.Empty;
        }

        /// <summary>The PDF Export already rendered for a card, choosing this item's own deck.</summary>
        private string PdfForItem(WorshipPlanItem item)
        {
            // Mirrors DeckFileForItem but returns the rendered PDF for each source and kind.
            string kind = WorshipItemKinds.Normalize(item.Kind);
            if (kind == "generated")
            {
                string source = DeckLineSource(item);
                if (string.Equals(source, "check-email", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPdf(_sermonPdf, _sermonDeck);
                }
                if (string.Equals(source, "prayer", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPdf(_prayerPdf, _prayerDeck);
                }
                if (string.Equals(source, "calendar", StringComparison.OrdinalIgnoreCase))
                {
                    return ShownPdf(_announcePdf, _announceDeck);
                }
                return string.Empty;
            }
            if (kind == "speaker")
            {
                return ShownPdf(_sermonPdf, _sermonDeck);
            }
            if (kind == "prayer")
            {
                return ShownPdf(_prayerPdf, _prayerDeck);
            }
            if (kind == "announcements")
            {
                return ShownPdf(_announcePdf, _announceDeck);
            }
            return string.Empty;
        }

        private void ViewItem(int index)
        {
            PreviewItem(index);
        }

        /// <summary>
        /// index must be a valid position in _items; it is not checked here. Generated decks are
        /// mapped to speaker, prayer or announcements through WorshipGeneratedDeckMatch and then
        /// open the same screens as those kinds.
        /// </summary>
        private void EditItem(int index)
        {
            string kind = WorshipItemKinds.Normalize(_items[index].Kind);
            if (kind == "generated")
            {
                WorshipPlanItem generated = _items[index];
                // This lookup uses the generated deck list directly, not DeckLineSource.
                string source = WorshipGeneratedDeckMatch.SourceFor(generated.Kind, generated.Title, generated.GeneratedDeckId, _generatedDecks);
                if (string.Equals(source, "check-email", StringComparison.OrdinalIgnoreCase))
                {
                    kind = "speaker";
                }
                else if (string.Equals(source, "prayer", StringComparison.OrdinalIgnoreCase))
                {
                    kind = "prayer";
                }
                else if (string.Equals(source, "calendar", StringComparison.OrdinalIgnoreCase))
                {
                    kind = "announcements";
                }
            }
            if (kind == "speaker")
            {
                OpenDeck("SermonNotes");
                return;
            }
            if (kind == "prayer")
            {
                OpenDeck("PrayerRequests");
                return;
            }
            if (kind == "announcements")
            {
                OpenDeck("Announcements");
                return;
            }
            if (kind == "song")
            {
                EditSong(index);
                return;
            }
            // Kinds with no deck screen and no song editor only get a status message.
            _status.Text = Strings.Get("Worship_CardNothingToOpen");
        }
        #endregion

        #region Dialog commands

        /// <summary>
        /// Order keys are handled before the form's own command keys.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Order keys are tried first. When TryOrderKey handles one, the key is consumed and
            // the base form never sees it.
            if (TryOrderKey(keyData))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Reports whether keyboard focus is in a text-entry control, so key commands can leave
        /// typing alone.
        /// </summary>
        private bool TypingInBox()
        {
            Control focused = ActiveControl;
            // Nested container controls report their own active child, so the loop walks down to
            // the innermost focused control. A text box inside a user control is therefore found.
            while (true)
            {
                ContainerControl container = focused as ContainerControl;
                if (container == null || container.ActiveControl == null)
                {
                    break;
                }
                focused = container.ActiveControl;
            }
            // No focus at all gives null, which matches none of these types, so the result is
            // false.
            return focused is TextBoxBase || focused is ComboBox || focused is NumericUpDown || focused is DateTimePicker;
        }

        #endregion
    }
}
