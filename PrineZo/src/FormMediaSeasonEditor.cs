/*
 * Copies a season book's rows into a working list and shows each row as a caption text box beside
 * a hide check box inside a panel, letting the user append custom rows and save them. The text
 * boxes and check boxes sit in lists that match the rows by index. ReadBoxes copies their values
 * back into the rows before a row is added or the list is saved, so typed edits survive each
 * rebuild. PlaceEditor sizes the title, status, panel and buttons to the client area, then
 * PlaceRows stacks the rows in the panel and turns on scrolling when they overflow. Saving goes
 * through the season database asynchronously, and the dialog closes with OK only after a
 * successful save.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Edits the seasons the media library offers: each season's caption and
/// whether it is hidden. Custom seasons can be added, and the whole list is
/// saved through the season database.
/// </summary>
public sealed class FormMediaSeasonEditor : System.Windows.Forms.Form
{
    private readonly System.Windows.Forms.Label _title;
    private readonly RockPillButton _add;
    private readonly RockPillButton _save;
    /// <summary>
    /// Set while a save is awaited, so a second click cannot start another save.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Stays false until every control exists, because setting ClientSize in the constructor can
    /// raise OnResize while _title and the buttons are still null.
    /// </summary>
    private bool _ready;

    /// <summary>
    /// Working copies of the rows, where index i matches _names[i] and _hidden[i].
    /// </summary>
    private readonly System.Collections.Generic.List<MediaSeasonRow> _rows =
        new System.Collections.Generic.List<MediaSeasonRow>();
    private readonly System.Collections.Generic.List<System.Windows.Forms.TextBox> _names =
        new System.Collections.Generic.List<System.Windows.Forms.TextBox>();
    private readonly System.Collections.Generic.List<System.Windows.Forms.CheckBox> _hidden =
        new System.Collections.Generic.List<System.Windows.Forms.CheckBox>();
    private readonly System.Windows.Forms.Panel _list = new System.Windows.Forms.Panel();
    private readonly System.Windows.Forms.Label _status = new System.Windows.Forms.Label();

    private FormMediaSeasonEditor(MediaSeasonBook book)
    {
        Text = Strings.Get("Media_SeasonEdit");
        Name = "FormMediaSeasonEditor";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Font = new System.Drawing.Font("Segoe UI", 12F);
        BackColor = RockTheme.Page;
        ClientSize = new System.Drawing.Size(720, 760);
        MinimumSize = SizeFromClientSize(new System.Drawing.Size(640, 480));

        // Each row is built as a new object, so edits here change these copies and not the book's
        // own row objects.
        foreach (MediaSeasonRow row in book.Seasons)
            _rows.Add(new MediaSeasonRow(row.Key, row.Name, row.Hidden, row.BuiltIn, row.Sort));

        _title = new System.Windows.Forms.Label
        {
            Name = "LabelSeasonEditTitle",
            Text = Strings.Get("Media_SeasonEdit"),
            Font = new System.Drawing.Font("Segoe UI Semibold", 16F),
            ForeColor = System.Drawing.Color.Black,
            BackColor = RockTheme.Page
        };
        Controls.Add(_title);

        _list.Name = "PanelSeasonRows";
        _list.Location = new System.Drawing.Point(16, 52);
        _list.Size = new System.Drawing.Size(688, 620);
        _list.BackColor = RockTheme.Page;
        // Scrolling starts off, and PlaceRows turns it on only when the rows overflow.
        _list.AutoScroll = false;
        Controls.Add(_list);
        // Runs before the buttons exist and lays the rows out against the panel's initial size,
        // and PlaceEditor lays them out again at the end of the constructor.
        BuildRows();

        _add = new RockPillButton
        {
            Name = "ButtonSeasonAdd",
            Text = Strings.Get("Media_SeasonAdd"),
            CenterText = true,
            ForeColor = System.Drawing.Color.White
        };
        _add.SetChromeFace(System.Drawing.Color.FromArgb(29, 78, 216));
        LorleVelToolTips.Set(_add, "Media_SeasonAdd_ToolTip");
        _add.Click += (_, _) => AddRow();
        Controls.Add(_add);

        _save = new RockPillButton
        {
            Name = "ButtonSeasonSave",
            Text = Strings.Get("Media_SeasonSave"),
            CenterText = true,
            ForeColor = System.Drawing.Color.White
        };
        _save.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74));
        LorleVelToolTips.Set(_save, "Media_SeasonSave_ToolTip");
        _save.Click += async (_, _) => await SaveRows();
        Controls.Add(_save);

        _status.Name = "LabelSeasonEditStatus";
        _status.Font = new System.Drawing.Font("Segoe UI", 11F);
        _status.ForeColor = System.Drawing.Color.Black;
        _status.BackColor = RockTheme.Page;
        Controls.Add(_status);

        // Only an unreached book fills the status, and PlaceEditor reserves room for the status
        // only when it has text.
        if (!book.Reached)
            _status.Text = Strings.Get("Media_SeasonUnreachable");

        _ready = true;
        PlaceEditor();
    }

    /// <summary>
    /// The editor for the screen check, opened against an unreached season
    /// book.
    /// </summary>
    public static System.Windows.Forms.Form OpenForScreenCheck()
        => new FormMediaSeasonEditor(MediaSeasonBook.Unreached());

    /// <summary>Opens the editor as a dialog in front of its owner; OK when the seasons were saved.</summary>
    public static System.Windows.Forms.DialogResult Show(
        System.Windows.Forms.Form owner, MediaSeasonBook book)
    {
        using FormMediaSeasonEditor dialog = new FormMediaSeasonEditor(book);
        return OwnedDialog.ShowDialogInFront(owner, dialog);
    }

    /// <summary>
    /// Throws away every row control and creates one name box and one hide box per row, numbering
    /// their names by row index.
    /// </summary>
    private void BuildRows()
    {
        _list.Controls.Clear();
        _names.Clear();
        _hidden.Clear();
        for (int i = 0; i < _rows.Count; i++)
        {
            MediaSeasonRow row = _rows[i];
            System.Windows.Forms.TextBox name = new System.Windows.Forms.TextBox
            {
                Name = "TextSeasonName" + i.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Text = ChurchSeasonRules.Caption(row),
                Font = new System.Drawing.Font("Segoe UI", 12F),
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White,
                AccessibleName = Strings.Get("Media_SeasonName")
            };
            LorleVelToolTips.Set(name, "Media_SeasonName_ToolTip");
            System.Windows.Forms.CheckBox hide = new System.Windows.Forms.CheckBox
            {
                Name = "CheckSeasonHide" + i.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Text = Strings.Get("Media_SeasonHide"),
                Font = new System.Drawing.Font("Segoe UI", 12F),
                ForeColor = System.Drawing.Color.Black,
                BackColor = RockTheme.Page,
                Checked = row.Hidden
            };
            LorleVelToolTips.Set(hide, "Media_SeasonHide_ToolTip");
            _list.Controls.Add(name);
            _list.Controls.Add(hide);
            _names.Add(name);
            _hidden.Add(hide);
        }
        PlaceRows();
    }

    private void PlaceRows()
    {
        if (_names.Count == 0)
            return;
        // A font height of 21 gives max(32, 33), which is a 33-pixel row.
        int rowHeight = System.Math.Max(32, _names[0].Font.Height + 12);
        int hideSpace = 0;
        foreach (System.Windows.Forms.CheckBox box in _hidden)
            hideSpace = System.Math.Max(
                hideSpace, System.Windows.Forms.TextRenderer.MeasureText(box.Text, box.Font).Width + 28);
        // The hide column gets at least 120 pixels and otherwise at most a third of the panel. For
        // a 688-wide panel, a measured 110 becomes 120 and a measured 300 becomes 229.
        hideSpace = System.Math.Min(System.Math.Max(120, hideSpace), System.Math.Max(120, _list.ClientSize.Width / 3));
        // The name box fills the rest, minus a 12-pixel gap, and is never narrower than 160. The
        // check box starts 8 pixels after it.
        int nameWidth = System.Math.Max(160, _list.ClientSize.Width - hideSpace - 12);
        int capacity = _list.ClientSize.Height;
        int y = 0;
        for (int i = 0; i < _names.Count; i++)
        {
            _names[i].SetBounds(0, y, nameWidth, rowHeight);
            _hidden[i].SetBounds(nameWidth + 8, y, hideSpace, rowHeight);
            // After the loop, y is the stacked height of all rows, including a trailing 8-pixel
            // gap.
            y += rowHeight + 8;
        }
        // A panel with no height yet does not switch on scrolling, and the zero minimum width
        // keeps scrolling vertical only.
        bool scroll = y > capacity && capacity > 0;
        _list.AutoScroll = scroll;
        _list.AutoScrollMinSize = scroll ? new System.Drawing.Size(0, y) : System.Drawing.Size.Empty;
    }

    /// <summary>
    /// Reads the boxes first so that typed captions and ticks are not lost when BuildRows recreates
    /// the controls.
    /// </summary>
    private void AddRow()
    {
        ReadBoxes();
        // The new row gets a custom key and the default custom caption, starts visible and not
        // built in, and is sorted by its position at the end.
        _rows.Add(new MediaSeasonRow(ChurchSeasonRules.CustomKey(), Strings.Get("Media_SeasonCustom"), false, false, _rows.Count));
        BuildRows();
        if (_names.Count > 0)
            _names[_names.Count - 1].Focus();
    }

    private void ReadBoxes()
    {
        // Bounded by both counts, so a row without a control is skipped.
        for (int i = 0; i < _rows.Count && i < _names.Count; i++)
        {
            // The comparison is made after trimming and is ordinal, so a caption that differs only
            // in letter case counts as changed.
            string caption = _names[i].Text.Trim();
            string current = ChurchSeasonRules.Caption(_rows[i]);
            // Only a changed caption is stored as the row's own name.
            if (!string.Equals(caption, current, System.StringComparison.Ordinal))
                _rows[i].Name = caption;
            _rows[i].Hidden = _hidden[i].Checked;
        }
    }

    private async System.Threading.Tasks.Task SaveRows()
    {
        // Returns at once while an earlier save is still in progress.
        if (_busy)
            return;
        // Pulls the latest box values in before the rows are handed to the database.
        ReadBoxes();
        _busy = true;
        _save.Enabled = false;
        _status.Text = Strings.Get("Media_SeasonSaving");
        try
        {
            // The await resumes on the UI thread, so the status and message updates below touch
            // controls from the right thread.
            MediaSeasonSaveResult result = await MediaSeasonDatabase.Instance.SaveAsync(_rows);
            // On either failure the dialog stays open with a warning, so the user can retry
            // without losing edits.
            if (result == MediaSeasonSaveResult.Unreachable)
            {
                _status.Text = Strings.Get("Media_SeasonUnreachable");
                OwnedDialog.ShowMessage(this, Strings.Get("Media_SeasonUnreachable"), Text,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Any result other than Saved or Unreachable is reported as a failed save.
            if (result != MediaSeasonSaveResult.Saved)
            {
                _status.Text = Strings.Get("Media_SeasonSaveFailed");
                OwnedDialog.ShowMessage(this, Strings.Get("Media_SeasonSaveFailed"), Text,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Setting DialogResult on the modal form ends it, so Show returns OK only here.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        finally
        {
            _busy = false;
            // The button is re-enabled on failure, and it is no longer touched once the form has
            // been disposed.
            if (!IsDisposed)
                _save.Enabled = true;
        }
    }

    protected override void OnResize(System.EventArgs e)
    {
        base.OnResize(e);
        // Keeps the title, status, panel and buttons fitted to every new size.
        PlaceEditor();
    }

    /// <summary>
    /// Lays out the title, the rows, and the two buttons against the dialog's
    /// current size, so resizing the opened dialog places every control under
    /// the new size instead of overlapping at the top.
    /// </summary>
    private void PlaceEditor()
    {
        if (!_ready)
            return;
        const int margin = 16;
        // A 720-wide client area gives a content width of 688.
        int width = System.Math.Max(200, ClientSize.Width - margin * 2);
        int titleHeight = System.Math.Max(32, _title.Font.Height + 8);
        _title.SetBounds(margin, 12, width, titleHeight);
        int statusHeight = 0;
        // The status is measured with word wrap, up to 400 pixels tall. An empty status takes no
        // height, and the list then starts 8 pixels below the title.
        if (_status.Text.Length > 0)
            statusHeight = System.Windows.Forms.TextRenderer.MeasureText(
                _status.Text, _status.Font, new System.Drawing.Size(width, 400),
                System.Windows.Forms.TextFormatFlags.WordBreak).Height + 4;
        _status.SetBounds(margin, _title.Bottom + 4, width, statusHeight);

        int buttonHeight = System.Math.Max(44, _save.Font.Height + 20);
        // The buttons are pinned to the bottom margin. With a 44-pixel button height, a 760-high
        // client area puts them at 700.
        int buttonTop = ClientSize.Height - margin - buttonHeight;
        int listTop = (_status.Text.Length > 0 ? _status.Bottom : _title.Bottom) + 8;
        // The panel fills the space between the title or status and the buttons, and is kept at
        // least 200 by 80 even when the window is very small.
        _list.SetBounds(margin, listTop, System.Math.Max(200, ClientSize.Width - margin * 2),
            System.Math.Max(80, buttonTop - listTop - 8));
        // Each button is as wide as its text plus 36 pixels, with a floor of 180 pixels for Add
        // and 140 for Save.
        int addWidth = System.Math.Max(180, System.Windows.Forms.TextRenderer.MeasureText(_add.Text, _add.Font).Width + 36);
        int saveWidth = System.Math.Max(140, System.Windows.Forms.TextRenderer.MeasureText(_save.Text, _save.Font).Width + 36);
        _add.SetBounds(margin, buttonTop, addWidth, buttonHeight);
        _save.SetBounds(_add.Right + 12, buttonTop, saveWidth, buttonHeight);
        // Runs last so the rows reflow to the panel's new size.
        PlaceRows();
    }
}
