/*
 * Builds a fixed-size dialog for one calendar day that shows either the day's events in a
 * five-column list or an empty-day message. The caller supplies the colours, the text for the When
 * column, and two callbacks. `open` receives the event behind a chosen row, and `activity` is
 * invoked on every mouse move over the list and on every attempt to open a row. Close is the only
 * way out, because the control box is turned off.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// One day of the wall calendar: the day's title, its events a row each (event, when, location,
/// group, RSVP) and Close. Opened from a crowded day's "+N"; a tap on a row opens that event.
/// </summary>
public sealed class FormWallCalendarDay : Form
{
    private readonly Label LabelDayTitle;
    private readonly Label LabelDayEmpty;
    private readonly ListView ListViewEvents;
    private readonly Button ButtonEventClose;

    public FormWallCalendarDay(DateTime date, IReadOnlyList<EventsDatabase.WholeChurchEvent> events, WallCalendarPalette palette,
        Func<EventsDatabase.WholeChurchEvent, string> when, Action<EventsDatabase.WholeChurchEvent> open, Action activity)
    {
        Name = "FormWallCalendarDay";
        Text = Strings.WallCalendar_LabelDayTitle_Text;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        ControlBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Size = new Size(1240, 560);
        Font = new Font(WallCalendarFonts.DefaultFamily, 14F);
        BackColor = palette.Popup;
        ForeColor = palette.Text;

        // The title is the localized prefix followed by the date in the current culture: full
        // weekday name, full month name, day without a leading zero and a four-digit year.
        LabelDayTitle = new Label { Name = "LabelDayTitle", Dock = DockStyle.Top, Height = 56, Padding = new Padding(16, 0, 0, 0), TextAlign = ContentAlignment.MiddleLeft, BackColor = palette.Header, Font = new Font(WallCalendarFonts.DefaultFamily, 18F, FontStyle.Bold),
            Text = Strings.WallCalendar_LabelDayTitle_Text + " " + date.ToString("dddd, MMMM d, yyyy", CultureInfo.CurrentCulture) };
        // Exactly one of the two Fill controls is visible, decided by whether the event list is
        // empty.
        LabelDayEmpty = new Label { Name = "LabelDayEmpty", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = Strings.WallCalendar_LabelDayEmpty_Text, Visible = events.Count == 0 };
        ListViewEvents = new ListView { Name = "ListViewEvents", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = true, BackColor = palette.List, ForeColor = palette.Text, Visible = events.Count > 0 };
        ListViewEvents.Columns.Add(Strings.WallCalendar_LabelEventTitle_Text, 280);
        ListViewEvents.Columns.Add(Strings.WallCalendar_LabelEventWhen_Text, 470);
        ListViewEvents.Columns.Add(Strings.WallCalendar_LabelEventLocation_Text, 200);
        ListViewEvents.Columns.Add(Strings.WallCalendar_LabelEventGroup_Text, 160);
        ListViewEvents.Columns.Add(Strings.WallCalendar_LabelEventRsvp_Text, 90);
        foreach (var item in events)
        {
            // Cell order must match the column order above. Null text fields become empty cells,
            // the event name is trimmed, and Tag keeps the event so that Open can hand it back.
            ListViewEvents.Items.Add(new ListViewItem(new[]
            {
                (item.EventName ?? string.Empty).Trim(), when(item), item.Location ?? string.Empty, item.GroupName ?? string.Empty,
                Strings.Get(item.RsvpEnabled ? "Common_Yes" : "Common_No"),
            }) { Tag = item });
        }
        ListViewEvents.ItemActivate += (_, _) => Open();
        ListViewEvents.MouseUp += (_, _) => Open();
        ListViewEvents.MouseMove += (_, _) => activity();

        ButtonEventClose = new Button { Name = "ButtonEventClose", Text = Strings.WallCalendar_ButtonEventClose_Text, Dock = DockStyle.Bottom, Height = 56, FlatStyle = FlatStyle.Flat, BackColor = palette.Button, ForeColor = palette.ButtonText, Font = new Font(WallCalendarFonts.DefaultFamily, 14F, FontStyle.Bold) };
        ButtonEventClose.FlatAppearance.BorderSize = 0;
        ButtonEventClose.Click += (_, _) => Close();

        // Docking is laid out from the last-added control backwards. The title takes the top
        // first, then Close takes the bottom, and the Fill controls get what remains, so this
        // order matters.
        Controls.Add(ListViewEvents);
        Controls.Add(LabelDayEmpty);
        Controls.Add(ButtonEventClose);
        Controls.Add(LabelDayTitle);

        void Open()
        {
            activity();
            // Without exactly one selected row, for example after a click on blank space, nothing
            // is opened. The `activity` callback above has still run.
            if (ListViewEvents.SelectedItems.Count == 1 && ListViewEvents.SelectedItems[0].Tag is EventsDatabase.WholeChurchEvent chosen) open(chosen);
        }
    }
}
