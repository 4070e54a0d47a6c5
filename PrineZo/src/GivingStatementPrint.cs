/*
 * Offers a finished PDF either for printing or for saving, through the main window's three-button
 * prompt. Print goes through a preview and then a printer choice. Save PDF writes the bytes to a
 * file the user picks and then offers to open it, and any other answer does nothing. PrintPdf and
 * PreviewPdf pass their arguments straight to PdfSheetPrint.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    public static class GivingStatementPrint
    {
        public static void Offer(Form owner, byte[] pdfBytes, string title, string suggestedFileName, string prompt)
        {
            // No prompt is shown when there is no owner or the PDF is null or empty.
            if (owner == null || pdfBytes == null || pdfBytes.Length == 0) return;
            // The answer is matched case-insensitively against the button labels. Cancel or any
            // other answer falls through to the return below.
            string choice = PrineZoMain.Instance.PromptForResponse(
                title,
                string.IsNullOrWhiteSpace(prompt) ? "Print this PDF, or save it?" : prompt,
                "Print", false, string.Empty,
                "Save PDF", false,
                "Cancel", false);
            if (string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase))
            {
                SavePdf(owner, pdfBytes, suggestedFileName, title);
                return;
            }
            if (!string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase)) return;
            // The title is passed for both of the title arguments.
            PdfSheetPrint.PreviewThenChoosePrinter(owner, pdfBytes, title, title);
        }

        public static void PrintPdf(Form owner, byte[] pdfBytes, string title)
        {
            PdfSheetPrint.ChoosePrinterAndPrint(owner, pdfBytes, title);
        }

        public static void PreviewPdf(Form owner, byte[] pdfBytes, string title)
        {
            PdfSheetPrint.Preview(owner, pdfBytes, title, title);
        }

        private static void SavePdf(Form owner, byte[] pdfBytes, string suggestedFileName, string title)
        {
            using (SaveFileDialog save = new SaveFileDialog())
            {
                save.Title = title;
                save.Filter = "PDF files (*.pdf)|*.pdf";
                save.FileName = suggestedFileName;
                save.OverwritePrompt = true;
                // Cancelling the dialog writes nothing.
                if (OwnedDialog.ShowFileDialog(owner, save) != DialogResult.OK) return;
                try
                {
                    // A write failure is logged and reported, and it returns before the offer to
                    // open the file.
                    File.WriteAllBytes(save.FileName, pdfBytes);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to save giving PDF", ex);
                    PrineZoMain.Instance.PromptForResponse("Save PDF", "The PDF could not be written. Check the folder permissions and try again.", "Continue");
                    return;
                }
                string open = PrineZoMain.Instance.PromptForResponse("Save PDF", "PDF saved. Open it?", "Yes", false, string.Empty, "No");
                if (string.Equals(open, "Yes", StringComparison.OrdinalIgnoreCase))
                {
                    // UseShellExecute opens the saved file with whatever program the shell
                    // associates with PDFs.
                    Process.Start(new ProcessStartInfo(save.FileName) { UseShellExecute = true });
                }
            }
        }
    }
}
