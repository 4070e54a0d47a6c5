/*
 * Builds and runs two parts of the people form: a member-since date entry and a pick list of
 * existing people. The date entry (a month/day box, a year spinner and a calendar button) is built
 * once, re-flowed into the category row, filled from the ChurchMembers record, checked when read,
 * and written back as an update or a new member row. _memberSinceKnown gates whether edits mark
 * the form dirty, and _activeMemberIds is kept in step after each save so the pick list's member
 * column matches. The pick list appears after a pause in last-name typing or when a household is
 * chosen, searching the loaded directory or else the database. _personPickDismissed keeps a
 * dismissed list from coming back for the same prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Database;
using static PrineZo.Database.ChurchMembers;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormPeople
    {
        // The member-since date widget: a month/day entry and a year, the same
        // pattern as the deceased-date widget.
        private void InstallMemberSince()
        {
            // The panel holds the label, the month/day box, the year spinner and the calendar
            // button; their positions and the panel size are set later by ApplyMemberSinceLayout,
            // not here.
            _memberSincePanel = new Panel
            {
                Name = "PanelMemberSince",
                BackColor = Color.White,
                ForeColor = DeceasedInk,
            };
            Label label = new Label
            {
                Name = "LabelMemberSince",
                Text = Strings.Get("People_MemberSince"),
                Font = new Font("Segoe UI Semibold", 11F, FontStyle.Bold),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                AutoSize = false,
                AutoEllipsis = false,
                UseMnemonic = false,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            _memberSinceMonth = new TextBox
            {
                Name = "TextBoxMemberSinceMonthDay",
                Font = new Font("Segoe UI", 12F),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                PlaceholderText = "M/d",
            };
            LorleVelToolTips.Set(_memberSinceMonth, "People_MemberSinceMonthDay_ToolTip");
            TextBoxMic.Skip(_memberSinceMonth);
            // Every text change goes through NoteMemberSinceEdit, which ignores changes made while
            // _memberSinceKnown is false, so filling the box from code is not taken as an edit.
            _memberSinceMonth.TextChanged += (_, _) => NoteMemberSinceEdit();
            // Values written into this spinner from a stored or picked date are clamped to
            // 1800–2200 first, because setting a NumericUpDown value outside Minimum/Maximum
            // throws.
            _memberSinceYear = new NumericUpDown
            {
                Name = "MemberSinceYear",
                Font = new Font("Segoe UI", 12F),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                Minimum = 1800,
                Maximum = 2200,
                Value = DateTime.Today.Year,
            };
            LorleVelToolTips.Set(_memberSinceYear, "People_MemberSinceYear_ToolTip");
            _memberSinceYear.ValueChanged += (_, _) => NoteMemberSinceEdit();
            RockPillButton pick = new RockPillButton
            {
                Name = "ButtonMemberSincePick",
                Text = string.Empty,
                AccessibleName = Strings.Get("People_MemberSincePick"),
                Icon = Properties.Resources.LucideCalendar,
                Size = new Size(40, 40),
                IsLight = true,
                ForeColor = DeceasedInk,
            };
            pick.SetChromeFace(Color.White);
            LorleVelToolTips.Set(pick, "People_MemberSincePick_ToolTip");
            pick.Click += (_, _) => PickMemberSince();
            _memberSincePanel.Controls.Add(label);
            _memberSincePanel.Controls.Add(_memberSinceMonth);
            _memberSincePanel.Controls.Add(_memberSinceYear);
            _memberSincePanel.Controls.Add(pick);
            // The panel starts in PanelBody; AddMemberSince later adds it to _categoryFlow, which
            // moves it to that parent.
            PanelBody.Controls.Add(_memberSincePanel);
            // Starts blank with the current year, and leaves _memberSinceKnown true so later
            // typing counts as an edit.
            ShowMemberSince(null);
        }

        // Re-flows the already-laid-out category row for the member-since panel.
        private void AddMemberSince(int hostWidth, List<Size> sizes)
        {
            // Does nothing until InstallMemberSince has run and the category row exists.
            if (_memberSincePanel == null || _categoryFlow == null) return;
            int used = 0;
            foreach (Size size in sizes) used += size.Width;
            int wanted = MemberSinceWidth();
            // If the space left on the row fits the wanted width, the panel takes exactly that;
            // otherwise it takes the full host width (at least 160) and so wraps onto its own
            // line. With hostWidth 900 and wanted 318: used 500 leaves 400, so width is 318; used
            // 700 leaves 200, so width is 900.
            int width = Math.Max(0, hostWidth - used) >= wanted ? wanted : Math.Max(160, hostWidth);
            ApplyMemberSinceLayout(width);
            _memberSincePanel.Margin = new Padding(0, 0, 8, 4);
            _categoryFlow.Controls.Add(_memberSincePanel);
            // Appends the panel's outer size, margins included (8 across, 4 down), so the caller's
            // size list also covers this panel.
            sizes.Add(new Size(
                _memberSincePanel.Width + _memberSincePanel.Margin.Horizontal,
                _memberSincePanel.Height + _memberSincePanel.Margin.Vertical));
        }

        /// <summary>
        /// Adds the measured label width to the fixed widths of the other parts. A label measuring
        /// 100 gives 108, and 8+108+6+64+6+72+6+40+8 = 318; the result is never below 280. Only the
        /// first Label in the panel is measured.
        /// </summary>
        private int MemberSinceWidth()
        {
            int label = 108;
            if (_memberSincePanel != null)
                foreach (Control control in _memberSincePanel.Controls)
                    if (control is Label text)
                    {
                        label = TextRenderer.MeasureText(text.Text, text.Font).Width + 8;
                        break;
                    }
            return Math.Max(280, 8 + label + 6 + 64 + 6 + 72 + 6 + 40 + 8);
        }

        /// <summary>
        /// Chooses between one row (label, month/day, year, button side by side) and two rows
        /// (label above the other three), depending on how much width the month/day box would get.
        /// </summary>
        private void ApplyMemberSinceLayout(int width)
        {
            if (_memberSincePanel == null) return;
            const int Pad = 4, Gap = 6, Pick = 40, Drop = 72;
            Label label = null;
            RockPillButton pick = null;
            foreach (Control control in _memberSincePanel.Controls)
            {
                if (control is Label text) label = text;
                else if (control is RockPillButton button) pick = button;
            }
            // The label width is measured from its text plus 8; 100 is used when the panel has no
            // label.
            int labelWidth = label == null ? 100 : TextRenderer.MeasureText(label.Text, label.Font).Width + 8;
            int right = Math.Max(40, width - Pad * 2);
            // Width left for the month/day box. Example: width 318 with a 108 label gives right
            // 310 and available 310-108-72-40-18 = 72.
            int available = right - labelWidth - Drop - Pick - Gap * 3;
            // Below 56 the row would be too tight, so the stacked layout is used. Width 250 gives
            // available 4, so it stacks.
            bool stacked = available < 56;
            if (stacked)
            {
                // The date boxes move under the label on their own line instead
                // of being squeezed small beside it.
                available = Math.Max(48, right - Drop - Pick - 12);
                const int Row = 24;
                label?.SetBounds(Pad, 2, right, 20);
                _memberSinceMonth?.SetBounds(Pad, Row, available, 28);
                _memberSinceYear?.SetBounds(Pad + available + 6, Row, Drop, 28);
                pick?.SetBounds(Pad + available + Drop + 12, Row - 4, Pick, Pick);
                int floor = Math.Max(_memberSinceMonth?.Bottom ?? 0,
                    Math.Max(_memberSinceYear?.Bottom ?? 0, pick?.Bottom ?? 0));
                // The height follows the lowest child plus 6, with 68 as the floor. The button
                // ends at 20+40 = 60, so 66 is raised to 68.
                _memberSincePanel.Size = new Size(width, Math.Max(68, floor + 6));
                return;
            }
            label?.SetBounds(Pad, 8, labelWidth, 40);
            int x = Pad + labelWidth + Gap;
            _memberSinceMonth?.SetBounds(x, 12, available, 32);
            _memberSinceYear?.SetBounds(x + available + Gap, 12, Drop, 32);
            pick?.SetBounds(x + available + Gap + Drop + Gap, 8, Pick, Pick);
            // The one-row panel is fixed at 56 high and grows wider only if the button would end
            // past the given width. In the 318 example the button ends at 314, and 314+4 = 318.
            int needed = (pick?.Right ?? width) + Pad;
            _memberSincePanel.Size = new Size(Math.Max(width, needed), 56);
        }

        /// <summary>
        /// Fills the widget from a stored date, or blanks it for null. Dirty marking is switched
        /// off while the boxes are set and switched back on at the end.
        /// </summary>
        private void ShowMemberSince(DateTime? date)
        {
            _memberSinceKnown = false;
            // DateTime.MinValue and any year-1 value count as no date, and the time of day is
            // dropped; _loadedMemberSince keeps the date that was last shown or saved.
            _loadedMemberSince = date.HasValue && date.Value > DateTime.MinValue && date.Value.Year > 1 ? date.Value.Date : null;
            bool known = _loadedMemberSince.HasValue;
            if (_memberSinceMonth != null)
                _memberSinceMonth.Text = known
                    ? _loadedMemberSince!.Value.ToString("M/d", CultureInfo.CurrentCulture) : string.Empty;
            if (_memberSinceYear != null)
            {
                // With no date the spinner shows the current year; a stored year outside the range
                // is clamped, so 1750 shows as 1800.
                decimal year = known ? _loadedMemberSince!.Value.Year : DateTime.Today.Year;
                _memberSinceYear.Value = Math.Min(_memberSinceYear.Maximum,
                    Math.Max(_memberSinceYear.Minimum, year));
            }
            // Always ends with edits counting. LoadMemberSince may set the flag back to false
            // right after this call.
            _memberSinceKnown = true;
        }

        // Loads the member date for the person on screen.
        private void LoadMemberSince(int personId)
        {
            // Id 0 or below (no saved person), or an active ScreenCheckSession, shows an empty
            // date with no database read.
            if (personId <= 0 || ScreenCheckSession.IsActive)
            {
                ShowMemberSince(null);
                return;
            }
            ChurchMember? member = ChurchMembers.Instance.GetMemberByPersonId(personId);
            if (!member.HasValue)
            {
                _memberSinceKnown = _activeMemberIds == null || !_activeMemberIds.Contains(personId);
                ShowMemberSince(null);
                // ShowMemberSince has just set the flag to true, so it is set again here. A person
                // listed in _activeMemberIds but with no member row gets false, and edits to the
                // empty date then do not make the form dirty.
                _memberSinceKnown = _activeMemberIds == null || !_activeMemberIds.Contains(personId);
                return;
            }
            DateTime date = member.Value.DateBecameMember;
            // A default DateBecameMember is how an empty date is stored, so it loads as no date.
            ShowMemberSince(date == default ? null : date);
        }

        private void ClearMemberSince()
        {
            ShowMemberSince(null);
        }

        // Marks the form dirty when the date is edited.  Filling the widget
        // while it is not settled is not an edit.
        private void NoteMemberSinceEdit()
        {
            // Programmatic fills also set _suppressDirty or clear _memberSinceKnown, and either
            // one stops the dirty mark.
            if (_suppressDirty || !_memberSinceKnown) return;
            _isDirty = true;
        }

        // The date as typed, or no date for an empty entry.  A typed-but-wrong
        // date is reported so nothing saves silently throws it away.
        private bool TryReadMemberSince(out DateTime? date, out string problem)
        {
            date = null;
            problem = string.Empty;
            string monthDay = _memberSinceMonth?.Text ?? string.Empty;
            // A blank or whitespace month/day is a valid empty date whatever the year spinner
            // shows.
            if (monthDay.Trim().Length == 0) return true;
            int year = _memberSinceYear == null ? 0 : (int)_memberSinceYear.Value;
            // Parsing uses TryDeathDate with the chosen year, and its failure becomes the
            // localized invalid-date message; the year is 0 only when there is no spinner.
            if (!TryDeathDate(monthDay, year, out DateTime parsed))
            {
                problem = Strings.Get("People_MemberSinceInvalid");
                return false;
            }
            date = parsed.Date;
            return true;
        }

        // Saves the member date.  Returns false only on a real problem; an
        // untouched empty date is always a success.
        private bool SaveMemberSince(int personId, bool isChurchMember)
        {
            if (personId <= 0) return false;
            // A typed date that does not parse stops the save before the database is touched.
            if (!TryReadMemberSince(out DateTime? date, out string parseProblem)) return false;
            // The person already loaded in the form is used first; the database is read only when
            // that lookup has no positive PersonId. With neither, nothing is saved.
            PeopleDatabase.Person person = FindLoadedPerson(personId);
            if (person.PersonId <= 0) person = PeopleDatabase.Instance.GetPersonById(personId, false);
            if (person.PersonId <= 0) return false;
            ChurchMember? existing = ChurchMembers.Instance.GetMemberByPersonId(personId);
            bool saved;
            // An existing row is written only if the member flag or the date differs; otherwise
            // the save counts as done with no database call.
            if (existing.HasValue)
            {
                ChurchMember row = existing.Value;
                bool dateSame = DatesMatch(row.DateBecameMember, date);
                if (row.IsActive == isChurchMember && dateSame) saved = true;
                else
                {
                    row.IsActive = isChurchMember;
                    // An empty date is stored as default(DateTime), which ShowMemberSince and
                    // DatesMatch both read back as no date.
                    row.DateBecameMember = date ?? default(DateTime);
                    saved = ChurchMembers.Instance.UpdateMember(row);
                }
            }
            else if (!isChurchMember && !date.HasValue) saved = true;
            else
            {
                // A new row is made only when the person is a member or has a date. A non-member
                // with no date needs no row, and that case counts as saved.
                ChurchMember row = new ChurchMember
                {
                    PersonId = person.PersonId,
                    FamilyId = person.FamilyId,
                    IsActive = isChurchMember,
                    DateAdded = DateTime.Now,
                    DateBecameMember = date ?? default(DateTime),
                };
                // AddMember's result above 0 is taken as success.
                saved = ChurchMembers.Instance.AddMember(row) > 0;
            }
            if (saved)
            {
                // After a successful save the in-memory member set follows the new state, so the
                // pick list's member column and LoadMemberSince's check agree without a reload.
                if (_activeMemberIds != null)
                {
                    if (isChurchMember) _activeMemberIds.Add(personId);
                    else _activeMemberIds.Remove(personId);
                }
                _loadedMemberSince = date;
            }
            return saved;
        }

        /// <summary>
        /// Compares by calendar day only, so a stored value with a time of day matches the same day
        /// typed. A default or year-1 stored value is empty and matches only an empty edit; an
        /// empty stored value never matches a typed date.
        /// </summary>
        private static bool DatesMatch(DateTime stored, DateTime? edited)
        {
            bool storedEmpty = stored == default(DateTime) || stored.Year <= 1;
            if (!edited.HasValue) return storedEmpty;
            return !storedEmpty && stored.Date == edited.Value.Date;
        }

        // A calendar sheet for the date.  The month/day boxes stay free-typing;
        // the calendar is for the mouse-minded, and writes the date back into
        // the same two boxes.
        private void PickMemberSince()
        {
            // A small dialog with a calendar and a confirm button; the chosen day is written back
            // into the two boxes.
            if (_memberSinceMonth == null || _memberSinceYear == null) return;
            using (Form owner = new Form
            {
                Name = "FormMemberSince",
                Text = Strings.Get("People_MemberSince"),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(300, 280),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                BackColor = Color.White,
                ForeColor = DeceasedInk,
            })
            {
                MonthCalendar calendar = new MonthCalendar
                {
                    Name = "MemberSinceCalendar",
                    MaxSelectionCount = 1,
                    Location = new Point(12, 12),
                };
                // The calendar opens on the typed date only if it parses; otherwise it keeps its
                // own default.
                if (TryDeathDate(_memberSinceMonth.Text, (int)_memberSinceYear.Value, out DateTime selected))
                    calendar.SetDate(selected);
                LorleVelToolTips.Set(calendar, "People_MemberSinceCalendar_ToolTip");
                RockPillButton use = new RockPillButton
                {
                    Name = "ButtonUseMemberSince",
                    Text = Strings.Get("People_DeathUseDate"),
                    Location = new Point(12, 220),
                    Size = new Size(220, 40),
                    Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
                    CenterText = true,
                    ForeColor = Color.White,
                    DialogResult = DialogResult.OK,
                };
                use.SetChromeFace(Color.FromArgb(29, 78, 216));
                LorleVelToolTips.Set(use, "People_MemberSinceUseDate_ToolTip");
                owner.Controls.Add(calendar);
                owner.Controls.Add(use);
                // Enter confirms, like clicking the button.
                owner.AcceptButton = use;
                // Closing or cancelling leaves the boxes as they were.
                if (OwnedDialog.ShowDialogInFront(this, owner) != DialogResult.OK) return;
                DateTime date = calendar.SelectionStart.Date;
                // Setting the boxes fires their change events, so a picked date marks the form
                // dirty just like typing.
                _memberSinceMonth.Text = date.ToString("M/d", CultureInfo.CurrentCulture);
                _memberSinceYear.Value = Math.Min(_memberSinceYear.Maximum,
                    Math.Max(_memberSinceYear.Minimum, (decimal)date.Year));
            }
        }

        // Installs the person pick list and starts the last-name timer.  The list
        // and its click wiring are built only once.
        private void InstallPersonPick()
        {
            // Later calls return here, so the controls, handlers and timer are never built twice.
            if (_personPickPanel != null) return;
            _personPickPanel = new Panel
            {
                Name = "_personPickPanel",
                Size = new Size(760, 300),
                Visible = false,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = RockTheme.Page,
            };
            LorleVelToolTips.Set(_personPickPanel, "People__personPickPanel_ToolTip");
            _personPickCaption = new Label
            {
                Name = "_personPickCaption",
                AutoSize = false,
                Bounds = new Rectangle(8, 4, 744, 28),
                Font = new Font("Segoe UI Semibold", 12F),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = Strings.Get("People_PersonPick_Caption"),
            };
            LorleVelToolTips.Set(_personPickCaption, "People__personPickCaption_ToolTip");
            _personPickList = new ListView
            {
                Name = "_personPickList",
                Bounds = new Rectangle(8, 34, 744, 200),
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false,
                GridLines = true,
                Font = new Font("Segoe UI", 12F),
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
            };
            _personPickList.Columns.Add(Strings.Get("People_PersonPick_ColumnName"), 230);
            _personPickList.Columns.Add(Strings.Get("People_PersonPick_ColumnHousehold"), 190);
            _personPickList.Columns.Add(Strings.Get("People_PersonPick_ColumnCity"), 150);
            _personPickList.Columns.Add(Strings.Get("People_PersonPick_ColumnAge"), 60);
            _personPickList.Columns.Add(Strings.Get("People_PersonPick_ColumnMember"), 90);
            _personPickList.ShowItemToolTips = true;
            LorleVelToolTips.Set(_personPickList, "People__personPickList_ToolTip");
            // The load button is enabled only while a row is selected; double-click or Enter on a
            // row loads it directly.
            _personPickList.SelectedIndexChanged += (_, _) => ShowPersonPickButtons();
            _personPickList.ItemActivate += (_, _) => LoadPickedPerson();
            _personPickList.KeyDown += PersonPickList_KeyDown;
            _buttonPickLoad = PersonPickButton("_buttonPickLoad",
                new Rectangle(8, 242, 360, 48), Strings.Get("People_PersonPick_LoadButton"));
            _buttonPickLoad.Click += (_, _) => LoadPickedPerson();
            _buttonPickKeepNew = PersonPickButton("_buttonPickKeepNew",
                new Rectangle(392, 242, 360, 48), Strings.Get("People_PersonPick_KeepNewButton"));
            _buttonPickKeepNew.Click += (_, _) => KeepEnteringNewPerson();
            _personPickPanel.Controls.Add(_personPickCaption);
            _personPickPanel.Controls.Add(_personPickList);
            _personPickPanel.Controls.Add(_buttonPickLoad);
            _personPickPanel.Controls.Add(_buttonPickKeepNew);
            PanelBody.Controls.Add(_personPickPanel);
            // The 350 ms timer is the typing pause; each last-name keystroke restarts it, and it
            // stops itself on the first tick, so one search runs per pause.
            _personPickTimer = new System.Windows.Forms.Timer { Interval = 350 };
            _personPickTimer.Tick += (_, _) =>
            {
                _personPickTimer.Stop();
                ShowLastNamePicks();
            };
            // The timer is not a child control, so it is disposed together with the form.
            Disposed += (_, _) => _personPickTimer?.Dispose();
            TextBoxPersonLastName.TextChanged += PersonPickLast_TextChanged;
            if (_householdPick != null)
                _householdPick.SelectedIndexChanged += PersonPickHousehold_SelectedIndexChanged;
            ShowPersonPickButtons();
        }

        private RockPillButton PersonPickButton(string name, Rectangle bounds, string caption)
        {
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Bounds = bounds,
                Text = caption,
                Font = new Font("Segoe UI Semibold", 13F),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
            };
            LorleVelToolTips.Set(button, LorleVelToolTips.Key("FormPeople", name));
            return button;
        }

        // The wait is what keeps the list from hunting names the operator has
        // not finished typing.
        private void PersonPickLast_TextChanged(object? sender, EventArgs e)
        {
            // Changes made while a person is being loaded or dirty marking is suppressed come from
            // code, not typing, and start no search.
            if (_personPickTimer == null || _suppressDirty || _loadingPerson) return;
            _personPickTimer.Stop();
            _personPickTimer.Start();
        }

        private void ShowLastNamePicks()
        {
            // The list is offered only for a person not yet saved (_currentPersonId of 0 or below)
            // and only while the form is open and not loading.
            if (IsDisposed || IsFormClosing || _loadingPerson || _currentPersonId > 0) return;
            string last = (TextBoxPersonLastName.Text ?? string.Empty).Trim();
            // At least two letters of last name are needed, and any first name already typed hides
            // the list, since the operator is then entering a new person.
            if (last.Length < 2 || !string.IsNullOrWhiteSpace(TextBoxPersonFirstName.Text))
            {
                HidePersonPick();
                return;
            }
            // The key ignores case, so after dismissing "sm" the operator gets no list for "SM"
            // either, but typing "smi" makes a new key and shows the list again.
            string key = "L:" + last.ToUpperInvariant();
            if (key == _personPickDismissed) return;
            List<PeopleDatabase.PersonMatchRow> rows = FindPersonPicks(last, 0);
            ShowPersonPick(rows, string.Format(Strings.Get("People_PersonPick_CaptionLast"), last), key);
        }

        // Choosing a household lists every person in it.
        private void PersonPickHousehold_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (_fillingHousehold || _loadingPerson || _suppressDirty || _currentPersonId > 0) return;
            if (!(_householdPick?.SelectedItem is HouseholdChoice choice)) return;
            if (choice.IsNew || choice.FamilyId <= 0)
            {
                HidePersonPick();
                return;
            }
            string key = "H:" + choice.FamilyId.ToString(CultureInfo.InvariantCulture);
            // Choosing a household clears any dismissal, so its members are listed even after a
            // last-name list was turned away.
            _personPickDismissed = string.Empty;
            List<PeopleDatabase.PersonMatchRow> rows = FindPersonPicks(string.Empty, choice.FamilyId);
            ShowPersonPick(rows, string.Format(Strings.Get("People_PersonPick_CaptionHousehold"), choice.Caption), key);
        }

        // With the directory loaded the search runs in memory; otherwise the
        // database is queried.  familyId of 0 is a last-name search; past 0 it
        // lists one household.
        private List<PeopleDatabase.PersonMatchRow> FindPersonPicks(string prefix, int familyId)
        {
            List<PeopleDatabase.PersonMatchRow> rows = new List<PeopleDatabase.PersonMatchRow>();
            // Without the loaded directory and family map, the database search is used with the
            // same limit.
            if (_everyone == null || _everyone.Count == 0 || _familiesById == null)
                return PeopleDatabase.Instance.SearchPeopleByLastOrHousehold(prefix, familyId, PersonPickLimit);
            // People are taken in last-name, then first-name order, and the loop stops once
            // PersonPickLimit rows are found.
            foreach (PeopleDatabase.Person person in _everyone
                .OrderBy(p => p.LastName).ThenBy(p => p.FirstName))
            {
                string household = string.Empty;
                string city = string.Empty;
                if (person.FamilyId > 0 && _familiesById.TryGetValue(person.FamilyId, out FamilyDatabase.Family family))
                {
                    household = family.FamilyName ?? string.Empty;
                    city = family.City ?? string.Empty;
                }
                // A household search matches by family id alone. A last-name search matches when
                // the person's last name or household name starts with the typed text.
                bool match = familyId > 0 ? person.FamilyId == familyId
                    : StartsWithText(person.LastName, prefix) || StartsWithText(household, prefix);
                if (!match) continue;
                rows.Add(new PeopleDatabase.PersonMatchRow(person, household, city));
                if (rows.Count >= PersonPickLimit) break;
            }
            return rows;
        }

        private static bool StartsWithText(string? value, string prefix)
        {
            // An empty prefix never matches, so a last-name search with no text returns no rows;
            // leading spaces in the stored value are ignored and case is ignored.
            return prefix.Length > 0 && !string.IsNullOrEmpty(value)
                && value.Trim().StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase);
        }

        private void ShowPersonPick(List<PeopleDatabase.PersonMatchRow> rows, string caption, string key)
        {
            if (_personPickPanel == null || _personPickList == null || _personPickCaption == null) return;
            // No matches hides any list already shown instead of showing an empty one.
            if (rows.Count == 0)
            {
                HidePersonPick();
                return;
            }
            // BeginUpdate/EndUpdate hold off repainting while rows are replaced; the finally makes
            // sure painting resumes even if a row fails.
            _personPickList.BeginUpdate();
            try
            {
                _personPickList.Items.Clear();
                foreach (PeopleDatabase.PersonMatchRow row in rows)
                {
                    PeopleDatabase.Person person = row.Person;
                    string name = (person.FirstName + " " + person.LastName).Trim();
                    // The item's Tag holds the person id, which LoadPickedPerson reads back.
                    ListViewItem item = new ListViewItem(name) { Tag = person.PersonId };
                    item.SubItems.Add(row.HouseholdName);
                    item.SubItems.Add(row.City);
                    item.SubItems.Add(AgeText(person.BirthDate));
                    item.SubItems.Add(_activeMemberIds != null && _activeMemberIds.Contains(person.PersonId)
                        ? Strings.Get("People_PersonPick_MemberTag") : string.Empty);
                    item.ToolTipText = Strings.Get("People_PersonPick_Row_ToolTip");
                    _personPickList.Items.Add(item);
                }
            }
            finally
            {
                _personPickList.EndUpdate();
            }
            _personPickCaption.Text = caption;
            // The panel's Tag holds the search key so that KeepEnteringNewPerson can record which
            // list was dismissed.
            _personPickPanel.Tag = key;
            PlacePersonPick();
            _personPickPanel.Visible = true;
            _personPickPanel.BringToFront();
            // Hides the matches shown by _contact while this list is up.
            _contact.HideMatches();
            ShowPersonPickButtons();
        }

        // Pinned just under the name boxes, wherever the window currently is.
        private void PlacePersonPick()
        {
            if (_personPickPanel == null) return;
            try
            {
                Control anchor = GroupBoxPersonName;
                // The point 4 pixels below the name group box is changed from its parent's
                // coordinates to screen and then to PanelBody coordinates.
                Point screen = anchor.Parent != null
                    ? anchor.Parent.PointToScreen(new Point(anchor.Left, anchor.Bottom + 4))
                    : anchor.PointToScreen(Point.Empty);
                Point body = PanelBody.PointToClient(screen);
                // Keeps the panel inside the body. With a 900-wide body, a 760-wide panel and the
                // anchor at x 200, x becomes min(200, 140) = 140; a negative result becomes 0. The
                // same applies down the body.
                int width = Math.Max(0, Math.Min(body.X, PanelBody.ClientSize.Width - _personPickPanel.Width));
                int height = Math.Max(0, Math.Min(body.Y, PanelBody.ClientSize.Height - _personPickPanel.Height));
                _personPickPanel.Location = new Point(width, height);
            }
            catch (Exception ex)
            {
                // A failure is logged and the panel stays where it was; it is still shown.
                SimpleFileLogger.LogWarning("The people pick list could not be placed under the names.", ex);
            }
        }

        private void HidePersonPick()
        {
            _personPickTimer?.Stop();
            if (_personPickPanel != null)
                _personPickPanel.Visible = false;
        }

        private void ShowPersonPickButtons()
        {
            if (_buttonPickLoad != null)
                _buttonPickLoad.Enabled = _personPickList != null && _personPickList.SelectedItems.Count > 0;
        }

        private void PersonPickList_KeyDown(object? sender, KeyEventArgs e)
        {
            // Escape acts the same as the keep-new button, and the key press goes no further.
            if (e.KeyCode == Keys.Escape)
            {
                KeepEnteringNewPerson();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        // Dismisses the list for this prefix only and goes back to the name
        // field, so the new person can still be typed.
        private void KeepEnteringNewPerson()
        {
            // The key of the list being hidden is saved, so ShowLastNamePicks will not bring it
            // back for the same text.
            _personPickDismissed = _personPickPanel?.Tag as string ?? string.Empty;
            HidePersonPick();
            // Focus goes to the first-name box while it is empty, otherwise back to the last-name
            // box.
            Control field = string.IsNullOrWhiteSpace(TextBoxPersonFirstName.Text)
                ? TextBoxPersonFirstName : TextBoxPersonLastName;
            _lastFocusedControl = Utilities.Instance.SafeFocus(this, field, _lastFocusedControl);
        }

        // Opens the picked person through the ordinary load path.
        private void LoadPickedPerson()
        {
            if (_personPickList == null || _personPickList.SelectedItems.Count == 0) return;
            object? tag = _personPickList.SelectedItems[0].Tag;
            // Only rows whose Tag is a positive int load anything.
            if (!(tag is int personId) || personId <= 0) return;
            // The operator may keep what was typed; then the list stays open and nothing loads.
            if (!ConfirmReplaceTypedEntry()) return;
            HidePersonPick();
            // The dismissal is cleared so that after this load later searches can show lists
            // again.
            _personPickDismissed = string.Empty;
            LoadPerson(personId);
        }

        // Every box the operator fills in by hand, in tab order.
        private IEnumerable<Control> TypedEntryBoxes()
        {
            // Controls that are null, such as _middleName when it is absent, are skipped.
            foreach (Control control in new Control[]
            {
                TextBoxPersonPreferredName, TextBoxPersonPhone,
                TextBoxPersonEmail, TextBoxPersonStreetAddress, TextBoxPersonAptNum,
                TextBoxPersonCity, TextBoxPersonZipCode, TextBoxPersonComments, _middleName,
            })
                if (control != null) yield return control;
        }

        // A box whose text is not its baseline entry was filled in or changed by
        // hand in the open form, so there is something there to lose.
        private void ResetAutoFillBaseline()
        {
            // With the baseline cleared, no box has a recorded fill value until NoteAutoFilled
            // runs again.
            _autoFillBaseline.Clear();
        }

        /// <summary>
        /// Records each box's current text as its baseline, replacing any earlier one, so text
        /// filled in by code is not taken for typing. Null boxes are skipped.
        /// </summary>
        private void NoteAutoFilled(params Control?[] boxes)
        {
            try
            {
                foreach (Control? control in boxes)
                    if (control != null) _autoFillBaseline[control] = control.Text ?? string.Empty;
            }
            catch (Exception ex)
            {
                // A failure here is logged and not thrown, so the fill that called it still
                // completes.
                SimpleFileLogger.LogWarning("People could not record the details it filled in by itself.", ex);
            }
        }

        private void NoteAllAutoFilled()
        {
            // Records a baseline for every typed-entry box at once, all from their current text.
            NoteAutoFilled(TypedEntryBoxes().ToArray());
        }
    }
}
