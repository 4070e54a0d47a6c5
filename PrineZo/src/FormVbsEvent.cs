/*
 * Lets a user create or edit one VBS or camp event, including its fee settings and its list of
 * groups, in a dialog that works directly on a VbsEventDraft. The constructor builds every
 * control, then FillFromDraft copies the draft into them. AddGroup and RemoveGroup change the
 * draft's Groups list at once, and ShowGroups rebuilds the list box after each change. SaveEvent
 * copies the controls back into the draft, checks the fee amounts and VbsRules, and stores the
 * event. It then tries to write one church calendar row, where a failure is only logged. Sample
 * mode shows the same form but makes Save do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // FormVbsEvent. Create or edit a VBS or camp
    // event and its groups. When the fee toggle is on, the per-child fee
    // and family max appear.
    public class FormVbsEvent : Form
    {
        /// <summary>
        /// Builds the whole dialog around the given draft, or around a new default draft when null
        /// is passed. FillFromDraft runs last, because it sets the fee toggle and relies on every
        /// control and label already existing.
        /// </summary>
        public FormVbsEvent(VbsEventDraft draft)
        {
            LorleVelToolTips.Set(_kind, "VbsEvent_ComboKind_ToolTip", false);
            LorleVelToolTips.Set(_name, "VbsEvent_TextName_ToolTip", false);
            LorleVelToolTips.Set(_start, "VbsEvent_Start_ToolTip", false);
            LorleVelToolTips.Set(_end, "VbsEvent_End_ToolTip", false);
            LorleVelToolTips.Set(_dailyStart, "VbsEvent_DailyStart_ToolTip", false);
            LorleVelToolTips.Set(_dailyEnd, "VbsEvent_DailyEnd_ToolTip", false);
            LorleVelToolTips.Set(_location, "VbsEvent_TextLocation_ToolTip", false);
            LorleVelToolTips.Set(_perChild, "VbsEvent_TextPerChild_ToolTip", false);
            LorleVelToolTips.Set(_familyMax, "VbsEvent_TextFamilyMax_ToolTip", false);
            LorleVelToolTips.Set(_groups, "VbsEvent_ListGroups_ToolTip", false);
            LorleVelToolTips.Set(_groupName, "VbsEvent_TextGroupName_ToolTip", false);
            LorleVelToolTips.Set(_grade, "VbsEvent_TextGradeOrAge_ToolTip", false);
            LorleVelToolTips.Set(_capacity, "VbsEvent_TextCapacity_ToolTip", false);
            LorleVelToolTips.Attach(this);

            // With no draft, the new event starts today and ends four days later, so a Monday
            // gives Monday to Friday, and runs 9:00 to 12:00 each day.
            _draft = draft ?? new VbsEventDraft
            {
                StartDate = DateTime.Today,
                EndDate = DateTime.Today.AddDays(4),
                DailyStart = new TimeSpan(9, 0, 0),
                DailyEnd = new TimeSpan(12, 0, 0)
            };
            Panel body; RockBottomBar bar; RockPillButton helpBtn; RockPillButton cancelBtn;
            // Build hands back the body panel, the bottom bar and the help and cancel buttons
            // through out parameters, and every later control is placed on these.
            VbsFormChrome.Build(this, "VbsEvent_Form_Text", "VbsEvent_Form_Text",
                out body, out bar, out helpBtn, out cancelBtn);
            helpBtn.Click += (_, __) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsEvent_Form_Text"), Strings.Get("VbsEvent_Help"),
                "Monthly calendar", null, null);
            cancelBtn.Click += (_, __) => Close();
            // Save is the primary pill in the bar that Build created; Cancel only closes the form
            // and writes nothing.
            RockPillButton save = VbsFormChrome.Pill("ButtonSave", Strings.Get("VbsEvent_Save"), 16, 12, 220);
            save.IsPrimary = true;
            save.Click += (_, __) => SaveEvent();
            bar.Controls.Add(save);

            // DropDownList limits the choice to the two added items, and their order matters:
            // index 0 means VBS and index 1 means camp in both FillFromDraft and SaveEvent.
            _kind.Name = "ComboKind"; _kind.DropDownStyle = ComboBoxStyle.DropDownList;
            _kind.Font = new Font("Segoe UI", 14f); _kind.Location = new Point(250, 16);
            _kind.Size = new Size(280, 36);
            _kind.Items.Add(Strings.Get("VbsEvent_KindVbs"));
            _kind.Items.Add(Strings.Get("VbsEvent_KindCamp"));
            _name.Name = "TextName";
            Place(body, "LabelKind", Strings.Get("VbsEvent_Kind"), 24, 20, 210); body.Controls.Add(_kind);
            Place(body, "LabelName", Strings.Get("VbsEvent_Name"), 560, 20, 160);
            _name.Font = new Font("Segoe UI", 14f); _name.Location = new Point(730, 16);
            _name.Size = new Size(320, 32); body.Controls.Add(_name);

            Place(body, "LabelStart", Strings.Get("VbsEvent_Start"), 24, 72, 160);
            Place(body, "LabelEnd", Strings.Get("VbsEvent_End"), 400, 72, 160);
            ConfigureDate(_start, "DateStart", 190, 68); ConfigureDate(_end, "DateEnd", 570, 68);
            body.Controls.Add(_start); body.Controls.Add(_end);
            Place(body, "LabelDailyStart", Strings.Get("VbsEvent_DailyStart"), 24, 124, 160);
            Place(body, "LabelDailyEnd", Strings.Get("VbsEvent_DailyEnd"), 400, 124, 160);
            ConfigureTime(_dailyStart, "TimeDailyStart", 190, 120); ConfigureTime(_dailyEnd, "TimeDailyEnd", 570, 120);
            body.Controls.Add(_dailyStart); body.Controls.Add(_dailyEnd);
            Place(body, "LabelLocation", Strings.Get("VbsEvent_Location"), 24, 176, 160);
            _location.Name = "TextLocation"; _location.Font = new Font("Segoe UI", 14f);
            _location.Location = new Point(190, 172); _location.Size = new Size(860, 32);
            body.Controls.Add(_location);

            // With the toggle off, a free event is saved without touching a
            // price field.
            _fee = VbsFormChrome.Toggle("ToggleChargeFee", Strings.Get("VbsEvent_Fee"), 24, 220, 420);
            // Each flip of the toggle shows or hides the per-child and family-max rows through
            // ShowFeeFields.
            _fee.CheckedChanged += (_, __) => ShowFeeFields();
            body.Controls.Add(_fee);
            _feeExplain.Name = "LabelFeeExplain"; _feeExplain.Font = new Font("Segoe UI", 12f);
            _feeExplain.Location = new Point(460, 228); _feeExplain.Size = new Size(590, 48);
            _feeExplain.Text = Strings.Get("VbsEvent_FeeExplain");
            body.Controls.Add(_feeExplain);
            // The returned caption is kept in a field so that ShowFeeFields can hide it together
            // with its text box.
            _perChildLabel = Place(body, "LabelPerChild", Strings.Get("VbsEvent_PerChild"), 24, 292, 200);
            _perChild.Name = "TextPerChild"; _perChild.Font = new Font("Segoe UI", 14f);
            _perChild.Location = new Point(230, 288); _perChild.Size = new Size(160, 32);
            body.Controls.Add(_perChild);
            _familyLabel = Place(body, "LabelFamilyMax", Strings.Get("VbsEvent_FamilyMax"), 420, 292, 220);
            _familyMax.Name = "TextFamilyMax"; _familyMax.Font = new Font("Segoe UI", 14f);
            _familyMax.Location = new Point(650, 288); _familyMax.Size = new Size(160, 32);
            body.Controls.Add(_familyMax);

            // Rows are added in the same order as _draft.Groups, so a selected index here is also
            // the group's index in the draft.
            _groups.Name = "ListGroups"; _groups.Font = new Font("Segoe UI", 14f);
            _groups.Location = new Point(24, 380); _groups.Size = new Size(500, 220);
            body.Controls.Add(_groups);
            Place(body, "LabelGroupName", Strings.Get("VbsEvent_GroupName"), 548, 348, 240);
            _groupName.Name = "TextGroupName"; _groupName.Font = new Font("Segoe UI", 14f);
            _groupName.Location = new Point(548, 380); _groupName.Size = new Size(500, 32);
            body.Controls.Add(_groupName);
            Place(body, "LabelGrade", Strings.Get("VbsEvent_GradeOrAge"), 548, 424, 230);
            _grade.Name = "TextGradeOrAge"; _grade.Font = new Font("Segoe UI", 14f);
            _grade.Location = new Point(800, 420); _grade.Size = new Size(248, 32);
            body.Controls.Add(_grade);
            Place(body, "LabelCapacity", Strings.Get("VbsEvent_Capacity"), 548, 472, 230);
            _capacity.Name = "TextCapacity"; _capacity.Font = new Font("Segoe UI", 14f);
            _capacity.Location = new Point(800, 468); _capacity.Size = new Size(120, 32);
            body.Controls.Add(_capacity);
            RockPillButton add = VbsFormChrome.Pill("ButtonAddGroup", Strings.Get("VbsEvent_AddGroup"), 548, 520, 240);
            add.Click += (_, __) => AddGroup();
            RockPillButton remove = VbsFormChrome.Pill("ButtonRemoveGroup", Strings.Get("VbsEvent_RemoveGroup"), 804, 520, 244);
            remove.Click += (_, __) => RemoveGroup();
            body.Controls.Add(add); body.Controls.Add(remove);

            // This must follow the creation of _fee and both fee labels, because FillFromDraft
            // sets the toggle and then calls ShowFeeFields.
            FillFromDraft();
            VbsFormChrome.Finish(this);
        }

        /// <summary>
        /// Opens a display copy built from FormVbs.SampleEvent; _sample is set before showing so
        /// that Save ignores clicks.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormVbsEvent form = new FormVbsEvent(FormVbs.SampleEvent());
            form._sample = true;
            form.ShowFeeFields();
            ScreenshotSampleWindow.Show(form, owner);
        }

        /// <summary>
        /// Copies the draft into the controls, replacing unset (MinValue) dates and empty fee
        /// amounts with usable defaults.
        /// </summary>
        void FillFromDraft()
        {
            // Only the exact kind "camp" selects index 1; any other value, including null, shows
            // as VBS.
            _kind.SelectedIndex = _draft.Kind == "camp" ? 1 : 0;
            _name.Text = _draft.Name;
            _start.Value = _draft.StartDate == DateTime.MinValue ? DateTime.Today : _draft.StartDate;
            // An unset end date falls back to the start value set on the line above, which gives a
            // one-day range.
            _end.Value = _draft.EndDate == DateTime.MinValue ? _start.Value : _draft.EndDate;
            // Time pickers hold full DateTime values, so the daily TimeSpan is added to today's
            // date; 9 hours becomes today at 09:00.
            _dailyStart.Value = DateTime.Today + _draft.DailyStart;
            _dailyEnd.Value = DateTime.Today + _draft.DailyEnd;
            _location.Text = _draft.Location;
            _fee.Checked = _draft.FeeEnabled;
            // Cents are shown as decimal amounts, so 2500 becomes "25.00". Zero or a negative
            // amount leaves the box blank.
            _perChild.Text = _draft.FeeCents > 0 ? (_draft.FeeCents / 100m).ToString("0.00") : string.Empty;
            _familyMax.Text = _draft.FamilyMaxCents > 0 ? (_draft.FamilyMaxCents / 100m).ToString("0.00") : string.Empty;
            // ShowFeeFields is called directly here, so visibility matches the draft without
            // relying on the toggle's change event.
            ShowGroups(); ShowFeeFields();
        }

        /// <summary>
        /// Changes only visibility. Typed amounts stay in the hidden boxes, and the explanation
        /// label is always shown.
        /// </summary>
        void ShowFeeFields()
        {
            bool on = _fee.Checked;
            // With the fee off these rows are hidden.
            _perChild.Visible = on; _familyMax.Visible = on;
            _perChildLabel.Visible = on; _familyLabel.Visible = on;
        }

        /// <summary>
        /// Adds a group only when the capacity is a positive whole number and both the name and the
        /// grade or age are non-blank; "12" passes, while "0", "-3" and "ten" are refused with a
        /// message.
        /// </summary>
        void AddGroup()
        {
            int capacity;
            if (!int.TryParse(_capacity.Text.Trim(), out capacity) || capacity <= 0
                || string.IsNullOrWhiteSpace(_groupName.Text) || string.IsNullOrWhiteSpace(_grade.Text))
            { VbsFormChrome.Tell(this, Strings.Get("VbsEvent_NeedGroup")); return; }
            // Trimmed text is stored, so " Stars " is saved as "Stars".
            _draft.Groups.Add(new VbsGroupDraft { Name = _groupName.Text.Trim(),
                GradeOrAge = _grade.Text.Trim(), Capacity = capacity });
            // The entry boxes are cleared only after a successful add, so the next group starts
            // blank.
            _groupName.Clear(); _grade.Clear(); _capacity.Clear();
            ShowGroups();
        }

        /// <summary>
        /// Does nothing, with no message, when no row is selected (index -1) or the index is past
        /// the end of the draft's list.
        /// </summary>
        void RemoveGroup()
        {
            int i = _groups.SelectedIndex;
            if (i < 0 || i >= _draft.Groups.Count) return;
            _draft.Groups.RemoveAt(i); ShowGroups();
        }

        /// <summary>
        /// Rebuilds the list from scratch. A group named Stars, for K-1, with capacity 12 appears
        /// as "Stars — K-1 — 12".
        /// </summary>
        void ShowGroups()
        {
            _groups.Items.Clear();
            foreach (VbsGroupDraft g in _draft.Groups)
                _groups.Items.Add(g.Name + " — " + g.GradeOrAge + " — " + g.Capacity);
        }

        /// <summary>
        /// Writes the controls into the draft, checks them, saves, and then links a calendar row.
        /// The draft keeps the copied values even when a later check fails.
        /// </summary>
        void SaveEvent()
        {
            if (_sample) return;
            // Index 1 is saved as "camp", and anything else is saved as "vbs".
            _draft.Kind = _kind.SelectedIndex == 1 ? "camp" : "vbs";
            _draft.Name = _name.Text.Trim();
            // Date pickers keep only their date part and time pickers keep only their time of day,
            // so the stored values cannot pick up each other's parts.
            _draft.StartDate = _start.Value.Date; _draft.EndDate = _end.Value.Date;
            _draft.DailyStart = _dailyStart.Value.TimeOfDay;
            _draft.DailyEnd = _dailyEnd.Value.TimeOfDay;
            _draft.Location = _location.Text.Trim();
            _draft.FeeEnabled = _fee.Checked;
            int cents, familyCents;
            // Both fields are read either way; their amounts are kept only
            // when the fee is on.
            if (!VbsFormChrome.TryCents(_perChild.Text, out cents) ||
                !VbsFormChrome.TryCents(_familyMax.Text, out familyCents))
            { VbsFormChrome.Tell(this, Strings.Get("VbsEvent_NeedFee")); return; }
            // With the toggle off, both amounts are stored as 0; "25.00" typed into a hidden box
            // still saves 0.
            _draft.FeeCents = _draft.FeeEnabled ? cents : 0;
            _draft.FamilyMaxCents = _draft.FeeEnabled ? familyCents : 0;
            // ValidateEvent returns a code, and an empty string means the draft passed; Problem
            // turns any code into a message.
            string problem = VbsRules.ValidateEvent(_draft);
            if (problem.Length > 0) { VbsFormChrome.Tell(this, Problem(problem)); return; }
            int id = PrineZoDatabase.Instance.SaveVbsEvent(_draft);
            // A non-positive id means the event was not stored, so no calendar row is attempted.
            if (id <= 0) { VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved")); return; }
            // One church calendar event spans the whole window, from the
            // first day's start to the last day's end.
            try
            {
                // A Monday start at 9:00 and a Friday end at 12:00 give one entry from Monday 9:00
                // to Friday 12:00.
                DateTime start = _draft.StartDate.Date + _draft.DailyStart;
                DateTime end = _draft.EndDate.Date + _draft.DailyEnd;
                // The draft's current ChurchEventId is passed in, and only a positive returned id
                // is linked back to the saved event.
                int churchEventId = EventsDatabase.Instance.SaveChurchEventDetails(
                    _draft.ChurchEventId, _draft.Name, start, end, _draft.Location, null, false, null);
                if (churchEventId > 0)
                    PrineZoDatabase.Instance.SetVbsChurchEvent(id, churchEventId);
            }
            catch (Exception ex)
            {
                // Any calendar error is only logged. The saved event stands, and the user still
                // sees the saved message.
                SimpleFileLogger.LogError("A VBS event was saved without a church calendar row.", ex);
            }
            VbsFormChrome.Tell(this, Strings.Get("Vbs_Saved"));
            // OK tells the caller that the event was stored before the form closes.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Maps a code from VbsRules to its message. Any code not listed, including unknown ones,
        /// falls back to the name message.
        /// </summary>
        static string Problem(string code)
        {
            if (code == "dates") return Strings.Get("VbsEvent_NeedDates");
            if (code == "hours") return Strings.Get("VbsEvent_NeedHours");
            if (code == "group") return Strings.Get("VbsEvent_NeedGroup");
            if (code == "fee") return Strings.Get("VbsEvent_NeedFee");
            if (code == "location") return Strings.Get("VbsEvent_NeedLocation");
            return Strings.Get("VbsEvent_NeedName");
        }

        /// <summary>
        /// Adds the caption to the body and returns it, so the caller may keep a reference.
        /// </summary>
        static Label Place(Panel body, string name, string text, int x, int y, int width)
        {
            Label label = VbsFormChrome.Caption(name, text, x, y, width);
            body.Controls.Add(label); return label;
        }

        /// <summary>
        /// The Custom format is needed for a custom date pattern to be used; PlainDateFormat.Apply
        /// receives the "M/d/yyyy" pattern.
        /// </summary>
        static void ConfigureDate(DateTimePicker picker, string name, int x, int y)
        {
            picker.Name = name; picker.Font = new Font("Segoe UI", 14f);
            picker.Format = DateTimePickerFormat.Custom; picker.Location = new Point(x, y);
            picker.Size = new Size(180, 36); PlainDateFormat.Apply(picker, "M/d/yyyy");
        }

        /// <summary>
        /// Time format with an up-down spinner shows no calendar; SaveEvent reads only TimeOfDay
        /// from these pickers.
        /// </summary>
        static void ConfigureTime(DateTimePicker picker, string name, int x, int y)
        {
            picker.Name = name; picker.Font = new Font("Segoe UI", 14f);
            picker.Format = DateTimePickerFormat.Time; picker.ShowUpDown = true;
            picker.Location = new Point(x, y); picker.Size = new Size(160, 36);
        }

        /// <summary>
        /// The draft object the form edits in place; group changes reach it before Save is pressed.
        /// </summary>
        readonly VbsEventDraft _draft;
        readonly ComboBox _kind = new ComboBox();
        readonly TextBox _name = new TextBox();
        readonly DateTimePicker _start = new DateTimePicker();
        readonly DateTimePicker _end = new DateTimePicker();
        readonly DateTimePicker _dailyStart = new DateTimePicker();
        readonly DateTimePicker _dailyEnd = new DateTimePicker();
        readonly TextBox _location = new TextBox();
        /// <summary>
        /// Assigned in the constructor by VbsFormChrome.Toggle, not by an initializer.
        /// </summary>
        readonly RockToggle _fee;
        readonly TextBox _perChild = new TextBox();
        readonly TextBox _familyMax = new TextBox();
        readonly Label _feeExplain = new Label();
        /// <summary>
        /// Both fee-row labels are replaced in the constructor by the captions Place returns.
        /// </summary>
        readonly Label _perChildLabel = new Label();
        readonly Label _familyLabel = new Label();
        readonly ListBox _groups = new ListBox();
        readonly TextBox _groupName = new TextBox();
        readonly TextBox _grade = new TextBox();
        readonly TextBox _capacity = new TextBox();
        /// <summary>
        /// Set only by ShowSample, and it makes SaveEvent return at once.
        /// </summary>
        bool _sample;
    }
}
