/*
 * Rules for when a person's name is complete enough to save or list. These methods map missing
 * first or last names to resource keys, user messages and log phrases. AllowSave is the gate: it
 * returns false and logs a warning when a name is incomplete. SkippedSummary formats the lines
 * skipped during an import into a capped block of text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    public static class PersonNameRules
    {
        /// <summary>
        /// The largest number of skipped-import lines that SkippedSummary prints one by one.
        /// </summary>
        public const int SummaryLines = 25;

        public static bool FirstMissing(string firstName)
        {
            return string.IsNullOrWhiteSpace(firstName);
        }

        public static bool LastMissing(string lastName)
        {
            return string.IsNullOrWhiteSpace(lastName);
        }

        public static bool IsComplete(string firstName, string lastName)
        {
            return !FirstMissing(firstName) && !LastMissing(lastName);
        }

        /// <summary>
        /// Returns a resource key for Strings.Get, checking the both-missing case first. It returns
        /// null when both names are present.
        /// </summary>
        public static string MissingKey(string firstName, string lastName)
        {
            bool first = FirstMissing(firstName);
            bool last = LastMissing(lastName);
            if (first && last) return "PersonName_MissingBoth";
            if (first) return "PersonName_MissingFirst";
            if (last) return "PersonName_MissingLast";
            return null;
        }

        public static string Message(string firstName, string lastName)
        {
            string key = MissingKey(firstName, lastName);
            // Null passes through, so callers can treat a null message as "the name is fine".
            return key == null ? null : Strings.Get(key);
        }

        /// <summary>
        /// English phrases for the log only; they are not localised, unlike Message.
        /// </summary>
        public static string MissingForLog(string firstName, string lastName)
        {
            bool first = FirstMissing(firstName);
            bool last = LastMissing(lastName);
            if (first && last) return "first and last name";
            if (first) return "first name";
            if (last) return "last name";
            return string.Empty;
        }

        public static bool AllowSave(string firstName, string lastName, string where,
            int personId = 0, bool allowBlankLast = false)
        {
            if (IsComplete(firstName, lastName)) return true;
            // With allowBlankLast set, a person with a first name and no last name may still be
            // saved. A missing first name is never allowed.
            if (allowBlankLast && !FirstMissing(firstName) && LastMissing(lastName)) return true;
            string who = personId > 0 ? "person " + personId : "a new person";
            // For example, where "Import", id 0 and both names blank log "Import: refused to save
            // a new person with no first and last name."
            SimpleFileLogger.LogWarning(where + ": refused to save " + who + " with no " + MissingForLog(firstName, lastName) + ".", null);
            return false;
        }

        public static string SkippedSummary(IReadOnlyCollection<string> lines)
        {
            if (lines == null || lines.Count == 0) return string.Empty;
            string detail = string.Join(Environment.NewLine, lines.Take(SummaryLines));
            // With 30 lines, 25 are listed and the "more" line is formatted with 5.
            string more = lines.Count > SummaryLines
                ? Environment.NewLine + string.Format(CultureInfo.CurrentCulture, Strings.Get("PersonName_ImportMore"), lines.Count - SummaryLines)
                : string.Empty;
            // The block starts with two line breaks so it can be appended straight after other
            // message text. The header is formatted with the full count, not the shown count.
            return Environment.NewLine + Environment.NewLine
                + string.Format(CultureInfo.CurrentCulture, Strings.Get("PersonName_ImportSkipped"), lines.Count)
                + Environment.NewLine + detail + more;
        }

        public static bool IsListable(string firstName, string preferredName, string lastName)
        {
            // A preferred name can stand in for the first name, but a last name is always
            // required.
            bool hasGiven = !string.IsNullOrWhiteSpace(firstName) || !string.IsNullOrWhiteSpace(preferredName);
            return hasGiven && !string.IsNullOrWhiteSpace(lastName);
        }
    }
}
