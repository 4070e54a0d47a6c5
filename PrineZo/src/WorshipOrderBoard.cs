/*
 * A scrollable panel that paints the cards itself: no card is a control. Painting, hit tests, drop
 * positions and the scroll height all come from the same Top/CardBounds geometry over `_cards`.
 * The host loads cards with Bind and acts on the events the board raises, such as reorders, drops
 * and menu commands. The board itself only changes the pick, the live marker, the expanded card
 * and the images. In the presenter, picking a card raises Expanded, and the host fills the
 * separate slide well through ShowSlides. ThumbWave and SlideWave let late image callbacks from an
 * older request be dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The order of service as a column of cards, shared by the planner and the presenter. A card shows
/// the line's time, type, title, detail, badge and preview. Click picks, double-click activates, the
/// preview opens the viewer, right-click opens the card menu, and cards, decks, palette tiles,
/// ProPresenter media and files can be dragged onto it. In the presenter (LiveOnly) a picked card's
/// slides are listed in the slide grid.
/// </summary>
public sealed class WorshipOrderBoard : Panel
{
    /// <summary>
    /// Pixel sizes. A card is 72 high, and its thumbnail is inset 8 at top and bottom, which makes
    /// the thumbnail 56 high.
    /// </summary>
    const int CardHeight = 72;
    const int HeaderHeight = 36;
    const int Gap = 4;
    const int ThumbWidth = 112;
    /// <summary>
    /// Positions in this list are the indices passed in every event and accepted by every public
    /// method.
    /// </summary>
    readonly List<WorshipPlanCardModel> _cards = new();
    /// <summary>
    /// Seeded in Bind from each card's Thumb under card.Index; OnPaint looks images up by list
    /// position.
    /// </summary>
    readonly Dictionary<int, Image> _thumbs = new();
    /// <summary>
    /// Cards painted with the ↻ mark. Bind does not clear this set.
    /// </summary>
    readonly HashSet<int> _followOn = new();
    /// <summary>
    /// One menu serves both the cards and the slide buttons.
    /// </summary>
    readonly ContextMenuStrip _menu = new() { Name = "MenuOrderCard" };
    readonly ToolStripMenuItem _insertAbove;
    readonly ToolStripMenuItem _insertBelow;
    /// <summary>
    /// Holds the start buttons of an empty plan. While it is visible its height pushes every card
    /// down (see Top).
    /// </summary>
    readonly Panel _empty;
    Panel _slideWell;
    readonly List<Button> _slideButtons = new();
    /// <summary>
    /// -1 means no card. `_live` is the card on air; `_liveSlide` is the slide on air within it, or
    /// -1 for the whole item.
    /// </summary>
    int _selected = -1;
    int _live = -1;
    int _liveSlide = -1;
    /// <summary>
    /// The card a left press may drag; it stays -1 in the presenter, so no drag starts there.
    /// </summary>
    int _dragFrom = -1;
    /// <summary>
    /// Press point and flag used to detect when the mouse has moved far enough to start a drag.
    /// </summary>
    Point _press;
    bool _pressed;
    /// <summary>
    /// Called with the card's Kind when the right-hand 120 px of a ShowOpen card is clicked.
    /// </summary>
    Action<string> _openDeck;

    public WorshipOrderBoard()
    {
        // AutoScroll works together with the AutoScrollMinSize set in UpdateScroll; the panel
        // holds no controls tall enough to scroll by themselves.
        AutoScroll = true;
        AllowDrop = true;
        BackColor = RockTheme.Page;
        DoubleBuffered = true;
        _insertAbove = new ToolStripMenuItem { Name = "MenuInsertAbove", Text = Strings.Get("Worship_InsertAbove") };
        _insertBelow = new ToolStripMenuItem { Name = "MenuInsertBelow", Text = Strings.Get("Worship_InsertBelow") };
        // Submenu items are routed through MenuCommand, so they need a string Tag; the host adds
        // them through InsertMenus.
        _insertAbove.DropDownItemClicked += (_, e) => MenuCommand(e.ClickedItem);
        _insertBelow.DropDownItemClicked += (_, e) => MenuCommand(e.ClickedItem);
        _menu.Items.Add(_insertAbove);
        _menu.Items.Add(_insertBelow);
        _menu.Items.Add(new ToolStripSeparator());
        foreach (string command in new[] { "show", "view", "edit", "settings", "duplicate", "moveup", "movedown", "location", "songpage", "delete" })
        {
            // The default arm covers "songpage" and any other word.
            string key = command switch
            {
                "edit" => "Worship_CardEdit",
                "moveup" => "Worship_MoveUp",
                "movedown" => "Worship_MoveDown",
                "delete" => "Worship_RemoveItem",
                "show" => "Worship_CardShow",
                "view" => "Worship_CardView",
                "settings" => "Worship_CardSettings",
                "duplicate" => "Worship_CardDuplicate",
                "location" => "Worship_CardLocation",
                _ => "Worship_CardSongPage"
            };
            _menu.Items.Add(new ToolStripMenuItem { Name = "MenuCard_" + command, Text = Strings.Get(key), Tag = command });
        }
        // This also fires for the two insert parents and the separator; they have no string Tag,
        // so MenuCommand ignores them.
        _menu.ItemClicked += (_, e) => MenuCommand(e.ClickedItem);
        _menu.Opening += (_, _) =>
        {
            // Stays true from Opening until Closed, so the host can see a menu is up.
            MenuKeepsFocus = true;
            // A right-click on a card or a slide button records MenuIndex first. Only when no
            // index was recorded does the menu act on the picked card.
            if (MenuIndex < 0) MenuIndex = _selected;
            _menu.Items["MenuCard_show"].Visible = LiveOnly;
            // The host rebuilds the insert submenus each time the menu opens.
            InsertMenus?.Invoke(_insertAbove, _insertBelow);
        };
        _menu.Closed += (_, _) => MenuKeepsFocus = false;
        // 160 px holds the three 40 px start buttons at y 16, 64 and 112; the last ends at 152.
        _empty = new Panel { Name = "PanelOrderEmpty", Visible = false, Dock = DockStyle.Top, Height = 160 };
        Controls.Add(_empty);
        DragOver += (_, e) => e.Effect = DropEffect(e.Data);
        // The drop coordinates are on the screen, so they are converted to client coordinates
        // before the card hit tests.
        DragDrop += (_, e) => Drop(e.Data, PointToClient(new Point(e.X, e.Y)));
    }

    public event EventHandler Picked;
    /// <summary>
    /// Reordered passes the card's old and new position. Every index event uses positions in the
    /// bound list.
    /// </summary>
    public event Action<int, int> Reordered;
    public event Action<WorshipDeckDrag, int> DeckDropped;
    public event Action<ProPresenterMediaDrag, int, bool> MediaDropped;
    public event Action<int, string> CardCommand;
    public event Action<int> CardActivated;
    public event Action<int> ThumbOpened;
    public event Action<WorshipOrderFileDrop> FilesDropped;
    public event Action<string, int> KindDropped;
    public event Action<ToolStripMenuItem, ToolStripMenuItem> InsertMenus;
    public event Action<int> Expanded;
    public event Action<int, int> SlideActivated;
    public event Action<int> AutoFollowToggled;
    public event Action<int, bool, int> FollowDelayEdited;

    /// <summary>The presenter's board: cards go live, nothing is reordered or dropped.</summary>
    public bool LiveOnly { get; set; }
    /// <summary>
    /// Set by the host; SetThumb drops an image that carries another wave.
    /// </summary>
    public int ThumbWave { get; set; }
    /// <summary>
    /// Raised by PrepareShownSlides; SetSlideThumb drops an image from an earlier wave.
    /// </summary>
    public int SlideWave { get; private set; }
    public int Selected => _selected;
    /// <summary>
    /// Only one card can be picked, so this yields zero or one index.
    /// </summary>
    public IEnumerable<int> SelectedIndices => _selected >= 0 ? new[] { _selected } : Array.Empty<int>();
    public int ExpandedIndex { get; private set; } = -1;
    public int MenuIndex { get; private set; } = -1;
    /// <summary>The slide the menu was opened on, or -1 for the whole item.</summary>
    public int MenuSlide { get; private set; } = -1;
    public bool MenuKeepsFocus { get; private set; }
    /// <summary>
    /// The number of slide buttons currently in the well.
    /// </summary>
    public int SlideRowsShown => _slideButtons.Count;
    public ContextMenuStrip CardMenu => _menu;
    public Func<WorshipDeckViewport, int> DeckLine { get; set; }
    public Func<int, bool> AutoFollowState { get; set; }
    public Func<int, (bool UseGlobal, int Seconds)> FollowDelayState { get; set; }

    /// <summary>The planner's cards; an empty plan offers to start blank, from a template or from last week.</summary>
    public void Bind(IReadOnlyList<WorshipPlanCardModel> cards, int selected, Action<string> openDeck,
        Action startBlank, Action startTemplate, Action copyLast)
    {
        // The start panel is rebuilt on every planner Bind. A null action gets no button (see
        // AddStart).
        _empty.Controls.Clear();
        AddStart(Strings.Get("Worship_StartBlank"), startBlank, 0);
        AddStart(Strings.Get("Worship_StartTemplate"), startTemplate, 1);
        AddStart(Strings.Get("Worship_CopyLast"), copyLast, 2);
        // The cast picks the presenter overload, so both paths share one loader.
        Bind(cards, selected, openDeck, (Control)null);
    }

    /// <summary>The presenter's cards, with the live line marked.</summary>
    public void Bind(IReadOnlyList<WorshipPlanCardModel> cards, int selected, Action<string> openDeck, Control stage)
    {
        _openDeck = openDeck;
        _cards.Clear();
        if (cards != null) _cards.AddRange(cards);
        _thumbs.Clear();
        foreach (WorshipPlanCardModel card in _cards)
        {
            if (card.Thumb != null) _thumbs[card.Index] = card.Thumb;
        }
        // In the presenter the `selected` argument also marks the live card.
        if (LiveOnly) _live = selected;
        // Clamps the pick. With 3 cards, selected 5 becomes 2 and -7 becomes -1; an empty list
        // gives -1.
        _selected = _cards.Count == 0 ? -1 : Math.Max(-1, Math.Min(selected, _cards.Count - 1));
        // Drops an expanded index that now points past the end.
        if (ExpandedIndex >= _cards.Count) ExpandedIndex = -1;
        // The start panel shows only for an empty plan, and only after a planner Bind has added
        // buttons; the presenter overload adds none.
        _empty.Visible = _cards.Count == 0 && _empty.Controls.Count > 0;
        // Runs after the start panel's visibility is set, because Top counts its height.
        UpdateScroll();
        Invalidate();
    }

    public void SetThumb(int index, int wave, Image image)
    {
        // Late images for another wave, a bad index or a null image are ignored. Only that card's
        // rectangle is repainted.
        if (wave != ThumbWave || index < 0 || index >= _cards.Count || image == null) return;
        _thumbs[index] = image;
        Invalidate(CardBounds(index));
    }

    public void SetSlideCounts(IReadOnlyList<int> counts)
    {
        // Counts are matched by position and the loop stops at the shorter list. A count only
        // fills a blank Detail on a non-header card, and a filled Detail is not changed by later
        // calls.
        for (int i = 0; i < _cards.Count && counts != null && i < counts.Count; i++)
        {
            if (!_cards[i].Header && counts[i] > 0 && _cards[i].Detail.Length == 0)
                _cards[i].Detail = counts[i].ToString(CultureInfo.CurrentCulture);
        }
        Invalidate();
    }

    /// <summary>Picks a card and scrolls it into view.</summary>
    public void Choose(int index)
    {
        if (index < 0 || index >= _cards.Count) return;
        _selected = index;
        // Bounds are in client coordinates and AutoScrollPosition.Y is zero or negative. Say a
        // card's content top is 400 and the panel is scrolled 100: its bounds top is 300. If the
        // client area is 250 high, the card's bottom at 372 is out of view, so the new position is
        // 300 + 100 - 4 = 396. That leaves the card Gap below the top.
        Rectangle bounds = CardBounds(index);
        if (bounds.Top < 0 || bounds.Bottom > ClientSize.Height)
            AutoScrollPosition = new Point(0, Math.Max(0, bounds.Top - AutoScrollPosition.Y - Gap));
        // Choose does not raise Picked; callers that need it raise it themselves, as NudgeBrowse
        // does.
        Invalidate();
    }

    /// <summary>Moves the pick one card up or down, as the arrow keys do.</summary>
    public void NudgeBrowse(int delta)
    {
        if (_cards.Count == 0) return;
        // With nothing picked the move counts from card 0, so -1 gives card 0 and +1 gives card 1.
        // The result is clamped to the list.
        Choose(Math.Max(0, Math.Min(_cards.Count - 1, (_selected < 0 ? 0 : _selected) + delta)));
        Picked?.Invoke(this, EventArgs.Empty);
    }

    public void PrepareMenu(int index)
    {
        MenuIndex = index;
        // A menu prepared this way acts on the whole item, not on a slide.
        MenuSlide = -1;
    }

    public void ClearLive()
    {
        _live = -1;
        _liveSlide = -1;
        // Slide borders are repainted too, so no slide button keeps the live frame.
        PaintSlideButtons();
        Invalidate();
    }

    /// <summary>Marks the live line and slide; the pick follows unless the operator is browsing elsewhere.</summary>
    public void FollowLive(int item, int slide, bool wholeItem)
    {
        _live = item;
        // For a whole-item cue no slide button is framed.
        _liveSlide = wholeItem ? -1 : slide;
        if (item >= 0 && item < _cards.Count) Choose(item);
        PaintSlideButtons();
        Invalidate();
    }

    public void PaintAutoFollow(int index, bool on)
    {
        // An out-of-range index is still recorded in the set, but nothing is repainted for it.
        if (on) _followOn.Add(index); else _followOn.Remove(index);
        if (index >= 0 && index < _cards.Count) Invalidate(CardBounds(index));
    }

    /// <summary>Runs work once the drag-and-drop that is under way has finished, so a dialog it opens is not blocked by the drag.</summary>
    public void AfterDragDrop(Action work)
    {
        if (work == null) return;
        // BeginInvoke posts the work to the message queue, so it runs only after the drop handler
        // returns and the drag loop ends. Without a window handle it runs at once.
        if (IsHandleCreated) BeginInvoke(work);
        else work();
    }

    public void Fit(int width, int height)
    {
        // Card sizes come from ClientSize, so the width and height arguments do not enter the
        // layout.
        UpdateScroll();
        Invalidate();
    }

    // ---- Slide grid (presenter) ----

    public void UseSlideGrid(Panel well) => _slideWell = well;

    /// <summary>
    /// After this call, images still arriving for the previous slide set no longer match SlideWave.
    /// </summary>
    public void PrepareShownSlides() => SlideWave++;

    public void ClearShownSlides()
    {
        foreach (Button button in _slideButtons)
        {
            // The well may not be set; the buttons are still disposed.
            _slideWell?.Controls.Remove(button);
            button.Dispose();
        }
        _slideButtons.Clear();
    }

    /// <summary>Lists one button a slide for the card's slides in the slide grid.</summary>
    public void ShowSlides(int index, IReadOnlyList<string> labels)
    {
        ClearShownSlides();
        // Without a well or labels, the old buttons are cleared and ExpandedIndex is left as it
        // was.
        if (_slideWell == null || labels == null) return;
        ExpandedIndex = index;
        for (int slide = 0; slide < labels.Count; slide++)
        {
            // The for variable is shared across iterations. Without this copy, every click handler
            // would report labels.Count.
            int chosen = slide;
            var button = new Button
            {
                Name = "ButtonSlide" + slide.ToString(CultureInfo.InvariantCulture),
                Text = labels[slide],
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.White,
                TextAlign = ContentAlignment.BottomCenter,
                ImageAlign = ContentAlignment.TopCenter,
                ContextMenuStrip = _menu
            };
            button.Click += (_, _) => SlideActivated?.Invoke(index, chosen);
            // Records the item and slide before the button's own menu opens. This makes MenuIndex
            // non-negative, so the Opening handler keeps it.
            button.MouseDown += (_, e) => { if (e.Button == MouseButtons.Right) { MenuIndex = index; MenuSlide = chosen; } };
            _slideButtons.Add(button);
            _slideWell.Controls.Add(button);
        }
        PlaceSlideGrid();
        PaintSlideButtons();
    }

    public void SetSlideThumb(int wave, int item, int slide, Image image)
    {
        // Drops images from an earlier wave, for another card or for a slide with no button.
        if (wave != SlideWave || item != ExpandedIndex || slide < 0 || slide >= _slideButtons.Count) return;
        _slideButtons[slide].Image = image;
    }

    /// <summary>Lays the slide buttons out in rows across the slide well.</summary>
    public void PlaceSlideGrid()
    {
        if (_slideWell == null || _slideButtons.Count == 0) return;
        const int width = 224, height = 150, gap = 8;
        // With a 700 px well the grid has (700 - 8) / 232 = 2 columns. Button 3 then sits at
        // column 1, row 1: x = 8 + 232 = 240, y = 8 + 158 = 166.
        int columns = Math.Max(1, (_slideWell.ClientSize.Width - gap) / (width + gap));
        for (int i = 0; i < _slideButtons.Count; i++)
        {
            _slideButtons[i].SetBounds(gap + (i % columns) * (width + gap), gap + (i / columns) * (height + gap), width, height);
        }
    }

    void PaintSlideButtons()
    {
        for (int i = 0; i < _slideButtons.Count; i++)
        {
            // A slide is framed only when the expanded card is the live one and its index equals
            // `_liveSlide`; -1 frames none.
            bool live = ExpandedIndex == _live && i == _liveSlide;
            _slideButtons[i].FlatAppearance.BorderColor = live ? Color.FromArgb(185, 28, 28) : Color.Silver;
            _slideButtons[i].FlatAppearance.BorderSize = live ? 3 : 1;
        }
    }

    // ---- Static captions for media cards ----

    /// <summary>The caption under a media card's frame strip: its frame count.</summary>
    public static string FrameLabel(PresenterLine line, int frames)
    {
        string title = (line?.Title ?? string.Empty).Trim();
        // "Opening" with 12 frames gives "Opening · 12", 12 frames with no title gives "12", and
        // zero frames gives the title alone.
        if (frames <= 0) return title;
        return title.Length == 0
            ? frames.ToString(CultureInfo.CurrentCulture)
            : title + " · " + frames.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>The caption of a playing media card: the frame shown and the player's state.</summary>
    public static string PlayerLabel(PresenterLine line, int frame, string status)
    {
        string title = (line?.Title ?? string.Empty).Trim();
        string state = (status ?? string.Empty).Trim();
        // The frame is zero-based and shown one-based. Title "Intro", frame 0 and "playing" give
        // "Intro · 1 · playing"; empty parts are left out.
        string position = frame >= 0 ? (frame + 1).ToString(CultureInfo.CurrentCulture) : string.Empty;
        return string.Join(" · ", new[] { title, position, state }.Where(part => part.Length > 0));
    }

    // ---- Painting and mouse ----

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Both fonts are created and disposed on every paint.
        using var titleFont = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        using var smallFont = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
        for (int i = 0; i < _cards.Count; i++)
        {
            Rectangle bounds = CardBounds(i);
            // Cards outside the area being repainted are skipped, so a single-card Invalidate
            // paints only that card.
            if (!bounds.IntersectsWith(e.ClipRectangle)) continue;
            WorshipPlanCardModel card = _cards[i];
            // The live colour wins over the pick colour; a header's gray fill below overrides
            // both.
            Color back = i == _live ? Color.FromArgb(254, 226, 226) : i == _selected ? Color.FromArgb(219, 234, 254) : Color.White;
            using (var brush = new SolidBrush(card.Header ? Color.FromArgb(229, 231, 235) : back)) e.Graphics.FillRectangle(brush, bounds);
            e.Graphics.DrawRectangle(Pens.Silver, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            // A header shows only its title, centred vertically, and has no thumbnail, badge or
            // follow mark.
            if (card.Header)
            {
                TextRenderer.DrawText(e.Graphics, card.Title, titleFont, new Rectangle(bounds.X + 8, bounds.Y, bounds.Width - 16, bounds.Height),
                    Color.Black, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                continue;
            }
            int x = bounds.X + 8;
            if (_thumbs.TryGetValue(i, out Image thumb) && thumb != null)
            {
                e.Graphics.DrawImage(thumb, new Rectangle(x, bounds.Y + 8, ThumbWidth, CardHeight - 16));
            }
            // The thumbnail slot is kept even without an image, so text lines up across cards.
            x += ThumbWidth + 8;
            // Badge width is the measured text plus 16 px of padding. The text column never
            // shrinks below 40 px.
            int badgeWidth = card.Badge.Length == 0 ? 0 : TextRenderer.MeasureText(card.Badge, smallFont).Width + 16;
            int textWidth = Math.Max(40, bounds.Right - x - badgeWidth - 16);
            // Time and type are joined by two spaces; a blank part is left out.
            string top = string.Join("  ", new[] { card.Time, card.TypeName }.Where(part => !string.IsNullOrWhiteSpace(part)));
            TextRenderer.DrawText(e.Graphics, top, smallFont, new Rectangle(x, bounds.Y + 4, textWidth, 18), Color.DimGray, TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, card.Title, titleFont, new Rectangle(x, bounds.Y + 22, textWidth, 24), Color.Black, TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, card.Detail, smallFont, new Rectangle(x, bounds.Y + 48, textWidth, 18), Color.DimGray, TextFormatFlags.EndEllipsis);
            if (badgeWidth > 0)
            {
                var badge = new Rectangle(bounds.Right - badgeWidth - 8, bounds.Y + 8, badgeWidth, 22);
                using (var brush = new SolidBrush(card.BadgeBack)) e.Graphics.FillRectangle(brush, badge);
                TextRenderer.DrawText(e.Graphics, card.Badge, smallFont, badge, card.BadgeFore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if (_followOn.Contains(i))
            {
                // The follow mark sits in the bottom-right 20 px square.
                TextRenderer.DrawText(e.Graphics, "↻", smallFont, new Rectangle(bounds.Right - 28, bounds.Bottom - 24, 20, 20), Color.FromArgb(29, 78, 216));
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        int index = CardAt(e.Location);
        // Presses between cards or below the last card do nothing.
        if (index < 0) return;
        if (e.Button == MouseButtons.Right)
        {
            // A right-click records the card, picks it and opens the menu without raising Picked.
            PrepareMenu(index);
            Choose(index);
            _menu.Show(this, e.Location);
            return;
        }
        if (e.Button != MouseButtons.Left) return;
        Choose(index);
        // Picked is raised before the thumbnail and open areas are tested, so the host sees the
        // pick even when those actions follow.
        Picked?.Invoke(this, EventArgs.Empty);
        // Only planner cards can be dragged.
        _dragFrom = LiveOnly ? -1 : index;
        _press = e.Location;
        _pressed = true;
        Rectangle bounds = CardBounds(index);
        // The same rectangle OnPaint uses for the thumbnail, so a click on the thumbnail opens the
        // viewer instead of starting a drag.
        var thumb = new Rectangle(bounds.X + 8, bounds.Y + 8, ThumbWidth, CardHeight - 16);
        if (thumb.Contains(e.Location) && !_cards[index].Header)
        {
            _pressed = false;
            ThumbOpened?.Invoke(index);
            return;
        }
        // The right-hand 120 px of a ShowOpen card opens its deck and cancels any drag.
        if (_cards[index].ShowOpen && _openDeck != null && e.Location.X > bounds.Right - 120)
        {
            _pressed = false;
            _openDeck(_cards[index].Kind);
            return;
        }
        // In the presenter the first click on a card expands it. Clicking the card that is already
        // expanded does not raise Expanded again.
        if (LiveOnly && ExpandedIndex != index)
        {
            ExpandedIndex = index;
            Expanded?.Invoke(index);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (!_pressed || _dragFrom < 0 || e.Button != MouseButtons.Left) return;
        // The drag starts only once the pointer leaves the system drag rectangle, so an ordinary
        // click does not start one.
        if (Math.Abs(e.X - _press.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - _press.Y) < SystemInformation.DragSize.Height) return;
        // Clearing the flag allows only one drag per press.
        _pressed = false;
        var data = new DataObject();
        // The payload is a private type, so this drop format is recognised only by
        // WorshipOrderBoard.
        data.SetData(typeof(CardDrag), new CardDrag { From = _dragFrom });
        DoDragDrop(data, DragDropEffects.Move);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // Releasing ends the press, so a later move with the button down does not start a drag.
        _pressed = false;
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        int index = CardAt(e.Location);
        // The press events have already picked the card before this runs.
        if (index >= 0 && e.Button == MouseButtons.Left) CardActivated?.Invoke(index);
    }

    protected override void OnResize(EventArgs eventargs)
    {
        base.OnResize(eventargs);
        // A width change alters every card's bounds, so the scroll size is recomputed and the
        // board repainted.
        UpdateScroll();
        Invalidate();
    }

    // ---- Drops ----

    DragDropEffects DropEffect(IDataObject data)
    {
        if (data == null) return DragDropEffects.None;
        // Reordering moves a card; the presenter refuses it.
        if (data.GetDataPresent(typeof(CardDrag))) return LiveOnly ? DragDropEffects.None : DragDropEffects.Move;
        if (data.GetDataPresent(WorshipDeckDrag.Format) || data.GetDataPresent(typeof(WorshipKindDrag))
            || data.GetDataPresent(ProPresenterMediaDrag.Format) || data.GetDataPresent(typeof(ProPresenterMediaDrag)))
            return LiveOnly ? DragDropEffects.None : DragDropEffects.Copy;
        // File drops are accepted in both the planner and the presenter.
        return WorshipMediaDrag.IsFileDrag(data) ? DragDropEffects.Copy : DragDropEffects.None;
    }

    void Drop(IDataObject data, Point point)
    {
        if (data == null) return;
        // `onto` is the card under the pointer, or -1 in a gap. `insert` is the slot before the
        // first card whose upper half is below the point.
        int onto = CardAt(point);
        int insert = InsertIndexAt(point);
        if (data.GetData(typeof(CardDrag)) is CardDrag card)
        {
            if (LiveOnly) return;
            // Removing the card first shifts later slots up by one. Card 1 dropped at slot 4 lands
            // at 3, and card 2 dropped at slot 0 lands at 0. Dropping card 2 at slot 2 or 3 leaves
            // it in place, so no event is raised.
            int to = Math.Max(0, Math.Min(_cards.Count - 1, insert > card.From ? insert - 1 : insert));
            if (to != card.From) Reordered?.Invoke(card.From, to);
            return;
        }
        // Data with several formats is handled by the first match in order: card, deck, palette
        // tile, media, files.
        if (data.GetData(WorshipDeckDrag.Format) is WorshipDeckDrag deck)
        {
            if (!LiveOnly) DeckDropped?.Invoke(deck, insert);
            return;
        }
        if (data.GetData(typeof(WorshipKindDrag)) is WorshipKindDrag kind)
        {
            if (!LiveOnly) KindDropped?.Invoke(kind.Kind, insert);
            return;
        }
        // Media is looked up by its named format first, then by its type.
        var media = data.GetData(ProPresenterMediaDrag.Format) as ProPresenterMediaDrag ?? data.GetData(typeof(ProPresenterMediaDrag)) as ProPresenterMediaDrag;
        if (media != null)
        {
            if (LiveOnly) return;
            // Dropped on a card, the cue joins that line; between cards it becomes its own line.
            if (onto >= 0) MediaDropped?.Invoke(media, onto, false);
            else MediaDropped?.Invoke(media, insert, true);
            return;
        }
        if (WorshipMediaDrag.IsFileDrag(data))
        {
            // Both the card under the pointer and the slot are passed, so the host can attach the
            // files to a card or insert them as a new line.
            FilesDropped?.Invoke(new WorshipOrderFileDrop { Files = WorshipMediaDrag.Read(data), ItemIndex = onto, InsertIndex = insert });
        }
    }

    void MenuCommand(ToolStripItem item)
    {
        if (item?.Tag is not string command || command.Length == 0) return;
        // Falls back to the picked card; with neither, the command is dropped.
        int index = MenuIndex >= 0 ? MenuIndex : _selected;
        if (index < 0) return;
        CardCommand?.Invoke(index, command);
    }

    void AddStart(string text, Action action, int slot)
    {
        if (action == null) return;
        // Slot n sits at y = 16 + 48n, so three buttons fit the 160 px panel.
        var button = new RockPillButton { Name = "ButtonOrderStart" + slot.ToString(CultureInfo.InvariantCulture), Text = text, Size = new Size(220, 40), Location = new Point(16, 16 + slot * 48) };
        button.Click += (_, _) => action();
        _empty.Controls.Add(button);
    }

    // ---- Geometry ----

    int Top(int index)
    {
        int y = _empty.Visible ? _empty.Height : 0;
        // Sums the heights and gaps above the card. A header followed by a card gives Top(2) = 36
        // + 4 + 72 + 4 = 116, plus 160 while the start panel shows.
        for (int i = 0; i < index; i++) y += (_cards[i].Header ? HeaderHeight : CardHeight) + Gap;
        return y;
    }

    Rectangle CardBounds(int index)
    {
        // Cards are at least 120 px wide even in a narrow panel. Adding AutoScrollPosition.Y turns
        // content positions into client positions.
        int width = Math.Max(120, ClientSize.Width - Gap * 2);
        return new Rectangle(Gap, Top(index) + AutoScrollPosition.Y, width, _cards[index].Header ? HeaderHeight : CardHeight);
    }

    int CardAt(Point point)
    {
        for (int i = 0; i < _cards.Count; i++)
        {
            if (CardBounds(i).Contains(point)) return i;
        }
        return -1;
    }

    int InsertIndexAt(Point point)
    {
        for (int i = 0; i < _cards.Count; i++)
        {
            Rectangle bounds = CardBounds(i);
            // Above the midpoint of card i means before it; below the last card's midpoint gives
            // Count, the end of the list.
            if (point.Y < bounds.Top + bounds.Height / 2) return i;
        }
        return _cards.Count;
    }

    void UpdateScroll()
    {
        // The scroll height is the content height, including the gap after the last card.
        AutoScrollMinSize = new Size(0, _cards.Count == 0 ? 0 : Top(_cards.Count));
    }

    /// <summary>
    /// Carries only the dragged card's position.
    /// </summary>
    sealed class CardDrag
    {
        public int From { get; set; }
    }
}
