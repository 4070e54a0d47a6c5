/*
 * Runs the attendance roll for the meeting in _editingMeetingId and fills the meeting-form combo
 * boxes and calendars. LoadRoll rebuilds the shared state from the database: _rollPeople,
 * _signInSides, _rollScans, _waiting and _rollApproved. A sign-in sheet must be printed first,
 * because scanning and phone capture read pages against the stored _signInSides. Each edit to the
 * roll saves the whole list with ReplaceRollEntries, then calls ShowRollList, which re-sorts the
 * list, redraws it, writes the summary and calls ApplyRollLock to set the buttons. Approval files
 * a PDF with the scans attached and locks the roll until it is reopened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

public partial class FormClerkDocuments
{
    #region roll

    /// <summary>Show the chosen date in the until calendar and its year box.</summary>
    private void SetUntilDate(System.DateTime day)
    {
        // The flag is raised only while both controls are being set and is lowered right after, so
        // anything reading _syncingUntil in between sees an update made from code.
        _syncingUntil = true;
        // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the year first passes
        // through Clamp with this box.
        NumericMeetingUntilYear.Value = Clamp(day.Year, NumericMeetingUntilYear);
        // Start and end get the same date, which makes a single-day selection.
        CalendarMeetingUntil.SelectionStart = day.Date;
        CalendarMeetingUntil.SelectionEnd = day.Date;
        _syncingUntil = false;
    }

    /// <summary>Put a calendar on the year the until box names, same month and day.</summary>
    private static void KeepYear(MonthCalendar calendar, int year)
    {
        System.DateTime selected = calendar.SelectionStart;
        // The day is capped at the target month's length. For example, 29 Feb 2024 moved to 2025
        // gives DaysInMonth(2025, 2) = 28, so the result is 28 Feb 2025 instead of an invalid
        // date.
        int day = System.Math.Min(selected.Day, System.DateTime.DaysInMonth(year, selected.Month));
        System.DateTime same = new System.DateTime(year, selected.Month, day);
        calendar.SelectionStart = same;
        calendar.SelectionEnd = same;
    }

    /// <summary>Select the kind already in the list, else the first one.</summary>
    private void SelectKind(int typeId)
    {
        for (int index = 0; index < ComboMeetingKind.Items.Count; index++)
        {
            if (ComboMeetingKind.Items[index] is MeetingKindChoice kind && kind.TypeId == typeId)
            {
                ComboMeetingKind.SelectedIndex = index;
                return;
            }
        }
        // When typeId is not in the list, an existing selection is kept; the first item is chosen
        // only when nothing is selected and the list is not empty.
        if (ComboMeetingKind.Items.Count > 0 && ComboMeetingKind.SelectedIndex < 0)
        {
            ComboMeetingKind.SelectedIndex = 0;
        }
    }

    /// <summary>Select the meeting's kind, adding it when it was retired, so its file can be opened.</summary>
    private void EnsureKind(ClerkMeetingRow row)
    {
        for (int index = 0; index < ComboMeetingKind.Items.Count; index++)
        {
            if (ComboMeetingKind.Items[index] is MeetingKindChoice kind && kind.TypeId == row.KindTypeId)
            {
                ComboMeetingKind.SelectedIndex = index;
                return;
            }
        }
        // A kind missing from the list is appended from the row's own id, code and label, then
        // selected. A later call for the same id finds it in the loop, so it is not added twice.
        ComboMeetingKind.Items.Add(new MeetingKindChoice(row.KindTypeId, row.KindCode, row.KindLabel));
        ComboMeetingKind.SelectedIndex = ComboMeetingKind.Items.Count - 1;
    }

    private void SelectQuorum(int mode)
    {
        // If no item has this mode, the current selection stays as it was.
        for (int index = 0; index < ComboMeetingQuorum.Items.Count; index++)
        {
            if (ComboMeetingQuorum.Items[index] is QuorumChoice choice && choice.Mode == mode)
            {
                ComboMeetingQuorum.SelectedIndex = index;
                return;
            }
        }
    }

    private void SelectStatus(int status)
    {
        for (int index = 0; index < ComboMeetingStatus.Items.Count; index++)
        {
            if (ComboMeetingStatus.Items[index] is MeetingStatusChoice choice && choice.Status == status)
            {
                ComboMeetingStatus.SelectedIndex = index;
                return;
            }
        }
    }

    private int SelectedQuorumMode()
    {
        // Returns 0 when nothing is selected or the item is not a QuorumChoice.
        return ComboMeetingQuorum.SelectedItem is QuorumChoice choice ? choice.Mode : 0;
    }

    private int SelectedStatus()
    {
        // Returns 0 when nothing is selected, which StatusWords shows as planned.
        return ComboMeetingStatus.SelectedItem is MeetingStatusChoice choice ? choice.Status : 0;
    }

    private static string FileLabel(ClerkMeetingRow row)
    {
        // An empty title falls back to the kind label. Title must not be null, because Length is
        // read.
        string subject = row.Title.Length > 0 ? row.Title : row.KindLabel;
        return subject + ", " + ClerkMeetingRules.Day(row.MeetingDate);
    }

    private static string MeetingLine(ClerkMeetingRow row)
    {
        // Parts are joined with " · ". Empty title and empty place are left out instead of leaving
        // a gap.
        string line = row.Title.Length > 0 ? row.Title + " · " + row.KindLabel : row.KindLabel;
        line += " · " + ClerkMeetingRules.Day(row.MeetingDate);
        // The start TimeSpan is added to today's date only so it can be formatted with "h:mm tt".
        // For example, 19:30 gives "7:30 PM" under an English culture.
        if (row.StartTime.HasValue) line += " " + System.DateTime.Today.Add(row.StartTime.Value).ToString("h:mm tt");
        if (row.Place.Length > 0) line += " · " + row.Place;
        line += " · " + StatusWords(row.Status);
        // The quorum part appears only for status 2, which StatusWords calls closed, and only when
        // a present count was stored. Missing voting or needed counts print as 0, and a null
        // QuorumMet adds no met/missed word.
        if (row.Status == 2 && row.PresentCount.HasValue)
        {
            string quorum = string.Format(Strings.Get("ClerkMeet_ClosedBit"),
                row.PresentCount.Value, row.VotingPresentCount ?? 0, row.QuorumNeededStored ?? 0);
            if (row.QuorumMet == true) quorum += ", " + Strings.Get("ClerkMeet_Met");
            else if (row.QuorumMet == false) quorum += ", " + Strings.Get("ClerkMeet_Missed");
            line += " · " + quorum;
        }
        return line;
    }

    private static string StatusWords(int status)
    {
        // Every value other than 1, 2 or 3, including 0, reads as planned.
        if (status == 1) return Strings.Get("ClerkMeet_StatusHeld");
        if (status == 2) return Strings.Get("ClerkMeet_StatusClosed");
        if (status == 3) return Strings.Get("ClerkMeet_StatusCancelled");
        return Strings.Get("ClerkMeet_StatusPlanned");
    }

    /// <summary>
    /// Each call attaches the two handlers again, so it belongs in one-time form setup.
    /// </summary>
    private void PrepareRollEditor()
    {
        PersonRoll.NamesOnly = true;
        PersonRoll.ShowPreferred = false;
        PersonRoll.StartPeopleLookup(null, true);
        ListRoll.SelectedIndexChanged += (_, _) => ShowSelectedLine();
        ComboRollPage.SelectedIndexChanged += (_, _) => ShowPagePreview();
    }

    private void LoadRoll()
    {
        // All roll state from the previous meeting is cleared first, so switching meetings or
        // opening an unsaved one leaves nothing behind.
        _rollPeople.Clear();
        _rollScans.Clear();
        _waiting.Clear();
        _checksums.Clear();
        _unreadNames.Clear();
        _notice = string.Empty;
        _signInSides.Clear();
        _rollApproved = false;
        ListRoll.Items.Clear();
        LabelRollOcr.Text = string.Empty;
        PictureRollLine.Image = null;
        ComboRollSide.Items.Clear();
        ComboRollPage.Items.Clear();
        // An unsaved meeting has no id, so there is nothing to load; ApplyRollLock then disables
        // the editing buttons because _editingMeetingId is not positive.
        if (_editingMeetingId <= 0)
        {
            LabelRollSummary.Text = string.Empty;
            ApplyRollLock();
            return;
        }

        // The approval flag is read before ShowRollList runs, so the lock it applies reflects the
        // stored state.
        _rollApproved = ClerkDocumentsDatabase.Instance.IsRollApproved(_editingMeetingId);
        foreach (ClerkRollScan scan in ClerkDocumentsDatabase.Instance.ListRollScans(_editingMeetingId))
        {
            RememberScan(scan);
        }
        _signInSides.AddRange(ClerkDocumentsDatabase.Instance.LoadAllSignIn(_editingMeetingId));
        FillSideChoices();
        FillWaitingPages();
        foreach (ClerkRollEntry entry in ClerkDocumentsDatabase.Instance.ListRollEntries(_editingMeetingId))
        {
            // A stored entry counts as a write-in when it was a visitor or has no person id.
            _rollPeople.Add(new RollPerson
            {
                PersonId = entry.PersonId,
                Name = entry.Name,
                Present = entry.Present,
                Voting = entry.Voting,
                WriteIn = entry.Visitor || entry.PersonId <= 0,
                NeedsLook = entry.NeedsLook,
                ClerkChosen = entry.Reviewed
            });
        }
        ShowRollList();
    }

    private void ButtonRollPrint_Click(object sender, System.EventArgs e)
    {
        PrintSignInSheet();
    }

    private void PrintSignInSheet()
    {
        if (!RequireSavedMeeting())
        {
            return;
        }
        System.DateTime when = CalendarMeetingDate.SelectionStart.Date;
        // Members for the calendar's meeting date are laid out on sides. The same 8 is passed to
        // Place and SaveSignInLayout.
        List<SignInPerson> members = ClerkDocumentsDatabase.Instance.ListSignInMembers(when, null);
        List<SignInSide> sides = ClerkRollRules.Place(members, _editingMeetingId, 8);
        // A stored layout identical to the new one is reused. A new one is saved only when
        // FindIdenticalSignIn returns 0 or less.
        int layout = ClerkDocumentsDatabase.Instance.FindIdenticalSignIn(_editingMeetingId, sides);
        bool created = false;
        if (layout <= 0)
        {
            if (!ClerkDocumentsDatabase.Instance.SaveSignInLayout(_editingMeetingId, sides, 8,
                    out layout))
            {
                LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
                return;
            }
            created = true;
        }
        // The sides are stamped with the layout id and meeting id before the PDF is built from
        // them.
        ClerkRollRules.Stamp(sides, layout, _editingMeetingId);
        System.Globalization.CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
        byte[] pdf = ClerkSignInPdf.Build(ChurchName(), MeetingTitle(), MeetingWhen(when),
            TextMeetingPlace.Text.Trim(), sides, culture);
        // When printing does not succeed, a layout created by this call is deleted so no unused
        // layout stays on file. A reused layout is left alone.
        if (!PrintBytes(pdf, "signin.pdf", true))
        {
            if (created)
            {
                ClerkDocumentsDatabase.Instance.DeleteSignInLayout(_editingMeetingId, layout);
            }
            return;
        }
        _signInSides.Clear();
        // The sides are reloaded from the database after printing, so the side list includes every
        // stored layout for the meeting.
        _signInSides.AddRange(ClerkDocumentsDatabase.Instance.LoadAllSignIn(_editingMeetingId));
        FillSideChoices();
        // Prep step 3 is marked done only after a successful print.
        ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 3, true);
        ReloadPrepChecks();
        LabelRollSummary.Text = Strings.Get("ClerkRoll_Printed");
    }

    private void ButtonRollScan_Click(object sender, System.EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayChangeRoll())
        {
            return;
        }
        if (_signInSides.Count == 0)
        {
            // Sides are loaded only when none are in memory. A roll can only be read against a
            // printed layout, so the second check stops here if there still are none.
            _signInSides.AddRange(ClerkDocumentsDatabase.Instance.LoadAllSignIn(_editingMeetingId));
            FillSideChoices();
        }
        if (_signInSides.Count == 0)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_PrintFirst");
            return;
        }

        // _pageSource is set to 1 here and to 0 in AcceptPhoneJpeg before any page is read.
        _pageSource = 1;
        OpenFileDialog dialog = new()
        {
            Filter = Strings.Get("ClerkRoll_ScanFilter"),
            CheckFileExists = true,
            Multiselect = true,
            Title = Strings.Get("ClerkRoll_ButtonScan_Text")
        };
        using (dialog)
        {
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK || dialog.FileNames.Length == 0)
            {
                return;
            }
            List<PageRead> reads = new();
            foreach (string path in dialog.FileNames)
            {
                // Every chosen file is read in order into one list, so all pages are matched to
                // sides in a single ReadSides pass.
                ReadScanFile(path, reads);
            }
            // The result of Merge replaces the in-memory list, and the whole list is written back
            // at once.
            List<RollPerson> merged = ClerkRollRules.Merge(_rollPeople,
                ClerkRollRules.ReadSides(_signInSides, reads, _editingMeetingId));
            _rollPeople.Clear();
            _rollPeople.AddRange(merged);
            bool saved = ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
            // The waiting pages and the list are refreshed even when saving failed, so the screen
            // shows the in-memory roll. The failure text is set after ShowRollList, because
            // ShowRollList overwrites the summary label.
            FillWaitingPages();
            ShowRollList();
            if (!saved)
            {
                LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
            }
        }
    }

    private void ButtonRollPhone_Click(object sender, System.EventArgs e)
    {
        // In screenshot-sample mode the button does nothing.
        if (_screenshotSample)
        {
            return;
        }
        if (!RequireSavedMeeting() || !MayChangeRoll())
        {
            return;
        }
        if (_signInSides.Count == 0)
        {
            _signInSides.AddRange(ClerkDocumentsDatabase.Instance.LoadAllSignIn(_editingMeetingId));
            FillSideChoices();
        }
        if (_signInSides.Count == 0)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_PrintFirst");
            return;
        }

        // The phone button needs a configured capture website and a reachability check that looks
        // online. Both are checked again here because the button state can be stale.
        bool reachable = ClerkRollCaptureToken.CanScan(true, ClerkRollCaptureWebsite.Configured(),
            InternetReachability.LooksOnline());
        if (!reachable)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_PhoneOffline");
            return;
        }
        CurrentUser user = UserContext.Current;
        using FormClerkRollPhone dialog = new();
        // AcceptPhoneJpeg is handed over as the callback for each photo the dialog receives. A
        // missing user is passed as id 0.
        dialog.Begin(_editingMeetingId, user?.UserId ?? 0, new ClerkRollCaptureWebsite(), AcceptPhoneJpeg);
        OwnedDialog.ShowDialogInFront(this, dialog);
        // The list is redrawn after the dialog closes, because photos may have changed the roll
        // while it was open.
        ShowRollList();
    }

    /// <summary>Read one JPEG a phone sent, storing it as it is when it cannot be read.</summary>
    private bool AcceptPhoneJpeg(byte[] jpeg)
    {
        _pageSource = 0;
        if (jpeg == null || jpeg.Length == 0)
        {
            return false;
        }
        // Photos over 32 MiB (33,554,432 bytes) are refused before decoding.
        if (jpeg.Length > 32 * 1024 * 1024)
        {
            LabelRollSummary.Text = Strings.Get("ClerkFile_PacketTooBig");
            return false;
        }
        try
        {
            using MemoryStream stream = new(jpeg);
            using Bitmap bitmap = new(stream);
            // The counter gives each decoded photo its own name, phone-1.png, phone-2.png and so
            // on.
            _phoneCount++;
            List<PageRead> reads = new();
            bool read = ReadBitmap(bitmap, "phone-" + _phoneCount.ToString(CultureInfo.InvariantCulture) + ".png", reads);
            // The roll is merged and saved only when the page was read and produced reads. A
            // database failure returns false even though the photo was read.
            if (read && reads.Count > 0)
            {
                List<RollPerson> merged = ClerkRollRules.Merge(_rollPeople,
                    ClerkRollRules.ReadSides(_signInSides, reads, _editingMeetingId));
                _rollPeople.Clear();
                _rollPeople.AddRange(merged);
                if (!ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople))
                {
                    LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
                    return false;
                }
            }
            FillWaitingPages();
            ShowRollList();
            // The result of ReadBitmap is returned, so the caller learns whether the page was
            // understood even when no reads came from it.
            return read;
        }
        catch (System.Exception ex)
        {
            // Any exception in the try block, including a photo that Bitmap cannot decode, ends
            // here. The raw JPEG is then kept with StoreScan under a .jpg name, and that call's
            // result is returned.
            SimpleFileLogger.LogError("A phone photo of the sign-in sheet could not be read.", ex);
            _phoneCount++;
            string name = "phone-" + _phoneCount.ToString(CultureInfo.InvariantCulture) + ".jpg";
            return StoreScan(jpeg, name, 3);
        }
    }

    private void ButtonRollAdd_Click(object sender, System.EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayChangeRoll())
        {
            return;
        }
        string name = ClerkRollRules.DisplayName(PersonRoll.LastName, PersonRoll.FirstName, PersonRoll.PreferredName);
        if (name.Length == 0)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_NeedName");
            return;
        }
        // Voting status is taken from the sign-in members for the meeting date. A write-in, or a
        // person not among the members, is added as non-voting.
        bool voting = false;
        if (PersonRoll.PersonId > 0)
        {
            System.DateTime when = CalendarMeetingDate.SelectionStart.Date;
            foreach (SignInPerson member in ClerkDocumentsDatabase.Instance.ListSignInMembers(when, null))
            {
                if (member.PersonId == PersonRoll.PersonId)
                {
                    voting = member.Voting;
                    break;
                }
            }
        }

        // A known person is matched by id. A write-in is matched by name against other write-ins
        // only, ignoring case and the stored name's surrounding spaces, so re-adding " Ann Lee" as
        // "ann lee" updates the existing row.
        RollPerson? existing = PersonRoll.PersonId > 0
            ? _rollPeople.Find(person => person.PersonId == PersonRoll.PersonId)
            : _rollPeople.Find(person => person.PersonId <= 0
                && string.Equals(person.Name.Trim(), name, System.StringComparison.OrdinalIgnoreCase));
        if (existing == null)
        {
            _rollPeople.Add(new RollPerson
            {
                PersonId = PersonRoll.PersonId,
                Name = name,
                Present = true,
                Voting = voting,
                WriteIn = PersonRoll.PersonId <= 0,
                ClerkChosen = true
            });
        }
        else
        {
            // Re-adding an existing person marks them present, clears the review flag and records
            // that the clerk chose this entry.
            existing.Name = name;
            existing.Present = true;
            existing.Voting = voting;
            existing.NeedsLook = false;
            existing.WriteIn = PersonRoll.PersonId <= 0;
            existing.ClerkChosen = true;
        }
        bool saved = ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
        PersonRoll.ClearPerson();
        ShowRollList();
        if (!saved)
        {
            LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
        }
    }

    private void ButtonRollPresent_Click(object sender, System.EventArgs e)
    {
        SetSelectedPresent(true);
    }

    private void ButtonRollAbsent_Click(object sender, System.EventArgs e)
    {
        SetSelectedPresent(false);
    }

    private void ButtonRollApprove_Click(object sender, System.EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayFileDocuments() || _rollApproved)
        {
            return;
        }
        // Voting changes are flagged first, so anyone flagged makes the NeedsLook check below
        // refuse approval.
        FlagVotingChanges();
        if (!ClerkRollRules.MayApproveRoll(_waiting.Count))
        {
            ShowRollList();
            LabelRollSummary.Text = Strings.Get("ClerkRoll_PagesWaiting");
            return;
        }
        if (_rollPeople.Exists(person => person.NeedsLook))
        {
            ShowRollList();
            LabelRollSummary.Text = Strings.Get("ClerkRoll_StillNeedsLook");
            return;
        }

        System.DateTime when = CalendarMeetingDate.SelectionStart.Date;
        // An unknown voting-member count is passed to Totals as 0.
        int votingMembers = _votingMembers ?? 0;
        RollTotals totals = ClerkRollRules.Totals(_rollPeople, SelectedQuorumMode(),
            (int)NumericMeetingQuorum.Value, votingMembers);
        System.Globalization.CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
        byte[] roll = ClerkRollPdf.Build(ChurchName(), MeetingTitle(), MeetingWhen(when), totals, _rollPeople,
            _rollScans, culture);
        List<ClerkAttachmentSave> attachments = new();
        // Each scan is attached as scan-1.png, scan-2.png and so on, with a zero-based SortOrder
        // that keeps the scan order.
        for (int index = 0; index < _rollScans.Count; index++)
        {
            attachments.Add(new ClerkAttachmentSave
            {
                OriginalFileName = "scan-" + (index + 1).ToString(CultureInfo.InvariantCulture) + ".png",
                FileData = _rollScans[index],
                Role = "scan",
                SortOrder = index
            });
        }
        ClerkDocumentSave save = new()
        {
            TypeCode = "attendance_roll",
            Title = MeetingTitle() + " " + ClerkMeetingRules.Day(when),
            DocumentDate = when,
            MeetingName = MeetingTitle(),
            MeetingId = _editingMeetingId,
            MeetingTypeCode = ComboMeetingKind.SelectedItem is MeetingKindChoice chosen ? chosen.Code : string.Empty,
            OriginalFileName = "roll.pdf",
            FileData = roll,
            Attachments = attachments
        };
        // When filing fails, the message key it returns is shown, or ClerkMeet_SaveFailed when the
        // key is empty.
        if (!ClerkDocumentsDatabase.Instance.FileApprovedRoll(_editingMeetingId, save, totals, votingMembers,
                out string message, out int documentId))
        {
            LabelRollSummary.Text = Strings.Get(message.Length == 0 ? "ClerkMeet_SaveFailed" : message);
            return;
        }
        // The audit entry is written only after the roll was filed and a document id came back.
        ClerkDocumentsDatabase.Instance.WriteRollAudit(documentId, "roll", save.Title);
        _rollApproved = true;
        ShowRollList();
        LabelRollSummary.Text = Strings.Get("ClerkRoll_Approved");
    }

    private void ButtonRollReopen_Click(object sender, System.EventArgs e)
    {
        if (!RequireSavedMeeting())
        {
            return;
        }
        if (!MayReopenRoll())
        {
            return;
        }
        // The local lock is lifted only when the database reopen succeeds.
        if (!ClerkDocumentsDatabase.Instance.ReopenRoll(_editingMeetingId))
        {
            LabelRollSummary.Text = Strings.Get("ClerkMeet_SaveFailed");
            return;
        }
        _rollApproved = false;
        ShowRollList();
        LabelRollSummary.Text = Strings.Get("ClerkRoll_Reopened");
    }

    private void SetSelectedPresent(bool present)
    {
        if (!MayChangeRoll() || ListRoll.SelectedItem is not RollListItem item)
        {
            return;
        }
        // The list item holds the same RollPerson object that is in _rollPeople, so changing it
        // here is what the following save writes.
        item.Person.Present = present;
        item.Person.NeedsLook = false;
        item.Person.ClerkChosen = true;
        bool saved = ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
        ShowRollList();
        if (!saved)
        {
            LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
        }
    }

    private bool MayChangeRoll()
    {
        if (!MayFileDocuments())
        {
            LabelRollSummary.Text = Strings.Get("ClerkFile_FileDenied");
            return false;
        }
        // Both the local approved flag and ClerkRollRules.MayChange must allow the change. Each
        // refusal leaves its reason in the summary label.
        if (_rollApproved || !ClerkRollRules.MayChange(_rollApproved))
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_Locked");
            return false;
        }
        return true;
    }

    /// <summary>Flag anyone whose voting status changed after they signed in, so the clerk looks again.</summary>
    private void FlagVotingChanges()
    {
        System.DateTime when = CalendarMeetingDate.SelectionStart.Date;
        Dictionary<int, bool> voting = new();
        foreach (SignInPerson member in ClerkDocumentsDatabase.Instance.ListSignInMembers(when, null))
        {
            // Duplicate person ids keep the last member's voting value.
            voting[member.PersonId] = member.Voting;
        }
        bool flagged = false;
        foreach (RollPerson person in _rollPeople)
        {
            if (person.PersonId > 0)
            {
                // A person no longer among the sign-in members counts as non-voting. Write-ins,
                // with id 0 or less, are never checked.
                bool current = voting.TryGetValue(person.PersonId, out bool value) && value;
                if (ClerkRollRules.VotingChanged(person.Voting, current))
                {
                    person.Voting = current;
                    person.NeedsLook = true;
                    flagged = true;
                }
            }
        }
        // The roll is saved only when something was flagged. The save result is not checked here.
        if (flagged)
        {
            ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
        }
    }

    private void ShowRollList()
    {
        _rollPeople.Sort((left, right) =>
        {
            // Comparing right to left sorts NeedsLook entries first, because true.CompareTo(false)
            // is 1. Ties are sorted by name, ignoring case.
            int order = right.NeedsLook.CompareTo(left.NeedsLook);
            if (order != 0)
            {
                return order;
            }
            return string.Compare(left.Name, right.Name, System.StringComparison.OrdinalIgnoreCase);
        });
        ListRoll.Items.Clear();
        foreach (RollPerson person in _rollPeople)
        {
            ListRoll.Items.Add(new RollListItem(person));
        }

        int votingMembers = _votingMembers ?? 0;
        RollTotals totals = ClerkRollRules.Totals(_rollPeople, SelectedQuorumMode(), (int)NumericMeetingQuorum.Value,
            votingMembers);
        LabelRollSummary.Text = string.Format(Strings.Get("ClerkRoll_Summary"), _rollScans.Count, totals.Present,
            totals.VotingPresent, totals.Needed,
            Strings.Get(totals.Met ? "ClerkRoll_Met" : "ClerkRoll_NotMet"));
        // The summary line is replaced by, in this order: the waiting-pages warning, a one-time
        // notice that is cleared once shown, then the unread-names list. Totals show only when
        // none of these apply.
        if (_waiting.Count > 0)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_PagesWaiting");
        }
        else if (_notice.Length > 0)
        {
            LabelRollSummary.Text = _notice;
            _notice = string.Empty;
        }
        else if (_unreadNames.Count > 0)
        {
            LabelRollSummary.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ClerkRoll_Unread"),
                ClerkRollRules.JoinNames(_unreadNames));
        }
        ApplyRollLock();
    }

    /// <summary>Ask once, in the background, whether the church internet is up.</summary>
    private void NotePhoneOnline()
    {
        // _phoneProbe is 1 while a check is running. Only the caller that changes it from 0 to 1
        // starts a check; the others return at once.
        if (System.Threading.Interlocked.CompareExchange(ref _phoneProbe, 1, 0) != 0)
        {
            return;
        }
        Task.Run(() =>
        {
            bool online = false;
            try { online = InternetReachability.LooksOnline(); } catch (System.Exception) { online = false; }
            try
            {
                // When the form is gone, the flag is freed here, because no UI callback will run
                // to free it.
                if (IsDisposed || !IsHandleCreated)
                {
                    System.Threading.Interlocked.Exchange(ref _phoneProbe, 0);
                    return;
                }
                // Done with the lookup, so free it for the next one however this comes out.
                BeginInvoke(new System.Action(() =>
                {
                    System.Threading.Interlocked.Exchange(ref _phoneProbe, 0);
                    // ApplyRollLock runs only when the online state changed. ApplyRollLock starts
                    // another check, so this repeated checking stops once a result matches the
                    // previous one.
                    if (IsDisposed || online == _phoneOnline)
                    {
                        return;
                    }
                    _phoneOnline = online;
                    ApplyRollLock();
                }));
            }
            catch (System.Exception)
            {
                // If BeginInvoke throws, for example because the handle was destroyed after the
                // check above, the flag is still freed so later checks can run.
                System.Threading.Interlocked.Exchange(ref _phoneProbe, 0);
            }
        });
    }

    private void ApplyRollLock()
    {
        bool clerk = MayFileDocuments();
        // Editing needs clerk rights, an unapproved roll and a saved meeting.
        bool editable = clerk && !_rollApproved && _editingMeetingId > 0;
        ButtonRollScan.Enabled = editable;
        bool configured = ClerkRollCaptureWebsite.Configured();
        // The phone button uses the last background result, and the call below starts a fresh
        // check for next time.
        bool online = configured && _phoneOnline;
        ButtonRollPhone.Enabled = editable && online;
        ToolTipClerk.SetToolTip(ButtonRollPhone,
            Strings.Get(online ? "ClerkRoll_ButtonPhone_ToolTip" : "ClerkRoll_ButtonPhoneOffline_ToolTip"));
        if (configured)
        {
            NotePhoneOnline();
        }
        ButtonRollAdd.Enabled = editable;
        ButtonRollPresent.Enabled = editable;
        ButtonRollAbsent.Enabled = editable;
        ButtonRollApprove.Enabled = editable;
        ButtonRollUseName.Enabled = editable;
        // Side, skip and page controls work on waiting pages, so they stay disabled when there are
        // none.
        ButtonRollSide.Enabled = editable && _waiting.Count > 0;
        ButtonRollSkip.Enabled = editable && _waiting.Count > 0;
        ComboRollSide.Enabled = editable;
        ComboRollPage.Enabled = editable && _waiting.Count > 0;
        // Printing does not depend on approval; it needs only clerk rights and a saved meeting.
        ButtonRollPrint.Enabled = clerk && _editingMeetingId > 0;
        // Reopen is shown and enabled only for an approved roll that this user may reopen.
        ButtonRollReopen.Visible = _rollApproved && MayReopenRoll();
        ButtonRollReopen.Enabled = ButtonRollReopen.Visible;
    }

    private void ButtonRollUseName_Click(object sender, System.EventArgs e)
    {
        if (!MayChangeRoll() || ListRoll.SelectedItem is not RollListItem item)
        {
            return;
        }
        string display = ClerkRollRules.DisplayName(PersonRoll.LastName, PersonRoll.FirstName, PersonRoll.PreferredName);
        if (display.Length == 0)
        {
            LabelRollSummary.Text = Strings.Get("ClerkRoll_NeedName");
            return;
        }
        bool voting = false;
        if (PersonRoll.PersonId > 0)
        {
            System.DateTime when = CalendarMeetingDate.SelectionStart.Date;
            foreach (SignInPerson member in ClerkDocumentsDatabase.Instance.ListSignInMembers(when, null))
            {
                if (member.PersonId == PersonRoll.PersonId)
                {
                    voting = member.Voting;
                    break;
                }
            }
        }
        // A write-in pick, with id 0 or less, never merges. A known person merges only with a
        // different row that already has their id.
        RollPerson? matched = PersonRoll.PersonId > 0
            ? _rollPeople.Find(person => !ReferenceEquals(person, item.Person) && person.PersonId == PersonRoll.PersonId)
            : null;
        if (matched != null)
        {
            // When merging, the rows are combined: the existing row stays present if either row
            // was present, and the selected row is removed. The existing row's name and voting are
            // kept.
            matched.Present = matched.Present || item.Person.Present;
            matched.NeedsLook = false;
            matched.ClerkChosen = true;
            _rollPeople.Remove(item.Person);
        }
        else
        {
            // Otherwise the selected row takes the chosen person's id, name and voting, and its
            // duplicate and review flags are cleared.
            item.Person.PersonId = PersonRoll.PersonId;
            item.Person.Name = display;
            item.Person.Voting = voting;
            item.Person.WriteIn = PersonRoll.PersonId <= 0;
            item.Person.NeedsLook = false;
            item.Person.PossibleDuplicate = false;
            item.Person.ClerkChosen = true;
        }
        bool saved = ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
        PersonRoll.ClearPerson();
        ShowRollList();
        if (!saved)
        {
            LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
        }
    }
    #endregion
}
