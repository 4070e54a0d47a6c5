/*
 * Layout arithmetic for the people form: each public method takes pixel sizes and returns
 * rectangles or sizes, and no state carries over between calls apart from the static floor table.
 * WorkingWindow and the minimum-size helpers size the window from a monitor's working area. Plan
 * then lays out the body. Clients at least 1280 px wide and 600 px tall get the three-column
 * PlanRoomy; smaller ones get a single column beside a rail. Both plans shrink rows step by step
 * towards fixed floors until the stacks fit the height, then give spare height back. The Place…
 * methods lay controls out inside one card of a given size, Fits checks a finished BodyPlan for
 * controls that leave the client or overlap, and ChooseAddress picks the address arrangement that
 * both PlanRoomy's height budget and PlaceAddress rely on.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo.UI
{
    /// <summary>
    /// The window size and the column stacks of the people form, worked out from the
    /// working area of the monitor the form is on, so that no control is clipped or
    /// overlaps another at any size or text scale.
    /// </summary>
    public static class PeopleFormLayout
    {
        /// <summary>
        /// 10 px spacing: the gap between stacked cards in the compact plan, the x inset of address
        /// lines in PlaceAddress and PlaceWebsite, and the least headroom BadgeOnCorner needs above
        /// a caption before it will seat a badge there.
        /// </summary>
        public const int Gap = 10;
        /// <summary>
        /// Starting outer margin of the compact plan; ShrinkColumn can take it down as far as 4 px
        /// in its last tier.
        /// </summary>
        public const int Margin = 12;
        /// <summary>
        /// Client size at 96 dpi that WorkingWindow aims for before clipping to the monitor; it is
        /// multiplied by dpi/96 on scaled displays.
        /// </summary>
        public const int NormalClientWidth = 1860;
        /// <summary>
        /// Besides being the target client height, Plan compares the client width against this
        /// 1280, so any client at least 1280 px wide (and 600 px tall) takes the roomy plan.
        /// </summary>
        public const int NormalClientHeight = 1280;
        /// <summary>
        /// Kept free on each side of the window when the monitor is wider than 368 px; the card
        /// methods also use this 24 as a floor for several widths.
        /// </summary>
        public const int ScreenMargin = 24;
        /// <summary>
        /// Vertical gap that StackMiddleColumn leaves between the follow-up, classes and website
        /// cards.
        /// </summary>
        public const int MiddleGap = 8;
        /// <summary>
        /// Height of an address field at the 20 pt face; AddressFieldHeightFor(20) gives the same
        /// 43.
        /// </summary>
        public const int AddressFieldHeightPx = 43;
        public const int AddressRowGap = 8;
        /// <summary>
        /// Besides the comments caption height, this 36 is the floor for role-toggle widths, badge
        /// widths, bar-button widths and the cap of AddressMicGutter.
        /// </summary>
        public const int CommentsLabelHeight = 36;
        /// <summary>
        /// 120 px: the comments box height the compact plan grows towards, and a floor used for
        /// several other heights and widths.
        /// </summary>
        public const int CommentsBoxHeight = 120;
        public const int AddressFieldMinWidth = 84;
        /// <summary>
        /// Caption widths in pixels at 16 pt that ChooseStandardAddress passes as each address
        /// part's label width.
        /// </summary>
        public const int WidestCountryLabel = 80;
        public const int WidestStateLabel = 160;
        public const int WidestZipLabel = 130;
        public const int WidestStreetLabel = 70;
        public const int WidestCityLabel = 50;
        public const int WidestAptLabel = 130;
        /// <summary>
        /// Sample values whose estimated 20 pt widths (via EstimateTextWidth) set the room each
        /// address field must give its value.
        /// </summary>
        public const string WidestStreetValue = "2817 Oakmoore Bend Rd";
        public const string WidestAptValue = "Bldg 12 Unit 4";
        public const string WidestCityValue = "Millborough";
        public const string WidestZipValue = "01310-100";
        public const string WidestCountryValue = "Saint Vincent and the Grenadines - VC";
        public const string WidestRegionValue = "Dadra and Nagar Haveli and Daman and Diu - DH";
        public const int AddressValueSlack = 12;
        /// <summary>
        /// Width a list field (State or Country) needs beyond its text; BuildAddress adds it to
        /// list cells and DisplayWidth subtracts it.
        /// </summary>
        public const int AddressListChrome = 20;
        /// <summary>
        /// Width a plain text field needs beyond its text, subtracted by DisplayWidth for non-list
        /// parts.
        /// </summary>
        public const int AddressTextChrome = 8;
        /// <summary>
        /// Upper bound on the suggested-classes card, applied by SuggestedClassesHeight and
        /// StackMiddleColumn.
        /// </summary>
        public const int SuggestedClassesMinHeight = 528;
        /// <summary>
        /// Least height of the suggested-classes card, even when its list is empty.
        /// </summary>
        public const int SuggestedClassesEmptyHeight = 80;

        /// <summary>
        /// Centres a window in the working area. Its client is the dpi-scaled normal size clipped
        /// to what the monitor leaves once border and margins are taken off. Example at 96 dpi: a
        /// 1920×1080 area with a 16×39 border leaves 1904×1041, then 1856×1025 after margins. The
        /// client becomes 1856×1025 and the window 1872×1064 at (24, 8) relative to the area.
        /// </summary>
        public static Rectangle WorkingWindow(Rectangle workingArea, Size border, int dpi = 96)
        {
            // A degenerate working area is handed back untouched rather than producing a negative
            // window.
            if (workingArea.Width < 1 || workingArea.Height < 1)
            {
                return workingArea;
            }

            // Scale is never below 1, so a dpi under 96 still targets the full 1860×1280 client;
            // at 144 dpi the target grows to 2790×1920 before clipping.
            float scale = dpi <= 96 ? 1 : dpi / 96f;
            int target = (int)System.Math.Round(NormalClientWidth * scale);
            int targetClientHeight = (int)System.Math.Round(NormalClientHeight * scale);
            // Negative border sizes are treated as zero so they cannot widen the client past the
            // area.
            int borderWidth = System.Math.Max(0, border.Width);
            int borderHeight = System.Math.Max(0, border.Height);
            int availableWidth = System.Math.Max(1, workingArea.Width - borderWidth);
            int availableHeight = System.Math.Max(1, workingArea.Height - borderHeight);
            // The 24 px side margins are taken only when the width exceeds 368 px, so very narrow
            // areas keep all their width.
            int bodyWidth = availableWidth > 368 ? availableWidth - ScreenMargin * 2 : availableWidth;
            // Likewise 16 px of height is held back only when more than 256 px are available.
            int bodyHeight = availableHeight > 256 ? availableHeight - 16 : availableHeight;
            int clientWidth = System.Math.Min(target, bodyWidth);
            int clientHeight = System.Math.Min(targetClientHeight, bodyHeight);
            int windowWidth = clientWidth + borderWidth;
            int windowHeight = clientHeight + borderHeight;
            // Centring offsets are clamped at zero, so a window that still exceeds the area is
            // pinned to its left and top edges instead of starting off-screen.
            int left = workingArea.Left + System.Math.Max(0, (workingArea.Width - windowWidth) / 2);
            int top = workingArea.Top + System.Math.Max(0, (workingArea.Height - windowHeight) / 2);
            return new Rectangle(left, top, windowWidth, windowHeight);
        }

        /// <summary>
        /// Convenience form for callers without border or dpi: no border and 96 dpi.
        /// </summary>
        public static Rectangle WorkingWindow(Rectangle workingArea)
        {
            return WorkingWindow(workingArea, Size.Empty, 96);
        }

        /// <summary>
        /// Smallest size to put the window at when it opens: the opening size, capped so
        /// it never exceeds the size the window may shrink to.
        /// </summary>
        public static Size OpeningMinimum(Size workingArea, Size opening)
        {
            // Example: a 1920×1080 area gives a 1100×760 floor; an opening size of 900×700 then
            // yields 900×700, while an opening of 1400×900 yields the floor 1100×760.
            Size floor = MinimumWindow(workingArea);
            // A zero or negative opening dimension falls back to the floor on that axis.
            int width = opening.Width > 0 ? System.Math.Min(floor.Width, opening.Width) : floor.Width;
            int height = opening.Height > 0 ? System.Math.Min(floor.Height, opening.Height) : floor.Height;
            return new Size(System.Math.Max(1, width), System.Math.Max(1, height));
        }

        /// <summary>
        /// How small the form may be made, capped at the working area of a small monitor.
        /// </summary>
        public static Size MinimumWindow(Size workingArea)
        {
            // With no usable working area this gives 960×640. Otherwise it takes the area, capped
            // at 1100×760, so a 1024×700 area gives 1024×700.
            int width = workingArea.Width <= 0 ? 960 : System.Math.Min(1100, workingArea.Width);
            int height = workingArea.Height <= 0 ? 640 : System.Math.Min(760, workingArea.Height);
            // The 640×480 floors are applied last, so an area smaller than that still yields
            // 640×480; a 500×400 area gives 640×480.
            return new Size(System.Math.Max(640, width), System.Math.Max(480, height));
        }

        /// <summary>
        /// How wide a two-state toggle button must be to show its caption on one line.
        /// </summary>
        public static int ToggleWidth(string caption)
        {
            // Width estimate of 88 px chrome plus 9 px per character; "Church Member" (13
            // characters) needs 205 px and "Prospect" needs 160. Null or empty captions need just
            // 88.
            int characters = string.IsNullOrEmpty(caption) ? 0 : caption.Length;
            return 88 + characters * 9;
        }

        /// <summary>
        /// How high a row of measured controls wrapped into the given width must be.
        /// </summary>
        public static int WrappedRowHeight(int hostWidth, IReadOnlyList<Size> sizes)
        {
            // With no sizes there is nothing to wrap, so the row takes no height.
            if (sizes == null || sizes.Count == 0)
            {
                return 0;
            }

            // Every width and height is raised to at least 1 so zero-sized entries still occupy a
            // slot.
            hostWidth = System.Math.Max(1, hostWidth);
            int x = 0;
            int lineHeight = 0;
            int height = 0;

            foreach (Size size in sizes)
            {
                int width = System.Math.Max(1, size.Width);
                int itemHeight = System.Math.Max(1, size.Height);
                // A control starts a new line only if some control already sits on the current
                // one, so one wider than the host stays alone on its line instead of looping.
                if (x > 0 && x + width > hostWidth)
                {
                    height += lineHeight;
                    x = 0;
                    lineHeight = 0;
                }

                x += width;
                lineHeight = System.Math.Max(lineHeight, itemHeight);
            }

            // Example: host 300 with sizes 120×30, 120×40 and 120×25 puts the first two on one 40
            // px line and wraps the third, giving 40 + 25 = 65.
            return height + lineHeight;
        }

        /// <summary>
        /// How tall a two-state toggle must be: 56 px when the caption fits the column on
        /// one line, 84 px when it wraps.
        /// </summary>
        public static int ToggleHeight(string caption, int columnWidth)
        {
            // Example: "Church Member" needs 205 px, so in a 200 px column it wraps and gets 84
            // px, and in a 240 px column it fits and gets 56.
            int needed = ToggleWidth(caption);
            // Columns narrower than 88 px are measured as 88, the width of a toggle with no
            // caption.
            int width = System.Math.Max(88, columnWidth);
            int lines = needed <= width ? 1 : 2;
            return lines == 1 ? 56 : 84;
        }

        /// <summary>
        /// How the form is laid out: the rail, and the columns stacked from the top so
        /// that no control is ever clipped. Wide forms use the roomy three-column plan.
        /// </summary>
        public static BodyPlan Plan(int width, int height, bool detailsOpen, string newsletterCaption, string memberCaption = null, string prospectCaption = null)
        {
            // Non-positive sizes are lifted to 1 so every later division and comparison works on a
            // real client.
            width = System.Math.Max(1, width);
            height = System.Math.Max(1, height);

            // Wide-and-tall clients go to PlanRoomy; everything below runs only for the compact
            // plan.
            if (width >= NormalClientHeight && height >= 600)
            {
                return PlanRoomy(width, height, detailsOpen, newsletterCaption, memberCaption, prospectCaption);
            }

            int railPadding = 12;
            // The rail is at least 360 px, or wider if the newsletter toggle's caption needs it,
            // but never more than the larger of 280 px and a third of the client. At width 1100 a
            // third is 366, so a short caption gives 360.
            int railWidth = System.Math.Max(ToggleWidth(newsletterCaption), 360);
            railWidth = System.Math.Min(railWidth, System.Math.Max(280, width / 3));
            // The rail hugs the right edge with 12 px padding; at width 1100 and rail 360 it
            // starts at x 728.
            int railX = System.Math.Max(railPadding, width - railPadding - railWidth);
            // The main column runs from the left edge to 10 px short of the rail (718 px in the
            // 1100 example) and is never narrower than 52.
            int columnWidth = System.Math.Max(52, railX - Gap);
            // Cards are drawn 12 px narrower than the column (706 px in the 1100 example).
            int cardInnerWidth = columnWidth - 12;

            int margin = Margin;
            int gap = Gap;
            // Starting heights of each row; the loops below shrink them against the ColumnFloors
            // table and then grow some back from slack.
            int nameHeight = 156;
            int detailsHeight = detailsOpen ? 176 : 0;
            int contactHeight = 88;
            int address = CommentsBoxHeight;
            int labelGap = 4;
            int labelHeight = 28;
            // Comments starts at just 36 px and is the first row to take back slack, up to 120.
            int commentsHeight = CommentsLabelHeight;
            int followHeight = WidestStateLabel;
            int classesHeight = WidestStateLabel;
            int websiteHeight = 132;

            // Local function over the captured heights, re-evaluated after every one-pixel change
            // so the loops see the current total. With the starting values and details closed it
            // is 968 px; opening details adds 176 + 10.
            int StackHeight()
            {
                int middle = (classesHeight > 0 ? classesHeight + gap : 0);
                return margin + nameHeight + gap + contactHeight + gap + address + gap
                       + labelHeight + labelGap + commentsHeight + gap + followHeight + gap + middle + websiteHeight + margin
                       + (detailsOpen ? detailsHeight + gap : 0);
            }

            // Suggested classes give way first and are dropped below 72 px; the other
            // rows then shrink towards their floors.
            while (StackHeight() > height && classesHeight > 0)
            {
                // Classes go first, one pixel at a time, each pixel taking one off the stack. For
                // height 900 the 968 px stack loses 68 and classes end at 92; reaching zero also
                // removes its gap.
                classesHeight--;
            }

            // A sliver of classes is worse than none: at height 850 classes would stop at 42, so
            // they are dropped and the stack becomes 798.
            if (classesHeight > 0 && classesHeight < 72)
            {
                classesHeight = 0;
            }

            // The loop body is empty on purpose: each ShrinkColumn call takes one pixel off one
            // row through its ref arguments and returns false once every row is at its last floor.
            while (StackHeight() > height && ShrinkColumn(ref commentsHeight, ref followHeight, ref address,
                ref nameHeight, ref websiteHeight, ref contactHeight, ref detailsHeight, ref labelHeight, ref gap, ref margin, detailsOpen))
            {
            }

            // Any height left after shrinking is given back in a fixed order: classes first (up to
            // 220), then follow-up to 200, address to 156, comments to 120 and website to 200.
            int slack = height - StackHeight();
            if (slack > 0)
            {
                // Dropped classes come back only if at least 72 px plus a gap are free. For
                // example, slack 150 with gap 10 restores a 140 px classes card and uses all 150.
                if (classesHeight == 0 && slack >= 72 + gap)
                {
                    int restore = System.Math.Min(220, slack - gap);
                    if (restore >= 72)
                    {
                        classesHeight = restore;
                        slack -= restore + gap;
                    }
                }
                else if (classesHeight > 0)
                {
                    // Classes that survived the shrink grow towards 220 before any other row gets
                    // slack.
                    int extra = System.Math.Min(slack, System.Math.Max(0, 220 - classesHeight));
                    classesHeight += extra;
                    slack -= extra;
                }

                // Continuing the 850 example, slack 52 with classes dropped gives follow-up its 40
                // px (160 to 200) and the last 12 to the address card (120 to 132).
                int take = System.Math.Min(slack, System.Math.Max(0, 200 - followHeight));
                followHeight += take;
                slack -= take;
                take = System.Math.Min(slack, System.Math.Max(0, 156 - address));
                address += take;
                slack -= take;
                take = System.Math.Min(slack, System.Math.Max(0, CommentsBoxHeight - commentsHeight));
                commentsHeight += take;
                slack -= take;
                take = System.Math.Min(slack, System.Math.Max(0, 200 - websiteHeight));
                websiteHeight += take;
            }

            int top = margin;
            // The clear button and the photo below it share one width: a fifth of the card, kept
            // between 120 and 200 px (141 in the 1100 example).
            int clearWidth = System.Math.Min(200, System.Math.Max(CommentsBoxHeight, cardInnerWidth / 5));
            var clear = new Rectangle(margin, top, clearWidth, 48);
            int nameX = clear.Right + gap;
            // The name card fills the rest of the column to the right of the clear button, never
            // under 80 px wide.
            var name = new Rectangle(nameX, top, System.Math.Max(80, columnWidth - nameX), nameHeight);
            top = name.Bottom + gap;
            var details = Rectangle.Empty;

            if (detailsOpen)
            {
                details = new Rectangle(name.X, top, name.Width, detailsHeight);
                top = details.Bottom + gap;
            }

            // Empty or null role captions fall back to these texts so the role toggles are always
            // sized from real text.
            string memberText = string.IsNullOrEmpty(memberCaption) ? "Church Member" : memberCaption;
            string prospectText = string.IsNullOrEmpty(prospectCaption) ? "Prospect" : prospectCaption;
            int memberDesired = ToggleWidth(memberText);
            int prospectDesired = ToggleWidth(prospectText);
            int roleGap = 8;
            // Room both role toggles would like side by side: 205 + 8 + 160 = 373 px with the
            // default captions.
            int roleNeeded = memberDesired + roleGap + prospectDesired;
            int rowX = clear.Right + gap;
            int rowWidth = System.Math.Max(40, columnWidth - rowX);
            // The contact card's preferred share of the row is 62%, at least 280 px, but it always
            // leaves 280 px for the roles. With a 555 px row that gives min(275, 344) = 275.
            int contactLeftWidth = System.Math.Min(rowWidth - 280, System.Math.Max(280, rowWidth * 62 / 100));
            int roleWidth = System.Math.Max(88, rowWidth - contactLeftWidth - gap);
            // The roles get at most what they ask for. In the 1100 example roleWidth is 270,
            // roleBand min(373, 270) = 270, and contact keeps 555 − 10 − 270 = 275.
            int roleBand = System.Math.Min(roleNeeded, roleWidth);
            int contactWidth = rowWidth - gap - roleBand;
            // If the roles' band would squeeze contact under 80 px, the row is re-split with
            // contact taking half (capped at its preferred share) and roles the rest.
            if (contactWidth < 80)
            {
                contactWidth = System.Math.Min(contactLeftWidth, System.Math.Max(80, rowWidth / 2));
                roleBand = System.Math.Max(40, rowWidth - gap - contactWidth);
            }

            var contact = new Rectangle(rowX, top, System.Math.Max(40, contactWidth), contactHeight);
            int roleLeft = contact.Right + gap;
            int roleRight = columnWidth;
            int roleRoom = System.Math.Max(0, roleRight - roleLeft);
            // Usable width for the two toggles after the 8 px gap between them, limited by both
            // the band and the real room up to the column edge (262 in the example).
            int roleSpace = System.Math.Max(0, System.Math.Min(roleBand, roleRoom) - roleGap);
            int memberWidth;
            int prospectWidth;
            // Below 36 px there is no room for two toggles, so only the member toggle is placed
            // and prospect is left out.
            if (roleSpace < CommentsLabelHeight)
            {
                memberWidth = System.Math.Min(roleRoom, System.Math.Max(0, roleBand));
                prospectWidth = 0;
            }
            else if (memberDesired + prospectDesired <= roleSpace)
            {
                // Both toggles fit at their natural widths.
                memberWidth = memberDesired;
                prospectWidth = prospectDesired;
            }
            else
            {
                // Otherwise the space is split in proportion to the desired widths. In the
                // example, 262 × 205 / 365 = 147 for member, leaving 115 for prospect.
                int desiredTotal = System.Math.Max(1, memberDesired + prospectDesired);
                memberWidth = System.Math.Max(CommentsLabelHeight, roleSpace * memberDesired / desiredTotal);
                // Member is capped so at least 24 px stay for prospect when the proportional share
                // would leave less.
                if (memberWidth > roleSpace - ScreenMargin)
                {
                    memberWidth = System.Math.Max(CommentsLabelHeight, roleSpace - ScreenMargin);
                }

                prospectWidth = System.Math.Max(0, roleSpace - memberWidth);
            }

            // Guard against the pair running past the column edge: only member is kept, clipped to
            // the room.
            if (memberWidth + (prospectWidth > 0 ? roleGap + prospectWidth : 0) > roleRoom)
            {
                memberWidth = System.Math.Min(memberWidth, roleRoom);
                prospectWidth = 0;
            }

            // Toggle heights follow their widths but never exceed the contact row. In the example,
            // member at 147 px and prospect at 115 px both wrap and get 84 px.
            int memberHeight = System.Math.Min(contactHeight, ToggleHeight(memberText, System.Math.Max(CommentsLabelHeight, memberWidth)));
            int prospectHeight = prospectWidth > 0
                ? System.Math.Min(contactHeight, ToggleHeight(prospectText, System.Math.Max(CommentsLabelHeight, prospectWidth)))
                : 0;
            // Each toggle is centred vertically within the contact row's height.
            int memberTop = top + System.Math.Max(0, (contactHeight - memberHeight) / 2);
            // Max(1, …) keeps the centring sum defined when prospect is absent and its height is
            // zero.
            int prospectTop = top + System.Math.Max(0, (contactHeight - System.Math.Max(1, prospectHeight)) / 2);
            var member = new Rectangle(roleLeft, memberTop, memberWidth, memberHeight);
            var prospect = prospectWidth > 0
                ? new Rectangle(member.Right + roleGap, prospectTop, prospectWidth, prospectHeight)
                : Rectangle.Empty;

            int photoTop = clear.Bottom + gap;
            // The photo runs from below the clear button to the bottom of the contact row, beside
            // the name, details and contact cards.
            var leadPhoto = new Rectangle(margin, photoTop, clearWidth, System.Math.Max(1, contact.Bottom - photoTop));
            top = contact.Bottom + gap;
            // From here down every card spans the inner width and stacks with one gap, in the
            // order address, comments caption, comments, follow-up, classes, website.
            var addressCard = new Rectangle(margin, top, cardInnerWidth, address);
            top = addressCard.Bottom + gap;
            // The comments caption is at most 280 px wide and sits labelGap (4 px) above its box
            // rather than a full gap.
            var commentsLabel = new Rectangle(margin, top, System.Math.Min(280, cardInnerWidth), labelHeight);
            top = commentsLabel.Bottom + labelGap;
            var comments = new Rectangle(margin, top, cardInnerWidth, commentsHeight);
            top = comments.Bottom + gap;
            var followUp = new Rectangle(margin, top, cardInnerWidth, followHeight);
            top = followUp.Bottom + gap;
            var classes = Rectangle.Empty;

            // Classes are placed only when the shrink left them a height; otherwise the website
            // follows the follow-up card directly.
            if (classesHeight > 0)
            {
                classes = new Rectangle(margin, top, cardInnerWidth, classesHeight);
                top = classes.Bottom + gap;
            }

            // The website card keeps its planned height but is cut short so its bottom stays one
            // margin above the client's bottom.
            int websiteHeightUsed = System.Math.Max(1, height - margin - top);
            var website = new Rectangle(margin, top, cardInnerWidth, System.Math.Min(websiteHeight, websiteHeightUsed));

            // The rail spans from the top margin down to one margin above the bottom and is fitted
            // separately by LayoutRail.
            LayoutRail(railX, margin, railWidth, height - margin, newsletterCaption,
                out Rectangle keyboard, out Rectangle back, out Rectangle next,
                out Rectangle milestones, out Rectangle missed, out Rectangle users,
                out Rectangle showLabel, out Rectangle showList, out Rectangle everyoneLabel,
                out Rectangle everyone, out Rectangle remove, out Rectangle import,
                out Rectangle invite, out Rectangle newsletter);

            // Arguments are positional: the last four (photo, classes, show label and show list)
            // fill BodyPlan's optional parameters.
            return new BodyPlan(
                clear,
                name,
                details,
                contact,
                member,
                addressCard,
                commentsLabel,
                comments,
                followUp,
                website,
                keyboard,
                back,
                next,
                milestones,
                missed,
                users,
                everyoneLabel,
                everyone,
                remove,
                import,
                invite,
                newsletter,
                prospect,
                leadPhoto,
                classes,
                showLabel,
                showList);
        }

        /// <summary>
        /// The newsletter block's rows: the newsletter toggle, the optional hint, then the
        /// email, text and call toggles, squeezed so they end inside the column.
        /// </summary>
        public static Rectangle[] NewsletterRows(Rectangle column, string newsletter, string hint, string email, string text, string call)
        {
            // Rows are inset 4 px inside the column; limit is the lowest y any row may reach and
            // is kept at least one pixel below the first row's top.
            const int pad = 4;
            int width = System.Math.Max(40, column.Width - pad * 2);
            int x = column.X + pad;
            int top = column.Y + pad;
            int limit = System.Math.Max(top + 1, column.Bottom - pad);
            int gap = 6;
            // Hint height is a rough estimate at 8 px per character: 28 px if it fits on one line,
            // 48 if it wraps, and 0 with no hint (which also drops its row).
            int hintHeight = string.IsNullOrEmpty(hint) ? 0 : hint.Length * 8 <= width ? 28 : 48;
            int newsletterHeight = ToggleHeight(newsletter, width);
            int emailHeight = ToggleHeight(email, width);
            int textHeight = ToggleHeight(text, width);
            int callHeight = ToggleHeight(call, width);

            // Total height of the rows plus their gaps, with four gaps when a hint is shown and
            // three without.
            int Need(int rowGap)
            {
                int gaps = hintHeight > 0 ? 4 : 3;
                return newsletterHeight + emailHeight + textHeight + callHeight + hintHeight + rowGap * gaps;
            }

            // Gaps shrink first, down to 2 px, before any row loses height.
            while (top + Need(gap) > limit && gap > 2)
            {
                gap--;
            }

            // Then the hint shrinks to 20 px, and the toggles one by one to 44 px, in that order.
            // Example: a 250 px column at y 0 has limit 246 and needs 276 at gap 6. Gap 2 brings
            // it to 260, hint 20 to 252, and the newsletter toggle drops from 56 to 46.
            while (top + Need(gap) > limit
                   && (hintHeight > 20 || newsletterHeight > 44 || emailHeight > 44 || textHeight > 44 || callHeight > 44))
            {
                if (hintHeight > 20) hintHeight--;
                else if (newsletterHeight > 44) newsletterHeight--;
                else if (emailHeight > 44) emailHeight--;
                else if (textHeight > 44) textHeight--;
                else callHeight--;
            }

            // Fixed slots: 0 newsletter, 1 hint (empty without hint text), 2 email, 3 text, 4
            // call. FitRow clips or empties rows that still reach past the limit.
            var rows = new Rectangle[5];
            int y = top;
            rows[0] = FitRow(x, ref y, width, newsletterHeight, gap, limit);
            rows[1] = hintHeight == 0 ? Rectangle.Empty : FitRow(x, ref y, width, hintHeight, gap, limit);
            rows[2] = FitRow(x, ref y, width, emailHeight, gap, limit);
            rows[3] = FitRow(x, ref y, width, textHeight, gap, limit);
            rows[4] = FitRow(x, ref y, width, callHeight, gap, limit);
            return rows;
        }

        /// <summary>One toggle per caption, stacked down a column from the given top.</summary>
        public static Rectangle[] DirectoryRows(int columnWidth, int top, params string[] captions)
        {
            // A null list is treated as no captions, giving an empty array.
            if (captions == null)
            {
                captions = System.Array.Empty<string>();
            }

            const int pad = 4;
            const int gap = 6;
            int width = System.Math.Max(40, columnWidth - pad * 2);
            // The first row starts one gap below the given top, and never above the 4 px pad.
            int y = System.Math.Max(pad, top + gap);
            var rows = new Rectangle[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                int rowHeight = ToggleHeight(captions[i], width);
                // Rows sit at x = pad in the column's own coordinates; each row's height comes
                // from whether its caption wraps at the inner width.
                rows[i] = new Rectangle(pad, y, width, rowHeight);
                y += rowHeight + gap;
            }

            return rows;
        }

        /// <summary>Toggles laid out in a grid of equal cells, row by row.</summary>
        public static Rectangle[] SwitchGrid(int width, int height, int columns, int top, params string[] captions)
        {
            if (captions == null)
            {
                captions = System.Array.Empty<string>();
            }

            // Fewer than one column is treated as one.
            columns = System.Math.Max(1, columns);
            const int pad = 4;
            const int gap = 6;
            int inner = System.Math.Max(40, width - pad * 2);
            // Equal cells fill the inner width less the gaps between columns. Example: width 400
            // with 2 columns gives inner 392 and cells (392 − 6) / 2 = 193 px wide.
            int cellWidth = System.Math.Max(40, (inner - gap * System.Math.Max(0, columns - 1)) / columns);
            // Rows needed, rounded up: 5 captions in 2 columns take 3 rows.
            int rowCount = System.Math.Max(1, (captions.Length + columns - 1) / columns);
            // Room below the top, never reckoned as less than 44 px per row.
            int room = System.Math.Max(rowCount * 44, height - System.Math.Max(0, top) - pad);
            int tallest = 56;
            foreach (string caption in captions)
            {
                tallest = System.Math.Max(tallest, ToggleHeight(caption, cellWidth));
            }

            // Every cell takes the height of the tallest toggle, so one wrapping caption makes all
            // cells 84 px.
            int cellHeight = System.Math.Max(48, tallest);
            int total = cellHeight * rowCount + gap * System.Math.Max(0, rowCount - 1);
            // When the grid is too tall and the room still allows 48 px per row, cells shrink to
            // share the room, but not below 48.
            if (total > room && room >= 48 * rowCount)
            {
                cellHeight = System.Math.Max(48, (room - gap * System.Math.Max(0, rowCount - 1)) / System.Math.Max(1, rowCount));
            }

            var cells = new Rectangle[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                // Cells fill row by row, left to right; a negative top is treated as 0.
                int column = i % columns;
                int row = i / columns;
                int x = pad + column * (cellWidth + gap);
                int y = System.Math.Max(0, top) + row * (cellHeight + gap);
                cells[i] = new Rectangle(x, y, cellWidth, cellHeight);
            }

            return cells;
        }

        /// <summary>The bottom of the lowest row plus its padding, or 0 when there are none.</summary>
        public static int DirectoryRowsBottom(Rectangle[] rows)
        {
            // A null array is read as empty.
            int bottom = 0;
            foreach (Rectangle row in rows ?? System.Array.Empty<Rectangle>())
            {
                bottom = System.Math.Max(bottom, row.Bottom);
            }

            // The 4 px added below the lowest row mirrors the pad used by DirectoryRows; a result
            // of 0 means there were no rows below y 0.
            return bottom == 0 ? 0 : bottom + 4;
        }

        /// <summary>
        /// Three-column plan: a left column (clear/photo, contact, address, comments) under a name
        /// card that spans both content columns, a middle column (follow-up, classes, website), and
        /// the rail. At 1860×1280 the rail is 540 px at x 1308, the left column 721 px wide and the
        /// middle column 559 px from x 741. At 1280 wide the rail is 500 px, the left column 456
        /// and the middle 284.
        /// </summary>
        private static BodyPlan PlanRoomy(int width, int height, bool detailsOpen, string newsletterCaption, string memberCaption, string prospectCaption)
        {
            const int margin = 12;
            int gap = 8;
            // Rail width is 32% of the client held between 500 and 540 px, then cut to leave about
            // 700 px for the content, but never under 420.
            int railWidth = System.Math.Min(540, System.Math.Max(500, width * 32 / 100));
            int wantedLeft = 700;
            // Worked at 1860: 32% is 595, clamped to 540; 1860 − 24 − 8 − 700 = 1128 allows that,
            // so the rail stays 540.
            railWidth = System.Math.Min(railWidth, System.Math.Max(420, width - margin * 2 - gap - wantedLeft));
            int railX = System.Math.Max(margin, width - margin - railWidth);
            int right = System.Math.Max(margin + 80, railX - gap);
            int rightInner = right - margin;
            // Clear button and photo width: a seventh of the content width held between 176 and
            // 200 px (184 at 1860).
            int leftWidth = System.Math.Min(200, System.Math.Max(176, rightInner / 7));
            // The left column takes 56% of the content width, at least 280 px more than the photo
            // column; if that leaves the middle column under 280 px it is pulled back, keeping at
            // least 220 beside the photo.
            int leftInner = System.Math.Max(leftWidth + 280, rightInner * 56 / 100);
            if (leftInner > rightInner - 280)
            {
                leftInner = System.Math.Max(leftWidth + 220, rightInner - 280);
            }

            int middleX = margin + leftInner + gap;
            // The middle column gets whatever is left up to the rail gap, never under 200 px.
            int middleWidth = System.Math.Max(200, right - middleX);

            // Starting heights; the loops below trim them to fit and the spare-height step grows
            // classes and website afterwards.
            int nameHeight = 176;
            int detailsHeight = detailsOpen ? 132 : 0;
            int contactHeight = 128;
            int headerReserve = 60;
            int labelHeight = CommentsLabelHeight;
            int commentsHeight = CommentsBoxHeight;
            int addressHeight = 100;
            int addressFloor = 100;
            // Width inside the address card that ChooseStandardAddress must fit values into, 20 px
            // less than the column.
            int addressInner = System.Math.Max(40, leftInner - AddressListChrome);
            int followHeight = 176;
            int classesHeight = 180;
            int websiteHeight = 220;

            // Shared top of the content columns under the name card and, when open, the details
            // card.
            int TopBelowName() => margin + nameHeight + gap + (detailsOpen ? detailsHeight + gap : 0);
            // Height used by the left column: contact, address, comments caption (plus 4 px),
            // comments box and bottom margin below the shared top.
            int LeftUsed() => TopBelowName() + contactHeight + gap + addressHeight + gap + labelHeight + 4 + commentsHeight + margin;
            // Height used by the middle column; classes count only while they have a height,
            // together with their gap.
            int MiddleUsed() { int classesUsed = classesHeight > 0 ? classesHeight + gap : 0; return TopBelowName() + followHeight + gap + classesUsed + websiteHeight + margin; }

            // The address card is sized to the room left below the contact card before any
            // card is placed.
            bool SeatAddress()
            {
                // Room for the address card once the other left-column rows take their current
                // heights. At 1860×1280 with details closed that is 1280 − 512 = 768.
                int left = height - (TopBelowName() + contactHeight + gap + gap + labelHeight + 4 + commentsHeight + margin);
                if (left < 40)
                {
                    return false;
                }

                // The standard arrangement tells how tall the card must be; the card is accepted
                // only when that height fits the room, and then its height also becomes the
                // address floor.
                var arrangement = ChooseStandardAddress(addressInner, left);
                if (arrangement.CardHeight > left)
                {
                    return false;
                }

                addressHeight = arrangement.CardHeight;
                addressFloor = arrangement.CardHeight;
                return true;
            }

            // If the address cannot be seated, the name and contact cards shrink first (to 168 and
            // 112), then the comments box (to 96), retrying each time.
            if (!SeatAddress())
            {
                nameHeight = System.Math.Min(nameHeight, 168);
                contactHeight = System.Math.Min(contactHeight, 112);
                if (!SeatAddress())
                {
                    commentsHeight = System.Math.Min(commentsHeight, 96);
                    if (!SeatAddress())
                    {
                        // As a last resort the address simply takes the room left, at least 100
                        // px, and its floor drops to 100 so the loops below may shrink it further.
                        int left = height - (TopBelowName() + contactHeight + gap + gap + labelHeight + 4 + commentsHeight + margin);
                        addressHeight = System.Math.Max(100, left);
                        addressFloor = 100;
                    }
                }
            }

            while (MiddleUsed() > height && classesHeight > 150) classesHeight -= 4;
            while (MiddleUsed() > height && websiteHeight > 176) websiteHeight -= 4;
            while (LeftUsed() > height && addressHeight > System.Math.Max(136, addressFloor)) addressHeight -= 4;
            while (MiddleUsed() > height && followHeight > 96) followHeight -= 4;
            while (MiddleUsed() > height && websiteHeight > CommentsBoxHeight) websiteHeight -= 4;
            while (MiddleUsed() > height && classesHeight > 112) classesHeight -= 4;
            while (LeftUsed() > height && commentsHeight > 104) commentsHeight -= 2;
            // The fixed-step loops above trim rows in turn to their first floors. This loop then
            // takes 2 px at a time from contact (to 112), follow-up (168), name (164) and the
            // role-button reserve (52), in that order, while either column is still too tall.
            while ((LeftUsed() > height || MiddleUsed() > height)
                   && (contactHeight > 112 || followHeight > 168 || nameHeight > 164 || headerReserve > 52))
            {
                // Each pass takes from only the first row still above its floor, so contact is
                // fully trimmed before follow-up is touched.
                if (contactHeight > 112) contactHeight -= 2;
                else if (followHeight > 168) followHeight -= 2;
                else if (nameHeight > 164) nameHeight -= 2;
                else headerReserve -= 2;
            }

            // Second round of floors, still taken 2 px at a time: website to 150, comments 88,
            // address to 120 or its seated height, details 96, follow-up 156, name 156. It stops
            // when nothing can give.
            while (LeftUsed() > height || MiddleUsed() > height)
            {
                if (websiteHeight > 150) websiteHeight -= 2;
                else if (commentsHeight > 88) commentsHeight -= 2;
                else if (addressHeight > System.Math.Max(CommentsBoxHeight, addressFloor)) addressHeight -= 2;
                else if (detailsOpen && detailsHeight > 96) detailsHeight -= 2;
                else if (followHeight > 156) followHeight -= 2;
                else if (nameHeight > 156) nameHeight -= 2;
                else break;
            }

            // Last round, aimed at whichever column still overflows: website down to 96, comments
            // 72, address to its floor, follow-up 84, name 140, contact 88, details 96, classes
            // 112. The loop ends when both fit or no row can give.
            while (LeftUsed() > height || MiddleUsed() > height)
            {
                if (MiddleUsed() > height && websiteHeight > 96) websiteHeight -= 2;
                else if (LeftUsed() > height && commentsHeight > 72) commentsHeight -= 2;
                else if (LeftUsed() > height && addressHeight > addressFloor) addressHeight -= 2;
                else if (MiddleUsed() > height && followHeight > AddressFieldMinWidth) followHeight -= 2;
                else if (LeftUsed() > height && nameHeight > 140) nameHeight -= 2;
                else if (LeftUsed() > height && contactHeight > 88) contactHeight -= 2;
                else if (detailsOpen && LeftUsed() > height && detailsHeight > 96) detailsHeight -= 2;
                else if (MiddleUsed() > height && classesHeight > 112) classesHeight -= 2;
                else break;
            }

            // Spare height in the middle column goes to suggested classes, then the website.
            int spare = height - MiddleUsed();
            // Example: 50 px to spare with classes at 200 grows classes to 240 and leaves 10 for
            // the website.
            if (spare > 0 && classesHeight > 0)
            {
                // Classes grow only up to 240 px in total.
                int growClasses = System.Math.Min(spare, System.Math.Max(0, 240 - classesHeight));
                classesHeight += growClasses;
                spare -= growClasses;
            }
            if (spare > 0)
            {
                // The website grows with what remains, up to 260 px.
                websiteHeight += System.Math.Min(spare, System.Math.Max(0, 260 - websiteHeight));
            }

            int nameTop = margin;
            // The clear button is 48 px tall at the top-left, with the name card to its right
            // across both content columns.
            var clear = new Rectangle(margin, nameTop, leftWidth, 48);
            int nameX = clear.Right + gap;
            var name = new Rectangle(nameX, nameTop, System.Math.Max(80, right - nameX), nameHeight);
            int belowName = name.Bottom + gap;
            var details = Rectangle.Empty;
            if (detailsOpen)
            {
                details = new Rectangle(name.X, belowName, name.Width, detailsHeight);
                belowName = details.Bottom + gap;
            }

            int contactTop = belowName;
            // The contact card runs from the name card's left edge to the left column's right edge
            // (margin + leftInner).
            int contactWidth = System.Math.Max(80, margin + leftInner - nameX);
            var contact = new Rectangle(nameX, contactTop, contactWidth, contactHeight);

            int photoTop = clear.Bottom + gap;
            // As in the compact plan, the photo fills the height from below the clear button to
            // the contact card's bottom.
            var leadPhoto = new Rectangle(margin, photoTop, leftWidth, System.Math.Max(1, contact.Bottom - photoTop));
            int addressTop = contact.Bottom + gap;
            var addressCard = new Rectangle(margin, addressTop, leftInner, addressHeight);
            string memberText = string.IsNullOrEmpty(memberCaption) ? "Church Member" : memberCaption;
            string prospectText = string.IsNullOrEmpty(prospectCaption) ? "Prospect" : prospectCaption;
            int roleGap = 8;
            // The role toggles start one gap right of the contact card and may run to one gap
            // short of the rail.
            int roleLeft = contact.Right + gap;
            int roleRight = System.Math.Max(roleLeft + CommentsLabelHeight, railX - gap);
            // Room for both toggles after their 8 px gap. At 1860 this is 1300 − 741 − 8 = 551,
            // enough for the default 205 + 160, so both keep their natural widths.
            int roleSpace = System.Math.Max(0, roleRight - roleLeft - roleGap);
            int memberDesired = ToggleWidth(memberText);
            int prospectDesired = ToggleWidth(prospectText);
            int memberWidthPlaced;
            int prospectWidthPlaced;
            // Too little room for a pair: only member is placed, at least 36 px wide.
            if (roleSpace < CommentsLabelHeight)
            {
                memberWidthPlaced = System.Math.Max(CommentsLabelHeight, roleRight - roleLeft);
                prospectWidthPlaced = 0;
            }
            else if (memberDesired + prospectDesired <= roleSpace)
            {
                memberWidthPlaced = memberDesired;
                prospectWidthPlaced = prospectDesired;
            }
            else
            {
                int desiredTotal = System.Math.Max(1, memberDesired + prospectDesired);
                // Otherwise the space is split in proportion to the desired widths, each at least
                // 36 px.
                memberWidthPlaced = System.Math.Max(CommentsLabelHeight, roleSpace * memberDesired / desiredTotal);
                prospectWidthPlaced = System.Math.Max(CommentsLabelHeight, roleSpace - memberWidthPlaced);
                if (memberWidthPlaced + prospectWidthPlaced > roleSpace)
                {
                    prospectWidthPlaced = System.Math.Max(CommentsLabelHeight, roleSpace - memberWidthPlaced);
                }
            }

            // The two role buttons share one band, centred on the contact card.
            int roleHeight = System.Math.Min(headerReserve, System.Math.Min(56, contactHeight));
            // roleHeight is at most 56 px and at most headerReserve, which the trimming loop may
            // have lowered to 52; the band is centred on the contact card.
            int roleTop = contact.Top + System.Math.Max(0, (contactHeight - roleHeight) / 2);
            var member = new Rectangle(roleLeft, roleTop, memberWidthPlaced, roleHeight);
            // Member is clipped back to the role band's right edge if its planned width overruns
            // it.
            if (member.Right > roleRight)
            {
                member.Width = System.Math.Max(CommentsLabelHeight, roleRight - member.Left);
            }

            // Prospect is placed only with at least 36 px of room after member, and clipped to
            // that room.
            int prospectRoom = roleRight - (member.Right + roleGap);
            var prospect = prospectWidthPlaced > 0 && prospectRoom >= CommentsLabelHeight
                ? new Rectangle(member.Right + roleGap, roleTop, System.Math.Min(prospectWidthPlaced, prospectRoom), roleHeight)
                : Rectangle.Empty;

            // The comments caption sits one gap under the address card and the box 4 px under the
            // caption; both lie in the left column.
            int commentsLabelTop = addressCard.Bottom + gap;
            var commentsLabel = new Rectangle(margin, commentsLabelTop, System.Math.Min(280, leftInner), labelHeight);
            var comments = new Rectangle(margin, commentsLabel.Bottom + 4, leftInner, commentsHeight);

            // The middle column: follow-up, suggested classes when shown, then the website.
            int middleTop = contactTop;
            // The middle column's first card starts level with the contact card's top, at x
            // middleX.
            var followUp = new Rectangle(middleX, middleTop, middleWidth, followHeight);
            middleTop = followUp.Bottom + gap;
            var classes = Rectangle.Empty;
            if (classesHeight > 0)
            {
                classes = new Rectangle(middleX, middleTop, middleWidth, classesHeight);
                middleTop = classes.Bottom + gap;
            }
            // As in the compact plan, the website keeps its planned height but is cut so it ends
            // one margin above the client's bottom.
            int websiteHeightUsed = System.Math.Max(1, height - margin - middleTop);
            var website = new Rectangle(middleX, middleTop, middleWidth, System.Math.Min(websiteHeight, websiteHeightUsed));

            // The roomy rail takes no newsletter caption; its toggle heights are not measured
            // here.
            LayoutRoomyRail(railX, margin, railWidth, height - margin,
                out Rectangle keyboard, out Rectangle back, out Rectangle next,
                out Rectangle milestones, out Rectangle missed, out Rectangle users,
                out Rectangle showLabel, out Rectangle showList, out Rectangle everyoneLabel,
                out Rectangle everyone, out Rectangle remove, out Rectangle import,
                out Rectangle invite, out Rectangle newsletter);

            return new BodyPlan(
                clear, name, details, contact,
                member,
                addressCard,
                commentsLabel,
                comments,
                followUp,
                website,
                keyboard, back, next, milestones, missed, users,
                everyoneLabel, everyone, remove, import, invite,
                newsletter,
                prospect,
                leadPhoto,
                classes,
                showLabel, showList);
        }

        /// <summary>
        /// Rail for the roomy plan: the same stack of controls as LayoutRail, with lighter
        /// shrinking because the client is at least 600 px tall.
        /// </summary>
        private static void LayoutRoomyRail(
            int x, int y, int width, int bottom,
            out Rectangle keyboard,
            out Rectangle back,
            out Rectangle next,
            out Rectangle milestones,
            out Rectangle missed,
            out Rectangle users,
            out Rectangle showLabel,
            out Rectangle showList,
            out Rectangle everyoneLabel,
            out Rectangle everyone,
            out Rectangle remove,
            out Rectangle import,
            out Rectangle invite,
            out Rectangle newsletter)
        {
            // Estimated height of the rail's controls: eight button rows, the show row, the
            // everyone caption and combo, and eleven gaps.
            int Used(int button, int show, int label, int combo, int rowGap) =>
                y + button * 8 + show + label + combo + rowGap * 11;
            // Starting sizes. At height 1280 the estimate is 12 + 320 + 48 + 30 + 72 + 44 = 526,
            // far under 1268 − 220, so nothing shrinks.
            int buttonHeight = 40;
            int showHeight = 48;
            int labelHeight = 30;
            int comboHeight = 72;
            int gap = 4;
            const int labelGap = 2;
            while (Used(buttonHeight, showHeight, labelHeight, comboHeight, gap) > bottom - 220 && buttonHeight > 34) buttonHeight--;
            while (Used(buttonHeight, showHeight, labelHeight, comboHeight, gap) > bottom - 180 && gap > 2) gap--;

            // From here the placement mirrors LayoutRail; only the sizes differ.
            int cursor = y;
            keyboard = new Rectangle(x, cursor, width, buttonHeight);
            cursor += buttonHeight + gap;
            // Back and next split one row: back takes half of the width less the gap, and next
            // takes the rest up to the rail's right edge, each at least 40 px.
            int backWidth = System.Math.Max(40, (width - gap) / 2);
            back = new Rectangle(x, cursor, backWidth, buttonHeight);
            next = new Rectangle(back.Right + gap, cursor, System.Math.Max(40, x + width - (back.Right + gap)), buttonHeight);
            cursor += buttonHeight + gap;
            milestones = Row(x, ref cursor, width, buttonHeight, gap);
            missed = Row(x, ref cursor, width, buttonHeight, gap);
            users = Row(x, ref cursor, width, buttonHeight, gap);
            // The "show" caption takes 28% of the rail width held between 72 and 140 px, and its
            // list fills the rest after 6 px.
            int showWidth = System.Math.Min(140, System.Math.Max(72, width * 28 / 100));
            showLabel = new Rectangle(x, cursor, showWidth, showHeight);
            showList = new Rectangle(showLabel.Right + 6, cursor, System.Math.Max(40, x + width - (showLabel.Right + 6)), showHeight);
            cursor += showHeight + gap;
            everyoneLabel = new Rectangle(x, cursor, width, labelHeight);
            cursor += labelHeight + labelGap;
            everyone = new Rectangle(x, cursor, width, comboHeight);
            cursor += comboHeight + gap;
            remove = Row(x, ref cursor, width, buttonHeight, gap);
            import = Row(x, ref cursor, width, buttonHeight, gap);
            invite = Row(x, ref cursor, width, buttonHeight, gap);

            // The newsletter area owns whatever is left.
            int newsletterHeight = System.Math.Max(CommentsBoxHeight, bottom - cursor);
            // The newsletter area is the last rectangle and extends to the rail's bottom, but is
            // never given less than 120 px.
            newsletter = new Rectangle(x, cursor, width, newsletterHeight);
        }

        /// <summary>
        /// Lay the rail out from the top of its column and shrink it to fit, so the
        /// newsletter block always ends on-screen.
        /// </summary>
        private static void LayoutRail(
            int x, int y, int width, int bottom,
            string newsletterCaption,
            out Rectangle keyboard,
            out Rectangle back,
            out Rectangle next,
            out Rectangle milestones,
            out Rectangle missed,
            out Rectangle users,
            out Rectangle showLabel,
            out Rectangle showList,
            out Rectangle everyoneLabel,
            out Rectangle everyone,
            out Rectangle remove,
            out Rectangle import,
            out Rectangle invite,
            out Rectangle newsletter)
        {
            // Starting sizes for the compact rail; ShrinkRail and the two loops below trim them
            // when the stack is too tall.
            int gap = 6;
            int buttonHeight = 48;
            int showHeight = 48;
            int labelHeight = 28;
            int labelGap = 4;
            int comboHeight = 56;
            // The newsletter toggle's height depends on whether its caption fits the rail width on
            // one line (56) or wraps (84).
            int toggleHeight = ToggleHeight(newsletterCaption, width);
            int hintHeight = CommentsLabelHeight;
            int contactHeight = 56;

            int NewsHeight()
            {
                // toggle, hint and three contact rows between 8 px top and bottom pads
                int inner = System.Math.Min(6, gap);
                // With the starting sizes and a one-line toggle this is 8 + 56 + 6 + 36 + 6 + 168
                // + 12 + 8 = 300.
                return 8 + toggleHeight + inner + hintHeight + inner + (contactHeight * 3) + (inner * 2) + 8;
            }
            // Eight button rows (keyboard, back/next, milestones, missed, users, remove, import,
            // invite) and the ten gaps the cursor steps through below, plus the newsletter block.
            // The starting sizes total 892 at y 12, so a 700 px client must shrink.
            int Used() => y + buttonHeight * 8 + gap * 9 + showHeight + labelHeight + labelGap + comboHeight + gap + NewsHeight();

            // Empty body: ShrinkRail takes one pixel per call through its ref arguments and
            // returns false once all its floors are reached. The show row (to 44) and buttons (to
            // 32) follow only if that was not enough.
            while (Used() > bottom && ShrinkRail(ref buttonHeight, ref gap, ref labelHeight, ref comboHeight, ref hintHeight, ref contactHeight, ref toggleHeight)) { }
            while (Used() > bottom && showHeight > 44) showHeight--;
            while (Used() > bottom && buttonHeight > 32) buttonHeight--;
            int cursor = y;
            keyboard = new Rectangle(x, cursor, width, buttonHeight);
            cursor += buttonHeight + gap;
            int backWidth = System.Math.Max(40, (width - gap) / 2);
            back = new Rectangle(x, cursor, backWidth, buttonHeight);
            next = new Rectangle(back.Right + gap, cursor, System.Math.Max(40, x + width - (back.Right + gap)), buttonHeight);
            cursor += buttonHeight + gap;
            milestones = Row(x, ref cursor, width, buttonHeight, gap);
            missed = Row(x, ref cursor, width, buttonHeight, gap);
            users = Row(x, ref cursor, width, buttonHeight, gap);
            int showWidth = System.Math.Min(140, System.Math.Max(72, width * 28 / 100));
            showLabel = new Rectangle(x, cursor, showWidth, showHeight);
            showList = new Rectangle(showLabel.Right + 6, cursor, System.Math.Max(40, x + width - (showLabel.Right + 6)), showHeight);
            cursor += showHeight + gap;
            everyoneLabel = new Rectangle(x, cursor, width, labelHeight);
            cursor += labelHeight + labelGap;
            everyone = new Rectangle(x, cursor, width, comboHeight);
            cursor += comboHeight + gap;
            remove = Row(x, ref cursor, width, buttonHeight, gap);
            import = Row(x, ref cursor, width, buttonHeight, gap);
            invite = Row(x, ref cursor, width, buttonHeight, gap);

            // The newsletter block takes what lies below the invite row to the rail's bottom, at
            // least 40 px; NewsHeight only decides how much the controls above must shrink.
            int newsletterHeight = System.Math.Max(40, bottom - cursor);
            newsletter = new Rectangle(x, cursor, width, newsletterHeight);
        }

        // Successive floors for the compact column; each shrink step takes one pixel off
        // the first row still above its floor in the current tier.
        private static readonly ColumnFloor[] ColumnFloors =
        [
            new ColumnFloor(72, 168, 156, 88, 8, 10, 26, 176, 168, 152),
            new ColumnFloor(60, 150, 140, 80, 6, 8, 24, 168, 150, 136),
            new ColumnFloor(48, 136, 124, 72, 4, 6, 22, 156, 132, 124),
            new ColumnFloor(40, 120, 108, 64, 4, 6, 20, 140, 116, 112),
            new ColumnFloor(32, 100, 92, 56, 3, 4, 18, 120, 100, 100),
            new ColumnFloor(24, 72, 80, 48, 2, 4, 16, 96, 84, 88),
            new ColumnFloor(16, 64, 72, 44, 2, 4, 16, 72, 84, 72),
            new ColumnFloor(8, 48, 64, 40, 2, 4, 14, 56, 84, 60),
        ];

        /// <summary>
        /// One tier of least heights for the compact column's rows, plus its gap and margin; fields
        /// are in the order ShrinkColumn checks them.
        /// </summary>
        private readonly record struct ColumnFloor(int Comments, int Website, int Name, int Contact, int Gap, int Margin, int Label, int Details, int Follow, int Address);

        /// <summary>
        /// Takes one pixel from the first row still above its floor in the first tier that has one,
        /// and returns true. It returns false only once every row is at or below the last tier's
        /// floor.
        /// </summary>
        private static bool ShrinkColumn(
            ref int comments, ref int follow, ref int address, ref int name,
            ref int website, ref int contact, ref int details, ref int label,
            ref int gap, ref int margin, bool detailsOpen)
        {
            // From the compact plan's starting values, the first tier takes gap from 10 to 8,
            // margin from 12 to 10 and label from 28 to 26; the second tier then starts on the
            // name row.
            foreach (var floor in ColumnFloors)
            {
                if (comments > floor.Comments) { comments--; return true; }
                if (website > floor.Website) { website--; return true; }
                if (name > floor.Name) { name--; return true; }
                if (contact > floor.Contact) { contact--; return true; }
                if (gap > floor.Gap) { gap--; return true; }
                if (margin > floor.Margin) { margin--; return true; }
                if (label > floor.Label) { label--; return true; }
                // Details only shrink while the details card is open, so a closed card's zero
                // height is never reduced.
                if (detailsOpen && details > floor.Details) { details--; return true; }
                if (follow > floor.Follow) { follow--; return true; }
                if (address > floor.Address) { address--; return true; }
            }
            return false;
        }

        private static bool ShrinkRail(
            ref int button, ref int gap, ref int label, ref int combo,
            ref int hint, ref int contact, ref int toggle)
        {
            // Fixed order of floors: buttons to 36, gap to 4, label and combo (already at 28 and
            // 56 from the start), buttons to 28, hint 24, contact rows 44, toggle 56, then a
            // second round down to buttons 22 and toggle 40.
            if (button > 36) { button--; return true; }
            if (gap > 4) { gap--; return true; }
            if (label > 28) { label--; return true; }
            if (combo > 56) { combo--; return true; }
            if (button > 28) { button--; return true; }
            if (hint > 24) { hint--; return true; }
            if (contact > 44) { contact--; return true; }
            if (toggle > 56) { toggle--; return true; }
            if (button > 24) { button--; return true; }
            if (hint > 18) { hint--; return true; }
            if (contact > 36) { contact--; return true; }
            if (toggle > 44) { toggle--; return true; }
            if (combo > 56) { combo--; return true; }
            if (label > 24) { label--; return true; }
            if (button > 22) { button--; return true; }
            if (toggle > 40) { toggle--; return true; }
            return false;
        }

        /// <summary>A row clipped to the column's own bottom so the rows after it are never
        /// pushed off-screen.</summary>
        private static Rectangle FitRow(int x, ref int y, int width, int height, int gap, int limit)
        {
            // Once earlier rows have reached the limit, the rest come back empty rather than with
            // a negative or zero height.
            if (y >= limit)
            {
                return Rectangle.Empty;
            }

            // The row is clipped to the room above the limit, at least 1 px, and the next row
            // starts one gap below it.
            int room = System.Math.Min(height, System.Math.Max(1, limit - y));
            var row = new Rectangle(x, y, width, room);
            y += room + gap;
            return row;
        }

        private static Rectangle Row(int x, ref int cursor, int width, int height, int gap)
        {
            // Plain stacking helper: it places the row at the cursor and moves the cursor past its
            // height and the gap.
            var row = new Rectangle(x, cursor, width, height);
            cursor += height + gap;
            return row;
        }

        private static bool Intersects(Rectangle left, Rectangle right)
        {
            // Empty rectangles (zero or negative size) never count as overlapping, so optional
            // controls left empty do not fail Fits.
            return left.Width > 0
                   && left.Height > 0
                   && right.Width > 0
                   && right.Height > 0
                   && left.IntersectsWith(right);
        }

        /// <summary>
        /// Widths for the bottom bar's left-hand buttons. With measured needs for every button they
        /// are honoured, at least 64 px each, and scaled down together if they exceed the room;
        /// otherwise the room is split evenly.
        /// </summary>
        private static int[] LeftWidths(int count, int room, int captionWidth, bool badgeOn, int badgeTextWidth, IReadOnlyList<int> needed)
        {
            var widths = new int[count];
            // Badge width is the badge text plus 8 (40 px text assumed when unknown), at least 36
            // px, or zero when no badge is shown.
            int badge = badgeOn ? System.Math.Max(CommentsLabelHeight, (badgeTextWidth > 0 ? badgeTextWidth : 40) + 8) : 0;
            // The measured needs are used only when there is one for each button; a shorter list
            // falls back to the even split.
            if (needed != null && needed.Count >= count)
            {
                int total = 0;
                for (int i = 0; i < count; i++)
                {
                    widths[i] = System.Math.Max(64, needed[i]);
                    if (i == 0 && badgeOn)
                    {
                        // The first button, which carries the badge, also needs its caption, the
                        // badge and 16 px of padding.
                        widths[i] = System.Math.Max(widths[i], captionWidth + badge + 16);
                    }

                    total += widths[i];
                }

                // Example: needs 100, 150 and 90 in a room of 300 total 340, so each is scaled by
                // 300/340 to 88, 132 and 79, none below 36.
                if (total > room && total > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        widths[i] = System.Math.Max(CommentsLabelHeight, widths[i] * room / total);
                    }
                }

                return widths;
            }

            // Even split: room 1036 for three buttons gives 345 each.
            int each = System.Math.Max(1, room / count);
            for (int i = 0; i < count; i++)
            {
                widths[i] = each;
            }

            return widths;
        }

        /// <summary>
        /// Every rectangle of the body layout; Photo, Classes, ShowLabel and ShowList default to
        /// empty when a caller omits them.
        /// </summary>
        public readonly record struct BodyPlan(Rectangle Clear, Rectangle Name, Rectangle Details, Rectangle Contact, Rectangle Member, Rectangle Address, Rectangle CommentsLabel, Rectangle Comments, Rectangle FollowUp, Rectangle Website, Rectangle Keyboard, Rectangle Back, Rectangle Next, Rectangle Milestones, Rectangle Missed, Rectangle Users, Rectangle EveryoneLabel, Rectangle Everyone, Rectangle Remove, Rectangle Import, Rectangle Invite, Rectangle Newsletter, Rectangle Prospect, Rectangle Photo = default, Rectangle Classes = default, Rectangle ShowLabel = default, Rectangle ShowList = default);

        /// <summary>
        /// Where the fixed bar's controls go: save, help and close at the right, the
        /// left-hand buttons from the left margin, and a note in whatever is left between.
        /// </summary>
        public readonly record struct BarPlan(IReadOnlyList<Rectangle> Left, Rectangle Save, Rectangle Help, Rectangle Close, Rectangle Badge, Rectangle Note);

        /// <summary>
        /// Lays out the fixed bar right to left. Example: a 1600×64 bar gets 48 px buttons at y 8;
        /// close sits at x 1428 (160 wide), help at 1296 (120) and save at 1084 (200). The
        /// left-hand buttons share x 12 to 1072.
        /// </summary>
        public static BarPlan BottomBar(
            int barWidth, int barHeight, int leftCount, bool badgeOn,
            int captionWidth, int badgeTextWidth = 0, IReadOnlyList<int> leftNeeded = null)
        {
            barWidth = System.Math.Max(1, barWidth);
            barHeight = System.Math.Max(1, barHeight);
            const int margin = 12;

            // Button height is the bar less 16 px, held between 36 and 48.
            int buttonHeight = System.Math.Min(48, System.Math.Max(36, barHeight - 16));
            int buttonTop = System.Math.Max(0, (barHeight - buttonHeight) / 2);
            const int gap = 12;

            // Help, save and close widths are a twelfth, an eighth and a tenth of the bar, each
            // clamped (88–120, 120–220, 100–160).
            int helpWidth = System.Math.Min(120, System.Math.Max(88, barWidth / 12));
            int saveWidth = System.Math.Min(220, System.Math.Max(120, barWidth / 8));
            int closeWidth = System.Math.Min(160, System.Math.Max(100, barWidth / 10));

            int closeRight = barWidth - margin;
            var close = new Rectangle(closeRight - closeWidth, buttonTop, closeWidth, buttonHeight);
            var help = new Rectangle(close.Left - gap - helpWidth, buttonTop, helpWidth, buttonHeight);
            var save = new Rectangle(help.Left - gap - saveWidth, buttonTop, saveWidth, buttonHeight);

            // The room left of save is dealt out to the left-hand buttons; when it runs
            // out, it runs out from the right.
            int leftLeft = margin;
            int leftEnd = save.Left - gap;
            const int flagGap = 12;
            var left = new Rectangle[System.Math.Max(0, leftCount)];
            // Left-hand buttons are laid out only when some room is left of save; otherwise their
            // array holds empty rectangles.
            if (leftCount > 0 && leftEnd > leftLeft)
            {
                int gaps = gap * System.Math.Max(0, leftCount - 1);
                // Room after the gaps between left buttons, at least one pixel per button. In the
                // 1600 example with three buttons this is 1072 − 12 − 24 = 1036.
                int available = System.Math.Max(leftCount, leftEnd - leftLeft - gaps);
                int[] widths = LeftWidths(leftCount, available, captionWidth, badgeOn, badgeTextWidth, leftNeeded);
                int x = leftLeft;
                for (int i = 0; i < leftCount; i++)
                {
                    // Each button is clipped to what remains before save, so buttons that do not
                    // fit end up narrow rather than overlapping save.
                    int cellLeft = System.Math.Max(1, leftEnd - x);
                    int w = System.Math.Min(widths[i], cellLeft);
                    left[i] = new Rectangle(x, buttonTop, w, buttonHeight);
                    x += w + gap;
                }
            }

            var badge = Rectangle.Empty;
            // The badge goes only on a first button that actually got width.
            if (badgeOn && left.Length > 0 && left[0].Width > 0)
            {
                badge = BadgeOnCorner(left[0], captionWidth, badgeTextWidth);
            }

            // The note sits 12 px right of the last left button and ends 12 px before save; under
            // 80 px it is dropped. In the 1600 example the buttons end at 1071, leaving −11 px, so
            // there is no note.
            int noteLeft = left.Length > 0 ? left[left.Length - 1].Right + flagGap : margin;
            int noteWidth = save.Left - flagGap - noteLeft;
            var note = noteWidth >= 80
                ? new Rectangle(noteLeft, buttonTop, noteWidth, buttonHeight)
                : Rectangle.Empty;

            return new BarPlan(left, save, help, close, badge, note);
        }

        /// <summary>
        /// The corner of a button its badge sits in, kept clear of the caption it marks.
        /// Where the caption leaves no room beside it, the badge moves above or beside it,
        /// or is dropped.
        /// </summary>
        public static Rectangle BadgeOnCorner(Rectangle button, int captionWidth, int badgeTextWidth = 0)
        {
            // Badge text of unknown width (zero or less) is taken as 40 px.
            int badgeTextW = badgeTextWidth > 0 ? badgeTextWidth : 40;
            // Badge width is the text plus 8, at least 36, but no wider than the button less 8
            // (never under 20).
            int badgeW = System.Math.Min(
                System.Math.Max(CommentsLabelHeight, badgeTextW + 8), System.Math.Max(AddressListChrome, button.Width - 8));
            int badgeH = 18;
            int badgeX = button.Right - badgeW - 4;
            // On a button too narrow for the badge at its right corner, the badge moves to 2 px
            // from the left edge and shrinks to fit, at least 16 px.
            if (badgeX < button.Left + 2)
            {
                badgeX = button.Left + 2;
                badgeW = System.Math.Max(16, button.Right - 4 - badgeX);
            }

            int badgeY = button.Top + 3;
            var badge = new Rectangle(badgeX, badgeY, badgeW, badgeH);

            var captionBand = CaptionBand(button, captionWidth);
            // Example: a 200×48 button at the origin with an 80 px caption has its caption band at
            // x 60–140, and the badge at x 158–196, y 3–21, is already clear.
            if (badge.IntersectsWith(captionBand))
            {
                // Room to the right of the caption band, keeping 4 px on both sides; a badge needs
                // at least 28 px there to stay in the top-right corner.
                int aside = button.Right - 4 - (captionBand.Right + 4);
                if (aside >= 28)
                {
                    int w = System.Math.Min(badgeW, aside);
                    badge = new Rectangle(button.Right - 4 - w, button.Top + 3, w, badgeH);
                }
                else
                {
                    // Headroom above the caption. Example: a 180 px caption on that 200×48 button
                    // leaves only 2 px beside it but 11 px above, so the badge becomes 38×11 at y
                    // 1 above the caption.
                    int free = captionBand.Top - button.Top - 1;
                    if (free >= Gap)
                    {
                        int sideW = System.Math.Min(badgeW, System.Math.Max(28, button.Width / 3));
                        int left = System.Math.Max(button.Left + 2, button.Right - 4 - sideW);
                        badge = new Rectangle(left, button.Top + 1, System.Math.Max(12, button.Right - 4 - left), free);
                    }
                    else
                    {
                        // With no headroom either, the badge is squeezed right of the caption if
                        // at least 16 px remain; otherwise it stays where it was for the checks
                        // below.
                        int left = captionBand.Right + 2;
                        if (left < button.Right - 16)
                        {
                            badge = new Rectangle(left, button.Top + 3, button.Right - 4 - left, badgeH);
                        }
                    }
                }
            }

            // Final clamps keep the badge inside the button: left edge, right edge less 2 px, and
            // bottom edge, with at least 12 px of width or height.
            if (badge.Left < button.Left)
            {
                badge.X = button.Left;
            }

            if (badge.Right > button.Right - 2)
            {
                badge.Width = System.Math.Max(12, button.Right - 2 - badge.Left);
            }

            if (badge.Bottom > button.Bottom)
            {
                badge.Height = System.Math.Max(12, button.Bottom - badge.Top);
            }

            // A badge that still covers the caption after clamping moves into the headroom when
            // there is at least 10 px, or is dropped.
            captionBand = CaptionBand(button, captionWidth);
            if (badge.Width > 0 && badge.IntersectsWith(captionBand))
            {
                int free = captionBand.Top - button.Top - 1;
                if (free >= Gap)
                {
                    badge = new Rectangle(badge.Left, button.Top + 1, badge.Width, free);
                }
                else
                {
                    badge = Rectangle.Empty;
                }
            }

            return badge;
        }

        /// <summary>The band of the button its caption is centred in.</summary>
        public static Rectangle CaptionBand(Rectangle button, int captionWidth)
        {
            // The caption band is the caption's width (at most the button less 8) by up to 24 px
            // of height, centred in the button. A 200×48 button with an 80 px caption gives (60,
            // 12, 80, 24).
            int width = System.Math.Min(System.Math.Max(0, captionWidth), System.Math.Max(0, button.Width - 8));
            int height = System.Math.Min(ScreenMargin, System.Math.Max(12, button.Height - 16));
            int x = button.Left + System.Math.Max(0, (button.Width - width) / 2);
            int y = button.Top + System.Math.Max(0, (button.Height - height) / 2);
            return new Rectangle(x, y, width, height);
        }

        /// <summary>How a follow-up card is divided: the status, its list and the add button.</summary>
        public readonly record struct FollowUpPlan(Rectangle Status, Rectangle List, Rectangle Add);

        /// <summary>
        /// Place a follow-up card's status, list and add button inside the card. The add
        /// button sits below the list when there is room, otherwise beside it.
        /// </summary>
        public static FollowUpPlan PlaceFollowUp(int cardWidth, int cardHeight, int addTextWidth)
        {
            // Example: a 500×176 card with a 60 px add caption puts status at (12, 48, 476, 22)
            // and the list at (12, 76, 476, 46). The 108×40 add button sits below the list at y
            // 128.
            cardWidth = System.Math.Max(1, cardWidth);
            cardHeight = System.Math.Max(1, cardHeight);
            const int inset = 12;
            const int buttonGap = 8;
            // Despite its name, addHeight is the status row's top: 48 px on cards 140 px or
            // taller, 28 otherwise.
            int addHeight = cardHeight >= 140 ? 48 : 28;
            // Status is an eighth of the card height held between 18 and 28 px; the add button
            // height is a quarter held between 32 and 40.
            int statusHeight = System.Math.Min(28, System.Math.Max(18, cardHeight / 8));
            int add = System.Math.Min(40, System.Math.Max(32, cardHeight / 4));
            // The add button is its caption plus 28 px, at least 108, but never wider than the
            // card's inner width (at least 72).
            int addWidth = System.Math.Min(
                System.Math.Max(108, addTextWidth + 28), System.Math.Max(72, cardWidth - inset * 2));

            const int followUpGap = 8;
            int listTop = addHeight + statusHeight + 6;
            int addY = cardHeight - followUpGap - add;
            // Stacking needs at least 24 px of list above the button and the button ending within
            // 2 px of the card's bottom.
            bool addFits = addY >= listTop + ScreenMargin && !(addY + add > cardHeight - 2);

            var status = new Rectangle(inset, addHeight, System.Math.Max(AddressListChrome, cardWidth - inset * 2), statusHeight);
            // Status is trimmed so it ends 2 px above the list, at least 14 px tall.
            if (status.Bottom > listTop)
            {
                status.Height = System.Math.Max(14, listTop - status.Y - 2);
            }

            if (addFits)
            {
                // The list runs from listTop down to 6 px above the button, at least 20 px.
                int listHeight = System.Math.Max(AddressListChrome, addY - 6 - listTop);
                var list = new Rectangle(inset, listTop, System.Math.Max(AddressListChrome, cardWidth - inset * 2), listHeight);
                var addButton = new Rectangle(inset, addY, addWidth, add);
                return new FollowUpPlan(status, list, addButton);
            }

            // Side by side: the list and the button start on the same line, far enough up
            // that the button stays inside the card.
            int splitTop = listTop;
            // Side by side, the row moves up when the button would otherwise end closer than 8 px
            // to the card's bottom, but never above y 4.
            if (splitTop + add > cardHeight - followUpGap)
            {
                splitTop = System.Math.Max(4, cardHeight - followUpGap - add);
            }
            // Status moves up to stay 4 px above the raised row if the two would touch.
            if (status.Bottom > splitTop - 2)
            {
                status.Y = System.Math.Max(4, splitTop - status.Height - 4);
            }

            // Example: a 500×96 card takes this path; the list is 500 − 24 − 108 − 8 = 360 px wide
            // at y 52, and the add button sits at x 380.
            int listWidth = System.Math.Max(
                ScreenMargin, cardWidth - inset * 2 - addWidth - buttonGap);
            // The list's height is a third of the card, at least the button's height, and no
            // taller than the room to 2 px from the bottom (32 px in the 500×96 example).
            int sideListHeight = System.Math.Max(add, System.Math.Min(
                cardHeight - 2 - splitTop, System.Math.Max(add, cardHeight / 3)));
            var sideList = new Rectangle(inset, splitTop, listWidth, sideListHeight);
            var sideAdd = new Rectangle(inset + listWidth + buttonGap, splitTop, addWidth, add);

            // never let the button run off the card's right edge
            if (sideAdd.Right > cardWidth - 4)
            {
                // Final clamps keep the button inside the right and bottom edges, with floors of
                // 40 and 24 px.
                sideAdd.Width = System.Math.Max(40, cardWidth - 4 - sideAdd.Left);
            }

            // keep both controls inside the card at any height
            if (sideAdd.Bottom > cardHeight - 2)
            {
                sideAdd.Height = System.Math.Max(ScreenMargin, cardHeight - 2 - sideAdd.Top);
            }

            if (sideList.Bottom > cardHeight - 2)
            {
                sideList.Height = System.Math.Max(16, cardHeight - 2 - sideList.Top);
            }

            return new FollowUpPlan(status, sideList, sideAdd);
        }

        /// <summary>Where the address card puts each caption and field.</summary>
        public readonly record struct AddressPlan(Rectangle CountryLabel, Rectangle Country, Rectangle StateLabel, Rectangle State, Rectangle ZipLabel, Rectangle Zip, Rectangle StreetLabel, Rectangle Street, Rectangle CityLabel, Rectangle City, Rectangle AptLabel, Rectangle Apt);

        /// <summary>
        /// Place the address card's captions and fields, one line of the chosen
        /// arrangement after another below the title.
        /// </summary>
        public static AddressPlan PlaceAddress(int cardWidth, int cardHeight, int countryLabel, int stateLabel, int zipLabel, int streetLabel, int cityLabel, int aptLabel)
        {
            // Builds its own arrangement from the given caption widths and the estimated 20 pt
            // widths of the sample values, at 96 dpi, then places one line per pitch below the
            // title.
            cardWidth = System.Math.Max(1, cardWidth);
            cardHeight = System.Math.Max(1, cardHeight);
            // Values must fit 20 px less than the card, the same allowance PlanRoomy makes when it
            // sizes the card.
            int inner = System.Math.Max(30, cardWidth - AddressListChrome);
            var fit = ChooseAddress(
                inner, cardHeight,
                countryLabel, stateLabel, zipLabel, streetLabel, cityLabel, aptLabel,
                EstimateTextWidth(WidestCountryValue, 20f), EstimateTextWidth(WidestRegionValue, 20f), EstimateTextWidth(WidestZipValue, 20f),
                EstimateTextWidth(WidestStreetValue, 20f), EstimateTextWidth(WidestCityValue, 20f), EstimateTextWidth(WidestAptValue, 20f),
                96);
            // An arrangement too tall for the card is squeezed by FitAddressWithin, which may
            // leave fields shorter than their face asks for.
            if (fit.CardHeight > cardHeight)
            {
                fit = FitAddressWithin(fit, cardHeight);
            }

            var placed = new Dictionary<AddressPart, (Rectangle Label, Rectangle Control)>();
            // Lines start below the title clearance and step by field height plus row gap; all
            // lines are inset by Gap (10 px).
            int y = System.Math.Max(0, fit.TitleClearance);
            int pitch = System.Math.Max(1, fit.FieldHeight + fit.RowGap);
            foreach (var line in fit.Lines)
            {
                PlaceAddressLine(Gap, y, fit, line, placed);
                y += pitch;
            }

            (Rectangle Label, Rectangle Control) Placed(AddressPart part) =>
                placed.TryGetValue(part, out var value) ? value : (Rectangle.Empty, Rectangle.Empty);

            // Each part is looked up by name; any part not on a line comes back as empty
            // rectangles.
            var country = Placed(AddressPart.Country);
            var state = Placed(AddressPart.State);
            var zip = Placed(AddressPart.Zip);
            var street = Placed(AddressPart.Street);
            var city = Placed(AddressPart.City);
            var apt = Placed(AddressPart.Apt);
            return new AddressPlan(
                country.Label, country.Control, state.Label, state.Control, zip.Label, zip.Control,
                street.Label, street.Control, city.Label, city.Control, apt.Label, apt.Control);
        }

        /// <summary>
        /// Places one line's captions and fields, writing them into placed under their parts.
        /// Columns are shared by all lines of the arrangement, so fields on different lines start
        /// at the same x.
        /// </summary>
        private static void PlaceAddressLine(
            int pad, int y, AddressArrangement fit, AddressLine line,
            Dictionary<AddressPart, (Rectangle Label, Rectangle Control)> placed)
        {
            int fieldHeight = System.Math.Max(1, fit.FieldHeight);
            int labelHeight = fieldHeight;

            int leftCaption = fit.CaptionWidth(line.Left);
            // The caption takes its measured width; the field starts past the line's own
            // label column, so a wider caption never overlaps the field.
            var leftLabel = new Rectangle(pad, y, System.Math.Max(1, leftCaption), labelHeight);
            // The field starts 8 px past the arrangement's left caption column, which is sized for
            // the widest left-hand caption, so a caption cannot run into its field.
            int leftX = pad + fit.LeftLabel + 8;

            if (line.Right is { } second)
            {
                int leftControl = System.Math.Max(8, fit.LeftField - 8);
                var leftField = new Rectangle(leftX, y, leftControl, fieldHeight);

                // The right cell starts where the left field's column ends. Left label column, 8,
                // left field, right label column, 8 and right field add up to the inner width, so
                // the line ends at pad plus that width.
                int rightCellX = leftX + fit.LeftField;
                int rightCaption = fit.CaptionWidth(second);
                var rightLabel = new Rectangle(rightCellX, y, System.Math.Max(1, rightCaption), labelHeight);
                int secondX = rightCellX + fit.RightLabel + 8;
                // Both fields are drawn 8 px narrower than their columns, leaving a gap before the
                // next cell or the card edge.
                int rightControl = System.Math.Max(8, fit.RightField - 8);
                var secondField = new Rectangle(secondX, y, rightControl, fieldHeight);

                placed[line.Left] = (leftLabel, leftField);
                placed[second] = (rightLabel, secondField);
            }
            else
            {
                // A part alone on its line gets the whole line through CellWidth, less 8 px.
                int control = System.Math.Max(8, fit.CellWidth(line.Left) - 8);
                placed[line.Left] = (leftLabel, new Rectangle(leftX, y, control, fieldHeight));
            }
        }

        /// <summary>Where each name control is placed: three captioned fields across the
        /// top, then the household caption, its pick and the Choose / More buttons.</summary>
        public readonly record struct NamePlan(Rectangle FirstLabel, Rectangle First, Rectangle LastLabel, Rectangle Last, Rectangle PreferredLabel, Rectangle Preferred, Rectangle HouseholdLabel, Rectangle HouseholdPick, Rectangle Choose, Rectangle More);

        /// <summary>
        /// Place the name card: each field under its caption in three equal columns, and
        /// the button strip along the bottom of the card.
        /// </summary>
        public static NamePlan PlaceName(int cardWidth, int cardHeight, int chooseWidth, int moreWidth)
        {
            // Example: an 800×176 card with choose 100 and more 90 gives 253 px columns at x 12,
            // 273 and 534. Captions are at y 18 (36 px) and fields at y 58 (40 px). The strip at y
            // 120 holds the household caption (150 px), its pick (404 px at x 168), choose at 580
            // and more at 688.
            cardWidth = System.Math.Max(1, cardWidth);
            cardHeight = System.Math.Max(1, cardHeight);
            const int inset = 12;
            // Buttons are 48 px on cards at least 168 px tall, otherwise a quarter of the card
            // held between 28 and 40.
            int buttonHeight = cardHeight >= 168 ? 48 : System.Math.Min(40, System.Math.Max(28, cardHeight / 4));
            // strip is the top of the button row, 8 px above the card's bottom; wiper, 6 px above
            // it, is the lowest point the name fields may reach.
            int strip = System.Math.Max(inset, cardHeight - 8 - buttonHeight);
            int wiper = strip - 6;

            // On shorter cards the captions and fields are sized from the room above wiper.
            int labelHeight = cardHeight >= 168 ? CommentsLabelHeight : System.Math.Min(24, System.Math.Max(14, wiper / 5));
            int panelTop = cardHeight >= 168 ? 18 : 8;
            int panelHeight = cardHeight >= 168 ? 40 : System.Math.Min(CommentsLabelHeight, System.Math.Max(16, wiper / 3));

            int labelTop = panelTop + labelHeight + 4;
            // Fields that would reach past wiper are cut to fit, at least 14 px.
            if (labelTop + panelHeight > wiper)
            {
                panelHeight = System.Math.Max(14, wiper - labelTop);
            }

            const int gap = 8;
            bool twoButtons = moreWidth > 0;
            // Three equal columns across the card between 12 px insets with two 8 px gaps, each at
            // least 40 px; the third field takes what remains to the right inset.
            int column = System.Math.Max(40, (cardWidth - inset * 2 - gap * 2) / 3);
            int firstLeft = inset;
            int secondLeft = firstLeft + column + gap;
            int fieldLeft = secondLeft + column + gap;
            int fieldWidth = System.Math.Max(ScreenMargin, cardWidth - inset - fieldLeft);

            var firstCaption = new Rectangle(firstLeft, panelTop, column, labelHeight);
            var first = new Rectangle(firstLeft, labelTop, column, panelHeight);
            var secondCaption = new Rectangle(secondLeft, panelTop, column, labelHeight);
            var second = new Rectangle(secondLeft, labelTop, column, panelHeight);
            var fieldCaption = new Rectangle(fieldLeft, panelTop, fieldWidth, labelHeight);
            var field = new Rectangle(fieldLeft, labelTop, fieldWidth, panelHeight);

            // Both buttons share one width, the wider of the two requests held between 72 and 190
            // px; without a more button only choose counts.
            int desiredChoose = System.Math.Max(72, System.Math.Min(190, System.Math.Max(chooseWidth, twoButtons ? moreWidth : chooseWidth)));
            int minimumDouble = twoButtons ? desiredChoose * 2 + gap : desiredChoose;
            // The choose buttons are capped so the household pick keeps its room.
            int captionWidthActual = twoButtons
                ? System.Math.Min(150, System.Math.Max(72, cardWidth / 5))
                : System.Math.Min(420, System.Math.Max(180, cardWidth / 3));
            // Despite its name, widthChoose is the x where the household pick starts, just right
            // of its caption.
            int widthChoose = inset + captionWidthActual + 6;
            int widthMinimum = System.Math.Max(40, cardWidth - inset - widthChoose - minimumDouble - gap);
            // If the caption, the pick's minimum and the buttons overrun the card, the buttons are
            // shrunk (not under 64 px each) and the pick takes what is left, at least 24.
            if (widthChoose + widthMinimum + minimumDouble + inset > cardWidth)
            {
                int buttonsNeeded = twoButtons ? 2 : 1;
                desiredChoose = System.Math.Max(64, (cardWidth - inset - widthChoose - 16) / buttonsNeeded);
                minimumDouble = buttonsNeeded > 1 ? desiredChoose * 2 + gap : desiredChoose;
                widthMinimum = System.Math.Max(ScreenMargin, cardWidth - inset - widthChoose - minimumDouble - gap);
            }

            var switchCaption = new Rectangle(inset, strip, captionWidthActual, buttonHeight);
            int statusHintGap = 8;
            // The pick is up to 36 px tall, centred in the button strip, and its width sets where
            // choose starts.
            var statusLabel = new Rectangle(widthChoose, switchCaption.Top + System.Math.Max(0, (buttonHeight - System.Math.Min(CommentsLabelHeight, buttonHeight)) / 2), widthMinimum, System.Math.Min(CommentsLabelHeight, buttonHeight));
            var choose = new Rectangle(statusLabel.Right + statusHintGap, strip, desiredChoose, buttonHeight);
            // More is clipped to end at the right inset, never under 40 px.
            var more = twoButtons
                ? new Rectangle(choose.Right + statusHintGap, strip, System.Math.Max(40, System.Math.Min(desiredChoose, cardWidth - inset - (choose.Right + statusHintGap))), buttonHeight)
                : Rectangle.Empty;

            return new NamePlan(firstCaption, first, secondCaption, second, fieldCaption, field, switchCaption, statusLabel, choose, more);
        }

        /// <summary>
        /// The photo panel: the preview on top and the control button along the bottom.
        /// </summary>
        public static (Rectangle Preview, Rectangle Control) PlacePhoto(int columnWidth, int columnHeight, int buttonHeight = 44)
        {
            // Example: a 300 px column with the default 44 px button puts the control at y 256 and
            // the preview from 0 to 250. The button never takes more than half the column and
            // never less than 28 px.
            columnWidth = System.Math.Max(1, columnWidth);
            columnHeight = System.Math.Max(1, columnHeight);
            int buttonH = System.Math.Max(28, System.Math.Min(buttonHeight, columnHeight / 2));
            var control = new Rectangle(0, System.Math.Max(0, columnHeight - buttonH), columnWidth, buttonH);
            var preview = new Rectangle(0, 0, columnWidth, System.Math.Max(1, control.Top - 6));
            return (preview, control);
        }

        /// <summary>
        /// The contact card's two fields. Phone takes what it needs and Email the rest.
        /// </summary>
        public static ContactPlan PlaceContact(int cardWidth, int cardHeight)
        {
            // Example: a 600×128 card puts 36 px captions at y 16 and 40 px fields at y 56. Phone
            // gets 237 px at x 12 with a 120 px caption, and email starts at x 259 with 329 px and
            // a 140 px caption.
            cardWidth = System.Math.Max(1, cardWidth);
            cardHeight = System.Math.Max(1, cardHeight);
            const int inset = 12;
            const int gap = Gap;
            // Cards under 112 px get shorter captions (a quarter of the card, 14–24 px) and start
            // 8 px from the top instead of 16.
            int labelHeight = cardHeight >= 112 ? CommentsLabelHeight : System.Math.Min(24, System.Math.Max(14, cardHeight / 4));
            int panelTop = cardHeight >= 112 ? 16 : 8;
            int labelTop = panelTop + labelHeight + 4;
            int panelHeight = System.Math.Min(40, System.Math.Max(16, cardHeight - labelTop - 8));
            // Fields that would come within 4 px of the card's bottom are cut, at least 14 px.
            if (labelTop + panelHeight > cardHeight - 4)
            {
                panelHeight = System.Math.Max(14, cardHeight - 4 - labelTop);
            }

            int innerWidth = System.Math.Max(40, cardWidth - inset * 2 - gap);
            // Phone takes 42% of the inner width, capped at 260, with a minimum of 168 px once the
            // inner width is 320 or more, and a smaller one below that.
            int phoneRoomMinimum = innerWidth >= 320 ? 168 : System.Math.Min(CommentsBoxHeight, System.Math.Max(72, innerWidth / 2));
            int phoneRoomMaximum = innerWidth - 80;
            int phoneRoom = System.Math.Max(phoneRoomMinimum, System.Math.Min(260, innerWidth * 42 / 100));
            // Phone always leaves email 80 px when it can, but is never squeezed under 72.
            if (phoneRoom > phoneRoomMaximum) phoneRoom = System.Math.Max(72, innerWidth - 80);
            // The phone caption is at most 120 px even when the field is wider.
            int phoneWidth = System.Math.Min(CommentsBoxHeight, phoneRoom);
            var phoneLabel = new Rectangle(inset, panelTop, phoneWidth, labelHeight);
            var phone = new Rectangle(inset, labelTop, phoneRoom, panelHeight);
            int emailCaption = inset + phoneRoom + gap;
            int emailRoom = System.Math.Max(ScreenMargin, cardWidth - inset - emailCaption);
            int emailNeed = 140;
            int emailLabelWidth = System.Math.Min(emailNeed, emailRoom);
            var emailLabel = new Rectangle(emailCaption, panelTop, emailLabelWidth, labelHeight);
            var email = new Rectangle(emailCaption, labelTop, emailRoom, panelHeight);
            return new ContactPlan(phoneLabel, phone, emailLabel, email);
        }

        public readonly record struct ContactPlan(Rectangle PhoneLabel, Rectangle Phone, Rectangle EmailLabel, Rectangle Email);

        /// <summary>Where the website card's controls go: the hint along the top, the status
        /// under it, then the password, its confirmation and the remove button on one row
        /// at the bottom.</summary>
        public readonly record struct WebsitePlan(Rectangle Hint, Rectangle Status, Rectangle PasswordLabel, Rectangle Password, Rectangle ConfirmLabel, Rectangle Confirm, Rectangle Remove);

        /// <summary>
        /// Place the website card's hint, status, password pair and remove button, every
        /// control inside the card's own border.
        /// </summary>
        public static WebsitePlan PlaceWebsite(int cardWidth, int cardHeight, int passwordLabel, int confirmLabel, int removeWidth)
        {
            // Example: a 560×220 card puts the hint at (10, 28, 540, 102) and the status under it
            // (22 px). The password row sits at y 156, 56 px tall.
            cardWidth = System.Math.Max(1, cardWidth);
            cardHeight = System.Math.Max(1, cardHeight);
            const int inset = Gap;
            int hintHeight = System.Math.Min(28, System.Math.Max(18, cardHeight / 6));
            // The bottom row is a third of the card, between 28 px and 56 (40 on cards under 150
            // px), sitting 8 px above the bottom.
            int panelHeight = System.Math.Min(cardHeight >= 150 ? 56 : 40, System.Math.Max(28, cardHeight / 3));
            int panelTop = cardHeight - 8 - panelHeight;
            // On short cards the row is pushed down to keep 14 px below the hint's top offset,
            // taking what height remains to 6 px from the bottom, at least 22.
            if (panelTop < hintHeight + 14)
            {
                panelTop = hintHeight + 14;
                panelHeight = System.Math.Max(22, cardHeight - 6 - panelTop);
            }

            // Status appears only on cards 130 px or taller with more than 48 px between the
            // hint's top offset and the row.
            int statusHeight = cardHeight >= 130 && panelTop - hintHeight > 48 ? 22 : 0;
            int hintTop = hintHeight;
            int hintBoxHeight = System.Math.Max(12, panelTop - 4 - hintTop - statusHeight);
            var hint = new Rectangle(inset, hintTop, System.Math.Max(AddressListChrome, cardWidth - inset * 2), hintBoxHeight);
            var status = statusHeight == 0
                ? Rectangle.Empty
                : new Rectangle(inset, hint.Bottom, hint.Width, statusHeight);
            if (hint.Bottom > panelTop)
            {
                hint.Height = System.Math.Max(8, panelTop - hint.Top - 2);
            }

            if (status.Width > 0 && status.Bottom > panelTop)
            {
                status.Height = System.Math.Max(0, panelTop - status.Top - 2);
            }

            int fieldGap = cardWidth >= 640 ? 6 : 4;
            int width = System.Math.Max(40, cardWidth - inset * 2);
            // Four field gaps are reserved because five pieces share the row: password caption,
            // password, confirm caption, confirm and remove.
            int fieldWidth = System.Math.Max(40, width - fieldGap * 4);

            int pw = System.Math.Max(28, passwordLabel);
            int cp = System.Math.Max(ScreenMargin, confirmLabel);
            int requestedRemove = System.Math.Max(64, removeWidth);
            const int captionGaps = 48;
            int captionGroup = pw + cp + requestedRemove + captionGaps;
            // When the captions and remove button alone overrun the row, the excess comes off
            // remove (down to 64), then the confirm caption (to 24), then the password caption (to
            // 28).
            if (captionGroup > fieldWidth)
            {
                int excess = captionGroup - fieldWidth;
                int removeDeduct = System.Math.Min(excess, System.Math.Max(0, requestedRemove - 64));
                requestedRemove -= removeDeduct;
                excess -= removeDeduct;

                int confirmDeduct = System.Math.Min(excess, System.Math.Max(0, cp - ScreenMargin));
                cp -= confirmDeduct;
                excess -= confirmDeduct;

                int passwordDeduct = System.Math.Min(excess, System.Math.Max(0, pw - 28));
                pw -= passwordDeduct;
            }

            // The two fields split what the captions and remove leave; in the 560 example with
            // captions 90 and 100 and remove 110, that is 224, so 112 each.
            int availablePasswordColumns = System.Math.Max(16, fieldWidth - pw - cp - requestedRemove);
            int pwColumn = System.Math.Max(12, availablePasswordColumns / 2);
            int cpColumn = System.Math.Max(12, availablePasswordColumns - pwColumn);

            int pwLeft = inset;
            // cpLeft is the row's right edge (inset + width), and remove is clipped to end there.
            // In the 560 example the row ends exactly at x 550.
            int cpLeft = inset + width;

            var controlCaptionHeight = System.Math.Min(panelHeight, CommentsLabelHeight);
            var labelTop = panelTop + System.Math.Max(0, (panelHeight - controlCaptionHeight) / 2);
            var passwordCaption = new Rectangle(pwLeft, panelTop, pw, panelHeight);
            int left = pwLeft + pw + fieldGap;
            var passwordField = new Rectangle(left, labelTop, pwColumn, controlCaptionHeight);
            left += pwColumn + fieldGap;
            var confirmCaption = new Rectangle(left, panelTop, cp, panelHeight);
            left += cp + fieldGap;
            var confirmField = new Rectangle(left, labelTop, cpColumn, controlCaptionHeight);
            left = confirmField.Right + fieldGap;
            // Remove keeps its requested width when room allows, at least 16 px; the clamps below
            // keep it inside the row's right edge and 2 px above the card's bottom.
            int removeWidthPlaced = System.Math.Max(16, System.Math.Min(requestedRemove, cpLeft - left));
            var remove = new Rectangle(left, panelTop, removeWidthPlaced, panelHeight);
            if (remove.Right > cpLeft) remove.Width = System.Math.Max(12, cpLeft - remove.Left);
            if (remove.Bottom > cardHeight - 2) remove.Height = System.Math.Max(12, cardHeight - 2 - remove.Top);
            return new WebsitePlan(hint, status, passwordCaption, passwordField, confirmCaption, confirmField, remove);
        }

        /// <summary>True if every control fits the client and no two controls that must
        /// stay apart overlap.</summary>
        public static bool Fits(BodyPlan plan, int width, int height)
        {
            // Checks run cheapest-first and return false at the first failure; the core cards must
            // be non-empty and inside the client.
            var client = new Rectangle(0, 0, width, height);
            var boxes = new[]
            {
                plan.Clear, plan.Name, plan.Contact, plan.Member, plan.Address,
                plan.Comments, plan.FollowUp, plan.Website, plan.Newsletter
            };

            foreach (var box in boxes)
            {
                if (box.Width <= 0 || box.Height <= 0 || !client.Contains(box))
                {
                    return false;
                }
            }

            // Details are optional: an empty details card passes, but a card with width must also
            // have height and lie within the client.
            if (plan.Details.Width > 0)
            {
                if (plan.Details.Height <= 0 || !client.Contains(plan.Details))
                {
                    return false;
                }
            }

            // Only neighbouring cards of one column are compared with each other.
            if (Intersects(plan.Name, plan.Contact) || Intersects(plan.Contact, plan.Address)
                                                  || Intersects(plan.Address, plan.Comments))
            {
                return false;
            }

            if (Intersects(plan.Comments, plan.FollowUp) || Intersects(plan.FollowUp, plan.Website))
            {
                return false;
            }

            // Classes are checked only when present, against the cards above and below them.
            if (plan.Classes.Height > 0)
            {
                if (plan.Classes.Width <= 0 || !client.Contains(plan.Classes)
                                            || Intersects(plan.FollowUp, plan.Classes)
                                            || Intersects(plan.Classes, plan.Website))
                {
                    return false;
                }
            }

            if (Intersects(plan.Contact, plan.Member) || Intersects(plan.Name, plan.Newsletter)
                                                     || Intersects(plan.Website, plan.Newsletter))
            {
                return false;
            }

            // The photo is checked only when present; Intersects ignores an empty details card.
            if (plan.Photo.Width > 0)
            {
                if (!client.Contains(plan.Photo)
                    || Intersects(plan.Photo, plan.Clear) || Intersects(plan.Photo, plan.Name)
                    || Intersects(plan.Photo, plan.Details) || Intersects(plan.Photo, plan.Contact)
                    || Intersects(plan.Photo, plan.Address))
                {
                    return false;
                }
            }

            // Every rail control except the newsletter block and the show row must be non-empty,
            // inside the client and clear of the newsletter block.
            var rail = new[]
            {
                plan.Keyboard, plan.Back, plan.Next, plan.Milestones, plan.Missed,
                plan.Users, plan.EveryoneLabel, plan.Everyone, plan.Remove, plan.Import,
                plan.Invite
            };
            foreach (var item in rail)
            {
                if (item.Width <= 0 || item.Height <= 0 || !client.Contains(item) || Intersects(item, plan.Newsletter))
                {
                    return false;
                }
            }

            // The invite row must end at or above the newsletter block's top, not merely avoid
            // overlapping it.
            if (Intersects(plan.Back, plan.Next) || plan.Invite.Bottom > plan.Newsletter.Top)
            {
                return false;
            }

            if (plan.Website.Bottom > height || plan.Newsletter.Bottom > height)
            {
                return false;
            }

            // Member must end at or before the rail's left edge.
            if (plan.Member.Right > plan.Keyboard.Left)
            {
                return false;
            }

            // Prospect is optional; when present it must be inside the client, clear of member,
            // contact and the newsletter, and left of the rail.
            if (plan.Prospect.Width > 0)
            {
                if (plan.Prospect.Height <= 0 || !client.Contains(plan.Prospect))
                {
                    return false;
                }

                // Prospect shares Member's band, clear of the contact card and the rail.
                if (Intersects(plan.Prospect, plan.Member) || Intersects(plan.Prospect, plan.Contact)
                    || Intersects(plan.Prospect, plan.Newsletter))
                {
                    return false;
                }

                if (plan.Prospect.Right > plan.Keyboard.Left)
                {
                    return false;
                }
            }

            if (Intersects(plan.EveryoneLabel, plan.Everyone)
                || plan.EveryoneLabel.Bottom > plan.Everyone.Top)
            {
                return false;
            }

            if (plan.Remove.Width > 0)
            {
                if (Intersects(plan.Everyone, plan.Remove)
                    || plan.Everyone.Bottom > plan.Remove.Top)
                {
                    return false;
                }
            }

            // The show row is checked only when its list has width; then its caption must exist
            // and both must sit above the everyone caption.
            if (plan.ShowList.Width > 0)
            {
                if (plan.ShowLabel.Width <= 0 || plan.ShowLabel.Height <= 0 || plan.ShowList.Height <= 0)
                {
                    return false;
                }

                if (!client.Contains(plan.ShowLabel) || !client.Contains(plan.ShowList))
                {
                    return false;
                }

                if (Intersects(plan.ShowLabel, plan.ShowList)
                    || Intersects(plan.ShowList, plan.EveryoneLabel)
                    || Intersects(plan.ShowList, plan.Newsletter))
                {
                    return false;
                }

                if (plan.ShowList.Bottom > plan.EveryoneLabel.Top)
                {
                    return false;
                }
            }

            // Finally the name card must end at or before the rail's left edge.
            return plan.Keyboard.Left >= plan.Name.Right;
        }

        /// <summary>
        /// Picks the largest face, row gap and padding, and the first line arrangement,
        /// whose values fit the width and whose card fits the height. If none fits the
        /// height, the first whose values fit is returned marked as not fitting.
        /// </summary>
        public static AddressArrangement ChooseAddress(int innerWidth, int maxCardHeight, int country, int state, int zip, int street, int city, int apt, int countryValue, int stateValue, int zipValue, int streetValue, int cityValue, int aptValue, int dpi)
        {
            // Widths under 40 px are treated as 40.
            innerWidth = System.Math.Max(40, innerWidth);
            var labels = new Dictionary<AddressPart, int>
            {
                [AddressPart.Country] = country, [AddressPart.State] = state, [AddressPart.Zip] = zip,
                [AddressPart.Street] = street, [AddressPart.City] = city, [AddressPart.Apt] = apt
            };
            var values = new Dictionary<AddressPart, int>
            {
                [AddressPart.Country] = countryValue, [AddressPart.State] = stateValue, [AddressPart.Zip] = zipValue,
                [AddressPart.Street] = streetValue, [AddressPart.City] = cityValue, [AddressPart.Apt] = aptValue
            };
            // Line groupings from most shared to fully single: four lines (apt with city, state
            // with zip), five, five again, and six lines with one part each.
            var order = new[]
            {
                new[] { new AddressLine(AddressPart.Street, null), new AddressLine(AddressPart.Apt, AddressPart.City), new AddressLine(AddressPart.State, AddressPart.Zip), new AddressLine(AddressPart.Country, null) },
                new[] { new AddressLine(AddressPart.Street, null), new AddressLine(AddressPart.Apt, AddressPart.City), new AddressLine(AddressPart.State, null), new AddressLine(AddressPart.Zip, null), new AddressLine(AddressPart.Country, null) },
                new[] { new AddressLine(AddressPart.Street, null), new AddressLine(AddressPart.Apt, null), new AddressLine(AddressPart.City, null), new AddressLine(AddressPart.State, AddressPart.Zip), new AddressLine(AddressPart.Country, null) },
                new[] { new AddressLine(AddressPart.Street, null), new AddressLine(AddressPart.Apt, null), new AddressLine(AddressPart.City, null), new AddressLine(AddressPart.State, null), new AddressLine(AddressPart.Zip, null), new AddressLine(AddressPart.Country, null) }
            };

            // Search order: largest face first (20 down to 12 pt), then row gap 8, 4, 2, then
            // bottom pad 8, 4, then the four groupings. Up to 216 arrangements are built, and the
            // first whose values fit and whose card fits the height wins.
            var fieldSizes = new[] { 20f, 19f, 18f, 17f, 16f, 15f, 14f, 13f, 12f };
            var gaps = new[] { 8, 4, 2 };
            var tops = new[] { 8, 4 };
            AddressArrangement? best = null;

            foreach (float fieldFace in fieldSizes)
            {
                foreach (int gap in gaps)
                {
                    foreach (int topPad in tops)
                    {
                        foreach (var layout in order)
                        {
                            var fit = BuildAddress(innerWidth, fieldFace, gap, topPad, dpi, labels, values, layout);
                            if (!fit.ValuesFit)
                            {
                                continue;
                            }

                            // The first arrangement whose values fit is remembered as the fallback
                            // when no height fits.
                            best ??= fit;
                            if (fit.CardHeight <= maxCardHeight)
                            {
                                return fit;
                            }
                        }
                    }
                }
            }

            if (best != null)
            {
                return best.Value with { ValuesFit = false };
            }

            // When no face fits the values, a 10 pt six-line arrangement with 2 px gaps and a 4 px
            // pad is returned, marked as not fitting.
            var floor = BuildAddress(innerWidth, 10f, 2, 4, dpi, labels, values, order[3]);
            return floor with { ValuesFit = false };
        }

        /// <summary>
        /// Squeezes an arrangement into a card height: the row gap first, then the bottom
        /// padding, the field height and the title clearance.
        /// </summary>
        public static AddressArrangement FitAddressWithin(AddressArrangement arrangement, int maxCardHeight)
        {
            // Arrangements that already fit are returned unchanged, and so are targets under 40
            // px. Example: four lines of 43 px fields with title 34 against a 200 px card start at
            // gap 2 and pad 4 (218). Gaps then go to 0 (210), pad to 2 (208) and fields to 41,
            // making 200.
            if (arrangement.CardHeight <= maxCardHeight || maxCardHeight < 40)
            {
                return arrangement;
            }

            int rows = System.Math.Max(1, arrangement.Lines?.Length ?? 1);
            int Card(int titlePx, int fieldPx, int gapPx, int bottomPx) =>
                titlePx + rows * (fieldPx + gapPx) + bottomPx;

            int titles = arrangement.TitleClearance;
            // The squeeze starts from a pad of at most 4 and a gap of at most 2, trimming those
            // before any loop runs.
            int bottoms = System.Math.Min(arrangement.BottomPad, 4);
            int gaps = System.Math.Min(arrangement.RowGap, 2);
            int fields = arrangement.FieldHeight;

            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && gaps > 0) gaps--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && bottoms > 2) bottoms--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && fields > 14) fields--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && titles > 16) titles--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && fields > 1) fields--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && titles > 0) titles--;
            while (Card(titles, fields, gaps, bottoms) > maxCardHeight && bottoms > 0) bottoms--;
            int card = Card(titles, fields, gaps, bottoms);
            // The result still counts as fitting only if the field height, row gap and title
            // clearance were all left untouched; the 200 px example is marked as not fitting.
            bool valuesFit = arrangement.ValuesFit && fields == arrangement.FieldHeight && gaps == arrangement.RowGap && titles == arrangement.TitleClearance;

            return arrangement with
            {
                ValuesFit = valuesFit,
                FieldHeight = fields,
                RowGap = gaps,
                BottomPad = bottoms,
                TitleClearance = titles,
                CardHeight = System.Math.Min(card, maxCardHeight)
            };
        }

        /// <summary>
        /// Builds one candidate: caption columns, field columns and card height for a face, gap,
        /// pad and grouping. It also reports whether every value fits its cell.
        /// </summary>
        private static AddressArrangement BuildAddress(
            int inner, float points, int rowGap, int bottomPad, int dpi,
            Dictionary<AddressPart, int> labels, Dictionary<AddressPart, int> values, AddressLine[] lines)
        {
            // Labels are measured at 16 pt and values at 20 pt; both scale with the face.
            float labelPoints = System.Math.Min(16f, points);
            // Field height scales from 43 px at 20 pt; at 12 pt it is 26.
            int fieldHeight = AddressFieldHeightFor(points);
            int titleClearance = AddressTitleClearance(dpi);
            var labelWidth = new Dictionary<AddressPart, int>();
            var cellWidth = new Dictionary<AddressPart, int>();
            foreach (var part in System.Enum.GetValues<AddressPart>())
            {
                // Caption widths are given at 16 pt and scale down only with faces smaller than
                // 16; a 160 px caption at 12 pt becomes 120, then 140 with the 20 px pad at 96
                // dpi.
                int measured = (int)System.Math.Round(System.Math.Max(0, labels[part]) * (labelPoints / 16.0));
                labelWidth[part] = AddressLabelColumnWidth(measured, dpi);
                // Value widths are given at 20 pt and scale with the face, plus 12 px; the 163 px
                // city sample gives 175 at 20 pt and 110 at 12 pt.
                int valueMeasured = (int)System.Math.Ceiling(System.Math.Max(0, values[part]) * (points / 20.0)) + 12;
                int chrome = AddressPartIsList(part) ? AddressListChrome : 8;
                // A cell needs the mic gutter, the value, the field chrome and 8 px. City at 20 pt
                // needs 40 + 175 + 8 + 8 = 231; list parts use 20 px of chrome instead of 8.
                cellWidth[part] = AddressMicGutter(fieldHeight) + valueMeasured + chrome + 8;
            }

            int leftCaptionWidth = 0;
            int rightCaptionWidth = 0;
            bool hasRightColumn = false;
            foreach (var line in lines)
            {
                leftCaptionWidth = System.Math.Max(leftCaptionWidth, labelWidth[line.Left]);
                if (line.Right is { } right)
                {
                    hasRightColumn = true;
                    rightCaptionWidth = System.Math.Max(rightCaptionWidth, labelWidth[right]);
                }
            }

            // The left caption column is sized for the widest left-hand caption among the chosen
            // lines, plus 8 px.
            int leftLabel = leftCaptionWidth + 8;
            bool valuesFit = true;
            int leftField;
            int rightField;
            if (!hasRightColumn)
            {
                // With no shared lines each field takes the whole width past the caption column,
                // and any part whose cell is wider marks the values as not fitting.
                leftField = System.Math.Max(0, inner - leftLabel);
                rightCaptionWidth = 0;
                rightField = 0;
                foreach (var line in lines)
                {
                    if (cellWidth[line.Left] > leftField)
                    {
                        valuesFit = false;
                    }
                }
            }
            else
            {
                // Shared lines split the width after both caption columns; single-part lines are
                // checked against the full width past the left captions.
                int gutter = rightCaptionWidth + 8;
                int free = inner - leftLabel - gutter;
                int needLeft = 0;
                int needRight = 0;
                foreach (var line in lines)
                {
                    if (line.Right is { } right)
                    {
                        needLeft = System.Math.Max(needLeft, cellWidth[line.Left]);
                        needRight = System.Math.Max(needRight, cellWidth[right]);
                    }
                    else if (cellWidth[line.Left] > inner - leftLabel)
                    {
                        valuesFit = false;
                    }
                }

                // Example: 300 px free for needs of 231 and 193 (424) splits 163 and 137, and the
                // values are marked as not fitting.
                if (needLeft + needRight > free)
                {
                    valuesFit = false;
                    // The values cannot be met, so the columns are split in proportion to
                    // what they need.
                    int measured = System.Math.Max(1, needLeft + needRight);
                    leftField = System.Math.Max(0, free * needLeft / measured);
                    rightField = System.Math.Max(0, free - leftField);
                }
                else
                {
                    // Spare width goes entirely to the column with the larger need, ties to the
                    // left; with 500 free, 231 and 193 become 307 and 193.
                    int slack = free - needLeft - needRight;
                    leftField = needLeft + (needLeft >= needRight ? slack : 0);
                    rightField = needRight + (needRight > needLeft ? slack : 0);
                }
            }

            // Card height is title clearance, one field plus gap per line, and the bottom pad.
            // Four 20 pt lines at 96 dpi with gap 8 and pad 8 give 34 + 204 + 8 = 246.
            int height = titleClearance + lines.Length * (fieldHeight + rowGap) + bottomPad;
            return new AddressArrangement(
                valuesFit, points, labelPoints,
                fieldHeight, rowGap, bottomPad, titleClearance, height,
                leftCaptionWidth, rightCaptionWidth, leftField, rightField,
                labelWidth[AddressPart.Street], labelWidth[AddressPart.Apt], labelWidth[AddressPart.City],
                labelWidth[AddressPart.State], labelWidth[AddressPart.Zip], labelWidth[AddressPart.Country],
                lines);
        }

        private static int AddressTitleClearance(int dpi)
        {
            // Title clearance is 34 px at 96 dpi and grows with scale (51 at 144 dpi); lower dpi
            // values count as 96.
            if (dpi < 96) dpi = 96;
            return System.Math.Max(1, (int)System.Math.Round(34 * (dpi / 96d)));
        }

        /// <summary>The date-of-death panel: a caption, then month, year and the pick
        /// button on one line, with an optional hint below.</summary>
        public static DeathDateLayout PlaceDeathDate(int panelWidth, int hintHeight)
        {
            // Example: a 300 px panel has a month field 172 px wide at x 6 and a year field 64 px
            // wide at x 184, both 32 px tall at y 26. The 40 px pick sits at x 254, 4 px higher,
            // so the row ends at y 62 and the panel is 70 px tall without a hint.
            panelWidth = System.Math.Max(1, panelWidth);
            const int pad = 6;
            int inner = System.Math.Max(40, panelWidth - pad * 2);
            var caption = new Rectangle(pad, 2, inner, 22);
            const int fieldTop = 26;
            const int pickSize = 40;
            // Year takes a fifth of the inner width held between 64 and 88 px; month takes the
            // rest after the pick and two 6 px gaps, at least 48.
            int yearWidth = System.Math.Min(88, System.Math.Max(64, inner / 5));
            int monthWidth = System.Math.Max(48, inner - yearWidth - pickSize - 12);
            var month = new Rectangle(pad, fieldTop, monthWidth, 32);
            var year = new Rectangle(pad + monthWidth + 6, fieldTop, yearWidth, 32);
            var pick = new Rectangle(pad + monthWidth + yearWidth + 12, fieldTop - 4, pickSize, pickSize);
            int fieldsBottom = System.Math.Max(month.Bottom, System.Math.Max(year.Bottom, pick.Bottom));
            int hintRows = System.Math.Max(0, hintHeight);
            var hint = new Rectangle(pad, fieldsBottom + 6, inner, hintRows);
            // Without a hint the panel is at least 68 px; with one it ends 8 px below the hint,
            // which starts 6 px under the row (116 px for a 40 px hint in the example).
            int panelHeight = hintRows == 0 ? System.Math.Max(68, fieldsBottom + 8) : hint.Bottom + 8;
            return new DeathDateLayout(caption, month, year, pick, hint, panelHeight);
        }

        /// <summary>
        /// Sizes of the date-of-death panel's pieces and the panel height the controls need.
        /// </summary>
        public readonly record struct DeathDateLayout(Rectangle Caption, Rectangle Month, Rectangle Year, Rectangle Pick, Rectangle Hint, int PanelHeight);

        /// <summary>
        /// A list with no height never counts as scrolling.
        /// </summary>
        public static bool SuggestedClassesListScrolls(int contentBottom, int listHeight)
        {
            return listHeight > 0 && contentBottom > listHeight;
        }

        /// <summary>The suggested-classes card's height for its list content, between the
        /// empty height and the cap.</summary>
        public static int SuggestedClassesHeight(int listContentHeight)
        {
            // Adds 28 px above and below the content; empty content counts as 24 px, so an empty
            // list gives 80. Content of 300 gives 356, and anything past 472 is capped at 528.
            int content = listContentHeight <= 0 ? ScreenMargin : listContentHeight;
            int height = 28 + content + 28;
            if (height < SuggestedClassesEmptyHeight)
            {
                height = SuggestedClassesEmptyHeight;
            }

            return System.Math.Min(height, SuggestedClassesMinHeight);
        }

        /// <summary>
        /// The middle column's cards stacked one below the other, so that none of them
        /// overlaps the next.
        /// </summary>
        public readonly record struct DeathClearance(Rectangle FollowUp, Rectangle Classes, Rectangle Website);

        /// <summary>
        /// Restacks the middle column's cards at their own x and width, one MiddleGap apart, each
        /// raised to its minimum height; empty cards are skipped and take no space.
        /// </summary>
        public static DeathClearance StackMiddleColumn(
            Rectangle above, Rectangle follow, Rectangle classes, Rectangle website,
            int minFollow = 156, int minClasses = 0, int minWebsite = 160)
        {
            // The stack starts just under the card above when the first card lines up with it,
            // else where the highest card already is.
            int y = StackTop(above, follow, classes, website);

            var followBounds = PlaceNext(ref y, follow, System.Math.Max(1, minFollow), MiddleGap);
            // Classes are capped at 528 px but never made shorter than minClasses.
            var classesBounds = PlaceNext(ref y, classes, System.Math.Max(0, minClasses), MiddleGap, SuggestedClassesMinHeight);
            var websiteBounds = PlaceNext(ref y, website, System.Math.Max(1, minWebsite), MiddleGap);
            return new DeathClearance(followBounds, classesBounds, websiteBounds);
        }

        /// <summary>True when <paramref name="card"/> lines up below <paramref name="above"/>
        /// in the same column.</summary>
        public static bool IsMiddleColumn(Rectangle above, Rectangle card)
        {
            // Cards count as lined up when both have size, their left edges are within 16 px, and
            // the card is at most 24 px wider than the one above.
            return above.Width > 0 && above.Height > 0
                   && card.Width > 0 && card.Height > 0
                   && System.Math.Abs(card.Left - above.Left) <= 16
                   && card.Width <= above.Width + ScreenMargin;
        }

        private static int StackTop(Rectangle above, Rectangle follow, Rectangle classes, Rectangle website)
        {
            // Follow-up leads when it has width, otherwise classes, otherwise the website.
            var first = follow.Width > 0 ? follow : classes.Width > 0 ? classes : website;
            if (IsMiddleColumn(above, first))
            {
                return above.Bottom + MiddleGap;
            }

            // Otherwise the stack starts where its highest card already is.
            int top = int.MaxValue;
            if (follow.Height > 0) top = System.Math.Min(top, follow.Top);
            if (classes.Height > 0) top = System.Math.Min(top, classes.Top);
            if (website.Height > 0) top = System.Math.Min(top, website.Top);
            // With no card that has height the stack starts at 0.
            return top == int.MaxValue ? 0 : top;
        }

        /// <summary>
        /// Places a card at y with its width and x kept, then moves y past it and the gap; empty
        /// cards come back empty and leave y unchanged.
        /// </summary>
        private static Rectangle PlaceNext(ref int y, Rectangle card, int minHeight, int gap, int maxHeight = 0)
        {
            if (card.Width <= 0 || card.Height <= 0)
            {
                return Rectangle.Empty;
            }

            // The card's own height is raised to the minimum; a positive maxHeight caps it, unless
            // the minimum is larger still.
            int height = System.Math.Max(card.Height, minHeight);
            if (maxHeight > 0 && height > maxHeight)
            {
                height = System.Math.Max(maxHeight, minHeight);
            }

            var bounds = new Rectangle(card.X, y, card.Width, height);
            y = bounds.Bottom + gap;
            return bounds;
        }

        /// <summary>
        /// Pitch of one address line: the 43 px field plus 8, giving 51.
        /// </summary>
        public static int AddressRowPitch => AddressRowHeight(AddressFieldHeightPx, AddressFieldHeightPx);

        /// <summary>
        /// Card height for a row count with a fixed 34 px title; rows below 1, fields below 1 and
        /// negative gaps or pads are raised to those floors.
        /// </summary>
        public static int AddressCardHeight(int rows, int fieldHeight, int rowGap, int bottomPad)
        {
            const int titleAbove = 34;
            int controls = System.Math.Max(1, rows) * (System.Math.Max(1, fieldHeight) + System.Math.Max(0, rowGap));
            return titleAbove + controls + System.Math.Max(0, bottomPad);
        }

        /// <summary>
        /// Six single lines at 43 px with 8 px gaps and pad: 34 + 6 × 51 + 8 = 348.
        /// </summary>
        public static int AddressCardHeight() => AddressCardHeight(6, AddressFieldHeightPx, AddressRowGap, 8);

        /// <summary>
        /// Centres a field vertically in its row; a 43 px field in a 51 px pitch starting at y 100
        /// sits at 104.
        /// </summary>
        public static int AddressFieldTop(int rowTop, int pitch, int fieldHeight)
        {
            fieldHeight = System.Math.Max(1, fieldHeight);
            return rowTop + System.Math.Max(0, (pitch - fieldHeight) / 2);
        }

        /// <summary>
        /// The whitespace between a measured caption and its field: 20 px at 96 dpi,
        /// growing with the scale, never below 12 px.
        /// </summary>
        public static int AddressLabelPad(int dpi)
        {
            // Dpi under 96 counts as 96; at 144 dpi the pad is 30 px.
            if (dpi < 96) dpi = 96;
            return System.Math.Max(12, (int)System.Math.Round(20.0 * (dpi / 96.0)));
        }

        /// <summary>
        /// Caption column width is the measured caption plus the pad, at least 24 px; a 70 px
        /// caption at 96 dpi gives 90.
        /// </summary>
        public static int AddressLabelColumnWidth(int measuredWidth, int dpi)
        {
            return System.Math.Max(ScreenMargin, System.Math.Max(0, measuredWidth) + AddressLabelPad(dpi));
        }

        /// <summary>
        /// Row height is the taller of field and caption plus 8 px.
        /// </summary>
        public static int AddressRowHeight(int fieldHeight, int labelHeight)
        {
            return System.Math.Max(System.Math.Max(1, fieldHeight), System.Math.Max(1, labelHeight)) + 8;
        }

        /// <summary>Estimated pixel width of text at the given point size.</summary>
        public static int EstimateTextWidth(string text, float points)
        {
            // Heuristic width from character classes, not real font metrics: spaces 0.34 em, M/W/@
            // 0.9, other capitals 0.64, characters above U+2E80 0.95, everything else 0.52.
            if (string.IsNullOrEmpty(text) || points <= 0) return 0;
            // Points become pixels at 96 dpi, so 20 pt is about 26.67 px; "Millborough" comes to
            // 163 px and "01310-100" to 125.
            double px = points * 96.0 / 72.0;
            double w = 0;
            foreach (char c in text)
            {
                if (c == ' ') w += 0.34 * px;
                else if (c == 'M' || c == 'W' || c == '@') w += 0.9 * px;
                else if (char.IsUpper(c)) w += 0.64 * px;
                else if (c > 0x2E80) w += 0.95 * px;
                else w += 0.52 * px;
            }
            return (int)System.Math.Ceiling(w);
        }

        /// <summary>The field height for a face: 43 px at 20 pt, never below 22 px.</summary>
        public static int AddressFieldHeightFor(float points) =>
            System.Math.Max(22, (int)System.Math.Round(43.0 * System.Math.Max(1f, points) / 20.0));

        /// <summary>
        /// Room beside a field's text for the mic control: the field height held between 16 and 36,
        /// plus 4, so 40 px at 43 px fields.
        /// </summary>
        public static int AddressMicGutter(int fieldHeight) =>
            System.Math.Min(CommentsLabelHeight, System.Math.Max(16, fieldHeight)) + 4;

        /// <summary>
        /// State and Country are the list parts that need the wider list chrome.
        /// </summary>
        public static bool AddressPartIsList(AddressPart part) =>
            part == AddressPart.State || part == AddressPart.Country;

        /// <summary>
        /// The standard search: the Widest… caption widths and the estimated widths of the sample
        /// values at 20 pt.
        /// </summary>
        public static AddressArrangement ChooseStandardAddress(int innerWidth, int maxCardHeight, int dpi = 96) =>
            ChooseAddress(
                innerWidth, maxCardHeight,
                WidestCountryLabel, WidestStateLabel, WidestZipLabel, WidestStreetLabel, WidestCityLabel, WidestAptLabel,
                EstimateTextWidth(WidestCountryValue, 20f), EstimateTextWidth(WidestRegionValue, 20f), EstimateTextWidth(WidestZipValue, 20f),
                EstimateTextWidth(WidestStreetValue, 20f), EstimateTextWidth(WidestCityValue, 20f), EstimateTextWidth(WidestAptValue, 20f),
                dpi);

        /// <summary>One line of the address card: a part on the left and an optional one on the right.</summary>
        public readonly record struct AddressLine(AddressPart Left, AddressPart? Right);

        /// <summary>The settled address arrangement: face sizes, row metrics, column widths,
        /// each caption's width and the lines in order.</summary>
        public readonly record struct AddressArrangement(bool ValuesFit, float FieldPoints, float LabelPoints, int FieldHeight, int RowGap, int BottomPad, int TitleClearance, int CardHeight, int LeftLabel, int RightLabel, int LeftField, int RightField, int StreetCaption, int AptCaption, int CityCaption, int StateCaption, int ZipCaption, int CountryCaption, AddressLine[] Lines)
        {
            /// <summary>
            /// Each part's caption column width as it was when the arrangement was built.
            /// </summary>
            public int CaptionWidth(AddressPart part)
            {
                switch (part)
                {
                    case AddressPart.Street:
                        return StreetCaption;
                    case AddressPart.Apt:
                        return AptCaption;
                    case AddressPart.City:
                        return CityCaption;
                    case AddressPart.State:
                        return StateCaption;
                    case AddressPart.Zip:
                        return ZipCaption;
                    // Country is the only part left for the default case.
                    default:
                        return CountryCaption;
                }
            }

            /// <summary>The width of a part's cell: its column when it shares a line, the
            /// whole line when it stands alone.</summary>
            public int CellWidth(AddressPart part)
            {
                // Looks for the first line holding the part, on either side; a part on no line is
                // treated as standing alone.
                bool onRight = false;
                bool shared = false;
                foreach (var line in Lines ?? System.Array.Empty<AddressLine>())
                {
                    if (line.Left == part)
                    {
                        shared = line.Right.HasValue;
                        onRight = false;
                        break;
                    }

                    if (line.Right == part)
                    {
                        shared = true;
                        onRight = true;
                        break;
                    }
                }

                if (onRight)
                {
                    return RightField;
                }

                if (shared)
                {
                    return LeftField;
                }

                // A lone part spans both columns when the arrangement has a right column:
                // LeftField + RightLabel + 8 + RightField.
                int width = LeftField;
                if (RightLabel > 0 || RightField > 0)
                {
                    width += RightLabel + 8 + RightField;
                }

                return width;
            }

            /// <summary>
            /// Room left for the value text once the 8 px margin, mic gutter and field chrome are
            /// taken off the cell. City with a 231 px cell at 43 px fields gets 231 − 8 − 40 − 8 =
            /// 175.
            /// </summary>
            public int DisplayWidth(AddressPart part, bool combo)
            {
                int chrome = combo ? AddressListChrome : AddressTextChrome;
                return System.Math.Max(0, CellWidth(part) - 8 - AddressMicGutter(FieldHeight) - chrome);
            }

            /// <summary>
            /// Negative value widths count as 0, so they always fit.
            /// </summary>
            public bool ValueFits(AddressPart part, int valueWidth, bool combo)
            {
                return DisplayWidth(part, combo) >= System.Math.Max(0, valueWidth);
            }
        }

        /// <summary>
        /// The six address parts; BuildAddress walks every value of this enum, so each must have a
        /// label and a value width.
        /// </summary>
        public enum AddressPart
        {
            Street = 0,
            Apt = 1,
            City = 2,
            State = 3,
            Zip = 4,
            Country = 5,
        }
    }
}
