using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Polls;

namespace PrineZo
{
    /// <summary>
    /// Keeps the local copy of open polls' votes up to date with the church website, where members
    /// answer. Every few minutes, off the UI thread, each open poll (and one closed within the last
    /// day, to catch late answers) has its website votes pulled and put in place of the local copy.
    /// A failed pull leaves the local copy as it was.
    /// </summary>
    public static class PollRunner
    {
        /// <summary>Minutes between pulls.</summary>
        public const int IntervalMinutes = 5;

        private static System.Windows.Forms.Timer? _timer;
        private static int _running;

        public static void Start(Form main)
        {
            if (main is null || _timer is not null)
                return;

            var timer = new System.Windows.Forms.Timer { Interval = IntervalMinutes * 60 * 1000 };
            timer.Tick += (_, _) => Tick(main);
            timer.Start();
            _timer = timer;
        }

        public static void Stop()
        {
            System.Windows.Forms.Timer? timer = _timer;
            _timer = null;
            if (timer is null)
                return;
            timer.Stop();
            timer.Dispose();
        }

        /// <summary>Whether a poll's votes are still worth pulling at <paramref name="nowUtc"/>.</summary>
        public static bool WantsVotes(EmailPollSummary poll, DateTime nowUtc)
        {
            if (poll == null || poll.PollId <= 0)
                return false;
            string state = EmailPollRules.Lifecycle(poll.Status, poll.OpensAtUtc, poll.ClosesAtUtc, nowUtc);
            if (state == EmailPollRules.StatusOpen)
                return true;
            return state == EmailPollRules.StatusClosed
                && poll.ClosesAtUtc.HasValue
                && nowUtc - poll.ClosesAtUtc.Value <= TimeSpan.FromDays(1);
        }

        private static void Tick(Form main)
        {
            // One pass at a time; a tick during a pass is dropped.
            if (main.IsDisposed || Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                return;
            StartupSteps.RunOffUi("Poll votes", PullAsync);
        }

        private static async Task PullAsync()
        {
            try
            {
                string siteBase = ChurchTenantService.Instance.AnnouncementsApiUrl;
                string apiKey = ChurchSecretStore.ReadActive("announcements-api-key");
                if (EmailPollSync.SiteRoot(siteBase).Length == 0 || string.IsNullOrWhiteSpace(apiKey))
                    return;

                DateTime now = DateTime.UtcNow;
                foreach (EmailPollSummary poll in EmailPollStore.List())
                {
                    if (!WantsVotes(poll, now))
                        continue;
                    var votes = await EmailPollWebsite.PullVotesAsync(siteBase, apiKey, poll.PollId).ConfigureAwait(false);
                    if (votes != null)
                        EmailPollStore.ReplaceVotes(poll.PollId, votes);
                }

                // A poll saved with Remind on is mailed again to its waiting people in its last day.
                foreach (int pollId in EmailPollStore.ReminderPollIds())
                {
                    EmailPollRecord record = EmailPollStore.Get(pollId);
                    if (record != null && EmailPollRules.ReminderIsDue(record.Definition.RemindBeforeClose, false, record.Definition.ClosesAtUtc, now))
                        await Forms.FormEmailPollResults.SendReminderAsync(record, EmailPollStore.Votes(pollId)).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Poll votes were not pulled from the website.", ex);
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        }
    }
}
