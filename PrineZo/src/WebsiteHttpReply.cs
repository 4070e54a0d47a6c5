namespace PrineZo;

/// <summary>The answer of one request to the church website (see IWebsiteHttp).</summary>
public sealed class WebsiteHttpReply
{
    /// <summary>The HTTP status code; 0 when the website could not be reached.</summary>
    public int Status { get; init; }

    public string Body { get; init; } = string.Empty;

    /// <summary>Why there is no answer, when the request itself failed.</summary>
    public string Error { get; init; } = string.Empty;

    public bool Ok => Status >= 200 && Status < 300;
}
