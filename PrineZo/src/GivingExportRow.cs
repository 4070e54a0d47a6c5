/*
 * Holds one giving row as init-only properties; the text properties default to empty rather than
 * null, so an unset field reads as empty.
 */
using System;

namespace PrineZo
{
    /// <summary>
    /// One giving row ready for an export.
    /// </summary>
    public sealed class GivingExportRow
    {
        public DateTime Date { get; init; }
        public string Source { get; init; } = string.Empty;
        public string Donor { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
        public string Fund { get; init; } = string.Empty;
        public decimal Amount { get; init; }
        public string Status { get; init; } = string.Empty;
        public string Reference { get; init; } = string.Empty;
    }
}
