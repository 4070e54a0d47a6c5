/*
 * Shows one text report at a time for an event chosen by id. Each button hands ShowText a builder.
 * ShowText reloads the event from the database on every click and, if the event exists, passes it
 * to the builder, which fetches its own registrations, attendance counts or assignments by the
 * same id. Two buttons sit on the bottom bar and three across the top of the body, all writing to
 * one read-only text box. Sample mode fills the box with prebuilt reports and makes every button
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // The reports screen. Every button builds its report text through
    // VbsRules for the chosen event.
    public class FormVbsReports : Form
    {
        /// <summary>
        /// Only the id is kept; the event itself is fetched again on each click.
        /// </summary>
        private readonly int _eventId;
        private bool _sample;
        private readonly TextBox _report = new TextBox();

        public FormVbsReports(int eventId)
        {
            LorleVelToolTips.Set(_report, "VbsReports_TextReport_ToolTip", false);
            LorleVelToolTips.Attach(this);
            _eventId = eventId;
            Panel body;
            RockBottomBar bar;
            RockPillButton help, close;
            VbsFormChrome.Build(this, "VbsRep_Form_Text", "VbsRep_Form_Text",
                out body, out bar, out help, out close);
            help.Click += (s, e) => HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsRep_Form_Text"),
                Strings.Get("VbsRep_Help"), "Monthly calendar", null, null);
            close.Click += (s, e) => Close();
            Add(bar, "ButtonShowRegistrations", "VbsRep_ShowRegistrations", 16,
                () => ShowText(ev => VbsRules.RegistrationsReport(ev.Name,
                    PrineZoDatabase.Instance.ListVbsRegistrations(_eventId))));
            Add(bar, "ButtonShowFees", "VbsRep_ShowFees", 250,
                () => ShowText(ev => VbsRules.FeesReport(ev.Name,
                    PrineZoDatabase.Instance.ListVbsRegistrations(_eventId))));
            Add(body, "ButtonShowAttendance", "VbsRep_ShowAttendance", 24, 16,
                () => ShowText(ev => VbsRules.AttendanceReport(
                    PrineZoDatabase.Instance.VbsAttendanceCounts(_eventId))));
            Add(body, "ButtonShowHours", "VbsRep_ShowHours", 280, 16,
                () => ShowText(ev => VbsRules.VolunteerHoursReport(ev,
                    PrineZoDatabase.Instance.ListVbsAssignments(_eventId))));
            Add(body, "ButtonShowVisitors", "VbsRep_ShowVisitors", 536, 16,
                () => ShowText(ev => VbsRules.VisitorFollowUpReport(
                    PrineZoDatabase.Instance.ListVbsRegistrations(_eventId))));
            _report.Name = "TextReport";
            _report.Font = new Font("Segoe UI", 12F);
            _report.Multiline = true;
            _report.ReadOnly = true;
            _report.ScrollBars = ScrollBars.Vertical;
            _report.Location = new Point(24, 80);
            _report.Size = new Size(1032, 500);
            body.Controls.Add(_report);
            VbsFormChrome.Finish(this);
        }

        public static void Open(IWin32Window owner, int eventId)
        {
            // Shows the form modally in front of the owner and disposes it when the dialog closes.
            using (FormVbsReports form = new FormVbsReports(eventId)) { OwnedDialog.ShowDialogInFront(owner, form); }
        }

        public static void ShowSample(Form owner)
        {
            // This id is never queried, because _sample stops ShowText before any database read.
            FormVbsReports frm = new FormVbsReports(4);
            frm._sample = true;
            VbsEventDraft ev = FormVbs.SampleEvent();
            List<VbsRegistrationDraft> regs = new List<VbsRegistrationDraft>
                { FormVbsRegistration.SampleRegistration() };
            // The sample family is flagged as new before both reports are built from it.
            regs[0].NewFamily = true;
            frm._report.Text = VbsRules.VisitorFollowUpReport(regs) + "\r\n\r\n"
                + VbsRules.RegistrationsReport(ev.Name, regs);
            ScreenshotSampleWindow.Show(frm, owner);
        }

        private void ShowText(Func<VbsEventDraft, string> build)
        {
            // In sample mode the preset text stays on screen.
            if (_sample) { return; }
            VbsEventDraft ev = PrineZoDatabase.Instance.GetVbsEvent(_eventId);
            // A missing event stops here, so a builder never receives null, including builders
            // that ignore the event argument.
            if (ev == null) { VbsFormChrome.Tell(this, Strings.Get("Vbs_ChooseEvent")); return; }
            _report.Text = build(ev);
        }

        /// <summary>
        /// Overload for the bottom bar: fixes the vertical position at 12.
        /// </summary>
        private void Add(Control parent, string name, string key, int x, Action click)
        {
            Add(parent, name, key, x, 12, click);
        }

        private static void Add(Control parent, string name, string key, int x, int y, Action click)
        {
            // Every report button is 220 wide and runs its action on click.
            RockPillButton button = VbsFormChrome.Pill(name, Strings.Get(key), x, y, 220);
            button.Click += (s, e) => click();
            parent.Controls.Add(button);
        }
    }
}
