using System;

namespace PrineZo;

/// <summary>
/// Web requests must be sent to a full address such as https://example.org/hook.
/// A blank or relative address cannot be HTTP-POSTed: .NET then throws inside
/// CalculateCurrentUri with "The request URI must be an absolute URI".
/// Nothing is sent until the address is a full http or https address.
/// </summary>
public static class AbsoluteRequestUrl
{
    public const string UnsetMessage =
        "The church website address is not set. Enter a full address that starts with https:// on Edit Church. Nothing was sent.";

    /// <summary>True when <paramref name="url"/> is a full http or https address.</summary>
    public static bool IsAbsoluteHttp(string? url)
    {
        var text = (url ?? string.Empty).Trim();
        if (text.Length == 0)
            return false;

        // TryCreate treats a rooted path such as /hook as an absolute file address, so the scheme
        // check below is what refuses it.
        if (!Uri.TryCreate(text, UriKind.Absolute, out var uri) || uri is null || !uri.IsAbsoluteUri)
            return false;

        // Only http and https are accepted; ftp and file addresses fail here even though they are
        // absolute.
        return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
    }

    /// <summary>
    /// True when <paramref name="ex"/> is .NET's complaint that a request had no
    /// full address. Used as a last guard around requests whose Uri is computed
    /// deep inside the framework.
    /// </summary>
    public static bool IsInvalidRequestUri(Exception? ex)
    {
        for (var current = ex; current is not null; current = current.InnerException)
        {
            if (current is AggregateException aggregate)
            {
                // Each member of an aggregate is searched recursively, and the loop then continues
                // down InnerException.
                foreach (var inner in aggregate.InnerExceptions)
                {
                    if (IsInvalidRequestUri(inner))
                        return true;
                }
            }

            var message = current.Message ?? string.Empty;
            // The check matches on message text, so framework wording that differs, such as
            // translated messages, will not match.
            if (message.Contains("The request URI must be an absolute URI", StringComparison.OrdinalIgnoreCase)
                || message.Contains("BaseAddress must be set", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>A single line explaining an unusable address, for a warning log.</summary>
    public static string SkipReason(string? url)
    {
        var text = (url ?? string.Empty).Trim();
        var why = text.Length == 0 ? "The address is blank." : "The address is not a full web address (" + text + ").";
        return why + " " + UnsetMessage;
    }

    /// <summary>
    /// True when <paramref name="url"/> is usable. Otherwise writes one line to the
    /// warning log that names which request was skipped and why, returning false so
    /// the caller can stop without sending.
    /// </summary>
    public static bool TryUse(string? url, string action, out string skipMessage)
    {
        if (IsAbsoluteHttp(url))
        {
            skipMessage = string.Empty;
            return true;
        }

        skipMessage = SkipReason(url);
        // Logs the skip here, so callers only need to stop; action names the request in the log
        // line.
        SimpleFileLogger.WriteWarning((action ?? string.Empty).Trim() + " " + skipMessage, null);
        return false;
    }
}
