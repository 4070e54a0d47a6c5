using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo;

/// <summary>The church's two website backup jobs: the site's database, and its files.</summary>
public sealed class WebsiteBackupJobs
{
    public WebsiteBackupSchedule Database { get; set; } = new WebsiteBackupSchedule { Include = "database" };
    public WebsiteBackupSchedule Files { get; set; } = new WebsiteBackupSchedule { Include = "full" };
}

/// <summary>Plain rules for website backup schedules.</summary>
public static class WebsiteBackupRules
{
    /// <summary>never, daily, weekly, monthly or with-database; anything else is never.</summary>
    public static string NormalizeFrequency(string? frequency)
    {
        string word = (frequency ?? string.Empty).Trim().ToLowerInvariant();
        return word is "daily" or "weekly" or "monthly" or "with-database" ? word : "never";
    }

    /// <summary>database (the site's database only), uploads or full; anything else is database.</summary>
    public static string NormalizeInclude(string? include)
    {
        string word = (include ?? string.Empty).Trim().ToLowerInvariant();
        return word is "uploads" or "full" ? word : "database";
    }

    /// <summary>True when the job takes the site's files (uploads or the full site).</summary>
    public static bool IsFilesInclude(string? include) => NormalizeInclude(include) != "database";

    /// <summary>Only quarter hours are offered: a stored minute falls back to the quarter it is in.</summary>
    public static int SnapMinute(int minute) => Math.Clamp(minute, 0, 59) / 15 * 15;

    /// <summary>The latest time the job was meant to run at or before localNow.</summary>
    public static DateTime SlotStart(WebsiteBackupSchedule schedule, DateTime localNow)
        => BackupScheduleRules.SlotStart(new BackupSchedule
        {
            Frequency = NormalizeFrequency(schedule.Frequency),
            Hour = schedule.Hour,
            Minute = SnapMinute(schedule.Minute),
            Weekday = schedule.Weekday,
            MonthDay = schedule.MonthDay
        }, localNow);

    /// <summary>
    /// Due when a daily, weekly or monthly slot has passed since the last good run. Jobs that
    /// run with the database backup, or never, are not due by the clock.
    /// </summary>
    public static bool IsDue(WebsiteBackupSchedule? schedule, DateTime localNow, DateTime? lastRunLocal)
    {
        if (schedule == null || !schedule.Enabled) return false;
        string frequency = NormalizeFrequency(schedule.Frequency);
        if (frequency is "never" or "with-database") return false;
        DateTime slot = SlotStart(schedule, localNow);
        return localNow >= slot && (lastRunLocal == null || lastRunLocal.Value < slot);
    }

    /// <summary>True when any run (good or not) was already tried in the current slot.</summary>
    public static bool TriedThisSlot(WebsiteBackupSchedule schedule, DateTime localNow)
    {
        if (schedule == null || !DateTime.TryParse(schedule.LastRunUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime tried)) return false;
        return tried.ToLocalTime() >= SlotStart(schedule, localNow);
    }
}

/// <summary>Per-church website backup jobs, kept in the app's data folder beside the database schedule.</summary>
public static class WebsiteBackupScheduleStore
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    public static string FileName(int churchId) => "website-backup-" + churchId.ToString(CultureInfo.InvariantCulture) + ".json";

    public static WebsiteBackupJobs ReadJobs(int churchId)
    {
        try
        {
            string path = PrineZoDataFolder.NewestExisting(FileName(churchId));
            if (!File.Exists(path)) return new WebsiteBackupJobs();
            WebsiteBackupJobs jobs = JsonSerializer.Deserialize<WebsiteBackupJobs>(File.ReadAllText(path), JsonOptions) ?? new WebsiteBackupJobs();
            jobs.Database ??= new WebsiteBackupSchedule { Include = "database" };
            jobs.Files ??= new WebsiteBackupSchedule { Include = "full" };
            jobs.Database.Places ??= new List<WebsiteBackupPlace>();
            jobs.Files.Places ??= new List<WebsiteBackupPlace>();
            return jobs;
        }
        catch (Exception)
        {
            // A broken file gives default jobs (both off) rather than an error.
            return new WebsiteBackupJobs();
        }
    }

    /// <summary>The one job the website backup window edits: the database job, unless only the files job is on.</summary>
    public static WebsiteBackupSchedule Read(int churchId)
    {
        WebsiteBackupJobs jobs = ReadJobs(churchId);
        return !jobs.Database.Enabled && jobs.Files.Enabled ? jobs.Files : jobs.Database;
    }

    /// <summary>Saves one job into the slot its Include names.</summary>
    public static bool TrySave(int churchId, WebsiteBackupSchedule schedule)
    {
        if (schedule == null) return false;
        WebsiteBackupJobs jobs = ReadJobs(churchId);
        if (WebsiteBackupRules.IsFilesInclude(schedule.Include)) jobs.Files = schedule; else jobs.Database = schedule;
        return TrySaveJobs(churchId, jobs);
    }

    public static bool TrySaveJobs(int churchId, WebsiteBackupJobs jobs)
    {
        if (jobs == null) return false;
        foreach (WebsiteBackupSchedule schedule in new[] { jobs.Database, jobs.Files })
        {
            if (schedule == null) continue;
            schedule.Frequency = WebsiteBackupRules.NormalizeFrequency(schedule.Frequency);
            schedule.Hour = Math.Clamp(schedule.Hour, 0, 23);
            schedule.Minute = WebsiteBackupRules.SnapMinute(schedule.Minute);
            schedule.Weekday = Math.Clamp(schedule.Weekday, 0, 6);
            schedule.MonthDay = schedule.MonthDay < 1 ? 1 : Math.Clamp(schedule.MonthDay, 1, 28);
            schedule.DailyKeep = BackupRetention.ClampCount(schedule.DailyKeep);
            schedule.WeeklyKeep = BackupRetention.ClampCount(schedule.WeeklyKeep);
            schedule.MonthlyKeep = BackupRetention.ClampCount(schedule.MonthlyKeep);
            schedule.Places = (schedule.Places ?? new List<WebsiteBackupPlace>())
                .Where(place => place != null && !string.IsNullOrWhiteSpace(place.Path))
                .Select(place => new WebsiteBackupPlace { Path = place.Path.Trim(), Checked = place.Checked })
                .ToList();
        }
        return PrineZoDataFolder.TryWriteText(FileName(churchId), JsonSerializer.Serialize(jobs, JsonOptions));
    }

    /// <summary>
    /// A job with no places yet gets the database backup's folders (its main folder, then its
    /// other locations), each ticked, so a first website backup goes where the database one goes.
    /// </summary>
    public static void EnsurePlaces(WebsiteBackupSchedule schedule, BackupSchedule database)
    {
        if (schedule == null) return;
        schedule.Places ??= new List<WebsiteBackupPlace>();
        if (schedule.Places.Count > 0) return;
        var folders = new List<string>();
        string main = database != null && !string.IsNullOrWhiteSpace(database.Folder) ? database.Folder.Trim() : BackupNames.DefaultFolder();
        folders.Add(main);
        foreach (BackupLocation location in database?.Locations ?? new List<BackupLocation>())
        {
            if (location == null || string.IsNullOrWhiteSpace(location.Path)) continue;
            if (!folders.Contains(location.Path.Trim(), StringComparer.OrdinalIgnoreCase)) folders.Add(location.Path.Trim());
        }
        foreach (string folder in folders.Where(folder => folder.Length > 0))
        {
            schedule.Places.Add(new WebsiteBackupPlace { Path = folder, Checked = true });
        }
    }
}
