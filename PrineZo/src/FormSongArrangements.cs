/*
 * Shows one song's arrangements in a fixed dialog, with a list on the left and, on the right, an
 * editor for the selected or a new arrangement plus the files attached to it. The constructor
 * builds and wires every control, lays them all out once in Seat from measured text, and then
 * either clears the editor (sample form) or calls Reload. Picking a list row runs ShowSelected,
 * which fills the editor under the _filling flag and then loads that arrangement's files. Save,
 * remove, upload and view all go through SongArrangementDatabase.Instance, and _editingId ties the
 * editor to a stored row, with 0 meaning not yet saved.
 */
using System.ComponentModel;
using System.Diagnostics;
using PrineZo.UI;

namespace PrineZo;

public sealed class FormSongArrangements : Form {
	static readonly Color Ink = Color.FromArgb(17, 17, 17);
	static readonly Color HintInk = Color.FromArgb(75, 85, 99);
	static readonly Color ActionBlue = Color.FromArgb(29, 78, 216);
	static readonly Color UploadPurple = Color.FromArgb(124, 58, 237);
	/// <summary>
	/// The song whose arrangements are listed; every saved record carries this id.
	/// </summary>
	readonly int _songId;
	/// <summary>
	/// Trimmed key of the song itself. LoadKeys falls back to it when an arrangement stores no key,
	/// and RefreshActions treats it as the baseline that does not count as an edit.
	/// </summary>
	readonly string _songKey;
	/// <summary>
	/// When set, Reload is never called, ShowFiles skips the database and SaveCurrent returns at
	/// once.
	/// </summary>
	readonly bool _sample;
	/// <summary>
	/// Kept parallel to _list.Items, so list index i is _rows[i]. Reload rebuilds both together,
	/// and ShowSelected depends on that match.
	/// </summary>
	readonly List<SongArrangement> _rows = new();
	/// <summary>
	/// Kept parallel to _fileList.Items in the same way; ViewFile indexes it with the list's
	/// selection.
	/// </summary>
	readonly List<ArrangementFile> _files = new();
	readonly ListBox _list = new();
	readonly Label _empty = new();
	readonly ListBox _fileList = new();
	readonly Label _noFiles = new();
	readonly TextBox _name = new();
	readonly ComboBox _key = new();
	readonly TempoBox _bpm = new();
	/// <summary>
	/// These three buttons are fields because RefreshActions enables and disables them after each
	/// change.
	/// </summary>
	readonly RockPillButton _save;
	readonly RockPillButton _remove;
	readonly RockPillButton _view;
	readonly TextBox _notes = new();
	readonly ComboBox _label = new();
	readonly Label _status = new();
	/// <summary>
	/// ArrangementId of the row in the editor, or 0 for a new, unsaved one. Remove and Upload
	/// refuse to act at 0.
	/// </summary>
	int _editingId;
	/// <summary>
	/// True while code is writing the editor fields, so the change and selection events those
	/// writes raise are ignored.
	/// </summary>
	bool _filling;

	// A tempo box whose unset state is a hint inside the box. The value still
	// reads 0 (unset), so nothing downstream changes.
	sealed class TempoBox : NumericUpDown {
		/// <summary>
		/// Hidden keeps the designer from serializing the hint text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UnsetText { get; set; } = string.Empty;
		/// <summary>
		/// Set while the hint is being written into the inner text box, so any UpdateEditText call
		/// made during that write returns instead of replacing the hint with "0".
		/// </summary>
		bool _showingUnset;

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// The inner text box exists once the handle is created, so the hint appears from the
			// start even if Value never changes from 0.
			UpdateEditText();
		}

		protected override void UpdateEditText() {
			if (_showingUnset) return;
			base.UpdateEditText();
			foreach (Control control in Controls) {
				if (control is not TextBox box) continue;
				// With a value above 0, the base text stands and the colour goes back to black. At
				// 0 with a hint such as "Not set", the box shows the hint in HintInk while Value
				// stays 0.
				if (Value > 0) { box.ForeColor = Color.Black; return; }
				if (UnsetText.Length == 0) return;
				_showingUnset = true;
				try {
					box.Text = UnsetText;
					box.ForeColor = HintInk;
				} finally {
					_showingUnset = false;
				}
				return;
			}
		}
	}

	public FormSongArrangements(int songId, string songTitle, string? songKey = null)
		: this(songId, songTitle, songKey, false) { }

	// Screen-check hook. The sample form never loads rows and never saves.
	public static Form OpenForScreenCheck() => new FormSongArrangements(1, "Amazing Grace", "G", true);

	FormSongArrangements(int songId, string songTitle, string? songKey, bool sample) {
		_songId = songId;
		// A null key becomes empty, so every later key comparison works on a non-null string.
		_songKey = (songKey ?? string.Empty).Trim();
		_sample = sample;

		Text = Strings.Get("Arrangement_Title");
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowIcon = false;
		StartPosition = FormStartPosition.CenterParent;
		BackColor = Color.White;
		ForeColor = Ink;
		Font = new Font("Segoe UI", 12f);
		// Sizes below are pixels at 96 DPI, and WinForms scales them with the screen.
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoScaleDimensions = new SizeF(96f, 96f);

		var title = new Font("Segoe UI Semibold", 16f);
		var song = new Label {
			Name = "LabelArrangementSong", Text = songTitle ?? string.Empty, Font = title,
			ForeColor = Ink, BackColor = Color.White, AutoSize = false,
		};
		var intro = new Label {
			Name = "LabelArrangementIntro", Text = Strings.Get("Arrangement_Intro"),
			ForeColor = Ink, BackColor = Color.White, AutoSize = false,
		};
		var listLabel = new Label {
			Name = "LabelArrangementList", Text = Strings.Get("Arrangement_ListLabel"),
			ForeColor = Ink, BackColor = Color.White, AutoSize = false,
		};
		_list.Name = "ListArrangements"; _list.IntegralHeight = false;
		_list.ForeColor = Ink; _list.BackColor = Color.White;
		// Changing the list selection is the only path that loads a stored arrangement into the
		// editor.
		_list.SelectedIndexChanged += (_, _) => ShowSelected();
		_empty.Name = "LabelArrangementsEmpty"; _empty.Text = Strings.Get("Arrangement_Empty");
		_empty.ForeColor = Ink; _empty.BackColor = Color.White;
		_empty.BorderStyle = BorderStyle.FixedSingle; _empty.AutoSize = false;
		_empty.Padding = new Padding(8); _empty.TextAlign = ContentAlignment.TopLeft;

		var nameLabel = Caption("LabelArrangementName", "Arrangement_Name");
		_name.Name = "TextArrangementName"; _name.ForeColor = Ink; _name.BackColor = Color.White;
		_name.TextChanged += (_, _) => Changed();
		var keyLabel = Caption("LabelArrangementKey", "Arrangement_Key");
		// DropDown lets the user type a key that is not in the list; KeyText reads whatever text
		// is there.
		_key.Name = "ComboArrangementKey"; _key.DropDownStyle = ComboBoxStyle.DropDown;
		_key.AutoCompleteMode = AutoCompleteMode.None;
		_key.ForeColor = Ink; _key.BackColor = Color.White;
		_key.TextChanged += (_, _) => Changed();
		var tempoLabel = Caption("LabelArrangementTempo", "Arrangement_Bpm");
		// The range 0 to 300 matches the clamp in ShowTempo, and 0 is the unset value that
		// TempoBox shows as its hint.
		_bpm.Name = "NumericBpm"; _bpm.Minimum = 0; _bpm.Maximum = 300;
		_bpm.UnsetText = Strings.Get("Arrangement_NotSet");
		_bpm.ForeColor = Ink; _bpm.BackColor = Color.White;
		_bpm.ValueChanged += (_, _) => Changed();
		var notesLabel = Caption("LabelArrangementNotes", "Arrangement_Notes");
		_notes.Name = "TextArrangementNotes"; _notes.Multiline = true;
		_notes.ScrollBars = ScrollBars.Vertical;
		_notes.ForeColor = Ink; _notes.BackColor = Color.White;
		_notes.TextChanged += (_, _) => Changed();
		var newArrangement = Pill("ButtonNewArrangement", "Arrangement_New", "Arrangement_New_ToolTip", ActionBlue);
		newArrangement.Click += (_, _) => StartNew();
		_save = Pill("ButtonSaveArrangement", "Arrangement_Save", "Arrangement_Save_ToolTip", Color.FromArgb(21, 128, 61));
		_save.Click += (_, _) => SaveCurrent();
		_remove = Pill("ButtonRemoveArrangement", "Arrangement_Remove", "Arrangement_Remove_ToolTip", Color.FromArgb(185, 28, 28));
		_remove.Click += (_, _) => RemoveCurrent();

		var filesHeading = new Label {
			Name = "LabelArrangementFiles", Text = Strings.Get("Arrangement_FilesHeading"),
			Font = new Font("Segoe UI Semibold", 12f),
			ForeColor = Ink, BackColor = Color.White, AutoSize = false,
		};
		var fileTypeLabel = Caption("LabelArrangementFileType", "Arrangement_FileType");
		// DropDownList limits the choice to the four labels, and selecting index 0 means Upload
		// normally has a label to use.
		_label.Name = "ComboFileLabel"; _label.DropDownStyle = ComboBoxStyle.DropDownList;
		_label.ForeColor = Ink; _label.BackColor = Color.White;
		_label.Items.Add(Strings.Get("Arrangement_Chart"));
		_label.Items.Add(Strings.Get("Arrangement_Sheet"));
		_label.Items.Add(Strings.Get("Arrangement_Audio"));
		_label.Items.Add(Strings.Get("Arrangement_Other"));
		_label.SelectedIndex = 0;
		var upload = Pill("ButtonUploadArrangement", "Arrangement_Upload", "Arrangement_Upload_ToolTip", UploadPurple);
		upload.Click += (_, _) => Upload();
		_fileList.Name = "ListArrangementFiles"; _fileList.IntegralHeight = false;
		_fileList.ForeColor = Ink; _fileList.BackColor = Color.White;
		_fileList.SelectedIndexChanged += (_, _) => RefreshActions();
		_noFiles.Name = "LabelArrangementNoFiles"; _noFiles.Text = Strings.Get("Arrangement_NoFiles");
		_noFiles.ForeColor = Ink; _noFiles.BackColor = Color.White;
		_noFiles.BorderStyle = BorderStyle.FixedSingle; _noFiles.AutoSize = false;
		_noFiles.Padding = new Padding(8); _noFiles.TextAlign = ContentAlignment.TopLeft;
		_view = Pill("ButtonViewArrangement", "Arrangement_View", "Arrangement_View_ToolTip", ActionBlue);
		_view.Click += (_, _) => ViewFile();
		var close = Pill("ButtonCloseArrangements", "Arrangement_Close", "Arrangement_Close_ToolTip", ActionBlue);
		close.Click += (_, _) => Close();
		_status.Name = "LabelArrangementStatus";
		_status.ForeColor = Ink; _status.BackColor = Color.White; _status.AutoSize = false;

		Controls.Add(song); Controls.Add(intro);
		Controls.Add(listLabel); Controls.Add(_list); Controls.Add(_empty);
		Controls.Add(nameLabel); Controls.Add(_name);
		Controls.Add(keyLabel); Controls.Add(_key);
		Controls.Add(tempoLabel); Controls.Add(_bpm);
		Controls.Add(notesLabel); Controls.Add(_notes);
		Controls.Add(newArrangement); Controls.Add(_save); Controls.Add(_remove);
		Controls.Add(filesHeading); Controls.Add(fileTypeLabel); Controls.Add(_label);
		Controls.Add(upload); Controls.Add(_fileList); Controls.Add(_noFiles);
		Controls.Add(_view); Controls.Add(close); Controls.Add(_status);
		// Escape presses the close pill.
		CancelButton = close;
		// One tip per control: each control's own line, never a pane-wide one.
		LorleVelToolTips.Set(_list, "Arrangement_List_ToolTip");
		LorleVelToolTips.Set(_empty, "Arrangement_List_ToolTip");
		LorleVelToolTips.Set(_name, "Arrangement_Name_ToolTip");
		LorleVelToolTips.Set(_key, "Arrangement_Key_ToolTip");
		LorleVelToolTips.Set(_bpm, "Arrangement_Bpm_ToolTip");
		LorleVelToolTips.Set(_notes, "Arrangement_Notes_ToolTip");
		LorleVelToolTips.Set(_label, "Arrangement_Label_ToolTip");
		LorleVelToolTips.Set(_fileList, "Arrangement_Files_ToolTip");
		LorleVelToolTips.Set(_noFiles, "Arrangement_Files_ToolTip");
		// Seat runs only after every control has its text, because it measures captions and pill
		// widths to size the layout.
		Seat(song, intro, listLabel, nameLabel, keyLabel, tempoLabel, notesLabel,
			newArrangement, filesHeading, fileTypeLabel, upload, close);
		if (_sample) {
			ClearEditor();
		} else {
			Reload();
		}
	}

	/// <summary>
	/// Places every control at absolute pixel bounds worked out from measured text and sets
	/// ClientSize to fit. With short captions, listWidth is 320 and right is 560 (unless tempoWidth
	/// + 228 is larger), giving clientWidth = 16 + 320 + 8 + 560 + 16 = 920.
	/// </summary>
	void Seat(Label title, Label intro, Label listLabel, Label nameLabel, Label keyLabel,
		Label tempoLabel, Label notesLabel, RockPillButton newArrangement, Label filesHeading,
		Label fileTypeLabel, RockPillButton upload, RockPillButton close) {
		int oneLine = LineHeight(Font) + 8;
		int field = LineHeight(Font) + 10;
		// Everything in the left column — its caption and the list itself —
		// sizes to the widest caption there, so no label can ever cramp the box.
		int listLabelWidth = LineWidth(listLabel.Text, listLabel.Font) + 8;
		// The left column is at least 320 pixels wide.
		int listWidth = Math.Max(320, listLabelWidth);
		// The tempo column is at least 160 pixels, and wide enough for the hint text plus 36
		// pixels beside it or for its caption plus 8.
		int tempoWidth = Math.Max(
			160,
			Math.Max(
				LineWidth(_bpm.UnsetText, _bpm.Font) + 36,
				LineWidth(tempoLabel.Text, tempoLabel.Font) + 8
			)
		);
		// Every caption measures its own pixel width and its box is wider — no
		// caption is ever shown cramped, so nothing can clip again.
		const int minRight = 560;
		int captionWidth = Math.Max(
			LineWidth(filesHeading.Text, filesHeading.Font) + 8,
			Math.Max(
				LineWidth(nameLabel.Text, nameLabel.Font) + 8,
				LineWidth(notesLabel.Text, notesLabel.Font) + 8
			)
		);
		// The right column is at least 560 pixels wide and never narrower than its widest caption.
		int right = Math.Max(minRight, captionWidth);
		// The key box beside the tempo box keeps at least 220 pixels.
		right = Math.Max(right, tempoWidth + 8 + 220);

		// The client width is a 16-pixel margin on each side, the left column, an 8-pixel gap and
		// the right column.
		int clientWidth = 16 + listWidth + 8 + right + 16;
		int rightLeft = 16 + listWidth + 8;

		title.SetBounds(16, 16, clientWidth - 32, FitBlock(title.Text, title.Font, clientWidth - 32, true));
		intro.SetBounds(16, title.Bottom + 8, clientWidth - 32, FitBlock(intro.Text, intro.Font, clientWidth - 32, false));
		int detailsY = intro.Bottom + 12;

		// Left: the list of arrangements.
		listLabel.SetBounds(16, detailsY, listWidth, oneLine);
		// Right: the editor for the selected / new arrangement.
		nameLabel.SetBounds(rightLeft, detailsY, LineWidth(nameLabel.Text, nameLabel.Font) + 8, oneLine);
		_name.SetBounds(rightLeft, nameLabel.Bottom + 2, right, field);
		int pairY = _name.Bottom + 8;
		// The key caption and box take what the tempo column leaves, minus an 8-pixel gap, and
		// never less than 80 pixels.
		keyLabel.SetBounds(rightLeft, pairY, Math.Max(80, right - tempoWidth - 8), oneLine);
		tempoLabel.SetBounds(rightLeft + right - tempoWidth, pairY, tempoWidth, oneLine);
		pairY = keyLabel.Bottom + 2;
		_key.SetBounds(rightLeft, pairY, Math.Max(80, right - tempoWidth - 8), field);
		_bpm.SetBounds(rightLeft + right - tempoWidth, pairY, tempoWidth, field);
		int afterPair = _key.Bottom + 8;
		notesLabel.SetBounds(rightLeft, afterPair, LineWidth(notesLabel.Text, notesLabel.Font) + 8, oneLine);
		_notes.SetBounds(rightLeft, notesLabel.Bottom + 2, right, 88);
		int notesButtonsY = _notes.Bottom + 8;
		// PlaceButtons returns the y just below its last row plus the gap, so the files section
		// starts under any wrapped row.
		notesButtonsY = PlaceButtons(notesButtonsY, rightLeft, right, 8,
			newArrangement, _save, _remove);

		// Right: the arrangement's files.
		notesButtonsY += 4;
		filesHeading.SetBounds(rightLeft, notesButtonsY, right, oneLine);
		int fileLine = filesHeading.Bottom + 2;
		fileTypeLabel.SetBounds(rightLeft, fileLine, LineWidth(fileTypeLabel.Text, fileTypeLabel.Font) + 8, oneLine);
		int labelY = fileTypeLabel.Bottom + 2;
		int uploadWidth = upload.Width;
		// For example, with right at 560 and a 300-pixel upload pill, 308 is more than 280, so the
		// pill moves to its own line below a full-width combo.
		if (uploadWidth + 8 > right / 2) {
			// In another language the upload pill can be wider than the half it
			// is given. A cramped caption and field look squashed, so the pill
			// takes its own line instead.
			_label.SetBounds(rightLeft, labelY, right, field);
			labelY = _label.Bottom + 8;
			upload.Location = new Point(rightLeft, labelY);
			labelY = upload.Bottom;
		} else {
			_label.SetBounds(rightLeft, labelY, right - uploadWidth - 8, field);
			upload.Location = new Point(
				_label.Right + 8, labelY + Math.Max(0, (field - upload.Height) / 2));
			labelY = Math.Max(_label.Bottom, upload.Bottom);
		}
		labelY += 8;
		// This value is used as the height of both the file list and its notice: the wrapped
		// notice text plus 16, and at least 120.
		int noFilesWidth = Math.Max(FitBlock(_noFiles.Text, _noFiles.Font, right - 16, false) + 16, 120);
		_fileList.SetBounds(rightLeft, labelY, right, noFilesWidth);
		_noFiles.SetBounds(rightLeft, labelY, right, noFilesWidth);
		int buttonsY = _fileList.Bottom + 16;

		int buttonHeight = close.Height;
		// The close pill is right-aligned, the view pill sits to its left, and the status label
		// fills the rest of the row.
		close.Location = new Point(clientWidth - 16 - close.Width, buttonsY);
		_view.Location = new Point(close.Left - 8 - _view.Width, buttonsY);
		_status.SetBounds(16, buttonsY, Math.Max(80, _view.Left - 16 - 8), buttonHeight);

		// The list takes the left column down to the button bar; if the list
		// needs more room than that, the button bar moves down instead.
		int listTop = listLabel.Bottom + 2;
		int emptyWidth = Math.Max(160,
			FitBlock(_empty.Text, _empty.Font, Math.Max(1, listWidth - 16), false) + 16);
		// For example, with listTop at 200 and buttonsY at 300, listHeight becomes the notice's
		// minimum of 160. The overflow is then 200 + 160 + 8 - 300 = 68, so the whole button row
		// moves down 68 pixels.
		int listHeight = Math.Max(emptyWidth, buttonsY - 8 - listTop);
		int overflow = listTop + listHeight + 8 - buttonsY;
		if (overflow > 0) {
			close.Top += overflow;
			_view.Top += overflow;
			_status.Top += overflow;
		}
		// The list height is taken from close.Top after any overflow shift, so the list always
		// ends 8 pixels above the button row.
		_list.SetBounds(16, listTop, listWidth, close.Top - 8 - listTop);
		// The empty-state notice sits exactly where the list will be, so
		// showing either one never moves the other.
		_empty.SetBounds(16, listTop, listWidth, close.Top - 8 - listTop);
		// The dialog ends 16 pixels below the close pill, wherever that pill landed.
		ClientSize = new Size(clientWidth, close.Bottom + 16);
	}

	// Stacks buttons left-to-right, starting a new row only when a button would
	// run past the right edge. The row grows with the font rather than being
	// pinned to one height that a wrapped caption could outgrow.
	static int PlaceButtons(int y, int left, int rowWidth, int gap, params RockPillButton[] buttons) {
		int x = left, top = y, bottom = y;
		foreach (var button in buttons) {
			// The x > left test keeps a button that is wider than the row on the current row,
			// instead of leaving an empty row above it. Three 150-pixel buttons with a gap of 8
			// end at left + 466, which fits in 560, so they share one row.
			if (x > left && x + button.Width > left + rowWidth) {
				top = bottom + gap;
				x = left;
			}
			button.Location = new Point(x, top);
			x += button.Width + gap;
			bottom = Math.Max(bottom, button.Bottom);
		}
		return bottom + gap;
	}

	void Reload() {
		// The current id is captured before the rebuild, so an arrangement that was just saved or
		// was being edited is selected again afterwards.
		int keep = _editingId;
		_rows.Clear();
		_rows.AddRange(SongArrangementDatabase.Instance.List(_songId));
		_list.Items.Clear();
		foreach (var row in _rows) _list.Items.Add(CaptionOf(row));
		ShowArrangementList();
		int index = _rows.FindIndex(row => row.ArrangementId == keep);
		// Setting SelectedIndex raises SelectedIndexChanged, which runs ShowSelected. If the kept
		// id is gone, the first row is shown; with no rows at all, the editor is cleared.
		if (index >= 0) _list.SelectedIndex = index;
		else if (_list.Items.Count > 0) _list.SelectedIndex = 0;
		else ClearEditor();
	}

	void ShowArrangementList() {
		bool hasRows = _rows.Count > 0;
		// The list and the empty notice share the same bounds, and exactly one of them is visible.
		_list.Visible = hasRows;
		_empty.Visible = !hasRows;
	}

	void ShowSelected() {
		// Deselection (index -1, as after ClearSelected) and changes made under _filling do
		// nothing here. The range check also guards against the list and _rows being out of step.
		if (_filling || _list.SelectedIndex < 0 || _list.SelectedIndex >= _rows.Count) return;
		var row = _rows[_list.SelectedIndex];
		// Filling under the flag stops each field's change event from calling RefreshActions
		// partway through; it runs once after the files load.
		_filling = true;
		try {
			_editingId = row.ArrangementId;
			_name.Text = row.Name;
			LoadKeys(row.SongKey);
			ShowTempo(row.Bpm);
			_notes.Text = row.Notes;
		} finally {
			_filling = false;
		}
		ShowFiles();
		RefreshActions();
	}

	void ShowFiles() {
		_files.Clear();
		// A new arrangement (id 0) or the sample form makes no database call, so the file list
		// stays empty.
		if (_editingId > 0 && !_sample) _files.AddRange(SongArrangementDatabase.Instance.ListFiles(_editingId));
		_fileList.Items.Clear();
		// Items read as label, a dash, then the file name, in the same order as _files.
		foreach (var file in _files) _fileList.Items.Add(file.Label + " — " + file.FileName);
		bool hasFiles = _files.Count > 0;
		_fileList.Visible = hasFiles;
		_noFiles.Visible = !hasFiles;
		if (!hasFiles) _fileList.ClearSelected();
		RefreshActions();
	}

	void StartNew() {
		_filling = true;
		// The selection is cleared under _filling so ShowSelected ignores it. ClearEditor then
		// sets _editingId to 0, so the next save carries ArrangementId 0.
		try { _list.ClearSelected(); } finally { _filling = false; }
		ClearEditor();
		_name.Focus();
	}

	void SaveCurrent() {
		if (_sample) return;
		// A blank or whitespace-only name stops the save with a status message.
		if (string.IsNullOrWhiteSpace(_name.Text)) {
			_status.Text = Strings.Get("Arrangement_NeedName");
			return;
		}
		var record = new SongArrangement {
			ArrangementId = _editingId, SongId = _songId, Name = _name.Text.Trim(),
			SongKey = KeyText(), Bpm = SongArrangementRules.TempoOrNull(_bpm.Value),
			Notes = _notes.Text.Trim(),
		};
		if (!SongArrangementDatabase.Instance.Save(record)) {
			_status.Text = Strings.Get("Arrangement_SaveFailed");
			return;
		}
		// The id is read back from the record after Save, so whatever id the record then holds
		// becomes the row that Reload selects.
		_editingId = record.ArrangementId;
		_status.Text = Strings.Get("Arrangement_Saved");
		Reload();
	}

	void RemoveCurrent() {
		// Nothing stored means nothing to remove. Removal also requires a Yes answer to the
		// warning dialog.
		if (_editingId <= 0) return;
		if (OwnedDialog.ShowMessage(this,
			Strings.Get("Arrangement_RemoveAsk"), Text,
			MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
		if (!SongArrangementDatabase.Instance.Remove(_editingId)) {
			_status.Text = Strings.Get("Arrangement_SaveFailed");
			return;
		}
		// With the id reset to 0, Reload falls back to the first remaining row or an empty editor.
		_editingId = 0;
		_status.Text = string.Empty;
		Reload();
	}

	void Upload() {
		// Files attach to a stored arrangement id, so a new arrangement has to be saved first.
		if (_editingId <= 0) {
			_status.Text = Strings.Get("Arrangement_SaveFirst");
			return;
		}
		using var picker = new OpenFileDialog {
			Filter = "PDF, image, MP3|*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.webp;*.mp3",
		};
		if (OwnedDialog.ShowFileDialog(this, picker) != DialogResult.OK) return;
		// The picker filter only narrows which files are shown, so the chosen name is checked
		// again with SongArrangementRules.AllowedFile.
		if (!SongArrangementRules.AllowedFile(picker.FileName)) {
			_status.Text = Strings.Get("Arrangement_FileType");
			return;
		}
		// The whole file is read into memory, and files longer than 12582912 bytes are rejected
		// before any database call.
		byte[] bytes = File.ReadAllBytes(picker.FileName);
		if (bytes.Length > 12582912) {
			_status.Text = Strings.Get("Arrangement_FileSize");
			return;
		}
		// If no label is selected, the localized "other" label is used.
		string label = _label.SelectedItem?.ToString() ?? Strings.Get("Arrangement_Other");
		string mime = MimeOf(picker.FileName);
		if (!SongArrangementDatabase.Instance.SaveFile(_editingId, label, picker.FileName, mime, bytes)) {
			_status.Text = Strings.Get("Arrangement_SaveFailed");
			return;
		}
		// The file list is reloaded from the database, so the new file appears at once.
		ShowFiles();
	}

	void ViewFile() {
		// The selected index must fall inside _files, since it picks the file id to read.
		if (_fileList.SelectedIndex < 0 || _fileList.SelectedIndex >= _files.Count) {
			_status.Text = Strings.Get("Arrangement_NeedFile");
			return;
		}
		// A null result counts as a failure. Otherwise Item1 is used as the file name and Item3 as
		// the bytes.
		var content = SongArrangementDatabase.Instance.ReadFile(_files[_fileList.SelectedIndex].FileId);
		if (content is null) {
			_status.Text = Strings.Get("Arrangement_SaveFailed");
			return;
		}
		string folder = Path.Combine(Path.GetTempPath(), "LorleVelCharts");
		Directory.CreateDirectory(folder);
		// Only the last segment of the stored name is kept, so the file is written directly in the
		// temp folder, replacing any file with the same name.
		string path = Path.Combine(folder, Path.GetFileName(content.Value.Item1));
		try {
			File.WriteAllBytes(path, content.Value.Item3);
		} catch (IOException) {
			_status.Text = Strings.Get("Arrangement_SaveFailed");
			return;
		}
		// The shell opens the file with whatever application is registered for its extension.
		Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
	}

	/// <summary>
	/// Resets the editor to a new, unsaved arrangement, hides the file list, and shows the
	/// arrangement list or its empty notice to match _rows.
	/// </summary>
	void ClearEditor() {
		_filling = true;
		try {
			_editingId = 0;
			_name.Text = string.Empty;
			// An empty stored key makes LoadKeys select the song's own key.
			LoadKeys(string.Empty);
			ShowTempo(null);
			_notes.Text = string.Empty;
			_files.Clear();
			_fileList.Items.Clear();
			_fileList.Visible = false;
			_noFiles.Visible = true;
			ShowArrangementList();
		} finally {
			_filling = false;
		}
		RefreshActions();
	}

	/// <summary>
	/// The first item is always the not-set text, followed by SongKeys.WithStored and then the
	/// default key if it is still missing. With no stored key and a song key of "G", "G" is
	/// selected. If nothing matches, index 0 (not set) stays selected.
	/// </summary>
	void LoadKeys(string? stored) {
		string value = (stored ?? string.Empty).Trim();
		string defaultKey = value.Length > 0 ? value : _songKey;
		_key.Items.Clear();
		_key.Items.Add(Strings.Get("Arrangement_NotSet"));
		foreach (string name in SongKeys.WithStored(defaultKey)) _key.Items.Add(name);
		if (defaultKey.Length > 0 && !Listed(defaultKey)) _key.Items.Add(defaultKey);
		int index = 0;
		if (defaultKey.Length > 0) {
			for (int i = 1; i < _key.Items.Count; i++) {
				if (!string.Equals(_key.Items[i]?.ToString(), defaultKey, StringComparison.OrdinalIgnoreCase)) continue;
				index = i;
				break;
			}
		}
		_key.SelectedIndex = index;
		// When the match differs only in case, the editable text is set back to the stored
		// spelling.
		if (index > 0 && value.Length > 0 && !string.Equals(_key.Text, value, StringComparison.Ordinal)) {
			_key.Text = value;
		}
	}

	bool Listed(string value) {
		// The search starts at 1 so the not-set entry never counts as a listed key.
		for (int i = 1; i < _key.Items.Count; i++) {
			if (string.Equals(_key.Items[i]?.ToString(), value, StringComparison.OrdinalIgnoreCase)) return true;
		}
		return false;
	}

	void ShowTempo(int? beats) {
		// Null or values of 0 and below show 0, the unset hint. Values over the Maximum are
		// clamped, so 320 shows 300; setting Value outside its range would throw.
		int value = beats is > 0 ? Math.Min(300, beats.Value) : 0;
		_bpm.Value = value;
	}

	string KeyText() {
		string value = (_key.Text ?? string.Empty).Trim();
		// An empty box or the localized not-set text both mean no key.
		return value.Length == 0 || string.Equals(value, Strings.Get("Arrangement_NotSet"), StringComparison.CurrentCulture) ? string.Empty : value;
	}

	string DefaultKey() => _songKey.Trim();

	void Changed() {
		if (!_filling) RefreshActions();
	}

	void RefreshActions() {
		bool saved = _editingId > 0;
		// Save turns on once anything differs from a blank new arrangement. The key counts only
		// when it differs from the song key, because LoadKeys preselects that key: for a song in G
		// with nothing typed, Save stays off until the key changes to, say, A.
		bool canAdd = _name.Text.Trim().Length > 0 || _notes.Text.Trim().Length > 0 || _bpm.Value > 0 ||
			!string.Equals(KeyText(), DefaultKey(), StringComparison.OrdinalIgnoreCase);
		_save.Enabled = saved || canAdd;
		_remove.Enabled = saved;
		// View needs a visible file list with a selected row.
		_view.Enabled = _fileList.Visible && _fileList.SelectedIndex >= 0;
	}

	static string CaptionOf(SongArrangement row) {
		// A stored name of "Default" is shown in its localized form, and a key is appended after a
		// dash, so "Live" in D reads "Live — D".
		string name = row.Name == "Default" ? Strings.Get("Arrangement_Default") : row.Name;
		return row.SongKey.Length > 0 ? name + " — " + row.SongKey : name;
	}

	static Label Caption(string name, string key) => new() {
		Name = name, Text = Strings.Get(key), ForeColor = Ink, BackColor = Color.White, AutoSize = false,
	};

	static RockPillButton Pill(string name, string textKey, string tipKey, Color face) {
		var font = new Font("Segoe UI Semibold", 12f);
		string text = Strings.Get(textKey);
		// The pill is its measured text plus 28 pixels, at least 120 wide and 44 high.
		int width = LineWidth(text, font) + 28;
		var pill = new RockPillButton {
			Name = name, Text = text, Font = font, CenterText = true,
			ForeColor = Color.White, Size = new Size(Math.Max(120, width), 44),
		};
		pill.SetChromeFace(face);
		LorleVelToolTips.Set(pill, tipKey);
		return pill;
	}

	/// <summary>
	/// Width of the text on one line with no padding. NoPrefix shows "&amp;" literally, and null
	/// measures as empty.
	/// </summary>
	static int LineWidth(string text, Font font) => TextRenderer.MeasureText(text ?? string.Empty, font,
		new Size(int.MaxValue, int.MaxValue),
		TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;

	/// <summary>
	/// "Ag" is measured so the height covers both ascenders and descenders.
	/// </summary>
	static int LineHeight(Font font) => TextRenderer.MeasureText("Ag", font,
		new Size(int.MaxValue, int.MaxValue),
		TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Height;

	static int FitBlock(string text, Font font, int width, bool oneLine) {
		int line = LineHeight(font);
		string value = text ?? string.Empty;
		// Text that fits on one line within the width minus 6 gets one line plus 8. Anything else
		// is measured with word wrapping and gets at least two lines: with a 21-pixel line, a
		// three-line wrap of 63 gives 71.
		if (oneLine && LineWidth(value, font) <= Math.Max(1, width) - 6) return line + 8;
		var measured = TextRenderer.MeasureText(value, font, new Size(Math.Max(1, width), int.MaxValue),
			TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
		return Math.Max(line * 2, measured.Height + 8);
	}

	/// <summary>
	/// The extension is lowercased first, so ".JPG" maps to image/jpeg, and any other extension
	/// becomes application/octet-stream.
	/// </summary>
	static string MimeOf(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() switch {
		".pdf" => "application/pdf",
		".png" => "image/png",
		".jpg" or ".jpeg" => "image/jpeg",
		".gif" => "image/gif",
		".webp" => "image/webp",
		".mp3" => "audio/mpeg",
		_ => "application/octet-stream",
	};
}
