using System;
using System.Collections.Generic;
using System.Globalization;

namespace LorleVel.HostedDb;

/// <summary>One stored service package as the purge sees it.</summary>
public sealed record PackagePurgeRow(string Id, string ServiceDate, string ServiceName, DateTime CreatedUtc, string StoragePath);

/// <summary>How long presentation service packages are kept.</summary>
public static class ServicePackagePurgeRules
{
    public const int MinKeepDays = 1;
    public const int MaxKeepDays = 90;

    /// <summary>Keep days within 1 to 90.</summary>
    public static int ClampKeepDays(int days) => Math.Min(MaxKeepDays, Math.Max(MinKeepDays, days));

    /// <summary>
    /// The packages whose service date (or, when it does not read as yyyy-MM-dd, creation day) lies
    /// more than the keep days before today.
    /// </summary>
    public static IReadOnlyList<PackagePurgeRow> ChooseDeletes(IEnumerable<PackagePurgeRow> rows, DateOnly today, int keepDays)
    {
        var oldest = today.AddDays(-ClampKeepDays(keepDays));
        var deletes = new List<PackagePurgeRow>();
        foreach (var row in rows)
        {
            var day = DateTime.TryParseExact(row.ServiceDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var serviceDate)
                ? DateOnly.FromDateTime(serviceDate)
                : DateOnly.FromDateTime(row.CreatedUtc);
            if (day < oldest)
            {
                deletes.Add(row);
            }
        }

        return deletes;
    }
}
