using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// The wording and the email notice for a form that arrives from the
    /// church's website. Sermon forms rest in the forms inbox; every other
    /// kind is announced as a queue.
    /// </summary>
    public static class FormArrivalNotice
    {
        /// <summary>
        /// The caption the popup and the voice announcement read aloud.
        /// </summary>
        public static string Lead(string kind)
        {
            string label = string.IsNullOrWhiteSpace(kind) ? "Website form" : kind.Trim();
            // The check runs on the label after the "Website form" default is applied, so a blank
            // kind is never treated as a sermon.
            if (RestsInFormsInbox(label))
                return Strings.Get("FormArrival_SermonInbox");

            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("FormArrival_Queue"),
                label);
        }

        /// <summary>
        /// The wording used when a form arrives with no summary.
        /// </summary>
        public static string BlankDetail(string kind)
        {
            // A blank kind becomes empty here rather than "Website form". It only decides which
            // wording is chosen.
            string label = string.IsNullOrWhiteSpace(kind) ? string.Empty : kind.Trim();
            return Strings.Get(RestsInFormsInbox(label) ? "FormArrival_InboxBlank" : "FormArrival_QueueBlank");
        }

        /// <summary>
        /// Matches "Sermon" in any case, ignoring surrounding spaces, and treats null as not a
        /// sermon.
        /// </summary>
        public static bool RestsInFormsInbox(string kind) =>
            string.Equals((kind ?? string.Empty).Trim(), "Sermon", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Emails the church's notice address the form's kind and summary, so a
        /// form arriving with the Forms window at the back is still noticed.
        /// A form without a summary is mailed with the blank-form wording.
        /// Returns whether the message went out.
        /// </summary>
        public static bool TrySend(string kind, string summary)
        {
            string address = FormNoticeAddress.Current();
            // With no usable address, nothing is attempted and the result counts as not sent.
            if (address.Length == 0)
                return false;

            string label = string.IsNullOrWhiteSpace(kind) ? "Website form" : kind.Trim();
            string detail = string.IsNullOrWhiteSpace(summary) ? BlankDetail(kind) : summary.Trim();
            string body = Lead(kind) + "\r\n\r\n" + detail;

            try
            {
                // Blocks the calling thread until the send finishes. Any exception, including from
                // the wait, is logged and reported as not sent.
                return BrevoEmail.Instance
                    .SendChurchNotificationAsync("LorleVel™ website form: " + label, new List<string> { address }, body)
                    .GetAwaiter()
                    .GetResult();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A website form notice could not be sent.", ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Where a website form's notice is sent: the configured notice address,
    /// and failing that the church's ministry email. Kept apart from the
    /// settings source so the choice is testable without a database.
    /// </summary>
    public static class FormNoticeAddress
    {
        /// <summary>
        /// The configured notice address when it is one, otherwise the
        /// ministry email, otherwise nothing.
        /// </summary>
        public static string Resolve(string configured, string ministryEmail)
        {
            string address = (configured ?? string.Empty).Trim();
            // The ministry email is used only when the configured value fails the email check, not
            // just when it is blank.
            if (!GivingStatementBuilder.LooksLikeEmail(address))
                address = (ministryEmail ?? string.Empty).Trim();
            return GivingStatementBuilder.LooksLikeEmail(address) ? address : string.Empty;
        }

        public static string Current()
        {
            // A missing settings instance gives two nulls, which resolve to an empty address.
            var settings = FormApplicationSettings.Instance?.UserSettings;
            return Resolve(settings?.FormNoticeEmail, settings?.MinistryEmail);
        }
    }
}
