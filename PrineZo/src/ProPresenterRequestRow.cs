/*
 * Holds one request row as read-only data: each init-only property is set once in an object
 * initializer, string fields start empty rather than null, and ResolvedAt stays null unless given
 * a value.
 */
using System;

namespace PrineZo
{
    public sealed class ProPresenterRequestRow
    {
        public int Id { get; init; }
        public DateTime RequestedAt { get; init; }
        public DateTime? ResolvedAt { get; init; }
        public string Kind { get; init; } = string.Empty;
        public string PickupCode { get; init; } = string.Empty;
        public string MessageText { get; init; } = string.Empty;
        public string RequestedBy { get; init; } = string.Empty;
        public string Status { get; init; } = string.Empty;
        public string ResolvedBy { get; init; } = string.Empty;
    }
}
