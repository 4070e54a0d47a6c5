/*
 * Reads classes, household members and enrollments from the database singletons and turns them
 * into the inputs ClassAgeRules works on. ActiveClasses builds one option per active class, with
 * room, teacher and meeting text resolved up front; Household derives each member's age and, for
 * minors, an effective grade; ActiveMembership maps person ids to the class ids they attend, in a
 * shape whose sets fit Suggest's enrolled-class parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Builds ClassAgeOption lists from classes, households, and membership.
    /// </summary>
    public static class ClassAgeCatalog
    {
        public static List<ClassAgeOption> ActiveClasses()
        {
            var list = new List<ClassAgeOption>();
            ClassMeeting? church = PrineZoDatabase.Instance.ReadChurchClassSchedule();
            // All meeting rows are read once, keyed by class id, rather than per class;
            // TeacherLine and a linked facility room still cost a read per class.
            var bulk = PrineZoDatabase.Instance.ListAllClassMeetings();
            foreach (var ssc in PrineZoDatabase.Instance.ReturnAllSundaySchoolClasses())
            {
                if (!ssc.IsActive || ssc.ID <= 0) continue;
                // A class with no rows leaves rows at its default, and that value still goes to
                // Resolve along with the church schedule and the class's UseChurchSchedule flag.
                bulk.TryGetValue(ssc.ID, out var rows);
                var meeting = ClassMeetingText.Resolve(ssc.UseChurchSchedule, rows, church);
                list.Add(new ClassAgeOption(ssc.ID, ssc.ClassName ?? string.Empty, ssc.AgeMin, ssc.AgeMax, true,
                    RoomLine(ssc), TeacherLine(ssc.ID), ssc.GradeMin, ssc.GradeMax,
                    ClassMeetingText.Line(meeting)));
            }
            return list;
        }

        /// <summary>
        /// Everyone in a given household with a positive person id.
        /// </summary>
        public static List<ClassAgePerson> Household(int familyId)
        {
            var people = new List<ClassAgePerson>();
            // Non-positive family ids return an empty list before any database read.
            if (familyId <= 0) return people;
            // The cutoff is read once and shared by every member's grade calculation.
            PrineZoDatabase.Instance.ReadSchoolYearCutoff(out int cutMonth, out int cutDay);
            foreach (var person in PeopleDatabase.Instance.GetPeopleByFamilyId(familyId))
            {
                if (person.PersonId <= 0) continue;
                int? age = ClassAgeRules.AgeOn(person.BirthDate, DateTime.Today);
                // Only minors get an effective school grade, derived from the stored grade and the school-year cutoff.
                bool minor = age != null && age.Value < 18;
                string grade = minor ? SchoolGrade.Effective(person.SchoolGrade, person.SchoolGradeYear, person.BirthDate, DateTime.Today, cutMonth, cutDay) : null;
                // No band is given, so an adult without a birth date has nothing to match and
                // Suggest falls back to adult classes; UseGrade is set only for minors with a
                // resolved grade.
                people.Add(new ClassAgePerson(person.PersonId, SundaySchoolNames.PersonLabel(person.FirstName, person.LastName, person.PreferredName),
                    person.BirthDate, null, null, grade, minor && grade != null));
            }
            return people;
        }

        /// <summary>
        /// Map of personId to the set of their active class ids.
        /// </summary>
        public static Dictionary<int, HashSet<int>> ActiveMembership(IEnumerable<ClassAgePerson> people)
        {
            // Duplicates and non-positive ids are dropped before the single database query.
            var personIds = new List<int>();
            if (people != null)
                foreach (var person in people)
                    if (person.PersonId > 0 && !personIds.Contains(person.PersonId))
                        personIds.Add(person.PersonId);
            return PrineZoDatabase.Instance.ListActiveSundaySchoolClassIds(personIds);
        }

        private static string RoomLine(SundaySchoolClassesDatabase.SundaySchoolClass ssc)
        {
            string manual = (ssc.RoomNumber ?? string.Empty).Trim();
            string desc = (ssc.Description ?? string.Empty).Trim();
            // A linked room that is found overrides the class's own text: a non-blank facility
            // room number replaces the manual one, and the description becomes the facility
            // description, else the room name, even when both are empty.
            if (ssc.FacilityRoomId is > 0)
            {
                // Fresh read: labels must follow facility edits, not a stale SSC property.
                FacilitiesDatabase.FacilityRoom room = new FacilitiesDatabase().GetRoomById(ssc.FacilityRoomId.Value);
                if (room.RoomId > 0)
                {
                    if (!string.IsNullOrWhiteSpace(room.RoomNumber))
                        manual = room.RoomNumber.Trim();
                    string facilityDesc = (room.Description ?? string.Empty).Trim();
                    desc = facilityDesc.Length > 0 ? facilityDesc : (room.RoomName ?? string.Empty).Trim();
                }
            }
            // Example: "104" and "Fellowship Hall" give "104 — Fellowship Hall"; "Hall" and "hall"
            // give just "Hall".
            if (manual.Length == 0) return desc;
            if (desc.Length == 0 || string.Equals(manual, desc, StringComparison.OrdinalIgnoreCase)) return manual;
            return manual + " — " + desc;
        }

        private static string TeacherLine(int classId)
        {
            var teachers = PrineZoDatabase.Instance.ListSundaySchoolTeachers(classId);
            // Teachers whose role is Lead, ignoring case, come first and the rest follow, each
            // group ordered by display text; blank labels are then skipped and the remaining names
            // joined with commas.
            teachers.Sort((left, right) =>
            {
                int leadL = string.Equals(left.Role, "Lead", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
                int leadR = string.Equals(right.Role, "Lead", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
                int cmp = leadL.CompareTo(leadR);
                if (cmp != 0) return cmp;
                return string.Compare(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);
            });
            var names = new List<string>();
            foreach (var teacher in teachers)
            {
                string label = teacher.ToString();
                if (!string.IsNullOrWhiteSpace(label)) names.Add(label);
            }
            return string.Join(", ", names);
        }
    }
}
