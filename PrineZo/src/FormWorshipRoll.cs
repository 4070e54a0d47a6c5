/*
 * Shows one Sunday's worship attendance and lets it be edited. The constructor builds the layout,
 * sets the picker to the latest Sunday, then runs LoadRule and LoadDay. _lines holds the rows for
 * _shownDate. FillList rebuilds the list view from those rows, and each item's Tag points back to
 * its row, so Mark and RemoveSelected change the same objects that SaveSunday and PrintSunday
 * later read. Marks stay in memory until saved, while adding or removing a person goes to the
 * database at once, and _taken decides whether the shown Sunday itself is touched. With _sample
 * set, the form works on fixed in-memory rows and its save actions only show a message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    // Sunday worship attendance: the standing roll is marked present or absent,
    // people are added to it or for one Sunday only, and the form lists who has
    // not been seen for a number of Sundays.
    public class FormWorshipRoll : Form
    {
        /// <summary>
        /// When true, rows come from fixed data in LoadDay, searches look only at _lines, and
        /// SaveSunday and SaveRule refuse to write.
        /// </summary>
        private readonly Boolean _sample;
        /// <summary>
        /// Set around code that assigns _sunday.Value, so that SundayChanged ignores the
        /// ValueChanged events those assignments raise and does not reload or prompt.
        /// </summary>
        private Boolean _loading;
        /// <summary>
        /// True after a mark, or an in-memory sample edit, that has not been saved. SundayChanged
        /// asks about it before leaving the Sunday, and SaveSunday or a move to another Sunday
        /// clears it.
        /// </summary>
        private Boolean _dirty;
        /// <summary>
        /// Whether the shown Sunday has already been saved. LoadDay reads it and SaveSunday sets
        /// it. It decides where a one-Sunday guest is written and whether standing-roll adds and
        /// removals change the shown rows.
        /// </summary>
        private Boolean _taken;
        /// <summary>
        /// The Sunday whose rows are in _lines. It is always a value from RecentSunday, and the
        /// picker is put back to it when leaving the Sunday is cancelled.
        /// </summary>
        private DateTime _shownDate;
        /// <summary>
        /// Range window kept between clicks in ShowPresentCountsForScreenshot_Click, so it can be
        /// brought forward again instead of created anew.
        /// </summary>
        private FormWorshipRange _screenshotRange;

        private readonly DateTimePicker _sunday = new DateTimePicker();
        private readonly Label _status = new Label();
        private readonly ListView _list = new ListView();
        private readonly ListView _notSeen = new ListView();

        private readonly TextBox _search = new TextBox();
        private readonly ListBox _found = new ListBox();
        private readonly TextBox _first = new TextBox();
        private readonly TextBox _last = new TextBox();
        private readonly CheckBox _oneSunday = new CheckBox();

        private readonly CheckBox _ruleOn = new CheckBox();
        private readonly NumericUpDown _sundays = new NumericUpDown();

        /// <summary>
        /// Rows for _shownDate. The same objects sit in the list items' Tag, so edits made through
        /// the list land here.
        /// </summary>
        private readonly List<WorshipRollLine> _lines = new List<WorshipRollLine>();
        /// <summary>
        /// Current search results. FindPeople clears and refills this list, and the same objects
        /// fill _found, whose text comes from PersonPick.ToString.
        /// </summary>
        private readonly List<PersonPick> _picks = new List<PersonPick>();

        public FormWorshipRoll(bool sample)
        {
            _sample = sample;
            Text = Strings.Get("WorshipRoll_Form_Text");
            Name = "FormWorshipRoll";
            ClientSize = new Size(1180, 760);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11f);
            TopMost = true;

            LorleVelToolTips.Set(_sunday, "WorshipRoll_Sunday_ToolTip");
            LorleVelToolTips.Set(_list, "WorshipRoll_List_ToolTip");
            LorleVelToolTips.Set(_notSeen, "WorshipRoll_NotSeen_ToolTip");
            LorleVelToolTips.Set(_search, "WorshipRoll_Search_ToolTip");
            LorleVelToolTips.Set(_found, "WorshipRoll_Found_ToolTip");
            LorleVelToolTips.Set(_first, "WorshipRoll_First_ToolTip");
            LorleVelToolTips.Set(_last, "WorshipRoll_Last_ToolTip");
            LorleVelToolTips.Set(_sundays, "WorshipRoll_Sundays_ToolTip");

            RockHeaderBar header = new RockHeaderBar();
            header.Dock = DockStyle.Top;
            header.Height = 64;
            header.Controls.Add(new Label
            {
                Text = Strings.Get("WorshipRoll_Title"),
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 18f),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 800, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            RockBottomBar bar = new RockBottomBar();
            bar.Dock = DockStyle.Bottom;
            bar.Height = 72;

            RockPillButton help = MakeButton("ButtonHelp",
                Strings.Get("WorshipRoll_Help"),
                "WorshipRoll_Help_ToolTip",
                delegate { ShowHelp(); });
            help.IsDanger = true;
            help.ForeColor = RockTheme.Danger;
            help.Bounds = new Rectangle(16, 12, 120, 48);
            bar.Controls.Add(help);

            RockPillButton keyboard = MakeButton("ButtonShowKeyboard",
                Strings.Get("WorshipRoll_ShowKeyboard"),
                "WorshipRoll_ShowKeyboard_ToolTip",
                delegate { KioskOnScreenKeyboard.ShowAppKeyboard(this); });
            keyboard.Bounds = new Rectangle(860, 12, 160, 48);
            bar.Controls.Add(keyboard);

            RockPillButton close = MakeButton("ButtonClose",
                Strings.Get("WorshipRoll_Close"),
                "WorshipRoll_Close_ToolTip",
                delegate { Close(); });
            close.Bounds = new Rectangle(1036, 12, 120, 48);
            bar.Controls.Add(close);

            // Pressing Escape clicks the close button, which closes the form.
            CancelButton = close;

            Panel body = new Panel();
            body.Dock = DockStyle.Fill;
            body.BackColor = RockTheme.Page;
            body.AutoScroll = true;

            body.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_Sunday"), Bounds = new Rectangle(16, 12, 80, 28) });
            _sunday.Format = DateTimePickerFormat.Short;
            _sunday.Bounds = new Rectangle(100, 8, 160, 32);
            _status.Bounds = new Rectangle(280, 12, 420, 28);
            body.Controls.Add(_sunday);
            body.Controls.Add(_status);

            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.HideSelection = false;
            _list.ShowGroups = true;
            _list.Bounds = new Rectangle(16, 48, 700, 430);
            _list.Columns.Add(Strings.Get("WorshipRoll_ColName"), 340);
            _list.Columns.Add(Strings.Get("WorshipRoll_ColMark"), 140);
            _list.Columns.Add(Strings.Get("WorshipRoll_ColHow"), 180);
            body.Controls.Add(_list);

            RockPillButton present = MakeButton("ButtonMarkPresent",
                Strings.Get("WorshipRoll_MarkPresent"),
                "WorshipRoll_MarkPresent_ToolTip",
                delegate { Mark(true); });
            present.IsPrimary = true;
            present.Bounds = new Rectangle(732, 48, 220, 40);
            body.Controls.Add(present);

            RockPillButton absent = MakeButton("ButtonMarkAbsent",
                Strings.Get("WorshipRoll_MarkAbsent"),
                "WorshipRoll_MarkAbsent_ToolTip",
                delegate { Mark(false); });
            absent.Bounds = new Rectangle(964, 48, 190, 40);
            body.Controls.Add(absent);

            RockPillButton save = MakeButton("ButtonSaveSunday",
                Strings.Get("WorshipRoll_Save"),
                "WorshipRoll_Save_ToolTip",
                delegate { SaveSunday(); });
            save.Bounds = new Rectangle(732, 96, 220, 40);
            body.Controls.Add(save);

            RockPillButton print = MakeButton("ButtonPrintSunday",
                Strings.Get("WorshipRoll_Print"),
                "WorshipRoll_Print_ToolTip",
                delegate { PrintSunday(); });
            print.Bounds = new Rectangle(964, 96, 190, 40);
            body.Controls.Add(print);

            RockPillButton counts = MakeButton("ButtonPresentCounts",
                Strings.Get("WorshipRoll_PresentCounts"),
                "WorshipRoll_PresentCounts_ToolTip",
                delegate { ShowCounts(); });
            counts.Bounds = new Rectangle(732, 144, 220, 40);
            body.Controls.Add(counts);

            RockPillButton remove = MakeButton("ButtonRemoveFromRoll",
                Strings.Get("WorshipRoll_Remove"),
                "WorshipRoll_Remove_ToolTip",
                delegate { RemoveSelected(); });
            remove.Bounds = new Rectangle(964, 144, 190, 40);
            body.Controls.Add(remove);

            body.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_Search"), Bounds = new Rectangle(732, 196, 200, 22) });
            _search.Bounds = new Rectangle(732, 220, 280, 28);

            RockPillButton find = MakeButton("ButtonFind",
                Strings.Get("WorshipRoll_Find"),
                "WorshipRoll_Find_ToolTip",
                delegate { FindPeople(); });
            find.Bounds = new Rectangle(1024, 214, 130, 36);

            _found.Bounds = new Rectangle(732, 256, 422, 72);
            _oneSunday.Text = Strings.Get("WorshipRoll_OneSunday");
            _oneSunday.Bounds = new Rectangle(732, 332, 220, 28);
            LorleVelToolTips.Set(_oneSunday, "WorshipRoll_OneSunday_ToolTip");

            RockPillButton add = MakeButton("ButtonAddPerson",
                Strings.Get("WorshipRoll_AddPerson"),
                "WorshipRoll_AddPerson_ToolTip",
                delegate { AddSelected(); });
            add.Bounds = new Rectangle(732, 364, 200, 40);

            body.Controls.Add(_search);
            body.Controls.Add(find);
            body.Controls.Add(_found);
            body.Controls.Add(_oneSunday);
            body.Controls.Add(add);

            body.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_First"), Bounds = new Rectangle(732, 412, 140, 22) });
            _first.Bounds = new Rectangle(732, 434, 160, 28);
            body.Controls.Add(_first);
            body.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_Last"), Bounds = new Rectangle(904, 412, 140, 22) });
            _last.Bounds = new Rectangle(904, 434, 160, 28);
            body.Controls.Add(_last);

            RockPillButton addNew = MakeButton("ButtonAddNewPerson",
                Strings.Get("WorshipRoll_NewPerson"),
                "WorshipRoll_NewPerson_ToolTip",
                delegate { AddNewPerson(); });
            addNew.Bounds = new Rectangle(732, 470, 332, 40);
            body.Controls.Add(addNew);

            _ruleOn.Text = Strings.Get("WorshipRoll_NotSeenOn");
            _ruleOn.Bounds = new Rectangle(16, 490, 320, 28);
            LorleVelToolTips.Set(_ruleOn, "WorshipRoll_NotSeenOn_ToolTip");
            body.Controls.Add(_ruleOn);
            body.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_Sundays"), Bounds = new Rectangle(340, 492, 90, 24) });
            _sundays.Minimum = 1;
            _sundays.Maximum = 52;
            _sundays.Value = 3;
            _sundays.Bounds = new Rectangle(430, 488, 60, 28);
            body.Controls.Add(_sundays);

            RockPillButton saveRule = MakeButton("ButtonSaveRule",
                Strings.Get("WorshipRoll_SaveRule"),
                "WorshipRoll_SaveRule_ToolTip",
                delegate { SaveRule(); });
            saveRule.Bounds = new Rectangle(500, 484, 200, 36);
            body.Controls.Add(saveRule);

            RockPillButton showNotSeen = MakeButton("ButtonShowNotSeen",
                Strings.Get("WorshipRoll_ShowNotSeen"),
                "WorshipRoll_ShowNotSeen_ToolTip",
                delegate { ShowNotSeen(); });
            showNotSeen.Bounds = new Rectangle(16, 524, 220, 36);
            body.Controls.Add(showNotSeen);
            _notSeen.View = View.Details;
            _notSeen.FullRowSelect = true;
            _notSeen.Bounds = new Rectangle(250, 524, 466, 100);
            _notSeen.Columns.Add(Strings.Get("WorshipRoll_ColName"), 180);
            _notSeen.Columns.Add(Strings.Get("WorshipRoll_ColPhone"), 130);
            _notSeen.Columns.Add(Strings.Get("WorshipRoll_ColEmail"), 140);
            body.Controls.Add(_notSeen);

            if (_sample)
            {
                body.Controls.Add(new Label
                {
                    Text = Strings.Get("WorshipRoll_SampleNote"),
                    Bounds = new Rectangle(16, 630, 700, 40)
                });
            }

            // The body is added first and the header last. WinForms docks the controls from the
            // last one added back to the first, so the header and bottom bar take their edges
            // before the Fill panel takes the rest.
            Controls.Add(body);
            Controls.Add(bar);
            Controls.Add(header);

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The picker starts on the Sunday on or before today. The handler is attached only
            // after the value is set, and LoadDay runs explicitly below, so this first value does
            // not go through SundayChanged.
            _shownDate = RecentSunday(DateTime.Today);
            _loading = true;
            _sunday.Value = _shownDate;
            _loading = false;
            _sunday.ValueChanged += SundayChanged;

            LoadRule();
            LoadDay();
        }

        /// <summary>
        /// Shows a non-modal range window in sample mode. An earlier window is shown again while
        /// CapturePassLanguage.Keep accepts it. Otherwise a new one is made, registered with
        /// CapturePassLanguage.Note and kept in _screenshotRange.
        /// </summary>
        private void ShowPresentCountsForScreenshot_Click(System.Object sender, System.EventArgs e)
        {
            if (_screenshotRange != null && CapturePassLanguage.Keep(_screenshotRange))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotRange);
                _screenshotRange.BringToFront();
                return;
            }
            _screenshotRange = new FormWorshipRange(true);
            CapturePassLanguage.Note(_screenshotRange);
            _screenshotRange.TopMost = true;
            _screenshotRange.StartPosition = FormStartPosition.CenterScreen;
            OwnedDialog.ShowOwnedInFront(this, _screenshotRange);
            _screenshotRange.BringToFront();
        }

        /// <summary>
        /// Snaps any picked day back to its Sunday. For example, picking a Wednesday gives the
        /// Sunday three days earlier. If that is the Sunday already shown, only the picker text is
        /// corrected and nothing reloads.
        /// </summary>
        private void SundayChanged(Object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }
            DateTime picked = RecentSunday(_sunday.Value);
            if (picked.Date == _shownDate.Date)
            {
                if (_sunday.Value.Date != picked.Date)
                {
                    _loading = true;
                    _sunday.Value = picked;
                    _loading = false;
                }
                return;
            }
            // With unsaved marks, "Yes" saves first and stays on the old Sunday if the save fails,
            // and "No" discards the marks. Any other answer keeps the old Sunday. Sample mode
            // skips the prompt, since SaveSunday would refuse anyway.
            if (_dirty && !_sample)
            {
                String answer = PrineZoMain.Instance.PromptForResponse(
                    Text, Strings.Get("WorshipRoll_UnsavedDate"), "Yes", false, string.Empty, "No", false, "", false);
                if (String.Equals(answer, "Yes", StringComparison.OrdinalIgnoreCase))
                {
                    if (!SaveSunday())
                    {
                        _loading = true;
                        _sunday.Value = _shownDate;
                        _loading = false;
                        return;
                    }
                }
                else if (!String.Equals(answer, "No", StringComparison.OrdinalIgnoreCase))
                {
                    _loading = true;
                    _sunday.Value = _shownDate;
                    _loading = false;
                    return;
                }
            }
            // The picker is set to the Sunday itself, and the state is reset before LoadDay
            // replaces the rows.
            _loading = true;
            _sunday.Value = picked;
            _loading = false;
            _shownDate = picked;
            _dirty = false;
            LoadDay();
        }

        /// <summary>
        /// Replaces _lines with the rows for _shownDate and updates the saved/not-saved status.
        /// Sample rows are fixed and count as not taken. Otherwise both the taken flag and the rows
        /// come from the database for that date.
        /// </summary>
        private void LoadDay()
        {
            _lines.Clear();
            if (_sample)
            {
                _taken = false;
                _lines.Add(new WorshipRollLine { PersonId = 1, Name = "Helen Marlowe", FamilyName = "Marlowe", Present = true, How = "member" });
                _lines.Add(new WorshipRollLine { PersonId = 2, Name = "James Marlowe", FamilyName = "Marlowe", Present = false, How = "member" });
                _lines.Add(new WorshipRollLine { PersonId = 3, Name = "Miles Okonkwo", FamilyName = "Okonkwo", Present = true, How = "member" });
                _lines.Add(new WorshipRollLine { PersonId = 4, Name = "Ruth Okonkwo", FamilyName = "Okonkwo", Present = true, OneSundayOnly = true, How = "guest" });
            }
            else
            {
                _taken = PrineZoDatabase.Instance.WorshipRollWasTaken(_shownDate);
                _lines.AddRange(PrineZoDatabase.Instance.LoadWorshipRoll(_shownDate));
            }
            _status.Text = _taken
                ? Strings.Get("WorshipRoll_Saved")
                : Strings.Get("WorshipRoll_NotSaved");
            FillList();
        }

        /// <summary>
        /// Rebuilds the list from _lines between BeginUpdate and EndUpdate, grouping rows by
        /// trimmed family name without regard to case. For example, "Marlowe" and " marlowe " share
        /// one group titled with the first spelling seen. Blank family names go into the no-family
        /// group, and groups appear in the order first met.
        /// </summary>
        private void FillList()
        {
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Groups.Clear();
            String none = Strings.Get("WorshipRoll_NoFamily");
            Dictionary<String, ListViewGroup> groups = new Dictionary<String, ListViewGroup>(StringComparer.OrdinalIgnoreCase);
            foreach (WorshipRollLine line in _lines)
            {
                String family = String.IsNullOrWhiteSpace(line.FamilyName) ? none : line.FamilyName.Trim();
                ListViewGroup group;
                if (!groups.TryGetValue(family, out group))
                {
                    group = new ListViewGroup(family);
                    groups[family] = group;
                    _list.Groups.Add(group);
                }
                ListViewItem item = new ListViewItem(line.Name);
                // Keeping the row in Tag is how Mark and RemoveSelected find the row to change.
                item.Tag = line;
                item.Group = group;
                item.SubItems.Add(line.Present ? Strings.Get("WorshipRoll_PresentWord") : Strings.Get("WorshipRoll_AbsentWord"));
                item.SubItems.Add(HowText(line));
                _list.Items.Add(item);
            }
            _list.EndUpdate();
        }

        /// <summary>
        /// Acts only on the first selected item and changes that row in place, rewriting just its
        /// mark column instead of rebuilding the list. Nothing is written until SaveSunday.
        /// </summary>
        private void Mark(Boolean present)
        {
            if (_list.SelectedItems.Count == 0 || !(_list.SelectedItems[0].Tag is WorshipRollLine line))
            {
                Tell("WorshipRoll_PickPerson");
                return;
            }
            line.Present = present;
            _dirty = true;
            _list.SelectedItems[0].SubItems[1].Text = present
                ? Strings.Get("WorshipRoll_PresentWord")
                : Strings.Get("WorshipRoll_AbsentWord");
        }

        /// <summary>
        /// Writes every row in _lines for _shownDate under the current user's id, which is 0 when
        /// there is no current user. Returns whether it wrote, which SundayChanged uses to decide
        /// whether to leave the Sunday. On failure _dirty stays set, so the marks are still treated
        /// as unsaved.
        /// </summary>
        private Boolean SaveSunday()
        {
            if (_sample)
            {
                Tell("WorshipRoll_SampleSave");
                return false;
            }
            Int32 who = UserContext.Current?.UserId ?? 0;
            if (!PrineZoDatabase.Instance.SaveWorshipRoll(_shownDate, _lines, who))
            {
                Tell("WorshipRoll_SaveFailed");
                return false;
            }
            _dirty = false;
            _taken = true;
            _status.Text = Strings.Get("WorshipRoll_Saved");
            Tell("WorshipRoll_Saved");
            return true;
        }

        private void PrintSunday()
        {
            // The PDF is built from the rows in memory, so marks not yet saved are printed too.
            Byte[] pdf = WorshipRollReports.BuildSundayPdf(_shownDate, _lines);
            SundaySchoolPrint.Offer(this, pdf, Text, "worship-roll.pdf");
        }

        private void ShowCounts()
        {
            // Modal range window in the same sample mode; the using block disposes it once it
            // closes.
            using (FormWorshipRange counts = new FormWorshipRange(_sample))
            {
                OwnedDialog.ShowDialogInFront(this, counts);
            }
        }

        /// <summary>
        /// Refills the pick list. In sample mode it matches names in _lines by case-insensitive
        /// substring, and empty text lists every row. Otherwise the database search is cut to its
        /// first 30 people before PersonIdentity.WithPersonTies builds the labels.
        /// </summary>
        private void FindPeople()
        {
            _found.Items.Clear();
            _picks.Clear();
            String text = _search.Text.Trim();
            if (_sample)
            {
                foreach (WorshipRollLine line in _lines)
                {
                    if (text.Length == 0 || line.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                    {
                        _picks.Add(new PersonPick(line.PersonId, line.Name));
                    }
                }
            }
            else
            {
                List<PeopleDatabase.Person> found = PeopleDatabase.Instance.SearchPeople(text);
                if (found.Count > 30)
                {
                    found = found.GetRange(0, 30);
                }
                foreach (PeopleDatabase.Person person in PersonIdentity.WithPersonTies(found, null))
                {
                    _picks.Add(new PersonPick(person.PersonId, person.ListLabel));
                }
            }
            foreach (PersonPick pick in _picks)
            {
                _found.Items.Add(pick);
            }
        }

        private void AddSelected()
        {
            // Only the person highlighted in the search results is added, under that result's
            // label.
            if (!(_found.SelectedItem is PersonPick pick))
            {
                Tell("WorshipRoll_PickPerson");
                return;
            }
            AddPerson(pick.Id, pick.Label);
        }

        /// <summary>
        /// Both first and last name are required after trimming. The person is then added as the
        /// text "first last".
        /// </summary>
        private void AddNewPerson()
        {
            String first = _first.Text.Trim();
            String last = _last.Text.Trim();
            if (first.Length == 0 || last.Length == 0)
            {
                Tell("WorshipRoll_NeedName");
                return;
            }
            if (_sample)
            {
                // The sample id is one past the highest id in _lines. For example, with ids 1 to 4
                // the new person gets 5, and with no rows it gets 1.
                Int32 next = 1;
                if (_lines.Count > 0)
                {
                    next = _lines.Max(delegate (WorshipRollLine line) { return line.PersonId; }) + 1;
                }
                AddPerson(next, first + " " + last);
                return;
            }
            // An id of 0 or less from the create call is treated as a failure, and nothing is
            // added.
            Int32 personId = PrineZoDatabase.Instance.CreateSundaySchoolGuest(first, last, String.Empty, "");
            if (personId <= 0)
            {
                Tell("WorshipRoll_SaveFailed");
                return;
            }
            AddPerson(personId, first + " " + last);
        }

        /// <summary>
        /// Refuses anyone already in the shown rows. In sample mode the row is only added in
        /// memory: one-Sunday rows start present as guests, and others start absent as extras.
        /// Otherwise the database is written at once, so _dirty is not set on these paths.
        /// </summary>
        private void AddPerson(Int32 personId, String name)
        {
            if (_lines.Any(delegate (WorshipRollLine line) { return line.PersonId == personId; }))
            {
                Tell("WorshipRoll_AlreadyOnRoll");
                return;
            }
            Boolean oneSundayOnly = _oneSunday.Checked;
            if (_sample)
            {
                _lines.Add(new WorshipRollLine { PersonId = personId, Name = name, Present = oneSundayOnly, OneSundayOnly = oneSundayOnly, How = oneSundayOnly ? "guest" : "extra" });
                _dirty = true;
                FillList();
                return;
            }
            // Whether or not one Sunday only is checked, a person already on the standing roll is
            // refused.
            if (!oneSundayOnly && PrineZoDatabase.Instance.IsOnStandingWorshipRoll(personId))
            {
                Tell("WorshipRoll_AlreadyOnRoll");
                return;
            }
            if (oneSundayOnly && PrineZoDatabase.Instance.IsOnStandingWorshipRoll(personId))
            {
                Tell("WorshipRoll_AlreadyOnRoll");
                return;
            }
            // One Sunday only: the guest row is written for the shown Sunday right away,
            // into the saved day when it was already taken.
            if (oneSundayOnly)
            {
                // A Sunday already taken gets the guest inserted into its saved rows. An open
                // Sunday uses the other call, which takes the same date and person.
                Boolean added = _taken
                    ? PrineZoDatabase.Instance.InsertSavedWorshipGuest(_shownDate, personId)
                    : PrineZoDatabase.Instance.AddWorshipSundayGuest(_shownDate, personId);
                if (!added)
                {
                    Tell("WorshipRoll_SaveFailed");
                    return;
                }
                // The shown guest row starts present.
                _lines.Add(new WorshipRollLine { PersonId = personId, Name = name, Present = true, OneSundayOnly = true, How = "guest" });
                FillList();
                Tell("WorshipRoll_Added");
                return;
            }
            if (!PrineZoDatabase.Instance.AddWorshipRollPerson(personId))
            {
                Tell("WorshipRoll_SaveFailed");
                return;
            }
            // A Sunday that was already saved is not changed; the person shows up
            // on the roll from the next Sunday on.
            if (_taken)
            {
                Tell("WorshipRoll_AddedFuture");
                return;
            }
            // On an open Sunday the new standing-roll person appears absent as an extra. Their
            // mark for this Sunday is written only when SaveSunday runs.
            _lines.Add(new WorshipRollLine { PersonId = personId, Name = name, Present = false, How = "extra" });
            FillList();
            Tell("WorshipRoll_Added");
        }

        /// <summary>
        /// Removes the first selected row. In sample mode this happens only in memory. A one-Sunday
        /// guest is deleted for the shown Sunday only. Anyone else is taken off the standing roll,
        /// and the shown row disappears only while the Sunday is not yet taken.
        /// </summary>
        private void RemoveSelected()
        {
            if (_list.SelectedItems.Count == 0 || !(_list.SelectedItems[0].Tag is WorshipRollLine line))
            {
                Tell("WorshipRoll_PickPerson");
                return;
            }
            if (_sample)
            {
                _lines.Remove(line);
                _dirty = true;
                FillList();
                return;
            }
            if (line.OneSundayOnly)
            {
                if (!PrineZoDatabase.Instance.RemoveWorshipSundayGuest(_shownDate, line.PersonId))
                {
                    Tell("WorshipRoll_SaveFailed");
                    return;
                }
                _lines.Remove(line);
                FillList();
                Tell("WorshipRoll_GuestRemoved");
                return;
            }
            if (!PrineZoDatabase.Instance.RemoveFromStandingWorshipRoll(line.PersonId))
            {
                Tell("WorshipRoll_SaveFailed");
                return;
            }
            if (_taken)
            {
                // The saved Sunday keeps their row.
                Tell("WorshipRoll_Removed");
                return;
            }
            // Removing the row from _lines also keeps the person out of the next SaveSunday for
            // this open Sunday.
            _lines.Remove(line);
            FillList();
            Tell("WorshipRoll_RemovedOpen");
        }

        /// <summary>
        /// Loads the follow-up rule into the checkbox and counter. The stored count is brought into
        /// the counter's 1 to 52 range, because setting NumericUpDown.Value outside Minimum and
        /// Maximum throws. For example, 0 becomes 3 and 60 becomes 52.
        /// </summary>
        private void LoadRule()
        {
            if (_sample)
            {
                _ruleOn.Checked = false;
                _sundays.Value = 3;
                return;
            }
            WorshipFollowUpSettings settings = PrineZoDatabase.Instance.ReadWorshipFollowUpSettings();
            _ruleOn.Checked = settings.Enabled;
            Int32 count = settings.SundayCount < 1 ? 3 : settings.SundayCount;
            if (count > 52)
            {
                count = 52;
            }
            _sundays.Value = count;
        }

        /// <summary>
        /// Writes the checkbox state and the Sunday count together. A count below 1 would be stored
        /// as 3.
        /// </summary>
        private void SaveRule()
        {
            if (_sample)
            {
                Tell("WorshipRoll_SampleSave");
                return;
            }
            Int32 count = (Int32)_sundays.Value;
            if (count < 1)
            {
                count = 3;
            }
            if (!PrineZoDatabase.Instance.SaveWorshipFollowUpSettings(_ruleOn.Checked, count))
            {
                Tell("WorshipRoll_SaveFailed");
                return;
            }
            Tell("WorshipRoll_RuleSaved");
        }

        /// <summary>
        /// Clears the not-seen list first, so old rows vanish even when only a message follows.
        /// Outside sample mode, whether the rule is on comes from the saved settings rather than
        /// the checkbox, so a checkbox change has no effect here until SaveRule. Each row shows
        /// name, phone and email.
        /// </summary>
        private void ShowNotSeen()
        {
            _notSeen.Items.Clear();
            if (_sample)
            {
                if (!_ruleOn.Checked)
                {
                    Tell("WorshipRoll_RuleOff");
                    return;
                }
                Tell("WorshipRoll_EmptyNotSeen");
                return;
            }
            WorshipFollowUpSettings settings = PrineZoDatabase.Instance.ReadWorshipFollowUpSettings();
            if (!settings.Enabled)
            {
                Tell("WorshipRoll_RuleOff");
                return;
            }
            List<WorshipRollLine> rows = PrineZoDatabase.Instance.ListWorshipNotSeen();
            if (rows.Count == 0)
            {
                Tell("WorshipRoll_EmptyNotSeen");
                return;
            }
            foreach (WorshipRollLine row in rows)
            {
                ListViewItem item = new ListViewItem(row.Name);
                item.SubItems.Add(row.Phone);
                item.SubItems.Add(row.Email);
                _notSeen.Items.Add(item);
            }
        }

        private void ShowHelp()
        {
            FormGeneralHelp.Show(this, Text, Strings.Get("WorshipRoll_HelpBody"), "Attendance", null, null);
        }

        /// <summary>
        /// All user messages go through here as an information box titled with the form's caption,
        /// with the text looked up by resource key.
        /// </summary>
        private void Tell(String key)
        {
            OwnedDialog.ShowMessage(this, Strings.Get(key), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// A one-Sunday row, or How equal to "guest", shows as a guest, and "extra" shows as an
        /// extra. Any other value, including null, shows as a member. The comparison is ordinal, so
        /// "Guest" with a capital letter counts as a member.
        /// </summary>
        private static String HowText(WorshipRollLine line)
        {
            if (line.OneSundayOnly || String.Equals(line.How, "guest", StringComparison.Ordinal))
            {
                return Strings.Get("WorshipRoll_GuestWord");
            }
            if (String.Equals(line.How, "extra", StringComparison.Ordinal))
            {
                return Strings.Get("WorshipRoll_ExtraWord");
            }
            return Strings.Get("WorshipRoll_MemberWord");
        }

        /// <summary>
        /// Drops the time of day and steps back one day at a time until reaching a Sunday, which
        /// takes at most six steps. A Sunday returns itself and a Saturday goes back six days.
        /// </summary>
        private static DateTime RecentSunday(DateTime day)
        {
            DateTime value = day.Date;
            while (value.DayOfWeek != DayOfWeek.Sunday)
            {
                value = value.AddDays(-1);
            }
            return value;
        }

        /// <summary>
        /// Gives every button the same light pill style, header-coloured text and font, plus its
        /// name, tooltip key and click handler. Callers set Bounds, add the button to a container,
        /// and restyle the danger button.
        /// </summary>
        private static RockPillButton MakeButton(String name, String text, String toolTipKey, EventHandler click)
        {
            RockPillButton button = new RockPillButton();
            button.Name = name;
            button.Text = text;
            button.CenterText = true;
            button.IsLight = true;
            button.ForeColor = RockTheme.Header;
            button.Font = new Font("Segoe UI Semibold", 11f);
            LorleVelToolTips.Set(button, toolTipKey);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// One search result, holding the person id that AddPerson uses and the label shown in the
        /// list box.
        /// </summary>
        private sealed class PersonPick
        {
            public PersonPick(Int32 id, String label)
            {
                Id = id;
                Label = label;
            }

            public Int32 Id { get; }
            public String Label { get; }

            /// <summary>
            /// ListBox shows items by their ToString, so this is what makes the label appear in
            /// _found.
            /// </summary>
            public override String ToString()
            {
                return Label;
            }
        }
    }
}
