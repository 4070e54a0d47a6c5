/*
 * Checks fixed design-pixel rectangles, each scaled by a DPI factor, to confirm the build label
 * stays right of the Help button and inside the bottom strip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI
{
    // Where the bottom-right build label sits on the login form.
    //
    // The same strip holds the Help button; the label must stay clear of it and
    // inside the strip at every scale.
    public static class LoginBuildLabelLayout
    {
        public const int FormWidth = 780;
        public const int BottomBarHeight = 72;

        public const int HelpX = 16;
        public const int HelpY = 12;
        public const int HelpWidth = 120;
        public const int HelpHeight = 48;

        public const int LabelWidth = 168;
        public const int LabelHeight = 22;
        public const int RightMargin = 16;

        /// <summary>
        /// Right-aligned: 780 - 168 - 16 = 596, so at scale 1 the label spans 596 to 764, while
        /// Help ends at 136.
        /// </summary>
        public const int LabelX = FormWidth - LabelWidth - RightMargin;
        public const int LabelY = 25;

        public static bool StaysClear(float dpiScale)
        {
            // A zero, negative, NaN or infinite scale counts as not clear rather than being
            // scaled.
            if (dpiScale <= 0f || float.IsNaN(dpiScale) || float.IsInfinity(dpiScale))
                return false;

            Rectangle help = Scale(new Rectangle(HelpX, HelpY, HelpWidth, HelpHeight), dpiScale);
            Rectangle label = Scale(new Rectangle(LabelX, LabelY, LabelWidth, LabelHeight), dpiScale);
            Rectangle strip = Scale(new Rectangle(0, 0, FormWidth, BottomBarHeight), dpiScale);

            // The checks run on the rounded, scaled values; a label edge that only touches the
            // Help edge still fails.
            if (label.Left <= help.Right)
                return false;
            if (label.Top < strip.Top || label.Bottom > strip.Bottom)
                return false;
            if (label.Right > strip.Right)
                return false;
            return !help.IntersectsWith(label);
        }

        /// <summary>
        /// Position and size are rounded separately; for example, at 1.25 the label becomes X 745
        /// and Width 210.
        /// </summary>
        private static Rectangle Scale(Rectangle bounds, float dpiScale)
        {
            return new Rectangle(
                (int)Math.Round(bounds.X * dpiScale),
                (int)Math.Round(bounds.Y * dpiScale),
                (int)Math.Round(bounds.Width * dpiScale),
                (int)Math.Round(bounds.Height * dpiScale));
        }
    }
}
