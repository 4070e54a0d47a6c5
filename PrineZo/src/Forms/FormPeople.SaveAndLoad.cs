/*
 * Saves and loads one person on the People form. The save button checks permission, names, contact
 * details, the password boxes and any shared address change, then calls
 * SaveSelectedPersonChangesToDatabase. That method validates further, builds the person and
 * household records, screens a new person for duplicates, writes through HouseholdPersonSave, and
 * then writes the side data keyed by the new id. LoadPerson and ClearForm fill or empty the boxes
 * while _suppressDirty is set, so filling them does not mark the form as edited. Removal, the
 * deferred close path, the Enter key, and the runtime-built website badge and passkey controls
 * share _currentPersonId, _familyId and the dirty flags.
 */
using PrineZo.Database;
using PrineZo.Forms;
using PrineZo.HelpForms;
using LorleVel.HostedDb;
using LorleVel.Tithely;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    public partial class FormPeople : System.Windows.Forms.Form
    {
        /// <summary>
        /// Applies the visible edit boxes to the database.
        /// </summary>
        private bool SaveSelectedPersonChangesToDatabase(out string problem)
        {
            // Every return path below assigns its own message, and success assigns an empty
            // string, so callers always see the specific reason.
            problem = "The changes could not be saved.";

            // A null message means the first and last names pass the name rules.
            string nameProblem = PersonNameRules.Message(
                TextBoxPersonFirstName.Text, TextBoxPersonLastName.Text);
            if (nameProblem != null)
            {
                // Red outlines so the box can be seen.
                HighlightRequired();
                // AllowSave gets the rejected names, a form label and the current id before the
                // method returns false; its return value is not read here.
                PersonNameRules.AllowSave(TextBoxPersonFirstName.Text,
                    TextBoxPersonLastName.Text, "People form", _currentPersonId, false);
                problem = nameProblem;
                return false;
            }

            // The year and date readers run in turn, and the first one that fails ends the save
            // with its message. Nothing is written while any of them is unreadable.
            if (!TryBirthYear(out int? dropBirthYear, out string dobProblem))
            {
                problem = dobProblem;
                return false;
            }

            if (!TryReadMemberSince(out DateTime? dropMemberSince, out string memberSinceProblem))
            {
                problem = memberSinceProblem;
                return false;
            }

            if (!TryReadDeathDate(out DateTime? dropDeceasedOn, out string deceasedProblem))
            {
                problem = deceasedProblem;
                return false;
            }

            // Gender is required before a People form can be saved.
            if (!PeopleGenderChosen())
            {
                problem = Strings.Get("People_GenderRequired");
                // The gender list sits in the more-details panel, so the panel is shown first and
                // the focus then lands on a visible control.
                if (_moreDetailsPanel != null) _moreDetailsPanel.Visible = true;
                _genderList?.Focus();
                return false;
            }

            // The password is read early and only kept; it is written once the person has an
            // id, which is not true for a brand new save.
            if (!TryReadWebsitePasswordChange(out string newWebsitePassword,
                out bool clearWebsitePassword, out string passwordProblem))
            {
                // A null message from the reader falls back to a generic password message.
                problem = passwordProblem ?? "The website password could not be saved.";
                return false;
            }

            // Refreshes the phone hint from the current box before the number is prepared for
            // saving.
            ShowPhoneHint();

            // FamilyForSave decides which family id to store. When householdFollowed is true, the
            // form's own family id is replaced by that choice (or by -1 when it gives none), and
            // the new-household flag takes the tracker's pending state.
            int dropFamilyId = _householdMove.FamilyForSave(_familyId, _newHousehold, out bool householdFollowed);
            if (householdFollowed)
            {
                SimpleFileLogger.LogWarning(
                    $"People ignored household {_familyId} for person {_currentPersonId} because that household was not chosen for the person on screen.", null);
                _familyId = dropFamilyId > 0 ? dropFamilyId : -1;
                _newHousehold = _householdMove.PendingNew;
            }

            // A person not yet saved is prepared with id 0. textPrepared is stored as the textable
            // flag only after the person row is written.
            string preparedPhone = PhoneNumbers.PrepareSave(
                _currentPersonId > 0 ? _currentPersonId : 0, TextBoxPersonPhone.Text,
                out bool textPrepared);
            // PersonId 0 marks a new person and FamilyId 0 means no family, while the form's own
            // fields use -1 for "none".
            var person = new PeopleDatabase.Person
            {
                PersonId = _currentPersonId > 0 ? _currentPersonId : 0,
                FirstName = TextBoxPersonFirstName.Text.Trim(),
                LastName = TextBoxPersonLastName.Text.Trim(),
                PreferredName = TextBoxPersonPreferredName.Text.Trim(),
                CellPhone = preparedPhone,
                Email = TextBoxPersonEmail.Text.Trim(),
                Comments = TextBoxPersonComments.Text,
                FamilyId = dropFamilyId > 0 ? dropFamilyId : 0
            };
            // Runs after the main fields are set and before the checks below read Prefix,
            // MiddleName, Suffix, BirthDate and Gender from the person.
            CopyMoreDetails(ref person);

            // Becomes true only when a new person shares a name with existing people and the user
            // chose to continue anyway; it is passed on to TrySave.
            bool dropOdbcFallback = false;
            // Built from the address boxes. An empty state or country selection passes null, and
            // the state goes through NormalizeStoredRegion first.
            var household = AddPersonEntry.NewHousehold(
                TextBoxPersonLastName.Text, TextBoxPersonPhone.Text,
                TextBoxPersonStreetAddress.Text, TextBoxPersonAptNum.Text,
                TextBoxPersonCity.Text,
                CountryStateSelector.NormalizeStoredRegion(ComboBoxPersonStateRegion.SelectedItem?.ToString()),
                TextBoxPersonZipCode.Text, ComboBoxPersonCountry.SelectedItem?.ToString());
            // A household is written as a new place only when a new household is pending, or when
            // neither the household nor the person has a family yet. Otherwise the household takes
            // the person's family id, so the existing household row is updated. The phone box is the
            // person's cell, so that household keeps its own home phone; and with no country on the
            // form no state could be shown or chosen, so it keeps its own state and country too.
            bool placeIntended = _householdMove.PendingNew || (household.FamilyId <= 0 && person.FamilyId <= 0);
            // Example: an existing person in family 12 with no pending new household gives
            // placeIntended false. The household takes id 12 and the stored home phone of family
            // 12, plus that family's state and country when no country is selected.
            if (!placeIntended)
            {
                household.FamilyId = person.FamilyId;
                FamilyDatabase.Family stored = FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
                household.HomePhone = stored.HomePhone;
                if (ComboBoxPersonCountry.SelectedItem == null)
                {
                    household.State = stored.State;
                    household.Country = stored.Country;
                }
            }

            // Only a new person goes through the distinguisher and same-name checks; an existing
            // person goes straight to the save.
            if (person.PersonId <= 0)
            {
                // A new person needs at least one detail that sets them apart. Without one, the
                // comments box is marked and the user is asked for a comment.
                if (!PersonIdentity.HasDistinguisher(
                    person.CellPhone, person.Email, household.Address, person.Comments,
                    person.Prefix, person.MiddleName, person.Suffix,
                    person.BirthDate, person.PreferredName, person.FirstName,
                    person.Gender))
                {
                    PersonCommentPrompt.Highlight(TextBoxPersonComments);
                    problem = Strings.Get("PersonDistinct_NeedComment");
                    return false;
                }

                // Removes that mark once the check passes, so it does not linger from an earlier
                // attempt.
                PersonCommentPrompt.Clear(TextBoxPersonComments);

                // Looks up possible duplicates by first and last name, with an empty middle name
                // argument.
                var matches = PeopleDatabase.Instance.GetPeopleByName(
                    person.FirstName, person.LastName, "");
                if (matches.Count > 0)
                {
                    // Cancel stops the save. UseExisting loads the chosen person in place of the
                    // typed one and stops without writing anything. Any other choice continues as
                    // a new person and sets the fallback flag.
                    var choice = PersonNameChoice.Ask(this, matches);
                    if (choice.Decision == PersonNameDecision.Cancel)
                    {
                        problem = Strings.Get("PersonMatch_NeedChoice");
                        return false;
                    }
                    if (choice.Decision == PersonNameDecision.UseExisting)
                    {
                        person = choice.Person;
                        LoadPerson(person.PersonId);
                        problem = Strings.Get("PersonMatch_Loaded");
                        return false;
                    }
                    dropOdbcFallback = true;
                }
            }

            // TrySave writes the person and household, and receives placeIntended and the fallback
            // flag. Its result carries the saved ids or a problem and duplicate flag.
            var persisted = HouseholdPersonSave.TrySave(
                person, household, placeIntended, dropOdbcFallback);
            if (!persisted.Saved)
            {
                // On a duplicate, the contact panel lists people with the same first, middle and
                // last name.
                if (persisted.Duplicate)
                {
                    _contact.SetMatches(PeopleDatabase.Instance.GetPeopleByName(
                        person.FirstName, person.LastName, person.MiddleName), "ListLabel");
                }
                problem = persisted.Problem;
                return false;
            }

            // From here on the person exists. The form takes the stored ids, drops the pending new
            // household and reloads the tracker for the saved family. Every later step is keyed by
            // _currentPersonId, which is why the password and side data are written only now.
            _currentPersonId = persisted.PersonId;
            _familyId = persisted.FamilyId;
            _newHousehold = false;
            _householdMove.Load(persisted.FamilyId);

            // The textable flag is written apart from the person row. The loaded phone and flag
            // are updated so later hints compare against what was just saved.
            PeopleDatabase.Instance.SetCellPhoneTextable(_currentPersonId, textPrepared);
            _loadedPhone = preparedPhone;
            _loadedTextable = textPrepared;

            // The address snapshot is the baseline for the shared-address question in
            // ButtonPeopleSave_Click, so the next save asks only if the address changes again.
            NoteAddressSnapshot();
            NoteAllAutoFilled();   // the form is now in step with the database
            SaveSpouseLink();

            // A failure from here on stops the remaining steps, but the person and household
            // already written stay saved.
            if (!SaveMemberSince(_currentPersonId, CheckBoxChurchMember.Checked))
            {
                problem = "The person was saved, but church membership could not be updated.";
                return false;
            }

            // The prospect category is set only when the prospect box exists, is checked, and the
            // member box is not checked. For example, member and prospect both checked stores
            // false.
            if (!CanvassDatabase.Instance.SetProspectCategory(
                _currentPersonId, _prospect != null && _prospect.Checked && !CheckBoxChurchMember.Checked))
            {
                problem = Strings.Get("Canvass_LoadFailed");
                return false;
            }

            // Uses the same rule as prospect: a church member is never stored as unconfirmed.
            bool dropUnconfirmed = _unconfirmed != null && _unconfirmed.Checked && !CheckBoxChurchMember.Checked;
            if (!CanvassDatabase.Instance.SetUnconfirmed(_currentPersonId, dropUnconfirmed))
            {
                problem = Strings.Get("People_UnconfirmedSaveFailed");
                return false;
            }
            // Keeps the in-memory unconfirmed set in step with what was just stored.
            if (dropUnconfirmed) _categoryIds.Unconfirmed.Add(_currentPersonId);
            else _categoryIds.Unconfirmed.Remove(_currentPersonId);

            // Uses the values read at the top of the method. The boxes are not emptied until
            // ResetWebsitePasswordBoxes below.
            if (!SaveWebsitePassword(_currentPersonId, newWebsitePassword,
                clearWebsitePassword, out string dropPasswordProblem))
            {
                problem = dropPasswordProblem;
                return false;
            }
            // Keep the in-memory set in step so the password status refreshes without
            // re-reading it from the database.
            if (_websiteSignInIds != null)
            {
                // When newWebsitePassword is null and clear is false, the boxes were left empty,
                // so the set is left unchanged.
                if (clearWebsitePassword) _websiteSignInIds.Remove(_currentPersonId);
                else if (newWebsitePassword != null) _websiteSignInIds.Add(_currentPersonId);
            }
            // The boxes are emptied only after the write succeeds, so a failed write above leaves
            // the typed password in place for another try.
            ResetWebsitePasswordBoxes();

            SavePersonGrade();

            // Shown after the set was updated, so HasWebsitePassword reports the new state.
            ShowWebsitePasswordStatus(_currentPersonId);
            ShowPasskeys(_currentPersonId);

            if (!SavePeopleNewsletter())
            {
                problem = "The person was saved, but the newsletter choice could not be stored.";
                return false;
            }

            if (!SaveOverdueChoice())
            {
                problem = "The person was saved, but the overdue alert choice could not be stored.";
                return false;
            }

            if (!TrySaveDeceased(_currentPersonId, out string deceasedSaveProblem))
            {
                problem = deceasedSaveProblem;
                return false;
            }

            // Task and class lists are refreshed only once every write above has succeeded.
            RefreshPersonFollowUpTasks();
            RefreshClassSuggestions();

            // An empty problem string tells the caller the save succeeded.
            problem = string.Empty;
            return true;
        }

        /// <summary>
        /// Reads the website password boxes, checked against the minimum password length.
        /// </summary>
        private bool TryReadWebsitePasswordChange(out string newPassword, out bool clear, out string error)
        {
            // The minimum length is loaded from the sign-in security settings on each call. The
            // new password comes back null when there is nothing to set.
            return PrineZo.Security.MemberWebsitePassword.TryReadChange(
                TextBoxWebsitePassword.Text, TextBoxWebsitePasswordConfirm.Text,
                CheckBoxRemoveWebsitePassword.Checked, out newPassword, out clear, out error,
                SignInSecurityDatabase.Load().MinPasswordLength);
        }

        /// <summary>
        /// Writes or removes the website password once the person has an id.
        /// </summary>
        private static bool SaveWebsitePassword(int personId, string newPassword, bool clear, out string problem)
        {
            // Clearing takes precedence over a new password. With neither, nothing is written and
            // the method reports success.
            if (clear)
            {
                if (!PeopleDatabase.Instance.ClearWebsitePassword(personId))
                {
                    problem = "The person was saved, but the website password could not be removed.";
                    return false;
                }
            }
            else if (newPassword != null && !PeopleDatabase.Instance.SetWebsitePassword(personId, newPassword))
            {
                problem = "The person was saved, but the website password could not be saved.";
                return false;
            }

            problem = string.Empty;
            return true;
        }

        /// <summary>
        /// Both password boxes revert to empty, without marking the form as changed.
        /// </summary>
        private void ResetWebsitePasswordBoxes()
        {
            // Keeps the caller's suppression state and restores it at the end. Calls from
            // LoadPerson or ClearForm, which already suppress, therefore do not lift suppression
            // early.
            bool drop = _suppressDirty;
            _suppressDirty = true;
            TextBoxWebsitePassword.Text = string.Empty;
            TextBoxWebsitePasswordConfirm.Text = string.Empty;
            // Any CheckedChanged this raises sees _suppressDirty set, so it enables the boxes
            // without marking the form dirty.
            CheckBoxRemoveWebsitePassword.Checked = false;
            // Enabled explicitly, because the remove box handler only runs when the check state
            // actually changes.
            TextBoxWebsitePassword.Enabled = true;
            TextBoxWebsitePasswordConfirm.Enabled = true;
            _suppressDirty = drop;
        }

        /// <summary>
        /// Whether a person has a saved website password, from the in-memory set when there is one.
        /// </summary>
        private bool HasWebsitePassword(int personId)
        {
            // An id of zero or less is an unsaved person and never has a password.
            if (personId <= 0) return false;
            // When the set exists it is the only source consulted; the save path keeps it current.
            if (_websiteSignInIds != null) return _websiteSignInIds.Contains(personId);
            // No cache — ask the database.
            return PeopleDatabase.Instance.HasWebsitePassword(personId);
        }

        private void ShowWebsitePasswordStatus(int personId)
        {
            bool has = personId > 0 && HasWebsitePassword(personId);
            LabelWebsitePasswordStatus.Text = has
                ? "A website password is saved for this person."
                : "No website password is saved.";
        }

        private void CheckBoxRemoveWebsitePassword_CheckedChanged(object sender, EventArgs e)
        {
            // Removing a password and typing a new one exclude each other, so the boxes are
            // disabled and emptied while removal is checked.
            bool removing = CheckBoxRemoveWebsitePassword.Checked;
            TextBoxWebsitePassword.Enabled = !removing;
            TextBoxWebsitePasswordConfirm.Enabled = !removing;
            if (removing)
            {
                TextBoxWebsitePassword.Text = string.Empty;
                TextBoxWebsitePasswordConfirm.Text = string.Empty;
            }
            // A user change marks the form dirty; changes made while _suppressDirty is set do not.
            if (!_suppressDirty) _isDirty = true;
        }

        /// <summary>
        /// Same as SaveMemberSince under a second name.
        /// </summary>
        private bool SavePersonToChurchMembersTable(int personId, bool isChurchMember) =>
            SaveMemberSince(personId, isChurchMember);

        private void ButtonUserManager_Click(object sender, EventArgs e)
        {
            // Without update rights on user management, the user is told so and nothing opens.
            if (!PrineZo.Security.UserContext.CanUpdate("UserManagement"))
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Access Denied", "You do not have permission to access User Management.", "OK", false, "", "", false, "", false);
                return;
            }

            // Set by the callback, so the button can be disabled once the manager window is
            // actually shown.
            FormUserManager shown = null;
            OpeningFeedback.Run(
                this, ButtonUserManager,
                () => FormUserManager.GetInstance(),
                form =>
                {
                    shown = form as FormUserManager;
                    if (shown == null || shown.IsDisposed) return;

                    // When the manager closes, ApplyActionButtons recomputes this form's buttons.
                    shown.FormClosed += (_, _) => { ApplyActionButtons(); };
                    OwnedDialog.ShowOwnedInFront(this, shown);
                    ConditionallyOpenVirtualKeyboard(shown);
                },
                !FormUserManager.HasLiveInstance, false);

            // Disabled only when the window exists, is not disposed and is visible.
            if (shown != null && !shown.IsDisposed && shown.Visible)
                ButtonUserManager.Enabled = false;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // In a single-line text box, Enter and Shift+Enter move to the next field. A multiline
            // box that accepts returns keeps the keypress for a new line.
            if (keyData == Keys.Enter || keyData == (Keys.Shift | Keys.Enter))
            {
                if (this.ActiveControl is TextBox tb)
                {
                    if (tb.Multiline && tb.AcceptsReturn) return base.ProcessCmdKey(ref msg, keyData);
                    MoveToNext();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ClearForm()
        {
            // A held household prompt must not outlive the page it was confirming.
            _pendingHouseholdSurname = string.Empty;
            _householdPromptToken++;
            // Setting the boxes below raises change events. Suppression keeps them from marking
            // the form dirty, and it is lifted only after _isDirty is reset.
            _suppressDirty = true;
            TextBoxPersonFirstName.Text = string.Empty;
            TextBoxPersonLastName.Text = string.Empty;
            PrineZo.CustomControls.PersonEntryChrome.ShowHousehold(_labelHousehold, string.Empty);
            TextBoxPersonPreferredName.Text = string.Empty;
            TextBoxPersonPhone.Text = string.Empty;
            TextBoxPersonEmail.Text = string.Empty;
            TextBoxPersonStreetAddress.Text = string.Empty;
            TextBoxPersonCity.Text = string.Empty;
            TextBoxPersonAptNum.Text = string.Empty;
            ComboBoxPersonStateRegion.SelectedItem = null;
            TextBoxPersonZipCode.Text = string.Empty;
            ComboBoxPersonCountry.SelectedItem = null;
            TextBoxPersonComments.Text = string.Empty;
            ResetWebsitePasswordBoxes();
            ShowWebsitePasswordStatus(0);
            ShowPasskeys(0);
            GroupBoxPersonContact.Visible = true;
            GroupBoxPhysicalAddress.Visible = true;
            ButtonPersonRemove.Visible = false;
            _contact.HideMatches();
            HidePersonPick();
            LabelIsChurchMember.Visible = false;
            CheckBoxChurchMember.Checked = false;
            if (_prospect != null) _prospect.Checked = false;
            if (_unconfirmed != null) _unconfirmed.Checked = false;
            ClearDeceasedStatus();
            ClearMemberSince();
            _householdMove.Clear();
            ClearInlineNote();
            ShowPeopleNewsletter(0);
            // -1 means no person is loaded, and the save treats any id of zero or less as a new
            // person.
            _currentPersonId = -1;
            _loadedPhone = string.Empty;
            // An empty form starts with the phone treated as textable.
            _loadedTextable = true;
            ShowPhoneHint();
            _familyId = -1;
            ResetAutoFillBaseline();
            ClearAddPersonFields();
            ClearSpouse();

            // Reset only when something is selected. The handler ignores -1 in any case, so no
            // person is loaded by this.
            if (ComboBoxEveryone.SelectedIndex != -1)
                ComboBoxEveryone.SelectedIndex = -1;

            _isDirty = false;
            _suppressDirty = false;
            ApplyActionButtons();
            RefreshPersonFollowUpTasks();
            ShowPersonPhoto();
            RefreshClassSuggestions();

            // Focus moves to the first field in tab order only when the keyboard helper allows
            // auto-focus for the form's current visibility.
            if (KioskOnScreenKeyboard.ShouldAutoFocusText(this.Visible) && _tabOrder.Count > 0)
            {
                var first = _tabOrder[0];
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, first, _lastFocusedControl);
            }
        }

        private void ButtonPeopleClose_Click(object sender, EventArgs e)
        {
            CloseForm();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // A user close is cancelled and handed to CloseForm after the current message
                // finishes. IsFormClosing prevents queuing it twice, and other close reasons pass
                // straight through.
                e.Cancel = true;
                if (!IsFormClosing)
                    BeginInvoke((MethodInvoker)CloseForm);
            }

            base.OnFormClosing(e);
        }

        private void ButtonPeopleHelp_Click(object sender, EventArgs e)
        {
            // Speech stops before the modal help opens. Afterwards, focus returns to the last
            // edited control if it can still take focus.
            FormVoiceSupport.Instance.StopSpeaking();
            using (var f = new FormPeopleHelp())
            {
                OwnedDialog.Show(this, f);
            }
            if (_lastFocusedEditableControl != null && _lastFocusedEditableControl.CanFocus && !_lastFocusedEditableControl.IsDisposed)
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, _lastFocusedEditableControl, _lastFocusedControl);
        }
        
        private void ButtonPeopleSave_Click(object sender, EventArgs e)
        {
            // Without update rights on members, the user is told so and nothing is checked or
            // saved.
            if (!PrineZo.Security.UserContext.CanUpdate("Members"))
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Access Denied", "You do not have permission to update people.", "OK", false, "", "", false, "", false);
                return;
            }

            // Required boxes are outlined before the checks, so a failure shows which ones are
            // missing.
            HighlightRequired();

            // Besides names, a save needs a household: either a family id or a pending new
            // household.
            if (!AddPersonEntry.CanSave(TextBoxPersonFirstName.Text, TextBoxPersonLastName.Text,
                _familyId > 0 || _newHousehold))
            {
                // The name-rule message is shown when there is one; otherwise the general
                // missing-fields message.
                ShowInline(PersonNameRules.Message(TextBoxPersonFirstName.Text,
                    TextBoxPersonLastName.Text) ?? Strings.AddPerson_NeedFields);
                return;
            }

            if (!PersonValidator.TryValidateContact(
                TextBoxPersonPhone.Text, TextBoxPersonEmail.Text, out string contactProblem))
            {
                ShowInline(contactProblem);
                return;
            }

            // Only validates the password boxes here; the save reads them again itself.
            if (!TryReadWebsitePasswordChange(out string _, out bool _, out string pwProblem))
            {
                ShowInline(pwProblem ?? Strings.AddPerson_Password);
                return;
            }

            // Changing an address that others in this household share updates them too,
            // so ask first.
            if (_familyId > 0 && !_newHousehold
                && AddPersonEntry.SharedAddressNeedsConfirm(
                    OtherPeopleInHousehold(), CurrentAddressSnapshot() != _addressSnapshot))
            {
                string ans = PrineZoMain.Instance.PromptForResponse(
                    Strings.AddPerson_SharedAddressTitle,
                    Strings.AddPerson_SharedAddress,
                    "Yes", false, "", "No", false, "", false);
                if (ans != "Yes")
                {
                    ShowInline(Strings.AddPerson_AddressKept);
                    return;
                }
            }

            string pendingName = (TextBoxPersonFirstName.Text + " " + TextBoxPersonLastName.Text).Trim();
            // Taken before the save, because a successful save replaces _currentPersonId with the
            // stored id.
            bool isNew = _currentPersonId <= 0;

            if (!SaveSelectedPersonChangesToDatabase(out string failure))
            {
                ShowInline(failure);
                return;
            }

            // Cleared only after the whole save succeeds, so a failure partway through leaves the
            // form dirty.
            _isDirty = false;
            ShowAfterSave(pendingName);
            UpdateEveryoneList();
            NotifyRequestSaved(isNew, _currentPersonId);
        }

        private void ButtonPersonRemove_Click(object sender, EventArgs e)
        {
            if (!PrineZo.Security.UserContext.CanUpdate("Members"))
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Access Denied", "You do not have permission to update people.", "OK", false, "", "", false, "", false);
                return;
            }

            if (_currentPersonId <= 0)
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Remove Person", "Select a person before removing.", "OK", false, "", "", false, "", false);
                return;
            }

            // Tries the person held in memory first and falls back to the database. A PersonId of
            // zero or less means not found.
            var person = FindLoadedPerson(_currentPersonId);
            if (person.PersonId <= 0)
                person = PeopleDatabase.Instance.GetPersonById(_currentPersonId, false);

            if (person.PersonId <= 0)
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Remove Person", "That person could not be found.", "OK", false, "", "", false, "", false);
                return;
            }

            string name = (person.FirstName + " " + person.LastName).Trim();
            if (PrineZo.PrineZoMain.Instance.PromptForResponse(
                    "Confirm Deletion",
                    DeleteConfirmText.Ask(
                        name,
                        string.Format(CultureInfo.CurrentCulture, Strings.Get("Delete_NotePersonId"), person.PersonId)),
                    "Yes", false, "", "No", false, "", false) != "Yes")
            {
                return;
            }

            // The list position is taken before deletion, so a neighbouring person can be chosen
            // afterwards.
            int oldIndex = _everyone == null ? -1 : _everyone.FindIndex(p => p.PersonId == person.PersonId);
            // A false result leaves everything in place, and the user is told another record may
            // still refer to the person.
            if (!PeopleDatabase.Instance.DeletePersonById(person.PersonId))
            {
                PrineZo.PrineZoMain.Instance.PromptForResponse("Remove Person",
                    "Could not remove this person. Another record, such as a facility reservation, may still reference them.",
                    "OK", false, "", "", false, "", false);
                return;
            }

            // The church member row is removed after the person; its result is not checked.
            PrineZo.Database.ChurchMembers.Instance.DeleteMember(person.PersonId);

            // Picks the previous entry, or the next one when the removed person was first.
            // Example: in a list of 3, index 0 gives index 1 and index 2 gives index 1; a single
            // entry gives -1 and the form is cleared.
            int nextPersonId = -1;
            if (_everyone != null && oldIndex >= 0)
            {
                if (oldIndex > 0)
                    nextPersonId = _everyone[oldIndex - 1].PersonId;
                else if (oldIndex < _everyone.Count - 1)
                    nextPersonId = _everyone[oldIndex + 1].PersonId;
            }

            // The neighbour's id is set before the list is rebuilt. With no neighbour the form is
            // cleared instead.
            _currentPersonId = nextPersonId;
            _isDirty = false;
            if (nextPersonId <= 0)
                ClearForm();

            UpdateEveryoneList();
        }

        private void ButtonPersonClearForm_Click(object sender, EventArgs e)
        {
            ClearForm();
        }

        private void CheckBoxChurchMember_CheckedChanged(object sender, EventArgs e)
        {
            // Any change hides the member label, and a user change marks the form dirty.
            LabelIsChurchMember.Visible = false;
            if (!_suppressDirty) _isDirty = true;
        }

        private void TextBoxPersonComments_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressDirty) _isDirty = true;
        }

        private void ComboBoxEveryone_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the list is being rebuilt or before it exists.
            if (_refreshingEveryone || _everyone == null) return;

            int selected = ComboBoxEveryone.SelectedIndex;
            // The index is into _shown, the list as displayed, not into _everyone.
            if (selected >= 0 && selected < _shown.Count)
                LoadPerson(_shown[selected].PersonId);
        }

        private void LoadPerson(int personId)
        {
            // Nothing loads while a screen-check session is active.
            if (ScreenCheckSession.IsActive) return;

            var person = FindLoadedPerson(personId);
            if (person.PersonId <= 0)
                person = PeopleDatabase.Instance.GetPersonById(personId, false);

            if (person.PersonId <= 0) return;

            // Loading discards any pending household move; it is only logged.
            if (_householdMove.HasPendingMove)
            {
                SimpleFileLogger.LogWarning(
                    $"People dropped a household move to family {_householdMove.PendingFamilyId} while loading person {person.PersonId}.", null);
            }

            // The loading and suppression flags are set before any box is filled and reset in
            // finally, so an exception while filling still leaves the form accepting edits.
            _loadingPerson = true;
            _gradeChosenByStaff = false;
            // A name still waiting for a household belonged to the old person.
            _pendingHouseholdSurname = string.Empty;
            _householdPromptToken++;

            _suppressDirty = true;
            _contact.SuppressLookup = true;
            ClearInlineNote();

            try
            {
                _currentPersonId = person.PersonId;
                _familyId = person.FamilyId;
                TextBoxPersonFirstName.Text = person.FirstName;
                TextBoxPersonLastName.Text = person.LastName;
                PrineZo.CustomControls.EntryCapitalization.RememberCurrentText(
                    TextBoxPersonFirstName, TextBoxPersonLastName);
                // If the last-name box has focus, its entry value becomes the loaded name.
                if (TextBoxPersonLastName.Focused) TextBoxValueOnEntry = TextBoxPersonLastName.Text ?? string.Empty;
                TextBoxPersonPreferredName.Text = person.PreferredName;
                _loadedPhone = person.CellPhone ?? string.Empty;
                _loadedTextable = PeopleDatabase.Instance.CellPhoneIsTextable(person.PersonId);
                // A textable number is shown in display form; otherwise the stored text is shown
                // unchanged.
                var dropCheck = PhoneNumbers.Examine(_loadedPhone, null);
                TextBoxPersonPhone.Text = dropCheck.Textable ? dropCheck.Display
                    : _loadedPhone;
                ShowPhoneHint();
                TextBoxPersonEmail.Text = person.Email;
                TextBoxPersonComments.Text = person.Comments;
                ResetWebsitePasswordBoxes();
                ShowWebsitePasswordStatus(person.PersonId);
                ShowPasskeys(person.PersonId);

                FillAddress(person.FamilyId);
                ShowSavedPersonDetails(person);
                ShowSpouse(person.PersonId);

                GroupBoxPersonContact.Visible = true;
                GroupBoxPhysicalAddress.Visible = true;
                ButtonPersonRemove.Visible = true;
                UpdateIsChurchMemberCheckbox(person.PersonId);
                ShowDeceasedStatus(person);
                ShowPeopleNewsletter(person.PersonId);

                // The household tracker is reloaded for the loaded family, just as after a save.
                _householdMove.Load(_familyId);

                _isDirty = false;
                NoteAllAutoFilled();
                _contact.HideMatches();
                HidePersonPick();
            }
            finally
            {
                _suppressDirty = false;
                _loadingPerson = false;
                _contact.SuppressLookup = false;
            }

            // These run after suppression is lifted, so they work on the fully loaded form.
            ApplyActionButtons();
            RefreshPersonFollowUpTasks();
            ShowPersonPhoto();
            ShowWebsiteNewFlag(person.PersonId);
            RefreshClassSuggestions();

            // The layout is reapplied only once the screen layout is ready.
            if (_peopleLayoutReady)
                ApplyPeopleScreenLayout();
        }

        /// <summary>
        /// The "new from website" badge and the button that clears it.
        /// </summary>
        private void InstallWebsiteNewBadge()
        {
            // The badge and its clear button are created hidden at fixed positions on PanelBody.
            // ShowWebsiteNewFlag shows both together.
            _websiteNew = new Label
            {
                Name = "LabelWebsiteNew",
                AutoSize = true,
                Visible = false,
                Location = new Point(1242, 360),
                BackColor = Color.FromArgb(255, 243, 214),
                ForeColor = Color.FromArgb(26, 26, 26),
                Font = new Font("Segoe UI", 12f, FontStyle.Bold),
                Text = Strings.Get("People_WebsiteNew"),
                Padding = new Padding(8, 4, 8, 4)
            };
            PrineZo.UI.LorleVelToolTips.Set(_websiteNew, "People_WebsiteNew_ToolTip", false);

            _clearWebsiteNew = new Button
            {
                Name = "ButtonClearWebsiteNew",
                Visible = false,
                Location = new Point(1242, 430),
                Size = new Size(220, 36),
                BackColor = Color.White,
                ForeColor = Color.Black,
                Text = Strings.Get("People_ClearWebsiteNew")
            };
            PrineZo.UI.LorleVelToolTips.Set(_clearWebsiteNew, "People_ClearWebsiteNew_ToolTip", false);
            _clearWebsiteNew.Click += (_, _) =>
            {
                // Does nothing when no saved person is loaded. After clearing, the flag is read
                // again so both controls hide.
                if (_currentPersonId > 0)
                {
                    PeopleDatabase.Instance.ClearNewFromWebsite(_currentPersonId);
                    ShowWebsiteNewFlag(_currentPersonId);
                }
            };

            PanelBody.Controls.Add(_websiteNew);
            PanelBody.Controls.Add(_clearWebsiteNew);
        }

        private void InstallPasskeys()
        {
            // The status label and the red remove button go into the website access group;
            // ShowPasskeys sets their text and visibility.
            _passkeyStatus = new Label
            {
                Name = "LabelPasskeys",
                AutoSize = false,
                Location = new Point(12, 176),
                Size = new Size(700, 28),
                Font = new Font("Segoe UI", 12f, FontStyle.Bold),
                Text = Strings.Get("People_PasskeyNone")
            };
            PrineZo.UI.LorleVelToolTips.Set(_passkeyStatus, "People_PasskeyStatus_ToolTip", false);

            _removePasskeys = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonRemoveAllPasskeys",
                Text = Strings.Get("People_RemovePasskeys"),
                Font = new Font("Segoe UI Semibold", 12f),
                CenterText = true,
                ForeColor = Color.White,
                Location = new Point(730, 168),
                Size = new Size(280, 44),
                Visible = false
            };
            _removePasskeys.SetChromeFace(Color.FromArgb(185, 28, 28));
            PrineZo.UI.LorleVelToolTips.Set(_removePasskeys, "People_RemovePasskeys_ToolTip", false);

            // The click goes to RemoveAllPasskeys, which asks for confirmation first.
            _removePasskeys.Click += (_, _) => RemoveAllPasskeys();

            GroupBoxWebsiteAccess.Controls.Add(_passkeyStatus);
            GroupBoxWebsiteAccess.Controls.Add(_removePasskeys);
        }

        /// <summary>
        /// Shows how many passkeys a person has. The remove button only shows when there is
        /// something to remove.
        /// </summary>
        private void ShowPasskeys(int personId)
        {
            // Unsaved ids count as zero without asking the database. Example: a count of 3 fills
            // the count text with 3 and shows the button. The null checks let this run before
            // InstallPasskeys has created the controls.
            int count = personId > 0 ? MemberPasskeyDatabase.Instance.Count(personId) : 0;
            if (_passkeyStatus != null)
                _passkeyStatus.Text = count == 0
                    ? Strings.Get("People_PasskeyNone")
                    : string.Format(Strings.Get("People_PasskeyCount"), count);
            if (_removePasskeys != null)
                _removePasskeys.Visible = count > 0;
        }

        private void RemoveAllPasskeys()
        {
            // With no saved person there is nothing to remove.
            if (_currentPersonId <= 0) return;

            var answer = OwnedDialog.ShowMessage(this,
                Strings.Get("People_RemovePasskeys_Confirm"),
                Strings.Get("People_RemovePasskeys"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes) return;

            // On failure the shown count is left as it was; on success it is read again, which
            // hides the button.
            if (!MemberPasskeyDatabase.Instance.RemoveAll(_currentPersonId))
            {
                OwnedDialog.ShowMessage(this,
                    Strings.Get("People_RemovePasskeys_Failed"),
                    Strings.Get("People_RemovePasskeys"),
                    MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            ShowPasskeys(_currentPersonId);
        }

        private void ShowWebsiteNewFlag(int personId)
        {
            // The badge and its clear button always share one visibility.
            bool show = personId > 0 && PeopleDatabase.Instance.PersonIsNewFromWebsite(personId);
            if (_websiteNew != null) _websiteNew.Visible = show;
            if (_clearWebsiteNew != null) _clearWebsiteNew.Visible = show;
        }
    }
}
