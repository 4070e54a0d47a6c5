/*
 * Team setup records are kept in snapshots that are never modified in place. TeamDirectoryCache
 * swaps whole snapshots under one lock, so a reader holding Current keeps a consistent list while
 * Upsert or Remove build a replacement. Each change copies the current list, edits the copy and
 * publishes a new snapshot. MonthScheduleCache is separate: it keeps one value per year and month,
 * with no lock and no expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PrineZo.TeamsDatabase;

namespace PrineZo;

/// <summary>
/// An immutable view of complete team setup records.
/// </summary>
public sealed class TeamSetupSnapshot
{
    private readonly List<TeamBundle> _teams;

    public TeamSetupSnapshot(IEnumerable<TeamBundle> teams)
    {
        // Null bundles and bundles without a Team are dropped here, so every other member can read
        // bundle.Team without a null check. A null sequence gives an empty snapshot.
        _teams = teams?.Where(bundle => bundle?.Team is not null).ToList() ?? [];
    }

    public IReadOnlyList<TeamBundle> Teams => _teams;

    public TeamBundle? Find(int teamId)
    {
        // An id of zero or below never matches. Otherwise a linear scan returns the first bundle
        // with that id.
        if (teamId <= 0) return null;
        for (var i = 0; i < _teams.Count; i++)
            if (_teams[i].Team.TeamId == teamId) return _teams[i];
        return null;
    }

    public IReadOnlyList<TeamRecord> ActiveInSortOrder()
    {
        // Inactive teams are skipped. Ties in SortOrder fall back to the name, compared
        // case-insensitively in the current culture, and then to the id, so the order is fully
        // determined.
        return _teams
            .Select(bundle => bundle.Team)
            .Where(team => team.Active)
            .OrderBy(team => team.SortOrder)
            .ThenBy(team => team.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(team => team.TeamId)
            .ToList();
    }
}

/// <summary>
/// A tiny replaceable snapshot of setup data.
/// </summary>
public static class TeamDirectoryCache
{
    private static readonly object Gate = new();
    private static TeamSetupSnapshot? _current;

    public static TeamSetupSnapshot? Current
    {
        get { lock (Gate) return _current; }
    }

    public static void Replace(TeamSetupSnapshot? snapshot)
    {
        lock (Gate) _current = snapshot;
    }

    public static void Upsert(TeamBundle? bundle)
    {
        if (bundle?.Team is null || bundle.Team.TeamId <= 0) return;
        lock (Gate)
        {
            var teams = _current?.Teams.ToList() ?? [];
            // A bundle with the same id is replaced at its existing position; otherwise the bundle
            // is appended. With no snapshot yet, the list starts empty.
            var index = teams.FindIndex(item => item.Team.TeamId == bundle.Team.TeamId);
            if (index >= 0) teams[index] = bundle;
            else teams.Add(bundle);
            _current = new TeamSetupSnapshot(teams);
        }
    }

    public static void Remove(int teamId)
    {
        if (teamId <= 0) return;
        lock (Gate)
        {
            if (_current is null) return;
            // Builds a new snapshot without that id. An id that is not present still produces a
            // fresh snapshot with the same teams.
            _current = new TeamSetupSnapshot(_current.Teams.Where(item => item.Team.TeamId != teamId));
        }
    }
}

/// <summary>
/// An ephemeral month-keyed cache.
/// </summary>
public sealed class MonthScheduleCache<T> where T : class
{
    private readonly Dictionary<(int Year, int Month), T> _items = new();

    public bool TryGet(int year, int month, out T? value)
    {
        if (_items.TryGetValue((year, month), out var cached))
        {
            value = cached;
            return true;
        }
        value = null;
        return false;
    }

    public void Store(int year, int month, T value)
    {
        // Storing again for the same month overwrites the earlier value.
        _items[(year, month)] = value;
    }

    // A missing key is ordinary; a present key must disappear.
    public void Invalidate(int year, int month)
    {
        _items.Remove((year, month));
    }
}
