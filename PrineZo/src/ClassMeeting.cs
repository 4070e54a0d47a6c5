/*
 * Turns weekly meeting records into one printed line. Resolve chooses between the church's single
 * default meeting and the class's own list. Line orders the meetings by day and then start time,
 * formats each as a localized day name with a 12-hour range, and joins them. IsValid checks a
 * single meeting's ranges and is not called by Resolve or Line.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// One weekly meeting segment: day 0–6, start and end in minutes from midnight.
/// </summary>
public readonly record struct ClassMeeting(int Day, int StartMinutes, int EndMinutes);

/// <summary>
/// Pure formatting for printed class-map sheets: church default vs per-class custom meetings.
/// </summary>
public static class ClassMeetingText
{
    /// <summary>Church default when requested, else custom meetings ordered by day and start time.</summary>
    public static IReadOnlyList<ClassMeeting> Resolve(
        bool useChurchDefault,
        IReadOnlyList<ClassMeeting>? custom,
        ClassMeeting? church)
    {
        if (useChurchDefault)
        {
            // When the church default is chosen the custom list is ignored entirely, and a missing
            // church schedule gives no meetings.
            return church is null ? Array.Empty<ClassMeeting>() : new[] { church.Value };
        }

        // Custom meetings are filtered to days 0–6 and sorted. A null list gives an empty result.
        return Order(custom);
    }

    /// <summary>Meetings in day order, joined by " - "; empty when none.</summary>
    public static string Line(IReadOnlyList<ClassMeeting>? meetings)
    {
        if (meetings is null || meetings.Count == 0)
        {
            return string.Empty;
        }

        List<string> parts = [];
        // Line sorts again, so lists not produced by Resolve are also ordered. A meeting whose day
        // name comes back blank is dropped, along with its separator.
        foreach (ClassMeeting meeting in Order(meetings))
        {
            string segment = One(meeting);
            if (segment.Length > 0)
            {
                parts.Add(segment);
            }
        }

        return string.Join(" - ", parts);
    }

    /// <summary>Accepts weekdays plus a same-day end; rejects empty, overnight, or bad minutes.</summary>
    public static bool IsValid(ClassMeeting meeting)
    {
        // Minutes run 0–1439 within one day, and the end must come after the start, so a meeting
        // that crosses midnight or has zero length fails.
        return meeting.Day >= 0
            && meeting.Day <= 6
            && meeting.StartMinutes >= 0
            && meeting.StartMinutes <= 1439
            && meeting.EndMinutes >= 0
            && meeting.EndMinutes <= 1439
            && meeting.EndMinutes > meeting.StartMinutes;
    }

    private static IReadOnlyList<ClassMeeting> Order(IReadOnlyList<ClassMeeting>? meetings)
    {
        List<ClassMeeting> sorted = [];
        if (meetings is null)
        {
            return sorted;
        }

        foreach (ClassMeeting meeting in meetings)
        {
            if (meeting.Day >= 0 && meeting.Day <= 6)
            {
                sorted.Add(meeting);
            }
        }

        // List.Sort is not stable, so two meetings with the same day and start may come out in
        // either order.
        sorted.Sort((left, right) =>
        {
            int byDay = left.Day.CompareTo(right.Day);
            if (byDay != 0)
            {
                return byDay;
            }

            return left.StartMinutes.CompareTo(right.StartMinutes);
        });

        return sorted;
    }

    private static string One(ClassMeeting meeting)
    {
        // The resource key uses invariant digits, for example "ClassSchedule_Days_3" for day 3.
        string day = Strings.Get("ClassSchedule_Days_" + meeting.Day.ToString(System.Globalization.CultureInfo.InvariantCulture));
        if (string.IsNullOrWhiteSpace(day))
        {
            return string.Empty;
        }

        // Drop the repeated suffix when both ends are the same clock half.
        bool sameHalf = Meridian(meeting.StartMinutes) == Meridian(meeting.EndMinutes);
        // For example, 540–630 has both ends in the morning and gives "9:00-10:30" followed by the
        // AM suffix, while 690–780 keeps both suffixes: "11:30 AM-1:00 PM" in the localized form.
        string start = Clock(meeting.StartMinutes, includeMeridian: !sameHalf);
        string end = Clock(meeting.EndMinutes, includeMeridian: true);

        return day + " " + start + "-" + end;
    }

    private static string Clock(int minutes, bool includeMeridian)
    {
        // Out-of-range minutes are clamped into the day, and hour 0 or 12 shows as 12, so 0 gives
        // 12:00 AM and 720 gives 12:00 PM.
        int clamped = minutes < 0 ? 0 : (minutes > 1439 ? 1439 : minutes);
        int hour24 = clamped / 60;
        int minute = clamped % 60;
        int hour12 = hour24 % 12;
        if (hour12 == 0)
        {
            hour12 = 12;
        }

        string numeric = hour12.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + ":"
            + minute.ToString("00", System.Globalization.CultureInfo.InvariantCulture);

        if (!includeMeridian)
        {
            return numeric;
        }

        string suffix = hour24 < 12
            ? Strings.Get("ClassSchedule_Am")
            : Strings.Get("ClassSchedule_Pm");

        return numeric + " " + suffix;
    }

    private static int Meridian(int minutes)
    {
        // 720 minutes (noon) counts as the afternoon half, matching the PM suffix Clock gives for
        // hour 12.
        return minutes >= 720 ? 1 : 0;
    }
}
