/*
 * Turns descriptor text into a checked SlideDescriptor and a list of diagnostics, and reads shape
 * names from a neighbouring PowerPoint file for those checks. Read parses the text with SlideYaml,
 * reports keys that are not on each level's allow-list, maps the tree into a descriptor with
 * defaults filled in, then validates it against a SlideReadContext. ReadFile works out the base
 * name, purpose, starter status and shape names from the path and its directory, passes them to
 * Read in a new context, and copies the result with the path attached. Every step appends to one
 * shared issue list, so issue order follows the order of the steps.
 */
namespace PrineZo;

/// <summary>
/// Reads and validates a slide descriptor file.
/// </summary>
public static class SlideDescriptorReader
{
    /// <summary>The only descriptor format this build reads. A read never writes the file.</summary>
    public const string FormatV1 = "slide/1";

    /// <summary>
    /// RejectUnknown compares keys ordinally and case-sensitively, so "Fields" is unknown. Closest
    /// keeps the first entry that reaches the smallest distance, so the order of these keys decides
    /// which suggestion wins a tie.
    /// </summary>
    private static readonly string[] TopKeys =
        ["format", "name", "aliases", "tags", "fields", "blocks", "attributes", "animation", "video",
         "sort", "expires", "image_slots", "ai_prompt"];

    /// <summary>
    /// The same list checks fields at the top level and fields inside each block.
    /// </summary>
    private static readonly string[] FieldKeys =
        ["name", "type", "source", "required", "prompt", "default", "format", "anchor", "align",
         "max_chars", "group", "event", "rule", "item", "from", "part", "min", "max", "image_slot"];

    /// <summary>
    /// CheckField uses an exact, case-sensitive match, so "Text" is reported as a bad type.
    /// </summary>
    private static readonly string[] Types = ["text", "number", "date", "image"];

    private static readonly string[] Sources =
        ["manual", "group", "calendar", "date-rule", "sermon", "headcount", "ai-background"];

    /// <summary>
    /// Lowercase only; ReadAttributes lowercases month_images keys first, so "March" still matches.
    /// </summary>
    private static readonly string[] Months =
        ["january", "february", "march", "april", "may", "june", "july", "august", "september",
         "october", "november", "december"];

    /// <summary>
    /// Reads descriptor text.
    /// </summary>
    /// <param name="text">The whole descriptor.</param>
    /// <param name="context">What lives next to the file. Without a file name the name rules are skipped.</param>
    public static SlideDocument Read(string text, SlideReadContext? context = null)
    {
        // A null context is replaced with a fresh one, so later steps read its members without
        // null checks.
        context ??= new SlideReadContext();

        var issues = new List<SlideDiagnostic>();

        // Parse errors go into the list first, so they come before any mapping or validation
        // issue.
        var parsed = SlideYaml.Parse(text);
        issues.AddRange(parsed.Errors);

        // With no root tree, mapping and validation are skipped and the document carries only the
        // parse issues, with no descriptor.
        if (parsed.Root is null)
        {
            return new SlideDocument { Issues = issues };
        }

        // Unknown top-level keys are reported, but mapping still goes on and ignores them.
        RejectUnknown(parsed.Root, TopKeys, issues);

        // Mapping comes first because validation reads mapped values with their defaults already
        // applied, such as the "never" expiry.
        var slide = Map(parsed.Root, context, issues);
        Validate(slide, context, issues);

        return new SlideDocument { Descriptor = slide, Issues = issues };
    }

    /// <summary>
    /// Reads a descriptor file. The file name, groups and shape names are checked against what lives
    /// next to it.
    /// </summary>
    /// <param name="path">The descriptor path.</param>
    public static SlideDocument ReadFile(string path, SlideReadContext? context = null)
    {
        context ??= new SlideReadContext();

        // A BaseName set by the caller overrides the file name; otherwise "lib/welcome.yaml" gives
        // "welcome".
        var name = context.BaseName.Length > 0 ? context.BaseName : Path.GetFileNameWithoutExtension(path);
        // The true or false result of TryPurpose is not used; only its purpose and starter outputs
        // are, and a Purpose set by the caller replaces the first.
        SlideLibraryLayout.TryPurpose(path, out var purpose, out var starter);
        if (context.Purpose.Length > 0)
        {
            purpose = context.Purpose;
        }

        // The slide file is required when the caller asks for it or when the path does not mark a
        // starter.
        var required = context.RequireSlideFile || !starter;
        // The slide file is looked for beside the descriptor under the same base name, so
        // "welcome.yaml" pairs with "welcome.pptx". A path with no directory part is looked up
        // relative to the working directory.
        var pptx = File.Exists(Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, name + ".pptx"));
        var shapes = context.ShapeNames;
        // Shape names from the caller win; the .pptx is read only when none were given. With
        // neither, ShapeNames stays null and CheckField skips the box check.
        if (shapes is null && pptx)
        {
            shapes = SlidePptxNames.Read(Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, name + ".pptx"));
        }

        // RequireSlideFile ends up false whenever either starter flag is set, so a starter never
        // gets the missing-slide-file issue.
        var inner = new SlideReadContext
        {
            BaseName = name,
            Purpose = purpose,
            IsStarter = starter || context.IsStarter,
            RequireSlideFile = required && !starter && !context.IsStarter,
            SlideFileExists = pptx,
            ShapeNames = shapes,
            FileExists = context.FileExists,
            GroupExists = context.GroupExists,
            GroupSuggestions = context.GroupSuggestions,
        };

        // The missing-file check comes after the inner context is built, but it uses only the
        // path. Line 0 means the problem belongs to no line of the file.
        if (!File.Exists(path))
        {
            return new SlideDocument
            {
                Issues = [SlideDiagnostic.Error("V-21", 0, string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_FileNotFound"), path))],
            };
        }

        // The inner context is what turns on the file-name, purpose, slide-file and shape checks
        // inside Read.
        var document = Read(File.ReadAllText(path), inner);
        // The document is rebuilt so the descriptor carries the path and file-based details, while
        // the issues pass through unchanged.
        return new SlideDocument
        {
            Issues = document.Issues,
            Descriptor = CopyPath(document.Descriptor, path, name, purpose, starter || context.IsStarter),
        };
    }

    /// <summary>
    /// Makes a new descriptor from the mapped one and replaces the base name, purpose, starter flag
    /// and path. List and object members are copied as references, not cloned. A member added to
    /// SlideDescriptor and left out here is dropped from results of ReadFile. Null stays null, for
    /// a read that produced no descriptor.
    /// </summary>
    private static SlideDescriptor? CopyPath(SlideDescriptor? source, string path, string baseName, string purpose, bool starter)
    {
        if (source is null)
        {
            return null;
        }

        return new SlideDescriptor
        {
            Format = source.Format,
            Name = source.Name,
            Aliases = source.Aliases,
            Tags = source.Tags,
            Sort = source.Sort,
            Expires = source.Expires,
            Attributes = source.Attributes,
            Fields = source.Fields,
            Blocks = source.Blocks,
            Animation = source.Animation,
            Video = source.Video,
            ImageSlots = source.ImageSlots,
            AiPrompt = source.AiPrompt,
            BaseName = baseName,
            Purpose = purpose,
            IsStarter = starter,
            Path = path,
        };
    }

    private static SlideDescriptor Map(SlideYamlMap root, SlideReadContext context, List<SlideDiagnostic> issues)
    {
        // Fields and blocks are read before anything else because the default expiry is taken from
        // them.
        var fields = ReadFields(MapList(root, "fields"), issues);
        var blocks = ReadBlocks(MapList(root, "blocks"), issues);

        var expires = Scalar(root, "expires");
        // With no expires key, the name of the first required date field wins, looking at
        // top-level fields before block fields. For example, a required date field "event_date"
        // gives Expires "event_date"; with no such field the value is "never".
        if (expires.Length == 0)
        {
            var date = fields.Concat(blocks.SelectMany(block => block.Fields))
                .FirstOrDefault(field => field.Required && field.Type == "date");
            expires = date is not null ? date.Name : "never";
        }

        // Sort defaults to true when the key is absent or is not a valid yes/no value.
        return new SlideDescriptor
        {
            Format = Scalar(root, "format"),
            Name = Scalar(root, "name"),
            Aliases = StringList(root, "aliases"),
            Tags = StringList(root, "tags"),
            Sort = Yes(root, "sort", true, issues),
            Expires = expires,
            Attributes = ReadAttributes(root, issues),
            Fields = fields,
            Blocks = blocks,
            Animation = ReadAnimation(root, issues),
            Video = ReadVideo(root, issues),
            ImageSlots = ReadSlots(MapList(root, "image_slots")),
            AiPrompt = ReadPrompt(root),
            BaseName = context.BaseName,
            Purpose = context.Purpose,
            IsStarter = context.IsStarter,
        };
    }

    private static void Validate(SlideDescriptor slide, SlideReadContext context, List<SlideDiagnostic> issues)
    {
        // The comparison is ordinal, so "Slide/1" fails; a blank format is shown as "(blank)" in
        // the message.
        if (!string.Equals(slide.Format, FormatV1, StringComparison.Ordinal))
        {
            issues.Add(SlideDiagnostic.Error("V-01", 1,
                SlideTexts.Format(slide.Format.Length == 0 ? "(blank)" : slide.Format)));
        }

        if (string.IsNullOrWhiteSpace(slide.Name))
        {
            issues.Add(SlideDiagnostic.Error("V-02", 1, SlideTexts.NeedName()));
        }

        // File-name rules run only when a base name is known, which is why Read without a file
        // skips them.
        if (context.BaseName.Length > 0 && !SlideFileName.IsBaseName(context.BaseName))
        {
            issues.Add(SlideDiagnostic.Error("V-04", 1, SlideTexts.BadFileName()));
        }

        // Both branches raise the same code: the first when a base name is known but no purpose
        // was found, the second when a purpose is present but not recognised by
        // SlideLibraryLayout.
        if (context.BaseName.Length > 0 && context.Purpose.Length == 0)
        {
            issues.Add(SlideDiagnostic.Error("V-20", 1, SlideTexts.Purpose(context.BaseName)));
        }
        else if (context.Purpose.Length > 0 && !SlideLibraryLayout.IsPurpose(context.Purpose))
        {
            issues.Add(SlideDiagnostic.Error("V-20", 1, SlideTexts.Purpose(context.BaseName)));
        }

        if (context.RequireSlideFile && !context.IsStarter && !context.SlideFileExists)
        {
            issues.Add(SlideDiagnostic.Error("V-03", 1,
                SlideTexts.MissingPptx(context.BaseName, context.Purpose)));
        }

        // One name set serves every field that AllFields yields, so a name used twice anywhere is
        // reported at the second use.
        var names = new HashSet<string>(StringComparer.Ordinal);
        foreach (var field in slide.AllFields())
        {
            CheckField(field, names, context, issues);
        }

        CheckBackground(slide, context, issues);

        // The video file is checked only when the caller supplied a FileExists callback and the
        // file name is not blank.
        if (slide.Video is not null && context.FileExists is not null &&
            slide.Video.File.Length > 0 && !context.FileExists(slide.Video.File))
        {
            issues.Add(SlideDiagnostic.Error("V-12", slide.Video.Line,
                SlideTexts.MissingBackground(slide.Video.File)));
        }
    }

    /// <summary>
    /// The checks are independent, so one field can collect several issues in a single pass.
    /// </summary>
    private static void CheckField(SlideField field, HashSet<string> names, SlideReadContext context, List<SlideDiagnostic> issues)
    {
        // A blank name is reported under the duplicate code and is never added to the set, because
        // the || short-circuits before Add.
        if (field.Name.Length == 0 || !names.Add(field.Name))
        {
            issues.Add(SlideDiagnostic.Error("V-07", field.Line,
                SlideTexts.DuplicateField(field.Name.Length == 0 ? "(blank)" : field.Name)));
        }

        if (!Types.Contains(field.Type))
        {
            issues.Add(SlideDiagnostic.Error("V-06", field.Line, SlideTexts.BadType(field.Name)));
        }

        if (!Sources.Contains(field.Source))
        {
            issues.Add(SlideDiagnostic.Error("V-06", field.Line, SlideTexts.BadSource(field.Name)));
        }

        // Manual fields must carry a prompt; for example, a manual field with no prompt key reads
        // as an empty prompt and fails here.
        if (field.Source == "manual" && field.Prompt.Length == 0)
        {
            issues.Add(SlideDiagnostic.Error("V-11", field.Line, SlideTexts.NeedPrompt(field.Name)));
        }

        // Headcount fields are the only source exempt from needing a placement.
        if (!field.Anchor.IsPlaced && field.Source != "headcount")
        {
            issues.Add(SlideDiagnostic.Error("V-09", field.Line, SlideTexts.NeedAnchor(field.Name)));
        }

        // The off-slide issue points at the anchor's line, not the field's line.
        if (field.Anchor.HasPixels && !Inside(field.Anchor))
        {
            issues.Add(SlideDiagnostic.Error("V-09", field.Anchor.Line, SlideTexts.OffSlide(field.Name)));
        }

        // Shape names are matched ordinally, so a box must match the PowerPoint shape name
        // exactly, including case.
        if (field.Anchor.HasBox && context.ShapeNames is not null &&
            !context.ShapeNames.Contains(field.Anchor.Box, StringComparer.Ordinal))
        {
            issues.Add(SlideDiagnostic.Error("V-08", field.Anchor.Line, SlideTexts.MissingBox(field.Anchor.Box)));
        }

        if (field.Source == "group" && context.GroupExists is not null && field.Group.Length > 0 &&
            !context.GroupExists(field.Group))
        {
            // Suggestions are optional; without the callback the message gets an empty list.
            var near = context.GroupSuggestions?.Invoke(field.Group) ?? Array.Empty<string>();
            issues.Add(SlideDiagnostic.Error("V-10", field.Line,
                SlideTexts.MissingGroup(field.Group, string.Join(", ", near))));
        }
    }

    /// <summary>
    /// A missing coordinate counts as 0, so a missing width or height always fails the w &gt; 0 and
    /// h &gt; 0 test. The box must fit within 1920 by 1080 pixels: for example, x 1800 with w 200
    /// ends at 2000 and is off the slide, while x 1720 with w 200 ends exactly at 1920 and passes.
    /// </summary>
    private static bool Inside(SlideAnchor anchor)
    {
        var x = anchor.X ?? 0;
        var y = anchor.Y ?? 0;
        var w = anchor.W ?? 0;
        var h = anchor.H ?? 0;
        return x >= 0 && y >= 0 && w > 0 && h > 0 && x + w <= 1920 && y + h <= 1080;
    }

    /// <summary>
    /// Giving both a tag and a file raises one issue, and the file is still checked for existence
    /// afterwards.
    /// </summary>
    private static void CheckBackground(SlideDescriptor slide, SlideReadContext context, List<SlideDiagnostic> issues)
    {
        var hasTag = slide.Attributes.BackgroundTag.Length > 0;
        var hasFile = slide.Attributes.BackgroundFile.Length > 0;
        if (hasTag && hasFile)
        {
            issues.Add(SlideDiagnostic.Error("V-12", 1, SlideTexts.BackgroundChoice()));
        }

        if (hasFile && context.FileExists is not null && !context.FileExists(slide.Attributes.BackgroundFile))
        {
            issues.Add(SlideDiagnostic.Error("V-12", 1,
                SlideTexts.MissingBackground(slide.Attributes.BackgroundFile)));
        }

        // An unknown month is reported and its image is not checked; a known month's image is
        // checked only when FileExists was supplied.
        foreach (var month in slide.Attributes.MonthImages.Keys)
        {
            if (!Months.Contains(month))
            {
                issues.Add(SlideDiagnostic.Error("V-13", 1, SlideTexts.BadMonth(month)));
            }
            else if (context.FileExists is not null && !context.FileExists(slide.Attributes.MonthImages[month]))
            {
                issues.Add(SlideDiagnostic.Error("V-12", 1,
                    SlideTexts.MissingBackground(slide.Attributes.MonthImages[month])));
            }
        }
    }

    private static SlideAttributes ReadAttributes(SlideYamlMap root, List<SlideDiagnostic> issues)
    {
        // A missing key or a value that is not a map yields default attributes, with no issue
        // raised.
        if (!root.Try("attributes", out var node) || node is not SlideYamlMap map)
        {
            return new SlideAttributes();
        }

        RejectUnknown(map, ["kind", "frequency", "background", "month_images", "position"], issues);

        var tag = string.Empty;
        var file = string.Empty;
        if (map.Try("background", out var background) && background is SlideYamlMap backgroundMap)
        {
            RejectUnknown(backgroundMap, ["tag", "file"], issues);
            tag = Scalar(backgroundMap, "tag");
            file = Scalar(backgroundMap, "file");
        }

        var months = new Dictionary<string, string>(StringComparer.Ordinal);
        if (map.Try("month_images", out var images) && images is SlideYamlMap imagesMap)
        {
            foreach (var entry in imagesMap.Entries)
            {
                // Keys are lowercased before storing, so "March" and "march" land on one entry and
                // the later one wins. An image value that is not a scalar becomes an empty string.
                months[entry.Key.ToLowerInvariant()] = ScalarOf(entry.Value);
            }
        }

        // Kind defaults to "one-time" and Position to "auto" when the key is absent or blank.
        return new SlideAttributes
        {
            Kind = Scalar(map, "kind").Length == 0 ? "one-time" : Scalar(map, "kind"),
            Frequency = Scalar(map, "frequency"),
            BackgroundTag = tag,
            BackgroundFile = file,
            MonthImages = months,
            Position = Scalar(map, "position").Length == 0 ? "auto" : Scalar(map, "position"),
        };
    }

    private static SlideAnimation ReadAnimation(SlideYamlMap root, List<SlideDiagnostic> issues)
    {
        if (!root.Try("animation", out var node) || node is not SlideYamlMap map)
        {
            return new SlideAnimation();
        }

        RejectUnknown(map, ["type", "speed", "applies_to"], issues);

        // Type defaults to "none" and speed to "medium" when the key is blank or missing.
        return new SlideAnimation
        {
            Type = Scalar(map, "type").Length == 0 ? "none" : Scalar(map, "type"),
            Speed = Scalar(map, "speed").Length == 0 ? "medium" : Scalar(map, "speed"),
            AppliesTo = StringList(map, "applies_to"),
        };
    }

    private static SlideVideo? ReadVideo(SlideYamlMap root, List<SlideDiagnostic> issues)
    {
        if (!root.Try("video", out var node) || node is not SlideYamlMap map)
        {
            // Null, rather than an empty video, is what lets Validate skip the video check
            // entirely.
            return null;
        }

        RejectUnknown(map, ["file", "loop", "muted"], issues);

        // Both flags default to true, and the map's own line is kept so a missing-file issue
        // points at the video block.
        return new SlideVideo
        {
            File = Scalar(map, "file"),
            Loop = Yes(map, "loop", true, issues),
            Muted = Yes(map, "muted", true, issues),
            Line = map.Line,
        };
    }

    private static SlideAiPromptOverride? ReadPrompt(SlideYamlMap root)
    {
        // Keys inside ai_prompt are not compared against any allow-list, so unknown keys there
        // raise no issue.
        if (!root.Try("ai_prompt", out var node) || node is not SlideYamlMap map)
        {
            return null;
        }

        return new SlideAiPromptOverride
        {
            Opening = Scalar(map, "opening"),
            Reflect = Scalar(map, "reflect"),
            SlideText = Scalar(map, "slide_text"),
            Styles = StringList(map, "styles"),
            Aspect = Scalar(map, "aspect"),
        };
    }

    private static List<SlideBlock> ReadBlocks(IReadOnlyList<SlideYamlNode> nodes, List<SlideDiagnostic> issues)
    {
        var blocks = new List<SlideBlock>();

        foreach (var node in nodes)
        {
            // Items that are not maps, such as a bare string in the list, are skipped without an
            // issue.
            if (node is not SlideYamlMap map)
            {
                continue;
            }

            RejectUnknown(map, ["name", "count", "month", "repeat_to_end", "layout", "fields"], issues);

            var layout = new SlideBlockLayout();
            if (map.Try("layout", out var layoutNode) && layoutNode is SlideYamlMap layoutMap)
            {
                RejectUnknown(layoutMap, ["box", "direction", "gap"], issues);
                // A layout with no direction goes "down", and a gap that is absent or not an
                // integer becomes 0.
                layout = new SlideBlockLayout
                {
                    Box = Scalar(layoutMap, "box"),
                    Direction = Scalar(layoutMap, "direction").Length == 0 ? "down" : Scalar(layoutMap, "direction"),
                    Gap = Int(layoutMap, "gap") ?? 0,
                };
            }

            // A block's month defaults to "target", and repeat_to_end defaults to false, unlike
            // most flags here, which default to true.
            blocks.Add(new SlideBlock
            {
                Name = Scalar(map, "name"),
                Count = Scalar(map, "count"),
                Month = Scalar(map, "month").Length == 0 ? "target" : Scalar(map, "month"),
                RepeatToEnd = Yes(map, "repeat_to_end", false, issues),
                Layout = layout,
                Fields = ReadFields(MapList(map, "fields"), issues),
            });
        }

        return blocks;
    }

    private static List<SlideField> ReadFields(IReadOnlyList<SlideYamlNode> nodes, List<SlideDiagnostic> issues)
    {
        var fields = new List<SlideField>();

        foreach (var node in nodes)
        {
            if (node is not SlideYamlMap map)
            {
                continue;
            }

            RejectUnknown(map, FieldKeys, issues);

            // Required defaults to true and align to "center"; numeric keys that do not parse as
            // integers become null.
            fields.Add(new SlideField
            {
                Name = Scalar(map, "name"),
                Type = Scalar(map, "type"),
                Source = Scalar(map, "source"),
                Required = Yes(map, "required", true, issues),
                Prompt = Scalar(map, "prompt"),
                Default = Scalar(map, "default"),
                Format = Scalar(map, "format"),
                Anchor = ReadAnchor(map),
                Align = Scalar(map, "align").Length == 0 ? "center" : Scalar(map, "align"),
                MaxChars = Int(map, "max_chars"),
                Group = Scalar(map, "group"),
                Event = Scalar(map, "event"),
                Rule = Scalar(map, "rule"),
                Item = Scalar(map, "item"),
                From = Scalar(map, "from"),
                Part = Scalar(map, "part"),
                Min = Int(map, "min"),
                Max = Int(map, "max"),
                ImageSlot = ReadFieldSlot(map),
                Line = map.Line,
            });
        }

        return fields;
    }

    /// <summary>
    /// An explicit image_slot map wins and inherits the field's name and from as fallbacks.
    /// Otherwise an image-type or ai-background field gets an implied background slot; any other
    /// field gets none.
    /// </summary>
    private static SlideImageSlot? ReadFieldSlot(SlideYamlMap field)
    {
        if (field.Try("image_slot", out var node) && node is SlideYamlMap map)
        {
            return OneSlot(map, Scalar(field, "name"), Scalar(field, "from"));
        }

        if (Scalar(field, "source") == "ai-background" || Scalar(field, "type") == "image")
        {
            return new SlideImageSlot { Name = Scalar(field, "name"), Placement = "background", From = Scalar(field, "from") };
        }

        return null;
    }

    private static List<SlideImageSlot> ReadSlots(IReadOnlyList<SlideYamlNode> nodes)
    {
        var slots = new List<SlideImageSlot>();
        foreach (var node in nodes)
        {
            // Non-map entries are skipped silently, as in the field and block readers.
            if (node is SlideYamlMap map)
            {
                slots.Add(OneSlot(map, Scalar(map, "name"), Scalar(map, "from")));
            }
        }

        return slots;
    }

    /// <summary>
    /// The slot's own name and from take precedence over the passed fallbacks; placement defaults
    /// to "background".
    /// </summary>
    private static SlideImageSlot OneSlot(SlideYamlMap map, string name, string from)
    {
        var placement = Scalar(map, "placement");
        return new SlideImageSlot
        {
            Name = Scalar(map, "name").Length > 0 ? Scalar(map, "name") : name,
            Placement = placement.Length == 0 ? "background" : placement,
            Aspect = Scalar(map, "aspect"),
            From = Scalar(map, "from").Length > 0 ? Scalar(map, "from") : from,
        };
    }

    private static SlideAnchor ReadAnchor(SlideYamlMap field)
    {
        // With no anchor map, the anchor takes the field's line so a missing-anchor issue points
        // at the field.
        if (!field.Try("anchor", out var node) || node is not SlideYamlMap map)
        {
            return new SlideAnchor { Line = field.Line };
        }

        return new SlideAnchor
        {
            Box = Scalar(map, "box"),
            X = Int(map, "x"),
            Y = Int(map, "y"),
            W = Int(map, "w"),
            H = Int(map, "h"),
            Line = map.Line,
        };
    }

    /// <summary>
    /// Each unknown key gets its own issue on its own line, with the nearest allowed key as a
    /// suggestion.
    /// </summary>
    private static void RejectUnknown(SlideYamlMap map, IReadOnlyList<string> allowed, List<SlideDiagnostic> issues)
    {
        foreach (var entry in map.Entries)
        {
            if (!allowed.Contains(entry.Key))
            {
                issues.Add(SlideDiagnostic.Error("V-05", entry.Line,
                    SlideTexts.Unknown(entry.Line, entry.Key, Closest(entry.Key, allowed))));
            }
        }
    }

    private static string Closest(string word, IReadOnlyList<string> allowed)
    {
        // "name" is used only when the allow-list is empty; otherwise the first candidate replaces
        // it on the first pass, since every distance is below int.MaxValue.
        var best = allowed.Count > 0 ? allowed[0] : "name";
        var bestDistance = int.MaxValue;

        foreach (var candidate in allowed)
        {
            var distance = EditDistance(word, candidate);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = candidate;
            }
        }

        return best;
    }

    /// <summary>
    /// Levenshtein distance: grid[i, j] holds the cost of turning the first i characters of left
    /// into the first j of right. The edges count pure deletions and insertions. Characters are
    /// compared exactly, so case counts, and a swapped pair costs 2: "tpye" against "type" gives 2.
    /// </summary>
    private static int EditDistance(string left, string right)
    {
        var grid = new int[left.Length + 1, right.Length + 1];
        for (var value = 0; value <= left.Length; value++)
        {
            grid[value, 0] = value;
        }

        for (var value = 0; value <= right.Length; value++)
        {
            grid[0, value] = value;
        }

        for (var i = 1; i <= left.Length; i++)
        {
            for (var j = 1; j <= right.Length; j++)
            {
                var cost = left[i - 1] == right[j - 1] ? 0 : 1;
                grid[i, j] = Math.Min(Math.Min(grid[i - 1, j] + 1, grid[i, j - 1] + 1), grid[i - 1, j - 1] + cost);
            }
        }

        return grid[left.Length, right.Length];
    }

    /// <summary>
    /// Only the exact lowercase words "yes" and "no", after trimming, are accepted. "Yes", "true",
    /// an empty value or a nested map raise an issue and return the fallback, as an absent key does
    /// without an issue.
    /// </summary>
    private static bool Yes(SlideYamlMap map, string key, bool fallback, List<SlideDiagnostic> issues)
    {
        if (!map.Try(key, out var node))
        {
            return fallback;
        }

        var value = ScalarOf(node);
        if (value == "yes")
        {
            return true;
        }

        if (value == "no")
        {
            return false;
        }

        issues.Add(SlideDiagnostic.Error("V-19", node.Line, SlideTexts.YesNo(node.Line)));
        return fallback;
    }

    private static IReadOnlyList<SlideYamlNode> MapList(SlideYamlMap map, string key)
    {
        // A key whose value is not a list reads as an empty list, with no issue.
        return map.Try(key, out var node) && node is SlideYamlList list ? list.Items : Array.Empty<SlideYamlNode>();
    }

    /// <summary>
    /// A single scalar is accepted as a one-item list, so "tags: sermon" gives ["sermon"]; a nested
    /// map gives one empty string.
    /// </summary>
    private static List<string> StringList(SlideYamlMap map, string key)
    {
        var values = new List<string>();
        if (!map.Try(key, out var node))
        {
            return values;
        }

        if (node is SlideYamlList list)
        {
            foreach (var item in list.Items)
            {
                values.Add(ScalarOf(item));
            }
        }
        else
        {
            values.Add(ScalarOf(node));
        }

        return values;
    }

    private static string Scalar(SlideYamlMap map, string key)
    {
        return map.Try(key, out var node) ? ScalarOf(node) : string.Empty;
    }

    private static string ScalarOf(SlideYamlNode node)
    {
        // Values are trimmed, and anything that is not a scalar reads as empty, so a missing key,
        // a blank value and a map all look the same to callers.
        return node is SlideYamlScalar scalar ? scalar.Value.Trim() : string.Empty;
    }

    private static int? Int(SlideYamlMap map, string key)
    {
        var text = Scalar(map, key);
        // Invariant culture with NumberStyles.Integer allows surrounding whitespace and a leading
        // sign, so " -5 " gives -5, while "12.5", "1,000" or an empty value give null.
        return int.TryParse(text, System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : null;
    }
}

/// <summary>
/// Reads the shape names written on a one-page PowerPoint slide, so a field can be checked against
/// a box that really exists. Inside a .pptx a slide is XML, and every shape carries name="...".
/// </summary>
public static class SlidePptxNames
{
    /// <summary>
    /// Reads one slide's shape names. A missing or unreadable file reads as no names at all.
    /// </summary>
    /// <param name="path">The one-page PowerPoint file.</param>
    public static IReadOnlyList<string> Read(string path)
    {
        var names = new List<string>();
        if (!File.Exists(path))
        {
            return names;
        }

        try
        {
            // A .pptx is a zip archive, so its slide XML is read straight from the archive
            // entries.
            using var zip = System.IO.Compression.ZipFile.OpenRead(path);
            foreach (var entry in zip.Entries)
            {
                // The prefix and suffix match every slide part in the archive, ignoring case, so a
                // file with several slides gives the names of all of them.
                if (!entry.FullName.StartsWith("ppt/slides/slide", StringComparison.OrdinalIgnoreCase) ||
                    !entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                using var reader = new StreamReader(entry.Open());
                var xml = reader.ReadToEnd();
                var index = 0;
                while (true)
                {
                    // This is a plain text search, not an XML parse, so every name="…" occurrence
                    // in the slide XML is collected, whatever element it belongs to.
                    var find = xml.IndexOf("name=\"", index, StringComparison.Ordinal);
                    if (find < 0)
                    {
                        break;
                    }

                    var start = find + "name=\"".Length;
                    // A value with no closing quote gives -1, and an empty value gives end equal
                    // to start; neither is added.
                    var end = xml.IndexOf('"', start);
                    if (end > start)
                    {
                        names.Add(xml.Substring(start, end - start));
                    }

                    // The index always moves forward, so the loop ends: past the closing quote
                    // after a value, or one character past the opening quote otherwise.
                    index = end > start ? end + 1 : start + 1;
                }
            }
        }
        catch (IOException)
        {
            // Names gathered before the failure are returned, so a damaged archive can yield a
            // partial list; only these two exception types are caught here.
            return names;
        }
        catch (InvalidDataException)
        {
            return names;
        }

        return names;
    }
}
