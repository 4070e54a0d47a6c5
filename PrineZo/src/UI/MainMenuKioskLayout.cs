using System;
using System.Drawing;

namespace PrineZo.UI
{
    // Window and content sizing for the main menu, kept free of Forms
    // references so kiosk and desk behavior stay testable.
    public static class MainMenuKioskLayout
    {
        public const int DesignClientWidth = 1287;
        public const int DesignClientHeight = 1008;

        public const int HeaderRowWeight = 100;
        public const int MenuRowWeight = 844;
        public const int BottomRowWeight = 64;

        public readonly record struct WindowDecision(bool Borderless, Rectangle Bounds)
        {
            public bool IsEmpty => Bounds.Width <= 0 || Bounds.Height <= 0;
        }

        // A kiosk takes the whole screen without a border; otherwise the natural
        // outer size is clamped to the working area and centred in it.
        public static WindowDecision Decide(
            bool kioskMode,
            Rectangle screenBounds,
            Rectangle workingArea,
            Size naturalOuterSize)
        {
            // Kiosk mode uses the full screen bounds, and falls back to the working area only when
            // the screen size is empty.
            if (kioskMode)
            {
                Rectangle bounds = screenBounds.Width > 0 && screenBounds.Height > 0
                    ? screenBounds
                    : workingArea;
                return new WindowDecision(Borderless: true, Bounds: bounds);
            }

            // An empty working area gives empty bounds, which IsEmpty reports, and callers must
            // not apply them.
            if (workingArea.Width <= 0 || workingArea.Height <= 0)
                return new WindowDecision(Borderless: false, Bounds: Rectangle.Empty);

            // A zero or negative natural size means the window fills the working area on that
            // axis.
            int width = naturalOuterSize.Width > 0
                ? naturalOuterSize.Width
                : workingArea.Width;
            int height = naturalOuterSize.Height > 0
                ? naturalOuterSize.Height
                : workingArea.Height;

            // Never exceed the monitor working area.
            if (width > workingArea.Width)
                width = workingArea.Width;
            if (height > workingArea.Height)
                height = workingArea.Height;

            // The clamp above keeps the margin non-negative, so Max only guards against that. A
            // 1000-wide window in a 1920-wide area at left 0 sits at 460.
            int left = workingArea.Left + Math.Max(0, (workingArea.Width - width) / 2);
            int top = workingArea.Top + Math.Max(0, (workingArea.Height - height) / 2);

            return new WindowDecision(
                Borderless: false,
                Bounds: new Rectangle(left, top, width, height));
        }

        /// <summary>
        /// True only when both sizes are positive and the natural size fits on each axis; equal
        /// sizes fit.
        /// </summary>
        public static bool Fits(Size naturalOuterSize, Rectangle workingArea)
        {
            return naturalOuterSize.Width > 0
                && naturalOuterSize.Height > 0
                && workingArea.Width > 0
                && workingArea.Height > 0
                && naturalOuterSize.Width <= workingArea.Width
                && naturalOuterSize.Height <= workingArea.Height;
        }

        // min(W/natural.W, H/natural.H); 1 when either size is empty.
        public static float ContentScale(Size clientSize, Size naturalClientSize)
        {
            if (clientSize.Width <= 0 || clientSize.Height <= 0)
                return 1f;
            if (naturalClientSize.Width <= 0 || naturalClientSize.Height <= 0)
                return 1f;

            // The smaller ratio keeps both axes inside; a 1287 × 1008 design in 1920 × 1080 gives
            // min(1.49, 1.07) ≈ 1.07.
            float scale = Math.Min(
                (float)clientSize.Width / naturalClientSize.Width,
                (float)clientSize.Height / naturalClientSize.Height);

            if (float.IsNaN(scale) || float.IsInfinity(scale) || scale <= 0f)
                return 1f;
            return scale;
        }

        // Keeps the scale within 0.5 to 4; an unusable value falls back to 1.
        public static float ClampContentScale(float scale)
        {
            if (float.IsNaN(scale) || float.IsInfinity(scale) || scale <= 0f)
                return 1f;
            if (scale < 0.5f)
                return 0.5f;
            if (scale > 4f)
                return 4f;
            return scale;
        }
    }
}
