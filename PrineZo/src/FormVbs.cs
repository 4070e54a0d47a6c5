/*
 * Lists VBS events and opens the forms that work on one event. The constructor builds the window
 * frame through VbsFormChrome, then adds the list, a new-event button, a copy-last-year button and
 * five body buttons. Each body button passes the selected row's EventId through OpenSelected and
 * reloads the list afterwards. ShowRows keeps the list box items in the same order as _rows, which
 * lets a selected index pick a row directly. In sample mode, ShowSample supplies one in-memory
 * event, nothing is loaded from the database and every action returns without opening anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// One place for VBS events. Registrations, volunteers, schedule,
    /// check-in and reports all start from the chosen event.
    /// </summary>
    public class FormVbs : Form
    {
        readonly ListBox _events = new ListBox();
        readonly Label _empty = new Label();
        /// <summary>
        /// Screenshot mode. It stops database loading and turns every button action into a no-op.
        /// </summary>
        bool _sample;
        /// <summary>
        /// Kept index-aligned with _events.Items by ShowRows.
        /// </summary>
        List<VbsEventDraft> _rows = new List<VbsEventDraft>();

        public FormVbs()
        {
            LorleVelToolTips.Set(_events, "Vbs_ListEvents_ToolTip", false);
            LorleVelToolTips.Attach(this);
            Panel body; RockBottomBar bar; RockPillButton help, close;
            // Build creates the body panel, the bottom bar and the help and close buttons used
            // below.
            VbsFormChrome.Build(this, "Vbs_Form_Text", "Vbs_Title", out body, out bar, out help, out close);
            help.Click += (_, __) => ShowHelp();
            close.Click += (_, __) => Close();
            _events.Name = "ListEvents"; _events.Font = new Font("Segoe UI", 14F);
            _events.Location = new Point(24, 112); _events.Size = new Size(1032, 460);
            _empty.Name = "LabelEmpty"; _empty.Font = new Font("Segoe UI", 14F);
            _empty.Location = new Point(24, 76); _empty.Size = new Size(1032, 32);
            _empty.Text = Strings.Get("Vbs_NoEvents");
            body.Controls.Add(_events); body.Controls.Add(_empty);

            RockPillButton n = VbsFormChrome.Pill("ButtonNewEvent", Strings.Get("Vbs_ButtonNew"), 16, 12, 180);
            n.Click += (_, __) => OpenEvent(null);
            RockPillButton copy = VbsFormChrome.Pill("ButtonCopyLastYear", Strings.Get("Vbs_ButtonCopy"), 208, 12, 280);
            copy.Click += (_, __) => CopyLastYear();
            bar.Controls.Add(n); bar.Controls.Add(copy);

            // The body buttons sit 208 pixels apart and are 196 wide, leaving a 12-pixel gap
            // between them: 24, 232, 440, 648, 856.
            AddBodyButton(body, "ButtonRegistrations", Strings.Get("Vbs_ButtonRegistrations"), 24, 16,
                () => OpenSelected(id => FormVbsRegistration.Open(this, id)));
            AddBodyButton(body, "ButtonVolunteers", Strings.Get("Vbs_ButtonVolunteers"), 232, 16,
                () => OpenSelected(id => FormVbsVolunteers.Open(this, id)));
            AddBodyButton(body, "ButtonSchedule", Strings.Get("Vbs_ButtonSchedule"), 440, 16,
                () => OpenSelected(id => FormVbsSchedule.Open(this, id)));
            AddBodyButton(body, "ButtonCheckIn", Strings.Get("Vbs_ButtonCheckIn"), 648, 16,
                () => OpenSelected(id => FormVbsCheckIn.Open(this, id)));
            AddBodyButton(body, "ButtonReports", Strings.Get("Vbs_ButtonReports"), 856, 16,
                () => OpenSelected(id => FormVbsReports.Open(this, id)));
            VbsFormChrome.Finish(this);
            // Loading waits for Shown because ShowSample sets _sample only after the constructor.
            // Loading here in the constructor would query the database even for a sample.
            Shown += (_, __) => { if (!_sample) LoadEvents(); };
        }

        public static void Open(IWin32Window owner)
        {
            // Without view access, only a message appears and no form is built.
            if (!VbsAccess.CanSee())
            {
                OwnedDialog.ShowMessage(Strings.Get("Vbs_Denied"), Strings.Get("Vbs_Form_Text"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The using block disposes the form once the modal dialog closes.
            using (FormVbs f = new FormVbs()) OwnedDialog.ShowDialogInFront(owner, f);
        }

        public static void ShowSample(Form owner)
        {
            FormVbs f = new FormVbs();
            f._sample = true;
            f._rows = new List<VbsEventDraft> { SampleEvent() };
            // Rows are shown directly, since the Shown handler skips loading in sample mode.
            f.ShowRows();
            ScreenshotSampleWindow.Show(f, owner);
        }

        void LoadEvents()
        {
            _rows = PrineZoDatabase.Instance.ListVbsEvents();
            ShowRows();
        }

        void ShowRows()
        {
            _events.Items.Clear();
            foreach (VbsEventDraft row in _rows)
                _events.Items.Add(row.StartDate.ToString("yyyy-MM-dd") + "  " + VbsKind.Label(row.Kind) + "  " + row.Name);
            _empty.Visible = _rows.Count == 0;
            // Selects the first row so the body buttons work at once. An empty list leaves the
            // index at -1, which OpenSelected rejects.
            if (_events.Items.Count > 0) _events.SelectedIndex = 0;
        }

        void OpenEvent(VbsEventDraft draft)
        {
            // A null draft means a new event, and a copied draft opens prefilled. In sample mode
            // the permission message is skipped and the method returns without opening. Otherwise
            // the list reloads after the dialog closes, however it was closed.
            if (!VbsAccess.CanManage() && !_sample)
            {
                VbsFormChrome.Tell(this, Strings.Get("Vbs_NeedManage"));
                return;
            }
            if (_sample) return;
            using (FormVbsEvent f = new FormVbsEvent(draft))
            {
                OwnedDialog.ShowDialogInFront(this, f);
                LoadEvents();
            }
        }

        void CopyLastYear()
        {
            if (_sample) return;
            if (!VbsAccess.CanManage())
            {
                VbsFormChrome.Tell(this, Strings.Get("Vbs_NeedManage"));
                return;
            }
            // The previous event is picked from the rows already loaded, relative to today's date.
            // When there is none, only a message is shown.
            VbsEventDraft previous = VbsRules.PreviousEvent(_rows, DateTime.Today);
            if (previous == null)
            {
                VbsFormChrome.Tell(this, Strings.Get("Vbs_NoLastYear"));
                return;
            }
            OpenEvent(VbsRules.CopyNextYear(previous));
        }

        void OpenSelected(Action<int> open)
        {
            if (_sample) return;
            // Also rejects an index past _rows, in case the list and the rows ever fall out of
            // step.
            if (_events.SelectedIndex < 0 || _events.SelectedIndex >= _rows.Count)
            {
                VbsFormChrome.Tell(this, Strings.Get("Vbs_ChooseEvent"));
                return;
            }
            open(_rows[_events.SelectedIndex].EventId);
            // Reloads once open returns, so the list reflects any changes the child form made.
            LoadEvents();
        }

        static void AddBodyButton(Panel body, string name, string text, int x, int y, Action click)
        {
            // Every body button shares the same fixed width of 196.
            RockPillButton b = VbsFormChrome.Pill(name, text, x, y, 196);
            b.Click += (_, __) => click();
            body.Controls.Add(b);
        }

        void ShowHelp()
        {
            FormGeneralHelp.Show(this, Strings.Get("Vbs_Form_Text"), Strings.Get("Vbs_Help"), "Monthly calendar", null, null);
        }

        /// <summary>
        /// Fixed data for ShowSample. Groups is filled by a collection initializer, which adds to
        /// the list VbsEventDraft already holds rather than assigning a new one.
        /// </summary>
        internal static VbsEventDraft SampleEvent()
        {
            return new VbsEventDraft
            {
                EventId = 4,
                Kind = "vbs",
                Name = "Vacation Bible School 2026",
                StartDate = new DateTime(2026, 6, 8),
                EndDate = new DateTime(2026, 6, 12),
                DailyStart = new TimeSpan(9, 0, 0),
                DailyEnd = new TimeSpan(12, 0, 0),
                Location = "Fellowship Hall",
                Groups =
                {
                    new VbsGroupDraft { GroupId = 1, Name = "Kindergarten", GradeOrAge = "K", Capacity = 16 },
                    new VbsGroupDraft { GroupId = 2, Name = "Grades 1–2", GradeOrAge = "1-2", Capacity = 20 }
                }
            };
        }
    }
}
