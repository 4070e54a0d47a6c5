/*
 * Lets staff find a child by name, load that child's stored record or linked People record into
 * the form, choose a Sunday School class and check the child in. LookupChildNames merges People
 * and child search results into ArrivalMatch entries. ApplyArrivalMatch loads the chosen entry. It
 * picks a class from attendance history, then shows either the stored child or a blank new-arrival
 * layout, and then refreshes the status line and the class regulars list. _linkedPersonId and
 * _editingChildId identify who is on screen. _applyingChild makes change handlers ignore values
 * set by code. _classChosenByStaff and _gradeChosenByStaff keep the age suggestions from
 * overriding choices staff or a saved record already made.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorleVel.HostedDb;

namespace PrineZo
{
    public partial class FormChildCheckIn : Form
    {
        /// <summary>
        /// Person id that _attendanceCounts was loaded for; AttendanceForPerson reuses the cached
        /// list only while the requested id equals this one.
        /// </summary>
        private int _attendancePersonId;
        /// <summary>
        /// Present-attendance counts per class for _attendancePersonId, replaced whenever a
        /// different person is asked for.
        /// </summary>
        private System.Collections.Generic.List<SundaySchoolClassAttendance> _attendanceCounts =
            new System.Collections.Generic.List<SundaySchoolClassAttendance>();
        /// <summary>
        /// Last People row fetched for the linked person; LinkedPersonForStatus returns it only
        /// while its PersonId still equals _linkedPersonId, and fetches again otherwise.
        /// </summary>
        private PeopleDatabase.Person _linkedPersonRow;

        /// <summary>
        /// Suggestion board created by InstallClassAgeSuggestions; RefreshClassAgeSuggestions
        /// returns at once while this is null.
        /// </summary>
        private ClassAgeSuggestBoard _classAge;
        /// <summary>
        /// When true, RefreshClassAgeSuggestions still redraws the board but stops before choosing
        /// a class, so a class picked by staff or restored from a saved record is kept.
        /// </summary>
        private bool _classChosenByStaff;
        /// <summary>
        /// True only while RefreshClassAgeSuggestions itself changes the class selection.
        /// </summary>
        private bool _applyingClass;
        /// <summary>
        /// When true, the grade on the board is left as it is instead of being set from the birth
        /// date; the board's GradeChanged event sets it and ShowChildRecord resets it.
        /// </summary>
        private bool _gradeChosenByStaff;

        public bool IsFormClosing;
        /// <summary>
        /// Set while the form fills controls from a record, so name lookups and the birth-date and
        /// grade handlers ignore the change events this causes. Nested users save and restore it
        /// rather than clearing it.
        /// </summary>
        private bool _applyingChild;
        /// <summary>
        /// Id of the stored child record on screen; 0 means a new arrival with no child record yet.
        /// </summary>
        private int _editingChildId;
        /// <summary>
        /// Whether the child on screen counts as checked in today, as set by ShowCheckInOrCheckOut.
        /// </summary>
        private bool _checkedInOnScreen;
        private int _statusChildId;
        /// <summary>
        /// People id the child on screen is tied to; 0 means not linked.
        /// </summary>
        private int _linkedPersonId;
        /// <summary>
        /// A stored child counts only when its check-in flag is set and the check-in date is today,
        /// so a flag left from an earlier day reads as not checked in.
        /// </summary>
        private static bool IsCheckedInToday(PrineZoDatabase.Child child)
        {
            return child.ID > 0 && child.CheckedIn && child.DateCheckedIn.Date == DateTime.Today;
        }
        private PrineZo.UI.RockPillButton _printClassMap;
        /// <summary>
        /// While true, LookupChildNames returns no matches.
        /// </summary>
        private bool _syncingChildNames;
        private Control _lastFocusedControl;
        private Control _lastFocusedEditableControl;
        /// <summary>
        /// Portrait currently shown for the child, either the stored photo or the linked person's
        /// portrait.
        /// </summary>
        private Image ChildImage;
        private bool ChildImageChanged;
        private PrineZo.UI.RockPillButton _buttonVbsAndCamps;
        private PrineZo.UI.RockPillButton _buttonPhoneCheckIn;
        private PrineZo.UI.RockPillButton _clearWebsiteNew;

        private bool _childLabelPrinted;
        private bool _authorizedPickupLabelPrinted;

        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockPillButton ButtonChildCheckInClose;
        private TextBox TextBoxChildFirstName;
        private TextBox TextBoxChildLastName;
        private ComboBox ComboBoxAllRegisteredChildren;
        private ComboBox ComboBoxTeachers;
        private ComboBox ComboBoxRooms;
        private DateTimePicker DateTimePickerCheckIn;
        private Label label3;
        private Label label4;
        private DateTimePicker DateTimePickerCheckOut;
        private DateTimePicker DateTimePickerCurrentDay;
        private Label label24;
        private PictureBox PictureBoxChild;
        private PrineZo.UI.RockPillButton ButtonTeachers;
        private PrineZo.UI.RockPillButton ButtonRooms;
        private Label label7;
        private TextBox TextBoxChildMedical;
        private PrineZo.UI.RockPillButton ButtonTakePictureChild;
        private Label LabelChildMatchingNumber;
        private TextBox TextBoxChildMatchingNumber;
        private PictureBox PictureBoxCheckedIn;
        private PictureBox PictureBoxCheckedOut;
        private PrineZo.UI.RockPillButton ButtonChildCLear;
        private PrineZo.UI.RockPillButton ButtonSaveChildCheckIn;
        private ComboBox ComboBoxAuthorizedPickups;
        private PrineZo.UI.RockCardPanel GroupBoxChildInformation;
        private PrineZo.UI.RockCardPanel GroupBoxClassInformation;
        private ComboBox ComboBoxSundaySchoolClasses;
        private PrineZo.UI.RockPillButton ButtonChildrenCheckInClasses;
        private PrineZo.UI.RockCardPanel GroupBoxChildName;
        private Label label5;
        private Label label18;
        private Label label19;
        private Label label6;
        private PrineZo.UI.RockPillButton ButtonChildCheckInClearForm;
        private PrineZo.UI.RockPillButton ButtonTabNext;
        private PrineZo.UI.RockPillButton ButtonTabBack;
        private PrineZo.UI.RockPillButton ButtonVirtualKeyboard;
        private PrineZo.UI.RockPillButton ButtonCheckInCheckOutChild;
        private PrineZo.UI.RockPillButton ButtonPrintChildAndPickupLabels;
        private PrineZo.UI.RockPillButton ButtonPageParent;
        private PrineZo.UI.RockPillButton ButtonShowProPresenterPickup;
        private PrineZo.UI.RockPillButton ButtonClearProPresenterPickup;
        private PrineZo.UI.RockPillButton ButtonChildCheckInHelp;
        private Label LabelVisitorID;
        private PrineZo.UI.RockPillButton ButtonChildDelete;
        private Label LabelVisitorDateLastVisit;
        private Label LabelVisitorNumberVisits;
        public TextBox TextBoxChildNumberVisits;
        private DateTimePicker DateTimePickerLastVisit;
        public TextBox TextBoxChildPreferredName;
        private PrineZo.UI.RockPillButton ButtonAuthorizedPickups;
        public TextBox TextBoxChildID;
        private Label label2;
        private Label label1;
        private Label label8;
        private TextBox TextBoxChildAllergies;
        private Label label10;
        private RadioButton RadioButtonChildFemale;
        private RadioButton RadioButtonChildMale;
        private PrineZo.UI.RockCardPanel GroupBoxChildGender;
        private ComboBox ComboBoxChildDateOfBirthYear;
        private PrineZo.UI.RockCardPanel groupBox1;
        private ComboBox ComboBoxChildDateOfBirthDay;
        private ComboBox ComboBoxChildDateOfBirthMonth;
        private Label label9;
        private PrineZo.UI.RockPillButton _buttonLinkPerson;
        private PrineZo.UI.RockPillButton _buttonUnmatchedChildren;
        private Label _labelLinkedPerson;
        private PrineZo.CustomControls.PersonNameContactControl _childNames;
        private System.Windows.Forms.Label _labelPickupCaption;
        private System.Windows.Forms.PictureBox _pictureAuthorizedPickup;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private Panel _kiosk;
        private TextBox _kioskSearch;
        private ListBox _kioskList;
        private PictureBox _kioskPhoto;
        private Label _kioskAlert;
        private Label _kioskClass;
        private PrineZo.UI.RockPillButton _kioskPrintMap;
        private FlowLayoutPanel _kioskPickups;
        private PictureBox _kioskQr;
        private Label _kioskPhoneCaption;
        private Panel _kioskPhoneSheet;
        private PhoneCheckInScreen _phoneScreen;
        private Label _kioskVisual;
        private Label _kioskNote;
        private Label _kioskListEmpty;
        private Label _kioskPhotoEmpty;
        private Label _kioskPickupsEmpty;
        private KioskChild _kioskSelected;
        private int _nurseryRequestId;
        private Label _nurseryStatus;
        private System.Windows.Forms.Timer _nurseryStatusTimer;

        /// <summary>
        /// Returns 0 when nothing is selected, when the selected item is not a class, or when its
        /// id is not positive; every caller here treats 0 as "no class chosen".
        /// </summary>
        private int SelectedClassId()
        {
            return ComboBoxSundaySchoolClasses.SelectedItem is
                SundaySchoolClassesDatabase.SundaySchoolClass pick && pick.ID > 0 ? pick.ID : 0;
        }

        /// <summary>
        /// Builds the name-match list: one entry per active People row, with child records merged
        /// into those entries by person id. A child record with no matching People entry is added
        /// as its own entry. Details are kept only where names tie.
        /// </summary>
        private System.Collections.IEnumerable LookupChildNames(string firstPrefix,
            string lastPrefix)
        {
            // Filling the name boxes from a record raises lookups for that same record, so they
            // are answered with an empty list.
            if (_applyingChild || _syncingChildNames)
                return new System.Collections.Generic.List<ArrivalMatch>();

            var people = PeopleDatabase.Instance.SearchPeopleByNamePrefix(firstPrefix, lastPrefix, "");
            var children = PrineZoDatabase.Instance.SearchChildrenByNamePrefix(firstPrefix, lastPrefix);
            // Deceased ids are fetched once and passed to every IsActive check below instead of
            // being looked up per row.
            HashSet<int> deceased =
                PeopleDatabase.Instance.ListDeceasedPersonIds();
            var matches = new System.Collections.Generic.List<ArrivalMatch>();
            // Maps a person id to its position in matches, so a child record for the same person
            // fills in that entry's ChildId instead of adding a second row.
            var indexByPerson = new System.Collections.Generic.Dictionary<int, int>();
            foreach (var person in people)
            {
                if (person.PersonId <= 0 || !PersonStatus.IsActive(person.PersonId, deceased))
                    continue;
                // The index is recorded before Add, so it equals the position the new entry takes.
                indexByPerson[person.PersonId] = matches.Count;
                matches.Add(new ArrivalMatch
                {
                    PersonId = person.PersonId,
                    FirstName = person.FirstName ?? string.Empty,
                    LastName = person.LastName ?? string.Empty,
                    Detail = PersonIdentity.TieBreaker(person.HouseholdName, person.CellPhone,
                        person.Email, person.Comments),
                });
            }
            foreach (var child in children)
            {
                // Child rows are filtered the same way, using the child's linked PersonId.
                if (child.ID <= 0 || !PersonStatus.IsActive(child.PersonId, deceased))
                    continue;
                int index;
                // Example: People row 42 and child 7 linked to person 42 give one entry with
                // PersonId 42 and ChildId 7, keeping the People names and detail. A child linked
                // to nobody, or to a person absent from the People results, gets its own entry
                // with an allergies snippet as detail.
                if (child.PersonId > 0 && indexByPerson.TryGetValue(child.PersonId, out index))
                    matches[index].ChildId = child.ID;
                else
                    matches.Add(new ArrivalMatch
                    {
                        PersonId = child.PersonId,
                        ChildId = child.ID,
                        FirstName = child.ChildFirstName ?? string.Empty,
                        LastName = child.ChildLastName ?? string.Empty,
                        Detail = PersonIdentity.CommentSnippet(child.Allergies)
                    });
            }
            // Details are cleared here for every entry whose name is unique in the list.
            ApplyArrivalNameTies(matches);
            return matches;
        }

        /// <summary>
        /// The detail appears only when two matches share the same first and last name,
        /// which is the only time it separates them.
        /// </summary>
        private static void ApplyArrivalNameTies(System.Collections.Generic.List<ArrivalMatch> matches)
        {
            // Ordinal comparison means keys tie only when NameKey produces exactly the same
            // string.
            var counts = new System.Collections.Generic.Dictionary<string, int>(
                StringComparer.Ordinal);
            // First pass counts entries per name key; the second clears details using those
            // totals, so every entry that shares a name keeps its detail. Example: two "Ana Ruiz"
            // entries and one "Ben Lee" keep both Ana details and clear Ben's.
            foreach (ArrivalMatch match in matches)
            {
                string key = PersonIdentity.NameKey(match.FirstName, match.LastName);
                int seen;
                counts.TryGetValue(key, out seen);
                counts[key] = seen + 1;
            }
            foreach (ArrivalMatch match in matches)
            {
                string key = PersonIdentity.NameKey(match.FirstName, match.LastName);
                int seen;
                if (!counts.TryGetValue(key, out seen) || seen < 2)
                    match.Detail = string.Empty;
            }
        }

        /// <summary>
        /// Loads a chosen match into the form. The class is settled before the record is shown so
        /// ShowChildRecord can treat it as already chosen. Ignores null.
        /// </summary>
        private void ApplyArrivalMatch(ArrivalMatch match)
        {
            if (match == null)
                return;

            // The guard stays set until the finally block, so none of the controls filled below
            // trigger a new lookup or grade change, even if a database call throws.
            _applyingChild = true;
            try
            {
                TextBoxChildFirstName.Text = match.FirstName ?? string.Empty;
                TextBoxChildLastName.Text = match.LastName ?? string.Empty;
                PrineZo.CustomControls.EntryCapitalization.RememberCurrentText(
                    TextBoxChildFirstName, TextBoxChildLastName);
                _linkedPersonId = match.PersonId;
                // Reset so the previous child's id does not carry over when this match has no
                // child record.
                _editingChildId = 0;

                PrineZoDatabase.Child child = default(PrineZoDatabase.Child);
                // A known child id is used first; otherwise the child record is looked up through
                // the person id.
                if (match.ChildId > 0)
                    child = PrineZoDatabase.Instance.ReturnChildById(match.ChildId, true);
                else if (match.PersonId > 0)
                    child = PrineZoDatabase.Instance.ReturnChildByPersonId(match.PersonId);

                var person = match.PersonId > 0
                    ? PeopleDatabase.Instance.GetPersonById(match.PersonId, false)
                    : new PeopleDatabase.Person();
                // The People row and link are replaced only when the lookup returned a positive
                // PersonId.
                if (person.PersonId > 0)
                {
                    _linkedPersonRow = person;
                    _linkedPersonId = person.PersonId;
                }

                if (child.ID > 0)
                {
                    _editingChildId = child.ID;
                    // The child's own person link is used only when the match brought no People
                    // link.
                    if (_linkedPersonId <= 0)
                        _linkedPersonId = child.PersonId;
                    // The class is settled before ShowChildRecord, which is called with
                    // keepClassSelection true, so a class already on screen is kept as the staff's
                    // choice.
                    ChooseClassForArrival(_linkedPersonId, child.SundaySchoolClassId);
                    ShowChildRecord(child, true);
                }
                else
                {
                    // New arrival: clear details left by the previous child, copy gender and birth
                    // date from People, choose a class from attendance alone, and show the Check
                    // In state for a blank child.
                    ClearChildDetailsForNewArrival();
                    FillPersonIdentity(person);
                    ChooseClassForArrival(_linkedPersonId, 0);
                    ShowCheckInOrCheckOut(new PrineZoDatabase.Child());
                }
                // Status is built after the link and class are settled, because its text depends
                // on both.
                ShowArrivalStatus();
            }
            finally
            {
                _applyingChild = false;
            }
            // Runs after the guard is released: hides the match list and loads the regulars for
            // whatever class is now selected.
            _childNames.HideMatches();
            PopulateClassRegulars();
        }

        /// <summary>
        /// Leaves any class already selected untouched. A regular class is one with two or more
        /// present records. Example: counts {A:3, B:1} select A. Counts {A:3, B:2} are ambiguous,
        /// so the saved class is selected if there is one. With none, nothing is selected.
        /// </summary>
        private void ChooseClassForArrival(int personId, int savedClassId)
        {
            if (SelectedClassId() > 0)
                return;

            if (personId > 0)
            {
                var counts = AttendanceForPerson(personId);
                var regulars = new System.Collections.Generic.List<SundaySchoolClassAttendance>();
                foreach (SundaySchoolClassAttendance classCount in counts)
                    if (classCount.PresentCount >= 2)
                        regulars.Add(classCount);
                if (regulars.Count == 1)
                {
                    SelectSundaySchoolClass(regulars[0].ClassId);
                    return;
                }
            }
            if (savedClassId > 0)
                SelectSundaySchoolClass(savedClassId);
            // With zero or two-plus regular classes the staff member chooses the class.
        }

        /// <summary>
        /// Fills every field from a stored child. keepClassSelection decides whether a class
        /// already on screen or the child's saved class becomes the staff's choice. After that, the
        /// age suggestions are refreshed.
        /// </summary>
        private void ShowChildRecord(PrineZoDatabase.Child selectedChild, bool keepClassSelection)
        {
            // The caller's guard value is restored afterwards, so a call from inside
            // ApplyArrivalMatch leaves the flag set for the rest of that call.
            bool restore = _applyingChild;
            _applyingChild = true;
            try
            {
                TextBoxChildFirstName.Text = selectedChild.ChildFirstName ?? string.Empty;
                TextBoxChildLastName.Text = selectedChild.ChildLastName ?? string.Empty;
                PrineZo.CustomControls.EntryCapitalization.RememberCurrentText(
                    TextBoxChildFirstName, TextBoxChildLastName);
            }
            finally { _applyingChild = restore; }
            // Exact, case-sensitive comparison; any other stored value leaves both gender buttons
            // unchecked.
            RadioButtonChildMale.Checked = selectedChild.ChildGender == "Male";
            RadioButtonChildFemale.Checked = selectedChild.ChildGender == "Female";
            // Saves the current link so that, if one was already set, it wins over whatever
            // RememberChildIdentity leaves in _linkedPersonId.
            int bestPerson = _linkedPersonId;
            RememberChildIdentity(selectedChild);
            if (bestPerson > 0)
                _linkedPersonId = bestPerson;
            SelectChildBirthDate(selectedChild.ChildBirthDate);
            FillAuthorizedPickupCombo(selectedChild.AuthorizedPickupIds);
            PopulateTeachers();
            SelectTeacher(selectedChild.TeacherFirstName, selectedChild.TeacherLastName);
            SelectRoom(selectedChild.RoomName, selectedChild.RoomLocation);
            // When SelectRoom found no matching room, the room tied to the saved class is tried
            // instead.
            if (ComboBoxRooms.SelectedIndex < 0)
                SelectSavedClassRoom(selectedChild.SundaySchoolClassId);

            // Cleared so RefreshClassAgeSuggestions sets the grade from this child's birth date.
            _gradeChosenByStaff = false;
            // Three cases: keep a class already chosen on screen, select and lock the child's
            // saved class, or leave the class to the age suggestions.
            if (keepClassSelection && ClassChosen())
            {
                // Staff already chose this class in this session; the lookup does not override it.
                _classChosenByStaff = true;
            }
            else if (!keepClassSelection && selectedChild.SundaySchoolClassId > 0)
            {
                _classChosenByStaff = true;
                SelectSundaySchoolClass(selectedChild.SundaySchoolClassId);
            }
            else
                _classChosenByStaff = false;
            TextBoxChildAllergies.Text = selectedChild.Allergies ?? string.Empty;
            TextBoxChildMedical.Text = selectedChild.Medical ?? string.Empty;
            // With no stored photo, falls back to the portrait of the child's own person, or of
            // the linked person when the child has none.
            Image photo = selectedChild.Photo;
            if (photo == null)
                photo = PrineZoDatabase.Instance.PersonPortraitImage(
                    selectedChild.PersonId > 0 ? selectedChild.PersonId : _linkedPersonId);
            Image portrait = photo;
            PictureBoxChild.Image = portrait;
            ChildImage = portrait;
            PictureBoxChild.SizeMode = PictureBoxSizeMode.StretchImage;
            ShowMatchingNumber(selectedChild.MatchingNumber);
            ShowStoredCheckTimes(selectedChild);
            TextBoxChildID.Text = selectedChild.ID > 0 ? selectedChild.ID.ToString() : string.Empty;

            GroupBoxChildInformation.Visible = true;
            GroupBoxClassInformation.Visible = true;
            ShowCheckInOrCheckOut(selectedChild);
            // Runs last, after the class flags above are set, since those decide whether the
            // suggestions may change the class.
            RefreshClassAgeSuggestions();
        }

        /// <summary>
        /// Resets the details of a previous child but leaves the name boxes, the preferred name,
        /// the link and the class selection as they are.
        /// </summary>
        private void ClearChildDetailsForNewArrival()
        {
            _editingChildId = 0;
            ClearCheckInAppearance();
            TextBoxChildAllergies.Text = string.Empty;
            TextBoxChildMedical.Text = string.Empty;
            ShowMatchingNumber(0);
            TextBoxChildID.Text = string.Empty;
            PictureBoxChild.Image = null;
            ChildImage = null;
            ChildImageChanged = false;
            _pictureAuthorizedPickup.Image = null;
            RadioButtonChildMale.Checked = false;
            RadioButtonChildFemale.Checked = false;
            ComboBoxChildDateOfBirthMonth.SelectedIndex = -1;
            ComboBoxChildDateOfBirthDay.SelectedIndex = -1;
            ComboBoxChildDateOfBirthYear.SelectedIndex = -1;
            ComboBoxAuthorizedPickups.Items.Clear();
            ComboBoxTeachers.SelectedIndex = -1;
            ComboBoxRooms.SelectedIndex = -1;
            PictureBoxCheckedIn.Visible = false;
            PictureBoxCheckedOut.Visible = false;
        }

        /// <summary>
        /// Gender is matched ignoring case here. Unrecognised values leave the gender buttons as
        /// they are, and a missing birth date leaves the date combos unchanged.
        /// </summary>
        private void FillPersonIdentity(PeopleDatabase.Person person)
        {
            if (person.PersonId <= 0)
                return;
            if (string.Equals(person.Gender, "Male", StringComparison.OrdinalIgnoreCase))
                RadioButtonChildMale.Checked = true;
            else if (string.Equals(person.Gender, "Female", StringComparison.OrdinalIgnoreCase))
                RadioButtonChildFemale.Checked = true;
            if (person.BirthDate.HasValue)
                SelectChildBirthDate(person.BirthDate.Value);
        }

        /// <summary>
        /// Builds the status line from household, phone, email, link and class standing, joined
        /// with " · ". Example: "Household: &lt;family&gt; · &lt;phone&gt; · People #42 · Regular
        /// in this class (attended 3 times)."
        /// </summary>
        private void ShowArrivalStatus()
        {
            // Nothing on screen at all: only the unlinked message is shown.
            if (_linkedPersonId <= 0 && _editingChildId <= 0
                && string.IsNullOrWhiteSpace(TextBoxChildFirstName.Text))
            {
                _labelLinkedPerson.Text = "Not linked to People";
                return;
            }

            string household = string.Empty;
            string phone = string.Empty;
            string email = string.Empty;
            // Phone falls back to the family's home phone when the person has no cell phone.
            if (_linkedPersonId > 0)
            {
                PeopleDatabase.Person person = LinkedPersonForStatus();
                phone = person.CellPhone ?? string.Empty;
                email = person.Email ?? string.Empty;
                if (person.FamilyId > 0)
                {
                    FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
                    household = family.FamilyName ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(phone))
                        phone = family.HomePhone ?? string.Empty;
                }
            }

            var parts = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrWhiteSpace(household))
                parts.Add("Household: " + household.Trim());
            if (!string.IsNullOrWhiteSpace(phone))
                parts.Add(phone.Trim());
            if (!string.IsNullOrWhiteSpace(email))
                parts.Add(email.Trim());
            parts.Add(_linkedPersonId > 0 ? "People #" + _linkedPersonId
                : "Not linked to People");
            // The class standing is always the last part.
            parts.Add(ClassStandingText());
            _labelLinkedPerson.Text = string.Join(" · ", parts);
            _labelLinkedPerson.BringToFront();
        }

        /// <summary>
        /// Checks run in order: no link and no record, then no link, then no class chosen, which
        /// counts regular classes, then the selected class's present count. Example: counts {5:3}
        /// with class 5 selected give "attended 3 times"; with class 6 selected they give "Not a
        /// regular".
        /// </summary>
        private string ClassStandingText()
        {
            if (_linkedPersonId <= 0 && _editingChildId <= 0)
                return "New child. Check In adds them and checks them in.";
            if (_linkedPersonId <= 0)
                return "Not linked to People. Check-in is still allowed.";

            var counts = AttendanceForPerson(_linkedPersonId);
            int selectedClassId = SelectedClassId();
            if (selectedClassId <= 0)
            {
                int regularClasses = 0;
                foreach (SundaySchoolClassAttendance classCount in counts)
                    if (classCount.PresentCount >= 2)
                        regularClasses++;
                if (regularClasses > 1)
                    return "Regular in more than one class. Choose the class. Check-in is still allowed.";
                if (regularClasses == 0)
                    return "Not a regular in a class yet. Check-in is still allowed.";
                return "Regular in one class. Check-in is still allowed.";
            }

            // Stays 0 when the person has no attendance in the selected class.
            int selectedClass = 0;
            foreach (SundaySchoolClassAttendance classCount in counts)
            {
                if (classCount.ClassId != selectedClassId)
                    continue;
                selectedClass = classCount.PresentCount;
                break;
            }
            if (selectedClass >= 2)
                return "Regular in this class (attended " + selectedClass + " times).";
            return "Not a regular in this class. Check-in is still allowed.";
        }

        /// <summary>
        /// Sets the status pictures and the action button for a child. Checked out counts only when
        /// the child is not checked in today and the check-out date is today, so at most one
        /// picture shows. The button reads Check Out only for a child checked in today.
        /// </summary>
        private void ShowCheckInOrCheckOut(PrineZoDatabase.Child child)
        {
            bool checkedInToday = IsCheckedInToday(child);
            bool checkedOutToday = child.ID > 0 && !checkedInToday && child.CheckedOut
                && child.DateCheckedOut.Date == DateTime.Today;
            _checkedInOnScreen = checkedInToday;
            _statusChildId = child.ID > 0 ? child.ID : 0;
            GroupBoxChildInformation.Visible = true;
            GroupBoxClassInformation.Visible = true;
            PictureBoxCheckedIn.Visible = checkedInToday;
            PictureBoxCheckedOut.Visible = checkedOutToday;
            ButtonCheckInCheckOutChild.Text = checkedInToday ? "Check Out" : "Check In";
            ButtonCheckInCheckOutChild.Visible = true;
            // Nursery actions appear only for a stored child record.
            ShowNurseryActions(child.ID > 0);
            if (checkedInToday)
                PictureBoxCheckedIn.BringToFront();
            else if (checkedOutToday)
                PictureBoxCheckedOut.BringToFront();
        }

        /// <summary>
        /// Clears the status fields and hides nursery actions; the status pictures are hidden
        /// separately by ClearChildDetailsForNewArrival.
        /// </summary>
        private void ClearCheckInAppearance()
        {
            _checkedInOnScreen = false;
            _statusChildId = 0;
            ShowNurseryActions(false);
        }

        /// <summary>
        /// Reloads the regulars list only when the selected class differs from
        /// _regularsLoadedForClassId. Otherwise it just reselects the child on screen. Class 0
        /// leaves the list empty and is remembered like any other id.
        /// </summary>
        private void PopulateClassRegulars()
        {
            int classId = SelectedClassId();
            if (_regularsLoadedForClassId == classId)
            {
                SelectCurrentClassRegular();
                return;
            }
            ComboBoxAllRegisteredChildren.Items.Clear();
            if (classId <= 0)
            {
                _regularsLoadedForClassId = classId;
                return;
            }

            var regulars = PrineZoDatabase.Instance.ListSundaySchoolRegulars(classId, 2);
            var arrivals = new System.Collections.Generic.List<ArrivalMatch>();
            foreach (SundaySchoolRegular regular in regulars)
            {
                // The cell phone is the tie-break detail, cleared below unless two regulars share
                // a name.
                arrivals.Add(new ArrivalMatch
                {
                    PersonId = regular.PersonId,
                    ChildId = regular.ChildId,
                    FirstName = regular.FirstName ?? string.Empty,
                    LastName = regular.LastName ?? string.Empty,
                    Detail = regular.CellPhone ?? string.Empty
                });
            }
            ApplyArrivalNameTies(arrivals);
            foreach (ArrivalMatch match in arrivals)
                ComboBoxAllRegisteredChildren.Items.Add(match);
            _regularsLoadedForClassId = classId;
            SelectCurrentClassRegular();
        }

        /// <summary>
        /// Selects the list entry for the child on screen, matching on person id or child id. With
        /// no match the selection is cleared, so the previous child's entry is not left selected.
        /// </summary>
        private void SelectCurrentClassRegular()
        {
            int personId = _linkedPersonId;
            int childId = _editingChildId;
            if (personId <= 0 && childId <= 0)
                return;

            // The guard is set during the selection change and restored afterwards, so handlers
            // that check it ignore this selection.
            bool restore = _applyingChild;
            _applyingChild = true;
            try
            {
                for (int index = 0; index < ComboBoxAllRegisteredChildren.Items.Count; index++)
                {
                    ArrivalMatch match = ComboBoxAllRegisteredChildren.Items[index] as ArrivalMatch;
                    if (match == null)
                        continue;
                    if ((personId > 0 && match.PersonId == personId)
                        || (childId > 0 && match.ChildId == childId && match.ChildId > 0))
                    {
                        ComboBoxAllRegisteredChildren.SelectedIndex = index;
                        return;
                    }
                }
                ComboBoxAllRegisteredChildren.SelectedIndex = -1;
            }
            finally
            {
                _applyingChild = restore;
            }
        }

        /// <summary>
        /// Caches one person's counts. Asking for the same person again returns the same list
        /// object without another database call. A person id of 0 or less gets a fresh empty list.
        /// </summary>
        private System.Collections.Generic.List<SundaySchoolClassAttendance> AttendanceForPerson(
            int personId)
        {
            if (personId <= 0)
                return new System.Collections.Generic.List<SundaySchoolClassAttendance>();
            if (_attendanceCounts != null && _attendancePersonId == personId)
                return _attendanceCounts;

            _attendanceCounts = PrineZoDatabase.Instance.ListPresentSundaySchoolAttendance(personId);
            _attendancePersonId = personId;
            return _attendanceCounts;
        }

        /// <summary>
        /// Returns an empty Person when unlinked, otherwise the cached row, fetching it again only
        /// when the link has changed.
        /// </summary>
        private PeopleDatabase.Person LinkedPersonForStatus()
        {
            if (_linkedPersonId <= 0)
                return new PeopleDatabase.Person();
            if (_linkedPersonRow.PersonId == _linkedPersonId)
                return _linkedPersonRow;
            _linkedPersonRow = PeopleDatabase.Instance.GetPersonById(_linkedPersonId, false);
            return _linkedPersonRow;
        }

        /// <summary>
        /// Checks run in order: required fields, teacher, room, then birthday. The first failure
        /// shows its prompt and returns false. The child is saved only after all of them pass, and
        /// the result of that save is returned.
        /// </summary>
        private bool TryPrepareChildForCheckIn()
        {
            if (!VerifyRequiredChildFieldsAreFilled())
                return false;
            if (!(ComboBoxTeachers.SelectedItem is SundaySchoolTeacherPick))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Teacher",
                    "Please select a teacher.", "Continue", false, string.Empty, string.Empty, false, string.Empty, false);
                return false;
            }
            string roomName;
            string roomLocation;
            if (!TryCopySelectedRoom(out roomName, out roomLocation))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Room",
                    "Please select a Sunday School room.", "Continue", false, string.Empty, string.Empty, false, string.Empty, false);
                return false;
            }
            DateTime birthDate;
            if (!TryReadChildBirthDate(out birthDate))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Birthday",
                    "Enter the child's birthday before saving.", "Continue", false, string.Empty, string.Empty,
                    false, string.Empty, false);
                return false;
            }
            return SaveChildEdits();
        }

        /// <summary>
        /// Creates the suggestion board at a fixed spot in the body panel and wires its print, add
        /// and grade events. The three birth-date combos are hooked up so that changing any of them
        /// refreshes the suggestions.
        /// </summary>
        private void InstallClassAgeSuggestions()
        {
            _classAge = new ClassAgeSuggestBoard
            {
                Location = new System.Drawing.Point(18, 710),
                Size = new System.Drawing.Size(1450, 150)
            };
            _classAge.ShowGrade(true);
            _classAge.PrintRequested += (_, classId) =>
                ClassLocationMapActions.Print(this, classId);
            _classAge.AddRequested += ChildAddToClass;
            // A grade set by code while the form fills is ignored; only a grade changed otherwise
            // marks the grade as the staff's choice.
            _classAge.GradeChanged += (_, __) =>
            {
                if (_applyingChild)
                    return;
                _gradeChosenByStaff = true;
                RefreshClassAgeSuggestions();
            };
            ComboBoxChildDateOfBirthMonth.SelectedIndexChanged += ChildBirthForClassAge;
            ComboBoxChildDateOfBirthDay.SelectedIndexChanged += ChildBirthForClassAge;
            ComboBoxChildDateOfBirthYear.SelectedIndexChanged += ChildBirthForClassAge;
            PanelBody.Controls.Add(_classAge);
            _classAge.BringToFront();
        }

        private void ChildBirthForClassAge(object sender, EventArgs e)
        {
            if (_applyingChild)
                return;
            RefreshClassAgeSuggestions();
        }

        /// <summary>
        /// Rebuilds the suggestion board for the child on screen and their household. Unless staff
        /// chose the class, it then selects the first suggested class, or clears the selection when
        /// nothing fits.
        /// </summary>
        private void RefreshClassAgeSuggestions()
        {
            if (_classAge == null)
                return;

            DateTime? birth = null;
            DateTime birthDate;
            // A birth date is used only when it reads completely and AgeOn accepts it for today;
            // otherwise the child is listed without one.
            if (TryReadChildBirthDate(out birthDate) && ClassAgeRules.AgeOn(birthDate, DateTime.Today) != null)
                birth = birthDate.Date;

            _classAge.ShowGrade(true);
            if (!_gradeChosenByStaff)
                ApplyChildGrade(birth);
            string grade = _classAge.ReadGrade();

            // The listed person first, then the people already in their household.
            var roster = new System.Collections.Generic.List<ClassAgePerson>();
            // The child on screen is always roster[0], with person id 0 when unlinked, and its
            // label is built from the name boxes.
            roster.Add(new ClassAgePerson(_linkedPersonId > 0 ? _linkedPersonId : 0,
                SundaySchoolNames.PersonLabel(TextBoxChildFirstName.Text, TextBoxChildLastName.Text, TextBoxChildPreferredName.Text),
                birth, null, null, grade, grade != null));
            if (_linkedPersonId > 0)
            {
                var linked = PeopleDatabase.Instance.GetPersonById(_linkedPersonId, true);
                // Household members are added only for a linked person with a family, and the
                // linked person is skipped so they appear once.
                if (linked.FamilyId > 0)
                    foreach (ClassAgePerson member in ClassAgeCatalog.Household(linked.FamilyId))
                        if (member.PersonId != _linkedPersonId)
                            roster.Add(member);
            }

            var options = ClassAgeCatalog.ActiveClasses();
            var membership = ClassAgeCatalog.ActiveMembership(roster);
            _classAge.ShowPeople(roster, options, false, membership);

            // The board is redrawn either way, but a staff-chosen class is never replaced.
            if (_classChosenByStaff)
                return;
            HashSet<int> classIds = null;
            // Current class memberships are passed only for a linked person present in the
            // membership map.
            if (roster[0].PersonId > 0 && membership.ContainsKey(roster[0].PersonId))
                classIds = membership[roster[0].PersonId];
            int? chosen = ClassAgeRules.FirstMatchId(
                ClassAgeRules.Suggest(roster[0], options, DateTime.Today, classIds));
            // The flag is cleared in finally, so a failure in selection cannot leave it set.
            _applyingClass = true;
            try
            {
                if (chosen != null)
                    SelectSundaySchoolClass(chosen.Value);
                else if (ComboBoxSundaySchoolClasses.SelectedIndex >= 0)
                    ComboBoxSundaySchoolClasses.SelectedIndex = -1;
            }
            finally { _applyingClass = false; }
        }
    }
}
