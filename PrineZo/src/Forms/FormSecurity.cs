/*
 * Edits who serves on the security team each Sunday of a chosen month. LoadMonth reads the month's
 * servers once into _monthServers and lists the Sundays with their head count. Picking a Sunday
 * runs ShowServersForSelectedSunday, which rebuilds _assigned and the servers list from that cache
 * in the same order. Adding or removing changes _assigned, writes it as the Sunday's full list
 * through SetServersForDate, then calls LoadMonth to read the month again, so the rows shown come
 * from what was read back. _monthLoaded gates every edit, so a month that failed to load is not
 * written from this screen.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// The security team's Sundays: choose a month and a Sunday, then add people to it with the post
/// they cover (lead, door, parking lot, roaming) or take them off. Each change saves that
/// Sunday's whole list.
/// </summary>
public sealed class FormSecurity : Form
{
    private readonly Panel PanelBody = new Panel();
    private readonly Label LabelInstructions = new Label();
    private readonly Label LabelMonth = new Label();
    private readonly ComboBox ComboBoxMonth = new ComboBox();
    private readonly Label LabelYear = new Label();
    private readonly NumericUpDown NumericUpDownYear = new NumericUpDown();
    private readonly Label LabelSundays = new Label();
    private readonly ListBox ListBoxSundays = new ListBox();
    private readonly Label LabelServing = new Label();
    private readonly ListBox ListBoxServers = new ListBox();
    private readonly Label LabelPost = new Label();
    private readonly ComboBox ComboBoxPost = new ComboBox();
    private readonly Button ButtonAddServer = new Button();
    private readonly Button ButtonRemoveServer = new Button();
    private readonly Button ButtonHelp = new Button();
    private readonly Button ButtonCloseSecurity = new Button();
    private readonly CustomControls.PersonNameContactControl _personPicker = new();

    /// <summary>
    /// Item order matches the post combo box rows, so a combo index is also an index here. Index 0
    /// is the empty post.
    /// </summary>
    private static readonly string[] Posts = { SecurityPosts.None, SecurityPosts.Lead, SecurityPosts.Door, SecurityPosts.Parking, SecurityPosts.Roaming };

    private readonly List<DateTime> _sundays = new();
    /// <summary>
    /// The selected Sunday's servers, in the same order as the ListBoxServers rows, so a row index
    /// picks its assignment.
    /// </summary>
    private readonly List<SecurityScheduleDatabase.SecurityAssignment> _assigned = new();
    /// <summary>
    /// Display names keyed by person id, filled from the schedule rows and from people added here.
    /// </summary>
    private readonly Dictionary<int, string> _names = new();
    /// <summary>
    /// Cached servers for every Sunday of the loaded month; rows are filtered by date when a Sunday
    /// is picked.
    /// </summary>
    private List<SecurityScheduleDatabase.SecurityWeekServer> _monthServers = new();
    private bool _monthLoaded;
    private bool _loading = true;

    public FormSecurity()
    {
        Name = "FormSecurity";
        Text = Strings.Security_Form_Text;
        ClientSize = new Size(1000, 640);
        Font = new Font("Segoe UI", 12F);
        BackColor = RockTheme.Page;
        LorleVelToolTips.Attach(this);

        PanelBody.Name = "PanelBody";
        PanelBody.Dock = DockStyle.Fill;

        Place(LabelInstructions, "LabelInstructions", Strings.Get("Security_LabelInstructions_Text"), 20, 12, 940, 48);
        Place(LabelMonth, "LabelMonth", Strings.Get("Security_LabelMonth_Text"), 20, 72, 80, 28);
        ComboBoxMonth.Name = "ComboBoxMonth";
        ComboBoxMonth.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxMonth.SetBounds(100, 68, 180, 32);
        Place(LabelYear, "LabelYear", Strings.Get("Security_LabelYear_Text"), 300, 72, 60, 28);
        NumericUpDownYear.Name = "NumericUpDownYear";
        NumericUpDownYear.Minimum = 2000;
        NumericUpDownYear.Maximum = 2200;
        NumericUpDownYear.SetBounds(360, 68, 100, 32);
        Place(LabelSundays, "LabelSundays", Strings.Get("Security_LabelSundays_Text"), 20, 116, 260, 28);
        ListBoxSundays.Name = "ListBoxSundays";
        ListBoxSundays.SetBounds(20, 146, 260, 320);
        Place(LabelServing, "LabelServing", Strings.Get("Security_LabelServing_Text"), 300, 116, 400, 28);
        ListBoxServers.Name = "ListBoxServers";
        ListBoxServers.SetBounds(300, 146, 400, 240);
        Place(LabelPost, "LabelPost", Strings.Get("Security_LabelPost_Text"), 720, 146, 240, 28);
        ComboBoxPost.Name = "ComboBoxPost";
        ComboBoxPost.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxPost.SetBounds(720, 176, 240, 32);
        foreach (string post in Posts)
        {
            // An empty post value gets the none text; every other post uses SecurityPosts.Label.
            ComboBoxPost.Items.Add(post.Length == 0 ? Strings.Get("Security_PostNone") : SecurityPosts.Label(post));
        }
        ComboBoxPost.SelectedIndex = 0;
        PlaceButton(ButtonAddServer, "ButtonAddServer", Strings.Get("Security_ButtonAddServer_Text"), 720, 226, ButtonAddServer_Click);
        PlaceButton(ButtonRemoveServer, "ButtonRemoveServer", Strings.Get("Security_ButtonRemoveServer_Text"), 720, 280, ButtonRemoveServer_Click);
        PlaceButton(ButtonHelp, "ButtonHelp", Strings.Get("Security_ButtonHelp_Text"), 720, 520, ButtonHelp_Click);
        PlaceButton(ButtonCloseSecurity, "ButtonCloseSecurity", Strings.Get("Security_ButtonCloseSecurity_Text"), 720, 574, (_, _) => Close());
        PanelBody.Controls.AddRange(new Control[] { ComboBoxMonth, NumericUpDownYear, ListBoxSundays, ListBoxServers, ComboBoxPost });
        Controls.Add(PanelBody);

        _personPicker.ActivePeopleOnly = true;
        _personPicker.PlaceNamesOnly(PanelBody, 300, 400, 400);
        // The first month and year are set before the change handlers are attached below. The
        // month therefore loads once here, not once per setting.
        try
        {
            FillMonths();
            // SelectedIndex is zero-based, so the current month, for example 3 for March, maps to
            // index 2.
            ComboBoxMonth.SelectedIndex = DateTime.Today.Month - 1;
            NumericUpDownYear.Value = DateTime.Today.Year;
            LoadMonth();
        }
        finally
        {
            _loading = false;
        }
        // Either change reloads the whole month; a month box with no selection is skipped.
        ComboBoxMonth.SelectedIndexChanged += (_, _) => { if (!_loading && ComboBoxMonth.SelectedIndex >= 0) LoadMonth(); };
        NumericUpDownYear.ValueChanged += (_, _) => { if (!_loading) LoadMonth(); };
        ListBoxSundays.SelectedIndexChanged += (_, _) => ShowServersForSelectedSunday();
        // The blockout button asks SelectedBlockoutPerson for the person to show.
        BlockoutSchedule.PlaceOpenButton(PanelBody, ListBoxSundays, _personPicker, this, SelectedBlockoutPerson);
        TeamsEditAccess.ApplyViewOnly(this);
    }

    private void Place(Label label, string name, string text, int x, int y, int width, int height)
    {
        label.Name = name;
        label.Text = text;
        label.SetBounds(x, y, width, height);
        PanelBody.Controls.Add(label);
    }

    private void PlaceButton(Button button, string name, string text, int x, int y, EventHandler click)
    {
        button.Name = name;
        button.Text = text;
        button.SetBounds(x, y, 240, 44);
        button.Click += click;
        PanelBody.Controls.Add(button);
    }

    private void FillMonths()
    {
        ComboBoxMonth.Items.Clear();
        for (int month = 1; month <= 12; month++)
        {
            ComboBoxMonth.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
        }
    }

    private int SelectedMonth() => ComboBoxMonth.SelectedIndex + 1;

    private int SelectedYear() => (int)NumericUpDownYear.Value;

    private int SelectedBlockoutPerson()
    {
        // A chosen row in the servers list wins. Otherwise the person in the picker is used, and 0
        // when neither is set.
        int index = ListBoxServers.SelectedIndex;
        if (index >= 0 && index < _assigned.Count)
        {
            return _assigned[index].PersonId;
        }
        return _personPicker.ChosenPerson?.PersonId ?? 0;
    }

    private void LoadMonth()
    {
        // Read before the Sunday list is cleared, so the same position can be reselected in the
        // new month. For example, index 2 stays on the third Sunday, while index 4 falls back to 0
        // in a month with four Sundays.
        int previousSunday = ListBoxSundays.SelectedIndex;
        _sundays.Clear();
        // SundaysInMonth gives the dates, and one month read gives all the servers, so each
        // Sunday's count below needs no further query.
        _sundays.AddRange(NurseryScheduleDatabase.SundaysInMonth(SelectedYear(), SelectedMonth()));
        List<SecurityScheduleDatabase.SecurityWeekServer>? monthServers =
            SecurityScheduleDatabase.Instance.GetServersForMonth(SelectedYear(), SelectedMonth());
        ListBoxSundays.Items.Clear();
        // A month that could not be read leaves the lists empty, and nothing can be saved over it.
        if (monthServers == null)
        {
            _monthLoaded = false;
            ListBoxServers.Items.Clear();
            _assigned.Clear();
            return;
        }
        _monthLoaded = true;
        _monthServers = monthServers;
        foreach (DateTime sunday in _sundays)
        {
            // The count shown beside each Sunday, for example "March 9 (3)"; nothing is appended
            // when it is zero.
            int scheduled = _monthServers.Count(server => server.ServiceDate.Date == sunday.Date);
            ListBoxSundays.Items.Add(sunday.ToString("MMMM d", CultureInfo.CurrentCulture) + (scheduled == 0 ? string.Empty : " (" + scheduled + ")"));
        }
        // With no rows there is no selection to change, so the servers list is cleared directly.
        if (ListBoxSundays.Items.Count == 0)
        {
            ShowServersForSelectedSunday();
            return;
        }
        int newIndex = previousSunday >= 0 && previousSunday < ListBoxSundays.Items.Count ? previousSunday : 0;
        // Setting SelectedIndex to its current value raises no change event, so in that case the
        // servers list is refreshed directly.
        if (ListBoxSundays.SelectedIndex == newIndex)
        {
            ShowServersForSelectedSunday();
        }
        else
        {
            ListBoxSundays.SelectedIndex = newIndex;
        }
    }

    private void ShowServersForSelectedSunday()
    {
        _assigned.Clear();
        ListBoxServers.Items.Clear();
        // Nothing is shown for a failed month or for a selection outside the Sunday list.
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
        {
            return;
        }
        DateTime sunday = _sundays[ListBoxSundays.SelectedIndex];
        foreach (var server in _monthServers)
        {
            if (server.ServiceDate.Date != sunday.Date)
            {
                continue;
            }
            // _assigned keeps the list's order, so a list index maps to its person.
            _assigned.Add(new SecurityScheduleDatabase.SecurityAssignment { PersonId = server.PersonId, Post = server.Post });
            // A blank name falls back to "Person " plus the id, for example "Person 42".
            _names[server.PersonId] = string.IsNullOrWhiteSpace(server.Name) ? "Person " + server.PersonId : server.Name;
            string line = SecurityPosts.PublicLine(_names[server.PersonId], server.Post);
            // When PublicLine gives an empty line, the bare name is used before decoration.
            ListBoxServers.Items.Add(BackgroundCheckLookup.Decorate(line.Length == 0 ? _names[server.PersonId] : line, server.PersonId));
        }
    }

    private void ButtonAddServer_Click(object? sender, EventArgs e)
    {
        // When TeamsEditAccess.Block returns true, the click changes nothing.
        if (TeamsEditAccess.Block(this)) return;
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
        {
            return;
        }
        _personPicker.HidePeopleAlreadyInGroup(_assigned.Select(item => item.PersonId));
        var person = _personPicker.ChosenPerson;
        if (!person.HasValue || person.Value.PersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // A person can appear only once per Sunday, so a second add of the same id is refused
        // here.
        if (_assigned.Exists(item => item.PersonId == person.Value.PersonId))
        {
            OwnedDialog.ShowMessage(this, Strings.Security_AlreadyServing, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        string name = PersonName(person.Value);
        // BlockoutSchedule.Confirm can stop the add for this person and Sunday. A false result
        // leaves _assigned and the saved list unchanged.
        if (!BlockoutSchedule.Confirm(this, person.Value.PersonId, _sundays[ListBoxSundays.SelectedIndex], name))
        {
            return;
        }
        // Index 0 and no selection (-1) both give the empty post; other indexes read Posts at the
        // same position.
        string post = ComboBoxPost.SelectedIndex > 0 ? Posts[ComboBoxPost.SelectedIndex] : SecurityPosts.None;
        _assigned.Add(new SecurityScheduleDatabase.SecurityAssignment { PersonId = person.Value.PersonId, Post = post });
        _names[person.Value.PersonId] = name;
        _personPicker.ClearPerson();
        // The whole list for the Sunday is written with the new person last. LoadMonth then
        // reloads, so the counts and rows come from the saved data.
        SecurityScheduleDatabase.Instance.SetServersForDate(_sundays[ListBoxSundays.SelectedIndex], _assigned);
        LoadMonth();
    }

    private void ButtonRemoveServer_Click(object? sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return;
        int index = ListBoxServers.SelectedIndex;
        // The servers index must fall inside _assigned, which matches the list rows one to one.
        if (!_monthLoaded || index < 0 || index >= _assigned.Count || ListBoxSundays.SelectedIndex < 0)
        {
            return;
        }
        // Removes by position, which works because _assigned follows the servers list order. The
        // shortened list then replaces the Sunday's saved list.
        _assigned.RemoveAt(index);
        SecurityScheduleDatabase.Instance.SetServersForDate(_sundays[ListBoxSundays.SelectedIndex], _assigned);
        LoadMonth();
    }

    private static string PersonName(PeopleDatabase.Person person)
    {
        // The preferred name wins over the first name: PreferredName "Bill", FirstName "William"
        // and LastName "Smith" give "Bill Smith". With all names blank, id 42 gives "Person 42".
        var first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
        var name = ((first ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
        return name.Length == 0 ? "Person " + person.PersonId : name;
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        TeamHelp.ShowBuiltIn(this, "security", Strings.Security_Form_Text, Strings.Get("Security_Help"));
    }
}
