/*
 * Lists the facility requests still marked Pending, turns one into localized display lines, and
 * carries out an approve or reject decision on it. LoadPending and TryReload read through a new
 * ReservationsDatabase on each call. Decisions go through FacilityReservationWorkflow and talk to
 * the user through PrineZoMain.Instance.PromptForResponse. TryReload re-reads a request by id and
 * succeeds only while it is still Pending. Failures are logged as warnings and become an empty
 * list, false, or an error prompt rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Decides one pending facility request — the approve and reject an Approval Queue card
/// offers — through the facility reservation workflow.
/// </summary>
public static class FacilityApprovalActions
{
    /// <summary>The state a request waits in, and Approval Queue looks for.</summary>
    public const string PendingStatus = "Pending";

    /// <summary>Every request still waiting on a decision; none on any trouble.</summary>
    public static List<ReservationsDatabase.FacilityReservation> LoadPending()
    {
        // Any read failure is logged and becomes an empty list, so the queue shows no cards
        // instead of throwing to its caller.
        try
        {
            return new ReservationsDatabase().GetByStatus(PendingStatus);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "Could not read pending facility reservations for the Approval Queue.", ex);
            return new List<ReservationsDatabase.FacilityReservation>();
        }
    }

    public static string Where(ReservationsDatabase.FacilityReservation reservation)
    {
        // Spaces are joined with commas in list order, so two spaces give "A, B". A null list
        // gives an empty string, which Describe then turns into the not-given text through Or.
        return reservation.Spaces == null
            ? string.Empty
            : string.Join(", ", reservation.Spaces.Select(space => space.ToString()));
    }

    /// <summary>A full reservation's values, the way the request reads them.</summary>
    public static string Describe(ReservationsDatabase.FacilityReservation reservation)
    {
        // One fallback text fills every blank field, so each fixed line is present even when its
        // field is empty.
        var notGiven = Strings.Get("WebsiteApproval_FacilityNotGiven");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Each line is a localized format string. The date uses the culture's long date ("D") and
        // the times its short time ("t"), so the layout follows the current culture. The
        // recurrence line always shows the no-repeat text.
        var lines = new List<string>
        {
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityEvent"), Or(reservation.Title, notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityPlace"), Or(Where(reservation), notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityDate"),
                reservation.StartDateTime.ToString("D", culture)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityTime"),
                reservation.StartDateTime.ToString("t", culture), reservation.EndDateTime.ToString("t", culture)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityRequester"),
                Or(reservation.ContactName, notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityEmail"),
                Or(reservation.ContactEmail, notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityPhone"),
                Or(reservation.ContactPhone, notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityAttendance"),
                reservation.ExpectedAttendance?.ToString(culture) ?? notGiven),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilitySetup"), Or(reservation.Notes, notGiven)),
            string.Format(culture, Strings.Get("WebsiteApproval_FacilityRecurrence"),
                Strings.Get("WebsiteApproval_FacilityNoRepeat"))
        };
        // Purpose is the only optional line: it is appended last and trimmed, and it is left out
        // entirely when blank rather than shown as not given.
        if (!string.IsNullOrWhiteSpace(reservation.Purpose))
        {
            lines.Add(string.Format(culture, Strings.Get("WebsiteApproval_FacilityPurpose"),
                reservation.Purpose.Trim()));
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>Reads one request fresh from the church's own database, so an action never decides on a card's stale copy.</summary>
    public static bool TryReload(int reservationId, out ReservationsDatabase.FacilityReservation reservation)
    {
        // This is set before the try so the out value is never null, even when the read throws.
        reservation = new ReservationsDatabase.FacilityReservation();
        try
        {
            reservation = new ReservationsDatabase().GetReservation(reservationId);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "Could not read facility reservation " + reservationId.ToString(CultureInfo.InvariantCulture)
                + " for approval.", ex);
            return false;
        }
        // This succeeds only for an id above zero whose status still matches Pending, ignoring
        // case, so a request already decided elsewhere is refused.
        return reservation.ReservationId > 0
            && string.Equals(reservation.Status, PendingStatus, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Approves one request, asking first when the same placement is already requested.</summary>
    public static async Task<bool> ApproveAsync(ReservationsDatabase.FacilityReservation reservation)
    {
        try
        {
            (FacilityReservationWorkflow.SaveResult result, string message) =
                await FacilityReservationWorkflow.SaveAsync(
                    reservation, reservation, true, false);
            // The first save passes false as the last flag. When the workflow asks for pending
            // confirmation, a Yes reruns the same save with that flag true, and any other answer
            // stops without saving.
            if (result == FacilityReservationWorkflow.SaveResult.NeedsPendingConfirmation)
            {
                // The same placement is already requested; ask before approving this one too.
                string proceed = PrineZoMain.Instance.PromptForResponse(
                    "Already requested", message, "Yes", false, string.Empty, "No", false, string.Empty, true);
                if (proceed != "Yes")
                {
                    return false;
                }
                (result, message) = await FacilityReservationWorkflow.SaveAsync(
                    reservation, reservation, true, true);
            }
            // The workflow's message is shown whatever the result, with true passed as the last
            // argument once the message is longer than 180 characters. Only SaveResult.Saved
            // counts as approved.
            PrineZoMain.Instance.PromptForResponse(
                "Approval", message, "Continue", false, string.Empty, string.Empty, false, string.Empty,
                message.Length > 180);
            return result == FacilityReservationWorkflow.SaveResult.Saved;
        }
        catch (Exception ex)
        {
            // Exceptions from the workflow or the prompts end here: they are logged with the id
            // and title, shown as a generic localized error, and reported as not approved.
            SimpleFileLogger.LogWarning(
                "Could not approve facility reservation "
                + reservation.ReservationId.ToString(CultureInfo.InvariantCulture)
                + " (" + reservation.Title + ").", ex);
            PrineZoMain.Instance.PromptForResponse(
                "Approval", Strings.Get("WebsiteApproval_FacilityActionError"), "Continue");
            return false;
        }
    }

    /// <summary>Rejects one request, taking the reason the requester will read.</summary>
    public static async Task<bool> RejectAsync(ReservationsDatabase.FacilityReservation reservation)
    {
        string reason = PrineZoMain.Instance.PromptForResponse(
            "Reject Reservation", "Why is this request not approved?",
            "Reject", true, string.Empty, "Go Back", false, string.Empty, true);
        // The prompt returns the button text for Go Back; anything else is taken as the typed
        // reason.
        if (reason == "Go Back")
        {
            return false;
        }
        // A blank reason is refused before the workflow runs, so no request is rejected without
        // text for the requester.
        if (string.IsNullOrWhiteSpace(reason))
        {
            PrineZoMain.Instance.PromptForResponse(
                "Reject Reservation", "Enter a reason.", "Continue");
            return false;
        }
        try
        {
            (bool saved, string message) =
                await FacilityReservationWorkflow.RejectAsync(reservation, reason.Trim());
            // Only a successful rejection shows the workflow's message; when saved is false, the
            // message is not shown.
            if (saved)
            {
                PrineZoMain.Instance.PromptForResponse("Approval", message, "Continue");
            }
            return saved;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "Could not reject facility reservation "
                + reservation.ReservationId.ToString(CultureInfo.InvariantCulture)
                + " (" + reservation.Title + ").", ex);
            PrineZoMain.Instance.PromptForResponse(
                "Approval", Strings.Get("WebsiteApproval_FacilityActionError"), "Continue");
            return false;
        }
    }

    private static string Or(string value, string fallback)
    {
        // Values with content are trimmed; null, empty or whitespace-only values take the
        // fallback.
        return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
    }
}
