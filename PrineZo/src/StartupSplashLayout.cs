using System;
using System.Drawing;

namespace PrineZo
{
    /// <summary>
    /// Pure placement for the startup splash, free of WinForms so it can be
    /// tested off Windows.
    /// </summary>
    public static class StartupSplashLayout
    {
        /// <summary>The default window size, in device pixels.</summary>
        public const int WindowWidth = 520;

        public const int WindowHeight = 280;

        /// <summary>
        /// The window centred on one monitor. The size is fixed and small; a
        /// monitor that cannot hold it gets the whole monitor instead.
        /// </summary>
        public static Rectangle CenterOn(Rectangle monitor, Size window)
        {
            if (monitor.Width <= 0 || monitor.Height <= 0)
            {
                // A monitor with no area is replaced by a 1920x1080 one at the origin.
                monitor = new Rectangle(0, 0, 1920, 1080);
            }

            // Zero or negative sizes fall back to the default 520x280.
            int w = window.Width > 0 ? window.Width : WindowWidth;
            int h = window.Height > 0 ? window.Height : WindowHeight;
            // The window is clamped so it never exceeds the monitor.
            if (w > monitor.Width)
            {
                w = monitor.Width;
            }

            if (h > monitor.Height)
            {
                h = monitor.Height;
            }

            // Example: a 1920x1080 monitor at (0,0) with a 520x280 window gives left 700 and top
            // 400. Monitor offsets carry over for secondary screens.
            int left = monitor.Left + Math.Max(0, (monitor.Width - w) / 2);
            int top = monitor.Top + Math.Max(0, (monitor.Height - h) / 2);
            return new Rectangle(left, top, w, h);
        }

        /// <summary>
        /// The monitor a copy's splash should appear on. Only the kiosk and
        /// calendar roles are planned onto their own monitors; the ministry
        /// PC's copy, and anything without a planned monitor, gets the one its
        /// window will open on, so the handoff from the splash is not a jump
        /// across the room.
        /// </summary>
        public static Rectangle MonitorFor(PcDisplayRole role, RoleLaunchPlan? plan, Rectangle primary)
        {
            Rectangle fallback = primary.Width > 0 && primary.Height > 0
                ? primary
                : new Rectangle(0, 0, 1920, 1080);

            if (plan == null)
            {
                return fallback;
            }

            // Kiosk and Calendar take the first planned placement for that role that has a real
            // size.
            if (role == PcDisplayRole.Kiosk || role == PcDisplayRole.Calendar)
            {
                foreach (RolePlacement placement in plan.Launch)
                {
                    if (placement.Role == role && placement.Bounds.Width > 0 && placement.Bounds.Height > 0)
                    {
                        return placement.Bounds;
                    }
                }

                return fallback;
            }

            // Staff prefers the primary monitor when the plan says so, then the first staff
            // monitor.
            if (plan.StaffUsesPrimary && plan.PrimaryBounds.Width > 0 && plan.PrimaryBounds.Height > 0)
            {
                return plan.PrimaryBounds;
            }

            if (plan.StaffMonitors.Count > 0)
            {
                Rectangle first = plan.StaffMonitors[0];
                if (first.Width > 0 && first.Height > 0)
                {
                    return first;
                }
            }

            return fallback;
        }
    }
}
