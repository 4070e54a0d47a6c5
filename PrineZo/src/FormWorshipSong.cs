/*
 * Edits one worship song: its library fields, its lyric sections with chords, its slide look and,
 * when a PlanSongService is passed, the fields of that one plan slot. The constructor builds every
 * control, fills it from the song, lays it out and then records text "prints" of the song and
 * service fields. Closing or switching songs compares the current prints with those baselines and
 * asks before edits are lost. Saving goes through Commit, which either writes the library song
 * with WorshipPlannerDatabase after settling number conflicts or keeps a plan placeholder. The
 * library combo, the song-select fill and the conflict prompts all load another song into the same
 * _song object and boxes through Adopt. Layout is computed by hand in SeatFooter and re-run after
 * resizes through QueueSeatFooter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// A dialog whose results are read after it closes through RemovedFromLibrary, LibraryChanged,
    /// RequestSongSelectImport and the internal Linked and Service properties, together with the
    /// edited _song object the caller passed in.
    /// </summary>
    public class FormWorshipSong : Form
    {
        private readonly WorshipSong _song;
        /// <summary>
        /// True only for the form built by OpenForScreenCheck. It skips database reads and writes
        /// and the unsaved-changes prompts, and it is passed to SongRemoval.Offer.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// The editor's own list of library rows, copied from the constructor argument so the
        /// caller's list is left alone. It fills the picker and is searched by id and number, and
        /// it is updated by saves, removals and adopted songs so the picker shows them without a
        /// reread.
        /// </summary>
        private readonly List<WorshipSong> _library = new List<WorshipSong>();
        /// <summary>
        /// Null when no plan slot was passed; then the service controls below are never created and
        /// stay null, which every service property and layout step checks for.
        /// </summary>
        private readonly PlanSongService _service;
        /// <summary>
        /// Called with a song id to list the arrangements offered in the chart combo; when null,
        /// LoadServiceCharts leaves only the not-set entry.
        /// </summary>
        private readonly Func<int, IReadOnlyList<SongArrangement>> _arrangements;
        /// <summary>
        /// Optional asynchronous song lookup; when null, OpenSongSelectFromEditor falls back to
        /// FormSongSelect.Ask.
        /// </summary>
        private readonly Func<Form, string, Task<SongSelectEditorFill>> _openSongSelect;
        /// <summary>
        /// Replaced on each template refresh; the new catalog keeps the old one's Items and takes
        /// fresh lines from the template database.
        /// </summary>
        private LibrarySongCatalog _catalog;
        /// <summary>
        /// Records a template refresh that arrived before the library combo or the window handle
        /// existed, so it can be replayed once both are ready.
        /// </summary>
        private bool _templatesDirty;

        private readonly TextBox _title = new TextBox();
        private readonly TextBox _author = new TextBox();
        private readonly TextBox _ccli = new TextBox();
        private readonly ComboBox _key = new ComboBox();
        private readonly TextBox _notes = new TextBox();
        private readonly Label _titleLabel = new Label();
        private readonly Label _authorLabel = new Label();
        private readonly Label _ccliLabel = new Label();
        private readonly Label _keyLabel = new Label();
        private readonly Label _notesLabel = new Label();
        private readonly Label _lyricsHeading = new Label();
        private readonly Label _libraryLabel = new Label();
        private readonly ComboBox _libraryList;
        private readonly PrineZo.UI.RockPillButton _editorSongSelect;
        /// <summary>
        /// Set only after _libraryList is built, because a refresh handler that runs earlier would
        /// read the combo before it exists.
        /// </summary>
        private bool _libraryReady;
        /// <summary>
        /// This and the service controls below are created only when a plan slot is passed.
        /// </summary>
        private readonly Label _serviceLabel;
        private readonly Label _serviceKeyLabel;
        private readonly ComboBox _serviceKey;
        private readonly Label _serviceChartLabel;
        private readonly ComboBox _planCharts;
        private readonly Label _serviceNoteLabel;
        private readonly TextBox _planNote;
        private readonly Label _serviceTimeLabel;
        private readonly DateTimePicker _planTime;
        private readonly Label _serviceLengthLabel;
        private readonly NumericUpDown _planMinutes;
        private readonly NumericUpDown _planSeconds;
        private readonly Label _minuteWord;
        private readonly Label _secondWord;
        /// <summary>
        /// Re-entry guard for LoadServiceKey, which changes the combo's selection while filling it.
        /// </summary>
        private bool _fillingKey;
        private readonly SongLyricEditorPanel _sections;
        private readonly Label _status = new Label();
        private readonly WorshipSlideLookBox _look = new WorshipSlideLookBox(false);
        private readonly Panel _body;
        private readonly Control _header;
        private readonly Control _bar;
        private readonly PrineZo.UI.RockPillButton _save;
        private readonly PrineZo.UI.RockPillButton _arrangementsButton;
        private readonly PrineZo.UI.RockPillButton _import;
        private readonly PrineZo.UI.RockPillButton _remove;
        /// <summary>
        /// Set while SeatFooter runs; changing ClientSize raises Resize, which would otherwise
        /// queue or nest another layout pass.
        /// </summary>
        private bool _seating;
        /// <summary>
        /// Once true, OnFormClosing stops asking about unsaved changes. It is set after a save,
        /// after the opened song is removed, or after the prompt allowed leaving.
        /// </summary>
        private bool _closeAllowed;
        /// <summary>
        /// Stops a second unsaved-changes prompt from opening while one is already showing.
        /// </summary>
        private bool _askingLeave;
        /// <summary>
        /// Set while code refills the library combo or changes its selection, so the combo's
        /// handlers and the template refresh do not react to those changes.
        /// </summary>
        private bool _fillingSongs;
        /// <summary>
        /// Becomes true after a library save succeeds; LinkedSongId then falls back to
        /// _song.SongId.
        /// </summary>
        private bool _wroteLibrary;
        /// <summary>
        /// Id of the library song now shown, or 0 when none was picked or when a fill chose to
        /// write a new song; it is preferred over _song.SongId wherever the current song's id is
        /// needed.
        /// </summary>
        private int _pickedId;
        /// <summary>
        /// Id and snapshot of the song as it was opened. RestoreOpenedSong returns to them after
        /// another song is removed, and RememberLibrarySong refreshes the snapshot when that same
        /// song is saved.
        /// </summary>
        private readonly int _openedSongId;
        private readonly WorshipSong _openedSong = new WorshipSong();
        /// <summary>
        /// The service print taken at the end of construction; it stays the service half of the
        /// baseline even after later song switches.
        /// </summary>
        private string _openedServicePrint = string.Empty;
        /// <summary>
        /// Full baseline print, words plus service fields, that AllowClose compares against
        /// CurrentPrint.
        /// </summary>
        private string _saved = string.Empty;
        /// <summary>
        /// Words-only baseline that SongWordsChanged compares against, used when switching songs
        /// and when saving a placeholder.
        /// </summary>
        private string _savedWords = string.Empty;

        /// <summary>
        /// Shows the sample editor owned by owner and disposes it when OwnedDialog.Show returns.
        /// </summary>
        public static void ShowForScreenshot(Form owner)
        {
            // The using block disposes the dialog after OwnedDialog.Show returns.
            using (Form dialog = OpenForScreenCheck())
                OwnedDialog.Show(owner, dialog);
        }

        /// <summary>
        /// Builds a sample-mode editor with a fixed song, a one-row library, a plan slot and one
        /// arrangement, with no lookup callback or catalog; the caller owns and disposes the
        /// returned form.
        /// </summary>
        public static Form OpenForScreenCheck()
        {
            // The lyrics put each section name on its own line followed by its words, joined with
            // CRLF, and the slide style is stored as the JSON of a colour-background look.
            WorshipSong song = new WorshipSong
            {
                SongId = 1,
                Title = "Amazing Grace",
                Author = "John Newton",
                SongKey = "G",
                CcliNumber = "22025",
                Notes = "Congregation stands.",
                Lyrics = "Verse 1" + "\r\n" + "Amazing grace, how sweet the sound" + "\r\n" + "Chorus" + "\r\n" + "I once was lost, but now am found",
                SlideStyle = new WorshipSlideLook { BackgroundKind = "color", Background = "#7EB6E6", FontColor = "#FFFFFF" }.ToJson()
            };
            List<WorshipSong> library = new List<WorshipSong>
            {
                new WorshipSong { SongId = 1, Title = "Amazing Grace", Author = "John Newton", CcliNumber = "22025", SongKey = "G" }
            };
            // A start of 10:30 checks the time box, DurationSeconds of 240 fills the length boxes,
            // and ArrangementId 1 selects the single arrangement returned below.
            PlanSongService service = new PlanSongService
            {
                SlotTitle = "Opening song",
                Placeholder = false,
                Note = "Stand for the first verse.",
                StartTime = new TimeSpan(10, 30, 0),
                DurationSeconds = 240,
                ArrangementId = 1,
                SongKey = "A"
            };
            // The callback ignores the song id it is given and always returns the same single
            // arrangement.
            Func<int, IReadOnlyList<SongArrangement>> arrangements = _ => new SongArrangement[]
            {
                new SongArrangement { ArrangementId = 1, SongId = 1, Name = "Default", SongKey = "G" }
            };

            // Passing true for sample keeps this form away from the databases; null for the song
            // lookup makes OpenSongSelectFromEditor use FormSongSelect.Ask.
            return new FormWorshipSong(song, true, library, service, arrangements, null, null, null);
        }

        /// <summary>
        /// A song-only editor with no library, plan slot or callbacks, so no service section is
        /// built and the library picker starts with just this song.
        /// </summary>
        public FormWorshipSong(WorshipSong song) : this(song, false, null, null, null, null, null, null)
        {
        }

        /// <summary>
        /// The plan editor's entry point; planDate, when given, lets the look box offer season
        /// backgrounds.
        /// </summary>
        internal FormWorshipSong(WorshipSong song, IReadOnlyList<WorshipSong> library, PlanSongService service,
            Func<int, IReadOnlyList<SongArrangement>> arrangements,
            Func<Form, string, Task<SongSelectEditorFill>> openSongSelect, LibrarySongCatalog catalog = null,
            DateTime? planDate = null) : this(song, false, library, service, arrangements, openSongSelect, catalog, planDate)
        {
        }

        /// <summary>
        /// Copied from the importAfter argument of the last successful Commit.
        /// </summary>
        public bool RequestSongSelectImport { get; private set; }

        /// <summary>
        /// Which library song the plan slot should link to after the dialog closes.
        /// </summary>
        internal int LinkedSongId
        {
            get
            {
                // A song picked or adopted in the editor wins; otherwise the song's own id counts
                // only when this editor wrote it to the library, and 0 means no link, as after a
                // placeholder save.
                if (_pickedId > 0)
                    return _pickedId;
                return _wroteLibrary ? _song.SongId : 0;
            }
        }

        /// <summary>
        /// Read live from the box, trimmed.
        /// </summary>
        internal string LinkedCcli
        {
            get { return _ccli.Text.Trim(); }
        }

        /// <summary>
        /// The key box text, empty when blank or when the not-set entry is shown.
        /// </summary>
        internal string LinkedKey
        {
            get { return SongKeyValue(); }
        }

        /// <summary>
        /// Empty when there is no service section or its first, not-set entry is selected.
        /// </summary>
        internal string ServiceKey
        {
            get { return ServiceKeyValue(); }
        }

        /// <summary>
        /// Read live from the box, trimmed.
        /// </summary>
        internal string LinkedTitle
        {
            get { return _title.Text.Trim(); }
        }

        /// <summary>
        /// Empty when no plan slot was passed.
        /// </summary>
        internal string ServiceNote
        {
            get { return _planNote?.Text.Trim() ?? string.Empty; }
        }

        /// <summary>
        /// Reads a fresh look from the look box on each call.
        /// </summary>
        internal WorshipSlideLook EditedLook
        {
            get { return _look.Read(); }
        }

        /// <summary>
        /// The slot's start time of day, or null when there is no service section or its check box
        /// is cleared.
        /// </summary>
        internal TimeSpan? ServiceStart
        {
            get
            {
                if (_planTime == null || !_planTime.Checked)
                    return null;
                // Only the time of day is kept; the picker's date part, set to today in the
                // constructor, is dropped.
                return _planTime.Value.TimeOfDay;
            }
        }

        /// <summary>
        /// Minutes times 60 plus seconds, so 4 and 0 give 240; 0 without a service section.
        /// </summary>
        internal int ServiceSeconds
        {
            get
            {
                if (_planMinutes != null && _planSeconds != null)
                    return (int)_planMinutes.Value * 60 + (int)_planSeconds.Value;
                return 0;
            }
        }

        /// <summary>
        /// Set when the song the editor was opened with is removed and the editor closes itself.
        /// </summary>
        public bool RemovedFromLibrary { get; private set; }

        /// <summary>
        /// Set after any successful removal, whether or not the editor then closed.
        /// </summary>
        public bool LibraryChanged { get; private set; }

        /// <summary>
        /// The chosen arrangement id for the slot, or 0 for not set.
        /// </summary>
        internal int ServiceArrangement
        {
            get
            {
                // Combo index 0 is the not-set entry, so index i maps to entry i - 1 of the list
                // kept in the combo's Tag; index 2 gives charts[1].ArrangementId.
                int index = _planCharts?.SelectedIndex ?? 0;
                // An index above 0 implies the combo exists, because a null combo yields 0 through
                // the null-conditional.
                if (index > 0 && _planCharts.Tag is List<SongArrangement> charts)
                {
                    int at = index - 1;
                    if (at >= 0 && at < charts.Count)
                        return charts[at].ArrangementId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Builds every control, wires the events, fills the boxes from the song and takes the
        /// baselines. The baselines come last, so anything the setup changes is not counted as an
        /// edit.
        /// </summary>
        private FormWorshipSong(WorshipSong song, bool sample, IReadOnlyList<WorshipSong> library,
            PlanSongService service, Func<int, IReadOnlyList<SongArrangement>> arrangements,
            Func<Form, string, Task<SongSelectEditorFill>> openSongSelect, LibrarySongCatalog catalog,
            DateTime? planDate)
        {
            _song = song;
            _sample = sample;
            _service = service;
            // The id and snapshot are taken before any box is filled, so they hold the song
            // exactly as it was passed.
            _openedSongId = song.SongId;
            CopySong(song, _openedSong);
            _arrangements = arrangements;
            _openSongSelect = openSongSelect;
            _catalog = catalog;
            // Template refreshes come from a shared database instance, so the handler is removed
            // on FormClosed, and a refresh deferred before the handle existed is replayed once it
            // is created.
            WorshipServiceTemplateDatabase.Instance.Refreshed += OnServiceTemplatesRefreshed;
            FormClosed += (_, _) => WorshipServiceTemplateDatabase.Instance.Refreshed -= OnServiceTemplatesRefreshed;
            HandleCreated += (_, _) => { if (_templatesDirty && !IsDisposed) OnServiceTemplatesRefreshed(); };
            if (library != null)
                _library.AddRange(library);
            string heading = Strings.Get("Worship_SongEditorTitle");
            // Applies the window chrome with the heading and 1120 by 1080 size values; 1120 is
            // also SeatFooter's fallback width before the body has a real size.
            WorshipChrome.Apply(this, heading, 1120, 1080);
            _header = WorshipChrome.Header(heading, 1120);
            Controls.Add(_header);

            // The bar is docked to the bottom with a fixed height of 72.
            _bar = new UI.RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            Control bar = _bar;
            UI.RockPillButton help = WorshipChrome.Help(delegate
            {
                HelpForms.FormGeneralHelp.Show(this, heading, Strings.Get("Worship_SongHelp"), "Media Library", null, null);
            });
            UI.RockPillButton close = WorshipChrome.Close(delegate { Close(); });
            _save = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonSaveSong", Text = Strings.Get("Worship_SaveSong"),
                CenterText = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.White, Size = new Size(160, 48)
            };
            _save.SetChromeFace(Color.FromArgb(22, 163, 74));
            UI.LorleVelToolTips.Set(_save, "Worship_ButtonSaveSong_ToolTip", false);
            // Save closes the dialog only when the commit succeeds; otherwise the status label
            // explains why.
            _save.Click += delegate { Save(false); };
            bar.Controls.Add(_save); bar.Controls.Add(help); bar.Controls.Add(close);
            Controls.Add(bar);
            // WorshipChrome.Place positions help and close in the bar; save then sits 12 px left
            // of help, clamped at 0 when the bar is too narrow.
            void PlaceButtons()
            {
                WorshipChrome.Place(bar, help, close);
                _save.Location = new Point(Math.Max(0, help.Left - 12 - _save.Width), help.Top);
            }
            // Runs once now and again on every Resize.
            PlaceButtons();
            // Top-left anchors keep the buttons where PlaceButtons last put them instead of
            // letting docking move them on their own.
            help.Anchor = AnchorStyles.Top | AnchorStyles.Left; close.Anchor = AnchorStyles.Top | AnchorStyles.Left; _save.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // A window the working area cuts narrower lays its title, buttons and body out to the
            // width it has.
            Resize += delegate
            {
                // The header title keeps 280 px free for the header's own controls and is never
                // narrower than 200 px; a 900 px client gives a 620 px title.
                _header.Controls["LabelTitle"].Width = Math.Max(200, ClientSize.Width - 280);
                PlaceButtons();
                // Queued rather than run at once, so the layout reads the body size after this
                // resize has finished.
                QueueSeatFooter();
            };

            // Scrolls only when the screen's working area cuts the window shorter than its fields.
            _body = new Panel { Name = "PanelSongBody", Dock = DockStyle.Fill, AutoScroll = true, BackColor = UI.RockTheme.Page };
            // The body is added after the header and bar and brought to the front, so when docking
            // runs it fills only the space they leave.
            Panel body = _body;
            Controls.Add(body);
            body.BringToFront();
            NameField(_libraryLabel, "LabelLibrarySong", "Worship_LibrarySong");
            // An editable drop-down, so typing filters the rows; the built-in autocomplete is off
            // because ShowLibraryRows does the filtering.
            _libraryList = new ComboBox
            {
                Name = "ComboLibrarySong",
                DropDownStyle = ComboBoxStyle.DropDown,
                AutoCompleteMode = AutoCompleteMode.None,
                AutoCompleteSource = AutoCompleteSource.None,
                IntegralHeight = true,
                MaxDropDownItems = 12,
                BackColor = Color.White,
                ForeColor = Color.Black
            };
            UI.LorleVelToolTips.Set(_libraryList, "Worship_LibrarySong_ToolTip", false);
            // A refresh that arrived earlier in construction set _templatesDirty; it is replayed
            // here if the handle already exists, and otherwise by the HandleCreated handler.
            _libraryReady = true;
            if (_templatesDirty && IsHandleCreated && !IsDisposed)
                OnServiceTemplatesRefreshed();
            // Each typed change refilters the rows with the typed text and opens the list.
            _libraryList.TextUpdate += delegate { ShowLibraryRows(_libraryList.Text ?? string.Empty, true); };
            // This event fires only for user choices, not for selections made by code.
            _libraryList.SelectionChangeCommitted += delegate { CommitLibrarySong(); };
            body.Controls.Add(_libraryLabel);
            body.Controls.Add(_libraryList);
            _editorSongSelect = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonEditorSongSelect", Text = Strings.Get("Worship_EditorSongSelect"),
                CenterText = true, Font = new Font("Segoe UI Semibold", 11F),
                ForeColor = Color.White, Size = new Size(150, 36)
            };
            _editorSongSelect.SetChromeFace(Color.FromArgb(124, 58, 237));
            UI.LorleVelToolTips.Set(_editorSongSelect, "Worship_EditorSongSelect_ToolTip", false);
            // This button and the _import button both run the same lookup.
            _editorSongSelect.Click += delegate { OpenSongSelectFromEditor(); };
            body.Controls.Add(_editorSongSelect);
            _title.Name = "TextTitle"; _author.Name = "TextAuthor"; _ccli.Name = "TextCcli";
            // An editable drop-down, so a key that is not in the list can be typed; SongKeyValue
            // reads the Text rather than the selected item.
            _key.Name = "TextKey";
            _key.DropDownStyle = ComboBoxStyle.DropDown;
            _key.AutoCompleteMode = AutoCompleteMode.None;
            _key.AutoCompleteSource = AutoCompleteSource.None;
            _key.BackColor = Color.White;
            _key.ForeColor = Color.Black;
            _notes.Name = "TextNotes";
            NameField(_titleLabel, "LabelTitle", "Worship_SongTitle");
            NameField(_authorLabel, "LabelAuthor", "Worship_Author");
            NameField(_ccliLabel, "LabelCcli", "Worship_CcliNumber");
            NameField(_keyLabel, "LabelKey", "Worship_DefaultKey");
            NameField(_notesLabel, "LabelNotes", "Worship_SongNotes");
            _lyricsHeading.Name = "LabelLyrics";
            _lyricsHeading.Text = Strings.Get("Worship_SongLyrics");
            _lyricsHeading.AutoSize = false;
            _lyricsHeading.ForeColor = Color.Black;
            _lyricsHeading.BackColor = UI.RockTheme.Page;
            _lyricsHeading.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            body.Controls.Add(_titleLabel); body.Controls.Add(_title);
            body.Controls.Add(_authorLabel); body.Controls.Add(_author);
            body.Controls.Add(_ccliLabel); body.Controls.Add(_ccli);
            body.Controls.Add(_keyLabel); body.Controls.Add(_key);
            body.Controls.Add(_notesLabel); body.Controls.Add(_notes);
            // The service section exists only when a plan slot was passed; everything inside this
            // block stays null otherwise.
            if (service != null)
            {
                _serviceLabel = new Label();
                NameField(_serviceLabel, "LabelThisService", "Worship_ThisService");
                UI.LorleVelToolTips.Set(_serviceLabel, "Worship_ThisService_ToolTip", false);
                if (!string.IsNullOrWhiteSpace(service.SlotTitle))
                    _serviceLabel.Text = Strings.Get("Worship_ThisService") + " — " + service.SlotTitle.Trim();
                _serviceKeyLabel = FieldLabel("LabelServiceKey", "Worship_ServiceKey");
                // A fixed list, so only listed keys can be chosen for the service.
                _serviceKey = new ComboBox
                {
                    Name = "ComboServiceKey",
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    BackColor = Color.White,
                    ForeColor = Color.Black
                };
                UI.LorleVelToolTips.Set(_serviceKey, "Worship_ServiceKey_ToolTip", false);
                _serviceChartLabel = FieldLabel("LabelServiceArrangement", "Worship_ServiceArrangement");
                // The chart combo's items come from LoadServiceCharts, which also keeps the
                // matching arrangements in its Tag.
                _planCharts = new ComboBox
                {
                    Name = "ComboServiceArrangement",
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    BackColor = Color.White,
                    ForeColor = Color.Black
                };
                UI.LorleVelToolTips.Set(_planCharts, "Worship_LabelArrangement_ToolTip", false);
                _serviceNoteLabel = FieldLabel("LabelServiceNote", "Worship_ServiceNote");
                _planNote = new TextBox
                {
                    Name = "TextServiceNote",
                    BackColor = Color.White,
                    ForeColor = Color.Black,
                    Text = service.Note ?? string.Empty
                };
                UI.LorleVelToolTips.Set(_planNote, "Worship_ServiceNote_ToolTip", false);
                _serviceTimeLabel = FieldLabel("LabelServiceStart", "Worship_ServiceStart");
                _planTime = new DateTimePicker
                {
                    Name = "PickerServiceTime",
                    Format = DateTimePickerFormat.Time,
                    ShowUpDown = true,
                    ShowCheckBox = true
                };
                UI.LorleVelToolTips.Set(_planTime, "Worship_ServiceStart_ToolTip", false);
                // The picker needs a full date and time, so the start is added to today's date; a
                // slot with no start leaves the check box cleared.
                TimeSpan? serviceStart = service.StartTime;
                if (serviceStart.HasValue)
                {
                    TimeSpan start = serviceStart.GetValueOrDefault();
                    _planTime.Checked = true;
                    _planTime.Value = DateTime.Today.Add(start);
                }
                else
                    _planTime.Checked = false;
                // The initializer sets Maximum before Value, and minutes above 999 are clamped,
                // because a Value beyond Maximum would throw.
                WorshipMinutesSeconds length = WorshipLength.Split(service.DurationSeconds);
                _planMinutes = new NumericUpDown
                {
                    Name = "NumericServiceMinutes",
                    Minimum = 0,
                    Maximum = 999,
                    Value = Math.Min(999, length.Minutes)
                };
                UI.LorleVelToolTips.Set(_planMinutes, "Worship_DurationMinutes_ToolTip", false);
                // Seconds use the same Maximum-before-Value order, limited to 0 through 59.
                _planSeconds = new NumericUpDown
                {
                    Name = "NumericServiceSeconds",
                    Minimum = 0,
                    Maximum = 59,
                    Value = length.Seconds
                };
                UI.LorleVelToolTips.Set(_planSeconds, "Worship_DurationSeconds_ToolTip", false);
                _minuteWord = ShortWord("LabelServiceMinutes", "Worship_MinutesShort");
                _secondWord = ShortWord("LabelServiceSeconds", "Worship_SecondsShort");
                _serviceLengthLabel = FieldLabel("LabelServiceLength", "Worship_ServiceLength");
                body.Controls.Add(_serviceLabel);
                body.Controls.Add(_serviceKeyLabel);
                body.Controls.Add(_serviceKey);
                body.Controls.Add(_serviceChartLabel);
                body.Controls.Add(_planCharts);
                body.Controls.Add(_serviceNoteLabel);
                body.Controls.Add(_planNote);
                body.Controls.Add(_serviceTimeLabel);
                body.Controls.Add(_planTime);
                body.Controls.Add(_serviceLengthLabel);
                body.Controls.Add(_planMinutes);
                body.Controls.Add(_minuteWord);
                body.Controls.Add(_planSeconds);
                body.Controls.Add(_secondWord);
            }
            body.Controls.Add(_lyricsHeading);
            _sections = new SongLyricEditorPanel();
            // Only the panel's height is a floor; its width follows the window's.
            _sections.MinimumSize = new Size(0, _sections.MinimumSize.Height);
            // Events from the lyric panel: preview changes refresh the look sample, notices go to
            // the status label, transposing moves the key box, a restored key is shown and a
            // loaded chord file fills empty boxes.
            _sections.PreviewChanged += delegate { _look.RefreshSample(); };
            _sections.Notice += (_, text) => _status.Text = text;
            body.Controls.Add(_sections);
            _sections.ChordsTransposed += (_, steps) => ShiftSongKey(steps);
            _sections.SongKeyRestored += (_, key) => ShowSongKey(key);
            _sections.ChordFileLoaded += (_, file) => ApplyChordFile(file);
            // Typing in the key box tells the lyric panel the key, so it can spell chords in it.
            _key.TextChanged += delegate { _sections.RememberSongKey(SongKeyValue()); };
            _title.Text = song.Title;
            _author.Text = song.Author;
            _ccli.Text = song.CcliNumber;
            ShowSongKey(song.SongKey);
            LoadServiceKey();
            _notes.Text = song.Notes;
            // Null lyrics and charts become empty strings before filling the panel.
            string savedLyrics = song.Lyrics ?? string.Empty;
            string savedChart = song.StageChords ?? string.Empty;
            bool savedShowChords = song.ShowChords;
            // The stored lyrics are converted with ForTextBox for editing; CopyBoxesToSong
            // converts them back with ForStorage on save.
            _sections.Fill(
                SongLyricSlides.ForTextBox(savedLyrics),
                savedChart,
                savedShowChords);
            // The panel's own baseline is taken right after filling, before any edit.
            _sections.MarkSavedBaseline();
            _look.Name = "SongSlideLook";
            // The look box previews the song's own sections and title.
            _look.UseSongPreview(() => _sections.StorageLyrics, () => _title.Text,
                () => _sections.SelectedSlideBody, () => _sections.SelectedLyricFree,
                () => _sections.SelectedIsFirstSung);
            _sections.Lyrics.TextChanged += delegate { _look.RefreshSample(); };
            _title.TextChanged += delegate { _look.RefreshSample(); };
            // A starting size; SeatFooter keeps the look box's height once it is over 80 px and
            // only sets its position and width.
            _look.Location = new Point(16, 520);
            _look.Size = new Size(1088, 360);
            // The look comes from the song's stored JSON; season backgrounds are offered only when
            // a plan date was passed.
            _look.LoadLook(WorshipSlideLook.Parse(song.SlideStyle));
            if (planDate.HasValue)
                _look.OfferSeasonBackgrounds(planDate.Value);
            // When the look box changes height, the rest of the layout below it is queued to move.
            _look.SizeChanged += delegate { QueueSeatFooter(); };
            body.Controls.Add(_look);
            _arrangementsButton = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonArrangements", Text = Strings.Get("Arrangement_Open"),
                CenterText = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.White, Size = new Size(200, 48)
            };
            _arrangementsButton.SetChromeFace(Color.FromArgb(29, 78, 216));
            UI.LorleVelToolTips.Set(_arrangementsButton, "Arrangement_Open_ToolTip", false);
            _arrangementsButton.Click += delegate { OpenArrangements(); };
            body.Controls.Add(_arrangementsButton);
            _import = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonImportFromSongSelect", Text = Strings.Get("Worship_ImportFromSongSelect"),
                CenterText = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.White, Size = new Size(280, 48)
            };
            _import.SetChromeFace(Color.FromArgb(124, 58, 237));
            UI.LorleVelToolTips.Set(_import, "Worship_ImportFromSongSelect_ToolTip", false);
            _import.Click += delegate { OpenSongSelectFromEditor(); };
            body.Controls.Add(_import);
            _remove = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonRemoveFromList", Text = Strings.Get("Worship_RemoveFromList"),
                CenterText = true, IsDanger = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = UI.RockTheme.Danger, BackColor = Color.White, Size = new Size(220, 48),
                Visible = SongRemoval.Offer(_sample, SongRemoval.KioskOn())
            };
            _remove.SetChromeFace(Color.White);
            UI.LorleVelToolTips.Set(_remove, "Worship_RemoveFromList_ToolTip", false);
            _remove.Click += delegate { RemoveFromList(); };
            body.Controls.Add(_remove);
            _status.Name = "LabelStatus";
            _status.Size = new Size(800, 48);
            _status.ForeColor = UI.RockTheme.Header;
            body.Controls.Add(_status);
            // Order matters: the rows are filled, then the current song is selected (adding a row
            // if missing and setting _pickedId), then the charts load for that id, and only then
            // is the layout seated.
            ShowLibraryRows(string.Empty, false);
            // For a song with id 0 nothing is selected and _pickedId stays 0.
            SelectLibrarySong(song.SongId, song.Title);
            LoadServiceCharts();
            SeatFooter();
            // Seated again once shown, when the body has its real client size.
            Shown += delegate { SeatFooter(); };
            // A song without a number opens with a warning in the status label.
            if (string.IsNullOrWhiteSpace(song.CcliNumber))
                _status.Text = Strings.Get("Worship_MissingCcli");
            UI.LorleVelToolTips.Set(_title, "WorshipSong_TextTitle_ToolTip", false);
            UI.LorleVelToolTips.Set(_author, "WorshipSong_TextAuthor_ToolTip", false);
            UI.LorleVelToolTips.Set(_ccli, "WorshipSong_TextCcli_ToolTip", false);
            UI.LorleVelToolTips.Set(_key, "WorshipSong_TextKey_ToolTip", false);
            UI.LorleVelToolTips.Set(_notes, "WorshipSong_TextNotes_ToolTip", false);
            UI.LorleVelToolTips.Attach(this);
            // Escape and the close button both go through Close, so the unsaved-changes check
            // still runs.
            CancelButton = close;
            // The service print is taken before the word baseline because TakeSongBaseline joins
            // the two.
            _openedServicePrint = ServicePrint();
            TakeSongBaseline();
        }

        /// <summary>
        /// While the library list is open, Escape closes only the list instead of acting as the
        /// Cancel button, and Enter commits the highlighted row.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (_libraryList.DroppedDown)
            {
                if (keyData == Keys.Escape)
                {
                    _libraryList.DroppedDown = false;
                    return true;
                }
                if (keyData == Keys.Enter)
                {
                    // Commits before closing the list, so the highlighted row is the one taken.
                    CommitLibrarySong();
                    _libraryList.DroppedDown = false;
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Cancels closing unless it was already allowed or AllowClose agrees.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_closeAllowed && !AllowClose())
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Returns whether the form may close; it asks only when the current print differs from the
        /// saved baseline.
        /// </summary>
        private bool AllowClose()
        {
            // Sample forms never ask.
            if (_sample || SongEditorDraft.Same(_saved, CurrentPrint()))
                return true;
            // Re-entry while the prompt is open refuses the close instead of opening a second
            // prompt.
            if (_askingLeave)
                return false;
            _askingLeave = true;
            try
            {
                WorshipUnsavedChoice answer = WorshipUnsavedPrompt.Show(this,
                    Strings.Get("Worship_UnsavedTitle"),
                    Strings.Get("Worship_SongUnsavedMessage"),
                    Strings.Get("Worship_SongUnsavedSave"), Strings.Get("Worship_SongUnsavedDiscard"),
                    Strings.Get("Worship_SongUnsavedCancel"),
                    "Worship_SongUnsavedSave_ToolTip", "Worship_SongUnsavedDiscard_ToolTip",
                    "Worship_SongUnsavedCancel_ToolTip");
                // Stay keeps the form open. Save closes with OK only if the commit succeeds, and a
                // failed commit keeps the form open with its status message. Discard closes
                // without changing DialogResult.
                if (answer == WorshipUnsavedChoice.Stay)
                    return false;
                if (answer == WorshipUnsavedChoice.Save && !Commit(false))
                    return false;
                if (answer == WorshipUnsavedChoice.Save)
                    DialogResult = DialogResult.OK;
                // Later closing events, such as the one that follows setting DialogResult, then
                // pass without asking.
                _closeAllowed = true;
                return true;
            }
            finally
            {
                _askingLeave = false;
            }
        }

        /// <summary>Library save words plus this service's editable Plan fields.</summary>
        private string CurrentPrint()
        {
            // The parts are joined with the U+001E record separator, the same way TakeSongBaseline
            // builds _saved, so the two strings can be compared directly.
            return WordPrint() + "\u001E" + ServicePrint();
        }

        /// <summary>
        /// Keeps the buttons on the dialog floor and the lyrics from being
        /// stretched. Whether the box grows is the choice the window already made,
        /// so resizing the window never changes that choice — and never brings a
        /// horizontal scrollbar that was not there to begin with.
        /// </summary>
        private void SeatFooter()
        {
            // A re-entrant call, raised by the ClientSize change at the end, returns at once.
            if (_seating)
                return;
            _seating = true;
            try
            {
                // Sizes follow the font: with a font 20 px high the gap is 10, the left margin 20,
                // and rows max(36, 34) = 36.
                int gap = Math.Max(8, _libraryLabel.Font.Height / 2);
                int left = gap * 2;
                // Before the body has a real width the 1120 fallback is used; with a 1100 px body
                // the inner width is 1100 - 40 = 1060.
                int clientW = _body.ClientSize.Width > left + 200 ? _body.ClientSize.Width : 1120;
                int inner = Math.Max(200, clientW - left * 2);
                int rowH = Math.Max(36, _libraryLabel.Font.Height + 14);
                int y = gap;
                // The service column is laid out only when every service control exists, which
                // happens only with a plan slot.
                bool hasService = _serviceLabel != null && _serviceKeyLabel != null && _serviceKey != null
                    && _serviceChartLabel != null && _serviceNoteLabel != null && _serviceTimeLabel != null
                    && _serviceLengthLabel != null && _planCharts != null && _planNote != null && _planTime != null
                    && _planMinutes != null && _planSeconds != null && _minuteWord != null && _secondWord != null;
                int libraryLabelW = LineWidth(_libraryLabel);
                int pickButtonW = Math.Max(_editorSongSelect.Width, LineWidth(_editorSongSelect) + 28);
                int serviceW = 0;
                int identityW = inner;
                if (hasService)
                {
                    // The service column takes 42% of the inner width, at least 420 px. If that
                    // leaves too little room for the library row, it shrinks to what remains, but
                    // not below 340. With inner 1060, label 130, gap 10 and button 150: need 480,
                    // service max(420, 445) = 445, and identity max(480, 605) = 605.
                    int needService = libraryLabelW + gap + 180 + gap + pickButtonW;
                    serviceW = Math.Max(420, inner * 42 / 100);
                    if (needService + gap + serviceW > inner)
                        serviceW = Math.Max(340, inner - needService - gap);
                    identityW = Math.Max(needService, inner - serviceW - gap);
                }
                // The library box takes what the label and button leave in the identity width, at
                // least 160; in the example above 605 - 130 - 10 - 150 = 315.
                int libraryFieldW = Math.Max(160, identityW - libraryLabelW - gap - pickButtonW);
                _libraryLabel.SetBounds(left, y + 4, libraryLabelW, rowH);
                _libraryList.SetBounds(left + libraryLabelW, y, libraryFieldW, rowH);
                // The drop-down list is kept as wide as the box.
                _libraryList.DropDownWidth = libraryFieldW;
                _editorSongSelect.SetBounds(_libraryList.Right + gap, y, pickButtonW, rowH);
                int colGap = gap * 2;
                int identityBottom = y + rowH;
                if (hasService)
                {
                    // The service column starts beside the song-select button on the top row, and
                    // the identity fields start one row below. The lyrics begin under whichever
                    // column ends lower.
                    int serviceBottom = PlaceService(_editorSongSelect.Right + gap, y, serviceW, rowH, gap);
                    int identityBottomWithService = PlaceIdentity(left, y + rowH + gap, identityW, colGap, rowH, gap);
                    identityBottom = Math.Max(serviceBottom, identityBottomWithService);
                }
                else
                    identityBottom = PlaceIdentity(left, y + rowH + gap, inner, colGap, rowH, gap);
                y = identityBottom;
                _lyricsHeading.SetBounds(left, y, inner, Math.Max(24, _lyricsHeading.Font.Height + 6));
                y += _lyricsHeading.Height;
                // The lyric panel gets room for the words and the chart: with a 16 px font, 168 +
                // 200 = 368 px, unless its minimum height is larger.
                int chartRows = Math.Max(200, _sections.Lyrics.Font.Height * 12);
                int wordsMin = Math.Max(168, _sections.Lyrics.Font.Height * 8);
                _sections.SetBounds(left, y, inner, Math.Max(wordsMin + chartRows, _sections.MinimumSize.Height));
                y = _sections.Bottom + gap;
                // The look box keeps its own height once over 80 px; before that it gets 16 font
                // lines, at least 280 px.
                _look.SetBounds(left, y, inner,
                    _look.Height > 80 ? _look.Height : Math.Max(280, _sections.Lyrics.Font.Height * 16));
                y = _look.Bottom + gap;
                _arrangementsButton.Location = new Point(left, y);
                _import.Location = new Point(_arrangementsButton.Right + gap, y);
                int removeW = Math.Max(220, LineWidth(_remove) + 36);
                _remove.Size = new Size(removeW, 48);
                // The remove button sits beside import when it fits inside the inner width;
                // otherwise it drops to its own line at the left edge.
                int rightEdge = _import.Right + gap;
                if (_remove.Visible && rightEdge + removeW <= left + inner)
                    _remove.Location = new Point(rightEdge, y);
                else if (_remove.Visible)
                    _remove.Location = new Point(left, _import.Bottom + gap);
                // The status line goes under the lowest button row.
                int statusTop = _remove.Visible ? _remove.Bottom : _import.Bottom;
                _status.SetBounds(left, statusTop + gap, inner, Math.Max(40, _status.Font.Height * 2));
                // With a wanted height of 900 and a client of 860, delta is 40, so the window
                // grows by 40 unless the working area caps it.
                int want = _status.Bottom + gap;
                int clientH = _body.ClientSize.Height;
                int delta = want - clientH;
                // The window grows or shrinks so that the status line just fits. Differences of 2
                // px or less are ignored so the layout does not jitter, the height never goes
                // below 480 nor past the working area's bottom (the body scrolls instead), and
                // nothing is resized while the body is still near zero height.
                if (Math.Abs(delta) > 2 && clientH > 80)
                    ClientSize = new Size(ClientSize.Width, Math.Max(480, Math.Min(ClientSize.Height + delta,
                        Screen.FromControl(this).WorkingArea.Bottom - Top - (Height - ClientSize.Height))));
            }
            finally
            {
                _seating = false;
            }
        }

        /// <summary>
        /// Lays out three rows, title with author, number with key, and notes across the given
        /// width, and returns the y below them including a trailing gap.
        /// </summary>
        private int PlaceIdentity(int left, int y, int width, int colGap, int rowH, int gap)
        {
            // PlacePair returns the height the taller half used, which is more than one row when a
            // label had to go above its box.
            y += PlacePair(_titleLabel, _title, _authorLabel, _author, left, y, width, colGap, rowH, gap) + gap;
            y += PlacePair(_ccliLabel, _ccli, _keyLabel, _key, left, y, width, colGap, rowH, gap) + gap;
            return y + PlaceHalf(_notesLabel, _notes, left, y, width, rowH, gap) + gap;
        }

        /// <summary>
        /// Stacks the service heading and fields in one column starting at x, y and returns the y
        /// below the last one.
        /// </summary>
        private int PlaceService(int x, int y, int width, int rowH, int gap)
        {
            int serviceRow = rowH;
            int serviceNeeds = LineWidth(_serviceLabel);
            // A heading wider than the column is measured wrapped to the column width and gets at
            // least two rows.
            if (serviceNeeds > width)
            {
                Size serviceFit = TextRenderer.MeasureText(_serviceLabel.Text, _serviceLabel.Font,
                    new Size(Math.Max(40, width), int.MaxValue),
                    TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                serviceRow = Math.Max(rowH * 2, serviceFit.Height + 8);
            }
            _serviceLabel.SetBounds(x, y, width, serviceRow);
            y += serviceRow + gap;
            y = PlaceLine(_serviceKeyLabel, _serviceKey, x, y, width, rowH, gap);
            y = PlaceLine(_serviceChartLabel, _planCharts, x, y, width, rowH, gap);
            y = PlaceLine(_serviceNoteLabel, _planNote, x, y, width, rowH, gap);
            // The time picker is capped at eight font heights, at least 170 px, so it does not
            // stretch across the column.
            y = PlaceLine(_serviceTimeLabel, _planTime, x, y, width, rowH, gap, Math.Max(170, _planTime.Font.Height * 8));
            return PlaceLength(x, y, width, rowH, gap);
        }

        /// <summary>
        /// One service field on its own line. The label sits beside the field
        /// when there is room, otherwise above it; a positive cap limits the
        /// field's width.
        /// </summary>
        private static int PlaceLine(Label label, Control field, int x, int y, int width, int rowH, int gap,
            int fieldCap = 0)
        {
            // With width 340, a 150 px label and a gap of 10, fieldW is 180: enough for a box or a
            // time picker, so the label stays beside the field.
            int labelW = LineWidth(label);
            int fieldW = width - labelW - gap;
            bool isTime = field is DateTimePicker;
            // A time picker needs 160 px and other fields 80 px before the label is moved above
            // them; a stacked line then uses two rows.
            if (fieldW < (isTime ? 160 : 80))
            {
                label.SetBounds(x, y + 4, width, rowH);
                y += rowH;
                int capped = fieldCap > 0 ? Math.Min(width, fieldCap) : width;
                field.SetBounds(x, y, Math.Max(isTime ? 160 : 80, capped), rowH);
                return y + rowH + gap;
            }
            label.SetBounds(x, y + 4, labelW, rowH);
            int forField = fieldCap > 0 ? Math.Min(fieldW, fieldCap) : fieldW;
            field.SetBounds(x + labelW + gap, y, forField, rowH);
            return y + rowH + gap;
        }

        /// <summary>
        /// Lays out the length label, the minutes box, its word, the seconds box and its word on
        /// one line, or puts the label on its own row when they do not all fit.
        /// </summary>
        private int PlaceLength(int x, int y, int width, int rowH, int gap)
        {
            // Each number box is at least 72 px wide, or three font heights if wider.
            int unit = Math.Max(72, _planMinutes.Font.Height * 3);
            int word = LineWidth(_minuteWord);
            int wordB = LineWidth(_secondWord);
            int fieldsNeeded = unit + 4 + word + gap + unit + 4 + wordB;
            int labelW = LineWidth(_serviceLengthLabel);
            // When the label goes above, labelW becomes 0 so the boxes start at x on the next row.
            if (labelW + gap + fieldsNeeded > width)
            {
                _serviceLengthLabel.SetBounds(x, y + 4, width, rowH);
                y += rowH;
                labelW = 0;
            }
            else
            {
                _serviceLengthLabel.SetBounds(x, y + 4, labelW, rowH);
                labelW += gap;
            }
            int fx = x + labelW;
            _planMinutes.SetBounds(fx, y, unit, rowH);
            fx += unit + 4;
            _minuteWord.SetBounds(fx, y + 4, word, rowH);
            fx += word + gap;
            _planSeconds.SetBounds(fx, y, unit, rowH);
            fx += unit + 4;
            _secondWord.SetBounds(fx, y + 4, wordB, rowH);
            return y + rowH + gap;
        }

        /// <summary>Two labelled boxes side by side, each held inside its own half.</summary>
        private static int PlacePair(Label leftLabel, Control leftBox, Label rightLabel, Control rightBox,
            int left, int y, int inner, int colGap, int rowH, int gap)
        {
            // Each half is at least 120 px. The right half runs from after the column gap to the
            // inner edge, at least 80 px. With inner 605 and colGap 20 the halves are 292 and 293.
            int half = Math.Max(120, (inner - colGap) / 2);
            int end = PlaceHalf(leftLabel, leftBox, left, y, half, rowH, gap);
            int rx = left + half + colGap;
            int rhalf = Math.Max(80, left + inner - rx);
            int other = PlaceHalf(rightLabel, rightBox, rx, y, rhalf, rowH, gap);
            // Returns the taller half's height, so the next pair clears both.
            return Math.Max(end, other);
        }

        /// <summary>
        /// One labelled box held inside its half. If the half is too narrow for
        /// the label and a usable box together, the label goes above the box
        /// instead — a narrow column is not a reason to print words on the box.
        /// </summary>
        private static int PlaceHalf(Label label, Control box, int x, int y, int width, int rowH, int gap)
        {
            // Returns the height used: one row when the label fits beside the box, otherwise the
            // label's height plus a row for the box.
            int labelW = LineWidth(label);
            if (width - labelW - gap < 80)
            {
                int rowUsed = rowH;
                // A label wider than its half is measured wrapped, so a long label gets as many
                // lines as it needs.
                if (labelW > width)
                {
                    Size fit = TextRenderer.MeasureText(label.Text ?? string.Empty, label.Font,
                        new Size(Math.Max(40, width), int.MaxValue),
                        TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                    rowUsed = Math.Max(rowH, fit.Height + 4);
                }
                label.SetBounds(x, y, width, rowUsed);
                box.SetBounds(x, y + rowUsed, width, rowH);
                return rowUsed + rowH;
            }
            label.SetBounds(x, y + 4, labelW, rowH);
            box.SetBounds(x + labelW, y, Math.Max(80, width - labelW - gap), rowH);
            return rowH;
        }

        /// <summary>
        /// The width a label needs for its whole text. Width only — the height of
        /// the row is a design decision and is never changed here.
        /// </summary>
        private static int LineWidth(Control control)
        {
            // Measured as one unpadded line, so the result is the text's own width plus margin.
            Size one = TextRenderer.MeasureText(control.Text ?? string.Empty, control.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            // Controls deriving from Button get 24 px of margin and others 12, with a floor of 24
            // px in total.
            int extra = control is Button ? 24 : 12;
            return Math.Max(24, one.Width + extra);
        }

        /// <summary>
        /// Gives a label its name, localized text and the shared field style; AutoSize is off
        /// because SeatFooter sets every size.
        /// </summary>
        private static void NameField(Label label, string name, string textKey)
        {
            label.Name = name;
            label.Text = Strings.Get(textKey);
            label.AutoSize = false;
            label.ForeColor = Color.Black;
            label.BackColor = UI.RockTheme.Page;
            label.Font = new Font("Segoe UI", 11F);
        }

        /// <summary>
        /// A new label with the shared field style.
        /// </summary>
        private static Label FieldLabel(string name, string textKey)
        {
            Label label = new Label();
            NameField(label, name, textKey);
            return label;
        }

        /// <summary>
        /// Rebuilds the service key combo from the slot's stored key and selects it.
        /// </summary>
        private void LoadServiceKey()
        {
            // Nothing to do without a service section, or while a fill is already running.
            if (_serviceKey == null || _fillingKey)
                return;
            _fillingKey = true;
            try
            {
                string stored = (_service?.SongKey ?? string.Empty).Trim();
                _serviceKey.Items.Clear();
                // Index 0 is always the not-set entry, which ServiceKeyValue turns into an empty
                // key.
                _serviceKey.Items.Add(Strings.Get("Worship_KeyNotSet"));
                foreach (string key in SongKeys.WithStored(stored))
                    _serviceKey.Items.Add(key);
                int pick = 0;
                if (stored.Length > 0)
                {
                    // The stored key is matched ignoring case from index 1 on; with no match or no
                    // stored key, not set is selected.
                    for (int i = 1; i < _serviceKey.Items.Count; i++)
                    {
                        if (string.Equals(_serviceKey.Items[i]?.ToString(), stored, StringComparison.OrdinalIgnoreCase))
                        {
                            pick = i;
                            break;
                        }
                    }
                }
                _serviceKey.SelectedIndex = pick;
            }
            finally
            {
                _fillingKey = false;
            }
        }

        /// <summary>
        /// Returns the chosen service key, or empty for not set.
        /// </summary>
        private string ServiceKeyValue()
        {
            if (_serviceKey == null || _serviceKey.SelectedIndex <= 0)
                return string.Empty;
            string chosen = (_serviceKey.SelectedItem?.ToString() ?? string.Empty).Trim();
            // The not-set text is compared too, in case it is the selected item at a later index.
            if (chosen.Length == 0 || string.Equals(chosen, Strings.Get("Worship_KeyNotSet"), StringComparison.CurrentCulture))
                return string.Empty;
            return chosen;
        }

        /// <summary>
        /// Builds a fixed-size label for the minute and second words next to the length boxes.
        /// </summary>
        private static Label ShortWord(string name, string textKey)
        {
            return new Label
            {
                Name = name,
                Text = Strings.Get(textKey),
                AutoSize = false,
                ForeColor = Color.Black,
                BackColor = UI.RockTheme.Page,
                Font = new Font("Segoe UI", 11F)
            };
        }

        /// <summary>Seats the layout once after the current pass.</summary>
        private void QueueSeatFooter()
        {
            // BeginInvoke needs a window handle, and a call during a layout pass is dropped
            // because that pass will finish the layout.
            if (!IsHandleCreated || _seating)
                return;
            // Posting the call lets the current event finish before the layout reads sizes.
            BeginInvoke(new Action(SeatFooter));
        }

        /// <summary>
        /// Removes the open song from the library. The editor closes when the
        /// song it was opened with is removed; otherwise it returns to that song.
        /// </summary>
        private void RemoveFromList()
        {
            // Re-checks the same offer that set the button's visibility.
            if (!SongRemoval.Offer(_sample, SongRemoval.KioskOn()))
                return;
            // A song that has never been saved has no library row to remove.
            if (_song.SongId <= 0)
            {
                _status.Text = Strings.Get("Worship_SongRemoveUnsaved");
                return;
            }
            // The id and current title are captured first, because RestoreOpenedSong below
            // replaces the boxes.
            int removingId = _song.SongId;
            string removingTitle = _title.Text.Trim();
            WorshipSong identity = new WorshipSong { SongId = removingId, Title = removingTitle };
            if (!SongRemoval.Remove(this, identity))
                return;
            // Marked as changed once the removal succeeds, and the local rows for that id are
            // dropped.
            LibraryChanged = true;
            _library.RemoveAll(row => row.SongId == removingId);
            // When the removed song is the one the editor opened with, the form closes with OK and
            // skips the unsaved-changes prompt.
            if (SongRemoval.EditorShouldClose(_openedSongId, removingId))
            {
                RemovedFromLibrary = true;
                _closeAllowed = true;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // Otherwise the picker is refilled without the removed row, the opened song is loaded
            // back with a fresh baseline, and the status names both songs.
            ShowLibraryRows(string.Empty, false);
            RestoreOpenedSong();
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongRemovedStayed"), removingTitle, _title.Text.Trim());
        }

        /// <summary>Opens the song's arrangements, the charts a Plan can choose.</summary>
        private void OpenArrangements()
        {
            // Arrangements belong to a saved library song, so an unsaved one only gets a message.
            if (_song.SongId <= 0)
            {
                _status.Text = Strings.Get("Arrangement_SaveSongFirst");
                return;
            }
            // Passes the current key box value, which may not be saved yet, as the key.
            using (FormSongArrangements dialog = new FormSongArrangements(_song.SongId, _song.Title, SongKeyValue()))
                OwnedDialog.ShowDialogInFront(this, dialog);
        }

        /// <summary>
        /// Commits and, only on success, closes with OK, bypassing the unsaved-changes prompt.
        /// </summary>
        private void Save(bool importAfter)
        {
            if (!Commit(importAfter))
                return;
            _closeAllowed = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>The CCLI number the library holds for a song already in it.</summary>
        private string StoredCcliForRow()
        {
            // The sample form passes no reader, so the stored number comes only from the editor's
            // own rows.
            return SongCcliEditorGate.StoredNumber(_song.SongId, _song, _library,
                _sample ? null : ReadStoredSongById);
        }

        /// <summary>
        /// Reads one library song by id for the number check; a read error is logged and gives
        /// null.
        /// </summary>
        private WorshipSong ReadStoredSongById(int songId)
        {
            try
            {
                return WorshipPlannerDatabase.Instance.FindSong(songId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the stored CCLI number.", ex);
                return null;
            }
        }

        /// <summary>
        /// Settles a number clash before saving. It returns false when the save must stop and true
        /// when it may write, and it may adopt another song or clear the number along the way.
        /// </summary>
        private bool ResolveEditorCcli(string storedCcli)
        {
            // Read from _song, which CopyBoxesToSong has already filled by the time Commit calls
            // this.
            string typedNumber = (_song.CcliNumber ?? string.Empty).Trim();
            SongCcliEditorResult result = SongCcliEditorGate.Resolve(_song, storedCcli, _library,
                ReadEditorCcliRows,
                (existingTitle, thisTitle, ccli) => SongCcliPrompt.Ask(this, existingTitle, thisTitle, ccli),
                (existingTitle, thisTitle) => SongCcliPrompt.ConfirmDiscardEdits(this, existingTitle, thisTitle),
                TryRestoreEditorSong);
            if (!SongCcliEditorGate.Writes(result))
            {
                // When the gate chooses an existing song, that song is added to the rows if
                // missing and loaded in place of the edits, and the status names it.
                if (result.Outcome == SongCcliEditorOutcome.ShowExisting && result.Existing != null)
                {
                    if (!_library.Exists(row => row.SongId == result.Existing.SongId))
                        _library.Add(result.Existing);
                    Adopt(result.Existing);
                    _status.Text = string.Format(CultureInfo.CurrentCulture,
                        Strings.Get("Worship_CcliUsedExisting"), result.Existing.Title, typedNumber);
                }
                else if (result.Outcome == SongCcliEditorOutcome.RestoreFailed)
                    _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
                return false;
            }
            // When the save goes ahead alongside an existing song, the picker remembers this
            // song's id and the existing row joins the editor's list.
            if (result.Existing != null)
            {
                _pickedId = _song.SongId;
                if (!_library.Exists(row => row.SongId == result.Existing.SongId))
                    _library.Add(result.Existing);
            }
            // Saving without a number clears the box so the screen matches what is written.
            if (result.Outcome == SongCcliEditorOutcome.SaveWithoutNumber)
            {
                _ccli.Text = string.Empty;
                _status.Text = Strings.Get("Worship_CcliKeptWithout");
            }
            return true;
        }

        /// <summary>
        /// Returns true when the song is usable, restoring it to the library first if it was marked
        /// removed; false when the restore fails.
        /// </summary>
        private bool TryRestoreEditorSong(WorshipSong known)
        {
            if (!known.Removed)
                return true;
            // The sample form only clears the flag and touches no database.
            if (_sample)
            {
                known.Removed = false;
                return true;
            }
            try
            {
                // The flag is cleared only after the database reports the restore, and a failure
                // or exception leaves it set.
                if (!WorshipPlannerDatabase.Instance.RestoreSong(known.SongId))
                    return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not restore the SongSelect song to the library.", ex);
                return false;
            }
            known.Removed = false;
            return true;
        }

        /// <summary>
        /// Lists library songs with the given number, or an empty list for the sample form, a blank
        /// number or a read error.
        /// </summary>
        private IReadOnlyList<WorshipSong> ReadEditorCcliRows(string number)
        {
            if (_sample || string.IsNullOrWhiteSpace(number))
                return Array.Empty<WorshipSong>();
            try
            {
                return WorshipPlannerDatabase.Instance.ListSongsByCcli(number);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not check the song library for this CCLI number.", ex);
                return Array.Empty<WorshipSong>();
            }
        }

        /// <summary>
        /// Writes the edits: either the placeholder path or a library save with its number checks,
        /// then updates the rows and resets both baselines.
        /// </summary>
        private bool Commit(bool importAfter)
        {
            // A slot that should stay a placeholder saves only its service fields.
            if (!WantsLibrarySong())
                return StoredPlaceholder(importAfter);
            if (string.IsNullOrWhiteSpace(_title.Text))
            {
                _status.Text = Strings.Get("Worship_NeedSongTitle");
                return false;
            }
            // The stored number is read before CopyBoxesToSong, so it reflects the library rather
            // than what was typed.
            string storedCcli = StoredCcliForRow();
            CopyBoxesToSong();
            if (!ResolveEditorCcli(storedCcli))
                return false;
            // The sample form skips the database write but still runs the bookkeeping below.
            if (!_sample && !WorshipPlannerDatabase.Instance.SaveSong(_song))
            {
                _status.Text = Strings.Get("Worship_SaveFailed");
                return false;
            }
            _wroteLibrary = true;
            RequestSongSelectImport = importAfter;
            RememberLibrarySong();
            // Both baselines are reset so the dialog no longer counts these edits as unsaved.
            _savedWords = WordPrint();
            _saved = CurrentPrint();
            return true;
        }

        /// <summary>Selects a song's key. A saved key not in the list is added first.</summary>
        private void ShowSongKey(string stored)
        {
            // Rebuilds the key list from the stored key, selects a match ignoring case, and keeps
            // the stored spelling in the box.
            string normalized = (stored ?? string.Empty).Trim();
            _key.Items.Clear();
            // Index 0 is the not-set entry, which SongKeyValue reads as empty.
            _key.Items.Add(Strings.Get("Worship_KeyNotSet"));
            foreach (string key in SongKeys.WithStored(normalized))
                _key.Items.Add(key);
            int pick = 0;
            if (normalized.Length > 0)
            {
                for (int i = 1; i < _key.Items.Count; i++)
                {
                    if (string.Equals(_key.Items[i]?.ToString(), normalized, StringComparison.OrdinalIgnoreCase))
                    {
                        pick = i;
                        break;
                    }
                }
            }
            _key.SelectedIndex = pick;
            // When the matched item differs only in case, the box text is set back to the stored
            // spelling.
            if (normalized.Length > 0 && pick > 0 && !string.Equals(_key.Text, normalized, StringComparison.Ordinal))
                _key.Text = normalized;
            // The editor spells chords in the key the song is written in.
            _sections.RememberSongKey(SongKeyValue());
        }

        /// <summary>The key typed in the box; blank means not set.</summary>
        private string SongKeyValue()
        {
            // Reads the Text so a typed key counts even if it is not in the list.
            string chosen = (_key.Text ?? string.Empty).Trim();
            // The localized not-set text means no key.
            if (chosen.Length == 0 || string.Equals(chosen, Strings.Get("Worship_KeyNotSet"), StringComparison.CurrentCulture))
                return string.Empty;
            return chosen;
        }

        private void CopyBoxesToSong()
        {
            // Text fields are trimmed. The lyrics go through ForStorage, the reverse of the
            // ForTextBox step used when filling, and the chords are stored through
            // SongEditorSong.Store.
            _song.Title = _title.Text.Trim();
            _song.Author = _author.Text.Trim();
            _song.CcliNumber = _ccli.Text.Trim();
            _song.SongKey = SongKeyValue();
            _song.Notes = _notes.Text.Trim();
            _song.Lyrics = SongLyricSlides.ForStorage(_sections.StorageLyrics);
            SongEditorSong.Store(_song, _sections.StageChordText, _sections.ShowChords);
            // Saved from the same look box the shared preview reads, so the
            // player and this editor cannot end up with two different looks.
            _song.SlideStyle = _look.Read().ToJson();
        }

        /// <summary>A placeholder slot saves only its service fields; changed song words need a real song.</summary>
        private bool StoredPlaceholder(bool importAfter)
        {
            // Edited words on a placeholder would be lost, so the save is refused until a real
            // song is chosen.
            if (SongWordsChanged())
            {
                _status.Text = Strings.Get("Worship_NeedRealSong");
                return false;
            }
            // Only the full baseline moves; the words baseline stays, so words edited later still
            // block the placeholder save.
            RequestSongSelectImport = importAfter;
            _saved = CurrentPrint();
            return true;
        }

        /// <summary>Whether this save should write a library song rather than keep a Plan placeholder.</summary>
        private bool WantsLibrarySong()
        {
            // The decision uses the slot's placeholder flag, the picked and current ids, and the
            // typed and slot titles.
            return PlanSongLink.ShouldSaveLibrary(_service?.Placeholder ?? false, _pickedId, _song.SongId,
                _title.Text, _service?.SlotTitle);
        }

        /// <summary>Whether the words on screen are not the song that was opened.</summary>
        private bool SongWordsChanged()
        {
            // Compares against the words-only baseline, so service-field edits alone do not count
            // here.
            return !SongEditorDraft.Same(_savedWords, WordPrint());
        }

        /// <summary>The whole song as typed, including lyrics, chords and look.</summary>
        private string WordPrint()
        {
            // Covers every song field on screen, including the look as JSON and the chord
            // settings, so any change to them shows up as unsaved.
            return SongEditorDraft.Print(
                _title.Text, _author.Text, _ccli.Text, SongKeyValue(), _notes.Text,
                _sections.StorageLyrics, _look.Read().ToJson(),
                _sections.StageChordText, _sections.ShowChords);
        }

        /// <summary>This Plan's own service fields, so a change to them also asks before closing.</summary>
        private string ServicePrint()
        {
            // Empty when there is no service section, so a song-only editor compares only the
            // words.
            if (_planNote == null || _planMinutes == null || _planSeconds == null)
                return string.Empty;
            // The start is written as HH:mm in invariant digits, or empty when unchecked; 10:30
            // gives "10:30".
            string startText = _planTime != null && _planTime.Checked
                ? _planTime.Value.Hour.ToString("00", CultureInfo.InvariantCulture) + ":" + _planTime.Value.Minute.ToString("00", CultureInfo.InvariantCulture)
                : string.Empty;
            // _pickedId is included, so choosing a different song also counts as a service change.
            return string.Join("\u001E", new[]
            {
                ServiceArrangement.ToString(CultureInfo.InvariantCulture),
                _planNote.Text.Trim(),
                startText,
                ((int)_planMinutes.Value).ToString(CultureInfo.InvariantCulture),
                ((int)_planSeconds.Value).ToString(CultureInfo.InvariantCulture),
                _pickedId.ToString(CultureInfo.InvariantCulture),
                ServiceKeyValue()
            });
        }

        /// <summary>Rebuilds the song catalog from the service templates and refreshes the list.</summary>
        private void OnServiceTemplatesRefreshed()
        {
            // Runs on template refreshes, which can come from another thread.
            if (IsDisposed)
                return;
            // Too early to fill the list; the dirty flag makes the constructor or HandleCreated
            // replay this call.
            if (!_libraryReady || !IsHandleCreated)
            {
                _templatesDirty = true;
                return;
            }
            // Posted to the UI thread; a BeginInvoke that throws because the handle is gone is
            // ignored.
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(OnServiceTemplatesRefreshed)); }
                catch (InvalidOperationException) { }
                return;
            }
            _templatesDirty = false;
            IReadOnlyList<WorshipPlanItem> plans = _catalog?.Items;
            // The new catalog keeps the old plan items and takes fresh template lines.
            _catalog = new LibrarySongCatalog(plans, WorshipServiceTemplateDatabase.Instance.LinesForSongList());
            // A refill already running will not be interrupted; the new catalog is used next time.
            if (_fillingSongs)
                return;
            // Refilters with the text in the box and keeps the list open only if it already was.
            ShowLibraryRows(_libraryList.Text ?? string.Empty, _libraryList.DroppedDown);
        }

        /// <summary>Fills the in-editor library list for the typed text.</summary>
        private void ShowLibraryRows(string typed, bool openList)
        {
            // Refills the library combo with rows matching the typed text, keeping the typed text
            // and caret.
            if (_fillingSongs)
                return;
            _fillingSongs = true;
            try
            {
                // The caret is saved because clearing the items and setting the text move it.
                int caret = _libraryList.SelectionStart;
                IReadOnlyList<WorshipSongChoice> rows = LibrarySongList.Rows(_library, _catalog, typed);
                _libraryList.BeginUpdate();
                _libraryList.Items.Clear();
                foreach (WorshipSongChoice choice in rows)
                    _libraryList.Items.Add(choice);
                _libraryList.EndUpdate();
                // The text is put back because replacing the items can change what the box shows.
                _libraryList.Text = typed;
                // The caret is clamped to the typed length; a caret at 5 with an empty text ends
                // at 0.
                _libraryList.SelectionStart = Math.Min(caret, typed.Length);
                _libraryList.SelectionLength = 0;
                if (openList && !_libraryList.DroppedDown)
                    _libraryList.DroppedDown = true;
                // Resets the wait cursor that opening the list can leave showing.
                Cursor.Current = Cursors.Default;
            }
            finally
            {
                _fillingSongs = false;
            }
        }

        /// <summary>
        /// Acts on a row the user committed: a search row runs the lookup, the current song is
        /// reselected, and another song is loaded if any unsaved words allow it.
        /// </summary>
        private void CommitLibrarySong()
        {
            if (_fillingSongs || !(_libraryList.SelectedItem is WorshipSongChoice choice))
                return;
            // A search row is looked for in Song Select; a library row is opened in place.
            if (choice.Search)
            {
                OpenSongSelectFromEditor();
                return;
            }
            // A row with no matching id in the editor's rows is ignored.
            WorshipSong known = _library.Find(row => row.SongId == choice.SongId);
            if (known == null)
                return;
            // The picked id counts as the current song when set; choosing the current song only
            // restores its row.
            int nowId = _pickedId > 0 ? _pickedId : _song.SongId;
            if (choice.SongId == nowId && choice.SongId > 0)
            {
                SelectLibrarySong(choice.SongId, _title.Text);
                return;
            }
            // When the switch is refused, the combo goes back to the current song's row.
            if (!AllowSongSwitch())
            {
                SelectLibrarySong(_pickedId > 0 ? _pickedId : _song.SongId, _title.Text);
                return;
            }
            // After loading, the new song's words become the baseline, so the switch itself is not
            // an unsaved change.
            Adopt(known);
            AcceptSongBaseline();
        }

        /// <summary>Clean library opens can switch; dirty opens ask first.</summary>
        private bool AllowSongSwitch()
        {
            // Switching is free when the words match the baseline, or on the sample form.
            if (_sample || !SongWordsChanged())
                return true;
            // A second prompt is refused while one is open.
            if (_askingLeave)
                return false;
            _askingLeave = true;
            try
            {
                WorshipUnsavedChoice answer = WorshipUnsavedPrompt.Show(this,
                    Strings.Get("Worship_UnsavedTitle"),
                    Strings.Get("Worship_SongSwitchMessage"),
                    Strings.Get("Worship_SongUnsavedSave"), Strings.Get("Worship_SongUnsavedDiscard"),
                    Strings.Get("Worship_SongUnsavedCancel"),
                    "Worship_SongSwitchSave_ToolTip", "Worship_SongSwitchDiscard_ToolTip",
                    "Worship_SongSwitchCancel_ToolTip");
                if (answer == WorshipUnsavedChoice.Stay)
                    return false;
                // Save switches only when the commit succeeds; Discard switches and drops the
                // edits.
                return answer != WorshipUnsavedChoice.Save || Commit(false);
            }
            finally
            {
                _askingLeave = false;
            }
        }

        private void RestoreOpenedSong()
        {
            // The library row is preferred because a save in this editor keeps it current; an
            // unsaved opened song falls back to the snapshot.
            WorshipSong library = _openedSongId > 0 ? _library.Find(row => row.SongId == _openedSongId) : null;
            Adopt(library ?? _openedSong);
            AcceptSongBaseline();
        }

        /// <summary>
        /// The opened or saved picture is the untouched picture. A chord-only
        /// card added above the words is a lift, not a change the person made.
        /// </summary>
        private void AcceptSongBaseline()
        {
            // Baselines are taken the same way after opening, switching and restoring.
            TakeSongBaseline();
        }

        /// <summary>Takes the song as it stands now as the baseline.</summary>
        private void TakeSongBaseline()
        {
            // Both baselines are built from what is on screen now.
            _savedWords = WordPrint();
            // When the panel added a chord-only card while filling, the words baseline is printed
            // from the panel's filled values, so that card is not seen as an edit.
            if (_sections.ChordOnlyCardWasAdded)
            {
                _savedWords = SongEditorDraft.Print(
                    _title.Text, _author.Text, _ccli.Text, SongKeyValue(), _notes.Text,
                    _sections.FilledLyrics, _look.Read().ToJson(),
                    _sections.FilledChart, _sections.FilledShow);
            }
            // The service part is always the as-opened print, so service fields edited before a
            // switch still count as unsaved.
            _saved = _savedWords + "\u001E" + _openedServicePrint;
        }

        /// <summary>
        /// Copies the saved song into the editor's rows, adding a row for a newly written id, and
        /// refreshes the opened snapshot when it is the same song.
        /// </summary>
        private void RememberLibrarySong()
        {
            // A song without an id has no row to keep.
            if (_song.SongId <= 0)
                return;
            WorshipSong known = _library.Find(song => song.SongId == _song.SongId);
            if (known == null)
            {
                known = new WorshipSong { SongId = _song.SongId };
                _library.Add(known);
            }
            CopySong(_song, known);
            if (_song.SongId == _openedSongId)
                CopySong(_song, _openedSong);
        }

        private static void CopySong(WorshipSong from, WorshipSong to)
        {
            to.SongId = from.SongId;
            to.Title = from.Title;
            to.Author = from.Author;
            to.CcliNumber = from.CcliNumber;
            to.Copyright = from.Copyright;
            to.SongKey = from.SongKey;
            to.Notes = from.Notes;
            to.Lyrics = from.Lyrics;
            to.StageChords = from.StageChords;
            to.ShowChords = from.ShowChords;
            to.SlideStyle = from.SlideStyle;
        }

        /// <summary>
        /// Selects the picker row for an id, adding a row when missing, without firing the combo's
        /// handlers.
        /// </summary>
        private void SelectLibrarySong(int songId, string title)
        {
            _fillingSongs = true;
            try
            {
                _libraryList.DroppedDown = false;
                // An id of 0 keeps the previous pick instead of clearing it.
                _pickedId = songId > 0 ? songId : _pickedId;
                int pick = -1;
                if (songId > 0)
                {
                    for (int i = 0; i < _libraryList.Items.Count; i++)
                    {
                        if (_libraryList.Items[i] is WorshipSongChoice choice && choice.SongId == songId)
                        {
                            pick = i;
                            break;
                        }
                    }
                }
                // A missing row is added, labelled with the trimmed title, or with the id when the
                // title is blank, so id 42 with no title shows "42".
                if (pick < 0 && songId > 0)
                {
                    string label = (title ?? string.Empty).Trim();
                    if (label.Length == 0)
                        label = songId.ToString(CultureInfo.InvariantCulture);
                    _libraryList.Items.Add(new WorshipSongChoice { SongId = songId, Label = label });
                    pick = _libraryList.Items.Count - 1;
                }
                // For an id of 0 the index is -1, which clears the selection.
                _libraryList.SelectedIndex = pick;
            }
            finally
            {
                _fillingSongs = false;
            }
        }

        private void Adopt(WorshipSong known)
        {
            _song.SongId = known.SongId;
            _song.Copyright = known.Copyright;
            // The adopted id becomes the pick, so LinkedSongId and the chart list follow it.
            _pickedId = known.SongId;
            _title.Text = known.Title;
            _author.Text = known.Author;
            _ccli.Text = known.CcliNumber;
            ShowSongKey(known.SongKey);
            _notes.Text = known.Notes;
            _sections.Fill(known.Lyrics, known.StageChords, known.ShowChords);
            // The panel's baseline is reset, so the adopted song starts unchanged.
            _sections.MarkSavedBaseline();
            _look.LoadLook(WorshipSlideLook.Parse(known.SlideStyle));
            SelectLibrarySong(known.SongId, known.Title);
            // Charts are reloaded last because they read the new _pickedId.
            LoadServiceCharts();
        }

        /// <summary>
        /// Rebuilds the chart combo for the current song and selects the slot's arrangement.
        /// </summary>
        private void LoadServiceCharts()
        {
            if (_planCharts == null)
                return;
            _planCharts.Items.Clear();
            _planCharts.Items.Add(Strings.Get("Worship_KeyNotSet"));
            var charts = new List<SongArrangement>();
            // The list is stored in Tag before filling, so it always matches items 1 through n;
            // ServiceArrangement maps index i to entry i - 1.
            _planCharts.Tag = charts;
            int songId = _pickedId > 0 ? _pickedId : _song.SongId;
            // Without a callback or a saved song id, only the not-set entry is offered.
            if (_arrangements == null || songId <= 0)
            {
                _planCharts.SelectedIndex = 0;
                return;
            }
            try
            {
                // A failed or null listing leaves the list empty, and a failure is only logged.
                charts.AddRange(_arrangements(songId) ?? Array.Empty<SongArrangement>());
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Could not list song arrangements. " + ex.Message, null);
            }
            int wanted = _service?.ArrangementId ?? 0;
            int pick = 0;
            foreach (SongArrangement arrangement in charts)
            {
                // Each entry shows the arrangement's name, or its key when the name is blank,
                // followed by its key when it has one; "Default" in G shows "Default G".
                string name = string.IsNullOrWhiteSpace(arrangement.Name) ? arrangement.SongKey : arrangement.Name;
                _planCharts.Items.Add(arrangement.SongKey.Length == 0 ? name : name + " " + arrangement.SongKey);
                if (wanted > 0 && arrangement.ArrangementId == wanted)
                    pick = _planCharts.Items.Count - 1;
            }
            // With no matching arrangement the not-set entry stays selected.
            _planCharts.SelectedIndex = pick;
        }

        /// <summary>
        /// Runs the song lookup with the title, or the library box text when the title is blank,
        /// and applies what it returns.
        /// </summary>
        private async void OpenSongSelectFromEditor()
        {
            string query = _title.Text.Trim();
            if (query.Length == 0)
                query = (_libraryList.Text ?? string.Empty).Trim();
            // Awaiting with ConfigureAwait(true) resumes on the UI thread, so the result can touch
            // the controls.
            SongSelectEditorFill fill = _openSongSelect != null
                ? await _openSongSelect(this, query).ConfigureAwait(true)
                : FormSongSelect.Ask(this, query);
            // The form may have closed while waiting, and a null result means the lookup was
            // cancelled.
            if (IsDisposed || fill == null)
                return;
            ApplySongSelectFill(fill);
        }

        private void ApplySongSelectFill(SongSelectEditorFill fill)
        {
            // The title before any adopt is kept for the new-song title and for the prompt.
            string previousTitle = _title.Text ?? string.Empty;
            bool discardedEdits = false;
            string number = (fill.Ccli ?? string.Empty).Trim();
            // Without a number from the lookup, the first run of 3 to 9 digits in the page's song
            // number is used, so "No. 1234567" gives "1234567".
            if (number.Length == 0 && fill.Read != null)
            {
                number = System.Text.RegularExpressions.Regex.Match(fill.Read.SongNumber ?? string.Empty,
                        "\\d{" + 3.ToString(CultureInfo.InvariantCulture)
                        + "," + 9.ToString(CultureInfo.InvariantCulture) + "}")
                    .Value;
            }
            // Local rows are matched by exact trimmed number first; the database is asked only
            // when none matches, and not for the sample form.
            WorshipSong known = number.Length == 0 ? null
                : _library.Find(row => string.Equals((row.CcliNumber ?? string.Empty).Trim(), number, StringComparison.Ordinal));
            if (known == null && number.Length > 0 && !_sample)
            {
                try
                {
                    known = WorshipPlannerDatabase.Instance.FindSongByCcli(number);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not match the SongSelect song to the library by CCLI number.", ex);
                }
            }
            known = SongSelectSongMatch.EditorSong(_library, known, number, fill.Title);
            // A matched song that was removed is restored in the database, and its flag is cleared
            // only on success.
            if (known != null && known.Removed && !_sample)
            {
                try
                {
                    if (WorshipPlannerDatabase.Instance.RestoreSong(known.SongId))
                        known.Removed = false;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not restore the SongSelect song to the library.", ex);
                }
            }
            bool foundExisting = false;
            if (known != null)
            {
                // A song still marked removed is loaded but not added to the picker's rows.
                if (!known.Removed && !_library.Exists(row => row.SongId == known.SongId))
                    _library.Add(known);
                Adopt(known);
                foundExisting = true;
            }
            else
            {
                // With no matching song, the owner of the number decides: a clear owner is linked,
                // an unclear one is asked about, and otherwise a new song is started.
                WorshipSong holder = SongCcliOwnership.FindHolder(_library, number, fill.Title,
                    _song.SongId, ReadEditorCcliRows);
                SongCcliPlan plan = SongCcliOwnership.Plan(holder, fill.Title);
                if (holder != null && plan == SongCcliPlan.LinkExisting)
                {
                    // Linking stops with a message if a removed owner cannot be restored.
                    if (!TryRestoreEditorSong(holder))
                    {
                        _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
                        return;
                    }
                    if (!_library.Exists(row => row.SongId == holder.SongId))
                        _library.Add(holder);
                    Adopt(holder);
                    foundExisting = true;
                }
                else if (holder != null && plan == SongCcliPlan.Ask)
                {
                    // The prompt names the page's title, or the earlier title when the page has
                    // none.
                    string incomingTitle = string.IsNullOrWhiteSpace(fill.Title) ? previousTitle : fill.Title;
                    SongCcliAnswer pick = SongCcliPrompt.Ask(this, holder.Title, incomingTitle, number);
                    // Using the existing song loads it and stops, so none of the page's text is
                    // applied.
                    if (pick == SongCcliAnswer.UseExisting)
                    {
                        if (!TryRestoreEditorSong(holder))
                        {
                            _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
                            return;
                        }
                        if (!_library.Exists(row => row.SongId == holder.SongId))
                            _library.Add(holder);
                        Adopt(holder);
                        _status.Text = string.Format(CultureInfo.CurrentCulture,
                            Strings.Get("Worship_CcliUsedExisting"), holder.Title, number);
                        return;
                    }
                    // When the owner plan and answer do not allow the page's words, nothing is
                    // changed.
                    if (!SongCcliOwnership.MayWritePageLyrics(plan, pick))
                        return;
                    // Clearing both ids makes the next save write a new song instead of
                    // overwriting the current one.
                    _pickedId = 0;
                    _song.SongId = 0;
                    discardedEdits = SongCcliOwnership.MayStoreNumberOnThisSong(plan) == false;
                }
                else
                {
                    // No owner or another plan: the page starts a new song.
                    _pickedId = 0;
                    _song.SongId = 0;
                }
            }
            IReadOnlyList<string> slots = SongSelectSongMatch.TemplateSongSlots(_catalog);
            // The page's values are gathered on a copy seeded from the current boxes, so blank
            // page values leave the boxes as they are.
            WorshipSong fromPage = new WorshipSong
            {
                Title = SongSelectSongMatch.EditorTitle(foundExisting ? _title.Text : previousTitle,
                    fill.Title, foundExisting, slots),
                Author = _author.Text,
                CcliNumber = _ccli.Text,
                SongKey = SongKeyValue(),
                Copyright = _song.Copyright
            };
            // Lyrics are copied only when the page has some.
            if (fill.Lyrics.Length > 0)
                fromPage.Lyrics = fill.Lyrics;
            SongSelectLyrics.ApplyDetails(fromPage, fill.Read);
            // When the number stays with another song, it is blanked here and in the box.
            if (discardedEdits)
                fromPage.CcliNumber = string.Empty;
            if (!string.IsNullOrWhiteSpace(fromPage.Title))
                _title.Text = fromPage.Title;
            if (!string.IsNullOrWhiteSpace(fromPage.Author))
                _author.Text = fromPage.Author;
            if (discardedEdits)
                _ccli.Text = string.Empty;
            else if (!string.IsNullOrWhiteSpace(fromPage.CcliNumber))
                _ccli.Text = fromPage.CcliNumber;
            // New lyrics replace the panel's sections and get the chart realigned to them, or an
            // empty chart when no chord file came.
            if (fill.Lyrics.Length > 0)
            {
                // The chart that came with the lyrics is realigned to their sections.
                string alignChart = string.Empty;
                if (!string.IsNullOrWhiteSpace(fill.ChordPro))
                {
                    alignChart = SongStageChart.Realign(
                        ChordPro.Parse(fill.ChordPro).ChartText, SongLyricSections.Parse(fill.Lyrics));
                }
                _sections.Fill(fill.Lyrics, alignChart);
            }
            // A page key replaces the key, and the chord file then fills any box still empty.
            if (!string.IsNullOrWhiteSpace(fromPage.SongKey))
                ShowSongKey(fromPage.SongKey);
            if (!string.IsNullOrWhiteSpace(fill.ChordPro))
                ApplyChordFile(ChordPro.Parse(fill.ChordPro));
            if (!string.IsNullOrWhiteSpace(fromPage.Copyright))
                _song.Copyright = fromPage.Copyright;
            // The status warns when lyrics arrived without a chord file.
            _status.Text = fill.Lyrics.Length > 0 && string.IsNullOrWhiteSpace(fill.ChordPro)
                ? Strings.Get("Worship_SongSelectChordsMissing")
                : Strings.Get("Worship_SongSelectFilled");
        }

        /// <summary>The chart follows the new key; the key box moves with it unless the song has none.</summary>
        private void ShiftSongKey(int steps)
        {
            // Without a key on the song, transposing leaves the key box alone.
            string key = SongKeyValue();
            if (key.Length == 0)
                return;
            // The key is shifted in the panel's chord spelling; an empty result leaves the key as
            // it was.
            string moved = ChordPitch.ShiftKey(key, steps, _sections.ChordSpelling);
            if (moved.Length > 0)
                ShowSongKey(moved);
        }

        /// <summary>Fills only the boxes the person has left empty from the chord file.</summary>
        private void ApplyChordFile(ChordProSong file)
        {
            if (file == null)
                return;
            // Each box takes the file's value only when the box is blank and the file has one.
            if (_title.Text.Trim().Length == 0 && file.Title.Length > 0)
                _title.Text = file.Title;
            if (_author.Text.Trim().Length == 0 && file.Artist.Length > 0)
                _author.Text = file.Artist;
            if (_ccli.Text.Trim().Length == 0 && file.Ccli.Length > 0)
                _ccli.Text = file.Ccli;
            // The file's key is normalized before being shown.
            if (SongKeyValue().Length == 0 && file.Key.Length > 0)
                ShowSongKey(SongKeys.Normalize(file.Key));
            if (string.IsNullOrWhiteSpace(_song.Copyright) && file.Copyright.Length > 0)
                _song.Copyright = file.Copyright;
        }
    }
}
