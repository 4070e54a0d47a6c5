using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Who may approve prayer requests, and the email that tells those people a new request arrived.
/// </summary>
public static class PrayerApprovers
{
    public static bool CurrentIsStaffOrAdmin()
    {
        Security.CurrentUser? user = Security.UserContext.Current;
        return user != null && Security.IdleSignOutPolicy.IsStaffRole(user.RoleName, user.IsAdmin);
    }

    /// <summary>The signed-in person's Rock Person.Id, or zero with nobody signed in.</summary>
    public static int CurrentPersonId() => Security.UserContext.Current?.PersonId ?? 0;

    /// <summary>
    /// Whether the signed-in person may approve church-wide prayer requests. Staff and
    /// administrators always may; anybody else only when listed as a Prayer Requests person of the church.
    /// </summary>
    public static bool MayApproveChurch()
    {
        if (CurrentIsStaffOrAdmin()) return true;
        int personId = CurrentPersonId();
        // A person id of zero or below means nobody is signed in, so the database is not asked.
        return personId > 0 && PrineZoDatabase.Instance.IsPrayerRequestsPerson("church", 0, personId);
    }

    /// <summary>
    /// Mails the Prayer Requests people of one scope that a new request has arrived. Each address
    /// is sent to once; where there is none at all nothing is sent. A notification that could not
    /// be delivered is logged rather than shown. The send blocks the calling thread until it ends.
    /// </summary>
    public static void NotifyPeople(string scope, int ownerId, string summary)
    {
        try
        {
            var addresses = new List<string>();
            foreach (PrayerRequestsPerson person in PrineZoDatabase.Instance.ListPrayerRequestsPeople(scope, ownerId))
            {
                string address = (person.Email ?? string.Empty).Trim();
                // Addresses are compared without case, so the same mailbox written two ways gets
                // only one mail.
                if (address.Length > 0 && !addresses.Exists(a => string.Equals(a, address, StringComparison.OrdinalIgnoreCase)))
                    addresses.Add(address);
            }
            if (addresses.Count == 0) return;
            string detail = string.IsNullOrWhiteSpace(summary) ? "Prayer request" : summary.Trim();
            const string Body = "A prayer request arrived and is waiting for approval.\r\n\r\n";
            // The send is waited on here, so a caller on the UI thread stays blocked until it
            // finishes.
            bool sent = BrevoEmail.Instance.SendChurchNotificationAsync(
                "LorleVel™ Prayer Requests: a new request is waiting",
                addresses,
                Body + detail).GetAwaiter().GetResult();
            if (!sent)
                SimpleFileLogger.LogWarning("The Prayer Requests arrival email could not be sent to the Prayer Requests people.", null);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The Prayer Requests arrival email could not be sent to the Prayer Requests people.", ex);
        }
    }
}
