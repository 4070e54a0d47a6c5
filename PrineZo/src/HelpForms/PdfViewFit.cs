/*
 * Ways a PDF view can fit. Page is the zero value.
 */
namespace PrineZo.HelpForms;

public enum PdfViewFit
{
  Page,
  Width,
  Custom,
}
