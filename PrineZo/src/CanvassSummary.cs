/*
 * Counts recorded doors into rows per area, team and class or group, and writes them as CSV. Build
 * groups CanvassSummaryFact items case-insensitively in a private accumulator and counts visits,
 * visit requests, prayer requests and distinct prospect ids. It then sorts the groups and copies
 * them into CanvassSummaryRow. ToCsv writes a localized header and one line per row, quoting text
 * cells through Cell.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>One area or team with door totals.</summary>
public sealed class CanvassSummaryRow
{
    public string Area { get; init; } = string.Empty;

    public string Team { get; init; } = string.Empty;

    public string ClassOrGroup { get; init; } = string.Empty;

    public int Visited { get; init; }

    public int Prospects { get; init; }

    public int VisitRequests { get; init; }

    public int PrayerRequests { get; init; }
}

/// <summary>One recorded door, shaped for counting.</summary>
public sealed class CanvassSummaryFact
{
    public string Area { get; init; } = string.Empty;

    public string Team { get; init; } = string.Empty;

    public string ClassOrGroup { get; init; } = string.Empty;

    public string Result { get; init; } = string.Empty;

    public int PersonId { get; init; }

    public bool IsProspect { get; init; }
}

/// <summary>Per-team totals and CSV text for Canvass summaries.</summary>
public static class CanvassSummaryMath
{
    /// <summary>Sums doors for each area, team and class or group.</summary>
    public static List<CanvassSummaryRow> Build(IEnumerable<CanvassSummaryFact> facts)
    {
        // Case-insensitive keys merge "North" and "north" into one row, which keeps the casing
        // seen first.
        Dictionary<string, Accumulator> totals = new(StringComparer.OrdinalIgnoreCase);
        // A null fact list yields an empty result.
        if (facts != null)
        {
            foreach (CanvassSummaryFact fact in facts)
            {
                if (fact == null)
                {
                    continue;
                }

                string area = (fact.Area ?? string.Empty).Trim();
                string team = (fact.Team ?? string.Empty).Trim();
                string owner = (fact.ClassOrGroup ?? string.Empty).Trim();
                // Parts are trimmed before joining with line feeds, so " North " and "North" also
                // share a row.
                string key = area + "\n" + team + "\n" + owner;
                if (!totals.TryGetValue(key, out Accumulator? row))
                {
                    row = new Accumulator(area, team, owner);
                    totals[key] = row;
                }

                // Any non-blank result counts as a visited door; a fact with a blank result still
                // creates its row, with zero counts.
                if (!string.IsNullOrWhiteSpace(fact.Result))
                {
                    row.Visited++;
                }

                // Result codes are matched exactly and case-sensitively, so "Wants_Visit" adds to
                // Visited only.
                if (string.Equals(fact.Result, "wants_visit", StringComparison.Ordinal))
                {
                    row.Visits++;
                }

                if (string.Equals(fact.Result, "prayer_request", StringComparison.Ordinal))
                {
                    row.Prayers++;
                }

                // Prospects are a set, so the same person at two doors in one row counts once; a
                // person id of zero is never counted.
                if (fact.IsProspect && fact.PersonId > 0)
                {
                    row.Prospects.Add(fact.PersonId);
                }
            }
        }

        // Sorting uses the current culture, so row order can differ between machines with
        // different culture settings.
        return totals.Values
            .OrderBy(row => row.Area, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(row => row.Team, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(row => row.ClassOrGroup, StringComparer.CurrentCultureIgnoreCase)
            .Select(row => new CanvassSummaryRow
            {
                Area = row.Area,
                Team = row.Team,
                ClassOrGroup = row.ClassOrGroup,
                Visited = row.Visited,
                Prospects = row.Prospects.Count,
                VisitRequests = row.Visits,
                PrayerRequests = row.Prayers,
            })
            .ToList();
    }

    /// <summary>Rows to CSV with a header and LF line ends.</summary>
    public static string ToCsv(IReadOnlyList<CanvassSummaryRow> rows)
    {
        // Header titles pass through Cell just like data text.
        StringBuilder builder = new();
        builder.Append(Cell(Strings.Get("Canvass_ColArea")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColTeam")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColClass")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColVisited")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColProspects")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColVisitRequests")));
        builder.Append(',');
        builder.Append(Cell(Strings.Get("Canvass_ColPrayers")));
        builder.Append('\n');
        if (rows != null)
        {
            foreach (CanvassSummaryRow row in rows)
            {
                builder.Append(Cell(row.Area));
                builder.Append(',');
                builder.Append(Cell(row.Team));
                builder.Append(',');
                builder.Append(Cell(row.ClassOrGroup));
                builder.Append(',');
                // Counts are written with the invariant culture, so digits never carry locale
                // separators.
                builder.Append(row.Visited.ToString(CultureInfo.InvariantCulture));
                builder.Append(',');
                builder.Append(row.Prospects.ToString(CultureInfo.InvariantCulture));
                builder.Append(',');
                builder.Append(row.VisitRequests.ToString(CultureInfo.InvariantCulture));
                builder.Append(',');
                builder.Append(row.PrayerRequests.ToString(CultureInfo.InvariantCulture));
                builder.Append('\n');
            }
        }

        return builder.ToString();
    }

    private static string Cell(string value)
    {
        string text = value ?? string.Empty;
        // Quotes are doubled first and the cell is wrapped afterwards, e.g. a,b becomes "a,b" and
        // say "hi" becomes "say ""hi""".
        if (text.Contains('"', StringComparison.Ordinal))
        {
            text = text.Replace("\"", "\"\"", StringComparison.Ordinal);
        }

        // A cell is wrapped when it holds a comma, a quote or a line feed; other text is written
        // as it is.
        if (text.Contains(',', StringComparison.Ordinal) || text.Contains('"', StringComparison.Ordinal)
            || text.Contains('\n', StringComparison.Ordinal))
        {
            return "\"" + text + "\"";
        }

        return text;
    }

    /// <summary>
    /// Mutable per-row tally: Visits and Prayers feed VisitRequests and PrayerRequests, and the
    /// size of the Prospects set becomes Prospects.
    /// </summary>
    private sealed class Accumulator
    {
        public Accumulator(string area, string team, string owner)
        {
            this.Area = area;
            this.Team = team;
            this.ClassOrGroup = owner;
        }

        public string Area { get; }

        public string Team { get; }

        public string ClassOrGroup { get; }

        public int Visited { get; set; }

        public int Visits { get; set; }

        public int Prayers { get; set; }

        public HashSet<int> Prospects { get; } = [];
    }
}
