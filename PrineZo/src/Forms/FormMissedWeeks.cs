/*
 * Shows the regular attenders who have gone quiet and lets staff act on each one. The rules come
 * from the number boxes and check boxes and always pass through MissedWeeksRules.Normalize.
 * FillList loads visits for those rules and runs Find on them, then joins the result with holds
 * and person details. It fills the list view and _lines from the same loop, in the same order.
 * Snooze, take-off and put-back each write a hold and then call FillList again. Open person closes
 * the dialog with OK so the caller can read PickedPersonId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo.Forms
{
    /// <summary>
    /// Lists regular attenders who have missed several weeks in a row (MissedWeeksRules), with
    /// the rules that decide who counts. A person can be snoozed until a date, taken off the list,
    /// or opened in People.
    /// </summary>
    public partial class FormMissedWeeks : Form
    {
        /// <summary>
        /// When set, nothing touches the database: settings come from Normalize(null), and FillList
        /// and Save and refresh return at once.
        /// </summary>
        private readonly bool _forScreenshot;
        /// <summary>
        /// Rebuilt on every FillList and used for CSV export, so the file holds only the rows that
        /// are shown; snoozed people are left out unless Show snoozed is ticked.
        /// </summary>
        private List<MissedWeeksLine> _lines = new List<MissedWeeksLine>();
        /// <summary>
        /// While set, the Show snoozed handler does not call FillList.
        /// </summary>
        private bool _loading;

        /// <summary>The person chosen with Open person, or 0.</summary>
        public int PickedPersonId { get; private set; }

        /// <param name="forScreenshot">The window is only shown: nothing is read from the database.</param>
        public FormMissedWeeks(bool forScreenshot)
        {
            // Must run first so the controls exist before LoadSettings sets their values.
            InitializeComponent();
            _forScreenshot = forScreenshot;
            LoadSettings(_forScreenshot ? MissedWeeksRules.Normalize(null) : PrineZoDatabase.Instance.LoadMissedWeeksSettings());
            // The handler is attached after LoadSettings, so loading the settings does not fill
            // the list a second time.
            CheckBoxShowSnoozed.CheckedChanged += (_, _) => { if (!_loading) FillList(); };
            if (!_forScreenshot) FillList();
        }

        /// <summary>Admins, and anyone with People, Sunday School or worship attendance.</summary>
        public static bool CurrentUserCanView()
        {
            // UserContext.Current may be null; comparing with true counts that case as not admin.
            return MissedWeeksRules.CanView(
                UserContext.Current?.IsAdmin == true,
                UserContext.CanAccess("Members"),
                UserContext.CanAccess("SundaySchool"),
                UserContext.CanAccess("WorshipAttendance"));
        }

        /// <summary>Shows the list; returns the person picked to open, or 0.</summary>
        public static int ShowForStaff(IWin32Window owner)
        {
            // Users without access get 0 and no window.
            if (!CurrentUserCanView()) return 0;
            using (FormMissedWeeks form = new FormMissedWeeks(false))
            {
                // Only Open person sets OK; Close gives Cancel, so the result is 0. PickedPersonId
                // is read before the using block disposes the form.
                return OwnedDialog.Show(owner, form) == DialogResult.OK ? form.PickedPersonId : 0;
            }
        }

        private void LoadSettings(MissedWeeksSettings settings)
        {
            _loading = true;
            NumericMissedWeeks.Value = settings.MissedWeeks;
            NumericRegularAtLeast.Value = settings.RegularAtLeast;
            NumericRegularWindow.Value = settings.RegularWindow;
            CheckBoxChildCheckIn.Checked = settings.IncludeChildCheckIn;
            CheckBoxAdultKiosk.Checked = settings.IncludeAdultKiosk;
            CheckBoxSundaySchool.Checked = settings.IncludeSundaySchool;
            CheckBoxWorship.Checked = settings.IncludeWorship;
            CheckBoxGroups.Checked = settings.IncludeGroups;
            _loading = false;
        }

        /// <summary>
        /// Reads the settings back from the controls, casting the decimal box values to int, and
        /// normalizes them the same way as the screenshot default.
        /// </summary>
        private MissedWeeksSettings ReadSettings()
        {
            return MissedWeeksRules.Normalize(new MissedWeeksSettings
            {
                MissedWeeks = (int)NumericMissedWeeks.Value,
                RegularAtLeast = (int)NumericRegularAtLeast.Value,
                RegularWindow = (int)NumericRegularWindow.Value,
                IncludeChildCheckIn = CheckBoxChildCheckIn.Checked,
                IncludeAdultKiosk = CheckBoxAdultKiosk.Checked,
                IncludeSundaySchool = CheckBoxSundaySchool.Checked,
                IncludeWorship = CheckBoxWorship.Checked,
                IncludeGroups = CheckBoxGroups.Checked,
            });
        }

        private void FillList()
        {
            if (_forScreenshot) return;
            Cursor = Cursors.WaitCursor;
            try
            {
                MissedWeeksSettings settings = ReadSettings();
                DateTime today = DateTime.Today;
                // Today is read once, so Find and IsHeld judge every row against the same date.
                List<MissedWeeksRow> rows = MissedWeeksRules.Find(PrineZoDatabase.Instance.LoadMissedWeeksVisits(settings), settings, today);
                Dictionary<int, MissedWeeksHold> holds = new Dictionary<int, MissedWeeksHold>();
                // Holds are keyed by person; if a person has two holds, the later one in the
                // loaded order wins.
                foreach (MissedWeeksHold hold in PrineZoDatabase.Instance.LoadMissedWeeksHolds()) holds[hold.PersonId] = hold;
                // ToDictionary throws on duplicate keys, so only the first record for each person
                // id is kept.
                Dictionary<int, MissedWeeksPerson> people = PrineZoDatabase.Instance
                    .LoadMissedWeeksPeople(rows.Select(row => row.PersonId).ToList())
                    .GroupBy(person => person.PersonId)
                    .ToDictionary(group => group.Key, group => group.First());

                _lines = new List<MissedWeeksLine>();
                ListViewPeople.BeginUpdate();
                ListViewPeople.Items.Clear();
                int snoozed = 0;
                foreach (MissedWeeksRow row in rows)
                {
                    // If the person has no hold, the value is null and is passed to IsHeld as it
                    // is.
                    holds.TryGetValue(row.PersonId, out MissedWeeksHold? hold);
                    bool held = MissedWeeksRules.IsHeld(hold, today);
                    // Held rows are counted before the skip, so the status line can report people
                    // it hid.
                    if (held) snoozed++;
                    if (held && !CheckBoxShowSnoozed.Checked) continue;
                    people.TryGetValue(row.PersonId, out MissedWeeksPerson? person);
                    // A held hold that is not dismissed is expected to carry an Until date.
                    string snooze = !held ? string.Empty
                        : hold!.Dismissed ? "Off the list"
                        : "Until " + hold.Until!.Value.ToString("d", CultureInfo.CurrentCulture);
                    MissedWeeksLine line = new MissedWeeksLine
                    {
                        Name = person == null ? "Person " + row.PersonId : MissedWeeksRules.PersonName(person.PreferredName, person.FirstName, person.LastName),
                        Household = person?.Household ?? string.Empty,
                        LastAttended = row.LastAttended,
                        Place = MissedWeeksRules.PlaceLabel(row.Source, row.Place, "Child check-in", "Adult kiosk", "Worship", "Group", "Sunday School"),
                        WeeksMissed = row.WeeksMissed,
                        Snooze = snooze,
                    };
                    _lines.Add(line);
                    ListViewItem item = new ListViewItem(new[]
                    {
                        line.Name, line.Household, line.LastAttended.ToString("d", CultureInfo.CurrentCulture), line.Place,
                        line.WeeksMissed.ToString(CultureInfo.CurrentCulture), person?.Phone ?? string.Empty, line.Snooze,
                    })
                    {
                        // The person id lives in Tag; SelectedPersonId reads it back from here.
                        Tag = row.PersonId,
                    };
                    ListViewPeople.Items.Add(item);
                }
                ListViewPeople.EndUpdate();
                // One row gives "1 person on the list."; three rows with two hidden holds give "3
                // people on the list. 2 snoozed or taken off." When Show snoozed is ticked, the
                // second sentence is left out.
                LabelStatus.Text = _lines.Count + (_lines.Count == 1 ? " person" : " people") + " on the list."
                    + (snoozed > 0 && !CheckBoxShowSnoozed.Checked ? " " + snoozed + " snoozed or taken off." : string.Empty);
            }
            catch (Exception exception)
            {
                // The error is logged and shown only in the status label; no dialog appears.
                SimpleFileLogger.LogError("Missed weeks list could not be filled", exception);
                LabelStatus.Text = "The list could not be read.";
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private int SelectedPersonId()
        {
            // Returns 0 when nothing is selected or the tag is not an int; MultiSelect is off, so
            // at most one row can be selected.
            return ListViewPeople.SelectedItems.Count == 1 && ListViewPeople.SelectedItems[0].Tag is int id ? id : 0;
        }

        private void ButtonApply_Click(object sender, EventArgs e)
        {
            if (_forScreenshot) return;
            MissedWeeksSettings settings = ReadSettings();
            // If the save fails, a warning is shown, but the list is still refreshed from the
            // values on screen.
            if (!PrineZoDatabase.Instance.SaveMissedWeeksSettings(settings))
                OwnedDialog.ShowMessage(this, "The settings could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Writes the normalized values back to the controls, so the boxes show the rules that
            // were actually used.
            LoadSettings(settings);
            FillList();
        }

        private void ButtonOpenPerson_Click(object sender, EventArgs e)
        {
            int personId = SelectedPersonId();
            if (personId <= 0) return;
            PickedPersonId = personId;
            // OK tells ShowForStaff to return PickedPersonId; it is set before the dialog closes.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonSnooze_Click(object sender, EventArgs e)
        {
            int personId = SelectedPersonId();
            if (personId <= 0) return;
            // The date picker opens 28 days from today.
            using (FormMissedWeeksUntil until = new FormMissedWeeksUntil(DateTime.Today.AddDays(28)))
            {
                // A cancelled date choice returns early and does not refresh the list.
                if (OwnedDialog.Show(this, until) != DialogResult.OK) return;
                // false marks a snooze that ends on the chosen date rather than a dismissal.
                if (!PrineZoDatabase.Instance.SaveMissedWeeksHold(personId, false, until.ChosenDate))
                    OwnedDialog.ShowMessage(this, "The snooze could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            FillList();
        }

        private void ButtonDismiss_Click(object sender, EventArgs e)
        {
            int personId = SelectedPersonId();
            if (personId <= 0) return;
            // true with no date takes the person off the list with no end date.
            if (!PrineZoDatabase.Instance.SaveMissedWeeksHold(personId, true, null))
                OwnedDialog.ShowMessage(this, "The change could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            FillList();
        }

        private void ButtonClearHold_Click(object sender, EventArgs e)
        {
            int personId = SelectedPersonId();
            if (personId <= 0) return;
            // Removes any snooze or dismissal, so the person shows again if Find still returns
            // them.
            if (!PrineZoDatabase.Instance.ClearMissedWeeksHold(personId))
                OwnedDialog.ShowMessage(this, "The change could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            FillList();
        }

        private void ButtonExport_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "missed-weeks.csv" })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                try
                {
                    // The phone column is shown on screen but is not part of the lines or the
                    // headers, so it is not written to the CSV.
                    File.WriteAllText(dialog.FileName, MissedWeeksRules.ToCsv(_lines, "Name", "Household", "Last attended", "Place", "Weeks missed", "Snooze"));
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Missed weeks CSV could not be saved", exception);
                    OwnedDialog.ShowMessage(this, "The file could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
    }
}
