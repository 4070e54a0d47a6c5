/*
 * Collects picture and video paths plus an ordered list of music files, shows them in two list
 * boxes, and passes them with the deck name, order mode, timing, fade and seconds per slide to
 * SlideMontage.TryBuild when Make is pressed. Folder, file, video, library and web-search picks
 * all feed AddPaths, which drops blank, missing, non-media and case-insensitive duplicate paths.
 * The lists _paths and _songs hold the real state; Bind and BindSongs rebuild the list boxes from
 * them, and the index-based buttons read the list box selection against those lists. Items stay
 * sorted automatically until one is moved by hand, after which new items are appended. The form
 * runs either as a modal dialog through TryShow, which yields a folder/slug key, or as a tab
 * through PlaceIn, where a save raises DeckMade and the form stays open.
 */
namespace PrineZo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using PrineZo.UI;

    public partial class FormSlideMontage : Form
    {
        /// <summary>
        /// Set by MoveItem after a valid hand move; while set, AddPaths appends new items instead
        /// of resorting, and ToggleOrder_CheckedChanged clears it again.
        /// </summary>
        private bool _manual;
        /// <summary>
        /// True only while Bind refills ListItems; ToggleOrder_CheckedChanged ignores changes
        /// raised while it is set.
        /// </summary>
        private bool _sorting;
        /// <summary>
        /// Set by PlaceIn; it decides whether a successful Make closes the dialog with OK or keeps
        /// the form open and raises DeckMade.
        /// </summary>
        private bool _hosted;

        // While the form is docked as a tab the tab owns the one Make button, so it
        // reads this instead.
        internal RockPillButton BuildButton { get { return this.ButtonMake; } }

        // Raised after a save while the form is hosted as a tab, so the host can refresh its list.
        internal event EventHandler DeckMade;

        // Ordered up for show, then may be reordered by hand.
        private readonly List<string> _paths = new List<string>();
        /// <summary>
        /// Music in play order; unlike _paths no duplicate check is made, so the same file can be
        /// listed twice.
        /// </summary>
        private readonly List<string> _songs = new List<string>();
        /// <summary>
        /// Passed unchanged to TryBuild; every setter turns null into empty, so it is never null.
        /// </summary>
        private string _saveFolder = string.Empty;
        /// <summary>
        /// Temporary files written by FileFromItem, deleted when the form closes.
        /// </summary>
        private readonly List<string> _temps = new List<string>();

        /// <summary>
        /// Stays empty until a build succeeds; then holds folder/slug, with "montage" standing in
        /// for an empty deck folder.
        /// </summary>
        public string ResultKey { get; private set; } = string.Empty;

        public FormSlideMontage()
        {
            this.InitializeComponent();
            // The values 5 and 2 already lie inside the default 0 to 100 range, so setting them
            // before the limits keeps them valid.
            this.NumericSeconds.Value = 5;
            this.NumericSeconds.Minimum = 1;
            this.NumericSeconds.Maximum = 3600;
            this.NumericFade.Value = 2;
            this.NumericFade.Minimum = 0;
            this.NumericFade.Maximum = 10;
            // The handle does not exist yet here, so ToggleLoop_CheckedChanged returns without
            // writing a status.
            this.ToggleLoop.Checked = true;
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Escape presses Close while the form is a dialog; PlaceIn clears this for the tab.
            this.CancelButton = this.ButtonClose;
            this.Text = Strings.Get("SlideMontage_Form_Text");
            this.FormClosed += this.FormSlideMontage_FormClosed;
        }

        public static bool TryShow(Form owner, out string key)
        {
            // A null folder becomes an empty string in the overload below.
            return TryShow(owner, null, out key);
        }

        public static bool TryShow(Form owner, string saveFolder, out string key)
        {
            // The using block disposes the form only after ResultKey has been read.
            using (var form = new FormSlideMontage())
            {
                form._saveFolder = saveFolder ?? string.Empty;
                // Only OK counts as made, and ButtonMake_Click sets OK only after a successful
                // build, so Close or Escape give false and an empty key.
                bool made = OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK;
                key = made ? form.ResultKey : string.Empty;
                return made;
            }
        }

        // Puts the form inside a host as a filling child, with the chrome it would show
        // as a window hidden: opened from its ribbon button it is a tab rather than a
        // dialog, and the tab already carries a close button and a Make button of its own.
        internal void PlaceIn(Control host, string saveFolder)
        {
            _hosted = true;
            _saveFolder = saveFolder ?? string.Empty;
            // A Form must stop being top-level before it can be added to another control's
            // Controls collection; Windows Forms refuses otherwise.
            this.TopLevel = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ControlBox = false;
            this.CancelButton = null;
            this.RockHeaderBar.Visible = false;
            this.RockBottomBar.Visible = false;
            this.Dock = DockStyle.Fill;
            // Guards against adding the form a second time when PlaceIn is called again for the
            // same host.
            if (this.Parent != host)
            {
                host.Controls.Add(this);
            }
            // A child form is not shown by Show or ShowDialog, so it has to be made visible here.
            this.Visible = true;
        }

        // A different page was chosen: only the folder the deck is kept in changes,
        // whatever was already entered stays.
        internal void UseSaveFolder(string saveFolder)
        {
            _saveFolder = saveFolder ?? string.Empty;
        }

        private void ToggleOrder_CheckedChanged(object sender, EventArgs e)
        {
            if (_sorting) { return; }
            // Changing the order mode discards any hand order: the whole list is resorted and the
            // first item is selected.
            _manual = false;
            this.ApplyOrder();
            this.Say(Strings.Get(this.ToggleOrder.Checked ? "SlideMontage_OrderedByDate" : "SlideMontage_OrderedByName"));
        }

        private void ToggleLoop_CheckedChanged(object sender, EventArgs e)
        {
            // The wording below names the action the button will take next, so it must
            // not fire for the value the form is set to when it opens.
            if (!this.IsHandleCreated) { return; }
            this.Say(Strings.Get(this.ToggleLoop.Checked ? "SlideMontage_LoopOn" : "SlideMontage_LoopOff"));
        }

        private void ButtonFolder_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog
            {
                Description = Strings.Get("SlideMontage_FolderPrompt"),
                UseDescriptionForTitle = true,
            })
            {
                // Open on the inserted volume when there is one: an operator often
                // brings the pictures on a USB stick.
                string removable = MediaFolderImport.FirstRemovableRoot();
                // With no removable root found the dialog keeps its own starting folder.
                if (!string.IsNullOrEmpty(removable))
                {
                    dialog.SelectedPath = removable;
                }
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // Every file the folder listing returns still goes through the filters in
                // AddPaths.
                this.AddPaths(MediaFolderImport.ListMediaFiles(dialog.SelectedPath));
            }
        }

        private async void ButtonVideo_Click(object sender, EventArgs e)
        {
            MediaLibraryPictureChoice chosen = await MediaLibraryPicture.ChooseAsync(this, sender as Button, false, false);
            // A cancelled pick returns null and says nothing; a pick of any kind other than video
            // reports that none was added.
            if (chosen == null || WorshipFileKind.FromPath(chosen.Path) != "video")
            {
                if (chosen != null) { this.Say(Strings.Get("SlideMontage_NoneAdded")); }
                return;
            }
            this.AddPaths(new[] { chosen.Path });
        }

        private async void ButtonLibrary_Click(object sender, EventArgs e)
        {
            MediaItem item = await MediaLibraryOpen.ChooseAsync(this, this.ButtonLibrary);
            // FileFromItem gives null both for a cancel and for an item with neither a usable file
            // nor picture bytes; the status is only written in the second case.
            string path = this.FileFromItem(item);
            if (path == null)
            {
                if (item != null) { this.Say(Strings.Get("SlideMontage_NoneAdded")); }
                return;
            }
            this.AddPaths(new[] { path });
        }

        private void ButtonPhone_Click(object sender, EventArgs e)
        {
            // Nothing is added to the lists here; only the status line changes.
            FormMediaPhone.Show(this);
            this.Say(Strings.Get("SlideMontage_PhoneInbox"));
        }

        private void ButtonUrl_Click(object sender, EventArgs e)
        {
            int id = FormMediaWebSearch.Show(this);
            // An id of zero or below is taken as nothing chosen.
            if (id <= 0)
            {
                return;
            }
            MediaItem item = null;
            // A database failure is treated like a missing item, so the operator sees that none
            // was added.
            try
            {
                item = MediaLibraryDatabase.Instance.Get(id);
            }
            catch (Exception)
            {
                item = null;
            }
            string path = this.FileFromItem(item);
            if (path == null)
            {
                this.Say(Strings.Get("SlideMontage_NoneAdded"));
                return;
            }
            this.AddPaths(new[] { path });
        }

        private async void ButtonFile_Click(object sender, EventArgs e)
        {
            MediaLibraryPictureChoice chosen = await MediaLibraryPicture.ChooseAsync(this, sender as Button, false, false);
            if (chosen == null)
            {
                return;
            }
            // No kind check here; AddPaths rejects anything that is neither a picture nor a video.
            this.AddPaths(new[] { chosen.Path });
        }

        private void ButtonMusic_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = Strings.Get("SlideMontage_MusicFilter"),
                Multiselect = true,
                CheckFileExists = true,
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                this.AddSongs(dialog.FileNames);
            }
        }

        private void ButtonClearMusic_Click(object sender, EventArgs e)
        {
            // Removes only the selected song, not the whole list.
            int index = this.ListSongs.SelectedIndex;
            if (index < 0 || index >= _songs.Count)
            {
                this.Say(Strings.Get("SlideMontage_NeedSong"));
                return;
            }
            _songs.RemoveAt(index);
            // The selection keeps its position, or moves to the new last song when the last was
            // removed: with three songs, removing index 2 selects index 1; removing the only song
            // leaves nothing selected.
            this.BindSongs(index >= _songs.Count ? _songs.Count - 1 : index);
        }

        /// <summary>
        /// Each press moves the selected song one place.
        /// </summary>
        private void ButtonSongUp_Click(object sender, EventArgs e) { this.MoveSong(-1); }
        private void ButtonSongDown_Click(object sender, EventArgs e) { this.MoveSong(1); }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            int index = this.ListItems.SelectedIndex;
            if (index < 0 || index >= _paths.Count)
            {
                this.Say(Strings.Get("SlideMontage_NeedItem"));
                return;
            }
            _paths.RemoveAt(index);
            // Same selection rule as for songs: removing the last of four items selects the new
            // last, index 2.
            this.Bind(index >= _paths.Count ? _paths.Count - 1 : index);
        }

        private void ButtonUp_Click(object sender, EventArgs e) { this.MoveItem(-1); }
        private void ButtonDown_Click(object sender, EventArgs e) { this.MoveItem(1); }

        private void ButtonMake_Click(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces fail the check below.
            string name = this.TextBoxName.Text.Trim();
            if (name.Length == 0)
            {
                this.Say(Strings.Get("SlideMontage_NeedName"));
                return;
            }
            if (_paths.Count == 0)
            {
                this.Say(Strings.Get("SlideMontage_NeedPicture"));
                return;
            }

            // These words are what TryBuild receives; ApplyOrder maps the order toggle the same
            // way.
            string by = this.ToggleOrder.Checked ? "date" : "name";
            string timing = this.ToggleLoop.Checked ? "loop" : "sequence";
            OneOffDeck deck;
            string code;
            // The paths go in their current list order; the numeric boxes are cast to int. On
            // failure the code is turned into text by CodeText and the form stays open with
            // everything kept.
            if (!SlideMontage.TryBuild(
                name, null, _paths, _songs, timing, (int)this.NumericFade.Value, by,
                (int)this.NumericSeconds.Value, _saveFolder, out deck, out code))
            {
                this.Say(CodeText(code));
                return;
            }
            // For example, an empty deck folder and slug "easter" give "montage/easter".
            this.ResultKey = (string.IsNullOrEmpty(deck.Folder) ? "montage" : deck.Folder) + "/" + deck.Slug;
            if (_hosted)
            {
                // A tab stays open for another one, so the result is refreshed where it
                // is rather than the editor closing under the operator's hand.
                this.Say(Strings.Get("SlideDeckBuilder_Saved"));
                // Checked for null because the event may have no subscriber.
                if (this.DeckMade != null)
                {
                    this.DeckMade(this, EventArgs.Empty);
                }
                return;
            }
            // Setting DialogResult lets TryShow see OK once the dialog returns.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this, this.Text,
                Strings.Get("SlideMontage_Help"), "Media Library", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        // The temporary pictures written out for library items are deleted whatever the
        // outcome, so they do not accumulate in the temp folder.
        private void FormSlideMontage_FormClosed(object sender, FormClosedEventArgs e)
        {
            // An IOException on one file is swallowed so the rest are still tried.
            foreach (string path in _temps)
            {
                try { if (File.Exists(path)) { File.Delete(path); } }
                catch (IOException) { }
            }
        }

        private void AddPaths(IEnumerable<string> paths)
        {
            // Counts only paths actually appended, so a pick of nothing but duplicates reports
            // none added.
            int added = 0;
            foreach (string path in paths)
            {
                // Checks run in order: blank or missing, then kind, then duplicate.
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    continue;
                }
                if (!SlideMontage.IsPicture(path) && !SlideMontage.IsVideo(path))
                {
                    continue;
                }
                // Case-insensitive, so C:\A.jpg and c:\a.JPG count as the same item.
                if (_paths.Any(item => string.Equals(item, path, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                _paths.Add(path);
                added++;
            }
            if (added == 0)
            {
                this.Say(Strings.Get("SlideMontage_NoneAdded"));
                return;
            }
            if (_manual)
            {
                // Manual order: new items join at the end.
                this.Bind(_paths.Count - 1);
            }
            else
            {
                // Automatic order resorts the whole list, new items included, and selects the
                // first.
                this.ApplyOrder();
            }
            this.Say(Strings.Get("SlideMontage_Added"));
        }

        private void AddSongs(IEnumerable<string> paths)
        {
            int added = 0;
            foreach (string path in paths)
            {
                // Blank, missing and non-audio files are skipped; duplicates are not.
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path) || !SlideMontage.IsAudio(path))
                {
                    continue;
                }
                _songs.Add(path);
                added++;
            }
            if (added == 0)
            {
                this.Say(Strings.Get("SlideMontage_NeedMusic"));
                return;
            }
            // The last song added is selected.
            this.BindSongs(_songs.Count - 1);
            this.Say(Strings.Get("SlideMontage_MusicChosen"));
        }

        private void MoveSong(int direction)
        {
            int index = this.ListSongs.SelectedIndex;
            // For example, index 2 moving up gives target 1; nothing selected gives index -1 and
            // the list is left unchanged.
            int target = index + direction;
            if (index < 0 || target < 0 || target >= _songs.Count)
            {
                this.Say(Strings.Get("SlideMontage_NeedSong"));
                return;
            }
            // Because target is always one step from index, removing then inserting swaps the two
            // neighbours.
            string held = _songs[index];
            _songs.RemoveAt(index);
            _songs.Insert(target, held);
            this.BindSongs(target);
        }

        private void BindSongs(int select)
        {
            // The list box is rebuilt from _songs, showing file names only.
            this.ListSongs.Items.Clear();
            foreach (string path in _songs)
            {
                this.ListSongs.Items.Add(Path.GetFileName(path));
            }
            // An out-of-range choice such as -1 falls back to the first song when there is one.
            if (select >= 0 && select < this.ListSongs.Items.Count)
            {
                this.ListSongs.SelectedIndex = select;
            }
            else if (this.ListSongs.Items.Count > 0)
            {
                this.ListSongs.SelectedIndex = 0;
            }
        }

        private void ApplyOrder()
        {
            string by = this.ToggleOrder.Checked ? "date" : "name";
            // The ordered result replaces the contents of _paths, so later index-based moves work
            // on the sorted order.
            IReadOnlyList<string> ordered = SlideMontage.Order(_paths, by);
            _paths.Clear();
            _paths.AddRange(ordered);
            this.Bind(0);
        }

        private void MoveItem(int direction)
        {
            // _manual is only set once the move is known to be valid.
            int index = this.ListItems.SelectedIndex;
            int target = index + direction;
            if (index < 0 || target < 0 || target >= _paths.Count)
            {
                this.Say(Strings.Get("SlideMontage_NeedItem"));
                return;
            }
            _manual = true;
            string held = _paths[index];
            _paths.RemoveAt(index);
            _paths.Insert(target, held);
            this.Bind(target);
        }

        private void Bind(int select)
        {
            _sorting = true;
            this.ListItems.Items.Clear();
            foreach (string path in _paths)
            {
                string label = Path.GetFileName(path);
                if (SlideMontage.IsVideo(path))
                {
                    // A video's own length wins over the seconds box, which is a guess
                    // and has to stay one for the pictures around it.
                    int own = SlideMontage.VideoSeconds(path);
                    // For example, a clip whose length reads as 0 with the seconds box at 5 is
                    // labelled with 5.
                    label = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.Get("SlideMontage_VideoItem"),
                        label, own > 0 ? own : (int)this.NumericSeconds.Value);
                }
                this.ListItems.Items.Add(label);
            }
            if (select >= 0 && select < this.ListItems.Items.Count)
            {
                this.ListItems.SelectedIndex = select;
            }
            else if (this.ListItems.Items.Count > 0)
            {
                this.ListItems.SelectedIndex = 0;
            }
            _sorting = false;
        }

        // A library item usually points at a file already; when it does not, its picture
        // bytes are written out to a temporary file.
        private string FileFromItem(MediaItem item)
        {
            if (item == null) { return null; }
            // query starts as the item itself and is replaced only when a fuller row is fetched.
            MediaItem query = item;
            if (item.ImageData == null || item.ImageData.Length == 0)
            {
                // The listing does not carry the picture bytes, so ask for the whole row
                // before deciding it has nothing and has to be written out from here.
                if (item.Id > 0)
                {
                    // A null from Get or a database failure falls back to the listed item.
                    try { query = MediaLibraryDatabase.Instance.Get(item.Id) ?? item; }
                    catch (Exception) { query = item; }
                }
            }

            // An existing file on disk is preferred to writing out bytes, provided it is a picture
            // or video.
            if (!string.IsNullOrWhiteSpace(query.StorageLocation)
                && File.Exists(query.StorageLocation)
                && (SlideMontage.IsPicture(query.StorageLocation) || SlideMontage.IsVideo(query.StorageLocation)))
            {
                return query.StorageLocation;
            }
            if (query.ImageData != null && query.ImageData.Length > 0)
            {
                // JPEG bytes keep a .jpg extension; anything else is written as .png.
                string extension = query.ImageData.Length >= 2 && query.ImageData[0] == 0xFF && query.ImageData[1] == 0xD8
                    ? ".jpg" : ".png";
                // A GUID in "N" form gives 32 hex digits with no hyphens, so each temporary file
                // gets its own name.
                string path = Path.Combine(Path.GetTempPath(), "sw-montage-" + Guid.NewGuid().ToString("N") + extension);
                File.WriteAllBytes(path, query.ImageData);
                // Recorded so FormSlideMontage_FormClosed deletes it.
                _temps.Add(path);
                return path;
            }
            // Neither a usable file nor picture bytes: the caller treats this as nothing added.
            return null;
        }

        private void Say(string text)
        {
            // Null is shown as an empty status.
            this.LabelStatus.Text = text ?? string.Empty;
        }

        private static string CodeText(string code)
        {
            // Any code not matched below, null included, yields the invalid-name text.
            if (code == "exists") { return Strings.Get("SlideMontage_FolderExists"); }
            if (code == "empty") { return Strings.Get("SlideMontage_NeedPicture"); }
            if (code == "music")
            {
                // Names the clip that could not be used.
                string clip = string.IsNullOrWhiteSpace(SlideMontage.LastMusicProblem)
                    ? string.Empty : Path.GetFileName(SlideMontage.LastMusicProblem);
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("SlideMontage_MusicFailed"), clip);
            }
            return Strings.Get("SlideMontage_InvalidName");
        }
    }
}
