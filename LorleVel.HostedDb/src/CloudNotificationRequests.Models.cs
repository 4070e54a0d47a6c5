using System.Text.Json;

namespace LorleVel.HostedDb;

/// <summary>An e-mail send request with its API key and JSON body.</summary>
public sealed class CloudEmailRequest
{
    public string ApiKey { get; set; } = string.Empty;
    public string Json { get; set; } = string.Empty;
}

/// <summary>A request to Twilio's API, with its account credentials, address and form body.</summary>
public sealed class CloudTwilioRequest
{
    /// <summary>
    /// The auth token travels alongside the SID as the account credentials for the request.
    /// </summary>
    public string AccountSid { get; set; } = string.Empty;
    public string AuthToken { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string Form { get; set; } = string.Empty;
}
