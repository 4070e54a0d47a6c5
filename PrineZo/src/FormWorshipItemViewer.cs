/*
 * Shows one service item in a sizable preview window and reports which footer action the user
 * picked. Show builds the form, places it clear of a given rectangle, shows it owned and then
 * reads back _choice, which CloseWith sets when an action button is clicked. Outside a
 * screen-check session the model waits in _pending and is loaded only after the window is shown,
 * with a heading label visible until then. The pane's pager bar is moved into the footer, and
 * PlaceButtons lays out the pager and buttons together, widening the window when they do not fit.
 * RefreshSong finds open viewers through Application.OpenForms and swaps in a changed song.
 */
namespace PrineZo;

/// <summary>
/// A large, resizable preview of one service item, with actions to view or
/// stage it, edit it, open the screen it came from, or select a song.
/// </summary>
internal sealed class FormWorshipItemViewer : Form
{
    private readonly WorshipPreviewPane _pane;
    /// <summary>
    /// Heading shown while the content loads; null when the model is shown at once in a
    /// screen-check session.
    /// </summary>
    private readonly Label? _opening;
    /// <summary>
    /// Model waiting for LoadPending; cleared as soon as it is taken so it is shown only once.
    /// </summary>
    private WorshipPreviewModel? _pending;
    /// <summary>
    /// Song id RefreshSong matches against; it follows the model's SongId after each refresh.
    /// </summary>
    private int _previewSongId;
    private readonly Panel _buttons;
    private readonly PrineZo.UI.RockPillButton _viewButton;
    private readonly PrineZo.UI.RockPillButton _editButton;
    private readonly PrineZo.UI.RockPillButton _openSermon;
    private readonly PrineZo.UI.RockPillButton _openPrayer;
    private readonly PrineZo.UI.RockPillButton _openAnnouncements;
    private readonly PrineZo.UI.RockPillButton _songButton;
    /// <summary>
    /// Guard against re-entry: setting bounds, panel height or ClientSize can raise Resize, and
    /// OnResize calls PlaceButtons again.
    /// </summary>
    private bool _placing;
    /// <summary>
    /// Keeps its default value when the window is closed without clicking any action button.
    /// </summary>
    private WorshipViewerChoice _choice;

    /// <summary>Builds the viewer; <see cref="Show"/> presents it.</summary>
    private FormWorshipItemViewer(
        string title,
        WorshipPreviewModel model)
    {
        Text = title;
        Name = "FormWorshipItemViewer";
        Font = new Font("Segoe UI", 11f);
        BackColor = Color.White;
        ForeColor = Color.Black;
        FormBorderStyle = FormBorderStyle.Sizable;
        ShowInTaskbar = true;
        MinimizeBox = false;
        ClientSize = new Size(880, 560);
        MinimumSize = new Size(720, 440);
        StartPosition = FormStartPosition.Manual;
        _pane = new WorshipPreviewPane { Dock = DockStyle.Fill };
        _previewSongId = model.SongId;
        // In a screen-check session the content is shown synchronously; otherwise loading waits
        // for Shown so the window appears first.
        if (ScreenCheckSession.IsActive)
        {
            _opening = null;
            _pane.ShowModel(model);
        }
        else
        {
            _pending = model;
            _opening = new Label
            {
                Name = "LabelPreviewOpening",
                Dock = DockStyle.Top,
                Height = 40,
                Text = Strings.Get("Worship_PreviewOpening"),
                Font = new Font("Segoe UI Semibold", 12f),
                ForeColor = Color.Black,
                BackColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 0, 12, 0)
            };
            Shown += LoadAfterShown;
        }

        _buttons = new Panel { Name = "PanelViewerButtons", Dock = DockStyle.Bottom, Height = 64, BackColor = Color.White };
        _viewButton = new PrineZo.UI.RockPillButton { Name = "ButtonViewerView", Text = Strings.Get("Worship_ViewerView"), ForeColor = Color.White, CenterText = true, AutoSize = false, Font = new Font("Segoe UI Semibold", 11f), Size = new Size(140, 40) };
        PaintView(_viewButton);
        // Visibility, caption and tooltip of the view button all come from the model; see
        // ApplyViewButton.
        ApplyViewButton(model);
        _viewButton.Click += (_, _) => CloseWith(WorshipViewerChoice.View);
        _editButton = new PrineZo.UI.RockPillButton { Name = "ButtonViewerEdit", Text = Strings.Get("Worship_ViewerEdit"), ForeColor = Color.White, CenterText = true, AutoSize = false, Font = new Font("Segoe UI Semibold", 11f), Size = new Size(140, 40) };
        PaintEdit(_editButton);
        PrineZo.UI.LorleVelToolTips.Set(_editButton, "Worship_ViewerEdit_ToolTip");
        _editButton.Click += (_, _) => CloseWith(WorshipViewerChoice.Edit);
        // Only the button whose OpenScreen matches the model is visible, and all three close with
        // the same OpenForm choice.
        _openSermon = OpenFormButton("ButtonViewerOpenSermon", "Worship_OpenSermon", "Worship_ButtonOpenSermon_ToolTip", model.OpenScreen == "SermonNotes");
        _openPrayer = OpenFormButton("ButtonViewerOpenPrayer", "Worship_OpenPrayer", "Worship_ButtonOpenPrayer_ToolTip", model.OpenScreen == "PrayerRequests");
        _openAnnouncements = OpenFormButton("ButtonViewerOpenAnnouncements", "Worship_OpenAnnouncements", "Worship_ButtonOpenAnnouncements_ToolTip", model.OpenScreen == "Announcements");
        _songButton = new PrineZo.UI.RockPillButton { Name = "ButtonViewerSongSelect", Text = Strings.Get("Worship_ViewerSongSelect"), ForeColor = Color.White, CenterText = true, AutoSize = false, Font = new Font("Segoe UI Semibold", 11f), Size = new Size(160, 40), Visible = model.Kind == "song" };
        PaintView(_songButton);
        PrineZo.UI.LorleVelToolTips.Set(_songButton, "Worship_ViewerSongSelect_ToolTip");
        _songButton.Click += (_, _) => CloseWith(WorshipViewerChoice.SongSelect);

        // The pager leaves the pane and joins the footer so pager and actions share one panel;
        // docking is turned off because ApplyChrome sets its bounds directly.
        _pane.Controls.Remove(_pane.PageBar);
        _pane.PageBar.Dock = DockStyle.None;
        _pane.PageBar.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        _buttons.Controls.Add(_pane.PageBar);
        _buttons.Controls.Add(_viewButton);
        _buttons.Controls.Add(_editButton);
        _buttons.Controls.Add(_openSermon);
        _buttons.Controls.Add(_openPrayer);
        _buttons.Controls.Add(_openAnnouncements);
        _buttons.Controls.Add(_songButton);
        Controls.Add(_pane);
        // Added after the fill pane so docking reserves the bottom strip before the pane takes the
        // remaining space.
        Controls.Add(_buttons);
        if (_opening is not null)
        {
            Controls.Add(_opening);
            // Brought to the front so it is drawn over the pane while the content is still
            // loading.
            _opening.BringToFront();
        }
        // The pager appears or disappears as models change, and the footer height and button rows
        // depend on it.
        _pane.PageBar.VisibleChanged += (_, _) => PlaceButtons();
        PlaceButtons();
    }

    /// <summary>Loads the pending preview once the window is on screen.</summary>
    private void LoadAfterShown(object? sender, EventArgs e)
    {
        // Unsubscribed first so the load runs once even if Shown is raised again.
        Shown -= LoadAfterShown;
        // BeginInvoke needs a live handle, so without one the load runs directly.
        if (!IsHandleCreated || IsDisposed)
        {
            LoadPending();
            return;
        }
        try
        {
            // Queued rather than run inline so the Shown handling finishes and the window paints
            // before possibly slow content loads.
            BeginInvoke(new Action(LoadPending));
        }
        catch (InvalidOperationException)
        {
            // BeginInvoke throws this when the handle is no longer usable; loading directly is the
            // fallback.
            LoadPending();
        }
    }

    private void LoadPending()
    {
        // Falls back to an empty model if nothing is pending, so ShowModel always gets a non-null
        // value.
        WorshipPreviewModel model = _pending ?? new WorshipPreviewModel();
        _pending = null;
        SimpleFileLogger.LogInfo("Worship preview content enter mode " + (model.Mode ?? string.Empty) + " kind " + (model.Kind ?? string.Empty) + " path " + (model.Path ?? string.Empty));
        // A failing load is logged rather than rethrown, leaving the window open; the finally
        // block hides the heading whether or not the load succeeded.
        try
        {
            _pane.ShowModel(model);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Worship preview content failed.", ex);
        }
        finally
        {
            if (_opening is not null && !_opening.IsDisposed)
                _opening.Visible = false;
            SimpleFileLogger.LogInfo("Worship preview content leave mode " + (model.Mode ?? string.Empty));
        }
    }

    /// <summary>Live-test host for the countdown preview.</summary>
    internal static Form OpenCountdownVideoForScreenCheck()
    {
        return new FormWorshipItemViewer("Countdown to start of Service", CountdownVideoSample());
    }

    /// <summary>Opens a song viewer for live screen review.</summary>
    internal static Form OpenForScreenCheck()
    {
        WorshipPreviewModel model = WorshipSongContent.Describe("Open Up The Heavens", "6304702", string.Empty, string.Empty, string.Empty, _ => false, 1, null, null);
        return new FormWorshipItemViewer("Open Up The Heavens", model);
    }

    /// <summary>The countdown preview using the shipped video.</summary>
    private static WorshipPreviewModel CountdownVideoSample()
    {
        return new WorshipPreviewModel
        {
            Mode = "countdown",
            Kind = "countdown",
            Title = "Countdown to start of Service",
            Message = "Service begins soon",
            Path = "countdown-background.mp4",
            Seconds = 300
        };
    }

    /// <summary>Opens an Announcements Deck viewer for review and live testing.</summary>
    internal static Form OpenAnnouncementsForScreenCheck()
    {
        return OpenDeckSample("Announcements", "Announcements", "announcements");
    }

    /// <summary>Opens a Sermon Notes Deck viewer for review and live testing.</summary>
    internal static Form OpenSermonForScreenCheck()
    {
        return OpenDeckSample("Sermon Notes", "SermonNotes", "speaker");
    }

    /// <summary>Opens a Prayer Requests Deck viewer for review and live testing.</summary>
    internal static Form OpenPrayerForScreenCheck()
    {
        return OpenDeckSample("Prayer Requests", "PrayerRequests", "prayer");
    }

    /// <summary>Presents the viewer clear of the given area and reports what the user chose.</summary>
    public static WorshipViewerChoice Show(Form? owner, Rectangle keepClear, string title, WorshipPreviewModel model, ContextMenuStrip? menu)
    {
        using FormWorshipItemViewer viewer = new(title, model);
        // The same menu is set on the form and on the pane, so a right click over the preview area
        // also opens it.
        if (menu is not null)
        {
            viewer.ContextMenuStrip = menu;
            viewer._pane.ContextMenuStrip = menu;
        }
        // Order matters: the window is prepared, placed clear of keepClear, then kept on screen
        // relative to the owner, and only then shown.
        WorshipPreviewWindow.Prepare(viewer);
        WorshipPopupPlace.Place(viewer, keepClear);
        WorshipPreviewWindow.KeepVisible(viewer, owner);
        OwnedDialog.ShowForOwner(owner, viewer);
        return viewer._choice;
    }

    /// <summary>
    /// Switches every open viewer that shows the given song to the new model.
    /// </summary>
    internal static void RefreshSong(int songId, WorshipPreviewModel model)
    {
        // Ids of zero or below are not treated as songs, so nothing is refreshed.
        if (songId <= 0)
            return;
        foreach (Form form in Application.OpenForms)
        {
            if (form is not FormWorshipItemViewer viewer || viewer.IsDisposed || viewer._previewSongId != songId)
                continue;
            // The stored id moves to the new model's id so later refreshes find it; for example a
            // viewer tracking 5 refreshed with a model whose SongId is 8 then matches 8.
            viewer._previewSongId = model.SongId;
            // An empty title keeps the existing window caption.
            if (model.Title.Length > 0)
                viewer.Text = model.Title;
            viewer._pane.ShowModel(model);
            viewer._songButton.Visible = model.Kind == "song";
            viewer.ApplyViewButton(model);
            viewer.PlaceButtons();
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        PlaceButtons();
    }

    /// <summary>Final pass after the window has its real size — the footer labels are not
    /// measurable until the form exists.</summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        PlaceButtons();
    }

    /// <summary>A deck viewer with nothing generated yet, for screen checks.</summary>
    private static Form OpenDeckSample(string title, string screen, string kind)
    {
        WorshipPreviewModel model = new()
        {
            Mode = "notgenerated",
            Title = title,
            Kind = kind,
            OpenScreen = screen,
            Message = Strings.Get("Worship_NothingGenerated")
        };
        FormWorshipItemViewer viewer = new(title, model);
        viewer._pane.ShowSamplePager(22);
        return viewer;
    }

    private void ApplyViewButton(WorshipPreviewModel model)
    {
        // Mode 0 hides the button; mode 2 captions it as an open action with the view tooltip; any
        // other value shows the view caption with the stage tooltip.
        int mode = WorshipViewerAction.Choice(model);
        bool openLink = mode == 2;
        _viewButton.Visible = mode != 0;
        _viewButton.Text = Strings.Get(openLink ? "Worship_ViewerOpen" : "Worship_ViewerView");
        if (openLink)
            PrineZo.UI.LorleVelToolTips.Set(_viewButton, "Worship_ViewerView_ToolTip");
        else
            PrineZo.UI.LorleVelToolTips.Set(_viewButton, "Worship_ViewerStage_ToolTip");
    }

    private void CloseWith(WorshipViewerChoice choice)
    {
        // Set before Close so Show can return it after the modal loop ends.
        _choice = choice;
        DialogResult = DialogResult.OK;
        // Web view children are detached before the form closes.
        WebView2Release.DetachChildren(this);
        Close();
    }

    private void PlaceButtons()
    {
        // The null checks cover Resize raised by the ClientSize assignment in the constructor,
        // before the footer and buttons exist.
        if (_placing || _buttons is null || _viewButton is null)
            return;
        _placing = true;
        try
        {
            // Laid out at the current width; if WidenToFit then grows the window, a second pass
            // lays everything out again at the new width.
            ApplyChrome();
            if (WidenToFit())
                ApplyChrome();
        }
        finally
        {
            _placing = false;
        }
    }

    /// <summary>Places the pager and buttons for the CURRENT width.</summary>
    private void ApplyChrome()
    {
        // Kept at least 1 so a minimized or not yet laid out panel still gives the layout a
        // positive width.
        int w = Math.Max(1, _buttons.ClientSize.Width);
        // Row height is 40 or font height plus 20, whichever is larger: a font height of 20 gives
        // 40, and 25 gives 45.
        int row = Math.Max(40, _viewButton.Font.Height + 20);
        bool pager = _pane.PageBar.Visible;
        // Top of the action row: a 12 pixel margin with no pager, or the pager row plus 12 (a 36
        // pixel pager row gives 48).
        int at = 12;
        if (pager)
        {
            int pagerRow = _pane.LayoutPager(w);
            _pane.PageBar.SetBounds(0, 0, w, pagerRow);
            at = pagerRow + 12;
        }
        else
            _pane.PageBar.SetBounds(0, 0, w, 0);

        List<PrineZo.UI.RockPillButton> actions = VisibleActions();
        int[] widths = new int[actions.Count];
        for (int i = 0; i < actions.Count; i++)
            widths[i] = WorshipViewerChromeLayout.ButtonWidth(actions[i].Font, actions[i].Text);
        // One rectangle comes back per width, in the same order as actions, so index i places
        // button i.
        Rectangle[] places = WorshipViewerChromeLayout.Actions(w, widths, row, at);
        for (int i = 0; i < actions.Count; i++)
        {
            PrineZo.UI.RockPillButton button = actions[i];
            button.Dock = DockStyle.None;
            button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            button.AutoSize = false;
            button.SetBounds(places[i].X, places[i].Y, places[i].Width, places[i].Height);
        }
        // The footer grows or shrinks to hold the pager row and the action row.
        _buttons.Height = WorshipViewerChromeLayout.PanelHeight(at, row);
    }

    /// <summary>
    /// Keeps the pager and the action row on one footer: when the window is
    /// narrower than what the two need together, the window grows to fit rather
    /// than letting the items overlap. The user can still drag it wider.
    /// </summary>
    private bool WidenToFit()
    {
        // Before the handle exists the sizes are not final, so the window is not widened yet.
        if (!IsHandleCreated)
            return false;
        int needed = ActionNeeded();
        if (_pane.PageBar.Visible)
            needed = Math.Max(needed, _pane.PagerNeededWidth());
        // Frame is the border width around the client area; for example a window 916 wide with a
        // 900 client area gives 16, so needing 900 gives a minimum of 916.
        int frame = Math.Max(0, Width - ClientSize.Width);
        int fits = needed + frame;
        // The minimum width is only raised, never lowered, and its height stays at least 440.
        if (MinimumSize.Width < fits)
            MinimumSize = new Size(fits, Math.Max(440, MinimumSize.Height));
        // Returns true only when the client width actually changed, which tells PlaceButtons to
        // lay out again.
        if (ClientSize.Width >= needed)
            return false;
        ClientSize = new Size(needed, ClientSize.Height);
        return true;
    }

    /// <summary>The width the action row needs, so the window never grows around it
    /// with wide buttons drawn off to one side.</summary>
    private int ActionNeeded()
    {
        List<PrineZo.UI.RockPillButton> actions = VisibleActions();
        int[] widths = new int[actions.Count];
        for (int i = 0; i < actions.Count; i++)
            widths[i] = WorshipViewerChromeLayout.ButtonWidth(actions[i].Font, actions[i].Text);
        return WorshipViewerChromeLayout.Needed(widths);
    }

    private List<PrineZo.UI.RockPillButton> VisibleActions()
    {
        List<PrineZo.UI.RockPillButton> visible = new();
        foreach (PrineZo.UI.RockPillButton button in new[] { _viewButton, _editButton, _openSermon, _openPrayer, _openAnnouncements, _songButton })
        {
            // The order in this array is the order of the widths and places arrays in ApplyChrome.
            if (button is not null && button.Visible)
                visible.Add(button);
        }
        return visible;
    }

    /// <summary>
    /// Shared builder for the three buttons that reopen a source screen, so they match in look,
    /// size and choice.
    /// </summary>
    private PrineZo.UI.RockPillButton OpenFormButton(string name, string textKey, string tipKey, bool visible)
    {
        PrineZo.UI.RockPillButton button = new()
        {
            Name = name,
            Text = Strings.Get(textKey),
            ForeColor = Color.White,
            CenterText = true,
            AutoSize = false,
            Font = new Font("Segoe UI Semibold", 11f),
            Size = new Size(220, 40),
            Visible = visible
        };
        PaintView(button);
        PrineZo.UI.LorleVelToolTips.Set(button, tipKey);
        button.Click += (_, _) => CloseWith(WorshipViewerChoice.OpenForm);
        return button;
    }

    /// <summary>Paints a button neutral blue.</summary>
    private static void PaintView(PrineZo.UI.RockPillButton button)
    {
        // Flags are cleared so the chrome face colour alone sets the button's look.
        button.IsPrimary = false;
        button.IsLight = false;
        button.IsDanger = false;
        button.ForeColor = Color.White;
        button.SetChromeFace(WorshipViewerChromeLayout.ViewBlue);
    }

    /// <summary>
    /// Same as PaintView but with the navy face that marks the edit action.
    /// </summary>
    private static void PaintEdit(PrineZo.UI.RockPillButton button)
    {
        button.IsPrimary = false;
        button.IsLight = false;
        button.IsDanger = false;
        button.ForeColor = Color.White;
        button.SetChromeFace(WorshipViewerChromeLayout.EditNavy);
    }
}
