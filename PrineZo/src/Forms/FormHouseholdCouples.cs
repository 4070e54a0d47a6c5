/*
 * Shows a family's couples from PrineZoDatabase in a list and edits one couple at a time in the
 * controls below it. Picking a row loads its spouses, anniversary date and calendar flag into the
 * editors through LoadSelected. Save builds a Couple from the editors and reloads the list, and
 * Remove deletes the couple being edited. _editingId ties the editors to a list row, with 0
 * meaning a new couple. The spouse pickers start with household members split by gender letter;
 * people from other families are appended when a couple or a type-ahead pick refers to them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>List a family's wedding anniversaries, with Add / Edit / Remove. Each spouse is
    /// picked from this household or found by typing any person's name, which brings in a member
    /// of another family.</summary>
    public sealed class FormHouseholdCouples : Form
    {
        private readonly int _familyId;
        /// <summary>
        /// Read once in the constructor and used only by FillPickers, so household changes made
        /// while the dialog is open do not show up in the pickers.
        /// </summary>
        private readonly List<PeopleDatabase.Person> _householdPeople;
        private readonly ListBox _couples;
        private readonly ComboBox _husband, _wife;
        private readonly TextBox _husbandSearch, _wifeSearch;
        private readonly PersonTypeAhead _husbandAhead, _wifeAhead;
        private readonly Label _husbandNote, _wifeNote;
        private readonly DateTimePicker _date;
        /// <summary>
        /// True while the editor treats the anniversary as month-and-day only. LoadSelected and the
        /// ValueChanged handler set it, StartNew clears it, and ReadCoupleDate reads it to decide
        /// whether a year is saved.
        /// </summary>
        private bool _coupleYearUnknown;
        /// <summary>
        /// Set only while LoadSelected assigns Checked and Value, so the ValueChanged handler
        /// cannot overwrite the flag and format that LoadSelected chooses itself.
        /// </summary>
        private bool _ignoreCoupleDate;
        private readonly CheckBox _showOnCalendar;
        private readonly Label _status;
        private int _editingId; // 0 = adding
        /// <summary>
        /// Parallel to the list box rows: row i shows _loaded[i]. When no couples exist, the single
        /// placeholder row has no entry here, and LoadSelected's bounds check skips it.
        /// </summary>
        private List<PrineZoDatabase.Couple> _loaded = new List<PrineZoDatabase.Couple>();

        public FormHouseholdCouples(int familyId, string householdName)
        {
            _familyId = familyId;
            _householdPeople = PeopleDatabase.Instance.GetPeopleByFamilyId(familyId);
            Text = string.Format(Strings.Get("Couples_Title"), householdName ?? string.Empty);
            Font = new Font("Segoe UI", 14F);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(1000, 700);

            Controls.Add(MakeLabel("Couples_LabelList", new Point(16, 12)));
            _couples = new ListBox { Bounds = new Rectangle(16, 44, 968, 150), IntegralHeight = false };
            PrineZo.UI.LorleVelToolTips.Set(_couples, "Couples_List_Tip");
            _couples.SelectedIndexChanged += (s, e) => LoadSelected();
            Controls.Add(_couples);

            // Husband
            Controls.Add(MakeLabel("Couples_LabelHusband", new Point(16, 210)));
            _husband = MakePicker(new Rectangle(16, 242, 470, 36), "Couples_Husband_Tip");
            Controls.Add(MakeLabel("Couples_LabelSearchOther", new Point(16, 284)));
            _husbandSearch = new TextBox { Bounds = new Rectangle(16, 314, 470, 36) };
            PrineZo.UI.LorleVelToolTips.Set(_husbandSearch, "Couples_SearchHusband_Tip");
            _husbandNote = new Label { Bounds = new Rectangle(16, 354, 470, 28), ForeColor = Color.DimGray };
            PrineZo.UI.LorleVelToolTips.Set(_husbandNote, "Couples_OtherHousehold_Tip");

            // Wife
            Controls.Add(MakeLabel("Couples_LabelWife", new Point(514, 210)));
            _wife = MakePicker(new Rectangle(514, 242, 470, 36), "Couples_Wife_Tip");
            Controls.Add(MakeLabel("Couples_LabelSearchOther", new Point(514, 284)));
            _wifeSearch = new TextBox { Bounds = new Rectangle(514, 314, 470, 36) };
            PrineZo.UI.LorleVelToolTips.Set(_wifeSearch, "Couples_SearchWife_Tip");
            _wifeNote = new Label { Bounds = new Rectangle(514, 354, 470, 28), ForeColor = Color.DimGray };
            PrineZo.UI.LorleVelToolTips.Set(_wifeNote, "Couples_OtherHousehold_Tip");
            Controls.AddRange(new Control[] { _husbandSearch, _husbandNote, _wifeSearch, _wifeNote });

            Controls.Add(MakeLabel("Couples_LabelDate", new Point(16, 394)));
            _date = new DateTimePicker
            {
                Bounds = new Rectangle(16, 426, 260, 36),
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "MM/dd/yyyy",
                ShowCheckBox = true,
                Checked = false
            };
            PrineZo.UI.LorleVelToolTips.Set(_date, "Couples_Date_Tip");
            Controls.Add(_date);

            // While the year is unknown and the date stays in year 2000, it remains month-and-day only.
            _date.ValueChanged += (_, _) =>
            {
                if (_ignoreCoupleDate) return;
                if (_coupleYearUnknown)
                {
                    // Year 2000 is the placeholder year that LoadSelected uses for unknown-year
                    // dates. As long as the user changes only the month or day, the year stays
                    // 2000 and the short format is kept. For example, stored June 5 with no year
                    // shows as 2000-06-05 "June 5"; changing the year to 2015 falls through, and
                    // the flag is recomputed from CalendarDay.YearKnown.
                    if (_date.Value.Year == 2000) { _date.CustomFormat = "MMMM d"; return; }
                }
                _coupleYearUnknown = !CalendarDay.YearKnown(_date.Value);
                _date.CustomFormat = _coupleYearUnknown ? "MMMM d" : "MM/dd/yyyy";
            };

            _showOnCalendar = new CheckBox { Text = Strings.Get("Couples_ShowOnCalendar"), Bounds = new Rectangle(300, 426, 400, 36), Checked = true };
            PrineZo.UI.LorleVelToolTips.Set(_showOnCalendar, "Couples_ShowOnCalendar_Tip");
            Controls.Add(_showOnCalendar);

            _status = new Label { Bounds = new Rectangle(16, 476, 968, 60), ForeColor = Color.DarkRed };
            PrineZo.UI.LorleVelToolTips.Set(_status, "Couples_Status_Tip");
            Controls.Add(_status);

            Controls.Add(MakeButton("Couples_ButtonAdd", new Rectangle(16, 560, 230, 52), false, (s, e) => StartNew()));
            Controls.Add(MakeButton("Couples_ButtonSave", new Rectangle(262, 560, 230, 52), false, (s, e) => SaveCouple()));
            Controls.Add(MakeButton("Couples_ButtonRemove", new Rectangle(508, 560, 230, 52), true, (s, e) => RemoveCouple()));
            Controls.Add(MakeButton("Couples_ButtonClose", new Rectangle(754, 560, 230, 52), false, (s, e) => Close()));

            // The filters match FillPickers: only people whose gender letter is "F" are kept out
            // of the husband search and only "M" out of the wife search, so people with any other
            // letter appear in both.
            _husbandAhead = new PersonTypeAhead(_husbandSearch, this) { Filter = p => PrineZoDatabase.GenderLetter(p.Gender) != "F" };
            _wifeAhead = new PersonTypeAhead(_wifeSearch, this) { Filter = p => PrineZoDatabase.GenderLetter(p.Gender) != "M" };
            // A pick from either search box goes into its combo box through SelectPerson, which
            // appends the person when they belong to another family.
            _husbandAhead.Picked += (s, e) => UsePicked(_husbandAhead, _husband, _husbandSearch);
            _wifeAhead.Picked += (s, e) => UsePicked(_wifeAhead, _wife, _wifeSearch);
            _husband.SelectedIndexChanged += (s, e) => ShowNote(_husband, _husbandNote);
            _wife.SelectedIndexChanged += (s, e) => ShowNote(_wife, _wifeNote);
            // Both type-ahead helpers are disposed when the form closes.
            FormClosed += (s, e) => { _husbandAhead.Dispose(); _wifeAhead.Dispose(); };

            // The pickers must be filled before ReloadCouples, because selecting the first row
            // raises LoadSelected, and SelectPerson looks for the spouses among the picker items.
            FillPickers();
            ReloadCouples(0);
        }

        private static Label MakeLabel(string key, Point at)
        {
            var label = new Label { Text = Strings.Get(key), Location = at, AutoSize = true };
            PrineZo.UI.LorleVelToolTips.Set(label, key + "_Tip");
            return label;
        }

        /// <summary>
        /// Unlike MakeLabel and the search boxes, this helper adds the combo box to Controls
        /// itself.
        /// </summary>
        private ComboBox MakePicker(Rectangle bounds, string tipKey)
        {
            var box = new ComboBox { Bounds = bounds, DropDownStyle = ComboBoxStyle.DropDownList };
            PrineZo.UI.LorleVelToolTips.Set(box, tipKey);
            Controls.Add(box);
            return box;
        }

        private static PrineZo.UI.RockPillButton MakeButton(string key, Rectangle bounds, bool danger, EventHandler click)
        {
            var button = new PrineZo.UI.RockPillButton
            {
                Text = Strings.Get(key),
                Bounds = bounds,
                Font = new Font("Segoe UI Semibold", 14F),
                CenterText = true,
                IsLight = !danger,
                IsDanger = danger,
                ForeColor = danger ? PrineZo.UI.RockTheme.Danger : PrineZo.UI.RockTheme.Header
            };
            PrineZo.UI.LorleVelToolTips.Set(button, key + "_Tip");
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Item type for the spouse combo boxes; ToString supplies the shown text, for example
        /// first "Ann" with an empty last name shows as "Ann".
        /// </summary>
        private sealed class PersonChoice
        {
            public PersonChoice(PeopleDatabase.Person person, string householdName)
            {
                Person = person;
                HouseholdName = householdName ?? string.Empty;
            }
            public PeopleDatabase.Person Person { get; }
            public string HouseholdName { get; }
            public override string ToString() => (Person.FirstName + " " + Person.LastName).Trim();
        }

        /// <summary>
        /// Rebuilds both pickers from the household list; a person whose gender letter is neither
        /// "F" nor "M" goes into both.
        /// </summary>
        private void FillPickers()
        {
            _husband.Items.Clear();
            _wife.Items.Clear();
            foreach (var p in _householdPeople)
            {
                var gender = PrineZoDatabase.GenderLetter(p.Gender);
                if (gender != "F") _husband.Items.Add(new PersonChoice(p, string.Empty));
                if (gender != "M") _wife.Items.Add(new PersonChoice(p, string.Empty));
            }
        }

        /// <summary>
        /// Replaces _loaded and the list rows with the family's couples from the database, then
        /// selects the row whose Id is selectId. Setting SelectedIndex raises LoadSelected, which
        /// fills the editors. With no couples, a placeholder row is shown and the editors are reset
        /// for a new entry.
        /// </summary>
        private void ReloadCouples(int selectId)
        {
            _loaded = PrineZoDatabase.Instance.GetCouplesForFamily(_familyId);
            _couples.Items.Clear();
            foreach (var couple in _loaded) _couples.Items.Add(Describe(couple));
            if (_loaded.Count == 0)
            {
                _couples.Items.Add(Strings.Get("Couples_None"));
                StartNew();
                return;
            }
            // FindIndex returns -1 when no couple has that id, and Max turns that into 0. So
            // ReloadCouples(0) or an id with no row selects the first couple.
            int index = Math.Max(0, _loaded.FindIndex(c => c.Id == selectId));
            _couples.SelectedIndex = index;
        }

        private string Describe(PrineZoDatabase.Couple couple)
        {
            string husband = couple.HusbandFirstName.Length > 0 ? couple.HusbandFirstName : Strings.Get("Couples_NotChosen");
            string wife = couple.WifeFirstName.Length > 0 ? couple.WifeFirstName : Strings.Get("Couples_NotChosen");
            string when = couple.AnniversaryDate.HasValue
                ? PrineZoDatabase.AnniversaryText(couple.AnniversaryDate.Value)
                : Strings.Get("Couples_DateUnknown");
            string shown = couple.IncludeInCalendar ? Strings.Get("Couples_OnCalendar") : Strings.Get("Couples_NotOnCalendar");
            // An empty last name leaves two spaces before the dash, and Replace collapses them.
            // For example "Tom & Ann  — June 5 — …" becomes "Tom & Ann — June 5 — …".
            return $"{husband} & {wife} {couple.LastName} — {when} — {shown}".Replace("  ", " ");
        }

        /// <summary>
        /// Returns early for no selection (-1, as after ClearSelected) or for the placeholder row,
        /// leaving the editors as they are.
        /// </summary>
        private void LoadSelected()
        {
            int index = _couples.SelectedIndex;
            if (index < 0 || index >= _loaded.Count) return;
            var couple = _loaded[index];
            _editingId = couple.Id;
            SelectPerson(_husband, couple.HusbandPersonId);
            SelectPerson(_wife, couple.WifePersonId);
            _ignoreCoupleDate = true;
            try
            {
                _date.Checked = couple.AnniversaryDate.HasValue;
                _coupleYearUnknown = couple.AnniversaryDate.HasValue && !CalendarDay.YearKnown(couple.AnniversaryDate);
                if (couple.AnniversaryDate.HasValue)
                {
                    var d = couple.AnniversaryDate.Value;
                    // An unknown-year date is shown in year 2000, so the picker holds a real date
                    // and the ValueChanged handler keeps the month-and-day format. For example,
                    // March 3 with no year shows as "March 3".
                    _date.Value = _coupleYearUnknown ? new DateTime(2000, d.Month, d.Day) : d;
                }
                _date.CustomFormat = _coupleYearUnknown ? "MMMM d" : "MM/dd/yyyy";
            }
            finally { _ignoreCoupleDate = false; }
            _showOnCalendar.Checked = couple.IncludeInCalendar;
            _status.Text = string.Empty;
        }

        /// <summary>
        /// The selection is cleared first, so a non-positive id, or a person who cannot be found,
        /// leaves the box blank. A person not yet in the items is fetched and appended. Appended
        /// items stay in the box, so the loop finds them next time.
        /// </summary>
        private void SelectPerson(ComboBox box, int personId)
        {
            box.SelectedIndex = -1;
            if (personId <= 0) return;
            for (int i = 0; i < box.Items.Count; i++)
            {
                if (box.Items[i] is PersonChoice choice && choice.Person.PersonId == personId)
                {
                    box.SelectedIndex = i;
                    return;
                }
            }
            var outside = PeopleDatabase.Instance.GetPersonById(personId, false);
            // A result with a non-positive PersonId counts as not found.
            if (outside.PersonId <= 0) return;
            box.Items.Add(new PersonChoice(outside, HouseholdNameOf(outside)));
            box.SelectedIndex = box.Items.Count - 1;
        }

        /// <summary>
        /// Falls back from the stored household name to the last name, then to a generic text;
        /// blank or whitespace-only values are skipped.
        /// </summary>
        private static string HouseholdNameOf(PeopleDatabase.Person person)
        {
            if (!string.IsNullOrWhiteSpace(person.HouseholdName)) return person.HouseholdName;
            if (!string.IsNullOrWhiteSpace(person.LastName)) return person.LastName;
            return Strings.Get("Couples_AnotherHouseholdUnnamed");
        }

        private void UsePicked(PersonTypeAhead ahead, ComboBox box, TextBox search)
        {
            var person = ahead.Selected;
            // Selected is nullable; with nothing picked the combo box is left unchanged.
            if (person == null) return;
            SelectPerson(box, person.Value.PersonId);
            // After the choice moves into the combo box, the type-ahead and its text are cleared,
            // ready for another search.
            ahead.SetPerson(null, string.Empty);
            search.Text = string.Empty;
        }

        private void ShowNote(ComboBox box, Label note)
        {
            // The note appears only for a person from another family, which covers both the
            // appended outside choices and type-ahead picks.
            if (box.SelectedItem is PersonChoice choice && choice.Person.FamilyId != _familyId)
                note.Text = string.Format(Strings.Get("Couples_LivesElsewhere"), HouseholdNameOf(choice.Person));
            else
                note.Text = string.Empty;
        }

        /// <summary>
        /// Returns null when the date box is unchecked. In month-and-day mode with the year still
        /// 2000, only month and day are stored (null year) through CalendarDay.Store. Otherwise a
        /// year that YearKnown accepts keeps the full date, and any other year is stored as month
        /// and day only. For example, "June 5" in year 2000 is saved without a year.
        /// </summary>
        private DateTime? ReadCoupleDate()
        {
            if (!_date.Checked) return null;
            if (_coupleYearUnknown && (_date.Value.Year == 2000 || !CalendarDay.YearKnown(_date.Value)))
                return CalendarDay.Store(_date.Value.Month, _date.Value.Day, null);
            return CalendarDay.YearKnown(_date.Value)
                ? _date.Value.Date
                : CalendarDay.Store(_date.Value.Month, _date.Value.Day, null);
        }

        private void StartNew()
        {
            _editingId = 0;
            // This raises SelectedIndexChanged with index -1, which LoadSelected ignores, so the
            // resets below are not undone.
            _couples.ClearSelected();
            _husband.SelectedIndex = -1;
            _wife.SelectedIndex = -1;
            _date.Checked = false;
            _coupleYearUnknown = false;
            _showOnCalendar.Checked = true;
            _status.Text = Strings.Get("Couples_StartNewHint");
        }

        /// <summary>
        /// Both pickers must hold a PersonChoice before anything is sent. Id is _editingId, so 0
        /// asks for a new couple and any other value updates that row. After a save, the list is
        /// reloaded and selects couple.Id, or the first row if no row has that id.
        /// </summary>
        private void SaveCouple()
        {
            if (!(_husband.SelectedItem is PersonChoice husband) || !(_wife.SelectedItem is PersonChoice wife))
            {
                _status.Text = Strings.Get("Couples_NeedBoth");
                return;
            }
            var couple = new PrineZoDatabase.Couple
            {
                Id = _editingId,
                HusbandPersonId = husband.Person.PersonId,
                WifePersonId = wife.Person.PersonId,
                AnniversaryDate = ReadCoupleDate(),
                IncludeInCalendar = _showOnCalendar.Checked
            };
            // Each rejection reported by the database gets its own message; any other result shows
            // the generic save-failed text.
            switch (PrineZoDatabase.Instance.SaveCouple(couple))
            {
                case PrineZoDatabase.CoupleSaveResult.Saved:
                    ReloadCouples(couple.Id);
                    _status.Text = Strings.Get("Couples_Saved");
                    break;
                case PrineZoDatabase.CoupleSaveResult.SameGender: _status.Text = Strings.Get("Couples_SameGender"); break;
                case PrineZoDatabase.CoupleSaveResult.SamePerson: _status.Text = Strings.Get("Couples_SamePerson"); break;
                case PrineZoDatabase.CoupleSaveResult.AlreadyMarried: _status.Text = Strings.Get("Couples_AlreadyMarried"); break;
                case PrineZoDatabase.CoupleSaveResult.NeedBoth: _status.Text = Strings.Get("Couples_NeedBoth"); break;
                default: _status.Text = Strings.Get("Couples_SaveFailed"); break;
            }
        }

        private void RemoveCouple()
        {
            // Needs a couple that was loaded from the list, because a new, unsaved entry has
            // _editingId 0. The user must then confirm with Yes before anything is removed.
            if (_editingId <= 0) { _status.Text = Strings.Get("Couples_PickToRemove"); return; }
            if (MessageBox.Show(this, Strings.Get("Couples_ConfirmRemove"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                != DialogResult.Yes) return;
            if (PrineZoDatabase.Instance.RemoveLinkedCouple(_editingId))
            {
                // After a removal the first remaining couple is selected, or the editors reset to
                // a new entry when none remain.
                ReloadCouples(0);
                _status.Text = Strings.Get("Couples_Removed");
            }
            else
                _status.Text = Strings.Get("Couples_RemoveFailed");
        }
    }
}
