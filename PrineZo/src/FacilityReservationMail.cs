/*
 * Builds and sends the plain-text emails a facility reservation produces: to approvers when a
 * request waits, to the requester when it is approved or rejected, and to both on cancellation.
 * Every path that sends ends in SendAsync, which writes one body layout and passes it to
 * BrevoEmail.Instance.SendChurchNotificationAsync. Each send yields a NoticeResult in which
 * Accepted and Queued are never both true. A missing recipient gives the default result, with both
 * false and nothing sent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// The plain-language email a facility reservation sets off, sent as a church notification
/// to the approvers and the requester.
/// </summary>
public static class FacilityReservationMail
{
    /// <summary>A new request is waiting for a decision, or one was returned to it after going back.</summary>
    public static async Task<NoticeResult> NotifyApproversAsync(
        ReservationsDatabase.FacilityReservation reservation,
        bool returnedToPending,
        bool isUpdate = false)
    {
        // Approver addresses come from the reservation database. The form notice address is added
        // once, compared ignoring case, so it is not mailed twice when it is also an approver.
        System.Collections.Generic.List<string> recipients = new ReservationsDatabase().GetApproverEmails();
        string administrator = FormNoticeAddress.Current();
        if (administrator.Length > 0
            && !recipients.Any(address => string.Equals(address, administrator, StringComparison.OrdinalIgnoreCase)))
        {
            recipients.Add(administrator);
        }
        if (recipients.Count == 0)
        {
            return default;
        }

        // Returned-to-pending wins over update, so with both flags true the subject and intro are
        // the "again" texts.
        string subject = returnedToPending
            ? string.Format(Strings.Gen_Email_FacilityAgain, reservation.Title)
            : isUpdate
                ? string.Format(Strings.Gen_Email_FacilityUpdated, reservation.Title)
                : string.Format(Strings.Gen_Email_FacilityNew, reservation.Title);
        string intro = returnedToPending
            ? Strings.Gen_Email_FacilityAgainBody
            : isUpdate
                ? Strings.Gen_Email_FacilityUpdatedBody
                : Strings.Gen_Email_FacilityNewBody;

        return await SendAsync(recipients, subject, intro, reservation, null);
    }

    public static Task<NoticeResult> NotifyApprovedAsync(
        ReservationsDatabase.FacilityReservation reservation)
    {
        return NotifyRequesterAsync(reservation,
            string.Format(Strings.Gen_Email_FacilityApproved, reservation.Title),
            Strings.Gen_Email_FacilityApprovedBody, null);
    }

    public static Task<NoticeResult> NotifyRejectedAsync(
        ReservationsDatabase.FacilityReservation reservation, string reason)
    {
        return NotifyRequesterAsync(reservation,
            string.Format(Strings.Gen_Email_FacilityRejected, reservation.Title),
            Strings.Gen_Email_FacilityRejectedBody, reason);
    }

    public static async Task<NoticeResult> NotifyCancelledAsync(
        ReservationsDatabase.FacilityReservation reservation)
    {
        // The requester is mailed first. Approvers then get the same subject and body, minus any
        // address equal to the trimmed contact email, ignoring case.
        NoticeResult requesterOk = await NotifyRequesterAsync(reservation,
            string.Format(Strings.Gen_Email_FacilityCancelled, reservation.Title),
            Strings.Gen_Email_FacilityCancelledBody, null);

        System.Collections.Generic.List<string> recipients = new ReservationsDatabase().GetApproverEmails();
        string requester = (reservation.ContactEmail ?? "").Trim();
        recipients = recipients.Where(email =>
            !string.Equals(email, requester, StringComparison.OrdinalIgnoreCase)).ToList();
        if (recipients.Count == 0)
        {
            return requesterOk;
        }

        NoticeResult leaders = await SendAsync(recipients,
            string.Format(Strings.Gen_Email_FacilityCancelled, reservation.Title),
            Strings.Gen_Email_FacilityCancelledBody, reservation, null);
        // && binds tighter than ||, so mixed is true when either send was neither accepted nor
        // queued. Example: requester (Accepted true, Queued false) and leaders (false, true) give
        // mixed false, so the result is Accepted false, Queued true.
        bool mixed = !requesterOk.Accepted
            && !requesterOk.Queued
            || !leaders.Accepted
            && !leaders.Queued;
        return new NoticeResult
        {
            Accepted = requesterOk.Accepted && leaders.Accepted,
            Queued = !mixed && (requesterOk.Queued || leaders.Queued)
        };
    }

    private static async Task<NoticeResult> NotifyRequesterAsync(
        ReservationsDatabase.FacilityReservation reservation, string subject, string intro, string reason)
    {
        // A missing or blank contact email sends nothing and returns the default result.
        var email = (reservation.ContactEmail ?? "").Trim();
        if (string.IsNullOrWhiteSpace(email))
        {
            return default;
        }

        return await SendAsync(
            new System.Collections.Generic.List<string> { email },
            subject, intro, reservation, reason);
    }

    private static async Task<NoticeResult> SendAsync(
        System.Collections.Generic.List<string> recipients, string subject, string intro,
        ReservationsDatabase.FacilityReservation reservation, string reason)
    {
        var sb = new StringBuilder();
        sb.AppendLine(intro);
        sb.AppendLine();
        sb.AppendLine(string.Format(Strings.Gen_Email_FacilityTitle, reservation.Title));
        // The start uses a fixed weekday, date and 12-hour time pattern and the end uses the time
        // only, both with the current culture's names.
        sb.AppendLine(string.Format(
            Strings.Gen_Email_FacilityWhen,
            reservation.StartDateTime.ToString("dddd, MMM d, yyyy h:mm tt", CultureInfo.CurrentCulture),
            reservation.EndDateTime.ToString("h:mm tt", CultureInfo.CurrentCulture)));
        sb.AppendLine(string.Format(Strings.Gen_Email_FacilityWhere, FormatSpaces(reservation)));
        // Contact, purpose, reason and calendar lines appear only when non-blank; the reservation
        // id line is always last.
        if (!string.IsNullOrWhiteSpace(reservation.ContactName))
        {
            sb.AppendLine(string.Format(Strings.Gen_Email_FacilityContact, reservation.ContactName));
        }
        if (!string.IsNullOrWhiteSpace(reservation.Purpose))
        {
            sb.AppendLine(string.Format(Strings.Gen_Email_FacilityPurpose, reservation.Purpose));
        }
        if (!string.IsNullOrWhiteSpace(reason))
        {
            sb.AppendLine(string.Format(Strings.Gen_Email_FacilityReason, reason));
        }
        if (!string.IsNullOrWhiteSpace(reservation.GoogleEventLink))
        {
            sb.AppendLine(string.Format(Strings.Gen_Email_FacilityCalendar, reservation.GoogleEventLink));
        }
        sb.AppendLine(string.Format(Strings.Gen_Email_FacilityId, reservation.ReservationId));

        var detail = new System.Collections.Generic.List<string>();
        // The detail list is passed into the send call and then read by BrevoEmail.WasQueued to
        // decide whether the message was queued.
        bool ok = await BrevoEmail.Instance.SendChurchNotificationAsync(
            subject, recipients, sb.ToString(), false, false, null, null, null, null, detail, null, null);
        bool queued = BrevoEmail.WasQueued(detail);
        // Queued overrides Accepted: ok true with queued true gives Accepted false and Queued
        // true, while ok false with nothing queued gives both false.
        return new NoticeResult { Accepted = ok && !queued, Queued = queued };
    }

    private static string FormatSpaces(ReservationsDatabase.FacilityReservation reservation)
    {
        // When there are no spaces, whether the list is null or empty, the not-specified text is
        // printed instead of an empty Where value.
        if (reservation.Spaces == null || reservation.Spaces.Count == 0)
        {
            return Strings.Gen_Email_NotSpecified;
        }
        return string.Join(", ", reservation.Spaces.Select(space => space.ToString()));
    }

    /// <summary>
    /// The default value, with both properties false, stands for nothing accepted or queued.
    /// </summary>
    public readonly struct NoticeResult
    {
        public bool Accepted { get; init; }

        public bool Queued { get; init; }
    }
}
