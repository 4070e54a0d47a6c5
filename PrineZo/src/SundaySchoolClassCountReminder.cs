using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PrineZo
{
    /// <summary>Checks every minute whether the volunteer-set reminder day and time have come, and then mails
    /// each teacher whose classes have no count yet a line naming those classes. Stays quiet when a pass
    /// is already running or the day was already claimed.</summary>
    public static class SundaySchoolClassCountReminder
    {
        private static System.Windows.Forms.Timer? _timer;
        private static int _running;

        public static void Start(Form main)
        {
            // Starting twice is ignored, so only one timer ever runs.
            if (main is null || _timer is not null)
            {
                return;
            }
            System.Windows.Forms.Timer timer = new() { Interval = 60 * 1000 };
            timer.Tick += (_, _) => Tick();
            timer.Start();
            _timer = timer;
            // One pass runs right away so a reminder due at start-up does not wait a minute.
            Tick();
        }

        public static void Stop()
        {
            System.Windows.Forms.Timer? timer = _timer;
            _timer = null;
            if (timer is null)
            {
                return;
            }
            timer.Stop();
            timer.Dispose();
        }

        private static void Tick()
        {
            // A slow pass can outlast the one-minute tick; this skips a tick instead of
            // overlapping passes.
            if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
            {
                return;
            }
            StartupSteps.RunOffUi("Sunday School class-count reminder", () =>
            {
                try
                {
                    Run(DateTime.Now);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Sunday School class-count reminder could not run.", ex);
                }
                finally
                {
                    // Cleared in finally so one failed pass does not block every later tick.
                    Interlocked.Exchange(ref _running, 0);
                }
            });
        }

        /// <summary>One reminder pass against the ministry's own data for <paramref name="now"/>. Does nothing
        /// when no reminder is due, no teacher list could be read, or the day was already claimed.</summary>
        public static void Run(DateTime now)
        {
            ClassCountSettings settings = SundaySchoolClassCountDatabase.Instance.ReadSettings();
            if (!SundaySchoolClassCountRules.ReminderDue(now, settings.RemindTeachers,
                (DayOfWeek)settings.RemindDay, settings.RemindMinutes, settings.LastRemindedOn))
            {
                return;
            }
            // Read before claiming the day: if the teacher list cannot be read, the day stays
            // unclaimed and the next tick tries again.
            IReadOnlyList<ClassCountReminderTarget>? targets = SundaySchoolClassCountDatabase.Instance.TeachersMissingCount(now.Date);
            if (targets is null)
            {
                return;
            }
            // The claim is made in the database so two copies of the program cannot both mail on
            // the same day.
            if (!SundaySchoolClassCountDatabase.Instance.TryClaimReminder(now.Date))
            {
                // Today was already claimed.
                return;
            }
            if (targets.Count == 0)
            {
                // Nobody is missing a count; the claim stands so this day never re-runs.
                return;
            }
            foreach (ClassCountReminderTarget target in targets)
            {
                // Teachers with no address or no listed classes are skipped without a message.
                if (string.IsNullOrWhiteSpace(target.Email) || target.Classes.Count == 0)
                {
                    continue;
                }
                string body = string.Format(CultureInfo.CurrentCulture, Strings.Get("ClassCount_MailBody"),
                    now.ToString("d", CultureInfo.CurrentCulture), string.Join(", ", target.Classes));
                try
                {
                    MinistryOutboundMail.SendToEach("Sunday School", new[] { target.Email },
                        Strings.Get("ClassCount_MailSubject"), body, null);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Sunday School class-count reminder was not emailed.", ex);
                }
            }
        }
    }
}
