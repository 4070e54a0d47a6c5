/*
 * Builds comparable text snapshots of a worship plan, along with the list lines used to pick a
 * saved plan. Fingerprint flattens the four count flags and every item's fields into one string,
 * so comparing a stored snapshot with a fresh one through Same shows whether the plan has been
 * edited. WorshipPlanList sorts and filters WorshipPlanSummary rows, whose display line is Caption
 * followed by a localized item count.
 */
using System.Globalization;
using System.Text;
namespace PrineZo;
public static class WorshipPlanDraft
{
 public static string Fingerprint(bool done,bool copies,bool streaming,bool other,IReadOnlyList<WorshipPlanItem>? items,string? pendingClock=null)
 {
  // The string opens with one character per flag: done and streaming only give "1010".
  var b=new StringBuilder(); b.Append(done?'1':'0'); b.Append(copies?'1':'0'); b.Append(streaming?'1':'0'); b.Append(other?'1':'0');
  // Each item starts on a new line with its fields split by the U+001F unit separator. Text is
  // trimmed, so whitespace-only edits leave the fingerprint unchanged, and a null item is written
  // as a default item. A start time that ServiceOrderClock cannot turn into minutes leaves an
  // empty field. Items are written in list order, so reordering alone changes the result.
  if(items!=null)for(var i=0;i<items.Count;i++){var x=items[i]??new WorshipPlanItem(); b.Append('\n'); b.Append(WorshipItemKinds.Normalize(x.Kind)); b.Append('\u001F'); b.Append((x.Title??string.Empty).Trim()); b.Append('\u001F'); b.Append((x.Note??string.Empty).Trim()); b.Append('\u001F'); b.Append(x.SongId.ToString(CultureInfo.InvariantCulture)); b.Append('\u001F'); b.Append(x.PersonId.ToString(CultureInfo.InvariantCulture)); b.Append('\u001F'); b.Append((x.Scripture??string.Empty).Trim()); b.Append('\u001F'); b.Append((x.SongKey??string.Empty).Trim()); b.Append('\u001F'); b.Append(x.ArrangementId.ToString(CultureInfo.InvariantCulture)); b.Append('\u001F'); b.Append((x.CcliNumber??string.Empty).Trim()); b.Append('\u001F'); var minutes=ServiceOrderClock.ToMinutes(x.StartTime); if(minutes.HasValue)b.Append(minutes.Value.ToString(CultureInfo.InvariantCulture)); b.Append('\u001F'); b.Append(WorshipVideo.ToJson(x.Video)); b.Append('\u001F'); b.Append(x.ItemJson ?? string.Empty); b.Append('\u001F'); b.Append(x.GeneratedDeckId.ToString(CultureInfo.InvariantCulture)); b.Append('\u001F'); b.Append(x.DurationSeconds.ToString(CultureInfo.InvariantCulture));}
  // A non-blank pending clock text is added as its own last line, so a typed but uncommitted time
  // also counts as a difference.
  var pending=(pendingClock??string.Empty).Trim(); if(pending.Length>0){b.Append('\n');b.Append(pending);}
  return b.ToString();
 }
 /// <summary>
 /// The date uses the fixed M/d/yyyy pattern. A blank service name gives only the date; otherwise
 /// it reads "name, date".
 /// </summary>
 public static string Caption(string? service,DateTime day){var name=(service??string.Empty).Trim(); var date=day.Date.ToString("M/d/yyyy",CultureInfo.CurrentCulture); return name.Length==0?date:name+", "+date;}
 /// <summary>
 /// Ordinal comparison where null and empty count as equal.
 /// </summary>
 public static bool Same(string? baseline,string? current)=>string.Equals(baseline??string.Empty,current??string.Empty,StringComparison.Ordinal);
}
public sealed class WorshipPlanSummary
{
 public int PlanId{get;init;} public DateTime ServiceDate{get;init;} public string ServiceName{get;init;}=string.Empty; public int ItemCount{get;init;}
 public string Line=>WorshipPlanList.Line(ServiceDate,ServiceName,ItemCount);
 public override string ToString()=>Line;
}
public static class WorshipPlanList
{
 /// <summary>
 /// Copies the input and sorts by calendar day, newest first, ignoring time of day; plans on the
 /// same day are ordered by name, case-insensitively.
 /// </summary>
 public static List<WorshipPlanSummary> NewestFirst(IEnumerable<WorshipPlanSummary>? plans){var result=new List<WorshipPlanSummary>(); if(plans!=null)result.AddRange(plans); result.Sort((left,right)=>{var cmp=right.ServiceDate.Date.CompareTo(left.ServiceDate.Date); return cmp!=0?cmp:string.Compare(left.ServiceName,right.ServiceName,StringComparison.OrdinalIgnoreCase);}); return result;}
 public static List<WorshipPlanSummary> Filter(IEnumerable<WorshipPlanSummary>? plans,string? query)
 {
  var result=new List<WorshipPlanSummary>(); if(plans==null)return result;
  var text=(query??string.Empty).Trim();
  foreach(var plan in plans)
  {
   if(plan==null)continue;
   // A plan is kept when the query appears in its display line or its service name, ignoring case;
   // a blank query keeps every non-null plan.
   if(text.Length>0 && !plan.Line.Contains(text,StringComparison.OrdinalIgnoreCase) && !(plan.ServiceName??string.Empty).Contains(text,StringComparison.OrdinalIgnoreCase))continue;
   result.Add(plan);
  }
  return result;
 }
 /// <summary>
 /// A count of exactly 1 uses the singular resource; any other count, including 0, is formatted
 /// into the plural resource.
 /// </summary>
 public static string Line(DateTime day,string? service,int count){var caption=WorshipPlanDraft.Caption(service,day); var items=count==1?Strings.Get("Worship_LoadPlanItem"):string.Format(CultureInfo.CurrentCulture,Strings.Get("Worship_LoadPlanItems"),count.ToString(CultureInfo.CurrentCulture)); return caption+" — "+items;}
}
