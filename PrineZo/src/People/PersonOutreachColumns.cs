/*
 * String names for person outreach columns. Several values differ from their member names, such as
 * NewsletterChangedAt holding NewsletterByEmailChangedAt, so search by value when tracing uses.
 */
namespace PrineZo.People;

public static class PersonOutreachColumns
{
  public const string NewsletterByEmail = "NewsletterByEmail";
  public const string NewsletterChangedAt = "NewsletterByEmailChangedAt";
  public const string UnsubscribeToken = "NewsletterUnsubscribeToken";
  public const string AllowEmail = "AllowContactEmail";
  public const string AllowText = "AllowContactText";
  public const string AllowCall = "AllowContactCall";
  public const string ContactChangedAt = "ContactPrefsChangedAt";
  public const string CellPhoneTextable = "CellPhoneTextable";
}
