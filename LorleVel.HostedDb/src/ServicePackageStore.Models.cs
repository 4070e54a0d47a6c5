using System;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using MySqlConnector;

namespace LorleVel.HostedDb;

/// <summary>The metadata a station can see about a package without downloading it.</summary>
public sealed class ServicePackageSummary
{
    /// <summary>
    /// Sha256 and Size describe the sealed blob a station would download.
    /// </summary>
    public string Id { get; init; } = string.Empty;
    public string ServiceDate { get; init; } = string.Empty;
    public string ServiceName { get; init; } = string.Empty;
    public string ServiceStartLocal { get; init; } = string.Empty;
    public string BuiltBy { get; init; } = string.Empty;
    public string Sha256 { get; init; } = string.Empty;
    public string ProMethod { get; init; } = "LocalApi";
    public string AppVersion { get; init; } = string.Empty;
    public DateTime CreatedUtc { get; init; }
    public long Size { get; init; }
}

/// <summary>One paired presenter, active or revoked.</summary>
public sealed class PresentationDeviceRow
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string ApprovedBy { get; init; } = string.Empty;
    public DateTime CreatedUtc { get; init; }
    /// <summary>
    /// Null while the device is active. Set once it has been revoked.
    /// </summary>
    public DateTime? RevokedUtc { get; init; }
}

/// <summary>
/// The outcome of starting a pairing. Code and ExpiresUtc are only meaningful when Ok is true, and
/// Error is only meaningful when it is false.
/// </summary>
public sealed class PairingStartResult
{
    public bool Ok { get; init; }
    public string PairingId { get; init; } = string.Empty;
    public string Code { get; init; } = string.Empty;
    public DateTime ExpiresUtc { get; init; }
    public string Error { get; init; } = string.Empty;
}

public sealed class PairingApproveResult
{
    public bool Ok { get; init; }
    public string Error { get; init; } = string.Empty;
    /// <summary>The approved device's id. Empty on every failure path.</summary>
    public string DeviceId { get; init; } = string.Empty;
}

/// <summary>What a station gets back from one poll of a pairing: ready with its device, token and
/// church key, or expired.</summary>
public sealed class PairingPollResult
{
    /// <summary>
    /// A poll can also be neither Ready nor Expired, which means the pairing is still waiting for
    /// approval.
    /// </summary>
    public bool Ready { get; init; }
    public bool Expired { get; init; }
    public string DeviceId { get; init; } = string.Empty;
    /// <summary>
    /// The token is handed back here in plain form, while storage keeps only its HashToken value.
    /// </summary>
    public string Token { get; init; } = string.Empty;
    public byte[] ChurchKey { get; init; } = Array.Empty<byte>();
}
