/*
 * Shows a modal dialog for reviewing doors from scanned canvass walk sheets. The left list holds
 * every door of every sheet in the batch, and the right side edits the selected door's sheet code,
 * result, names, contact details and flags. Edits stay in the controls until FlushShown copies
 * them into the shown door, so selection changes, result picks, lookups and saves all flush first.
 * A sheet lookup checks the batch catalog before the database and then rebuilds the list. A save
 * previews and commits each ready door on a background task, asking the user to pick a person when
 * a preview needs a choice, and _busy keeps the two async actions from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormCanvassScan : Form
    {
        /// <summary>
        /// Builds the form, shows it in front of and owned by owner, and disposes it through the
        /// using declaration once the dialog returns.
        /// </summary>
        public static void Open(Form owner, bool sample, CanvassReviewBatch batch)
        {
            using var form = new FormCanvassScan(sample, batch);
            OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>
        /// Copied into every CanvassDoorInput; when true, LookUp never queries the database and can
        /// match only pages already in the batch catalog.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// Never null, because the constructor substitutes an empty batch; its Sheets drive the
        /// list and its Catalog caches looked-up sheet pages.
        /// </summary>
        private readonly CanvassReviewBatch _batch;
        private readonly ListBox _list = new ListBox();
        private readonly TextBox _code = new TextBox();
        private readonly TextBox _phone = new TextBox();
        private readonly TextBox _email = new TextBox();
        private readonly TextBox _home = new TextBox();
        private readonly TextBox _interests = new TextBox();
        private readonly TextBox _note = new TextBox();
        private readonly TextBox _prayer = new TextBox();
        private readonly RockToggle _church = new RockToggle();
        private readonly RockToggle _consent = new RockToggle();
        private readonly RockToggle _confirm = new RockToggle();
        private readonly Label _status = new Label();
        private readonly Label _result = new Label();
        private readonly Label _address = new Label();
        private readonly CustomControls.PersonNameContactControl _people = new CustomControls.PersonNameContactControl();
        /// <summary>
        /// Kept parallel to _list.Items: the same index refers to the same DoorItem in both, and
        /// FillList rebuilds them together so FlushShown can index _items with a list position.
        /// </summary>
        private readonly List<DoorItem> _items = new List<DoorItem>();
        /// <summary>
        /// The result code for the shown door, held apart from _result, whose text is the localized
        /// label or the key hint.
        /// </summary>
        private string _resultCode = string.Empty;
        /// <summary>
        /// Index of the door whose values are currently in the controls, or -1 when the list is
        /// empty; OnSelected flushes under the old index before replacing it.
        /// </summary>
        private int _shown = -1;
        /// <summary>
        /// Raised while code fills the list or controls, so OnSelected ignores selection events
        /// caused by the code itself and does not flush stale control values into a door.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Set across the awaits in LookUp and SaveConfirmed; a second click on either button
        /// during that time returns at once.
        /// </summary>
        private bool _busy;

        public FormCanvassScan(bool sample, CanvassReviewBatch batch)
        {
            PrineZo.UI.LorleVelToolTips.Set(_list, "CanvassScan_ListScannedDoors_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_code, "CanvassScan_TextSheetCode_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_phone, "CanvassScan_TextDoorPhone_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_email, "CanvassScan_TextDoorEmail_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_home, "CanvassScan_TextPeopleInHome_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_interests, "CanvassScan_TextInterests_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_note, "CanvassScan_TextVisitNote_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_prayer, "CanvassScan_TextPrayerLine_ToolTip", false);

            _sample = sample;
            // A null batch becomes an empty one, so later code can read Sheets and Catalog without
            // null checks.
            _batch = batch ?? new CanvassReviewBatch();
            Text = Strings.Get("Canvass_ScanTitle");
            Name = "FormCanvassScan";
            // Lets the form's KeyDown see digit keys before the focused control does, which OnKey
            // relies on for result shortcuts.
            KeyPreview = true;
            AutoScaleMode = AutoScaleMode.Dpi;
            Font = new System.Drawing.Font("Segoe UI", 11F);
            BackColor = RockTheme.Page;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(1180, 760);
            MinimumSize = SizeFromClientSize(new System.Drawing.Size(980, 640));

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 48 };
            header.Controls.Add(new Label
            {
                Text = Strings.Get("Canvass_ScanTitle"),
                Dock = DockStyle.Fill,
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new System.Drawing.Font("Segoe UI Semibold", 16F),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Padding = new Padding(16, 0, 16, 0)
            });

            var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            var match = Pill("ButtonLookUpSheet", Strings.Get("Canvass_LookUpSheet"), "Canvass_LookUpSheet_ToolTip", (_, _) => LookUp());
            var save = Pill("ButtonSaveConfirmed", Strings.Get("Canvass_SaveConfirmed"), "Canvass_SaveConfirmed_ToolTip", (_, _) => SaveConfirmed());
            var help = Pill("ButtonCanvassScanHelp", Strings.Get("Canvass_Help"), "Canvass_Help_ToolTip", (_, _) =>
                PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("Canvass_ScanTitle"), Strings.Get("Canvass_ScanHelp"), "Classes", null, null));
            help.IsDanger = true;
            help.ForeColor = RockTheme.Danger;
            var close = Pill("ButtonCanvassScanClose", Strings.Get("Canvass_Close"), "Canvass_Close_ToolTip", (_, _) => Close());
            bottom.Controls.Add(match);
            bottom.Controls.Add(save);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);
            bottom.Resize += (_, _) =>
            {
                // Lays out the bottom buttons on each resize: the two wide buttons sit at fixed x
                // 16 and 288, close is pinned 16 px from the right edge, and help sits 12 px left
                // of close. For a width of 1180, right = 1180 - 16 - 140 = 1024, so close starts
                // at 1024 and help at 872.
                int right = bottom.ClientSize.Width - 16 - 140;
                help.Bounds = new System.Drawing.Rectangle(right - 12 - 140, 12, 140, 48);
                close.Bounds = new System.Drawing.Rectangle(right, 12, 140, 48);
                match.Bounds = new System.Drawing.Rectangle(16, 12, 260, 48);
                save.Bounds = new System.Drawing.Rectangle(288, 12, 260, 48);
            };

            _list.Name = "ListScannedDoors";
            _list.Dock = DockStyle.Fill;
            _list.IntegralHeight = false;
            // Every selection change goes through OnSelected, which is skipped while _filling is
            // raised.
            _list.SelectedIndexChanged += (_, _) => OnSelected();
            var left = new Panel { Dock = DockStyle.Left, Width = 360, Padding = new Padding(12) };
            left.Controls.Add(_list);

            _address.Name = "LabelScanAddress";
            _address.AutoSize = true;
            _address.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            _result.Name = "LabelScanResult";
            _result.AutoSize = true;
            _result.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            _result.Text = Strings.Get("Canvass_KeyHint");
            _code.Name = "TextSheetCode";
            _phone.Name = "TextDoorPhone";
            _email.Name = "TextDoorEmail";
            _home.Name = "TextPeopleInHome";
            _interests.Name = "TextInterests";
            _note.Name = "TextVisitNote";
            _note.Multiline = true;
            _prayer.Name = "TextPrayerLine";
            _church.Name = "ToggleHasChurchHome";
            _church.Text = Strings.Get("Canvass_HasChurchHome");
            _church.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            _church.Height = 48;
            _consent.Name = "ToggleConsentToContact";
            _consent.Text = Strings.Get("Canvass_Consent");
            _consent.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            _consent.Height = 48;
            _confirm.Name = "ToggleConfirmDoor";
            _confirm.Text = Strings.Get("Canvass_ConfirmDoor");
            _confirm.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            _confirm.Height = 56;
            PrineZo.UI.LorleVelToolTips.Set(_church, "Canvass_HasChurchHome_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_consent, "Canvass_Consent_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_confirm, "Canvass_ConfirmDoor_ToolTip", false);

            var names = new Panel { Name = "PanelScanNames", Height = 84, Dock = DockStyle.Top };
            _people.Name = "PersonPicker";
            _people.PlaceNamesOnly(names, 0, 0, 520);
            // Keeps the name picker at least 360 wide and 76 high even when the panel is narrower.
            names.Resize += (_, _) => _people.SetBounds(0, 0, Math.Max(360, names.ClientSize.Width), Math.Max(76, names.ClientSize.Height));
            var right = new FlowLayoutPanel
            {
                Name = "PanelScanFields",
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(12)
            };
            right.Controls.Add(_address);
            right.Controls.Add(Label("LabelSheetCode", Strings.Get("Canvass_SheetCode")));
            right.Controls.Add(Box(_code, 280));
            right.Controls.Add(_result);
            // Each of the six buttons sets one fixed result code through SetResult, the same path
            // the digit shortcuts use.
            var results = new FlowLayoutPanel { Name = "PanelScanResults", AutoSize = true, WrapContents = true, Width = 640 };
            results.Controls.Add(ResultButton("ButtonScanTalked", "talked"));
            results.Controls.Add(ResultButton("ButtonScanLeftCard", "left_card"));
            results.Controls.Add(ResultButton("ButtonScanNotHome", "not_home"));
            results.Controls.Add(ResultButton("ButtonScanDoNotReturn", "do_not_return"));
            results.Controls.Add(ResultButton("ButtonScanWantsVisit", "wants_visit"));
            results.Controls.Add(ResultButton("ButtonScanPrayer", "prayer_request"));
            right.Controls.Add(results);
            right.Controls.Add(names);
            right.Controls.Add(Label("LabelDoorPhone", Strings.Get("Canvass_Phone")));
            right.Controls.Add(Box(_phone, 280));
            right.Controls.Add(Label("LabelDoorEmail", Strings.Get("Canvass_Email")));
            right.Controls.Add(Box(_email, 360));
            right.Controls.Add(Label("LabelPeopleInHome", Strings.Get("Canvass_PeopleInHome")));
            right.Controls.Add(Box(_home, 120));
            right.Controls.Add(_church);
            right.Controls.Add(_consent);
            right.Controls.Add(Label("LabelInterests", Strings.Get("Canvass_Interests")));
            right.Controls.Add(Box(_interests, 420));
            right.Controls.Add(Label("LabelVisitNote", Strings.Get("Canvass_Note")));
            _note.Width = 520;
            _note.Height = 64;
            right.Controls.Add(_note);
            right.Controls.Add(Label("LabelPrayerRequest", Strings.Get("Canvass_PrayerLine")));
            right.Controls.Add(Box(_prayer, 420));
            right.Controls.Add(_confirm);

            _status.Name = "LabelScanStatus";
            _status.Dock = DockStyle.Bottom;
            _status.Height = 48;
            _status.Padding = new Padding(16, 8, 16, 8);
            _status.Text = Strings.Get("Canvass_ScanNeedConfirm");

            // WinForms docks the last added control first, so header, bottom bar, status line and
            // left list claim their edges and the Fill panel added first takes only the space
            // left.
            Controls.Add(right);
            Controls.Add(left);
            Controls.Add(_status);
            Controls.Add(bottom);
            Controls.Add(header);
            // Attached after every control is in place so the tooltips set above are all hooked
            // up.
            PrineZo.UI.LorleVelToolTips.Attach(this);
            KeyDown += OnKey;
            // Loads the batch into the list and shows its first door, if any.
            FillList();
        }

        private void OnKey(object sender, KeyEventArgs e)
        {
            // Digits typed into phone, count or other text fields must stay as text, so shortcuts
            // work only when no TextBox has focus.
            if (ActiveControl is TextBox) return;
            int shown;
            switch (e.KeyCode)
            {
                // Keys 1 to 6, on the top row or the number pad, map to positions 0 to 5; pressing
                // 3 selects MarkOrder[2].
                case Keys.D1: case Keys.NumPad1: shown = 0; break;
                case Keys.D2: case Keys.NumPad2: shown = 1; break;
                case Keys.D3: case Keys.NumPad3: shown = 2; break;
                case Keys.D4: case Keys.NumPad4: shown = 3; break;
                case Keys.D5: case Keys.NumPad5: shown = 4; break;
                case Keys.D6: case Keys.NumPad6: shown = 5; break;
                default: shown = -1; break;
            }
            // Unmapped keys and positions past the end of MarkOrder are ignored and the key is
            // left unhandled.
            if (shown < 0 || shown >= CanvassSheetPlan.MarkOrder.Length) return;
            SetResult(CanvassSheetPlan.MarkOrder[shown]);
            // Marks the key as used so it is not passed on to the focused control.
            e.Handled = true;
        }

        private void SetResult(string code)
        {
            _resultCode = code;
            _result.Text = CanvassResults.Label(code);
            // Flushing right away writes the new result into the shown door, and the refresh then
            // updates that door's list text, which includes the result label.
            FlushShown();
            RefreshShownItem();
        }

        private void OnSelected()
        {
            if (_filling) return;
            // Must run before _shown changes so the edits land in the door that was being shown,
            // not the newly selected one.
            FlushShown();
            _shown = _list.SelectedIndex;
            ShowDoor();
        }

        private void ShowDoor()
        {
            // With no selection the controls keep their previous values.
            if (!(_list.SelectedItem is DoorItem item)) return;
            _filling = true;
            var door = item.Door;
            var sheet = item.Sheet;
            _code.Text = sheet.Code;
            // A door with an empty address is shown as unmatched.
            _address.Text = door.Address.Length > 0 ? door.Address : Strings.Get("Canvass_ScanUnmatched");
            _resultCode = door.Result ?? string.Empty;
            // A door without a result shows the key hint instead of a label.
            _result.Text = _resultCode.Length == 0 ? Strings.Get("Canvass_KeyHint") : CanvassResults.Label(_resultCode);
            _people.FirstName = door.First ?? string.Empty;
            _people.LastName = door.Last ?? string.Empty;
            // Keeps the door's chosen person id in the picker, so FlushShown reads it back through
            // PersonId.
            _people.KeepPersonId(door.ChosenPersonId);
            _phone.Text = door.Phone ?? string.Empty;
            _email.Text = door.Email ?? string.Empty;
            _home.Text = door.PeopleInHome ?? string.Empty;
            _interests.Text = door.Interests ?? string.Empty;
            _note.Text = door.Note ?? string.Empty;
            _prayer.Text = door.Prayer ?? string.Empty;
            _church.Checked = door.HasChurchHome;
            _consent.Checked = door.Consent;
            _confirm.Checked = door.Confirmed;
            // The status line depends on whether the door's sheet was matched to a known page.
            _status.Text = sheet.Known ? Strings.Get("Canvass_ScanNeedConfirm") : Strings.Get("Canvass_ScanUnmatched");
            _filling = false;
        }

        private void FlushShown()
        {
            // Does nothing when no door is shown, as when the list is empty and _shown is -1.
            if (_shown < 0 || _shown >= _items.Count) return;
            var item = _items[_shown];
            // The sheet code is written to the door's sheet, so it applies to every door on that
            // sheet.
            item.Sheet.Code = _code.Text ?? string.Empty;
            var door = item.Door;
            // Null texts and codes are stored as empty strings, so the door never holds null for
            // these fields after a flush.
            door.Result = _resultCode ?? string.Empty;
            door.First = _people.FirstName ?? string.Empty;
            door.Last = _people.LastName ?? string.Empty;
            door.ChosenPersonId = _people.PersonId;
            door.Phone = _phone.Text ?? string.Empty;
            door.Email = _email.Text ?? string.Empty;
            door.PeopleInHome = _home.Text ?? string.Empty;
            door.Interests = _interests.Text ?? string.Empty;
            door.Note = _note.Text ?? string.Empty;
            door.Prayer = _prayer.Text ?? string.Empty;
            door.HasChurchHome = _church.Checked;
            door.Consent = _consent.Checked;
            door.Confirmed = _confirm.Checked;
        }

        private async void LookUp()
        {
            // Flushing first puts a freshly typed sheet code into the sheet before it is
            // normalized and looked up.
            if (_busy) return;
            FlushShown();
            if (!(_list.SelectedItem is DoorItem item))
            {
                _status.Text = Strings.Get("Canvass_ScanUnmatched");
                return;
            }
            // A code that normalizes to empty cannot match anything and is reported as unmatched
            // without a lookup.
            string code = CanvassSheetPlan.Normalize(_code.Text);
            if (code.Length == 0)
            {
                _status.Text = Strings.Get("Canvass_ScanUnmatched");
                return;
            }
            _busy = true;
            try
            {
                CanvassSheetPage page = null;
                // The batch catalog is checked first; only outside sample mode does a miss query
                // the database on a thread-pool task, and a page found there is cached under its
                // own Code for later lookups.
                if (_batch.Catalog.TryGetValue(code, out var known)) page = known;
                else if (!_sample)
                {
                    page = await System.Threading.Tasks.Task.Run(() => CanvassDatabase.Instance.FindSheet(code));
                    if (page != null) _batch.Catalog[page.Code] = page;
                }
                // The form may have been closed during the await, so no control is touched after
                // that.
                if (IsDisposed) return;
                if (page == null)
                {
                    // Marks the sheet unmatched, which ShowDoor reports through the status line.
                    item.Sheet.Known = false;
                    _status.Text = Strings.Get("Canvass_ScanUnmatched");
                    return;
                }
                CanvassScanMatch.Apply(item.Sheet, page);
                // Rebuilds the list from the batch so it shows the sheet as Apply left it; the
                // selection returns to the first door.
                FillList();
                _status.Text = Strings.Get("Canvass_ScanMatched");
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as unmatched, and the status is set only if the
                // form still exists.
                SimpleFileLogger.LogWarning("A scanned walk sheet code could not be matched.", ex);
                if (!IsDisposed) _status.Text = Strings.Get("Canvass_ScanUnmatched");
            }
            finally { _busy = false; }
        }

        private async void SaveConfirmed()
        {
            if (_busy) return;
            FlushShown();
            // Only doors chosen by CanvassScanSave.Ready are saved; with none, the user is asked
            // to confirm doors.
            var ready = CanvassScanSave.Ready(_batch.Sheets);
            if (ready.Count == 0)
            {
                _status.Text = Strings.Get("Canvass_ScanNeedConfirm");
                return;
            }
            var user = UserContext.Current;
            // With no current user the actor id is 0 and the name empty.
            int actorId = user?.PersonId ?? 0;
            string actorName = user?.Username ?? string.Empty;
            _busy = true;
            try
            {
                // Doors are handled one at a time, preview then commit; the loop stops at the
                // first cancel, preview error or failed commit, so earlier doors stay committed
                // with Confirmed cleared and later ones are untouched.
                foreach (var door in ready)
                {
                    var input = Input(door, actorId, actorName);
                    var preview = await System.Threading.Tasks.Task.Run(() => CanvassFollowUpApp.Preview(input));
                    if (IsDisposed) return;
                    if (preview.NeedsChoice)
                    {
                        // On a cancel the save stops. UseExisting stores the picked person's id
                        // with ForceNew false; any other choice stores 0 with ForceNew true, and
                        // both mark the choice resolved.
                        var pick = PersonNameChoice.Ask(this, preview.People);
                        if (pick.Decision == PersonNameDecision.Cancel)
                        {
                            _status.Text = Strings.Get("Canvass_ChoosePerson");
                            return;
                        }
                        if (pick.Decision == PersonNameDecision.UseExisting) { door.ChosenPersonId = pick.Person.PersonId; door.ForceNew = false; }
                        else { door.ChosenPersonId = 0; door.ForceNew = true; }
                        door.ChoiceResolved = true;
                        // The input is rebuilt so the commit sees the person choice just made.
                        input = Input(door, actorId, actorName);
                    }
                    else if (!string.IsNullOrEmpty(preview.MessageKey) && !preview.Ok)
                    {
                        _status.Text = Strings.Get(preview.MessageKey);
                        return;
                    }
                    var outcome = await System.Threading.Tasks.Task.Run(() => CanvassFollowUpApp.Commit(input));
                    if (IsDisposed) return;
                    if (!outcome.Ok)
                    {
                        // A failed commit without its own message key falls back to the
                        // load-failed text.
                        _status.Text = Strings.Get(string.IsNullOrEmpty(outcome.MessageKey) ? "Canvass_LoadFailed" : outcome.MessageKey);
                        return;
                    }
                    // Clears the confirm flag on each committed door, which ShowDoor then
                    // reflects.
                    door.Confirmed = false;
                }
                // Reloads the controls from the selected door so they show the cleared confirm
                // flag, and the refresh updates its list text.
                ShowDoor();
                _status.Text = Strings.Get("Canvass_ScanSaved");
                RefreshShownItem();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A confirmed canvass door could not be saved.", ex);
                if (!IsDisposed) _status.Text = Strings.Get("Canvass_LoadFailed");
            }
            finally
            {
                // Cleared on every exit path, including early returns and exceptions, so the
                // buttons work again.
                _busy = false;
                // The confirm toggle follows the shown door, which the loop may have committed.
                if (!IsDisposed && _shown >= 0 && _shown < _items.Count) _confirm.Checked = _items[_shown].Door.Confirmed;
            }
        }

        /// <summary>
        /// Maps a review door to a commit input, turning null text fields into empty strings and
        /// adding the sample flag and acting user.
        /// </summary>
        private CanvassDoorInput Input(CanvassReviewDoor door, int actorId, string actorName) => new CanvassDoorInput
        {
            Sample = _sample,
            Result = door.Result ?? string.Empty,
            StopId = door.StopId,
            TeamId = door.TeamId,
            ClassId = door.ClassId,
            GroupId = door.GroupId,
            AreaId = door.AreaId,
            Address = door.Address ?? string.Empty,
            DoNotReturn = door.DoNotReturn,
            ActorPersonId = actorId,
            ActorName = actorName,
            ChosenPersonId = door.ChosenPersonId,
            ForceNew = door.ForceNew,
            ChoiceResolved = door.ChoiceResolved,
            FirstName = door.First ?? string.Empty,
            LastName = door.Last ?? string.Empty,
            Phone = door.Phone ?? string.Empty,
            Email = door.Email ?? string.Empty,
            PeopleInHomeText = door.PeopleInHome ?? string.Empty,
            Interests = door.Interests ?? string.Empty,
            Note = door.Note ?? string.Empty,
            Prayer = door.Prayer ?? string.Empty,
            HasChurchHome = door.HasChurchHome,
            ConsentToContact = door.Consent
        };

        /// <summary>
        /// Rebuilds _items and the list together, sheet by sheet and door by door. It does not
        /// flush, so callers flush before calling it, and with _filling raised, selecting index 0
        /// does not trigger OnSelected, so ShowDoor is called explicitly.
        /// </summary>
        private void FillList()
        {
            _filling = true;
            _items.Clear();
            _list.Items.Clear();
            foreach (var sheet in _batch.Sheets)
                foreach (var door in sheet.Doors)
                {
                    var item = new DoorItem(sheet, door);
                    _items.Add(item);
                    _list.Items.Add(item);
                }
            // An empty batch leaves _shown at -1, so FlushShown and RefreshShownItem do nothing.
            if (_list.Items.Count > 0) { _list.SelectedIndex = 0; _shown = 0; }
            else _shown = -1;
            _filling = false;
            ShowDoor();
        }

        private void RefreshShownItem()
        {
            // Assigning the same DoorItem back to its list slot makes the ListBox redraw that
            // entry from ToString, and the selection is set again afterwards; _filling keeps both
            // steps from flushing or reloading.
            if (_shown < 0 || _shown >= _list.Items.Count) return;
            _filling = true;
            _list.Items[_shown] = _items[_shown];
            _list.SelectedIndex = _shown;
            _filling = false;
        }

        private RockPillButton ResultButton(string name, string code)
        {
            // The button text is the result's label, and every result button shares the key-hint
            // tooltip.
            var button = Pill(name, CanvassResults.Label(code), "Canvass_KeyHint", (_, _) => SetResult(code));
            button.Width = 180;
            button.Height = 40;
            button.Margin = new Padding(0, 0, 8, 8);
            return button;
        }

        private static Label Label(string name, string text) => new Label
        {
            Name = name,
            Text = text,
            AutoSize = true,
            Margin = new Padding(0, 8, 0, 2),
            ForeColor = RockTheme.Label
        };

        /// <summary>
        /// Sets the width and font on the passed box and returns that same box, so it can be added
        /// inline.
        /// </summary>
        private static TextBox Box(TextBox box, int width)
        {
            box.Width = width;
            box.Font = new System.Drawing.Font("Segoe UI", 12F);
            return box;
        }

        /// <summary>
        /// Creates a light, centered pill button, wires its click handler and sets its tooltip key.
        /// </summary>
        private static RockPillButton Pill(string name, string text, string tip, EventHandler click)
        {
            var button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                Font = new System.Drawing.Font("Segoe UI Semibold", 12F)
            };
            button.Click += click;
            PrineZo.UI.LorleVelToolTips.Set(button, tip, false);
            return button;
        }

        /// <summary>
        /// Pairs a door with its sheet so FlushShown can write the sheet code as well as the door
        /// fields; ToString supplies the list text.
        /// </summary>
        private sealed class DoorItem
        {
            public DoorItem(CanvassReviewSheet sheet, CanvassReviewDoor door)
            {
                Sheet = sheet;
                Door = door;
            }

            public CanvassReviewSheet Sheet { get; }
            public CanvassReviewDoor Door { get; }

            public override string ToString()
            {
                // A blank address shows the unmatched text, otherwise the trimmed address; the
                // result label is appended after a dash only when it is non-empty, as in "12 Oak
                // St — " followed by the label.
                string address = string.IsNullOrWhiteSpace(Door.Address) ? Strings.Get("Canvass_ScanUnmatched") : Door.Address.Trim();
                string result = CanvassResults.Label(Door.Result);
                return result.Length == 0 ? address : address + " — " + result;
            }
        }
    }
}
