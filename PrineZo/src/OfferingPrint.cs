/*
 * Takes a PDF held in memory and, after asking the user, either passes it to a
 * preview-then-choose-printer step or saves it to a file picked in a save dialog, then offers to
 * open the saved file. A missing owner or empty bytes end the call before any prompt. The prompt's
 * answer is matched case-insensitively against the button captions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    // A generated PDF, offered as Print or Save.
    // Print shows a preview first and then asks for a printer.
    public static class OfferingPrint
    {
        public static void Offer(Form owner, byte[] pdfBytes, string title, string suggestedFileName)
        {
            if (owner == null || pdfBytes == null || pdfBytes.Length == 0)
            {
                return;
            }

            string choice = PrineZoMain.Instance.PromptForResponse(
                title,
                "Print this offering sheet, or save the same PDF?",
                "Print", false, string.Empty,
                "Save PDF", false,
                "Cancel", false);

            // The prompt's returned text is compared with the captions passed above, so a caption
            // that changes there must also change here.
            if (string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase))
            {
                SavePdf(owner, pdfBytes, suggestedFileName);
                return;
            }
            // Any other answer, including Cancel, ends the call without doing anything.
            if (!string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            PdfSheetPrint.PreviewThenChoosePrinter(owner, pdfBytes, title, title);
        }

        private static void SavePdf(Form owner, byte[] pdfBytes, string suggestedFileName)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = "Save Offering PDF";
                dialog.Filter = "PDF files (*.pdf)|*.pdf";
                dialog.FileName = suggestedFileName;
                dialog.OverwritePrompt = true;
                // Cancelling the save dialog returns quietly. OverwritePrompt has the dialog
                // confirm before an existing file is replaced.
                if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    File.WriteAllBytes(dialog.FileName, pdfBytes);
                }
                catch (Exception ex)
                {
                    // After a failed write the error is logged and the user is told, and the open
                    // prompt is skipped.
                    SimpleFileLogger.LogError("Failed to save offering PDF", ex);
                    PrineZoMain.Instance.PromptForResponse("Save PDF",
                        "The PDF could not be written. Check the folder permissions and try again.",
                        "Continue", false, "", "", false, "", false);
                    return;
                }

                string open = PrineZoMain.Instance.PromptForResponse("Save PDF", "PDF saved. Open it?",
                    "Yes", false, string.Empty, "No", false, "", false);
                if (string.Equals(open, "Yes", StringComparison.OrdinalIgnoreCase))
                {
                    // UseShellExecute opens the saved file with the system's default handler for
                    // PDF files.
                    Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
                }
            }
        }
    }
}
