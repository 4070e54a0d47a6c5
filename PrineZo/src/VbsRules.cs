/*
 * Holds the stateless rules for a VBS or camp feature: checking event and registration drafts,
 * working out family fees and balances, placing children into groups by capacity, matching a
 * parent to existing people, finding room or teacher double-bookings, checkout and tag rules, and
 * building text reports. Place uses PlaceChild to assign seats and FeeCents to price the result.
 * HasConflict is built on Conflicts. MailBody and TryParseMail share one line format of "Field:
 * value" lines, with pipe-separated child rows that Clean keeps intact. The volunteer mail pair
 * uses the same line format. Nothing is cached between calls; Place and the parsers write into the
 * drafts they are given or return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace PrineZo
{
    /// Pure VBS policy helpers.
    public static class VbsRules
    {
        /// <summary>
        /// Returns the code of the first failed check, or an empty string when every check passes.
        /// Because only one code comes back, the order of the checks decides what is reported: a
        /// draft with a blank name and a blank location reports "name". A null draft also reports
        /// "name".
        /// </summary>
        public static string ValidateEvent(VbsEventDraft draft)
        {
            if (draft == null) return "name";
            if (draft.Kind != "vbs" && draft.Kind != "camp") return "kind";
            if (string.IsNullOrWhiteSpace(draft.Name)) return "name";
            // Only the calendar dates are compared, so a one-day event whose start and end fall on
            // the same day passes.
            if (draft.EndDate.Date < draft.StartDate.Date) return "dates";
            // The daily end must be strictly after the daily start. Equal times fail, and a day
            // that crosses midnight cannot be expressed.
            if (draft.DailyEnd <= draft.DailyStart) return "hours";
            if (string.IsNullOrWhiteSpace(draft.Location)) return "location";
            if (draft.Groups == null || draft.Groups.Count == 0) return "group";
            foreach (VbsGroupDraft group in draft.Groups)
            {
                // Each group needs a name, a grade or age, and a capacity of at least one. The
                // first group that fails stops the loop with "group".
                if (string.IsNullOrWhiteSpace(group.Name) || string.IsNullOrWhiteSpace(group.GradeOrAge) || group.Capacity <= 0) return "group";
            }
            // A zero fee is rejected only while fees are enabled. A family maximum of zero is
            // allowed, and FeeCents treats it as no cap.
            if (draft.FeeEnabled && draft.FeeCents <= 0) return "fee";
            if (draft.FamilyMaxCents < 0) return "fee";
            return string.Empty;
        }

        /// Self-serve enrollment hides fee controls when fee is disabled.
        public static bool ShowFeeStep(VbsEventDraft draft)
        {
            // A null draft gives false, so the fee step stays hidden.
            return draft != null && draft.FeeEnabled;
        }

        /// Family total: per-child fee times registered children, capped at the family maximum.
        public static int FeeCents(bool feeEnabled, int perChildCents, int familyMaxCents, int registeredChildren)
        {
            // A disabled fee, no registered children or a non-positive per-child fee all mean
            // nothing is due.
            if (!feeEnabled || registeredChildren <= 0 || perChildCents <= 0) return 0;
            // The product is taken in long so a large fee times many children cannot overflow.
            // Example: 2500 × 3 = 7500; with a family maximum of 6000 the method returns 6000.
            long raw = (long)perChildCents * registeredChildren;
            // A family maximum of zero or less means no cap applies.
            if (familyMaxCents > 0 && raw > familyMaxCents) return familyMaxCents;
            if (raw > int.MaxValue) return int.MaxValue;
            return (int)raw;
        }

        /// <summary>
        /// A non-positive amount due is settled at once. The method "waived" is compared
        /// case-sensitively and settles the fee whatever was paid; any other method needs payment
        /// of at least the amount due.
        /// </summary>
        public static bool FeeSettled(int dueCents, int paidCents, string method)
        {
            if (dueCents <= 0) return true;
            if (string.Equals(method, "waived", StringComparison.Ordinal)) return true;
            return paidCents >= dueCents;
        }

        public static int OwedCents(int dueCents, int paidCents, string method)
        {
            // Settled or waived registrations owe nothing. Otherwise the gap is returned, e.g. due
            // 5000 and paid 2000 by "cash" gives 3000.
            if (FeeSettled(dueCents, paidCents, method)) return 0;
            int owed = dueCents - paidCents;
            return owed < 0 ? 0 : owed;
        }

        /// Capacity placement: registered until the group is full, then waitlist.
        public static string PlaceChild(int alreadyEnrolled, int capacity)
        {
            // A capacity of zero or less never waitlists. Otherwise the child is waitlisted once
            // enrolment reaches capacity: capacity 10 with 9 enrolled gives "Registered", with 10
            // enrolled gives "Waitlist".
            return capacity > 0 && alreadyEnrolled >= capacity ? "Waitlist" : "Registered";
        }

        /// Places every child on a draft against a mapping of groupId to enrolled count, then recomputes the fee.
        public static void Place(VbsRegistrationDraft draft, VbsEventDraft ev, IReadOnlyDictionary<int, int> enrolled)
        {
            // The counts are copied into a local dictionary so that seats taken by earlier
            // children in this draft are counted without changing the caller's mapping.
            var seats = new Dictionary<int, int>();
            if (enrolled != null)
            {
                foreach (KeyValuePair<int, int> seat in enrolled) seats[seat.Key] = seat.Value;
            }
            var caps = new Dictionary<int, int>();
            if (ev.Groups != null)
            {
                // If two groups share a GroupId, the later one's capacity wins.
                foreach (VbsGroupDraft group in ev.Groups) caps[group.GroupId] = group.Capacity;
            }
            int registered = 0;
            foreach (VbsChildDraft child in draft.Children)
            {
                // A group missing from the enrolled map starts at zero seats taken. A group
                // missing from the event gets a capacity of zero, which PlaceChild treats as
                // unlimited.
                int have = seats.TryGetValue(child.GroupId, out int h) ? h : 0;
                int cap = caps.TryGetValue(child.GroupId, out int c) ? c : 0;
                child.Placement = PlaceChild(have, cap);
                // Only registered children take a seat and count toward the fee. Example: capacity
                // 2, one already enrolled, two siblings; the first is registered and fills the
                // group, the second is waitlisted, and the fee is charged for one child.
                if (child.Placement == "Registered") { seats[child.GroupId] = have + 1; registered++; }
            }
            // Overwrites any earlier fee on the registration with one priced from the event's
            // current fee terms.
            draft.FeeCents = FeeCents(ev.FeeEnabled, ev.FeeCents, ev.FamilyMaxCents, registered);
        }

        public static string ValidateRegistration(VbsRegistrationDraft draft)
        {
            // Like ValidateEvent, this returns the first failed check's code, or an empty string
            // when the draft passes.
            if (draft == null || string.IsNullOrWhiteSpace(draft.ParentName)) return "parent";
            // Either an email or a phone is enough for contact.
            if (string.IsNullOrWhiteSpace(draft.ParentEmail) && string.IsNullOrWhiteSpace(draft.ParentPhone)) return "contact";
            if (string.IsNullOrWhiteSpace(draft.EmergencyName) || string.IsNullOrWhiteSpace(draft.EmergencyPhone)) return "emergency";
            if (draft.Children == null || draft.Children.Count == 0) return "child";
            foreach (VbsChildDraft child in draft.Children)
            {
                if (string.IsNullOrWhiteSpace(child.FirstName)) return "child";
                // A birth date may be left out when a grade is given.
                if (!child.BirthDate.HasValue && string.IsNullOrWhiteSpace(child.Grade)) return "birth";
                if (child.GroupId <= 0) return "group";
                // The size must equal one of ShirtSizes exactly, including case. A null size
                // becomes empty, which is not in the list, so it fails with "shirt".
                if (Array.IndexOf(ShirtSizes, child.ShirtSize ?? string.Empty) < 0) return "shirt";
            }
            // At least one pickup name must contain non-whitespace text.
            if (draft.Pickups == null || draft.Pickups.Count == 0 || draft.Pickups.All(string.IsNullOrWhiteSpace)) return "pickup";
            return string.Empty;
        }

        /// Last ended event relative to today, used as the recurring seed. Null when there is none.
        public static VbsEventDraft PreviousEvent(IReadOnlyList<VbsEventDraft> events, DateTime today)
        {
            // Events that end today or later are skipped. Among the rest, the latest end date
            // wins. On a tie, the first in list order is kept because the comparison is strict.
            VbsEventDraft pick = null;
            if (events == null) return null;
            foreach (VbsEventDraft ev in events)
            {
                if (ev.EndDate.Date >= today.Date) continue;
                if (pick == null || ev.EndDate.Date > pick.EndDate.Date) pick = ev;
            }
            return pick;
        }

        /// New event duplicated a year ahead: dates, hours, groups and fee terms carry over.
        public static VbsEventDraft CopyNextYear(VbsEventDraft source)
        {
            // The copy gets no EventId of its own; CopiedFromId links it back to the source.
            // AddYears moves February 29 to February 28 in a non-leap year.
            var copy = new VbsEventDraft
            {
                Kind = source.Kind,
                Name = source.Name ?? string.Empty,
                StartDate = source.StartDate.Date.AddYears(1),
                EndDate = source.EndDate.Date.AddYears(1),
                DailyStart = source.DailyStart,
                DailyEnd = source.DailyEnd,
                Location = source.Location ?? string.Empty,
                FeeEnabled = source.FeeEnabled,
                FeeCents = source.FeeCents,
                FamilyMaxCents = source.FamilyMaxCents,
                CopiedFromId = source.EventId
            };
            string oldYear = source.StartDate.Year.ToString(CultureInfo.InvariantCulture);
            string newYear = copy.StartDate.Year.ToString(CultureInfo.InvariantCulture);
            // Every occurrence of the source's start year in the name is replaced with the copy's
            // start year. Names without that year are kept as they are.
            if (copy.Name.Contains(oldYear, StringComparison.Ordinal)) copy.Name = copy.Name.Replace(oldYear, newYear, StringComparison.Ordinal);
            foreach (VbsGroupDraft group in source.Groups)
            {
                // Only the name, grade or age and capacity are carried over; GroupId keeps its
                // default on each new group.
                copy.Groups.Add(new VbsGroupDraft { Name = group.Name, GradeOrAge = group.GradeOrAge, Capacity = group.Capacity });
            }
            return copy;
        }

        /// <summary>
        /// The allowed shirt sizes, checked by ValidateRegistration with exact, case-sensitive
        /// matching.
        /// </summary>
        public static readonly string[] ShirtSizes = { "YS", "YM", "YL", "AS", "AM", "AL", "AXL", "A2XL" };

        /// Last word is the last name; the words before it form the first name.
        public static (string First, string Last) SplitName(string name)
        {
            // Words are split on plain spaces only, with empty entries dropped. "Mary Ann Smith"
            // gives ("Mary Ann", "Smith"), and a single word gives that word as first name with an
            // empty last name.
            string[] parts = (name ?? string.Empty).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return (string.Empty, string.Empty);
            if (parts.Length == 1) return (parts[0], string.Empty);
            return (string.Join(" ", parts.Take(parts.Length - 1)), parts[parts.Length - 1]);
        }

        /// Email wins when it resolves to exactly one record; otherwise an exact first plus last name
        /// match is used; several plausible records ask for a choice; otherwise a new family is created.
        public static VbsMatch Match(string parentName, string email, IReadOnlyList<VbsPersonHit> people)
        {
            // Null lists are treated as empty. Email is tried first and name second, and an email
            // that gives any hit decides the result without a name check.
            IReadOnlyList<VbsPersonHit> all = people ?? Array.Empty<VbsPersonHit>();
            string mail = (email ?? string.Empty).Trim();
            if (mail.Length > 0)
            {
                // Emails are trimmed and compared without regard to case. Two or more hits return
                // them all for the user to choose from.
                List<VbsPersonHit> byMail = all.Where(person => string.Equals(person.Email.Trim(), mail, StringComparison.OrdinalIgnoreCase)).ToList();
                if (byMail.Count == 1) return Use(byMail[0]);
                if (byMail.Count > 1) return new VbsMatch { Action = "choose", Choices = byMail };
            }
            var (first, last) = SplitName(parentName);
            // Name matching needs both a first and a last name, so a one-word parent name never
            // matches by name and falls through to "create".
            if (first.Length > 0 && last.Length > 0)
            {
                List<VbsPersonHit> byName = all.Where(person => string.Equals(person.FirstName.Trim(), first, StringComparison.OrdinalIgnoreCase) && string.Equals(person.LastName.Trim(), last, StringComparison.OrdinalIgnoreCase)).ToList();
                if (byName.Count == 1) return Use(byName[0]);
                if (byName.Count > 1) return new VbsMatch { Action = "choose", Choices = byName };
            }
            return new VbsMatch { Action = "create" };
        }

        public static bool HoneypotTripped(string value)
        {
            // Any non-whitespace content counts as tripped. Null, empty or whitespace-only values
            // pass.
            return !string.IsNullOrWhiteSpace(value);
        }

        /// Room or teacher double-booked on the same day with overlapping times, reported separately.
        public static IReadOnlyList<VbsConflict> Conflicts(IReadOnlyList<VbsBlockDraft> blocks)
        {
            // Each unordered pair is checked once. A pair that shares both room and teacher adds
            // two entries, and three blocks overlapping in one room add three room entries, one
            // per pair.
            var found = new List<VbsConflict>();
            if (blocks == null) return found;
            for (int left = 0; left < blocks.Count; left++)
            {
                for (int right = left + 1; right < blocks.Count; right++)
                {
                    VbsBlockDraft a = blocks[left];
                    VbsBlockDraft b = blocks[right];
                    if (a.BlockDate.Date != b.BlockDate.Date || !Overlaps(a, b)) continue;
                    // The conflict is named after the first block's room, trimmed.
                    if (SameText(a.RoomName, b.RoomName)) found.Add(new VbsConflict { Code = "room", Name = a.RoomName.Trim(), Day = a.BlockDate.Date });
                    if (SameText(a.TeacherName, b.TeacherName)) found.Add(new VbsConflict { Code = "teacher", Name = a.TeacherName.Trim(), Day = a.BlockDate.Date });
                }
            }
            return found;
        }

        /// Whether adding or moving one block in the schedule would double-book a room or a teacher.
        public static bool HasConflict(IReadOnlyList<VbsBlockDraft> existing, VbsBlockDraft candidate)
        {
            // The candidate replaces any existing block with the same BlockId, which covers moving
            // a block. Conflicts are counted without it and then with it, so conflicts already
            // present among the other blocks do not make this return true.
            var all = new List<VbsBlockDraft>();
            if (existing != null) all.AddRange(existing.Where(block => block.BlockId != candidate.BlockId));
            int before = Conflicts(all).Count;
            all.Add(candidate);
            return Conflicts(all).Count > before;
        }

        private static bool Overlaps(VbsBlockDraft left, VbsBlockDraft right)
        {
            // Intervals are half-open. A block ending at 10:00 and one starting at 10:00 do not
            // overlap.
            return left.Start < right.End && right.Start < left.End;
        }

        private static bool SameText(string left, string right)
        {
            string a = (left ?? string.Empty).Trim();
            string b = (right ?? string.Empty).Trim();
            // Blank names never match, so unassigned rooms or teachers never cause a conflict.
            return a.Length > 0 && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// Any released pickup needs either the child's own number or an authorized name.
        public static bool MayCheckOut(string tag, int matchingNumber, string offeredName, IEnumerable<string> authorized)
        {
            // The tag path is used only when matchingNumber is positive. The tag is parsed as an
            // integer, so "0042" matches 42.
            if (matchingNumber > 0 && int.TryParse((tag ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int given) && given == matchingNumber) return true;
            // Names are compared after Normalize, which ignores case and extra spaces: "Ann  LEE"
            // matches "ann lee".
            string name = Normalize(offeredName);
            if (name.Length == 0 || authorized == null) return false;
            foreach (string item in authorized)
            {
                if (Normalize(item) == name) return true;
            }
            return false;
        }

        /// Random four-digit tag not yet in use; after 40 misses, one above the highest used tag.
        public static int NextTag(IReadOnlyCollection<int> used, Random random)
        {
            IReadOnlyCollection<int> tags = used ?? Array.Empty<int>();
            // Random.Shared is used when no generator is passed.
            Random source = random ?? Random.Shared;
            for (int attempt = 0; attempt < 40; attempt++)
            {
                // The upper bound is exclusive, so each candidate is between 1000 and 9999.
                int candidate = source.Next(1000, 10000);
                if (!tags.Contains(candidate)) return candidate;
            }
            // The fallback is one above the highest used tag and never below 1000. If 9999 is in
            // use it returns 10000, which is outside the four-digit range.
            int top = 999;
            foreach (int tag in tags) if (tag > top) top = tag;
            return top + 1;
        }

        /// Children still on site: checked in and not checked out.
        public static int StillCheckedIn(IEnumerable<VbsRosterRow> rows)
        {
            if (rows == null) return 0;
            int count = 0;
            foreach (VbsRosterRow row in rows)
            {
                // A row counts only when checked in and not yet checked out.
                if (row.CheckedIn && !row.CheckedOut) count++;
            }
            return count;
        }

        /// Checked-in children per group name, sorted by name with a fallback for rows without a group.
        public static IReadOnlyList<(string Group, int Children)> AttendanceByGroup(IEnumerable<VbsRosterRow> rows)
        {
            // Group names are grouped without regard to case, so "Grade 1" and "grade 1" merge
            // under whichever spelling is seen first.
            var counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (rows != null)
            {
                foreach (VbsRosterRow row in rows)
                {
                    if (!row.CheckedIn) continue;
                    // Rows with a blank group are counted under a localized "unknown" label.
                    string group = string.IsNullOrWhiteSpace(row.GroupName) ? Strings.Get("Vbs_GroupUnknown") : row.GroupName.Trim();
                    counts[group] = counts.TryGetValue(group, out int have) ? have + 1 : 1;
                }
            }
            // Results are sorted by group name, ignoring case.
            return counts.OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase).Select(pair => (pair.Key, pair.Value)).ToList();
        }

        /// Volunteer hours: daily event hours times assignments, rounded to two places.
        public static decimal ShiftHours(TimeSpan dailyStart, TimeSpan dailyEnd, int assignments)
        {
            // No assignments or a non-positive daily span gives zero hours.
            if (assignments <= 0 || dailyEnd <= dailyStart) return 0m;
            decimal hoursPerDay = (decimal)(dailyEnd - dailyStart).TotalHours;
            // Example: 9:00 to 12:30 is 3.5 hours per day; 3.5 × 4 assignments is 14.00. Midpoints
            // round away from zero.
            return Math.Round(hoursPerDay * assignments, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Both notes are trimmed. They are joined with " | " only when both have text; if both are
        /// blank the result is empty.
        /// </summary>
        public static string LabelNotes(string allergies, string medical)
        {
            string a = (allergies ?? string.Empty).Trim();
            string b = (medical ?? string.Empty).Trim();
            if (a.Length == 0) return b;
            if (b.Length == 0) return a;
            return a + " | " + b;
        }

        public static bool DayAlreadyAssigned(IEnumerable<VbsAssignmentDraft> assignments, int volunteerId, DateTime day)
        {
            if (assignments == null) return false;
            foreach (VbsAssignmentDraft assignment in assignments)
            {
                // Only the date part of ServeDate and of the day is compared, so times of day are
                // ignored.
                if (assignment.VolunteerId == volunteerId && assignment.ServeDate.Date == day.Date) return true;
            }
            return false;
        }

        /// One mail body per submission carrying the whole registration. Children and pickups are
        /// one line each; the identity line is added once the registration has a saved id.
        public static string MailBody(VbsRegistrationDraft draft, int savedId)
        {
            // Every free-text value passes through Clean, so a pipe or newline inside a value
            // cannot split a line or shift a child column. The SavedId line is written even when
            // it is zero.
            var lines = new List<string>
            {
                "EventId: " + draft.EventId.ToString(CultureInfo.InvariantCulture),
                "Parent: " + Clean(draft.ParentName),
                "Email: " + Clean(draft.ParentEmail),
                "Phone: " + Clean(draft.ParentPhone),
                "Emergency: " + Clean(draft.EmergencyName),
                "EmergencyPhone: " + Clean(draft.EmergencyPhone),
                "HouseholdId: " + draft.HouseholdId.ToString(CultureInfo.InvariantCulture),
                "PersonId: " + draft.ParentPersonId.ToString(CultureInfo.InvariantCulture),
                "NewFamily: " + (draft.NewFamily ? "yes" : "no"),
                "SavedId: " + savedId.ToString(CultureInfo.InvariantCulture)
            };
            // This is the same value QueueIdentity returns for a positive id.
            if (savedId > 0) lines.Add("Identity: vbs:" + savedId.ToString(CultureInfo.InvariantCulture));
            foreach (VbsChildDraft child in draft.Children)
            {
                // TryParseMail reads this column back with the pattern yyyy-MM-dd. Any other text
                // leaves BirthDate null on parse.
                string birth = CalendarDay.Format(child.BirthDate);
                // There are nine pipe-separated columns in a fixed order, which TryParseMail reads
                // by position. Placement and fee are not written.
                lines.Add("Child: " + Clean(child.FirstName) + " | " + Clean(child.LastName) + " | " + birth + " | " + Clean(child.Grade) + " | " + Clean(child.Allergies) + " | " + Clean(child.MedicalNotes) + " | " + Clean(child.ShirtSize) + " | " + (child.PhotoPermission ? "photo yes" : "photo no") + " | " + child.GroupId.ToString(CultureInfo.InvariantCulture));
            }
            foreach (string pickup in draft.Pickups)
            {
                // Blank pickup names are left out.
                if (!string.IsNullOrWhiteSpace(pickup)) lines.Add("Pickup: " + Clean(pickup));
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// The draft starts with Source "website" and Status "Pending", and is filled in even when
        /// parsing fails. CRLF line breaks are accepted. The return value is true only with a
        /// positive EventId, a parent name and at least one child.
        /// </summary>
        public static bool TryParseMail(string body, out VbsRegistrationDraft draft, out int savedId)
        {
            draft = new VbsRegistrationDraft { Source = "website", Status = "Pending" };
            savedId = 0;
            if (string.IsNullOrWhiteSpace(body)) return false;
            foreach (string raw in body.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("Child:", StringComparison.Ordinal))
                {
                    // Rows with fewer than nine columns are skipped silently, and extra columns
                    // are ignored.
                    string[] part = line.Substring("Child:".Length).Split('|');
                    if (part.Length < 9) continue;
                    DateTime? birth = null;
                    if (DateTime.TryParseExact(part[2].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
                    {
                        birth = parsed;
                    }
                    // A group id that cannot be parsed leaves GroupId at 0.
                    int.TryParse(part[8].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int group);
                    draft.Children.Add(new VbsChildDraft
                    {
                        FirstName = part[0].Trim(),
                        LastName = part[1].Trim(),
                        BirthDate = birth,
                        Grade = part[3].Trim(),
                        Allergies = part[4].Trim(),
                        MedicalNotes = part[5].Trim(),
                        ShirtSize = part[6].Trim(),
                        PhotoPermission = part[7].Trim().Contains("yes", StringComparison.OrdinalIgnoreCase),
                        GroupId = group
                    });
                }
                else if (line.StartsWith("Pickup:", StringComparison.Ordinal))
                {
                    string name = line.Substring("Pickup:".Length).Trim();
                    if (name.Length > 0) draft.Pickups.Add(name);
                }
                else
                {
                    // Lines without a colon, or starting with one, are ignored. Only the first
                    // colon splits, so a value may contain more colons. Unknown fields are
                    // ignored, and a repeated field keeps its last value.
                    int colon = line.IndexOf(':');
                    if (colon <= 0) continue;
                    string field = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 1).Trim();
                    switch (field)
                    {
                        // A failed int.TryParse sets its result to 0, so bad numbers become 0.
                        case "EventId": int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int ev); draft.EventId = ev; break;
                        case "Parent": draft.ParentName = value; break;
                        case "Email": draft.ParentEmail = value; break;
                        case "Phone": draft.ParentPhone = value; break;
                        case "Emergency": draft.EmergencyName = value; break;
                        case "EmergencyPhone": draft.EmergencyPhone = value; break;
                        case "HouseholdId": int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int hh); draft.HouseholdId = hh; break;
                        case "PersonId": int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int pid); draft.ParentPersonId = pid; break;
                        case "NewFamily": draft.NewFamily = value.Equals("yes", StringComparison.OrdinalIgnoreCase); break;
                        // The value is parsed straight into the out parameter, so a bad number
                        // leaves savedId at 0.
                        case "SavedId": int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out savedId); break;
                        case "Identity": draft.MailIdentity = value; break;
                    }
                }
            }
            return draft.EventId > 0 && !string.IsNullOrWhiteSpace(draft.ParentName) && draft.Children.Count > 0;
        }

        public static int SavedIdFromBody(string body)
        {
            // The saved id is returned whether or not the body parsed as valid. A blank body or a
            // missing field gives 0.
            TryParseMail(body, out _, out int id);
            return id;
        }

        public static string QueueIdentity(int savedId)
        {
            // Returns an empty string for a zero or negative id.
            return savedId <= 0 ? string.Empty : "vbs:" + savedId.ToString(CultureInfo.InvariantCulture);
        }

        public static string VolunteerMailBody(VbsVolunteerDraft draft, int savedId)
        {
            // The Day and Identity entries are empty strings when absent, and the filter below
            // drops them from the output.
            var lines = new List<string>
            {
                "EventId: " + draft.EventId.ToString(CultureInfo.InvariantCulture),
                "Name: " + Clean(draft.Name),
                "Email: " + Clean(draft.Email),
                "Phone: " + Clean(draft.Phone),
                "Role: " + Clean(draft.RoleCode),
                draft.ServeDate.HasValue ? "Day: " + draft.ServeDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty,
                "SavedId: " + savedId.ToString(CultureInfo.InvariantCulture),
                savedId > 0 ? "Identity: vbsvol:" + savedId.ToString(CultureInfo.InvariantCulture) : string.Empty
            };
            return string.Join("\n", lines.Where(line => line.Length > 0));
        }

        public static bool TryParseVolunteerMail(string body, out VbsVolunteerDraft draft, out int savedId)
        {
            // Every line is read as "Field: value"; the Identity line is ignored. Returns true
            // only with a positive EventId, a non-blank name and a role that VbsRole.IsKnown
            // accepts.
            draft = new VbsVolunteerDraft();
            savedId = 0;
            if (string.IsNullOrWhiteSpace(body)) return false;
            foreach (string raw in body.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                string field = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                switch (field)
                {
                    // A bad EventId or Day skips the line through continue, leaving any value read
                    // earlier in place.
                    case "EventId": if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int ev)) continue; draft.EventId = ev; break;
                    case "Name": draft.Name = value; break;
                    case "Email": draft.Email = value; break;
                    case "Phone": draft.Phone = value; break;
                    case "Role": draft.RoleCode = value; break;
                    case "Day": if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dated)) continue; draft.ServeDate = dated; break;
                    case "SavedId": int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out savedId); break;
                }
            }
            return draft.EventId > 0 && !string.IsNullOrWhiteSpace(draft.Name) && VbsRole.IsKnown(draft.RoleCode);
        }

        public static string VolunteerQueueIdentity(int savedId)
        {
            // Uses the "vbsvol:" prefix, which keeps volunteer identities apart from the "vbs:"
            // registration identities.
            return savedId <= 0 ? string.Empty : "vbsvol:" + savedId.ToString(CultureInfo.InvariantCulture);
        }

        public static string Summary(VbsRegistrationDraft draft, string eventName)
        {
            // Produces text such as "parent — event — 1 child". A blank event name falls back to
            // "VBS", and the noun is singular only for exactly one child.
            string what = string.IsNullOrWhiteSpace(eventName) ? "VBS" : eventName.Trim();
            int children = draft.Children == null ? 0 : draft.Children.Count;
            return draft.ParentName.Trim() + " — " + what + " — " + children.ToString(CultureInfo.CurrentCulture) + (children == 1 ? " child" : " children");
        }

        public static string ConfirmationSubject(string eventName)
        {
            // The localized subject template gets the event name, or a localized fallback when the
            // name is blank.
            string what = string.IsNullOrWhiteSpace(eventName) ? Strings.Get("Vbs_Form_Text") : eventName.Trim();
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Vbs_ConfirmationSubject"), what);
        }

        /// <summary>
        /// Prints the event heading, the date range in the current culture, the location, then one
        /// line per child. Any placement other than "Waitlist" shows the registered label. The fee
        /// line appears only when the event has fees enabled, and uses the draft's FeeCents.
        /// </summary>
        public static string ConfirmationBody(VbsEventDraft ev, VbsRegistrationDraft draft)
        {
            var body = new System.Text.StringBuilder();
            body.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("Vbs_ConfirmationIntro"), ev.Name.Trim()));
            body.AppendLine(ev.StartDate.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) + " – " + ev.EndDate.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture));
            body.AppendLine(ev.Location.Trim());
            body.AppendLine();
            foreach (VbsChildDraft child in draft.Children)
            {
                string status = child.Placement == "Waitlist" ? Strings.Get("VbsReg_Waitlist") : Strings.Get("VbsReg_Registered");
                body.AppendLine(child.FullName + " — " + status);
            }
            if (ShowFeeStep(ev))
            {
                body.AppendLine();
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("Vbs_ConfirmationFee"), ((decimal)draft.FeeCents / 100m).ToString("C", CultureInfo.CurrentCulture)));
            }
            return body.ToString().Trim();
        }

        public static string ReminderMessage(string eventName, DateTime day, string roleCode)
        {
            // The template receives the role label, the formatted day and the trimmed event name,
            // in that order.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("VbsVol_Reminder"), VbsRole.Label(roleCode), day.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture), (eventName ?? string.Empty).Trim());
        }

        /// <summary>
        /// Writes a header, then for each registration a "parent | status | child count" line
        /// followed by indented child lines. A localized "none" line is added when the list is
        /// empty.
        /// </summary>
        public static string RegistrationsReport(string eventName, IReadOnlyList<VbsRegistrationDraft> rows)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine(Strings.Get("VbsRep_Registrations") + " — " + (eventName ?? string.Empty).Trim());
            foreach (VbsRegistrationDraft row in rows)
            {
                text.AppendLine(row.ParentName + " | " + row.Status + " | " + row.Children.Count.ToString(CultureInfo.CurrentCulture));
                foreach (VbsChildDraft child in row.Children)
                {
                    text.AppendLine("  " + child.FullName + " | " + child.Placement + " | " + child.ShirtSize);
                }
            }
            if (rows.Count == 0) text.AppendLine(Strings.Get("VbsRep_None"));
            return text.ToString().Trim();
        }

        public static string FeesReport(string eventName, IReadOnlyList<VbsRegistrationDraft> rows)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine(Strings.Get("VbsRep_Fees") + " — " + (eventName ?? string.Empty).Trim());
            int paidTotal = 0;
            int owedTotal = 0;
            foreach (VbsRegistrationDraft row in rows)
            {
                // Declined registrations are left out of the rows and the totals.
                if (row.Status == "Declined") continue;
                int owed = OwedCents(row.FeeCents, row.PaidCents, row.PayMethod);
                // The paid total counts at most the fee for each row and nothing for waived rows.
                // Fee 5000 paid 6000 adds 5000 to the total, while the row still shows 6000 paid.
                paidTotal += row.PayMethod == "waived" ? 0 : Math.Min(row.PaidCents, row.FeeCents);
                owedTotal += owed;
                text.AppendLine(row.ParentName + " | " + Money(row.FeeCents) + " | " + Money(row.PaidCents) + " | " + (string.IsNullOrEmpty(row.PayMethod) ? Strings.Get("VbsRep_Unpaid") : row.PayMethod) + " | " + Money(owed));
            }
            text.AppendLine(Strings.Get("VbsRep_PaidTotal") + " " + Money(paidTotal));
            text.AppendLine(Strings.Get("VbsRep_OwedTotal") + " " + Money(owedTotal));
            return text.ToString().Trim();
        }

        public static string AttendanceReport(IReadOnlyList<(DateTime ServeDate, string RoleCode, int Count)> rows)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine(Strings.Get("VbsRep_Attendance"));
            if (rows.Count == 0) text.AppendLine(Strings.Get("VbsRep_None"));
            // Rows are ordered by date, then by role code ignoring case. Dates use the invariant
            // yyyy-MM-dd format.
            foreach ((DateTime day, string role, int count) in rows.OrderBy(row => row.ServeDate).ThenBy(row => row.RoleCode, StringComparer.OrdinalIgnoreCase))
            {
                text.AppendLine(day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " | " + role + " | " + count.ToString(CultureInfo.CurrentCulture));
            }
            return text.ToString().Trim();
        }

        public static string VolunteerHoursReport(VbsEventDraft ev, IReadOnlyList<VbsAssignmentDraft> assignments)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine(Strings.Get("VbsRep_Hours"));
            var totals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (VbsAssignmentDraft entry in assignments)
            {
                // Assignments are counted per trimmed name, ignoring case, so two volunteers with
                // the same name are merged. A blank name is keyed as "#" plus the volunteer id.
                string name = string.IsNullOrWhiteSpace(entry.VolunteerName) ? "#" + entry.VolunteerId.ToString(CultureInfo.InvariantCulture) : entry.VolunteerName.Trim();
                totals[name] = totals.TryGetValue(name, out int have) ? have + 1 : 1;
            }
            if (totals.Count == 0) text.AppendLine(Strings.Get("VbsRep_None"));
            foreach (KeyValuePair<string, int> pair in totals.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
            {
                // Each count is multiplied by the event's daily hours: 3 assignments of 9:00–12:00
                // prints "9", because the "0.##" format drops trailing zeros.
                decimal hours = ShiftHours(ev.DailyStart, ev.DailyEnd, pair.Value);
                text.AppendLine(pair.Key + " | " + hours.ToString("0.##", CultureInfo.CurrentCulture));
            }
            return text.ToString().Trim();
        }

        public static string VisitorFollowUpReport(IReadOnlyList<VbsRegistrationDraft> rows)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine(Strings.Get("VbsRep_Visitors"));
            int listed = 0;
            foreach (VbsRegistrationDraft row in rows)
            {
                // Only new families whose registration is not declined are listed.
                if (!row.NewFamily || row.Status == "Declined") continue;
                listed++;
                text.AppendLine(row.ParentName + " | " + row.ParentEmail + " | " + row.ParentPhone);
            }
            if (listed == 0) text.AppendLine(Strings.Get("VbsRep_None"));
            return text.ToString().Trim();
        }

        public static string SchedulePrint(IReadOnlyList<VbsBlockDraft> blocks, string groupBy)
        {
            var text = new System.Text.StringBuilder();
            IEnumerable<VbsBlockDraft> ordered = blocks.OrderBy(block => block.BlockDate).ThenBy(block => block.Start);
            // Each branch sorts again by its own key first, then by date and start. "volunteer"
            // sorts by teacher name, and any other value sorts by group name.
            if (groupBy == "room") ordered = ordered.OrderBy(block => block.RoomName, StringComparer.OrdinalIgnoreCase).ThenBy(block => block.BlockDate).ThenBy(block => block.Start);
            else if (groupBy == "volunteer") ordered = ordered.OrderBy(block => block.TeacherName, StringComparer.OrdinalIgnoreCase).ThenBy(block => block.BlockDate).ThenBy(block => block.Start);
            else ordered = ordered.OrderBy(block => block.GroupName, StringComparer.OrdinalIgnoreCase).ThenBy(block => block.BlockDate).ThenBy(block => block.Start);
            foreach (VbsBlockDraft block in ordered)
            {
                text.AppendLine(block.BlockDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + block.Start.ToString("hh\\:mm", CultureInfo.InvariantCulture) + "–" + block.End.ToString("hh\\:mm", CultureInfo.InvariantCulture) + " | " + block.GroupName + " | " + block.RoomName + " | " + block.TeacherName);
            }
            // The "none" line is added only when there are no blocks at all.
            if (!blocks.Any()) text.AppendLine(Strings.Get("VbsRep_None"));
            return text.ToString().Trim();
        }

        private static VbsMatch Use(VbsPersonHit person)
        {
            // A single match carries that person as its only choice, along with their person and
            // household ids.
            return new VbsMatch { Action = "match", PersonId = person.PersonId, HouseholdId = person.HouseholdId, Choices = new[] { person } };
        }

        private static string Normalize(string value)
        {
            // Trims, folds runs of spaces into one and lowercases invariantly: "  Ann   Lee "
            // becomes "ann lee".
            return string.Join(" ", (value ?? string.Empty).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();
        }

        private static string Clean(string value)
        {
            // Swaps pipes for slashes and newlines for spaces, so one value stays on one line and
            // inside one column of the mail format.
            return (value ?? string.Empty).Replace("|", "/", StringComparison.Ordinal).Replace("\n", " ", StringComparison.Ordinal).Trim();
        }

        private static string Money(int cents)
        {
            // Converts cents to the current culture's currency format, e.g. 1250 prints as 12.50
            // with the local currency symbol.
            return ((decimal)cents / 100m).ToString("C", CultureInfo.CurrentCulture);
        }

    }
}
