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
        private readonly System.Collections.Generic.List<int> _listedTeacherIds = new System.Collections.Generic.List<int>();
        private FormTeacher _teachers;
        private FormClassRoom _rooms;

        /// <summary>The one Sunday School window; a closed one is replaced.</summary>
        public static FormSundaySchoolClass Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormSundaySchoolClass();
                }
                return _instance;
            }
        }

        private FormSundaySchoolClass()
        {
            Name = "FormSundaySchoolClass";
            Text = Strings.Get("SundaySchoolClass_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 520);

            LabelClasses.Text = Strings.Get("ClassCount_ColClass");
            LabelClasses.Location = new Point(20, 16);
            LabelClasses.AutoSize = true;
            ListBoxClasses.Name = "ListBoxClasses";
            ListBoxClasses.Location = new Point(20, 40);
            ListBoxClasses.Size = new Size(290, 350);
            ListBoxClasses.SelectedIndexChanged += (_, _) => ShowTeachers();

            LabelTeachers.Text = Strings.Get("SundaySchoolClass_groupBoxTeachers_Title");
            LabelTeachers.Location = new Point(330, 16);
            LabelTeachers.AutoSize = true;
            ListBoxTeachers.Name = "ListBoxTeachers";
            ListBoxTeachers.Location = new Point(330, 40);
            ListBoxTeachers.Size = new Size(290, 270);
            // A teacher from the Teacher window's list is added to the chosen class, or the chosen
            // teacher taken off it.
            ComboBoxTeacher.Name = "ComboBoxTeacher";
            ComboBoxTeacher.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxTeacher.Location = new Point(330, 318);
            ComboBoxTeacher.Size = new Size(290, 28);
            ComboBoxTeacher.Enter += (_, _) =>
            {
                ComboBoxTeacher.Items.Clear();
                foreach (FormChildCheckIn.Teacher teacher in PrineZoDatabase.Instance.ReturnAllTeachers()) ComboBoxTeacher.Items.Add(teacher);
            };
            ButtonTeacherAdd.Name = "ButtonTeacherAdd";
            ButtonTeacherAdd.Text = Strings.SundaySchoolClass_ButtonTeacherAdd_Text;
            ButtonTeacherAdd.Location = new Point(330, 354);
            ButtonTeacherAdd.Size = new Size(140, 34);
            ButtonTeacherAdd.Click += (_, _) => AddTeacher();
            ButtonTeacherRemove.Name = "ButtonTeacherRemove";
            ButtonTeacherRemove.Text = Strings.SundaySchoolClass_ButtonTeacherRemove_Text;
            ButtonTeacherRemove.Location = new Point(480, 354);
            ButtonTeacherRemove.Size = new Size(140, 34);
            ButtonTeacherRemove.Click += (_, _) =>
            {
                if (ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current && ListBoxTeachers.SelectedIndex >= 0
                    && new SundaySchoolTeachersDatabase().RemoveTeacherFromClass(current.ID, _listedTeacherIds[ListBoxTeachers.SelectedIndex]))
                    ShowTeachers();
            };

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("SundaySchoolClass_ButtonSundaySchoolClassClose_Text");
            ButtonClose.Location = new Point(500, 465);
            ButtonClose.Size = new Size(120, 34);
            ButtonClose.Click += (_, _) => Close();

            // A new class is named here; the database refuses a name already in use.
            TextBoxClassName.Name = "TextBoxClassName";
            TextBoxClassName.Location = new Point(20, 405);
            TextBoxClassName.Size = new Size(290, 28);
            ButtonAddNew.Name = "ButtonAddNew";
            ButtonAddNew.Text = Strings.Get("SundaySchoolClass_ButtonSundaySchoolClassAddNew_Text");
            ButtonAddNew.Location = new Point(330, 402);
            ButtonAddNew.Size = new Size(160, 34);
            ButtonAddNew.Click += (_, _) => AddClass();
            // The chosen class's own page (Sunday School is the group kind that has one).
            ButtonClassPage.Name = "ButtonClassPage";
            ButtonClassPage.Text = Strings.Get("ClassPage_Form_Text");
            ButtonClassPage.Location = new Point(500, 402);
            ButtonClassPage.Size = new Size(120, 34);
            ButtonClassPage.Click += (_, _) =>
            {
                if (ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current)
                    FormGroupPage.Open(this, GroupPageKinds.SundaySchool, current.ID, current.ClassName);
                else
                    LabelNote.Text = Strings.Get("ClassMap_NeedClass");
            };
            Controls.Add(ButtonClassPage);
            ButtonClassCount.Name = "ButtonClassCount";
            ButtonClassCount.Text = Strings.Get("ClassCount_Form_Text");
            ButtonClassCount.Location = new Point(20, 465);
            ButtonClassCount.Size = new Size(140, 34);
            ButtonClassCount.Click += (_, _) => { using var form = new FormSundaySchoolClassCount(); OwnedDialog.Show(this, form); };
            ButtonReports.Name = "ButtonReports";
            ButtonReports.Text = Strings.Get("SundaySchoolClass_ButtonReports_Text");
            ButtonReports.Location = new Point(170, 465);
            ButtonReports.Size = new Size(140, 34);
            ButtonReports.Click += (_, _) =>
            {
                int classId = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current ? current.ID : 0;
                using var form = new FormSundaySchoolReports(classId);
                OwnedDialog.Show(this, form);
            };
            // The teacher list and the rooms the classes meet in are kept from here. Both windows hide
            // on Close to be shown again, so each is kept and shown beside this one.
            ButtonTeachers.Name = "ButtonTeachers";
            ButtonTeachers.Text = Strings.Get("Teacher_Form_Text");
            ButtonTeachers.Location = new Point(320, 465);
            ButtonTeachers.Size = new Size(85, 34);
            ButtonTeachers.Click += (_, _) => OwnedDialog.ShowOwnedInFront(this, _teachers = _teachers == null || _teachers.IsDisposed ? new FormTeacher() : _teachers);
            ButtonRooms.Name = "ButtonRooms";
            ButtonRooms.Text = Strings.Get("ClassRoom_Form_Text");
            ButtonRooms.Location = new Point(410, 465);
            ButtonRooms.Size = new Size(85, 34);
            ButtonRooms.Click += (_, _) => OwnedDialog.ShowOwnedInFront(this, _rooms = _rooms == null || _rooms.IsDisposed ? new FormClassRoom() : _rooms);
            LabelNote.Name = "LabelNote";
            LabelNote.Location = new Point(330, 440);
            LabelNote.Size = new Size(290, 22);
            LabelNote.ForeColor = Color.Firebrick;

            Controls.AddRange(new Control[] { LabelClasses, ListBoxClasses, LabelTeachers, ListBoxTeachers, ButtonClose, TextBoxClassName, ButtonAddNew, ButtonClassCount, ButtonReports, ButtonTeachers, ButtonRooms, LabelNote, ComboBoxTeacher, ButtonTeacherAdd, ButtonTeacherRemove });
            Load += (_, _) => ReloadClasses(0);
        }

        /// <summary>Selects the class and lists its teachers.</summary>
        public void ShowTeachersForClass(int classId)
        {
            ReloadClasses(classId);
        }

        /// <summary>Reads the classes again, for a screenshot pass that changed the data underneath.</summary>
        public void ReloadClassForCapture()
        {
            int selected = ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current ? current.ID : 0;
            ReloadClasses(selected);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (e.CloseReason == CloseReason.UserClosing && ReferenceEquals(this, _instance))
            {
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        private void AddClass()
        {
            string name = TextBoxClassName.Text.Trim();
            if (name.Length == 0)
            {
                LabelNote.Text = Strings.Get("TeamSetup_NameRequired_Text");
                return;
            }
            LabelNote.Text = string.Empty;
            int newId = new SundaySchoolClassesDatabase().AddSundaySchoolClass(new SundaySchoolClassesDatabase.SundaySchoolClass { ClassName = name });
            if (newId > 0)
            {
                TextBoxClassName.Clear();
                ReloadClasses(newId);
            }
        }

        private void AddTeacher()
        {
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current))
            {
                LabelNote.Text = Strings.Get("ClassMap_NeedClass");
                return;
            }
            // A class's teachers are people, so a teacher typed in without being picked from People
            // cannot be added.
            if (!(ComboBoxTeacher.SelectedItem is FormChildCheckIn.Teacher teacher) || teacher.PersonId <= 0)
            {
                LabelNote.Text = Strings.Get("SundaySchoolClass_NeedTeacherPerson");
                return;
            }
            LabelNote.Text = string.Empty;
            if (new SundaySchoolTeachersDatabase().AssignTeacherToClass(current.ID, teacher.PersonId) > 0)
            {
                ShowTeachers();
            }
        }

        private void ReloadClasses(int selectClassId)
        {
            ListBoxClasses.BeginUpdate();
            try
            {
                ListBoxClasses.Items.Clear();
                foreach (SundaySchoolClassesDatabase.SundaySchoolClass item in new SundaySchoolClassesDatabase().GetAllSundaySchoolClasses())
                {
                    int index = ListBoxClasses.Items.Add(item);
                    if (item.ID == selectClassId)
                    {
                        ListBoxClasses.SelectedIndex = index;
                    }
                }
            }
            finally
            {
                ListBoxClasses.EndUpdate();
            }
            ShowTeachers();
        }

        private void ShowTeachers()
        {
            ListBoxTeachers.Items.Clear();
            _listedTeacherIds.Clear();
            if (!(ListBoxClasses.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass selected))
            {
                return;
            }
            foreach ((PeopleDatabase.Person person, string role) in new SundaySchoolTeachersDatabase().GetTeachersForClass(selected.ID))
            {
                string name = (person.FirstName + " " + person.LastName).Trim();
                ListBoxTeachers.Items.Add(string.IsNullOrWhiteSpace(role) ? name : name + " (" + role.Trim() + ")");
                _listedTeacherIds.Add(person.PersonId);
            }
        }
    }
}
