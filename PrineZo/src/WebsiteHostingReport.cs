using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    // What the website last said about its hosting.
    public sealed class WebsiteHostingSnapshot
    {
        /// <summary>
        /// "none" by default, so a snapshot with no reply still has a hosting value.
        /// </summary>
        public string WebsiteHosting { get; init; } = "none";
        public string Domain { get; init; } = string.Empty;
        public string PeriodEnd { get; init; } = string.Empty;
        public DateTime CheckedAtUtc { get; init; }
    }

    // The outcome of one call to the website: the reply body, or why there is none.
    public sealed class WebsiteHostingHttpResult
    {
        public string Body { get; init; } = string.Empty;
        public bool Offline { get; init; }
        /// <summary>
        /// Status holds the HTTP status code; Offline and Error say why Body may be empty.
        /// </summary>
        public int Status { get; init; }
        public Exception Error { get; init; }
    }
}
