/*
 * Raises an urgent staff alert along two independent paths: an email to the ministry address from
 * settings, and a notification to every group whose name StaffGroupMatch accepts. Send normalizes
 * the subject and body, logs the alert, then starts both paths in turn. Each path catches and logs
 * its own failures, so a failed email does not stop the group send. Neither path waits for
 * delivery: the sends run as tasks whose outcome is only logged by a continuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Reaches the church staff when a booth is in trouble. Sends a plain
/// message to the ministry email and to every notification group whose name
/// reads as Staff, as decided by <see cref="StaffGroupMatch"/>.
/// </summary>
public static class BoothStaffNotice
{
    public static void Send(string subject, string body)
    {
        // A blank subject becomes the localized default. A blank body falls back to the subject
        // line, so "Projector down" with an empty body sends "Projector down" as the text.
        string line = string.IsNullOrWhiteSpace(subject)
            ? Strings.Get("BoothAlert_StaffSubject") : subject.Trim();
        string text = string.IsNullOrWhiteSpace(body) ? line : body.Trim();
        SimpleFileLogger.LogInfo("Staff urgent alert: " + line);
        TryMinistryEmail(line, text);
        TryStaffGroups(text);
    }

    private static void TryMinistryEmail(string subject, string body)
    {
        try
        {
            string to = (Properties.Settings.Default.MinistryEmail ?? string.Empty).Trim();
            // Rejects an address with no '@' or with '@' as its first character, so "@church.org"
            // is skipped while "a@b" is tried.
            if (to.IndexOf('@') < 1)
            {
                SimpleFileLogger.LogInfo("Staff urgent alert had no ministry email.");
                return;
            }
            Task<bool> send = BrevoEmail.Instance.SendChurchNotificationAsync(
                subject, new List<string> { to }, body, false, false);
            // The continuation runs on the thread pool after Send has returned, and logs a faulted
            // task, a false result or acceptance.
            send.ContinueWith(finished =>
            {
                if (finished.IsFaulted)
                {
                    SimpleFileLogger.LogError("Staff urgent alert email failed.", finished.Exception);
                    return;
                }
                SimpleFileLogger.LogInfo(finished.Result
                    ? "Staff urgent alert emailed the ministry address."
                    : "Staff urgent alert email was not accepted.");
            }, TaskScheduler.Default);
            SimpleFileLogger.LogInfo("Staff urgent alert email started.");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Staff urgent alert email failed.", ex);
        }
    }

    private static void TryStaffGroups(string body)
    {
        try
        {
            var names = new List<string>();
            // Only the second item of each group choice is handed to the matcher.
            foreach (var pair in NotificationsDatabase.Instance.ListGroupChoices())
            {
                names.Add(pair.Item2);
            }
            var targets = StaffGroupMatch.Choose(names);
            if (targets.Count == 0)
            {
                SimpleFileLogger.LogInfo("Staff urgent alert found no Staff notification group.");
                return;
            }
            var form = FormNotifications.Instance;
            var send = form.SendNotificationsAsync(
                false, targets.ToArray(), body, true, true, false);
            send.ContinueWith(finished =>
            {
                if (finished.IsFaulted)
                {
                    SimpleFileLogger.LogError(
                        "Staff urgent alert was not sent to the Staff group.",
                        finished.Exception);
                }
            }, TaskScheduler.Default);
            SimpleFileLogger.LogInfo(
                "Staff urgent alert started for " + string.Join(", ", targets) + ".");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Staff urgent alert was not sent to the Staff group.", ex);
        }
    }
}
