using System;
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.HostedDb;

/// <summary>What one tracking token stands for: who, which send, which action, and until when.</summary>
public sealed class EmailTrackClaims
{
    public string SendPublicId { get; init; } = string.Empty;
    public string RecipientPublicId { get; init; } = string.Empty;
    /// <summary>"o" open, "c" click, "u" unsubscribe.</summary>
    public string Kind { get; init; } = string.Empty;
    public string LinkPublicId { get; init; } = string.Empty;
    public long ExpiresUnix { get; init; }
    /// <summary>The click's destination; empty for opens and unsubscribes.</summary>
    public string Destination { get; init; } = string.Empty;
}

/// <summary>Signed open, click and unsubscribe tokens for e-mail tracking links.</summary>
public static class EmailTrackToken
{
    /// <summary>Base64 with the URL-safe alphabet and no padding.</summary>
    public static string Base64Url(byte[] bytes)
        => Convert.ToBase64String(bytes ?? Array.Empty<byte>()).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>
    /// The claims as a Base64Url JSON payload, a dot, then the HMAC-SHA256 of the payload under the
    /// church's tracking secret.
    /// </summary>
    public static string Sign(string secret, EmailTrackClaims claims)
    {
        var json = System.Text.Json.JsonSerializer.Serialize(new
        {
            s = claims.SendPublicId ?? string.Empty,
            r = claims.RecipientPublicId ?? string.Empty,
            k = claims.Kind ?? string.Empty,
            l = claims.LinkPublicId ?? string.Empty,
            e = claims.ExpiresUnix,
            d = claims.Destination ?? string.Empty
        });
        var payload = Base64Url(Encoding.UTF8.GetBytes(json));
        using var mac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty));
        return payload + "." + Base64Url(mac.ComputeHash(Encoding.ASCII.GetBytes(payload)));
    }

    /// <summary>Only absolute http and https addresses may be wrapped as click destinations.</summary>
    public static bool IsSafeDestination(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;
        return Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            && uri.Host.Length > 0;
    }
}
