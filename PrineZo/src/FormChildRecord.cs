/*
 * Shows a dialog for creating, editing or deleting one child's check-in record and the optional
 * authorized pick-up, writing through the people, family and check-in databases. The constructor
 * builds a fixed layout, then fills the boxes from a person, a household and/or an existing child
 * row, depending on which ids are above zero. Typing in the household box looks up families and
 * tracks the picked one in _familyId, while choosing a child or pick-up by name pulls in stored
 * details. Saving validates the boxes, saves the person (asking again on a duplicate), then the
 * detail record, the child row and the pick-up link, in that order. The caller reads the outcome
 * from DialogResult plus SavedPersonId, SavedChildId and Deleted; _personId, _familyId and
 * _fillingHousehold are shared by every handler.
 */
using PrineZo.CustomControls;
using PrineZo.Database;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>One form for a child's record: names, household, birth date, gender, safety and
    /// placement notes, and an authorized pick-up with a photo. Birth date is month and day text boxes
    /// plus a year box, with a calendar to pick, so it still reads as M/d.</summary>
    public sealed class FormChildRecord : Form
    {
        readonly PersonNameContactControl _childNames = new PersonNameContactControl();
        readonly PersonNameContactControl _pickupNames = new PersonNameContactControl();
        readonly ComboBox _household = new ComboBox();
        readonly TextBox _monthDay = new TextBox();
        readonly TextBox _year = new TextBox();
        readonly ComboBox _gender = new ComboBox();
        readonly TextBox _allergies = new TextBox();
        readonly TextBox _medical = new TextBox();
        readonly TextBox _grade = new TextBox();
        readonly TextBox _room = new TextBox();
        readonly TextBox _pickupPhone = new TextBox();
        readonly TextBox _pickupRelation = new TextBox();
        readonly PictureBox _pickupPhoto = new PictureBox();
        readonly Label _note = new Label();
        /// <summary>
        /// Id of the check-in child row being edited, or 0 for a new child; when above zero it
        /// shows the delete button and save keeps that row instead of adding one.
        /// </summary>
        readonly int _existingChildId;
        /// <summary>
        /// Household of the child; 0 or less means none is chosen, so save creates one from the
        /// typed name unless an exact match is confirmed. Any edit typed into the household box
        /// resets it to 0.
        /// </summary>
        int _familyId;
        /// <summary>
        /// Person id of the child, 0 until known; set from the constructor, by choosing a child by
        /// name, and from the save result.
        /// </summary>
        int _personId;
        /// <summary>
        /// Raised while the household list or text is being changed in code, so the combo's change
        /// events do not treat those changes as the user typing or picking.
        /// </summary>
        bool _fillingHousehold;

        /// <summary>
        /// Set only at the end of a successful save; stays 0 after cancel, delete or a failed save.
        /// </summary>
        public int SavedPersonId { get; private set; }

        /// <summary>True when the staff member deleted this child, so the page knows to drop the row and
        /// refresh rather than keep showing a blank one in its place.</summary>
        public bool Deleted { get; private set; }

        /// <summary>The id of the saved child row, 0 after the child was deleted.</summary>
        public int SavedChildId { get; private set; }

        /// <summary>
        /// Takes the child's person id, household id and check-in child row id, each 0 when there
        /// is none. The controls are all built before any record is read, so the fill calls below
        /// write into boxes that already exist.
        /// </summary>
        public FormChildRecord(int personId, int familyId, int existingChildId)
        {
            _personId = personId;
            _familyId = familyId;
            _existingChildId = existingChildId;
            Text = Strings.CheckIn_ChildRecord;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            ClientSize = new Size(980, 760);
            AutoScroll = true;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64, BackColor = RockTheme.Header };
            header.Controls.Add(new Label { Text = "LorleVel™", ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 16F), Bounds = new Rectangle(20, 16, 220, 32) });
            header.Controls.Add(new Label { Text = Strings.CheckIn_ChildRecord, ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 18F), Bounds = new Rectangle(250, 12, 700, 40), TextAlign = ContentAlignment.MiddleCenter });
            Controls.Add(header);

            // The child's name at top-left.
            _childNames.Name = "ChildNames";
            // Both name pickers share the same setup: they are placed by PlaceNamesOnly at a
            // position and width, and raise PersonChosen when a stored person is picked.
            _childNames.FillOnPick = true;
            _childNames.PlaceNamesOnly(this, 16, 72, 620);
            _childNames.PersonChosen += delegate { ApplyChosenChild(); };

            // Household sits up by the child's name, where the top of the screen leaves room.
            _household.Name = "Household";
            // Free typing is allowed so a new household name can be entered; the list below the
            // box only offers existing matches.
            _household.DropDownStyle = ComboBoxStyle.DropDown;
            _household.Font = new Font("Segoe UI", 12F);
            _household.Bounds = new Rectangle(660, 108, 300, 36);
            // Typing refreshes the matches and forgets any picked household, while picking from
            // the list sets the household id; both handlers return early while the list is filled
            // in code.
            _household.TextUpdate += delegate { HouseholdTextUpdate(); };
            _household.SelectedIndexChanged += delegate { HouseholdPicked(); };
            LorleVelToolTips.Set(_household, "ChildRecord_Household_ToolTip");
            Controls.Add(Caption(Strings.Get("ChildRecord_HouseholdLabel"), 660, 80, 300));
            Controls.Add(_household);

            _monthDay.Name = "BirthMonthDay";
            _monthDay.Font = new Font("Segoe UI", 12F);
            _monthDay.Bounds = new Rectangle(16, 196, 140, 36);
            LorleVelToolTips.Set(_monthDay, "ChildRecord_MonthDay_ToolTip");
            _year.Name = "BirthYear";
            _year.Font = new Font("Segoe UI", 12F);
            _year.Bounds = new Rectangle(168, 196, 100, 36);
            LorleVelToolTips.Set(_year, "ChildRecord_Year_ToolTip");
            RockPillButton birthCalendar = Pill(Strings.Get("ChildRecord_Calendar"), 280, 190, 150, false, "ChildRecord_Calendar_ToolTip");
            birthCalendar.Name = "ButtonBirthCalendar";
            birthCalendar.IsPrimary = false;
            birthCalendar.IsLight = true;
            birthCalendar.Click += delegate { PickBirthDate(); };
            Controls.Add(Caption(Strings.AddPerson_BirthDate, 16, 168, 220));
            Controls.Add(Caption(Strings.Get("ChildRecord_YearLabel"), 168, 168, 100));
            Controls.Add(_monthDay);
            Controls.Add(_year);
            Controls.Add(birthCalendar);

            _gender.Name = "Gender";
            // A blank first item lets gender stay unset; SelectGender and save use indexes 0, 1
            // and 2 for blank, male and female.
            _gender.DropDownStyle = ComboBoxStyle.DropDownList;
            _gender.Items.AddRange(new object[] { string.Empty, Strings.AddPerson_Male, Strings.AddPerson_Female });
            _gender.SelectedIndex = 0;
            _gender.Bounds = new Rectangle(450, 196, 180, 36);
            LorleVelToolTips.Set(_gender, "ChildRecord_Gender_ToolTip");
            Controls.Add(Caption(Strings.AddPerson_Gender, 450, 168, 180));
            Controls.Add(_gender);

            // Child safety and placement notes.
            Place(_allergies, Strings.CheckIn_Allergies, 16, 270, 460, "ChildRecord_Allergies_ToolTip");
            Place(_medical, Strings.CheckIn_Medical, 490, 270, 460, "ChildRecord_Medical_ToolTip");
            Place(_grade, Strings.CheckIn_Class, 16, 350, 460, "ChildRecord_Grade_ToolTip");
            Place(_room, Strings.CheckIn_Room, 490, 350, 460, "ChildRecord_Room_ToolTip");

            // The authorized pick-up. Its phone sits to the right of its name and relationship sits to
            // the right of its phone, so the boxes under names read left to right instead of a narrow
            // column going straight down.
            _pickupNames.Name = "PickupNames";
            _pickupNames.FillOnPick = true;
            _pickupNames.PlaceNamesOnly(this, 16, 420, 500);
            // Unlike the child's picker, choosing a pick-up only pulls in a stored portrait; phone
            // and relationship are left as typed.
            _pickupNames.PersonChosen += delegate { ApplyChosenPickup(); };
            Place(_pickupPhone, Strings.CheckIn_PickupPhone, 530, 456, 200, "ChildRecord_PickupPhone_ToolTip");
            Place(_pickupRelation, Strings.CheckIn_PickupRelation, 744, 456, 210, "ChildRecord_PickupRelation_ToolTip");
            _pickupPhoto.Name = "PickupPhoto";
            _pickupPhoto.Bounds = new Rectangle(16, 530, 140, 140);
            _pickupPhoto.SizeMode = PictureBoxSizeMode.Zoom;
            _pickupPhoto.BackColor = Color.White;
            _pickupPhoto.BorderStyle = BorderStyle.FixedSingle;
            LorleVelToolTips.Set(_pickupPhoto, "ChildRecord_PickupPhoto_ToolTip");
            RockPillButton takePickupPhoto = Pill(Strings.Get("ChildRecord_TakePhoto"), 170, 590, 220, false, "ChildRecord_TakePickupPhoto_ToolTip");
            takePickupPhoto.Name = "ButtonPickupPhoto";
            takePickupPhoto.IsPrimary = false;
            takePickupPhoto.IsLight = false;
            takePickupPhoto.ForeColor = Color.White;
            takePickupPhoto.SetChromeFace(Color.FromArgb(109, 40, 217));
            takePickupPhoto.Click += delegate { TakePickupPhoto(); };
            Controls.Add(_pickupPhoto);
            Controls.Add(takePickupPhoto);

            // The one place for validation and failure messages; each failed check in save or
            // delete writes here and leaves the form open.
            _note.Bounds = new Rectangle(16, 680, 640, 48);
            _note.ForeColor = RockTheme.Danger;
            _note.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            Controls.Add(_note);

            RockPillButton save = Pill(Strings.CheckIn_SaveChild, 680, 690, 140, false, "ChildRecord_ButtonSave_ToolTip");
            save.Name = "ButtonSave";
            save.IsPrimary = false;
            save.IsLight = false; save.ForeColor = Color.White;
            save.SetChromeFace(Color.FromArgb(22, 101, 52));
            save.Click += delegate { SaveRecord(); };
            RockPillButton cancel = Pill(Strings.CheckIn_Cancel, 832, 690, 130, false, "ChildRecord_ButtonCancel_ToolTip");
            cancel.Name = "ButtonCancel";
            cancel.IsPrimary = false;
            cancel.IsLight = false;
            cancel.IsDanger = true;
            // Cancel closes without touching any database, leaving Saved and Deleted at their
            // defaults.
            cancel.Click += delegate { DialogResult = DialogResult.Cancel; };
            Controls.Add(save);
            Controls.Add(cancel);

            // Staff only, and only when there is a child to remove. The button is hidden for any other
            // role and the action is re-checked on delete, because hiding a control is not a permission.
            if (existingChildId > 0 && IsStaff())
            {
                RockPillButton delete = Pill(Strings.Get("ChildRecord_Delete"), 510, 690, 156, false, "ChildRecord_ButtonDelete_ToolTip");
                delete.Name = "ButtonChildDelete";
                delete.IsLight = false;
                delete.IsPrimary = false;
                delete.IsDanger = true;
                delete.Click += delegate { DeleteRecord(); };
                Controls.Add(delete);
            }

            TextBoxMic.MarkNameFields(_childNames.FirstNameBox, _childNames.LastNameBox,
                _pickupNames.FirstNameBox, _pickupNames.LastNameBox);
            TextBoxMic.MarkField(_pickupPhone, FieldKind.Phone);
            TextBoxMic.AddAllWhenShown(this, Strings.CheckIn_ChildRecord);
            VoiceCommands.Enable(this, save);
            LorleVelToolTips.Attach(this);

            // The household comes only from the familyId argument; the loaded person's own family
            // id is not applied here.
            if (familyId > 0)
            {
                FamilyDatabase.Family household = FamilyDatabase.Instance.GetFamilyById(familyId);
                ShowHousehold(household.FamilyId, household.FamilyName ?? string.Empty, household.City, household.Address);
            }

            if (personId > 0)
            {
                PeopleDatabase.Person child = PeopleDatabase.Instance.GetPersonById(personId, true);
                // The suppress flag is raised only for the fill from the stored record and lowered
                // straight after, so later typing in the name boxes sees it false.
                _childNames.SuppressLookup = true;
                _childNames.ShowPerson(child);
                _childNames.SuppressLookup = false;
                ShowBirth(child.BirthDate);
                SelectGender(child.Gender);
                // The grade box is filled only from the detail record, since the child row read in
                // the other branch carries no grade.
                ChildDetail detail = PrineZoDatabase.Instance.LoadChildDetail(personId);
                if (detail != null)
                {
                    _allergies.Text = detail.Allergies;
                    _medical.Text = detail.Medical;
                    _grade.Text = detail.GradeOrClass;
                    _room.Text = detail.Room;
                }
            }
            else if (existingChildId > 0)
            {
                // Used only when no person id was given: names, birth, gender, allergies, medical
                // and room come from the check-in child row itself.
                PrineZoDatabase.Child existing = PrineZoDatabase.Instance.ReturnChildById(existingChildId);
                _childNames.SuppressLookup = true;
                _childNames.FirstName = existing.ChildFirstName ?? string.Empty;
                _childNames.LastName = existing.ChildLastName ?? string.Empty;
                _childNames.SuppressLookup = false;
                // A row saved without a birth date holds DateTime.MinValue, year 1, so this check
                // leaves both birth boxes blank for it.
                if (existing.ChildBirthDate.Year >= 1000)
                {
                    ShowBirth(existing.ChildBirthDate);
                }
                SelectGender(existing.ChildGender);
                _allergies.Text = existing.Allergies ?? string.Empty;
                _medical.Text = existing.Medical ?? string.Empty;
                _room.Text = existing.RoomName ?? string.Empty;
            }
        }

        /// <summary>Saves anyway once staff confirm it, reusing a same-named person of the household
        /// that no check-in record uses yet. Returns null when the staff member said no, which leaves
        /// the form open with nothing saved and the typed entries intact.</summary>
        HouseholdPersonSaveResult AddAnyway(PeopleDatabase.Person person, FamilyDatabase.Family household, bool createHousehold)
        {
            // Called from save only after a duplicate was reported. A refused confirmation sets
            // the note and returns null, which save treats as keeping the duplicate result and
            // stopping.
            string name = (person.FirstName + " " + person.LastName).Trim();
            string question = string.Format(CultureInfo.CurrentCulture, Strings.Get("ChildRecord_DuplicateQuestion"), name);
            if (!VoiceCommands.Confirm(this, question, Strings.Get("ChildRecord_AddAnyway"), Strings.CheckIn_Cancel))
            {
                _note.Text = Strings.Get("ChildRecord_DuplicateCancelled");
                return null;
            }

            // Only when adding to an existing household is a same-named person reused; a new
            // household always goes straight to the final save below.
            if (!createHousehold && _familyId > 0)
            {
                foreach (PeopleDatabase.Person existing in PeopleDatabase.Instance.GetPeopleByName(person.FirstName ?? string.Empty, person.LastName ?? string.Empty, string.Empty))
                {
                    // Skips matches with no id or from another family, so only people of this
                    // household can be taken over.
                    if (existing.PersonId <= 0 || existing.FamilyId != _familyId)
                    {
                        continue;
                    }
                    // A person already linked to a check-in record is skipped, so an existing
                    // child is not overwritten by this one.
                    if (PrineZoDatabase.Instance.PersonStillUsedByCheckIn(existing.PersonId, 0))
                    {
                        continue;
                    }
                    // The first free match is used: its id is copied onto the person so the save
                    // updates that person, with both flags false.
                    person.PersonId = existing.PersonId;
                    return HouseholdPersonSave.TrySave(person, household, false, false);
                }
            }

            // No free match was found, so the save runs again with the last argument true, which
            // is the only path that passes true there.
            return HouseholdPersonSave.TrySave(person, household, createHousehold, true);
        }

        private static bool IsStaff()
        {
            Security.CurrentUser user = Security.UserContext.Current;
            // No signed-in user means not staff, so both the button and the delete itself are
            // refused.
            return user != null && Security.IdleSignOutPolicy.IsStaffRole(user.RoleName, user.IsAdmin);
        }

        /// <summary>
        /// Reachable only from the delete button, which exists only when the constructor got a
        /// child row id above zero.
        /// </summary>
        void DeleteRecord()
        {
            if (!IsStaff())
            {
                // The interface already hides this, but the action is re-checked here because hiding a
                // button is not the same as stopping it.
                SimpleFileLogger.LogWarning("Delete child was refused for a user who is not staff.");
                _note.Text = Strings.Get("ChildRecord_DeleteStaffOnly");
                return;
            }

            // The confirmation shows the name as typed, trimmed, so a blank last name gives just
            // the first name.
            string name = (_childNames.FirstName.Trim() + " " + _childNames.LastName.Trim()).Trim();
            string question = string.Format(CultureInfo.CurrentCulture, Strings.Get("ChildRecord_DeleteQuestion"), name);
            if (!VoiceCommands.Confirm(this, question))
            {
                return;
            }

            // Checked before the child row goes: the person is offered for removal only when no other
            // check-in record still uses them.
            bool childHasOwnRecord = _personId > 0 && !PrineZoDatabase.Instance.PersonStillUsedByCheckIn(_personId, _existingChildId);

            // The person check above has already run, so this answer reflects links other than
            // this child row, which is now removed. A failed delete leaves Deleted false and the
            // dialog open.
            if (!PrineZoDatabase.Instance.DeleteChildById(_existingChildId))
            {
                _note.Text = Strings.Get("ChildRecord_DeleteFailed");
                return;
            }

            // A second confirmation is asked only when the child has a person not used by any
            // other check-in record; saying no still counts as a successful delete.
            if (childHasOwnRecord)
            {
                string alsoQuestion = string.Format(CultureInfo.CurrentCulture, Strings.Get("ChildRecord_AlsoRemovePerson"), name);
                if (VoiceCommands.Confirm(this, alsoQuestion))
                {
                    // The member entry is removed only after the person delete succeeds, so the
                    // two stay in step.
                    if (PeopleDatabase.Instance.DeletePersonById(_personId))
                    {
                        ChurchMembers.Instance.DeleteMember(_personId);
                    }
                    else
                    {
                        // The person could not be removed and was kept; say so, so a staff member is not
                        // left wondering why the person is still there.
                        SimpleFileLogger.LogWarning("Delete child: person " + _personId + " is still used by another record and was kept.");
                        PrineZoMain.Instance.PromptForResponse(Strings.CheckIn_ChildRecord, string.Format(CultureInfo.CurrentCulture, Strings.Get("ChildRecord_PersonKept"), name), "OK", false, string.Empty, string.Empty);
                    }
                }
            }

            // Reached whether or not the person was also removed, because the child row itself is
            // gone.
            Deleted = true;
            SavedChildId = 0;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Order of writes: person and household first, then the detail record, then the child row,
        /// then the pick-up link; a failure stops at that step and keeps the earlier writes.
        /// </summary>
        void SaveRecord()
        {
            // The household check only needs text in the box; the message prefers the name rule's
            // own text and falls back to the household message when that returns null, such as
            // names that pass with a blank household.
            if (!AddPersonEntry.CanSave(_childNames.FirstName, _childNames.LastName, true) || string.IsNullOrWhiteSpace(_household.Text))
            {
                _note.Text = PersonNameRules.Message(_childNames.FirstName, _childNames.LastName) ?? Strings.CheckIn_NeedFamily;
                return;
            }

            DateTime? birth;
            string birthProblem;
            // A blank birth date passes with null; a half-filled or impossible one stops the save
            // with the parse message.
            if (!TryBirth(out birth, out birthProblem))
            {
                _note.Text = birthProblem;
                return;
            }

            // A pick-up needs both names and a photo, because pick-up is decided by looking.
            bool hasPickup = !string.IsNullOrWhiteSpace(_pickupNames.FirstName) || !string.IsNullOrWhiteSpace(_pickupNames.LastName);
            // Typing either pick-up name counts as adding a pick-up, so one filled name with the
            // other blank is refused instead of ignored.
            if (hasPickup && (string.IsNullOrWhiteSpace(_pickupNames.FirstName) || string.IsNullOrWhiteSpace(_pickupNames.LastName)))
            {
                _note.Text = PersonNameRules.Message(_pickupNames.FirstName, _pickupNames.LastName) ?? Strings.AddPerson_NeedFields;
                return;
            }
            // The picture box must hold an image, either taken here or brought in by choosing a
            // stored person.
            if (hasPickup && _pickupPhoto.Image == null)
            {
                string pickupName = (_pickupNames.FirstName.Trim() + " " + _pickupNames.LastName.Trim()).Trim();
                _note.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ChildRecord_NeedPickupPhoto"), pickupName);
                return;
            }

            bool createHousehold = _familyId <= 0;
            if (createHousehold)
            {
                List<FamilyDatabase.Family> matches = FamilyDatabase.Instance.GetFamiliesByNameStartsWith(_household.Text.Trim());
                // Only the first prefix match is compared, case-insensitively, to the whole typed
                // name; for typed "smith" and a first match "Smith" the staff member is asked
                // before a second household is made.
                if (matches.Count > 0 && string.Equals(matches[0].FamilyName, _household.Text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    // Only the exact answer "Yes" adopts the match; any other response goes on to
                    // create a new household.
                    string choice = PrineZoMain.Instance.PromptForResponse(Strings.CheckIn_YourFamily, matches[0].FamilyName + " — " + matches[0].City, "Yes", false, string.Empty, "No");
                    if (choice == "Yes")
                    {
                        _familyId = matches[0].FamilyId;
                        createHousehold = false;
                    }
                }
            }

            PeopleDatabase.Person savedChild = new PeopleDatabase.Person();
            // A person picked in the name boxes wins over the id this form was opened with or
            // loaded.
            savedChild.PersonId = _childNames.PersonId > 0 ? _childNames.PersonId : _personId;
            savedChild.FirstName = _childNames.FirstName.Trim();
            savedChild.LastName = _childNames.LastName.Trim();
            savedChild.FamilyId = _familyId;
            savedChild.FamilyRole = "Child";
            savedChild.BirthDate = birth;
            // Maps the gender index back to the same text SelectGender reads, so a value
            // round-trips through the form.
            savedChild.Gender = _gender.SelectedIndex == 1 ? "Male" : _gender.SelectedIndex == 2 ? "Female" : string.Empty;

            // A new household is built from the typed name only, with every other field empty.
            FamilyDatabase.Family household = createHousehold
                ? AddPersonEntry.NewHousehold(_household.Text, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
                : FamilyDatabase.Instance.GetFamilyById(_familyId);

            // The first try passes false as the last argument; a duplicate answer sends the
            // decision to AddAnyway.
            HouseholdPersonSaveResult saved = HouseholdPersonSave.TrySave(savedChild, household, createHousehold, false);

            if (saved.Duplicate)
            {
                // When AddAnyway returns null the earlier duplicate result is kept, and it still
                // reads Duplicate, so the save stops with the typed entries intact.
                saved = AddAnyway(savedChild, household, createHousehold) ?? saved;
                if (saved.Duplicate)
                {
                    return;
                }
            }

            if (!saved.Saved)
            {
                _note.Text = saved.Problem;
                return;
            }
            // Keeping the saved ids means a retry after a later failure, such as the child row not
            // being added, updates this same person and, with _familyId now above zero, does not
            // create another household.
            _personId = saved.PersonId;
            _familyId = saved.FamilyId;

            // Detail is keyed by person id, so it is written after the person save has produced
            // that id.
            PrineZoDatabase.Instance.SaveChildDetail(new ChildDetail
            {
                PersonId = _personId,
                Allergies = _allergies.Text.Trim(),
                Medical = _medical.Text.Trim(),
                GradeOrClass = _grade.Text.Trim(),
                Room = _room.Text.Trim()
            });

            // An existing child row is kept and linked to the person rather than replaced by a new one.
            int childId = _existingChildId;
            if (childId <= 0)
            {
                // A missing birth date is stored as DateTime.MinValue, which ShowBirth reads back
                // as blank.
                childId = PrineZoDatabase.Instance.AddChild(new PrineZoDatabase.Child
                {
                    ChildFirstName = savedChild.FirstName,
                    ChildLastName = savedChild.LastName,
                    ChildBirthDate = birth ?? DateTime.MinValue,
                    ChildGender = savedChild.Gender,
                    Allergies = _allergies.Text.Trim(),
                    Medical = _medical.Text.Trim(),
                    RoomName = _room.Text.Trim(),
                    PersonId = _personId,
                    CreationDate = DateTime.Now
                });
                // The person and detail are already saved at this point; the ids kept above let
                // the next save attempt reuse them.
                if (childId <= 0)
                {
                    _note.Text = Strings.Get("ChildRecord_SaveFailed");
                    return;
                }
            }
            else
            {
                // An existing row only gets its person link here; its other fields are not
                // rewritten by this save.
                PrineZoDatabase.Instance.SetChildPersonId(childId, _personId);
            }

            if (hasPickup)
            {
                // The pick-up record names this child's row id as text, in invariant digits.
                int pickupId = PrineZoDatabase.Instance.SaveAuthorizedPickupQuiet(new PrineZoDatabase.AuthorizedPickup
                {
                    FirstName = _pickupNames.FirstName.Trim(),
                    LastName = _pickupNames.LastName.Trim(),
                    Phone = _pickupPhone.Text.Trim(),
                    Relationship = _pickupRelation.Text.Trim(),
                    ChildIDs = childId.ToString(CultureInfo.InvariantCulture),
                    Photo = _pickupPhoto.Image,
                    // The picker knows the person's id, so the pick-up links to that person instead of
                    // making a second copy of them.
                    PersonId = _pickupNames.PersonId
                });
                // The child row is read again and its pick-up list extended, so earlier pick-ups
                // are kept.
                if (pickupId > 0 && childId > 0)
                {
                    PrineZoDatabase.Child child = PrineZoDatabase.Instance.ReturnChildById(childId);
                    // The list is comma-separated: a blank list becomes "7" for pick-up 7, while
                    // "3" becomes "3,7".
                    child.AuthorizedPickupIds = string.IsNullOrWhiteSpace(child.AuthorizedPickupIds)
                        ? pickupId.ToString(CultureInfo.InvariantCulture)
                        : child.AuthorizedPickupIds + "," + pickupId.ToString(CultureInfo.InvariantCulture);
                    PrineZoDatabase.Instance.UpdateChild(child);
                }
            }

            // Results are set only on success, just before closing with OK.
            SavedPersonId = _personId;
            SavedChildId = childId;
            DialogResult = DialogResult.OK;
        }

        /// <summary>Staff chose an existing child in the name boxes — show their record and keep the household.
        /// The pick-up right beside that is left alone, since they may be two different people.</summary>
        void ApplyChosenChild()
        {
            // Ignores a missing choice or one without a stored id, so free typing leaves the form
            // as it is.
            PeopleDatabase.Person? chosen = _childNames.ChosenPerson;
            if (!chosen.HasValue || chosen.Value.PersonId <= 0)
            {
                return;
            }
            PeopleDatabase.Person child = chosen.Value;
            // From here on, save updates this person rather than creating a new one.
            _personId = child.PersonId;
            ShowBirth(child.BirthDate);
            SelectGender(child.Gender);
            ChildDetail detail = PrineZoDatabase.Instance.LoadChildDetail(child.PersonId);
            // With no stored detail, the four note boxes keep whatever was already in them.
            if (detail != null)
            {
                _allergies.Text = detail.Allergies;
                _medical.Text = detail.Medical;
                _grade.Text = detail.GradeOrClass;
                _room.Text = detail.Room;
            }
            // The household switches to the chosen child's family only when they have one;
            // otherwise the current choice stays.
            if (child.FamilyId > 0)
            {
                FamilyDatabase.Family household = FamilyDatabase.Instance.GetFamilyById(child.FamilyId);
                ShowHousehold(household.FamilyId, household.FamilyName ?? string.Empty, household.City, household.Address);
            }
        }

        /// <summary>A pick-up chosen by name brings their stored portrait when no photo is shown yet, so
        /// they are not asked for a photo they already have.</summary>
        void ApplyChosenPickup()
        {
            // An image already shown, taken or loaded, is never replaced by the stored portrait.
            PeopleDatabase.Person? chosen = _pickupNames.ChosenPerson;
            if (!chosen.HasValue || chosen.Value.PersonId <= 0 || _pickupPhoto.Image != null)
            {
                return;
            }
            PeopleDatabase.Person pickup = chosen.Value;
            Image portrait = PrineZoDatabase.Instance.PersonPortraitImage(pickup.PersonId);
            if (portrait != null)
            {
                _pickupPhoto.Image = portrait;
            }
        }

        void TakePickupPhoto()
        {
            // A null result means no picture was taken, and the current image stays.
            Image image = PrineZo.Forms.FormTakePicture.Instance.ShowForCapture(this, PrineZo.Camera.CameraPhotoContext.Pickup());
            if (image != null)
            {
                // The old image is disposed once it is swapped out, unless the capture handed back
                // the same object.
                Image previous = _pickupPhoto.Image;
                _pickupPhoto.Image = image;
                if (!ReferenceEquals(previous, image))
                {
                    previous?.Dispose();
                }
            }
        }

        /// <summary>Calendar pick for the birth date; starts on the date typed in the text boxes when it is valid.</summary>
        void PickBirthDate()
        {
            // The using block disposes the dialog and its controls after it closes, whichever
            // button ended it.
            using (Form dialog = new Form
            {
                Text = Strings.AddPerson_BirthDate,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(250, 220),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false
            })
            {
                MonthCalendar calendar = new MonthCalendar { Name = "BirthCalendar", MaxSelectionCount = 1, Location = new Point(12, 12) };
                DateTime? current;
                string parseProblem;
                // The calendar opens on the typed date only when both boxes parse; otherwise it
                // keeps its own default date.
                if (TryBirth(out current, out parseProblem) && current.HasValue)
                {
                    calendar.SetDate(current.Value);
                }
                RockPillButton use = new RockPillButton { Name = "ButtonBirthUse", Text = Strings.Get("ChurchDirectory_DeltaCalendarUse_Text"), Location = new Point(12, 176), Size = new Size(220, 32), Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold), CenterText = true, IsPrimary = true, DialogResult = DialogResult.OK };
                dialog.Controls.Add(calendar);
                dialog.Controls.Add(use);
                dialog.AcceptButton = use;
                LorleVelToolTips.Set(calendar, "ChildRecord_CalendarPick_ToolTip");
                LorleVelToolTips.Set(use, "ChurchDirectory_DeltaCalendarUse_ToolTip");
                // Only OK writes back, so closing the dialog another way keeps the typed date.
                if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // The picked date goes back through ShowBirth, so it appears in the same M/d and
                // year form as typed dates.
                ShowBirth(calendar.SelectionStart.Date);
            }
        }

        void HouseholdTextUpdate()
        {
            if (_fillingHousehold)
            {
                return;
            }
            // Any edit forgets the picked household, even before the lookup, so save creates or
            // looks up by name unless a list item is picked again.
            string typed = _household.Text.Trim();
            _familyId = 0;
            // One character is too few to search; the list from the last search is left as it was.
            if (typed.Length < 2)
            {
                return;
            }
            // Clearing the items and the selection below can change the box's text, so the typed
            // text is kept here and put back afterward with the caret at its end.
            string saveText = _household.Text;
            // The guard is raised before the list changes so HouseholdPicked ignores the selection
            // reset, and it is lowered in finally even if the lookup throws.
            _fillingHousehold = true;
            try
            {
                _household.BeginUpdate();
                _household.Items.Clear();
                foreach (FamilyDatabase.Family household in FamilyDatabase.Instance.GetFamiliesByNameStartsWith(typed))
                {
                    if (household.FamilyId > 0)
                    {
                        _household.Items.Add(new HouseholdChoice(household.FamilyId, AddPersonEntry.Caption(household.FamilyName, household.City, household.Address), household.FamilyName ?? string.Empty));
                    }
                }
                // No item is left selected, so the household id stays 0 until the user picks one.
                _household.SelectedIndex = -1;
                _household.Text = saveText;
                _household.SelectionStart = _household.Text.Length;
                // The list drops down only when there are matches, e.g. typing "Sm" with no family
                // starting so leaves it closed.
                _household.DroppedDown = _household.Items.Count > 0;
            }
            finally
            {
                _household.EndUpdate();
                _fillingHousehold = false;
            }
        }

        void HouseholdPicked()
        {
            // Only a real list item sets the household id; plain text or a change made in code
            // leaves it alone.
            if (_fillingHousehold || !(_household.SelectedItem is HouseholdChoice choice))
            {
                return;
            }
            _familyId = choice.FamilyId;
        }

        void ShowHousehold(int familyId, string name, string city, string street)
        {
            // The guard covers the list and selection changes below, so the combo's events do not
            // overwrite _familyId, which is set directly.
            _fillingHousehold = true;
            try
            {
                _familyId = familyId;
                _household.Items.Clear();
                // A known household becomes the single list item and is selected, so the box shows
                // its caption.
                if (familyId > 0)
                {
                    HouseholdChoice chosen = new HouseholdChoice(familyId, AddPersonEntry.Caption(name, city, street), name);
                    _household.Items.Add(chosen);
                    _household.SelectedItem = chosen;
                }
                else
                {
                    // With no household id, only the name is shown, and save will treat it as a
                    // new household.
                    _household.Text = name;
                }
            }
            finally
            {
                _fillingHousehold = false;
            }
        }

        void ShowBirth(DateTime? birth)
        {
            // Null and any year below 1000, including DateTime.MinValue, clear both boxes.
            if (birth == null || birth.Value.Year < 1000)
            {
                _monthDay.Text = string.Empty;
                _year.Text = string.Empty;
                return;
            }
            // Month and day are written without padding, e.g. 7 March 2015 gives "3/7" and "2015".
            _monthDay.Text = birth.Value.Month.ToString(CultureInfo.InvariantCulture) + "/" + birth.Value.Day.ToString(CultureInfo.InvariantCulture);
            _year.Text = birth.Value.Year.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns true with a null date when both boxes are blank, true with the date when it
        /// parses, and false with a message otherwise.
        /// </summary>
        bool TryBirth(out DateTime? birth, out string problem)
        {
            birth = null;
            problem = string.Empty;
            string monthDay = _monthDay.Text.Trim();
            string year = _year.Text.Trim();
            // A birth date is optional, but once either box has text both must form a valid date.
            if (monthDay.Length == 0 && year.Length == 0)
            {
                return true;
            }
            DateTime parsed;
            // The boxes are joined as "month/day/year", e.g. "3/7" and "2015" give "3/7/2015",
            // which is 7 March 2015. The invariant culture is tried first, then the current
            // culture with the same patterns, where "/" stands for that culture's date separator.
            if (DateTime.TryParseExact(monthDay + "/" + year, new[] { "M/d/yyyy", "MM/dd/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                || DateTime.TryParseExact(monthDay + "/" + year, new[] { "M/d/yyyy", "MM/dd/yyyy" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
            {
                birth = parsed.Date;
                return true;
            }
            // Reached for a blank box beside a filled one, e.g. "/2015", or an impossible date
            // such as "2/30/2015".
            problem = Strings.Get("ChildRecord_BirthInvalid");
            return false;
        }

        /// <summary>
        /// Matches case-insensitively; any other value, null included, selects the blank entry.
        /// </summary>
        void SelectGender(string gender)
        {
            if (string.Equals(gender, "Male", StringComparison.OrdinalIgnoreCase))
            {
                _gender.SelectedIndex = 1;
            }
            else if (string.Equals(gender, "Female", StringComparison.OrdinalIgnoreCase))
            {
                _gender.SelectedIndex = 2;
            }
            else
            {
                _gender.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Puts a caption 24 pixels above a 36-pixel-high text box at the given position and width,
        /// and adds both to the form.
        /// </summary>
        void Place(TextBox box, string caption, int left, int top, int width, string toolTipKey)
        {
            Controls.Add(Caption(caption, left, top - 24, width));
            box.Bounds = new Rectangle(left, top, width, 36);
            box.Font = new Font("Segoe UI", 12F);
            LorleVelToolTips.Set(box, toolTipKey);
            Controls.Add(box);
        }

        static Label Caption(string text, int left, int top, int width)
        {
            return new Label { Text = text, Bounds = new Rectangle(left, top, width, 22), Font = new Font("Segoe UI", 9F), AutoSize = false };
        }

        /// <summary>
        /// Builds a 48-pixel-high button; IsLight is set to the opposite of the primary flag, and
        /// callers change both flags afterward as needed.
        /// </summary>
        static RockPillButton Pill(string text, int left, int top, int width, bool primary, string toolTipKey)
        {
            RockPillButton button = new RockPillButton { Text = text, Bounds = new Rectangle(left, top, width, 48), CenterText = true, IsPrimary = primary, IsLight = !primary, Font = new Font("Segoe UI Semibold", 12F) };
            LorleVelToolTips.Set(button, toolTipKey);
            return button;
        }

        /// <summary>
        /// An item of the household list that carries the family id, so picking it can set
        /// _familyId.
        /// </summary>
        private sealed class HouseholdChoice
        {
            public HouseholdChoice(int familyId, string caption, string familyName)
            {
                FamilyId = familyId;
                Caption = caption;
                FamilyName = familyName;
            }

            public int FamilyId { get; }
            public string Caption { get; }
            public string FamilyName { get; }

            /// <summary>
            /// The combo shows the caption, which also becomes the box's text once this item is
            /// selected.
            /// </summary>
            public override string ToString()
            {
                return Caption;
            }
        }
    }
}
