/*
 * Shows canvass visits for a date range as a list beside a map of the visited stops, either from
 * the database when the current user passes a staff-or-admin check, or from built-in sample rows
 * for anyone. A load fetches rows for the picked dates and keeps them as the full set. It then
 * rebuilds the walker and class drop-downs from that set and applies the filters. Filtering
 * narrows the full set to the shown set, then refills the list, the status line and the map pins.
 * Printing turns the shown set into a PDF headed with the period text captured at load time. The
 * _filling flag stops the drop-downs' selection events from filtering while their items are being
 * rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Shows who has been visited, by whom, on which step, and where — the answer to
/// "which of our families have you already visited?" — for one class or for everyone.
/// </summary>
public sealed class FormCanvassVisits : System.Windows.Forms.Form
{
    /// <summary>Opens the report, or its built-in sample data.</summary>
    /// <param name="ownerName">Resolves a picked owner to its display name, for the pins.</param>
    public static void Open(System.Windows.Forms.Form? owner, bool sample, System.Func<int, int, string>? ownerName = null)
    {
        // Who was visited, by whom, and where is staff reporting.
        if (!sample && !PrayerApprovers.CurrentIsStaffOrAdmin())
        {
            // Only the live report is gated; sample mode skips the check and opens for anyone.
            System.Windows.Forms.MessageBox.Show(owner, Strings.Get("Canvass_WhoVisitedStaffOnly"),
                Strings.Get("Canvass_WhoVisited"),
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            return;
        }

        // The using disposes the form once the modal dialog returns.
        using var form = new FormCanvassVisits(sample, ownerName);
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    private readonly bool _sample;
    /// <summary>
    /// May be null, in which case OwnerName finds no name and every class or group shows as
    /// unassigned.
    /// </summary>
    private readonly System.Func<int, int, string>? _ownerName;
    private readonly CanvassMapPanel _map = new();
    private readonly System.Windows.Forms.ListView _rows = new();
    private readonly System.Windows.Forms.DateTimePicker _from = new();
    private readonly System.Windows.Forms.DateTimePicker _to = new();
    private readonly System.Windows.Forms.ComboBox _person = new();
    private readonly System.Windows.Forms.ComboBox _owner = new();
    private readonly System.Windows.Forms.Label _status = new();

    /// <summary>
    /// Every row loaded for the period, replaced as a whole on each successful load and never
    /// filtered in place.
    /// </summary>
    private List<CanvassVisitReportRow> _all = new();
    /// <summary>
    /// The subset passing the walker and class picks; the list, status count, map pins and PDF all
    /// read this, not _all.
    /// </summary>
    private List<CanvassVisitReportRow> _shown = new();
    /// <summary>The period text of the pickers when _all was loaded, for the PDF header.</summary>
    private string _period = string.Empty;
    /// <summary>Stops one filter's selection to refresh mid-rebuild and fight the other.</summary>
    private bool _filling;

    public FormCanvassVisits(bool sample, System.Func<int, int, string>? ownerName)
    {
        _sample = sample;
        _ownerName = ownerName;
        Text = Strings.Get("Canvass_WhoVisited");
        Name = nameof(FormCanvassVisits);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Font = new System.Drawing.Font("Segoe UI", 11F);
        BackColor = RockTheme.Page;
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        ClientSize = new System.Drawing.Size(1280, 760);
        MinimumSize = SizeFromClientSize(new System.Drawing.Size(960, 560));

        var header = new RockHeaderBar { Dock = System.Windows.Forms.DockStyle.Top, Height = 48 };
        header.Controls.Add(new System.Windows.Forms.Label
        {
            Text = Strings.Get("Canvass_WhoVisited"),
            Dock = System.Windows.Forms.DockStyle.Fill,
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new System.Drawing.Font("Segoe UI Semibold", 16F),
            TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
            Padding = new System.Windows.Forms.Padding(16, 0, 16, 0)
        });

        var filters = new System.Windows.Forms.FlowLayoutPanel
        {
            Name = "PanelVisitFilters", Dock = System.Windows.Forms.DockStyle.Top, Height = 64,
            // The filters stay in one row and the panel scrolls, or the class filter falls out of
            // the panel and would not be seen.
            Padding = new System.Windows.Forms.Padding(12, 12, 12, 4), WrapContents = false,
            AutoScroll = true
        };
        _from.Name = "DateVisitsFrom"; _from.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        // The default range runs from 30 days ago through today.
        _from.Width = 140; _from.Value = System.DateTime.Today.AddDays(-30);
        _to.Name = "DateVisitsTo"; _to.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        _to.Width = 140; _to.Value = System.DateTime.Today;
        // The picked walker narrows the report as well as the class one, so a walker's own
        // visits can be read back without scrolling the long list.
        _person.Name = "ComboVisitPerson"; _person.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        _person.Width = 220;
        _owner.Name = "ComboVisitClassGroup"; _owner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        _owner.Width = 260;
        LorleVelToolTips.Set(_from, "Canvass_VisitsFrom_ToolTip", readOnly: false);
        LorleVelToolTips.Set(_to, "Canvass_VisitsTo_ToolTip", readOnly: false);
        LorleVelToolTips.Set(_person, "Canvass_VisitsPerson_ToolTip", readOnly: false);
        LorleVelToolTips.Set(_owner, "Canvass_VisitsClass_ToolTip", readOnly: false);
        // Changing a drop-down re-filters the rows already loaded without going back to the
        // database; only the Show button or the form's Load reloads.
        _person.SelectedIndexChanged += (_, _) => ApplyFilters();
        _owner.SelectedIndexChanged += (_, _) => ApplyFilters();
        var show = Pill("ButtonShowVisits", Strings.Get("Canvass_ShowVisits"), "Canvass_ShowVisits_ToolTip",
            async (_, _) => await LoadRowsAsync());
        show.Width = 220;
        filters.Controls.Add(Caption("LabelVisitsFrom", Strings.Get("Canvass_VisitsFrom")));
        filters.Controls.Add(_from);
        filters.Controls.Add(Caption("LabelVisitsTo", Strings.Get("Canvass_VisitsTo")));
        filters.Controls.Add(_to);
        filters.Controls.Add(show);
        filters.Controls.Add(Caption("LabelVisitsPerson", Strings.Get("Canvass_VisitsPerson")));
        filters.Controls.Add(_person);
        filters.Controls.Add(Caption("LabelVisitsClass", Strings.Get("Canvass_VisitsClass")));
        filters.Controls.Add(_owner);

        _rows.Name = "ListWhoVisitedWhere"; _rows.Dock = System.Windows.Forms.DockStyle.Fill;
        _rows.View = System.Windows.Forms.View.Details; _rows.FullRowSelect = true; _rows.GridLines = true;
        _rows.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        _rows.Columns.Add(Strings.Get("Canvass_ColPerson"), 170);
        _rows.Columns.Add(Strings.Get("Canvass_ColDate"), 110);
        _rows.Columns.Add(Strings.Get("Canvass_ColAddress"), 230);
        _rows.Columns.Add(Strings.Get("Canvass_ColResult"), 130);
        _rows.Columns.Add(Strings.Get("Canvass_ColSteps"), 200);
        _rows.Columns.Add(Strings.Get("Canvass_ColClass"), 180);
        LorleVelToolTips.Set(_rows, "Canvass_WhoVisitedList_ToolTip", readOnly: false);

        _map.Name = "MapWhoVisitedWhere"; _map.Dock = System.Windows.Forms.DockStyle.Fill;
        var split = new System.Windows.Forms.SplitContainer
        {
            Name = "SplitWhoVisited", Dock = System.Windows.Forms.DockStyle.Fill,
            // Map on the left, list on the right.
            Orientation = System.Windows.Forms.Orientation.Vertical,
            SplitterDistance = 520
        };
        split.Panel1.Controls.Add(_map);
        split.Panel2.Controls.Add(_rows);

        var bottom = new RockBottomBar { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 72 };
        var print = Pill("ButtonPrintWhoVisited", Strings.Get("Canvass_PrintVisits"),
            "Canvass_PrintVisits_ToolTip", (_, _) => PrintReport());
        var help = Pill("ButtonWhoVisitedHelp", Strings.Get("Canvass_Help"), "Canvass_Help_ToolTip",
            (_, _) => FormGeneralHelp.Show(this, Strings.Get("Canvass_WhoVisited"),
                Strings.Get("Canvass_WhoVisitedHelp"), "Classes"));
        help.IsDanger = true;
        help.ForeColor = RockTheme.Danger;
        var close = Pill("ButtonWhoVisitedClose", Strings.Get("Canvass_Close"), "Canvass_Close_ToolTip",
            (_, _) => Close());
        bottom.Controls.Add(print);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);
        bottom.Resize += (_, _) =>
        {
            // Close sits 16 px from the right edge with help 12 px to its left, and print stays at
            // the left. For a 1000 px bar, right = 844, so close spans 844–984 and help spans
            // 692–832.
            int right = (bottom.ClientSize.Width - 16) - 140;
            help.Bounds = new System.Drawing.Rectangle(right - 12 - 140, 12, 140, 48);
            close.Bounds = new System.Drawing.Rectangle(right, 12, 140, 48);
            print.Bounds = new System.Drawing.Rectangle(16, 12, 280, 48);
        };

        _status.Name = "LabelWhoVisitedStatus"; _status.Dock = System.Windows.Forms.DockStyle.Bottom;
        _status.Height = 36; _status.Padding = new System.Windows.Forms.Padding(16, 6, 16, 6);
        _status.Text = Strings.Get("Canvass_WhoVisitedHelp");

        // WinForms docks the last-added control first, so the header takes the top and the bottom
        // bar the very bottom. The status label sits above the bottom bar, the filters sit under
        // the header, and the split fills what is left; changing this order changes the layout.
        Controls.Add(split);
        Controls.Add(filters);
        Controls.Add(_status);
        Controls.Add(bottom);
        Controls.Add(header);
        LorleVelToolTips.Attach(this);

        // The first load runs when the form is shown, using the default 30-day range.
        Load += async (_, _) => await LoadRowsAsync();
    }

    private async System.Threading.Tasks.Task LoadRowsAsync()
    {
        System.DateTime from = _from.Value.Date;
        System.DateTime to = _to.Value.Date;
        // The period text is built from the pickers as they stand, before any swap, so it keeps
        // the user's order.
        string period = _from.Value.ToString("d", System.Globalization.CultureInfo.CurrentCulture)
            + " – " + _to.Value.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
        // A reversed range is swapped.
        if (to < from)
        {
            (from, to) = (to, from);
        }
        try
        {
            List<CanvassVisitReportRow> rows = _sample
                ? Sample()
                : await System.Threading.Tasks.Task.Run(() => CanvassDatabase.Instance.ListVisitReport(from, to));
            // The window may have closed while the query ran; touching its controls then would
            // fail.
            if (IsDisposed)
            {
                return;
            }
            _all = rows;
            _period = period;
            // The drop-downs are rebuilt first with their events muted, then the filter runs once
            // with the restored picks.
            FillFilters();
            ApplyFilters();
        }
        catch (System.Exception exception)
        {
            // On failure _all, _shown and the list keep the previous load, and only the status
            // line changes.
            SimpleFileLogger.LogWarning("The Who visited where report could not be loaded.", exception);
            if (!IsDisposed)
            {
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
        }
    }

    /// <summary>Rebuilds the walker and class lists from the period, keeping the picks that still apply.</summary>
    private void FillFilters()
    {
        _filling = true;
        try
        {
            // The current picks are remembered by id because the items are about to be replaced
            // with new objects.
            int personId = (_person.SelectedItem as Choice)?.Id ?? 0;
            (int classId, int groupId) = (_owner.SelectedItem as Choice) is { } picked
                ? (picked.Id, picked.GroupId) : (0, 0);

            _person.Items.Clear();
            _person.Items.Add(new Choice(0, 0, Strings.Get("Canvass_VisitsEveryone")));
            // Each walker appears once, named from the first of their rows and sorted by name
            // ignoring case. Rows with no walker (PersonId 0) get no entry and are reached only
            // through the everyone entry.
            foreach (CanvassVisitReportRow walker in _all
                .Where(r => r.PersonId > 0).GroupBy(r => r.PersonId).Select(g => g.First())
                .OrderBy(r => r.PersonName, System.StringComparer.CurrentCultureIgnoreCase))
            {
                _person.Items.Add(new Choice(walker.PersonId, 0, walker.PersonName));
            }

            _owner.Items.Clear();
            _owner.Items.Add(new Choice(0, 0, Strings.Get("Canvass_VisitsEveryClass")));
            // Each distinct class-and-group pair appears once, in the order it first occurs in the
            // rows, unsorted. Rows with neither id set get no entry.
            foreach (CanvassVisitReportRow row in _all
                .Where(r => r.ClassId > 0 || r.GroupId > 0).GroupBy(r => (r.ClassId, r.GroupId)).Select(g => g.First()))
            {
                _owner.Items.Add(new Choice(row.ClassId, row.GroupId, OwnerName(row.ClassId, row.GroupId)));
            }

            // A walker or class with no visits in the new period is not found, so the pick falls
            // back to the first entry.
            Select(_person, c => c.Id == personId);
            Select(_owner, c => c.Id == classId && c.GroupId == groupId);
        }
        finally
        {
            // Cleared in finally so a failure while rebuilding cannot leave ApplyFilters switched
            // off for good.
            _filling = false;
        }
    }

    /// <summary>Picks the matching filter choice, or everything when none matches.</summary>
    private static void Select(System.Windows.Forms.ComboBox box, System.Func<Choice, bool> match)
    {
        // Index 0 is set first so a failed match leaves the everything entry picked. Each
        // assignment can raise SelectedIndexChanged, which ApplyFilters ignores while _filling is
        // set.
        box.SelectedIndex = 0;
        for (int i = 0; i < box.Items.Count; i++)
        {
            if (box.Items[i] is Choice choice && match(choice))
            {
                box.SelectedIndex = i;
                break;
            }
        }
    }

    private void ApplyFilters()
    {
        // Selection changes during a rebuild are ignored; LoadRowsAsync calls this once the
        // rebuild is done.
        if (_filling)
        {
            return;
        }
        int personId = (_person.SelectedItem as Choice)?.Id ?? 0;
        int classId = (_owner.SelectedItem as Choice)?.Id ?? 0;
        int groupId = (_owner.SelectedItem as Choice)?.GroupId ?? 0;
        // The ids are 0 when the everyone or every-class entry is picked, or when nothing is
        // selected.
        _shown = CanvassVisitReport.Filter(_all, personId, classId, groupId);
        // BeginUpdate and EndUpdate hold off repainting so the list is not redrawn once per added
        // row.
        _rows.BeginUpdate();
        _rows.Items.Clear();
        foreach (CanvassVisitReportRow row in _shown)
        {
            var item = new System.Windows.Forms.ListViewItem(
                row.PersonName.Length > 0 ? row.PersonName : Strings.Get("Canvass_VisitsUnknownWalker"));
            item.SubItems.Add(row.VisitedAt.ToString("d", System.Globalization.CultureInfo.CurrentCulture));
            item.SubItems.Add(row.Address);
            item.SubItems.Add(CanvassResults.Label(row.Result));
            item.SubItems.Add(CanvassVisitReport.StepsText(row.OutreachSteps));
            item.SubItems.Add(OwnerName(row.ClassId, row.GroupId));
            _rows.Items.Add(item);
        }
        _rows.EndUpdate();
        // Families counts distinct stops, not visits. Three visits to two stops read as 3 visits
        // and 2 families, while the sample's two visits on two stops read as 2 and 2.
        int families = _shown.Select(r => r.StopId).Distinct().Count();
        _status.Text = _shown.Count == 0
            ? Strings.Get("Canvass_NoRows")
            : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Canvass_VisitsCount"), _shown.Count, families);
        // The map is redrawn on every filter change so its pins always match the list.
        ShowMap();
    }

    /// <summary>Draws one pin per family that was actually visited.</summary>
    private void ShowMap()
    {
        // Pins come from the shown rows only, so filtering by walker or class thins the map too.
        List<CanvassStopRow> pins = CanvassVisitReport.Pins(_shown);
        // The member-home icon follows the address being the family's own, which only the live
        // database can say — a sample's address is not a member's home.
        if (!_sample)
        {
            CanvassDatabase.Instance.MarkMemberHomes(pins);
        }
        _map.ShowPins(pins, 0, Strings.Get("Canvass_Legend"),
            (classId, groupId) => OwnerName(classId, groupId));
        // The view centres at zoom 15 on the first pin that has both coordinates. When no pin has
        // them, the map's view is left where it was.
        if (pins.FirstOrDefault(pin => pin.Latitude is not null && pin.Longitude is not null) is { } first)
        {
            _map.CenterOn(first.Latitude!.Value, first.Longitude!.Value, 15);
        }
    }

    private string OwnerName(int classId, int groupId)
    {
        // With neither id set, the name delegate is not asked at all.
        if (classId <= 0 && groupId <= 0)
        {
            return Strings.Get("Canvass_Unassigned");
        }
        // A missing delegate or an empty name both fall back to the unassigned label.
        string name = _ownerName?.Invoke(classId, groupId) ?? string.Empty;
        return name.Length > 0 ? name : Strings.Get("Canvass_Unassigned");
    }

    /// <summary>
    /// Builds the shown visits as a PDF and offers it for printing.
    /// </summary>
    private void PrintReport()
    {
        // The period text comes from the pickers as they were when the rows were loaded, so a
        // reversed range prints reversed even though the loaded data was swapped.
        string period = _period;
        byte[] pdf = CanvassVisitReport.Pdf(ChurchTenantService.Instance.ChurchNameOrDefault, period, _shown,
            (classId, groupId) => OwnerName(classId, groupId));
        // An empty byte array is taken as a failed build and reported with the load-failed text
        // instead of opening a print offer.
        if (pdf.Length == 0)
        {
            _status.Text = Strings.Get("Canvass_LoadFailed");
            return;
        }
        // The suggested file name is fixed, so every saved report is offered under the same name.
        SundaySchoolPrint.Offer(this, pdf, Strings.Get("Canvass_WhoVisited"), "who-visited-where.pdf");
    }

    /// <summary>Built-in sample data: two visits on neighbouring stops of one street.</summary>
    private static List<CanvassVisitReportRow> Sample()
    {
        // Both rows are dated today, and the sample is returned whatever dates are picked.
        var today = System.DateTime.Today;
        return new List<CanvassVisitReportRow>
        {
            new()
            {
                // Both rows share one class, so the class drop-down gets a single entry besides
                // every class, while the walker list gets two.
                VisitId = 1, StopId = 1, VisitedAt = today, PersonId = 1, PersonName = "Sam Carter",
                Address = "14 Oak Street", Street = "Oak Street", Result = "talked",
                OutreachSteps = "go,listen", ClassId = 1, Latitude = 34.1000, Longitude = -83.6000
            },
            new()
            {
                VisitId = 2, StopId = 2, VisitedAt = today, PersonId = 2, PersonName = "Ruth Carter",
                Address = "18 Oak Street", Street = "Oak Street", Result = "left_card", OutreachSteps = "go",
                ClassId = 1, Latitude = 34.1005, Longitude = -83.6005
            }
        };
    }

    /// <summary>
    /// Builds the plain label placed before each filter control in the filter row.
    /// </summary>
    private static System.Windows.Forms.Label Caption(string name, string text) => new()
    {
        Name = name, Text = text, AutoSize = true,
        Margin = new System.Windows.Forms.Padding(8, 10, 4, 0)
    };

    /// <summary>
    /// Shared factory for every button on the form; each gets the same style, its click handler and
    /// its tooltip key.
    /// </summary>
    private static RockPillButton Pill(string name, string text, string tip, System.EventHandler click)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = text,
            CenterText = true,
            IsLight = true,
            Font = new System.Drawing.Font("Segoe UI Semibold", 14F),
            MinimumSize = new System.Drawing.Size(48, 40)
        };
        button.Click += click;
        LorleVelToolTips.Set(button, tip, readOnly: false);
        return button;
    }

    /// <summary>
    /// A filter entry. Id is 0 for a filter's "everything" / "everyone" entry and GroupId 0 for a
    /// person.
    /// </summary>
    private sealed class Choice
    {
        public Choice(int id, int groupId, string name)
        {
            Id = id;
            GroupId = groupId;
            Name = name;
        }

        public int Id { get; }

        public int GroupId { get; }

        public string Name { get; }

        /// <summary>
        /// The drop-downs show each entry by calling ToString, so this is the text the user sees.
        /// </summary>
        public override string ToString() => Name;
    }
}
