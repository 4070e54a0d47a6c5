/*
 * Sizes and positions the people form's controls: fixed-size labels, input boxes and pill buttons,
 * the wrapping category toggles with the death date below them, the buttons and newsletter area,
 * and the address, comments and middle-column cards. Most placement goes through Place, which sets
 * bounds only for a live control with a positive size and anchors it top-left. ShiftBy and
 * ShiftDown move groups of cards vertically so the stacks keep their spacing.
 * OpenAddressAndWebsite runs the column passes in a fixed order, because each one reads bottoms
 * set by the one before.
 */
using System.Security.Cryptography;
using PrineZo.UI;
using LorleVel.HostedDb;
using LorleVel.Tithely;

namespace PrineZo.Forms {
public partial class FormPeople : Form {
    /// <summary>
    /// Scans only the direct children of _moreDetailsPanel and returns the first label whose text
    /// matches exactly (ordinal, case-sensitive). Returns null when the panel does not exist or
    /// nothing matches.
    /// </summary>
    private Label FindDetailLabel(string caption) {
        if (_moreDetailsPanel == null) {
            return null;
        }
        foreach (Control child in _moreDetailsPanel.Controls) {
            if (child is Label label && string.Equals(label.Text, caption, StringComparison.Ordinal)) {
                return label;
            }
        }
        return null;
    }

    private void PlaceBirthYear() {
        if (_birthDate == null || _birthYear == null) {
            return;
        }
        Rectangle dateBounds = _birthDate.Bounds;
        // Gives the year box a third of the picker's width, clamped to 64..84, and the date keeps
        // the rest less a 6px gap, at least 72. Example: a width of 240 gives a year of 80 and a
        // date of 154, and the year starts at X+160. At a width of 120 the minimums (64 and 72)
        // make the pair wider than the original.
        int yearWidth = Math.Min(84, Math.Max(64, dateBounds.Width / 3));
        int dateWidth = Math.Max(72, dateBounds.Width - yearWidth - 6);
        _birthDate.Format = DateTimePickerFormat.Custom;
        // The picker shows only month and day, because the year is shown in _birthYear. That box
        // copies the picker's font so the two match.
        _birthDate.CustomFormat = "MMMM d";
        _birthDate.Bounds = new Rectangle(dateBounds.X, dateBounds.Y, dateWidth, dateBounds.Height);
        _birthYear.Font = _birthDate.Font;
        _birthYear.Bounds = new Rectangle(dateBounds.X + dateWidth + 6, dateBounds.Y, yearWidth, dateBounds.Height);
    }

    private void StretchPageTitle() {
        if (LabelPageTitle == null || RockHeaderBar == null) {
            return;
        }
        // The title starts 16px right of the schedules button, or at 280 when that button is
        // absent. It fills the header bar up to a 16px right margin, and is never narrower than
        // 80.
        int x = ButtonTeamsSchedules == null ? 280 : ButtonTeamsSchedules.Right + 16;
        LabelPageTitle.SetBounds(x, 12, Math.Max(80, RockHeaderBar.ClientSize.Width - x - 16), 40);
    }

    private string LongestNewsletterCaption() {
        // Starts from the newsletter caption, or the localized fallback when that checkbox is
        // missing. Compares rendered widths from PeopleFormLayout.ToggleWidth, not character
        // counts, and skips null or empty captions.
        string longest = _peopleNewsletter?.Text ?? Strings.Get("Newsletter_CheckNewsletterEmail");
        foreach (string caption in new[] { _peopleAllowEmail?.Text, _peopleAllowText?.Text, _peopleAllowCall?.Text }) {
            if (!string.IsNullOrEmpty(caption) && PeopleFormLayout.ToggleWidth(caption) > PeopleFormLayout.ToggleWidth(longest)) {
                longest = caption;
            }
        }
        return longest ?? string.Empty;
    }

    /// <summary>
    /// Locks the label to one ellipsized line; embedded line breaks become spaces so the text
    /// cannot wrap. The old minimum and maximum sizes are cleared first so they cannot clamp the
    /// new bounds. The maximum is set only after placing.
    /// </summary>
    private static void PinLabel(Label label, Rectangle bounds) {
        label.AutoSize = false;
        label.AutoEllipsis = true;
        label.UseMnemonic = false;
        label.MinimumSize = Size.Empty;
        label.MaximumSize = Size.Empty;
        label.TextAlign = ContentAlignment.MiddleLeft;
        if (label.Text.Contains('\n') || label.Text.Contains('\r')) {
            label.Text = OneLine(label.Text);
        }
        Place(label, bounds);
        label.MaximumSize = bounds.Size;
    }

    private static void PinBox(Control box, Rectangle bounds, float designPoints) {
        box.MinimumSize = Size.Empty;
        box.MaximumSize = Size.Empty;
        // Picks the font size from the box height. At 40 or more it uses the design size, at
        // 32..39 it caps at 16, at 26..31 at 14, and below that at 12. Example: a design size of
        // 18 and a height of 30 give 14.
        float sized = bounds.Height >= 40
            ? designPoints
            : bounds.Height >= 32
                ? Math.Min(designPoints, 16f)
                : bounds.Height >= 26
            ? Math.Min(designPoints, 14f)
            : Math.Min(designPoints, 12f);
        // Creates a new Font only when the size differs by more than 0.2pt. A replacement is
        // always Segoe UI, whatever family the box had.
        if (Math.Abs(box.Font.SizeInPoints - sized) > 0.2f) {
            box.Font = new Font("Segoe UI", sized);
        }
        if (box is ComboBox combo) {
            // Combo items get the bounds height less 8, at least 16; for example, a height of 40
            // gives an item height of 32.
            combo.IntegralHeight = false;
            combo.ItemHeight = Math.Max(16, bounds.Height - 8);
        }
        Place(box, bounds);
        box.MaximumSize = bounds.Size;
    }

    private static void PinPill(RockPillButton button, Rectangle bounds) {
        if (button == null) {
            return;
        }
        button.MinimumSize = Size.Empty;
        button.MaximumSize = Size.Empty;
        button.CenterText = true;
        Place(button, bounds);
        button.MaximumSize = bounds.Size;
    }

    /// <summary>
    /// "\r\n" is replaced first so that a Windows line break becomes one space, not two.
    /// </summary>
    private static string OneLine(string text) {
        if (string.IsNullOrEmpty(text)) {
            return string.Empty;
        }
        return text.Replace("\r\n", " ", StringComparison.Ordinal)
            .Replace("\n", " ", StringComparison.Ordinal)
            .Replace("\r", " ", StringComparison.Ordinal);
    }

    // A More Details caption, found by its text (added when missing) and pinned to the given bounds.
    private Label PinLabel(string caption, int x, int y, int width, int height) {
        Label label = FindDetailLabel(caption);
        if (label == null) {
            // A missing caption gets a new label, which is added to _moreDetailsPanel when that
            // panel exists. If it doesn't, the label is still pinned and returned without a
            // parent.
            label = DetailLabel(caption, x, width);
            _moreDetailsPanel?.Controls.Add(label);
        }
        PinLabel(label, new Rectangle(x, y, width, height));
        Place(label, new Rectangle(x, y, width, height));
        return label;
    }

    private static void Place(Control control, int x, int y, int width, int height) => Place(control, new Rectangle(x, y, width, height));

    /// <summary>
    /// Ignores null or disposed controls and empty or negative sizes. Anchoring to left and top
    /// keeps later parent resizes from stretching the control, and Bounds is written only when it
    /// changed.
    /// </summary>
    private static void Place(Control control, Rectangle bounds) {
        if (control == null || control.IsDisposed || bounds.Width <= 0 || bounds.Height <= 0) {
            return;
        }
        control.Anchor = AnchorStyles.Left | AnchorStyles.Top;
        if (control.Bounds != bounds) {
            control.Bounds = bounds;
        }
    }

    private void PlaceCategoryToggles(PeopleFormLayout.BodyPlan plan) {
        if (_categoryFlow == null) {
            // The flow panel is created once and added to PanelBody. Later calls reuse it and only
            // rebuild its contents.
            _categoryFlow = new FlowLayoutPanel {
                Name = "FlowPeopleCategory",
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true,
                AutoSize = false,
                BackColor = RockTheme.Page,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            PanelBody.Controls.Add(_categoryFlow);
        }
        // The flow fills the gap between the contact and keyboard areas, with 10px on each side.
        // It is at least 40 wide and at least 48 or the contact height tall.
        int left = plan.Contact.Right + 10;
        int right = plan.Keyboard.Left - 10;
        int width = Math.Max(40, right - left);
        _categoryFlow.SetBounds(left, plan.Contact.Top, width, Math.Max(plan.Contact.Height, 48));
        // Toggles are cleared and added again in a fixed order, so the wrap order is always:
        // church member, member since, prospect, unconfirmed, deceased.
        _categoryFlow.Controls.Clear();

        List<Size> sizes = new List<Size>();
        AddCategoryToggle(CheckBoxChurchMember, width, sizes);
        AddMemberSince(width, sizes);
        if (_prospect != null) {
            _prospect.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            AddCategoryToggle(_prospect, width, sizes);
        }
        if (_unconfirmed != null) {
            _unconfirmed.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            AddCategoryToggle(_unconfirmed, width, sizes);
        }
        if (_deceasedToggle != null) {
            _deceasedToggle.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            AddCategoryToggle(_deceasedToggle, width, sizes);
        }

        _categoryFlow.ResumeLayout(true);
        // The flow only grows to fit its wrapped rows plus 8px and never shrinks below the height
        // set above. Example: rows totalling 90 in a 48px flow make it 98.
        int rowHeight = PeopleFormLayout.WrappedRowHeight(width, sizes);
        if (rowHeight + 8 > _categoryFlow.Height) {
            _categoryFlow.Height = rowHeight + 8;
        }
        _categoryFlow.BringToFront();
        if (_deathPanel != null) {
            // The death date sits 8px under the flow, matching its left edge and width, and is 72
            // tall.
            PlaceDeathDate(new Rectangle(_categoryFlow.Left, _categoryFlow.Bottom + 8, Math.Max(40, _categoryFlow.Width), 72));
        }
    }

    private void PlaceShowDeceased(PeopleFormLayout.BodyPlan plan, string longest) {
        if (_showDeceased == null) {
            Place(ButtonPersonRemove, plan.Remove);
            Place(ButtonImportCsv, plan.Import);
            Place(ButtonMemberInvite, plan.Invite);
            PlaceNewsletter(plan.Newsletter, longest);
            return;
        }
        // The toggle takes the Remove button's height clamped to 40..56, and everything it
        // displaces moves down by that plus 6.
        int toggleHeight = Math.Min(56, Math.Max(40, plan.Remove.Height));
        int gap = toggleHeight + 6;
        Rectangle newsletter = plan.Newsletter;
        // If pushing the newsletter down would leave it under 72px, the buttons stay put and the
        // toggle is placed at the top of the newsletter area instead. Example: Remove 48 gives a
        // gap of 54, and a newsletter of 120 would drop to 66. The toggle then gets max(36, 120/5)
        // = 36, and the newsletter moves down 40 and becomes 80 tall.
        if (newsletter.Height - gap < 72) {
            Place(ButtonPersonRemove, plan.Remove);
            Place(ButtonImportCsv, plan.Import);
            Place(ButtonMemberInvite, plan.Invite);
            int shown = Math.Min(toggleHeight, Math.Max(36, newsletter.Height / 5));
            Place(_showDeceased, new Rectangle(newsletter.X, newsletter.Y, newsletter.Width, shown));
            newsletter.Y += shown + 4;
            newsletter.Height = Math.Max(40, newsletter.Height - shown - 4);
            PlaceNewsletter(newsletter, longest);
            return;
        }
        Place(_showDeceased, new Rectangle(plan.Remove.X, plan.Remove.Y, plan.Remove.Width, toggleHeight));
        Place(ButtonPersonRemove, MovedDown(plan.Remove, gap));
        Place(ButtonImportCsv, MovedDown(plan.Import, gap));
        Place(ButtonMemberInvite, MovedDown(plan.Invite, gap));
        newsletter.Y += gap;
        newsletter.Height -= gap;
        PlaceNewsletter(newsletter, longest);
    }

    /// <summary>
    /// Rectangle is a struct, so only the copy is moved and the plan's own rectangle stays
    /// unchanged.
    /// </summary>
    private static Rectangle MovedDown(Rectangle bounds, int delta) {
        bounds.Y += delta;
        return bounds;
    }

    private void PullPeopleColumnInside() {
        // The column must end 4px above the body's bottom. Only visible, live and non-empty cards
        // count, and overflow is measured from the last card's bottom.
        int bottom = PanelBody.ClientSize.Height - 4;
        Control[] column = new Control[] { GroupBoxPhysicalAddress, label9, TextBoxPersonComments };
        List<Control> visible = new List<Control>();
        foreach (Control card in column) {
            if (card != null && !card.IsDisposed && card.Visible && card.Height > 0 && card.Width > 0) {
                visible.Add(card);
            }
        }
        if (visible.Count == 0) {
            return;
        }
        int overflow = visible[visible.Count - 1].Bottom - bottom;
        for (int i = visible.Count - 1; i >= 0 && overflow > 0; i--) {
            Control card = visible[i];
            // The loop works from the bottom up, shrinking each card no lower than its floor: 36
            // for the comments label, 96 for the comments box, and the larger of 100 and the
            // cached address height for the address card. Each shrink moves the cards below up by
            // the same amount. Example: an overflow of 50 with a 130px comments box shrinks it by
            // 34, leaving 16 for the cards above.
            int floor = ReferenceEquals(card, label9) ? 36 : ReferenceEquals(card, TextBoxPersonComments) ? 96 : ReferenceEquals(card, GroupBoxPhysicalAddress) ? Math.Max(100, _addressCardHeight) : ReferenceEquals(card, GroupBoxWebsiteAccess) ? 64 : 40;
            int shrink = Math.Min(overflow, Math.Max(0, card.Height - floor));
            if (shrink <= 0) {
                continue;
            }
            card.Height -= shrink;
            overflow -= shrink;
            for (int j = i + 1; j < visible.Count; j++) {
                visible[j].Top -= shrink;
            }
        }
    }

    private void AddCategoryToggle(CheckBox toggle, int hostWidth, List<Size> sizes) {
        SizeCategoryToggle(toggle, hostWidth);
        _categoryFlow.Controls.Add(toggle);
        // Each recorded size includes the toggle's margins, so WrappedRowHeight sees the space the
        // flow really uses.
        sizes.Add(new Size(toggle.Width + toggle.Margin.Horizontal, toggle.Height + toggle.Margin.Vertical));
    }

    private void KeepDeathDateClear() {
        // The occupied area is the union of the visible category flow and death panel. The death
        // panel is first moved back under the flow.
        Rectangle used = Rectangle.Empty;
        if (_categoryFlow != null && _categoryFlow.Visible && _categoryFlow.Width > 0 && _categoryFlow.Height > 0) {
            used = _categoryFlow.Bounds;
        }
        if (_deathPanel != null && _deathPanel.Visible && _categoryFlow != null && _categoryFlow.Width > 0) {
            PlaceDeathDate(new Rectangle(_categoryFlow.Left, _categoryFlow.Bottom + 8, Math.Max(40, _categoryFlow.Width), 72));
        }
        if (_deathPanel != null && _deathPanel.Visible && _deathPanel.Width > 0 && _deathPanel.Height > 0) {
            used = used.IsEmpty ? _deathPanel.Bounds : Rectangle.Union(used, _deathPanel.Bounds);
        }
        // Hidden cards are passed as empty rectangles, and the classes card is measured at its
        // preferred height, not its current one.
        Rectangle followBounds = _personTaskCard == null || !_personTaskCard.Visible ? Rectangle.Empty : _personTaskCard.Bounds;
        Rectangle classBounds = _classAge == null || !_classAge.Visible ? Rectangle.Empty : _classAge.Bounds;
        if (_classAge != null && _classAge.Visible && classBounds.Width > 0) {
            classBounds.Height = _classAge.PreferredCardHeight();
        }
        Rectangle websiteBounds = GroupBoxWebsiteAccess.Visible ? GroupBoxWebsiteAccess.Bounds : Rectangle.Empty;
        // The website card must be at least 160 tall, or reach 12px past the bottom of its field
        // table.
        int websiteFloor = 160;
        if (_websiteTable != null) {
            websiteFloor = Math.Max(160, _websiteTable.Bottom + 12);
        }
        PeopleFormLayout.DeathClearance cleared = PeopleFormLayout.StackMiddleColumn(used, followBounds, classBounds, websiteBounds, 156, 0, websiteFloor);
        // Each rectangle from StackMiddleColumn is applied only when it has a positive width and
        // height, so a zero-sized result leaves that card where it was.
        if (_personTaskCard != null) {
            if (cleared.FollowUp.Width > 0) {
                if (cleared.FollowUp.Height > 0) {
                    PlaceFollowUp(cleared.FollowUp);
                }
            }
        }
        if (_classAge != null && _classAge.Visible) {
            if (cleared.Classes.Width > 0) {
                if (cleared.Classes.Height > 0) {
                    Place(_classAge, cleared.Classes);
                }
            }
        }
        if (cleared.Website.Width > 0) {
            if (cleared.Website.Height > 0) {
                Place(GroupBoxWebsiteAccess, cleared.Website);
                PlaceWebsiteFields();
                int websiteExtent = _websiteTable == null ? 0 : _websiteTable.Bottom + 8;
                // Scrolling turns on only when the table's bottom plus 8 exceeds the client height
                // by more than 1px. Example: a table bottom of 300 in a 280px client area gives a
                // scroll height of 308.
                bool scroll = websiteExtent > GroupBoxWebsiteAccess.ClientSize.Height + 1;
                GroupBoxWebsiteAccess.AutoScroll = scroll;
                GroupBoxWebsiteAccess.AutoScrollMinSize = scroll ? new Size(0, websiteExtent) : Size.Empty;
            }
        }
    }

    /// <summary>
    /// The order matters: the death-date shift moves the address card, the comments are seated
    /// under the new address bottom, and the website card grows last.
    /// </summary>
    private void OpenAddressAndWebsite() {
        ShiftColumnForDeathDate();
        FitAddressCard();
        SeatComments();
        GrowCard(GroupBoxWebsiteAccess, _websiteTable);
    }

    private void FitAddressCard() {
        if (_addressTable == null) {
            return;
        }
        // Uses the table's own height, or the cached height when the table reports zero. The
        // result is capped at the card's current height and is at least 40, so this never grows
        // the card. The cache also serves as the address floor in PullPeopleColumnInside.
        int content = _addressTable.Height > 0 ? _addressTable.Height : _addressCardHeight;
        int available = GroupBoxPhysicalAddress.Height;
        if (available > 0 && content > available) {
            content = available;
        }
        _addressCardHeight = Math.Max(40, content);
        GroupBoxPhysicalAddress.Height = _addressCardHeight;
    }

    private void SeatComments() {
        label9.AutoSize = false;
        label9.AutoEllipsis = false;
        label9.UseMnemonic = false;
        label9.TextAlign = ContentAlignment.MiddleLeft;
        // The caption label sits 8px under the address card and is at least 36 tall, and the
        // comments box starts 4px below it.
        int labelHeight = Math.Max(36, label9.PreferredSize.Height);
        label9.Height = labelHeight;
        label9.Top = GroupBoxPhysicalAddress.Bottom + 8;
        TextBoxPersonComments.Top = label9.Bottom + 4;
        int available = PanelBody.ClientSize.Height - TextBoxPersonComments.Top - 4;
        int height = TextBoxPersonComments.Height;
        // With at least 120px free, the box is at least 120 tall. With 96..119 free, it is at
        // least 96 but capped at the space available. Below that it takes the space available but
        // no less than 48, so it can overflow. Example: 100 free and a height of 80 give 96.
        if (available >= 120) {
            height = Math.Max(height, 120);
        } else if (available >= 96) {
            height = Math.Min(available, Math.Max(height, 96));
        } else {
            height = Math.Max(48, available);
        }
        TextBoxPersonComments.Height = height;
        // Unless the cards form a middle column, the follow-up card and the cards below it move
        // together, up or down, so that the follow-up starts 8px under the comments box.
        if (!MiddleColumnCards() && _personTaskCard != null && _personTaskCard.Visible) {
            int commentsDrop = TextBoxPersonComments.Bottom + 8 - _personTaskCard.Top;
            ShiftBy(commentsDrop, _personTaskCard, _classAge, GroupBoxWebsiteAccess);
        }
    }

    private bool MiddleColumnCards() {
        return _personTaskCard != null && _categoryFlow != null && PeopleFormLayout.IsMiddleColumn(_categoryFlow.Bounds, _personTaskCard.Bounds);
    }

    private void ShiftColumnForDeathDate() {
        Control leftDeath = null;
        // Checks the death panel first, then the category flow, looking for a control that
        // overlaps the address card horizontally and reaches below its top. The column is pushed
        // down to 8px past that control's bottom.
        if (_deathPanel != null && _deathPanel.Visible && _deathPanel.Bottom > GroupBoxPhysicalAddress.Top && SharesWidth(_deathPanel.Bounds, GroupBoxPhysicalAddress.Bounds)) {
            leftDeath = _deathPanel;
        } else if (_categoryFlow != null && _categoryFlow.Visible && _categoryFlow.Bottom > GroupBoxPhysicalAddress.Top && SharesWidth(_categoryFlow.Bounds, GroupBoxPhysicalAddress.Bounds)) {
            leftDeath = _categoryFlow;
        }
        if (leftDeath == null) {
            return;
        }
        int shift = leftDeath.Bottom - GroupBoxPhysicalAddress.Top + 8;
        // In the middle-column layout only the left column moves; otherwise the follow-up, classes
        // and website cards move too.
        if (MiddleColumnCards()) {
            ShiftDown(shift, label9, TextBoxPersonComments, GroupBoxPhysicalAddress);
            return;
        }
        ShiftDown(shift, label9, TextBoxPersonComments, GroupBoxPhysicalAddress, _personTaskCard, _classAge, GroupBoxWebsiteAccess);
    }

    private static bool SharesWidth(Rectangle left, Rectangle right) {
        // The two rectangles must overlap by more than 4px, so touching edges do not count.
        // Example: 0..100 and 97..200 overlap by 3 and return false.
        return left.Width > 0 && right.Width > 0 && left.Left < right.Right - 4 && right.Left < left.Right - 4;
    }

    private static void SizeCategoryToggle(Control toggle, int hostWidth) {
        toggle.AutoSize = false;
        Size preferred = toggle.GetPreferredSize(Size.Empty);
        // The unconstrained preferred size is used when it fits the host width. Otherwise the
        // toggle is measured again at that width (at least 40). Minimum, maximum and size are all
        // set to the result to lock it.
        Size size = preferred.Width <= hostWidth ? preferred : toggle.GetPreferredSize(new Size(Math.Max(40, hostWidth), 0));
        toggle.MinimumSize = size;
        toggle.MaximumSize = size;
        toggle.Size = size;
        toggle.Margin = new Padding(0, 0, 8, 4);
    }

    private static void GrowCard(Control card, Control content, params Control[] below) {
        if (content == null) {
            return;
        }
        // Measures the content at the card's client width and compares it with the card's outer
        // height. The card only grows, and the controls passed after it move down by the same
        // amount.
        int preferred = content.GetPreferredSize(new Size(Math.Max(1, card.ClientSize.Width), 0)).Height;
        if (preferred <= card.Height) {
            return;
        }
        int delta = preferred - card.Height;
        card.Height = preferred;
        ShiftDown(delta, below);
    }

    private static void ShiftDown(int delta, params Control[] controls) {
        // ShiftDown ignores zero or negative amounts, while ShiftBy moves in either direction and
        // skips null or disposed controls.
        if (delta <= 0) {
            return;
        }
        ShiftBy(delta, controls);
    }

    private static void ShiftBy(int delta, params Control[] controls) {
        if (delta == 0) {
            return;
        }
        foreach (Control control in controls) {
            if (control != null && !control.IsDisposed) {
                control.Top += delta;
            }
        }
    }

    private static void SizeAddressLabel(Label label, int width, int height) {
        label.Text = OneLine(label.Text);
        label.AutoSize = false;
        label.AutoEllipsis = false;
        label.UseMnemonic = false;
        label.Dock = DockStyle.None;
        label.Anchor = AnchorStyles.Left;
        label.TextAlign = ContentAlignment.MiddleLeft;
        label.Padding = Padding.Empty;
        label.Margin = new Padding(0, 0, 8, 0);
        // Width and height are clamped to at least 1, and the label is fixed at exactly that size,
        // single-line and without ellipsis.
        int safeWidth = Math.Max(1, width);
        int safeHeight = Math.Max(1, height);
        label.MinimumSize = new Size(safeWidth, safeHeight);
        label.MaximumSize = new Size(safeWidth, safeHeight);
        label.Size = new Size(safeWidth, safeHeight);
    }

    private static void PrepareWrappingLabel(Label label, int maxWidth) {
        label.Text = OneLine(label.Text);
        label.AutoSize = true;
        label.AutoEllipsis = false;
        label.UseMnemonic = false;
        label.Dock = DockStyle.Fill;
        label.TextAlign = ContentAlignment.MiddleLeft;
        label.Margin = new Padding(0, 2, 8, 2);
        label.MinimumSize = Size.Empty;
        label.MaximumSize = Size.Empty;
        Size preferred = label.PreferredSize;
        // Only when maxWidth is above 40 and the one-line text is wider does the label get a width
        // cap. It is then measured again at that width to get its wrapped height. The result
        // becomes the minimum size, so the label keeps it.
        if (maxWidth > 40 && preferred.Width > maxWidth) {
            label.MaximumSize = new Size(maxWidth, 0);
            preferred = label.GetPreferredSize(new Size(maxWidth, 0));
        }
        label.MinimumSize = new Size(preferred.Width, preferred.Height);
    }

    private static int TitleClearance(Control card) {
        // Returns 34px at 96 DPI, scaled linearly, with any lower DPI treated as 96. Example: 144
        // DPI gives 51.
        int dpi = card.DeviceDpi < 96 ? 96 : card.DeviceDpi;
        return Math.Max(1, (int)Math.Round(34f * (dpi / 96f)));
    }

    private void SizePeoplePill(RockPillButton button, bool reserveBadge) {
        button.Font = PeoplePillFont;
        button.CenterText = true;
        button.AutoSize = false;
        int textWidth = TextWidth(button.Text, PeoplePillFont);
        int horizontalPadding = 18;
        // The pill is the text width plus 18px on each side, and 48 tall. With a badge it is at
        // least wide enough for the text plus a badge's width on each side plus 16, and 56 tall.
        // Example: a text width of 80 and a badge width of 24 give max(116, 144) = 144.
        int width = textWidth + horizontalPadding * 2;
        int height = 37 + 11;
        if (reserveBadge && _followUpDue != null) {
            using (Font badgeFont = new Font("Segoe UI Semibold", 9f, FontStyle.Bold)) {
                int badgeWidth = TextWidth(_followUpDue.Text, badgeFont) + 10;
                width = Math.Max(width, textWidth + badgeWidth * 2 + 16);
                height = 37 + 19;
            }
        }
        button.Margin = new Padding(0, 0, 12, 8);
        button.MinimumSize = new Size(width, height);
        button.MaximumSize = new Size(width, height);
        button.Size = new Size(width, height);
    }

    private static void SizeRightPill(RockPillButton button) {
        button.CenterText = true;
        // Fonts under 14.5pt are replaced with the shared pill font, and the pill is at least 88
        // by 48.
        if (button.Font.SizeInPoints < 14.5f) {
            button.Font = PeoplePillFont;
        }
        button.AutoSize = false;
        Size preferred = button.GetPreferredSize(Size.Empty);
        int width = Math.Max(88, preferred.Width);
        int height = Math.Max(48, preferred.Height);
        button.MinimumSize = new Size(width, height);
        button.MaximumSize = new Size(width, height);
        button.Size = new Size(width, height);
    }

    private static void PlaceRightPill(RockPillButton button, ref int right, int y) {
        // Lays out pills right to left: the pill's right edge sits at the cursor, and the ref
        // cursor then moves past it and a 12px gap. Example: cursor 900 and width 100 give x = 800
        // and a cursor of 788.
        right -= button.Width;
        button.Location = new Point(right, y);
        right -= 12;
        button.BringToFront();
    }

    private static void AddBarPill(List<RockPillButton> buttons, RockPillButton button) {
        if (button == null) {
            return;
        }
        // Hidden or blank-text pills are removed from their parent rather than listed, so they
        // take no space in the bar.
        if (!button.Visible || string.IsNullOrWhiteSpace(button.Text)) {
            if (button.Parent != null) {
                button.Parent.Controls.Remove(button);
            }
            return;
        }
        buttons.Add(button);
    }

    private static int TextWidth(string text, Font font) {
        if (string.IsNullOrEmpty(text))
            return 0;
        // Measures one unwrapped line with no padding and with "&" drawn literally rather than as
        // a mnemonic. Null or empty text is 0 wide.
        return TextRenderer.MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
    }
}
}
