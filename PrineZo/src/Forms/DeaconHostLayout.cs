namespace PrineZo.Forms;

using System.Drawing;

/// <summary>
/// Pure geometry for the deacon rotation page: instructions and the anchor month and year on the
/// left of the top rows, the person picker with its match list on the right, the rotation buttons
/// under the anchor row, then the rotation list beside the current deacon and the upcoming months.
/// </summary>
public static class DeaconHostLayout
{
    public sealed class Plan
    {
        public Rectangle Instructions { get; init; }
        public Rectangle AnchorLabel { get; init; }
        public Rectangle AnchorMonth { get; init; }
        public Rectangle AnchorYear { get; init; }
        public Rectangle Add { get; init; }
        public Rectangle Remove { get; init; }
        public Rectangle MoveUp { get; init; }
        public Rectangle MoveDown { get; init; }
        public Rectangle Rotation { get; init; }
        public Rectangle Current { get; init; }
        public Rectangle UpcomingLabel { get; init; }
        public Rectangle UpcomingList { get; init; }
        public Rectangle Picker { get; init; }
        public Rectangle MatchList { get; init; }
    }

    public static Plan Arrange(int width, int height, HostedPageScale.Chrome chrome)
    {
        // A 16 px edge is kept on the right and bottom; a tiny page still gives positive sizes.
        int right = Math.Max(chrome.Margin + 1, width - 16);
        int bottom = Math.Max(chrome.Margin + 1, height - 16);
        int left = chrome.Margin;

        // The picker takes a third of the width, within the design picker width and a scaled 400.
        int pickerWidth = Math.Min(HostedPageScale.Scale(400, chrome.Dpi), Math.Max(chrome.PickerWidth, (right - left) / 3));
        int pickerLeft = Math.Max(left, right - pickerWidth);
        Rectangle picker = new(pickerLeft, left, right - pickerLeft, chrome.PickerHeight);
        Rectangle matchList = new(pickerLeft, picker.Bottom + chrome.MatchGap, right - pickerLeft, chrome.MatchHeight);

        int contentRight = Math.Max(left + 1, pickerLeft - chrome.ColumnGap);
        int contentWidth = contentRight - left;
        int y = left;

        Rectangle instructions = new(left, y, contentWidth, Math.Max(HostedPageScale.Scale(48, chrome.Dpi), chrome.Line12 * 2 + chrome.Gap));
        y = instructions.Bottom + chrome.ColumnGap;

        int anchorLabelWidth = HostedPageScale.Scale(120, chrome.Dpi);
        int monthWidth = HostedPageScale.Scale(180, chrome.Dpi);
        int yearWidth = HostedPageScale.Scale(100, chrome.Dpi);
        Rectangle anchorLabel = new(left, y, anchorLabelWidth, chrome.LabelBox);
        Rectangle anchorMonth = new(anchorLabel.Right + chrome.ColumnGap, y, monthWidth, chrome.Combo);
        Rectangle anchorYear = new(anchorMonth.Right + chrome.ColumnGap, y, yearWidth, chrome.Combo);
        y += Math.Max(chrome.LabelBox, chrome.Combo) + chrome.ColumnGap;

        // Four buttons share one row; each gets a quarter of the content width, up to a scaled 200.
        int buttonWidth = Math.Max(1, Math.Min(HostedPageScale.Scale(200, chrome.Dpi), (contentWidth - 3 * chrome.ColumnGap) / 4));
        Rectangle add = new(left, y, buttonWidth, chrome.ButtonHeight);
        Rectangle remove = new(add.Right + chrome.ColumnGap, y, buttonWidth, chrome.ButtonHeight);
        Rectangle moveUp = new(remove.Right + chrome.ColumnGap, y, buttonWidth, chrome.ButtonHeight);
        Rectangle moveDown = new(moveUp.Right + chrome.ColumnGap, y, buttonWidth, chrome.ButtonHeight);
        y += chrome.ButtonHeight + chrome.ColumnGap;

        // The list area below is split in two: the rotation on the left, the current deacon and
        // the upcoming months on the right.
        int listTop = Math.Max(y, 0);
        int half = Math.Max(1, (contentWidth - chrome.ColumnGap) / 2);
        Rectangle rotation = new(left, listTop, half, Math.Max(1, bottom - listTop));
        int sideLeft = rotation.Right + chrome.ColumnGap;
        int sideWidth = Math.Max(1, contentRight - sideLeft);
        Rectangle current = new(sideLeft, listTop, sideWidth, chrome.LabelBox);
        Rectangle upcomingLabel = new(sideLeft, current.Bottom + chrome.Gap, sideWidth, chrome.ShortLabel);
        int upcomingTop = upcomingLabel.Bottom + chrome.Gap;
        Rectangle upcomingList = new(sideLeft, upcomingTop, sideWidth, Math.Max(1, bottom - upcomingTop));

        return new Plan
        {
            Instructions = instructions,
            AnchorLabel = anchorLabel,
            AnchorMonth = anchorMonth,
            AnchorYear = anchorYear,
            Add = add,
            Remove = remove,
            MoveUp = moveUp,
            MoveDown = moveDown,
            Rotation = rotation,
            Current = current,
            UpcomingLabel = upcomingLabel,
            UpcomingList = upcomingList,
            Picker = picker,
            MatchList = matchList,
        };
    }
}
