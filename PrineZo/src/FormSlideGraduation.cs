/*
 * Collects graduates, their photos and a song list in memory, then hands them to
 * SlideGraduation.TryBuild to write a deck into the save folder. The detail boxes show one
 * graduate at a time. _shown records which list entry they belong to, and KeepPerson copies them
 * back before any selection change, sort, move or build. _loading silences the change handlers
 * while lists are rebound from code. Photos reach the selected graduate through AddPhotos; library
 * items with no usable file are written to temp files that are deleted when the form closes. As a
 * dialog, a successful build closes with OK and TryShow returns ResultKey; inside a host panel the
 * page stays open and raises DeckMade instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Builds a graduation deck from a list of graduates, each with a name,
    /// school, plans and photos, plus the songs that play under it.
    /// </summary>
    /// <remarks>
    /// The page opens as a dialog or sits inside a host panel. One or more
    /// graduates can be added, and photos can come from a folder, a file,
    /// the Media Library, the phone inbox or a web search.
    /// </remarks>
    public class FormSlideGraduation : Form
    {
        /// <summary>
        /// True while lists or boxes are filled from code, so the selection and toggle handlers
        /// skip KeepPerson and re-sorting. Without it, setting SelectedIndex during a rebind would
        /// save the boxes, still showing the old graduate, into the newly selected one.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Set by PlaceIn. After a successful build it makes ButtonMake_Click raise DeckMade and
        /// stay open instead of closing with OK.
        /// </summary>
        private bool _hosted;

        /// <summary>
        /// The graduates in their current order. The list box rows match this list index for index,
        /// because BindPeople rebuilds the rows from it.
        /// </summary>
        private readonly List<GraduateEntry> _people = new List<GraduateEntry>();
        /// <summary>
        /// Full paths of the chosen songs, in play order. Only files that pass SlideMontage.IsAudio
        /// and exist on disk are added.
        /// </summary>
        private readonly List<string> _songs = new List<string>();
        /// <summary>
        /// Temp image files written by FileFromItem. FormSlideGraduation_FormClosed deletes them.
        /// </summary>
        private readonly List<string> _temps = new List<string>();
        /// <summary>
        /// Passed to TryBuild as the place to save. A null folder is stored as an empty string.
        /// </summary>
        private string _saveFolder = string.Empty;
        /// <summary>
        /// Index in _people of the graduate whose values the detail boxes hold, or -1 when none is
        /// shown. KeepPerson writes back to this index, not to the current selection.
        /// </summary>
        private int _shown = -1;

        /// <summary>
        /// Set only after TryBuild succeeds, as the deck folder (or "graduation" when that is
        /// empty), a slash and the slug.
        /// </summary>
        public string ResultKey { get; private set; } = string.Empty;

        /// <summary>Raised after a deck is written beside the flow.</summary>
        internal event EventHandler DeckMade;

        /// <summary>
        /// Seconds per slide range from 1 to 3600 with a default of 5, and fade from 0 to 10 with a
        /// default of 2. Alphabetical order and loop play start on.
        /// </summary>
        public FormSlideGraduation()
        {
            InitializeComponent();
            NumericSeconds.Value = 5;
            NumericSeconds.Minimum = 1;
            NumericSeconds.Maximum = 3600;
            NumericFade.Value = 2;
            NumericFade.Minimum = 0;
            NumericFade.Maximum = 10;
            ToggleAlpha.Checked = true;
            ToggleLoop.Checked = true;
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            CancelButton = ButtonClose;
            Text = Strings.Get("SlideGraduation_Form_Text");
            FormClosed += FormSlideGraduation_FormClosed;
        }

        /// <summary>The button that builds and saves the deck.</summary>
        internal RockPillButton BuildButton { get { return ButtonMake; } }

        /// <summary>Opens the graduation maker as a modal dialog over a saved folder.</summary>
        public static bool TryShow(Form owner, string saveFolder, out string key)
        {
            // The using block disposes the form once the dialog returns, so ResultKey is read into
            // key before that happens.
            using (FormSlideGraduation form = new FormSlideGraduation())
            {
                form._saveFolder = saveFolder ?? string.Empty;
                bool saved = OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK;
                key = saved ? form.ResultKey : string.Empty;
                return saved;
            }
        }

        /// <summary>
        /// Shows the graduation maker inside a host panel instead of as a
        /// popup, without its header and bottom bars.
        /// </summary>
        /// <param name="host">The panel the page is hosted in.</param>
        /// <param name="saveFolder">The flow's folder, where the page is saved.</param>
        internal void PlaceIn(Control host, string saveFolder)
        {
            // A Form must stop being top level before it can be added to another control's
            // Controls. Clearing CancelButton keeps Escape from closing a page that lives inside
            // the host.
            _hosted = true;
            _saveFolder = saveFolder ?? string.Empty;
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ControlBox = false;
            CancelButton = null;
            RockHeaderBar.Visible = false;
            RockBottomBar.Visible = false;
            Dock = DockStyle.Fill;
            // Only adds the page when it is not already in this host, so a second call does not
            // add it twice.
            if (Parent != host)
            {
                host.Controls.Add(this);
            }
            Visible = true;
        }

        /// <summary>Re-points the page at the current flow's folder.</summary>
        internal void UseSaveFolder(string saveFolder)
        {
            _saveFolder = saveFolder ?? string.Empty;
        }

        private void ToggleAlpha_CheckedChanged(object sender, EventArgs e)
        {
            // When MoveGraduate turns the toggle off from code, _loading is set, so a manual
            // reorder is not undone by a re-sort.
            if (_loading) return;
            // Saves pending edits before sorting. The sort moves entries, and _shown would then
            // point at a different graduate.
            KeepPerson(_shown);
            if (ToggleAlpha.Checked)
            {
                SortPeople();
            }
            // Selects the first graduate after sorting, because the old index no longer names the
            // same person.
            BindPeople(0);
            Say(Strings.Get(ToggleAlpha.Checked ? "SlideGraduation_AlphaOn" : "SlideGraduation_AlphaOff"));
        }

        private void ToggleLoop_CheckedChanged(object sender, EventArgs e)
        {
            // Skips the status message while the form is still being built, before it has a window
            // handle.
            if (!IsHandleCreated) return;
            Say(Strings.Get(ToggleLoop.Checked ? "SlideMontage_LoopOn" : "SlideMontage_LoopOff"));
        }

        private void ListGraduates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            // Saves the boxes into the graduate that was shown, using the old _shown, before
            // switching to the new selection.
            KeepPerson(_shown);
            _shown = ListGraduates.SelectedIndex;
            ShowPerson();
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // Saves pending edits, then adds a blank graduate and selects it as the last row.
            KeepPerson(_shown);
            _people.Add(new GraduateEntry());
            BindPeople(_people.Count - 1);
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            int index = ListGraduates.SelectedIndex;
            if (index < 0 || index >= _people.Count)
            {
                Say(Strings.Get("SlideGraduation_NeedGraduate"));
                return;
            }
            // Edits still in the boxes for the removed graduate are dropped, since KeepPerson is
            // not called here.
            _people.RemoveAt(index);
            _shown = -1;
            // Keeps the selection at the same position, or on the new last row if the last one was
            // removed. With 3 graduates, removing index 2 selects 1, and removing index 0 selects
            // 0, which is now the old second entry. If the list becomes empty, the result is -1
            // and nothing is selected.
            int select = index >= _people.Count ? _people.Count - 1 : index;
            BindPeople(select);
        }

        private void ButtonUp_Click(object sender, EventArgs e)
        {
            MoveGraduate(-1);
        }

        private void ButtonDown_Click(object sender, EventArgs e)
        {
            MoveGraduate(1);
        }

        private void ButtonFolder_Click(object sender, EventArgs e)
        {
            if (!RequirePerson()) return;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Strings.Get("SlideGraduation_FolderPrompt");
                dialog.UseDescriptionForTitle = true;
                // Starts the browser at the first removable drive when one is found; otherwise the
                // dialog uses its own default.
                string drive = MediaFolderImport.FirstRemovableRoot();
                if (!string.IsNullOrEmpty(drive))
                {
                    dialog.SelectedPath = drive;
                }
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // Every media file in the folder is offered, and AddPhotos keeps only the existing
                // picture files.
                AddPhotos(MediaFolderImport.ListMediaFiles(dialog.SelectedPath));
            }
        }

        private async void ButtonFile_Click(object sender, EventArgs e)
        {
            if (!RequirePerson()) return;
            MediaLibraryPictureChoice choice = await MediaLibraryPicture.ChooseAsync(this, sender as Button, false, true);
            // A null choice means the picker was dismissed, so nothing is added and no message is
            // shown.
            if (choice == null) return;
            AddPhotos(new string[] { choice.Path });
        }

        private async void ButtonLibrary_Click(object sender, EventArgs e)
        {
            if (!RequirePerson()) return;
            MediaItem item = await MediaLibraryOpen.ChooseAsync(this, ButtonLibrary);
            string path = FileFromItem(item);
            // A null path with a null item means the user cancelled, so no message appears. A
            // chosen item with no usable image reports that nothing was added.
            if (path == null)
            {
                if (item != null) Say(Strings.Get("SlideGraduation_NoneAdded"));
                return;
            }
            AddPhotos(new string[] { path });
        }

        private void ButtonPhone_Click(object sender, EventArgs e)
        {
            FormMediaPhone.Show(this);
            Say(Strings.Get("SlideGraduation_PhoneInbox"));
        }

        private void ButtonUrl_Click(object sender, EventArgs e)
        {
            if (!RequirePerson()) return;
            int id = FormMediaWebSearch.Show(this);
            // An id of zero or less means no item came back from the web search.
            if (id <= 0) return;
            MediaItem item = null;
            try
            {
                item = MediaLibraryDatabase.Instance.Get(id);
            }
            catch (Exception)
            {
                // A failed database lookup is treated like a missing item, so the user only sees
                // that nothing was added.
                item = null;
            }
            string path = FileFromItem(item);
            if (path == null)
            {
                Say(Strings.Get("SlideGraduation_NoneAdded"));
                return;
            }
            AddPhotos(new string[] { path });
        }

        private void ButtonRemovePhoto_Click(object sender, EventArgs e)
        {
            GraduateEntry person = Current();
            int index = ListPhotos.SelectedIndex;
            if (person == null || index < 0 || index >= person.Photos.Count)
            {
                Say(Strings.Get("SlideGraduation_NeedPhoto"));
                return;
            }
            person.Photos.RemoveAt(index);
            // Clamps the selection in the same way graduate removal does.
            int select = index >= person.Photos.Count ? person.Photos.Count - 1 : index;
            BindPhotos(select);
        }

        private void ButtonPhotoUp_Click(object sender, EventArgs e)
        {
            MovePhoto(-1);
        }

        private void ButtonPhotoDown_Click(object sender, EventArgs e)
        {
            MovePhoto(1);
        }

        private void ButtonMusic_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Strings.Get("SlideMontage_MusicFilter");
                dialog.Multiselect = true;
                dialog.CheckFileExists = true;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                // Counts only files that are audio and still exist, so a selection that adds
                // nothing shows the need-music message.
                int added = 0;
                foreach (string file in dialog.FileNames)
                {
                    if (SlideMontage.IsAudio(file) && File.Exists(file))
                    {
                        _songs.Add(file);
                        added++;
                    }
                }
                // Selects the last song in the list, the newest one added. When the list is empty
                // this is -1 and BindSongs selects nothing.
                BindSongs(_songs.Count - 1);
                Say(Strings.Get(added == 0 ? "SlideMontage_NeedMusic" : "SlideMontage_MusicChosen"));
            }
        }

        private void ButtonClearMusic_Click(object sender, EventArgs e)
        {
            int index = ListSongs.SelectedIndex;
            if (index < 0 || index >= _songs.Count)
            {
                Say(Strings.Get("SlideMontage_NeedSong"));
                return;
            }
            _songs.RemoveAt(index);
            int select = index >= _songs.Count ? _songs.Count - 1 : index;
            BindSongs(select);
        }

        private void ButtonSongUp_Click(object sender, EventArgs e)
        {
            MoveSong(-1);
        }

        private void ButtonSongDown_Click(object sender, EventArgs e)
        {
            MoveSong(1);
        }

        private void ButtonMake_Click(object sender, EventArgs e)
        {
            // Saves the shown graduate's boxes first, so the checks below see the latest edits.
            KeepPerson(_shown);
            string name = TextBoxName.Text.Trim();
            if (name.Length == 0)
            {
                Say(Strings.Get("SlideGraduation_NeedName"));
                return;
            }
            if (_people.Count == 0)
            {
                Say(Strings.Get("SlideGraduation_NeedGraduate"));
                return;
            }
            // Stops at the first graduate with a blank name or no photos. Each graduate needs both
            // before anything is built.
            foreach (GraduateEntry person in _people)
            {
                if (string.IsNullOrWhiteSpace(person.Name))
                {
                    Say(Strings.Get("SlideGraduation_NeedPerson"));
                    return;
                }
                if (person.Photos.Count == 0)
                {
                    Say(Strings.Get("SlideGraduation_NeedPhoto"));
                    return;
                }
            }
            string code;
            OneOffDeck made;
            // The seconds and fade values are whole numbers because the spinners have no decimal
            // places. Loop mode is passed as "loop", and otherwise "sequence".
            bool ok = SlideGraduation.TryBuild(name, null, _people, ToggleAlpha.Checked, _songs,
                ToggleLoop.Checked ? "loop" : "sequence",
                (int)NumericFade.Value, (int)NumericSeconds.Value, _saveFolder, out made, out code);
            if (!ok)
            {
                // On failure the code from TryBuild becomes a user message and the page stays open
                // for corrections.
                Say(CodeText(code));
                return;
            }
            // For example, folder "class-a" and slug "jones" give "class-a/jones", and an empty
            // folder gives "graduation/jones".
            ResultKey = (string.IsNullOrEmpty(made.Folder) ? "graduation" : made.Folder) + "/" + made.Slug;
            if (_hosted)
            {
                Say(Strings.Get("SlideDeckBuilder_Saved"));
                DeckMade?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Setting DialogResult to OK is what makes TryShow report success and return
            // ResultKey.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("SlideGraduation_Help"), "Media Library", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormSlideGraduation_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Each file is removed separately. An IOException on one file leaves that file and
            // moves on to the next.
            foreach (string temp in _temps)
            {
                try
                {
                    if (File.Exists(temp)) File.Delete(temp);
                }
                catch (IOException)
                {
                }
            }
        }

        private void MoveGraduate(int direction)
        {
            // Saves the boxes before reordering, because afterwards _shown would no longer match.
            KeepPerson(_shown);
            int index = ListGraduates.SelectedIndex;
            int other = index + direction;
            // Refuses when nothing is selected or the move would go past either end, for example
            // moving up from index 0.
            if (index < 0 || other < 0 || other >= _people.Count)
            {
                Say(Strings.Get("SlideGraduation_NeedGraduate"));
                return;
            }
            _loading = true;
            // A manual order cannot coexist with alphabetical play, so the toggle is turned off.
            // _loading keeps its handler from re-sorting and rebinding.
            ToggleAlpha.Checked = false;
            _loading = false;
            GraduateEntry entry = _people[index];
            _people.RemoveAt(index);
            // Removing then inserting at index + direction swaps the neighbours. With A,B,C,
            // moving B (index 1) down puts it at 2, giving A,C,B.
            _people.Insert(other, entry);
            BindPeople(other);
        }

        private void MovePhoto(int direction)
        {
            GraduateEntry person = Current();
            int index = ListPhotos.SelectedIndex;
            int other = index + direction;
            // The same bounds rules as MoveGraduate apply, plus a graduate must be selected.
            if (person == null || index < 0 || other < 0 || other >= person.Photos.Count)
            {
                Say(Strings.Get("SlideGraduation_NeedPhoto"));
                return;
            }
            string path = person.Photos[index];
            person.Photos.RemoveAt(index);
            person.Photos.Insert(other, path);
            BindPhotos(other);
        }

        private void MoveSong(int direction)
        {
            int index = ListSongs.SelectedIndex;
            int other = index + direction;
            if (index < 0 || other < 0 || other >= _songs.Count)
            {
                Say(Strings.Get("SlideMontage_NeedSong"));
                return;
            }
            string path = _songs[index];
            _songs.RemoveAt(index);
            _songs.Insert(other, path);
            BindSongs(other);
        }

        /// <summary>
        /// Adds good photos from a sequence of paths onto the graduate on
        /// screen and shows them in the list.
        /// </summary>
        private void AddPhotos(IEnumerable<string> paths)
        {
            GraduateEntry person = Current();
            if (person == null)
            {
                Say(Strings.Get("SlideGraduation_NeedGraduate"));
                return;
            }
            int added = 0;
            foreach (string path in paths)
            {
                if (string.IsNullOrWhiteSpace(path)) continue;
                // Blank paths, missing files and non-pictures are skipped without a message. The
                // same path can be added more than once.
                if (!File.Exists(path) || !SlideMontage.IsPicture(path)) continue;
                person.Photos.Add(path);
                added++;
            }
            // Selects the newest photo. With no photos this is -1, which leaves the list
            // unselected.
            BindPhotos(person.Photos.Count - 1);
            Say(Strings.Get(added == 0 ? "SlideGraduation_NoneAdded" : "SlideGraduation_Added"));
        }

        /// <summary>Puts the graduates into alphabetical play order.</summary>
        private void SortPeople()
        {
            // InPlayOrder with true supplies the alphabetical order, and _people is refilled with
            // it in place so the same list object stays shared.
            IReadOnlyList<GraduateEntry> ordered = SlideGraduation.InPlayOrder(_people, true);
            _people.Clear();
            _people.AddRange(ordered);
        }

        /// <summary>
        /// Lists the graduates and shows the graduate at an index, clamped to
        /// the list.
        /// </summary>
        private void BindPeople(int select)
        {
            _loading = true;
            ListGraduates.Items.Clear();
            foreach (GraduateEntry entry in _people)
            {
                // A graduate with a blank name shows a placeholder. Each row ends with the photo
                // count, for example "Ana Ruiz (3)".
                string label = string.IsNullOrWhiteSpace(entry.Name) ? Strings.Get("SlideGraduation_NewPerson") : entry.Name.Trim();
                ListGraduates.Items.Add(label + " (" + entry.Photos.Count.ToString(CultureInfo.CurrentCulture) + ")");
            }
            // An out-of-range index, such as -1 after the last graduate is removed, falls back to
            // the first row when any rows remain.
            if (select >= 0 && select < ListGraduates.Items.Count)
            {
                ListGraduates.SelectedIndex = select;
            }
            else if (ListGraduates.Items.Count > 0)
            {
                ListGraduates.SelectedIndex = 0;
            }
            // Records the graduate now in the boxes. _loading stays true until here, so the
            // SelectedIndexChanged raised above did not save anything.
            _shown = ListGraduates.SelectedIndex;
            _loading = false;
            // Runs after _loading is cleared, and ShowPerson sets it again while it fills the
            // boxes.
            ShowPerson();
        }

        /// <summary>Fills the name and details boxes with a graduate's settings.</summary>
        private void ShowPerson()
        {
            _loading = true;
            GraduateEntry person = Current();
            // With no graduate selected, the boxes are cleared to empty strings.
            TextGradName.Text = person?.Name ?? string.Empty;
            TextSchool.Text = person?.School ?? string.Empty;
            TextPlans.Text = person?.Plans ?? string.Empty;
            BindPhotos(person != null && person.Photos.Count > 0 ? 0 : -1);
            _loading = false;
        }

        /// <summary>
        /// Lists the photos of the graduate on screen and selects one, clamped
        /// to the list.
        /// </summary>
        private void BindPhotos(int select)
        {
            // Reads the graduate from the list selection, so callers must select the graduate
            // before binding its photos.
            ListPhotos.Items.Clear();
            GraduateEntry person = Current();
            if (person != null)
            {
                foreach (string photo in person.Photos)
                {
                    // Shows only the file name; the full path stays in the graduate's Photos list.
                    ListPhotos.Items.Add(Path.GetFileName(photo));
                }
            }
            // Any index that is not in range selects the first photo when there is one, and leaves
            // the list unselected when it is empty.
            if (select >= 0 && select < ListPhotos.Items.Count)
            {
                ListPhotos.SelectedIndex = select;
            }
            else if (ListPhotos.Items.Count > 0)
            {
                ListPhotos.SelectedIndex = 0;
            }
        }

        /// <summary>Lists the chosen songs and selects one, clamped to the list.</summary>
        private void BindSongs(int select)
        {
            ListSongs.Items.Clear();
            foreach (string song in _songs)
            {
                ListSongs.Items.Add(Path.GetFileName(song));
            }
            // Uses the same clamping rule as BindPhotos.
            if (select >= 0 && select < ListSongs.Items.Count)
            {
                ListSongs.SelectedIndex = select;
            }
            else if (ListSongs.Items.Count > 0)
            {
                ListSongs.SelectedIndex = 0;
            }
        }

        /// <summary>Saves the name and details boxes back into a graduate.</summary>
        private void KeepPerson(int index)
        {
            // An index of -1 or one past the end, as after removal or before any graduate exists,
            // is ignored.
            if (index < 0 || index >= _people.Count) return;
            // Values are trimmed as they are saved, so names made only of spaces become empty and
            // fail the build checks.
            _people[index].Name = TextGradName.Text.Trim();
            _people[index].School = TextSchool.Text.Trim();
            _people[index].Plans = TextPlans.Text.Trim();
        }

        private GraduateEntry Current()
        {
            // Follows the list selection, which can differ from _shown inside SelectedIndexChanged
            // before _shown is updated.
            int index = ListGraduates.SelectedIndex;
            if (index < 0 || index >= _people.Count) return null;
            return _people[index];
        }

        /// <summary>Assures a graduate is selected, saying so if not.</summary>
        private bool RequirePerson()
        {
            if (Current() != null) return true;
            Say(Strings.Get("SlideGraduation_NeedGraduate"));
            return false;
        }

        /// <summary>
        /// Turns a media library item into a file path the deck reads. The
        /// full item is fetched when the one given carries no photo bytes.
        /// </summary>
        private string FileFromItem(MediaItem item)
        {
            if (item == null) return null;
            MediaItem full = item;
            // Fetches the full record only when the item carries no image bytes and has a positive
            // id. A null or failed lookup falls back to the item as given.
            if (item.ImageData == null || item.ImageData.Length == 0)
            {
                if (item.Id > 0)
                {
                    try
                    {
                        full = MediaLibraryDatabase.Instance.Get(item.Id) ?? item;
                    }
                    catch (Exception)
                    {
                        full = item;
                    }
                }
            }
            // An existing picture file at the storage location is used as it is, and no temp copy
            // is made.
            if (!string.IsNullOrWhiteSpace(full.StorageLocation) && File.Exists(full.StorageLocation)
                && SlideMontage.IsPicture(full.StorageLocation))
            {
                return full.StorageLocation;
            }
            if (full.ImageData != null && full.ImageData.Length > 0)
            {
                // Bytes that start with FF D8 are given a .jpg name; any other content is named
                // .png.
                string ext = full.ImageData.Length >= 2 && full.ImageData[0] == 0xFF && full.ImageData[1] == 0xD8 ? ".jpg" : ".png";
                // A GUID in the name keeps every temp file unique. The path goes into _temps so
                // the file is deleted on close.
                string temp = Path.Combine(Path.GetTempPath(), "sw-grad-" + Guid.NewGuid().ToString("N") + ext);
                File.WriteAllBytes(temp, full.ImageData);
                _temps.Add(temp);
                return temp;
            }
            return null;
        }

        private void Say(string text)
        {
            // A null message clears the status line.
            LabelStatus.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Maps a TryBuild failure code to a status message. Any code other than the ones listed,
        /// including null, shows the invalid-name message.
        /// </summary>
        private static string CodeText(string code)
        {
            if (code == "exists")
            {
                return Strings.Get("SlideMontage_FolderExists");
            }
            if (code == "empty")
            {
                return Strings.Get("SlideGraduation_NeedPhoto");
            }
            if (code == "music")
            {
                // For a music failure, the message names the file SlideMontage reported, or shows
                // an empty name when none was recorded.
                string bad = string.IsNullOrWhiteSpace(SlideMontage.LastMusicProblem) ? string.Empty : Path.GetFileName(SlideMontage.LastMusicProblem);
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("SlideMontage_MusicFailed"), bad);
            }
            return Strings.Get("SlideMontage_InvalidName");
        }

        /// <summary>
        /// Holds disposable designer components. It can be null, which Dispose checks for.
        /// </summary>
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelName;
        private TextBox TextBoxName;
        private RockToggle ToggleAlpha;
        private Label LabelSeconds;
        private NumericUpDown NumericSeconds;
        private Label LabelMusic;
        private RockToggle ToggleLoop;
        private Label LabelFade;
        private NumericUpDown NumericFade;
        private ListBox ListSongs;
        private RockPillButton ButtonMusic;
        private RockPillButton ButtonSongUp;
        private RockPillButton ButtonSongDown;
        private RockPillButton ButtonClearMusic;
        private Label LabelGraduates;
        private ListBox ListGraduates;
        private RockPillButton ButtonAdd;
        private RockPillButton ButtonRemove;
        private RockPillButton ButtonUp;
        private RockPillButton ButtonDown;
        private Label LabelGradName;
        private TextBox TextGradName;
        private Label LabelSchool;
        private TextBox TextSchool;
        private Label LabelPlans;
        private TextBox TextPlans;
        private Label LabelPhotos;
        private ListBox ListPhotos;
        private RockPillButton ButtonFolder;
        private RockPillButton ButtonFile;
        private RockPillButton ButtonLibrary;
        private RockPillButton ButtonPhone;
        private RockPillButton ButtonUrl;
        private RockPillButton ButtonRemovePhoto;
        private RockPillButton ButtonPhotoUp;
        private RockPillButton ButtonPhotoDown;
        private Label LabelStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonMake;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls: a 64-pixel header docked top, a 72-pixel bottom bar
        /// docked bottom, and the body panel filling the rest. The body is added before the bars,
        /// so WinForms docks the bars first and the body takes only the space left between them.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelName = new Label();
            TextBoxName = new TextBox();
            ToggleAlpha = new RockToggle();
            LabelSeconds = new Label();
            NumericSeconds = new NumericUpDown();
            LabelMusic = new Label();
            ToggleLoop = new RockToggle();
            LabelFade = new Label();
            NumericFade = new NumericUpDown();
            ListSongs = new ListBox();
            ButtonMusic = new RockPillButton();
            ButtonSongUp = new RockPillButton();
            ButtonSongDown = new RockPillButton();
            ButtonClearMusic = new RockPillButton();
            LabelGraduates = new Label();
            ListGraduates = new ListBox();
            ButtonAdd = new RockPillButton();
            ButtonRemove = new RockPillButton();
            ButtonUp = new RockPillButton();
            ButtonDown = new RockPillButton();
            LabelGradName = new Label();
            TextGradName = new TextBox();
            LabelSchool = new Label();
            TextSchool = new TextBox();
            LabelPlans = new Label();
            TextPlans = new TextBox();
            LabelPhotos = new Label();
            ListPhotos = new ListBox();
            ButtonFolder = new RockPillButton();
            ButtonFile = new RockPillButton();
            ButtonLibrary = new RockPillButton();
            ButtonPhone = new RockPillButton();
            ButtonUrl = new RockPillButton();
            ButtonRemovePhoto = new RockPillButton();
            ButtonPhotoUp = new RockPillButton();
            ButtonPhotoDown = new RockPillButton();
            LabelStatus = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonMake = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((ISupportInitialize)NumericSeconds).BeginInit();
            ((ISupportInitialize)NumericFade).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1320, 64);
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(16, 14);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(280, 36);
            LabelBrand.Text = Strings.Get("SlideGraduation_Brand");
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI", 16F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(320, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(960, 36);
            LabelPageTitle.Text = Strings.Get("SlideGraduation_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelName);
            PanelBody.Controls.Add(TextBoxName);
            PanelBody.Controls.Add(ToggleAlpha);
            PanelBody.Controls.Add(LabelSeconds);
            PanelBody.Controls.Add(NumericSeconds);
            PanelBody.Controls.Add(LabelMusic);
            PanelBody.Controls.Add(ToggleLoop);
            PanelBody.Controls.Add(LabelFade);
            PanelBody.Controls.Add(NumericFade);
            PanelBody.Controls.Add(ButtonMusic);
            PanelBody.Controls.Add(ButtonSongUp);
            PanelBody.Controls.Add(ButtonSongDown);
            PanelBody.Controls.Add(ButtonClearMusic);
            PanelBody.Controls.Add(ListSongs);
            PanelBody.Controls.Add(LabelGraduates);
            PanelBody.Controls.Add(ListGraduates);
            PanelBody.Controls.Add(ButtonAdd);
            PanelBody.Controls.Add(ButtonRemove);
            PanelBody.Controls.Add(ButtonUp);
            PanelBody.Controls.Add(ButtonDown);
            PanelBody.Controls.Add(LabelGradName);
            PanelBody.Controls.Add(TextGradName);
            PanelBody.Controls.Add(LabelSchool);
            PanelBody.Controls.Add(TextSchool);
            PanelBody.Controls.Add(LabelPlans);
            PanelBody.Controls.Add(TextPlans);
            PanelBody.Controls.Add(LabelPhotos);
            PanelBody.Controls.Add(ListPhotos);
            PanelBody.Controls.Add(ButtonFolder);
            PanelBody.Controls.Add(ButtonFile);
            PanelBody.Controls.Add(ButtonLibrary);
            PanelBody.Controls.Add(ButtonPhone);
            PanelBody.Controls.Add(ButtonUrl);
            PanelBody.Controls.Add(ButtonRemovePhoto);
            PanelBody.Controls.Add(ButtonPhotoUp);
            PanelBody.Controls.Add(ButtonPhotoDown);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            //
            // LabelName
            //
            LabelName.Font = new Font("Segoe UI", 12F);
            LabelName.ForeColor = RockTheme.Label;
            LabelName.Location = new Point(16, 12);
            LabelName.Name = "LabelName";
            LabelName.Size = new Size(70, 32);
            LabelName.Text = Strings.Get("SlideGraduation_LabelName_Text");
            LabelName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxName
            //
            TextBoxName.Font = new Font("Segoe UI", 12F);
            TextBoxName.Location = new Point(90, 12);
            TextBoxName.Name = "TextBoxName";
            TextBoxName.Size = new Size(360, 32);
            //
            // ToggleAlpha
            //
            ToggleAlpha.Checked = true;
            ToggleAlpha.Font = new Font("Segoe UI", 15F);
            ToggleAlpha.Location = new Point(466, 8);
            ToggleAlpha.Name = "ToggleAlpha";
            ToggleAlpha.Size = new Size(280, 48);
            ToggleAlpha.Text = Strings.Get("SlideGraduation_ToggleAlpha_Text");
            ToggleAlpha.CheckedChanged += ToggleAlpha_CheckedChanged;
            //
            // LabelSeconds
            //
            LabelSeconds.Font = new Font("Segoe UI", 12F);
            LabelSeconds.ForeColor = RockTheme.Label;
            LabelSeconds.Location = new Point(760, 12);
            LabelSeconds.Name = "LabelSeconds";
            LabelSeconds.Size = new Size(90, 32);
            LabelSeconds.Text = Strings.Get("SlideGraduation_LabelSeconds_Text");
            LabelSeconds.TextAlign = ContentAlignment.MiddleLeft;
            //
            // NumericSeconds
            //
            NumericSeconds.Font = new Font("Segoe UI", 12F);
            NumericSeconds.Location = new Point(854, 12);
            NumericSeconds.Name = "NumericSeconds";
            NumericSeconds.Size = new Size(72, 32);
            NumericSeconds.TextAlign = HorizontalAlignment.Center;
            //
            // LabelMusic
            //
            LabelMusic.Font = new Font("Segoe UI", 12F);
            LabelMusic.ForeColor = RockTheme.Label;
            LabelMusic.Location = new Point(16, 64);
            LabelMusic.Name = "LabelMusic";
            LabelMusic.Size = new Size(70, 32);
            LabelMusic.Text = Strings.Get("SlideGraduation_LabelMusic_Text");
            LabelMusic.TextAlign = ContentAlignment.MiddleLeft;
            //
            // ToggleLoop
            //
            ToggleLoop.Checked = true;
            ToggleLoop.Font = new Font("Segoe UI", 15F);
            ToggleLoop.Location = new Point(90, 60);
            ToggleLoop.Name = "ToggleLoop";
            ToggleLoop.Size = new Size(260, 48);
            ToggleLoop.Text = Strings.Get("SlideGraduation_ToggleLoop_Text");
            ToggleLoop.CheckedChanged += ToggleLoop_CheckedChanged;
            //
            // LabelFade
            //
            LabelFade.Font = new Font("Segoe UI", 12F);
            LabelFade.ForeColor = RockTheme.Label;
            LabelFade.Location = new Point(360, 64);
            LabelFade.Name = "LabelFade";
            LabelFade.Size = new Size(56, 32);
            LabelFade.Text = Strings.Get("SlideGraduation_LabelFade_Text");
            LabelFade.TextAlign = ContentAlignment.MiddleLeft;
            //
            // NumericFade
            //
            NumericFade.Font = new Font("Segoe UI", 12F);
            NumericFade.Location = new Point(420, 64);
            NumericFade.Name = "NumericFade";
            NumericFade.Size = new Size(64, 32);
            NumericFade.TextAlign = HorizontalAlignment.Center;
            //
            // ButtonMusic
            //
            ButtonMusic.CenterText = true;
            ButtonMusic.Font = new Font("Segoe UI Semibold", 13F);
            ButtonMusic.Location = new Point(500, 60);
            ButtonMusic.Name = "ButtonMusic";
            ButtonMusic.Size = new Size(180, 48);
            ButtonMusic.Text = Strings.Get("SlideGraduation_ButtonMusic_Text");
            ButtonMusic.Click += ButtonMusic_Click;
            //
            // ButtonSongUp
            //
            ButtonSongUp.CenterText = true;
            ButtonSongUp.Font = new Font("Segoe UI Semibold", 13F);
            ButtonSongUp.Location = new Point(688, 60);
            ButtonSongUp.Name = "ButtonSongUp";
            ButtonSongUp.Size = new Size(180, 48);
            ButtonSongUp.Text = Strings.Get("SlideGraduation_ButtonSongUp_Text");
            ButtonSongUp.Click += ButtonSongUp_Click;
            //
            // ButtonSongDown
            //
            ButtonSongDown.CenterText = true;
            ButtonSongDown.Font = new Font("Segoe UI Semibold", 13F);
            ButtonSongDown.Location = new Point(876, 60);
            ButtonSongDown.Name = "ButtonSongDown";
            ButtonSongDown.Size = new Size(200, 48);
            ButtonSongDown.Text = Strings.Get("SlideGraduation_ButtonSongDown_Text");
            ButtonSongDown.Click += ButtonSongDown_Click;
            //
            // ButtonClearMusic
            //
            ButtonClearMusic.CenterText = true;
            ButtonClearMusic.Font = new Font("Segoe UI Semibold", 13F);
            ButtonClearMusic.Location = new Point(1084, 60);
            ButtonClearMusic.Name = "ButtonClearMusic";
            ButtonClearMusic.Size = new Size(210, 48);
            ButtonClearMusic.Text = Strings.Get("SlideGraduation_ButtonClearMusic_Text");
            ButtonClearMusic.Click += ButtonClearMusic_Click;
            //
            // ListSongs
            //
            ListSongs.Font = new Font("Segoe UI", 12F);
            ListSongs.IntegralHeight = false;
            ListSongs.ItemHeight = 24;
            ListSongs.Location = new Point(16, 116);
            ListSongs.Name = "ListSongs";
            ListSongs.Size = new Size(1278, 56);
            //
            // LabelGraduates
            //
            LabelGraduates.Font = new Font("Segoe UI", 12F);
            LabelGraduates.ForeColor = RockTheme.Label;
            LabelGraduates.Location = new Point(16, 180);
            LabelGraduates.Name = "LabelGraduates";
            LabelGraduates.Size = new Size(340, 28);
            LabelGraduates.Text = Strings.Get("SlideGraduation_LabelGraduates_Text");
            //
            // ListGraduates
            //
            ListGraduates.Font = new Font("Segoe UI", 12F);
            ListGraduates.IntegralHeight = false;
            ListGraduates.ItemHeight = 24;
            ListGraduates.Location = new Point(16, 212);
            ListGraduates.Name = "ListGraduates";
            ListGraduates.Size = new Size(340, 240);
            ListGraduates.SelectedIndexChanged += ListGraduates_SelectedIndexChanged;
            //
            // ButtonAdd
            //
            ButtonAdd.CenterText = true;
            ButtonAdd.Font = new Font("Segoe UI Semibold", 13F);
            ButtonAdd.Location = new Point(16, 460);
            ButtonAdd.Name = "ButtonAdd";
            ButtonAdd.Size = new Size(340, 48);
            ButtonAdd.Text = Strings.Get("SlideGraduation_ButtonAdd_Text");
            ButtonAdd.Click += ButtonAdd_Click;
            //
            // ButtonRemove
            //
            ButtonRemove.CenterText = true;
            ButtonRemove.Font = new Font("Segoe UI Semibold", 13F);
            ButtonRemove.Location = new Point(16, 516);
            ButtonRemove.Name = "ButtonRemove";
            ButtonRemove.Size = new Size(340, 48);
            ButtonRemove.Text = Strings.Get("SlideGraduation_ButtonRemove_Text");
            ButtonRemove.Click += ButtonRemove_Click;
            //
            // ButtonUp
            //
            ButtonUp.CenterText = true;
            ButtonUp.Font = new Font("Segoe UI Semibold", 13F);
            ButtonUp.Location = new Point(16, 572);
            ButtonUp.Name = "ButtonUp";
            ButtonUp.Size = new Size(340, 48);
            ButtonUp.Text = Strings.Get("SlideGraduation_ButtonUp_Text");
            ButtonUp.Click += ButtonUp_Click;
            //
            // ButtonDown
            //
            ButtonDown.CenterText = true;
            ButtonDown.Font = new Font("Segoe UI Semibold", 13F);
            ButtonDown.Location = new Point(16, 628);
            ButtonDown.Name = "ButtonDown";
            ButtonDown.Size = new Size(340, 48);
            ButtonDown.Text = Strings.Get("SlideGraduation_ButtonDown_Text");
            ButtonDown.Click += ButtonDown_Click;
            //
            // LabelGradName
            //
            LabelGradName.Font = new Font("Segoe UI", 12F);
            LabelGradName.ForeColor = RockTheme.Label;
            LabelGradName.Location = new Point(372, 180);
            LabelGradName.Name = "LabelGradName";
            LabelGradName.Size = new Size(200, 28);
            LabelGradName.Text = Strings.Get("SlideGraduation_LabelGradName_Text");
            //
            // TextGradName
            //
            TextGradName.Font = new Font("Segoe UI", 12F);
            TextGradName.Location = new Point(372, 208);
            TextGradName.Name = "TextGradName";
            TextGradName.Size = new Size(400, 32);
            //
            // LabelSchool
            //
            LabelSchool.Font = new Font("Segoe UI", 12F);
            LabelSchool.ForeColor = RockTheme.Label;
            LabelSchool.Location = new Point(788, 180);
            LabelSchool.Name = "LabelSchool";
            LabelSchool.Size = new Size(200, 28);
            LabelSchool.Text = Strings.Get("SlideGraduation_LabelSchool_Text");
            //
            // TextSchool
            //
            TextSchool.Font = new Font("Segoe UI", 12F);
            TextSchool.Location = new Point(788, 208);
            TextSchool.Name = "TextSchool";
            TextSchool.Size = new Size(506, 32);
            //
            // LabelPlans
            //
            LabelPlans.Font = new Font("Segoe UI", 12F);
            LabelPlans.ForeColor = RockTheme.Label;
            LabelPlans.Location = new Point(372, 248);
            LabelPlans.Name = "LabelPlans";
            LabelPlans.Size = new Size(300, 28);
            LabelPlans.Text = Strings.Get("SlideGraduation_LabelPlans_Text");
            //
            // TextPlans
            //
            TextPlans.Font = new Font("Segoe UI", 12F);
            TextPlans.Location = new Point(372, 276);
            TextPlans.Name = "TextPlans";
            TextPlans.Size = new Size(922, 32);
            //
            // LabelPhotos
            //
            LabelPhotos.Font = new Font("Segoe UI", 12F);
            LabelPhotos.ForeColor = RockTheme.Label;
            LabelPhotos.Location = new Point(372, 316);
            LabelPhotos.Name = "LabelPhotos";
            LabelPhotos.Size = new Size(200, 28);
            LabelPhotos.Text = Strings.Get("SlideGraduation_LabelPhotos_Text");
            //
            // ListPhotos
            //
            ListPhotos.Font = new Font("Segoe UI", 12F);
            ListPhotos.IntegralHeight = false;
            ListPhotos.ItemHeight = 24;
            ListPhotos.Location = new Point(372, 348);
            ListPhotos.Name = "ListPhotos";
            ListPhotos.Size = new Size(400, 272);
            //
            // ButtonFolder
            //
            ButtonFolder.CenterText = true;
            ButtonFolder.Font = new Font("Segoe UI Semibold", 13F);
            ButtonFolder.Location = new Point(788, 348);
            ButtonFolder.Name = "ButtonFolder";
            ButtonFolder.Size = new Size(506, 48);
            ButtonFolder.Text = Strings.Get("SlideGraduation_ButtonFolder_Text");
            ButtonFolder.Click += ButtonFolder_Click;
            //
            // ButtonFile
            //
            ButtonFile.CenterText = true;
            ButtonFile.Font = new Font("Segoe UI Semibold", 13F);
            ButtonFile.Location = new Point(788, 404);
            ButtonFile.Name = "ButtonFile";
            ButtonFile.Size = new Size(248, 48);
            ButtonFile.Text = Strings.Get("SlideGraduation_ButtonFile_Text");
            ButtonFile.Click += ButtonFile_Click;
            //
            // ButtonLibrary
            //
            ButtonLibrary.CenterText = true;
            ButtonLibrary.Font = new Font("Segoe UI Semibold", 12F);
            ButtonLibrary.Location = new Point(1046, 404);
            ButtonLibrary.Name = "ButtonLibrary";
            ButtonLibrary.Size = new Size(248, 48);
            ButtonLibrary.Text = Strings.Get("SlideGraduation_ButtonLibrary_Text");
            ButtonLibrary.Click += ButtonLibrary_Click;
            //
            // ButtonPhone
            //
            ButtonPhone.CenterText = true;
            ButtonPhone.Font = new Font("Segoe UI Semibold", 13F);
            ButtonPhone.Location = new Point(788, 460);
            ButtonPhone.Name = "ButtonPhone";
            ButtonPhone.Size = new Size(248, 48);
            ButtonPhone.Text = Strings.Get("SlideGraduation_ButtonPhone_Text");
            ButtonPhone.Click += ButtonPhone_Click;
            //
            // ButtonUrl
            //
            ButtonUrl.CenterText = true;
            ButtonUrl.Font = new Font("Segoe UI Semibold", 12F);
            ButtonUrl.Location = new Point(1046, 460);
            ButtonUrl.Name = "ButtonUrl";
            ButtonUrl.Size = new Size(248, 48);
            ButtonUrl.Text = Strings.Get("SlideGraduation_ButtonUrl_Text");
            ButtonUrl.Click += ButtonUrl_Click;
            //
            // ButtonRemovePhoto
            //
            ButtonRemovePhoto.CenterText = true;
            ButtonRemovePhoto.Font = new Font("Segoe UI Semibold", 13F);
            ButtonRemovePhoto.Location = new Point(788, 516);
            ButtonRemovePhoto.Name = "ButtonRemovePhoto";
            ButtonRemovePhoto.Size = new Size(248, 48);
            ButtonRemovePhoto.Text = Strings.Get("SlideGraduation_ButtonRemovePhoto_Text");
            ButtonRemovePhoto.Click += ButtonRemovePhoto_Click;
            //
            // ButtonPhotoUp
            //
            ButtonPhotoUp.CenterText = true;
            ButtonPhotoUp.Font = new Font("Segoe UI Semibold", 13F);
            ButtonPhotoUp.Location = new Point(1046, 516);
            ButtonPhotoUp.Name = "ButtonPhotoUp";
            ButtonPhotoUp.Size = new Size(248, 48);
            ButtonPhotoUp.Text = Strings.Get("SlideGraduation_ButtonPhotoUp_Text");
            ButtonPhotoUp.Click += ButtonPhotoUp_Click;
            //
            // ButtonPhotoDown
            //
            ButtonPhotoDown.CenterText = true;
            ButtonPhotoDown.Font = new Font("Segoe UI Semibold", 13F);
            ButtonPhotoDown.Location = new Point(788, 572);
            ButtonPhotoDown.Name = "ButtonPhotoDown";
            ButtonPhotoDown.Size = new Size(248, 48);
            ButtonPhotoDown.Text = Strings.Get("SlideGraduation_ButtonPhotoDown_Text");
            ButtonPhotoDown.Click += ButtonPhotoDown_Click;
            //
            // LabelStatus
            //
            LabelStatus.Font = new Font("Segoe UI", 12F);
            LabelStatus.ForeColor = RockTheme.Label;
            LabelStatus.Location = new Point(16, 684);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(1278, 36);
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonMake);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1320, 72);
            //
            // ButtonMake
            //
            ButtonMake.CenterText = true;
            ButtonMake.Font = new Font("Segoe UI Semibold", 15F);
            ButtonMake.IsPrimary = true;
            ButtonMake.Location = new Point(560, 12);
            ButtonMake.Name = "ButtonMake";
            ButtonMake.Size = new Size(450, 48);
            ButtonMake.Text = Strings.Get("SlideGraduation_ButtonMake_Text");
            ButtonMake.Click += ButtonMake_Click;
            //
            // ButtonHelp
            //
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(1028, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Get("SlideGraduation_ButtonHelp_Text");
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.IsDanger = true;
            ButtonClose.Location = new Point(1160, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.Get("SlideGraduation_ButtonClose_Text");
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormSlideGraduation
            //
            AutoScaleDimensions = new SizeF(9F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1320, 900);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSlideGraduation";
            StartPosition = FormStartPosition.CenterParent;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            ((ISupportInitialize)NumericSeconds).EndInit();
            ((ISupportInitialize)NumericFade).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
