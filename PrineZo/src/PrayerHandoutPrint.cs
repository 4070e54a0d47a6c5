using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>Hands a built prayer handout to the print preview, where it can be printed.</summary>
    public static class PrayerHandoutPrint
    {
        public static void Offer(Form owner, byte[] pdf, string listName)
        {
            if (pdf == null || pdf.Length == 0)
            {
                return;
            }
            string title = string.IsNullOrWhiteSpace(listName) ? Strings.Get("ClassPrayer_Print") : listName.Trim();
            PdfSheetPrint.PreviewThenChoosePrinter(owner, pdf, title, title);
        }
    }
}
