/*
 * Decides whether each import column's dropdown choice is settled, and saves those choices per
 * import kind as JSON. ImportMappingRule treats only a High confidence guess as settled and counts
 * a blank caption as unset, which is different from skip. ImportMappingStore writes a map of
 * normalized header keys to captions under local app data and reads it back. Save stores blank
 * choices, and Load drops them so they return as unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary> Pick rule for every import screen's column dropdowns. Unset must not count as skip. </summary>
public static class ImportMappingRule
{
    public const string SkipCaption = "Skip this column";
    public const string NeedsChoice = "Needs your choice";

    public static bool IsConfident(MembershipGuessConfidence confidence) =>
        confidence == MembershipGuessConfidence.High;

    public static bool ColumnNeedsChoice(MembershipGuessConfidence confidence) =>
        !IsConfident(confidence);

    /// <summary>
    /// Returns sureHint when the guess is confident. Otherwise a blank or skip guess gives the bare
    /// NeedsChoice text, and a guess of " Email " gives "Needs your choice. Guessed Email."
    /// </summary>
    public static string ChoiceHint(
        MembershipGuessConfidence confidence,
        string? guessedCaption,
        string sureHint)
    {
        if (!ColumnNeedsChoice(confidence))
        {
            return sureHint ?? string.Empty;
        }

        string guessed = (guessedCaption ?? string.Empty).Trim();
        if (guessed.Length == 0 || IsSkip(guessed))
        {
            return NeedsChoice;
        }

        return $"Needs your choice. Guessed {guessed}.";
    }

    /// <summary>
    /// A whitespace-only caption is unset, while "Skip this column" counts as a selection, so
    /// skipping is never mistaken for an unanswered column.
    /// </summary>
    public static bool HasSelection(string? caption) => !string.IsNullOrWhiteSpace(caption);

    /// <summary>
    /// Treats "Ignore" the same as the skip caption, ignoring case and surrounding spaces.
    /// </summary>
    public static bool IsSkip(string? caption)
    {
        string trimmed = (caption ?? string.Empty).Trim();
        return string.Equals(trimmed, SkipCaption, StringComparison.OrdinalIgnoreCase)
               || string.Equals(trimmed, "Ignore", StringComparison.OrdinalIgnoreCase);
    }

    public static int UnsetCount(IEnumerable<string?> captions)
    {
        int n = 0;
        // A null sequence counts as zero unset columns.
        foreach (string? caption in captions ?? Array.Empty<string?>())
        {
            if (!HasSelection(caption))
            {
                n++;
            }
        }

        return n;
    }
}

/// <summary>
/// Remembers the column choices per import type (people, giving, …).
/// Each staff computer keeps its own copy under AppData.
/// </summary>
public static class ImportMappingStore
{
    public static string PathFor(ImportKind kind)
    {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // A kind named Giving yields import-map-giving.json inside a PrineZo folder.
        string file = "import-map-" + kind.ToString().ToLowerInvariant() + ".json";
        return Path.Combine(folder, "PrineZo", file);
    }

    public static Dictionary<string, string> Load(string path)
    {
        // Keys are compared ordinally after HeaderKey normalization, so two stored headers that
        // normalize alike collapse into one, and the later one wins.
        Dictionary<string, string> bucket = new Dictionary<string, string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            return bucket;
        }

        try
        {
            string json = File.ReadAllText(path);
            Dictionary<string, string>? data = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            if (data == null)
            {
                return bucket;
            }

            foreach (KeyValuePair<string, string> item in data)
            {
                if (string.IsNullOrWhiteSpace(item.Value))
                {
                    continue;
                }

                // Keys are normalized again on load, so they line up with keys built by Save.
                bucket[MembershipText.HeaderKey(item.Key)] = item.Value;
            }
        }
        catch (Exception error)
        {
            // Any read or parse failure is logged, and whatever entries were collected before it
            // are returned instead of throwing.
            SimpleFileLogger.LogError("Import map could not be read", error);
        }

        return bucket;
    }

    public static void Save(string path, IReadOnlyDictionary<string, string>? fields)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }

        Dictionary<string, string> bucket = new Dictionary<string, string>(StringComparer.Ordinal);
        if (fields != null)
        {
            foreach (KeyValuePair<string, string> item in fields)
            {
                string key = MembershipText.HeaderKey(item.Key);
                // Headers that normalize to an empty key are dropped because they could not be
                // matched back to a column.
                if (key.Length == 0)
                {
                    continue;
                }

                // A null choice is stored as blank, which Load reads back as unset.
                bucket[key] = item.Value ?? string.Empty;
            }
        }

        string? folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            // The PrineZo folder may not exist on first save.
            Directory.CreateDirectory(folder);
        }

        // Unlike Load, write failures here are not caught and reach the caller.
        File.WriteAllText(path, JsonSerializer.Serialize(bucket));
    }
}
