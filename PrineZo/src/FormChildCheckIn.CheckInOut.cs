/*
 * Drives the child check-in screen. Focus, typing and leaving events on its boxes speak voice
 * prompts and reveal the later sections. Birth-date combo boxes and the authorized-pickup list are
 * read and filled. A child record is saved, deleted, checked in and checked out through
 * PrineZoDatabase. _editingChildId is the state these paths share: SaveChildEdits sets it when it
 * adds a record, and CheckInChild and CheckOutChild act only when it is positive. TextBox_Enter
 * stores TextBoxValueOnEntry, which TextBox_Leave compares against to flag an edit and then
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using System.Text.Json;
using PrineZo.CustomControls;
using System.Net.Mail;
using PrineZo.Forms;
using PrineZo.Reporting;
using PrineZo.Speech;

namespace PrineZo
{
    public partial class FormChildCheckIn : Form
    {
        /// <summary>
        /// Restores the normal background on the group box being left. Leaving the gender group
        /// also moves focus to the birth month and speaks a prompt with the child's names. The
        /// IsFormClosing guard keeps these handlers from touching controls while the form shuts
        /// down.
        /// </summary>
        void GroupBox_Leave(object? sender, EventArgs e)
        {
            if (sender == null || IsFormClosing)
                return;

            if (sender is not Control groupBoxControl)
                return;

            groupBoxControl.BackColor = SystemColors.Window;

            if (sender == GroupBoxChildGender)
            {
                ComboBoxChildDateOfBirthMonth.Focus();
                FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_SelectBirth, TextBoxChildFirstName.Text, TextBoxChildLastName.Text), false);
            }
        }

        /// <summary>
        /// Highlights the entered box and, when its Tag holds a field name, speaks a prompt for
        /// that field. It also records the box's text for TextBox_Leave and the box itself as the
        /// last edited control.
        /// </summary>
        private void TextBox_Enter(object? sender, EventArgs e)
        {
            if (sender == null || IsFormClosing)
                return;

            if (sender is not TextBox eventHandlerTextBox)
                return;

            // The Tag text is the spoken field name. A box with no Tag gets no prompt, no
            // SafeFocus call and no SelectAll, but is still highlighted and recorded.
            var eventHandlerName = ((TextBox?)sender)?.Tag?.ToString() ?? "";

            if (!string.IsNullOrEmpty(eventHandlerName))
            {
                // Builds a possessive-style name by appending "s". For example, "Ann " with an
                // empty last name is longer than one character, so it is trimmed to "Ann" and
                // becomes "Anns", while "Ann Jones" already ends in "s" and is left alone.
                string childName = TextBoxChildFirstName.Text + " " + TextBoxChildLastName.Text;
                if (childName.Length > 1 && !childName.EndsWith("s"))
                {
                    childName = childName.TrimEnd() + "s";
                }
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, eventHandlerTextBox, _lastFocusedControl);
                // With both names empty, childName is a single space of length 1, so the generic
                // field prompts below are used instead of the named ones.
                if (childName.Length > 1)
                {
                    // Attempt to remove 'child' and 'childs' before formatting
                    eventHandlerName = eventHandlerName.Replace("childs", "", StringComparison.OrdinalIgnoreCase);
                    // The order matters: removing "child" first would turn a Tag such as "Childs
                    // Allergies" into "s Allergies", whereas removing "childs" first leaves "
                    // Allergies".
                    eventHandlerName = eventHandlerName.Replace("child", "", StringComparison.OrdinalIgnoreCase);


                    // Chooses the "update" wording when the box already holds text and the "enter"
                    // wording when it is empty.
                    if (!string.IsNullOrEmpty(eventHandlerTextBox.Text))
                    {
                        FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateNamed, childName, eventHandlerName), true);
                    }
                    else
                    {
                        FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterNamed, childName, eventHandlerName), true);
                    }
                }
                else if (!string.IsNullOrEmpty(eventHandlerTextBox.Text))
                {
                    FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateField, eventHandlerName), true);
                }
                else
                {
                    FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterField, eventHandlerName), true);
                }

                // Selecting the whole text lets typed or spoken input replace the old value
                // instead of being added to it.
                eventHandlerTextBox.SelectAll();
            }

            eventHandlerTextBox.BackColor = Color.Yellow;

            // TextBox_Leave compares the box's text against this value to decide whether
            // ControlValueChanged must be set.
            TextBoxValueOnEntry = eventHandlerTextBox.Text;
            _lastFocusedEditableControl = eventHandlerTextBox;
        }

        // Each box's text length after its last change, so text that arrives whole (spoken or
        // loaded) can be told from letters typed one at a time.
        private readonly Dictionary<TextBox, int> _textLengths = new Dictionary<TextBox, int>();

        // Removes the word "tab" from spoken input, when it stands alone between spaces, in any
        // case, and says whether it was there, so "tab.smith@example.org" keeps its letters. A
        // single typed letter never counts, so typing a name such as "Tabitha" is not cut at
        // "Tab". lengths holds the box's text length after its last change.
        internal static bool RemoveSpokenTab(TextBox box, Dictionary<TextBox, int> lengths)
        {
            // A box with no entry yet reads as length 0, so its first change is measured from
            // empty.
            lengths.TryGetValue(box, out int lengthBefore);
            // The new length is stored before the tests, so the next call measures growth from
            // this text whichever way this call returns.
            lengths[box] = box.Text.Length;

            // Growth of one character or less, including deletions, counts as typing and is never
            // cut. For example, "Tab" typed letter by letter grows by 1 each time and is kept,
            // whereas " tab" arriving as one chunk grows by 4 and is tested. The pattern needs
            // whitespace or a text edge on both sides, so the "." after "tab" in an address blocks
            // the match.
            if (box.Text.Length - lengthBefore <= 1
                || !System.Text.RegularExpressions.Regex.IsMatch(box.Text, @"(?<!\S)tab(?!\S)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                return false;

            // Every stand-alone "tab" is removed, and Trim drops the space it leaves behind. For
            // example, "John tab" becomes "John".
            box.Text = System.Text.RegularExpressions.Regex.Replace(box.Text, @"(?<!\S)tab(?!\S)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
            return true;
        }

        /// <summary>
        /// Reacts to text changes only by removing a spoken "tab" and advancing focus. All other
        /// per-field work happens on leave.
        /// </summary>
        private void TextBox_TextChanged(object? sender, EventArgs e)
        {
            if (sender == null || IsFormClosing)
                return;

            if (sender is not TextBox eventHandlerTextBox)
                return;

            // Spoken input can include the word "tab". It is removed, and focus moves on as if Tab
            // had been pressed.
            if (RemoveSpokenTab(eventHandlerTextBox, _textLengths))
                MoveToNext();
        }

        /// <summary>
        /// Runs the per-field follow-up when a box loses focus. Because the handler is async void,
        /// the await on the pickup path hands control back to the message loop, and the form's
        /// state is checked again afterwards.
        /// </summary>
        private async void TextBox_Leave(object? sender, EventArgs e)
        {
            if (sender == null || IsFormClosing)
                return;

            var textBox = sender as TextBox;

            if (textBox == null)
                return;

            // Capitalization is applied before the comparison, so any text it alters counts as a
            // change as well.
            EntryCapitalization.ApplyNow(textBox);

            if (TextBoxValueOnEntry != textBox.Text)
            {
                Utilities.Instance.ControlValueChanged = true;
            }

            // Cleared so that a later leave with no matching enter compares against empty text
            // rather than this box's old value.
            TextBoxValueOnEntry = string.Empty;

            // The preferred name is copied from the first name only while it is empty, so a
            // preferred name already entered is never overwritten.
            if (textBox == TextBoxChildFirstName && !string.IsNullOrEmpty(TextBoxChildFirstName.Text) && string.IsNullOrEmpty(TextBoxChildPreferredName.Text))
            {
                TextBoxChildPreferredName.Text = TextBoxChildFirstName.Text;
            }
            else if (textBox == TextBoxChildLastName && !string.IsNullOrWhiteSpace(TextBoxChildFirstName.Text) && !string.IsNullOrWhiteSpace(TextBoxChildLastName.Text))
            {
                GroupBoxChildInformation.Visible = true;
                GroupBoxClassInformation.Visible = true;

                if (_editingChildId <= 0 && !_applyingChild)
                {
                    ShowCheckInOrCheckOut(default(PrineZoDatabase.Child));
                    ShowArrivalStatus();
                }
                ButtonCheckInCheckOutChild.Visible = true;
            }
            else if (textBox == TextBoxChildPreferredName)
            {
                FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_SelectGender, TextBoxChildFirstName.Text, TextBoxChildLastName.Text), true);
            }
            else if (textBox == TextBoxChildMedical)
            {
                if (PictureBoxChild.Image == null)
                {
                    FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_TakePictureNamed, TextBoxChildFirstName.Text, TextBoxChildLastName.Text), true);

                    TakePictureOfChild();
                }

                if (ComboBoxAuthorizedPickups.Items.Count < 1)
                {
                    FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_AddPickup, TextBoxChildFirstName.Text, TextBoxChildLastName.Text), true);

                    // Waits three seconds after the prompt before opening the pickup editor. The
                    // form may close, be disposed or be hidden during the wait, so that is checked
                    // before continuing.
                    await Task.Delay(3000);

                    if (IsFormClosing || IsDisposed || !Visible)
                        return;

                    ButtonAuthorizedPickups_Click(this, EventArgs.Empty);
                }
                else if (ComboBoxAuthorizedPickups.SelectedItem == null)
                {
                    FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_SelectPickup, TextBoxChildFirstName.Text, TextBoxChildLastName.Text), true);
                }
            }

            // On the pickup path this line runs only after the delay and the editor call. The
            // early return above skips it.
            textBox.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// CheckInChild repeats its own checks on the saved child ID and the required fields after
        /// TryPrepareChildForCheckIn succeeds.
        /// </summary>
        public void RegisterNewChild()
        {
            if (!TryPrepareChildForCheckIn())
                return;

            CheckInChild();
        }

        /// <summary>
        /// Month and day are required; the year is optional. A blank year or "1900" means the year
        /// is unknown and is passed as null. Any other year must parse to 1901 through 2200. For
        /// example, "MAR", "5" and a blank year give CalendarDay.Store(3, 5, null), while a year of
        /// "1899" returns false.
        /// </summary>
        bool TryReadChildBirthDate(out DateTime birthDate)
        {
            birthDate = default;

            var day = ComboBoxChildDateOfBirthDay.SelectedItem;
            var month = ComboBoxChildDateOfBirthMonth.SelectedItem;

            if (day == null || month == null)
                return false;

            if (!int.TryParse(day.ToString(), out int dayValue))
                return false;

            int? yearValue = null;

            var year = ComboBoxChildDateOfBirthYear.SelectedItem;

            if (year != null)
            {
                string yearText = year.ToString() ?? string.Empty;

                if (yearText.Trim().Length > 0 && yearText.Trim() != "1900")
                {
                    if (!int.TryParse(yearText, out int parsedYear) || parsedYear < 1901 || parsedYear > 2200)
                        return false;

                    yearValue = parsedYear;
                }
            }

            string monthText = month.ToString() ?? string.Empty;

            // The month must parse as a three-letter month abbreviation in the invariant culture,
            // so the combo items are English regardless of the user's culture.
            if (!DateTime.TryParseExact(monthText, "MMM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime monthDate))
                return false;

            // Any ArgumentOutOfRangeException from CalendarDay.Store becomes a false result
            // instead of escaping to the caller.
            try
            {
                birthDate = CalendarDay.Store(monthDate.Month, dayValue, yearValue);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        void SelectChildBirthDate(DateTime birthDate)
        {
            // Three cases count as no birthday: the default DateTime, any year below 1000, and
            // exactly 1000-01-01. Each of them clears all three combo boxes.
            bool noBirthdayRecorded = birthDate == default(DateTime) ||
                birthDate.Year < 1000 ||
                (birthDate.Year == 1000 && birthDate.Month == 1 && birthDate.Day == 1);

            if (noBirthdayRecorded)
            {
                ComboBoxChildDateOfBirthMonth.SelectedIndex = -1;
                ComboBoxChildDateOfBirthDay.SelectedIndex = -1;
                ComboBoxChildDateOfBirthYear.SelectedIndex = -1;
                return;
            }

            // The month token is English regardless of the user's culture.
            string monthText = birthDate.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant();
            string dayText = birthDate.Day.ToString();

            // The month is selected as an upper-case abbreviation, so March is selected as "MAR".
            ComboBoxChildDateOfBirthMonth.SelectedItem = monthText;
            ComboBoxChildDateOfBirthDay.SelectedItem = dayText;

            // When CalendarDay reports the year as unknown, month and day stay selected and only
            // the year is cleared.
            if (!CalendarDay.YearKnown(birthDate))
            {
                ComboBoxChildDateOfBirthYear.SelectedIndex = -1;
                return;
            }

            string yearText = birthDate.Year.ToString();

            // A stored year that is not among the combo's items is inserted at the top, so a year
            // outside the listed range still shows.
            if (!ComboBoxChildDateOfBirthYear.Items.Contains(yearText))
            {
                ComboBoxChildDateOfBirthYear.Items.Insert(0, yearText);
            }

            ComboBoxChildDateOfBirthYear.SelectedItem = yearText;
        }

        /// <summary>
        /// Fills the list in two passes. The first counts how many pickups share each name key. The
        /// second adds a label for each pickup, with phone or email tie-breaker text only when its
        /// key occurs more than once. For example, two "Sam Lee" entries both get tie text, while a
        /// single "Ann Park" shows the plain name. Pickups with an ID of 0 or less are skipped in
        /// both passes, and the first entry is selected when any exist.
        /// </summary>
        void FillAuthorizedPickupCombo(string authorizedPickupIds)
        {
            ComboBoxAuthorizedPickups.Items.Clear();

            var pickups = PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(authorizedPickupIds, false);
            var firstNames = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var pickup in pickups)
            {
                if (pickup.ID <= 0) { continue; }
                var key = PersonIdentity.NameKey(pickup.FirstName, pickup.LastName);
                firstNames.TryGetValue(key, out var count);
                firstNames[key] = count + 1;
            }

            foreach (var pickup in pickups)
            {
                if (pickup.ID <= 0) { continue; }
                var key = PersonIdentity.NameKey(pickup.FirstName, pickup.LastName);
                var tie = firstNames[key] > 1 ? PersonIdentity.TieBreaker(string.Empty, pickup.Phone, pickup.Email, string.Empty) : string.Empty;
                var label = PersonIdentity.WithTie((pickup.FirstName + " " + pickup.LastName).Trim(), tie, firstNames[key] > 1);
                ComboBoxAuthorizedPickups.Items.Add(new PickupChoice(pickup.ID, label));
            }

            if (ComboBoxAuthorizedPickups.Items.Count > 0)
            {
                ComboBoxAuthorizedPickups.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the distinct positive IDs in list order, joined by commas. Both PickupChoice
        /// items and raw AuthorizedPickup items are accepted. For example, items with IDs 4, 7, 4
        /// and 0 give "4,7", and an empty list gives an empty string.
        /// </summary>
        string CollectAuthorizedPickupIds()
        {
            List<int> ids = new();

            foreach (var item in ComboBoxAuthorizedPickups.Items)
            {
                int id = 0;

                if (item is PickupChoice choice)
                    id = choice.Id;
                else if (item is PrineZoDatabase.AuthorizedPickup pickup)
                    id = pickup.ID;

                if (id > 0 && !ids.Contains(id))
                    ids.Add(id);
            }

            return string.Join(",", ids);
        }

        /// <summary>
        /// Matches only PickupChoice items, so a raw AuthorizedPickup item in the list is not found
        /// here.
        /// </summary>
        bool PickupListContains(int pickupId)
        {
            foreach (var item in ComboBoxAuthorizedPickups.Items)
            {
                if (item is PickupChoice choice && choice.Id == pickupId)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the first item with the given ID. When none matches, the current selection is
        /// left unchanged.
        /// </summary>
        void SelectPickup(int pickupId)
        {
            for (int i = 0; i < ComboBoxAuthorizedPickups.Items.Count; i++)
            {
                if (ComboBoxAuthorizedPickups.Items[i] is PickupChoice choice && choice.Id == pickupId)
                {
                    ComboBoxAuthorizedPickups.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets _regularsLoadedForClassId to int.MinValue before PopulateClassRegulars runs, then
        /// refreshes the people lookup behind _childNames.
        /// </summary>
        void UpdateChildComboBox()
        {
            _regularsLoadedForClassId = int.MinValue;

            PopulateClassRegulars();

            _childNames.RefreshPeopleLookup();
        }

        /// <summary>
        /// Reloads the edited child from the database and redraws the screen from it. It does
        /// nothing when no child is being edited or when the record is not found.
        /// </summary>
        void UpdateChildFields()
        {
            if (_editingChildId <= 0)
            {
                return;
            }

            var child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, true);

            if (child.ID <= 0)
            {
                return;
            }

            ShowChildRecord(child, false);
            ShowArrivalStatus();
            _childNames.HideMatches();
        }

        /// <summary>
        /// Reconciles the two IDs. A record without an ID takes the screen's ID, and a record with
        /// one becomes the child the screen is editing.
        /// </summary>
        void RefreshCheckInAppearance(PrineZoDatabase.Child written)
        {
            if (written.ID <= 0)
                written.ID = _editingChildId;
            else
                _editingChildId = written.ID;

            ShowCheckInOrCheckOut(written);
        }

        /// <summary>
        /// Tries up to 25 random numbers, excluding those in use by other children. The upper bound
        /// of GetInt32 is exclusive, so these range from 100000 to 999998.
        /// </summary>
        int GenerateMatchingNumber(int exceptChildId)
        {
            for (int attempt = 0; attempt < 25; attempt++)
            {
                int candidate = RandomNumberGenerator.GetInt32(100000, 999999);
                if (!PrineZoDatabase.Instance.MatchingNumberIsInUse(candidate, exceptChildId))
                    return candidate;
            }

            // The fallback is taken from the clock: ticks modulo 900000, plus 100000, gives a
            // value from 100000 to 999999.
            int fallback = 100000 + (int)(DateTime.UtcNow.Ticks % 900000L);
            if (!PrineZoDatabase.Instance.MatchingNumberIsInUse(fallback, exceptChildId))
                return fallback;

            // When the fallback is in use, the next number is returned without another check, and
            // 999999 wraps to 100000.
            return fallback == 999999 ? 100000 : fallback + 1;
        }

        /// <summary>
        /// A number of zero or less clears and hides the box and its label. A positive number shows
        /// both and brings them to the front, with the box brought forward last so it sits above
        /// the label.
        /// </summary>
        void ShowMatchingNumber(int matchingNumber)
        {
            if (matchingNumber <= 0)
            {
                TextBoxChildMatchingNumber.Text = string.Empty;
                TextBoxChildMatchingNumber.Visible = false;
                LabelChildMatchingNumber.Visible = false;
                return;
            }

            TextBoxChildMatchingNumber.Text = matchingNumber.ToString();
            TextBoxChildMatchingNumber.Visible = true;
            LabelChildMatchingNumber.Visible = true;
            LabelChildMatchingNumber.BringToFront();
            TextBoxChildMatchingNumber.BringToFront();
        }

        /// <summary>
        /// Dates before 1900 count as unset and leave the pickers as they are. This also keeps the
        /// default DateTime of year 1 away from DateTimePicker, whose minimum date is 1753.
        /// </summary>
        void ShowStoredCheckTimes(PrineZoDatabase.Child child)
        {
            if (child.DateCheckedIn.Year >= 1900)
                DateTimePickerCheckIn.Value = child.DateCheckedIn;

            if (child.DateCheckedOut.Year >= 1900)
                DateTimePickerCheckOut.Value = child.DateCheckedOut;
        }

        /// <summary>
        /// Combines the service day's date with the picker's time of day. For example, a service
        /// day picked at 8:15 and a time picker showing 10:30 give that day at 10:30.
        /// </summary>
        DateTime TimeOnServiceDay(DateTimePicker timePicker)
        {
            DateTime day = DateTimePickerCurrentDay.Value;
            day = day.Date;

            return day.Add(timePicker.Value.TimeOfDay);
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure. Missing names and
        /// birthday raise a dialog, and missing names also move focus to the box. A missing
        /// picture, pickup or gender is only spoken.
        /// </summary>
        bool VerifyRequiredChildFieldsAreFilled()
        {
            if (string.IsNullOrEmpty(TextBoxChildFirstName.Text))
            {
                PrineZoMain.Instance.PromptForResponse($"Missing Child First Name", "Please enter the child's first name.", "Continue");
                TextBoxChildFirstName.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(TextBoxChildLastName.Text))
            {
                PrineZoMain.Instance.PromptForResponse($"Missing Child Last Name", "Please enter the child's last name.", "Continue");
                TextBoxChildLastName.Focus();
                return false;
            }

            if (PictureBoxChild.Image == null)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_PictureBefore, true);
                return false;
            }

            if (ComboBoxAuthorizedPickups.SelectedItem == null)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_PickupBefore, true);
                return false;
            }

            if (!RadioButtonChildMale.Checked && !RadioButtonChildFemale.Checked)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_GenderBefore, true);
                return false;
            }

            if (!TryReadChildBirthDate(out _))
            {
                PrineZoMain.Instance.PromptForResponse($"Missing Birthday", "Enter the child's birthday before saving.", "Continue");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both status pictures are hidden first. Check-in then requires a saved child, the
        /// required fields, a teacher and a room, in that order, and a failed check leaves the
        /// pictures hidden.
        /// </summary>
        void CheckInChild()
        {
            PictureBoxCheckedOut.Visible = false;
            PictureBoxCheckedIn.Visible = false;

            if (_editingChildId <= 0)
            {
                return;
            }

            if (!VerifyRequiredChildFieldsAreFilled())
            {
                return;
            }

            if (!TryCopySelectedTeacher(out string teacherFirstName, out string teacherLastName))
            {
                PrineZoMain.Instance.PromptForResponse($"Missing Teacher", "Please select a teacher.", "Continue");
                return;
            }

            if (!TryCopySelectedRoom(out string roomName, out string roomLocation))
            {
                PrineZoMain.Instance.PromptForResponse($"Missing Room", "Please select a room.", "Continue");
                return;
            }

            var childToUpdate = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, false);

            // When the database returns no record, the ID being edited is used, so the write still
            // targets that child.
            childToUpdate.ID = childToUpdate.ID > 0 ? childToUpdate.ID : _editingChildId;
            childToUpdate.ChildFirstName = TextBoxChildFirstName.Text;
            childToUpdate.ChildLastName = TextBoxChildLastName.Text;
            childToUpdate.CheckedIn = true;
            childToUpdate.CheckedOut = false;
            childToUpdate.DateCheckedIn = DateTime.Now;
            childToUpdate.TeacherFirstName = teacherFirstName;
            childToUpdate.TeacherLastName = teacherLastName;
            childToUpdate.RoomName = roomName;
            childToUpdate.RoomLocation = roomLocation;

            // The matching number comes from the stored record first, then from the number shown
            // on screen, and only then from a new draw. For example, a stored 0 with "452310" in
            // the box reuses 452310.
            int printedMatchingNumber = childToUpdate.MatchingNumber;

            if (printedMatchingNumber <= 0 &&
                int.TryParse(TextBoxChildMatchingNumber.Text, out int oldMatchingNumber) &&
                oldMatchingNumber > 0)
            {
                printedMatchingNumber = oldMatchingNumber;
            }

            if (printedMatchingNumber <= 0)
            {
                printedMatchingNumber = GenerateMatchingNumber(childToUpdate.ID);
            }

            childToUpdate.MatchingNumber = printedMatchingNumber;
            childToUpdate.SundaySchoolClassId = SelectedClassId();
            childToUpdate.PersonId = _linkedPersonId;

            // ShowMatchingNumber is repeated after each call that redraws the check-in status,
            // ending with the number shown.
            ShowMatchingNumber(childToUpdate.MatchingNumber);

            PrineZoDatabase.Instance.CheckInChild(childToUpdate);

            RefreshCheckInAppearance(childToUpdate);

            ShowMatchingNumber(childToUpdate.MatchingNumber);

            string childName = childToUpdate.ChildFirstName + " " + childToUpdate.ChildLastName;

            PrineZoMain.Instance.PromptForResponse("Child Checked In", childName + " is now checked in.", "Continue");

            ShowCheckInOrCheckOut(childToUpdate);

            ShowMatchingNumber(childToUpdate.MatchingNumber);
        }


        /// <summary>
        /// Falls back to the child whose status is shown when none is being edited. Check-out goes
        /// ahead only when the child is checked in today or the screen shows the child as checked
        /// in.
        /// </summary>
        void CheckOutChild()
        {
            if (_editingChildId <= 0 && _statusChildId > 0)
            {
                // Fall back to the child whose status is shown.
                _editingChildId = _statusChildId;
            }

            if (_editingChildId <= 0)
            {
                return;
            }

            var childToCheckOut = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, false);

            if (childToCheckOut.ID <= 0)
            {
                childToCheckOut.ID = _editingChildId;
            }

            if (!IsCheckedInToday(childToCheckOut) && !_checkedInOnScreen)
            {
                return;
            }

            PictureBoxCheckedOut.Visible = false;
            PictureBoxCheckedIn.Visible = false;

            // The names on screen replace the stored names on the record that is written back.
            childToCheckOut.ChildFirstName = TextBoxChildFirstName.Text;
            childToCheckOut.ChildLastName = TextBoxChildLastName.Text;
            childToCheckOut.CheckedIn = false;
            childToCheckOut.CheckedOut = true;
            childToCheckOut.DateCheckedOut = DateTime.Now;

            PrineZoDatabase.Instance.CheckOutChild(childToCheckOut);
            // The check-in history is closed after the child record is written, using the record's
            // PersonId.
            RecordCheckOutHistory(childToCheckOut.PersonId);

            RefreshCheckInAppearance(childToCheckOut);

            // The matching number is hidden before the confirmation and again after the status
            // redraw that follows it.
            LabelChildMatchingNumber.Visible = false;
            TextBoxChildMatchingNumber.Visible = false;

            string childName = childToCheckOut.ChildFirstName + " " + childToCheckOut.ChildLastName;

            PrineZoMain.Instance.PromptForResponse("Child Checked Out", childName + " is now checked out.", "Continue");

            ShowCheckInOrCheckOut(childToCheckOut);
            LabelChildMatchingNumber.Visible = false;
            TextBoxChildMatchingNumber.Visible = false;
        }

        /// <summary>
        /// Closes the child's open rows in the check-in history (child_checkins), which the
        /// check-in opened, so the history records the check-out too.
        /// </summary>
        static void RecordCheckOutHistory(int childPersonId)
        {
            // Every open history row for this person is closed, not just the first. The staff ID
            // is the current user's PersonId, or 0 when there is no current user.
            var history = new ChildCheckInsDatabase();
            foreach (var open in history.GetCurrentlyCheckedInChildren())
                if (open.CheckIn.ChildPersonId == childPersonId)
                    history.RecordChildCheckOut(open.CheckIn.CheckInId, UserContext.Current?.PersonId ?? 0);
        }

        /// <summary>
        /// The form is hidden rather than closed. The two sections stay hidden until both names are
        /// left filled in again in TextBox_Leave.
        /// </summary>
        private void ButtonChildCheckInClose_Click(object sender, EventArgs e)
        {
            Hide();
            GroupBoxClassInformation.Visible = false;
            GroupBoxChildInformation.Visible = false;
        }

        private void ButtonChildCheckIn_Click(object sender, EventArgs e)
        {
            CheckInChild();
        }

        private void ButtonChildCheckOut_Click(object sender, EventArgs e)
        {
            CheckOutChild();
        }

        /// <summary>
        /// Requires "SundaySchool" access and reuses the open Sunday School form, asking the user
        /// to open it first when none exists or it is disposed. The teacher list is reloaded after
        /// that screen returns.
        /// </summary>
        void ManageTeachers()
        {
            if (!UserContext.RequireAccess("SundaySchool"))
            {
                return;
            }
            var classController = FormSundaySchoolClass.Instance;
            if (classController == null || classController.IsDisposed)
            {
                PrineZoMain.Instance.PromptForResponse("Teachers", "Sunday School is closed. Open Sunday School from the main menu, then return here.", "Continue");
                return;
            }
            classController.ShowTeachersForClass(SelectedClassId());
            ShowOwnedScreen(classController);
            UpdateTeachers();
        }

        /// <summary>
        /// The room currently picked is preselected in the editor. The rooms list is reloaded
        /// afterwards, and the editor is disposed when the method ends.
        /// </summary>
        void ManageRooms()
        {
            int currentRoomId = 0;
            if (ComboBoxRooms.SelectedItem is SundaySchoolRoomPick picked && picked.RoomId > 0)
            {
                currentRoomId = picked.RoomId;
            }

            using var editor = new FormFacilityEditor();
            editor.SelectFacilityRoom(currentRoomId);
            OwnedDialog.Show(this, editor);
            UpdateRooms();
        }

        /// <summary>
        /// Shows a long-lived form owned by this one. The form is hidden first if visible, and its
        /// DialogResult is reset. Afterwards, even if showing throws, the owner link is cleared and
        /// the size it had before showing is restored.
        /// </summary>
        void ShowOwnedScreen(Form screen)
        {
            if (screen == null || screen.IsDisposed)
            {
                return;
            }

            if (screen.Visible)
            {
                screen.Hide();
            }
            var remembered = screen.Size;
            screen.DialogResult = DialogResult.None;
            try
            {
                OwnedDialog.Show(this, screen);
            }
            finally
            {
                if (!screen.IsDisposed)
                {
                    screen.Owner = null;
                    if (screen.Size != remembered)
                    {
                        screen.Size = remembered;
                    }
                }
            }
        }

        #region Screen Helper Functions

        /// <summary>
        /// Only a SundaySchoolTeacherPick counts as a selection. Null names become empty strings.
        /// </summary>
        bool TryCopySelectedTeacher(out string firstName, out string lastName)
        {
            if (ComboBoxTeachers.SelectedItem is SundaySchoolTeacherPick teacher)
            {
                firstName = teacher.FirstName ?? string.Empty;
                lastName = teacher.LastName ?? string.Empty;
                return true;
            }

            firstName = string.Empty;
            lastName = string.Empty;
            return false;
        }

        /// <summary>
        /// A null image with LastCaptureCleared set clears the picture. A null image without it
        /// leaves the current picture in place. A new image sets ChildImageChanged, which tells
        /// SaveChildEdits to store the photo.
        /// </summary>
        void TakePictureOfChild()
        {
            var image = FormTakePicture.Instance.ShowForCapture(this, Camera.CameraPhotoContext.Child());

            if (image == null)
            {
                // The capture was cleared, so show no image.
                if (FormTakePicture.Instance.LastCaptureCleared)
                {
                    ChildImage = null;
                    PictureBoxChild.Image = null;
                    ChildImageChanged = false;
                }
                return;
            }

            ChildImage = image;
            PictureBoxChild.Image = ChildImage;
            PictureBoxChild.SizeMode = PictureBoxSizeMode.StretchImage;
            ChildImageChanged = true;
        }

        /// <summary>
        /// Resets _teachersLoadedForClassId to int.MinValue before PopulateTeachers runs.
        /// </summary>
        void UpdateTeachers()
        {
            _teachersLoadedForClassId = int.MinValue;
            PopulateTeachers();
        }

        void UpdateRooms()
        {
            PopulateRooms();
        }

        /// <summary>
        /// Resetting _editingChildId and _linkedPersonId to 0 makes the next save add a new child
        /// instead of updating the last one. Focus returns to the first-name box at the end.
        /// </summary>
        void ClearChildCheckInFields()
        {
            ComboBoxAllRegisteredChildren.Text = "";
            TextBoxChildFirstName.Text = "";
            TextBoxChildLastName.Text = "";
            _editingChildId = 0;
            _linkedPersonId = 0;
            _labelLinkedPerson.Text = "Not linked to People. Open Unmatched children to resolve a record. Nothing is guessed.";
            ClearCheckInAppearance();
            TextBoxChildAllergies.Text = "";
            TextBoxChildMedical.Text = "";

            PictureBoxChild.Image = null;
            ChildImage = null;
            ChildImageChanged = false;
            _pictureAuthorizedPickup.Image = null;
            PersonPlaceholder.ShowWhenEmpty(_pictureAuthorizedPickup, null);

            ShowMatchingNumber(0);

            ComboBoxTeachers.Text = "";
            ComboBoxRooms.Text = "";

            ComboBoxChildDateOfBirthMonth.SelectedIndex = -1;
            ComboBoxChildDateOfBirthDay.SelectedIndex = -1;
            ComboBoxChildDateOfBirthYear.SelectedIndex = -1;

            ResetChildGrade();

            PictureBoxCheckedIn.Visible = false;
            PictureBoxCheckedOut.Visible = false;

            RadioButtonChildFemale.Checked = false;
            RadioButtonChildMale.Checked = false;

            TextBoxChildFirstName.Focus();
        }

        /// <summary>
        /// Deletion needs both names and an answer of exactly "Yes". The list refresh and field
        /// clearing run whether or not the delete succeeded. Because the clear sets _editingChildId
        /// to 0, UpdateChildFields then returns at once.
        /// </summary>
        void DeleteChild()
        {
            string firstName = TextBoxChildFirstName.Text.Trim();
            string lastName = TextBoxChildLastName.Text.Trim();

            if (string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
            {
                return;
            }

            var answer = PrineZoMain.Instance.PromptForResponse("Remove Child", DeleteConfirmText.Ask(firstName + " " + lastName, Strings.Get("Delete_NoteCannotUndo")), "Yes", false, "", "No");

            if (answer != "Yes")
            {
                return;
            }

            // Only the edited child is deleted, by its ID, so another child with the same name
            // stays.
            if (PrineZoDatabase.Instance.DeleteChildById(_editingChildId))
                PrineZoMain.Instance.PromptForResponse("Child Removed", firstName + " " + lastName + " removed from database.", "Continue", false, "", "", false, "", false);

            UpdateChildComboBox();

            ClearChildCheckInFields();
            UpdateChildFields();
        }

        /// <summary>
        /// The list and the fields are refreshed only after a successful save.
        /// </summary>
        void UpdateChild()
        {
            if (!SaveChildEdits()) { return; }
            UpdateChildComboBox();
            UpdateChildFields();
        }

        /// <summary>
        /// Names are synced from the name control before being read. A pickup typed into the screen
        /// is then attached. An existing record is loaded, or an empty one is used for a new child,
        /// and the screen values are applied to it. A new record gets a creation date, the
        /// unchecked state and the photo before it is added; any other record is updated.
        /// </summary>
        bool SaveChildEdits()
        {
            SyncChildNamesFromControl();

            string firstName = TextBoxChildFirstName.Text.Trim();
            string lastName = TextBoxChildLastName.Text.Trim();

            if (string.IsNullOrEmpty(firstName))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Child First Name", "Please enter the child's first name.", "Continue");
                _childNames.FirstNameBox.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(lastName))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Child Last Name", "Please enter the child's last name.", "Continue");
                _childNames.LastNameBox.Focus();
                return false;
            }

            if (!TryAttachEnteredPickup()) { return false; }

            var child = _editingChildId > 0 ? PrineZoDatabase.Instance.ReturnChildById(_editingChildId, false) : default(PrineZoDatabase.Child);

            // An editing ID whose record is missing stops the save instead of adding a duplicate
            // child.
            if (_editingChildId > 0 && child.ID <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Child Not Found", "The child was not found.", "Continue");
                return false;
            }

            ApplyScreenToChild(ref child);

            if (child.ID <= 0)
            {
                child.CreationDate = DateTime.Now;
                child.CheckedIn = false;
                child.CheckedOut = false;
                child.Photo = ChildImage ?? PictureBoxChild.Image;

                int childId = PrineZoDatabase.Instance.AddChild(child);

                // An ID of 0 or less from AddChild means the add failed, and _editingChildId keeps
                // its old value.
                if (childId <= 0)
                {
                    PrineZoMain.Instance.PromptForResponse("Child Not Saved", "The child could not be saved.", "Continue");
                    return false;
                }

                _editingChildId = childId;
                child.ID = childId;
            }
            else
            {
                PrineZoDatabase.Instance.UpdateChild(child);
            }

            var portrait = ChildImage ?? PictureBoxChild.Image;

            // The photo is written again, to both the child and the linked person, only when it
            // changed since it was last saved.
            if (ChildImageChanged && portrait != null)
            {
                PrineZoDatabase.Instance.UpdateChildPhoto(child.ID, portrait);
                PrineZoDatabase.Instance.SavePersonPortrait(_linkedPersonId, portrait);
                ChildImageChanged = false;
            }

            RememberPickupsOnChild(child.ID);
            SaveChildGrade();

            TextBoxChildID.Text = child.ID.ToString();
            ShowMatchingNumber(child.MatchingNumber);

            ButtonChildDelete.Visible = child.ID > 0;
            ButtonPrintChildAndPickupLabels.Visible = child.ID > 0;
            return true;
        }

        #endregion
    }
}
