/*
 * Holds giving URLs in memory: a giving page, an all-funds link, and per-fund links keyed by
 * integer.
 */
using System.Collections.Generic;

namespace PrineZo
{
    // In-memory store of giving links.
    public sealed class GivingLinkStore
    {
        public string GivingPage { get; set; } = string.Empty;
        public string AllFundsExternalUrl { get; set; } = string.Empty;
        public Dictionary<int, string> FundExternalUrls { get; } = new();
    }
}
