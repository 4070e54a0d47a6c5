/*
 * Files an approved attendance roll PDF for a meeting inside one database transaction. It also
 * holds helpers that read a sign-in layout, fingerprint its slots, collect person ids and read
 * birth dates. FileApprovedRoll checks sizes and arguments, write permission, the schema and the
 * connection, then needs a signed-in user and refuses a meeting whose roll is already approved. It
 * then inserts a new roll document or replaces the latest one, adds attachments and stamps the
 * meeting approved with its quorum figures before committing. Unconfirmed votes are refreshed
 * after the commit, and once the connection is open every path ends by disconnecting.
 */
using System;

namespace PrineZo
{
   public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
   {
      /// <summary>
      /// Built once when the type is first initialized, so the constructor runs a single time for
      /// the process.
      /// </summary>
      private static readonly ClerkDocumentsDatabase _instance = new ClerkDocumentsDatabase();
      private static String _schemaConnection = String.Empty;

      /// <summary>
      /// Returns true only after a committed filing with a positive documentId; on any failure
      /// messageKey carries a message key and documentId is 0.
      /// </summary>
      public Boolean FileApprovedRoll(
         Int32 meetingId,
         ClerkDocumentSave edit,
         RollTotals totals,
         Int32 votingOnRolls,
         out String messageKey,
         out Int32 documentId)
      {
         // Both out values are set before any check, so even the first early return leaves them
         // defined.
         messageKey = String.Empty;
         documentId = 0;
         // The packet limit (32 MiB) is checked before anything
         // touches the database

         if (edit?.FileData != null && edit.FileData.Length > 33554432)
         {
            messageKey = "ClerkFile_PacketTooBig";
            return false;
         }

         // Cheap argument checks short-circuit before FilerMayWrite, EnsureSchema and Open run.
         // FilerMayWrite may set its own key. When none is set, as with a meetingId of 0 or an
         // empty file, the generic unavailable key is reported.
         if (meetingId <= 0
             || edit == null
             || totals == null
             || edit.FileData == null
             || edit.FileData.Length == 0
             || !FilerMayWrite(out messageKey)
             || !EnsureSchema()
             || !Open())
         {
            if (messageKey.Length == 0)
            {
               messageKey = "ClerkDoc_DatabaseUnavailable";
            }

            return false;
         }

         var user = PrineZo.Security.UserContext.Current;

         // The connection is already open here but the try block has not started, so this exit
         // must disconnect itself.
         if (user == null || user.UserId <= 0)
         {
            DisconnectFromMySqlDatabase();
            messageKey = "ClerkFile_NeedSignIn";
            return false;
         }

         MySqlConnector.MySqlTransaction transaction = null;

         try
         {
            // Approved means read only

            if (RollLocked(meetingId))
            {
               messageKey = "ClerkRoll_Locked";
               return false;
            }

            // From here until the approval update, every write commits or rolls back as one unit.
            transaction = PrineZoDatabase.MelronorConnection.BeginTransaction();

            // Collect the prior roll filings first, before any update of
            // those rows

            var priorRolls = new System.Collections.Generic.List<(Int32 DocumentId, String TypeCode)>();

            // The reader is disposed at the end of this block, before the writes below reuse the
            // same connection.
            using (var read = new MySqlConnector.MySqlCommand(
               ClerkRollSql.MeetingDocuments(),
               PrineZoDatabase.MelronorConnection,
               transaction))
            {
               read.Parameters.AddWithValue("@meeting", meetingId);

               using var reader = read.ExecuteReader();

               while (reader.Read())
               {
                  priorRolls.Add((reader.GetInt32("document_id"), ReadText(reader, "type_code")));
               }
            }

            var rollDocIds = new System.Collections.Generic.List<Int32>();

            // Type codes match case-insensitively, so "Attendance_Roll" also counts. The ids keep
            // the query's row order, which decides which roll counts as the last.
            foreach (var doc in priorRolls)
            {
               var docId = doc.DocumentId;
               var typeCode = doc.TypeCode;

               if (String.Equals(typeCode, "attendance_roll",
                  System.StringComparison.OrdinalIgnoreCase))
               {
                  rollDocIds.Add(docId);
               }
             }

            // A blank or whitespace-only name falls back to "roll.pdf"; the MIME type below is
            // always "application/pdf".
            var fileName = String.IsNullOrWhiteSpace(edit.OriginalFileName)
               ? "roll.pdf"
               : edit.OriginalFileName;

            var checksum = ClerkDocumentCatalog.Checksum(edit.FileData);

            // A blank meeting type is stored as NULL, not as an empty string; any other value is
            // trimmed first.
            Object meetingType = String.IsNullOrWhiteSpace(edit.MeetingTypeCode)
               ? System.DBNull.Value
               : edit.MeetingTypeCode.Trim();

            // Attachments are re-checked here against the same limit;
            // an empty one fails the save

            System.Collections.Generic.IReadOnlyList<ClerkAttachmentSave> attachments =
               edit.Attachments ?? System.Array.Empty<ClerkAttachmentSave>();

            // Every attachment is checked before any write. A null attachment or one without data
            // counts as size 0 and fails with the save-failed key, while 33554433 bytes fails as
            // too big. The transaction is open, so it is rolled back explicitly.
            foreach (var song in attachments)
            {
               var songSize = song?.FileData?.Length ?? 0;

               if (songSize == 0 || songSize > 33554432)
               {
                  transaction.Rollback();
                  messageKey = songSize == 0 ? "ClerkMeet_SaveFailed" : "ClerkFile_PacketTooBig";
                  return false;
               }
            }

            // With no earlier roll for the meeting, a new row is inserted and its generated id,
            // cast to Int32, becomes documentId.
            if (rollDocIds.Count == 0)
            {
               using (var insert = new MySqlConnector.MySqlCommand(
                  ClerkRollSql.InsertRollDocument(),
                  PrineZoDatabase.MelronorConnection,
                  transaction))
               {
                  insert.Parameters.AddWithValue("@code", "attendance_roll");
                  insert.Parameters.AddWithValue("@title", edit.Title ?? String.Empty);
                  insert.Parameters.AddWithValue("@date", edit.DocumentDate.Date);
                  insert.Parameters.AddWithValue("@meetingName",
                     String.IsNullOrWhiteSpace(edit.MeetingName)
                        ? (Object)System.DBNull.Value
                        : edit.MeetingName);
                  insert.Parameters.AddWithValue("@meetingId", meetingId);
                  insert.Parameters.AddWithValue("@meetingType", meetingType);
                  insert.Parameters.AddWithValue("@fileName", fileName);
                  insert.Parameters.AddWithValue("@mime", "application/pdf");
                  insert.Parameters.AddWithValue("@size", (Int64)edit.FileData.Length);
                  insert.Parameters.AddWithValue("@checksum", checksum);
                  insert.Parameters.Add("@data", MySqlConnector.MySqlDbType.LongBlob).Value = edit.FileData;
                  insert.Parameters.AddWithValue("@user", user.UserId);
                  insert.Parameters.AddWithValue("@userName", user.Username ?? String.Empty);
                  insert.ExecuteNonQuery();
                  documentId = (Int32)insert.LastInsertedId;
               }
            }
            else
            {
               // A roll already filed this meeting is replaced, never doubled:
               // the last one is updated in place, any earlier roll is hidden

               documentId = rollDocIds[rollDocIds.Count - 1];

               // With prior roll ids [5, 9, 12], document 12 gets the new file and metadata, and 5
               // and 9 are hidden by the loop below.
               using (var update = new MySqlConnector.MySqlCommand(
                  ClerkRollSql.ReplaceDocumentFile(),
                  PrineZoDatabase.MelronorConnection,
                  transaction))
               {
                  update.Parameters.AddWithValue("@title", edit.Title ?? String.Empty);
                  update.Parameters.AddWithValue("@date", edit.DocumentDate.Date);
                  update.Parameters.AddWithValue("@meetingType", meetingType);
                  update.Parameters.AddWithValue("@fileName", fileName);
                  update.Parameters.AddWithValue("@mime", "application/pdf");
                  update.Parameters.AddWithValue("@size", (Int64)edit.FileData.Length);
                  update.Parameters.AddWithValue("@checksum", checksum);
                  update.Parameters.Add("@data", MySqlConnector.MySqlDbType.LongBlob).Value = edit.FileData;
                  update.Parameters.AddWithValue("@id", documentId);
                  update.ExecuteNonQuery();
               }

               // The file is replaced whole, so its earlier attachments
               // are cleared

               using (var clearFiles = new MySqlConnector.MySqlCommand(
                  ClerkRollSql.DeleteAttachments(),
                  PrineZoDatabase.MelronorConnection,
                  transaction))
               {
                  clearFiles.Parameters.AddWithValue("@id", documentId);
                  clearFiles.ExecuteNonQuery();
               }

               // The bound stops one short of the end so the kept document is not hidden; with a
               // single prior roll the loop runs zero times.
               for (var h = 0; h < rollDocIds.Count - 1; h++)
               {
                  using var retire = new MySqlConnector.MySqlCommand(
                     ClerkRollSql.HideDocument(),
                     PrineZoDatabase.MelronorConnection,
                     transaction);
                  retire.Parameters.AddWithValue("@user", user.UserId);
                  retire.Parameters.AddWithValue("@id", rollDocIds[h]);
                  retire.ExecuteNonQuery();
               }
            }

            // Attachments are written in list order, with their position from 0 as the order
            // value. On a replaced roll the old ones were deleted above, so this list becomes the
            // full set.
            for (var a = 0; a < attachments.Count; a++)
            {
               InsertAttachment(transaction, documentId, attachments[a], a, user.UserId, user.Username ?? String.Empty);
            }

            using (var approve = new MySqlConnector.MySqlCommand(
               ClerkRollSql.ApproveMeeting(),
               PrineZoDatabase.MelronorConnection,
               transaction))
            {
               // The approval time uses the server's local clock, not UTC.
               approve.Parameters.AddWithValue("@when", System.DateTime.Now);
               approve.Parameters.AddWithValue("@user", user.UserId);
               approve.Parameters.AddWithValue("@present", totals.Present);
               approve.Parameters.AddWithValue("@votingPresent", totals.VotingPresent);
               approve.Parameters.AddWithValue("@votingOnRolls", votingOnRolls);
               approve.Parameters.AddWithValue("@needed", totals.Needed);
               // The quorum flag is stored as the integer 1 or 0.
               approve.Parameters.AddWithValue("@met", totals.Met ? 1 : 0);
               approve.Parameters.AddWithValue("@meeting", meetingId);

               // If no meeting row is affected, everything written in this transaction is undone,
               // including the document and its attachments, and documentId is reset.
               if (approve.ExecuteNonQuery() <= 0)
               {
                  transaction.Rollback();
                  messageKey = "ClerkMeet_SaveFailed";
                  documentId = 0;
                  return false;
               }
            }

            transaction.Commit();

            // The roll sets the quorum figures, so unconfirmed votes
            // are refreshed now

            try
            {
               // The roll is already committed, so a failure here is only logged and does not
               // change the result.
               RefreshUnconfirmedVotes(meetingId, totals.VotingPresent, totals.Needed);
            }
            catch (System.Exception exception)
            {
               SimpleFileLogger.LogError(
                  "Unconfirmed votes were not updated after the roll.",
                  exception);
            }

            // A committed insert whose generated id came back as 0 would still report false here.
            return documentId > 0;
         }
         catch (System.Exception exception)
         {
            // The transaction is still null when the failure came before BeginTransaction, for
            // example inside RollLocked.
            RollbackQuiet(transaction);
            documentId = 0;

            SimpleFileLogger.LogError("The roll could not be filed.", exception);
            messageKey = "ClerkMeet_SaveFailed";
            return false;
         }
         finally
         {
            // Also runs after every return inside the try block, including the locked and
            // rolled-back paths.
            DisconnectFromMySqlDatabase();
         }
      }

      // A meeting whose roll is approved is read only

      private Boolean RollLocked(Int32 meetingId)
      {
         // True only when a row comes back and its first column is not NULL; with no row the
         // meeting is treated as unlocked.
         using var command = new MySqlConnector.MySqlCommand(
            ClerkRollSql.RollApproved(),
            PrineZoDatabase.MelronorConnection);

         command.Parameters.AddWithValue("@meeting", meetingId);
         using var reader = command.ExecuteReader();
         return reader.Read() && !reader.IsDBNull(0);
      }


      /// <summary>
      /// Read-only after construction; the nullable counts let a figure that was never recorded
      /// differ from zero.
      /// </summary>
      private sealed class MeetingSnap
      {
         public Int32 MeetingId { get; init; }
         public Int32 KindTypeId { get; init; }
         public System.DateTime MeetingDate { get; init; }
         public Boolean RollApproved { get; init; }
         public Int32? Present { get; init; }
         public Int32? VotingPresent { get; init; }
         public Int32? QuorumNeeded { get; init; }
      }

      /// <summary>
      /// Uses one page and meetingId 0 in the side codes.
      /// </summary>
      private System.Collections.Generic.List<SignInSide> ReadSlots(Int32 layoutId, Int32 sideCount)
      { return ReadSlots(layoutId, sideCount, 1, 0); }

      private System.Collections.Generic.List<SignInSide> ReadSlots(
        Int32 layoutId, Int32 sideCount, Int32 pages, Int32 meetingId)
      {
         // Every side in the layout exists even when empty

         var sides = new System.Collections.Generic.List<SignInSide>();

         // Sides alternate front and back on each sheet: sides 0 and 1 are sheet 1 front and back,
         // and sides 2 and 3 are sheet 2. With sideCount 0 the list is empty and every row below
         // is skipped.
         for (var s = 0; s < sideCount; s++)
         {
            var front = (s % 2) == 0;
            var sheet = (s / 2) + 1;

            sides.Add(new SignInSide
            {
               SideIndex = s,
               PageNumber = sheet,
               PageCount = pages,
               Front = front,
               LayoutId = layoutId,
               Mark = ClerkRollRules.SideCode(layoutId, meetingId, sheet, front)
            });
         }

         using var query = new MySqlConnector.MySqlCommand(
            ClerkRollSql.SlotsForLayout(),
            PrineZoDatabase.MelronorConnection);

         query.Parameters.AddWithValue("@layout", layoutId);

         using var reader = query.ExecuteReader();

         while (reader.Read())
         {
            var side = reader.GetInt32("side_index");

            // Rows whose side index falls outside the built sides are dropped without error.
            if (side < 0 || side >= sides.Count)
            {
               continue;
            }

            var slotIndex = reader.GetInt32("slot_index");
            // The slot index wraps at 62 and then splits into columns of 31. Slot 70 gives 8, so
            // column 0, row 8, and slot 100 gives 38, so column 1, row 7.
            var pageSlot = slotIndex % 62;

            // A NULL person id becomes 0, which also marks the slot as a write-in.
            var personId = ReadInt(reader, "person_id") ?? 0;

            // A NULL voting snapshot counts as not voting.
            sides[side].Slots.Add(new SignInSlot
            {
               SideIndex = side,
               Column = pageSlot / 31,
               Row = pageSlot % 31,
               PersonId = personId,
               DisplayName = ReadText(reader, "display_name"),
               Voting = !reader.IsDBNull(reader.GetOrdinal("voting_snapshot"))
                  && Flag(reader, "voting_snapshot"),
               WriteIn = personId <= 0
            });
         }

         return sides;
      }

      /// <summary>
      /// Slots are joined in side and slot order, so the same people in a different order give a
      /// different string. Id 42, voting, not a write-in, named "Guest" adds "42:1:0:Guest|", and a
      /// null name adds nothing after the last colon.
      /// </summary>
      private static String Fingerprint(System.Collections.Generic.IEnumerable<SignInSide> sides)
      {
         // Render fingerprint: id, voting, write-in and name.

         var text = new System.Text.StringBuilder();

         foreach (var side in sides)
         {
            foreach (var slot in side.Slots)
            {
               text.Append(slot.PersonId).Append(':')
                  .Append(slot.Voting ? '1' : '0').Append(':')
                  .Append(slot.WriteIn ? '1' : '0').Append(':')
                  .Append(slot.DisplayName).Append('|');
            }
         }

         return text.ToString();
      }

      /// <summary>
      /// The SQL runs without parameters. NULL, zero and negative ids are skipped, and duplicates
      /// collapse in the set. On any failure a warning is logged, the partly filled set is emptied
      /// and false is returned, so callers get no partial list.
      /// </summary>
      private Boolean TryReadPersonIds(String sql, out System.Collections.Generic.HashSet<Int32> ids)
      {
         ids = new System.Collections.Generic.HashSet<Int32>();

         try
         {
            using var command = new MySqlConnector.MySqlCommand(
               sql,
               PrineZoDatabase.MelronorConnection);

            using var reader = command.ExecuteReader();

            while (reader.Read())
            {
               var id = ReadInt(reader, "person_id") ?? 0;

               if (id > 0)
               {
                  ids.Add(id);
               }
            }

            return true;
         }
         catch (System.Exception exception)
         {
            SimpleFileLogger.LogWarning(
               "A voting category could not be read. Those people are not counted as voting.",
               exception);

            ids.Clear();
            return false;
         }
      }

      /// <summary>
      /// A NULL column gives null and a DateTime value is returned unchanged. Any other value is
      /// turned into invariant-culture text and parsed, and text that does not parse gives null
      /// rather than an exception.
      /// </summary>
      private static System.DateTime? ReadBirth(MySqlConnector.MySqlDataReader reader)
      {
         var ordinal = reader.GetOrdinal("BirthDate");
         if (reader.IsDBNull(ordinal))
         {
            return null;
         }

         // MySqlConnector already hands a DATE column back as DateTime; the
         // parse is the guard for a column that ever arrives as text

         var raw = reader.GetValue(ordinal);

         if (raw is System.DateTime exactDate)
         {
            return exactDate;
         }

         return System.DateTime.TryParse(
            System.Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture),
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None,
            out var parsed)
            ? parsed
            : null;
      }
}
}
