/*
 * Opens a modal calendar dialog seeded from the death month/day text and the death year control,
 * and writes the chosen date back into both. TryDeathDate combines the typed month/day with the
 * separate year to seed the calendar. DeceasedListLabel tags deceased people's directory labels,
 * and Dispose releases designer components.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormPeople : Form
    {
        private void PickDeathDate()
        {
            // Both controls must exist before the dialog opens, because they are read to seed it
            // and written to store the result.
            if (_deathMonth is null || _deathYear is null || !PersonStatus.MayEdit(null))
            {
                return;
            }

            using Form form = new()
            {
                Name = "FormDeathDate",
                Text = Strings.Get("People_DeathDate"),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(300, 280),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                BackColor = Color.White,
                ForeColor = DeceasedInk,
            };

            MonthCalendar calendar = new()
            {
                Name = "DeathCalendar",
                MaxSelectionCount = 1,
                Location = new Point(12, 12),
            };
            // The calendar is preselected only when the current fields form a valid date;
            // otherwise it keeps its default date.
            if (TryDeathDate(_deathMonth.Text, (int)_deathYear.Value, out DateTime deathDate))
            {
                calendar.SetDate(deathDate);
            }
            LorleVelToolTips.Set(calendar, "People_DeathCalendar_ToolTip", richTextBody: false);

            RockPillButton setButton = new()
            {
                Name = "ButtonUseDeathDate",
                Text = Strings.Get("People_DeathUseDate"),
                Location = new Point(12, 220),
                Size = new Size(220, 40),
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
                CenterText = true,
                ForeColor = Color.White,
                DialogResult = DialogResult.OK,
            };
            setButton.SetChromeFace(Color.FromArgb(0x1D, 0x4E, 0xD8));
            LorleVelToolTips.Set(setButton, "People_DeathUseDate_ToolTip", richTextBody: false);

            form.Controls.Add(calendar);
            form.Controls.Add(setButton);
            form.AcceptButton = setButton;
            // Closing the dialog any way other than the OK button leaves both fields untouched.
            if (OwnedDialog.ShowDialogInFront(this, form) != DialogResult.OK)
            {
                return;
            }

            // MaxSelectionCount is 1, so the selection start is the picked day.
            DateTime picked = calendar.SelectionStart.Date;
            // In a custom format "/" becomes the culture's date separator, so the text round-trips
            // through TryDeathDate's current-culture parse.
            _deathMonth.Text = picked.ToString("M/d", System.Globalization.CultureInfo.CurrentCulture);
            // The year is clamped into the control's range, so a year past Maximum is stored as
            // Maximum rather than throwing.
            _deathYear.Value = Math.Min(_deathYear.Maximum, Math.Max(_deathYear.Minimum, picked.Year));
        }

        private static bool TryDeathDate(string monthDay, int year, out DateTime date)
        {
            date = DateTime.MinValue;
            string trimmed = (monthDay ?? string.Empty).Trim();
            // Years outside 1800–2200 are rejected before any parsing.
            if (trimmed.Length == 0 || year is < 1800 or > 2200)
            {
                return false;
            }

            // Any year inside the text is ignored; only month and day are kept, and the year
            // argument supplies the year.
            string[] formats = { "M/d", "MM/dd", "M/d/yyyy", "MM/dd/yyyy" };
            // Invariant culture is the fallback, so slash-separated input still parses where the
            // current culture uses another separator.
            if (!DateTime.TryParseExact(trimmed, formats, System.Globalization.CultureInfo.CurrentCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime parsed)
                && !DateTime.TryParseExact(trimmed, formats, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out parsed))
            {
                return false;
            }

            // The parsed month/day can be invalid for the given year, e.g. "2/29/2000" with year
            // 1900 throws, which returns false.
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

        private string DeceasedListLabel(PeopleDatabase.Person person)
        {
            string name = PersonIdentity.DirectoryLabel(person);
            // Living people get the plain label; deceased ones get the localized mark after an em
            // dash.
            return person.Deceased ? $"{name} — {Strings.Get("People_DeceasedMark")}" : name;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
