/*
 * Runs once at startup over the service plans of the last fourteen days and marks finished
 * services done. For each plan, WorshipServiceDone.Decide receives the time, the ministry service
 * times and whether the done memory already holds the plan, and answers Remember, Mark or
 * something else. Remember only records the id. Mark sets the plan's done flag and counts, saves
 * the plan, records the id, logs the result and queues a notice. The memory file is written once
 * after the loop, and only if an id was added. The queued notices then go to the planner through
 * the given form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Startup pass over the recent service plans that marks finished services done.
    /// </summary>
    public static class WorshipServiceDoneRunner
    {
        public static void Run(DateTime nowLocal, Form ui)
        {
            // Nothing runs while ScreenCheckSession.IsActive is set.
            if (ScreenCheckSession.IsActive)
            {
                return;
            }
            try
            {
                // The range runs from the date fourteen days back through today's date, with times
                // dropped.
                DateTime from = nowLocal.Date.AddDays(-14);
                List<WorshipPlan> plans = WorshipPlannerDatabase.Instance.PlansBetween(from, nowLocal.Date);
                WorshipPlan latest = WorshipPlannerDatabase.Instance.LatestDone();
                string ministry = ReadMinistryTimes();
                WorshipServiceDoneMemory memory = WorshipServiceDoneMemory.Load();
                bool changed = false;
                List<WorshipAutoDoneNotice> notices = new List<WorshipAutoDoneNotice>();

                foreach (WorshipPlan plan in plans)
                {
                    WorshipServiceDoneAction action = WorshipServiceDone.Decide(
                        plan, nowLocal, ministry, memory.Contains(plan.PlanId), latest);
                    if (action.Kind == WorshipServiceDoneKind.Remember)
                    {
                        // Because of |=, changed stays true once any Remember call has added a new
                        // id.
                        changed |= memory.Remember(plan.PlanId);
                        continue;
                    }
                    // Any other decision leaves the plan untouched.
                    if (action.Kind != WorshipServiceDoneKind.Mark)
                    {
                        continue;
                    }

                    plan.Done = true;
                    plan.CountCopies = action.Counts.Copies;
                    plan.CountStreaming = action.Counts.Streaming;
                    plan.CountOther = action.Counts.Other;
                    // On a failed save the plan is not remembered, so a later run decides about it
                    // again.
                    if (!WorshipPlannerDatabase.Instance.SavePlan(plan))
                    {
                        SimpleFileLogger.LogWarning(
                            "Could not mark the worship plan done: " + plan.ServiceName + " on "
                            + plan.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".");
                        continue;
                    }
                    // The id is recorded only after the plan's save succeeded.
                    changed |= memory.Remember(plan.PlanId);
                    SimpleFileLogger.LogInfo(
                        "Marked the worship plan done after the service window: " + plan.ServiceName + " on "
                        + plan.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ". CCLI song uses were recorded.");
                    // Missing CCLI titles only add a warning; the plan stays marked.
                    if (action.MissingCcliTitles.Count > 0)
                    {
                        SimpleFileLogger.LogWarning(Strings.Get("Worship_MissingCcli") + " " + string.Join(", ", action.MissingCcliTitles));
                    }
                    notices.Add(new WorshipAutoDoneNotice(
                        plan.PlanId, plan.CountCopies, plan.CountStreaming, plan.CountOther,
                        action.MissingCcliTitles.Count > 0));
                }

                // Ids added before an exception are not written, because the catch skips this
                // save.
                if (changed)
                {
                    memory.Save();
                }
                ShowOnPlanner(ui, notices);
            }
            catch (Exception caught)
            {
                // A failure is logged rather than thrown, so the rest of startup is not stopped.
                SimpleFileLogger.LogError("A finished worship plan was not marked done.", caught);
            }
        }

        private static string ReadMinistryTimes()
        {
            try
            {
                // A null setting becomes an empty string, and so does a failed read, so Decide is
                // never given null.
                return PrineZo.Properties.Settings.Default.MinistryServiceTimes ?? string.Empty;
            }
            catch (Exception caught)
            {
                SimpleFileLogger.LogError("Could not read ministry service times for the worship plan.", caught);
                return string.Empty;
            }
        }

        private static void ShowOnPlanner(Form ui, List<WorshipAutoDoneNotice> notices)
        {
            // Notices are dropped when there are none or when the form is gone or has no window
            // handle yet.
            if (notices.Count == 0 || ui == null || ui.IsDisposed || !ui.IsHandleCreated)
            {
                return;
            }
            // The delegate works on its own array, separate from the caller's list.
            WorshipAutoDoneNotice[] copy = notices.ToArray();
            StartupSteps.OnUi(ui, delegate
            {
                foreach (WorshipAutoDoneNotice notice in copy)
                {
                    // One notice per plan that was marked, in the order they were marked.
                    FormWorshipPlanner.ShowAutoDone(
                        notice.PlanId, notice.Copies, notice.Streaming, notice.Other, notice.MissingCcli);
                }
            });
        }
    }
}
