/*
 * Describes the three milestone kinds (wedding, funeral and baptism), the milestone record, and
 * the text and requests built from a record. MilestoneCatalog holds the fixed list of kinds with
 * their roles and default slide decks, plus shared helpers that build names, titles, locations and
 * Sunday dates. MilestoneFeeds uses those helpers to decide which records appear on a given
 * Sunday's bulletin or announcements, and to turn records into slide requests. A kind is looked up
 * by TypeKey, and an unknown key falls back to the raw key text and an empty default deck.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>One kind of life stage. One screen serves all three, with the name and
    /// the people taken from here.</summary>
    public sealed class MilestoneType
    {
        /// <summary>
        /// Stored in MilestoneRecord.TypeKey and matched by Find without regard to case.
        /// </summary>
        public string Key { get; init; } = string.Empty;
        /// <summary>
        /// A resource key, which Display looks up through Strings.Get on every read.
        /// </summary>
        public string DisplayKey { get; init; } = string.Empty;
        /// <summary>
        /// The deck used for slides when the record names none of its own.
        /// </summary>
        public string SlideDeck { get; init; } = string.Empty;
        /// <summary>
        /// The roles that belong to this kind, each one of the catalog's Role constants.
        /// </summary>
        public IReadOnlyList<string> Roles { get; init; } = Array.Empty<string>();

        public string Display => Strings.Get(DisplayKey);

        public override string ToString() => Display;
    }

    /// <summary>
    /// The wedding, funeral and baptism are one series with three kinds.
    /// </summary>
    public static class MilestoneCatalog
    {
        public const string WelcomeDeck = "Welcome";
        public const string MemorialDeck = "Memorial";
        public const string AnnouncementsBranch = "cursor/announcements-generation-47d8";

        /// <summary>
        /// Role values are stored as written and also serve as the case labels in RoleDisplay, so
        /// renaming one changes which stored roles get translated.
        /// </summary>
        public const string RoleBride = "Bride";
        public const string RoleGroom = "Groom";
        public const string RoleWeddingParty = "Wedding party";
        public const string RoleParent = "Parent";
        public const string RoleDeceased = "Deceased";
        public const string RoleFamily = "Family";
        public const string RolePallbearer = "Pallbearer";
        public const string RoleBaptized = "Person being baptized";

        /// <summary>
        /// Wedding comes first, which makes it the default TypeKey of a new MilestoneRecord through
        /// All[0].
        /// </summary>
        private static readonly MilestoneType[] Types =
        {
            new MilestoneType
            {
                Key = "Wedding",
                DisplayKey = "Milestones_Type_Wedding",
                SlideDeck = WelcomeDeck,
                Roles = new[] { RoleBride, RoleGroom, RoleWeddingParty, RoleParent }
            },
            new MilestoneType
            {
                Key = "Funeral",
                DisplayKey = "Milestones_Type_Funeral",
                SlideDeck = MemorialDeck,
                Roles = new[] { RoleDeceased, RoleFamily, RolePallbearer }
            },
            new MilestoneType
            {
                Key = "Baptism",
                DisplayKey = "Milestones_Type_Baptism",
                SlideDeck = WelcomeDeck,
                Roles = new[] { RoleBaptized, RoleParent }
            }
        };

        public static IReadOnlyList<MilestoneType> All => Types;

        /// <summary>
        /// A blank key gives null without a search. Otherwise the key is trimmed and compared
        /// ignoring case, so ' wedding ' finds Wedding, and an unknown key also gives null.
        /// </summary>
        public static MilestoneType Find(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return null;
            foreach (var type in Types)
                if (string.Equals(type.Key, key.Trim(), StringComparison.OrdinalIgnoreCase)) return type;
            return null;
        }

        public static string RoleDisplay(string role)
        {
            // Matching is exact and case-sensitive after trimming, unlike Find. A role outside the
            // constants comes back trimmed rather than translated, and null becomes empty.
            switch ((role ?? string.Empty).Trim())
            {
                case RoleBride: return Strings.Get("Milestones_Role_Bride");
                case RoleGroom: return Strings.Get("Milestones_Role_Groom");
                case RoleWeddingParty: return Strings.Get("Milestones_Role_WeddingParty");
                case RoleParent: return Strings.Get("Milestones_Role_Parent");
                case RoleDeceased: return Strings.Get("Milestones_Role_Deceased");
                case RoleFamily: return Strings.Get("Milestones_Role_Family");
                case RolePallbearer: return Strings.Get("Milestones_Role_Pallbearer");
                case RoleBaptized: return Strings.Get("Milestones_Role_Baptized");
                default: return (role ?? string.Empty).Trim();
            }
        }

        /// <summary>The coming Sunday. A Sunday names itself.</summary>
        public static DateTime ComingSunday(DateTime day)
        {
            // The time of day is dropped first. The loop then steps forward at most six days, so a
            // Monday gives the following Sunday and a Sunday gives itself.
            DateTime value = day.Date;
            while (value.DayOfWeek != DayOfWeek.Sunday) value = value.AddDays(1);
            return value;
        }

        /// <summary>The Sunday on or before this date.</summary>
        public static DateTime SundayOf(DateTime when)
        {
            // Steps backward up to six days, so a Saturday evening gives the Sunday six days
            // before, at midnight.
            DateTime value = when.Date;
            while (value.DayOfWeek != DayOfWeek.Sunday) value = value.AddDays(-1);
            return value;
        }

        public static string PersonName(PeopleDatabase.Person person)
        {
            string last = (person.LastName ?? string.Empty).Trim();
            string preferred = (person.PreferredName ?? string.Empty).Trim();
            string first = (person.FirstName ?? string.Empty).Trim();
            // The preferred name wins over the first name when it is not blank. First 'A', an
            // empty preferred name and last 'B' give 'A B', and a person with only a last name
            // gives that name without a leading space.
            string given = preferred.Length > 0 ? preferred : first;
            return (given + " " + last).Trim();
        }

        public static string EventTitle(string typeDisplay, IReadOnlyList<string> names)
        {
            string type = (typeDisplay ?? string.Empty).Trim();
            // Blank names are dropped, so type 'Wedding' with names 'A', ' ' and 'B' gives
            // 'Wedding — A, B'. With no names, the result is just the type.
            var people = new List<string>();
            if (names != null)
                foreach (string raw in names)
                {
                    string name = (raw ?? string.Empty).Trim();
                    if (name.Length > 0) people.Add(name);
                }
            if (people.Count == 0) return type;
            return type + " — " + string.Join(", ", people);
        }

        public static string LocationText(bool offCampus, string offCampusPlace, string facilityName, string roomName)
        {
            // Off campus, only the place text is used, even if a facility is still set. On campus,
            // facility F and room R give 'F / R', and when one part is blank the other stands
            // alone.
            if (offCampus) return (offCampusPlace ?? string.Empty).Trim();
            string facility = (facilityName ?? string.Empty).Trim();
            string room = (roomName ?? string.Empty).Trim();
            if (facility.Length == 0) return room;
            if (room.Length == 0) return facility;
            return facility + " / " + room;
        }

        public static string SummaryLine(string typeDisplay, IReadOnlyList<string> names, DateTime starts, string location)
        {
            string title = EventTitle(typeDisplay, names);
            // The date uses the current culture's day and month names. The place part is left out
            // when blank, so the line then ends after the time.
            string when = starts.ToString("dddd, MMMM d, yyyy, h:mm tt",
                System.Globalization.CultureInfo.CurrentCulture);
            string place = (location ?? string.Empty).Trim();
            if (place.Length == 0) return title + " — " + when;
            return title + " — " + when + " — " + place;
        }
    }

    public sealed class MilestonePerson
    {
        public int Id { get; set; }
        public int? PersonId { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string Role { get; set; } = string.Empty;
    }

    public sealed class MilestonePhoto
    {
        public int MediaId { get; set; }
        public string Title { get; set; } = string.Empty;
    }

    public sealed class MilestoneRecord
    {
        public int Id { get; set; }
        /// <summary>
        /// A new record defaults to the first catalog kind and to today from 14:00 to 16:00 local
        /// time.
        /// </summary>
        public string TypeKey { get; set; } = MilestoneCatalog.All[0].Key;
        public DateTime StartsAt { get; set; } = DateTime.Today.AddHours(14);
        public DateTime EndsAt { get; set; } = DateTime.Today.AddHours(16);
        public bool OffCampus { get; set; }
        public string OffCampusPlace { get; set; } = string.Empty;
        public int? FacilityId { get; set; }
        public int? RoomId { get; set; }
        public string FacilityName { get; set; } = string.Empty;
        public string RoomName { get; set; } = string.Empty;
        public int? OfficiantPersonId { get; set; }
        public string OfficiantName { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
        public bool IncludeInBulletin { get; set; }
        public string SlideDeck { get; set; } = string.Empty;
        public bool PublishToPublicCalendar { get; set; }
        public string PublicGoogleEventId { get; set; } = string.Empty;
        public bool AnnounceOnSunday { get; set; }
        /// <summary>
        /// The announcement feed checks this only when AnnounceOnSunday is set. It also sets the
        /// Sunday of a slide request whenever it has a value.
        /// </summary>
        public DateTime? AnnouncementSunday { get; set; }
        public bool SlideRequested { get; set; }
        /// <summary>
        /// These links, together with PublicGoogleEventId, are filled in by
        /// MilestoneCalendarWriter.Write after a save, and zero or null means none is held.
        /// </summary>
        public int? CalendarEventId { get; set; }
        public int? ReservationId { get; set; }
        public List<MilestonePerson> People { get; set; } = new();
        public List<MilestonePhoto> Photos { get; set; } = new();
        /// <summary>
        /// Builds a fresh list on each read, in People order, including blank display names, which
        /// EventTitle later drops.
        /// </summary>
        public IReadOnlyList<string> Names
        {
            get
            {
                var names = new List<string>();
                foreach (var person in People) names.Add(person.DisplayName);
                return names;
            }
        }
    }

    /// <summary>What the presentation program is asked for: the deck and the details
    /// of one milestone.</summary>
    public sealed class MilestoneSlideRequest
    {
        public int MilestoneId { get; init; }
        public string Deck { get; init; } = string.Empty;
        public string TypeKey { get; init; } = string.Empty;
        public string TypeDisplay { get; init; } = string.Empty;
        public string Title { get; init; } = string.Empty;
        public DateTime StartsAt { get; init; }
        public string Location { get; init; } = string.Empty;
        public string OfficiantName { get; init; } = string.Empty;
        public IReadOnlyList<MilestonePerson> People { get; init; } = Array.Empty<MilestonePerson>();
        public IReadOnlyList<int> MediaIds { get; init; } = Array.Empty<int>();
        public string Notes { get; init; } = string.Empty;
        public DateTime Sunday { get; init; }
    }

    public sealed class MilestoneBulletinLine
    {
        public int MilestoneId { get; init; }
        public DateTime Sunday { get; init; }
        public string Text { get; init; } = string.Empty;
    }

    public sealed class MilestoneAnnouncementLine
    {
        public int MilestoneId { get; init; }
        public DateTime Sunday { get; init; }
        public string Text { get; init; } = string.Empty;
        public string SlideDeck { get; init; } = string.Empty;
    }

    public static class MilestoneFeeds
    {
        /// <summary>True only for the Sunday on or before the day the event opens.</summary>
        public static bool BelongsOnBulletin(MilestoneRecord milestone, DateTime sunday)
        {
            // The time of the given Sunday is ignored. An event on a Thursday matches only the
            // Sunday before it, and an event on a Sunday matches that same day.
            if (milestone == null || !milestone.IncludeInBulletin) return false;
            return MilestoneCatalog.SundayOf(milestone.StartsAt) == sunday.Date;
        }

        public static bool BelongsOnAnnouncements(MilestoneRecord milestone, DateTime sunday)
        {
            // Needs both the flag and a date, and the match is by calendar date only.
            if (milestone == null || !milestone.AnnounceOnSunday || !milestone.AnnouncementSunday.HasValue) return false;
            return milestone.AnnouncementSunday.Value.Date == sunday.Date;
        }

        public static MilestoneSlideRequest BuildSlideRequest(MilestoneRecord milestone)
        {
            // An unknown TypeKey gives a null type, so the key itself is shown as the type name
            // and the default deck is empty.
            MilestoneType type = MilestoneCatalog.Find(milestone.TypeKey);
            string typeDisplay = type?.Display ?? milestone.TypeKey;
            string location = MilestoneCatalog.LocationText(
                milestone.OffCampus, milestone.OffCampusPlace, milestone.FacilityName, milestone.RoomName);

            // Photos without a positive media id are left out.
            var mediaIds = new List<int>();
            foreach (var photo in milestone.Photos)
                if (photo.MediaId > 0) mediaIds.Add(photo.MediaId);

            // The chosen announcement Sunday wins, and otherwise the Sunday on or before the start
            // is used.
            DateTime sunday = milestone.AnnouncementSunday.HasValue
                ? milestone.AnnouncementSunday.Value.Date
                : MilestoneCatalog.SundayOf(milestone.StartsAt);

            // The record's own deck is used only when a slide was requested and that deck is not
            // empty, and every other case takes the kind's default deck. People is the record's
            // own list rather than a copy, so later changes to the record show in the request.
            return new MilestoneSlideRequest
            {
                MilestoneId = milestone.Id,
                Deck = milestone.SlideRequested
                    ? (milestone.SlideDeck.Length > 0 ? milestone.SlideDeck : (type?.SlideDeck ?? string.Empty))
                    : (type?.SlideDeck ?? string.Empty),
                TypeKey = milestone.TypeKey,
                TypeDisplay = typeDisplay,
                Title = MilestoneCatalog.EventTitle(typeDisplay, milestone.Names),
                StartsAt = milestone.StartsAt,
                Location = location,
                OfficiantName = milestone.OfficiantName ?? string.Empty,
                People = milestone.People,
                MediaIds = mediaIds,
                Notes = milestone.Notes ?? string.Empty,
                Sunday = sunday
            };
        }

        /// <summary>
        /// Null input gives an empty list, and each line carries the Sunday as a date with the time
        /// removed.
        /// </summary>
        public static IReadOnlyList<MilestoneBulletinLine> BulletinLines(IEnumerable<MilestoneRecord> milestones, DateTime sunday)
        {
            var lines = new List<MilestoneBulletinLine>();
            if (milestones == null) return lines;
            foreach (var milestone in milestones)
            {
                if (!BelongsOnBulletin(milestone, sunday)) continue;
                MilestoneType type = MilestoneCatalog.Find(milestone.TypeKey);
                string typeDisplay = type?.Display ?? milestone.TypeKey;
                string location = MilestoneCatalog.LocationText(
                    milestone.OffCampus, milestone.OffCampusPlace, milestone.FacilityName, milestone.RoomName);
                lines.Add(new MilestoneBulletinLine
                {
                    MilestoneId = milestone.Id,
                    Sunday = sunday.Date,
                    Text = MilestoneCatalog.SummaryLine(typeDisplay, milestone.Names, milestone.StartsAt, location)
                });
            }
            return lines;
        }

        /// <summary>
        /// Works like BulletinLines but selects by the announcement Sunday. The deck is the
        /// record's own only when a slide was requested, with no fallback to the kind's deck.
        /// </summary>
        public static IReadOnlyList<MilestoneAnnouncementLine> AnnouncementsFor(IEnumerable<MilestoneRecord> milestones, DateTime sunday)
        {
            var lines = new List<MilestoneAnnouncementLine>();
            if (milestones == null) return lines;
            foreach (var milestone in milestones)
            {
                if (!BelongsOnAnnouncements(milestone, sunday)) continue;
                MilestoneType type = MilestoneCatalog.Find(milestone.TypeKey);
                string typeDisplay = type?.Display ?? milestone.TypeKey;
                string location = MilestoneCatalog.LocationText(
                    milestone.OffCampus, milestone.OffCampusPlace, milestone.FacilityName, milestone.RoomName);
                lines.Add(new MilestoneAnnouncementLine
                {
                    MilestoneId = milestone.Id,
                    Sunday = sunday.Date,
                    Text = MilestoneCatalog.SummaryLine(typeDisplay, milestone.Names, milestone.StartsAt, location),
                    SlideDeck = milestone.SlideRequested ? milestone.SlideDeck : string.Empty
                });
            }
            return lines;
        }

        /// <summary>
        /// Includes every record with SlideRequested set, regardless of any Sunday or announcement
        /// setting.
        /// </summary>
        public static IReadOnlyList<MilestoneSlideRequest> SlideRequests(IEnumerable<MilestoneRecord> milestones)
        {
            var requests = new List<MilestoneSlideRequest>();
            if (milestones == null) return requests;
            foreach (var milestone in milestones)
                if (milestone.SlideRequested) requests.Add(BuildSlideRequest(milestone));
            return requests;
        }
    }
}
