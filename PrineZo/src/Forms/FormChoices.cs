/*
 * Choice enums for forms. All except AnnouncementSlideReviewAction and PhoneRoute have None as
 * their zero value.
 */
namespace PrineZo.Forms;

public enum AnnouncementDeckEditChoice
{
  None,
  Library,
  File,
  Ai,
}

public enum AnnouncementDeckInsertChoice
{
  None,
  Blank,
  Library,
  File,
}

public enum AnnouncementSlideReviewAction
{
  Use,
  Redo,
  Skip,
  Edit,
  Cancel,
}

public enum BulletinSavedAction
{
  None,
  Open,
  Print,
  Email,
}

public enum PhoneRoute
{
  QrCode,
  PhoneCamera,
}
