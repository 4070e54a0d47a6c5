/*
 * Shows a dialog that lists worship songs in a read-only grid, with buttons to add, edit and
 * delete songs and a label naming songs that have no CcliNumber. ShowSongs checks access before
 * opening the dialog, while ShowForScreenshot skips the check and builds the form in sample mode.
 * In sample mode Reload fills in two fixed songs instead of reading the database, and Edit opens
 * the editor's screenshot view. Reload rebuilds the song list and the grid together and stores
 * each song in its row's Tag, which Selected reads back for Edit and Delete. Both of those reload
 * after a change and restore the selection through SelectRow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Library of worship songs.</summary>
    public class FormWorshipSongs : Form
    {
        /// <summary>
        /// When true, the form shows fixed sample songs and Edit opens the screenshot editor
        /// instead of the real one. It is set once, in the constructor.
        /// </summary>
        private readonly bool _sample;
        private readonly DataGridView _grid = new DataGridView();
        private readonly Label _warning = new Label();
        /// <summary>
        /// Holds the songs in the same order as the grid rows. Reload rebuilds it, and Edit passes
        /// it to the editor.
        /// </summary>
        private readonly List<WorshipSong> _songs = new List<WorshipSong>();

        public static void ShowSongs(Form owner)
        {
            // When the access check fails, nothing is shown.
            if (!UserContext.RequireAccess("WorshipPlanner")) return;
            using (FormWorshipSongs screen = new FormWorshipSongs(false)) OwnedDialog.Show(owner, screen);
        }

        public static void ShowForScreenshot(Form owner)
        {
            // Unlike ShowSongs, this skips the access check and opens in sample mode, so no
            // database read happens.
            using (FormWorshipSongs screen = new FormWorshipSongs(true)) OwnedDialog.Show(owner, screen);
        }

        public FormWorshipSongs(bool sample)
        {
            LorleVelToolTips.Set(_grid, "WorshipSongs_GridSongs_ToolTip");
            LorleVelToolTips.Attach(this);
            _sample = sample;
            string title = Strings.Get("Worship_SongsTitle");
            WorshipChrome.Apply(this, title, 1100, 780);
            Controls.Add(WorshipChrome.Header(title, 1100));
            RockBottomBar bar = new RockBottomBar {Dock = DockStyle.Bottom, Height = 72};
            RockPillButton help = WorshipChrome.Help(delegate { HelpForms.FormGeneralHelp.Show(this, title, Strings.Get("Worship_SongsHelp"), "Media Library", null, null); });
            RockPillButton close = WorshipChrome.Close(delegate { Close(); });
            bar.Controls.Add(help);
            bar.Controls.Add(close);
            Controls.Add(bar);
            // Button placement waits for Load, which runs after the constructor has added every
            // control to the bar.
            Load += delegate { WorshipChrome.Place(bar, help, close); };
            Panel content = new Panel {Dock = DockStyle.Fill, BackColor = RockTheme.Page};
            Controls.Add(content);
            // Bringing the Fill-docked panel to the front makes it lay out last, so it takes only
            // the space left between the header and the bottom bar.
            content.BringToFront();
            _grid.Name = "GridSongs";
            _grid.Location = new Point(16, 16);
            _grid.Size = new Size(1068, 460);
            // Rows are read-only and only one whole row can be selected, so CurrentRow is the
            // single song that Edit and Delete act on.
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.MultiSelect = false;
            _grid.RowHeadersVisible = false;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.BackgroundColor = Color.White;
            _grid.Columns.Add("Title", Strings.Get("Worship_SongTitle"));
            _grid.Columns.Add("Author", Strings.Get("Worship_Author"));
            _grid.Columns.Add("Ccli", Strings.Get("Worship_CcliNumber"));
            _grid.Columns.Add("Key", Strings.Get("Worship_Key"));
            _grid.Columns.Add("Last", Strings.Get("Worship_ColumnLast"));
            WorshipChrome.ShowHeaderText(_grid);
            content.Controls.Add(_grid);
            // Passing null makes Edit create a new WorshipSong. This is the only primary-styled
            // button.
            Add(content, "ButtonAddSongRecord", "Worship_AddSongRecord", "Worship_ButtonAddSongRecord_ToolTip", delegate { Edit(null); }, 16, 490, 160, true);
            // Selected can return null when no song row is current, and Edit then treats the call
            // like an add.
            Add(content, "ButtonEditSong", "Worship_EditSong", "Worship_ButtonEditSong_ToolTip", delegate { Edit(Selected()); }, 186, 490, 160, false);
            Add(content, "ButtonDeleteSong", "Worship_DeleteSong", "Worship_ButtonDeleteSong_ToolTip", delegate { Delete(); }, 356, 490, 160, false);
            _warning.Name = "LabelMissingCcli";
            _warning.Location = new Point(16, 548);
            _warning.Size = new Size(1068, 40);
            _warning.ForeColor = RockTheme.Header;
            content.Controls.Add(_warning);
            // Escape triggers the Close button.
            CancelButton = close;
            Reload();
        }

        private void ShowSongForScreenshot_Click(object sender, EventArgs e)
        {
            FormWorshipSong.ShowForScreenshot(this);
        }

        /// <summary>
        /// Rebuilds _songs and the grid together, in the same order. Each grid row carries its
        /// song in Tag, which Selected reads.
        /// </summary>
        private void Reload()
        {
            // The list and the grid are cleared together so their positions stay in step with each
            // other.
            _songs.Clear();
            _grid.Rows.Clear();
            if (_sample)
            {
                _songs.Add(new WorshipSong {SongId = 1, Title = "Amazing Grace", Author = "John Newton", SongKey = "G", LastUsed = new DateTime(2026, 10, 11)});
                _songs.Add(new WorshipSong {SongId = 2, Title = "How Great Thou Art", Author = "Stuart K. Hine", CcliNumber = "14181", SongKey = "Bb"});
            }
            else _songs.AddRange(WorshipPlannerDatabase.Instance.ListSongs());
            List<string> missing = new List<string>();
            foreach (WorshipSong song in _songs)
            {
                // The date is formatted with the current culture, and a song with no LastUsed
                // shows the "never used" text instead.
                string last = song.LastUsed.HasValue ? song.LastUsed.Value.ToString("MMM d, yyyy", CultureInfo.CurrentCulture) : Strings.Get("Worship_NeverUsed");
                // Rows.Add returns the new row's index, which is used straight away to attach the
                // song as the row's Tag.
                _grid.Rows[_grid.Rows.Add(song.Title, song.Author, song.CcliNumber, song.SongKey, last)].Tag = song;
                // Example: if songs A and B have blank or whitespace-only CcliNumber values, the
                // warning reads the missing-number message followed by "A, B".
                if (string.IsNullOrWhiteSpace(song.CcliNumber)) missing.Add(song.Title);
            }
            // With nothing missing, the text is emptied so an earlier warning does not linger.
            _warning.Text = missing.Count == 0 ? string.Empty : Strings.Get("Worship_MissingCcli") + " " + string.Join(", ", missing.ToArray());
        }

        private WorshipSong Selected()
        {
            // CurrentRow is null when the grid has no rows. A row without a song gives null,
            // so callers must handle "nothing selected".
            return _grid.CurrentRow == null ? null : _grid.CurrentRow.Tag as WorshipSong;
        }

        private void Edit(WorshipSong song)
        {
            if (_sample)
            {
                FormWorshipSong.ShowForScreenshot(this);
                return;
            }
            // A null song becomes a fresh WorshipSong, so the one editor handles both add and
            // edit.
            using (FormWorshipSong editor = new FormWorshipSong(song ?? new WorshipSong(), _songs, null, null, null, LibrarySongCatalog.Read(null), null))
            {
                // The row index is captured before the dialog opens because Reload clears the grid
                // afterwards.
                int row = _grid.CurrentRow == null ? -1 : _grid.CurrentRow.Index;
                DialogResult result = OwnedDialog.Show(this, editor);
                // The list reloads whenever the editor removed a song or changed the library, even
                // if the dialog was not closed with OK.
                if (editor.RemovedFromLibrary || editor.LibraryChanged || result == DialogResult.OK)
                {
                    bool importRequested = editor.RequestSongSelectImport;
                    Reload();
                    if (editor.RemovedFromLibrary || result == DialogResult.OK)
                        SelectRow(editor.RemovedFromLibrary ? row : -1);
                    // This runs after Reload because Reload overwrites _warning.Text with the
                    // missing-number list.
                    if (importRequested)
                        _warning.Text = Strings.Get("Worship_SongSelectFromPlanner");
                }
            }
        }

        private void Delete()
        {
            WorshipSong song = Selected();
            // Nothing happens when no song is selected or when SongRemoval.Offer declines.
            if (song == null || !SongRemoval.Offer(_sample, SongRemoval.KioskOn())) return;
            // The position is captured before the removal, since Reload rebuilds every row.
            int row = _grid.CurrentRow == null ? -1 : _grid.CurrentRow.Index;
            if (!SongRemoval.Remove(this, song)) return;
            Reload();
            SelectRow(row);
        }

        private void SelectRow(int index)
        {
            // A negative index or an empty grid leaves the selection as it is.
            if (index < 0 || _grid.Rows.Count == 0) return;
            // Example: deleting row 4 of 5 leaves 4 rows, so the index is clamped to 3, the new
            // last row.
            int selected = Math.Min(index, _grid.Rows.Count - 1);
            // Setting CurrentCell moves CurrentRow, which Selected reads next.
            _grid.CurrentCell = _grid.Rows[selected].Cells[0];
        }

        private static void Add(Control parent, string name, string textKey, string toolTipKey, EventHandler click, int x, int y, int width, bool primary)
        {
            // A primary button gets the primary style, and every other button gets the light
            // style.
            RockPillButton button = new RockPillButton
            {
                Name = name, Text = Strings.Get(textKey), CenterText = true, IsPrimary = primary,
                IsLight = !primary, Font = new Font("Segoe UI Semibold", 12f),
                Size = new Size(width, 48), Location = new Point(x, y)
            };
            LorleVelToolTips.Set(button, toolTipKey);
            button.Click += click;
            parent.Controls.Add(button);
        }
    }
}
