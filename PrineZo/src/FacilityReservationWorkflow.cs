/*
 * Moves facility reservations between Pending, Approved, Rejected and Cancelled, saving each
 * change through ReservationsDatabase, writing audit entries, emailing through
 * FacilityReservationMail, and mirroring approved bookings onto a facilities Google Calendar and,
 * when ShowOnPublicCalendar is set, onto the public church calendar. SaveAsync is the central
 * path: it blocks overlaps with approved bookings, asks for confirmation on pending overlaps,
 * picks the new status and which stored Google ids to carry over, saves the row, then does the
 * calendar and email work. Most calendar failures after the save are reported in the returned
 * message rather than undone. The exception is an approved booking whose time or rooms changed: if
 * its old event cannot be deleted, the original row is written back. User-facing messages are
 * built by joining short sentences, with a sign-in hint added when a Google error mentions
 * "Desktop app".
 */
using System.Text;

namespace PrineZo;

/// <summary>Status changes, saving, and calendar sync for facility reservations.</summary>
public static class FacilityReservationWorkflow
{
    /// <summary>
    /// Gates approveNow in SaveAsync, and decides whether editing an approved reservation also
    /// pushes the new details to its calendar events.
    /// </summary>
    public static bool CanApprove => PrineZo.Security.UserContext.CanUpdate("FacilityApprove");
    public static bool CanManage => PrineZo.Security.UserContext.CanUpdate("FacilityManage");
    /// <summary>
    /// Null when nobody is signed in; recorded as the approver and as the actor on every audit
    /// entry written here.
    /// </summary>
    public static int? CurrentUserId => PrineZo.Security.UserContext.Current?.UserId;

    /// <summary>The logged-in person's id, or 0 when nobody is signed in.</summary>
    public static int CurrentPersonId => PrineZo.Security.UserContext.Current?.PersonId ?? 0;

    /// <summary>
    /// Builds a one-line summary: abbreviated day name, month and day, start time, an en dash and
    /// only the end clock time, then the title, the status in brackets and the booked spaces. A
    /// reservation that spans days still shows only the end time, not the end date.
    /// </summary>
    public static string ListLine(ReservationsDatabase.FacilityReservation reservation)
    {
        // The property pattern covers both a null and an empty Spaces list, and either one gives
        // an empty string.
        string spaces = reservation.Spaces is { Count: > 0 } ? string.Join(", ", reservation.Spaces.Select(space => space.ToString())) : string.Empty;
        return reservation.StartDateTime.ToString("ddd MMM d, h:mm tt") + "–" +
            reservation.EndDateTime.ToString("h:mm tt") + "  " + reservation.Title + "  [" +
            reservation.Status + "]  " + spaces;
    }

    /// <summary>
    /// Writes one line per conflict: the facility alone when RoomName is blank, otherwise "Facility
    /// / Room", then the title, the status in parentheses, the start in the culture's short general
    /// format and the end as a short time. TrimEnd drops the last newline, so empty input gives an
    /// empty string.
    /// </summary>
    public static string FormatConflicts(IEnumerable<ReservationsDatabase.ReservationConflict> conflicts)
    {
        StringBuilder text = new();
        foreach (ReservationsDatabase.ReservationConflict conflict in conflicts)
        {
            string where = string.IsNullOrWhiteSpace(conflict.RoomName)
                ? conflict.FacilityName : conflict.FacilityName + " / " + conflict.RoomName;
            text.AppendLine(where + ": " + conflict.Title + " (" + conflict.Status + ") " +
                conflict.StartDateTime.ToString("g") + "–" + conflict.EndDateTime.ToString("t"));
        }

        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// NeedsPendingConfirmation means nothing was saved; the caller is expected to ask the user and
    /// call SaveAsync again with acceptPendingOverlaps set to true.
    /// </summary>
    public enum SaveResult { Saved, Failed, NeedsPendingConfirmation }

    /// <summary>True when the time window or the booked rooms differ from the saved reservation.</summary>
    public static bool TimeOrSpacesChanged(ReservationsDatabase.FacilityReservation original,
        ReservationsDatabase.FacilityReservation edited)
    {
        // A reservation that has never been saved has no stored version to differ from, so it
        // counts as unchanged.
        if (original.ReservationId <= 0)
        {
            return false;
        }

        if (original.StartDateTime != edited.StartDateTime || original.EndDateTime != edited.EndDateTime)
        {
            return true;
        }

        // Comparing sorted keys makes the check ignore list order. For example, spaces (facility
        // 2, room 5) and (facility 1, no room) give "1:|2:5" whichever order they were added in.
        return SpaceKey(original) != SpaceKey(edited);
    }

    /// <summary>
    /// Saves a reservation and keeps Google Calendar in sync. Any change to the time or the
    /// booked rooms returns the reservation to Pending for approval again, and the facilities
    /// calendar event is removed until it is approved once more.
    /// </summary>
    public static async Task<(SaveResult Result, string Message)> SaveAsync(
        ReservationsDatabase.FacilityReservation reservation,
        ReservationsDatabase.FacilityReservation original, bool approveNow, bool acceptPendingOverlaps)
    {
        // The permission check comes before any database or Google work, so a refused approval
        // leaves everything untouched.
        if (approveNow && !CanApprove)
        {
            return (SaveResult.Failed, "You do not have permission to approve facility reservations.");
        }

        ReservationsDatabase db = new();
        // Conflicts are split by their status text. Rows with any other status, such as Rejected
        // or Cancelled, pass both checks below.
        List<ReservationsDatabase.ReservationConflict> conflicts = db.FindConflicts(
            reservation.StartDateTime, reservation.EndDateTime, reservation.Spaces,
            reservation.ReservationId);
        List<ReservationsDatabase.ReservationConflict> approvedConflicts =
            conflicts.Where(conflict => conflict.Status == "Approved").ToList();
        // An overlap with an approved booking is a hard stop, even when approveNow or
        // acceptPendingOverlaps is set.
        if (approvedConflicts.Count > 0)
        {
            return (SaveResult.Failed,
                "That time is already booked:\n\n" + FormatConflicts(approvedConflicts));
        }

        List<ReservationsDatabase.ReservationConflict> pendingConflicts =
            conflicts.Where(conflict => conflict.Status == "Pending").ToList();
        // Pending overlaps only need confirmation, and this return happens before anything is
        // saved.
        if (pendingConflicts.Count > 0 && !acceptPendingOverlaps)
        {
            return (SaveResult.NeedsPendingConfirmation,
                "Another request is already pending for this time:\n\n" +
                FormatConflicts(pendingConflicts) + "\n\nSave this request anyway?");
        }

        // True only for a plain save of an approved reservation whose window or rooms moved. It
        // sends the code after the save down the re-pending path, which removes the old facilities
        // event.
        bool approvedTimeOrSpacesChanged = !approveNow && original.Status == "Approved" && TimeOrSpacesChanged(original, reservation);

        // Four cases set the status and the stored Google ids before saving: approve now, approved
        // with a changed time or rooms, never approved, and approved with only details edited.
        if (approveNow)
        {
            reservation.Status = "Approved";
            reservation.ApprovedByUserId = CurrentUserId;
            reservation.ApprovedAt = DateTime.Now;
            reservation.RejectionReason = null;
            reservation.CancelledAt = null;
            // Approving with publishing on builds a fresh facilities event, so the stored ids are
            // dropped here. The old event is still deleted below, using the ids on original. With
            // publishing off, Google is not touched, so the stored ids are kept.
            reservation.GoogleCalendarId = reservation.ShowOnPublicCalendar ? null : original.GoogleCalendarId;
            reservation.GoogleEventId = reservation.ShowOnPublicCalendar ? null : original.GoogleEventId;
            reservation.GoogleEventLink = reservation.ShowOnPublicCalendar ? null : original.GoogleEventLink;
            // The public calendar copy is separate, so it survives here and is updated below.
            reservation.PublicGoogleEventId = original.PublicGoogleEventId;
            reservation.PublicGoogleEventLink = original.PublicGoogleEventLink;
        }
        else if (approvedTimeOrSpacesChanged)
        {
            // Goes back to Pending, but the old Google ids are kept for now because the facilities
            // event still exists and is deleted after the save. The ids are cleared only once that
            // delete succeeds.
            reservation.Status = "Pending";
            reservation.ApprovedByUserId = null;
            reservation.ApprovedAt = null;
            reservation.RejectionReason = null;
            reservation.CancelledAt = null;
            reservation.GoogleCalendarId = original.GoogleCalendarId;
            reservation.GoogleEventId = original.GoogleEventId;
            reservation.GoogleEventLink = original.GoogleEventLink;
            reservation.PublicGoogleEventId = original.PublicGoogleEventId;
            reservation.PublicGoogleEventLink = original.PublicGoogleEventLink;
        }
        else if (original.Status != "Approved")
        {
            // Covers new, pending, rejected and cancelled originals, so saving any of them submits
            // it as Pending again. Only the facilities ids are cleared here; the public event
            // fields keep whatever the edited reservation holds.
            reservation.Status = "Pending";
            reservation.ApprovedByUserId = null;
            reservation.ApprovedAt = null;
            reservation.RejectionReason = null;
            reservation.CancelledAt = null;
            reservation.GoogleCalendarId = null;
            reservation.GoogleEventId = null;
            reservation.GoogleEventLink = null;
        }
        else
        {
            // Editing an approved reservation's details keeps it approved.
            reservation.Status = "Approved";
            // Carrying the ids over lets SyncApprovedCalendars update the existing events in
            // place. The approver fields are not set in this branch, so they keep whatever the
            // edited reservation holds.
            reservation.GoogleCalendarId = original.GoogleCalendarId;
            reservation.GoogleEventId = original.GoogleEventId;
            reservation.GoogleEventLink = original.GoogleEventLink;
            reservation.PublicGoogleEventId = original.PublicGoogleEventId;
            reservation.PublicGoogleEventLink = original.PublicGoogleEventLink;
        }

        // A result of zero or below means the save failed. Google has not been touched yet, so
        // nothing needs undoing.
        int reservationId = db.SaveReservation(reservation);
        if (reservationId <= 0)
        {
            return (SaveResult.Failed, "The reservation was not saved.");
        }

        // A new reservation gets its id here, so the audit entries and the "Reservation #" line in
        // the event text use the real number.
        reservation.ReservationId = reservationId;
        int? actorUserId = CurrentUserId;

        // Time or rooms changed: return to Pending and pull it off the facilities calendar.
        if (approvedTimeOrSpacesChanged)
        {
            (bool removed, string removeError) = await RemoveCalendarEvent(original);
            if (!removed)
            {
                // The saved row already says Pending, so the original row is saved back when the old
                // facilities event is still on the calendar. That keeps the database and the
                // calendar agreeing that the booking stands.
                db.SaveReservation(original);
                return (SaveResult.Failed,
                    WithSignInHint("The Google Calendar event could not be removed, so the changes were not saved and the reservation stays approved.", removeError));
            }

            // Both the database link and the in-memory ids are cleared once the delete succeeds. A
            // failed public-calendar removal afterwards is not undone; it is added to the message
            // as a note.
            db.ClearCalendarLink(reservationId);
            reservation.GoogleCalendarId = null;
            reservation.GoogleEventId = null;
            reservation.GoogleEventLink = null;
            (string publicRemoved, string publicError) = await RemoveStoredPublicEvent(db, reservation);
            db.AddAudit(reservationId, "Updated", actorUserId, "Time or room changed. Returned to Pending.");
            FacilityReservationMail.NoticeResult notice =
                await FacilityReservationMail.NotifyApproversAsync(reservation, true, false);
            // Accepted is checked first, then Queued; anything else means the approvers were not
            // told, and the user is asked to contact the office.
            string resubmitted = notice.Accepted
                ? "The time or room changed, so this reservation is pending approval again. It was removed from the facilities calendar."
                : notice.Queued
                    ? "The time or room changed, so this reservation is pending approval again. It was removed from the facilities calendar. " + Strings.Offline_EmailQueued
                    : "The time or room changed, so this reservation was saved as pending and removed from the facilities calendar, but staff could NOT be notified by email. Please contact the church office.";
            return (SaveResult.Saved, WithSignInHint(CombineMessage(resubmitted, publicRemoved), publicError));
        }

        // The status was already saved as Approved. What follows replaces the calendar events,
        // writes the audit entry and emails the requester.
        if (approveNow)
        {
            // When this is off the reservation is approved, but Google Calendar is not changed.
            bool publishToCalendar = reservation.ShowOnPublicCalendar;

            // Re-approving clears the old event first. That avoids a second copy being
            // added if the reservation is approved again without being changed.
            if (publishToCalendar)
            {
                (bool removed, string removeError) = await RemoveCalendarEvent(original);
                if (!removed)
                {
                    // A sign-in failure is logged and reported with a localized message instead of
                    // the generic sign-in hint.
                    if (IsGoogleSignInError(removeError))
                    {
                        SimpleFileLogger.LogWarning(
                            "Facility reservation " + reservationId + " could not be approved because Google "
                            + "sign-in did not finish while removing its previous calendar event. " + removeError);
                        return (SaveResult.Failed, Strings.Get("Facility_ApproveNoGoogleSignInRemove"));
                    }

                    return (SaveResult.Failed,
                        WithSignInHint("The previous Google Calendar event could not be removed. Approve it again after that event is gone.", removeError));
                }
            }

            // A reservation that is created and approved in one step is audited as "Created"
            // rather than "Approved".
            db.AddAudit(reservationId, original.ReservationId <= 0 ? "Created" : "Approved", actorUserId, "Approved.");
            // The default public result means "nothing to do, succeeded", so when publishing is
            // off the later checks see no public error.
            string calendarError = null;
            (ReservationsDatabase.FacilityReservation Reservation, string PublicMessage, bool PublicOk, string PublicError) publicCalendar =
                (reservation, "", true, null);
            if (publishToCalendar)
            {
                // PublishToCalendar reports its failures as returned text, and the catch only
                // handles exceptions thrown by either step. The public step still runs even when
                // the facilities insert gave no event id.
                try
                {
                    (reservation, calendarError) = await PublishToCalendar(db, reservation);
                    publicCalendar = await ApplyPublicCalendar(db, reservation, true);
                    // Reassigning picks up the public event id and link that ApplyPublicCalendar
                    // set.
                    reservation = publicCalendar.Reservation;
                }
                catch (Exception ex)
                {
                    // The reservation is already saved as approved; don't throw away the save
                    // over a Google hiccup. The error is shown and left in the log for support.
                    SimpleFileLogger.LogWarning(
                        "Facility reservation " + reservationId + " (" + reservation.Title
                        + ") was approved, but the Google Calendar step failed.", ex);
                    calendarError = ex.Message;
                    publicCalendar = (reservation, "", false, ex.Message);
                }
            }
            else
            {
                db.AddAudit(reservationId, "CalendarSkipped", actorUserId,
                    "Show on public calendar is off. Google Calendar was not changed.");
            }

            bool signInFailed = IsGoogleSignInError(calendarError) || IsGoogleSignInError(publicCalendar.PublicError);
            if (!string.IsNullOrWhiteSpace(calendarError) || !string.IsNullOrWhiteSpace(publicCalendar.PublicError))
            {
                SimpleFileLogger.LogWarning(
                    "Facility reservation " + reservationId + " (" + reservation.Title +
                    ") was approved, but it was not fully added to Google Calendar." +
                    (signInFailed ? " Google sign-in did not finish." : string.Empty) +
                    " Facilities calendar: " + (calendarError ?? "ok") +
                    ". Public calendar: " + (publicCalendar.PublicError ?? "ok") + ".");
            }

            FacilityReservationMail.NoticeResult notice =
                await FacilityReservationMail.NotifyApprovedAsync(reservation);
            // Checked in order: publishing off, then sign-in failure, then whether a facilities
            // event id now exists. For example, with publishing on, no sign-in error and no event
            // id returned, the note reads " It was not added to Google Calendar."
            string calendarNote = !publishToCalendar
                ? " " + Strings.Get("Facility_ApproveCalendarOff")
                : signInFailed
                ? " " + Strings.Get("Facility_ApproveNoGoogleSignIn")
                : string.IsNullOrWhiteSpace(reservation.GoogleEventId)
                    ? " It was not added to Google Calendar."
                    : " It was added to the facilities calendar.";
            string emailNote = notice.Accepted ? "" : notice.Queued
                ? " " + Strings.Offline_EmailQueued
                : " The email to the requester could not be sent.";
            // The short wording is used only when the email went out or was queued and both
            // calendar steps succeeded. Otherwise the longer wording is followed by the notes that
            // explain what went wrong.
            string approvalMessage =
                (notice.Accepted || notice.Queued) && publicCalendar.PublicOk && string.IsNullOrWhiteSpace(calendarError)
                ? "Reservation approved."
                : "The reservation was approved.";
            // On a sign-in failure the localized calendar note already explains the problem, so
            // the public message and the sign-in hint are left out.
            if (signInFailed)
            {
                return (SaveResult.Saved,
                    approvalMessage + calendarNote + emailNote);
            }

            return (SaveResult.Saved,
                WithSignInHint(approvalMessage + calendarNote + publicCalendar.PublicMessage + emailNote,
                calendarError, publicCalendar.PublicError));
        }

        // Reached when an approved reservation is saved with the same time and rooms, so only its
        // details changed and the approval stands.
        if (original.Status == "Approved")
        {
            // Staff who can approve also push the changed details to the calendar events.
            db.AddAudit(reservationId, "Updated", actorUserId, "Details updated. Approval kept.");
            // Users who cannot approve still save their edits, but the calendar events keep their
            // old text.
            if (!CanApprove)
            {
                return (SaveResult.Saved, "Reservation updated.");
            }

            (string repairNote, string repairError) = await SyncApprovedCalendars(db, reservation);
            // A non-empty repairNote means a calendar step failed or the public calendar changed,
            // so the longer wording carries that note.
            return string.IsNullOrWhiteSpace(repairNote)
                ? (SaveResult.Saved, WithSignInHint("Reservation updated.", repairError))
                : (SaveResult.Saved, WithSignInHint("The reservation was updated. " + repairNote, repairError));
        }

        // Reached for reservations that end up Pending without having been approved, whether new
        // or already pending.
        bool isNew = original.ReservationId <= 0;
        db.AddAudit(reservationId, isNew ? "Created" : "Updated", actorUserId,
            isNew ? "Request submitted." : "Pending request updated.");

        // The person's own request is already saved, so the result is reported to them
        // honestly whether or not their email went out.
        FacilityReservationMail.NoticeResult submitted =
            await FacilityReservationMail.NotifyApproversAsync(reservation, false, !isNew);
        // Queued is checked before Accepted, so a queued email always gets the offline wording.
        if (submitted.Queued)
        {
            return (SaveResult.Saved,
                "Your request was saved and is waiting for approval. " + Strings.Offline_EmailQueued);
        }

        if (!submitted.Accepted)
        {
            return (SaveResult.Saved,
                "Your request was saved and is waiting for approval, but staff could NOT be notified by email. Please contact the church office.");
        }

        return (SaveResult.Saved, isNew
            ? "Reservation submitted for approval. It will be added to the calendar after a staff member approves it."
            : "Reservation updated. It is still waiting for approval.");
    }

    /// <summary>
    /// Applies the status in the database first. If that fails it returns an empty message and
    /// sends no email. No Google Calendar call is made on this path.
    /// </summary>
    public static async Task<(bool Ok, string Message)> RejectAsync(
        ReservationsDatabase.FacilityReservation reservation, string reason)
    {
        ReservationsDatabase db = new();
        if (!db.ApplyStatus(reservation.ReservationId, "Rejected", CurrentUserId, reason))
        {
            return (false, "");
        }

        reservation.Status = "Rejected";
        reservation.RejectionReason = reason;
        db.AddAudit(reservation.ReservationId, "Rejected", CurrentUserId, reason);
        FacilityReservationMail.NoticeResult notice =
            await FacilityReservationMail.NotifyRejectedAsync(reservation, reason);
        string message = notice.Accepted
            ? "Reservation rejected. The requester was emailed."
            : notice.Queued
                ? "The reservation was rejected. " + Strings.Offline_EmailQueued
                : "The reservation was rejected, but the email to the requester could not be sent.";
        return (true, message);
    }

    /// <summary>
    /// The facilities event is deleted before any database change, so a failed delete leaves the
    /// reservation exactly as it was. Only after that are the link cleared, the status set, the
    /// public event removed and the emails sent.
    /// </summary>
    public static async Task<(bool Ok, string Message)> CancelAsync(
        ReservationsDatabase.FacilityReservation reservation)
    {
        (bool removed, string removeError) = await RemoveCalendarEvent(reservation);
        if (!removed)
        {
            return (false,
                WithSignInHint("The reservation was not cancelled because its facilities calendar event could not be removed.", removeError));
        }
        ReservationsDatabase db = new();
        db.ClearCalendarLink(reservation.ReservationId);

        if (!db.ApplyStatus(reservation.ReservationId, "Cancelled", CurrentUserId, null))
        {
            return (false, "");
        }

        reservation.Status = "Cancelled";
        reservation.GoogleCalendarId = null;
        reservation.GoogleEventId = null;
        reservation.GoogleEventLink = null;
        db.AddAudit(reservation.ReservationId, "Cancelled", CurrentUserId, "Cancelled.");
        (string publicRemoved, string publicError) = await RemoveStoredPublicEvent(db, reservation);
        FacilityReservationMail.NoticeResult notice =
            await FacilityReservationMail.NotifyCancelledAsync(reservation);
        string message = notice.Accepted
            ? "Reservation cancelled."
            : notice.Queued
                ? "The reservation was cancelled. " + Strings.Offline_EmailQueued
                : "The reservation was cancelled, but the email to the requester or approvers could not be sent.";
        return (true, WithSignInHint(CombineMessage(message, publicRemoved), publicError));
    }

    /// <summary>
    /// Adds an approved reservation's event, with its contact information, to the shared
    /// facilities calendar.
    /// </summary>
    private static async Task<(ReservationsDatabase.FacilityReservation Reservation, string Error)> PublishToCalendar(
        ReservationsDatabase db, ReservationsDatabase.FacilityReservation reservation)
    {
        // Always inserts a new event and never looks for an existing one, so callers delete any
        // old facilities event first. On failure the reservation comes back unchanged along with
        // the error text.
        string calendarId = FormApplicationSettings.Instance.GetFacilitiesCalendarId();
        (string location, string details) = EventText(reservation);
        (string eventId, string eventLink, string calendarError) =
            await PrineZoMain.Instance.InsertGoogleCalendarEvent(
                calendarId, reservation.Title, details, location,
                reservation.StartDateTime, reservation.EndDateTime, false);

        if (string.IsNullOrWhiteSpace(eventId))
        {
            db.AddAudit(reservation.ReservationId, "CalendarSyncFailed", CurrentUserId,
                "Google Calendar insert failed. " + calendarError);
            return (reservation, calendarError);
        }

        db.SetCalendarLink(reservation.ReservationId, calendarId, eventId, eventLink);
        reservation.GoogleCalendarId = calendarId;
        reservation.GoogleEventId = eventId;
        reservation.GoogleEventLink = eventLink;
        db.AddAudit(reservation.ReservationId, "CalendarSynced", CurrentUserId, eventLink);
        return (reservation, null);
    }

    /// <summary>
    /// Updates the existing facilities event in place when an id is stored. When none is stored, no
    /// new event is inserted. It then runs the public calendar step in update mode, which may
    /// update, insert or remove the public event depending on ShowOnPublicCalendar.
    /// </summary>
    private static async Task<(string Note, string Error)> SyncApprovedCalendars(
        ReservationsDatabase db, ReservationsDatabase.FacilityReservation reservation)
    {
        StringBuilder notes = new();
        string error = null;
        if (!string.IsNullOrWhiteSpace(reservation.GoogleEventId))
        {
            // A blank stored calendar id falls back to the facilities calendar from settings.
            string calendarId = string.IsNullOrWhiteSpace(reservation.GoogleCalendarId)
                ? FormApplicationSettings.Instance.GetFacilitiesCalendarId()
                : reservation.GoogleCalendarId;
            (string location, string details) = EventText(reservation);
            (bool ok, string eventLink, string updateError) =
                await PrineZoMain.Instance.UpdateGoogleCalendarEvent(
                    calendarId, reservation.GoogleEventId, reservation.Title, details, location,
                    reservation.StartDateTime, reservation.EndDateTime, false);
            if (!ok)
            {
                db.AddAudit(reservation.ReservationId, "CalendarSyncFailed", CurrentUserId,
                    "Facilities calendar update failed. " + updateError);
                notes.Append("The facilities calendar event could not be updated. ");
                error = updateError;
            }
            else if (!string.IsNullOrWhiteSpace(eventLink))
            {
                reservation.GoogleEventLink = eventLink;
                db.SetCalendarLink(reservation.ReservationId, calendarId, reservation.GoogleEventId, eventLink);
            }
        }

        (ReservationsDatabase.FacilityReservation _, string publicMessage, _, string publicError) =
            await ApplyPublicCalendar(db, reservation, false);
        if (!string.IsNullOrWhiteSpace(publicMessage))
        {
            notes.Append(publicMessage.Trim());
        }

        // A public error mentioning "Desktop app" takes precedence so the sign-in hint is shown.
        // Otherwise the facilities error is kept, and the public error is used only when there was
        // none.
        if (!string.IsNullOrWhiteSpace(publicError) && publicError.Contains("Desktop app"))
        {
            error = publicError;
        }
        else if (string.IsNullOrWhiteSpace(error))
        {
            error = publicError;
        }

        return (notes.ToString().Trim(), error);
    }

    /// <summary>
    /// Adds, updates, or removes the reservation's event on the main public church
    /// calendar. When <paramref name="replaceExisting"/> is true the old church-calendar
    /// event is deleted first and a fresh one is created (approval path); when false the
    /// existing event is updated in place (details synced for an already-approved reservation).
    /// </summary>
    private static async Task<(ReservationsDatabase.FacilityReservation Reservation, string Message, bool Ok, string Error)>
        ApplyPublicCalendar(ReservationsDatabase db, ReservationsDatabase.FacilityReservation reservation,
            bool replaceExisting)
    {
        // Messages returned here start with a space so callers can append them directly. When the
        // public flag is off, any stored public event is removed, and a reservation without one is
        // a no-op success.
        if (!reservation.ShowOnPublicCalendar)
        {
            if (string.IsNullOrWhiteSpace(reservation.PublicGoogleEventId))
            {
                return (reservation, "", true, null);
            }

            (string removed, string error) = await RemoveStoredPublicEvent(db, reservation);
            // An empty note from RemoveStoredPublicEvent means the delete succeeded.
            return string.IsNullOrWhiteSpace(removed)
                ? (reservation, " It was removed from the public church calendar.", true, null)
                : (reservation, " " + removed, false, error);
        }

        (string publicLocation, string publicDetails) = EventText(reservation);

        // Update-in-place path, used when syncing the details of an already approved reservation.
        if (!string.IsNullOrWhiteSpace(reservation.PublicGoogleEventId) && !replaceExisting)
        {
            (bool ok, string link, string error) = await PrineZoMain.Instance.UpdateGoogleCalendarEvent(
                FormApplicationSettings.Instance.GetPublicCalendarId(), reservation.PublicGoogleEventId,
                reservation.Title, publicDetails, publicLocation,
                reservation.StartDateTime, reservation.EndDateTime, false);
            if (!ok)
            {
                db.AddAudit(reservation.ReservationId, "CalendarSyncFailed", CurrentUserId,
                    "Public calendar update failed. " + error);
                return (reservation, " The public church calendar event could not be updated.", false, error);
            }
            if (!string.IsNullOrWhiteSpace(link))
            {
                reservation.PublicGoogleEventLink = link;
                db.SetPublicCalendarLink(reservation.ReservationId, reservation.PublicGoogleEventId, link);
            }

            db.AddAudit(reservation.ReservationId, "CalendarSynced", CurrentUserId,
                "Public calendar. " + reservation.PublicGoogleEventLink);
            return (reservation, " The public church calendar was updated.", true, null);
        }

        // Replace path: the old public event is deleted first, and if that fails nothing is
        // inserted, so the calendar never holds two copies.
        if (!string.IsNullOrWhiteSpace(reservation.PublicGoogleEventId))
        {
            (string removed, string error) = await RemoveStoredPublicEvent(db, reservation);
            if (!string.IsNullOrWhiteSpace(removed))
            {
                return (reservation, " " + removed, false, error);
            }

            reservation.PublicGoogleEventId = null;
            reservation.PublicGoogleEventLink = null;
        }

        // Reached either with no stored public event or after the old one was deleted, so the
        // insert always creates the only copy.
        string publicCalendarId = FormApplicationSettings.Instance.GetPublicCalendarId();
        (string publicId, string publicLink, string publicError) =
            await PrineZoMain.Instance.InsertGoogleCalendarEvent(
                publicCalendarId, reservation.Title, publicDetails, publicLocation,
                reservation.StartDateTime, reservation.EndDateTime, false);
        if (string.IsNullOrWhiteSpace(publicId))
        {
            // The facilities-calendar event and the approval are already saved, so a
            // failure here is reported rather than rolled back.
            db.AddAudit(reservation.ReservationId, "CalendarSyncFailed", CurrentUserId,
                "Public calendar insert failed. " + publicError);
            return (reservation, " It could not be added to the public church calendar.", false, publicError);
        }

        db.SetPublicCalendarLink(reservation.ReservationId, publicId, publicLink);
        reservation.PublicGoogleEventId = publicId;
        reservation.PublicGoogleEventLink = publicLink;
        db.AddAudit(reservation.ReservationId, "CalendarSynced", CurrentUserId, "Public calendar. " + publicLink);
        return (reservation, " It was added to the public church calendar.", true, null);
    }

    /// <summary>
    /// Returns an empty note both when there was nothing to delete and when the delete succeeded; a
    /// non-empty note means failure. Only the database link is cleared; clearing the in-memory
    /// fields is left to the caller.
    /// </summary>
    private static async Task<(string Note, string Error)> RemoveStoredPublicEvent(
        ReservationsDatabase db, ReservationsDatabase.FacilityReservation reservation)
    {
        if (string.IsNullOrWhiteSpace(reservation.PublicGoogleEventId))
        {
            return ("", null);
        }

        (bool removed, string error) = await PrineZoMain.Instance.DeleteGoogleCalendarEvent(
            FormApplicationSettings.Instance.GetPublicCalendarId(), reservation.PublicGoogleEventId, false);
        if (!removed)
        {
            db.AddAudit(reservation.ReservationId, "CalendarSyncFailed", CurrentUserId,
                "Public calendar delete failed. " + error);
            return ("The public church calendar event could not be removed.", error);
        }

        db.ClearPublicCalendarLink(reservation.ReservationId);
        return ("", null);
    }

    /// <summary>
    /// Adds the sign-in hint once, if any error contains "Desktop app" (case-sensitive), and skips
    /// it when the message already contains that text. For example, "Reservation updated." plus an
    /// error mentioning "Desktop app" becomes "Reservation updated." followed by the hint sentence.
    /// </summary>
    private static string WithSignInHint(string message, params string[] errors)
    {
        if (message.Contains("Desktop app") || errors == null)
        {
            return message;
        }

        foreach (string error in errors)
        {
            if (!string.IsNullOrWhiteSpace(error) && error.Contains("Desktop app"))
            {
                return message.TrimEnd() + " Google sign-in did not finish. The OAuth client must be a Google \"Desktop app\" client.";
            }
        }

        return message;
    }

    /// <summary>
    /// "Google sign-in did not finish" is matched ignoring case, while "Desktop app" must match
    /// exactly, the same way WithSignInHint matches it.
    /// </summary>
    private static bool IsGoogleSignInError(string error)
    {
        return !string.IsNullOrWhiteSpace(error)
            && (error.Contains("Google sign-in did not finish", StringComparison.OrdinalIgnoreCase)
                || error.Contains("Desktop app", StringComparison.Ordinal));
    }

    /// <summary>
    /// Blank extra text leaves the message unchanged; otherwise the two parts are joined with
    /// exactly one space.
    /// </summary>
    private static string CombineMessage(string message, string extra)
    {
        return string.IsNullOrWhiteSpace(extra)
            ? message
            : message.TrimEnd() + " " + extra.Trim();
    }

    /// <summary>
    /// The Google Calendar event text for a reservation: the booked rooms as the location,
    /// and the purpose, contact details and reservation number as the description.
    /// </summary>
    private static (string Location, string Details) EventText(ReservationsDatabase.FacilityReservation reservation)
    {
        // Location is the comma-joined spaces, or empty when Spaces is null. The details list the
        // purpose, the labelled contact name, the email and phone unlabelled, and last the
        // reservation number, skipping any blank fields. The final Trim removes the trailing
        // newline.
        string location = reservation.Spaces == null ? "" : string.Join(", ", reservation.Spaces.Select(space => space.ToString()));
        StringBuilder details = new();
        if (!string.IsNullOrWhiteSpace(reservation.Purpose))
        {
            details.AppendLine(reservation.Purpose);
        }

        if (!string.IsNullOrWhiteSpace(reservation.ContactName))
        {
            details.AppendLine("Contact: " + reservation.ContactName);
        }

        if (!string.IsNullOrWhiteSpace(reservation.ContactEmail))
        {
            details.AppendLine(reservation.ContactEmail);
        }

        if (!string.IsNullOrWhiteSpace(reservation.ContactPhone))
        {
            details.AppendLine(reservation.ContactPhone);
        }

        details.AppendLine("Reservation #" + reservation.ReservationId);
        return (location, details.ToString().Trim());
    }

    /// <summary>
    /// A reservation without a facilities event id counts as already removed. The database is not
    /// touched here, so callers clear the stored link after a successful delete.
    /// </summary>
    private static async Task<(bool Ok, string Error)> RemoveCalendarEvent(
        ReservationsDatabase.FacilityReservation reservation)
    {
        if (string.IsNullOrWhiteSpace(reservation.GoogleEventId))
        {
            return (true, null);
        }

        string calendarId = string.IsNullOrWhiteSpace(reservation.GoogleCalendarId)
            ? FormApplicationSettings.Instance.GetFacilitiesCalendarId()
            : reservation.GoogleCalendarId;
        var (ok, error) = await PrineZoMain.Instance.DeleteGoogleCalendarEvent(
            calendarId, reservation.GoogleEventId, false);
        return ok ? (true, null) : (false, error);
    }

    /// <summary>
    /// Rooms are sorted with a null RoomId as 0, but the key prints a null room as nothing, giving
    /// "1:". A null list and an empty list both give "", so they compare as equal.
    /// </summary>
    private static string SpaceKey(ReservationsDatabase.FacilityReservation reservation)
    {
        if (reservation.Spaces == null)
        {
            return "";
        }

        return string.Join("|", reservation.Spaces.OrderBy(space => space.FacilityId)
            .ThenBy(space => space.RoomId ?? 0)
            .Select(space => space.FacilityId.ToString() + ":" + space.RoomId));
    }
}
