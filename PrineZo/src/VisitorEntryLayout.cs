/*
 * Holds the visitor-entry control bounds in unscaled pixels and checks, for a given display scale,
 * that chosen pairs still do not overlap after scaling. BlocksStayApart scales each rectangle and
 * tests three groups in turn: the visitor fields with the Register and Print buttons, the
 * household controls from AddPersonLayout, and the top row. It returns false at the first
 * overlapping pair.
 */
using System.Drawing;

namespace PrineZo
{
    /// <summary>Visitor-information control bounds and a check that they stay apart when scaled.</summary>
    public static class VisitorEntryLayout
    {
        /// <summary>
        /// At scale 1, HowHeard ends at x 296 and FirstVisit starts at 312, a 16-pixel gap; at 1.5
        /// HowHeard spans 24 to 444 and FirstVisit starts at 468, so the gap becomes 24.
        /// </summary>
        public static Rectangle HowHeard { get; } = new Rectangle(16, 140, 280, 44);
        public static Rectangle FirstVisitLabel { get; } = new Rectangle(312, 104, 180, 32);
        public static Rectangle FirstVisit { get; } = new Rectangle(312, 140, 200, 44);
        public static Rectangle VisitorFlag { get; } = new Rectangle(528, 128, 176, 56);
        public static Rectangle Register { get; } = new Rectangle(16, 40, 240, 48);
        public static Rectangle Print { get; } = new Rectangle(360, 40, 240, 48);

        public static Rectangle AddAnother { get; } = new Rectangle(148, 12, 500, 48);
        public static Rectangle Note { get; } = new Rectangle(660, 12, 620, 48);
        public static Rectangle Help { get; } = new Rectangle(16, 12, 120, 48);
        public static Rectangle Close { get; } = new Rectangle(1298, 12, 120, 48);

        /// <summary>
        /// Only the listed pairs are tested; Register and Print are never paired with each other,
        /// so an overlap between them would not fail the check.
        /// </summary>
        public static bool BlocksStayApart(float scale)
        {
            Rectangle heard = Scale(HowHeard, scale);
            Rectangle firstLabel = Scale(FirstVisitLabel, scale);
            Rectangle firstValue = Scale(FirstVisit, scale);
            Rectangle flag = Scale(VisitorFlag, scale);
            Rectangle register = Scale(Register, scale);
            Rectangle print = Scale(Print, scale);
            if (Intersects(heard, firstLabel)
                || Intersects(heard, firstValue)
                || Intersects(firstLabel, firstValue)
                || Intersects(firstValue, flag)
                || Intersects(heard, register)
                || Intersects(heard, print)
                || Intersects(firstValue, register)
                || Intersects(firstValue, print)
                || Intersects(flag, print)
                || Intersects(flag, register)) return false;

            Rectangle household = Scale(AddPersonLayout.HouseholdPick, scale);
            Rectangle householdLabel = Scale(AddPersonLayout.HouseholdLabel, scale);
            Rectangle chooseHousehold = Scale(AddPersonLayout.ChooseHousehold, scale);
            Rectangle details = Scale(AddPersonLayout.MoreDetailsButton, scale);
            if (Intersects(household, householdLabel)
                || Intersects(household, chooseHousehold)
                || Intersects(household, details)) return false;

            Rectangle again = Scale(AddAnother, scale);
            Rectangle note = Scale(Note, scale);
            Rectangle help = Scale(Help, scale);
            Rectangle close = Scale(Close, scale);
            return !Intersects(again, help)
                && !Intersects(again, note)
                && !Intersects(note, close)
                && !Intersects(again, close);
        }

        /// <summary>
        /// X, Y, Width and Height are each rounded on their own with Math.Round's default
        /// round-half-to-even, so edges can drift by a pixel; 17 * 1.5 = 25.5 rounds to 26.
        /// </summary>
        private static Rectangle Scale(Rectangle bounds, float scale)
        {
            return new Rectangle(
                (int)System.Math.Round(bounds.X * scale),
                (int)System.Math.Round(bounds.Y * scale),
                (int)System.Math.Round(bounds.Width * scale),
                (int)System.Math.Round(bounds.Height * scale));
        }

        /// <summary>
        /// A rectangle with zero or negative size never counts as overlapping, so scale 0 makes
        /// every check pass; IntersectsWith treats edges that only touch as apart.
        /// </summary>
        private static bool Intersects(Rectangle left, Rectangle right)
        {
            return left.Width > 0 && left.Height > 0 && right.Width > 0
                && right.Height > 0 && left.IntersectsWith(right);
        }
    }
}
