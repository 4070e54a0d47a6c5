/*
 * Holds the data shapes for the service-order advance, helpers for planned times of day, and a
 * parser that turns ProPresenter JSON into named cues with trigger paths. Times are kept within
 * one day: TimeSpan values are clamped or rejected outside 00:00–23:59, and whole minutes run from
 * 0 to 1439. Playlist cues come from each playlist item and presentation cues from each slide
 * group. Combine lists the playlist cues before the presentation cues. Blank or malformed JSON
 * gives an empty list, not an exception.
 */
using System.Globalization;
using System.Text.Json;

namespace PrineZo;

/// <summary>How a service-order control is shown.</summary>
public readonly record struct ServiceOrderChrome(bool Visible, bool Enabled, string Note);

/// <summary>One step of the service-order advance.</summary>
public sealed class ServiceOrderAdvanceStep
{
    public bool RememberFired { get; init; }

    public string LogLine { get; init; } = string.Empty;

    public bool WriteLog { get; init; }

    public string Code { get; init; } = string.Empty;
    public string TriggerPath { get; init; } = string.Empty;
    public string ItemTitle { get; init; } = string.Empty;
    public string FiredKey { get; init; } = string.Empty;
}

/// <summary>What the service-order advance needs to know to decide its next step.</summary>
public sealed class ServiceOrderAdvanceRequest
{
    public bool Enabled { get; init; }
    public bool ServiceLive { get; init; }
    public bool StaffStarted { get; init; }
    public bool Paused { get; init; }
    public DateTime Now { get; init; }
    public DateTime ServiceDate { get; init; }
    public int PlanId { get; init; }
    public string Software { get; init; } = string.Empty;
    public string Actor { get; init; } = "Staff";
    /// <summary>
    /// These three have no initialiser, so they are null unless the caller sets them.
    /// </summary>
    public IReadOnlyList<WorshipPlanItem> Items { get; init; }
    public IReadOnlyList<ServiceOrderCue> Cues { get; init; }
    public IReadOnlyCollection<string> Fired { get; init; }
}

/// <summary>One deck cue in a planned song.</summary>
public sealed class ServiceOrderCue
{
    public string Name { get; init; } = string.Empty;
    public string TriggerPath { get; init; } = string.Empty;
}

/// <summary>Planned times of day: parsing, display and whole minutes.</summary>
public static class ServiceOrderClock
{
    /// <summary>
    /// One planned time, read first in the current culture, then in the invariant culture,
    /// and last as a time span within one day.
    /// </summary>
    public static bool TryParse(string? text, out TimeSpan timeOfDay)
    {
        timeOfDay = default;
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0) return false;
        // NoCurrentDateDefault means text that has only a time takes a fixed date rather than
        // today, so only the time-of-day part is used.
        if (DateTime.TryParse(trimmed, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var clock)
            || DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out clock))
        {
            timeOfDay = clock.TimeOfDay;
            return timeOfDay >= TimeSpan.Zero && timeOfDay < TimeSpan.FromDays(1);
        }
        // Fallback for span text that DateTime rejects; spans of one day or more, or negative
        // spans, are refused.
        if (TimeSpan.TryParse(trimmed, CultureInfo.InvariantCulture, out var span)
            && span >= TimeSpan.Zero && span < TimeSpan.FromDays(1))
        {
            timeOfDay = span;
            return true;
        }
        return false;
    }

    public static string Format(TimeSpan? timeOfDay)
    {
        if (!timeOfDay.HasValue) return string.Empty;
        var clamped = timeOfDay.Value;
        if (clamped < TimeSpan.Zero) clamped = TimeSpan.Zero;
        // Values of 24 hours or more show as 23:59, and negative ones show as midnight.
        if (clamped >= TimeSpan.FromDays(1)) clamped = TimeSpan.FromDays(1).Subtract(TimeSpan.FromMinutes(1));
        return (DateTime.Today + clamped).ToString("t", CultureInfo.CurrentCulture);
    }

    public static int? ToMinutes(TimeSpan? timeOfDay)
    {
        if (!timeOfDay.HasValue) return null;
        // Half minutes round up, so 01:30:30 (90.5 minutes) gives 91, and the result is clamped to
        // 0–1439.
        var minutes = (int)Math.Round(timeOfDay.Value.TotalMinutes, MidpointRounding.AwayFromZero);
        return minutes < 0 ? 0 : minutes > 1439 ? 1439 : minutes;
    }

    public static TimeSpan? FromMinutes(int? minutes)
        => minutes is >= 0 and <= 1439 ? TimeSpan.FromMinutes(minutes.Value) : null;
}

/// <summary>Reads the cues of a ProPresenter playlist or presentation.</summary>
public static class ServiceOrderCueParser
{
    public static string? FindPlaylistId(string? playlistsJson, string? playlistName)
    {
        var name = (playlistName ?? string.Empty).Trim();
        if (name.Length == 0) return null;
        foreach (var (id, title) in ProPresenterPlaylistJson.ParseNamedIds(playlistsJson))
        {
            // Returns the first playlist whose title matches the name; entries with an empty id
            // are skipped.
            if (id.Length > 0 && WorshipSongMatch.Same(title, name)) return id;
        }
        return null;
    }

    /// <summary>ProPresenter 7 keeps each planned song's cues on its playlist item.</summary>
    public static IReadOnlyList<ServiceOrderCue> FromPlaylist(
        string? playlistId, string? json)
    {
        var cues = new List<ServiceOrderCue>();
        if (!TryDocument(json, out var document)) return cues;
        using (document)
        {
            var root = document.RootElement;
            var listId = (playlistId ?? string.Empty).Trim();
            // With no id passed in, the playlist's own id.uuid is used. If it is still empty, no
            // trigger path can be built, so the result is empty.
            if (listId.Length == 0 && root.TryGetProperty("id", out var listIdentity)
                && listIdentity.ValueKind == JsonValueKind.Object)
                listId = Text(listIdentity, "uuid");
            if (listId.Length == 0
                || !root.TryGetProperty("items", out var items) || items.ValueKind != JsonValueKind.Array) return cues;
            var fallback = 0;
            foreach (var item in items.EnumerateArray())
            {
                var name = string.Empty;
                // The running position is used unless the item carries its own non-negative
                // id.index.
                var index = fallback;
                if (item.ValueKind == JsonValueKind.Object
                    && item.TryGetProperty("id", out var identity) && identity.ValueKind == JsonValueKind.Object)
                {
                    name = Text(identity, "name");
                    if (identity.TryGetProperty("index", out var raw) && raw.TryGetInt32(out var position) && position >= 0) index = position;
                }
                // The name is taken from the item itself only when id.name is missing or blank.
                if (name.Length == 0 && item.ValueKind == JsonValueKind.Object) name = Text(item, "name");
                if (name.Length > 0)
                    cues.Add(new()
                    {
                        Name = name,
                        TriggerPath = ProPresenterClient.PlaylistItemTriggerPath(listId, index)
                    });
                // Counts every item, including ones skipped for having no name, so the fallback
                // index stays equal to the array position.
                fallback++;
            }
        }
        return cues;
    }

    /// <summary>Songs without planned cues still carry every deck cue in ProPresenter 7.</summary>
    public static IReadOnlyList<ServiceOrderCue> FromPresentation(string? json)
    {
        var cues = new List<ServiceOrderCue>();
        if (!TryDocument(json, out var document)) return cues;
        using (document)
        {
            var root = document.RootElement;
            var presentation = root;
            // Accepts either a bare presentation or one wrapped in a "presentation" property.
            if (root.TryGetProperty("presentation", out var nested) && nested.ValueKind == JsonValueKind.Object)
                presentation = nested;
            var presentationId = string.Empty;
            if (presentation.TryGetProperty("id", out var identity) && identity.ValueKind == JsonValueKind.Object)
                presentationId = Text(identity, "uuid");
            if (!presentation.TryGetProperty("groups", out var groups) || groups.ValueKind != JsonValueKind.Array)
                return cues;
            var index = 0;
            foreach (var group in groups.EnumerateArray())
            {
                var name = Text(group, "name");
                if (name.Length > 0)
                    cues.Add(new()
                    {
                        Name = name,
                        TriggerPath = ProPresenterClient.PresentationCueTriggerPath(presentationId, index)
                    });
                // Unnamed groups still advance the index, so each cue keeps its group's position
                // in the array.
                index++;
            }
        }
        return cues;
    }

    public static IReadOnlyList<ServiceOrderCue> Combine(
        string? playlistId, string? playlistJson, string? presentationJson)
    {
        var cues = new List<ServiceOrderCue>();
        // Playlist cues come first, so a lookup by name finds a playlist cue before a presentation
        // cue of the same name.
        cues.AddRange(FromPlaylist(playlistId, playlistJson));
        cues.AddRange(FromPresentation(presentationJson));
        return cues;
    }

    /// <summary>
    /// Gives a trimmed string, or empty when the element is not an object, the property is missing,
    /// or it is not a JSON string.
    /// </summary>
    private static string Text(JsonElement element, string name)
    {
        return element.ValueKind == JsonValueKind.Object
               && element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String
            ? (value.GetString() ?? string.Empty).Trim()
            : string.Empty;
    }

    private static bool TryDocument(string? json, out JsonDocument document)
    {
        // On false the document is null; on true the caller owns it and must dispose it, which
        // both callers do with using.
        document = null!;
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            document = JsonDocument.Parse(json);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }
}
