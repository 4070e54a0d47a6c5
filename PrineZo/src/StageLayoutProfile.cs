/*
 * Defines a stage-display layout as a mutable, JSON-serializable profile, along with the helpers
 * that normalize, choose and compare profiles. Stored JSON enters through TryReadStored. It fills
 * absent size and chord-colour fields from defaults or sibling values and then calls Clamp, as
 * Copy also does, so the kind, sizes, palette ids and pedal keys end up inside the allowed sets.
 * StageLayoutBook picks one preset per service name and hands back a copy. The static classes that
 * follow supply the whitelists Clamp checks against, save-time checks keyed on RowId and
 * UpdatedUnix, a per-key pedal debounce, and string classifiers for advance source and live item
 * kind.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    /// <summary>
    /// The property initializers are the Classic preset, and Classic() just returns a new instance.
    /// Setters accept anything, so values are only in range after Clamp has run.
    /// </summary>
    public sealed class StageLayoutProfile
    {
        /// <summary>
        /// A fresh 32-hex-digit GUID without hyphens for each new instance. LookStamp blanks it so
        /// that SameLook ignores it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Name { get; set; } = "Classic";
        public string ServiceName { get; set; } = string.Empty;

        /// <summary>
        /// Clamp reduces this to "classic", "stack" or "side". A value StageLayoutKind.IsBand
        /// rejects becomes "classic", and any other band value becomes "side".
        /// </summary>
        public string Kind { get; set; } = "classic";
        public int CurrentWidthPercent { get; set; } = 60;
        public string FontFamily { get; set; } = "Segoe UI";
        /// <summary>
        /// MinSizePt and MaxSizePt bound every point size in Clamp and PointsFromPercent.
        /// </summary>
        public const int DefaultCurrentPt = 60;
        public const int DefaultNextPt = 48;
        public const int DefaultChordPt = 32;
        public const int MinSizePt = 12;
        public const int MaxSizePt = 160;
        public int CurrentSizePt { get; set; } = DefaultCurrentPt;
        public int NextSizePt { get; set; } = DefaultNextPt;
        public int CurrentChordSizePt { get; set; } = DefaultChordPt;
        public int NextChordSizePt { get; set; } = DefaultChordPt;
        /// <summary>
        /// The converter lets a fractional JSON number through, rounding it away from zero (72.5
        /// becomes 73). A non-number token such as the string "80" raises JsonException, which
        /// TryReadStored turns into null.
        /// </summary>
        [JsonConverter(typeof(WholeNumberConverter))]
        public int NextSizePercent { get; set; } = 80;
        public bool NextBold { get; set; } = true;
        public bool SectionCapitals { get; set; } = true;
        public string CurrentColor { get; set; } = "white";
        public string NextColor { get; set; } = "light-gray";
        public string CurrentChordColor { get; set; } = "white";
        /// <summary>
        /// When false, ChordInkId ignores CurrentChordColor, and ReadStored overwrites it with
        /// CurrentColor. The NextChordColorStored flag works the same way for the next band.
        /// </summary>
        public bool CurrentChordColorStored { get; set; } = true;
        public string NextChordColor { get; set; } = "light-gray";
        public bool NextChordColorStored { get; set; } = true;
        public string NowLabelColor { get; set; } = "yellow";
        public string NextLabelColor { get; set; } = "light-blue";
        public string BackgroundColor { get; set; } = "black";
        public bool ShowSongBackground { get; set; }
        public bool ShowSection { get; set; } = true;
        public bool ShowSlideCount { get; set; } = true;
        public bool ShowClock { get; set; } = true;
        public bool ShowNextSong { get; set; } = true;
        public bool ShowCountdown { get; set; } = true;
        public bool ShowAdvancedBy { get; set; } = true;
        public bool ShowOperatorMessage { get; set; } = true;
        public string PedalNext { get; set; } = "PageDown";
        public string PedalBack { get; set; } = "PageUp";
        public bool UsePedal { get; set; }
        public bool Debounce { get; set; } = true;
        public int DebounceMs { get; set; } = 500;
        /// <summary>
        /// Conflicts and DeleteIds in StageLayoutSavePlan skip rows whose RowId is zero or
        /// negative.
        /// </summary>
        public int RowId { get; set; }
        public long UpdatedUnix { get; set; }

        public static StageLayoutProfile Classic()
        {
            return new StageLayoutProfile();
        }

        /// <summary>
        /// Rewrites every field that has a range or whitelist, in place. Unknown colours, kinds and
        /// keys fall back to defaults instead of throwing.
        /// </summary>
        public void Clamp()
        {
            // A null or blank name becomes "Classic". Names over 80 characters are cut to 80, the
            // same limit TemporaryName uses.
            Name = (Name ?? string.Empty).Trim();
            if (Name.Length == 0)
            {
                Name = "Classic";
            }
            if (Name.Length > 80)
            {
                Name = Name.Substring(0, 80);
            }
            ServiceName = (ServiceName ?? string.Empty).Trim();
            if (!StageLayoutKind.IsBand(Kind))
            {
                Kind = "classic";
            }
            else if (string.Equals(Kind, "stack", StringComparison.OrdinalIgnoreCase))
            {
                Kind = "stack";
            }
            else
            {
                Kind = "side";
            }
            // Percent examples: a width of 90 becomes 80, and a next-size percent of 40 becomes
            // 50.
            CurrentWidthPercent = Math.Clamp(CurrentWidthPercent, 30, 80);
            NextSizePercent = Math.Clamp(NextSizePercent, 50, 100);
            CurrentSizePt = Math.Clamp(CurrentSizePt, MinSizePt, MaxSizePt);
            NextSizePt = Math.Clamp(NextSizePt, MinSizePt, MaxSizePt);
            // A zero or negative chord size is first replaced by 32, so 0 ends up as 32 rather
            // than the minimum 12. The lyric sizes above lack this step, so 0 there becomes 12.
            CurrentChordSizePt = Math.Clamp(CurrentChordSizePt <= 0 ? DefaultChordPt : CurrentChordSizePt, MinSizePt, MaxSizePt);
            NextChordSizePt = Math.Clamp(NextChordSizePt <= 0 ? DefaultChordPt : NextChordSizePt, MinSizePt, MaxSizePt);
            // Examples: 0 becomes 500, 50 becomes 100, and 5000 becomes 2000.
            DebounceMs = Math.Clamp(DebounceMs <= 0 ? 500 : DebounceMs, 100, 2000);
            FontFamily = string.IsNullOrWhiteSpace(FontFamily) ? "Segoe UI" : FontFamily.Trim();
            // Ids are matched case-insensitively and rewritten to the palette's spelling. "Yellow"
            // becomes "yellow", but "light-blue" is not in CurrentInks, so CurrentColor falls back
            // to "white".
            CurrentColor = StagePalette.Canonical(StagePalette.CurrentInks, CurrentColor, "white");
            NextColor = StagePalette.Canonical(StagePalette.NextInks, NextColor, "light-gray");
            CurrentChordColor = StagePalette.Canonical(StagePalette.CurrentInks, CurrentChordColor, "white");
            NextChordColor = StagePalette.Canonical(StagePalette.NextInks, NextChordColor, "light-gray");
            NowLabelColor = StagePalette.Canonical(StagePalette.LabelInks, NowLabelColor, "yellow");
            NextLabelColor = StagePalette.Canonical(StagePalette.LabelInks, NextLabelColor, "light-blue");
            BackgroundColor = StagePalette.Canonical(StagePalette.Backgrounds, BackgroundColor, "black");
            PedalNext = StagePedalKeys.Canonical(PedalNext, "PageDown");
            PedalBack = StagePedalKeys.Canonical(PedalBack, "PageUp");
        }

        /// <summary>
        /// Returns the palette id for chord text. A stored chord colour wins. Otherwise band
        /// layouts follow the lyric colour, and classic layouts use "white". Note that this is
        /// "white" even for the next band, whose lyric default is light-gray.
        /// </summary>
        public string ChordInkId(bool current)
        {
            var band = StageLayoutKind.IsBand(Kind);
            if (current)
            {
                if (CurrentChordColorStored)
                {
                    return string.IsNullOrWhiteSpace(CurrentChordColor) ? "white" : CurrentChordColor;
                }
                if (!band)
                {
                    return "white";
                }
                return string.IsNullOrWhiteSpace(CurrentColor) ? "white" : CurrentColor;
            }
            if (NextChordColorStored)
            {
                return string.IsNullOrWhiteSpace(NextChordColor) ? "light-gray" : NextChordColor;
            }
            if (!band)
            {
                return "white";
            }
            return string.IsNullOrWhiteSpace(NextColor) ? "light-gray" : NextColor;
        }

        /// <summary>
        /// Makes a deep copy by a JSON round trip over the public properties, then clamps it. The
        /// copy can therefore differ from a source holding out-of-range values. It does not apply
        /// ReadStored's fill-in rules.
        /// </summary>
        public StageLayoutProfile Copy()
        {
            var json = JsonSerializer.Serialize(this);
            var copy = JsonSerializer.Deserialize<StageLayoutProfile>(json) ?? Classic();
            copy.Clamp();
            return copy;
        }

        /// <summary>
        /// Returns null for blank text or JSON the parser or converter rejects. Exceptions other
        /// than JsonException still propagate. A JSON null literal yields Classic().
        /// </summary>
        public static StageLayoutProfile? TryReadStored(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                return ReadStored(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Both inputs are clamped first. Examples: (60, 80) gives 48, (50, 75) gives 37.5 and
        /// rounds to 38, and (60, 30) is treated as 50% and gives 30.
        /// </summary>
        public static int PointsFromPercent(int currentPt, int percent)
        {
            var banner = Math.Clamp(currentPt, MinSizePt, MaxSizePt);
            var whole = Math.Clamp(percent, 50, 100);
            return (int)Math.Round(banner * (whole / 100.0), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Parses twice. The typed object cannot tell an absent property from one holding its
        /// default, so a JsonDocument over the same text answers "was it present" for each fill-in
        /// rule. Presence is checked case-insensitively by TryProperty.
        /// </summary>
        private static StageLayoutProfile ReadStored(string json)
        {
            var p = JsonSerializer.Deserialize<StageLayoutProfile>(json) ?? Classic();
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            var hadBanner = HasProperty(root, nameof(CurrentSizePt));
            var hadNextPoints = HasProperty(root, nameof(NextSizePt));
            if (!hadBanner)
            {
                p.CurrentSizePt = DefaultCurrentPt;
            }
            // With no stored NextSizePt, the next size is derived from the banner size. With
            // nothing stored at all, 60 pt at 80% gives 48 pt. With CurrentSizePt 100 and a
            // percent of 72.5, the value rounds to 73, giving 73 pt.
            if (!hadNextPoints)
            {
                // This starts from the converter-rounded property, which is the default 80 when
                // the JSON has no percent.
                var whole = p.NextSizePercent;
                // The raw stored value is preferred so a fractional percent such as 72.5 still
                // counts, rounding away from zero to 73; the deserialized property is rounded the
                // same way when the JSON number is not a whole int.
                if (TryProperty(root, nameof(NextSizePercent), out var pct) && TryWhole(pct, out var f))
                {
                    whole = f;
                }
                p.NextSizePt = PointsFromPercent(p.CurrentSizePt, whole);
            }
            // Absent or non-positive chord sizes become 32.
            if (!HasProperty(root, nameof(CurrentChordSizePt)) || p.CurrentChordSizePt <= 0)
            {
                p.CurrentChordSizePt = DefaultChordPt;
            }
            if (!HasProperty(root, nameof(NextChordSizePt)) || p.NextChordSizePt <= 0)
            {
                p.NextChordSizePt = DefaultChordPt;
            }
            // When the flag itself is absent, the chord colour counts as stored only if the JSON
            // named a non-blank one. For example, a stored CurrentColor "yellow" with no chord
            // fields leaves the flag false and the chord colour "yellow".
            if (!HasProperty(root, nameof(CurrentChordColorStored)))
            {
                p.CurrentChordColorStored = HasProperty(root, nameof(CurrentChordColor))
                    && !string.IsNullOrWhiteSpace(p.CurrentChordColor);
            }
            if (!p.CurrentChordColorStored)
            {
                p.CurrentChordColor = string.IsNullOrWhiteSpace(p.CurrentColor) ? "white" : p.CurrentColor;
            }
            if (!HasProperty(root, nameof(NextChordColorStored)))
            {
                p.NextChordColorStored = HasProperty(root, nameof(NextChordColor))
                    && !string.IsNullOrWhiteSpace(p.NextChordColor);
            }
            if (!p.NextChordColorStored)
            {
                p.NextChordColor = string.IsNullOrWhiteSpace(p.NextColor) ? "light-gray" : p.NextColor;
            }
            // Clamp runs last so that colours copied from the lyric fields are still checked
            // against their palettes. For example, "light-blue" copied into NextChordColor stays,
            // because NextInks holds it.
            p.Clamp();
            return p;
        }

        private static bool HasProperty(JsonElement root, string name)
        {
            return TryProperty(root, name, out _);
        }

        /// <summary>
        /// Looks at top-level properties only and takes the first case-insensitive name match. A
        /// non-object root reports the property as absent.
        /// </summary>
        private static bool TryProperty(JsonElement root, string name, out JsonElement value)
        {
            if (root.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in root.EnumerateObject())
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        value = p.Value;
                        return true;
                    }
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Tries an exact int first, then any number through double with rounding away from zero.
        /// For example, 72.5 gives 73 and -2.5 gives -3. Non-number tokens return false with value
        /// 0.
        /// </summary>
        private static bool TryWhole(JsonElement element, out int value)
        {
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out value))
            {
                return true;
            }
            if (element.ValueKind == JsonValueKind.Number && element.TryGetDouble(out var real))
            {
                value = (int)Math.Round(real, MidpointRounding.AwayFromZero);
                return true;
            }
            value = 0;
            return false;
        }

        private sealed class WholeNumberConverter : JsonConverter<int>
        {
            /// <summary>
            /// Examples: 80 reads as 80, 72.5 reads as 73, and "80" or null throws JsonException.
            /// </summary>
            public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                if (reader.TokenType != JsonTokenType.Number)
                {
                    throw new JsonException();
                }
                if (reader.TryGetInt32(out var value))
                {
                    return value;
                }
                if (reader.TryGetDouble(out var real))
                {
                    return (int)Math.Round(real, MidpointRounding.AwayFromZero);
                }
                throw new JsonException();
            }

            public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
            {
                writer.WriteNumberValue(value);
            }
        }

        /// <summary>
        /// Both sides are clamped copies compared as serialized text with Id, RowId and UpdatedUnix
        /// blanked. Name and ServiceName still count. A null on either side, including both,
        /// returns false.
        /// </summary>
        public static bool SameLook(StageLayoutProfile? left, StageLayoutProfile? right)
        {
            if (left == null || right == null)
            {
                return false;
            }
            return string.Equals(LookStamp(left), LookStamp(right), StringComparison.Ordinal);
        }

        /// <summary>
        /// The stamps compare equal only because the serializer writes the same type's properties
        /// in the same order each time.
        /// </summary>
        private static string LookStamp(StageLayoutProfile profile)
        {
            var copy = profile.Copy();
            copy.Id = string.Empty;
            copy.RowId = 0;
            copy.UpdatedUnix = 0;
            return JsonSerializer.Serialize(copy);
        }
    }

    /// <summary>
    /// Keeps the Reached flag and its own list of presets. Later changes to the passed list do not
    /// alter Presets, though the profile objects themselves are shared.
    /// </summary>
    public sealed class StageLayoutBook
    {
        public StageLayoutBook(bool reached, IReadOnlyList<StageLayoutProfile> presets)
        {
            Reached = reached;
            Presets = presets == null ? new List<StageLayoutProfile>() : new List<StageLayoutProfile>(presets);
        }

        public bool Reached { get; }
        public List<StageLayoutProfile> Presets { get; }

        public static StageLayoutBook Unreached()
        {
            return new StageLayoutBook(false, Array.Empty<StageLayoutProfile>());
        }

        public StageLayoutProfile Choose(string? serviceName)
        {
            return Choose(Presets, serviceName);
        }

        /// <summary>
        /// Selection order is: a preset whose ServiceName equals the trimmed service
        /// case-insensitively, then the first preset with a blank ServiceName, then the first
        /// preset. For presets [A "Evening", B "", C "Morning"], " evening " picks A and "Noon"
        /// picks B. The result is always a copy.
        /// </summary>
        public static StageLayoutProfile Choose(IReadOnlyList<StageLayoutProfile> presets, string? serviceName)
        {
            if (presets == null || presets.Count == 0)
            {
                return StageLayoutProfile.Classic();
            }
            var service = (serviceName ?? string.Empty).Trim();
            if (service.Length > 0)
            {
                foreach (var preset in presets)
                {
                    if (preset != null
                        && string.Equals(preset.ServiceName, service, StringComparison.OrdinalIgnoreCase))
                    {
                        return preset.Copy();
                    }
                }
            }
            foreach (var preset in presets)
            {
                if (preset != null && string.IsNullOrWhiteSpace(preset.ServiceName))
                {
                    return preset.Copy();
                }
            }
            return presets[0].Copy();
        }
    }

    /// <summary>
    /// Color re-parses Hex through ColorTranslator on every access.
    /// </summary>
    public sealed class StageSwatch
    {
        public StageSwatch(string id, string hex)
        {
            Id = id;
            Hex = hex;
        }

        public string Id { get; }
        public string Hex { get; }
        public Color Color => ColorTranslator.FromHtml(Hex);
    }

    /// <summary>
    /// Each array is the whitelist for one kind of colour. Canonical uses a caller-supplied
    /// fallback, while Paint falls back to the array's first entry.
    /// </summary>
    public static class StagePalette
    {
        public static readonly StageSwatch[] CurrentInks = new[]
        {
            new StageSwatch("white", "#FFFFFF"),
            new StageSwatch("yellow", "#FFD23F"),
        };
        public static readonly StageSwatch[] NextInks = new[]
        {
            new StageSwatch("light-gray", "#D1D5DB"),
            new StageSwatch("white", "#FFFFFF"),
            new StageSwatch("light-blue", "#93C5FD"),
        };
        public static readonly StageSwatch[] LabelInks = new[]
        {
            new StageSwatch("yellow", "#FFD23F"),
            new StageSwatch("light-blue", "#93C5FD"),
            new StageSwatch("white", "#FFFFFF"),
        };
        public static readonly StageSwatch[] Backgrounds = new[]
        {
            new StageSwatch("black", "#000000"),
            new StageSwatch("navy", "#0F172A"),
        };

        /// <summary>
        /// A null or unknown id returns the fallback unchanged. A match returns the palette's own
        /// casing.
        /// </summary>
        public static string Canonical(StageSwatch[] choices, string id, string fallback)
        {
            foreach (var choice in choices)
            {
                if (string.Equals(choice.Id, id, StringComparison.OrdinalIgnoreCase))
                {
                    return choice.Id;
                }
            }
            return fallback;
        }

        /// <summary>
        /// For example, Paint(NextInks, "navy") returns the light-gray colour, because "navy" is
        /// not in NextInks.
        /// </summary>
        public static Color Paint(StageSwatch[] choices, string id)
        {
            foreach (var choice in choices)
            {
                if (string.Equals(choice.Id, id, StringComparison.OrdinalIgnoreCase))
                {
                    return choice.Color;
                }
            }
            return choices[0].Color;
        }

        /// <summary>
        /// The argument order does not matter. The ratio runs from 1 for equal luminance to 21 for
        /// white on black: (1 + 0.05) / (0 + 0.05).
        /// </summary>
        public static double Contrast(Color ink, Color paper)
        {
            var a = Luminance(ink);
            var b = Luminance(paper);
            var bright = Math.Max(a, b);
            var dim = Math.Min(a, b);
            return (bright + 0.05) / (dim + 0.05);
        }

        /// <summary>
        /// Each channel is scaled to 0–1 and linearized, below 0.03928 by division and above it by
        /// the 2.4 power curve. The weighted sum gives 1.0 for white and 0 for black.
        /// </summary>
        private static double Luminance(Color color)
        {
            static double Channel(int part)
            {
                var value = part / 255.0;
                return value <= 0.03928 ? value / 12.92 : Math.Pow((value + 0.055) / 1.055, 2.4);
            }
            return (0.2126 * Channel(color.R)) + (0.7152 * Channel(color.G)) + (0.0722 * Channel(color.B));
        }
    }

    public static class StagePedalKeys
    {
        /// <summary>
        /// Whitelist for PedalNext and PedalBack. Each name matches a Windows Forms Keys member, so
        /// VirtualKey can parse it.
        /// </summary>
        public static readonly string[] Names = new[]
        {
            "PageDown",
            "PageUp",
            "F13",
            "F14",
            "F15",
            "F16",
            "F17",
            "F18",
            "F19",
            "F20",
            "F21",
            "F22",
            "F23",
            "F24",
        };

        public static string Canonical(string? name, string fallback)
        {
            foreach (var allowed in Names)
            {
                if (string.Equals(allowed, name, StringComparison.OrdinalIgnoreCase))
                {
                    return allowed;
                }
            }
            return fallback;
        }

        /// <summary>
        /// Accepts any Keys member name case-insensitively, not only those in Names, and numeric
        /// strings as well. Null or unknown input gives 0.
        /// </summary>
        public static int VirtualKey(string? name)
        {
            if (Enum.TryParse<Keys>(name, true, out var key))
            {
                return (int)key;
            }
            return 0;
        }

        /// <summary>
        /// An unknown name is captioned as PageDown, because Canonical falls back to it. Only
        /// PageUp and PageDown get localized text, and F-keys are shown as their names.
        /// </summary>
        public static string Caption(string? name)
        {
            var key = Canonical(name, "PageDown");
            if (string.Equals(key, "PageUp", StringComparison.Ordinal))
            {
                return Strings.Get("Stage_KeyPageUp");
            }
            if (string.Equals(key, "PageDown", StringComparison.Ordinal))
            {
                return Strings.Get("Stage_KeyPageDown");
            }
            return key;
        }
    }

    public static class StageLayoutUseFor
    {
        /// <summary>
        /// A new preset takes the live service, while an existing one keeps its own. Both are
        /// trimmed, and null becomes empty.
        /// </summary>
        public static string ServiceName(StageLayoutProfile? preset, string? liveService, bool creating)
        {
            if (creating)
            {
                return (liveService ?? string.Empty).Trim();
            }
            return (preset?.ServiceName ?? string.Empty).Trim();
        }
    }

    public static class StageLayoutSavePlan
    {
        /// <summary>
        /// Reports a conflict when any edited preset with a positive RowId is missing from
        /// storedUnix or has a different timestamp there. For example, RowId 5 at 100 against {5:
        /// 120} or {} is a conflict. Overwrite or null inputs skip the check.
        /// </summary>
        public static bool Conflicts(
            IReadOnlyList<StageLayoutProfile>? editing,
            IReadOnlyDictionary<int, long>? storedUnix,
            bool overwrite)
        {
            if (overwrite || editing == null || storedUnix == null)
            {
                return false;
            }
            foreach (var p in editing)
            {
                if (p != null && p.RowId > 0
                    && (!storedUnix.TryGetValue(p.RowId, out var now) || now != p.UpdatedUnix))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps only positive removed ids that no edited preset still uses, deduplicated in
        /// first-seen order. For example, removed [3, 0, 4, 3, 7] with editing RowIds {4} gives [3,
        /// 7].
        /// </summary>
        public static List<int> DeleteIds(IReadOnlyList<int>? removed, IReadOnlyList<StageLayoutProfile>? editing)
        {
            var keep = new HashSet<int>();
            if (editing != null)
            {
                foreach (var pre in editing)
                {
                    if (pre != null && pre.RowId > 0)
                    {
                        keep.Add(pre.RowId);
                    }
                }
            }
            var gone = new List<int>();
            if (removed == null)
            {
                return gone;
            }
            foreach (var row in removed)
            {
                if (row <= 0 || keep.Contains(row) || gone.Contains(row))
                {
                    continue;
                }
                gone.Add(row);
            }
            return gone;
        }

        /// <summary>
        /// Names are normalized as Clamp does, trimmed with blank treated as "Classic", but without
        /// the 80-character cut, then compared case-insensitively. " Band " and "band" collide, and
        /// so do two blank names.
        /// </summary>
        public static bool DuplicateNames(IReadOnlyList<StageLayoutProfile>? editing)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (editing == null)
            {
                return false;
            }
            foreach (var pre in editing)
            {
                if (pre == null)
                {
                    continue;
                }
                var name = (pre.Name ?? string.Empty).Trim();
                if (name.Length == 0)
                {
                    name = "Classic";
                }
                if (!seen.Add(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Examples: (12, "ab") gives "~12-ab", and a null nonce gives "~12-". The result is cut to
        /// Clamp's 80-character name limit.
        /// </summary>
        public static string TemporaryName(int rowId, string nonce)
        {
            var name = "~" + rowId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-" + (nonce ?? string.Empty);
            if (name.Length > 80)
            {
                return name.Substring(0, 80);
            }
            return name;
        }
    }

    public sealed class StagePedalGate
    {
        /// <summary>
        /// Last accepted key and tick. Both start at zero.
        /// </summary>
        private int _lastKey;
        private long _lastTick;

        public StagePedalGate(bool enabled, int quietMs)
        {
            Enabled = enabled;
            // Zero or negative quiet times become 500 ms. Unlike Clamp, there is no upper or 100
            // ms lower bound here.
            QuietMs = quietMs <= 0 ? 500 : quietMs;
        }

        public bool Enabled { get; }
        public int QuietMs { get; }

        /// <summary>
        /// Drops a repeat of the same key inside QuietMs of the last accepted press. A rejected
        /// press does not move the window. With 500 ms, key 34 at 1000 is accepted, at 1300
        /// rejected, and at 1500 accepted, while another key at 1300 is accepted. A tick earlier
        /// than the last is accepted. When disabled, every press is accepted but still recorded.
        /// </summary>
        public bool Accept(int virtualKey, long tickMs)
        {
            if (!Enabled)
            {
                _lastKey = virtualKey;
                _lastTick = tickMs;
                return true;
            }
            if (virtualKey == _lastKey && tickMs >= _lastTick && tickMs - _lastTick < QuietMs)
            {
                return false;
            }
            _lastKey = virtualKey;
            _lastTick = tickMs;
            return true;
        }
    }

    public static class StageAdvance
    {
        public const string Pedal = "pedal";
        public const string AutoFollow = "auto-follow";
        public const string Operator = "operator";

        /// <summary>
        /// Matching is case-insensitive. Null or anything unrecognized counts as operator.
        /// </summary>
        public static string Kind(string? entry)
        {
            if (string.Equals(entry, Pedal, StringComparison.OrdinalIgnoreCase))
            {
                return Pedal;
            }
            if (string.Equals(entry, AutoFollow, StringComparison.OrdinalIgnoreCase))
            {
                return AutoFollow;
            }
            return Operator;
        }
    }

    public static class StageLiveKind
    {
        public const string Lyrics = "lyrics";
        public const string Words = "words";
        public const string Slide = "slide";
        public const string Empty = "empty";

        /// <summary>
        /// No item means empty, whatever the mode. "lyrics" is matched case-insensitively, but the
        /// word modes only match case-sensitively. So "Lyrics" gives lyrics, while "Text" falls
        /// through to slide.
        /// </summary>
        public static string Of(string? mode, bool hasItem)
        {
            if (!hasItem)
            {
                return Empty;
            }
            if (string.Equals(mode, Lyrics, StringComparison.OrdinalIgnoreCase))
            {
                return Lyrics;
            }
            if (IsWords(mode))
            {
                return Words;
            }
            return Slide;
        }

        public static bool KeepsWords(string? mode, bool hasItem)
        {
            var kind = Of(mode, hasItem);
            return kind == Lyrics || kind == Words;
        }

        public static bool ShowsPicture(string? mode, bool hasItem)
        {
            return Of(mode, hasItem) == Slide;
        }

        private static bool IsWords(string? mode)
        {
            return mode == "scripture"
                || mode == "text"
                || mode == "missing"
                || mode == "notgenerated"
                || mode == "audio"
                || mode == "web";
        }
    }

    public static class StageCardWords
    {
        /// <summary>
        /// True only for the word modes, not lyrics, and only when stageWords is set.
        /// </summary>
        public static bool DrawPlain(bool stageWords, string? mode)
        {
            return stageWords && StageLiveKind.Of(mode, true) == StageLiveKind.Words;
        }

        /// <summary>
        /// Zero, negative or NaN sizes become 37, since !(x &gt; 0f) also catches NaN. Positive
        /// sizes pass through unchanged.
        /// </summary>
        public static float Pixels(float stagePixels, string? passage)
        {
            return !(stagePixels > 0f) ? 37f : stagePixels;
        }
    }
}
