using System.Collections.Generic;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The AI side of "New Sermon as Slides": ask the active language model for a whole slide deck,
/// read its JSON, and match a library picture to the slides that ask for one.
///
/// The model returns a plan, never a device id, a background id or a command: it names a picture as
/// plain words plus a Photo/Diagram/Map kind, and <see cref="ChoosePicture"/> picks the best match
/// from the church's own Media Library rows. The parsing and the matching need no model or network.
/// </summary>
public static class SermonAiDeck
{
    /// <summary>The biggest slide deck the assistant is asked to build.</summary>
    public const int MaxSlides = 12;

    /// <summary>True when the active provider can run Build: it offers text chat and a key is saved.</summary>
    public static bool Available()
    {
        IAiProvider provider = AiServices.Active();
        return Available(provider.Supports(AiCapability.TextChat), AiServices.ReadActiveKey());
    }

    /// <summary>Pure gate behind <see cref="Available"/> for the service-free tests.</summary>
    public static bool Available(bool supportsText, string key)
    {
        return supportsText && !string.IsNullOrWhiteSpace(key);
    }

    /// <summary>The system instruction sent with the form's fields: the deck's shape, and no markup.</summary>
    public static string SystemPrompt
    {
        get
        {
            return
                "You build a sermon slide deck for a church. Reply with one JSON object and no other text. " +
                "format is Points, Expository, Narrative, Topical, Series, or Devotional. " +
                "Points uses major points and a conclusion. Expository uses passages. Narrative uses scenes. " +
                "Topical uses a theme, passages, and a summary. Series uses last week's recap and this message. " +
                "Devotional uses 3 to 5 short slides. Include title and scripture. invitation may be an empty string. " +
                "slides is an array. Each slide has heading, body, pictureQuery, and pictureKind. " +
                "pictureKind is Photo, Diagram, Map, or an empty string. pictureQuery is a short Media Library " +
                "search. Leave both picture fields empty when a picture does not help.";
        }
    }

    /// <summary>The user prompt for a fresh deck: the pastor's description, verbatim.</summary>
    public static string UserPrompt(string description)
    {
        return "Style, layout, and content:\n" + (description ?? string.Empty).Trim();
    }

    /// <summary>The user prompt for regenerating one slide: the description plus what is shown now.</summary>
    public static string RegeneratePrompt(string description, string heading, string body)
    {
        return "Replace this one sermon slide. Reply with one JSON object and no other text. " +
               "The object has heading, body, pictureQuery, and pictureKind. " +
               "pictureKind is Photo, Diagram, Map, or an empty string.\n" +
               "Description:\n" + (description ?? string.Empty).Trim() + "\n" +
               "Current heading: " + (heading ?? string.Empty).Trim() + "\n" +
               "Current body: " + (body ?? string.Empty).Trim();
    }

    /// <summary>
    /// Pull a deck out of the model's reply. Tolerates code fences and stray prose around the object;
    /// returns null when no object or no slides can be found.
    /// </summary>
    public static SermonAiDeckPlan ParseReply(string reply)
    {
        string json = ExtractJson(reply);
        if (json.Length == 0)
        {
            return null;
        }

        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            SermonAiDeckPlan plan = new SermonAiDeckPlan
            {
                Format = SermonFormatInfo.Parse(ReadString(root, "format")),
                Title = ReadString(root, "title"),
                Scripture = ReadString(root, "scripture"),
                Invitation = ReadString(root, "invitation"),
                Conclusion = ReadString(root, "conclusion"),
                Lesson = ReadString(root, "lesson"),
                Theme = ReadString(root, "theme"),
                Summary = ReadString(root, "summary"),
                SeriesName = ReadString(root, "seriesName"),
                LastWeekRecap = ReadString(root, "lastWeek"),
                ThisMessage = ReadString(root, "thisMessage"),
            };

            // A missing or non-array "slides" leaves the list empty; the plan can still survive on
            // its title alone.
            if (root.TryGetProperty("slides", out JsonElement slidesElement)
                && slidesElement.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in slidesElement.EnumerateArray())
                {
                    // The cap counts kept slides, not array items, so drafts dropped by ReadSlide
                    // for empty heading and body do not use up any of the twelve places.
                    if (plan.Slides.Count >= MaxSlides)
                    {
                        break;
                    }

                    SermonAiSlideDraft draft = ReadSlide(item);
                    if (draft != null)
                    {
                        plan.Slides.Add(draft);
                    }
                }
            }

            // Devotional decks are trimmed to five slides here as well as in ToOutline, so a plan
            // shown before folding already keeps to the 3-to-5 shape the prompt asks for.
            if (plan.Format == SermonFormat.Devotional && plan.Slides.Count > 5)
            {
                plan.Slides.RemoveRange(5, plan.Slides.Count - 5);
            }

            // A reply with a title but no slides is still kept, so the form can be filled from the
            // title; only when both are missing is the reply treated as unreadable.
            return plan.Slides.Count == 0 && plan.Title.Length == 0 ? null : plan;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Pull one slide's heading, body and picture wish out of a one-slide reply.</summary>
    public static SermonAiSlideDraft ParseSlide(string reply)
    {
        string json = ExtractJson(reply);
        if (json.Length == 0)
        {
            return null;
        }

        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            // A root that is not an object, or a slide with neither heading nor body, comes back
            // null from ReadSlide.
            return ReadSlide(document.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Match a slide's picture wish to one of the church's library rows, by kind first and then by the
    /// words in the wish. Candidate order breaks a tie, and keeps the result deterministic.
    /// </summary>
    public static SermonLibraryPicture ChoosePicture(
        SermonAiSlideDraft slide,
        IReadOnlyList<MediaItem> items,
        IReadOnlyList<MediaCollection> collections)
    {
        // With no query there is nothing to match words against, so no picture is chosen even when
        // a kind was given.
        if (slide == null || string.IsNullOrWhiteSpace(slide.PictureQuery) || items == null)
        {
            return null;
        }

        string wantedKind = PictureKind(slide.PictureKind);
        string[] words = QueryWords(slide.PictureQuery);

        SermonLibraryPicture best = null;
        // Starting at zero means a row must earn a positive score to be chosen; when nothing
        // matches, the result is null and no picture is placed.
        int bestScore = 0;
        foreach (MediaItem item in items)
        {
            // Videos are never offered as a slide picture, whatever their title or tags.
            if (item == null || string.Equals(item.Kind, "Video", System.StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            int score = Score(item, wantedKind, words, collections);
            // Strictly greater keeps the first of equally scored rows, which makes candidate order
            // the tie-break.
            if (score > bestScore)
            {
                bestScore = score;
                best = new SermonLibraryPicture
                {
                    MediaId = item.Id,
                    Title = item.Title ?? string.Empty,
                    Kind = item.Kind ?? string.Empty,
                };
            }
        }

        return best;
    }

    /// <summary>
    /// Fold a parsed plan into the same SermonNotesOutline the form produces.
    /// </summary>
    public static SermonNotesOutline ToOutline(SermonAiDeckPlan plan, System.DateTime serviceDate)
    {
        if (plan == null)
        {
            plan = new SermonAiDeckPlan();
        }

        SermonNotesOutline outline = new SermonNotesOutline
        {
            Format = plan.Format,
            Title = plan.Title,
            Scripture = plan.Scripture,
            Invitation = plan.Invitation,
            Conclusion = plan.Conclusion,
            Lesson = plan.Lesson,
            Theme = plan.Theme,
            Summary = plan.Summary,
            SeriesName = plan.SeriesName,
            LastWeekRecap = plan.LastWeekRecap,
            ThisMessage = plan.ThisMessage,
            DateText = serviceDate.ToString("MMMM d, yyyy"),
            ServiceDate = serviceDate.Date,
        };

        int number = 1;
        foreach (SermonAiSlideDraft draft in plan.Slides)
        {
            // Drafts with neither heading nor body are skipped without taking a number, so
            // numbering stays 1, 2, 3 with no gaps.
            if (draft == null || (string.IsNullOrWhiteSpace(draft.Heading) && string.IsNullOrWhiteSpace(draft.Body)))
            {
                continue;
            }

            // Checked against the outline, not the plan, so a plan built by hand with more than
            // five Devotional slides is still cut to five.
            if (plan.Format == SermonFormat.Devotional && outline.DevotionalSlides.Count >= 5)
            {
                break;
            }

            AddSlide(outline, draft, number);
            number++;
        }

        return outline;
    }

    /// <summary>Put one generated slide into the outline slot its style gives it.</summary>
    private static void AddSlide(SermonNotesOutline outline, SermonAiSlideDraft slide, int number)
    {
        switch (outline.Format)
        {
            case SermonFormat.Expository:
                outline.Passages.Add(new SermonPassage
                {
                    Number = number,
                    Reference = FirstText(slide.Heading, slide.Body),
                    Explanation = slide.Body ?? string.Empty,
                });
                break;
            case SermonFormat.Narrative:
                outline.Scenes.Add(new SermonScene
                {
                    Number = number,
                    Text = FirstText(slide.Body, slide.Heading),
                    MediaId = slide.MediaId,
                    PictureTitle = slide.PicturePath.Length > 0 ? slide.PicturePath : slide.PictureTitle,
                });
                break;
            case SermonFormat.Topical:
                outline.TopicalPassages.Add(new SermonTopicalPassage
                {
                    Number = number,
                    Reference = slide.Heading ?? string.Empty,
                    Note = slide.Body ?? string.Empty,
                });
                break;
            case SermonFormat.Series:
                // Series has only two slots: the first slide fills the recap, the second this
                // message, and any later slide, or one arriving after the plan already filled
                // both, is dropped.
                if (string.IsNullOrWhiteSpace(outline.LastWeekRecap))
                {
                    outline.LastWeekRecap = FirstText(slide.Body, slide.Heading);
                }
                else if (string.IsNullOrWhiteSpace(outline.ThisMessage))
                {
                    outline.ThisMessage = FirstText(slide.Body, slide.Heading);
                }
                break;
            case SermonFormat.Devotional:
                outline.DevotionalSlides.Add(new SermonDevotionalSlide
                {
                    Number = number,
                    Text = JoinSlide(slide.Heading, slide.Body),
                });
                break;
            // Points and any format this switch does not list become numbered points, with the
            // body as the single sub-point.
            default:
                SermonPoint point = new SermonPoint { Number = number, Text = slide.Heading ?? string.Empty };
                if (!string.IsNullOrWhiteSpace(slide.Body))
                {
                    point.SubPoints.Add(new SermonSubPoint { Number = 1, Text = slide.Body.Trim() });
                }
                outline.Points.Add(point);
                break;
        }
    }

    /// <summary>How well one library row answers a picture wish: the right kind, then word hits.</summary>
    private static int Score(MediaItem item, string wantedKind, string[] words, IReadOnlyList<MediaCollection> collections)
    {
        int score = 0;
        // Weights: right kind 4, each matched word 2, a fitting collection 3 once. Example: a Map
        // wish "Jerusalem temple" on a Map titled "Jerusalem" scores 4 + 2 = 6.
        if (wantedKind.Length > 0 && string.Equals(item.Kind, wantedKind, System.StringComparison.OrdinalIgnoreCase))
        {
            score += 4;
        }

        string title = item.Title ?? string.Empty;
        foreach (string word in words)
        {
            if (title.Contains(word, System.StringComparison.OrdinalIgnoreCase) || HasTag(item, word))
            {
                score += 2;
            }
        }

        if (collections != null)
        {
            foreach (MediaCollection collection in collections)
            {
                if (collection == null || collection.IsAll || !MediaCollection.Matches(item, collection))
                {
                    continue;
                }

                if (CollectionFits(collection, wantedKind, words))
                {
                    score += 3;
                    // A row in several fitting collections still gets the 3 only once.
                    break;
                }
            }
        }

        // A row of another specific kind loses one point so a row of the wanted kind with equal
        // word hits wins; rows of kind "Other" are spared, and a zero score is left at zero.
        if (wantedKind.Length > 0 && score > 0 && !string.Equals(item.Kind, wantedKind, System.StringComparison.OrdinalIgnoreCase)
            && !string.Equals(item.Kind, "Other", System.StringComparison.OrdinalIgnoreCase))
        {
            score -= 1;
        }

        return score;
    }

    /// <summary>True when a Media Library collection is about what the model wants to show.</summary>
    private static bool CollectionFits(MediaCollection collection, string wantedKind, string[] words)
    {
        // The "maps" collection counts for Diagram wishes too, not only Map.
        if ((wantedKind == "Map" || wantedKind == "Diagram")
            && string.Equals(collection.Key, "maps", System.StringComparison.Ordinal))
        {
            return true;
        }

        foreach (string word in words)
        {
            if (collection.DisplayName.Contains(word, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            foreach (string tag in collection.Tags)
            {
                // Matching runs both ways so "Galilee" fits tag "galilee map" and "shepherds" fits
                // tag "shepherd".
                if (tag.Contains(word, System.StringComparison.OrdinalIgnoreCase)
                    || word.Contains(tag, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>True when one of the row's tags names a word from the wish.</summary>
    private static bool HasTag(MediaItem item, string word)
    {
        foreach (string tag in item.Tags)
        {
            if (tag.Contains(word, System.StringComparison.OrdinalIgnoreCase)
                || word.Contains(tag, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>Maps a model's "pictureKind" onto one of the Media Library's three picture kinds.</summary>
    private static string PictureKind(string kind)
    {
        string text = (kind ?? string.Empty).Trim();
        if (text.Equals("Photo", System.StringComparison.OrdinalIgnoreCase)
            || text.Equals("Diagram", System.StringComparison.OrdinalIgnoreCase)
            || text.Equals("Map", System.StringComparison.OrdinalIgnoreCase))
        {
            // Only the three picture kinds get through; anything else, Video included, means no
            // kind preference.
            return MediaKinds.Normalize(text);
        }

        return string.Empty;
    }

    /// <summary>Splits a picture wish into the words that can match a title or tag, dropping short ones.</summary>
    private static string[] QueryWords(string query)
    {
        List<string> words = new List<string>();
        foreach (string piece in query.Split(new[] { ' ', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            string word = piece.Trim();
            // Words shorter than three letters are dropped so "of" or "a" do not match nearly
            // every title through Contains.
            if (word.Length >= 3)
            {
                words.Add(word);
            }
        }

        return words.ToArray();
    }

    /// <summary>Reads heading, body and picture wish out of one slide object.</summary>
    private static SermonAiSlideDraft ReadSlide(JsonElement element)
    {
        if (element.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        SermonAiSlideDraft draft = new SermonAiSlideDraft
        {
            Heading = ReadString(element, "heading"),
            Body = ReadString(element, "body"),
            PictureQuery = ReadString(element, "pictureQuery"),
            PictureKind = ReadString(element, "pictureKind"),
        };

        return draft.Heading.Length == 0 && draft.Body.Length == 0 ? null : draft;
    }

    /// <summary>One string property of a JSON object, trimmed, or empty when missing or not text.</summary>
    private static string ReadString(JsonElement element, string name)
    {
        if (!element.TryGetProperty(name, out JsonElement value) || value.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }

        return (value.GetString() ?? string.Empty).Trim();
    }

    /// <summary>
    /// Returns the first { .. } object in a reply, dropping ``` fences and any prose around it.
    /// </summary>
    private static string ExtractJson(string reply)
    {
        string text = (reply ?? string.Empty).Trim();
        // A fenced reply drops its opening line, which may carry a language tag, and everything
        // from the last fence on.
        if (text.StartsWith("```", System.StringComparison.Ordinal))
        {
            int firstNewline = text.IndexOf('\n');
            int lastFence = text.LastIndexOf("```", System.StringComparison.Ordinal);
            if (firstNewline >= 0 && lastFence > firstNewline)
            {
                text = text.Substring(firstNewline + 1, lastFence - firstNewline - 1).Trim();
            }
        }

        // First '{' to last '}' spans the whole outer object even with nested slide objects; a
        // reply with no closing brace after the opening one yields empty.
        int start = text.IndexOf('{');
        int end = text.LastIndexOf('}');
        if (start < 0 || end <= start)
        {
            return string.Empty;
        }

        return text.Substring(start, end - start + 1);
    }

    /// <summary>The first non-empty of two strings, trimmed.</summary>
    private static string FirstText(string preferred, string fallback)
    {
        string text = (preferred ?? string.Empty).Trim();
        return text.Length > 0 ? text : (fallback ?? string.Empty).Trim();
    }

    /// <summary>A Devotional slide's text: the heading over its body.</summary>
    private static string JoinSlide(string heading, string body)
    {
        string head = (heading ?? string.Empty).Trim();
        string piece = (body ?? string.Empty).Trim();
        if (head.Length == 0)
        {
            return piece;
        }

        if (piece.Length == 0)
        {
            return head;
        }

        return head + "\n" + piece;
    }
}
