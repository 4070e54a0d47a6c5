/*
 * Opens the manual from help handlers. Choose picks the PDF and heading, PdfOutlineLocator looks
 * that heading up in the PDF outline, and FormPdfViewer shows the file; a missing file gets a
 * prompt instead. TryOpenExternal launches an outside viewer, first with the section view and then
 * plainly through the shell, and TryStart lowers the app's windows before each launch and restores
 * them on failure.
 */
using System.Diagnostics;

namespace PrineZo.HelpForms
{
    public static class UserManualPdf
    {
        public const string FileName = "LorleVel-User-Manual.pdf";

        public const string LicensesFileName = "LorleVel-Third-Party-Software-Licenses.pdf";

        /// <summary>
        /// The path the no-section open would use for the current culture; the file may not exist.
        /// </summary>
        public static string FullPath => UserManualLanguage.Choose(null).Path;

        public static string LicensesFullPath => ResourcePath(LicensesFileName);

        private static string ResourcePath(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", fileName);
        }

        public static void Open(object sender, EventArgs e)
        {
            OpenSection(null);
        }

        public static void OpenSection(string sectionTitle)
        {
            ManualOpen target = UserManualLanguage.Choose(sectionTitle);
            // A fallback is only traced; the English manual still opens.
            if (target.FellBackToEnglish)
                Trace.WriteLine("warning: " + UserManualLanguage.CurrentCode
                    + ": localized manual is missing; using the English manual");

            string path = target.Path;
            // Choose names an expected English path even when no PDF was found, so existence is
            // checked here.
            if (!File.Exists(path))
            {
                Prompt("User Manual", "The user manual PDF was not found.");
                return;
            }

            UserManualSectionView? view = null;
            if (!string.IsNullOrWhiteSpace(target.OutlineTitle))
            {
                // Malformed or unreadable PDFs leave view null, so the viewer opens at the start
                // rather than failing.
                try
                {
                    view = PdfOutlineLocator.Find(path, target.OutlineTitle);
                }
                catch (InvalidDataException)
                {
                    view = null;
                }
                catch (IOException)
                {
                    view = null;
                }
            }

            FormPdfViewer.Show(TryOwner(), path, "User Manual", view, true);
        }

        /// <summary>
        /// The shell fallback runs only when a section view was requested. Without one, a single
        /// failed start returns false.
        /// </summary>
        internal static bool TryOpenExternal(string path, UserManualSectionView? view)
        {
            ProcessStartInfo start = UserManualViewer.Create(path, view,
                view.HasValue ? UserManualViewer.QueryOpenCommand() : null);
            if (TryStart(start, path)) return true;

            if (view.HasValue)
            {
                var generic = new ProcessStartInfo(path) { UseShellExecute = true };
                if (TryStart(generic, path)) return true;
            }
            return false;
        }

        public static UserManualSectionView? FindSection(string pdfPath, string sectionTitle)
        {
            return PdfOutlineLocator.Find(pdfPath, sectionTitle);
        }

        public static void OpenLicenses(object sender, EventArgs e)
        {
            FormLicenses.Show(TryOwner());
        }

        private static void Prompt(string title, string message)
        {
            FormPromptResponse.Show(title, message, "OK", false, string.Empty, string.Empty,
                true, string.Empty, false, TryOwner(), false, false, "", "", "", "", false, false);
        }

        /// <summary>
        /// Gives the active form as dialog owner, or null so the dialog opens unowned.
        /// </summary>
        private static System.Windows.Forms.Form TryOwner()
        {
            try
            {
                var active = System.Windows.Forms.Form.ActiveForm;
                if (active != null && !active.IsDisposed) return active;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// The caught launch failures restore the lowered windows and return false. Disposing the
        /// Process object releases its handle but leaves the viewer running.
        /// </summary>
        private static bool TryStart(ProcessStartInfo start, string pdfPath)
        {
            try
            {
                UserManualViewer.AllowViewerForeground();
                UserManualViewer.LowerPrineZoWindows();
                using var process = Process.Start(start);
                UserManualViewer.BringToFront(pdfPath, process);
                return true;
            }
            catch (InvalidOperationException)
            {
                UserManualViewer.RestorePrineZoWindows();
                return false;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                UserManualViewer.RestorePrineZoWindows();
                return false;
            }
            catch (PlatformNotSupportedException)
            {
                UserManualViewer.RestorePrineZoWindows();
                return false;
            }
            catch (FileNotFoundException)
            {
                UserManualViewer.RestorePrineZoWindows();
                return false;
            }
        }
    }
}
