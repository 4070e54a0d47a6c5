/*
 * Plain data holders: a suggested count for one service date, and a report that carries rows,
 * weekly and monthly periods and summary figures.
 */
namespace PrineZo;
public sealed class WorshipCountSuggestion
{
    public DateTime Date{get;init;}
    public string ServiceKey{get;init;}="sunday-morning";
    public string CampusKey{get;init;}="";
    public int InPerson{get;init;}
    /// <summary>
    /// Nullable, unlike InPerson, so a missing online figure stays distinct from zero.
    /// </summary>
    public int? OnlineViewers{get;init;}
    public string Source{get;init;}="";
}
public sealed class WorshipHeadcountReport
{
    /// <summary>
    /// Lists default to empty arrays, so callers can enumerate without null checks.
    /// </summary>
    public IReadOnlyList<WorshipServiceRecord> Rows{get;init;}=Array.Empty<WorshipServiceRecord>();
    public IReadOnlyList<WorshipHeadcountPeriod> Weeks{get;init;}=Array.Empty<WorshipHeadcountPeriod>();
    public IReadOnlyList<WorshipHeadcountPeriod> Months{get;init;}=Array.Empty<WorshipHeadcountPeriod>();
    /// <summary>
    /// These three may be null, so a report can lack an average, highest or lowest row.
    /// </summary>
    public double? Average{get;init;}
    public WorshipServiceRecord? Highest{get;init;}
    public WorshipServiceRecord? Lowest{get;init;}
    public int ThisTotal{get;init;}
    public int PriorTotal{get;init;}
    /// <summary>
    /// A separate flag, so a zero PriorTotal can be told apart from no counts at all.
    /// </summary>
    public bool PriorHasCounts{get;init;}
    public double? ThisAverage{get;init;}
    public double? PriorAverage{get;init;}
}
/// <summary>
/// Average is stored rather than computed from Total and Services.
/// </summary>
public readonly record struct WorshipHeadcountPeriod(DateTime Start,int Total,int Services,double Average);
