// PrineZo · ANNOUNCEMENT SLIDE MATCHING
//
// "Could these two be the same slide, seen from two angles?" Identity is what
// both sides can see: the marker the generated pass wrote on the slide, and
// its title. Zero candidates means "insert".
namespace PrineZo;

using System;
using System.Collections.Generic;

public static class AnnouncementSlideMatch
{
    // The marker wins over the title. A marker whose kind disagrees with a
    // one-per-deck kind is ignored. A kind and title match is returned at
    // once; otherwise the first same-kind (non-event) entity, then the first
    // same-title entity of the seen kind, then a match by number.
    public static AnnouncementPlannedSlide? Find(IReadOnlyList<AnnouncementPlannedSlide>? plan, AnnouncementSeenSlide? seen)
    {
        if (plan is null || seen is null) { return null; }

        // kind is only meaningful when the marker parses; it is read below only while tagged
        // holds.
        var tagged = AnnouncementSlideIdentity.TryToken(seen.Marker, out var kind);
        // A one-per-deck slide whose marker names another kind is treated as if it had no marker.
        if (tagged
            && AnnouncementSlideIdentity.OnePerDeck(seen.Kind)
            && seen.Kind != kind)
        {
            tagged = false;
        }

        AnnouncementPlannedSlide? sameKind = null;
        AnnouncementPlannedSlide? sameTitle = null;
        foreach (var entity in plan)
        {
            if (entity is null) { continue; }

            var titled = SameTitle(entity.Title, seen.Title);
            var kinded = tagged && entity.Kind == kind;
            if (kinded && titled) { return entity; }
            // Event slides are not unique, so a bare kind match never picks one.
            if (kinded && kind != AnnouncementSlideKind.Event && sameKind is null) { sameKind = entity; }
            // The title fallback uses the seen slide's own kind, not the marker's.
            if (titled && entity.Kind == seen.Kind && sameTitle is null) { sameTitle = entity; }
        }
        if (sameKind is not null) { return sameKind; }
        if (sameTitle is not null) { return sameTitle; }

        // A tagged event slide without a title match is matched by its number.
        if (tagged && kind == AnnouncementSlideKind.Event)
        {
            foreach (var entity in plan)
            {
                if (entity is not null && entity.Kind == AnnouncementSlideKind.Event
                    && entity.SourceNumber == seen.Number && entity.SourceNumber > 0)
                {
                    return entity;
                }
            }
        }

        foreach (var entity in plan)
        {
            if (entity is not null
                && entity.SourceNumber == seen.Number
                && entity.SourceNumber > 0
                && entity.Kind == seen.Kind
                && seen.Kind != AnnouncementSlideKind.Event)
            {
                return entity;
            }
        }
        return null;
    }

    private static bool SameTitle(string? left, string? right)
    {
        // Blank titles never match, even each other.
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right)) { return false; }
        return string.Equals(
            UpcomingEventPlanner.NormalizeTitle(left),
            UpcomingEventPlanner.NormalizeTitle(right),
            StringComparison.OrdinalIgnoreCase);
    }
}
