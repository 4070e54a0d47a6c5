/*
 * Edits a monthly deacon rotation: an ordered list of person ids, plus an anchor month and year
 * from which the months are counted. It also shows a twelve-month forecast and who serves this
 * month. The constructor hosts a person picker in the body panel, loads the rotation and lays the
 * page out. Each edit (add, remove, move, or an anchor change) first changes _personIds or the
 * anchor controls. It then calls RefreshLists to redraw both lists and the current-deacon label,
 * and SaveRotation to write everything back. _loading and _canSave gate saving, so filling
 * controls never writes and a failed read never overwrites the stored rotation.
 */
using PrineZo.CustomControls;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    public class FormDeacon : Form
    {
        // While this is true, suppresses save handlers
        private bool _loading = true;
        // The rotation exactly as it is in the database
        private readonly List<int> _personIds = new List<int>();
        // Display names for people in the rotation
        private readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        // Chooses the person added to the rotation
        private readonly PersonNameContactControl _personPicker = new PersonNameContactControl();
        // False when the rotation table could not be read. A failed read must
        // look different from an empty rotation, or the next save would erase it
        private bool _canSave;

        private IContainer components;
        private Label LabelHeading;
        private Label LabelInstructions;
        private ListBox ListBoxRotation;
        private RockPillButton ButtonAddDeacon;
        private RockPillButton ButtonRemoveDeacon;
        private RockPillButton ButtonMoveUp;
        private RockPillButton ButtonMoveDown;
        private Label LabelAnchor;
        private ComboBox ComboBoxAnchorMonth;
        private NumericUpDown NumericUpDownAnchorYear;
        private Label LabelCurrentDeacon;
        private Label LabelUpcoming;
        private ListBox ListBoxUpcoming;
        private RockPillButton ButtonCloseDeacon;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;

        public FormDeacon()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // In the designer, the method returns before the picker is hosted and before the
            // database is read, so only the static controls appear there.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            // The picker must be in PanelBody before ArrangeHosted runs, because ArrangeHosted
            // sets its bounds and docks its match list.
            _personPicker.PlaceNamesOnly(PanelBody, 16, 380, 520);
            LoadRotation();
            PanelBody.Resize += (_, _) => ArrangeHosted();
            ArrangeHosted();
            // Runs last, once every control, including the hosted picker, has been placed.
            TeamsEditAccess.ApplyViewOnly(this);
        }

        // Sizes the page to the panel and places the picker with its match
        // list composed under it
        private bool _arranging;
        /// <summary>
        /// The panel size and DPI that the current layout was built for; ArrangeHosted compares
        /// against them to skip repeat work.
        /// </summary>
        private System.Drawing.Size _arrangedFor;
        private int _arrangedDpi;

        private void ArrangeHosted()
        {
            // Setting bounds below can resize PanelBody, which raises Resize and calls this method
            // again; the flag stops that re-entry.
            if (_arranging)
            {
                return;
            }
            Size client = PanelBody.ClientSize;
            // Nothing is rearranged until the size or the DPI changes
            int dpi = HostedPageScale.DpiOf(PanelBody);
            // Panels smaller than 400 by 200 are left as they are, as is a panel whose size and
            // DPI match the last arrangement.
            if (client.Width < 400 || client.Height < 200
                || (client == _arrangedFor && dpi == _arrangedDpi))
            {
                return;
            }
            _arranging = true;
            try
            {
                // Scrolling is turned off first and the panel re-measured
                PanelBody.AutoScroll = false;
                // Without scroll bars the client area can be larger, so the size is read again
                // before the plan is made.
                client = PanelBody.ClientSize;
                var chrome = HostedPageScale.Measure(PanelBody, LabelAnchor, LabelInstructions,
                    ComboBoxAnchorMonth, NumericUpDownAnchorYear, ButtonAddDeacon,
                    _personPicker.SuggestionRowHeight);

                // Every bound assigned below comes from this one plan, which is computed from the
                // client size and the measured chrome.
                DeaconHostLayout.Plan p = DeaconHostLayout.Arrange(client.Width,
                    client.Height, chrome);

                LabelInstructions.Bounds = p.Instructions;
                ButtonAddDeacon.Bounds = p.Add;
                ButtonRemoveDeacon.Bounds = p.Remove;
                ButtonMoveUp.Bounds = p.MoveUp;
                ButtonMoveDown.Bounds = p.MoveDown;
                ListBoxRotation.Bounds = p.Rotation;
                LabelAnchor.Bounds = p.AnchorLabel;
                ComboBoxAnchorMonth.Bounds = p.AnchorMonth;
                NumericUpDownAnchorYear.Bounds = p.AnchorYear;
                LabelCurrentDeacon.Bounds = p.Current;
                LabelUpcoming.Bounds = p.UpcomingLabel;
                ListBoxUpcoming.Bounds = p.UpcomingList;
                // The minimum size is set to the planned size before the bounds are assigned.
                _personPicker.MinimumSize = new Size(p.Picker.Width, p.Picker.Height);
                _personPicker.Bounds = p.Picker;
                // The last argument is the gap between the picker and its match list. For example,
                // a picker bottom of 300 and a match-list top of 312 give a gap of 12.
                _personPicker.DockMatchesUnder(_personPicker,
                    Strings.PersonNameContactControl__matchCaption_Text,
                    p.MatchList.X, p.MatchList.Width, p.MatchList.Height,
                    p.MatchList.Top - p.Picker.Bottom);

                // List contrast and label colours are reapplied each time the layout is rebuilt.
                HostedListContrast.Apply(ListBoxRotation);
                HostedListContrast.Apply(ListBoxUpcoming);
                LabelInstructions.ForeColor = RockTheme.Label;
                LabelAnchor.ForeColor = RockTheme.Label;
                LabelCurrentDeacon.ForeColor = RockTheme.Label;
                LabelUpcoming.ForeColor = RockTheme.Label;

                // Last, so anything the picker re-measures stays
                _arrangedFor = PanelBody.ClientSize;
                _arrangedDpi = dpi;
            }
            finally
            {
                _arranging = false;
            }
        }

        // Loads the stored rotation and anchor month
        private void LoadRotation()
        {
            // Filling the combo and setting the year raise their change handlers; with _loading
            // set, those handlers neither refresh nor save.
            _loading = true;
            try
            {
                // Refilling the combo clears its items, so no month is selected when the branches
                // below are reached.
                FillAnchorMonths();
                _personIds.Clear();
                _names.Clear();

                List<DeaconsDatabase.DeaconRotationEntry> entries = DeaconsDatabase.Instance.GetMonthRotation();
                // A null result means the read failed, while an empty list is a valid empty
                // rotation; only the null case turns saving off.
                if (entries is null)
                {
                    _canSave = false;
                    RefreshLists();
                    return;
                }
                _canSave = true;

                foreach (DeaconsDatabase.DeaconRotationEntry entry in entries)
                {
                    _personIds.Add(entry.PersonId);
                    // Each entry keeps its place in the order; a blank name falls back to "Person"
                    // and the id.
                    _names[entry.PersonId] = string.IsNullOrWhiteSpace(entry.Name)
                        ? "Person " + entry.PersonId
                        : entry.Name;
                }

                // The anchor is taken from the first entry only. A month outside 1 to 12 is
                // treated like an empty rotation and falls to the branch below.
                if (entries.Count > 0 && entries[0].AnchorMonth >= 1 && entries[0].AnchorMonth <= 12)
                {
                    ComboBoxAnchorMonth.SelectedIndex = entries[0].AnchorMonth - 1;
                    decimal anchorYear = entries[0].AnchorYear;
                    // Setting Value outside Minimum and Maximum throws, so the stored year is
                    // clamped to the control's range first. A year below Minimum shows as Minimum.
                    if (anchorYear < NumericUpDownAnchorYear.Minimum)
                    {
                        anchorYear = NumericUpDownAnchorYear.Minimum;
                    }
                    if (anchorYear > NumericUpDownAnchorYear.Maximum)
                    {
                        anchorYear = NumericUpDownAnchorYear.Maximum;
                    }
                    NumericUpDownAnchorYear.Value = anchorYear;
                }
                else if (ComboBoxAnchorMonth.SelectedIndex < 0)
                {
                    // An empty rotation starts this month
                    ComboBoxAnchorMonth.SelectedIndex = DateTime.Today.Month - 1;
                    NumericUpDownAnchorYear.Value = DateTime.Today.Year;
                }

                RefreshLists();
            }
            finally
            {
                _loading = false;
            }
        }

        // Rebuilds the rotation list and the forecast
        private void RefreshLists()
        {
            // Clearing the items drops the selection, so the index is kept here and restored if it
            // still fits.
            int selected = ListBoxRotation.SelectedIndex;

            ListBoxRotation.Items.Clear();
            for (int i = 0; i < _personIds.Count; i++)
            {
                // Rows are numbered from 1, for example "1. " followed by the decorated name of
                // the first person.
                ListBoxRotation.Items.Add((i + 1) + ". "
                    + BackgroundCheckLookup.Decorate(NameOf(_personIds[i]), _personIds[i]));
            }
            if (selected >= 0 && selected < ListBoxRotation.Items.Count)
            {
                ListBoxRotation.SelectedIndex = selected;
            }

            ListBoxUpcoming.Items.Clear();
            int month = AnchorMonth();
            int year = AnchorYear();
            // AnchorMonth returns 0 when no month is selected, so month < 1 means there is no
            // anchor to count from.
            if (_personIds.Count == 0 || month < 1)
            {
                LabelCurrentDeacon.Text = "Deacon this month: nobody scheduled";
                return;
            }

            // The forecast starts at the anchor month, not at today, and covers twelve consecutive
            // months.
            DateTime first = new DateTime(year, month, 1);
            for (int i = 0; i < 12; i++)
            {
                DateTime shown = first.AddMonths(i);
                int index = DeaconsDatabase.RotationIndex(shown.Year, shown.Month, year, month, _personIds.Count);
                // -1 means nobody is scheduled
                string who = index < 0 ? "nobody scheduled"
                    : BackgroundCheckLookup.Decorate(NameOf(_personIds[index]), _personIds[index]);
                ListBoxUpcoming.Items.Add(
                    shown.ToString("MMMM yyyy", CultureInfo.CurrentCulture) + " — " + who);
            }

            // The current deacon is found the same way, using today's year and month against the
            // anchor.
            int currentIndex = DeaconsDatabase.RotationIndex(DateTime.Today.Year, DateTime.Today.Month, year, month, _personIds.Count);
            string current = currentIndex < 0 ? "nobody scheduled"
                : BackgroundCheckLookup.Decorate(NameOf(_personIds[currentIndex]), _personIds[currentIndex]);
            LabelCurrentDeacon.Text = "Deacon this month: " + current;
        }

        // Writes the whole rotation and anchor month to the database
        private void SaveRotation()
        {
            // A failed read left the page blank. Writing from a blank page
            // would destroy the rotation the database still holds
            if (_loading || !_canSave)
            {
                return;
            }
            // When access is blocked, nothing is written, although the in-memory list and the
            // display already show the edit.
            if (TeamsEditAccess.Block(this))
            {
                return;
            }
            // The whole list and the anchor are written in one call, so the stored order always
            // matches _personIds.
            DeaconsDatabase.Instance.ReplaceMonthRotation(_personIds, AnchorYear(), AnchorMonth());
        }

        /// <summary>
        /// Rebuilds the month names for the current culture and keeps the selected month by its
        /// index. _loading keeps the re-selection from saving.
        /// </summary>
        public void RefreshCaptureCulture()
        {
            // Read before FillAnchorMonths, because clearing the items resets the selection.
            int selectedMonth = ComboBoxAnchorMonth.SelectedIndex;
            _loading = true;
            try
            {
                FillAnchorMonths();
                if (selectedMonth >= 0 && selectedMonth < ComboBoxAnchorMonth.Items.Count)
                {
                    ComboBoxAnchorMonth.SelectedIndex = selectedMonth;
                }
                RefreshLists();
            }
            finally
            {
                _loading = false;
            }
        }

        private void FillAnchorMonths()
        {
            ComboBoxAnchorMonth.Items.Clear();
            for (int month = 1; month <= 12; month++)
            {
                ComboBoxAnchorMonth.Items.Add(
                    CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
            }
        }

        // The anchor month and year as typed
        private int AnchorMonth() => ComboBoxAnchorMonth.SelectedIndex + 1;
        /// <summary>
        /// The year control stores a decimal, which is cast here to an int.
        /// </summary>
        private int AnchorYear() => (int)NumericUpDownAnchorYear.Value;

        // Display name for a person, or a fallback when the name is unknown
        private string NameOf(int personId)
        {
            // Names come from the cache filled at load or on add; an id missing from it, or a
            // blank name, gets the "Person" fallback.
            if (!_names.TryGetValue(personId, out string name) || string.IsNullOrWhiteSpace(name))
            {
                return "Person " + personId;
            }
            return name;
        }

        private void ButtonAddDeacon_Click(object sender, EventArgs e)
        {
            // The picker is given the current ids before the chosen person is read.
            _personPicker.HidePeopleAlreadyInGroup(_personIds);
            // When no person is chosen, or the id is zero or negative, the method shows a message
            // and adds nothing.
            if (!(_personPicker.ChosenPerson is PeopleDatabase.Person person) || person.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _personIds.Add(person.PersonId);
            _names[person.PersonId] = PersonName(person);
            _personPicker.ClearPerson();
            RefreshLists();
            // The new person is the last row, so it is selected to show where it went.
            ListBoxRotation.SelectedIndex = ListBoxRotation.Items.Count - 1;
            SaveRotation();
        }

        private void ButtonRemoveDeacon_Click(object sender, EventArgs e)
        {
            int index = ListBoxRotation.SelectedIndex;
            if (index < 0 || index >= _personIds.Count)
            {
                return;
            }

            _personIds.RemoveAt(index);
            RefreshLists();
            if (ListBoxRotation.Items.Count > 0)
            {
                // The selection stays at the same position, or moves to the new last row. Removing
                // index 4 of 5 rows leaves 4 rows, and index 3 is selected.
                ListBoxRotation.SelectedIndex = Math.Min(index, ListBoxRotation.Items.Count - 1);
            }
            SaveRotation();
        }

        private void ButtonMoveUp_Click(object sender, EventArgs e) => MoveSelected(-1);

        private void ButtonMoveDown_Click(object sender, EventArgs e) => MoveSelected(1);

        // Moves the selected deacon up or down by one row, then re-selects it
        // so repeated moves walk it all the way to the end of the rotation
        private void MoveSelected(int delta)
        {
            // Nothing moves with no selection, or past either end. For example, index 0 with delta
            // -1 gives -1 and returns.
            int index = ListBoxRotation.SelectedIndex;
            int newIndex = index + delta;
            if (index < 0 || newIndex < 0 || newIndex >= _personIds.Count)
            {
                return;
            }

            // Removing and then inserting swaps the person with its neighbour. For [A,B,C] with
            // index 1 and delta 1, B is removed to give [A,C] and inserted at 2 to give [A,C,B].
            int personId = _personIds[index];
            _personIds.RemoveAt(index);
            _personIds.Insert(newIndex, personId);
            RefreshLists();
            ListBoxRotation.SelectedIndex = newIndex;
            SaveRotation();
        }

        private void ComboBoxAnchorMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while the form fills or refreshes the combo, so programmatic selection
            // neither redraws nor saves.
            if (_loading)
            {
                return;
            }
            RefreshLists();
            SaveRotation();
        }

        private void NumericUpDownAnchorYear_ValueChanged(object sender, EventArgs e)
        {
            // Skipped during loading, so clamping or setting the stored year does not write it
            // straight back.
            if (_loading)
            {
                return;
            }
            RefreshLists();
            SaveRotation();
        }

        private void ButtonCloseDeacon_Click(object sender, EventArgs e) => Close();

        // Preferred name first, then last name
        private static string PersonName(PeopleDatabase.Person person)
        {
            // The preferred name replaces the first name only when it is not blank.
            string first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
            // Trim removes the extra space when either part is missing.
            string name = ((first ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
            // When both parts are empty, the name is "Person" followed by the id, for example
            // "Person 7".
            return string.IsNullOrEmpty(name) ? "Person " + person.PersonId : name;
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Shows built-in help under the "deacons" key, using the form's title and this text.
            TeamHelp.ShowBuiltIn(this, "deacons", Strings.Deacon_Form_Text, "Deacons of the month are served in the order shown, one month at a time, starting at the month and year on this window.\r\n\r\nAdd Deacon chooses a person. Remove takes the selected person off the list. Move Up and Move Down change the order.\r\n\r\nAfter the last deacon, the next month returns to the first.\r\n\r\nClose returns to Announcements.");
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it was created and the call comes from Dispose
            // rather than a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the design-time layout. At run time ArrangeHosted replaces the panel controls'
        /// bounds, and FillAnchorMonths replaces the fixed English month names.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelHeading = new Label();
            LabelInstructions = new Label();
            ListBoxRotation = new ListBox();
            ButtonAddDeacon = new RockPillButton();
            ButtonRemoveDeacon = new RockPillButton();
            ButtonMoveUp = new RockPillButton();
            ButtonMoveDown = new RockPillButton();
            LabelAnchor = new Label();
            ComboBoxAnchorMonth = new ComboBox();
            NumericUpDownAnchorYear = new NumericUpDown();
            LabelCurrentDeacon = new Label();
            LabelUpcoming = new Label();
            ListBoxUpcoming = new ListBox();
            ButtonCloseDeacon = new RockPillButton();
            ((ISupportInitialize)NumericUpDownAnchorYear).BeginInit();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // LabelHeading
            //
            LabelHeading.Font = new Font("Segoe UI", 20F, FontStyle.Bold);
            LabelHeading.Location = new Point(16, 12);
            LabelHeading.Name = "LabelHeading";
            LabelHeading.Visible = false;
            LabelHeading.Size = new Size(860, 36);
            LabelHeading.TabIndex = 0;
            LabelHeading.Text = Strings.Deacon_LabelHeading_Text;
            //
            // LabelInstructions
            //
            LabelInstructions.Font = new Font("Segoe UI", 12F);
            LabelInstructions.Location = new Point(16, 12);
            LabelInstructions.Name = "LabelInstructions";
            LabelInstructions.Size = new Size(860, 72);
            LabelInstructions.TabIndex = 1;
            LabelInstructions.Text = Strings.Deacon_LabelInstructions_Text;
            //
            // ListBoxRotation
            //
            ListBoxRotation.Font = new Font("Segoe UI", 14F);
            ListBoxRotation.IntegralHeight = false;
            ListBoxRotation.Location = new Point(16, 92);
            ListBoxRotation.Name = "ListBoxRotation";
            ListBoxRotation.Size = new Size(520, 280);
            ListBoxRotation.TabIndex = 2;
            //
            // ButtonAddDeacon
            //
            ButtonAddDeacon.BackColor = Color.WhiteSmoke;
            ButtonAddDeacon.FlatStyle = FlatStyle.Popup;
            ButtonAddDeacon.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAddDeacon.Location = new Point(548, 92);
            ButtonAddDeacon.Name = "ButtonAddDeacon";
            ButtonAddDeacon.CenterText = true;
            ButtonAddDeacon.IsLight = true;
            ButtonAddDeacon.ForeColor = RockTheme.Header;
            ButtonAddDeacon.Size = new Size(340, 48);
            ButtonAddDeacon.TabIndex = 3;
            ButtonAddDeacon.Text = Strings.Deacon_ButtonAddDeacon_Text;
            ButtonAddDeacon.UseVisualStyleBackColor = false;
            ButtonAddDeacon.Click += ButtonAddDeacon_Click;
            //
            // ButtonRemoveDeacon
            //
            ButtonRemoveDeacon.BackColor = Color.WhiteSmoke;
            ButtonRemoveDeacon.FlatStyle = FlatStyle.Popup;
            ButtonRemoveDeacon.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonRemoveDeacon.Location = new Point(548, 156);
            ButtonRemoveDeacon.Name = "ButtonRemoveDeacon";
            ButtonRemoveDeacon.CenterText = true;
            ButtonRemoveDeacon.IsPrimary = false;
            ButtonRemoveDeacon.IsLight = false;
            ButtonRemoveDeacon.IsDanger = true;
            ButtonRemoveDeacon.ForeColor = RockTheme.Danger;
            ButtonRemoveDeacon.Size = new Size(340, 48);
            ButtonRemoveDeacon.TabIndex = 4;
            ButtonRemoveDeacon.Text = Strings.Deacon_ButtonRemoveDeacon_Text;
            ButtonRemoveDeacon.UseVisualStyleBackColor = false;
            ButtonRemoveDeacon.Click += ButtonRemoveDeacon_Click;
            //
            // ButtonMoveUp
            //
            ButtonMoveUp.BackColor = Color.WhiteSmoke;
            ButtonMoveUp.FlatStyle = FlatStyle.Popup;
            ButtonMoveUp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMoveUp.Location = new Point(548, 220);
            ButtonMoveUp.Name = "ButtonMoveUp";
            ButtonMoveUp.CenterText = true;
            ButtonMoveUp.IsLight = true;
            ButtonMoveUp.ForeColor = RockTheme.Header;
            ButtonMoveUp.Size = new Size(340, 48);
            ButtonMoveUp.TabIndex = 5;
            ButtonMoveUp.Text = Strings.Deacon_ButtonMoveUp_Text;
            ButtonMoveUp.UseVisualStyleBackColor = false;
            ButtonMoveUp.Click += ButtonMoveUp_Click;
            //
            // ButtonMoveDown
            //
            ButtonMoveDown.BackColor = Color.WhiteSmoke;
            ButtonMoveDown.FlatStyle = FlatStyle.Popup;
            ButtonMoveDown.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMoveDown.Location = new Point(548, 284);
            ButtonMoveDown.Name = "ButtonMoveDown";
            ButtonMoveDown.CenterText = true;
            ButtonMoveDown.IsLight = true;
            ButtonMoveDown.ForeColor = RockTheme.Header;
            ButtonMoveDown.Size = new Size(340, 48);
            ButtonMoveDown.TabIndex = 6;
            ButtonMoveDown.Text = Strings.Deacon_ButtonMoveDown_Text;
            ButtonMoveDown.UseVisualStyleBackColor = false;
            ButtonMoveDown.Click += ButtonMoveDown_Click;
            //
            // LabelAnchor
            //
            LabelAnchor.Font = new Font("Segoe UI", 14F);
            LabelAnchor.Location = new Point(16, 388);
            LabelAnchor.Name = "LabelAnchor";
            LabelAnchor.Size = new Size(216, 32);
            LabelAnchor.TabIndex = 7;
            LabelAnchor.Text = Strings.Deacon_LabelAnchor_Text;
            //
            // ComboBoxAnchorMonth
            //
            ComboBoxAnchorMonth.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxAnchorMonth.Font = new Font("Segoe UI", 14F);
            ComboBoxAnchorMonth.Items.AddRange(new object[]
            {
                "January", "February", "March", "April", "May", "June",
                "July", "August", "September", "October", "November", "December"
            });
            ComboBoxAnchorMonth.Location = new Point(236, 384);
            ComboBoxAnchorMonth.Name = "ComboBoxAnchorMonth";
            ComboBoxAnchorMonth.Size = new Size(168, 33);
            ComboBoxAnchorMonth.TabIndex = 8;
            ComboBoxAnchorMonth.SelectedIndexChanged += ComboBoxAnchorMonth_SelectedIndexChanged;
            //
            // NumericUpDownAnchorYear
            //
            NumericUpDownAnchorYear.Font = new Font("Segoe UI", 14F);
            NumericUpDownAnchorYear.Location = new Point(416, 384);
            NumericUpDownAnchorYear.Maximum = new decimal(new int[] { 2100, 0, 0, 0 });
            NumericUpDownAnchorYear.Minimum = new decimal(new int[] { 2000, 0, 0, 0 });
            NumericUpDownAnchorYear.Name = "NumericUpDownAnchorYear";
            NumericUpDownAnchorYear.Size = new Size(120, 32);
            NumericUpDownAnchorYear.TabIndex = 9;
            NumericUpDownAnchorYear.Value = new decimal(new int[] { 2026, 0, 0, 0 });
            NumericUpDownAnchorYear.ValueChanged += NumericUpDownAnchorYear_ValueChanged;
            //
            // LabelCurrentDeacon
            //
            LabelCurrentDeacon.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            LabelCurrentDeacon.Location = new Point(16, 428);
            LabelCurrentDeacon.Name = "LabelCurrentDeacon";
            LabelCurrentDeacon.Size = new Size(860, 32);
            LabelCurrentDeacon.TabIndex = 10;
            LabelCurrentDeacon.Text = Strings.Deacon_LabelCurrentDeacon_Text;
            //
            // LabelUpcoming
            //
            LabelUpcoming.Font = new Font("Segoe UI", 14F);
            LabelUpcoming.Location = new Point(16, 464);
            LabelUpcoming.Name = "LabelUpcoming";
            LabelUpcoming.Size = new Size(400, 28);
            LabelUpcoming.TabIndex = 11;
            LabelUpcoming.Text = Strings.Deacon_LabelUpcoming_Text;
            //
            // ListBoxUpcoming
            //
            ListBoxUpcoming.Font = new Font("Segoe UI", 12F);
            ListBoxUpcoming.IntegralHeight = false;
            ListBoxUpcoming.Location = new Point(16, 496);
            ListBoxUpcoming.Name = "ListBoxUpcoming";
            ListBoxUpcoming.Size = new Size(680, 88);
            ListBoxUpcoming.TabIndex = 12;
            //
            // ButtonCloseDeacon
            //
            ButtonCloseDeacon.BackColor = Color.WhiteSmoke;
            ButtonCloseDeacon.FlatStyle = FlatStyle.Popup;
            ButtonCloseDeacon.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCloseDeacon.Location = new Point(724, 12);
            ButtonCloseDeacon.Name = "ButtonCloseDeacon";
            ButtonCloseDeacon.CenterText = true;
            ButtonCloseDeacon.IsLight = true;
            ButtonCloseDeacon.ForeColor = RockTheme.Header;
            ButtonCloseDeacon.Size = new Size(160, 48);
            ButtonCloseDeacon.TabIndex = 13;
            ButtonCloseDeacon.Text = Strings.Deacon_ButtonCloseDeacon_Text;
            ButtonCloseDeacon.UseVisualStyleBackColor = false;
            ButtonCloseDeacon.Click += ButtonCloseDeacon_Click;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(900, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Deacon_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(630, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Deacon_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(900, 640);
            PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 704);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonCloseDeacon);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Size = new Size(900, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonHelp
            //
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(592, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.Deacon_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // FormDeacon
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCloseDeacon;
            ClientSize = new Size(900, 776);
            PanelBody.Controls.Add(LabelHeading);
            PanelBody.Controls.Add(LabelInstructions);
            PanelBody.Controls.Add(ListBoxRotation);
            PanelBody.Controls.Add(ButtonAddDeacon);
            PanelBody.Controls.Add(ButtonRemoveDeacon);
            PanelBody.Controls.Add(ButtonMoveUp);
            PanelBody.Controls.Add(ButtonMoveDown);
            PanelBody.Controls.Add(LabelAnchor);
            PanelBody.Controls.Add(ComboBoxAnchorMonth);
            PanelBody.Controls.Add(NumericUpDownAnchorYear);
            PanelBody.Controls.Add(LabelCurrentDeacon);
            PanelBody.Controls.Add(LabelUpcoming);
            PanelBody.Controls.Add(ListBoxUpcoming);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = NumericUpDownAnchorYear;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDeacon";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Deacon_Form_Text;
            TopMost = true;
            ((ISupportInitialize)NumericUpDownAnchorYear).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
