using LorleVel.Licensing;

namespace LorleVel.HostedDb;

/// <summary>Whether a license order is new or a renewal at a support tier.</summary>
public enum AppLicenseKind
{
    /// <summary>
    /// A new license, as opposed to renewing one at a support tier.
    /// </summary>
    New,
    RenewalTier1,
    RenewalTier2,
}

/// <summary>What a license answer turned out to be.</summary>
public enum AppLicenseReadKind
{
    /// <summary>The answer is not a license.</summary>
    NotLicense,
    /// <summary>The answer is a license that can be sent on.</summary>
    Ready,
    /// <summary>The answer is refused.</summary>
    Refused,
}

/// <summary>Signs license requests.</summary>
public interface IAppLicenseSigner
{
    /// <summary>Sign a license request.</summary>
    IssuedLicense Sign(LicenseRequest request);
}
