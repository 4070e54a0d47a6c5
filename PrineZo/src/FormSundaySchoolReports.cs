/*
 * Runs three Sunday School reports, lists their rows, prints them as a PDF and enrolls people
 * found on the not-enrolled list. The Show, Print and Enroll handlers each pass the access check,
 * then go through LoadReport. LoadReport reads the report, class and filter controls, clears the
 * four row lists, refills one or two of them from PrineZoDatabase, and mirrors them into the list
 * box as ReportRow items. Print reloads first and hands those same lists to the PDF builders, so
 * the list box and the PDF are drawn from one load. The class list is filled only by the class-id
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Sunday School attendance reports: attendance over a date range, who missed a set number of
    /// recent Sundays, and people in the family list who are not enrolled in any active class. Each
    /// one lists what it would print, can enroll someone found on the not-enrolled list, and builds
    /// a PDF you can save or print from.
    /// </summary>
    public partial class FormSundaySchoolReports : Form
    {
        /// <summary>
        /// These strings are both the combo box items and the keys LoadReport, Print and Enroll
        /// compare against; any selection that is not a string falls back to the range report.
        /// </summary>
        private const string RangeReport = "Attendance range";
        private const string AbsenteeReport = "Absentees";
        private const string NotEnrolledReport = "Not enrolled";

        /// <summary>
        /// Row lists shared between LoadReport and the PDF documents in Print; each load clears all
        /// four, so only the current report's lists hold rows.
        /// </summary>
        private readonly List<SundaySchoolRangePerson> _people = new();
        private readonly List<SundaySchoolRangeSession> _sessions = new();
        private readonly List<SundaySchoolAbsentee> _absentees = new();
        private readonly List<SundaySchoolNotEnrolled> _notEnrolled = new();

        /// <summary>
        /// With only this constructor the class combo stays empty, its SelectedItem is null, and
        /// every report runs for class id 0 (all classes).
        /// </summary>
        public FormSundaySchoolReports()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            ComboBoxReport.Items.Add(RangeReport);
            ComboBoxReport.Items.Add(AbsenteeReport);
            ComboBoxReport.Items.Add(NotEnrolledReport);
            ComboBoxReport.SelectedIndex = 0;
            // The default range starts 84 days (12 weeks) before today and ends today.
            DateTimePickerStart.Value = DateTime.Today.AddDays(-84);
            DateTimePickerEnd.Value = DateTime.Today;
        }

        /// <summary>
        /// this() runs first, so the report choice and dates are set before the classes are loaded.
        /// </summary>
        public FormSundaySchoolReports(int classId)
            : this()
        {
            PopulateClasses(classId);
        }

        /// <summary>"All classes" first, then the active classes, plus the given class even when it is not active.</summary>
        private void PopulateClasses(int classId)
        {
            ComboBoxClass.Items.Clear();
            // The placeholder is a plain string, not a class, so SelectedClassId reads it as 0.
            ComboBoxClass.Items.Add("(All classes)");
            foreach (SundaySchoolClassesDatabase.SundaySchoolClass item in PrineZoDatabase.Instance.ReturnAllSundaySchoolClasses())
            {
                // The requested class is kept even when inactive so that it can still be
                // preselected.
                if (item.IsActive || item.ID == classId)
                    ComboBoxClass.Items.Add(item);
            }

            for (int i = 0; i < ComboBoxClass.Items.Count; i++)
            {
                if (ComboBoxClass.Items[i] is SundaySchoolClassesDatabase.SundaySchoolClass cls && cls.ID == classId)
                {
                    ComboBoxClass.SelectedIndex = i;
                    return;
                }
            }

            // Reached when classId is 0 or matches no listed class.
            ComboBoxClass.SelectedIndex = 0; // "All classes"
        }

        /// <summary>The picked class id, or 0 for all classes.</summary>
        private int SelectedClassId()
        {
            // A class whose ID is 0 or less is treated the same as all classes.
            if (ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass cls && cls.ID > 0)
                return cls.ID;
            return 0;
        }

        /// <summary>Shows the chosen report in the list after the Sunday School access check.</summary>
        private void ButtonShowReport_Click(object sender, EventArgs e)
        {
            if (!Security.UserContext.RequireAccess("SundaySchool"))
                return;

            LoadReport(true);
        }

        /// <summary>
        /// announceEmpty controls only the closing "no rows" prompt; Print passes false, Enroll's
        /// reload uses the default true.
        /// </summary>
        private void LoadReport(bool announceEmpty = true)
        {
            ListBoxResults.Items.Clear();
            _people.Clear();
            _sessions.Clear();
            _absentees.Clear();
            _notEnrolled.Clear();

            // Class id 0 means all classes for the absentee and range queries; the not-enrolled
            // query does not take a class id.
            string report = ComboBoxReport.SelectedItem as string ?? RangeReport;
            int classId = SelectedClassId();

            if (report == AbsenteeReport)
            {
                // The spinners hold whole numbers from 1 to 20 (defaults 3 and 4), so the int
                // casts keep their full value.
                int absentAtLeast = (int)NumericUpDownAbsent.Value;
                int ofLastSundays = (int)NumericUpDownSundays.Value;
                _absentees.AddRange(PrineZoDatabase.Instance.ListSundaySchoolAbsentees(classId, absentAtLeast, ofLastSundays));

                foreach (SundaySchoolAbsentee absentee in _absentees)
                {
                    ListBoxResults.Items.Add(new ReportRow
                    {
                        PersonId = absentee.PersonId,
                        Text = absentee.Name + "    " + absentee.ClassName + "    Absent " + absentee.AbsentCount + " of " + absentee.SundayCount +
                        "    " + absentee.Phone + "    " + absentee.Email
                    });
                }
            }
            else if (report == NotEnrolledReport)
            {
                int? ageMin = null;
                int? ageMax = null;
                // Ages come from the class only when the toggle is on and a real class is picked;
                // with "(All classes)" both bounds stay null.
                if (CheckBoxAgeRange.Checked && ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass cls)
                {
                    ageMin = cls.AgeMin;
                    ageMax = cls.AgeMax;
                }

                _notEnrolled.AddRange(PrineZoDatabase.Instance.ListPeopleNotEnrolledInSundaySchool(ageMin, ageMax));

                foreach (SundaySchoolNotEnrolled person in _notEnrolled)
                {
                    // For AgeText "7" this gives "age 7    " before the phone; a blank AgeText
                    // adds nothing.
                    string age = string.IsNullOrWhiteSpace(person.AgeText) ? string.Empty : "age " + person.AgeText + "    ";
                    ListBoxResults.Items.Add(new ReportRow
                    {
                        PersonId = person.PersonId,
                        Text = person.Name + "    " + person.FamilyName + "    " + age + person.Phone + "    " + person.Email
                    });
                }
            }
            else
            {
                // The call fills the two lists passed in; .Date drops the pickers' time of day.
                PrineZoDatabase.Instance.LoadSundaySchoolRangeReport(classId, DateTimePickerStart.Value.Date, DateTimePickerEnd.Value.Date, _people, _sessions);

                foreach (SundaySchoolRangePerson person in _people)
                {
                    ListBoxResults.Items.Add(new ReportRow
                    {
                        PersonId = person.PersonId,
                        Text = person.Name + "    Present " + person.PresentCount + " of " + person.SessionCount + " (" + person.Percent + "%)"
                    });
                }

                // Session rows follow the person rows and carry PersonId 0, so Enroll rejects them
                // as "Select a person."
                foreach (SundaySchoolRangeSession session in _sessions)
                {
                    ListBoxResults.Items.Add(new ReportRow
                    {
                        PersonId = 0,
                        Text = session.SessionDate.ToString("yyyy-MM-dd") + "    " + session.ClassName + "    Present " + session.PresentCount + " of " + session.HeadCount
                    });
                }
            }

            if (announceEmpty && ListBoxResults.Items.Count == 0)
                PrineZoMain.Instance.PromptForResponse("Sunday School report", "No rows for that report.", "Continue", false, "", "", false, "", false);
        }

        /// <summary>
        /// Reloads the chosen report and builds its PDF, then offers it to save or print.
        /// </summary>
        private void ButtonPrintReport_Click(object sender, EventArgs e)
        {
            if (!Security.UserContext.RequireAccess("SundaySchool"))
                return;

            // Reloading makes the PDF match the current filters rather than whatever Show last
            // loaded; the empty prompt is suppressed, so an empty report still goes to the
            // builder.
            LoadReport(false);

            string report = ComboBoxReport.SelectedItem as string ?? RangeReport;
            // The PDF title uses the class's ToString, or "All classes" when the placeholder or
            // nothing is selected.
            string className = ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass cls ? cls.ToString() : "All classes";

            // Any exception from building or offering the PDF is logged and reported in a prompt,
            // and the form stays open.
            try
            {
                if (report == AbsenteeReport)
                {
                    byte[] pdf = SundaySchoolReports.BuildAbsenteePdf(new SundaySchoolAbsenteeDocument
                    {
                        ClassName = className,
                        AbsentAtLeast = (int)NumericUpDownAbsent.Value,
                        OfLastSundays = (int)NumericUpDownSundays.Value,
                        Rows = _absentees,
                    });
                    SundaySchoolPrint.Offer(this, pdf, "Sunday School Absentees", "SundaySchoolAbsentees.pdf");
                }
                else if (report == NotEnrolledReport)
                {
                    byte[] pdf = SundaySchoolReports.BuildNotEnrolledPdf(new SundaySchoolNotEnrolledDocument
                    {
                        ClassName = className,
                        Rows = _notEnrolled,
                    });
                    SundaySchoolPrint.Offer(this, pdf, "Sunday School Not Enrolled", "SundaySchoolNotEnrolled.pdf");
                }
                else
                {
                    byte[] pdf = SundaySchoolReports.BuildRangePdf(new SundaySchoolRangeDocument
                    {
                        ClassName = className,
                        Start = DateTimePickerStart.Value.Date,
                        End = DateTimePickerEnd.Value.Date,
                        People = _people,
                        Sessions = _sessions,
                    });
                    SundaySchoolPrint.Offer(this, pdf, "Sunday School Attendance", "SundaySchoolAttendanceRange.pdf");
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to build Sunday School report PDF", exception);
                PrineZoMain.Instance.PromptForResponse("Sunday School report", "The report PDF could not be created.", "Continue", false, "", "", false, "", false);
            }
        }

        /// <summary>
        /// Enroll the selected person from the not-enrolled report into the picked class, then
        /// reload the report.
        /// </summary>
        private void ButtonEnroll_Click(object sender, EventArgs e)
        {
            if (!Security.UserContext.RequireAccess("SundaySchool"))
                return;

            // Checks run in order: report type, then a real class, then a person row; each failure
            // prompts and stops.
            if (ComboBoxReport.SelectedItem as string != NotEnrolledReport)
            {
                PrineZoMain.Instance.PromptForResponse("Enroll", "Choose the Not enrolled report, then select a person.", "Continue", false, "", "", false, "", false);
                return;
            }

            if (!(ComboBoxClass.SelectedItem is SundaySchoolClassesDatabase.SundaySchoolClass cls) || cls.ID <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Enroll", "Choose one class. All classes cannot be used for enroll.", "Continue", false, "", "", false, "", false);
                return;
            }

            // PersonId 0 marks session rows, so only person rows can be enrolled.
            if (!(ListBoxResults.SelectedItem is ReportRow row) || row.PersonId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Enroll", "Select a person.", "Continue", false, "", "", false, "", false);
                return;
            }

            // The report reloads only when the database call returns true; after the last listed
            // person is enrolled, the reload shows the "no rows" prompt.
            if (PrineZoDatabase.Instance.EnrollSundaySchoolPerson(cls.ID, row.PersonId))
                LoadReport();
        }

        private void ButtonShowVirtualKeyboard_Click(object sender, EventArgs e)
        {
            KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }

        private void ButtonReportsHelp_Click(object sender, EventArgs e)
        {
            // The help text describes the 3 of 4 default and the not-enrolled age filter; keep it
            // in step with the designer defaults and LoadReport.
            using var help = new HelpForms.FormSundaySchoolHelp(
                "Sunday School reports\r\n\r\n" +
                "Attendance range: choose a class or all classes, and a from and to date. Show lists each person with present count, sessions, and percent, then each session's present count and head count. Print uses the same numbers.\r\n\r\n" +
                "Absentees: members absent the number you set, out of the last number of Sundays that class actually met. The default is 3 of 4. The list shows phone and email. Print uses the same list.\r\n\r\n" +
                "Not enrolled: people in families who are not actively enrolled in any class. Check \"Only people in this class's age range\" to use that class's youngest and oldest age. People with no birth date stay on the list. Choose one class, select a person, and Enroll in this class. All classes cannot be used for enroll.");
            OwnedDialog.Show(this, help);
        }

        private void ButtonReportsClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>The selected row of the show box; the text is a summary line, so we keep the person id alongside.</summary>
        private sealed class ReportRow
        {
            /// <summary>
            /// The person id kept next to the display text; 0 when the row is not a person.
            /// </summary>
            public int PersonId { get; init; }

            public string Text { get; init; } = string.Empty;

            /// <summary>
            /// The list box displays each item through ToString, so Text is exactly what the user
            /// sees; a null Text shows as empty.
            /// </summary>
            public override string ToString() => Text ?? string.Empty;
        }
    }
}
