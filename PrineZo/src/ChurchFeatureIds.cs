/*
 * String ids for the sixteen church features, each equal to its member name, such as
 * "SermonNotes".
 */
namespace PrineZo;

public static class ChurchFeatureIds
{
    public const string Visitor = "Visitor";
    public const string MonthlyCalendar = "MonthlyCalendar";
    /// <summary>
    /// Announcements and Notifications are capitalized ids here, while
    /// AiWritingSurfaces.Notifications is "notifications", so compare each value only against its
    /// own class.
    /// </summary>
    public const string Announcements = "Announcements";
    public const string Children = "Children";
    public const string PrayerRequests = "PrayerRequests";
    public const string SermonNotes = "SermonNotes";
    public const string People = "People";
    public const string Directory = "Directory";
    public const string Facilities = "Facilities";
    public const string ContactUs = "ContactUs";
    public const string Notifications = "Notifications";
    public const string SundaySchool = "SundaySchool";
    public const string LiveStream = "LiveStream";
    public const string ChurchWebsite = "ChurchWebsite";
    public const string Offering = "Offering";
    public const string Expenses = "Expenses";
}
