/*
 * Enums for announcement slides: what kind a slide is, where it came from, how a Sunday's deck
 * starts, and the answer chosen about it.
 */
namespace PrineZo;

public enum AnnouncementSlideKind
{
    /// <summary>
    /// Unknown is the zero value, so an unset kind reads as Unknown.
    /// </summary>
    Unknown,
    Welcome,
    Fixed,
    Sermon,
    Deacon,
    Attendance,
    DeaconsMeeting,
    PrayerEncounter,
    Event,
    Nursery,
    BedInstall,
    Weekly
}

public enum AnnouncementSlideSource
{
    BuiltIn,
    Calendar,
    Recurring,
    Custom
}

public enum AnnouncementStartKind
{
    None,
    NeedsChoice,
    OpenExisting,
    CopyPrior
}

public enum AnnouncementSundayAnswer
{
    Cancelled,
    Existing,
    Prior,
    NextCopy,
    Replace
}
