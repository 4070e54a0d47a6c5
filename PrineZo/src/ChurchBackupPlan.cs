/*
 * Rules for the backup settings. ExternalKind settles which external destination applies, falling
 * back to the older UseLan and UseB2 flags when no known kind is stored. HasPlace uses that kind
 * to decide which field must be filled. IsDue needs a place and then compares the last success
 * with the latest slot from SlotStart. The scope helpers trim and lower-case a scope word before
 * checking which parts it covers.
 */
using System;

namespace PrineZo;

/// <summary>Rules for the backup settings: which external place they use, whether any place
/// is set, when a backup is due, and which parts a scope holds.</summary>
public static class ChurchBackupPlan
{
    public const string Bucket = "bucket";
    public const string LorleVel = "lorlevel";
    public const string Network = "network";
    public const string Sftp = "sftp";

    /// <summary>The plugin cannot restore the website part.</summary>
    public const bool PluginCanRestoreWebsite = false;

    /// <summary>
    /// A null settings object and any unknown stored kind fall through to Bucket.
    /// </summary>
    public static string ExternalKind(ResticBackupSettings settings)
    {
        if (settings == null)
        {
            return Bucket;
        }
        string stored = (settings.ExternalKind ?? string.Empty).Trim().ToLowerInvariant();
        if (stored == LorleVel || stored == Network || stored == Sftp || stored == Bucket)
        {
            return stored;
        }
        // Legacy settings predate bucket/network choice.
        if (settings.UseLan && !settings.UseB2)
        {
            return Network;
        }
        return Bucket;
    }

    public static bool HasPlace(ResticBackupSettings settings)
    {
        if (settings == null)
        {
            return false;
        }
        // A local or USB path alone is enough, whatever the external kind is.
        if (settings.UseLocal && settings.LocalPath.Length > 0)
        {
            return true;
        }
        if (settings.UseUsb && settings.UsbPath.Length > 0)
        {
            return true;
        }
        if (!settings.UseExternal && !settings.UseB2 && !settings.UseLan)
        {
            return false;
        }
        string kind = ExternalKind(settings);
        if (kind == LorleVel)
        {
            // LorleVel needs no path, only one of its flags.
            return settings.UseExternal || settings.UseB2;
        }
        if (kind == Network)
        {
            return settings.LanPath.Length > 0;
        }
        if (kind == Sftp)
        {
            return settings.SftpHost.Length > 0 && settings.SftpUser.Length > 0;
        }
        // Bucket, the remaining kind, needs a bucket name.
        return settings.B2Bucket.Length > 0;
    }

    public static bool IsDue(
        ResticBackupSettings? settings,
        DateTime localNow,
        DateTime? lastSuccessLocal)
    {
        if (!HasPlace(settings) || settings == null)
        {
            return false;
        }
        // Example for a daily plan at 02:00: at 01:30 the slot is yesterday's 02:00, so a success
        // yesterday at 03:00 is not before it and nothing is due; at 02:05 the slot becomes
        // today's 02:00 and the backup is due.
        DateTime slotStart = SlotStart(settings, localNow);
        if (localNow < slotStart)
        {
            return false;
        }
        return lastSuccessLocal == null || lastSuccessLocal.Value < slotStart;
    }

    public static string NormalizeScope(string? scope)
    {
        string word = (scope ?? string.Empty).Trim().ToLowerInvariant();
        if (word == "church" || word == "website" || word == "app")
        {
            return word;
        }
        return "all";
    }

    public static bool IncludesChurch(string? scope)
    {
        string word = (scope ?? string.Empty).Trim().ToLowerInvariant();
        // An empty scope counts as church here, but an unknown word such as "xyz" includes no part
        // at all, even though NormalizeScope would turn it into "all".
        return word.Length == 0 || word == "all" || word == "church";
    }

    public static bool IncludesWebsite(string? scope)
    {
        string word = (scope ?? string.Empty).Trim().ToLowerInvariant();
        return word == "all" || word == "website";
    }

    public static bool IncludesApp(string? scope)
    {
        string word = (scope ?? string.Empty).Trim().ToLowerInvariant();
        return word == "all" || word == "app";
    }

    /// <summary>Does an existing copy's Contains (all, church, website, app) have
    /// what a new Scope asks for: all holds everything; otherwise exact.</summary>
    public static bool CopyHas(string? contains, string? scope)
    {
        string have = NormalizeScope(contains);
        string want = NormalizeScope(scope);
        // Example: a copy holding "all" serves a "website" request, but a copy holding "church"
        // does not serve "all".
        if (have == "all")
        {
            return true;
        }
        return string.Equals(have, want, StringComparison.Ordinal);
    }

    /// <summary>
    /// Weekly slots always fall on Sunday (DayOfWeek 0) and monthly slots on the 1st; any other
    /// frequency is treated as daily. Example: weekly at 02:00 checked on a Sunday at 01:00 gives
    /// the previous Sunday's 02:00.
    /// </summary>
    private static DateTime SlotStart(ResticBackupSettings settings, DateTime localNow)
    {
        int hour = Math.Clamp(settings.Hour, 0, 23);
        int minute = Math.Clamp(settings.Minute, 0, 59);
        string frequency = (settings.Frequency ?? string.Empty).Trim().ToLowerInvariant();
        if (frequency == "weekly")
        {
            int dayOfWeek = (int)localNow.DayOfWeek;
            DateTime slot = localNow.Date.AddDays(-dayOfWeek).AddHours(hour).AddMinutes(minute);
            if (slot > localNow)
            {
                slot = slot.AddDays(-7);
            }
            return slot;
        }
        if (frequency == "monthly")
        {
            DateTime slot = new DateTime(localNow.Year, localNow.Month, 1, hour, minute, 0, localNow.Kind);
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
