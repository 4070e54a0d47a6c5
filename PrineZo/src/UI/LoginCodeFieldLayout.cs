/*
 * Computes the login card's row positions in design pixels, based on which optional rows are
 * shown, then scales them and applies them to the controls. Place returns a Rows value, and Apply
 * consumes it with a DPI factor; the card keeps its width and takes the scaled height. HintClears
 * separately checks, at a given scale, that the hint sits aligned below the Code box and above the
 * remember row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI
{
    // Where the login card's fields go once the Code box has been hidden.
    //
    // Hiding the Code box must remove its whole band from flow, not just its height.
    // The band is its label, the box and the magic-link hint.
    public static class LoginCodeFieldLayout
    {
        public const int BoxX = 36;
        public const int BoxY = 292 + 56;
        public const int BoxWidth = 492 + 36;
        public const int BoxHeight = 43;

        public const int HintX = 36;
        public const int HintY = 400;
        public const int HintWidth = 528;
        public const int HintHeight = 44;
        public const int GapBelowHint = 8;

        public const int RememberY = 464 - 12;
        public const int ButtonY = 512 - 12;
        public const int SetupY = 572 - 12;
        public const int ChurchY = 632 - 12;
        public const int CardHeight = 674;

        public const int PasswordBottom = 240 + 57 + 6;
        public const int RowGap = 24 - 12;

        public const int BottomPad = 14;

        public const int RememberHeight = 36;
        public const int ButtonHeight = 48;
        public const int ChurchHeight = 40;

        public const int CodeLabelY = 276 + 36;

        /// <summary>
        /// Unscaled Y values for each row, plus the card height; Place fills them and Apply scales
        /// them.
        /// </summary>
        public readonly struct Rows
        {
            public int CodeLabelY { get; init; }
            public int BoxY { get; init; }
            public int HintY { get; init; }
            public int RememberY { get; init; }
            public int ButtonY { get; init; }
            public int SetupY { get; init; }
            public int ChurchY { get; init; }
            public int CardHeight { get; init; }
        }

        // showCode means the invite-link row is in the flow at all.
        public static Rows Place(bool showCode, bool showRemember, bool showSetup, bool showChurch)
        {
            // The Code label, box and hint keep their fixed Y in both branches; only the rows
            // below them move.
            int codeLabelY = CodeLabelY;
            int boxY = BoxY;
            int hintY = HintY;
            int rememberY = RememberY;

            int y;
            int actionY;
            if (showCode)
            {
                // With the Code band shown and remember on: 452 + 36 = 488, plus the gap gives a
                // button Y of 500, and y reaches 548.
                y = showRemember ? RememberY + RememberHeight : HintY + HintHeight;
                y += RowGap;
                actionY = y;
                y += ButtonHeight;
            }
            else
            {
                // Without the Code band, flow starts one gap below the password (303 + 12 = 315);
                // remember takes 315 and advances y by ButtonHeight, putting the buttons at 363.
                y = PasswordBottom + RowGap;
                if (showRemember)
                {
                    rememberY = y;
                    y += ButtonHeight;
                }
                actionY = y;
                y += ButtonHeight;
            }

            // A hidden row still gets a Y one gap below the last placed row, but it adds no
            // height.
            int setupY = y + RowGap;
            if (showSetup)
            {
                y += RowGap;
                setupY = y;
                y += ButtonHeight;
            }

            int churchY = y + RowGap;
            if (showChurch)
            {
                // Tracing every row shown: setup at 560, church at 620, y reaches 660, and the
                // card height is 660 + 14 = 674.
                y += RowGap;
                churchY = y;
                y += ChurchHeight;
            }

            return new Rows
            {
                CodeLabelY = codeLabelY,
                BoxY = boxY,
                HintY = hintY,
                RememberY = rememberY,
                ButtonY = actionY,
                SetupY = setupY,
                ChurchY = churchY,
                CardHeight = y + BottomPad
            };
        }

        public static void Apply(
            Rows rows,
            float dpiScale,
            Control codeLabel,
            Control codeBox,
            Control hint,
            Control remember,
            Control logIn,
            Control textCode,
            Control setup,
            Control churchLabel,
            Control churchList,
            Control card)
        {
            // The code label, box, hint, remember and setup controls are all set to the box's left
            // edge (36 before scaling).
            Move(codeLabel, BoxX, rows.CodeLabelY, dpiScale);
            Move(codeBox, BoxX, rows.BoxY, dpiScale);
            Move(hint, BoxX, rows.HintY, dpiScale);
            Move(remember, BoxX, rows.RememberY, dpiScale);
            // With keepX the control's current Left is kept, so only its Y changes; the buttons
            // and the church controls keep their horizontal placement.
            Move(logIn, logIn.Left, rows.ButtonY, dpiScale, keepX: true);
            Move(textCode, textCode.Left, rows.ButtonY, dpiScale, keepX: true);
            Move(setup, BoxX, rows.SetupY, dpiScale);
            Move(churchLabel, churchLabel.Left, rows.ChurchY, dpiScale, keepX: true);
            Move(churchList, churchList.Left, rows.ChurchY, dpiScale, keepX: true);

            // Only the height is scaled; the card's current width is left as it is.
            int cardHeight = ScaleLength(rows.CardHeight, dpiScale);
            card.Size = new Size(card.Width, cardHeight);
        }

        public static bool HintClears(float dpiScale)
        {
            // An unusable scale counts as not clearing, whereas ScaleLength passes such a value
            // through unscaled.
            if (dpiScale <= 0f || float.IsNaN(dpiScale) || float.IsInfinity(dpiScale))
                return false;

            Rectangle box = Scale(new Rectangle(BoxX, BoxY, BoxWidth, BoxHeight), dpiScale);
            Rectangle hint = Scale(new Rectangle(HintX, HintY, HintWidth, HintHeight), dpiScale);
            Rectangle remember = Scale(new Rectangle(BoxX, RememberY, HintWidth, RememberHeight), dpiScale);

            // At scale 1 the box spans 348 to 391 and the hint spans 400 to 444, and remember
            // starts at 452, leaving a gap of 8 pixels. Rounding at other scales can shrink that
            // gap, which must stay at least 1.
            if (hint.Width != box.Width || hint.Left != box.Left)
                return false;
            if (hint.Top < box.Bottom)
                return false;
            if (remember.Top < hint.Bottom)
                return false;
            if (hint.IntersectsWith(box) || hint.IntersectsWith(remember))
                return false;
            return remember.Top - hint.Bottom >= 1;
        }

        private static void Move(Control control, int x, int y, float dpiScale, bool keepX = false)
        {
            // When keepX is set, x is not read.
            int left = keepX ? control.Left : ScaleLength(x, dpiScale);
            control.Location = new Point(left, ScaleLength(y, dpiScale));
        }

        public static int ScaleLength(int designPixels, float dpiScale)
        {
            // Zero, negative, NaN and infinite scales return the design value unchanged.
            if (dpiScale <= 0f || float.IsNaN(dpiScale) || float.IsInfinity(dpiScale))
                return designPixels;
            return (int)Math.Round(designPixels * dpiScale);
        }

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
