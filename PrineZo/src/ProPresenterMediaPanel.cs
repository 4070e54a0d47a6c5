/*
 * Shows ProPresenter's media playlists in a drop-down and the chosen playlist's items in a list,
 * and lets a left-button drag from the list start a copy drag that carries the item and its
 * playlist. Connect fetches the playlists on a worker thread, fills the drop-down and selects the
 * first entry, and that selection change runs LoadItemsAsync to fetch the playlist's items the
 * same way. Both fetches and ShowSample raise a shared generation counter, so a reply that arrives
 * after a newer request is dropped. ShowStatus writes every message and adds a note while the live
 * service feeds run.
 */
namespace PrineZo;

/// <summary>
/// ProPresenter's media playlists beside the worship order or the Media Library: pick a
/// playlist, then drag one of its items onto the order so the line carries its cue.
/// </summary>
public sealed class ProPresenterMediaPanel : UserControl
{
    private readonly Label LabelTitle;
    private readonly Button ButtonBack;
    private readonly ComboBox ComboPlaylists;
    private readonly ListBox ListItems;
    private readonly Label LabelStatus;
    /// <summary>
    /// Empty until Connect runs, and ShowSample empties it again; LoadItemsAsync does nothing while
    /// it is empty.
    /// </summary>
    private string _host = string.Empty;
    private int _port;
    /// <summary>
    /// Raised by each request and by ShowSample; a request keeps the value it took and drops its
    /// reply when the field has moved on. For example, Connect takes 5, a second Connect takes 6,
    /// and the first reply, arriving late, is ignored.
    /// </summary>
    private int _generation;
    /// <summary>
    /// The point where the left button went down in the list; MouseMove measures the drag distance
    /// from here.
    /// </summary>
    private Point _press;
    /// <summary>
    /// True from a left press until MouseUp or until a drag starts, so one press starts at most one
    /// drag.
    /// </summary>
    private bool _pressed;

    public ProPresenterMediaPanel()
    {
        Name = "ProPresenterMediaPanel";
        BackColor = Color.White;
        Font = new Font("Segoe UI", 11F);

        LabelTitle = new Label { Name = "LabelProMediaTitle", Text = "ProPresenter media", AutoSize = false, Font = new Font("Segoe UI Semibold", 13F), TextAlign = ContentAlignment.MiddleLeft };
        ButtonBack = new Button { Name = "ButtonProMediaBack", Text = "Back", Visible = false, Size = new Size(96, 32) };
        ButtonBack.Click += (_, _) => BackRequested?.Invoke(this, EventArgs.Empty);
        ComboPlaylists = new ComboBox { Name = "ComboProMediaPlaylists", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(ProPresenterMediaPlaylist.Name) };
        // Every selection change, including the ones Connect and ShowSample make by setting
        // SelectedIndex, starts a load of that playlist's items.
        ComboPlaylists.SelectedIndexChanged += async (_, _) => await LoadItemsAsync().ConfigureAwait(true);
        ListItems = new ListBox { Name = "ListProMediaItems", IntegralHeight = false, DisplayMember = nameof(ProPresenterMediaItem.Name) };
        ListItems.MouseDown += (_, e) => { _pressed = e.Button == MouseButtons.Left; _press = e.Location; };
        ListItems.MouseUp += (_, _) => _pressed = false;
        ListItems.MouseMove += ListItems_MouseMove;
        LabelStatus = new Label { Name = "LabelProMediaStatus", AutoSize = false, ForeColor = Color.FromArgb(71, 85, 105), TextAlign = ContentAlignment.TopLeft };

        Controls.AddRange(new Control[] { LabelTitle, ButtonBack, ComboPlaylists, ListItems, LabelStatus });
        // Fit runs here before the panel has its real size; its 120-pixel floors keep every
        // computed size positive.
        Fit();
    }

    /// <summary>Raised by the Back button (shown only where the panel covers another card).</summary>
    public event EventHandler? BackRequested;

    /// <summary>Answers whether ProPresenter is running the live service feeds right now.</summary>
    public Func<bool>? LiveService { get; set; }

    public void ShowBackButton()
    {
        ButtonBack.Visible = true;
        Fit();
    }

    /// <summary>Lays the panel out for its current size.</summary>
    public void Fit()
    {
        // Sizes below 120 count as 120, so widths and heights stay positive while the panel is
        // tiny or not yet laid out.
        int width = Math.Max(120, ClientSize.Width);
        int height = Math.Max(120, ClientSize.Height);
        const int pad = 8;
        int top = pad;
        if (ButtonBack.Visible)
        {
            ButtonBack.Location = new Point(width - pad - ButtonBack.Width, top);
        }
        // While the Back button shows, the title shares the top row with it and loses the button's
        // width plus one gap.
        LabelTitle.SetBounds(pad, top, width - pad * 2 - (ButtonBack.Visible ? ButtonBack.Width + pad : 0), 32);
        top += 40;
        ComboPlaylists.SetBounds(pad, top, width - pad * 2, 32);
        top += ComboPlaylists.Height + pad;
        int statusHeight = 48;
        // The list takes the height left after the status band and two gaps, but never less than
        // 40. With a 300-pixel-high panel and a 32-pixel drop-down, top is 88 and the list gets
        // 300 - 88 - 48 - 16 = 148.
        ListItems.SetBounds(pad, top, width - pad * 2, Math.Max(40, height - top - statusHeight - pad * 2));
        LabelStatus.SetBounds(pad, ListItems.Bottom + pad, width - pad * 2, statusHeight);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        Fit();
    }

    /// <summary>Reads ProPresenter's media playlists from <paramref name="host"/>:<paramref name="port"/>.</summary>
    public async void Connect(string host, int port)
    {
        // A null host is stored as empty, which LoadItemsAsync treats as "no ProPresenter".
        _host = host ?? string.Empty;
        _port = port;
        // Taking a new generation here makes any earlier Connect or items load that is still
        // running discard its reply.
        int generation = ++_generation;
        ShowStatus("Reading ProPresenter media…");
        try
        {
            // The request runs on a thread-pool thread with its own client, disposed when the call
            // ends. ConfigureAwait(true) brings the rest of the method back to the UI thread,
            // where it touches controls.
            string json = await Task.Run(async () =>
            {
                using var client = new ProPresenterClient(_host, _port, null, default);
                return await client.GetAsync("/v1/media/playlists", CancellationToken.None).ConfigureAwait(false);
            }).ConfigureAwait(true);
            // A disposed panel or a newer request makes this reply stale, so nothing on screen
            // changes.
            if (IsDisposed || generation != _generation) return;
            var playlists = ProPresenterMediaJson.Playlists(json ?? string.Empty);
            ComboPlaylists.Items.Clear();
            ListItems.Items.Clear();
            foreach (var playlist in playlists) ComboPlaylists.Items.Add(playlist);
            if (playlists.Count == 0)
            {
                ShowStatus("ProPresenter has no media playlists.");
                return;
            }
            ShowStatus(string.Empty);
            // Selecting the first playlist raises SelectedIndexChanged, which loads that
            // playlist's items.
            ComboPlaylists.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("ProPresenter media playlists could not be read.", ex);
            // The failure is logged; the status line changes only while the panel still exists.
            if (!IsDisposed) ShowStatus("ProPresenter did not answer.");
        }
    }

    /// <summary>Fills the panel with sample playlists and items, without ProPresenter.</summary>
    public void ShowSample()
    {
        // Raising the generation makes replies from any request still running be ignored.
        _generation++;
        // With the host empty, the selection change below makes LoadItemsAsync return at once, so
        // the sample items added afterwards are not cleared.
        _host = string.Empty;
        ComboPlaylists.Items.Clear();
        ComboPlaylists.Items.Add(new ProPresenterMediaPlaylist { Id = "sample-1", Name = "Sunday backgrounds" });
        ComboPlaylists.Items.Add(new ProPresenterMediaPlaylist { Id = "sample-2", Name = "Countdowns" });
        ComboPlaylists.SelectedIndex = 0;
        ListItems.Items.Clear();
        ListItems.Items.Add(new ProPresenterMediaItem { Id = "item-1", Name = "Blue motion loop", Kind = "video", DurationSeconds = 30 });
        ListItems.Items.Add(new ProPresenterMediaItem { Id = "item-2", Name = "Welcome still", Kind = "image" });
        ShowStatus(string.Empty);
    }

    private async Task LoadItemsAsync()
    {
        // Nothing loads without a selected playlist or a host, which keeps sample mode offline.
        if (ComboPlaylists.SelectedItem is not ProPresenterMediaPlaylist playlist || _host.Length == 0) return;
        // This supersedes any playlist or items request still running.
        int generation = ++_generation;
        // The old items go at once, so the list stays empty while the request runs.
        ListItems.Items.Clear();
        try
        {
            string json = await Task.Run(async () =>
            {
                using var client = new ProPresenterClient(_host, _port, null, default);
                // The playlist id is escaped so it forms one path segment of the request.
                return await client.GetAsync("/v1/media/playlist/" + Uri.EscapeDataString(playlist.Id), CancellationToken.None).ConfigureAwait(false);
            }).ConfigureAwait(true);
            if (IsDisposed || generation != _generation) return;
            foreach (var item in ProPresenterMediaJson.Items(json ?? string.Empty)) ListItems.Items.Add(item);
            // An empty reply gets its own message; otherwise any earlier message is cleared.
            ShowStatus(ListItems.Items.Count == 0 ? "This playlist is empty." : string.Empty);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("ProPresenter media items could not be read.", ex);
            if (!IsDisposed) ShowStatus("ProPresenter did not answer.");
        }
    }

    private void ListItems_MouseMove(object? sender, MouseEventArgs e)
    {
        // Only a movement after a left press in the list counts.
        if (!_pressed || e.Button != MouseButtons.Left) return;
        Size drag = SystemInformation.DragSize;
        // The pointer must first leave the system drag rectangle around the press point. With a 4
        // by 4 drag size, a move from (10,10) to (13,12) is ignored, while a move to (14,10)
        // starts the drag.
        if (Math.Abs(e.X - _press.X) < drag.Width && Math.Abs(e.Y - _press.Y) < drag.Height) return;
        _pressed = false;
        // The dragged item is the one under the press point, not the one under the pointer now; a
        // press on empty space drags nothing.
        int index = ListItems.IndexFromPoint(_press);
        if (index < 0 || ListItems.Items[index] is not ProPresenterMediaItem item) return;
        // Without a selected playlist, the payload carries empty playlist fields.
        var playlist = ComboPlaylists.SelectedItem as ProPresenterMediaPlaylist;
        var payload = new ProPresenterMediaDrag
        {
            Name = item.Name,
            ItemId = item.Id,
            PlaylistId = playlist?.Id ?? string.Empty,
            PlaylistName = playlist?.Name ?? string.Empty,
        };
        var data = new DataObject();
        // The payload is stored under both the named format and its type, so a drop target can
        // fetch it either way.
        data.SetData(ProPresenterMediaDrag.Format, payload);
        data.SetData(typeof(ProPresenterMediaDrag), payload);
        ListItems.DoDragDrop(data, DragDropEffects.Copy);
    }

    private void ShowStatus(string text)
    {
        bool live = false;
        // A failing LiveService callback is logged and treated as not live; a missing callback
        // also means not live.
        try { live = LiveService?.Invoke() ?? false; }
        catch (Exception ex) { SimpleFileLogger.LogError("Could not read the during-service switches.", ex); }
        // While the service feeds run, a dropped item only adds its cue; the feeds trigger it.
        string note = live ? "The service feeds are on: dropped items play when their line comes up." : string.Empty;
        // Empty lines are dropped before joining. The label shows the message, the note, both on
        // two lines, or nothing.
        LabelStatus.Text = string.Join("\n", new[] { text, note }.Where(line => !string.IsNullOrEmpty(line)));
    }
}
