/*
 * Newsletter mail formats. Both is the zero, default value.
 */
namespace PrineZo.Newsletter;

public enum NewsletterMailFormat
{
  Both,
  HtmlOnly,
  PdfOnly,
}
