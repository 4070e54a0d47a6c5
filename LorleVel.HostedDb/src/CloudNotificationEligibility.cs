/*
 * Decides whether the Notifications tab offers cloud sending for a church database, and classifies
 * hosts and IP addresses as private or public. Decide turns the database kind, host and whether
 * the server reached the database into a CloudNotificationOffer, using IsPrivateHost, which in
 * turn uses IsPrivateAddress for IP literals. ThisPcShouldWatch reads that offer to choose the
 * local watcher's state.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace LorleVel.HostedDb;

/// <summary>
/// Decide never produces ShowToggle true with ShowControls false. Reason holds one of the Reason
/// constants.
/// </summary>
public sealed class CloudNotificationOffer
{
    public CloudNotificationOffer(bool showControls, bool showToggle, string reason)
    {
        ShowControls = showControls;
        ShowToggle = showToggle;
        Reason = reason ?? string.Empty;
    }

    /// <summary>True when the Notifications tab has anything to offer for this church.</summary>
    public bool ShowControls { get; }

    /// <summary>True when the cloud on/off control and the key fields below it are offered.</summary>
    public bool ShowToggle { get; }

    public string Reason { get; }
}

public static class CloudNotificationEligibility
{
    public const string CloudMachineId = "lorlevel-cloud";
    public const string CloudMachineName = "LorleVel™";
    public const string ReasonThisPc = "ThisPc";
    public const string ReasonPrivate = "Private";
    public const string ReasonHosted = "Hosted";
    public const string ReasonUnverified = "Unverified";
    public const string ReasonReachable = "Reachable";

    /// <summary>
    /// Whether the PC this form is open on should show its own local watcher enabled. Without an
    /// offer, or when the cloud switch is not offered, it stays switched on.
    /// </summary>
    public static bool ThisPcShouldWatch(CloudNotificationOffer offer, bool cloudEnabled)
    {
        // With the toggle shown, the local watcher is the inverse of the cloud switch: cloud on
        // means this PC does not watch.
        return offer == null || !offer.ShowToggle ? true : (!cloudEnabled);
    }

    /// <summary>
    /// The checks run in order: ThisPc never offers, Hosted always offers with the toggle, and a
    /// private host never offers. Any other case offers controls but waits on serverReachedDatabase
    /// for the toggle. For example, a public host the server has not yet reached gives ShowControls
    /// true, ShowToggle false and Reason "Unverified".
    /// </summary>
    public static CloudNotificationOffer Decide(CloudDatabaseKind kind, string host, bool serverReachedDatabase)
    {
        if (kind == CloudDatabaseKind.ThisPc)
        {
            return new CloudNotificationOffer(false, false, ReasonThisPc);
        }
        if (kind == CloudDatabaseKind.Hosted)
        {
            return new CloudNotificationOffer(true, true, ReasonHosted);
        }
        if (IsPrivateHost(host))
        {
            return new CloudNotificationOffer(false, false, ReasonPrivate);
        }
        if (!serverReachedDatabase)
        {
            // Offered, but the switch waits until the server has reached the database.
            return new CloudNotificationOffer(true, false, ReasonUnverified);
        }
        return new CloudNotificationOffer(true, true, ReasonReachable);
    }

    public static bool IsPrivateHost(string host)
    {
        // The trailing dot is removed so "localhost." matches, and an empty or null host counts as
        // private.
        var value = (host ?? string.Empty).Trim().TrimEnd('.');
        if (value.Length == 0)
        {
            return true;
        }
        if (value.Equals("localhost", StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(".local", StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(".localhost", StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(".internal", StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(".localdomain", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // Only IP literals are checked against address ranges. Other names are not resolved here
        // and count as public.
        return IPAddress.TryParse(value, out var literal) && IsPrivateAddress(literal);
    }

    /// <summary>
    /// The result is private when the list is null or empty, or when any single entry is private,
    /// even among public ones.
    /// </summary>
    public static bool IsPrivateResolution(System.Collections.Generic.IEnumerable<IPAddress> addresses)
    {
        if (addresses == null)
        {
            return true;
        }
        var any = false;
        foreach (var address in addresses)
        {
            any = true;
            if (IsPrivateAddress(address))
            {
                return true;
            }
        }
        return !any;
    }

    public static bool IsPrivateAddress(IPAddress address)
    {
        if (address == null)
        {
            return true;
        }
        if (address.IsIPv4MappedToIPv6)
        {
            address = address.MapToIPv4();
        }
        if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any))
        {
            return true;
        }
        if (address.AddressFamily == AddressFamily.InterNetwork)
        {
            var bytes = address.GetAddressBytes();
            if (bytes[0] == 10 || bytes[0] == 127 || bytes[0] == 0)
            {
                return true;
            }
            if (bytes[0] == 169 && bytes[1] == 254)
            {
                return true;
            }
            if (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
            {
                return true;
            }
            if (bytes[0] == 192 && bytes[1] == 168)
            {
                return true;
            }
            // Shared address space and multicast.
            if (bytes[0] == 100 && bytes[1] >= 64 && bytes[1] <= 127)
            {
                return true;
            }
            // A first byte of 224 or more covers multicast and every address above it, including
            // 255.255.255.255.
            if (bytes[0] >= 224)
            {
                return true;
            }
            return false;
        }
        if (address.AddressFamily == AddressFamily.InterNetworkV6)
        {
            var bytes = address.GetAddressBytes();
            // fc00::/7 is the unique-local range and fe80::/10 the link-local one.
            if ((bytes[0] & 0xfe) == 0xfc)
            {
                return true;
            }
            if (bytes[0] == 0xfe && (bytes[1] & 0xc0) == 0x80)
            {
                return true;
            }
            // A first byte of 0xff is IPv6 multicast. Any other IPv6 address not caught above
            // falls through to false.
            if (bytes[0] == 0xff)
            {
                return true;
            }
        }
        return false;
    }
}
