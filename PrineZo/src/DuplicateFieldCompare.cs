/*
 * Compares a stored field value with an incoming one after trimming both. Any field whose name
 * contains "phone" (any case) is compared with MembershipText.SamePhone, while other fields
 * compare text case-insensitively. For example, "Smith" and " smith " do not differ.
 */
using System;

namespace PrineZo
{
    public sealed class DuplicateFieldCompare
    {
        public bool Differs { get; init; }

        public string Field { get; init; } = string.Empty;

        public string OnFile { get; init; } = string.Empty;

        public string InFile { get; init; } = string.Empty;

        public static DuplicateFieldCompare Make(string field, string onFile, string inFile)
        {
            string existing = (onFile ?? string.Empty).Trim();
            string incoming = (inFile ?? string.Empty).Trim();
            bool isPhone = field.IndexOf("phone", StringComparison.OrdinalIgnoreCase) >= 0;

            bool differs;
            // Two blank values never count as a difference, even for phone fields.
            if (existing.Length == 0 && incoming.Length == 0)
            {
                differs = false;
            }
            else if (isPhone)
            {
                differs = !MembershipText.SamePhone(existing, incoming);
            }
            else
            {
                differs = !string.Equals(existing, incoming, StringComparison.OrdinalIgnoreCase);
            }

            // The stored values are the trimmed ones, not the raw inputs.
            return new DuplicateFieldCompare
            {
                Field = field,
                OnFile = existing,
                InFile = incoming,
                Differs = differs
            };
        }
    }
}
