/*
 * Applies process-wide WinForms visual styles, GDI text rendering and system-aware DPI settings;
 * these must run before any window is created.
 */
namespace PrineZo;

static class ApplicationConfiguration
{
	public static void Initialize()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.SetHighDpiMode(HighDpiMode.SystemAware);
	}
}
