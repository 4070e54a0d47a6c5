using System;
using System.Globalization;

namespace PrineZo
{
    // Shows the headcount as "Children: N - Attendees: M" on the ProPresenter
    // stage display when the Settings toggle is on.
    public static class StageHeadcount
    {
        /// <summary>True only when ProPresenter is selected and the toggle is on. Both are needed.</summary>
        public static bool ShouldPublish(bool proPresenterSelected, bool enabled)
        {
            return proPresenterSelected && enabled;
        }

        /// <summary>Stage text, "Children: 2 - Attendees: 3".</summary>
        public static string Format(int children, int attendees)
        {
            // Negative counts are shown as zero, so a bad count never puts a minus sign on stage.
            if (children < 0) children = 0;
            if (attendees < 0) attendees = 0;
            // Both numbers are formatted in the current culture, matching the format call, so
            // separators follow the operator's locale.
            return string.Format(CultureInfo.CurrentCulture, Strings.StageHeadcount_Message,
                children.ToString(CultureInfo.CurrentCulture), attendees.ToString(CultureInfo.CurrentCulture));
        }

        // Never throws to the caller: a ProPresenter hiccup must not undo someone's check-in.
        /// <summary>Reads today's count and pushes it to ProPresenter when the toggle is on.</summary>
        public static void RequestUpdate()
        {
            // Returns before the database is touched, so a check-in with the toggle off costs no
            // query.
            if (!ShouldPublish(PresentationSoftware.IsProPresenter, ProPresenterSettings.HeadcountEnabled)) return;

            int children, attendees;
            if (!PrineZoDatabase.Instance.TryCountStageHeadcount(out children, out attendees))
            {
                SimpleFileLogger.LogError("Stage headcount could not be read.");
                return;
            }
            string text = Format(children, attendees);
            // Fire and forget: the check-in path never waits on ProPresenter, and SendAsync logs
            // its own failures instead of throwing.
            _ = SendAsync(text);
        }

        /// <summary>Clears the headcount from the stage display.</summary>
        public static async System.Threading.Tasks.Task ClearAsync(ProPresenterClient client)
        {
            string actor = ProPresenterSettings.ActorName();
            try
            {
                await client.ClearStageMessageAsync().ConfigureAwait(false);
                SimpleFileLogger.LogInfo("Stage headcount cleared by " + actor + ".");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Stage headcount clear failed.", ex);
                // Unlike the headcount send, a failed clear is rethrown so the caller can tell the
                // operator.
                throw;
            }
        }

        private static async System.Threading.Tasks.Task SendAsync(string text)
        {
            string actor = ProPresenterSettings.ActorName();
            try
            {
                string host;
                // A blank host is logged and skipped, with no client created and nothing thrown.
                if (!ProPresenterClient.TryNormalizeHost(ProPresenterSettings.Host, out host))
                {
                    SimpleFileLogger.LogError("Stage headcount was not sent because the ProPresenter host is blank.");
                    return;
                }
                // A fresh client per send, disposed after it, so no connection outlives one
                // update.
                using (var client = new ProPresenterClient(host, ProPresenterSettings.Port))
                {
                    await client.ShowStageMessageAsync(text).ConfigureAwait(false);
                    SimpleFileLogger.LogInfo("Stage headcount updated to \"" + text + "\" by " + actor + ".");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Stage headcount update failed.", ex);
            }
        }
    }
}
