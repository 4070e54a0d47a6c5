/*
 * Runs a modal dialog that edits one worship plan item, or builds a new one, with fields chosen by
 * the item's kind. The constructor builds the bottom button panel, the hidden error band and the
 * scrolling field panel, then calls BuildFields, which stacks rows down the panel. Each row helper
 * takes a y position, adds its controls and returns the y for the next row, and it registers its
 * inputs in dictionaries by field key. AcceptFields reads those dictionaries into a
 * WorshipFieldInput and passes it to WorshipItemFields.TryApply, closing with OK only when that
 * succeeds. Song items also filter the song list as the user types, can search SongSelect
 * asynchronously, and reload the arrangements for the picked song.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    // Asks for the fields a plan item needs and draws them with plain
    // controls on a white window.
    internal sealed class FormWorshipItemFields : Form
    {
        /// <summary>
        /// The kind after WorshipItemKinds.Normalize. BuildFields, FileFields and the button setup
        /// compare it with literals such as "song" or "video", so those literals must match what
        /// Normalize returns.
        /// </summary>
        private readonly string _kind;
        /// <summary>
        /// The item being edited, or null when a new one is being added. Fields are prefilled from
        /// it, and it is passed to TryApply as the base for the result.
        /// </summary>
        private readonly WorshipPlanItem _existing;
        /// <summary>
        /// A list owned by this dialog and filled from the songs passed in, so songs found by a
        /// search can be appended without changing the caller's list.
        /// </summary>
        private readonly List<WorshipSong> _songRows;
        // Looks a typed song title up in SongSelect. It may be null, and it
        // may return null, in which case nothing changes.
        private readonly Func<string, System.Threading.Tasks.Task<WorshipSong>> _searchSongSelect;
        /// <summary>
        /// Set while a search is awaited, so committing the search row again is ignored until the
        /// first search returns.
        /// </summary>
        private bool _songSelectBusy;
        /// <summary>
        /// The song combo, which only song items create. ProcessDialogKey and the song helpers test
        /// it for null before touching it.
        /// </summary>
        private ComboBox _songList;
        /// <summary>
        /// Read-only box that shows the picked song's CCLI number; SelectSong keeps it in step with
        /// the pick.
        /// </summary>
        private TextBox _ccli;
        /// <summary>
        /// Guard set while the song rows are refilled from code. ShowSongRows and CommitSong return
        /// at once while it is set, so a refill is not re-entered and selections made during a
        /// refill are not committed.
        /// </summary>
        private bool _fillingSongs;
        /// <summary>
        /// The text last typed in the song box. It is the query sent to the search, and SelectSong
        /// resets it to the picked song's title.
        /// </summary>
        private string _typedSong = string.Empty;
        /// <summary>
        /// Zero means no song is picked: AcceptFields sets a song id only when this is positive,
        /// and LoadCharts lists no arrangements for zero.
        /// </summary>
        private int _pickedSongId;
        /// <summary>
        /// The people for the reader combo. PeopleList adds one entry per person in this order,
        /// which lets AcceptFields turn the combo's SelectedIndex back into a PersonId.
        /// </summary>
        private readonly IReadOnlyList<WorshipFieldPerson> _people;
        /// <summary>
        /// Returns the arrangements of a song id and may be null. LoadCharts and AcceptFields call
        /// it inside try/catch and log failures instead of stopping.
        /// </summary>
        private readonly Func<int, IReadOnlyList<SongArrangement>> _arrangements;
        /// <summary>
        /// Text boxes by field key. AcceptFields copies every one into input.Text under the same
        /// key, so the key given to Box is the key TryApply sees.
        /// </summary>
        private readonly Dictionary<string, TextBox> _boxes = new Dictionary<string, TextBox>(StringComparer.Ordinal);
        /// <summary>
        /// Check boxes by field key, copied by AcceptFields into input.Checks under the same key.
        /// </summary>
        private readonly Dictionary<string, CheckBox> _checks = new Dictionary<string, CheckBox>(StringComparer.Ordinal);
        /// <summary>
        /// Combos by key. AcceptFields reads only "arrangement", "person" and "sourceType" from it,
        /// each by name.
        /// </summary>
        private readonly Dictionary<string, ComboBox> _lists = new Dictionary<string, ComboBox>(StringComparer.Ordinal);
        // The fade item's two choices: which screen it fades to, and how long
        // the change takes. Both are null for every other kind of item.
        private ComboBox _fadeColor;
        private NumericUpDown _fadeSeconds;
        /// <summary>
        /// Minute boxes by length key ("length", "duration" or "seconds"). Pair reads this
        /// dictionary and _seconds with the same key, so LengthRow always registers both together.
        /// </summary>
        private readonly Dictionary<string, NumericUpDown> _minutes = new Dictionary<string, NumericUpDown>(StringComparer.Ordinal);
        private readonly Dictionary<string, NumericUpDown> _seconds = new Dictionary<string, NumericUpDown>(StringComparer.Ordinal);
        /// <summary>
        /// Yellow band docked at the top. It stays hidden at height zero until AcceptFields fails.
        /// </summary>
        private readonly Label _error;
        /// <summary>
        /// The start-time picker. It stays null until TimeRow runs, and CollectTime does nothing
        /// while it is null.
        /// </summary>
        private DateTimePicker _time;
        // A stored length that could not be read as a time is kept as it was,
        // so it comes back unchanged when the boxes are left at zero.
        private string _unparsedLength = string.Empty;
        /// <summary>
        /// Same rule as _unparsedLength, for the "seconds" show length that ShowRow reads.
        /// </summary>
        private string _unparsedShow = string.Empty;
        /// <summary>
        /// Holds every field control. Its AutoScrollMinSize is set from the last row's y, so the
        /// whole column can scroll in a small window.
        /// </summary>
        private readonly Panel _scroll;
        /// <summary>
        /// Set only by the open-source button and read back through OpenSourceRequested after the
        /// dialog closes.
        /// </summary>
        private bool _openSource;
        /// <summary>
        /// Stays null unless AcceptFields succeeds, so Ask returns null after Cancel, Escape, the
        /// close box or the open-source button.
        /// </summary>
        private WorshipPlanItem _result;
        /// <summary>
        /// Only scripture items create this; every other kind leaves it null.
        /// </summary>
        private WorshipSlideLookBox _slideLook;
        // The controls under the slide look, each with its distance from the
        // look's bottom, so they can be moved along when the look resizes.
        private readonly List<(Control item, int gap)> _belowLook = new List<(Control item, int gap)>();
        /// <summary>
        /// Set while ReflowBelowLook runs, so a Resize raised while it moves controls or grows the
        /// window does not start a second pass.
        /// </summary>
        private bool _reflowing;

        /// <summary>
        /// The order matters here. The buttons, error band and scroll panel are built and added
        /// first, because BuildFields adds its rows to _scroll and reads the ClientSize set above.
        /// </summary>
        private FormWorshipItemFields(string kind, WorshipPlanItem existing, IReadOnlyList<WorshipSong> songs,
            IReadOnlyList<WorshipFieldPerson> people, Func<int, IReadOnlyList<SongArrangement>> arrangements,
            Action openSource, Func<string, System.Threading.Tasks.Task<WorshipSong>> searchSongSelect)
        {
            // Normalized first, because the title, the window height and the Add Song button below
            // all compare _kind.
            _kind = WorshipItemKinds.Normalize(kind);
            _existing = existing;
            // A null songs argument leaves an empty list, so the song helpers never see null rows.
            _songRows = new List<WorshipSong>();
            if (songs != null)
                _songRows.AddRange(songs);
            _searchSongSelect = searchSongSelect;
            _people = people;
            _arrangements = arrangements;
            // When adding there is no item yet, so a temporary one carrying only the kind is made
            // for TypeLabel to name.
            var label = WorshipItemDisplay.TypeLabel(existing ?? new WorshipPlanItem { Kind = _kind }, null, null);
            // The type label is passed as the single argument of the localized title pattern,
            // formatted in the current culture.
            Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_FieldsTitle"), label);
            Name = "FormWorshipItemFields";

            Font = new Font("Segoe UI", 11F);
            BackColor = Color.White;
            ForeColor = Color.Black;
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowInTaskbar = false;
            MinimizeBox = false;
            // Video items open 80 pixels taller than every other kind.
            ClientSize = new Size(520, _kind == "video" ? 720 : 640);
            MinimumSize = new Size(420, 360);
            // Manual placement, because Ask positions the dialog with WorshipPopupPlace.Place
            // before showing it.
            StartPosition = FormStartPosition.Manual;

            var panel = new Panel
            {
                Name = "PanelFieldButtons",
                Dock = DockStyle.Bottom,
                Height = 64,
                BackColor = Color.White
            };

            var ok = new UI.RockPillButton
            {
                Name = "ButtonFieldsOk",
                Text = Strings.Get("Worship_FieldsOk"),
                ForeColor = Color.White, CenterText = true,
                Font = new Font("Segoe UI Semibold", 11F),
                Size = new Size(120, 40),
                Location = new Point(16, 12)
            };
            // Gives the OK button its green face; Cancel and the open button keep the default
            // face.
            ok.SetChromeFace(Color.FromArgb(15, 107, 47));
            UI.LorleVelToolTips.Set(ok, "Worship_FieldsOk_ToolTip");
            // Adding a new song gets its own label and tooltip, sized to fit.
            if (_kind == "song" && existing == null)
            {
                ok.Text = Strings.Get("Worship_AddSong");
                // The label is measured on one line without padding, and 40 pixels are added for
                // the pill's margins. For example, text 150 pixels wide gives a 190-pixel button,
                // while text 80 pixels wide is held at the 140 minimum.
                int w = TextRenderer.MeasureText(ok.Text, ok.Font,
                    new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width + 40;
                ok.Size = new Size(System.Math.Max(140, w), 40);
                UI.LorleVelToolTips.Set(ok, "Worship_FieldsAddSong_ToolTip", true);
            }
            // AcceptFields may keep the dialog open when the fields fail their checks.
            ok.Click += (s, e) => AcceptFields();

            var cancel = new UI.RockPillButton
            {
                Name = "ButtonFieldsCancel",
                Text = Strings.Get("Worship_FieldsCancel"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 11F),
                Size = new Size(120, 40),
                Location = new Point(148, 12)
            };
            UI.LorleVelToolTips.Set(cancel, "Worship_FieldsCancel_ToolTip");
            // Cancel closes without touching _result, so Result stays null.
            cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            // Placed after OK's final Right instead of at the fixed 148, because OK may have
            // widened for the Add Song label.
            cancel.Location = new Point(ok.Right + 12, 12);

            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);

            // The open button appears only when a callback is passed. The callback is only tested
            // for null here; the request goes back to the caller through OpenSourceRequested.
            if (openSource != null)
            {
                var openButton = new UI.RockPillButton
                {
                    Name = "ButtonFieldsOpen",
                    Text = Strings.Get("Worship_OpenSource"),
                    CenterText = true,
                    Font = new Font("Segoe UI Semibold", 11F),
                    Size = new Size(180, 40),
                    Location = new Point(cancel.Right + 12, 12)
                };
                UI.LorleVelToolTips.Set(openButton, "Worship_OpenSource_ToolTip");
                // Closes as Cancel, so Result is null and the caller sees only the flag.
                openButton.Click += (s, e) => { _openSource = true; DialogResult = DialogResult.Cancel; Close(); };
                panel.Controls.Add(openButton);
            }

            // Grow the window so every button in the panel fits, whatever the
            // length of the localized labels.
            int fit = 16;
            // For example, with the buttons ending at 560 pixels, fit becomes 576 and the window
            // widens from 520 to 576.
            foreach (Control c in panel.Controls)
                fit = System.Math.Max(fit, c.Right + 16);
            if (fit > ClientSize.Width)
                ClientSize = new Size(fit, ClientSize.Height);

            _scroll = new Panel
            {
                Name = "PanelFields",
                Dock = DockStyle.Fill,
                AutoScroll = true,
                BackColor = Color.White
            };
            // Starts hidden at height zero, so it takes no space until an error is shown.
            _error = new Label
            {
                Name = "LabelFieldError",
                ForeColor = Color.Black,
                BackColor = Color.FromArgb(255, 210, 63),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 0,
                Visible = false
            };

            // WinForms docks from the back of the z-order, so the panel added last is docked first
            // at the bottom, then the error band at the top, and the fill panel added first takes
            // what is left.
            Controls.Add(_scroll);
            Controls.Add(_error);
            Controls.Add(panel);
            // Enter runs OK's click and Escape runs Cancel's, except while the song list is
            // dropped down, which ProcessDialogKey handles.
            AcceptButton = ok;
            CancelButton = cancel;
            // Runs last, after _scroll and the window size exist, because every row helper adds to
            // _scroll and some read ClientSize.
            BuildFields();
        }

        /// <summary>
        /// Returns a dialog that is not shown, filled with two sample songs; the caller must show
        /// and dispose it. It has no open button and no search.
        /// </summary>
        public static Form OpenForScreenCheck()
        {
            var songs = new List<WorshipSong>
            {
                new WorshipSong { SongId = 1, Title = "Amazing Grace", CcliNumber = "22025", SongKey = "G" },
                new WorshipSong { SongId = 2, Title = "Great Is Thy Faithfulness", CcliNumber = "18723",
                    SongKey = "D" }
            };
            // The item's SongId of 1 matches the first sample song, so SongList preselects it and
            // shows its CCLI number.
            return new FormWorshipItemFields("song",
                new WorshipPlanItem { Kind = "song", SongId = 1,
                    Title = "Amazing Grace", CcliNumber = "22025" }, songs,
                Array.Empty<WorshipFieldPerson>(), id => Array.Empty<SongArrangement>(), null, null);
        }

        /// <summary>
        /// Builds an unshown video dialog whose item has a file, a licence note, a start time and a
        /// 225-second duration, so every video row is filled.
        /// </summary>
        public static Form OpenVideoForScreenCheck()
        {
            var video = new WorshipPlanItem
            {
                Kind = "video",
                Title = "Misty mountains",
                Note = "Play during the welcome",
                DurationSeconds = 225,
                StartTime = new TimeSpan(10, 5, 0),
                Video = new WorshipVideo
                {
                    Source = "library",
                    Reference = @"D:\Videos\Misty mountains.mp4",
                    LicenseNote = "Church owned"
                },
                ItemJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["file"] = @"D:\Videos\Misty mountains.mp4"
                })
            };
            // Passes no people; video items never build the reader combo anyway.
            return new FormWorshipItemFields("video", video,
                Array.Empty<WorshipSong>(), Array.Empty<WorshipFieldPerson>(),
                id => Array.Empty<SongArrangement>(), null, null);
        }

        /// <summary>
        /// Builds an unshown scripture dialog with translation, look settings, a note, a time and a
        /// reader.
        /// </summary>
        public static Form OpenScriptureForScreenCheck()
        {
            var item = new WorshipPlanItem
            {
                Kind = "scripture",
                Scripture = "John 3:16",
                Title = "John 3:16",
                Note = "Read slowly",
                DurationSeconds = 90,
                StartTime = new TimeSpan(11, 8, 0),
                PersonId = 4,
                ItemJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["translation"] = "King James",
                    ["backgroundKind"] = "video",
                    ["background"] = @"D:\Media\loop.mp4",
                    ["fontPoints"] = "96",
                    ["fontColor"] = "#FFFFFF",
                    ["mask"] = "40"
                })
            };
            // The single person's PersonId equals the item's PersonId of 4, so PeopleList
            // preselects that reader.
            return new FormWorshipItemFields("scripture", item,
                Array.Empty<WorshipSong>(), new[]
                {
                    new WorshipFieldPerson { PersonId = 4, Name = "Ada Brooks" }
                }, id => Array.Empty<SongArrangement>(), null, null);
        }

        /// <summary>
        /// Builds an unshown countdown dialog. Its "until" text goes through
        /// WorshipLength.TrySeconds into the length boxes, and "advance" feeds the advance check.
        /// </summary>
        public static Form OpenCountdownForScreenCheck()
        {
            var item = new WorshipPlanItem
            {
                Kind = "countdown",
                Title = "Start of Worship",
                ItemJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    ["until"] = "5:00",
                    ["message"] = "We begin soon",
                    ["advance"] = "1"
                })
            };
            return new FormWorshipItemFields("countdown", item,
                Array.Empty<WorshipSong>(), Array.Empty<WorshipFieldPerson>(),
                id => Array.Empty<SongArrangement>(), null, null);
        }

        /// <summary>
        /// Null unless the dialog closed through a successful AcceptFields.
        /// </summary>
        public WorshipPlanItem Result => _result;
        public bool OpenSourceRequested => _openSource;

        /// <summary>
        /// The one entry point for callers. It builds the dialog, places it clear of keepClear,
        /// shows it owned by owner, and returns the new or edited item, or null when nothing was
        /// accepted.
        /// </summary>
        public static WorshipPlanItem Ask(Form owner, Rectangle keepClear, string kind,
            WorshipPlanItem existing, IReadOnlyList<WorshipSong> songs,
            IReadOnlyList<WorshipFieldPerson> people,
            Func<int, IReadOnlyList<SongArrangement>> arrangements, Action openSource, Func<string, System.Threading.Tasks.Task<WorshipSong>> searchSongSelect, out bool openSourceRequested)
        {
            // The using declaration disposes the dialog when Ask returns, after both results have
            // been read into locals.
            using var dialog = new FormWorshipItemFields(kind, existing, songs, people, arrangements, openSource, searchSongSelect);
            WorshipPopupPlace.Place(dialog, keepClear);
            OwnedDialog.ShowForOwner(owner, dialog);
            openSourceRequested = dialog.OpenSourceRequested;
            return dialog.Result;
        }

        /// <summary>
        /// Gathers every control's value into one WorshipFieldInput and lets TryApply decide. On
        /// failure it shows the message and keeps the dialog open; on success it stores the item
        /// and closes with OK.
        /// </summary>
        private void AcceptFields()
        {
            var input = new WorshipFieldInput();
            // Every registered text box is copied, with a null Text stored as an empty string.
            foreach (var pair in _boxes)
                input.Text[pair.Key] = pair.Value.Text ?? string.Empty;
            // The length, time and fade values are converted to text here, before the check boxes,
            // so every value goes into input.Text in a fixed format.
            CollectLengths(input);
            CollectTime(input);
            CollectFade(input);
            foreach (var pair in _checks)
                input.Checks[pair.Key] = pair.Value.Checked;
            if (_pickedSongId > 0)
                input.SongId = _pickedSongId;
            // LoadCharts keeps the arrangement rows in the combo's Tag in the same order as its
            // items. The bounds check covers no selection (-1) and an empty list.
            if (_lists.TryGetValue("arrangement", out var charts))
            {
                var rows = charts.Tag as List<SongArrangement>;
                if (rows != null && charts.SelectedIndex >= 0 && charts.SelectedIndex < rows.Count)
                    input.ArrangementId = rows[charts.SelectedIndex].ArrangementId;
            }
            // The person combo exists only when there are people, and its indices follow _people
            // one to one.
            if (_lists.TryGetValue("person", out var person) && person.SelectedIndex >= 0
                && person.SelectedIndex < _people.Count)
                input.PersonId = _people[person.SelectedIndex].PersonId;
            // The scripture look is stored as JSON text under "slideLook".
            if (_slideLook != null)
                input.Text["slideLook"] = _slideLook.Read().ToJson();
            // The displayed, localized text is stored, and CameraType reselects it later by
            // matching that same text.
            if (_lists.TryGetValue("sourceType", out var type))
                input.Text["sourceType"] = type.SelectedItem?.ToString() ?? string.Empty;
            IReadOnlyList<SongArrangement> chosen = null;
            // The arrangements of the picked song are passed to TryApply. A failing callback is
            // logged and leaves chosen null.
            if (input.SongId > 0 && _arrangements != null)
            {
                try { chosen = _arrangements(input.SongId); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("Could not read song arrangements. " + ex.Message); }
            }
            // TryApply either builds the item or returns an error key that is looked up for
            // display.
            if (!WorshipItemFields.TryApply(_existing, _kind, input, _songRows, _people, chosen, out var item,
                    out var error))
            {
                // The log carries both the error code and the words shown.
                string shown = Strings.Get(string.IsNullOrWhiteSpace(error) ? "Worship_ChooseSong" : error);
                if (string.IsNullOrWhiteSpace(shown) || shown == error)
                    shown = Strings.Get("Worship_ChooseSong");
                SimpleFileLogger.LogWarning(
                    "The worship item was not saved. " + (error ?? string.Empty) + " " + shown);
                _error.Text = shown;
                _error.Visible = true;
                // Grow the band to hold the whole message.
                _error.Height = System.Math.Max(48,
                    TextRenderer.MeasureText(shown, Font,
                        new Size(System.Math.Max(200, ClientSize.Width - 24), 200),
                        TextFormatFlags.WordBreak).Height + 16);
                // The form is laid out again, so the band shows at its new height. The band stays
                // behind the scroll panel in the z-order, so the panel fills only what is left.
                PerformLayout();
                // When DemoCapturePrompt asks for automatic answers the message box is skipped,
                // but the yellow band still shows the text.
                if (!DemoCapturePrompt.ShouldAutoAnswer())
                {
                    try
                    {
                        OwnedDialog.ShowMessage(this, shown, Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("The worship item prompt could not be shown.", ex);
                    }
                }
                // Returns without setting DialogResult, so the dialog stays open for the user to
                // correct the fields.
                return;
            }
            // The result is set before closing so Ask can read it after ShowForOwner returns.
            _result = item;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Adds the rows for the item's kind, then the note, start time and (except for fades)
        /// duration rows that every kind gets. It finishes by sizing the scroll area and, for fade
        /// and scripture items, the window.
        /// </summary>
        private void BuildFields()
        {
            // Rows start 12 pixels below the top of the scroll panel; each helper returns the y
            // for the next row.
            int y = 12;
            if (_kind == "song")
            {
                y = SongList(y);
            }
            else if (_kind == "scripture")
            {
                // Wider than the song pickers.
                ClientSize = new Size(Math.Max(ClientSize.Width, 560), ClientSize.Height);
                // Scripture gets the reference, translation and optional reader before its look,
                // so they sit above the controls that follow the look.
                y = Box("scripture", "Worship_Scripture", "Worship_FieldScripture_ToolTip", _existing?.Scripture ?? string.Empty, y);
                y = Box("translation", "Worship_LabelTranslation", "Worship_FieldTranslation_ToolTip", WorshipItemCapture.Get(_existing?.ItemJson, "translation"), y);
                y = PeopleList(y);
                // The scripture's own background and text look.
                _slideLook = new WorshipSlideLookBox(scripture: true);
                _scroll.Controls.Add(_slideLook);
                // The look is loaded from the item's JSON before it is placed, so
                // PlaceScriptureLook measures the loaded content.
                _slideLook.LoadLook(WorshipSlideLook.FromItem(_existing?.ItemJson));
                y = PlaceScriptureLook(y);
                // Hooked up after placing, and it does nothing until RememberBelowLook has
                // recorded the controls at the end of this method.
                _slideLook.Resize += (s, e) => ReflowBelowLook();
            }
            else if (_kind == "countdown")
            {
                y = Box("title", "Worship_LabelItemTitle", "Worship_LabelItemTitle_ToolTip", _existing?.Title ?? string.Empty, y);
                // Unreadable countdown text is kept in _unparsedLength, so CollectLengths can
                // write it back when the boxes still read zero.
                string until = WorshipItemCapture.Get(_existing?.ItemJson, "until");
                if (!WorshipLength.TrySeconds(until, out int untilSeconds))
                    _unparsedLength = until;
                y = LengthRow("length", "Worship_LabelCountdownLength", "Worship_TimerMinutes_ToolTip", "Worship_TimerSeconds_ToolTip", untilSeconds, y);
                y = Box("message", "Worship_LabelCountdownMessage", "Worship_FieldMessage_ToolTip", WorshipItemCapture.Get(_existing?.ItemJson, "message"), y);
                y = BackgroundRow(y);
                // The stored "advance" value is turned into a bool by
                // WorshipPreview.AdvanceOnZero.
                y = Check("advance", "Worship_CheckAdvanceWhenZero", "Worship_CheckAdvanceWhenZero_ToolTip",
                    WorshipPreview.AdvanceOnZero(WorshipItemCapture.Get(_existing?.ItemJson, "advance")), y);
            }
            else if (_kind == "text")
            {
                // First takes the JSON "heading" and falls back to the item title.
                y = Box("heading", "Worship_LabelHeading", "Worship_FieldHeading_ToolTip", First(_existing, "heading"), y);
                y = Box("body", "Worship_LabelBody", "Worship_FieldBody_ToolTip", WorshipItemCapture.Get(_existing?.ItemJson, "body"), y);
                y = BackgroundRow(y);
            }
            else if (_kind == "message")
            {
                // The message text comes from the JSON "text" key, or else the title.
                y = Box("message", "Worship_LabelMessage", "Worship_FieldMessage_ToolTip", First(_existing, "text"), y);
                y = ShowRow("Worship_LabelShowFor", "Worship_ShowMinutes_ToolTip", "Worship_ShowSeconds_ToolTip", y);
                y = BackgroundRow(y);
            }
            else if (_kind == "webpage")
            {
                string address = WorshipItemCapture.Get(_existing?.ItemJson, "url");
                // An item with no stored address falls back to its title.
                if (address.Length == 0) address = _existing?.Title ?? string.Empty;
                y = Box("url", "Worship_LabelUrl", "Worship_FieldUrl_ToolTip", address, y);
                // Checked only when the stored value is exactly "true".
                y = Check("refresh", "Worship_CheckWebRefresh", "Worship_CheckWebRefresh_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "refresh") == "true", y);
            }
            else if (_kind == "camera")
            {
                // The camera source comes from the JSON "source" key, or else the title.
                y = Box("source", "Worship_LabelCameraSource", "Worship_FieldCamera_ToolTip", First(_existing, "source"), y);
                y = CameraType(y);
                y = Check("audio", "Worship_CheckCameraAudio", "Worship_CheckCameraAudio_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "audio") == "true", y);
            }
            else if (_kind == "header")
            {
                // A header edits only its title, under the key "heading".
                y = Box("heading", "Worship_LabelHeading", "Worship_FieldHeading_ToolTip", _existing?.Title ?? string.Empty, y);
            }
            else if (_kind == "placeholder")
            {
                // The placeholder's "what" comes from JSON or the title; "who" has no fallback.
                y = Box("what", "Worship_LabelWhat", "Worship_FieldWhat_ToolTip", First(_existing, "what"), y);
                y = Box("who", "Worship_LabelWho", "Worship_FieldWho_ToolTip", WorshipItemCapture.Get(_existing?.ItemJson, "who"), y);
            }
            else if (_kind == "moment")
            {
                // The moment's name comes from JSON or the title; its description has no fallback.
                y = Box("name", "Worship_LabelMomentName", "Worship_FieldMomentName_ToolTip", First(_existing, "name"), y);
                y = Box("description", "Worship_LabelMomentNote", "Worship_FieldMomentNote_ToolTip", WorshipItemCapture.Get(_existing?.ItemJson, "description"), y);
            }
            else if (_kind == "fade")
            {
                // A fade asks only for its colour and its length.
                y = FadeColorRow(y);
                y = FadeSecondsRow(y);
            }
            else if (_kind == "powerpoint" || _kind == "image"
                || _kind == "audio" || _kind == "video"
                || _kind == "pdf")
            {
                // Every file kind shares FileFields, which adds the rows of the particular kind
                // after the title and file.
                y = FileFields(y);
            }
            else
            {
                // Any other kind gets a title and, when there are people, a reader.
                y = Box("title", "Worship_LabelItemTitle", "Worship_LabelItemTitle_ToolTip", _existing?.Title ?? string.Empty, y);
                y = PeopleList(y);
            }
            // Every kind gets the note box.
            y = Box("note", "Worship_Note", "Worship_FieldNote_ToolTip", _existing?.Note ?? string.Empty, y);
            // Every kind gets the start-time picker, so CollectTime always finds one once the
            // dialog is built.
            y = TimeRow(y);
            // A fade has no duration row, so CollectLengths writes no "duration" key for it.
            if (_kind != "fade")
                y = LengthRow("duration", "Worship_LabelDuration", "Worship_DurationMinutes_ToolTip", "Worship_DurationSeconds_ToolTip", _existing?.DurationSeconds ?? 0, y);
            // A 16-pixel margin below the last row.
            int needed = y + 16;

            bool fade = _kind == "fade";
            if (fade)
            {
                // A fade has few fields: fit the window to them and the button
                // panel, keeping a minimum width.
                int fadeWidth = System.Math.Max(ClientSize.Width, 480);
                // The button panel's 64 pixels plus 24 are added. For example, fields ending at
                // 300 give a 388-pixel client height, and the minimum height becomes 360 because
                // Min picks the smaller.
                ClientSize = new Size(fadeWidth, needed + 88);
                MinimumSize = new Size(420, System.Math.Min(needed + 88, 360));
            }
            if (_kind == "scripture")
            {
                // Size the window to every field, and remember the controls
                // under the look so they can follow it when it resizes.
                RememberBelowLook();
                // The same 64 plus 24 as for fades, added to the fields' height. For example,
                // fields ending at 900 give a client height of 988.
                int needScripture = needed + 64 + 24;
                ClientSize = new Size(ClientSize.Width, needScripture);
                // Size includes the borders, so the user cannot shrink the window below the size
                // set for the fields.
                MinimumSize = Size;
            }

            // Zero width lets the panel scroll only vertically.
            _scroll.AutoScrollMinSize = new Size(0, needed);
        }

        /// <summary>
        /// Records every control whose top is at or below the look's bottom, less a 4-pixel
        /// tolerance, together with its gap from that bottom. It must run after all rows are
        /// placed.
        /// </summary>
        private void RememberBelowLook()
        {
            _belowLook.Clear();
            if (_slideLook == null) return;
            int look = _slideLook.Bottom;
            foreach (Control item in _scroll.Controls)
            {
                // For example, with the look ending at 500, a box at 512 is kept with a gap of 12,
                // while one at 480 is above the look and skipped.
                if (item == _slideLook || item.Top < look - 4) continue;
                _belowLook.Add((item, item.Top - look));
            }
        }

        // Keeps the fields under the look clear of it at the size it has now,
        // and grows the window when it no longer fits.
        private void ReflowBelowLook()
        {
            // Does nothing when nothing was recorded, which covers any resize raised before
            // BuildFields finishes.
            if (_reflowing || _slideLook == null || _belowLook.Count == 0) return;
            _reflowing = true;
            try
            {
                int look = _slideLook.Bottom;
                int bottom = look;
                foreach (var (item, gap) in _belowLook)
                {
                    // For example, a gap of 12 with the look now ending at 560 moves the box to
                    // 572.
                    item.Top = look + gap;
                    bottom = Math.Max(bottom, item.Bottom);
                }
                int need = bottom + 16;
                _scroll.AutoScrollMinSize = new Size(0, need);
                // Only grow; a window that already fits keeps its size.
                int needWindow = need + 64 + 24;
                if (ClientSize.Height < needWindow)
                {
                    ClientSize = new Size(ClientSize.Width, needWindow);
                    MinimumSize = Size;
                }
            }
            finally
            {
                _reflowing = false;
            }
        }

        // The slide look takes the width of the fields column and the height
        // its content asks for.
        private int PlaceScriptureLook(int y)
        {
            if (_slideLook == null) return y;
            int width = Math.Max(460, ClientSize.Width - 36);
            _slideLook.SetBounds(12, y, width, 640);
            int needed = _slideLook.ContentHeight();
            _slideLook.SetBounds(12, y, width, needed);
            return _slideLook.Bottom + 12;
        }

        // Each timer reads its two boxes and stores them as a length.
        private void CollectLengths(WorshipFieldInput input)
        {
            if (_minutes.ContainsKey("length"))
            {
                int n = Pair("length");
                // A length nobody typed keeps what it was stored as.
                input.Text["length"] = n == 0 && _unparsedLength.Length > 0
                    && !WorshipLength.TrySeconds(_unparsedLength, out _) ? _unparsedLength : WorshipLength.Format(n);
            }
            if (_minutes.ContainsKey("duration"))
            {
                int n = Pair("duration");
                // A duration left at zero is stored as blank.
                input.Text["duration"] = n == 0 ? string.Empty : WorshipLength.Format(n);
            }
            if (_minutes.ContainsKey("seconds"))
            {
                int n = Pair("seconds");
                // Same rule as the countdown length, using the text ShowRow kept.
                input.Text["seconds"] = n == 0 && _unparsedShow.Length > 0
                    && !WorshipLength.TrySeconds(_unparsedShow, out _) ? _unparsedShow : WorshipLength.Format(n);
            }
        }

        // Stores the fade's colour and its length in seconds.
        private void CollectFade(WorshipFieldInput input)
        {
            if (_fadeColor != null) input.Text["color"] = (_fadeColor.SelectedItem as string) ?? "black";
            if (_fadeSeconds != null)
                input.Text["fadeSeconds"] = _fadeSeconds.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds the fade colour combo, selecting the colour WorshipFadeItem.Read finds in the
        /// item's JSON.
        /// </summary>
        private int FadeColorRow(int y)
        {
            y = Caption("Worship_LabelFadeColor", y);
            var choice = WorshipFadeItem.Read(_existing?.ItemJson);
            var combo = new ComboBox
            {
                Name = "ComboFieldFadeColor",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 220,
                Location = new Point(12, y),
                FormattingEnabled = true,
                BackColor = Color.White,
                ForeColor = Color.Black
            };
            // What is stored is the plain colour; what is shown is its label.
            combo.Items.Add("black");
            combo.Items.Add("white");
            // Any stored choice that is not white selects black.
            combo.SelectedItem = choice.White ? "white" : "black";
            // The items stay the plain strings "black" and "white", so CollectFade's cast works;
            // only the displayed text is replaced by the label.
            combo.Format += (s, args) => args.Value = WorshipFadeItem.ColorLabel(
                System.Convert.ToString(args.ListItem, System.Globalization.CultureInfo.CurrentCulture));
            UI.LorleVelToolTips.Set(combo, "Worship_FieldFadeColor_ToolTip");
            _fadeColor = combo;
            _scroll.Controls.Add(combo);
            return combo.Bottom + 8;
        }

        /// <summary>
        /// Adds the fade length box, starting from the seconds WorshipFadeItem.Read finds in the
        /// item's JSON.
        /// </summary>
        private int FadeSecondsRow(int y)
        {
            y = Caption("Worship_LabelFadeSeconds", y);
            var choice = WorshipFadeItem.Read(_existing?.ItemJson);
            // Half-second steps, from half a second to a minute.
            var seconds = new NumericUpDown
            {
                Name = "NumericFieldFadeSeconds",
                Width = 160,
                Location = new Point(12, y),
                DecimalPlaces = 1,
                Increment = 0.5M,
                Minimum = WorshipFadeItem.MinimumSeconds,
                Maximum = WorshipFadeItem.MaximumSeconds,
                Value = choice.Seconds,
                BackColor = Color.White,
                ForeColor = Color.Black
            };
            UI.LorleVelToolTips.Set(seconds, "Worship_FieldFadeSeconds_ToolTip");
            _fadeSeconds = seconds;
            _scroll.Controls.Add(seconds);
            return seconds.Bottom + 8;
        }

        // Stores the start time only when the dialog has a time picker, so an
        // item's start time is never wiped by a missing key.
        private void CollectTime(WorshipFieldInput input)
        {
            if (_time == null) return;
            // An unchecked picker stores an empty string rather than no key. A checked one uses
            // the culture's short time, for example 10:05.
            input.Text["time"] = _time.Checked
                ? _time.Value.ToString("t", System.Globalization.CultureInfo.CurrentCulture)
                : string.Empty;
        }

        /// <summary>
        /// Adds the two boxes of a length as seconds. The largest is 999 minutes and 59 seconds,
        /// 59999 in all.
        /// </summary>
        private int Pair(string key)
        {
            int minutes = (int)_minutes[key].Value;
            int seconds = (int)_seconds[key].Value;
            return minutes * 60 + seconds;
        }

        // How long a message or a picture stays on screen.
        private int ShowRow(string labelKey, string minuteTip, string secondTip, int y)
        {
            string existing = WorshipItemCapture.Get(_existing?.ItemJson, "seconds");
            if (!WorshipLength.TrySeconds(existing, out int shownSeconds)) _unparsedShow = existing;
            // The key is fixed, so a dialog holds at most one show row; message and image items
            // each add one.
            return LengthRow("seconds", labelKey, minuteTip, secondTip, shownSeconds, y);
        }

        /// <summary>
        /// Adds the title and file boxes, then the rows of the particular file kind. The file path
        /// comes from the JSON "file" key, or else the item's video reference.
        /// </summary>
        private int FileFields(int y)
        {
            string file = WorshipItemCapture.Get(_existing?.ItemJson, "file");
            if (file.Length == 0)
                file = _existing?.Video?.Reference ?? string.Empty;
            y = Box("title", "Worship_LabelItemTitle", "Worship_LabelItemTitle_ToolTip", _existing?.Title ?? string.Empty, y);
            y = Box("file", "Worship_LabelFile", "Worship_FieldFile_ToolTip", file, y);
            if (_kind == "powerpoint")
            {
                y = Box("startSlide", "Worship_LabelSlideStart", "Worship_FieldSlideStart_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "startSlide"), y);
                y = Check("loop", "Worship_CheckSlideLoop", "Worship_CheckSlideLoop_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "loop") == "true", y);
            }
            else if (_kind == "image")
            {
                y = ShowRow("Worship_LabelSeconds", "Worship_PictureMinutes_ToolTip",
                    "Worship_PictureSeconds_ToolTip", y);
            }
            else if (_kind == "pdf")
            {
                y = Box("pages", "Worship_LabelPages", "Worship_FieldPages_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "pages"), y);
            }
            else if (_kind == "audio")
            {
                // Off unless the item says the audio plays over the slides.
                y = Check("over", "Worship_CheckAudioOver", "Worship_CheckAudioOver_ToolTip",
                    WorshipItemCapture.Get(_existing?.ItemJson, "overSlides") == "true", y);
            }
            else
            {
                // This branch runs only for video, given BuildFields' list of kinds, and the link
                // box starts with the same file text.
                y = Box("link", "Worship_LabelVideoLink", "Worship_FieldVideoLink_ToolTip", file, y);
                y = Box("license", "Worship_LabelVideoLicense", "Worship_FieldLicense_ToolTip", _existing?.Video?.LicenseNote ?? string.Empty, y);
                // Starts from WorshipVideoRules.StartsOnShow for the existing item.
                y = Check("autoplay", "Worship_CheckVideoAutoplay", "Worship_CheckVideoAutoplay_ToolTip",
                    WorshipVideoRules.StartsOnShow(_existing), y);
            }
            return y;
        }

        // While the song list is dropped down, Escape only closes the list and
        // Return commits the highlighted song; the dialog stays open.
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (_songList != null && _songList.DroppedDown)
            {
                if (keyData == Keys.Escape)
                {
                    _songList.DroppedDown = false;
                    return true;
                }
                if (keyData == Keys.Return)
                {
                    // The highlighted song is committed before the list closes.
                    CommitSong();
                    _songList.DroppedDown = false;
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Adds the song combo, the CCLI box and the arrangement combo in that order, and returns
        /// the y below the arrangements.
        /// </summary>
        private int SongList(int y)
        {
            y = Caption("Worship_SongList", y);
            var list = new ComboBox
            {
                Name = "ComboFieldSong",
                DropDownStyle = ComboBoxStyle.DropDown,
                AutoCompleteMode = AutoCompleteMode.None,
                AutoCompleteSource = AutoCompleteSource.None,
                IntegralHeight = true,
                MaxDropDownItems = 12,
                BackColor = Color.White,
                ForeColor = Color.Black,
                Width = 460,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(list, "Worship_LabelSong_ToolTip");
            // TextUpdate fires on every keystroke, so the rows are filtered as
            // the user types.
            list.TextUpdate += (s, e) => { _typedSong = list.Text ?? string.Empty; ShowSongRows(_typedSong, true); };
            // SelectionChangeCommitted fires for user picks but not for SelectedIndex set in code,
            // so SelectSong's own selection does not commit again.
            list.SelectionChangeCommitted += (s, e) => CommitSong();
            _songList = list;
            _lists["song"] = list;
            _scroll.Controls.Add(list);
            int existingId = _existing?.SongId ?? 0;
            // Every song is listed as soon as the window opens.
            ShowSongRows(string.Empty, false);
            // keepCharts is false because the arrangement combo does not exist yet; LoadCharts
            // runs once it does. A song id not in the rows clears the pick.
            if (existingId > 0)
                SelectSong(_songRows.Find(row => row.SongId == existingId), false);
            y = list.Bottom + 8;

            y = Caption("Worship_CcliNumber", y);
            // SelectSong ran while _ccli was still null and skipped it, so the number for the
            // picked song is filled in here.
            _ccli = new TextBox
            {
                Name = "TextFieldCcli",
                ReadOnly = true,
                BackColor = Color.White,
                ForeColor = Color.Black,
                Width = 460,
                Location = new Point(12, y),
                Text = _songRows.Find(row => row.SongId == _pickedSongId)?.CcliNumber ?? string.Empty
            };
            UI.LorleVelToolTips.Set(_ccli, "Worship_FieldCcli_ToolTip");
            _scroll.Controls.Add(_ccli);
            y = _ccli.Bottom + 8;

            y = Caption("Worship_Arrangement", y);
            var charts = new ComboBox
            {
                Name = "ComboFieldArrangement",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 460,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(charts, "Worship_LabelArrangement_ToolTip");
            _lists["arrangement"] = charts;
            _scroll.Controls.Add(charts);
            // Runs after the combo is registered, using the song picked above.
            LoadCharts();
            return charts.Bottom + 8;
        }

        // Fills the drop-down from the song rows that match what was typed,
        // keeping the typed text and caret where they were.
        private void ShowSongRows(string typed, bool openList)
        {
            if (_songList == null || _fillingSongs) return;
            _fillingSongs = true;
            try
            {
                int at = _songList.SelectionStart;
                // The rows are WorshipSongChoice entries, and CommitSong tells listed songs from
                // the search row by their Search flag.
                var shown = WorshipSongFilter.Rows(_songRows, typed);
                _songList.BeginUpdate();
                _songList.Items.Clear();
                foreach (WorshipSongChoice choice in shown) _songList.Items.Add(choice);
                _songList.EndUpdate();
                _songList.Text = typed;
                _songList.SelectionStart = Math.Min(at, typed.Length);
                _songList.SelectionLength = 0;
                // Only typing opens the list; the first fill when the window opens leaves it
                // closed.
                if (openList && !_songList.DroppedDown) _songList.DroppedDown = true;
                // Opening the list can leave the wait pointer behind.
                Cursor.Current = Cursors.Default;
            }
            finally
            {
                _fillingSongs = false;
            }
        }

        // A listed song is picked straight away; the search row asks SongSelect
        // for what was typed and adds the song it finds.
        private async void CommitSong()
        {
            // Ignores commits made during a refill and selections that are not song choices.
            if (_fillingSongs || !(_songList?.SelectedItem is WorshipSongChoice choice)) return;
            if (!choice.Search)
            {
                SelectSong(_songRows.Find(row => row.SongId == choice.SongId), true);
                return;
            }
            if (_songSelectBusy) return;
            _songSelectBusy = true;
            // The song picked before the search row is kept so it can be restored.
            int previous = _pickedSongId;
            try
            {
                var found = _searchSongSelect == null
                    ? null
                    : await _searchSongSelect(_typedSong).ConfigureAwait(true);
                // The dialog may have closed while the search ran.
                if (IsDisposed) return;
                if (found == null)
                {
                    // Nothing was found: keep the song picked before.
                    SelectSong(_songRows.Find(row => row.SongId == previous), true);
                    return;
                }
                // A found song is added to the rows so it is not searched again.
                if (found.SongId > 0 && _songRows.Find(row => row.SongId == found.SongId) == null)
                    _songRows.Add(found);
                SelectSong(found, true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The song box could not use the SongSelect song.", ex);
                if (!IsDisposed)
                    SelectSong(_songRows.Find(row => row.SongId == previous), true);
            }
            finally
            {
                _songSelectBusy = false;
            }
        }

        // Shows the picked song in the list and its CCLI number. When
        // keepCharts is set, the arrangements are reloaded for that song.
        private void SelectSong(WorshipSong song, bool keepCharts)
        {
            _pickedSongId = song?.SongId ?? 0;
            if (_ccli != null)
                _ccli.Text = song?.CcliNumber ?? string.Empty;
            if (_songList == null) return;
            _fillingSongs = true;
            try
            {
                string title = song?.Title ?? string.Empty;
                var shown = WorshipSongFilter.Rows(_songRows, string.Empty);
                _songList.BeginUpdate();
                _songList.Items.Clear();
                foreach (WorshipSongChoice choice in shown) _songList.Items.Add(choice);
                _songList.EndUpdate();
                _songList.DroppedDown = false;
                _songList.Text = title;
                // The next search uses the shown title rather than older typing.
                _typedSong = title;
                // Search rows are skipped, and nothing is selected when no song is picked.
                for (int i = 0; i < _songList.Items.Count; i++)
                {
                    if (_songList.Items[i] is WorshipSongChoice candidate && !candidate.Search
                        && candidate.SongId == _pickedSongId && _pickedSongId > 0)
                    {
                        _songList.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                _fillingSongs = false;
            }
            if (keepCharts) LoadCharts();
        }

        /// <summary>
        /// Clears the arrangement combo and relists the picked song's arrangements, keeping them in
        /// the combo's Tag in item order.
        /// </summary>
        private void LoadCharts()
        {
            if (!_lists.TryGetValue("arrangement", out var charts)) return;
            charts.Items.Clear();
            var rows = new List<SongArrangement>();
            // A fresh list goes into Tag before any early return, so AcceptFields always sees rows
            // matching the items, even when there are none.
            charts.Tag = rows;
            if (_arrangements == null || _pickedSongId <= 0) return;
            try { rows.AddRange(_arrangements(_pickedSongId) ?? Array.Empty<SongArrangement>()); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Could not list song arrangements. " + ex.Message); }
            foreach (var row in rows)
            {
                string label = string.IsNullOrWhiteSpace(row.Name) ? row.SongKey : row.Name;
                // For example, a row named "Acoustic" in key "G" shows as "Acoustic G", while one
                // with no key shows only its name.
                charts.Items.Add(row.SongKey.Length == 0 ? label : label + " " + row.SongKey);
                // Preselects the arrangement stored on the existing item; if several match, the
                // last one stays selected.
                if (_existing != null && row.ArrangementId == _existing.ArrangementId)
                    charts.SelectedIndex = charts.Items.Count - 1;
            }
        }

        /// <summary>
        /// With no people, no combo and no "person" key are made, and AcceptFields leaves PersonId
        /// unset.
        /// </summary>
        private int PeopleList(int y)
        {
            if (_people.Count == 0) return y;
            y = Caption("Worship_LabelReader", y);
            var list = new ComboBox
            {
                Name = "ComboFieldPerson",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 460,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(list, "Worship_FieldReader_ToolTip");
            foreach (var person in _people)
            {
                list.Items.Add(person.Name);
                // Only a positive PersonId is preselected.
                if (_existing != null && person.PersonId == _existing.PersonId && person.PersonId > 0)
                    list.SelectedIndex = list.Items.Count - 1;
            }
            _lists["person"] = list;
            _scroll.Controls.Add(list);
            return list.Bottom + 8;
        }

        /// <summary>
        /// Offers the two localized camera types and reselects the stored one when it matches a
        /// label exactly.
        /// </summary>
        private int CameraType(int y)
        {
            y = Caption("Worship_LabelCameraType", y);
            var list = new ComboBox
            {
                Name = "ComboFieldCamera",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 460,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(list, "Worship_ComboCameraType_ToolTip");
            list.Items.Add(Strings.Get("Worship_CameraCapture"));
            list.Items.Add(Strings.Get("Worship_CameraNdi"));
            string current = WorshipItemCapture.Get(_existing?.ItemJson, "sourceType");
            // Text that matches neither label leaves no selection, and AcceptFields then stores an
            // empty "sourceType".
            int selected = list.Items.IndexOf(current);
            if (selected >= 0)
                list.SelectedIndex = selected;
            _lists["sourceType"] = list;
            _scroll.Controls.Add(list);
            return list.Bottom + 8;
        }

        private int BackgroundRow(int y)
        {
            // The background from the item's slide look comes first; the
            // item's own background key is the fallback.
            string background = WorshipSlideLook.FromItem(_existing?.ItemJson).Background;
            if (background.Length == 0)
                background = WorshipItemCapture.Get(_existing?.ItemJson, "background");
            // The box is registered as "background" so the Browse button can fill it.
            y = Box("background", "Worship_LabelBackground", "Worship_LabelBackground_ToolTip", background, y);
            return Browse(y);
        }

        /// <summary>
        /// Adds a button that opens the media picker, videos included, and puts the chosen path in
        /// the background box. A cancelled pick returns null and changes nothing.
        /// </summary>
        private int Browse(int y)
        {
            var button = new UI.RockPillButton
            {
                Name = "ButtonBrowseBackground",
                Text = Strings.Get("Worship_BrowseBackground"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 11F),
                Size = new Size(220, 36),
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(button, "Worship_BrowseBackground_ToolTip");
            button.Click += async (s, e) =>
            {
                MediaLibraryPictureChoice choice =
                    await MediaLibraryPicture.ChooseAsync(this, button, includeVideos: true);
                if (choice == null) return;
                if (_boxes.TryGetValue("background", out var box)) box.Text = choice.Path;
            };
            _scroll.Controls.Add(button);
            return button.Bottom + 8;
        }

        // A number of minutes and a number of seconds side by side, returning
        // the control bottom the next row is placed after.
        private int LengthRow(string key, string labelKey, string minuteTip, string secondTip, int totalSeconds, int y)
        {
            y = Caption(labelKey, y);
            // For example, 225 seconds split into 3 minutes and 45 seconds; 60000 seconds would be
            // 1000 minutes, held at 999.
            var split = WorshipLength.Split(totalSeconds);
            var minutes = new NumericUpDown
            {
                Name = "NumericField" + key + "Minutes",
                Minimum = 0,
                Maximum = 999,
                Value = Math.Min(999, split.Minutes),
                Width = 80,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(minutes, minuteTip);
            var minuteLabel = new Label
            {
                Text = Strings.Get("Worship_MinutesShort"),
                AutoSize = true,
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(98, y + 4)
            };
            var seconds = new NumericUpDown
            {
                Name = "NumericField" + key + "Seconds",
                Minimum = 0,
                Maximum = 59,
                Value = split.Seconds,
                Width = 80,
                Location = new Point(160, y)
            };
            UI.LorleVelToolTips.Set(seconds, secondTip);
            var secondLabel = new Label
            {
                Text = Strings.Get("Worship_SecondsShort"),
                AutoSize = true,
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(246, y + 4)
            };
            _minutes[key] = minutes;
            _seconds[key] = seconds;
            _scroll.Controls.Add(minutes);
            _scroll.Controls.Add(minuteLabel);
            _scroll.Controls.Add(seconds);
            _scroll.Controls.Add(secondLabel);
            // The minutes box's bottom plus 8 is the next row's y.
            return minutes.Bottom + 8;
        }

        /// <summary>
        /// Adds a time-only spinner with a check box. The box is checked only when the item has a
        /// start time, and that time is added to today's date because the picker holds a full date.
        /// </summary>
        private int TimeRow(int y)
        {
            y = Caption("Worship_Time", y);
            var picker = new DateTimePicker
            {
                Name = "PickerFieldTime",
                Format = DateTimePickerFormat.Time,
                ShowUpDown = true,
                ShowCheckBox = true,
                Width = 180,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(picker, "Worship_FieldTimePicker_ToolTip");
            if (_existing?.StartTime is TimeSpan started)
            {
                picker.Checked = true;
                picker.Value = DateTime.Today.Add(started);
            }
            else
            {
                picker.Checked = false;
            }
            _time = picker;
            _scroll.Controls.Add(picker);
            return picker.Bottom + 8;
        }

        /// <summary>
        /// Adds a caption and a text box registered under key. A second box with the same key
        /// replaces the first in _boxes, while the first stays on screen.
        /// </summary>
        private int Box(string key, string labelKey, string tipKey, string value, int y)
        {
            y = Caption(labelKey, y);
            var box = new TextBox
            {
                Name = "TextField" + key,
                Text = value ?? string.Empty,
                Width = 460,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(box, tipKey);
            _boxes[key] = box;
            _scroll.Controls.Add(box);
            return box.Bottom + 8;
        }

        /// <summary>
        /// Adds a check box with its own text and no separate caption, registered under key the
        /// same way as Box.
        /// </summary>
        private int Check(string key, string labelKey, string tipKey, bool value, int y)
        {
            var box = new CheckBox
            {
                Name = "CheckField" + key,
                Text = Strings.Get(labelKey),
                Checked = value,
                AutoSize = true,
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(12, y)
            };
            UI.LorleVelToolTips.Set(box, tipKey);
            _checks[key] = box;
            _scroll.Controls.Add(box);
            return box.Bottom + 8;
        }

        /// <summary>
        /// Returns 2 pixels below the label, so a field sits close under its caption, while rows
        /// leave 8 pixels between them.
        /// </summary>
        private int Caption(string labelKey, int y)
        {
            var label = new Label
            {
                Text = Strings.Get(labelKey),
                AutoSize = true,
                ForeColor = Color.Black,
                BackColor = Color.White,
                Location = new Point(12, y)
            };
            _scroll.Controls.Add(label);
            return label.Bottom + 2;
        }

        /// <summary>
        /// Returns the trimmed JSON value for key, or the item's title when that value is blank.
        /// For example, "  " with title "Offering" gives "Offering".
        /// </summary>
        private static string First(WorshipPlanItem item, string key)
        {
            string value = WorshipItemCapture.Get(item?.ItemJson, key).Trim();
            return value.Length > 0 ? value : (item?.Title ?? string.Empty);
        }
    }
}
