/*
 * Applies process-wide Windows Forms settings (visual styles, GDI+ text rendering, system-aware
 * DPI) before the first window is created.
 */
namespace SymeVo;

/// <summary>Standard Windows Forms application startup settings.</summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        System.Windows.Forms.Application.SetHighDpiMode(System.Windows.Forms.HighDpiMode.SystemAware);
    }
}
