using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One HTTP request's outcome, reduced to what the route decides on.
    /// </summary>
    public sealed class ProPresenterHttpExchange
    {
        public int Status { get; init; }
        /// <summary>
        /// Only 2xx statuses count as Ok. A status of 0, meaning no request was made, is never Ok.
        /// </summary>
        public bool Ok => Status >= 200 && Status <= 299;
        public string Body { get; init; } = string.Empty;
    }

    /// <summary>
    /// How the playlist route ended.
    /// </summary>
    public sealed class ProPresenterPlaylistResult
    {
        /// <summary>True when the playlist route succeeded.</summary>
        public bool Ok { get; set; }
        /// <summary>The HTTP status of the decisive request; 0 when none was made.</summary>
        public int Status { get; set; }
        /// <summary>Songs the library holds none of, by name.</summary>
        public List<string> Unresolved { get; } = new();
        /// <summary>Other slots left unfilled, by name.</summary>
        public List<string> UnresolvedNames { get; } = new();
        /// <summary>Every library name the ordering request sent.</summary>
        public List<string> SentNames { get; } = new();
        /// <summary>
        /// These are empty until the matching request returns an id.
        /// </summary>
        public string FolderId { get; set; } = string.Empty;
        public string PlaylistId { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
        public string Response { get; set; } = string.Empty;
        /// <summary>
        /// True when the plan resolved to nothing to send: every slot was
        /// missing from the library. That is a real condition, not an error.
        /// </summary>
        public bool NothingResolved { get; set; }
    }
}
