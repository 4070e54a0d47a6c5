/*
 * Builds the Prayer Requests form's bottom action bar and defines the entries used by its
 * requestor picker. BuildSendRow takes the form's existing buttons, sets their docking and
 * right-hand margins, and places them in a six-column table. The send buttons are placed first in
 * their own nested two-column table. RequestorPick wraps a person, and its ToString produces the
 * entry's display text from name and contact fields.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Bottom action bar and requestor picker entries for the Prayer Requests form.
/// </summary>
public sealed partial class FormPrayerRequests : Form
{
    /// <summary>
    /// Created once when the class is first used, and every access shares this single form.
    /// </summary>
    private static readonly FormPrayerRequests _instance = new FormPrayerRequests();

    private Control BuildSendRow()
    {
        // Bottom action bar: send buttons, an elastic spacer, then fixed-width actions.
        var barNormal = new TableLayoutPanel { Name = "TablePrayerSend", Dock = DockStyle.Fill, ColumnCount = 6, RowCount = 1, BackColor = RockTheme.Header, Margin = new Padding(0), GrowStyle = TableLayoutPanelGrowStyle.FixedSize };
        // The fixed columns total 820 pixels (360+120+110+120+110), so the percent column takes
        // the rest; at a 1024-pixel width that spacer is about 204 pixels.
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 360));
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
        barNormal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
        barNormal.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        var buttonsSend = new TableLayoutPanel { Name = "TablePrayerSendFiles", Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, BackColor = RockTheme.Header, Margin = new Padding(0, 0, 8, 0), GrowStyle = TableLayoutPanelGrowStyle.FixedSize };
        buttonsSend.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        buttonsSend.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        buttonsSend.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        ButtonEmailPrayerRequestsPowerPoint.Dock = DockStyle.Fill;
        ButtonEmailPrayerRequestsPowerPoint.Margin = new Padding(0, 0, 8, 0);

        ButtonEmailPrayerRequestsPdf.Dock = DockStyle.Fill;
        ButtonEmailPrayerRequestsPdf.Margin = new Padding(0);

        ButtonEmailPrayerRequestsBoth.Dock = DockStyle.Fill;
        ButtonEmailPrayerRequestsBoth.Margin = new Padding(0);

        buttonsSend.Controls.Add(ButtonEmailPrayerRequestsPowerPoint, 0, 0);
        buttonsSend.Controls.Add(ButtonEmailPrayerRequestsPdf, 1, 0);
        // Asks for cell (0,0) again; the span below stretches this button across both halves of
        // the nested table.
        buttonsSend.Controls.Add(ButtonEmailPrayerRequestsBoth, 0, 0);
        buttonsSend.SetColumnSpan(ButtonEmailPrayerRequestsBoth, 2);

        ButtonPrayerRequestReOpen.Dock = DockStyle.Fill;
        ButtonPrayerRequestReOpen.Margin = new Padding(0, 0, 8, 0);

        ButtonPrayerRequestDelete.Dock = DockStyle.Fill;
        ButtonPrayerRequestDelete.Margin = new Padding(0, 0, 8, 0);

        ButtonModuleHelp.Dock = DockStyle.Fill;
        ButtonModuleHelp.Margin = new Padding(0, 0, 8, 0);

        ButtonPrayerRequestsClose.Dock = DockStyle.Fill;
        ButtonPrayerRequestsClose.Margin = new Padding(0);

        // Column 1 receives no control, so the elastic spacer stays empty and pushes the last four
        // buttons to the right.
        barNormal.Controls.Add(buttonsSend, 0, 0);
        barNormal.Controls.Add(ButtonPrayerRequestReOpen, 2, 0);
        barNormal.Controls.Add(ButtonPrayerRequestDelete, 3, 0);
        barNormal.Controls.Add(ButtonModuleHelp, 4, 0);
        barNormal.Controls.Add(ButtonPrayerRequestsClose, 5, 0);

        return barNormal;
    }

    /// <summary>
    /// The entry's text comes only from ToString, while Person keeps the underlying record.
    /// </summary>
    private sealed class RequestorPick(PeopleDatabase.Person person)
    {
        public PeopleDatabase.Person Person { get; } = person;

        public override string ToString()
        {
            var first = string.IsNullOrWhiteSpace(Person.PreferredName) ? Person.FirstName : Person.PreferredName;
            // Trim drops the joining space when one name part is missing, so a blank preferred
            // name, first name "Ann" and null last name give "Ann".
            var display = ((first ?? string.Empty) + " " + (Person.LastName ?? string.Empty)).Trim();
            // A non-blank cell phone wins over email; if both are blank, the text is the name
            // alone.
            var contact = string.IsNullOrWhiteSpace(Person.CellPhone) ? (Person.Email ?? string.Empty) : Person.CellPhone;
            return string.IsNullOrWhiteSpace(contact) ? display : $"{display} — {contact}";
        }
    }
}
