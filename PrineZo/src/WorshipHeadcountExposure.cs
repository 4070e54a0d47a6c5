using System.Globalization;

namespace PrineZo;

/// <summary>The headcount lines other screens show: the year's Sunday mornings, and the last Sunday at a glance.</summary>
public static class WorshipHeadcountExposure
{
    /// <summary>Average, high and low of a year's Sunday-morning counts; empty when none were counted or they cannot be read.</summary>
    public static string YearLine(int year)
    {
        if (year < 1 || year > 9999) return string.Empty;
        try
        {
            var rows = WorshipHeadcountDatabase.Instance.ListRange(new DateTime(year, 1, 1), new DateTime(year, 12, 31), WorshipServiceKeys.SundayMorning);
            return WorshipServiceHeadcountRules.YearLine(year, rows);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The year's worship headcount could not be read.", ex);
            return string.Empty;
        }
    }

    /// <summary>The most recent Sunday (today when it is Sunday): in person, Sunday school and online.</summary>
    public static string DashboardLine(DateTime today)
    {
        DateTime sunday = WorshipServiceHeadcountRules.PreviousSunday(today);
        int? inPerson = null;
        string school = string.Empty;
        string online = string.Empty;
        try
        {
            inPerson = WorshipHeadcountDatabase.Instance.SumInPerson(sunday);
            int? viewers = WorshipHeadcountDatabase.Instance.SumOnline(sunday);
            online = viewers.HasValue
                ? viewers.Value.ToString(CultureInfo.CurrentCulture)
                : WorshipServiceHeadcountRules.ReasonText(WorshipHeadcountDatabase.Instance.OnlineReason(sunday), string.Empty);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The worship headcount could not be read for the dashboard.", ex);
        }
        try
        {
            school = SundaySchoolClassCountRules.SlideLine(SundaySchoolClassCountDatabase.Instance.Coverage(sunday, out _, out _));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The Sunday school count could not be read for the dashboard.", ex);
        }
        return WorshipServiceHeadcountRules.DashboardLine(sunday, inPerson, school, online);
    }
}
