namespace PrineZo.Forms;

using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.CustomControls;

/// <summary>
/// The blockout side of a schedule page: a button that opens the chosen person's blockout dates,
/// and the question asked before someone who said they cannot serve is put on a date.
/// </summary>
public static class BlockoutSchedule
{
    /// <summary>
    /// Adds the "ButtonBlockouts" button under the servers list. It opens the blockouts of the
    /// person <paramref name="selectedPerson"/> names (the selected server, else the picker's
    /// choice); with nobody chosen it says so.
    /// </summary>
    public static void PlaceOpenButton(Control parent, ListBox servers, PersonNameContactControl picker, Form owner, Func<int> selectedPerson)
    {
        Button open = new Button
        {
            Name = "ButtonBlockouts",
            Text = Strings.Get("Blockout_Title"),
            Font = new Font("Segoe UI", 12F),
            Location = new Point(servers.Left, servers.Bottom + 12),
            Size = new Size(220, 44),
        };
        open.Click += (_, _) =>
        {
            int personId = selectedPerson();
            if (personId <= 0)
            {
                OwnedDialog.ShowMessage(owner, Strings.Get("Blockout_NeedPerson"), owner.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            FormPersonBlockouts.Open(owner, personId);
        };
        parent.Controls.Add(open);
    }

    /// <summary>
    /// True when the person may be scheduled on the day: they have no blockout covering it, or
    /// the user answers Yes to scheduling them anyway.
    /// </summary>
    public static bool Confirm(Form owner, int personId, DateTime day, string name)
    {
        bool blocked = BlockoutDatabase.Instance.IsBlocked(personId, day);
        if (!blocked)
        {
            return true;
        }
        string question = string.Format(CultureInfo.CurrentCulture, Strings.Get("Blockout_ScheduleAnyway"),
            name, day.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture));
        bool overrideYes = OwnedDialog.ShowMessage(owner, question, owner.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        return BlockoutRules.AllowSchedule(blocked, overrideYes);
    }
}
