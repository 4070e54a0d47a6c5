/*
 * Shows a modal dialog that lists, adds and removes blockout date spans for one person picked
 * through the name control. Picking a person runs Reload, which refills `_spans` and the list box
 * together and in the same order, so a list index points straight at its span. SaveSpan and
 * RemoveSpan first ask TeamsEditAccess whether editing is blocked, then check the input (TryDate,
 * BlockoutRules.TryRange), write through BlockoutDatabase and call Reload. Each calendar button
 * opens Pick, which writes the chosen date back into its own month/day box and year spinner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormPersonBlockouts : Form
    {
        private readonly PersonNameContactControl _picker = new PersonNameContactControl();
        /// <summary>
        /// Holds the spans behind `_list`, index for index. Reload fills both in one loop, and
        /// RemoveSpan relies on that to turn a selected row into a BlockoutId.
        /// </summary>
        private readonly List<BlockoutSpan> _spans = new List<BlockoutSpan>();
        /// <summary>
        /// Each date is split into a month/day text box and a year spinner. TryDate joins the two,
        /// and the year always comes from the spinner.
        /// </summary>
        private readonly TextBox _startMonth;
        private readonly NumericUpDown _startYear;
        private readonly TextBox _endMonth;
        private readonly NumericUpDown _endYear;
        private readonly TextBox _note;
        private readonly ListBox _list;
        private static readonly Color Ink = Color.FromArgb(17, 17, 17);

        /// <summary>
        /// The `using` block disposes the form once the modal call returns, so the dialog lives
        /// only for a single showing.
        /// </summary>
        public static void Open(Form owner, int personId)
        {
            using (FormPersonBlockouts form = new FormPersonBlockouts(personId))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>
        /// Every control is placed by hand at absolute coordinates inside a fixed 840x680 client
        /// area. Moving one control can overlap its neighbours.
        /// </summary>
        public FormPersonBlockouts(int personId)
        {
            Text = Strings.Get("Blockout_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(840, 680);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ForeColor = Ink;
            Font = new Font("Segoe UI", 12F);

            Label title = new Label
            {
                Text = Strings.Get("Blockout_Title"),
                Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold),
                ForeColor = Ink,
                BackColor = Color.White,
                Location = new Point(16, 12),
                Size = new Size(800, 36)
            };
            Controls.Add(title);

            _picker.PlaceNamesOnly(this, 16, 56, 800);
            // Any person change reloads the span list, so the list never shows another person's
            // spans.
            _picker.PersonChosen += delegate { Reload(); };

            Label startLabel = Caption("Blockout_Start", 16, 148);
            // The start row has the month box at x 16, its calendar button at 148 and the year
            // spinner at 204. The end row repeats this layout from x 420.
            _startMonth = DateBox("StartMonth", 16, 184, "Blockout_StartMonth_ToolTip");
            _startYear = YearBox("StartYear", 204, 184, "Blockout_StartYear_ToolTip");
            AddPick("ButtonStartPick", "Blockout_StartPick", "Blockout_StartPick_ToolTip", 148, 178,
                _startMonth, _startYear);

            Label endLabel = Caption("Blockout_End", 420, 148);
            _endMonth = DateBox("EndMonth", 420, 184, "Blockout_EndMonth_ToolTip");
            _endYear = YearBox("EndYear", 608, 184, "Blockout_EndYear_ToolTip");
            AddPick("ButtonEndPick", "Blockout_EndPick", "Blockout_EndPick_ToolTip", 552, 178,
                _endMonth, _endYear);

            // Caption returns an unattached label, so the labels are added here. DateBox, YearBox
            // and AddPick add their own controls.
            Controls.Add(startLabel);
            Controls.Add(endLabel);

            Label noteLabel = Caption("Blockout_Note", 16, 232);
            Controls.Add(noteLabel);
            _note = new TextBox
            {
                Name = "Note",
                Location = new Point(16, 264),
                Size = new Size(800, 72),
                Multiline = true,
                Font = new Font("Segoe UI", 12F),
                BackColor = Color.White,
                ForeColor = Ink,
                MaxLength = 500
            };
            LorleVelToolTips.Set(_note, "Blockout_Note_ToolTip");
            Controls.Add(_note);

            Label listLabel = Caption("Blockout_ListLabel", 16, 348);
            Controls.Add(listLabel);
            // With IntegralHeight off, the list keeps its exact 200-pixel height instead of
            // snapping to whole rows.
            _list = new ListBox
            {
                Name = "ListBlockouts",
                Location = new Point(16, 384),
                Size = new Size(800, 200),
                Font = new Font("Segoe UI", 12F),
                BackColor = Color.White,
                ForeColor = Ink,
                IntegralHeight = false
            };
            LorleVelToolTips.Set(_list, "Blockout_List_ToolTip");
            Controls.Add(_list);

            RockPillButton save = Pill("ButtonSave", "Blockout_Save", "Blockout_Save_ToolTip", 16, 604,
                Color.FromArgb(21, 128, 61), Color.White);
            RockPillButton remove = Pill("ButtonRemove", "Blockout_Remove", "Blockout_Remove_ToolTip", 240, 604,
                Color.FromArgb(185, 28, 28), Color.White);
            RockPillButton close = Pill("ButtonClose", "Blockout_Close", "Blockout_Close_ToolTip", 620, 604,
                Color.FromArgb(29, 78, 216), Color.White);

            save.Click += delegate { SaveSpan(); };
            remove.Click += delegate { RemoveSpan(); };
            close.Click += delegate { Close(); };
            // Enter triggers the save handler and Escape triggers the close handler.
            AcceptButton = save;
            CancelButton = close;

            // A person is shown in the picker only when the caller passes a positive id and the
            // lookup returns a person with a positive id. Otherwise the picker stays empty.
            if (personId > 0)
            {
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId, false);
                if (person.PersonId > 0)
                    _picker.ShowPerson(person);
            }

            // Reload runs after the preselection so that person's spans appear at once.
            // ApplyViewOnly runs last, after every control exists.
            Reload();
            TeamsEditAccess.ApplyViewOnly(this);
        }

        private void SaveSpan()
        {
            if (TeamsEditAccess.Block(this))
                return;
            // When no person is chosen, a fresh Person replaces null, so the id check below needs
            // no separate null test.
            PeopleDatabase.Person person = _picker.ChosenPerson ?? new PeopleDatabase.Person();
            if (person.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Blockout_NeedPerson"), Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            DateTime start;
            if (!TryDate(_startMonth.Text, (int) _startYear.Value, out start))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Blockout_NeedDate"), Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // The end is optional. A blank end box leaves `end` null, and the end spinner is read
            // only when end text is present.
            DateTime? end = null;
            if (_endMonth.Text.Trim().Length > 0)
            {
                DateTime endDate;
                if (!TryDate(_endMonth.Text, (int) _endYear.Value, out endDate))
                {
                    OwnedDialog.ShowMessage(this, Strings.Get("Blockout_NeedDate"), Text, MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }
                end = endDate;
            }

            DateTime s, e;
            // The `||` short-circuits, so Save is called only when TryRange succeeds. Either
            // failure shows the same database error message.
            if (!BlockoutRules.TryRange(start, end, out s, out e) ||
                !BlockoutDatabase.Instance.Save(person.PersonId, s, e, _note.Text))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Blockout_Database_Text"), Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // Only the note and the end box are cleared. The start box and both year spinners keep
            // their values.
            _note.Clear();
            _endMonth.Clear();
            Reload();
            OwnedDialog.ShowMessage(this, Strings.Get("Blockout_Saved_Text"), Text, MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void RemoveSpan()
        {
            if (TeamsEditAccess.Block(this))
                return;
            int selected = _list.SelectedIndex;
            // This bound check covers "no selection" (-1) and an empty list, and keeps the index
            // valid for `_spans`.
            if (selected < 0 || selected >= _spans.Count)
                return;
            DialogResult answer = OwnedDialog.ShowMessage(this, Strings.Get("Blockout_RemoveAsk"), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes)
                return;
            // The row index maps to `_spans` because Reload added items in the same order.
            if (!BlockoutDatabase.Instance.Remove(_spans[selected].BlockoutId))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Blockout_Database_Text"), Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            Reload();
            OwnedDialog.ShowMessage(this, Strings.Get("Blockout_Removed_Text"), Text, MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Both collections are cleared before the person check. With no person chosen, the list
        /// ends up empty rather than stale.
        /// </summary>
        private void Reload()
        {
            _spans.Clear();
            _list.Items.Clear();
            PeopleDatabase.Person person = _picker.ChosenPerson ?? new PeopleDatabase.Person();
            int personId = person.PersonId;
            if (personId <= 0)
                return;
            _spans.AddRange(BlockoutDatabase.Instance.ListForPerson(personId));
            foreach (BlockoutSpan span in _spans)
                _list.Items.Add(Line(span));
        }

        /// <summary>
        /// Builds one list row. Start and End are compared by calendar day, so a span whose times
        /// differ within one day shows a single date. Otherwise it shows "start – end", each part
        /// as a current-culture month name, day and year. A note is added after an em dash only if
        /// it is non-blank after trimming.
        /// </summary>
        private static string Line(BlockoutSpan span)
        {
            string start = span.Start.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            string end = span.End.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            string dates = span.Start.Date == span.End.Date ? start : start + " – " + end;
            string note = (span.Note ?? string.Empty).Trim();
            return note.Length > 0 ? dates + " — " + note : dates;
        }

        /// <summary>
        /// Opens a temporary modal holding one calendar and a button. The calendar starts on the
        /// box's current date when that text parses, and otherwise keeps its default.
        /// </summary>
        private void Pick(TextBox monthDay, NumericUpDown year)
        {
            using (Form picker = new Form
            {
                Text = Strings.Get("Blockout_Title"),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(250, 230),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                BackColor = Color.White,
                ForeColor = Ink
            })
            {
                MonthCalendar calendar = new MonthCalendar
                {
                    Name = "BlockoutCalendar",
                    MaxSelectionCount = 1,
                    Location = new Point(12, 12)
                };
                DateTime picked;
                if (TryDate(monthDay.Text, (int) year.Value, out picked))
                    calendar.SetDate(picked);
                LorleVelToolTips.Set(calendar, "Blockout_Calendar_ToolTip");

                // DialogResult is OK here, so clicking this button closes the modal with OK
                // without any Click handler.
                RockPillButton use = new RockPillButton
                {
                    Name = "ButtonUseDate",
                    Text = Strings.Get("Blockout_UseDate"),
                    Location = new Point(12, 184),
                    Size = new Size(220, 36),
                    Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold),
                    CenterText = true,
                    ForeColor = Color.White,
                    DialogResult = DialogResult.OK
                };
                use.SetChromeFace(Color.FromArgb(29, 78, 216));
                LorleVelToolTips.Set(use, "Blockout_UseDate_ToolTip");

                picker.Controls.Add(calendar);
                picker.Controls.Add(use);
                picker.AcceptButton = use;

                // Any result other than OK, such as closing the window, leaves the box and spinner
                // untouched.
                if (OwnedDialog.ShowDialogInFront(this, picker) != DialogResult.OK)
                    return;
                DateTime date = calendar.SelectionStart.Date;
                // The date is written as "M/d", which is the first format TryDate accepts, so a
                // picked date reads back in.
                monthDay.Text = date.ToString("M/d", CultureInfo.CurrentCulture);
                // NumericUpDown rejects values outside Minimum..Maximum, so the picked year is
                // clamped into the spinner range first. A picked year past 2200 is stored as 2200.
                year.Value = Math.Min(year.Maximum, Math.Max(year.Minimum, date.Year));
            }
        }

        /// <summary>
        /// Month and day come from the text, the year only from the `year` argument. A year typed
        /// into the text is parsed but then discarded. Blank text or a year outside 1990–2200 (the
        /// spinner bounds) returns false without parsing.
        /// </summary>
        private static bool TryDate(string monthDay, int year, out DateTime date)
        {
            date = DateTime.MinValue;
            string text = (monthDay ?? string.Empty).Trim();
            if (text.Length == 0 || year < 1990 || year > 2200)
                return false;
            string[] formats = {"M/d", "MM/dd", "M/d/yyyy", "MM/dd/yyyy"};
            DateTime parsed;
            // The current culture is tried first, then the invariant culture. So "3/4" still
            // parses in a culture whose date separator is not '/', because `/` in these formats
            // means the culture's separator.
            if (!DateTime.TryParseExact(text, formats, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed) &&
                !DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return false;
            // Parsing can succeed for a day the spinner year lacks. For example, 2/29 with a
            // non-leap year makes the constructor throw, and that is reported as false.
            try
            {
                date = new DateTime(year, parsed.Month, parsed.Day);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        private Label Caption(string key, int x, int y)
        {
            return new Label
            {
                Text = Strings.Get(key),
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
                ForeColor = Ink,
                BackColor = Color.White,
                Location = new Point(x, y),
                AutoSize = true
            };
        }

        /// <summary>
        /// Creates the month/day box, gives it its tooltip and adds it to the form. The "mm/dd"
        /// placeholder matches the shortest formats TryDate accepts.
        /// </summary>
        private TextBox DateBox(string name, int x, int y, string tipKey)
        {
            TextBox box = new TextBox
            {
                Name = name,
                Location = new Point(x, y),
                Size = new Size(120, 36),
                Font = new Font("Segoe UI", 14F),
                BackColor = Color.White,
                ForeColor = Ink,
                PlaceholderText = "mm/dd"
            };
            LorleVelToolTips.Set(box, tipKey);
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// The 1990–2200 bounds match TryDate's year check, so any spinner value passes that check.
        /// The spinner starts at the current year.
        /// </summary>
        private NumericUpDown YearBox(string name, int x, int y, string tipKey)
        {
            NumericUpDown box = new NumericUpDown
            {
                Name = name,
                Location = new Point(x, y),
                Size = new Size(90, 32),
                Font = new Font("Segoe UI", 14F),
                Minimum = 1990,
                Maximum = 2200,
                Value = DateTime.Today.Year,
                BackColor = Color.White,
                ForeColor = Ink
            };
            LorleVelToolTips.Set(box, tipKey);
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Builds an icon-only calendar button. The text is empty, so AccessibleName carries the
        /// localized label. The click handler captures this row's box and spinner, so each button
        /// fills only its own start or end fields.
        /// </summary>
        private void AddPick(string name, string textKey, string tipKey, int x, int y,
            TextBox monthDay, NumericUpDown year)
        {
            RockPillButton calendar = new RockPillButton
            {
                Name = name,
                Text = string.Empty,
                AccessibleName = Strings.Get(textKey),
                Icon = PrineZo.Properties.Resources.LucideCalendar,
                Location = new Point(x, y),
                Size = new Size(44, 44),
                IsLight = true,
                ForeColor = Ink
            };
            calendar.SetChromeFace(Color.White);
            LorleVelToolTips.Set(calendar, tipKey);
            calendar.Click += delegate { Pick(monthDay, year); };
            Controls.Add(calendar);
        }

        /// <summary>
        /// Builds a 200x48 action button, adds it to the form and returns it so the constructor can
        /// attach its Click handler and set the accept and cancel buttons.
        /// </summary>
        private RockPillButton Pill(string name, string textKey, string tipKey, int x, int y, Color face, Color ink)
        {
            RockPillButton pill = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                Location = new Point(x, y),
                Size = new Size(200, 48),
                Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold),
                CenterText = true,
                ForeColor = ink
            };
            pill.SetChromeFace(face);
            LorleVelToolTips.Set(pill, tipKey);
            Controls.Add(pill);
            return pill;
        }
    }
}
