using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Starts the outside PDF viewer for the manual (jumping to a section where the viewer takes
    /// an Adobe-style "#page=" open parameter), and keeps the program's windows out of its way.
    /// </summary>
    internal static class UserManualViewer
    {
        private static readonly List<Form> Lowered = new List<Form>();

        // The shell's open command for .pdf files, e.g. "C:\...\Acrobat.exe" /u "%1"; null if none.
        public static string QueryOpenCommand()
        {
            try
            {
                using var ext = Registry.ClassesRoot.OpenSubKey(".pdf");
                var progId = ext?.GetValue(null) as string;
                if (string.IsNullOrEmpty(progId)) return null;
                using var cmd = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command");
                return cmd?.GetValue(null) as string;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ProcessStartInfo Create(string path, UserManualSectionView? view, string openCommand)
        {
            if (!view.HasValue || string.IsNullOrWhiteSpace(openCommand))
                return new ProcessStartInfo(path) { UseShellExecute = true };

            var exe = ExecutableOf(openCommand);
            if (exe == null) return new ProcessStartInfo(path) { UseShellExecute = true };
            var v = view.Value;
            var jump = string.Format(CultureInfo.InvariantCulture, "page={0}&view=FitH,{1:0}", v.PageNumber, v.Top);
            return new ProcessStartInfo(exe, "/A \"" + jump + "\" \"" + path + "\"") { UseShellExecute = false };
        }

        private static string ExecutableOf(string command)
        {
            command = command.Trim();
            if (command.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = command.IndexOf('"', 1);
                return end > 1 ? command.Substring(1, end - 1) : null;
            }
            var exeEnd = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exeEnd > 0 ? command.Substring(0, exeEnd + 4) : null;
        }

        [DllImport("user32.dll")]
        private static extern bool AllowSetForegroundWindow(int processId);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private const int AnyProcess = -1;

        public static void AllowViewerForeground()
        {
            try { AllowSetForegroundWindow(AnyProcess); }
            catch (Exception) { }
        }

        // Topmost program windows would cover the viewer: they drop their TopMost until restored.
        public static void LowerPrineZoWindows()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.IsDisposed || !form.TopMost) continue;
                form.TopMost = false;
                Lowered.Add(form);
            }
        }

        public static void RestorePrineZoWindows()
        {
            foreach (var form in Lowered)
                if (!form.IsDisposed) form.TopMost = true;
            Lowered.Clear();
        }

        public static void BringToFront(string pdfPath, Process process)
        {
            try
            {
                if (process == null) return;
                process.WaitForInputIdle(3000);
                process.Refresh();
                if (process.MainWindowHandle != IntPtr.Zero) SetForegroundWindow(process.MainWindowHandle);
            }
            catch (Exception)
            {
                // The viewer may be a shell handoff that exits at once; nothing to bring forward.
            }
        }
    }
}
