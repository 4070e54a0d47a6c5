/*
 * Lets staff enter a head count, visitors and a note for each class on a chosen date, and set the
 * teacher-reminder time. The constructor reads the reminder settings, clears _loading and calls
 * LoadRows. LoadRows asks the database for the classes the current person may enter and builds one
 * CountRow per class. Saving walks those rows and stops at the first one that fails validation,
 * permission or the database write; rows before it have already been saved. The rows are rebuilt
 * after a successful save and after the reports dialog closes, so prefills and the missing list
 * come from the database.
 */
using System.ComponentModel;
using System.Globalization;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Teacher counts for Sunday classes, one open row for every enabled class. Each staff
/// sign-in account sees only its own classes; one with the Sunday School feature sees all.
/// </summary>
public class FormSundaySchoolClassCount : Form
{
    /// <summary>
    /// Kept between clicks so the screenshot path can bring back the same non-modal reports window
    /// instead of opening another.
    /// </summary>
    FormSundaySchoolClassCountReports _screenshotReports;

    IContainer components;
    RockPillButton ButtonHelp;
    RockPillButton ButtonClose;
    RockPillButton ButtonSave;
    RockPillButton ButtonReports;
    RockPillButton ButtonSaveReminder;
    RockToggle ToggleRemind;
    RockBottomBar RockBottomBar;
    RockHeaderBar RockHeaderBar;
    Label LabelBrand;
    Label LabelPageTitle;
    Panel PanelBody;
    Label LabelDate;
    DateTimePicker DateTimePickerDate;
    Label LabelDayTotal;
    Label LabelMissing;
    Panel PanelRows;
    Label LabelTime;
    DateTimePicker DateTimePickerTime;

    /// <summary>
    /// Mirrors the children of PanelRows. Save reads from this list, and it is disposed and
    /// refilled on every rebuild.
    /// </summary>
    readonly List<CountRow> _rows = new List<CountRow>();
    /// <summary>
    /// Setting DateTimePickerDate.Value in the constructor fires ValueChanged. This flag stops
    /// LoadRows from running until the settings have been applied.
    /// </summary>
    bool _loading = true;

    public FormSundaySchoolClassCount()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // In the designer the method returns here, so _loading stays true and LoadRows never
        // touches the database.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
        DateTimePickerDate.Value = DateTime.Today;
        var s = SundaySchoolClassCountDatabase.Instance.ReadSettings();
        ToggleRemind.Checked = s.RemindTeachers;
        // RemindMinutes is measured from midnight, so 570 shows as 9:30.
        DateTimePickerTime.Value = DateTime.Today.AddMinutes(s.RemindMinutes);
        _loading = false;
        LoadRows();
    }

    /// <summary>Rebuilds the rows for the chosen date from the teacher's own scope.</summary>
    void LoadRows()
    {
        if (_loading) return;
        // With no signed-in user, person 0 is passed, and only the all flag can widen the list.
        int personId = UserContext.Current?.PersonId ?? 0;
        bool all = UserContext.CanAccess("SundaySchool");
        DateTime date = DateTimePickerDate.Value.Date;

        var classes = SundaySchoolClassCountDatabase.Instance.ListForEntry(date, personId, all);
        // Controls.Clear only detaches the rows, so the old rows are disposed explicitly on the
        // next line.
        PanelRows.Controls.Clear();
        foreach (var old in _rows) old.Dispose();
        _rows.Clear();
        int top = 0;
        var missing = new List<string>();
        foreach (var c in classes)
        {
            if (!c.HasSavedCount) missing.Add(c.ClassName);
            var row = new CountRow(c);
            row.Top = top;
            // Rows are at least 880 wide. With 108-high rows and an 8-pixel gap, the tops are 0,
            // 116, 232 and so on, and PanelRows scrolls when they overflow.
            row.Width = Math.Max(880, PanelRows.ClientSize.Width - 8);
            PanelRows.Controls.Add(row);
            _rows.Add(row);
            top += row.Height + 8;
        }

        // The total may be null. SlideCount turns it into the value that is formatted into the
        // label.
        int? total = SundaySchoolClassCountDatabase.Instance.DayTotal(date);
        LabelDayTotal.Text = string.Format(CultureInfo.CurrentCulture,
            Strings.Get("ClassCount_LabelDayTotal_Text"), SundaySchoolClassCountRules.SlideCount(total));
        LabelMissing.Text = missing.Count == 0
            ? Strings.Get("ClassCount_MissingNone")
            : string.Format(CultureInfo.CurrentCulture,
                Strings.Get("ClassCount_MissingSome"), string.Join(", ", missing));
    }

    void DateTimePickerDate_ValueChanged(object sender, EventArgs e) => LoadRows();

    void ButtonSave_Click(object sender, EventArgs e)
    {
        bool all = UserContext.CanAccess("SundaySchool");
        // Access is refused up front only when the user lacks the Sunday School feature and
        // teaches none of the loaded rows. A row-level check follows below.
        if (!all && !TeachesAny()) { Tell(Strings.Get("ClassCount_Denied")); return; }

        int? personId = UserContext.Current?.PersonId;
        string editedBy = EditorName();

        bool any = false;
        foreach (var row in _rows)
        {
            bool hasCount = !string.IsNullOrWhiteSpace(row.CountText);
            bool hasVisitors = !string.IsNullOrWhiteSpace(row.VisitorText);
            // A row with both the count and the visitor box blank is skipped. Its note alone is
            // never saved.
            if (!hasCount && !hasVisitors) continue;
            // Once either box has text, both boxes go through the rules, and the first bad row
            // aborts the whole save.
            if (!SundaySchoolClassCountRules.TryParse(row.CountText, out int count) ||
                !SundaySchoolClassCountRules.TryVisitors(row.VisitorText, out int visitors))
            { Tell(Strings.Get("ClassCount_Invalid")); return; }
            if (!SundaySchoolClassCountRules.TryNote(row.NoteText, out string note))
            { Tell(Strings.Get("ClassCount_NoteLong")); return; }
            // Checked per row, so a teacher without full access who edits a class they do not
            // teach is refused at that row.
            if (!SundaySchoolClassCountRules.CanEdit(row.Teaches, all))
            { Tell(Strings.Get("ClassCount_Denied")); return; }
            any = true;
            if (!SundaySchoolClassCountDatabase.Instance.Save(row.ClassId, DateTimePickerDate.Value.Date,
                    count, visitors, note, personId, editedBy, all))
            { Tell(Strings.Get("ClassCount_SaveFailed")); return; }
        }
        // Reached only when every row was blank, so nothing was written.
        if (!any) { Tell(Strings.Get("ClassCount_NoneToSave")); return; }

        LoadRows();
        Tell(Strings.Get("ClassCount_Saved"));
    }

    void ButtonSaveReminder_Click(object sender, EventArgs e)
    {
        if (!UserContext.RequireAccess("SundaySchool")) return;
        // Only the hour and minute of the picker are stored. For example, 9:30 gives 9 * 60 + 30 =
        // 570.
        int minutes = DateTimePickerTime.Value.Hour * 60 + DateTimePickerTime.Value.Minute;
        if (!SundaySchoolClassCountDatabase.Instance.SaveReminder(ToggleRemind.Checked, minutes))
        { Tell(Strings.Get("ClassCount_ReminderFailed")); return; }
        Tell(Strings.Get("ClassCount_ReminderSaved"));
    }

    void ButtonReports_Click(object sender, EventArgs e)
    {
        if (!UserContext.RequireAccess("SundaySchool")) return;
        // The dialog is modal and is disposed when the using block ends.
        using (var reports = new FormSundaySchoolClassCountReports())
        {
            PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(reports);
            OwnedDialog.ShowDialogInFront(this, reports);
            // Rebuilds the rows after the dialog closes so the form shows the current saved state.
            LoadRows();
        }
    }

    void ShowReportsForScreenshot_Click(object sender, EventArgs e)
    {
        // Reuses the open window while CapturePassLanguage.Keep accepts it. Otherwise a new one
        // replaces it.
        if (_screenshotReports is not null && CapturePassLanguage.Keep(_screenshotReports))
        {
            OwnedDialog.ShowOwnedInFront(this, _screenshotReports);
            _screenshotReports.BringToFront();
            return;
        }
        _screenshotReports = new FormSundaySchoolClassCountReports();
        CapturePassLanguage.Note(_screenshotReports);
        // Shown non-modally and on top so it stays visible over this form, which is itself
        // TopMost.
        _screenshotReports.TopMost = true;
        _screenshotReports.StartPosition = FormStartPosition.CenterParent;
        OwnedDialog.ShowOwnedInFront(this, _screenshotReports);
        _screenshotReports.BringToFront();
    }

    void ButtonHelp_Click(object sender, EventArgs e) =>
        FormGeneralHelp.Show(this, Strings.Get("ClassCount_Form_Text"), Strings.Get("ClassCount_Help"), "Class counts");

    void ButtonClose_Click(object sender, EventArgs e) => Close();

    bool TeachesAny() => _rows.Exists(r => r.Teaches);

    /// <summary>
    /// Falls back to "Staff" when there is no user or the username is blank.
    /// </summary>
    static string EditorName()
    {
        string u = UserContext.Current?.Username ?? string.Empty;
        return string.IsNullOrWhiteSpace(u) ? "Staff" : u.Trim();
    }

    void Tell(string message) =>
        OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        ButtonSave = new RockPillButton();
        ButtonReports = new RockPillButton();
        ButtonSaveReminder = new RockPillButton();
        ToggleRemind = new RockToggle();
        RockBottomBar = new RockBottomBar();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelDate = new Label();
        DateTimePickerDate = new DateTimePicker();
        LabelDayTotal = new Label();
        LabelMissing = new Label();
        PanelRows = new Panel();
        LabelTime = new Label();
        DateTimePickerTime = new DateTimePicker();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        // ButtonHelp
        ButtonHelp.FlatStyle = FlatStyle.Popup;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(672, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.CenterText = true;
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabIndex = 0;
        ButtonHelp.Text = Strings.Get("ClassCount_ButtonHelp_Text");
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        // ButtonClose
        ButtonClose.FlatStyle = FlatStyle.Popup;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsPrimary = true;
        ButtonClose.Location = new Point(808, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.CenterText = true;
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 1;
        ButtonClose.Text = Strings.Get("ClassCount_ButtonClose_Text");
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        // ButtonSave
        ButtonSave.FlatStyle = FlatStyle.Popup;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.ForeColor = RockTheme.Header;
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(16, 412);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.CenterText = true;
        ButtonSave.Size = new Size(240, 48);
        ButtonSave.TabIndex = 4;
        ButtonSave.Text = Strings.Get("ClassCount_ButtonSave_Text");
        ButtonSave.UseVisualStyleBackColor = false;
        ButtonSave.Click += ButtonSave_Click;
        // ButtonReports
        ButtonReports.FlatStyle = FlatStyle.Popup;
        ButtonReports.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonReports.ForeColor = RockTheme.Header;
        ButtonReports.IsLight = true;
        ButtonReports.Location = new Point(272, 412);
        ButtonReports.Name = "ButtonReports";
        ButtonReports.CenterText = true;
        ButtonReports.Size = new Size(280, 48);
        ButtonReports.TabIndex = 5;
        ButtonReports.Text = Strings.Get("ClassCount_ButtonReports_Text");
        ButtonReports.UseVisualStyleBackColor = false;
        ButtonReports.Click += ButtonReports_Click;
        // ButtonSaveReminder
        ButtonSaveReminder.FlatStyle = FlatStyle.Popup;
        ButtonSaveReminder.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSaveReminder.ForeColor = RockTheme.Header;
        ButtonSaveReminder.IsLight = true;
        ButtonSaveReminder.Location = new Point(460, 524);
        ButtonSaveReminder.Name = "ButtonSaveReminder";
        ButtonSaveReminder.CenterText = true;
        ButtonSaveReminder.Size = new Size(220, 48);
        ButtonSaveReminder.TabIndex = 8;
        ButtonSaveReminder.Text = Strings.Get("ClassCount_ButtonSaveReminder_Text");
        ButtonSaveReminder.UseVisualStyleBackColor = false;
        ButtonSaveReminder.Click += ButtonSaveReminder_Click;
        // ToggleRemind
        ToggleRemind.Appearance = Appearance.Normal;
        ToggleRemind.AutoSize = false;
        ToggleRemind.FlatStyle = FlatStyle.Flat;
        ToggleRemind.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        ToggleRemind.ForeColor = RockTheme.Label;
        ToggleRemind.Location = new Point(16, 476);
        ToggleRemind.Name = "ToggleRemind";
        ToggleRemind.Size = new Size(720, 48);
        ToggleRemind.TabIndex = 6;
        ToggleRemind.Text = Strings.Get("ClassCount_ToggleRemind_Text");
        ToggleRemind.UseVisualStyleBackColor = false;
        // RockBottomBar
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 708);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(980, 72);
        RockBottomBar.TabIndex = 1;
        // RockHeaderBar
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(980, 64);
        RockHeaderBar.TabIndex = 0;
        // LabelBrand
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Get("ClassCount_LabelBrand_Text");
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // LabelPageTitle
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(700, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Get("ClassCount_LabelPageTitle_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        // PanelBody
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelDate);
        PanelBody.Controls.Add(DateTimePickerDate);
        PanelBody.Controls.Add(LabelDayTotal);
        PanelBody.Controls.Add(LabelMissing);
        PanelBody.Controls.Add(PanelRows);
        PanelBody.Controls.Add(ButtonSave);
        PanelBody.Controls.Add(ButtonReports);
        PanelBody.Controls.Add(ToggleRemind);
        PanelBody.Controls.Add(LabelTime);
        PanelBody.Controls.Add(DateTimePickerTime);
        PanelBody.Controls.Add(ButtonSaveReminder);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(980, 644);
        PanelBody.TabIndex = 2;
        // LabelDate
        LabelDate.Font = new Font("Segoe UI", 14F);
        LabelDate.ForeColor = RockTheme.Label;
        LabelDate.Location = new Point(16, 12);
        LabelDate.Name = "LabelDate";
        LabelDate.Size = new Size(200, 28);
        LabelDate.TabIndex = 0;
        LabelDate.Text = Strings.Get("ClassCount_LabelDate_Text");
        // DateTimePickerDate
        DateTimePickerDate.Font = new Font("Segoe UI", 14F);
        DateTimePickerDate.Format = DateTimePickerFormat.Short;
        DateTimePickerDate.Location = new Point(16, 44);
        DateTimePickerDate.Name = "DateTimePickerDate";
        DateTimePickerDate.Size = new Size(220, 33);
        DateTimePickerDate.TabIndex = 1;
        DateTimePickerDate.ValueChanged += DateTimePickerDate_ValueChanged;
        // LabelDayTotal
        LabelDayTotal.Font = new Font("Segoe UI", 14F);
        LabelDayTotal.ForeColor = RockTheme.Label;
        LabelDayTotal.Location = new Point(260, 48);
        LabelDayTotal.Name = "LabelDayTotal";
        LabelDayTotal.Size = new Size(680, 28);
        LabelDayTotal.TabIndex = 2;
        LabelDayTotal.Text = "";
        // LabelMissing
        LabelMissing.Font = new Font("Segoe UI", 14F);
        LabelMissing.ForeColor = RockTheme.Label;
        LabelMissing.Location = new Point(16, 84);
        LabelMissing.Name = "LabelMissing";
        LabelMissing.Size = new Size(940, 32);
        LabelMissing.TabIndex = 3;
        LabelMissing.Text = "";
        // PanelRows
        PanelRows.AutoScroll = true;
        PanelRows.BackColor = RockTheme.Page;
        PanelRows.Location = new Point(16, 120);
        PanelRows.Name = "PanelRows";
        PanelRows.Size = new Size(948, 280);
        PanelRows.TabIndex = 3;
        // LabelTime
        LabelTime.Font = new Font("Segoe UI", 14F);
        LabelTime.ForeColor = RockTheme.Label;
        LabelTime.Location = new Point(16, 532);
        LabelTime.Name = "LabelTime";
        LabelTime.Size = new Size(180, 32);
        LabelTime.TabIndex = 7;
        LabelTime.Text = Strings.Get("ClassCount_LabelTime_Text");
        LabelTime.TextAlign = ContentAlignment.MiddleLeft;
        // DateTimePickerTime
        DateTimePickerTime.Font = new Font("Segoe UI", 14F);
        DateTimePickerTime.Format = DateTimePickerFormat.Time;
        DateTimePickerTime.Location = new Point(200, 532);
        DateTimePickerTime.Name = "DateTimePickerTime";
        DateTimePickerTime.ShowUpDown = true;
        DateTimePickerTime.Size = new Size(160, 33);
        DateTimePickerTime.TabIndex = 7;
        // FormSundaySchoolClassCount
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(980, 780);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormSundaySchoolClassCount";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("ClassCount_Form_Text");
        TopMost = true;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>One class: a count box, a visitor box, a note box and a status line with the
    /// roll suggestion or a missing-count notice.</summary>
    sealed class CountRow : Panel
    {
        readonly TextBox _count;
        readonly TextBox _visitors;
        readonly TextBox _note;

        public CountRow(ClassCountFormRow row)
        {
            // ClassId and Teaches are copied because ButtonSave_Click needs them after the source
            // row object is gone.
            ClassId = row.ClassId;
            Teaches = row.Teaches;
            Height = 108;
            BackColor = RockTheme.Card;

            var name = new Label
            {
                Font = new Font("Segoe UI Semibold", 14F), ForeColor = RockTheme.Label,
                Location = new Point(8, 6), Size = new Size(860, 28), Text = row.ClassName
            };
            var countLabel = new Label
            {
                Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
                Location = new Point(8, 40), Size = new Size(130, 24),
                Text = Strings.Get("ClassCount_LabelCount_Text")
            };
            // The suggestion comes from the roll data and whether a count was already saved, and
            // it may be null.
            int? suggestion = SundaySchoolClassCountRules.RollSuggestion(row.RollSaved, row.RollPresent, row.HasSavedCount);
            // Prefill picks between the saved count and the suggestion.
            _count = new TextBox
            {
                Font = new Font("Segoe UI", 14F), Location = new Point(140, 36),
                MaxLength = 5, Name = "TextBoxClassCount", Size = new Size(90, 32),
                Text = SundaySchoolClassCountRules.Prefill(row.HasSavedCount, row.SavedCount, suggestion)
            };
            LorleVelToolTips.Set(_count, "CountRow_TextBoxClassCount_ToolTip");
            var visitorsLabel = new Label
            {
                Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
                Location = new Point(244, 40), Size = new Size(110, 24),
                Text = Strings.Get("ClassCount_LabelVisitors_Text")
            };
            // The visitor box is filled only when a count was saved. Otherwise it starts blank, so
            // an untouched row is skipped on save.
            _visitors = new TextBox
            {
                Font = new Font("Segoe UI", 14F), Location = new Point(356, 36),
                MaxLength = 5, Name = "TextBoxVisitors", Size = new Size(90, 32),
                Text = row.HasSavedCount ? row.SavedVisitors.ToString(CultureInfo.InvariantCulture) : string.Empty
            };
            LorleVelToolTips.Set(_visitors, "CountRow_TextBoxVisitors_ToolTip");
            var noteLabel = new Label
            {
                Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
                Location = new Point(460, 40), Size = new Size(70, 24),
                Text = Strings.Get("ClassCount_LabelNote_Text")
            };
            _note = new TextBox
            {
                Font = new Font("Segoe UI", 14F), Location = new Point(532, 36),
                MaxLength = 500, Name = "TextBoxNote", Size = new Size(330, 32),
                Text = row.SavedNote
            };
            LorleVelToolTips.Set(_note, "CountRow_TextBoxNote_ToolTip");
            // The status shows the suggestion when there is one. Otherwise it is blank for a saved
            // class and shows the missing notice for an unsaved one.
            string status = suggestion.HasValue
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_Suggestion"), suggestion.Value)
                : row.HasSavedCount ? string.Empty : Strings.Get("ClassCount_Missing");
            var statusLabel = new Label
            {
                Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
                Location = new Point(8, 74), Size = new Size(860, 24), Text = status
            };

            Controls.Add(name);
            Controls.Add(countLabel);
            Controls.Add(_count);
            Controls.Add(visitorsLabel);
            Controls.Add(_visitors);
            Controls.Add(noteLabel);
            Controls.Add(_note);
            Controls.Add(statusLabel);
        }

        public int ClassId { get; }
        public bool Teaches { get; }
        public string CountText => _count.Text;
        public string VisitorText => _visitors.Text;
        public string NoteText => _note.Text;
    }
}
