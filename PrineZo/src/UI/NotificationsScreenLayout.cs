/*
 * Computes pixel rectangles for a notifications screen from a given size, without touching any
 * controls. Plan picks either a fixed set of card positions or a computed arrangement that stacks
 * into one column on narrow screens. PlaceWebsite lays out rows inside one card, in coordinates
 * relative to that card. PlanBottomBar flows command pills from the left and pins a Help/Close
 * pair to the right. Each planner has a matching predicate (Fits, WebsiteFits, BottomBarFits) that
 * tests a result against the same size. No state is shared beyond constants, so calls may come in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo.UI;

/// <summary>
/// Side-by-side cards: wide message (~2/3), narrow groups, types, website, schedule send.
/// Layout only — no WinForms/control mutations.
/// </summary>
public static class NotificationsScreenLayout
{
    /// <summary>Screen size from which the fixed design layout is used.</summary>
    public const int DesignWidth = 1440;
    /// <summary>
    /// Both dimensions must reach these values, compared with &gt;=, for Plan to return the fixed
    /// design rectangles.
    /// </summary>
    public const int DesignHeight = 672;

    /// <summary>Gap between cards.</summary>
    public const int Gap = 8;
    public const int Margin = 8;

    /// <summary>
    /// Min height for the message-content caption ("0 chars") and any wrapped message label.
    /// </summary>
    public const int MessageLabelMinHeight = 28;

    /// <summary>
    /// Vertical gap between the wrapped "0 chars" label in the message card and the "All Off" pill
    /// in the message-type card above it.
    /// </summary>
    public const int MessageTypeBottomPad = 24;

    /// <summary>Height of a bottom command pill.</summary>
    public const int BottomPillHeight = 48;

    /// <summary>Bottom margin below the pill row (leave room for taskbar / window border).</summary>
    public const int BottomMargin = 12;

    /// <summary>Horizontal gap between pills inside the row (and the cluster gap).</summary>
    public const int BottomGap = 12;

    /// <summary>
    /// PlaceWebsite uses this picker width only when the card is at least 640 wide; the height is a
    /// floor for the picker and for shrunken rows.
    /// </summary>
    public const int ScheduleWidth = 260;
    public const int ScheduleHeight = 32;

    /// <summary>
    /// DesignPlaces is true only for the fixed layout, and Fits uses it to switch to a looser
    /// check.
    /// </summary>
    public readonly record struct Cards(
        Rectangle Send,
        Rectangle Message,
        Rectangle Groups,
        Rectangle Types,
        Rectangle Website,
        bool DesignPlaces);

    /// <summary>
    /// Rectangles are relative to the website card's top-left corner.
    /// </summary>
    public readonly record struct WebsiteRows(
        Rectangle TitleLabel,
        Rectangle TitleBox,
        Rectangle LinkLabel,
        Rectangle LinkBox,
        Rectangle SendLater,
        Rectangle SendLaterLabel,
        Rectangle Schedule,
        Rectangle Urgent,
        Rectangle UrgentLabel,
        Rectangle AllNews,
        Rectangle AllNewsLabel,
        Rectangle Stats);

    public static Cards Plan(int width, int height)
    {
        width = Math.Max(1, width);
        height = Math.Max(1, height);

        // Fixed design layout on large screens.
        if (width >= DesignWidth && height >= DesignHeight)
        {
            return new Cards(
                new Rectangle(401, 12, 340, BottomPillHeight),
                new Rectangle(12, 96, 735, 330),
                new Rectangle(753, 12, 424, 354),
                new Rectangle(1196, 12, 248, 390),
                new Rectangle(12, 440, 1170, 220),
                true);
        }

        // Top row: message 2/3 | groups 1/3; send pill top-right (below the cards on narrow widths).
        const int margin = Margin;
        const int gap = Gap;
        // On wide screens the send pill is a quarter of the width, held to 220..248. Width 1000
        // gives 248, leaving usableW = 1000 - 8 - 248 - 8 - 8 = 728 for the left-hand cards.
        int sendW = width >= 760 ? Math.Min(248, Math.Max(220, width / 4)) : Math.Max(40, width - margin * 2);
        int send = margin;
        int usableW = Math.Max(40, width - margin - sendW - gap - margin);
        // Below 760 the columns stack, and every card and the send pill take the full width minus
        // both margins.
        if (width < 760)
        {
            usableW = Math.Max(40, width - margin * 2);
            sendW = usableW;
        }

        // The lower card starts at half the height, held to 188..210, and the top cards take the
        // rest. Height 600 gives takenH 210 and topH 600 - 16 - 8 - 210 = 366.
        int takenH = Math.Min(210, Math.Max(188, height / 2));
        int topH = height - margin * 2 - gap - takenH;
        // When the top cards would be under 140, the lower card gives up height down to 160. At
        // height 300 this yields takenH 160 and topH 116.
        if (topH < 140)
        {
            takenH = Math.Max(160, height - margin * 2 - gap - 140);
            topH = height - margin * 2 - gap - takenH;
        }
        // Below height 264 even that leaves under 80, so fixed sizes are used. The cards then
        // extend past the height, and Fits returns false.
        if (topH < 80)
        {
            topH = 140;
            takenH = 188;
        }

        // Message takes 62% of usableW and groups the rest after the gap, so 728 becomes 451 and
        // 269. The following check only changes messageW when the 120 floor on groups pushes the
        // sum past usableW.
        int messageW = width >= 760 ? Math.Max(160, (int)Math.Round(usableW * 0.62)) : usableW;
        int groupsW = width >= 760 ? Math.Max(120, usableW - messageW - gap) : usableW;
        if (width >= 760 && messageW + gap + groupsW > usableW)
            messageW = Math.Max(120, usableW - gap - groupsW);

        Rectangle message = new(send, margin, messageW, Math.Max(80, topH));
        Rectangle groups = width >= 760
            ? new Rectangle(message.Right + gap, margin, Math.Max(80, usableW - messageW - gap), message.Height)
            : new Rectangle(send, message.Bottom + gap, usableW, message.Height);

        // The lower card starts below whichever top card ends lower, so the same line serves both
        // side-by-side and stacked arrangements.
        int topBottom = Math.Max(message.Bottom, groups.Bottom) + gap;
        Rectangle types = new(send, topBottom, usableW, takenH);

        const int sendH = 40;
        // Wide screens pin the pill at the top right, e.g. (744, 8, 248, 40) for width 1000.
        // Narrow screens add it as another full-width row under the lower card.
        Rectangle sendButton = width >= 760
            ? new Rectangle(width - margin - sendW, margin, sendW, sendH)
            : new Rectangle(send, types.Bottom + gap, usableW, sendH);

        // Right column directly under the send pill; it becomes the types card, the wide row below the top cards the website card.
        Rectangle website = width >= 760
            ? new Rectangle(sendButton.Left, sendButton.Bottom + gap, sendW, Math.Max(120, height - margin - sendButton.Bottom - gap))
            : new Rectangle(send, sendButton.Bottom + gap, usableW, Math.Max(160, topH));

        // The constructor order is Send, Message, Groups, Types, Website, so the right-column
        // rectangle fills Types and the wide lower one fills Website. On wide screens that column
        // runs to the bottom margin: 600 - 8 - 48 - 8 = 536 high for height 600.
        return new Cards(sendButton, message, groups, website, types, false);
    }

    /// <summary>
    /// Rows of the website card: title, link, send later with schedule picker, urgent,
    /// all news, and stats.
    /// </summary>
    public static WebsiteRows PlaceWebsite(int cardWidth, int cardHeight)
    {
        const int margin = Margin;
        int labelH = MessageLabelMinHeight;
        int innerW = Math.Max(40, cardWidth);
        int innerH = Math.Max(80, cardHeight);
        // Rows start below a caption band of MessageLabelMinHeight and stop one margin short of
        // the card bottom.
        int usableH = Math.Max(40, innerH - labelH - margin);
        int rowGap = 4;
        // Four rows and three gaps share usableH, each row 36..40 high. A 220-high card gives
        // usableH 184, so rows are 40 with gap 4.
        int rowHeight = Math.Min(40, Math.Max(36, (usableH - rowGap * 3) / 4));
        // If 36-high rows still overflow, the gap becomes 2 and rows drop toward 32. A 160-high
        // card gives usableH 124 and rows of 32, whose 134-pixel total runs past it.
        if (rowHeight * 4 + rowGap * 3 > usableH)
        {
            rowGap = 2;
            rowHeight = Math.Max(ScheduleHeight, (usableH - rowGap * 3) / 4);
        }

        int pad = labelH;
        // Labels take a fifth of the card width, within 88..180, and fields start 6 past them. At
        // width 1170 labels are 180, and fields start at 194 with width 968.
        int labelW = Math.Min(180, Math.Max(88, innerW / 5));
        int fieldLeft = margin + labelW + 6;
        int fieldW = Math.Max(BottomPillHeight, innerW - fieldLeft - margin);

        Rectangle titleLabel = new(margin, pad + 2, labelW, rowHeight);
        Rectangle titleBox = new(fieldLeft, pad, fieldW, rowHeight);
        pad += rowHeight + rowGap;

        Rectangle linkLabel = new(margin, pad + 2, labelW, rowHeight);
        Rectangle linkBox = new(fieldLeft, pad, fieldW, rowHeight);
        pad += rowHeight + rowGap;

        // The third row advances x through a small box, its label, the schedule picker, a second
        // small box and its label. At width 1170 these start at 8, 84, 268, 536 and 612.
        int smallBox = Math.Min(72, Math.Max(56, innerW / 10));
        int scheduleW = innerW >= 640 ? ScheduleWidth : Math.Max(192, innerW / 3);
        int scheduleH = Math.Max(ScheduleHeight, rowHeight);
        Rectangle sendLater = new(margin, pad, smallBox, rowHeight);
        int x = sendLater.Right + 4;
        // The label gets half of what remains after the picker, one small box and 80 more, within
        // 72..180.
        int sendLaterLabelW = Math.Min(180, Math.Max(72, (innerW - x - scheduleW - smallBox - 80) / 2));
        Rectangle sendLaterLabel = new(x, pad + 2, sendLaterLabelW, Math.Max(20, rowHeight - 4));
        x = sendLaterLabel.Right + 4;
        Rectangle schedule = new(x, pad, scheduleW, scheduleH);
        x = schedule.Right + 8;
        Rectangle urgent = new(x, pad, smallBox, rowHeight);
        x = urgent.Right + 4;
        // The urgent label reaches the right margin but is at least 120 wide. When 120 would
        // overflow, its left edge moves left, not past the margin.
        int urgentLabelW = Math.Max(120, innerW - margin - x);
        int urgentLabelH = Math.Max(MessageLabelMinHeight, rowHeight - 2);
        Rectangle urgentLabel = new(Math.Min(x, Math.Max(margin, innerW - margin - urgentLabelW)), pad + 2, urgentLabelW, urgentLabelH);
        pad += rowHeight + rowGap;

        Rectangle allNews = new(margin, pad, smallBox, rowHeight);
        int allNewsLabelW = Math.Min(240, Math.Max(80, innerW / 3));
        Rectangle allNewsLabel = new(allNews.Right + 4, pad + 2, allNewsLabelW, Math.Max(20, rowHeight - 4));
        int statsW = Math.Min(280, Math.Max(160, innerW / 3));
        // Stats align to the right margin unless that would overlap the all-news label; then they
        // start 8 past it and may shrink to 120. At width 1170 they sit at 882, 280 wide.
        int statsX = Math.Max(allNewsLabel.Right + 8, innerW - margin - statsW);
        if (statsX + statsW > innerW - margin)
            statsW = Math.Max(120, innerW - margin - statsX);
        // The bottom row is 36..44 high and is cut, down to 28, so it ends a margin above the card
        // bottom.
        int bottomRowH = Math.Min(44, Math.Max(rowHeight, 36));
        if (pad + bottomRowH > innerH - margin)
            bottomRowH = Math.Max(MessageLabelMinHeight, innerH - margin - pad);
        Rectangle stats = new(statsX, pad, statsW, bottomRowH);

        return new WebsiteRows(
            titleLabel, titleBox,
            linkLabel, linkBox,
            sendLater, sendLaterLabel, schedule, urgent, urgentLabel,
            allNews, allNewsLabel, stats);
    }

    /// <summary>Max height for a send-message caption that may span two lines ("0 chars" → wrapped).</summary>
    public static int MessageLabelHeight(int singleLineWidth, int singleLineHeight, int maxWidth, int wrappedHeight)
    {
        // The one-line height is used when the text fits maxWidth, otherwise the wrapped one,
        // never below 28. A 120-wide text in a 100-wide space returns the wrapped height.
        int h = singleLineWidth <= Math.Max(1, maxWidth) ? singleLineHeight : wrappedHeight;
        return Math.Max(MessageLabelMinHeight, h);
    }

    /// <summary>
    /// "All Off" bounds sitting below a wrapped two-line caption (see <see cref="MessageTypeBottomPad"/>).
    /// </summary>
    public static Rectangle MessageTypeAllOff(int cardWidth, int cardHeight, int buttonHeight)
    {
        const int margin = Margin;
        int btnH = Math.Max(1, buttonHeight);
        // A 390-high card with a 36-high button gives top 390 - 24 - 36 = 330; tiny cards clamp
        // top to 0.
        int top = Math.Max(0, cardHeight - MessageTypeBottomPad - btnH);
        return new Rectangle(margin, top, Math.Max(40, cardWidth - margin * 2), btnH);
    }

    /// <summary>
    /// A bottom command pill: the width it needs and whether it is the Help or Close pill.
    /// </summary>
    public readonly record struct BottomPill(
        int Needed,
        bool Help = false,
        bool Close = false);

    /// <summary>
    /// Bounds matches the passed pills index by index, and Height is the whole bar height.
    /// </summary>
    public readonly record struct BottomBar(
        int Height,
        IReadOnlyList<Rectangle> Bounds);

    /// <summary>
    /// Plans the bottom command pills: leading pills flow from the left and wrap,
    /// Help and Close stay right-aligned together.
    /// </summary>
    public static BottomBar PlanBottomBar(int barWidth, IReadOnlyList<BottomPill> pills)
    {
        const int margin = BottomMargin; // 12
        const int gap = BottomGap; // 12
        const int pillHeight = BottomPillHeight; // 48
        const int rowTop = margin;

        barWidth = Math.Max(1, barWidth);
        int usable = Math.Max(1, barWidth - margin * 2);

        Rectangle[] bounds = new Rectangle[pills.Count];
        int[] widths = new int[pills.Count];
        int helpIndex = -1;
        int closeIndex = -1;
        for (int i = 0; i < pills.Count; i++)
        {
            BottomPill p = pills[i];
            // Each pill is at least as wide as it is tall but no wider than the bar minus both
            // margins, so one pill fits a line. The usable clamp wins when the bar is under 72.
            widths[i] = Math.Min(usable, Math.Max(pillHeight, p.Needed));
            // The last Close pill and the first Help pill that is not also Close form the cluster.
            // Any other Help or Close pill flows with the leading ones.
            if (p.Close) closeIndex = i;
            else if (p.Help && helpIndex < 0) helpIndex = i;
        }

        List<int> cluster = new();
        // Help is added before Close, and PlaceCluster fills from the right, so Close ends up
        // rightmost.
        if (helpIndex >= 0) cluster.Add(helpIndex);
        if (closeIndex >= 0) cluster.Add(closeIndex);

        List<int> leading = new();
        for (int i = 0; i < pills.Count; i++)
            if (i != helpIndex && i != closeIndex)
                leading.Add(i);

        int clusterW = ClusterWidth(widths, cluster, gap);
        int leadingW = ClusterWidth(widths, leading, gap);
        int interCluster = leading.Count > 0 && cluster.Count > 0 ? gap : 0;
        // Take bar 800 with pills 100, 120, Help 90 and Close 90. The total is 12 + 232 + 12 + 192
        // + 12 = 460, so one row holds them: leading at 12 and 124, Help at 596, Close at 698.
        int oneLineTotal = margin + leadingW + interCluster + clusterW + margin;

        if (oneLineTotal <= barWidth)
        {
            int xLead = margin;
            foreach (int index in leading)
            {
                bounds[index] = new Rectangle(xLead, rowTop, widths[index], pillHeight);
                xLead += widths[index] + gap;
            }
            PlaceCluster(bounds, widths, cluster, barWidth, margin, gap, rowTop, pillHeight);
            return new BottomBar(BarHeight(bounds, margin, pillHeight), bounds);
        }

        int line1Y = rowTop;
        int x = margin;
        int lineMax = barWidth - margin;
        foreach (int index in leading)
        {
            int needed = widths[index];
            if (x > margin && x + needed > lineMax)
            {
                line1Y += pillHeight + 8;
                x = margin;
            }
            bounds[index] = new Rectangle(x, line1Y, needed, pillHeight);
            x += needed + gap;
        }

        int clusterY = leading.Count == 0 ? rowTop : line1Y;
        // x already includes a trailing gap. The cluster shares the last leading line when it fits
        // there, otherwise it drops one line.
        if (leading.Count > 0 && x > margin && x + clusterW > lineMax)
            clusterY += pillHeight + 8;
        PlaceCluster(bounds, widths, cluster, barWidth, margin, gap, clusterY, pillHeight);
        return new BottomBar(BarHeight(bounds, margin, pillHeight), bounds);
    }

    /// <summary>True when pills are inside the bar, do not overlap, and the cluster keeps its margins.</summary>
    public static bool BottomBarFits(BottomBar bar, int barWidth, IReadOnlyList<BottomPill> pills)
    {
        // Each pill must be at least min(48, need) wide, exactly 48 tall, and inside the bar.
        if (bar.Bounds.Count != pills.Count) return false;
        Rectangle container = new(0, 0, Math.Max(1, barWidth), Math.Max(1, bar.Height));
        for (int i = 0; i < bar.Bounds.Count; i++)
        {
            Rectangle b = bar.Bounds[i];
            if (b.Width < Math.Min(BottomPillHeight, Math.Max(1, pills[i].Needed))
                || b.Height != BottomPillHeight || !container.Contains(b))
                return false;
            // A pill narrower than its need passes only when the need exceeds barWidth - 24, which
            // equals the usable width PlanBottomBar clamps to.
            if (b.Width < pills[i].Needed
                && pills[i].Needed <= barWidth - (MessageTypeBottomPad))
                return false;
            for (int j = i + 1; j < bar.Bounds.Count; j++)
                if (b.IntersectsWith(bar.Bounds[j])) return false;
        }

        // Help and Close are found by PlanBottomBar's rule; if either is absent the cluster checks
        // are skipped.
        int helpIdx = -1;
        int closeIdx = -1;
        for (int i = 0; i < pills.Count; i++)
        {
            if (pills[i].Close) closeIdx = i;
            else if (pills[i].Help && helpIdx < 0) helpIdx = i;
        }

        if (helpIdx < 0 || closeIdx < 0) return true;
        Rectangle help = bar.Bounds[helpIdx];
        Rectangle close = bar.Bounds[closeIdx];
        // The pair must share a row with at least 4 pixels between them. Close must end exactly at
        // the right margin, and no other pill on that row may reach past Help's left edge.
        if (help.Y != close.Y || help.Right > close.Left - 4) return false;
        if (close.Right != barWidth - BottomMargin) return false;
        foreach (Rectangle other in bar.Bounds)
        {
            if (other == help || other == close) continue;
            if (other.Y == close.Y && other.Right > help.Left) return false;
        }

        return true;
    }

    private static int ClusterWidth(int[] widths, List<int> indexes, int gap)
    {
        // An empty list gives 0, and one pill gives just its width.
        int w = 0;
        for (int i = 0; i < indexes.Count; i++)
        {
            w += widths[indexes[i]];
            if (i > 0) w += gap;
        }

        return w;
    }

    private static void PlaceCluster(
        Rectangle[] bounds,
        int[] widths,
        List<int> cluster,
        int barWidth,
        int margin,
        int gap,
        int y,
        int height)
    {
        int right = barWidth - margin;
        for (int i = cluster.Count - 1; i >= 0; i--)
        {
            int index = cluster[i];
            int w = widths[index];
            bounds[index] = new Rectangle(right - w, y, w, height);
            right -= w + gap;
        }
    }

    private static int BarHeight(IReadOnlyList<Rectangle> bounds, int margin, int pillHeight)
    {
        // The bar covers the lowest pill plus the bottom margin and is at least 72. Two lines give
        // 12 + 56 + 48 + 12 = 128.
        int bottom = margin + pillHeight + margin;
        foreach (Rectangle b in bounds)
            if (b.Bottom + margin > bottom) bottom = b.Bottom + margin;
        return Math.Max(72, bottom);
    }

    public static bool Fits(Cards cards, int width, int height)
    {
        // Only the far corner of the Website rectangle is tested here. For the design layout it
        // must fit within 1182 by 660.
        if (cards.DesignPlaces)
            return cards.Website.Bottom <= height && cards.Website.Right <= width;

        return Inside(cards.Message, width, height)
               && Inside(cards.Groups, width, height)
               && Inside(cards.Types, width, height)
               && Inside(cards.Website, width, height)
               && Inside(cards.Send, width, height)
               && cards.Website.Bottom <= height;
    }

    public static bool WebsiteFits(WebsiteRows rows, int cardWidth, int cardHeight)
    {
        // Coordinates are relative to the card. The two boxes, three small boxes and stats must
        // all lie inside it.
        Rectangle container = new(0, 0, cardWidth, cardHeight);
        return container.Contains(rows.TitleBox)
               && container.Contains(rows.LinkBox)
               && container.Contains(rows.SendLater)
               && container.Contains(rows.Urgent)
               && container.Contains(rows.AllNews)
               && container.Contains(rows.Stats)
               && rows.Stats.Bottom <= cardHeight
               && rows.AllNews.Bottom <= cardHeight;
    }

    private static bool Inside(Rectangle bounds, int width, int height)
    {
        // Right and Bottom are exclusive edges, so a rectangle ending exactly at width or height
        // counts as inside.
        return bounds.Width > 0
               && bounds.Height > 0
               && bounds.Left >= 0
               && bounds.Top >= 0
               && bounds.Right <= width
               && bounds.Bottom <= height;
    }
}
