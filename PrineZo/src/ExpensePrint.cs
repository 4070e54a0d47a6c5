using System.Windows.Forms;

namespace PrineZo
{
	/// <summary>
	/// Print one saved expense request: builds the reimbursement PDF from
	/// <see cref="ExpenseReport"/>, previews it and then lets the user choose a printer.
	/// </summary>
	public static class ExpensePrint
	{
		/// <summary>
		/// Does nothing if there is no owner form or no request.
		/// </summary>
		public static void Print(Form owner, ExpensesDatabase.ExpenseRequest request)
		{
			if (owner == null || request == null) { return; }
			byte[] pdf = ExpenseReport.BuildPdf(request);
			// An empty byte array is how BuildPdf signals a null request, so it is checked before
			// previewing.
			if (pdf.Length == 0)
			{
				PrineZoMain.Instance.PromptForResponse(
					"Print request",
					"The request could not be prepared for printing.",
					"Continue",
					false, "", "", false, "", false);
				return;
			}
			PdfSheetPrint.PreviewThenChoosePrinter(owner, pdf,
				"Expense reimbursement",
				"Expense reimbursement");
		}
	}
}
