namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

/// <summary>
/// Turns an exception into a short one-line message that can go to the log or the screen without
/// showing connection details.
/// </summary>
public static class BackupPrivacy
{
    public static string PublicError(Exception exception)
    {
        // A cancelled backup is not an error, so it yields an empty message.
        if (exception is OperationCanceledException)
        {
            return string.Empty;
        }
        string raw = exception?.Message ?? string.Empty;
        // Line breaks become spaces so the message stays on one log line; a null exception gives
        // an empty string here and so takes the generic message below.
        string scrubbed = raw.Replace('\r', ' ').Replace('\n', ' ').Trim();
        // Empty text, or text that looks like it carries a password or a connection string, is
        // replaced as a whole rather than trimmed.
        bool unsafeFragment = scrubbed.Length == 0
            || scrubbed.Contains("Pwd=", StringComparison.OrdinalIgnoreCase)
            || scrubbed.Contains("Password=", StringComparison.OrdinalIgnoreCase)
            || scrubbed.Contains("connection string", StringComparison.OrdinalIgnoreCase);
        if (unsafeFragment)
        {
            return "The database refused the request.";
        }
        // Capped at 180 characters; a 250-character message keeps its first 180.
        return scrubbed.Length > 180 ? scrubbed[..180] : scrubbed;
    }
}

/// <summary>A backup the retention rules keep, with the generation it was kept for.</summary>
public sealed class BackupKeptFile
{
    public string Path { get; init; } = string.Empty;
    public DateTime LocalTime { get; init; }
    /// <summary>
    /// Defaults to daily, the label given to files kept only as the newest or the protected one.
    /// </summary>
    public string Generation { get; init; } = BackupRetention.Daily;
}

/// <summary>Which recent backups to keep. One rule, applied to ZIPs and to
/// remote copies alike.</summary>
public static class BackupRetention
{
    public const string Daily = "daily";
    public const string Weekly = "weekly";
    public const string Monthly = "monthly";

    /// <summary>The default counts: 7 daily, 4 weekly, 12 monthly.</summary>
    public const int DefaultDaily = 7;
    public const int DefaultWeekly = 4;
    public const int DefaultMonthly = 12;

    /// <summary>
    /// Choices offered for each count; ClampCount still accepts any value from 0 to 365.
    /// </summary>
    public static readonly int[] DailyPresets = { 7, 14, 30 };
    public static readonly int[] WeeklyPresets = { 4, 8, 12 };
    public static readonly int[] MonthlyPresets = { 6, 12, 24 };

    public static int ClampCount(int count)
    {
        // Negative counts become 0 (keep none of that generation) and anything over 365 becomes
        // 365.
        return Math.Clamp(count, 0, 365);
    }

    /// <summary>
    /// Reads a count typed in the current culture or, failing that, the invariant one; unreadable
    /// text falls back to the given value, which is clamped too.
    /// </summary>
    public static int ParseCount(string? text, int fallback)
    {
        var trimmed = (text ?? string.Empty).Trim();
        int number;
        if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.CurrentCulture, out number)
            || int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
        {
            return ClampCount(number);
        }
        return ClampCount(fallback);
    }

    /// <summary>Label allocation, new to old: each calendar month keeps its most recent backup
    /// while monthly slots remain, then each ISO week keeps its newest while weekly slots
    /// remain, then each day keeps its newest while daily slots remain.</summary>
    public static IReadOnlyList<BackupKeptFile> ChooseKept(
        IReadOnlyList<(string Path, DateTime LocalTime)> files,
        int dailyKeep,
        int weeklyKeep,
        int monthlyKeep,
        string? alwaysKeepPath)
    {
        // Entries with a blank path are dropped, because paths are the keys of the label map.
        var sorted = new List<(string Path, DateTime LocalTime)>();
        if (files != null)
        {
            foreach (var file in files)
            {
                if (!string.IsNullOrWhiteSpace(file.Path))
                {
                    sorted.Add(file);
                }
            }
        }
        // Newest first so each month, week and day keeps its most recent file; ties on time are
        // broken by path so the choice is repeatable.
        sorted.Sort(CompareNewestFirst);
        // Paths compare without case, so two entries differing only in case share one label.
        var labels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int monthlySlots = ClampCount(monthlyKeep);
        int weeklySlots = ClampCount(weeklyKeep);
        int dailySlots = ClampCount(dailyKeep);
        var countedMonths = new HashSet<int>();
        int has_monthly = 0;
        foreach (var file in sorted)
        {
            if (has_monthly >= monthlySlots)
            {
                break;
            }
            // Year * 12 + month gives each calendar month a distinct key, e.g. March 2024 is
            // 24291.
            int month_key = (file.LocalTime.Year * 12) + file.LocalTime.Month;
            if (countedMonths.Add(month_key))
            {
                labels[file.Path] = Monthly;
                has_monthly++;
            }
        }
        var countedWeeks = new HashSet<int>();
        int has_weekly = 0;
        foreach (var file in sorted)
        {
            if (has_weekly >= weeklySlots)
            {
                break;
            }
            // ISO week and ISO year together, so the last days of December can belong to week 1 of
            // the next year.
            int week_key = WeekKey(file.LocalTime);
            // A file already kept as monthly marks its week as covered without taking a weekly
            // slot, so weekly slots go to other weeks.
            if (labels.ContainsKey(file.Path))
            {
                countedWeeks.Add(week_key);
                continue;
            }
            if (countedWeeks.Add(week_key))
            {
                labels[file.Path] = Weekly;
                has_weekly++;
            }
        }
        var countedDays = new HashSet<int>();
        int has_daily = 0;
        foreach (var file in sorted)
        {
            if (has_daily >= dailySlots)
            {
                break;
            }
            // Year * 400 + day of year is unique per day since DayOfYear never exceeds 366; 1
            // February 2024 is 809632.
            int day_key = file.LocalTime.Year * 400 + file.LocalTime.DayOfYear;
            // A day already holding a monthly or weekly file is counted as covered and no daily
            // slot is spent on it.
            if (labels.ContainsKey(file.Path))
            {
                countedDays.Add(day_key);
            }
            else if (countedDays.Add(day_key))
            {
                labels[file.Path] = Daily;
                has_daily++;
            }
        }
        // The newest backup, and any others with exactly the same time, are always kept even when
        // every count is 0.
        if (sorted.Count > 0)
        {
            DateTime newest = sorted[0].LocalTime;
            foreach (var file in sorted)
            {
                if (file.LocalTime != newest)
                {
                    break;
                }
                if (!labels.ContainsKey(file.Path))
                {
                    labels[file.Path] = Daily;
                }
            }
        }
        // The protected path is kept as daily even if no count left room for it; it is matched
        // without case.
        if (!string.IsNullOrWhiteSpace(alwaysKeepPath))
        {
            foreach (var file in sorted)
            {
                bool isProtected = string.Equals(
                    file.Path,
                    alwaysKeepPath,
                    StringComparison.OrdinalIgnoreCase);
                if (isProtected && !labels.ContainsKey(file.Path))
                {
                    labels[file.Path] = Daily;
                }
            }
        }
        // The result stays newest first, in the sorted order.
        var kept = new List<BackupKeptFile>();
        foreach (var file in sorted)
        {
            string generation;
            if (!labels.TryGetValue(file.Path, out generation))
            {
                continue;
            }
            kept.Add(new BackupKeptFile {
                Path = file.Path,
                LocalTime = file.LocalTime,
                Generation = generation,
            });
        }
        return kept;
    }

    /// <summary>The files to delete, oldest first (same labels and protected file as above).</summary>
    public static IReadOnlyList<string> ChooseDeletes(
        IReadOnlyList<(string Path, DateTime LocalTime)> files,
        int dailyKeep,
        int weeklyKeep,
        int monthlyKeep,
        string? alwaysKeepPath)
    {
        // Runs the same selection as ChooseKept so the kept and deleted sets never disagree.
        var keptPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var kept in ChooseKept(files, dailyKeep, weeklyKeep, monthlyKeep, alwaysKeepPath))
        {
            keptPaths.Add(kept.Path);
        }
        var removable = new List<(string Path, DateTime LocalTime)>();
        if (files != null)
        {
            foreach (var file in files)
            {
                if (!string.IsNullOrWhiteSpace(file.Path) && !keptPaths.Contains(file.Path))
                {
                    removable.Add(file);
                }
            }
        }
        // Oldest first, so if deleting stops part way the newest removable files are the ones
        // left.
        removable.Sort((left, right) => left.LocalTime.CompareTo(right.LocalTime));
        var deletePaths = new List<string>(removable.Count);
        foreach (var file in removable)
        {
            // A second guard on the protected path; with a null path this is never true, so
            // nothing is skipped.
            bool isProtected = string.Equals(file.Path, alwaysKeepPath, StringComparison.OrdinalIgnoreCase);
            if (!isProtected)
            {
                deletePaths.Add(file.Path);
            }
        }
        return deletePaths;
    }

    private static int CompareNewestFirst((string Path, DateTime LocalTime) left, (string Path, DateTime LocalTime) right)
    {
        int timeOrder = right.LocalTime.CompareTo(left.LocalTime);
        if (timeOrder != 0)
        {
            return timeOrder;
        }
        return string.Compare(right.Path, left.Path, StringComparison.OrdinalIgnoreCase);
    }

    private static int WeekKey(DateTime localTime)
    {
        // ISO 8601: the week (and its year) is the one holding that week's Thursday.
        DateTime thursday = localTime.Date.AddDays(3 - ((int)localTime.DayOfWeek + 6) % 7);
        int year = thursday.Year;
        int week = (thursday.DayOfYear - 1) / 7 + 1;
        // Year * 100 + week, e.g. ISO week 1 of 2025 is 202501.
        return year * 100 + week;
    }
}

/// <summary>A scheduled backup: a frequency, the time, where it goes, how many recent
/// backups to keep.</summary>
public sealed class BackupSchedule
{
    public bool Enabled { get; set; }
    public string Frequency { get; set; } = "daily";
    public int Hour { get; set; } = 2;
    public int Minute { get; set; }
    public int Weekday { get; set; }
    public int MonthDay { get; set; } = 1;

    /// <summary>The main folder the backup is written to.</summary>
    public string Folder { get; set; } = string.Empty;

    /// <summary>How many recent backups to keep.</summary>
    public int Keep { get; set; } = 14;

    /// <summary>How many of the most recent days to keep, one backup per day — 7 by default.
    /// 0 means keep none of them.</summary>
    public int DailyKeep { get; set; } = BackupRetention.DefaultDaily;

    /// <summary>How many previous weekly backups to keep, one per ISO week — 4 by default.
    /// 0 means keep none of them.</summary>
    public int WeeklyKeep { get; set; } = BackupRetention.DefaultWeekly;

    /// <summary>How many previous monthly backups to keep, one per month — 12 by default.
    /// 0 means keep none of them.</summary>
    public int MonthlyKeep { get; set; } = BackupRetention.DefaultMonthly;

    /// <summary>The older single second folder; cleared when the schedule is saved.</summary>
    public string SecondFolder { get; set; } = string.Empty;

    /// <summary>The places the same backup is written to.</summary>
    public List<BackupLocation> Locations { get; set; } = new();

    /// <summary>The app's record of the last scheduled try (UTC roundtrip), or empty.</summary>
    public string LastRunUtc { get; set; } = string.Empty;

    /// <summary>ok, failed or cancelled — for the window and the log.</summary>
    public string LastResult { get; set; } = string.Empty;

    /// <summary>The file the last ok run wrote.</summary>
    public string LastFile { get; set; } = string.Empty;
}

/// <summary>Pure rules: is a backup due, what frequency to use, which files go.</summary>
public static class BackupScheduleRules
{
    /// <summary>This PC runs the scheduled attempts unless another live PC holds the primary role.</summary>
    public static bool ThisPcRunsSchedule(NotificationPrimaryEffect effect)
    {
        // Every other primary state, including unknown ones, lets this PC run the schedule.
        return effect != NotificationPrimaryEffect.HeldByOtherLive
            && effect != NotificationPrimaryEffect.BlockedByLiveHolder;
    }

    /// <summary>
    /// Due when the latest slot has passed and the last run is missing or earlier than that slot,
    /// so a run missed while the app was closed happens once at the next check.
    /// </summary>
    public static bool IsDue(BackupSchedule? schedule, DateTime localNow, DateTime? lastRunLocal, bool thisPcShouldRun)
    {
        if (schedule == null || !schedule.Enabled || !thisPcShouldRun)
        {
            return false;
        }
        // No main folder means there is nowhere to write, so nothing is due.
        if (string.IsNullOrWhiteSpace(schedule.Folder))
        {
            return false;
        }
        if (string.Equals(NormalizeFrequency(schedule.Frequency), "never", StringComparison.Ordinal))
        {
            return false;
        }
        DateTime slotStart = SlotStart(schedule, localNow);
        if (localNow < slotStart)
        {
            return false;
        }
        return lastRunLocal == null || lastRunLocal.Value < slotStart;
    }

    public static string NormalizeFrequency(string? frequency)
    {
        string word = (frequency ?? string.Empty).Trim().ToLowerInvariant();
        if (word == "never" || word == "weekly" || word == "monthly")
        {
            return word;
        }
        return "daily";
    }

    /// <summary>The files to delete: those past the newest `keep` daily backups.</summary>
    public static IReadOnlyList<string> ChooseDeletes(IReadOnlyList<(string Path, DateTime LocalTime)> files, int keep)
    {
        var items = new List<(string Path, DateTime LocalTime)>();
        if (files != null)
        {
            foreach (var file in files)
            {
                items.Add((file.Path, file.LocalTime));
            }
        }
        // Any keep below 1 becomes 0 daily slots; the newest file still survives because
        // ChooseKept always keeps it.
        int daily = keep < 1 ? 0 : keep;
        // Weekly and monthly counts are 0 here, so only one file per recent day is kept.
        return BackupRetention.ChooseDeletes(items, daily, 0, 0, null);
    }

    /// <summary>The latest slot at or before localNow: the most recent time-of-day, week or
    /// month the schedule was supposed to run.</summary>
    public static DateTime SlotStart(BackupSchedule schedule, DateTime localNow)
    {
        int hour = Math.Clamp(schedule.Hour, 0, 23);
        int minute = Math.Clamp(schedule.Minute, 0, 59);
        string frequency = NormalizeFrequency(schedule.Frequency);
        if (frequency == "weekly")
        {
            int weekday = Math.Clamp(schedule.Weekday, 0, 6);
            int dayOfWeek = (int)localNow.DayOfWeek;
            // Days since the chosen weekday (0 = Sunday); on a Wednesday (3) with weekday 1 this
            // is 2.
            int daysBack = (7 + dayOfWeek - weekday) % 7;
            DateTime slot = localNow.Date.AddDays(-daysBack).AddHours(hour).AddMinutes(minute);
            // When today is the chosen weekday but the time has not come yet, the slot is the one
            // a week earlier.
            if (slot > localNow)
            {
                slot = slot.AddDays(-7);
            }
            return slot;
        }
        if (frequency == "monthly")
        {
            // Days above 28 are capped so the slot exists in every month, February included.
            int monthDay = schedule.MonthDay < 1 ? 1 : Math.Clamp(schedule.MonthDay, 1, 28);
            // Keeps localNow's Kind so the comparison with localNow is like for like.
            DateTime slot = new DateTime(localNow.Year, localNow.Month, monthDay, hour, minute, 0, localNow.Kind);
            if (slot > localNow)
            {
                slot = slot.AddMonths(-1);
            }
            return slot;
        }
        DateTime daily = localNow.Date.AddHours(hour).AddMinutes(minute);
        if (daily > localNow)
        {
            daily = daily.AddDays(-1);
        }
        return daily;
    }
}

/// <summary>Per-church schedule storage in the app's data folder.</summary>
public static class BackupScheduleStore
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    public static string FileName(int churchId)
    {
        return "backup-schedule-" + churchId.ToString(CultureInfo.InvariantCulture) + ".json";
    }

    public static BackupSchedule Read(int churchId)
    {
        try
        {
            // Whichever copy of the file NewestExisting picks is read; a missing file gives
            // default settings.
            string path = PrineZoDataFolder.NewestExisting(FileName(churchId));
            if (!File.Exists(path))
            {
                return new BackupSchedule();
            }
            string json = File.ReadAllText(path);
            return JsonSerializer.Deserialize<BackupSchedule>(json, JsonOptions) ?? new BackupSchedule();
        }
        catch (Exception)
        {
            // An unreadable or broken file also gives default settings, with scheduling off,
            // instead of an error.
            return new BackupSchedule();
        }
    }

    public static bool TrySave(int churchId, BackupSchedule schedule)
    {
        // Values are clamped before saving so the stored file always holds usable numbers; the
        // scheduler still clamps on read.
        schedule.Keep = Math.Clamp(schedule.Keep, 1, 365);
        schedule.DailyKeep = BackupRetention.ClampCount(schedule.DailyKeep);
        schedule.WeeklyKeep = BackupRetention.ClampCount(schedule.WeeklyKeep);
        schedule.MonthlyKeep = BackupRetention.ClampCount(schedule.MonthlyKeep);
        // The old single second folder is folded into Locations before being cleared on the next
        // line.
        BackupLocationCopy.AdoptLegacy(schedule);
        schedule.SecondFolder = string.Empty;
        // Blank locations are removed before the trim below, which would otherwise meet a null
        // path.
        schedule.Locations.RemoveAll(item => item == null || string.IsNullOrWhiteSpace(item.Path));
        foreach (var location in schedule.Locations)
        {
            location.Path = location.Path.Trim();
        }
        schedule.Hour = Math.Clamp(schedule.Hour, 0, 23);
        schedule.Minute = Math.Clamp(schedule.Minute, 0, 59);
        schedule.Weekday = Math.Clamp(schedule.Weekday, 0, 6);
        schedule.MonthDay = schedule.MonthDay < 1 ? 1 : Math.Clamp(schedule.MonthDay, 1, 28);
        schedule.Frequency = BackupScheduleRules.NormalizeFrequency(schedule.Frequency);
        string json = JsonSerializer.Serialize(schedule, JsonOptions);
        return PrineZoDataFolder.TryWriteText(FileName(churchId), json);
    }
}
