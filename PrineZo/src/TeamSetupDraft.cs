/*
 * Holds a normalized, immutable snapshot of the Setup values and compares snapshots field by
 * field. The constructor trims or normalizes text and clamps visibility, reminder days and leader
 * id, so drafts built from equivalent raw input compare equal in SameAs. TeamBundle groups a saved
 * team record with its positions, weeks and members, whose lists default to empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>Proposed Setup values — turned into a database write only after Save.</summary>
public sealed class TeamSetupDraft
{
    public TeamSetupDraft(
        string name,
        string description,
        bool active,
        int sortOrder,
        bool includeOnSlide,
        int visibilityIndex,
        string positions,
        string weeks,
        string members,
        bool openForSignup = false,
        int reminderDays = 2,
        bool skipSwapApproval = false,
        int leaderPersonId = 0,
        bool alertLeader = false,
        string? tabName = null)
    {
        Name = (name ?? string.Empty).Trim();
        Description = TeamCatalog.NormalizeDescription(description);
        TabName = TeamCatalog.NormalizeTabName(tabName);
        Active = active;
        SortOrder = sortOrder;
        IncludeOnSlide = includeOnSlide;
        // Negative indexes become 0, and no upper bound is applied.
        VisibilityIndex = visibilityIndex < 0 ? 0 : visibilityIndex;
        // Positions, weeks and members are kept raw apart from null becoming empty, so whitespace
        // changes still count in SameAs.
        Positions = positions ?? string.Empty;
        Weeks = weeks ?? string.Empty;
        Members = members ?? string.Empty;
        OpenForSignup = openForSignup;
        // Reminder days go through VolunteerRules.ClampDays.
        ReminderDays = VolunteerRules.ClampDays(reminderDays);
        SkipSwapApproval = skipSwapApproval;
        // A non-positive leader id is stored as 0.
        LeaderPersonId = leaderPersonId > 0 ? leaderPersonId : 0;
        AlertLeader = alertLeader;
    }

    public string Name { get; }
    public string Description { get; }
    public string TabName { get; }
    public bool Active { get; }
    public int SortOrder { get; }
    public bool IncludeOnSlide { get; }
    public int VisibilityIndex { get; }
    public string Positions { get; }
    public string Weeks { get; }
    public string Members { get; }
    public bool OpenForSignup { get; }
    public int ReminderDays { get; }
    public bool SkipSwapApproval { get; }
    public int LeaderPersonId { get; }
    public bool AlertLeader { get; }

    /// <summary>
    /// Every field is compared, with strings compared ordinally, and a null draft never matches.
    /// </summary>
    public bool SameAs(TeamSetupDraft? other)
    {
        if (other is null)
            return false;
        return string.Equals(Name, other.Name, StringComparison.Ordinal)
            && string.Equals(Description, other.Description, StringComparison.Ordinal)
            && string.Equals(TabName, other.TabName, StringComparison.Ordinal)
            && Active == other.Active
            && SortOrder == other.SortOrder
            && IncludeOnSlide == other.IncludeOnSlide
            && VisibilityIndex == other.VisibilityIndex
            && string.Equals(Positions, other.Positions, StringComparison.Ordinal)
            && string.Equals(Weeks, other.Weeks, StringComparison.Ordinal)
            && string.Equals(Members, other.Members, StringComparison.Ordinal)
            && OpenForSignup == other.OpenForSignup
            && ReminderDays == other.ReminderDays
            && SkipSwapApproval == other.SkipSwapApproval
            && LeaderPersonId == other.LeaderPersonId
            && AlertLeader == other.AlertLeader;
    }
}

/// <summary>Saved record plus Setup rows, loaded together.</summary>
public sealed class TeamBundle
{
    public required TeamsDatabase.TeamRecord Team { get; init; }
    public IReadOnlyList<string> Positions { get; init; } = Array.Empty<string>();
    public IReadOnlyList<TeamsDatabase.WeekServer> Weeks { get; init; } = Array.Empty<TeamsDatabase.WeekServer>();
    public IReadOnlyList<TeamsDatabase.TeamMember> Members { get; init; } = Array.Empty<TeamsDatabase.TeamMember>();
}
