/*
 * Computes a rectangle for each control on the hosted schedule tile from the tile size and a set
 * of DPI-scaled chrome metrics; no control is touched. The two shorter Arrange overloads only
 * build design chrome at 96 or at a given DPI and pass it to the main overload. The main overload
 * fills a top band with optional instructions, the month and year pickers and the blockouts and
 * suggest buttons. Below that it places a picker and its match list on the right and two list
 * columns on the left, with optional post and position rows, and returns them all in a Plan.
 */
namespace PrineZo.Forms;

using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

/// <summary>Pure geometry for the hosted schedule tile.</summary>
public static class ScheduleHostLayout
{
    /// <summary>
    /// This is a design-grid value; Arrange takes the picker height from the chrome instead, which
    /// scales it by DPI.
    /// </summary>
    public const int PickerHeight = 76;

    public static Plan Arrange(
        int width,
        int height,
        bool instructions,
        bool post,
        bool position)
    {
        return Arrange(width, height, HostedPageScale.Chrome.At(96), instructions, post, position);
    }

    public static Plan Arrange(
        int width,
        int height,
        int dpi,
        bool instructions,
        bool post,
        bool position)
    {
        return Arrange(width, height, HostedPageScale.Chrome.At(dpi), instructions, post, position);
    }

    public static Plan Arrange(
        int width,
        int height,
        HostedPageScale.Chrome chrome,
        bool instructions,
        bool post,
        bool position)
    {
        // A 16-pixel inset is kept on the right and bottom edges. The floor keeps both edges past
        // the left margin even on a very small tile.
        int right = Math.Max(chrome.Margin + 1, width - 16);
        int bottom = Math.Max(chrome.Margin + 1, height - 16);
        int left = chrome.Margin;
        int idy = left;
        // Each button grows to fit the widest of its listed captions at the button's font size.
        // For example, at 96 DPI and 12 pt the em is 16 px, so "Unavailable" is 11 × 9.92 =
        // 109.12, rounded up to 110, plus 36 of padding = 146. That is below the 220 design width,
        // so 220 is kept.
        int blockoutsWidth = HostedPageScale.FitCaption(220, 12F, chrome.Dpi, "Unavailable", "No disponible", "Indisponível", "불가");
        int suggestWidth = HostedPageScale.FitCaption(220, 15F, chrome.Dpi, "Suggest", "Sugerir", "제안");
        // At 96 DPI, Line12 is ceil(16 × 1.33) = 22, and 22 + 12 = 34, so the 44-pixel floor sets
        // the row height.
        int blockLine = Math.Max(HostedPageScale.Scale(44, chrome.Dpi), chrome.Line12 + HostedPageScale.Scale(12, chrome.Dpi));
        int suggestLine = Math.Max(
            chrome.ButtonHeight,
            chrome.Line15 + HostedPageScale.Scale(12, chrome.Dpi));
        int suggestGap = HostedPageScale.Scale(12, chrome.Dpi);
        int suggestStrip = blockoutsWidth + suggestGap + suggestWidth;
        int monthWidth = HostedPageScale.Scale(80, chrome.Dpi);
        int monthPickWidth = HostedPageScale.Scale(180, chrome.Dpi);
        int yearWidth = HostedPageScale.Scale(80, chrome.Dpi);
        int yearPickWidth = HostedPageScale.Scale(120, chrome.Dpi);
        // This is the right edge of the month/year row. At 96 DPI it is 8 + 80 + 8 + 180 + 8 + 80
        // + 8 + 120 = 492.
        int fitRow = left + monthWidth + chrome.ColumnGap + monthPickWidth
            + chrome.ColumnGap + yearWidth + chrome.ColumnGap + yearPickWidth;

        Rectangle instructionsRect = Rectangle.Empty;
        Rectangle suggestRect;
        Rectangle blockoutsRect;
        int rowNight;
        int leftColumnGap = chrome.ColumnGap;

        // The buttons share the month/year row only when there are no instructions and the row, a
        // column gap and the button strip all fit. At 96 DPI with 220-wide buttons the strip is
        // 452, so 492 + 8 + 452 = 960 must not exceed right; that needs a tile at least 976 wide.
        bool fitsOneRow = !instructions && !(fitRow + leftColumnGap + suggestStrip > right);
        if (instructions)
        {
            // The instructions take the width left of the button strip, and the buttons sit level
            // with their top edge.
            int suggestRight = Math.Max(1, right - suggestStrip - suggestGap - left);
            // A box at least 700 scaled px wide gets two text lines, and a narrower one gets
            // three. At 96 DPI the heights are max(48, 2 × 22 + 4) = 48 or max(72, 3 × 22 + 4) =
            // 72.
            int columns = suggestRight >= HostedPageScale.Scale(700, chrome.Dpi) ? 2 : 3;
            int instructionsHeight = Math.Max(
                HostedPageScale.Scale(columns == 2 ? 48 : 72, chrome.Dpi),
                chrome.Line12 * columns + chrome.Gap);
            instructionsRect = new Rectangle(left, idy, suggestRight, instructionsHeight);
            int suggestHeight = Math.Max(instructionsHeight, suggestLine);
            suggestRect = new Rectangle(right - suggestWidth, idy, suggestWidth, suggestLine);
            blockoutsRect = new Rectangle(
                suggestRect.Left - suggestGap - blockoutsWidth,
                idy,
                blockoutsWidth,
                blockLine);
            // The month/year row goes below whichever is taller, the instructions or the suggest
            // button.
            idy += suggestHeight + leftColumnGap;
            rowNight = idy;
            idy += Math.Max(chrome.LabelBox, chrome.Combo) + leftColumnGap;
        }
        else if (fitsOneRow)
        {
            rowNight = idy;
            suggestRect = new Rectangle(right - suggestWidth, idy, suggestWidth, suggestLine);
            blockoutsRect = new Rectangle(
                suggestRect.Left - suggestGap - blockoutsWidth,
                idy,
                blockoutsWidth,
                blockLine);
            // The shared row is as tall as its tallest item, whether a button, a label or a combo.
            idy += Math.Max(suggestLine, Math.Max(chrome.LabelBox, chrome.Combo)) + leftColumnGap;
        }
        else
        {
            // If the buttons do not fit, they drop to their own right-aligned row under the
            // month/year row.
            rowNight = idy;
            idy += Math.Max(chrome.LabelBox, chrome.Combo) + leftColumnGap;
            suggestRect = new Rectangle(right - suggestWidth, idy, suggestWidth, suggestLine);
            blockoutsRect = new Rectangle(
                suggestRect.Left - suggestGap - blockoutsWidth,
                idy,
                blockoutsWidth,
                blockLine);
            idy += suggestLine + leftColumnGap;
        }

        // The labels use the LabelBox height and the pickers use the Combo height, all aligned to
        // the top of rowNight.
        Rectangle monthLabel = new(left, rowNight, monthWidth, chrome.LabelBox);
        Rectangle month = new(monthLabel.Right + chrome.ColumnGap, rowNight, monthPickWidth, chrome.Combo);
        Rectangle year = new(month.Right + chrome.ColumnGap, rowNight, yearWidth, chrome.LabelBox);
        Rectangle yearTxt = new(year.Right + chrome.ColumnGap, rowNight, yearPickWidth, chrome.Combo);

        int rowPicker = idy;
        // The picker gets a third of the usable width, clamped between PickerWidth (360 scaled)
        // and 400 scaled. At 96 DPI on a 1200-wide tile, right is 1184, (1184 − 8) / 3 = 392, so
        // the picker is 392 wide and starts at 792.
        int pickerWidth = Math.Min(
            HostedPageScale.Scale(400, chrome.Dpi),
            Math.Max(chrome.PickerWidth, (right - left) / 3));
        int pickerLeft = right - pickerWidth;
        Rectangle picker = new(
            pickerLeft,
            rowPicker,
            pickerWidth,
            chrome.PickerHeight);
        Rectangle matchList = new(
            pickerLeft,
            picker.Bottom + chrome.MatchGap,
            pickerWidth,
            chrome.MatchHeight);

        // Both list columns must fit left of the picker, less one column gap.
        int contentRight = pickerLeft - chrome.ColumnGap;
        // The first column takes half of the remaining space, clamped to 180–300 scaled. In the
        // 1200-wide example, contentRight is 784 and half of 776 is 388, so it is capped at 300
        // and the second column starts at 316.
        int sunWidth = Math.Min(
            HostedPageScale.Scale(300, chrome.Dpi),
            Math.Max(
                HostedPageScale.Scale(180, chrome.Dpi),
                (contentRight - left) / 2));
        int colSun = left;
        int colServe = colSun + sunWidth + chrome.ColumnGap;
        // On a narrow tile the 180 floor can push the second column to or past contentRight. In
        // that case the first column falls back to exactly half, which can be below 180.
        if (colServe >= contentRight)
        {
            sunWidth = Math.Max(1, (contentRight - left) / 2);
            colServe = colSun + sunWidth + chrome.ColumnGap;
        }

        // This is the width of the second column, floored at 1. In the example it is 784 − 316 =
        // 468.
        int colEnd = Math.Max(1, contentRight - colServe);
        int shortRowHeight = chrome.ShortLabel;
        Rectangle postLabel = Rectangle.Empty;
        Rectangle postRect = Rectangle.Empty;
        Rectangle servingLabel = new(colServe, rowPicker, colEnd, chrome.ShortLabel);

        // The post picker joins the header row at the right of the second column when at least 80
        // scaled px remain for the serving label. In the example, postWidth is min(196, max(140,
        // 156)) = 156, and 468 − (80 + 4 + 156) − 8 = 220, so it goes inline at x = 628.
        if (post)
        {
            int postWidth = Math.Min(
                HostedPageScale.Scale(196, chrome.Dpi),
                Math.Max(HostedPageScale.Scale(140, chrome.Dpi), colEnd / 3));
            int postLabelWidth = HostedPageScale.Scale(80, chrome.Dpi);
            int postStrip = postLabelWidth + chrome.Gap + postWidth;
            int serveWidth = colEnd - postStrip - chrome.ColumnGap;
            if (serveWidth >= HostedPageScale.Scale(80, chrome.Dpi))
            {
                int postX = colServe + colEnd - postWidth;
                postRect = new Rectangle(postX, rowPicker, postWidth, chrome.Combo);
                postLabel = new Rectangle(
                    postX - chrome.Gap - postLabelWidth,
                    rowPicker,
                    postLabelWidth,
                    chrome.ShortLabel);
                servingLabel = new Rectangle(
                    colServe, rowPicker,
                    Math.Max(HostedPageScale.Scale(80, chrome.Dpi), postLabel.Left - chrome.ColumnGap - colServe),
                    chrome.ShortLabel);
                shortRowHeight = Math.Max(chrome.ShortLabel, chrome.Combo);
            }
            else
            {
                // Otherwise the post row drops below the headers at the left column, and the
                // header area grows to hold both rows.
                int extraTop = rowPicker + chrome.ShortLabel + chrome.Gap;
                int pickerRight = contentRight;
                int postWidth2 = Math.Max(HostedPageScale.Scale(80, chrome.Dpi), pickerRight - colSun - postLabelWidth - chrome.Gap);
                // If even the 80-pixel floor would run past contentRight, the width is taken
                // without the floor, down to 1.
                if (colSun + postLabelWidth + chrome.Gap + postWidth2 > pickerRight)
                {
                    postWidth2 = Math.Max(1, pickerRight - colSun - postLabelWidth - chrome.Gap);
                }

                postLabel = new Rectangle(colSun, extraTop, postLabelWidth, chrome.ShortLabel);
                postRect = new Rectangle(postLabel.Right + chrome.Gap, extraTop, postWidth2, chrome.Combo);
                shortRowHeight = chrome.ShortLabel + chrome.Gap + chrome.Combo;
            }
        }

        // The lists start under the header area, whose height depends on where the post picker
        // went.
        int idn = rowPicker + shortRowHeight + chrome.Gap;
        // With a position row, its height comes out of the server list and is added to the day
        // list, so both columns still end at bottom. The list height never goes below 0.
        int posRowExtra = position ? Math.Max(chrome.ShortLabel, chrome.Combo) + chrome.Gap : 0;
        int nightHeight = Math.Max(0, bottom - idn - posRowExtra);
        Rectangle linens = new(colSun, rowPicker, sunWidth, chrome.ShortLabel);
        Rectangle dayList = new(colSun, idn, sunWidth, nightHeight + posRowExtra);
        Rectangle serverList = new(colServe, idn, colEnd, nightHeight);

        Rectangle positionLabel = Rectangle.Empty;
        Rectangle positionCombo = Rectangle.Empty;
        if (position)
        {
            int posTop = serverList.Bottom + chrome.Gap;
            int posLabelWidth = HostedPageScale.Scale(120, chrome.Dpi);
            int posWidth = Math.Min(
                HostedPageScale.Scale(160, chrome.Dpi),
                Math.Max(HostedPageScale.Scale(48, chrome.Dpi), colEnd - posLabelWidth - chrome.ColumnGap));
            positionLabel = new Rectangle(colServe, posTop, posWidth, chrome.ShortLabel);
            int comboLeft = positionLabel.Right + chrome.ColumnGap;
            // The position combo fills the rest of the second column to its right edge, with a
            // width of at least 1.
            int comboWid = Math.Max(1, colServe + colEnd - comboLeft);
            positionCombo = new Rectangle(comboLeft, posTop, comboWid, chrome.Combo);
        }

        return new Plan
        {
            Instructions = instructionsRect,
            MonthLabel = monthLabel,
            Month = month,
            YearLabel = year,
            Year = yearTxt,
            SundayLabel = linens,
            Sundays = dayList,
            ServingLabel = servingLabel,
            Servers = serverList,
            PostLabel = postLabel,
            Post = postRect,
            PositionLabel = positionLabel,
            Position = positionCombo,
            Picker = picker,
            MatchList = matchList,
            Blockouts = blockoutsRect,
            Suggest = suggestRect,
            Chrome = chrome,
        };
    }

    /// <summary>
    /// Arrange returns this struct. The instructions, post and position rectangles stay Empty when
    /// they are not requested, and Chrome holds the metrics the geometry was built from.
    /// </summary>
    public readonly struct Plan
    {
        public Rectangle Instructions { get; init; }

        public Rectangle MonthLabel { get; init; }

        public Rectangle Month { get; init; }

        public Rectangle YearLabel { get; init; }

        public Rectangle Year { get; init; }

        public Rectangle SundayLabel { get; init; }

        public Rectangle Sundays { get; init; }

        public Rectangle ServingLabel { get; init; }

        public Rectangle Servers { get; init; }

        public Rectangle PostLabel { get; init; }

        public Rectangle Post { get; init; }

        public Rectangle PositionLabel { get; init; }

        public Rectangle Position { get; init; }

        public Rectangle Picker { get; init; }

        public Rectangle MatchList { get; init; }

        public Rectangle Blockouts { get; init; }

        public Rectangle Suggest { get; init; }

        public HostedPageScale.Chrome Chrome { get; init; }
    }
}
