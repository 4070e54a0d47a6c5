/*
 * Prints one sheet on a single portrait page with the same painter the canvas uses. It sets
 * 40-unit margins and the printer's Letter paper when that size is listed. It then shows a print
 * dialog owned by the caller and, on OK, hands the document to TestRun.TryPrint. Printer and
 * invalid-operation errors from that call become a message box.
 */
using System.Drawing.Printing;

namespace PrineZo
{
    /// <summary>Prints the class location sheet.</summary>
    public static class ClassLocationMapPrint
    {
        public static void Print(Form? owner, ClassLocationSheet sheet)
        {
            // A null owner or sheet returns without showing any dialog.
            if (owner == null || sheet == null)
            {
                return;
            }

            using var doc = new PrintDocument();
            doc.DocumentName = string.IsNullOrWhiteSpace(sheet.ClassName)
                ? Strings.Get("ClassMap_Form_Text")
                : sheet.ClassName;
            doc.DefaultPageSettings.Landscape = false;
            doc.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);

            // Letter is chosen only if the selected printer reports it; otherwise the printer's
            // default paper stays.
            foreach (PaperSize p in doc.PrinterSettings.PaperSizes)
            {
                if (p.Kind == PaperKind.Letter)
                {
                    doc.DefaultPageSettings.PaperSize = p;
                    break;
                }
            }

            doc.PrintPage += (_, page) =>
            {
                // The sheet is painted into the margin bounds, and HasMorePages is false so the
                // job ends after one page.
                var body = page.MarginBounds;
                ClassLocationMapPainter.Draw(page.Graphics, body, sheet);
                page.HasMorePages = false;
            };

            using var dlg = new PrintDialog
            {
                Document = doc,
                AllowSomePages = false,
                UseEXDialog = true
            };
            if (OwnedDialog.ShowFileDialog(owner, dlg) != DialogResult.OK)
            {
                return;
            }

            // Only InvalidPrinterException and InvalidOperationException are caught and shown; any
            // other exception reaches the caller.
            try
            {
                TestRun.TryPrint(doc);
            }
            catch (Exception ex) when (ex is InvalidPrinterException or InvalidOperationException)
            {
                OwnedDialog.ShowMessage(owner, ex.Message, Strings.Get("ClassMap_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }
    }
}
