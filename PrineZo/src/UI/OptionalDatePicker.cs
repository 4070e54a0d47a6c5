using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Handles optional (checkbox-enabled) date pickers shown as mm/dd/yyyy:
/// - Checked: shows exact m/d/yyyy and the date can be changed.
/// - Clicking inside a blank (unchecked) field opens the month calendar like
///   clicking inside an enabled field, and picking a day enables the checkbox.
/// </summary>
public static class OptionalDatePicker
{
    /// <summary>
    /// The table holds its watchers weakly by picker, so a disposed and collected picker does not
    /// keep its watcher alive.
    /// </summary>
    private static readonly ConditionalWeakTable<DateTimePicker, Watcher> Watchers = new();

    /// <summary>
    /// Put a saved date, or none, into a picker. Without a date the picker is
    /// unchecked and shows blank.
    /// </summary>
    public static void Show(DateTimePicker picker, DateTime? date)
    {
        if (picker == null || picker.IsDisposed) return;

        Attach(picker);
        picker.Format = DateTimePickerFormat.Custom;

        if (date.HasValue)
        {
            var d = date.Value.Date;
            // The date is clamped into MinDate..MaxDate before being set, since a Value outside
            // that range would be refused by the control.
            if (d < picker.MinDate) d = picker.MinDate.Date;
            if (d > picker.MaxDate) d = picker.MaxDate.Date;
            picker.Value = d;
            picker.Checked = true;
            var stamp = d.ToString("M/d/yyyy", CultureInfo.CurrentCulture);
            // The stamp is wrapped in quotes with inner quotes doubled so the custom format shows
            // it as literal text rather than reading its letters as format codes.
            picker.CustomFormat = "'" + stamp.Replace("'", "''") + "'";
        }
        else
        {
            // An unchecked picker still needs a Value; a fixed date, clamped into range, is used
            // in its place.
            var neutral = new DateTime(2000, 1, 1);
            if (neutral < picker.MinDate) neutral = picker.MinDate.Date;
            if (neutral > picker.MaxDate) neutral = picker.MaxDate.Date;
            picker.Value = neutral;
            picker.Checked = false;
            picker.CustomFormat = " "; // blank; the calendar button stays usable
        }
    }

    /// <summary>
    /// Install blank/mm-dd/yyyy and click-to-open behavior. Idempotent.
    /// </summary>
    public static void Attach(DateTimePicker picker)
    {
        if (picker == null || picker.IsDisposed || !picker.ShowCheckBox) return;
        // A second call for the same picker finds the existing watcher and returns, so events are
        // never subscribed twice.
        if (Watchers.TryGetValue(picker, out _)) return;
        Watchers.Add(picker, new Watcher(picker));
    }

    private sealed class Watcher : NativeWindow
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int VK_F4 = 0x73;
        private const int DTM_SETSYSTEMTIME = 0x1002;
        private const string Blank = " ";

        private readonly DateTimePicker _picker;
        private bool _blankAtOpen;
        private DateTime _valueAtOpen;
        private bool _painting;

        public Watcher(DateTimePicker picker)
        {
            _picker = picker;
            _picker.Format = DateTimePickerFormat.Custom;

            _picker.HandleCreated += (_, _) =>
            {
                AssignHandle(_picker.Handle);
                Paint();
            };
            _picker.HandleDestroyed += (_, _) => ReleaseHandle();
            _picker.ValueChanged += (_, _) => Paint();
            _picker.DropDown += (_, _) => _valueAtOpen = _picker.Value;
            _picker.CloseUp += (_, _) =>
            {
                // When the calendar was opened from a blank field and closed on the same day it
                // started on, the box is cleared again, so dismissing without a new pick leaves
                // the field blank.
                if (_blankAtOpen && _picker.Checked && _picker.Value.Date == _valueAtOpen.Date)
                    _picker.Checked = false;
                _blankAtOpen = false;
                Paint();
            };

            if (_picker.IsHandleCreated)
                AssignHandle(_picker.Handle);
            Paint();
        }

        protected override void WndProc(ref Message m)
        {
            // Clicking into an unchecked picker opens the calendar instead of
            // checking the box; the box is checked once a day is chosen.
            if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONDBLCLK)
                && !_picker.Checked && _picker.Enabled)
            {
                _blankAtOpen = true;
                _valueAtOpen = _picker.Value;
                if (!_picker.Focused) _picker.Focus();
                // F4 is posted rather than sent so the calendar opens after this click has been
                // handled.
                PostMessage(_picker.Handle, WM_KEYDOWN, new IntPtr(VK_F4), IntPtr.Zero);
                return; // do not forward; the control must stay unchecked until a day is chosen
            }

            // F4 / opening the drop-down while still unchecked stays blank too
            if (m.Msg == WM_KEYDOWN && (int)m.WParam == VK_F4 && !_picker.Checked)
            {
                _blankAtOpen = true;
                _valueAtOpen = _picker.Value;
            }

            base.WndProc(ref m);

            // Repaint after the value is set through the control's message.
            if (m.Msg == DTM_SETSYSTEMTIME && _picker.IsHandleCreated
                && !_picker.IsDisposed)
                _picker.BeginInvoke(new Action(Paint));
        }

        private void Paint()
        {
            // The flag stops re-entry, since setting Format or CustomFormat can raise events that
            // call Paint again.
            if (_painting || _picker.IsDisposed) return;
            _painting = true;
            try
            {
                string fmt = Blank;
                if (_picker.Checked)
                {
                    // Pickers tagged "monthday" show month and day only.
                    var pattern = _picker.Tag as string == "monthday" ? "MMMM d" : "M/d/yyyy";
                    var stamp = _picker.Value.ToString(pattern, CultureInfo.CurrentCulture);
                    fmt = "'" + stamp.Replace("'", "''") + "'";
                }
                if (_picker.Format != DateTimePickerFormat.Custom)
                    _picker.Format = DateTimePickerFormat.Custom;
                // CustomFormat is set only when it differs, which avoids a redraw on every call.
                if (!string.Equals(_picker.CustomFormat, fmt, StringComparison.Ordinal))
                    _picker.CustomFormat = fmt;
            }
            finally
            {
                _painting = false;
            }
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
