using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using PdfiumViewer;

namespace PrineZo
{
    /// <summary>
    /// Prints a finished PDF (a report, the bulletin, the run sheet): a print preview, the Windows
    /// printer choice, or the preview followed by the printer choice. Two-sided printing is
    /// preselected when the caller asks for it and the printer can do it.
    /// </summary>
    public static class PdfSheetPrint
    {
        /// <summary>Asks for a printer and prints; false when there is nothing to print or the choice was cancelled.</summary>
        public static bool ChoosePrinterAndPrint(IWin32Window owner, byte[] pdf, string title, Duplex duplex = Duplex.Default)
        {
            if (pdf == null || pdf.Length == 0) return false;
            using var stream = new MemoryStream(pdf);
            using PdfDocument document = PdfDocument.Load(stream);
            using PrintDocument print = document.CreatePrintDocument();
            print.DocumentName = string.IsNullOrWhiteSpace(title) ? "LorleVel" : title.Trim();
            using var dialog = new PrintDialog
            {
                Document = print,
                UseEXDialog = true,
                AllowPrintToFile = false,
                AllowSelection = false,
                AllowSomePages = document.PageCount > 1
            };
            dialog.PrinterSettings.MinimumPage = 1;
            dialog.PrinterSettings.MaximumPage = Math.Max(1, document.PageCount);
            dialog.PrinterSettings.FromPage = 1;
            dialog.PrinterSettings.ToPage = Math.Max(1, document.PageCount);
            Preselect(print, duplex);
            if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK) return false;
            print.Print();
            return true;
        }

        /// <summary>Shows the pages in a print preview window; printing from it prints them.</summary>
        public static void Preview(IWin32Window owner, byte[] pdf, string documentName, string title, Duplex duplex = Duplex.Default)
        {
            if (pdf == null || pdf.Length == 0) return;
            using var stream = new MemoryStream(pdf);
            using PdfDocument document = PdfDocument.Load(stream);
            using PrintDocument print = document.CreatePrintDocument();
            print.DocumentName = string.IsNullOrWhiteSpace(documentName) ? "LorleVel" : documentName.Trim();
            Preselect(print, duplex);
            using var preview = new PrintPreviewDialog
            {
                Document = print,
                Text = string.IsNullOrWhiteSpace(title) ? print.DocumentName : title.Trim(),
                Width = 900,
                Height = 1000,
                StartPosition = FormStartPosition.CenterParent,
                ShowIcon = false
            };
            OwnedDialog.ShowDialogInFront(owner, preview);
        }

        /// <summary>The preview first; when it closes, the printer choice.</summary>
        public static void PreviewThenChoosePrinter(IWin32Window owner, byte[] pdf, string documentName, string title)
        {
            if (pdf == null || pdf.Length == 0) return;
            Preview(owner, pdf, documentName, title);
            ChoosePrinterAndPrint(owner, pdf, documentName);
        }

        static void Preselect(PrintDocument print, Duplex duplex)
        {
            if (duplex == Duplex.Default) return;
            try
            {
                if (print.PrinterSettings.CanDuplex) print.PrinterSettings.Duplex = duplex;
            }
            catch (Exception ex)
            {
                // The printer's own setting stands; only the preselection failed.
                SimpleFileLogger.LogWarning("Two-sided printing was not selected.", ex);
            }
        }
    }
}
