using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Looks at the live window before the tool keeps a picture and reports
    /// when it is not showing the tab or controls the entry asks for, so the
    /// tool does not save a wrong picture.
    ///
    /// WinForms
    /// Depends on: ScreenshotCaptureLayout.Find
    /// </summary>
    public static class ManualScreenshotViewCheck
    {
        /// <summary>
        /// A control counts as showing when at least this many pixels of it,
        /// across and down, are inside its window's visible area.
        /// </summary>
        public const int MinimumVisiblePixels = 24;

        /// <summary>
        /// Null when the window is showing what the entry says, otherwise
        /// the reason the window cannot be captured.
        /// </summary>
        public static string Mismatch(Form form, ManualScreenshotEntry entry)
        {
            if (!string.IsNullOrWhiteSpace(entry.RequireSelectedTab))
            {
                var tabProblem = TabProblem(form, entry.Title, entry.RequireSelectedTab);
                if (tabProblem != null)
                {
                    return tabProblem;
                }
            }

            if (!string.IsNullOrWhiteSpace(entry.RequireInViewControl)
                && !ControlIsOnScreen(form, entry.RequireInViewControl))
            {
                var names = string.IsNullOrWhiteSpace(entry.RequireInViewWords)
                    ? entry.RequireInViewControl
                    : entry.RequireInViewWords;
                return entry.Title + " is not showing " + names + ". This picture was not saved.";
            }

            if (entry.RequireHiddenControls != null)
            {
                foreach (var name in entry.RequireHiddenControls)
                {
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        continue;
                    }

                    if (ControlIsOnScreen(form, name))
                    {
                        return entry.Title + " is still showing " + name + ". This picture was not saved.";
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// True when the part of the control inside the window's visible
        /// area is at least MinimumVisiblePixels wide and high.
        /// </summary>
        public static bool EnoughOnScreen(Rectangle windowClientOnScreen, Rectangle controlOnScreen)
        {
            // For example, a control of 100 by 30 pixels with only 20 rows inside the window does
            // not count as showing.
            var visible = Rectangle.Intersect(windowClientOnScreen, controlOnScreen);
            return visible.Width >= MinimumVisiblePixels
                && visible.Height >= MinimumVisiblePixels;
        }

        private static string TabProblem(Form form, string title, string expected)
        {
            var tabs = FindTabWithCaption(form, expected);
            if (tabs == null)
            {
                return title + " is not showing the " + expected + " tab. This picture was not saved.";
            }

            // A TabControl with no selected tab yields an empty caption, and that is reported as
            // "no tab".
            var shown = tabs.SelectedTab?.Text ?? "";
            if (ManualScreenshotEntry.CaptionEquals(shown, expected))
            {
                return null;
            }

            var reached = shown.Length == 0 ? "no tab" : shown;
            return title + " is showing " + reached + " instead of " + expected
                + ". This picture was not saved.";
        }

        private static TabControl FindTabWithCaption(Control form, string expected)
        {
            if (form is TabControl tabs)
            {
                foreach (TabPage page in tabs.TabPages)
                {
                    if (ManualScreenshotEntry.CaptionEquals(page.Text, expected))
                    {
                        return tabs;
                    }
                }
            }

            // The first tab control in the tree that has a page with the expected caption is the
            // one that is checked.
            foreach (Control child in form.Controls)
            {
                var found = FindTabWithCaption(child, expected);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the control and every parent up to the window are
        /// visible and enough of the control lies inside the window's
        /// visible area.
        /// </summary>
        private static bool ControlIsOnScreen(Form form, string controlName)
        {
            var control = FindControl(form, controlName);
            // A control that cannot be found, or a window that is hidden or disposed, counts as
            // not showing, so a required control fails and a control that must be hidden passes.
            if (control == null || form.IsDisposed || !form.Visible)
            {
                return false;
            }

            // A control is not showing if it, or any parent below the window, is hidden.
            for (var ancestor = control; ancestor != null && ancestor != form; ancestor = ancestor.Parent)
            {
                if (!ancestor.Visible)
                {
                    return false;
                }
            }

            try
            {
                // a control that has never been made reports sizes and
                // screen positions that are not real, so it is made first.
                if (!control.IsHandleCreated)
                {
                    control.CreateControl();
                }

                if (!form.IsHandleCreated || !control.IsHandleCreated)
                {
                    return false;
                }

                var windowScreen = form.RectangleToScreen(form.ClientRectangle);

                // every control between the control and its window cuts the
                // visible area down to the part of the screen it covers.
                for (var ancestor = control.Parent; ancestor != null && ancestor != form; ancestor = ancestor.Parent)
                {
                    windowScreen = Rectangle.Intersect(windowScreen, ancestor.RectangleToScreen(ancestor.ClientRectangle));
                }

                var controlScreen = control.RectangleToScreen(control.ClientRectangle);
                return EnoughOnScreen(windowScreen, controlScreen);
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private static Control FindControl(Control parent, string name)
        {
            return ScreenshotCaptureLayout.Find(parent, name);
        }
    }
}
