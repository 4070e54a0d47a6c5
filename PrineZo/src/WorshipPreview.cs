using System.IO;

namespace PrineZo;

/// <summary>The in-plan preview — deciding what the box shows from what the item holds.</summary>
public static class WorshipPreview
{
  /// <summary>
  /// The preview for one plan row. <paramref name="deckPath"/> is the built deck when there is one;
  /// <paramref name="shownTitle"/> is the line the schedule shows, so the text box names the same thing
  /// the list does. <paramref name="exists"/> exists only so a test can answer without the disk.
  /// </summary>
  public static WorshipPreviewModel Describe(WorshipPlanItem item, string deckPath, string shownTitle, System.Func<string, bool> exists = null)
  {
    // Tests pass their own lookup so no case touches the disk; without one, File.Exists decides.
    var present = exists ?? File.Exists;
    // The schedule's line wins over the item's own title, so the preview and the list name the
    // same thing.
    var title = (shownTitle ?? string.Empty).Trim();
    if (item == null)
      return new WorshipPreviewModel { Mode = "text", Title = title };

    var kind = WorshipItemKinds.Normalize(item.Kind);
    if (title.Length == 0)
      title = (item.Title ?? string.Empty).Trim();
    // The item's own "file" entry comes first; the video reference is only a fallback when that
    // entry is blank.
    var file = WorshipItemCapture.Get(item.ItemJson, "file").Trim();
    if (file.Length == 0)
      file = (item.Video?.Reference ?? string.Empty).Trim();
    var deck = (deckPath ?? string.Empty).Trim();
    // Order matters: a song with a built deck shows the deck, while a song without one falls
    // through to the text preview.
    var model = kind switch
    {
      "countdown"    => Countdown(item, title, present),
      "speaker" or "prayer" or "announcements" or "generated" => Deck(deck, title, present),
      "song" when deck.Length > 0 => Deck(deck, title, present),
      "scripture"    => Scripture(item, title),
      "image" or "video" or "pdf" or "audio" or "powerpoint"
                     => FileKind(kind, file, title, present, autoplay: kind != "video" || WorshipVideoRules.StartsOnShow(item)),
      "fade"         => WorshipFadeItem.Model(item, title),
      "webpage"      => Webpage(item, title),
      _              => new WorshipPreviewModel { Mode = "text", Title = title, Message = Body(item, kind),
                                                  Detail = (item.Note ?? string.Empty).Trim() }
    };
    // Kind is set after the switch so every branch, including the fallback, reports the normalised
    // kind.
    model.Kind = kind;
    // Only text and message items carry a slide look here; scripture resolves its own look with
    // the saved defaults.
    if (kind is "text" or "message")
      model.Look = WorshipSlideLook.Resolve(WorshipSlideLook.FromItem(item.ItemJson), null, false, false);
    return model;
  }

  private static WorshipPreviewModel Countdown(WorshipPlanItem item, string title, System.Func<string, bool> present)
  {
    var until = WorshipItemCapture.Get(item.ItemJson, "until");
    // An unreadable "until" falls back to the item's duration; a zero or negative duration leaves
    // the parsed result as it is.
    if (!WorshipLength.TrySeconds(until, out var seconds) && item.DurationSeconds > 0)
      seconds = item.DurationSeconds;
    var cloudPath = WorshipItemCapture.Get(item.ItemJson, "background").Trim();
    var localPath = OnlineBackgroundFiles.PreferLocal(cloudPath);
    // A background starting with '#' is a colour, not a file, so it is never reported missing.
    bool onCloud = cloudPath.Length > 0 && !cloudPath.StartsWith('#');
    // A cloud background counts only when a local copy exists; otherwise the cloud path is passed
    // on as missing.
    bool have = onCloud && localPath.Length > 0 && present(localPath);
    return new WorshipPreviewModel
    {
      Mode = "countdown", Title = title,
      Message = WorshipItemCapture.Get(item.ItemJson, "message").Trim(), Path = have ? localPath : string.Empty, Seconds = seconds,
      MissingPath = onCloud && !have ? cloudPath : string.Empty,
      AdvanceWhenZero = AdvanceOnZero(WorshipItemCapture.Get(item.ItemJson, "advance"))
    };
  }

  /// <summary>
  /// Whether a countdown should move on when it runs out — absent and unrecognised values read as on.
  /// </summary>
  public static bool AdvanceOnZero(string raw)
  {
    var value = (raw ?? string.Empty).Trim();
    if (value.Length == 0)
      return true;
    // Only these four words, in any case, turn advancing off; "2" or "maybe" still advance.
    return !(value.Equals("0", System.StringComparison.OrdinalIgnoreCase)
             || value.Equals("false", System.StringComparison.OrdinalIgnoreCase)
             || value.Equals("no", System.StringComparison.OrdinalIgnoreCase)
             || value.Equals("off", System.StringComparison.OrdinalIgnoreCase));
  }

  // A built deck: a PDF shows through the viewer, anything else as slides.
  private static WorshipPreviewModel Deck(string deck, string title, System.Func<string, bool> present)
  {
    // An empty path means the deck was never built, which shows differently from a built deck that
    // has gone.
    if (deck.Length == 0)
      return new WorshipPreviewModel { Mode = "notgenerated", Title = title };
    if (!present(deck))
      return new WorshipPreviewModel { Mode = "missing", Title = title, MissingPath = deck };
    // Only the extension decides, so "talk.PDF" opens in the PDF viewer and anything else shows as
    // slides.
    bool pdf = deck.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase);
    return new WorshipPreviewModel { Mode = pdf ? "pdf" : "slides", Title = title, Path = deck };
  }

  // A file item; a PowerPoint item whose file is not a PowerPoint file shows as a text notice.
  private static WorshipPreviewModel FileKind(string kind, string file, string title, System.Func<string, bool> present, bool autoplay)
  {
    if (file.Length == 0)
      return new WorshipPreviewModel { Mode = "notgenerated", Title = title };
    if (!present(file))
      return new WorshipPreviewModel { Mode = "missing", Title = title, MissingPath = file };
    // The check runs after the file is found, so a missing file is reported as missing rather than
    // as the wrong type.
    if (kind == "powerpoint" && !WorshipFileKind.IsPowerPointFile(file))
      return new WorshipPreviewModel { Mode = "text", Title = Strings.Get("Worship_NotPowerPointFile"), Message = file };
    // Only image, video, pdf and audio get their own modes; a PowerPoint file falls to "slides".
    var mode = kind switch { "image" => "picture", "video" => "video", "pdf" => "pdf", "audio" => "audio", _ => "slides" };
    return new WorshipPreviewModel { Mode = mode, Title = title, Path = file, Autoplay = autoplay };
  }

  /// <summary>A web page — shown live only when it is https://.</summary>
  private static WorshipPreviewModel Webpage(WorshipPlanItem item, string title)
  {
    var url = WorshipItemCapture.Get(item.ItemJson, "url").Trim();
    // A blank url falls back to the title, so an item titled with an address still shows.
    if (url.Length == 0)
      url = title;
    // Plain http and anything else are not shown live; they read as not generated.
    if (!url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
      return new WorshipPreviewModel { Mode = "notgenerated", Title = title };
    return new WorshipPreviewModel { Mode = "web", Title = title, Path = url };
  }

  private static string Body(WorshipPlanItem item, string kind)
  {
    var key = kind switch
    {
      "text" => "body", "message" => "text", "scripture" => "translation",
      "moment" => "description", "placeholder" => "what", "camera" => "source",
      _ => string.Empty
    };
    // Kinds without a named field, other than songs, show the scripture reference as their body.
    if (key.Length == 0 && kind != "song")
      return (item.Scripture ?? string.Empty).Trim();
    var text = key.Length == 0 ? string.Empty : WorshipItemCapture.Get(item.ItemJson, key).Trim();
    if (kind == "scripture")
    {
      var reference = (item.Scripture ?? string.Empty).Trim();
      // For example reference "John 3:16" and translation "KJV" give "John 3:16 KJV".
      return text.Length == 0 ? reference : reference + " " + text;
    }
    if (kind == "song")
    {
      var songKey = (item.SongKey ?? string.Empty).Trim();
      var ccli = (item.CcliNumber ?? string.Empty).Trim();
      return (songKey.Length == 0 ? string.Empty : songKey + " ") + ccli;
    }
    return text.Length > 0 ? text : (item.Scripture ?? string.Empty).Trim();
  }

  // A slide item's text, in title-then-body order with nothing doubled: the preview must not show the
  // title twice when the body is the same as the title.
  public static string SlideWords(string title, string body, string separator = "\r\n\r\n")
  {
    var heading = (title ?? string.Empty).Trim();
    var words = (body ?? string.Empty).Trim();
    // Equal is an exact, case-sensitive match after trimming; "Amen" and "amen" both appear.
    if (words.Length == 0 || string.Equals(heading, words, System.StringComparison.Ordinal))
      return heading.Length > 0 ? heading : words;
    // For example "Welcome" and "Coffee after" give "Welcome", a blank line, then "Coffee after".
    return heading.Length == 0 ? words : heading + separator + words;
  }

  private static WorshipPreviewModel Scripture(WorshipPlanItem item, string title)
  {
    var reference = (item.Scripture ?? string.Empty).Trim();
    // With no reference stored, the title stands in so the slide is never headed blank.
    if (reference.Length == 0)
      reference = title;
    var look = WorshipSlideDefaults.Load(null).Item2;
    var body = WorshipItemCapture.Get(item.ItemJson, "body").Trim();
    var credit = WorshipItemCapture.Get(item.ItemJson, "credit").Trim();
    if (credit.Length > 0)
      body = body.Length == 0 ? credit : body + "\n\n" + credit;
    return new WorshipPreviewModel
    {
      Mode = "scripture", Title = reference,
      Detail = WorshipItemCapture.Get(item.ItemJson, "translation").Trim(), SlideBody = body,
      Look = WorshipSlideLook.Resolve(WorshipSlideLook.FromItem(item.ItemJson), look, true, false)
    };
  }
}
