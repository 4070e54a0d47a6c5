/*
 * Runs the clerk documents form's date pickers, filing draft, type and filter lists,
 * filed-document list, file viewing and printing, and status messages. Each calendar is paired
 * with a year box, and a `_syncing*` flag stops the two from echoing changes back and forth.
 * Filter changes rebuild the filed list through `ReloadDocuments` once `SetFilterRange` has set
 * `_filterReady`. On the filing side, a type change turns the current draft into a new one through
 * `ClerkDocumentCatalog.AfterKindChange`, and `ApplyDraft` writes it back while `_filling` makes
 * the text handlers skip. Printing and external opening write each file into its own temporary
 * folder, which is either deleted at once or recorded in `_tempFolders`.
 */
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace PrineZo;

public partial class FormClerkDocuments : Form
{
	/// <summary>
	/// Copies the picked year into the start year box. `_syncingStart` stays set while `Value` is
	/// assigned, so `NumericYearStart_ValueChanged` does not move the calendar back. Setting
	/// `NumericUpDown.Value` outside `Minimum..Maximum` throws, so the year first passes through
	/// `Clamp` with the box.
	/// </summary>
	private void CalendarStart_DateChanged(object sender, DateRangeEventArgs e)
	{
		if (!_syncingStart)
		{
			_syncingStart = true;
			NumericYearStart.Value = Clamp(e.Start.Year, NumericYearStart);
			_syncingStart = false;
			if (_filterReady)
			{
				// Passing the current document id lets `ReloadDocuments` select the same row again
				// if it is still among the results.
				ReloadDocuments(SelectedDocumentId());
			}
		}
	}

	/// <summary>
	/// A typed start year moves the calendar to the same month and day in that year. This is
	/// skipped during syncing and before the filter range is ready, so the initial setup triggers
	/// no reloads.
	/// </summary>
	private void NumericYearStart_ValueChanged(object sender, EventArgs e)
	{
		if (!_syncingStart && _filterReady)
		{
			KeepMonthDay(CalendarStart, NumericYearStart, ref _syncingStart);
			ReloadDocuments(SelectedDocumentId());
		}
	}

	/// <summary>
	/// Mirrors `CalendarStart_DateChanged` for the end of the filter range, using `_syncingEnd`.
	/// </summary>
	private void CalendarEnd_DateChanged(object sender, DateRangeEventArgs e)
	{
		if (!_syncingEnd)
		{
			_syncingEnd = true;
			NumericYearEnd.Value = Clamp(e.Start.Year, NumericYearEnd);
			_syncingEnd = false;
			if (_filterReady)
			{
				ReloadDocuments(SelectedDocumentId());
			}
		}
	}

	/// <summary>
	/// Mirrors `NumericYearStart_ValueChanged` for the end of the filter range.
	/// </summary>
	private void NumericYearEnd_ValueChanged(object sender, EventArgs e)
	{
		if (!_syncingEnd && _filterReady)
		{
			KeepMonthDay(CalendarEnd, NumericYearEnd, ref _syncingEnd);
			ReloadDocuments(SelectedDocumentId());
		}
	}

	/// <summary>
	/// Returns true only for a Yes answer; closing the dialog or any other result counts as no.
	/// </summary>
	private bool AskDuplicate(string existingTitle)
	{
		using FormClerkDuplicate formClerkDuplicate = new FormClerkDuplicate();
		formClerkDuplicate.SetQuestion(string.Format(Strings.Get("ClerkFile_Duplicate"), existingTitle));
		return OwnedDialog.ShowDialogInFront(this, formClerkDuplicate) == DialogResult.Yes;
	}

	private void ComboType_SelectedIndexChanged(object sender, EventArgs e)
	{
		ApplyTypeRules();
	}

	/// <summary>
	/// `_filling` means the text is being set by code, so such changes are ignored. A user edit
	/// drops the carryover state, stores the meeting and refreshes the suggested title.
	/// </summary>
	private void TextMeeting_TextChanged(object sender, EventArgs e)
	{
		if (!_filling)
		{
			_carryover = false;
			RememberPickedMeeting();
			ApplySuggestedTitle();
		}
	}

	private void PersonMember_NamesChanged(object sender, EventArgs e)
	{
		if (!_filling)
		{
			_carryover = false;
			ApplySuggestedTitle();
		}
	}

	private void PersonMember_PersonChosen(object sender, EventArgs e)
	{
		if (!_filling)
		{
			_carryover = false;
			ApplySuggestedTitle();
		}
	}

	/// <summary>
	/// The title counts as touched only while it has non-blank text, so clearing it lets
	/// `ApplySuggestedTitle` fill it again.
	/// </summary>
	private void TextTitle_TextChanged(object sender, EventArgs e)
	{
		if (!_filling)
		{
			_titleTouched = TextTitle.Text.Trim().Length > 0;
			_carryover = false;
		}
	}

	/// <summary>
	/// Same echo guard as the filter calendars. A new date also changes the suggested title.
	/// </summary>
	private void CalendarDate_DateChanged(object sender, DateRangeEventArgs e)
	{
		if (!_syncingDate)
		{
			_syncingDate = true;
			NumericYear.Value = Clamp(e.Start.Year, NumericYear);
			_syncingDate = false;
			ApplySuggestedTitle();
		}
	}

	/// <summary>
	/// `_yearReady` is set only by `SetToday`, so changes made before then are ignored. The day is
	/// clamped to the target month; for example, Feb 29 2024 with the year set to 2023 gives
	/// DaysInMonth = 28, so Feb 28 2023.
	/// </summary>
	private void NumericYear_ValueChanged(object sender, EventArgs e)
	{
		if (!_syncingDate && _yearReady)
		{
			_syncingDate = true;
			DateTime selectionStart = CalendarDate.SelectionStart;
			int year = (int)NumericYear.Value;
			int day = Math.Min(selectionStart.Day, DateTime.DaysInMonth(year, selectionStart.Month));
			DateTime dateTime = new DateTime(year, selectionStart.Month, day);
			CalendarDate.SelectionStart = dateTime;
			CalendarDate.SelectionEnd = dateTime;
			_syncingDate = false;
			ApplySuggestedTitle();
		}
	}

	/// <summary>
	/// Sets the year box and calendar while `_syncingDate` is true, so neither date handler runs,
	/// then sets `_yearReady`. After that, year edits and suggested titles are enabled.
	/// </summary>
	private void SetToday()
	{
		_syncingDate = true;
		DateTime today = DateTime.Today;
		NumericYear.Value = Clamp(today.Year, NumericYear);
		CalendarDate.SelectionStart = today;
		CalendarDate.SelectionEnd = today;
		_syncingDate = false;
		_yearReady = true;
	}

	/// <summary>
	/// Takes a snapshot of the form for `ClerkDocumentCatalog`. The type code is empty when no type
	/// is selected, and the two trailing flags are always passed as false.
	/// </summary>
	private ClerkFileDraft CurrentDraft()
	{
		ClerkDocumentTypeRow clerkDocumentTypeRow = SelectedType();
		return new ClerkFileDraft(clerkDocumentTypeRow?.Code ?? string.Empty, ChosenDate(), TextMeeting.Text.Trim(), TextTitle.Text.Trim(), _titleTouched, _carryover, false, false);
	}

	/// <summary>
	/// While `_filling` is true, the text handlers leave `_titleTouched` and `_carryover` alone, so
	/// the draft's own flags set below are the ones kept. Text is assigned only when it differs
	/// ordinally, which avoids a needless `TextChanged`.
	/// </summary>
	private void ApplyDraft(ClerkFileDraft draft)
	{
		_filling = true;
		try
		{
			if (!string.Equals(TextMeeting.Text, draft.Meeting, StringComparison.Ordinal))
			{
				TextMeeting.Text = draft.Meeting;
			}
			if (draft.ClearMember)
			{
				PersonMember.ClearPerson();
			}
			if (!string.Equals(TextTitle.Text, draft.Title, StringComparison.Ordinal))
			{
				TextTitle.Text = draft.Title;
			}
			_titleTouched = draft.TitleTouched;
			_carryover = draft.Carryover;
			// Clearing the file resets the chosen path, the imported bytes, the file label and the
			// pending list together, so no part of an old file remains.
			if (draft.ClearFile)
			{
				_filePath = string.Empty;
				ClearImportedFile();
				LabelFileName.Text = Strings.ClerkDocuments_LabelFileName_Text;
				_pending.Clear();
				RefreshPending(-1);
			}
		}
		finally
		{
			_filling = false;
			RefreshPrint();
		}
	}

	/// <summary>
	/// With no type selected, both the meeting and member fields are shown. The member name is read
	/// before visibility changes, so it reflects what the previous type showed. Visibility is
	/// applied after `ApplyDraft`.
	/// </summary>
	private void ApplyTypeRules()
	{
		ClerkDocumentTypeRow clerkDocumentTypeRow = SelectedType();
		bool showsMeeting = clerkDocumentTypeRow == null || ClerkDocumentCatalog.ShowsMeeting(clerkDocumentTypeRow.Code, clerkDocumentTypeRow.RequiresMeeting);
		bool showsMember = clerkDocumentTypeRow == null || ClerkDocumentCatalog.ShowsMember(clerkDocumentTypeRow.Code, clerkDocumentTypeRow.RequiresMember);
		string memberName = (PersonMember.Visible && PersonMember.PersonId > 0) ? PersonMember.DisplayName.Trim() : string.Empty;
		ApplyDraft(ClerkDocumentCatalog.AfterKindChange(CurrentDraft(), clerkDocumentTypeRow?.Code, clerkDocumentTypeRow?.Label, showsMeeting, showsMember, memberName));
		LabelMeeting.Visible = showsMeeting;
		TextMeeting.Visible = showsMeeting;
		PersonMember.Visible = showsMember;
	}

	/// <summary>
	/// Runs only while the user has not typed a title of their own and the date is ready. Hidden
	/// fields add nothing, and `_filling` keeps `TextTitle_TextChanged` from marking the generated
	/// title as touched.
	/// </summary>
	private void ApplySuggestedTitle()
	{
		if (!_titleTouched && _yearReady)
		{
			ClerkDocumentTypeRow clerkDocumentTypeRow = SelectedType();
			string meeting = (TextMeeting.Visible ? TextMeeting.Text.Trim() : string.Empty);
			string memberName = (PersonMember.Visible && PersonMember.PersonId > 0) ? PersonMember.DisplayName.Trim() : string.Empty;
			_filling = true;
			TextTitle.Text = ClerkDocumentCatalog.DefaultTitle(clerkDocumentTypeRow?.Label, ChosenDate(), meeting, memberName);
			_filling = false;
		}
	}

	/// <summary>
	/// The code to keep is worked out before `Items.Clear()` drops the selection. If that code is
	/// not among the active types, index 0 is selected.
	/// </summary>
	private void ReloadTypes(string selectCode)
	{
		string keepCode = ((selectCode.Length != 0) ? selectCode : (SelectedType()?.Code ?? string.Empty));
		ComboType.Items.Clear();
		IReadOnlyList<ClerkDocumentTypeRow> readOnlyList = ClerkDocumentsDatabase.Instance.ListTypes();
		foreach (ClerkDocumentTypeRow item in readOnlyList)
		{
			if (item.IsActive)
			{
				ComboType.Items.Add(new TypeChoice(item));
			}
		}
		int selectedIndex = 0;
		for (int i = 0; i < ComboType.Items.Count; i++)
		{
			if (ComboType.Items[i] is TypeChoice typeChoice && string.Equals(typeChoice.Row.Code, keepCode, StringComparison.Ordinal))
			{
				selectedIndex = i;
				break;
			}
		}
		// With no active types, no index can be set, so `ApplyTypeRules` is called directly with
		// no type selected.
		if (ComboType.Items.Count > 0)
		{
			ComboType.SelectedIndex = selectedIndex;
		}
		else
		{
			ApplyTypeRules();
		}
	}

	/// <summary>
	/// The entry built from a null row is inserted first and is the fallback at index 0, so
	/// `Items.Count` is never zero here. `_filling` is held for the whole rebuild.
	/// </summary>
	private void ReloadKindFilter(string selectCode)
	{
		string keepCode = ((selectCode.Length == 0) ? SelectedKindCode() : selectCode);
		_filling = true;
		ComboKind.Items.Clear();
		ComboKind.Items.Add(new KindChoice(null));
		IReadOnlyList<ClerkDocumentTypeRow> readOnlyList = ClerkDocumentsDatabase.Instance.ListTypes();
		foreach (ClerkDocumentTypeRow item in readOnlyList)
		{
			if (item.IsActive)
			{
				ComboKind.Items.Add(new KindChoice(item));
			}
		}
		int selectedIndex = 0;
		for (int i = 0; i < ComboKind.Items.Count; i++)
		{
			if (ComboKind.Items[i] is KindChoice kindChoice && string.Equals(kindChoice.Code, keepCode, StringComparison.Ordinal))
			{
				selectedIndex = i;
				break;
			}
		}
		if (ComboKind.Items.Count > 0)
		{
			ComboKind.SelectedIndex = selectedIndex;
		}
		_filling = false;
	}

	/// <summary>
	/// Returns empty when the row has no approval date. The date is written as month/day/year
	/// without padding; for example, 7 March 2024 gives "3/7/2024".
	/// </summary>
	private string ApprovedSuffix(ClerkDocumentRow row)
	{
		if (!row.ApprovedAt.HasValue)
		{
			return string.Empty;
		}
		string approvedOn = row.ApprovedAt.Value.Month.ToString() + "/" + row.ApprovedAt.Value.Day.ToString() + "/" + row.ApprovedAt.Value.Year;
		string meetingLabel = string.Empty;
		// The meeting label comes only from entries already in `ComboFindMeeting`. If the meeting
		// is not listed there, the shorter approval line is used.
		if (row.ApprovedInMeetingId > 0)
		{
			int count = ComboFindMeeting.Items.Count;
			for (int i = 0; i < count; i++)
			{
				if (ComboFindMeeting.Items[i] is FindMeetingChoice findMeetingChoice && findMeetingChoice.MeetingId == row.ApprovedInMeetingId)
				{
					meetingLabel = findMeetingChoice.Label;
					break;
				}
			}
		}
		if (meetingLabel.Length == 0)
		{
			return string.Format(Strings.Get("ClerkClose_ApprovedLine"), approvedOn);
		}
		return string.Format(Strings.Get("ClerkClose_ApprovedWith"), approvedOn, meetingLabel);
	}

	/// <summary>
	/// The list is cleared even when the filter is not ready, so it stays empty until
	/// `SetFilterRange` runs.
	/// </summary>
	private void ReloadDocuments(int selectId)
	{
		ListFiled.Items.Clear();
		if (!_filterReady)
		{
			return;
		}
		int selectedIndex = -1;
		// Both days are clamped to their month, as in `ChosenDay`. `OrderRange` turns them into
		// the start and end used by the query.
		ClerkDocumentCatalog.OrderRange(ChosenDay(CalendarStart, NumericYearStart), ChosenDay(CalendarEnd, NumericYearEnd), out var startDate, out var endDate);
		ClerkDocumentQuery query = new ClerkDocumentQuery
		{
			TypeCode = SelectedKindCode(),
			StartDate = startDate,
			EndDate = endDate,
			MemberId = ((PersonFilter.PersonId > 0) ? PersonFilter.PersonId : 0),
			MeetingId = SelectedFindMeetingId(),
			Keyword = TextKeyword.Text.Trim()
		};
		IReadOnlyList<ClerkDocumentRow> readOnlyList = ClerkDocumentsDatabase.Instance.ListDocuments(query);
		foreach (ClerkDocumentRow item in readOnlyList)
		{
			ListFiled.Items.Add(new FiledChoice(item, ApprovedSuffix(item)));
			if (item.DocumentId == selectId)
			{
				selectedIndex = ListFiled.Items.Count - 1;
			}
		}
		// If the previously selected id is not in the new results, nothing is selected. Email
		// access and parts then follow whatever selection remains.
		if (selectedIndex >= 0)
		{
			ListFiled.SelectedIndex = selectedIndex;
		}
		ApplyEmailAccess();
		ReloadParts();
	}

	/// <summary>
	/// Starts the filter at Jan 1 of the start box's `Minimum` and ends it at Dec 31 of the end
	/// box's `Maximum`, giving the widest span. It does not reload by itself.
	/// </summary>
	private void SetFilterRange()
	{
		int startYear = (int)NumericYearStart.Minimum;
		int endYear = (int)NumericYearEnd.Maximum;
		SetCalendar(CalendarStart, NumericYearStart, ref _syncingStart, new DateTime(startYear, 1, 1));
		SetCalendar(CalendarEnd, NumericYearEnd, ref _syncingEnd, new DateTime(endYear, 12, 31));
		_filterReady = true;
	}

	private ClerkDocumentTypeRow SelectedType()
	{
		return (ComboType.SelectedItem as TypeChoice)?.Row;
	}

	private DateTime ChosenDate()
	{
		return ChosenDay(CalendarDate, NumericYear);
	}

	/// <summary>
	/// Combines the calendar's month and day with the box's year, clamping the day. For example, a
	/// Feb 29 2024 selection with the box at 2025 gives Feb 28 2025.
	/// </summary>
	private static DateTime ChosenDay(MonthCalendar calendar, NumericUpDown yearBox)
	{
		DateTime selectionStart = calendar.SelectionStart;
		int year = (int)yearBox.Value;
		int day = Math.Min(selectionStart.Day, DateTime.DaysInMonth(year, selectionStart.Month));
		return new DateTime(year, selectionStart.Month, day);
	}

	/// <summary>
	/// The `syncing` flag is passed by reference so both handlers of the pair skip while the year
	/// and selection are set.
	/// </summary>
	private static void SetCalendar(MonthCalendar calendar, NumericUpDown yearBox, ref bool syncing, DateTime day)
	{
		syncing = true;
		yearBox.Value = Clamp(day.Year, yearBox);
		calendar.SelectionStart = day;
		calendar.SelectionEnd = day;
		syncing = false;
	}

	/// <summary>
	/// Same clamping as `ChosenDay`, but the result is written back into the calendar while the
	/// pair's flag is raised.
	/// </summary>
	private static void KeepMonthDay(MonthCalendar calendar, NumericUpDown yearBox, ref bool syncing)
	{
		syncing = true;
		DateTime selectionStart = calendar.SelectionStart;
		int year = (int)yearBox.Value;
		int day = Math.Min(selectionStart.Day, DateTime.DaysInMonth(year, selectionStart.Month));
		DateTime dateTime = new DateTime(year, selectionStart.Month, day);
		calendar.SelectionStart = dateTime;
		calendar.SelectionEnd = dateTime;
		syncing = false;
	}

	private string SelectedKindCode()
	{
		if (!(ComboKind.SelectedItem is KindChoice kindChoice))
		{
			return string.Empty;
		}
		return kindChoice.Code;
	}

	private int SelectedDocumentId()
	{
		return (ListFiled.SelectedItem as FiledChoice)?.Row.DocumentId ?? 0;
	}

	/// <summary>
	/// Checks run in order: sign-in, view permission, then a selected row. The first one that fails
	/// sets the status and returns false. `file` is assigned an empty instance so the out value is
	/// set on every path.
	/// </summary>
	private bool TryReadSelected(out ClerkDocumentFile file)
	{
		file = new ClerkDocumentFile();
		if (!SignedIn(out var _))
		{
			ShowStatus("ClerkFind_NeedSignIn");
			return false;
		}
		if (!MayViewDocuments())
		{
			ShowStatus("ClerkFind_ViewDenied");
			return false;
		}
		if (!(ListFiled.SelectedItem is FiledChoice filedChoice))
		{
			ShowStatus("ClerkFile_SelectRow");
			return false;
		}
		// A selected part with a positive attachment id is read as that part; otherwise the
		// document's main file is read.
		int attachmentId = ((ListFiles.SelectedItem is PartChoice partChoice) ? partChoice.Part.AttachmentId : 0);
		bool read = ((attachmentId <= 0) ? ClerkDocumentsDatabase.Instance.TryReadFile(filedChoice.Row.DocumentId, out file, out var detail) : ClerkDocumentsDatabase.Instance.TryReadPart(filedChoice.Row.DocumentId, attachmentId, out file, out detail));
		if (!read)
		{
			// A non-empty database detail is passed through `ShowStatus` in place of the default
			// key.
			ShowStatus((detail.Length == 0) ? "ClerkFind_OpenFailed" : detail);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The button stays disabled without print permission. On the file tab it needs in-memory bytes
	/// or a path plus a printable name. On the find tab it checks the selected row's original file
	/// name. Any other tab leaves it disabled.
	/// </summary>
	private void RefreshPrint()
	{
		bool canPrint = false;
		if (!MayPrintDocuments())
		{
			ButtonPrint.Enabled = false;
			return;
		}
		if (TabsClerk.SelectedTab == TabPageFile)
		{
			string fileName = ((_mainFileName.Length > 0) ? _mainFileName : Path.GetFileName(_filePath));
			bool hasFile = (_mainBytes != null && _mainBytes.Length != 0) || _filePath.Length > 0;
			canPrint = hasFile && ClerkPrint.CanPrint(fileName);
		}
		else if (TabsClerk.SelectedTab == TabPageFind && ListFiled.SelectedItem is FiledChoice filedChoice)
		{
			canPrint = ClerkPrint.CanPrint(filedChoice.Row.OriginalFileName);
		}
		ButtonPrint.Enabled = canPrint;
	}

	private static bool MayPrintDocuments()
	{
		// Allows printing when there is no current user context; otherwise the user needs
		// `EmailPrint` access on the `"ClerkDocuments"` screen.
		return UserContext.Current == null || ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.EmailPrint);
	}

	private void ButtonPrint_Click(object sender, EventArgs e)
	{
		// Permission is checked again at click time; if it fails, `RefreshPrint` only disables the
		// button.
		if (!MayPrintDocuments())
		{
			RefreshPrint();
		}
		else if (TabsClerk.SelectedTab == TabPageFile)
		{
			PrintChosenFile();
		}
		else if (TabsClerk.SelectedTab == TabPageFind)
		{
			PrintSelectedDocument();
		}
	}

	private void PrintChosenFile()
	{
		// On failure the button is refreshed; `TryChosenBytes` may already have set a status.
		if (!TryChosenBytes(out var fileName, out var data))
		{
			RefreshPrint();
			return;
		}
		ClerkDocumentFile clerkDocumentFile = new ClerkDocumentFile
		{
			FileName = fileName,
			Data = data
		};
		PrintFiles(new ClerkDocumentFile[1] { clerkDocumentFile }, out var _);
	}

	private void PrintSelectedDocument()
	{
		FiledChoice filedChoice = ListFiled.SelectedItem as FiledChoice;
		if (filedChoice == null || !ClerkPrint.CanPrint(filedChoice.Row.OriginalFileName))
		{
			RefreshPrint();
			return;
		}
		// The attachment question is asked only when the row has attachments. Cancelling it prints
		// nothing.
		bool includeAttachments = false;
		if (filedChoice.Row.AttachmentCount > 0)
		{
			using FormClerkPrintChoice formClerkPrintChoice = new FormClerkPrintChoice();
			if (OwnedDialog.ShowDialogInFront(this, formClerkPrintChoice) != DialogResult.OK)
			{
				return;
			}
			includeAttachments = formClerkPrintChoice.IncludeAttachments;
		}
		if (!ClerkDocumentsDatabase.Instance.TryReadFile(filedChoice.Row.DocumentId, out var file, out var detail))
		{
			ShowFindStatus((detail.Length == 0) ? "ClerkFind_OpenFailed" : detail);
			return;
		}
		List<ClerkDocumentFile> files = new List<ClerkDocumentFile> { file };
		List<string> skipped = new List<string>();
		if (includeAttachments)
		{
			foreach (ClerkDocumentPart item in ClerkDocumentsDatabase.Instance.ListParts(filedChoice.Row.DocumentId))
			{
				// Parts without a positive attachment id are skipped without being listed.
				if (item.AttachmentId <= 0)
				{
					continue;
				}
				// An attachment that is not printable, cannot be read, or is empty is reported as
				// skipped by name. Nameless ones are dropped silently.
				if (!ClerkPrint.CanPrint(item.FileName) || !ClerkDocumentsDatabase.Instance.TryReadPart(filedChoice.Row.DocumentId, item.AttachmentId, out var part, out var _) || part.Data.Length == 0)
				{
					if (item.FileName.Length > 0)
					{
						skipped.Add(item.FileName);
					}
				}
				else
				{
					files.Add(part);
				}
			}
		}
		// The skipped list is shown only after a successful print. It then also holds any files
		// `PrintFiles` could not queue or send.
		if (PrintFiles(files, out var failed))
		{
			skipped.AddRange(failed);
			if (skipped.Count > 0)
			{
				ShowFindNamed("ClerkPrint_Skipped", string.Join(", ", skipped));
			}
		}
	}

	/// <summary>
	/// The file name comes from the imported name, or else from the path. In-memory bytes take
	/// precedence over reading the path, and an empty read counts as failure.
	/// </summary>
	private bool TryChosenBytes(out string fileName, out byte[] data)
	{
		data = Array.Empty<byte>();
		fileName = ((_mainFileName.Length > 0) ? _mainFileName : Path.GetFileName(_filePath));
		if (!ClerkPrint.CanPrint(fileName))
		{
			return false;
		}
		if (_mainBytes != null && _mainBytes.Length != 0)
		{
			data = _mainBytes;
			return true;
		}
		if (_filePath.Length == 0)
		{
			return false;
		}
		try
		{
			data = File.ReadAllBytes(_filePath);
			return data.Length != 0;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk file could not be read for printing.", ex);
			ShowStatus("ClerkFile_NeedFile");
			return false;
		}
	}

	/// <summary>
	/// Gives each file its own temp folder, asks for one print dialog, then sends the files in
	/// order. A failure before anything has been queued or failed aborts the whole job with a
	/// message. Later failures are collected in `failed`. For example, with [a.pdf, b.xyz, c.pdf]
	/// and b not printable, b is added to `failed` while a and c print.
	/// </summary>
	private bool PrintFiles(IReadOnlyList<ClerkDocumentFile> files, out List<string> failed)
	{
		failed = new List<string>();
		List<(string Path, string Folder, string Name)> queued = new List<(string, string, string)>();
		foreach (ClerkDocumentFile file in files)
		{
			if (!ClerkPrint.CanPrint(file.FileName))
			{
				if (queued.Count == 0 && failed.Count == 0)
				{
					ReportPrint("ClerkPrint_NoApp");
					return false;
				}
				if (file.FileName.Length > 0)
				{
					failed.Add(file.FileName);
				}
				continue;
			}
			string copyPath = WriteTempCopy(file);
			if (copyPath.Length == 0)
			{
				if (queued.Count == 0 && failed.Count == 0)
				{
					ReportPrint("ClerkFind_OpenFailed");
					return false;
				}
				if (file.FileName.Length > 0)
				{
					failed.Add(file.FileName);
				}
			}
			else
			{
				queued.Add((copyPath, Path.GetDirectoryName(copyPath) ?? string.Empty, file.FileName));
			}
		}
		// Nothing queued means every file failed after the first recorded failure, so false is
		// returned with no further message.
		if (queued.Count == 0)
		{
			return false;
		}
		// The dialog is opened with the first queued path. A cancel removes all the copies
		// silently; any other outcome that is not a chosen printer removes them and reports a
		// dialog error.
		ClerkPrint.Choice choice = ClerkPrint.Ask(this, queued[0].Path, out var dialog);
		if (choice == ClerkPrint.Choice.Cancelled)
		{
			foreach (var item in queued)
			{
				TryDeleteFolder(item.Folder);
			}
			return false;
		}
		if (choice != ClerkPrint.Choice.Chosen || dialog == null)
		{
			foreach (var item in queued)
			{
				TryDeleteFolder(item.Folder);
			}
			ReportPrint("ClerkPrint_Dialog");
			return false;
		}
		for (int i = 0; i < queued.Count; i++)
		{
			var (path, folder, name) = queued[i];
			// The flag passed is true only for the first file. Folders of files that were sent
			// stay on disk and are recorded in `_tempFolders`.
			if (ClerkPrint.TrySend(dialog, path, i == 0))
			{
				if (folder.Length > 0)
				{
					_tempFolders.Add(folder);
				}
				continue;
			}
			TryDeleteFolder(folder);
			// If the first send fails, every remaining copy is removed and the job ends with the
			// printer message. Later failures only add the name and move on.
			if (i == 0)
			{
				for (int j = i + 1; j < queued.Count; j++)
				{
					TryDeleteFolder(queued[j].Folder);
				}
				ReportPrintNamed("ClerkPrint_Printer", name);
				return false;
			}
			if (name.Length > 0)
			{
				failed.Add(name);
			}
		}
		return true;
	}

	/// <summary>
	/// Sends the message to the find tab's label when that tab is active, otherwise to the main
	/// status label.
	/// </summary>
	private void ReportPrint(string key)
	{
		if (TabsClerk.SelectedTab == TabPageFind)
		{
			ShowFindStatus(key);
		}
		else
		{
			ShowStatus(key);
		}
	}

	private void ReportPrintNamed(string key, string name)
	{
		if (TabsClerk.SelectedTab == TabPageFind)
		{
			ShowFindNamed(key, name);
		}
		else
		{
			ShowNamed(key, name);
		}
	}

	private void TryStampMinutesQr(int documentId)
	{
		// Runs only when minutes were built and no screen check session is active. The stored
		// minutes fields are bundled into one stamp.
		if (_minutesBuilt && !ScreenCheckSession.IsActive)
		{
			TryStampMinutesQr(documentId, new MinutesStamp
			{
				Church = _minutesChurch,
				Meeting = _minutesMeeting,
				Date = _minutesDate,
				Attendees = _minutesAttendees,
				Author = _minutesAuthor,
				Summary = _minutesSummary,
				Attendance = _minutesAttendance
			});
		}
	}

	/// <summary>
	/// Any exception from stamping is logged and swallowed, so filing is never interrupted by it.
	/// </summary>
	private void TryStampMinutesQr(int documentId, MinutesStamp stamp)
	{
		if (stamp == null || ScreenCheckSession.IsActive)
		{
			return;
		}
		try
		{
			StampMinutesQr(documentId, stamp);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A minutes footer code could not be stored.", ex);
		}
	}

	/// <summary>
	/// Without a member-site URL nothing changes. Otherwise the minutes PDF is rebuilt with that
	/// URL and replaces the document's main file. A build or replace failure is only logged, and
	/// the stored file stays as it was.
	/// </summary>
	private void StampMinutesQr(int documentId, MinutesStamp stamp)
	{
		if (!ClerkDocumentQr.TryMemberSiteUrl(documentId, out var url))
		{
			return;
		}
		byte[] bytes;
		try
		{
			bytes = ClerkMinutesPdf.Build(stamp.Church, stamp.Meeting, stamp.Date, stamp.Attendees, stamp.Summary, url, stamp.Author, stamp.Attendance);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A minutes footer code could not be built.", ex);
			return;
		}
		if (!ClerkDocumentsDatabase.Instance.TryReplaceMainFile(documentId, bytes, out var _))
		{
			SimpleFileLogger.LogError("A minutes footer code could not be stored.", new InvalidOperationException("replace"));
		}
	}

	/// <summary>
	/// Each copy goes into a new GUID-named folder under the shared temp root, so files with the
	/// same name never collide and the folder can be removed whole. An empty safe name becomes
	/// "document". Any exception returns an empty string, which callers treat as failure.
	/// </summary>
	private static string WriteTempCopy(ClerkDocumentFile file)
	{
		try
		{
			string folder = Path.Combine(Path.GetTempPath(), "LorleVelClerk", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string fileName = RestrictedDocumentRules.SafeFileName(file.FileName);
			if (fileName.Length == 0)
			{
				fileName = "document";
			}
			string copyPath = Path.Combine(folder, fileName);
			File.WriteAllBytes(copyPath, file.Data);
			return copyPath;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A temporary clerk copy could not be written.", ex);
			return string.Empty;
		}
	}

	/// <summary>
	/// The preview caption is the title, or the file name when the title is empty. False is
	/// returned only when showing throws.
	/// </summary>
	private bool TryShowImage(ClerkDocumentFile file)
	{
		try
		{
			using FormClerkPreview formClerkPreview = new FormClerkPreview();
			formClerkPreview.ShowBytes(file.Data, (file.Title.Length == 0) ? file.FileName : file.Title);
			OwnedDialog.ShowDialogInFront(this, formClerkPreview);
			return true;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk picture could not be shown.", ex);
			return false;
		}
	}

	/// <summary>
	/// The viewer is modal, so the finally block removes the copy after it closes, whether or not
	/// it threw.
	/// </summary>
	private void ShowPdf(ClerkDocumentFile file)
	{
		string copyPath = WriteTempCopy(file);
		if (copyPath.Length == 0)
		{
			ShowStatus("ClerkFind_OpenFailed");
			return;
		}
		string folder = Path.GetDirectoryName(copyPath) ?? string.Empty;
		try
		{
			using PrineZo.HelpForms.FormPdfViewer formPdfViewer = new PrineZo.HelpForms.FormPdfViewer(copyPath, file.Title);
			OwnedDialog.ShowDialogInFront(this, formPdfViewer);
		}
		finally
		{
			TryDeleteFolder(folder);
		}
	}

	/// <summary>
	/// The file type is checked before anything is written. Declining the prompt deletes the copy.
	/// After a successful launch the folder is not deleted but recorded in `_tempFolders`; a launch
	/// failure deletes it and sets a status.
	/// </summary>
	private void OpenExternal(ClerkDocumentFile file)
	{
		if (!ClerkDocumentCatalog.TryFileType(file.FileName, out var _))
		{
			ShowStatus("ClerkFile_BadType");
			return;
		}
		string copyPath = WriteTempCopy(file);
		if (copyPath.Length == 0)
		{
			ShowStatus("ClerkFind_OpenFailed");
			return;
		}
		string folder = Path.GetDirectoryName(copyPath) ?? string.Empty;
		string message = string.Format(Strings.Get("ClerkFind_ConfirmOpen"), file.FileName);
		if (OwnedDialog.ShowMessage(this, message, Strings.ClerkDoc_ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
		{
			TryDeleteFolder(folder);
			return;
		}
		try
		{
			Process.Start(new ProcessStartInfo(copyPath)
			{
				UseShellExecute = true
			});
			if (folder.Length > 0)
			{
				_tempFolders.Add(folder);
			}
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A clerk file could not be opened.", ex);
			TryDeleteFolder(folder);
			ShowStatus("ClerkFind_OpenFailed");
		}
	}

	/// <summary>
	/// Removes every subfolder under the shared temp root. Failures on single folders are logged by
	/// `TryDeleteFolder`, and failures listing them are logged here.
	/// </summary>
	private static void ClearLeftoverClerkTemps()
	{
		try
		{
			string path = Path.Combine(Path.GetTempPath(), "LorleVelClerk");
			if (!Directory.Exists(path))
			{
				return;
			}
			string[] directories = Directory.GetDirectories(path);
			foreach (string folder in directories)
			{
				TryDeleteFolder(folder);
			}
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("Leftover clerk copies could not be cleared.", ex);
		}
	}

	/// <summary>
	/// An empty path and a missing folder both do nothing. Delete errors are logged, not thrown.
	/// </summary>
	private static void TryDeleteFolder(string folder)
	{
		if (folder.Length == 0)
		{
			return;
		}
		try
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, recursive: true);
			}
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("A temporary clerk folder could not be removed.", ex);
		}
	}

	private void ShowStatus(string key)
	{
		LabelStatus.Text = Strings.Get(key);
	}

	/// <summary>
	/// Formats only when a name is given and the text has a `{0}` placeholder. The second argument
	/// is the cap in whole megabytes, truncated; for example, `_capBytes` of 26214400 gives 25.
	/// </summary>
	private void ShowNamed(string key, string name)
	{
		string text = Strings.Get(key);
		if (name.Length > 0 && text.Contains("{0}", StringComparison.Ordinal))
		{
			int capMegabytes = (int)(_capBytes / 1048576L);
			LabelStatus.Text = string.Format(CultureInfo.CurrentCulture, text, name, capMegabytes.ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			ShowStatus(key);
		}
	}

	/// <summary>
	/// Reads the configured megabytes and stores the clamped result in `_capBytes`, which the named
	/// messages divide by 1048576.
	/// </summary>
	private void LoadCap()
	{
		int megabytes = ClerkDocumentsDatabase.Instance.ReadAttachmentCapMegabytes();
		_capBytes = ClerkDocumentCatalog.ClampTotalCapMegabytes(megabytes);
	}

	private void ShowFindStatus(string key)
	{
		SetFindStatus(Strings.Get(key));
	}

	/// <summary>
	/// Same formatting as `ShowNamed`, but written to the find tab's label.
	/// </summary>
	private void ShowFindNamed(string key, string name)
	{
		string text = Strings.Get(key);
		if (name.Length > 0 && text.Contains("{0}", StringComparison.Ordinal))
		{
			int capMegabytes = (int)(_capBytes / 1048576L);
			SetFindStatus(string.Format(CultureInfo.CurrentCulture, text, name, capMegabytes.ToString(CultureInfo.InvariantCulture)));
		}
		else
		{
			ShowFindStatus(key);
		}
	}

	/// <summary>
	/// The tooltip repeats the text so long messages can be read; an empty text restores the
	/// default tooltip.
	/// </summary>
	private void SetFindStatus(string text)
	{
		LabelFindStatus.Text = text;
		ToolTipClerk.SetToolTip(LabelFindStatus, (text.Length == 0) ? Strings.Get("ClerkAttach_FindStatus_ToolTip") : text);
	}

	/// <summary>
	/// Fills three fixed role entries and selects index 1, the "supporting" role.
	/// </summary>
	private static void FillRoleBox(ComboBox box)
	{
		box.Items.Clear();
		box.Items.Add(new RoleChoice("transcript", Strings.Get("ClerkAttach_RoleTranscript")));
		box.Items.Add(new RoleChoice("supporting", Strings.Get("ClerkAttach_RoleSupporting")));
		box.Items.Add(new RoleChoice("other", Strings.Get("ClerkAttach_RoleOther")));
		box.SelectedIndex = 1;
	}

	/// <summary>
	/// The role is normalized before an ordinal compare. If no entry matches, the current selection
	/// is left as it is.
	/// </summary>
	private static void SelectRole(ComboBox box, string role)
	{
		string b = ClerkDocumentCatalog.NormalizeRole(role);
		int count = box.Items.Count;
		for (int i = 0; i < count; i++)
		{
			if (box.Items[i] is RoleChoice roleChoice && string.Equals(roleChoice.Code, b, StringComparison.Ordinal))
			{
				box.SelectedIndex = i;
				break;
			}
		}
	}
}
