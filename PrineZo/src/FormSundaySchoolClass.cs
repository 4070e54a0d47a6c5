/*
 * Maintains Sunday School classes, their teachers and enrolled members from one shared window,
 * reached through Instance and hidden rather than closed by the user. The class list on the left
 * drives everything: a selection runs ShowClass, which fills the edit fields, picks the linked
 * room and lists the teachers and members. Each button writes through the database and then
 * refreshes with ReloadClasses, ShowTeachers or ShowMembers, while LabelNote carries short
 * messages about missing choices. ListBoxMembers shows text only, so _listedMemberIds keeps the
 * person ids in the same order. The static Put helper, together with the attendance form's
 * LocationOf and TeacherLines, is shared between this form and FormSundaySchoolAttendance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Sunday School classes and who teaches each one. Child check-in opens it on a class's
    /// teachers (<see cref="ShowTeachersForClass"/>).
    /// </summary>
    public sealed class FormSundaySchoolClass : Form
    {
        /// <summary>
        /// Holds the shared window between calls to Instance; it is null until the first call.
        /// </summary>
        private static FormSundaySchoolClass _instance;

        private readonly ListBox ListBoxClasses = new ListBox();
        private readonly ListBox ListBoxTeachers = new ListBox();
        private readonly Label LabelClasses = new Label();
        private readonly Label LabelTeachers = new Label();
        private readonly Button ButtonClose = new Button();
        private readonly TextBox TextBoxClassName = new TextBox();
        private readonly Button ButtonAddNew = new Button();
        private readonly Button ButtonClassPage = new Button();
        private readonly Button ButtonClassCount = new Button();
        private readonly Button ButtonReports = new Button();
        private readonly Button ButtonTeachers = new Button();
        private readonly Button ButtonRooms = new Button();
        private readonly Label LabelNote = new Label();
        private readonly ComboBox ComboBoxTeacher = new ComboBox();
        private readonly Button ButtonTeacherAdd = new Button();
        private readonly Button ButtonTeacherRemove = new Button();
        private readonly TextBox TextBoxTeacherSearch = new TextBox();
        private readonly Button ButtonTeacherSearch = new Button();
        private readonly ComboBox ComboBoxTeacherRole = new ComboBox();
        private readonly GroupBox groupBox2 = new GroupBox();
        private readonly GroupBox groupBoxTeachers = new GroupBox();
        private readonly GroupBox groupBoxMembers = new GroupBox();
        private readonly ComboBox ComboBoxLinkedRoom = new ComboBox();
        private readonly TextBox TextBoxBuilding = new TextBox();
        private readonly TextBox TextBoxRoom = new TextBox();
        private readonly TextBox TextBoxDescription = new TextBox();
        private readonly TextBox TextBoxAgeMin = new TextBox();
        private readonly TextBox TextBoxAgeMax = new TextBox();
        private readonly CheckBox CheckBoxClassActive = new CheckBox();
        private readonly Button ButtonUpdate = new Button();
        private readonly Button ButtonDelete = new Button();
        private readonly Button ButtonClear = new Button();
        private readonly ListBox ListBoxMembers = new ListBox();
        private readonly TextBox TextBoxPerson = new TextBox();
        private readonly ComboBox ComboBoxPerson = new ComboBox();
        private readonly TextBox TextBoxFamily = new TextBox();
        private readonly ComboBox ComboBoxFamily = new ComboBox();
        /// <summary>
        /// Person ids in the same order as ListBoxMembers, whose items are display strings. End
        /// Enrollment turns the selected index into a person id here, and ShowMembers clears and
        /// fills both lists together so the indexes stay aligned.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _listedMemberIds = new System.Collections.Generic.List<int>();
        /// <summary>
        /// The teacher and room windows opened from this form, reused by their buttons until
        /// disposed.
        /// </summary>
        private FormTeacher _teachers;
        private FormClassRoom _rooms;

        /// <summary>The one Sunday School window; a closed one is replaced.</summary>
        public static FormSundaySchoolClass Instance
        {
            get
            {
                // Covers both the first call and a window that was disposed; a hidden window is
                // returned as it is.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormSundaySchoolClass();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so windows are made only through Instance. Controls are built here, but classes
        /// and rooms are read only when the form loads.
        /// </summary>
        private FormSundaySchoolClass()
        {
            Name = "FormSundaySchoolClass";
            Text = Strings.Get("SundaySchoolClass_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1180, 720);

            LabelClasses.Text = Strings.Get("ClassCount_ColClass");
            LabelClasses.Location = new Point(20, 16);
            LabelClasses.AutoSize = true;
            ListBoxClasses.Name = "ListBoxClasses";
            ListBoxClasses.Location = new Point(20, 40);
            ListBoxClasses.Size = new Size(260, 560);
            // Runs ShowClass for user clicks, and also whenever code changes the selection, as
            // ReloadClasses and the Clear button do.
            ListBoxClasses.SelectedIndexChanged += (_, _) => ShowClass();

            // The chosen class: name, linked room (which fills Building and Room), description, ages
            // and Active. Add New, Update, Delete and Clear work on these fields.
            Put(this, groupBox2, "groupBox2", Strings.SundaySchoolClass_groupBox2_Title, 295, 10, 420, 430);
            Put(groupBox2, new Label(), "label1", Strings.SundaySchoolClass_label1_Text, 10, 33, 115);
            // A new class is named here; the database refuses a name already in use.
            Put(groupBox2, TextBoxClassName, "TextBoxClassName", string.Empty, 130, 30, 275);
            Put(groupBox2, new Label(), "labelLinkedRoom", Strings.SundaySchoolClass_labelLinkedRoom_Text, 10, 68, 115);
            Put(groupBox2, ComboBoxLinkedRoom, "ComboBoxLinkedRoom", string.Empty, 130, 65, 275);
            ComboBoxLinkedRoom.DropDownStyle = ComboBoxStyle.DropDownList;
            // The rooms are read again each time the list opens, and the current choice is kept by
            // RoomId; if that room is no longer listed, the selection falls back to the first
            // entry.
            ComboBoxLinkedRoom.DropDown += (_, _) => FillRooms(ComboBoxLinkedRoom.SelectedItem is SundaySchoolRoomPick room ? room.RoomId : 0);
            ComboBoxLinkedRoom.SelectionChangeCommitted += (_, _) =>
            {
                // Only a real room is copied into Building and Room, using its number or, when
                // that is blank, its name; the empty first entry leaves the typed values alone.
                if (ComboBoxLinkedRoom.SelectedItem is SundaySchoolRoomPick room && room.RoomId > 0)
                {
                    TextBoxBuilding.Text = room.FacilityName;
                    TextBoxRoom.Text = string.IsNullOrWhiteSpace(room.RoomNumber) ? room.RoomName : room.RoomNumber;
                }
            };
            Put(groupBox2, new Label(), "label2", Strings.SundaySchoolClass_label2_Text, 10, 103, 115);
            Put(groupBox2, TextBoxBuilding, "TextBoxBuilding", string.Empty, 130, 100, 275);
            Put(groupBox2, new Label(), "label5", Strings.SundaySchoolClass_label5_Text, 10, 138, 115);
            Put(groupBox2, TextBoxRoom, "TextBoxRoom", string.Empty, 130, 135, 275);
            Put(groupBox2, new Label(), "labelDescription", Strings.SundaySchoolClass_labelDescription_Text, 10, 173, 115);
            Put(groupBox2, TextBoxDescription, "TextBoxDescription", string.Empty, 130, 170, 275);
            Put(groupBox2, new Label(), "labelAgeMin", Strings.SundaySchoolClass_labelAgeMin_Text, 10, 208, 115);
            Put(groupBox2, TextBoxAgeMin, "TextBoxAgeMin", string.Empty, 130, 205, 60);
            Put(groupBox2, new Label(), "labelAgeTo", Strings.SundaySchoolClass_labelAgeTo_Text, 205, 208, 125);
            Put(groupBox2, TextBoxAgeMax, "TextBoxAgeMax", string.Empty, 335, 205, 70);
            Put(groupBox2, CheckBoxClassActive, "CheckBoxClassActive", Strings.SundaySchoolClass_CheckBoxClassActive_Text, 130, 240, 200);
            // New classes start Active; ShowClass replaces this with the chosen class's value.
            CheckBoxClassActive.Checked = true;
            Put(groupBox2, ButtonAddNew, "ButtonAddNew", Strings.SundaySchoolClass_ButtonSundaySchoolClassAddNew_Text, 10, 280, 95, 34).Click += (_, _) => AddClass();
            Put(groupBox2, ButtonUpdate, "ButtonUpdate", Strings.SundaySchoolClass_ButtonSundaySchoolClassUpdate_Text, 110, 280, 95, 34).Click += (_, _) => UpdateClass();
            Put(groupBox2, ButtonDelete, "ButtonDelete", Strings.SundaySchoolClass_ButtonSundaySchoolClassDelete_Text, 210, 280, 95, 34).Click += (_, _) => DeleteClass();
            // Deselecting runs ShowClass, which blanks the fields so a new class can be typed in.
            Put(groupBox2, ButtonClear, "ButtonClear", Strings.SundaySchoolClass_ButtonSundaySchoolClassClear_Text, 310, 280, 95, 34).Click += (_, _) => ListBoxClasses.ClearSelected();
            // The message line for missing choices and names; ShowClass clears it, and so do the
            // add paths before they write.
            LabelNote.Name = "LabelNote";
            LabelNote.Location = new Point(10, 325);
            LabelNote.Size = new Size(395, 44);
            LabelNote.ForeColor = Color.Firebrick;
            groupBox2.Controls.Add(LabelNote);

            // Teachers are people: search, choose Lead or Assistant, and Add; Remove takes the chosen
            // teacher off the class.
            Put(this, groupBoxTeachers, "groupBoxTeachers", Strings.SundaySchoolClass_groupBoxTeachers_Title, 730, 10, 430, 300);
            Put(groupBoxTeachers, ListBoxTeachers, "ListBoxTeachers", string.Empty, 10, 25, 410, 120);
            Put(groupBoxTeachers, TextBoxTeacherSearch, "TextBoxTeacherSearch", string.Empty, 10, 158, 270);
            // Search results replace the earlier choices and the first one is selected, so Add can
            // be pressed right away.
            Put(groupBoxTeachers, ButtonTeacherSearch, "ButtonTeacherSearch", Strings.SundaySchoolClass_ButtonTeacherSearch_Text, 290, 155, 130, 34).Click += (_, _) =>
                Fill(ComboBoxTeacher, PrineZoDatabase.Instance.SearchSundaySchoolPeople(TextBoxTeacherSearch.Text));
            Put(groupBoxTeachers, ComboBoxTeacher, "ComboBoxTeacher", string.Empty, 10, 197, 270);
            ComboBoxTeacher.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(groupBoxTeachers, ComboBoxTeacherRole, "ComboBoxTeacherRole", string.Empty, 290, 197, 130);
            ComboBoxTeacherRole.DropDownStyle = ComboBoxStyle.DropDownList;
            // The chosen role string is what SetSundaySchoolTeacher receives; Lead is the default.
            ComboBoxTeacherRole.Items.AddRange(new object[] { "Lead", "Assistant" });
            ComboBoxTeacherRole.SelectedIndex = 0;
            Put(groupBoxTeachers, ButtonTeacherAdd, "ButtonTeacherAdd", Strings.SundaySchoolClass_ButtonTeacherAdd_Text, 10, 240, 140, 34).Click += (_, _) => AddTeacher();
            // Needs both a class and a teacher chosen; the teacher list refreshes only when the
            // database reports the removal.
            Put(groupBoxTeachers, ButtonTeacherRemove, "ButtonTeacherRemove", Strings.SundaySchoolClass_ButtonTeacherRemove_Text, 160, 240, 140, 34).Click += (_, _) =>
            {
                if (ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current && ListBoxTeachers.SelectedItem is SundaySchoolTeacherPick teacher
                    && PrineZoDatabase.Instance.RemoveSundaySchoolTeacher(current.ID, teacher.PersonId))
                    ShowTeachers();
            };

            // Members: a person, or everyone in a family, is enrolled; End Enrollment marks the
            // chosen member inactive and keeps the attendance already taken.
            Put(this, groupBoxMembers, "groupBoxMembers", Strings.SundaySchoolClass_groupBoxMembers_Title, 730, 320, 430, 330);
            Put(groupBoxMembers, ListBoxMembers, "ListBoxMembers", string.Empty, 10, 25, 410, 120);
            Put(groupBoxMembers, new Label(), "labelPerson", Strings.SundaySchoolClass_labelPerson_Text, 10, 158, 70);
            Put(groupBoxMembers, TextBoxPerson, "TextBoxPerson", string.Empty, 80, 155, 200);
            Put(groupBoxMembers, new Button(), "ButtonMemberSearch", Strings.SundaySchoolClass_ButtonMemberSearch_Text, 290, 152, 130, 32).Click += (_, _) =>
                Fill(ComboBoxPerson, PrineZoDatabase.Instance.SearchSundaySchoolPeople(TextBoxPerson.Text));
            Put(groupBoxMembers, ComboBoxPerson, "ComboBoxPerson", string.Empty, 80, 190, 200).DropDownStyle = ComboBoxStyle.DropDownList;
            Put(groupBoxMembers, new Button(), "ButtonMemberAdd", Strings.SundaySchoolClass_ButtonMemberAdd_Text, 290, 187, 130, 32).Click += (_, _) =>
            {
                // A single person is wrapped in an array so it goes through the same Enroll path
                // as a family.
                if (ComboBoxPerson.SelectedItem is SundaySchoolPersonPick person) Enroll(new[] { person });
            };
            Put(groupBoxMembers, new Label(), "labelFamily", Strings.SundaySchoolClass_labelFamily_Text, 10, 228, 70);
            Put(groupBoxMembers, TextBoxFamily, "TextBoxFamily", string.Empty, 80, 225, 200);
            Put(groupBoxMembers, new Button(), "ButtonFamilySearch", Strings.SundaySchoolClass_ButtonFamilySearch_Text, 290, 222, 130, 32).Click += (_, _) =>
                Fill(ComboBoxFamily, PrineZoDatabase.Instance.SearchSundaySchoolFamilies(TextBoxFamily.Text));
            Put(groupBoxMembers, ComboBoxFamily, "ComboBoxFamily", string.Empty, 80, 260, 200).DropDownStyle = ComboBoxStyle.DropDownList;
            Put(groupBoxMembers, new Button(), "ButtonFamilyAdd", Strings.SundaySchoolClass_ButtonFamilyAdd_Text, 290, 257, 130, 32).Click += (_, _) =>
            {
                // Every member the database lists for the family is enrolled, one call each.
                if (ComboBoxFamily.SelectedItem is SundaySchoolFamilyPick family) Enroll(PrineZoDatabase.Instance.ListSundaySchoolFamilyMembers(family.FamilyId));
            };
            Put(groupBoxMembers, new Button(), "ButtonEndEnrollment", Strings.SundaySchoolClass_ButtonEndEnrollment_Text, 10, 292, 200, 32).Click += (_, _) =>
            {
                // The selected index maps through _listedMemberIds to the person id; the member
                // list refreshes only on success.
                if (ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current && ListBoxMembers.SelectedIndex >= 0
                    && PrineZoDatabase.Instance.EndSundaySchoolEnrollment(current.ID, _listedMemberIds[ListBoxMembers.SelectedIndex]))
                    ShowMembers();
            };

            // The chosen class's roll for a Sunday, its printed roster, its prayer requests and its
            // own page (Sunday School is the group kind that has one).
            Put(this, new Button(), "ButtonAttendance", Strings.SundaySchoolClass_ButtonAttendance_Text, 295, 455, 130, 40).Click += (_, _) =>
            {
                // Without a selected class, only the note changes.
                if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current)) { LabelNote.Text = Strings.Get("ClassMap_NeedClass"); return; }
                using var form = new FormSundaySchoolAttendance(current.ID);
                OwnedDialog.Show(this, form);
                // After the roll window closes, the members are listed again so their present
                // counts include any attendance just saved.
                ShowMembers();
            };
            Put(this, new Button(), "ButtonRoster", Strings.SundaySchoolClass_ButtonRoster_Text, 435, 455, 130, 40).Click += (_, _) => PrintRoster();
            Put(this, new Button(), "ButtonPrayerRequests", Strings.SundaySchoolClass_LabelPrayerRequestSelect_Text, 575, 455, 140, 40).Click += (_, _) =>
            {
                // With no class chosen the prayer window says to choose one.
                SundaySchoolClassesDatabase.SundaySchoolClass current = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass selected ? selected : new SundaySchoolClassesDatabase.SundaySchoolClass();
                FormClassGroupPrayer.ShowForClass(this, current.ID, current.ClassName);
            };
            ButtonClassPage.Name = "ButtonClassPage";
            ButtonClassPage.Text = Strings.Get("ClassPage_Form_Text");
            ButtonClassPage.Location = new Point(295, 505);
            ButtonClassPage.Size = new Size(130, 40);
            ButtonClassPage.Click += (_, _) =>
            {
                if (ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current)
                    FormGroupPage.Open(this, GroupPageKinds.SundaySchool, current.ID, current.ClassName);
                else
                    LabelNote.Text = Strings.Get("ClassMap_NeedClass");
            };
            // This button is added here; the other buttons set up property by property go in with
            // AddRange below.
            Controls.Add(ButtonClassPage);

            ButtonClassCount.Name = "ButtonClassCount";
            ButtonClassCount.Text = Strings.Get("ClassCount_Form_Text");
            ButtonClassCount.Location = new Point(20, 665);
            ButtonClassCount.Size = new Size(140, 40);
            ButtonClassCount.Click += (_, _) => { using var form = new FormSundaySchoolClassCount(); OwnedDialog.Show(this, form); };
            ButtonReports.Name = "ButtonReports";
            ButtonReports.Text = Strings.Get("SundaySchoolClass_ButtonReports_Text");
            ButtonReports.Location = new Point(170, 665);
            ButtonReports.Size = new Size(140, 40);
            ButtonReports.Click += (_, _) =>
            {
                // 0 is passed when no class is chosen.
                int classId = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current ? current.ID : 0;
                using var form = new FormSundaySchoolReports(classId);
                OwnedDialog.Show(this, form);
            };
            // The teacher list and the rooms the classes meet in are kept from here. Both windows hide
            // on Close to be shown again, so each is kept and shown beside this one.
            ButtonTeachers.Name = "ButtonTeachers";
            ButtonTeachers.Text = Strings.Get("Teacher_Form_Text");
            ButtonTeachers.Location = new Point(320, 665);
            ButtonTeachers.Size = new Size(120, 40);
            // The assignment stores the window before it is shown, so the next click shows the
            // same one unless it was disposed.
            ButtonTeachers.Click += (_, _) => OwnedDialog.ShowOwnedInFront(this, _teachers = _teachers == null || _teachers.IsDisposed ? new FormTeacher() : _teachers);
            ButtonRooms.Name = "ButtonRooms";
            ButtonRooms.Text = Strings.Get("ClassRoom_Form_Text");
            ButtonRooms.Location = new Point(450, 665);
            ButtonRooms.Size = new Size(120, 40);
            ButtonRooms.Click += (_, _) => OwnedDialog.ShowOwnedInFront(this, _rooms = _rooms == null || _rooms.IsDisposed ? new FormClassRoom() : _rooms);
            Put(this, new Button(), "ButtonSundaySchoolHelp", Strings.SundaySchoolClass_ButtonSundaySchoolHelp_Text, 730, 665, 100, 40).Click += (_, _) =>
            {
                using var help = new HelpForms.FormSundaySchoolHelp();
                OwnedDialog.Show(this, help);
            };
            // Find searches only the form's own controls, and Put has just added the help button,
            // so index 0 is that button.
            Controls.Find("ButtonSundaySchoolHelp", false)[0].AccessibleName = Strings.SundaySchoolClass_ButtonSundaySchoolHelp_AccessibleName;
            Put(this, new Button(), "ButtonShowVirtualKeyboard", Strings.SundaySchoolClass_ButtonShowVirtualKeyboard_Text, 840, 665, 190, 40).Click += (_, _) => KioskOnScreenKeyboard.ShowAppKeyboard(this);

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("SundaySchoolClass_ButtonSundaySchoolClassClose_Text");
            ButtonClose.Location = new Point(1040, 665);
            ButtonClose.Size = new Size(120, 40);
            ButtonClose.Click += (_, _) => Close();

            // These controls were set up property by property above; all the others were added by
            // Put.
            Controls.AddRange(new Control[] { LabelClasses, ListBoxClasses, ButtonClose, ButtonClassCount, ButtonReports, ButtonTeachers, ButtonRooms });
            // Loading waits until the form is shown. Rooms are filled first so that SelectRoom,
            // run by ShowClass during ReloadClasses, finds the linked room among the items.
            Load += (_, _) =>
            {
                FillRooms(0);
                ReloadClasses(0);
            };
        }

        /// <summary>Selects the class and lists its teachers.</summary>
        public void ShowTeachersForClass(int classId)
        {
            // Reloading with this id selects the class, and ShowClass then lists its teachers and
            // members; an id that is not listed leaves nothing selected and the fields blank.
            ReloadClasses(classId);
        }

        /// <summary>Reads the classes again, for a screenshot pass that changed the data underneath.</summary>
        public void ReloadClassForCapture()
        {
            // The current class's id is kept so the same class is selected after reloading; it is
            // 0 when none is selected.
            int selected = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current ? current.ID : 0;
            ReloadClasses(selected);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
        }

        private void AddClass()
        {
            // The name is trimmed, so a name made only of spaces counts as empty.
            string name = TextBoxClassName.Text.Trim();
            if (name.Length == 0)
            {
                LabelNote.Text = Strings.Get("TeamSetup_NameRequired_Text");
                return;
            }
            LabelNote.Text = string.Empty;
            // The add refuses a name already in use; the description, ages, room link and Active
            // are then stored on the new row.
            SundaySchoolClassesDatabase.SundaySchoolClass added = ReadForm(new SundaySchoolClassesDatabase.SundaySchoolClass());
            // The returned id is the new class's id; the code treats 0 or less as not added, and
            // then the fields stay as typed.
            int newId = new SundaySchoolClassesDatabase().AddSundaySchoolClass(added);
            if (newId > 0)
            {
                // The new id goes on the object so that the update writes the row just added.
                added.ID = newId;
                PrineZoDatabase.Instance.UpdateSundaySchoolClass(added);
                // Reloading with the new id selects the new class, which refreshes the fields from
                // the stored row.
                ReloadClasses(newId);
            }
        }

        private void UpdateClass()
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            string name = TextBoxClassName.Text.Trim();
            if (name.Length == 0)
            {
                LabelNote.Text = Strings.Get("TeamSetup_NameRequired_Text");
                return;
            }
            // A new name must differ from every other class's, whatever its capitalization.
            if (!string.Equals(name, current.ClassName, StringComparison.OrdinalIgnoreCase) && new SundaySchoolClassesDatabase().DoesClassExist(name))
            {
                // Reached only for a changed name, ignoring case, that DoesClassExist reports as
                // in use; renaming "juniors" to "Juniors" skips the lookup and saves.
                OwnedDialog.ShowMessage($"A class named '{name}' already exists.", "Duplicate Class", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // ReadForm writes the fields onto the selected list item itself; the list is then read
            // again with the same class selected.
            PrineZoDatabase.Instance.UpdateSundaySchoolClass(ReadForm(current));
            ReloadClasses(current.ID);
        }

        private void DeleteClass()
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            // Its teachers, enrollment, attendance and class counts go with it.
            if (PrineZoMain.Instance.PromptForResponse(Text, DeleteConfirmText.Ask(current.ClassName, Strings.Get("Delete_NoteCannotUndo")), "Yes", false, "", "No") != "Yes")
            {
                // Any answer other than Yes leaves the class untouched.
                return;
            }
            PrineZoDatabase.Instance.DeleteSundaySchoolClass(current.ID);
            // Reloading with 0 selects nothing, so the fields blank.
            ReloadClasses(0);
        }

        /// <summary>The fields as a class row; what the screen does not show (grades, schedule) is kept.</summary>
        private SundaySchoolClassesDatabase.SundaySchoolClass ReadForm(SundaySchoolClassesDatabase.SundaySchoolClass row)
        {
            row.ClassName = TextBoxClassName.Text.Trim();
            row.BuildingName = TextBoxBuilding.Text.Trim();
            row.RoomNumber = TextBoxRoom.Text.Trim();
            row.Description = TextBoxDescription.Text.Trim();
            // A blank age is not used.
            row.AgeMin = int.TryParse(TextBoxAgeMin.Text.Trim(), out int ageMin) ? ageMin : null;
            // Text that is not a whole number also gives null, the same as a blank: "7" gives 7
            // and "seven" gives null.
            row.AgeMax = int.TryParse(TextBoxAgeMax.Text.Trim(), out int ageMax) ? ageMax : null;
            row.IsActive = CheckBoxClassActive.Checked;
            // The empty first entry, or any room with an id of 0 or less, stores no link.
            row.FacilityRoomId = ComboBoxLinkedRoom.SelectedItem is SundaySchoolRoomPick room && room.RoomId > 0 ? room.RoomId : null;
            return row;
        }

        /// <summary>"(No linked room)" and the active Facilities rooms.</summary>
        private void FillRooms(int selectRoomId)
        {
            ComboBoxLinkedRoom.Items.Clear();
            // The empty pick is added first each time, so index 0 is the no-room choice.
            ComboBoxLinkedRoom.Items.Add(new SundaySchoolRoomPick());
            foreach (SundaySchoolRoomPick room in PrineZoDatabase.Instance.ListActiveSundaySchoolRooms()) ComboBoxLinkedRoom.Items.Add(room);
            // Selects the given room again among the freshly read items.
            SelectRoom(selectRoomId);
        }

        private void SelectRoom(int roomId)
        {
            // Starts on the first entry, which stays chosen when no item's RoomId matches; because
            // the loop keeps going, the last matching item wins.
            ComboBoxLinkedRoom.SelectedIndex = 0;
            for (int i = 0; i < ComboBoxLinkedRoom.Items.Count; i++)
            {
                if (((SundaySchoolRoomPick)ComboBoxLinkedRoom.Items[i]).RoomId == roomId) ComboBoxLinkedRoom.SelectedIndex = i;
            }
        }

        private void AddTeacher()
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            // A class's teachers are people, so a teacher must be found in People and picked.
            if (!(ComboBoxTeacher.SelectedItem is SundaySchoolPersonPick person))
            {
                LabelNote.Text = Strings.Get("SundaySchoolClass_NeedTeacherPerson");
                return;
            }
            LabelNote.Text = string.Empty;
            // The role comes from the role list as a string; the teacher list refreshes only on
            // success.
            if (PrineZoDatabase.Instance.SetSundaySchoolTeacher(current.ID, person.PersonId, ComboBoxTeacherRole.SelectedItem as string))
            {
                ShowTeachers();
            }
        }

        private void Enroll(System.Collections.Generic.IEnumerable<SundaySchoolPersonPick> people)
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            // One enrollment call per person; the member list is refreshed once afterwards, even
            // when there was nobody to enroll.
            foreach (SundaySchoolPersonPick person in people) PrineZoDatabase.Instance.EnrollSundaySchoolPerson(current.ID, person.PersonId);
            ShowMembers();
        }

        private void PrintRoster()
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            // The roster uses the same location and teacher helpers as the roll, so both printouts
            // show them alike; members are the active ones, each with age text, phone and email.
            byte[] pdf = SundaySchoolReports.BuildRosterPdf(new SundaySchoolRosterDocument
            {
                ClassName = current.ClassName,
                Location = FormSundaySchoolAttendance.LocationOf(current),
                Description = current.Description ?? string.Empty,
                AgeRange = ClassAgeGradeText.Line(current.AgeMin, current.AgeMax, current.GradeMin, current.GradeMax),
                Teachers = FormSundaySchoolAttendance.TeacherLines(current.ID),
                Members = PrineZoDatabase.Instance.ListActiveSundaySchoolMembers(current.ID).ConvertAll(member => new SundaySchoolReportLine
                {
                    Name = member.ToString(),
                    Detail = SundaySchoolNames.RosterAgeText(member.BirthDate),
                    Phone = member.CellPhone,
                    Email = member.Email
                })
            });
            SundaySchoolPrint.Offer(this, pdf, "Sunday School Roster", "SundaySchoolRoster.pdf");
        }

        private static void Fill<T>(ComboBox box, System.Collections.Generic.List<T> items)
        {
            // Old choices are dropped first; with no results the box stays empty and unselected,
            // so the Add handlers that check SelectedItem do nothing.
            box.Items.Clear();
            foreach (T item in items) box.Items.Add(item);
            if (box.Items.Count > 0) box.SelectedIndex = 0;
        }

        /// <summary>
        /// Names, labels, sizes and adds a control to any parent and returns it typed, so a caller
        /// can set more on the same line; height defaults to 28. FormSundaySchoolAttendance uses it
        /// too.
        /// </summary>
        internal static T Put<T>(Control parent, T control, string name, string text, int x, int y, int width, int height = 28) where T : Control
        {
            control.Name = name;
            control.Text = text;
            control.SetBounds(x, y, width, height);
            parent.Controls.Add(control);
            return control;
        }

        private void ReloadClasses(int selectClassId)
        {
            // BeginUpdate holds back redraws while the list is rebuilt; finally makes sure
            // EndUpdate runs even if reading the classes throws.
            ListBoxClasses.BeginUpdate();
            try
            {
                ListBoxClasses.Items.Clear();
                // Every class is listed here, inactive ones too.
                foreach (SundaySchoolClassesDatabase.SundaySchoolClass item in new SundaySchoolClassesDatabase().GetAllSundaySchoolClasses())
                {
                    int index = ListBoxClasses.Items.Add(item);
                    if (item.ID == selectClassId)
                    {
                        // Selecting here raises SelectedIndexChanged, which runs ShowClass for the
                        // chosen class.
                        ListBoxClasses.SelectedIndex = index;
                    }
                }
            }
            finally
            {
                ListBoxClasses.EndUpdate();
            }
            // Called again so the fields, teachers and members match the new list even when
            // nothing was selected, as with selectClassId 0.
            ShowClass();
        }

        /// <summary>The chosen class's fields, teachers and members; all blank when none is chosen.</summary>
        private void ShowClass()
        {
            LabelNote.Text = string.Empty;
            // With no selection, a new, empty class object supplies the values shown.
            SundaySchoolClassesDatabase.SundaySchoolClass current = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass selected ? selected : new SundaySchoolClassesDatabase.SundaySchoolClass();
            TextBoxClassName.Text = current.ClassName ?? string.Empty;
            TextBoxBuilding.Text = current.BuildingName ?? string.Empty;
            TextBoxRoom.Text = current.RoomNumber ?? string.Empty;
            TextBoxDescription.Text = current.Description ?? string.Empty;
            TextBoxAgeMin.Text = current.AgeMin?.ToString() ?? string.Empty;
            TextBoxAgeMax.Text = current.AgeMax?.ToString() ?? string.Empty;
            CheckBoxClassActive.Checked = current.IsActive;
            // A class with no linked room asks for id 0, and when nothing matches, the empty first
            // entry stays chosen.
            SelectRoom(current.FacilityRoomId ?? 0);
            ShowTeachers();
            ShowMembers();
        }

        private void ShowTeachers()
        {
            // Cleared first, so with no class selected the list stays empty.
            ListBoxTeachers.Items.Clear();
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass selected))
            {
                return;
            }
            foreach (SundaySchoolTeacherPick teacher in PrineZoDatabase.Instance.ListSundaySchoolTeachers(selected.ID)) ListBoxTeachers.Items.Add(teacher);
        }

        /// <summary>Active members, each with the Sundays they were marked present in this class.</summary>
        private void ShowMembers()
        {
            // Both lists are cleared together, which keeps the index mapping that End Enrollment
            // uses.
            ListBoxMembers.Items.Clear();
            _listedMemberIds.Clear();
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass selected))
            {
                return;
            }
            foreach (SundaySchoolMemberPick member in PrineZoDatabase.Instance.ListActiveSundaySchoolMembers(selected.ID))
            {
                // Each line is the member, then the localized present word and the database's
                // count in parentheses; a member with 4 present Sundays shows the name followed by
                // that word and 4.
                ListBoxMembers.Items.Add(member + " (" + Strings.Gen_Pdf_Present + " " + PrineZoDatabase.Instance.CountPresentSundaySchoolAttendance(member.PersonId, selected.ID) + ")");
                _listedMemberIds.Add(member.PersonId);
            }
        }
    }
}
