/*
 * Records attendance for one Sunday, service and campus, loading any saved local record into the
 * fields and writing the edited values back on save. For the main Sunday service at the primary
 * campus it also reads a posted count when nothing is saved locally, and posts the in-person count
 * after a local save. Counts can also come in bulk from a CSV file, from slide text in the Media
 * Library, or from a backfill pull; the first two go through a confirm dialog before being
 * written. The _loading flag keeps change events quiet until the constructor has filled the lists,
 * set the date and shown the first record. _loaded holds the record last shown, and a save
 * compares against it. _showSavedVersion lets a slow fetch that has been overtaken drop its
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormWorshipHeadcount : Form
    {
        /// <summary>
        /// Access key for this screen. It is checked before opening the worship roll, saving,
        /// opening the report, importing, suggesting and backfilling, and it decides whether the
        /// worship roll button is visible.
        /// </summary>
        private const string WorshipAttendanceScreenKey = "WorshipAttendance";

        /// <summary>
        /// Service key of the main Sunday service. It is also what SelectedService falls back to,
        /// and it is one of the two conditions for reading or posting the website count.
        /// </summary>
        private const string SundayMorningKey = "sunday-morning";

        /// <summary>
        /// The record read for the date, service and campus on screen, or null when none is saved.
        /// Save uses it to tell whether the online count changed and which older online fields to
        /// carry forward.
        /// </summary>
        private WorshipServiceRecord _loaded;

        /// <summary>
        /// Raised by each ShowSaved call. A call that resumes after an await with an older number
        /// stops, so a fetch for a date or service that is no longer selected cannot overwrite the
        /// screen.
        /// </summary>
        private int _showSavedVersion;

        /// <summary>
        /// The report opened beside this form for a screenshot, kept so a later click can bring it
        /// forward instead of opening a second one.
        /// </summary>
        private FormWorshipHeadcountReport _screenshotReport;

        private IContainer components;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonOpenWorshipRoll;
        private RockPillButton ButtonReport;
        private RockPillButton ButtonImport;
        private RockPillButton ButtonSuggest;
        private RockPillButton ButtonBackfill;
        private Label LabelSuggestion;
        private RockBottomBar RockBottomBar;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelSunday;
        private DateTimePicker DateTimePickerSunday;
        private Label LabelService;
        private ComboBox ComboBoxService;
        private Label LabelCampus;
        private ComboBox ComboBoxCampus;
        private Label LabelCount;
        private TextBox TextBoxCount;
        private Label LabelOnline;
        private TextBox TextBoxOnline;
        private Label LabelNoteField;
        private TextBox TextBoxNote;
        private Label LabelEntered;
        private Label LabelNote;
        private RockToggle ToggleShowSundaySchool;
        private Label LabelSundaySchool;
        private Label LabelDashboard;

        /// <summary>
        /// Order matters here: the lists are filled and the date and toggle are set while _loading
        /// is true, then ShowSaved runs once, and only then is _loading cleared so that later user
        /// changes reload the screen.
        /// </summary>
        public FormWorshipHeadcount()
        {
            InitializeComponent();
            // These run after InitializeComponent, so the form passed to them already holds all of
            // its controls.
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // The designer cannot reach the databases or services, so the form stops after
            // building its controls.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            // Both lists get index 0 selected here, so SelectedService and SelectedCampus return
            // real keys by the time ShowSaved first runs.
            FillServices();
            FillCampuses();

            // Moves forward to the coming Sunday, or keeps today if it is Sunday. A Wednesday
            // moves 4 days ahead.
            DateTime day = DateTime.Today;
            // On a Sunday the loop does not run, so today is kept as is.
            while (day.DayOfWeek != DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }

            // The coming Sunday passes through ReportedService before it becomes the picker value,
            // so the date shown can differ from the loop's result.
            DateTimePickerSunday.Value = WorshipHeadcountRules.ReportedService(day);

            // This is set while _loading is still true, so the stored setting is not saved back to
            // itself.
            ToggleShowSundaySchool.Checked = SundaySchoolClassCountDatabase.Instance.ReadSettings().ShowBesideHeadcount;
            // Called once directly because the selection and date events raised above are
            // suppressed.
            ShowSaved();
            // The button is hidden without access, and its click handler checks access again
            // before opening the roll.
            ButtonOpenWorshipRoll.Visible = UserContext.CanAccess(WorshipAttendanceScreenKey);

            // The dashboard line is built from today's date, not from the Sunday in the picker, so
            // changing the picker does not change it.
            LabelDashboard.Text = WorshipHeadcountExposure.DashboardLine(DateTime.Today);

            _loading = false;
        }

        /// <summary>
        /// This starts true so the events raised while the constructor fills the lists, sets the
        /// date and sets the toggle are ignored. Without it, ShowSaved would run several times
        /// before the form is ready, and the toggle would write its own stored setting back.
        /// </summary>
        private bool _loading = true;

        /// <summary>
        /// Being async void, callers do not wait for it. When a posted count is fetched, the fields
        /// can change after the calling handler has already moved on, for example after the saved
        /// message is shown.
        /// </summary>
        private async void ShowSaved()
        {
            // Runs when the form is built and again after each change of date, service or campus,
            // save, import or backfill. The screen shows the local record, so the same date,
            // service and campus always show the same values.
            int version = ++_showSavedVersion;
            // Date, service and campus are read once before any await, so the record fetched and
            // shown always belongs to the selection at the time of the call.
            DateTime sunday = DateTimePickerSunday.Value.Date;
            string key = SelectedService();
            string campus = SelectedCampus();
            _loaded = WorshipHeadcountDatabase.Instance.ReadRecord(sunday, key, campus);

            // The posted count is fetched only for the main Sunday service at the primary campus,
            // whose key is empty, and only when no in-person count is saved locally. A saved local
            // count always takes priority over the posted one.
            if ((_loaded == null || !_loaded.InPerson.HasValue) && key == SundayMorningKey && campus.Length == 0)
            {
                // A failed or unavailable fetch is ignored so the screen still shows whatever is
                // stored locally. An exception in an async void method would otherwise reach the
                // UI thread unhandled.
                try
                {
                    // Control returns to the UI thread here while the fetch runs, so the user can
                    // change the date, service or campus before it completes.
                    int? posted = await WorshipHeadcountSync.TryReadAsync(sunday);
                    // A newer ShowSaved started during the fetch, so this result belongs to an old
                    // selection and is neither saved nor shown.
                    if (version != _showSavedVersion)
                    {
                        return;
                    }

                    if (posted.HasValue)
                    {
                        // The posted count is stored first and then read back, so the fields show
                        // the same record a later save will compare against.
                        WorshipHeadcountDatabase.Instance.Save(sunday, posted.Value);
                        _loaded = WorshipHeadcountDatabase.Instance.ReadRecord(sunday, key, campus);
                    }
                }
                catch (Exception)
                {
                    // After a failed fetch, a call that has been overtaken stops as well, while a
                    // current one goes on to show the local record.
                    if (version != _showSavedVersion)
                    {
                        return;
                    }
                }
            }

            // When no in-person count is saved, the box is filled from PromptDefault using the
            // number of children checked in that Sunday, rather than being left blank.
            TextBoxCount.Text = _loaded != null && _loaded.InPerson.HasValue
                ? _loaded.InPerson.Value.ToString(CultureInfo.InvariantCulture)
                : WorshipServiceHeadcountRules.PromptDefault(WorshipHeadcountDatabase.Instance.CountChildrenCheckedIn(sunday));

            // Online viewers stay blank when none is saved; Save treats a blank box as no online
            // count.
            TextBoxOnline.Text = _loaded != null && _loaded.OnlineViewers.HasValue
                ? _loaded.OnlineViewers.Value.ToString(CultureInfo.InvariantCulture)
                : string.Empty;

            TextBoxNote.Text = _loaded?.Note ?? string.Empty;

            // The entered-by line is shown only when a name was saved; a record without one shows
            // the empty text instead.
            if (_loaded != null && !string.IsNullOrWhiteSpace(_loaded.EnteredBy))
            {
                LabelEntered.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_LabelEntered"), _loaded.EnteredBy, _loaded.UpdatedAt.ToString("g", CultureInfo.CurrentCulture));
            }
            else
            {
                LabelEntered.Text = Strings.Get("Headcount_LabelEnteredEmpty");
            }

            // The worship roll's present count is shown only as a suggestion and is never copied
            // into the count box.
            int marked = PrineZoDatabase.Instance.CountWorshipPresent(sunday);

            LabelSuggestion.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("WorshipRoll_Suggestion"),
                marked.ToString(CultureInfo.CurrentCulture));

            ShowSundaySchoolTotal();
        }

        /// <summary>
        /// Shows or hides the Sunday school line beside the headcount, following the toggle and the
        /// date in the picker.
        /// </summary>
        private void ShowSundaySchoolTotal()
        {
            if (!ToggleShowSundaySchool.Checked)
            {
                LabelSundaySchool.Text = string.Empty;
                LabelSundaySchool.Visible = false;
                return;
            }

            int entered;
            int enrolled;
            // Coverage returns the total for the date and reports through entered and enrolled how
            // many classes have counts against how many exist, and those two values decide the
            // partial-class note.
            int? total = SundaySchoolClassCountDatabase.Instance.Coverage(DateTimePickerSunday.Value.Date, out entered, out enrolled);
            LabelSundaySchool.Visible = true;
            string headline = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("ClassCount_Beside_Text"),
                SundaySchoolClassCountRules.SlideCount(total));
            string note = WorshipServiceHeadcountRules.PartialClassNote(entered, enrolled);
            // The partial-class note is added only when it is non-empty, so a complete set of
            // class counts shows the headline alone.
            LabelSundaySchool.Text = note.Length == 0 ? headline : headline + "  " + note;
        }

        /// <summary>
        /// The choice is stored as soon as the toggle changes, with no need to press Save, and the
        /// line is refreshed at once.
        /// </summary>
        private void ToggleShowSundaySchool_CheckedChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }

            SundaySchoolClassCountDatabase.Instance.SaveShowBeside(ToggleShowSundaySchool.Checked);
            ShowSundaySchoolTotal();
        }

        /// <summary>
        /// Opens the worship roll as a modal dialog and reloads this screen once it closes, since
        /// marks made in the roll change the suggestion line.
        /// </summary>
        private void ButtonOpenWorshipRoll_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            using (FormWorshipRoll form = new FormWorshipRoll(false))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(form);
                OwnedDialog.ShowDialogInFront(this, form);
                ShowSaved();
            }
        }

        /// <summary>
        /// Also handles SelectedIndexChanged for both the service and campus lists, so a change to
        /// any of the three reloads the record.
        /// </summary>
        private void DateTimePickerSunday_ValueChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }

            ShowSaved();
        }

        /// <summary>
        /// Checks access, validates the count, then the online number, then the note, stopping at
        /// the first failure with nothing saved. It then writes the local record and, for the main
        /// service at the primary campus, posts the count to the website.
        /// </summary>
        private async void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            int count;
            // The count box must parse; a blank box fails here, so an in-person count is required
            // to save.
            if (!WorshipHeadcountRules.TryParse(TextBoxCount.Text, out count))
            {
                OwnedDialog.ShowMessage(this, Strings.Headcount_Invalid, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int? online;
            if (!WorshipServiceHeadcountRules.TryOptional(TextBoxOnline.Text, out online))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Headcount_OnlineInvalid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string note;
            if (!WorshipServiceHeadcountRules.TryNote(TextBoxNote.Text, out note))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Headcount_NoteTooLong"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The key fields are read when Save is pressed, so the record goes under whatever
            // date, service and campus are selected at that moment.
            DateTime sunday = DateTimePickerSunday.Value.Date;
            string key = SelectedService();
            string campus = SelectedCampus();

            // With no loaded record, any online value counts as changed. This decides the typed
            // flag, the kept asset ids and the pull time below.
            bool changedOnline = _loaded == null || _loaded.OnlineViewers != online;

            // OnlineTyped stays true only while a number is present and was either changed here or
            // already marked typed. AssetIds are dropped when the number changes because they
            // belonged to the old value. OnlineReason is kept only while no online number is
            // given.
            bool saved = WorshipHeadcountDatabase.Instance.SaveRecord(new WorshipServiceRecord
            {
                Date = sunday,
                ServiceKey = key,
                CampusKey = campus,
                InPerson = count,
                OnlineViewers = online,
                OnlineTyped = online.HasValue && (changedOnline || (_loaded != null && _loaded.OnlineTyped)),
                AssetIds = changedOnline ? string.Empty : (_loaded?.AssetIds ?? string.Empty),
                PulledAt = online.HasValue ? DateTime.Now : (DateTime?)null,
                OnlineReason = online.HasValue ? string.Empty : (_loaded?.OnlineReason ?? string.Empty),
                EnteredBy = UserContext.Current?.Username ?? string.Empty,
                Note = note
            }, false);

            // When the local save fails, the website post is not tried and the screen is not
            // reloaded.
            if (!saved)
            {
                OwnedDialog.ShowMessage(this, Strings.Headcount_SaveFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Starts false, so any other service or campus always gets the plain saved message.
            bool website = false;
            // The website post is made only after the local save succeeds, and only for the main
            // Sunday service at the primary campus. A failure there still leaves the local save in
            // place and just shows the plain saved message.
            if (key == SundayMorningKey && campus.Length == 0)
            {
                try
                {
                    // The count from the box is posted; the online number and the note are not
                    // sent.
                    website = await WorshipHeadcountSync.TryWriteAsync(sunday, count);
                }
                catch (Exception)
                {
                    website = false;
                }
            }

            // Reloading after the save refreshes the entered-by line and the worship roll
            // suggestion from what was actually stored.
            ShowSaved();
            // Refreshed after a save because the dashboard line may depend on the count just
            // written.
            LabelDashboard.Text = WorshipHeadcountExposure.DashboardLine(DateTime.Today);

            OwnedDialog.ShowMessage(
                this,
                website
                    ? Strings.Headcount_SavedWebsite
                    : Strings.Headcount_Saved,
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens the report modally for the Sunday in the picker; the form is disposed when it
        /// closes.
        /// </summary>
        private void ButtonReport_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            using (FormWorshipHeadcountReport form = new FormWorshipHeadcountReport(DateTimePickerSunday.Value.Date))
            {
                OwnedDialog.ShowDialogInFront(this, form);
            }
        }

        /// <summary>
        /// Opens the report beside this screen for a screenshot, or brings the
        /// report already opened this way forward instead of opening another.
        /// </summary>
        private void ShowReportForScreenshot_Click(object sender, EventArgs e)
        {
            // The report opened earlier is reused while CapturePassLanguage.Keep allows it;
            // otherwise a new one replaces the reference.
            if (_screenshotReport != null && CapturePassLanguage.Keep(_screenshotReport))
            {
                OwnedDialog.ShowOwnedInFront(this, _screenshotReport);
                _screenshotReport.BringToFront();
                return;
            }

            _screenshotReport = new FormWorshipHeadcountReport(DateTimePickerSunday.Value.Date);
            CapturePassLanguage.Note(_screenshotReport);
            // TopMost keeps the report above this form, which is itself TopMost.
            _screenshotReport.TopMost = true;
            // CenterParent takes effect when the report is shown as an owned window of this form.
            _screenshotReport.StartPosition = FormStartPosition.CenterParent;
            OwnedDialog.ShowOwnedInFront(this, _screenshotReport);
            _screenshotReport.BringToFront();
        }

        /// <summary>
        /// Reads a chosen CSV file and hands the parsed rows and errors to ConfirmAndSave; nothing
        /// is written before the confirm dialog is accepted.
        /// </summary>
        private void ButtonImport_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            // The dialog is created outside the using statement but disposed by it, including on
            // each early return.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*",
                Title = Strings.Get("Headcount_ButtonImport_Text")
            };

            using (dialog)
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                string text;
                try
                {
                    // A read failure shows the exception's own message and stops before any
                    // parsing.
                    text = File.ReadAllText(dialog.FileName);
                }
                catch (Exception ex)
                {
                    OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The parse errors are shown only when no row was read; when at least one row is
                // read, ConfirmAndSave goes straight to the confirm dialog and the errors are not
                // displayed.
                IReadOnlyList<WorshipCountSuggestion> rows = WorshipServiceHeadcountRules.ParseCsv(text, out IReadOnlyList<string> errors);

                ConfirmAndSave(rows, errors);
            }
        }

        /// <summary>
        /// Builds counts by scanning Media Library items for text that looks like an attendance
        /// slide, then sends them through the same confirm step as the CSV import.
        /// </summary>
        private void ButtonSuggest_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            List<WorshipCountSuggestion> rows = new List<WorshipCountSuggestion>();
            try
            {
                // An empty search text with the category "All" is passed, and each returned item
                // is checked below.
                IReadOnlyList<MediaItem> items = MediaLibraryDatabase.Instance.Search(string.Empty, "All", out _);

                foreach (MediaItem item in items)
                {
                    // The title, notes, file name and each tag go on separate lines, so words from
                    // one field never run into the next.
                    StringBuilder source = new StringBuilder();
                    source.AppendLine(item.Title);
                    source.AppendLine(item.Notes);
                    source.AppendLine(item.FileName);
                    foreach (string tag in item.Tags)
                    {
                        source.AppendLine(tag);
                    }

                    // Slide text is read only for existing .pptx files; the other fields are
                    // always included.
                    if (item.StorageLocation.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) && File.Exists(item.StorageLocation))
                    {
                        source.AppendLine(ReadPptx(item.StorageLocation));
                    }

                    string text = source.ToString();

                    // Only items whose text mentions attendance or headcount in any case, or
                    // contains the exact "MUX.com", are parsed for counts. Other slides are never
                    // read as numbers.
                    if (!text.Contains("attendance", StringComparison.OrdinalIgnoreCase)
                        && !text.Contains("headcount", StringComparison.OrdinalIgnoreCase)
                        && !text.Contains("MUX.com", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // The item title is passed along with the text, so rows found in the same item
                    // share that title.
                    rows.AddRange(WorshipServiceHeadcountRules.ReadSlideText(text, item.Title));
                }
            }
            catch (Exception ex)
            {
                // Any exception in the loop ends the whole scan, and rows already gathered are
                // dropped because the method returns here.
                SimpleFileLogger.LogError("Media Library headcount suggestions could not be read.", ex);
                OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Nothing found in the Media Library says so in its own words, not the file import's.
            if (rows.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Headcount_SuggestNone"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // An empty error list is passed because this path has no parse errors of its own.
            ConfirmAndSave(rows, Array.Empty<string>());
        }

        /// <summary>
        /// Runs the backfill pull with today's date and then reloads the screen, so a count it
        /// filled for the Sunday on screen appears at once.
        /// </summary>
        private async void ButtonBackfill_Click(object sender, EventArgs e)
        {
            if (!UserContext.RequireAccess(WorshipAttendanceScreenKey))
            {
                return;
            }

            int counted;
            try
            {
                // Errors are shown under the same title as the backfill messages, not under this
                // form's title.
                counted = await WorshipHeadcountMuxPull.BackfillAsync(DateTime.Today);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage(this, ex.Message, Strings.Get("Headcount_MuxTestTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The reload happens only after a successful pull.
            ShowSaved();

            // A positive count reports how many were filled; zero uses the other message, which is
            // given the number 90.
            string msg = counted > 0
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_BackfillDone"), counted.ToString(CultureInfo.CurrentCulture))
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_BackfillNone"), 90.ToString(CultureInfo.CurrentCulture));
            OwnedDialog.ShowMessage(this, msg, Strings.Get("Headcount_MuxTestTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Opens the general help window with this form's title and help text.
            FormGeneralHelp.Show(this, Strings.Headcount_Form_Text, Strings.Headcount_Help, "Announcements", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Escape closes the form too, since this button is set as its CancelButton.
            Close();
        }

        /// <summary>Shows what was read and writes only what the church approves.</summary>
        private void ConfirmAndSave(IReadOnlyList<WorshipCountSuggestion> rows, IReadOnlyList<string> errors)
        {
            // With no rows, the parse errors are shown one per line if there are any, or the
            // generic nothing-found message if there are none. Nothing is saved.
            if (rows.Count == 0)
            {
                // With no rows, the errors are joined one per line, or the generic none-found text
                // is used when there are no errors either.
                string problem = errors.Count == 0
                    ? Strings.Get("Headcount_ImportNone")
                    : string.Join(Environment.NewLine, errors);
                OwnedDialog.ShowMessage(this, problem, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The confirm dialog receives every row; rows are written only if it closes with OK,
            // and its ReplaceSaved choice applies to all of them.
            using (FormWorshipHeadcountConfirm confirm = new FormWorshipHeadcountConfirm(rows))
            {
                if (OwnedDialog.ShowDialogInFront(this, confirm) != DialogResult.OK)
                {
                    return;
                }

                // Reported together at the end, so saved plus skipped equals the number of rows.
                int saved = 0;
                int skipped = 0;

                foreach (WorshipCountSuggestion row in rows)
                {
                    // Read inside the loop for each row, so a later row for the same date, service
                    // and campus is checked against what an earlier row has just written.
                    WorshipServiceRecord existing = WorshipHeadcountDatabase.Instance.ReadRecord(row.Date, row.ServiceKey, row.CampusKey);

                    // A saved in-person count is kept unless the confirm dialog asked to replace
                    // saved counts, and a kept row counts as skipped.
                    if (existing != null && existing.InPerson.HasValue && !confirm.ReplaceSaved)
                    {
                        skipped++;
                        continue;
                    }

                    // Imported records take their note from the row's source and count the online
                    // number as typed whenever one is present; the current user is recorded as the
                    // one who entered them.
                    bool ok = WorshipHeadcountDatabase.Instance.SaveRecord(new WorshipServiceRecord
                    {
                        Date = row.Date,
                        ServiceKey = row.ServiceKey,
                        CampusKey = row.CampusKey,
                        InPerson = row.InPerson,
                        OnlineViewers = row.OnlineViewers,
                        OnlineTyped = row.OnlineViewers.HasValue,
                        EnteredBy = UserContext.Current?.Username ?? string.Empty,
                        Note = row.Source
                    }, false);

                    if (ok)
                    {
                        saved++;
                    }
                    else
                    {
                        // Failed saves are counted with the skipped rows, so saved plus skipped
                        // always equals the number of rows.
                        skipped++;
                    }
                }

                // One reload after all rows, so the screen shows any row that matched the
                // selection on screen.
                ShowSaved();

                OwnedDialog.ShowMessage(
                    this,
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("Headcount_SavedSome"),
                        saved.ToString(CultureInfo.CurrentCulture),
                        skipped.ToString(CultureInfo.CurrentCulture)),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Adds one entry for each key in WorshipServiceKeys.All, showing its label and keeping the
        /// key for saving.
        /// </summary>
        private void FillServices()
        {
            ComboBoxService.Items.Clear();
            foreach (string key in WorshipServiceKeys.All)
            {
                ComboBoxService.Items.Add(new ServiceChoice(key, WorshipServiceKeys.Label(key)));
            }

            // Selecting index 0 makes the first key the default; the change event it raises is
            // ignored while _loading is true.
            ComboBoxService.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the campus list with the primary campus first, then each named non-primary campus
        /// in the order the tenant lists them.
        /// </summary>
        private void FillCampuses()
        {
            ComboBoxCampus.Items.Clear();
            // The primary campus is stored under an empty key, which is what the website sync
            // checks for. It is added before the lookup, so the list is never empty and index 0 is
            // always valid.
            ComboBoxCampus.Items.Add(new ServiceChoice(string.Empty, Strings.Get("Headcount_CampusPrimary")));

            try
            {
                // Read through the current tenant, so the list reflects whatever campuses it holds
                // when the form opens.
                foreach (ChurchCampus campus in ChurchTenantService.Instance.Current.Campuses)
                {
                    // The primary campus is skipped here since the empty-key entry above already
                    // stands for it.
                    if (campus.IsPrimary)
                    {
                        continue;
                    }

                    // The trimmed campus name is also the saved key, so renaming a campus
                    // separates its older records. Blank names are left out.
                    string name = (campus.Name ?? string.Empty).Trim();
                    if (name.Length > 0)
                    {
                        // The key and the shown label are both the trimmed name, so two campuses
                        // with the same trimmed name produce two entries with the same key.
                        ComboBoxCampus.Items.Add(new ServiceChoice(name, name));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure is only logged; the screen still works for the primary campus.
                SimpleFileLogger.LogError("Campuses could not be listed for headcount.", ex);
            }

            // Index 0 is the primary campus, so the form always opens on it.
            ComboBoxCampus.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the key of the selected service entry, not the label shown.
        /// </summary>
        private string SelectedService()
        {
            // Falls back to the main Sunday service when nothing is selected.
            return (ComboBoxService.SelectedItem as ServiceChoice)?.Key ?? SundayMorningKey;
        }

        /// <summary>
        /// Falls back to the empty key, which is the primary campus, when nothing is selected.
        /// </summary>
        private string SelectedCampus()
        {
            return (ComboBoxCampus.SelectedItem as ServiceChoice)?.Key ?? string.Empty;
        }

        /// <summary>Joins every slide's text. A .pptx is only a zip of XML files.</summary>
        private static string ReadPptx(string path)
        {
            // Filled one slide at a time, so the text read before any failure is kept.
            StringBuilder text = new StringBuilder();

            try
            {
                // Opened read only, and the archive is closed on exit even when reading fails.
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Only entries under ppt/slides whose names start with "slide" and end in
                        // .xml are read. They are taken in archive order, which need not be slide
                        // order.
                        if (entry.FullName.StartsWith("ppt/slides/slide", StringComparison.OrdinalIgnoreCase)
                            && entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                        {
                            // Each entry's stream is disposed after its XML is read, before the
                            // next entry is opened.
                            using (StreamReader reader = new StreamReader(entry.Open()))
                            {
                                // The slide XML is turned into plain text before being added, one
                                // line group per slide.
                                text.AppendLine(WorshipServiceHeadcountRules.TextFromSlideXml(reader.ReadToEnd()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A damaged file is logged and the text read so far is returned, so one bad slide
                // file does not stop the other suggestions.
                SimpleFileLogger.LogError("A Media Library slide could not be read.", ex);
            }

            // Returns an empty string when the file cannot be opened at all, so the item
            // contributes only its other fields.
            return text.ToString();
        }

        /// <summary>
        /// Releases the components container when disposing, then lets the base form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control and wires the click, value-change and toggle handlers.
        /// Layout is suspended while the controls are set up and resumed at the end. The form is a
        /// fixed-size dialog kept on top of other windows, with Escape mapped to the close button
        /// and the count box focused first; the count and online boxes accept at most 5 characters
        /// and the note box 500.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonSave = new RockPillButton();
            ButtonOpenWorshipRoll = new RockPillButton();
            ButtonReport = new RockPillButton();
            ButtonImport = new RockPillButton();
            ButtonSuggest = new RockPillButton();
            ButtonBackfill = new RockPillButton();
            LabelSuggestion = new Label();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelSunday = new Label();
            DateTimePickerSunday = new DateTimePicker();
            LabelService = new Label();
            ComboBoxService = new ComboBox();
            LabelCampus = new Label();
            ComboBoxCampus = new ComboBox();
            LabelCount = new Label();
            TextBoxCount = new TextBox();
            LabelOnline = new Label();
            TextBoxOnline = new TextBox();
            LabelNoteField = new Label();
            TextBoxNote = new TextBox();
            LabelEntered = new Label();
            LabelNote = new Label();
            ToggleShowSundaySchool = new RockToggle();
            LabelSundaySchool = new Label();
            LabelDashboard = new Label();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // ButtonHelp
            //
            ButtonHelp.FlatStyle = FlatStyle.Popup;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(672, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.AccessibleName = Strings.Headcount_ButtonHelp_AccessibleName;
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabIndex = 0;
            ButtonHelp.Text = Strings.Headcount_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.FlatStyle = FlatStyle.Popup;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(808, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 1;
            ButtonClose.Text = Strings.Headcount_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            //
            // ButtonSave
            //
            ButtonSave.FlatStyle = FlatStyle.Popup;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSave.ForeColor = RockTheme.Header;
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new Point(24, 292);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.CenterText = true;
            ButtonSave.Size = new Size(200, 48);
            ButtonSave.TabIndex = 10;
            ButtonSave.Text = Strings.Headcount_ButtonSave_Text;
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            //
            // ButtonOpenWorshipRoll
            //
            ButtonOpenWorshipRoll.FlatStyle = FlatStyle.Popup;
            ButtonOpenWorshipRoll.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOpenWorshipRoll.ForeColor = RockTheme.Header;
            ButtonOpenWorshipRoll.IsLight = true;
            ButtonOpenWorshipRoll.Location = new Point(240, 292);
            ButtonOpenWorshipRoll.Name = "ButtonOpenWorshipRoll";
            ButtonOpenWorshipRoll.CenterText = true;
            ButtonOpenWorshipRoll.Size = new Size(280, 48);
            ButtonOpenWorshipRoll.TabIndex = 11;
            ButtonOpenWorshipRoll.Text = Strings.Get("WorshipRoll_Open");
            ButtonOpenWorshipRoll.UseVisualStyleBackColor = false;
            ButtonOpenWorshipRoll.Click += ButtonOpenWorshipRoll_Click;
            //
            // ButtonReport
            //
            ButtonReport.FlatStyle = FlatStyle.Popup;
            ButtonReport.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonReport.ForeColor = RockTheme.Header;
            ButtonReport.IsLight = true;
            ButtonReport.Location = new Point(536, 292);
            ButtonReport.Name = "ButtonReport";
            ButtonReport.CenterText = true;
            ButtonReport.Size = new Size(220, 48);
            ButtonReport.TabIndex = 12;
            ButtonReport.Text = Strings.Get("Headcount_ButtonReport_Text");
            ButtonReport.UseVisualStyleBackColor = false;
            ButtonReport.Click += ButtonReport_Click;
            //
            // ButtonImport
            //
            ButtonImport.FlatStyle = FlatStyle.Popup;
            ButtonImport.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonImport.ForeColor = RockTheme.Header;
            ButtonImport.IsLight = true;
            ButtonImport.Location = new Point(24, 352);
            ButtonImport.Name = "ButtonImport";
            ButtonImport.CenterText = true;
            ButtonImport.Size = new Size(280, 48);
            ButtonImport.TabIndex = 13;
            ButtonImport.Text = Strings.Get("Headcount_ButtonImport_Text");
            ButtonImport.UseVisualStyleBackColor = false;
            ButtonImport.Click += ButtonImport_Click;
            //
            // ButtonSuggest
            //
            ButtonSuggest.FlatStyle = FlatStyle.Popup;
            ButtonSuggest.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSuggest.ForeColor = RockTheme.Header;
            ButtonSuggest.IsLight = true;
            ButtonSuggest.Location = new Point(320, 352);
            ButtonSuggest.Name = "ButtonSuggest";
            ButtonSuggest.CenterText = true;
            ButtonSuggest.Size = new Size(340, 48);
            ButtonSuggest.TabIndex = 14;
            ButtonSuggest.Text = Strings.Get("Headcount_ButtonSuggest_Text");
            ButtonSuggest.UseVisualStyleBackColor = false;
            ButtonSuggest.Click += ButtonSuggest_Click;
            //
            // ButtonBackfill
            //
            ButtonBackfill.FlatStyle = FlatStyle.Popup;
            ButtonBackfill.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonBackfill.ForeColor = RockTheme.Header;
            ButtonBackfill.IsLight = true;
            ButtonBackfill.Location = new Point(676, 352);
            ButtonBackfill.Name = "ButtonBackfill";
            ButtonBackfill.CenterText = true;
            ButtonBackfill.Size = new Size(280, 48);
            ButtonBackfill.TabIndex = 15;
            ButtonBackfill.Text = Strings.Get("Headcount_ButtonBackfill_Text");
            ButtonBackfill.UseVisualStyleBackColor = false;
            ButtonBackfill.Click += ButtonBackfill_Click;
            //
            // LabelSuggestion
            //
            LabelSuggestion.Font = new Font("Segoe UI", 14F);
            LabelSuggestion.ForeColor = RockTheme.Label;
            LabelSuggestion.Location = new Point(24, 248);
            LabelSuggestion.Name = "LabelSuggestion";
            LabelSuggestion.Size = new Size(920, 28);
            LabelSuggestion.TabIndex = 16;
            LabelSuggestion.Text = "";
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 828);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(980, 72);
            RockBottomBar.TabIndex = 1;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(980, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Headcount_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(700, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Headcount_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            PanelBody.AutoScroll = true;
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelSunday);
            PanelBody.Controls.Add(DateTimePickerSunday);
            PanelBody.Controls.Add(LabelService);
            PanelBody.Controls.Add(ComboBoxService);
            PanelBody.Controls.Add(LabelCampus);
            PanelBody.Controls.Add(ComboBoxCampus);
            PanelBody.Controls.Add(LabelCount);
            PanelBody.Controls.Add(TextBoxCount);
            PanelBody.Controls.Add(LabelOnline);
            PanelBody.Controls.Add(TextBoxOnline);
            PanelBody.Controls.Add(LabelNoteField);
            PanelBody.Controls.Add(TextBoxNote);
            PanelBody.Controls.Add(LabelEntered);
            PanelBody.Controls.Add(LabelSuggestion);
            PanelBody.Controls.Add(ButtonSave);
            PanelBody.Controls.Add(ButtonOpenWorshipRoll);
            PanelBody.Controls.Add(ButtonReport);
            PanelBody.Controls.Add(ButtonImport);
            PanelBody.Controls.Add(ButtonSuggest);
            PanelBody.Controls.Add(ButtonBackfill);
            PanelBody.Controls.Add(ToggleShowSundaySchool);
            PanelBody.Controls.Add(LabelSundaySchool);
            PanelBody.Controls.Add(LabelDashboard);
            PanelBody.Controls.Add(LabelNote);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(980, 764);
            PanelBody.TabIndex = 2;
            //
            // LabelSunday
            //
            LabelSunday.Font = new Font("Segoe UI", 14F);
            LabelSunday.ForeColor = RockTheme.Label;
            LabelSunday.Location = new Point(24, 16);
            LabelSunday.Name = "LabelSunday";
            LabelSunday.Size = new Size(260, 28);
            LabelSunday.TabIndex = 0;
            LabelSunday.Text = Strings.Get("Headcount_LabelDate_Text");
            //
            // DateTimePickerSunday
            //
            DateTimePickerSunday.Font = new Font("Segoe UI", 14F);
            DateTimePickerSunday.Format = DateTimePickerFormat.Short;
            DateTimePickerSunday.Location = new Point(24, 48);
            DateTimePickerSunday.Name = "DateTimePickerSunday";
            DateTimePickerSunday.Size = new Size(260, 33);
            DateTimePickerSunday.TabIndex = 1;
            DateTimePickerSunday.ValueChanged += DateTimePickerSunday_ValueChanged;
            //
            // LabelService
            //
            LabelService.Font = new Font("Segoe UI", 14F);
            LabelService.ForeColor = RockTheme.Label;
            LabelService.Location = new Point(300, 16);
            LabelService.Name = "LabelService";
            LabelService.Size = new Size(280, 28);
            LabelService.TabIndex = 2;
            LabelService.Text = Strings.Get("Headcount_LabelService_Text");
            //
            // ComboBoxService
            //
            ComboBoxService.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxService.Font = new Font("Segoe UI", 14F);
            ComboBoxService.Location = new Point(300, 48);
            ComboBoxService.Name = "ComboBoxService";
            ComboBoxService.Size = new Size(280, 33);
            ComboBoxService.TabIndex = 3;
            ComboBoxService.SelectedIndexChanged += DateTimePickerSunday_ValueChanged;
            //
            // LabelCampus
            //
            LabelCampus.Font = new Font("Segoe UI", 14F);
            LabelCampus.ForeColor = RockTheme.Label;
            LabelCampus.Location = new Point(600, 16);
            LabelCampus.Name = "LabelCampus";
            LabelCampus.Size = new Size(350, 28);
            LabelCampus.TabIndex = 4;
            LabelCampus.Text = Strings.Get("Headcount_LabelCampus_Text");
            //
            // ComboBoxCampus
            //
            ComboBoxCampus.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxCampus.Font = new Font("Segoe UI", 14F);
            ComboBoxCampus.Location = new Point(600, 48);
            ComboBoxCampus.Name = "ComboBoxCampus";
            ComboBoxCampus.Size = new Size(350, 33);
            ComboBoxCampus.TabIndex = 5;
            ComboBoxCampus.SelectedIndexChanged += DateTimePickerSunday_ValueChanged;
            //
            // LabelCount
            //
            LabelCount.Font = new Font("Segoe UI", 14F);
            LabelCount.ForeColor = RockTheme.Label;
            LabelCount.Location = new Point(24, 96);
            LabelCount.Name = "LabelCount";
            LabelCount.Size = new Size(180, 28);
            LabelCount.TabIndex = 6;
            LabelCount.Text = Strings.Headcount_LabelCount_Text;
            //
            // TextBoxCount
            //
            TextBoxCount.Font = new Font("Segoe UI", 14F);
            TextBoxCount.Location = new Point(24, 128);
            TextBoxCount.MaxLength = 5;
            TextBoxCount.Name = "TextBoxCount";
            TextBoxCount.Size = new Size(160, 33);
            TextBoxCount.TabIndex = 7;
            //
            // LabelOnline
            //
            LabelOnline.Font = new Font("Segoe UI", 14F);
            LabelOnline.ForeColor = RockTheme.Label;
            LabelOnline.Location = new Point(220, 96);
            LabelOnline.Name = "LabelOnline";
            LabelOnline.Size = new Size(200, 28);
            LabelOnline.TabIndex = 8;
            LabelOnline.Text = Strings.Get("Headcount_LabelOnline_Text");
            //
            // TextBoxOnline
            //
            TextBoxOnline.Font = new Font("Segoe UI", 14F);
            TextBoxOnline.Location = new Point(220, 128);
            TextBoxOnline.MaxLength = 5;
            TextBoxOnline.Name = "TextBoxOnline";
            TextBoxOnline.Size = new Size(160, 33);
            TextBoxOnline.TabIndex = 9;
            //
            // LabelNoteField
            //
            LabelNoteField.Font = new Font("Segoe UI", 14F);
            LabelNoteField.ForeColor = RockTheme.Label;
            LabelNoteField.Location = new Point(420, 96);
            LabelNoteField.Name = "LabelNoteField";
            LabelNoteField.Size = new Size(200, 28);
            LabelNoteField.TabIndex = 17;
            LabelNoteField.Text = Strings.Get("Headcount_LabelNoteField_Text");
            //
            // TextBoxNote
            //
            TextBoxNote.Font = new Font("Segoe UI", 14F);
            TextBoxNote.Location = new Point(420, 128);
            TextBoxNote.MaxLength = 500;
            TextBoxNote.Multiline = true;
            TextBoxNote.Name = "TextBoxNote";
            TextBoxNote.Size = new Size(530, 70);
            TextBoxNote.TabIndex = 18;
            //
            // LabelEntered
            //
            LabelEntered.Font = new Font("Segoe UI", 14F);
            LabelEntered.ForeColor = RockTheme.Label;
            LabelEntered.Location = new Point(24, 212);
            LabelEntered.Name = "LabelEntered";
            LabelEntered.Size = new Size(920, 28);
            LabelEntered.TabIndex = 19;
            LabelEntered.Text = "";
            //
            // ToggleShowSundaySchool
            //
            ToggleShowSundaySchool.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleShowSundaySchool.Location = new Point(24, 420);
            ToggleShowSundaySchool.Name = "ToggleShowSundaySchool";
            ToggleShowSundaySchool.Size = new Size(520, 48);
            ToggleShowSundaySchool.TabIndex = 20;
            ToggleShowSundaySchool.Text = Strings.Get("ClassCount_ToggleBeside_Text");
            ToggleShowSundaySchool.CheckedChanged += ToggleShowSundaySchool_CheckedChanged;
            //
            // LabelSundaySchool
            //
            LabelSundaySchool.Font = new Font("Segoe UI", 14F);
            LabelSundaySchool.ForeColor = RockTheme.Label;
            LabelSundaySchool.Location = new Point(24, 480);
            LabelSundaySchool.Name = "LabelSundaySchool";
            LabelSundaySchool.Size = new Size(920, 36);
            LabelSundaySchool.TabIndex = 21;
            LabelSundaySchool.Text = "";
            //
            // LabelDashboard
            //
            LabelDashboard.Font = new Font("Segoe UI", 14F);
            LabelDashboard.ForeColor = RockTheme.Label;
            LabelDashboard.Location = new Point(24, 524);
            LabelDashboard.Name = "LabelDashboard";
            LabelDashboard.Size = new Size(920, 56);
            LabelDashboard.TabIndex = 22;
            LabelDashboard.Text = "";
            //
            // LabelNote
            //
            LabelNote.Font = new Font("Segoe UI", 12F);
            LabelNote.ForeColor = RockTheme.Label;
            LabelNote.Location = new Point(24, 588);
            LabelNote.Name = "LabelNote";
            LabelNote.Size = new Size(920, 140);
            LabelNote.TabIndex = 23;
            LabelNote.Text = Strings.Headcount_Note;
            //
            // FormWorshipHeadcount
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(980, 900);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormWorshipHeadcount";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Headcount_Form_Text;
            TopMost = true;
            ActiveControl = TextBoxCount;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>One row of a drop list, carrying the value saved with it rather than the words shown.</summary>
        private sealed class ServiceChoice
        {
            /// <summary>
            /// Used for both the service and campus lists; campus entries carry the trimmed name as
            /// their key, and the primary campus carries an empty key.
            /// </summary>
            public ServiceChoice(string key, string label)
            {
                Key = key;
                Label = label;
            }

            /// <summary>
            /// The value saved with a record and compared against the website-sync conditions.
            /// </summary>
            public string Key { get; }

            /// <summary>
            /// The text shown in the list, which ToString returns.
            /// </summary>
            public string Label { get; }

            /// <summary>
            /// The drop list shows Label while Key is what gets saved and compared.
            /// </summary>
            public override string ToString() => Label;
        }
    }
}
