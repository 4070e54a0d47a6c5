using System.Globalization;
using System.Text;

namespace PrineZo
{
    /// <summary>The door results a walker can record, and their labels.</summary>
    public static class CanvassResults
    {
        public static bool IsKnown(string? result)
        {
            return System.Array.IndexOf(CanvassSheetPlan.MarkOrder, (result ?? string.Empty).Trim()) >= 0;
        }

        /// <summary>The label of a result code; an unknown code is shown as it is.</summary>
        public static string Label(string? result)
        {
            switch ((result ?? string.Empty).Trim())
            {
                case "talked": return Strings.Get("Canvass_Talked");
                case "left_card": return Strings.Get("Canvass_LeftCard");
                case "not_home": return Strings.Get("Canvass_NotHome");
                case "do_not_return": return Strings.Get("Canvass_DoNotReturn");
                case "wants_visit": return Strings.Get("Canvass_WantsVisit");
                case "prayer_request": return Strings.Get("Canvass_PrayerRequest");
                default: return (result ?? string.Empty).Trim();
            }
        }
    }

    /// <summary>What recording one door result does.</summary>
    public sealed class CanvassVisitEffect
    {
        public bool Ok { get; init; }
        /// <summary>Why the result was refused: "result" for an unknown result, "prayer" for a prayer request with no prayer.</summary>
        public string Status { get; init; } = string.Empty;
        public string Result { get; init; } = string.Empty;
        /// <summary>The visit note. A prayer is never copied into it.</summary>
        public string Note { get; init; } = string.Empty;
        /// <summary>The prayer to queue privately, or null when there is none.</summary>
        public string? PrayerSummary { get; init; }
        public bool OpenFollowUp { get; init; }
        public bool MarkDoNotReturn { get; init; }
    }

    /// <summary>
    /// Keeps what is said at a door where it belongs: a prayer goes to the private prayer queue
    /// and not into the visit note that walkers and the map can see; a stop belongs to a class or a
    /// group, never both.
    /// </summary>
    public static class CanvassPrivacy
    {
        /// <summary>A stop may be given to one class or one group, or to neither, but not to both.</summary>
        public static bool TryAssign(int classId, int groupId)
        {
            if (classId < 0 || groupId < 0) return false;
            return !(classId > 0 && groupId > 0);
        }

        public static CanvassVisitEffect Describe(string? result, string? prayer, string? note, string? address)
        {
            string code = (result ?? string.Empty).Trim();
            string cleanNote = (note ?? string.Empty).Trim();
            if (!CanvassResults.IsKnown(code)) return new CanvassVisitEffect { Status = "result" };

            if (code == "prayer_request")
            {
                string text = (prayer ?? string.Empty).Trim();
                // The address is not repeated in the prayer, so the request can be shared without
                // saying where it came from.
                string where = (address ?? string.Empty).Trim();
                if (where.Length > 0) text = text.Replace(where, string.Empty).Trim();
                if (text.Length == 0) return new CanvassVisitEffect { Status = "prayer" };
                return new CanvassVisitEffect { Ok = true, Result = code, Note = cleanNote, PrayerSummary = text };
            }

            return new CanvassVisitEffect
            {
                Ok = true,
                Result = code,
                Note = cleanNote,
                OpenFollowUp = code == "wants_visit",
                MarkDoNotReturn = code == "do_not_return",
            };
        }
    }

    /// <summary>One stop's state, as the progress count sees it.</summary>
    public sealed class CanvassStopSnapshot
    {
        public bool DoNotReturn { get; init; }
        /// <summary>The latest result recorded at the stop, or empty when nobody has been there.</summary>
        public string Result { get; init; } = string.Empty;
    }

    /// <summary>How far a walk has come.</summary>
    public sealed class CanvassTotals
    {
        public int Stops { get; init; }
        public int Visited { get; init; }
        public int StillToWalk { get; init; }
        public int Talked { get; init; }
        public int LeftCard { get; init; }
        public int NotHome { get; init; }
        public int DoNotReturn { get; init; }
        public int PrayerRequest { get; init; }
        public int WantsVisit { get; init; }
    }

    public static class CanvassProgress
    {
        /// <summary>
        /// A stop counts as visited once it has a known result. A stop marked do not return is never
        /// still to walk, whatever its result.
        /// </summary>
        public static CanvassTotals Count(IEnumerable<CanvassStopSnapshot>? stops)
        {
            int total = 0, visited = 0, left = 0, talked = 0, card = 0, notHome = 0, dnr = 0, prayer = 0, visit = 0;
            foreach (CanvassStopSnapshot stop in stops ?? Enumerable.Empty<CanvassStopSnapshot>())
            {
                if (stop == null) continue;
                total++;
                string result = (stop.Result ?? string.Empty).Trim();
                bool known = CanvassResults.IsKnown(result);
                if (known) visited++;
                if (stop.DoNotReturn || result == "do_not_return") dnr++;
                else if (!known) left++;
                switch (result)
                {
                    case "talked": talked++; break;
                    case "left_card": card++; break;
                    case "not_home": notHome++; break;
                    case "prayer_request": prayer++; break;
                    case "wants_visit": visit++; break;
                }
            }
            return new CanvassTotals
            {
                Stops = total, Visited = visited, StillToWalk = left, Talked = talked, LeftCard = card,
                NotHome = notHome, DoNotReturn = dnr, PrayerRequest = prayer, WantsVisit = visit,
            };
        }
    }

    /// <summary>The pin colour of the class or group a stop is given to.</summary>
    public static class CanvassColors
    {
        private static readonly Color[] Palette =
        {
            Color.FromArgb(37, 99, 235), Color.FromArgb(22, 163, 74), Color.FromArgb(234, 88, 12),
            Color.FromArgb(147, 51, 234), Color.FromArgb(8, 145, 178), Color.FromArgb(220, 38, 38),
            Color.FromArgb(101, 163, 13), Color.FromArgb(192, 38, 211),
        };

        /// <summary>Grey for a stop nobody has; otherwise one palette colour per class, and another per group.</summary>
        public static Color ForOwner(int classId, int groupId)
        {
            if (classId > 0) return Palette[(classId - 1) % Palette.Length];
            if (groupId > 0) return Palette[(groupId + 3) % Palette.Length];
            return Color.FromArgb(100, 116, 139);
        }

        public static string Css(Color color)
        {
            return "#" + color.R.ToString("X2", CultureInfo.InvariantCulture) + color.G.ToString("X2", CultureInfo.InvariantCulture)
                   + color.B.ToString("X2", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The follow-up steps a stop has reached, stored as comma-separated keys, and the home key
    /// that matches a stop to a member household.
    /// </summary>
    public static class CanvassOutreach
    {
        /// <summary>The steps, in the order a household moves through them.</summary>
        public static IReadOnlyList<string> Steps { get; } = new[] { "prayed", "gospel", "invited", "attended" };

        /// <summary>Every mark a stop can carry: the steps, then the household's own faith.</summary>
        public static IReadOnlyList<string> Marks { get; } = new[] { "prayed", "gospel", "invited", "attended", "believer" };

        private static readonly Dictionary<string, string> Colors = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["prayed"] = "#60A5FA",
            ["gospel"] = "#34D399",
            ["invited"] = "#F97316",
            ["attended"] = "#8B5CF6",
        };

        private static readonly Dictionary<string, string> Suffixes = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["street"] = "st", ["avenue"] = "ave", ["av"] = "ave", ["road"] = "rd", ["drive"] = "dr", ["lane"] = "ln",
            ["court"] = "ct", ["boulevard"] = "blvd", ["place"] = "pl", ["circle"] = "cir", ["highway"] = "hwy",
            ["parkway"] = "pkwy", ["terrace"] = "ter", ["trail"] = "trl", ["way"] = "way",
            ["north"] = "n", ["south"] = "s", ["east"] = "e", ["west"] = "w",
        };

        /// <summary>"believer" gives "Canvass_StepBeliever".</summary>
        public static string LabelKey(string mark)
        {
            StringBuilder key = new StringBuilder("Canvass_Step");
            foreach (string part in (mark ?? string.Empty).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
                key.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
            return key.ToString();
        }

        /// <summary>The known marks in the text; unknown words, case and spaces are ignored.</summary>
        public static HashSet<string> Parse(string? text)
        {
            HashSet<string> marks = new HashSet<string>(StringComparer.Ordinal);
            foreach (string piece in (text ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string mark = piece.Trim().ToLowerInvariant();
                if (Marks.Contains(mark)) marks.Add(mark);
            }
            return marks;
        }

        /// <summary>The marks in the order of <see cref="Marks"/>, comma-separated.</summary>
        public static string Format(IEnumerable<string>? marks)
        {
            HashSet<string> wanted = new HashSet<string>(marks ?? Enumerable.Empty<string>(), StringComparer.Ordinal);
            return string.Join(",", Marks.Where(wanted.Contains));
        }

        /// <summary>Steps already stored are kept; the new ones are added.</summary>
        public static string Merge(string? existing, string? incoming)
        {
            HashSet<string> all = Parse(existing);
            all.UnionWith(Parse(incoming));
            return Format(all);
        }

        public static string StepColor(string step)
        {
            return Colors.TryGetValue(step ?? string.Empty, out string? color) ? color : "#FFFFFF";
        }

        /// <summary>
        /// A member's home is yellow and a believer's pink; otherwise the colour of the furthest
        /// step reached, or white with none.
        /// </summary>
        public static string FillColor(string? steps, bool memberHome)
        {
            if (memberHome) return "#FACC15";
            HashSet<string> marks = Parse(steps);
            if (marks.Contains("believer")) return "#EC4899";
            for (int i = Steps.Count - 1; i >= 0; i--)
            {
                if (marks.Contains(Steps[i])) return StepColor(Steps[i]);
            }
            return "#FFFFFF";
        }

        /// <summary>
        /// The street line of an address folded so "12 Oak Street, Town" and "12 oak st." meet;
        /// text with no letters or digits gives an empty key.
        /// </summary>
        public static string HomeKey(string? address)
        {
            string text = (address ?? string.Empty);
            int comma = text.IndexOf(',');
            if (comma >= 0) text = text.Substring(0, comma);
            List<string> words = new List<string>();
            foreach (string raw in text.ToLowerInvariant().Split(new[] { ' ', '\t', '.', '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string word = new string(raw.Where(char.IsLetterOrDigit).ToArray());
                if (word.Length == 0) continue;
                words.Add(Suffixes.TryGetValue(word, out string? shortWord) ? shortWord : word);
            }
            return string.Join(" ", words);
        }
    }

    /// <summary>
    /// An area's outline as text: either a box ("south, west, north, east") or a list of corners
    /// ("lat, lng; lat, lng; …"), with the box it lies in and its size.
    /// </summary>
    public static class CanvassBoundary
    {
        /// <summary>About 50 metres: smaller than this is not a neighbourhood.</summary>
        public const double MinSpan = 0.0005;

        /// <summary>About 9 kilometres: larger than this is too many doors to fetch at once.</summary>
        public const double MaxSpan = 0.08;

        public static bool TryParse(string? text, out CanvassBounds bounds)
        {
            return TryReadShape(text, out bounds, out _);
        }

        public static bool TryReadShape(string? text, out CanvassBounds bounds, out List<CanvassCorner> corners)
        {
            bounds = default;
            corners = new List<CanvassCorner>();
            string value = (text ?? string.Empty).Trim();
            if (value.Length == 0) return false;

            if (value.IndexOf(';') < 0)
            {
                // A box: four numbers.
                List<double> numbers = new List<double>();
                foreach (string piece in value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!double.TryParse(piece, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return false;
                    numbers.Add(number);
                }
                if (numbers.Count != 4) return false;
                double south = Math.Min(numbers[0], numbers[2]), north = Math.Max(numbers[0], numbers[2]);
                double west = Math.Min(numbers[1], numbers[3]), east = Math.Max(numbers[1], numbers[3]);
                if (!Valid(south, west) || !Valid(north, east)) return false;
                corners.Add(new CanvassCorner(south, west));
                corners.Add(new CanvassCorner(north, west));
                corners.Add(new CanvassCorner(north, east));
                corners.Add(new CanvassCorner(south, east));
                bounds = new CanvassBounds(south, west, north, east);
                return true;
            }

            foreach (string pair in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2
                    || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lng)
                    || !Valid(lat, lng))
                {
                    corners.Clear();
                    return false;
                }
                corners.Add(new CanvassCorner(lat, lng));
            }
            if (corners.Count < 3)
            {
                corners.Clear();
                return false;
            }
            bounds = new CanvassBounds(corners.Min(c => c.Latitude), corners.Min(c => c.Longitude),
                corners.Max(c => c.Latitude), corners.Max(c => c.Longitude));
            return true;
        }

        public static string FormatCorners(IEnumerable<CanvassCorner>? corners)
        {
            return string.Join("; ", (corners ?? Enumerable.Empty<CanvassCorner>()).Select(corner =>
                corner.Latitude.ToString("0.######", CultureInfo.InvariantCulture) + ", "
                + corner.Longitude.ToString("0.######", CultureInfo.InvariantCulture)));
        }

        public static CanvassAreaSize Measure(CanvassBounds bounds)
        {
            double height = bounds.North - bounds.South;
            double width = bounds.East - bounds.West;
            if (height <= 0 || width <= 0) return CanvassAreaSize.Empty;
            if (height < MinSpan || width < MinSpan) return CanvassAreaSize.TooSmall;
            if (height > MaxSpan || width > MaxSpan) return CanvassAreaSize.TooLarge;
            return CanvassAreaSize.Ok;
        }

        /// <summary>Whether the point lies inside the outline; fewer than three corners cover nothing.</summary>
        public static bool Covers(IReadOnlyList<CanvassCorner>? corners, double latitude, double longitude)
        {
            if (corners == null || corners.Count < 3) return false;
            bool inside = false;
            for (int i = 0, j = corners.Count - 1; i < corners.Count; j = i++)
            {
                CanvassCorner a = corners[i];
                CanvassCorner b = corners[j];
                if ((a.Latitude > latitude) != (b.Latitude > latitude)
                    && longitude < (b.Longitude - a.Longitude) * (latitude - a.Latitude) / (b.Latitude - a.Latitude) + a.Longitude)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static bool Valid(double latitude, double longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180;
        }
    }
}
