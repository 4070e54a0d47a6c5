/*
 * Finds coming Sundays on which a team that uses a Sunday list has a position nobody fills, and
 * decides when that team's leader should be alerted. Sundays builds the dates, Gaps checks each
 * team against the fills for those dates, and AlertDue and AlertKey then work on each gap it
 * returns. Fills and needed slots are matched through string keys made of team id, yyyy-MM-dd date
 * and trimmed position. Gaps and AlertKey must therefore build their keys the same way, through
 * Key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace PrineZo
{
    public sealed class UnfilledTeam
    {
        public int TeamId { get; init; }
        public string Name { get; init; } = string.Empty;
        public string BuiltInKey { get; init; } = string.Empty;
        public List<string> Positions { get; init; } = new();
        public int ReminderDays { get; init; } = 2;
        public int LeaderPersonId { get; init; }
        public bool AlertLeader { get; init; }
    }
    public sealed class UnfilledFill
    {
        public int TeamId { get; init; }
        public DateTime Date { get; init; }
        public string Position { get; init; } = string.Empty;
    }
    public sealed class UnfilledGap
    {
        public int TeamId { get; init; }
        public string TeamName { get; init; } = string.Empty;
        public DateTime Date { get; init; }
        public string Position { get; init; } = string.Empty;
        public int ReminderDays { get; init; }
        public int LeaderPersonId { get; init; }
        public bool AlertLeader { get; init; }
    }
    // Rules for Not Filled Up.
    public static class UnfilledRules
    {
        public const int DefaultWeeks = 4;
        /// <summary>
        /// A count out of range falls back to the default instead of the nearest bound: 0 and 20
        /// both give 4, while 16 stays 16.
        /// </summary>
        public static int ClampWeeks( int weeks ) => weeks is < 1 or > 16 ? DefaultWeeks : weeks;
        /// <summary>
        /// A team takes part only when VolunteerRules.ScheduleKind returns a non-empty kind for its
        /// built-in key.
        /// </summary>
        public static bool UsesSundayList( string builtInKey ) => VolunteerRules.ScheduleKind( builtInKey ).Length > 0;
        public static List<DateTime> Sundays( DateTime today, int weeks )
        {
            var result = new List<DateTime>();
            DateTime start = today.Date;
            // The end day is included: with today a Sunday and 4 weeks, start and start plus 28
            // days are both Sundays, so five dates come back.
            DateTime end = start.AddDays( ClampWeeks( weeks ) * 7 );
            for ( DateTime day = start; day <= end; day = day.AddDays( 1 ) )
                if ( day.DayOfWeek == DayOfWeek.Sunday )
                    result.Add( day );
            return result;
        }
        public static List<UnfilledGap> Gaps( IEnumerable<UnfilledTeam> teams, IEnumerable<UnfilledFill> fills, IEnumerable<DateTime> dates )
        {
            var gaps = new List<UnfilledGap>();
            if ( teams == null || dates == null ) return gaps;
            // covered holds team|date|position keys. planned holds team|date keys, so any fill on
            // a date counts for a team that lists no positions.
            var covered = new HashSet<string>( StringComparer.Ordinal );
            var planned = new HashSet<string>( StringComparer.Ordinal );
            if ( fills != null )
                foreach ( UnfilledFill fill in fills )
                {
                    // Fills without a positive team id are ignored.
                    if ( fill.TeamId <= 0 ) continue;
                    string d = fill.Date.ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture );
                    planned.Add( fill.TeamId.ToString( CultureInfo.InvariantCulture ) + "|" + d );
                    covered.Add( Key( fill.TeamId, d, fill.Position ) );
                }
            foreach ( UnfilledTeam team in teams )
            {
                if ( team.TeamId <= 0 || !UsesSundayList( team.BuiltInKey ) ) continue;
                // Positions are trimmed, blanks are dropped and exact duplicates are removed, so "
                // Usher" and "Usher" make one slot.
                List<string> positions = team.Positions.Select( ( position ) => ( position ?? string.Empty ).Trim() )
                    .Where( position => position.Length > 0 )
                    .Distinct( StringComparer.Ordinal ).ToList();
                foreach ( DateTime sunday in dates )
                {
                    string d = sunday.Date.ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture );
                    // A team with no positions needs just one fill of any position on a date.
                    // Without one, it gets a gap with an empty position.
                    if ( positions.Count == 0 )
                    {
                        string key = team.TeamId.ToString( CultureInfo.InvariantCulture ) + "|" + d;
                        if ( !planned.Contains( key ) ) gaps.Add( Make( team, sunday.Date, "" ) );
                        continue;
                    }
                    // Each listed position needs its own fill: with positions Usher and Greeter
                    // and only Usher filled on a date, one Greeter gap is added.
                    foreach ( string position in positions )
                        if ( !covered.Contains( Key( team.TeamId, d, position ) ) )
                            gaps.Add( Make( team, sunday.Date, position ) );
                }
            }
            return gaps;
        }
        public static bool AlertDue( UnfilledGap gap, DateTime today, bool alreadySent )
        {
            // No alert is due without a leader whose id is positive and who has opted in. The
            // timing is decided by VolunteerRules.ReminderDue.
            if ( gap.LeaderPersonId <= 0 || !gap.AlertLeader ) return false;
            return VolunteerRules.ReminderDue( gap.Date, gap.ReminderDays, today, alreadySent );
        }
        /// <summary>
        /// Builds the same team|date|position key shape that Gaps matches on, and formats the date
        /// the same invariant way.
        /// </summary>
        public static string AlertKey( int teamId, DateTime date, string position )
        {
            return Key( teamId, date.ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture ), position );
        }
        static UnfilledGap Make( UnfilledTeam team, DateTime date, string position )
        {
            return new UnfilledGap
            {
                TeamId = team.TeamId, TeamName = team.Name, Date = date, Position = position,
                ReminderDays = team.ReminderDays, LeaderPersonId = team.LeaderPersonId,
                AlertLeader = team.AlertLeader
            };
        }
        static string Key( int teamId, string day, string position )
        {
            // The position is trimmed here too, so a fill stored with surrounding spaces still
            // matches its slot.
            return teamId.ToString( CultureInfo.InvariantCulture ) + "|" + day + "|" + ( position ?? string.Empty ).Trim();
        }
    }
}
