/*
 * Runs the birthday and anniversary card on the calendar form: lays out its date block, checks and
 * saves the entry, offers type-ahead name matches from the people list, and loads an existing
 * birthday or anniversary when a person is chosen. Setup is a chain: SetupBirthdayNameSuggestions
 * calls InstallBirthdayClearButton, which calls InstallBirthdayYear, which calls
 * PlaceBirthdayDateBlock once the year controls exist. The handlers share identity fields (row id,
 * person ids, couple-loaded flag) that say which stored record the card is editing; typing in a
 * name box clears them, and picking a match or loading sets them. Code that fills the boxes sets
 * _applyingBirthdayName first, so the TextChanged and Leave handlers skip those changes and keep
 * the identity.
 */
namespace PrineZo {
    using Google;
    using Google.Apis.Calendar.v3.Data;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Reflection;
    using System.Text.Json;
    using System.Windows.Forms;
    using Microsoft.Web.WebView2.WinForms;
    using PrineZo.CustomControls;
    using System.Security.Claims;
    using System.Runtime.InteropServices;
    using Microsoft.Web.WebView2.Core;

    public partial class FormCalendar : Form {
        /// <summary>
        /// Sets the vertical positions of the date block and the controls below it. Birthday mode
        /// lifts everything by 80 pixels. For example, with Birthday checked the labels go to 188
        /// and the month box to 220; with Anniversary checked they go to 268 and 300.
        /// </summary>
        private void PlaceBirthdayDateBlock()
        {
            // The year label and box are created later by InstallBirthdayYear, so they may still
            // be null when this runs and are only moved if they exist.
            var header = RadioButtonSelectBirthday.Checked ? -80 : 0;
            GroupBoxAddBirthdayAnniversary.Height = 780;
            label1.Top = 268 + header;
            label2.Top = 268 + header;
            ComboBoxBirthdayAnniversaryMonth.Top = 300 + header;
            NumericUpDownBirthdayAnniversaryDay.Top = 300 + header;
            ButtonBirthdaySearch.Top = 292 + header;
            if (_birthdayYearLabel != null)
            {
                _birthdayYearLabel.Top = 348 + header;
            }

            if (_birthdayYear != null)
            {
                _birthdayYear.Top = 344 + header;
            }

            // The extra 56 pixels leave room for the year row between the date and the radio
            // buttons. With Anniversary checked, shift is 56, so the radios land at 416, Delete
            // and Save at 556, and Cancel and Clear at 628; with Birthday checked, shift is -24
            // and the radios land at 336.
            var shift = header + 56;
            RadioButtonSelectBirthday.Top = 360 + shift;
            RadioButtonSelectAnniversary.Top = 360 + shift;
            CheckBoxBirthdayAnniversaryShowOnCalendar.Top = 424 + shift;
            ButtonBirthdayAnniversaryDelete.Top = 500 + shift;
            ButtonEventsBirthdayAnniversarySave.Top = 500 + shift;
            ButtonCancelBirthdayAnniversary.Top = 572 + shift;
            if (_buttonBirthdayClear != null)
            {
                _buttonBirthdayClear.Top = 572 + shift;
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order, focuses the first one that fails and prompts, and
        /// saves nothing until every check passes. In Anniversary mode, first name one is the
        /// husband and first name two is the wife.
        /// </summary>
        private void ButtonEventsBirthdayAnniversarySave_Click(object sender, EventArgs e) {
            if (TextBoxBirthdayAnniversaryFirstNameOne.Text == string.Empty) {
                TextBoxBirthdayAnniversaryFirstNameOne.Focus();
                if (RadioButtonSelectBirthday.Checked) {
                    PrineZoMain.Instance.PromptForResponse("Birthday", "First Name is required.", "OK", false, string.Empty, "");
                } else {
                    PrineZoMain.Instance.PromptForResponse("Birthday", "Husband's First Name is required.", "OK", false, string.Empty, "");
                }
                return;
            }

            if (RadioButtonSelectAnniversary.Checked && TextBoxBirthdayAnniversaryFirstNameTwo.Text == string.Empty) {
                TextBoxBirthdayAnniversaryFirstNameTwo.Focus();
                PrineZoMain.Instance.PromptForResponse("Anniversary", "Wife's First Name is required.", "OK", false, string.Empty, "");
                return;
            }

            if (TextBoxBirthdayAnniversaryLastName.Text == string.Empty) {
                TextBoxBirthdayAnniversaryLastName.Focus();
                PrineZoMain.Instance.PromptForResponse("Birthday", "Last Name is required.", "OK", false, string.Empty, "");
                return;
            }

            // A day of zero counts as no date, the same as an empty month.
            if (ComboBoxBirthdayAnniversaryMonth.SelectedItem == null || NumericUpDownBirthdayAnniversaryDay.Value == 0) {
                ComboBoxBirthdayAnniversaryMonth.Focus();
                PrineZoMain.Instance.PromptForResponse("Birthday", "Valid date is required.", "OK", false, string.Empty, "");
                return;
            }

            // TryCalendarYear succeeds with a null year when the year box is empty, so the date
            // can be saved without a year.
            if (!TryCalendarYear(out var year)) {
                _birthdayYear?.Focus();
                PrineZoMain.Instance.PromptForResponse("Birthday", Strings.Get("Calendar_YearInvalid"), "OK", false, string.Empty, "");
                return;
            }

            // The month number comes from the list position, so the combo items must be in
            // calendar order, from JAN at index 0 to DEC at index 11.
            var month = ComboBoxBirthdayAnniversaryMonth.SelectedIndex + 1;
            DateTime date;
            try
            {
                // If the store call rejects the month, day and year with
                // ArgumentOutOfRangeException, the user gets the same date prompt as for a missing
                // date, and nothing is saved.
                date = CalendarDay.Store(month, (int)NumericUpDownBirthdayAnniversaryDay.Value, year);
            }
            catch (ArgumentOutOfRangeException)
            {
                ComboBoxBirthdayAnniversaryMonth.Focus();
                PrineZoMain.Instance.PromptForResponse("Birthday", "Valid date is required.", "OK", false, string.Empty, "");
                return;
            }
            if (RadioButtonSelectBirthday.Checked) {
                // The current row id and person id go into the record so the save is tied to the
                // birthday or person picked or loaded earlier. Both ids are zero when the card was
                // cleared or the names were retyped.
                PrineZoDatabase.Birthday birthday = new() {
                    FirstName = TextBoxBirthdayAnniversaryFirstNameOne.Text,
                    LastName = TextBoxBirthdayAnniversaryLastName.Text,
                    BirthDate = date,
                    IncludeInCalendar = CheckBoxBirthdayAnniversaryShowOnCalendar.Checked,
                    ID = _birthdayRowId,
                    PersonId = _birthdayPersonId
                };
                PrineZoDatabase.Instance.AddBirthday(birthday);
            } else {
                // The arguments are the last name, husband first name, wife first name, date,
                // calendar flag, then the row id and the husband and wife person ids.
                PrineZoDatabase.Instance.AddAnniversary(TextBoxBirthdayAnniversaryLastName.Text, TextBoxBirthdayAnniversaryFirstNameOne.Text, TextBoxBirthdayAnniversaryFirstNameTwo.Text, date, CheckBoxBirthdayAnniversaryShowOnCalendar.Checked, _anniversaryRowId, _anniversaryHusbandPersonId, _anniversaryWifePersonId);
            }
            // The card is hidden only on this successful path; every failed check returns earlier
            // and leaves it open.
            GroupBoxAddBirthdayAnniversary.Visible = false;
        }

        /// <summary>
        /// Turns a month number from 1 to 12 into the three-letter uppercase text used as the month
        /// combo item. Any other number gives an empty string.
        /// </summary>
        private string MonthNumericToAbreviated(int month) {
            string abbreviatedMonth = string.Empty;
            if (month == 1) {
                abbreviatedMonth = "JAN";
            } else if (month == 2) {
                abbreviatedMonth = "FEB";
            } else if (month == 3) {
                abbreviatedMonth = "MAR";
            } else if (month == 4) {
                abbreviatedMonth = "APR";
            } else if (month == 5) {
                abbreviatedMonth = "MAY";
            } else if (month == 6) {
                abbreviatedMonth = "JUN";
            } else if (month == 7) {
                abbreviatedMonth = "JUL";
            } else if (month == 8) {
                abbreviatedMonth = "AUG";
            } else if (month == 9) {
                abbreviatedMonth = "SEP";
            } else if (month == 10) {
                abbreviatedMonth = "OCT";
            } else if (month == 11) {
                abbreviatedMonth = "NOV";
            } else if (month == 12) {
                abbreviatedMonth = "DEC";
            }
            return abbreviatedMonth;
        }

        /// <summary>
        /// The reverse of MonthNumericToAbreviated. The input is upper-cased first, so "jan" and
        /// "Jan" both give 1. Unknown text gives 0. The argument must not be null, because ToUpper
        /// is called on it.
        /// </summary>
        private int MonthAbreviatedToNumeric(string abbreviatedMonth) {

            int numericMonth = 0;
            abbreviatedMonth = abbreviatedMonth.ToUpper();
            if (abbreviatedMonth == "JAN") {
                numericMonth = 1;
            } else if (abbreviatedMonth == "FEB") {
                numericMonth = 2;
            } else if (abbreviatedMonth == "MAR") {
                numericMonth = 3;
            } else if (abbreviatedMonth == "APR") {
                numericMonth = 4;
            } else if (abbreviatedMonth == "MAY") {
                numericMonth = 5;
            } else if (abbreviatedMonth == "JUN") {
                numericMonth = 6;
            } else if (abbreviatedMonth == "JUL") {
                numericMonth = 7;
            } else if (abbreviatedMonth == "AUG") {
                numericMonth = 8;
            } else if (abbreviatedMonth == "SEP") {
                numericMonth = 9;
            } else if (abbreviatedMonth == "OCT") {
                numericMonth = 10;
            } else if (abbreviatedMonth == "NOV") {
                numericMonth = 11;
            } else if (abbreviatedMonth == "DEC") {
                numericMonth = 12;
            }
            return numericMonth;
        }
        /// <summary>
        /// Loads the stored birthday or anniversary for the current ids or names. The guard flag
        /// stays set while the boxes are filled, so TextChanged does not clear the identity the
        /// load has just set. The finally block resets the flag even if the load throws.
        /// </summary>
        private void ButtonBirthdayAnniversaryEdit_Click(object sender, EventArgs e) {
            _applyingBirthdayName = true;
            bool found;
            try
            {
                found = TryLoadBirthdayOrAnniversary();
            }
            finally
            {
                _applyingBirthdayName = false;
            }
            _birthdayNames?.HideMatches();
            if (!found)
            {
                var title = RadioButtonSelectBirthday.Checked ? "Birthday" : "Anniversary";
                // If ids were already known, the record is reported as not found. If no person was
                // identified, the user is asked to choose one instead.
                var hadIdentity = RadioButtonSelectBirthday.Checked
                    ? (_birthdayRowId > 0 || _birthdayPersonId > 0)
                    : (_anniversaryRowId > 0 || _anniversaryHusbandPersonId > 0 || _anniversaryWifePersonId > 0);
                var msg = hadIdentity ? title + " not found." : Strings.Get("Calendar_NeedPerson");
                PrineZoMain.Instance.PromptForResponse(title, msg, "OK", false, string.Empty, "");
            }
        }

        /// <summary>
        /// Creates the hidden, zero-size match list and attaches it to the first-name and last-name
        /// boxes. The wife box is not passed to AttachTo, but it gets the same TextChanged and
        /// Leave handlers, so typing there also refreshes the matches.
        /// </summary>
        private void SetupBirthdayNameSuggestions()
        {
            _birthdayNames = new PersonNameContactControl
            {
                Name = "_birthdayNames",
                Visible = false,
                TabStop = false,
                Size = new Size(0, 0)
            };
            PanelBody.Controls.Add(_birthdayNames);
            _birthdayNames.AttachTo(
                TextBoxBirthdayAnniversaryFirstNameOne,
                TextBoxBirthdayAnniversaryLastName,
                null,
                null,
                null);
            // Touch suggestions are tied to the last-name box.
            _birthdayNames.UseTouchSuggestions(TextBoxBirthdayAnniversaryLastName);
            _birthdayNames.MatchSelected += BirthdayNameMatchSelected;
            TextBoxBirthdayAnniversaryFirstNameOne.TextChanged += BirthdayName_TextChanged;
            TextBoxBirthdayAnniversaryLastName.TextChanged += BirthdayName_TextChanged;
            TextBoxBirthdayAnniversaryFirstNameOne.Leave += BirthdayName_Leave;
            TextBoxBirthdayAnniversaryLastName.Leave += BirthdayName_Leave;
            TextBoxBirthdayAnniversaryFirstNameTwo.TextChanged += BirthdayName_TextChanged;
            TextBoxBirthdayAnniversaryFirstNameTwo.Leave += BirthdayName_Leave;
            UI.LorleVelToolTips.Set(TextBoxBirthdayAnniversaryFirstNameTwo, "Calendar_WifeName_TypeAhead_Tip");
            // Continues the setup chain: the clear button, then the year controls, then the
            // layout.
            InstallBirthdayClearButton();
        }

        /// <summary>
        /// Adds a localized Clear button beside Cancel. It starts at Cancel's current top, and
        /// PlaceBirthdayDateBlock later moves both to the same final row.
        /// </summary>
        private void InstallBirthdayClearButton()
        {
            _buttonBirthdayClear = new UI.RockPillButton
            {
                Name = "ButtonBirthdayAnniversaryClear",
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0),
                ForeColor = UI.RockTheme.Header,
                IsLight = true,
                Location = new Point(228, ButtonCancelBirthdayAnniversary.Top),
                Size = new Size(120, 48),
                TabIndex = 20,
                Text = BirthdayClearWords().label
            };
            // Clicking empties the names and date and drops the identity, but leaves the Birthday
            // or Anniversary choice as it is.
            _buttonBirthdayClear.Click += (_, _) => ClearBirthdayCard();
            GroupBoxAddBirthdayAnniversary.Controls.Add(_buttonBirthdayClear);
            UI.LorleVelToolTips.SetWords(_buttonBirthdayClear, BirthdayClearWords().tip);
            InstallBirthdayYear();
        }

        /// <summary>
        /// Adds the optional year label and text box to the card, then lays out the block. The
        /// positions given here are replaced right away by PlaceBirthdayDateBlock.
        /// </summary>
        private void InstallBirthdayYear()
        {
            const float Size = 12F;
            _birthdayYearLabel = new Label
            {
                Name = "LabelBirthdayYear",
                AutoSize = false,
                Text = Strings.Get("Calendar_Year"),
                Font = new Font("Segoe UI", Size, FontStyle.Regular, GraphicsUnit.Point, 0),
                ForeColor = Color.Black,
                Location = new Point(16, 348),
                Size = new Size(80, 32)
            };
            _birthdayYear = new TextBox
            {
                Name = "TextBoxBirthdayYear",
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(100, 344),
                Size = new Size(90, 36),
                PlaceholderText = "yyyy"
            };
            UI.LorleVelToolTips.Set(_birthdayYear, "Calendar_Year_ToolTip");
            UI.TextBoxMic.Skip(_birthdayYear);
            GroupBoxAddBirthdayAnniversary.Controls.Add(_birthdayYearLabel);
            GroupBoxAddBirthdayAnniversary.Controls.Add(_birthdayYear);
            // Must run after both controls exist, because the layout only moves the year controls
            // when they are not null.
            PlaceBirthdayDateBlock();
        }

        /// <summary>
        /// Reads the optional year box. Empty text, or the text "1900", succeeds with a null year.
        /// A whole number from 1901 to 2200 succeeds with that year. Any other text fails.
        /// Examples: " 1985 " gives 1985, "1899" fails, "abc" fails. If the year box does not
        /// exist, the text counts as empty.
        /// </summary>
        private bool TryCalendarYear(out int? year)
        {
            year = null;
            var text = _birthdayYear?.Text.Trim() ?? string.Empty;
            if (text.Length == 0 || text == "1900")
            {
                return true;
            }

            if (!int.TryParse(text, out var parsed) || parsed < 1901 || parsed > 2200)
            {
                return false;
            }

            year = parsed;
            return true;
        }

        /// <summary>
        /// Shows the year that CalendarDay.ShownYear gives for the stored date. A null result
        /// leaves the box empty, so a record with no year shows a blank year.
        /// </summary>
        private void ShowCalendarYear(DateTime date)
        {
            if (_birthdayYear == null)
            {
                return;
            }
            var year = CalendarDay.ShownYear(date);
            _birthdayYear.Text = year.HasValue ? year.Value.ToString() : string.Empty;
        }

        /// <summary>
        /// Picks the Clear button text and tooltip from the two-letter UI language code: Spanish,
        /// Portuguese and Korean have their own text, and any other language gets English.
        /// </summary>
        private static (string label, string tip) BirthdayClearWords()
        {
            var language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return language switch
            {
                "es" => ("Limpiar", "Vacía el apellido, los nombres y la fecha para empezar con otra persona o pareja. Cumpleaños o Aniversario no cambia."),
                "pt" => ("Limpar", "Esvazia o sobrenome, os nomes e a data para começar com outra pessoa ou casal. Aniversário ou Bodas não muda."),
                "ko" => ("지우기", "성, 이름, 날짜를 비워 다른 사람이나 부부로 새로 시작합니다. 생일/기념일 선택은 그대로입니다."),
                _ => ("Clear", "Empties Last Name, the first names, and the date so you can start over with another person or couple. Birthday or Anniversary stays as chosen."),
            };
        }

        /// <summary>
        /// Hides the matches first, then empties the three name boxes while the guard is set, so
        /// TextChanged does not reopen the list or reset again for each box.
        /// </summary>
        private void ClearBirthdayCard()
        {
            _birthdayNames?.HideMatches();
            _applyingBirthdayName = true;
            try
            {
                TextBoxBirthdayAnniversaryLastName.Text = string.Empty;
                TextBoxBirthdayAnniversaryFirstNameOne.Text = string.Empty;
                TextBoxBirthdayAnniversaryFirstNameTwo.Text = string.Empty;
                ResetBirthdaySelection();
            }
            finally
            {
                _applyingBirthdayName = false;
            }
            // Pointing the remembered caret at first name one means the next match lookup anchors
            // on that box.
            _birthdayNameCaret = TextBoxBirthdayAnniversaryFirstNameOne;
            if (TextBoxBirthdayAnniversaryFirstNameOne.CanFocus)
            {
                TextBoxBirthdayAnniversaryFirstNameOne.Focus();
            }
        }

        /// <summary>
        /// Drops every stored id and resets the date to today with the year blank. For example, on
        /// 14 March the month becomes "MAR" and the day 14. This relies on the combo items being
        /// the uppercase abbreviations.
        /// </summary>
        private void ResetBirthdaySelection()
        {
            ClearBirthdayIdentity();
            ComboBoxBirthdayAnniversaryMonth.SelectedItem = MonthNumericToAbreviated(DateTime.Today.Month);
            NumericUpDownBirthdayAnniversaryDay.Value = DateTime.Today.Day;
            if (_birthdayYear != null)
            {
                _birthdayYear.Text = string.Empty;
            }
        }

        /// <summary>
        /// Does nothing while fields are being filled, while the mouse is over the match list (so a
        /// click on a match is not lost), or before the form has a window handle, which BeginInvoke
        /// needs.
        /// </summary>
        private void BirthdayName_Leave(object sender, EventArgs e)
        {
            if (_applyingBirthdayName || _birthdayNames == null || _birthdayNames.PointerIsOverMatches() || !IsHandleCreated)
            {
                return;
            }

            // BeginInvoke delays the check until the focus change has finished, so ActiveControl
            // already shows where the focus went.
            BeginInvoke(new System.Windows.Forms.MethodInvoker(HideBirthdayMatchesIfLeft));
        }

        /// <summary>
        /// Checks again after the delay, because the form may have closed or a fill may have
        /// started. Moving between the three name boxes keeps the list open.
        /// </summary>
        private void HideBirthdayMatchesIfLeft()
        {
            if (IsDisposed || _applyingBirthdayName || _birthdayNames == null)
            {
                return;
            }
            if (_birthdayNames.PointerIsOverMatches())
            {
                return;
            }
            if (ActiveControl == TextBoxBirthdayAnniversaryFirstNameOne
                || ActiveControl == TextBoxBirthdayAnniversaryLastName
                || ActiveControl == TextBoxBirthdayAnniversaryFirstNameTwo)
            {
                return;
            }
            _birthdayNames.HideMatches();
        }

        /// <summary>
        /// Remembers which box the user typed in, drops the ids that the change makes stale, then
        /// refreshes the matches.
        /// </summary>
        private void BirthdayName_TextChanged(object sender, EventArgs e)
        {
            if (_applyingBirthdayName)
            {
                return;
            }

            if (sender is TextBox caret)
            {
                _birthdayNameCaret = caret;
                _birthdayNames.KeepCaretIn(caret);
            }

            var coupleFirstName = RadioButtonSelectAnniversary.Checked
                && (sender == TextBoxBirthdayAnniversaryFirstNameOne
                    || sender == TextBoxBirthdayAnniversaryFirstNameTwo);
            // In Anniversary mode, once both first names are blank, the whole selection resets,
            // including the date.
            if (coupleFirstName
                && TextBoxBirthdayAnniversaryFirstNameOne.Text.Trim().Length == 0
                && TextBoxBirthdayAnniversaryFirstNameTwo.Text.Trim().Length == 0)
            {
                ResetBirthdaySelection();
            }
            else if (RadioButtonSelectAnniversary.Checked && sender == TextBoxBirthdayAnniversaryFirstNameTwo)
            {
                _anniversaryWifePersonId = 0;
                _anniversaryRowId = 0;
            }
            else if (RadioButtonSelectAnniversary.Checked && sender == TextBoxBirthdayAnniversaryFirstNameOne)
            {
                _anniversaryHusbandPersonId = 0;
                _anniversaryRowId = 0;
            }
            else
            {
                ClearBirthdayIdentity();
            }
            RefreshBirthdayNameMatches();
        }

        /// <summary>
        /// Looks up people by name prefix and shows them under the box being typed in. The first
        /// name is read from the wife box only in Anniversary mode with the caret there; otherwise
        /// it is read from first name one.
        /// </summary>
        private void RefreshBirthdayNameMatches()
        {
            if (_applyingBirthdayName || _birthdayNames == null)
            {
                return;
            }

            var anchor = RadioButtonSelectAnniversary.Checked && _birthdayNameCaret == TextBoxBirthdayAnniversaryFirstNameTwo
                ? TextBoxBirthdayAnniversaryFirstNameTwo
                : TextBoxBirthdayAnniversaryFirstNameOne;
            var first = anchor.Text.Trim();
            var last = TextBoxBirthdayAnniversaryLastName.Text.Trim();
            // Needs at least two characters in the first or last name. The list is also hidden
            // while the card is not visible.
            if (!GroupBoxAddBirthdayAnniversary.Visible || (first.Length < 2 && last.Length < 2))
            {
                _birthdayNames.HideMatches();
                return;
            }

            // The list docks under the box being typed in, or under the last-name box if that box
            // is not one of the name boxes or is the wife box in Birthday mode.
            var under = (_birthdayNameCaret == TextBoxBirthdayAnniversaryFirstNameOne
                || _birthdayNameCaret == TextBoxBirthdayAnniversaryLastName
                || (RadioButtonSelectAnniversary.Checked && _birthdayNameCaret == TextBoxBirthdayAnniversaryFirstNameTwo))
                ? _birthdayNameCaret
                : TextBoxBirthdayAnniversaryLastName;
            // Fits the list between the box and the Delete button, with a limit of 56 to 224
            // pixels. For example, with Delete at 556 and the box bottom at 340, 556 - 364 - 8 =
            // 184.
            var panelHeight = ButtonBirthdayAnniversaryDelete.Top - (under.Bottom + 24) - 8;
            var danceHeight = Math.Min(224, Math.Max(56, panelHeight));
            _birthdayNames.DockMatchesUnder(
                under,
                "Matches",
                under.Left,
                under.Width,
                danceHeight);
            // A part shorter than two characters is sent as an empty string, so a single letter
            // does not narrow the search.
            var matches = PeopleDatabase.Instance.SearchPeopleByNamePrefix(
                first.Length >= 2 ? first : string.Empty,
                last.Length >= 2 ? last : string.Empty);
            // When picking the wife, people marked "M" are removed; otherwise people marked "F"
            // are removed. People with any other gender letter stay in both lists.
            if (RadioButtonSelectAnniversary.Checked)
            {
                var pickingWife = anchor == TextBoxBirthdayAnniversaryFirstNameTwo;
                var unwanted = pickingWife ? "M" : "F";
                matches = matches.FindAll(p => PrineZoDatabase.GenderLetter(p.Gender) != unwanted);
            }
            _birthdayNames.SetMatches(matches, "ListLabel");
        }

        /// <summary>
        /// Puts the picked person into the card, sets the matching person id, and then tries to
        /// load that person's stored birthday or anniversary.
        /// </summary>
        private void BirthdayNameMatchSelected(object sender, EventArgs e)
        {
            if (!(_birthdayNames.SelectedMatch is PeopleDatabase.Person person))
            {
                return;
            }

            // Uses the focused name box if there is one; otherwise the last box typed in, then the
            // last-name box.
            var caret = ActiveControl as TextBox;
            if (caret != TextBoxBirthdayAnniversaryFirstNameOne && caret != TextBoxBirthdayAnniversaryLastName && caret != TextBoxBirthdayAnniversaryFirstNameTwo)
            {
                caret = _birthdayNameCaret ?? TextBoxBirthdayAnniversaryLastName;
            }

            _birthdayNames.HideMatches();
            _applyingBirthdayName = true;
            try
            {
                // Picking the wife puts her name in the wife box (First 2) and pre-fills
                // the husband (First 1) for an existing couple; otherwise the pick lands in First 1.
                var pickingWife = RadioButtonSelectAnniversary.Checked && caret == TextBoxBirthdayAnniversaryFirstNameTwo;
                // Finds the case where the user is starting a new couple: nothing is loaded yet,
                // the other partner is already set and is someone else, and the picked person has
                // no couple and no anniversary. Only then is the other partner kept.
                var wifeWouldCreateSecondAnniversary = false;
                if (RadioButtonSelectAnniversary.Checked && !_anniversaryCoupleLoaded)
                {
                    var otherPartyPersonId = pickingWife ? _anniversaryHusbandPersonId : _anniversaryWifePersonId;
                    wifeWouldCreateSecondAnniversary = otherPartyPersonId > 0
                        && otherPartyPersonId != person.PersonId
                        && PrineZoDatabase.Instance.GetCoupleForPerson(person.PersonId) == null
                        && PrineZoDatabase.Instance.FindAnniversaryIdByPersonId(person.PersonId) <= 0;
                }

                // For a new couple only the row id is dropped, so the save makes a new anniversary
                // for the two chosen people.
                if (wifeWouldCreateSecondAnniversary)
                {
                    _anniversaryRowId = 0;
                    // Keep the other party already entered; do not wipe other fields.
                }
                else
                {
                    // In every other case the card is reset and the opposite first name is emptied
                    // before the pick is written in.
                    ResetBirthdaySelection();
                    if (RadioButtonSelectAnniversary.Checked)
                    {
                        (pickingWife ? TextBoxBirthdayAnniversaryFirstNameOne : TextBoxBirthdayAnniversaryFirstNameTwo).Text = string.Empty;
                    }
                }

                var firstNameBox = pickingWife ? TextBoxBirthdayAnniversaryFirstNameTwo : TextBoxBirthdayAnniversaryFirstNameOne;
                firstNameBox.Text = person.FirstName ?? string.Empty;
                // The last name is replaced unless the user is picking the wife while a husband is
                // already set and a last name is present, so the husband's surname is kept.
                if (!pickingWife
                    || TextBoxBirthdayAnniversaryLastName.Text.Trim().Length == 0
                    || _anniversaryHusbandPersonId <= 0)
                {
                    TextBoxBirthdayAnniversaryLastName.Text = person.LastName ?? string.Empty;
                }

                EntryCapitalization.RememberCurrentText(firstNameBox, TextBoxBirthdayAnniversaryLastName);
                if (RadioButtonSelectBirthday.Checked)
                {
                    _birthdayPersonId = person.PersonId;
                }
                else if (pickingWife)
                {
                    _anniversaryWifePersonId = person.PersonId;
                }
                else
                {
                    _anniversaryHusbandPersonId = person.PersonId;
                }

                // If nothing is stored for this person, fill in the partner from a stored couple,
                // except when a new couple is being built.
                if (!TryLoadBirthdayOrAnniversary() && RadioButtonSelectAnniversary.Checked && !wifeWouldCreateSecondAnniversary)
                {
                    FillSpouseFromCouple(person.PersonId, pickingWife);
                }
            }
            finally
            {
                _applyingBirthdayName = false;
            }

            _birthdayNames.HideMatches();
            // Returns focus to the box the user was in, with the caret at the end of the text.
            if (caret != null && caret.CanFocus)
            {
                caret.Focus();
                caret.SelectionStart = caret.TextLength;
                caret.SelectionLength = 0;
            }
        }

        /// <summary>
        /// While the match list is open and a name box has focus, Up and Down move the highlight
        /// and Escape closes the list. Enter is only handled when a highlighted match is accepted;
        /// otherwise it goes on to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var nameBox = ActiveControl == TextBoxBirthdayAnniversaryFirstNameOne
                || ActiveControl == TextBoxBirthdayAnniversaryLastName
                || ActiveControl == TextBoxBirthdayAnniversaryFirstNameTwo;
            if (_birthdayNames != null && _birthdayNames.MatchesOpen && nameBox)
            {
                if (keyData == Keys.Down)
                {
                    _birthdayNames.MoveMatchHighlight(1);
                    return true;
                }

                if (keyData == Keys.Up)
                {
                    _birthdayNames.MoveMatchHighlight(-1);
                    return true;
                }

                if (keyData == Keys.Escape)
                {
                    _birthdayNames.HideMatches();
                    return true;
                }

                if (keyData == Keys.Enter && _birthdayNames.AcceptHighlightedMatch())
                {
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Fills the card from storage and returns true only when a record with a positive ID is
        /// found.
        /// </summary>
        private bool TryLoadBirthdayOrAnniversary()
        {
            if (RadioButtonSelectBirthday.Checked)
            {
                // With no ids at all, the birthday row is looked up by the names typed in.
                if (_birthdayPersonId <= 0 && _birthdayRowId <= 0)
                {
                    _birthdayRowId = FindBirthdayRowByName();
                }
                if (_birthdayPersonId <= 0 && _birthdayRowId <= 0)
                {
                    return false;
                }
                // A person id takes priority over a row id.
                var birthday = _birthdayPersonId > 0
                    ? PrineZoDatabase.Instance.GetBirthdayByPersonId(_birthdayPersonId)
                    : PrineZoDatabase.Instance.GetBirthdayById(_birthdayRowId);
                if (birthday.ID <= 0)
                {
                    return false;
                }
                _birthdayRowId = birthday.ID;
                if (birthday.PersonId > 0)
                {
                    _birthdayPersonId = birthday.PersonId;
                }
                TextBoxBirthdayAnniversaryFirstNameOne.Text = birthday.FirstName;
                TextBoxBirthdayAnniversaryLastName.Text = birthday.LastName;
                ComboBoxBirthdayAnniversaryMonth.SelectedItem = MonthNumericToAbreviated(birthday.BirthDate.Month);
                // An unset date (DateTime.MinValue) shows today's day. Its month is still 1, so
                // the month box shows "JAN".
                NumericUpDownBirthdayAnniversaryDay.Value = birthday.BirthDate > DateTime.MinValue ? birthday.BirthDate.Day : DateTime.Today.Day;
                ShowCalendarYear(birthday.BirthDate);
                CheckBoxBirthdayAnniversaryShowOnCalendar.Checked = birthday.IncludeInCalendar;
                return true;
            }

            // Looks for the anniversary by row id first, then by the husband's person id, then by
            // the wife's.
            var anniversaryId = _anniversaryRowId;
            if (anniversaryId <= 0 && _anniversaryHusbandPersonId > 0)
            {
                anniversaryId = PrineZoDatabase.Instance.FindAnniversaryIdByPersonId(_anniversaryHusbandPersonId);
            }
            if (anniversaryId <= 0 && _anniversaryWifePersonId > 0)
            {
                anniversaryId = PrineZoDatabase.Instance.FindAnniversaryIdByPersonId(_anniversaryWifePersonId);
            }
            if (anniversaryId <= 0)
            {
                return false;
            }

            var anniversary = PrineZoDatabase.Instance.GetAnniversaryById(anniversaryId);
            if (anniversary.ID <= 0)
            {
                return false;
            }
            _anniversaryRowId = anniversary.ID;
            // Marks the couple as loaded and replaces both person ids with the stored ones. This
            // stops a later pick from being treated as a new couple.
            _anniversaryCoupleLoaded = true;
            _anniversaryHusbandPersonId = anniversary.HusbandPersonId;
            _anniversaryWifePersonId = anniversary.WifePersonId;
            TextBoxBirthdayAnniversaryFirstNameOne.Text = anniversary.HusbandFirstName;
            TextBoxBirthdayAnniversaryFirstNameTwo.Text = anniversary.WifeFirstName;
            TextBoxBirthdayAnniversaryLastName.Text = anniversary.LastName;
            // The date controls change only when a date is stored; otherwise the current date
            // stays.
            if (anniversary.AnniversaryDate > DateTime.MinValue)
            {
                ComboBoxBirthdayAnniversaryMonth.SelectedItem = MonthNumericToAbreviated(anniversary.AnniversaryDate.Month);
                NumericUpDownBirthdayAnniversaryDay.Value = anniversary.AnniversaryDate.Day;
                ShowCalendarYear(anniversary.AnniversaryDate);
            }
            CheckBoxBirthdayAnniversaryShowOnCalendar.Checked = anniversary.IncludeInCalendar;
            return true;
        }

        /// <summary>
        /// Fills in only the partner side that is still empty from the picked person's stored
        /// couple: the husband when the wife was picked, or the wife when the husband was picked. A
        /// side that already has an id is left alone.
        /// </summary>
        private void FillSpouseFromCouple(int personId, bool pickedWife)
        {
            var couple = PrineZoDatabase.Instance.GetCoupleForPerson(personId);
            if (couple == null)
            {
                return;
            }

            if (pickedWife && _anniversaryHusbandPersonId <= 0 && couple.HusbandPersonId > 0)
            {
                _anniversaryHusbandPersonId = couple.HusbandPersonId;
                _anniversaryCoupleLoaded = true;
                TextBoxBirthdayAnniversaryFirstNameOne.Text = couple.HusbandFirstName;
            }
            else if (!pickedWife && _anniversaryWifePersonId <= 0 && couple.WifePersonId > 0)
            {
                _anniversaryWifePersonId = couple.WifePersonId;
                _anniversaryCoupleLoaded = true;
                TextBoxBirthdayAnniversaryFirstNameTwo.Text = couple.WifeFirstName;
            }
        }

        /// <summary>
        /// Drops every birthday and anniversary id and the couple-loaded flag. The next save then
        /// carries no row or person ids.
        /// </summary>
        private void ClearBirthdayIdentity()
        {
            _birthdayRowId = 0;
            _birthdayPersonId = 0;
            _anniversaryRowId = 0;
            _anniversaryHusbandPersonId = 0;
            _anniversaryWifePersonId = 0;
            _anniversaryCoupleLoaded = false;
        }

        /// <summary>
        /// Counts how many birthdays shown on the calendar share each name key, using exact ordinal
        /// matching. Entries that are not shown are skipped. For example, two shown entries for the
        /// same first and last name give that key a count of 2.
        /// </summary>
        private static Dictionary<string, int> CountBirthdayNames(Dictionary<int, List<PrineZoDatabase.Birthday>> birthdaysByDay)
        {
            var counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var list in birthdaysByDay.Values)
            {
                foreach (var birthday in list)
                {
                    if (!birthday.IncludeInCalendar)
                    {
                        continue;
                    }
                    var key = PersonIdentity.NameKey(birthday.FirstName, birthday.LastName);
                    // A missing key leaves existing at 0, so the first entry for a name stores 1.
                    counts.TryGetValue(key, out var existing);
                    counts[key] = existing + 1;
                }
            }
            return counts;
        }

        /// <summary>
        /// Does the same count for anniversaries shown on the calendar, keyed by
        /// AnniversaryNameKey.
        /// </summary>
        private static Dictionary<string, int> CountAnniversaryNames(Dictionary<int, List<PrineZoDatabase.Anniversary>> anniversariesByDay)
        {
            var counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var list in anniversariesByDay.Values)
            {
                foreach (var item in list)
                {
                    if (!item.IncludeInCalendar)
                    {
                        continue;
                    }
                    var key = AnniversaryNameKey(item);
                    counts.TryGetValue(key, out var existing);
                    counts[key] = existing + 1;
                }
            }
            return counts;
        }
    }
}
