using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Which of the six built-in team slides a church wants at all. A team the
/// church switches off never gets a slide; a team the church has never chosen
/// about follows its default.
/// </summary>
public static class TeamSlideChoices
{
    /// <summary>
    /// The row in the announcement-slide notes table that carries the ticks.
    /// Each tick is a row of its own, keyed by the team it belongs to.
    /// </summary>
    public const string NotesKey = "team-slides";

    public const string Nursery = "nursery";
    public const string Security = "security";
    public const string Deacons = "deacons";
    public const string Trustees = "trustees";
    public const string Staff = "staff";
    public const string Military = "military";

    /// <summary>
    /// The keys in the order the page shows their tick boxes.
    /// </summary>
    public static readonly string[] Keys = { Nursery, Security, Deacons, Trustees, Staff, Military };

    /// <summary>
    /// Which slides a church that has never opened the tick boxes gets:
    /// Nursery, Security, Deacons and Military are on; Trustees and Staff stay
    /// out until the church asks for them.
    /// </summary>
    public static bool DefaultOn(string teamKey) => teamKey is Nursery or Security or Deacons or Military;

    /// <summary>
    /// Which team a preview slide is about. Empty for any key that is not one
    /// of the team slides.
    /// </summary>
    public static bool TryPreviewTeam(string? previewKey, out string teamKey)
    {
        teamKey = previewKey switch
        {
            Nursery => Nursery,
            Security => Security,
            "deacon" => Deacons,
            Trustees => Trustees,
            Staff => Staff,
            Military => Military,
            _ => string.Empty,
        };
        return teamKey.Length > 0;
    }

    /// <summary>
    /// Read the ticks out of the repository's notes rows. A team that has
    /// no row yet keeps its default rather than silently switching off; a stored
    /// value that is neither "1" nor "0" is treated as not saying anything.
    /// </summary>
    public static Dictionary<string, bool> FromNotes(IReadOnlyDictionary<string, string>? notes)
    {
        var choices = new Dictionary<string, bool>(StringComparer.Ordinal);
        foreach (var key in Keys)
        {
            var included = DefaultOn(key);
            if (notes != null && notes.TryGetValue(key, out var raw))
            {
                if (raw == "1") included = true;
                else if (raw == "0") included = false;
            }
            choices[key] = included;
        }
        return choices;
    }

    /// <summary>
    /// Whether the church may broadcast a slide. Every preview slide that is not
    /// one of the team slides is not governed by the ticks and is always
    /// allowed.
    /// </summary>
    public static bool ChurchIncludes(IReadOnlyDictionary<string, bool>? choices, string? previewKey)
    {
        // Slides that are not team slides are never governed by the ticks.
        if (!TryPreviewTeam(previewKey, out var teamKey)) return true;
        // A team missing from the choices falls back to its default, not to off.
        return choices != null && choices.TryGetValue(teamKey, out var included)
            ? included
            : DefaultOn(teamKey);
    }

    /// <summary>
    /// Switch off each team slide the church does not include. Other slides are
    /// left as they are.
    /// </summary>
    public static void ApplyCeiling(IList<AnnouncementPreviewSlide>? slides,
        IReadOnlyDictionary<string, bool>? choices)
    {
        if (slides is null) return;
        foreach (var slide in slides)
        {
            if (slide is null) continue;
            // This only ever switches a slide off. A slide the operator left off stays off even
            // when the church includes it.
            if (!ChurchIncludes(choices, slide.Key)) slide.Included = false;
        }
    }

    /// <summary>
    /// The church's ticks. The teams database is read first; the
    /// announcement-slide notes table is the fallback when it has none.
    /// </summary>
    public static Dictionary<string, bool> Load()
    {
        try
        {
            // A null result means the teams database holds no choices, so the notes table is
            // consulted instead.
            var stored = TeamsDatabase.Instance.TrySlideChoices();
            if (stored != null) return stored;
            return FromNotes(AnnouncementSlideNotesDatabase.Instance.Read(NotesKey));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read team slide choices.", ex);
            // If either store throws, every team gets its default.
            return FromNotes(null);
        }
    }

    /// <summary>
    /// Record one of the ticks, both in the announcement-slide notes and in the
    /// teams database. Returns false when neither could take the change.
    /// </summary>
    public static bool Save(string teamKey, bool included)
    {
        if (!TeamsEditAccess.CanEdit()) return false;
        // Only the six known keys are stored, so an unknown key is rejected before either store is
        // touched.
        if (Array.IndexOf(Keys, teamKey) < 0) return false;
        var notesOk = false;
        try
        {
            notesOk = AnnouncementSlideNotesDatabase.Instance.Save(NotesKey, teamKey,
                included ? "1" : "0");
        }
        catch (Exception ex)
        {
            // A failed notes write is logged and does not stop the teams database write below.
            SimpleFileLogger.LogError("Could not save a team slide choice.", ex);
        }

        var teamOk = TeamsDatabase.Instance.SaveBuiltInSlide(teamKey, included);
        // True if either store took the change, so the two can disagree after a partial failure.
        return notesOk || teamOk;
    }
}
