using System.Drawing;

namespace PrineZo;

/// <summary>
/// Where the add-person dialog's parts go, kept in one list.
/// </summary>
public static class AddPersonLayout
{
    /// <summary>
    /// True when none of the checked bounds overlap, in the same coordinates the
    /// form uses (already multiplied by its scale), and the household row fits
    /// inside the name group.
    /// </summary>
    public static bool BlocksStayApart(float scale)
    {
        // The household row: the pick, its caption and its two buttons.
        var householdPick = Scale(HouseholdPick, scale);
        // All bounds are scaled first, so rounding at that scale is part of the overlap check.
        var householdLabel = Scale(HouseholdLabel, scale);
        var chooseHousehold = Scale(ChooseHousehold, scale);
        var moreDetails = Scale(MoreDetailsButton, scale);
        if (Intersects(householdPick, householdLabel) || Intersects(householdPick, chooseHousehold)
            || Intersects(householdPick, moreDetails) || Intersects(householdLabel, chooseHousehold))
        {
            return false;
        }

        // The name group, the details panel and the contact group.
        var nameGroup = Scale(NameGroup, scale);
        var detailsPanel = Scale(MoreDetailsPanel, scale);
        var contactGroup = Scale(ContactGroup, scale);
        var contactGroupOpen = Scale(ContactGroupOpen, scale);
        // Both the closed and the open position of the contact group are checked, against the name
        // group and the details panel respectively.
        if (Intersects(nameGroup, contactGroup) || Intersects(nameGroup, detailsPanel)
            || Intersects(detailsPanel, contactGroupOpen))
        {
            return false;
        }
        // This check uses the bounds before scaling: the button must end at least 22 pixels inside
        // the name group's width, and the label must start at least 16 pixels in.
        if (MoreDetailsButton.Right > NameGroup.Width - 22 || HouseholdLabel.Left < 16)
            return false;

        // The bottom bar, and the inline note over its middle.
        var addAnother = Scale(AddAnother, scale);
        var done = Scale(Done, scale);
        var help = Scale(Help, scale);
        var save = Scale(Save, scale);
        var inlineNote = Scale(InlineNote, scale);
        // Bottom-bar controls share one row (Y 12), so only horizontal overlap matters; the inline
        // note covers 148–1028, between Help (16–136) and Save (from 1066).
        return !Intersects(addAnother, help)
            && !Intersects(addAnother, done)
            && !Intersects(done, save)
            && !Intersects(inlineNote, help)
            && !Intersects(inlineNote, save);
    }

    private static Rectangle Scale(Rectangle bounds, float scale)
    {
        return new Rectangle(
            (int)System.Math.Round(bounds.X * scale),
            (int)System.Math.Round(bounds.Y * scale),
            (int)System.Math.Round(bounds.Width * scale),
            (int)System.Math.Round(bounds.Height * scale));
    }

    private static bool Intersects(Rectangle left, Rectangle right)
    {
        // A zero-size rectangle never counts as overlapping, so hidden or unplaced parts pass.
        return left.Width > 0 && left.Height > 0
            && right.Width > 0 && right.Height > 0
            && left.IntersectsWith(right);
    }

    public static Rectangle HouseholdPick { get; } = new Rectangle(146, 106, 350, 40);
    public static Rectangle HouseholdLabel { get; } = new Rectangle(20, 102, 120, 44);
    public static Rectangle ChooseHousehold { get; } = new Rectangle(508, 102, 200, 48);
    public static Rectangle MoreDetailsButton { get; } = new Rectangle(718, 102, 200, 48);
    public static Rectangle NameGroup { get; } = new Rectangle(228, 12, 950, 172);
    public static Rectangle MoreDetailsPanel { get; } = new Rectangle(228, 188, 950, 76);
    public static Rectangle ContactGroup { get; } = new Rectangle(7, 196, 960, 96);
    public static Rectangle ContactGroupOpen { get; } = new Rectangle(7, 276, 960, 96);
    /// <summary>
    /// The contact group's open position is this many pixels lower: 196 + 80 = 276.
    /// </summary>
    public static int DetailsShift { get; } = 80;
    public static Rectangle AddAnother { get; } = new Rectangle(148, 12, 500, 48);
    public static Rectangle Done { get; } = new Rectangle(660, 12, 200, 48);
    public static Rectangle Help { get; } = new Rectangle(16, 12, 120, 48);
    public static Rectangle Save { get; } = new Rectangle(1066, 12, 280, 48);
    public static Rectangle InlineNote { get; } = new Rectangle(148, 12, 880, 48);
}
