using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// How many AI Writing messages each church has created. The AI provider bills the church,
/// and this only counts them, so every office can see what the feature spends. No cap, no
/// block — counting only.
/// </summary>
public static class AiWritingUsage
{
    /// <summary>
    /// A machine-wide data folder, so every user on the computer adds to the same file.
    /// </summary>
    public static string DefaultPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "PrineZo", "ai-writing-usage.json");

    /// <summary>
    /// Locks only within this process; another process writing the file at the same moment is not
    /// held back.
    /// </summary>
    private static readonly object Gate = new();

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private sealed class UsageRow
    {
        public int ChurchId { get; set; }
        public int Drafts { get; set; }
        public int Improvements { get; set; }
    }

    private sealed class UsageFile
    {
        public List<UsageRow> Churches { get; set; } = new();
    }

    /// <summary>Add one use for a church. Counting never gets in the way of a message.</summary>
    public static void Record(int churchId, bool draft, string path = null)
    {
        // Any failure, such as no rights to the folder, is swallowed: a count can be lost but the
        // message is still kept.
        try
        {
            var file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path;
            lock (Gate)
            {
                // The whole file is read, counted and rewritten each time.
                var old = File.Exists(file) ? File.ReadAllText(file) : string.Empty;
                var next = Add(old, churchId, draft);
                var folder = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(file, next);
            }
        }
        catch (Exception)
        {
            // Counting is not worth a failed message.
        }
    }

    /// <summary>Pure: the same text, counted. Tests use this without touching a file.</summary>
    public static string Add(string json, int churchId, bool draft)
    {
        var data = Read(json);
        UsageRow row = null;
        foreach (var each in data.Churches)
        {
            // The first matching row takes the count; any duplicate rows are left as they are.
            if (each != null && each.ChurchId == churchId)
            {
                row = each;
                break;
            }
        }
        if (row == null)
        {
            row = new UsageRow { ChurchId = churchId };
            data.Churches.Add(row);
        }

        if (draft)
            row.Drafts++;
        else
            row.Improvements++;

        return JsonSerializer.Serialize(data, JsonOptions);
    }

    public static int Count(string json, int churchId, bool draft)
    {
        var data = Read(json);
        foreach (var row in data.Churches)
        {
            if (row != null && row.ChurchId == churchId)
                return draft ? row.Drafts : row.Improvements;
        }
        return 0;
    }

    private static UsageFile Read(string json)
    {
        // Empty, malformed or rowless JSON starts from zero, so the next Record overwrites a
        // broken file with a fresh count.
        if (string.IsNullOrWhiteSpace(json))
            return new UsageFile();
        try
        {
            var data = JsonSerializer.Deserialize<UsageFile>(json, JsonOptions);
            if (data?.Churches == null)
                return new UsageFile();
            // Null rows are dropped here and so vanish on the next save.
            data.Churches.RemoveAll(row => row == null);
            return data;
        }
        catch (JsonException)
        {
            return new UsageFile();
        }
    }
}
