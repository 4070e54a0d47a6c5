/*
 * Data models for songs, arrangements, attached files, plan items and plans, plus helpers that
 * move plans to and from bulletin items and check scripture references. ScripturePlanReference
 * matches "Book chapter:start[-end]" text. WorshipPlanBulletinFeed turns plan items into bulletin
 * rows in sort order. WorshipChurchTemplate goes the other way, guessing each item's kind from
 * keywords in its title.
 */
using System.Globalization;
namespace PrineZo;
public sealed class WorshipSong{public int SongId{get;set;}public string Title{get;set;}=string.Empty;public string Author{get;set;}=string.Empty;public string CcliNumber{get;set;}=string.Empty;public string Copyright{get;set;}=string.Empty;public string SongKey{get;set;}=string.Empty;public string Notes{get;set;}=string.Empty;public string Lyrics{get;set;}=string.Empty;public string StageChords{get;set;}=string.Empty;public bool ShowChords{get;set;}=true;public string SlideStyle{get;set;}=string.Empty;public DateTime? LastUsed{get;set;}public bool Removed{get;set;}}
public sealed class SongArrangement{public int ArrangementId{get;set;}public int SongId{get;set;}public string Name{get;set;}=string.Empty;public string SongKey{get;set;}=string.Empty;public int? Bpm{get;set;}public string Notes{get;set;}=string.Empty;}
public sealed class ArrangementFile{public int FileId{get;set;}public int ArrangementId{get;set;}public string Label{get;set;}=string.Empty;public string FileName{get;set;}=string.Empty;public string MimeType{get;set;}=string.Empty;public long Size{get;set;}}
public sealed class WorshipPlanItem
{
 public int ItemId{get;set;}public int SortOrder{get;set;}public int SongId{get;set;}public int PersonId{get;set;}public int ArrangementId{get;set;}
 public string Kind{get;set;}=WorshipItemKinds.Other;public string Title{get;set;}=string.Empty;public string Note{get;set;}=string.Empty;
 public string Scripture{get;set;}=string.Empty;public string SongKey{get;set;}=string.Empty;
 public string CcliNumber{get;set;}=string.Empty;
 public TimeSpan? StartTime{get;set;}
 public WorshipVideo? Video{get;set;}
 public string ItemJson{get;set;}=string.Empty;
 public int GeneratedDeckId{get;set;}
 public int DurationSeconds{get;set;}
}
public sealed class WorshipPlan{public int PlanId{get;set;}public DateTime ServiceDate{get;set;}public bool Done{get;set;}public bool CountCopies{get;set;}public bool CountStreaming{get;set;}public bool CountOther{get;set;}public int Revision{get;set;}public string ServiceName{get;set;}=string.Empty;public List<WorshipPlanItem> Items{get;set;}=[];public string SeriesJson{get;set;}=string.Empty;}
public static class ScripturePlanReference
{
 /// <summary>
 /// The book may start with 1–3 and whitespace, followed by letters and spaces; a chapter, a colon
 /// and a start verse are required, and the end verse is optional. "1 John 3:16-18" gives book "1
 /// John", chapter 3, verses 16–18, while "John 3" does not match.
 /// </summary>
 private static readonly System.Text.RegularExpressions.Regex Pattern=new(@"^(?<book>(?:[1-3]\s+)?[A-Za-z][A-Za-z ]*?)\s+(?<chapter>\d+)\s*:\s*(?<start>\d+)(?:\s*-\s*(?<end>\d+))?$",System.Text.RegularExpressions.RegexOptions.Compiled|System.Text.RegularExpressions.RegexOptions.CultureInvariant);
 /// <summary>
 /// Requires a start verse above 0 and an end no lower than the start; the chapter number is not
 /// checked here, so "John 0:1" passes. Digit runs too long for an int fail to parse and return
 /// false.
 /// </summary>
 public static bool IsValid(string? text){var value=(text??string.Empty).Trim(); var match=Pattern.Match(value); if(!match.Success) return false; if(!int.TryParse(match.Groups["start"].Value,NumberStyles.None,CultureInfo.InvariantCulture,out var start)) return false; return !match.Groups["end"].Success?start>0:int.TryParse(match.Groups["end"].Value,NumberStyles.None,CultureInfo.InvariantCulture,out var end)&&end>=start&&start>0;}
 /// <summary>
 /// Outputs are reset to empty and zero first. Chapter and start must be positive, and a single
 /// verse sets end equal to start: "John 3:16" gives book "John", chapter 3, verses 16–16. It also
 /// fails when the trimmed book is empty.
 /// </summary>
 public static bool TryParts(string? text,out string book,out int chapter,out int start,out int end){book=string.Empty;chapter=0;start=0;end=0;var match=Pattern.Match((text??string.Empty).Trim()); if(!match.Success||!int.TryParse(match.Groups["chapter"].Value,NumberStyles.None,CultureInfo.InvariantCulture,out chapter)||!int.TryParse(match.Groups["start"].Value,NumberStyles.None,CultureInfo.InvariantCulture,out start)||start<=0||chapter<=0)return false;end=start;if(match.Groups["end"].Success&&(!int.TryParse(match.Groups["end"].Value,NumberStyles.None,CultureInfo.InvariantCulture,out end)||end<start))return false;book=match.Groups["book"].Value.Trim();return book.Length>0;}
}
public static class WorshipPlanBulletinFeed
{
 public static List<BulletinTemplateItem> FromPlan(WorshipPlan? plan)
 {
  var result=new List<BulletinTemplateItem>(); if(plan?.Items==null)return result;
  // Rows are taken by SortOrder. A blank title falls back to the scripture text, rows with neither
  // are dropped, and the note becomes the bulletin's fixed text.
  foreach(var item in plan.Items.OrderBy(row=>row.SortOrder))
  {
   var title=(item.Title??string.Empty).Trim(); if(title.Length==0)title=(item.Scripture??string.Empty).Trim();
   if(title.Length>0)result.Add(new BulletinTemplateItem{Title=title,FixedText=(item.Note??string.Empty).Trim()});
  }
  return result;
 }
}
public static class WorshipChurchTemplate
{
 public static List<WorshipPlanItem> FromBulletin(IReadOnlyList<BulletinTemplateItem>? items)
 {
  var result=new List<WorshipPlanItem>(); if(items==null)return result;
  // Sort order counts from 1 over kept rows only, so skipped empty rows leave no gaps.
  var order=1;
  foreach(var item in items)
  {
   var title=(item?.Title??string.Empty).Trim(); var text=(item?.FixedText??string.Empty).Trim();
   if(title.Length==0&&text.Length==0)continue;
   // A row with text but no title uses the text as its title and gets an empty note.
   if(title.Length==0){title=text;text=string.Empty;}
   result.Add(new WorshipPlanItem{SortOrder=order++,Kind=KindFor(title),Title=title,Note=text});
  }
  return result;
 }
 /// <summary>
 /// Checks run in order and the first match wins: "Sermon prayer" is speaker, and "Offertory hymn"
 /// is offering. Speaker, prayer, offering, announcements and other are kinds that
 /// WorshipPlanMigrator.Apply later rewrites.
 /// </summary>
 private static string KindFor(string title)
 {
  if(title.Contains("scripture",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Scripture;
  if(title.Contains("sermon",StringComparison.OrdinalIgnoreCase)||title.Contains("preach",StringComparison.OrdinalIgnoreCase)||title.Contains("speaker",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Speaker;
  if(title.Contains("prayer",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Prayer;
  if(title.Contains("offer",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Offering;
  if(title.Contains("announcement",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Announcements;
  if(title.Contains("song",StringComparison.OrdinalIgnoreCase)||title.Contains("hymn",StringComparison.OrdinalIgnoreCase))return WorshipItemKinds.Song;
  return WorshipItemKinds.Other;
 }
}
