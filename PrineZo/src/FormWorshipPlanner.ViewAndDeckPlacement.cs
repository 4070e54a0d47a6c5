/*
 * Drives which planner page is on screen and lays out the deck cards and the planning bar. It also
 * keeps the presentation-software picker in step with the saved choice and turns add, quick-add,
 * drag-in and reorder requests into changes to the plan's item list. Page state lives in _view
 * plus the More panel's visibility: ShowView, ToggleMore and ModeChosen change it, and PaintMode
 * reads it back into the mode strip. Each change to _items follows one order: RememberList first,
 * then the list edit, then BindGrid, then PersistStructure with an on-air index moved to match.
 * PlaceDecks rebuilds the deck column from _items each time it runs and reuses the same viewport
 * controls.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public partial class FormWorshipPlanner : Form
{
    // The caption for the presentation software picked.
    private static string PresentationCaption(string code)
    {
        // Codes are compared exactly, so a code in another letter case, or any unknown code, falls
        // through to the None caption.
        if (code == "FreeShow") return Strings.Get("LiveStream_PresentationFreeShow");
        if (code == "ProPresenter") return Strings.Get("LiveStream_PresentationProPresenter");
        if (code == "OpenLP") return Strings.Get("LiveStream_PresentationOpenLp");
        if (code == "EasyWorship") return Strings.Get("LiveStream_PresentationEasyWorship");
        if (code == "LorleVel") return Strings.Get("LiveStream_PresentationLorleVel");
        return Strings.Get("LiveStream_PresentationNone");
    }

    private void ShowSavedPresentation()
    {
        string code = "None";
        // If reading the choice throws, the failure is only logged and the None row is looked up
        // instead.
        try { code = PresentationSoftware.Current; }
        catch (Exception exception) { SimpleFileLogger.LogError("Could not read the presentation software choice.", exception); }
        // While this flag is set, PresentationPicked returns at once, so moving the selection here
        // does not save the same choice back.
        _fillingPresentation = true;
        // The row's code must match exactly. The flag is cleared on both the found and the
        // not-found path, and when no row matches, the current selection is left as it is.
        for (int i = 0; i < _presentation.Items.Count; i++) if (_presentation.Items[i] is PresentationRow row && string.Equals(row.Code, code, StringComparison.Ordinal)) { _presentation.SelectedIndex = i; _fillingPresentation = false; return; }
        _fillingPresentation = false;
    }

    private void PresentationPicked(object? sender, EventArgs e)
    {
        // A pick is ignored while the list is being filled, in sample mode, while loading, or when
        // the selected item is not a PresentationRow.
        if (_fillingPresentation || _sample || _loading || _presentation.SelectedItem is not PresentationRow row) return;
        try { PresentationSoftware.Remember(row.Code); }
        catch (Exception exception) { SimpleFileLogger.LogError("Could not save the presentation software choice.", exception); }
        // After the choice is saved, the Pro button is refreshed, and the shell is re-arranged
        // only in fitted-window mode.
        ShowProButton();
        if (_fittedWindow) ArrangeShell();
    }

    private void OnPresentationChanged(object? sender, EventArgs e)
    {
        // A disposed form unhooks itself from PresentationSoftware.Changed and does nothing else.
        if (IsDisposed) { PresentationSoftware.Changed -= OnPresentationChanged; return; }
        // When raised off the UI thread, the call is queued with BeginInvoke and runs these same
        // steps again on the UI thread.
        if (InvokeRequired) { BeginInvoke(() => OnPresentationChanged(sender, e)); return; }
        ShowSavedPresentation();
        ShowProButton();
        if (_fittedWindow) ArrangeShell();
    }
    private void ShowView(string view)
    {
        // Song Select opens its own screen and leaves _view and every panel as they were.
        if (string.Equals(view, "songselect", StringComparison.Ordinal)) { OpenSongSelectScreen(this); return; }
        bool more = string.Equals(view, "more", StringComparison.Ordinal);
        // The More panel sits over the page without taking the view away, so leaving it puts the page back.
        if (!more) _view = view; else if (string.Equals(_view, "more", StringComparison.Ordinal)) _view = "order";
        // Add has no page of its own: it shows the order page and records order as the current
        // view.
        if (string.Equals(view, "add", StringComparison.Ordinal)) { view = "order"; _view = "order"; }
        bool week = !more && view == "week";
        bool media = !more && view == "media";
        // The order list stays visible for every view except More and week, so it is also shown
        // under Media. The deck area shows only for the order-like views, and the palette is
        // always hidden here.
        _more.Visible = more;
        _order.Visible = !more && !week;
        _palette.Visible = false;
        _decks.Visible = !media && !week && !more;
        _proMedia.Visible = media;
        _week.Visible = week;
        if (more) _more.BringToFront();
        PaintMode();
        // The Media button stays pressed while Media is shown.
        if (_tabMedia != null) _tabMedia.IsPrimary = media;
        if (media) _proMedia.BringToFront();
        if (_fittedWindow) ArrangeShell();
        else if (_decks != null && _decks.Visible) { PlaceDecks(); _decks.BringToFront(); }
        // In either branch, the decks are raised to the front again once layout is done.
        if (_decks != null && _decks.Visible && !media && !week && !more) _decks.BringToFront();
        if (week) FillWeek();
    }
    private void ToggleMore()
    {
        // Hiding the panel hands back to ShowView with the remembered view, which restores that
        // page's panels.
        bool show = !_more.Visible;
        _more.Visible = show;
        if (!show) { ShowView(_view); return; }
        _order.Visible = false;
        _decks.Visible = false;
        _palette.Visible = false;
        _week.Visible = false;
        _proMedia.Visible = false;
        _more.BringToFront();
        PaintMode();
        // The flag is set around the call and checked first, so a nested ToggleMore during
        // ArrangeShell does not arrange again. The finally clears it even when ArrangeShell
        // throws.
        if (_fittedWindow && !_arrangingShell) { _arrangingShell = true; try { ArrangeShell(); } finally { _arrangingShell = false; } }
    }

    private void PaintMode()
    {
        if (_modes == null) return;
        bool more = _more != null && _more.Visible;
        // Only three keys are painted: an open More panel wins, then week, and every other view,
        // Media included, lights the order mode.
        _modes.SelectedKey = more ? "more" : _view == "week" ? "week" : "order";
    }

    private void ModeChosen(string key)
    {
        // While _holdOrderTab is set, every mode choice shows the order page instead of the key
        // asked for.
        if (_holdOrderTab) { ShowView("order"); return; }
        // Choosing More only opens the panel; when it is already open, the choice does nothing.
        if (key == "more") { if (_more == null || !_more.Visible) ToggleMore(); return; }
        ShowView(key);
    }
    private void ChooseType(string kind)
    {
        _addKind = WorshipItemKinds.Normalize(kind);
        bool video = _addKind == "video";
        ShowVideoAdd(video);
        PlaceAddPalette();
        // A kind with no entry in _types clears all three type boxes rather than leaving the last
        // kind's text in them.
        var type = _types.FirstOrDefault(item => item.Kind == _addKind);
        _typeDetail.Text = type == null ? string.Empty : type.Detail;
        _typeName.Text = type == null ? string.Empty : type.Name;
        _typeEdit.Text = type == null ? string.Empty : type.Detail;
        SetAddCaption(_editingRow);
    }

    /// <summary>
    /// Kinds not listed here, such as header or powerpoint, get the generic Worship_AddThis caption
    /// key.
    /// </summary>
    private static string AddButtonKey(string kind) => kind switch
    {
        "song" => "Worship_AddSong",
        "scripture" => "Worship_AddScripture",
        "speaker" => "Worship_AddSpeaker",
        "prayer" => "Worship_AddPrayer",
        "offering" => "Worship_AddOffering",
        "announcements" => "Worship_AddAnnouncements",
        "other" => "Worship_AddOther",
        "video" => "Worship_AddVideo",
        _ => "Worship_AddThis"
    };

    private void AddSelected()
    {
        // _placed is cleared first, so the finally shows the inline editor only when something
        // during this call sets it again.
        _placed = false;
        // While a row is being edited, its index is kept so that the add can replace that row; the
        // finally resets it to -1 on every path.
        if (_editingRow && SelectedIndex() >= 0) _replaceIndex = SelectedIndex();
        try
        {
            // An empty kind is treated as a song.
            string kind = _addKind.Length == 0 ? "song" : _addKind;
            // A failed song add returns early, but the finally block still runs.
            if (kind == "song") { if (!AddSong()) return; }
            else if (_addKind == "scripture") { AddScripture(); return; }
            else if (_addKind == "speaker") { AddSpeaker(); return; }
            else
            {
                string name = WorshipTypeCatalog.NameOf(_addKind, _types);
                // A header takes the typed note as its title when the note is not blank; otherwise
                // it keeps the catalog name.
                if (_addKind == "header" && _note.Text.Trim().Length > 0) name = _note.Text.Trim();
                if (_addKind == "video") AddVideo(name);
                else AddKind(_addKind, name);
            }
        }
        finally
        {
            if (_placed) ShowInline(_selected);
            _replaceIndex = -1;
        }
    }

    private void SaveTypeNames()
    {
        if (_addKind.Length == 0) return;
        var type = _types.FirstOrDefault(item => item.Kind == _addKind);
        if (type == null) return;
        // The names are changed in memory first, so they stay changed even if the save below
        // fails.
        type.Name = _typeName.Text.Trim();
        type.Detail = _typeEdit.Text.Trim();
        _typeDetail.Text = type.Detail;
        // Sample mode reports success without writing any settings.
        if (_sample) { _status.Text = Strings.Get("Worship_TypesSaved"); return; }
        try
        {
            // The settings are rebuilt from the form and then given the edited type list, so other
            // form values are saved along with the names.
            var settings = ReadSettingsFromForm();
            settings.Types = _types;
            settings.Save();
            _status.Text = Strings.Get("Worship_TypesSaved");
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save worship item type names.", exception);
            _status.Text = Strings.Get("Worship_SaveFailed");
        }
    }
    private void BuildCurrent()
    {
        bool pro = false;
        try { pro = PresentationSoftware.IsProPresenter; }
        catch (Exception exception) { SimpleFileLogger.LogError("Could not read the presentation software choice.", exception); }
        // If reading the choice throws, pro stays false and the other build path is used.
        if (pro) { BuildPro(); return; }
        BuildEasy();
    }

    private void ReorderCards(int from, int to)
    {
        // Any index outside the list makes the whole reorder a no-op.
        if (from < 0 || from >= _items.Count || to < 0 || to >= _items.Count) return;
        // Re-point what is now on air before the list changes.
        int onAir = PresenterPlanEdit.AfterReorder(FormPresenterService.OnAirIndex, from, to);
        int slide = FormPresenterService.OnAirSlide;
        RememberList();
        // Remove-then-insert puts the item at the target position in the new list: with A B C D,
        // moving 0 to 2 gives B C A D.
        WorshipPlanItem item = _items[from];
        _items.RemoveAt(from);
        _items.Insert(to, item);
        // The selection follows the moved item.
        _selected = to;
        BindGrid();
        PersistStructure(onAir, slide);
    }
    private void InsertDeck(WorshipDeckDrag drag, int index)
    {
        bool freshPlan = _items.Count == 0;
        // The first deck dropped into an empty plan also clears the four check boxes. It starts a
        // new plan object when the date or the service name, ignoring letter case, differs from
        // the current one.
        if (freshPlan)
        {
            _done.Checked = false;
            _copies.Checked = false;
            _streaming.Checked = false;
            _other.Checked = false;
            string name = _service.Text.Trim();
            // A blank service box falls back to the default service name.
            if (name.Length == 0) name = Strings.Get("Worship_DefaultService");
            if (_plan.ServiceDate.Date != ServiceDay() ||
                !string.Equals(_plan.ServiceName, name, StringComparison.OrdinalIgnoreCase))
                _plan = new WorshipPlan { ServiceDate = ServiceDay(), ServiceName = name };
        }
        RememberList();
        string kind = WorshipItemKinds.Normalize(drag.Kind);
        WorshipPlanItem item = new WorshipPlanItem { Kind = kind, Title = WorshipTypeCatalog.NameOf(kind, _types) };
        int onAir = FormPresenterService.OnAirIndex;
        int slide = FormPresenterService.OnAirSlide;
        // The drop index is clamped to the list, so 10 with three items appends at 3 and -2
        // inserts at 0.
        int at = Math.Max(0, Math.Min(index, _items.Count));
        _items.Insert(at, item);
        _selected = at;
        BindGrid();
        _status.Text = Strings.Get(freshPlan ? "Worship_DeckStartedBlank" : "Worship_DeckInserted");
        // The on-air slide number is kept as it was; only the on-air item index is shifted to
        // allow for the insert.
        PersistStructure(PresenterPlanEdit.AfterInsert(onAir, at), slide);
    }

    private void WireDeckReorder(WorshipDeckViewport view, string targetKind)
    {
        if (view == null) return;
        // Each viewport's drag is routed with the target kind captured at wiring time; a null
        // viewport is skipped.
        view.ReorderRequested += dragged => ReorderDecks(dragged, targetKind);
    }

    /// <summary>
    /// Both sizes have a floor of 120 pixels, and that size is also used when there is no deck
    /// panel.
    /// </summary>
    private void PlaceDecks() => PlaceDecks(Math.Max(120, _decks == null ? 120 : _decks.Width), Math.Max(120, _decks == null ? 120 : _decks.Height));
    // True only when the plan holds something a deck card stands for.
    private bool PlanShowsDecks()
    {
        foreach (WorshipPlanItem item in _items)
        {
            string kind = WorshipItemKinds.Normalize(item.Kind);
            // A generated row counts only with a positive deck id, while speaker, prayer and
            // announcements rows count regardless of their data.
            if (kind == "generated" && item.GeneratedDeckId > 0) return true;
            if (kind == "speaker" || kind == "prayer" || kind == "announcements") return true;
        }
        return false;
    }
    private void PlaceDecks(int panelWidth, int panelHeight)
    {
        if (_decks == null) return;
        // Build from the service plan, not the standard deck order, so generated decks appear in
        // the service order even when Sermon, Prayer and Announcements are not between them.
        System.Collections.Generic.List<WorshipDeckViewport> shown = new System.Collections.Generic.List<WorshipDeckViewport>();
        System.Collections.Generic.List<string> kinds = new System.Collections.Generic.List<string>(_items.Count);
        foreach (WorshipPlanItem item in _items)
        {
            kinds.Add(item.Kind);
            WorshipDeckViewport viewport = ViewportFor(item);
            // A deck appears once, at the first plan row that maps to it, so two prayer rows share
            // one card.
            if (viewport != null && !shown.Contains(viewport)) shown.Add(viewport);
        }
        // A blank plan still shows the standard service, so the area is not empty.
        if (WorshipBlankDecks.IsBlank(kinds))
        {
            foreach (string kind in WorshipPlannerSettings.NormalizeDeckOrder(_deckOrder))
            {
                WorshipDeckViewport viewport = StandardDeck(kind);
                if (viewport != null && !shown.Contains(viewport)) shown.Add(viewport);
            }
        }
        _decks.SuspendLayout();
        try
        {
            // The scroll offset is cleared before and after the autoscroll minimum is reset, and
            // only once a handle exists, since the panel has no scroll position to set before
            // then.
            if (_decks.IsHandleCreated) _decks.AutoScrollPosition = Point.Empty;
            _decks.AutoScroll = false;
            _decks.AutoScrollMinSize = Size.Empty;
            // Reset AFTER clearing autoscroll minimum, or the stale offset stays (blank area viewed far lower).
            _decks.AutoScroll = false;
            _decks.AutoScrollPosition = Point.Empty;
            // Cards not in this pass are hidden rather than removed, so they can be shown again
            // later.
            foreach (Control control in _decks.Controls)
                if (control is WorshipDeckViewport viewport) viewport.Visible = shown.Contains(viewport);
            // With nothing to show, this returns early, but the finally still resumes layout.
            if (shown.Count == 0) return;
            const int gap = 8, cardHeight = 180;
            // For example, with a 500-pixel panel, three cards need 3×180+2×8 = 556 and scroll,
            // while two need 368 and do not.
            bool needsScroll = shown.Count * cardHeight + (shown.Count - 1) * gap > panelHeight;
            // Stack full width cards, narrowed by the scrollbar's width when it appears.
            int cardWidth = Math.Max(120, panelWidth - (needsScroll ? SystemInformation.VerticalScrollBarWidth : 0));
            int y = 0;
            foreach (WorshipDeckViewport viewport in shown)
            {
                viewport.Visible = true;
                viewport.SetBounds(0, y, cardWidth, cardHeight);
                viewport.Fit(cardWidth, cardHeight);
                // After the loop, y is count×188, so the scroll height also takes in one trailing
                // gap: 564 for three cards.
                y += cardHeight + gap;
            }
            _decks.AutoScroll = needsScroll;
            _decks.AutoScrollMinSize = needsScroll ? new Size(0, y) : Size.Empty;
            _decks.AutoScroll = needsScroll;
            _decks.AutoScrollPosition = Point.Empty;
        }
        finally
        {
            _decks.ResumeLayout(true);
            // The scroll position is cleared once more after layout resumes.
            if (_decks.IsHandleCreated) _decks.AutoScrollPosition = Point.Empty;
        }
    }

    // The deck a standard kind shows.
    private WorshipDeckViewport StandardDeck(string kind)
    {
        string key = WorshipItemKinds.Normalize(kind);
        if (key == "speaker") return _sermonView;
        if (key == "prayer") return _prayerView;
        if (key == "announcements") return _announceView;
        return null;
    }

    // The deck one plan item shows. A standard kind always has its own deck, even
    // when the row names a different theme or stores a stray generated-deck id. A
    // generated deck the planner has not seen yet still gets a card.
    private WorshipDeckViewport ViewportFor(WorshipPlanItem item)
    {
        string key = WorshipItemKinds.Normalize(item.Kind);
        WorshipDeckViewport standard = StandardDeck(key);
        if (standard != null) return standard;
        if (key != "generated") return null;
        string kind = DeckLineSource(item);
        // A generated row whose line source is one of these three values reuses that standard card
        // instead of getting a card of its own; the match ignores letter case.
        WorshipDeckViewport deck = kind.Equals("check-email", StringComparison.OrdinalIgnoreCase) ? _sermonView
            : kind.Equals("prayer", StringComparison.OrdinalIgnoreCase) ? _prayerView
            : kind.Equals("calendar", StringComparison.OrdinalIgnoreCase) ? _announceView
            : null;
        if (deck != null)
        {
            int linked = LinkedDeckId(item);
            // The card is tagged and wired for editing only when a linked deck is found; otherwise
            // it is returned as it is.
            if (linked > 0) { deck.Tag = linked; deck.EnsureEdit((_, _) => EditDeck(linked)); }
            return deck;
        }
        if (item.GeneratedDeckId > 0)
        {
            GeneratedDeckDefinition definition = _generatedDecks.FirstOrDefault(row => row.DeckId == item.GeneratedDeckId);
            // A deck id missing from _generatedDecks still gets a card, titled with the generic
            // generated-decks caption.
            return ExtraDeck(item.GeneratedDeckId, definition?.Name ?? Strings.Get("Worship_GeneratedDecks"));
        }
        return null;
    }

    // The deck a generated row links to, matched on its kind, title and stored
    // deck id, or zero when nothing lines up.
    private int LinkedDeckId(WorshipPlanItem item)
    {
        return WorshipGeneratedDeckMatch.Find(item.Kind, item.Title, item.GeneratedDeckId, _generatedDecks)?.DeckId ?? 0;
    }

    private WorshipDeckViewport ExtraDeck(int deckId, string title)
    {
        // The control name is what lets a later pass find the same card: deck 42 becomes
        // DeckView42.
        string key = "DeckView" + deckId.ToString(CultureInfo.InvariantCulture);
        if (_decks.Controls[key] is WorshipDeckViewport existing)
        {
            // A reused card is re-tagged and has its edit hook ensured again, just like a new one.
            existing.Tag = deckId;
            existing.EnsureEdit((_, _) => EditDeck(deckId));
            return existing;
        }
        WorshipDeckViewport viewport = CreateDeck(key, "Worship_DeckEdit_ToolTip", "sermon", 0, (_, _) => EditDeck(deckId));
        // When CreateDeck gives nothing back, no card is shown for this deck.
        if (viewport == null) return null;
        viewport.Tag = deckId;
        viewport.EnsureEdit((_, _) => EditDeck(deckId));
        viewport.Apply("generated", title, string.Empty, string.Empty, null);
        return viewport;
    }
    private Panel BuildPlanningBar()
    {
        // Column choices are loaded here, before any button is built; ShowColumnMenu later edits
        // and saves the same object.
        _columns = PlannerColumns.Load(null);
        var bar = new Panel { Name = "PanelPlanningBar", Height = 52, BackColor = RockTheme.Page };
        AddQuick(bar, "ButtonQuickSong", "Worship_KindSong", "Worship_QuickSong_ToolTip", "song");
        AddQuick(bar, "ButtonQuickScripture", "Worship_KindScripture", "Worship_QuickScripture_ToolTip", "scripture");
        AddQuick(bar, "ButtonQuickPowerPoint", "Worship_KindPowerPoint", "Worship_QuickPowerPoint_ToolTip", "powerpoint");
        AddQuick(bar, "ButtonQuickVideo", "Worship_KindVideo", "Worship_QuickVideo_ToolTip", "video");
        AddQuick(bar, "ButtonQuickHeader", "Worship_TypeHeader", "Worship_QuickHeader_ToolTip", "header");
        var columns = AddButton(bar, "ButtonPlanColumns", "Worship_Columns", "Worship_Columns_ToolTip", (_, _) => ShowColumnMenu(), 0, 4, 120, false);
        columns.Tag = "columns";
        // The picture box and the button tagged series are skipped by PlacePlanningBar's row flow
        // and are pinned near the right edge instead.
        _seriesPicture = new PictureBox { Name = "PictureSeries", SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
        LorleVelToolTips.Set(_seriesPicture, "Worship_SeriesPicture_ToolTip", false);
        _seriesPicture.Click += (_, _) => ChooseSeriesPicture();
        bar.Controls.Add(_seriesPicture);
        var picture = AddButton(bar, "ButtonSeriesPicture", "Worship_SeriesPicture", "Worship_SeriesPicture_ToolTip", (_, _) => ChooseSeriesPicture(), 0, 4, 160, true);
        picture.Tag = "series";
        return bar;
    }

    private void AddQuick(Panel bar, string name, string textKey, string tipKey, string kind)
    {
        var button = AddButton(bar, name, textKey, tipKey, (_, _) => QuickAdd(kind), 0, 4, 120, true);
        button.Tag = "quick";
    }

    private void PlacePlanningBar(int left, int top, int width)
    {
        if (_planningBar == null) return;
        // The first row wraps earlier to leave room for the picture. At width 600, pictureWidth is
        // 272, so the first row wraps at 328, and later rows wrap at the full 600.
        int pictureWidth = Math.Min(272, Math.Max(0, width - 88));
        int wrapWidth = Math.Max(88, width - pictureWidth);
        int x = 0;
        int y = 4;
        int rowBottom = 44;
        foreach (Control control in _planningBar.Controls)
        {
            if (control == _seriesPicture || control.Tag as string == "series") continue;
            int controlWidth = Math.Max(88, control.Width);
            int limit = y == 4 ? wrapWidth : width;
            // A control wraps only when the row already holds something, so a control wider than
            // the limit still gets a row to itself. Rows are 44 pixels apart and 40 tall.
            if (x > 0 && x + controlWidth > limit) { x = 0; y += 44; }
            control.SetBounds(x, y, controlWidth, 40);
            x += controlWidth + 8;
            rowBottom = y + 40;
        }
        // Keep the picture and its button side by side, inside the right edge.
        int pictureButtonWidth = Math.Max(0, width - 168);
        int buttonWidth = Math.Min(160, Math.Max(88, width - pictureButtonWidth));
        Control pictureButton = _planningBar.Controls["ButtonSeriesPicture"];
        pictureButton?.SetBounds(pictureButtonWidth, 4, buttonWidth, 40);
        if (_seriesPicture != null)
        {
            int pictureLeft = Math.Max(0, pictureButtonWidth - 104);
            int pictureWide = Math.Min(96, Math.Max(0, pictureButtonWidth - 8 - pictureLeft));
            _seriesPicture.SetBounds(pictureLeft, 4, pictureWide, 44);
        }
        // The bar grows with its rows, but is never less than 52 pixels tall.
        int height = Math.Max(52, rowBottom + 8);
        _planningBar.SetBounds(left, top, width, height);
        ShowSeriesImage();
    }

    // A song drops in after the selected row; the other kinds take the typed
    // note, start time and duration.
    private void QuickAdd(string kind)
    {
        if (WorshipItemKinds.Normalize(kind) == "song")
        {
            int songIndex = SelectedIndex();
            // With no row selected, the song is added at the end.
            AddSongAt(songIndex >= 0 ? songIndex + 1 : _items.Count, true, false);
            return;
        }
        string title = Strings.Get(kind == "header" ? "Worship_TypeHeader" : "Worship_Kind" + KindKey(kind));
        // If no localized caption is found, the title falls back to the type catalog's name.
        if (title.Length == 0) title = WorshipTypeCatalog.NameOf(kind, _types);
        PlaceItem(new WorshipPlanItem { Kind = kind, Title = title, Note = _note.Text.Trim(), StartTime = TypedTime(), DurationSeconds = ReadDurationBox() });
    }

    private static string KindKey(string kind) => kind switch
    {
        "song" => "Song",
        "scripture" => "Scripture",
        "powerpoint" => "PowerPoint",
        "video" => "Video",
        _ => "Song"
    };
    // An empty, unreadable or non-positive Duration box reads as zero.
    private int ReadDurationBox()
    {
        var box = _palette?.Controls["TextDuration"] as TextBox;
        string text = box != null ? box.Text.Trim() : string.Empty;
        // NumberStyles.None rejects signs, spaces and separators, so "90" reads as 90, while
        // "1,200", "-5" or a value too large for an int all read as 0.
        return !int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int length) || length <= 0 ? 0 : length;
    }

    private void ShowColumnMenu()
    {
        var menu = new ContextMenuStrip { ShowItemToolTips = true };
        var time = new ToolStripMenuItem(Strings.Get("Worship_ColumnTime")) { Text = Strings.Get("Worship_ColumnTime"), Checked = _columns.Time, CheckOnClick = true, AutoToolTip = false, ToolTipText = Strings.Get("Worship_ColumnTime_ToolTip") };
        var length = new ToolStripMenuItem(Strings.Get("Worship_ColumnLength")) { Text = Strings.Get("Worship_ColumnLength"), Checked = _columns.Length, CheckOnClick = true, AutoToolTip = false, ToolTipText = Strings.Get("Worship_ColumnLength_ToolTip") };
        var note = new ToolStripMenuItem(Strings.Get("Worship_ColumnNote")) { Text = Strings.Get("Worship_ColumnNote"), Checked = _columns.Note, CheckOnClick = true, AutoToolTip = false, ToolTipText = Strings.Get("Worship_ColumnNote_ToolTip") };
        var type = new ToolStripMenuItem(Strings.Get("Worship_ColumnType")) { Text = Strings.Get("Worship_ColumnType"), Checked = _columns.Type, CheckOnClick = true, AutoToolTip = false, ToolTipText = Strings.Get("Worship_ColumnType_ToolTip") };
        // CheckOnClick flips Checked before Click is raised, so each handler stores the new state.
        // It then saves the columns and rebinds the grid at once.
        time.Click += (_, _) => { _columns.Time = time.Checked; PlannerColumns.Save(_columns, null); BindGrid(); };
        length.Click += (_, _) => { _columns.Length = length.Checked; PlannerColumns.Save(_columns, null); BindGrid(); };
        note.Click += (_, _) => { _columns.Note = note.Checked; PlannerColumns.Save(_columns, null); BindGrid(); };
        type.Click += (_, _) => { _columns.Type = type.Checked; PlannerColumns.Save(_columns, null); BindGrid(); };
        menu.Items.Add(time);
        menu.Items.Add(length);
        menu.Items.Add(note);
        menu.Items.Add(type);
        menu.Show(Cursor.Position);
    }
    private void ChooseSeriesPicture()
    {
        // In sample mode, no file is picked and the plan is left unchanged.
        if (_sample) { _status.Text = Strings.Get("Worship_SampleOpen"); return; }
        using var dialog = new OpenFileDialog { Filter = Strings.Get("Worship_SeriesPictureFilter"), CheckFileExists = true };
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
        string path = dialog.FileName;
        SeriesPicture picture = new SeriesPicture { Path = path, Name = Path.GetFileName(path) };
        // The picture is recorded in the plan with only its path and file name; a hash is added
        // later, once publishing reports back.
        _plan.SeriesJson = SeriesPicture.Write(picture);
        ShowSeriesImage();
        // The plan id is captured here so that a late notice can be matched against the plan it
        // was started for.
        int planId = _plan.PlanId;
        int planRevision = _plan.Revision;
        PlanAssetTransfer.Publish(path, planRevision, notice =>
        {
            // Notices for a disposed form, for an asset that is not ready, or for a picture that
            // has since been replaced are dropped before any marshalling.
            if (IsDisposed || !notice.Ready || !string.Equals(SeriesPicture.Read(_plan.SeriesJson).Path, path, StringComparison.OrdinalIgnoreCase)) return;
            try
            {
                BeginInvoke(() =>
                {
                    // Only while the same plan still holds the same picture.
                    SeriesPicture current = SeriesPicture.Read(_plan.SeriesJson);
                    // The check is repeated on the UI thread, now also requiring the same plan id,
                    // because the plan may have changed while the call was queued.
                    if (!string.Equals(current.Path, path, StringComparison.OrdinalIgnoreCase) || _plan.PlanId != planId) return;
                    // The hash comes from the notice and falls back to the asset's own hash when
                    // the notice has none.
                    current.Sha256 = notice.Sha256.Length > 0 ? notice.Sha256 : notice.Asset.Sha256;
                    current.Name = notice.FileName.Length > 0 ? notice.FileName : current.Name;
                    _plan.SeriesJson = SeriesPicture.Write(current);
                    _status.Text = Strings.Get("Worship_SeriesPictureStored");
                });
            }
            catch (InvalidOperationException) { }
        });
        // The "chosen" status shows straight away, and a later "stored" status replaces it if
        // publishing succeeds.
        _status.Text = Strings.Get("Worship_SeriesPictureChosen");
    }
}
