/*
 * Plain row types that CanvassDatabase fills from its canvass queries and hands to callers:
 * streets with their owning class or group, stops with their latest visit, visit report lines,
 * teams with member ids, and areas with optional bounds. Properties are init-only and string
 * properties start empty. The exceptions are MemberHome, which MarkMemberHomes sets after the row
 * is read, and PersonIds, which ListTeams fills after creating the team row.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class CanvassStreetRow
    {
        public int StreetId { get; init; }
        public int AreaId { get; init; }
        public int ClassId { get; init; }
        public int GroupId { get; init; }
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// OwnerName holds the class name, else the group name, else empty, as chosen by
        /// ListStreets.
        /// </summary>
        public string OwnerName { get; init; } = string.Empty;
    }

    public sealed class CanvassStopRow
    {
        public int StopId { get; init; }
        public int StreetId { get; init; }
        public string Street { get; init; } = string.Empty;
        /// <summary>
        /// Kind defaults to "house"; AddStops stores only "house" or "business".
        /// </summary>
        public string Kind { get; init; } = "house";
        public string Address { get; init; } = string.Empty;
        public string PlaceName { get; init; } = string.Empty;
        public string Result { get; init; } = string.Empty;
        public string Note { get; init; } = string.Empty;
        /// <summary>
        /// Latitude and Longitude stay null when the stored coordinates are NULL.
        /// </summary>
        public double? Latitude { get; init; }
        public double? Longitude { get; init; }
        public bool DoNotReturn { get; init; }
        public int LinkedPersonId { get; init; }
        public int ClassId { get; init; }
        public int GroupId { get; init; }
        public int TeamId { get; init; }
        public int AreaId { get; init; }
        public string OutreachSteps { get; init; } = string.Empty;
        /// <summary>
        /// Settable, unlike the other properties, because MarkMemberHomes sets it on rows that have
        /// already been read.
        /// </summary>
        public bool MemberHome { get; set; }
    }

    public sealed class CanvassVisitReportRow
    {
        public int VisitId { get; init; }
        public DateTime VisitedAt { get; init; }
        public int StopId { get; init; }
        public string Result { get; init; } = string.Empty;
        public string Address { get; init; } = string.Empty;
        public string Street { get; init; } = string.Empty;
        public double? Latitude { get; init; }
        public double? Longitude { get; init; }
        public int ClassId { get; init; }
        public int GroupId { get; init; }
        public int TeamId { get; init; }
        public string TeamName { get; init; } = string.Empty;
        public int PersonId { get; init; }
        public string PersonName { get; init; } = string.Empty;
        public string OutreachSteps { get; init; } = string.Empty;
    }

    public sealed class CanvassTeamRow
    {
        public int TeamId { get; init; }
        public int ClassId { get; init; }
        public int GroupId { get; init; }
        public int ServingTeamId { get; init; }
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// Get-only but mutable: ListTeams adds member ids in ascending order after the row is
        /// built.
        /// </summary>
        public List<int> PersonIds { get; } = new List<int>();
    }

    public sealed class CanvassAreaRow
    {
        public int AreaId { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Boundary { get; init; } = string.Empty;
        /// <summary>
        /// Bounds is null unless all four stored edges are non-null, as ReadArea checks.
        /// </summary>
        public CanvassBounds? Bounds { get; init; }
    }
}
