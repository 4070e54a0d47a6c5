/*
 * Offers a finished PDF to the user as a print-or-save choice. Offer asks which to do and matches
 * the answer against the button captions, ignoring case. Print goes to PdfSheetPrint, and Save PDF
 * goes to SavePdf. SavePdf writes the bytes to a file the user picks, reports any failure, and
 * then offers to open the saved file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    public static class SundaySchoolPrint
    {
        public static void Offer(Form owner, byte[] pdfBytes, string title, string suggestedFileName)
        {
            // A missing owner or empty bytes returns without any prompt.
            if (owner == null || pdfBytes == null || pdfBytes.Length == 0)
            {
                return;
            }

            var choice = PrineZoMain.Instance.PromptForResponse(
                title,
                "Print this sheet, or save the same PDF?",
                "Print", false, string.Empty, "Save PDF", false, "Cancel", false);

            // The answer is the caption text, so these strings must match the buttons above.
            if (string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase))
            {
                SavePdf(owner, pdfBytes, suggestedFileName);
                return;
            }
            // Cancel or any other answer ends without action.
            if (!string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            PdfSheetPrint.PreviewThenChoosePrinter(owner, pdfBytes, title, title);
        }

        private static void SavePdf(Form owner, byte[] pdfBytes, string suggestedFileName)
        {
            using var dialog = new SaveFileDialog
            {
                Title = "Save Sunday School PDF",
                Filter = "PDF files (*.pdf)|*.pdf",
                FileName = suggestedFileName,
                OverwritePrompt = true
            };

            // Any result but OK writes nothing.
            if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Write errors are logged and shown, and the open prompt is skipped.
                File.WriteAllBytes(dialog.FileName, pdfBytes);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to save Sunday School PDF", ex);
                PrineZoMain.Instance.PromptForResponse("Save PDF",
                    "The PDF could not be written. Check the folder permissions and try again.",
                    "Continue", false, "", "", false, "", false);
                return;
            }

            var open = PrineZoMain.Instance.PromptForResponse("Save PDF", "PDF saved. Open it?",
                "Yes", false, string.Empty, "No", false, "", false);
            if (string.Equals(open, "Yes", StringComparison.OrdinalIgnoreCase))
            {
                // Shell execute hands the saved file to whatever program the system associates
                // with it.
                Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
            }
        }
    }
}
