/*
 * Tests for the shared controls and for the layout helpers that the screens take their sizes and
 * positions from. Most tests call a helper with fixed sizes and check the rectangles it returns
 * against numbers worked out by hand. The control tests subclass a control to reach its protected
 * mouse or key handlers, then drive it the way a user would. The person-lookup and overdue-alert
 * tests add people to their own scratch database. The last tests open real windows and modal
 * dialogs and check which windows are still enabled and where they sit once those dialogs end.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.UI;
using RENDAVIA;
using Xunit;
using Pill = PrineZo.UI.RockBottomBarLayout.BarPill;

namespace PrineZo.Tests;

// The shared controls and the layout rules the screens build their look from.
public class UiKitTests
{
    // A drag panel used the way a window uses it: the press, the moves and the release reach the
    // panel's own mouse handlers, and the cursor is really moved on the display in between.
    private sealed class DragPanel : SG71DragPanel
    {
        /// <summary>
        /// The event point stays at (5,5) for the press, every move and the release. So any change
        /// in the window's position must come from the Cursor.Position the test sets between calls.
        /// The click count is 1 for the press and release and 0 for a move.
        /// </summary>
        public void Press() => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        public void Drag() => OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 5, 5, 0));
        public void Release() => OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
    }

    [Fact]
    public void Drag_panel_moves_its_window_by_the_cursor_offset_until_released()
    {
        // Manual placement puts the window at exactly (100,80), so every expected location below
        // is that origin plus the cursor's offset from the press.
        using var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 80), Size = new Size(300, 200) };
        var panel = new DragPanel { Dock = DockStyle.Top, Height = 24 };
        form.Controls.Add(panel);
        form.Show();
        try
        {
            // The press is at (200,100) and the move goes to (230,90), an offset of (+30,-10),
            // which takes the window from (100,80) to (130,70).
            Cursor.Position = new Point(200, 100);
            panel.Press();
            Cursor.Position = new Point(230, 90);
            panel.Drag();
            Assert.Equal(new Point(130, 70), form.Location);

            // Moves are measured from the press, not added up step by step.
            Cursor.Position = new Point(250, 140);
            // The cursor ends (+50,+40) from the press point, so the window goes to
            // (100,80)+(50,40) = (150,120). Adding to the previous step instead would give
            // (180,150).
            panel.Drag();
            Assert.Equal(new Point(150, 120), form.Location);

            // Once the button is released, a far move to (400,400) must leave the window where it
            // is.
            panel.Release();
            Cursor.Position = new Point(400, 400);
            panel.Drag();
            Assert.Equal(new Point(150, 120), form.Location);

            // With dragging off, a press does not pick the window up.
            panel.DragEnabled = false;
            // This press follows setting DragEnabled to false, so the window must stay at
            // (150,120) however far the cursor then moves.
            panel.Press();
            Cursor.Position = new Point(300, 300);
            panel.Drag();
            Assert.Equal(new Point(150, 120), form.Location);
        }
        finally
        {
            // Closing in finally keeps a failed assertion from leaving the window on screen for
            // the next test.
            form.Close();
        }
    }

    // A toggle tree used the way the directory screen uses it: a press on a node's switch and a
    // space on the selected node reach the tree's own handlers.
    private sealed class ToggleTree : RockToggleTree
    {
        /// <summary>
        /// The press lands four pixels in from the left edge of the node's row and halfway down it,
        /// where the test expects the switch to be drawn.
        /// </summary>
        public void ClickSwitch(TreeNode node) =>
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.Left + 4, node.Bounds.Top + node.Bounds.Height / 2, 0));
        /// <summary>
        /// Space with no modifier keys goes straight to OnKeyDown, as if the key had been pressed
        /// on the tree.
        /// </summary>
        public void PressSpace() => OnKeyDown(new KeyEventArgs(Keys.Space));
    }

    [Fact]
    public void Toggle_tree_reports_each_toggle_once_and_a_cancelled_one_not_at_all()
    {
        using var form = new Form { Size = new Size(300, 200) };
        var tree = new ToggleTree { Dock = DockStyle.Fill };
        var node = tree.Nodes.Add("Smith family");
        form.Controls.Add(tree);
        form.Show();
        try
        {
            var afterChecks = 0;
            var cancel = false;
            // The handler reads cancel each time it runs, so setting the local later turns
            // cancelling on without subscribing again.
            tree.BeforeCheck += (_, e) => e.Cancel = cancel;
            tree.AfterCheck += (_, _) => afterChecks++;

            // A click switches the node on and Space switches it off, and each change raises
            // AfterCheck once, so the count goes 1, then 2.
            tree.ClickSwitch(node);
            Assert.True(node.Checked);
            Assert.Equal(1, afterChecks);
            tree.PressSpace();
            Assert.False(node.Checked);
            Assert.Equal(2, afterChecks);

            // With BeforeCheck cancelling, neither the click nor Space may change the node or
            // raise AfterCheck, so the node stays unchecked and the count stays at 2.
            cancel = true;
            tree.ClickSwitch(node);
            tree.PressSpace();
            Assert.False(node.Checked);
            Assert.Equal(2, afterChecks);
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void Card_panel_draws_its_title_in_the_title_band_only_when_it_has_one()
    {
        // The card is never shown, so DrawToBitmap paints it without a window, once with a title
        // and once after the title is cleared.
        using var card = new RockCardPanel { Size = new Size(300, 120), Title = "Backup schedule" };
        using var titled = new Bitmap(300, 120);
        card.DrawToBitmap(titled, new Rectangle(0, 0, 300, 120));
        card.Title = string.Empty;
        using var plain = new Bitmap(300, 120);
        card.DrawToBitmap(plain, new Rectangle(0, 0, 300, 120));

        // The band from x 16 to 283 and y 12 to 41 must hold over 20 dark pixels when titled and
        // none at all once the title is empty, so nothing else in that band is dark.
        Assert.True(DarkPixels(titled, new Rectangle(16, 12, 268, 30)) > 20);
        Assert.Equal(0, DarkPixels(plain, new Rectangle(16, 12, 268, 30)));
        // The face is the card colour, not the page it sits on.
        Assert.Equal(RockTheme.Card.ToArgb(), plain.GetPixel(150, 80).ToArgb());
    }

    // Text fit runs while a window is being built, before anything is shown: a pill whose words
    // do not fit may grow only where it covers no neighbour, shown or not yet shown.
    [Fact]
    public void Text_fit_never_grows_a_pill_over_its_neighbour_in_a_card_not_shown_yet()
    {
        // The card is hidden when Fit runs, which is the case under test: growth checks must still
        // count controls that are not visible yet.
        using var form = new Form { ClientSize = new Size(600, 700) };
        var card = new RockCardPanel { Bounds = new Rectangle(10, 10, 372, 680), Visible = false };
        // The delete pill spans x 16 to 175 and save starts at 196, so the long danger caption can
        // grow by at most 20 pixels before it would cover save.
        var delete = new RockPillButton { Bounds = new Rectangle(16, 556, 160, 48), Text = "Delete this birthday or anniversary", IsDanger = true };
        var save = new RockPillButton { Bounds = new Rectangle(196, 556, 160, 48), Text = "Save" };
        // The note ends at y 40 and the label below it starts at 44, leaving only four pixels for
        // the note to grow into.
        var note = new Label { Bounds = new Rectangle(16, 20, 80, 20), Text = "A caption far longer than its label" };
        var below = new Label { Bounds = new Rectangle(16, 44, 80, 20), Text = "Next" };
        card.Controls.AddRange(new Control[] { delete, save, note, below });
        form.Controls.Add(card);

        StyleCTextGuard.Fit(form);

        // Save must keep its exact bounds, and the delete pill that could not grow enough is
        // expected in ClippingRisks under "Form." plus its Name.
        Assert.False(delete.Bounds.IntersectsWith(save.Bounds));
        Assert.Equal(new Rectangle(196, 556, 160, 48), save.Bounds);
        Assert.False(note.Bounds.IntersectsWith(below.Bounds));
        Assert.Contains("Form." + delete.Name, StyleCTextGuard.ClippingRisks);
    }

    // Label sheets: the size a person types, the bands a label is cut into, the type size that
    // fits a band and the square a QR code takes.
    [Fact]
    public void Label_sheet_reads_typed_sizes_cuts_whole_bands_and_centres_a_quiet_qr_square()
    {
        // Inches may come with spaces and quote marks. 4 by 3 inches reads as 400 by 300, and
        // 101.6 by 76.2 millimetres is the same 4 by 3 inches.
        Assert.True(PrineZo.LabelSheetLayout.TryParse(" 4\" x 3\" ", out int w, out int h));
        Assert.Equal((400, 300), (w, h));
        Assert.True(PrineZo.LabelSheetLayout.TryParse("101.6x76.2mm", out w, out h));
        Assert.Equal((400, 300), (w, h));
        // A missing side, an unknown separator, a zero side and empty text all fail. Each failed
        // parse still returns 400 by 300 rather than zero.
        foreach (string bad in new[] { "x3", "4x", "4by3", "0x3", "" })
        {
            Assert.False(PrineZo.LabelSheetLayout.TryParse(bad, out w, out h), bad);
            Assert.Equal((400, 300), (w, h));
        }

        // The content is 101 pixels high with three equal weights: 101 / 3 gives 33 per band, and
        // the 2 left over go to the last band (35), so its bottom meets the content's bottom at
        // 121.
        Rectangle content = new Rectangle(10, 20, 380, 101);
        Rectangle[] bands = PrineZo.LabelSheetLayout.Bands(content, 1, 1, 1);
        Assert.Equal(new[] { 33, 33, 35 }, bands.Select(b => b.Height));
        Assert.Equal(content.Bottom, bands[2].Bottom);
        // Weights of zero and below give back the whole content as a single band.
        Assert.Equal(new[] { content }, PrineZo.LabelSheetLayout.Bands(content, 0, -2));

        // A band 100 pixels high gives 42 points. A 10-pixel band gives back the 8 points passed
        // in.
        Assert.Equal(42f, PrineZo.LabelSheetLayout.FontPoints(new Rectangle(0, 0, 10, 100), 8f));
        Assert.Equal(8f, PrineZo.LabelSheetLayout.FontPoints(new Rectangle(0, 0, 10, 10), 8f));

        // In a 200 by 100 area the square is 90 on a side, centred at (55,5). In 60 by 80 it takes
        // the full 60 width, 10 down. A zero-width area gets Rectangle.Empty.
        Assert.Equal(new Rectangle(55, 5, 90, 90), PrineZo.LabelSheetLayout.QrSquare(new Rectangle(0, 0, 200, 100)));
        Assert.Equal(new Rectangle(0, 10, 60, 60), PrineZo.LabelSheetLayout.QrSquare(new Rectangle(0, 0, 60, 80)));
        Assert.Equal(Rectangle.Empty, PrineZo.LabelSheetLayout.QrSquare(new Rectangle(0, 0, 0, 80)));
    }

    // Windows that open centred: the start-up splash on its monitor, and the PDF viewer's scroll
    // bars, which hide when the page fits and otherwise reach exactly the foot of the document.
    [Fact]
    public void Splash_centres_on_its_own_monitor_and_pdf_scroll_bars_reach_the_foot_of_the_document()
    {
        // An empty size means the 520 by 280 splash. On a monitor at x 1920 this gives x 1920 +
        // (1920-520)/2 = 2620 and y (1080-280)/2 = 400.
        Assert.Equal(new Rectangle(1920 + 700, 400, 520, 280), PrineZo.StartupSplashLayout.CenterOn(new Rectangle(1920, 0, 1920, 1080), Size.Empty));
        // A splash wider than its 400 by 300 monitor is cut to 400 wide and placed at x 0, with y
        // (300-280)/2 = 10.
        Assert.Equal(new Rectangle(0, 10, 400, 280), PrineZo.StartupSplashLayout.CenterOn(new Rectangle(0, 0, 400, 300), new Size(520, 280)));
        // An empty monitor rectangle is handled as 1920 by 1080 at the origin, giving (700,400).
        Assert.Equal(new Rectangle(700, 400, 520, 280), PrineZo.StartupSplashLayout.CenterOn(Rectangle.Empty, new Size(520, 280)));

        // 300 pixels of page in a 400-pixel view fit, so the bar hides. 1000 in 400 gives a last
        // value of 1000-400 = 600.
        var fits = PrineZo.HelpForms.PdfScrollBarRange.For(300, 400);
        Assert.False(fits.Visible);
        var tall = PrineZo.HelpForms.PdfScrollBarRange.For(1000, 400);
        Assert.True(tall.Visible);
        Assert.Equal(600, tall.MaxValue);
        // A bar stops at Maximum - LargeChange + 1, which must be the last value.
        Assert.Equal(tall.MaxValue, tall.Maximum - tall.LargeChange + 1);
        // With only 10 pixels of overflow the large step is 10, and Maximum is set so that Maximum
        // - 10 + 1 still lands on that last value.
        var barely = PrineZo.HelpForms.PdfScrollBarRange.For(410, 400);
        Assert.Equal(10, barely.LargeChange);
        Assert.Equal(barely.MaxValue, barely.Maximum - barely.LargeChange + 1);
    }

    /// <summary>
    /// Counts pixels with a brightness under 0.5 in the area. Right and Bottom are excluded, so a
    /// width of 268 reads 268 columns.
    /// </summary>
    private static int DarkPixels(Bitmap bitmap, Rectangle area)
    {
        int dark = 0;
        for (int x = area.Left; x < area.Right; x++)
            for (int y = area.Top; y < area.Bottom; y++)
                if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
        return dark;
    }

    // Bottom bar: pills keep their designed row while it fits, wrap when it does not (with Close
    // kept bottom-right), slide the right-hand pill when the bar grows, and scale with DPI.
    [Fact]
    public void Bottom_bar_keeps_a_fitting_row_and_wraps_a_crowded_one_with_close_last()
    {
        // Each pill is given as designed X, Y, width and height, then the width its caption needs,
        // then whether it is the primary pill, with Close and Help as named flags.
        Pill[] pills =
        {
            new(12, 12, 120, 36, 100, false),
            new(144, 12, 120, 36, 100, false),
            new(276, 12, 120, 36, 100, false, Close: true),
        };

        // At 500 wide the designed row ends at 276+120 = 396, well inside the bar, so every X is
        // kept and the height is 12 + 36 + 12 = 60.
        var fits = RockBottomBarLayout.Plan(500, 96, pills);
        Assert.Equal(new[] { 12, 144, 276 }, fits.Bounds.Select(b => b.X).ToArray());
        Assert.Equal(12 + 36 + 12, fits.Height);

        // At 300 wide the row needs 408 pixels, so it wraps. Close ends 12 from the right (288),
        // sits on the lowest line, overlaps nothing, and the height is the lowest bottom plus 12.
        var wrapped = RockBottomBarLayout.Plan(300, 96, pills);
        Rectangle close = wrapped.Bounds[2];
        Assert.Equal(300 - 12, close.Right);
        Assert.True(wrapped.Bounds.All(b => b.Left >= 12 && b.Right <= 288));
        Assert.True(close.Top >= wrapped.Bounds[0].Top && close.Top >= wrapped.Bounds[1].Top);
        Assert.False(wrapped.Bounds[0].IntersectsWith(wrapped.Bounds[1]) || wrapped.Bounds[1].IntersectsWith(close));
        Assert.Equal(wrapped.Bounds.Max(b => b.Bottom) + 12, wrapped.Height);

        // A caption wider than the designed pill widens it rather than clipping the words.
        var wide = RockBottomBarLayout.Plan(500, 96, new[] { new Pill(12, 12, 120, 36, 180, false) });
        // The caption needs 180 pixels, which is more than the designed 120, so the pill becomes
        // 180 wide.
        Assert.Equal(180, wide.Bounds[0].Width);
    }

    [Fact]
    public void Bottom_bar_moves_a_pill_without_room_beside_the_primary_or_in_the_close_cluster_down_whole()
    {
        // No close pill: the wide primary keeps the first line, the other pill goes below it.
        var primary = RockBottomBarLayout.Plan(300, 96, new Pill[]
        {
            new(12, 12, 120, 36, 100, false),
            new(144, 12, 200, 36, 100, true),
        });
        // The non-primary pill keeps its designed 120 width and goes clear of the 200-wide
        // primary, with no overlap.
        Assert.Equal(120, primary.Bounds[0].Width);
        Assert.False(primary.Bounds[0].IntersectsWith(primary.Bounds[1]));

        // Primary, help and close wider than the bar: the cluster takes two lines, close last.
        var cluster = RockBottomBarLayout.Plan(300, 96, new Pill[]
        {
            new(12, 12, 120, 36, 100, true),
            new(144, 12, 120, 36, 100, false, Help: true),
            new(276, 12, 120, 36, 100, false, Close: true),
        });
        // Three 120-wide pills plus gaps cannot fit in 300. Each keeps its width, none overlap,
        // and Close is both right-aligned at 288 and lowest.
        Assert.All(cluster.Bounds, b => Assert.Equal(120, b.Width));
        Assert.False(cluster.Bounds[0].IntersectsWith(cluster.Bounds[1]) || cluster.Bounds[1].IntersectsWith(cluster.Bounds[2]));
        Assert.Equal((300 - 12, cluster.Bounds.Max(b => b.Bottom)), (cluster.Bounds[2].Right, cluster.Bounds[2].Bottom));
    }

    [Fact]
    public void Bottom_bar_slides_the_right_edge_pill_with_a_wider_bar_and_scales_by_dpi()
    {
        Pill[] pills =
        {
            new(12, 12, 100, 36, 80, false),
            new(388, 12, 100, 36, 80, true),
        };

        // The design bar is 500 wide and the second pill ends at 488, 12 from its right edge. At
        // 700 it slides to end at 688, while the left pill stays at 12.
        var grown = RockBottomBarLayout.Plan(700, 96, pills, designBarWidth: 500);
        Assert.Equal(12, grown.Bounds[0].X);
        Assert.Equal(700 - 12, grown.Bounds[1].Right);

        // 144 dpi is 1.5 times 96, so 12 becomes 18, 100 becomes 150 and 36 becomes 54, and the
        // bar height is 18 + 54 + 18 = 90.
        var scaled = RockBottomBarLayout.Plan(900, 144, pills);
        Assert.Equal(new Rectangle(18, 18, 150, 54), scaled.Bounds[0]);
        Assert.Equal(18 + 54 + 18, scaled.Height);
    }

    [Fact]
    public void Row_layout_wraps_a_row_that_no_longer_fits_and_pushes_later_rows_down()
    {
        Pill[] items =
        {
            new(8, 8, 200, 30, 200, false),
            new(216, 8, 200, 30, 200, false),
            new(8, 46, 200, 30, 200, false),
        };

        // At the designed 440 width nothing moves, so the rows stay at y 8, 8 and 46.
        var roomy = RockRowLayout.Plan(440, 96, items, 440);
        Assert.Equal(new[] { 8, 8, 46 }, roomy.Bounds.Select(b => b.Y).ToArray());

        // At 300 the second item (216 + 200 = 416) no longer fits. It wraps to x 8 at y 8 + 30 + 8
        // = 46, and the next row is pushed below it.
        var narrow = RockRowLayout.Plan(300, 96, items, 440);
        Assert.Equal(8, narrow.Bounds[0].Y);
        Assert.Equal(8 + 30 + 8, narrow.Bounds[1].Y);
        Assert.Equal(8, narrow.Bounds[1].X);
        // The next row moves down by what the wrap cost, so nothing overlaps.
        Assert.True(narrow.Bounds[2].Top >= narrow.Bounds[1].Bottom);
        Assert.Equal(narrow.Bounds.Max(b => b.Bottom) + 8, narrow.Height);
    }

    [Fact]
    public void Approval_window_fits_the_screen_and_its_edge_pills_never_overlap()
    {
        // A 2000 by 1200 client plus its 16 by 39 frame is cut to the 1920 by 1040 work area:
        // 1920-16 = 1904 and 1040-39 = 1001. A client that fits, or an empty work area, is left as
        // it is.
        Assert.Equal(new Size(1904, 1001), ApprovalQueueLayout.FittedClient(new Size(2000, 1200), new Size(16, 39), new Rectangle(0, 0, 1920, 1040)));
        Assert.Equal(new Size(800, 600), ApprovalQueueLayout.FittedClient(new Size(800, 600), new Size(16, 39), new Rectangle(0, 0, 1920, 1040)));
        Assert.Equal(new Size(800, 600), ApprovalQueueLayout.FittedClient(new Size(800, 600), new Size(16, 39), Rectangle.Empty));

        // In a 1000-wide bar Close ends at 988, Help ends 12 before Close starts, and Close is 48
        // high in the 60-high bar.
        var roomy = ApprovalQueueLayout.PlaceHelpAndClose(1000, 60, 120, 120);
        Assert.Equal(1000 - 12, roomy.Close.Right);
        Assert.Equal(roomy.Close.Left - 12, roomy.Help.Right);
        Assert.Equal(48, roomy.Close.Height);

        // Even at 120 wide, less than either 160-pixel pill, the pills keep a gap of at least 12
        // and Close stays within the right margin.
        foreach (int width in new[] { 300, 200, 120 })
        {
            var tight = ApprovalQueueLayout.PlaceHelpAndClose(width, 44, 160, 160);
            Assert.True(tight.Help.Right + 12 <= tight.Close.Left, "pills touch at width " + width);
            Assert.True(tight.Close.Right <= width - 12);
        }
    }

    [Fact]
    public void Main_menu_window_is_borderless_full_screen_in_kiosk_and_centred_within_the_work_area_at_a_desk()
    {
        var screen = new Rectangle(0, 0, 1920, 1080);
        var work = new Rectangle(0, 0, 1920, 1040);

        // Kiosk mode fills the whole screen without a border, even when the design size (1300 by
        // 1050) is smaller.
        var kiosk = MainMenuKioskLayout.Decide(true, screen, work, new Size(1300, 1050));
        Assert.True(kiosk.Borderless);
        Assert.Equal(screen, kiosk.Bounds);

        // At a desk a 1000 by 1200 window is cut to the 1040-high work area and centred across it:
        // (1920-1000)/2 = 460.
        var desk = MainMenuKioskLayout.Decide(false, screen, work, new Size(1000, 1200));
        Assert.False(desk.Borderless);
        Assert.Equal(new Rectangle(460, 0, 1000, 1040), desk.Bounds);

        // With no work area the decision is empty.
        Assert.True(MainMenuKioskLayout.Decide(false, screen, Rectangle.Empty, new Size(1000, 800)).IsEmpty);

        // Full HD against the design client gives a scale between 1.07 and 1.08. The clamp keeps
        // scales from 0.5 to 4 and turns NaN into 1.
        float scale = MainMenuKioskLayout.ContentScale(new Size(1920, 1080), new Size(MainMenuKioskLayout.DesignClientWidth, MainMenuKioskLayout.DesignClientHeight));
        Assert.InRange(scale, 1.07f, 1.08f);
        Assert.Equal(0.5f, MainMenuKioskLayout.ClampContentScale(0.2f));
        Assert.Equal(4f, MainMenuKioskLayout.ClampContentScale(9f));
        Assert.Equal(1f, MainMenuKioskLayout.ClampContentScale(float.NaN));
    }

    [Fact]
    public void Login_card_closes_up_when_the_code_row_is_hidden_and_its_hint_stays_clear_when_scaled()
    {
        // With every row shown the button sits at 500, Setup and Church each follow at least a
        // button height below the row above, and the card ends at Church plus its height plus the
        // bottom pad.
        var full = LoginCodeFieldLayout.Place(showCode: true, showRemember: true, showSetup: true, showChurch: true);
        Assert.Equal(500, full.ButtonY);
        Assert.True(full.SetupY >= full.ButtonY + LoginCodeFieldLayout.ButtonHeight);
        Assert.True(full.ChurchY >= full.SetupY + LoginCodeFieldLayout.ButtonHeight);
        Assert.Equal(full.ChurchY + LoginCodeFieldLayout.ChurchHeight + LoginCodeFieldLayout.BottomPad, full.CardHeight);

        // Hiding the code row and the lower rows moves Remember up to 315 and the button to 363,
        // and the card ends at 363 + 48 + 14 = 425.
        var noCode = LoginCodeFieldLayout.Place(showCode: false, showRemember: true, showSetup: false, showChurch: false);
        Assert.Equal(315, noCode.RememberY);
        Assert.Equal(363, noCode.ButtonY);
        Assert.Equal(363 + 48 + 14, noCode.CardHeight);
        Assert.True(noCode.CardHeight < full.CardHeight);

        // The hint must stay clear at each common scale from 100% to 200%. A zero scale is
        // reported as a collision.
        foreach (float dpiScale in new[] { 1f, 1.25f, 1.5f, 1.75f, 2f })
            Assert.True(LoginCodeFieldLayout.HintClears(dpiScale), "hint collides at " + dpiScale);
        Assert.False(LoginCodeFieldLayout.HintClears(0f));
    }

    [Fact]
    public void Stream_cards_keep_their_buttons_inside_the_margins_at_any_width()
    {
        // At the design width of 450 the three 134-wide buttons sit at 16, 158 and 300: 16 + 134 +
        // 8 = 158, 158 + 134 + 8 = 300, and 300 + 134 = 434 = 450 - 16.
        var design = SaveStreamLayout.ThumbnailButtons(450, 10, 40);
        Assert.Equal(new[] { 16, 158, 300 }, new[] { design.Generate.X, design.FileOpen.X, design.ShowImages.X });
        Assert.Equal(134, design.Generate.Width);

        foreach (int width in new[] { 300, 450, 900 })
        {
            // At narrower and wider cards the margin comes from Margin, and the row keeps both
            // outer buttons inside it and all three in order without touching.
            int margin = SaveStreamLayout.Margin(width, SaveStreamLayout.ThumbnailCardWidth);
            var row = SaveStreamLayout.ThumbnailButtons(width, 10, 40);
            Assert.True(SaveStreamLayout.Inside(row.Generate, width, margin));
            Assert.True(SaveStreamLayout.Inside(row.ShowImages, width, margin));
            Assert.True(row.Generate.Right < row.FileOpen.Left && row.FileOpen.Right < row.ShowImages.Left);

            // The open button's right edge sits exactly at the card's right margin, and the path
            // box ends before that button starts.
            Rectangle open = SaveStreamLayout.AnnouncementsOpenButton(width, 10, 36);
            Rectangle path = SaveStreamLayout.PathBesideButton(width, SaveStreamLayout.AnnouncementsCardWidth, 10, 36, open);
            Assert.True(path.Right < open.Left);
            Assert.Equal(width - SaveStreamLayout.Margin(width, SaveStreamLayout.AnnouncementsCardWidth), open.Right);
        }
    }
    [Fact]
    public void Worship_add_item_panel_gives_every_palette_kind_its_fields_without_overlap()
    {
        // Every palette kind is laid out at 280 and 200 wide at normal scale and at 600 wide at
        // 1.5 scale. Boxes may reach 280 even when the panel is narrower.
        foreach (string kind in WorshipItemKinds.Palette)
        {
            // Each kind shows its own fields before the note, time and duration every kind shares.
            Assert.True(WorshipAddItemLayout.FieldNames(kind).Count > 3, "no fields for " + kind);
            foreach ((int width, float scale) in new[] { (280, 1f), (600, 1.5f), (200, 1f) })
            {
                var boxes = WorshipAddItemLayout.Arrange(width, scale, WorshipItemKinds.DefaultMain, new[] { WorshipItemKinds.Image, WorshipItemKinds.Pdf }, kind, 40);
                Assert.False(WorshipAddItemLayout.AnyOverlap(boxes), kind + " overlaps at " + width);
                Assert.True(boxes.All(b => b.X >= 0 && b.X + b.Width <= Math.Max(280, width)), kind + " runs off at " + width);
            }
        }
        // The web page kind and the "TEXT" kind must each list their own field among their names.
        Assert.Contains("TextWebUrl", WorshipAddItemLayout.FieldNames(WorshipItemKinds.WebPage));
        Assert.Contains("TextSlideBody", WorshipAddItemLayout.FieldNames("TEXT"));
    }

    // --- The shared person lookup: expense payee, background checks, overdue alert steps ----------

    private static int AddPerson(string first, string last)
    {
        // The email is built from the lower-cased first name, and the person is saved into a new
        // household named after the last name. A failed save shows its Problem in the assertion.
        var person = new PeopleDatabase.Person { FirstName = first, LastName = last, Email = first.ToLowerInvariant() + "@example.org" };
        HouseholdPersonSaveResult saved = HouseholdPersonSave.TrySave(person, AddPersonEntry.NewHousehold(last, "", "", "", "", "", "", ""), createHousehold: true);
        Assert.True(saved.Saved, saved.Problem);
        return saved.PersonId;
    }

    [Fact]
    public void Person_lookup_lists_matches_again_after_first_name_was_left_or_a_person_was_shown()
    {
        // Use points the shared database at a scratch database for this using block, and
        // ApplyStartupSchema creates its tables first. The two people share a last name so only
        // the first name can tell them apart.
        using (MariaScratch.Use("r6_uikit_lookup"))
        {
            ChurchDatabaseBootstrap.ApplyStartupSchema();
            int quentin = AddPerson("Quentin", "Lookupwick");
            AddPerson("Rosalind", "Lookupwick");
            using var form = new Form { Size = new Size(800, 400) };
            var picker = new PersonNameContactControl();
            // Placed as the expense request places its payee picker.
            picker.PlaceNamesOnly(form, 16, 16, 620);
            form.Show();

            // "Quen" opens the match list. After Preferred is filled from it, "Rosa" must still
            // find Rosalind, and accepting the highlighted match selects her.
            picker.FirstName = "Quen";
            picker.RefreshPeopleLookup();
            Assert.True(picker.MatchesOpen);
            // Leaving First Name copies it into the hidden Preferred box; the next name still finds its person.
            picker.FillPreferredFromFirst();
            picker.FirstName = "Rosa";
            picker.RefreshPeopleLookup();
            Assert.True(picker.AcceptHighlightedMatch());
            Assert.Equal("Rosalind", ((PeopleDatabase.Person)picker.SelectedMatch).FirstName);

            // A person shown after a save (background checks) leaves their preferred name behind too.
            picker.ShowPerson(PeopleDatabase.Instance.GetPersonById(quentin, false));
            picker.FirstName = "Rosa";
            picker.RefreshPeopleLookup();
            Assert.True(picker.MatchesOpen);
            form.Close();
        }
    }

    [Fact]
    public void Overdue_alert_person_steps_show_their_matches_whole_and_save_two_people_read_back()
    {
        using (MariaScratch.Use("r6_uikit_overdue"))
        {
            // Both people are added before the window opens, so its steps can find them.
            ChurchDatabaseBootstrap.ApplyStartupSchema();
            int quentin = AddPerson("Quentin", "Lookupwick");
            int rosalind = AddPerson("Rosalind", "Lookupwick");
            using var form = new FormOverdueAlerts();
            form.Show();
            // DoEvents lets the window's pending load work run before its controls are searched.
            Application.DoEvents();
            // Searches child controls at every depth and takes the first control with that name,
            // cast to the type asked for.
            T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];
            string[] typed = { "Quen", "Rosa" };
            for (int step = 0; step < 2; step++)
            {
                var picker = Find<PersonNameContactControl>(form, "PersonPicker" + step);
                // The default steps alert the assigned person and the pastor; both become "Who: person".
                picker.Parent.Controls.OfType<ComboBox>().Single().SelectedIndex = 2;
                picker.FirstName = typed[step];
                picker.RefreshPeopleLookup();
                // Only the match list of the step being edited should be visible. It must fit
                // inside its parent's client area, then its first match is picked.
                ListBox matches = form.Controls.Find("_matches", true).OfType<ListBox>().Single(list => list.Visible);
                Assert.True(matches.Parent.ClientRectangle.Contains(matches.Bounds), "the Matches list is cut off by " + matches.Parent.Name);
                matches.SelectedIndex = 0;
            }
            // The private Save handler is called through reflection, with the window as sender,
            // just as its button would call it.
            typeof(FormOverdueAlerts).GetMethod("ButtonSave_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(form, new object[] { form, EventArgs.Empty });

            // The stored steps must name Quentin first and Rosalind second, in the order they were
            // picked.
            Assert.Equal(new[] { quentin, rosalind }, PrineZoDatabase.Instance.ReadOverdueAlertSettings().Levels.Select(level => level.PersonId));
            // The steps are rebuilt from what was stored and show both people again.
            Assert.Equal(("Quentin", "Rosalind"), (Find<PersonNameContactControl>(form, "PersonPicker0").FirstName, Find<PersonNameContactControl>(form, "PersonPicker1").FirstName));
            form.Close();
        }
    }

    [Fact]
    public void A_dialog_closed_by_hiding_it_gives_its_owner_back_and_opens_inside_the_working_area()
    {
        // The owner sits at the top of the screen and is only 300 high. Centring the 900-high
        // dialog on it would give a top of (300-900)/2 = -300, above the screen.
        using var owner = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 0), Size = new Size(400, 300) };
        using var dialog = new Form { StartPosition = FormStartPosition.CenterParent, Size = new Size(300, 900) };
        owner.Show();
        // Hidden once shown, as the shared Prayer Requests window's Close hides it.
        dialog.Shown += (_, _) => dialog.BeginInvoke(new Action(dialog.Hide));
        // Hiding a modal dialog ends its ShowDialog, and after that the owner must be enabled
        // again.
        OwnedDialog.ShowDialogInFront(owner, dialog);
        Assert.True(owner.Enabled, "the owner stays disabled after its dialog returned");
        Assert.True(dialog.Top >= Screen.FromControl(owner).WorkingArea.Top, "the dialog opened above the screen at " + dialog.Top);
        owner.Close();
    }

    [Fact]
    public void A_browser_view_outlives_a_close_that_was_cancelled_and_goes_when_its_window_closes()
    {
        // Watch is attached before the window is shown, so the browser view's release follows that
        // window's close.
        using var form = new Form();
        var view = new Microsoft.Web.WebView2.WinForms.WebView2();
        form.Controls.Add(view);
        WebView2Release.Watch(view);
        form.Show();
        // As a window asking about unsaved changes does when the answer is Cancel.
        bool keepOpen = true;
        // The handler reads keepOpen on each close, so the first close is cancelled and the second
        // goes through.
        form.FormClosing += (_, e) => e.Cancel = keepOpen;
        form.Close();
        Assert.False(view.IsDisposed, "the browser view was closed while its window stayed open");
        keepOpen = false;
        form.Close();
        Assert.True(view.IsDisposed);
    }

    [Fact]
    public void A_shared_window_left_disabled_opens_over_a_dialog_and_each_usable_window_is_usable_after_both_hide()
    {
        // The shared window is shown once and hidden before the test starts, so it already has a
        // handle when it is later shown as a dialog.
        using var main = new Form();
        using var other = new Form();
        using var shared = new Form();
        using var outer = new Form();
        main.Show();
        other.Show();
        shared.Show();
        shared.Hide();
        // As Prayer Requests and Visitor do, each window closes by hiding itself.
        bool sharedUsable = false;
        string refused = null;
        // Each time the shared window becomes visible, a queued call records whether it is enabled
        // and hides it, which ends its dialog.
        shared.VisibleChanged += (_, _) =>
        {
            if (shared.Visible) shared.BeginInvoke(new Action(() => { sharedUsable = shared.Enabled; shared.Hide(); }));
        };
        // The queued call opens the shared window as a dialog over the outer dialog, then hides
        // the outer one, which ends the dialog opened on main.
        outer.Shown += (_, _) => outer.BeginInvoke(new Action(() =>
        {
            // ShowDialog throws InvalidOperationException for a window that is disabled or already
            // visible. The message is kept so the assertion can show it.
            try { OwnedDialog.ShowDialogInFront(outer, shared); }
            catch (InvalidOperationException ex) { refused = ex.Message; }
            outer.Hide();
        }));
        OwnedDialog.ShowDialogInFront(main, outer);
        Assert.Null(refused);
        Assert.True(sharedUsable, "the shared window did not open over the dialog, or opened disabled");
        // Once both dialogs are over, main, the other window and the shared window must all be
        // enabled again.
        Assert.True(main.Enabled && other.Enabled && shared.Enabled, $"left disabled: main {!main.Enabled}, other {!other.Enabled}, shared {!shared.Enabled}");
        other.Close();
        main.Close();
    }
}
