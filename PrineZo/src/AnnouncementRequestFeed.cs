using System;
using System.Collections.Generic;
namespace PrineZo;

public readonly struct AnnouncementsKeyResult
{
    public AnnouncementsKeyResult(bool succeeded, string key, string message)
    {
        Succeeded = succeeded;
        Key = key ?? string.Empty;
        Message = message ?? string.Empty;
    }

    public bool Succeeded { get; }
    public string Key { get; }
    public string Message { get; }
}

/// <summary>
/// The Sunday this weekend's announcement slides are built around.
///
/// An approved request with no date of its own is a standing announcement — it belongs in
/// every week until someone turns it off. One with a date is carried from 35 days before
/// it until it passes, because a worship-night sign-up is worth little once the Saturday
/// passes and should not keep appearing the weeks after.
///
/// Pure on purpose: every caller gets the same answer, and none of them needs a network
/// or a window to check it.
/// </summary>
public static class AnnouncementRequestFeed
{
    public const int LookAheadDays = 35;

    public static IReadOnlyList<AnnouncementSlideItem> ForSunday(
        IEnumerable<AnnouncementSlideItem> approved, DateTime sunday)
    {
        var result = new List<AnnouncementSlideItem>();
        if (approved == null)
            return result;

        // The time of day is dropped, so any time on that Sunday gives the same window.
        var start = sunday.Date;
        var end = start.AddDays(LookAheadDays);

        foreach (var request in approved)
        {
            if (request == null)
                continue;
            if (request.EventOn.HasValue)
            {
                // Undated requests skip both checks and are always kept. Dated ones are kept when
                // Sunday <= date < Sunday + 35: an event 34 days on is shown, one 35 days on is
                // not.
                if (request.EventOn.Value.Date < start)
                    continue;
                if (request.EventOn.Value.Date >= end)
                    continue;
            }
            // Input order is kept, and duplicates are not removed.
            result.Add(request);
        }

        return result;
    }
}
