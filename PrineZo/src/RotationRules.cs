using System.Globalization;

namespace PrineZo;

/// <summary>A person who may be asked to serve, with the position on their roster entry.</summary>
public sealed class RotationMember
{
    public int PersonId { get; init; }
    public bool OnRoster { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Position { get; init; } = string.Empty;
}

/// <summary>One time a person served, and in which position.</summary>
public sealed class RotationServe
{
    public int PersonId { get; init; }
    public DateTime Date { get; init; }
    public string Position { get; init; } = string.Empty;
}

/// <summary>A person's answer to a request to serve on a date.</summary>
public sealed class RotationAnswer
{
    public int PersonId { get; init; }
    public DateTime Date { get; init; }
    public string Answer { get; init; } = string.Empty;
}

/// <summary>A span of days a person cannot serve.</summary>
public sealed class RotationBlock
{
    public int PersonId { get; init; }
    public DateTime Start { get; init; }
    public DateTime End { get; init; }
}

/// <summary>A ranked candidate: when they last served and how often in the last 90 days.</summary>
public sealed class RotationChoice
{
    public int PersonId { get; init; }
    public DateTime? LastServed { get; init; }
    public int ServesIn90Days { get; init; }
    public string Name { get; init; } = string.Empty;
}

/// <summary>
/// Who should be asked next for a position on a date: people who are free, have not said no,
/// are not blocked out, and fit the position, with whoever served longest ago first.
/// </summary>
public static class RotationRules
{
    /// <summary>True when <paramref name="day"/> falls within the block, in either order of its ends.</summary>
    public static bool Covers(DateTime day, DateTime start, DateTime end)
    {
        // Blocks are compared by whole days with both ends included. A block entered end-first,
        // such as 10 May to 3 May, still covers 5 May.
        DateTime from = start.Date;
        DateTime to = end.Date;
        if (to < from)
            (from, to) = (to, from);
        DateTime date = day.Date;
        return date >= from && date <= to;
    }

    public static List<RotationChoice> Rank(
        IEnumerable<RotationMember> members,
        IEnumerable<RotationServe> history,
        IEnumerable<int> busy,
        IEnumerable<RotationBlock> blocks,
        IEnumerable<RotationAnswer> answers,
        DateTime date,
        string position)
    {
        List<RotationChoice> choices = [];
        if (members is null)
            return choices;

        string wanted = (position ?? string.Empty).Trim();
        DateTime day = date.Date;
        // The 90-day window includes its first day. For 1 June the window starts on 3 March.
        DateTime windowStart = day.AddDays(-90);

        HashSet<int> busyIds = [];
        if (busy is not null)
        {
            // Non-positive ids are treated as no person and ignored in every input list.
            foreach (int id in busy)
                if (id > 0)
                    busyIds.Add(id);
        }

        HashSet<int> declined = [];
        if (answers is not null)
        {
            foreach (RotationAnswer answer in answers)
            {
                // Only a "no" for this exact day removes someone. Answers for other dates, or any
                // other answer, do not.
                if (answer.PersonId > 0 && answer.Date.Date == day &&
                    TeamNotifyGroups.NormalizeAnswer(answer.Answer) == "no")
                    declined.Add(answer.PersonId);
            }
        }

        HashSet<int> blocked = [];
        if (blocks is not null)
        {
            foreach (RotationBlock block in blocks)
                if (block.PersonId > 0 && Covers(day, block.Start, block.End))
                    blocked.Add(block.PersonId);
        }

        HashSet<int> servedPosition = [];
        Dictionary<int, List<DateTime>> pastServes = [];
        if (history is not null)
        {
            foreach (RotationServe serve in history)
            {
                if (serve.PersonId <= 0)
                    continue;
                // Having served this position counts on any date, past or future, while
                // last-served and recent counts below use only days before the target date.
                if (SamePosition(serve.Position, wanted))
                    servedPosition.Add(serve.PersonId);
                if (serve.Date.Date < day)
                {
                    if (!pastServes.TryGetValue(serve.PersonId, out List<DateTime>? dates))
                    {
                        dates = [];
                        pastServes[serve.PersonId] = dates;
                    }
                    dates.Add(serve.Date.Date);
                }
            }
        }

        HashSet<int> seen = [];
        foreach (RotationMember member in members)
        {
            // A person listed more than once is ranked once, using their first entry.
            if (member.PersonId <= 0 || !seen.Add(member.PersonId))
                continue;
            if (busyIds.Contains(member.PersonId) || declined.Contains(member.PersonId) || blocked.Contains(member.PersonId))
                continue;
            if (!Eligible(member, servedPosition.Contains(member.PersonId), wanted))
                continue;

            DateTime? lastServed = null;
            int recent = 0;
            if (pastServes.TryGetValue(member.PersonId, out List<DateTime>? served))
            {
                // Several serves on the same day count as one. Two positions on one Sunday add 1
                // to the recent count, not 2.
                foreach (DateTime serveDay in new HashSet<DateTime>(served))
                {
                    if (lastServed is null || serveDay > lastServed.Value)
                        lastServed = serveDay;
                    if (serveDay >= windowStart)
                        recent++;
                }
            }

            choices.Add(new RotationChoice
            {
                PersonId = member.PersonId,
                Name = (member.Name ?? string.Empty).Trim(),
                LastServed = lastServed,
                ServesIn90Days = recent
            });
        }

        choices.Sort(Compare);
        return choices;
    }

    /// <summary>Anyone who has served this position before fits it. Otherwise the person must be
    /// on the roster with a matching position, or with none.</summary>
    private static bool Eligible(RotationMember member, bool servedThisPosition, string wanted)
    {
        if (servedThisPosition)
            return true;
        if (!member.OnRoster)
            return false;
        string rosterPosition = (member.Position ?? string.Empty).Trim();
        // A request with no position fits only roster entries that also have no position. A roster
        // entry with no position fits any named position.
        if (wanted.Length == 0)
            return rosterPosition.Length == 0;
        if (rosterPosition.Length == 0)
            return true;
        return rosterPosition.Equals(wanted, StringComparison.OrdinalIgnoreCase);
    }

    private static bool SamePosition(string stored, string wanted) =>
        (stored ?? string.Empty).Trim().Equals(wanted, StringComparison.OrdinalIgnoreCase);

    /// <summary>Never or longest ago served first, then fewest recent serves, then by name.</summary>
    private static int Compare(RotationChoice left, RotationChoice right)
    {
        // Someone who never served is treated as having served on DateTime.MinValue, so they sort
        // ahead of everyone who has.
        int byLastServed = (left.LastServed ?? DateTime.MinValue).CompareTo(right.LastServed ?? DateTime.MinValue);
        if (byLastServed != 0)
            return byLastServed;
        int byRecent = left.ServesIn90Days.CompareTo(right.ServesIn90Days);
        if (byRecent != 0)
            return byRecent;
        int byName = string.Compare(left.Name, right.Name, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
        if (byName != 0)
            return byName;
        // The person id is the final tiebreak, so equal names still give a stable, repeatable
        // order.
        return left.PersonId.CompareTo(right.PersonId);
    }
}
