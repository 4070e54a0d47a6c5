namespace System.Windows.Forms;

/// <summary>net48 lacks HighDpiMode (a .NET Core Windows Forms enum).</summary>
internal enum HighDpiMode
{
    DpiUnaware,
    SystemAware,
    PerMonitor,
    PerMonitorV2,
    DpiUnawareGdiScaled,
}

/// <summary>net48 lacks Application.SetHighDpiMode; there the DPI mode comes from the manifest, so nothing is set.</summary>
internal static class ApplicationSetHighDpiMode
{
    extension(Application)
    {
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
}
