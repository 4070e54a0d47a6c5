/*
 * Shows the network's shared coverage as a dialog: a map of visited homes, a per-church totals
 * list and a list of shared streets. When the form is shown, LoadAsync reads the network map
 * through CanvassNetwork, fills both lists and hands the located homes to the map panel as pins.
 * Pins are drawn only once the map has raised MapReady and data has loaded, so whichever of the
 * two happens last triggers the drawing. The search row centres the map on typed coordinates or a
 * geocoded place and sets _moved, after which loads stop refitting the view. The send button
 * pushes coverage and reloads when that succeeds.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// The shared coverage map: every home the network's churches have visited as a pin, with totals
/// per church and the streets that several churches share.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class FormCanvassNetworkMap : Form
{
    /// <summary>
    /// Fills whatever space the docked header, search row, side panel, status line and bottom bar
    /// leave over.
    /// </summary>
    private readonly CanvassMapPanel _map = new CanvassMapPanel { Dock = DockStyle.Fill };
    private readonly ListView _totals = new ListView();
    private readonly ListView _shared = new ListView();
    private readonly UI.RockPillButton _refresh;
    private readonly UI.RockPillButton _send;
    private readonly Label _status = new Label();
    private readonly TextBox _search = new TextBox();
    private readonly UI.RockPillButton _go;

    /// <summary>Until the map is ready no pins are drawn.</summary>
    private bool _mapReady;

    /// <summary>Set once the user has moved the map; later loads then leave the view alone.</summary>
    private bool _moved;
    /// <summary>
    /// Blocks a second search while a geocode is pending, since both the Enter key and the Go
    /// button start one.
    /// </summary>
    private bool _searching;
    /// <summary>
    /// The last map that loaded successfully, or null until one has; a failed reload leaves it and
    /// the drawn pins unchanged.
    /// </summary>
    private CanvassNetworkMap? _data;

    public FormCanvassNetworkMap()
    {
        Name = "FormCanvassNetworkMap";
        Text = NetworkText.Get("MapTitle");
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 11f);
        BackColor = UI.RockTheme.Page;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(1360, 820);
        MinimumSize = SizeFromClientSize(new Size(980, 600));

        var header = new UI.RockHeaderBar { Dock = DockStyle.Top, Height = 48 };
        var title = new Label
        {
            Name = "LabelNetworkMapTitle",
            Text = NetworkText.Get("MapTitle"),
            Dock = DockStyle.Fill,
            ForeColor = UI.RockTheme.HeaderText,
            BackColor = UI.RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 16f),
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(16, 0, 16, 0)
        };
        header.Controls.Add(title);

        var side = new Panel
        {
            Name = "PanelNetworkSide",
            Dock = DockStyle.Right,
            Width = 520,
            Padding = new Padding(8),
            BackColor = UI.RockTheme.Page
        };
        var totalsCaption = Caption("LabelNetworkTotals", NetworkText.Get("TotalsTitle"));
        var sharedCaption = Caption("LabelNetworkShared", NetworkText.Get("SharedTitle"));

        SetupList(_totals, "ListNetworkTotals", new[]
        {
            ("ColChurch", 170), ("ColDoors", 60), ("ColGo", 50),
            ("ColListen", 60), ("ColCare", 50), ("ColGospel", 100)
        });
        SetupList(_shared, "ListNetworkSharedStreets", new[]
        {
            ("ColStreet", 200), ("ColCity", 140), ("ColChurches", 70), ("ColDoors", 60)
        });

        _totals.Dock = DockStyle.Top;
        _totals.Height = 300;
        _shared.Dock = DockStyle.Fill;
        // WinForms docks the last-added control first, so the totals caption goes on top, the
        // totals list sits under it, then the shared caption, and the shared list fills the rest.
        side.Controls.Add(_shared);
        side.Controls.Add(sharedCaption);
        side.Controls.Add(_totals);
        side.Controls.Add(totalsCaption);

        _status.Name = "LabelNetworkMapStatus";
        _status.Dock = DockStyle.Bottom;
        _status.Height = 32;
        _status.Padding = new Padding(12, 6, 12, 0);
        _status.ForeColor = UI.RockTheme.Label;
        _status.Text = NetworkText.Get("Loading");

        var bottom = new UI.RockBottomBar { Dock = DockStyle.Bottom, Height = 64 };
        _refresh = Pill("ButtonRefreshNetworkMap", NetworkText.Get("Refresh"), NetworkText.Get("RefreshTip"),
                        async (_, _) => await LoadAsync());
        _send = Pill("ButtonSendCoverageNowMap", NetworkText.Get("SendNow"), NetworkText.Get("SendNowTip"),
                     async (_, _) => await SendAsync());
        var close = Pill("ButtonCloseNetworkMap", NetworkText.Get("Close"), NetworkText.Get("CloseTip"),
                         (_, _) => Close());
        bottom.Controls.Add(_refresh);
        bottom.Controls.Add(_send);
        bottom.Controls.Add(close);
        // Close is placed from the bar's width, so the layout is recomputed whenever the bar
        // resizes.
        bottom.Resize += (_, _) => LayoutBottomBar(close);
        LayoutBottomBar(close);

        // Search row: jump the map to a place or to coordinates.
        var searchBar = new Panel
        {
            Name = "PanelNetworkMapSearch",
            Dock = DockStyle.Top,
            Height = 60,
            BackColor = UI.RockTheme.Page
        };
        var searchLabel = new Label
        {
            Name = "LabelNetworkMapSearch",
            Text = NetworkText.Get("SearchLabel"),
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
            ForeColor = UI.RockTheme.Label,
            Font = new Font("Segoe UI Semibold", 11f)
        };
        _search.Name = "TextNetworkMapSearch";
        _search.Font = new Font("Segoe UI", 12f);
        _search.MaxLength = 200;
        _search.KeyDown += async (_, e) =>
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }
            // Handling and suppressing the key stops Enter from also reaching the text box as a
            // keypress, which would beep in a single-line box.
            e.Handled = true;
            e.SuppressKeyPress = true;
            await GoToLocationAsync();
        };
        _go = Pill("ButtonGoToLocationNetworkMap", NetworkText.Get("SearchGo"), NetworkText.Get("SearchGoTip"),
                   async (_, _) => await GoToLocationAsync());
        searchBar.Controls.Add(searchLabel);
        searchBar.Controls.Add(_search);
        searchBar.Controls.Add(_go);
        searchBar.Resize += (_, _) => LayoutSearchBar(searchLabel);
        LayoutSearchBar(searchLabel);

        // The same reverse docking applies here: the header docks at the top first, the search row
        // below it, the bottom bar, then the status line above it, the side panel at the right,
        // and the map takes the remainder.
        Controls.Add(_map);
        Controls.Add(side);
        Controls.Add(_status);
        Controls.Add(bottom);
        Controls.Add(searchBar);
        Controls.Add(header);

        UI.LorleVelToolTips.SetWords(title, NetworkText.Get("MapTip"), false);
        UI.LorleVelToolTips.SetWords(_map, NetworkText.Get("MapTip"), false);
        UI.LorleVelToolTips.SetWords(totalsCaption, NetworkText.Get("TotalsTip"), false);
        UI.LorleVelToolTips.SetWords(_totals, NetworkText.Get("TotalsTip"), false);
        UI.LorleVelToolTips.SetWords(sharedCaption, NetworkText.Get("SharedTip"), false);
        UI.LorleVelToolTips.SetWords(_shared, NetworkText.Get("SharedTip"), false);
        UI.LorleVelToolTips.SetWords(_status, NetworkText.Get("StatusTip"), false);
        UI.LorleVelToolTips.SetWords(side, NetworkText.Get("TotalsTip"), false);
        UI.LorleVelToolTips.SetWords(searchBar, NetworkText.Get("SearchTip"), false);
        UI.LorleVelToolTips.SetWords(searchLabel, NetworkText.Get("SearchTip"), false);
        UI.LorleVelToolTips.SetWords(_search, NetworkText.Get("SearchTip"), false);

        // MapReady can arrive before or after LoadAsync finishes; ShowPins returns early until
        // both have happened.
        _map.MapReady += (_, _) =>
        {
            _mapReady = true;
            // Start on the default area unless the user has already moved the map.
            if (!_moved)
            {
                _map.CenterOn(34.170, -83.680, 10);
            }
            ShowPins();
        };
        // Loading waits for Shown so the window is already visible with its "Loading" status while
        // the network is read.
        Shown += async (_, _) => await LoadAsync();
    }

    /// <summary>Open it on top of <paramref name="owner"/>.</summary>
    public static void Open(Form owner)
    {
        // The form is disposed when the modal dialog returns.
        using var form = new FormCanvassNetworkMap();
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    /// <summary>Lay out the bottom-bar buttons; Close stays at the right edge.</summary>
    private void LayoutBottomBar(UI.RockPillButton close)
    {
        _refresh.Bounds = new Rectangle(16, 8, 220, 48);
        _send.Bounds = new Rectangle(248, 8, 260, 48);
        // With an 800-pixel-wide bar, Close starts at 800 - 16 - 140 = 644, leaving a 16-pixel
        // margin at the right.
        close.Bounds = new Rectangle(_refresh.Parent!.ClientSize.Width - 16 - 140, 8, 140, 48);
    }

    /// <summary>
    /// Lay out the search row: a label, the box that takes the rest of the width, then the button.
    /// Text size is measured from the row's real font — written in literal pixels it gets clipped on
    /// a screen that scales its text up.
    /// </summary>
    private void LayoutSearchBar(Label label)
    {
        // Example: a label measuring 80 px gets 88, so the box starts at 16 + 88 + 8 = 112 and
        // reaches to 12 px before the Go button. The box is never narrower than 160 and the button
        // never narrower than 200.
        var labelWidth = TextRenderer.MeasureText(label.Text, label.Font).Width + 8;
        var goWidth = Math.Max(200, TextRenderer.MeasureText(_go.Text, _go.Font).Width + 48);
        const int rowHeight = 48;

        label.Bounds = new Rectangle(16, 6, labelWidth, rowHeight);
        _go.Bounds = new Rectangle(_go.Parent!.ClientSize.Width - 16 - goWidth, 6, goWidth, rowHeight);

        var left = label.Right + 8;
        _search.Width = Math.Max(160, _go.Left - 12 - left);
        // The box is centred vertically in the row, because its height comes from its font rather
        // than from rowHeight.
        _search.Location = new Point(left, (_go.Parent!.ClientSize.Height - _search.Height) / 2);
    }

    private async Task LoadAsync()
    {
        // Refresh stays disabled until the load ends, so loads don't overlap. The finally block
        // re-enables it unless the form has closed meanwhile.
        _refresh.Enabled = false;
        _status.Text = NetworkText.Get("Loading");
        try
        {
            var (map, message) = await CanvassNetwork.ReadMapAsync();
            // The form may have been closed during the await, and its controls must not be touched
            // then.
            if (IsDisposed)
            {
                return;
            }
            // A null map means the read failed, and its message is shown in place of the counts.
            if (map == null)
            {
                _status.Text = message;
                return;
            }
            _data = map;
            FillLists(map);
            ShowPins();
            // The "Loaded" text is filled with the number of homes and then the number of
            // churches.
            _status.Text = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Loaded"), map.Homes.Count, map.Totals.Count);
        }
        finally
        {
            if (!IsDisposed)
            {
                _refresh.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Sends coverage now and, on success, reloads so the map and lists include what was just sent.
    /// </summary>
    private async Task SendAsync()
    {
        _send.Enabled = false;
        _status.Text = NetworkText.Get("Working");
        try
        {
            var outcome = await CanvassNetwork.SendAllNowAsync();
            if (IsDisposed)
            {
                return;
            }
            _status.Text = outcome.Message;
            if (outcome.Ok)
            {
                // On success the reload replaces the send message with "Loading" and then the
                // loaded counts; on failure the message stays.
                await LoadAsync();
            }
        }
        finally
        {
            if (!IsDisposed)
            {
                _send.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Both lists are cleared and refilled from the given map, with BeginUpdate and EndUpdate
    /// holding back repaints while rows are added.
    /// </summary>
    private void FillLists(CanvassNetworkMap map)
    {
        _totals.BeginUpdate();
        _totals.Items.Clear();
        foreach (var churchTotal in map.Totals)
        {
            // The user's own church is named through the "Yours" format and shown in bold.
            var name = churchTotal.Yours
                ? string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Yours"), churchTotal.Church)
                : churchTotal.Church;
            var row = new ListViewItem(name);
            row.SubItems.Add(churchTotal.Doors.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(churchTotal.Go.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(churchTotal.Listen.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(churchTotal.Care.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(churchTotal.GospelShared.ToString(CultureInfo.CurrentCulture));
            if (churchTotal.Yours)
            {
                row.Font = new Font(_totals.Font, FontStyle.Bold);
            }
            _totals.Items.Add(row);
        }
        _totals.EndUpdate();

        _shared.BeginUpdate();
        _shared.Items.Clear();
        foreach (var street in map.SharedStreets)
        {
            var row = new ListViewItem(street.Street);
            row.SubItems.Add(street.City);
            row.SubItems.Add(street.Churches.ToString(CultureInfo.CurrentCulture));
            row.SubItems.Add(street.Doors.ToString(CultureInfo.CurrentCulture));
            _shared.Items.Add(row);
        }
        _shared.EndUpdate();
    }

    private void ShowPins()
    {
        // Either precondition missing means the other event will call this again later.
        if (!_mapReady || _data == null)
        {
            return;
        }

        // One pin per located home; class 2 marks homes that several churches have visited.
        var stops = new List<CanvassStopRow>();
        // Ids run 1, 2, 3… over plotted homes only, so a skipped home takes no id.
        var stopId = 0;
        // The bounds start inverted, so the first plotted home sets all four.
        var south = 90.0;
        var north = -90.0;
        var west = 180.0;
        var east = -180.0;
        foreach (var home in _data.Homes)
        {
            // Homes without a usable location are not plotted.
            if (NetworkLocation.IsNoPlace(home.Lat, home.Lng))
            {
                continue;
            }
            stopId++;
            // Believers get an extra step so their pin shows it.
            var steps = home.Step;
            if (home.Believer)
            {
                // A home at step "go" becomes "go,believer"; one with no step becomes "believer".
                steps = steps.Length > 0 ? steps + ",believer" : "believer";
            }
            stops.Add(new CanvassStopRow
            {
                StopId = stopId,
                StreetId = 0,
                Street = home.Street,
                Address = home.Street,
                Latitude = home.Lat,
                Longitude = home.Lng,
                ClassId = home.Churches > 1 ? 2 : 1,
                OutreachSteps = steps
            });
            south = Math.Min(south, home.Lat);
            north = Math.Max(north, home.Lat);
            west = Math.Min(west, home.Lng);
            east = Math.Max(east, home.Lng);
        }

        // The legend names each class through the same rule: above 1 is "ManyChurches", otherwise
        // "OneChurch".
        _map.ShowPins(stops, 0, NetworkText.Get("MapTitle"),
                      (classId, _) => NetworkText.Get(classId > 1 ? "ManyChurches" : "OneChurch"));

        // Unless the user has moved the map, fit it around the pins, or fall back to the default area.
        if (_moved)
        {
            return;
        }
        if (stops.Count > 0)
        {
            // A span of 0.05° gives log2(360 / 0.05) ≈ 12.8, so zoom 12. A single home has span 0,
            // raised to 0.002, which gives 17.5 and so zoom 17. A 1° span gives 8, which is
            // clamped up to 9.
            var span = Math.Max(Math.Max(north - south, east - west), 0.002);
            var zoom = (int)Math.Floor(Math.Log2(360.0 / span));
            _map.CenterOn((south + north) / 2, (west + east) / 2, Math.Clamp(zoom, 9, 17));
        }
        else
        {
            // With no located homes the view falls back to the same default area and zoom used
            // when the map first becomes ready.
            _map.CenterOn(34.170, -83.680, 10);
        }
    }

    /// <summary>
    /// Centre the map on what the search box holds: coordinates go there directly, anything else is
    /// geocoded and the found place is fitted to the view, or shown close up when it has no extent.
    /// </summary>
    private async Task GoToLocationAsync()
    {
        if (_searching)
        {
            return;
        }
        // Surrounding spaces are dropped, so a query of only spaces counts as empty.
        var query = _search.Text.Trim();
        if (query.Length == 0)
        {
            _status.Text = NetworkText.Get("SearchEmpty");
            _search.Focus();
            return;
        }

        // Coordinates need no lookup.
        if (NetworkLocation.TryParseCoordinates(query, out var latitude, out var longitude))
        {
            // Marking the map as moved keeps later loads and reloads from refitting it around the
            // pins.
            _moved = true;
            _map.CenterOn(latitude, longitude, 15);
            _status.Text = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Showing"),
                                         latitude.ToString("F5", CultureInfo.InvariantCulture) + ", " + longitude.ToString("F5", CultureInfo.InvariantCulture));
            return;
        }

        _searching = true;
        _go.Enabled = false;
        _status.Text = NetworkText.Get("Searching");
        try
        {
            var (place, message) = await CanvassNetwork.GeocodeAsync(query);
            if (IsDisposed)
            {
                return;
            }
            if (place == null)
            {
                _status.Text = message;
                return;
            }

            _moved = true;
            var box = place.Box;
            // box[0] and box[1] are averaged for the latitude and box[2] and box[3] for the
            // longitude. A place spanning more than 0.0005° in either direction is fitted;
            // anything smaller is shown close up at zoom 17 on its point.
            if (box != null && (box[1] - box[0] > 0.0005 || box[3] - box[2] > 0.0005))
            {
                // A place with a real extent is fitted to the view.
                var zoom = NetworkLocation.ZoomFor(box[0], box[1], box[2], box[3], 3, 18);
                _map.CenterOn((box[0] + box[1]) / 2, (box[2] + box[3]) / 2, zoom);
            }
            else
            {
                _map.CenterOn(place.Latitude, place.Longitude, 17);
            }
            _status.Text = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Showing"), place.Label);
        }
        finally
        {
            // The guard is cleared even when the form has closed, while the button is re-enabled
            // only if it still exists.
            _searching = false;
            if (!IsDisposed)
            {
                _go.Enabled = true;
            }
        }
    }

    private static Label Caption(string name, string text) => new()
    {
        Name = name,
        Text = text,
        Dock = DockStyle.Top,
        Height = 32,
        Font = new Font("Segoe UI Semibold", 12f),
        ForeColor = UI.RockTheme.Label,
        TextAlign = ContentAlignment.MiddleLeft
    };

    /// <summary>
    /// Column titles are text keys resolved through NetworkText. Headers are not clickable, so rows
    /// keep the order the data gives them.
    /// </summary>
    private static void SetupList(ListView list, string name, (string Column, int Width)[] columns)
    {
        list.Name = name;
        list.View = View.Details;
        list.FullRowSelect = true;
        list.GridLines = true;
        list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        foreach (var (column, width) in columns)
        {
            list.Columns.Add(NetworkText.Get(column), width);
        }
    }

    /// <summary>
    /// Builds a light, centred pill button with the given click handler and tooltip.
    /// </summary>
    private static UI.RockPillButton Pill(string name, string text, string tip, EventHandler click)
    {
        var button = new UI.RockPillButton
        {
            Name = name,
            Text = text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 12f)
        };
        button.Click += click;
        UI.LorleVelToolTips.SetWords(button, tip, false);
        return button;
    }
}
