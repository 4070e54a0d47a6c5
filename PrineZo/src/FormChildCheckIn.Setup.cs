/*
 * Builds and wires the child check-in screen: the constructor adds the extra bottom-bar buttons,
 * the name lookup and the Load and Shown handlers, in that order, after the designer controls
 * exist. Each time the form is shown, classes, regulars, teachers and rooms are reloaded from the
 * database before the form is cleared, and loading a saved child fills the boxes and then picks
 * matching drop-down items by id or by text. Several flags are shared across the partial class:
 * _classChosenByStaff, _gradeChosenByStaff, _applyingClass and _syncingChildNames. Tab and Enter
 * skip Windows' own focus order and go through MoveToNext and MoveToPrevious.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Utilities = PrineZo.Utilities;
using SchoolGrade = PrineZo.SchoolGrade;
using PrineZo.Forms;
using Person = PrineZo.PeopleDatabase.Person;
using PrineZo.Classes;
using PrineZo.CustomControls;
using static PrineZo.PeopleDatabase;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormChildCheckIn : Form
    {
        /// <summary>
        /// PopulateTeachers compares SelectedClassId() with this value and skips the reload when
        /// they are equal. FormChildCheckIn_Shown writes int.MinValue back, so the next call always
        /// rebuilds the list.
        /// </summary>
        int _teachersLoadedForClassId = int.MinValue; // int.MinValue = never; 0 = All Classes loaded

        /// <summary>
        /// Reset to int.MinValue together with the teacher cache whenever the form is shown.
        /// </summary>
        int _regularsLoadedForClassId = int.MinValue; // int.MinValue = never

        /// <summary>
        /// Hands back whatever _instance holds, so callers must handle null.
        /// </summary>
        public static FormChildCheckIn? Instance => _instance;

        // Tab management variables
        private List<Control> _tabOrder = new List<Control>();

        private string TextBoxValueOnEntry = string.Empty;

        /// <summary>
        /// The class is marked as chosen by staff before it is selected. _applyingClass stays true
        /// only while SelectSundaySchoolClass runs, and the finally resets it even if the selection
        /// throws.
        /// </summary>
        private void ChildAddToClass(object sender, ClassAgeAddRequest choice)
        {
            _classChosenByStaff = true;
            _applyingClass = true;
            try
            {
                SelectSundaySchoolClass(choice.ClassId);
            }
            finally
            {
                _applyingClass = false;
            }
            // The status message is shown even when the class id was not found in the drop-down,
            // because SelectSundaySchoolClass returns silently in that case.
            _classAge?.SetStatus(string.Format(Strings.Get("ClassAge_Added"), choice.ClassName));
        }

        /// <summary>
        /// Reads the school-year cutoff and, for a linked person, the saved grade and year.
        /// SchoolGrade.Effective then resolves one grade from these, the birth date and today. With
        /// no linked person, savedGrade stays empty and savedYear stays 0, so only the birth date
        /// and the cutoff are available.
        /// </summary>
        private void ApplyChildGrade(DateTime? birth)
        {
            if (_classAge == null) { return; }

            PrineZoDatabase.Instance.ReadSchoolYearCutoff(out int cutoffMonth, out int cutoffDay);
            string savedGrade = string.Empty;
            int savedYear = 0;
            if (_linkedPersonId > 0)
            {
                PeopleDatabase.Instance.ReadSchoolGrade(_linkedPersonId, out savedGrade, out savedYear);
            }

            _classAge.SelectGrade(SchoolGrade.Effective(savedGrade, savedYear, birth, DateTime.Today, cutoffMonth, cutoffDay));

            // A grade saved on the person counts as one the staff chose.
            if (SchoolGrade.IndexOf(savedGrade) >= 0 && savedYear > 0)
            {
                _gradeChosenByStaff = true;
            }
        }

        /// <summary>
        /// Nothing is saved unless a person is linked. A null grade is stored with school year 0.
        /// Any other grade is stamped with the school year that today falls in under the configured
        /// cutoff.
        /// </summary>
        private void SaveChildGrade()
        {
            if (_classAge == null || _linkedPersonId <= 0) { return; }

            PrineZoDatabase.Instance.ReadSchoolYearCutoff(out int cutoffMonth, out int cutoffDay);
            string? grade = _classAge.ReadGrade();
            int schoolYear = grade == null ? 0 : SchoolYear.Year(DateTime.Today, cutoffMonth, cutoffDay);
            PeopleDatabase.Instance.SaveSchoolGrade(_linkedPersonId, grade, schoolYear);
        }

        /// <summary>
        /// Clears the staff-chosen flag first, so the grade can again be suggested automatically.
        /// </summary>
        private void ResetChildGrade()
        {
            _gradeChosenByStaff = false;
            _classAge?.ResetGrade();
        }

        /// <summary>
        /// ENTER (or Shift+ENTER) in a text box moves to the next field.
        /// ENTER inside a multi-line box that accepts returns still inserts a line break.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only plain Enter and Shift+Enter are intercepted. Ctrl+Enter and other combinations
            // go to default processing, and so does Enter on a control that is not a TextBox, such
            // as a combo box.
            if (keyData == Keys.Enter || keyData == (Keys.Shift | Keys.Enter))
            {
                if (ActiveControl is TextBox on)
                {
                    if (on.Multiline && on.AcceptsReturn)
                    {
                        return base.ProcessCmdKey(ref msg, keyData);
                    }

                    // Returning true marks the key as handled, so the TextBox never receives the
                    // Enter.
                    MoveToNext();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// InitializeComponent must run first, because every later step reads or adds to
        /// designer-created controls such as RockBottomBar and the name boxes.
        /// </summary>
        public FormChildCheckIn()
        {
            InitializeComponent();
            InstallWebsiteNewClear();
            AddVbsButton();
            AddPhoneCheckInButton();
            AddPrintClassMapButton();
            InstallClassAgeSuggestions();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            TextBoxMic.AddWhenShown(
                this, "Child Check-in",
                TextBoxChildFirstName, TextBoxChildLastName, TextBoxChildPreferredName,
                TextBoxChildAllergies, TextBoxChildMedical);
            VoiceCommands.Enable(this, ButtonSaveChildCheckIn);
            // Leaves no control focused when the form opens.
            ActiveControl = null;
            SetupChildNameControl();
            ComboBoxAuthorizedPickups.SelectedIndexChanged += ComboBoxAuthorizedPickups_SelectedIndexChanged;
            HideUnsavedChildFields();
            FillChildBirthYears();
            // Shown and Load are subscribed here, in the constructor, so they run when the form is
            // first displayed. Initialize repeats the clearing steps of MainForm_Load for later
            // reuse without subscribing anything again.
            Shown += FormChildCheckIn_Shown;
            Load  += MainForm_Load;
            InstallLeanCheckIn();
            WatchNurseryScreenStatus();
        }

        /// <summary>Quick tile for the VBS and camps area, shown only to those who may see it.</summary>
        private void AddVbsButton()
        {
            // When the user may not see this area, no tile is created and nothing is added to the
            // bottom bar.
            if (!VbsAccess.CanSee()) { return; }

            // Placed at x 944, just right of the phone check-in tile, which ends at 726 + 210 =
            // 936, leaving an 8-pixel gap.
            _buttonVbsAndCamps = new RockPillButton
            {
                Name   = "ButtonVbsAndCamps",
                Text   = Strings.Get("Vbs_OpenFromCheckIn"),
                Font   = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(944, 12),
                Size   = new Size(220, 48),
                CenterText = true,
                IsLight = true
            };
            LorleVelToolTips.Set(_buttonVbsAndCamps, "PickupChoice_ButtonVbsAndCamps_ToolTip");
            _buttonVbsAndCamps.Click += (_, _) =>
            {
                FormVbs.Open(this);
            };
            RockBottomBar.Controls.Add(_buttonVbsAndCamps);
        }

        /// <summary>
        /// Added for every user, unlike the VBS tile, and it sits to the left of that tile in the
        /// bottom bar.
        /// </summary>
        private void AddPhoneCheckInButton()
        {
            _buttonPhoneCheckIn = new RockPillButton
            {
                Name = "ButtonPhoneCheckIn",
                Text = Strings.Get("PhoneCheckIn_Button"),
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(726, 12),
                Size = new Size(210, 48),
                CenterText = true,
                IsLight = true
            };
            LorleVelToolTips.Set(_buttonPhoneCheckIn, "PickupChoice_ButtonPhoneCheckIn_ToolTip");
            _buttonPhoneCheckIn.Click += (_, _) =>
            {
                OpenPhoneCheckInSettings();
            };
            RockBottomBar.Controls.Add(_buttonPhoneCheckIn);
        }

        /// <summary>
        /// Connects the shared name component to the form's first and last name boxes only, with
        /// preferred names hidden and only names shown. Picks arrive through MatchSelected, and
        /// lookups are answered by LookupChildNames.
        /// </summary>
        private void SetupChildNameControl()
        {
            _childNames.NamesOnly = true;
            _childNames.ShowPreferred = false;

            _childNames.AttachTo(TextBoxChildFirstName, TextBoxChildLastName,
                                 null, null, null);

            // Dock Matches in the columns the old list occupied, so the layout
            // that is already designed stays put.
            _childNames.DockMatchesUnder(GroupBoxChildName, "Matches",
                                         left: 390, width: 140);

            _childNames.MatchSelected += ChildMatchSelected;
            // With FillOnPick off, a picked match is handled by ChildMatchSelected and
            // ApplyArrivalMatch instead.
            _childNames.FillOnPick = false;

            _childNames.StartPeopleLookup(LookupChildNames);
        }

        private void ChildMatchSelected(object? sender, EventArgs e)
        {
            // A null selection, or one that is not an ArrivalMatch, is ignored.
            if (_childNames.SelectedMatch is not ArrivalMatch match) { return; }
            ApplyArrivalMatch(match);
        }

        private void ComboBoxAuthorizedPickups_SelectedIndexChanged(object? sender, EventArgs e)
        {
            ShowSelectedPickupPhoto();
        }

        /// <summary>
        /// Shows the photo for the picked adult, falling back to the person's portrait.
        /// </summary>
        private void ShowSelectedPickupPhoto()
        {
            // An Id of zero or below, as well as no selection, clears the picture and shows the
            // empty placeholder.
            PickupChoice? choice = ComboBoxAuthorizedPickups.SelectedItem as PickupChoice;
            if (choice == null || choice.Id <= 0)
            {
                _pictureAuthorizedPickup.Image = null;
                PersonPlaceholder.ShowWhenEmpty(_pictureAuthorizedPickup, null);
                return;
            }

            // The single id is passed as text, and only the first result returned is used.
            List<PrineZoDatabase.AuthorizedPickup> expanded =
                PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(choice.Id.ToString(), includePhoto: true);

            if (expanded.Count == 0)
            {
                _pictureAuthorizedPickup.Image = null;
                PersonPlaceholder.ShowWhenEmpty(_pictureAuthorizedPickup, null);
                return;
            }

            PrineZoDatabase.AuthorizedPickup pickup = expanded[0];
            // A photo stored on the pickup takes precedence. The person's portrait is the fallback
            // and may itself be null.
            _pictureAuthorizedPickup.Image = pickup.Photo ?? PrineZoDatabase.Instance.PersonPortraitImage(pickup.PersonId);

            // Show the image zoomed
            _pictureAuthorizedPickup.SizeMode = PictureBoxSizeMode.Zoom;

            // Receives the pickup's own placeholder, so an image that is still null shows that
            // placeholder and not the generic one.
            PersonPlaceholder.ShowWhenEmpty(
                _pictureAuthorizedPickup,
                FormAuthorizedPickups.PickupPlaceholder(pickup.PersonId));
        }
        private void HideUnsavedChildFields()
        {
            // The following fields are not saved to database yet
            TextBoxChildPreferredName.Visible = false;
            // The labels below are hidden along with these fields, so the layout shows no captions
            // without boxes.
            TextBoxChildNumberVisits.Visible = false;
            DateTimePickerLastVisit.Visible = false;
            label2.Visible = false;
            label5.Visible = false;
            label8.Visible = false;
        }
        /// <summary>
        /// Lists the current year and the 18 years before it, newest first, for 19 entries in all.
        /// The year comes from DateTime.Now.
        /// </summary>
        private void FillChildBirthYears()
        {
            ComboBoxChildDateOfBirthYear.Items.Clear();
            int currentYear = DateTime.Now.Year;
            for (int i = 0; i <= 18; i++)
            {
                ComboBoxChildDateOfBirthYear.Items.Add((currentYear - i).ToString());
            }
        }

        /// <summary>Push the component's live names into the form's own boxes.</summary>
        private void SyncChildNamesFromControl()
        {
            if (_syncingChildNames) { return; }
            _syncingChildNames = true;
            TextBoxChildFirstName.Text = _childNames.FirstName;
            TextBoxChildLastName.Text  = _childNames.LastName;
            _syncingChildNames = false;
        }
        private void SyncChildNamesFromBoxes()
        {
            if (_syncingChildNames) { return; }
            _syncingChildNames = true;
            _childNames.FirstName = TextBoxChildFirstName.Text;
            _childNames.LastName  = TextBoxChildLastName.Text;
            _syncingChildNames = false;
        }

        /// <summary>
        /// The child row id and the linked person id are always set together, so later saves,
        /// grades and the household line all refer to the same child.
        /// </summary>
        private void RememberChildIdentity(PrineZoDatabase.Child child)
        {
            _editingChildId = child.ID;
            _linkedPersonId = child.PersonId;
        }

        /// <summary>
        /// Collects one AuthorizedPickup for each pickup item in the combo that has a positive Id,
        /// fetched without photos, and builds the household text from them. Because it reads the
        /// combo's items, the pickups combo must be filled before this runs.
        /// </summary>
        private void ShowHouseholdLine()
        {
            List<PrineZoDatabase.AuthorizedPickup> pickups = new List<PrineZoDatabase.AuthorizedPickup>();
            foreach (object item in ComboBoxAuthorizedPickups.Items)
            {
                PickupChoice? choice = item as PickupChoice;
                if (choice == null || choice.Id <= 0) { continue; }
                List<PrineZoDatabase.AuthorizedPickup> list =
                    PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(choice.Id.ToString(), includePhoto: false);
                if (list.Count > 0) { pickups.Add(list[0]); }
            }

            _labelLinkedPerson.Text = PrineZoDatabase.Instance.ChildHouseholdText(
                _linkedPersonId, TextBoxChildAllergies.Text, TextBoxChildMedical.Text, pickups);

            // With no linked person the website-new check is skipped. The prefix is then never
            // added and the clear button is hidden.
            if (_linkedPersonId > 0 && PeopleDatabase.Instance.PersonIsNewFromWebsite(_linkedPersonId))
            {
                _labelLinkedPerson.Text = Strings.Get("People_WebsiteNew") + "  " + _labelLinkedPerson.Text;
                // _clearWebsiteNew is checked for null, so this works even if the method runs
                // before the button has been installed.
                if (_clearWebsiteNew != null) { _clearWebsiteNew.Visible = true; }
            }
            else if (_clearWebsiteNew != null)
            {
                _clearWebsiteNew.Visible = false;
            }
        }

        /// <summary>The one-click acknowledgment for a person new from the website. Built here
        /// rather than in the designer, and placed over the household line.</summary>
        private void InstallWebsiteNewClear()
        {
            // Added to the form's own Controls and not to the bottom bar, so that it can sit at
            // (16, 8) over the household line.
            _clearWebsiteNew = new RockPillButton
            {
                Name = "ButtonClearWebsiteNew",
                // Hidden until the household line shows a person new from the website.
                Visible = false,
                // Overlays the household line, so the control sits next to the text that names
                // the person being acted on.
                Location = new Point(16, 8),
                Size = new Size(280, 40),
                ForeColor = Color.Black,
                CenterText = true,
                WrapText = true,
                Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold),
                Text = Strings.Get("People_ClearWebsiteNew")
            };
            _clearWebsiteNew.SetChromeFace(Color.FromArgb(245, 197, 24));
            LorleVelToolTips.Set(_clearWebsiteNew, "People_ClearWebsiteNew_ToolTip");
            // Does nothing until a person is linked. After clearing the flag, the household line
            // is rebuilt, so the prefix and the button's visibility follow the database's current
            // answer.
            _clearWebsiteNew.Click += (_, _) =>
            {
                if (_linkedPersonId > 0)
                {
                    PeopleDatabase.Instance.ClearNewFromWebsite(_linkedPersonId);
                    ShowHouseholdLine();
                }
            };
            Controls.Add(_clearWebsiteNew);
            // Keeps the button drawn above the household text it overlaps.
            _clearWebsiteNew.BringToFront();
        }

        /// <summary>
        /// The dialog is modal and is disposed when the method exits. Afterward the current child
        /// is read again, because the dialog may have changed its person link.
        /// </summary>
        private void ButtonUnmatchedChildren_Click(object sender, EventArgs e)
        {
            using FormUnmatchedChildren selectChild = new FormUnmatchedChildren();
            OwnedDialog.Show(this, selectChild);

            // If the staff brought a child into the form for matching, the link
            // the list made has to appear here too.
            if (_editingChildId > 0)
            {
                PrineZoDatabase.Child child =
                    PrineZoDatabase.Instance.ReturnChildById(_editingChildId, includePhoto: true);
                // An ID of zero or below means the row was not found, and the remembered ids are
                // then left untouched.
                if (child.ID > 0)
                {
                    RememberChildIdentity(child);
                }
            }
        }

        private void ButtonLinkChildToPerson_Click(object sender, EventArgs e)
        {
            // If we already know who this is, open the Rock record itself so a
            // family name entered here is the one that gets corrected, not a
            // second person created beside it.
            PeopleDatabase.Person seed = new PeopleDatabase.Person();
            // Seeding with a person id or with the typed names decides whether the dialog opens an
            // existing person or starts from those names.
            if (_linkedPersonId > 0)
            {
                seed.PersonId = _linkedPersonId;
            }
            else
            {
                seed.FirstName = TextBoxChildFirstName.Text;
                seed.LastName  = TextBoxChildLastName.Text;
            }

            // This is a child record, not an adult one.
            using PrineZo.Forms.FormPerson dialog = new PrineZo.Forms.FormPerson(seed, isAdultRecord: false);
            // Cancelling, or finishing with no person id, leaves the link and the boxes unchanged.
            if (OwnedDialog.Show(this, dialog) != DialogResult.OK || dialog.PersonId <= 0)
            {
                return;
            }

            // Only the person link changes here; _editingChildId stays as it was.
            _linkedPersonId = dialog.PersonId;
            ShowHouseholdLine();

            // Give the child record the same names Rock has, so check-in finds
            // the family next time instead of inventing a separate spelling.
            if (!String.IsNullOrWhiteSpace(dialog._person.FirstName))
            {
                TextBoxChildFirstName.Text = dialog._person.FirstName;
                EntryCapitalization.RememberCurrentText(TextBoxChildFirstName);
            }
            if (!String.IsNullOrWhiteSpace(dialog._person.LastName))
            {
                TextBoxChildLastName.Text = dialog._person.LastName;
                EntryCapitalization.RememberCurrentText(TextBoxChildLastName);
            }
        }
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Setup custom tab order
            _tabOrder.Clear();
            // The order of this array is the order that Tab, Shift+Tab and the Next/Back buttons
            // follow.
            _tabOrder.AddRange(new Control[]
            {
                TextBoxChildFirstName,
                TextBoxChildLastName,
                GroupBoxChildGender,
                ComboBoxChildDateOfBirthMonth,
                ComboBoxChildDateOfBirthDay,
                ComboBoxChildDateOfBirthYear,
                TextBoxChildAllergies,
                TextBoxChildMedical,
                ComboBoxAuthorizedPickups,
                ButtonChildCheckInClose
            });
            foreach (Control control in _tabOrder)
            {
                // Removing before adding keeps a single subscription if this code runs more than
                // once.
                control.PreviewKeyDown -= InputControl_PreviewKeyDown;
                control.PreviewKeyDown += InputControl_PreviewKeyDown;
                // With TabStop off, Windows skips these controls in its own focus order, and
                // navigation relies on the PreviewKeyDown handler and the tab buttons.
                control.TabStop = false; // Prevent default tab navigation
            }

            ButtonTabNext.Click -= ButtonTabNext_Click;
            ButtonTabNext.Click += ButtonTabNext_Click;

            ButtonTabBack.Click -= ButtonTabBack_Click;
            ButtonTabBack.Click += ButtonTabBack_Click;

            // Unlike the handlers above, this one is added without being removed first.
            HelpButtonClicked += ButtonChildCheckInHelp_Click;
            // Reuses the Clear Form button's handler so the form opens in the same state that
            // button produces.
            ButtonChildCheckInClearForm_Click(this, EventArgs.Empty);

            Utilities.Instance.SubscribeToAllTextControls(this);

            // Keep entering a child from dismissing the compact dock - a window that
            // vanishes while staff is typing into it drops what it had entered.
            Utilities.Instance.PreventCompactModeAutoHide();

            // Make sure the close button shows again after the screen was closed
            // from within the child check-in.
            ButtonChildCheckInClose.Visible = true;
            TextBoxChildFirstName.Clear();
            TextBoxChildLastName.Clear();
        }

        /// <summary>
        /// Resets IsFormClosing so GroupBox_Enter highlights controls again, then repeats the
        /// clearing steps from MainForm_Load.
        /// </summary>
        public void Initialize()
        {
            IsFormClosing = false;
            ButtonChildCheckInClearForm_Click(this, EventArgs.Empty);
            // Make sure the close button shows again after the screen was closed
            // from within the child check-in.
            ButtonChildCheckInClose.Visible = true;
            TextBoxChildFirstName.Clear();
            TextBoxChildLastName.Clear();
        }

        private void InputControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Tab)
            {
                // Marking Tab as an input key stops Windows from moving focus itself, so only
                // MoveToNext or MoveToPrevious moves it. Shift+Tab goes backward.
                e.IsInputKey = true;
                if (e.Shift)
                    MoveToPrevious();
                else
                    MoveToNext();
            }
        }

        private void FormChildCheckIn_Shown(object sender, EventArgs e)
        {
            // Join this morning's unmatched rows to the person each name has
            // already been linked to, so the boxes arrive filled.
            PrineZoDatabase.Instance.LinkCheckInRowsToUniquePeople();

            // Force a reload of teachers since rooms may have changed.
            _teachersLoadedForClassId = int.MinValue;
            // int.MinValue invalidates both caches, so the next populate calls reload from the
            // database.
            _regularsLoadedForClassId = int.MinValue;
            // The classes combo must be filled before PopulateRooms, which reads its items to add
            // rooms that classes name only by text.
            UpdateSundaySchoolClassesComboBox();
            PopulateClassRegulars();
            PopulateTeachers();
            PopulateRooms();
            // Clearing comes after every list is filled, so the form starts empty but with fresh
            // drop-downs.
            ClearChildCheckInForm();
            _kiosk?.PerformLayout();
            _kiosk?.Refresh();
        }

        private void UpdateSundaySchoolClassesComboBox()
        {
            // Clear the existing items in the ComboBoxSundaySchoolClasses
            ComboBoxSundaySchoolClasses.Items.Clear();

            // Retrieve all the Sunday School Classes
            List<SundaySchoolClassesDatabase.SundaySchoolClass> sundaySchoolClasses = PrineZoDatabase.Instance.ReturnAllSundaySchoolClasses();

            // Add the retrieved items to the ComboBoxSundaySchoolClasses
            foreach (SundaySchoolClassesDatabase.SundaySchoolClass sundaySchoolClass in sundaySchoolClasses)
            {
                // Every item is the class object itself, so later code can match by ID and read
                // room details straight from the items.
                ComboBoxSundaySchoolClasses.Items.Add(sundaySchoolClass);
            }
        }

        /// <summary>
        /// Finds the class with this id, then selects its room. An id of zero or below, or an id
        /// that is not listed, leaves the room unchanged.
        /// </summary>
        private void SelectSavedClassRoom(int classId)
        {
            if (classId <= 0)
            {
                return;
            }

            for (int i = 0; i < ComboBoxSundaySchoolClasses.Items.Count; i++)
            {
                if (ComboBoxSundaySchoolClasses.Items[i] is SundaySchoolClassesDatabase.SundaySchoolClass sundayClass &&
                    sundayClass.ID == classId)
                {
                    SelectClassRoom(sundayClass);
                    return;
                }
            }
        }

        /// <summary>
        /// Changing SelectedIndex raises SelectedIndexChanged. An id of zero or below, or one that
        /// is not listed, leaves the current selection in place.
        /// </summary>
        private void SelectSundaySchoolClass(int classId)
        {
            if (classId <= 0)
            {
                return;
            }

            for (int i = 0; i < ComboBoxSundaySchoolClasses.Items.Count; i++)
            {
                if (ComboBoxSundaySchoolClasses.Items[i] is SundaySchoolClassesDatabase.SundaySchoolClass sundayClass &&
                    sundayClass.ID == classId)
                {
                    ComboBoxSundaySchoolClasses.SelectedIndex = i;
                    return;
                }
            }
        }

        public List<PrineZoDatabase.AuthorizedPickup> GetAuthorizedPickups(string childFirstName, string childLastName)
        {
            return new List<PrineZoDatabase.AuthorizedPickup>();
        }

        /// <summary>
        /// GroupBoxChildInformation is shown even when nothing loads. The method returns false with
        /// no child id, and returns false without changing any field when the record's first name
        /// is empty.
        /// </summary>
        private bool PopulateChildInformation()
        {
            GroupBoxChildInformation.Visible = true;

            if (_editingChildId <= 0)
            {
                return false;
            }

            PrineZoDatabase.Child child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId, includePhoto: true);

            if (child.ChildFirstName == string.Empty || child.ChildLastName == null)
            {
                return false;
            }

            // Identity is stored first, and the pickups combo is filled before ShowHouseholdLine,
            // because that method reads both _linkedPersonId and the combo's items.
            RememberChildIdentity(child);
            // A gender other than exactly "Male" or "Female" leaves both radio buttons unchecked.
            RadioButtonChildMale.Checked = child.ChildGender == "Male";
            RadioButtonChildFemale.Checked = child.ChildGender == "Female";
            FillAuthorizedPickupCombo(child.AuthorizedPickupIds);
            SelectChildBirthDate(child.ChildBirthDate);
            SelectTeacher(child.TeacherFirstName, child.TeacherLastName);
            SelectRoom(child.RoomName, child.RoomLocation);
            TextBoxChildAllergies.Text = child.Allergies;
            TextBoxChildMedical.Text   = child.Medical;
            // A stored child photo comes first, with the person's portrait as the fallback. The
            // same image goes to ChildImage and to the picture box.
            Image? portrait = child.Photo ?? PrineZoDatabase.Instance.PersonPortraitImage(child.PersonId);
            ChildImage = PictureBoxChild.Image = portrait;

            // Load the child's recorded class, then say where the suggestions stand.
            _classChosenByStaff = child.SundaySchoolClassId > 0;
            _gradeChosenByStaff = false;
            SelectSundaySchoolClass(child.SundaySchoolClassId);
            ShowHouseholdLine();

            RefreshClassAgeSuggestions();
            PictureBoxChild.SizeMode = PictureBoxSizeMode.StretchImage;
            return true;
        }

        /// <summary>
        /// Names must match exactly, case included. If two teachers share a name, the first listed
        /// is chosen. With no match the selection is cleared, not kept.
        /// </summary>
        private void SelectTeacher(string firstName, string lastName)
        {
            for (int i = 0; i < ComboBoxTeachers.Items.Count; i++)
            {
                if (ComboBoxTeachers.Items[i] is SundaySchoolTeacherPick teacher &&
                    string.Equals(teacher.FirstName, firstName, StringComparison.Ordinal) &&
                    string.Equals(teacher.LastName, lastName, StringComparison.Ordinal))
                {
                    ComboBoxTeachers.SelectedIndex = i;
                    return;
                }
            }

            ComboBoxTeachers.SelectedIndex = -1;    // Selects nothing
        }

        private void SelectRoom(string roomName, string roomLocation)
        {
            for (int i = 0; i < ComboBoxRooms.Items.Count; i++)
            {
                if (ComboBoxRooms.Items[i] is SundaySchoolRoomPick room &&
                    RoomTextMatches(room, roomName, roomLocation))
                {
                    ComboBoxRooms.SelectedIndex = i;
                    return;
                }
            }

            ComboBoxRooms.SelectedIndex = -1;    // Selects nothing
        }

        /// <summary>
        /// The room name may match either RoomNumber or RoomName. The facility is compared only
        /// when the location is not blank. For example, a pick with RoomNumber "12" and
        /// FacilityName "East" matches ("12", "") and ("12", "East"), but not ("12", "West").
        /// </summary>
        private static bool RoomTextMatches(SundaySchoolRoomPick room, string roomName, string roomLocation)
        {
            string safeRoomName = roomName ?? string.Empty;
            string safeRoomLocation = roomLocation ?? string.Empty;
            bool roomMatches = string.Equals(room.RoomNumber ?? string.Empty, safeRoomName, StringComparison.Ordinal) ||
                               string.Equals(room.RoomName ?? string.Empty, safeRoomName, StringComparison.Ordinal);
            bool locationMatches = string.Equals(room.FacilityName ?? string.Empty, safeRoomLocation, StringComparison.Ordinal);

            return string.IsNullOrWhiteSpace(safeRoomLocation) ? roomMatches : roomMatches && locationMatches;
        }

        /// <summary>
        /// RoomNumber is preferred, and RoomName is used when the number is blank; both are
        /// trimmed. A pick with RoomNumber "  " and RoomName " Nursery " gives "Nursery". Returns
        /// false when nothing is selected or both results are empty.
        /// </summary>
        private bool TryCopySelectedRoom(out string roomName, out string roomLocation)
        {
            roomName = string.Empty;
            roomLocation = string.Empty;

            if (!(ComboBoxRooms.SelectedItem is SundaySchoolRoomPick room))
            {
                return false;
            }

            roomName = string.IsNullOrWhiteSpace(room.RoomNumber)
                ? (room.RoomName ?? string.Empty).Trim()
                : room.RoomNumber.Trim();
            roomLocation = (room.FacilityName ?? string.Empty).Trim();
            return roomName.Length > 0 || roomLocation.Length > 0;
        }

        /// <summary>
        /// Selects the facility-backed room for a class. Falls back to text only for old rows.
        /// </summary>
        private void SelectClassRoom(SundaySchoolClassesDatabase.SundaySchoolClass sundayClass)
        {
            // Tries three steps in order. First it matches by FacilityRoomId, then by the class's
            // room and building text, and last it adds a pick built from that text.
            if (sundayClass.FacilityRoomId.HasValue && sundayClass.FacilityRoomId.Value > 0)
            {
                for (int i = 0; i < ComboBoxRooms.Items.Count; i++)
                {
                    if (ComboBoxRooms.Items[i] is SundaySchoolRoomPick room &&
                        room.RoomId == sundayClass.FacilityRoomId.Value)
                    {
                        ComboBoxRooms.SelectedIndex = i;
                        return;
                    }
                }
            }

            if (SelectRoomText(sundayClass.RoomNumber, sundayClass.BuildingName))
            {
                return;
            }

            // The added pick keeps the class's FacilityRoomId, if any, and stays in the combo
            // until PopulateRooms clears it.
            SundaySchoolRoomPick legacyRoom = new SundaySchoolRoomPick
            {
                RoomId = sundayClass.FacilityRoomId ?? 0,
                FacilityName = sundayClass.BuildingName ?? string.Empty,
                RoomNumber = sundayClass.RoomNumber ?? string.Empty,
                RoomName = sundayClass.RoomNumber ?? string.Empty
            };

            // A class with neither a room number nor a building adds nothing, and the room
            // selection is left as it was.
            if (string.IsNullOrWhiteSpace(legacyRoom.RoomNumber) && string.IsNullOrWhiteSpace(legacyRoom.FacilityName))
            {
                return;
            }

            ComboBoxRooms.Items.Add(legacyRoom);
            ComboBoxRooms.SelectedIndex = ComboBoxRooms.Items.Count - 1;
        }

        private bool SelectRoomText(string roomNumber, string buildingName)
        {
            // Both values blank returns false with no search. With only the building blank,
            // RoomTextMatches matches on the room text alone.
            if (string.IsNullOrWhiteSpace(roomNumber) && string.IsNullOrWhiteSpace(buildingName))
            {
                return false;
            }

            for (int i = 0; i < ComboBoxRooms.Items.Count; i++)
            {
                if (ComboBoxRooms.Items[i] is SundaySchoolRoomPick room && RoomTextMatches(room, roomNumber, buildingName))
                {
                    ComboBoxRooms.SelectedIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips the query when the list is already loaded for the same class. Otherwise it keeps
        /// the shown teacher's name, reloads for one class (id above 0) or for all classes, and
        /// then tries to select the kept name again.
        /// </summary>
        private void PopulateTeachers()
        {
            int classId = SelectedClassId();
            if (_teachersLoadedForClassId == classId)
            {
                return; // already loaded for this class; the drop-down is still right
            }

            // Remember who was showing, so switching the class box does not throw away what staff had open.
            string keepFirst = string.Empty;
            string keepLast = string.Empty;
            if (ComboBoxTeachers.SelectedItem is SundaySchoolTeacherPick showing)
            {
                keepFirst = showing.FirstName ?? string.Empty;
                keepLast = showing.LastName ?? string.Empty;
            }

            ComboBoxTeachers.Items.Clear();

            // One query for the class, or for all classes.
            List<SundaySchoolTeacherPick> rows = classId > 0
                ? PrineZoDatabase.Instance.ListSundaySchoolTeachers(classId)
                : PrineZoDatabase.Instance.ListAllSundaySchoolTeachers();

            // Two adults can carry the identical FirstName/LastName pair, so
            // tell them apart in the drop-down by their cell phone.
            rows = PersonIdentity.WithNameTies(
                rows,
                t => t.FirstName,
                t => t.LastName,
                t => PersonIdentity.TieBreaker(string.Empty, t.CellPhone, string.Empty, string.Empty),
                (t, tie) => { t.TieBreaker = tie; return t; });

            // Rows with no positive PersonId never reach the drop-down.
            foreach (SundaySchoolTeacherPick row in rows)
            {
                // Skip rows that point at no person.
                if (row.PersonId <= 0) { continue; }
                ComboBoxTeachers.Items.Add(row);
            }

            // The cache is updated only after the list is rebuilt, so a query that throws leaves
            // the next call free to try again.
            _teachersLoadedForClassId = classId;

            // If the kept teacher is not in the new list, SelectTeacher leaves nothing selected,
            // and the first item is not used as a fallback.
            if (keepFirst.Length > 0 || keepLast.Length > 0)
            {
                SelectTeacher(keepFirst, keepLast);
            }
            else if (ComboBoxTeachers.Items.Count > 0)
            {
                ComboBoxTeachers.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only a pick with a positive RoomId is remembered for reselection, so a text-only pick
        /// with id 0 is not restored after the reload.
        /// </summary>
        private void PopulateRooms()
        {
            int keepRoomId = 0;
            if (ComboBoxRooms.SelectedItem is SundaySchoolRoomPick showing && showing.RoomId > 0)
            {
                keepRoomId = showing.RoomId;
            }

            ComboBoxRooms.Items.Clear();
            // Keys use two forms: "id:" plus the room id for facility rooms, and "building|number"
            // for rooms known only from a class. Comparison ignores case.
            HashSet<string> roomKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SundaySchoolRoomPick room in PrineZoDatabase.Instance.ListActiveSundaySchoolRooms())
            {
                if (room.RoomId <= 0)
                {
                    continue;
                }

                ComboBoxRooms.Items.Add(room);
                roomKeys.Add("id:" + room.RoomId.ToString());
            }

            foreach (object row in ComboBoxSundaySchoolClasses.Items)
            {
                if (!(row is SundaySchoolClassesDatabase.SundaySchoolClass sundayClass))
                {
                    continue;
                }

                // A class whose FacilityRoomId is already listed adds nothing more. A class whose
                // id is not among the active rooms falls through and may add a text pick that
                // still carries that id.
                if (sundayClass.FacilityRoomId.HasValue &&
                    roomKeys.Contains("id:" + sundayClass.FacilityRoomId.Value.ToString()))
                {
                    continue;
                }

                if (string.IsNullOrWhiteSpace(sundayClass.RoomNumber) &&
                    string.IsNullOrWhiteSpace(sundayClass.BuildingName))
                {
                    continue;
                }

                // Both parts are trimmed before the duplicate check. For example, building "Annex"
                // with room "4" and building "annex" with room "4 " both give "annex|4" when case
                // is ignored, so only one pick is added.
                string roomKey = (sundayClass.BuildingName ?? string.Empty).Trim() + "|" +
                                 (sundayClass.RoomNumber ?? string.Empty).Trim();
                if (!roomKeys.Add(roomKey))
                {
                    continue;
                }

                ComboBoxRooms.Items.Add(new SundaySchoolRoomPick
                {
                    RoomId = sundayClass.FacilityRoomId ?? 0,
                    FacilityName = sundayClass.BuildingName ?? string.Empty,
                    RoomNumber = sundayClass.RoomNumber ?? string.Empty,
                    RoomName = sundayClass.RoomNumber ?? string.Empty
                });
            }

            // Reselect the room that was showing before the reload.
            if (keepRoomId <= 0)
            {
                return;
            }
            // May match an added text pick whose RoomId came from a class's FacilityRoomId.
            for (int i = 0; i < ComboBoxRooms.Items.Count; i++)
            {
                if (ComboBoxRooms.Items[i] is SundaySchoolRoomPick room && room.RoomId == keepRoomId)
                {
                    ComboBoxRooms.SelectedIndex = i;
                    return;
                }
            }
        }
        // When the form's groupbox gets focus it is set to yellow for now.
        private void GroupBox_Enter(object? sender, EventArgs e)
        {
            // No highlighting is done while the form is closing. Initialize clears this flag
            // again.
            if (sender == null || IsFormClosing) { return; }
            if (sender is Control control)
            {
                control.BackColor = Color.Yellow;
                // Remembers the control that was highlighted last, for other code in this form.
                _lastFocusedEditableControl = control;
            }
        }
    }
}
