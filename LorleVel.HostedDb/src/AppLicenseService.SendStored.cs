/*
 * Mails the license kept in a register row again, optionally signing it afresh first. The row
 * comes from Find, and it must hold license XML, or a rejected result is returned. With resign,
 * the row's details go to the signer, the new id and XML are written back onto the row, and the
 * row is saved before mailing. Signing and saving failures each end in a rejected result whose
 * Step names where the work stopped. Every accepted path finishes in EmailAndMarkAsync.
 */
using LorleVel.Licensing;
namespace LorleVel.HostedDb;

public sealed partial class AppLicenseService
{
    ///<summary>Mails the licence stored for a support number (or, failing that, an email) again.
    /// With resign the stored licence is first signed anew, under the same id and support cover.</summary>
    private async Task<AppLicenseResult> SendStoredAsync(string supportNumber, string email,
        LicenseMailKind kind, bool resign, CancellationToken cancellationToken)
    {
        LicenseCustomerRecord? record = Find(supportNumber, email);
        // A row whose LicenseFile does not begin with '<' after leading whitespace counts as
        // having no license, so an empty file is reported the same as no row at all.
        if (record is null || !record.LicenseFile.TrimStart().StartsWith('<'))
        {
            _log.Expected("No license register row holds a license for support number " + (supportNumber ?? string.Empty)
                + " or email " + (email ?? string.Empty) + ".");
            return new AppLicenseResult { Accepted = false, Detail = "No license register row matches that support number or email.",
                Step = "find customer" };
        }

        if (resign)
        {
            IssuedLicense signed;
            try
            {
                // A LicenseId that does not parse as a Guid is passed to the signer as null.
                signed = _signer.Sign(new LicenseRequest
                {
                    LicenseId = Guid.TryParse(record.LicenseId, out Guid id) ? id : null,
                    Church = record.Church, Email = record.Email, ContactName = record.ContactName,
                    OrderNumber = record.OrderNumber, SupportThrough = record.SupportThrough,
                    SupportNumber = record.SupportNumber
                });
            }
            catch (Exception signFailure)
            {
                _log.Unexpected("License " + record.OrderNumber + " could not be signed again.", signFailure);
                return new AppLicenseResult { Accepted = false, Detail = "The license could not be signed.", Step = "sign license" };
            }

            // The row is changed before it is saved, so the saved row carries the new id, written
            // as 36 hyphenated characters, together with the new XML.
            record.LicenseId = signed.Id.ToString("D");
            record.LicenseFile = signed.Xml;
            // Cancellation is not caught here and propagates to the caller. Any other store
            // failure becomes a rejected "save register" result.
            try { _store.Update(record); }
            catch (Exception registerFailure) when (registerFailure is not OperationCanceledException)
            {
                _log.Unexpected("License " + record.OrderNumber + " was signed again and could not be saved.", registerFailure);
                return new AppLicenseResult { Accepted = false, Detail = "The license register could not be saved.", Step = "save register" };
            }

            _log.Info("License " + record.OrderNumber + " was signed again. License id " + record.LicenseId
                + ". Support number " + record.SupportNumber + ".");
        }

        // Without resign, the stored XML is mailed as it is.
        return await EmailAndMarkAsync(record, kind, cancellationToken).ConfigureAwait(false);
    }
}
