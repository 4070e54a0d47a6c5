using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo;

/// <summary>
/// One row off the prayer wall, with its flags exactly as the store loaded them.
/// </summary>
public sealed class PrayerWallRequest
{
    public int Id { get; init; }
    public string Text { get; init; } = "";
    public bool Active { get; init; }
    public bool Answered { get; init; }
    public bool StaffOnly { get; init; }
    public bool IncludeInPresentation { get; init; }
    public bool NameApprovedForPublic { get; init; }
    public string FirstName { get; init; } = "";
    public string LastName { get; init; } = "";
    public string ApprovalStatus { get; init; } = "";
}

/// <summary>
/// What may ride the stage as intercessory prayer. Everything that decides what
/// the church may see on the prayer wall comes through here.
/// </summary>
public static class PrayerWallFeed
{
    /// <summary>
    /// ProPresenter message text tops out near 180 characters, so a longer
    /// row is cut rather than refused.
    /// </summary>
    public const int MaxCharacters = 180;

    /// <summary>An empty approval status counts as approved.</summary>
    public static bool IsApproved(string approvalStatus)
    {
        // A null status is treated like an empty one, and so as approved.
        var value = (approvalStatus ?? "").Trim();
        if (value.Length == 0)
            return true;
        return string.Equals(value, "Approved", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// May the name be spoken publicly? Yes only when the request is included
    /// in the presentation, is not staff-only, and is approved (or nothing has
    /// been recorded yet).
    /// </summary>
    public static bool NameIsPublic(bool includeInPresentation, bool staffOnly, string approvalStatus)
    {
        return includeInPresentation && !staffOnly && IsApproved(approvalStatus);
    }

    /// <summary>
    /// May this request ride the stage? Only open, unanswered, public requests
    /// that are included in the presentation, approved, and have something to say.
    /// </summary>
    public static bool OnWall(PrayerWallRequest? request)
    {
        if (request == null)
            return false;
        if (!request.Active || request.Answered)
            return false;
        if (request.StaffOnly)
            return false;
        if (!request.IncludeInPresentation)
            return false;
        if (!IsApproved(request.ApprovalStatus))
            return false;
        // A request of only whitespace stays off the wall.
        return Collapse(request.Text).Length > 0;
    }

    /// <summary>All requests allowed on the stage, in the order the store gave them.</summary>
    public static IReadOnlyList<PrayerWallRequest> PublicRequests(IReadOnlyList<PrayerWallRequest>? requests)
    {
        var result = new List<PrayerWallRequest>();
        if (requests == null)
            return result;
        foreach (var request in requests)
        {
            if (OnWall(request))
                result.Add(request);
        }
        return result;
    }

    /// <summary>
    /// The exact line for the stage: whitespace collapsed, the name prefixed
    /// only when it is approved for the public. Empty when there is nothing
    /// left to say.
    /// </summary>
    public static string Line(PrayerWallRequest? request)
    {
        if (request == null)
            return "";
        var body = Collapse(request.Text);
        if (body.Length == 0)
            return "";

        var line = body;
        // The name flag is checked on its own; NameIsPublic is not applied here.
        if (request.NameApprovedForPublic)
        {
            var name = (request.FirstName + " " + request.LastName).Trim();
            if (name.Length > 0)
                line = name + " — " + body;
        }

        if (line.Length <= MaxCharacters)
            return line;
        // Cut to 179 characters plus the ellipsis, so the result is at most 180; trailing spaces
        // before the cut go first.
        return line[..(MaxCharacters - 1)].TrimEnd() + "…";
    }

    /// <summary>
    /// The line to read next with <paramref name="index"/> reads already done
    /// this run: index modulo the count. Rows can be deleted between reads, so
    /// a stale offset must wrap instead of reading past the end.
    /// </summary>
    public static int IndexFor(int count, int index)
    {
        if (count <= 0)
            return 0;
        // A negative count of reads restarts at the first row.
        if (index < 0)
            return 0;
        // Example: with 3 requests and 7 reads done, the next read is row 1.
        return index % count;
    }

    /// <summary>
    /// Whether prayers are on the wall right now: never during the sermon, but
    /// in the half hour before the first timed target, during a prayer segment,
    /// and for half an hour after the last segment ends.
    /// </summary>
    public static bool ShouldRotate(IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        if (ScriptureVerseFeed.DuringSermon(items, now))
            return false;
        var timed = ScriptureVerseFeed.Timed(items);
        // A plan without timed targets never rotates prayers.
        if (timed.Count == 0)
            return false;
        if (ScriptureVerseFeed.InApproach(items, now))
            return true;
        var index = ScriptureVerseFeed.SegmentIndex(timed, now);
        if (index >= 0 && string.Equals(
            WorshipItemKinds.Normalize(timed[index].Kind), "prayer", StringComparison.Ordinal))
            return true;
        var start = ScriptureVerseFeed.At(now, timed[^1].StartTime);
        var end = start.Add(ScriptureVerseFeed.LastSegment);
        // Example: last target at 11:00 runs until 11:45; prayers rotate from 11:45 through 12:15
        // inclusive.
        return now >= end && now <= end.AddMinutes(30);
    }

    /// <summary>
    /// Trims the ends and folds every whitespace run — including tabs and line
    /// breaks — to one space, so a typed prayer with indentation or a paragraph
    /// break still reads as one sentence on the screen.
    /// </summary>
    static string Collapse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return "";
        var builder = new StringBuilder();
        var wroteAny = false;
        var pendingSpace = false;
        var s = text.Trim();
        for (var i = 0; i < s.Length; i++)
        {
            var c = s[i];
            if (char.IsWhiteSpace(c))
            {
                // A space is owed only after some text, so leading whitespace never yields a
                // space.
                pendingSpace = builder.Length > 0;
                continue;
            }
            if (pendingSpace)
            {
                builder.Append(' ');
                pendingSpace = false;
            }
            builder.Append(c);
            wroteAny = true;
        }
        return wroteAny ? builder.ToString() : "";
    }
}
