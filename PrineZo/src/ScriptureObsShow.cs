namespace PrineZo;

using Newtonsoft.Json.Linq;
using OBSWebsocketDotNet;
using OBSWebsocketDotNet.Types;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Shows planned scripture on its own text source in its own OBS scene, then restores the scene. Nothing is added
/// to the scene the congregation already sees, which is the whole point of keeping it separate.
/// </summary>
public static class ScriptureObsShow
{
    public const string DefaultName = "LorleVel Scripture";
    public const string DefaultSource = "LorleVel Scripture Text";
    // OBS draws one text source as one block, so a passage is split into short slides the lower third can hold.
    public const int DefaultSlideCharacters = 200;
    public const int MinimumSlideCharacters = 50;
    public const int MaximumSlideCharacters = 1000;
    // A stalled OBS socket must not freeze the window, so each request is given a short timeout.
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Null means no project folder. Folder() then uses the shared data directory.
    /// </summary>
    private static string _folder;

    /// <summary>
    /// The project's own folder, so the service being edited decides which scene goes on air. An empty folder
    /// falls back to the shared data directory.
    /// </summary>
    public static void UseFolder(string folder)
    {
        _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;
    }

    public static string Scene()
    {
        return Read("scene");
    }

    public static string Source()
    {
        var scene = Scene();
        var source = Read("source");
        // A text source is allowed one scene, so defaulting the source to the scene name lets it only
        // land in the scene it is named after. A distinct default means renaming the scene renames
        // nothing else; an explicitly chosen source is still honoured.
        if (source.Length == 0 || source.Equals(scene, StringComparison.Ordinal))
        {
            return DefaultSource;
        }

        return source;
    }

    /// <summary>Characters a slide is allowed to carry; the operator sets this in OBS Scripture.</summary>
    public static int SlideLimit()
    {
        try
        {
            var path = Path.Combine(Folder(), "scripture-obs.json");
            if (File.Exists(path))
            {
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                var root = document.RootElement;
                if (root.TryGetProperty("characters", out var value))
                {
                    // Save writes characters as a string, but a number written by hand is accepted
                    // too. Both are clamped to 50–1000.
                    if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out var number))
                    {
                        return ClampSlide(number);
                    }
                    if (value.ValueKind == JsonValueKind.String
                        && int.TryParse(value.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var stored))
                    {
                        return ClampSlide(stored);
                    }
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS scripture slide length. " + ex.Message);
        }
        // A missing file, a missing key, or unreadable JSON all give the 200-character default.
        return DefaultSlideCharacters;
    }

    public static int ClampSlide(int value)
    {
        return Math.Clamp(value, MinimumSlideCharacters, MaximumSlideCharacters);
    }

    public static void Save(string scene, string source)
    {
        // The short overloads reread the current slide length and translation, so saving only the
        // scene keeps the other two settings.
        Save(scene, source, SlideLimit(), Translation());
    }

    public static void Save(string scene, string source, int characters)
    {
        Save(scene, source, characters, Translation());
    }

    /// <summary>Saves the scene without changing the slide length; the operator's OBS default stays put.</summary>
    public static void Save(string scene, string source, string translation)
    {
        Save(scene, source, SlideLimit(), translation);
    }

    /// <summary>
    /// The stored choice first, then Settings, then King James. The machine default in Settings decides what a
    /// service with no choice shows.
    /// </summary>
    public static string Translation()
    {
        var stored = ReadStored("translation");
        // A stored translation counts only while the library still treats it as public domain.
        // Otherwise the machine default from Settings decides.
        if (stored.Length > 0 && ScriptureLibrary.IsPublicDomain(stored))
        {
            return ScriptureQuotation.Find(stored).Id;
        }

        var machine = ScriptureTranslationSettings.Read();
        if (ScriptureLibrary.IsPublicDomain(machine))
        {
            return ScriptureQuotation.Find(machine).Id;
        }

        return ScriptureQuotation.Kjv.Id;
    }

    /// <summary>Saves the chosen OBS scene names and the operator's slide length.</summary>
    public static void Save(string scene, string source, int characters, string translation)
    {
        var clean = Clean(scene, DefaultName);
        var text = Clean(source, DefaultSource);
        // As in Source, a source named after the scene is replaced, so the file never holds the
        // two equal.
        if (text.Equals(clean, StringComparison.Ordinal))
        {
            text = DefaultSource;
        }

        // No real choice falls back to the King James, as an edited quotation does.
        var id = ScriptureLibrary.IsPublicDomain(translation) ? ScriptureQuotation.Find(translation).Id : ScriptureQuotation.Kjv.Id;
        var folder = Folder();
        Directory.CreateDirectory(folder);
        var json = JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["scene"] = clean,
            ["source"] = text,
            ["characters"] = ClampSlide(characters).ToString(CultureInfo.InvariantCulture),
            ["translation"] = id
        });
        // The whole file is rewritten each time with all four keys, so any other keys in it are
        // lost.
        File.WriteAllText(Path.Combine(folder, "scripture-obs.json"), json);
    }

    /// <summary>The abbreviation the service itself shows, so the air and the copy say the same name.</summary>
    public static string AbbreviationFor(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        return Abbreviation(reference, plan);
    }

    /// <summary>
    /// The reference, the abbreviation in brackets, and nothing else. An abbreviation already inside the
    /// reference is not repeated as well.
    /// </summary>
    public static string ReferenceLine(string reference, string abbreviation)
    {
        var value = (reference ?? string.Empty).Trim();
        var name = (abbreviation ?? string.Empty).Trim();
        if (value.Length == 0 || name.Length == 0)
        {
            return string.Empty;
        }

        // The abbreviation is added only when it is not already in the reference, compared
        // ignoring case. "John 3:16 KJV" with "kjv" stays as it is, and "John 3:16" becomes "John
        // 3:16 (KJV)".
        return value.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0
            ? value + " (" + name + ")"
            : value;
    }

    /// <summary>
    /// What actually draws on the air: the slide words, then the citation on its own line. An empty side adds
    /// nothing, so the words are returned as they are.
    /// </summary>
    public static string Canvas(string words, string referenceLine)
    {
        var quotation = words ?? string.Empty;
        var reference = (referenceLine ?? string.Empty).Trim();
        // With no words there is nothing to cite, and with no citation the words go out alone, so
        // a blank line is never drawn.
        if (quotation.Length == 0 || reference.Length == 0)
        {
            return quotation;
        }

        return quotation + "\n" + reference;
    }

    /// <summary>The verse text the service has saved for this reference, or empty to keep OBS's own.</summary>
    public static string TextFor(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        return CopyFor(reference, plan).Words;
    }

    /// <summary>The note the operator is shown when the wording comes from the library rather than the plan.</summary>
    public static string ScreenNote(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        var copy = CopyFor(reference, plan);
        // The note appears only when library wording was actually found. An empty lookup shows no
        // note.
        return copy.Library && copy.Words.Length > 0 ? Strings.Get("ScriptureObs_NotInPlan") : string.Empty;
    }

    /// <summary>The name of the translation the wording for this reference is quoted from.</summary>
    public static string Abbreviation(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        return CopyFor(reference, plan).Abbreviation;
    }

    /// <summary>
    /// What the slides show and the audience hears, stripped of any verse numbers, with the reference line after it.
    /// A number left inside the wording would be spoken as &quot;verse one.&quot;
    /// </summary>
    public static string Broadcast(string reference, string words, string abbreviation)
    {
        var body = StripVerseNumbers((words ?? string.Empty).Trim());
        if (body.Length == 0)
        {
            return string.Empty;
        }

        var line = ReferenceLine(reference, abbreviation);
        return line.Length == 0 ? body : body + "\n" + line;
    }

    private static string StripVerseNumbers(string body)
    {
        if (body.Length == 0)
        {
            return body;
        }

        // A number is stripped only where one begins: at the start of the wording or straight after a sentence end,
        // which is where a verse begins. A number inside a sentence is left alone.
        return Regex.Replace(body, @"(^|\s)(\d{1,3})\s+", match =>
            match.Index == 0 || VerseNumberFollowsStop(body, match.Index) ? match.Groups[1].Value : match.Value).Trim();
    }

    private static bool VerseNumberFollowsStop(string body, int matchIndex)
    {
        // Reached with matchIndex 0 only when VerseNumberFollowsStop is called without the
        // caller's index-0 check. No character before the number means it opens the wording.
        var before = matchIndex - 1;
        if (before < 0)
        {
            return true;
        }

        var mark = body[before];
        // A closing quote counts as a stop because a quoted sentence often ends a verse, as in
        // "said, 'Let there be light.' 3 And".
        return mark is '.' or '?' or '!' or ';' || IsClosingQuote(mark);
    }

    private static bool IsClosingQuote(char mark)
    {
        return mark is '"' or '”' or '\'' or '’';
    }

    private readonly struct VerseCopy
    {
        public string Words
        {
            get; init;
        }
        public string Abbreviation
        {
            get; init;
        }
        public bool Library
        {
            get; init;
        }
    }

    /// <summary>
    /// The plan's own wording when the service carries one; otherwise the wording the chosen public domain
    /// translation holds in the library.
    /// </summary>
    private static VerseCopy CopyFor(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        var value = (reference ?? string.Empty).Trim();
        if (plan is not null)
        {
            foreach (var item in plan)
            {
                if (!string.Equals(item.Kind, "scripture", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var scripture = (item.Scripture ?? string.Empty).Trim();
                // A plan item matches on its scripture reference or its title, both trimmed and
                // compared ignoring case.
                if (!scripture.Equals(value, StringComparison.OrdinalIgnoreCase)
                    && !(item.Title ?? string.Empty).Trim().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The wording and the translation name are both the ones the item recorded.
                var body = WorshipItemCapture.Get(item.ItemJson, "body").Trim();
                var recorded = WorshipItemCapture.Get(item.ItemJson, "translation");
                // The first matching item with recorded wording wins, and it keeps its own
                // translation name even when that translation is not public domain.
                if (body.Length > 0)
                {
                    return new VerseCopy
                    {
                        Words = body,
                        Abbreviation = ScriptureQuotation.Find(recorded).Name,
                        Library = false
                    };
                }

                // A translation with no licence to quote leaves the operator's OBS text up.
                if (!ScriptureLibrary.IsPublicDomain(recorded))
                {
                    return new VerseCopy();
                }
            }
        }

        // "John 3:16-18" parses as a verse range. A bare "Psalm 23" fails that parse and is tried
        // as a whole chapter.
        if (!ScripturePlanReference.TryParts(value, out var book, out var chapter, out var verse, out var verseEnd))
        {
            // A whole chapter names no verses, so the whole chapter is what the slides take.
            if (!TryChapterOnly(value, out book, out chapter))
            {
                return new VerseCopy();
            }

            verse = 1;
            // A chapter count of zero or less from the library means the book or chapter is
            // unknown, so nothing is shown.
            verseEnd = ScriptureLibrary.Verses(book, chapter);
            if (verseEnd <= 0)
            {
                return new VerseCopy();
            }
        }
        else
        {
            book = ScriptureReferenceCheck.LibraryName(book);
        }

        var translation = Translation();
        var words = ScriptureLibrary.Words(translation, book, chapter, verse, verseEnd);
        if (words.Length == 0)
        {
            return new VerseCopy();
        }

        return new VerseCopy
        {
            Words = words,
            Abbreviation = ScriptureQuotation.Find(translation).Name,
            Library = true
        };
    }

    private static bool TryChapterOnly(string text, out string book, out int chapter)
    {
        book = string.Empty;
        chapter = 0;
        var space = text.LastIndexOf(' ');
        // The chapter is the last space-separated part. NumberStyles.None rejects signs and
        // spaces, and zero is refused. "Psalm 23" gives "Psalm" and 23.
        if (space <= 0 || space >= text.Length - 1)
        {
            return false;
        }

        if (!int.TryParse(text[(space + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out chapter) || chapter <= 0)
        {
            return false;
        }

        book = ScriptureReferenceCheck.LibraryName(text[..space].Trim());
        // A chapter beyond the book's count fails here instead of fetching empty words.
        return ScriptureLibrary.Chapters(book) >= chapter;
    }

    /// <summary>Whether the service has this reference planned, which is the audience's assurance that what is on air was chosen on purpose.</summary>
    public static bool IsPlanVerse(string reference, IEnumerable<WorshipPlanItem> plan)
    {
        var value = (reference ?? string.Empty).Trim();
        // A blank reference never counts as planned, even when an item has a blank reference too.
        if (value.Length == 0 || plan is null)
        {
            return false;
        }

        foreach (var item in plan)
        {
            if (!string.Equals(item.Kind, "scripture", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var scripture = (item.Scripture ?? string.Empty).Trim();
            if (scripture.Equals(value, StringComparison.OrdinalIgnoreCase)
                || (item.Title ?? string.Empty).Trim().Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Splits a passage into slides the lower third can show, breaking at the end of a verse so no verse is cut in
    /// half on screen.
    /// </summary>
    public static IReadOnlyList<string> Slides(string text)
    {
        return Slides(text, SlideLimit());
    }

    /// <summary>
    /// Splits a passage into slides the lower third can show, breaking at the end of a verse so no verse is cut in
    /// half on screen. A sentence that runs past the limit on its own cannot be kept whole, so it falls back
    /// to the nearest gap between words.
    /// </summary>
    public static IReadOnlyList<string> Slides(string text, int limit)
    {
        // The limit is clamped first, so a caller passing 0 still gets slides of at least 50
        // characters.
        var max = ClampSlide(limit);
        var body = (text ?? string.Empty).Trim();
        if (body.Length == 0)
        {
            return [];
        }

        // A passage that fits already comes back as one slide, so a short verse never pays for the
        // split loop.
        if (body.Length <= max)
        {
            return [body];
        }

        var slides = new List<string>();
        var start = 0;
        while (start < body.Length)
        {
            var remaining = body.Length - start;
            if (remaining <= max)
            {
                var tail = body[start..].Trim();
                if (tail.Length > 0)
                {
                    slides.Add(tail);
                }

                break;
            }

            var limitEnd = start + max;
            // The preference is a verse end first, then the last gap between words, and only then
            // an oversize word. With max 200, a 450-character passage of short verses gives
            // roughly three slides, each ending on a stop.
            var cut = VerseEnd(body, start, limitEnd);
            if (cut < 0)
            {
                cut = LastSpace(body, start, limitEnd);
            }

            if (cut < 0)
            {
                // A single word longer than the limit: take it whole rather than splitting inside it.
                var space = body.IndexOf(' ', limitEnd);
                cut = space < 0 ? body.Length : space;
            }

            var slide = body[start..cut].Trim();
            if (slide.Length > 0)
            {
                slides.Add(slide);
            }

            // Skipping the run of spaces means the next slide never starts blank. OffsetOf and
            // IndexAt assume exactly one separator between slides, so a passage with double spaces
            // shifts their offsets.
            start = cut;
            while (start < body.Length && body[start] == ' ')
            {
                start++;
            }
        }

        return slides;
    }

    /// <summary>
    /// The character offset slide[index] begins at within the passage the slides were joined from, counting the one
    /// space Slides trims between them. Returns zero for the first slide or an empty list.
    /// </summary>
    public static int OffsetOf(IReadOnlyList<string> slides, int index)
    {
        if (slides is null || slides.Count == 0 || index <= 0)
        {
            return 0;
        }

        var offset = 0;
        // An index past the end is clamped to the last slide. Slides of 10 and 20 characters give
        // offsets 0 and 11, and index 5 also gives 11.
        var limit = Math.Min(index, slides.Count - 1);
        for (var i = 0; i < limit; i++)
        {
            offset += slides[i].Length + 1;
        }

        return offset;
    }

    /// <summary>
    /// The slide a character offset within the passage falls on. Inverse of OffsetOf, so the text highlight
    /// can follow the audio to the slide it is reading.
    /// </summary>
    public static int IndexAt(IReadOnlyList<string> slides, int wordOffset)
    {
        if (slides is null || slides.Count == 0 || wordOffset <= 0)
        {
            return 0;
        }

        var offset = 0;
        for (var i = 0; i < slides.Count; i++)
        {
            var end = offset + slides[i].Length;
            // Offsets use the same one-space rule as OffsetOf. For slides of 10 and 20 characters,
            // offsets 0–9 are slide 0 and 10–30 are slide 1, because the separating space belongs
            // to the next slide. Anything beyond falls to the last slide.
            if (wordOffset < end)
            {
                return i;
            }

            offset = end + 1;
        }

        return slides.Count - 1;
    }

    private static int VerseEnd(string body, int start, int windowEnd)
    {
        // The last sentence end inside the window, so a slide holds whole verses and splits between them rather than
        // mid-sentence. A full stop with a closing quote after it is still a verse end.
        var best = -1;
        var limit = Math.Min(windowEnd, body.Length);
        for (var i = start; i < limit; i++)
        {
            var mark = body[i];
            int after;
            if (mark is '.' or '?' or '!' or ';')
            {
                after = i + 1;
                if (after < body.Length && IsClosingQuote(body[after]))
                {
                    after++;
                }
            }
            else if (IsClosingQuote(mark))
            {
                // A closing quote with no stop before it is still taken as a verse end. A stop
                // followed by a quote was already handled on its first character.
                after = i + 1;
            }
            else
            {
                continue;
            }

            // The cut lands on the space after the mark, so the slide keeps its punctuation and
            // the next one starts on a word. Keeping after within windowEnd holds the slide at max
            // characters or fewer.
            if (after < body.Length && body[after] == ' ' && after <= windowEnd)
            {
                best = after;
            }
        }

        return best;
    }

    private static int LastSpace(string body, int start, int windowEnd)
    {
        if (windowEnd <= start)
        {
            return -1;
        }

        // This searches backwards from windowEnd - 1 across the whole window. A space at start
        // itself is rejected, because cutting there would give an empty slide and the loop would
        // not advance.
        var space = body.LastIndexOf(' ', windowEnd - 1, windowEnd - start);
        return space > start ? space : -1;
    }

    /// <summary>
    /// Puts the scripture text on its source, switching to its scene when one exists. Creates both on first use,
    /// which is why an empty installation works on the first click. Any failure is reported and the worship
    /// service is never halted, since scripture is optional.
    /// </summary>
    public static ScriptureObsResult Show(OBSWebsocket obs, string text, ref string returnScene)
    {
        // Application.MessageLoop is true on a thread running a Windows Forms loop. WebSocket
        // requests block, so they are refused there and the window never waits on OBS.
        if (CalledOnUiThread())
        {
            SimpleFileLogger.LogWarning("OBS scripture skipped a WebSocket call on the window thread.");
            return ScriptureObsResult.Failed;
        }

        if (obs is null || !obs.IsConnected)
        {
            return ScriptureObsResult.NotConnected;
        }

        // The previous timeout starts as RequestTimeout, so if reading it throws, the finally
        // block restores that value instead of leaving something undefined.
        var previous = RequestTimeout;
        try
        {
            previous = obs.WSTimeout;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS request timeout. " + ex.Message);
        }

        try
        {
            obs.WSTimeout = RequestTimeout;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not set the OBS request timeout. " + ex.Message);
        }

        try
        {
            // Null text is sent as empty, so the source is cleared rather than rejected.
            return ShowLimited(obs, text ?? string.Empty, ref returnScene);
        }
        finally
        {
            try
            {
                obs.WSTimeout = previous;
            }
            catch (Exception)
            {
                // The connection may have gone since; there is nothing to restore.
            }
        }
    }

    public static void Hide(OBSWebsocket obs, ref string returnScene)
    {
        if (CalledOnUiThread())
        {
            SimpleFileLogger.LogWarning("OBS scripture skipped a WebSocket call on the window thread.");
            return;
        }

        // returnScene is always cleared on the way out, even when nothing is switched. The next
        // Show then captures a fresh scene to return to.
        if (obs is null || string.IsNullOrWhiteSpace(returnScene))
        {
            returnScene = null;
            return;
        }

        var previous = RequestTimeout;
        try
        {
            previous = obs.WSTimeout;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS request timeout. " + ex.Message);
        }

        try
        {
            obs.WSTimeout = RequestTimeout;
            obs.SetCurrentProgramScene(returnScene);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not restore the OBS scene after scripture.", ex);
        }
        finally
        {
            try
            {
                obs.WSTimeout = previous;
            }
            catch (Exception)
            {
                // The connection may have gone since; there is nothing to restore.
            }
        }

        returnScene = null;
    }

    private static ScriptureObsResult ShowLimited(OBSWebsocket obs, string text, ref string returnScene)
    {
        var scene = Scene();
        var source = Source();
        try
        {
            // The scene is created and then listed again. CreateScene can succeed without the
            // scene appearing, and only the second check decides SceneMissing.
            if (!SceneExists(obs, scene))
            {
                obs.CreateScene(scene);
            }

            if (!SceneExists(obs, scene))
            {
                return ScriptureObsResult.SceneMissing;
            }

            var created = false;
            if (!InputExists(obs, source))
            {
                // The item id CreateInput returns is used to place the new source. The final true
                // adds it enabled in the scene.
                var itemId = obs.CreateInput(scene, source, "text_gdiplus_v3", TextSettings(obs, text), true);
                PlaceLowerThird(obs, scene, itemId);
                created = true;
            }
            else if (SceneItemId(obs, scene, source) < 0)
            {
                var itemId = obs.CreateSceneItem(scene, source, true);
                PlaceLowerThird(obs, scene, itemId);
            }

            if (!InputExists(obs, source))
            {
                return ScriptureObsResult.SourceMissing;
            }

            // A brand-new source already carries the text and the lower-third position, so the text is only
            // written again to a source that existed before.
            if (!created)
            {
                obs.SetInputSettings(source, new JObject
                {
                    ["text"] = text
                }, true);
            }

            var current = obs.GetCurrentProgramScene() ?? string.Empty;
            // The return scene is captured only once, on the first slide shown. Later slides then
            // find the scripture scene current and do not overwrite the scene the service came
            // from.
            if (returnScene is null && !current.Equals(scene, StringComparison.Ordinal))
            {
                returnScene = current;
            }

            // Switching is skipped when the scene is already on air, so moving between slides does
            // not retrigger a transition.
            if (!current.Equals(scene, StringComparison.Ordinal))
            {
                obs.SetCurrentProgramScene(scene);
            }

            return ScriptureObsResult.Shown;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not show scripture in OBS.", ex);
            return Classify(ex);
        }
    }

    private static ScriptureObsResult Classify(Exception ex)
    {
        var message = ex.Message ?? string.Empty;
        // Failures are sorted by words in OBS's message text. A missing scene is checked first
        // because such a message can also mention an input or source.
        if (message.Contains("scene", StringComparison.OrdinalIgnoreCase)
            && message.Contains("not found", StringComparison.OrdinalIgnoreCase))
        {
            return ScriptureObsResult.SceneMissing;
        }

        if (message.Contains("input", StringComparison.OrdinalIgnoreCase)
            || message.Contains("source", StringComparison.OrdinalIgnoreCase))
        {
            return ScriptureObsResult.SourceMissing;
        }

        return ScriptureObsResult.Failed;
    }

    private static bool SceneExists(OBSWebsocket obs, string scene)
    {
        var list = obs.GetSceneList();
        if (list?.Scenes is null)
        {
            return false;
        }

        foreach (var item in list.Scenes)
        {
            if (item is not null && string.Equals(item.Name, scene, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    private static bool InputExists(OBSWebsocket obs, string source)
    {
        var inputs = obs.GetInputList();
        if (inputs is null)
        {
            return false;
        }

        foreach (var input in inputs)
        {
            if (input is not null && string.Equals(input.InputName, source, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    private static int SceneItemId(OBSWebsocket obs, string scene, string source)
    {
        var items = obs.GetSceneItemList(scene);
        if (items is null)
        {
            return -1;
        }

        foreach (var item in items)
        {
            if (item is not null && string.Equals(item.SourceName, source, StringComparison.Ordinal))
            {
                return item.ItemId;
            }
        }

        return -1;
    }

    /// <summary>
    /// Font, colours and text box are set when the source is created so scripture fits the lower third of the
    /// canvas instead of covering the whole screen.
    /// </summary>
    private static JObject TextSettings(OBSWebsocket obs, string text)
    {
        var baseWidth = 1920;
        var baseHeight = 1080;
        try
        {
            var video = obs.GetVideoSettings();
            if (video.BaseWidth > 0 && video.BaseHeight > 0)
            {
                baseWidth = video.BaseWidth;
                baseHeight = video.BaseHeight;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS canvas size. " + ex.Message);
        }

        // On a 1920×1080 canvas this gives a 1613×281 text box and a font of 49 (1080 / 22). The
        // minimums of 320, 120 and 32 keep tiny canvases readable.
        var lowerWidth = Math.Max(320, (int)Math.Round(baseWidth * 0.84));
        var lowerHeight = Math.Max(120, (int)Math.Round(baseHeight * 0.26));
        // The font is held between 32 and 72 points whatever the canvas height.
        var fontSize = Math.Clamp(baseHeight / 22, 32, 72);
        return new JObject
        {
            ["text"] = text,
            ["read_from_file"] = false,
            ["font"] = new JObject
            {
                ["face"] = "Segoe UI",
                ["style"] = "Regular",
                ["size"] = fontSize,
                ["flags"] = 0
            },
            ["color"] = 0xFFFFFF,
            ["opacity"] = 100,
            ["bk_color"] = 0x1B2B1B,
            ["bk_opacity"] = 72,
            ["outline"] = true,
            ["outline_size"] = 2,
            ["outline_color"] = 0x000000,
            ["outline_opacity"] = 80,
            ["align"] = "center",
            ["valign"] = "center",
            ["extents"] = true,
            ["extents_wrap"] = true,
            ["wrap"] = true,
            ["extents_cx"] = lowerWidth,
            ["extents_cy"] = lowerHeight
        };
    }

    private static void PlaceLowerThird(OBSWebsocket obs, string scene, int itemId)
    {
        // A negative id means no scene item was created, so there is nothing to move.
        if (itemId < 0)
        {
            return;
        }

        var baseWidth = 1920;
        var baseHeight = 1080;
        try
        {
            var video = obs.GetVideoSettings();
            if (video.BaseWidth > 0 && video.BaseHeight > 0)
            {
                baseWidth = video.BaseWidth;
                baseHeight = video.BaseHeight;
            }
        }
        catch (Exception)
        {
            // Defaults still land inside the canvas.
        }

        // These dimensions must match TextSettings, or the bounds box and the text extents
        // disagree.
        var boxWidth = Math.Max(320, (int)Math.Round(baseWidth * 0.84));
        var boxHeight = Math.Max(120, (int)Math.Round(baseHeight * 0.26));
        var left = Math.Max(0, (baseWidth - boxWidth) / 2);
        // The box sits above the bottom edge with a margin of baseHeight / 28, but at least 16.
        // For 1080 that is 1080 − 281 − 38 = 761. The left edge is (1920 − 1613) / 2 = 153.
        var top = Math.Max(0, baseHeight - boxHeight - Math.Max(16, baseHeight / 28));

        obs.SetSceneItemTransform(scene, itemId, new JObject
        {
            ["positionX"] = left,
            ["positionY"] = top,
            ["boundsType"] = "OBS_BOUNDS_SCALE_INNER",
            ["boundsAlignment"] = 5,
            ["boundsWidth"] = boxWidth,
            ["boundsHeight"] = boxHeight
        });
    }

    private static bool CalledOnUiThread()
    {
        try
        {
            // If the message-loop check itself throws, this is treated as not on the window
            // thread, so the call goes ahead.
            return Application.MessageLoop;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string Read(string key)
    {
        var value = ReadOptional(key);
        return value.Length == 0 ? DefaultName : value;
    }

    private static string ReadOptional(string key)
    {
        try
        {
            var path = Path.Combine(Folder(), "scripture-obs.json");
            if (File.Exists(path))
            {
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                var root = document.RootElement;
                if (root.TryGetProperty(key, out var value))
                {
                    // A blank stored value falls back to the default for its key. The source key
                    // gets DefaultSource and every other key gets DefaultName.
                    return Clean(value.GetString(), key == "source" ? DefaultSource : DefaultName);
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS scripture scene. " + ex.Message);
        }

        return key == "source" ? DefaultSource : DefaultName;
    }

    private static string ReadStored(string key)
    {
        try
        {
            var path = Path.Combine(Folder(), "scripture-obs.json");
            if (File.Exists(path))
            {
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                var root = document.RootElement;
                if (root.TryGetProperty(key, out var value))
                {
                    // The raw trimmed value is returned, with no default. An empty result tells
                    // Translation to move on to the next choice.
                    return (value.GetString() ?? string.Empty).Trim();
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Could not read the OBS scripture setting. " + ex.Message);
        }

        return string.Empty;
    }

    private static string Clean(string name, string fallback)
    {
        var value = (name ?? string.Empty).Trim();
        return value.Length == 0 ? fallback : value;
    }

    private static string Folder()
    {
        return string.IsNullOrWhiteSpace(_folder) ? LocalDatabaseSettings.DataDirectory : _folder;
    }

    public enum ScriptureObsResult
    {
        Shown,
        NotRunning,
        NotConnected,
        SceneMissing,
        SourceMissing,
        Failed
    }
}
