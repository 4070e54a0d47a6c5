using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Values stored as a slide picture's source. Only Ai runs the prompt rules; every other source
    /// passes its picture through as given.
    /// </summary>
    public static class SlideImageSources
    {
        public const string Library = "library";
        public const string Phone = "phone";
        public const string Url = "url";
        public const string File = "file";
        public const string Ai = "ai";

        public static readonly string[] All = { Library, Phone, Url, File, Ai };

        /// <summary>
        /// Ordinal and case-sensitive, so "AI" or " ai" does not count as the AI source.
        /// </summary>
        public static bool UsesPromptRules(string source) =>
            string.Equals(source, Ai, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// One layer of prompt rules. The church shared set and each deck-type layer use the same
    /// shape, and in a layer a blank field means "inherit".
    /// </summary>
    public sealed class MediaAiPromptRuleSet
    {
        public string Opening { get; set; } = string.Empty;
        public string Reflect { get; set; } = string.Empty;
        public string SlideText { get; set; } = string.Empty;
        public System.Collections.Generic.List<string> StyleKeywords { get; set; } = new();
        public System.Collections.Generic.Dictionary<string, string> Aspects { get; set; } = new();

        public static MediaAiPromptRuleSet Defaults()
        {
            var aspects = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var placement in SlideImagePlacements.All)
                aspects[placement] = SlideImagePlacements.DefaultAspect(placement);
            return new MediaAiPromptRuleSet
            {
                Opening = SlideImagePlacements.OpeningSentence(SlideImagePlacements.Background),
                Reflect = "The image should reflect {topic}.",
                SlideText = "The slide shows this text, topic first, then the smaller points:\r\n{topic}\r\n{points}",
                StyleKeywords = new() { "soft light", "no words in the picture", "calm colors" },
                Aspects = aspects
            };
        }

        /// <summary>
        /// A deep-enough copy: the keyword list and the aspect map are new collections, so changes
        /// made while resolving never reach the stored church rules. Null members come back as
        /// empty values, never as null.
        /// </summary>
        public MediaAiPromptRuleSet Clone() => new()
        {
            Opening = Opening ?? string.Empty,
            Reflect = Reflect ?? string.Empty,
            SlideText = SlideText ?? string.Empty,
            StyleKeywords = new(StyleKeywords ?? new()),
            Aspects = new(Aspects ?? new())
        };
    }

    /// <summary>
    /// One church's picture-suggestion settings as kept in the rules file. ChurchId is the key that
    /// Save replaces on.
    /// </summary>
    public sealed class MediaAiPromptChurch
    {
        public int ChurchId { get; set; }
        public bool SuggestPictures { get; set; }
        public MediaAiPromptRuleSet Shared { get; set; } = MediaAiPromptRuleSet.Defaults();
        public System.Collections.Generic.Dictionary<string, MediaAiPromptRuleSet> DeckTypes { get; set; } = new();

        /// <summary>Blends church shared rules with a deck-type layer (shared when type is empty or "shared").</summary>
        public MediaAiPromptRuleSet Resolve(string deckType)
        {
            // A church read with "Shared": null still resolves, using the defaults.
            var shared = Shared ?? MediaAiPromptRuleSet.Defaults();
            // Always work on a clone. The layer overrides below write into this copy, never into
            // Shared.
            var resolved = shared.Clone();
            if (string.IsNullOrWhiteSpace(deckType)
                || string.Equals(deckType, "shared", System.StringComparison.OrdinalIgnoreCase))
                return resolved;
            // The lookup trims the deck type but keeps its case, so the map key must match
            // exactly. A type with no layer still picks up that type's built-in styles.
            if (DeckTypes == null || !DeckTypes.TryGetValue(deckType.Trim(), out var layer) || layer == null)
                return WithTypeStyle(resolved, deckType, churchStyles: false);

            // Text fields override only when non-blank, so a layer that leaves a sentence empty
            // inherits the shared one.
            if (!string.IsNullOrWhiteSpace(layer.Opening))
                resolved.Opening = layer.Opening;
            if (!string.IsNullOrWhiteSpace(layer.Reflect))
                resolved.Reflect = layer.Reflect;
            if (!string.IsNullOrWhiteSpace(layer.SlideText))
                resolved.SlideText = layer.SlideText;
            // An empty keyword list inherits. Any non-empty list replaces the shared keywords
            // outright; the two lists are never merged.
            bool layerStyles = layer.StyleKeywords != null && layer.StyleKeywords.Count > 0;
            if (layerStyles)
                resolved.StyleKeywords = new(layer.StyleKeywords);
            if (layer.Aspects != null)
            {
                // Aspects merge one key at a time. A blank value in a layer leaves the shared
                // aspect for that placement.
                foreach (var pair in layer.Aspects)
                {
                    if (!string.IsNullOrWhiteSpace(pair.Value))
                        resolved.Aspects[pair.Key] = pair.Value;
                }
            }
            return WithTypeStyle(resolved, deckType, layerStyles);
        }

        /// <summary>
        /// Gives a known deck type its default styles when the church set none for that type. This
        /// also overrides the shared keywords. Example: a known type with no layer gets
        /// SlideDeckTypes.DefaultStyles, not "soft light, …".
        /// </summary>
        private static MediaAiPromptRuleSet WithTypeStyle(
            MediaAiPromptRuleSet resolved, string deckType, bool churchStyles)
        {
            if (churchStyles || !SlideDeckTypes.IsKnown(deckType))
                return resolved;
            resolved.StyleKeywords = new(SlideDeckTypes.DefaultStyles(deckType));
            return resolved;
        }
    }

    /// <summary>
    /// One JSON file holds the rules for every church. Save rewrites the whole file with a single
    /// church replaced.
    /// </summary>
    public static class MediaAiPromptRulesFile
    {
        public const string FileName = "media-ai-prompt-rules.json";

        /// <summary>
        /// Null properties are dropped on write. On read, a missing property keeps the initializer
        /// value, such as Defaults() for Shared.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        private sealed class Envelope
        {
            public System.Collections.Generic.List<MediaAiPromptChurch> Churches { get; set; } = new();
        }

        public static string Serialize(System.Collections.Generic.IReadOnlyList<MediaAiPromptChurch> churches)
        {
            var envelope = new Envelope { Churches = churches?.ToList() ?? new() };
            return System.Text.Json.JsonSerializer.Serialize(envelope, JsonOptions);
        }

        /// <summary>
        /// Blank or malformed JSON gives an empty list and never throws. A caller therefore cannot
        /// tell a damaged file from an absent one.
        /// </summary>
        public static System.Collections.Generic.List<MediaAiPromptChurch> Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new();
            try
            {
                var env = System.Text.Json.JsonSerializer.Deserialize<Envelope>(json, JsonOptions);
                return env?.Churches ?? new();
            }
            catch (System.Text.Json.JsonException)
            {
                return new();
            }
        }

        /// <summary>
        /// Fills null Shared and DeckTypes in place on the stored object, so later Resolve calls
        /// need no null checks. An unknown church gets the defaults with suggestions off.
        /// </summary>
        public static MediaAiPromptChurch ForChurch(
            System.Collections.Generic.IReadOnlyList<MediaAiPromptChurch> churches, int churchId)
        {
            if (churches != null)
            {
                foreach (var item in churches)
                {
                    if (item != null && item.ChurchId == churchId)
                    {
                        item.Shared ??= MediaAiPromptRuleSet.Defaults();
                        item.DeckTypes ??= new();
                        return item;
                    }
                }
            }
            return new MediaAiPromptChurch
            {
                ChurchId = churchId,
                SuggestPictures = false,
                Shared = MediaAiPromptRuleSet.Defaults()
            };
        }

        /// <summary>
        /// Only IOException is caught. Bad JSON is already absorbed by Deserialize, so in both
        /// cases the church falls back to defaults.
        /// </summary>
        public static MediaAiPromptChurch Load(int churchId)
        {
            try
            {
                var path = PrineZoDataFolder.NewestExisting(FileName);
                var json = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : string.Empty;
                return ForChurch(Deserialize(json), churchId);
            }
            catch (System.IO.IOException)
            {
                return ForChurch(null, churchId);
            }
        }

        /// <summary>
        /// Read, replace, then write the whole file. If the read fails, nothing is written and
        /// false is returned. Otherwise the return value is TryWriteText's result.
        /// </summary>
        public static bool Save(MediaAiPromptChurch church)
        {
            System.Collections.Generic.List<MediaAiPromptChurch> all;
            try
            {
                var path = PrineZoDataFolder.NewestExisting(FileName);
                all = System.IO.File.Exists(path)
                    ? Deserialize(System.IO.File.ReadAllText(path))
                    : new();
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            // Removing by ChurchId first keeps one entry per church. Null entries are discarded
            // while at it.
            all.RemoveAll(item => item == null || item.ChurchId == church.ChurchId);
            all.Add(church);
            return PrineZoDataFolder.TryWriteText(FileName, Serialize(all));
        }
    }

    public sealed class SlideImageRequest
    {
        public string Source { get; init; } = SlideImageSources.Library;
        public string DeckType { get; init; } = SlideDeckTypes.Announcements;
        public string Placement { get; init; } = SlideImagePlacements.Background;
        public string Topic { get; init; } = string.Empty;
        public string Points { get; init; } = string.Empty;
        public string Location { get; init; } = string.Empty;
        public string Aspect { get; init; } = string.Empty;
        public int? MediaId { get; init; }
        public SlideAiPromptOverride SlideOverride { get; init; }
        public MediaAiPromptChurch Rules { get; init; }
    }

    public sealed class SlideImageResult
    {
        public string Source { get; init; } = string.Empty;
        public bool PromptUsed { get; init; }
        public string Prompt { get; init; } = string.Empty;
        public int? MediaId { get; init; }
        public string Location { get; init; } = string.Empty;
        public string Warning { get; init; } = string.Empty;
        /// <summary>
        /// True when the picture came from the library (MediaId) or a place (Location). An empty
        /// Location alone does not count.
        /// </summary>
        public bool HasPicture => MediaId.HasValue || Location.Length > 0;
    }

    /// <summary>
    /// Reports itself unconfigured, so Fill stops at the prompt and shows the AI-stub warning.
    /// </summary>
    public sealed class StubSlideImageProvider : ISlideImageProvider
    {
        public bool IsConfigured => false;
        public string Suggest(SlideImagePrompt prompt) => null;
    }

    public static class SlideImageSlotService
    {
        /// <summary>
        /// Order matters. Non-AI sources return at once with no prompt. AI with suggestions off
        /// returns a warning and no prompt. Otherwise the prompt is built, then sent only if a
        /// provider is configured.
        /// </summary>
        public static SlideImageResult Fill(
            SlideImageRequest request,
            ISlideImageProvider provider = null)
        {
            request ??= new SlideImageRequest();
            if (!SlideImageSources.UsesPromptRules(request.Source))
            {
                // Only the phone source carries a note, the phone-inbox text. Other non-AI sources
                // return no warning.
                var warning = string.Equals(request.Source, SlideImageSources.Phone, System.StringComparison.Ordinal)
                    ? SlideTexts.PhoneInbox()
                    : string.Empty;
                return new SlideImageResult
                {
                    Source = request.Source,
                    PromptUsed = false,
                    Prompt = string.Empty,
                    MediaId = request.MediaId,
                    Location = request.Location ?? string.Empty,
                    Warning = warning
                };
            }

            // Missing rules mean suggestions are off, so nothing is generated.
            var rules = request.Rules ?? new MediaAiPromptChurch { SuggestPictures = false, Shared = MediaAiPromptRuleSet.Defaults() };
            if (!rules.SuggestPictures)
            {
                return new SlideImageResult
                {
                    Source = SlideImageSources.Ai,
                    PromptUsed = false,
                    Prompt = string.Empty,
                    Warning = SlideTexts.AiOff()
                };
            }

            var prompt = Assemble(request, rules);
            var ai = provider ?? new StubSlideImageProvider();
            if (!ai.IsConfigured)
            {
                return new SlideImageResult
                {
                    Source = SlideImageSources.Ai,
                    PromptUsed = true,
                    Prompt = prompt.Text,
                    Warning = SlideTexts.AiStub()
                };
            }

            // A provider that returns null or blank is treated like the stub: the prompt is kept
            // and the stub warning is shown.
            var location = ai.Suggest(prompt);
            return new SlideImageResult
            {
                Source = SlideImageSources.Ai,
                PromptUsed = true,
                Prompt = prompt.Text,
                Location = location ?? string.Empty,
                Warning = string.IsNullOrWhiteSpace(location) ? SlideTexts.AiStub() : string.Empty
            };
        }

        /// <summary>
        /// Per field, the precedence is slide override, then resolved church/type rules, then a
        /// built-in default. Aspect has one more level: the request's own aspect sits between the
        /// override and the rules.
        /// </summary>
        public static SlideImagePrompt Assemble(SlideImageRequest request, MediaAiPromptChurch rules)
        {
            request ??= new SlideImageRequest();
            rules ??= request.Rules ?? new MediaAiPromptChurch
            {
                Shared = MediaAiPromptRuleSet.Defaults()
            };
            var resolved = rules.Resolve(request.DeckType);
            var slideOverride = request.SlideOverride ?? new SlideAiPromptOverride();
            // An unknown placement falls back to Background. The same value is used for the
            // sentence and the aspect lookup.
            var placement = SlideImagePlacements.IsKnown(request.Placement)
                ? request.Placement
                : SlideImagePlacements.Background;

            var opening = First(slideOverride.Opening, resolved.Opening,
                SlideImagePlacements.OpeningSentence(SlideImagePlacements.Background));
            var placementSentence = SlideImagePlacements.OpeningSentence(placement);
            // When the opening is still the stock Background sentence and the placement is not
            // Background, the sentence is swapped for the placement's own. A custom opening is
            // never rewritten.
            if (!string.Equals(opening, placementSentence, System.StringComparison.Ordinal)
                && string.Equals(opening, SlideImagePlacements.OpeningSentence(SlideImagePlacements.Background),
                    System.StringComparison.Ordinal))
                opening = placementSentence;
            var reflect = First(slideOverride.Reflect, resolved.Reflect, "The image should reflect {topic}.");
            var slideText = First(slideOverride.SlideText, resolved.SlideText,
                "The slide shows this text, topic first, then the smaller points:\r\n{topic}\r\n{points}");
            // Override styles win only when the list is non-empty. The cast lets the List and the
            // rules list share one variable.
            var styles = slideOverride.Styles.Count > 0 ? (System.Collections.Generic.IReadOnlyList<string>)slideOverride.Styles
                : resolved.StyleKeywords;
            // Example: no override, request aspect "", and rules holding a background aspect of
            // "16:9" gives "16:9". A blank rules entry falls through to DefaultAspect.
            var aspect = First(slideOverride.Aspect, request.Aspect,
                resolved.Aspects != null && resolved.Aspects.TryGetValue(placement, out var placementAspect)
                    ? placementAspect
                    : string.Empty,
                SlideImagePlacements.DefaultAspect(placement));

            var topic = request.Topic ?? string.Empty;
            var points = request.Points ?? string.Empty;
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(opening);
            // The placement sentence is added only when the opening does not already contain it,
            // so it is never stated twice.
            if (!opening.Contains(placementSentence, System.StringComparison.Ordinal))
                sb.AppendLine(placementSentence);
            // Placeholders are matched exactly ("{topic}", "{points}"). Any other brace text
            // passes through unchanged.
            sb.AppendLine(reflect.Replace("{topic}", topic, System.StringComparison.Ordinal));
            sb.AppendLine(slideText.Replace("{topic}", topic, System.StringComparison.Ordinal)
                .Replace("{points}", points, System.StringComparison.Ordinal));
            sb.Append("Aspect ratio ");
            sb.Append(aspect);
            sb.Append(". Style: ");
            // Example: styles "soft light", "calm colors" gives "Style: soft light, calm colors."
            // An empty list gives "Style: ."
            sb.Append(string.Join(", ", styles ?? System.Array.Empty<string>()));
            sb.Append('.');

            return new SlideImagePrompt { Text = PrineZo.UI.ScreenLines.Normalize(sb.ToString().Trim()), Aspect = aspect, Placement = placement };
        }

        /// <summary>
        /// Returns the first non-blank value, trimmed. If every value is blank, it returns "".
        /// </summary>
        private static string First(params string[] values)
        {
            foreach (var value in values)
            {
                if (!string.IsNullOrWhiteSpace(value))
                    return value.Trim();
            }
            return string.Empty;
        }
    }
}
