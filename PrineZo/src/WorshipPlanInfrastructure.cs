/*
 * Holds the generated-deck settings types and the step that upgrades stored plan items from older
 * kinds to current ones. Apply rewrites items in place. Unknown kinds become placeholders that
 * keep the old kind in JSON. Speaker, prayer and announcement items become generated items linked
 * to a deck, offering and other become moments, and videos without JSON get it filled in. It
 * returns whether anything changed, so the caller knows to save. Seed supplies three default decks
 * when none exist, and DeckId falls back on the same ids.
 */
using System.Text.Json;
namespace PrineZo;
public sealed class WorshipTemplateLine{public string Kind{get;set;}=string.Empty;public string Title{get;set;}=string.Empty;public int DurationSeconds{get;set;}public int GeneratedDeckId{get;set;}}
public sealed class GeneratedDeckDefinition{public int DeckId{get;set;} public string Name{get;set;}=string.Empty; public string Source{get;set;}="folder"; public string TemplatePath{get;set;}=string.Empty; public List<string> Services{get;set;}=[]; public string Position{get;set;}="end"; public string OutputFolder{get;set;}=string.Empty;}
public static class WorshipPlanMigrator
{
 public const int SchemaVersion=2;
 public static bool Apply(WorshipPlan? plan,IReadOnlyList<GeneratedDeckDefinition>? decks)
 {
  if(plan?.Items==null)return false;
  var changed=false;
  foreach(var item in plan.Items)
  {
   if(item==null)continue;
   var raw=(item.Kind??string.Empty).Trim();
   var kind=WorshipItemKinds.Normalize(raw);
   // This branch is taken only for non-blank text that Normalize does not recognize. A blank kind
   // also normalizes to placeholder but matches no branch here, so it stays unchanged. An item
   // already stored as "placeholder" equals its normalized form and is skipped.
   if(!string.Equals(kind,raw,StringComparison.OrdinalIgnoreCase) && raw.Length>0 && kind==WorshipItemKinds.Placeholder)
   {item.Kind=WorshipItemKinds.Placeholder; item.ItemJson=PlaceholderJson(raw,item.Title,item.Note); changed=true; continue;}
   // The title and note are kept; only the kind and the deck link change. Generated and moment
   // match no branch, so a second Apply leaves these rewritten items alone.
   if(kind==WorshipItemKinds.Speaker||kind==WorshipItemKinds.Prayer||kind==WorshipItemKinds.Announcements){item.Kind=WorshipItemKinds.Generated; item.GeneratedDeckId=DeckId(decks,kind); changed=true; continue;}
   // Existing ItemJson is kept; otherwise a moment record is built from the title as name and the
   // note as description.
   if(kind==WorshipItemKinds.Offering||kind==WorshipItemKinds.Other){item.Kind=WorshipItemKinds.Moment; if(string.IsNullOrWhiteSpace(item.ItemJson))item.ItemJson=JsonSerializer.Serialize(new Dictionary<string,string>{["kind"]=WorshipItemKinds.Moment,["name"]=item.Title??string.Empty,["description"]=item.Note??string.Empty}); changed=true; continue;}
   // Only video items with empty JSON are touched, and they keep their video kind.
   if(kind==WorshipItemKinds.Video&&item.Video!=null&&string.IsNullOrWhiteSpace(item.ItemJson)){item.ItemJson=WorshipVideo.ToJson(item.Video);changed=true;}
  }
  return changed;
 }
 /// <summary>
 /// A non-empty existing list is copied and returned as it is. Otherwise ids 1–3 are created: a
 /// sermon deck from "check-email" placed at the start, and prayer and calendar decks placed at the
 /// end. Blank custom names fall back to the generic names.
 /// </summary>
 public static List<GeneratedDeckDefinition> Seed(IReadOnlyList<GeneratedDeckDefinition>? existing,string? speakerName,string? prayerName,string? announcementName,string? sermonFolder,string? prayerFolder,string? announcementFolder){if(existing!=null&&existing.Count>0)return[.. existing];return[SeedOne(1,NameOr(speakerName,"Sermon Notes"),"check-email",sermonFolder,"start"),SeedOne(2,NameOr(prayerName,"Prayer List"),"prayer",prayerFolder,"end"),SeedOne(3,NameOr(announcementName,"Announcements"),"calendar",announcementFolder,"end")];}
 private static GeneratedDeckDefinition SeedOne(int id,string name,string source,string? folder,string position)=>new(){DeckId=id,Name=name,Source=source,OutputFolder=(folder??string.Empty).Trim(),Position=position,Services=[]};
 private static string NameOr(string? custom,string generic){var value=(custom??string.Empty).Trim(); return value.Length==0?generic:value;}
 private static int DeckId(IReadOnlyList<GeneratedDeckDefinition>? decks,string legacyKind)
 {
  // Without a deck list, ids follow Seed's numbering: speaker 1, prayer 2, and anything else 3.
  if(decks==null)return legacyKind==WorshipItemKinds.Speaker?1:legacyKind==WorshipItemKinds.Prayer?2:3;
  var source=legacyKind==WorshipItemKinds.Speaker?"check-email":legacyKind==WorshipItemKinds.Prayer?"prayer":"calendar";
  // The first deck whose source matches, ignoring case, wins; if none matches, the item is linked
  // to id 0.
  foreach(var deck in decks)if(string.Equals(deck.Source,source,StringComparison.OrdinalIgnoreCase))return deck.DeckId;
  return 0;
 }
 /// <summary>
 /// The old title becomes "description" and the old note becomes "supplier", both trimmed.
 /// </summary>
 private static string PlaceholderJson(string originalKind,string? title,string? note)=>JsonSerializer.Serialize(new Dictionary<string,string>{["kind"]=WorshipItemKinds.Placeholder,["originalKind"]=originalKind,["description"]=(title??string.Empty).Trim(),["supplier"]=(note??string.Empty).Trim()});
}
public static class WorshipItemKinds
{
 public const string Song="song",Scripture="scripture",Speaker="speaker",Prayer="prayer",Offering="offering",Announcements="announcements",Other="other",Video="video",Header="header",
  PowerPoint="powerpoint",TextSlide="text",Image="image",Pdf="pdf",Audio="audio",WebPage="webpage",Camera="camera",Countdown="countdown",Message="message",Placeholder="placeholder",Moment="moment",Fade="fade",Generated="generated";
 /// <summary>
 /// Legacy holds the five kinds Apply rewrites: speaker, prayer and announcements become generated,
 /// and offering and other become moment.
 /// </summary>
 public static readonly string[] Palette={Song,Scripture,PowerPoint,Video,TextSlide,Image,Pdf,Audio,WebPage,Camera,Countdown,Message,Header,Placeholder,Moment,Fade};
 public static readonly string[] Legacy={Speaker,Prayer,Offering,Announcements,Other};
 public static readonly string[] All={Header,Song,Scripture,Speaker,Prayer,Offering,Announcements,Video,Other,PowerPoint,TextSlide,Image,Pdf,Audio,WebPage,Camera,Countdown,Message,Placeholder,Moment,Fade,Generated};
 public static readonly string[] DefaultMain={Song,Scripture,PowerPoint,Video,TextSlide};
 /// <summary>
 /// Returns the canonical lowercase constant, so " Song " gives "song"; blank or unknown text gives
 /// "placeholder".
 /// </summary>
 public static string Normalize(string? kind){var text=(kind??string.Empty).Trim(); foreach(var item in All)if(string.Equals(item,text,StringComparison.OrdinalIgnoreCase))return item; return Placeholder;}
 /// <summary>
 /// Because unknown text normalizes to placeholder, which is on the palette, it returns true;
 /// legacy kinds and generated return false.
 /// </summary>
 public static bool OnPalette(string? kind){var value=Normalize(kind); foreach(var item in Palette) if(item==value)return true; return false;}
}
