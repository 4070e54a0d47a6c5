using System;
using System.Globalization;
using System.Security.Cryptography;

namespace LorleVel.HostedDb;

/// <summary>How a Presentation PC is paired: its 6-digit code, how long it lives, who may approve it.</summary>
public static class PresentationPairingRules
{
    /// <summary>How long a pairing code can be approved.</summary>
    public static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);

    /// <summary>Pairing codes one remote key may ask for in an hour.</summary>
    public const int StartsPerHour = 10;

    public static bool StartBlocked(int startedInLastHour) => startedInLastHour >= StartsPerHour;

    /// <summary>Six digits, from the given random source or the system's cryptographic one.</summary>
    public static string NewCode(Random? random)
    {
        var value = random is null ? RandomNumberGenerator.GetInt32(0, 1_000_000) : random.Next(0, 1_000_000);
        return value.ToString("D6", CultureInfo.InvariantCulture);
    }

    public static bool Expired(DateTime createdUtc, DateTime utcNow) => utcNow - createdUtc > Lifetime;

    /// <summary>An administrator, a staff member or a pastor.</summary>
    public static bool CanApprove(bool isAdmin, string? roleName)
    {
        var role = (roleName ?? string.Empty).Trim();
        return isAdmin
            || role.Equals("Admin", StringComparison.OrdinalIgnoreCase)
            || role.Equals("Staff", StringComparison.OrdinalIgnoreCase)
            || role.Equals("Pastor", StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>How ProPresenter gets a service: "LocalApi" (the default) or "PackagedPro".</summary>
public static class PresentationProMethod
{
    public const string LocalApi = "LocalApi";
    public const string PackagedPro = "PackagedPro";

    public static string Canonical(string? method)
        => string.Equals((method ?? string.Empty).Trim(), PackagedPro, StringComparison.OrdinalIgnoreCase) ? PackagedPro : LocalApi;
}

/// <summary>A hosted-service request that cannot be carried out; its message is for the person.</summary>
public sealed class HostedRequestException : Exception
{
    public HostedRequestException(string message)
        : base(message)
    {
    }
}
