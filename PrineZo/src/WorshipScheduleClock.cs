/*
 * Decides, in local time, when weekly automatic work is due and which service date it targets. A
 * weekly window opens at a given weekday and time of day. AutomaticDue is true once now has
 * reached the latest window start and the last run, if any, came before that start. DecksReadyDue
 * asks for a rebuild when the newest deck is later than the last build.
 */
namespace PrineZo;
public static class WorshipScheduleClock
{
 public static readonly TimeSpan SaturdayAt=new(18,0,0);
 public static bool SaturdayEveningDue(DateTime localNow,DateTime? lastRunLocal)
  => AutomaticDue(localNow,lastRunLocal,DayOfWeek.Saturday,SaturdayAt);
 public static bool AutomaticDue(DateTime localNow,DateTime? lastRunLocal,DayOfWeek day,TimeSpan time)
 {
  var window=WindowStart(localNow,day,time);
  if(localNow<window)return false;
  return !lastRunLocal.HasValue||lastRunLocal.Value<window;
 }
 public static DateTime PlanDate(DateTime localNow,DayOfWeek buildDay)
 {
  // Saturday builds target the coming Sunday. Other days target that weekday on or after today: a
  // Wednesday build seen on a Monday gives two days ahead.
  if(buildDay==DayOfWeek.Saturday)return NextSunday(localNow);
  var offset=((int)buildDay-(int)localNow.DayOfWeek+7)%7;
  return localNow.Date.AddDays(offset);
 }
 public static bool DecksReadyDue(DateTime? newestDeckLocal,DateTime? lastBuildLocal)
 {
  if(!newestDeckLocal.HasValue)return false;
  return !lastBuildLocal.HasValue||newestDeckLocal.Value>lastBuildLocal.Value;
 }
 /// <summary>The first Sunday at or after a local moment.</summary>
 public static DateTime NextSunday(DateTime localNow)
 {
  var offset=((int)DayOfWeek.Sunday-(int)localNow.DayOfWeek+7)%7;
  return localNow.Date.AddDays(offset);
 }
 /// <summary>The start of the current weekly window, Saturday at 6 PM.</summary>
 public static DateTime WindowStart(DateTime localNow)
  => WindowStart(localNow,DayOfWeek.Saturday,SaturdayAt);
 public static DateTime WindowStart(DateTime localNow,DayOfWeek day,TimeSpan time)
 {
  if(time<TimeSpan.Zero)time=TimeSpan.Zero;
  // Times of a day or more are clamped to 23:59.
  if(time>=TimeSpan.FromDays(1))time=new TimeSpan(23,59,0);
  // Days back to the most recent matching weekday, counting today: on a Friday with a Saturday
  // window the offset is 6, so the window started last Saturday.
  var offset=((int)localNow.DayOfWeek-(int)day+7)%7;
  var priorDay=localNow.Date.AddDays(-offset);
  return priorDay.Add(time);
 }
}
