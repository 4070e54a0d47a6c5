/*
 * Chooses which monitor a dialog opens on and where it sits, working only on rectangles passed in.
 * Ordinary dialogs avoid projector monitors: they try the owner, hint, active and main window
 * bounds in that order, then fall back to the first non-projector monitor. Output windows follow
 * their owner's monitor, else a projector, else the first monitor. Containing maps a rectangle to
 * a monitor, and both Choose and KeepSaved depend on it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineZo
{

    /// <summary>
    /// Projector marks a monitor that ordinary dialogs are kept off.
    /// </summary>
    public readonly record struct DialogMonitor(
        string Name,
        Rectangle Bounds,
        Rectangle WorkingArea,
        bool Projector);

    public static class DialogPlacement
    {
        public static DialogMonitor Choose(
            bool ownerKnown, Rectangle ownerBounds,
            bool activeKnown, Rectangle activeBounds,
            bool mainKnown, Rectangle mainBounds,
            bool hintKnown, Rectangle hintBounds,
            IReadOnlyList<DialogMonitor> monitors,
            bool windowIsOutput)
        {

            // With no monitor list, a fixed 1920x1080 primary at the origin is returned.
            if (monitors == null || monitors.Count == 0)
                return new DialogMonitor("primary", new Rectangle(0, 0, 1920, 1080),
                    new Rectangle(0, 0, 1920, 1080), false);

            if (windowIsOutput)
            {
                DialogMonitor? owner = ownerKnown ? Containing(monitors, ownerBounds) : null;
                if (owner.HasValue) return owner.Value;
                foreach (DialogMonitor candidate in monitors)
                    if (candidate.Projector) return candidate;
                return monitors[0];
            }

            // The first known rectangle that lands on a non-projector monitor wins. An owner
            // sitting on a projector is skipped, and the hint is tried next.
            DialogMonitor? chosen =
                Allowed(monitors, ownerKnown, ownerBounds)
                ?? Allowed(monitors, hintKnown, hintBounds)
                ?? Allowed(monitors, activeKnown, activeBounds)
                ?? Allowed(monitors, mainKnown, mainBounds);
            if (chosen.HasValue) return chosen.Value;
            foreach (DialogMonitor candidate in monitors)
                if (!candidate.Projector) return candidate;
            return monitors[0];
        }

        /// <summary>
        /// Centers within WorkingArea when it has size, else within Bounds. The window is clamped
        /// to at least 1x1 and at most the area. For an area 0,0,1920,1040 and an 800x600 window,
        /// the result is at 560,220.
        /// </summary>
        public static Rectangle Center(DialogMonitor monitor, System.Drawing.Size window)
        {
            Rectangle area = monitor.WorkingArea.Width > 0 && monitor.WorkingArea.Height > 0
                ? monitor.WorkingArea : monitor.Bounds;
            int width = Math.Max(1, window.Width);
            int height = Math.Max(1, window.Height);
            if (area.Width > 0) width = Math.Min(width, area.Width);
            if (area.Height > 0) height = Math.Min(height, area.Height);

            int x = area.Left + Math.Max(0, (area.Width - width) / 2);
            int y = area.Top + Math.Max(0, (area.Height - height) / 2);
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// A saved rectangle is kept only if it still maps to a monitor, and for ordinary dialogs
        /// only if that monitor is not a projector.
        /// </summary>
        public static bool KeepSaved(
            Rectangle saved, IReadOnlyList<DialogMonitor> monitors, bool windowIsOutput)
        {
            DialogMonitor? monitor = Containing(monitors, saved);
            if (!monitor.HasValue) return false;
            return windowIsOutput || !monitor.Value.Projector;
        }

        /// <summary>
        /// The first monitor in list order that holds the window's midpoint wins; otherwise the one
        /// with the largest overlap wins, and no overlap gives null. A 100-wide window at x 1870
        /// has its midpoint at 1920. Rectangle.Contains excludes the right edge, so that point
        /// falls on a monitor starting at 1920, not on one ending there.
        /// </summary>
        public static DialogMonitor? Containing(
            IReadOnlyList<DialogMonitor> monitors, Rectangle window)
        {
            if (monitors == null || monitors.Count == 0
                || window.Width <= 0 || window.Height <= 0) return null;

            Point middle = new Point(window.Left + window.Width / 2, window.Top + window.Height / 2);
            foreach (DialogMonitor monitor in monitors)
                if (monitor.Bounds.Contains(middle)) return monitor;

            DialogMonitor? best = null;
            int bestArea = 0;
            foreach (DialogMonitor monitor in monitors)
            {
                Rectangle overlap = Rectangle.Intersect(monitor.Bounds, window);
                // Intersect of disjoint rectangles is empty, so the area is zero and is ignored.
                int area = Math.Max(0, overlap.Width) * Math.Max(0, overlap.Height);
                if (area <= bestArea) continue;
                bestArea = area;
                best = monitor;
            }
            return bestArea > 0 ? best : null;
        }

        /// <summary>
        /// Blank names fall back to "window" and "screen" so the line always reads fully.
        /// </summary>
        public static string LogLine(string name, string screen)
        {
            string window = string.IsNullOrWhiteSpace(name) ? "window" : name.Trim();
            string place = string.IsNullOrWhiteSpace(screen) ? "screen" : screen.Trim();
            return "Dialog " + window + " placed on " + place;
        }

        private static DialogMonitor? Allowed(
            IReadOnlyList<DialogMonitor> monitors, bool known, Rectangle bounds)
        {
            if (!known) return null;
            DialogMonitor? monitor = Containing(monitors, bounds);
            if (!monitor.HasValue || monitor.Value.Projector) return null;
            return monitor;
        }
    }
}
