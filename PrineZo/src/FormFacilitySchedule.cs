/*
 * Lists the approved reservations that overlap one Monday-to-Sunday week, picked with the date
 * picker, and opens a selected one in a reservation dialog. Reload works out the week bounds,
 * queries the database, and refills the list box in the same order as _reservations, so a list
 * index maps straight to a row. Reload runs at construction, when the picker changes, on the This
 * Week button and after the detail dialog closes.
 */
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Approved reservations only, listed for one week; the week is chosen by date picker.
    /// </summary>
    public partial class FormFacilitySchedule : Form
    {
        /// <summary>
        /// Kept in the same order as the list box items, because OpenSelected indexes it by
        /// SelectedIndex; the two must always be refilled together.
        /// </summary>
        private List<ReservationsDatabase.FacilityReservation> _reservations = new List<ReservationsDatabase.FacilityReservation>();

        public FormFacilitySchedule()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // If this raises ValueChanged, the handler skips Reload because no handle exists yet,
            // so the next line does the first load.
            DateTimePickerWeek.Value = DateTime.Today;
            Reload();
        }

        /// <summary>Monday that starts the week, includes the day you pick.</summary>
        private static DateTime WeekStart(DateTime day)
        {
            // Sunday is 0, so (0 - 1 + 7) % 7 = 6 days back to Monday; Wednesday (3) gives 2,
            // Monday gives 0. The +7 keeps the dividend non-negative.
            int delta = ((int)day.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
            return day.Date.AddDays(-delta);
        }

        private void Reload()
        {
            DateTime weekStart = WeekStart(DateTimePickerWeek.Value);
            // The end is exclusive, so the label below shows the day before it, which is Sunday.
            DateTime weekEndExclusive = weekStart.AddDays(7);
            LabelWeekRange.Text = weekStart.ToString("MMM d") + " – " + weekEndExclusive.AddDays(-1).ToString("MMM d, yyyy");

            ReservationsDatabase db = new ReservationsDatabase();
            _reservations = db.GetApprovedOverlapping(weekStart, weekEndExclusive);

            ListBoxSchedule.Items.Clear();
            foreach (ReservationsDatabase.FacilityReservation r in _reservations)
            {
                ListBoxSchedule.Items.Add(FacilityReservationWorkflow.ListLine(r));
            }

            // Exactly one of the empty message and the list is visible.
            LabelScheduleEmpty.Visible = _reservations.Count == 0;
            ListBoxSchedule.Visible = _reservations.Count > 0;
        }

        private void OpenSelected()
        {
            if (ListBoxSchedule.SelectedIndex < 0)
            {
                PrineZoMain.Instance.PromptForResponse("Schedule", "Select a reservation first.", "Continue", false, "", "", false, "", false);
                return;
            }
            // The index is valid here because one list item was added per _reservations entry, in
            // order.
            ReservationsDatabase.FacilityReservation row = _reservations[ListBoxSchedule.SelectedIndex];
            using (FormFacilityReservation f = new FormFacilityReservation(row.ReservationId))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(f);
                OwnedDialog.ShowDialogInFront(this, f);
                // Refreshes after the dialog closes so that edits made there appear in the list.
                Reload();
            }
        }

        private void DateTimePickerWeek_ValueChanged(object sender, EventArgs e)
        {
            // Skips Reload while the form is still being constructed; the constructor loads
            // explicitly.
            if (IsHandleCreated)
            {
                Reload();
            }
        }

        private void ButtonThisWeek_Click(object sender, EventArgs e)
        {
            // ValueChanged fires only if the date actually changes, so the explicit Reload
            // refreshes even when today is already selected. When the date does change, Reload
            // runs twice.
            DateTimePickerWeek.Value = DateTime.Today;
            Reload();
        }

        private void ButtonOpenSchedule_Click(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void ListBoxSchedule_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on empty space leaves nothing selected; this check avoids showing the
            // "select first" prompt in that case.
            if (ListBoxSchedule.SelectedIndex >= 0)
            {
                OpenSelected();
            }
        }

        private void ButtonScheduleHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormFacilitiesHelp.Show(
                this,
                "Schedule",
                "This is the list of approved reservations for the week that contains the date you pick." + "\r\n\r\n" +
                "Pending requests are not listed. They appear on this schedule after they are approved." + "\r\n\r\n" +
                "Open a reservation to see the details. You can change your own request. Changing the time or rooms sends it back for approval.",
                "My reservations and the schedule");
        }

        private void ButtonScheduleClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
