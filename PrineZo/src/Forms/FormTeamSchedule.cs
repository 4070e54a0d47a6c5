using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// Schedules a team's members on the Sundays of a chosen month and saves each Sunday's roster.
/// </summary>
public partial class FormTeamSchedule : Form
{
    // Months already read, so switching back to one is served from memory.
    private readonly MonthScheduleCache<System.Collections.Generic.List<TeamsDatabase.WeekServer>> _months = new();
    private readonly int _teamId;
    private readonly string _teamName;
    private readonly System.Collections.Generic.List<string> _positions;
    private readonly bool _hasPositions;
    private readonly System.Collections.Generic.List<System.DateTime> _sundays = new();
    private readonly System.Collections.Generic.List<TeamsDatabase.WeekServer> _servers = new();
    private bool _monthLoaded;
    private bool _loading = true;
    // Keeps ArrangeHosted from running again while it is already arranging.
    private bool _arranging;
    private readonly PersonNameContactControl _personPicker = new();
    private System.Drawing.Size _arrangedFor;
    private int _arrangedDpi;

    public FormTeamSchedule(
        int teamId,
        string teamName,
        System.Collections.Generic.IReadOnlyList<string> positions)
    {
        _teamId = teamId;
        // A blank team name falls back to the new-team caption; any other name is trimmed and
        // shown in the title bar and header.
        _teamName = string.IsNullOrWhiteSpace(teamName) ? Strings.TeamSetup_NewName_Text : teamName.Trim();
        _positions = new System.Collections.Generic.List<string>();
        if (positions != null)
        {
            foreach (string raw in positions)
            {
                // Null and blank positions are dropped and the rest trimmed, so ["  Lead ", "",
                // null] becomes ["Lead"] and an all-blank list counts as no positions.
                string item = (raw ?? string.Empty).Trim();
                if (item.Length > 0) _positions.Add(item);
            }
        }

        InitializeComponent();
        _personPicker.ActivePeopleOnly = true;
        _personPicker.PlaceNamesOnly(PanelBody, 320, 484, 560);
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        Text = _teamName;
        LabelPageTitle.Text = _teamName;
        _hasPositions = _positions.Count > 0;
        LabelPosition.Visible = _hasPositions;
        ComboPosition.Visible = _hasPositions;
        // The position list starts with the none entry, followed by the team's positions.
        if (_hasPositions)
        {
            ComboPosition.Items.Add(Strings.TeamSetup_None_Text);
            foreach (var item in _positions) ComboPosition.Items.Add(item);
            ComboPosition.SelectedIndex = 0;
        }

        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            return;

        // Held true through setup so that setting the month index and the year raises no handler
        // and the month is loaded only once, by the explicit LoadMonth call.
        _loading = true;
        try
        {
            FillMonths();
            // The combo is zero-based, so month 3 is index 2; SelectedMonth adds the one back.
            ComboBoxMonth.SelectedIndex = DateTime.Today.Month - 1;
            NumericUpDownYear.Value = DateTime.Today.Year;
            LoadMonth();
        }
        finally
        {
            _loading = false;
        }

        // Placed after the first load so the blockout button starts with the month's data already
        // in place.
        BlockoutSchedule.PlaceOpenButton(PanelBody, ListBoxServers, _personPicker, this, SelectedBlockoutPerson);

        RotationSuggestButton.Place(PanelBody, ButtonSuggest_Click);
        // Arranged once now and again whenever the body panel is resized.
        PanelBody.Resize += (_, _) => { ArrangeHosted(); };
        ArrangeHosted();
        TeamsEditAccess.ApplyViewOnly(this);
    }

    // Lays out the labels, picker, lists and extra buttons in the body panel for its current size and DPI.
    // Nothing is done for a panel that is too small or already arranged at this size and DPI.
    private void ArrangeHosted()
    {
        // Setting AutoScroll and bounds can resize the panel and raise Resize again; this flag
        // keeps that nested call from arranging a second time.
        if (_arranging) return;
        System.Drawing.Size client = PanelBody.ClientSize;
        int dpi = HostedPageScale.DpiOf(PanelBody);
        // The last arranged size and DPI are compared so that repeated Resize events with no real
        // change do no layout work.
        if (client.Width < 400 || client.Height < 200 || (client == _arrangedFor && dpi == _arrangedDpi)) return;
        _arranging = true;
        try
        {
            // Autoscroll is turned off first and the client size read again, so the layout uses the size that remains.
            PanelBody.AutoScroll = false;
            client = PanelBody.ClientSize;
            HostedPageScale.Chrome chrome = HostedPageScale.Measure(
                PanelBody, LabelMonth, null, ComboBoxMonth, NumericUpDownYear, ButtonAddServer, _personPicker.SuggestionRowHeight);
            ScheduleHostLayout.Plan plan = ScheduleHostLayout.Arrange(client.Width, client.Height, chrome, false, false, _hasPositions);
            LabelMonth.Bounds = plan.MonthLabel;
            ComboBoxMonth.Bounds = plan.Month;
            LabelYear.Bounds = plan.YearLabel;
            NumericUpDownYear.Bounds = plan.Year;
            LabelSundays.Bounds = plan.SundayLabel;
            ListBoxSundays.Bounds = plan.Sundays;
            LabelServing.Bounds = plan.ServingLabel;
            ListBoxServers.Bounds = plan.Servers;
            // The plan gives the position row a zero width when the team has no positions, and
            // those hidden controls keep their old bounds.
            if (plan.PositionLabel.Width > 0)
            {
                LabelPosition.Bounds = plan.PositionLabel;
                ComboPosition.Bounds = plan.Position;
            }
            // The picker gets the planned size as its minimum and then its planned bounds.
            _personPicker.MinimumSize = new System.Drawing.Size(plan.Picker.Width, plan.Picker.Height);
            _personPicker.Bounds = plan.Picker;
            _personPicker.DockMatchesUnder(
                _personPicker,
                Strings.PersonNameContactControl__matchCaption_Text,
                plan.MatchList.X,
                plan.MatchList.Width,
                plan.MatchList.Height,
                plan.MatchList.Top - plan.Picker.Bottom);
            PanelBody.Controls["ButtonBlockouts"]?.SetBounds(plan.Blockouts.X, plan.Blockouts.Y, plan.Blockouts.Width, plan.Blockouts.Height);
            PanelBody.Controls["ButtonSuggest"]?.SetBounds(plan.Suggest.X, plan.Suggest.Y, plan.Suggest.Width, plan.Suggest.Height);
            HostedListContrast.Apply(ListBoxSundays);
            HostedListContrast.Apply(ListBoxServers);
            LabelMonth.ForeColor = RockTheme.Label;
            LabelYear.ForeColor = RockTheme.Label;
            LabelSundays.ForeColor = RockTheme.Label;
            LabelServing.ForeColor = RockTheme.Label;
            LabelPosition.ForeColor = RockTheme.Label;
            // The size is read again after the layout, not taken from client, so the next Resize
            // at the same final size is recognised and skipped.
            _arrangedFor = PanelBody.ClientSize;
            _arrangedDpi = dpi;
        }
        finally
        {
            _arranging = false;
        }
    }

    // The selected listed member when there is one, otherwise the person chosen in the picker, else 0.
    private int SelectedBlockoutPerson()
    {
        int index = ListBoxServers.SelectedIndex;
        // _servers and the server list are filled together in ShowServersForSelectedSunday, so a
        // list index is also a valid index into _servers.
        if (index >= 0 && index < _servers.Count) return _servers[index].PersonId;
        return _personPicker.ChosenPerson?.PersonId ?? 0;
    }

    /// <summary>
    /// Re-fills the month names for the current culture, keeps the selected month and reloads it.
    /// </summary>
    public void RefreshCaptureCulture()
    {
        int selectedMonth = ComboBoxMonth.SelectedIndex;
        _loading = true;
        try
        {
            FillMonths();
            // The month list is rebuilt from scratch, so the old index is restored only while it
            // is still in range.
            if (selectedMonth >= 0 && selectedMonth < ComboBoxMonth.Items.Count)
                ComboBoxMonth.SelectedIndex = selectedMonth;
            LoadMonth();
        }
        finally
        {
            _loading = false;
        }
    }

    // Month names in the current culture.
    private void FillMonths()
    {
        ComboBoxMonth.Items.Clear();

        for (int month = 1; month <= 12; month++)
            ComboBoxMonth.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
    }

    private void LoadMonth()
    {
        int year = SelectedYear();
        int month = SelectedMonth();
        // Kept across the month change so the same position in the date list is selected again when it exists.
        int savedDate = ListBoxSundays.SelectedIndex;

        _sundays.Clear();
        _sundays.AddRange(NurseryScheduleDatabase.SundaysInMonth(year, month));

        // The team's servers for the month, from the cache when the month was already read.
        System.Collections.Generic.List<TeamsDatabase.WeekServer> month_;
        if (!_months.TryGet(year, month, out month_))
        {
            month_ = TeamsDatabase.Instance.WeeksInMonth(_teamId, year, month);
            // A null result is not cached, so a month that could not be read is tried again the
            // next time it is selected.
            if (month_ != null) _months.Store(year, month, month_);
        }

        // With no month data every list is emptied and _monthLoaded blocks adding, suggesting and
        // removing until a month loads.
        if (month_ == null)
        {
            _monthLoaded = false;
            ListBoxSundays.Items.Clear();
            ListBoxServers.Items.Clear();
            _servers.Clear();
            return;
        }

        _monthLoaded = true;
        ListBoxSundays.Items.Clear();
        foreach (DateTime sunday in _sundays)
        {
            // Each date shows its server count, for example "March 2 (3)" with three servers and
            // plain "March 9" with none.
            int count = month_.Count(server => server.ServiceDate.Date == sunday.Date);
            ListBoxSundays.Items.Add(
                sunday.ToString("MMMM d", CultureInfo.CurrentCulture) + (count == 0 ? string.Empty : " (" + count + ")"));
        }

        // With no dates there is nothing to select, so the empty server list is shown directly.
        if (ListBoxSundays.Items.Count == 0)
        {
            ShowServersForSelectedSunday(month_);
            return;
        }

        // The previously selected date when the month has it, else the first date. Setting an unchanged index
        // raises no selection change, so the servers are shown directly in that case.
        int remembered = savedDate >= 0 && savedDate < ListBoxSundays.Items.Count ? savedDate : 0;
        if (ListBoxSundays.SelectedIndex == remembered) ShowServersForSelectedSunday(month_);
        else ListBoxSundays.SelectedIndex = remembered;
    }

    private void ShowServersForSelectedSunday(System.Collections.Generic.List<TeamsDatabase.WeekServer> month)
    {
        _servers.Clear();
        ListBoxServers.Items.Clear();
        if (!_monthLoaded || month == null || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
            return;

        DateTime sunday = _sundays[ListBoxSundays.SelectedIndex];

        // Every server of the month listed on the selected Sunday.
        foreach (TeamsDatabase.WeekServer server in month)
        {
            if (server.ServiceDate.Date != sunday.Date) continue;
            _servers.Add(server);
            ListBoxServers.Items.Add(Line(server));
        }
    }

    // The loaded month from the cache, or null when it is not there.
    private System.Collections.Generic.List<TeamsDatabase.WeekServer> CurrentMonth()
    {
        // Reads the cache only; after a save the month is invalidated and LoadMonth stores it
        // again before the selection handler asks for it.
        return _months.TryGet(SelectedYear(), SelectedMonth(), out System.Collections.Generic.List<TeamsDatabase.WeekServer> month) ? month : null;
    }

    private int SelectedMonth()
    {
        return ComboBoxMonth.SelectedIndex + 1;
    }

    private int SelectedYear()
    {
        return (int)NumericUpDownYear.Value;
    }

    private void ComboBoxMonth_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (_loading || ComboBoxMonth.SelectedIndex < 0)
            return;

        LoadMonth();
    }

    private void NumericUpDownYear_ValueChanged(object sender, System.EventArgs e)
    {
        if (_loading)
            return;

        LoadMonth();
    }

    private void ListBoxSundays_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Raised both by the user and by LoadMonth when it changes the selected date.
        ShowServersForSelectedSunday(CurrentMonth());
    }

    private void ButtonSuggest_Click(object sender, System.EventArgs e)
    {
        // Checked before anything else so a view-only user cannot change the roster through the
        // suggestion dialog.
        if (TeamsEditAccess.Block(this)) return;
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Rotation_NeedSunday"), _teamName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        DateTime currentSunday = _sundays[ListBoxSundays.SelectedIndex];
        using FormRotationSuggest dialog = new(_teamId, string.Empty, currentSunday, SelectedPosition());
        // A cancelled dialog or a person id of 0 or less adds nobody.
        if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK || dialog.PersonId <= 0) return;
        // A person may appear only once on a Sunday, whatever position is chosen.
        if (_servers.Exists(server => server.PersonId == dialog.PersonId))
        {
            OwnedDialog.ShowMessage(this, Strings.TeamSchedule_Already_Text, _teamName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        _servers.Add(new TeamsDatabase.WeekServer
        {
            ServiceDate = currentSunday,
            PersonId = dialog.PersonId,
            Name = dialog.PersonName,
            Post = SelectedPosition()
        });
        // Only the in-memory list has changed up to here; the save writes it as the complete
        // roster for this Sunday.
        SaveSelectedSunday();
    }

    private void ButtonAddServer_Click(object sender, System.EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return;
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
            return;

        // People already serving on the selected Sunday are hidden from the picker.
        var onMonth = new System.Collections.Generic.List<int>();
        foreach (TeamsDatabase.WeekServer server in _servers) onMonth.Add(server.PersonId);
        // Only people on the selected Sunday are hidden, so someone serving on another Sunday of
        // the month can still be picked.
        _personPicker.HidePeopleAlreadyInGroup(onMonth);

        PeopleDatabase.Person? person = _personPicker.ChosenPerson;
        // A person id of 0 or less counts the same as no choice.
        if (person == null || person.Value.PersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"), _teamName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (_servers.Exists(server => server.PersonId == person.Value.PersonId))
        {
            OwnedDialog.ShowMessage(this, Strings.TeamSchedule_Already_Text, _teamName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // When the blockout check is not confirmed, nobody is added.
        if (!BlockoutSchedule.Confirm(this, person.Value.PersonId, _sundays[ListBoxSundays.SelectedIndex], PersonName(person.Value)))
            return;

        _servers.Add(new TeamsDatabase.WeekServer
        {
            ServiceDate = _sundays[ListBoxSundays.SelectedIndex],
            PersonId = person.Value.PersonId,
            Name = PersonName(person.Value),
            Post = SelectedPosition()
        });

        // The picker is cleared only after the person is added and saved, so a refused or duplicate choice
        // stays selected for correction.
        SaveSelectedSunday();
        if (_servers.Exists(server => server.PersonId == person.Value.PersonId)) _personPicker.ClearPerson();
    }

    private void ButtonRemoveServer_Click(object sender, System.EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return;
        int serverIndex = ListBoxServers.SelectedIndex;

        if (!_monthLoaded || serverIndex < 0 || serverIndex >= _servers.Count)
            return;

        // Removal changes only the in-memory list; the save that follows writes the shortened
        // roster.
        _servers.RemoveAt(serverIndex);
        SaveSelectedSunday();
    }

    private void SaveSelectedSunday()
    {
        // Checked again here because every change path ends in this save.
        if (TeamsEditAccess.Block(this)) return;
        if (ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
            return;

        DateTime currentSunday = _sundays[ListBoxSundays.SelectedIndex];
        // The whole roster for the date is replaced by _servers, so removals are saved the same
        // way as additions.
        if (!TeamsDatabase.Instance.ReplaceDate(_teamId, currentSunday, _servers))
        {
            OwnedDialog.ShowMessage(this, Strings.TeamSetup_Database_Text, _teamName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            ShowServersForSelectedSunday(CurrentMonth());
            return;
        }

        // The cached month is dropped so LoadMonth reads it again from the database and the counts
        // and server list show what was saved.
        _months.Invalidate(SelectedYear(), SelectedMonth());
        LoadMonth();
    }

    // The position to assign to a new server: empty when there are no positions or the none entry is chosen.
    private string SelectedPosition()
    {
        // Index 0 is the none entry added in the constructor, and a hidden combo means the team
        // has no positions.
        if (!ComboPosition.Visible || ComboPosition.SelectedIndex <= 0) return string.Empty;
        return ComboPosition.SelectedItem?.ToString() ?? string.Empty;
    }

    // One row of the list: the member's name, then their position when set, decorated with the background check status.
    private static string Line(TeamsDatabase.WeekServer server)
    {
        // A member with no name is shown by id, for example "Person 42"; with a position the row
        // reads "Ann Lee — Usher".
        string name = string.IsNullOrWhiteSpace(server.Name) ? "Person " + server.PersonId : server.Name;
        string post = (server.Post ?? string.Empty).Trim();
        string row = post.Length == 0 ? name : name + " — " + post;
        return BackgroundCheckLookup.Decorate(row, server.PersonId);
    }

    // The preferred name, or else the first name, with the last name; a placeholder with the id when both are empty.
    private static string PersonName(PeopleDatabase.Person person)
    {
        // A blank preferred name falls back to the first name, and null parts count as empty
        // before trimming.
        string first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
        string full = ((first ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
        // Both name parts empty gives the id placeholder, for example "Person 42".
        return full.Length == 0 ? "Person " + person.PersonId : full;
    }

    private void ButtonCloseSchedule_Click(object sender, System.EventArgs e)
    {
        Close();
    }

    // Shows the team's help, with a minimal active record when the directory cache has no entry for the team.
    private void ButtonHelp_Click(object sender, System.EventArgs e)
    {
        TeamBundle? bundle = TeamDirectoryCache.Current?.Find(_teamId);
        TeamsDatabase.TeamRecord team = bundle?.Team ?? new TeamsDatabase.TeamRecord
        {
            TeamId = _teamId,
            Name = _teamName,
            Active = true
        };
        TeamHelp.Show(this, team);
    }
}
