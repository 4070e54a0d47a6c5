/*
 * Drives the add-and-edit person panel of the people form. It fills and reads the extra person
 * fields (prefix, middle name, suffix, gender, and a birthday split into a month-day picker plus a
 * separate year box) and ties the person to a household through a combo whose first entry starts a
 * new household. It also decides when Save and the follow-up buttons show. Flags such as
 * _fillingHousehold, _loadingPerson, _applyingGrade and _ignoreBirthYear are raised around changes
 * made in code, so the change handlers skip them. After a save, ButtonAddAnother_Click clears the
 * form but carries the surname, phone and address into it for the next household member. A
 * class-age board suggests classes for the person and their household, and a grade combo follows
 * the birthday until staff pick a grade by hand.
 */
namespace PrineZo.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using PrineZo.Security;
    using static PrineZo.Utilities;

    public partial class FormPeople : Form
    {
        /// <summary>
        /// Joined address fields from CurrentAddressSnapshot; ClearAddPersonFields resets it to
        /// empty so a fresh add has nothing to compare against.
        /// </summary>
        private string _addressSnapshot = string.Empty;
        private bool _moreDetailsOpen = true;
        private readonly Dictionary<Control, int> _stackTops = new Dictionary<Control, int>();
        private readonly List<Control> _tabOrder = new List<Control>();
        private readonly CountryStateSelector _countryStateSelector = new CountryStateSelector();
        private string TextBoxValueOnEntry = string.Empty;
        private List<PeopleDatabase.Person> _everyone = new List<PeopleDatabase.Person>();
        /// <summary>
        /// Values of zero or below mean no saved person is open; every check here tests &gt; 0 or
        /// &lt;= 0, never the exact -1.
        /// </summary>
        private int _currentPersonId = -1;
        private string _loadedPhone = string.Empty;
        // Whether the open person is flagged textable (Do Not Text off).
        private bool _loadedTextable = true;
        // Family of the person being edited (-1 when there is none yet).
        private int _familyId = -1;
        /// <summary>
        /// Told ChooseNew when the new-household entry is picked, and Load with the family id when
        /// another person is added to an existing household.
        /// </summary>
        private readonly HouseholdMove _householdMove = new HouseholdMove();
        private string _pendingHouseholdSurname = string.Empty;

        // One combo: pick a household, or pick the new-household entry to start one.
        private void HouseholdPick_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ShowHouseholdInPick clears and refills the items in code, which raises this event;
            // the flags keep those refills and person loads from being treated as a pick.
            if (_fillingHousehold || _loadingPerson) return;
            var pick = _householdPick?.SelectedItem as HouseholdChoice;
            if (pick == null) return;

            // The new-household entry leaves _familyId at -1 but sets _newHousehold, which
            // HouseholdReady accepts, so Save can enable before the household exists in the
            // database.
            if (pick.IsNew)
            {
                _newHousehold = true;
                _familyId = -1;
                _householdMove.ChooseNew();
                ClearInlineNote();
                CustomControls.PersonEntryChrome.ShowHousehold(_labelHousehold, Strings.AddPerson_NewHousehold);
                HighlightRequired();
                return;
            }

            // An existing household goes through ApplyChosenHousehold, then HighlightRequired
            // recomputes the yellow fields and the Save button.
            _newHousehold = false;
            ApplyChosenHousehold(pick.FamilyId);
            HighlightRequired();
        }

        // Show the 'more details' values of the person that was just opened.
        private void ShowSavedPersonDetails(PeopleDatabase.Person person)
        {
            // An opened person's household comes from their FamilyId, so any pending new-household
            // choice is dropped.
            _newHousehold = false;
            if (_prefixList != null) SelectOrBlank(_prefixList, person.Prefix);
            if (_middleName != null) _middleName.Text = person.MiddleName ?? string.Empty;
            if (_suffixList != null) SelectOrBlank(_suffixList, person.Suffix);
            if (_genderList != null)
            {
                // The database holds the fixed words "Male" or "Female" while the list shows
                // localized text; any other stored value shows as blank. CopyMoreDetails maps back
                // the other way, so the two mappings must stay in step.
                var gender = person.Gender == "Male" ? Strings.AddPerson_Male
                    : person.Gender == "Female" ? Strings.AddPerson_Female : string.Empty;
                SelectOrBlank(_genderList, gender);
            }
            ShowBirthDate(person.BirthDate);
            // Shows the person's household in the pick before the add-another button is refreshed
            // against _familyId.
            ShowHouseholdInPick(person.FamilyId);
            RefreshAddPersonButton();
        }

        // Put the person's household into the pick. A saved person should already show
        // which full family they belong to - nobody should have to retype that to look.
        private void ShowHouseholdInPick(int familyId)
        {
            if (_householdPick == null) return;
            // Raised before Items.Clear, since clearing and selecting fire SelectedIndexChanged;
            // the finally below lowers it even on the early return or an exception.
            _fillingHousehold = true;
            try
            {
                _householdPick.Items.Clear();
                // The new-household entry is always rebuilt at index 0 with family id 0.
                _householdPick.Items.Add(new HouseholdChoice(true, 0, Strings.AddPerson_NewHousehold));

                if (familyId > 0)
                {
                    var household = new FamilyDatabase.Family();
                    // The cached family is used when present; a missing cache, a missing key or a
                    // cached id of zero or below falls back to a database read.
                    if (_familiesById == null || !_familiesById.TryGetValue(familyId, out household)
                        || household.FamilyId <= 0)
                    {
                        household = FamilyDatabase.Instance.GetFamilyById(familyId);
                    }
                    // Only a family found with a positive id is added and selected. If the lookup
                    // fails, the list holds just the new-household entry and nothing is selected
                    // here.
                    if (household.FamilyId > 0)
                    {
                        var existing = new HouseholdChoice(false, household.FamilyId,
                            AddPersonEntry.Caption(household.FamilyName, household.City, household.Address));
                        _householdPick.Items.Add(existing);
                        _householdPick.SelectedItem = existing;
                        return;
                    }
                }
                else
                {
                    // With no family (ClearAddPersonFields passes 0), the selection and text are
                    // blanked so the new-household entry does not look chosen.
                    _householdPick.SelectedIndex = -1;
                    _householdPick.Text = string.Empty;
                }
            }
            finally
            {
                _fillingHousehold = false;
            }
        }

        private void ClearAddPersonFields()
        {
            // Resets every extra field. HighlightRequired runs last so the required colours and
            // Save reflect the blank form; ResetPersonGrade also clears the staff-chosen grade
            // flag.
            _newHousehold = false;
            // A fresh add, not "unchanged from the open person".
            _addressSnapshot = string.Empty;
            if (_middleName != null) _middleName.Text = string.Empty;
            // Index 0 is the same fallback SelectOrBlank uses for an empty value.
            if (_prefixList != null) _prefixList.SelectedIndex = 0;
            if (_suffixList != null) _suffixList.SelectedIndex = 0;
            if (_genderList != null) _genderList.SelectedIndex = 0;
            ShowBirthDate(null);
            ResetPersonGrade();
            ShowHouseholdInPick(0);
            HideAfterSave();
            HighlightRequired();
        }

        // Remembers the address as it stands now, so a later save can tell whether it changed.
        private void NoteAddressSnapshot()
        {
            _addressSnapshot = CurrentAddressSnapshot();
            // Records the current text of the four address boxes as their auto-filled baseline, so
            // ButtonAddAnother_Click can remove entries afterwards.
            NoteAutoFilled(TextBoxPersonStreetAddress, TextBoxPersonAptNum, TextBoxPersonCity, TextBoxPersonZipCode);
        }

        // Only the fields that decide a move, so a change to anything else on the
        // person (a phone call, a comment) never trips the household screen.
        private string CurrentAddressSnapshot()
        {
            // Each part is trimmed, so trailing spaces are not a change. A blank apartment leaves
            // adjacent separators, as in "12 Oak St||Springfield|...". An unselected country
            // becomes an empty part.
            return string.Join("|", new[]
            {
                TextBoxPersonStreetAddress.Text.Trim(),
                TextBoxPersonAptNum.Text.Trim(),
                TextBoxPersonCity.Text.Trim(),
                CountryStateSelector.NormalizeStoredRegion(ComboBoxPersonStateRegion.SelectedItem?.ToString()),
                TextBoxPersonZipCode.Text.Trim(),
                ComboBoxPersonCountry.SelectedItem?.ToString()?.Trim() ?? string.Empty,
            });
        }

        // Save needs a first name, a last name and a household (an existing one or a new one).
        private bool HouseholdReady() => _familyId > 0 || _newHousehold;

        /// <summary>
        /// Missing first name, last name or household turn yellow, the rest white. Save needs both
        /// update permission on "Members" and AddPersonEntry.CanSave; the add-another button is
        /// then re-evaluated.
        /// </summary>
        private void HighlightRequired()
        {
            AddPersonEntry.Missing(TextBoxPersonFirstName.Text, TextBoxPersonLastName.Text, HouseholdReady(),
                out var missingFirst, out var missingLast, out var missingHousehold);
            TextBoxPersonFirstName.BackColor = missingFirst ? Color.LemonChiffon : Color.White;
            TextBoxPersonLastName.BackColor = missingLast ? Color.LemonChiffon : Color.White;
            if (_householdPick != null)
                _householdPick.BackColor = missingHousehold ? Color.LemonChiffon : Color.White;

            bool canEdit = UserContext.CanUpdate("Members");
            ButtonPeopleSave.Enabled = canEdit && AddPersonEntry.CanSave(
                TextBoxPersonFirstName.Text, TextBoxPersonLastName.Text, HouseholdReady());
            RefreshAddPersonButton();
        }
        // Only once someone is actually in a household - a new blank form has nothing
        // yet to add a second person to. Brought to the front so it is not covered.
        private void RefreshAddPersonButton()
        {
            // The button shows only when the form holds an existing household. It is brought to
            // the front so other controls do not cover it, and the bottom bar is re-laid
            // afterwards.
            if (_buttonAddAnother == null) return;
            _buttonAddAnother.Visible = _familyId > 0;
            if (_familyId > 0) _buttonAddAnother.BringToFront();
            ApplyPeopleBottomBar();
        }

        private bool PeopleGenderChosen()
        {
            // Compares against the localized list text, so only the two real choices count as
            // chosen.
            var gender = _genderList?.SelectedItem?.ToString() ?? string.Empty;
            return gender == Strings.AddPerson_Male || gender == Strings.AddPerson_Female;
        }

        private void ClearInlineNote()
        {
            if (_inlineNote == null) return;
            _inlineNote.Text = string.Empty;
            _inlineNote.Visible = false;
        }

        private void ShowInline(string message)
        {
            // HideAfterSave can show the add-another button again, so the check below hides it
            // once more whenever a message is shown. The note and the button never show together,
            // and an empty message hides the note.
            HideAfterSave();
            if (_inlineNote == null) return;
            _inlineNote.Text = message;
            _inlineNote.Visible = message.Length > 0;
            if (_buttonAddAnother != null && message.Length > 0) _buttonAddAnother.Visible = false;
            ApplyPeopleBottomBar();
        }

        private void HideAfterSave()
        {
            // The Done button is hidden, while add-another falls back to the household rule in
            // RefreshAddPersonButton.
            if (_buttonDonePerson != null) _buttonDonePerson.Visible = false;
            RefreshAddPersonButton();
        }

        // After a save, the form doesn't close - it stays open for the same household
        // so the next person can be entered. These buttons say what to do next and
        // give a clear way to finish.
        private void ShowAfterSave(string personName)
        {
            // Shows add-another whether or not _familyId is set, and names it after the saved
            // person for screen readers.
            if (_inlineNote != null) _inlineNote.Visible = false;
            if (_buttonAddAnother != null)
            {
                _buttonAddAnother.Visible = true;
                _buttonAddAnother.AccessibleName = personName;
                _buttonAddAnother.BringToFront();
            }
            if (_buttonDonePerson != null)
            {
                _buttonDonePerson.Visible = true;
                _buttonDonePerson.BringToFront();
            }
            ApplyPeopleBottomBar();
        }
        private void ButtonAddAnother_Click(object sender, EventArgs e)
        {
            // Needs a saved household to add to. The confirm step may save the open person or
            // cancel the whole action.
            if (_familyId <= 0) return;
            if (!ConfirmStartAnotherPerson()) return;

            int familyId = _familyId;
            // Capture everything before ClearForm resets the panel to defaults
            var savedLastName  = TextBoxPersonLastName.Text;
            var savedPhone     = TextBoxPersonPhone.Text;
            var savedStreet    = TextBoxPersonStreetAddress.Text;
            var savedApt       = TextBoxPersonAptNum.Text;
            var savedCity      = TextBoxPersonCity.Text;
            var savedZip       = TextBoxPersonZipCode.Text;
            var savedState     = ComboBoxPersonStateRegion.SelectedItem;
            var savedCountry   = ComboBoxPersonCountry.SelectedItem;

            // The family row is read before ClearForm as well, and _familyId is restored from the
            // local copy afterwards.
            var family = FamilyDatabase.Instance.GetFamilyById(familyId);
            ClearForm();

            _familyId = familyId;
            _newHousehold = false;
            _householdMove.Load(familyId);

            // For each field, a value still on screen wins and the household's stored value fills
            // only a blank. For example, a cleared phone box takes family.HomePhone, while a typed
            // one is kept.
            TextBoxPersonLastName.Text           = string.IsNullOrWhiteSpace(savedLastName) ? (family.FamilyName ?? string.Empty) : savedLastName;
            TextBoxPersonPhone.Text              = string.IsNullOrWhiteSpace(savedPhone)    ? (family.HomePhone ?? string.Empty) : savedPhone;
            TextBoxPersonStreetAddress.Text      = string.IsNullOrWhiteSpace(savedStreet)   ? (family.Address ?? string.Empty) : savedStreet;
            TextBoxPersonAptNum.Text             = string.IsNullOrWhiteSpace(savedApt)      ? (family.ApartmentNumber ?? string.Empty) : savedApt;
            TextBoxPersonCity.Text               = string.IsNullOrWhiteSpace(savedCity)     ? (family.City ?? string.Empty) : savedCity;
            TextBoxPersonZipCode.Text            = string.IsNullOrWhiteSpace(savedZip)      ? (family.Zip ?? string.Empty) : savedZip;
            // Country and state likewise use the on-screen selection when its text is non-empty,
            // and otherwise the household's.
            _countryStateSelector.SelectHouseholdRegion(
                savedCountry?.ToString() is { Length: > 0 } c ? c : family.Country,
                savedState?.ToString() is { Length: > 0 } s ? s : family.State);
            CustomControls.EntryCapitalization.RememberCurrentText(TextBoxPersonLastName,
                TextBoxPersonStreetAddress, TextBoxPersonCity);

            CustomControls.PersonEntryChrome.ShowHousehold(_labelHousehold, family.FamilyName);
            ShowHouseholdInPick(familyId);
            // A phone copied from the household is recorded as auto-filled; a carried-over phone
            // is not.
            if (string.IsNullOrWhiteSpace(savedPhone))
                NoteAutoFilled(TextBoxPersonPhone);
            // Marks all four address boxes as auto-filled and takes the address snapshot, before
            // the loop below trims the baseline.
            NoteAddressSnapshot();
            // Values carried over from the previous person count as typed, not auto-filled.
            foreach (var (control, addr) in new[] {
                ((Control)TextBoxPersonStreetAddress, savedStreet), ((Control)TextBoxPersonAptNum, savedApt),
                ((Control)TextBoxPersonCity, savedCity), ((Control)TextBoxPersonZipCode, savedZip) })
            {
                // For example, a carried street "12 Oak St" leaves the baseline, while a blank
                // apartment filled from family.ApartmentNumber stays recorded as auto-filled.
                if (!string.IsNullOrWhiteSpace(addr)) _autoFillBaseline.Remove(control);
            }
            GroupBoxPhysicalAddress.Visible = true;
            GroupBoxPersonContact.Visible = true;
            HighlightRequired();

            // Focus goes to the first name, since the surname and address are already in place.
            TextBoxPersonFirstName.Focus();
        }

        private bool ConfirmStartAnotherPerson()
        {
            // With no saved person and no first name there is nothing to lose, so the prompt is
            // skipped.
            if (_currentPersonId <= 0 && string.IsNullOrWhiteSpace(TextBoxPersonFirstName.Text))
                return true;

            // The answer is the text of the button chosen. "Yes" saves the open person first, "No"
            // goes on without saving, and "Cancel" or an empty answer stops here.
            var answer = PrineZoMain.Instance.PromptForResponse(
                Strings.Get("AddPerson_AddToHousehold"),
                Strings.Get("AddPerson_StartNew"),
                "Yes", false, "", "No", false, "Cancel", false);
            if (answer == "Cancel" || string.IsNullOrEmpty(answer)) return false;

            // A failed save shows its message and stops, so the open person's changes stay on
            // screen.
            if (answer == "Yes" && !SaveSelectedPersonChangesToDatabase(out var saveMessage))
            {
                PrineZoMain.Instance.PromptForResponse("Save Person", saveMessage, "OK", false, "", "", false, "", false);
                return false;
            }
            return true;
        }

        private void ButtonDonePerson_Click(object sender, EventArgs e)
        {
            // Hides the Done button before closing so the form shows no stale follow-up button.
            HideAfterSave();
            CloseForm();
        }

        /// <summary>
        /// Writes into the caller's Person through ref. A gender that is neither choice is stored
        /// as null, not as an empty string. The middle name is trimmed.
        /// </summary>
        private void CopyMoreDetails(ref PeopleDatabase.Person person)
        {
            person.Prefix = _prefixList?.SelectedItem?.ToString() ?? string.Empty;
            person.MiddleName = _middleName?.Text.Trim() ?? string.Empty;
            person.Suffix = _suffixList?.SelectedItem?.ToString() ?? string.Empty;
            var gender = _genderList?.SelectedItem?.ToString() ?? string.Empty;
            person.Gender = gender == Strings.AddPerson_Male ? "Male"
                : gender == Strings.AddPerson_Female ? "Female" : null;
            person.BirthDate = ReadBirthDate();
        }

        // Two boxes instead of one field: the picker keeps the real month and day,
        // and the year is its own four digits.
        private void ShowBirthDate(DateTime? birth)
        {
            if (_birthDate == null) return;
            // Setting the picker and the year box below raises their change events; this flag is
            // cleared in finally.
            _ignoreBirthYear = true;
            try
            {
                _birthDate.Tag = "monthday";
                // A null date, the default date or year 1 or below all mean no birthday: the
                // picker is unchecked and the year box blanked.
                if (!birth.HasValue || birth.Value == default(DateTime) || birth.Value.Year <= 1)
                {
                    _birthDate.Checked = false;
                    if (_birthYear != null) _birthYear.Text = string.Empty;
                    return;
                }

                // The picker needs a full date, so an unknown year is replaced by BirthDisplayYear
                // while the real month and day are kept.
                int year = CalendarDay.YearKnown(birth) ? birth.Value.Year : BirthDisplayYear;
                _birthDate.Value = new DateTime(year, birth.Value.Month, birth.Value.Day);
                _birthDate.Checked = true;
                if (_birthYear != null)
                {
                    // ShownYear may be null, which leaves the year box blank.
                    int? shownYear = CalendarDay.ShownYear(birth);
                    _birthYear.Text = shownYear.HasValue
                        ? shownYear.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
                }
            }
            finally
            {
                _ignoreBirthYear = false;
            }
        }

        private DateTime? ReadBirthDate()
        {
            // An unchecked picker means no birthday.
            if (_birthDate == null || !_birthDate.Checked) return null;
            // When the year box is invalid, the picker's own date is returned, including whatever
            // year the picker holds.
            if (!TryBirthYear(out var year, out _))
                return _birthDate.Value.Date;
            // Otherwise month and day come from the picker and the year from the box, with null
            // for an unknown year.
            return CalendarDay.Store(_birthDate.Value.Month, _birthDate.Value.Day, year);
        }

        // A blank year, or the 1900 placeholder, means the year is unknown.
        private bool TryBirthYear(out int? year, out string problem)
        {
            year = null;
            problem = string.Empty;
            var text = _birthYear?.Text.Trim() ?? string.Empty;
            // Accepted as an unknown year, so year stays null and the result is true.
            if (text.Length == 0 || text == "1900") return true;

            // NumberStyles.None rejects signs and inner spaces. For example, "1985" gives 1985;
            // "85" parses but is below 1901 and fails; "2201" fails. The valid range is 1901 to
            // 2200 inclusive.
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed)
                || parsed < 1901 || parsed > 2200)
            {
                problem = Strings.Get("People_BirthYearInvalid");
                return false;
            }
            year = parsed;
            return true;
        }

        private static void SelectOrBlank(ComboBox box, string value)
        {
            var text = value ?? string.Empty;
            // Strings compare by value here. A stored value not in the list, such as a suffix
            // "IV", is appended and selected so it still shows; null or empty selects index 0.
            int index = box.Items.IndexOf(text);
            if (index < 0 && text.Length > 0)
            {
                box.Items.Add(text);
                index = box.Items.Count - 1;
            }
            box.SelectedIndex = index >= 0 ? index : 0;
        }

        private void InstallClassAgeBoard()
        {
            // The board raises print and add requests, and every birthday change refreshes its
            // suggestions.
            _classAge = new ClassAgeSuggestBoard();
            // Age alone on this screen - the grade is chosen below, where its
            // effect on who is suggested makes sense.
            _classAge.ShowGrade(false);
            _classAge.PrintRequested += (_, classId) => ClassLocationMapActions.Print(this, classId, null, null);
            _classAge.AddRequested += PeopleAddToClass;
            if (_birthDate != null)
                _birthDate.ValueChanged += (_, __) => RefreshClassSuggestions();

            // The grade selector is built in code and sits inside the More Details panel.
            if (_moreDetailsPanel != null)
            {
                // The grade label and combo start hidden; ShowPersonGrade shows them for a child.
                // They exist only when the More Details panel does, which is why the grade code
                // checks for null.
                _gradeLabel = new Label
                {
                    Name = "LabelClassGrade",
                    Text = Strings.Get("ClassGrade_Label"),
                    Font = new Font("Segoe UI", 9F),
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Visible = false,
                };
                _gradeList = new ComboBox
                {
                    Name = "ComboClassGrade",
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Font = new Font("Segoe UI", 12F),
                    IntegralHeight = false,
                    Visible = false,
                };
                UI.LorleVelToolTips.Set(_gradeList, "ClassGrade_Person_ToolTip");
                ClassGradeList.Fill(_gradeList, true);
                // Selects no grade and attaches PersonGradeChanged.
                ClassGradeList.Select(_gradeList, null, PersonGradeChanged);
                _moreDetailsPanel.Controls.Add(_gradeLabel);
                _moreDetailsPanel.Controls.Add(_gradeList);
            }
            PanelBody.Controls.Add(_classAge);
            // Fills the board once, for the blank form.
            RefreshClassSuggestions();
        }

        // Suggestions track the birthday so the seat recommendation is instant
        // once staff have picked a date.
        private void RefreshClassSuggestions()
        {
            // While a screen-check session is active, the board shows its occupants instead.
            if (ScreenCheckSession.IsActive)
            {
                ShowScreenCheckClasses();
                return;
            }
            // Otherwise the board shows this person plus the rest of their household.
            if (_classAge == null || _loadingPerson || IsFormClosing) return;
            // The birthday counts only when the picker is checked.
            var birth = _birthDate != null && _birthDate.Checked ? _birthDate.Value.Date : (DateTime?)null;
            var age = ClassAgeRules.AgeOn(birth, DateTime.Today);
            // An unknown age is not a child. For example, age 17 shows the grade combo, while 18
            // or no birthday hides it.
            bool child = age.HasValue && age.Value < 18;
            ShowPersonGrade(child);
            // The birthday pick owns the grade until someone chooses one by hand.
            if (child && !_gradeChosenByStaff)
                ApplyBirthdayGrade(birth);
            string grade = _gradeList == null ? null : ClassGradeList.Code(_gradeList);

            // An unsaved person goes in with id 0. The last flag is true only for a child with a
            // grade chosen.
            var people = new List<ClassAgePerson>
            {
                new ClassAgePerson(
                    _currentPersonId > 0 ? _currentPersonId : 0,
                    SundaySchoolNames.PersonLabel(TextBoxPersonFirstName.Text,
                        TextBoxPersonLastName.Text, TextBoxPersonPreferredName.Text),
                    birth, null, null, grade, child && grade != null)
            };
            if (_familyId > 0)
            {
                // The person's own household row is skipped so they are not listed twice.
                foreach (var sibling in ClassAgeCatalog.Household(_familyId))
                    if (sibling.PersonId != _currentPersonId) people.Add(sibling);
            }
            _classAge.ShowPeople(people, ClassAgeCatalog.ActiveClasses(),
                true, ClassAgeCatalog.ActiveMembership(people));
            // Not re-entered while a layout pass is already running.
            if (_peopleLayoutReady && !_applyingPeopleLayout) ApplyPeopleScreenLayout();
        }

        private void PeopleAddToClass(object sender, ClassAgeAddRequest choice)
        {
            // An unsaved person has no id to enroll, so staff are told to save first.
            if (choice.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassAge_NeedPerson"), Strings.Get("ClassAge_Title"));
                return;
            }
            // On a failed enrollment nothing changes; on success the board refreshes and names the
            // class.
            if (PrineZoDatabase.Instance.EnrollSundaySchoolPerson(choice.ClassId, choice.PersonId))
            {
                RefreshClassSuggestions();
                _classAge?.SetStatus(string.Format(Strings.Get("ClassAge_Added"), choice.ClassName));
            }
        }

        // The grade only means something for a child, so it stays hidden for
        // an adult and reappears the moment a child's age can reach it.
        private void ShowPersonGrade(bool show)
        {
            if (_gradeList == null || _gradeLabel == null) return;
            // Recorded even when visibility is unchanged, since SavePersonGrade reads it; a
            // relayout happens only when visibility actually flips.
            _personGradeShown = show;
            if (_gradeList.Visible == show && _gradeLabel.Visible == show) return;
            _gradeList.Visible = show;
            _gradeLabel.Visible = show;
            // It lives inside the More Details panel - reflow so nothing sits on top of it.
            if (_peopleLayoutReady) ApplyPeopleScreenLayout();
        }

        // Suggests the grade from the birthday and the grade already on file.
        private void ApplyBirthdayGrade(DateTime? birth)
        {
            if (_gradeList == null) return;
            // The school-year cutoff and any grade already on file feed SchoolGrade.Effective with
            // today's date.
            PrineZoDatabase.Instance.ReadSchoolYearCutoff(out var cutoffMonth, out var cutoffDay);
            string recorded = string.Empty;
            int recordedYear = 0;
            if (_currentPersonId > 0)
                PeopleDatabase.Instance.ReadSchoolGrade(_currentPersonId, out recorded, out recordedYear);
            string grade = SchoolGrade.Effective(recorded, recordedYear, birth, DateTime.Today, cutoffMonth, cutoffDay);
            // Setting the combo raises PersonGradeChanged; this flag keeps that from counting as a
            // staff choice.
            _applyingGrade = true;
            try { ClassGradeList.Select(_gradeList, grade, PersonGradeChanged); }
            finally { _applyingGrade = false; }
            // A valid recorded grade with a year is treated as chosen by hand, so later birthday
            // changes no longer replace it.
            if (SchoolGrade.IndexOf(recorded) >= 0 && recordedYear > 0)
                _gradeChosenByStaff = true;
        }

        private void PersonGradeChanged(object sender, EventArgs e)
        {
            if (_applyingGrade || _loadingPerson) return;
            // Only a real user change reaches here, so the birthday stops driving the grade.
            _gradeChosenByStaff = true;
            RefreshClassSuggestions();
        }

        // Saving the person carries the grade with them, tagged with the
        // school year it was chosen in so a new year re-suggests.
        private void SavePersonGrade()
        {
            // Saved only for a saved person whose grade combo is showing, that is, a child.
            if (_gradeList == null || !_personGradeShown || _currentPersonId <= 0) return;
            PrineZoDatabase.Instance.ReadSchoolYearCutoff(out var m, out var d);
            string code = ClassGradeList.Code(_gradeList);
            // Clearing the grade stores a null code with year 0; otherwise the school year comes
            // from today and the cutoff.
            int year = code == null ? 0 : SchoolYear.Year(DateTime.Today, m, d);
            PeopleDatabase.Instance.SaveSchoolGrade(_currentPersonId, code, year);
        }

        private void ResetPersonGrade()
        {
            // Cleared first, even without a combo, so the next birthday drives the grade again.
            _gradeChosenByStaff = false;
            if (_gradeList == null) return;
            _applyingGrade = true;
            try { ClassGradeList.Select(_gradeList, null, PersonGradeChanged); }
            finally { _applyingGrade = false; }
        }

        public static FormPeople Instance { get { return _lazyInstance.Value; } }
        private List<PeopleDatabase.Person> _shown = new List<PeopleDatabase.Person>();
        private PeopleCategoryIds _categoryIds = new PeopleCategoryIds();
        private string _personPickDismissed = string.Empty;

        // What was put in automatically, per control.
        private readonly Dictionary<Control, string> _autoFillBaseline = new Dictionary<Control, string>();

        public FormPeople()
        {
            // InitializeComponent comes first because every later call uses the designer controls.
            InitializeComponent();
            InstallWebsiteNewBadge();
            InstallPasskeys();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            UI.TextBoxMic.AddWhenShown(this, "People", new TextBox[]
            {
                TextBoxPersonFirstName, TextBoxPersonLastName, TextBoxPersonPreferredName, TextBoxPersonEmail,
                TextBoxPersonStreetAddress, TextBoxPersonCity, TextBoxPersonComments,
            });
            UI.VoiceCommands.Enable(this, ButtonPeopleSave);
            UI.TextBoxMic.AddAllWhenShown(this, "People");
            InstallPeopleScreenLayout();
            // No box takes focus when the form opens.
            ActiveControl = null;
            AppDataChanged.Changed += OnSharedPeople;
            // Unsubscribes when the form closes, so a closed form stops receiving shared data
            // changes.
            FormClosed += (_, __) => AppDataChanged.Changed -= OnSharedPeople;
            _phoneHint = PhoneHintLabel.Create(GroupBoxPersonContact, 100, 14, 185, "LabelPeoplePhoneHint");
            _contact.AttachTo(TextBoxPersonFirstName, TextBoxPersonLastName, TextBoxPersonPreferredName,
                TextBoxPersonPhone, TextBoxPersonEmail);
            CustomControls.EntryCapitalization.WireStreetAndCity(TextBoxPersonStreetAddress, TextBoxPersonCity);
            _contact.FieldsReadOnly = false;
            _contact.DockMatchesUnder(GroupBoxPersonName, "Matches", -1, 0,
                CustomControls.PersonEntryChrome.MatchListHeightAbove(GroupBoxPersonName, GroupBoxPersonContact.Top), 0);
            // Picking a match goes to PeopleMatchSelected. Matches list their household, and
            // lookups run through PeopleNameMatches.
            _contact.MatchSelected += PeopleMatchSelected;
            _contact.FillOnPick = false;
            _contact.ShowHouseholdInMatches = true;
            _contact.StartPeopleLookup((first, last) => PeopleNameMatches(first, last), false);
            Load += MainForm_Load;
            VisibleChanged += FormPeople_VisibleChanged;
            InstallWelcomeLaunchers();
            InstallPersonFollowUpTasks();
            InstallProspectToggle();
            InstallUnconfirmedToggle();
            InstallPeopleFilter();
            InstallDeceasedStatus();
            InstallMemberSince();
            InstallPersonPhoto();
            // Brought forward after the installers have added their controls, so these buttons
            // stay on top.
            ButtonMilestones.BringToFront();
            ButtonMissedWeeks.BringToFront();
            UI.LorleVelToolTips.Set(ButtonMissedWeeks, "MissedWeeks_Button_ToolTip", false);
        }
    }
}
