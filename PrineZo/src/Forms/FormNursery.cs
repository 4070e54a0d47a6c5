/*
 * Shows, for the chosen month and year, each Sunday with how many people serve in the nursery that
 * day, and lists who serves on the selected Sunday. A month or year change calls LoadMonth, which
 * fetches the month's rows (from a per-window cache or the database) and fills the Sundays list.
 * Selecting a Sunday rebuilds the servers list together with _serverIds, index for index. Add,
 * Suggest and Remove change _serverIds, write that whole list for the Sunday, drop the cached
 * month and reload it. _loading keeps the month and year handlers from reloading while code sets
 * those controls itself.
 */
using System.ComponentModel;
using System.Globalization;
using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormNursery : Form
{
    /// <summary>
    /// Starts true so month or year changes raised before the constructor finishes do not call
    /// LoadMonth; the constructor clears it in its finally block.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Holds every row of the loaded month across all its Sundays; each Sunday's servers are
    /// filtered out of it by date.
    /// </summary>
    private List<NurseryScheduleDatabase.NurseryWeekServer> _monthServers = new();

    // A month's rota is remembered while the window stays open; editing the month invalidates the edited month first.
    private readonly MonthScheduleCache<List<NurseryScheduleDatabase.NurseryWeekServer>> _monthCache = new();

    /// <summary>
    /// Sunday dates of the selected month, in the same order as ListBoxSundays when the month
    /// loaded, so a list index picks the date to save under.
    /// </summary>
    private readonly List<DateTime> _sundays = new();
    /// <summary>
    /// Person ids of the selected Sunday in ListBoxServers order; Remove uses the list index
    /// directly, and the whole list is what gets saved for that date.
    /// </summary>
    private readonly List<int> _serverIds = new();
    /// <summary>
    /// Display names by person id; entries are only added or overwritten here, so a name set on Add
    /// survives later reloads until the database returns its own.
    /// </summary>
    private readonly Dictionary<int, string> _names = new();
    /// <summary>
    /// False when the month lookup returned null; the servers list, Add, Suggest and Remove then do
    /// nothing.
    /// </summary>
    private bool _monthLoaded;
    private readonly CustomControls.PersonNameContactControl _personPicker = new();
    // Docking the hosted picker rebuilds its layout (a relayout); repeating it at an unchanged size spun forever.
    // Allow it only when the body size (and its scale) actually changes. _arrangedFor starts Empty, so
    // the first arrange always runs.
    private bool _arranging;
    private Size _arrangedFor;
    /// <summary>
    /// Scale recorded with _arrangedFor, so moving to a screen with another DPI rearranges even at
    /// an unchanged pixel size.
    /// </summary>
    private int _arrangedDpi;

    public FormNursery()
    {
        InitializeComponent();
        UI.LorleVelToolTips.Attach(this);
        UI.RockMnemonic.Apply(this);
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        {
            // The designer stops here so no database reads or hosted controls run at design time.
            return;
        }
        // Add Person applies the person chosen in the picker. A name-only picker, so a contact or email does not
        // show in the results.
        _personPicker.ActivePeopleOnly = true;
        // These numbers match the designer's servers list: left 320, width 560, and 484 is 12
        // below its bottom (152 + 320).
        _personPicker.PlaceNamesOnly(PanelBody, 320, 484, 560);
        _loading = true;
        try
        {
            FillMonths();
            // Item 0 is January, so a March date selects index 2; _loading is still true, so this
            // and the year change load nothing until LoadMonth below.
            ComboBoxMonth.SelectedIndex = DateTime.Today.Month - 1;
            NumericUpDownYear.Value = DateTime.Today.Year;
            LoadMonth();
        }
        finally
        {
            _loading = false;
        }
        // Both buttons must exist before the first arrange, because ApplySchedulePlan finds them
        // by name; after that, an unchanged size would skip repositioning them.
        BlockoutSchedule.PlaceOpenButton(PanelBody, ListBoxServers, _personPicker, this, SelectedBlockoutPerson);
        RotationSuggestButton.Place(PanelBody, ButtonSuggest_Click);
        // Restack for the host's real (scaled) client area. The month, year, and Sunday/Servers lists
        // stretch with the window.
        PanelBody.Resize += (_, _) => ArrangeHosted();
        // The first arrange runs whenever the body is at least 400 by 200, since _arrangedFor
        // starts Empty.
        ArrangeHosted();
        // Nursery is the one Scheduling page with no Assigned toggle (one person per
        // Sunday, managed from the Servers group), so View-only is applied here on its own.
        TeamsEditAccess.ApplyViewOnly(this);
    }

    /// <summary>
    /// Places a window's contents for the live, scaled body. The body resizes while the window opens, animates, and can
    /// be moved to a screen with another scale, so this runs on each resize and restacks only when the space can hold a
    /// usable layout.
    /// </summary>
    private void ArrangeHosted()
    {
        // Setting bounds inside an arrange can resize the body and raise Resize again; this stops
        // that nested call.
        if (_arranging)
        {
            return;
        }
        Size size = PanelBody.ClientSize;
        int dpi = HostedPageScale.DpiOf(PanelBody);
        // For example, a 300-wide body during the opening animation is skipped, as is a repeat of
        // the last arranged size and DPI.
        if (size.Width < 400 || size.Height < 200 || (size == _arrangedFor && dpi == _arrangedDpi))
        {
            return;
        }
        _arranging = true;
        try
        {
            // Scrollbars take client space, so AutoScroll goes off first and the size is read
            // again.
            PanelBody.AutoScroll = false;
            size = PanelBody.ClientSize;
            var chrome = HostedPageScale.Measure(PanelBody, LabelServing, LabelInstructions, ComboBoxMonth, NumericUpDownYear, ButtonAddServer, _personPicker.SuggestionRowHeight);
            var plan = ScheduleHostLayout.Arrange(size.Width, size.Height, chrome, true, false, false);
            ApplySchedulePlan(plan);
            // Stores the size after the controls moved, so a later Resize with that same size is
            // treated as already arranged.
            _arrangedFor = PanelBody.ClientSize;
            _arrangedDpi = dpi;
        }
        finally
        {
            _arranging = false;
        }
    }

    private void ApplySchedulePlan(ScheduleHostLayout.Plan plan)
    {
        LabelInstructions.Bounds = plan.Instructions;
        LabelInstructions.ForeColor = RockTheme.Label;
        LabelMonth.Bounds = plan.MonthLabel;
        ComboBoxMonth.Bounds = plan.Month;
        LabelYear.Bounds = plan.YearLabel;
        NumericUpDownYear.Bounds = plan.Year;
        LabelSundays.Bounds = plan.SundayLabel;
        ListBoxSundays.Bounds = plan.Sundays;
        LabelServing.Bounds = plan.ServingLabel;
        ListBoxServers.Bounds = plan.Servers;
        // MinimumSize is set before Bounds so a larger minimum from an earlier plan cannot clamp
        // the new bounds.
        _personPicker.MinimumSize = new Size(plan.Picker.Width, plan.Picker.Height);
        _personPicker.Bounds = plan.Picker;
        // The last argument is the gap under the picker; a picker bottom of 520 with the match
        // list top at 528 gives 8.
        _personPicker.DockMatchesUnder(_personPicker, Strings.PersonNameContactControl__matchCaption_Text, plan.MatchList.X, plan.MatchList.Width, plan.MatchList.Height, plan.MatchList.Top - plan.Picker.Bottom);
        // These buttons are added by helpers with their own names; one that is absent is skipped.
        if (PanelBody.Controls["ButtonBlockouts"] is Control blockouts)
        {
            blockouts.Bounds = plan.Blockouts;
        }
        if (PanelBody.Controls["ButtonSuggest"] is Control suggest)
        {
            suggest.Bounds = plan.Suggest;
        }
        HostedListContrast.Apply(ListBoxSundays);
        HostedListContrast.Apply(ListBoxServers);
        LabelMonth.ForeColor = RockTheme.Label;
        LabelYear.ForeColor = RockTheme.Label;
        LabelSundays.ForeColor = RockTheme.Label;
        LabelServing.ForeColor = RockTheme.Label;
    }

    /// <summary>
    /// Gives the blockout button its person: the selected server first, else the person chosen in
    /// the picker, else 0.
    /// </summary>
    private int SelectedBlockoutPerson()
    {
        int index = ListBoxServers.SelectedIndex;
        if (index >= 0 && index < _serverIds.Count)
        {
            return _serverIds[index];
        }
        return _personPicker.ChosenPerson?.PersonId ?? 0;
    }

    private void LoadMonth()
    {
        // Kept so switching months stays on the same Sunday position, such as the third Sunday,
        // when the new month has that many.
        int previousSunday = ListBoxSundays.SelectedIndex;
        _sundays.Clear();
        _sundays.AddRange(NurseryScheduleDatabase.SundaysInMonth(SelectedYear(), SelectedMonth()));

        // Reuse a remembered month; this window's own edits invalidate the edited month first.
        int year = SelectedYear();
        int month = SelectedMonth();
        List<NurseryScheduleDatabase.NurseryWeekServer>? monthServers;
        // Only non-null results are cached, so a failed lookup is tried again on the next load.
        if (!_monthCache.TryGet(year, month, out monthServers))
        {
            monthServers = NurseryScheduleDatabase.Instance.GetServersForMonth(year, month);
            if (monthServers != null)
            {
                _monthCache.Store(year, month, monthServers);
            }
        }
        // The Sunday dates stay in _sundays, but both lists empty and _monthLoaded blocks edits.
        if (monthServers == null)
        {
            _monthLoaded = false;
            ListBoxSundays.Items.Clear();
            ListBoxServers.Items.Clear();
            _serverIds.Clear();
            return;
        }

        _monthLoaded = true;
        _monthServers = monthServers;

        ListBoxSundays.Items.Clear();
        foreach (DateTime sunday in _sundays)
        {
            int scheduled = _monthServers.Count(server => server.ServiceDate.Date == sunday.Date);
            // A Sunday with two rows shows as its month and day plus " (2)"; with none it shows no
            // count.
            ListBoxSundays.Items.Add(sunday.ToString("MMMM d", CultureInfo.CurrentCulture) + (scheduled == 0 ? string.Empty : " (" + scheduled + ")"));
        }

        // With no Sundays, this call only clears the servers list and its ids.
        if (ListBoxSundays.Items.Count == 0)
        {
            ShowServersForSelectedSunday();
            return;
        }
        // Falls back to the first Sunday when nothing was selected or the old index is past the
        // new month's count.
        int newIndex = previousSunday >= 0 && previousSunday < ListBoxSundays.Items.Count ? previousSunday : 0;
        // Setting the same index raises no SelectedIndexChanged, so the servers list is refreshed
        // here; otherwise the handler refreshes it.
        if (ListBoxSundays.SelectedIndex == newIndex)
        {
            ShowServersForSelectedSunday();
        } else
        {
            ListBoxSundays.SelectedIndex = newIndex;
        }
    }

    private void ShowServersForSelectedSunday()
    {
        _serverIds.Clear();
        ListBoxServers.Items.Clear();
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
            _serverIds.Add(server.PersonId);
            // A blank database name is shown as "Person " plus the id, such as "Person 42".
            _names[server.PersonId] = string.IsNullOrWhiteSpace(server.Name) ? "Person " + server.PersonId : server.Name;
            // The list shows decorated text, while _serverIds keeps the plain id at the same
            // index.
            ListBoxServers.Items.Add(BackgroundCheckLookup.Decorate(NameOf(server.PersonId), server.PersonId));
        }
    }

    /// <summary>
    /// Re-fills the month names in the newly chosen capture culture, keeping the chosen month and year, then reloads
    /// the Sundays and servers they select.
    /// </summary>
    public void RefreshCaptureCulture()
    {
        // Saved because clearing the combo's items resets its selection.
        int month = ComboBoxMonth.SelectedIndex;
        // Stops the combo handler from calling LoadMonth too, so the reload runs once.
        _loading = true;
        try
        {
            FillMonths();
            if (month >= 0 && month < ComboBoxMonth.Items.Count)
            {
                ComboBoxMonth.SelectedIndex = month;
            }
            LoadMonth();
        } finally
        {
            _loading = false;
        }
    }

    private void FillMonths()
    {
        ComboBoxMonth.Items.Clear();
        for (int month = 1; month <= 12; month++)
        {
            // Months 1 to 12 in order keep item index equal to month minus 1, which SelectedMonth
            // relies on.
            ComboBoxMonth.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
        }
    }

    private int SelectedMonth() => ComboBoxMonth.SelectedIndex + 1;

    /// <summary>
    /// The designer limits the control to 2000 through 2100, so the cast cannot overflow.
    /// </summary>
    private int SelectedYear() => (int)NumericUpDownYear.Value;

    private string NameOf(int personId)
    {
        return _names.TryGetValue(personId, out var name) && !string.IsNullOrWhiteSpace(name) ? name : "Person " + personId;
    }

    private void ComboBoxMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_loading || ComboBoxMonth.SelectedIndex < 0)
        {
            return;
        }
        LoadMonth();
    }

    private void NumericUpDownYear_ValueChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }
        LoadMonth();
    }

    private void ListBoxSundays_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowServersForSelectedSunday();
    }

    // Suggest asks for the next person in rotation for the selected Sunday and adds them to it. Like Add Person it
    // works off the selected Sunday rather than the focused control.
    private void ButtonSuggest_Click(object? sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return; // View-only.
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Rotation_NeedSunday"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        DateTime serviceDate = _sundays[ListBoxSundays.SelectedIndex];
        // The dialog is disposed when this block ends, after its PersonId and PersonName have been
        // read.
        using (var dialog = new FormRotationSuggest(0, "nursery", serviceDate, string.Empty))
        {
            if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK || dialog.PersonId <= 0)
            {
                return;
            }
            if (_serverIds.Contains(dialog.PersonId))
            {
                OwnedDialog.ShowMessage(this, Strings.Security_AlreadyServing, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The new person is appended after the existing servers, then the full list is written
            // for that date.
            _serverIds.Add(dialog.PersonId);
            _names[dialog.PersonId] = dialog.PersonName;
            NurseryScheduleDatabase.Instance.SetServersForDate(serviceDate, _serverIds);
            // Invalidation must come before LoadMonth, or the reload would return the cached month
            // without the change.
            _monthCache.Invalidate(SelectedYear(), SelectedMonth());
            LoadMonth();
        }
    }

    private void ButtonAddServer_Click(object sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return; // View-only.
        if (!_monthLoaded || ListBoxSundays.SelectedIndex < 0 || ListBoxSundays.SelectedIndex >= _sundays.Count)
        {
            return;
        }
        // Passes the current servers before the choice is read, followed by a duplicate check of
        // its own.
        _personPicker.HidePeopleAlreadyInGroup(_serverIds);
        var person = _personPicker.ChosenPerson;
        if (!person.HasValue || person.Value.PersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (_serverIds.Contains(person.Value.PersonId))
        {
            OwnedDialog.ShowMessage(this, Strings.Security_AlreadyServing, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // A false result from the blockout check cancels the add with nothing saved.
        if (!BlockoutSchedule.Confirm(this, person.Value.PersonId, _sundays[ListBoxSundays.SelectedIndex], PersonName(person.Value)))
        {
            return;
        }
        _serverIds.Add(person.Value.PersonId);
        _names[person.Value.PersonId] = PersonName(person.Value);
        // Clears the picker so the same person is not added again by a second click.
        _personPicker.ClearPerson();
        NurseryScheduleDatabase.Instance.SetServersForDate(_sundays[ListBoxSundays.SelectedIndex], _serverIds);
        _monthCache.Invalidate(SelectedYear(), SelectedMonth());
        LoadMonth();
    }

    private void ButtonRemoveServer_Click(object sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return; // View-only.
        var index = ListBoxServers.SelectedIndex;
        if (!_monthLoaded || index < 0 || index >= _serverIds.Count || ListBoxSundays.SelectedIndex < 0)
        {
            return;
        }
        // Removing the last server saves an empty list for that Sunday.
        _serverIds.RemoveAt(index);
        NurseryScheduleDatabase.Instance.SetServersForDate(_sundays[ListBoxSundays.SelectedIndex], _serverIds);
        _monthCache.Invalidate(SelectedYear(), SelectedMonth());
        LoadMonth();
    }

    private void ButtonCloseNursery_Click(object sender, EventArgs e)
    {
        Close();
    }

    private static string PersonName(PeopleDatabase.Person person)
    {
        // PreferredName replaces FirstName when set; if every name part is blank, the result falls
        // back to "Person " plus the id.
        var first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
        var name = ((first ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
        return name.Length == 0 ? "Person " + person.PersonId : name;
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        TeamHelp.ShowBuiltIn(this, "nursery", Strings.Nursery_Form_Text,
            "Nursery lists who is serving in the nursery on each Sunday of the month.\r\n\r\n" +
            "Choose a Sunday, then Add Person to put someone on that Sunday. Remove takes the selected person off that Sunday.\r\n\r\n" +
            "Close returns to Announcements.");
    }
}
