/*
 * Shows and records one Sunday School class's roll for a chosen Sunday. The constructor lays out
 * the controls with FormSundaySchoolClass.Put, fills the class list and loads the roll once. After
 * that, any change of class or date reloads it through LoadRoll. The roll exists only as
 * SundaySchoolAttendanceRollRow controls in PanelRoll: LoadRoll builds them from the database, and
 * Save and PrintRoll read their PersonId, Present and IsVisitor back. AddVisitor reloads after its
 * dialog so the new visitor appears, and ClassId and Sunday are read fresh from the controls on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;

namespace PrineZo
{
    /// <summary>
    /// The roll for one Sunday School class on one Sunday: every active member and that Sunday's
    /// visitors, each Present or Absent. Save stores the roll as the class's attendance; Print Roll
    /// prints the marks shown and Blank Roll the enrolled members with empty boxes.
    /// </summary>
    public sealed class FormSundaySchoolAttendance : Form
    {
        /// <summary>
        /// Its items are the class objects themselves, so ClassId and PrintRoll get the chosen
        /// class by casting SelectedItem.
        /// </summary>
        private readonly ComboBox ComboBoxClass = new ComboBox();
        private readonly DateTimePicker DateTimePickerSunday = new DateTimePicker();
        /// <summary>
        /// Holds only SundaySchoolAttendanceRollRow controls, one per person; the foreach loops
        /// that cast its Controls rely on nothing else being added to it.
        /// </summary>
        private readonly FlowLayoutPanel PanelRoll = new FlowLayoutPanel();

        public FormSundaySchoolAttendance(int classId)
        {
            Name = "FormSundaySchoolAttendance";
            Text = Strings.SundaySchoolAttendance_Form_Text;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(900, 720);
            Font = new Font("Segoe UI", 12F);

            // Put names each control, sets its text and bounds, adds it to the form and returns
            // it, so a property such as DropDownStyle or a Click handler can be set on the same
            // line.
            FormSundaySchoolClass.Put(this, new Label { Font = new Font("Segoe UI Semibold", 16F) }, "LabelPageTitle", Strings.SundaySchoolAttendance_LabelPageTitle_Text, 20, 10, 600, 36);
            FormSundaySchoolClass.Put(this, new Label { TextAlign = ContentAlignment.MiddleRight }, "LabelBrand", Strings.SundaySchoolAttendance_LabelBrand_Text, 680, 10, 200, 36);
            FormSundaySchoolClass.Put(this, new Label(), "LabelClass", Strings.SundaySchoolAttendance_LabelClass_Text, 20, 58, 85, 28);
            FormSundaySchoolClass.Put(this, ComboBoxClass, "ComboBoxClass", string.Empty, 110, 54, 300, 32).DropDownStyle = ComboBoxStyle.DropDownList;
            FormSundaySchoolClass.Put(this, new Label(), "LabelSunday", Strings.SundaySchoolAttendance_LabelSunday_Text, 430, 58, 95, 28);
            FormSundaySchoolClass.Put(this, DateTimePickerSunday, "DateTimePickerSunday", string.Empty, 530, 54, 200, 32).Format = DateTimePickerFormat.Short;
            // The date starts on today when today is Sunday, otherwise the most recent Sunday.
            DateTimePickerSunday.Value = WorshipServiceHeadcountRules.PreviousSunday(DateTime.Today);
            // The panel flows top-down without wrapping and scrolls, so a long roll stays a single
            // column.
            FormSundaySchoolClass.Put(this, PanelRoll, "PanelRoll", string.Empty, 20, 100, 860, 470);
            PanelRoll.AutoScroll = true;
            PanelRoll.FlowDirection = FlowDirection.TopDown;
            PanelRoll.WrapContents = false;
            PanelRoll.BorderStyle = BorderStyle.FixedSingle;

            FormSundaySchoolClass.Put(this, new Button(), "ButtonSaveAttendance", Strings.SundaySchoolAttendance_ButtonSaveAttendance_Text, 20, 585, 200, 44).Click += (_, _) => Save();
            FormSundaySchoolClass.Put(this, new Button(), "ButtonAddVisitor", Strings.SundaySchoolAttendance_ButtonAddVisitor_Text, 230, 585, 200, 44).Click += (_, _) => AddVisitor();
            FormSundaySchoolClass.Put(this, new Button(), "ButtonPrintRoll", Strings.SundaySchoolAttendance_ButtonPrintRoll_Text, 440, 585, 200, 44).Click += (_, _) => PrintRoll(false);
            FormSundaySchoolClass.Put(this, new Button(), "ButtonBlankRoll", Strings.SundaySchoolAttendance_ButtonBlankRoll_Text, 650, 585, 200, 44).Click += (_, _) => PrintRoll(true);
            FormSundaySchoolClass.Put(this, new Button(), "ButtonShowVirtualKeyboard", Strings.SundaySchoolAttendance_ButtonShowVirtualKeyboard_Text, 20, 655, 260, 44).Click += (_, _) => KioskOnScreenKeyboard.ShowAppKeyboard(this);
            Button help = FormSundaySchoolClass.Put(this, new Button(), "ButtonAttendanceHelp", Strings.SundaySchoolAttendance_ButtonAttendanceHelp_Text, 630, 655, 120, 44);
            help.AccessibleName = Strings.SundaySchoolAttendance_ButtonAttendanceHelp_AccessibleName;
            help.Click += (_, _) =>
            {
                // The help form is disposed when this handler returns, after the owned dialog has
                // been shown.
                using var form = new HelpForms.FormSundaySchoolHelp(HelpForms.FormSundaySchoolHelp.AttendanceHelpText);
                OwnedDialog.Show(this, form);
            };
            FormSundaySchoolClass.Put(this, new Button(), "ButtonAttendanceClose", Strings.SundaySchoolAttendance_ButtonAttendanceClose_Text, 760, 655, 120, 44).Click += (_, _) => Close();

            // The active classes, and the given one even when it is not active.
            foreach (SundaySchoolClassesDatabase.SundaySchoolClass item in new SundaySchoolClassesDatabase().GetAllSundaySchoolClasses())
            {
                // Inactive classes are skipped unless it is the class the form was opened for.
                if (!item.IsActive && item.ID != classId) continue;
                int index = ComboBoxClass.Items.Add(item);
                if (item.ID == classId) ComboBoxClass.SelectedIndex = index;
            }
            // When classId matches no listed class, the first class is chosen; with no classes at
            // all nothing is selected and ClassId reads 0.
            if (ComboBoxClass.SelectedIndex < 0 && ComboBoxClass.Items.Count > 0) ComboBoxClass.SelectedIndex = 0;
            // Another class or date loads that roll.
            ComboBoxClass.SelectedIndexChanged += (_, _) => LoadRoll(false);
            DateTimePickerSunday.ValueChanged += (_, _) => LoadRoll(false);
            // The handlers were attached only after the class and date were set above, so those
            // settings raise no load of their own; this single call loads the first roll.
            LoadRoll(false);
        }

        /// <summary>
        /// 0 when no class is selected.
        /// </summary>
        private int ClassId => ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current ? current.ID : 0;

        /// <summary>
        /// .Date drops any time of day the picker value carries, so every read and save of the roll
        /// uses the start of the chosen day.
        /// </summary>
        private DateTime Sunday => DateTimePickerSunday.Value.Date;

        /// <summary>
        /// Members, then this Sunday's visitors, with the saved marks; on a Sunday not saved yet
        /// everyone starts Absent. With keepMarks the marks shown for people already listed stay.
        /// </summary>
        private void LoadRoll(bool keepMarks)
        {
            // Saved marks for this class and Sunday go in first, keyed by person id; a person with
            // no saved mark has no entry at all.
            var marks = new Dictionary<int, bool>();
            foreach (SundaySchoolAttendancePick saved in PrineZoDatabase.Instance.ListSundaySchoolAttendance(ClassId, Sunday)) marks[saved.PersonId] = saved.Present;
            if (keepMarks)
            {
                // The rows on screen then overwrite the saved marks by PersonId, so an unsaved
                // change wins: saved Present for person 7 with the row for 7 now unchecked gives
                // false.
                foreach (SundaySchoolAttendanceRollRow row in PanelRoll.Controls) marks[row.PersonId] = row.Present;
            }
            while (PanelRoll.Controls.Count > 0) PanelRoll.Controls[0].Dispose();
            // The panel was emptied just above, since disposing a control also removes it from its
            // parent; members are added first, each looked up among the class's active members.
            foreach (SundaySchoolMemberPick member in PrineZoDatabase.Instance.ListActiveSundaySchoolMembers(ClassId)) AddRow(member, marks, false);
            // Visitors come after the members, read for this class and this Sunday only.
            foreach (SundaySchoolMemberPick visitor in PrineZoDatabase.Instance.ListSundaySchoolSessionVisitors(ClassId, Sunday)) AddRow(visitor, marks, true);
        }

        private void AddRow(SundaySchoolMemberPick person, Dictionary<int, bool> marks, bool visitor)
        {
            var row = new SundaySchoolAttendanceRollRow();
            // A person with no entry in marks starts Absent; the row receives both the plain name
            // and the captioned name.
            row.Bind(person.PersonId, person.ToString(), Caption(person.ToString(), visitor), marks.TryGetValue(person.PersonId, out bool present) && present, visitor);
            PanelRoll.Controls.Add(row);
        }

        /// <summary>
        /// A visitor named X is shown as "X (Visitor)"; PrintRoll applies this again to the row's
        /// name for the printout.
        /// </summary>
        private static string Caption(string name, bool visitor) => visitor ? name + " (Visitor)" : name;

        private void Save()
        {
            // One entry per row in panel order, so every member and visitor on screen is sent,
            // Present or not.
            var marks = new List<SundaySchoolAttendancePick>();
            foreach (SundaySchoolAttendanceRollRow row in PanelRoll.Controls)
            {
                marks.Add(new SundaySchoolAttendancePick { PersonId = row.PersonId, Present = row.Present, IsVisitor = row.IsVisitor });
            }
            // The confirmation appears only when the database reports success; otherwise nothing
            // is shown from here.
            if (PrineZoDatabase.Instance.SaveSundaySchoolAttendance(ClassId, Sunday, marks))
            {
                // The date is written with the full month name, the day without a leading zero and
                // a four-digit year, in the current culture.
                PrineZoMain.Instance.PromptForResponse(Text, "Attendance saved for " + Sunday.ToString("MMMM d, yyyy") + ".", "Continue", false, "", "", false, "", false);
            }
        }

        /// <summary>A visitor is marked present for this Sunday only; the marks not saved yet stay.</summary>
        private void AddVisitor()
        {
            // With no class chosen, ClassId is 0 and no visitor dialog opens.
            if (ClassId <= 0) return;
            using (var form = new FormSundaySchoolVisitor(ClassId, Sunday))
            {
                OwnedDialog.Show(this, form);
            }
            // Reloading with keepMarks reads the visitor list again for this class and Sunday
            // while keeping the marks already made on screen.
            LoadRoll(true);
        }

        private void PrintRoll(bool blank)
        {
            // Nothing prints when no class is selected.
            if (!(ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass current)) return;
            var rows = new List<SundaySchoolReportLine>();
            foreach (SundaySchoolAttendanceRollRow row in PanelRoll.Controls)
            {
                // A blank roll lists the enrolled members only.
                if (!blank || !row.IsVisitor) rows.Add(new SundaySchoolReportLine { Name = Caption(row.PersonName, row.IsVisitor), Present = row.Present });
            }
            // The document takes the class's location and teachers from the two helpers below,
            // which the printed roster also uses; Blank is passed through with the rows.
            byte[] pdf = SundaySchoolReports.BuildRollPdf(new SundaySchoolRollDocument
            {
                ClassName = current.ClassName,
                Location = LocationOf(current),
                SessionDate = Sunday,
                Teachers = TeacherLines(current.ID),
                Rows = rows,
                Blank = blank
            });
            // The offered file name depends on whether the roll is blank or marked.
            SundaySchoolPrint.Offer(this, pdf, "Sunday School Roll", blank ? "SundaySchoolBlankRoll.pdf" : "SundaySchoolRoll.pdf");
        }

        /// <summary>Building and room, as the roster and roll print them.</summary>
        internal static string LocationOf(SundaySchoolClassesDatabase.SundaySchoolClass current) =>
            ((current.BuildingName ?? string.Empty).Trim() + " " + (current.RoomNumber ?? string.Empty).Trim()).Trim();

        /// <summary>The class's teachers with their role (Lead or Assistant) and phone.</summary>
        internal static List<SundaySchoolReportLine> TeacherLines(int classId) =>
            PrineZoDatabase.Instance.ListSundaySchoolTeachers(classId).ConvertAll(teacher => new SundaySchoolReportLine
            {
                Name = SundaySchoolNames.PersonLabel(teacher.FirstName, teacher.LastName, string.Empty),
                Detail = teacher.Role,
                Phone = teacher.CellPhone
            });
    }
}
