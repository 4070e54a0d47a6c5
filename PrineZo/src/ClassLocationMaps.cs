/*
 * Gathers the data a class sheet is drawn from. Load finds the class by ID, collects its teacher
 * names and hands both to Build. FromScreen makes a sheet without maps straight from a class
 * record the caller already holds. Build starts from the class's free-text room fields. When the
 * class points to an existing facility room, Build replaces those fields with the room's details,
 * adds one campus pin per facility, and picks the floor plan holding the room's own pin with every
 * room pinned on it. The phone URL, meeting and age helpers fill the remaining lines.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Everything the classroom sheet is drawn from: the class, its teachers, its room and the maps.
/// </summary>
public static class ClassLocationMaps
{
    public static ClassLocationSheet? Load(int classId)
    {
        // A non-positive ID returns null before any database read.
        if (classId <= 0)
        {
            return null;
        }

        // Linear scan over every class; the first one with the ID wins.
        SundaySchoolClassesDatabase.SundaySchoolClass? match = null;
        foreach (SundaySchoolClassesDatabase.SundaySchoolClass candidate in PrineZoDatabase.Instance.ReturnAllSundaySchoolClasses())
        {
            if (candidate.ID == classId)
            {
                match = candidate;
                break;
            }
        }

        if (match is null)
        {
            return null;
        }

        // Names come from each teacher record's ToString in the order listed, and blank names are
        // dropped.
        List<string> teachers = [];
        foreach (SundaySchoolTeacherPick teacher in PrineZoDatabase.Instance.ListSundaySchoolTeachers(classId))
        {
            string name = teacher.ToString();
            if (!string.IsNullOrWhiteSpace(name))
            {
                teachers.Add(name);
            }
        }

        return Build(match.Value, teachers);
    }

    /// <summary>
    /// A sheet built from the values on screen alone: the free-text room details, without maps.
    /// </summary>
    public static ClassLocationSheet FromScreen(SundaySchoolClassesDatabase.SundaySchoolClass ssc, IReadOnlyList<string> teachers)
    {
        // This sheet sets no floor, pictures, pins or meeting line and marks the room as not
        // linked. A null teacher list becomes an empty array.
        return new ClassLocationSheet
        {
            ClassName = ssc.ClassName ?? string.Empty,
            Teachers = teachers ?? Array.Empty<string>(),
            RoomNumber = ssc.RoomNumber ?? string.Empty,
            RoomDescription = ssc.Description ?? string.Empty,
            BuildingName = ssc.BuildingName ?? string.Empty,
            LinkedRoom = false,
            PhoneUrl = PhoneUrl(ssc.ID),
            AgeLine = AgeLine(ssc)
        };
    }

    private static ClassLocationSheet Build(SundaySchoolClassesDatabase.SundaySchoolClass ssc, List<string> teachers)
    {
        // Free-text fallbacks, shown whenever the class is not tied to a mapped room.
        string roomNumber = ssc.RoomNumber ?? string.Empty;
        string description = ssc.Description ?? string.Empty;
        string building = ssc.BuildingName ?? string.Empty;
        string floor = string.Empty;
        // Only a positive facility room ID counts as a link; otherwise the free-text values above
        // are used unchanged.
        bool linked = ssc.FacilityRoomId.HasValue && ssc.FacilityRoomId.Value > 0;
        byte[]? campusPicture = null;
        byte[]? floorPicture = null;
        List<ClassMapPin> campusPins = [];
        List<ClassMapPin> roomPins = [];

        if (linked)
        {
            FacilitiesDatabase facilities = new();
            // A returned room with a non-positive RoomId is treated as missing. linked is then
            // reset to false and the free-text values remain.
            FacilitiesDatabase.FacilityRoom room = facilities.GetRoomById(ssc.FacilityRoomId!.Value);
            if (room.RoomId > 0)
            {
                if (!string.IsNullOrWhiteSpace(room.RoomNumber))
                {
                    // The room number is replaced only when the room has one. The description
                    // prefers the room's Description and then its RoomName, so a room with both
                    // blank clears the free-text description.
                    roomNumber = room.RoomNumber.Trim();
                }
                string named = (room.Description ?? string.Empty).Trim();
                description = named.Length > 0 ? named : (room.RoomName ?? string.Empty).Trim();

                string facilityName = FacilityName(facilities, room.FacilityId);
                if (facilityName.Length > 0)
                {
                    building = facilityName;
                }

                campusPicture = facilities.GetCampusMapPicture();
                // Every facility gets a campus pin, even one never placed, whose null X and Y make
                // DrawMap skip it. Only the facility that contains the room is highlighted.
                Dictionary<int, FacilitiesDatabase.CampusPin> campus = facilities.GetCampusPins();
                foreach (FacilitiesDatabase.Facility facility in facilities.GetAllFacilities())
                {
                    campus.TryGetValue(facility.FacilityId, out FacilitiesDatabase.CampusPin? pin);
                    campusPins.Add(new ClassMapPin
                    {
                        Id = facility.FacilityId,
                        Label = facility.FacilityName ?? string.Empty,
                        X = pin?.X,
                        Y = pin?.Y,
                        Highlight = facility.FacilityId == room.FacilityId
                    });
                }

                // The floor plan shown is the one the room's own pin is placed on.
                Dictionary<int, FacilitiesDatabase.RoomPin> roomsPlaced = facilities.GetRoomPins(room.FacilityId);
                roomsPlaced.TryGetValue(room.RoomId, out FacilitiesDatabase.RoomPin? ownPin);
                // A room with no pin gets 0, so the floor name and picture stay empty unless some
                // plan carries ID 0.
                int ownFloorPlan = ownPin?.FloorPlanId ?? 0;

                List<FacilitiesDatabase.FloorPlan> floors = facilities.GetFloorPlans(room.FacilityId);
                FacilitiesDatabase.FloorPlan? ownFloor = null;
                foreach (FacilitiesDatabase.FloorPlan plan in floors)
                {
                    if (plan.FloorPlanId == ownFloorPlan)
                    {
                        ownFloor = plan;
                        break;
                    }
                }

                if (ownFloor is not null)
                {
                    floor = ownFloor.FloorName ?? string.Empty;
                    floorPicture = ownFloor.Picture;
                }

                // Only rooms pinned on the same plan as the class's room are added. The class's
                // room is labelled with its resolved description and the others with their
                // RoomName. For example, PinLabel("101", "Nursery") gives "101 Nursery", and a
                // blank number gives just "Nursery".
                foreach (FacilitiesDatabase.FacilityRoom candidate in facilities.GetRoomsInFacility(room.FacilityId))
                {
                    if (!roomsPlaced.TryGetValue(candidate.RoomId, out FacilitiesDatabase.RoomPin? at) || at.FloorPlanId != ownFloorPlan)
                    {
                        continue;
                    }

                    bool own = candidate.RoomId == room.RoomId;
                    roomPins.Add(new ClassMapPin
                    {
                        Id = candidate.RoomId,
                        Label = PinLabel(candidate.RoomNumber, own ? description : candidate.RoomName),
                        X = at.X,
                        Y = at.Y,
                        Highlight = own
                    });
                }
            }
            else
            {
                linked = false;
            }
        }

        // The floor name is trimmed only here, and the teacher list is stored as it was passed in.
        return new ClassLocationSheet
        {
            ClassName = ssc.ClassName ?? string.Empty,
            Teachers = teachers,
            RoomNumber = roomNumber,
            RoomDescription = description,
            BuildingName = building,
            FloorName = floor.Trim(),
            LinkedRoom = linked,
            CampusPicture = campusPicture,
            FloorPicture = floorPicture,
            CampusPins = campusPins,
            RoomPins = roomPins,
            PhoneUrl = PhoneUrl(ssc.ID),
            MeetingLine = MeetingLine(ssc),
            AgeLine = AgeLine(ssc)
        };
    }

    private static string AgeLine(SundaySchoolClassesDatabase.SundaySchoolClass ssc)
    {
        return ClassAgeGradeText.Line(ssc.AgeMin, ssc.AgeMax, ssc.GradeMin, ssc.GradeMax);
    }

    private static string MeetingLine(SundaySchoolClassesDatabase.SundaySchoolClass ssc)
    {
        // The church schedule is read every time, but the class's own meetings are read only for a
        // positive ID. Resolve then chooses between them by the class's UseChurchSchedule flag.
        ClassMeeting? church = PrineZoDatabase.Instance.ReadChurchClassSchedule();
        IReadOnlyList<ClassMeeting> custom = ssc.ID <= 0
            ? Array.Empty<ClassMeeting>()
            : PrineZoDatabase.Instance.ListClassMeetings(ssc.ID);

        IReadOnlyList<ClassMeeting> picked = ClassMeetingText.Resolve(ssc.UseChurchSchedule, custom, church);

        return ClassMeetingText.Line(picked);
    }

    /// <summary>
    /// The code's target: the WordPress site's origin, falling back to the church website's origin.
    /// </summary>
    public static string PhoneUrl(int classId)
    {
        // The WordPress address is tried first, and the church website is used only when the
        // WordPress address yields no http(s) origin. Null settings become empty strings.
        string wordPress = ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty;
        string website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;

        // When both have the same origin there is no second opinion to offer.
        if (SameOrigin(wordPress, website))
        {
            website = string.Empty;
        }

        return ClassLocationLayout.PhoneAddress(wordPress, website, classId);
    }

    private static bool SameOrigin(string wordPress, string website)
    {
        // Returns true only when the WordPress setting has a valid http(s) origin and the
        // website's origin matches it, ignoring case.
        string a = ClassLocationLayout.HttpOrigin(wordPress);
        string b = ClassLocationLayout.HttpOrigin(website);
        return a.Length > 0 && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static string FacilityName(FacilitiesDatabase facilities, int facilityId)
    {
        // Linear scan of all facilities. Returns the trimmed name of the first with the ID, or an
        // empty string when none matches.
        foreach (FacilitiesDatabase.Facility facility in facilities.GetAllFacilities())
        {
            if (facility.FacilityId == facilityId)
            {
                return (facility.FacilityName ?? string.Empty).Trim();
            }
        }

        return string.Empty;
    }

    private static string PinLabel(string? number, string? description)
    {
        return ((number ?? string.Empty).Trim() + " " + (description ?? string.Empty).Trim()).Trim();
    }
}
