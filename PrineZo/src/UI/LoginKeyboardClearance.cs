using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Forms;

namespace PrineZo.UI
{
    // Keeps the login window's password field clear of the on-screen keyboard.
    public static class LoginKeyboardClearance
    {
        public const int Gap = 16;

        /// <summary>
        /// Keyed by form and removed again in Restore; a form that is never restored stays in the
        /// map.
        /// </summary>
        static readonly Dictionary<Form, Point> RestingLocation = new Dictionary<Form, Point>();

        // The window's Y for the area above a keyboard of keyboardHeight.
        //
        // The field's two edges are offsets below the window's top rather than
        // screen coordinates.
        public static int Top(
            Rectangle workingArea,
            int windowHeight,
            int keyboardHeight,
            int fieldTopFromWindowTop,
            int fieldBottomFromWindowTop)
        {
            if (workingArea.Height <= 0 || windowHeight <= 0)
                return workingArea.Top;

            int keyboard = Math.Max(0, keyboardHeight);
            int bottom = workingArea.Bottom - keyboard - Gap;
            int clearance = bottom - workingArea.Top;

            int top = windowHeight < clearance
                ? workingArea.Top + (clearance - windowHeight) / 2
                : workingArea.Top;

            // Pull the window up until the field clears the keyboard, but never
            // so far that the field's top leaves the working area.
            if (fieldBottomFromWindowTop > 0 && top + fieldBottomFromWindowTop > bottom)
                top -= (top + fieldBottomFromWindowTop) - bottom;

            // This runs last, so keeping the field's top on screen wins over clearing the
            // keyboard; the window itself may start above the working area.
            if (fieldTopFromWindowTop > 0 && top + fieldTopFromWindowTop < workingArea.Top)
                top = workingArea.Top - fieldTopFromWindowTop;

            return top;
        }

        public static bool FieldClearsKeyboard(int windowTop, int fieldBottomFromWindowTop, int keyboardTop)
        {
            return windowTop + fieldBottomFromWindowTop + Gap <= keyboardTop;
        }

        // Moves a visible login window so its password field sits above the
        // keyboard, remembering where the window was first.
        public static void PlaceAboveKeyboard(Form form, int keyboardHeight)
        {
            // Acts only on a visible FormLogin with a control named TextBoxPassword, searched
            // recursively. The first call keeps the resting location, so repeated calls still
            // restore to where the window started.
            if (!(form is FormLogin login) || !login.Visible || login.IsDisposed)
                return;
            if (!(login.Controls.Find("TextBoxPassword", true).FirstOrDefault() is Control password))
                return;

            if (!RestingLocation.ContainsKey(login))
                RestingLocation[login] = login.Location;

            // Field edges are measured from the window's outer top, which includes the title bar,
            // to match the offsets Top expects.
            int fieldTop = password.PointToScreen(Point.Empty).Y - login.Location.Y;
            int fieldBottom = password.PointToScreen(new Point(0, password.Height)).Y - login.Location.Y;

            Rectangle area = Screen.FromControl(login).WorkingArea;
            int top = Top(area, login.Height, keyboardHeight, fieldTop, fieldBottom);
            if (login.Location.Y != top)
                login.Location = new Point(login.Location.X, top);
        }

        /// <summary>
        /// Does nothing when nothing was saved; the saved entry is dropped even for a disposed
        /// form.
        /// </summary>
        public static void Restore(Form form)
        {
            if (form == null || !RestingLocation.TryGetValue(form, out Point resting))
                return;
            RestingLocation.Remove(form);
            if (!form.IsDisposed && form.Location != resting)
                form.Location = resting;
        }
    }
}
