/*
 * Builds, without touching the database, what a Replace import would remove. For each ImportKind
 * it gives the warning text, an ordered list of tables with a select and a delete statement each,
 * and the count queries that show whether the type has any rows. Giving and attendance statements
 * share an @useRange, @start and @end filter, so one pair of bound dates narrows both the backup
 * read and the delete. KeysKept and FieldsKept apply the same inclusive range to the incoming
 * file's rows. Validate and Refusal gate a Replace before it runs, and LogLine records what each
 * table lost.
 */
using System.Text;

namespace PrineZo;

/// <summary>One answer from the import preview: how to import, and if the file sets a running date range.</summary>
public sealed class ImportReplaceRequest
{
   /// <summary>
   /// Picks the switch branch in Build that supplies the warning and steps. Any kind not named
   /// there gets the membership and anniversary plan.
   /// </summary>
   public ImportKind Kind { get; init; }
   /// <summary>
   /// Only Replace produces steps, range checks and refusals. Any other mode makes Validate and
   /// Refusal return null, and makes KeysKept return every key.
   /// </summary>
   public ImportReplaceMode Mode { get; init; }

   /// <summary>Both empty on File open or All dates for this type means replace every row of that type.</summary>
   public DateTime? RangeStart { get; init; }
   /// <summary>
   /// Only the Date part is ever used by Validate, KeysKept and the writer's parameter binding, so
   /// a time of day on either bound has no effect.
   /// </summary>
   public DateTime? RangeEnd { get; init; }

   /// <summary>
   /// Refusal needs this to be non-blank, together with BackupCompleted, before a Replace may run.
   /// LogLine copies it into the log line as given.
   /// </summary>
   public string BackupPath { get; init; } = string.Empty;
   public bool BackupCompleted { get; init; }
   /// <summary>
   /// The second confirmation. Refusal checks it after the backup and before the date range.
   /// </summary>
   public bool DangerConfirmed { get; init; }
}

/// <summary>
/// One table in a Replace plan: a statement that reads rows for the backup file and a statement
/// that deletes them. The writer runs the selects and the deletes in the same list order.
/// </summary>
public sealed class ImportReplaceStep
{
   public string Table { get; init; } = string.Empty;
   public string SelectSql { get; init; } = string.Empty;
   public string DeleteSql { get; init; } = string.Empty;
}

/// <summary>
/// What Build returns. The writer reads Steps for both the backup and the delete, and HasRows runs
/// only CountSql.
/// </summary>
public sealed class ImportReplacePlan
{
   public ImportKind Kind { get; init; }
   public ImportReplaceMode Mode { get; init; }
   /// <summary>
   /// Shown for the chosen mode, and written as the third line of the backup file.
   /// </summary>
   public string Warning { get; init; } = string.Empty;
   public IReadOnlyList<ImportReplaceStep> Steps { get; init; } = Array.Empty<ImportReplaceStep>();
   /// <summary>
   /// Each query counts a whole table, so the result depends on Kind only, not on Mode or dates.
   /// </summary>
   public IReadOnlyList<string> CountSql { get; init; } = Array.Empty<string>();
}

/// <summary>Pure plan: the warning text and which rows Replace would remove. Nothing here touches the database.</summary>
public static class ImportReplaceScope
{
   // Both boundaries are inclusive.
   private const string Range = "(@useRange = 0 OR (b.OfferingDate >= @start AND b.OfferingDate <= @end))";
   /// <summary>
   /// Class attendance rows carry no date of their own. This clause reads the session date through
   /// the s alias that AttendanceSelect and AttendanceDelete join in.
   /// </summary>
   private const string AttendRange = "(@useRange = 0 OR (s.session_date >= @start AND s.session_date <= @end))";
   private const string VisitRange = "(@useRange = 0 OR (DATE(attendance_date) >= @start AND DATE(attendance_date) <= @end))";
   /// <summary>
   /// Unaliased because sessions are filtered on their own table, with no join.
   /// </summary>
   private const string SessionRange = "(@useRange = 0 OR (session_date >= @start AND session_date <= @end))";

   // Worship roll, the taken stamp, and the headcount live in their own tables, so the attendance file removes them in step with class attendance.
   private const string WorshipRange = "(@useRange = 0 OR (service_date >= @start AND service_date <= @end))";

   /// <summary>Only attendance and giving keep a running date range. Every other type has no top-level activity date and always uses All.</summary>
   public static bool SupportsRange(ImportKind kind) => kind is ImportKind.Giving or ImportKind.Attendance;

   /// <summary>Returns null when the range is usable, or the message to show on the invalid setting row.</summary>
   public static string? Validate(ImportReplaceRequest request)
   {
      // A null request or Add mode sets no dates, so there is nothing to report.
      if (request == null || request.Mode != ImportReplaceMode.Replace) return null;
      var hasStart = request.RangeStart.HasValue;
      var hasEnd = request.RangeEnd.HasValue;
      // Exactly one date set is rejected. Both empty is allowed and means the whole type, which
      // Build and the writer read as no range.
      if (hasStart != hasEnd) return "Type both dates, or leave both empty to replace all of this type.";
      // Equal days pass and give a one-day range. Because both sides use .Date, a start at 18:00
      // and an end at 09:00 on the same day still pass.
      if (hasStart && request.RangeStart!.Value.Date > request.RangeEnd!.Value.Date)
        return "The start date is after the end date.";
      return null;
   }

   /// <summary>
   /// Returns the warning and the ordered steps for one request. A null request becomes a default
   /// one. Any mode other than Replace gets the Add warning and no steps, and Sermons gets no steps
   /// in either mode.
   /// </summary>
   public static ImportReplacePlan Build(ImportReplaceRequest request)
   {
      request ??= new ImportReplaceRequest();
      var replace = request.Mode == ImportReplaceMode.Replace;
      // Dates count only for Replace of a kind that supports a range with both dates present.
      // Otherwise dateText stays empty, and the warning says nothing about dates.
      var hasRange = replace && SupportsRange(request.Kind)
         && request.RangeStart.HasValue && request.RangeEnd.HasValue;
      // Uses the current culture's month names. Only the Giving and Attendance warnings append
      // this text after their first clause.
      var dateText = hasRange
         ? " from " + request.RangeStart!.Value.ToString("MMMM d, yyyy") + " through " + request.RangeEnd!.Value.ToString("MMMM d, yyyy")
         : string.Empty;

      var steps = new List<ImportReplaceStep>();
      string warning;
      switch (request.Kind)
      {
         case ImportKind.Giving:
            warning = replace
               ? "Replace removes gifts" + dateText + ". Funds and people stay. Gifts outside those dates stay when dates are set."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               // Allocations join to gifts by GiftId, and gifts join to batches by BatchId, so the
               // order removes the rows that point at a table before that table. The batch delete
               // then removes only batches left with no gift.
               steps.Add(Step("offering_gift_allocations", GivingAllocationSelect(), GivingAllocationDelete()));
               steps.Add(Step("offering_gifts", GivingGiftSelect(), GivingGiftDelete()));
               steps.Add(Step("offering_batches", GivingBatchSelect(), GivingBatchDelete()));
            }
            break;

         case ImportKind.Children:
            warning = replace
               ? "Replace removes children and the authorized pickup people stored for them. People, classes, and check-in visits stay."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               // Neither statement has a WHERE clause, so Replace empties both tables whole. The
               // pickup rows are removed first.
               steps.Add(Step("authorized_pickup", "SELECT id, first_name, last_name, phone, email, relationship, person_id FROM authorized_pickup", "DELETE FROM authorized_pickup"));
               steps.Add(Step("children", "SELECT id, person_id, child_first_name, child_last_name, allergies, medical FROM children", "DELETE FROM children"));
            }
            break;

         case ImportKind.Groups:
            warning = replace
               ? "Replace removes class enrollment and leaders. Classes stay, so attendance is not removed. People stay."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               // Both tables are emptied whole. The class rows themselves are in no step, which is
               // why the warning says attendance stays.
               steps.Add(Step("sunday_school_teachers", "SELECT assignment_id, class_id, person_id, role FROM sunday_school_teachers", "DELETE FROM sunday_school_teachers"));
               steps.Add(Step("sunday_school_enrollment", "SELECT enrollment_id, class_id, person_id, status FROM sunday_school_enrollment", "DELETE FROM sunday_school_enrollment"));
            }
            break;

         case ImportKind.Serving:
            warning = replace
               ? "Replace removes serving teams, dates, and assignments. Events and people stay."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               // Assignments point at slots by slot_id, and slots point at roles by role_id, so
               // they are deleted in that order.
               steps.Add(Step("serving_assignments", "SELECT assignment_id, slot_id, person_id, response, note FROM serving_assignments", "DELETE FROM serving_assignments"));
               steps.Add(Step("serving_slots", "SELECT slot_id, role_id, serve_date, notes FROM serving_slots", "DELETE FROM serving_slots"));
               steps.Add(Step("serving_roles", "SELECT role_id, role_name FROM serving_roles", "DELETE FROM serving_roles"));
            }
            break;

         case ImportKind.Attendance:
            warning = replace
               ? "Replace removes class attendance, worship attendance, the worship headcount, and visitor visits" + dateText + ". Classes and people stay."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               // Class attendance is deleted before the sessions it joins to, so the attendance
               // delete can still read session_date. The visitor and worship tables each filter on
               // their own date column with the same bound dates.
               steps.Add(Step("sunday_school_attendance", AttendanceSelect(), AttendanceDelete()));
               steps.Add(Step("visitor_attendance", VisitSelect(), VisitDelete()));
               steps.Add(Step("sunday_school_sessions", SessionSelect(), SessionDelete()));
               steps.Add(Step("worship_attendance", WorshipSelect(), WorshipDelete()));
               steps.Add(Step("worship_roll_taken", WorshipTakenSelect(), WorshipTakenDelete()));
               steps.Add(Step("worship_headcount", HeadcountSelect(), HeadcountDelete()));
            }
            break;

         case ImportKind.Calendar:
            warning = replace
               ? "Replace removes calendar events that are not linked from a serving date. Serving, people, and other records stay."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            // One statement both selects and deletes, with the same NOT IN list of events kept for
            // serving.
            if (replace) steps.Add(Step("church_events", CalendarSelect(), CalendarDelete()));
            break;

         case ImportKind.Sermons:
            // Sermons touch no table listed here, so Replace plans no steps, matching CountSql.
            warning = "Add to existing leaves what is already on file. A match uses the choice on that row.";
            break;

         // Every other kind falls here and plans to clear membership and anniversaries.
         default:
            // Membership and anniversary tables are emptied whole. People and households are not
            // in any step.
            warning = replace
               ? "Replace removes church membership rows and anniversary rows, then writes them again from this file. People and households stay, because giving, classes, serving, attendance, and other records use them. A person already on file still uses the choice on that row for name, phone, and address."
               : "Add to existing leaves what is already on file. A match uses the choice on that row.";
            if (replace)
            {
               steps.Add(Step("ChurchMembers", "SELECT Id, PersonId, FamilyId, DateBecameMember, IsActive FROM ChurchMembers", "DELETE FROM ChurchMembers"));
               steps.Add(Step("anniversaries", "SELECT id, last_name, first_name_husband, first_name_wife, anniversary_date FROM anniversaries", "DELETE FROM anniversaries"));
            }
            break;
      }

      return new ImportReplacePlan
      {
         Kind = request.Kind,
         Mode = request.Mode,
         Warning = warning,
         Steps = steps,
         CountSql = CountSql(request.Kind),
      };
   }

   /// <summary>The rows this import keeps. Add keeps every key. Replace keeps what the range leaves outside it.</summary>
   public static IReadOnlyList<string> KeysKept(
      ImportReplaceRequest? request,
      IReadOnlyList<string> keys,
      IReadOnlyDictionary<string, Dictionary<string, string>>? fields)
   {
      // A null key list is treated as empty, so every path returns a list.
      keys ??= Array.Empty<string>();
      // Add keeps everything. ToList returns a new list, so the caller's list is never the one
      // handed back.
      if (request == null || request.Mode != ImportReplaceMode.Replace) return keys.ToList();
      // Replace without a usable range clears the whole type, so no incoming row counts as kept. A
      // kind without range support always lands here.
      if (!SupportsRange(request.Kind) || !request.RangeStart.HasValue || !request.RangeEnd.HasValue)
         return Array.Empty<string>();
      var start = request.RangeStart.Value.Date;
      var end = request.RangeEnd.Value.Date;
      var kept = new List<string>();
      foreach (var key in keys)
      {
         // A key stays only when its date falls outside the range or no date can be found. With a
         // range from the 1st to the 10th of a month, a row dated the 10th is dropped and one
         // dated the 11th is kept.
         if (!InRange(request.Kind, key, fields, start, end)) kept.Add(key);
      }
      return kept;
   }

   /// <summary>Only the kept rows of import, so the code after the check never sees what Replace will delete.</summary>
   public static Dictionary<string, Dictionary<string, string>> FieldsKept(
      ImportReplaceRequest? request,
      IReadOnlyDictionary<string, Dictionary<string, string>>? fields)
   {
      // Ordinal comparison, so keys that differ only in case are separate rows.
      var kept = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
      if (fields == null) return kept;
      // Reusing KeysKept keeps the two filters in agreement, and the set makes each lookup in the
      // loop constant time.
      var keep = new HashSet<string>(
         KeysKept(request, fields.Keys.ToList(), fields),
         StringComparer.Ordinal);
      foreach (var pair in fields)
      {
         // The inner dictionaries are the same objects as in fields. A change to one shows in
         // both.
         if (keep.Contains(pair.Key)) kept[pair.Key] = pair.Value;
      }
      return kept;
   }

   /// <summary>Blocks a file-wide clear that has no safety net. Null when Replace may run.</summary>
   public static string? Refusal(ImportReplaceRequest? request)
   {
      // Add never deletes, so it is never refused.
      if (request == null || request.Mode != ImportReplaceMode.Replace) return null;
      // The order of checks decides which message the user sees: backup first, then the second
      // confirmation, then the dates from Validate.
      if (!request.BackupCompleted || string.IsNullOrWhiteSpace(request.BackupPath))
         return "Replace did not run. The backup did not finish.";
      if (!request.DangerConfirmed)
         return "Replace did not run. The second confirmation was not given.";
      return Validate(request);
   }

   /// <summary>One log line for a Replace that ran: the type, the dates, the backup file, and the rows removed from each table.</summary>
   public static string LogLine(ImportReplaceRequest request, IReadOnlyList<(string Table, int Count)> removed)
   {
      var title = ImportCatalog.Find(request.Kind).Title;
      var builder = new StringBuilder();
      builder.Append("Import replace ");
      builder.Append(title);
      builder.Append('.');
      // Same test Bind uses to set @useRange, so the log names dates exactly when the statements
      // were filtered by them.
      if (SupportsRange(request.Kind) && request.RangeStart.HasValue && request.RangeEnd.HasValue)
      {
         builder.Append(" Dates ");
         // Invariant yyyy-MM-dd, so the line reads the same under any culture.
         builder.Append(request.RangeStart.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
         builder.Append(" through ");
         builder.Append(request.RangeEnd.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
         builder.Append('.');
      }
      else
      {
         builder.Append(" All dates for this type.");
      }
      builder.Append(" Backup ");
      builder.Append(request.BackupPath);
      builder.Append('.');
      // Tables appear in plan order. A giving Replace might end with " offering_gift_allocations
      // 3. offering_gifts 2. offering_batches 1."
      foreach (var (table, count) in removed ?? Array.Empty<(string Table, int Count)>())
      {
         builder.Append(' ');
         builder.Append(table);
         builder.Append(' ');
         builder.Append(count.ToString(System.Globalization.CultureInfo.InvariantCulture));
         builder.Append('.');
      }
      return builder.ToString();
   }

   /// <summary>
   /// Finds one date for a row and tests it against the inclusive range. A giving row uses the
   /// GiftDate field of its fields entry when that parses as yyyy-MM-dd. Otherwise, and for
   /// attendance, the key is split on '|', and the first part that parses as yyyy-MM-dd is used. A
   /// row with no parsable date is reported as out of range, so KeysKept keeps it.
   /// </summary>
   private static bool InRange(
      ImportKind kind,
      string key,
      IReadOnlyDictionary<string, Dictionary<string, string>>? fields,
      DateTime start,
      DateTime end)
   {
      DateTime? gift = null;
      if (kind == ImportKind.Giving
         && fields != null
         && fields.TryGetValue(key, out var row)
         && row.TryGetValue("GiftDate", out var text)
         && DateTime.TryParseExact(text, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var gd))
         gift = gd.Date;
      else
      {
         // For a key like "class|yyyy-MM-dd|name", the first part fails to parse and is skipped,
         // and the middle part becomes the date.
         foreach (var part in (key ?? string.Empty).Split('|'))
         {
            if (!DateTime.TryParseExact(part, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
               System.Globalization.DateTimeStyles.None, out var date))
               continue;
            gift = date.Date;
            break;
         }
      }
      if (gift == null) return false;
      // Both bounds are inclusive, matching the SQL ranges.
      return gift.Value >= start && gift.Value <= end;
   }

   /// <summary>
   /// HasRows reports data as soon as any one of these is above zero. Sermons has none, and HasRows
   /// returns false for it before reaching here.
   /// </summary>
   private static IReadOnlyList<string> CountSql(ImportKind kind) => kind switch
   {
      ImportKind.Giving => new[] { "SELECT COUNT(*) FROM offering_gifts" },
      ImportKind.Children => new[] { "SELECT COUNT(*) FROM children" },
      ImportKind.Groups => new[]
      {
         "SELECT COUNT(*) FROM sunday_school_enrollment",
         "SELECT COUNT(*) FROM sunday_school_teachers",
      },
      ImportKind.Serving => new[]
      {
         "SELECT COUNT(*) FROM serving_roles",
         "SELECT COUNT(*) FROM serving_assignments",
      },
      ImportKind.Attendance => new[]
      {
         "SELECT COUNT(*) FROM sunday_school_attendance",
         "SELECT COUNT(*) FROM visitor_attendance",
      },
      ImportKind.Calendar => new[] { "SELECT COUNT(*) FROM church_events" },
      ImportKind.Sermons => Array.Empty<string>(),
      _ => new[] { "SELECT COUNT(*) FROM ChurchMembers", "SELECT COUNT(*) FROM anniversaries" },
   };

   private static ImportReplaceStep Step(string table, string selectSql, string deleteSql) =>
      new()
      {
         Table = table,
         SelectSql = selectSql,
         DeleteSql = deleteSql,
      };

   // Every giving statement joins to its batch, so the date range reads the batch date.
   private static string GivingAllocationSelect() =>
      "SELECT a.AllocationId, a.GiftId, a.FundId, a.Amount, b.OfferingDate " +
      "FROM offering_gift_allocations a " +
      "INNER JOIN offering_gifts g ON g.GiftId = a.GiftId " +
      "INNER JOIN offering_batches b ON b.BatchId = g.BatchId " +
      "WHERE " + Range;

   /// <summary>
   /// In MySQL "DELETE a FROM ..." removes rows only from the a table. The joins only supply the
   /// batch date for the range.
   /// </summary>
   private static string GivingAllocationDelete() =>
      "DELETE a FROM offering_gift_allocations a " +
      "INNER JOIN offering_gifts g ON g.GiftId = a.GiftId " +
      "INNER JOIN offering_batches b ON b.BatchId = g.BatchId " +
      "WHERE " + Range;

   /// <summary>
   /// Selects the batch date as well, so the backup shows the date the range was tested on.
   /// </summary>
   private static string GivingGiftSelect() =>
      "SELECT g.GiftId, g.BatchId, g.GiftType, g.PersonId, g.GiverName, g.Amount, g.CheckNumber, " +
      "g.Notes, g.ImportFingerprint, b.OfferingDate " +
      "FROM offering_gifts g " +
      "INNER JOIN offering_batches b ON b.BatchId = g.BatchId " +
      "WHERE " + Range;

   /// <summary>
   /// Removes gifts only. Their batches go in the next step.
   /// </summary>
   private static string GivingGiftDelete() =>
      "DELETE g FROM offering_gifts g " +
      "INNER JOIN offering_batches b ON b.BatchId = g.BatchId " +
      "WHERE " + Range;

   // Deleted after gifts. Only batches that no longer hold a gift are removed.
   private static string GivingBatchSelect() =>
      "SELECT b.BatchId, b.OfferingDate, b.Notes FROM offering_batches b WHERE " + Range;

   /// <summary>
   /// The LEFT JOIN with g.GiftId IS NULL picks batches that no longer hold a gift. This step runs
   /// after the gift delete, and gifts are filtered by their batch's date, so a batch in range has
   /// no gift left by then.
   /// </summary>
   private static string GivingBatchDelete() =>
      "DELETE b FROM offering_batches b " +
      "LEFT JOIN offering_gifts g ON g.BatchId = b.BatchId " +
      "WHERE g.GiftId IS NULL AND " + Range;

   /// <summary>
   /// Adds session_date to the backup row, so the date that decided the match is kept.
   /// </summary>
   private static string AttendanceSelect() =>
      "SELECT a.session_id, a.person_id, a.present, s.session_date " +
      "FROM sunday_school_attendance a " +
      "INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id " +
      "WHERE " + AttendRange;

   /// <summary>
   /// Joins sessions only to read their date. Only attendance rows are removed.
   /// </summary>
   private static string AttendanceDelete() =>
      "DELETE a FROM sunday_school_attendance a " +
      "INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id " +
      "WHERE " + AttendRange;

   // Typed visits carry no session row, so the range reads attendance_date directly.
   private static string VisitSelect() =>
      "SELECT attendance_id, visitor_person_id, attendance_date, comments FROM visitor_attendance " +
      "WHERE " + VisitRange;

   /// <summary>
   /// Uses the same clause as VisitSelect, so the delete removes the rows the backup read.
   /// </summary>
   private static string VisitDelete() =>
      "DELETE FROM visitor_attendance WHERE " + VisitRange;

   private static string SessionSelect() =>
      "SELECT session_id, class_id, session_date FROM sunday_school_sessions WHERE " + SessionRange;

   /// <summary>
   /// Runs after the attendance delete in the plan, since attendance rows join to sessions by
   /// session_id.
   /// </summary>
   private static string SessionDelete() =>
      "DELETE FROM sunday_school_sessions WHERE " + SessionRange;

   private static string WorshipSelect() =>
      "SELECT attendance_id, service_date, person_id, present, one_sunday_only " +
      "FROM worship_attendance WHERE " + WorshipRange;

   /// <summary>
   /// Worship rows filter on their own service_date, with no join.
   /// </summary>
   private static string WorshipDelete() =>
      "DELETE FROM worship_attendance WHERE " + WorshipRange;

   private static string WorshipTakenSelect() =>
      "SELECT service_date, service_name, saved_at FROM worship_roll_taken WHERE " + WorshipRange;

   /// <summary>
   /// Shares WorshipRange on service_date with the roll and the headcount.
   /// </summary>
   private static string WorshipTakenDelete() =>
      "DELETE FROM worship_roll_taken WHERE " + WorshipRange;

   private static string HeadcountSelect() =>
      "SELECT service_date, headcount FROM worship_headcount WHERE " + WorshipRange;

   /// <summary>
   /// The last attendance step. Removing the headcount depends on no other table.
   /// </summary>
   private static string HeadcountDelete() =>
      "DELETE FROM worship_headcount WHERE " + WorshipRange;

   // Calendar Replace leaves events that a serving date links to, and the parents of those events.
   private static string CalendarSelect() =>
      "SELECT event_id, event_name, start_datetime, end_datetime, location, description FROM church_events " +
      "WHERE event_id NOT IN (\r\n" +
      "                SELECT id FROM (\r\n" +
      "                    SELECT event_id AS id FROM serving_slots WHERE event_id IS NOT NULL\r\n" +
      "                    UNION\r\n" +
      "                    SELECT e.parent_event_id AS id FROM church_events e\r\n" +
      "                    INNER JOIN serving_slots s ON s.event_id = e.event_id\r\n" +
      "                    WHERE e.parent_event_id IS NOT NULL\r\n" +
      "                ) kept)";

   /// <summary>
   /// The kept ids sit inside a derived table named kept, because MySQL rejects a DELETE whose
   /// subquery reads the target table directly, and the extra layer lets it run. Both inner selects
   /// drop NULL ids, because one NULL in a NOT IN list makes the test match no row at all.
   /// </summary>
   private static string CalendarDelete() =>
      "DELETE FROM church_events WHERE event_id NOT IN (\r\n" +
      "                SELECT id FROM (\r\n" +
      "                    SELECT event_id AS id FROM serving_slots WHERE event_id IS NOT NULL\r\n" +
      "                    UNION\r\n" +
      "                    SELECT e.parent_event_id AS id FROM church_events e\r\n" +
      "                    INNER JOIN serving_slots s ON s.event_id = e.event_id\r\n" +
      "                    WHERE e.parent_event_id IS NOT NULL\r\n" +
      "                ) kept)";
}
