/*
 * Loads and saves which planner columns are shown, kept as JSON in a per-machine file, and builds
 * the details cell's text from that choice. Load and Save both use DefaultPath when given a blank
 * path. A missing or unreadable file gives every column on, and a failed save is only logged.
 * Detail joins the length, detail and note parts, leaving out turned-off columns and blank parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>Which columns appear in the planner list — a saved per-machine choice, not per plan.</summary>
public static class PlannerColumns
{
    /// <summary>
    /// Case-insensitive names let a hand-edited file that says "time" still bind to Time.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    /// <summary>Where the choice is kept — next to the other per-machine LorleVel settings.</summary>
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "planner-columns.json");

    public sealed class Choice
    {
        public bool Time { get; set; } = true;
        public bool Length { get; set; } = true;
        public bool Note { get; set; } = true;
        public bool Type { get; set; } = true;

        /// <summary>
        /// Builds a new instance on each read, so a caller that changes the returned choice does
        /// not change later defaults.
        /// </summary>
        public static Choice All { get => new() { Time = true, Length = true, Note = true, Type = true }; }
    }

    public static Choice Load(string? path)
    {
        string target = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        try
        {
            if (!File.Exists(target)) return Choice.All;
            Choice? choice = JsonSerializer.Deserialize<Choice>(File.ReadAllText(target), Json);
            // A file holding the JSON literal null deserializes to null and falls back to every
            // column on.
            return choice ?? Choice.All;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The plan columns could not be read. " + ex.Message);
            return Choice.All;
        }
    }

    public static void Save(Choice choice, string? path)
    {
        string target = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        try
        {
            string? directory = Path.GetDirectoryName(target);
            // The folder is created first because WriteAllText fails when the folder is missing.
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            File.WriteAllText(target, JsonSerializer.Serialize(choice, Json));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The plan columns could not be saved. " + ex.Message);
        }
    }

    /// <summary>The details cell's text. A turned-off column is not joined into it.</summary>
    public static string Detail(Choice choice, string length, string detail, string note)
    {
        List<string> parts = [];
        if (choice.Length) Add(parts, length);
        // The detail part is always joined; only length and note follow the choice.
        Add(parts, detail);
        if (choice.Note) Add(parts, note);
        // Example: length "3:05", empty detail and note "Key G" give "3:05  ·  Key G".
        return string.Join("  ·  ", parts);
    }

    public static string LengthText(int seconds)
    {
        // Zero or negative gives empty text, which Add then drops from Detail.
        if (seconds <= 0) return string.Empty;
        int minutes = seconds / 60;
        int remainder = seconds % 60;
        // Example: 185 seconds gives 3 and 5, so "3:05"; minutes are not capped, so 3700 gives
        // "61:40".
        return minutes.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + remainder.ToString("00", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static void Add(List<string> parts, string? value)
    {
        string text = (value ?? string.Empty).Trim();
        if (text.Length > 0) parts.Add(text);
    }
}
