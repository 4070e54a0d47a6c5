using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Whether the church's website hosting is paid up, from the last answer the website gave
/// (<see cref="WebsiteHostingSnapshot"/>, kept in website-hosting.json in the machine data
/// folder). With no answer on file, or one whose period has ended, hosting counts as off.
/// </summary>
public static class WebsiteHostingEntitlement
{
    public const string FileName = "website-hosting.json";

    /// <summary>How old the kept answer may grow before the next start reads it again.</summary>
    public static readonly TimeSpan CheckEvery = TimeSpan.FromHours(24);

    private static readonly object Gate = new();
    private static WebsiteHostingSnapshot? _snapshot;
    private static DateTime _readUtc = DateTime.MinValue;

    public static string SnapshotPath => Path.Combine(PrineZoDataFolder.MachineDirectory, FileName);

    /// <summary>True while the website says hosting is on and its paid period has not ended.</summary>
    public static bool WebsiteHostingActive
    {
        get
        {
            WebsiteHostingSnapshot? snapshot;
            lock (Gate)
            {
                snapshot = _snapshot;
            }
            if (snapshot == null)
            {
                CheckIfDue();
                lock (Gate)
                {
                    snapshot = _snapshot;
                }
            }
            return IsActive(snapshot, DateTime.UtcNow);
        }
    }

    /// <summary>The rule itself: "none" (or nothing) is off, and a period end in the past is off.</summary>
    public static bool IsActive(WebsiteHostingSnapshot? snapshot, DateTime nowUtc)
    {
        if (snapshot == null || string.IsNullOrWhiteSpace(snapshot.WebsiteHosting)
            || string.Equals(snapshot.WebsiteHosting.Trim(), "none", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(snapshot.PeriodEnd))
        {
            return true;
        }
        if (!DateTime.TryParse(snapshot.PeriodEnd, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime end))
        {
            return false;
        }
        return end.Date >= nowUtc.Date;
    }

    public static void CheckIfDue()
    {
        bool due;
        lock (Gate)
        {
            due = _snapshot == null || DateTime.UtcNow - _readUtc >= CheckEvery;
        }
        if (due)
        {
            CheckNow();
        }
    }

    /// <summary>Reads the website's last answer again.</summary>
    public static void CheckNow()
    {
        WebsiteHostingSnapshot snapshot = new WebsiteHostingSnapshot();
        try
        {
            if (File.Exists(SnapshotPath))
            {
                snapshot = JsonSerializer.Deserialize<WebsiteHostingSnapshot>(File.ReadAllText(SnapshotPath),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new WebsiteHostingSnapshot();
            }
        }
        catch (Exception ex)
        {
            // An unreadable answer counts as no hosting.
            SimpleFileLogger.LogWarning("The website hosting answer " + SnapshotPath + " could not be read; hosting counts as off.", ex);
            snapshot = new WebsiteHostingSnapshot();
        }
        lock (Gate)
        {
            _snapshot = snapshot;
            _readUtc = DateTime.UtcNow;
        }
    }
}
