/*
 * Links the person being entered on the people screen to a household and manages the deceased flag
 * and death date. FillAddress is the common step: it copies a household's address into the person
 * fields, reading the _familiesById cache first and the database second. The household prompt, the
 * match list and the household-management entry point all end in FillAddress or LoadPerson. Shared
 * flags such as _suppressDirty, _loadingPerson, _householdPromptOpen and _syncDeceased keep
 * programmatic changes from being treated like user input. The remaining handlers open related
 * dialogs and show or hide buttons by the current user's rights, and the deceased section builds,
 * lays out, reads and saves its own controls.
 */
using PrineZo.CustomControls;
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo.Forms {
  public partial class FormPeople : Form {

        /// <summary>
        /// Clears the address fields, fills them from the household with this id and returns its
        /// name, or an empty string when there is none. An id of zero or below unlinks the person
        /// by setting _familyId to -1. A cache miss falls back to FamilyDatabase, and a row still
        /// carrying a non-positive FamilyId also unlinks the person. Callers use the returned name
        /// as a last-name candidate.
        /// </summary>
        private string FillAddress(int familyId)
        {
            // Fields are cleared first, so a household with blank parts never leaves the previous
            // person's values on screen.
            TextBoxPersonStreetAddress.Text = string.Empty;
            TextBoxPersonCity.Text = string.Empty;
            TextBoxPersonAptNum.Text = string.Empty;
            TextBoxPersonZipCode.Text = string.Empty;
            ComboBoxPersonStateRegion.SelectedItem = null;
            ComboBoxPersonCountry.SelectedItem = null;

            if (familyId <= 0)
            {
                _familyId = -1;
                PersonEntryChrome.ShowHousehold(_labelHousehold, string.Empty);
                NoteAddressSnapshot();
                return string.Empty;
            }

            // This default is always replaced before it is read, either by TryGetValue or by the
            // database call.
            FamilyDatabase.Family family = new FamilyDatabase.Family();
            if (_familiesById == null || !_familiesById.TryGetValue(familyId, out family))
            {
                family = FamilyDatabase.Instance.GetFamilyById(familyId);
                // Only rows with a positive id are cached, so a household that is not found is
                // looked up again next time.
                if (_familiesById != null && family.FamilyId > 0)
                {
                    _familiesById[family.FamilyId] = family;
                }
            }

            if (family.FamilyId <= 0)
            {
                _familyId = -1;
                PersonEntryChrome.ShowHousehold(_labelHousehold, string.Empty);
                return string.Empty;
            }

            _familyId = family.FamilyId;
            PersonEntryChrome.ShowHousehold(_labelHousehold, family.FamilyName);
            TextBoxPersonStreetAddress.Text = family.Address;
            TextBoxPersonCity.Text = family.City;
            // Marks the household's street and city text as the current baseline for
            // EntryCapitalization.
            EntryCapitalization.RememberCurrentText(TextBoxPersonStreetAddress, TextBoxPersonCity);
            TextBoxPersonAptNum.Text = family.ApartmentNumber;
            TextBoxPersonZipCode.Text = family.Zip;
            // Country and state are set together through the selector, with country passed first,
            // instead of through the two combo boxes.
            _countryStateSelector.SelectHouseholdRegion(family.Country, family.State);
            NoteAddressSnapshot();
            // A null family name is returned as an empty string.
            return family.FamilyName ?? string.Empty;
        }

        private void PersonName_TextChanged(object sender, EventArgs e)
        {
            // Programmatic fills set this flag so nothing counts as typed input.
            if (_suppressDirty) return;

            // Each typed change to a name marks the entry as edited and refreshes the
            // required-field highlighting.
            _isDirty = true;
            HighlightRequired();
        }

        /// <summary>
        /// Looks up a loaded person by id in _everyone. A non-positive id, an unloaded list or no
        /// match returns a new empty Person instead of null.
        /// </summary>
        private PeopleDatabase.Person FindLoadedPerson(int personId) {
            if (personId <= 0 || _everyone == null) return new PeopleDatabase.Person();
            int index = _everyone.FindIndex(person => person.PersonId == personId);
            return index < 0 ? new PeopleDatabase.Person() : _everyone[index];
        }

        /// <summary>
        /// Feeds the name-match list. PeopleDirectory.MatchPrefix receives the typed first and last
        /// names, plus the preferred name when NameLookupRules.DistinctNick treats it as different
        /// from the first name. Each match gets its household name and city from the cache; people
        /// whose household is not cached keep whatever those fields already held.
        /// </summary>
        private System.Collections.IEnumerable PeopleNameMatches(string first, string last) {
            string nick = NameLookupRules.DistinctNick(TextBoxPersonPreferredName.Text, first);
            List<PeopleDatabase.Person> matches = PeopleDirectory.MatchPrefix(_everyone, first, last, nick);
            // The capacity is preset to the match count, because every match is added exactly
            // once.
            List<PeopleDatabase.Person> located = new List<PeopleDatabase.Person>(matches.Count);
            foreach (PeopleDatabase.Person person in matches) {
                PeopleDatabase.Person withHousehold = person;
                // This loop reads only the cache, so typing triggers no household lookups from the
                // database here.
                if (_familiesById != null && person.FamilyId > 0 && _familiesById.TryGetValue(person.FamilyId, out FamilyDatabase.Family household)) {
                    withHousehold.HouseholdName = household.FamilyName ?? string.Empty;
                    withHousehold.HouseholdCity = household.City ?? string.Empty;
                }
                located.Add(withHousehold);
            }
            return located;
        }

        private void PeopleMatchSelected(object sender, EventArgs e) {
            // Only a match that is a Person with a positive id can be loaded.
            if (!(_contact.SelectedMatch is PeopleDatabase.Person person) || person.PersonId <= 0) {
                return;
            }
            // Loading a match replaces what was typed, so the user is asked first. Declining only
            // closes the match list and keeps the current entry.
            if (!ConfirmReplaceTypedEntry()) {
                _contact.HideMatches();
                return;
            }
            LoadPerson(person.PersonId);
            _contact.HideMatches();
            HidePersonPick();
        }

        private void ButtonChooseHousehold_Click(object sender, EventArgs e)
        {
            // Passes the current prompt token, so the token check in OpenHousehold accepts this
            // direct click.
            OpenHousehold(TextBoxPersonLastName.Text, _householdPromptToken);
        }

        /// <summary>
        /// Returns true when the user seems to be working in the everyone combo box: it has focus,
        /// its list is dropped down, or the mouse pointer is over it. The pointer test is skipped
        /// when the box is hidden or has no window handle yet.
        /// </summary>
        private bool ChoosingFromEveryoneList()
        {
            if (ReferenceEquals(ActiveControl, ComboBoxEveryone) || ComboBoxEveryone.DroppedDown) return true;
            if (!ComboBoxEveryone.Visible || !ComboBoxEveryone.IsHandleCreated) return false;
            Point inList = ComboBoxEveryone.PointToClient(Cursor.Position);
            return ComboBoxEveryone.ClientRectangle.Contains(inList);
        }

        /// <summary>
        /// Decides whether changing or leaving the last name should open the household dialog. The
        /// surname is kept in _pendingHouseholdSurname between calls: a text change stores it, and
        /// the prompt fires only when a first name is present and focus has not moved to a button
        /// other than ButtonTabNext. Nothing happens while a household is already picked, during
        /// programmatic fills or person loads, while a prompt is open, or while the form is
        /// closing.
        /// </summary>
        private void PromptHouseholdAfterLastName(string lastName, bool textChanged)
        {
            if (_householdPick != null || _suppressDirty || _loadingPerson || _householdPromptOpen || IsFormClosing) return;
            // When the user is reaching for a match, a list box or the everyone list, the pending
            // surname is dropped, so picking an existing person does not also raise a household
            // prompt.
            if (_contact.PointerIsOverMatches() || ActiveControl is ListBox || ChoosingFromEveryoneList())
            {
                _pendingHouseholdSurname = string.Empty;
                return;
            }

            // Clearing the last name cancels any pending prompt.
            if (textChanged && string.IsNullOrWhiteSpace(lastName))
            {
                _pendingHouseholdSurname = string.Empty;
                return;
            }

            if (textChanged && !string.IsNullOrWhiteSpace(lastName))
            {
                // For example, typing " Smith " stores "Smith", and a later call with textChanged
                // false reuses that stored value.
                _pendingHouseholdSurname = lastName.Trim();
            }

            Button clickedButton = ActiveControl as Button;
            // A click on any other button returns early without clearing the pending surname, so a
            // later call can still prompt with it.
            if (clickedButton != null && !ReferenceEquals(clickedButton, ButtonTabNext))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(TextBoxPersonFirstName.Text) || string.IsNullOrWhiteSpace(_pendingHouseholdSurname))
            {
                return;
            }

            // BeginInvoke needs a live window handle, so a form without one, or a disposed form,
            // stops here.
            if (!IsHandleCreated || IsDisposed) return;

            // The pending surname is used up here. The current token is captured so the queued
            // call can detect a newer change that happened before it runs.
            string surname = _pendingHouseholdSurname;
            _pendingHouseholdSurname = string.Empty;
            int promptToken = _householdPromptToken;
            // Last Name loses focus while the button click hands off — the
            // dialog belongs after THAT, not while the focus bounce is mid-flight.
            BeginInvoke((MethodInvoker)(() => OpenHousehold(surname, promptToken)));
        }

        /// <summary>
        /// Shows FormFamily modally for a surname. It stops early for a stale token, a person load
        /// in progress, an already open prompt, or a closing or disposed form. The dialog starts on
        /// the linked household, or else gets the surname as the new family name, and it is told
        /// which person is being entered. On OK with a positive selection, it either starts a new
        /// person in that household or links the current person to it.
        /// </summary>
        private void OpenHousehold(string lastName, int promptToken)
        {
            if (promptToken != _householdPromptToken || _loadingPerson || _householdPromptOpen ||
                IsFormClosing || IsDisposed) return;

            _pendingHouseholdSurname = string.Empty;
            // The flag blocks re-entry while the modal dialog runs, and the finally block lowers
            // it even after an early return or an exception.
            _householdPromptOpen = true;
            try
            {
                using (FormFamily form = new FormFamily())
                {
                    // SelectHousehold is tried only for a linked person. If it returns false, the
                    // dialog falls back to filling in the surname.
                    if (_familyId <= 0 || !form.SelectHousehold(_familyId))
                    {
                        form.FillEmptyFamilyName(lastName);
                    }
                    // For example, first name "Ann" with an empty last name gives "Ann". When both
                    // are blank, the result is empty and no pending person is set.
                    string returnName = (TextBoxPersonFirstName.Text + " " + TextBoxPersonLastName.Text).Trim();
                    if (returnName.Length > 0)
                    {
                        form.SetPendingPerson(_currentPersonId, returnName);
                    }

                    // Cancelling, or closing without a positive selection, leaves the person
                    // unchanged.
                    if (OwnedDialog.Show(this, form) != DialogResult.OK || form._selectedFamilyId <= 0) return;
                    if (form.StartPersonEntry)
                    {
                        BeginNewPersonInHousehold(form._selectedFamilyId);
                        return;
                    }

                    // The saved household changed — its cached row is stale.
                    int chosenHouseholdId = form._selectedFamilyId;
                    // Removing the cache entry makes FillAddress, called inside
                    // ApplyChosenHousehold, read the row again from the database.
                    _familiesById?.Remove(chosenHouseholdId);
                    ApplyChosenHousehold(chosenHouseholdId);
                }
            }
            finally
            {
                _householdPromptOpen = false;
            }
        }

        /// <summary>
        /// Links the current person to a household chosen in the dialog and refreshes the screen.
        /// It marks the entry dirty and refills the address. It puts the household name into the
        /// last name only through PersonEntryChrome.FillEmptyLastNameFromHousehold, then shows the
        /// address and contact groups and syncs the household picker. When
        /// _householdMove.ChooseExisting returns true, it shows the move-on-save note; otherwise it
        /// clears the inline note.
        /// </summary>
        private void ApplyChosenHousehold(int familyId)
        {
            if (familyId <= 0) return;
            _familyId = familyId;
            _isDirty = true;
            // Emptiness is read before anything can be written into the box, so the capitalization
            // baseline is reset only when the box started empty.
            bool emptyLast = string.IsNullOrWhiteSpace(TextBoxPersonLastName.Text);
            string lastName = FillAddress(_familyId);
            // FillAddress can set _familyId to -1 when the household is gone, so the id is checked
            // again before _householdMove is asked.
            bool householdNote = _familyId > 0 && _householdMove.ChooseExisting(_familyId);
            PersonEntryChrome.FillEmptyLastNameFromHousehold(TextBoxPersonLastName, lastName);
            if (emptyLast)
            {
                EntryCapitalization.RememberCurrentText(TextBoxPersonLastName);
            }
            GroupBoxPhysicalAddress.Visible = true;
            GroupBoxPersonContact.Visible = true;
            // The picker is updated only when it is not already showing this household.
            if (!(_householdPick?.SelectedItem is HouseholdChoice picked && picked.FamilyId == _familyId)) {
                ShowHouseholdInPick(_familyId);
            }
            if (householdNote)
            {
                // The household name returned by FillAddress is placed into the localized
                // move-on-save message.
                ShowInline(string.Format(Strings.Get("AddPerson_HouseholdMoveOnSave"), lastName));
            }
            else
            {
                ClearInlineNote();
            }
            HighlightRequired();
            ShowPersonPhoto();
            RefreshClassSuggestions();
        }

        /// <summary>From Manage Households: add someone to that family (new person off-list).</summary>
        public static void ShowNewPersonInHousehold(int familyId)
        {
            // The shared instance is brought to the front first: its first showing loads the form
            // and clears it, so the household is filled in after that.
            FormPeople people = Instance;
            PrineZoMain.Instance.ShowInFront(people);
            people.BeginNewPersonInHousehold(familyId);
        }

        /// <summary>
        /// Starts a fresh entry for a new member of the given household. It returns false without
        /// changes when the id is not positive, the form is disposed, the user keeps the current
        /// entry, or the household no longer exists. Otherwise it clears the form, fills the
        /// address, last name and home phone from the household, and puts focus in the first-name
        /// box.
        /// </summary>
        public bool BeginNewPersonInHousehold(int familyId)
        {
            if (familyId <= 0 || IsDisposed) return false;
            if (!ConfirmStartAnotherPerson()) return false;

            // Reads the household straight from the database rather than the cache, and stops if
            // it no longer exists; the fresh row replaces the cached one, which FillAddress reads.
            FamilyDatabase.Family hh = FamilyDatabase.Instance.GetFamilyById(familyId);
            if (hh.FamilyId <= 0) return false;
            if (_familiesById != null) _familiesById[hh.FamilyId] = hh;
            // The form is cleared before any household value is written into it.
            ClearForm();
            // The person joins an existing household, so no new household is pending.
            _newHousehold = false;
            string lastName = FillAddress(hh.FamilyId);
            // At this point _familyId is the value FillAddress just set from hh.FamilyId.
            _householdMove.Load(_familyId);
            TextBoxPersonLastName.Text = lastName ?? string.Empty;
            TextBoxPersonPhone.Text = hh.HomePhone ?? string.Empty;
            // The phone is marked as auto-filled, not typed by the user.
            NoteAutoFilled(TextBoxPersonPhone);
            // Sets the three household-filled boxes as the current capitalization baseline.
            EntryCapitalization.RememberCurrentText(TextBoxPersonLastName, TextBoxPersonStreetAddress, TextBoxPersonCity);
            PersonEntryChrome.ShowHousehold(_labelHousehold, lastName);
            ShowHouseholdInPick(hh.FamilyId);
            GroupBoxPhysicalAddress.Visible = true;
            GroupBoxPersonContact.Visible = true;
            RefreshAddPersonButton();
            HighlightRequired();
            ShowPersonPhoto();
            TextBoxPersonFirstName.Focus();
            return true;
        }

        /// <summary>
        /// Reuses the open screenshot copy of the person-details form while
        /// CapturePassLanguage.Keep accepts it. Otherwise it builds a new copy for an empty person,
        /// records it with CapturePassLanguage.Note, and shows it topmost and centred on this form.
        /// </summary>
        private void ShowPersonDetailsForScreenshot_Click(object sender, EventArgs e)
        {
            if (_screenshotPerson != null && CapturePassLanguage.Keep(_screenshotPerson))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotPerson);
                _screenshotPerson.BringToFront();
                return;
            }

            _screenshotPerson = new FormPerson(new PeopleDatabase.Person(), false);
            CapturePassLanguage.Note(_screenshotPerson);
            _screenshotPerson.TopMost = true;
            _screenshotPerson.StartPosition = FormStartPosition.CenterParent;
            OwnedDialog.ShowOwnedInFront(this, _screenshotPerson);
            _screenshotPerson.BringToFront();
        }

        /// <summary>
        /// Follows the same reuse-or-create pattern for a screenshot copy of the household form.
        /// </summary>
        private void ShowHouseholdForScreenshot_Click(object sender, EventArgs e)
        {
            if (_screenshotFamily != null && CapturePassLanguage.Keep(_screenshotFamily))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotFamily);
                _screenshotFamily.BringToFront();
                return;
            }

            _screenshotFamily = new FormFamily();
            CapturePassLanguage.Note(_screenshotFamily);
            _screenshotFamily.TopMost = true;
            _screenshotFamily.StartPosition = FormStartPosition.CenterParent;
            OwnedDialog.ShowOwnedInFront(this, _screenshotFamily);
            _screenshotFamily.BringToFront();
        }

        private void ShowImportReplaceConfirmForScreenshot_Click(object sender, EventArgs e)
        {
            // Only administrators see the sample; every other user gets no response.
            if (PrineZo.Security.UserContext.Current?.IsAdmin != true) return;
            FormImportReplaceConfirm.ShowSample(this);
        }

        /// <summary>People already saved in this family, other than the current person.</summary>
        private int OtherPeopleInHousehold() {
            // For example, a household of three saved people that includes the current person
            // gives 2.
            if (_familyId <= 0) return 0;
            int count = 0;
            foreach (var member in PeopleDatabase.Instance.GetPeopleByFamilyId(_familyId)) {
                if (member.PersonId == _currentPersonId) continue;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Shows and enables the screen's buttons according to the current user's rights. Save also
        /// needs AddPersonEntry.CanSave to accept the first and last names together with a
        /// household that is either linked or pending creation. Remove also needs a loaded person.
        /// Invite needs update rights on Members or Send access on People.
        /// </summary>
        private void ApplyActionButtons()
        {
            bool mayAdd = UserContext.CanUpdate("Members");
            bool hasPerson = _currentPersonId > 0;
            HighlightRequired();
            ButtonPeopleSave.Visible = mayAdd;
            ButtonPeopleSave.Enabled = mayAdd && AddPersonEntry.CanSave(
                TextBoxPersonFirstName.Text, TextBoxPersonLastName.Text, _familyId > 0 || _newHousehold);
            ButtonPersonRemove.Visible = mayAdd;
            ButtonPersonRemove.Enabled = mayAdd && hasPerson;

            bool mayUsers = UserContext.CanUpdate("UserManagement");
            ButtonUserManager.Visible = mayUsers;
            ButtonUserManager.Enabled = mayUsers;

            bool mayMilestones = ScreenAccessRuntime.MayOpenModule("Milestones");
            ButtonMilestones.Visible = mayMilestones;
            ButtonMilestones.Enabled = mayMilestones;

            // Only visibility is set here; the enabled state is left as it is.
            ButtonMissedWeeks.Visible = FormMissedWeeks.CurrentUserCanView();

            bool canInvite = mayAdd || ScreenAccessRuntime.Has("People", ScreenAccessLevel.Send);
            ButtonMemberInvite.Visible = canInvite;
            ButtonMemberInvite.Enabled = canInvite;

            bool canTeams = FormTeamsSchedules.CanOpen();
            ButtonTeamsSchedules.Visible = canTeams;
            ButtonTeamsSchedules.Enabled = canTeams;

            // CSV import is shown only to administrators.
            bool canImport = UserContext.Current?.IsAdmin == true;
            ButtonImportCsv.Visible = canImport;
        }

        private void ButtonTeamsSchedules_Click(object sender, EventArgs e)
        {
            FormTeamsSchedules.ShowForCurrentUser(this, ButtonTeamsSchedules);
        }

        private void ButtonMilestones_Click(object sender, EventArgs e)
        {
            // The button's visibility depends on MayOpenModule, but opening the dialog also needs
            // update rights on Milestones; without them, a warning is shown.
            if (!PrineZo.Security.UserContext.CanUpdate("Milestones")) {
                OwnedDialog.ShowMessage(this, Strings.Get("Milestones_Permission"),
                    Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (FormMilestones form = new FormMilestones()) {
                OwnedDialog.Show(this, form);
            }
        }

        private void ButtonMissedWeeks_Click(object sender, EventArgs e)
        {
            // ShowForStaff returns the id of a person to open; zero or below means none was
            // chosen.
            int personId = FormMissedWeeks.ShowForStaff(this);
            if (personId > 0)
            {
                LoadPerson(personId);
            }
        }

        private void ShowMissedWeeksForScreenshot_Click(object sender, EventArgs e)
        {
            if (_screenshotMissed != null && CapturePassLanguage.Keep(_screenshotMissed))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotMissed);
                _screenshotMissed.BringToFront();
                return;
            }

            _screenshotMissed = new FormMissedWeeks(true);
            CapturePassLanguage.Note(_screenshotMissed);
            _screenshotMissed.TopMost = true;
            _screenshotMissed.StartPosition = FormStartPosition.CenterParent;
            OwnedDialog.ShowOwnedInFront(this, _screenshotMissed);
            _screenshotMissed.BringToFront();
        }

        /// <summary>
        /// Opens the shared people screen on the given person for users with access to Members.
        /// Non-positive ids are ignored.
        /// </summary>
        public static void ShowPerson(int personId) {
            if (personId <= 0 || !PrineZo.Security.UserContext.CanAccess("Members"))
                return;
            FormPeople form = Instance;
            PrineZoMain.Instance.ShowInFront(form);
            form.LoadPerson(personId);
        }

        /// <summary>
        /// Builds the invite candidates from every loaded person. While the dialog is open, it
        /// replaces MemberInviteDispatch.IsChurchMember with a test against _activeMemberIds. The
        /// finally block restores the previous predicate even if the dialog throws. When
        /// _activeMemberIds is null, the existing predicate stays in place.
        /// </summary>
        private void ButtonMemberInvite_Click(object sender, EventArgs e) {
            if (!PrineZo.Security.UserContext.CanUpdate("Members") && !ScreenAccessRuntime.Has("People", ScreenAccessLevel.Send)) {
                OwnedDialog.ShowMessage(this, Strings.MemberInvite_NeedPermission, Strings.MemberInvite_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var candidates = new List<PrineZo.MemberInvitePerson>();
            foreach (PeopleDatabase.Person person in _everyone) {
                candidates.Add(new PrineZo.MemberInvitePerson {
                    PersonId = person.PersonId, Name = (person.FirstName + " " + person.LastName).Trim(),
                    Email = person.Email ?? string.Empty });
            }
            var previousPredicate = PrineZo.MemberInviteDispatch.IsChurchMember;
            try {
                if (_activeMemberIds != null) {
                    // The set is captured in a local, so the lambda keeps testing against it even
                    // if the field is reassigned while the dialog is open.
                    var ids = _activeMemberIds;
                    PrineZo.MemberInviteDispatch.IsChurchMember = id => ids.Contains(id);
                }
                using (PrineZo.Forms.FormMemberInvites invites = new PrineZo.Forms.FormMemberInvites(
                        candidates, _currentPersonId)) {
                    OwnedDialog.Show(this, invites);
                }
            }
            finally {
                PrineZo.MemberInviteDispatch.IsChurchMember = previousPredicate;
            }
        }

        private void ButtonImportCsv_Click(object sender, EventArgs e)
        {
            // The everyone list is reloaded only when the import dialog returns OK.
            if (PrineZo.FormMembershipImport.ShowForAdmin(this) == DialogResult.OK)
            {
                UpdateEveryoneList();
            }
        }

        // -----------------------------------------------------------------
        // Deceased status
        // -----------------------------------------------------------------

        private void InstallDeceasedStatus()
        {
            // Builds the deceased controls in code and adds them to PanelBody. They are the
            // deceased toggle, a toggle for showing deceased people in the everyone list, and a
            // panel with a caption, an M/d text box, a year spinner, a calendar button and a hint.
            // PlaceDeathDate positions them later. The method ends by applying edit rights and
            // showing an empty date, which hides the panel while the toggle is off.
            _deceasedToggle = new RockToggle {
                Name = "ToggleDeceased",
                Text = Strings.Get("People_Deceased"),
                Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = DeceasedInk,
                Size = new Size(280, 56),
                TabStop = false
            };
            LorleVelToolTips.Set(_deceasedToggle, "People_Deceased_ToolTip", false);
            // Toggling goes through ApplyDeceasedAccess, which enables the date inputs and shows
            // or hides the panel.
            _deceasedToggle.CheckedChanged += (_, _) => DeceasedToggleChanged();
            PanelBody.Controls.Add(_deceasedToggle);

            _showDeceased = new RockToggle {
                Name = "ToggleShowDeceased",
                Text = Strings.Get("People_ShowDeceased"),
                Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = DeceasedInk,
                Size = new Size(280, 56),
                TabStop = false,
                Checked = false
            };
            LorleVelToolTips.Set(_showDeceased, "People_ShowDeceased_ToolTip", false);
            _showDeceased.CheckedChanged += (_, _) => {
                // Ignore changes made while the list is being refilled.
                if (_refreshingEveryone) return;
                FillEveryoneList(_currentPersonId);
            };
            PanelBody.Controls.Add(_showDeceased);

            _deathPanel = new Panel {
                Name = "PanelDeathDate",
                BackColor = Color.White,
                ForeColor = DeceasedInk,
                Visible = false
            };

            Label caption = new Label {
                Name = "LabelDeathDate",
                Text = Strings.Get("People_DeathDate"),
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                AutoSize = false,
                AutoEllipsis = true
            };

            _deathMonth = new TextBox {
                Name = "TextBoxDeathMonthDay",
                Font = new Font("Segoe UI", 14F),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                PlaceholderText = "M/d"
            };
            LorleVelToolTips.Set(_deathMonth, "People_DeathMonthDay_ToolTip", false);
            PrineZo.UI.TextBoxMic.Skip(_deathMonth);

            // The spinner allows years from 1800 to 2200 and defaults to this year; ShowDeathDate
            // clamps any year into this range.
            _deathYear = new NumericUpDown {
                Name = "DeathYear",
                Font = new Font("Segoe UI", 14F),
                ForeColor = DeceasedInk,
                BackColor = Color.White,
                Minimum = 1800, Maximum = 2200,
                Value = DateTime.Today.Year
            };
            LorleVelToolTips.Set(_deathYear, "People_DeathYear_ToolTip", false);

            // The button shows only an icon, so AccessibleName gives it a name for assistive
            // tools.
            RockPillButton pick = new RockPillButton {
                Name = "ButtonDeathPick",
                Text = string.Empty,
                AccessibleName = Strings.Get("People_DeathPick"),
                Icon = Properties.Resources.LucideCalendar,
                Size = new Size(44, 44),
                IsLight = true,
                ForeColor = DeceasedInk
            };
            pick.SetChromeFace(Color.White);
            LorleVelToolTips.Set(pick, "People_DeathPick_ToolTip", false);
            pick.Click += (_, _) => PickDeathDate();

            _deathHint = new Label {
                Name = "LabelDeathHint",
                Text = Strings.Get("People_DeathMonthDay_ToolTip"),
                Font = new Font("Segoe UI", 10F),
                ForeColor = DeathHintInk(),
                BackColor = Color.White,
                AutoSize = false,
                AutoEllipsis = false,
                UseMnemonic = false,
                TextAlign = ContentAlignment.TopLeft
            };

            _deathPanel.Controls.Add(caption);
            _deathPanel.Controls.Add(_deathMonth);
            _deathPanel.Controls.Add(_deathYear);
            _deathPanel.Controls.Add(pick);
            _deathPanel.Controls.Add(_deathHint);
            PanelBody.Controls.Add(_deathPanel);

            ApplyDeceasedAccess();
            ShowDeathDate(null);
        }

        /// <summary>
        /// High-contrast mode uses the system text colour; otherwise the hint uses a mid grey.
        /// </summary>
        private static Color DeathHintInk() =>
            SystemInformation.HighContrast ? SystemColors.ControlText : Color.FromArgb(80, 80, 80);

        /// <summary>
        /// Lays out the death-date panel inside the given host rectangle, in client coordinates.
        /// </summary>
        private void PlaceDeathDate(Rectangle host)
        {
            // The hint's text and colour are re-read on every layout. The text is measured wrapped
            // to the host width minus 12, with a floor of 40 pixels, and given at least 16 pixels
            // of height, or none when blank. For example, a width of 300 wraps at 288, and a
            // two-line hint measuring 34 high reserves 36.
            if (_deathPanel == null || host.Width <= 0) return;
            int hintH = 0;
            if (_deathHint != null) {
                _deathHint.Text = Strings.Get("People_DeathMonthDay_ToolTip");
                _deathHint.ForeColor = DeathHintInk();
                int wrap = Math.Max(40, host.Width - 12);
                var hintSize = TextRenderer.MeasureText(_deathHint.Text, _deathHint.Font,
                    new Size(wrap, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
                hintH = string.IsNullOrWhiteSpace(_deathHint.Text) ? 0 : Math.Max(16, hintSize.Height + 2);
            }

            PeopleFormLayout.DeathDateLayout layout = PeopleFormLayout.PlaceDeathDate(host.Width, hintH);
            _deathPanel.SetBounds(host.X, host.Y, host.Width, layout.PanelHeight);

            Label caption = null;
            RockPillButton pick = null;
            // The caption and the pick button are not kept in fields, so they are found by type
            // among the panel's children. The hint is skipped first because it is also a Label.
            foreach (Control inner in _deathPanel.Controls) {
                if (inner == _deathHint) continue;
                if (inner is Label l) caption = l;
                else if (inner is RockPillButton p) pick = p;
            }
            caption?.SetBounds(layout.Caption.X, layout.Caption.Y, layout.Caption.Width, layout.Caption.Height);
            _deathMonth?.SetBounds(layout.Month.X, layout.Month.Y, layout.Month.Width, layout.Month.Height);
            _deathYear?.SetBounds(layout.Year.X, layout.Year.Y, layout.Year.Width, layout.Year.Height);
            pick?.SetBounds(layout.Pick.X, layout.Pick.Y, layout.Pick.Width, layout.Pick.Height);
            if (_deathHint != null) {
                // When the layout gives the hint zero height, the hint is hidden instead of being
                // placed.
                if (layout.Hint.Height > 0) {
                    _deathHint.SetBounds(layout.Hint.X, layout.Hint.Y, layout.Hint.Width, layout.Hint.Height);
                    _deathHint.Visible = true;
                } else {
                    _deathHint.Visible = false;
                }
            }

            // Brings the panel to the front so other PanelBody controls cannot cover it.
            _deathPanel.BringToFront();
        }

        /// <summary>
        /// Shows a death date in the M/d box and the year spinner, or clears the box and shows this
        /// year when the date is null. For example, 2 March 1950 gives "3/2" (with the culture's
        /// date separator) and 1950, and a year of 1790 would be shown as 1800. Access and
        /// visibility are reapplied after _syncDeceased is lowered, so a visibility change can
        /// trigger a relayout.
        /// </summary>
        private void ShowDeathDate(DateTime? death)
        {
            _syncDeceased = true;
            try {
                if (_deathMonth != null) {
                    _deathMonth.Text = death.HasValue
                        ? death.Value.ToString("M/d", CultureInfo.CurrentCulture)
                        : string.Empty;
                }
                if (_deathYear != null) {
                    decimal year = death.HasValue ? death.Value.Year : DateTime.Today.Year;
                    _deathYear.Value = Math.Min(_deathYear.Maximum, Math.Max(_deathYear.Minimum, year));
                }
            }
            finally {
                _syncDeceased = false;
            }
            ApplyDeceasedAccess();
        }

        /// <summary>
        /// Sets the toggle from the loaded person while _syncDeceased is raised. Its CheckedChanged
        /// path still updates access and visibility but skips the full screen relayout. The
        /// person's death date is shown afterwards.
        /// </summary>
        private void ShowDeceasedStatus(PeopleDatabase.Person person)
        {
            _syncDeceased = true;
            try {
                if (_deceasedToggle != null) _deceasedToggle.Checked = person.Deceased;
            }
            finally {
                _syncDeceased = false;
            }
            ShowDeathDate(person.DeathDate);
        }

        private void ClearDeceasedStatus()
        {
            // Same guarded reset as ShowDeceasedStatus, but for an empty entry: the toggle is
            // turned off and no date is shown.
            _syncDeceased = true;
            try {
                if (_deceasedToggle != null) _deceasedToggle.Checked = false;
            }
            finally {
                _syncDeceased = false;
            }
            ShowDeathDate(null);
        }

        /// <summary>
        /// Enables the deceased toggle according to PersonStatus.MayEdit. The date inputs and the
        /// pick button are enabled only when editing is allowed and the toggle is on. Panel
        /// visibility is synced last.
        /// </summary>
        private void ApplyDeceasedAccess()
        {
            bool mayEdit = PersonStatus.MayEdit(null);
            bool deceased = _deceasedToggle != null && _deceasedToggle.Checked;

            if (_deceasedToggle != null) _deceasedToggle.Enabled = mayEdit;

            bool datesHere = mayEdit && deceased;
            if (_deathMonth != null) _deathMonth.Enabled = datesHere;
            if (_deathYear != null) _deathYear.Enabled = datesHere;
            if (_deathPanel != null) {
                foreach (Control c in _deathPanel.Controls) {
                    if (c is RockPillButton p) p.Enabled = datesHere;
                }
            }
            SyncDeathDateVisibility();
        }

        /// <summary>
        /// Shows the death panel exactly when the toggle is on, then relayouts the screen. The
        /// relayout is skipped before layout is ready, during a person load, during a deceased
        /// sync, or while a layout is already running.
        /// </summary>
        private void SyncDeathDateVisibility()
        {
            bool deceased = _deceasedToggle != null && _deceasedToggle.Checked;
            if (_deathPanel != null && _deathPanel.Visible != deceased) _deathPanel.Visible = deceased;
            if (!_peopleLayoutReady || _loadingPerson || _syncDeceased || _applyingPeopleLayout) return;
            ApplyPeopleScreenLayout();
        }

        private void DeceasedToggleChanged()
        {
            ApplyDeceasedAccess();
        }

        // -----------------------------------------------------------------
        // Parsing and saving
        // -----------------------------------------------------------------

        private bool TryReadDeathDate(out DateTime? death, out string problem)
        {
            // Reads the death date from the inputs. It succeeds with null when the toggle is off
            // or the M/d box is blank, so a deceased person may have no date. It fails with a
            // localized message when TryDeathDate rejects the text with the spinner's year; a
            // missing spinner passes year 0.
            death = null;
            problem = string.Empty;
            if (_deceasedToggle == null || !_deceasedToggle.Checked) return true;
            string monthDay = _deathMonth?.Text ?? string.Empty;
            if (monthDay.Trim().Length == 0) return true;
            int year = _deathYear == null ? 0 : (int)_deathYear.Value;
            if (!TryDeathDate(monthDay, year, out DateTime parsed)) {
                problem = Strings.Get("People_DeathDateInvalid");
                return false;
            }
            // Only the date part is kept.
            death = parsed.Date;
            return true;
        }

        /// <summary>
        /// Saves the deceased flag and death date for the person.
        /// </summary>
        private bool TrySaveDeceased(int personId, out string problem)
        {
            problem = string.Empty;
            // When the user may not edit status, or the toggle does not exist, nothing is saved
            // and success is reported. A false result from SaveDeceased becomes a localized
            // failure message.
            if (!PersonStatus.MayEdit(null) || _deceasedToggle == null) return true;
            if (!TryReadDeathDate(out DateTime? death, out problem)) return false;
            if (!PeopleDatabase.Instance.SaveDeceased(personId, _deceasedToggle.Checked, death)) {
                problem = Strings.Get("People_DeceasedSaveFailed");
                return false;
            }
            return true;
        }
  }

}
