/*
 * Builds and maintains meeting agendas in MySQL over the shared MelronorConnection. AddSuggestions
 * reads a meeting's agenda and collects the motions and documents it already holds or has
 * dismissed. It then adds rows for motions carried forward (plus committee rows for referrals),
 * links the previous meeting's minutes to the standing item, and creates or refreshes one summary
 * row naming checklist documents filed since the previous meeting. The ordering helpers keep
 * sort_order values ten apart, renumbering a whole list through WriteSorts when a new row has no
 * room. PreviousMeeting chooses the latest earlier meeting of the same kind for the ID and date
 * lookups, and ConfirmMotion records a confirmation and refiles the motion.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Data;
using PrineZo.Security;

namespace PrineZo;

public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase {
	/// <summary>
	/// The agenda is read once here, before any insert, and that same list is used later for the
	/// standing-minutes row and for finding an existing summary row.
	/// </summary>
	void AddSuggestions(int meetingId, MeetingSnap snap) {
		var items = ListMeetingAgenda(meetingId);
		// knownMotions holds motions already carried onto this agenda or dismissed, so
		// CarrySuggestions skips them; dismissed holds declined documents only.
		var knownMotions = new HashSet<int>();
		var linkedDocuments = new HashSet<int>();
		var dismissed = new HashSet<int>();

		// ReadAgendaItem turns null ids into 0, so only positive values are real references.
		foreach (var row in items) {
			if (row.CarriedFromMotionId > 0)
				knownMotions.Add(row.CarriedFromMotionId);

			if (row.SourceRefId > 0)
				linkedDocuments.Add(row.SourceRefId);
		}

		// Dismissed motions go into knownMotions and are treated like already-carried ones;
		// dismissed documents are kept apart so the name list below can still exclude them.
		ReadDismissed(meetingId, knownMotions, dismissed);
		// Adds the documents the AgendaDocuments query returns for this meeting, so a document
		// already attached is not suggested twice.
		ReadLinkedDocuments(meetingId, linkedDocuments);

		// A declined suggestion is not offered again.
		foreach (int documentId in dismissed)
			linkedDocuments.Add(documentId);

		// Runs before the carried rows are inserted; it only acts when the standing item in the
		// pre-insert list has no document.
		LinkLastMinutes(meetingId, snap, items);

		// Motions still open from an earlier meeting come onto this one's carried forward section.
		foreach (var suggestion in ClerkAgendaRules.CarrySuggestions(knownMotions, ReadOpenMotions(meetingId, snap))) {
			// Each carried motion becomes a section 6 row with item type 2 and source 1, and
			// carried_from_motion_id points back to it so the next call finds it in knownMotions.
			using var command = new MySqlCommand(@"
                    INSERT INTO clerk_meeting_agenda_items
                        (meeting_id, section_code, sort_order, title, item_type, source, standing_source, carried_from_motion_id)
                    VALUES
                        (@meeting, @section, @sort, @title, @type, @source, 0, @from);", MelronorConnection);
			command.Parameters.AddWithValue("@meeting", meetingId);
			command.Parameters.AddWithValue("@section", 6);
			// Re-reads the agenda for every row, because the previous insert and renumbering
			// changed it.
			command.Parameters.AddWithValue("@sort", PrepareMeetingSort(meetingId, 6));
			command.Parameters.AddWithValue("@title", suggestion.Wording);
			command.Parameters.AddWithValue("@type", 2);
			command.Parameters.AddWithValue("@source", 1);
			command.Parameters.AddWithValue("@from", suggestion.MotionId);
			command.ExecuteNonQuery();

			// The motion only leaves the list once the agenda has the row, so a failure cannot lose it.
			using var mark = new MySqlCommand(@"
                    UPDATE clerk_meeting_motions SET carried_to_meeting_id = @meeting
                    WHERE motion_id = @motion AND carried_to_meeting_id IS NULL;", MelronorConnection);
			mark.Parameters.AddWithValue("@meeting", meetingId);
			mark.Parameters.AddWithValue("@motion", suggestion.MotionId);
			mark.ExecuteNonQuery();
			// Respaces the whole agenda to 10, 20, 30 and so on, leaving room for the next
			// PrepareMeetingSort.
			RenumberMeeting(meetingId);

			// A motion with result code 5 and a non-empty referred-to name also gets a section 4
			// row (item type 1), titled with that name and tied to the same motion.
			if (suggestion.Result == 5 && suggestion.ReferredTo.Length > 0) {
				using var committee = new MySqlCommand(@"
                        INSERT INTO clerk_meeting_agenda_items
                            (meeting_id, section_code, sort_order, title, item_type, source, standing_source, carried_from_motion_id)
                        VALUES
                            (@meeting, @section, @sort, @title, @type, @source, 0, @from);", MelronorConnection);
				committee.Parameters.AddWithValue("@meeting", meetingId);
				committee.Parameters.AddWithValue("@section", 4);
				committee.Parameters.AddWithValue("@sort", PrepareMeetingSort(meetingId, 4));
				committee.Parameters.AddWithValue("@title", suggestion.ReferredTo);
				committee.Parameters.AddWithValue("@type", 1);
				committee.Parameters.AddWithValue("@source", 1);
				committee.Parameters.AddWithValue("@from", suggestion.MotionId);
				committee.ExecuteNonQuery();
				RenumberMeeting(meetingId);
			}
		}

		// PreviousMeetingId, PreviousMeetingDate and LinkLastMinutes each call PreviousMeeting, so
		// the earlier-meetings query runs once per call.
		int previousId = PreviousMeetingId(snap);
		if (previousId <= 0)
			return; // The first meeting of its kind has nothing to be compared with.

		// The window runs from the day after the previous meeting through this meeting's date.
		// With a previous meeting on 10 March and this one on 14 April, documents from 11 March to
		// 14 April are read. If no date comes back, the window starts one year before.
		var since = PreviousMeetingDate(snap) ?? snap.MeetingDate.AddYears(-1);
		var previousDocuments = ListDocuments(new ClerkDocumentQuery {
			StartDate = since.AddDays(1),
			EndDate = snap.MeetingDate.Date,
			MeetingId = 0
		});

		// Only checklist types count. A document without a member name is listed under its title.
		var checklist = new List<ClerkAgendaRules.ChecklistDocument>();
		foreach (var document in previousDocuments)
			if (ClerkAgendaRules.IsChecklistType(document.TypeCode))
				checklist.Add(new ClerkAgendaRules.ChecklistDocument {
					DocumentId = document.DocumentId,
					TypeCode = document.TypeCode,
					Name = document.MemberName.Length == 0 ? document.Title : document.MemberName
				});

		// linkedDocuments now also holds dismissed documents, so neither attached nor declined
		// documents come back as suggestions.
		var suggestions = ClerkAgendaRules.ChecklistSuggestions(linkedDocuments, checklist);
		// A row with source 2 is the summary row an earlier call created. Rows added above use
		// source 1, and items predates them anyway.
		var existing = items.Find(item => item.Source == 2);
		// With nothing new to offer and no summary row, no empty row is created.
		if (suggestions.Count == 0 && existing == null)
			return;

		// The summary names every checklist document that is either newly suggested or already
		// linked. Dismissed ones are excluded explicitly because linkedDocuments contains them
		// too. Names keep the order ListDocuments returned.
		var names = new List<string>();
		foreach (var document in checklist)
			if (document.Name.Length > 0 && !dismissed.Contains(document.DocumentId)) {
				bool shown = suggestions.Exists(item => item.DocumentId == document.DocumentId)
					|| linkedDocuments.Contains(document.DocumentId);
				if (shown)
					names.Add(document.Name);
			}

		// Two names "A" and "B" give the title "A, B". If every name is blank the title is empty.
		string summary = string.Join(", ", names);
		// An existing summary row only has its title rewritten and the new suggestions linked, so
		// no sort change or renumbering is needed.
		if (existing != null) {
			using var update = new MySqlCommand(@"
                    UPDATE clerk_meeting_agenda_items
                    SET title = @title
                    WHERE item_id = @item AND meeting_id = @meeting;", MelronorConnection);
			update.Parameters.AddWithValue("@title", summary);
			update.Parameters.AddWithValue("@item", existing.ItemId);
			update.Parameters.AddWithValue("@meeting", meetingId);
			update.ExecuteNonQuery();

			foreach (var suggestion in suggestions)
				RememberDocument(meetingId, existing.ItemId, suggestion.DocumentId);

			return;
		}

		// Reaching this insert means suggestions is non-empty, because the earlier return covers
		// the empty case when no summary row exists, so suggestions[0] is present.
		using var insert = new MySqlCommand(@"
                INSERT INTO clerk_meeting_agenda_items
                    (meeting_id, section_code, sort_order, title, label_key, item_type, source, standing_source, source_ref_id)
                VALUES
                    (@meeting, @section, @sort, @title, @key, @type, @source, 0, @ref);", MelronorConnection);
		insert.Parameters.AddWithValue("@meeting", meetingId);
		insert.Parameters.AddWithValue("@section", 7);
		insert.Parameters.AddWithValue("@sort", PrepareMeetingSort(meetingId, 7));
		insert.Parameters.AddWithValue("@title", summary);
		insert.Parameters.AddWithValue("@key", "ClerkAgenda_NewMembers");
		insert.Parameters.AddWithValue("@type", 2);
		// Source 2 is the marker the Find above uses on the next call, so later runs update this
		// row instead of adding another.
		insert.Parameters.AddWithValue("@source", 2);
		insert.Parameters.AddWithValue("@ref", suggestions[0].DocumentId);
		insert.ExecuteNonQuery();
		// LastInsertedId is a long and is cast to the int item id that RememberDocument expects.
		int itemId = (int)insert.LastInsertedId;
		RenumberMeeting(meetingId);

		foreach (var suggestion in suggestions)
			RememberDocument(meetingId, itemId, suggestion.DocumentId);
	}

	/// <summary>
	/// Records that a suggestion was declined. INSERT IGNORE skips a row that collides with a
	/// unique key instead of raising an error, so repeating a dismissal does no harm.
	/// </summary>
	void RememberDismissal(int meetingId, int motionId, int documentId) {
		using var command = new MySqlCommand(@"
                INSERT IGNORE INTO clerk_agenda_dismissals (meeting_id, motion_id, document_id)
                VALUES (@meeting, @motion, @document);", MelronorConnection);
		command.Parameters.AddWithValue("@meeting", meetingId);
		command.Parameters.AddWithValue("@motion", motionId);
		command.Parameters.AddWithValue("@document", documentId);
		command.ExecuteNonQuery();
	}

	/// <summary>
	/// Any non-positive id is treated as "none" and nothing is written. INSERT IGNORE makes
	/// relinking the same document a no-op when a unique key covers it.
	/// </summary>
	void RememberDocument(int meetingId, int itemId, int documentId) {
		if (meetingId <= 0 || itemId <= 0 || documentId <= 0)
			return;
		using var command = new MySqlCommand(@"
                INSERT IGNORE INTO clerk_agenda_item_documents (item_id, meeting_id, document_id)
                VALUES (@item, @meeting, @document);", MelronorConnection);
		command.Parameters.AddWithValue("@item", itemId);
		command.Parameters.AddWithValue("@meeting", meetingId);
		command.Parameters.AddWithValue("@document", documentId);
		command.ExecuteNonQuery();
	}

	/// <summary>
	/// Fills the caller's sets. One row can add a motion, a document, or both, and zero or null ids
	/// are ignored.
	/// </summary>
	void ReadDismissed(int meetingId, HashSet<int> motions, HashSet<int> documents) {
		using var command = new MySqlCommand(ClerkAgendaSql.Dismissals(), MelronorConnection);
		command.Parameters.AddWithValue("@meeting", meetingId);
		using var reader = command.ExecuteReader();
		while (reader.Read()) {
			int motionId = ReadInt(reader, "motion_id") ?? 0;
			int documentId = ReadInt(reader, "document_id") ?? 0;
			if (motionId > 0)
				motions.Add(motionId);
			if (documentId > 0)
				documents.Add(documentId);
		}
	}

	void ReadLinkedDocuments(int meetingId, HashSet<int> documents) {
		using var command = new MySqlCommand(ClerkAgendaSql.AgendaDocuments(), MelronorConnection);
		command.Parameters.AddWithValue("@meeting", meetingId);
		using var reader = command.ExecuteReader();
		while (reader.Read()) {
			int documentId = ReadInt(reader, "document_id") ?? 0;
			if (documentId > 0)
				documents.Add(documentId);
		}
	}

	/// <summary>
	/// Only the first row with standing_source 1 is considered, and it is left alone if it already
	/// carries a document.
	/// </summary>
	void LinkLastMinutes(int meetingId, MeetingSnap snap, List<ClerkAgendaItemRow> items) {
		ClerkAgendaItemRow standing = null;
		foreach (var row in items)
			if (row.Standing == 1) {
				standing = row;
				break;
			}

		if (standing == null || standing.DocumentId > 0)
			return;

		int previousId = PreviousMeetingId(snap);
		if (previousId <= 0)
			return;

		// The 1900 to 2200 range keeps dates from limiting the search, so every minutes document
		// of the previous meeting qualifies. The first one returned is attached.
		var minutes = ListDocuments(new ClerkDocumentQuery {
			TypeCode = "minutes",
			MeetingId = previousId,
			StartDate = new DateTime(1900, 1, 1),
			EndDate = new DateTime(2200, 12, 31)
		});
		if (minutes.Count == 0)
			return;

		AttachAgendaDocument(meetingId, standing.ItemId, minutes[0].DocumentId);
	}

	/// <summary>
	/// The query results are filtered again in code. A row is kept only if IsEarlierMeeting places
	/// its meeting before this one (by day and id), it is confirmed (code 1), and CarriesForward
	/// accepts its result.
	/// </summary>
	List<ClerkAgendaRules.OpenMotion> ReadOpenMotions(int meetingId, MeetingSnap snap) {
		var found = new List<ClerkAgendaRules.OpenMotion>();
		using var command = new MySqlCommand(ClerkAgendaSql.OpenMotions(), MelronorConnection);
		command.Parameters.AddWithValue("@meeting", meetingId);
		command.Parameters.AddWithValue("@kind", snap.KindTypeId);
		command.Parameters.AddWithValue("@day", snap.MeetingDate.Date);
		using var reader = command.ExecuteReader();
		while (reader.Read()) {
			int sourceId = reader.GetInt32("source_meeting");
			DateTime sourceDay = reader.GetDateTime("meeting_date").Date;
			if (!ClerkAgendaRules.IsEarlierMeeting(sourceDay, sourceId, snap.MeetingDate.Date, snap.MeetingId))
				continue;
			if (Code(reader, "confirmed") != 1 || !ClerkAgendaRules.CarriesForward(Code(reader, "result")))
				continue;
			string finalText = ReadText(reader, "final_text");
			string originalText = ReadText(reader, "original_text");
			// The wording is the final text, or the original text when the final text is empty.
			found.Add(new ClerkAgendaRules.OpenMotion {
				MotionId = reader.GetInt32("motion_id"),
				Wording = finalText.Length == 0 ? originalText : finalText,
				Result = Code(reader, "result"),
				ReferredTo = ReadText(reader, "referred_to")
			});
		}
		return found;
	}

	/// <summary>
	/// Returns whatever id LatestEarlierMeeting picked. Callers treat zero or less as no earlier
	/// meeting.
	/// </summary>
	int PreviousMeetingId(MeetingSnap snap) {
		return PreviousMeeting(snap).MeetingId;
	}

	/// <summary>
	/// Null exactly when the pick has no positive id, so the caller can apply its one-year
	/// fallback.
	/// </summary>
	DateTime? PreviousMeetingDate(MeetingSnap snap) {
		var earlier = PreviousMeeting(snap);
		return earlier.MeetingId > 0 ? earlier.Day : null;
	}

	/// <summary>
	/// Both day and id are handed to LatestEarlierMeeting, so meetings held on the same day can
	/// still be ordered against this one.
	/// </summary>
	ClerkAgendaRules.EarlierMeetingPick PreviousMeeting(MeetingSnap snap) {
		var candidates = new List<(DateTime day, int meetingId)>();
		using var command = new MySqlCommand(ClerkAgendaSql.EarlierMeetings(), MelronorConnection);
		command.Parameters.AddWithValue("@kind", snap.KindTypeId);
		command.Parameters.AddWithValue("@day", snap.MeetingDate.Date);
		command.Parameters.AddWithValue("@meeting", snap.MeetingId);
		using var reader = command.ExecuteReader();
		while (reader.Read())
			candidates.Add((reader.GetDateTime("meeting_date"), reader.GetInt32("meeting_id")));

		return ClerkAgendaRules.LatestEarlierMeeting(candidates, snap.MeetingDate.Date, snap.MeetingId);
	}

	/// <summary>
	/// Returns null when the meeting does not exist. RollApproved is true once roll_approved_at is
	/// set, and the three counts stay null when the columns are null.
	/// </summary>
	MeetingSnap ReadMeetingSnap(int meetingId) {
		using var command = new MySqlCommand(ClerkAgendaSql.OneMeeting(), MelronorConnection);
		command.Parameters.AddWithValue("@meeting", meetingId);
		using var reader = command.ExecuteReader();
		if (!reader.Read())
			return null;
		return new MeetingSnap {
			MeetingId = reader.GetInt32("meeting_id"),
			KindTypeId = reader.GetInt32("kind_type_id"),
			MeetingDate = reader.GetDateTime("meeting_date"),
			RollApproved = !reader.IsDBNull(reader.GetOrdinal("roll_approved_at")),
			Present = ReadInt(reader, "present_count"),
			VotingPresent = ReadInt(reader, "voting_present_count"),
			QuorumNeeded = ReadInt(reader, "quorum_needed")
		};
	}

	/// <summary>
	/// Finds where a new row of the given section belongs. If NeedsGap reports no room at that
	/// index, the whole agenda is renumbered to steps of ten, re-read, and the index found again.
	/// Only then is the sort value chosen, so it never lands on an unrenumbered neighbour.
	/// </summary>
	int PrepareMeetingSort(int meetingId, int section) {
		var items = ListMeetingAgenda(meetingId);
		int index = ClerkAgendaRules.InsertionIndex(items.ConvertAll(row => (row.ItemId, row.Section)), section);
		var sorts = items.ConvertAll(row => row.Sort);
		if (ClerkAgendaRules.NeedsGap(sorts, index)) {
			WriteSorts("clerk_meeting_agenda_items", "item_id",
				items.ConvertAll(row => row.ItemId));
			items = ListMeetingAgenda(meetingId);
			index = ClerkAgendaRules.InsertionIndex(items.ConvertAll(row => (row.ItemId, row.Section)), section);
		}
		return ClerkAgendaRules.SortAtInsertion(items.ConvertAll(row => row.Sort), index);
	}

	/// <summary>
	/// Works the same way as PrepareMeetingSort, against the template item table and its
	/// template_item_id column.
	/// </summary>
	int PrepareTemplateSort(int templateId, int section) {
		var items = ListTemplateItems(templateId);
		int index = ClerkAgendaRules.InsertionIndex(items.ConvertAll(row => (row.ItemId, row.Section)), section);
		var sorts = items.ConvertAll(row => row.Sort);
		if (ClerkAgendaRules.NeedsGap(sorts, index)) {
			WriteSorts("clerk_agenda_template_items", "template_item_id",
				items.ConvertAll(row => row.ItemId));
			items = ListTemplateItems(templateId);
			index = ClerkAgendaRules.InsertionIndex(items.ConvertAll(row => (row.ItemId, row.Section)), section);
		}
		return ClerkAgendaRules.SortAtInsertion(items.ConvertAll(row => row.Sort), index);
	}

	/// <summary>
	/// Uses the order ListMeetingAgenda returns and rewrites it to 10, 20, 30 and so on.
	/// </summary>
	void RenumberMeeting(int meetingId) {
		WriteSorts("clerk_meeting_agenda_items", "item_id",
			ListMeetingAgenda(meetingId).ConvertAll(row => row.ItemId));
	}

	void RenumberTemplate(int templateId) {
		WriteSorts("clerk_agenda_template_items", "template_item_id",
			ListTemplateItems(templateId).ConvertAll(row => row.ItemId));
	}

	/// <summary>
	/// The table and id column names are joined into the SQL text, and the values are bound as
	/// parameters. The row at position p gets (p + 1) * 10, so three ids become 10, 20 and 30. Each
	/// row is a separate UPDATE.
	/// </summary>
	void WriteSorts(string table, string idColumn, IReadOnlyList<int> idsInOrder) {
		string sql = "UPDATE " + table + " SET sort_order = @sort WHERE " + idColumn + " = @id;";
		for (int position = 0; position < idsInOrder.Count; position++) {
			using var command = new MySqlCommand(sql, MelronorConnection);
			command.Parameters.AddWithValue("@sort", (position + 1) * 10);
			command.Parameters.AddWithValue("@id", idsInOrder[position]);
			command.ExecuteNonQuery();
		}
	}

	bool SwapSort(List<(int itemId, int section)> rows, int itemId, bool up,
		string table, string idColumn) {

		// A missing item gives position -1. Moving up then gives other = -2, and moving down gives
		// other = 0 but position < 0, so both return false, as do moves past either end.
		int position = rows.FindIndex(row => row.itemId == itemId);
		int other = up ? position - 1 : position + 1;
		if (position < 0 || other < 0 || other >= rows.Count)
			return false;
		// The bounds are checked first, so a rejected move never needs write permission or an open
		// connection.
		if (!FilerMayWrite(out _) || !Open())
			return false;

		// The swap is made on a copy, and the full list is rewritten, which also respaces every
		// row to steps of ten.
		var swapped = new List<(int itemId, int section)>(rows);
		(swapped[position], swapped[other]) = (swapped[other], swapped[position]);
		try {
			WriteSorts(table, idColumn, swapped.ConvertAll(row => row.itemId));
			return true;
		} catch (Exception ex) {
			SimpleFileLogger.LogError("The agenda order was not changed.", ex);
			return false;
		}
	}

	/// <summary>
	/// Nullable ids map to 0, which the agenda logic reads as "none".
	/// </summary>
	static ClerkAgendaItemRow ReadAgendaItem(MySqlDataReader reader) {
		return new ClerkAgendaItemRow {
			ItemId = reader.GetInt32("item_id"),
			MeetingId = reader.GetInt32("meeting_id"),
			Section = Code(reader, "section_code"),
			Sort = Code(reader, "sort_order"),
			Title = ReadText(reader, "title"),
			LabelKey = ReadText(reader, "label_key"),
			ItemType = Code(reader, "item_type"),
			Source = Code(reader, "source"),
			Standing = Code(reader, "standing_source"),
			SourceRefId = ReadInt(reader, "source_ref_id") ?? 0,
			DocumentId = ReadInt(reader, "document_id") ?? 0,
			CarriedFromMotionId = ReadInt(reader, "carried_from_motion_id") ?? 0
		};
	}

	/// <summary>
	/// The vote counts and quorum numbers stay nullable. The id columns fall back to 0, and
	/// no_second and confirmed become booleans when the code is 1.
	/// </summary>
	static ClerkMotionRow ReadMotion(MySqlDataReader reader) {
		return new ClerkMotionRow {
			MotionId = reader.GetInt32("motion_id"),
			MeetingId = reader.GetInt32("meeting_id"),
			AgendaItemId = reader.GetInt32("agenda_item_id"),
			ParentMotionId = ReadInt(reader, "parent_motion_id") ?? 0,
			Sort = Code(reader, "sort_order"),
			OriginalText = ReadText(reader, "original_text"),
			FinalText = ReadText(reader, "final_text"),
			MadeByPersonId = ReadInt(reader, "made_by_person_id") ?? 0,
			MadeByText = ReadText(reader, "made_by_text"),
			SecondedByPersonId = ReadInt(reader, "seconded_by_person_id") ?? 0,
			SecondedByText = ReadText(reader, "seconded_by_text"),
			NoSecond = Code(reader, "no_second") == 1,
			Discussion = ReadText(reader, "discussion_note"),
			VoteMethod = ReadInt(reader, "vote_method") ?? 0,
			Result = Code(reader, "result"),
			ReferredTo = ReadText(reader, "referred_to"),
			VotesYes = ReadInt(reader, "votes_yes"),
			VotesNo = ReadInt(reader, "votes_no"),
			VotesAbstain = ReadInt(reader, "votes_abstain"),
			QuorumState = Code(reader, "quorum_state"),
			QuorumVotingPresent = ReadInt(reader, "quorum_voting_present"),
			QuorumNeeded = ReadInt(reader, "quorum_needed"),
			Source = Code(reader, "source"),
			Confirmed = Code(reader, "confirmed") == 1
		};
	}

	/// <summary>
	/// Blank text fields are trimmed and stored as NULL, and non-positive person or parent ids as
	/// NULL. The reviewer and confirmation time are set only when the edit is confirmed, and
	/// VoteMethodOrDefault replaces an unusable vote method.
	/// </summary>
	static void BindMotion(MySqlCommand command, ClerkMotionEdit edit, string wording, int result, int userId) {
		command.Parameters.AddWithValue("@meeting", edit.MeetingId);
		command.Parameters.AddWithValue("@item", edit.AgendaItemId);
		command.Parameters.AddWithValue("@parent", edit.ParentMotionId > 0 ? edit.ParentMotionId : DBNull.Value);
		command.Parameters.AddWithValue("@original", wording);
		command.Parameters.AddWithValue("@final", edit.FinalText.Trim().Length == 0 ? DBNull.Value : edit.FinalText.Trim());
		command.Parameters.AddWithValue("@makerId", edit.MadeByPersonId > 0 ? edit.MadeByPersonId : DBNull.Value);
		command.Parameters.AddWithValue("@maker", edit.MadeByText.Trim().Length == 0 ? DBNull.Value : edit.MadeByText.Trim());
		command.Parameters.AddWithValue("@secondId", edit.SecondedByPersonId > 0 ? edit.SecondedByPersonId : DBNull.Value);
		command.Parameters.AddWithValue("@second", edit.SecondedByText.Trim().Length == 0 ? DBNull.Value : edit.SecondedByText.Trim());
		command.Parameters.AddWithValue("@noSecond", edit.NoSecond ? 1 : 0);
		command.Parameters.AddWithValue("@note", edit.Discussion.Trim().Length == 0 ? DBNull.Value : edit.Discussion.Trim());
		command.Parameters.AddWithValue("@method", ClerkAgendaRules.VoteMethodOrDefault(edit.VoteMethod));
		command.Parameters.AddWithValue("@result", result);
		command.Parameters.AddWithValue("@referred", edit.ReferredTo.Trim().Length == 0 ? DBNull.Value : edit.ReferredTo.Trim());
		command.Parameters.AddWithValue("@yes", edit.VotesYes.HasValue ? edit.VotesYes.Value : DBNull.Value);
		command.Parameters.AddWithValue("@no", edit.VotesNo.HasValue ? edit.VotesNo.Value : DBNull.Value);
		command.Parameters.AddWithValue("@abstain", edit.VotesAbstain.HasValue ? edit.VotesAbstain.Value : DBNull.Value);
		command.Parameters.AddWithValue("@quorum", edit.QuorumState);
		command.Parameters.AddWithValue("@present", edit.QuorumVotingPresent.HasValue ? edit.QuorumVotingPresent.Value : DBNull.Value);
		command.Parameters.AddWithValue("@needed", edit.QuorumNeeded.HasValue ? edit.QuorumNeeded.Value : DBNull.Value);
		command.Parameters.AddWithValue("@user", userId);
		command.Parameters.AddWithValue("@source", edit.Source);
		command.Parameters.AddWithValue("@confirmed", edit.Confirmed ? 1 : 0);
		command.Parameters.AddWithValue("@reviewer", edit.Confirmed ? userId : DBNull.Value);
		command.Parameters.AddWithValue("@confirmedAt", edit.Confirmed ? (object)DateTime.Now : DBNull.Value);
	}

	/// <summary>
	/// Records confirmation with its quorum details, filed against the given agenda item, and
	/// returns false without writing when the motion is unsaved, writing is not allowed, or no user
	/// is signed in.
	/// </summary>
	public bool ConfirmMotion(ClerkMotionRow stored, int agendaItemId, int quorum, int? present, int? needed) {
		if (stored == null || stored.MotionId <= 0 || stored.MeetingId <= 0)
			return false;
		if (!FilerMayWrite(out _) || !EnsureSchema() || !Open())
			return false;
		var user = UserContext.Current;
		if (user == null || user.UserId <= 0)
			return false;

		// ApplyConfirm combines the stored motion with the quorum inputs. Only its Confirmed,
		// Source, quorum fields and Result are used below.
		var snapshot = ClerkAgendaRules.ApplyConfirm(new ClerkAgendaRules.ConfirmSnapshot {
			OriginalText = stored.OriginalText,
			FinalText = stored.FinalText,
			MadeByPersonId = stored.MadeByPersonId,
			MadeByText = stored.MadeByText,
			SecondedByPersonId = stored.SecondedByPersonId,
			SecondedByText = stored.SecondedByText,
			NoSecond = stored.NoSecond,
			Discussion = stored.Discussion,
			VoteMethod = stored.VoteMethod,
			Result = stored.Result,
			ReferredTo = stored.ReferredTo,
			VotesYes = stored.VotesYes,
			VotesNo = stored.VotesNo,
			VotesAbstain = stored.VotesAbstain
		}, quorum, present, needed);

		try {
			using var command = new MySqlCommand(ClerkAgendaSql.ConfirmMotion(),
				MelronorConnection);
			command.Parameters.AddWithValue("@confirmed", snapshot.Confirmed ? 1 : 0);
			command.Parameters.AddWithValue("@reviewer", user.UserId);
			command.Parameters.AddWithValue("@confirmedAt", DateTime.Now);
			command.Parameters.AddWithValue("@source", snapshot.Source);
			command.Parameters.AddWithValue("@quorum", snapshot.QuorumState);
			command.Parameters.AddWithValue("@present", snapshot.QuorumVotingPresent.HasValue ? snapshot.QuorumVotingPresent.Value : DBNull.Value);
			command.Parameters.AddWithValue("@needed", snapshot.QuorumNeeded.HasValue ? snapshot.QuorumNeeded.Value : DBNull.Value);
			command.Parameters.AddWithValue("@motion", stored.MotionId);
			command.Parameters.AddWithValue("@meeting", stored.MeetingId);
			// If no row changed, nothing more is written: the motion is not moved and the approval
			// step does not run.
			if (command.ExecuteNonQuery() <= 0)
				return false;

			// The motion is filed against the agenda item the clerk picked, which can differ from
			// the one it was stored on.
			using (var move = new MySqlCommand(@"
				UPDATE clerk_meeting_motions SET agenda_item_id = @item
				WHERE motion_id = @motion AND meeting_id = @meeting;", MelronorConnection)) {
				move.Parameters.AddWithValue("@item", agendaItemId);
				move.Parameters.AddWithValue("@motion", stored.MotionId);
				move.Parameters.AddWithValue("@meeting", stored.MeetingId);
				move.ExecuteNonQuery();
			}

			// ApplyMinutesApproval gets a reduced edit carrying the ids, the chosen agenda item
			// and the confirmed flag, together with the result from the snapshot.
			ApplyMinutesApproval(new ClerkMotionEdit {
				MotionId = stored.MotionId,
				MeetingId = stored.MeetingId,
				AgendaItemId = agendaItemId,
				ParentMotionId = stored.ParentMotionId,
				Confirmed = snapshot.Confirmed
			}, snapshot.Result, stored.MotionId);
			return true;
		} catch (Exception ex) {
			SimpleFileLogger.LogError("A motion was not confirmed.", ex);
			return false;
		}
	}
}
