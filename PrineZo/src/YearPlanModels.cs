using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>One item of a ministry's year plan (year_plan_items), with its staffing needs and comments.</summary>
    public sealed class YearPlanItemModel
    {
        public int ItemId { get; set; }
        public int PlanId { get; set; }
        public int PlanYear { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Ministry { get; set; } = string.Empty;
        public DateTime StartsAt { get; set; }
        public DateTime EndsAt { get; set; }
        public string Status { get; set; } = string.Empty;
        public decimal PlannedCost { get; set; }
        public int? FacilityId { get; set; }
        public int? RoomId { get; set; }
        public string RoomName { get; set; } = string.Empty;
        public bool ReserveRoom { get; set; }
        public string Notes { get; set; } = string.Empty;
        public int ChangedByUserId { get; set; }
        public string ChangedByName { get; set; } = string.Empty;
        public DateTime? ChangedAt { get; set; }
        public int RowVersion { get; set; }
        public int? PublishedEventId { get; set; }
        public int? PublishedReservationId { get; set; }
        public List<YearPlanStaffNeed> Staffing { get; set; } = new List<YearPlanStaffNeed>();
        public List<YearPlanCommentModel> Comments { get; set; } = new List<YearPlanCommentModel>();
    }

    public sealed class YearPlanCommentModel
    {
        public int CommentId { get; set; }
        public int ItemId { get; set; }
        public int AuthorUserId { get; set; }
        public string AuthorName { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public DateTime CreatedAt { get; set; }
        public bool Resolved { get; set; }
    }

    /// <summary>How many people in a role (of a team, when TeamId is set) an item needs.</summary>
    public sealed class YearPlanStaffNeed
    {
        public int TeamId { get; set; }
        public string TeamName { get; set; } = string.Empty;
        public string RoleName { get; set; } = string.Empty;
        public int Count { get; set; }
    }

    /// <summary>Another booking of the same room at an overlapping time: its status, and "Plan" or "Facilities".</summary>
    public sealed class YearPlanRoomHit
    {
        public string Status { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
    }

    /// <summary>An amount under a name (a ministry's planned or spent total).</summary>
    public sealed class YearPlanMoneyLine
    {
        public string Name { get; set; } = string.Empty;
        public decimal Amount { get; set; }
    }

    /// <summary>A ministry's planned cost against what it spent.</summary>
    public sealed class YearPlanMinistryComparison
    {
        public string Ministry { get; set; } = string.Empty;
        public decimal Planned { get; set; }
        public decimal Spent { get; set; }
    }

    /// <summary>An earlier plan item or church event that can be copied into another year.</summary>
    public sealed class YearPlanCopySource
    {
        public string Title { get; set; } = string.Empty;
        public string Ministry { get; set; } = string.Empty;
        public DateTime StartsAt { get; set; }
        public DateTime EndsAt { get; set; }
        public decimal PlannedCost { get; set; }
        public int? FacilityId { get; set; }
        public int? RoomId { get; set; }
        public string RoomName { get; set; } = string.Empty;
        public bool ReserveRoom { get; set; }
        public string Notes { get; set; } = string.Empty;
        public List<YearPlanStaffNeed> Staffing { get; set; } = new List<YearPlanStaffNeed>();
    }

    /// <summary>Someone who has the year plan open, and when they were last seen there.</summary>
    public sealed class YearPlanPresenceRow
    {
        public int UserId { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTime LastSeen { get; set; }
    }

    /// <summary>
    /// The outcome of a year-plan action: a code (e.g. "Saved", "Conflict", "NotFound", "RoomAsk")
    /// and the item as stored, when there is one.
    /// </summary>
    public sealed class YearPlanActionResult
    {
        public bool Ok { get; private set; }
        public string Code { get; private set; } = string.Empty;
        public YearPlanItemModel Stored { get; private set; }
        public bool Conflict => Code == "Conflict";

        public static YearPlanActionResult Done(string code, YearPlanItemModel stored = null) =>
            new YearPlanActionResult { Ok = true, Code = code, Stored = stored };

        public static YearPlanActionResult Fail(string code, YearPlanItemModel stored = null) =>
            new YearPlanActionResult { Ok = false, Code = code, Stored = stored };
    }
}
