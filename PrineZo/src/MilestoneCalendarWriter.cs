/*
 * Turns a saved milestone into a church calendar event, reserving a room when one is needed and
 * keeping a copy on the public Google calendar when asked. Write works in a fixed order: it
 * reserves or cancels the room, saves the event, then publishes or removes the public copy, and
 * last it stores the three resulting ids on the record and in the database through
 * SetCalendarLinks. A failed reservation stops everything, and a failed event save stops before
 * the public step. A failed public step still counts as saved.
 */
using System;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// The wedding, funeral or baptism becomes a real calendar event. A room is reserved
    /// only when one is chosen on campus.
    /// </summary>
    public static class MilestoneCalendarWriter
    {
        /// <summary>
        /// Saved is false whenever the calendar event was not written, and RoomChecked can be true
        /// alongside it to show that the room step ran. PublicFailed and PublicError report a
        /// public calendar problem on an event that was otherwise saved.
        /// </summary>
        public sealed class Result
        {
            public bool Saved { get; init; }
            public bool Updated { get; init; }
            public bool RoomChecked { get; init; }
            public bool PublishedPublic { get; init; }
            public bool PublicFailed { get; init; }
            public string PublicError { get; init; } = string.Empty;
        }

        public static async System.Threading.Tasks.Task<Result> Write(
            MilestoneRecord milestone, string title, string location, string description)
        {
            // A milestone without a positive Id has no row to link to, so an all-false Result
            // comes back and nothing is touched.
            if (milestone == null || milestone.Id <= 0) return new Result();

            bool room = MilestoneCalendarPlan.NeedsRoomCheck(milestone.OffCampus, milestone.FacilityId);

            int? reservationId = milestone.ReservationId;
            if (room)
            {
                // The reservation is saved before the event, so a room that cannot be reserved
                // stops the save with RoomChecked set and Saved false.
                int savedReservation = SaveReservation(milestone, title, description);
                if (savedReservation <= 0) return new Result { RoomChecked = true };
                reservationId = savedReservation;
            }
            else if (reservationId.HasValue && reservationId.Value > 0)
            {
                // The milestone no longer needs a room but still holds a reservation, for example
                // after it moved off campus. That reservation is marked Cancelled and its id is
                // dropped, so the links written later no longer point at it.
                new ReservationsDatabase().ApplyStatus(
                    reservationId.Value, "Cancelled", UserContext.Current?.UserId, string.Empty);
                reservationId = null;
            }

            // This is read before the save: an event id above zero means the write goes to an
            // event already linked, which the caller sees as Updated.
            bool updated = milestone.CalendarEventId.HasValue && milestone.CalendarEventId.Value > 0;
            // Off campus, the facility and room are sent as null, so the event carries only the
            // location text.
            int eventId = MilestonesDatabase.Instance.SaveChurchEvent(
                milestone.CalendarEventId.GetValueOrDefault(),
                title, description, milestone.StartsAt, milestone.EndsAt,
                milestone.OffCampus ? null : milestone.FacilityId,
                milestone.OffCampus ? null : milestone.RoomId,
                milestone.OfficiantPersonId,
                milestone.Notes, location);
            if (eventId <= 0)
            {
                if (room)
                {
                    // After a failed event save, a reservation that was just saved is still
                    // written to the record and the database, so its id stays linked to the
                    // milestone.
                    milestone.ReservationId = reservationId;
                    MilestonesDatabase.Instance.SetCalendarLinks(milestone.Id,
                        milestone.CalendarEventId, reservationId,
                        milestone.PublicGoogleEventId ?? string.Empty);
                }
                return new Result { RoomChecked = room };
            }

            bool publish = MilestoneCalendarPlan.PublishesToPublicWebsite(milestone.PublishToPublicCalendar);
            string publicId = milestone.PublicGoogleEventId ?? string.Empty;
            bool published = false, publicFailed = false;
            string publicError = string.Empty;

            if (!publish)
            {
                // Publishing is off but a public copy exists, so it is deleted. Its id is kept
                // when deletion fails, so the next Write tries again.
                if (publicId.Length > 0)
                {
                    var (ok, error) = await RemovePublicEvent(publicId);
                    if (ok) publicId = string.Empty;
                    else { publicFailed = true; publicError = error; }
                }
            }
            else
            {
                // The helper updates the held public event or inserts a new one. On failure,
                // publicId keeps its previous value.
                var (ok, id, error) = await PublishPublicEvent(publicId, title, description, location,
                    milestone.StartsAt, milestone.EndsAt);
                if (ok) { publicId = id; published = true; }
                else { publicFailed = true; publicError = error; }
            }

            // The links are written even when the public step failed, so a Google error never
            // loses the saved event or reservation.
            milestone.CalendarEventId = eventId;
            milestone.ReservationId = reservationId;
            milestone.PublicGoogleEventId = publicId;
            MilestonesDatabase.Instance.SetCalendarLinks(milestone.Id, eventId, reservationId, publicId);

            return new Result
            {
                Saved = true,
                Updated = updated,
                RoomChecked = room,
                PublishedPublic = published,
                PublicFailed = publicFailed,
                PublicError = publicError
            };
        }

        private static int SaveReservation(MilestoneRecord milestone, string title, string description)
        {
            // Each reservation is saved as Approved by the current user and reuses the milestone's
            // reservation id, which is zero when it has none. Expected attendance is the number of
            // listed people, so three people give 3, and an empty list gives null.
            var reservation = new ReservationsDatabase.FacilityReservation
            {
                ReservationId = milestone.ReservationId.GetValueOrDefault(),
                Title = title,
                Purpose = title,
                Notes = description ?? string.Empty,
                StartDateTime = milestone.StartsAt,
                EndDateTime = milestone.EndsAt,
                ExpectedAttendance = milestone.People.Count > 0 ? milestone.People.Count : null,
                Status = "Approved",
                RequestedByPersonId = milestone.OfficiantPersonId.GetValueOrDefault(),
                RequestedByUserId = UserContext.Current?.UserId,
                ContactName = milestone.OfficiantName ?? string.Empty,
                ContactEmail = string.Empty,
                ContactPhone = string.Empty,
                RejectionReason = string.Empty,
                ShowOnPublicCalendar = MilestoneCalendarPlan.PublishesToPublicWebsite(milestone.PublishToPublicCalendar),
                PublicGoogleEventId = milestone.PublicGoogleEventId ?? string.Empty,
                ApprovedByUserId = UserContext.Current?.UserId,
                ApprovedAt = DateTime.Now,
                Spaces = new System.Collections.Generic.List<ReservationsDatabase.FacilityReservationSpace>
                {
                    new ReservationsDatabase.FacilityReservationSpace
                    {
                        FacilityId = milestone.FacilityId.GetValueOrDefault(),
                        RoomId = milestone.RoomId,
                        FacilityName = milestone.FacilityName ?? string.Empty,
                        RoomName = milestone.RoomName ?? string.Empty
                    }
                }
            };
            return new ReservationsDatabase().SaveReservation(reservation);
        }

        /// <summary>
        /// Returns success, the public event id to keep, and a message. A missing or unreadable
        /// public calendar id fails and passes the existing id back unchanged.
        /// </summary>
        private static async System.Threading.Tasks.Task<(bool, string, string)> PublishPublicEvent(
            string existingId, string title, string description, string location, DateTime start, DateTime end)
        {
            string calendarId;
            try { calendarId = FormApplicationSettings.Instance.GetPublicCalendarId(); }
            catch (Exception ex) { return (false, existingId, ex.Message); }
            if (string.IsNullOrWhiteSpace(calendarId)) return (false, existingId, "The public calendar id is not set.");

            if (!string.IsNullOrWhiteSpace(existingId))
            {
                var (ok, message, error) = await PrineZoMain.Instance.UpdateGoogleCalendarEvent(
                    calendarId, existingId, title, description, location, start, end, false);
                return ok
                    ? (true, existingId, message ?? string.Empty)
                    : (false, existingId, error ?? string.Empty);
            }
            var (id2, inserted, error2) = await PrineZoMain.Instance.InsertGoogleCalendarEvent(
                calendarId, title, description, location, start, end, false);
            // An insert counts as successful only when Google returned a non-blank event id.
            return string.IsNullOrWhiteSpace(id2)
                ? (false, string.Empty, error2 ?? string.Empty)
                : (true, id2, inserted ?? string.Empty);
        }

        private static async System.Threading.Tasks.Task<(bool, string)> RemovePublicEvent(string eventId)
        {
            string calendarId;
            try { calendarId = FormApplicationSettings.Instance.GetPublicCalendarId(); }
            catch (Exception ex) { return (false, ex.Message); }
            // With no public calendar set there is nothing to delete from, so success is reported
            // and Write clears the stored public id.
            if (string.IsNullOrWhiteSpace(calendarId)) return (true, string.Empty);
            var (ok, error) = await PrineZoMain.Instance.DeleteGoogleCalendarEvent(calendarId, eventId, false);
            return (ok, error ?? string.Empty);
        }
    }
}
