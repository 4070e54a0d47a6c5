/*
 * Stores and changes a church's year plan in MySQL: one plan row per year, its items with staffing
 * needs and comment threads, who has a plan open, and an audit trail. Public methods make sure the
 * tables exist, open the connection, do their work and disconnect in a finally block, while the
 * private helpers expect that connection to be open already. Each update or delete of an item is
 * guarded on the row_version the caller last saw and raises it by one. Approval writes the item, a
 * church_events row and, optionally, a facility reservation in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MySqlConnector;

namespace PrineZo
{
  /// <summary>
  /// Owns the year plan's data: one plan per year, its items, the staffing and the conversation on
  /// each.
  /// 
  /// Publishing an approved item books the church calendar and, when asked for, the room. Those rows
  /// are written inside the approval's own transaction; this class keeps the links back as
  /// published_event_id and published_reservation_id.
  /// </summary>
  public class YearPlanDatabase : PrineZoDatabase
  {
    #region Singleton

    /// <summary>
    /// Built once, when the class is first used. Every caller shares this instance and the
    /// connection state it inherits, so the public methods connect and disconnect around each call
    /// rather than keeping the connection open.
    /// </summary>
    private static readonly YearPlanDatabase _instance = new YearPlanDatabase();

    public static YearPlanDatabase Instance
    {
      get { return _instance; }
    }

    #endregion

    #region SQL

    // The year's plan. One plan per year so a year's proposals are one thing to look at.
    public const string CreatePlansSql = @"
            CREATE TABLE IF NOT EXISTS year_plans (
                plan_id INT AUTO_INCREMENT PRIMARY KEY,
                plan_year INT NOT NULL,
                created_by_user_id INT NULL,
                created_by_name VARCHAR(200) NOT NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                UNIQUE KEY uk_year_plans_year (plan_year)
            )";

    // published_event_id and published_reservation_id are left null until an approval moves an
    // item onto the church calendar and the room diary.
    public const string CreateItemsSql = @"
            CREATE TABLE IF NOT EXISTS year_plan_items (
                item_id INT AUTO_INCREMENT PRIMARY KEY,
                plan_id INT NOT NULL,
                title VARCHAR(200) NOT NULL,
                ministry VARCHAR(200) NOT NULL,
                starts_at DATETIME NOT NULL,
                ends_at DATETIME NOT NULL,
                status VARCHAR(20) NOT NULL,
                planned_cost DECIMAL(12,2) NOT NULL DEFAULT 0,
                facility_id INT NULL,
                room_id INT NULL,
                room_name VARCHAR(200) NULL,
                reserve_room TINYINT(1) NOT NULL DEFAULT 0,
                notes TEXT NULL,
                changed_by_user_id INT NULL,
                changed_by_name VARCHAR(200) NOT NULL,
                changed_at DATETIME NOT NULL,
                row_version INT NOT NULL DEFAULT 1,
                published_event_id INT NULL,
                published_reservation_id INT NULL,
                FOREIGN KEY (plan_id) REFERENCES year_plans(plan_id) ON DELETE CASCADE
            )";

    /// <summary>
    /// Staffing rows belong to one item and go with it through the cascade. team_id may be null,
    /// but team_name may not, so ReplaceStaffing stores an empty string when no team name is given.
    /// </summary>
    public const string CreateStaffingSql = @"
            CREATE TABLE IF NOT EXISTS year_plan_staffing (
                staffing_id INT AUTO_INCREMENT PRIMARY KEY,
                item_id INT NOT NULL,
                team_id INT NULL,
                team_name VARCHAR(200) NOT NULL,
                role_name VARCHAR(200) NOT NULL,
                volunteer_count INT NOT NULL,
                FOREIGN KEY (item_id) REFERENCES year_plan_items(item_id) ON DELETE CASCADE
            )";

    /// <summary>
    /// resolved starts at 0 and is only ever set to 1 by ResolveComment. Comments are never deleted
    /// one by one here; they go only when their item is deleted.
    /// </summary>
    public const string CreateCommentsSql = @"
            CREATE TABLE IF NOT EXISTS year_plan_comments (
                comment_id INT AUTO_INCREMENT PRIMARY KEY,
                item_id INT NOT NULL,
                author_user_id INT NULL,
                author_name VARCHAR(200) NOT NULL,
                body TEXT NOT NULL,
                created_at DATETIME NOT NULL,
                resolved TINYINT(1) NOT NULL DEFAULT 0,
                FOREIGN KEY (item_id) REFERENCES year_plan_items(item_id) ON DELETE CASCADE
            )";

    // There is no lock on an item. This table is how the people who have the same plan open can
    // see each other.
    public const string CreatePresenceSql = @"
            CREATE TABLE IF NOT EXISTS year_plan_presence (
                plan_id INT NOT NULL,
                user_id INT NOT NULL,
                user_name VARCHAR(200) NOT NULL,
                last_seen DATETIME NOT NULL,
                PRIMARY KEY (plan_id, user_id),
                FOREIGN KEY (plan_id) REFERENCES year_plans(plan_id) ON DELETE CASCADE
            )";

    /// <summary>
    /// Unlike the other tables, audit rows have no foreign key, so they stay after their item or
    /// plan is removed.
    /// </summary>
    public const string CreateAuditSql = @"
            CREATE TABLE IF NOT EXISTS year_plan_audit (
                audit_id INT AUTO_INCREMENT PRIMARY KEY,
                plan_id INT NOT NULL,
                item_id INT NULL,
                action VARCHAR(40) NOT NULL,
                actor_user_id INT NULL,
                actor_name VARCHAR(200) NOT NULL,
                note TEXT NULL,
                created_at DATETIME NOT NULL
            )";

    #endregion

    #region Setup

    /// <summary>
    /// Creates the year plan's tables if they are not there yet. Called before every read and write,
    /// so nothing depends on something having run first.
    /// </summary>
    public void CreateYearPlanTables()
    {
      // A failed connect returns quietly. The calling method then makes its own connect attempt
      // and reports the failure in its own way.
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
      try
      {
        // Order matters: items reference plans, and staffing and comments reference items, so each
        // parent table is created before any table that points at it.
        Ensure(CreatePlansSql);
        Ensure(CreateItemsSql);
        Ensure(CreateStaffingSql);
        Ensure(CreateCommentsSql);
        Ensure(CreatePresenceSql);
        Ensure(CreateAuditSql);
      }
      catch (Exception ex)
      {
        // A failure is only logged. The caller still goes on to connect, and a table that is
        // really missing then shows up as an exception in the caller's own query.
        SimpleFileLogger.LogError("Error creating year plan tables", ex);
      }
      finally
      {
        // Because this disconnects when it finishes, every caller runs it before opening its own
        // connection, never after.
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>
    /// The year's plan, created the first time anyone opens that year. A year with nothing in it is
    /// still a plan, because that is how a proposer knows they are looking at the right place.
    /// </summary>
    public int EnsurePlan(int year, int userId, string userName)
    {
      // Table setup runs first because it opens and closes a connection of its own.
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
      try
      {
        // Returns the existing plan's id for that year or the id of a row just inserted. The year
        // is not checked, so any integer makes a plan.
        return EnsurePlanOpen(year, userId, userName);
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error ensuring a year plan", ex);
        // 0 means no plan. Callers such as SaveItem and CopyLastYear treat an id of 0 or less as a
        // failure.
        return 0;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    #endregion

    #region Reads

    /// <summary>Every item for a year, ordered as the grid wants them: by when they start.</summary>
    public List<YearPlanItemModel> ListItems(int year)
    {
      // A connection or query failure returns null, not an empty list. An empty list means the
      // year simply has no items, so callers must tell the two apart.
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
      try
      {
        var items = new List<YearPlanItemModel>();
        // item_id breaks ties, so items that start at the same moment keep a stable order between
        // reads.
        using (var command = new MySqlCommand(@"
                    SELECT i.item_id, i.plan_id, p.plan_year, i.title, i.ministry, i.starts_at, i.ends_at, i.status,
                           i.planned_cost, i.facility_id, i.room_id, i.room_name, i.reserve_room, i.notes,
                           i.changed_by_user_id, i.changed_by_name, i.changed_at, i.row_version,
                           i.published_event_id, i.published_reservation_id
                    FROM year_plan_items i
                    INNER JOIN year_plans p ON p.plan_id = i.plan_id
                    WHERE p.plan_year = @year
                    ORDER BY i.starts_at, i.item_id;", MelronorConnection))
        {
          command.Parameters.AddWithValue("@year", year);
          using (var reader = command.ExecuteReader())
          {
            while (reader.Read()) items.Add(ReadItem(reader));
          }
        }
        // Staffing for all the items comes from one extra query. Comments are not loaded for the
        // list; only GetItem reads them.
        AttachStaffing(items);
        return items;
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error listing the year plan", ex);
        return null;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    public YearPlanItemModel GetItem(int itemId)
    {
      CreateYearPlanTables();
      // Ids of zero or less return null without touching the database. Null also stands for a
      // missing item and for any error.
      if (itemId <= 0) return null;
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
      try
      {
        var item = ReadItemById(itemId);
        if (item == null) return null;
        // AttachStaffing takes a list, so the single item is wrapped in one.
        AttachStaffing(new List<YearPlanItemModel>() { item });
        item.Comments = ReadComments(itemId);
        return item;
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error reading a year plan item", ex);
        return null;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    #endregion

    #region Writes

    /// <summary>
    /// Saves an item's whole form at once: the named bits and the people who are needed, so a
    /// proposer never has to hit save twice to finish one thought. A new item (itemId 0) is made in
    /// Draft no matter what the form says, which is exactly the thing that keeps a half edit off the
    /// plan.
    /// </summary>
    public YearPlanActionResult SaveItem(YearPlanItemModel item, int expectedVersion, int userId, string userName)
    {
      // Validation runs before any database work, so an invalid form costs no connection and
      // reports the rule's own message.
      string problem = YearPlanRules.ValidateItem(item);
      if (problem != null) return YearPlanActionResult.Fail(problem);
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return YearPlanActionResult.Fail("NotFound");
      try
      {
        // A form that only knows its year gets the plan id here. This runs outside the transaction
        // below, so a plan created here stays even if the item save then fails.
        if (item.PlanId <= 0) item.PlanId = EnsurePlanOpen(item.PlanYear, userId, userName);
        if (item.PlanId <= 0) return YearPlanActionResult.Fail("NotFound");

        using (var transaction = MelronorConnection.BeginTransaction())
        {
          // A new item has no version to check. It is inserted, given its staffing and committed
          // at once.
          if (item.ItemId <= 0)
          {
            item.Status = "Draft";
            item.ItemId = InsertItem(item, userId, userName, transaction);
            // Staffing is written after the insert because it needs the new ItemId.
            ReplaceStaffing(item, transaction);
            transaction.Commit();
            return YearPlanActionResult.Done("Saved", item);
          }

          // The current row is read inside the transaction so the status rules and the version
          // check see what the update will act on.
          var existing = ReadItemById(item.ItemId, transaction);
          if (existing == null)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("NotFound");
          }
          if (YearPlanRules.IsConflict(expectedVersion, existing.RowVersion))
          {
            transaction.Rollback();
            // After the rollback there is no transaction, so staffing and comments are read
            // plainly. This gives the caller the full current item to compare against their edit.
            AttachStaffing(new List<YearPlanItemModel>() { existing });
            existing.Comments = ReadComments(existing.ItemId);
            return YearPlanActionResult.Fail("Conflict", existing);
          }

          // The new status depends on both the stored item and the form.
          // YearPlanRules.StatusAfterSave makes that choice.
          item.Status = YearPlanRules.StatusAfterSave(existing, item);
          // The published links are taken from the stored row, not from the form. UpdateItem
          // writes both columns, so a form that carried no ids would otherwise cut the item off
          // from its calendar event and reservation.
          item.PublishedEventId = existing.PublishedEventId;
          item.PublishedReservationId = existing.PublishedReservationId;
          // The UPDATE only matches when row_version still equals expectedVersion. Example: two
          // people both open version 4; the first save moves the row to 5, and the second save's
          // WHERE row_version = 4 matches no row, so it ends up here as a Conflict.
          if (!UpdateItem(item, expectedVersion, userId, userName, transaction))
          {
            transaction.Rollback();
            // A fresh read after the rollback shows the winner's version. It is null if the item
            // was deleted in the meantime, and the Conflict is then returned with no item.
            var after = ReadItemById(item.ItemId);
            if (after != null) AttachStaffing(new List<YearPlanItemModel>() { after });
            return YearPlanActionResult.Fail("Conflict", after);
          }
          ReplaceStaffing(item, transaction);
          transaction.Commit();

          // Mirrors row_version = row_version + 1 in UpdateItem without another read. A save at
          // version 4 hands back 5, which the caller passes on the next save.
          item.RowVersion = expectedVersion + 1;
          item.ChangedByName = CleanName(userName);
          item.ChangedAt = DateTime.Now;
          return YearPlanActionResult.Done("Saved", item);
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error saving a year plan item", ex);
        // Every exception, including a failed insert or update, is logged and reported as
        // NotFound.
        return YearPlanActionResult.Fail("NotFound");
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>
    /// The ministry asking for its year to be looked at. It does not change the item's own words,
    /// because what they wrote is what they want to be judged on, and it does not touch the calendar
    /// either: a proposed item is a request and nothing in the church is blocked by it.
    /// </summary>
    public YearPlanActionResult Submit(int itemId, int expectedVersion, int userId, string userName)
    {
      // Moves the item to Proposed when YearPlanRules.CanSubmit allows its current status. The
      // null audit action and null note mean no audit row and no comment are written.
      var result = ChangeStatus(itemId, expectedVersion, userId, userName, YearPlanRules.CanSubmit, "Proposed", null, null);
      return result;
    }

    /// <summary>
    /// Approves an item and publishes it: onto the whole church calendar and, if it asked for the
    /// room and a person is given to book it for, into the facility diary. A room already held by an
    /// approved booking stops the approval; one held by a pending booking stops it until the approver
    /// has acknowledged that.
    /// 
    /// Any failed write rolls the whole thing back, so an approval never half-happens.
    /// </summary>
    public YearPlanActionResult Approve(int itemId, int expectedVersion, int userId, string userName, int personId, bool acknowledgePending)
    {
      // The year plan, church events and reservation tables are all set up before connecting,
      // because Approve writes to all three within one transaction.
      CreateYearPlanTables();
      EventsDatabase.Instance.CreateChurchEventsTable();
      new ReservationsDatabase().CreateReservationTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return YearPlanActionResult.Fail("NotFound");
      try
      {
        using (var transaction = MelronorConnection.BeginTransaction())
        {
          // Every check below happens before any write, so their rollbacks only close the
          // transaction.
          var item = ReadItemById(itemId, transaction);
          if (item == null)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("NotFound");
          }
          if (YearPlanRules.IsConflict(expectedVersion, item.RowVersion))
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("Conflict", item);
          }
          // YearPlanRules.CanApprove decides which current statuses may be approved; anything else
          // returns WrongStatus with the item as stored.
          if (!YearPlanRules.CanApprove(item.Status))
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("WrongStatus", item);
          }

          // The transaction is passed along because MySqlConnector rejects a command on a
          // connection with an open transaction unless the command carries it. The item returned
          // by any later branch then includes its staffing.
          AttachStaffing(new List<YearPlanItemModel>() { item }, transaction);
          // ReadRoomHits returns nothing when the item does not ask for a room, so DecideRoom
          // receives the request flag, the facility and any overlapping bookings.
          YearPlanRoomDecision decision = YearPlanRules.DecideRoom(item.ReserveRoom, item.FacilityId, ReadRoomHits(item, transaction));
          if (decision == YearPlanRoomDecision.BlockedByApproved)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("RoomBlocked", item);
          }
          // An acknowledged pending clash goes ahead. Without the acknowledgement the caller gets
          // RoomAsk and can call again with acknowledgePending set.
          if (decision == YearPlanRoomDecision.AskAboutPending && !acknowledgePending)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("RoomAsk", item);
          }

          bool wantsRoom = YearPlanRules.PublishesToFacilities("Approved", item.ReserveRoom, item.FacilityId);
          // Example: an item that reserves a room in facility 3 but is approved with personId 0
          // has wantsRoom true and roomSkipped true. It still goes on the calendar, and the result
          // reads SavedRoomSkipped.
          bool roomSkipped = wantsRoom && personId <= 0;

          // The calendar event is required; a failure stops the approval before any reservation is
          // touched.
          int eventId = PublishEvent(item, transaction);
          if (eventId <= 0)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("CalendarFailed", item);
          }

          int? reservationId = item.PublishedReservationId;
          // A reservation is made or refreshed only when a room is wanted and there is a person to
          // book it for.
          if (wantsRoom && personId > 0)
          {
            int built = PublishReservation(item, personId, userId, userName, transaction);
            if (built <= 0)
            {
              transaction.Rollback();
              return YearPlanActionResult.Fail("CalendarFailed", item);
            }
            reservationId = built;
          }
          else if (item.PublishedReservationId.HasValue && item.PublishedReservationId.Value > 0)
          {
            // The room is not being booked this time, so a reservation built for this proposal
            // earlier is cancelled. The link stays, so a later approval brings the same one back.
            CancelReservation(item.PublishedReservationId.Value, transaction);
          }

          // Status, event link and reservation link are set on the model now, because UpdateItem
          // writes all of them from it.
          item.Status = "Approved";
          item.PublishedEventId = eventId;
          item.PublishedReservationId = reservationId;
          if (!UpdateItem(item, expectedVersion, userId, userName, transaction))
          {
            transaction.Rollback();
            // The version moved since the check above, so nothing from this approval is kept. The
            // fresh read after the rollback shows the caller what is stored now.
            return YearPlanActionResult.Fail("Conflict", ReadItemById(itemId));
          }
          // Matches the row_version + 1 in UpdateItem, so the caller can save again with this
          // version.
          item.RowVersion = expectedVersion + 1;
          // Two audit rows are written, one for the approval and one for the publishing. Both are
          // in the same transaction, so a failed update leaves neither.
          WriteAudit(item.PlanId, item.ItemId, "Approve", userId, userName, null, transaction);
          WriteAudit(item.PlanId, item.ItemId, "Publish", userId, userName, null, transaction);
          transaction.Commit();
          // Only the result code differs between the two outcomes; in both the committed item is
          // returned with its new version and links.
          return YearPlanActionResult.Done(roomSkipped ? "SavedRoomSkipped" : "Saved", item);
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error approving a year plan item", ex);
        // Any exception, from the calendar insert to the audit write, is reported as
        // CalendarFailed. Disposing the uncommitted transaction discards every write made so far.
        return YearPlanActionResult.Fail("CalendarFailed");
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>
    /// Sends an item back for more work, with the reason saved on it. The reason is also written into
    /// the item's own conversation, because the ministry reads an item's comments rather than opening
    /// the year plan's audit trail: this is how the proposer finds out and what they are told.
    /// 
    /// The note is required, since "sent back" with nothing after it is a dead end with another name
    /// on it, and it fires no booking.
    /// </summary>
    public YearPlanActionResult SendBack(int itemId, int expectedVersion, string note, int userId, string userName)
    {
      // A note that is blank or only whitespace is refused before any database work.
      if (string.IsNullOrWhiteSpace(note)) return YearPlanActionResult.Fail("NeedNote");
      // Unlike Submit, this passes an audit action and a note, so ChangeStatus also writes a
      // SendBack audit row and adds the trimmed note to the item's comments.
      return ChangeStatus(itemId, expectedVersion, userId, userName, YearPlanRules.CanSendBack, "SentBack", "SendBack", note.Trim());
    }

    /// <summary>
    /// Copies last year's plan into the year the proposers are working on. The copied items keep no
    /// link to what they came from, because last year's booking is the year just gone and has to do
    /// nothing towards this one.
    /// 
    /// The year plan's own past plans are what is copied; the calendar's events are a second guess,
    /// for when a plan was never built. Items already copied are not copied again, so a second click
    /// is harmless.
    /// </summary>
    public int CopyLastYear(int targetYear, int userId, string userName)
    {
      CreateYearPlanTables();
      EventsDatabase.Instance.CreateChurchEventsTable();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
      try
      {
        // The source is always the year just before the target year.
        int sourceYear = targetYear - 1;
        var sources = LoadPlanSources(sourceYear);
        // Calendar events are read only when the previous year has no plan items at all; a plan
        // with even one item is copied alone.
        if (sources.Count == 0) sources = LoadEventSources(sourceYear);
        List<YearPlanItemModel> copies = YearPlanRules.CopyIntoYear(sources, targetYear);
        // When nothing would be copied, the method returns before EnsurePlanOpen, so no empty plan
        // is made for the target year.
        if (copies.Count == 0) return 0;

        // The plan row is made outside the transaction and stays even if the copy below fails.
        int planId = EnsurePlanOpen(targetYear, userId, userName);
        if (planId <= 0) return 0;

        int copied = 0;
        // All copies go in one transaction, so either every new item is saved or none is. The
        // count returned only covers a committed copy.
        using (var transaction = MelronorConnection.BeginTransaction())
        {
          foreach (var item in copies)
          {
            // Title and start time identify a copy. Items inserted earlier in this loop are
            // visible inside the same transaction, so a repeated pair in the copies list is also
            // inserted only once.
            if (AlreadyCopied(planId, item.Title, item.StartsAt, transaction)) continue;
            item.PlanId = planId;
            item.PlanYear = targetYear;
            // InsertItem writes whatever status and links CopyIntoYear gave each copy, and returns
            // the new id that ReplaceStaffing needs.
            item.ItemId = InsertItem(item, userId, userName, transaction);
            ReplaceStaffing(item, transaction);
            copied += 1;
          }
          transaction.Commit();
        }
        return copied;
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error copying last year's plan", ex);
        // On an exception the transaction is disposed without a commit, so nothing was copied and
        // 0 is right.
        return 0;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>Removes an item and, through the schema, its staffing and its conversation.</summary>
    public YearPlanActionResult RemoveItem(int itemId, int expectedVersion)
    {
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return YearPlanActionResult.Fail("NotFound");
      try
      {
        // No transaction is used. The DELETE below carries the version guard, so a change made
        // after this read still stops the removal.
        var existing = ReadItemById(itemId);
        if (existing == null) return YearPlanActionResult.Fail("NotFound");
        if (YearPlanRules.IsConflict(expectedVersion, existing.RowVersion))
        {
          return YearPlanActionResult.Fail("Conflict", existing);
        }
        // YearPlanRules.CanRemove judges the stored item, not the caller's copy, and a refusal
        // returns RemoveBlocked with that item.
        if (!YearPlanRules.CanRemove(existing)) return YearPlanActionResult.Fail("RemoveBlocked", existing);

        // Deleting the item also deletes its staffing and comments through the foreign keys; its
        // audit rows remain.
        using (var command = new MySqlCommand("DELETE FROM year_plan_items WHERE item_id = @id AND row_version = @version;", MelronorConnection))
        {
          command.Parameters.AddWithValue("@id", itemId);
          command.Parameters.AddWithValue("@version", expectedVersion);
          if (command.ExecuteNonQuery() == 0)
          {
            // No row matched, because the version moved or the item was removed; the fresh read is
            // null in the second case.
            return YearPlanActionResult.Fail("Conflict", ReadItemById(itemId));
          }
        }
        return YearPlanActionResult.Done("Removed");
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error removing a year plan item", ex);
        return YearPlanActionResult.Fail("NotFound");
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    #endregion

    #region Presence

    /// <summary>
    /// Records that this person has the plan open, so the others can see it.
    /// </summary>
    public void TouchPresence(int planId, int userId, string userName)
    {
      // Presence is keyed by plan and user id, so a call without a real plan or user id is
      // ignored.
      if (planId <= 0 || userId <= 0) return;
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
      try
      {
        // The primary key on plan_id and user_id turns a repeat call into an update of the name
        // and the time, so each person has at most one row per plan.
        const string Sql = @"
                    INSERT INTO year_plan_presence (plan_id, user_id, user_name, last_seen)
                    VALUES (@plan, @user, @name, @seen)
                    ON DUPLICATE KEY UPDATE user_name = @name, last_seen = @seen;";
        using (var command = new MySqlCommand(Sql, MelronorConnection))
        {
          command.Parameters.AddWithValue("@plan", planId);
          command.Parameters.AddWithValue("@user", userId);
          command.Parameters.AddWithValue("@name", CleanName(userName));
          // This server-side clock time is later compared with the now passed to OthersOpen.
          command.Parameters.AddWithValue("@seen", DateTime.Now);
          command.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error updating year plan presence", ex);
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>The names of everyone else with the plan open just now, never the caller.</summary>
    public IReadOnlyList<string> OthersOpen(int planId, int selfUserId, DateTime now)
    {
      CreateYearPlanTables();
      // An invalid plan id and any failure both give an empty list, never null.
      if (planId <= 0) return Array.Empty<string>();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return Array.Empty<string>();
      try
      {
        var rows = new List<YearPlanPresenceRow>();
        using (var command = new MySqlCommand("SELECT user_id, user_name, last_seen FROM year_plan_presence WHERE plan_id = @plan;", MelronorConnection))
        {
          command.Parameters.AddWithValue("@plan", planId);
          using (var reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              rows.Add(new YearPlanPresenceRow()
              {
                UserId = reader.GetInt32("user_id"),
                Name = ReadString(reader, "user_name"),
                LastSeen = reader.GetDateTime("last_seen")
              });
            }
          }
        }
        // All rows for the plan are read and YearPlanRules.OthersHere filters them by caller and
        // by how recent last_seen is against now. Nothing here deletes presence rows except the
        // cascade when a plan is removed.
        return YearPlanRules.OthersHere(rows, selfUserId, now);
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error reading year plan presence", ex);
        return Array.Empty<string>();
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    #endregion

    #region Comments

    /// <summary>Adds a comment to an item's conversation. The item's version is not changed by it.</summary>
    public bool AddComment(int itemId, string body, int userId, string userName)
    {
      // An empty or whitespace body, or an item id of zero or less, is refused without connecting.
      // An id that does not exist fails on the foreign key and is logged, returning false.
      if (itemId <= 0 || string.IsNullOrWhiteSpace(body)) return false;
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
      try
      {
        const string Sql = @"
                    INSERT INTO year_plan_comments (item_id, author_user_id, author_name, body, created_at, resolved)
                    VALUES (@item, @user, @name, @body, @at, 0);";
        using (var command = new MySqlCommand(Sql, MelronorConnection))
        {
          command.Parameters.AddWithValue("@item", itemId);
          // A caller with no user id is stored as NULL, with CleanName supplying the author name.
          command.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
          command.Parameters.AddWithValue("@name", CleanName(userName));
          command.Parameters.AddWithValue("@body", body.Trim());
          command.Parameters.AddWithValue("@at", DateTime.Now);
          // True only when a row was inserted.
          return command.ExecuteNonQuery() > 0;
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error adding a year plan comment", ex);
        return false;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>Marks a comment answered. The comment itself stays, so who was asked is not lost.</summary>
    public bool ResolveComment(int commentId)
    {
      // False for an id of zero or less, an id that matches no comment, or an error.
      if (commentId <= 0) return false;
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
      try
      {
        // Resolving touches only the flag; the body, author and time stay as written.
        using (var command = new MySqlCommand("UPDATE year_plan_comments SET resolved = 1 WHERE comment_id = @id;", MelronorConnection))
        {
          command.Parameters.AddWithValue("@id", commentId);
          return command.ExecuteNonQuery() > 0;
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error resolving a year plan comment", ex);
        return false;
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    #endregion

    #region Internals

    /// <summary>
    /// Moves an item between the approval statuses, only when the row is still the version on
    /// screen and its current status allows the move.
    /// </summary>
    private YearPlanActionResult ChangeStatus(int itemId, int expectedVersion, int userId, string userName, Func<string, bool> allowed, string status, string auditAction, string note)
    {
      // Submit and SendBack share this path; the allowed predicate and target status are what make
      // them different.
      CreateYearPlanTables();
      if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return YearPlanActionResult.Fail("NotFound");
      try
      {
        using (var transaction = MelronorConnection.BeginTransaction())
        {
          var item = ReadItemById(itemId, transaction);
          if (item == null)
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("NotFound");
          }
          if (YearPlanRules.IsConflict(expectedVersion, item.RowVersion))
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("Conflict", item);
          }
          // The predicate sees the status as stored now, not as the caller last saw it.
          if (!allowed(item.Status))
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("WrongStatus", item);
          }

          // Only the status changes. The rest of the row is written back unchanged, including its
          // published links, because UpdateItem writes every column.
          item.Status = status;
          if (!UpdateItem(item, expectedVersion, userId, userName, transaction))
          {
            transaction.Rollback();
            return YearPlanActionResult.Fail("Conflict", ReadItemById(itemId));
          }
          // Matches the row_version + 1 in UpdateItem, so the caller can save again with this
          // version.
          item.RowVersion = expectedVersion + 1;
          // The note is inserted here instead of through AddComment, because AddComment opens and
          // closes its own connection and would not take part in this transaction.
          if (!string.IsNullOrWhiteSpace(note))
          {
            const string Comment = @"
                        INSERT INTO year_plan_comments (item_id, author_user_id, author_name, body, created_at, resolved)
                        VALUES (@item, @user, @name, @body, @at, 0);";
            using (var command = new MySqlCommand(Comment, MelronorConnection, transaction))
            {
              command.Parameters.AddWithValue("@item", itemId);
              command.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
              command.Parameters.AddWithValue("@name", CleanName(userName));
              command.Parameters.AddWithValue("@body", note);
              command.Parameters.AddWithValue("@at", DateTime.Now);
              command.ExecuteNonQuery();
            }
          }
          // The audit row goes in the same transaction, so status, comment and audit are kept or
          // discarded together.
          if (!string.IsNullOrEmpty(auditAction)) WriteAudit(item.PlanId, item.ItemId, auditAction, userId, userName, note, transaction);
          transaction.Commit();
          return YearPlanActionResult.Done("Saved", item);
        }
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogError("Error changing a year plan status", ex);
        return YearPlanActionResult.Fail("NotFound");
      }
      finally
      {
        DisconnectFromMySqlDatabase();
      }
    }

    /// <summary>
    /// Expects an open connection and runs outside any transaction. It first looks for the year's
    /// plan, and only inserts one when none is found.
    /// </summary>
    private int EnsurePlanOpen(int year, int userId, string userName)
    {
      const string Find = "SELECT plan_id FROM year_plans WHERE plan_year = @year LIMIT 1;";
      using (var command = new MySqlCommand(Find, MelronorConnection))
      {
        command.Parameters.AddWithValue("@year", year);
        var found = command.ExecuteScalar();
        // A NULL or missing result falls through to the insert.
        if (found != null && found != DBNull.Value) return Convert.ToInt32(found);
      }

      const string Insert = @"
                INSERT INTO year_plans (plan_year, created_by_user_id, created_by_name)
                VALUES (@year, @user, @name);";
      using (var command = new MySqlCommand(Insert, MelronorConnection))
      {
        command.Parameters.AddWithValue("@year", year);
        command.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
        command.Parameters.AddWithValue("@name", CleanName(userName));
        command.ExecuteNonQuery();
        // The new auto-increment id is the plan id callers keep.
        return (int)command.LastInsertedId;
      }
    }

    /// <summary>
    /// Expects an open connection and a transaction. The caller must set Status first, because
    /// BindItem writes whatever it holds.
    /// </summary>
    private int InsertItem(YearPlanItemModel item, int userId, string userName, MySqlTransaction tx)
    {
      const string Sql = @"
                INSERT INTO year_plan_items (
                    plan_id, title, ministry, starts_at, ends_at, status, planned_cost,
                    facility_id, room_id, room_name, reserve_room, notes,
                    changed_by_user_id, changed_by_name, changed_at, row_version,
                    published_event_id, published_reservation_id)
                VALUES (
                    @plan, @title, @ministry, @start, @end, @status, @cost,
                    @facility, @room, @roomName, @reserve, @notes,
                    @user, @name, @at, 1,
                    @eventId, @reservationId);";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        BindItem(command, item, userId, userName);
        command.ExecuteNonQuery();
        // The in-memory model is brought in line with the row just written: row_version 1 and the
        // same cleaned name.
        item.RowVersion = 1;
        item.ChangedByUserId = userId;
        item.ChangedByName = CleanName(userName);
        item.ChangedAt = DateTime.Now;
        return (int)command.LastInsertedId;
      }
    }

    /// <summary>
    /// Writes the editable bits only. The version bump happens in the same statement as the write,
    /// guarded on the version the caller had, so two saves of the same item can never both win.
    /// </summary>
    private bool UpdateItem(YearPlanItemModel item, int expectedVersion, int userId, string userName, MySqlTransaction tx)
    {
      // The published link columns are written from the model too, so callers set PublishedEventId
      // and PublishedReservationId before calling.
      const string Sql = @"
                UPDATE year_plan_items SET
                    title = @title,
                    ministry = @ministry,
                    starts_at = @start,
                    ends_at = @end,
                    status = @status,
                    planned_cost = @cost,
                    facility_id = @facility,
                    room_id = @room,
                    room_name = @roomName,
                    reserve_room = @reserve,
                    notes = @notes,
                    changed_by_user_id = @user,
                    changed_by_name = @name,
                    changed_at = @at,
                    row_version = row_version + 1,
                    published_event_id = @eventId,
                    published_reservation_id = @reservationId
                WHERE item_id = @id AND row_version = @version;";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        BindItem(command, item, userId, userName);
        command.Parameters.AddWithValue("@id", item.ItemId);
        command.Parameters.AddWithValue("@version", expectedVersion);
        // False covers both a version that moved and an item that no longer exists; callers treat
        // both as a Conflict.
        return command.ExecuteNonQuery() > 0;
      }
    }

    /// <summary>
    /// Shared by InsertItem and UpdateItem. Ids of zero or less become NULL, blank room names and
    /// notes become NULL, the title is trimmed with null read as empty, and the ministry goes
    /// through YearPlanRules.MinistryKey.
    /// </summary>
    private static void BindItem(MySqlCommand cmd, YearPlanItemModel item, int userId, string userName)
    {
      cmd.Parameters.AddWithValue("@plan", item.PlanId);
      cmd.Parameters.AddWithValue("@title", (item.Title ?? string.Empty).Trim());
      cmd.Parameters.AddWithValue("@ministry", YearPlanRules.MinistryKey(item.Ministry));
      cmd.Parameters.AddWithValue("@start", item.StartsAt);
      cmd.Parameters.AddWithValue("@end", item.EndsAt);
      cmd.Parameters.AddWithValue("@status", item.Status);
      cmd.Parameters.AddWithValue("@cost", item.PlannedCost);
      cmd.Parameters.AddWithValue("@facility", item.FacilityId.HasValue && item.FacilityId.Value > 0 ? (object)item.FacilityId : DBNull.Value);
      cmd.Parameters.AddWithValue("@room", item.RoomId.HasValue && item.RoomId.Value > 0 ? (object)item.RoomId : DBNull.Value);
      cmd.Parameters.AddWithValue("@roomName", string.IsNullOrWhiteSpace(item.RoomName) ? (object)DBNull.Value : item.RoomName.Trim());
      // The bool is stored as 1 or 0 to match the TINYINT(1) column; ReadItem reads any non-zero
      // value back as true.
      cmd.Parameters.AddWithValue("@reserve", item.ReserveRoom ? 1 : 0);
      cmd.Parameters.AddWithValue("@notes", string.IsNullOrWhiteSpace(item.Notes) ? (object)DBNull.Value : item.Notes.Trim());
      cmd.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
      cmd.Parameters.AddWithValue("@name", CleanName(userName));
      cmd.Parameters.AddWithValue("@at", DateTime.Now);
      cmd.Parameters.AddWithValue("@eventId", item.PublishedEventId.HasValue && item.PublishedEventId.Value > 0 ? (object)item.PublishedEventId : DBNull.Value);
      cmd.Parameters.AddWithValue("@reservationId", item.PublishedReservationId.HasValue && item.PublishedReservationId.Value > 0 ? (object)item.PublishedReservationId : DBNull.Value);
    }

    /// <summary>
    /// Staffing is replaced rather than merged: every row for the item is deleted, then the model's
    /// list is inserted again, inside the caller's transaction.
    /// </summary>
    private void ReplaceStaffing(YearPlanItemModel item, MySqlTransaction tx)
    {
      using (var command = new MySqlCommand("DELETE FROM year_plan_staffing WHERE item_id = @id;", MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@id", item.ItemId);
        command.ExecuteNonQuery();
      }
      // A null list leaves the item with no staffing at all, since the delete has already run.
      if (item.Staffing == null) return;
      foreach (var need in item.Staffing)
      {
        // Example: needs of Ushers with 3, a blank role with 2, and Sound with 0 produce a single
        // row, for Ushers with 3.
        if (string.IsNullOrWhiteSpace(need.RoleName) || need.Count < 1) continue;
        const string Sql = @"
                    INSERT INTO year_plan_staffing (item_id, team_id, team_name, role_name, volunteer_count)
                    VALUES (@item, @team, @teamName, @role, @count);";
        using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
        {
          command.Parameters.AddWithValue("@item", item.ItemId);
          command.Parameters.AddWithValue("@team", need.TeamId > 0 ? (object)need.TeamId : DBNull.Value);
          // team_name is NOT NULL, so a missing team name is stored as an empty string.
          command.Parameters.AddWithValue("@teamName", string.IsNullOrWhiteSpace(need.TeamName) ? string.Empty : need.TeamName.Trim());
          command.Parameters.AddWithValue("@role", need.RoleName.Trim());
          command.Parameters.AddWithValue("@count", need.Count);
          command.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// The optional transaction lets it run both inside and outside a transaction, as
    /// MySqlConnector needs the active transaction on each command.
    /// </summary>
    private void AttachStaffing(List<YearPlanItemModel> items, MySqlTransaction tx = null)
    {
      // Returning early on an empty list avoids building IN (), which is not valid SQL.
      if (items.Count == 0) return;
      var byId = new Dictionary<int, YearPlanItemModel>();
      foreach (var item in items)
      {
        // Every item starts with an empty list, so an item with no staffing rows ends with an
        // empty list, not null.
        item.Staffing = new List<YearPlanStaffNeed>();
        byId[item.ItemId] = item;
      }
      // Ids only ever come from integers the database returned, so this string cannot carry
      // anything in but numbers.
      string ids = string.Join(",", System.Linq.Enumerable.Select(items, item => item.ItemId.ToString(CultureInfo.InvariantCulture)));
      // Example: items 7 and 12 give IN (7,12). Ordering by staffing_id returns the needs in the
      // order they were inserted.
      string Sql = "SELECT item_id, team_id, team_name, role_name, volunteer_count FROM year_plan_staffing WHERE item_id IN (" + ids + ") ORDER BY staffing_id;";
      using (var command = tx == null ? new MySqlCommand(Sql, MelronorConnection) : new MySqlCommand(Sql, MelronorConnection, tx))
      using (var reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          int itemId = reader.GetInt32("item_id");
          YearPlanItemModel item;
          // Rows are matched back to their item through the dictionary built above.
          if (!byId.TryGetValue(itemId, out item)) continue;
          item.Staffing.Add(new YearPlanStaffNeed()
          {
            TeamId = reader.IsDBNull(reader.GetOrdinal("team_id")) ? 0 : reader.GetInt32("team_id"),
            TeamName = ReadString(reader, "team_name"),
            RoleName = ReadString(reader, "role_name"),
            Count = reader.GetInt32("volunteer_count")
          });
        }
      }
    }

    /// <summary>
    /// Has no transaction parameter, so it is only called while no transaction is open on the
    /// connection.
    /// </summary>
    private List<YearPlanCommentModel> ReadComments(int itemId)
    {
      var comments = new List<YearPlanCommentModel>();
      // created_at orders the thread, and comment_id breaks ties when two comments share a
      // timestamp.
      const string Sql = @"
                SELECT comment_id, item_id, author_user_id, author_name, body, created_at, resolved
                FROM year_plan_comments WHERE item_id = @id ORDER BY created_at, comment_id;";
      using (var command = new MySqlCommand(Sql, MelronorConnection))
      {
        command.Parameters.AddWithValue("@id", itemId);
        using (var reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            comments.Add(new YearPlanCommentModel()
            {
              CommentId = reader.GetInt32("comment_id"),
              ItemId = reader.GetInt32("item_id"),
              AuthorUserId = reader.IsDBNull(reader.GetOrdinal("author_user_id")) ? 0 : reader.GetInt32("author_user_id"),
              AuthorName = ReadString(reader, "author_name"),
              Body = ReadString(reader, "body"),
              CreatedAt = reader.GetDateTime("created_at"),
              Resolved = reader.GetInt32("resolved") != 0
            });
          }
        }
      }
      return comments;
    }

    /// <summary>
    /// Expects an open connection. Pass the transaction whenever one is open on it, for the same
    /// MySqlConnector rule as AttachStaffing.
    /// </summary>
    private YearPlanItemModel ReadItemById(int itemId, MySqlTransaction tx = null)
    {
      const string Sql = @"
                SELECT i.item_id, i.plan_id, p.plan_year, i.title, i.ministry, i.starts_at, i.ends_at, i.status,
                       i.planned_cost, i.facility_id, i.room_id, i.room_name, i.reserve_room, i.notes,
                       i.changed_by_user_id, i.changed_by_name, i.changed_at, i.row_version,
                       i.published_event_id, i.published_reservation_id
                FROM year_plan_items i
                INNER JOIN year_plans p ON p.plan_id = i.plan_id
                WHERE i.item_id = @id;";
      using (var command = tx == null ? new MySqlCommand(Sql, MelronorConnection) : new MySqlCommand(Sql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@id", itemId);
        using (var reader = command.ExecuteReader())
        {
          // Null when no row has that id. The join to year_plans fills PlanYear, and the foreign
          // key means an item always has its plan.
          return reader.Read() ? ReadItem(reader) : null;
        }
      }
    }

    /// <summary>
    /// Nullable id columns come back as null, a missing changed_by_user_id as 0, and NULL text as
    /// an empty string. BindItem turns blank text back into NULL, so a read followed by a save
    /// stores the same values.
    /// </summary>
    private static YearPlanItemModel ReadItem(MySqlDataReader reader)
    {
      return new YearPlanItemModel()
      {
        ItemId = reader.GetInt32("item_id"),
        PlanId = reader.GetInt32("plan_id"),
        PlanYear = reader.GetInt32("plan_year"),
        Title = ReadString(reader, "title"),
        Ministry = ReadString(reader, "ministry"),
        StartsAt = reader.GetDateTime("starts_at"),
        EndsAt = reader.GetDateTime("ends_at"),
        Status = ReadString(reader, "status"),
        PlannedCost = reader.GetDecimal("planned_cost"),
        FacilityId = reader.IsDBNull(reader.GetOrdinal("facility_id")) ? (int?)null : reader.GetInt32("facility_id"),
        RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
        RoomName = ReadString(reader, "room_name"),
        ReserveRoom = reader.GetInt32("reserve_room") != 0,
        Notes = ReadString(reader, "notes"),
        ChangedByUserId = reader.IsDBNull(reader.GetOrdinal("changed_by_user_id")) ? 0 : reader.GetInt32("changed_by_user_id"),
        ChangedByName = ReadString(reader, "changed_by_name"),
        ChangedAt = reader.IsDBNull(reader.GetOrdinal("changed_at")) ? (DateTime?)null : reader.GetDateTime("changed_at"),
        RowVersion = reader.GetInt32("row_version"),
        PublishedEventId = reader.IsDBNull(reader.GetOrdinal("published_event_id")) ? (int?)null : reader.GetInt32("published_event_id"),
        PublishedReservationId = reader.IsDBNull(reader.GetOrdinal("published_reservation_id")) ? (int?)null : reader.GetInt32("published_reservation_id")
      };
    }

    /// <summary>
    /// Other bookings against the same facility and room at overlapping times: other plan items
    /// asking for the room, and facility reservations. The item's own reservation is left out so it
    /// cannot flag itself.
    /// </summary>
    private List<YearPlanRoomHit> ReadRoomHits(YearPlanItemModel item, MySqlTransaction tx)
    {
      var hits = new List<YearPlanRoomHit>();
      // An item that does not reserve a room, or has no facility of 1 or more, finds no hits, and
      // DecideRoom receives an empty list.
      if (item.ReserveRoom == false || item.FacilityId.HasValue == false || item.FacilityId.Value <= 0) return hits;

      // Only items in the same plan are compared. The overlap test is strict, so back-to-back
      // bookings do not clash: an item from 10:00 to 12:00 and one from 12:00 to 13:00 give 12:00
      // < 12:00, which is false. A NULL room on either side stands for the whole facility and
      // matches any room.
      const string PlanSql = @"
                SELECT status FROM year_plan_items
                WHERE plan_id = @plan AND item_id <> @id AND facility_id = @facility AND reserve_room = 1
                  AND status IN ('Approved', 'Proposed')
                  AND starts_at < @end AND ends_at > @start
                  AND (@room IS NULL OR room_id IS NULL OR room_id = @room);";
      using (var command = new MySqlCommand(PlanSql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@plan", item.PlanId);
        command.Parameters.AddWithValue("@id", item.ItemId);
        command.Parameters.AddWithValue("@facility", item.FacilityId);
        command.Parameters.AddWithValue("@room", item.RoomId.HasValue && item.RoomId.Value > 0 ? (object)item.RoomId : DBNull.Value);
        command.Parameters.AddWithValue("@start", item.StartsAt);
        command.Parameters.AddWithValue("@end", item.EndsAt);
        using (var reader = command.ExecuteReader())
        {
          while (reader.Read()) hits.Add(new YearPlanRoomHit() { Status = ReadString(reader, "status"), Source = "Plan" });
        }
      }

      // Only Approved and Pending reservations hold a room against another group.
      const string FacilitySql = @"
                SELECT r.status
                FROM facility_reservations r
                INNER JOIN facility_reservation_spaces s ON s.reservation_id = r.reservation_id
                WHERE r.status IN ('Approved', 'Pending')
                  AND r.reservation_id <> @exclude
                  AND s.facility_id = @facility
                  AND (@room IS NULL OR s.room_id IS NULL OR s.room_id = @room)
                  AND r.start_datetime < @end
                  AND r.end_datetime > @start;";
      using (var command = new MySqlCommand(FacilitySql, MelronorConnection, tx))
      {
        // With no linked reservation this binds 0; with one, the item's own booking is kept out of
        // its hits.
        command.Parameters.AddWithValue("@exclude", item.PublishedReservationId.GetValueOrDefault());
        command.Parameters.AddWithValue("@facility", item.FacilityId);
        command.Parameters.AddWithValue("@room", item.RoomId.HasValue && item.RoomId.Value > 0 ? (object)item.RoomId : DBNull.Value);
        command.Parameters.AddWithValue("@start", item.StartsAt);
        command.Parameters.AddWithValue("@end", item.EndsAt);
        using (var reader = command.ExecuteReader())
        {
          while (reader.Read()) hits.Add(new YearPlanRoomHit() { Status = ReadString(reader, "status"), Source = "Facilities" });
        }
      }
      // Plan hits come first, then facility hits. Each carries its status and a Source of Plan or
      // Facilities for DecideRoom.
      return hits;
    }

    /// <summary>
    /// Puts the item on the whole church calendar: an update when it is already linked and that
    /// event is still there, else a new event. Returns the event id.
    /// </summary>
    private int PublishEvent(YearPlanItemModel item, MySqlTransaction tx)
    {
      // The item's room name is used as the event's location; a blank one is stored as NULL by
      // BindEvent.
      string location = item.RoomName ?? string.Empty;
      if (item.PublishedEventId.HasValue && item.PublishedEventId.Value > 0)
      {
        const string Update = @"
                    UPDATE church_events SET
                        event_name = @name, description = @desc, start_datetime = @start, end_datetime = @end,
                        facility_id = @facility, room_id = @room, notes = @notes, location = @location,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE event_id = @id;";
        using (var command = new MySqlCommand(Update, MelronorConnection, tx))
        {
          BindEvent(command, item, location);
          command.Parameters.AddWithValue("@id", item.PublishedEventId);
          // When the update matches no row, for example because the linked event was deleted,
          // control falls through to the insert, and Approve stores the new id as the link.
          if (command.ExecuteNonQuery() > 0) return item.PublishedEventId.Value;
        }
      }
      // A published item becomes a single event with RSVP off and no recurrence.
      const string Insert = @"
                INSERT INTO church_events (
                    event_name, description, start_datetime, end_datetime, facility_id, room_id,
                    notes, location, rsvp_enabled, is_recurring, recurrence_type, created_at)
                VALUES (
                    @name, @desc, @start, @end, @facility, @room,
                    @notes, @location, 0, 0, 'None', CURRENT_TIMESTAMP);";
      using (var command = new MySqlCommand(Insert, MelronorConnection, tx))
      {
        BindEvent(command, item, location);
        command.ExecuteNonQuery();
        return (int)command.LastInsertedId;
      }
    }

    /// <summary>
    /// The item's notes fill both the event's description and its notes.
    /// </summary>
    private static void BindEvent(MySqlCommand cmd, YearPlanItemModel item, string location)
    {
      cmd.Parameters.AddWithValue("@name", (item.Title ?? string.Empty).Trim());
      cmd.Parameters.AddWithValue("@desc", string.IsNullOrWhiteSpace(item.Notes) ? (object)DBNull.Value : item.Notes.Trim());
      cmd.Parameters.AddWithValue("@start", item.StartsAt);
      cmd.Parameters.AddWithValue("@end", item.EndsAt);
      cmd.Parameters.AddWithValue("@facility", item.FacilityId.HasValue && item.FacilityId.Value > 0 ? (object)item.FacilityId : DBNull.Value);
      cmd.Parameters.AddWithValue("@room", item.RoomId.HasValue && item.RoomId.Value > 0 ? (object)item.RoomId : DBNull.Value);
      cmd.Parameters.AddWithValue("@notes", string.IsNullOrWhiteSpace(item.Notes) ? (object)DBNull.Value : item.Notes.Trim());
      cmd.Parameters.AddWithValue("@location", string.IsNullOrWhiteSpace(location) ? (object)DBNull.Value : location.Trim());
    }

    /// <summary>
    /// Puts the item on the facility diary as an Approved reservation requested for the given
    /// person: an update, with its room row rewritten, when it is already linked, else a new one.
    /// </summary>
    private int PublishReservation(YearPlanItemModel item, int personId, int userId, string userName, MySqlTransaction tx)
    {
      // Only a positive link is tried as an update; anything else goes straight to the insert
      // below.
      if (item.PublishedReservationId.HasValue && item.PublishedReservationId.Value > 0)
      {
        const string Update = @"
                    UPDATE facility_reservations SET
                        title = @title, purpose = @purpose, notes = @notes,
                        start_datetime = @start, end_datetime = @end, status = 'Approved',
                        approved_by_user_id = @user, approved_at = @at, cancelled_at = NULL,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE reservation_id = @id;";
        using (var command = new MySqlCommand(Update, MelronorConnection, tx))
        {
          // The update path does not bind or change requested_by_person_id, so the person given at
          // the first booking stays on a refreshed reservation.
          BindReservation(command, item, userId, userName);
          command.Parameters.AddWithValue("@id", item.PublishedReservationId);
          // When the linked reservation is gone, the update touches no row and a new reservation
          // is made instead, and its new id replaces the old link.
          if (command.ExecuteNonQuery() > 0)
          {
            // Repoint the room row at the proper facility in case the proposal was moved.
            using (var spaceCmd = new MySqlCommand("DELETE FROM facility_reservation_spaces WHERE reservation_id = @id;", MelronorConnection, tx))
            {
              spaceCmd.Parameters.AddWithValue("@id", item.PublishedReservationId);
              spaceCmd.ExecuteNonQuery();
            }
            // The room row is deleted and inserted again, so the reservation ends up with exactly
            // one space: the item's current facility and room.
            InsertSpace(item.PublishedReservationId.Value, item, tx);
            return item.PublishedReservationId.Value;
          }
        }
      }
      // The new reservation is created already Approved, off the public calendar, with the
      // approver recorded as both requesting user and approving user.
      const string Insert = @"
                INSERT INTO facility_reservations (
                    title, purpose, notes, start_datetime, end_datetime, status,
                    requested_by_person_id, requested_by_user_id, contact_name,
                    show_on_public_calendar, approved_by_user_id, approved_at, created_at)
                VALUES (
                    @title, @purpose, @notes, @start, @end, 'Approved',
                    @person, @user, @name,
                    0, @user, @at, CURRENT_TIMESTAMP);";
      using (var command = new MySqlCommand(Insert, MelronorConnection, tx))
      {
        BindReservation(command, item, userId, userName);
        // Only the insert binds the person the room is booked for.
        command.Parameters.AddWithValue("@person", personId);
        command.ExecuteNonQuery();
        int reservationId = (int)command.LastInsertedId;
        InsertSpace(reservationId, item, tx);
        return reservationId;
      }
    }

    private static void BindReservation(MySqlCommand cmd, YearPlanItemModel item, int userId, string userName)
    {
      // Example: a title of 160 characters after trimming is stored as its first 150.
      cmd.Parameters.AddWithValue("@title", TrimTo(item.Title, 150));
      cmd.Parameters.AddWithValue("@purpose", "Year plan");
      cmd.Parameters.AddWithValue("@notes", string.IsNullOrWhiteSpace(item.Notes) ? (object)DBNull.Value : item.Notes.Trim());
      cmd.Parameters.AddWithValue("@start", item.StartsAt);
      cmd.Parameters.AddWithValue("@end", item.EndsAt);
      cmd.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
      cmd.Parameters.AddWithValue("@name", CleanName(userName));
      cmd.Parameters.AddWithValue("@at", DateTime.Now);
    }

    /// <summary>
    /// The room is NULL when the item has none, which ReadRoomHits treats as holding the whole
    /// facility.
    /// </summary>
    private void InsertSpace(int reservationId, YearPlanItemModel item, MySqlTransaction tx)
    {
      const string Sql = @"
                INSERT INTO facility_reservation_spaces (reservation_id, facility_id, room_id)
                VALUES (@id, @facility, @room);";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@id", reservationId);
        command.Parameters.AddWithValue("@facility", item.FacilityId);
        command.Parameters.AddWithValue("@room", item.RoomId.HasValue && item.RoomId.Value > 0 ? (object)item.RoomId : DBNull.Value);
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Only the status and timestamps change. The reservation row and the item's link to it are
    /// kept, so a later approval can update it back to Approved.
    /// </summary>
    private void CancelReservation(int reservationId, MySqlTransaction tx)
    {
      const string Sql = @"
                UPDATE facility_reservations
                SET status = 'Cancelled', cancelled_at = CURRENT_TIMESTAMP, updated_at = CURRENT_TIMESTAMP
                WHERE reservation_id = @id;";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@id", reservationId);
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Expects an open connection and a transaction, so the audit row is kept only if the action it
    /// records commits.
    /// </summary>
    private void WriteAudit(int planId, int itemId, string action, int userId, string userName, string note, MySqlTransaction tx)
    {
      const string Sql = @"
                INSERT INTO year_plan_audit (plan_id, item_id, action, actor_user_id, actor_name, note, created_at)
                VALUES (@plan, @item, @action, @user, @name, @note, @at);";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@plan", planId);
        // An item id of zero or less is stored as NULL, which the nullable column allows for
        // entries about a whole plan.
        command.Parameters.AddWithValue("@item", itemId > 0 ? (object)itemId : DBNull.Value);
        command.Parameters.AddWithValue("@action", action);
        command.Parameters.AddWithValue("@user", userId > 0 ? (object)userId : DBNull.Value);
        command.Parameters.AddWithValue("@name", CleanName(userName));
        command.Parameters.AddWithValue("@note", string.IsNullOrWhiteSpace(note) ? (object)DBNull.Value : note.Trim());
        command.Parameters.AddWithValue("@at", DateTime.Now);
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Runs the same query as ListItems but returns copy sources for CopyLastYear.
    /// </summary>
    private List<YearPlanCopySource> LoadPlanSources(int year)
    {
      var items = new List<YearPlanItemModel>();
      const string Sql = @"
                SELECT i.item_id, i.plan_id, p.plan_year, i.title, i.ministry, i.starts_at, i.ends_at, i.status,
                       i.planned_cost, i.facility_id, i.room_id, i.room_name, i.reserve_room, i.notes,
                       i.changed_by_user_id, i.changed_by_name, i.changed_at, i.row_version,
                       i.published_event_id, i.published_reservation_id
                FROM year_plan_items i
                INNER JOIN year_plans p ON p.plan_id = i.plan_id
                WHERE p.plan_year = @year
                ORDER BY i.starts_at, i.item_id;";
      using (var command = new MySqlCommand(Sql, MelronorConnection))
      {
        command.Parameters.AddWithValue("@year", year);
        using (var reader = command.ExecuteReader())
        {
          while (reader.Read()) items.Add(ReadItem(reader));
        }
      }
      // Staffing is loaded so copied items bring their volunteer needs with them.
      AttachStaffing(items);
      var sources = new List<YearPlanCopySource>();
      foreach (var item in items)
      {
        // The copy source carries no item id, plan, status, version or published link, so none of
        // those can pass from last year's row through it.
        sources.Add(new YearPlanCopySource()
        {
          Title = item.Title,
          Ministry = item.Ministry,
          StartsAt = item.StartsAt,
          EndsAt = item.EndsAt,
          PlannedCost = item.PlannedCost,
          FacilityId = item.FacilityId,
          RoomId = item.RoomId,
          RoomName = item.RoomName,
          ReserveRoom = item.ReserveRoom,
          Notes = item.Notes,
          Staffing = item.Staffing
        });
      }
      return sources;
    }

    private List<YearPlanCopySource> LoadEventSources(int year)
    {
      var sources = new List<YearPlanCopySource>();
      // The window covers the whole calendar year: from the first of January up to, but not
      // including, the first of January after it.
      DateTime start = new DateTime(year, 1, 1);
      DateTime end = start.AddYears(1);
      const string Sql = @"
                SELECT event_name, start_datetime, end_datetime, facility_id, room_id, location, notes
                FROM church_events
                WHERE start_datetime >= @start AND start_datetime < @end
                ORDER BY start_datetime, event_id;";
      try
      {
        using (var command = new MySqlCommand(Sql, MelronorConnection))
        {
          command.Parameters.AddWithValue("@start", start);
          command.Parameters.AddWithValue("@end", end);
          using (var reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              DateTime eventStart = reader.GetDateTime("start_datetime");
              // An event with no end is given one hour from its start, because a plan item needs
              // both times.
              DateTime eventEnd = reader.IsDBNull(reader.GetOrdinal("end_datetime")) ? eventStart.AddHours(1) : reader.GetDateTime("end_datetime");
              string location = ReadString(reader, "location");
              // An event that had a room becomes an item that asks for the room; one without a
              // room does not.
              sources.Add(new YearPlanCopySource()
              {
                Title = ReadString(reader, "event_name"),
                Ministry = "Church",
                StartsAt = eventStart,
                EndsAt = eventEnd,
                FacilityId = reader.IsDBNull(reader.GetOrdinal("facility_id")) ? (int?)null : reader.GetInt32("facility_id"),
                RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
                RoomName = location,
                ReserveRoom = !reader.IsDBNull(reader.GetOrdinal("room_id")),
                Notes = ReadString(reader, "notes")
              });
            }
          }
        }
      }
      catch (Exception ex)
      {
        // A failure is only logged. The rows read before it are still returned, possibly none, and
        // CopyLastYear carries on with them.
        SimpleFileLogger.LogError("Could not read last year's church events for the year plan.", ex);
      }
      return sources;
    }

    private bool AlreadyCopied(int planId, string title, DateTime startsAt, MySqlTransaction tx)
    {
      const string Sql = @"
                SELECT COUNT(*) FROM year_plan_items
                WHERE plan_id = @plan AND title = @title AND starts_at = @start;";
      using (var command = new MySqlCommand(Sql, MelronorConnection, tx))
      {
        command.Parameters.AddWithValue("@plan", planId);
        // The title is trimmed to match how BindItem stored earlier copies, so a copy made before
        // is found again.
        command.Parameters.AddWithValue("@title", (title ?? string.Empty).Trim());
        command.Parameters.AddWithValue("@start", startsAt);
        // True when any item in the plan already has this title and exactly this start time.
        return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
      }
    }

    /// <summary>Runs a CREATE TABLE through the base class's table check.</summary>
    private void Ensure(string sql)
    {
      // The command is disposed once the base class has run its check.
      using (var command = new MySqlCommand(sql, MelronorConnection))
      {
        TryEnsureTable(command);
      }
    }

    private static string ReadString(MySqlDataReader reader, string column)
    {
      int ordinal = reader.GetOrdinal(column);
      // NULL becomes an empty string, so callers never receive null text from a row.
      return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
    }

    private static string CleanName(string name)
    {
      // Any blank name is stored as Unknown, because every name column is NOT NULL.
      return string.IsNullOrWhiteSpace(name) ? "Unknown" : name.Trim();
    }

    private static string TrimTo(string value, int length)
    {
      string cleaned = (value ?? string.Empty).Trim();
      // Null becomes empty and surrounding spaces are trimmed before the length is checked; values
      // at or under the limit are returned whole.
      return cleaned.Length > length ? cleaned.Substring(0, length) : cleaned;
    }

    #endregion
  }
}
