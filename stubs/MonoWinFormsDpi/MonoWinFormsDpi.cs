// Stand-in: the per-monitor DPI members that .NET Framework 4.7 added to Windows Forms and that
// Mono's Windows Forms does not have. Mono draws every window at one fixed DPI and never changes it,
// so no DPI-change event is ever raised and every control reports that DPI.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public delegate void DpiChangedEventHandler(object sender, DpiChangedEventArgs e);

    public sealed class DpiChangedEventArgs : CancelEventArgs
    {
        internal DpiChangedEventArgs(int deviceDpiOld, int deviceDpiNew, Rectangle suggestedRectangle)
        {
            DeviceDpiOld = deviceDpiOld;
            DeviceDpiNew = deviceDpiNew;
            SuggestedRectangle = suggestedRectangle;
        }

        public int DeviceDpiOld { get; }
        public int DeviceDpiNew { get; }
        public Rectangle SuggestedRectangle { get; }
    }

    /// <summary>Static forms of the missing instance members; the control is the first argument.</summary>
    public static class MonoDpi
    {
        const int FixedDpi = 96;

        public static int get_DeviceDpi(Control control) => FixedDpi;

        public static int LogicalToDeviceUnits(Control control, int value) => value;

        public static Size LogicalToDeviceUnits(Control control, Size value) => value;

        public static void add_DpiChanged(Form form, DpiChangedEventHandler handler) { }

        public static void remove_DpiChanged(Form form, DpiChangedEventHandler handler) { }

        public static void OnDpiChanged(Form form, DpiChangedEventArgs e) { }
    }
}
