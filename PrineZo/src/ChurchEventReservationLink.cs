using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Keeps a church event's room booking in step with the event. An on-campus event with a
    /// facility gets a reservation (the one it already holds is updated); an off-campus event, or
    /// one with no facility, gives up the booking it held. Room conflicts are checked by the caller.
    /// </summary>
    public static class ChurchEventReservationLink
    {
        public sealed class Result
        {
            /// <summary>The reservation the event now holds, or null when it holds none.</summary>
            public int? ReservationId { get; set; }

            /// <summary>False when a room was asked for but could not be booked.</summary>
            public bool Stored { get; set; }
        }

        public static Result Link(bool offCampus, int? facilityId, int? roomId, string facilityName, string roomName,
            int? heldReservationId, string title, DateTime start, DateTime end)
        {
            if (offCampus || facilityId == null || facilityId.Value <= 0)
            {
                if (heldReservationId.HasValue) Cancel(heldReservationId.Value);
                return new Result { ReservationId = null, Stored = true };
            }

            var db = new ReservationsDatabase();
            ReservationsDatabase.FacilityReservation reservation = heldReservationId.HasValue
                ? db.GetReservation(heldReservationId.Value)
                : new ReservationsDatabase.FacilityReservation();
            // A held booking that is gone, rejected or cancelled is replaced by a new request.
            if (reservation.ReservationId <= 0 || reservation.Status == "Rejected" || reservation.Status == "Cancelled")
            {
                reservation = new ReservationsDatabase.FacilityReservation
                {
                    RequestedByPersonId = FacilityReservationWorkflow.CurrentPersonId,
                    RequestedByUserId = FacilityReservationWorkflow.CurrentUserId,
                };
            }
            reservation.Title = title ?? string.Empty;
            reservation.StartDateTime = start;
            reservation.EndDateTime = end;
            reservation.Spaces = new List<ReservationsDatabase.FacilityReservationSpace>
            {
                new ReservationsDatabase.FacilityReservationSpace
                {
                    ReservationId = reservation.ReservationId,
                    FacilityId = facilityId.Value,
                    RoomId = roomId,
                    FacilityName = facilityName,
                    RoomName = roomName
                }
            };

            int id = db.SaveReservation(reservation);
            if (id <= 0)
                return new Result { ReservationId = heldReservationId, Stored = false };
            // Someone who may approve bookings books the room outright; anyone else leaves a request.
            if (reservation.Status == "Pending" && FacilityReservationWorkflow.CanApprove)
                db.ApplyStatus(id, "Approved", FacilityReservationWorkflow.CurrentUserId, null);
            return new Result { ReservationId = id, Stored = true };
        }

        /// <summary>Cancels the booking a deleted or moved event held.</summary>
        public static void Cancel(int reservationId)
        {
            if (reservationId <= 0) return;
            new ReservationsDatabase().ApplyStatus(reservationId, "Cancelled", FacilityReservationWorkflow.CurrentUserId, null);
        }
    }
}
