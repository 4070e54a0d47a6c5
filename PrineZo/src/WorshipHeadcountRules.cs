using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    /// <summary>The worship services a headcount is kept for, by their stored keys.</summary>
    public static class WorshipServiceKeys
    {
        public const string SundayMorning = "sunday-morning";
        public const string SundayEvening = "sunday-evening";
        public const string Wednesday = "wednesday";

        /// <summary>Every service, in the order the screens and reports list them.</summary>
        public static IReadOnlyList<string> All { get; } = new[] { SundayMorning, SundayEvening, Wednesday };

        public static bool IsKnown(string key)
        {
            return key == SundayMorning || key == SundayEvening || key == Wednesday;
        }

        /// <summary>The service's name on screen; an unknown key is shown as the morning service.</summary>
        public static string Label(string key)
        {
            if (key == SundayEvening) return Strings.Get("Headcount_ServiceEvening");
            if (key == Wednesday) return Strings.Get("Headcount_ServiceWednesday");
            return Strings.Get("Worship_DefaultService");
        }
    }

    /// <summary>The rules for a typed headcount and for which Sunday a week's announcements report.</summary>
    public static class WorshipHeadcountRules
    {
        /// <summary>The largest count accepted; the slides and reports read at most seven characters.</summary>
        public const int Maximum = 100000;

        /// <summary>
        /// A whole, non-negative count up to <see cref="Maximum"/>, as typed or read from a slide:
        /// digits with optional thousands commas ("1,204"). Signs, decimals and words fail.
        /// </summary>
        public static bool TryParse(string text, out int count)
        {
            count = 0;
            string trimmed = (text ?? string.Empty).Trim();
            if (trimmed.Length == 0) return false;
            if (!int.TryParse(trimmed, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out int parsed)) return false;
            if (parsed < 0 || parsed > Maximum) return false;
            count = parsed;
            return true;
        }

        /// <summary>
        /// The service a week's announcements report: the last Sunday before the given day. The
        /// announcements for Sunday the 14th report Sunday the 7th; on a Wednesday, the Sunday just gone.
        /// </summary>
        public static DateTime ReportedService(DateTime day)
        {
            DateTime result = day.Date.AddDays(-1);
            while (result.DayOfWeek != DayOfWeek.Sunday)
            {
                result = result.AddDays(-1);
            }
            return result;
        }
    }
}
