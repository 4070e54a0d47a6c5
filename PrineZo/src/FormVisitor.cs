/*
 * A single reusable welcome-desk window where a person is typed in or picked (from the visitor
 * list or the name type-ahead), given a household whose address is edited in place, and saved as a
 * person with a visitor row. When nobody is loaded, Register first looks up an existing visitor by
 * first and last name and only counts a visit on it. Otherwise it saves the household, then the
 * person, then creates or updates the visitor row, and when Contact is checked it starts the
 * follow-up. _personId, _familyId, _visitor, _details and _storedHeard are shared by the handlers:
 * Initialize resets them, LoadPerson fills them, and _filling mutes the selection and text
 * handlers while code fills controls. Every control is built in the constructor, which ends by
 * calling Initialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Registers a visitor at the welcome desk: the name, the household (an existing one or a new
    /// one with this person's address), the visitor details and the visitor row. A returning
    /// visitor is loaded from the visitor list or the name matches, or found by first and last
    /// name, and gets the visit counted.
    /// </summary>
    public sealed class FormVisitor : Form
    {
        /// <summary>
        /// Created by Instance when missing or disposed; because a user close only hides the
        /// window, this same object is shown again.
        /// </summary>
        private static FormVisitor _instance;

        /// <summary>
        /// The controls are created here and laid out in the constructor; the names match the keys
        /// and control names used elsewhere.
        /// </summary>
        private readonly TextBox TextBoxFirstName = new TextBox();
        private readonly TextBox TextBoxLastName = new TextBox();
        private readonly TextBox TextBoxPreferredName = new TextBox();
        /// <summary>
        /// Each type-ahead is bound to one name box; besides offering matches, SetPerson on it is
        /// how code writes that box's text.
        /// </summary>
        private readonly PersonTypeAhead _firstAhead;
        private readonly PersonTypeAhead _lastAhead;
        private readonly ComboBox ComboBoxHousehold = new ComboBox();
        private readonly Button ButtonChooseHousehold = new Button();
        private readonly Button ButtonMoreDetails = new Button();
        private readonly TextBox TextBoxStreet = new TextBox();
        private readonly TextBox TextBoxApartment = new TextBox();
        private readonly TextBox TextBoxCity = new TextBox();
        private readonly TextBox TextBoxState = new TextBox();
        private readonly TextBox TextBoxZip = new TextBox();
        private readonly TextBox TextBoxCountry = new TextBox();
        private readonly TextBox TextBoxEmail = new TextBox();
        private readonly TextBox TextBoxCellPhone = new TextBox();
        private readonly ComboBox ComboBoxHowHeard = new ComboBox();
        private readonly DateTimePicker DateTimePickerFirstVisit = new DateTimePicker();
        private readonly CheckBox CheckBoxVisitorFlag = new CheckBox();
        private readonly CheckBox CheckBoxContactVisitor = new CheckBox();
        private readonly TextBox TextBoxComments = new TextBox();
        private readonly ListBox ListBoxVisitors = new ListBox();
        private readonly Label LabelVisitorID = new Label();
        private readonly Label LabelVisitorNumberVisits = new Label();
        private readonly Label LabelVisitorDateLastVisit = new Label();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonRegisterVisitor = new Button();
        private readonly Button ButtonPrintVisitorLabel = new Button();
        private readonly Button ButtonVisitorRemove = new Button();
        private readonly Button ButtonPersonClearForm = new Button();
        private readonly Button ButtonAddAnother = new Button();
        private readonly Button ButtonTabBack = new Button();
        private readonly Button ButtonTabNext = new Button();
        private readonly Button ButtonVirtualKeyboard = new Button();
        private readonly Button ButtonVisitorClose = new Button();
        private readonly Button ButtonVisitorHelp = new Button();

        // The household: 0 none chosen yet, NewHousehold for "New household", otherwise its id.
        private const int NewHousehold = -1;
        /// <summary>
        /// RefreshSaveButton and the close check treat any nonzero value, NewHousehold included, as
        /// a chosen household.
        /// </summary>
        private int _familyId;
        /// <summary>
        /// Zero until a person is loaded or saved. A positive value makes SavePerson update instead
        /// of add, and skips the name lookup in Register.
        /// </summary>
        private int _personId;
        /// <summary>
        /// The loaded person's visitor row, or null when there is none; Register updates it when
        /// present and creates one when absent.
        /// </summary>
        private PrineZoDatabase.Visitor? _visitor;
        /// <summary>
        /// The how-heard value as saved. It is kept so a value not among HeardKeys survives a save
        /// while the combo shows blank.
        /// </summary>
        private string _storedHeard = string.Empty;
        /// <summary>
        /// The fields edited under More details. SavePerson copies prefix, middle name, suffix,
        /// gender and birth date from here; LoadPerson replaces it with the loaded person.
        /// </summary>
        private PeopleDatabase.Person _details = new PeopleDatabase.Person();
        /// <summary>
        /// The last input that took focus. Pressing Tab or Keyboard moves focus to the button, so
        /// those buttons work from this field instead.
        /// </summary>
        private Control _lastInput;
        /// <summary>
        /// True while code fills controls; the combo and list handlers and RefreshSaveButton return
        /// early while it is set.
        /// </summary>
        private bool _filling;

        /// <summary>The one visitor window; a closed one is replaced.</summary>
        public static FormVisitor Instance
        {
            get
            {
                // A disposed window cannot be shown again, so a new one replaces it.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormVisitor();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so the form is only reached through Instance.
        /// </summary>
        private FormVisitor()
        {
            Name = "FormVisitor";
            Text = Strings.Get("Visitor_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Font = new Font("Segoe UI", 11F);
            ClientSize = new Size(1434, 740);

            // The name and household, laid out as on People.
            var name = new GroupBox { Bounds = new Rectangle(12, 8, 950, 172) };
            // Place puts the caption at x and the box after the caption width plus 6 pixels.
            Place(name, "Visitor_LabelFirstName_Text", TextBoxFirstName, 20, 26, 300);
            Place(name, "Visitor_LabelLastName_Text", TextBoxLastName, 470, 26, 330);
            Place(name, "Visitor_label2_Text", TextBoxPreferredName, 20, 64, 300, 180);
            // The household caption, picker and buttons use AddPersonLayout bounds, the same as on
            // People.
            name.Controls.Add(new Label { Text = Strings.Get("Visitor__labelHousehold_Text"), Bounds = AddPersonLayout.HouseholdLabel, TextAlign = ContentAlignment.MiddleLeft });
            ComboBoxHousehold.Name = "ComboBoxHousehold";
            ComboBoxHousehold.Bounds = AddPersonLayout.HouseholdPick;
            // DropDownList allows only listed households; typed names are not possible.
            ComboBoxHousehold.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxHousehold.SelectedIndexChanged += ComboBoxHousehold_SelectedIndexChanged;
            name.Controls.Add(ComboBoxHousehold);
            AddButton(name, ButtonChooseHousehold, "ButtonChooseHousehold", "Visitor__buttonChooseHousehold_Text", AddPersonLayout.ChooseHousehold, ButtonChooseHousehold_Click);
            AddButton(name, ButtonMoreDetails, "ButtonMoreDetails", "Visitor__buttonMoreDetails_Text", AddPersonLayout.MoreDetailsButton, ButtonMoreDetails_Click);
            Controls.Add(name);
            // Two letters in either name box list the people on file under it; a pick loads that person.
            _firstAhead = new PersonTypeAhead(TextBoxFirstName, this);
            _lastAhead = new PersonTypeAhead(TextBoxLastName, this);
            // Picking a match in either name box loads that person and any visitor row they have.
            _firstAhead.Picked += (_, _) => PickMatch(_firstAhead);
            _lastAhead.Picked += (_, _) => PickMatch(_lastAhead);

            var address = new GroupBox { Text = Strings.Get("Visitor_GroupBoxPhysicalAddress_Title"), Bounds = new Rectangle(12, 186, 950, 110) };
            Place(address, "Visitor_label16_Text", TextBoxStreet, 20, 28, 450);
            Place(address, "Visitor_label17_Text", TextBoxApartment, 610, 28, 200, 110);
            // Short labels on this row, so State shows "District of Columbia - DC" and Country "United States - US" whole.
            Place(address, "Visitor_label18_Text", TextBoxCity, 20, 68, 150, 50);
            Place(address, "Visitor_label19_Text", TextBoxState, 240, 68, 240, 50);
            Place(address, "Visitor_label20_Text", TextBoxZip, 550, 68, 90, 36);
            Place(address, "Visitor_Country_Text", TextBoxCountry, 696, 68, 174, 66);
            Controls.Add(address);

            var contact = new Panel { Bounds = new Rectangle(12, 302, 950, 150) };
            Place(contact, "Visitor_LabelCellPhone_Text", TextBoxCellPhone, 20, 6, 300);
            Place(contact, "Visitor_LabelEmail_Text", TextBoxEmail, 470, 6, 330);
            CheckBoxContactVisitor.Name = "CheckBoxContactVisitor";
            CheckBoxContactVisitor.Text = Strings.Get("Visitor_CheckBoxContactVisitor_Text");
            CheckBoxContactVisitor.Location = new Point(146, 44);
            CheckBoxContactVisitor.AutoSize = true;
            contact.Controls.Add(CheckBoxContactVisitor);
            TextBoxComments.Multiline = true;
            // The height is set after Place, since Place only sets the width.
            Place(contact, "Visitor_LabelComments_Text", TextBoxComments, 20, 80, 784);
            TextBoxComments.Height = 64;
            Controls.Add(contact);

            // The visitor answers and the save and print buttons, laid out by VisitorEntryLayout.
            var controls = new GroupBox { Text = Strings.Get("Visitor_GroupBoxControls_Title"), Bounds = new Rectangle(12, 458, 720, 200) };
            AddButton(controls, ButtonRegisterVisitor, "ButtonRegisterVisitor", "Visitor_ButtonRegisterVisitor_Text", VisitorEntryLayout.Register, ButtonRegisterVisitor_Click);
            AddButton(controls, ButtonPrintVisitorLabel, "ButtonPrintVisitorLabel", "Visitor_ButtonPrintVisitorLabel_Text", VisitorEntryLayout.Print, ButtonPrintVisitorLabel_Click);
            // The caption takes the how-heard column's X and width and the first-visit caption's Y
            // and height, so both captions sit on one row.
            controls.Controls.Add(new Label { Text = Strings.Get("Visitor_HowHeard"), Bounds = new Rectangle(VisitorEntryLayout.HowHeard.X, VisitorEntryLayout.FirstVisitLabel.Y, VisitorEntryLayout.HowHeard.Width, VisitorEntryLayout.FirstVisitLabel.Height) });
            ComboBoxHowHeard.Name = "ComboBoxHowHeard";
            ComboBoxHowHeard.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxHowHeard.Bounds = VisitorEntryLayout.HowHeard;
            // One caption for each of VisitorEntry.HeardKeys, in the same order; the blank key shows blank.
            ComboBoxHowHeard.Items.AddRange(new object[] { string.Empty, Strings.Get("Visitor_HeardFriend"), Strings.Get("Visitor_HeardWebsite"),
                Strings.Get("Visitor_HeardDriveBy"), Strings.Get("Visitor_HeardInvitation"), Strings.Get("Visitor_HeardOther") });
            // Index 0 is the blank caption; Register and LoadPerson map indexes straight to
            // HeardKeys.
            controls.Controls.Add(ComboBoxHowHeard);
            controls.Controls.Add(new Label { Text = Strings.Get("Visitor_FirstVisit"), Bounds = VisitorEntryLayout.FirstVisitLabel });
            DateTimePickerFirstVisit.Name = "DateTimePickerFirstVisit";
            DateTimePickerFirstVisit.Format = DateTimePickerFormat.Short;
            DateTimePickerFirstVisit.Bounds = VisitorEntryLayout.FirstVisit;
            controls.Controls.Add(DateTimePickerFirstVisit);
            CheckBoxVisitorFlag.Name = "CheckBoxVisitorFlag";
            CheckBoxVisitorFlag.Text = Strings.Get("Visitor_Flag");
            CheckBoxVisitorFlag.Bounds = VisitorEntryLayout.VisitorFlag;
            controls.Controls.Add(CheckBoxVisitorFlag);
            Controls.Add(controls);

            // Tab Back and Tab Next move from the last input, not from the button that now holds
            // focus.
            AddButton(this, ButtonTabBack, "ButtonTabBack", "Visitor_ButtonTabBack_Text", new Rectangle(748, 466, 214, 48), (_, _) => MoveFocus(false));
            AddButton(this, ButtonTabNext, "ButtonTabNext", "Visitor_ButtonTabNext_Text", new Rectangle(748, 524, 214, 48), (_, _) => MoveFocus(true));
            AddButton(this, ButtonVirtualKeyboard, "ButtonVirtualKeyboard", "Visitor_ButtonVirtualKeyboard_Text", new Rectangle(748, 582, 214, 48), ButtonVirtualKeyboard_Click);

            // A group box reads "&" as a mnemonic, so it is doubled to show "Selection & Stats" as the help names it.
            var stats = new GroupBox { Text = Strings.Get("Visitor_GroupBoxVisitorSelectionAndStats_Title").Replace("&", "&&"), Bounds = new Rectangle(975, 8, 447, 650) };
            ListBoxVisitors.Name = "ListBoxVisitors";
            ListBoxVisitors.Bounds = new Rectangle(12, 28, 423, 460);
            ListBoxVisitors.IntegralHeight = false;
            // Sorted orders rows by ToString, which begins with the first name.
            ListBoxVisitors.Sorted = true;
            ListBoxVisitors.SelectedIndexChanged += ListBoxVisitors_SelectedIndexChanged;
            stats.Controls.Add(ListBoxVisitors);
            LabelVisitorID.Bounds = new Rectangle(12, 496, 423, 26);
            LabelVisitorNumberVisits.Bounds = new Rectangle(12, 524, 423, 26);
            LabelVisitorDateLastVisit.Bounds = new Rectangle(12, 552, 423, 26);
            stats.Controls.Add(LabelVisitorID);
            stats.Controls.Add(LabelVisitorNumberVisits);
            stats.Controls.Add(LabelVisitorDateLastVisit);
            AddButton(stats, ButtonVisitorRemove, "ButtonVisitorRemove", "Visitor_ButtonVisitorRemove_Text", new Rectangle(12, 588, 205, 48), ButtonVisitorRemove_Click);
            // Clear Form is a full Initialize, so the lists are reloaded too.
            AddButton(stats, ButtonPersonClearForm, "ButtonPersonClearForm", "Visitor_ButtonPersonClearForm_Text", new Rectangle(230, 588, 205, 48), (_, _) => Initialize());
            Controls.Add(stats);

            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 72 };
            AddButton(bottom, ButtonVisitorHelp, "ButtonVisitorHelp", "Visitor_ButtonVisitorHelp_Text", VisitorEntryLayout.Help, ButtonVisitorHelp_Click);
            // Add Another keeps the household and last name for the next household member.
            AddButton(bottom, ButtonAddAnother, "ButtonAddAnother", "AddPerson_AddToHousehold", VisitorEntryLayout.AddAnother, (_, _) => StartAnotherInHousehold());
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Bounds = VisitorEntryLayout.Note;
            LabelStatus.TextAlign = ContentAlignment.MiddleLeft;
            bottom.Controls.Add(LabelStatus);
            AddButton(bottom, ButtonVisitorClose, "ButtonVisitorClose", "Visitor_ButtonVisitorClose_Text", VisitorEntryLayout.Close, ButtonVisitorClose_Click);
            Controls.Add(bottom);
            ButtonVisitorHelp.AccessibleName = Strings.Get("Visitor_ButtonVisitorHelp_AccessibleName");
            // Enter triggers Register whenever that button is enabled.
            AcceptButton = ButtonRegisterVisitor;

            // Text inputs record themselves as the last input and re-check the Register button on
            // every change.
            foreach (Control input in new Control[] { TextBoxFirstName, TextBoxLastName, TextBoxPreferredName, TextBoxStreet, TextBoxApartment, TextBoxCity, TextBoxState, TextBoxZip, TextBoxCountry, TextBoxCellPhone, TextBoxEmail, TextBoxComments })
            {
                input.Enter += (_, _) => _lastInput = input;
                input.TextChanged += (_, _) => RefreshSaveButton();
            }
            // Choice inputs only record focus, since they do not affect whether Register is
            // enabled.
            foreach (Control input in new Control[] { ComboBoxHousehold, ComboBoxHowHeard, DateTimePickerFirstVisit, CheckBoxVisitorFlag, CheckBoxContactVisitor })
            {
                input.Enter += (_, _) => _lastInput = input;
            }

            // Fills the lists and sets the starting state before the window is first shown.
            Initialize();
        }

        /// <summary>Empties the form for the next visitor and reloads the households and the visitor list.</summary>
        public void Initialize()
        {
            // Set first so resetting the boxes does not re-check the button on each change, and so
            // the household combo handler does not reload the address.
            _filling = true;
            _personId = 0;
            _visitor = null;
            _storedHeard = string.Empty;
            _details = new PeopleDatabase.Person();
            // The address boxes are not in this list; ShowHousehold(0) below clears them.
            foreach (TextBox box in new[] { TextBoxFirstName, TextBoxLastName, TextBoxPreferredName, TextBoxEmail, TextBoxCellPhone, TextBoxComments })
            {
                box.Text = string.Empty;
            }
            CheckBoxContactVisitor.Checked = false;
            // New entries start marked as visitors, so Register creates a visitor row unless this
            // is cleared.
            CheckBoxVisitorFlag.Checked = true;
            ComboBoxHowHeard.SelectedIndex = -1;
            DateTimePickerFirstVisit.Value = DateTime.Now.Date;
            // FillHouseholds reselects the old _familyId, then ShowHousehold(0) sets it to 0. No
            // choice has id 0, so the combo ends with no selection and a blank address.
            FillHouseholds();
            ShowHousehold(0);
            FillVisitorList();
            ShowStats();
            // Hides any open match lists left from the previous entry.
            _firstAhead.Hide();
            _lastAhead.Hide();
            _filling = false;
            LabelStatus.Text = string.Empty;
            // Runs after _filling is cleared; with empty names it leaves Register and Add Another
            // disabled.
            RefreshSaveButton();
            // The constructor calls this before a window handle exists, so focus is only set on
            // later calls.
            if (IsHandleCreated)
            {
                TextBoxFirstName.Focus();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
        }

        private void ButtonVisitorClose_Click(object sender, EventArgs e)
        {
            // A started name or household that was never saved is not dropped without asking.
            bool started = _personId == 0 && (TextBoxFirstName.Text.Trim().Length > 0 || TextBoxLastName.Text.Trim().Length > 0 || _familyId != 0);
            // Any answer other than Yes keeps the form open with its entries.
            if (started && PrineZoMain.Instance.PromptForResponse(Text, "This visitor is not saved yet. Close without saving?", "Yes", false, "", "No") != "Yes")
            {
                return;
            }
            Close();
        }

        private void ButtonRegisterVisitor_Click(object sender, EventArgs e)
        {
            string first = TextBoxFirstName.Text.Trim();
            string last = TextBoxLastName.Text.Trim();
            string email = TextBoxEmail.Text.Trim();
            string phone = TextBoxCellPhone.Text.Trim();
            // A first name is required before anything, including the returning-visitor lookup.
            if (first.Length == 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NeedFirstName");
                TextBoxFirstName.Focus();
                return;
            }

            DateTime today = DateTime.Now.Date;
            // A picked entry (index above 0) gives its key, for example index 2 gives
            // HeardKeys[2]. With nothing picked, a stored known key becomes HeardBlank, so
            // clearing the combo clears it, while a stored value outside the keys is kept as it
            // was.
            string howHeard = ComboBoxHowHeard.SelectedIndex > 0 ? VisitorEntry.HeardKeys[ComboBoxHowHeard.SelectedIndex]
                : VisitorEntry.IsKnownHeard(_storedHeard) ? VisitorEntry.HeardBlank : _storedHeard;
            // The lookup runs only when no person is loaded and a last name is typed; otherwise
            // found is null.
            PrineZoDatabase.Visitor? found = _personId == 0 && last.Length > 0 ? PrineZoDatabase.Instance.FindVisitorByName(first, last) : null;
            // A name match only counts a visit: the typed address, email, phone, household and
            // comments are not saved, and the form keeps _personId at 0. Contact is ORed with the
            // stored flag, so an unchecked box never clears earlier consent.
            if (found.HasValue)
            {
                PrineZoDatabase.Visitor returning = found.Value;
                returning.AttendanceDate = today;
                returning.LastAttendanceDate = today;
                returning.NumberOfVisits = returning.NumberOfVisits + 1;
                returning.PleaseContact = returning.PleaseContact || CheckBoxContactVisitor.Checked;
                PrineZoDatabase.Instance.UpdateVisitor(returning);
                // A return visit asking for contact opens (or, by the repeat-visit setting, reopens)
                // the follow-up without touching the consent the visitor gave before.
                if (CheckBoxContactVisitor.Checked)
                    PrineZoDatabase.Instance.OpenVisitorFollowUp(returning.PersonId, VisitorFollowUpPolicy.KioskSource,
                        PrineZoDatabase.Instance.ReadVisitorWelcomeSettings().RepeatFollowUp, DateTime.Now);
                // Visitor_Returning is formatted with the full name as {0} and the new visit count
                // as {1}.
                LabelStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Visitor_Returning"), first + " " + last, returning.NumberOfVisits);
                return;
            }
            // Checked after the lookup, because the lookup needs the last name too.
            if (last.Length == 0)
            {
                LabelStatus.Text = Strings.Get("Person_VisitorDetails_NeedName");
                TextBoxLastName.Focus();
                return;
            }
            // Only 0 stops here; NewHousehold (-1) passes and SaveHousehold adds the household.
            if (_familyId == 0)
            {
                LabelStatus.Text = Strings.Get("Person_VisitorDetails_NeedHousehold");
                ComboBoxHousehold.Focus();
                return;
            }
            // Validation failure stops before anything is written.
            if (!PersonValidator.TryValidateContact(phone, email, out string problem))
            {
                LabelStatus.Text = problem;
                return;
            }
            // A phone is replaced by its formatted form only when formatting succeeds; otherwise
            // the trimmed text is saved.
            if (phone.Length > 0 && PersonValidator.TryFormatPhone(phone, out string formatted, out _))
            {
                phone = formatted;
            }

            // The household is saved first because the person is stored under its id. knownPerson
            // must be read before _personId is set below, or every save would count as a known
            // person.
            int familyId = SaveHousehold(last, phone);
            bool knownPerson = _personId > 0;
            // When the household save fails (0), the person is not saved either, and the same
            // message covers both failures.
            int personId = familyId <= 0 ? 0 : SavePerson(familyId, first, last, email, phone);
            if (personId <= 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NotSaved");
                return;
            }
            // Keeping both ids makes a second Register update this person instead of adding
            // another, and stops the close prompt.
            _personId = personId;
            _familyId = familyId;
            // With the visitor box cleared, the person and household are saved without a visitor
            // row, and no visit or follow-up is recorded.
            if (!CheckBoxVisitorFlag.Checked)
            {
                LabelStatus.Text = Strings.Get("Visitor_SavedFamily");
                FillHouseholds();
                ShowStats();
                return;
            }

            // An existing row gets today's visit, one more visit, the first-visit date through
            // VisitorEntry.FirstVisit, and the current how-heard and comments. Contact is again
            // ORed with the earlier consent.
            if (_visitor.HasValue)
            {
                PrineZoDatabase.Visitor returning = _visitor.Value;
                returning.AttendanceDate = today;
                returning.LastAttendanceDate = today;
                returning.FirstAttendanceDate = VisitorEntry.FirstVisit(DateTimePickerFirstVisit.Value, returning.FirstAttendanceDate);
                returning.NumberOfVisits = returning.NumberOfVisits + 1;
                returning.PleaseContact = returning.PleaseContact || CheckBoxContactVisitor.Checked;
                returning.HowHeard = howHeard;
                returning.Comments = TextBoxComments.Text.Trim();
                PrineZoDatabase.Instance.UpdateVisitor(returning);
                if (CheckBoxContactVisitor.Checked)
                    PrineZoDatabase.Instance.OpenVisitorFollowUp(personId, VisitorFollowUpPolicy.KioskSource,
                        PrineZoDatabase.Instance.ReadVisitorWelcomeSettings().RepeatFollowUp, DateTime.Now);
                LabelStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Visitor_Returning"), first + " " + last, returning.NumberOfVisits);
            }
            else
            {
                // A person already on file may have been recorded (a kiosk or class visit) on the
                // first-visit date; that saved time stands.
                DateTime? recorded = knownPerson
                    ? new VisitorAttendanceDatabase().GetVisitorsForDate(DateTimePickerFirstVisit.Value)
                        .Where(row => row.Person.PersonId == personId).Select(row => (DateTime?)row.Attendance.AttendanceDate).FirstOrDefault()
                    : null;
                // A new row starts at one visit, with today as both the current and the last
                // attendance date.
                PrineZoDatabase.Instance.CreateVisitor(new PrineZoDatabase.Visitor
                {
                    PersonId = personId,
                    PleaseContact = CheckBoxContactVisitor.Checked,
                    AttendanceDate = today,
                    FirstAttendanceDate = VisitorEntry.FirstVisit(DateTimePickerFirstVisit.Value, recorded),
                    LastAttendanceDate = today,
                    NumberOfVisits = 1,
                    HowHeard = howHeard,
                    Comments = TextBoxComments.Text.Trim(),
                });
                // A canvassed prospect who comes in becomes a visitor: the door's answers move over.
                if (knownPerson)
                {
                    CanvassDatabase.Instance.ConvertProspectToVisitor(personId);
                }
                // "Contact visitor" is the visitor's consent, as at the door (canvass): email for a typed
                // address, text and call for a typed phone; it starts the welcome series and the follow-up.
                if (CheckBoxContactVisitor.Checked)
                {
                    VisitorWelcomeService.Capture(personId, email, phone, today, email.Length > 0, phone.Length > 0, phone.Length > 0,
                        VisitorFollowUpPolicy.KioskSource, DateTime.Now);
                }
                // The status shows the first-visit caption with the name; trimming drops the space
                // when a name part is empty.
                LabelStatus.Text = Strings.Get("Visitor_FirstVisit") + ": " + (first + " " + last).Trim();
            }
            // The message is held across the refresh below and set again, so it stays on screen.
            string status = LabelStatus.Text;
            // The row is reread so its id and counts show and the next Register updates it.
            _visitor = PrineZoDatabase.Instance.FindVisitorByPersonId(personId);
            FillHouseholds();
            FillVisitorList();
            ShowStats();
            LabelStatus.Text = status;
        }

        /// <summary>
        /// The chosen household, with the address on screen: "New household" is added under this
        /// person's last name and phone; a household on file is updated when its address changed.
        /// </summary>
        private int SaveHousehold(string last, string phone)
        {
            // Every field is trimmed and compared in this form below.
            string street = TextBoxStreet.Text.Trim(), apartment = TextBoxApartment.Text.Trim(), city = TextBoxCity.Text.Trim(),
                state = TextBoxState.Text.Trim(), zip = TextBoxZip.Text.Trim(), country = TextBoxCountry.Text.Trim();
            if (_familyId == NewHousehold)
            {
                // The visitor asked for a new household, so a same-named one on file is not reused.
                return FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family
                {
                    FamilyName = last, HomePhone = phone, Address = street, ApartmentNumber = apartment, City = city, State = state, Zip = zip, Country = country,
                }, out _, allowDuplicateName: true);
            }
            // A household id that no longer exists gives a FamilyId of 0 or less, so 0 is returned
            // and Register reports that nothing was saved.
            FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(_familyId);
            if (family.FamilyId <= 0) return 0;
            // Null stored parts count as empty, so a null and a blank box match. The comparison is
            // exact and case-sensitive.
            bool same = (family.Address ?? string.Empty) == street && (family.ApartmentNumber ?? string.Empty) == apartment && (family.City ?? string.Empty) == city
                && (family.State ?? string.Empty) == state && (family.Zip ?? string.Empty) == zip && (family.Country ?? string.Empty) == country;
            // An unchanged address returns the id without writing; otherwise the id is returned
            // only when HouseholdAddress.Save succeeds.
            return same || HouseholdAddress.Save(family.FamilyId, street, apartment, city, state, zip, country, out _) ? family.FamilyId : 0;
        }

        /// <summary>Adds the person on screen, or saves the changes to the one loaded.</summary>
        private int SavePerson(int familyId, string first, string last, string email, string phone)
        {
            // A loaded person is read again so fields this form does not show are kept. A new
            // person starts with an empty marital status and empty comments.
            PeopleDatabase.Person person = _personId > 0 ? PeopleDatabase.Instance.GetPersonById(_personId) : new PeopleDatabase.Person { MaritalStatus = string.Empty, Comments = string.Empty };
            person.FamilyId = familyId;
            person.FirstName = first;
            person.LastName = last;
            // A blank preferred name saves the first name; LoadPerson shows that case as blank
            // again, so the value survives a load and save.
            person.PreferredName = TextBoxPreferredName.Text.Trim().Length > 0 ? TextBoxPreferredName.Text.Trim() : first;
            person.Email = email;
            person.CellPhone = phone;
            // For a new entry _details is a blank Person, so null parts become empty strings and
            // the birth date stays null unless More details set it.
            person.Prefix = _details.Prefix ?? string.Empty;
            person.MiddleName = _details.MiddleName ?? string.Empty;
            person.Suffix = _details.Suffix ?? string.Empty;
            person.Gender = _details.Gender ?? string.Empty;
            person.BirthDate = _details.BirthDate;
            if (_personId > 0)
            {
                // An update returns the existing id, or 0 when it fails.
                return PeopleDatabase.Instance.UpdatePerson(person) ? _personId : 0;
            }
            // A new person is added with forceNew set; the list returned through the out parameter
            // is discarded.
            return PeopleDatabase.Instance.AddPerson(person, out List<PeopleDatabase.Person> _, forceNew: true);
        }

        /// <summary>Shows a registered visitor or a person on file (no visitor row yet) on the screen.</summary>
        private void LoadPerson(int personId, PrineZoDatabase.Visitor? visitor)
        {
            // An id that is not found (PersonId 0 or less) leaves the form unchanged.
            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId, false);
            if (person.PersonId <= 0) return;
            _filling = true;
            _personId = person.PersonId;
            _visitor = visitor;
            _details = person;
            // SetPerson fills the name boxes through the type-ahead, tied to this person.
            _firstAhead.SetPerson(person, person.FirstName);
            _lastAhead.SetPerson(person, person.LastName);
            // A preferred name equal to the first name shows as blank, matching SavePerson's
            // default.
            TextBoxPreferredName.Text = person.PreferredName == person.FirstName ? string.Empty : person.PreferredName ?? string.Empty;
            TextBoxEmail.Text = person.Email ?? string.Empty;
            TextBoxCellPhone.Text = person.CellPhone ?? string.Empty;
            // The households are refilled only when this person's household is missing from the
            // combo, for example one added since the last fill.
            if (ComboBoxHousehold.Items.OfType<HouseholdChoice>().All(choice => choice.FamilyId != person.FamilyId)) FillHouseholds();
            ShowHousehold(person.FamilyId);
            CheckBoxVisitorFlag.Checked = true;
            _storedHeard = visitor?.HowHeard ?? string.Empty;
            // A known, non-empty key selects its index in HeardKeys, which lines up with the combo
            // items. Any other value leaves the combo blank while _storedHeard keeps it.
            ComboBoxHowHeard.SelectedIndex = VisitorEntry.IsKnownHeard(_storedHeard) && _storedHeard.Length > 0 ? Array.IndexOf(VisitorEntry.HeardKeys, _storedHeard) : -1;
            // A first-visit date in or before 1900 is not shown; today is used instead.
            DateTimePickerFirstVisit.Value = visitor.HasValue && visitor.Value.FirstAttendanceDate.Year > 1900 ? visitor.Value.FirstAttendanceDate : DateTime.Now.Date;
            CheckBoxContactVisitor.Checked = visitor?.PleaseContact ?? false;
            TextBoxComments.Text = visitor?.Comments ?? string.Empty;
            _filling = false;
            ShowStats();
            LabelStatus.Text = string.Empty;
            // Runs after _filling is cleared so the button reflects the loaded names and
            // household.
            RefreshSaveButton();
        }

        /// <summary>Keeps the household and the last name for the next person of the same household.</summary>
        private void StartAnotherInHousehold()
        {
            // Read before Initialize, which resets the household to 0 and clears the name boxes.
            int familyId = _familyId;
            string last = TextBoxLastName.Text;
            Initialize();
            _filling = true;
            // Fills the last name with no person tied to it, so the next save adds a new person.
            _lastAhead.SetPerson(null, last);
            // Restores the kept household and its address, including NewHousehold.
            ShowHousehold(familyId);
            _filling = false;
            RefreshSaveButton();
        }

        private void FillHouseholds()
        {
            List<FamilyDatabase.Family> families = new List<FamilyDatabase.Family>();
            // If listing fails, the error is logged and the combo still offers New household.
            try
            {
                families = FamilyDatabase.Instance.GetAllFamilies();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Households could not be listed", exception);
            }
            // The caller's _filling is kept and restored, so a call from inside Initialize or
            // LoadPerson does not end their fill early.
            bool filling = _filling;
            _filling = true;
            ComboBoxHousehold.BeginUpdate();
            ComboBoxHousehold.Items.Clear();
            // New household is always the first item.
            ComboBoxHousehold.Items.Add(new HouseholdChoice(NewHousehold, Strings.Get("AddPerson_NewHousehold")));
            // Households are sorted by name, ignoring case, with null names sorted as empty.
            foreach (FamilyDatabase.Family family in families.OrderBy(family => family.FamilyName ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                ComboBoxHousehold.Items.Add(new HouseholdChoice(family.FamilyId, family.FamilyName ?? string.Empty));
            }
            ComboBoxHousehold.EndUpdate();
            // Reselects the current household; -1 (no selection) when it is 0 or not listed.
            ComboBoxHousehold.SelectedIndex = ComboBoxHousehold.Items.OfType<HouseholdChoice>().ToList().FindIndex(choice => choice.FamilyId == _familyId);
            _filling = filling;
        }

        /// <summary>Selects the household and shows its address (a new household starts blank).</summary>
        private void ShowHousehold(int familyId)
        {
            // As in FillHouseholds, the caller's _filling is restored at the end.
            bool filling = _filling;
            _filling = true;
            // Set even when the id is not in the combo, so Register uses it regardless of the
            // selection.
            _familyId = familyId;
            ComboBoxHousehold.SelectedIndex = ComboBoxHousehold.Items.OfType<HouseholdChoice>().ToList().FindIndex(choice => choice.FamilyId == familyId);
            // Only positive ids are read; 0 and NewHousehold show a blank address.
            FamilyDatabase.Family family = familyId > 0 ? FamilyDatabase.Instance.GetFamilyById(familyId) : new FamilyDatabase.Family();
            TextBoxStreet.Text = family.Address ?? string.Empty;
            TextBoxApartment.Text = family.ApartmentNumber ?? string.Empty;
            TextBoxCity.Text = family.City ?? string.Empty;
            TextBoxState.Text = family.State ?? string.Empty;
            TextBoxZip.Text = family.Zip ?? string.Empty;
            TextBoxCountry.Text = family.Country ?? string.Empty;
            _filling = filling;
            // When the caller is still filling, this returns at once and the caller re-checks
            // afterwards.
            RefreshSaveButton();
        }

        private void ComboBoxHousehold_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Code-driven selections are ignored; only a user pick reloads the address.
            if (_filling || ComboBoxHousehold.SelectedItem is not HouseholdChoice choice) return;
            ShowHousehold(choice.FamilyId);
        }

        private void ButtonChooseHousehold_Click(object sender, EventArgs e)
        {
            using (var form = new PrineZo.Forms.FormFamily())
            {
                // The dialog opens on the current household when it can select it; otherwise it
                // gets the typed last name as a starting family name.
                if (_familyId <= 0 || !form.SelectHousehold(_familyId))
                {
                    form.FillEmptyFamilyName(TextBoxLastName.Text);
                }
                string name = (TextBoxFirstName.Text + " " + TextBoxLastName.Text).Trim();
                if (name.Length > 0)
                {
                    // The typed name and current person id go to the dialog as the person waiting
                    // for a household.
                    form.SetPendingPerson(_personId, name);
                }
                // Cancel, or OK without a household, changes nothing here.
                if (OwnedDialog.Show(this, form) != DialogResult.OK || form._selectedFamilyId <= 0) return;
                // The list is refilled before selecting, so the returned id is listed if the
                // dialog created it.
                FillHouseholds();
                if (form.StartPersonEntry)
                {
                    // "Add person to this household" opens a new person on People, as from Manage Households.
                    PrineZo.Forms.FormPeople.ShowNewPersonInHousehold(form._selectedFamilyId);
                    // In that case the household is not selected on this form.
                    return;
                }
                ShowHousehold(form._selectedFamilyId);
            }
        }

        /// <summary>Visitor details: prefix, middle name, suffix, gender (required) and date of birth.</summary>
        private void ButtonMoreDetails_Click(object sender, EventArgs e)
        {
            // The details dialog is rebuilt on each click and shows the current _details.
            using (var details = new Form { Text = Strings.Get("Person_VisitorDetails_Title"), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterParent, Font = Font, ClientSize = new Size(520, 300) })
            {
                // Builds a captioned drop-down at row y. It selects the value's position, or the
                // blank first entry when the value is null or not listed.
                ComboBox Choice(string captionKey, int y, string value, params string[] items)
                {
                    var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(180, y, 300, 30) };
                    box.Items.AddRange(items);
                    box.SelectedIndex = Math.Max(0, Array.IndexOf(items, value ?? string.Empty));
                    details.Controls.Add(new Label { Text = Strings.Get(captionKey), Bounds = new Rectangle(20, y + 3, 150, 26) });
                    details.Controls.Add(box);
                    return box;
                }
                ComboBox prefix = Choice("AddPerson_Prefix", 20, _details.Prefix, "", "Mr.", "Mrs.", "Ms.", "Dr.", "Pastor", "Rev.");
                var middle = new TextBox { Text = _details.MiddleName ?? string.Empty, Bounds = new Rectangle(180, 60, 300, 30) };
                details.Controls.Add(new Label { Text = Strings.Get("AddPerson_Middle"), Bounds = new Rectangle(20, 63, 150, 26) });
                details.Controls.Add(middle);
                ComboBox suffix = Choice("AddPerson_Suffix", 100, _details.Suffix, "", "Jr.", "Sr.", "II", "III", "IV");
                // Stored as Male or Female; shown in the screen's language.
                ComboBox gender = Choice("AddPerson_Gender", 140, _details.Gender == "Male" ? Strings.AddPerson_Male : _details.Gender == "Female" ? Strings.AddPerson_Female : "", "", Strings.AddPerson_Male, Strings.AddPerson_Female);
                var birth = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Bounds = new Rectangle(180, 180, 300, 30) };
                // With no stored birth date, the picker shows today unchecked, and an unchecked
                // picker saves null.
                birth.Value = _details.BirthDate ?? DateTime.Now.Date;
                birth.Checked = _details.BirthDate.HasValue;
                details.Controls.Add(new Label { Text = Strings.Get("AddPerson_BirthDate"), Bounds = new Rectangle(20, 183, 150, 26) });
                details.Controls.Add(birth);
                var save = new Button { Text = Strings.Get("AddPerson_Done"), Bounds = new Rectangle(180, 236, 140, 44) };
                var cancel = new Button { Text = Strings.Get("Visitor_ButtonVisitorClose_Text"), Bounds = new Rectangle(340, 236, 140, 44), DialogResult = DialogResult.Cancel };
                // Save closes with OK only when a gender is chosen; Cancel closes through its own
                // DialogResult.
                save.Click += (_, _) =>
                {
                    if (gender.SelectedIndex <= 0)
                    {
                        OwnedDialog.ShowMessage(details, Strings.Get("Person_VisitorDetails_GenderRequired"), details.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    details.DialogResult = DialogResult.OK;
                };
                details.Controls.Add(save);
                details.Controls.Add(cancel);
                details.CancelButton = cancel;
                // A cancelled dialog leaves _details as it was.
                if (OwnedDialog.Show(this, details) != DialogResult.OK) return;
                _details.Prefix = (string)prefix.SelectedItem;
                _details.MiddleName = middle.Text.Trim();
                _details.Suffix = (string)suffix.SelectedItem;
                // Index 1 is Male; any other index here is Female, since index 0 cannot pass the
                // Save check.
                _details.Gender = gender.SelectedIndex == 1 ? "Male" : "Female";
                _details.BirthDate = birth.Checked ? birth.Value.Date : (DateTime?)null;
            }
        }

        /// <summary>Every visitor with the visit count and the last visit, by name.</summary>
        private void FillVisitorList()
        {
            // Maps each visitor's person id to the person on file; entries with no person on file
            // are skipped.
            var names = new Dictionary<int, PeopleDatabase.Person>();
            try
            {
                foreach (PrineZoDatabase.VisitorPersonLink link in PrineZoDatabase.Instance.ListVisitorPeople())
                {
                    if (link.Person.PersonId > 0) names[link.VisitorPersonId] = link.Person;
                }
            }
            catch (Exception exception)
            {
                // A listing failure is logged and leaves the map empty, so the list shows no rows.
                SimpleFileLogger.LogError("Visitors could not be listed", exception);
            }
            ListBoxVisitors.BeginUpdate();
            ListBoxVisitors.Items.Clear();
            // Visitors with no person in the map are not listed.
            foreach (PrineZoDatabase.Visitor visitor in PrineZoDatabase.Instance.GetAllVisitors())
            {
                if (names.TryGetValue(visitor.PersonId, out PeopleDatabase.Person person))
                    ListBoxVisitors.Items.Add(new VisitorRow(visitor, person));
            }
            ListBoxVisitors.EndUpdate();
        }

        private void ListBoxVisitors_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selections made while filling are ignored; a user pick loads that visitor.
            if (_filling || ListBoxVisitors.SelectedItem is not VisitorRow row) return;
            LoadPerson(row.Visitor.PersonId, row.Visitor);
        }

        /// <summary>Selection &amp; Stats: the visitor id, the visits and the last visit (a later recorded attendance counts).</summary>
        private void ShowStats()
        {
            // Starts from the visitor row's last date. A later recorded attendance wins, so a row
            // on the 1st with an attendance on the 8th shows the 8th.
            DateTime? last = _visitor?.LastAttendanceDate;
            if (_personId > 0)
            {
                foreach (VisitorAttendanceDatabase.VisitorAttendance attendance in new VisitorAttendanceDatabase().GetAttendanceHistoryForVisitor(_personId, 1))
                {
                    if (!last.HasValue || attendance.AttendanceDate > last.Value) last = attendance.AttendanceDate;
                }
            }
            LabelVisitorID.Text = Strings.Get("Visitor_LabelVisitorID_Text") + ": " + (_visitor.HasValue ? _visitor.Value.ID.ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty);
            LabelVisitorNumberVisits.Text = Strings.Get("Visitor_LabelVisitorNumberVisits_Text") + ": " + (_visitor.HasValue ? _visitor.Value.NumberOfVisits.ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty);
            LabelVisitorDateLastVisit.Text = Strings.Get("Visitor_LabelVisitorDateLastVisit_Text") + ": " + (last.HasValue ? last.Value.ToShortDateString() : string.Empty);
            // Remove is enabled only when a visitor row is loaded.
            ButtonVisitorRemove.Enabled = _visitor.HasValue;
        }

        private void PickMatch(PersonTypeAhead ahead)
        {
            // Nothing happens unless the pick is a person.
            if (ahead.Selected is not PeopleDatabase.Person person) return;
            LoadPerson(person.PersonId, PrineZoDatabase.Instance.FindVisitorByPersonId(person.PersonId));
        }

        /// <summary>Mark as Present stays off until a first name, a last name and a household are set.</summary>
        private void RefreshSaveButton()
        {
            // Skipped during fills; every filling caller calls this again afterwards.
            if (_filling) return;
            bool named = TextBoxFirstName.Text.Trim().Length > 0 && TextBoxLastName.Text.Trim().Length > 0;
            // Any nonzero household counts, NewHousehold included.
            ButtonRegisterVisitor.Enabled = named && _familyId != 0;
            ButtonAddAnother.Enabled = _familyId != 0;
        }

        private void ButtonPrintVisitorLabel_Click(object sender, EventArgs e)
        {
            string first = TextBoxFirstName.Text.Trim();
            string last = TextBoxLastName.Text.Trim();
            string name = (first + " " + last).Trim();
            // Any answer other than Yes cancels. With both names blank, the prompt uses the
            // generic visitor-name caption.
            if (PrineZoMain.Instance.PromptForResponse(Strings.Get("Visitor_ButtonPrintVisitorLabel_Text"), "Print a visitor label for " + (name.Length > 0 ? name : Strings.Gen_Label_VisitorName) + "?", "Yes", false, "", "No") != "Yes")
            {
                return;
            }
            FormLabelPrinter.Instance.PrintVisitorLabel(first, last);
        }

        private void ButtonVisitorRemove_Click(object sender, EventArgs e)
        {
            // Runs only when a visitor row is loaded, which matches when the button is enabled.
            if (!_visitor.HasValue) return;
            string name = (TextBoxFirstName.Text + " " + TextBoxLastName.Text).Trim();
            if (PrineZoMain.Instance.PromptForResponse(Strings.Get("Visitor_ButtonVisitorRemove_Text"), "Remove the visitor entry for " + name + "? The person stays in People.", "Yes", false, "", "No") != "Yes")
            {
                return;
            }
            // Only the visitor row is deleted, and the form is cleared only when the delete
            // succeeds.
            if (PrineZoDatabase.Instance.DeleteVisitor(_visitor.Value.ID))
            {
                Initialize();
            }
        }

        private void MoveFocus(bool forward)
        {
            // Moves to the next or previous tab stop from the last input, looking into nested
            // containers and wrapping at the ends.
            SelectNextControl(_lastInput ?? TextBoxFirstName, forward, true, true, true);
        }

        private void ButtonVirtualKeyboard_Click(object sender, EventArgs e)
        {
            // The keyboard types into the field that had focus before the button was pressed.
            ActiveControl = _lastInput ?? TextBoxFirstName;
            // The keyboard is opened after focus is set back to the recorded field.
            KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }

        private void ButtonVisitorHelp_Click(object sender, EventArgs e)
        {
            // Stops any speech before the help window opens.
            FormVoiceSupport.Instance.StopSpeaking();
            using (var help = new PrineZo.HelpForms.FormVisitorHelp())
            {
                OwnedDialog.Show(this, help);
            }
        }

        /// <summary>
        /// Places a caption at (x, y+3), sized labelWidth by 24, and the box 6 pixels after it.
        /// With x 20 and the default width of 120, the box starts at 146, which is where the
        /// contact check box is placed.
        /// </summary>
        private static void Place(Control parent, string labelKey, Control box, int x, int y, int width, int labelWidth = 120)
        {
            parent.Controls.Add(new Label
            {
                Text = Strings.Get(labelKey),
                Location = new Point(x, y + 3),
                Size = new Size(labelWidth, 24),
            });
            box.Location = new Point(x + labelWidth + 6, y);
            box.Width = width;
            parent.Controls.Add(box);
        }

        /// <summary>
        /// Names, captions, positions and wires a button, then adds it to the parent.
        /// </summary>
        private static void AddButton(Control parent, Button button, string name, string textKey, Rectangle bounds, EventHandler click)
        {
            button.Name = name;
            button.Text = Strings.Get(textKey);
            button.Bounds = bounds;
            button.Click += click;
            parent.Controls.Add(button);
        }

        /// <summary>
        /// A household entry in the combo, shown by name, with NewHousehold as the id of the
        /// new-household entry.
        /// </summary>
        private sealed class HouseholdChoice
        {
            public HouseholdChoice(int familyId, string name)
            {
                FamilyId = familyId;
                Name = name;
            }

            public int FamilyId { get; }
            public string Name { get; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// A visitor list entry that keeps the visitor row and the person, so a pick can load both.
        /// </summary>
        private sealed class VisitorRow
        {
            public VisitorRow(PrineZoDatabase.Visitor visitor, PeopleDatabase.Person person)
            {
                Visitor = visitor;
                Person = person;
            }

            public PrineZoDatabase.Visitor Visitor { get; }
            public PeopleDatabase.Person Person { get; }

            /// <summary>
            /// The text begins with the person's name, so the sorted list orders rows by first
            /// name, then shows the visit count and the last visit.
            /// </summary>
            public override string ToString() => (Person.FirstName + " " + Person.LastName).Trim() + " — "
                + Strings.Get("Visitor_LabelVisitorNumberVisits_Text") + ": " + Visitor.NumberOfVisits + ", "
                + Strings.Get("Visitor_LabelVisitorDateLastVisit_Text") + ": " + Visitor.LastAttendanceDate.ToShortDateString();
        }
    }
}
