/*
 * Drives the child check-in screen's buttons and selection events. It copies on-screen fields into
 * a Child record, turns a typed pickup name into a stored authorized pickup, moves focus through a
 * fixed tab order, and sends the single Check In/Check Out button to check-out, check-in or new
 * registration. The handlers share form state: _editingChildId decides whether an action touches a
 * stored record, and _applyingChild and _applyingClass tell selection handlers that the form is
 * filling controls itself. Label printing needs a stored child and a selected pickup with a
 * positive ID, and the first prompt must be accepted before the second label is offered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormChildCheckIn : Form
    {
        #region Private Methods

        /// <summary>
        /// Writes every screen field into the caller's child variable, which is passed by ref.
        /// Names are trimmed, while allergy and medical text are kept as typed.
        /// </summary>
        private void ApplyScreenToChild(ref PrineZoDatabase.Child child)
        {
            child.ChildFirstName = TextBoxChildFirstName.Text.Trim();
            child.ChildLastName = TextBoxChildLastName.Text.Trim();
            child.Allergies = TextBoxChildAllergies.Text ?? string.Empty;
            child.Medical = TextBoxChildMedical.Text ?? string.Empty;
            // If the date controls cannot be read, the child's existing birth date is kept, but
            // any year below 1000 is raised to 1 Jan 1000. For example, a default DateTime of year
            // 1 becomes 1000-01-01.
            if (TryReadChildBirthDate(out DateTime birth))
            {
                child.ChildBirthDate = birth;
            }
            else if (child.ChildBirthDate.Year < 1000)
            {
                child.ChildBirthDate = new DateTime(1000, 1, 1);
            }
            child.AuthorizedPickupIds = CollectAuthorizedPickupIds();
            child.PersonId = _linkedPersonId;

            // When neither radio button is checked, the gender is stored as an empty string.
            if (RadioButtonChildMale.Checked)
            {
                child.ChildGender = "Male";
            }
            else if (RadioButtonChildFemale.Checked)
            {
                child.ChildGender = "Female";
            }
            else
            {
                child.ChildGender = string.Empty;
            }

            // Without a teacher or room selection, the stored names are blanked, so clearing a
            // combo also clears the record's value.
            if (TryCopySelectedTeacher(out string teacherFirst, out string teacherLast))
            {
                child.TeacherFirstName = teacherFirst;
                child.TeacherLastName = teacherLast;
            }
            else
            {
                child.TeacherFirstName = string.Empty;
                child.TeacherLastName = string.Empty;
            }

            if (TryCopySelectedRoom(out string roomName, out string roomLocation))
            {
                child.RoomName = roomName;
                child.RoomLocation = roomLocation;
            }
            else
            {
                child.RoomName = string.Empty;
                child.RoomLocation = string.Empty;
            }

            child.SundaySchoolClassId = SelectedClassId();
            child.DateCheckedIn = TimeOnServiceDay(DateTimePickerCheckIn);
            child.DateCheckedOut = TimeOnServiceDay(DateTimePickerCheckOut);

            // The matching number is chosen in this order: a positive stored number, then a
            // positive typed number, then a generated one. With stored 0 and typed "42", the
            // result is 42. With typed "abc" or "-3", the value comes from
            // GenerateMatchingNumber(child.ID).
            int matching = child.MatchingNumber;
            if (matching <= 0 && int.TryParse(TextBoxChildMatchingNumber.Text, out int typed) && typed > 0)
            {
                matching = typed;
            }

            if (matching <= 0)
            {
                matching = GenerateMatchingNumber(child.ID);
            }

            child.MatchingNumber = matching;
        }

        /// <summary>
        /// Returns false only when the caller should stop, after the user has been prompted. A
        /// blank entry, or text that matches the selected item's name ignoring case, counts as
        /// success with nothing to add.
        /// </summary>
        private bool TryAttachEnteredPickup()
        {
            string typed = (ComboBoxAuthorizedPickups.Text ?? string.Empty).Trim();

            if (ComboBoxAuthorizedPickups.SelectedItem is PickupChoice chosen
                && string.Equals(chosen.Name, typed, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(typed))
            {
                return true;
            }

            // The text is split at the first space into at most two parts, so "Mary Ann Smith"
            // gives first name "Mary" and last name "Ann Smith". A single word is rejected and
            // focus returns to the combo.
            string[] split = typed.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length < 2)
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup",
                    "Enter the pickup person's first and last name.",
                    "Continue");
                ComboBoxAuthorizedPickups.Focus();
                return false;
            }

            string full = split[0] + " " + split[1];
            // A returned ID of zero or less means no stored pickup has this name, so a new one is
            // added with empty contact fields.
            PrineZoDatabase.AuthorizedPickup existing = PrineZoDatabase.Instance.ReturnAuthorizedPickup(split[0], split[1]);
            int pickupId = existing.ID;
            if (pickupId <= 0)
            {
                PrineZoDatabase.AuthorizedPickup fresh = new()
                {
                    FirstName = split[0],
                    LastName = split[1],
                    Phone = string.Empty,
                    Email = string.Empty,
                    Relationship = string.Empty,
                    ChildIDs = string.Empty,
                    CreationDate = DateTime.Now
                };
                pickupId = PrineZoDatabase.Instance.AddAuthorizedPickup(fresh);
            }

            // Reaching here with a non-positive ID means the add also failed, so the pickup cannot
            // be attached.
            if (pickupId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup", "The pickup person could not be saved.", "Continue");
                return false;
            }

            // The pickup is listed only once, then selected whether it was new or already present.
            if (!PickupListContains(pickupId))
            {
                ComboBoxAuthorizedPickups.Items.Add(new PickupChoice(pickupId, full));
            }

            SelectPickup(pickupId);
            return true;
        }

        /// <summary>
        /// Collects the distinct positive IDs of PickupChoice entries in combo order and links the
        /// child onto those pickups. Entries of other types are ignored. A non-positive child ID
        /// means no stored child, so nothing is linked.
        /// </summary>
        private void RememberPickupsOnChild(int childId)
        {
            if (childId <= 0)
            {
                return;
            }

            List<int> ids = new();
            foreach (object item in ComboBoxAuthorizedPickups.Items)
            {
                if (item is PickupChoice choice && choice.Id > 0 && !ids.Contains(choice.Id))
                {
                    ids.Add(choice.Id);
                }
            }
            PrineZoDatabase.Instance.LinkChildOntoAuthorizedPickups(ids, childId);
        }

        private void ButtonSaveChildCheckIn_Click(object sender, EventArgs e)
        {
            // The confirmation appears only if the save succeeded. Trimming the joined name avoids
            // a stray space when one name box is empty.
            if (!SaveChildEdits())
            {
                return;
            }
            string name = (TextBoxChildFirstName.Text + " " + TextBoxChildLastName.Text).Trim();
            PrineZoMain.Instance.PromptForResponse("Child Saved", name + " was saved.", "Continue");
        }

        private void ButtonTeachers_Click(object sender, EventArgs e)
        {
            // Refreshes the list after the management dialog so edits made there appear in the
            // combo.
            ManageTeachers();
            UpdateTeachers();
        }

        private void ButtonRooms_Click(object sender, EventArgs e)
        {
            // Refreshes the list after the management dialog so edits made there appear in the
            // combo.
            ManageRooms();
            UpdateRooms();
        }

        private void ButtonTakePictureChild_Click(object sender, EventArgs e)
        {
            TakePictureOfChild();
        }

        private void ComboBoxAllRegisteredChildren_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the form applies a child itself, so filling this combo in code does
            // not start another apply.
            if (_applyingChild)
            {
                return;
            }

            if (ComboBoxAllRegisteredChildren.SelectedItem is ArrivalMatch match)
            {
                ApplyArrivalMatch(match);
            }
        }

        private void ButtonChildClear_Click(object sender, EventArgs e)
        {
            ClearChildCheckInFields();
        }

        /// <summary>
        /// Rebuilds the items as their ToString text in sorted order, so after sorting the combo
        /// holds plain strings rather than the original objects.
        /// </summary>
        private void SortComboBoxItems(ComboBox comboBox)
        {
            // List to hold the items for sorting
            List<string> itemsList = new List<string>();

            // Add items to the list
            foreach (var item in comboBox.Items)
            {
                itemsList.Add(item.ToString());
            }

            // Sort the list alphabetically
            itemsList.Sort();

            // Clear the combo box items
            comboBox.Items.Clear();

            // Add the sorted items back to the combo box
            foreach (var item in itemsList)
            {
                comboBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Keeps only the digits, cut to the first ten. Exactly ten digits are shown as "(555)
        /// 123-4567", so "555.123.4567" becomes "(555) 123-4567". Fewer digits stay bare.
        /// </summary>
        public void FormatPhoneNumber(TextBox textBox)
        {
            // Get the input string
            string input = textBox.Text;

            // Keep only the digits of the input string
            string digits = new string(input.Where(char.IsDigit).ToArray());

            // Ensure the digit string has at most 10 characters
            if (digits.Length > 10)
            {
                digits = digits.Substring(0, 10);
            }

            // Check if the digit string has exactly 10 characters
            if (digits.Length == 10)
            {
                textBox.Text = string.Format("({0}) {1}-{2}",
                                             digits.Substring(0, 3),
                                             digits.Substring(3, 3),
                                             digits.Substring(6, 4));
                // Putting the caret at the end after replacing the text lets typing continue after
                // the formatted value.
                textBox.SelectionStart = textBox.Text.Length;
            }
            else
            {
                // Set the text box text to the digit string if not 10 digits
                textBox.Text = digits;
                // Putting the caret at the end after replacing the text lets typing continue after
                // the formatted value.
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        private void AddPrintClassMapButton()
        {
            // The button starts hidden at a fixed spot in the child information group.
            // ShowPrintClassMap shows it once a real class is selected.
            _printClassMap = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonPrintClassMap",
                Text = Strings.Get("ClassMap_CheckInPrint"),
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(260, 48),
                Location = new Point(754, 176),
                CenterText = true,
                IsLight = true,
                ForeColor = PrineZo.UI.RockTheme.Header,
                Visible = false
            };
            PrineZo.UI.LorleVelToolTips.Set(_printClassMap, "ClassMap_CheckInPrint_ToolTip", false);
            _printClassMap.Click += (_, _) =>
            {
                // Prints only for a selected SundaySchoolClass with a positive ID. Placeholder
                // entries do nothing.
                if (ComboBoxSundaySchoolClasses.SelectedItem is not SundaySchoolClassesDatabase.SundaySchoolClass chosen || chosen.ID <= 0)
                {
                    return;
                }

                ClassLocationMapActions.Print(this, chosen.ID, chosen, null);
            };
            GroupBoxChildInformation.Controls.Add(_printClassMap);
        }

        private bool ClassChosen()
        {
            // True only for an actual class entry with a positive ID, so an empty selection or a
            // non-class item gives false.
            return ComboBoxSundaySchoolClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass chosen && chosen.ID > 0;
        }

        private void ShowPrintClassMap(bool chosen)
        {
            // Guarded because this can run before AddPrintClassMapButton has created the button.
            if (_printClassMap != null)
            {
                _printClassMap.Visible = chosen;
            }
        }

        private void ComboBoxSelectClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Counts as a staff choice only when neither apply flag is set, that is, when the
            // change did not come from the form filling itself.
            if (!_applyingClass && !_applyingChild)
            {
                _classChosenByStaff = true;
            }
            // The map button and class group update even during an apply. The room, teacher,
            // regulars and arrival refreshes below are skipped while a child is being applied.
            ShowPrintClassMap(ClassChosen());
            GroupBoxClassInformation.Visible = true;

            if (_applyingChild)
            {
                return;
            }

            if (ComboBoxSundaySchoolClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass chosen)
            {
                SelectClassRoom(chosen);
            }

            PopulateTeachers();
            PopulateClassRegulars();
            ShowArrivalStatus();
        }

        private void ButtonChildrenCheckInClasses_Click(object? sender, EventArgs? e)
        {
            // Stops unless the current user has "SundaySchool" access.
            if (!PrineZo.Security.UserContext.RequireAccess("SundaySchool"))
            {
                return;
            }

            // Shows the class form only if its instance exists and is not disposed; otherwise the
            // click does nothing.
            if (FormSundaySchoolClass.Instance != null && !FormSundaySchoolClass.Instance.IsDisposed)
            {
                OwnedDialog.ShowOwnedInFront(this, FormSundaySchoolClass.Instance);
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(FormSundaySchoolClass.Instance);
            }
        }

        private void DateTimePickerCurrentDay_ValueChanged(object? sender, EventArgs? e)
        {
        }

        private void MoveToNext()
        {
            // Starts from the last focused input, or from the first control in the tab order when
            // none is found. A control outside the order counts as index 0.
            Control current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl) ?? _tabOrder[0];
            int index = _tabOrder.IndexOf(current);
            if (index == -1)
            {
                index = 0;
            }

            // Wraps around: with 8 controls, index 7 moves to 0.
            int next = (index + 1) % _tabOrder.Count;

            // Leaving any position after the first needs both names. Otherwise a prompt is shown
            // and focus returns to the first name box.
            if (index > 0 &&
                (string.IsNullOrWhiteSpace(TextBoxChildFirstName.Text)
                 || string.IsNullOrWhiteSpace(TextBoxChildLastName.Text)))
            {
                PrineZoMain.Instance.PromptForResponse("Name Required", "Please enter both first and last name before proceeding.",
                    "OK");
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, _childNames.FirstNameBox, _lastFocusedControl);
                return;
            }

            _lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[next], _lastFocusedControl);
        }

        private void MoveToPrevious()
        {
            Control current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl);
            int index = _tabOrder.IndexOf(current);
            if (index == -1)
            {
                index = 0;
            }

            // Adding the count before the modulo keeps the result non-negative: with 8 controls,
            // index 0 goes back to 7. Moving backward has no name check.
            int previous = (index - 1 + _tabOrder.Count) % _tabOrder.Count;
            _lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[previous], _lastFocusedControl);
        }

        private void ButtonAuthorizedPickups_Click(object? sender, EventArgs? e)
        {
            using Forms.FormAuthorizedPickups form = new(TextBoxChildFirstName.Text, TextBoxChildLastName.Text, TextBoxChildMatchingNumber.Text, _editingChildId);
            // The dialog receives the child's names, matching number and editing ID, and its
            // chosen pickup is added and selected on OK.
            DialogResult result = OwnedDialog.Show(this, form);

            if (result == DialogResult.OK && form.WasAuthorizedPickupSelected)
            {
                int selectedPickupId = form.SelectedAuthorizedPickupId;
                string selectedPickupName = form.SelectedAuthorizedPickupName;
                if (selectedPickupId > 0 && !PickupListContains(selectedPickupId))
                {
                    ComboBoxAuthorizedPickups.Items.Add(new PickupChoice(selectedPickupId, selectedPickupName));
                }

                SelectPickup(selectedPickupId);
            }

            // For a stored child, the combo is reloaded from the database's pickup IDs. The
            // dialog's choice is then re-added, selected, and the combo's IDs are written back to
            // the child record.
            if (_editingChildId > 0)
            {
                PrineZoDatabase.Child child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, true);
                FillAuthorizedPickupCombo(child.AuthorizedPickupIds);

                if (result == DialogResult.OK && form.SelectedAuthorizedPickupId > 0)
                {
                    if (!PickupListContains(form.SelectedAuthorizedPickupId))
                    {
                        ComboBoxAuthorizedPickups.Items.Add(new PickupChoice(form.SelectedAuthorizedPickupId, form.SelectedAuthorizedPickupName));
                    }
                    SelectPickup(form.SelectedAuthorizedPickupId);

                    PrineZoDatabase.Instance.UpdateChildAuthorizedPickupIds(_editingChildId, CollectAuthorizedPickupIds());
                }
            }

            GroupBoxClassInformation.Visible = true;
        }

        private void ButtonChildCheckInHelp_Click(object? sender, EventArgs? e)
        {
            using HelpForms.FormChildCheckInHelp helpForm = new();
            OwnedDialog.Show(this, helpForm);
        }

        private void ButtonCheckInCheckOutChild_Click(object? sender, EventArgs? e)
        {
            // When no child is being edited but one is shown in the status area, that child
            // becomes the edited one.
            if (_editingChildId <= 0 && _statusChildId > 0)
            {
                _editingChildId = _statusChildId;
            }

            // The database decides for a stored child.
            bool checkedInOnScreen = _checkedInOnScreen
                || (_editingChildId > 0 && IsCheckedInToday(PrineZoDatabase.Instance.ReturnChildById(_editingChildId, false)));

            // Four paths lead from here. Checked in and new: prepare, then check out. Checked in
            // and stored: save, then check out. Not checked in and stored: save, then check in.
            // Not checked in and new: register. A failed prepare or save stops before any status
            // change.
            if (checkedInOnScreen)
            {
                if (_editingChildId <= 0)
                {
                    if (!TryPrepareChildForCheckIn())
                    {
                        return;
                    }
                }
                else if (!SaveChildEdits())
                {
                    return;
                }

                CheckOutChild();
            }
            else
            {
                if (_editingChildId > 0)
                {
                    if (!SaveChildEdits())
                    {
                        return;
                    }

                    CheckInChild();
                }
                else
                {
                    RegisterNewChild();
                }
            }

            // Delete and label buttons are shown only when a stored child ID exists after the
            // action, which the called methods may have set.
            ButtonChildDelete.Visible = _editingChildId > 0;
            ButtonPrintChildAndPickupLabels.Visible = _editingChildId > 0;
        }

        private void ButtonVirtualKeyboard_Click(object? sender, EventArgs? e)
        {
            Utilities.Instance.ShowTouchKeyboard();
        }

        private void ButtonTabNext_Click(object? sender, EventArgs? e)
        {
            MoveToNext();
        }

        private void ButtonTabBack_Click(object? sender, EventArgs? e)
        {
            MoveToPrevious();
        }

        private void ClearChildCheckInForm()
        {
            // Resetting the child and person IDs to 0 makes the next actions treat the form as a
            // new, unlinked child.
            TextBoxChildFirstName.Text = "";
            TextBoxChildLastName.Text = "";
            _editingChildId = 0;
            _linkedPersonId = 0;
            _labelLinkedPerson.Text = "Not linked to People. Open Unmatched children to resolve a record. Nothing is guessed.";
            ClearCheckInAppearance();

            TextBoxChildAllergies.Text = "";
            TextBoxChildMedical.Text = "";
            ShowMatchingNumber(0);
            ComboBoxChildDateOfBirthMonth.SelectedIndex = -1;
            ComboBoxChildDateOfBirthDay.SelectedIndex = -1;
            ComboBoxChildDateOfBirthYear.SelectedIndex = -1;
            RadioButtonChildMale.Checked = false;
            RadioButtonChildFemale.Checked = false;
            // Emptying the pickup list means RememberPickupsOnChild and CollectAuthorizedPickupIds
            // see no pickups until new ones are added.
            ComboBoxAuthorizedPickups.Items.Clear();
            _classChosenByStaff = false;

            ResetChildGrade();
            ComboBoxSundaySchoolClasses.SelectedIndex = -1;
            ComboBoxTeachers.SelectedIndex = -1;
            ComboBoxRooms.SelectedIndex = -1;
            PictureBoxChild.Image = null;
            ChildImage = null;
            ChildImageChanged = false;
            _pictureAuthorizedPickup.Image = null;
            PersonPlaceholder.ShowWhenEmpty(_pictureAuthorizedPickup, null);
            GroupBoxChildInformation.Visible = false;
            GroupBoxClassInformation.Visible = false;

            // The action button is reset to "Check In" and hidden along with the status images,
            // the label button and the delete button.
            ButtonCheckInCheckOutChild.Text = "Check In";
            PictureBoxCheckedIn.Visible = false;
            PictureBoxCheckedOut.Visible = false;
            ButtonCheckInCheckOutChild.Visible = false;
            ButtonPrintChildAndPickupLabels.Visible = false;
            ButtonChildDelete.Visible = false;
            // Focuses the first name only when the kiosk keyboard rules allow it for the form's
            // current visibility.
            if (KioskOnScreenKeyboard.ShouldAutoFocusText(Visible))
            {
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxChildFirstName, _lastFocusedControl);
            }

            // The lookups are refreshed last so they reflect the emptied form.
            _childNames.RefreshPeopleLookup();

            RefreshClassAgeSuggestions();
        }

        private void ButtonChildCheckInClearForm_Click(object sender, EventArgs e)
        {
            ClearChildCheckInForm();
        }

        private void ButtonPrintChildAndPickupLabels_Click(object sender, EventArgs e)
        {
            // The matching number is taken from the text box, not the stored record, and goes on
            // both labels.
            string matchingNumber = TextBoxChildMatchingNumber.Text;

            if (_editingChildId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Child Not Found", "The child is not registered.", "Continue");
                return;
            }

            PrineZoDatabase.Child child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, true);
            // A record with no positive ID and an empty first name is treated as not found.
            if (child.ID <= 0 && string.IsNullOrEmpty(child.ChildFirstName))
            {
                PrineZoMain.Instance.PromptForResponse("Child Not Found", "The child is not registered.", "Continue");
                return;
            }

            // A pickup entry with a positive ID must be selected. Typed text that has not been
            // attached does not count.
            if (ComboBoxAuthorizedPickups.SelectedItem is not PickupChoice selectedPickup || selectedPickup.Id <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Not Found", "Select an authorized pickup before printing.", "Continue");
                return;
            }

            // The single ID is passed as a string, and only the first returned pickup is used.
            List<PrineZoDatabase.AuthorizedPickup> pickups = PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(selectedPickup.Id.ToString(), true);
            if (pickups.Count == 0)
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Not Found", "The authorized pickup is not registered.", "Continue");
                return;
            }

            PrineZoDatabase.AuthorizedPickup authorizedPickup = pickups[0];
            // A default-valued pickup is also treated as not registered.
            if (authorizedPickup.Equals(default(PrineZoDatabase.AuthorizedPickup)))
            {
                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Not Found", "The authorized pickup is not registered.", "Continue");
                return;
            }

            // Declining the child label also skips the pickup label prompt, because the method
            // returns here.
            string childChoice = PrineZoMain.Instance.PromptForResponse("Print Child Label", $"Print child label for {TextBoxChildFirstName.Text} {TextBoxChildLastName.Text}?", "Yes", false, "", "No");
            if (childChoice != "Yes")
            {
                return;
            }

            // Runs the printer form's load handler with this click's arguments before the child
            // label is printed.
            FormLabelPrinter.Instance.FormLabelPrinter_Load(sender, e);
            FormLabelPrinter.Instance.PrintChildLabel(child, authorizedPickup, matchingNumber);
            // Each flag is set only after its label's print call has returned.
            _childLabelPrinted = true;

            string pickupChoice = PrineZoMain.Instance.PromptForResponse("Print Authorized Pickup Label", $"Print authorized pickup label for {authorizedPickup.FirstName} {authorizedPickup.LastName}?", "Yes", false, "", "No");
            if (pickupChoice != "Yes")
            {
                return;
            }

            FormLabelPrinter.Instance.PrintAuthorizedPickupLabel(child, authorizedPickup, matchingNumber);
            _authorizedPickupLabelPrinted = true;
        }

        private void ButtonChildDelete_Click(object sender, EventArgs e)
        {
            DeleteChild();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only when disposing managed resources,
            // then lets the base form finish.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
