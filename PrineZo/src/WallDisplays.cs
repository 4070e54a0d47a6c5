using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Reads the active monitor connections through Windows's own display configuration
    /// API, so each display can be shown with the monitor's own name and its port, and
    /// chosen by a stable id (the monitor's device path when Windows reports one). The
    /// list is sorted by GDI display number.
    /// </summary>
    public static class WallDisplays
    {
        /// <summary>
        /// Win32 QDC_ONLY_ACTIVE_PATHS: only paths that currently drive a display are listed.
        /// </summary>
        private const uint ActivePaths = 2;
        private const int ErrorSuccess = 0;

        /// <summary>
        /// These layouts must match the native DISPLAYCONFIG records field for field, because the
        /// API reads and writes them by offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct Luid
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct DisplayConfigHeader
        {
            /// <summary>
            /// 1 asks for the source's GDI name and 2 for the target's names. Size must be the full
            /// marshaled size of the request that holds this header, or the call fails.
            /// </summary>
            public uint Type;
            public uint Size;
            public Luid AdapterId;
            public uint Id;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct DisplayConfigPath
        {
            public DisplayConfigSource Source;
            public DisplayConfigTarget Target;
            public uint Flags;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct DisplayConfigSource
        {
            public Luid AdapterId;
            public uint Id;
            public uint ModeInfoIdx;
            public uint StatusFlags;
        }

        // Only the leading fields are declared; the native mode record is 64 bytes, so
        // the array stride must be the full size or mode i+1 lands inside mode i.
        [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 64)]
        private struct DisplayConfigMode
        {
            public uint InfoType;
            public uint Id;
            public Luid AdapterId;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct Rational
        {
            public uint Numerator;
            public uint Denominator;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct DisplayConfigTarget
        {
            public Luid AdapterId;
            public uint Id;
            public uint ModeInfoIdx;
            public uint OutputTechnology;
            public uint Rotation;
            public uint Scaling;
            public Rational RefreshRate;
            public uint ScanLineOrdering;
            /// <summary>
            /// A 4-byte BOOL, so it is declared as int rather than bool.
            /// </summary>
            public int TargetAvailable;
            public uint StatusFlags;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        private struct DisplayConfigSourceName
        {
            public DisplayConfigHeader Header;
            /// <summary>
            /// CCHDEVICENAME is 32 characters, for names such as "\\.\DISPLAY2".
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string GdiDeviceName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        private struct DisplayConfigTargetName
        {
            public DisplayConfigHeader Header;
            public uint Flags;
            public uint OutputTechnology;
            public ushort EdidManufactureId;
            public ushort EdidProductCodeId;
            public uint ConnectorInstance;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string FriendlyName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DevicePath;
        }

        [DllImport("user32.dll")]
        private static extern int GetDisplayConfigBufferSizes(uint flags, out uint pathCount, out uint modeCount);

        [DllImport("user32.dll")]
        private static extern int QueryDisplayConfig(uint flags, ref uint pathCount,
            [Out] DisplayConfigPath[] paths, ref uint modeCount, [Out] DisplayConfigMode[] modes, IntPtr topology);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigSourceName request);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigTargetName request);

        private sealed class Connector
        {
            public string FriendlyName { get; init; } = "";
            public string DevicePath { get; init; } = "";
            public string Port { get; init; } = "";
        }

        private sealed class TargetName
        {
            public string FriendlyName { get; init; } = "";
            public string DevicePath { get; init; } = "";
            public uint OutputTechnology { get; init; }
            public uint ConnectorInstance { get; init; }
        }

        /// <summary>What the PC has plugged in now, internal panel included, GDI number order.</summary>
        public static List<WallDisplay> Connected()
        {
            Screen[] screens = Screen.AllScreens ?? Array.Empty<Screen>();
            Dictionary<string, Connector> connectors = ReadConnectors();
            List<WallDisplay> displays = new List<WallDisplay>();
            foreach (Screen screen in screens)
            {
                if (screen == null)
                {
                    continue;
                }

                string gdiName = screen.DeviceName ?? "";
                // With no connector for this GDI name, connector stays null and the fields below
                // fall back to empty strings.
                connectors.TryGetValue(gdiName, out Connector connector);
                string devicePath = connector?.DevicePath ?? "";
                // The id prefers the device path, which stays the same when GDI numbers move
                // around. The gdi: form matches again only while Windows gives that same GDI name.
                displays.Add(new WallDisplay
                {
                    Id = devicePath.Length > 0 ? "path:" + devicePath : "gdi:" + gdiName,
                    Number = DisplayNumber(gdiName),
                    FriendlyName = connector?.FriendlyName ?? "",
                    Resolution = screen.Bounds.Width + "×" + screen.Bounds.Height,
                    Primary = screen.Primary,
                    Port = connector?.Port ?? "",
                    Screen = screen
                });
            }

            // Displays whose name ends in no digits have Number 0 and sort first. List.Sort is not
            // stable, so equal numbers can come out in any order.
            displays.Sort((left, right) => left.Number.CompareTo(right.Number));
            return displays;
        }

        /// <summary>
        /// The wall display for the PowerPoint window: the one the operator chose by its id,
        /// or without a choice the first non-primary one. Null when the chosen one is not
        /// connected.
        /// </summary>
        public static Screen ScreenFor(string savedId)
        {
            List<WallDisplay> displays = Connected();
            if (!string.IsNullOrWhiteSpace(savedId))
            {
                // Only the chosen display is a match; no other screen is used in its place.
                foreach (WallDisplay display in displays)
                {
                    if (string.Equals(display.Id, savedId, StringComparison.OrdinalIgnoreCase) && display.Screen != null)
                    {
                        return display.Screen;
                    }
                }

                // A saved choice that is not connected gives null. Callers must handle null rather
                // than receive a different screen.
                return null;
            }

            foreach (WallDisplay display in displays)
            {
                if (!display.Primary && display.Screen != null)
                {
                    return display.Screen;
                }
            }

            // This is reached when every display is primary, as on a one-monitor PC. That display
            // is returned; with no displays at all, Screen.PrimaryScreen is returned.
            return displays.Count > 0 ? displays[0].Screen : Screen.PrimaryScreen;
        }

        /// <summary>True while the chosen display is actually plugged in.</summary>
        public static bool IsConnected(string savedId)
        {
            // A blank id counts as not connected, even though ScreenFor still picks a screen for
            // it.
            if (string.IsNullOrWhiteSpace(savedId))
            {
                return false;
            }

            foreach (WallDisplay display in Connected())
            {
                if (string.Equals(display.Id, savedId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>"\\.\DISPLAY2" becomes 2; 0 when the name ends in no number.</summary>
        private static int DisplayNumber(string gdiName)
        {
            int value = 0;
            int power = 1;
            // Digits are read from the right. For "\\.\DISPLAY12", '2' gives 2, then '1' times 10
            // gives 12.
            for (int i = gdiName.Length - 1; i >= 0 && char.IsDigit(gdiName[i]); i--)
            {
                value += (gdiName[i] - '0') * power;
                power *= 10;
            }

            // Arithmetic here is unchecked, so a long digit run can wrap; a negative result is
            // reported as 0.
            return value > 0 ? value : 0;
        }

        /// <summary>
        /// The active displays with the plug's own names. Gives up (empty) rather than
        /// inventing a name when the query ever fails.
        /// </summary>
        private static Dictionary<string, Connector> ReadConnectors()
        {
            Dictionary<string, Connector> connectors = new Dictionary<string, Connector>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // The sizes are upper bounds for the arrays. With no active path there is nothing
                // to name, so the map stays empty.
                if (GetDisplayConfigBufferSizes(ActivePaths, out uint pathCount, out uint modeCount) != ErrorSuccess || pathCount == 0)
                {
                    return connectors;
                }

                DisplayConfigPath[] paths = new DisplayConfigPath[pathCount];
                DisplayConfigMode[] modes = new DisplayConfigMode[modeCount];
                // Both counts are rewritten to what was actually filled. If the layout changes
                // between the two calls, this call can fail, and the map is then left empty.
                if (QueryDisplayConfig(ActivePaths, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != ErrorSuccess)
                {
                    return connectors;
                }

                // This bound is the updated pathCount, not paths.Length, so unfilled slots are
                // never read.
                for (int i = 0; i < pathCount; i++)
                {
                    string gdiName = SourceGdiName(paths[i].Source);
                    // Cloned monitors share one source and therefore one GDI name. The first path
                    // keeps the entry, and sources with no name are skipped.
                    if (gdiName.Length == 0 || connectors.ContainsKey(gdiName))
                    {
                        continue;
                    }

                    TargetName names = TargetDetails(paths[i].Target);
                    connectors[gdiName] = new Connector
                    {
                        FriendlyName = (names.FriendlyName ?? "").Trim(),
                        DevicePath = (names.DevicePath ?? "").Trim(),
                        Port = PortName(names.OutputTechnology, names.ConnectorInstance)
                    };
                }
            }
            catch (Exception ex)
            {
                // Entries added before the exception stay in the map, so the result can be
                // partial.
                SimpleFileLogger.LogError("Could not read display connector names", ex);
            }

            return connectors;
        }

        private static string SourceGdiName(DisplayConfigSource source)
        {
            DisplayConfigSourceName request = new DisplayConfigSourceName
            {
                Header = new DisplayConfigHeader
                {
                    Type = 1,
                    Size = (uint)Marshal.SizeOf<DisplayConfigSourceName>(),
                    AdapterId = source.AdapterId,
                    Id = source.Id
                }
            };
            // An empty name on failure makes ReadConnectors skip the path.
            return DisplayConfigGetDeviceInfo(ref request) == ErrorSuccess ? (request.GdiDeviceName ?? "").Trim() : "";
        }

        private static TargetName TargetDetails(DisplayConfigTarget target)
        {
            DisplayConfigTargetName request = new DisplayConfigTargetName
            {
                Header = new DisplayConfigHeader
                {
                    Type = 2,
                    Size = (uint)Marshal.SizeOf<DisplayConfigTargetName>(),
                    AdapterId = target.AdapterId,
                    Id = target.Id
                }
            };
            return DisplayConfigGetDeviceInfo(ref request) == ErrorSuccess
                ? new TargetName
                {
                    FriendlyName = request.FriendlyName,
                    DevicePath = request.DevicePath,
                    OutputTechnology = request.OutputTechnology,
                    ConnectorInstance = request.ConnectorInstance
                }
                : new TargetName();
        }

        /// <summary>The plug's own word: DisplayPort, HDMI, DVI, VGA, Internal.</summary>
        private static string PortName(uint technology, uint instance)
        {
            // The values follow DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY: 6 is LVDS, 10 and 11 are
            // external and embedded DisplayPort, and 12 and 13 are external and embedded UDI. Any
            // other value gives no port.
            string port = technology switch
            {
                0 => "VGA",
                1 => "S-Video",
                2 => "Composite",
                3 => "Component",
                4 => "DVI",
                5 => "HDMI",
                6 or 0x80000000u => "Internal",
                8 => "D-JPN",
                9 => "SDI",
                10 or 11 => "DisplayPort",
                12 or 13 => "UDI",
                14 => "SDTV",
                15 => "Miracast",
                16 => "Indirect",
                17 => "Virtual",
                _ => ""
            };
            // Instance 0 adds no number. For example, technology 5 with instance 2 gives "HDMI 2",
            // and an unknown technology stays empty whatever the instance.
            return port.Length == 0 || instance == 0 ? port : port + " " + instance;
        }
    }

    /// <summary>
    /// Printing through Windows's own printer list and print dialog, and the port read
    /// the way Windows reports it. Word's ActivePrinter takes the printer and its port
    /// together ("{printer} on {port}"); a printer with no known port is handed over by
    /// its name alone, never with a guessed port.
    /// </summary>
    public static class WindowsPrinterChoice
    {
        /// <summary>
        /// With CharSet.Auto on Windows, these calls bind to the Unicode (W) entry points.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        /// <summary>
        /// The printer, its copies and collation, chosen on Windows's own print dialog.
        /// False when the dialog is cancelled, prints to a file, or names no printer.
        /// </summary>
        public static bool TryChoose(Form owner, out Choice choice)
        {
            // On every false return, choice stays default, so PrinterName is null and Copies is 0.
            choice = default;
            using PrintDialog dialog = new PrintDialog();
            // The dialog writes the choice into this same instance, so it is read back after the
            // dialog closes.
            PrinterSettings settings = new PrinterSettings();
            dialog.UseEXDialog = true;
            dialog.AllowPrintToFile = false;
            dialog.PrintToFile = false;
            settings.PrintToFile = false;
            dialog.PrinterSettings = settings;
            if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK)
            {
                return false;
            }

            // Print-to-file is switched off above but checked again here, since a file is never a
            // printer to hand on.
            if (dialog.PrintToFile || settings.PrintToFile)
            {
                return false;
            }

            string printerName = settings.PrinterName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(printerName))
            {
                return false;
            }

            choice = new Choice(printerName, settings.Copies, settings.Collate);
            return true;
        }

        /// <summary>
        /// Word's ActivePrinter: "{printer} on {port}". With no port the name goes through
        /// unchanged.
        /// </summary>
        public static string WordActivePrinter(string printerName, string port)
        {
            string name = (printerName ?? string.Empty).Trim();
            string portName = (port ?? string.Empty).Trim();
            // For example, "Office" with "USB001" gives "Office on USB001"; a blank port or name
            // returns the trimmed name alone.
            return name.Length == 0 || portName.Length == 0 ? name : name + " on " + portName;
        }

        /// <summary>
        /// Whether Word's ActivePrinter value says this printer is already the selected one:
        /// an exact match, or the printer name followed by " on ".
        /// </summary>
        public static bool WordSelected(string activePrinter, string printerName)
        {
            string current = (activePrinter ?? string.Empty).Trim();
            string name = (printerName ?? string.Empty).Trim();
            if (current.Length == 0 || name.Length == 0)
            {
                return false;
            }

            // The " on " suffix stops "Office" from matching "Office 2 on USB001". The match
            // ignores case.
            return current.Equals(name, StringComparison.OrdinalIgnoreCase)
                || current.StartsWith(name + " on ", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The port the printer is attached to, from GetPrinter level 5
        /// (PRINTER_INFO_5.pPortName). Empty when Windows cannot report one.
        /// </summary>
        public static string PortOf(string printerName)
        {
            if (string.IsNullOrWhiteSpace(printerName))
            {
                return string.Empty;
            }

            try
            {
                return ReadPort(printerName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the port for printer " + printerName, ex);
                return string.Empty;
            }
        }

        private static string ReadPort(string printerName)
        {
            // No handle was opened on failure, so the return comes before the try whose finally
            // closes it.
            if (!OpenPrinter(printerName, out IntPtr handle, IntPtr.Zero))
            {
                return string.Empty;
            }

            try
            {
                // This first call gets no buffer and only reports the size needed, so its false
                // result is expected and ignored.
                GetPrinter(handle, 5, IntPtr.Zero, 0, out int byteCount);
                if (byteCount <= 0)
                {
                    return string.Empty;
                }

                IntPtr buffer = Marshal.AllocHGlobal(byteCount);
                try
                {
                    if (!GetPrinter(handle, 5, buffer, byteCount, out _))
                    {
                        return string.Empty;
                    }

                    PrinterInfo5 info = Marshal.PtrToStructure<PrinterInfo5>(buffer);
                    // PortName points into the buffer, so the string is copied here, before the
                    // buffer is freed.
                    return Marshal.PtrToStringAuto(info.PortName) ?? string.Empty;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            finally
            {
                ClosePrinter(handle);
            }
        }

        /// <summary>
        /// Matches PRINTER_INFO_5 field order; only PortName is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PrinterInfo5
        {
            public IntPtr PrinterName;
            public IntPtr PortName;
            public uint Attributes;
            public uint DeviceNotSelectedTimeout;
            public uint TransmissionRetryTimeout;
        }

        public readonly struct Choice
        {
            public Choice(string printerName, int copies, bool collate)
            {
                PrinterName = printerName ?? string.Empty;
                // Copies below 1 become 1.
                Copies = copies < 1 ? 1 : copies;
                Collate = collate;
            }

            public string PrinterName { get; }
            public int Copies { get; }
            public bool Collate { get; }
        }
    }

    /// <summary>
    /// The header-fit rule for grids: one text line of the header font, measured with
    /// TextRenderer's own GDI metrics, plus the header's padding plus 8 pixels of
    /// whitespace.
    /// </summary>
    public static class GridHeaderFit
    {
        public static int Needed(Font font, Padding padding)
        {
            // "Ag" covers both ascender and descender height. The unlimited size and SingleLine
            // keep it to one line, and NoPadding leaves out TextRenderer's side padding.
            int line = TextRenderer.MeasureText("Ag", font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Height;
            // For example, a 21-pixel line with padding 4 at the top and 4 at the bottom gives 21
            // + 8 + 8 = 37.
            return line + padding.Vertical + 8;
        }

        public static bool Fits(int headerHeight, int needed)
        {
            return headerHeight >= needed;
        }
    }
}
