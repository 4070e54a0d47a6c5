/*
 * Result of writing a schedule: written, library missing, or format unknown.
 */
namespace PrineZo;

public enum EasyWorshipScheduleOutcome
{
    WroteSchedule,
    LibraryMissing,
    FormatUnknown
}
