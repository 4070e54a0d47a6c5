using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrineZo;

/// <summary>
/// What may ride the stage as the current Bible text, off the plan's timed
/// targets and the day's own sermon notes.
/// </summary>
public static class ScriptureVerseFeed
{
    /// <summary>ProPresenter stage text tops out near 180 characters.</summary>
    public const int MaxCharacters = 180;

    /// <summary>
    /// Cuts the notes' Scripture line to what a stage screen holds, with its
    /// whitespace collapsed.
    /// </summary>
    public static string StageLine(string? scripture)
    {
        var line = Collapse(scripture);
        if (line.Length == 0)
            return "";
        if (line.Length <= MaxCharacters)
            return line;
        return line[..(MaxCharacters - 1)].TrimEnd() + "…";
    }

    /// <summary>
    /// True only while the timed target that is running right now is a
    /// speaker segment.
    /// </summary>
    public static bool DuringSermon(IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        var running = CurrentSegment(items, now);
        return running != null
            && string.Equals(WorshipItemKinds.Normalize(running.Kind), "speaker", StringComparison.Ordinal);
    }

    /// <summary>The target whose minutes are running now, or null between targets.</summary>
    public static WorshipPlanItem? CurrentSegment(IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        var timed = Timed(items);
        var index = SegmentIndex(timed, now);
        return index >= 0 ? timed[index] : null;
    }

    /// <summary>The timed items, ordered by start time and then by sort order.</summary>
    public static IReadOnlyList<WorshipPlanItem> Timed(IReadOnlyList<WorshipPlanItem>? items)
    {
        if (items == null || items.Count == 0)
            return Array.Empty<WorshipPlanItem>();
        // Items without a start time never count as segments.
        return items
            .Where(item => item != null && item.StartTime != null)
            .OrderBy(item => item!.StartTime!.Value)
            .ThenBy(item => item!.SortOrder)
            .ToList()!;
    }

    /// <summary>
    /// The index of the segment running at <paramref name="now"/> in
    /// <paramref name="timed"/>, or -1: before the first target, or after the
    /// last segment's <see cref="LastSegment"/> has run out. A target runs
    /// until the next target starts.
    /// </summary>
    public static int SegmentIndex(IReadOnlyList<WorshipPlanItem>? timed, DateTime now)
    {
        if (timed == null || timed.Count == 0)
            return -1;
        var index = -1;
        for (var i = 0; i < timed.Count; i++)
        {
            // The last target already started wins; equal start times resolve to the higher sort
            // order.
            if (At(now, timed[i].StartTime) <= now)
                index = i;
        }
        if (index < 0)
            return -1;

        var end = index + 1 < timed.Count
            ? At(now, timed[index + 1].StartTime)
            : At(now, timed[index].StartTime).Add(LastSegment);
        // Example: targets at 10:00 and 10:20; at 10:20 the second is running, and with it last,
        // it runs until 11:05.
        return now < end ? index : -1;
    }

    /// <summary>
    /// A target's clock on <paramref name="now"/>'s date, clamped to the day.
    /// </summary>
    public static DateTime At(DateTime now, TimeSpan? timeOfDay)
    {
        var span = timeOfDay ?? TimeSpan.Zero;
        if (span < TimeSpan.Zero)
            span = TimeSpan.Zero;
        // Clamped to 23:59:59 so a span of a day or more stays on the same date.
        if (span >= TimeSpan.FromDays(1))
            span = TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1));
        return now.Date.Add(span);
    }

    /// <summary>
    /// Tonight's plan: the first one with a segment running or about to start,
    /// otherwise the first plan given.
    /// </summary>
    public static WorshipPlan? ChoosePlan(IReadOnlyList<WorshipPlan?>? plans, DateTime now)
    {
        if (plans == null || plans.Count == 0)
            return null;

        WorshipPlan? weekly = null;
        foreach (var plan in plans)
        {
            if (plan == null)
                continue;
            // The first non-null plan is the fallback when none is live.
            weekly ??= plan;
            if (SegmentIndex(Timed(plan.Items), now) >= 0 || InApproach(plan.Items, now))
                return plan;
        }

        return weekly;
    }

    /// <summary>
    /// Whether <paramref name="now"/> is up to half an hour before the first
    /// timed target.
    /// </summary>
    public static bool InApproach(IReadOnlyList<WorshipPlanItem>? items, DateTime now)
    {
        var timed = Timed(items);
        if (timed.Count == 0)
            return false;
        var first = At(now, timed[0].StartTime);
        // Example: first target 10:00; true from 09:30 up to but not at 10:00.
        return now >= first.AddMinutes(-30) && now < first;
    }

    static string Collapse(string? scripture)
    {
        if (string.IsNullOrWhiteSpace(scripture))
            return "";
        var builder = new StringBuilder();
        var pendingSpace = false;
        var s = scripture.Trim();
        for (var i = 0; i < s.Length; i++)
        {
            var c = s[i];
            if (char.IsWhiteSpace(c))
                pendingSpace = builder.Length > 0;
            else
            {
                if (pendingSpace)
                {
                    builder.Append(' ');
                    pendingSpace = false;
                }
                builder.Append(c);
            }
        }
        return builder.ToString().Trim();
    }

    /// <summary>
    /// How long the last timed target runs. Forty-five minutes.
    /// </summary>
    public static readonly TimeSpan LastSegment = TimeSpan.FromMinutes(45);
}
