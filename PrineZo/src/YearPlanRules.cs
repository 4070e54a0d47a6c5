/*
 * Rules for year plan items, written without forms or storage: copying programs into another year
 * on matching weekdays, status checks for the Draft, SentBack, Proposed and Approved workflow,
 * version-conflict handling, item validation, room clash decisions, money totals by ministry,
 * presence of other users and plain-text summaries. Every method is static and works only on the
 * values passed in. The only caller-supplied object any method changes is the item ResolveConflict
 * is asked to keep. Totals match ministry names as trimmed keys without regard to case.
 * SameContent compares them with case, so a rename that only changes case still counts as an edit.
 */
using System.Data;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Pure helpers for the year plan - kept out of the forms so they can be
/// verified without a form or a database open.
/// </summary>
public static class YearPlanRules
{
    public const string EditPermission = "YearPlan";
    public const string ApprovePermission = "YearPlanApprove";
    /// <summary>
    /// ResolveConflict matches these two choices by exact, case-sensitive comparison.
    /// </summary>
    public const string KeepMine = "KeepMine";
    public const string KeepTheirs = "KeepTheirs";

    /// <summary>
    /// Moves a date to the same kind of day in another year - the same
    /// weekday, the closest one in time, so March 14 2027 (a Sunday) lands
    /// on March 15 2026 instead of March 14 2026 (a Saturday). A targetYear
    /// equal to the source's own year returns the date unchanged.
    /// </summary>
    public static DateTime ShiftToMatchingWeekday(DateTime source, int targetYear)
    {
        // Same year returns the source untouched, including any sub-second part that WithTime
        // would not carry.
        if (source.Year == targetYear)
        {
            return source;
        }

        // AddYears keeps month, day and time; February 29 moved to a non-leap year becomes
        // February 28.
        DateTime sameDate = source.AddYears(targetYear - source.Year);
        // Days to step back from sameDate to reach the source's weekday, from 0 to 6. Example:
        // source Sunday March 14 2027 (0), sameDate Saturday March 14 2026 (6): (6 - 0 + 7) % 7 =
        // 6, so earlier is Sunday March 8 and later is Sunday March 15.
        int sizeDelta = ((int)sameDate.DayOfWeek - (int)source.DayOfWeek + 7) % 7;
        DateTime earlier = sameDate.AddDays(-sizeDelta);
        DateTime later = earlier.AddDays(7);

        // Only matches inside the target year are kept, so a date near January 1 or December 31
        // may leave a single candidate.
        var candidates = new List<DateTime>();
        if (earlier.Year == targetYear)
        {
            candidates.Add(WithTime(earlier, source));
        }
        if (later.Year == targetYear)
        {
            candidates.Add(WithTime(later, source));
        }

        if (candidates.Count == 0)
        {
            // Both weekday matches spilled past the year - walk a week at a
            // time toward the target year.
            int step = targetYear > source.Year ? 7 : -7;
            DateTime walked = source;
            // At most 120 weekly steps are taken, so the result reaches targetYear only when it
            // lies within that many weeks of the source. Each step keeps the source's weekday and
            // time.
            for (int guard = 0; guard < 120 && walked.Year != targetYear; guard++)
            {
                walked = walked.AddDays(step);
            }
            return walked;
        }

        // Gaps are whole days from the plain same-date anchor. In the March example the gaps are 6
        // and 1, so March 15 wins. With two candidates the gaps always add to 7, so they cannot
        // tie.
        DateTime anchor = sameDate.Date;
        DateTime closest = candidates[0];
        double closestGap = Math.Abs((closest.Date - anchor).TotalDays);
        for (int i = 1; i < candidates.Count; i++)
        {
            double gap = Math.Abs((candidates[i].Date - anchor).TotalDays);
            if (gap < closestGap)
            {
                closest = candidates[i];
                closestGap = gap;
            }
        }
        return closest;
    }

    /// <summary>
    /// Shifts a start and end together so the whole event keeps its length
    /// and its weekday.
    /// </summary>
    public static (DateTime Start, DateTime End) ShiftRange(DateTime start, DateTime end, int targetYear)
    {
        // Only the start is moved and the end is rebuilt from the original length, so a Friday
        // 18:00 to Sunday 12:00 retreat still spans 42 hours after the shift.
        DateTime shiftedStart = ShiftToMatchingWeekday(start, targetYear);
        TimeSpan length = end - start;
        // A reversed range collapses to zero length, giving an end equal to the shifted start,
        // which ValidateItem would reject with NeedEnd.
        if (length < TimeSpan.Zero)
        {
            length = TimeSpan.Zero;
        }
        return (shiftedStart, shiftedStart + length);
    }

    /// <summary>
    /// Copies programs into a year, matching each one's day of week to the
    /// date it holds today - March 14 2027's Sunday becomes March 15 2026's
    /// Sunday, not March 14 2026's Saturday. Copies come back as drafts with
    /// their ministry, room and staffing carried across; an event's cost and
    /// name stay as they were.
    /// </summary>
    public static List<YearPlanItemModel> CopyIntoYear(IEnumerable<YearPlanCopySource>? sources, int targetYear)
    {
        // A null source list yields an empty list, never null.
        var copies = new List<YearPlanItemModel>();
        if (sources == null)
        {
            return copies;
        }

        foreach (YearPlanCopySource source in sources)
        {
            (DateTime start, DateTime end) = ShiftRange(source.StartsAt, source.EndsAt, targetYear);
            // Staffing entries are rebuilt as new objects, so editing a copy's needs cannot alter
            // the source's entries.
            var staffing = new List<YearPlanStaffNeed>();
            if (source.Staffing != null)
            {
                foreach (YearPlanStaffNeed need in source.Staffing)
                {
                    staffing.Add(new YearPlanStaffNeed
                    {
                        TeamId = need.TeamId,
                        TeamName = need.TeamName ?? string.Empty,
                        RoleName = need.RoleName ?? string.Empty,
                        Count = need.Count
                    });
                }
            }

            // Only the listed fields are set, so the copy takes no item id, row version, published
            // event link or changed-by name from the source.
            copies.Add(new YearPlanItemModel
            {
                Title = source.Title ?? string.Empty,
                Ministry = source.Ministry ?? string.Empty,
                StartsAt = start,
                EndsAt = end,
                Status = "Draft",
                PlannedCost = source.PlannedCost,
                FacilityId = source.FacilityId,
                RoomId = source.RoomId,
                RoomName = source.RoomName ?? string.Empty,
                ReserveRoom = source.ReserveRoom,
                Notes = source.Notes ?? string.Empty,
                Staffing = staffing
            });
        }
        return copies;
    }

    /// <summary>
    /// Status checks compare exact, case-sensitive strings. Draft and SentBack items may be
    /// submitted, and only Proposed items may be approved or sent back.
    /// </summary>
    public static bool CanSubmit(string status)
    {
        return status == "Draft" || status == "SentBack";
    }

    public static bool CanApprove(string status)
    {
        return status == "Proposed";
    }

    public static bool CanSendBack(string status)
    {
        return status == "Proposed";
    }

    /// <summary>
    /// An item already linked to a published calendar event (id above 0) cannot be removed whatever
    /// its status. Otherwise only Draft and SentBack items can.
    /// </summary>
    public static bool CanRemove(YearPlanItemModel item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.PublishedEventId.HasValue && item.PublishedEventId.Value > 0)
        {
            return false;
        }
        return item.Status == "Draft" || item.Status == "SentBack";
    }

    public static bool PublishesToCalendar(string status)
    {
        return status == "Approved";
    }

    /// <summary>
    /// A facility booking needs all three: Approved status, the reserve flag and a facility id
    /// above 0. A room id is not required.
    /// </summary>
    public static bool PublishesToFacilities(string status, bool reserveRoom, int? facilityId)
    {
        return PublishesToCalendar(status) && reserveRoom && facilityId.HasValue && facilityId.Value > 0;
    }

    /// <summary>
    /// Only an Approved item falls back when its content changes; Draft or Proposed items keep
    /// their status whatever is edited. Status itself is not part of the content comparison.
    /// </summary>
    public static bool EditReturnsToProposed(YearPlanItemModel before, YearPlanItemModel after)
    {
        if (before == null || after == null)
        {
            return false;
        }
        if (before.Status != "Approved")
        {
            return false;
        }
        return !SameContent(before, after);
    }

    /// <summary>
    /// Decides the stored status from the old row and ignores the status on after. A null or
    /// unsaved item (ItemId 0 or less) starts as Draft, and a changed Approved item becomes
    /// Proposed. Anything else keeps its old status, with an empty one treated as Draft.
    /// </summary>
    public static string StatusAfterSave(YearPlanItemModel before, YearPlanItemModel after)
    {
        if (before == null || before.ItemId <= 0)
        {
            return "Draft";
        }
        if (EditReturnsToProposed(before, after))
        {
            return "Proposed";
        }
        return string.IsNullOrEmpty(before.Status) ? "Draft" : before.Status;
    }

    /// <summary>
    /// A stored version of 0 or less gives nothing to compare against, so it never counts as a
    /// conflict. Example: expected 3 against stored 4 is a conflict; expected 3 against stored 0 is
    /// not.
    /// </summary>
    public static bool IsConflict(int expectedVersion, int storedVersion)
    {
        return storedVersion > 0 && expectedVersion != storedVersion;
    }

    /// <summary>
    /// Returns null for a missing item or an unrecognised choice, so the caller can tell that no
    /// decision was made.
    /// </summary>
    public static YearPlanItemModel? ResolveConflict(string choice, YearPlanItemModel mine, YearPlanItemModel theirs)
    {
        if (mine == null || theirs == null)
        {
            return null;
        }
        if (string.Equals(choice, KeepTheirs, StringComparison.Ordinal))
        {
            return theirs;
        }
        if (!string.Equals(choice, KeepMine, StringComparison.Ordinal))
        {
            return null;
        }
        // Keeping mine changes the caller's item in place. It takes the stored row's version, id
        // and plan id, so the next save carries the current version and IsConflict no longer
        // fires.
        mine.RowVersion = theirs.RowVersion;
        mine.ItemId = theirs.ItemId;
        mine.PlanId = theirs.PlanId;
        return mine;
    }

    /// <summary>
    /// Returns the key of the first failed check, in order: title, end after start, cost, staffing.
    /// Returns null when all pass. An end equal to the start fails and a zero cost passes; a staff
    /// need with a blank role or a count below 1 fails.
    /// </summary>
    public static string? ValidateItem(YearPlanItemModel item)
    {
        if (item == null || string.IsNullOrWhiteSpace(item.Title))
        {
            return "NeedTitle";
        }
        if (item.EndsAt <= item.StartsAt)
        {
            return "NeedEnd";
        }
        if (item.PlannedCost < 0m)
        {
            return "NeedCost";
        }
        if (item.Staffing != null)
        {
            foreach (YearPlanStaffNeed need in item.Staffing)
            {
                if (string.IsNullOrWhiteSpace(need.RoleName) || need.Count < 1)
                {
                    return "NeedStaff";
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only an unresolved comment with a non-blank body qualifies; null gives false.
    /// </summary>
    public static bool CommentCanBeResolved(YearPlanCommentModel comment)
    {
        return comment != null && !comment.Resolved && !string.IsNullOrWhiteSpace(comment.Body);
    }

    /// <summary>
    /// Any Approved hit blocks outright, even when pending hits exist too. Proposed or Pending
    /// hits, matched without case, only lead to a question. Null hits, blank statuses and other
    /// statuses are ignored. No reservation request, no facility or a null hit list gives Clear.
    /// </summary>
    public static YearPlanRoomDecision DecideRoom(bool reserveRoom, int? facilityId, IEnumerable<YearPlanRoomHit>? hits)
    {
        if (!reserveRoom || !facilityId.HasValue || facilityId.Value <= 0 || hits == null)
        {
            return YearPlanRoomDecision.Clear;
        }

        bool approved = false;
        bool pending = false;
        foreach (YearPlanRoomHit hit in hits)
        {
            if (hit == null || string.IsNullOrWhiteSpace(hit.Status))
            {
                continue;
            }
            if (string.Equals(hit.Status, "Approved", StringComparison.OrdinalIgnoreCase))
            {
                approved = true;
            }
            else if (string.Equals(hit.Status, "Proposed", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(hit.Status, "Pending", StringComparison.OrdinalIgnoreCase))
            {
                pending = true;
            }
        }

        if (approved)
        {
            return YearPlanRoomDecision.BlockedByApproved;
        }
        return pending ? YearPlanRoomDecision.AskAboutPending : YearPlanRoomDecision.Clear;
    }

    /// <summary>
    /// Two bookings clash only in the same facility (both ids above 0) and at overlapping times.
    /// </summary>
    public static bool RoomsOverlap(int? facilityA, int? roomA, DateTime startA, DateTime endA,
        int? facilityB, int? roomB, DateTime startB, DateTime endB)
    {
        if (!facilityA.HasValue || facilityA.Value <= 0 || !facilityB.HasValue || facilityB.Value <= 0
            || facilityA.Value != facilityB.Value)
        {
            return false;
        }
        // Times are half-open, so a booking ending at 10:00 and another starting at 10:00 do not
        // overlap.
        if (startA >= endB || endA <= startB)
        {
            return false;
        }

        // A missing room id, or one of 0 or less, stands for the whole facility and clashes with
        // any room there. Two specific rooms clash only when they are the same room.
        bool openA = !roomA.HasValue || roomA.Value <= 0;
        bool openB = !roomB.HasValue || roomB.Value <= 0;
        if (!openA && !openB)
        {
            return roomA!.Value == roomB!.Value;
        }
        return true;
    }

    /// <summary>
    /// Groups items by trimmed ministry name without regard to case and keeps the first spelling
    /// seen as the label. Example: 'Youth' 100 and ' youth ' 50 give one line 'Youth' 150. Null or
    /// blank ministries add up under an empty name, which sorts first.
    /// </summary>
    public static IReadOnlyList<YearPlanMoneyLine> PlannedTotals(IEnumerable<YearPlanItemModel>? items)
    {
        var byMinistry = new Dictionary<string, (string Name, decimal Amount)>(StringComparer.OrdinalIgnoreCase);
        if (items != null)
        {
            foreach (YearPlanItemModel item in items)
            {
                if (item == null)
                {
                    continue;
                }
                string key = MinistryKey(item.Ministry);
                string name = string.IsNullOrWhiteSpace(item.Ministry) ? string.Empty : item.Ministry.Trim();
                if (byMinistry.TryGetValue(key, out var existing))
                {
                    byMinistry[key] = (string.IsNullOrEmpty(existing.Name) ? name : existing.Name, existing.Amount + item.PlannedCost);
                }
                else
                {
                    byMinistry[key] = (name, item.PlannedCost);
                }
            }
        }

        return byMinistry
            .Select(pair => new YearPlanMoneyLine { Name = pair.Value.Name, Amount = pair.Value.Amount })
            .OrderBy(line => line.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Merges planned and spent lines into one row per trimmed name, matched without case. A
    /// ministry found on only one side gets a row with just that side added. Planned lines go in
    /// first, so the planned spelling labels a shared row. Rows are sorted by name.
    /// </summary>
    public static IReadOnlyList<YearPlanMinistryComparison> Compare(
        IEnumerable<YearPlanMoneyLine>? planned,
        IEnumerable<YearPlanMoneyLine>? spent)
    {
        var rows = new Dictionary<string, YearPlanMinistryComparison>(StringComparer.OrdinalIgnoreCase);
        AddMoney(rows, planned, spentSide: false);
        AddMoney(rows, spent, spentSide: true);
        return rows.Values
            .OrderBy(row => row.Ministry, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public static readonly TimeSpan RefreshEvery = TimeSpan.FromSeconds(4);
    /// <summary>
    /// OthersHere counts a user as present if last seen at most 20 seconds before now.
    /// </summary>
    public static readonly TimeSpan OpenWindow = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Skips null rows, the caller's own id (only when it is above 0), stale rows and blank names.
    /// It then drops repeated names without regard to case, keeping the first spelling, and sorts
    /// the rest. A row seen exactly 20 seconds ago still counts.
    /// </summary>
    public static IReadOnlyList<string> OthersHere(IEnumerable<YearPlanPresenceRow>? rows, int selfUserId, DateTime now)
    {
        var names = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (rows == null)
        {
            return names;
        }

        foreach (YearPlanPresenceRow row in rows)
        {
            if (row == null)
            {
                continue;
            }
            if (selfUserId > 0 && row.UserId == selfUserId)
            {
                continue;
            }
            if (now - row.LastSeen > OpenWindow)
            {
                continue;
            }
            if (string.IsNullOrWhiteSpace(row.Name))
            {
                continue;
            }
            string name = row.Name.Trim();
            if (!seen.Add(name))
            {
                continue;
            }
            names.Add(name);
        }
        names.Sort(StringComparer.OrdinalIgnoreCase);
        return names;
    }

    /// <summary>
    /// Produces eight fixed lines (title, ministry, start, end, status, cost, room, changed-by),
    /// with empty text for nulls so each keeps its position. Then come one line per staff need and
    /// the trimmed notes, if any. Dates and cost use invariant formats such as '2026-03-15 09:30'
    /// and '150.00', so the output does not vary with culture.
    /// </summary>
    public static string Describe(YearPlanItemModel item)
    {
        if (item == null)
        {
            return string.Empty;
        }

        var lines = new List<string>
        {
            item.Title ?? string.Empty,
            item.Ministry ?? string.Empty,
            item.StartsAt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
            item.EndsAt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
            item.Status ?? string.Empty,
            item.PlannedCost.ToString("0.00", CultureInfo.InvariantCulture),
            item.RoomName ?? string.Empty,
            item.ChangedByName ?? string.Empty
        };
        if (item.Staffing != null)
        {
            foreach (YearPlanStaffNeed need in item.Staffing)
            {
                lines.Add($"{need.Count.ToString(CultureInfo.InvariantCulture)} {need.RoleName} / {need.TeamName}");
            }
        }
        if (!string.IsNullOrWhiteSpace(item.Notes))
        {
            lines.Add(item.Notes.Trim());
        }
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Builds the text printed into the PDF: a year heading, one line per item ordered by start
    /// then title, indented staff needs, then a table of ministry totals.
    /// </summary>
    public static string SummaryText(int year, IReadOnlyList<YearPlanItemModel>? items, IReadOnlyList<YearPlanMinistryComparison>? comparison)
    {
        var lines = new List<string>
        {
            $"Year plan {year.ToString(CultureInfo.InvariantCulture)}"
        };

        if (items == null || items.Count == 0)
        {
            lines.Add("No programs or events yet.");
        }
        else
        {
            foreach (YearPlanItemModel item in items.OrderBy(item => item.StartsAt).ThenBy(item => item.Title, StringComparer.OrdinalIgnoreCase))
            {
                lines.Add($"{item.StartsAt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)} {item.Title} [{item.Status}] {item.PlannedCost.ToString("0.00", CultureInfo.InvariantCulture)}");
                if (item.Staffing != null)
                {
                    foreach (YearPlanStaffNeed need in item.Staffing)
                    {
                        lines.Add($"  {need.Count.ToString(CultureInfo.InvariantCulture)} {need.RoleName} / {need.TeamName}");
                    }
                }
            }
        }

        lines.Add("Planned cost by ministry");
        // Without a supplied comparison, totals are rebuilt from the items with an empty spent
        // side. Null items give no rows, which leads to the 'No ministry totals yet.' line.
        IReadOnlyList<YearPlanMinistryComparison> rows = comparison ?? Compare(PlannedTotals(items), Array.Empty<YearPlanMoneyLine>());
        if (rows.Count == 0)
        {
            lines.Add("No ministry totals yet.");
        }
        else
        {
            foreach (YearPlanMinistryComparison row in rows)
            {
                // The empty-name group for blank ministries is labelled '(No ministry)'.
                string name = string.IsNullOrWhiteSpace(row.Ministry) ? "(No ministry)" : row.Ministry;
                lines.Add($"{name} planned {row.Planned.ToString("0.00", CultureInfo.InvariantCulture)} spent {row.Spent.ToString("0.00", CultureInfo.InvariantCulture)}");
            }
        }
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Only trims. Case-insensitive matching comes from the dictionary comparers, while SameContent
    /// compares these keys with case.
    /// </summary>
    public static string MinistryKey(string? name)
    {
        return string.IsNullOrWhiteSpace(name) ? string.Empty : name.Trim();
    }

    /// <summary>
    /// Puts the source's hour, minute, second and DateTime kind onto the chosen day.
    /// </summary>
    private static DateTime WithTime(DateTime day, DateTime source)
    {
        return new DateTime(day.Year, day.Month, day.Day, source.Hour, source.Minute, source.Second, source.Kind);
    }

    /// <summary>
    /// Text fields are compared after trimming and with exact case, so added surrounding spaces are
    /// not an edit but a case change is. Status, ids, row version and changed-by name are not
    /// compared.
    /// </summary>
    private static bool SameContent(YearPlanItemModel before, YearPlanItemModel after)
    {
        if (!string.Equals((before.Title ?? string.Empty).Trim(), (after.Title ?? string.Empty).Trim(), StringComparison.Ordinal))
        {
            return false;
        }
        if (!string.Equals(MinistryKey(before.Ministry), MinistryKey(after.Ministry), StringComparison.Ordinal))
        {
            return false;
        }
        if (before.StartsAt != after.StartsAt || before.EndsAt != after.EndsAt)
        {
            return false;
        }
        if (before.PlannedCost != after.PlannedCost)
        {
            return false;
        }
        if (before.FacilityId != after.FacilityId || before.RoomId != after.RoomId)
        {
            return false;
        }
        if (!string.Equals((before.RoomName ?? string.Empty).Trim(), (after.RoomName ?? string.Empty).Trim(), StringComparison.Ordinal))
        {
            return false;
        }
        if (before.ReserveRoom != after.ReserveRoom)
        {
            return false;
        }
        if (!string.Equals((before.Notes ?? string.Empty).Trim(), (after.Notes ?? string.Empty).Trim(), StringComparison.Ordinal))
        {
            return false;
        }
        return SameStaffing(before.Staffing, after.Staffing);
    }

    /// <summary>
    /// Compares staffing position by position, so reordering the same needs counts as a change. A
    /// null list equals an empty one.
    /// </summary>
    private static bool SameStaffing(IReadOnlyList<YearPlanStaffNeed>? left, IReadOnlyList<YearPlanStaffNeed>? right)
    {
        int leftCount = left?.Count ?? 0;
        int rightCount = right?.Count ?? 0;
        if (leftCount != rightCount)
        {
            return false;
        }
        for (int i = 0; i < leftCount; i++)
        {
            YearPlanStaffNeed a = left![i];
            YearPlanStaffNeed b = right![i];
            if (a.TeamId != b.TeamId || a.Count != b.Count)
            {
                return false;
            }
            if (!string.Equals((a.RoleName ?? string.Empty).Trim(), (b.RoleName ?? string.Empty).Trim(), StringComparison.Ordinal))
            {
                return false;
            }
            if (!string.Equals((a.TeamName ?? string.Empty).Trim(), (b.TeamName ?? string.Empty).Trim(), StringComparison.Ordinal))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds each line's amount to the row for its trimmed name, creating the row when the name is
    /// first seen; spentSide picks the column.
    /// </summary>
    private static void AddMoney(Dictionary<string, YearPlanMinistryComparison> rows, IEnumerable<YearPlanMoneyLine>? lines, bool spentSide)
    {
        if (lines == null)
        {
            return;
        }
        foreach (YearPlanMoneyLine line in lines)
        {
            if (line == null)
            {
                continue;
            }
            string key = MinistryKey(line.Name);
            if (!rows.TryGetValue(key, out YearPlanMinistryComparison? row))
            {
                row = new YearPlanMinistryComparison
                {
                    Ministry = string.IsNullOrWhiteSpace(line.Name) ? string.Empty : line.Name.Trim()
                };
                rows[key] = row;
            }
            else if (string.IsNullOrEmpty(row.Ministry) && !string.IsNullOrWhiteSpace(line.Name))
            {
                row.Ministry = line.Name.Trim();
            }

            if (spentSide)
            {
                row.Spent += line.Amount;
            }
            else
            {
                row.Planned += line.Amount;
            }
        }
    }
}
