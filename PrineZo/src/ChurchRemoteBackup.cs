/*
 * Names and tags remote backup copies and decides which copies the retention counts forget.
 * BackupTags builds dated automatic tags, recognizes them with anchored patterns, maps a scope to
 * a part tag, and reads a comma-joined tag list back into a scope or a display label.
 * BackupCopyRetention turns copies into id/time pairs and passes them to
 * BackupRetention.ChooseDeletes, so remote copies follow the same daily, weekly and monthly rules
 * as local ZIPs.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;

/// <summary>One remote backup copy: its id, its tag and its local time.</summary>
public sealed class BackupCopyRef
{
    public string Id { get; init; } = string.Empty;
    public string Tag { get; init; } = string.Empty;
    public DateTime LocalTime { get; init; }
}

public static class BackupTags
{
    public const string PartAll = "part-all";
    public const string PartChurch = "part-church";
    public const string PartWebsite = "part-website";
    public const string PartApp = "part-app";

    /// <summary>
    /// The patterns are anchored at both ends and must match the invariant "yyyy-MM-dd" or
    /// "yyyy-MM" text written by the Auto methods below; case must match exactly.
    /// </summary>
    private static readonly Regex Daily = new Regex(
        "^Auto daily \\d{4}-\\d{2}-\\d{2}$",
        RegexOptions.CultureInvariant | RegexOptions.Compiled);

    private static readonly Regex Weekly = new Regex(
        "^Auto weekly \\d{4}-\\d{2}-\\d{2}$",
        RegexOptions.CultureInvariant | RegexOptions.Compiled);

    private static readonly Regex Monthly = new Regex(
        "^Auto monthly \\d{4}-\\d{2}$",
        RegexOptions.CultureInvariant | RegexOptions.Compiled);

    public static string AutoDaily(DateTime local)
    {
        return "Auto daily " + local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public static string AutoWeekly(DateTime local)
    {
        return "Auto weekly " + local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public static string AutoMonthly(DateTime local)
    {
        return "Auto monthly " + local.ToString("yyyy-MM", CultureInfo.InvariantCulture);
    }

    /// <summary>frequency is weekly, monthly or anything else, which gets the daily tag.</summary>
    public static string ForFrequency(string frequency, DateTime local)
    {
        // Only "weekly" and "monthly" get their own tag; empty or unknown frequencies get the
        // daily tag.
        string word = (frequency ?? string.Empty).Trim().ToLowerInvariant();
        if (word == "weekly")
        {
            return AutoWeekly(local);
        }
        if (word == "monthly")
        {
            return AutoMonthly(local);
        }
        return AutoDaily(local);
    }

    /// <summary>Is a tag one the daily/weekly/monthly scheduler may prune?
    /// Only the dated auto tags qualify; everything else is protected.</summary>
    public static bool IsAutomatic(string? tag)
    {
        // Surrounding spaces are trimmed first, so a padded automatic tag still qualifies.
        string trimmed = (tag ?? string.Empty).Trim();
        return Daily.IsMatch(trimmed) || Weekly.IsMatch(trimmed) || Monthly.IsMatch(trimmed);
    }

    public static string PartFor(string? scope)
    {
        // Unknown or empty scopes map to PartAll.
        string word = (scope ?? string.Empty).Trim().ToLowerInvariant();
        if (word == "website")
        {
            return PartWebsite;
        }
        if (word == "church")
        {
            return PartChurch;
        }
        if (word == "app")
        {
            return PartApp;
        }
        return PartAll;
    }

    /// <summary>Collapse a snapshot's joined tag list to church, website, app or all.</summary>
    public static string Contains(string? joinedTags)
    {
        // Example: "Weekly, part-church, part-website" gives "all". The part-all and part-app tags
        // return as soon as they are seen; a list with no part tags gives "church".
        bool church = false;
        bool website = false;
        foreach (string piece in Pieces(joinedTags))
        {
            if (string.Equals(piece, PartAll, StringComparison.Ordinal))
            {
                return "all";
            }
            if (string.Equals(piece, PartChurch, StringComparison.Ordinal))
            {
                church = true;
            }
            else if (string.Equals(piece, PartWebsite, StringComparison.Ordinal))
            {
                website = true;
            }
            else if (string.Equals(piece, PartApp, StringComparison.Ordinal))
            {
                return "app";
            }
        }
        if (church && website)
        {
            return "all";
        }
        if (website)
        {
            return "website";
        }
        return "church";
    }

    public static string Display(string? joinedTags)
    {
        // Returns the first tag that is not a part tag, or empty when only part tags are present.
        foreach (string piece in Pieces(joinedTags))
        {
            if (!piece.StartsWith("part-", StringComparison.Ordinal))
            {
                return piece;
            }
        }
        return string.Empty;
    }

    private static IEnumerable<string> Pieces(string? joinedTags)
    {
        string text = joinedTags ?? string.Empty;
        // Splits on commas, trims each piece and drops empty ones, yielding lazily.
        foreach (string raw in text.Split(','))
        {
            string trimmed = raw.Trim();
            if (trimmed.Length > 0)
            {
                yield return trimmed;
            }
        }
    }
}

/// <summary>Which remote copies the shared daily/weekly/monthly counts forget.</summary>
public static class BackupCopyRetention
{
    public static IReadOnlyList<string> ChooseForgetIds(
        IReadOnlyList<BackupCopyRef> copies,
        int dailyKeep,
        int weeklyKeep,
        int monthlyKeep,
        bool keepTagged)
    {
        var items = new List<(string Path, DateTime LocalTime)>();
        if (copies != null)
        {
            foreach (BackupCopyRef copy in copies)
            {
                if (copy == null || string.IsNullOrWhiteSpace(copy.Id))
                {
                    continue;
                }
                // With keepTagged, copies without an automatic tag are left out entirely, so they
                // are never forgotten and use up no retention slots.
                if (keepTagged && !BackupTags.IsAutomatic(copy.Tag))
                {
                    continue;
                }
                items.Add((copy.Id, copy.LocalTime));
            }
        }
        // The copy id stands in the path slot and no file is protected; ChooseKept still keeps the
        // newest copy, so even with all three counts at 0 it is never forgotten.
        return BackupRetention.ChooseDeletes(items, dailyKeep, weeklyKeep, monthlyKeep, null);
    }
}
