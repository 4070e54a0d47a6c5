/*
 * Builds a ServicePackageManifest from a service date, the items' start times and build details,
 * formatting dates with the invariant culture.
 */
using System.Globalization;
using LorleVel.HostedDb;

namespace PrineZo;

public static class PresentationManifestBuilder
{
    /// <summary>When no item has a start time, the service starts at 11 a.m.</summary>
    public static readonly TimeSpan DefaultStart = new(11, 0, 0);

    public static DateTime StartLocal(DateTime serviceDate,
        IEnumerable<TimeSpan?> itemStarts)
    {
        // Null times are skipped and the smallest wins: for null, 09:30 and 08:45 the start is
        // 08:45. With no times, or a null list, DefaultStart is used on the same date.
        TimeSpan? earliest = null;
        if (itemStarts is not null)
            foreach (var start in itemStarts)
                if (start is { } value && (earliest is not { } prior || value < prior))
                    earliest = value;
        return serviceDate.Date + (earliest ?? DefaultStart);
    }

    /// <summary>
    /// Text inputs are trimmed, and null becomes empty. Items spreads into a new collection, so
    /// later adds or removes on items don't reach the manifest, and a null list gives an empty one.
    /// ToUniversalTime treats a builtUtc of Unspecified kind as local time.
    /// </summary>
    public static ServicePackageManifest Create(DateTime serviceDate, string serviceName,
        DateTime startLocal, IReadOnlyList<ServicePackageItem> items, string builtBy,
        string proMethod, string appVersion, DateTime builtUtc) => new()
    {
        ServiceDate = serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        ServiceName = (serviceName ?? string.Empty).Trim(),
        ServiceStartLocal = startLocal.ToString("o", CultureInfo.InvariantCulture),
        Items = items is null ? [] : [.. items],
        BuiltBy = (builtBy ?? string.Empty).Trim(),
        BuiltUtc = builtUtc.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture),
        AppVersion = appVersion ?? string.Empty,
        ProMethod = PresentationProMethod.Canonical(proMethod)
    };
}
