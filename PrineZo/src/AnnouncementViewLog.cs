/*
 * Builds and recognizes the log message written when View Announcements finds no PDF yet;
 * MissingPdf starts with Lead so IsExpected can spot such a message later by an ordinal substring
 * match.
 */
using System;
using System.Text;

namespace PrineZo
{
    /// <summary>Describes the PDF step before the exporter runs.</summary>
    public static class AnnouncementViewLog
    {
        public const string Lead = "The announcements PDF has not been created yet.";

        public static bool IsExpected(string? message)
        {
            return (message ?? string.Empty).Contains(Lead, StringComparison.Ordinal);
        }

        /// <summary>
        /// Null paths print empty, a blank screen or user prints a placeholder, and the last line
        /// carries no trailing newline.
        /// </summary>
        public static string MissingPdf(
            string powerPointPath,
            string pdfPath,
            string? screen,
            string? user)
        {
            var text = new StringBuilder();
            text.AppendLine(Lead);
            text.AppendLine("View Announcements asked whether to create the PDF.");
            text.Append("PowerPoint: ").AppendLine(powerPointPath ?? string.Empty);
            text.Append("Expected PDF: ").AppendLine(pdfPath ?? string.Empty);
            text.AppendLine("PDF exists: False");
            text.Append("Screen: ")
                .AppendLine(string.IsNullOrWhiteSpace(screen) ? "(none)" : screen.Trim());
            text.Append("User: ")
                .Append(string.IsNullOrWhiteSpace(user) ? "(not signed in)" : user.Trim());
            return text.ToString();
        }
    }
}
