using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// The launcher's thin view of <see cref="PresentationPullRules"/>: day names and HH:mm, the
    /// same strings the settings file stores, with the rules decided once.
    /// </summary>
    public static class PresentationPullClock
    {
        public static IReadOnlyList<DayOfWeek> Days(IEnumerable<string> names)
        {
            var days = new List<DayOfWeek>();
            if (names != null)
            {
                foreach (var name in names)
                {
                    // Names are matched case-insensitively and duplicates dropped; "sunday,
                    // Sunday" yields one day.
                    if (Enum.TryParse(name?.Trim(), true, out DayOfWeek day) && !days.Contains(day))
                        days.Add(day);
                }
            }
            // No valid name at all falls back to the rule defaults rather than an empty schedule.
            return days.Count == 0 ? PresentationPullRules.DefaultDays : days;
        }

        public static TimeSpan Time(string text)
        {
            // Seconds are dropped: "07:30:45" gives 07:30. Values of a day or more fail the range
            // test.
            if (TimeSpan.TryParse(text?.Trim(), CultureInfo.InvariantCulture, out var time) && time >= TimeSpan.Zero && time < TimeSpan.FromDays(1))
                return new TimeSpan(time.Hours, time.Minutes, 0);
            // Second chance for culture forms such as "7:30 PM", read in the current culture.
            if (DateTime.TryParse(text?.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var local))
                return new TimeSpan(local.Hour, local.Minute, 0);
            return PresentationPullRules.DefaultPullTime;
        }
    }

    /// <summary>
    /// What the launcher does with a published package, decided from the two axes the PC owns.
    /// Pure, so the choice can be tested without a live Pro.
    /// </summary>
    public static class PresentationLaunchChoice
    {
        /// <summary>
        /// What to do about Pro: (show the restart banner, poll for the API, show the frozen-copy
        /// screen because the API is not up).
        /// </summary>
        public static (bool Announce, bool Poll, bool FallbackOnQuit) Plan(string software, string method, bool apiUp)
        {
            var pc = LorleVel.HostedDb.PresentationPcSoftware.Canonical(software);
            // A LorleVel-only church: nothing is announced, awaited, or held.
            if (string.Equals(pc, "LorleVel", StringComparison.Ordinal))
                return (false, false, false);
            // Any other software still shows the frozen-copy screen when Pro is quit.
            if (!string.Equals(pc, "ProPresenter", StringComparison.Ordinal))
                return (false, false, true);
            var modern = LorleVel.HostedDb.PresentationProMethod.Canonical(method) == "PackagedPro";
            // Only the PackagedPro method announces a restart; polling and the fallback are exact
            // opposites of whether the API is up.
            return (modern, apiUp, !apiUp);
        }
    }

    /// <summary>
    /// What the service PC's menu still offers, as one decision with two consumers: the windows
    /// (which hide the rows) and the tests (which assert the decision rather than the layout).
    /// </summary>
    public static class PresentationMenuPolicy
    {
        /// <summary>
        /// The buttons this window's action panel hides, by designer name.
        ///
        /// Hidden rather than removed, so a layout pass can put one of these back without
        /// re-deciding it.
        /// </summary>
        public static readonly string[] HiddenButtons = { "ButtonPeople", "ButtonDirectory", "ButtonOffering", "ButtonExpenses", "ButtonSettings", "ButtonSundaySchoolClasses", "ButtonMainNotifications", "ButtonMainChildCheckin", "ButtonMainFacilities", "ButtonDeveloper", "ButtonChurchClerk", "ButtonFeedback", "ButtonChangePassword", "ButtonLogIn" };

        /// <summary>
        /// Exact, case-sensitive match; a null name is never hidden.
        /// </summary>
        public static bool Hides(string buttonName)
        {
            foreach (var name in HiddenButtons)
            {
                if (string.Equals(name, buttonName, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }
    }
}
