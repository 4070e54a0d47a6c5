using System;
using System.Diagnostics;
using System.IO;

namespace PrineZo
{
	/// <summary>
	/// Opens Windows' own touch-screen setup— calibration and pen/touch behavior— so the
	/// operator can correct a touch panel.
	/// </summary>
	/// <remarks>
	/// Tried in this order, stopping at the first that launches:
	///   %SystemRoot%\System32\MultiDigiMon.exe -touch
	///   %SystemRoot%\System32\control.exe /name Microsoft.TabletPCSettings
	///   %SystemRoot%\System32\tabletpc.cpl
	/// </remarks>
	public static class WallCalendarTouchSetup
	{
		/// <summary>
		/// Shown when none of the touch setup tools could be opened on this PC.
		/// </summary>
		public const string UnavailableMessage =
			"No touch screen is available to set up. Plug in the USB touch screen and try again.";

		/// <summary>
		/// Returns null once one of the tools has been launched, and
		/// <see cref="UnavailableMessage"/> when none could be. <paramref name="fileExists"/>
		/// answers what is on the machine and <paramref name="start"/> whether the process
		/// actually started; null uses the real file system and process launch.
		/// </summary>
		public static string Open(Func<string, bool> fileExists = null, Func<string, string, bool> start = null)
		{
			// The parameters let the existing-file check and the process launch be substituted;
			// null falls back to the real file system and process start.
			Func<string, bool> exists = fileExists ?? File.Exists;
			Func<string, string, bool> launch = start ?? StartProcess;
			string systemDirectory = Environment.SystemDirectory;
			string multiDigiMon = Path.Combine(systemDirectory, "MultiDigiMon.exe");
			if (exists(multiDigiMon))
			{
				// A tool that exists but fails to start does not end the search; the next one is
				// tried.
				if (launch(multiDigiMon, "-touch")) return null;
			}

			string controlExe = Path.Combine(systemDirectory, "control.exe");
			if (exists(controlExe))
			{
				if (launch(controlExe, "/name Microsoft.TabletPCSettings")) return null;
			}

			string tabletPcCpl = Path.Combine(systemDirectory, "tabletpc.cpl");
			if (exists(tabletPcCpl))
			{
				if (launch(tabletPcCpl, "")) return null;
			}

			return UnavailableMessage;
		}

		/// <summary>
		/// Never throws: a launch that fails is logged and answered with false.
		/// </summary>
		private static bool StartProcess(string fileName, string arguments)
		{
			try
			{
				// UseShellExecute lets the .cpl file be opened through its shell association,
				// which it needs because it is not an executable.
				Process.Start(new ProcessStartInfo
				{
					FileName = fileName,
					Arguments = arguments ?? "",
					UseShellExecute = true
				});
				return true;
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Could not open Windows touch setup", ex); return false;
			}
		}
	}
}
