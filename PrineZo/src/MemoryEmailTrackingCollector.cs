using System;
using System.Collections.Generic;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Collector for AUTONOMOUS tests: counts nothing of its own. Provider webhook events are queued
/// exactly as the website would get them; the test drains them through EmailTrackingSync.
/// </summary>
public sealed class MemoryEmailTrackingCollector : IEmailTrackingCollector
{
    private readonly List<EmailTrackPending> _pending = new List<EmailTrackPending>();

    /// <summary>Whether the collector reports a public endpoint.</summary>
    public bool HasPublicEndpoint { get; set; } = true;

    public bool UseBrevoEvents { get; set; }

    /// <summary>The base address the tracking links are built on.</summary>
    public string BaseUrl { get; set; } = "https://church.example/wp-json/lorlevel/v1/email-track";

    /// <summary>Events waiting in the website's pending list.</summary>
    public List<EmailTrackPending> Inbox => _pending;

    /// <summary>
    /// Nothing to register here; the test queues events in Inbox by hand, so the secret is never
    /// checked.
    /// </summary>
    public void Prepare(string secret)
    {
    }

    public string OpenUrl(string token)
    {
        return BaseUrl + "/open?t=" + Uri.EscapeDataString(token ?? string.Empty);
    }

    public string ClickUrl(string token)
    {
        return BaseUrl + "/click?t=" + Uri.EscapeDataString(token ?? string.Empty);
    }

    public string UnsubscribeUrl(string token)
    {
        return BaseUrl + "/unsubscribe?t=" + Uri.EscapeDataString(token ?? string.Empty)
            + "&lang=" + EmailTrackingServices.LanguageCode();
    }

    public IReadOnlyList<EmailTrackPending> Pull()
    {
        // A copy, so Ack can remove from the list while the sync is still walking what it pulled.
        return _pending.ToArray();
    }

    public void Ack(IReadOnlyList<string> ids)
    {
        // A null list acknowledges nothing. Ids match exactly, case included, and an id that is
        // not waiting is ignored.
        var drop = new HashSet<string>(ids ?? Array.Empty<string>(), StringComparer.Ordinal);
        _pending.RemoveAll(item => drop.Contains(item.Id));
    }
}
