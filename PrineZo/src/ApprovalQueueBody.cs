using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrineZo
{
    /// <summary>What the approval queue shows for one row.</summary>
    public sealed class ApprovalQueueText
    {
        public string Kind { get; init; } = string.Empty;
        public string PermissionKind { get; init; } = string.Empty;
        public string From { get; init; } = string.Empty;
        public string Summary { get; init; } = string.Empty;
        public string Body { get; init; } = string.Empty;
        /// <summary>Warning flags joined with ", " (see <see cref="PrayerJunkFlags"/>).</summary>
        public string Flags { get; init; } = string.Empty;
        public string Notes { get; init; } = string.Empty;
        public bool HasMedia { get; init; }
    }

    /// <summary>The text of the approval queue's reading pane, and the parts of it to highlight.</summary>
    public static class ApprovalQueueBody
    {
        /// <summary>The row's flags in the reader's language, joined with ", ".</summary>
        public static string LocalizeFlags(string? flags)
        {
            IEnumerable<string> words = Split(flags).Select(flag => Strings.Get("ApprovalQueue_Flag_" + flag));
            return string.Join(", ", words);
        }

        /// <summary>From, summary, the submitted text, then notes, flags and a media line, each only when present.</summary>
        public static string Compose(ApprovalQueueText text)
        {
            if (text == null) return string.Empty;
            var body = new StringBuilder();
            AddLine(body, Strings.Get("ApprovalQueue_Body_From"), text.From);
            AddLine(body, Strings.Get("ApprovalQueue_Body_Kind"), text.Kind);
            AddLine(body, Strings.Get("ApprovalQueue_Body_Summary"), text.Summary);
            string main = (text.Body ?? string.Empty).Trim();
            if (main.Length > 0 && !string.Equals(main, (text.Summary ?? string.Empty).Trim(), StringComparison.Ordinal))
            {
                body.AppendLine();
                body.AppendLine(main);
            }
            string notes = (text.Notes ?? string.Empty).Trim();
            if (notes.Length > 0)
            {
                body.AppendLine();
                body.AppendLine(notes);
            }
            if (Split(text.Flags).Any())
            {
                body.AppendLine();
                AddLine(body, Strings.Get("ApprovalQueue_Body_Flags"), LocalizeFlags(text.Flags));
            }
            if (text.HasMedia)
            {
                body.AppendLine();
                body.AppendLine(Strings.Get("ApprovalQueue_Body_HasMedia"));
            }
            return body.ToString().TrimEnd();
        }

        /// <summary>
        /// The spans to highlight: web addresses when the row is flagged for a link, and the
        /// summary itself when it is flagged as gibberish or a duplicate.
        /// </summary>
        public static IReadOnlyList<(int Start, int Length)> Highlights(string? text, string? flags, string? summary)
        {
            var spans = new List<(int Start, int Length)>();
            string shown = text ?? string.Empty;
            var set = new HashSet<string>(Split(flags), StringComparer.OrdinalIgnoreCase);
            if (shown.Length == 0 || set.Count == 0) return spans;
            if (set.Contains(PrayerJunkFlags.Link)) spans.AddRange(PrayerJunkFlags.LinkSpans(shown));
            string part = (summary ?? string.Empty).Trim();
            if (part.Length > 0 && (set.Contains(PrayerJunkFlags.Gibberish) || set.Contains(PrayerJunkFlags.Duplicate)))
            {
                int at = shown.IndexOf(part, StringComparison.Ordinal);
                if (at >= 0) spans.Add((at, part.Length));
            }
            return spans;
        }

        private static IEnumerable<string> Split(string? flags)
            => (flags ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(flag => flag.Trim()).Where(flag => flag.Length > 0);

        private static void AddLine(StringBuilder body, string label, string? value)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.Length > 0) body.AppendLine(label + ": " + text);
        }
    }
}
